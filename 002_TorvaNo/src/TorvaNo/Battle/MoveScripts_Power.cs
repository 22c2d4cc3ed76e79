/*
 * Builds move scripts that work out base power, change a move's type, or add effects after a hit,
 * all from the current battle state. Register stores one MoveScript per MoveId in
 * MoveScriptRegistry. Each script is a set of lambdas that read a shared context holding the user,
 * target, battle state, RNG and move slot. Private helpers at the bottom hold the stat-stage, HP,
 * weight and berry tables that several moves share. Present and Magnitude roll their power in
 * OnModifyMove and write it to ctx.OverrideBasePower, and Present hands its heal choice to OnHit
 * through a volatile on the user.
 */
using System;
using System.Collections.Generic;
using TorvaNo.Data;

namespace TorvaNo.Battle
{
    /// <summary>
    /// Stateless holder: everything it does lives in the registry entries that Register creates.
    /// </summary>
    public static class MoveScripts_Power
    {
        /// <summary>
        /// Each call to Register adds one entry per move in this file, so the registry has none of
        /// these scripts until this method has run.
        /// </summary>
        public static void Register()
        {
            // ── BasePowerCallback ───────────────────────────────────────

            MoveScriptRegistry.Register(MoveId.Facade, new MoveScript
            {
                BasePowerCallback = ctx =>
                {
                    // Sleep and the None status are not in the list, so a sleeping or healthy user
                    // gets 0 here rather than 140.
                    var status = ctx.User.Instance.Status;
                    // The doubled value is 70 * 2 = 140.
                    return status is StatusCondition.Burn or StatusCondition.Poison or StatusCondition.BadPoison or StatusCondition.Paralysis ? 70 * 2 : 0;
                }
            });

            // The power depends on whether the target has already acted this turn, so it follows
            // the action order of the turn: 100 if it has, 0 if not.
            MoveScriptRegistry.Register(MoveId.Payback, new MoveScript
            {
                BasePowerCallback = ctx => ctx.Target.HasActedThisTurn ? 50 * 2 : 0
            });

            // Reads the user's WasHitThisTurn flag, giving 120 if it was hit earlier in the turn.
            MoveScriptRegistry.Register(MoveId.Revenge, new MoveScript
            {
                BasePowerCallback = ctx => ctx.User.WasHitThisTurn ? 60 * 2 : 0
            });

            // Same rule and same 120 as Revenge above.
            MoveScriptRegistry.Register(MoveId.Avalanche, new MoveScript
            {
                BasePowerCallback = ctx => ctx.User.WasHitThisTurn ? 60 * 2 : 0
            });

            // Keys on the target's TookDamageThisTurn flag rather than on who hit it.
            MoveScriptRegistry.Register(MoveId.Assurance, new MoveScript
            {
                BasePowerCallback = ctx => ctx.Target.TookDamageThisTurn ? 60 * 2 : 0
            });

            // Only a target that is marked as switching raises the value to 80.
            MoveScriptRegistry.Register(MoveId.Pursuit, new MoveScript
            {
                BasePowerCallback = ctx => ctx.Target.IsSwitching ? 40 * 2 : 0
            });

            // Any held item, even one that is unusable, keeps the result at 0. Only ItemId.None
            // gives 110.
            MoveScriptRegistry.Register(MoveId.Acrobatics, new MoveScript
            {
                BasePowerCallback = ctx => ctx.User.HeldItem == ItemId.None ? 55 * 2 : 0
            });

            MoveScriptRegistry.Register(MoveId.WakeUpSlap, new MoveScript
            {
                BasePowerCallback = ctx => ctx.Target.Instance.Status == StatusCondition.Sleep ? 60 * 2 : 0,
                OnAfterHit = (ctx, totalDamage) =>
                {
                    var events = new List<BattleEvent>();
                    if (ctx.Target.Instance.Status == StatusCondition.Sleep)
                    {
                        ctx.Target.Instance.Status = StatusCondition.None;
                        // Clearing SleepTurns together with the status keeps a stale sleep counter
                        // from being left on a target that is no longer asleep.
                        ctx.Target.SleepTurns = 0;
                        // Status is set to Sleep with Cured true, so the event describes the
                        // status that was taken away, not the new one.
                        events.Add(new StatusEvent { IsPlayer = ctx.Target.IsPlayer, DaldedorName = ctx.Target.DisplayName, Status = StatusCondition.Sleep, Cured = true });
                        events.Add(new MessageEvent(ctx.Target.DisplayName + " woke up!", false));
                    }
                    return events;
                }
            });

            MoveScriptRegistry.Register(MoveId.SmellingSalts, new MoveScript
            {
                BasePowerCallback = ctx => ctx.Target.Instance.Status == StatusCondition.Paralysis ? 60 * 2 : 0,
                OnAfterHit = (ctx, totalDamage) =>
                {
                    var events = new List<BattleEvent>();
                    // Same cure-after-hit pattern as Wake-Up Slap, but there is no turn counter to
                    // reset for paralysis.
                    if (ctx.Target.Instance.Status == StatusCondition.Paralysis)
                    {
                        ctx.Target.Instance.Status = StatusCondition.None;
                        events.Add(new StatusEvent { IsPlayer = ctx.Target.IsPlayer, DaldedorName = ctx.Target.DisplayName, Status = StatusCondition.Paralysis, Cured = true });
                        events.Add(new MessageEvent(ctx.Target.DisplayName + " was cured of paralysis!", false));
                    }
                    return events;
                }
            });

            MoveScriptRegistry.Register(MoveId.Hex, new MoveScript
            {
                BasePowerCallback = ctx =>
                {
                    // Any non-None status, sleep included, gives 130.
                    return ctx.Target.Instance.Status != StatusCondition.None ? 65 * 2 : 0;
                }
            });

            MoveScriptRegistry.Register(MoveId.WeatherBall, new MoveScript
            {
                OnModifyType = ctx =>
                {
                    // A null result means the move keeps its listed type. Any weather that is not
                    // in this switch also falls to null.
                    return ctx.State.CurrentWeather switch
                    {
                        Weather.Sun => DaldedorType.Fire,
                        Weather.Rain => DaldedorType.Water,
                        Weather.Hail => DaldedorType.Ice,
                        Weather.Sandstorm => DaldedorType.Rock,
                        _ => null // No type change in Clear weather
                    };
                },
                BasePowerCallback = ctx => ctx.State.CurrentWeather != Weather.Clear ? 50 * 2 : 0
            });

            MoveScriptRegistry.Register(MoveId.HiddenPower, new MoveScript
            {
                OnModifyType = ctx =>
                {
                    // Only the lowest bit (odd or even) of each of the six IVs is used.
                    var ivs = ctx.User.Instance.IVs;
                    int hpPower = ivs.Hp & 1;
                    int atkPower = ivs.Attack & 1;
                    int defPower = ivs.Defense & 1;
                    int spePower = ivs.Speed & 1;
                    int spaPower = ivs.SpAttack & 1;
                    int spdPower = ivs.SpDefense & 1;

                    // The bits form a number from 0 to 63, and multiplying by 15 / 63 scales it to
                    // 0 to 15. For example, all IVs odd gives 63 * 15 / 63 = 15, which is Dark.
                    // All IVs even gives 0, which is Fighting.
                    int typeIndex = (hpPower + 2 * atkPower + 4 * defPower + 8 * spePower + 16 * spaPower + 32 * spdPower) * 15 / 63;
                    
                    // The order here decides which type each index maps to, so reordering this
                    // array changes every Hidden Power type. Fairy and Normal are not included.
                    var types = new[] {
                        DaldedorType.Fighting, DaldedorType.Flying, DaldedorType.Poison, DaldedorType.Ground,
                        DaldedorType.Rock, DaldedorType.Bug, DaldedorType.Ghost, DaldedorType.Steel,
                        DaldedorType.Fire, DaldedorType.Water, DaldedorType.Grass, DaldedorType.Electric,
                        DaldedorType.Psychic, DaldedorType.Ice, DaldedorType.Dragon, DaldedorType.Dark
                    };

                    // The clamp keeps the index inside the 16-entry array. The formula above
                    // already stays between 0 and 15.
                    return types[Math.Clamp(typeIndex, 0, 15)];
                }
            });

            MoveScriptRegistry.Register(MoveId.Judgment, new MoveScript
            {
                OnModifyType = ctx =>
                {
                    // Each plate maps to one type. Any other held item returns null and leaves the
                    // move's type as it is.
                    return ctx.User.HeldItem switch
                    {
                        ItemId.FlamePlate => DaldedorType.Fire,
                        ItemId.SplashPlate => DaldedorType.Water,
                        ItemId.ZapPlate => DaldedorType.Electric,
                        ItemId.MeadowPlate => DaldedorType.Grass,
                        ItemId.IciclePlate => DaldedorType.Ice,
                        ItemId.FistPlate => DaldedorType.Fighting,
                        ItemId.ToxicPlate => DaldedorType.Poison,
                        ItemId.EarthPlate => DaldedorType.Ground,
                        ItemId.SkyPlate => DaldedorType.Flying,
                        ItemId.MindPlate => DaldedorType.Psychic,
                        ItemId.InsectPlate => DaldedorType.Bug,
                        ItemId.StonePlate => DaldedorType.Rock,
                        ItemId.SpookyPlate => DaldedorType.Ghost,
                        ItemId.DracoPlate => DaldedorType.Dragon,
                        ItemId.DreadPlate => DaldedorType.Dark,
                        ItemId.IronPlate => DaldedorType.Steel,
                        ItemId.PixiePlate => DaldedorType.Fairy,
                        _ => null
                    };
                }
            });

            MoveScriptRegistry.Register(MoveId.NaturalGift, new MoveScript
            {
                OnTry = ctx =>
                {
                    // The move is allowed only when the held item's numeric id falls in IsBerry's
                    // ranges.
                    return IsBerry(ctx.User.HeldItem) ? true : false;
                },
                BasePowerCallback = ctx =>
                {
                    // Power and type are both looked up from the same held item that OnTry already
                    // checked.
                    return GetNaturalGiftPower(ctx.User.HeldItem);
                },
                OnModifyType = ctx =>
                {
                    return GetNaturalGiftType(ctx.User.HeldItem);
                },
                OnAfterHit = (ctx, totalDamage) =>
                {
                    var events = new List<BattleEvent>();
                    // The berry is used up after the hit. No event is added here, so the returned
                    // list is empty.
                    ctx.User.ConsumeHeldItem();
                    return events;
                }
            });

            MoveScriptRegistry.Register(MoveId.Present, new MoveScript
            {
                OnModifyMove = (ctx, events) =>
                {
                    // Treated as a percentile roll: below 40 gives power 40, 40 to 69 gives 80, 70
                    // to 79 gives 120, and 80 and above gives the heal branch.
                    int roll = ctx.Rng.Next(100);
                    if (roll < 40)
                    {
                        ctx.OverrideBasePower = 40;
                    }
                    else if (roll < 70)
                    {
                        ctx.OverrideBasePower = 80;
                    }
                    else if (roll < 80)
                    {
                        ctx.OverrideBasePower = 120;
                    }
                    else
                    {
                        // The heal branch sets power to 0 and marks the user with a volatile.
                        // OnHit reads that mark to know it should heal instead of dealing damage.
                        ctx.OverrideBasePower = 0;
                        ctx.User.AddVolatile("present_heal");
                    }
                },
                OnHit = (ctx) =>
                {
                    var events = new List<BattleEvent>();
                    // The volatile is removed as soon as it is found, so one heal roll cannot
                    // carry over to a later use of the move.
                    if (ctx.User.HasVolatile("present_heal"))
                    {
                        ctx.User.RemoveVolatile("present_heal");
                        // A quarter of the target's max HP, rounded down, with a minimum of 1. For
                        // example, 150 max HP heals 37, and 3 max HP heals 1.
                        int healAmount = ctx.Target.Instance.MaxHp / 4;
                        if (healAmount < 1) healAmount = 1;
                        ctx.Target.Heal(healAmount);
                        events.Add(new HealEvent { IsPlayer = ctx.Target.IsPlayer, NewHp = ctx.Target.Instance.CurrentHp, MaxHp = ctx.Target.Instance.MaxHp });
                        events.Add(new MessageEvent(ctx.Target.DisplayName + " regained health!", false));
                    }
                    return events;
                }
            });

            MoveScriptRegistry.Register(MoveId.Magnitude, new MoveScript
            {
                OnModifyMove = (ctx, events) =>
                {
                    // The bands are 5, 10, 20, 30, 20, 10 and 5 roll values wide, giving Magnitude
                    // 4 to 10. For example, a roll of 50 falls in the 35 to 64 band, so it is
                    // Magnitude 7 with power 70.
                    int roll = ctx.Rng.Next(100);
                    int magnitudeLevel;
                    int power;
                    if (roll < 5)
                    {
                        magnitudeLevel = 4;
                        power = 10;
                    }
                    else if (roll < 15)
                    {
                        magnitudeLevel = 5;
                        power = 30;
                    }
                    else if (roll < 35)
                    {
                        magnitudeLevel = 6;
                        power = 50;
                    }
                    else if (roll < 65)
                    {
                        magnitudeLevel = 7;
                        power = 70;
                    }
                    else if (roll < 85)
                    {
                        magnitudeLevel = 8;
                        power = 90;
                    }
                    else if (roll < 95)
                    {
                        magnitudeLevel = 9;
                        power = 110;
                    }
                    else
                    {
                        magnitudeLevel = 10;
                        power = 150;
                    }
                    ctx.OverrideBasePower = power;
                    // The message goes into the events list passed in by the caller, not into a
                    // list this hook returns.
                    events.Add(new MessageEvent($"Magnitude {magnitudeLevel}!", false));
                }
            });

            MoveScriptRegistry.Register(MoveId.StoredPower, new MoveScript
            {
                BasePowerCallback = ctx =>
                {
                    // Only positive stages count. For example, Attack +2, Speed +1 and Defense −1
                    // gives 3, for power 20 + 60 = 80. This value has no cap.
                    int totalBoosts = CountPositiveStatStages(ctx.User);
                    return 20 + 20 * totalBoosts;
                }
            });

            MoveScriptRegistry.Register(MoveId.Punishment, new MoveScript
            {
                BasePowerCallback = ctx =>
                {
                    int totalBoosts = CountPositiveStatStages(ctx.Target);
                    // The same count is taken on the target. The cap of 200 is reached at 7 total
                    // boosts (60 + 140).
                    return Math.Min(200, 60 + 20 * totalBoosts);
                }
            });

            MoveScriptRegistry.Register(MoveId.Flail, new MoveScript
            {
                BasePowerCallback = ctx => GetHpBasedPower(ctx.User)
            });

            MoveScriptRegistry.Register(MoveId.Reversal, new MoveScript
            {
                BasePowerCallback = ctx => GetHpBasedPower(ctx.User)
            });

            MoveScriptRegistry.Register(MoveId.Eruption, new MoveScript
            {
                BasePowerCallback = ctx =>
                {
                    // Scales 150 by the fraction of HP left, truncated. For example, 50 of 100 HP
                    // gives 75. The result is held at 1 or more when HP is very low.
                    int power = (150 * ctx.User.Instance.CurrentHp) / ctx.User.Instance.MaxHp;
                    return Math.Max(1, power);
                }
            });

            MoveScriptRegistry.Register(MoveId.WaterSpout, new MoveScript
            {
                BasePowerCallback = ctx =>
                {
                    // Identical formula to Eruption: 150 times the user's current HP over max HP,
                    // with a minimum of 1.
                    int power = (150 * ctx.User.Instance.CurrentHp) / ctx.User.Instance.MaxHp;
                    return Math.Max(1, power);
                }
            });

            MoveScriptRegistry.Register(MoveId.GyroBall, new MoveScript
            {
                BasePowerCallback = ctx =>
                {
                    // Both speeds are kept at 1 or more so the division below cannot divide by
                    // zero.
                    int userSpeed = Math.Max(1, ctx.User.GetEffectiveSpeed());
                    int targetSpeed = Math.Max(1, ctx.Target.GetEffectiveSpeed());
                    // A slower user gets more power. For example, a target speed of 200 against a
                    // user speed of 50 gives 25 * 200 / 50 = 100. The result is kept between 1 and
                    // 150.
                    int power = (25 * targetSpeed) / userSpeed;
                    return Math.Min(150, Math.Max(1, power));
                }
            });

            MoveScriptRegistry.Register(MoveId.ElectroBall, new MoveScript
            {
                BasePowerCallback = ctx =>
                {
                    int userSpeed = Math.Max(1, ctx.User.GetEffectiveSpeed());
                    int targetSpeed = Math.Max(1, ctx.Target.GetEffectiveSpeed());
                    // Integer division truncates the ratio. For example, 100 / 40 gives 2, which
                    // is power 80. A user that is not at least twice as fast gets 60.
                    int ratio = userSpeed / targetSpeed;
                    if (ratio >= 4) return 150;
                    if (ratio >= 3) return 120;
                    if (ratio >= 2) return 80;
                    return 60;
                }
            });

            MoveScriptRegistry.Register(MoveId.LowKick, new MoveScript
            {
                BasePowerCallback = ctx => GetWeightBasedPower(ctx.Target.Species?.Weight ?? 0f)
            });

            MoveScriptRegistry.Register(MoveId.GrassKnot, new MoveScript
            {
                BasePowerCallback = ctx => GetWeightBasedPower(ctx.Target.Species?.Weight ?? 0f)
            });

            MoveScriptRegistry.Register(MoveId.HeavySlam, new MoveScript
            {
                BasePowerCallback = ctx => GetWeightRatioPower(ctx.User, ctx.Target)
            });

            MoveScriptRegistry.Register(MoveId.HeatCrash, new MoveScript
            {
                BasePowerCallback = ctx => GetWeightRatioPower(ctx.User, ctx.Target)
            });

            MoveScriptRegistry.Register(MoveId.Return, new MoveScript
            {
                BasePowerCallback = ctx => Math.Max(1, (ctx.User.Instance.Happiness * 2) / 5)
            });

            MoveScriptRegistry.Register(MoveId.Frustration, new MoveScript
            {
                BasePowerCallback = ctx => Math.Max(1, ((255 - ctx.User.Instance.Happiness) * 2) / 5)
            });

            MoveScriptRegistry.Register(MoveId.TrumpCard, new MoveScript
            {
                BasePowerCallback = ctx =>
                {
                    // A missing move slot is read as 0 PP, which gives the top power of 200.
                    int pp = ctx.MoveSlot?.CurrentPp ?? 0;
                    if (pp <= 0) return 200;
                    if (pp == 1) return 80;
                    if (pp == 2) return 60;
                    if (pp == 3) return 50;
                    // Four or more PP gives the base 40. Each lower PP count steps the power up.
                    return 40;
                }
            });

            MoveScriptRegistry.Register(MoveId.WringOut, new MoveScript
            {
                BasePowerCallback = ctx =>
                {
                    // Max HP is kept at 1 or more before dividing. For example, 150 of 300 HP
                    // gives 120 * 150 / 300 = 60.
                    int targetMaxHp = Math.Max(1, ctx.Target.Instance.MaxHp);
                    int power = (120 * ctx.Target.Instance.CurrentHp) / targetMaxHp;
                    return Math.Max(1, power);
                }
            });

            MoveScriptRegistry.Register(MoveId.CrushGrip, new MoveScript
            {
                BasePowerCallback = ctx =>
                {
                    // Same target-HP formula as Wring Out: 120 times current HP over max HP, with
                    // a minimum of 1.
                    int targetMaxHp = Math.Max(1, ctx.Target.Instance.MaxHp);
                    int power = (120 * ctx.Target.Instance.CurrentHp) / targetMaxHp;
                    return Math.Max(1, power);
                }
            });

            MoveScriptRegistry.Register(MoveId.BeatUp, new MoveScript
            {
                BasePowerCallback = ctx =>
                {
                    // Uses the user's species base Attack, or 50 if the species or its stats are
                    // missing. For example, base 110 gives 5 + 11 = 16, and the fallback 50 gives
                    // 10.
                    int atk = ctx.User.Species?.BaseStats?.Attack ?? 50;
                    return 5 + atk / 10;
                }
            });

            MoveScriptRegistry.Register(MoveId.SecretPower, new MoveScript
            {
                BasePowerCallback = ctx => 70
            });
        }

