using BattleEngine.Field;

namespace BattleEngine.Section;

/// <summary>サイド効果の入れ替え（コートチェンジ）で、その効果を入れ替えるかを答える</summary>
public delegate bool SideEffectSwapCheckFunc(BtlSideEffect sideEffect);
