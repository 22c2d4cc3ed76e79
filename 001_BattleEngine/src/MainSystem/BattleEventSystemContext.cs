/*
 * Lets event code reach the BattleEnv's event factor container through IEventSystemContext; the
 * container is fetched from the environment on each call, and handler skipping always reports
 * false.
 */
using System;
using BattleEngine.BattleEnv;
using BattleEngine.Event;

namespace BattleEngine.MainSystem;

/// <summary>
/// BattleEnv から IEventSystemContext への薄いアダプター。
/// </summary>
public sealed class BattleEventSystemContext : IEventSystemContext
{
    private readonly BattleEnv.BattleEnv _battleEnv;

    public BattleEventSystemContext(BattleEnv.BattleEnv battleEnv)
    {
        _battleEnv = battleEnv ?? throw new ArgumentNullException(nameof(battleEnv));
    }

    public EventFactorContainer GetEventFactorContainer()
    {
        // The cast throws InvalidCastException if the environment returns a container of another
        // type.
        return (EventFactorContainer)_battleEnv.GetEventFactorContainer();
    }

    public bool CheckHandlerSkip(EventFactor factor, EventID eventId)
    {
        return false;
    }
}
