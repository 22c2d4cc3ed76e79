namespace BattleEngine.Core.Types;

/// <summary>What forcing a creature out of the field does in this battle.</summary>
public enum PushOutEffect : byte
{
    /// <summary>The move fails.</summary>
    MustFail = 0,
    /// <summary>The battle ends (a wild creature runs away).</summary>
    Escape,
    /// <summary>A bench member is switched in.</summary>
    Change,
}
