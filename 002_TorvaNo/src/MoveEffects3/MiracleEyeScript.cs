/*
 * Marks the defender as identified and clears any evasion boost it has, then announces it.
 */
using TorvaNo.Battle;
using TorvaNo.Data;

namespace MoveEffects3;

public class MiracleEyeScript : MoveScript
{
    public override void OnHit(MoveContext ctx)
    {
        var defender = ctx.Defender;

        // Mark as identified
        defender.MiracleEye = true;

        // Supersede evasion boosts
        if (defender.EvasionStage > 0)
        {
            defender.EvasionStage = 0;
        }

        ctx.Events.Add(new MessageEvent
        {
            IsPlayer = ctx.Attacker.SideIndex == 0,
            SlotIndex = ctx.Attacker.SlotIndex,
            Message = ctx.Attacker.DisplayName + " identified " + defender.DisplayName + "!"
        });
    }
}
