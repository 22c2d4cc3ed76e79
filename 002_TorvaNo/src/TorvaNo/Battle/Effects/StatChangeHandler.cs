/*
 * Applies a set of stat stage changes to one combatant and reports the result of each. Every
 * requested amount is first scaled by the ability processor's multiplier, or by 1 when no
 * processor is given. Drops caused by another combatant can be stopped by mist on the target's
 * side. Drops that land are passed to the ability processor's stat-drop hook, and its events
 * follow the stat change event.
 */
using System.Collections.Generic;
using TorvaNo.Data;

namespace TorvaNo.Battle.Effects
{
    public static class StatChangeHandler
    {
        public static List<BattleEvent> ApplyBoosts(
            BattleDaldedor target,
            Dictionary<string, int> boosts,
            AbilityProcessor abilityProcessor,
            BattleDaldedor source = null,
            BattleState state = null)
        {
            var events = new List<BattleEvent>();
            // For example, a multiplier of 2 turns a requested -1 into -2 before clamping.
            int multiplier = abilityProcessor?.GetStatChangeMultiplier(target) ?? 1;

            foreach (var (stat, amount) in boosts)
            {
                int adjusted = amount * multiplier;

                // Mist blocks only decreases from a different source, and only when a state is
                // supplied; self-inflicted drops always pass. Sides[0] is the player's side.
                if (adjusted < 0 && source != null && source != target && state != null)
                {
                    var side = target.IsPlayer ? state.Sides[0] : state.Sides[1];
                    if (side.MistTurns > 0)
                    {
                        events.Add(new MessageEvent(target.DisplayName + " is protected by mist!"));
                        // A blocked entry is skipped, so the remaining boosts in the dictionary
                        // are still applied.
                        continue;
                    }
                }

                int actual = target.ApplyStatChange(stat, adjusted);
                string statName = BattleUtils.StatDisplayName(stat);

                // An actual change of 0 means the stage was already at its limit; an adjusted
                // amount of 0 also lands here and reports "lower".
                if (actual == 0)
                {
                    string msg = adjusted > 0
                        ? target.DisplayName + "'s " + statName + " won't go any higher!"
                        : target.DisplayName + "'s " + statName + " won't go any lower!";
                    events.Add(new MessageEvent(msg));
                }
                else
                {
                    events.Add(new StatChangeEvent
                    {
                        IsPlayer = target.IsPlayer,
                        Stat = stat,
                        Stages = actual,
                        DaldedorName = target.DisplayName
                    });

                    // Ability reactions fire only for drops that actually happened and came from
                    // another combatant.
                    if (actual < 0 && source != null && source != target && abilityProcessor != null)
                    {
                        events.AddRange(abilityProcessor.OnStatDropped(target, stat, actual));
                    }
                }
            }
            return events;
        }
    }
}
