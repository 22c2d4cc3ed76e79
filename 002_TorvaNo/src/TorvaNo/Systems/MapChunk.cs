using Godot;
using System;
using System.Collections.Generic;
using TorvaNo.Data;

namespace TorvaNo.Systems;

public partial class MapChunk : Node2D
{
    public MapData MapData { get; private set; }
    public MapEntry Entry { get; private set; }
    public byte[] CollisionGrid { get; private set; }
    public bool[] GrassGrid { get; private set; }
    public bool[] WaterGrid { get; private set; }
    public bool[] LedgeDownGrid { get; private set; }
    public bool[] LedgeLeftGrid { get; private set; }
    public bool[] LedgeRightGrid { get; private set; }
    public byte[] ElevationGrid { get; private set; }

    /// <summary>
    /// Static player level — set by MapManager before rendering.
    /// Controls elevation drawer z-ordering (which bridges are behind the player).
    /// </summary>
    public static int PlayerLevel { get; set; } = 0;

    public const byte TransitionBit = 32;
    public const byte LevelMask = 31;

    // Bits 31, 30, 29 of a raw GID: horizontal, vertical, diagonal (transpose) flags
    // Lower 29 bits = actual tile GID
    private const uint FlagFlipH = 0x80000000u;
    private const uint FlagFlipV = 0x40000000u;
    private const uint FlagFlipD = 0x20000000u;
    private const uint GidMask = 0x1FFFFFFFu;

    private ImageTexture _bakedBase;
    private ImageTexture _bakedWalkBehind;
    private readonly Dictionary<int, ImageTexture> _elevationTextures = new(); // level → texture
    private readonly Dictionary<int, Image> _elevationImagesForAnim = new();    // level → image (for tile animation updates)
    private readonly Dictionary<int, ElevationDrawer> _elevationDrawers = new(); // level → drawer node
    private int _tileW, _tileH, _mapPxW, _mapPxH;

    public struct AnimatedTileRecord
    {
        public int DstX;       // destination X on baked image
        public int DstY;       // destination Y on baked image
        public int AnimDefIndex;
        public int SourceImgIdx;
        public int TilesPerRow;
        public bool FlipH;
        public bool FlipV;
        public bool FlipD;
        public bool IsWalkBehind;
        public int ElevationLevel; // 0 = base, >0 = elevation image level
    }

    public struct AnimationDef
    {
        public List<TileAnimationFrame> Frames;
        public int TotalDurationMs;
    }

    private Image _bakedBaseImage;
    private Image _bakedWalkBehindImage;
    private List<AnimatedTileRecord> _animatedTiles;
    private List<AnimationDef> _uniqueAnimations;
    private int[] _currentFrameIndices;
    private List<Image> _animSourceImages;
    private WalkBehindDrawer _wbDrawer;

