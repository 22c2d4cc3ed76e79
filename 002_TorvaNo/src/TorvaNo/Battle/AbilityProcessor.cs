using System;
using System.Collections.Generic;
using TorvaNo.Data;

namespace TorvaNo.Battle
{
    /// <summary>
    /// Dispatches ability events to the appropriate ability script during battle.
    /// </summary>
    public class AbilityProcessor
    {
        /// <summary>
        /// Shared battle state; used to find opposing and allied active slots and passed into every
        /// ability context.
        /// </summary>
        private readonly BattleState _state;

        /// <summary>
        /// Reference to move effect processor for stat change dispatch (e.g. Defiant, Competitive).
        /// </summary>
        public MoveEffectProcessor MoveProcessor { get; set; }

        /// <summary>
        /// MoveProcessor is not set here, so contexts built before it is assigned carry a null
        /// ApplyStatChange.
        /// </summary>
        public AbilityProcessor(BattleState state)
        {
            _state = state;
        }

        /// <summary>
        /// Fire OnStart for a daldedor's ability (switch-in / battle start).
        /// </summary>
        public void OnSwitchIn(BattleDaldedor daldedor, List<BattleEvent> events)
        {
            // A null script means the ability has no handler; nothing fires and Trace checks below
            // are skipped too.
            var script = AbilityScriptRegistry.Get(daldedor.Ability);
            if (script == null) return;

            var ctx = MakeContext(daldedor, events);
            script.OnStart(ctx);

            // Check if any opposing daldedor has Trace waiting — Trace activates on opponent switch-in
            var opposing = _state.GetOpposingSide(daldedor.SideIndex);
            // Runs after the newcomer's own OnStart, so a waiting Trace sees the switched-in
            // daldedor with its start effects already applied.
            foreach (var opp in opposing.ActiveSlots)
            {
                // Only live opponents still flagged trace_waiting re-run Trace; fainted or empty
                // slots are skipped.
                if (opp != null && !opp.IsFainted && opp.HasVolatile("trace_waiting"))
                {
                    // Trace is looked up by id rather than through opp.Ability, so it fires even
                    // if the opponent's current ability no longer resolves to Trace.
                    var traceScript = AbilityScriptRegistry.Get(AbilityId.Trace);
                    if (traceScript != null)
                    {
                        var traceCtx = MakeContext(opp, events);
                        traceScript.OnStart(traceCtx);
                    }
                }
            }
        }

        /// <summary>
        /// Fire OnSwitchOut for a daldedor's ability.
        /// </summary>
        public void OnSwitchOut(BattleDaldedor daldedor, List<BattleEvent> events)
        {
            var script = AbilityScriptRegistry.Get(daldedor.Ability);
            if (script == null) return;

            var ctx = MakeContext(daldedor, events);
            script.OnSwitchOut(ctx);
        }

        /// <summary>
        /// Check if a source's Mold Breaker (or variant) suppresses the defender's ability.
        /// </summary>
        private static bool IsMoldBreaking(BattleDaldedor attacker, AbilityScript defenderScript)
        {
            // A missing attacker (indirect damage, no source) never breaks an ability.
            if (attacker == null || defenderScript == null) return false;
            // Abilities flagged unbreakable keep working even against Mold Breaker and its
            // variants.
            if (!defenderScript.IsBreakable) return false;
            return attacker.Ability == AbilityId.MoldBreaker
                || attacker.Ability == AbilityId.Turboblaze
                || attacker.Ability == AbilityId.Teravolt;
        }

