/*
 * Applies major status conditions and volatile battle effects to a combatant, changing its fields
 * directly and returning the events to show. ApplyStatus checks in order for an existing status,
 * an ability block, type immunity and a parseable status code. Only when all of these pass does it
 * set the status, roll the sleep length or reset the toxic counter, and let the attacker-related
 * ability hook react. ApplyVolatileStatus dispatches on a case-insensitive name, and most branches
 * refuse when the effect is already active. Random supplies the sleep and confusion lengths.
 */
using System;
using System.Collections.Generic;
using TorvaNo.Data;

namespace TorvaNo.Battle.Effects
{
    public static class StatusEffectHandler
    {
        public static List<BattleEvent> ApplyStatus(
            BattleDaldedor target,
            string status,
            Random rng,
            AbilityProcessor abilityProcessor,
            ItemProcessor itemProcessor = null,
            BattleDaldedor attacker = null)
        {
            var events = new List<BattleEvent>();

            // Any existing status blocks a new one, including the same one, and reports that it
            // had no effect.
            if (target.Instance.Status != StatusCondition.None)
            {
                events.Add(new MessageEvent("It didn't affect " + target.DisplayName + "..."));
                return events;
            }

            // Ability blocking is bypassed only when both an attacker and a processor exist and
            // the attacker breaks abilities.
            bool ignoresAbility = attacker != null
                && abilityProcessor != null
                && abilityProcessor.BreaksAbility(attacker);

            if (!ignoresAbility && abilityProcessor != null && abilityProcessor.TryBlockStatus(target, status))
            {
                events.Add(new AbilityActivateEvent
                {
                    IsPlayer = target.IsPlayer,
                    DaldedorName = target.DisplayName,
                    AbilityName = target.Instance.AbilityName
                });
                events.Add(new MessageEvent($"{target.DisplayName}'s {target.Instance.AbilityName} prevents {BattleUtils.StatusDisplayName(status)}!"));
                return events;
            }

            // Type-based immunities
            if (status == "psn" || status == "tox")
            {
                // Poison and Steel types are immune to both poison codes; immunity returns
                // silently with no message, unlike the existing-status case. Status codes here are
                // matched exactly and case-sensitively.
                if (BattleUtils.HasType(target, DaldedorType.Poison) || BattleUtils.HasType(target, DaldedorType.Steel))
                    return events;
            }
            if (status == "brn" && BattleUtils.HasType(target, DaldedorType.Fire))
                return events;
            if (status == "frz" && BattleUtils.HasType(target, DaldedorType.Ice))
                return events;

            // When parsing yields None, nothing is set and no event is produced.
            var statusCond = BattleUtils.ParseStatus(status);
            if (statusCond == StatusCondition.None) return events;

            target.Instance.Status = statusCond;
            if (statusCond == StatusCondition.Sleep)
                target.SleepTurns = rng.Next(1, 4);
            if (statusCond == StatusCondition.BadPoison)
                target.ToxicCounter = 0;

            events.Add(new StatusEvent
            {
                IsPlayer = target.IsPlayer,
                Status = statusCond,
                DaldedorName = target.DisplayName
            });

            string msg = statusCond switch
            {
                StatusCondition.Burn => target.DisplayName + " was burned!",
                StatusCondition.Paralysis => target.DisplayName + " is paralyzed! It may be unable to move!",
                StatusCondition.Poison => target.DisplayName + " was poisoned!",
                StatusCondition.BadPoison => target.DisplayName + " was badly poisoned!",
                StatusCondition.Sleep => target.DisplayName + " fell asleep!",
                StatusCondition.Freeze => target.DisplayName + " was frozen solid!",
                _ => ""
            };
            if (!string.IsNullOrEmpty(msg))
                events.Add(new MessageEvent(msg));

            // The hook runs only when another combatant inflicted the status; self-inflicted
            // statuses skip it.
            if (attacker != null && attacker != target && abilityProcessor != null)
            {
                var abilityEvents = abilityProcessor.OnStatusReceived(target, attacker, statusCond);
                // The hook's result may be null, so it is checked before being appended.
                if (abilityEvents != null) events.AddRange(abilityEvents);
            }

            return events;
        }

