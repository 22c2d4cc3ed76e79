/*
 * Registers the scripts for recovery moves with MoveScriptRegistry, each as a MoveScript with an
 * optional OnTry gate and an OnHit that changes the user, its party or the battle state. OnHit
 * returns a list of BattleEvents in the order the changes happen. Some moves only set per-side
 * flags and HP values on ctx.State for Wish, Healing Wish and Lunar Dance; these scripts set them
 * but never read or clear them. Two factory methods build a fresh script instance for each move
 * that shares an effect: a party-wide status cure and a weather-scaled heal.
 */
using System;
using System.Collections.Generic;
using TorvaNo.Data;

namespace TorvaNo.Battle;

/// <summary>
/// Healing and recovery move scripts.
/// </summary>
public static class MoveScripts_Healing
{
    /// <summary>
    /// Each registration stands alone, so the order of these calls does not change any move's
    /// behavior.
    /// </summary>
    public static void Register()
    {
        // ===== REST =====
        MoveScriptRegistry.Register(MoveId.Rest, new MoveScript
        {
            OnTry = ctx =>
            {
                // Can't use Rest if asleep or if at full HP
                if (ctx.User.Instance.Status == StatusCondition.Sleep) return false;
                // The >= check rejects Rest at exactly full HP, so OnTry returns true only for a
                // damaged user that is not asleep; a burn, poison or paralysis does not block it.
                if (ctx.User.Instance.CurrentHp >= ctx.User.Instance.MaxHp) return false;
                return true;
            },
            OnHit = ctx =>
            {
                var events = new List<BattleEvent>();
                
                // Heal to full
                int healAmount = ctx.User.Instance.MaxHp - ctx.User.Instance.CurrentHp;
                // The amount is exactly the missing HP, so 37 of 120 heals 83 and lands on 120.
                ctx.User.Heal(healAmount);
                
                // NewHp is read after Heal, so the event reports the HP after healing rather than
                // the amount healed.
                events.Add(new HealEvent
                {
                    IsPlayer = ctx.User.IsPlayer,
                    NewHp = ctx.User.Instance.CurrentHp,
                    MaxHp = ctx.User.Instance.MaxHp
                });
                
                // Apply sleep (3 turns)
                ctx.User.Instance.Status = StatusCondition.Sleep;
                // The Sleep assignment replaces any earlier burn, poison or paralysis without a
                // cure event, and the sleep counter is always set to 3 whatever it held before.
                ctx.User.SleepTurns = 3;
                
                events.Add(new StatusEvent
                {
                    IsPlayer = ctx.User.IsPlayer,
                    Status = StatusCondition.Sleep,
                    DaldedorName = ctx.User.DisplayName
                });
                
                events.Add(new MessageEvent($"{ctx.User.DisplayName} went to sleep and became healthy!"));
                
                return events;
            }
        });

        // ===== WISH =====
        MoveScriptRegistry.Register(MoveId.Wish, new MoveScript
        {
            OnHit = ctx =>
            {
                var events = new List<BattleEvent>();
                
                // Store wish HP (50% of max)
                int wishHp = ctx.User.Instance.MaxHp / 2;
                // wishHp is fixed when the move is used, floored by integer division (MaxHp 101
                // stores 50). Each side has its own pair of fields, and using Wish again
                // overwrites them.
                if (ctx.User.IsPlayer)
                {
                    ctx.State.PlayerWishActive = true;
                    ctx.State.PlayerWishHp = wishHp;
                }
                else
                {
                    ctx.State.EnemyWishActive = true;
                    ctx.State.EnemyWishHp = wishHp;
                }
                
                // Only a message is emitted because HP does not change on this turn.
                events.Add(new MessageEvent($"{ctx.User.DisplayName} made a wish!"));
                
                return events;
            }
        });

        // ===== HEAL BELL =====
        MoveScriptRegistry.Register(MoveId.HealBell, CreateTeamCureScript("A bell chimed!"));

        // ===== AROMATHERAPY =====
        MoveScriptRegistry.Register(MoveId.Aromatherapy, CreateTeamCureScript("A soothing aroma wafted through the area!"));

        // ===== ROOST =====
        MoveScriptRegistry.Register(MoveId.Roost, new MoveScript
        {
            OnHit = ctx =>
            {
                var events = new List<BattleEvent>();
                
                // Heal 50%
                int healAmount = ctx.User.Instance.MaxHp / 2;
                // There is no minimum of 1 here, unlike Swallow and the weather heal, so an odd
                // MaxHp of 75 heals 37.
                ctx.User.Heal(healAmount);
                
                // RoostActive is set on the user itself, not on ctx.State, after the heal has been
                // applied.
                ctx.User.RoostActive = true;
                
                events.Add(new HealEvent
                {
                    IsPlayer = ctx.User.IsPlayer,
                    NewHp = ctx.User.Instance.CurrentHp,
                    MaxHp = ctx.User.Instance.MaxHp
                });
                
                events.Add(new MessageEvent($"{ctx.User.DisplayName} landed and rested!"));
                
                return events;
            }
        });

        // ===== SYNTHESIS =====
        // Weather-dependent healing
        MoveScriptRegistry.Register(MoveId.MorningSun, CreateWeatherHealScript());
        // Each call to CreateWeatherHealScript builds a separate MoveScript, so these three moves
        // share logic but not instances.
        MoveScriptRegistry.Register(MoveId.Synthesis, CreateWeatherHealScript());
        MoveScriptRegistry.Register(MoveId.Moonlight, CreateWeatherHealScript());

        // ===== HEALING WISH =====
        MoveScriptRegistry.Register(MoveId.HealingWish, new MoveScript
        {
            OnHit = ctx =>
            {
                var events = new List<BattleEvent>();
                
                // User faints
                int damageToUser = ctx.User.Instance.CurrentHp;
                // Damaging by exactly CurrentHp drives the user to 0. There is no OnTry, so the
                // move always proceeds.
                ctx.User.TakeDamage(damageToUser);
                
                // NewHp is written as 0 rather than read back from the user.
                events.Add(new DamageEvent
                {
                    IsPlayer = ctx.User.IsPlayer,
                    NewHp = 0,
                    MaxHp = ctx.User.Instance.MaxHp
                });
                
                // Mark for healing next switch-in
                if (ctx.User.IsPlayer)
                    ctx.State.PlayerHealingWishPending = true;
                else
                    ctx.State.EnemyHealingWishPending = true;
                
                // The pending flag is per side and only set here; the user's HP is already 0 when
                // this message is queued.
                events.Add(new MessageEvent($"{ctx.User.DisplayName}'s healing wish came true!"));
                
                return events;
            }
        });

        // ===== LUNAR DANCE =====
        MoveScriptRegistry.Register(MoveId.LunarDance, new MoveScript
        {
            OnHit = ctx =>
            {
                var events = new List<BattleEvent>();
                
                // User faints
                int damageToUser = ctx.User.Instance.CurrentHp;
                // Same self-faint as Healing Wish, but it sets a separate pending flag, so the two
                // can be pending at once.
                ctx.User.TakeDamage(damageToUser);
                
                events.Add(new DamageEvent
                {
                    IsPlayer = ctx.User.IsPlayer,
                    NewHp = 0,
                    MaxHp = ctx.User.Instance.MaxHp
                });
                
                // Mark for next switch-in
                if (ctx.User.IsPlayer)
                    ctx.State.PlayerLunarDancePending = true;
                else
                    ctx.State.EnemyLunarDancePending = true;
                
                events.Add(new MessageEvent($"{ctx.User.DisplayName} fainted in a lunar dance!"));
                
                return events;
            }
        });

        // ===== REFRESH =====
        MoveScriptRegistry.Register(MoveId.Refresh, new MoveScript
        {
            OnTry = ctx =>
            {
                var status = ctx.User.Instance.Status;
                // Only burn, poison, bad poison and paralysis pass. Sleep, None and any other
                // status make OnTry false, so OnHit never has to check for them.
                return status == StatusCondition.Burn ||
                       status == StatusCondition.Poison ||
                       status == StatusCondition.BadPoison ||
                       status == StatusCondition.Paralysis;
            },
            OnHit = ctx =>
            {
                var events = new List<BattleEvent>();
                
                // The status event carries Status None with Cured set, which is how a cure is
                // reported, matching the team-cure scripts.
                ctx.User.Instance.Status = StatusCondition.None;
                events.Add(new StatusEvent
                {
                    IsPlayer = ctx.User.IsPlayer,
                    Status = StatusCondition.None,
                    Cured = true,
                    DaldedorName = ctx.User.DisplayName
                });
                events.Add(new MessageEvent($"{ctx.User.DisplayName} healed its status problem!"));
                
                return events;
            }
        });

        // ===== SWALLOW =====
        MoveScriptRegistry.Register(MoveId.Swallow, new MoveScript
        {
            OnTry = ctx => ctx.User.StockpileCount != 0,
            OnHit = ctx =>
            {
                var events = new List<BattleEvent>();
                
                int maxHp = ctx.User.Instance.MaxHp;
                int healAmount;
                
                // The OnTry above blocks a count of 0. A count of 1 heals a quarter and 2 heals
                // half; 3 or any other value falls to default and heals MaxHp, e.g. MaxHp 200
                // heals 50, 100 or 200.
                switch (ctx.User.StockpileCount)
                {
                    case 1:
                        healAmount = maxHp / 4;
                        break;
                    case 2:
                        healAmount = maxHp / 2;
                        break;
                    default:
                        healAmount = maxHp;
                        break;
                }
                
                // The floor of 1 keeps small pools from healing nothing, e.g. MaxHp 3 with one
                // stockpile gives 3 / 4 = 0, raised to 1.
                healAmount = Math.Max(1, healAmount);
                ctx.User.Heal(healAmount);
                
                events.Add(new HealEvent
                {
                    IsPlayer = ctx.User.IsPlayer,
                    NewHp = ctx.User.Instance.CurrentHp,
                    MaxHp = ctx.User.Instance.MaxHp
                });
                
                // Clear stockpile and lower stats
                int stockpile = ctx.User.StockpileCount;
                // The count is copied before it is reset so the stat drops below still know how
                // many stages to remove.
                ctx.User.StockpileCount = 0;
                
                events.Add(new MessageEvent($"{ctx.User.DisplayName}'s stockpile effect wore off!"));
                
                // Lower stats by stockpile amount
                if (stockpile > 0)
                {
                    // Defense and special defense each drop by the saved count, e.g. 3 stockpiles
                    // give -3 to both, and each drop gets its own event. Stat names are passed as
                    // the strings "defense" and "spDef".
                    ctx.User.ApplyStatChange("defense", -stockpile);
                    events.Add(new StatChangeEvent
                    {
                        IsPlayer = ctx.User.IsPlayer,
                        DaldedorName = ctx.User.DisplayName,
                        Stat = "defense",
                        Stages = -stockpile
                    });
                    
                    ctx.User.ApplyStatChange("spDef", -stockpile);
                    events.Add(new StatChangeEvent
                    {
                        IsPlayer = ctx.User.IsPlayer,
                        DaldedorName = ctx.User.DisplayName,
                        Stat = "spDef",
                        Stages = -stockpile
                    });
                }
                
                return events;
            }
        });
    }

