/*
 * Builds Godot 3D particle nodes for battle move animations from JSON files read out of the
 * project's assets/effects folder. CreateParticleEffect loads the particle definitions and the
 * per-move override table on first use. It then picks a definition by (current move index,
 * resource id) override, then by the name EffectResourceManager reports, and otherwise builds a
 * generic burst tinted by the current move type. CreateFromDefinition turns each "sets" entry into
 * a GpuParticles3D through CreateOrasLayer, converting 30-frames-per-second timings to seconds.
 * All state is static and shared across calls, including the move index and type, the loaded
 * tables and the texture caches, and ClearCaches makes the next call reload everything.
 */
using System;
using System.Collections.Generic;
using Godot;

namespace TorvaNo.Battle3D;

/// <summary>
/// Creates 3D visual effects from particle definitions (particle_definitions.json).
/// </summary>
public static class EffectFactory
{
    /// <summary>
    /// Keyed by texture name without the ".png" extension. Failed loads are stored as null too, so
    /// a missing file is probed once and then answered from the cache until ClearCaches runs.
    /// </summary>
    private static readonly Dictionary<string, Texture2D> _textureCache = new();
    /// <summary>
    /// Read only by CreateFallbackEffect through GetTypeColor. It keeps its value across effects
    /// until SetMoveType changes it.
    /// </summary>
    private static string _currentMoveType = "Normal";

    /// <summary>
    /// Direction vector pointing from attacker to defender (world-space).
    /// </summary>
    public static Vector3 AttackDirection { get; set; } = new(0, 0, -1);

    /// <summary>
    /// Sets the tint that later fallback effects use. Because the field is static, every effect
    /// created afterwards uses this type until the next call.
    /// </summary>
    public static void SetMoveType(string moveType)
    {
        // A null argument becomes "Normal". GetTypeColor has no case for that name, so it falls to
        // the default light grey.
        _currentMoveType = moveType ?? "Normal";
    }

    // ── ORAS PTC1 → Engine-side resource_id → .tscn mapping ──
    // Format: (moveIndex, engineResourceId) → tscn name in particle_definitions.json
    private static Dictionary<(int moveIndex, int resourceId), string>? _moveOverrides;
    /// <summary>
    /// Set before any file access, so a missing or unreadable overrides file is not retried on
    /// every effect. Only ClearCaches resets it.
    /// </summary>
    private static bool _overridesLoaded;

    /// <summary>
    /// Current move index for per-move override lookup.
    /// </summary>
    private static int _currentMoveIndex;

    /// <summary>
    /// Set the current move index for per-move override lookup.
    /// </summary>
    public static void SetMoveIndex(int moveIndex)
    {
        // CreateParticleEffect pairs this value with each resourceId to look up overrides. The
        // value persists, so callers set it for each move before creating that move's effects.
        _currentMoveIndex = moveIndex;
    }

    /// <summary>
    /// Fills _moveOverrides from move_particle_overrides.json at most once per cache lifetime.
    /// After it returns, the table is non-null, though it may be empty.
    /// </summary>
    private static void EnsureOverridesLoaded()
    {
        if (_overridesLoaded) return;
        // Marking the table loaded up front means a missing file or parse exception still counts
        // as loaded, and the empty or partial table stays in use.
        _overridesLoaded = true;

        // Created before the file check, so when the file is missing, lookups hit an empty table
        // and fall through to the next priority.
        _moveOverrides = new Dictionary<(int, int), string>();
        string resDir = System.IO.Path.Combine(ProjectSettings.GlobalizePath("res://"), "assets", "effects");

        // Load move particle overrides
        // Format: {"moveIndex_resourceId": "tscn_name", ...}
        string overrideFile = System.IO.Path.Combine(resDir, "move_particle_overrides.json");

        // With no file, the override priority never matches, and every effect goes through
        // EffectResourceManager or the fallback.
        if (!System.IO.File.Exists(overrideFile))
        {
            GD.PrintErr("[EffectFactory] Missing move_particle_overrides.json");
            return;
        }

        // If an exception occurs partway, the entries added before it stay in the table, because
        // the catch does not clear it.
        try
        {
            string json = System.IO.File.ReadAllText(overrideFile);
            using System.Text.Json.JsonDocument doc = System.Text.Json.JsonDocument.Parse(json);

            // Each top-level property is one override. A root that is not a JSON object makes
            // EnumerateObject throw, and the catch below logs it.
            foreach (var prop in doc.RootElement.EnumerateObject())
            {
                // Parse "moveIndex_resourceId" format
                string[] parts = prop.Name.Split('_', 2);
                // Split with a limit of 2 keeps everything after the first underscore together.
                // "12_345" gives move 12 and resource 345. "12_34_5" leaves "34_5", which fails to
                // parse, so that key is skipped. A key without an underscore yields one part and
                // is also skipped silently.
                if (parts.Length == 2 &&
                    int.TryParse(parts[0], out int moveIdx) &&
                    int.TryParse(parts[1], out int resourceId))
                {
                    // The value is the definition name looked up in particle_definitions.json. A
                    // repeated key overwrites the earlier entry.
                    _moveOverrides[(moveIdx, resourceId)] = prop.Value.GetString()!;
                }
            }
            // The logged count covers only keys that parsed, not the total number of properties in
            // the file.
            GD.Print($"[EffectFactory] Loaded {_moveOverrides.Count} move particle overrides");
        }
        catch (Exception ex)
        {
            GD.PrintErr($"[EffectFactory] Failed to load overrides: {ex.Message}");
        }
    }

    // ── Particle definitions from particle_definitions.json ──
    // Loaded once: {name → raw JsonElement of the particle definition}
    private static Dictionary<string, System.Text.Json.JsonElement>? _definitions;
    /// <summary>
    /// Together with _definitions, this forms a load-once cache. ClearCaches resets both so the
    /// file is read again.
    /// </summary>
    private static bool _definitionsLoaded;

    /// <summary>
    /// After this returns, _definitions is non-null on every path: success, missing file or
    /// exception. CreateParticleEffect relies on that when it dereferences the field with the
    /// null-forgiving operator.
    /// </summary>
    private static void EnsureDefinitionsLoaded()
    {
        if (_definitionsLoaded) return;
        _definitionsLoaded = true;

        // Shaders built by GetParticleShader are dropped whenever definitions are reloaded, so the
        // next request compiles them afresh.
        _shaderCache.Clear(); // Clean shader cache when definitions reload

        string resourceDir = System.IO.Path.Combine(ProjectSettings.GlobalizePath("res://"), "assets", "effects");
        string filePath = System.IO.Path.Combine(resourceDir, "particle_definitions.json");

        if (!System.IO.File.Exists(filePath))
        {
            GD.PrintErr($"[EffectFactory] Missing particle_definitions.json at {filePath}");
            // An empty map makes every definition lookup miss, so all effects use the fallback.
            _definitions = new Dictionary<string, System.Text.Json.JsonElement>();
            return;
        }

        try
        {
            string json = System.IO.File.ReadAllText(filePath);
            using System.Text.Json.JsonDocument doc = System.Text.Json.JsonDocument.Parse(json);
            _definitions = new Dictionary<string, System.Text.Json.JsonElement>();

            foreach (var prop in doc.RootElement.EnumerateObject())
            {
                // Without Clone, the stored element would point into the JsonDocument's buffer,
                // and reading it after the using block ends would throw ObjectDisposedException.
                _definitions[prop.Name] = prop.Value.Clone(); // Must clone — doc is disposed
            }

            GD.Print($"[EffectFactory] Loaded {_definitions.Count} particle definitions");
        }
        catch (Exception ex)
        {
            GD.PrintErr($"[EffectFactory] Failed to load definitions: {ex.Message}");
            // Replaces any partly filled map, so after a failure no definitions are kept at all.
            _definitions = new Dictionary<string, System.Text.Json.JsonElement>();
        }
    }

    /// <summary>Clear all caches — call on re-init to pick up new JSON files.</summary>
    public static void ClearCaches()
    {
        // Empties every cache and resets both load flags, so the next CreateParticleEffect rereads
        // both JSON files and LoadTexture probes the particle folder again. The move index, move
        // type and AttackDirection are left unchanged.
        _shaderCache.Clear();
        _textureCache.Clear();
        _tintedTextureCache.Clear();
        _definitionsLoaded = false;
        _overridesLoaded = false;
        _definitions = null;
        _moveOverrides = null;
        _particleDir = null;
        GD.Print("[EffectFactory] All caches cleared");
    }

