using Godot;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;
using TorvaNo.Data;

namespace TorvaNo.Systems;

/// <summary>
/// Manages the open world: loads and positions MapChunk instances.
/// Handles chunk activation/deactivation and provides collision queries.
/// </summary>
public partial class WorldManager : Node
{
    [Signal] public delegate void MapChangedEventHandler(int x, int y, string mapName);

    [Export] public string MapsDirectory { get; set; } = "res://mixed_maps/maps";
    [Export] public string RegistryPath { get; set; } = "res://data/map_registry.json";

    private MapRegistry _registry = new();
    private TilesetCache _tilesetCache;
    private readonly Dictionary<Vector2I, MapChunk> _loadedChunks = new();
    private readonly ConcurrentDictionary<Vector2I, PreparedChunk> _preparedChunks = new();
    private readonly ConcurrentDictionary<Vector2I, byte> _loadingCoords = new();
    private readonly ConcurrentDictionary<string, MapData> _mapDataCache = new();
    private Node2D _worldRoot;
    private string _mapsDir;

    /// <summary>Data bundle produced by background thread, consumed on the main thread.</summary>
    private class PreparedChunk
    {
        public Vector2I Coord;
        public MapData MapData;
        public MapEntry Entry;
        public Vector2 WorldPos;
        public Image BaseImage;
        public Image WalkBehindImage;
        public bool HasWalkBehind;
        public byte[] CollisionGrid;
        public bool[] GrassGrid;
        public bool[] WaterGrid;
        public bool[] LedgeDownGrid;
        public bool[] LedgeLeftGrid;
        public bool[] LedgeRightGrid;
        public List<MapChunk.AnimatedTileRecord> AnimatedTiles;
        public List<MapChunk.AnimationDef> UniqueAnimations;
        public List<Image> SourceImages;
        public byte[] ElevationGrid;
        public Dictionary<int, Image> ElevationImages;
    }

    // Cardinal and diagonal neighbor offsets — allocated once, reused every RefreshLoadedChunks call
    private static readonly Vector2I[] Cardinals =
    {
        Vector2I.Up, Vector2I.Down, Vector2I.Left, Vector2I.Right
    };

    private static readonly Vector2I[] Diagonals =
    {
        new(-1, -1), new(1, -1),
        new(-1,  1), new(1,  1)
    };

    /// <summary>Current active map coordinate.</summary>
    public Vector2I CurrentMapCoord { get; private set; }

    /// <summary>World root node containing all loaded chunks. For adding encounter patches.</summary>
    public Node2D WorldRoot => _worldRoot;

    public override void _Ready()
    {
        _mapsDir = MapsDirectory;
        _tilesetCache = new TilesetCache(_mapsDir);
        _registry.Load(RegistryPath);

        _worldRoot = new Node2D { Name = "WorldRoot" };
        AddChild(_worldRoot);

        GD.Print($"WorldManager: Ready with {_registry.MapCount} maps registered");
    }

    /// <summary>Materializes chunks that were prepared in the background.</summary>
    public override void _Process(double delta)
    {
        // Drain up to 3 prepared chunks per frame to avoid hitches
        if (_preparedChunks.IsEmpty) return;
        
        var desired = ComputeDesiredChunks();
        int materialized = 0;
        foreach (var coord in desired)
        {
            if (_loadedChunks.ContainsKey(coord)) continue;
            if (_preparedChunks.TryRemove(coord, out var prepared))
            {
                MaterializeFromPrepared(prepared);
                materialized++;
                // The cap of 3 spreads node creation over several frames. If 5 chunks are ready, 3
                // are created this frame and 2 on the next one.
                if (materialized >= 3) break;
            }
        }
    }

    /// <summary>
    /// Load the world starting at a specific map coordinate.
    /// Loads the current chunk and its immediate neighbors.
    /// </summary>
    public void LoadWorldAt(Vector2I coord)
    {
        CurrentMapCoord = coord;
        RefreshLoadedChunks();
        SetActiveChunkZIndex(coord);

        var entry = _registry.GetMap(coord);
        if (entry != null)
        {
            EmitSignal(SignalName.MapChanged, coord.X, coord.Y, entry.Name);
        }
    }