        /// <summary>
        /// Adds up the size of every positive stage across the seven battle stats. Negative and
        /// zero stages add nothing, so lowered stats never cancel raised ones.
        /// </summary>
        private static int CountPositiveStatStages(BattleDaldedor pkmn)
        {
            int count = 0;
            if (pkmn.AtkStage > 0) count += pkmn.AtkStage;
            if (pkmn.DefStage > 0) count += pkmn.DefStage;
            if (pkmn.SpAStage > 0) count += pkmn.SpAStage;
            if (pkmn.SpDStage > 0) count += pkmn.SpDStage;
            if (pkmn.SpeStage > 0) count += pkmn.SpeStage;
            if (pkmn.AccuracyStage > 0) count += pkmn.AccuracyStage;
            if (pkmn.EvasionStage > 0) count += pkmn.EvasionStage;
            return count;
        }

        private static int GetHpBasedPower(BattleDaldedor user)
        {
            int maxHp = Math.Max(1, user.Instance.MaxHp);
            // Percent of HP left, truncated. For example, 10 of 100 HP is 10, which falls in the
            // <= 10 band and gives 150. Anything above 68 percent gives 20.
            int scale = (100 * user.Instance.CurrentHp) / maxHp;
            if (scale <= 4) return 200;
            if (scale <= 10) return 150;
            if (scale <= 20) return 100;
            if (scale <= 35) return 80;
            if (scale <= 68) return 40;
            return 20;
        }