    /// <summary>
    /// Initializes chunk by pre-baking tilesets into ImageTextures.
    /// </summary>
    public void Initialize(MapData mapData, MapEntry entry, TilesetCache tilesetCache, Vector2 worldPosition)
    {
        MapData = mapData;
        Entry = entry;
        Name = $"Chunk_{entry.X}_{entry.Y}";
        Position = worldPosition;
        TextureFilter = TextureFilterEnum.Nearest;
        _tileW = mapData.TileWidth;
        _tileH = mapData.TileHeight;
        int mapW = mapData.Width, mapH = mapData.Height;
        CollisionGrid = new byte[mapW * mapH];
        GrassGrid = new bool[mapW * mapH];
        WaterGrid = new bool[mapW * mapH];
        LedgeDownGrid = new bool[mapW * mapH];
        LedgeLeftGrid = new bool[mapW * mapH];
        LedgeRightGrid = new bool[mapW * mapH];
        _mapPxW = mapW * _tileW;
        _mapPxH = mapH * _tileH;
        var gidLookup = new List<(int firstGid, int imageIndex, int tilesPerRow)>();
        var sourceImages = new List<Image>();

        // Build per-tileset animated tile lookup: GID → (frames, sourceImgIdx, tilesPerRow)
        var animLookup = new Dictionary<uint, (List<TileAnimationFrame> frames, int sourceImgIdx, int tilesPerRow)>();

        // First pass: bake all ground layers
        Image baseImage = null;
        Image walkBehindImage = null;
        bool hasWalkBehind = false;
        var animatedRecords = new List<AnimatedTileRecord>();
        var uniqueAnims = new List<AnimationDef>();
        var animDefMap = new Dictionary<int, int>();
        var elevationImages = new Dictionary<int, Image>();

        foreach (var tilesetRef in mapData.Tilesets)
        {
            Image procImg;
            if (tilesetRef.IsEmbedded)
                procImg = tilesetCache.GetProcessedImageForEmbedded(tilesetRef.ImageSource, tilesetRef.TransparencyColor);
            else if (string.IsNullOrEmpty(tilesetRef.Source))
                continue;
            else
                procImg = tilesetCache.GetProcessedImage(tilesetRef.Source);

            if (procImg == null)
            {
                GD.PrintErr($"  [MapChunk] Tileset FAILED: {(tilesetRef.IsEmbedded ? tilesetRef.ImageSource : tilesetRef.Source)}");
                continue;
            }
            int imgIdx = sourceImages.Count;
            sourceImages.Add(procImg);
            // Partial tiles at the right edge of a tileset image are ignored by this integer
            // division.
            int tilesPerRow = procImg.GetWidth() / _tileW;
            gidLookup.Add((tilesetRef.FirstGid, imgIdx, tilesPerRow));

            // Animations are recorded by global id (firstGid + local id), the same form the layer
            // tiles use once the flag bits are stripped.
            var animTiles = tilesetRef.IsEmbedded ? tilesetRef.AnimatedTiles : tilesetCache.GetTilesetData(tilesetRef.Source).AnimatedTiles;
            if (animTiles != null)
            {
                foreach (var (localId, frames) in animTiles)
                {
                    uint globalId = (uint)(tilesetRef.FirstGid + localId);
                    animLookup[globalId] = (frames, imgIdx, tilesPerRow);
                }
            }
        }

        // Sorted by firstGid descending so BakeLayerStatic can take the first entry whose firstGid
        // is not above the gid. For example, with tilesets starting at 1 and 257, gid 300 matches
        // 257 (local id 43) before it ever reaches 1.
        gidLookup.Sort((a, b) => b.firstGid.CompareTo(a.firstGid));

        baseImage = Image.CreateEmpty(_mapPxW, _mapPxH, false, Image.Format.Rgba8);
        walkBehindImage = Image.CreateEmpty(_mapPxW, _mapPxH, false, Image.Format.Rgba8);
        hasWalkBehind = false;

        foreach (var layerData in mapData.Layers)
        {
            // A WalkBehind layer always goes to the walk-behind image, even if it has an
            // elevation.
            bool isWB = string.Equals(layerData.Name, "WalkBehind", StringComparison.OrdinalIgnoreCase);
            int elevation = layerData.Elevation;

            // Bake tile graphics into per-layer images
            if (isWB)
            {
                BakeLayerStatic(layerData, gidLookup, sourceImages, walkBehindImage, _tileW, _tileH);
                hasWalkBehind = true;
            }
            else if (elevation > 0)
            {
                // Every elevated layer with the same level is baked into one shared image, and
                // each such image gets its own drawer.
                if (!elevationImages.TryGetValue(elevation, out var elevImg))
                {
                    elevImg = Image.CreateEmpty(_mapPxW, _mapPxH, false, Image.Format.Rgba8);
                    elevationImages[elevation] = elevImg;
                }
                BakeLayerStatic(layerData, gidLookup, sourceImages, elevImg, _tileW, _tileH);
            }
            else
            {
                BakeLayerStatic(layerData, gidLookup, sourceImages, baseImage, _tileW, _tileH);
            }

            // Collect animated tile records (deferred to _Process)
            CollectAnimatedTilesStatic(layerData, animLookup, animatedRecords, uniqueAnims, animDefMap, isWB, _tileW, _tileH, elevation);

            // Build elevation grid for elevation drawer generation
            if (layerData.HasExplicitElevation || layerData.IsTransition)
            {
                var elevGrid = ElevationGrid;
                // ElevationGrid may still be null at this point. The helper allocates it and hands
                // it back through ref.
                BuildElevationGridStatic(ref elevGrid, layerData, mapW, (byte)elevation, layerData.IsTransition);
                ElevationGrid = elevGrid;
            }

            // Build named layer grids (Collisions, Grass, Water, Ledges) — matched by name for robustness
            BuildNamedLayerGrid(layerData, mapW);
        }

        // Ground layers without explicit elevation add the ground bit (bit 0)
        // to cells that already carry elevation data.
        ApplyGroundBits(ElevationGrid, mapData.Layers, mapW, mapH);

        // Propagate water under bridges: a cell with bridge-only elevation data
        // next to a water cell is marked as water too.
        // This ensures IsTileWalkable allows surfing under bridges.
        PropagateWaterUnderBridge(WaterGrid, ElevationGrid, mapW, mapH);

        // Create ImageTextures from baked images and configure chunk
        _bakedBase = ImageTexture.CreateFromImage(baseImage);
        // Without a WalkBehind layer no texture is made, and the drawer draws nothing.
        if (hasWalkBehind)
            _bakedWalkBehind = ImageTexture.CreateFromImage(walkBehindImage);

        // Create elevation ImageTextures and drawer nodes
        foreach (var kvp in elevationImages)
        {
            int level = kvp.Key;
            var img = kvp.Value;
            _elevationTextures[level] = ImageTexture.CreateFromImage(img);
            _elevationImagesForAnim[level] = img;
        }

        // Capture for deferred _Process animation
        if (animatedRecords.Count > 0)
        {
            _animatedTiles = animatedRecords;
            _uniqueAnimations = uniqueAnims;
            _currentFrameIndices = new int[uniqueAnims.Count];
            _bakedBaseImage = baseImage;
            _bakedWalkBehindImage = hasWalkBehind ? walkBehindImage : null;
            // These lists are used as passed, not copied, so a caller must not change them
            // afterwards.
            _animSourceImages = sourceImages;
        }

        AddWalkBehindDrawer();
        AddElevationDrawers();

        // HM objects set collision bit 0 only; elevation data is left intact.
        ApplyHMCollisions();
    }

