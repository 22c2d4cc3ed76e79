/*
 * Shows one region's map scaled into a fixed 480x202 area, lets the player move a square cursor
 * with the keys or the mouse, and raises DestinationSelected for an unlocked city under the cursor
 * before popping the screen. Region layouts come from a static JSON config keyed by region name.
 * LoadRegion rebuilds all per-region state: scale and offsets, a downscaled RGBA copy of the
 * image, the city and route lists, a per-pixel ownership mask and the cursor. Each cursor move
 * runs UpdateNearest, which picks the city whose rectangle holds the cursor (routes only when no
 * city does) and repaints the reddish city pixels when the highlighted city changes. OnPushed must
 * load the config and build the UI before LoadRegion, which writes into the labels and the map
 * container.
 */
using Godot;
using System;
using System.Collections.Generic;
using System.Linq;
using TorvaNo.Data;

namespace TorvaNo.UI;

/// <summary>
/// Fly destination map screen.
/// Square box cursor + pixel-perfect city detection via pixel mask.
/// A "city" = area covered by pixels in the fly-spot color (reddish, Red channel dominant).
/// Each pixel is assigned to the NEAREST fly spot center.
/// </summary>
public partial class FlyMapScreen : UIScreen
{
    /// <summary>
    /// Raised with the chosen city's data just before the screen pops; never raised in view-only
    /// mode or for locked cities.
    /// </summary>
    public event Action<FlySpotData> DestinationSelected;

    /// <summary>
    /// Holds "mapX,mapY" strings; a city counts as unlocked when the same string built from its
    /// config map coordinates is present.
    /// </summary>
    private readonly HashSet<string> _unlockedKeys = new();
    /// <summary>
    /// A city whose mapX/mapY equal this chunk is marked as the current location.
    /// </summary>
    private readonly Vector2I _currentChunk;
    private readonly bool _debugUnlockAll;
    private readonly bool _viewOnly;
    /// <summary>
    /// Index into RegionNames of the region on display; Q/E move it with wrap-around.
    /// </summary>
    private int _regionIndex;
    /// <summary>
    /// Region guessed from the player's chunk at construction; only used to star and colour the
    /// region label green.
    /// </summary>
    private int _playerRegionIndex;

    /// <summary>
    /// Order sets the Q/E cycle and the indices GuessRegion returns; the names are also the keys
    /// looked up in the config.
    /// </summary>
    private static readonly string[] RegionNames = { "kanto", "johto", "hoenn", "sinnoh" };

    private Control _mapContainer;
    private Sprite2D _mapSprite;
    private Label _regionLabel;
    private Label _cityNameLabel;
    private ColorRect _cityNameBg;
    /// <summary>
    /// Accumulates frame time; each time it reaches 0.3 s the cursor outline toggles visibility.
    /// </summary>
    private double _blinkTimer;

    // Cursor
    private const float CursorSpeed = 120f;
    /// <summary>
    /// Cursor centre in _mapContainer local coordinates, kept inside the drawn map by ClampCursor.
    /// </summary>
    private Vector2 _cursorPos;
    private const float CursorSize = 14f;
    private const float CursorBorder = 2f;
    /// <summary>
    /// Four thin rects forming a hollow square; freed and recreated on every region load.
    /// </summary>
    private ColorRect _cursorTop, _cursorBottom, _cursorLeft, _cursorRight;

    private static readonly Color CursorColor = new(1f, 1f, 0.2f, 0.9f);
    private bool _blinkOn = true;

    // Map area within screen body (y=40, h=202, x=0, w=480)
    private const float MapAreaY = 40f;
    private const float MapAreaH = 202f;
    private const float MapAreaW = 480f;

    // Computed per-region layout
    private float _scale;
    /// <summary>
    /// Offsets centre the scaled map inside the map area, and _scale maps source-image pixels to
    /// container pixels; see LoadRegion for a worked example.
    /// </summary>
    private float _offsetX;
    private float _offsetY;
    private float _mapW;
    private float _mapH;

