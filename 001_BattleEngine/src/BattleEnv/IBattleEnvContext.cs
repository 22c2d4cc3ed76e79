using BattleEngine.Core.Types;

namespace BattleEngine.BattleEnv;

/// <summary>Context for BattleEnv: rule flags and daldedor ID manager.</summary>
public interface IBattleEnvContext
{
    /// <summary>
    /// Rule and modes are read-only properties; PokeIDManager and PosPoke are obtained through
    /// method calls.
    /// </summary>
    BattleRule Rule { get; }
    BattleMultiMode MultiMode { get; }
    BattleCommMode CommMode { get; }
    BattleCompetitor Competitor { get; }
    PokeIDManager GetPokeIDManager();
    BattleEngine.Recorder.PosPoke GetPosPoke();
}
