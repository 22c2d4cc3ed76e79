/*
 * Holds HM obstacle definitions for every map, loaded from a JSON object keyed by "x,y" map
 * coordinates, and tracks which were cleared or pushed during the current session. Queries check a
 * removal set keyed "x,y_tileX_tileY" before scanning a map's list, so RemoveObject hides an
 * object without deleting its definition. MoveObject changes a definition's X and Y in place and
 * remembers where it started, which ResetRemovals uses to put it back. OnChunkChanged rebuilds
 * sprites under the parent node passed to Initialize, which must run first. The editor methods
 * change the same lists that SaveToFile writes back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;
using Godot;

namespace TorvaNo.Systems;

/// <summary>
/// Manages HM obstacle objects (cut trees, smashable rocks, boulders, whirlpools) per map.
/// Objects are stored as a JSON dictionary keyed by map coordinate ("x,y").
/// Renders world-space sprites on top of chunk tiles and handles removal when HMs are used.
/// </summary>
public class HMObjectManager
{
    public enum HMObjectType { CUT_TREE, ROCKSMASH_ROCK, STRENGTH_BOULDER, WHIRLPOOL }
    public enum DropMode { None, Guaranteed, Each, One }

    /// <summary>
    /// Chance is a percentage in Each mode and a relative weight in One mode. Guaranteed mode
    /// ignores it.
    /// </summary>
    public class DropEntry
    {
        public string ItemId { get; set; } = "";
        public int Quantity { get; set; } = 1;
        public int Chance { get; set; } = 100;
    }

    public class HMObjectDef
    {
        public HMObjectType Type { get; set; }
        public int X { get; set; }
        public int Y { get; set; }
        public DropMode ItemDropMode { get; set; }
        public List<DropEntry> Drops { get; set; } = new();
    }

    private class HMObjectSprite
    {
        public int TileX;
        public int TileY;
        public Sprite2D Sprite;
    }

    private readonly Dictionary<string, List<HMObjectDef>> _allObjects = new();
    /// <summary>
    /// Holds "mapX,mapY_tileX_tileY" strings, where the tile part is the object's position at the
    /// moment it was removed.
    /// </summary>
    private readonly HashSet<string> _removedThisSession = new();
    /// <summary>
    /// Keyed by object reference, so the stored start survives later pushes of the same boulder.
    /// Only the first push records a position.
    /// </summary>
    private readonly Dictionary<HMObjectDef, (int fromX, int fromY)> _movedThisSession = new();
    /// <summary>
    /// Holds only the sprites of the chunk last passed to OnChunkChanged, which is why sprite
    /// lookups match on tile position alone.
    /// </summary>
    private readonly List<HMObjectSprite> _activeSprites = new();
    private static readonly System.Random _rng = new();
    /// <summary>
    /// Starts at int.MinValue on both axes so the first OnChunkChanged call does not match it and
    /// renders. ResetRemovals and Clear set it back to force a redraw.
    /// </summary>
    private Godot.Vector2I _currentChunk = new(int.MinValue, int.MinValue);

    /// <summary>Whether Strength has been activated this session (boulders become pushable).</summary>
    public bool StrengthActivated { get; set; }

    private Godot.Node2D _parent;

    public IReadOnlyDictionary<string, List<HMObjectDef>> AllObjects => _allObjects;

    /// <summary>
    /// Must run before OnChunkChanged, which adds its sprites to this parent.
    /// </summary>
    public void Initialize(Godot.Node2D parent)
    {
        _parent = parent;
        LoadData();
    }

    #region Data Loading

    private void LoadData()
    {
        if (!Godot.FileAccess.FileExists("res://data/hmobjects.json")) return;

        using var file = Godot.FileAccess.Open("res://data/hmobjects.json", Godot.FileAccess.ModeFlags.Read);
        if (file == null) return;
        var json = file.GetAsText();

        using var doc = JsonDocument.Parse(json);
        foreach (var mapEntry in doc.RootElement.EnumerateObject())
        {
            var key = mapEntry.Name;
            var objects = new List<HMObjectDef>();

            foreach (var item in mapEntry.Value.EnumerateArray())
            {
                // Type names must match the enum member spelling exactly, since Enum.TryParse
                // without ignoreCase is case-sensitive, and entries with an unknown type are
                // skipped. x and y are required, because GetProperty throws KeyNotFoundException
                // when they are absent.
                if (!Enum.TryParse<HMObjectType>(item.GetProperty("type").GetString() ?? "", out var type))
                    continue;

                var obj = new HMObjectDef
                {
                    Type = type,
                    X = item.GetProperty("x").GetInt32(),
                    Y = item.GetProperty("y").GetInt32()
                };

                // Parse dropMode + drops array
                if (item.TryGetProperty("dropMode", out var dmProp))
                {
                    // An unrecognised dropMode string loads as None, which RemoveObject and
                    // SaveToFile both treat as having no drops.
                    obj.ItemDropMode = (dmProp.GetString() ?? "") switch
                    {
                        "guaranteed" => DropMode.Guaranteed,
                        "each" => DropMode.Each,
                        "one" => DropMode.One,
                        _ => DropMode.None
                    };
                }

                // A drops array takes precedence. The legacy dropItemId fields are read only when
                // it is absent.
                if (item.TryGetProperty("drops", out var drops))
                {
                    foreach (var d in drops.EnumerateArray())
                    {
                        obj.Drops.Add(new DropEntry
                        {
                            ItemId = d.GetProperty("itemId").GetString() ?? "",
                            Quantity = d.TryGetProperty("quantity", out var q) ? q.GetInt32() : 1,
                            Chance = d.TryGetProperty("chance", out var c) ? c.GetInt32() : 100
                        });
                    }
                }
                else if (item.TryGetProperty("dropItemId", out var oldItemId))
                {
                    // Migrate old format → new format
                    int oldChance = item.TryGetProperty("dropChance", out var dc) ? dc.GetInt32() : 100;
                    int oldQty = item.TryGetProperty("dropQuantity", out var dq) ? dq.GetInt32() : 1;
                    // A legacy entry always becomes Each mode with a single entry, overriding any
                    // dropMode read above.
                    obj.ItemDropMode = DropMode.Each;
                    obj.Drops.Add(new DropEntry { ItemId = oldItemId.GetString() ?? "", Quantity = oldQty, Chance = oldChance });
                }

                objects.Add(obj);
            }

            // A map whose entries were all skipped still gets an empty list.
            _allObjects[key] = objects;
        }

        GD.Print($"[HMObjectManager] Loaded HM objects for {_allObjects.Count} maps");
    }

    #endregion

    #region Query Methods

    public bool IsCutTree(Godot.Vector2I chunkCoord, int tileX, int tileY)
        => HasObject(chunkCoord, tileX, tileY, HMObjectType.CUT_TREE);

    public bool IsSmashRock(Godot.Vector2I chunkCoord, int tileX, int tileY)
        => HasObject(chunkCoord, tileX, tileY, HMObjectType.ROCKSMASH_ROCK);

    public bool IsBoulder(Godot.Vector2I chunkCoord, int tileX, int tileY)
        => HasObject(chunkCoord, tileX, tileY, HMObjectType.STRENGTH_BOULDER);

    public bool IsWhirlpool(Godot.Vector2I chunkCoord, int tileX, int tileY)
        => HasObject(chunkCoord, tileX, tileY, HMObjectType.WHIRLPOOL);

    /// <summary>
    /// Returns the first object on the tile, whatever its type. Returns null if the map has no list
    /// or the tile was removed this session.
    /// </summary>
    public HMObjectDef GetObjectAt(Godot.Vector2I chunkCoord, int tileX, int tileY)
    {
        var mapKey = $"{chunkCoord.X},{chunkCoord.Y}";
        if (!_allObjects.TryGetValue(mapKey, out var objects)) return null;

        var removalKey = $"{mapKey}_{tileX}_{tileY}";
        if (_removedThisSession.Contains(removalKey)) return null;

        foreach (var obj in objects)
        {
            if (obj.X == tileX && obj.Y == tileY)
                return obj;
        }
        return null;
    }

    /// <summary>
    /// Unlike GetObjectAt, an object of a different type on the same tile counts as no match.
    /// </summary>
    private bool HasObject(Godot.Vector2I chunkCoord, int tileX, int tileY, HMObjectType type)
    {
        var mapKey = $"{chunkCoord.X},{chunkCoord.Y}";
        if (!_allObjects.TryGetValue(mapKey, out var objects)) return false;

        var removalKey = $"{mapKey}_{tileX}_{tileY}";
        if (_removedThisSession.Contains(removalKey)) return false;

        foreach (var obj in objects)
        {
            if (obj.Type == type && obj.X == tileX && obj.Y == tileY)
                return true;
        }
        return false;
    }

    #endregion

    #region Mutation Methods

    /// <summary>
    /// Remove an HM object: mark as removed in session, hide sprite, and roll for item drop.
    /// Returns the list of item drops ((itemId, quantity)) based on the object's drop mode.
    /// </summary>
    public List<(string itemId, int quantity)> RemoveObject(Godot.Vector2I chunkCoord, int tileX, int tileY)
    {
        var results = new List<(string, int)>();

        var obj = GetObjectAt(chunkCoord, tileX, tileY);
        // Drops are rolled only when the object exists, has a drop mode other than None and has at
        // least one entry. The removal below is recorded either way.
        if (obj != null && obj.ItemDropMode != DropMode.None && obj.Drops.Count > 0)
        {
            switch (obj.ItemDropMode)
            {
                case DropMode.Guaranteed:
                    foreach (var d in obj.Drops)
                        results.Add((d.ItemId, d.Quantity));
                    break;
                case DropMode.Each:
                    foreach (var d in obj.Drops)
                    {
                        // Next(100) gives 0 to 99, so Chance 100 always drops, 0 never drops, and
                        // 25 drops on 25 of the 100 possible values.
                        if (_rng.Next(100) < d.Chance)
                            results.Add((d.ItemId, d.Quantity));
                    }
                    break;
                case DropMode.One:
                    // Picks exactly one entry by weight. With chances 50, 30 and 20 the total is
                    // 100, and a roll of 65 passes 50, stops at 80 and yields the second entry. A
                    // total of zero yields nothing.
                    int totalChance = 0;
                    foreach (var d in obj.Drops) totalChance += d.Chance;
                    if (totalChance > 0)
                    {
                        int roll = _rng.Next(totalChance);
                        int acc = 0;
                        foreach (var d in obj.Drops)
                        {
                            acc += d.Chance;
                            if (roll < acc) { results.Add((d.ItemId, d.Quantity)); break; }
                        }
                    }
                    break;
            }
        }

        // Recorded even when no object was found, so anything later placed on that tile stays
        // hidden for the rest of the session.
        var removalKey = $"{chunkCoord.X},{chunkCoord.Y}_{tileX}_{tileY}";
        _removedThisSession.Add(removalKey);

        // Hide active sprite if chunk is currently displayed
        for (int i = _activeSprites.Count - 1; i >= 0; i--)
        {
            // The loop walks backwards so that RemoveAt does not skip the element that shifts into
            // the freed index.
            var os = _activeSprites[i];
            if (os.TileX == tileX && os.TileY == tileY)
            {
                os.Sprite?.QueueFree();
                _activeSprites.RemoveAt(i);
            }
        }

        return results;
    }

    /// <summary>
    /// Move an HM object (Strength boulder push). Updates the HMObjectDef and creates a Tween on the sprite.
    /// </summary>
    public void MoveObject(Godot.Vector2I chunkCoord, int fromX, int fromY, int toX, int toY,
        Godot.Vector2 chunkPosition, MapChunk chunk)
    {
        var mapKey = $"{chunkCoord.X},{chunkCoord.Y}";
        if (!_allObjects.TryGetValue(mapKey, out var objects)) return;

        // Update the data — persist from-position on first move so saves can identify the boulder
        foreach (var obj in objects)
        {
            if (obj.X == fromX && obj.Y == fromY)
            {
                // Only the first object at the source tile moves, and its start is stored on the
                // first push only. After several pushes, ResetRemovals therefore returns it to its
                // loaded position.
                if (!_movedThisSession.ContainsKey(obj))
                    _movedThisSession[obj] = (fromX, fromY);
                obj.X = toX;
                obj.Y = toY;
                break;
            }
        }

        // Move the active sprite if visible
        foreach (var os in _activeSprites)
        {
            // If the chunk is not displayed, no sprite matches and only the definition moves. The
            // next render of that chunk draws the object at its new tile.
            if (os.TileX == fromX && os.TileY == fromY)
            {
                os.TileX = toX;
                os.TileY = toY;

                if (os.Sprite != null)
                {
                    // Uses the same +8 offset per axis as OnChunkChanged, so the pushed sprite
                    // ends where a fresh render would place it.
                    var targetPos = chunkPosition + new Godot.Vector2(toX * Data.GameConstants.TileSize + 8,
                        toY * Data.GameConstants.TileSize + 8);
                    var tween = os.Sprite.CreateTween();
                    tween.TweenProperty(os.Sprite, "position", targetPos, 0.25f)
                        .SetTrans(Godot.Tween.TransitionType.Linear);

                    var capturedChunk = chunk;
                    var capturedFromX = fromX;
                    var capturedFromY = fromY;
                    // ClearBoulderSource runs for the source tile only when the 0.25 s tween
                    // finishes. When no sprite is found, it is not called at all.
                    tween.Finished += () => capturedChunk?.ClearBoulderSource(capturedFromX, capturedFromY);
                }
                break;
            }
        }
    }

    #endregion

    #region Sprite Management

    /// <summary>
    /// Called when a new chunk is displayed. Clears old HM sprites and renders new ones.
    /// </summary>
    public void OnChunkChanged(Godot.Vector2I chunkCoord, MapChunk chunk)
    {
        // Returns without redrawing whenever the coordinate matches the last one, even if a
        // different chunk object is passed.
        if (chunkCoord == _currentChunk) return;
        _currentChunk = chunkCoord;

        // Clear old sprites
        foreach (var os in _activeSprites)
            os.Sprite?.QueueFree();
        _activeSprites.Clear();

        // Old sprites are freed before the map and chunk checks, so a map without objects or a
        // null chunk leaves nothing shown.
        var mapKey = $"{chunkCoord.X},{chunkCoord.Y}";
        if (!_allObjects.TryGetValue(mapKey, out var objects)) return;
        if (chunk == null) return;

        foreach (var obj in objects)
        {
            var removalKey = $"{mapKey}_{obj.X}_{obj.Y}";
            if (_removedThisSession.Contains(removalKey)) continue;

            var sprite = CreateObstacleSprite(obj.Type);
            sprite.Position = chunk.Position +
                new Godot.Vector2(obj.X * Data.GameConstants.TileSize + 8,
                                  obj.Y * Data.GameConstants.TileSize + 8);
            sprite.ZIndex = 3;

            _parent.AddChild(sprite);
            _activeSprites.Add(new HMObjectSprite { TileX = obj.X, TileY = obj.Y, Sprite = sprite });
        }
    }

    /// <summary>
    /// These ids are passed to CharacterSpriteCache. A value outside the listed enum members falls
    /// back to the cut-tree id.
    /// </summary>
    private static int GetObstacleSpriteId(HMObjectType type) => type switch
    {
        HMObjectType.CUT_TREE => -2,
        HMObjectType.STRENGTH_BOULDER => -3,
        HMObjectType.ROCKSMASH_ROCK => -4,
        HMObjectType.WHIRLPOOL => -5,
        _ => -2
    };

    private Godot.Sprite2D CreateObstacleSprite(HMObjectType type)
    {
        var sprite = new Godot.Sprite2D();
        var spriteId = GetObstacleSpriteId(type);
        var cache = CharacterSpriteCache.Instance;
        // Without a cache instance, the sprite is returned with no texture and default scale.
        if (cache != null)
        {
            sprite.Texture = cache.GetStandingFrame(spriteId, Godot.Vector2I.Down);
            sprite.Scale = new Godot.Vector2(0.45f, 0.45f);
            if (type == HMObjectType.CUT_TREE)
            {
                sprite.Offset = new Godot.Vector2(0, -8);
                sprite.Centered = true;
            }
        }
        return sprite;
    }

    #endregion

    #region World Editor API

    // Get raw object list for a map (null if none)
    public List<HMObjectDef> GetObjectsForMap(Godot.Vector2I coord)
    {
        var mapKey = $"{coord.X},{coord.Y}";
        return _allObjects.TryGetValue(mapKey, out var objs) ? objs : null;
    }

    // Add a new object to a map (or create the map entry if needed)
    public void AddObject(Godot.Vector2I coord, HMObjectDef obj)
    {
        // Appends without checking for an existing object on the same tile.
        var mapKey = $"{coord.X},{coord.Y}";
        if (!_allObjects.TryGetValue(mapKey, out var objs))
        {
            objs = new List<HMObjectDef>();
            _allObjects[mapKey] = objs;
        }
        objs.Add(obj);
    }

    // Remove an object by tile position (editor use — no drops, just erase)
    public bool RemoveObjectDef(Godot.Vector2I coord, int tileX, int tileY)
    {
        var mapKey = $"{coord.X},{coord.Y}";
        if (!_allObjects.TryGetValue(mapKey, out var objs)) return false;
        // Erases every definition on the tile, not only the first, and returns whether any was
        // removed. It leaves the removal set and the displayed sprites untouched.
        return objs.RemoveAll(o => o.X == tileX && o.Y == tileY) > 0;
    }

    // Serialize the full _allObjects dictionary to res://data/hmobjects.json
    public void SaveToFile()
    {
        var opts = new JsonSerializerOptions { WriteIndented = true };
        var output = new Dictionary<string, List<object>>();
        foreach (var (mapKey, objs) in _allObjects)
        {
            var list = new List<object>();
            foreach (var o in objs)
            {
                // Drops are written only when the mode is not None and at least one entry exists;
                // otherwise the object is saved as type, x and y alone. X and Y are the current
                // values, so boulders pushed this session are saved at their new tiles unless
                // ResetRemovals has run.
                if (o.Drops.Count > 0 && o.ItemDropMode != DropMode.None)
                {
                    var dropList = new List<object>();
                    foreach (var d in o.Drops)
                        dropList.Add(new { itemId = d.ItemId, quantity = d.Quantity, chance = d.Chance });
                    // These mode strings match the ones LoadData parses, and Type.ToString gives
                    // the enum names that Enum.TryParse reads back.
                    var mode = o.ItemDropMode switch { DropMode.Guaranteed => "guaranteed", DropMode.Each => "each", DropMode.One => "one", _ => "" };
                    list.Add(new { type = o.Type.ToString(), x = o.X, y = o.Y, dropMode = mode, drops = dropList });
                }
                else
                    list.Add(new { type = o.Type.ToString(), x = o.X, y = o.Y });
            }
            // Maps with empty lists are left out of the file.
            if (list.Count > 0) output[mapKey] = list;
        }
        var json = JsonSerializer.Serialize(output, opts);
        System.IO.File.WriteAllText(ProjectSettings.GlobalizePath("res://data/hmobjects.json"), json);
        GD.Print($"[HMObjectManager] Saved hmobjects.json ({output.Count} maps)");
    }

    #endregion

    #region Lifecycle

    /// <summary>
    /// Reset session-scoped state (removals, moved objects and strength activation).
    /// </summary>
    public void ResetRemovals()
    {
        _removedThisSession.Clear();
        // Moved objects go back to their recorded starting tiles before the record is cleared.
        foreach (var (obj, orig) in _movedThisSession)
        {
            obj.X = orig.fromX;
            obj.Y = orig.fromY;
        }
        _movedThisSession.Clear();
        StrengthActivated = false;
        _currentChunk = new Godot.Vector2I(int.MinValue, int.MinValue);
    }

    public void Clear()
    {
        // Unlike ResetRemovals, this also frees the displayed sprites. It leaves moved objects at
        // their current tiles while dropping their recorded starts.
        foreach (var os in _activeSprites)
            os.Sprite?.QueueFree();
        _activeSprites.Clear();
        _removedThisSession.Clear();
        _movedThisSession.Clear();
        StrengthActivated = false;
        _currentChunk = new Godot.Vector2I(int.MinValue, int.MinValue);
    }

    #endregion
}