    /// <summary>
    /// Called when the player's coordinate changes (crosses chunk boundary).
    /// Updates which chunks are active.
    /// </summary>
    public void OnPlayerChangedChunk(Vector2I newCoord)
    {
        if (newCoord == CurrentMapCoord) return;

        // Don't swap chunks if the player is inside an interior — the overworld
        // chunks are hidden behind it, so we'd just thrash the chunk cache.
        if (IsInterior(CurrentMapCoord)) return;

        // Lower old active chunk back to background
        if (_loadedChunks.TryGetValue(CurrentMapCoord, out var oldChunk))
            oldChunk.ZIndex = 0;

        CurrentMapCoord = newCoord;
        RefreshLoadedChunks();
        SetActiveChunkZIndex(newCoord);

        var entry = _registry.GetMap(newCoord);
        if (entry != null)
        {
            EmitSignal(SignalName.MapChanged, newCoord.X, newCoord.Y, entry.Name);
        }
    }

    /// <summary>
    /// Preload chunks in a direction the player is approaching.
    /// Called when player is near chunk edge.
    /// </summary>
    public void PreloadInDirection(Vector2I direction)
    {
        // No preloading happens inside interiors, because ComputeDesiredChunks would never ask for
        // the neighbours.
        if (IsInterior(CurrentMapCoord)) return;

        var adjacent = CurrentMapCoord + direction;
        if (!_registry.HasMap(adjacent)) return;

        // Tier 1: new edge chunk — background load
        if (!_loadedChunks.ContainsKey(adjacent))
            EnqueueBackgroundLoad(adjacent);

        // Tier 2: 1 chunk beyond the edge — background load
        var beyond = adjacent + direction;
        if (_registry.HasMap(beyond) && !_loadedChunks.ContainsKey(beyond))
            EnqueueBackgroundLoad(beyond);

        // Tier 2 extra: perpendicular edge chunks so they're ready when the set expands
        var perpOffsets = direction.X == 0
            ? new[] { new Vector2I(-1, 0), new Vector2I(1, 0) }
            : new[] { new Vector2I(0, -1), new Vector2I(0, 1) };
        foreach (var perp in perpOffsets)
        {
            var perpCoord = adjacent + perp;
            if (_registry.HasMap(perpCoord) && !_loadedChunks.ContainsKey(perpCoord))
                EnqueueBackgroundLoad(perpCoord);
        }
    }

    /// <summary>
    /// Set Z-index so the active chunk renders above background ones.
    /// </summary>
    private void SetActiveChunkZIndex(Vector2I coord)
    {
        if (_loadedChunks.TryGetValue(coord, out var chunk))
            chunk.ZIndex = 1;
    }

    /// <summary>
    /// Returns true if the given coordinate is an interior region (above the overworld).
    /// </summary>
    private bool IsInterior(Vector2I coord) => coord.X < -30;

    /// <summary>
    /// Computes which chunk coordinates should be loaded around the current player position.
    /// Always loads the current chunk + 4 cardinal neighbors.
    /// Loads diagonal chunks only when positioned at a chunk corner (both relevant axes near boundary).
    /// </summary>
    private HashSet<Vector2I> ComputeDesiredChunks()
    {
        var desired = new HashSet<Vector2I>();
        desired.Add(CurrentMapCoord);

        // Interiors are self-contained — don't pull in overworld neighbors
        if (IsInterior(CurrentMapCoord)) return desired;

        foreach (var dir in Cardinals)
        {
            var neighbor = CurrentMapCoord + dir;
            if (_registry.HasMap(neighbor))
                desired.Add(neighbor);
        }

        // Diagonal chunks: load when player is at a corner.
        // A diagonal is only considered when at least one of the diagonal's shared cardinals exists in the registry.
        // This prevents false positives for edge/coastal chunks where diagonals are always empty.
        var currentEntry = _registry.GetMap(CurrentMapCoord);
        foreach (var diag in Diagonals)
        {
            var diagCoord = CurrentMapCoord + diag;
            if (!_registry.HasMap(diagCoord)) continue;

            // Check that at least one adjacent cardinal also exists in registry
            // (ensures this is a corner location, not a coastal edge)
            var shareX = new Vector2I(CurrentMapCoord.X + diag.X, CurrentMapCoord.Y);
            var shareY = new Vector2I(CurrentMapCoord.X, CurrentMapCoord.Y + diag.Y);
            bool hasSharedCardinalNeighbor = _registry.HasMap(shareX) || _registry.HasMap(shareY);
            // A diagonal whose two shared cardinals are both absent from the registry is skipped,
            // even when the diagonal itself is registered.
            if (!hasSharedCardinalNeighbor) continue;

            // Also check proximity as a secondary filter for coastal false positives
            if (currentEntry != null)
            {
                var diagEntry = _registry.GetMap(diagCoord);
                if (diagEntry != null)
                {
                    float dx = Mathf.Abs(diagEntry.Px - currentEntry.Px);
                    float dy = Mathf.Abs(diagEntry.Py - currentEntry.Py);
                    // The diagonal is dropped if its registry position is more than 1600px from
                    // the current one on either axis. This filter is skipped when either entry is
                    // missing.
                    if (dx > 1600f || dy > 1600f) continue;
                }
            }

            desired.Add(diagCoord);
        }

        return desired;
    }

