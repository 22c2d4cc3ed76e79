/*
 * Loads warp entries from a JSON array and indexes them by source map coordinate and source tile,
 * so GetWarp can answer for a player position with a single dictionary lookup.
 */
using System.Collections.Generic;
using Godot;
using System.Text.Json;
using TorvaNo.Data;

namespace TorvaNo.Systems;

public class WarpManager
{
    public int Count => _warps.Count;

    private readonly Dictionary<string, WarpEntry> _warps = new Dictionary<string, WarpEntry>();

    public void Load(string jsonPath)
    {
        using FileAccess file = FileAccess.Open(jsonPath, FileAccess.ModeFlags.Read);
        if (file == null)
        {
            GD.PrintErr("WarpManager: Failed to open " + jsonPath);
            return;
        }

        WarpEntry[] entries = JsonSerializer.Deserialize<WarpEntry[]>(file.GetAsText());
        if (entries == null)
        {
            GD.PrintErr("WarpManager: Failed to deserialize warps");
            return;
        }

        // The table is cleared only after the file opened and deserialized, so a failed load keeps
        // the previous warps.
        _warps.Clear();
        foreach (WarpEntry entry in entries)
        {
            // Entries lacking two-element source map or tile arrays are skipped. Duplicate keys
            // keep the last entry.
            if (entry.SourceMap == null || entry.SourceMap.Length < 2 ||
                entry.SourceTile == null || entry.SourceTile.Length < 2)
                continue;

            string key = MakeKey(entry.SourceMap[0], entry.SourceMap[1], entry.SourceTile[0], entry.SourceTile[1]);
            _warps[key] = entry;
        }

        GD.Print($"WarpManager: Loaded {_warps.Count} warps");
    }

    public WarpEntry GetWarp(Vector2I mapCoord, Vector2I tile)
    {
        string key = MakeKey(mapCoord.X, mapCoord.Y, tile.X, tile.Y);
        // Returns the default value when no warp starts on that tile.
        return _warps.GetValueOrDefault(key);
    }

    private static string MakeKey(int mapX, int mapY, int tileX, int tileY)
    {
        // For example, map (2,0) with tile (10,4) becomes "2,0|10,4".
        return $"{mapX},{mapY}|{tileX},{tileY}";
    }
}
