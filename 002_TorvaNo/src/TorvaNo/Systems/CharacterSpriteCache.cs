using System.Collections.Generic;
using Godot;

namespace TorvaNo.Systems;

/// <summary>
/// Caches character sprite spritesheets and provides frame extraction.
/// Sprite number → {spritesDirectory}/{n}.png
/// </summary>
public class CharacterSpriteCache
{
    /// <summary>
    /// Lazily created singleton; the first access should come from one thread.
    /// </summary>
    private static CharacterSpriteCache? _instance;
    public static CharacterSpriteCache Instance => _instance ??= new CharacterSpriteCache();

    /// <summary>
    /// Whole sheets are kept as Images; frames are cut from them on demand.
    /// </summary>
    private readonly Dictionary<int, Image> _imageCache = new();
    private readonly Dictionary<(int spriteId, int col, int row), ImageTexture> _frameCache = new();
    private string? _spritesDirectory;

    /// <summary>
    /// Sheet cells are 41x51 pixels, so cell (col, row) begins at (col*41, row*51).
    /// </summary>
    public const int FrameWidth = 41;
    public const int FrameHeight = 51;
    private const int DefaultSpriteId = 1;

    /// <summary>
    /// Initializes the cache by setting the searching directory.
    /// </summary>
    public void Initialize(string spritesDirectory)
    {
        _spritesDirectory = spritesDirectory;
        GD.Print("CharacterSpriteCache: Initialized with path " + spritesDirectory);
    }

    /// <summary>
    /// Gets a single frame from a character spritesheet.
    /// </summary>
    public ImageTexture? GetFrame(int spriteId, int col, int row)
    {
        var key = (spriteId, col, row);
        if (_frameCache.TryGetValue(key, out var cached))
            return cached;

        var srcImage = GetSourceImage(spriteId);
        if (srcImage == null) return null;

        // Parts of the cell outside the sheet stay transparent. If a non-standing
        // cell ends up empty, we fall back to the middle column (col=1, the standing
        // pose) so the character still renders something.
        var frameImage = Image.CreateEmpty(FrameWidth, FrameHeight, false, Image.Format.Rgba8);
        // Cells past the sheet edge are clipped below; a fully outside cell gets zero or negative
        // size and is skipped.
        var srcRect = new Rect2I(col * FrameWidth, row * FrameHeight, FrameWidth, FrameHeight);
        int sourceWidth = srcImage.GetWidth();
        int sourceHeight = srcImage.GetHeight();
        if (srcRect.Position.X + srcRect.Size.X > sourceWidth)
            srcRect = new Rect2I(srcRect.Position,
                new Vector2I(sourceWidth - srcRect.Position.X, srcRect.Size.Y));
        if (srcRect.Position.Y + srcRect.Size.Y > sourceHeight)
            srcRect = new Rect2I(srcRect.Position,
                new Vector2I(srcRect.Size.X, sourceHeight - srcRect.Position.Y));
        if (srcRect.Size.X > 0 && srcRect.Size.Y > 0)
            frameImage.BlitRect(srcImage, srcRect, Vector2I.Zero);

        // The col != 1 check stops recursion, since the fallback itself asks for col 1.
        if (col != 1 && IsImageEmpty(frameImage))
        {
            var fallback = GetFrame(spriteId, 1, row);
            // The fallback is cached under the requested key, so later calls skip the emptiness
            // test.
            _frameCache[key] = fallback;
            return fallback;
        }

        var texture = ImageTexture.CreateFromImage(frameImage);
        _frameCache[key] = texture;
        return texture;
    }

    /// <summary>
    /// Gets the standing pose for a direction (middle column by convention).
    /// </summary>
    public ImageTexture? GetStandingFrame(int spriteId, Vector2I facing)
    {
        int row = DirectionToRow(facing);
        return GetFrame(spriteId, 1, row);
    }

    /// <summary>
    /// Gets a walking frame for the given direction and step.
    /// </summary>
    public ImageTexture? GetWalkingFrame(int spriteId, Vector2I facing, bool leftFoot)
    {
        int row = DirectionToRow(facing);
        int col = leftFoot ? 0 : 2;
        return GetFrame(spriteId, col, row);
    }

    /// <summary>
    /// Whether this sprite has a painted walking frame, checked on the
    /// left-foot cell (col 0) of row 2.
    /// </summary>
    public bool HasWalkingFrames(int spriteId)
    {
        var srcImage = GetSourceImage(spriteId);
        if (srcImage == null) return false;
        var test = Image.CreateEmpty(FrameWidth, FrameHeight, false, Image.Format.Rgba8);
        // Assumes the sheet is at least one cell wide and three rows tall; a smaller sheet makes
        // this region partly outside.
        test.BlitRect(srcImage, new Rect2I(0, 2 * FrameHeight, FrameWidth, FrameHeight), Vector2I.Zero);
        return !IsImageEmpty(test);
    }

    /// <summary>
    /// Maps a facing direction to a spritesheet row.
    /// Row 0 = Up, Row 1 = Right, Row 2 = Down, Row 3 = Left.
    /// </summary>
    public static int DirectionToRow(Vector2I facing)
    {
        if (facing == Vector2I.Up) return 0;       // north → row 0
        if (facing == Vector2I.Right) return 1;    // east → row 1
        if (facing == Vector2I.Down) return 2;     // south → row 2
        if (facing == Vector2I.Left) return 3;     // west → row 3
        // Any non-unit or diagonal vector is drawn facing down.
        return 2; // default south
    }

    private Image? GetSourceImage(int spriteId)
    {
        if (_imageCache.TryGetValue(spriteId, out var cached))
            return cached;

        var image = LoadImage(spriteId);
        if (image == null)
        {
            // A missing sprite loads the default sheet, which is cached only under the default ID,
            // so the missing ID is checked on disk again each time.
            if (spriteId != DefaultSpriteId)
            {
                GD.PrintErr($"CharacterSpriteCache: Sprite {spriteId} not found, using default {DefaultSpriteId}");
                return GetSourceImage(DefaultSpriteId);
            }
            // Reached only when sprite 1 itself is missing; callers then get null.
            GD.PrintErr($"CharacterSpriteCache: Default sprite {DefaultSpriteId} also not found!");
            return null;
        }

        _imageCache[spriteId] = image;
        return image;
    }

    private Image? LoadImage(int spriteId)
    {
        // Without Initialize the directory is null, so no file is found.
        string filePath = _spritesDirectory.PathJoin($"{spriteId}.png");
        if (!FileAccess.FileExists(filePath)) return null;

        using var file = FileAccess.Open(filePath, FileAccess.ModeFlags.Read);
        if (file == null) return null;

        var bytes = file.GetBuffer((long)file.GetLength());
        var image = new Image();
        if (image.LoadPngFromBuffer(bytes) != Error.Ok)
        {
            GD.PrintErr("CharacterSpriteCache: Failed to decode PNG: " + filePath);
            return null;
        }

        if (image.GetFormat() != Image.Format.Rgba8)
            image.Convert(Image.Format.Rgba8);

        return image;
    }

    private static bool IsImageEmpty(Image image)
    {
        // An image is empty when its used (non-transparent) rect has no area.
        var usedRect = image.GetUsedRect();
        // GetUsedRect has zero size when all pixels are fully transparent.
        return usedRect.Size.X <= 0 || usedRect.Size.Y <= 0;
    }
}
