using System.Collections.Generic;
using System.Text.Json;
using Godot;
using TorvaNo.Data;
using TorvaNo.Overworld;

namespace TorvaNo.Systems;

/// <summary>
/// Manages NPC data, spawning, and lifecycle. Loads map_npc_data.json,
/// creates NpcEntity nodes on chunk load, handles flag-based visibility.
/// </summary>
public class NpcManager
{
    /// <summary>
    /// Keyed by "x,y" map coordinate, for example "3,-2"; a file that fails to parse to null leaves
    /// it empty.
    /// </summary>
    private Dictionary<string, MapNpcData> _allData = new();
    private readonly List<NpcEntity> _activeNpcs = new();
    private Node2D? _entityLayer;

    public int DataCount => _allData.Count;
    public IReadOnlyList<NpcEntity> ActiveNpcs => _activeNpcs;

    /// <summary>Load map NPC data from JSON file.</summary>
    public void Load(string jsonPath)
    {
        using var file = FileAccess.Open(jsonPath, FileAccess.ModeFlags.Read);
        if (file == null)
        {
            GD.PrintErr($"NpcManager: Failed to open {jsonPath}");
            return;
        }

        string jsonText = file.GetAsText();
        // If the JSON is malformed, the exception comes out of Load; only a JSON null is turned
        // into an empty dictionary.
        _allData = JsonSerializer.Deserialize<Dictionary<string, MapNpcData>>(jsonText) ?? new();
        GD.Print($"NpcManager: Loaded NPC data for {_allData.Count} maps");
    }

    /// <summary>Set the Node2D container to add NPC nodes to.</summary>
    public void SetEntityLayer(Node2D layer)
    {
        _entityLayer = layer;
    }

    /// <summary>Spawn NPCs for a specific map coordinate from the chunk's collision data.</summary>
    public void SpawnNpcsForMap(Vector2I mapCoord, MapChunk chunk)
    {
        // Clears earlier NPCs first, so only this map's NPCs are active afterwards.
        ClearActiveNpcs();
        SpawnNpcsOnChunk(mapCoord, chunk);
        GD.Print($"NpcManager: Spawned {_activeNpcs.Count} NPCs for map {mapCoord}");
    }

    /// <summary>Spawn NPCs for all given chunks (expanded world view).</summary>
    public void SpawnNpcsForAllChunks(IEnumerable<KeyValuePair<Vector2I, MapChunk>> loadedChunks)
    {
        ClearActiveNpcs();
        // Without a layer nothing spawns, but the earlier NPCs have already been cleared above.
        if (_entityLayer == null) return;

        foreach (var kvp in loadedChunks)
            SpawnNpcsOnChunk(kvp.Key, kvp.Value);

        GD.Print($"NpcManager: Spawned {_activeNpcs.Count} NPCs across all loaded chunks");
    }

    /// <summary>Spawn NPCs from JSON for a single chunk, adding to the active list.</summary>
    private void SpawnNpcsOnChunk(Vector2I mapCoord, MapChunk? chunk)
    {
        if (chunk == null || _entityLayer == null) return;

        string key = $"{mapCoord.X},{mapCoord.Y}";
        if (!_allData.TryGetValue(key, out var mapData)) return;
        if (mapData.Npcs == null || mapData.Npcs.Length == 0) return;

        foreach (var npcDef in mapData.Npcs)
        {
            // Evaluate spawn condition if present
            if (!string.IsNullOrEmpty(npcDef.SpawnCondition))
            {
                // The condition is checked only at spawn time; a flag that changes later does not
                // show or hide an NPC until the next spawn.
                if (!DialogConditionEvaluator.EvaluateCondition(npcDef.SpawnCondition)) continue;
            }

            // NPC tiles are 16 pixels and local to the chunk: tile (3,2) in a chunk at (480,320)
            // lands at (528,352).
            Vector2 worldPos = chunk.Position
                + new Vector2(npcDef.TileX * GameConstants.TileSize, npcDef.TileY * GameConstants.TileSize);

            var npc = new NpcEntity();
            npc.Initialize(npcDef, mapData.Dialog, worldPos);
            npc.ChunkCoord = mapCoord;
            _entityLayer.AddChild(npc);
            _activeNpcs.Add(npc);
        }
    }

