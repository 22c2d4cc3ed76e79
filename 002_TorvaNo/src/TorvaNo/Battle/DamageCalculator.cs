/*
 * Turns battle state into Gen-3-style numbers. CalcDamage picks attack and defense stats after
 * stage adjustments, then applies spread, weather, crit, random, same-type, type-effectiveness,
 * burn and extra multipliers in that order, truncating to an integer at each step. RollCritical,
 * RollMultiHitCount, AccuracyCheck and CanFlee are separate random rolls through
 * BattleUtils.RandomInt, each driven by a small lookup table or formula. GetTypeEffectiveness
 * reads the type chart from DataManager and adds per-battle exemptions on top. Nothing is kept
 * between calls except the static tables.
 */
namespace TorvaNo.Battle;

using System;
using TorvaNo.Data;

public static class DamageCalculator
{
    // Gen 3 modified crit denominators — NOT the Gen 6+ stages
    private static readonly int[] CritDenomTable = [24, 8, 2, 1];

    // Gen 3 multi-hit distribution (Bullet Seed, Icicle Spear): 35/35/15/15
    // 2 hits=35%, 3 hits=35%, 4 hits=15%, 5 hits=15%
    private static readonly int[] MultiHitWeights = [35, 35, 15, 15];

    // Gen 3 hit/evasion probability table: 13 stages (-6 to +6)
    private static readonly (int raw, int up)[] HitRankTable = [
        /* -6 */ (6, 18), /* -5 */ (6, 16), /* -4 */ (6, 14), /* -3 */ (6, 12),
        /* -2 */ (6, 10), /* -1 */ (6, 8),  /*  0 */ (6, 6),  /*  1 */ (8, 6),
        /*  2 */ (10, 6), /*  3 */ (12, 6), /*  4 */ (14, 6), /*  5 */ (16, 6),
        /*  6 */ (18, 6),
    ];

    /// <summary>
    /// Returns 0 for status moves or non-positive power. basePowerOverride replaces the move's
    /// power only when it is positive. The item mods are percentages, so 150 means ×1.5. The result
    /// is at least 1 unless the type multiplier is 0.
    /// </summary>
    public static int CalcDamage(BattleDaldedor attacker, BattleDaldedor defender,
        MoveData move, BattleState state, bool isCrit,
        int basePowerOverride = 0, float additionalModifier = 1f,
        int atkItemMod = 100, int defItemMod = 100,
        DaldedorType? moveTypeOverride = null)
    {
        if (move.Category == MoveCategory.Status) return 0;

        int power = basePowerOverride > 0 ? basePowerOverride : move.Power;
        if (power <= 0) return 0;

        var moveType = moveTypeOverride ?? move.Type;

        // These moves switch the special branch to the physical Defense stat and skip the
        // sandstorm Rock boost below.
        bool hitsPhysicalDefense = move.NumericId > 0 && (move.NumericId == (int)MoveId.Psyshock || move.NumericId == (int)MoveId.Psystrike || move.NumericId == (int)MoveId.SecretSword);
        bool attackerIgnoresStages = attacker.HasVolatile("ignore_def_stages");
        // With this move the Attack is read from the defender's stat instead of the attacker's.
        bool usesTargetAttack = move.NumericId > 0 && move.NumericId == (int)MoveId.FoulPlay;
        bool attackerIgnoresOpponentStages = attacker.Ability == AbilityId.Unaware;
        bool defenderIgnoresOpponentStages = defender.Ability == AbilityId.Unaware;

        bool isWonderRoom = state.WonderRoomTurns > 0;
        int atk, def;
        // Physical moves read Defense, or Special Defense under Wonder Room. Special moves read
        // Defense when exactly one of the physical-defense flag and Wonder Room holds, so both
        // together fall back to Special Defense. Each side's stages are zeroed when the other side
        // has Unaware.
        if (move.Category == MoveCategory.Physical)
        {
            atk = usesTargetAttack ? GetAttackStat(defender, StatType.Attack, isCrit, defenderIgnoresOpponentStages) : GetAttackStat(attacker, StatType.Attack, isCrit, defenderIgnoresOpponentStages);
            def = GetDefenseStat(defender, isWonderRoom ? StatType.SpDefense : StatType.Defense, isCrit, attackerIgnoresOpponentStages, attackerIgnoresStages);
        }
        else
        {
            atk = GetAttackStat(attacker, StatType.SpAttack, isCrit, defenderIgnoresOpponentStages);
            def = GetDefenseStat(defender, (hitsPhysicalDefense ? !isWonderRoom : isWonderRoom) ? StatType.Defense : StatType.SpDefense, isCrit, attackerIgnoresOpponentStages, attackerIgnoresStages);
        }

        if (atkItemMod != 100) atk = atk * atkItemMod / 100;
        if (defItemMod != 100) def = def * defItemMod / 100;
        if (state.CurrentWeather == Weather.Sandstorm && move.Category == MoveCategory.Special
            && defender.HasType(DaldedorType.Rock) && !hitsPhysicalDefense) def = def * 3 / 2;

        int level = attacker.Instance.Level;
        // This is the base formula with integer division at each step: level 50, power 80, atk 100
        // and def 100 give 22 × 80 × 100 / 100 / 50 + 2 = 37.
        int damage = ((2 * level / 5 + 2) * power * atk / def / 50 + 2);

        // Spread moves lose a quarter, so 37 becomes 27.
        if (attacker.SpreadMoveActive)
            damage = damage * 3 / 4;

        damage = ApplyWeatherModifier(damage, moveType, state.CurrentWeather);

        if (isCrit)
        {
            // Sniper raises crits to ×2.25 instead of ×1.5, so 37 becomes 83 rather than 55.
            damage = attacker.Ability == AbilityId.Sniper ? damage * 9 / 4 : damage * 3 / 2;
        }

        // The random roll scales damage to 85–100 percent; at 85, a damage of 55 becomes 46.
        int randomFactor = BattleUtils.RandomInt(85, 100);
        damage = damage * randomFactor / 100;

        bool isStruggle = move.NumericId > 0 && move.NumericId == (int)MoveId.Struggle;
        // The same-type bonus is keyed on the move type after any override; Struggle skips both
        // this bonus and type effectiveness.
        if (!isStruggle && attacker.HasType(moveType))
        {
            damage = attacker.Ability == AbilityId.Adaptability ? damage * 2 : damage * 3 / 2;
        }

        bool gravityActive = state?.GravityTurns > 0;
        float typeMod = isStruggle ? 1f : GetTypeEffectiveness(moveType, defender.Types, defender, attacker, gravityActive);
        // The cast truncates, so 45 × 0.5 gives 22.
        damage = (int)(damage * typeMod);

        // Burn halves physical damage unless the attacker has Guts or the facade volatile; special
        // moves are unaffected.
        if (move.Category == MoveCategory.Physical && attacker.Instance.Status == StatusCondition.Burn
            && attacker.Ability != AbilityId.Guts
            && !attacker.HasVolatile("facade_active"))
        {
            damage = damage * 50 / 100;
        }

        if (additionalModifier != 1f)
            damage = (int)(damage * additionalModifier);

        // A nonzero type multiplier keeps at least 1 damage, but an immunity (0) leaves the result
        // at 0.
        if (typeMod > 0 && damage < 1)
            damage = 1;

        return damage;
    }

