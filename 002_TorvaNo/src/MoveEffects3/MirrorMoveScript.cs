/*
 * Repeats the last move used against the attacker: it announces that move as its own and then runs
 * it through the battle processor.
 */
using TorvaNo.Battle;
using TorvaNo.Data;

namespace MoveEffects3;

public class MirrorMoveScript : MoveScript
{
    public override void OnHit(MoveContext ctx)
    {
        var attacker = ctx.Attacker;

        // MoveId.None means nothing has hit this user, so there is nothing to repeat.
        if (attacker.LastMoveHitBy == MoveId.None)
        {
            ctx.Events.Add(new MessageEvent
            {
                IsPlayer = attacker.SideIndex == 0,
                SlotIndex = attacker.SlotIndex,
                Message = "But it failed!"
            });
            ctx.Failed = true;
            return;
        }

        MoveData moveData = DataManager.Instance?.GetMove((int)attacker.LastMoveHitBy);
        // Falls back to the enum name when the move data cannot be loaded, so the message still
        // names the move.
        string moveName = moveData?.Name ?? attacker.LastMoveHitBy.ToString();

        ctx.Events.Add(new MessageEvent
        {
            IsPlayer = attacker.SideIndex == 0,
            SlotIndex = attacker.SlotIndex,
            Message = attacker.DisplayName + " used " + moveName + "!"
        });

        // Execute the mirrored move
        if (ctx.Processor != null)
        {
            // Runs the move with the original targets and passes -1 as the second argument. Its
            // events are appended after the announcement.
            var mirrorEvents = ctx.Processor.ExecuteMove(ctx.Attacker, -1, ctx.Targets, attacker.LastMoveHitBy);
            ctx.Events.AddRange(mirrorEvents);
        }
    }
}