    // Pixel mask
    private byte[] _baseData;     // Original RGBA pixels at screen resolution
    /// <summary>
    /// Indexed as py * _maskW + px, the same pixel order as _baseData divided by 4.
    /// </summary>
    private int[] _cityMask;      // Per-pixel: index of which MapDot owns it (-1 = none)
    /// <summary>
    /// Mask dimensions equal the truncated scaled map size and match the sprite texture size.
    /// </summary>
    private int _maskW;
    private int _maskH;

    // Nearest dot/route for color feedback
    private int _nearestDotIndex = -1;
    private int _nearestRouteIndex = -1;
    /// <summary>
    /// Dot index last used to paint the texture; -2 never equals a real _nearestDotIndex (including
    /// -1), so the first comparison after a load always repaints.
    /// </summary>
    private int _lastColoredHover = -2;

    // Dots loaded per region
    private List<MapDot> _dots = new();
    private List<MapRoute> _routes = new();

    /// <summary>
    /// One per enabled city; position and rectangle are in container coordinates, the rectangle
    /// being a hit area centred on ScreenPos.
    /// </summary>
    private class MapDot
    {
        public FlySpotData Spot;
        public Vector2 ScreenPos;
        public float ScreenRectW;
        public float ScreenRectH;
        public bool IsUnlocked;
        public bool IsCurrentLoc;
    }

    /// <summary>
    /// Routes are only named on hover and drawn as a small marker; they can never be flown to.
    /// </summary>
    private class MapRoute
    {
        public string Name;
        public Vector2 ScreenPos;
        public float ScreenRectW;
        public float ScreenRectH;
        public ColorRect DotRect;
    }

    // ── Config ──

    public class RegionConfig
    {
        /// <summary>
        /// Lowercase property names must match the JSON keys, since System.Text.Json matches names
        /// case-sensitively by default; width and height are the source image size used for
        /// scaling.
        /// </summary>
        public string image { get; set; }
        public int width { get; set; }
        public int height { get; set; }
        public List<CityConfig> cities { get; set; } = new();
        public List<RouteConfig> routes { get; set; } = new();
    }

    public class CityConfig
    {
        public string name { get; set; }
        public int imgX { get; set; }
        public int imgY { get; set; }
        /// <summary>
        /// mapX/mapY form the unlock key and the current-location match, imgX/imgY place the city
        /// on the region image, and tileX/tileY are only passed through in FlySpotData.
        /// </summary>
        public int mapX { get; set; }
        public int mapY { get; set; }
        public int tileX { get; set; }
        public int tileY { get; set; }
        /// <summary>
        /// Disabled cities are skipped entirely: no dot, no mask pixels, no label.
        /// </summary>
        public bool enabled { get; set; } = true;
        /// <summary>
        /// Hit rectangle in source-image pixels; LoadRegion multiplies it by _scale.
        /// </summary>
        public int rectW { get; set; } = 80;
        public int rectH { get; set; } = 60;
    }

    public class RouteConfig
    {
        public string name { get; set; }
        public int imgX { get; set; }
        public int imgY { get; set; }
        public int rectW { get; set; } = 60;
        public int rectH { get; set; } = 40;
    }

    /// <summary>
    /// Shared by all instances; null until a LoadConfig call succeeds.
    /// </summary>
    public static Dictionary<string, RegionConfig> Config => _config;
    private static Dictionary<string, RegionConfig> _config;

    // ── Init ──

    public FlyMapScreen(List<FlySpotData> unlockedSpots, Vector2I currentChunk, bool debugUnlockAll = false, bool viewOnly = false)
    {
        _currentChunk = currentChunk;
        _debugUnlockAll = debugUnlockAll;
        _viewOnly = viewOnly;
        // Only map coordinates are kept, so two spots with equal coordinates count once.
        foreach (var s in unlockedSpots)
            _unlockedKeys.Add($"{s.MapX},{s.MapY}");

        _playerRegionIndex = GuessRegion(currentChunk.X, currentChunk.Y);
        _regionIndex = _playerRegionIndex;
    }

    public override void OnPushed()
    {
        // LoadConfig runs on every push, so edits to the JSON file show up the next time the
        // screen opens.
        LoadConfig();
        BuildUI();
        LoadRegion();
        SetChildrenMouseIgnore();
    }