    /// <summary>
    /// Reconciles loaded chunks against the desired set:
    /// unloads out-of-range chunks, loads missing in-range chunks.
    /// </summary>
    private void RefreshLoadedChunks()
    {
        var desired = ComputeDesiredChunks();
        var toUnload = new List<Vector2I>();

        // Unload chunks that are no longer desired
        foreach (var kvp in _loadedChunks)
        {
            // The list is gathered before unloading because the dictionary cannot be changed while
            // it is being enumerated.
            if (!desired.Contains(kvp.Key))
                toUnload.Add(kvp.Key);
        }

        foreach (var coord in toUnload)
        {
            UnloadChunk(coord);
        }

        // Load order: current center first, then cardinal neighbors, then diagonals
        if (desired.Contains(CurrentMapCoord) && !_loadedChunks.ContainsKey(CurrentMapCoord))
            LoadChunkSync(CurrentMapCoord);

        foreach (var dir in Cardinals)
        {
            var neighbor = CurrentMapCoord + dir;
            if (desired.Contains(neighbor) && !_loadedChunks.ContainsKey(neighbor))
                LoadChunkSync(neighbor);
        }

        foreach (var diag in Diagonals)
        {
            var diagCoord = CurrentMapCoord + diag;
            if (desired.Contains(diagCoord) && !_loadedChunks.ContainsKey(diagCoord))
                LoadChunkSync(diagCoord);
        }
    }

    /// <summary>
    /// Load a single chunk synchronously, creating a MapChunk and adding it to the tree.
    /// </summary>
    private void LoadChunkSync(Vector2I coord)
    {
        if (_loadedChunks.ContainsKey(coord)) return;

        // If a background thread already baked this chunk, use the fast path
        if (_preparedChunks.TryRemove(coord, out var prepared))
        {
            MaterializeFromPrepared(prepared);
            return;
        }

        // Clear loading flag (may have been set by background preloader for a chunk we evicted)
        _loadingCoords.TryRemove(coord, out _);

        var entry = _registry.GetMap(coord);
        if (entry == null) return;

        string tmxPath = _mapsDir.PathJoin(entry.File);
        if (!FileAccess.FileExists(tmxPath))
        {
            GD.PrintErr($"WorldManager: TMX file not found: {tmxPath}");
            return;
        }

        // Parse TMX (cached)
        string cacheKey = $"{coord.X},{coord.Y}";
        // With GetOrAdd, two threads that race on the same key may both call the factory, but only
        // one MapData is kept and returned to both.
        var mapData = _mapDataCache.GetOrAdd(cacheKey, _ =>
        {
            var md = TmxParser.Parse(tmxPath);
            md.CoordKey = cacheKey;
            return md;
        });

        // World position from registry
        var worldPos = new Vector2(entry.Px, entry.Py);

        // Create and initialize chunk
        var chunk = new MapChunk();
        chunk.Initialize(mapData, entry, _tilesetCache, worldPos);
        _worldRoot.AddChild(chunk);

        _loadedChunks[coord] = chunk;
    }