    // ── Core particle effect dispatch ──

    /// <summary>
    /// Create a particle effect for a move animation by engine-side id.
    /// Looks up a per-move override first, then the effect resource manager,
    /// and falls back to a generic effect.
    /// </summary>
    public static Node3D CreateParticleEffect(int resourceId)
    {
        // Both loaders run on every call but return at once after their first run.
        EnsureDefinitionsLoaded();
        EnsureOverridesLoaded();

        // PRIORITY 1: Per-move override from move_particle_overrides.json
        // Key: "moveIndex_resourceId"
        if (_moveOverrides != null &&
            _moveOverrides.TryGetValue((_currentMoveIndex, resourceId), out string? directTscn) &&
            _definitions!.TryGetValue(directTscn, out var def))
        {
            // An override wins only when its named definition actually exists. An override whose
            // name is missing from the definitions drops through to the manager lookup.
            GD.Print($"[EffectFactory] OVERRIDE move={_currentMoveIndex} resId={resourceId} → \"{directTscn}\"");
            return CreateFromDefinition(def, directTscn, resourceId, false);
        }

        // PRIORITY 2: EffectResourceManager lookup
        var manager = TorvaNo.Battle3D.Garc.EffectResourceManager.Instance;
        // When the manager is not initialized, control goes straight to the fallback without
        // logging.
        if (manager.IsInitialized)
        {
            string? particleName = manager.GetParticleName(resourceId);
            // Names starting with "particle_" are skipped even if a definition with that name
            // exists, so such resources always get the fallback effect.
            if (particleName != null && !particleName.StartsWith("particle_") &&
                _definitions!.TryGetValue(particleName, out var def2))
            {
                GD.Print($"[EffectFactory] Creating \"{particleName}\" (resId={resourceId})");
                return CreateFromDefinition(def2, particleName, resourceId, false);
            }
            else
            {
                GD.Print($"[EffectFactory] FALLBACK for resId={resourceId} (name=\"{particleName}\")");
            }
        }

        // Reached when no override matched, the manager is not initialized, or the manager's name
        // is null, carries the "particle_" prefix, or is absent from the definitions.
        return CreateFallbackEffect(resourceId);
    }

    /// <summary>
    /// Create a 3D model effect by resource ID.
    /// Currently renders a placeholder sphere.
    /// </summary>
    public static MeshInstance3D CreateModelEffect(int resourceId)
    {
        // Builds a placeholder: a 16-unit-wide unshaded grey sphere at 85% opacity. resourceId
        // only appears in the node name.
        var meshInstance = new MeshInstance3D
        {
            Name = $"Model_{resourceId}",
            CastShadow = GeometryInstance3D.ShadowCastingSetting.Off,
        };

        // Placeholder: small sphere
        var sphere = new SphereMesh { Radius = 8f, Height = 16f, RadialSegments = 12, Rings = 6 };
        meshInstance.Mesh = sphere;

        var mat = new StandardMaterial3D();
        mat.ShadingMode = BaseMaterial3D.ShadingModeEnum.Unshaded;
        mat.Transparency = BaseMaterial3D.TransparencyEnum.Alpha;
        mat.AlbedoColor = new Color(0.8f, 0.8f, 0.8f, 0.85f);
        meshInstance.MaterialOverride = mat;

        return meshInstance;
    }

    // ── ORAS-style particle creation from JSON definitions ──
    // Expands each layer's start→middle→end color/size into Godot gradient/curve textures.

    /// <summary>
    /// Create a particle effect node from a JSON particle definition.
    /// Generates one Godot GpuParticles3D node per layer ("sets" entry).
    /// flipDir: mirror particle directions and the emitter's Z offset.
    /// </summary>
    private static Node3D CreateFromDefinition(System.Text.Json.JsonElement def, string name, int resourceId, bool flipDir = false)
    {
        // Builds one parent node with a particle child per layer and any timer nodes. The caller
        // owns the returned node and adds it to the scene.
        var root = new Node3D
        {
            Name = $"Particle_{resourceId}_{name}"
        };

        // A definition without "sets" still returns a node, an empty one, so callers always
        // receive something to add to the scene. "sets" must be a JSON array, or EnumerateArray
        // throws.
        if (!def.TryGetProperty("sets", out var sets))
        {
            GD.PrintErr($"[EffectFactory] No 'sets' in definition \"{name}\"!");
            return root;
        }

        int layerCount = 0;
        foreach (var set in sets.EnumerateArray())
        {
            // flipDir is passed to every layer, so all layers of one effect mirror together.
            var gpuLayer = CreateOrasLayer(set, flipDir);
            if (gpuLayer != null)
            {
                layerCount++;
                // Timers are added as children of root, after the layer. Autostart timers begin
                // counting only when they enter the scene tree, so delays are measured from the
                // moment the caller adds root to the scene, not from creation.
                root.AddChild(gpuLayer);

                // emission_delay: delay gpuLayer.Emitting = true by the delay amount
                if (gpuLayer.HasMeta("emission_delay"))
                {
                    // CreateOrasLayer stores this value already converted to seconds. For
                    // emission_start 15 frames it holds 0.5.
                    float delaySec = (float)gpuLayer.GetMeta("emission_delay", 0f);
                    var enableTimer = new Timer
                    {
                        WaitTime = delaySec,
                        OneShot = true,
                        Autostart = true
                    };
                    // Each iteration captures its own layer variable, so every timer toggles only
                    // its own layer. IsInstanceValid stops the callback touching a layer that was
                    // freed before the timer fired.
                    GpuParticles3D capturedLayer = gpuLayer;
                    enableTimer.Timeout += () =>
                    {
                        if (GodotObject.IsInstanceValid(capturedLayer))
                            capturedLayer.Emitting = true;
                    };
                    root.AddChild(enableTimer);
                }

                // emission_stop: stop gpuLayer.Emitting at the stop time
                if (gpuLayer.HasMeta("emission_stop"))
                {
                    // The stop time is (start + span) / 30, measured from the same moment as the
                    // delay. With start 15 and span 30, emission begins at 0.5 s and ends at 1.5
                    // s.
                    float stopSec = (float)gpuLayer.GetMeta("emission_stop", 0f);
                    var disableTimer = new Timer
                    {
                        WaitTime = stopSec,
                        OneShot = true,
                        Autostart = true
                    };
                    GpuParticles3D capturedLayer = gpuLayer;
                    disableTimer.Timeout += () =>
                    {
                        if (GodotObject.IsInstanceValid(capturedLayer))
                            capturedLayer.Emitting = false;
                    };
                    root.AddChild(disableTimer);
                }
            }
        }

        // layerCount counts layers actually added and is for logging only.
        GD.Print($"[EffectFactory] Created \"{name}\" with {layerCount} layers (flipDir={flipDir})");
        return root;
    }

