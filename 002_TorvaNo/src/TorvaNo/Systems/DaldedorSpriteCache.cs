using System.Collections.Generic;
using Godot;

namespace TorvaNo.Systems;

/// <summary>
/// Caches overworld Daldedor spritesheets ({dexNumber}.PNG or {dexNumber}.png) made of
/// 32x32 cells: two columns (up/down, left/right) and four rows (two foot steps per
/// direction).
/// </summary>
public class DaldedorSpriteCache
{
    /// <summary>
    /// Lazily created singleton; not thread safe on first use.
    /// </summary>
    private static DaldedorSpriteCache? _instance;
    public static DaldedorSpriteCache Instance => _instance ??= new DaldedorSpriteCache();

    public const int FrameWidth = 32;
    public const int FrameHeight = 32;
    private readonly Dictionary<int, Image> _imageCache = new();
    /// <summary>
    /// Untrimmed and trimmed frames use separate caches with the same (dex, col, row) key.
    /// </summary>
    private readonly Dictionary<(int dex, int col, int row), ImageTexture> _frameCache = new();

    // Cache for trimmed frames
    private readonly Dictionary<(int dex, int col, int row), ImageTexture?> _trimmedFrameCache = new();
    /// <summary>
    /// Always written together with _trimmedFrameCache, so a hit there means this lookup succeeds.
    /// </summary>
    private readonly Dictionary<(int dex, int col, int row), Rect2I> _trimmedBoundsCache = new();
    private string? _spritesDirectory;

    /// <summary>
    /// Initializes the cache by setting the searching directory.
    /// </summary>
    public void Initialize(string spritesDirectory)
    {
        _spritesDirectory = spritesDirectory;
        GD.Print("DaldedorSpriteCache: Initialized with path " + spritesDirectory);
    }

    /// <summary>
    /// Gets a single frame from a Daldedor spritesheet. Extracts the 32x32 region at the
    /// given grid position; parts outside the sheet stay transparent.
    /// </summary>
    public ImageTexture? GetFrame(int dexNumber, int col, int row)
    {
        var key = (dexNumber, col, row);
        if (_frameCache.TryGetValue(key, out var cached))
            return cached;

        var srcImage = GetSourceImage(dexNumber);
        if (srcImage == null) return null;

        var frameImage = Image.CreateEmpty(FrameWidth, FrameHeight, false, Image.Format.Rgba8);
        // 32x32 cells, so cell (1, 3) starts at pixel (32, 96).
        var srcRect = new Rect2I(col * FrameWidth, row * FrameHeight, FrameWidth, FrameHeight);

        int sourceWidth = srcImage.GetWidth();
        int sourceHeight = srcImage.GetHeight();
        // Clip the cell to the sheet; anything past the edge stays transparent.
        if (srcRect.Position.X + srcRect.Size.X > sourceWidth)
            srcRect = new Rect2I(srcRect.Position, new Vector2I(sourceWidth - srcRect.Position.X, srcRect.Size.Y));
        if (srcRect.Position.Y + srcRect.Size.Y > sourceHeight)
            srcRect = new Rect2I(srcRect.Position, new Vector2I(srcRect.Size.X, sourceHeight - srcRect.Position.Y));

        if (srcRect.Size.X > 0 && srcRect.Size.Y > 0)
            frameImage.BlitRect(srcImage, srcRect, Vector2I.Zero);

        var texture = ImageTexture.CreateFromImage(frameImage);
        _frameCache[key] = texture;
        return texture;
    }

    /// <summary>
    /// Gets the walking frame for a direction and foot step.
    /// </summary>
    public ImageTexture? GetWalkingFrame(int dexNumber, Vector2I facing, bool leftFoot)
    {
        DirectionToColRow(facing, leftFoot, out int col, out int row);
        return GetFrame(dexNumber, col, row);
    }

    /// <summary>
    /// Gets the standing pose for a direction, which is the left-foot walking frame.
    /// </summary>
    public ImageTexture? GetStandingFrame(int dexNumber, Vector2I facing)
    {
        // There is no separate standing pose; the left-foot frame is used.
        return GetWalkingFrame(dexNumber, facing, leftFoot: true);
    }