        public static List<BattleEvent> ApplyVolatileStatus(BattleDaldedor target, string volatileStatus, Random rng)
        {
            var events = new List<BattleEvent>();
            var cmp = StringComparison.OrdinalIgnoreCase;

            if (string.Equals(volatileStatus, "confusion", cmp))
            {
                // An already confused target keeps its current turn count; reapplying neither
                // resets it nor shows a message.
                if (target.IsConfused) return events;
                target.IsConfused = true;
                // Confusion lasts 2 to 5 turns, since the upper bound of Next is exclusive.
                target.ConfusionTurns = rng.Next(2, 6);
                events.Add(new MessageEvent(target.DisplayName + " became confused!"));
            }
            else if (string.Equals(volatileStatus, "flinch", cmp))
            {
                // Flinch only sets the flag, with no message, and it can be set again without a
                // check.
                target.IsFlinched = true;
            }
            else if (string.Equals(volatileStatus, "leechseed", cmp))
            {
                // Grass types and already seeded targets are skipped silently.
                if (target.IsSeeded || BattleUtils.HasType(target, DaldedorType.Grass)) return events;
                target.IsSeeded = true;
                events.Add(new MessageEvent(target.DisplayName + " was seeded!"));
            }
            else if (string.Equals(volatileStatus, "substitute", cmp))
            {
                if (target.HasSubstitute)
                {
                    events.Add(new MessageEvent(target.DisplayName + " already has a substitute!"));
                }
                else
                {
                    // The cost is a quarter of max HP, truncated, so 101 max HP costs 25. Current
                    // HP must exceed the cost, which leaves at least 1 HP, and the substitute's HP
                    // equals the cost.
                    int cost = target.Instance.MaxHp / 4;
                    if (target.Instance.CurrentHp <= cost)
                    {
                        events.Add(new MessageEvent("But it does not have enough HP left to make a substitute!"));
                    }
                    else
                    {
                        target.TakeDamage(cost);
                        target.HasSubstitute = true;
                        target.SubstituteHp = cost;
                        events.Add(new DamageEvent { IsPlayer = target.IsPlayer, NewHp = target.Instance.CurrentHp, MaxHp = target.Instance.MaxHp });
                        events.Add(new MessageEvent(target.DisplayName + " put in a substitute!"));
                    }
                }
            }
            else if (string.Equals(volatileStatus, "taunt", cmp))
            {
                // Taunt fails while one is running; otherwise it lasts 4 turns.
                if (target.TauntTurns > 0)
                {
                    events.Add(new MessageEvent("But it failed!"));
                }
                else
                {
                    target.TauntTurns = 4;
                    events.Add(new MessageEvent(target.DisplayName + " fell for the taunt!"));
                }
            }
            else if (string.Equals(volatileStatus, "encore", cmp))
            {
                // Encore needs a previously used move to lock in and fails while an encore is
                // active. A new encore lasts 3 turns.
                if (target.EncoreTurns > 0 || string.IsNullOrEmpty(target.LastMoveUsed))
                {
                    events.Add(new MessageEvent("But it failed!"));
                }
                else
                {
                    target.EncoreTurns = 3;
                    target.EncoreMove = target.LastMoveUsed;
                    events.Add(new MessageEvent(target.DisplayName + " received an encore!"));
                }
            }
            else if (string.Equals(volatileStatus, "disable", cmp))
            {
                // Disable likewise needs a last move and no active disable, and it lasts 4 turns.
                if (target.DisableTurns > 0 || string.IsNullOrEmpty(target.LastMoveUsed))
                {
                    events.Add(new MessageEvent("But it failed!"));
                }
                else
                {
                    target.DisableTurns = 4;
                    target.DisabledMove = target.LastMoveUsed;
                    // Shows the move's data name, or the raw move id when no data is found.
                    string moveName = DataManager.Instance.GetMove(target.LastMoveUsed)?.Name ?? target.LastMoveUsed;
                    events.Add(new MessageEvent(target.DisplayName + "'s " + moveName + " was disabled!"));
                }
            }
            else if (string.Equals(volatileStatus, "torment", cmp))
            {
                if (target.TormentActive)
                {
                    events.Add(new MessageEvent("But it failed!"));
                }
                else
                {
                    target.TormentActive = true;
                    events.Add(new MessageEvent(target.DisplayName + " was subjected to torment!"));
                }
            }
            else if (string.Equals(volatileStatus, "nightmare", cmp))
            {
                // Nightmare works only on a sleeping target that does not already have one.
                if (target.HasNightmare || target.Instance.Status != StatusCondition.Sleep)
                {
                    events.Add(new MessageEvent("But it failed!"));
                }
                else
                {
                    target.HasNightmare = true;
                    events.Add(new MessageEvent(target.DisplayName + " began having a nightmare!"));
                }
            }
            else if (string.Equals(volatileStatus, "aquaring", cmp))
            {
                if (target.HasAquaRing)
                {
                    events.Add(new MessageEvent("But it failed!"));
                }
                else
                {
                    target.HasAquaRing = true;
                    events.Add(new MessageEvent(target.DisplayName + " surrounded itself with a veil of water!"));
                }
            }
            else if (string.Equals(volatileStatus, "ingrain", cmp))
            {
                if (target.HasIngrain)
                {
                    events.Add(new MessageEvent("But it failed!"));
                }
                else
                {
                    target.HasIngrain = true;
                    // Ingrain also sets the trapped flag alongside its own flag.
                    target.IsTrapped = true;
                    events.Add(new MessageEvent(target.DisplayName + " planted its roots!"));
                }
            }

            return events;
        }
    }
}
