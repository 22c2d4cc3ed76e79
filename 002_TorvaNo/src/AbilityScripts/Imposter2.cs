/*
 * Turns the holder into a copy of one opposing active Daldedor on entry. It takes the target's
 * types, ability, battle stats, moves, and stat stages, and it resets the holder's move history.
 * It saves the holder's own data first and marks it as transformed. It does nothing if the
 * opposing side has no active slots, or if the chosen target is empty, fainted, already
 * transformed, or behind a substitute.
 */
using System;
using TorvaNo.Data;
using TorvaNo.Battle;

namespace AbilityScripts {
/// <summary>
/// Copies the opposing Daldedor in the same slot position on entry.
/// </summary>
public class Imposter2 : AbilityScript {
    public bool IsEnabled => false;
    public override void OnStart(AbilityContext context) {
        BattleDaldedor daldedor = context.Daldedor;
        BattleSide opposingSide = context.State.GetOpposingSide(daldedor.SideIndex);
        if (opposingSide.ActiveSlots.Length == 0) {
            return;
        }
        // Clamps the slot index to the opposing side's range, so slot 1 facing a side with a
        // single slot targets index 0.
        int targetIndex = Math.Min(daldedor.SlotIndex, opposingSide.ActiveSlots.Length - 1);
        BattleDaldedor target = opposingSide.ActiveSlots[targetIndex];
        if (target == null || target.IsFainted || target.IsTransformed || target.HasSubstitute) {
            return;
        }
        context.Events.Add(new AbilityActivateEvent{IsPlayer=(daldedor.SideIndex == 0),SlotIndex=daldedor.SlotIndex,DaldedorName=daldedor.DisplayName,AbilityName="Imposter"});
        // SavePreTransformData must run before any of the overwrites below, or the holder's own
        // data would be lost.
        daldedor.SavePreTransformData();
        // Cloning keeps the holder from sharing the target's types array.
        daldedor.OverrideTypes = (DaldedorType[])target.Types.Clone();
        daldedor.OverrideAbility = target.Ability;
        daldedor.SetBattleStat(StatType.Attack, target.GetBattleStat(StatType.Attack));
        daldedor.SetBattleStat(StatType.Defense, target.GetBattleStat(StatType.Defense));
        daldedor.SetBattleStat(StatType.SpAttack, target.GetBattleStat(StatType.SpAttack));
        daldedor.SetBattleStat(StatType.SpDefense, target.GetBattleStat(StatType.SpDefense));
        daldedor.SetBattleStat(StatType.Speed, target.GetBattleStat(StatType.Speed));
        // Only moves present on both sides are copied: a holder with four slots facing a target
        // with two changes only its first two. Null slots on either side are skipped, and the
        // holder's MoveSlot objects are written in place.
        int moveCount = Math.Min(daldedor.Instance.Moves.Length, target.Instance.Moves.Length);
        for (int i = 0; i < moveCount; i++) {
            MoveSlot sourceSlot = target.Instance.Moves[i];
            if (sourceSlot != null) {
                MoveSlot ownSlot = daldedor.Instance.Moves[i];
                if (ownSlot != null) {
                    ownSlot.MoveName = sourceSlot.MoveName;
                    ownSlot.MoveId = sourceSlot.MoveId;
                    ownSlot.NumericMoveId = sourceSlot.NumericMoveId;
                    ownSlot.Power = sourceSlot.Power;
                    ownSlot.Type = sourceSlot.Type;
                    ownSlot.Category = sourceSlot.Category;
                    ownSlot.Accuracy = sourceSlot.Accuracy;
                    // Every copied move gets 5 current and 5 maximum PP, whatever the target had.
                    ownSlot.CurrentPp = 5;
                    ownSlot.MaxPp = 5;
                }
            }
        }
        // Copies the stages on their own, apart from the raw battle stats set above.
        daldedor.AtkStage = target.AtkStage;
        daldedor.DefStage = target.DefStage;
        daldedor.SpAStage = target.SpAStage;
        daldedor.SpDStage = target.SpDStage;
        daldedor.SpeStage = target.SpeStage;
        daldedor.AccuracyStage = target.AccuracyStage;
        daldedor.EvasionStage = target.EvasionStage;
        // Clears the move history so nothing from before the transform carries into the copied
        // moveset.
        daldedor.LastMoveUsed = MoveId.None;
        daldedor.LastMoveIndex = -1;
        daldedor.ConsecutiveMoveUses = 0;
        daldedor.IsTransformed = true;
        context.Events.Add(new MessageEvent{IsPlayer=(daldedor.SideIndex == 0),SlotIndex=daldedor.SlotIndex,Message=daldedor.DisplayName + " transformed into " + target.DisplayName + "!"});
    }
}
}
