/*
 * Defines the status-move behaviour for Disable, Encore, Taunt, Torment, Attract, Yawn, Nightmare,
 * Thunder Wave, Leech Seed and Substitute, and registers each under its MoveId in
 * MoveScriptRegistry. Most entries pair an OnTry predicate, which returns false to reject the
 * move, with an OnHit delegate that writes a flag or counter on the target battler (or on the
 * user, for Substitute) and returns the BattleEvent list to be shown. Thunder Wave registers only
 * an OnTryImmunity check, and Taunt only an OnHit. All the scripts share state through the ctx
 * battlers rather than through fields of their own.
 */
using TorvaNo.Data;

namespace TorvaNo.Battle;

public static class MoveScripts_Status
{
    public static void Register()
    {
        // ── Disable ───────────────────────────────────────────────
        MoveScriptRegistry.Register(MoveId.Disable, new MoveScript
        {
            OnTry = ctx =>
            {
                // Disable needs a recorded last move to lock, and it will not stack on a disable
                // that is still counting down.
                if (string.IsNullOrEmpty(ctx.Target.LastMoveUsed)) return false;
                if (ctx.Target.DisableTurns > 0) return false;
                return true;
            },
            OnHit = ctx =>
            {
                var events = new List<BattleEvent>();
                // The disabled move is the target's move name at hit time, kept as the string from
                // LastMoveUsed.
                ctx.Target.DisabledMove = ctx.Target.LastMoveUsed;
                // If Rng has System.Random's exclusive upper bound, this gives 4 to 7 turns.
                ctx.Target.DisableTurns = ctx.Rng.Next(4, 8);
                events.Add(new MessageEvent($"{ctx.Target.DisplayName}'s {ctx.Target.LastMoveUsed} was disabled!"));
                return events;
            }
        });

        // ── Encore ────────────────────────────────────────────────
        MoveScriptRegistry.Register(MoveId.Encore, new MoveScript
        {
            OnTry = ctx =>
            {
                // The gates match Disable's: the target must have used a move, and no encore may
                // still be running.
                if (string.IsNullOrEmpty(ctx.Target.LastMoveUsed)) return false;
                if (ctx.Target.EncoreTurns > 0) return false;
                return true;
            },
            OnHit = ctx =>
            {
                var events = new List<BattleEvent>();
                ctx.Target.EncoreMove = ctx.Target.LastMoveUsed;
                // Unlike Disable, the encore length is fixed at 3 turns, not rolled.
                ctx.Target.EncoreTurns = 3;
                events.Add(new MessageEvent($"{ctx.Target.DisplayName} received an encore!"));
                return events;
            }
        });

        // ── Taunt ─────────────────────────────────────────────────
        MoveScriptRegistry.Register(MoveId.Taunt, new MoveScript
        {
            OnHit = ctx =>
            {
                var events = new List<BattleEvent>();
                // Taunt has no OnTry, so using it on a target that is already taunted passes and
                // resets the counter to 3.
                ctx.Target.TauntTurns = 3;
                events.Add(new MessageEvent($"{ctx.Target.DisplayName} fell for the taunt!"));
                return events;
            }
        });

        // ── Torment ───────────────────────────────────────────────
        MoveScriptRegistry.Register(MoveId.Torment, new MoveScript
        {
            OnTry = ctx => ctx.Target.TormentActive ? false : true,
            OnHit = ctx =>
            {
                var events = new List<BattleEvent>();
                ctx.Target.TormentActive = true;
                events.Add(new MessageEvent($"{ctx.Target.DisplayName} was subjected to torment!"));
                return events;
            }
        });

        // ── Attract ───────────────────────────────────────────────
        MoveScriptRegistry.Register(MoveId.Attract, new MoveScript
        {
            OnTry = ctx =>
            {
                // Gender is compared as a raw int. Value 2 blocks the move for either side, and
                // equal values block it too.
                int userGender = ctx.User.Instance.Gender;
                int targetGender = ctx.Target.Instance.Gender;

                // Genderless can't be attracted
                if (userGender == 2 || targetGender == 2) return false;
                // Same gender fails
                if (userGender == targetGender) return false;
                // Already attracted
                if (ctx.Target.IsAttracted) return false;
                return true;
            },
            OnHit = ctx =>
            {
                var events = new List<BattleEvent>();
                ctx.Target.IsAttracted = true;
                events.Add(new MessageEvent($"{ctx.Target.DisplayName} fell in love!"));
                return events;
            }
        });

        // ── Yawn ──────────────────────────────────────────────────
        MoveScriptRegistry.Register(MoveId.Yawn, new MoveScript
        {
            OnTry = ctx =>
            {
                // Yawn only lands on a target with no status condition and no yawn already
                // counting down.
                if (ctx.Target.Instance.Status != StatusCondition.None) return false;
                if (ctx.Target.YawnTurns > 0) return false;
                return true;
            },
            OnHit = ctx =>
            {
                var events = new List<BattleEvent>();
                // Only the countdown is set here, to 2; nothing in this script changes Status.
                ctx.Target.YawnTurns = 2;
                events.Add(new MessageEvent($"{ctx.Target.DisplayName} grew drowsy!"));
                return events;
            }
        });

        // ── Nightmare ─────────────────────────────────────────────
        MoveScriptRegistry.Register(MoveId.Nightmare, new MoveScript
        {
            OnTry = ctx =>
            {
                // Nightmare requires the target to be asleep right now and not already suffering a
                // nightmare.
                if (ctx.Target.Instance.Status != StatusCondition.Sleep) return false;
                if (ctx.Target.HasNightmare) return false;
                return true;
            },
            OnHit = ctx =>
            {
                var events = new List<BattleEvent>();
                ctx.Target.HasNightmare = true;
                events.Add(new MessageEvent($"{ctx.Target.DisplayName} began having a nightmare!"));
                return events;
            }
        });

        // ── Thunder Wave ──────────────────────────────────────────
        MoveScriptRegistry.Register(MoveId.ThunderWave, new MoveScript
        {
            OnTryImmunity = ctx =>
            {
                // Returns true as soon as any of the target's types is Ground. Otherwise it
                // returns false, and no other hook is registered for this move.
                foreach (var type in ctx.Target.Instance.Types)
                    if (type == DaldedorType.Ground) return true;
                return false;
            }
        });

        // ── Leech Seed ────────────────────────────────────────────
        MoveScriptRegistry.Register(MoveId.LeechSeed, new MoveScript
        {
            OnTry = ctx =>
            {
                // Grass types are immune
                foreach (var type in ctx.Target.Instance.Types)
                    if (type == DaldedorType.Grass) return false;
                // The Grass-type check runs before the seeded check, so a Grass target fails here
                // even when it is not seeded.
                if (ctx.Target.IsSeeded) return false;
                return true;
            },
            OnHit = ctx =>
            {
                var events = new List<BattleEvent>();
                ctx.Target.IsSeeded = true;
                events.Add(new MessageEvent($"{ctx.Target.DisplayName} was seeded!"));
                return events;
            }
        });

        // ── Substitute ────────────────────────────────────────────
        MoveScriptRegistry.Register(MoveId.Substitute, new MoveScript
        {
            OnTry = ctx =>
            {
                // The cost uses integer division: with MaxHp 101 the cost is 25, and the user
                // needs at least 26 current HP, because 25 HP fails the <= check.
                int cost = ctx.User.Instance.MaxHp / 4;
                if (ctx.User.Instance.CurrentHp <= cost) return false;
                if (ctx.User.HasSubstitute) return false;
                return true;
            },
            OnHit = ctx =>
            {
                var events = new List<BattleEvent>();
                // The cost is recomputed from the same MaxHp, so it equals the amount OnTry
                // checked against.
                int cost = ctx.User.Instance.MaxHp / 4;
                // Damage is taken before the DamageEvent is built, so NewHp carries the HP after
                // paying the cost.
                ctx.User.TakeDamage(cost);
                events.Add(new DamageEvent { IsPlayer = ctx.User.IsPlayer, NewHp = ctx.User.Instance.CurrentHp, MaxHp = ctx.User.Instance.MaxHp });
                ctx.User.HasSubstitute = true;
                // The substitute's HP equals the HP the user paid, 25 in the MaxHp 101 example.
                ctx.User.SubstituteHp = cost;
                events.Add(new MessageEvent($"{ctx.User.DisplayName} put in a substitute!"));
                return events;
            }
        });
    }
}
