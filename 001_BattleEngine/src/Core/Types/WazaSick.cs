namespace BattleEngine.Core.Types;

/// <summary>
/// Status conditions a move can give. The first six are the basic conditions of PokeSick and keep
/// its values, so a PokeSick converts to a WazaSick by a plain cast (BattleCalcHelpers.IsBasicSickID
/// relies on this). The others are the conditions that last on the battle unit (WazaSick slots).
/// </summary>
public enum WazaSick : ushort
{
    None = 0,
    Paralysis = 1,
    Sleep = 2,
    Freeze = 3,
    Burn = 4,
    Poison = 5,
    Confusion,
    Infatuation,
    Bind,
    Nightmare,
    Curse,
    Taunt,
    Torment,
    Disable,
    Yawn,
    HealBlock,
    GastroAcid,
    ForceType,
    LeechSeed,
    Embargo,
    PerishSong,
    Ingrain,
    Trapped,
    Encore,
    MustHit,
    MustHitTarget,
    MagnetRise,
    GroundLock,
    Telekinesis,
    FreeFall,
    Roost,
    ChoiceLock,
    ChargeLock,
    MoveLock,
    Rampage,
    Uproar,
    AquaRing,
    AccuracyBoost,
    FocusSharpness,
    PowderEffect,
    SoundBlock,
    TarShot,
    Octolock,
    PierceImmunity,
    /// <summary>Number of conditions; the size of the per-unit condition table.</summary>
    Max,

    /// <summary>No condition (same as None).</summary>
    NULL = None,
}
