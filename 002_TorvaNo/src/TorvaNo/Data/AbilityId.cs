/*
 * Gives every ability a fixed number, so code can store and compare abilities as integers while
 * naming them in source. The number comes from DataManager.ResolveAbilityId, which looks the name
 * up in abilities.json. DaldedorConverter.ToSource casts that same resolved number to the engine's
 * TokuseiNo, so these values must stay equal to the ids in that file.
 */
namespace TorvaNo.Data;

/// <summary>
/// Ability numbers as DataManager.ResolveAbilityId gives them for the entries of abilities.json
/// (Stench = 1 up to Teravolt = 164), so a resolved number casts straight to this enum.
/// </summary>
public enum AbilityId
{
    /// <summary>
    /// None matches the 0 that ResolveAbilityId returns for an empty, null or unknown name. It is
    /// also the default value of any AbilityId field that was never set.
    /// </summary>
    None = 0,
    /// <summary>
    /// Values run 1 to 164 with no gaps, so there are 164 named abilities besides None. A resolved
    /// number outside that range still casts without error, but it gives an unnamed enum value.
    /// </summary>
    Stench = 1, Drizzle = 2, SpeedBoost = 3, BattleArmor = 4, Sturdy = 5, Damp = 6, Limber = 7,
    SandVeil = 8, Static = 9, VoltAbsorb = 10, WaterAbsorb = 11, Oblivious = 12, CloudNine = 13,
    CompoundEyes = 14, Insomnia = 15, ColorChange = 16, Immunity = 17, FlashFire = 18,
    ShieldDust = 19, OwnTempo = 20, SuctionCups = 21, Intimidate = 22, ShadowTag = 23,
    RoughSkin = 24, WonderGuard = 25, Levitate = 26, EffectSpore = 27, Synchronize = 28,
    ClearBody = 29, NaturalCure = 30, LightningRod = 31, SereneGrace = 32, SwiftSwim = 33,
    Chlorophyll = 34, Illuminate = 35, Trace = 36, HugePower = 37, PoisonPoint = 38,
    InnerFocus = 39, MagmaArmor = 40, WaterVeil = 41, MagnetPull = 42, Soundproof = 43,
    RainDish = 44, SandStream = 45, Pressure = 46, ThickFat = 47, EarlyBird = 48, FlameBody = 49,
    RunAway = 50, KeenEye = 51, HyperCutter = 52, Pickup = 53, Truant = 54, Hustle = 55,
    CuteCharm = 56, Plus = 57, Minus = 58, Forecast = 59, StickyHold = 60, ShedSkin = 61, Guts = 62,
    MarvelScale = 63, LiquidOoze = 64, Overgrow = 65, Blaze = 66, Torrent = 67, Swarm = 68,
    RockHead = 69, Drought = 70, ArenaTrap = 71, VitalSpirit = 72, WhiteSmoke = 73, PurePower = 74,
    ShellArmor = 75, AirLock = 76, TangledFeet = 77, MotorDrive = 78, Rivalry = 79, Steadfast = 80,
    SnowCloak = 81, Gluttony = 82, AngerPoint = 83, Unburden = 84, Heatproof = 85, Simple = 86,
    DrySkin = 87, Download = 88, IronFist = 89, PoisonHeal = 90, Adaptability = 91, SkillLink = 92,
    Hydration = 93, SolarPower = 94, QuickFeet = 95, Normalize = 96, Sniper = 97, MagicGuard = 98,
    NoGuard = 99, Stall = 100, Technician = 101, LeafGuard = 102, Klutz = 103, MoldBreaker = 104,
    SuperLuck = 105, Aftermath = 106, Anticipation = 107, Forewarn = 108, Unaware = 109,
    TintedLens = 110, Filter = 111, SlowStart = 112, Scrappy = 113, StormDrain = 114, IceBody = 115,
    SolidRock = 116, SnowWarning = 117, HoneyGather = 118, Frisk = 119, Reckless = 120,
    Multitype = 121, FlowerGift = 122, BadDreams = 123, Pickpocket = 124, SheerForce = 125,
    Contrary = 126, Unnerve = 127, Defiant = 128, Defeatist = 129, CursedBody = 130, Healer = 131,
    FriendGuard = 132, WeakArmor = 133, HeavyMetal = 134, LightMetal = 135, Multiscale = 136,
    ToxicBoost = 137, FlareBoost = 138, Harvest = 139, Telepathy = 140, Moody = 141, Overcoat = 142,
    PoisonTouch = 143, Regenerator = 144, BigPecks = 145, SandRush = 146, WonderSkin = 147,
    Analytic = 148, Illusion = 149, Imposter = 150, Infiltrator = 151, Mummy = 152, Moxie = 153,
    Justified = 154, Rattled = 155, MagicBounce = 156, SapSipper = 157, Prankster = 158,
    SandForce = 159, IronBarbs = 160, ZenMode = 161, VictoryStar = 162, Turboblaze = 163,
    Teravolt = 164
}