        private static int GetWeightBasedPower(float weightKg)
        {
            // Bands are half-open in kilograms. For example, 25f lands in the <50 band and gives
            // 60, and 200f or more gives 120.
            if (weightKg < 10f) return 20;
            if (weightKg < 25f) return 40;
            if (weightKg < 50f) return 60;
            if (weightKg < 100f) return 80;
            if (weightKg < 200f) return 100;
            return 120;
        }

        private static int GetWeightRatioPower(BattleDaldedor user, BattleDaldedor target)
        {
            // A missing species counts as 1 for both sides. The target's weight is also kept at
            // 0.1 or more so the ratio below cannot divide by zero.
            float userW = user.Species?.Weight ?? 1f;
            float targetW = Math.Max(0.1f, target.Species?.Weight ?? 1f);
            // For example, 200 over 45 is about 4.44, which clears the 4 band and gives 100. Below
            // 2 times the target's weight the power stays at 40.
            float ratio = userW / targetW;
            if (ratio >= 5f) return 120;
            if (ratio >= 4f) return 100;
            if (ratio >= 3f) return 80;
            if (ratio >= 2f) return 60;
            return 40;
        }

        private static bool IsBerry(ItemId item)
        {
            // Berry membership is decided by numeric position in the ItemId enum, so reordering or
            // renumbering that enum changes which items count as berries.
            int val = (int)item;
            return (val >= 126 && val <= 189) || (val >= 723 && val <= 725);
        }

