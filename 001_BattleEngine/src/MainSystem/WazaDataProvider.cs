/*
 * Answers move-data queries by reading move records from a DataRegistry and turning their raw
 * fields into engine types. Queries first check for WazaNo.Null and return a neutral default
 * (zero, false, None or a fixed enum) without touching the registry. String fields such as type,
 * target, category, status and rank effect go through switch helpers with a fallback value.
 * Numeric fields are cast down to byte or ushort. The sign of DamageRecoverRatio splits it between
 * drain and recoil. GetWeather is the one query that reads the static Section.WazaDataSystem
 * instead of the registry.
 */
using System;
using BattleEngine.Core.Types;
using BattleEngine.Data.Json;
using BattleEngine.Data.Loaders;
using BattleEngine.Event;
using BattleEngine.Daldedor.Status;

namespace BattleEngine.MainSystem;

/// <summary>
/// DataRegistry から IWazaDataProvider を実装するアダプター。
/// C++: WazaDataSystem の直接呼び出しを、IWazaDataProvider インターフェース経由にする。
/// </summary>
public sealed class WazaDataProvider : IWazaDataProvider
{
    /// <summary>
    /// Holds the source of every move record read here; the weather value is the one exception.
    /// </summary>
    private readonly DataRegistry _registry;

    public WazaDataProvider(DataRegistry registry)
    {
        _registry = registry ?? throw new ArgumentNullException(nameof(registry));
    }

    public PokeType GetType(WazaNo waza)
    {
        // A Null move yields Normal, and ParsePokeType also returns Normal for any unrecognised
        // string.
        if (waza == WazaNo.Null) return PokeType.Normal;
        var model = _registry.GetWaza(waza);
        return ParsePokeType(model.Type);
    }

    public WazaTarget GetWazaTarget(WazaNo waza)
    {
        // A Null move gives OpponentSelect, the same value ParseWazaTarget uses for unknown
        // strings.
        if (waza == WazaNo.Null) return WazaTarget.OpponentSelect;
        var model = _registry.GetWaza(waza);
        return ParseWazaTarget(model.Target);
    }

    public WazaDamageType GetDamageType(WazaNo waza)
    {
        if (waza == WazaNo.Null) return WazaDamageType.None;
        var model = _registry.GetWaza(waza);
        return ParseWazaDamageType(model.DamageType);
    }

    public ushort GetPower(WazaNo waza)
    {
        if (waza == WazaNo.Null) return 0;
        // Power is cast to ushort; for example, a record power of 90 returns 90.
        return (ushort)_registry.GetWaza(waza).Power;
    }

    public byte GetHitPer(WazaNo waza)
    {
        if (waza == WazaNo.Null) return 0;
        // The raw value is returned without capping, so a record of 101 returns 101; IsAlwaysHit
        // reads that same field.
        return (byte)_registry.GetWaza(waza).HitPer;
    }

    public ushort GetCriticalRank(WazaNo waza)
    {
        if (waza == WazaNo.Null) return 0;
        // IsMustCritical builds on this value after the ushort cast.
        return (ushort)_registry.GetWaza(waza).CriticalRank;
    }

    public byte GetHitCountMax(WazaNo waza)
    {
        if (waza == WazaNo.Null) return 0;
        return (byte)_registry.GetWaza(waza).HitCountMax;
    }

    public byte GetShrinkPer(WazaNo waza)
    {
        if (waza == WazaNo.Null) return 0;
        return (byte)_registry.GetWaza(waza).ShrinkPer;
    }

    public WazaSick GetSickID(WazaNo waza)
    {
        if (waza == WazaNo.Null) return WazaSick.None;
        var model = _registry.GetWaza(waza);
        return ParseWazaSick(model.SickID);
    }

    public byte GetSickPer(WazaNo waza)
    {
        if (waza == WazaNo.Null) return 0;
        return (byte)_registry.GetWaza(waza).SickPer;
    }

    public byte GetRecoverRatio(WazaNo waza)
    {
        if (waza == WazaNo.Null) return 0;
        return (byte)_registry.GetWaza(waza).HpRecoverRatio;
    }

    public bool IsTouch(WazaNo waza)
    {
        if (waza == WazaNo.Null) return false;
        return _registry.GetWaza(waza).Touch;
    }

    public bool CanThroughMigawari(WazaNo waza)
    {
        if (waza == WazaNo.Null) return false;
        return _registry.GetWaza(waza).MigawariThru;
    }

    public bool IsAlwaysHit(WazaNo waza)
    {
        if (waza == WazaNo.Null) return false;
        // A HitPer of 101 or more makes this true; for example, 100 gives false and 101 gives
        // true.
        return _registry.GetWaza(waza).HitPer >= 101;
    }

