using TorvaNo.Battle;
using TorvaNo.Data;
using MoveEffects4;

namespace MoveEffects3;

public class MinimizeScript : MoveScript
{
    public override void OnHit(MoveContext ctx)
    {
        // Raise evasion by 2 stages
        StatStageMove.ApplyStatStageChange(ctx, ctx.Attacker, StatType.Evasion, 2);

        // Set minimized flag
        ctx.Attacker.Minimized = true;
    }
}