    /// <summary>
    /// Initializes from pre-baked image data (preloaded on background thread).
    /// </summary>
    public void InitializeFromPrepared(
        MapData mapData, MapEntry entry, Vector2 worldPosition,
        Image baseImage, Image walkBehindImage, bool hasWalkBehind,
        byte[] collisionGrid, bool[] grassGrid, bool[] waterGrid,
        bool[] ledgeDownGrid, bool[] ledgeLeftGrid, bool[] ledgeRightGrid,
        List<AnimatedTileRecord> animatedTiles = null,
        List<AnimationDef> uniqueAnimations = null,
        List<Image> sourceImages = null,
        byte[] elevationGrid = null,
        Dictionary<int, Image> elevationImages = null)
    {
        MapData = mapData;
        Entry = entry;
        Name = $"Chunk_{entry.X}_{entry.Y}";
        Position = worldPosition;
        TextureFilter = TextureFilterEnum.Nearest;
        _tileW = mapData.TileWidth;
        _tileH = mapData.TileHeight;
        _mapPxW = mapData.Width * _tileW;
        _mapPxH = mapData.Height * _tileH;
        CollisionGrid = collisionGrid;
        GrassGrid = grassGrid;
        WaterGrid = waterGrid;
        LedgeDownGrid = ledgeDownGrid;
        LedgeLeftGrid = ledgeLeftGrid;
        LedgeRightGrid = ledgeRightGrid;
        ElevationGrid = elevationGrid;

        _bakedBase = ImageTexture.CreateFromImage(baseImage);
        if (hasWalkBehind)
            _bakedWalkBehind = ImageTexture.CreateFromImage(walkBehindImage);

        // Create elevation textures
        if (elevationImages != null)
        {
            foreach (var kvp in elevationImages)
            {
                int level = kvp.Key;
                var img = kvp.Value;
                _elevationTextures[level] = ImageTexture.CreateFromImage(img);
                _elevationImagesForAnim[level] = img;
            }
        }

        // Restore animated tile data (already collected on background thread)
        if (animatedTiles != null && animatedTiles.Count > 0)
        {
            _animatedTiles = animatedTiles;
            _uniqueAnimations = uniqueAnimations;
            // uniqueAnimations must be non-null whenever animatedTiles is non-empty, or this line
            // throws.
            _currentFrameIndices = new int[uniqueAnimations.Count];
            _bakedBaseImage = baseImage;
            _bakedWalkBehindImage = hasWalkBehind ? walkBehindImage : null;
            _animSourceImages = sourceImages;
        }

        AddWalkBehindDrawer();
        AddElevationDrawers();
        ApplyHMCollisions();
    }

    private void AddWalkBehindDrawer()
    {
        _wbDrawer = new WalkBehindDrawer
        {
            Name = "WalkBehindDraw",
            ZIndex = ZLayers.WalkBehind, // render above player
            Chunk = this,
            TextureFilter = TextureFilterEnum.Nearest,
        };
        AddChild(_wbDrawer);
    }

    /// <summary>
    /// Creates child Node2D drawers for each elevation level.
    /// Each drawer renders the corresponding elevation texture.
    /// ZIndex is set dynamically in _Process based on player level.
    /// </summary>
    private void AddElevationDrawers()
    {
        foreach (var level in _elevationTextures.Keys)
        {
            var drawer = new ElevationDrawer
            {
                Name = $"ElevationDraw_{level}",
                Chunk = this,
                DrawerLevel = level,
                TextureFilter = TextureFilterEnum.Nearest,
            };
            AddChild(drawer);
            _elevationDrawers[level] = drawer;
        }
    }

    public static void BakeLayerStatic(TileLayerData layer,
        List<(int firstGid, int imageIndex, int tilesPerRow)> gidLookup,
        List<Image> sourceImages, Image target, int tileW, int tileH)
    {
        for (int r = 0; r < layer.Height; r++)
        {
            for (int c = 0; c < layer.Width; c++)
            {
                int srcIdx = r * layer.Width + c;
                // Cells past the end of a short tile array are treated as empty.
                if (srcIdx >= layer.Tiles.Length) continue;

                uint rawGid = layer.Tiles[srcIdx];
                // Strip flip/rotation flag bits from GID
                // GID = 0 = empty cell — skip (not tile 1)
                uint gid = rawGid & GidMask;
                if (gid == 0) continue; // no tile — skip, don't treat as Tile 1

                bool flipH = (rawGid & FlagFlipH) != 0;
                bool flipV = (rawGid & FlagFlipV) != 0;
                bool flipD = (rawGid & FlagFlipD) != 0;

                int imgIdx = -1, tilesPerRow = 0, firstGid = 0;
                foreach (var (lFirstGid, lImgIdx, lTilesPerRow) in gidLookup)
                {
                    // This takes the tileset with the highest firstGid not above the gid, which
                    // depends on gidLookup being sorted in descending order.
                    if (gid >= (uint)lFirstGid) { firstGid = lFirstGid; imgIdx = lImgIdx; tilesPerRow = lTilesPerRow; break; }
                }
                // A gid below every firstGid, or a tileset image narrower than one tile
                // (tilesPerRow 0), leaves the cell unbaked.
                if (imgIdx < 0 || tilesPerRow <= 0) continue;

                int localId = (int)gid - firstGid;
                // Worked example with 8 tiles per row and 16px tiles: local id 19 is column 3, row
                // 2, so the source is (48, 32).
                int srcX = (localId % tilesPerRow) * tileW;
                int srcY = (localId / tilesPerRow) * tileH;

                int dstX = c * tileW;
                int dstY = r * tileH;

                var src = sourceImages[imgIdx];
                // Ids past the image's last full tile are skipped rather than read out of bounds.
                if (srcX + tileW > src.GetWidth() || srcY + tileH > src.GetHeight()) continue;

                if (!flipH && !flipV && !flipD)
                {
                    // BlendRect composites over whatever earlier layers drew, so layer order in
                    // MapData.Layers sets the drawing order within one image.
                    target.BlendRect(src, new Rect2I(srcX, srcY, tileW, tileH), new Vector2I(dstX, dstY));
                }
                else
                {
                    var tile = src.GetRegion(new Rect2I(srcX, srcY, tileW, tileH));
                    // Transpose comes before the horizontal and vertical flips. This order of
                    // applying the flag bits yields rotations from the three flags, and changing
                    // it changes the resulting orientation.
                    if (flipD) tile = TransposeTile(tile);
                    if (flipH) tile.FlipX();
                    if (flipV) tile.FlipY();
                    target.BlendRect(tile, new Rect2I(0, 0, tile.GetWidth(), tile.GetHeight()), new Vector2I(dstX, dstY));
                }
            }
        }
    }