        /// <summary>
        /// Check type immunity from an ability (e.g. Levitate → immune to ground).
        /// Returns true if the move should be blocked entirely.
        /// </summary>
        public bool CheckTypeImmunity(BattleDaldedor defender, DaldedorType moveType,
            BattleDaldedor attacker, List<BattleEvent> events)
        {
            // Runs before any damage calculation; a true result blocks the whole move.
            var script = AbilityScriptRegistry.Get(defender.Ability);
            if (script == null) return false;
            // Mold Breaker lets the move through, so the immunity is treated as absent rather than
            // overridden.
            if (IsMoldBreaking(attacker, script)) return false;

            var ctx = MakeContext(defender, events);
            ctx.Attacker = attacker;
            ctx.MoveType = moveType;
            return script.OnTypeImmunity(ctx, moveType);
        }

        /// <summary>
        /// Apply ability damage modifiers for both defender abilities and attacker abilities.
        /// </summary>
        public int OnModifyDamage(BattleDaldedor defender, BattleDaldedor attacker,
            MoveData move, int damage, List<BattleEvent> events, float effectiveness = 1f)
        {
            // Defender ability modifier
            var script = AbilityScriptRegistry.Get(defender.Ability);
            // Order matters: defender ability first, then attacker ability, then allies, each
            // seeing the damage already modified by the previous step. Example: 100 halved by the
            // defender to 50, then boosted 1.5x by the attacker gives 75, not 150 halved.
            if (script != null && !IsMoldBreaking(attacker, script))
            {
                var ctx = MakeContext(defender, events);
                ctx.Attacker = attacker;
                ctx.Move = move;
                ctx.MoveType = move.Type;
                ctx.Damage = damage;
                ctx.Effectiveness = effectiveness;
                damage = script.OnModifyDamage(ctx, damage);
            }

            // Attacker ability modifier
            var attackerScript = AbilityScriptRegistry.Get(attacker.Ability);
            // The attacker's own ability is never mold-broken; only the defender's side is subject
            // to that check.
            if (attackerScript != null)
            {
                var ctx = MakeContext(attacker, events);
                ctx.Target = defender;
                ctx.Move = move;
                ctx.MoveType = move.Type;
                ctx.Damage = damage;
                ctx.Effectiveness = effectiveness;
                damage = attackerScript.OnAttackerModifyDamage(ctx, damage);
            }

            // Ally ability damage reduction (e.g. Friend Guard)
            var defenderSide = _state.Sides[defender.SideIndex];
            // Only living allies other than the defender contribute; each ally in slot order
            // applies its reduction to the running total.
            for (int ai = 0; ai < defenderSide.ActiveSlots.Length; ai++)
            {
                var ally = defenderSide.ActiveSlots[ai];
                // ReferenceEquals avoids letting the defender's own ability act twice as both
                // defender and ally.
                if (ally == null || ReferenceEquals(ally, defender) || ally.IsFainted) continue;
                var allyScript = AbilityScriptRegistry.Get(ally.Ability);
                if (allyScript != null)
                {
                    var ctx = MakeContext(ally, events);
                    ctx.Attacker = attacker;
                    ctx.Move = move;
                    ctx.Damage = damage;
                    damage = allyScript.OnAllyModifyDamage(ctx, damage);
                }
            }

            return damage;
        }

        /// <summary>
        /// Fire OnAfterDamage for defender's ability (e.g. Rough Skin, Iron Barbs).
        /// </summary>
        public void OnAfterDamage(BattleDaldedor defender, BattleDaldedor attacker,
            MoveData move, int damage, List<BattleEvent> events)
        {
            // Runs after damage is applied; mold breaking silences reactive defender abilities as
            // well.
            var script = AbilityScriptRegistry.Get(defender.Ability);
            if (script == null) return;
            if (IsMoldBreaking(attacker, script)) return;

            var ctx = MakeContext(defender, events);
            ctx.Attacker = attacker;
            ctx.Move = move;
            ctx.Damage = damage;
            ctx.MoveType = move.Type;
            ctx.MoveCategory = move.Category;
            script.OnAfterDamage(ctx);
        }

