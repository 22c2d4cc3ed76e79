using BattleEngine.Core.Types;

namespace BattleEngine.Recorder;

/// <summary>
/// 戦闘レコーダ用BattleEnvユーティリティインターフェース
/// </summary>
public interface IBattleEnvUtil
{
	/// PokeIDからClientIDを取得
	byte PokeIdToClientId(byte pokeId);

	/// PokeID1がPokeID2の味方かどうか
	bool IsFriendPokeId(byte pokeId1, byte pokeId2);

	/// ClientID1がClientID2の味方かどうか
	bool IsFriendClientId(byte clientId1, byte clientId2);

	/// ポケモン位置からクライアントIDを取得
	byte BtlPosToClientId(PokePosition pos);

	/// ポケモン位置からクライアントIDとポジションインデックスを取得
	void BtlPosToClientIdAndPosIdx(PokePosition pos, out byte clientId, out byte posIdx);

	/// 前衛位置かどうか
	bool IsFrontPos(PokePosition pos);

	/// ポケモン位置が存在するかどうか
	bool IsPokePosExist(PokePosition pos);
}
