using System;
using System.Collections.Generic;
using Godot;

namespace TorvaNo.Systems;

/// <summary>
/// Caches Daldedor battle sprites (front and back) as Godot ImageTextures.
/// Loads individual PNG files from the configured front and back directories.
/// </summary>
public class BattleSpriteCache
{
    /// <summary>
    /// Lazily created on first access with no locking, so the first use should happen on one
    /// thread.
    /// </summary>
    private static BattleSpriteCache? _instance;
    public static BattleSpriteCache Instance => _instance ??= new BattleSpriteCache();

    /// <summary>
    /// Key is (dex, front); front and back sprites for the same dex are stored separately.
    /// </summary>
    private readonly Dictionary<(int dex, bool front), ImageTexture> _cache = new();

    // Menu icons (res://assets/sprites/daldedor/icons/{dex}.png) — one pose per Daldedor,
    // no frame concept. Separate cache so we don't confuse these with battle sprites.
    private readonly Dictionary<int, ImageTexture> _iconCache = new();

    // Item icons (res://assets/sprites/items/{id}.png) — keyed by item ID string.
    private readonly Dictionary<string, Texture2D> _itemIconCache = new();
    /// <summary>
    /// Null until Initialize runs; LoadSprite then returns null, so sprite lookups give null and
    /// nothing is cached.
    /// </summary>
    private string? _frontDirectory;
    private string? _backDirectory;
    private const string IconDirectory = "res://assets/sprites/daldedor/icons";
    private const string ItemIconDirectory = "res://assets/sprites/items";

    /// <summary>
    /// Initializes the cache by setting the searching directories.
    /// </summary>
    public void Initialize(string frontDir, string backDir)
    {
        _frontDirectory = frontDir;
        _backDirectory = backDir;
        GD.Print($"BattleSpriteCache: Initialized (front={frontDir}, back={backDir})");
    }

    /// <summary>
    /// Gets a front-facing sprite for the given Daldedor dex number.
    /// Tries <c>{dex}-3.png</c> first, then <c>{dex}-2.png</c>, then the base
    /// <c>{dex}.png</c> fallback.
    /// </summary>
    public ImageTexture? GetFrontSprite(int dexNumber)
    {
        var key = (dexNumber, true);
        if (_cache.TryGetValue(key, out var cached)) return cached;

        // First existing file wins: variant 3, then 2, then the plain file, e.g. dex 25 tries
        // 025-3.png, 025-2.png, 025.png.
        var texture = LoadSprite(_frontDirectory, dexNumber, variant: 3)
                   ?? LoadSprite(_frontDirectory, dexNumber, variant: 2)
                   ?? LoadSprite(_frontDirectory, dexNumber, variant: -1);

        // Misses are not cached, so a missing sprite hits the file system again on every call.
        if (texture != null) _cache[key] = texture;
        return texture;
    }

    /// <summary>
    /// Gets a back-facing sprite for the given Daldedor dex number.
    /// Tries <c>{dex}-1.png</c> first, then <c>{dex}-0.png</c>, then the base
    /// <c>{dex}.png</c> fallback.
    /// </summary>
    public ImageTexture? GetBackSprite(int dexNumber)
    {
        var key = (dexNumber, false);
        if (_cache.TryGetValue(key, out var cached)) return cached;

        // Back sprites use variants 1 then 0 before the plain file, in the back directory.
        var texture = LoadSprite(_backDirectory, dexNumber, variant: 1)
                   ?? LoadSprite(_backDirectory, dexNumber, variant: 0)
                   ?? LoadSprite(_backDirectory, dexNumber, variant: -1);

        // As with front sprites, only a found texture is stored.
        if (texture != null) _cache[key] = texture;
        return texture;
    }

    /// <summary>
    /// Gets the menu icon for a Daldedor dex number from
    /// res://assets/sprites/daldedor/icons/{dex}.png. Single file per dex, no variant.
    /// </summary>
    public ImageTexture? GetIcon(int dexNumber)
    {
        if (_iconCache.TryGetValue(dexNumber, out var cached)) return cached;

        // Fall back to icons/0.png when the species has no icon
        var texture = LoadIcon(dexNumber) ?? LoadIcon(0);

        // The fallback icon is cached under the requested dex, so a species whose icon is added
        // later keeps icon 0 until the cache is rebuilt.
        if (texture != null) _iconCache[dexNumber] = texture;
        return texture;
    }

    private ImageTexture? LoadIcon(int dexNumber)
    {
        // Icons are not zero-padded, unlike battle sprites: dex 7 reads icons/7.png.
        string filePath = IconDirectory.PathJoin($"{dexNumber}.png");
        if (!FileAccess.FileExists(filePath)) return null;

        using var file = FileAccess.Open(filePath, FileAccess.ModeFlags.Read);
        if (file == null) return null;

        // Reads the whole file into memory so the PNG can be decoded from a buffer.
        var bytes = file.GetBuffer((long)file.GetLength());
        var image = new Image();
        if (image.LoadPngFromBuffer(bytes) != Error.Ok) return null;

        // Converted to Rgba8 so every texture from this cache shares one pixel format.
        if (image.GetFormat() != Image.Format.Rgba8)
            image.Convert(Image.Format.Rgba8);

        return ImageTexture.CreateFromImage(image);
    }