        /// <summary>
        /// Fire OnDamagingHit for defender's ability (e.g. Flame Body, Static).
        /// </summary>
        public void OnDamagingHit(BattleDaldedor defender, BattleDaldedor attacker, MoveData move,
            int damage, bool isCritical, List<BattleEvent> events)
        {
            // Contact-style reactions; isCritical and category are carried so scripts can key on
            // them.
            var script = AbilityScriptRegistry.Get(defender.Ability);
            if (script == null) return;
            if (IsMoldBreaking(attacker, script)) return;

            var ctx = MakeContext(defender, events);
            ctx.Attacker = attacker;
            ctx.Move = move;
            ctx.Damage = damage;
            ctx.IsCritical = isCritical;
            ctx.MoveCategory = move.Category;
            ctx.MoveType = move.Type;
            script.OnDamagingHit(ctx);
        }

        /// <summary>
        /// Fire OnDealingHit for attacker's ability (e.g. Stench, Illuminate).
        /// </summary>
        public void OnAttackerDealingHit(BattleDaldedor attacker, BattleDaldedor target,
            MoveData move, int damage, List<BattleEvent> events)
        {
            // Attacker-side hook, so no mold-breaker check applies.
            var script = AbilityScriptRegistry.Get(attacker.Ability);
            if (script == null) return;

            var ctx = MakeContext(attacker, events);
            ctx.Target = target;
            ctx.Move = move;
            ctx.Damage = damage;
            ctx.MoveCategory = move.Category;
            ctx.MoveType = move.Type;
            script.OnDealingHit(ctx);
        }

        /// <summary>
        /// Check if the target's ability allows this status condition.
        /// Returns true if the status is allowed.
        /// </summary>
        public bool OnSetStatus(BattleDaldedor target, StatusCondition status, List<BattleEvent> events, BattleDaldedor source = null)
        {
            // With no script the status is allowed by default.
            var script = AbilityScriptRegistry.Get(target.Ability);
            if (script == null) return true;
            // A null source (self-inflicted or field status) is never mold-broken, so the target's
            // ability always gets to veto it.
            if (source != null && IsMoldBreaking(source, script)) return true;

            var ctx = MakeContext(target, events);
            ctx.Attacker = source;
            return script.OnSetStatus(ctx, status);
        }

        /// <summary>
        /// Check if the target's ability allows a stat change. Returns true if allowed.
        /// </summary>
        public bool OnTryStatChange(BattleDaldedor target, StatType stat, int stages,
            BattleDaldedor source, List<BattleEvent> events)
        {
            var script = AbilityScriptRegistry.Get(target.Ability);
            if (script == null) return true;
            // Same rule as status: only a known source with Mold Breaker bypasses the veto.
            if (source != null && IsMoldBreaking(source, script)) return true;

            var ctx = MakeContext(target, events);
            return script.OnTryStatChange(ctx, stat, stages, source);
        }

        /// <summary>
        /// Fire residual ability effects.
        /// </summary>
        public void OnResidual(BattleDaldedor daldedor, List<BattleEvent> events, bool endPhase = false)
        {
            var script = AbilityScriptRegistry.Get(daldedor.Ability);
            if (script == null) return;
            // Each ability runs in exactly one residual phase: begin-phase abilities run when
            // endPhase is false, the rest when it is true.
            if (script.IsBeginPhaseResidual == endPhase) return; // wrong phase

            var ctx = MakeContext(daldedor, events);
            script.OnResidual(ctx);
        }

        /// <summary>
        /// Fire after-stat-change ability effects.
        /// </summary>
        public void OnAfterStatChange(BattleDaldedor target, StatType stat, int stages,
            BattleDaldedor source, List<BattleEvent> events)
        {
            var script = AbilityScriptRegistry.Get(target.Ability);
            if (script == null) return;

            var ctx = MakeContext(target, events);
            // The stat-change source is exposed as Attacker for scripts reacting to who caused the
            // drop.
            ctx.Attacker = source;
            script.OnAfterStatChange(ctx, stat, stages, source);
        }