    public bool IsPluralHitWaza(WazaNo waza)
    {
        if (waza == WazaNo.Null) return false;
        // Only a maximum above one counts: HitCountMax 5 gives true, while 1 or 0 gives false.
        return _registry.GetWaza(waza).HitCountMax > 1;
    }

    public byte GetDrainRatio(WazaNo waza)
    {
        if (waza == WazaNo.Null) return 0;
        // C++互換: ドレインは HP 回復（DamageRecoverRatio > 0）で表現
        // rawValueのまま返す（C++: DrainRatio = rawValue）
        return (byte)_registry.GetWaza(waza).DamageRecoverRatio;
    }

    public byte GetRecoilRatio(WazaNo waza)
    {
        if (waza == WazaNo.Null) return 0;
        // C++互換: 反動は HP 減少（DamageRecoverRatio < 0）で表現
        var v = _registry.GetWaza(waza).DamageRecoverRatio;
        // Returns the magnitude of a negative value: -33 gives 33, and 0 or any positive value
        // gives 0.
        return v < 0 ? (byte)(-v) : (byte)0;
    }

    public SickContParam GetSickCont(WazaNo waza)
    {
        if (waza == WazaNo.Null) return default;
        var model = _registry.GetWaza(waza);
        var contType = ParseSickContType(model.SickCont);
        // Combines the parsed continuation type with the minimum and maximum turn counts, each
        // cast to byte; a Null move gives the default struct.
        return SickContParam.Create(contType, (byte)model.SickTurnMin, (byte)model.SickTurnMax);
    }

    public WazaRankEffect GetRankEffType(WazaNo waza, uint idx)
    {
        if (waza == WazaNo.Null) return WazaRankEffect.None;
        var model = _registry.GetWaza(waza);
        // Only indices 0, 1 and 2 name a slot; any larger index returns None rather than throwing.
        return idx switch
        {
            0 => ParseWazaRankEffect(model.RankEffType1),
            1 => ParseWazaRankEffect(model.RankEffType2),
            2 => ParseWazaRankEffect(model.RankEffType3),
            _ => WazaRankEffect.None,
        };
    }

    public int GetRankEffValue(WazaNo waza, uint idx)
    {
        if (waza == WazaNo.Null) return 0;
        var model = _registry.GetWaza(waza);
        // Follows the same slot rule as GetRankEffType: an index above 2 yields 0.
        return idx switch
        {
            0 => model.RankEffValue1,
            1 => model.RankEffValue2,
            2 => model.RankEffValue3,
            _ => 0,
        };
    }

    public uint GetRankEffCount(WazaNo waza)
    {
        if (waza == WazaNo.Null) return 0;
        var model = _registry.GetWaza(waza);
        // Counts slots whose type string is not exactly "NONE"; a slot holding another unmapped
        // string is still counted even though ParseWazaRankEffect turns it into None. For example,
        // "ATTACK", "NONE", "NONE" gives 1.
        uint count = 0;
        if (model.RankEffType1 != "NONE") count++;
        if (model.RankEffType2 != "NONE") count++;
        if (model.RankEffType3 != "NONE") count++;
        return count;
    }

    public byte GetDamageReactionRatio(WazaNo waza)
    {
        if (waza == WazaNo.Null) return 0;
        var v = _registry.GetWaza(waza).DamageRecoverRatio;
        // Performs the same computation as GetRecoilRatio: -25 gives 25, and non-negative values
        // give 0.
        return v < 0 ? (byte)(-v) : (byte)0;
    }

    public byte GetHPReactionRatio(WazaNo waza)
    {
        if (waza == WazaNo.Null) return 0;
        // Casts HpRecoverRatio straight to byte, whereas GetHPRecoverRatio clamps negative values
        // to 0.
        return (byte)_registry.GetWaza(waza).HpRecoverRatio;
    }

    public WazaCategory GetCategory(WazaNo waza)
    {
        if (waza == WazaNo.Null) return WazaCategory.Others;
        var model = _registry.GetWaza(waza);
        return ParseWazaCategory(model.Category);
    }

    public WazaRankEffect GetRankEffect(WazaNo waza, uint idx, out int volume)
    {
        // Both parts come through the slot getters, so a Null move or an index above 2 gives
        // volume 0 and None.
        volume = GetRankEffValue(waza, idx);
        return GetRankEffType(waza, idx);
    }

    public int GetPriority(WazaNo waza)
    {
        if (waza == WazaNo.Null) return 0;
        // Priority is returned signed and unclamped, so negative priorities pass through.
        return _registry.GetWaza(waza).Priority;
    }