    /// <summary>
    /// Gets the icon texture for an item ID. Loads from res://assets/sprites/items/{itemId}.png.
    /// The result (including a missing icon) is cached per item ID.
    /// </summary>
    public Texture2D? GetItemIcon(string itemId)
    {
        // Null and empty IDs return null and are never cached.
        if (string.IsNullOrEmpty(itemId)) return null;
        if (_itemIconCache.TryGetValue(itemId, out var cached)) return cached;

        // TMs and HMs share one sprite per damage type (tm-ghost.png / hm-normal.png),
        // not one per item ID — resolve the filename from the underlying move's type.
        string fileKey = ResolveItemSpriteFilename(itemId);
        string path = ItemIconDirectory.PathJoin(fileKey + ".png");
        var img = LoadImageFromPath(path);
        // A failed load stores null too, so a missing icon is looked up only once per item ID.
        _itemIconCache[itemId] = img!;
        return img;
    }

    /// <summary>
    /// Falls back to the item ID with '_' replaced by '-', e.g. "poke_ball" gives "poke-ball".
    /// </summary>
    private string ResolveItemSpriteFilename(string itemId)
    {
        var itemData = TorvaNo.Data.DataManager.Instance?.GetItem(itemId);
        if (itemData?.TmMove != null)
        {
            // HM is chosen only by an "hm" prefix on the ID, ignoring case; every other move item
            // uses "tm".
            string prefix = itemId.StartsWith("hm", StringComparison.OrdinalIgnoreCase) ? "hm" : "tm";
            var move = TorvaNo.Data.DataManager.Instance?.GetMove(itemData.TmMove);
            // If the move is not found, the generic ID-based filename below is used instead.
            if (move != null)
            {
                // The enum name in lower case becomes the file suffix, e.g. a Ghost move gives
                // "tm-ghost".
                string typeKey = move.Type.ToString().ToLowerInvariant();
                return $"{prefix}-{typeKey}";
            }
        }
        return itemId.Replace('_', '-');
    }

    /// <summary>
    /// Loads an image from a resource path. Returns null if the file doesn't exist
    /// or can't be decoded.
    /// </summary>
    private ImageTexture? LoadImageFromPath(string path)
    {
        if (!FileAccess.FileExists(path)) return null;
        using var file = FileAccess.Open(path, FileAccess.ModeFlags.Read);
        if (file == null) return null;
        var bytes = file.GetBuffer((long)file.GetLength());
        var image = new Image();
        if (image.LoadPngFromBuffer(bytes) != Error.Ok) return null;
        if (image.GetFormat() != Image.Format.Rgba8)
            image.Convert(Image.Format.Rgba8);
        return ImageTexture.CreateFromImage(image);
    }

    /// <summary>
    /// These calls load and cache the sprite as a side effect, so a later Get call is served from
    /// memory.
    /// </summary>
    public bool HasFrontSprite(int dexNumber) => GetFrontSprite(dexNumber) != null;
    public bool HasBackSprite(int dexNumber) => GetBackSprite(dexNumber) != null;

    /// <summary>
    /// Loads {dex}-{variant}.png (or base {dex}.png when variant &lt; 0) from the
    /// given directory. Returns null if the directory is unset or the file is missing.
    /// </summary>
    private ImageTexture? LoadSprite(string? directory, int dexNumber, int variant)
    {
        // An unset directory means every variant misses and the caller gets null.
        if (string.IsNullOrEmpty(directory)) return null;

        // Sprite files use 3-digit zero-padded numbering: 001.png, 002.png ... 151.png
        string padded = dexNumber.ToString("D3");
        // A negative variant selects the plain file without a suffix.
        string fileName = variant >= 0 ? $"{padded}-{variant}.png" : $"{padded}.png";
        string filePath = directory.PathJoin(fileName);
        if (!FileAccess.FileExists(filePath)) return null;

        using var file = FileAccess.Open(filePath, FileAccess.ModeFlags.Read);
        if (file == null) return null;

        var bytes = file.GetBuffer((long)file.GetLength());
        var image = new Image();
        if (image.LoadPngFromBuffer(bytes) != Error.Ok)
        {
            // Only decode failures are logged; a missing file is an expected miss in the variant
            // chain.
            GD.PrintErr($"BattleSpriteCache: Failed to decode PNG: {filePath}");
            return null;
        }

        if (image.GetFormat() != Image.Format.Rgba8)
            image.Convert(Image.Format.Rgba8);

        return ImageTexture.CreateFromImage(image);
    }
}
