namespace BattleEngine.Action;

/// <summary>Dominant action priority level.</summary>
public enum DominantPriority : byte
{
    /// <summary>
    /// Ordered Postpone &lt; Default &lt; Interrupt. PokeAction.Clear passes Default to
    /// ActionPriority.Make.
    /// </summary>
    Postpone = 1,
    Default = 2,
    Interrupt = 3,
}
