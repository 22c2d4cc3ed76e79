// Stand-in for the Godot engine: 2D canvas and UI nodes as plain state; _Draw runs, its Draw* calls draw nothing (no renderer).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Godot
{
    public enum HorizontalAlignment { Left = 0, Center = 1, Right = 2 }
    public enum VerticalAlignment { Top = 0, Center = 1 }

    public static class TextServer
    {
        public enum AutowrapMode { Off = 0, Word = 2, WordSmart = 3 }
    }

    public class CanvasItem : Node
    {
        public enum TextureFilterEnum { Nearest = 1, Linear = 2 }

        private bool _redrawQueued = true;

        public bool Visible { get; set; } = true;
        public Color Modulate { get; set; } = Colors.White;
        public int ZIndex { get; set; }
        public TextureFilterEnum TextureFilter { get; set; }
        public Material Material { get; set; }

        public virtual void _Draw() { }
        public void QueueRedraw() { _redrawQueued = true; }

        internal void RedrawIfQueued()
        {
            if (!_redrawQueued || !IsInsideTree()) return;
            _redrawQueued = false;
            _Draw();
        }

        /// <summary>No pointer device here: the mouse rests at the origin.</summary>
        public Vector2 GetLocalMousePosition() => Vector2.Zero;

        public void DrawLine(Vector2 from, Vector2 to, Color color, float width = -1f, bool antialiased = false) { }
        public void DrawRect(Rect2 rect, Color color, bool filled = true, float width = -1f, bool antialiased = false) { }
        public void DrawCircle(Vector2 position, float radius, Color color) { }
        public void DrawArc(Vector2 center, float radius, float startAngle, float endAngle, int pointCount, Color color, float width = -1f, bool antialiased = false) { }
        public void DrawPolygon(Vector2[] points, Color[] colors, Vector2[] uvs = null, Texture2D texture = null) { }
        public void DrawTexture(Texture2D texture, Vector2 position, Color? modulate = null) { }
    }

    public class Node2D : CanvasItem
    {
        public Vector2 Position { get; set; }
        public Vector2 Scale { get; set; } = Vector2.One;
        public float RotationDegrees { get; set; }

        /// <summary>Where a canvas parent chain puts its origin (positions added; scale and rotation left out).</summary>
        internal static Vector2 CanvasOrigin(Node parent)
        {
            var sum = Vector2.Zero;
            for (var n = parent; n != null && n is not CanvasLayer; n = n.Parent)
            {
                if (n is Node2D n2) sum += n2.Position;
                else if (n is Control c) sum += c.Position;
            }
            return sum;
        }
    }

    public class CanvasLayer : Node
    {
        public int Layer { get; set; } = 1;
    }

    public class Camera2D : Node2D
    {
        public Vector2 Offset { get; set; }
        public Vector2 Zoom { get; set; } = Vector2.One;
        public bool PositionSmoothingEnabled { get; set; }
        public float PositionSmoothingSpeed { get; set; } = 5f;
        internal bool Current;
        public void MakeCurrent()
        {
            if (GetTree() != null)
                foreach (var cam in SceneTree.TreeOrder(GetTree().Root).OfType<Camera2D>()) cam.Current = false;
            Current = true;
        }
        /// <summary>Smoothing has nothing to catch up on without a renderer.</summary>
        public void ForceUpdateScroll() { }
    }

    public class Sprite2D : Node2D
    {
        public Texture2D Texture { get; set; }
        public bool Centered { get; set; } = true;
        public Vector2 Offset { get; set; }
    }

    public class Control : CanvasItem
    {
        public enum LayoutPreset { FullRect = 15 }
        public enum LayoutPresetMode { Minsize = 0, KeepSize = 3 }
        public enum MouseFilterEnum { Stop = 0, Ignore = 2 }

        // Theme overrides by name; a renderer would draw with them.
        private readonly Dictionary<string, Color> _colors = new();
        private readonly Dictionary<string, StyleBox> _styles = new();
        private readonly Dictionary<string, int> _fontSizes = new();
        private readonly Dictionary<string, int> _constants = new();

        // The engine's layout: each edge sits at anchor × parent size + offset.
        public float AnchorLeft { get; set; }
        public float AnchorTop { get; set; }
        public float AnchorRight { get; set; }
        public float AnchorBottom { get; set; }
        public float OffsetLeft { get; set; }
        public float OffsetTop { get; set; }
        public float OffsetRight { get; set; }
        public float OffsetBottom { get; set; }

        public Vector2 CustomMinimumSize { get; set; }
        public bool ClipContents { get; set; }
        public MouseFilterEnum MouseFilter { get; set; } = MouseFilterEnum.Stop;
        public float Rotation { get; set; }
        public Vector2 Scale { get; set; } = Vector2.One;
        public Vector2 PivotOffset { get; set; }

        private Vector2 ParentSize => Parent is Control c ? c.Size : (GetViewport()?.Size ?? new Vector2(1152, 648));

        public Vector2 Position
        {
            get { var p = ParentSize; return new Vector2(AnchorLeft * p.X + OffsetLeft, AnchorTop * p.Y + OffsetTop); }
            set
            {
                var d = value - Position;
                OffsetLeft += d.X; OffsetRight += d.X;
                OffsetTop += d.Y; OffsetBottom += d.Y;
            }
        }

        public Vector2 Size
        {
            get
            {
                var p = ParentSize;
                float w = AnchorRight * p.X + OffsetRight - (AnchorLeft * p.X + OffsetLeft);
                float h = AnchorBottom * p.Y + OffsetBottom - (AnchorTop * p.Y + OffsetTop);
                return new Vector2(Math.Max(w, CustomMinimumSize.X), Math.Max(h, CustomMinimumSize.Y));
            }
            set
            {
                var p = ParentSize;
                var pos = Position;
                OffsetRight = pos.X + value.X - AnchorRight * p.X;
                OffsetBottom = pos.Y + value.Y - AnchorBottom * p.Y;
            }
        }

        public Vector2 GlobalPosition => Node2D.CanvasOrigin(Parent) + Position;

        public void SetAnchorsPreset(LayoutPreset preset, bool keepOffsets = false)
        {
            float far = preset == LayoutPreset.FullRect ? 1 : 0;
            AnchorLeft = 0; AnchorTop = 0; AnchorRight = far; AnchorBottom = far;
        }

        public void SetAnchorsAndOffsetsPreset(LayoutPreset preset, LayoutPresetMode resizeMode = LayoutPresetMode.Minsize, int margin = 0)
        {
            var size = resizeMode == LayoutPresetMode.KeepSize ? Size : CustomMinimumSize;
            SetAnchorsPreset(preset);
            // FullRect spans the parent less the margin; TopLeft keeps the size at the corner.
            bool full = preset == LayoutPreset.FullRect;
            OffsetLeft = OffsetTop = full ? margin : 0;
            OffsetRight = full ? -margin : size.X;
            OffsetBottom = full ? -margin : size.Y;
        }

        public void AddThemeColorOverride(StringName name, Color color) { _colors[name] = color; }
        public void AddThemeStyleboxOverride(StringName name, StyleBox stylebox) { _styles[name] = stylebox; }
        public void AddThemeFontSizeOverride(StringName name, int fontSize) { _fontSizes[name] = fontSize; }
        public void AddThemeConstantOverride(StringName name, int constant) { _constants[name] = constant; }
        /// <summary>The override of that name, else the default theme's flat box.</summary>
        public StyleBox GetThemeStylebox(StringName name, StringName themeType = null) =>
            _styles.TryGetValue(name, out var s) ? s : _styles[name] = new StyleBoxFlat();
    }

    public class Label : Control
    {
        public string Text { get; set; } = "";
        public HorizontalAlignment HorizontalAlignment { get; set; }
        public VerticalAlignment VerticalAlignment { get; set; }
        public TextServer.AutowrapMode AutowrapMode { get; set; }
        public int VisibleCharacters { get; set; } = -1;
        public bool ClipText { get; set; }
    }

    public class ColorRect : Control
    {
        public Color Color { get; set; } = Colors.White;
    }

    public class Panel : Control { }

    public class TextureRect : Control
    {
        public enum ExpandModeEnum { IgnoreSize = 1 }
        public enum StretchModeEnum { Scale = 0, KeepAspectCentered = 5 }
        public Texture2D Texture { get; set; }
        public ExpandModeEnum ExpandMode { get; set; }
        public StretchModeEnum StretchMode { get; set; }
    }

    public class StyleBox : Resource
    {
        public float ContentMarginLeft { get; set; } = -1;
        public float ContentMarginTop { get; set; } = -1;
        public float ContentMarginRight { get; set; } = -1;
        public float ContentMarginBottom { get; set; } = -1;
        public void SetContentMarginAll(float offset) { ContentMarginLeft = ContentMarginTop = ContentMarginRight = ContentMarginBottom = offset; }
    }

    public class StyleBoxFlat : StyleBox
    {
        public Color BgColor { get; set; } = new(0.6f, 0.6f, 0.6f);
        public Color BorderColor { get; set; } = new(0.8f, 0.8f, 0.8f);
        public Color ShadowColor { get; set; } = new(0, 0, 0, 0.6f);
        public Vector2 ShadowOffset { get; set; }
        public int ShadowSize { get; set; }
        public int BorderWidthLeft { get; set; }
        public int BorderWidthTop { get; set; }
        public int BorderWidthRight { get; set; }
        public int BorderWidthBottom { get; set; }
        public int CornerRadiusTopLeft { get; set; }
        public int CornerRadiusTopRight { get; set; }
        public int CornerRadiusBottomLeft { get; set; }
        public int CornerRadiusBottomRight { get; set; }
        public float ExpandMarginLeft { get; set; }
        public float ExpandMarginTop { get; set; }
        public float ExpandMarginRight { get; set; }
        public float ExpandMarginBottom { get; set; }
        public void SetBorderWidthAll(int width) { BorderWidthLeft = BorderWidthTop = BorderWidthRight = BorderWidthBottom = width; }
        public void SetCornerRadiusAll(int radius) { CornerRadiusTopLeft = CornerRadiusTopRight = CornerRadiusBottomLeft = CornerRadiusBottomRight = radius; }
    }
}
