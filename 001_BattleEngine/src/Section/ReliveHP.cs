using BattleEngine.Action;

namespace BattleEngine.Section;

/// <summary>
/// Request to revive a Pokémon with RecoverHP.
/// </summary>
public class ReliveDescription
{
    /// <summary>
    /// 使用者のポケモンID
    /// </summary>
    public byte UserPokeID = 0;

    /// <summary>
    /// 復活対象のポケモンID
    /// </summary>
    public byte PokeID = 0;

    /// <summary>
    /// 回復量
    /// </summary>
    public ushort RecoverHP;

    /// <summary>
    /// 復活メッセージ
    /// </summary>
    public StrParam ReliveMessage = new();
}

/// <summary>
/// Carries no data. Reviving reports no outcome.
/// </summary>
public class ReliveResult
{
}
