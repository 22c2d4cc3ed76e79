/*
 * Holds the state that every AI judge shares: a running integer score that rules add to and
 * subtract from, a finish flag and a client ID. Subclasses supply Execute, which computes a
 * choice, and SetActionParam, which writes that choice into a battle action.
 */
using BattleEngine.Action;
using BattleEngine.BattleEnv;
using BattleEngine.Event;
using BattleEngine.Daldedor.Status;
using BattleEngine.Daldedor.Unit;

namespace BattleEngine.AI;

/// <summary>Base class for all AI judges. Determines what action to take in battle.</summary>
public abstract class AiJudge
{
    public const int SCORE_FLAT = 0;
    public const int SCORE_DISCOURAGE = int.MinValue;

    private int _score;
    private bool _isFinish;
    private byte _clientID;

    public abstract void Execute();
    public abstract void SetActionParam(ref BattleActionParam param);

    public void SetClientID(byte clientID) => _clientID = clientID;
    public byte GetClientID() => _clientID;

    public void SetScore(int score) => _score = score;
    public int GetScore() => _score;
    public void AddScore(int value) => _score += value;
    public void SubScore(int value) => _score -= value;

    public void SetFinish() => _isFinish = true;
    public bool IsFinish() => _isFinish;

    /// <summary>
    /// Resets the score and finish flag between candidate evaluations, and keeps the client ID.
    /// </summary>
    public void Clear()
    {
        _score = 0;
        _isFinish = false;
    }
}
