/*
 * Move-selection judge that scores a move by running the function sets of the table entry whose
 * WazaSeqNo equals the move's AI sequence number from the waza data provider. SetTableData must
 * come first.
 */
using BattleEngine.Core.Types;
using BattleEngine.Event;

namespace BattleEngine.AI;

/// <summary>Basic-level AI: uses simple rule set from ai_basic*.bin.</summary>
public class BattleAiBasic : BattleAiWaza
{
    private AiWazaTableList _tableList;
    private IWazaDataProvider _wazaData;

    public BattleAiBasic(BattleRandom random) : base(random) { }

    public void SetTableData(AiWazaTableList tableList, IWazaDataProvider wazaData)
    {
        _tableList = tableList;
        _wazaData = wazaData;
    }

    protected override int CalculateScore(byte attackerID, byte targetID, WazaNo waza)
    {
        // Without table data, no rules run and the score stays as it was on entry.
        if (_tableList == null || _wazaData == null) return GetScore();

        // Find the AI table entry for this waza
        int aiSeqNo = _wazaData.GetAISeqNo(waza);
        // The search stops at the first match, so a later entry with the same sequence number
        // never runs. If nothing matches, the score is left unchanged.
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
