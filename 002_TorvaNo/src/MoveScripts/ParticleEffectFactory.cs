/*
 * Builds Godot GPU particle nodes from named effect entries in a JSON file. BuildSlotNode is the
 * entry point: it loads the effect data and a (stage, index) → key map on first use, then resolves
 * an index through that map or through TextureCache's display name, and otherwise builds a fixed
 * fallback burst. CreateMultiEmitterNodeFrom puts one GpuParticles3D per emitter entry under a
 * Node3D and adds one-shot timers for a delayed start or stop. CreateGpuParticles3DFromToml
 * converts frame-based values at 30 fps into seconds and per-second rates. Textures are read from
 * disk once per name, cleared of color under near-zero alpha, and cached; tinted copies go to a
 * separate cache. All caches and load flags are static and shared, and Reset clears them so the
 * next build reloads everything.
 */
using Godot;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text.Json;
using Localization;

namespace MoveScripts;

/// <summary>
/// Builds particle effect nodes from JSON emitter data:
///   emission shape and rotation, direction and velocity, gravity, damping,
///   scale curves, color gradients over lifetime, sprite-sheet animation
///   and texture color tinting. Falls back to a generic effect when no data is found.
/// </summary>
public static class ParticleEffectFactory
{
    /// <summary>
    /// Keyed by texture name. A failed load is stored as null, so that name returns null without
    /// touching the disk again until Reset.
    /// </summary>
    private static readonly Dictionary<string, Texture2D> _textureCache = [];
    /// <summary>
    /// Stays null until the textures directory is found. While the directory is missing, each
    /// uncached texture lookup probes for it again.
    /// </summary>
    private static string _texturesDir = null;
    /// <summary>
    /// Keyed by texture name plus the tint's R, G and B as formatted text. Null entries record a
    /// missing base texture.
    /// </summary>
    private static readonly Dictionary<string, Texture2D> _tintedTextureCache = [];
    /// <summary>
    /// Keyed by stage, blend choice and billboard mode. Emptied both by Reset and by every run of
    /// EnsureDataLoaded.
    /// </summary>
    private static readonly Dictionary<string, Shader> _shaderCache = [];
    /// <summary>
    /// Used only as part of the shader cache key and in the shader log message.
    /// </summary>
    private static int _lastLoadedChStage = 18;
    private const float DEFAULT_BPS = 30f;

    // Name of the color type used to tint the fallback effect
    private static string _tintName = StringDecryptor.GetString21();

    /// <summary>
    /// Set the color type name used by the fallback effect.
    /// A null name restores the default.
    /// </summary>
    public static void SetTintName(string name)
    {
        // The null-coalescing fallback means passing null restores the initial value rather than
        // storing null.
        _tintName = name ?? StringDecryptor.GetString21();
    }

    // Loaded effect data, keyed by effect name
    private static Dictionary<string, JsonElement> _loadedData = null;
    /// <summary>
    /// Set to true before the file is read, so a missing or broken file is not retried on later
    /// calls until Reset clears the flag.
    /// </summary>
    private static bool _dataLoaded = false;

    // Stage used for (stage, index) lookups
    private static int _currentStage;

    // (stage, index) → effect key mapping
    private static Dictionary<(int, int), string> _indexToGroupKey = null;
    /// <summary>
    /// Same one-shot rule as _dataLoaded. Reset sets it back to false and the map to null.
    /// </summary>
    private static bool _indexGroupMapLoaded = false;

    /// <summary>
    /// Changes only which stage BuildSlotNode uses in later lookups. Nothing is reloaded and nodes
    /// already built are unaffected.
    /// </summary>
    public static void SetStage(int stage)
    {
        _currentStage = stage;
    }

    /// <summary>
    /// Load the (stage, index) → effect key mapping.
    /// </summary>
    private static void LoadESIndexGroupMap()
    {
        // The flag is set before parsing. The map starts empty, so a missing file or a parse error
        // leaves an empty map instead of null.
        if (_indexGroupMapLoaded) return;
        _indexGroupMapLoaded = true;
        _indexToGroupKey = [];
        // The file path is the globalized project path joined with three fixed segments.
        // EnsureDataLoaded uses the same first two segments for its own file.
        string jsonPath = Path.Combine(ProjectSettings.GlobalizePath(StringDecryptor.GetString24()), StringDecryptor.GetString108(), StringDecryptor.GetString109(), StringDecryptor.GetString110());
        if (!File.Exists(jsonPath))
        {
            GD.PrintErr(StringDecryptor.GetString111());
            return;
        }

        try
        {
            using JsonDocument doc = JsonDocument.Parse(File.ReadAllText(jsonPath));
            // Each property maps one "stage_index" key to an effect key. A later key that parses
            // to the same pair overwrites the earlier one; for example, "07_3" and "7_3" both
            // become (7, 3).
            foreach (JsonProperty prop in doc.RootElement.EnumerateObject())
            {
                // Key format: "141_3" → stage 141, toml index 3
                string[] parts = prop.Name.Split('_', 2);
                // Split with a count of 2 keeps everything after the first underscore together.
                // "1_2_3" gives "1" and "2_3", and "2_3" fails TryParse, so the entry is skipped.
                // A key with no underscore gives one part and is also skipped.
                if (parts.Length == 2
                    && int.TryParse(parts[0], out int stageIdx)
                    && int.TryParse(parts[1], out int tomlIdx))
                {
                    // GetString throws for a value that is not a JSON string or null. That ends
                    // the loop in the catch below, and entries added before it are kept.
                    _indexToGroupKey[(stageIdx, tomlIdx)] = prop.Value.GetString();
                }
            }

            GD.Print(StringDecryptor.GetString112() + _indexToGroupKey.Count + StringDecryptor.GetString113());
        }
        catch (Exception ex)
        {
            // After a failure the map keeps whatever entries were added before the exception.
            GD.PrintErr(StringDecryptor.GetString114() + ex.Message);
        }
    }

    /// <summary>
    /// Map a color type name to a display color
    /// </summary>
    private static Color ColorTypeToColor(string colorType)
    {
        // Each case compares the name to a string in turn, and the first match wins. Any name that
        // matches none of them gets a light gray with all channels at 0.85.
        return colorType switch
        {
            var s when s == StringDecryptor.GetString115() => new Color(1.0f, 0.45f, 0.05f, 1.0f),
            var s when s == StringDecryptor.GetString118() => new Color(0.2f, 0.55f, 1.0f, 1.0f),
            var s when s == StringDecryptor.GetString119() => new Color(0.25f, 0.85f, 0.2f, 1.0f),
            var s when s == StringDecryptor.GetString123() => new Color(1.0f, 0.85f, 0.1f, 1.0f),
            var s when s == StringDecryptor.GetString125() => new Color(0.5f, 0.88f, 1.0f, 1.0f),
            var s when s == StringDecryptor.GetString124() => new Color(0.85f, 0.22f, 0.15f, 1.0f),
            var s when s == StringDecryptor.GetString127() => new Color(0.65f, 0.15f, 0.7f, 1.0f),
            var s when s == StringDecryptor.GetString128() => new Color(0.85f, 0.65f, 0.3f, 1.0f),
            var s when s == StringDecryptor.GetString129() => new Color(0.55f, 0.62f, 1.0f, 1.0f),
            var s when s == StringDecryptor.GetString131() => new Color(1.0f, 0.3f, 0.6f, 1.0f),
            var s when s == StringDecryptor.GetString126() => new Color(0.55f, 0.75f, 0.1f, 1.0f),
            var s when s == StringDecryptor.GetString116() => new Color(0.72f, 0.6f, 0.3f, 1.0f),
            var s when s == StringDecryptor.GetString120() => new Color(0.45f, 0.2f, 0.65f, 1.0f),
            var s when s == StringDecryptor.GetString130() => new Color(0.35f, 0.15f, 0.9f, 1.0f),
            var s when s == StringDecryptor.GetString117() => new Color(0.4f, 0.28f, 0.22f, 1.0f),
            var s when s == StringDecryptor.GetString121() => new Color(0.6f, 0.6f, 0.72f, 1.0f),
            var s when s == StringDecryptor.GetString122() => new Color(1.0f, 0.6f, 0.85f, 1.0f),
            _ => new Color(0.85f, 0.85f, 0.85f, 1.0f),
        };
    }