    /// <summary>
    /// If the file is missing or can't be opened, _config keeps whatever value it already had.
    /// </summary>
    public static void LoadConfig()
    {
        string path = "res://data/fly_locations.json";
        if (!FileAccess.FileExists(path)) { GD.PrintErr("[FlyMapScreen] fly_locations.json not found"); return; }
        using var file = FileAccess.Open(path, FileAccess.ModeFlags.Read);
        if (file is null) { GD.PrintErr("[FlyMapScreen] Could not open fly_locations.json"); return; }
        string json = file.GetAsText();
        _config = System.Text.Json.JsonSerializer.Deserialize<Dictionary<string, RegionConfig>>(json);
    }

    public static void ReloadConfig()
    {
        // Clearing first means a failed load leaves no region data rather than the previous
        // config.
        _config = null;
        LoadConfig();
    }

    // ── Input ──

    public override void HandleInput(InputEvent @event)
    {
        if (@event is InputEventMouseMotion)
        {
            // Mouse motion jumps the cursor straight to the pointer, then follows the same
            // clamp/hover/position steps as keyboard movement.
            _cursorPos = _mapContainer.GetLocalMousePosition();
            ClampCursor();
            UpdateNearest();
            PositionCursor(_cursorPos);
            return;
        }

        if (@event is InputEventMouseButton mb && mb.Pressed && mb.ButtonIndex == MouseButton.Left)
        {
            TryFly();
            return;
        }

        // Closing with cancel never raises DestinationSelected.
        if (@event.IsActionPressed("cancel"))
        {
            UIManager.Instance.PopScreen();
            return;
        }

        // Unlike the branches above, this one does not return, so the same event still goes
        // through the Q/E check below.
        if (@event.IsActionPressed("interact"))
        {
            TryFly();
        }

        // Q/E region switching
        if (@event is InputEventKey ie && ie.Pressed && !ie.Echo)
        {
            if (ie.PhysicalKeycode == Key.Q || ie.PhysicalKeycode == Key.Bracketleft)
            {
                // Adding Length before the modulo keeps the index non-negative: from 0, (0 - 1 +
                // 4) % 4 = 3.
                _regionIndex = (_regionIndex - 1 + RegionNames.Length) % RegionNames.Length;
                LoadRegion();
            }
            else if (ie.PhysicalKeycode == Key.E || ie.PhysicalKeycode == Key.Bracketright)
            {
                _regionIndex = (_regionIndex + 1) % RegionNames.Length;
                LoadRegion();
            }
        }
    }

    public override void _Process(double delta)
    {
        base._Process(delta);
        _blinkTimer += delta;
        if (_blinkTimer >= 0.3)
        {
            _blinkTimer = 0;
            _blinkOn = !_blinkOn;
            SetCursorVisible(_blinkOn);
        }

        // Movement is polled every frame from held actions, independent of HandleInput.
        Vector2 dir = Vector2.Zero;
        if (Input.IsActionPressed("move_left")) dir.X -= 1;
        if (Input.IsActionPressed("move_right")) dir.X += 1;
        if (Input.IsActionPressed("move_up")) dir.Y -= 1;
        if (Input.IsActionPressed("move_down")) dir.Y += 1;

        if (dir != Vector2.Zero)
        {
            // Normalizing keeps diagonals at the same 120 px/s; at 60 fps that is 2 px per frame.
            _cursorPos += dir.Normalized() * CursorSpeed * (float)delta;
            ClampCursor();
            UpdateNearest();
            PositionCursor(_cursorPos);
        }
    }

    // ── UI Setup ──

