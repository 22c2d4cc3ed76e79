namespace BattleEngine.Action;

/// <summary>Invalid Daldedor ID constant.</summary>
public static class PokeIdConstants
{
    /// <summary>
    /// Equals the PokeID that BattleActionParam.SetNull writes.
    /// </summary>
    public const byte Invalid = 0;
}