    public static void BuildBoolGridStatic(bool[] grid, TileLayerData layer, int mapWidth)
    {
        // The row count comes from the grid length, but the layer width is the source stride. A
        // layer narrower than the map reads into the next row for columns past its width.
        int mapH = grid.Length / mapWidth;
        for (int r = 0; r < mapH; r++)
        {
            for (int c = 0; c < mapWidth; c++)
            {
                int srcIdx = r * layer.Width + c;
                int dstIdx = r * mapWidth + c;
                // Only bits already false become true here. Several layers with the same name add
                // their cells together.
                if (srcIdx < layer.Tiles.Length && dstIdx < grid.Length && (layer.Tiles[srcIdx] & 0x1FFFFFFFu) != 0)
                    grid[dstIdx] = true;
            }
        }
    }

    /// <summary>
    /// Builds collision grid from named Collisions layer.
    /// Each tile sets the collision bit of the layer's elevation level (clamped to 0-4).
    /// </summary>
    public static void BuildCollisionGridStatic(byte[] grid, TileLayerData layer, int mapWidth, int elevation)
    {
        // Bits 0-4 = levels 0-4
        byte levelBit = (byte)(1 << System.Math.Clamp(elevation, 0, 4));
        int mapH = grid.Length / mapWidth;
        for (int r = 0; r < mapH; r++)
        {
            for (int c = 0; c < mapWidth; c++)
            {
                int srcIdx = r * layer.Width + c;
                int dstIdx = r * mapWidth + c;
                if (srcIdx < layer.Tiles.Length && dstIdx < grid.Length && (layer.Tiles[srcIdx] & 0x1FFFFFFFu) != 0)
                    grid[dstIdx] |= levelBit; // OR: accumulate elevated support bits too
            }
        }
    }

    private void BuildNamedLayerGrid(TileLayerData layer, int mapWidth)
    {
        MatchLayerToGrid(layer.Name, layer, mapWidth,
            CollisionGrid, GrassGrid, WaterGrid,
            LedgeDownGrid, LedgeLeftGrid, LedgeRightGrid);
    }

    /// <summary>
    /// Routes tile layer to correct gameplay grid by layer name.
    /// Used by both live bake path and cache load path to ensure identical behavior.
    /// </summary>
    public static void MatchLayerToGrid(string layerName, TileLayerData layer, int mapWidth,
        byte[] collisionGrid, bool[] grassGrid, bool[] waterGrid,
        bool[] ledgeDownGrid, bool[] ledgeLeftGrid, bool[] ledgeRightGrid)
    {
        var cmp = StringComparison.OrdinalIgnoreCase;
        if (string.Equals(layerName, "Grass", cmp))       BuildBoolGridStatic(grassGrid, layer, mapWidth);
        else if (string.Equals(layerName, "Water", cmp))  BuildBoolGridStatic(waterGrid, layer, mapWidth);
        else if (string.Equals(layerName, "Collisions", cmp)) BuildCollisionGridStatic(collisionGrid, layer, mapWidth, layer.Elevation);
        else if (string.Equals(layerName, "LedgesDown", cmp))   BuildBoolGridStatic(ledgeDownGrid, layer, mapWidth);
        else if (string.Equals(layerName, "LedgesLeft", cmp))   BuildBoolGridStatic(ledgeLeftGrid, layer, mapWidth);
        else if (string.Equals(layerName, "LedgesRight", cmp))  BuildBoolGridStatic(ledgeRightGrid, layer, mapWidth);
    }

    public static bool IsSpecialLayer(string layerName)
    {
        var cmp = StringComparison.OrdinalIgnoreCase;
        return string.Equals(layerName, "Collisions", cmp) || string.Equals(layerName, "Grass", cmp) ||
               string.Equals(layerName, "Water", cmp) || string.Equals(layerName, "LedgesDown", cmp) ||
               string.Equals(layerName, "LedgesLeft", cmp) || string.Equals(layerName, "LedgesRight", cmp);
    }

    /// <summary>
    /// Builds elevation grid from a regular graphics tile layer.
    /// Used for generating ElevationDrawer from bridge tiles.
    /// If isTransition, the cell also gets TransitionBit and the ground bit.
    /// </summary>
    public static void BuildElevationGridStatic(ref byte[] grid, TileLayerData layer, int mapWidth, byte level, bool isTransition = false)
    {
        // Bits 0-4 = levels 0-4
        if (level > 4) return; // safety
        // The row count comes from the layer, but mapWidth is used as the row stride. A layer
        // shorter than the map leaves the remaining rows at zero.
        int mapH = layer.Height;
        // The grid is created lazily on the first elevated or transition layer. Maps without one
        // keep ElevationGrid null, and the movement queries treat null as having no elevation
        // rules.
        if (grid == null) grid = new byte[mapWidth * mapH];

        byte bit = (byte)(1 << level);
        // On a transition layer every cell also gets the ground bit (1) and TransitionBit (32).
        // For example, level 2 gives 4 | 32 | 1 = 37.
        if (isTransition) bit |= TransitionBit | 1;

        for (int r = 0; r < mapH; r++)
        {
            for (int c = 0; c < mapWidth; c++)
            {
                int srcIdx = r * layer.Width + c;
                int dstIdx = r * mapWidth + c;
                if (srcIdx < layer.Tiles.Length && dstIdx < grid.Length && (layer.Tiles[srcIdx] & 0x1FFFFFFFu) != 0)
                {
                    grid[dstIdx] |= bit; // OR: accumulate, don't overwrite
                }
            }
        }
    }

