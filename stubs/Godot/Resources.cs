// Stand-in for the Godot engine: resources. Materials, meshes, curves and gradients are property bags; textures keep their image.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Godot
{
    public class Resource : RefCounted
    {
        /// <summary>A copy of the resource; sub-resources are shared unless <paramref name="subresources"/>.</summary>
        public virtual Resource Duplicate(bool subresources = false)
        {
            var copy = (Resource)MemberwiseClone();
            copy.ResetIdentity();
            return copy;
        }

        private void ResetIdentity() { Freed = false; }
    }

    public abstract class Texture : Resource { }

    public abstract class Texture2D : Texture
    {
        public abstract int GetWidth();
        public abstract int GetHeight();
        /// <summary>A copy of the pixels the texture holds.</summary>
        public virtual Image GetImage() => null;
    }

    public class ImageTexture : Texture2D
    {
        private Image _image;
        public static ImageTexture CreateFromImage(Image image)
        {
            var t = new ImageTexture();
            t.SetImage(image);
            return t;
        }
        private void SetImage(Image image) { _image = (Image)image?.Duplicate(); }
        public void Update(Image image) { SetImage(image); }
        public override int GetWidth() => _image?.GetWidth() ?? 0;
        public override int GetHeight() => _image?.GetHeight() ?? 0;
        public override Image GetImage() => (Image)_image?.Duplicate();
    }

    public class CurveTexture : Texture2D
    {
        public Curve Curve { get; set; }
        public override int GetWidth() => 256;
        public override int GetHeight() => 1;
    }

    public class GradientTexture1D : Texture2D
    {
        public Gradient Gradient { get; set; }
        public override int GetWidth() => 256;
        public override int GetHeight() => 1;
    }

    public class Material : Resource { }

    public class BaseMaterial3D : Material
    {
        public enum ShadingModeEnum { Unshaded = 0, PerPixel = 1 }
        public enum TransparencyEnum { Alpha = 1 }
        public enum CullModeEnum { Disabled = 2 }
        public enum BillboardModeEnum { Disabled = 0, Enabled = 1, FixedY = 2, Particles = 3 }
        public enum BlendModeEnum { Mix = 0, Add = 1 }
        public Color AlbedoColor { get; set; } = Colors.White;
        public Texture2D AlbedoTexture { get; set; }
        public ShadingModeEnum ShadingMode { get; set; } = ShadingModeEnum.PerPixel;
        public TransparencyEnum Transparency { get; set; }
        public CullModeEnum CullMode { get; set; }
        public BillboardModeEnum BillboardMode { get; set; }
        public BlendModeEnum BlendMode { get; set; }
        public bool BillboardKeepScale { get; set; }
        public bool NoDepthTest { get; set; }
        public bool VertexColorUseAsAlbedo { get; set; }
        public float Roughness { get; set; } = 1f;
        public int ParticlesAnimHFrames { get; set; } = 1;
        public int ParticlesAnimVFrames { get; set; } = 1;
        public bool ParticlesAnimLoop { get; set; }
    }

    public class StandardMaterial3D : BaseMaterial3D { }

    public class Shader : Resource
    {
        public string Code { get; set; } = "";
    }

    public class ShaderMaterial : Material
    {
        private readonly Dictionary<string, Variant> _params = new();
        public Shader Shader { get; set; }
        public void SetShaderParameter(StringName param, Variant value) { _params[param] = value; }
        internal Variant GetShaderParameter(StringName param) => _params.TryGetValue(param, out var v) ? v : default;
        public override Resource Duplicate(bool subresources = false)
        {
            var copy = new ShaderMaterial { Shader = subresources ? (Shader)Shader?.Duplicate() : Shader };
            foreach (var kv in _params) copy._params[kv.Key] = kv.Value;
            return copy;
        }
    }

    public class ParticleProcessMaterial : Material
    {
        public enum EmissionShapeEnum { Point = 0, Sphere = 1, Ring = 6 }
        public EmissionShapeEnum EmissionShape { get; set; }
        public float EmissionSphereRadius { get; set; } = 1f;
        public Vector3 EmissionRingAxis { get; set; } = new(0, 0, 1);
        public float EmissionRingHeight { get; set; } = 1f;
        public float EmissionRingRadius { get; set; } = 1f;
        public float EmissionRingInnerRadius { get; set; }
        public Vector3 Direction { get; set; } = new(1, 0, 0);
        public float Spread { get; set; } = 45f;
        public Vector3 Gravity { get; set; } = new(0, -9.8f, 0);
        public float InitialVelocityMin { get; set; }
        public float InitialVelocityMax { get; set; }
        public float ScaleMin { get; set; } = 1f;
        public float ScaleMax { get; set; } = 1f;
        public Texture2D ScaleCurve { get; set; }
        public Texture2D ColorRamp { get; set; }
        public float AnimSpeedMin { get; set; }
        public float AnimSpeedMax { get; set; }
        public float AnimOffsetMin { get; set; }
        public float AnimOffsetMax { get; set; }
        public float DampingMin { get; set; }
        public float DampingMax { get; set; }
    }

    public class Mesh : Resource { }

    public class PrimitiveMesh : Mesh
    {
        public Material Material { get; set; }
    }

    public class PlaneMesh : PrimitiveMesh
    {
        public Vector2 Size { get; set; } = new(2, 2);
    }

    public class QuadMesh : PlaneMesh
    {
        public QuadMesh() { Size = new Vector2(1, 1); }
    }

    public class SphereMesh : PrimitiveMesh
    {
        public float Radius { get; set; } = 0.5f;
        public float Height { get; set; } = 1f;
        public int RadialSegments { get; set; } = 64;
        public int Rings { get; set; } = 32;
    }

    public class Curve : Resource
    {
        public enum TangentMode { Free = 0 }
        private readonly List<Vector2> _points = new();
        /// <summary>
        /// Tangents and tangent modes are ignored; a point whose X equals that of an existing point
        /// goes after it.
        /// </summary>
        public int AddPoint(Vector2 position, float leftTangent = 0, float rightTangent = 0, TangentMode leftMode = TangentMode.Free, TangentMode rightMode = TangentMode.Free)
        {
            int i = 0;
            while (i < _points.Count && _points[i].X <= position.X) i++;
            _points.Insert(i, position);
            return i;
        }
    }

    public class Gradient : Resource
    {
        private readonly List<(float offset, Color color)> _points = new() { (0f, Colors.Black), (1f, Colors.White) };
        public void AddPoint(float offset, Color color) { _points.Add((offset, color)); }
        public int GetPointCount() => _points.Count;
        /// <summary>
        /// An index out of range throws ArgumentOutOfRangeException from the list, while Godot
        /// reports an error.
        /// </summary>
        public void SetColor(int point, Color color) { _points[point] = (_points[point].offset, color); }
    }
}
