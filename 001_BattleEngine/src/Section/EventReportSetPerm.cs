/*
 * Request data for setting one permanent work flag on the unit identified by PokeID, plus an empty
 * result.
 */
using BattleEngine.Daldedor.Unit;

namespace BattleEngine.Section;

public class FromEventSetPermFlagDescription
{
    /// <summary>
    /// わざ使用ポケモンID
    /// </summary>
    public byte PokeID = 0;

    /// <summary>
    /// 永続ワークフラグ
    /// </summary>
    public PermFlag Flag = PermFlag.Max;
}

public class FromEventSetPermFlagResult
{
}
