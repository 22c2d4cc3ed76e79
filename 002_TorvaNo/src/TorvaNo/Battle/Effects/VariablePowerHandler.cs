using System;
using TorvaNo.Data;

namespace TorvaNo.Battle.Effects
{
    /// <summary>
    /// Variable-power move adjustments applied BEFORE damage calc.
    ///
    /// Returns a modified MoveSlot clone with the right base power for the current context.
    /// The original move data is NOT mutated — we always clone.
    ///
    /// Covered (MVP scope):
    ///   - return / frustration  (friendship-based)
    ///   - flail / reversal      (HP-based)
    ///   - eruption / water_spout (current HP %)
    ///   - gyro_ball             (user spd / target spd)
    ///   - electro_ball          (user spd / target spd)
    ///   - low_kick / grass_knot (target weight)
    ///   - heavy_slam / heat_crash (user weight / target weight)
    ///   - stored_power          (user stat boosts)
    ///   - punishment            (target stat boosts)
    ///   - wring_out / crush_grip (target HP %)
    ///   - trump_card            (remaining PP)
    ///   - solar_beam            (halved in rain/sand/hail)
    /// </summary>
    public static class VariablePowerHandler
    {
        /// <summary>
        /// Checks run in a fixed order and the first matching move ID returns, so each move gets at
        /// most one adjustment. Any move not matched comes back as the same instance, not a copy.
        /// </summary>
        public static MoveSlot AdjustPower(BattleDaldedor user, BattleDaldedor target, MoveSlot moveSlot, MoveEffectData effect, BattleState state)
        {
            // ----- Friendship-based (return / frustration) -----
            if (moveSlot.MoveId == "return")
            {
                int happiness = user.Instance.Happiness;
                // Integer division truncates: happiness 255 gives 102, and 2 gives 0, which the
                // Max below raises to 1.
                int power = happiness * 2 / 5;
                return CloneSlotWithPower(moveSlot, Math.Max(1, power));
            }
            if (moveSlot.MoveId == "frustration")
            {
                int happiness = user.Instance.Happiness;
                // Mirrors return: happiness 0 gives 102, and 255 gives 0, which is raised to 1.
                int power = (255 - happiness) * 2 / 5;
                return CloneSlotWithPower(moveSlot, Math.Max(1, power));
            }

            // ----- HP-based (flail / reversal) -----
            if (moveSlot.MoveId == "flail" || moveSlot.MoveId == "reversal")
            {
                // Scales HP to 0–48 so the thresholds work without floats, e.g. 10 of 100 HP gives
                // 480/100 = 4, which means power 150. Max(1, MaxHp) guards against division by
                // zero.
                int hpFrac = (user.Instance.CurrentHp * 48) / Math.Max(1, user.Instance.MaxHp);
                int power;
                if (hpFrac < 2) power = 200;
                else if (hpFrac < 5) power = 150;
                else if (hpFrac < 10) power = 100;
                else if (hpFrac < 17) power = 80;
                else if (hpFrac < 33) power = 40;
                else power = 20;
                return CloneSlotWithPower(moveSlot, power);
            }

            // ----- Eruption / Water Spout (HP%) -----
            if (moveSlot.MoveId == "eruption" || moveSlot.MoveId == "water_spout")
            {
                // Multiplies before dividing to keep precision, e.g. 75 of 100 HP gives 112. At 0
                // HP it is clamped to 1.
                int power = Math.Max(1, 150 * user.Instance.CurrentHp / Math.Max(1, user.Instance.MaxHp));
                return CloneSlotWithPower(moveSlot, power);
            }

            // ----- Gyro Ball (user spd / target spd) -----
            if (moveSlot.MoveId == "gyro_ball")
            {
                int userSpd = Math.Max(1, user.GetEffectiveSpeed());
                int targetSpd = Math.Max(1, target.GetEffectiveSpeed());
                // Both speeds are clamped to at least 1 so neither can divide by zero. Power is
                // capped at 150, e.g. target 200 and user 20 gives 250, which becomes 150.
                int power = Math.Min(150, 25 * targetSpd / userSpd);
                return CloneSlotWithPower(moveSlot, Math.Max(1, power));
            }

            // ----- Electro Ball (user spd / target spd) -----
            if (moveSlot.MoveId == "electro_ball")
            {
                int userSpd = Math.Max(1, user.GetEffectiveSpeed());
                int targetSpd = Math.Max(1, target.GetEffectiveSpeed());
                // Integer division: user 119 and target 60 gives ratio 1, so power 60. Any user
                // slower than the target gives 0, so power 40.
                int ratio = userSpd / targetSpd; // integer ratio
                int power;
                if (ratio >= 4) power = 150;
                else if (ratio >= 3) power = 120;
                else if (ratio >= 2) power = 80;
                else if (ratio >= 1) power = 60;
                else power = 40;
                return CloneSlotWithPower(moveSlot, power);
            }

            // ----- Weight-based (low kick / grass knot) -----
            if (moveSlot.MoveId == "low_kick" || moveSlot.MoveId == "grass_knot")
            {
                // An unknown species counts as weight 50, which lands in the 80-power bracket.
                float weight = DataManager.Instance.GetSpecies(target.Instance.SpeciesDexNumber)?.Weight ?? 50f;
                int power;
                if (weight >= 200) power = 120;
                else if (weight >= 100) power = 100;
                else if (weight >= 50) power = 80;
                else if (weight >= 25) power = 60;
                else if (weight >= 10) power = 40;
                else power = 20;
                return CloneSlotWithPower(moveSlot, power);
            }

            // ----- Heavy slam / Heat crash (user/target weight) -----
            if (moveSlot.MoveId == "heavy_slam" || moveSlot.MoveId == "heat_crash")
            {
                float userWeight = DataManager.Instance.GetSpecies(user.Instance.SpeciesDexNumber)?.Weight ?? 50f;
                // Target weight is floored at 0.1 so the ratio never divides by zero. Both weights
                // fall back to 50 when the species is not found.
                float targetWeight = Math.Max(0.1f, DataManager.Instance.GetSpecies(target.Instance.SpeciesDexNumber)?.Weight ?? 50f);
                // Float ratio, e.g. 250 over 60 is about 4.17, which gives power 100.
                float ratio = userWeight / targetWeight;
                int power;
                if (ratio >= 5f) power = 120;
                else if (ratio >= 4f) power = 100;
                else if (ratio >= 3f) power = 80;
                else if (ratio >= 2f) power = 60;
                else power = 40;
                return CloneSlotWithPower(moveSlot, power);
            }

            // ----- Stored Power (user stat boosts) -----
            if (moveSlot.MoveId == "stored_power")
            {
                // Only positive stages count, and lowered stats never reduce the total, e.g. +2
                // Atk and -1 Def sums to 2, which gives power 60.
                int boosts = Math.Max(0, user.AtkStage) + Math.Max(0, user.DefStage) + Math.Max(0, user.SpAStage)
                           + Math.Max(0, user.SpDStage) + Math.Max(0, user.SpeStage)
                           + Math.Max(0, user.AccuracyStage) + Math.Max(0, user.EvasionStage);
                int power = 20 + 20 * boosts;
                return CloneSlotWithPower(moveSlot, power);
            }

            // ----- Punishment (target stat boosts) -----
            if (moveSlot.MoveId == "punishment")
            {
                int boosts = Math.Max(0, target.AtkStage) + Math.Max(0, target.DefStage) + Math.Max(0, target.SpAStage)
                           + Math.Max(0, target.SpDStage) + Math.Max(0, target.SpeStage)
                           + Math.Max(0, target.AccuracyStage) + Math.Max(0, target.EvasionStage);
                // Capped at 200, so seven or more positive stages all give the same power.
                int power = Math.Min(200, 60 + 20 * boosts);
                return CloneSlotWithPower(moveSlot, power);
            }

            // ----- Wring Out / Crush Grip (target HP%) -----
            if (moveSlot.MoveId == "wring_out" || moveSlot.MoveId == "crush_grip")
            {
                // Scales from 120 down with the target's HP share, e.g. 50 of 200 HP gives 30. A
                // fainted target still yields 1.
                int power = Math.Max(1, 120 * target.Instance.CurrentHp / Math.Max(1, target.Instance.MaxHp));
                return CloneSlotWithPower(moveSlot, power);
            }

            // ----- Trump Card (remaining PP) -----
            if (moveSlot.MoveId == "trump_card")
            {
                int pp = moveSlot.CurrentPp;
                // Reads the PP stored on the slot as it is now; the table gives 200 at zero or
                // below, e.g. 4 or more PP gives 40.
                int power = pp switch
                {
                    <= 0 => 200,
                    1 => 80,
                    2 => 60,
                    3 => 50,
                    _ => 40
                };
                return CloneSlotWithPower(moveSlot, power);
            }

            // ----- Solar Beam is halved in rain/sand/hail -----
            if (moveSlot.MoveId == "solar_beam" &&
                (state.CurrentWeather == Weather.Rain ||
                 state.CurrentWeather == Weather.Sandstorm ||
                 state.CurrentWeather == Weather.Hail))
            {
                // Halved with integer division, so an odd base power rounds down.
                return CloneSlotWithPower(moveSlot, moveSlot.Power / 2);
            }

            return moveSlot;
        }

        /// <summary>
        /// Create a shallow clone of a MoveSlot with a new power value.
        /// Used by VariablePowerHandler since we don't mutate the source MoveSlot.
        /// </summary>
        public static MoveSlot CloneSlotWithPower(MoveSlot src, int power)
        {
            // Copies only these fields onto a new slot; any other MoveSlot member keeps its
            // default on the clone.
            return new MoveSlot
            {
                MoveId      = src.MoveId,
                MoveName    = src.MoveName,
                Type        = src.Type,
                Category    = src.Category,
                Power       = power,
                Accuracy    = src.Accuracy,
                CurrentPp   = src.CurrentPp,
                MaxPp       = src.MaxPp
            };
        }
    }
}