    /// <summary>
    /// Create a GPUParticles3D from a single layer definition.
    /// Frame-based timings are converted to seconds at 30 FPS.
    /// </summary>
    private static GpuParticles3D CreateOrasLayer(System.Text.Json.JsonElement set, bool flipDir = false)
    {
        // ── Parse layer properties ──
        string name = GetStr(set, "name", "layer");
        // capacity is the upper bound on the Amount computed below and also sets its 75% floor.
        int capacity = GetInt(set, "capacity", 10);
        float rawLifeMin = GetFloat(set, "life_min", 10);
        float rawLifeMax = GetFloat(set, "life_max", 10);

        // ── Convert lifetimes from game frames to seconds ──
        const float ORAS_FPS = 30f;
        // Lifetimes are given in frames at 30 per second. life_min 20 and life_max 40 become 0.667
        // s and 1.333 s. Godot has one Lifetime per emitter, so the two are averaged to 1.0 s.
        float lifeMin = rawLifeMin / ORAS_FPS;
        float lifeMax = rawLifeMax / ORAS_FPS;
        float avgLife = (lifeMin + lifeMax) / 2f;
        // An average below 0.05 s (about 1.5 frames) becomes 0.1 s. With both lifetimes at 0,
        // particles still live 0.1 s instead of zero.
        if (avgLife < 0.05f) avgLife = 0.1f;

        // Scale (default 5)
        float[] scale = GetFloatArray(set, "scale", new float[] { 5, 5, 5 });
        // Takes the mean of the three components and halves it: the default 5,5,5 gives 2.5. The
        // array needs at least three elements.
        float baseScale = (scale[0] + scale[1] + scale[2]) / 3f * 0.5f;
        // A near-zero or negative mean is replaced by 0.5, so particles never get a zero size.
        if (baseScale < 0.01f) baseScale = 0.5f;

        // Color for tinting
        float[] color = GetFloatArray(set, "color", new float[] { 1, 1, 1 });

        // Additive blending is the default when the key is absent or not a JSON boolean.
        bool blendAdditive = GetBool(set, "blend_additive", true);
        // Null when absent or not a string. The material then has no texture and shows only vertex
        // colour.
        string? texName = GetStr(set, "texture", null);

        // Velocity & gravity
        float velocityPower = GetFloat(set, "velocity_power", 0);
        // The default direction is +Z before the emitter rotation is applied.
        float[] velocityDir = GetFloatArray(set, "velocity_dir", new float[] { 0, 0, 1 });
        float velocityYPower = GetFloat(set, "velocity_y_power", 0);
        // The default 0.15 gives a 9° spread after the clamp below.
        float velocityRandom = GetFloat(set, "velocity_random", 0.15f);
        float gravityPower = GetFloat(set, "gravity_power", 0);
        float[] gravityDir = GetFloatArray(set, "gravity_dir", new float[] { 0, 1, 0 });
        // 1 means no slowdown. Only values under 0.999 add damping.
        float deceleration = GetFloat(set, "deceleration", 1);

        // Alpha animation keyframes
        bool hasAlphaAnim = set.TryGetProperty("alpha_anim", out var alphaAnim);
        // Without alpha_anim, the colour ramp fades in until 0.25 of the lifetime, holds full
        // alpha, then fades out from 0.75.
        float alphaMiddle = 1f;
        float inKeyframe = 0.25f;
        float outKeyframe = 0.75f;
        if (hasAlphaAnim)
        {
            inKeyframe = GetFloat(alphaAnim, "in_time", 0.25f);
            outKeyframe = GetFloat(alphaAnim, "out_time", 0.75f);
            alphaMiddle = GetFloat(alphaAnim, "middle", 1);
        }

        bool hasColorAnim = set.TryGetProperty("color_anim", out var colorAnim);
        System.Text.Json.JsonElement scaleAnim = default;
        bool hasScaleExt = set.TryGetProperty("scale_ext_anim", out var scaleExt);
        // When scale_ext_anim is present, scale_anim is never read and scaleAnim stays at its
        // default value.
        bool hasScaleAnim = !hasScaleExt && set.TryGetProperty("scale_anim", out scaleAnim);

        // Emission properties
        float emissionRatio = 1f;
        // The defaults emit one particle per frame, for an unlimited time, starting at frame 0.
        float emissionInterval = 1f;
        bool emissionInfinite = true;
        float emissionStart = 0f;
        float emissionSpan = 360f;
        bool hasEmitter = set.TryGetProperty("emitter", out var emitter);
        if (hasEmitter)
        {
            emissionRatio = GetFloat(emitter, "emission_ratio", 1);
            emissionInterval = GetFloat(emitter, "emission_interval", 1);
            emissionInfinite = GetBool(emitter, "emission_span_infinite", true);
            emissionStart = GetFloat(emitter, "emission_start", 0);
            emissionSpan = GetFloat(emitter, "emission_span", 360);
        }
        // Interval is floored at 0.1 to avoid dividing by zero. Ratio 2 with interval 4 gives 2 /
        // 4 × 30 = 15 particles per second.
        float particlesPerSec = emissionRatio / Math.Max(emissionInterval, 0.1f) * ORAS_FPS;
        // Sizes the pool as the number of particles alive at once: rate times average life, at
        // least 2. With 15 per second and a 1.0 s life, that is 15.
        int amount = Mathf.Max(2, Mathf.RoundToInt(particlesPerSec * avgLife));
        // Raises amount to 75% of capacity, with a minimum of 2. Capacity 100 with rate 30 and
        // life 0.5 gives 15, which is raised to 75.
        amount = Mathf.Max(amount, Mathf.Max(2, (int)(capacity * 0.75f)));
        // Capacity is applied last, so it wins over both floors: a capacity of 1 yields an Amount
        // of 1.
        amount = Mathf.Min(amount, capacity);

        // Emitter rotation
        float[] emitterRot = hasEmitter ? GetFloatArray(emitter, "rotate", new float[] { 0, 0, 0 }) : new float[] { 0, 0, 0 };
        // Stays identity when all angles are near zero. Basis(axis, angle) takes radians, so the
        // rotate values are read as radians.
        Basis emitterRotationBasis = Basis.Identity;
        // Angles under 0.001 are treated as zero so that tiny float noise does not build a
        // rotation.
        if (Mathf.Abs(emitterRot[0]) > 0.001f || Mathf.Abs(emitterRot[1]) > 0.001f || Mathf.Abs(emitterRot[2]) > 0.001f)
        {
            Basis rotX = new Basis(Vector3.Right, emitterRot[0]);
            Basis rotY = new Basis(Vector3.Up, emitterRot[1]);
            Basis rotZ = new Basis(Vector3.Back, emitterRot[2]);
            // Applied to a vector, the Z rotation acts first, then Y, then X. Vector3.Back is +Z
            // in Godot.
            emitterRotationBasis = rotX * rotY * rotZ;
        }

        // Emitter translate
        float[] emitterTranslate = hasEmitter ? GetFloatArray(emitter, "translate", new float[] { 0, 0, 0 }) : new float[] { 0, 0, 0 };

        // FixedFps 30 matches the frame-based source timings. LocalCoords false leaves particles
        // already emitted in world space when the node moves. OneShot false makes the emitter loop
        // until stopped.
        var gpu = new GpuParticles3D
        {
            Name = name,
            Amount = amount,
            Lifetime = avgLife,
            OneShot = false,
            Emitting = true,
            FixedFps = 30,
            LocalCoords = false,
        };

        // Emission start/span: delay or stop emission via timers created by the caller.
        // emission_start is in frames. 15 frames delays emission by 0.5 s through the timer that
        // CreateFromDefinition adds.
        if (emissionStart > 0f)
        {
            // Convert emission_start from frames to seconds
            float emStartSec = emissionStart / ORAS_FPS;
            // Temporarily disable emission; a scene timer will re-enable it later
            gpu.Emitting = false;
            // Read back by CreateFromDefinition, which creates the timer that sets Emitting to
            // true again.
            gpu.SetMeta("emission_delay", emStartSec);
        }
        if (!emissionInfinite)
        {
            // Convert emission end (start + span) from frames to seconds
            float emSpanSec = (emissionStart + emissionSpan) / ORAS_FPS;
            // Set only for finite spans. Start 0 and span 60 frames stop emission at 2 s.
            gpu.SetMeta("emission_stop", emSpanSec);
        }

        // Shadows are off for every layer.
        gpu.CastShadow = GeometryInstance3D.ShadowCastingSetting.Off;
        // The box runs from -500 to +500 on each axis. The renderer keeps drawing particles
        // anywhere inside it without Godot having to measure their bounds.
        gpu.VisibilityAabb = new Aabb(
            new Vector3(-500, -500, -500),
            new Vector3(1000, 1000, 1000)
        );

        // Apply emitter translate as node position
        if (Mathf.Abs(emitterTranslate[0]) > 0.001f ||
            Mathf.Abs(emitterTranslate[1]) > 0.001f ||
            Mathf.Abs(emitterTranslate[2]) > 0.001f)
        {
            // When flipping effect direction, negate translate Z
            float adjZ = flipDir ? -emitterTranslate[2] : emitterTranslate[2];
            // Used only when some component exceeds 0.001. X and Y are kept as given, and only Z
            // is mirrored by flipDir.
            gpu.Position = new Vector3(
                emitterTranslate[0],
                emitterTranslate[1],
                adjZ
            );
        }

        // ── ParticleProcessMaterial ──
        var pp = new ParticleProcessMaterial();

        // Emission origin (emitter:shape/scale + emitter:rotate)
        string shape = hasEmitter ? GetStr(emitter, "shape", "Point") : "Point";
        float[] emitterScale = hasEmitter ? GetFloatArray(emitter, "scale", new float[] { 1, 1, 1 }) : new float[] { 1, 1, 1 };
        // A cylinder maps to a Godot ring with zero inner radius. Its radius and height come from
        // shape_scale times the emitter scale, and its axis is the emitter-rotated +Y.
        if (shape == "Cylinder")
        {
            float[] cylScale = hasEmitter ? GetFloatArray(emitter, "shape_scale", new float[] { 1, 1, 1 }) : new float[] { 1, 1, 1 };
            pp.EmissionShape = ParticleProcessMaterial.EmissionShapeEnum.Ring;
            pp.EmissionRingRadius = cylScale[0] * emitterScale[0];
            pp.EmissionRingInnerRadius = 0;
            pp.EmissionRingHeight = cylScale[1] * emitterScale[1];
            pp.EmissionRingAxis = emitterRotationBasis * new Vector3(0, 1, 0);
        }
        else if (shape == "Disc")
        {
            // shape_inner is a fraction of the radius. With scale 4 and inner 0.5, particles spawn
            // between radius 2 and 4 in a 0.1-thick ring around the rotated +Z axis.
            float[] discScale = hasEmitter ? GetFloatArray(emitter, "shape_scale", new float[] { 1, 1 }) : new float[] { 1, 1 };
            float innerRatio = hasEmitter ? GetFloat(emitter, "shape_inner", 0) : 0;
            pp.EmissionShape = ParticleProcessMaterial.EmissionShapeEnum.Ring;
            float discRadius = discScale[0] * emitterScale[0];
            pp.EmissionRingRadius = discRadius;
            pp.EmissionRingInnerRadius = innerRatio * discRadius;
            pp.EmissionRingHeight = 0.1f;
            pp.EmissionRingAxis = emitterRotationBasis * new Vector3(0, 0, 1);
        }
        else if (shape == "Sphere")
        {
            // With the default shape_scale 5 and emitter scale 1, the sphere radius is 5. Only the
            // first components are used.
            float[] sphScale = hasEmitter ? GetFloatArray(emitter, "shape_scale", new float[] { 5, 5 }) : new float[] { 5, 5 };
            pp.EmissionShape = ParticleProcessMaterial.EmissionShapeEnum.Sphere;
            pp.EmissionSphereRadius = sphScale[0] * emitterScale[0];
        }
        else
        {
            // Any other shape string, including "Point" or an unknown name, emits from the node
            // origin.
            pp.EmissionShape = ParticleProcessMaterial.EmissionShapeEnum.Point;
        }

        // ── Direction ──
        // velocity_dir rotated by the emitter rotation; negative power reverses it.
        var rawDir = new Vector3(velocityDir[0], velocityDir[1], velocityDir[2]);
        // A zero direction would normalize to nothing, so +Z is used instead.
        if (rawDir.LengthSquared() < 0.001f)
            rawDir = new Vector3(0, 0, 1);    // safety fallback for zero-vector dir

        // Apply emitter rotation
        rawDir = emitterRotationBasis * rawDir;
        // Repeats the zero check after the rotation.
        if (rawDir.LengthSquared() < 0.001f)
            rawDir = new Vector3(0, 0, 1);

        // Negative power = particles fly in OPPOSITE direction
        if (velocityPower < 0)
            rawDir = -rawDir;

        // Flip particle direction when the effect is mirrored
        if (flipDir)
            rawDir = -rawDir;

        // Only the unit direction is stored. Speed is set separately through InitialVelocity.
        pp.Direction = rawDir.Normalized();

        // ── Velocity & Spread ──
        // Spread comes from velocity_random; velocity is converted from per-frame units.
        pp.Spread = Mathf.Clamp(velocityRandom * 60f, 2f, 45f);
        // The magnitudes of both powers are added, since the sign of velocity_power already went
        // into the direction. Power -2 with Y power 0.5 gives 2.5 units per frame, which is 75
        // units per second.
        float vPower = Mathf.Abs(velocityPower) + Mathf.Abs(velocityYPower);
        float godotVelocity = vPower * ORAS_FPS;            // same unit conversion as gravity

        // Speeds vary ±20% around the converted value. For 75 that is 60 to 90.
        pp.InitialVelocityMin = godotVelocity * 0.8f;
        pp.InitialVelocityMax = godotVelocity * 1.2f;

        GD.Print($"[EffectFactory] Layer \"{name}\": dir={pp.Direction} vel={godotVelocity:F0} spread={pp.Spread:F1}° scale={baseScale:F1} amount={amount} life={avgLife:F2}s");

        // ── Gravity & Deceleration ──
        float gMag = gravityPower * ORAS_FPS;              // units/frame → units/s

        // Gravity is direction times power times 30. It is neither rotated by the emitter nor
        // mirrored by flipDir. Power 0.1 with direction (0,-1,0) gives (0,-3,0).
        pp.Gravity = new Vector3(
            gravityDir[0] * gMag,
            gravityDir[1] * gMag,
            gravityDir[2] * gMag
        );
        // Deceleration is the fraction of speed kept per frame. 0.95 gives (1 - 0.95) × 30 × 10 =
        // 15 damping, applied as a fixed min and max.
        if (deceleration < 0.999f)
        {
            float damping = (1f - deceleration) * ORAS_FPS * 10f;
            pp.DampingMin = damping;
            pp.DampingMax = damping;
        }

        // ═══════════════════════════════════════════════════════════
        // SCALE ANIMATION (ORAS: 3 keyframes → ScaleCurve)
        // ═══════════════════════════════════════════════════════════
        if (hasScaleExt)
        {
            // Each keyframe is averaged across X, Y and Z, because Godot's ScaleCurve here is a
            // single uniform curve.
            float[] sScale = GetFloatArray(scaleExt, "start", new float[] { 1, 1, 1 });
            float[] sScale_m = GetFloatArray(scaleExt, "middle", new float[] { 1, 1, 1 });
            float[] sScale_e = GetFloatArray(scaleExt, "end", new float[] { 0, 0, 0 });
            float inTime = GetFloat(scaleExt, "in_time", 1);
            float outTime = GetFloat(scaleExt, "out_time", 1);

            // Average the X/Y/Z components
            float scaleStartAvg = (sScale[0] + sScale[1] + sScale[2]) / 3f;
            float scaleMidAvg = (sScale_m[0] + sScale_m[1] + sScale_m[2]) / 3f;
            float scaleEndAvg = (sScale_e[0] + sScale_e[1] + sScale_e[2]) / 3f;

            // The largest keyframe becomes 1.0 on the curve, and its absolute size moves into
            // ScaleMin and ScaleMax.
            float scaleMag = Mathf.Max(scaleStartAvg, Mathf.Max(scaleMidAvg, scaleEndAvg));
            // When all keyframes are zero, the divisor becomes 1 to avoid dividing by zero.
            if (scaleMag < 0.001f) scaleMag = 1;

            var sc = new CurveTexture();
            var curve = new Curve();

            // Middle keyframe occurs at in_time / (in_time + out_time) along particle lifetime
            float middlePos = inTime / (inTime + outTime + 0.001f);
            // The 0.001 added above prevents division by zero when both times are 0. The clamp
            // keeps the middle point between 0.1 and 0.9, off the curve ends. in 1 and out 1 give
            // about 0.5.
            middlePos = Mathf.Clamp(middlePos, 0.1f, 0.9f);

            // Curve points: normalized 0..1 relative to maxScale
            curve.AddPoint(new Vector2(0f, scaleStartAvg / scaleMag));
            curve.AddPoint(new Vector2(middlePos, scaleMidAvg / scaleMag));
            curve.AddPoint(new Vector2(1f, scaleEndAvg / scaleMag));

            sc.Curve = curve;
            pp.ScaleCurve = sc;
            // Start 1, middle 2, end 0 give mag 2 and curve points 0.5, 1, 0. With baseScale 2.5,
            // the size ranges from 4 to 6.
            pp.ScaleMin = baseScale * scaleMag * 0.8f;   // apply base scale and animation max
            pp.ScaleMax = baseScale * scaleMag * 1.2f;
        }
        else if (hasScaleAnim)
        {
            // Fallback for layers without scale_ext_anim
            float[] sStart = GetFloatArray(scaleAnim, "start", new float[] { 5, 5, 5 });
            float[] sMid = GetFloatArray(scaleAnim, "middle", new float[] { 10, 10, 10 });
            float[] sEnd = GetFloatArray(scaleAnim, "end", new float[] { 20, 20, 20 });
            // Keyframes are halved like baseScale, and this branch does not use baseScale. The
            // defaults 5, 10, 20 become 2.5, 5 and 10.
            float sStartAvg = (sStart[0] + sStart[1] + sStart[2]) / 3f * 0.5f;
            float sMidAvg = (sMid[0] + sMid[1] + sMid[2]) / 3f * 0.5f;
            float sEndAvg = (sEnd[0] + sEnd[1] + sEnd[2]) / 3f * 0.5f;
            float sMag = Mathf.Max(sStartAvg, Mathf.Max(sMidAvg, sEndAvg));
            // A near-zero peak falls back to 0.5 so the divisions below are defined.
            if (sMag < 0.01f) sMag = 0.5f;

            float inTime = GetFloat(scaleAnim, "in_time", 0.5f);
            float outTime = GetFloat(scaleAnim, "out_time", 0.5f);
            // The default in and out of 0.5 put the middle point at about 0.4995.
            float middlePos = Mathf.Clamp(inTime / (inTime + outTime + 0.001f), 0.1f, 0.9f);

            var sc = new CurveTexture();
            var curve = new Curve();
            curve.AddPoint(new Vector2(0f, sStartAvg / sMag));
            curve.AddPoint(new Vector2(middlePos, sMidAvg / sMag));
            curve.AddPoint(new Vector2(1f, sEndAvg / sMag));
            sc.Curve = curve;
            pp.ScaleCurve = sc;
            // With the default keyframes, sMag is 10, the curve is 0.25, 0.5, 1, and sizes range
            // from 8 to 12.
            pp.ScaleMin = sMag * 0.8f;
            pp.ScaleMax = sMag * 1.2f;
        }
        else
        {
            // Without a scale animation, the size stays constant within a range: baseScale 2.5
            // with scale_random 0.4 gives 2.5 to 3.5.
            pp.ScaleMin = baseScale;
            pp.ScaleMax = baseScale * (1f + GetFloat(set, "scale_random", 0));
        }

        // ═══════════════════════════════════════════════════════════
        // COLOUR ANIMATION (ORAS: 3 keyframes → Gradient)
        // ═══════════════════════════════════════════════════════════
        var gradient = new Gradient();

        // Per-keyframe alpha (start/middle/end) from alpha_anim
        float aStart = hasAlphaAnim ? GetFloat(alphaAnim, "start", 0) : 0;
        // Start and end alpha default to 0, so particles fade from and to transparent unless
        // alpha_anim gives other values.
        float aMid = alphaMiddle;
        float aEnd = hasAlphaAnim ? GetFloat(alphaAnim, "end", 0) : 0;

        // The colour animation builds a ramp with two middle stops that hold the middle colour
        // between them.
        if (hasColorAnim)
        {
            // Missing keyframes fall back to the layer's "color", and each array needs at least
            // three elements.
            float[] sc = GetFloatArray(colorAnim, "start", color);
            float[] mc = GetFloatArray(colorAnim, "middle", color);
            float[] ec = GetFloatArray(colorAnim, "end", color);
            float inTime = GetFloat(colorAnim, "in_time", 0.25f);
            float outTime = GetFloat(colorAnim, "out_time", 0.25f);

            // Middle keyframe occurs at in_time fraction of lifetime
            float middlePos = Mathf.Clamp(inTime, 0.15f, 0.85f);
            // Here out_time is counted back from the end. The defaults 0.25 and 0.25 give stops at
            // 0.25 and 0.75. in_time 0.9 clamps to 0.85, and the second stop is forced to at least
            // 0.9, so it always comes after the first.
            float middlePos2 = Mathf.Clamp(1f - outTime, middlePos + 0.05f, 0.99f);

            gradient.SetColor(0, new Color(sc[0], sc[1], sc[2], aStart));
            gradient.AddPoint(middlePos, new Color(mc[0], mc[1], mc[2], aMid));
            gradient.AddPoint(middlePos2, new Color(mc[0], mc[1], mc[2], aMid));
            gradient.SetColor(gradient.GetPointCount() - 1, new Color(ec[0], ec[1], ec[2], aEnd));
        }
        else
        {
            // Without color_anim, RGB is constant over the lifetime and only alpha changes.
            float colR = color[0], colG = color[1], colB = color[2];

            gradient.SetColor(0, new Color(colR, colG, colB, aStart));
            // With the defaults, alpha runs 0 at the start, 1 from 0.25 to 0.75, then 0 at the
            // end.
            gradient.AddPoint(Mathf.Clamp(inKeyframe, 0.01f, 0.99f),
                new Color(colR, colG, colB, aMid));
            // Here out_time is the position of the fade-out stop. With the default out_time of
            // 0.75, opacity holds until 0.75 of the lifetime.
            gradient.AddPoint(Mathf.Clamp(outKeyframe, inKeyframe + 0.01f, 0.99f),
                new Color(colR, colG, colB, aMid));
            // Gives the final stop the end alpha, which is 0 unless alpha_anim sets "end".
            gradient.SetColor(gradient.GetPointCount() - 1, new Color(colR, colG, colB, aEnd));
        }

        // The ramp is sampled over each particle's life and arrives as vertex colour. It only
        // shows because the material uses vertex colour as albedo.
        var gradTex = new GradientTexture1D { Gradient = gradient };
        pp.ColorRamp = gradTex;

        // ── UV Animation (ORAS tex_pattern → sprite sheet animation) ──
        // Parse texture division pattern (e.g., "Division4" = 4 columns)
        int texDivX = 1, texDivY = 1;
        // The division names become column and row counts through ParseDivision. Unknown or
        // missing names count as 1, and the layer is then not treated as a sprite sheet.
        if (set.TryGetProperty("tex_pattern", out var texPattern))
        {
            string divX = GetStr(texPattern, "div_x", "Division1");
            string divY = GetStr(texPattern, "div_y", "Division1");
            texDivX = ParseDivision(divX);
            texDivY = ParseDivision(divY);

            if (texDivX > 1 || texDivY > 1)
            {
                // Speed 1 and offset 0 play the frame sequence exactly once across each particle's
                // lifetime, with every particle starting at frame 0.
                pp.AnimSpeedMin = 1.0f;
                pp.AnimSpeedMax = 1.0f;
                pp.AnimOffsetMin = 0f;
                pp.AnimOffsetMax = 0f;
            }
        }

        // ORAS combine mode and constant color
        string combineRgb = GetStr(set, "combine_rgb", "Interpolate");
        // The default is opaque mid-grey. A three-element array gets alpha 1 when the Color is
        // built below.
        float[] constColor = GetFloatArray(set, "constant_color", new float[] { 0.5f, 0.5f, 0.5f, 1.0f });

        // The process material is complete at this point. The code below only builds the draw
        // mesh.
        gpu.ProcessMaterial = pp;

        // ── Mesh & Material ──
        var quadMesh = new QuadMesh { Size = new Vector2(1f, 1f) };
        // Anything other than "YBillboard" or "XYPlane" faces the camera fully.
        string billboard = GetStr(set, "billboard", "Billboard");

        var mat = new StandardMaterial3D();
        mat.ShadingMode = BaseMaterial3D.ShadingModeEnum.Unshaded;
        mat.Transparency = BaseMaterial3D.TransparencyEnum.Alpha;
        // Additive blending brightens whatever lies behind. Mix blending draws normal
        // alpha-blended sprites.
        mat.BlendMode = blendAdditive
            ? BaseMaterial3D.BlendModeEnum.Add
            : BaseMaterial3D.BlendModeEnum.Mix;
        mat.CullMode = BaseMaterial3D.CullModeEnum.Disabled;
        // With depth testing off, particles draw over scene geometry even when they are behind it.
        mat.NoDepthTest = true;
        // Without this setting, the colour ramp's RGB and alpha fades would not affect the sprite.
        mat.VertexColorUseAsAlbedo = true;
        mat.BillboardMode = billboard switch
        {
            "YBillboard" => BaseMaterial3D.BillboardModeEnum.FixedY,
            "XYPlane" => BaseMaterial3D.BillboardModeEnum.Disabled,
            _ => BaseMaterial3D.BillboardModeEnum.Enabled,
        };
        // Keeps the particle scale values in effect on billboarded quads.
        mat.BillboardKeepScale = true;

        // Sprite-sheet frames for tex_pattern animation
        if (texDivX > 1 || texDivY > 1)
        {
            // Godot's Particles billboard mode is required for the H/V frame counts to take
            // effect. It replaces the YBillboard or XYPlane choice for sprite-sheet layers.
            mat.BillboardMode = BaseMaterial3D.BillboardModeEnum.Particles;
            mat.ParticlesAnimHFrames = texDivX;
            mat.ParticlesAnimVFrames = texDivY;
            mat.ParticlesAnimLoop = false;
        }

        // ORAS combining application logic
        Color constantColorObj = new Color(constColor[0], constColor[1], constColor[2], constColor.Length > 3 ? constColor[3] : 1f);

        // The texture is used only when one is named and loads successfully. Otherwise the quad
        // shows plain vertex colour.
        if (texName != null)
        {
            var tex = LoadTexture(texName);
            if (tex != null)
            {
                // "Interpolate" uses a cached copy lightened toward the constant colour. Every
                // other mode uses the texture unchanged.
                if (combineRgb == "Interpolate")
                {
                    // Tint entire texture with ConstantColor
                    mat.AlbedoTexture = GetTintedTexture(texName, constantColorObj);
                }
                else
                {
                    mat.AlbedoTexture = tex;
                }
            }
        }

        // Replace mode: override entire color channel completely
        if (combineRgb == "Replace")
        {
            // Only "Replace" sets AlbedoColor. Other modes leave the material's default albedo
            // colour.
            mat.AlbedoColor = constantColorObj;
        }

        // The single quad with this material is drawn once for each particle.
        quadMesh.Material = mat;
        gpu.DrawPass1 = quadMesh;

        // The returned node has no parent yet. CreateFromDefinition adds it to the effect root.
        return gpu;
    }

