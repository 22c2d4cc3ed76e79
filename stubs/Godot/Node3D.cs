// Stand-in for the Godot engine: 3D nodes as property bags, with a real transform where the game reads it.
namespace Godot
{
    public class Node3D : Node
    {
        public Vector3 Position { get; set; }
        public Vector3 RotationDegrees { get; set; }
        private Vector3 Rotation
        {
            get => new(Mathf.DegToRad(RotationDegrees.X), Mathf.DegToRad(RotationDegrees.Y), Mathf.DegToRad(RotationDegrees.Z));
            set => RotationDegrees = new Vector3(Mathf.RadToDeg(value.X), Mathf.RadToDeg(value.Y), Mathf.RadToDeg(value.Z));
        }
        public Vector3 Scale { get; set; } = Vector3.One;
        public bool Visible { get; set; } = true;

        internal Basis LocalBasis => Basis.FromEuler(Rotation).Scaled(Scale);

        internal (Basis basis, Vector3 origin) GlobalTransform
        {
            get
            {
                var parent = Parent is Node3D p ? p.GlobalTransform : (Basis.Identity, Vector3.Zero);
                return (parent.Item1 * LocalBasis, parent.Item1 * Position + parent.Item2);
            }
        }

        /// <summary>
        /// Read-only here, while Godot's GlobalPosition can also be set.
        /// </summary>
        public Vector3 GlobalPosition => GlobalTransform.origin;

        /// <summary>Turns the node so that its -Z axis points at <paramref name="target"/> (global), Y towards <paramref name="up"/>.</summary>
        public void LookAt(Vector3 target, Vector3? up = null)
        {
            var u = up ?? Vector3.Up;
            var origin = GlobalPosition;
            var z = (origin - target).Normalized();
            var x = u.Cross(z).Normalized();
            var y = z.Cross(x);
            var global = new Basis(x, y, z);
            var parentBasis = Parent is Node3D p ? p.GlobalTransform.basis : Basis.Identity;
            var local = Inverse(parentBasis) * global;
            Rotation = Normalize(local).GetEuler();
        }

        private static Basis Normalize(Basis b) => new(b.X.Normalized(), b.Y.Normalized(), b.Z.Normalized());

        internal static Basis Inverse(Basis m)
        {
            float a = m[0, 0], b = m[0, 1], c = m[0, 2], d = m[1, 0], e = m[1, 1], f = m[1, 2], g = m[2, 0], h = m[2, 1], i = m[2, 2];
            float co0 = e * i - f * h, co1 = f * g - d * i, co2 = d * h - e * g;
            float det = a * co0 + b * co1 + c * co2;
            // A singular basis gives the identity instead of an error.
            if (det == 0) return Basis.Identity;
            float s = 1f / det;
            // Rows of the inverse, stored back as columns.
            var r0 = new Vector3(co0, c * h - b * i, b * f - c * e) * s;
            var r1 = new Vector3(co1, a * i - c * g, c * d - a * f) * s;
            var r2 = new Vector3(co2, b * g - a * h, a * e - b * d) * s;
            return new Basis(new Vector3(r0.X, r1.X, r2.X), new Vector3(r0.Y, r1.Y, r2.Y), new Vector3(r0.Z, r1.Z, r2.Z));
        }
    }

    public class VisualInstance3D : Node3D { }

    public class GeometryInstance3D : VisualInstance3D
    {
        public enum ShadowCastingSetting { Off = 0, On = 1 }
        public ShadowCastingSetting CastShadow { get; set; } = ShadowCastingSetting.On;
        public Material MaterialOverride { get; set; }
    }

    public class MeshInstance3D : GeometryInstance3D
    {
        public Mesh Mesh { get; set; }
    }

    public class GpuParticles3D : GeometryInstance3D
    {
        public bool Emitting { get; set; } = true;
        public int Amount { get; set; } = 8;
        public double Lifetime { get; set; } = 1.0;
        public bool OneShot { get; set; }
        public int FixedFps { get; set; } = 30;
        public bool LocalCoords { get; set; }
        public Aabb VisibilityAabb { get; set; } = new(new Vector3(-4, -4, -4), new Vector3(8, 8, 8));
        public Material ProcessMaterial { get; set; }
        public Mesh DrawPass1 { get; set; }
    }

    public class SpriteBase3D : GeometryInstance3D
    {
        public BaseMaterial3D.BillboardModeEnum Billboard { get; set; }
        public Color Modulate { get; set; } = Colors.White;
        public bool Shaded { get; set; }
        public float PixelSize { get; set; } = 0.01f;
    }

    public class Sprite3D : SpriteBase3D
    {
        public Texture2D Texture { get; set; }
    }

    public class Camera3D : Node3D
    {
        public float Fov { get; set; } = 75f;
        public float Near { get; set; } = 0.05f;
        public float Far { get; set; } = 4000f;
        public bool Current { get; set; }
    }

    public class Light3D : VisualInstance3D
    {
        public bool ShadowEnabled { get; set; }
        public float LightEnergy { get; set; } = 1f;
    }

    public class DirectionalLight3D : Light3D { }

    public class WorldEnvironment : Node
    {
        public Environment Environment { get; set; }
    }

    public class Environment : Resource
    {
        public enum BGMode { Color = 1 }
        public enum AmbientSource { Color = 2 }
        public BGMode BackgroundMode { get; set; }
        public Color BackgroundColor { get; set; } = Colors.Black;
        public AmbientSource AmbientLightSource { get; set; }
        public Color AmbientLightColor { get; set; } = Colors.Black;
        public float AmbientLightEnergy { get; set; } = 1f;
    }
}
