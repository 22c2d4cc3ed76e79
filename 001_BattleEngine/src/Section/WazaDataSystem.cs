/*
 * Answers move-data queries against a DataRegistry supplied through Initialize. Every lookup goes
 * through Get, which returns null for WazaNo.Null, before Initialize has run, or when the registry
 * throws. Each query then falls back to a fixed default: false, 0, PokeType.Normal,
 * WazaTarget.OpponentSelect or BattleWeather.None. Fields stored as text (type, target, damage
 * type, category) are parsed through MainSystem.WazaDataProvider. MulAffinity is plain arithmetic
 * and does not touch the registry.
 */
using BattleEngine.Core.Types;
using BattleEngine.Data.Loaders;

namespace BattleEngine.Section;

/// <summary>
/// JSON-backed waza data queries.
/// </summary>
public static class WazaDataSystem
{
    /// <summary>
    /// Shared static state that stays null until Initialize is called. A later Initialize call
    /// replaces it for all callers.
    /// </summary>
    private static DataRegistry? _registry;

    public static void Initialize(DataRegistry registry) => _registry = registry;

    private static Data.Json.WazaJsonModel? Get(WazaNo waza)
    {
        if (waza == WazaNo.Null || _registry == null) return null;
        // Any exception from the registry is swallowed, so a failing lookup looks the same as a
        // move with no data.
        try { return _registry.GetWaza(waza); }
        catch { return null; }
    }

    public static PokeType GetType(WazaNo waza)
    {
        var w = Get(waza);
        // A move with no data is reported as Normal type, not as an error.
        return w != null ? MainSystem.WazaDataProvider.ParsePokeType(w.Type) : PokeType.Normal;
    }

    public static bool IsFailBySkyBattle(WazaNo waza) => Get(waza)?.SkyBattleFail ?? false;

    public static WazaTarget GetWazaTarget(WazaNo waza)
    {
        var w = Get(waza);
        // Missing data defaults to OpponentSelect.
        return w != null ? MainSystem.WazaDataProvider.ParseWazaTarget(w.Target) : WazaTarget.OpponentSelect;
    }

    public static bool CanUseToTripleFar(WazaNo waza) => Get(waza)?.Triplefar ?? false;
    public static bool CanMeltFrozen(WazaNo waza) => Get(waza)?.Koorimelt ?? false;
    public static bool IsFailByZyuuryoku(WazaNo waza) => Get(waza)?.Flying ?? false;
    public static bool IsKaihukuHuuziEnable(WazaNo waza) => Get(waza)?.KaifukuFuuji ?? false;
    public static bool IsSound(WazaNo waza) => Get(waza)?.Sound ?? false;

    /// <summary>
    /// A move counts as damaging whenever its parsed damage type is anything other than None.
    /// </summary>
    public static bool IsDamage(WazaNo waza)
    {
        var w = Get(waza);
        if (w == null) return false;
        var dmgType = MainSystem.WazaDataProvider.ParseWazaDamageType(w.DamageType);
        return dmgType != WazaDamageType.None;
    }

    /// <summary>
    /// Returns true for Null or for any move Get cannot find. Before Initialize runs, this makes
    /// every move invalid.
    /// </summary>
    public static bool CheckInvalidWaza(WazaNo waza)
    {
        if (waza == WazaNo.Null) return true;
        var w = Get(waza);
        return w == null;
    }

    public static bool IsTire(WazaNo waza) => Get(waza)?.Tire ?? false;

    /// <summary>
    /// Two gates apply: the move's category must be FieldEffect, and it must be one of the four
    /// listed moves. A FieldEffect move outside the switch still returns None.
    /// </summary>
    public static BattleWeather GetWeather(WazaNo waza)
    {
        var w = Get(waza);
        if (w == null) return BattleWeather.None;
        var cat = MainSystem.WazaDataProvider.ParseWazaCategory(w.Category);
        if (cat != WazaCategory.FieldEffect) return BattleWeather.None;
        return waza switch
        {
            WazaNo.Nihonbare => BattleWeather.Sunny,
            WazaNo.Amagoi => BattleWeather.Rain,
            WazaNo.Sunaarasi => BattleWeather.Sandstorm,
            WazaNo.Arare => BattleWeather.Snow,
            _ => BattleWeather.None
        };
    }

    public static bool IsTameWaza(WazaNo waza) => Get(waza)?.Tame ?? false;

    /// <summary>
    /// Requires a damaging move and a positive HpRecoverRatio. IsDamage performs a second registry
    /// lookup for the same move.
    /// </summary>
    public static bool IsDamageToRecover(WazaNo waza)
    {
        var w = Get(waza);
        if (w == null) return false;
        return IsDamage(waza) && w.HpRecoverRatio > 0;
    }

