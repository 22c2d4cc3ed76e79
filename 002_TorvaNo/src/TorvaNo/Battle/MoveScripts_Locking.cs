/*
 * Registers move scripts for moves that lock the user in or grow stronger over consecutive uses.
 * Each script combines up to four hooks: a power callback, an on-hit setup step, an after-move
 * counter update, and a self condition. The hooks share per-user counters such as RampageTurns,
 * RolloutHits, FuryCutterCount and UproarTurns. OnHit starts a lock when its counter is zero,
 * OnAfterMove advances the counter, OnLockMove keeps returning the move while the counter says so,
 * and OnEnd clears the state.
 */
using System.Collections.Generic;
using TorvaNo.Data;

namespace TorvaNo.Battle
{
    public static class MoveScripts_Locking
    {
        /// <summary>
        /// Rampage and rolling moves are built by shared factories, and each registration gets its
        /// own script, with the move id captured in its closures.
        /// </summary>
        public static void Register()
        {
            // === Rampage Moves ===
            MoveScriptRegistry.Register(MoveId.Outrage, CreateRampageScript(MoveId.Outrage));
            MoveScriptRegistry.Register(MoveId.Thrash, CreateRampageScript(MoveId.Thrash));
            MoveScriptRegistry.Register(MoveId.PetalDance, CreateRampageScript(MoveId.PetalDance));

            // === Rollout ===
            MoveScriptRegistry.Register(MoveId.Rollout, CreateRolloutScript(MoveId.Rollout));
            MoveScriptRegistry.Register(MoveId.IceBall, CreateRolloutScript(MoveId.IceBall));

            // === Fury Cutter ===
            MoveScriptRegistry.Register(MoveId.FuryCutter, new MoveScript
            {
                BasePowerCallback = ctx =>
                {
                    int turns = ctx.User.FuryCutterCount; // 0=first use, 1=second, 2=third+
                    return 40 * (1 << System.Math.Min(turns, 2)); // 40, 80, 160
                },
                OnAfterMove = ctx =>
                {
                    var events = new List<BattleEvent>();
                    // Capping the counter at 2 keeps the power at 160 from the third consecutive
                    // use on, matching the ceiling the Min call enforces above.
                    if (ctx.User.FuryCutterCount < 2)
                        ctx.User.FuryCutterCount++;
                    return events;
                },
            });

            // === Uproar ===
            MoveScriptRegistry.Register(MoveId.Uproar, new MoveScript
            {
                OnHit = ctx =>
                {
                    var events = new List<BattleEvent>();
                    // Only a hit landing while UproarTurns is zero starts the uproar and shows the
                    // message; hits during an ongoing uproar leave the count unchanged and add no
                    // event.
                    if (ctx.User.UproarTurns == 0)
                    {
                        ctx.User.UproarTurns = 3;
                        events.Add(new MessageEvent($"{ctx.User.DisplayName} caused an uproar!"));
                    }
                    return events;
                },
                SelfCondition = new MoveCondition
                {
                    Duration = 3,
                    OnLockMove = ctx => ctx.User.UproarTurns > 0 ? MoveId.Uproar : null,
                    OnEnd = (ctx, events) =>
                    {
                        // Once UproarTurns is back to zero, OnLockMove returns null, which
                        // releases the lock.
                        ctx.User.UproarTurns = 0;
                        events.Add(new MessageEvent($"{ctx.User.DisplayName} calmed down."));
                    },
                },
            });

            // === Rage ===
            // Rage itself is simple — just sets RageActive.
            MoveScriptRegistry.Register(MoveId.Rage, new MoveScript
            {
                OnAfterMove = ctx =>
                {
                    var events = new List<BattleEvent>();
                    ctx.User.RageActive = true;
                    return events;
                },
            });
        }

