/*
 * Picks one action from a list of AiJudge objects kept in insertion order. The caller clears the
 * list, adds judges and runs ExecuteAll so each judge does its work. DecideAction then takes the
 * highest score and breaks ties with the shared BattleRandom.
 */
using System.Collections.Generic;
using BattleEngine.Action;

namespace BattleEngine.AI;

/// <summary>
/// AI 行动决策器
/// </summary>
public class AiActionDirector
{
    private readonly BattleRandom _random;
    private readonly List<AiJudge> _aiJudgeList = new();

    public AiActionDirector(BattleRandom random)
    {
        _random = random;
    }

    public void ClearJudge()
    {
        _aiJudgeList.Clear();
    }

    public void AddJudge(AiJudge judge)
    {
        _aiJudgeList.Add(judge);
    }

    public void ExecuteAll()
    {
        for (int i = 0; i < _aiJudgeList.Count; i++)
        {
            _aiJudgeList[i].Execute();
        }
    }

    /// <summary>
    /// With no judges, param is nulled and no random value is drawn. GetScore is called twice per
    /// judge, so scores must not change between the two passes. For example, with scores 10, 30 and
    /// 30, bestScore is 30, bestJudges holds the second and third judges, and GetValue(2) gives the
    /// chosen index.
    /// </summary>
    public void DecideAction(ref BattleActionParam param)
    {
        if (_aiJudgeList.Count == 0)
        {
            BattleActionParam.SetNull(ref param);
            return;
        }

        // 找最高分
        int bestScore = int.MinValue;

        for (int i = 0; i < _aiJudgeList.Count; i++)
        {
            int score = _aiJudgeList[i].GetScore();
            if (score > bestScore)
            {
                bestScore = score;
            }
        }

        // 收集同分者
        var bestJudges = new List<AiJudge>();
        for (int i = 0; i < _aiJudgeList.Count; i++)
        {
            if (_aiJudgeList[i].GetScore() == bestScore)
            {
                bestJudges.Add(_aiJudgeList[i]);
            }
        }

        // 同分随机选
        int chosen = 0;
        // A single best judge is used without drawing from _random, so the random sequence
        // advances only on ties.
        if (bestJudges.Count > 1)
        {
            chosen = (int)_random.GetValue((ulong)bestJudges.Count);
        }

        bestJudges[chosen].SetActionParam(ref param);
    }
}
