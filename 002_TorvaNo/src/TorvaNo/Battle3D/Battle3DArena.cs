/*
 * Builds and runs a 3D battle stage in Godot. On entering the tree it creates a color-background
 * environment, a shadowed directional light, a floor plane, a camera, two combatant slots facing
 * each other along Z, and a full-screen overlay. Animation code writes the public camera,
 * background and overlay properties, and _Process combines them into the camera transform and
 * background color every frame. Effect particles and models are kept in numbered groups, parented
 * to the arena, and freed by group or all at once. The null! properties are only set once _Ready
 * has run, so every other method must be called after that.
 */
using Godot;
using System;
using System.Collections.Generic;

namespace TorvaNo.Battle3D {

/// <summary>
/// 3Dバトルアリーナ。
/// 攻撃側は180° Y回転で配置。
/// </summary>
public partial class Battle3DArena : Node3D {

    /// <summary>
    /// Camera clipping distances, applied once in BuildScene; the scene uses large units (a floor
    /// 1200 wide, slots 400 apart), so the far plane must reach past them.
    /// </summary>
    private const float NearPlane = 16.0f;
    private const float FarPlane = 6000.0f;

    public Camera3D Camera { get; private set; } = null!;
    public DirectionalLight3D Light { get; private set; } = null!;
    public MeshInstance3D Floor { get; private set; } = null!;
    public DaldedorSlot3D Attacker { get; private set; } = null!;
    public DaldedorSlot3D Defender { get; private set; } = null!;

    /// <summary>
    /// Base camera values. _Process adds CameraOffset to both position and target but
    /// CameraShakeOffset only to position, so shake jiggles the view without moving the look point.
    /// </summary>
    public Vector3 CameraBasePosition { get; set; }
    public Vector3 CameraBaseTarget { get; set; }
    public Vector3 CameraOffset { get; set; } = Vector3.Zero;
    public Vector3 CameraShakeOffset { get; set; } = Vector3.Zero;
    /// <summary>
    /// Pushed to the camera every frame by _Process; ResetAll restores the same literal 30, so keep
    /// the two in step.
    /// </summary>
    public float CameraFov { get; set; } = 30f;

    public ColorRect ScreenOverlay { get; private set; } = null!;
    public string CurrentMoveType { get; set; } = "Normal";
    public int CurrentMoveIndex { get; set; }

    /// <summary>
    /// Effect nodes keyed by group number; a group can hold several nodes in insertion order, and
    /// the Get methods return the newest one.
    /// </summary>
    private readonly Dictionary<int, List<Node3D>> _particles = new();
    private readonly Dictionary<int, List<Node3D>> _models = new();

    public Godot.Environment EnvironmentRes { get; private set; } = null!;
    public bool BackColorEnabled { get; set; }
    public Color BackColor { get; set; } = Colors.Black;
    /// <summary>
    /// Background used whenever BackColorEnabled is false; because _Process rewrites the background
    /// every frame, writing EnvironmentRes.BackgroundColor directly elsewhere is overwritten on the
    /// next frame.
    /// </summary>
    private Color _defaultBgColor = new Color(0.15f, 0.18f, 0.25f, 1f);

    // ── デフォルトカメラポジション ──────────────────────────
    private static readonly Vector3 DefaultCameraPos = new Vector3(125f, 89f, 342f);
    private static readonly Vector3 DefaultCameraTarget = new Vector3(-50f, 15f, 0f);

    // ── 配置 ──────────
    // 攻撃側: カメラ側 → +Z方向（手前）、180° Y回転
    // 防御側: カメラから見て奥 → -Z方向（奥）、0° Y回転（デフォルト）
    private static readonly Vector3 AttackerHomePos = new Vector3(0, 0, 200);
    /// <summary>
    /// The slots sit 400 units apart on Z, centred on the origin, with the attacker on the camera
    /// side.
    /// </summary>
    private static readonly Vector3 DefenderHomePos = new Vector3(0, 0, -200);

    public override void _Ready() {
        BuildScene();
    }

