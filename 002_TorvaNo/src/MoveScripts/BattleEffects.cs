/*
 * Provides easing curves for battle animations and a 3D battle slot node that shows a creature
 * sprite above a flat shadow. Animation code writes offset properties such as Bounce, Sway, Tilt,
 * Scale and Tint on a slot, and each frame _Process combines them with BasePosition into the
 * node's transform and sprite colour. SetFrame picks a front or back texture from
 * BattleSpriteCache. If it runs before _Ready has created the sprite, the texture is held and
 * applied when _Ready runs. ResetPose puts the animation offsets back to neutral.
 */
using TorvaNo.Systems;
using Godot;
using System.Linq;

namespace MoveScripts;

public static class Easing
{
    public static float Ease(float t, Facing2 type)
    {
        // For t=0.5, ease_out gives 0.75, ease_in gives 0.25 and ease_in_out gives 0.5. Any value
        // not matched here falls back to linear.
        return type switch
        {
            Facing2.linear => t,
            Facing2.ease_out => 1.0f - (1.0f - t) * (1.0f - t),
            Facing2.ease_in => t * t,
            Facing2.ease_in_out => (1.0f - Mathf.Cos(t * Mathf.Pi)) * 0.5f,
            _ => t
        };
    }

    public static float Interpolate(float from, float to, float t, Facing2 ease) => Mathf.Lerp(from, to, Ease(t, ease));
    public static Vector3 Interpolate(Vector3 from, Vector3 to, float t, Facing2 ease) => from.Lerp(to, Ease(t, ease));

    /// <summary>
    /// Halves the distance from 1, so t=0 gives 0.5, t=1 stays 1 and t=2 gives 1.5.
    /// </summary>
    public static float Stretch(float t) => (t - 1.0f) * 0.5f + 1.0f;
    public static Vector3 Stretch(Vector3 t) => new Vector3(Stretch(t.X), Stretch(t.Y), Stretch(t.Z));
}

/// <summary>
/// Un emplacement de Pokémon 3D — gère le sprite Sprite3D, son ombre, et sa position.
/// </summary>
public partial class Squad : Node3D
{
    public Sprite3D Sprite { get; private set; }
    public Node3D Pivot { get; private set; }
    
    public Vector3 BasePosition { get; set; }
    public bool IsBack { get; set; }
    public Vector3 Bounce { get; set; } = Vector3.Zero;
    public Vector3 Sway { get; set; } = Vector3.Zero;
    public Vector3 Tilt { get; set; } = Vector3.Zero;
    /// <summary>
    /// Hides Node3D.Scale, so animations set a value that _Process copies into base.Scale on every
    /// frame.
    /// </summary>
    public new Vector3 Scale { get; set; } = Vector3.One;
    public Color Tint { get; set; } = Colors.White;
    public float TintAmount { get; set; } = 0.0f;
    public int FrameIndex { get; private set; }
    public float Yaw { get; set; } = 0.0f;
    private const float SpriteSize = 0.35f;
    private const float ShadowOffset = 40f;

    /// <summary>
    /// Holds a texture that SetFrame received while Sprite was still null; _Ready applies it and
    /// then clears it.
    /// </summary>
    private Texture2D ?_pendingTexture; 

    public override void _Ready()
    {
        Sprite = new Sprite3D();
        Sprite.Billboard = BaseMaterial3D.BillboardModeEnum.Disabled;
        Sprite.Shaded = false;
        Sprite.PixelSize = SpriteSize;
        // Raises the sprite ShadowOffset units above the node origin, the same height that
        // GetHeadPosition adds.
        Sprite.Position = new Vector3(0f, ShadowOffset, 0f);
        AddChild(Sprite);

        if (_pendingTexture != null)
        {
            Sprite.Texture = _pendingTexture;
            _pendingTexture = null;
        }
        
        
        this.Pivot = new Node3D();

        // The -90 degree X rotation lays the quad flat on the ground plane, 2*ShadowOffset wide
        // and ShadowOffset deep. It sits 1 unit up.
        MeshInstance3D shadow_mat3d = new MeshInstance3D
        {
            Mesh = new QuadMesh { Size = new Vector2(ShadowOffset * 2, ShadowOffset) },
            MaterialOverride = new StandardMaterial3D
            {
                AlbedoColor = new Color(0, 0, 0, 0.3f),
                Transparency = BaseMaterial3D.TransparencyEnum.Alpha,
                ShadingMode = BaseMaterial3D.ShadingModeEnum.Unshaded,
                CullMode = BaseMaterial3D.CullModeEnum.Disabled
            },
            RotationDegrees = new Vector3(-90, 0, 0),
            Position = new Vector3(0f, 1f, 0f)
        };
        
        this.Pivot.AddChild(shadow_mat3d);
        AddChild(this.Pivot);
    }

    public void SetFrame(int daldedorId, bool isRight, bool shiny = false)
    {
        // TOUJOURS mettre à jour FrameIndex, même si la texture échoue à se charger
        FrameIndex = daldedorId;
        IsBack = isRight;

        BattleSpriteCache cache = BattleSpriteCache.Instance;
        // isRight selects the back sprite; otherwise the front sprite is used.
        ImageTexture ?texture = isRight ? cache.GetBackSprite(daldedorId) : cache.GetFrontSprite(daldedorId);
        
        if (texture != null)
        {
            if(Sprite != null) Sprite.Texture = texture;
            else _pendingTexture = texture;
        }
        else
        {
            // Log un avertissement mais ne pas empêcher l'animation de se faire
            GD.PrintErr($"Texture introuvable pour Pokémon #{daldedorId}, direction: {(isRight ? "back" : "front")}");
        }
    }
    
    public override void _Process(double delta)
    {
        // Position is overwritten on every frame, so direct writes to it are lost; move
        // BasePosition instead.
        Position = BasePosition + Bounce + Sway;
        RotationDegrees = Tilt;
        base.Scale = Scale;
        if (Sprite != null)
            Sprite.Modulate = TintAmount > 0.001f ? Colors.White.Lerp(Tint, TintAmount) : Colors.White;
    }

    public void ResetPose()
    {
        Bounce = Vector3.Zero;
        Sway = Vector3.Zero;
        Tilt = Vector3.Zero;
        Scale = Vector3.One;
        Tint = Colors.White;
        TintAmount = 0.0f;
        // BasePosition, Yaw and FrameIndex are left as they are.
        Visible = true;
        if (Pivot != null)
            Pivot.Visible = true;
    }

    public Vector3 GetHeadPosition()
    {
        return GlobalPosition + new Vector3(0, ShadowOffset, 0);
    }

    /// <summary>
    /// Rotates the offset around the Y axis by Yaw radians and keeps Y unchanged. With Yaw=π/2,
    /// (1,0,0) becomes (0,0,1).
    /// </summary>
    public Vector3 RotateOffset(Vector3 localOffset)
    {
        float c = Mathf.Cos(Yaw);
        float s = Mathf.Sin(Yaw);
        return new Vector3(localOffset.X * c - localOffset.Z * s, localOffset.Y, localOffset.X * s + localOffset.Z * c);
    }
}
