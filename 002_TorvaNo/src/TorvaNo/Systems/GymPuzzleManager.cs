/*
 * Loads per-map puzzle definitions from a JSON object whose keys are map coordinates written as
 * "x,y", and answers tile queries against them. Load stores each definition, and BuildLookups
 * turns its coordinate lists into hash sets and dictionaries keyed by a packed tile number. Every
 * query then builds the same "x,y" key and does one lookup by map and one by tile. CheckTile picks
 * the action for a bumped tile from the map's puzzle type. ActivateSwitch and ApplySwitchState tie
 * switch flags held in EventSystem to walkability in a MapChunk.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using Godot;
using TorvaNo.Data;

namespace TorvaNo.Systems;

/// <summary>
/// Manages gym/puzzle map mechanics: ice sliding, teleport pads, spin tiles, switches.
/// Data-driven from a JSON file keyed by map coordinate.
/// </summary>
public class GymPuzzleManager
{
    /// <summary>
    /// One definition per map key. The five lookup dictionaries below share these keys but get an
    /// entry only when the definition has the matching list.
    /// </summary>
    private readonly Dictionary<string, GymPuzzleDefinition> _puzzles = new();
    private readonly Dictionary<string, HashSet<long>> _iceTileSets = new();
    private readonly Dictionary<string, HashSet<long>> _rockSets = new();
    private readonly Dictionary<string, Dictionary<long, TeleportPadData>> _padMaps = new();
    private readonly Dictionary<string, Dictionary<long, SpinTileData>> _spinMaps = new();
    private readonly Dictionary<string, Dictionary<long, SwitchData>> _switchMaps = new();
    /// <summary>
    /// A missing file, a null file handle or a null parse result leaves the manager as it was
    /// without error, so queries answer false, null or PuzzleAction.None. Calling it again adds
    /// entries or overwrites them by key.
    /// </summary>
    public void Load(string jsonPath)
    {
        if (!FileAccess.FileExists(jsonPath))
        {
            GD.Print("GymPuzzleManager: No puzzle file found, skipping");
            return;
        }

        using var file = FileAccess.Open(jsonPath, FileAccess.ModeFlags.Read);
        if (file == null) return;
        var json = file.GetAsText();
        var data = JsonSerializer.Deserialize<Dictionary<string, GymPuzzleDefinition>>(json);
        if (data == null) return;

        foreach (var (key, def) in data)
        {
            _puzzles[key] = def;
            BuildLookups(key, def);
        }
        GD.Print($"GymPuzzleManager: Loaded {_puzzles.Count} gym puzzles");
    }

    /// <summary>
    /// Tile entries with fewer than two numbers are skipped. When two pads, spin tiles or switches
    /// share a tile, the later one in the list wins.
    /// </summary>
    private void BuildLookups(string key, GymPuzzleDefinition def)
    {
        if (def.IceTiles != null)
        {
            var set = new HashSet<long>();
            foreach (var t in def.IceTiles)
            {
                if (t.Length >= 2)
                    set.Add(PackTile(t[0], t[1]));
            }
            _iceTileSets[key] = set;
        }
        if (def.Rocks != null)
        {
            var set = new HashSet<long>();
            foreach (var r in def.Rocks)
            {
                if (r.Length >= 2)
                    set.Add(PackTile(r[0], r[1]));
            }
            _rockSets[key] = set;
        }
        if (def.Pads != null)
        {
            var map = new Dictionary<long, TeleportPadData>();
            foreach (var p in def.Pads)
                map[PackTile(p.X, p.Y)] = p;
            _padMaps[key] = map;
        }
        if (def.Tiles != null)
        {
            var map = new Dictionary<long, SpinTileData>();
            foreach (var t in def.Tiles)
                map[PackTile(t.X, t.Y)] = t;
            _spinMaps[key] = map;
        }
        if (def.Switches != null)
        {
            var map = new Dictionary<long, SwitchData>();
            foreach (var s in def.Switches)
                map[PackTile(s.X, s.Y)] = s;
            _switchMaps[key] = map;
        }
    }

    /// <summary>
    /// Puts x in the bits above 16 and y, cut to an unsigned 16-bit value, in the low 16 bits. For
    /// example, tile (3, 5) packs to 3 × 65536 + 5 = 196613, and y = -1 becomes 65535.
    /// </summary>
    private static long PackTile(int x, int y) => ((long)x << 16) | (ushort)y;

    public bool HasPuzzle(Vector2I mapCoord)
        => _puzzles.ContainsKey($"{mapCoord.X},{mapCoord.Y}");

    public string GetPuzzleType(Vector2I mapCoord)
    {
        var key = $"{mapCoord.X},{mapCoord.Y}";
        return _puzzles.TryGetValue(key, out var def) ? def.Type : null;
    }

    /// <summary>
    /// False both when the map has no ice list and when the tile is not in it. IsRock works the
    /// same way against the rock set.
    /// </summary>
    public bool IsIceTile(Vector2I mapCoord, int tileX, int tileY)
    {
        var key = $"{mapCoord.X},{mapCoord.Y}";
        return _iceTileSets.TryGetValue(key, out var set) && set.Contains(PackTile(tileX, tileY));
    }

    public bool IsRock(Vector2I mapCoord, int tileX, int tileY)
    {
        var key = $"{mapCoord.X},{mapCoord.Y}";
        return _rockSets.TryGetValue(key, out var set) && set.Contains(PackTile(tileX, tileY));
    }

    /// <summary>
    /// Null means either that the map has no pad list or that no pad is on that tile. GetSpinTile
    /// and GetSwitch follow the same pattern.
    /// </summary>
    public TeleportPadData GetTeleportPad(Vector2I mapCoord, int tileX, int tileY)
    {
        var key = $"{mapCoord.X},{mapCoord.Y}";
        if (_padMaps.TryGetValue(key, out var map) && map.TryGetValue(PackTile(tileX, tileY), out var pad))
            return pad;
        return null;
    }

    public SpinTileData GetSpinTile(Vector2I mapCoord, int tileX, int tileY)
    {
        var key = $"{mapCoord.X},{mapCoord.Y}";
        if (_spinMaps.TryGetValue(key, out var map) && map.TryGetValue(PackTile(tileX, tileY), out var tile))
            return tile;
        return null;
    }

    public SwitchData GetSwitch(Vector2I mapCoord, int tileX, int tileY)
    {
        var key = $"{mapCoord.X},{mapCoord.Y}";
        if (_switchMaps.TryGetValue(key, out var map) && map.TryGetValue(PackTile(tileX, tileY), out var sw))
            return sw;
        return null;
    }

    /// <summary>
    /// Check what puzzle action is at a tile when the player bumps into it.
    /// Returns the action type and any relevant data.
    /// </summary>
    public PuzzleAction CheckTile(Vector2I mapCoord, int tileX, int tileY, Vector2I facing)
    {
        var key = $"{mapCoord.X},{mapCoord.Y}";
        if (!_puzzles.TryGetValue(key, out var def))
            return PuzzleAction.None;

        // Type strings are compared exactly, so only "ice", "teleport" and "spin" maps can return
        // an action. Any other type, or a tile with no matching feature, falls through to None.
        switch (def.Type)
        {
            case "ice":
                if (IsIceTile(mapCoord, tileX, tileY))
                {
                    // Check if there's a rock in the way (blocks the slide)
                    var behindX = tileX + facing.X;
                    // This is the tile past the ice in the facing direction. Facing right (1, 0)
                    // onto ice at (4, 2) checks for a rock at (5, 2).
                    var behindY = tileY + facing.Y;
                    if (IsRock(mapCoord, behindX, behindY))
                        return PuzzleAction.None; // Wall tile — can't move
                    return PuzzleAction.IceSlide;
                }
                break;

            case "teleport":
                if (GetTeleportPad(mapCoord, tileX, tileY) != null)
                    return PuzzleAction.Teleport;
                break;

            case "spin":
                if (GetSpinTile(mapCoord, tileX, tileY) != null)
                    return PuzzleAction.SpinForce;
                break;
        }

        return PuzzleAction.None;
    }

    /// <summary>
    /// Flips the flag, then sets the linked tiles' collision from the new state: turning a switch
    /// on clears collision, turning it off restores it (as ApplySwitchState does on entry).
    /// </summary>
    public void ActivateSwitch(SwitchData sw, MapChunk chunk)
    {
        // A switch with no flag does nothing at all, not even the collision change.
        if (string.IsNullOrEmpty(sw.Flag)) return;

        bool wasActive = EventSystem.HasFlag(sw.Flag);
        if (wasActive)
            EventSystem.ClearFlag(sw.Flag);
        else
            EventSystem.SetFlag(sw.Flag);

        // Toggle collision on linked tiles
        if (sw.ToggleTiles != null && chunk != null)
        {
            // Without a chunk only the flag changes. The tiles are made walkable later by
            // ApplySwitchState, and only if the switch is then on.
            foreach (var tile in sw.ToggleTiles)
            {
                if (tile.Length >= 2)
                    chunk.SetWalkable(tile[0], tile[1], !wasActive);
            }
        }

        GD.Print($"GymPuzzle: Switch '{sw.Flag}' toggled to {!wasActive}");
    }

    /// <summary>
    /// Apply switch state to collision when loading a map chunk.
    /// Call this when entering a gym map.
    /// </summary>
    public void ApplySwitchState(Vector2I mapCoord, MapChunk chunk)
    {
        // Only switches whose flag is set are applied, and only by making their tiles walkable.
        // Tiles of switches that are off keep whatever walkability the chunk already has.
        var key = $"{mapCoord.X},{mapCoord.Y}";
        if (!_switchMaps.TryGetValue(key, out var switches)) return;

        foreach (var (_, sw) in switches)
        {
            if (string.IsNullOrEmpty(sw.Flag)) continue;
            if (EventSystem.HasFlag(sw.Flag) && sw.ToggleTiles != null)
            {
                foreach (var tile in sw.ToggleTiles)
                {
                    if (tile.Length >= 2)
                        chunk.SetWalkable(tile[0], tile[1], true);
                }
            }
        }
    }

    /// <summary>
    /// Convert a direction string to Vector2I offset.
    /// </summary>
    public static Vector2I DirFromString(string dir) => dir?.ToLowerInvariant() switch
    {
        "up" => Vector2I.Up,
        "down" => Vector2I.Down,
        "left" => Vector2I.Left,
        "right" => Vector2I.Right,
        _ => Vector2I.Zero
    };
}