    // ── Fallback effect (unknown resource) ──

    /// <summary>
    /// Create a fallback particle effect when no definition is available.
    /// Uses the move type color tint.
    /// </summary>
    private static Node3D CreateFallbackEffect(int resourceId)
    {
        // Used when no definition resolves, so every resource id still produces a visible effect.
        var root = new Node3D { Name = $"Particle_{resourceId}" };

        // 16 particles living 0.6 s each. The emitter loops, since OneShot is left at its default.
        var gpu = new GpuParticles3D
        {
            Name = "Fallback",
            Amount = 16,
            Lifetime = 0.6f,
            Emitting = true,
            FixedFps = 30,
            CastShadow = GeometryInstance3D.ShadowCastingSetting.Off,
        };

        var pp = new ParticleProcessMaterial();
        pp.EmissionShape = ParticleProcessMaterial.EmissionShapeEnum.Sphere;
        pp.EmissionSphereRadius = 3f;
        // A zero direction with a 180° spread sends particles in every direction.
        pp.Direction = new Vector3(0, 0, 0);
        pp.Spread = 180f;
        pp.InitialVelocityMin = 5;
        pp.InitialVelocityMax = 20;
        // A light downward pull, so the burst sags slightly.
        pp.Gravity = new Vector3(0, -5, 0);

        var scaleCurve = new CurveTexture();
        var curve = new Curve();
        // Size grows from 30% to full size at 40% of the lifetime, then shrinks to nothing.
        curve.AddPoint(new Vector2(0, 0.3f));
        curve.AddPoint(new Vector2(0.4f, 1f));
        curve.AddPoint(new Vector2(1, 0));
        scaleCurve.Curve = curve;
        pp.ScaleCurve = scaleCurve;
        pp.ScaleMin = 1;
        pp.ScaleMax = 3;

        var gradient = new Gradient();
        // Alpha rises from 0 to 0.8 at 20% of the lifetime and returns to 0.
        gradient.SetColor(0, new Color(1, 1, 1, 0));
        gradient.AddPoint(0.2f, new Color(1, 1, 1, 0.8f));
        gradient.SetColor(gradient.GetPointCount() - 1, new Color(1, 1, 1, 0));
        var gradTex = new GradientTexture1D { Gradient = gradient };
        pp.ColorRamp = gradTex;

        gpu.ProcessMaterial = pp;

        var quadMesh = new QuadMesh { Size = new Vector2(1f, 1f) };
        var mat = new StandardMaterial3D();
        mat.ShadingMode = BaseMaterial3D.ShadingModeEnum.Unshaded;
        mat.Transparency = BaseMaterial3D.TransparencyEnum.Alpha;
        mat.BlendMode = BaseMaterial3D.BlendModeEnum.Add;
        mat.CullMode = BaseMaterial3D.CullModeEnum.Disabled;
        mat.NoDepthTest = true;
        mat.BillboardMode = BaseMaterial3D.BillboardModeEnum.Enabled;
        mat.BillboardKeepScale = true;
        mat.VertexColorUseAsAlbedo = true;
        // The only place _currentMoveType affects output. The tint comes from the move type set by
        // SetMoveType.
        mat.AlbedoColor = GetTypeColor(_currentMoveType);

        // If this texture cannot be loaded, the quad stays untextured but still tinted.
        var tex = LoadTexture("etxp_circle12");
        if (tex != null) mat.AlbedoTexture = tex;

        quadMesh.Material = mat;
        gpu.DrawPass1 = quadMesh;

        root.AddChild(gpu);
        return root;
    }