    /// <summary>
    /// Materialize a PreparedChunk into a Godot node. Uses InitializeFromPrepared (fast path).
    /// </summary>
    private void MaterializeFromPrepared(PreparedChunk prepared)
    {
        var coord = prepared.Coord;
        // A coord loaded synchronously in the meantime wins, and this prepared data is dropped.
        if (_loadedChunks.ContainsKey(coord)) return; // already live

        var chunk = new MapChunk();
        chunk.InitializeFromPrepared(
            prepared.MapData,
            prepared.Entry,
            prepared.WorldPos,
            prepared.BaseImage,
            prepared.WalkBehindImage,
            prepared.HasWalkBehind,
            prepared.CollisionGrid,
            prepared.GrassGrid,
            prepared.WaterGrid,
            prepared.LedgeDownGrid,
            prepared.LedgeLeftGrid,
            prepared.LedgeRightGrid,
            prepared.AnimatedTiles,
            prepared.UniqueAnimations,
            prepared.SourceImages,
            prepared.ElevationGrid,
            prepared.ElevationImages);
        _worldRoot.AddChild(chunk);
        _loadedChunks[coord] = chunk;

        // If this is the active chunk, apply top z-index immediately
        if (coord == CurrentMapCoord)
            chunk.ZIndex = 1;
    }

    /// <summary>
    /// Enqueue a background load for a chunk that is not yet loaded.
    /// Parsing and baking run on a worker thread; node creation happens on the main thread.
    /// </summary>
    private void EnqueueBackgroundLoad(Vector2I coord)
    {
        // Skip if already loaded, already prepared, or currently loading
        if (_loadedChunks.ContainsKey(coord)) return;
        if (_preparedChunks.ContainsKey(coord)) return;
        // TryAdd is the atomic claim on this coord. Only the caller that wins it starts a worker,
        // so two preloads for the same coord never run at once.
        if (!_loadingCoords.TryAdd(coord, 0)) return;

        var entry = _registry.GetMap(coord);
        if (entry == null)
        {
            // The claim is released when there is no entry. Otherwise the coord would stay marked
            // as loading and every later enqueue for it would be skipped.
            _loadingCoords.TryRemove(coord, out _);
            return;
        }

        string tmxPath = _mapsDir.PathJoin(entry.File);
        string cacheKey = $"{coord.X},{coord.Y}";
        var worldPos = new Vector2(entry.Px, entry.Py);

        // No Godot nodes are created inside this task. Only Images and plain arrays are built
        // here, and the nodes are made on the main thread in _Process or LoadChunkSync.
        Task.Run(() =>
        {
            try
            {
                // 1) Parse TMX (cached)
                var mapData = _mapDataCache.GetOrAdd(cacheKey, _ =>
                {
                    var md = TmxParser.Parse(tmxPath);
                    md.CoordKey = cacheKey;
                    return md;
                });

                // 2) Bake images and grids
                var prepared = BakeChunkData(coord, mapData, entry, worldPos);

                // 3) Queue for main-thread materialization in _Process
                _preparedChunks[coord] = prepared;
            }
            catch (Exception ex)
            {
                GD.PrintErr($"WorldManager: Background preload failed for {coord}: {ex.Message}");
            }
            finally
            {
                // The flag is cleared in finally so that a failed bake can be retried by a later
                // PreloadInDirection call.
                _loadingCoords.TryRemove(coord, out _);
            }
        });
    }

