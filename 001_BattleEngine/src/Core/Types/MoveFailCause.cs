/*
 * Byte-valued move failure causes, numbered in declared order from None at zero; later entries are
 * either new values or aliases that reuse an earlier value.
 */
namespace BattleEngine.Core.Types;

public enum MoveFailCause : byte
{
    None = 0x0,
    PpZero,
    Sleep,
    Paralysis,
    Freeze,
    Confusion,
    Flinch,
    FocusFlinch,
    Infatuation,
    Disable,
    Taunt,
    TormentOrImprison,
    MagicRoom,
    HealBlock,
    FullHp,
    Insomnia,
    TruantSleeping,
    MoveLock,
    Encore,
    Ability,
    Gravity,
    RecoverBlock,
    Disobey,
    DisobeyGoSleep,
    DisableySleeping,
    NoReaction,
    SkyBattle,
    HeavyRainFireMove,
    HarshSunlightWaterMove,
    HyperspaceHoleHoopa,
    HyperspaceHoleOther,
    DarkVoidNonDarkrai,
    WheelOfFireNonIncineroar,
    ThroatChop,
    TrapShell,
    UnexpectedError,
    Other,
    // Causes the move handlers give.
    AuraGuruma,
    /// <summary>
    /// The numbering continues after Other (36), so AuraGuruma is 37 and this entry is 38.
    /// </summary>
    WazaMelt,
    Kutibasi,
    IngrainSick,
    SameTurnAlreadyDone,
    // Names the callers use.
    Null = None,
    /// <summary>
    /// Each alias has the same value as its target, so a switch cannot hold case labels for both
    /// names.
    /// </summary>
    FullHP = FullHp,
    AlreadyAsleep = Sleep,
    CantSleep = Insomnia,
}
