/*
 * Holds item ball placements for each map from a JSON resource, shows the current chunk's balls as
 * sprites, and hands them out when collected. Placements are keyed by "x,y" chunk strings.
 * OnChunkChanged rebuilds the active list for one chunk and skips balls whose collection key is
 * already in the caller-owned collected set. TryCollect and TryCollectHidden remove an active ball
 * and add its key to that set. Editor methods change the in-memory data, SaveToFile writes it
 * back, and ForceRefresh rebuilds the chunk. Showcase mode overlays a marker on every placement,
 * hidden or collected.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using Godot;

namespace TorvaNo.Systems;

// ─────────────────────────────────────────────────────────────────────────────
// ItemBallDef — one item ball placement (supports multiple items per ball)
// ─────────────────────────────────────────────────────────────────────────────
public class ItemBallDef
{
    /// <summary>
    /// Tile coordinates inside the chunk; the sprite sits at TileX * TileSize + 8 pixels from the
    /// chunk's position, and likewise for Y.
    /// </summary>
    public int TileX { get; set; }
    public int TileY { get; set; }
    /// <summary>
    /// Balls that end up with no items are dropped at load time.
    /// </summary>
    public List<ItemEntry> Items { get; set; } = new();
    /// <summary>
    /// Hidden balls get no sprite, are ignored by HasItemBallAtTile and TryCollect, and can only be
    /// taken through TryCollectHidden.
    /// </summary>
    public bool Hidden { get; set; }
}

public class ItemEntry
{
    public string ItemId { get; set; } = "";
    public int Quantity { get; set; } = 1;
}

// ─────────────────────────────────────────────────────────────────────────────
// ItemBallManager
// Loads data/item_balls.json, spawns Sprite2D nodes on the world per chunk,
// and handles bump-collection.
// ─────────────────────────────────────────────────────────────────────────────
public class ItemBallManager
{
    /// <summary>
    /// Keyed by chunk coordinates as "x,y"; chunk (3,-1) becomes "3,-1".
    /// </summary>
    private readonly Dictionary<string, List<ItemBallDef>> _allBalls = new();
    /// <summary>
    /// Only the current chunk's uncollected balls; rebuilt on each chunk change.
    /// </summary>
    private readonly List<ItemBallEntity> _activeBalls = new();
    /// <summary>
    /// int.MinValue acts as a "no chunk" value, so the next OnChunkChanged never matches it and
    /// always rebuilds; Clear and ForceRefresh reset it.
    /// </summary>
    private Vector2I  _currentChunk = new(int.MinValue, int.MinValue);
    private Node2D    _parent;
    private bool      _showcaseMode;
    private readonly List<Sprite2D> _showcaseMarkers = new();

    /// <summary>
    /// Shared by every instance and read from disk at most once after a successful load.
    /// </summary>
    private static ImageTexture _pokeballTexture;

    public IReadOnlyDictionary<string, List<ItemBallDef>> AllBalls => _allBalls;
    public bool ShowcaseMode { get => _showcaseMode; set => _showcaseMode = value; }

    /// <summary>
    /// Must run before OnChunkChanged, because sprites and markers are added as children of this
    /// parent.
    /// </summary>
    public void Initialize(Node2D parent)
    {
        _parent = parent;
        LoadData();
    }

    private void LoadData()
    {
        const string path = "res://data/item_balls.json";
        // A missing file leaves the data empty without reporting an error.
        if (!Godot.FileAccess.FileExists(path)) return;

        using var file = FileAccess.Open(path, FileAccess.ModeFlags.Read);
        if (file == null) return;
        string json = file.GetAsText();
        using var doc = JsonDocument.Parse(json);
        foreach (var prop in doc.RootElement.EnumerateObject())
        {
            var balls = new List<ItemBallDef>();
            foreach (var ballEl in prop.Value.EnumerateArray())
            {
                var def = new ItemBallDef
                {
                    TileX = ballEl.GetProperty("tileX").GetInt32(),
                    TileY = ballEl.GetProperty("tileY").GetInt32(),
                    Hidden = ballEl.TryGetProperty("hidden", out var hiddenEl) && hiddenEl.GetBoolean()
                };
                // Accepts either an "items" array or a single "itemId" with an optional "quantity"
                // on the ball itself; "items" is used when both exist, and a missing quantity
                // becomes 1.
                if (ballEl.TryGetProperty("items", out var itemsEl))
                {
                    foreach (var itemEl in itemsEl.EnumerateArray())
                    {
                        def.Items.Add(new ItemEntry
                        {
                            ItemId = itemEl.GetProperty("itemId").GetString() ?? "",
                            Quantity = itemEl.TryGetProperty("quantity", out var qEl) ? qEl.GetInt32() : 1
                        });
                    }
                }
                else if (ballEl.TryGetProperty("itemId", out var itemIdEl))
                {
                    def.Items.Add(new ItemEntry
                    {
                        ItemId = itemIdEl.GetString() ?? "",
                        Quantity = ballEl.TryGetProperty("quantity", out var qEl) ? qEl.GetInt32() : 1
                    });
                }
                // Keeps only balls with at least one item, so every stored def has one.
                if (def.Items.Count > 0)
                    balls.Add(def);
            }
            _allBalls[prop.Name] = balls;
        }
        GD.Print($"[ItemBallManager] Loaded item balls for {_allBalls.Count} maps");
    }

    // ── Called when the player crosses a chunk boundary ───────────────────────
    public void OnChunkChanged(Vector2I chunkCoord, MapChunk chunk, HashSet<string> collected)
    {
        // Repeated calls for the same chunk do nothing, so sprites are not respawned while the
        // player stays in it; ForceRefresh bypasses this.
        if (chunkCoord == _currentChunk) return;
        _currentChunk = chunkCoord;

        // Old sprites are queued for freeing first, so moving to a chunk with no data leaves
        // nothing on screen.
        foreach (var entity in _activeBalls)
            entity.Sprite?.QueueFree();
        _activeBalls.Clear();
        ClearShowcaseMarkers();

        string key = $"{chunkCoord.X},{chunkCoord.Y}";
        if (!_allBalls.TryGetValue(key, out var balls)) return;
        // The coordinate is already recorded, so a null chunk leaves the active list empty until
        // the chunk changes or a refresh runs.
        if (chunk == null) return;

        foreach (var def in balls)
        {
            // Chunk (3,-1) and tile (5,7) give "3,-1_5_7". The same string is stored on the
            // entity, and the collect methods add it to the collected set.
            string collectionKey = $"{chunkCoord.X},{chunkCoord.Y}_{def.TileX}_{def.TileY}";
            if (collected.Contains(collectionKey)) continue;

            Sprite2D sprite = null;
            if (!def.Hidden)
            {
                sprite = CreatePokeballSprite();
                sprite.Position = chunk.Position + new Vector2(def.TileX * Data.GameConstants.TileSize + 8f, def.TileY * Data.GameConstants.TileSize + 8f);
                // Drawn below the showcase markers at ZIndex 15.
                sprite.ZIndex = 2;
                _parent.AddChild(sprite);
            }

            _activeBalls.Add(new ItemBallEntity
            {
                Def = def,
                Sprite = sprite,
                TilePos = new Vector2I(def.TileX, def.TileY),
                CollectionKey = collectionKey
            });
        }

        // In showcase mode, spawn markers for all item balls including hidden ones
        if (_showcaseMode)
            SpawnShowcaseMarkers(chunk);
    }

    // -------- Collect --------
    public bool HasItemBallAtTile(Vector2I tile)
    {
        // Only visible balls count; hidden ones never report a ball here.
        foreach (var entity in _activeBalls)
            if (entity.TilePos == tile && !entity.Def.Hidden)
                return true;
        return false;
    }

    public ItemBallDef TryCollect(Vector2I tile, HashSet<string> collected)
    {
        // Walks backwards so RemoveAt does not shift unvisited entries; at most one ball is taken
        // per call.
        for (int i = _activeBalls.Count - 1; i >= 0; i--)
        {
            var entity = _activeBalls[i];
            if (entity.TilePos != tile || entity.Def.Hidden) continue;

            // Recording the key makes later OnChunkChanged calls skip this ball.
            collected.Add(entity.CollectionKey);
            entity.Sprite?.QueueFree();
            _activeBalls.RemoveAt(i);
            return entity.Def;
        }
        return null;
    }

    /// <summary>
    /// Mirrors TryCollect for hidden balls; there is no sprite to free.
    /// </summary>
    public ItemBallDef TryCollectHidden(Vector2I tile, HashSet<string> collected)
    {
        for (int i = _activeBalls.Count - 1; i >= 0; i--)
        {
            var entity = _activeBalls[i];
            if (entity.TilePos != tile || !entity.Def.Hidden) continue;

            collected.Add(entity.CollectionKey);
            _activeBalls.RemoveAt(i);
            return entity.Def;
        }
        return null;
    }

    public void Clear()
    {
        foreach (var entity in _activeBalls)
            entity.Sprite?.QueueFree();
        _activeBalls.Clear();
        ClearShowcaseMarkers();
        // Resetting the coordinate makes the next OnChunkChanged rebuild even if it is for the
        // same chunk.
        _currentChunk = new Vector2I(int.MinValue, int.MinValue);
    }

    /// <summary>
    /// Re-applies showcase markers after ShowcaseMode changes, without rebuilding the collectable
    /// balls.
    /// </summary>
    public void RefreshShowcase(MapChunk chunk)
    {
        ClearShowcaseMarkers();
        if (_showcaseMode && chunk != null)
            SpawnShowcaseMarkers(chunk);
    }

    private void SpawnShowcaseMarkers(MapChunk chunk)
    {
        // Uses the stored chunk coordinate, so the chunk passed in must be the one for that
        // coordinate.
        string key = $"{_currentChunk.X},{_currentChunk.Y}";
        // Reads the full placement list, so markers also appear for balls already collected.
        if (!_allBalls.TryGetValue(key, out var balls)) return;

        foreach (var def in balls)
        {
            var marker = CreateShowcaseMarker(def.Hidden);
            marker.Position = chunk.Position + new Vector2(def.TileX * Data.GameConstants.TileSize + 8f, def.TileY * Data.GameConstants.TileSize + 8f);
            marker.ZIndex = 15;
            _parent.AddChild(marker);
            _showcaseMarkers.Add(marker);
        }
    }

    private void ClearShowcaseMarkers()
    {
        foreach (var marker in _showcaseMarkers)
            marker?.QueueFree();
        _showcaseMarkers.Clear();
    }

    private static Sprite2D CreateShowcaseMarker(bool hidden)
    {
        // A 16 by 16 square whose outer two pixels on each side (indices 0, 1, 14, 15) use the
        // border colour.
        var img = Image.CreateEmpty(16, 16, false, Image.Format.Rgba8);
        // Hidden = purple tint, visible = yellow/gold
        var fill   = hidden ? new Color(0.8f, 0.6f, 1.0f, 0.5f) : new Color(1.0f, 0.9f, 0.2f, 0.5f);
        var border = hidden ? new Color(0.6f, 0.3f, 1.0f, 0.8f) : new Color(1.0f, 0.7f, 0.0f, 0.8f);
        for (int row = 0; row < 16; row++)
            for (int col = 0; col < 16; col++)
            {
                bool isBorder = col <= 1 || col >= 14 || row <= 1 || row >= 14;
                img.SetPixel(col, row, isBorder ? border : fill);
            }
        return new Sprite2D { Texture = ImageTexture.CreateFromImage(img) };
    }

    // -------- Get balls for a specific map --------

    public List<ItemBallDef> GetBallsForMap(Vector2I coord)
    {
        string key = $"{coord.X},{coord.Y}";
        // Returns the live list, so changes to it alter the stored data; null when the map has no
        // entry.
        return _allBalls.TryGetValue(key, out var list) ? list : null;
    }

    // -------- Editor: Add ball to data --------

    public void AddBall(Vector2I coord, ItemBallDef def)
    {
        string key = $"{coord.X},{coord.Y}";
        if (!_allBalls.TryGetValue(key, out var list))
        {
            list = new List<ItemBallDef>();
            _allBalls[key] = list;
        }
        list.Add(def);
    }

    // -------- Editor: Remove ball from data --------

    public bool RemoveBall(Vector2I coord, int tileX, int tileY)
    {
        string key = $"{coord.X},{coord.Y}";
        if (!_allBalls.TryGetValue(key, out var list)) return false;
        // Removes every ball on that tile and reports whether any were removed. An emptied list
        // stays in the dictionary, but SaveToFile leaves it out.
        return list.RemoveAll(d => d.TileX == tileX && d.TileY == tileY) > 0;
    }

    // -------- Editor: Save ball data to file --------

    public void SaveToFile()
    {
        var options = new JsonSerializerOptions { WriteIndented = true };
        // The anonymous objects produce the lowercase keys that LoadData reads. Every ball is
        // written in the "items" array form with its hidden flag.
        var serializable = new Dictionary<string, List<object>>();
        foreach (var kvp in _allBalls)
        {
            var list = new List<object>();
            foreach (var def in kvp.Value)
            {
                var items = new List<object>();
                foreach (var item in def.Items)
                    items.Add(new { itemId = item.ItemId, quantity = item.Quantity });
                list.Add(new { tileX = def.TileX, tileY = def.TileY, hidden = def.Hidden, items });
            }
            if (list.Count > 0)
                serializable[kvp.Key] = list;
        }
        string json = JsonSerializer.Serialize(serializable, options);
        string path = ProjectSettings.GlobalizePath("res://data/item_balls.json");
        System.IO.File.WriteAllText(path, json);
        GD.Print($"[ItemBallManager] Saved item_balls.json ({serializable.Count} maps)");
    }

    // -------- Editor: Force refresh at current chunk --------

    public void ForceRefresh(Vector2I chunkCoord, MapChunk chunk, HashSet<string> collected)
    {
        // Clearing the stored coordinate defeats OnChunkChanged's same-chunk early return.
        _currentChunk = new Vector2I(int.MinValue, int.MinValue);
        OnChunkChanged(chunkCoord, chunk, collected);
    }

    private static Sprite2D CreatePokeballSprite()
    {
        var sprite = new Sprite2D();
        // The texture is cached after the first successful read. While the file is missing, each
        // call looks again and returns an untextured sprite.
        if (_pokeballTexture == null && Godot.FileAccess.FileExists("res://assets/sprites/items/poke-ball.png"))
        {
            using var file = FileAccess.Open("res://assets/sprites/items/poke-ball.png", FileAccess.ModeFlags.Read);
            if (file != null)
            {
                byte[] buffer = file.GetBuffer((long)file.GetLength());
                var img = new Image();
                img.LoadPngFromBuffer(buffer);
                _pokeballTexture = ImageTexture.CreateFromImage(img);
            }
        }
        if (_pokeballTexture != null)
        {
            sprite.Texture = _pokeballTexture;
            sprite.Centered = true;
            // Scales the texture to 12 pixels tall; a 24-pixel-high texture gets a scale of 0.5.
            float scale = 12f / _pokeballTexture.GetHeight();
            sprite.Scale = new Vector2(scale, scale);
            sprite.Centered = true;
            sprite.Offset = new Vector2(0f, 0f);
        }
        return sprite;
    }

    // -------- Nested entity --------

    private class ItemBallEntity
    {
        /// <summary>
        /// CollectionKey is the "x,y_tileX_tileY" string that the collect methods add to the
        /// collected set; Sprite is null for hidden balls.
        /// </summary>
        public ItemBallDef Def;
        public Sprite2D    Sprite;
        public Vector2I    TilePos;
        public string      CollectionKey;
    }
}