    /// <summary>Remove all active NPCs.</summary>
    public void ClearActiveNpcs()
    {
        foreach (var npc in _activeNpcs)
        {
            // Nodes freed elsewhere, for example along with a parent layer, are skipped so
            // QueueFree is never called on a disposed object.
            if (GodotObject.IsInstanceValid(npc))
                npc.QueueFree();
        }
        _activeNpcs.Clear();
    }

    /// <summary>Find an NPC at a specific tile (filtered by chunk + level) for interaction.</summary>
    public NpcEntity? GetNpcAtTile(Vector2I tile, Vector2I chunkCoord, int level = -1)
    {
        foreach (var npc in _activeNpcs)
        {
            if (npc.ChunkCoord != chunkCoord) continue;
            if (npc.IsInvisible) continue;
            // A level below zero turns off the level filter.
            if (level >= 0 && npc.Level != level) continue;
            if (npc.TilePos == tile) return npc;
        }
        return null;
    }

    /// <summary>Find an NPC at a specific tile for interaction (any chunk).</summary>
    public NpcEntity? GetNpcAtTile(Vector2I tile)
    {
        foreach (var npc in _activeNpcs)
        {
            if (npc.IsInvisible) continue;
            if (npc.TilePos == tile) return npc;
        }
        return null;
    }

    /// <summary>Check if a tile is occupied by another NPC in the same chunk as the excluded NPC.</summary>
    public bool IsTileOccupiedByNpc(Vector2I tile, NpcEntity? exclude = null)
    {
        foreach (var npc in _activeNpcs)
        {
            if (npc == exclude) continue;
            // With no exclude given, ChunkCoord is compared with null and every NPC fails this
            // test, so the result is always false.
            if (npc.ChunkCoord != exclude?.ChunkCoord) continue;
            if (npc.TilePos == tile) return true;
        }
        return false;
    }

    /// <summary>Get NPC directly in front of a player tile.</summary>
    public NpcEntity? GetNpcInFrontOf(Vector2I playerTile, Vector2I facingDir, Vector2I chunkCoord, int level = -1)
    {
        // Unlike GetNpcAtTile, invisible NPCs are still found here.
        var targetTile = playerTile + facingDir;
        foreach (var npc in _activeNpcs)
        {
            if (npc.ChunkCoord != chunkCoord) continue;
            if (level >= 0 && npc.Level != level) continue;
            if (npc.TilePos == targetTile) return npc;
        }
        return null;
    }

    /// <summary>Get NPC directly in front of a player tile (any chunk).</summary>
    public NpcEntity? GetNpcInFrontOf(Vector2I playerTile, Vector2I facingDir)
    {
        var targetTile = playerTile + facingDir;
        foreach (var npc in _activeNpcs)
        {
            if (npc.TilePos == targetTile) return npc;
        }
        return null;
    }

    /// <summary>Update NPC Z-indices to match player level.</summary>
    public void UpdateNpcZForPlayerLevel(int playerLevel)
    {
        foreach (var npc in _activeNpcs)
        {
            // NPCs on the player's level are drawn at Z 5; the others use their level number as
            // their Z index.
            npc.ZIndex = npc.Level == playerLevel ? 5 : npc.Level;
        }
    }

    /// <summary>Get NPC data for a specific map coordinate.</summary>
    public MapNpcData? GetMapData(Vector2I mapCoord)
    {
        string key = $"{mapCoord.X},{mapCoord.Y}";
        return _allData.GetValueOrDefault(key);
    }

    /// <summary>Set NPC data for a specific map coordinate (world maker use).</summary>
    public void SetMapData(Vector2I mapCoord, MapNpcData data)
    {
        string key = $"{mapCoord.X},{mapCoord.Y}";
        _allData[key] = data;
    }

    /// <summary>Save all NPC data to disk (world maker use).</summary>
    public void SaveToDisk(string path)
    {
        var options = new JsonSerializerOptions { WriteIndented = true };
        string json = JsonSerializer.Serialize(_allData, options);
        using var file = FileAccess.Open(path, FileAccess.ModeFlags.Write);
        if (file == null)
        {
            GD.PrintErr($"NpcManager.SaveToDisk: cannot open {path} for writing");
            return;
        }
        file.StoreString(json);
        GD.Print($"NpcManager: Saved {_allData.Count} map entries to {path}");
    }
}
