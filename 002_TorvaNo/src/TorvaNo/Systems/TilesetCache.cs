#nullable disable
using System;
using System.Collections.Generic;
using Godot;
using TorvaNo.Data;

namespace TorvaNo.Systems;

/// <summary>
/// Loads and caches parsed tileset data and processed tileset images.
/// Handles transparency masking.
/// </summary>
public class TilesetCache
{
    /// <summary>
    /// Every TSX and image name is resolved relative to this directory.
    /// </summary>
    private readonly string _mapsDirectory;
    private readonly Dictionary<string, TilesetData> _tsxCache = new();
    private readonly Dictionary<string, Image> _imageCache = new();
    /// <summary>
    /// One lock covers both caches. GetProcessedImage calls GetTilesetData while holding it; C#
    /// lock is re-entrant, so this works.
    /// </summary>
    private readonly object _lock = new();

    public TilesetCache(string mapsDirectory)
    {
        _mapsDirectory = mapsDirectory;
    }

    /// <summary>
    /// Gets parsed TSX data for a tileset. Results are cached.
    /// </summary>
    public TilesetData GetTilesetData(string tsxFilename)
    {
        lock (_lock)
        {
            if (_tsxCache.TryGetValue(tsxFilename, out var cached))
                return cached;

            // Parse output is cached as returned, including null, and is not checked here.
            var data = TsxParser.Parse(_mapsDirectory.PathJoin(tsxFilename));
            _tsxCache[tsxFilename] = data;
            return data;
        }
    }

    /// <summary>
    /// Gets a processed Image for an external-image tileset (loaded from disk, with
    /// transparency masking applied). Results are cached. For images named directly,
    /// see GetProcessedImageForEmbedded.
    /// </summary>
    public Image GetProcessedImage(string tsxFilename)
    {
        lock (_lock)
        {
            if (_imageCache.TryGetValue(tsxFilename, out var cached))
                return cached;

            var data = GetTilesetData(tsxFilename);
            if (data == null)
            {
                GD.PrintErr($"TilesetCache: Failed to load tileset data for {tsxFilename}");
                return null;
            }

            // The image path comes from the TSX and is resolved against the maps directory, not
            // the TSX location.
            var image = LoadImageFromDisk(_mapsDirectory.PathJoin(data.ImageSource));
            if (image == null)
            {
                GD.PrintErr($"TilesetCache: Failed to load image for {tsxFilename} ({data.ImageSource})");
                // Failures are not cached, so a broken tileset is loaded again and logged on each
                // call.
                return null;
            }
            if (image.GetFormat() != Image.Format.Rgba8)
                image.Convert(Image.Format.Rgba8);

            // Only the first six hex digits are used; shorter values skip masking.
            if (!string.IsNullOrEmpty(data.TransparencyColor) && data.TransparencyColor.Length >= 6)
                image = ApplyTransparencyColor(image, data.TransparencyColor);

            _imageCache[tsxFilename] = image;
            return image;
        }
    }

    /// <summary>
    /// Loads a PNG from a filesystem path. Reads the raw bytes and decodes
    /// in-engine via Image.LoadPngFromBuffer.
    /// </summary>
    private static Image LoadImageFromDisk(string absolutePath)
    {
        if (!FileAccess.FileExists(absolutePath)) return null;

        using var file = FileAccess.Open(absolutePath, FileAccess.ModeFlags.Read);
        if (file == null) return null;

        var bytes = file.GetBuffer((long)file.GetLength());
        var image = new Image();
        var error = image.LoadPngFromBuffer(bytes);
        if (error != Error.Ok)
        {
            GD.PrintErr($"TilesetCache: Failed to decode PNG: {absolutePath} (error: {error})");
            return null;
        }
        return image;
    }

    private static Image ApplyTransparencyColor(Image image, string hexColor)
    {
        int rgb;
        // An unparsable colour leaves the image unchanged.
        try { rgb = Convert.ToInt32(hexColor.Substring(0, 6), 16); }
        catch { return image; }

        // Unpack 0xRRGGBB into bytes, e.g. "FF00FF" gives r=255, g=0, b=255.
        byte tr = (byte)((rgb >> 16) & 0xFF);
        byte tg = (byte)((rgb >> 8) & 0xFF);
        byte tb = (byte)(rgb & 0xFF);

        // Assumes Rgba8 with 4 bytes per pixel; callers convert before calling.
        byte[] data = image.GetData();
        bool modified = false;
        for (int i = 0; i < data.Length; i += 4)
        {
            // Skip pixels that are already mostly transparent, so leftover RGB
            // under premade alpha is not matched against the transparency color.
            if (data[i + 3] <= 128) continue;

            if (data[i] == tr && data[i + 1] == tg && data[i + 2] == tb)
            {
                // Matching pixels become fully transparent black.
                data[i] = 0;
                data[i + 1] = 0;
                data[i + 2] = 0;
                data[i + 3] = 0;
                modified = true;
            }
        }
        // A new image is built only if something changed; otherwise the original is returned.
        return modified ? Image.CreateFromData(image.GetWidth(), image.GetHeight(), false, Image.Format.Rgba8, data) : image;
    }

    /// <summary>
    /// Gets a processed tileset image by image filename, loading it from disk.
    /// Works the same as GetProcessedImage otherwise, and is cached.
    /// </summary>
    public Image GetProcessedImageForEmbedded(string imageFilename, string transColor)
    {
        // The prefix keeps these keys from colliding with TSX filenames in the shared image cache.
        string cacheKey = "embedded:" + imageFilename;
        lock (_lock)
        {
            if (_imageCache.TryGetValue(cacheKey, out var cached))
                return cached;

            var image = LoadImageFromDisk(_mapsDirectory.PathJoin(imageFilename));
            if (image == null)
            {
                GD.PrintErr("TilesetCache: Failed to load embedded tileset image: " + imageFilename);
                return null;
            }
            if (image.GetFormat() != Image.Format.Rgba8)
                image.Convert(Image.Format.Rgba8);

            if (!string.IsNullOrEmpty(transColor) && transColor.Length >= 6)
                image = ApplyTransparencyColor(image, transColor);

            _imageCache[cacheKey] = image;
            return image;
        }
    }

    public int CachedTilesetCount => _tsxCache.Count;
    public int CachedImageCount => _imageCache.Count;

    /// <summary>
    /// Clears without taking the lock, so it should not overlap with loads on other threads.
    /// </summary>
    public void ClearAll()
    {
        _tsxCache.Clear();
        _imageCache.Clear();
    }
}
