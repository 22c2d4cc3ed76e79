/*
 * Registers end-of-turn ability hooks. Each OnResidual callback builds a new list of BattleEvents,
 * changes HP or status on the holder or its opponent, and returns events describing what happened,
 * or an empty list when its condition fails. HP values in heal and damage events are read after
 * Heal or TakeDamage has run, so they report the post-change numbers. Weather checks use
 * ctx.State?., so a missing battle state counts as no matching weather. Solar Power also supplies
 * a Special Attack hook alongside its residual HP cost.
 */
using System;
using System.Collections.Generic;
using TorvaNo.Data;

namespace TorvaNo.Battle;

/// <summary>
/// Residual/other ability implementations: Speed Boost, Poison Heal, etc.
/// </summary>
public static class AbilityScripts_Residual
{
    public static void Register()
    {
        AbilityScriptRegistry.Register(AbilityId.SpeedBoost, new AbilityScript
        {
            OnResidual = ctx =>
            {
                var events = new List<BattleEvent>();
                // Only a positive return from ApplyStatChange produces events; otherwise the list
                // stays empty and nothing is announced. The StatChangeEvent reports a fixed one
                // stage, not the returned value.
                int result = ctx.Daldedor.ApplyStatChange("spe", 1);
                if (result > 0)
                {
                    events.Add(new AbilityActivateEvent
                    {
                        IsPlayer = ctx.Daldedor.IsPlayer,
                        DaldedorName = ctx.Daldedor.DisplayName,
                        AbilityName = "Speed Boost"
                    });
                    events.Add(new StatChangeEvent
                    {
                        IsPlayer = ctx.Daldedor.IsPlayer,
                        Stat = "spe",
                        Stages = 1,
                        DaldedorName = ctx.Daldedor.DisplayName,
                    });
                }
                return events;
            }
        });

        AbilityScriptRegistry.Register(AbilityId.PoisonHeal, new AbilityScript
        {
            OnResidual = ctx =>
            {
                var events = new List<BattleEvent>();
                // Both poison kinds qualify. Any other status, or none, leaves HP alone and
                // returns an empty list.
                if (ctx.Daldedor.Instance.Status == StatusCondition.Poison
                    || ctx.Daldedor.Instance.Status == StatusCondition.BadPoison)
                {
                    // One eighth of max HP with a floor of 1, so a 7 HP Daldedor still heals 1; 80
                    // max HP heals 10.
                    int healAmt = Math.Max(1, ctx.Daldedor.Instance.MaxHp / 8);
                    ctx.Daldedor.Heal(healAmt);
                    events.Add(new AbilityActivateEvent
                    {
                        IsPlayer = ctx.Daldedor.IsPlayer,
                        DaldedorName = ctx.Daldedor.DisplayName, 
                        AbilityName = "Poison Heal"
                    });
                    events.Add(new HealEvent
                    {
                        IsPlayer = ctx.Daldedor.IsPlayer,
                        NewHp = ctx.Daldedor.Instance.CurrentHp,
                        MaxHp = ctx.Daldedor.Instance.MaxHp
                    });
                }
                return events;
            }
        });

        AbilityScriptRegistry.Register(AbilityId.RainDish, new AbilityScript
        {
            OnResidual = ctx =>
            {
                var events = new List<BattleEvent>();
                if (ctx.State?.CurrentWeather == Weather.Rain)
                {
                    // The heal is one sixteenth of max HP with a floor of 1. For example, 100 max
                    // HP heals 100 / 16 = 6 by integer division, and anything under 32 heals 1.
                    // Unlike Poison Heal, no AbilityActivateEvent is emitted, only the HealEvent.
                    int healAmt = Math.Max(1, ctx.Daldedor.Instance.MaxHp / 16);
                    ctx.Daldedor.Heal(healAmt);
                    events.Add(new HealEvent
                    {
                        IsPlayer = ctx.Daldedor.IsPlayer,
                        NewHp = ctx.Daldedor.Instance.CurrentHp,
                        MaxHp = ctx.Daldedor.Instance.MaxHp
                    });
                }
                return events;
            }
        });

        AbilityScriptRegistry.Register(AbilityId.IceBody, new AbilityScript
        {
            OnResidual = ctx =>
            {
                var events = new List<BattleEvent>();
                if (ctx.State?.CurrentWeather == Weather.Hail)
                {
                    // This is the same one-sixteenth heal as Rain Dish, triggered by Hail instead
                    // of Rain.
                    int healAmt = Math.Max(1, ctx.Daldedor.Instance.MaxHp / 16);
                    ctx.Daldedor.Heal(healAmt);
                    events.Add(new HealEvent
                    {
                        IsPlayer = ctx.Daldedor.IsPlayer,
                        NewHp = ctx.Daldedor.Instance.CurrentHp,
                        MaxHp = ctx.Daldedor.Instance.MaxHp
                    });
                }
                return events;
            }
        });

        // The Special Attack hook returns spa * 1.5 in Sun, so 120 becomes 180. The residual hook
        // below charges HP under the same weather.
        AbilityScriptRegistry.Register(AbilityId.SolarPower, new AbilityScript
        {
            OnModifySpA = (spa, ctx) =>
                ctx.State?.CurrentWeather == Weather.Sun ? spa * 1.5f : spa,

            OnResidual = ctx =>
            {
                var events = new List<BattleEvent>();
                if (ctx.State?.CurrentWeather == Weather.Sun)
                {
                    // The cost is one eighth of max HP with a minimum of 1, so 150 max HP loses
                    // 150 / 8 = 18.
                    int dmg = Math.Max(1, ctx.Daldedor.Instance.MaxHp / 8);
                    ctx.Daldedor.TakeDamage(dmg);
                    events.Add(new AbilityActivateEvent
                    {
                        IsPlayer = ctx.Daldedor.IsPlayer,
                        DaldedorName = ctx.Daldedor.DisplayName,
                        AbilityName = "Solar Power"
                    });
                    events.Add(new DamageEvent
                    {
                        IsPlayer = ctx.Daldedor.IsPlayer,
                        NewHp = ctx.Daldedor.Instance.CurrentHp,
                        MaxHp = ctx.Daldedor.Instance.MaxHp
                    });
                }
                return events;
            }
        });

        AbilityScriptRegistry.Register(AbilityId.ShedSkin, new AbilityScript
        {
            OnResidual = ctx =>
            {
                var events = new List<BattleEvent>();
                // Rng.Next(100) yields 0 to 99, so values 0 through 29 cure. With no status, or no
                // Rng in the context, the roll is never made.
                if (ctx.Daldedor.Instance.Status != StatusCondition.None && ctx.Rng != null
                    && ctx.Rng.Next(100) < 30) // 30% chance to cure status
                {
                    // The status is saved before it is cleared so the StatusEvent can name what
                    // was cured.
                    var cured = ctx.Daldedor.Instance.Status;
                    ctx.Daldedor.Instance.Status = StatusCondition.None;
                    events.Add(new AbilityActivateEvent
                    {
                        IsPlayer = ctx.Daldedor.IsPlayer,
                        DaldedorName = ctx.Daldedor.DisplayName,
                        AbilityName = "Shed Skin"
                    });
                    events.Add(new StatusEvent
                    {
                        IsPlayer = ctx.Daldedor.IsPlayer,
                        Status = cured,
                        Cured = true,
                        DaldedorName = ctx.Daldedor.DisplayName,
                    });
                }
                return events;
            }
        });

        AbilityScriptRegistry.Register(AbilityId.Hydration, new AbilityScript
        {
            OnResidual = ctx =>
            {
                var events = new List<BattleEvent>();
                // There is no random roll here: any non-None status is cleared whenever this hook
                // runs in Rain.
                if (ctx.State?.CurrentWeather == Weather.Rain
                    && ctx.Daldedor.Instance.Status != StatusCondition.None)
                {
                    var cured = ctx.Daldedor.Instance.Status;
                    ctx.Daldedor.Instance.Status = StatusCondition.None;
                    events.Add(new AbilityActivateEvent
                    {
                        IsPlayer = ctx.Daldedor.IsPlayer,
                        DaldedorName = ctx.Daldedor.DisplayName,
                        AbilityName = "Hydration"
                    });
                    events.Add(new StatusEvent
                    {
                        IsPlayer = ctx.Daldedor.IsPlayer,
                        Status = cured,
                        Cured = true,
                        DaldedorName = ctx.Daldedor.DisplayName,
                    });
                }
                return events;
            }
        });

        AbilityScriptRegistry.Register(AbilityId.BadDreams, new AbilityScript
        {
            OnResidual = ctx =>
            {
                var events = new List<BattleEvent>();
                // The target is the opponent, not the holder. Nothing happens when there is no
                // opponent, when it is not asleep, or when it has already fainted.
                if (ctx.Opponent != null && ctx.Opponent.Instance.Status == StatusCondition.Sleep
                    && !ctx.Opponent.IsFainted)
                {
                    // The damage is one eighth of the opponent's max HP with a minimum of 1, so
                    // 200 max HP takes 25.
                    int dmg = Math.Max(1, ctx.Opponent.Instance.MaxHp / 8);
                    ctx.Opponent.TakeDamage(dmg);
                    // The activation is credited to the holder's side, while the DamageEvent below
                    // uses the opponent's IsPlayer because HP changed on the opponent.
                    events.Add(new AbilityActivateEvent
                    {
                        IsPlayer = ctx.Daldedor.IsPlayer,
                        DaldedorName = ctx.Daldedor.DisplayName,
                        AbilityName = "Bad Dreams"
                    });
                    events.Add(new DamageEvent
                    {
                        IsPlayer = ctx.Opponent.IsPlayer,
                        NewHp = ctx.Opponent.Instance.CurrentHp,
                        MaxHp = ctx.Opponent.Instance.MaxHp,
                    });
                    events.Add(new MessageEvent($"{ctx.Opponent.DisplayName} is tormented by Bad Dreams!", false));
                }
                return events;
            }
        });
    }
}
