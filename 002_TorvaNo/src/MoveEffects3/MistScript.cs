/*
 * Gives the attacker's whole side five turns of mist, stored on the BattleSide rather than on the
 * battler.
 */
using TorvaNo.Battle;
using TorvaNo.Data;

namespace MoveEffects3;

public class MistScript : MoveScript
{
    public override void OnHit(MoveContext ctx)
    {
        BattleSide side = ctx.State.Sides[ctx.Attacker.SideIndex];

        // A second use while mist is active only queues a failure message. ctx.Failed is not set
        // and the turn count is not refreshed.
        if (side.MistTurns > 0)
        {
            ctx.Events.Add(new MessageEvent
            {
                IsPlayer = ctx.Attacker.SideIndex == 0,
                Message = "But it failed!"
            });
            return;
        }

        side.MistTurns = 5;

        ctx.Events.Add(new MessageEvent
        {
            IsPlayer = ctx.Attacker.SideIndex == 0,
            Message = "Your team became shrouded in mist!"
        });
    }
}
