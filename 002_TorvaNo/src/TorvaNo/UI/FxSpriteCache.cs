/*
 * Looks up effect textures by name in the fx sprite folder and loads each PNG only on its first
 * lookup. Names with no file are cached as null, so later misses skip the existence check.
 */
using System.Collections.Generic;
using Godot;

namespace TorvaNo.UI;

public static class FxSpriteCache
{
    private static readonly Dictionary<string, Texture2D?> Cache = new();

    public static Texture2D? Get(string name)
    {
        if (string.IsNullOrEmpty(name))
        {
            return null;
        }

        if (Cache.TryGetValue(name, out var cached))
        {
            return cached;
        }

        var path = "res://sprites/fx/" + name + ".png";
        if (ResourceLoader.Exists(path))
        {
            var tex = GD.Load<Texture2D>(path);
            Cache[name] = tex;
            return tex;
        }

        Cache[name] = null;
        return null;
    }
}
