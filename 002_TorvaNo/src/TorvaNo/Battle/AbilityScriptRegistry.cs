namespace TorvaNo.Battle;

using System;
using System.Collections.Generic;
using TorvaNo.Data;
using MoveScripts;

public static class AbilityScriptRegistry
{
    /// <summary>
    /// Factories are kept so each Get builds a new script object.
    /// </summary>
    private static readonly Dictionary<AbilityId, Func<AbilityScript>> _registry = new();
    private static bool _initialized;

    public static void Register(AbilityId id, Func<AbilityScript> factory)
    {
        _registry[id] = factory;
    }

    public static AbilityScript Get(AbilityId id)
    {
        EnsureInitialized();
        // Abilities with no script return null and have no battle effect.
        return _registry.TryGetValue(id, out var factory) ? factory() : null;
    }

    public static bool Has(AbilityId id)
    {
        EnsureInitialized();
        return _registry.ContainsKey(id);
    }

    private static void EnsureInitialized()
    {
        if (!_initialized)
        {
            _initialized = true;
            AbilityScriptSetup.RegisterAbilityScripts();
        }
    }
}