    /// <summary>
    /// Starts as (0, 0, -1), Godot's forward direction.
    /// </summary>
    private static Vector3 _forwardAxis = new Vector3(0, 0, -1);

    public static Vector3 ForwardAxis
    {
        get => _forwardAxis;
        set => _forwardAxis = value;
    }

    /// <summary>
    /// Clear all caches and loaded data so the next access reloads everything.
    /// </summary>
    public static void Reset()
    {
        // Clears the texture, tinted-texture and shader caches, the effect data, the index map and
        // the textures directory. The tint name, current stage and forward axis keep their values.
        _shaderCache.Clear();
        _textureCache.Clear();
        _tintedTextureCache.Clear();
        _dataLoaded = false;
        _indexGroupMapLoaded = false;
        _loadedData = null;
        _indexToGroupKey = null;
        _texturesDir = null;
        GD.Print(StringDecryptor.GetString132());
    }

    /// <summary>
    /// Load all effect data. Called once on demand.
    /// </summary>
    private static void EnsureDataLoaded()
    {
        // Runs once until Reset. The flag is set first, so a failure is not retried on every
        // BuildSlotNode call.
        if (_dataLoaded) return;
        _dataLoaded = true;
        // Any (re)load of effect data also discards cached shaders.
        _shaderCache.Clear();

        string jsonPath = Path.Combine(ProjectSettings.GlobalizePath(StringDecryptor.GetString24()), StringDecryptor.GetString108(), StringDecryptor.GetString109(), StringDecryptor.GetString133());

        if (!File.Exists(jsonPath))
        {
            GD.PrintErr(StringDecryptor.GetString134() + jsonPath);
            // A missing file leaves an empty dictionary rather than null. Lookups then just miss,
            // and BuildSlotNode reaches its fallback.
            _loadedData = [];
            return;
        }

        try
        {
            using JsonDocument doc = JsonDocument.Parse(File.ReadAllText(jsonPath));
            _loadedData = [];
            foreach (JsonProperty prop in doc.RootElement.EnumerateObject())
            {
                // Clone is required because the JsonDocument is disposed when the using scope
                // ends. Uncloned elements would refer to the document's released buffers.
                _loadedData[prop.Name] = prop.Value.Clone();
            }

            GD.Print(StringDecryptor.GetString112() + _loadedData.Count + StringDecryptor.GetString135());
        }
        catch (Exception ex)
        {
            GD.PrintErr(StringDecryptor.GetString136() + ex.Message);
            // On a parse error all effect data is dropped, including entries added before the
            // exception.
            _loadedData = [];
        }
    }

    /// <summary>
    /// Create a Node3D containing the particle systems for an effect index.
    /// Looks up the current stage's mapping first, then the texture cache's
    /// display name, and finally builds a generic fallback effect.
    /// </summary>
    public static Godot.Node3D BuildSlotNode(int esIndex)
    {
        // Both loaders run before any lookup. After EnsureDataLoaded, _loadedData is never null,
        // so the TryGetValue calls below are safe to make.
        EnsureDataLoaded();
        LoadESIndexGroupMap();

        // The stage map has priority. If the mapped key has no entry in the effect data, the
        // lookup falls through to the display-name path.
        if (_indexToGroupKey != null && _indexToGroupKey.TryGetValue((_currentStage, esIndex), out string tomlKey))
        {
            if (_loadedData.TryGetValue(tomlKey, out JsonElement vfxData))
            {
                GD.Print(StringDecryptor.GetString137() + _currentStage + StringDecryptor.GetString138() + esIndex + StringDecryptor.GetString139() + tomlKey + StringDecryptor.GetString140());
                return CreateMultiEmitterNodeFrom(vfxData, tomlKey, esIndex);
            }
        }

        // The display-name route is tried only once the shared TextureCache reports it is loaded.
        TextureCache nd = TextureCache.GetInstance();
        if (nd.IsLoaded())
        {
            string rtKey = nd.GetDisplayName(esIndex);
            // The display name is used directly as an effect key, unless it is null, starts with
            // the given prefix, or has no entry in the data.
            if (rtKey != null && !rtKey.StartsWith(StringDecryptor.GetString141()) && _loadedData.TryGetValue(rtKey, out JsonElement mem))
            {
                GD.Print(StringDecryptor.GetString142() + rtKey + StringDecryptor.GetString143() + esIndex + StringDecryptor.GetString144());
                return CreateMultiEmitterNodeFrom(mem, rtKey, esIndex);
            }
            GD.Print(StringDecryptor.GetString145() + esIndex + StringDecryptor.GetString146() + rtKey + StringDecryptor.GetString147());
        }

        // Reached when neither route finds effect data.
        return CreateParticleFallback(esIndex);
    }

    /// <summary>
    /// Small translucent sphere used as a simple marker for an effect index.
    /// </summary>
    public static Godot.MeshInstance3D CreateSphereMarker(int esIndex)
    {
        // The sphere has radius 8 and height 16, so it is a full sphere. It casts no shadow, and
        // the caller must add it to the scene.
        var m = new Godot.MeshInstance3D { Name = StringDecryptor.GetString148() + esIndex, CastShadow = Godot.GeometryInstance3D.ShadowCastingSetting.Off };
        var sm = new Godot.SphereMesh { Radius = 8f, Height = 16f, RadialSegments = 12, Rings = 6 };
        m.Mesh = sm;
        // Unshaded material with alpha 0.85, so the marker stays visible regardless of lighting
        // and slightly see-through.
        var mat = new Godot.StandardMaterial3D { ShadingMode = Godot.BaseMaterial3D.ShadingModeEnum.Unshaded, Transparency = Godot.BaseMaterial3D.TransparencyEnum.Alpha, AlbedoColor = new Godot.Color(0.8f, 0.8f, 0.8f, 0.85f) };
        m.MaterialOverride = mat;
        return m;
    }