    /// <summary>
    /// Gen 3 critical determination: probability = 1 / [24, 8, 2, 1] for stage 0-3.
    /// </summary>
    public static bool RollCritical(BattleDaldedor attacker, int moveCritRate = 0, BattleDaldedor defender = null)
    {
        // Battle Armor / Shell Armor: completely blocks crits
        if (defender != null && (defender.Ability == AbilityId.BattleArmor || defender.Ability == AbilityId.ShellArmor))
            return false;

        // The combined stage is clamped first, and then Focus Energy (+2) and Super Luck (+1) are
        // each added with a cap at 3, so the table index stays in range; stage 1 with Focus Energy
        // reaches 3.
        int stage = Math.Clamp(attacker.CritStage + moveCritRate, 0, 3);
        if (attacker.FocusEnergyActive)
            stage = Math.Min(stage + 2, 3);
        if (attacker.Ability == AbilityId.SuperLuck)
            stage = Math.Min(stage + 1, 3);

        int denom = CritDenomTable[stage];
        // The crit succeeds when the roll over 0..denom−1 lands on 0, so stage 0 is 1 in 24 and
        // stage 3's range holds only 0.
        return BattleUtils.RandomInt(0, denom - 1) == 0;
    }

    /// <summary>
    /// Gen 3 multi-hit distribution: 2 hits 35%, 3 hits 35%, 4 hits 15%, 5 hits 15%.
    /// </summary>
    public static int RollMultiHitCount()
    {
        // A roll of 0..99 is compared with the running totals 35, 70, 85 and 100; a roll of 50
        // falls in the second band and returns 3 hits.
        int roll = BattleUtils.RandomInt(0, 99);
        int cumulative = 0;
        for (int i = 0; i < MultiHitWeights.Length; i++)
        {
            cumulative += MultiHitWeights[i];
            if (roll < cumulative)
                return i + 2;
        }
        // This is the fallback for a roll at or beyond the summed weights.
        return 5;
    }

