using BattleEngine.Daldedor.Unit;

namespace BattleEngine.Section;

/// <summary>
/// Request to set a turn flag. Max is the default and is not a real flag, so Flag must be set.
/// </summary>
public class FromEventSetTurnFlagDescription
{
    /// <summary>
    /// わざ使用ポケモンID
    /// </summary>
    public byte PokeID = 0;

    /// <summary>
    /// ターンフラグ
    /// </summary>
    public TurnFlag Flag = TurnFlag.Max;
}

/// <summary>
/// Reports whether the turn flag was set.
/// </summary>
public class FromEventSetTurnFlagResult
{
    /// <summary>
    /// 成功したら true を返します。
    /// </summary>
    public bool IsSucceeded;
}

/// <summary>
/// Request to clear a turn flag. Flag must be set, because the default is Max.
/// </summary>
public class FromEventResetTurnFlagDescription
{
    /// <summary>
    /// わざ使用ポケモンID
    /// </summary>
    public byte PokeID = 0;

    /// <summary>
    /// ターンフラグ
    /// </summary>
    public TurnFlag Flag = TurnFlag.Max;
}

/// <summary>
/// Reports whether the turn flag was cleared.
/// </summary>
public class FromEventResetTurnFlagResult
{
    /// <summary>
    /// 成功したら true を返します。
    /// </summary>
    public bool IsSucceeded;
}
