/*
 * Counters special damage taken this turn with twice that damage. OnTryMove must pass before
 * FixedDamage is used.
 */
using TorvaNo.Battle;
using TorvaNo.Data;

namespace MoveEffects3;

public class MirrorCoatScript : MoveScript
{
    public override bool OnTryMove(MoveContext ctx)
    {
        var attacker = ctx.Attacker;

        // Fails unless the user was hit this turn, took more than 0 damage and has a recorded
        // attacker.
        if (!attacker.WasHitThisTurn || attacker.LastDamageTaken <= 0 || attacker.LastAttacker == null)
        {
            ctx.Events.Add(new MessageEvent
            {
                IsPlayer = attacker.SideIndex == 0,
                SlotIndex = attacker.SlotIndex,
                Message = "But it failed!"
            });
            ctx.Failed = true;
            return false;
        }

        MoveData lastMove = DataManager.Instance?.GetMove((int)attacker.LastMoveHitBy);
        // The move that hit the user must load and be Special. Physical or status moves, or
        // missing data, give the same failure.
        if (lastMove == null || lastMove.Category != MoveCategory.Special)
        {
            ctx.Events.Add(new MessageEvent
            {
                IsPlayer = attacker.SideIndex == 0,
                SlotIndex = attacker.SlotIndex,
                Message = "But it failed!"
            });
            ctx.Failed = true;
            return false;
        }

        return true;
    }

    public override int FixedDamage(MoveContext ctx)
    {
        // Doubles the stored damage, so 45 damage taken returns 90.
        return ctx.Attacker.LastDamageTaken * 2;
    }
}
