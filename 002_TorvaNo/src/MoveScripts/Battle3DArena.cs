/*
 * Builds a Godot 3D battle scene entirely in code when the node becomes ready. The scene has a
 * color-background environment, a sun, a ground plane, a camera, two mirrored squads and a
 * full-screen overlay rect. Callers steer the camera and background through plain properties, and
 * _Process applies them to the camera and environment every frame. Two slot-keyed registries hold
 * effect nodes parented to the arena, which can be freed one slot at a time or all at once.
 * Camera, SceneEnvironment, FadeRect and both squads stay null until _Ready runs, so
 * ConfigureSquads and ResetArena must not be called before the node enters the tree.
 */
using Godot;
using System.Collections.Generic;

namespace MoveScripts;

/// <summary>
/// 3D战斗竞技场根节点
/// </summary>
public partial class Battle3DArena : Node3D
{
    /// <summary>
    /// Geometry nearer than 16 units or farther than 6000 units is clipped. The initial camera sits
    /// about 375 units from the origin, so both squads at z ±200 stay well inside this range.
    /// </summary>
    private const float NearPlane = 16f;
    private const float FarPlane = 6000f;

    /// <summary>
    /// Starting camera pose. BuildScene applies it and ResetArena restores it.
    /// </summary>
    private static readonly Vector3 InitialBasePosition = new(125f, 89f, 342f);
    private static readonly Vector3 InitialLookTarget = new(-50f, 15f, 0f);
    /// <summary>
    /// The squads are mirrored across the origin along z, 400 units apart.
    /// </summary>
    private static readonly Vector3 LeftSquadPosition = new Vector3(0, 0, 200);
    private static readonly Vector3 RightSquadPosition = new Vector3(0, 0, -200);

    public Camera3D Camera { get; private set; }
    public DirectionalLight3D Sun { get; private set; }
    public MeshInstance3D Ground { get; private set; }
    public Squad LeftSquad { get; private set; }
    public Squad RightSquad { get; private set; }
    public Vector3 BasePosition { get; set; }
    public Vector3 LookTarget { get; set; }
    public Vector3 PanOffset { get; set; } = Vector3.Zero;
    public Vector3 Drift { get; set; } = Vector3.Zero;
    public float FieldOfView { get; set; } = 30f;
    public ColorRect FadeRect { get; private set; }
    public string Title { get; set; } = "none";
    public int Step { get; set; }
    public Godot.Environment SceneEnvironment { get; private set; }
    public bool UseBackgroundOverride { get; set; } = false;
    public Godot.Color BackgroundOverrideColor { get; set; } = Godot.Colors.Black;
    /// <summary>
    /// Used whenever UseBackgroundOverride is false, both in _Process and in ResetArena.
    /// </summary>
    private Godot.Color DefaultBackground = new Godot.Color(0.15f, 0.18f, 0.25f, 1f);
    /// <summary>
    /// Maps a slot to its nodes in insertion order. The last entry in a list is what the GetLast
    /// methods return.
    /// </summary>
    private readonly Dictionary<int, List<Node3D>> _effectNodes3D = new();
    private readonly Dictionary<int, List<Node3D>> _spriteNodesPerSlot = new();

    public override void _Ready()
    {
        BuildScene();
    }

