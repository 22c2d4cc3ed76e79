/*
 * Provides one shared cache that reads manifest.json, which maps integer ids to display strings,
 * caption names and ordered lists of PNG base names, then loads those PNGs as Godot textures on
 * request. Load must succeed before the texture getters return anything. For each id the listed
 * names are tried in order, and the first one that loads is returned. Every attempt, hit or miss,
 * is memoised by directory and name, so a missing file is probed only once. Dispose clears that
 * memo and drops the shared instance, so the next GetInstance builds a fresh, unloaded cache.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using Godot;

namespace MoveScripts;

public sealed class TextureCache : IDisposable
{
    private static TextureCache instance;

    public static TextureCache GetInstance()
    {
        return instance ??= new TextureCache();
    }

    public bool IsLoaded() => loaded;

    private bool loaded;

    private readonly Dictionary<int, string[]> primaryTextures = new();
    private readonly Dictionary<int, string[]> variantTextures = new();
    private readonly Dictionary<int, string> displayNames = new();
    private readonly Dictionary<int, string> textureNames = new();
    private readonly Dictionary<string, ImageTexture> textureCache = new();

    private string primaryDir;
    private string fallbackDir;
    private string variantDir;

    public void Load(string baseDir)
    {
        // Once a load has succeeded, later calls do nothing; a failed load leaves loaded false, so
        // Load can be called again.
        if (loaded) return;
        try
        {
            primaryDir = Path.Combine(baseDir, "DX11");
            fallbackDir = Path.Combine(baseDir, "x86");
            // Variant files are listed in the manifest's x86 section and so live in the x86 directory,
            // where the caption fallback reads too.
            variantDir = Path.Combine(baseDir, "x86");
            string json = Path.Combine(baseDir, "manifest.json");
            // A missing manifest only logs and returns, leaving the cache unloaded so every
            // texture lookup yields null.
            if (!File.Exists(json))
            {
                GD.PrintErr("[2023Assets] 未找到 manifest: " + json);
                return;
            }
            using var doc = JsonDocument.Parse(File.ReadAllText(json));
            var root = doc.RootElement;
            // Each section is optional, keys that don't parse as integers are skipped, and a
            // repeated id overwrites the earlier value.
            if (root.TryGetProperty("textIds", out var t))
                foreach (var p in t.EnumerateObject())
                    if (int.TryParse(p.Name, out int k)) displayNames[k] = p.Value.GetString();
            if (root.TryGetProperty("captionIds", out var c))
                foreach (var p in c.EnumerateObject())
                    if (int.TryParse(p.Name, out int k)) textureNames[k] = p.Value.GetString();
            // Name lists keep manifest order, which the getters use as priority when more than one
            // file is listed for an id.
            if (root.TryGetProperty("dx11", out var dx))
                foreach (var p in dx.EnumerateObject())
                    if (int.TryParse(p.Name, out int k))
                    { var l = new List<string>(); foreach (var e in p.Value.EnumerateArray()) l.Add(e.GetString()); primaryTextures[k] = l.ToArray(); }
            if (root.TryGetProperty("x86", out var x))
                foreach (var p in x.EnumerateObject())
                    if (int.TryParse(p.Name, out int k))
                    { var l = new List<string>(); foreach (var e in p.Value.EnumerateArray()) l.Add(e.GetString()); variantTextures[k] = l.ToArray(); }
            // The flag is set only after every section has parsed; an exception anywhere is caught
            // below, logged, and leaves the cache unloaded even though some dictionaries may
            // already be filled.
            loaded = true;
            GD.Print($"[2023Assets] clipboard={displayNames.Count} caption={textureNames.Count} dx11={primaryTextures.Count} x86={variantTextures.Count}");
        }
        catch (Exception ex) { GD.PrintErr("[2023Assets] Init 失败: " + ex.Message); }
    }

    public ImageTexture GetTexture(int id)
    {
        if (!loaded) return null;
        // Ids absent from the primary list get null at once; listed names that fail are skipped
        // until one loads.
        if (primaryTextures.TryGetValue(id, out var names))
            foreach (var n in names) { var t = LoadTexture(primaryDir, n); if (t != null) return t; }
        return null;
    }

    public ImageTexture GetVariantTexture(int id)
    {
        if (!loaded) return null;
        if (variantTextures.TryGetValue(id, out var names))
            foreach (var n in names) { var t = LoadTexture(variantDir, n); if (t != null) return t; }
        // If no variant name loads, the single caption name for the id is tried in the fallback
        // directory as a last resort.
        if (textureNames.TryGetValue(id, out var fb)) { var t = LoadTexture(fallbackDir, fb); if (t != null) return t; }
        return null;
    }

    /// <summary>
    /// Ids missing from the manifest get a label built from the id; neither method checks whether
    /// Load has run.
    /// </summary>
    public string GetTextureName(int id) => textureNames.GetValueOrDefault(id, $"Caption[{id}");
    public string GetDisplayName(int id) => displayNames.GetValueOrDefault(id, $"Text[{id}");

    private ImageTexture LoadTexture(string dir, string name)
    {
        // The key includes the directory because the same base name can exist in more than one
        // directory and must not share a cache slot.
        string key = dir + "|" + name;
        if (textureCache.TryGetValue(key, out var cached)) return cached;
        string path = Path.Combine(dir, name + ".png");
        // Null is stored for missing or unreadable files, so later lookups return null straight
        // from the cache without touching the disk again.
        if (!File.Exists(path)) { textureCache[key] = null; return null; }
        try
        {
            var img = new Image();
            if (img.Load(path) != Error.Ok) { textureCache[key] = null; return null; }
            var tex = ImageTexture.CreateFromImage(img);
            textureCache[key] = tex;
            return tex;
        }
        catch (Exception ex) { GD.PrintErr($"[2023Assets] 加载失败 {path}: {ex.Message}"); textureCache[key] = null; return null; }
    }

    /// <summary>
    /// Only the memo and the shared reference are cleared; textures already handed to callers stay
    /// with them.
    /// </summary>
    public void Dispose() { textureCache.Clear(); instance = null; }
}
