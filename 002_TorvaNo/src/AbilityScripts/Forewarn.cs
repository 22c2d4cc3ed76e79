/*
 * Looks at the moves of every non-fainted opposing active Daldedor on entry and announces one of
 * the strongest. GetMovePower gives each move a score. Start keeps the moves tied at the highest
 * score and picks one at random.
 */
using System.Collections.Generic;
using TorvaNo.Data;
using TorvaNo.Battle;

namespace AbilityScripts {
public class Forewarn : AbilityScript {
    public override void OnStart(AbilityContext context) {
        BattleDaldedor daldedor = context.Daldedor;
        BattleSide opposingSide = context.State.GetOpposingSide(daldedor.SideIndex);
        List<(string, BattleDaldedor)> candidates = new List<(string, BattleDaldedor)>();
        // Every score from GetMovePower is at least 1, so starting at -1 lets the first named move
        // always win.
        int bestPower = -1;
        foreach (BattleDaldedor opp in opposingSide.ActiveSlots) {
            if (opp == null || opp.IsFainted) {
                continue;
            }
            foreach (MoveSlot move in opp.Instance.Moves) {
                if (move == null) {
                    continue;
                }
                string moveName = move.MoveName;
                if (!string.IsNullOrEmpty(moveName)) {
                    int power = GetMovePower(move);
                    // A higher score clears earlier ties, so the list only ever holds moves with
                    // the top score.
                    if (power > bestPower) {
                        bestPower = power;
                        candidates.Clear();
                        candidates.Add((moveName, opp));
                    } else if (power == bestPower) {
                        candidates.Add((moveName, opp));
                    }
                }
            }
        }
        if (candidates.Count == 0) {
            return;
        }
        // The index is drawn between 0 and Count-1 and chooses which tied move is named.
        int index = BattleUtils.RandomInt(0, candidates.Count - 1);
        string text = candidates[index].Item1;
        context.Events.Add(new AbilityActivateEvent{IsPlayer=(daldedor.SideIndex == 0),SlotIndex=daldedor.SlotIndex,DaldedorName=daldedor.DisplayName,AbilityName="Frisk"});
        context.Events.Add(new MessageEvent{IsPlayer=(daldedor.SideIndex == 0),SlotIndex=daldedor.SlotIndex,Message=daldedor.DisplayName + " frisked the opponent and found one " + text + "!"});
    }
    /// <summary>
    /// The special cases need DataManager. When DataManager or the move lookup is null, only the
    /// slot fields are used. Status moves score 1. Damaging moves with no positive power score 80,
    /// so they beat a 75-power move.
    /// </summary>
    private static int GetMovePower(MoveSlot slot) {
        MoveData moveByName = DataManager.Instance?.GetMove(slot.MoveName);
        if (moveByName != null) {
            MoveId moveEnum = moveByName.MoveEnum;
            if (moveEnum == MoveId.Fissure || moveEnum == MoveId.Guillotine || moveEnum == MoveId.HornDrill || moveEnum == MoveId.SheerCold) {
                return 150;
            }
            if (moveEnum == MoveId.Counter || moveEnum == MoveId.MirrorCoat || moveEnum == MoveId.MetalBurst) {
                return 120;
            }
        }
        if (slot.Category == MoveCategory.Status) {
            return 1;
        }
        if (slot.Power <= 0) {
            return 80;
        }
        return slot.Power;
    }
}
}
