namespace BattleEngine.Section;

/// <summary>
/// SetupParam.StatusFlags の添字（バトル開始時に呼び出し側が立てる設定）
/// </summary>
public static class StatusFlag
{
    /// 急所を出さない（プレイヤー側が受ける攻撃）
    public const byte IsCritDisable = 0;
}