    /// <summary>
    /// Sets bit 0 (ground) in ElevationGrid for cells covered by ordinary layers.
    /// Applies to layers without explicit < elevation >, without transition flag
    /// and that are not special gameplay layers (Collisions, Grass, Water, Ledges).
    /// Only cells that already carry elevation data are touched.
    /// </summary>
    public static void ApplyGroundBits(byte[] elevGrid, IList<TileLayerData> layers, int mapWidth, int mapHeight)
    {
        if (elevGrid == null) return;

        foreach (var layer in layers)
        {
            if (layer.HasExplicitElevation || layer.IsTransition || IsSpecialLayer(layer.Name))
                continue; // elevated and special layers handled separately

            int mapH = layer.Height;
            for (int r = 0; r < mapH && r < mapHeight; r++)
            for (int c = 0; c < layer.Width && c < mapWidth; c++)
            {
                int srcIdx = r * layer.Width + c;
                int dstIdx = r * mapWidth + c;
                if (srcIdx >= layer.Tiles.Length || dstIdx >= elevGrid.Length) continue;
                if ((layer.Tiles[srcIdx] & 0x1FFFFFFFu) == 0) continue; // no tile
                // Ground bits are added only where an elevated or transition layer has already
                // marked the cell. This is why ApplyGroundBits runs after the layer loop. Cells
                // with no elevation stay 0 and are handled by the plain ground rules in
                // IsTileWalkable.
                if (elevGrid[dstIdx] == 0) continue; // nothing at this cell
                elevGrid[dstIdx] |= 1; // bit 0 = ground
            }
        }
    }

    /// <summary>
    /// If a non-water cell has bridge-only elevation (no bit 0) and a cardinal neighbor
    /// is water, mark the cell as water. This makes IsTileWalkable allow surfing
    /// under bridges. Candidates are collected first so new water cells don't spread further.
    /// </summary>
    public static void PropagateWaterUnderBridge(bool[] waterGrid, byte[] elevGrid, int w, int h)
    {
        if (elevGrid == null || waterGrid == null) return;
        // Build a snapshot: which cells have bridge elevation but NOT water right now
        var candidates = new List<int>();
        for (int r = 0; r < h; r++)
        for (int c = 0; c < w; c++)
        {
            int idx = r * w + c;
            if (waterGrid[idx]) continue;
            byte e = elevGrid[idx];
            if (e == 0) continue;
            // Bridge-only: has elevation but no bit 0 (ground)
            if ((e & 1) == 0)
            {
                // Check if any cardinal neighbor has water — if so, this is deep water under bridge
                bool nearWater = (c > 0 && waterGrid[idx - 1]) ||
                    (c < w - 1 && waterGrid[idx + 1]) ||
                    (r > 0 && waterGrid[idx - w]) ||
                    (r < h - 1 && waterGrid[idx + w]);
                if (nearWater) candidates.Add(idx);
            }
        }
        foreach (var idx in candidates)
        {
            waterGrid[idx] = true;
        }
    }

    /// <summary>
    /// Collect tile animation records for a layer.
    /// Compressed: tiles sharing the same animation timeline share one AnimationDef.
    /// </summary>
    public static void CollectAnimatedTilesStatic(
        TileLayerData layer,
        Dictionary<uint, (List<TileAnimationFrame> frames, int sourceImgIdx, int tilesPerRow)> animLookup,
        List<AnimatedTileRecord> records,
        List<AnimationDef> uniqueAnims,
        Dictionary<int, int> animDefMap,
        bool isWalkBehind,
        int tileW, int tileH,
        int elevationLevel = 0)
    {
        if (animLookup.Count == 0) return;

        for (int r = 0; r < layer.Height; r++)
        {
            for (int c = 0; c < layer.Width; c++)
            {
                int srcIdx = r * layer.Width + c;
                if (srcIdx >= layer.Tiles.Length) continue;

                uint rawGid = layer.Tiles[srcIdx];
                uint gid = rawGid & 0x1FFFFFFFu;
                if (gid == 0 || !animLookup.TryGetValue(gid, out var animInfo)) continue;

                int dstX = c * tileW;
                int dstY = r * tileH;

                // Dedup: same frame timing → same animation definition
                int frameHash = GetFramesHash(animInfo.frames);
                if (!animDefMap.TryGetValue(frameHash, out int defIdx))
                {
                    defIdx = uniqueAnims.Count;
                    int total = 0;
                    foreach (var f in animInfo.frames) total += f.DurationMs;
                    uniqueAnims.Add(new AnimationDef { Frames = animInfo.frames, TotalDurationMs = total });
                    animDefMap[frameHash] = defIdx;
                }

                records.Add(new AnimatedTileRecord
                {
                    DstX = dstX, DstY = dstY,
                    AnimDefIndex = defIdx,
                    SourceImgIdx = animInfo.sourceImgIdx,
                    TilesPerRow = animInfo.tilesPerRow,
                    FlipH = (rawGid & 0x80000000u) != 0,
                    FlipV = (rawGid & 0x40000000u) != 0,
                    FlipD = (rawGid & 0x20000000u) != 0,
                    IsWalkBehind = isWalkBehind,
                    ElevationLevel = elevationLevel
                });
            }
        }
    }

