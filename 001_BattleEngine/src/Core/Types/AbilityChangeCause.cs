namespace BattleEngine.Core.Types;

/// <summary>Ability change cause (legacy BTL_TOKUSEI_CHANGE_CAUSE).</summary>
public enum AbilityChangeCause : byte
{
    /// <summary>
    /// Other is 0, the value of an unset field.
    /// </summary>
    Other = 0,
    Mummy = 1,
    WanderingSpirit = 2,
}