        /// <summary>
        /// Check if the trapper's ability traps the target (Arena Trap, Magnet Pull, Shadow Tag).
        /// </summary>
        public bool CheckTrapping(BattleDaldedor trapper, BattleDaldedor target)
        {
            var script = AbilityScriptRegistry.Get(trapper.Ability);
            if (script == null) return false;

            // Trapping checks produce no visible events, so a throwaway list absorbs anything the
            // script adds.
            var ctx = MakeContext(trapper, new List<BattleEvent>());
            return script.OnTrapCheck(ctx, target);
        }

        /// <summary>
        /// Check if defender's ability prevents the attacker's move from hitting at all (e.g. Wonder Guard).
        /// </summary>
        public bool CheckOnTryHit(BattleDaldedor defender, BattleDaldedor attacker,
            MoveData move, int damage, float effectiveness, List<BattleEvent> events)
        {
            var script = AbilityScriptRegistry.Get(defender.Ability);
            // Returns true when the hit proceeds; no script or mold breaking both mean the move is
            // not stopped.
            if (script == null) return true;
            if (IsMoldBreaking(attacker, script)) return true;

            var ctx = MakeContext(defender, events);
            ctx.Attacker = attacker;
            ctx.Move = move;
            ctx.MoveType = move.Type;
            ctx.MoveCategory = move.Category;
            ctx.Damage = damage;
            ctx.Effectiveness = effectiveness;
            return script.OnTryHit(ctx);
        }

        /// <summary>
        /// Defender ability base power modifier (e.g. Dry Skin fire weakening, Purifying Salt).
        /// </summary>
        public int OnDefenderBasePower(BattleDaldedor defender, BattleDaldedor attacker,
            MoveData move, int basePower, List<BattleEvent> events)
        {
            // Modifies base power before damage calc, separate from the later damage-stage
            // defender hook.
            var script = AbilityScriptRegistry.Get(defender.Ability);
            if (script == null) return basePower;
            if (IsMoldBreaking(attacker, script)) return basePower;

            var ctx = MakeContext(defender, events);
            ctx.Attacker = attacker;
            ctx.Move = move;
            ctx.MoveType = move.Type;
            return script.OnDefenderBasePower(ctx, basePower);
        }

        /// <summary>
        /// Attacker ability base power modifier.
        /// </summary>
        public int OnBasePower(BattleDaldedor attacker, MoveData move, BattleDaldedor target,
            int basePower, List<BattleEvent> events)
        {
            // Attacker base power hook; not subject to mold breaking.
            var script = AbilityScriptRegistry.Get(attacker.Ability);
            if (script == null) return basePower;

            var ctx = MakeContext(attacker, events);
            ctx.Move = move;
            ctx.MoveType = move.Type;
            ctx.Target = target;
            return script.OnBasePower(ctx, basePower);
        }

        /// <summary>
        /// Attacker source attack modifier (e.g. Hustle).
        /// </summary>
        public int OnSourceModifyAtk(BattleDaldedor attacker, MoveData move, int atk,
            List<BattleEvent> events)
        {
            // Source-side attack hooks use the attacker's own ability with no mold-breaker check.
            var script = AbilityScriptRegistry.Get(attacker.Ability);
            if (script == null) return atk;

            var ctx = MakeContext(attacker, events);
            ctx.Move = move;
            return script.OnSourceModifyAtk(ctx, atk);
        }

        /// <summary>
        /// Attacker source special attack modifier.
        /// </summary>
        public int OnSourceModifySpA(BattleDaldedor attacker, MoveData move, int spa,
            List<BattleEvent> events)
        {
            var script = AbilityScriptRegistry.Get(attacker.Ability);
            if (script == null) return spa;

            var ctx = MakeContext(attacker, events);
            ctx.Move = move;
            return script.OnSourceModifySpA(ctx, spa);
        }

