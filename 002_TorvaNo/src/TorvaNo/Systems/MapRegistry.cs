using System;
using System.Collections.Generic;
using System.Text.Json;
using Godot;
using TorvaNo.Data;

namespace TorvaNo.Systems;

/// <summary>
/// Registry of world maps indexed by name, region, and coordinates.
/// Loads world_map.json and provides lookup methods.
/// </summary>
public class MapRegistry
{
    /// <summary>
    /// Stays null until a Load succeeds; SaveToDisk and the name, region and type searches treat
    /// null as nothing loaded.
    /// </summary>
    private MapRegistryData? _data;
    /// <summary>
    /// Holds one entry per grid cell; if two maps share X,Y, the later one replaces the earlier, so
    /// a cell never holds two maps.
    /// </summary>
    private readonly Dictionary<Vector2I, MapEntry> _coordLookup = new();

    /// <summary>Base cell size in pixels (e.g. 240×160).</summary>
    public Vector2I BaseCellSize { get; private set; }

    /// <summary>Number of registered maps.</summary>
    public int MapCount => _data?.Maps?.Count ?? 0;

    /// <summary>
    /// Load map registry from JSON file.
    /// </summary>
    public void Load(string jsonPath)
    {
        // Godot's FileAccess gives back null on failure instead of throwing, so the null check
        // below is the only error path.
        using var file = FileAccess.Open(jsonPath, FileAccess.ModeFlags.Read);
        if (file == null)
        {
            GD.PrintErr($"MapRegistry: Failed to open {jsonPath}");
            return;
        }

        string jsonText = file.GetAsText();
        _data = JsonSerializer.Deserialize<MapRegistryData>(jsonText);

        if (_data == null)
        {
            GD.PrintErr("MapRegistry: Failed to deserialize map registry");
            return;
        }

        // Only set after a successful parse; after a failed load it keeps its earlier value, which
        // is (0,0) if it was never set.
        BaseCellSize = new Vector2I(_data.BaseCellSize.Width, _data.BaseCellSize.Height);

        // Build coordinate lookup
        _coordLookup.Clear();
        // The keys of Maps are not read here; the cell comes from the entry's own X and Y, so a
        // key that disagrees with them has no effect on lookup.
        foreach (var kvp in _data.Maps)
        {
            var entry = kvp.Value;
            _coordLookup[new Vector2I(entry.X, entry.Y)] = entry;
        }

        GD.Print($"MapRegistry: Loaded {MapCount} maps");
    }

    /// <summary>Get map at grid coordinates. Returns null if empty cell.</summary>
    public MapEntry GetMap(int x, int y)
    {
        // Cells with no map give back null; the return type is not marked nullable, so callers
        // must check it anyway.
        return _coordLookup.GetValueOrDefault(new Vector2I(x, y));
    }

    /// <summary>Get map at grid coordinates. Returns null if empty cell.</summary>
    public MapEntry GetMap(Vector2I coord)
    {
        return _coordLookup.GetValueOrDefault(coord);
    }

    /// <summary>Check if a cell has a map.</summary>
    public bool HasMap(int x, int y) => _coordLookup.ContainsKey(new Vector2I(x, y));
    public bool HasMap(Vector2I coord) => _coordLookup.ContainsKey(coord);

    /// <summary>Get the 3×3 neighborhood around a coordinate.</summary>
    public List<MapEntry> GetNeighbors(int x, int y)
    {
        var neighbors = new List<MapEntry>();
        // Scans the eight cells around (x,y), diagonals included; for (5,5) that is (4,4) through
        // (6,6), leaving out (5,5) itself.
        for (int dx = -1; dx <= 1; dx++)
        {
            for (int dy = -1; dy <= 1; dy++)
            {
                if (dx == 0 && dy == 0) continue;
                var entry = GetMap(x + dx, y + dy);
                if (entry != null) neighbors.Add(entry);
            }
        }
        return neighbors;
    }

    /// <summary>Find maps by name.</summary>
    public List<MapEntry> GetMapsByName(string name)
    {
        var results = new List<MapEntry>();
        if (_data?.Maps == null) return results;
        // These searches read the loaded data, not the coordinate lookup, so maps added with
        // AddMap do not show up until after SaveToDisk rebuilds Maps.
        foreach (var entry in _data.Maps.Values)
        {
            if (entry.Name == name) results.Add(entry);
        }
        return results;
    }

    /// <summary>Find maps by region.</summary>
    public List<MapEntry> GetMapsByRegion(string region)
    {
        var results = new List<MapEntry>();
        if (_data?.Maps == null) return results;
        foreach (var entry in _data.Maps.Values)
        {
            if (entry.Region == region) results.Add(entry);
        }
        return results;
    }

    /// <summary>Find maps by type.</summary>
    public List<MapEntry> GetMapsByType(string type)
    {
        var results = new List<MapEntry>();
        if (_data?.Maps == null) return results;
        foreach (var entry in _data.Maps.Values)
        {
            if (entry.Type == type) results.Add(entry);
        }
        return results;
    }

    /// <summary>Get all loaded map entries.</summary>
    public IEnumerable<MapEntry> AllEntries => _coordLookup.Values;

    /// <summary>Add a new map entry (for world maker use).</summary>
    public void AddMap(MapEntry entry)
    {
        // Overwrites any map already in the same cell without warning.
        var key = new Vector2I(entry.X, entry.Y);
        _coordLookup[key] = entry;
    }

    /// <summary>Save the current registry back to disk (for world maker).</summary>
    public void SaveToDisk(string jsonPath)
    {
        // Entries added with AddMap are not written unless a Load has succeeded first.
        if (_data == null) return;

        // Rebuild Maps dictionary from lookup
        _data.Maps.Clear();
        foreach (var kvp in _coordLookup)
        {
            // Keys are written as "x,y", for example "3,-2", the same form NpcManager and
            // ScriptTriggerSystem use.
            var key = $"{kvp.Key.X},{kvp.Key.Y}";
            _data.Maps[key] = kvp.Value;
        }

        var options = new JsonSerializerOptions { WriteIndented = true };
        string json = JsonSerializer.Serialize(_data, options);
        System.IO.File.WriteAllText(ProjectSettings.GlobalizePath(jsonPath), json);
        GD.Print($"MapRegistry: Saved {_data.Maps.Count} maps to {jsonPath}");
    }
}