    /// <summary>
    /// Data baking run from a thread pool thread.
    /// Rasterizes tiles into Images and computes collision, animations, etc.
    /// </summary>
    private PreparedChunk BakeChunkData(Vector2I coord, MapData mapData, MapEntry entry, Vector2 worldPos)
    {
        int tileW = mapData.TileWidth;
        int tileH = mapData.TileHeight;
        int imgW = mapData.Width * tileW;
        int imgH = mapData.Height * tileH;
        int mapW = mapData.Width;
        int mapH = mapData.Height;

        // Build source tileset image list
        var sourceTilesetInfo = new List<(int firstGid, int imageIndex, int columns)>();
        var sourceImages = new List<Image>();
        var tilesetLookup = new Dictionary<uint, (List<TileAnimationFrame> frames, int imageIndex, int columns)>();

        foreach (var tsRef in mapData.Tilesets)
        {
            Image srcImage;
            if (tsRef.IsEmbedded)
                srcImage = _tilesetCache.GetProcessedImageForEmbedded(tsRef.ImageSource, tsRef.TransparencyColor);
            else if (string.IsNullOrEmpty(tsRef.Source))
                continue;
            else
                srcImage = _tilesetCache.GetProcessedImage(tsRef.Source);
            if (srcImage == null) continue;

            int imgIdx = sourceImages.Count;
            sourceImages.Add(srcImage);
            // The number of columns uses the map's tile width. A 256px-wide tileset with 16px
            // tiles gives 16 columns.
            int cols = srcImage.GetWidth() / tileW;
            sourceTilesetInfo.Add((tsRef.FirstGid, imgIdx, cols));

            var animDict = tsRef.IsEmbedded ? tsRef.AnimatedTiles : _tilesetCache.GetTilesetData(tsRef.Source).AnimatedTiles;
            if (animDict != null)
            {
                foreach (var (localId, frames) in animDict)
                {
                    // A local animated tile id is turned into a global id by adding FirstGid. With
                    // FirstGid 1 and local id 5, the global id is 6.
                    uint globalId = (uint)(tsRef.FirstGid + localId);
                    tilesetLookup[globalId] = (frames, imgIdx, cols);
                }
            }
        }

        // Sort descending for firstGid lookup
        sourceTilesetInfo.Sort((a, b) => b.firstGid.CompareTo(a.firstGid));

        // Bake base image (non-WalkBehind layers)
        var baseImage = Image.CreateEmpty(imgW, imgH, false, Image.Format.Rgba8);
        var walkBehindImage = Image.CreateEmpty(imgW, imgH, false, Image.Format.Rgba8);
        bool hasWalkBehind = false;

        var collisionGrid = new byte[mapW * mapH];
        var grassGrid = new bool[mapW * mapH];
        var waterGrid = new bool[mapW * mapH];
        var ledgeDownGrid = new bool[mapW * mapH];
        var ledgeLeftGrid = new bool[mapW * mapH];
        var ledgeRightGrid = new bool[mapW * mapH];

        var animatedTiles = new List<MapChunk.AnimatedTileRecord>();
        var uniqueAnimations = new List<MapChunk.AnimationDef>();
        var uniqueAnimDict = new Dictionary<int, int>();

        byte[] elevationGrid = null;
        var elevationImages = new Dictionary<int, Image>();

        foreach (var layer in mapData.Layers)
        {
            // A layer named "WalkBehind" in any letter case is baked into the overlay image. It is
            // never placed in the base or elevation images.
            bool isWalkBehind = string.Equals(layer.Name, "WalkBehind", StringComparison.OrdinalIgnoreCase);
            int elev = layer.Elevation;
            if (isWalkBehind)
            {
                MapChunk.BakeLayerStatic(layer, sourceTilesetInfo, sourceImages, walkBehindImage, tileW, tileH);
                hasWalkBehind = true;
            }
            else if (elev > 0)
            {
                // There is one image per elevation level, created on first use. Several layers
                // with the same elevation share that image.
                if (!elevationImages.TryGetValue(elev, out var elevImg))
                {
                    elevImg = Image.CreateEmpty(imgW, imgH, false, Image.Format.Rgba8);
                    elevationImages[elev] = elevImg;
                }
                MapChunk.BakeLayerStatic(layer, sourceTilesetInfo, sourceImages, elevImg, tileW, tileH);
            }
            else
            {
                MapChunk.BakeLayerStatic(layer, sourceTilesetInfo, sourceImages, baseImage, tileW, tileH);
            }
            MapChunk.CollectAnimatedTilesStatic(layer, tilesetLookup, animatedTiles, uniqueAnimations, uniqueAnimDict, isWalkBehind, tileW, tileH, elev);
            // Build the elevation grid when the layer sets an elevation or is a transition layer
            if (layer.HasExplicitElevation || layer.IsTransition)
                MapChunk.BuildElevationGridStatic(ref elevationGrid, layer, mapW, (byte)elev, layer.IsTransition);
            MapChunk.MatchLayerToGrid(layer.Name, layer, mapW, collisionGrid, grassGrid, waterGrid,
                ledgeDownGrid, ledgeLeftGrid, ledgeRightGrid);
        }

        // These two passes must run after all the layers, because they read the finished elevation
        // and water grids.
        MapChunk.ApplyGroundBits(elevationGrid, mapData.Layers, mapW, mapH);
        MapChunk.PropagateWaterUnderBridge(waterGrid, elevationGrid, mapW, mapH);

        bool hasElevationImages = elevationImages.Count > 0;

        return new PreparedChunk
        {
            Coord = coord,
            MapData = mapData,
            Entry = entry,
            WorldPos = worldPos,
            BaseImage = baseImage,
            WalkBehindImage = walkBehindImage,
            HasWalkBehind = hasWalkBehind,
            CollisionGrid = collisionGrid,
            GrassGrid = grassGrid,
            WaterGrid = waterGrid,
            LedgeDownGrid = ledgeDownGrid,
            LedgeLeftGrid = ledgeLeftGrid,
            LedgeRightGrid = ledgeRightGrid,
            AnimatedTiles = animatedTiles.Count > 0 ? animatedTiles : null,
            UniqueAnimations = animatedTiles.Count > 0 ? uniqueAnimations : null,
            SourceImages = animatedTiles.Count > 0 ? sourceImages : null,
            ElevationGrid = elevationGrid,
            ElevationImages = hasElevationImages ? elevationImages : null
        };
    }

