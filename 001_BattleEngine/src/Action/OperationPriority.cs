namespace BattleEngine.Action;

/// <summary>Action priority by operation kind.</summary>
public enum OperationPriority : byte
{
    /// <summary>
    /// Fight, Skip and EscapeWild share 1, and PokeChange and None share 5. A switch cannot give
    /// them separate cases, and ToString may return either name.
    /// </summary>
    Fight = 1,
    Skip = 1,
    EscapeWild = 1,
    Item = 4,
    PokeChange = 5,
    None = 5,
    Escape = 6,
}
