/*
 * Maps item ids to factories that build ItemScript objects. The first Get or Has call triggers a
 * one-time bulk registration, and Register overwrites any earlier factory for the same id.
 */
namespace TorvaNo.Battle;

using System;
using System.Collections.Generic;
using TorvaNo.Data;
using MoveScripts;

public static class ItemScriptRegistry
{
    private static readonly Dictionary<ItemId, Func<ItemScript>> _registry = new();
    private static bool _initialized;

    public static void Register(ItemId id, Func<ItemScript> factory)
    {
        _registry[id] = factory;
    }

    public static ItemScript Get(ItemId id)
    {
        EnsureInitialized();
        // The factory runs on every call; an unregistered id gives null.
        return _registry.TryGetValue(id, out var factory) ? factory() : null;
    }

    public static bool Has(ItemId id)
    {
        EnsureInitialized();
        return _registry.ContainsKey(id);
    }

    /// <summary>
    /// Register all Gen 3/4 item scripts.
    /// </summary>
    private static void RegisterAll()
    {
        ItemScriptRegistrar.RegisterItemScripts();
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