    /// <summary>
    /// Unload a single chunk from the scene tree.
    /// </summary>
    private void UnloadChunk(Vector2I coord)
    {
        if (!_loadedChunks.TryGetValue(coord, out var chunk)) return;
        chunk.QueueFree();
        _loadedChunks.Remove(coord);
        // Leftover prepared data is removed so that this coord is baked again if it comes back
        // into range.
        _preparedChunks.TryRemove(coord, out _); // evict stale prepared data
        // _mapDataCache is intentionally kept — avoids re-parsing unloaded chunks.
    }

    // ===== Tile Queries =====

    /// <summary>
    /// Find which chunk and local tile a world pixel position falls in.
    /// Returns the chunk coord and local tile coord, or empty if not loaded.
    /// </summary>
    public bool TryGetTileInfo(Vector2 worldPixel, out Vector2I chunkCoord, out Vector2I localTile, out MapChunk chunk)
    {
        // First check the current chunk
        if (TryGetTileInChunk(CurrentMapCoord, worldPixel, out localTile, out chunk))
        {
            chunkCoord = CurrentMapCoord;
            return true;
        }

        // Check other loaded chunks
        foreach (var kvp in _loadedChunks)
        {
            // The current chunk was already tested above, so it is skipped here. The remaining
            // chunks are visited in dictionary order, and the first hit wins where chunks overlap.
            if (kvp.Key == CurrentMapCoord) continue;
            if (TryGetTileInChunk(kvp.Key, worldPixel, out localTile, out chunk))
            {
                chunkCoord = kvp.Key;
                return true;
            }
        }

        chunkCoord = default;
        localTile = default;
        chunk = null;
        return false;
    }

    /// <summary>
    /// Like TryGetTileInfo(Vector2) but directional: when the queried position is
    /// outside the current chunk's edge AND we're moving in a cardinal direction,
    /// check only the expected adjacent chunk. This prevents diagonally-loaded
    /// interior chunks from blocking collision at map edges.
    /// </summary>
    public bool TryGetTileInfoDirectional(Vector2 worldPixel, Vector2I moveDir,
        out Vector2I chunkCoord, out Vector2I localTile, out MapChunk chunk)
    {
        // Current chunk always wins if position is inside it
        if (TryGetTileInChunk(CurrentMapCoord, worldPixel, out localTile, out chunk))
        {
            chunkCoord = CurrentMapCoord;
            return true;
        }

        // Directional: only check the expected adjacent chunk for this move direction
        var expected = CurrentMapCoord + moveDir;
        // Only the chunk in the move direction is tried. A position that lies only inside some
        // other loaded chunk gets false, and the callers of the position checks treat false as not
        // walkable.
        if (TryGetTileInChunk(expected, worldPixel, out localTile, out chunk))
        {
            chunkCoord = expected;
            return true;
        }

        chunkCoord = default;
        localTile = default;
        chunk = null;
        return false;
    }