    // ── Helpers ──

    private static int ParseDivision(string div)
    {
        // Only the five listed names give more than one division. "Division4" gives 4, while
        // "Division1", "Division3" or any other string gives 1.
        return div switch
        {
            "Division2" => 2,
            "Division4" => 4,
            "Division8" => 8,
            "Division16" => 16,
            "Division32" => 32,
            _ => 1,
        };
    }

    // ── Type color tint for fallback effects ──

    private static Color GetTypeColor(string moveType) => moveType switch
    {
        "Fire" => new Color(1.0f, 0.45f, 0.05f, 1f),
        "Water" => new Color(0.2f, 0.55f, 1.0f, 1f),
        "Grass" => new Color(0.25f, 0.85f, 0.2f, 1f),
        "Electric" => new Color(1.0f, 0.85f, 0.10f, 1f),
        "Ice" => new Color(0.5f, 0.88f, 1.0f, 1f),
        "Fighting" => new Color(0.85f, 0.22f, 0.15f, 1f),
        "Poison" => new Color(0.65f, 0.15f, 0.70f, 1f),
        "Ground" => new Color(0.85f, 0.65f, 0.30f, 1f),
        "Flying" => new Color(0.55f, 0.62f, 1.0f, 1f),
        "Psychic" => new Color(1.0f, 0.30f, 0.6f, 1f),
        "Bug" => new Color(0.55f, 0.75f, 0.1f, 1f),
        "Rock" => new Color(0.72f, 0.6f, 0.3f, 1f),
        "Ghost" => new Color(0.45f, 0.20f, 0.65f, 1f),
        "Dragon" => new Color(0.35f, 0.15f, 0.9f, 1f),
        "Dark" => new Color(0.4f, 0.28f, 0.22f, 1f),
        "Steel" => new Color(0.6f, 0.6f, 0.72f, 1f),
        "Fairy" => new Color(1.0f, 0.6f, 0.85f, 1f),
        _ => new Color(0.85f, 0.85f, 0.85f, 1f),
    };