        private static int GetNaturalGiftPower(ItemId berry)
        {
            int val = (int)berry;
            // Ids 178 to 189 give 80. Every other id gives 60, including the >= 161 branch, which
            // also returns 60.
            if (val >= 178 && val <= 189) return 80;
            if (val >= 161) return 60;
            return 60;
        }

        private static DaldedorType? GetNaturalGiftType(ItemId berry)
        {
            // Any item without an entry here, including any non-berry, maps to Normal rather than
            // null, so Natural Gift always gets a concrete type from this method.
            return berry switch
            {
                ItemId.CheriBerry => DaldedorType.Fire,
                ItemId.ChestoBerry => DaldedorType.Water,
                ItemId.PechaBerry => DaldedorType.Electric,
                ItemId.RawstBerry => DaldedorType.Grass,
                ItemId.AspearBerry => DaldedorType.Ice,
                ItemId.LeppaBerry => DaldedorType.Fighting,
                ItemId.OranBerry => DaldedorType.Poison,
                ItemId.PersimBerry => DaldedorType.Ground,
                ItemId.LumBerry => DaldedorType.Flying,
                ItemId.SitrusBerry => DaldedorType.Psychic,
                ItemId.FigyBerry => DaldedorType.Bug,
                ItemId.WikiBerry => DaldedorType.Rock,
                ItemId.MagoBerry => DaldedorType.Ghost,
                ItemId.AguavBerry => DaldedorType.Dragon,
                ItemId.IapapaBerry => DaldedorType.Dark,
                ItemId.OccaBerry => DaldedorType.Fire,
                ItemId.PasshoBerry => DaldedorType.Water,
                ItemId.WacanBerry => DaldedorType.Electric,
                ItemId.RindoBerry => DaldedorType.Grass,
                ItemId.YacheBerry => DaldedorType.Ice,
                ItemId.ChopleBerry => DaldedorType.Fighting,
                ItemId.KebiaBerry => DaldedorType.Poison,
                ItemId.ShucaBerry => DaldedorType.Ground,
                ItemId.CobaBerry => DaldedorType.Flying,
                ItemId.PayapaBerry => DaldedorType.Psychic,
                ItemId.TangaBerry => DaldedorType.Bug,
                ItemId.ChartiBerry => DaldedorType.Rock,
                ItemId.KasibBerry => DaldedorType.Ghost,
                ItemId.HabanBerry => DaldedorType.Dragon,
                ItemId.ColburBerry => DaldedorType.Dark,
                ItemId.BabiriBerry => DaldedorType.Steel,
                ItemId.ChilanBerry => DaldedorType.Normal,
                ItemId.LiechiBerry => DaldedorType.Grass,
                ItemId.GanlonBerry => DaldedorType.Ice,
                ItemId.SalacBerry => DaldedorType.Fighting,
                ItemId.PetayaBerry => DaldedorType.Poison,
                ItemId.ApicotBerry => DaldedorType.Ground,
                ItemId.LansatBerry => DaldedorType.Flying,
                ItemId.StarfBerry => DaldedorType.Psychic,
                ItemId.EnigmaBerry => DaldedorType.Bug,
                ItemId.MicleBerry => DaldedorType.Rock,
                ItemId.CustapBerry => DaldedorType.Ghost,
                ItemId.JabocaBerry => DaldedorType.Dragon,
                ItemId.RowapBerry => DaldedorType.Dark,
                _ => DaldedorType.Normal
            };
        }
    }
}
