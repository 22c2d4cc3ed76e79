namespace TorvaNo.Battle;

using System;
using TorvaNo.Data;

/// <summary>
/// Gen 3 catch rate calculator with 21 Gen 3/4 ball modifiers.
///
/// Gen 3 formula:
///   bonusStatus = statusModifier(2.5 sleep/freeze, 1.5 burn/para/poison, 1)
///   a = floor((3 * MaxHP - 2 * CurrentHP) * CatchRate * BallMod) / (3 * MaxHP)
///   a *= bonusStatus
///   if level &lt;= 20: a *= (30 - level) / 10
///   a = clamp(a, 1, 255)
///   EscapePower = 2^16 / (255/a)^(3/16)
///   X = floor(a / 6)
/// </summary>
public static class CatchCalculator
{
    /// <summary>
    /// Calculates whether a Daldedor is caught, and if not, how many times the ball shakes.
    /// Returns (shake_count, success).
    ///   success=true: caught (all 4 checks passed).
    ///   success=false, shakes=0..3: break free (fewer than 4 checks passed).
    /// </summary>
    public static (int shakes, bool success) Calculate(BattleDaldedor target, string ballId, BattleState state)
    {
        // MaxHp of zero would divide by zero below, so the target is assumed to have a positive
        // maximum.
        int maxHp = target.MaxHp;
        int currentHp = target.CurrentHp;
        int catchRate = GetBaseCatchRate(target.Instance.SpeciesDexNumber) * Systems.DebugSettings.Instance.CatchRateMultiplier;
        float ballMod = GetBallModifier(ballId, target, state);

        // Gen 3 simplified formula
        float statusBonus = GetStatusModifier(target.Instance.Status);
        // The inner cast truncates the numerator before dividing, matching the floor in the
        // formula. Example: MaxHp 100, CurrentHp 50, rate 45, ball 1.5 gives
        // floor(200*45*1.5)=13500, /300 = 45, then times status.
        int a = (int)((int)(((3 * maxHp - 2 * currentHp) * catchRate) * ballMod) / (3.0 * maxHp) * statusBonus);

        // Low level bonus
        if (target.Instance.Level <= 20)
        {
            // Only levels up to 20 get here, so the factor runs from 2.9 at level 1 down to 1.0 at
            // level 20.
            float lowLevelMod = (30f - target.Instance.Level) / 10f;
            a = (int)(a * lowLevelMod);
        }

        // The lower bound of 1 keeps 255/a finite in the Pow below; the upper bound caps Master
        // Ball results.
        a = Math.Clamp(a, 1, 255);

        // Maximum catch value always catches
        if (a >= 255)
            return (shakes: 3, success: true);

        // 4 independent checks using Gen 3 escape probability curve:
        // denom = floor(65536 / (255/a)^(3/16))
        // X = floor(a / 6) — quick-catch threshold
        int denom = (int)(65536.0 / Math.Pow(255.0 / a, 3.0 / 16.0));
        // Integer division; a below 6 gives x = 0, so the quick-catch branch can never fire.
        int x = a / 6;

        // First check
        if (BattleUtils.RandomInt(0, 255) < x)
        {
            // Quick catch — still needs one denom check to succeed
            if (BattleUtils.RandomInt(0, 65535) < denom)
                return (shakes: 3, success: true);
            // Quick check passed but denom check failed — breaks free with 0 shakes
            return (shakes: 0, success: false);
        }

        // 4 escape checks — count how many pass (= number of shakes)
        int shakes = 0;
        // A loop that ends without a break means all four checks passed, which is the only caught
        // result.
        for (int i = 0; i < 4; i++)
        {
            if (BattleUtils.RandomInt(0, 65535) >= denom)
                break; // Broke free
            shakes++;
        }

        // A catch still reports three shakes, so callers must read success rather than the count
        // to tell a catch from a three-shake escape.
        return (
            shakes: shakes >= 4 ? 3 : shakes,
            success: shakes >= 4
        );
    }

    private static int GetBaseCatchRate(int dexNumber)
    {
        // With no DataManager or a species rate of zero or less, the fallback rate of 45 is used.
        var species = DataManager.Instance?.GetSpecies(dexNumber);
        if (species?.CatchRate > 0)
            return species.CatchRate;
        return 45;
    }

    /// <summary>
    /// Gen 3 ball modifier mapping using simple multipliers.
    /// Gen 3 balls: Poke, Great, Ultra, Master.
    /// Gen 4 additions: Net, Nest, Repeat, Timer, Luxury, Premier (stub).
    /// </summary>
    private static float GetBallModifier(string ballId, BattleDaldedor target, BattleState state)
    {
        // Unknown IDs, including "poke_ball", fall to the default multiplier of 1.
        return ballId switch
        {
            "great_ball" => 1.5f,
            "ultra_ball" => 2.0f,
            "master_ball" => 255f,
            // Gen 4 balls
            "net_ball" => (target.HasType(DaldedorType.Water) || target.HasType(DaldedorType.Bug)) ? 3.5f : 1f,
            "nest_ball" => target.Instance.Level < 30
                ? Math.Min(4f, Math.Max(1f, (41f - target.Instance.Level) / 10f))
                : 1f,
            "repeat_ball" => 3f,
            "timer_ball" => Math.Min(4f, 1f + state.TurnNumber * 1229f / 4096f),
            "dive_ball" => state.IsWater ? 3.5f : 1f,
            "dusk_ball" => (state.IsNight || state.IsCave) ? 3f : 1f,
            "quick_ball" => state.TurnNumber == 0 ? 5f : 1f,
            "fast_ball" => 4f,
            "level_ball" => GetLevelBallMod(target.Instance.Level, state.PlayerActive?.Instance?.Level ?? 50),
            "love_ball" => 8f,
            "heavy_ball" => 1f, // Gen 4: +20 if weight >= 600kg, -20 if < 300kg (not modeled)
            "lure_ball" => state.IsWater ? 4f : 1f,
            "moon_ball" => 1f,
            "dream_ball" => target.Instance.Status == StatusCondition.Sleep ? 4f : 1f,
            "friend_ball" or "luxury_ball" or "heal_ball" or "premier_ball" => 1f,
            _ => 1f,
        };
    }

    /// <summary>
    /// Checks run from the largest ratio down, so the first match wins. Example: target 10, player
    /// 40 gives 8; player 25 gives 4; player 11 gives 2.
    /// </summary>
    private static float GetLevelBallMod(int targetLevel, int playerLevel)
    {
        if (playerLevel >= targetLevel * 4) return 8f;
        if (playerLevel >= targetLevel * 2) return 4f;
        if (playerLevel > targetLevel) return 2f;
        return 1f;
    }

    /// <summary>
    /// BadPoison counts the same as ordinary poison.
    /// </summary>
    private static float GetStatusModifier(StatusCondition status) => status switch
    {
        StatusCondition.Freeze or StatusCondition.Sleep => 2.5f,
        StatusCondition.Burn or StatusCondition.Paralysis or StatusCondition.Poison or StatusCondition.BadPoison => 1.5f,
        _ => 1f,
    };
}
