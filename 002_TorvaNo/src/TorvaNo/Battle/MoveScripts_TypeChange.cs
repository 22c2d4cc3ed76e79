/*
 * Registers move scripts with MoveScriptRegistry that rewrite a combatant's types, ability, status
 * or stats in place; they exist in the registry only after Register runs. Each OnHit gets a
 * context with User, Target, State and Rng. It changes those combatants directly and returns
 * events, reporting "But it failed!" when a precondition is unmet. PsychoShift also supplies an
 * OnTry gate that decides whether its hit runs at all. FindResistantType supports Conversion2 by
 * scanning the shared type chart.
 */
using System;
using System.Collections.Generic;
using TorvaNo.Data;

namespace TorvaNo.Battle
{
    public static class MoveScripts_TypeChange
    {
        public static void Register()
        {
            MoveScriptRegistry.Register(MoveId.Conversion, new MoveScript
            {
                OnHit = ctx =>
                {
                    var events = new List<BattleEvent>();
                    var moves = ctx.User.Instance.Moves;
                    // Conversion takes the type of the first move slot only; a null or empty move
                    // list, or an empty first slot, makes it fail.
                    if (moves != null && moves.Length > 0 && moves[0] != null)
                    {
                        var type = moves[0].Type;
                        // Assigning a one-element array replaces every current type, so a dual
                        // type becomes a single type.
                        ctx.User.Instance.Types = new[] { type };
                        events.Add(new MessageEvent($"{ctx.User.DisplayName} transformed into the {type} type!"));
                    }
                    else
                        events.Add(new MessageEvent("But it failed!"));
                    return events;
                }
            });

            MoveScriptRegistry.Register(MoveId.Conversion2, new MoveScript
            {
                OnHit = ctx =>
                {
                    var events = new List<BattleEvent>();
                    // Reads the last move recorded in the battle state for the target's side, not
                    // the combatant's own LastMoveUsed field.
                    var lastMove = ctx.Target.IsPlayer ? ctx.State.PlayerLastMoveUsed : ctx.State.EnemyLastMoveUsed;
                    if (lastMove == MoveId.None) { events.Add(new MessageEvent("But it failed!")); return events; }
                    // The move id is cast to int for the data lookup; unknown data makes the move
                    // fail.
                    var moveData = DataManager.Instance.GetMove((int)lastMove);
                    if (moveData == null) { events.Add(new MessageEvent("But it failed!")); return events; }
                    // Picks randomly among all resistant types, so repeated uses can produce
                    // different types.
                    var resistant = FindResistantType(moveData.Type, ctx.Rng);
                    if (resistant.HasValue)
                    {
                        ctx.User.Instance.Types = new[] { resistant.Value };
                        events.Add(new MessageEvent($"{ctx.User.DisplayName} transformed into the {resistant.Value} type!"));
                    }
                    else
                        events.Add(new MessageEvent("But it failed!"));
                    return events;
                }
            });

            MoveScriptRegistry.Register(MoveId.Camouflage, new MoveScript
            {
                OnHit = ctx =>
                {
                    var events = new List<BattleEvent>();
                    var normalType = DaldedorType.Normal;
                    // Camouflage here always sets the Normal type, whatever the battle conditions.
                    ctx.User.Instance.Types = new[] { normalType };
                    events.Add(new MessageEvent($"{ctx.User.DisplayName} transformed into the {normalType} type!"));
                    return events;
                }
            });

            MoveScriptRegistry.Register(MoveId.RolePlay, new MoveScript
            {
                OnHit = ctx =>
                {
                    var events = new List<BattleEvent>();
                    // Copying WonderGuard is refused; any other target ability is taken.
                    if (ctx.Target.Ability == AbilityId.WonderGuard)
                    {
                        events.Add(new MessageEvent("But it failed!"));
                        return events;
                    }
                    ctx.User.Ability = ctx.Target.Ability;
                    // Copies both the ability id and its display name so later messages name the
                    // right ability.
                    ctx.User.Instance.AbilityName = ctx.Target.Instance.AbilityName;
                    events.Add(new MessageEvent($"{ctx.User.DisplayName} copied {ctx.Target.DisplayName}'s {ctx.Target.Instance.AbilityName}!"));
                    return events;
                }
            });

            MoveScriptRegistry.Register(MoveId.SkillSwap, new MoveScript
            {
                OnHit = ctx =>
                {
                    var events = new List<BattleEvent>();
                    // Saves the user's ability and name first, because the next lines overwrite
                    // them before the target receives them.
                    var userAbility = ctx.User.Ability;
                    var userAbilityName = ctx.User.Instance.AbilityName;
                    ctx.User.Ability = ctx.Target.Ability;
                    ctx.User.Instance.AbilityName = ctx.Target.Instance.AbilityName;
                    ctx.Target.Ability = userAbility;
                    ctx.Target.Instance.AbilityName = userAbilityName;
                    events.Add(new MessageEvent(ctx.User.DisplayName + " swapped abilities with " + ctx.Target.DisplayName + "!"));
                    return events;
                }
            });

            MoveScriptRegistry.Register(MoveId.WorrySeed, new MoveScript
            {
                OnHit = ctx =>
                {
                    var events = new List<BattleEvent>();
                    // A Truant target is refused; any other ability is replaced with Insomnia.
                    if (ctx.Target.Ability == AbilityId.Truant)
                    {
                        events.Add(new MessageEvent("But it failed!"));
                        return events;
                    }
                    ctx.Target.Ability = AbilityId.Insomnia;
                    ctx.Target.Instance.AbilityName = "Insomnia";
                    events.Add(new MessageEvent(ctx.Target.DisplayName + "'s ability became Insomnia!"));
                    // A sleeping target is woken at once, with a cure event and a message, and its
                    // sleep counter is cleared.
                    if (ctx.Target.Instance.Status == StatusCondition.Sleep)
                    {
                        ctx.Target.Instance.Status = StatusCondition.None;
                        ctx.Target.SleepTurns = 0;
                        events.Add(new StatusEvent { IsPlayer = ctx.Target.IsPlayer, DaldedorName = ctx.Target.DisplayName, Status = StatusCondition.Sleep, Cured = true });
                        events.Add(new MessageEvent(ctx.Target.DisplayName + " woke up!"));
                    }
                    return events;
                }
            });

            MoveScriptRegistry.Register(MoveId.GastroAcid, new MoveScript
            {
                OnHit = ctx =>
                {
                    var events = new List<BattleEvent>();
                    // Only sets the suppression flag, with no check for an already suppressed
                    // ability.
                    ctx.Target.AbilitySuppressed = true;
                    events.Add(new MessageEvent(ctx.Target.DisplayName + "'s ability was suppressed!"));
                    return events;
                }
            });

            MoveScriptRegistry.Register(MoveId.PsychoShift, new MoveScript
            {
                OnTry = ctx =>
                {
                    // The hit runs only when the user has a status and the target has none;
                    // otherwise OnTry returns false.
                    if (ctx.User.Instance.Status == StatusCondition.None) return false;
                    if (ctx.Target.Instance.Status != StatusCondition.None) return false;
                    return true;
                },
                OnHit = ctx =>
                {
                    var events = new List<BattleEvent>();
                    var status = ctx.User.Instance.Status;
                    // Copies the status directly, without going through StatusEffectHandler's
                    // immunity and ability checks.
                    ctx.Target.Instance.Status = status;
                    events.Add(new StatusEvent { IsPlayer = ctx.Target.IsPlayer, DaldedorName = ctx.Target.DisplayName, Status = status, Cured = false });
                    ctx.User.Instance.Status = StatusCondition.None;
                    // Clears the user's toxic and sleep counters along with its status.
                    ctx.User.ToxicCounter = 0;
                    ctx.User.SleepTurns = 0;
                    // The cure event carries the transferred status value, so it reports which
                    // condition was removed.
                    events.Add(new StatusEvent { IsPlayer = ctx.User.IsPlayer, DaldedorName = ctx.User.DisplayName, Status = status, Cured = true });
                    events.Add(new MessageEvent(ctx.User.DisplayName + " transferred its status to " + ctx.Target.DisplayName + "!"));
                    return events;
                }
            });

            MoveScriptRegistry.Register(MoveId.PowerTrick, new MoveScript
            {
                OnHit = ctx =>
                {
                    var events = new List<BattleEvent>();
                    // Swaps Attack and Defense; the volatile toggles on each use, so using the
                    // move twice restores the stats and clears the flag.
                    int tmpAtk = ctx.User.StatAtk;
                    ctx.User.StatAtk = ctx.User.StatDef;
                    ctx.User.StatDef = tmpAtk;
                    if (ctx.User.HasVolatile("powertrick"))
                    {
                        ctx.User.RemoveVolatile("powertrick");
                    }
                    else
                    {
                        ctx.User.AddVolatile("powertrick", null);
                    }
                    events.Add(new MessageEvent(ctx.User.DisplayName + " switched its Attack and Defense!"));
                    return events;
                }
            });

            MoveScriptRegistry.Register(MoveId.Soak, new MoveScript
            {
                OnHit = ctx =>
                {
                    var events = new List<BattleEvent>();
                    // Like Conversion, this replaces all of the target's types with Water alone.
                    ctx.Target.Instance.Types = new[] { DaldedorType.Water };
                    events.Add(new MessageEvent(ctx.Target.DisplayName + " became the Water type!"));
                    return events;
                }
            });
        }

        /// <summary>
        /// Collects every DaldedorType value the attack type hits at below 1x, which includes
        /// immune types at 0. It returns null when there is none, and Conversion2 then fails.
        /// </summary>
        private static DaldedorType? FindResistantType(DaldedorType attackType, Random rng)
        {
            var chart = DataManager.Instance.TypeChart;
            var resistant = new List<DaldedorType>();
            foreach (DaldedorType t in Enum.GetValues(typeof(DaldedorType)))
            {
                if (chart.GetEffectiveness(attackType, t) < 1f)
                    resistant.Add(t);
            }
            if (resistant.Count == 0) return null;
            // Next(count) gives each resistant type an equal chance.
            return resistant[rng.Next(resistant.Count)];
        }
    }
}