    /// <summary>
    /// Multiplies the chart value for each defending type, and a skipped type counts as ×1. If the
    /// chart gives 2 against both types, the result is 4.
    /// </summary>
    public static float GetTypeEffectiveness(DaldedorType atkType, DaldedorType[] defTypes, BattleDaldedor defender = null, BattleDaldedor attacker = null, bool gravityActive = false)
    {
        float effectiveness = 1f;
        foreach (var defType in defTypes)
        {
            if (defender != null)
            {
                // Foresight on the defender or a Scrappy attacker removes Ghost's immunity to
                // Normal and Fighting; Miracle Eye does the same for Dark against Psychic.
                bool hasForesight = defender.Foresight || defender.HasVolatile("foresight")
                    || (attacker != null && attacker.Ability == AbilityId.Scrappy);
                if ((defType == DaldedorType.Ghost && (atkType == DaldedorType.Normal || atkType == DaldedorType.Fighting)) && hasForesight) continue;
                if (defType == DaldedorType.Dark && atkType == DaldedorType.Psychic && (defender.MiracleEye || defender.HasVolatile("miracleeye"))) continue;
            }
            // Gravity lets Ground moves hit a Flying type as neutral.
            if (gravityActive && atkType == DaldedorType.Ground && defType == DaldedorType.Flying)
                continue;
            float effect = GetSingleTypeEffectiveness(atkType, defType);
            if (effect == 0f && defender != null && defender.HeldItem == ItemId.RingTarget)
                effect = 1f; // Ring Target makes immunities become neutral
            effectiveness *= effect;
        }
        return effectiveness;
    }

    public static float GetSingleTypeEffectiveness(DaldedorType atk, DaldedorType def)
    {
        // Falls back to a neutral 1 when DataManager has no instance.
        var dm = DataManager.Instance;
        if (dm != null)
            return dm.TypeChart.GetEffectiveness(atk, def);
        return 1f;
    }

    private static int GetAttackStat(BattleDaldedor attacker, StatType stat, bool isCrit, bool opponentUnaware = false)
    {
        int stage = attacker.GetStage(stat);
        // A crit ignores the attacker's negative stages but keeps its positive ones.
        if (isCrit && stage < 0) stage = 0;
        if (opponentUnaware) stage = 0; // Unaware defender ignores attacker boosts
        return ApplyStage(GetBaseStat(attacker, stat), stage);
    }

    private static int GetDefenseStat(BattleDaldedor defender, StatType stat, bool isCrit, bool opponentUnaware = false, bool ignoreStages = false)
    {
        int stage = defender.GetStage(stat);
        if (ignoreStages) stage = 0;
        // A crit ignores the defender's positive stages but keeps its negative ones. Unaware or
        // the ignore-stages flag zeroes the stage in either direction.
        if (isCrit && stage > 0) stage = 0;
        if (opponentUnaware) stage = 0; // Unaware attacker ignores defender boosts
        return ApplyStage(GetBaseStat(defender, stat), stage);
    }

    private static int GetBaseStat(BattleDaldedor pkmn, StatType stat)
    {
        return pkmn.GetBattleStat(stat);
    }

    private static int ApplyStage(int baseStat, int stage)
    {
        // The stage multiplier is (2+s)/2 upward and 2/(2+|s|) downward, with truncation; base 100
        // gives 200 at +2 and 66 at −1.
        if (stage > 0)
            return baseStat * (2 + stage) / 2;
        if (stage < 0)
            return baseStat * 2 / (2 + Math.Abs(stage));
        return baseStat;
    }

    private static int ApplyWeatherModifier(int damage, DaldedorType moveType, Weather weather)
    {
        // Rain and sun boost their matching type ×1.5 and halve the opposing one; other weather
        // changes nothing.
        if (weather == Weather.Rain)
        {
            if (moveType == DaldedorType.Water) return damage * 3 / 2;
            if (moveType == DaldedorType.Fire) return damage / 2;

        }
        else if (weather == Weather.Sun)
        {
            if (moveType == DaldedorType.Fire) return damage * 3 / 2;
            if (moveType == DaldedorType.Water) return damage / 2;
        }
        return damage;
    }

