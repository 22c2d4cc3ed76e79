/*
 * Scores a move by mapping it to an AI sequence number through the waza data provider, then
 * running the rule sets of the first matching entry in the table given to SetTableData.
 */
using BattleEngine.Core.Types;
using BattleEngine.Event;

namespace BattleEngine.AI;

public class BattleAiExpert : BattleAiWaza
{
    private AiWazaTableList _tableList;
    private IWazaDataProvider _wazaData;

    public BattleAiExpert(BattleRandom random) : base(random) { }

    public void SetTableData(AiWazaTableList tableList, IWazaDataProvider wazaData)
    {
        _tableList = tableList;
        _wazaData = wazaData;
    }

    protected override int CalculateScore(byte attackerID, byte targetID, WazaNo waza)
    {
        // Missing table or provider means no rules run, so the score stays as it was.
        if (_tableList == null || _wazaData == null) return GetScore();
        int aiSeqNo = _wazaData.GetAISeqNo(waza);
        for (int i = 0; i < _tableList.Entries.Count; i++)
        {
            if (_tableList.Entries[i].WazaSeqNo == aiSeqNo)
            {
                ExecuteFuncSets(_tableList.Entries[i].FuncSets);
                break;
            }
        }
        return GetScore();
    }
}