    private static int GetFramesHash(List<TileAnimationFrame> frames)
    {
        // FNV-like hash over tileIds + durations to identify identical timing
        int h = frames.Count;
        // Worked value for frames [(TileId 2, 100 ms)]: h = 1, then 1*31 + 2000 + 100 = 2131. The
        // int arithmetic wraps silently on long lists.
        foreach (var f in frames) h = h * 31 + f.TileId * 1000 + f.DurationMs;
        return h;
    }

    public override void _Process(double delta)
    {
        if (_animatedTiles is null || _animatedTiles.Count == 0) return;

        long nowMs = (long)Time.GetTicksMsec();
        bool baseDirty = false, wbDirty = false;
        HashSet<int> elevDirty = null; // which elevation levels need re-upload

        // Check each unique animation for frame change
        for (int ai = 0; ai < _uniqueAnimations.Count; ai++)
        {
            var anim = _uniqueAnimations[ai];
            // TotalDurationMs of zero would throw here. Every AnimationDef is built only from
            // tiles found in animLookup, so frame lists with zero total duration must not reach
            // this point.
            int frameTime = (int)(nowMs % anim.TotalDurationMs);
            // If frameTime falls past the summed durations, which cannot happen when
            // TotalDurationMs is their sum, currentFrame stays 0.
            int acc = 0, currentFrame = 0;
            for (int fi = 0; fi < anim.Frames.Count; fi++)
            {
                acc += anim.Frames[fi].DurationMs;
                if (frameTime < acc) { currentFrame = fi; break; }
            }

            // Tiles are re-blitted and textures re-uploaded only when the frame index changes, not
            // on every _Process call.
            if (currentFrame == _currentFrameIndices[ai]) continue;
            _currentFrameIndices[ai] = currentFrame;
            int localTileId = anim.Frames[currentFrame].TileId;

            // Re-blit ALL tiles that use this animation (blind write, image still in baked memory)
            for (int ti = 0; ti < _animatedTiles.Count; ti++)
            {
                var rec = _animatedTiles[ti];
                if (rec.AnimDefIndex != ai) continue;

                Image targetImg;
                if (rec.IsWalkBehind)
                    targetImg = _bakedWalkBehindImage;
                else if (rec.ElevationLevel > 0 && _elevationImagesForAnim.TryGetValue(rec.ElevationLevel, out var _elevImg))
                    targetImg = _elevImg;
                else
                    targetImg = _bakedBaseImage;

                if (targetImg is null) continue;

                BlitAnimatedTile(rec, localTileId, targetImg, _animSourceImages, _tileW, _tileH);

                if (rec.IsWalkBehind)
                    wbDirty = true;
                else if (rec.ElevationLevel > 0)
                {
                    elevDirty ??= new HashSet<int>();
                    elevDirty.Add(rec.ElevationLevel);
                }
                else
                    baseDirty = true;
            }
        }

        if (baseDirty)
        {
            // Update re-uploads the whole image. All base tiles that changed in this call are
            // batched into one upload.
            _bakedBase.Update(_bakedBaseImage);
            QueueRedraw();
        }
        if (wbDirty && _bakedWalkBehind is not null)
        {
            _bakedWalkBehind.Update(_bakedWalkBehindImage);
            _wbDrawer?.QueueRedraw();
        }
        if (elevDirty != null)
        {
            foreach (int level in elevDirty)
            {
                if (_elevationTextures.TryGetValue(level, out var elevTex) &&
                    _elevationImagesForAnim.TryGetValue(level, out var img))
                {
                    elevTex.Update(img);
                    if (_elevationDrawers.TryGetValue(level, out var drawer))
                        drawer.QueueRedraw();
                }
            }
        }
    }

    private static void BlitAnimatedTile(AnimatedTileRecord rec, int localId,
        Image target, List<Image> sourceImages, int tileW, int tileH)
    {
        // Records from the prepared path carry indices into the supplied sourceImages list. An
        // index past its end skips the tile.
        if (rec.SourceImgIdx >= sourceImages.Count) return;
        var src = sourceImages[rec.SourceImgIdx];

        // TilesPerRow must be positive. It comes from a tileset image that is at least one tile
        // wide whenever its tiles are baked; a value of 0 would throw here.
        int srcX = (localId % rec.TilesPerRow) * tileW;
        int srcY = (localId / rec.TilesPerRow) * tileH;
        if (srcX + tileW > src.GetWidth() || srcY + tileH > src.GetHeight()) return;

        if (!rec.FlipH && !rec.FlipV && !rec.FlipD)
        {
            target.BlitRect(src, new Rect2I(srcX, srcY, tileW, tileH), new Vector2I(rec.DstX, rec.DstY));
        }
        else
        {
            var temp = src.GetRegion(new Rect2I(srcX, srcY, tileW, tileH));
            if (rec.FlipD) temp = TransposeTile(temp);
            if (rec.FlipH) temp.FlipX();
            if (rec.FlipV) temp.FlipY();
            target.BlitRect(temp, new Rect2I(0, 0, temp.GetWidth(), temp.GetHeight()), new Vector2I(rec.DstX, rec.DstY));
        }
    }