    // Shader cache for particle shaders
    // Key: version, blend mode and billboard mode

    private static readonly Dictionary<string, Shader> _shaderCache = new();
    /// <summary>
    /// Part of every cache key, so keys made with a different value never match entries built under
    /// another.
    /// </summary>
    private static int _shaderVersion = 18;  // bump to invalidate cache when shader logic changes

    /// <summary>
    /// ORAS tex_pattern combine/wrap mode shader.
    /// combine_mode: 0=color0 only, 1=color0*tex(Modulate), 2=color0*tex+color1*(1-tex)(Interpolate), 3=color0*tex+color1(Add)
    /// alpha_mode: 0=R*A0, 1=R*A0*A1, 2=(R-(1-A0))*2, 3=(R-A0)*A1, 4=clamp((R-A0)*4,0,1)*A1
    /// wrap_mode: 0=ClampToEdge, 1=MirroredRepeat, 2=Repeat
    /// </summary>
    private static Shader GetParticleShader(bool additive, string billboard = "Billboard")
    {
        // The key combines version, blend mode and billboard name, for example
        // "v18_add_Billboard". Each combination compiles once and is then reused.
        string key = $"v{_shaderVersion}_{(additive ? "add" : "mix")}_{billboard}";
        // Returns the same Shader instance for every request with the same key until the cache is
        // cleared.
        if (_shaderCache.TryGetValue(key, out var cached)) return cached;

        GD.Print($"[EffectFactory] Compiling particle shader v{_shaderVersion}: {key}");

        // Selects the blend render mode written into the shader's render_mode line.
        string blendMode = additive ? "blend_add" : "blend_mix";

        // Billboard-specific vertex preamble
        string billboardFix = billboard switch
        {
            "YBillboard" => @"
    mat4 mv = MODELVIEW_MATRIX;
    float sx = length(vec3(mv[0].x, mv[0].y, mv[0].z));
    float sy = length(vec3(mv[1].x, mv[1].y, mv[1].z));
    vec3 up = vec3(0.0, 1.0, 0.0);
    vec3 forward = normalize(vec3(mv[2].x, 0.0, mv[2].z));
    vec3 right = normalize(cross(up, forward));
    mv[0] = vec4(right * sx, 0.0);
    mv[1] = vec4(up * sy, 0.0);
    mv[2] = vec4(forward, 0.0);
    MODELVIEW_MATRIX = mv;",
            "XYPlane" => @"
    mat4 mv = MODELVIEW_MATRIX;
    float sx = length(vec3(mv[0].x, mv[0].y, mv[0].z));
    float sy = length(vec3(mv[1].x, mv[1].y, mv[1].z));
    mv[0] = vec4(sx, 0.0, 0.0, 0.0);
    mv[1] = vec4(0.0, sy, 0.0, 0.0);
    mv[2] = vec4(0.0, 0.0, 1.0, 0.0);
    MODELVIEW_MATRIX = mv;",
            _ => @"
    mat4 mv = MODELVIEW_MATRIX;
    float sx = length(vec3(mv[0].x, mv[0].y, mv[0].z));
    float sy = length(vec3(mv[1].x, mv[1].y, mv[1].z));
    mv[0] = vec4(sx, 0.0, 0.0, 0.0);
    mv[1] = vec4(0.0, sy, 0.0, 0.0);
    mv[2] = vec4(0.0, 0.0, 1.0, 0.0);
    MODELVIEW_MATRIX = mv;",
        };

        // In the fragment stage, frame selection splits the animation phase into h × v frames.
        // With 4 × 2 frames and phase 0.6, the frame is int(0.6 × 8) = 4, which is column 0, row
        // 1. The combine and alpha modes then mix vertex colour, tint_color and the texel, and
        // opacity below 0.05 is discarded.
        var shader = new Shader();
        // In this interpolated verbatim string, doubled braces produce the single braces of the
        // shader language, while {blendMode} and {billboardFix} are substituted. Every billboard
        // variant keeps the model-view scale lengths.
        shader.Code = $@"
shader_type spatial;
render_mode unshaded, cull_disabled, {blendMode}, depth_draw_never,
    shadows_disabled, specular_disabled, ambient_light_disabled, fog_disabled;

uniform sampler2D particle_tex : filter_nearest, repeat_enable;
uniform vec4 tint_color : source_color = vec4(0.5, 0.5, 0.5, 1.0);
uniform float emission_intensity = 1.0;
uniform int h_frames = 1;
uniform int v_frames = 1;
uniform int combine_mode = 0; // 0=C0(color0 only), 1=C0*R(Modulate), 2=C0*R+C1*(1-R)(Interpolate), 3=C0*R+C1(Add)
uniform int alpha_mode = 0; // 0=R*A0, 1=R*A0*A1, 2=(R-(1-A0))*2, 3=(R-A0)*A1, 4=clamp((R-A0)*4,0,1)*A1
uniform int wrap_mode_s = 0; // 0=ClampToEdge, 1=MirroredRepeat, 2=Repeat
uniform int wrap_mode_t = 0; // 0=ClampToEdge, 1=MirroredRepeat, 2=Repeat
uniform vec2 uv_scale = vec2(1.0, 1.0);
uniform vec2 uv_offset = vec2(0.0, 0.0);

varying flat float v_particle_seed;
varying float v_anim_phase;

// ORAS texture addressing modes (per-axis)
float wrap_axis(float u, int mode) {{
    if (mode == 1) {{
        // MirroredRepeat: mirror at integer boundaries
        return 1.0 - abs(mod(u, 2.0) - 1.0);
    }} else if (mode == 0) {{
        // ClampToEdge
        return clamp(u, 0.0, 1.0);
    }}
    // mode 2 = Repeat: hardware handles via repeat_enable
    return u;
}}
vec2 apply_wrap(vec2 uv) {{
    uv.x = wrap_axis(uv.x, wrap_mode_s);
    uv.y = wrap_axis(uv.y, wrap_mode_t);
    return uv;
}}

void vertex() {{
    v_particle_seed = fract(dot(MODEL_MATRIX[3].xyz, vec3(12.9898, 78.233, 45.164)));
    // Godot 4 ParticleProcessMaterial INSTANCE_CUSTOM layout:
    //   .x = random seed (hash of particle index)
    //   .y = normalized lifetime (0→1 over particle life)
    //   .z = anim_offset + lifetime * anim_speed (animation phase, requires AnimSpeed > 0)
    v_anim_phase = INSTANCE_CUSTOM.z;
{billboardFix}
}}

void fragment() {{
    vec2 uv = UV;

    if (h_frames > 1 || v_frames > 1) {{
        uv = uv * uv_scale;
        float total_frames = float(h_frames * v_frames);
        // ORAS: frame = (1 - life/maxLife) * totalFrames — driven by particle lifetime
        // v_anim_phase = INSTANCE_CUSTOM.y = 0→1 over particle lifetime (from ParticleProcessMaterial)
        float phase = clamp(v_anim_phase, 0.0, 0.999);
        int frame_idx = int(phase * total_frames);
        frame_idx = clamp(frame_idx, 0, int(total_frames) - 1);
        int col_idx = frame_idx % h_frames;
        int row_idx = frame_idx / h_frames;
        uv += vec2(float(col_idx) * uv_scale.x, float(row_idx) * uv_scale.y);
    }} else {{
        uv = uv * uv_scale + uv_offset;
    }}

    uv = apply_wrap(uv);
    vec4 tex = texture(particle_tex, uv);

    // ── GNPT CombinerColorExpression (gflib3 gnpt_generated.h) ──
    // C0 = COLOR.rgb (color0/BaseColor), C1 = tint_color.rgb (color1/BaseColorLayer1), R = tex.rgb
    vec3 combined_rgb;
    if (combine_mode == 0) {{
        // C0: color0 only, no texture
        combined_rgb = COLOR.rgb;
    }} else if (combine_mode == 1) {{
        // C0_Mul_R: color0 * tex.rgb (Modulate)
        combined_rgb = COLOR.rgb * tex.rgb;
    }} else if (combine_mode == 2) {{
        // C0_Mul_R_Plus_C1_Mul_OneMinusR: mix(color1, color0, tex.rgb) (Interpolate)
        // ORAS formula: texture RGB is interpolation factor between color0 and color1
        combined_rgb = COLOR.rgb * tex.rgb + tint_color.rgb * (vec3(1.0) - tex.rgb);
    }} else {{
        // C0_Mul_R_Plus_C1: color0*tex + color1 (Additive color1)
        combined_rgb = COLOR.rgb * tex.rgb + tint_color.rgb;
    }}

    // ── GNPT CombinerAlphaExpression ──
    // R = tex.a, A0 = COLOR.a (color0.a), A1 = tint_color.a (color1.a)
    float opacity;
    if (alpha_mode == 0) {{
        // R_Mul_A0: tex.a * color0.a
        opacity = tex.a * COLOR.a;
    }} else if (alpha_mode == 1) {{
        // R_Mul_A0_Mul_A1: tex.a * color0.a * color1.a
        opacity = tex.a * COLOR.a * tint_color.a;
    }} else if (alpha_mode == 2) {{
        // R_Minus_OneMinusA0_Mul_2: (tex.a - (1-color0.a)) * 2.0
        opacity = (tex.a - (1.0 - COLOR.a)) * 2.0;
    }} else if (alpha_mode == 3) {{
        // R_Minus_A0_Mul_A1: (tex.a - color0.a) * color1.a
        opacity = (tex.a - COLOR.a) * tint_color.a;
    }} else {{
        // Clamp_R_Minus_A0_Mul_4_Mul_A1: clamp((tex.a - color0.a) * 4, 0, 1) * color1.a
        opacity = clamp((tex.a - COLOR.a) * 4.0, 0.0, 1.0) * tint_color.a;
    }}
    opacity = clamp(opacity, 0.0, 1.0);

    // ── Output ──
    // Discard nearly-transparent fragments to prevent dark fringe artifacts
    if (opacity < 0.05) discard;
    ALBEDO = combined_rgb * emission_intensity;
    ALPHA = opacity;
}}
";
        // Stored only after the code has been assigned.
        _shaderCache[key] = shader;
        return shader;
    }

