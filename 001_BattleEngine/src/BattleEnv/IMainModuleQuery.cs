using BattleEngine.Core.Types;

namespace BattleEngine.BattleEnv;

/// <summary>Legacy BTL_MAIN_MODULE: scenario/sequence queries.</summary>
public interface IMainModuleQuery
{
    /// <summary>Legacy IsCompetitorScenarioMode.</summary>
    bool IsCompetitorScenarioMode();

    /// <summary>Legacy seq->flag[SEQ_FLAG_MONEY_ENABLE] != 0.</summary>
    bool IsMoneySeqEnable();
}