    private void BuildUI()
    {
        ApplyScreenBackground();

        _regionLabel = UITheme.CreateLabel("", 8);
        _regionLabel.AddThemeColorOverride("font_color", UITheme.AccentGold);

        var panel = CreateHeaderBar(_viewOnly ? "TOWN MAP" : "FLY");
        // Right-aligned in a 130-px box ending 10 px before the header bar's right edge.
        _regionLabel.Position = new Vector2(panel.Size.X - 140f, 8f);
        _regionLabel.Size = new Vector2(130f, CursorSize);
        _regionLabel.HorizontalAlignment = HorizontalAlignment.Right;
        panel.AddChild(_regionLabel);

        // Hidden until the cursor is over a city or route; ShowLabel resizes and re-centres it
        // each time.
        _cityNameBg = new ColorRect
        {
            Color = new Color(UITheme.PanelBg, 0.9f),
            Position = new Vector2(160f, 11f),
            Size = new Vector2(160f, 16f),
            ZIndex = 20, Visible = false
        };
        AddChild(_cityNameBg);

        _cityNameLabel = UITheme.CreateLabel("", 12);
        _cityNameLabel.Position = new Vector2(165f, 12f);
        _cityNameLabel.ZIndex = 21;
        _cityNameLabel.AddThemeColorOverride("font_color", Colors.White);
        _cityNameLabel.Visible = false;
        AddChild(_cityNameLabel);

        // ClipContents stops the cursor, markers and sprite from drawing outside the 480x202 area.
        _mapContainer = new Control
        {
            Position = new Vector2(0, MapAreaY),
            Size = new Vector2(MapAreaW, MapAreaH),
            ClipContents = true,
        };
        AddChild(_mapContainer);

        CreateFooterHints(_viewOnly ? "Q/E Region   ←↑→↓ Move   X Close" : "Q/E Region   ←↑→↓ Move   Z Fly   X Cancel");
    }

