namespace BattleEngine.Rule;

/// <summary>
/// 技の拡張ポジションタイプ
/// </summary>
public enum ExPosType : byte
{
	/// 技の標本ポジション
	BasePos,

	/// なかま技での自分の横のポジション
	NextFriends,

	/// 全体技での敵ポジション
	AreaEnemy,

	/// 全体技での敵以外のポジション
	AreaOthers,

	/// ワイドガード用（自分トコ）
	AreaMyTeam,

	/// ワイドガード用（味方全部）
	AreaFriends,

	/// ワイドガード用（場に出てるポケ全部）
	AreaAll,

	/// ナントカで使う。あいての全ポジ。
	FullEnemy,

	/// ナントカで使う。自分の全ポジ。
	FullFriends,

	/// ナントカで使う。場に出てるポケ全部。
	FullAll,
}