    private void BuildScene() {
        // ── 環境光 (BackColor エミュレーション) ──
        var worldEnv = new WorldEnvironment();
        // The environment is kept in a property so _Process and ResetAll can change its background
        // color later.
        EnvironmentRes = new Godot.Environment();
        EnvironmentRes.BackgroundMode = Godot.Environment.BGMode.Color;
        EnvironmentRes.BackgroundColor = _defaultBgColor;
        EnvironmentRes.AmbientLightSource = Godot.Environment.AmbientSource.Color;
        EnvironmentRes.AmbientLightColor = Colors.White;
        EnvironmentRes.AmbientLightEnergy = 0.6f;
        worldEnv.Environment = EnvironmentRes;
        AddChild(worldEnv);

        Light = new DirectionalLight3D();
        Light.RotationDegrees = new Vector3(-45f, 30f, 0f);
        Light.LightEnergy = 0.8f;
        Light.ShadowEnabled = true;
        AddChild(Light);

        // ── 床 (地面) ──
        Floor = new MeshInstance3D();
        var planeMesh = new PlaneMesh();
        planeMesh.Size = new Vector2(1200, 1200);
        Floor.Mesh = planeMesh;
        var floorMat = new StandardMaterial3D();
        floorMat.AlbedoColor = new Color(0.25f, 0.35f, 0.2f);
        floorMat.Roughness = 0.9f;
        Floor.MaterialOverride = floorMat;
        AddChild(Floor);

        // ── カメラ ──
        Camera = new Camera3D();
        CameraBasePosition = DefaultCameraPos;
        CameraBaseTarget = DefaultCameraTarget;
        Camera.Position = CameraBasePosition;
        Camera.Fov = CameraFov;
        Camera.Near = NearPlane;
        Camera.Far = FarPlane;
        Camera.Current = true;
        AddChild(Camera);

        // ── ポケモンスロット ──
        Attacker = CreateDaldedorSlot("Attacker", AttackerHomePos, isBack: true);
        Defender = CreateDaldedorSlot("Defender", DefenderHomePos, isBack: false);
        AddChild(Attacker);
        AddChild(Defender);

        // ── スクリーンオーバーレイ ──
        var overlayLayer = new CanvasLayer();
        // Layer 10 draws above canvas items on the default layer 0; Ignore lets mouse input pass
        // through, and alpha 0 keeps the overlay invisible until an effect sets its color.
        overlayLayer.Layer = 10;
        ScreenOverlay = new ColorRect();
        ScreenOverlay.Color = new Color(0f, 0f, 0f, 0f);
        ScreenOverlay.SetAnchorsPreset(Control.LayoutPreset.FullRect);
        ScreenOverlay.MouseFilter = Control.MouseFilterEnum.Ignore;
        overlayLayer.AddChild(ScreenOverlay);
        AddChild(overlayLayer);
    }

    /// <summary>
    /// HomePosition and Position are set to the same point, so each slot starts at its home.
    /// </summary>
    private DaldedorSlot3D CreateDaldedorSlot(string name, Vector3 homePos, bool isBack) {
        var slot = new DaldedorSlot3D {
            Name = name,
            HomePosition = homePos,
            Position = homePos,
            IsBackSprite = isBack
        };

        return slot;
    }

    // ── ポケモンスプライト設定 ──────────────────────────
    public void SetupDaldedor(int attackerDexNo, int defenderDexNo, bool attackerShiny = false, bool defenderShiny = false) {
        // Sprites load before the facing angles are set; the attacker turns pi radians so the two
        // slots face each other across the origin.
        Attacker.LoadSprite(attackerDexNo, true, attackerShiny);
        Defender.LoadSprite(defenderDexNo, false, defenderShiny);

        // Attacker: 180° Y回転
        Attacker.FacingAngle = Mathf.Pi; // 180°
        // Defender: 0°
        Defender.FacingAngle = 0f;
    }

    /// <summary>
    /// DefenderAll maps to the single defender slot, and any other value, including undeclared enum
    /// values, falls back to the attacker.
    /// </summary>
    public DaldedorSlot3D GetTarget(SeqTarget target) => target switch {
        SeqTarget.Attacker => Attacker,
        SeqTarget.Defender => Defender,
        SeqTarget.DefenderAll => Defender,
        _ => Attacker
    };

    /// <summary>
    /// Only 0 selects the attacker; every other index, negative ones included, selects the
    /// defender.
    /// </summary>
    public DaldedorSlot3D GetTarget(int index) => index == 0 ? Attacker : Defender;