    void BuildScene()
    {
        var worldEnv = new WorldEnvironment();
        SceneEnvironment = new Godot.Environment();
        SceneEnvironment.BackgroundMode = Godot.Environment.BGMode.Color;
        SceneEnvironment.BackgroundColor = DefaultBackground;
        SceneEnvironment.AmbientLightSource = Godot.Environment.AmbientSource.Color;
        SceneEnvironment.AmbientLightColor = Godot.Colors.White;
        SceneEnvironment.AmbientLightEnergy = 0.6f;
        worldEnv.Environment = SceneEnvironment;
        AddChild(worldEnv);

        Sun = new DirectionalLight3D();
        Sun.RotationDegrees = new Vector3(-45, 30, 0);
        Sun.LightEnergy = 0.8f;
        Sun.ShadowEnabled = true;
        AddChild(Sun);

        Ground = new MeshInstance3D();
        // 增大地板尺寸以匹配更远的相机位置
        var plane = new PlaneMesh();
        plane.Size = new Vector2(1200, 1200);
        Ground.Mesh = plane;
        var mat = new StandardMaterial3D();
        mat.AlbedoColor = new Color(0.25f, 0.35f, 0.2f, 1f);
        mat.Roughness = 0.9f;
        Ground.MaterialOverride = mat;
        AddChild(Ground);

        Camera = new Camera3D();
        // Setting Camera.Position here only covers the first frame, because _Process recomputes
        // the camera pose from these properties every frame.
        BasePosition = InitialBasePosition;
        LookTarget = InitialLookTarget;
        Camera.Position = BasePosition;
        Camera.Fov = FieldOfView;
        Camera.Near = NearPlane;
        Camera.Far = FarPlane;
        Camera.Current = true;
        AddChild(Camera);

        // Each squad is initialized and flipped before being added as a child, so that setup runs
        // while the squad is still outside the tree.
        LeftSquad = SpawnUnit("Ally", LeftSquadPosition, true);
        RightSquad = SpawnUnit("Enemy", RightSquadPosition, false);
        AddChild(LeftSquad);
        AddChild(RightSquad);

        // Fade overlay for damage flash / screen transitions
        var canvasLayer = new CanvasLayer();
        // The overlay sits on its own canvas layer so it draws above lower-numbered canvas layers.
        // With MouseFilter set to Ignore, input passes through it.
        canvasLayer.Layer = 10;
        FadeRect = new ColorRect();
        // Alpha 0 keeps the overlay invisible until a caller changes its color.
        FadeRect.Color = new Color(0, 0, 0, 0);
        FadeRect.SetAnchorsPreset(Control.LayoutPreset.FullRect);
        FadeRect.MouseFilter = Control.MouseFilterEnum.Ignore;
        canvasLayer.AddChild(FadeRect);
        AddChild(canvasLayer);
    }

    Squad SpawnUnit(string name, Vector3 basePos, bool flipped)
    {
        var player = new Squad { Name = name };
        player.Initialize(basePos);
        player.Position = basePos;
        player.FlipModel(flipped);
        return player;
    }


    public void ConfigureSquads(int allyModelId, int enemyModelId, bool allyHidden = false, bool enemyHidden = false)
    {
        LeftSquad.Initialize(allyModelId, true, hideMesh3D: allyHidden);
        RightSquad.Initialize(enemyModelId, false, hideMesh3D: enemyHidden);
        // The yaws differ by π, so the two squads face opposite directions.
        LeftSquad.SetYaw(Mathf.Pi);
        RightSquad.SetYaw(0f);
    }

    /// <summary>
    /// 根据阵营获取战斗者（己方为Ally，敌方为Enemy）
    /// </summary>
    public Squad GetSquadBySide(Phase2 side)
    {
        // Enemy also resolves to RightSquad. Any value not listed falls back to LeftSquad.
        return side switch
        {
            Phase2.Left => LeftSquad,
            Phase2.Right => RightSquad,
            Phase2.Enemy => RightSquad,
            _ => LeftSquad
        };
    }

    /// <summary>
    /// Get the battle player for a team (0=ally, 1=enemy)
    /// </summary>
    public Squad GetSquadByIndex(int team)
    {
        // Any team other than 0, including negative values, yields RightSquad.
        return team == 0 ? LeftSquad : RightSquad;
    }

    // ══════ 技能事件图层：粒子管理 ══════

    /// <summary>
    /// 添加一个粒子实例到指定事件槽位
    /// </summary>
    public void AddToGroupA(int slot, Node3D node)
    {
        // The list for a slot is created on first use. Nodes are appended without any duplicate
        // check.
        if (!_effectNodes3D.TryGetValue(slot, out var list))
        {
            list = new List<Node3D>();
            _effectNodes3D[slot] = list;
        }
        list.Add(node);
        AddChild(node);
    }