        /// <summary>
        /// Daldedor's own attack modifier (e.g. Huge Power, Guts, Slow Start).
        /// </summary>
        public int OnModifyAtk(BattleDaldedor daldedor, MoveData move, int atk,
            List<BattleEvent> events, BattleDaldedor attacker = null)
        {
            // When called for the defender, passing attacker lets Mold Breaker skip the defender's
            // stat-boosting ability; a null attacker always applies it.
            var script = AbilityScriptRegistry.Get(daldedor.Ability);
            if (script == null) return atk;
            if (attacker != null && IsMoldBreaking(attacker, script)) return atk;

            var ctx = MakeContext(daldedor, events);
            ctx.Move = move;
            ctx.Attacker = attacker;
            return script.OnModifyAtk(ctx, atk);
        }

        /// <summary>
        /// Daldedor's own defense modifier (e.g. Grass Pelt).
        /// </summary>
        public int OnModifyDef(BattleDaldedor daldedor, MoveData move, int def,
            List<BattleEvent> events, BattleDaldedor attacker = null)
        {
            var script = AbilityScriptRegistry.Get(daldedor.Ability);
            if (script == null) return def;
            if (attacker != null && IsMoldBreaking(attacker, script)) return def;

            var ctx = MakeContext(daldedor, events);
            ctx.Move = move;
            ctx.Attacker = attacker;
            return script.OnModifyDef(ctx, def);
        }

        /// <summary>
        /// Daldedor's own special attack modifier (e.g. Plus/Minus, Solar Power).
        /// </summary>
        public int OnModifySpA(BattleDaldedor daldedor, MoveData move, int spa,
            List<BattleEvent> events, BattleDaldedor attacker = null)
        {
            var script = AbilityScriptRegistry.Get(daldedor.Ability);
            if (script == null) return spa;
            if (attacker != null && IsMoldBreaking(attacker, script)) return spa;

            var ctx = MakeContext(daldedor, events);
            ctx.Move = move;
            ctx.Attacker = attacker;
            return script.OnModifySpA(ctx, spa);
        }

        /// <summary>
        /// Daldedor's own special defense modifier (e.g. Flower Gift).
        /// </summary>
        public int OnModifySpD(BattleDaldedor daldedor, MoveData move, int spd,
            List<BattleEvent> events, BattleDaldedor attacker = null)
        {
            var script = AbilityScriptRegistry.Get(daldedor.Ability);
            if (script == null) return spd;
            if (attacker != null && IsMoldBreaking(attacker, script)) return spd;

            var ctx = MakeContext(daldedor, events);
            ctx.Move = move;
            ctx.Attacker = attacker;
            return script.OnModifySpD(ctx, spd);
        }

        /// <summary>
        /// Check if any active ability suppresses weather (Air Lock / Cloud Nine).
        /// </summary>
        public bool IsWeatherSuppressed()
        {
            // Any single living active daldedor with a suppressing ability suppresses weather for
            // the whole field.
            foreach (var side in _state.Sides)
            {
                foreach (var poke in side.ActiveSlots)
                {
                    if (poke == null || poke.IsFainted) continue;
                    var script = AbilityScriptRegistry.Get(poke.Ability);
                    if (script == null) continue;
                    // Query only; events from the script are discarded.
                    var ctx = MakeContext(poke, new List<BattleEvent>());
                    if (script.SuppressWeather(ctx)) return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Every context gets a fresh object, so fields set for one hook never leak into another.
        /// </summary>
        private AbilityContext MakeContext(BattleDaldedor daldedor, List<BattleEvent> events)
        {
            AbilityScript.DispatchState = _state;
            return new AbilityContext
            {
                Daldedor = daldedor,
                State = _state,
                Events = events,
                ApplyStatChange = MoveProcessor != null
                    ? (Action<BattleDaldedor, StatType, int, List<BattleEvent>, BattleDaldedor>)((target, stat, stages, evts, source) =>
                        MoveProcessor.ApplyStatChange(target, stat, stages, evts, source))
                    : null,
            };
        }
    }
}