    // ── パーティクル管理 ──
    public void AddParticle(int groupNo, Node3D particle) {
        // Creates the group list on first use, then parents the node to the arena so it renders in
        // this scene.
        if (!_particles.TryGetValue(groupNo, out var list)) {
            list = new List<Node3D>();
            _particles[groupNo] = list;
        }
        list.Add(particle);
        AddChild(particle);
    }

    public Node3D? GetParticle(int groupNo) {
        // Returns the last node added to the group, or null when the group is unknown or empty.
        return _particles.TryGetValue(groupNo, out var list) && list.Count > 0 ? list[^1] : null;
    }

    public void RemoveParticle(int groupNo) {
        // Takes the whole list out of the dictionary and queues every node in it for freeing; an
        // unknown group does nothing.
        if (_particles.Remove(groupNo, out var list)) {
            foreach (var p in list) p.QueueFree();
        }
    }

    public void RemoveAllParticles() {
        foreach (var kvp in _particles) {
            foreach (var p in kvp.Value) p.QueueFree();
        }
        // Cleared after the loop so the dictionary is not changed while it is being enumerated.
        _particles.Clear();
    }

    // ── モデル管理 ──
    public void AddModel(int groupNo, Node3D model) {
        // Models follow the same grouping rules as particles but use their own dictionary, so a
        // particle group and a model group can share a number.
        if (!_models.TryGetValue(groupNo, out var list)) {
            list = new List<Node3D>();
            _models[groupNo] = list;
        }
        list.Add(model);
        AddChild(model);
    }

    public Node3D? GetModel(int groupNo) {
        return _models.TryGetValue(groupNo, out var list) && list.Count > 0 ? list[^1] : null;
    }

    public void RemoveModel(int groupNo) {
        if (_models.Remove(groupNo, out var list)) {
            foreach (var m in list) m.QueueFree();
        }
    }

    public void RemoveAllModels() {
        foreach (var kvp in _models) {
            foreach (var m in kvp.Value) m.QueueFree();
        }
        _models.Clear();
    }

    // ── 毎フレーム更新（カメラ位置・背景色） ──
    public override void _Process(double delta) {
        // カメラ位置 = 基準 + オフセット + シェイク
        Vector3 cameraPos = CameraBasePosition + CameraOffset + CameraShakeOffset;
        // With default values and zero offsets, the camera sits at (125,89,342) looking at
        // (-50,15,0); with CameraOffset (10,0,0), both points move 10 on X, so the view slides
        // without turning.
        Camera.Position = cameraPos;

        // カメラターゲット = 基準（振動しない）+ オフセット（スライドのみ）
        Vector3 lookAtTarget = CameraBaseTarget + CameraOffset;
        // LookAt cannot build a basis when the camera stands on its own target, so the previous
        // rotation is kept in that case.
        if (!cameraPos.IsEqualApprox(lookAtTarget)) {
            Camera.LookAt(lookAtTarget, Vector3.Up);
        }
        Camera.Fov = CameraFov;

        // BackColorフィルター適用
        if (BackColorEnabled) {
            // Alpha is forced to 1 so a translucent BackColor still gives an opaque background.
            EnvironmentRes.BackgroundColor = new Color(BackColor.R, BackColor.G, BackColor.B, 1f);
        } else {
            EnvironmentRes.BackgroundColor = _defaultBgColor;
        }
    }

    /// <summary>全リセット。</summary>
    public void ResetAll() {
        Attacker.ResetToHome();
        Defender.ResetToHome();
        CameraBasePosition = DefaultCameraPos;
        CameraBaseTarget = DefaultCameraTarget;
        CameraOffset = Vector3.Zero;
        CameraShakeOffset = Vector3.Zero;
        CameraFov = 30f;
        BackColorEnabled = false;
        // Set directly as well as through BackColorEnabled so the default color shows before the
        // next _Process.
        EnvironmentRes.BackgroundColor = _defaultBgColor;
        ScreenOverlay.Color = new Color(0f, 0f, 0f, 0f);
        // Particle and model nodes are queued for freeing and their groups are dropped.
        RemoveAllParticles();
        RemoveAllModels();
    }
}
}