    /// <summary>
    /// 获取指定槽位最后一个粒子实例
    /// </summary>
    public Node3D GetLastInGroupA(int slot)
    {
        // Returns null for an unknown slot or an empty list.
        if (_effectNodes3D.TryGetValue(slot, out var list) && list.Count > 0)
            return list[list.Count - 1];
        return null;
    }

    /// <summary>
    /// 清除指定槽位的所有粒子
    /// </summary>
    public void RemoveGroupA(int slot)
    {
        // The slot is removed from the map before its nodes are freed. QueueFree defers deletion
        // to the end of the frame, and an unknown slot does nothing.
        if (_effectNodes3D.Remove(slot, out var list))
            foreach (var n in list) n.QueueFree();
    }

    /// <summary>
    /// 清除所有槽位的粒子
    /// </summary>
    public void ClearGroupsA()
    {
        // The dictionary is cleared only after enumeration, because modifying it while iterating
        // would throw.
        foreach (var kv in _effectNodes3D)
            foreach (var n in kv.Value) n.QueueFree();
        _effectNodes3D.Clear();
    }

    // ══════ 技能事件图层：Sprite管理 ══════

    /// <summary>
    /// 添加一个Sprite实例到指定事件槽位
    /// </summary>
    public void AddToGroupB(int slot, Node3D node)
    {
        if (!_spriteNodesPerSlot.TryGetValue(slot, out var list))
        {
            list = new List<Node3D>();
            _spriteNodesPerSlot[slot] = list;
        }
        list.Add(node);
        AddChild(node);
    }

    /// <summary>
    /// 获取指定槽位最后一个Sprite实例
    /// </summary>
    public Node3D GetLastInGroupB(int slot)
    {
        if (_spriteNodesPerSlot.TryGetValue(slot, out var list) && list.Count > 0)
            return list[list.Count - 1];
        return null;
    }

    /// <summary>
    /// 清除指定槽位的所有Sprite
    /// </summary>
    public void RemoveGroupB(int slot)
    {
        if (_spriteNodesPerSlot.Remove(slot, out var list))
            foreach (var n in list) n.QueueFree();
    }

    /// <summary>
    /// 清除所有槽位的Sprite
    /// </summary>
    public void ClearGroupsB()
    {
        foreach (var kv in _spriteNodesPerSlot)
            foreach (var n in kv.Value) n.QueueFree();
        _spriteNodesPerSlot.Clear();
    }

    public override void _Process(double delta)
    {
        // Example: base (125,89,342) plus pan (10,0,0) and zero drift gives a camera at
        // (135,89,342) looking at (-40,15,0). Pan shifts both camera and target, so the view
        // direction is kept, while Drift moves only the camera.
        Vector3 actual = BasePosition + PanOffset + Drift;
        Camera.Position = actual;
        Vector3 lookTarget = LookTarget + PanOffset;
        // LookAt cannot orient toward a point equal to the camera's own position, so that case is
        // skipped.
        if (!actual.IsEqualApprox(lookTarget))
            Camera.LookAt(lookTarget, Vector3.Up);
        Camera.Fov = FieldOfView;

        // The override color is always applied with full alpha, whatever alpha the caller set.
        if (UseBackgroundOverride)
            SceneEnvironment.BackgroundColor = new Color(BackgroundOverrideColor.R, BackgroundOverrideColor.G, BackgroundOverrideColor.B, 1f);
        else
            SceneEnvironment.BackgroundColor = DefaultBackground;
    }

    public void ResetArena()
    {
        // The squads' effect nodes are cleared first, then every camera and background property
        // goes back to its initial value.
        LeftSquad.ClearEffectNode();
        RightSquad.ClearEffectNode();
        BasePosition = InitialBasePosition;
        LookTarget = InitialLookTarget;
        PanOffset = Vector3.Zero;
        Drift = Vector3.Zero;
        FieldOfView = 30f;
        UseBackgroundOverride = false;
        // The background is written immediately rather than waiting for the next _Process call.
        SceneEnvironment.BackgroundColor = DefaultBackground;
        FadeRect.Color = new Color(0, 0, 0, 0);
        ClearGroupsA();
        ClearGroupsB();
    }
}
