/*
 * Registers scripts that mark battlers for later checks: lock-on, identification, trapping,
 * rooting and binding. Each script writes a flag or counter on the user or the target and returns
 * a message event. Several moves share one factory, and every factory call builds a new
 * MoveScript, so moves that behave alike get separate instances with the same logic.
 */
using TorvaNo.Data;

namespace TorvaNo.Battle;

public static class MoveScripts_Targeting
{
    public static void Register()
    {
        // ── Lock-On / Mind Reader ─────────────────────────────────
        MoveScriptRegistry.Register(MoveId.LockOn, CreateLockOn());
        MoveScriptRegistry.Register(MoveId.MindReader, CreateLockOn());

        // ── Foresight / Odor Sleuth ───────────────────────────────
        MoveScriptRegistry.Register(MoveId.Foresight, CreateForesight());
        MoveScriptRegistry.Register(MoveId.OdorSleuth, CreateForesight());

        // ── Miracle Eye ───────────────────────────────────────────
        MoveScriptRegistry.Register(MoveId.MiracleEye, new MoveScript
        {
            OnHit = ctx =>
            {
                var events = new List<BattleEvent>();
                // Miracle Eye sets MiracleEyed, a separate flag from Foresighted, although both
                // show the same message.
                ctx.Target.MiracleEyed = true;
                events.Add(new MessageEvent($"{ctx.User.DisplayName} identified {ctx.Target.DisplayName}!"));
                return events;
            }
        });

        // ── Trap moves ────────────────────────────────────────────
        MoveScriptRegistry.Register(MoveId.MeanLook, CreateTrap());
        MoveScriptRegistry.Register(MoveId.Block, CreateTrap());
        MoveScriptRegistry.Register(MoveId.SpiderWeb, CreateTrap());

        // ── Ingrain ──────────────────────────────────────────────
        MoveScriptRegistry.Register(MoveId.Ingrain, new MoveScript
        {
            OnHit = ctx =>
            {
                var events = new List<BattleEvent>();
                // Ingrain has no OnTry; the repeat check happens inside OnHit and reports failure
                // itself.
                if (ctx.User.HasIngrain)
                {
                    events.Add(new MessageEvent("But it failed!"));
                    return events;
                }

                ctx.User.HasIngrain = true;
                events.Add(new MessageEvent($"{ctx.User.DisplayName} planted its roots!"));
                return events;
            }
        });

        // ── Bind / Wrap / BindingMoves ────────────────────────────
        MoveScriptRegistry.Register(MoveId.Bind, CreateBindMove("Bind"));
        MoveScriptRegistry.Register(MoveId.Wrap, CreateBindMove("Wrap"));
        MoveScriptRegistry.Register(MoveId.FireSpin, CreateBindMove("Fire Spin"));
        MoveScriptRegistry.Register(MoveId.Whirlpool, CreateBindMove("Whirlpool"));
        MoveScriptRegistry.Register(MoveId.SandTomb, CreateBindMove("Sand Tomb"));
        MoveScriptRegistry.Register(MoveId.Clamp, CreateBindMove("Clamp"));
        MoveScriptRegistry.Register(MoveId.MagmaStorm, CreateBindMove("Magma Storm"));
    }

    /// <summary>
    /// The flag is set on the user, and LockOnTarget stores the target battler that was aimed at.
    /// </summary>
    private static MoveScript CreateLockOn()
    {
        return new MoveScript
        {
            OnHit = ctx =>
            {
                var events = new List<BattleEvent>();
                ctx.User.LockedOn = true;
                ctx.User.LockOnTarget = ctx.Target;
                events.Add(new MessageEvent($"{ctx.User.DisplayName} took aim at {ctx.Target.DisplayName}!"));
                return events;
            }
        };
    }

    /// <summary>
    /// Shared by Foresight and Odor Sleuth; it only sets the target's Foresighted flag.
    /// </summary>
    private static MoveScript CreateForesight()
    {
        return new MoveScript
        {
            OnHit = ctx =>
            {
                var events = new List<BattleEvent>();
                ctx.Target.Foresighted = true;
                events.Add(new MessageEvent($"{ctx.User.DisplayName} identified {ctx.Target.DisplayName}!"));
                return events;
            }
        };
    }

    private static MoveScript CreateTrap()
    {
        return new MoveScript
        {
            OnHit = ctx =>
            {
                var events = new List<BattleEvent>();
                // A target that is already trapped makes the move fail with a message; otherwise
                // IsTrapped is set with no turn count.
                if (ctx.Target.IsTrapped)
                {
                    events.Add(new MessageEvent("But it failed!"));
                    return events;
                }

                ctx.Target.IsTrapped = true;
                events.Add(new MessageEvent($"{ctx.Target.DisplayName} can no longer escape!"));
                return events;
            }
        };
    }

    /// <summary>
    /// moveName is captured per call, so each registered bind move stores and prints its own name.
    /// </summary>
    private static MoveScript CreateBindMove(string moveName)
    {
        return new MoveScript
        {
            OnHit = ctx =>
            {
                // A target whose BindTurns is above 0 gets an empty event list, so the new bind
                // adds no message and no new duration.
                var events = new List<BattleEvent>();
                var target = ctx.Target;

                // Fails if target is already bound
                if (target.BindTurns > 0)
                    return events; // Silently fails

                // Grip Claw extends to 7 turns
                int turns = ctx.User.HeldItem == ItemId.GripClaw ? 7 : ctx.Rng.Next(4, 6);
                // Grip Claw on the user fixes the duration at 7. Otherwise Rng.Next(4, 6) gives 4
                // or 5, assuming an exclusive upper bound.
                target.BindTurns = turns;
                target.BindMove = moveName;

                events.Add(new MessageEvent($"{target.DisplayName} was squeezed by {moveName}!"));
                return events;
            }
        };
    }
}