    private static Image TransposeTile(Image src)
    {
        int w = src.GetWidth();
        int h = src.GetHeight();
        // Width and height are swapped, so non-square tiles change shape when transposed.
        var dst = Image.CreateEmpty(h, w, false, src.GetFormat());
        for (int y = 0; y < h; y++)
            for (int x = 0; x < w; x++)
                dst.SetPixel(y, x, src.GetPixel(x, y));
        return dst;
    }

    public override void _EnterTree() { QueueRedraw(); }

    public override void _Draw()
    {
        if (_bakedBase is not null)
            DrawTexture(_bakedBase, Vector2.Zero);
    }

    /// <summary>
    /// Checks whether the player can stand on a tile at the given level.
    /// sourceMask is the elevation mask of the tile the player comes from.
    /// </summary>
    public bool IsTileWalkable(int tileX, int tileY, bool hasSurf = false, int playerLevel = 0, byte sourceMask = 0)
    {
        if (tileX < 0 || tileX >= MapData.Width || tileY < 0 || tileY >= MapData.Height) return false;
        int idx = tileY * MapData.Width + tileX;

        // Collision on the player's level blocks
        if ((CollisionGrid[idx] & (1 << playerLevel)) != 0) return false;

        if (ElevationGrid != null && ElevationGrid[idx] != 0)
        {
            // TransitionBit is masked off here, so only the level bits 0-4 are compared against
            // the player level.
            byte levels = (byte)(ElevationGrid[idx] & LevelMask);
            if ((levels & (1 << playerLevel)) != 0)
            {
                // Ground-level water needs surf
                if (playerLevel == 0 && WaterGrid[idx] && !hasSurf) return false;
                return true;
            }
            if (playerLevel > 0)
            {
                // Elevated player may only step here from a transition tile sharing a level
                bool fromTransition = (sourceMask & TransitionBit) != 0;
                byte sourceLevels = (byte)(sourceMask & LevelMask);
                if (!fromTransition || (levels & sourceLevels) == 0) return false;
                return true;
            }
            return false;
        }

        // No elevation data here: elevated player may only leave from a transition tile
        if (ElevationGrid != null && playerLevel > 0 && (sourceMask & TransitionBit) == 0) return false;
        if (WaterGrid[idx] && !hasSurf) return false;
        return true;
    }

    public byte GetElevationMask(int tileX, int tileY)
    {
        // Returns 1 (ground only) when there is no grid or the tile is out of bounds, so callers
        // treat such cells as plain level-0 ground.
        if (ElevationGrid == null) return 1;
        if (tileX < 0 || tileX >= MapData.Width || tileY < 0 || tileY >= MapData.Height) return 1;
        return ElevationGrid[tileY * MapData.Width + tileX];
    }

    public bool IsLedge(int tileX, int tileY, Vector2I direction)
    {
        if (tileX < 0 || tileX >= MapData.Width || tileY < 0 || tileY >= MapData.Height) return false;
        int idx = tileY * MapData.Width + tileX;
        if (direction == Vector2I.Down && LedgeDownGrid[idx]) return true;
        if (direction == Vector2I.Left && LedgeLeftGrid[idx]) return true;
        if (direction == Vector2I.Right && LedgeRightGrid[idx]) return true;
        return false;
    }

    public bool IsAnyLedge(int tileX, int tileY)
    {
        if (tileX < 0 || tileX >= MapData.Width || tileY < 0 || tileY >= MapData.Height) return false;
        int idx = tileY * MapData.Width + tileX;
        return LedgeDownGrid[idx] || LedgeLeftGrid[idx] || LedgeRightGrid[idx];
    }

    public bool IsGrass(int tileX, int tileY)
    {
        if (tileX < 0 || tileX >= MapData.Width || tileY < 0 || tileY >= MapData.Height) return false;
        return GrassGrid[tileY * MapData.Width + tileX];
    }

    public bool IsWater(int tileX, int tileY)
    {
        if (tileX < 0 || tileX >= MapData.Width || tileY < 0 || tileY >= MapData.Height) return false;
        return WaterGrid[tileY * MapData.Width + tileX];
    }

    /// <summary>
    /// Returns the level the player ends up on at a tile.
    /// Transition tiles yield their highest level; otherwise the current level is kept if present, else 0.
    /// </summary>
    public int GetElevationForTransition(int tileX, int tileY, int currentLevel)
    {
        if (ElevationGrid == null) return 0;
        if (tileX < 0 || tileX >= MapData.Width || tileY < 0 || tileY >= MapData.Height) return 0;

        byte raw = ElevationGrid[tileY * MapData.Width + tileX];
        byte levels = (byte)(raw & LevelMask);
        if ((raw & TransitionBit) != 0)
        {
            // A transition tile takes the player to its highest level. For example, raw 37 has
            // levels 0 and 2 and yields 2.
            for (int lvl = 4; lvl >= 0; lvl--)
            {
                if ((levels & (1 << lvl)) != 0) return lvl;
            }
        }
        // The current level is kept if the tile carries it. Otherwise the player drops to 0,
        // including on tiles with no elevation data.
        if ((levels & (1 << currentLevel)) != 0) return currentLevel;
        return 0;
    }

