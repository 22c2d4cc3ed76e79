/*
 * Picks a party member to switch in. Members after the front positions that exist and are alive
 * are each scored with the pokechange function sets, and the earliest member with the highest
 * score wins.
 */
using BattleEngine.Action;
using BattleEngine.BattleEnv;
using BattleEngine.Daldedor.Unit;

namespace BattleEngine.AI;

public class BattleAiPokechange : AiFbJudge
{
    private AiPokechangeTableList _tableList;
    private byte _selectedPosIdx;
    private byte _selectedMemberIdx;

    public BattleAiPokechange(BattleRandom random) : base(random) { }

    public void SetTableData(AiPokechangeTableList tableList) { _tableList = tableList; }

    public override void Execute()
    {
        byte clientID = GetClientID();

        var party = GetBattleEnv().GetPokeCon().GetPartyData(clientID);

        // Find best member to switch to using AI function sets
        byte frontCount = GetBattleEnv().GetBattleEnvUtil().GetClientFrontPosCount(clientID);
        byte memberCount = party.GetMemberCount();

        // Because the comparison is strict, a member must beat SCORE_DISCOURAGE to be chosen. If
        // none does, index 0 and SCORE_DISCOURAGE are reported.
        int bestScore = AiJudge.SCORE_DISCOURAGE;
        byte bestMemberIdx = 0;

        // Indices below frontCount are skipped. With frontCount 2 and memberCount 6, members 2 to
        // 5 are scored.
        for (byte m = frontCount; m < memberCount; m++)
        {
            var member = party.GetMemberDataConst(m);
            if (member == null || member.IsDead()) continue;

            Clear();
            if (_tableList?.FuncSets != null)
                ExecuteFuncSets(_tableList.FuncSets);

            int score = GetScore();
            if (score > bestScore)
            {
                bestScore = score;
                bestMemberIdx = m;
            }
        }

        _selectedMemberIdx = bestMemberIdx;
        // The position index is always 0.
        _selectedPosIdx = 0;
        SetScore(bestScore);
    }

    public override void SetActionParam(ref BattleActionParam param)
    {
        BattleActionParam.SetChangeParam(ref param, _selectedPosIdx, _selectedMemberIdx);
    }
}
