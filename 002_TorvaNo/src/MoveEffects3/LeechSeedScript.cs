/*
 * Gives the attacker a lock_on volatile, stores the defender as that volatile's target, then
 * queues a message.
 */
using TorvaNo.Battle;
using TorvaNo.Data;

namespace MoveEffects3;

public class LeechSeedScript : MoveScript
{
    public override void OnHit(MoveContext ctx)
    {
        // Add locked-on volatile to attacker
        ctx.Attacker.AddVolatile("lock_on");

        // Store target reference
        ctx.Attacker.SetVolatileData("lock_on_target", ctx.Defender);

        ctx.Events.Add(new MessageEvent
        {
            IsPlayer = ctx.Attacker.SideIndex == 0,
            SlotIndex = ctx.Attacker.SlotIndex,
            Message = ctx.Attacker.DisplayName + " took aim at " + ctx.Defender.DisplayName + "!"
        });
    }
}
