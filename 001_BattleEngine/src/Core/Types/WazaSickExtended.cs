namespace BattleEngine.Core.Types;

/// <summary>
/// What a cure removes: a single WazaSick (same value, so a plain cast converts it) or one of the
/// group codes after WazaSick.Max.
/// </summary>
public enum WazaSickExtended : ushort
{
    Freeze = WazaSick.Freeze,
    WazaSickExtended_Koori = WazaSick.Freeze,
    Burn = WazaSick.Burn,
    DokuGKind = WazaSick.Poison,
    Encore = WazaSick.Encore,
    Magnetrise = WazaSick.MagnetRise,
    Telekinesis = WazaSick.Telekinesis,
    Kodawari = WazaSick.ChoiceLock,
    MoveLock = WazaSick.MoveLock,
    Rampage = WazaSick.Rampage,
    Uproar = WazaSick.Uproar,

    /// <summary>The basic condition (PokeSick), whichever it is.</summary>
    AllPokeSick = WazaSick.Max + 1,
    /// <summary>The basic condition and confusion.</summary>
    AllPokeSickPlus,
    /// <summary>Every mental condition (infatuation, encore, taunt, torment, disable, heal block).</summary>
    Mental,
    /// <summary>Internal: the basic condition is cured, confusion is next.</summary>
    NextCure,
    /// <summary>Internal: nothing is left to cure.</summary>
    NotUsed,
}
