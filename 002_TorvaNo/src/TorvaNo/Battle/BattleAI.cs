namespace TorvaNo.Battle;

using System.Collections.Generic;
using TorvaNo.Data;

/// <summary>
/// Chooses the enemy's action. Wild Daldedor pick a random usable move; trainers pick the usable
/// move with the best expected damage (power x STAB x type effectiveness), ties broken at random.
/// With no usable move the action is Struggle (MoveIndex -1).
/// </summary>
public class BattleAI
{
    private readonly BattleState _state;
    private readonly AbilityProcessor _abilityProcessor;

    public BattleAI(BattleState state, AbilityProcessor abilityProcessor)
    {
        _state = state;
        _abilityProcessor = abilityProcessor;
    }

    public BattleAction ChooseAction(BattleDaldedor self, BattleDaldedor target)
    {
        var usable = new List<int>();
        var moves = self?.Instance?.Moves;
        for (int i = 0; moves != null && i < moves.Length; i++)
        {
            var slot = moves[i];
            if (slot == null || slot.CurrentPp <= 0) continue;
            if (self.DisableTurns > 0 && self.DisableMoveIndex == i) continue;
            usable.Add(i);
        }

        int choice = -1;
        if (usable.Count > 0 && (_state.IsWild || target == null))
        {
            choice = usable[BattleUtils.RandomInt(0, usable.Count - 1)];
        }
        else if (usable.Count > 0)
        {
            var best = new List<int>();
            float bestScore = -1f;
            foreach (int i in usable)
            {
                float score = Score(self, target, moves[i]);
                if (score > bestScore) { bestScore = score; best.Clear(); }
                if (score == bestScore) best.Add(i);
            }
            choice = best[BattleUtils.RandomInt(0, best.Count - 1)];
        }

        return new BattleAction { Type = BattleActionType.Move, MoveIndex = choice };
    }

    private static float Score(BattleDaldedor self, BattleDaldedor target, MoveSlot slot)
    {
        if (slot.Category == MoveCategory.Status || slot.Power <= 0) return 0f;
        float stab = self.HasType(slot.Type) ? 1.5f : 1f;
        return slot.Power * stab * DamageCalculator.GetTypeEffectiveness(slot.Type, target.Types, target, self);
    }
}