    private void LoadRegion()
    {
        // Teardown comes first, so every exit below leaves the screen in a consistent empty state.
        _dots.Clear();
        foreach (var r in _routes) r.DotRect?.QueueFree();
        _routes.Clear();
        DestroyCursor();
        _nearestDotIndex = -1;
        _nearestRouteIndex = -1;
        _lastColoredHover = -2;

        // Clearing the buffers makes ApplyMapColors a no-op if loading stops early.
        _baseData = null;
        _cityMask = null;
        _mapSprite?.QueueFree();
        _mapSprite = null;
        // QueueFree defers deletion, so the old nodes disappear at the end of the frame rather
        // than at once.
        foreach (var child in _mapContainer.GetChildren())
            child.QueueFree();

        string regionName = RegionNames[_regionIndex];
        bool isCurrentRegion = _regionIndex == _playerRegionIndex;
        _regionLabel.Text = isCurrentRegion
            ? $"◀ {regionName.ToUpperInvariant()} ★ ▶"
            : $"◀ {regionName.ToUpperInvariant()} ▶";
        _regionLabel.AddThemeColorOverride("font_color",
            isCurrentRegion ? new Color(0.4f, 1f, 0.5f) : UITheme.AccentGold);

        // On any early return the region stays empty and no cursor exists; PositionCursor and
        // SetCursorVisible then do nothing.
        if (_config == null || !_config.TryGetValue(regionName, out var rc)) return;

        string src = "res://" + rc.image;
        if (!FileAccess.FileExists(src))
        {
            GD.PrintErr($"[FlyMapScreen] File not found: {rc.image}");
            return;
        }
        using var file = FileAccess.Open(src, FileAccess.ModeFlags.Read);
        if (file is null) return;
        // The whole file is read as bytes and decoded as PNG, so the configured image must be a
        // PNG.
        byte[] bytes = file.GetBuffer((long)file.GetLength());
        var img = new Godot.Image();
        var err = img.LoadPngFromBuffer(bytes);
        if (err != Error.Ok) { GD.PrintErr($"[FlyMapScreen] Failed to load {rc.image}: {err}"); return; }

        var fullTexture = ImageTexture.CreateFromImage(img);

        // Scale to fit within the map area
        float scaleX = MapAreaW / rc.width;
        float scaleY = MapAreaH / rc.height;
        // Example: a 240x160 image gives scaleX 2 and scaleY 1.2625, so _scale is 1.2625, the map
        // is 303x202, _offsetX is 88.5 and _offsetY is 0.
        _scale = Mathf.Min(scaleX, scaleY);

        _mapW = rc.width * _scale;
        _mapH = rc.height * _scale;
        _offsetX = (MapAreaW - _mapW) / 2f;
        _offsetY = (MapAreaH - _mapH) / 2f;

        // Build the screen-sized image for click detection and store base pixels
        _maskW = (int)_mapW;
        // Truncation can make the mask and texture up to one pixel smaller than _mapW/_mapH.
        _maskH = (int)_mapH;
        var screenImg = fullTexture.GetImage();
        // Nearest interpolation copies source colours without blending, so the red thresholds test
        // real palette colours.
        screenImg.Resize(_maskW, _maskH, Godot.Image.Interpolation.Nearest);
        // Rgba8 fixes 4 bytes per pixel, which every mask and recolour index relies on (pi = index
        // * 4).
        screenImg.Convert(Godot.Image.Format.Rgba8);

        // Store original pixels for recoloring
        _baseData = screenImg.GetData();

        // Pre-compute initial focus position
        var initialPos = new Vector2(_offsetX + _mapW / 2f, _offsetY + _mapH / 2f);
        // Start position: the current location if present; otherwise the last unlocked city in
        // config order; otherwise the map centre.
        int currentLocIdx = -1;

        foreach (var city in rc.cities)
        {
            if (!city.enabled) continue;
            string key = $"{city.mapX},{city.mapY}";
            bool unlocked = _debugUnlockAll || _unlockedKeys.Contains(key);
            bool isCurrent = _currentChunk.X == city.mapX && _currentChunk.Y == city.mapY;

            var screenPos = ImageToScreen(city.imgX, city.imgY);
            float rectW = city.rectW * _scale;
            float rectH = city.rectH * _scale;

            var spot = new FlySpotData
            {
                Name = city.name, MapX = city.mapX, MapY = city.mapY,
                TileX = city.tileX, TileY = city.tileY
            };

            // Mask values and the nearest-dot indices refer to this position in _dots.
            int dotIndex = _dots.Count;
            _dots.Add(new MapDot
            {
                Spot = spot, ScreenPos = screenPos,
                ScreenRectW = rectW, ScreenRectH = rectH,
                IsUnlocked = unlocked, IsCurrentLoc = isCurrent
            });

            if (isCurrent) { currentLocIdx = dotIndex; initialPos = screenPos; }
            else if (currentLocIdx < 0 && unlocked) { initialPos = screenPos; }
        }

        // Assign each screen pixel to the nearest city dot
        // Use a color threshold: only pixels matching fly-spot color
        BuildCityMask();

        // Guards against an explicit null routes value in the JSON, which would replace the
        // empty-list default.
        if (rc.routes != null)
        {
            foreach (var route in rc.routes)
            {
                var screenPos = ImageToScreen(route.imgX, route.imgY);
                float rectW = route.rectW * _scale;
                float rectH = route.rectH * _scale;
                // 3x3 marker centred on the route point, drawn under the cursor (ZIndex 5 vs 8).
                var dotRect = new ColorRect
                {
                    Position = new Vector2(screenPos.X - 1.5f, screenPos.Y - 1.5f),
                    Size = new Vector2(3, 3),
                    Color = UITheme.TextSecondary,
                    ZIndex = 5,
                };
                _mapContainer.AddChild(dotRect);
                _routes.Add(new MapRoute
                {
                    Name = route.name, ScreenPos = screenPos,
                    ScreenRectW = rectW, ScreenRectH = rectH,
                    DotRect = dotRect,
                });
            }
        }

        // Added last and then moved to child index 0 so it sits first among the container's
        // children; ApplyMapColors gives it its texture.
        _mapSprite = new Sprite2D
        {
            Centered = false,
            Position = new Vector2(_offsetX, _offsetY),
        };
        _mapSprite.TextureFilter = CanvasItem.TextureFilterEnum.Nearest;
        _mapContainer.AddChild(_mapSprite);
        _mapContainer.MoveChild(_mapSprite, 0);

        // Re-apply colors now that children exist
        ApplyMapColors();

        // The cursor is created only now, after the container's old children were freed.
        _cursorPos = initialPos;
        CreateCursor();
        PositionCursor(_cursorPos);
        UpdateNearest();
        SetChildrenMouseIgnore();
    }

