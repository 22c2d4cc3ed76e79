/*
 * Registers scripts for moves that raise, drop, copy, swap or clear stat stages. Stockpile, Spit
 * Up, non-Ghost Curse, Acupressure and Charge go through ApplyStatChange, and its returned count
 * decides whether a StatChangeEvent is added, so a change the battler cannot take produces no
 * event. Belly Drum, Psych Up, Haze and the three swaps write the stage properties directly and
 * announce only with a MessageEvent. Stockpile and Spit Up share StockpileCount: Stockpile raises
 * it and Spit Up spends it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorvaNo.Data;

namespace TorvaNo.Battle;

/// <summary>
/// Move scripts for stat stage moves: Belly Drum, Stockpile, Curse, Haze, stat swaps, etc.
/// </summary>
public static class MoveScripts_StatMoves
{
    /// <summary>
    /// Stage cap used to max out Attack for Belly Drum and to decide which stats Acupressure can
    /// still raise.
    /// </summary>
    private const int StatMaxStage = 6;

    public static void Register()
    {
        // Belly Drum: halves HP, maximizes Attack
        MoveScriptRegistry.Register(MoveId.BellyDrum, new MoveScript
        {
            OnTry = ctx => ctx.User.Instance.CurrentHp > ctx.User.Instance.MaxHp / 2 ? true : false,
            OnHit = ctx =>
            {
                var events = new List<BattleEvent>();
                var daldedor = ctx.User;
                // OnTry demanded strictly more than MaxHp / 2, so with MaxHp 100 the user needs at
                // least 51 HP to pay the cost of 50.
                int halfHp = daldedor.Instance.MaxHp / 2;
                daldedor.TakeDamage(halfHp);
                // The DamageEvent carries the HP left after paying the cost, so the display
                // follows the self-inflicted loss.
                events.Add(new DamageEvent
                {
                    IsPlayer = daldedor.IsPlayer,
                    NewHp = daldedor.Instance.CurrentHp,
                    MaxHp = daldedor.Instance.MaxHp,
                });
                // Set straight to +6 rather than through ApplyStatChange, so no StatChangeEvent is
                // emitted and only the message below reports it.
                daldedor.AtkStage = StatMaxStage;
                events.Add(new MessageEvent(daldedor.DisplayName + " cut its own HP and maximized its Attack!"));
                return events;
            },
        });

        // Stockpile: stores stockpile counter (max 3), boosts Def+SpD per use
        MoveScriptRegistry.Register(MoveId.Stockpile, new MoveScript
        {
            OnTry = ctx => ctx.User.StockpileCount < 3 ? true : false,
            OnHit = ctx =>
            {
                var events = new List<BattleEvent>();
                var daldedor = ctx.User;
                // OnTry kept the count below 3, so after this increment it is 1 to 3, and the
                // message shows the new value.
                daldedor.StockpileCount++;
                events.Add(new MessageEvent($"{daldedor.DisplayName} stockpiled {daldedor.StockpileCount}!"));
                // Each boost is reported only if ApplyStatChange says the stage moved. A capped
                // stat still counts toward StockpileCount.
                int defChange = daldedor.ApplyStatChange("def", 1);
                if (defChange != 0)
                    events.Add(new StatChangeEvent
                    {
                        IsPlayer = daldedor.IsPlayer,
                        Stat = "Defense",
                        Stages = defChange,
                        DaldedorName = daldedor.DisplayName,
                    });
                int spdChange = daldedor.ApplyStatChange("spd", 1);
                if (spdChange != 0)
                    events.Add(new StatChangeEvent
                    {
                        IsPlayer = daldedor.IsPlayer,
                        Stat = "Sp. Def",
                        Stages = spdChange,
                        DaldedorName = daldedor.DisplayName,
                    });
                return events;
            },
        });

        // Spit Up: base power = 100 * stockpile
        MoveScriptRegistry.Register(MoveId.SpitUp, new MoveScript
        {
            OnTry = ctx => ctx.User.StockpileCount != 0 ? true : false,
            BasePowerCallback = ctx => 100 * ctx.User.StockpileCount,
            OnAfterMove = ctx =>
            {
                var events = new List<BattleEvent>();
                var daldedor = ctx.User;
                // Power was 100 per stored level, so 2 stockpiles gave 200. Afterwards both
                // defenses drop by the full count, here -2 each.
                int count = daldedor.StockpileCount;
                // OnTry already required a nonzero count, but this guard makes the cleanup do
                // nothing if the count is 0 by the time the move ends.
                if (count > 0)
                {
                    int defChange = daldedor.ApplyStatChange("def", -count);
                    if (defChange != 0)
                        events.Add(new StatChangeEvent
                        {
                            IsPlayer = daldedor.IsPlayer,
                            Stat = "Defense",
                            Stages = defChange,
                            DaldedorName = daldedor.DisplayName,
                        });
                    int spdChange = daldedor.ApplyStatChange("spd", -count);
                    if (spdChange != 0)
                        events.Add(new StatChangeEvent
                        {
                            IsPlayer = daldedor.IsPlayer,
                            Stat = "Sp. Def",
                            Stages = spdChange,
                            DaldedorName = daldedor.DisplayName,
                        });
                    // Clearing the count lets Stockpile build up from zero again, up to three more
                    // times.
                    daldedor.StockpileCount = 0;
                    events.Add(new MessageEvent(daldedor.DisplayName + "'s stockpiled effect wore off!"));
                }
                return events;
            },
        });

        // Curse: different effects for Ghost vs non-Ghost
        MoveScriptRegistry.Register(MoveId.Curse, new MoveScript
        {
            OnHit = ctx =>
            {
                var events = new List<BattleEvent>();
                var daldedor = ctx.User;
                var target = ctx.Target;

                // The user's type alone picks the branch, whatever the target is.
                bool isGhost = daldedor.Instance.Types.Contains(DaldedorType.Ghost);

                if (isGhost)
                {
                    // Ghost: lose half max HP, curse target
                    int halfHp = Math.Max(1, daldedor.Instance.MaxHp / 2);
                    // Max(1, ...) keeps the cost nonzero even at MaxHp 1. This move has no OnTry,
                    // so the cost is paid at any HP.
                    daldedor.TakeDamage(halfHp);
                    events.Add(new DamageEvent
                    {
                        IsPlayer = daldedor.IsPlayer,
                        NewHp = daldedor.Instance.CurrentHp,
                        MaxHp = daldedor.Instance.MaxHp,
                    });
                    // Only the flag is set here, and this script deals no damage to the target.
                    target.IsCursed = true;
                    events.Add(new MessageEvent(daldedor.DisplayName + " cut its own HP and laid a curse on " + target.DisplayName + "!"));
                }
                else
                {
                    // Non-Ghost: +Atk, +Def, -Spd
                    int atkChange = daldedor.ApplyStatChange("atk", 1);
                    // Each change is reported only if its stage actually moved, so a user already
                    // at the Attack cap still gets the Defense and Speed changes.
                    if (atkChange != 0)
                        events.Add(new StatChangeEvent
                        {
                            IsPlayer = daldedor.IsPlayer,
                            Stat = "Attack",
                            Stages = atkChange,
                            DaldedorName = daldedor.DisplayName,
                        });
                    int defChange = daldedor.ApplyStatChange("def", 1);
                    if (defChange != 0)
                        events.Add(new StatChangeEvent
                        {
                            IsPlayer = daldedor.IsPlayer,
                            Stat = "Defense",
                            Stages = defChange,
                            DaldedorName = daldedor.DisplayName,
                        });
                    // Speed uses the key "spe"; in this file "spd" means Sp. Def.
                    int spdChange = daldedor.ApplyStatChange("spe", -1);
                    if (spdChange != 0)
                        events.Add(new StatChangeEvent
                        {
                            IsPlayer = daldedor.IsPlayer,
                            Stat = "Speed",
                            Stages = spdChange,
                            DaldedorName = daldedor.DisplayName,
                        });
                }
                return events;
            },
        });

        // Psych Up: copies all stat changes from target
        MoveScriptRegistry.Register(MoveId.PsychUp, new MoveScript
        {
            OnHit = ctx =>
            {
                var events = new List<BattleEvent>();
                var user = ctx.User;
                var target = ctx.Target;

                // The target's stage values are copied onto the user, replacing its own, and the
                // target is left unchanged. No StatChangeEvent is produced for the copied stages.
                user.AtkStage = target.AtkStage;
                user.DefStage = target.DefStage;
                user.SpAStage = target.SpAStage;
                user.SpDStage = target.SpDStage;
                user.SpeStage = target.SpeStage;
                user.AccuracyStage = target.AccuracyStage;
                user.EvasionStage = target.EvasionStage;

                events.Add(new MessageEvent(user.DisplayName + " copied " + target.DisplayName + "'s stat changes!"));
                return events;
            },
        });

        // Haze: resets all stat stages for both Daldedor
        MoveScriptRegistry.Register(MoveId.Haze, new MoveScript
        {
            OnHit = ctx =>
            {
                var events = new List<BattleEvent>();
                // All seven stage properties on both sides go to 0, including accuracy and
                // evasion.
                ctx.User.AtkStage = 0;
                ctx.User.DefStage = 0;
                ctx.User.SpAStage = 0;
                ctx.User.SpDStage = 0;
                ctx.User.SpeStage = 0;
                ctx.User.AccuracyStage = 0;
                ctx.User.EvasionStage = 0;
                ctx.Target.AtkStage = 0;
                ctx.Target.DefStage = 0;
                ctx.Target.SpAStage = 0;
                ctx.Target.SpDStage = 0;
                ctx.Target.SpeStage = 0;
                ctx.Target.AccuracyStage = 0;
                ctx.Target.EvasionStage = 0;
                events.Add(new MessageEvent("All stat changes were eliminated!"));
                return events;
            },
        });

        // Focus Energy: sets FocusEnergyActive, fails if already active
        MoveScriptRegistry.Register(MoveId.FocusEnergy, new MoveScript
        {
            OnHit = ctx =>
            {
                var events = new List<BattleEvent>();
                // A second use while the flag is still set only reports failure and changes
                // nothing.
                if (ctx.User.FocusEnergyActive)
                {
                    events.Add(new MessageEvent("But it failed!"));
                    return events;
                }
                // Nothing in this script clears the flag once it is set.
                ctx.User.FocusEnergyActive = true;
                events.Add(new MessageEvent(ctx.User.DisplayName + " is getting pumped!"));
                return events;
            },
        });

        // Acupressure: raises random stat by 2 stages
        MoveScriptRegistry.Register(MoveId.Acupressure, new MoveScript
        {
            OnHit = ctx =>
            {
                var events = new List<BattleEvent>();
                var daldedor = ctx.User;

                // Build list of raisable stats (not already at +6)
                var raisable = new List<(string id, string displayName)>();
                // Only stats below +6 are candidates. Each id matches a key ApplyStatChange
                // receives elsewhere in this file, and the second element is the name shown in the
                // event.
                if (daldedor.AtkStage < StatMaxStage) raisable.Add(("atk", "Attack"));
                if (daldedor.DefStage < StatMaxStage) raisable.Add(("def", "Defense"));
                if (daldedor.SpAStage < StatMaxStage) raisable.Add(("spa", "Sp. Atk"));
                if (daldedor.SpDStage < StatMaxStage) raisable.Add(("spd", "Sp. Def"));
                if (daldedor.SpeStage < StatMaxStage) raisable.Add(("spe", "Speed"));
                if (daldedor.AccuracyStage < StatMaxStage) raisable.Add(("accuracy", "accuracy"));
                if (daldedor.EvasionStage < StatMaxStage) raisable.Add(("evasion", "evasiveness"));

                // If all seven stats are already at +6, nothing can be raised, so the move fails
                // with a message.
                if (raisable.Count == 0)
                {
                    events.Add(new MessageEvent("But it failed!"));
                    return events;
                }

                // Rng.Next(Count) picks an index into the candidate list, for example 0 to 2 when
                // three stats are left.
                var chosen = raisable[ctx.Rng.Next(raisable.Count)];
                // The move requests +2, but the event carries the count ApplyStatChange returns,
                // which can differ from the request.
                int actual = daldedor.ApplyStatChange(chosen.id, 2);
                if (actual != 0)
                    events.Add(new StatChangeEvent
                    {
                        IsPlayer = daldedor.IsPlayer,
                        Stat = chosen.displayName,
                        Stages = actual,
                        DaldedorName = daldedor.DisplayName,
                    });
                return events;
            },
        });

        // Charge: raises SpD by 1, sets ChargeActive
        MoveScriptRegistry.Register(MoveId.Charge, new MoveScript
        {
            OnHit = ctx =>
            {
                var events = new List<BattleEvent>();
                var daldedor = ctx.User;
                // The flag and its message come before the Sp. Def boost, so the events read
                // charge first and boost second.
                daldedor.ChargeActive = true;
                events.Add(new MessageEvent(daldedor.DisplayName + " began charging power!"));
                // The boost is reported only if ApplyStatChange moved the stage, while
                // ChargeActive is set either way.
                int spdChange = daldedor.ApplyStatChange("spd", 1);
                if (spdChange != 0)
                    events.Add(new StatChangeEvent
                    {
                        IsPlayer = daldedor.IsPlayer,
                        Stat = "Sp. Def",
                        Stages = spdChange,
                        DaldedorName = daldedor.DisplayName,
                    });
                return events;
            },
        });

        // Power Swap: swaps Atk and SpA stage changes
        MoveScriptRegistry.Register(MoveId.PowerSwap, new MoveScript
        {
            OnHit = ctx =>
            {
                var events = new List<BattleEvent>();
                var user = ctx.User;
                var target = ctx.Target;

                // Both user values are saved before the user is overwritten from the target, then
                // handed to the target. A user at +2 Attack facing a target at -1 ends at -1, and
                // the target ends at +2.
                int tmpAtk = user.AtkStage;
                int tmpSpA = user.SpAStage;
                user.AtkStage = target.AtkStage;
                target.AtkStage = tmpAtk;
                user.SpAStage = target.SpAStage;
                target.SpAStage = tmpSpA;

                events.Add(new MessageEvent(user.DisplayName + " switched all changes to its Attack and Sp. Atk with the target!"));
                return events;
            },
        });

        // Guard Swap: swaps Def and SpD stage changes
        MoveScriptRegistry.Register(MoveId.GuardSwap, new MoveScript
        {
            OnHit = ctx =>
            {
                var events = new List<BattleEvent>();
                var user = ctx.User;
                var target = ctx.Target;

                // Same save-then-trade order as Power Swap, but for Defense and Sp. Def only. All
                // other stages stay as they were.
                int tmpDef = user.DefStage;
                int tmpSpD = user.SpDStage;
                user.DefStage = target.DefStage;
                target.DefStage = tmpDef;
                user.SpDStage = target.SpDStage;
                target.SpDStage = tmpSpD;

                events.Add(new MessageEvent(user.DisplayName + " switched all changes to its Defense and Sp. Def with the target!"));
                return events;
            },
        });

        // Heart Swap: swaps all stat stage changes
        MoveScriptRegistry.Register(MoveId.HeartSwap, new MoveScript
        {
            OnHit = ctx =>
            {
                var events = new List<BattleEvent>();
                var user = ctx.User;
                var target = ctx.Target;

                // One temporary is reused for each of the seven stats, holding the user's value
                // before it is overwritten from the target.
                int tmp;
                tmp = user.AtkStage; user.AtkStage = target.AtkStage; target.AtkStage = tmp;
                tmp = user.DefStage; user.DefStage = target.DefStage; target.DefStage = tmp;
                tmp = user.SpAStage; user.SpAStage = target.SpAStage; target.SpAStage = tmp;
                tmp = user.SpDStage; user.SpDStage = target.SpDStage; target.SpDStage = tmp;
                tmp = user.SpeStage; user.SpeStage = target.SpeStage; target.SpeStage = tmp;
                tmp = user.AccuracyStage; user.AccuracyStage = target.AccuracyStage; target.AccuracyStage = tmp;
                tmp = user.EvasionStage; user.EvasionStage = target.EvasionStage; target.EvasionStage = tmp;

                events.Add(new MessageEvent(user.DisplayName + " switched stat changes with the target!"));
                return events;
            },
        });
    }
}
