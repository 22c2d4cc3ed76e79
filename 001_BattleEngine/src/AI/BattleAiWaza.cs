using System.Collections.Generic;
using BattleEngine.Action;
using BattleEngine.BattleEnv;
using BattleEngine.Core.Types;
using BattleEngine.Event;
using BattleEngine.Daldedor.Status;
using BattleEngine.Daldedor.Unit;

namespace BattleEngine.AI;

/// <summary>
/// Abstract base class for waza (move) selection AI.
/// Evaluates all available moves and selects the highest scored one.
/// </summary>
public abstract class BattleAiWaza : AiFbJudge
{
    private byte _targetPos;
    private WazaNo _selectWazaNo;

    protected BattleAiWaza(BattleRandom random) : base(random) { }

    public byte GetTargetPos() => _targetPos;
    public WazaNo GetSelectWazaNo() => _selectWazaNo;

    /// <summary>Subclasses implement this to calculate a score for a specific move.</summary>
    protected abstract int CalculateScore(byte attackerID, byte targetID, WazaNo waza);

    /// <summary>
    /// Every usable move is scored against every target. The best pair wins, and ties are picked at
    /// random.
    /// </summary>
    public override void Execute()
    {
        var exec = GetExecParam();
        var batID = exec.Attacker;
        int targetCount = exec.TargetCount;

        var attacker = GetBattleEnv().GetPokeCon().GetUnitParam(batID);
        // Without an attacker unit nothing is chosen, and earlier selections and score stay as
        // they were.
        if (attacker == null) return;

        byte wazaCount = attacker.WAZA_GetCount();
        var candidates = new List<AiWazaInfo>();

        for (byte i = 0; i < targetCount; i++)
        {
            byte targetBatId = exec.Target[i];
            for (byte wazaIdx = 0; wazaIdx < wazaCount; wazaIdx++)
            {
                WazaNo waza = attacker.WAZA_GetID(wazaIdx);
                if (!IsWazaExecuteEnable(attacker, targetBatId, waza)) continue;

                // The score is reset for each candidate so one move's function sets never add into
                // the next.
                Clear();
                int score = CalculateScore(batID, targetBatId, waza);

                candidates.Add(new AiWazaInfo
                {
                    TargetPokeID = targetBatId,
                    WazaNo = waza,
                    Score = score,
                });
            }
        }

        if (candidates.Count == 0)
        {
            // No valid moves — fall back to Waruagaki (Struggle)
            _selectWazaNo = WazaNo.Waruagaki;
            // With no targets, the target falls back to ID 0.
            _targetPos = targetCount > 0 ? exec.Target[0] : (byte)0;
            SetScore(SCORE_FLAT);
            return;
        }

        // Sort descending by score, break ties with RNG
        candidates.Sort((a, b) => b.Score.CompareTo(a.Score));
        // Scores 5, 5, 3 give tieCount 2, so one of the two 5s is drawn. Sort is unstable, so only
        // the random draw decides among equal scores.
        int topScore = candidates[0].Score;
        int tieCount = 0;
        for (int i = 0; i < candidates.Count; i++)
        {
            if (candidates[i].Score == topScore) tieCount++;
            else break;
        }

        int selected = 0;
        // Random is consumed only when there is a tie, so the random sequence depends on whether
        // ties occur.
        if (tieCount > 1) selected = (int)GetRandom().GetValue((ulong)tieCount);

        var best = candidates[selected];
        _selectWazaNo = best.WazaNo;
        _targetPos = best.TargetPokeID;
        SetScore(best.Score);
    }

    public override void SetActionParam(ref BattleActionParam param)
    {
        // The target is kept as a daldedor ID and converted to a field position only when the
        // action is built.
        var pokePos = GetBattleEnv().GetBattleEnvUtil().PokeIdToPokePos(_targetPos);
        BattleActionParam.SetFightParam(ref param, GetExecParam().Attacker, _selectWazaNo, pokePos);
    }

    private bool IsWazaExecuteEnable(BattleUnit attacker, byte targetID, WazaNo waza)
    {
        if (waza == WazaNo.Null) return false;
        var target = GetBattleEnv().GetPokeCon().GetUnitParam(targetID);
        // A missing target unit does not rule out the move; only a dead one does.
        if (target != null && target.IsDead()) return false;

        byte wazaIdx = attacker.WAZA_SearchIdx(waza);
        // An index of 4 or more skips the PP check, so the move stays allowed.
        if (wazaIdx < 4)
        {
            if (attacker.WAZA_GetPP(wazaIdx) == 0) return false;
        }
        return true;
    }
}