    // ── Pixel Mask ──

    /// <summary>
    /// Build a per-pixel mask: assign each pixel in the fly-spot color
    /// to the nearest city dot. Non-city pixels = -1.
    /// </summary>
    private void BuildCityMask()
    {
        _cityMask = new int[_maskW * _maskH];
        for (int i = 0; i < _cityMask.Length; i++) _cityMask[i] = -1;

        for (int dotIdx = 0; dotIdx < _dots.Count; dotIdx++)
        {
            var dot = _dots[dotIdx];
            // The dot centre moves from container space into mask space by removing the offsets.
            float sx = dot.ScreenPos.X - _offsetX;
            float sy = dot.ScreenPos.Y - _offsetY;
            float hw = dot.ScreenRectW / 2;
            float hh = dot.ScreenRectH / 2;

            // Bounding box in screen pixel space
            int bx1 = Math.Max(0, (int)(sx - hw)), by1 = Math.Max(0, (int)(sy - hh));
            // The box is clamped to the mask; e.g. centre (10,20) with a 40x30 rect gives x 0..30,
            // y 5..35.
            int bx2 = Math.Min(_maskW - 1, (int)(sx + hw)), by2 = Math.Min(_maskH - 1, (int)(sy + hh));

            for (int py = by1; py <= by2; py++)
            {
                for (int px = bx1; px <= bx2; px++)
                {
                    int pi = (py * _maskW + px) * 4;
                    byte pr = _baseData[pi], pg = _baseData[pi + 1], pb = _baseData[pi + 2];
                    // Only reddish pixels count: R at least 90 and more than 15 above both G and
                    // B.
                    if (!(pr >= 90 && pr > pg + 15 && pr > pb + 15)) continue;
                    int idx = py * _maskW + px;
                    // The first dot claims a pixel; where boxes overlap, the closer centre
                    // (squared distance) takes it, and ties keep the earlier dot.
                    if (_cityMask[idx] < 0) { _cityMask[idx] = dotIdx; continue; }
                    // Already assigned — compare distance to both
                    float dx = px - sx, dy = py - sy;
                    var other = _dots[_cityMask[idx]];
                    float ox = px - (other.ScreenPos.X - _offsetX);
                    float oy = py - (other.ScreenPos.Y - _offsetY);
                    if (dx * dx + dy * dy < ox * ox + oy * oy)
                        _cityMask[idx] = dotIdx;
                }
            }
        }
    }

    private void ApplyMapColors()
    {
        if (_baseData == null || _cityMask == null) return;
        var baseData = _baseData;
        // Recolours a copy so _baseData stays the untouched original for every later repaint.
        var data = new byte[baseData.Length];
        Buffer.BlockCopy(baseData, 0, data, 0, baseData.Length);

        for (int i = 0; i < _cityMask.Length; i++)
        {
            int dotIdx = _cityMask[i];
            if (dotIdx < 0) continue;

            int pi = i * 4;
            byte r = baseData[pi], g = baseData[pi + 1], b = baseData[pi + 2];
            // Stricter test than the mask: R at least 140 and 50 above G and B; weaker red pixels
            // stay assigned but unpainted.
            if (!(r >= 140 && r >= g + 50 && r >= b + 50)) continue;

            // The current location takes precedence over hover and is tinted blue; e.g.
            // (200,40,40) becomes (40,120,250).
            if (_dots[dotIdx].IsCurrentLoc)
            {
                data[pi] = (byte)(r / 5);
                data[pi + 1] = (byte)Math.Min(255, g + 80);
                data[pi + 2] = (byte)Math.Min(255, b + 210);
            }
            else if (dotIdx == _nearestDotIndex)
            {
                // Brighten + slight yellow tint
                data[pi] = (byte)Math.Min(255, r + 15);
                // Example: (200,40,40) becomes (215,130,13).
                data[pi + 1] = (byte)Math.Min(255, g + 90);
                data[pi + 2] = (byte)(b / 3);
            }
        }

        // A new texture is built for every repaint, without mipmaps.
        var newImg = Godot.Image.CreateFromData(_maskW, _maskH, false, Godot.Image.Format.Rgba8, data);
        if (_mapSprite != null)
            _mapSprite.Texture = ImageTexture.CreateFromImage(newImg);
        _lastColoredHover = _nearestDotIndex;
    }