    // Creates a tinted texture copy: brightens each pixel toward the tint color.
    private static readonly Dictionary<string, Texture2D> _tintedTextureCache = new();

    /// <summary>
    /// Brightens each pixel toward the tint and caches the result per texture name and colour. It
    /// returns null when the base texture cannot be loaded.
    /// </summary>
    private static Texture2D? GetTintedTexture(string texName, Color tint)
    {
        // The key uses RGB at two decimals and leaves out alpha. Tints that differ only in alpha,
        // or by less than 0.005 per channel, share one entry.
        string key = $"{texName}_{tint.R:F2}_{tint.G:F2}_{tint.B:F2}";
        if (_tintedTextureCache.TryGetValue(key, out var cached))
            return cached;

        var original = LoadTexture(texName);
        // A failed load is cached as null, so later calls return null straight away.
        if (original == null) { _tintedTextureCache[key] = null!; return null; }

        var image = original.GetImage();
        // When no image can be read back, the untinted texture is cached under the tinted key and
        // returned.
        if (image == null) { _tintedTextureCache[key] = original; return original; }

        // Convert to RGBA8 for per-pixel work
        var working = (Image)image.Duplicate(false);
        // Pixels are edited on the duplicate in 8-bit RGBA, so the image obtained from the texture
        // is left as it was.
        if (working.GetFormat() != Image.Format.Rgba8)
            working.Convert(Image.Format.Rgba8);

        int w = working.GetWidth(), h = working.GetHeight();
        for (int y = 0; y < h; y++)
        {
            for (int x = 0; x < w; x++)
            {
                // Each channel moves toward 1 by the tint's share of the remaining room: a channel
                // of 0.2 with tint 0.5 becomes 0.2 + 0.5 × 0.8 = 0.6. Black takes the tint colour,
                // white stays white, and alpha is unchanged.
                var pixel = working.GetPixel(x, y);
                // Formula: channel + tint * (1 - channel)
                var tinted = new Color(
                    pixel.R + tint.R * (1f - pixel.R),
                    pixel.G + tint.G * (1f - pixel.G),
                    pixel.B + tint.B * (1f - pixel.B),
                    pixel.A
                );
                working.SetPixel(x, y, tinted);
            }
        }

        // A new texture is built from the edited pixels, so the cached original is left untouched.
        var tex = ImageTexture.CreateFromImage(working);
        _tintedTextureCache[key] = tex;
        return tex;
    }