    /// <summary>
    /// Gen 3 accuracy check using the probability lookup table.
    /// Effective stage = clamp(6 + accuracyStage - evasionStage, 0, 12)
    /// probability = table_raw / table_denom
    /// effective_moveAcc = moveAcc * probability (integer arithmetic)
    /// </summary>
    public static bool AccuracyCheck(BattleDaldedor attacker, BattleDaldedor defender, MoveData move, BattleState state = null, int itemAccuracyMod = 100, int accuracyOverride = -1)
    {
        // No Guard on either side, Telekinesis on the target, or a move accuracy of 0 or less
        // skips the roll and counts as a hit.
        if (attacker.Ability == AbilityId.NoGuard || defender.Ability == AbilityId.NoGuard) return true;
        if (defender.TelekineseTurns > 0) return true; // Telekinesis guarantees hit
        int moveAcc = accuracyOverride > 0 ? accuracyOverride : move.Accuracy;
        if (moveAcc <= 0) return true;

        // Ability multipliers act on move accuracy before stages: 80 with Compound Eyes becomes
        // 104, and Hustle takes a physical move's 100 down to 80.
        if (attacker.Ability == AbilityId.CompoundEyes)
            moveAcc = moveAcc * 13 / 10;
        if (attacker.Ability == AbilityId.Hustle && move.Category == MoveCategory.Physical)
            moveAcc = moveAcc * 8 / 10;

        if (state != null)
        {
            // Victory Star on any living slot of the attacker's side raises accuracy by a tenth,
            // and only once, because the loop stops at the first match. Without state, only the
            // attacker's own ability counts.
            var side = state.Sides[attacker.SideIndex];
            foreach (var s in side.ActiveSlots)
            {
                if (s != null && !s.IsFainted && s.Ability == AbilityId.VictoryStar)
                {
                    moveAcc = moveAcc * 11 / 10;
                    break;
                }
            }
        }
        else if (attacker.Ability == AbilityId.VictoryStar)
        {
            moveAcc = moveAcc * 11 / 10;
        }

        int accStage = attacker.AccuracyStage;
        int evaStage = defender.EvasionStage;

        // Unaware drops the other side's stage. Keen Eye and Foresight cancel only positive
        // evasion, while the ignore-stages volatile zeroes evasion either way.
        if (attacker.Ability == AbilityId.Unaware)
            evaStage = 0;
        if (defender.Ability == AbilityId.Unaware)
            accStage = 0;

        if (attacker.Ability == AbilityId.KeenEye && evaStage > 0)
            evaStage = 0;
        if (evaStage > 0)
        {
            if (defender.Foresight || defender.HasVolatile("foresight"))
                evaStage = 0;
        }

        if (attacker.HasVolatile("ignore_def_stages"))
            evaStage = 0;

        int effectiveStage = Math.Clamp(6 + accStage - evaStage, 0, 12);
        var (rawHitRate, upHitRate) = HitRankTable[effectiveStage];
        // For example, an accuracy stage of +1 against no evasion gives index 7, so 90 × 8 / 6 =
        // 120, which is capped to 100 later.
        int effectiveMoveAcc = moveAcc * rawHitRate / upHitRate;

        // Evasion abilities combine as a percentage: Sand Veil in a sandstorm gives 80, and
        // Tangled Feet while confused halves that to 40.
        int finalAcc = 100;
        if (state != null && state.CurrentWeather == Weather.Sandstorm &&
            defender.Ability == AbilityId.SandVeil)
            finalAcc = finalAcc * 4 / 5;
        if (state != null && state.CurrentWeather == Weather.Hail &&
            defender.Ability == AbilityId.SnowCloak)
            finalAcc = finalAcc * 4 / 5;
        if (defender.ConfusionTurns > 0 && defender.Ability == AbilityId.TangledFeet)
            finalAcc /= 2;

        if (finalAcc != 100)
            effectiveMoveAcc = effectiveMoveAcc * finalAcc / 100;

        // Gravity multiplies accuracy by 5/3, applied after the evasion percentage and before the
        // item percentage.
        if (state != null && state.GravityTurns > 0)
            effectiveMoveAcc = effectiveMoveAcc * 5 / 3;

        if (itemAccuracyMod != 100)
            effectiveMoveAcc = effectiveMoveAcc * itemAccuracyMod / 100;

        // The cap at 100 comes before Wonder Skin, which then limits status moves to 50.
        if (effectiveMoveAcc > 100) effectiveMoveAcc = 100;

        // Wonder Skin: status moves have 50% max accuracy
        if (defender.Ability == AbilityId.WonderSkin && move.Category == MoveCategory.Status && effectiveMoveAcc > 50)
            effectiveMoveAcc = 50;

        // The roll must not exceed the final value, so an accuracy of 60 hits on rolls up to 60.
        return BattleUtils.RandomInt(1, 100) <= effectiveMoveAcc;
    }

    /// <summary>
    /// Escape formula: A = floor(playerSpeed*128/enemySpeed) + attempts*80
    /// Escape if A > random(0, 255).
    /// </summary>
    public static bool CanFlee(BattleDaldedor player, BattleDaldedor enemy, int attempts)
    {
        int playerSpeed = player.GetEffectiveSpeed(null);
        int enemySpeed = enemy.GetEffectiveSpeed(null);
        // A zero enemy speed or a faster player escapes without a roll; equal speeds fall through
        // to the formula.
        if (enemySpeed == 0) return true;
        if (playerSpeed > enemySpeed) return true;
        // Example: speed 50 against 100 with attempts 1 gives 64 + 80 = 144, which escapes on
        // rolls below 144.
        int a = playerSpeed * 128 / enemySpeed + attempts * 80;
        return a > BattleUtils.RandomInt(0, 255);
    }
}
