namespace BattleEngine.Section;

/// <summary>
/// ボーナス金額加算の返却結果
/// </summary>
public class AddBonusMoneyResult
{
    /// <summary>加算できたかどうか</summary>
    public bool IsAddVolumeSucceeded;
}