    public byte GetRankEffectPer(WazaNo waza, uint idx)
    {
        if (waza == WazaNo.Null) return 0;
        var model = _registry.GetWaza(waza);
        // Follows the same slot rule as the other rank-effect getters: an index above 2 gives 0.
        return (byte)(idx switch
        {
            0 => model.RankEffPer1,
            1 => model.RankEffPer2,
            2 => model.RankEffPer3,
            _ => 0,
        });
    }

    public byte GetHPRecoverRatio(WazaNo waza)
    {
        if (waza == WazaNo.Null) return 0;
        var v = _registry.GetWaza(waza).HpRecoverRatio;
        // Negative values are clamped to 0: 50 gives 50, and -25 gives 0.
        return v > 0 ? (byte)v : (byte)0;
    }

    public int GetAISeqNo(WazaNo waza)
    {
        if (waza == WazaNo.Null) return 0;
        return _registry.GetWaza(waza).AiSeqNo;
    }

    /// <summary>
    /// Compares against Null only; it does not check that the registry holds the move.
    /// </summary>
    public bool IsValid(WazaNo waza) => waza != WazaNo.Null;

    public bool IsMustCritical(WazaNo waza)
    {
        if (waza == WazaNo.Null) return false;
        // Goes through GetCriticalRank, so a CriticalRank of 255 or more after the ushort cast
        // makes this true.
        return GetCriticalRank(waza) >= 255;
    }

    public int GetWeather(WazaNo waza)
    {
        if (waza == WazaNo.Null) return 0;
        // Reads from the static Section.WazaDataSystem that BattleSetup initializes; the result is
        // cast to byte before widening to int.
        return (byte)Section.WazaDataSystem.GetWeather(waza);
    }

    public int GetDamageRecoverRatio(WazaNo waza)
    {
        if (waza == WazaNo.Null) return 0;
        // Unlike the drain and recoil getters, this returns the signed raw value, so callers see
        // both directions.
        return _registry.GetWaza(waza).DamageRecoverRatio;
    }

    // ---- 文字列 → enum 変換 ヘルパー ----

    internal static PokeType ParsePokeType(string s) => s switch
    {
        "POKETYPE_NORMAL" => PokeType.Normal,
        "POKETYPE_KAKUTOU" => PokeType.Fighting,
        "POKETYPE_HIKOU" => PokeType.Flying,
        "POKETYPE_DOKU" => PokeType.Poison,
        "POKETYPE_JIMEN" => PokeType.Ground,
        "POKETYPE_IWA" => PokeType.Rock,
        "POKETYPE_MUSHI" => PokeType.Bug,
        "POKETYPE_GHOST" => PokeType.Ghost,
        "POKETYPE_HAGANE" => PokeType.Steel,
        "POKETYPE_HONOO" => PokeType.Fire,
        "POKETYPE_MIZU" => PokeType.Water,
        "POKETYPE_KUSA" => PokeType.Grass,
        "POKETYPE_DENKI" => PokeType.Electric,
        "POKETYPE_ESPER" => PokeType.Psychic,
        "POKETYPE_KOORI" => PokeType.Ice,
        "POKETYPE_DRAGON" => PokeType.Dragon,
        "POKETYPE_AKU" => PokeType.Dark,
        "POKETYPE_FAIRY" => PokeType.Fairy,
        _ => PokeType.Normal,
    };

    /// <summary>
    /// Matches exact strings only; anything else, including a different letter case, gives None.
    /// </summary>
    internal static WazaDamageType ParseWazaDamageType(string s) => s switch
    {
        "PHYSIC" => WazaDamageType.Physic,
        "SPECIAL" => WazaDamageType.Special,
        _ => WazaDamageType.None,
    };

    /// <summary>
    /// Unrecognised category strings fall back to Others, the same value a Null move gets in
    /// GetCategory.
    /// </summary>
    internal static WazaCategory ParseWazaCategory(string s) => s switch
    {
        "SIMPLE_DAMAGE" => WazaCategory.SimpleDamage,
        "SIMPLE_SICK" => WazaCategory.SimpleSick,
        "SIMPLE_EFFECT" => WazaCategory.SimpleEffect,
        "SIMPLE_RECOVER" => WazaCategory.SimpleRecover,
        "DAMAGE_SICK" => WazaCategory.DamageSick,
        "EFFECT_SICK" => WazaCategory.EffectSick,
        "DAMAGE_EFFECT" => WazaCategory.DamageEffect,
        "DAMAGE_EFFECT_USER" => WazaCategory.DamageEffectUser,
        "DRAIN" => WazaCategory.Drain,
        "ICHIGEKI" => WazaCategory.OneHitKO,
        "FIELD_EFFECT" => WazaCategory.FieldEffect,
        "SIDE_EFFECT" => WazaCategory.SideEffect,
        "PUSHOUT" => WazaCategory.PushOut,
        _ => WazaCategory.Others,
    };