    // Path to per-file particle textures — resolved in LoadTexture
    private static string? _particleDir;

    /// <summary>
    /// Loads assets/effects/particles/&lt;name&gt;.png and caches the result per name. It returns
    /// null, and caches that null, for a missing folder, a missing file or a failed decode.
    /// </summary>
    private static Texture2D? LoadTexture(string? name)
    {
        // A null name returns null without touching the cache.
        if (name == null) return null;
        if (_textureCache.TryGetValue(name, out var cached))
            return cached;

        // The folder is looked up lazily. While it is missing, the field stays null and every new
        // name probes the folder again.
        if (_particleDir == null)
        {
            string dir = System.IO.Path.Combine(ProjectSettings.GlobalizePath("res://"), "assets", "effects", "particles");
            if (System.IO.Directory.Exists(dir))
                _particleDir = dir;
        }

        if (_particleDir == null)
        {
            GD.PrintErr($"[EffectFactory] Particle directory not found, cannot load \"{name}\"");
            // Caching null for this name means it is never retried until ClearCaches, even if the
            // folder appears later.
            _textureCache[name] = null!;
            return null;
        }

        // Names are given without an extension, and only PNG files are looked up.
        string path = System.IO.Path.Combine(_particleDir, name + ".png");
        if (!System.IO.File.Exists(path))
        {
            GD.PrintErr($"[EffectFactory] Texture file not found: {path}");
            _textureCache[name] = null!;
            return null;
        }

        var image = new Image();
        Error err = image.Load(path);
        if (err == Error.Ok)
        {
            // Converting to 8-bit RGBA gives CleanDirtyAlpha a uniform pixel format to read and
            // write.
            if (image.GetFormat() != Image.Format.Rgba8)
                image.Convert(Image.Format.Rgba8);
            // Stray colour is cleared before the texture is created, so the uploaded texture
            // already has clean transparent pixels.
            CleanDirtyAlpha(image);
            var tex = ImageTexture.CreateFromImage(image);
            _textureCache[name] = tex;
            GD.Print($"[EffectFactory] Loaded texture \"{name}\" as ImageTexture ({image.GetWidth()}x{image.GetHeight()})");
            return tex;
        }

        GD.PrintErr($"[EffectFactory] Image.Load failed for \"{name}\": {err} (path={path})");
        _textureCache[name] = null!;
        return null;
    }

    // Zero out color in fully transparent pixels to avoid dark fringes
    private static void CleanDirtyAlpha(Image img)
    {
        // When a texture is sampled, filtering blends neighbouring texels, so colour left in
        // invisible pixels shows up as dark or coloured fringes along sprite edges.
        int w = img.GetWidth(), h = img.GetHeight();
        for (int y = 0; y < h; y++)
        {
            for (int x = 0; x < w; x++)
            {
                var pixel = img.GetPixel(x, y);
                // 0.004 is just above 1/255. Alpha bytes of 0 or 1 therefore count as transparent,
                // and any colour byte of 2 or more triggers the reset to fully transparent black.
                if (pixel.A < 0.004f && (pixel.R > 0.004f || pixel.G > 0.004f || pixel.B > 0.004f))
                    img.SetPixel(x, y, new Color(0, 0, 0, 0));
            }
        }
    }

    // ── JSON helpers ──

    private static string? GetStr(System.Text.Json.JsonElement el, string prop, string? def)
    {
        // Returns the fallback for a missing key and for any non-string value, including JSON
        // null.
        if (el.TryGetProperty(prop, out var v) && v.ValueKind == System.Text.Json.JsonValueKind.String)
            return v.GetString();
        return def;
    }

    private static float GetFloat(System.Text.Json.JsonElement el, string prop, float def)
    {
        // Only JSON numbers are read. A quoted "5" or a boolean returns the fallback.
        if (el.TryGetProperty(prop, out var v) && v.ValueKind == System.Text.Json.JsonValueKind.Number)
            return (float)v.GetDouble();
        return def;
    }

    private static int GetInt(System.Text.Json.JsonElement el, string prop, int def)
    {
        // GetInt32 throws FormatException for numbers like 10.5 or values outside the Int32 range,
        // rather than returning the fallback.
        if (el.TryGetProperty(prop, out var v) && v.ValueKind == System.Text.Json.JsonValueKind.Number)
            return v.GetInt32();
        return def;
    }

    private static bool GetBool(System.Text.Json.JsonElement el, string prop, bool def)
    {
        // Only the literals true and false are honoured. 1 or "true" returns the fallback.
        if (el.TryGetProperty(prop, out var v))
        {
            if (v.ValueKind == System.Text.Json.JsonValueKind.True) return true;
            if (v.ValueKind == System.Text.Json.JsonValueKind.False) return false;
        }
        return def;
    }

    private static float[] GetFloatArray(System.Text.Json.JsonElement el, string prop, float[] def)
    {
        // The result is as long as the JSON array, not as long as the fallback, so a short array
        // reaches callers that index [1] or [2]. Every element must be a number, or GetDouble
        // throws.
        if (el.TryGetProperty(prop, out var v) && v.ValueKind == System.Text.Json.JsonValueKind.Array)
        {
            // An empty JSON array returns an empty float array, not the fallback.
            float[] result = new float[v.GetArrayLength()];
            int i = 0;
            foreach (var item in v.EnumerateArray())
                result[i++] = (float)item.GetDouble();
            return result;
        }
        return def;
    }
}
