namespace BattleEngine.Core.Types;

/// <summary>
/// Categories take implicit consecutive values, so inserting a member renumbers every later one;
/// Others is the catch-all.
/// </summary>
public enum WazaCategory : byte
{
    SimpleDamage,
    SimpleSick,
    SimpleEffect,
    SimpleRecover,
    DamageSick,
    EffectSick,
    DamageEffect,
    DamageEffectUser,
    Drain,
    OneHitKO,
    FieldEffect,
    SideEffect,
    PushOut,
    Others,
    // Names the callers use.
    One_Killing = OneHitKO,
    /// <summary>The "mystery" group; no move of the data is in it.</summary>
    Shinpi,
}
