namespace BattleEngine.Section;

/// <summary>
/// Request to store Value at counter index CounterID for one Pokémon.
/// </summary>
public class FromEventSetCounterDescription
{
    /// <summary>
    /// わざ使用ポケモンID
    /// </summary>
    public byte PokeID = 0;

    /// <summary>
    /// 設定するインデックス番号。
    /// </summary>
    public byte CounterID;

    /// <summary>
    /// インデックスに設定する値
    /// </summary>
    public byte Value;
}

/// <summary>
/// Carries no data.
/// </summary>
public class FromEventSetCounterResult
{
}
