namespace BattleEngine.BattleEnv;

/// <summary>Talk data table for message synthesis.</summary>
public interface IBattleTalkDataTable
{
    int TalkDataCount { get; }
    /// <summary>
    /// Valid indexes run from 0 to TalkDataCount - 1.
    /// </summary>
    TalkDataEntry GetTalkData(int index);
}
