/*
 * Registers battle scripts for the self-protecting moves. Protect, Detect, Wide Guard and Quick
 * Guard each get a fresh script from CreateProtectScript, which sets IsProtected. Endure sets
 * EndureActive instead. All five read and raise the same ProtectCount on the user, so chaining any
 * of them lowers the odds for the next one.
 */
using System.Collections.Generic;
using TorvaNo.Data;

namespace TorvaNo.Battle;

/// <summary>
/// Move scripts for Protect, Detect, Endure, Wide Guard, Quick Guard.
/// </summary>
public static class MoveScripts_Protection
{
    public static void Register()
    {
        MoveScriptRegistry.Register(MoveId.Protect, CreateProtectScript());
        MoveScriptRegistry.Register(MoveId.Detect, CreateProtectScript());

        MoveScriptRegistry.Register(MoveId.Endure, new MoveScript
        {
            OnTry = ctx =>
            {
                // A count of 0 always succeeds. After that the odds halve with each repeat: a
                // count of 2 gives divisor 4, so the move succeeds only when Rng.Next(4) returns
                // 0. A failure clears the chain count.
                if (ctx.User.ProtectCount > 0)
                {
                    int divisor = 1 << ctx.User.ProtectCount;
                    if (ctx.Rng.Next(divisor) != 0)
                    {
                        ctx.User.ProtectCount = 0;
                        return false;
                    }
                }
                return true;
            },
            OnHit = ctx =>
            {
                var events = new List<BattleEvent>();
                ctx.User.EndureActive = true;
                ctx.User.ProtectCount++;
                events.Add(new MessageEvent(ctx.User.DisplayName + " braced itself!"));
                return events;
            },
        });

        MoveScriptRegistry.Register(MoveId.WideGuard, CreateProtectScript());
        MoveScriptRegistry.Register(MoveId.QuickGuard, CreateProtectScript());
    }

    private static MoveScript CreateProtectScript()
    {
        return new MoveScript
        {
            OnTry = ctx =>
            {
                if (ctx.User.ProtectCount > 0)
                {
                    int divisor = 1 << ctx.User.ProtectCount;
                    if (ctx.Rng.Next(divisor) != 0)
                    {
                        ctx.User.ProtectCount = 0;
                        return false;
                    }
                }
                return true;
            },
            OnHit = ctx =>
            {
                var events = new List<BattleEvent>();
                ctx.User.IsProtected = true;
                // The count goes up only after OnTry has let the move through, and that raises the
                // divisor for the next consecutive use of any of these moves.
                ctx.User.ProtectCount++;
                events.Add(new MessageEvent(ctx.User.DisplayName + " protected itself!"));
                return events;
            },
        };
    }
}