    public bool IsElevated(int tileX, int tileY)
    {
        if (ElevationGrid == null) return false;
        if (tileX < 0 || tileX >= MapData.Width || tileY < 0 || tileY >= MapData.Height) return false;
        // The ground bit is ignored, so a cell counts as elevated only if it has some level from 1
        // to 4.
        return (ElevationGrid[tileY * MapData.Width + tileX] & LevelMask & ~1) != 0;
    }

    private Vector2I ChunkCoord => new Vector2I(Entry.X, Entry.Y);

    public bool IsWaterfall(int tileX, int tileY) => false;
    public bool IsCutTree(int tileX, int tileY)
    {
        return HMObjects?.IsCutTree(ChunkCoord, tileX, tileY) == true;
    }
    public bool IsSmashRock(int tileX, int tileY)
    {
        return HMObjects?.IsSmashRock(ChunkCoord, tileX, tileY) == true;
    }
    public bool IsBoulder(int tileX, int tileY)
    {
        return HMObjects?.IsBoulder(ChunkCoord, tileX, tileY) == true;
    }
    public bool IsWhirlpool(int tileX, int tileY)
    {
        return HMObjects?.IsWhirlpool(ChunkCoord, tileX, tileY) == true;
    }

    /// <summary>
    /// Apply HM obstacle collisions from shared HMObjectManager.
    /// Every obstacle still present sets collision bit 0.
    /// Elevation is NOT cleared.
    /// </summary>
    public void ApplyHMCollisions()
    {
        if (HMObjects == null || MapData == null) return;
        var coord = ChunkCoord;
        string key = $"{coord.X},{coord.Y}";
        if (!HMObjects.AllObjects.TryGetValue(key, out var objs)) return;
        // Only objects still returned by GetObjectAt block, so obstacles already cleared leave
        // their cells walkable.
        foreach (var obj in objs)
        {
            if (obj.X < 0 || obj.X >= MapData.Width || obj.Y < 0 || obj.Y >= MapData.Height) continue;

            var diskObj = HMObjects.GetObjectAt(coord, obj.X, obj.Y);
            if (diskObj == null) continue;

            // Only set collision bit 0 — no elevation changes
            CollisionGrid[obj.Y * MapData.Width + obj.X] |= 1;
        }
    }

    public void RemoveHMObstacle(int tileX, int tileY)
    {
        if (tileX < 0 || tileX >= MapData.Width || tileY < 0 || tileY >= MapData.Height) return;
        // Higher-level collision bits from the Collisions layer are kept.
        CollisionGrid[tileY * MapData.Width + tileX] &= unchecked((byte)~1); // clear collision bit 0 only
    }

    public void MoveBoulder(int fromX, int fromY, int toX, int toY)
    {
        if (fromX < 0 || fromX >= MapData.Width || fromY < 0 || fromY >= MapData.Height) return;
        if (toX < 0 || toX >= MapData.Width || toY < 0 || toY >= MapData.Height) return;
        // Destination is blocked
        CollisionGrid[toY * MapData.Width + toX] |= 1;
    }

    public void ClearBoulderSource(int tileX, int tileY)
    {
        if (tileX < 0 || tileX >= MapData.Width || tileY < 0 || tileY >= MapData.Height) return;
        CollisionGrid[tileY * MapData.Width + tileX] &= unchecked((byte)~1); // clear collision bit 0 only
    }

    public void SetWalkable(int tileX, int tileY, bool walkable)
    {
        if (tileX < 0 || tileX >= MapData.Width || tileY < 0 || tileY >= MapData.Height) return;
        int idx = tileY * MapData.Width + tileX;
        if (walkable)
            CollisionGrid[idx] &= unchecked((byte)~1);
        else
            CollisionGrid[idx] |= 1;
    }

    // Shared HM obstacle state, set by MapManager.
    public static HMObjectManager HMObjects { get; set; } = null;

    /// <summary>
    /// Renders non-animated walk-behind (upper) tile layers above the player.
    /// </summary>
    private partial class WalkBehindDrawer : Node2D
    {
        public MapChunk Chunk;
        public override void _EnterTree() { QueueRedraw(); }
        public override void _Draw()
        {
            if (Chunk?._bakedWalkBehind is not null)
                DrawTexture(Chunk._bakedWalkBehind, Vector2.Zero);
        }
    }

    /// <summary>
    /// Child Node2D that renders one elevation level as a separate texture.
    /// Its ZIndex is updated in _Process from the player's level.
    /// All bridge levels are always visible. Lower levels have lower ZIndex.
    /// </summary>
    private partial class ElevationDrawer : Node2D
    {
        public MapChunk Chunk;
        public int DrawerLevel;
        /// <summary>
        /// -999 never equals a valid target, so the first _Process call always sets ZIndex.
        /// </summary>
        private int _lastZ = -999;

        public override void _EnterTree() { QueueRedraw(); }
        public override void _Draw()
        {
            if (Chunk != null && Chunk._elevationTextures.TryGetValue(DrawerLevel, out var tex))
                DrawTexture(tex, Vector2.Zero);
        }

        public override void _Process(double delta)
        {
            // Player never hides elevation — always visible, just controlled ordering.
            // Player at or above this level: ZIndex = level
            // Player below this level:       ZIndex = 5 + level
            int targetZ = PlayerLevel >= DrawerLevel
                ? DrawerLevel
                : 5 + DrawerLevel;
            // ZIndex is only written when the value changes, which avoids setting it every frame.
            if (_lastZ != targetZ)
            {
                ZIndex = targetZ;
                _lastZ = targetZ;
            }
        }
    }
}