    private bool TryGetTileInChunk(Vector2I coord, Vector2 worldPixel,
        out Vector2I localTile, out MapChunk chunk)
    {
        localTile = default;
        chunk = null;

        if (!_loadedChunks.TryGetValue(coord, out chunk))
            return false;

        var chunkLocal = worldPixel - chunk.Position;

        // The tile size is fixed at 16px here and does not use the map's TileWidth. A pixel at
        // chunk-local (-1, 20) gives tile (-1, 1), which is out of bounds.
        int tileX = Mathf.FloorToInt(chunkLocal.X / GameConstants.TileSize);
        int tileY = Mathf.FloorToInt(chunkLocal.Y / GameConstants.TileSize);

        if (tileX < 0 || tileX >= chunk.MapData.Width || tileY < 0 || tileY >= chunk.MapData.Height)
        {
            chunk = null;
            return false;
        }

        localTile = new Vector2I(tileX, tileY);
        return true;
    }

    /// <summary>
    /// Check if a world position is walkable.
    /// </summary>
    public bool IsWorldPositionWalkable(Vector2 worldPixel, bool hasSurf = false)
    {
        if (!TryGetTileInfo(worldPixel, out _, out var localTile, out var chunk))
            return false;

        return chunk.IsTileWalkable(localTile.X, localTile.Y, hasSurf);
    }

    /// <summary>
    /// Check if a world position tile is a ledge in a specific direction.
    /// </summary>
    public bool IsWorldPositionLedge(Vector2 worldPixel, Vector2I direction)
    {
        if (!TryGetTileInfo(worldPixel, out _, out var localTile, out var chunk))
            return false;

        return chunk.IsLedge(localTile.X, localTile.Y, direction);
    }

    /// <summary>
    /// Check if a world position tile is ANY ledge (any direction).
    /// </summary>
    public bool IsWorldPositionAnyLedge(Vector2 worldPixel)
    {
        if (!TryGetTileInfo(worldPixel, out _, out var localTile, out var chunk))
            return false;

        return chunk.IsAnyLedge(localTile.X, localTile.Y);
    }

    /// <summary>
    /// Get a loaded chunk by coordinate.
    /// </summary>
    public MapChunk GetChunk(Vector2I coord)
    {
        _loadedChunks.TryGetValue(coord, out var chunk);
        return chunk;
    }

    /// <summary>Get all loaded chunks.</summary>
    public IEnumerable<KeyValuePair<Vector2I, MapChunk>> GetLoadedChunks() => _loadedChunks;

    /// <summary>Get the current map entry.</summary>
    public MapEntry GetCurrentMapEntry() => _registry.GetMap(CurrentMapCoord);

    /// <summary>Get a specific map entry.</summary>
    public MapEntry GetMapEntry(Vector2I coord) => _registry.GetMap(coord);

    /// <summary>Get encounter data from current chunk's map properties.</summary>
    public MapEncounterData GetCurrentEncounterData()
    {
        var chunk = GetChunk(CurrentMapCoord);
        if (chunk?.MapData?.Properties == null) return null;
        return TmxParser.BuildEncounterData(chunk.MapData.Properties);
    }

    /// <summary>
    /// Instantly warp to an interior coordinate (no exterior fade-out).
    /// Unloads all overworld chunks so they don't bleed through the interior.
    /// </summary>
    public void WarpToInterior(Vector2I interiorCoord)
    {

        // Unload every overworld chunk — interior is self-contained
        foreach (var c in new List<Vector2I>(_loadedChunks.Keys))
            UnloadChunk(c);

        CurrentMapCoord = interiorCoord;
        // Only the interior chunk is loaded, and its ZIndex is left as set at creation.
        // MaterializeFromPrepared raises it only when that path is the one taken.
        LoadChunkSync(interiorCoord);

        var entry = _registry.GetMap(interiorCoord);
        if (entry != null)
            EmitSignal(SignalName.MapChanged, interiorCoord.X, interiorCoord.Y, entry.Name);
    }

    /// <summary>
    /// Unloads all interior chunks and reloads the overworld.
    /// </summary>
    public void ReturnToOverworld(Vector2I overworldCoord)
    {
        // Unload all interior chunks
        foreach (var c in new List<Vector2I>(_loadedChunks.Keys))
            UnloadChunk(c);

        // Load the overworld (includes surrounding chunks)
        LoadWorldAt(overworldCoord);
    }
}