    /// <summary>
    /// Builds a cure-everything script whose message is emitted before any status events, so the
    /// announcement precedes the individual cures.
    /// </summary>
    private static MoveScript CreateTeamCureScript(string message)
    {
        return new MoveScript
        {
            OnHit = ctx =>
            {
                var events = new List<BattleEvent>();
                
                events.Add(new MessageEvent(message));
                
                // Cure all party members
                var team = ctx.User.IsPlayer ? ctx.State.PlayerParty : ctx.State.EnemyParty;
                foreach (var poke in team)
                {
                    // Members already at None are skipped, so only members whose status actually
                    // changed produce an event; an all-healthy party yields just the message.
                    if (poke.Status != StatusCondition.None)
                    {
                        poke.Status = StatusCondition.None;
                        events.Add(new StatusEvent
                        {
                            IsPlayer = ctx.User.IsPlayer,
                            Status = StatusCondition.None,
                            Cured = true,
                            DaldedorName = poke.DisplayName
                        });
                    }
                }
                
                return events;
            }
        };
    }

    /// <summary>
    /// Builds a heal scaled by ctx.State.CurrentWeather that emits only a HealEvent and no message.
    /// </summary>
    private static MoveScript CreateWeatherHealScript()
    {
        return new MoveScript
        {
            OnHit = ctx =>
            {
                var events = new List<BattleEvent>();
                
                int maxHp = ctx.User.Instance.MaxHp;
                int healAmount;
                
                switch (ctx.State.CurrentWeather)
                {
                    case Weather.Sun:
                        // Multiplying before dividing keeps precision: MaxHp 152 gives 304 / 3 =
                        // 101, where 152 / 3 * 2 would give 100.
                        healAmount = maxHp * 2 / 3; // 2/3 in sun
                        break;
                    case Weather.Rain:
                    case Weather.Sandstorm:
                    case Weather.Hail:
                        // Rain, sandstorm and hail all share the quarter heal, e.g. MaxHp 150
                        // heals 37. Any weather not listed, including none, takes the default
                        // half, 75.
                        healAmount = maxHp / 4; // 1/4 in bad weather
                        break;
                    default:
                        healAmount = maxHp / 2; // 1/2 normally
                        break;
                }
                
                // The floor of 1 guarantees some healing when MaxHp is small, e.g. MaxHp 3 in rain
                // gives 3 / 4 = 0, raised to 1.
                healAmount = Math.Max(1, healAmount);
                ctx.User.Heal(healAmount);
                
                events.Add(new HealEvent
                {
                    IsPlayer = ctx.User.IsPlayer,
                    NewHp = ctx.User.Instance.CurrentHp,
                    MaxHp = ctx.User.Instance.MaxHp
                });
                
                return events;
            }
        };
    }
}
