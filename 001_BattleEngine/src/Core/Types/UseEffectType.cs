namespace BattleEngine.Core.Types;

/// <summary>
/// Normal is zero and therefore the default effect type.
/// </summary>
public enum UseEffectType : byte
{
    Normal,
    Force,
    Disable,
    /// <summary>Played only if the effect was used.</summary>
    IfUsed,
}
