namespace BattleEngine.Core.Types;

/// <summary>What a move's execute check found (EventVarLabel.ExecuteCheckResult).</summary>
public enum ExecuteStatus : byte
{
    None = 0,
    /// <summary>The user moves last this turn.</summary>
    POKE_ORDER_LAST,
}
