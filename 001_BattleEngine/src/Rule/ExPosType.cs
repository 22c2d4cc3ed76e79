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
	// Names the callers use for the positions above.
	/// 場に出てるポケ全部
	All = FullAll,
	Total = FullAll,
	/// 自分以外の周囲
	Around_ExceptMine = AreaOthers,
	/// 自分を除く味方
	BothAllyWithoutPH = AreaFriends,
	Friend = AreaFriends,
	/// 自分の側の全ポジ
	Friend8 = FullFriends,
	FriendSide = FullFriends,
	/// 周囲の敵
	Enemy = AreaEnemy,
	SideEnemy = AreaEnemy,
	Opponent_1 = AreaEnemy,
	/// 敵の全ポジ
	EnemyAll = FullEnemy,
	Opponent_All = FullEnemy,
	RivalSide = FullEnemy,
}
