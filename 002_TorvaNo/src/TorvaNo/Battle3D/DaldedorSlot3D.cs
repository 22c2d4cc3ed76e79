/*
 * Shows one creature sprite for a 3D battle scene: an unlit sprite that does not billboard, raised
 * above the node's origin, with a translucent flat quad as a shadow at its feet. LoadSprite
 * fetches a front or back texture from BattleSpriteCache. If it runs before _Ready has built the
 * sprite, the texture is held and applied once the sprite exists. Each frame, _Process rebuilds
 * position, rotation, scale and tint from the home position and offset properties, so animation
 * code should write those offsets rather than the transform. ResetToHome clears them all.
 */
using Godot;

namespace TorvaNo.Battle3D;

public partial class DaldedorSlot3D : Node3D
{
    public Sprite3D Sprite { get; private set; }
    public Node3D Shadow { get; private set; }

    public Vector3 HomePosition { get; set; }
    public bool IsBackSprite { get; set; }
    public Vector3 MoveOffset { get; set; }
    public Vector3 ShakeOffset { get; set; }
    public Vector3 RotationOffset { get; set; }
    public Vector3 ScaleMultiplier { get; set; } = Vector3.One;
    public Color ShaderTint { get; set; } = Colors.White;
    public float ShaderTintBlend { get; set; } = 0f;
    public int DexNumber { get; private set; }
    public float FacingAngle { get; set; }

    private const float SpritePixelSize = 0.35f;
    private const float SpriteYOffset = 40f;

    /// <summary>
    /// Holds a texture loaded before _Ready created Sprite; _Ready assigns it and clears this
    /// field.
    /// </summary>
    private Texture2D _pendingTexture;

    public override void _Ready()
    {
        Sprite = new Sprite3D();
        Sprite.Billboard = BaseMaterial3D.BillboardModeEnum.Disabled;
        Sprite.Shaded = false;
        Sprite.PixelSize = SpritePixelSize;
        Sprite.Position = new Vector3(0, SpriteYOffset, 0);
        AddChild(Sprite);

        if (_pendingTexture != null)
        {
            Sprite.Texture = _pendingTexture;
            _pendingTexture = null;
        }

        Shadow = new Node3D();
        var shadowMesh = new MeshInstance3D();
        var quad = new QuadMesh();
        quad.Size = new Vector2(80, 40);
        shadowMesh.Mesh = quad;
        var shadowMat = new StandardMaterial3D();
        shadowMat.AlbedoColor = new Color(0, 0, 0, 0.3f);
        shadowMat.Transparency = BaseMaterial3D.TransparencyEnum.Alpha;
        shadowMat.ShadingMode = BaseMaterial3D.ShadingModeEnum.Unshaded;
        shadowMat.CullMode = BaseMaterial3D.CullModeEnum.Disabled;
        shadowMesh.MaterialOverride = shadowMat;
        // Turning the quad -90 degrees about X lays it flat on the ground plane, and it sits 1
        // unit above the node origin.
        shadowMesh.RotationDegrees = new Vector3(-90, 0, 0);
        shadowMesh.Position = new Vector3(0, 1, 0);
        Shadow.AddChild(shadowMesh);
        AddChild(Shadow);
    }

    public void LoadSprite(int dexNo, bool isBack, bool shiny = false)
    {
        DexNumber = dexNo;
        IsBackSprite = isBack;
        var cache = Systems.BattleSpriteCache.Instance;
        var tex = isBack ? cache.GetBackSprite(dexNo) : cache.GetFrontSprite(dexNo);
        // A null texture leaves any current texture unchanged and only logs an error.
        if (tex != null)
        {
            if (Sprite != null)
                Sprite.Texture = tex;
            else
                _pendingTexture = tex;
        }
        else
        {
            GD.PrintErr($"[Battle3D] Could not load sprite for dex #{dexNo} ({(isBack ? "back" : "front")})");
        }
    }

    public override void _Process(double delta)
    {
        // Position is rebuilt from these parts every frame, so a direct write to Position is lost
        // on the next frame; for example, home (0,0,0), move (10,0,0) and shake (0,2,0) give
        // (10,2,0).
        Position = HomePosition + MoveOffset + ShakeOffset;
        RotationDegrees = RotationOffset;
        Scale = ScaleMultiplier;
        if (Sprite != null)
        {
            // A blend at or below 0.001 snaps to plain white; otherwise, blend 0.5 with a red tint
            // gives (1, 0.5, 0.5).
            Sprite.Modulate = ShaderTintBlend > 0.001f
                ? Colors.White.Lerp(ShaderTint, ShaderTintBlend)
                : Colors.White;
        }
    }

    public void ResetToHome()
    {
        MoveOffset = Vector3.Zero;
        ShakeOffset = Vector3.Zero;
        RotationOffset = Vector3.Zero;
        ScaleMultiplier = Vector3.One;
        ShaderTint = Colors.White;
        ShaderTintBlend = 0f;
        // Visibility of the node and its shadow is restored along with the offsets.
        Visible = true;
        if (Shadow != null) Shadow.Visible = true;
    }

    /// <summary>
    /// Returns the 3D position at the center of this Daldedor's visible sprite,
    /// accounting for the sprite's Y offset.
    /// </summary>
    public Vector3 GetCenterPosition() => GlobalPosition + new Vector3(0, SpriteYOffset, 0);

    /// <summary>
    /// Rotates the offset about the Y axis by FacingAngle in radians, keeping Y; an angle of π/2
    /// turns (1,0,0) into (0,0,1).
    /// </summary>
    public Vector3 RotateOffset(Vector3 localOffset)
    {
        float cos = Mathf.Cos(FacingAngle);
        float sin = Mathf.Sin(FacingAngle);
        return new Vector3(
            localOffset.X * cos - localOffset.Z * sin,
            localOffset.Y,
            localOffset.X * sin + localOffset.Z * cos
        );
    }
}