    /// <summary>
    /// Create a multi-emitter node from a specific key's data.
    /// Emitters with a delayed start or stop get a one-shot timer.
    /// </summary>
    private static Godot.Node3D CreateMultiEmitterNodeFrom(
        JsonElement vfxData, string tomlKey, int esIndex, bool forceStandard = false)
    {
        // The node name is a prefix, the index, a separator and the effect key, which ties the
        // node back to its data entry.
        var node = new Godot.Node3D { Name = StringDecryptor.GetString149() + esIndex + StringDecryptor.GetString150() + tomlKey };

        // An entry with no emitter list still yields an empty, named node instead of null.
        if (!vfxData.TryGetProperty(StringDecryptor.GetString151(), out JsonElement emitters))
        {
            GD.PrintErr(StringDecryptor.GetString152() + tomlKey + StringDecryptor.GetString153());
            return node;
        }

        int count = 0;
        foreach (JsonElement e in emitters.EnumerateArray())
        {
            // Each array element becomes one particle node. A null result is skipped and not
            // counted.
            GpuParticles3D gp = CreateGpuParticles3DFromToml(e, forceStandard);

            if (gp != null)
            {
                count++;
                node.AddChild(gp, false, Node.InternalMode.Disabled);
                // The metadata is set by CreateGpuParticles3DFromToml in seconds. Autostart timers
                // start counting only when the returned node enters the scene tree, so both delays
                // are measured from that moment.
                if (gp.HasMeta(StringDecryptor.GetString154()))
                {
                    // One-shot timer to start particles after delay elapses.
                    var state = new DelayedEmitter();
                    // GetMeta returns a Variant, which is cast back to the float that was stored.
                    float delay = (float)gp.GetMeta(StringDecryptor.GetString154());
                    var timer = new Godot.Timer
                    {
                        WaitTime = delay,
                        OneShot = true,
                        Autostart = true,
                    };
                    state.Particles = gp;
                    // The handler is a method on a small holder object that keeps the particle
                    // reference, so no lambda capture is needed.
                    timer.Timeout += state.StartEmitting;
                    node.AddChild(timer, false, Node.InternalMode.Disabled);
                }
                // This timer starts at the same time as the delay timer. Its wait time already
                // includes the delay, because the stop time was computed as delay plus duration.
                if (gp.HasMeta(StringDecryptor.GetString155()))
                {
                    // One-shot timer to stop particles after duration elapses.
                    var state = new DelayedStopper();
                    // For example, a 15-frame delay with a 360-frame duration gives (15 + 360) /
                    // 30 = 12.5 seconds.
                    float duration = (float)gp.GetMeta(StringDecryptor.GetString155());
                    var timer = new Godot.Timer
                    {
                        WaitTime = duration,
                        OneShot = true,
                        Autostart = true,
                    };
                    state.Particles = gp;
                    timer.Timeout += state.StopEmitting;
                    node.AddChild(timer, false, Node.InternalMode.Disabled);
                }
            }
        }

        // Logs the effect key, how many emitters were built and the forceStandard flag.
        GD.Print(StringDecryptor.GetString156() + tomlKey + StringDecryptor.GetString157() + count + StringDecryptor.GetString158() + forceStandard + StringDecryptor.GetString144());
        return node;
    }