    /// <summary>
    /// Unrecognised target strings fall back to OpponentSelect, while "TARGET_UNKNOWN" maps to
    /// Unknown.
    /// </summary>
    internal static WazaTarget ParseWazaTarget(string s) => s switch
    {
        "TARGET_OTHER_SELECT" => WazaTarget.OpponentSelect,
        "TARGET_FRIEND_USER_SELECT" => WazaTarget.AllyOrSelfSelect,
        "TARGET_FRIEND_SELECT" => WazaTarget.AllySelect,
        "TARGET_ENEMY_SELECT" => WazaTarget.EnemySelect,
        "TARGET_OTHER_ALL" => WazaTarget.AllExceptSelf,
        "TARGET_ENEMY_ALL" => WazaTarget.AllEnemies,
        "TARGET_FRIEND_ALL" => WazaTarget.AllAllies,
        "TARGET_USER" => WazaTarget.Self,
        "TARGET_ALL" => WazaTarget.All,
        "TARGET_ENEMY_RANDOM" => WazaTarget.RandomEnemy,
        "TARGET_FIELD" => WazaTarget.WholeField,
        "TARGET_SIDE_ENEMY" => WazaTarget.EnemySide,
        "TARGET_SIDE_FRIEND" => WazaTarget.OwnSide,
        "TARGET_UNKNOWN" => WazaTarget.Unknown,
        _ => WazaTarget.OpponentSelect,
    };

    /// <summary>
    /// "MULTI5" maps to AllStats; any unrecognised string gives None.
    /// </summary>
    internal static WazaRankEffect ParseWazaRankEffect(string s) => s switch
    {
        "ATTACK" => WazaRankEffect.Attack,
        "DEFENCE" => WazaRankEffect.Defense,
        "SP_ATTACK" => WazaRankEffect.SpAttack,
        "SP_DEFENCE" => WazaRankEffect.SpDefense,
        "AGILITY" => WazaRankEffect.Speed,
        "HIT" => WazaRankEffect.Accuracy,
        "AVOID" => WazaRankEffect.Evasion,
        "CRITICAL_RATIO" => WazaRankEffect.CriticalRate,
        "MULTI5" => WazaRankEffect.AllStats,
        _ => WazaRankEffect.None,
    };

    /// <summary>
    /// Both "WAZASICK_TYOUHATSU" and "WAZASICK_CHOUHATSU" map to Taunt, and unlisted strings give
    /// None.
    /// </summary>
    internal static WazaSick ParseWazaSick(string s) => s switch
    {
        "WAZASICK_MAHI" => WazaSick.Paralysis,
        "WAZASICK_NEMURI" => WazaSick.Sleep,
        "WAZASICK_KOORI" => WazaSick.Freeze,
        "WAZASICK_YAKEDO" => WazaSick.Burn,
        "WAZASICK_DOKU" => WazaSick.Poison,
        "WAZASICK_KONRAN" => WazaSick.Confusion,
        "WAZASICK_MEROMERO" => WazaSick.Infatuation,
        "WAZASICK_BIND" => WazaSick.Bind,
        "WAZASICK_AKUMU" => WazaSick.Nightmare,
        "WAZASICK_NOROI" => WazaSick.Curse,
        "WAZASICK_TYOUHATSU" => WazaSick.Taunt,
        "WAZASICK_ICHAMON" => WazaSick.Torment,
        "WAZASICK_KANASIBARI" => WazaSick.Disable,
        "WAZASICK_YADORIGI" => WazaSick.LeechSeed,
        "WAZASICK_SASIOSAE" => WazaSick.Embargo,
        "WAZASICK_KAIHUKUHUUJI" => WazaSick.HealBlock,
        "WAZASICK_ENCORE" => WazaSick.Encore,
        "WAZASICK_CHOUHATSU" => WazaSick.Taunt,
        "WAZASICK_IEKI" => WazaSick.GastroAcid,
        "WAZASICK_MIYABURU" => WazaSick.PierceImmunity,
        "WAZASICK_TELEKINESIS" => WazaSick.Telekinesis,
        "WAZASICK_AQUARING" => WazaSick.AquaRing,
        "WAZASICK_MAGNETRISE" => WazaSick.MagnetRise,
        _ => WazaSick.None,
    };

    /// <summary>
    /// Unrecognised continuation strings give None, which GetSickCont passes into
    /// SickContParam.Create together with the turn counts.
    /// </summary>
    internal static SickContType ParseSickContType(string s) => s switch
    {
        "PERMANENT" => SickContType.Permanent,
        "TURN" => SickContType.Turn,
        "POKE" => SickContType.Poke,
        "POKETURN" => SickContType.PokeTurn,
        _ => SickContType.None,
    };
}
