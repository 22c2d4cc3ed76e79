namespace BattleEngine.Section;

/// <summary>
/// EventVarLabel.TypeNoEffect に書く値：タイプ相性による無効を起こすか。
/// </summary>
public enum BtlTypeEffectiveness
{
    /// 相性どおり
    Normal = 0,
    /// 無効（こうかがない）
    NoEffect = 1,
}