    /// <summary>
    /// Create a single Godot GpuParticles3D node from one emitter's data.
    /// </summary>
    private static Godot.GpuParticles3D CreateGpuParticles3DFromToml(
        JsonElement emitter, bool forceStandardAxis = false)
    {
        // JSON timings are in frames at this rate. Lifetimes, delays, speeds and gravity are all
        // divided or multiplied by 30.
        const int VFX_FPS = 30;
        string name = GetString(emitter, StringDecryptor.GetString9(), StringDecryptor.GetString159());
        // GetInt uses GetInt32, so the amount must be a whole number within Int32 range or the
        // call throws.
        int amount = GetInt(emitter, StringDecryptor.GetString160(), 10);
        // Frames converted to seconds
        float startLife = GetFloat(emitter, StringDecryptor.GetString161(), 10f) / VFX_FPS;
        // With both defaults of 10 frames, start and end life are each 10 / 30 ≈ 0.333 s, and so
        // is the average.
        float endLife = GetFloat(emitter, StringDecryptor.GetString162(), 10f) / VFX_FPS;
        float avgLife = (startLife + endLife) / 2.0f;
        // Any average below 0.05 s (1.5 frames) jumps to 0.1 s, not to 0.05 s.
        if (avgLife < 0.05f) avgLife = 0.1f; // Minimum visible lifetime

        float[] sta_power = GetArray(emitter, StringDecryptor.GetString163(), [5f, 5f, 5f]);
        // The mean of the three components is halved to give the base particle size. The default
        // [5, 5, 5] gives 2.5, and anything below 0.01 becomes 0.5.
        float avgPower = (sta_power[0] + sta_power[1] + sta_power[2]) / 3.0f * 0.5f;
        if (avgPower < 0.01f) avgPower = 0.5f;

        float[] baseColor = GetArray(emitter, StringDecryptor.GetString164(), [1f, 1f, 1f]);
        // Blending is additive unless the flag is explicitly false.
        bool additive = GetBoolOrDefault(emitter, StringDecryptor.GetString165(), true);
        string colorType = GetString(emitter, StringDecryptor.GetString166(), null);
        float startSpeed = GetFloat(emitter, StringDecryptor.GetString167(), 0f);
        float[] emitDir = GetArray(emitter, StringDecryptor.GetString168(), [0f, 0f, 1f]);
        float extraSpeed = GetFloat(emitter, StringDecryptor.GetString169(), 0f);
        float spreadFactor = GetFloat(emitter, StringDecryptor.GetString170(), 0.15f);
        float gravityStrength = GetFloat(emitter, StringDecryptor.GetString171(), 0f);
        float[] gravityDir = GetArray(emitter, StringDecryptor.GetString172(), [0f, 1f, 0f]);
        // The default of 1 means velocity is fully kept, so the damping step below is skipped.
        float velocityRetain = GetFloat(emitter, StringDecryptor.GetString173(), 1f);

        // Alpha timing
        JsonElement fadeOutProp = default;
        // When present, the fade block supplies the color hold stop, the alpha hold stop, the peak
        // alpha and, further down, the start and end alpha.
        bool hasFadeOut = emitter.TryGetProperty(StringDecryptor.GetString174(), out fadeOutProp);
        float peakAlpha = 1f, colorHold = 0.25f, alphaHold = 0.75f;
        if (hasFadeOut)
        {
            colorHold = GetFloat(fadeOutProp, StringDecryptor.GetString175(), 0.25f);
            alphaHold = GetFloat(fadeOutProp, StringDecryptor.GetString176(), 0.75f);
            peakAlpha = GetFloat(fadeOutProp, StringDecryptor.GetString177(), 1f);
        }

        // Color over lifetime
        JsonElement colorCurveProp = default;
        bool hasColorCurve = emitter.TryGetProperty(StringDecryptor.GetString178(), out colorCurveProp);

        // Scale over lifetime (primary or alternate block)
        JsonElement scaleProp = default;
        bool hasScale = emitter.TryGetProperty(StringDecryptor.GetString179(), out scaleProp);
        // The alternate scale block is read only when the primary one is absent. Both write into
        // scaleProp, and later branches check hasScale first.
        bool hasAltScale = !hasScale && emitter.TryGetProperty(StringDecryptor.GetString180(), out scaleProp);

        // -- Emission settings --
        JsonElement emitProp = default;
        bool hasEmit = emitter.TryGetProperty(StringDecryptor.GetString181(), out emitProp);
        // Without an emission block, the emitter spawns one particle every frame, keeps emitting,
        // has no delay, and has a 360-frame duration.
        float emitCount = hasEmit ? GetFloat(emitProp, StringDecryptor.GetString182(), 1f) : 1f;
        float emitInterval = hasEmit ? GetFloat(emitProp, StringDecryptor.GetString183(), 1f) : 1f;
        bool keepEmitting = hasEmit ? GetBoolOrDefault(emitProp, StringDecryptor.GetString184(), true) : true;
        float delayFrames = hasEmit ? GetFloat(emitProp, StringDecryptor.GetString185(), 0f) : 0f;
        float durationFrames = hasEmit ? GetFloat(emitProp, StringDecryptor.GetString186(), 360f) : 360f;

        // The interval is floored at 0.1 frames to avoid division by zero. For example, a count of
        // 1 every 2 frames gives 0.5 × 30 = 15 particles per second.
        float particlesPerSecond = emitCount / Mathf.Max(emitInterval, 0.1f) * VFX_FPS;
        // The count is the number of particles alive at once: rate × lifetime, at least 2. With 15
        // per second and 0.333 s this gives 5.
        int particleCount = Mathf.Max(2, Mathf.RoundToInt(particlesPerSecond * avgLife));
        // With an amount of 10 the floor is max(2, 7) = 7, so 5 is raised to 7.
        particleCount = Mathf.Max(particleCount, Mathf.Max(2, (int)(amount * 0.75f))); // Minimum: at least 75% of listed Amount

        // Cap to listed amount
        particleCount = Mathf.Min(particleCount, amount);

        // -- Rotation --
        float[] rotation = hasEmit ? GetArray(emitProp, StringDecryptor.GetString187(), new float[3]) : new float[3];

        // Stays identity unless some rotation component exceeds 0.001. Basis(axis, angle) takes
        // angles in radians.
        Basis baseRotation = Basis.Identity;

        if (Mathf.Abs(rotation[0]) > 0.001f || Mathf.Abs(rotation[1]) > 0.001f || Mathf.Abs(rotation[2]) > 0.001f)
        {
            // Compose full Euler: Rx(X) * Ry(Y) * Rz(Z)
            var rx = new Godot.Basis(Godot.Vector3.Right, rotation[0]);
            var ry = new Godot.Basis(Godot.Vector3.Up, rotation[1]);
            var rz = new Godot.Basis(Godot.Vector3.Back, rotation[2]);
            baseRotation = rx * ry * rz;
        }

        // -- Emission box position offset --
        float[] emitBoxPos = hasEmit ? GetArray(emitProp, StringDecryptor.GetString188(), new float[3]) : new float[3];

        // -- GpuParticles3D --
        var gp = new Godot.GpuParticles3D
        {
            Name = name,
            Amount = particleCount,
            Lifetime = avgLife,
            OneShot = false,
            Emitting = true,
            FixedFps = VFX_FPS,
            LocalCoords = false,
        };

        // Delayed emission: particles start stopped, a timer activates them after the delay.
        if (delayFrames > 0f)
        {
            // For example, a 15-frame delay becomes 0.5 s.
            float delaySec = delayFrames / VFX_FPS;
            // The node starts stopped. The DelayedEmitter timer created in
            // CreateMultiEmitterNodeFrom turns emission on.
            gp.Emitting = false;
            gp.SetMeta(StringDecryptor.GetString154(), delaySec);
        }

        // Delayed deactivation: stop emitting after delay + duration.
        if (!keepEmitting)
        {
            // Metadata for the stop timer is added only when the emitter is not set to keep
            // emitting.
            float stopSec = (delayFrames + durationFrames) / VFX_FPS;
            gp.SetMeta(StringDecryptor.GetString155(), stopSec);
        }

        gp.CastShadow = Godot.GeometryInstance3D.ShadowCastingSetting.Off;
        // The box runs from -500 to +500 on each axis, so culling does not hide particles that
        // travel far from the emitter.
        gp.VisibilityAabb = new Godot.Aabb(
            new Godot.Vector3(-500f, -500f, -500f),
            new Godot.Vector3(1000f, 1000f, 1000f)
        );

        // Near-zero offsets are ignored. With forceStandardAxis the Z offset is negated, matching
        // the direction flip applied further down.
        if (Mathf.Abs(emitBoxPos[0]) > 0.001f || Mathf.Abs(emitBoxPos[1]) > 0.001f || Mathf.Abs(emitBoxPos[2]) > 0.001f)
        {
            float emitZ = forceStandardAxis ? -emitBoxPos[2] : emitBoxPos[2];
            gp.Position = new Godot.Vector3(emitBoxPos[0], emitBoxPos[1], emitZ);
        }

        var pm = new Godot.ParticleProcessMaterial();

        // -- Emission shape --
        string spawnType = hasEmit ? GetString(emitProp, StringDecryptor.GetString190(), StringDecryptor.GetString189()) : StringDecryptor.GetString189();
        // The emission block's scale array uses the same key as the emitter's size array. It
        // multiplies each shape's radius, and defaults to ones.
        float[] spawnScale = hasEmit ? GetArray(emitProp, StringDecryptor.GetString163(), [1f, 1f, 1f]) : [1f, 1f, 1f];

        // Ring shape: radius is the ring's X scale times the spawn X scale, and height is Y times
        // Y. Inner radius 0 fills the whole disc. The ring axis is the rotated +Y.
        if (spawnType == StringDecryptor.GetString191())
        {
            float[] ringScale = hasEmit ? GetArray(emitProp, StringDecryptor.GetString192(), [1f, 1f, 1f]) : [1f, 1f, 1f];
            pm.EmissionShape = Godot.ParticleProcessMaterial.EmissionShapeEnum.Ring;
            pm.EmissionRingRadius = ringScale[0] * spawnScale[0];
            pm.EmissionRingInnerRadius = 0f;
            pm.EmissionRingHeight = ringScale[1] * spawnScale[1];
            pm.EmissionRingAxis = baseRotation * new Godot.Vector3(0, 1, 0);
        }
        else if (spawnType == StringDecryptor.GetString193())
        {
            // This shape is a flat ring whose inner radius is a fraction of the outer one. For
            // example, radius 10 with ratio 0.5 gives inner radius 5. Height is fixed at 0.1, and
            // the axis is the rotated +Z.
            float[] cirScale = hasEmit ? GetArray(emitProp, StringDecryptor.GetString192(), [1f, 1f]) : [1f, 1f];
            float innerRatio = hasEmit ? GetFloat(emitProp, StringDecryptor.GetString194(), 0f) : 0f;
            pm.EmissionShape = Godot.ParticleProcessMaterial.EmissionShapeEnum.Ring;
            float pRadius = cirScale[0] * spawnScale[0];
            pm.EmissionRingRadius = pRadius;
            pm.EmissionRingInnerRadius = innerRatio * pRadius;
            pm.EmissionRingHeight = 0.1f;
            pm.EmissionRingAxis = baseRotation * new Godot.Vector3(0, 0, 1);
        }
        else if (spawnType == StringDecryptor.GetString195())
        {
            // Sphere radius defaults to 5 times the spawn X scale.
            float[] sphScale = hasEmit ? GetArray(emitProp, StringDecryptor.GetString192(), [5f, 5f]) : [5f, 5f];
            pm.EmissionShape = Godot.ParticleProcessMaterial.EmissionShapeEnum.Sphere;
            pm.EmissionSphereRadius = sphScale[0] * spawnScale[0];
        }
        else
        {
            // Any other spawn type, including the default, emits from a single point.
            pm.EmissionShape = Godot.ParticleProcessMaterial.EmissionShapeEnum.Point;
        }

        // -- Emission direction --
        var direction = new Godot.Vector3(emitDir[0], emitDir[1], emitDir[2]);
        // A zero direction is replaced with +Z both before and after rotation. This keeps
        // Normalized() from receiving a zero vector.
        if (direction.LengthSquared() < 0.001f)
            direction = new Godot.Vector3(0, 0, 1);
        direction = baseRotation * direction;
        if (direction.LengthSquared() < 0.001f)
            direction = new Godot.Vector3(0, 0, 1);

        // Negative speed reverses the direction
        if (startSpeed < 0f)
            direction = -direction;
        // forceStandardAxis flips the direction again. A negative speed combined with this flag
        // therefore cancels out to the original direction.
        if (forceStandardAxis)
            direction = -direction;

        pm.Direction = direction.Normalized();
        // Spread is in degrees. The default factor 0.15 gives 9°, and the result is always clamped
        // to 2–45°.
        pm.Spread = Mathf.Clamp(spreadFactor * 60f, 2f, 45f);

        // -- Velocity --
        float startVelMag = (Mathf.Abs(startSpeed) + Mathf.Abs(extraSpeed)) * VFX_FPS;
        // The sign of the speed is already carried by the direction, so only magnitudes are summed
        // here. For example, speed -2 plus extra 1 gives 3 × 30 = 90 units/s, randomized between
        // 72 and 108.
        pm.InitialVelocityMin = startVelMag * 0.8f;
        pm.InitialVelocityMax = startVelMag * 1.2f;
        // Logs the resolved direction, speed, spread, size, particle count and lifetime for each
        // emitter.
        GD.Print(StringDecryptor.GetString196() + name + StringDecryptor.GetString197() + pm.Direction
            + StringDecryptor.GetString198() + startVelMag.ToString(StringDecryptor.GetString199())
            + StringDecryptor.GetString200() + pm.Spread.ToString(StringDecryptor.GetString201())
            + StringDecryptor.GetString202() + avgPower.ToString(StringDecryptor.GetString201())
            + StringDecryptor.GetString203() + particleCount
            + StringDecryptor.GetString204() + avgLife.ToString(StringDecryptor.GetString91())
            + StringDecryptor.GetString205());

        // -- Gravity --
        float gravityScale = gravityStrength * VFX_FPS;
        // Strength is per frame, so it is scaled by 30. A strength of 0.5 with the default
        // direction (0, 1, 0) gives gravity (0, 15, 0), pointing upward.
        pm.Gravity = new Godot.Vector3(gravityDir[0] * gravityScale, gravityDir[1] * gravityScale, gravityDir[2] * gravityScale);

        // -- Damping (deceleration) --
        if (velocityRetain < 0.999f)
        {
            // Damping grows with the fraction of velocity lost each frame. For example, retaining
            // 0.9 gives 0.1 × 30 × 10 = 30 for both min and max.
            float damping = (1f - velocityRetain) * VFX_FPS * 10f;
            pm.DampingMin = damping;
            pm.DampingMax = damping;
        }

        // -- Scale over lifetime --
        if (hasScale)
        {
            // Each stop's three components are averaged and divided by the largest average, so the
            // curve peaks at 1. Start 0, middle 2 and end 0 give points (0, 0), (p, 1) and (1, 0).
            float[] scaleStart = GetArray(scaleProp, StringDecryptor.GetString206(), [1f, 1f, 1f]);
            float[] scaleMid = GetArray(scaleProp, StringDecryptor.GetString177(), [1f, 1f, 1f]);
            float[] scaleEnd = GetArray(scaleProp, StringDecryptor.GetString207(), new float[3]);
            float fadeIn = GetFloat(scaleProp, StringDecryptor.GetString175(), 1f);
            float fadeOutMagnitude = GetFloat(scaleProp, StringDecryptor.GetString176(), 1f);

            float avgStart = (scaleStart[0] + scaleStart[1] + scaleStart[2]) / 3.0f;
            float avgMid = (scaleMid[0] + scaleMid[1] + scaleMid[2]) / 3.0f;
            float avgEnd = (scaleEnd[0] + scaleEnd[1] + scaleEnd[2]) / 3.0f;
            float avgPeak = Mathf.Max(avgStart, Mathf.Max(avgMid, avgEnd));
            // If every average is at or below 0.001, the peak becomes 1 to avoid dividing by zero.
            // The curve then uses the raw averages.
            if (avgPeak < 0.001f) avgPeak = 1f;

            var scaleTex = new Godot.CurveTexture();
            var curve = new Godot.Curve();

            // The middle point is placed at the fade-in share of fade-in plus fade-out. With both
            // at 1 this is about 0.4998, and the clamp keeps it strictly between the end points.
            float fadeInProportion = fadeIn / (fadeIn + fadeOutMagnitude + 0.001f);
            fadeInProportion = Mathf.Clamp(fadeInProportion, 0.1f, 0.9f);
            curve.AddPoint(new Godot.Vector2(0, avgStart / avgPeak), 0, 0, Godot.Curve.TangentMode.Free, Godot.Curve.TangentMode.Free);
            curve.AddPoint(new Godot.Vector2(fadeInProportion, avgMid / avgPeak), 0, 0, Godot.Curve.TangentMode.Free, Godot.Curve.TangentMode.Free);
            curve.AddPoint(new Godot.Vector2(1, avgEnd / avgPeak), 0, 0, Godot.Curve.TangentMode.Free, Godot.Curve.TangentMode.Free);
            scaleTex.Curve = curve;
            pm.ScaleCurve = scaleTex;
            // The curve only shapes scale relative to the peak, so absolute size is base size ×
            // peak. For example, 2.5 × 2 gives a range of 4 to 6.
            pm.ScaleMin = avgPower * avgPeak * 0.8f;
            pm.ScaleMax = avgPower * avgPeak * 1.2f;
        }
        else if (hasAltScale)
        {
            float[] rscl_start = GetArray(scaleProp, StringDecryptor.GetString206(), [5f, 5f, 5f]);
            float[] rscl_mid = GetArray(scaleProp, StringDecryptor.GetString177(), [10f, 10f, 10f]);
            float[] rscl_end = GetArray(scaleProp, StringDecryptor.GetString207(), [20f, 20f, 20f]);

            // The alternate block's averages are halved. The defaults 5, 10 and 20 give 2.5, 5 and
            // 10, a peak of 10, and curve values 0.25, 0.5 and 1.
            float avgstart = (rscl_start[0] + rscl_start[1] + rscl_start[2]) / 3.0f * 0.5f;
            float avgmid = (rscl_mid[0] + rscl_mid[1] + rscl_mid[2]) / 3.0f * 0.5f;
            float avgend = (rscl_end[0] + rscl_end[1] + rscl_end[2]) / 3.0f * 0.5f;
            float avgPeak = Mathf.Max(avgstart, Mathf.Max(avgmid, avgend));
            if (avgPeak < 0.01f) avgPeak = 0.5f;

            float startDur = GetFloat(scaleProp, StringDecryptor.GetString175(), 0.5f);
            float endDur = GetFloat(scaleProp, StringDecryptor.GetString176(), 0.5f);
            // Same middle-point rule as the primary block, but both durations default to 0.5,
            // which places the point at about 0.4995.
            float fadeInProportion = Mathf.Clamp(startDur / (startDur + endDur + 0.001f), 0.1f, 0.9f);

            var scaleTex = new Godot.CurveTexture();
            var curve = new Godot.Curve();

            curve.AddPoint(new Godot.Vector2(0, avgstart / avgPeak), 0, 0, Godot.Curve.TangentMode.Free, Godot.Curve.TangentMode.Free);
            curve.AddPoint(new Godot.Vector2(fadeInProportion, avgmid / avgPeak), 0, 0, Godot.Curve.TangentMode.Free, Godot.Curve.TangentMode.Free);
            curve.AddPoint(new Godot.Vector2(1, avgend / avgPeak), 0, 0, Godot.Curve.TangentMode.Free, Godot.Curve.TangentMode.Free);
            scaleTex.Curve = curve;
            pm.ScaleCurve = scaleTex;
            // Here the size comes only from the peak, not from the emitter's base size. With the
            // defaults, the range is 8 to 12.
            pm.ScaleMin = avgPeak * 0.8f;
            pm.ScaleMax = avgPeak * 1.2f;
            avgPower = avgPeak;
        }
        else
        {
            // Without any scale block, size varies linearly. For example, a base of 2.5 with an
            // extra factor of 0.4 gives a range of 2.5 to 3.5.
            pm.ScaleMin = avgPower;
            pm.ScaleMax = avgPower * (1f + GetFloat(emitter, StringDecryptor.GetString208(), 0f));
        }

        // -- Color gradient with fade-in and fade-out timing --
        var gradient = new Godot.Gradient();

        // Start and end alpha default to 0, so particles fade in and out around the peak alpha
        // held in between.
        float startAlpha = hasFadeOut ? GetFloat(fadeOutProp, StringDecryptor.GetString206(), 0f) : 0f;
        float holdAlpha = peakAlpha;
        float endAlpha = hasFadeOut ? GetFloat(fadeOutProp, StringDecryptor.GetString207(), 0f) : 0f;

        if (hasColorCurve)
        {
            // Each color stop falls back to the emitter's base color when its key is absent.
            float[] fadeInColor = GetArray(colorCurveProp, StringDecryptor.GetString206(), baseColor);
            float[] holdColor = GetArray(colorCurveProp, StringDecryptor.GetString177(), baseColor);
            float[] fadeOutColor = GetArray(colorCurveProp, StringDecryptor.GetString207(), baseColor);

            float cfi = GetFloat(colorCurveProp, StringDecryptor.GetString175(), 0.25f);
            float cfo = GetFloat(colorCurveProp, StringDecryptor.GetString176(), 0.25f);
            // The hold section starts at cfi, clamped to 0.15–0.85, and ends at 1 − cfo, which is
            // kept at least 0.05 later. Defaults give stops at 0.25 and 0.75, while cfi 0.8 with
            // cfo 0.5 gives 0.8 and 0.85.
            float clampedCfi = Mathf.Clamp(cfi, 0.15f, 0.85f);
            float clampedCfo = Mathf.Clamp(1.0f - cfo, clampedCfi + 0.05f, 0.99f);

            gradient.SetColor(0, new Godot.Color(fadeInColor[0], fadeInColor[1], fadeInColor[2], startAlpha));
            gradient.AddPoint(clampedCfi, new Godot.Color(holdColor[0], holdColor[1], holdColor[2], holdAlpha));
            gradient.AddPoint(clampedCfo, new Godot.Color(holdColor[0], holdColor[1], holdColor[2], holdAlpha));
            gradient.SetColor(
                gradient.GetPointCount() - 1,
                new Godot.Color(fadeOutColor[0], fadeOutColor[1], fadeOutColor[2], endAlpha));
        }
        else
        {
            float r0 = baseColor[0], g0 = baseColor[1], b0 = baseColor[2];
            gradient.SetColor(0, new Godot.Color(r0, g0, b0, startAlpha));
            // Without a color curve the color stays fixed and only alpha ramps. Stops at 0.25 and
            // 0.75 come from the defaults colorHold 0.25 and alphaHold 0.75.
            gradient.AddPoint(Mathf.Clamp(colorHold, 0.01f, 0.99f), new Godot.Color(r0, g0, b0, holdAlpha));
            // The lower bound uses the unclamped colorHold. For example, alphaHold 0.2 with
            // colorHold 0.25 moves the second stop to 0.26.
            gradient.AddPoint(Mathf.Clamp(alphaHold, colorHold + 0.01f, 0.99f), new Godot.Color(r0, g0, b0, holdAlpha));
            gradient.SetColor(gradient.GetPointCount() - 1, new Godot.Color(r0, g0, b0, endAlpha));
        }

        var tex = new Godot.GradientTexture1D { Gradient = gradient };
        // Takes effect on the quad only because the material below uses vertex color as albedo.
        pm.ColorRamp = tex;

        // -- Sprite-sheet animation --
        int animHFrames = 1, animVFrames = 1;
        // Columns and rows are strings that ParseSubsCount turns into frame counts. An absent
        // sheet block leaves both counts at 1.
        if (emitter.TryGetProperty(StringDecryptor.GetString209(), out JsonElement aabEl))
        {
            string colsStr = GetString(aabEl, StringDecryptor.GetString210(), StringDecryptor.GetString211());
            string rowsStr = GetString(aabEl, StringDecryptor.GetString212(), StringDecryptor.GetString211());
            animHFrames = ParseSubsCount(colsStr);
            animVFrames = ParseSubsCount(rowsStr);

            // With speed 1 and offset 0, each particle plays the sheet once over its lifetime,
            // starting from the first frame.
            if (animHFrames > 1 || animVFrames > 1)
            {
                // Animation follows the particle lifetime
                pm.AnimSpeedMin = 1.0f;
                pm.AnimSpeedMax = 1.0f;
                pm.AnimOffsetMin = 0.0f;
                pm.AnimOffsetMax = 0.0f;
            }
        }

        string tintMode = GetString(emitter, StringDecryptor.GetString213(), StringDecryptor.GetString214());
        // The color vector defaults to mid-gray with alpha 1. A fourth component is optional.
        float[] colorVec = GetArray(emitter, StringDecryptor.GetString215(), [0.5f, 0.5f, 0.5f, 1.0f]);

        gp.ProcessMaterial = pm;

        // -- Draw pass: 1:1 quad, unshaded with vertex color --
        var quad = new Godot.QuadMesh { Size = new Godot.Vector2(1.0f, 1.0f) };

        // One value selects FixedY, another turns billboarding off, and any other value, including
        // the default, faces the camera.
        string billboard = GetString(emitter,
            StringDecryptor.GetString224(),
            StringDecryptor.GetString225());

        // Depth testing is off, so particles draw over scene geometry. Culling is off, so
        // non-billboard quads show from both sides.
        var mat = new Godot.StandardMaterial3D
        {
            ShadingMode = Godot.BaseMaterial3D.ShadingModeEnum.Unshaded,
            Transparency = Godot.BaseMaterial3D.TransparencyEnum.Alpha,
            BlendMode = additive ? Godot.BaseMaterial3D.BlendModeEnum.Add : Godot.BaseMaterial3D.BlendModeEnum.Mix,
            CullMode = Godot.BaseMaterial3D.CullModeEnum.Disabled,
            NoDepthTest = true,
            VertexColorUseAsAlbedo = true,
            BillboardMode = billboard == StringDecryptor.GetString226() ? Godot.BaseMaterial3D.BillboardModeEnum.FixedY
                           : billboard == StringDecryptor.GetString227() ? Godot.BaseMaterial3D.BillboardModeEnum.Disabled
                           : Godot.BaseMaterial3D.BillboardModeEnum.Enabled,
            BillboardKeepScale = true,
        };

        // A sprite sheet overrides whatever billboard mode was chosen above. Looping is off, so
        // the last frame holds until the particle dies.
        if (animHFrames > 1 || animVFrames > 1)
        {
            mat.ParticlesAnimHFrames = animHFrames;
            mat.ParticlesAnimVFrames = animVFrames;
            mat.ParticlesAnimLoop = false;
            // Frame counts take effect only in particle billboard mode.
            mat.BillboardMode = Godot.BaseMaterial3D.BillboardModeEnum.Particles;
        }

        var colorTint = new Godot.Color(colorVec[0], colorVec[1], colorVec[2], colorVec.Length > 3 ? colorVec[3] : 1f);

        // colorType also serves as the texture file name. If no color type is given, the quad
        // stays untextured.
        if (colorType != null)
        {
            Texture2D texture = LoadTextureWithFallback(colorType);
            if (texture != null)
            {
                // The tinted path applies when the tint mode equals its default value, so an
                // emitter with no tint mode gets the tinted texture. ApplyColorTint loads its own
                // copy of the base texture through the cache.
                if (tintMode == StringDecryptor.GetString214())
                {
                    // Tint pixels toward the color vector (soft brightening)
                    mat.AlbedoTexture = ApplyColorTint(colorType, colorTint);
                }
                else
                {
                    mat.AlbedoTexture = texture;
                }
            }
        }

        // This tint mode multiplies the material color by the color vector instead of changing the
        // texture.
        if (tintMode == StringDecryptor.GetString228())
        {
            mat.AlbedoColor = colorTint;
        }
        quad.Material = mat;
        gp.DrawPass1 = quad;

        return gp;
    }

