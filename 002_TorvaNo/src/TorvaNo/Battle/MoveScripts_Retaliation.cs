/*
 * Registers scripts for moves that answer damage taken or tie the user's fate to the foe. Counter,
 * Mirror Coat and Metal Burst read LastDamageTaken and LastDamagePhysical off the user: OnTry
 * gates the move on them, and FixedDamage returns a multiple of that damage. Destiny Bond, Grudge
 * and Perish Song set a flag, a volatile or turn counters for other code to act on. Pain Split
 * rewrites both battlers' HP. Bide spreads over three uses through IsBiding, BideTurns and
 * BideDamage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorvaNo.Data;

namespace TorvaNo.Battle;

/// <summary>
/// Move scripts for retaliation moves: Counter, Mirror Coat, Metal Burst, Destiny Bond, etc.
/// </summary>
public static class MoveScripts_Retaliation
{
    public static void Register()
    {
        // Counter: reflects physical damage taken at 2x
        MoveScriptRegistry.Register(MoveId.Counter, new MoveScript
        {
            OnTry = ctx => ctx.User.LastDamageTaken > 0 && ctx.User.LastDamagePhysical ? true : false,
            FixedDamage = ctx =>
            {
                // Repeats the OnTry condition and returns -1 when it does not hold. Otherwise 40
                // physical damage taken gives 80.
                return ctx.User.LastDamageTaken > 0 && ctx.User.LastDamagePhysical ? ctx.User.LastDamageTaken * 2 : -1;
            },
        });

        // Mirror Coat: reflects special damage taken at 2x
        MoveScriptRegistry.Register(MoveId.MirrorCoat, new MoveScript
        {
            OnTry = ctx => ctx.User.LastDamageTaken > 0 && !ctx.User.LastDamagePhysical ? true : false,
            FixedDamage = ctx =>
            {
                return ctx.User.LastDamageTaken > 0 && !ctx.User.LastDamagePhysical ? ctx.User.LastDamageTaken * 2 : -1;
            },
        });

        // Metal Burst: reflects any damage at 1.5x
        MoveScriptRegistry.Register(MoveId.MetalBurst, new MoveScript
        {
            OnTry = ctx => ctx.User.LastDamageTaken > 0 ? true : false,
            FixedDamage = ctx =>
            {
                // The cast truncates the float product, so 15 damage taken gives 22.5, returned as
                // 22.
                return ctx.User.LastDamageTaken > 0 ? (int)(ctx.User.LastDamageTaken * 1.5f) : -1;
            },
        });

        // Destiny Bond: marks the user as taking the foe down with it
        MoveScriptRegistry.Register(MoveId.DestinyBond, new MoveScript
        {
            OnHit = ctx =>
            {
                var events = new List<BattleEvent>();
                ctx.User.DestinyBondActive = true;
                events.Add(new MessageEvent(ctx.User.DisplayName + " is trying to take the foe down with it!"));
                return events;
            },
        });

        // Perish Song: both Daldedor faint in 3 turns
        MoveScriptRegistry.Register(MoveId.PerishSong, new MoveScript
        {
            OnHit = ctx =>
            {
                var events = new List<BattleEvent>();
                bool applied = false;

                // Each side is started only if its counter is negative, so a battler already
                // counting down keeps its current count. The move fails only when both battlers
                // are already counting.
                if (ctx.User.PerishSongTurns < 0)
                {
                    ctx.User.PerishSongTurns = 3;
                    // The count is also stored in the state's PerishSongCounters, keyed by the
                    // Daldedor instance, alongside the field on the battler.
                    ctx.State.PerishSongCounters[ctx.User.Instance] = 3;
                    applied = true;
                }
                if (ctx.Target.PerishSongTurns < 0)
                {
                    ctx.Target.PerishSongTurns = 3;
                    ctx.State.PerishSongCounters[ctx.Target.Instance] = 3;
                    applied = true;
                }
                if (applied)
                    events.Add(new MessageEvent("Both Daldedor will faint in three turns!"));
                else
                    events.Add(new MessageEvent("But it failed!"));
                return events;
            },
        });

        // Grudge: adds the "grudge" volatile to the user
        MoveScriptRegistry.Register(MoveId.Grudge, new MoveScript
        {
            OnHit = ctx =>
            {
                var events = new List<BattleEvent>();
                ctx.User.AddVolatile("grudge");
                events.Add(new MessageEvent(ctx.User.DisplayName + " wants its opponent to bear a grudge!"));
                return events;
            },
        });

        // Pain Split: shares damage between user and target
        MoveScriptRegistry.Register(MoveId.PainSplit, new MoveScript
        {
            OnHit = ctx =>
            {
                var events = new List<BattleEvent>();
                // Integer division drops an odd point: 31 and 70 HP total 101, so both become 50.
                // Each result is capped at that battler's own MaxHp, and a HealEvent is sent for
                // both even when one side loses HP.
                int total = ctx.User.Instance.CurrentHp + ctx.Target.Instance.CurrentHp;
                int half = total / 2;

                ctx.User.Instance.CurrentHp = Math.Min(half, ctx.User.Instance.MaxHp);
                events.Add(new HealEvent
                {
                    IsPlayer = ctx.User.IsPlayer,
                    NewHp = ctx.User.Instance.CurrentHp,
                    MaxHp = ctx.User.Instance.MaxHp,
                });

                ctx.Target.Instance.CurrentHp = Math.Min(half, ctx.Target.Instance.MaxHp);
                events.Add(new HealEvent
                {
                    IsPlayer = ctx.Target.IsPlayer,
                    NewHp = ctx.Target.Instance.CurrentHp,
                    MaxHp = ctx.Target.Instance.MaxHp,
                });

                events.Add(new MessageEvent("The battlers shared their pain!"));
                return events;
            },
        });

        // Bide: takes 2 turns to store energy, then unleashes 2x
        MoveScriptRegistry.Register(MoveId.Bide, new MoveScript
        {
            OnTryMove = (ctx, events) =>
            {
                // The first use starts storing energy, and two more uses follow. The second use
                // only lowers BideTurns to 1, and the third reaches 0 and releases. Charging uses
                // return null, and the release returns true.
                if (!ctx.User.IsBiding)
                {
                    ctx.User.IsBiding = true;
                    ctx.User.BideTurns = 2;
                    ctx.User.BideDamage = 0;
                    events.Add(new MessageEvent(ctx.User.DisplayName + " is storing energy!"));
                    return null;
                }

                ctx.User.BideTurns--;
                if (ctx.User.BideTurns > 0)
                {
                    events.Add(new MessageEvent(ctx.User.DisplayName + " is storing energy!"));
                    return null;
                }

                // Release
                events.Add(new MessageEvent(ctx.User.DisplayName + " unleashed energy!"));
                ctx.User.IsBiding = false;
                return true;
            },
            FixedDamage = ctx =>
            {
                // Doubles whatever BideDamage holds and then clears it, so 35 stored gives 70.
                // With nothing stored the move still deals 1.
                int damage = ctx.User.BideDamage * 2;
                ctx.User.BideDamage = 0;
                return Math.Max(1, damage);
            },
        });
    }
}