    // ── Coordinate mapping ──

    private Vector2 ImageToScreen(float imgX, float imgY)
    {
        // Maps source-image pixels to container coordinates using the current region's scale and
        // offsets.
        return new Vector2(_offsetX + imgX * _scale, _offsetY + imgY * _scale);
    }

    // ── Cursor ──

    private void ClampCursor()
    {
        // Keeps the cursor centre within the drawn map, not the whole map area.
        _cursorPos.X = Mathf.Clamp(_cursorPos.X, _offsetX, _offsetX + _mapW);
        _cursorPos.Y = Mathf.Clamp(_cursorPos.Y, _offsetY, _offsetY + _mapH);
    }

    /// <summary>
    /// Edges are inclusive; the rectangle is centred on the given point.
    /// </summary>
    private static bool IsInsideRect(Vector2 point, Vector2 center, float rectW, float rectH)
    {
        float hw = rectW / 2, hh = rectH / 2;
        return point.X >= center.X - hw && point.X <= center.X + hw
            && point.Y >= center.Y - hh && point.Y <= center.Y + hh;
    }

    private void UpdateNearest()
    {
        // Previous values are kept so the label is redrawn only on a change.
        int prevDot = _nearestDotIndex, prevRoute = _nearestRouteIndex;
        _nearestDotIndex = -1;
        _nearestRouteIndex = -1;
        float best = float.MaxValue;
        for (int i = 0; i < _dots.Count; i++)
        {
            // Only cities whose rectangle holds the cursor qualify; among overlapping ones the
            // nearest centre wins.
            if (IsInsideRect(_cursorPos, _dots[i].ScreenPos, _dots[i].ScreenRectW, _dots[i].ScreenRectH))
            {
                float d = _dots[i].ScreenPos.DistanceTo(_cursorPos);
                if (d < best) { best = d; _nearestDotIndex = i; }
            }
        }
        // Routes are tested only when no city is under the cursor, so cities win over routes.
        if (_nearestDotIndex < 0)
        {
            best = float.MaxValue;
            for (int i = 0; i < _routes.Count; i++)
            {
                if (IsInsideRect(_cursorPos, _routes[i].ScreenPos, _routes[i].ScreenRectW, _routes[i].ScreenRectH))
                {
                    float d = _routes[i].ScreenPos.DistanceTo(_cursorPos);
                    if (d < best) { best = d; _nearestRouteIndex = i; }
                }
            }
        }
        if (_nearestDotIndex != prevDot || _nearestRouteIndex != prevRoute)
            UpdateCityLabel();
        // Compared with the last painted index rather than prevDot, so route-only changes cause no
        // repaint.
        if (_nearestDotIndex != _lastColoredHover)
            ApplyMapColors();
    }

    private void UpdateCityLabel()
    {
        if (_nearestDotIndex >= 0)
        {
            var dot = _dots[_nearestDotIndex];
            // Locked cities are still named, but greyed out.
            ShowLabel(dot.IsCurrentLoc ? dot.Spot.Name + " - HERE" : dot.Spot.Name,
                dot.IsUnlocked ? UITheme.AccentGold : UITheme.TextDisabled);
        }
        else if (_nearestRouteIndex >= 0)
        {
            ShowLabel(_routes[_nearestRouteIndex].Name, UITheme.TextSecondary);
        }
        else
        {
            _cityNameLabel.Visible = false;
            _cityNameBg.Visible = false;
        }
    }

