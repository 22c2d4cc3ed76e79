/*
 * Chooses an item action by scoring every item entry once per target in the exec param and keeping
 * the highest score. SetTableData and SetExecParam must be called before Execute. Execute stores
 * the chosen fields, and SetActionParam later copies them into the action.
 */
using System.Collections.Generic;
using BattleEngine.Action;
using BattleEngine.BattleEnv;

namespace BattleEngine.AI;

/// <summary>Evaluates item use by the AI layer.</summary>
public class BattleAiItemUse : AiFbJudge
{
    private AiItemTableList _tableList;
    private byte _selectedPokeID;
    private ushort _selectedItemNumber;
    private byte _selectedTargetID;
    private byte _selectedWazaIdx;

    public BattleAiItemUse(BattleRandom random) : base(random) { }

    public void SetTableData(AiItemTableList tableList) { _tableList = tableList; }

    public override void Execute()
    {
        // With no table or no entries, only the score changes, and the selection fields keep their
        // earlier values.
        if (_tableList == null || _tableList.Entries.Count == 0)
        {
            SetScore(SCORE_DISCOURAGE);
            return;
        }

        var exec = GetExecParam();
        var candidates = new List<AiItemUseInfo>();

        for (int i = 0; i < _tableList.Entries.Count; i++)
        {
            var entry = _tableList.Entries[i];
            for (byte j = 0; j < exec.TargetCount; j++)
            {
                byte target = exec.Target[j];
                // Clearing before each run keeps one candidate's score from adding onto the
                // previous one's.
                Clear();
                ExecuteFuncSets(entry.FuncSets);
                int score = GetScore();

                // ItemId is narrowed to ushort here, and the move index is always 0.
                candidates.Add(new AiItemUseInfo
                {
                    PokeID = exec.Attacker,
                    ItemNumber = (ushort)entry.ItemId,
                    TargetID = target,
                    WazaIdx = 0,
                    Score = score,
                });
            }
        }

        // A TargetCount of 0 produces no candidates and ends here.
        if (candidates.Count == 0)
        {
            SetScore(SCORE_DISCOURAGE);
            return;
        }

        // Sorting by descending score puts all tied leaders at the front, so counting stops at the
        // first lower score.
        candidates.Sort((a, b) => b.Score.CompareTo(a.Score));
        int topScore = candidates[0].Score;
        int tieCount = 0;
        for (int i = 0; i < candidates.Count; i++)
        {
            if (candidates[i].Score == topScore) tieCount++;
            else break;
        }

        // GetValue is given the tie count to choose among the tied leaders. With scores 30, 30 and
        // 10, tieCount is 2, so one of the two 30s is taken.
        int selected = tieCount > 1 ? (int)GetRandom().GetValue((ulong)tieCount) : 0;
        var best = candidates[selected];

        _selectedPokeID = best.PokeID;
        _selectedItemNumber = best.ItemNumber;
        _selectedTargetID = best.TargetID;
        _selectedWazaIdx = best.WazaIdx;
        SetScore(best.Score);
    }

    public override void SetActionParam(ref BattleActionParam param)
    {
        BattleActionParam.SetItemParam(ref param, _selectedPokeID, _selectedItemNumber, _selectedTargetID, _selectedWazaIdx);
    }
}