    /// <summary>
    /// Gets a trimmed full frame (auto-cropped to content bounds).
    /// Returns null if frame is completely transparent.
    /// </summary>
    public ImageTexture? GetTrimmedFrame(int dexNumber, int col, int row, out Rect2I contentBounds)
    {
        var key = (dexNumber, col, row);
        
        // Check cache
        if (_trimmedFrameCache.TryGetValue(key, out var cached))
        {
            // Safe only because both caches are filled at the same time further down.
            contentBounds = _trimmedBoundsCache[key];
            return cached;
        }

        // Load source image
        var srcImage = GetSourceImage(dexNumber);
        // Missing sheets are not cached here, so they are retried on every call.
        if (srcImage == null)
        {
            contentBounds = default;
            return null;
        }

        // Extract full 32x32 frame
        var frameImage = Image.CreateEmpty(FrameWidth, FrameHeight, false, Image.Format.Rgba8);
        
        var srcRect = new Rect2I(col * FrameWidth, row * FrameHeight, FrameWidth, FrameHeight);
        
        int sourceWidth = srcImage.GetWidth();
        int sourceHeight = srcImage.GetHeight();
        
        if (srcRect.Position.X + srcRect.Size.X > sourceWidth)
            srcRect = new Rect2I(srcRect.Position, new Vector2I(sourceWidth - srcRect.Position.X, srcRect.Size.Y));
        if (srcRect.Position.Y + srcRect.Size.Y > sourceHeight)
            srcRect = new Rect2I(srcRect.Position, new Vector2I(srcRect.Size.X, sourceHeight - srcRect.Position.Y));

        if (srcRect.Size.X > 0 && srcRect.Size.Y > 0)
        {
            frameImage.BlitRect(srcImage, srcRect, Vector2I.Zero);
        }

        // Find used rect (non-transparent pixels)
        int minX = FrameWidth;
        int minY = FrameHeight;
        int maxX = -1;
        int maxY = -1;

        for (int y = 0; y < FrameHeight; y++)
        {
            for (int x = 0; x < FrameWidth; x++)
            {
                var pixel = frameImage.GetPixel(x, y);
                // Alpha must exceed 0.01 to count as content, so near-invisible fringe pixels are
                // trimmed away.
                if (pixel.A > 0.01f)
                {
                    if (x < minX) minX = x;
                    if (x > maxX) maxX = x;
                    if (y < minY) minY = y;
                    if (y > maxY) maxY = y;
                }
            }
        }

        // No content found
        if (maxX < 0)
        {
            // An empty frame reports the full 32x32 cell as its bounds and caches null, so later
            // hits return null too.
            contentBounds = new Rect2I(0, 0, FrameWidth, FrameHeight);
            _trimmedFrameCache[key] = null;
            _trimmedBoundsCache[key] = contentBounds;
            return null;
        }

        // Bounds are inclusive, hence +1: opaque pixels from x=4 to x=27 give width 24.
        int trimmedWidth = maxX - minX + 1;
        int trimmedHeight = maxY - minY + 1;
        // Bounds are in frame coordinates, so callers can offset the trimmed texture back to its
        // place in the cell.
        contentBounds = new Rect2I(minX, minY, trimmedWidth, trimmedHeight);

        // Create trimmed image
        var trimmedImage = Image.CreateEmpty(trimmedWidth, trimmedHeight, false, Image.Format.Rgba8);
        trimmedImage.BlitRect(frameImage, new Rect2I(minX, minY, trimmedWidth, trimmedHeight), Vector2I.Zero);

        var texture = ImageTexture.CreateFromImage(trimmedImage);
        _trimmedFrameCache[key] = texture;
        _trimmedBoundsCache[key] = contentBounds;
        return texture;
    }

    /// <summary>
    /// Gets trimmed standing frame for a direction.
    /// </summary>
    public ImageTexture? GetTrimmedStandingFrame(int dexNumber, Vector2I facing, out Rect2I contentBounds)
    {
        DirectionToColRow(facing, leftFoot: true, out int col, out int row);
        return GetTrimmedFrame(dexNumber, col, row, out contentBounds);
    }

    /// <summary>
    /// Gets trimmed walking frame for a direction and foot state.
    /// </summary>
    public ImageTexture? GetTrimmedWalkingFrame(int dexNumber, Vector2I facing, bool leftFoot, out Rect2I contentBounds)
    {
        DirectionToColRow(facing, leftFoot, out int col, out int row);
        return GetTrimmedFrame(dexNumber, col, row, out contentBounds);
    }

    /// <summary>
    /// Checks if a Daldedor sprite file exists.
    /// </summary>
    public bool HasSprite(int dexNumber) => GetSourceImage(dexNumber) != null;

    /// <summary>
    /// Maps a facing direction to col/row coordinates. Up and down use col=0 (rows 0-1
    /// and 2-3); left and right use col=1 (rows 0-1 and 2-3). The foot step picks the
    /// row within each pair.
    /// </summary>
    private static void DirectionToColRow(Vector2I facing, bool leftFoot, out int col, out int row)
    {
        // Row pairs: left foot uses the even row, right foot the odd one.
        int rowBase = leftFoot ? 0 : 1;
        // Up and Left share rows 0-1 and Down and Right share rows 2-3, in columns 0 and 1
        // respectively.
        if (facing == Vector2I.Up)    { col = 0; row = rowBase;     }
        else if (facing == Vector2I.Down)  { col = 0; row = 2 + rowBase; }
        else if (facing == Vector2I.Left)  { col = 1; row = rowBase;     }
        else if (facing == Vector2I.Right) { col = 1; row = 2 + rowBase; }
        else { col = 0; row = 2 + rowBase; }
    }

    private Image? GetSourceImage(int dexNumber)
    {
        if (_imageCache.TryGetValue(dexNumber, out var cached))
            return cached;

        var image = LoadImage(dexNumber);
        if (image == null) return null;

        _imageCache[dexNumber] = image;
        return image;
    }

    private Image? LoadImage(int dexNumber)
    {
        // Not zero-padded: dex 7 tries 7.PNG, then 7.png.
        string basePath = _spritesDirectory.PathJoin($"{dexNumber}");
        // Upper case is tried first, so if both files exist, .PNG is used.
        foreach (var ext in new[] { ".PNG", ".png" })
        {
            string filePath = basePath + ext;
            if (!FileAccess.FileExists(filePath)) continue;

            using var file = FileAccess.Open(filePath, FileAccess.ModeFlags.Read);
            if (file == null) continue;

            var bytes = file.GetBuffer((long)file.GetLength());
            var image = new Image();
            if (image.LoadPngFromBuffer(bytes) != Error.Ok)
            {
                GD.PrintErr("DaldedorSpriteCache: Failed to decode PNG: " + filePath);
                // A bad file does not stop the search; the other extension is still tried.
                continue;
            }
            if (image.GetFormat() != Image.Format.Rgba8)
                image.Convert(Image.Format.Rgba8);

            return image;
        }
        return null;
    }
}
