using BattleEngine.Action;
using BattleEngine.BattleEnv;
using BattleEngine.Core.Types;
using BattleEngine.Event;
using BattleEngine.Daldedor.Status;
using BattleEngine.Daldedor.Unit;

namespace BattleEngine.AI;

// Execution parameters passed to the AI
public class AiExecParam
{
    /// <summary>
    /// These hold battle daldedor IDs. Target has room for 5, but only the first TargetCount entries
    /// are read.
    /// </summary>
    public byte Attacker;
    public byte TargetCount;
    public byte[] Target = new byte[5];
}

/// <summary>
/// Abstract base class for FlatBuffers-compatible AI judges.
/// Evaluates AI function sets based on table data.
/// </summary>
public abstract class AiFbJudge : AiJudge
{
    /// <summary>
    /// This must be set through SetExecParam before Execute, because ExecuteFunc reads it without a
    /// null check.
    /// </summary>
    private AiExecParam _execParam;
    private BattleEnv.BattleEnv _battleEnv;
    private readonly BattleRandom _random;
    protected BattleAiCommand _aiCommand;

    protected AiFbJudge(BattleRandom random)
    {
        _random = random;
        // Setup must run before any scoring, because it hands this judge and the battle
        // environment to the command helper.
        _aiCommand = new BattleAiCommand(random);
    }

    public void Setup(BattleEnv.BattleEnv battleEnv, BattleSimulator simulator, byte clientID, IWazaDataProvider wazaData)
    {
        SetClientID(clientID);
        _battleEnv = battleEnv;

        var param = new BattleAiCommand.SetupParam
        {
            AiJudge = this,
            BattleEnv = battleEnv,
            BattleSimulator = simulator,
        };
        _aiCommand.Setup(in param, wazaData);
    }

    public void SetExecParam(AiExecParam execParam) => _execParam = execParam;
    protected AiExecParam GetExecParam() => _execParam;
    protected BattleEnv.BattleEnv GetBattleEnv() => _battleEnv;
    protected BattleRandom GetRandom() => _random;

    /// <summary>Execute the function sets for a single entry point.</summary>
    protected void ExecuteFuncSets(FuncSetArray funcSetArray)
    {
        if (funcSetArray == null) return;

        // Sets run in order, and each adds its ScoreTrue or ScoreFalse to the running score. A set
        // with IsReturn stops evaluation after its own score has been added.
        for (int setIdx = 0; setIdx < funcSetArray.Sets.Count; setIdx++)
        {
            var set = funcSetArray.Sets[setIdx];
            bool setResult = true;

            for (int callIdx = 0; callIdx < set.FuncCalls.Count; callIdx++)
            {
                var funcCall = set.FuncCalls[callIdx];
                bool result = ExecuteFunc(funcCall);
                // Calls fold left to right with no precedence, so A or B and C means (A or B) and
                // C. The first call's AndOr is ignored, and a set with no calls counts as true.
                if (!funcCall.IsMatch) result = !result;

                if (callIdx == 0) setResult = result;
                else setResult = funcCall.AndOr == FuncAndOr.And ? setResult && result : setResult || result;
            }

            int addScore = setResult ? set.ScoreTrue : set.ScoreFalse;
            _aiCommand.AddScore(addScore);

            if (set.IsReturn) return;
        }
    }

    private bool ExecuteFunc(FuncCall funcCall)
    {
        var exec = _execParam;

        switch (funcCall.Type)
        {
            case FuncType.HP_UNDER:
            {
                // Arg 0 picks the daldedor: 0 is the attacker and n is Target[n - 1]. Arg 1 is the
                // HP-ratio threshold. Too few args, or an unhandled type, counts as true.
                if (funcCall.Args.Count < 2) return true;
                byte opponent = (byte)funcCall.Args[0].Value;
                int ratio = funcCall.Args[1].Value;
                byte pokeID = opponent == 0 ? exec.Attacker : exec.Target[opponent - 1];
                int hp = _aiCommand.GetDaldedorHpRatio(pokeID);
                // The comparison is strict, so a ratio equal to the threshold is false here and in
                // HP_OVER.
                return hp < ratio;
            }
            case FuncType.HP_OVER:
            {
                if (funcCall.Args.Count < 2) return true;
                byte opponent = (byte)funcCall.Args[0].Value;
                int ratio = funcCall.Args[1].Value;
                byte pokeID = opponent == 0 ? exec.Attacker : exec.Target[opponent - 1];
                int hp = _aiCommand.GetDaldedorHpRatio(pokeID);
                return hp > ratio;
            }
            default:
                return true;
        }
    }
}