        /// <summary>
        /// Builds one rampage script for the given move. The first hit rolls a lock length and adds
        /// the "lockedmove" volatile, each use counts it down, and the end step applies fatigue
        /// confusion.
        /// </summary>
        private static MoveScript CreateRampageScript(MoveId moveId)
        {
            return new MoveScript
            {
                OnHit = ctx =>
                {
                    var events = new List<BattleEvent>();
                    // Checking for zero means hits during an active rampage do not roll the length
                    // again.
                    if (ctx.User.RampageTurns == 0)
                    {
                        ctx.User.RampageTurns = ctx.Rng.Next(2, 4); // 2-3 turns
                        ctx.User.RampageMove = moveId;
                        ctx.User.AddVolatile("lockedmove", null);
                    }
                    return events;
                },
                OnAfterMove = ctx =>
                {
                    var events = new List<BattleEvent>();
                    // For a rolled length of 3, the count goes 3 to 2, 2 to 1, then 1 to 0, and at
                    // zero OnLockMove returns null.
                    if (ctx.User.RampageTurns > 0)
                        ctx.User.RampageTurns--;
                    return events;
                },
                SelfCondition = new MoveCondition
                {
                    Duration = 3,
                    OnLockMove = ctx => ctx.User.RampageTurns > 0 ? ctx.User.RampageMove : null,
                    OnEnd = (ctx, events) =>
                    {
                        ctx.User.RampageTurns = 0;
                        ctx.User.RampageMove = MoveId.None;
                        ctx.User.RemoveVolatile("lockedmove");
                        // Fatigue confusion is skipped if the user has fainted, or if it is
                        // already confused, in which case its current ConfusionTurns stays as it
                        // is.
                        if (!ctx.User.IsConfused && !ctx.User.IsFainted)
                        {
                            ctx.User.IsConfused = true;
                            ctx.User.ConfusionTurns = ctx.Rng.Next(2, 6);
                            events.Add(new MessageEvent($"{ctx.User.DisplayName} became confused due to fatigue!"));
                        }
                    },
                },
            };
        }

        /// <summary>
        /// Builds a rolling script whose power doubles with each consecutive hit, for up to five
        /// hits, then resets.
        /// </summary>
        private static MoveScript CreateRolloutScript(MoveId moveId)
        {
            return new MoveScript
            {
                BasePowerCallback = ctx =>
                {
                    int hits = ctx.User.RolloutHits;
                    int power = 30 * (1 << System.Math.Min(hits, 4)); // 30, 60, 120, 240, 480
                    // Example: with 2 prior hits the power is 30 * 4 = 120, which becomes 240
                    // after Defense Curl.
                    if (ctx.User.DefenseCurlUsed) power *= 2;
                    return power;
                },
                OnHit = ctx =>
                {
                    var events = new List<BattleEvent>();
                    if (ctx.User.RolloutHits == 0)
                    {
                        // RampageMove is set here as well, though this script's OnLockMove returns
                        // the captured moveId and does not read RampageMove.
                        ctx.User.RampageMove = moveId; // re-use for lock tracking
                        ctx.User.AddVolatile("lockedmove", null);
                    }
                    return events;
                },
                OnAfterMove = ctx =>
                {
                    var events = new List<BattleEvent>();
                    ctx.User.RolloutHits++;
                    // After the fifth hit the counter goes back to 0, so RolloutHits stays within
                    // 0 to 4 between uses. The lock in OnLockMove holds only for counts 1 to 4.
                    if (ctx.User.RolloutHits >= 5)
                    {
                        ctx.User.RolloutHits = 0;
                        ctx.User.RemoveVolatile("lockedmove");
                    }
                    return events;
                },
                SelfCondition = new MoveCondition
                {
                    Duration = 5,
                    OnLockMove = ctx => ctx.User.RolloutHits > 0 && ctx.User.RolloutHits < 5 ? moveId : null,
                    OnEnd = (ctx, events) =>
                    {
                        // Resetting the count makes the next use start again at 30 power.
                        ctx.User.RolloutHits = 0;
                        ctx.User.RemoveVolatile("lockedmove");
                    },
                },
            };
        }
    }
}