    /// <summary>
    /// Fallback for effect indices not found in any loaded data:
    /// a short burst of billboard particles tinted by the current tint name.
    /// </summary>
    private static Godot.Node3D CreateParticleFallback(int esIndex)
    {
        // The fallback shares the name prefix of data-built nodes but has no key suffix.
        var node = new Godot.Node3D { Name = StringDecryptor.GetString149() + esIndex };

        // Sixteen particles lasting 0.6 s, emitting continuously.
        var gp = new Godot.GpuParticles3D
        {
            Name = StringDecryptor.GetString229(),
            Amount = 16,
            Lifetime = 0.6f,
            Emitting = true,
            FixedFps = 30,
            CastShadow = Godot.GeometryInstance3D.ShadowCastingSetting.Off,
        };

        // A zero direction with 180° spread sends particles in every direction from a sphere of
        // radius 3. Gravity pulls them down at 5 units/s².
        var pm = new Godot.ParticleProcessMaterial
        {
            EmissionShape = Godot.ParticleProcessMaterial.EmissionShapeEnum.Sphere,
            EmissionSphereRadius = 3f,
            Direction = Godot.Vector3.Zero,
            Spread = 180f,
            InitialVelocityMin = 5f,
            InitialVelocityMax = 20f,
            Gravity = new Godot.Vector3(0f, -5f, 0f),
        };

        var scaleTex = new Godot.CurveTexture();
        var curve = new Godot.Curve();
        // Scale grows from 0.3 to full size at 40% of life, then shrinks to 0. It is multiplied by
        // a random size between 1 and 3.
        curve.AddPoint(new Godot.Vector2(0f, 0.3f), 0, 0, Godot.Curve.TangentMode.Free, Godot.Curve.TangentMode.Free);
        curve.AddPoint(new Godot.Vector2(0.4f, 1f), 0, 0, Godot.Curve.TangentMode.Free, Godot.Curve.TangentMode.Free);
        curve.AddPoint(new Godot.Vector2(1f, 0f), 0, 0, Godot.Curve.TangentMode.Free, Godot.Curve.TangentMode.Free);
        scaleTex.Curve = curve;
        pm.ScaleCurve = scaleTex;
        pm.ScaleMin = 1f;
        pm.ScaleMax = 3f;

        var gradient = new Godot.Gradient();
        // Alpha rises to 0.8 at 20% of life and falls back to 0 by the end.
        gradient.SetColor(0, new Godot.Color(1f, 1f, 1f, 0f));
        gradient.AddPoint(0.2f, new Godot.Color(1f, 1f, 1f, 0.8f));
        gradient.SetColor(gradient.GetPointCount() - 1, new Godot.Color(1f, 1f, 1f, 0f));
        pm.ColorRamp = new Godot.GradientTexture1D { Gradient = gradient };
        gp.ProcessMaterial = pm;

        var quad = new Godot.QuadMesh { Size = new Godot.Vector2(1f, 1f) };
        var mat = new Godot.StandardMaterial3D
        {
            ShadingMode = Godot.BaseMaterial3D.ShadingModeEnum.Unshaded,
            Transparency = Godot.BaseMaterial3D.TransparencyEnum.Alpha,
            BlendMode = Godot.BaseMaterial3D.BlendModeEnum.Add,
            CullMode = Godot.BaseMaterial3D.CullModeEnum.Disabled,
            NoDepthTest = true,
            BillboardMode = Godot.BaseMaterial3D.BillboardModeEnum.Enabled,
            BillboardKeepScale = true,
            VertexColorUseAsAlbedo = true,
            AlbedoColor = ColorTypeToColor(_tintName),
        };
        // A texture with a fixed name. If it cannot be loaded, particles render as plain tinted
        // quads.
        Texture2D texture = LoadTextureWithFallback(StringDecryptor.GetString230());
        if (texture != null)
        {
            mat.AlbedoTexture = texture;
        }
        quad.Material = mat;
        gp.DrawPass1 = quad;

        node.AddChild(gp, false, Node.InternalMode.Disabled);
        return node;
    }

