/*
 * Registers one AbilityScript per ability with AbilityScriptRegistry, and each script carries only
 * an OnDamagingHit handler that receives ctx, damage and move. Every handler builds its own event
 * list and returns it empty as soon as a guard fails. Otherwise it changes battle state on the
 * attacker (ctx.Opponent) or on the holder (ctx.Daldedor), then appends events that describe the
 * new state. Register has to run before any of these abilities can be looked up. Every handler
 * except Color Change first passes through the shared IsContactMove check.
 */
using System;
using System.Collections.Generic;
using TorvaNo.Data;

namespace TorvaNo.Battle;

/// <summary>
/// Ability scripts for contact abilities: Static, Flame Body, Poison Point,
/// Effect Spore, Rough Skin, Iron Barbs, Cute Charm, Aftermath, Color Change.
/// </summary>
public static class AbilityScripts_Contact
{
    /// <summary>
    /// Returns true when the move has the Contact flag, so a physical move without the flag
    /// does not trigger the contact abilities in this file. A null move never counts.
    /// </summary>
    private static bool IsContactMove(MoveData? move)
    {
        if (move == null) return false;
        return move.Contact;
    }

    /// <summary>
    /// Builds nine new AbilityScript instances on each call. Their handlers keep no state between
    /// hits: everything they read or change goes through ctx and move.
    /// </summary>
    public static void Register()
    {
        // ---- STATIC ----
        AbilityScriptRegistry.Register(AbilityId.Static, new AbilityScript
        {
            OnDamagingHit = (ctx, damage, move) =>
            {
                // Each hit gets a fresh list, so callers always receive a list and never null, and
                // an empty list means the ability did nothing.
                var events = new List<BattleEvent>();
                if (!IsContactMove(move)) return events;
                // The effect lands on the attacker, ctx.Opponent, so there must be one still
                // standing. The holder is ctx.Daldedor.
                if (ctx.Opponent == null || ctx.Opponent.IsFainted) return events;
                // An opponent that already has any status blocks the whole ability, including the
                // activation event, so one status never overwrites another.
                if (ctx.Opponent.Instance.Status != StatusCondition.None) return events;
                // The Electric type check comes before the roll, so an immune opponent never uses
                // up a random number.
                if (BattleUtils.HasType(ctx.Opponent, DaldedorType.Electric)) return events;

                // A roll from Next(100) below 30 succeeds, which is 30 of the 100 values 0 to 99.
                if (ctx.Rng.Next(100) < 30)
                {
                    // The status is set before the events are built, so the events report a change
                    // that has already happened.
                    ctx.Opponent.Instance.Status = StatusCondition.Paralysis;
                    // The events follow a fixed order: activation on the holder's side, then the
                    // status on the opponent's side, then the text message.
                    events.Add(new AbilityActivateEvent { IsPlayer = ctx.Daldedor.IsPlayer, DaldedorName = ctx.Daldedor.DisplayName, AbilityName = "Static" });
                    events.Add(new StatusEvent { IsPlayer = ctx.Opponent.IsPlayer, Status = StatusCondition.Paralysis, DaldedorName = ctx.Opponent.DisplayName });
                    events.Add(new MessageEvent($"{ctx.Opponent.DisplayName} was paralyzed by {ctx.Daldedor.DisplayName}'s Static!"));
                }
                return events;
            }
        });

        // ---- FLAME BODY ----
        AbilityScriptRegistry.Register(AbilityId.FlameBody, new AbilityScript
        {
            OnDamagingHit = (ctx, damage, move) =>
            {
                var events = new List<BattleEvent>();
                if (!IsContactMove(move)) return events;
                if (ctx.Opponent == null || ctx.Opponent.IsFainted) return events;
                if (ctx.Opponent.Instance.Status != StatusCondition.None) return events;
                // Same guard order as Static, but the Fire type blocks the burn.
                if (BattleUtils.HasType(ctx.Opponent, DaldedorType.Fire)) return events;

                if (ctx.Rng.Next(100) < 30)
                {
                    ctx.Opponent.Instance.Status = StatusCondition.Burn;
                    events.Add(new AbilityActivateEvent { IsPlayer = ctx.Daldedor.IsPlayer, DaldedorName = ctx.Daldedor.DisplayName, AbilityName = "Flame Body" });
                    events.Add(new StatusEvent { IsPlayer = ctx.Opponent.IsPlayer, Status = StatusCondition.Burn, DaldedorName = ctx.Opponent.DisplayName });
                    events.Add(new MessageEvent($"{ctx.Opponent.DisplayName} was burned by {ctx.Daldedor.DisplayName}'s Flame Body!"));
                }
                return events;
            }
        });

        // ---- POISON POINT ----
        AbilityScriptRegistry.Register(AbilityId.PoisonPoint, new AbilityScript
        {
            OnDamagingHit = (ctx, damage, move) =>
            {
                var events = new List<BattleEvent>();
                if (!IsContactMove(move)) return events;
                if (ctx.Opponent == null || ctx.Opponent.IsFainted) return events;
                if (ctx.Opponent.Instance.Status != StatusCondition.None) return events;
                // Either the Poison or the Steel type alone is enough to block the poisoning.
                if (BattleUtils.HasType(ctx.Opponent, DaldedorType.Poison)) return events;
                if (BattleUtils.HasType(ctx.Opponent, DaldedorType.Steel)) return events;

                if (ctx.Rng.Next(100) < 30)
                {
                    ctx.Opponent.Instance.Status = StatusCondition.Poison;
                    events.Add(new AbilityActivateEvent { IsPlayer = ctx.Daldedor.IsPlayer, DaldedorName = ctx.Daldedor.DisplayName, AbilityName = "Poison Point" });
                    events.Add(new StatusEvent { IsPlayer = ctx.Opponent.IsPlayer, Status = StatusCondition.Poison, DaldedorName = ctx.Opponent.DisplayName });
                    events.Add(new MessageEvent($"{ctx.Opponent.DisplayName} was poisoned by {ctx.Daldedor.DisplayName}'s Poison Point!"));
                }
                return events;
            }
        });

        // ---- EFFECT SPORE ----
        AbilityScriptRegistry.Register(AbilityId.EffectSpore, new AbilityScript
        {
            OnDamagingHit = (ctx, damage, move) =>
            {
                var events = new List<BattleEvent>();
                if (!IsContactMove(move)) return events;
                if (ctx.Opponent == null || ctx.Opponent.IsFainted) return events;
                if (ctx.Opponent.Instance.Status != StatusCondition.None) return events;
                // The Grass type blocks all three outcomes of Effect Spore, before the roll is
                // made.
                if (BattleUtils.HasType(ctx.Opponent, DaldedorType.Grass)) return events;

                // One roll picks the outcome: 0 to 9 paralysis, 10 to 19 sleep, 20 to 29 poison,
                // and 30 to 99 nothing, for 30 percent overall. The type checks inside a band do
                // not re-roll. For example, an Electric opponent that rolls 5 gets nothing, so its
                // real chance is 20 percent.
                int roll = ctx.Rng.Next(100);
                if (roll < 10)
                {
                    // This immunity check sits inside the paralysis band, so it only matters for
                    // rolls 0 to 9.
                    if (BattleUtils.HasType(ctx.Opponent, DaldedorType.Electric)) return events;
                    ctx.Opponent.Instance.Status = StatusCondition.Paralysis;
                    events.Add(new AbilityActivateEvent { IsPlayer = ctx.Daldedor.IsPlayer, DaldedorName = ctx.Daldedor.DisplayName, AbilityName = "Effect Spore" });
                    events.Add(new StatusEvent { IsPlayer = ctx.Opponent.IsPlayer, Status = StatusCondition.Paralysis, DaldedorName = ctx.Opponent.DisplayName });
                    events.Add(new MessageEvent($"{ctx.Opponent.DisplayName} was paralyzed by {ctx.Daldedor.DisplayName}'s Effect Spore!"));
                }
                else if (roll < 20)
                {
                    // The sleep band has no type check; only the Grass check and the
                    // existing-status check above can stop it.
                    ctx.Opponent.Instance.Status = StatusCondition.Sleep;
                    events.Add(new AbilityActivateEvent { IsPlayer = ctx.Daldedor.IsPlayer, DaldedorName = ctx.Daldedor.DisplayName, AbilityName = "Effect Spore" });
                    events.Add(new StatusEvent { IsPlayer = ctx.Opponent.IsPlayer, Status = StatusCondition.Sleep, DaldedorName = ctx.Opponent.DisplayName });
                    events.Add(new MessageEvent($"{ctx.Opponent.DisplayName} was put to sleep by {ctx.Daldedor.DisplayName}'s Effect Spore!"));
                }
                else if (roll < 30)
                {
                    // Poison and Steel opponents escape only this band, rolls 20 to 29.
                    if (BattleUtils.HasType(ctx.Opponent, DaldedorType.Poison) || BattleUtils.HasType(ctx.Opponent, DaldedorType.Steel)) return events;
                    ctx.Opponent.Instance.Status = StatusCondition.Poison;
                    events.Add(new AbilityActivateEvent { IsPlayer = ctx.Daldedor.IsPlayer, DaldedorName = ctx.Daldedor.DisplayName, AbilityName = "Effect Spore" });
                    events.Add(new StatusEvent { IsPlayer = ctx.Opponent.IsPlayer, Status = StatusCondition.Poison, DaldedorName = ctx.Opponent.DisplayName });
                    events.Add(new MessageEvent($"{ctx.Opponent.DisplayName} was poisoned by {ctx.Daldedor.DisplayName}'s Effect Spore!"));
                }
                return events;
            }
        });

        // ---- ROUGH SKIN ----
        AbilityScriptRegistry.Register(AbilityId.RoughSkin, new AbilityScript
        {
            OnDamagingHit = (ctx, damage, move) =>
            {
                var events = new List<BattleEvent>();
                if (!IsContactMove(move)) return events;
                if (ctx.Opponent == null || ctx.Opponent.IsFainted) return events;

                // The recoil is one eighth of the attacker's max HP using integer division, with a
                // floor of 1. For example, MaxHp 100 gives 12, and MaxHp 7 gives 0, which is
                // raised to 1. There is no roll, so every contact hit on a standing attacker
                // triggers it.
                int recoil = Math.Max(1, ctx.Opponent.Instance.MaxHp / 8);
                // Damage is applied before the DamageEvent is built, so NewHp reads the HP after
                // the recoil.
                ctx.Opponent.TakeDamage(recoil);
                events.Add(new AbilityActivateEvent { IsPlayer = ctx.Daldedor.IsPlayer, DaldedorName = ctx.Daldedor.DisplayName, AbilityName = "Rough Skin" });
                events.Add(new DamageEvent { IsPlayer = ctx.Opponent.IsPlayer, NewHp = ctx.Opponent.Instance.CurrentHp, MaxHp = ctx.Opponent.Instance.MaxHp });
                events.Add(new MessageEvent($"{ctx.Opponent.DisplayName} was hurt by {ctx.Daldedor.DisplayName}'s Rough Skin!"));
                return events;
            }
        });

        // ---- IRON BARBS ----
        AbilityScriptRegistry.Register(AbilityId.IronBarbs, new AbilityScript
        {
            OnDamagingHit = (ctx, damage, move) =>
            {
                var events = new List<BattleEvent>();
                if (!IsContactMove(move)) return events;
                if (ctx.Opponent == null || ctx.Opponent.IsFainted) return events;

                // Same logic and numbers as Rough Skin; only the ability name in the events
                // differs.
                int recoil = Math.Max(1, ctx.Opponent.Instance.MaxHp / 8);
                ctx.Opponent.TakeDamage(recoil);
                events.Add(new AbilityActivateEvent { IsPlayer = ctx.Daldedor.IsPlayer, DaldedorName = ctx.Daldedor.DisplayName, AbilityName = "Iron Barbs" });
                events.Add(new DamageEvent { IsPlayer = ctx.Opponent.IsPlayer, NewHp = ctx.Opponent.Instance.CurrentHp, MaxHp = ctx.Opponent.Instance.MaxHp });
                events.Add(new MessageEvent($"{ctx.Opponent.DisplayName} was hurt by {ctx.Daldedor.DisplayName}'s Iron Barbs!"));
                return events;
            }
        });

        // ---- CUTE CHARM ----
        AbilityScriptRegistry.Register(AbilityId.CuteCharm, new AbilityScript
        {
            OnDamagingHit = (ctx, damage, move) =>
            {
                var events = new List<BattleEvent>();
                if (!IsContactMove(move)) return events;
                if (ctx.Opponent == null || ctx.Opponent.IsFainted) return events;
                if (ctx.Opponent.IsAttracted) return events; // already attracted

                // The check compares the holder's gender against the attacker's. The holder is the
                // one that was hit, even though the local variable is named attackerGender.
                int attackerGender = ctx.Daldedor.Instance.Gender;
                int defenderGender = ctx.Opponent.Instance.Gender;
                if (attackerGender == 2 || defenderGender == 2) return events; // genderless
                if (attackerGender == defenderGender) return events; // same gender

                // On success only the IsAttracted flag is set and no StatusEvent is added, because
                // attraction is not a StatusCondition and can exist alongside one.
                if (ctx.Rng.Next(100) < 30)
                {
                    ctx.Opponent.IsAttracted = true;
                    events.Add(new AbilityActivateEvent { IsPlayer = ctx.Daldedor.IsPlayer, DaldedorName = ctx.Daldedor.DisplayName, AbilityName = "Cute Charm" });
                    events.Add(new MessageEvent($"{ctx.Opponent.DisplayName} fell in love with {ctx.Daldedor.DisplayName}!"));
                }
                return events;
            }
        });

        // ---- AFTERMATH ----
        AbilityScriptRegistry.Register(AbilityId.Aftermath, new AbilityScript
        {
            OnDamagingHit = (ctx, damage, move) =>
            {
                var events = new List<BattleEvent>();
                if (!IsContactMove(move)) return events;
                if (ctx.Opponent == null || ctx.Opponent.IsFainted) return events;
                // This can only ever fire if the hook runs after the hit's damage has been applied
                // to the holder. It deals damage only when the hit made the holder faint.
                if (!ctx.Daldedor.IsFainted) return events; // only triggers on faint

                // The recoil is a quarter of the attacker's max HP with a floor of 1. For example,
                // MaxHp 100 gives 25, and MaxHp 3 gives 0, which is raised to 1.
                int recoil = Math.Max(1, ctx.Opponent.Instance.MaxHp / 4);
                ctx.Opponent.TakeDamage(recoil);
                events.Add(new AbilityActivateEvent { IsPlayer = ctx.Daldedor.IsPlayer, DaldedorName = ctx.Daldedor.DisplayName, AbilityName = "Aftermath" });
                events.Add(new DamageEvent { IsPlayer = ctx.Opponent.IsPlayer, NewHp = ctx.Opponent.Instance.CurrentHp, MaxHp = ctx.Opponent.Instance.MaxHp });
                events.Add(new MessageEvent($"{ctx.Opponent.DisplayName} was hurt by {ctx.Daldedor.DisplayName}'s Aftermath!"));
                return events;
            }
        });

        // ---- COLOR CHANGE ----
        AbilityScriptRegistry.Register(AbilityId.ColorChange, new AbilityScript
        {
            OnDamagingHit = (ctx, damage, move) =>
            {
                var events = new List<BattleEvent>();
                // There is no contact check, so any damaging move with data can change the
                // holder's type. A fainted holder is skipped.
                if (ctx.Daldedor.IsFainted) return events;
                if (move == null) return events;

                // The new type comes from the move that hit the holder, not from the attacker's
                // types.
                DaldedorType newType = move.Type;
                // Don't change if already that type (single type only)
                if (ctx.Daldedor.Instance.Types != null && ctx.Daldedor.Instance.Types.Length > 0
                    && ctx.Daldedor.Instance.Types[0] == newType
                    && ctx.Daldedor.Instance.Types.Length == 1) return events;

                // The whole type array is replaced by a new one-element array, so a second type is
                // dropped. For example, a holder typed Water and Flying that is hit by an Electric
                // move becomes Electric only. A holder typed Electric and Flying also changes,
                // because the skip above applies only to a single-type holder. A null or empty
                // Types array is also replaced.
                ctx.Daldedor.Instance.Types = new[] { newType };
                events.Add(new AbilityActivateEvent { IsPlayer = ctx.Daldedor.IsPlayer, DaldedorName = ctx.Daldedor.DisplayName, AbilityName = "Color Change" });
                // The interpolation prints newType through its enum name.
                events.Add(new MessageEvent($"{ctx.Daldedor.DisplayName}'s type changed to {newType}!"));
                return events;
            }
        });
    }
}