    private void ShowLabel(string text, Color color)
    {
        _cityNameLabel.Text = text;
        _cityNameLabel.Visible = true;
        _cityNameBg.Visible = true;
        _cityNameLabel.AddThemeColorOverride("font_color", color);
        // Width is estimated at 6 px per character; e.g. 10 characters gives a 60-px label on a
        // 76-px background starting at x 202.
        float labelW = text.Length * 6;
        float bgW = labelW + 16;
        const float screenCenterX = 240f;
        _cityNameBg.Position = new Vector2(screenCenterX - bgW / 2, 11f);
        _cityNameBg.Size = new Vector2(bgW, 16);
        _cityNameLabel.Position = new Vector2(screenCenterX - labelW / 2, 12f);
    }

    private void TryFly()
    {
        // View-only mode opens the same map but can never select.
        if (_viewOnly) return;
        // The bounds check covers an index left over from before the list was cleared.
        if (_nearestDotIndex >= 0 && _nearestDotIndex < _dots.Count)
        {
            var dot = _dots[_nearestDotIndex];
            // Locked cities do nothing; the screen stays open.
            if (dot.IsUnlocked)
            {
                DestinationSelected?.Invoke(dot.Spot);
                // The event fires before the pop, while the screen is still on the stack.
                UIManager.Instance.PopScreen();
            }
        }
    }

    private void CreateCursor()
    {
        // ZIndex 8 draws the outline above route markers (5).
        _cursorTop = new ColorRect { Size = new Vector2(CursorSize, CursorBorder), Color = CursorColor, ZIndex = 8 };
        _cursorBottom = new ColorRect { Size = new Vector2(CursorSize, CursorBorder), Color = CursorColor, ZIndex = 8 };
        _cursorLeft = new ColorRect { Size = new Vector2(CursorBorder, CursorSize), Color = CursorColor, ZIndex = 8 };
        _cursorRight = new ColorRect { Size = new Vector2(CursorBorder, CursorSize), Color = CursorColor, ZIndex = 8 };
        _mapContainer.AddChild(_cursorTop);
        _mapContainer.AddChild(_cursorBottom);
        _mapContainer.AddChild(_cursorLeft);
        _mapContainer.AddChild(_cursorRight);
    }

    /// <summary>
    /// Nulling the fields makes PositionCursor and SetCursorVisible skip until CreateCursor runs
    /// again.
    /// </summary>
    private void DestroyCursor()
    {
        _cursorTop?.QueueFree(); _cursorTop = null;
        _cursorBottom?.QueueFree(); _cursorBottom = null;
        _cursorLeft?.QueueFree(); _cursorLeft = null;
        _cursorRight?.QueueFree(); _cursorRight = null;
    }

    private void PositionCursor(Vector2 center)
    {
        // Checking one side is enough because all four rects are created and cleared together.
        if (_cursorTop == null) return;
        float hs = CursorSize / 2;
        float x = center.X - hs, y = center.Y - hs;
        _cursorTop.Position = new Vector2(x, y);
        // Example: centre (100,50) puts the top-left at (93,43), the bottom bar at y 55 and the
        // right bar at x 105.
        _cursorBottom.Position = new Vector2(x, y + CursorSize - CursorBorder);
        _cursorLeft.Position = new Vector2(x, y);
        _cursorRight.Position = new Vector2(x + CursorSize - CursorBorder, y);
    }

    private void SetCursorVisible(bool visible)
    {
        if (_cursorTop != null) _cursorTop.Visible = visible;
        if (_cursorBottom != null) _cursorBottom.Visible = visible;
        if (_cursorLeft != null) _cursorLeft.Visible = visible;
        if (_cursorRight != null) _cursorRight.Visible = visible;
    }

    // Region guess
    private static int GuessRegion(int mapX, int mapY)
    {
        // Boxes are tested in order and the first match wins; a chunk in none of them defaults to
        // index 0.
        if (mapX >= 2 && mapX <= 15 && mapY >= -5 && mapY <= 20) return 0;   // Kanto
        if (mapX >= -8 && mapX <= 1 && mapY >= -5 && mapY <= 3) return 1;    // Johto
        if (mapX >= 20 && mapX <= 45 && mapY >= 10 && mapY <= 30) return 2;  // Hoenn
        if (mapX >= 30 && mapX <= 50 && mapY >= -50 && mapY <= -35) return 3; // Sinnoh
        return 0;
    }
}