    /// <summary>
    /// Parse a sprite-sheet subdivision count.
    /// </summary>
    private static int ParseSubsCount(string subsStr)
    {
        // Recognizes five strings mapping to 2, 4, 8, 16 and 32 frames. Any other value, including
        // null, returns 1, meaning no subdivision.
        switch (subsStr)
        {
            case var s when s == StringDecryptor.GetString231(): return 2;
            case var s when s == StringDecryptor.GetString232(): return 4;
            case var s when s == StringDecryptor.GetString233(): return 8;
            case var s when s == StringDecryptor.GetString234(): return 16;
            case var s when s == StringDecryptor.GetString235(): return 32;
            default: return 1;
        }
    }

    /// <summary>
    /// Get a cached billboard shader for the given blend and billboard mode.
    /// </summary>
    private static Godot.Shader GetBillboardShader(bool additive, string billboardMode = "Billboard")
    {
        // The cache key combines the stage, the blend choice and the billboard mode, so each
        // combination builds its shader at most once until the cache is cleared.
        string cacheKey = StringDecryptor.GetString236() + _lastLoadedChStage + StringDecryptor.GetString150()
            + (additive ? StringDecryptor.GetString238() : StringDecryptor.GetString237())
            + StringDecryptor.GetString150() + billboardMode;
        if (_shaderCache.TryGetValue(cacheKey, out Shader cached))
            return cached;

        GD.Print(StringDecryptor.GetString239() + _lastLoadedChStage + StringDecryptor.GetString240() + cacheKey);
        string blendCode = additive ? StringDecryptor.GetString242() : StringDecryptor.GetString241();
        // Only one billboard mode value selects the alternate billboard code. Every other mode,
        // including the "Billboard" default, uses the standard code.
        string billboardCode = billboardMode == StringDecryptor.GetString226() ? StringDecryptor.GetString243() : StringDecryptor.GetString244();

        Godot.Shader shader = new Godot.Shader();
        // The shader source is assembled from fixed fragments around the selected blend and
        // billboard code.
        shader.Code = StringDecryptor.GetString245() + blendCode + StringDecryptor.GetString246() + billboardCode + StringDecryptor.GetString247();
        _shaderCache[cacheKey] = shader;
        return shader;
    }

