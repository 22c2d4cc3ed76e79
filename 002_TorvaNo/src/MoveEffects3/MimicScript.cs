/*
 * Replaces the user's Mimic slot with the last move the defender used, taking the move's data from
 * DataManager. The move fails if the user is transformed, the defender's last move is missing or
 * uncopiable, the user already knows that move, or the move data cannot be loaded. Only the
 * missing or uncopiable case queues a "But it failed!" message; the other failures set ctx.Failed
 * and return without one.
 */
using System;
using TorvaNo.Battle;
using TorvaNo.Data;

namespace MoveEffects3;

public class MimicScript : MoveScript
{
    public override void OnHit(MoveContext ctx)
    {
        var attacker = ctx.Attacker;
        var defender = ctx.Defender;

        // Transform check
        if (attacker.IsTransformed)
        {
            ctx.Failed = true;
            return;
        }

        // Check last move used
        MoveId lastMove = defender.LastMoveUsed;
        // MoveId.None means the defender has not used a move yet.
        if (lastMove == MoveId.None || IsUncopiableMove(lastMove))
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

        // Check if already knows the copied move
        foreach (var slot in attacker.Instance.Moves)
        {
            if (slot != null && slot.MoveEnum == lastMove)
            {
                ctx.Failed = true;
                return;
            }
        }

        // The null-conditional yields null when no DataManager instance exists, so that case fails
        // the same way as a missing entry.
        MoveData copiedMove = DataManager.Instance?.GetMove((int)lastMove);
        if (copiedMove == null)
        {
            ctx.Failed = true;
            return;
        }

        // Replace Mimic in user's moveset
        for (int i = 0; i < attacker.Instance.Moves.Length; i++)
        {
            var slot = attacker.Instance.Moves[i];
            if (slot != null && slot.MoveEnum == MoveId.Mimic)
            {
                slot.MoveName = copiedMove.Name;
                slot.MoveId = copiedMove.Id;
                slot.Power = copiedMove.Power;
                slot.Type = copiedMove.Type;
                slot.Category = copiedMove.Category;
                slot.Accuracy = copiedMove.Accuracy;
                slot.CurrentPp = copiedMove.Pp;
                slot.MaxPp = copiedMove.Pp;
                break;
            }
        }

        ctx.Events.Add(new MessageEvent
        {
            IsPlayer = attacker.SideIndex == 0,
            SlotIndex = attacker.SlotIndex,
            Message = attacker.DisplayName + " learned " + copiedMove.Name + "!"
        });
    }

    /// <summary>
    /// Returns true for the six moves listed in the switch; every other move can be copied.
    /// </summary>
    private static bool IsUncopiableMove(MoveId move)
    {
        switch (move)
        {
            case MoveId.Mimic:
            case MoveId.Metronome:
            case MoveId.Transform:
            case MoveId.Struggle:
            case MoveId.Sketch:
            case MoveId.Chatter:
                return true;
            default:
                return false;
        }
    }
}
