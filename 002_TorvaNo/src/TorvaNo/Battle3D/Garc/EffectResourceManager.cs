/*
 * Maps integer effect indices to names and PNG texture lists read from effect_mapping.json, then
 * loads those PNGs as Godot textures on demand. One lazily created instance is shared through
 * Instance. Until Initialize succeeds, the texture getters return null. The getters turn
 * index-to-name lists into file paths under the particles, models and model_exports folders.
 * LoadTexturePng caches every result, failures included, until Dispose clears the cache and drops
 * the shared instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Godot;

namespace TorvaNo.Battle3D.Garc;

/// <summary>
/// Loads effect textures from extracted PNGs via effect_mapping.json.
/// </summary>
public sealed class EffectResourceManager : IDisposable
{
    private static EffectResourceManager? _instance;
    /// <summary>
    /// After Dispose sets the field back to null, the next access creates a new instance, and that
    /// instance starts uninitialized.
    /// </summary>
    public static EffectResourceManager Instance => _instance ??= new EffectResourceManager();
    public bool IsInitialized => _initialized;

    private readonly Dictionary<int, string[]> _particleTextures = new();
    private readonly Dictionary<int, string[]> _modelTextures = new();
    private readonly Dictionary<int, string> _particleNames = new();
    private readonly Dictionary<int, string> _modelNames = new();
    /// <summary>
    /// Keyed by directory plus name. A null value records a missing or unreadable file, so that
    /// file is not checked again.
    /// </summary>
    private readonly Dictionary<string, ImageTexture?> _textureCache = new();
    private bool _initialized;
    private string _particleDir = "";
    private string _modelDir = "";
    private string _modelExportDir = "";

    public void Initialize(string effectsBasePath)
    {
        // The flag is set only after the whole file has been read. A missing file or a parse
        // failure leaves it false, so a later call tries again; entries left by a failed attempt
        // are overwritten by the indexer assignments rather than causing a duplicate-key error.
        if (_initialized) return;
        try
        {
            _particleDir = Path.Combine(effectsBasePath, "particles");
            _modelDir = Path.Combine(effectsBasePath, "models");
            _modelExportDir = Path.Combine(effectsBasePath, "model_exports");

            var jsonPath = Path.Combine(effectsBasePath, "effect_mapping.json");
            if (!File.Exists(jsonPath))
            {
                GD.PrintErr($"[EffectRes] Missing mapping file: {jsonPath}");
                return;
            }

            var json = File.ReadAllText(jsonPath);
            using var doc = JsonDocument.Parse(json);
            // Each section is an object whose property names are integer indices, and names that
            // do not parse are skipped. A JSON null value becomes an empty string, while a
            // non-string value makes GetString throw, which ends loading through the catch.
            var root = doc.RootElement;

            // Load names
            if (root.TryGetProperty("particle_index", out var partIdx))
                foreach (var prop in partIdx.EnumerateObject())
                    if (int.TryParse(prop.Name, out int idx))
                        _particleNames[idx] = prop.Value.GetString() ?? "";

            if (root.TryGetProperty("model_index", out var modIdx))
                foreach (var prop in modIdx.EnumerateObject())
                    if (int.TryParse(prop.Name, out int idx))
                        _modelNames[idx] = prop.Value.GetString() ?? "";

            // Load texture mappings
            if (root.TryGetProperty("particle_textures", out var partTex))
                foreach (var prop in partTex.EnumerateObject())
                    if (int.TryParse(prop.Name, out int idx))
                    {
                        // Names keep their file order, and the getters use that order as lookup
                        // priority.
                        var names = new List<string>();
                        foreach (var name in prop.Value.EnumerateArray())
                            names.Add(name.GetString() ?? "");
                        _particleTextures[idx] = names.ToArray();
                    }

            if (root.TryGetProperty("model_textures", out var modTex))
                foreach (var prop in modTex.EnumerateObject())
                    if (int.TryParse(prop.Name, out int idx))
                    {
                        var names = new List<string>();
                        foreach (var name in prop.Value.EnumerateArray())
                            names.Add(name.GetString() ?? "");
                        _modelTextures[idx] = names.ToArray();
                    }

            _initialized = true;
            GD.Print($"[EffectRes] Loaded: {_particleNames.Count} particles, {_modelNames.Count} models, {_particleTextures.Count} particle tex mappings, {_modelTextures.Count} model tex mappings");
        }
        catch (Exception ex) { GD.PrintErr($"[EffectRes] Init failed: {ex.Message}"); }
    }

    /// <summary>Get texture for particle GARC index.</summary>
    public ImageTexture? GetParticleTexture(int garcIndex)
    {
        if (!_initialized) return null;
        // Names are tried in order and the first PNG that loads is returned, so an absent file
        // does not stop later names from supplying the texture.
        if (_particleTextures.TryGetValue(garcIndex, out var names))
        {
            foreach (var name in names)
            {
                var tex = LoadTexturePng(_particleDir, name);
                if (tex != null) return tex;
            }
        }
        return null;
    }

    /// <summary>Get texture for model GARC index.</summary>
    public ImageTexture? GetModelTexture(int garcIndex)
    {
        if (!_initialized) return null;
        // First try textures from model_exports/
        if (_modelTextures.TryGetValue(garcIndex, out var names))
        {
            foreach (var name in names)
            {
                var tex = LoadTexturePng(_modelExportDir, name);
                if (tex != null) return tex;
            }
        }
        // Fallback: try models dir by model name
        if (_modelNames.TryGetValue(garcIndex, out var modelName))
        {
            // Reached only when no model_exports texture loaded; the single name from model_index
            // is used as the file name in the models folder.
            var tex = LoadTexturePng(_modelDir, modelName);
            if (tex != null) return tex;
        }
        return null;
    }

    /// <summary>
    /// Unknown indices get a generated label, so index 12 gives model_12.
    /// </summary>
    public string GetModelName(int index) => _modelNames.GetValueOrDefault(index, $"model_{index}");
    public string GetParticleName(int index) => _particleNames.GetValueOrDefault(index, $"particle_{index}");

    private ImageTexture? LoadTexturePng(string directory, string name)
    {
        var cacheKey = $"{directory}/{name}";
        if (_textureCache.TryGetValue(cacheKey, out var cached)) return cached;

        var path = Path.Combine(directory, $"{name}.png");
        // Absent files are cached as null, so a file added to disk later stays unseen until
        // Dispose clears the cache.
        if (!File.Exists(path)) { _textureCache[cacheKey] = null; return null; }

        try
        {
            var img = new Image();
            if (img.Load(path) != Error.Ok) { _textureCache[cacheKey] = null; return null; }
            var tex = ImageTexture.CreateFromImage(img);
            _textureCache[cacheKey] = tex;
            return tex;
        }
        catch (Exception ex)
        {
            GD.PrintErr($"[EffectRes] Failed to load {path}: {ex.Message}");
            _textureCache[cacheKey] = null;
            return null;
        }
    }

    public void Dispose()
    {
        _textureCache.Clear();
        _instance = null;
    }
}