    /// <summary>
    /// Get a tinted copy of a texture. The cached base texture is not modified.
    /// </summary>
    private static Godot.Texture2D ApplyColorTint(
        string textureName, Godot.Color tint)
    {
        // Alpha is not part of the key because the tint formula below ignores tint alpha.
        string cacheKey = textureName + StringDecryptor.GetString150() + tint.R.ToString(StringDecryptor.GetString91())
            + StringDecryptor.GetString150() + tint.G.ToString(StringDecryptor.GetString91())
            + StringDecryptor.GetString150() + tint.B.ToString(StringDecryptor.GetString91());

        if (_tintedTextureCache.TryGetValue(cacheKey, out Texture2D cached))
            return cached;

        Godot.Texture2D baseTex = LoadTextureWithFallback(textureName);
        if (baseTex == null)
        {
            // A missing base texture is cached as null, so later calls with the same key return
            // null straight away.
            _tintedTextureCache[cacheKey] = null;
            return null;
        }

        // If no image can be read back, the untinted texture is cached and returned under the tint
        // key.
        Godot.Image baseImg = baseTex.GetImage();
        if (baseImg == null)
        {
            _tintedTextureCache[cacheKey] = baseTex;
            return baseTex;
        }

        // Duplicate image to avoid modifying the cached base texture
        Godot.Image img = (Godot.Image)baseImg.Duplicate(false);

        // Converting to RGBA8 gives every source format the same channel layout before the
        // per-pixel loop.
        if (img.GetFormat() != Godot.Image.Format.Rgba8)
            img.Convert(Godot.Image.Format.Rgba8);

        int w = img.GetWidth(), h = img.GetHeight();
        for (int py = 0; py < h; py++)
        {
            for (int px = 0; px < w; px++)
            {
                var orig = img.GetPixel(px, py);
                // Soft add: lighter areas get more white, preserving highlights
                var r = orig.R + tint.R * (1f - orig.R);
                var g = orig.G + tint.G * (1f - orig.G);
                var b = orig.B + tint.B * (1f - orig.B);
                img.SetPixel(px, py, new Godot.Color(r, g, b, orig.A));
            }
        }

        // The new texture is cached under the tint key, so the pixel loop runs once per texture
        // and tint combination.
        var tinted = Godot.ImageTexture.CreateFromImage(img);
        _tintedTextureCache[cacheKey] = tinted;
        return tinted;
    }