    /// <summary>
    /// Decided only by the parsed category being OneHitKO.
    /// </summary>
    public static bool IsIchigeki(WazaNo waza)
    {
        var w = Get(waza);
        if (w == null) return false;
        return MainSystem.WazaDataProvider.ParseWazaCategory(w.Category) == WazaCategory.OneHitKO;
    }

    /// <summary>
    /// True only when HitCountMax exceeds 1. Missing data gives 0, which is false.
    /// </summary>
    public static bool IsPluralHit(WazaNo waza) => (Get(waza)?.HitCountMax ?? 0) > 1;
    /// <summary>
    /// Only a negative DamageRecoverRatio counts; zero, a positive ratio or missing data returns
    /// false.
    /// </summary>
    public static bool IsKickBack(WazaNo waza) => (Get(waza)?.DamageRecoverRatio ?? 0) < 0;
    public static bool IsMamoruEnable(WazaNo waza) => Get(waza)?.Mamoru ?? false;
    public static bool CanThroughMigawari(WazaNo waza) => Get(waza)?.MigawariThru ?? false;
    /// <summary>
    /// Comparing to true turns a missing move or missing HaData into false.
    /// </summary>
    public static bool IsBoujinGuardWaza(WazaNo waza) => Get(waza)?.HaData?.HaBoujin == true;

    /// <summary>
    /// A move with no data reports 0 base PP.
    /// </summary>
    public static byte GetBasePP(WazaNo waza)
    {
        var w = Get(waza);
        return (byte)(w?.BasePP ?? 0);
    }

    /// <summary>
    /// Adds the two byte values, subtracts 7 and clamps the result to 0..13, so 7 leaves the other
    /// operand unchanged. For example, 8 and 9 give 10, 3 and 2 give -2 clamped to 0, and 10 and 12
    /// give 15 clamped to 13.
    /// </summary>
    public static BattleTypeAffinity MulAffinity(BattleTypeAffinity aff1, BattleTypeAffinity aff2)
    {
        int b = (byte)aff1 + (byte)aff2 - 7;
        if (b < 0) b = 0;
        if (b >= 14) b = 13;
        return (BattleTypeAffinity)(byte)b;
    }

    public static bool IsFailEncore(WazaNo waza) => Get(waza)?.FailEncore ?? false;
    public static bool IsFailSakidori(WazaNo waza) => Get(waza)?.FailSakidori ?? false;
    public static bool IsDelayAttack(WazaNo waza) => Get(waza)?.DelayAttack ?? false;
    public static bool IsPressureEffective(WazaNo waza) => Get(waza)?.PressureEffective ?? false;
    public static bool IsCombi(WazaNo waza) => Get(waza)?.Combi ?? false;
    public static bool IsNegotoOmmit(WazaNo waza) => Get(waza)?.NegotoOmmit ?? false;
    public static bool IsNekoNoteOmmit(WazaNo waza) => Get(waza)?.NekoNoteOmmit ?? false;
    public static bool IsManekkoOmmit(WazaNo waza) => Get(waza)?.ManekkoOmmit ?? false;
    public static bool IsFailMonomane(WazaNo waza) => Get(waza)?.HaData?.HaMonomaneFail == true;
    public static bool IsSaihaiOmmit(WazaNo waza) => Get(waza)?.SaihaiOmmit ?? false;
    public static bool IsYubiWoHuruPermit(WazaNo waza) => Get(waza)?.YubiwofuruPermit ?? false;
    public static bool IsBoujinGuard(WazaNo waza) => Get(waza)?.HaData?.HaBoujin == true;
    public static bool IsAgoBoost(WazaNo waza) => Get(waza)?.HaData?.HaGanjouAgo == true;
    public static bool IsBoudan(WazaNo waza) => Get(waza)?.HaData?.HaBoudan == true;
    public static bool IsOyakoaiOmit(WazaNo waza) => Get(waza)?.OyakoaiOmit ?? false;
    public static bool IsNotDisplayUiAffinity(WazaNo waza) => Get(waza)?.NotDisplayUiAffinity ?? false;
    public static bool IsTikarazukuEffecive(WazaNo waza) => Get(waza)?.TikarazukuEffecive ?? false;
    public static bool IsPunch(WazaNo waza) => Get(waza)?.Punch ?? false;
    public static bool IsDance(WazaNo waza) => Get(waza)?.Dance ?? false;
    public static bool IsMagicCoatEnable(WazaNo waza) => Get(waza)?.MagicCoat ?? false;
    /// <summary>
    /// Reads the same Tame flag as IsTameWaza, so both always return the same result.
    /// </summary>
    public static bool IsTame(WazaNo waza) => Get(waza)?.Tame ?? false;
}
