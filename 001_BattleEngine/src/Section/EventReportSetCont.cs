using BattleEngine.Daldedor.Unit;

namespace BattleEngine.Section;

/// <summary>
/// Request to set a continuing flag. Flag must be set, because the default is Max.
/// </summary>
public class FromEventSetContFlagDescription
{
    /// <summary>
    /// わざ使用ポケモンID
    /// </summary>
    public byte PokeID = 0;

    /// <summary>
    /// 継続ワークフラグ
    /// </summary>
    public ContFlag Flag = ContFlag.Max;
}

/// <summary>
/// Reports whether the continuing flag was set.
/// </summary>
public class FromEventSetContFlagResult
{
    /// <summary>
    /// 成功したら true を返します。
    /// </summary>
    public bool IsSucceeded;
}

/// <summary>
/// Request to clear a continuing flag. Flag must be set, because the default is Max.
/// </summary>
public class FromEventResetContFlagDescription
{
    /// <summary>
    /// わざ使用ポケモンID
    /// </summary>
    public byte PokeID = 0;

    /// <summary>
    /// 継続ワークフラグ
    /// </summary>
    public ContFlag Flag = ContFlag.Max;
}

/// <summary>
/// Reports whether the continuing flag was cleared.
/// </summary>
public class FromEventResetContFlagResult
{
    /// <summary>
    /// 成功したら true を返します。
    /// </summary>
    public bool IsSucceeded;
}
