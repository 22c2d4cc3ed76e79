/*
 * Maps move ids to factories that build MoveScript objects. The first Get or Has call triggers a
 * one-time bulk registration, and Register overwrites any earlier factory for the same id.
 */
namespace TorvaNo.Battle;

using System;
using System.Collections.Generic;
using TorvaNo.Data;
using MoveScripts;

public static class MoveScriptRegistry
{
    private static readonly Dictionary<MoveId, Func<MoveScript>> _registry = new();
    private static bool _initialized;

    public static void Register(MoveId id, Func<MoveScript> factory)
    {
        _registry[id] = factory;
    }

    public static MoveScript Get(MoveId id)
    {
        EnsureInitialized();
        // The factory runs on every call; an unregistered id gives null.
        return _registry.TryGetValue(id, out var factory) ? factory() : null;
    }

    public static bool Has(MoveId id)
    {
        EnsureInitialized();
        return _registry.ContainsKey(id);
    }

    /// <summary>
    /// Register all Gen 3/4 move scripts.
    /// </summary>
    private static void RegisterAll()
    {
        MoveFactories.RegisterMoveScripts();
    }

    private static void EnsureInitialized()
    {
        if (!_initialized)
        {
            // The flag is set before registering, so a Get or Has reached during registration does
            // not start RegisterAll again.
            _initialized = true;
            RegisterAll();
        }
    }
}