    /// <summary>
    /// Load a texture by name from the textures directory. Failures are cached as null.
    /// </summary>
    private static Godot.Texture2D LoadTextureWithFallback(
        string textureName)
    {
        // Null is returned without caching, since a dictionary cannot hold a null key.
        if (textureName == null) return null;

        // Cached nulls are returned too, so a failed name is not retried until Reset.
        if (_textureCache.TryGetValue(textureName, out Godot.Texture2D cached))
            return cached;

        // The directory is probed only while it is unknown. Once found, it is kept until Reset.
        if (_texturesDir == null)
        {
            string texPath = Path.Combine(
                ProjectSettings.GlobalizePath(StringDecryptor.GetString24()),
                StringDecryptor.GetString108(), StringDecryptor.GetString109(), StringDecryptor.GetString248());
            if (Directory.Exists(texPath))
                _texturesDir = texPath;
        }
        if (_texturesDir == null)
        {
            // A missing directory still caches this name as null, so the name stays unresolved
            // even if the directory appears later.
            GD.PrintErr(StringDecryptor.GetString249() + textureName + StringDecryptor.GetString140());
            _textureCache[textureName] = null;
            return null;
        }

        // The file name is the texture name plus a fixed extension, inside the resolved directory.
        string path = Path.Combine(_texturesDir, textureName + StringDecryptor.GetString250());
        if (!File.Exists(path))
        {
            GD.PrintErr(StringDecryptor.GetString251() + path);
            _textureCache[textureName] = null;
            return null;
        }

        var img = new Godot.Image();
        // Loads straight from the absolute file path and reports the outcome as a Godot Error
        // value.
        Godot.Error err = img.Load(path);

        if (err != Godot.Error.Ok)
        {
            GD.PrintErr(StringDecryptor.GetString255() + textureName + StringDecryptor.GetString256() + err + StringDecryptor.GetString257() + path + StringDecryptor.GetString144());
            // Any load error is cached as null, the same as a missing file.
            _textureCache[textureName] = null;
            return null;
        }

        // RGBA8 is required so CleanTransparentNoise and later tinting see four channels in a
        // known layout.
        if (img.GetFormat() != Godot.Image.Format.Rgba8)
            img.Convert(Godot.Image.Format.Rgba8);

        CleanTransparentNoise(img);

        // The cleaned image is wrapped once and shared by every emitter that uses this name.
        Godot.ImageTexture t = Godot.ImageTexture.CreateFromImage(img);
        _textureCache[textureName] = t;
        GD.Print(StringDecryptor.GetString252() + textureName + StringDecryptor.GetString253() + img.GetWidth() + StringDecryptor.GetString254() + img.GetHeight() + StringDecryptor.GetString144());
        return t;
    }

    /// <summary>
    /// Zero out color in fully transparent pixels so it cannot bleed into
    /// visible output.
    /// </summary>
    private static void CleanTransparentNoise(Godot.Image img)
    {
        // Scans every pixel once.
        int w = img.GetWidth();
        int h = img.GetHeight();
        for (int y = 0; y < h; y++)
        {
            for (int x = 0; x < w; x++)
            {
                Godot.Color px = img.GetPixel(x, y);
                // The threshold lies just above 1/255, so in 8-bit data, alpha values of 0 and 1
                // count as transparent.
                if (px.A < 0.004f)
                {
                    // Only pixels with some channel above 0.004 are rewritten, to fully
                    // transparent black. A pixel with color 1/255 is left unchanged.
                    if (px.R > 0.004f || px.G > 0.004f || px.B > 0.004f)
                    {
                        img.SetPixel(x, y, new Godot.Color(0, 0, 0, 0));
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns the default when the key is missing or the value is not a JSON string.
    /// </summary>
    private static string GetString(JsonElement el, string key, string def = null) =>
        el.TryGetProperty(key, out JsonElement p) && p.ValueKind == JsonValueKind.String ? p.GetString() : def;
    /// <summary>
    /// Any JSON number is accepted and narrowed from double to float. Other value kinds fall back
    /// to the default.
    /// </summary>
    private static float GetFloat(JsonElement el, string key, float def) =>
        el.TryGetProperty(key, out JsonElement p) && p.ValueKind == JsonValueKind.Number ? (float)p.GetDouble() : def;
    /// <summary>
    /// Only the value kind is checked. A number like 2.5, or one outside Int32 range, makes
    /// GetInt32 throw.
    /// </summary>
    private static int GetInt(JsonElement el, string key, int def) =>
        el.TryGetProperty(key, out JsonElement p) && p.ValueKind == JsonValueKind.Number ? p.GetInt32() : def;
    /// <summary>
    /// Only JSON true and false are recognized. Values such as the string "true" or the number 1
    /// fall back to the default.
    /// </summary>
    private static bool GetBoolOrDefault(JsonElement el, string key, bool def)
    {
        if (el.TryGetProperty(key, out JsonElement p))
        {
            if (p.ValueKind == JsonValueKind.True) return true;
            if (p.ValueKind == JsonValueKind.False) return false;
        }
        return def;
    }

    /// <summary>
    /// The result's length follows the JSON array, not the default's length. Every item must be a
    /// number, or GetDouble throws.
    /// </summary>
    private static float[] GetArray(JsonElement el, string key, float[] def)
    {
        if (el.TryGetProperty(key, out JsonElement p) && p.ValueKind == JsonValueKind.Array)
        {
            // Values are copied into a new array, so each call on a present key returns a fresh
            // float[].
            var v = new float[p.GetArrayLength()];
            int i = 0;
            foreach (JsonElement item in p.EnumerateArray()) v[i++] = (float)item.GetDouble();
            return v;
        }
        return def;
    }

    /// <summary>
    /// Holds the particle node so a Timer's Timeout can call a plain method. IsInstanceValid skips
    /// the call if the node was freed before the timer fired.
    /// </summary>
    private sealed class DelayedEmitter
    {
        public Godot.GpuParticles3D Particles;
        internal void StartEmitting()
        {
            if (Godot.GodotObject.IsInstanceValid(Particles)) Particles.Emitting = true;
        }
    }

    /// <summary>
    /// Counterpart of DelayedEmitter that turns emission off, with the same guard against a freed
    /// node.
    /// </summary>
    private sealed class DelayedStopper
    {
        public Godot.GpuParticles3D Particles;
        internal void StopEmitting()
        {
            if (Godot.GodotObject.IsInstanceValid(Particles)) Particles.Emitting = false;
        }
    }
}
