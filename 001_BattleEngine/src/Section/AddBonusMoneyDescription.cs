using BattleEngine.Core.Types;

namespace BattleEngine.Section;

/// <summary>
/// ボーナス金額加算のDescription
/// </summary>
public class AddBonusMoneyDescription
{
    /// <summary>加算する金額</summary>
    public uint AddVolume;
    /// <summary>賞金加算を二倍加算する要因</summary>
    public MoneyDoubleUpCause DoubleUpCause;
}
