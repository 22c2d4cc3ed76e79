/*
 * Draws a bordered health bar from plain coloured rectangles and slides the fill toward a new
 * percentage over several frames. Initialize builds the child rectangles and must run before the
 * bar shows anything. SetHp either starts the per-frame slide in _Process or applies the value at
 * once. With animate set, both paths raise AnimationFinished when the bar settles.
 */
using Godot;

namespace TorvaNo.UI;

public partial class HpBar : Control
{
    private float _currentPercent = 1f;
    private float _targetPercent = 1f;
    private ColorRect _bg = null!;
    private ColorRect _fill = null!;
    private ColorRect _highlight = null!;
    private float _maxWidth;
    private float _barHeight;
    private bool _animating;

    [Signal]
    public delegate void AnimationFinishedEventHandler();

    public void Initialize(float width, float height)
    {
        _maxWidth = width;
        _barHeight = height;
        // Adds a one-pixel border on each side, which is why every inner rectangle sits at (1, 1).
        var totalSize = new Vector2(width + 2, height + 2);
        CustomMinimumSize = totalSize;
        Size = totalSize;

        var border = new ColorRect { Color = UITheme.HpBorder, Position = Vector2.Zero, Size = totalSize };
        AddChild(border);

        _bg = new ColorRect { Color = UITheme.HpBg, Position = new Vector2(1, 1), Size = new Vector2(width, height) };
        AddChild(_bg);

        _fill = new ColorRect { Color = UITheme.HpGreen, Position = new Vector2(1, 1), Size = new Vector2(width, height) };
        AddChild(_fill);

        // The highlight covers the top half minus one pixel and is never thinner than 1. For
        // example, a height of 6 gives a highlight of 2.
        _highlight = new ColorRect { Color = UITheme.HpHighlight, Position = new Vector2(1, 1), Size = new Vector2(width, Mathf.Max(1f, height / 2 - 1)) };
        AddChild(_highlight);

        // Adds three faint dividers at the quarter marks. With a width of 100 they land at x = 26,
        // 51 and 76.
        for (int i = 1; i <= 3; i++)
        {
            float tickX = 1 + width * (i / 4f);
            var div = new ColorRect { Color = new Color(0, 0, 0, 0.18f), Position = new Vector2(tickX, 1), Size = new Vector2(1, height) };
            AddChild(div);
        }
    }

    public void SetHp(float percent, bool animate = true)
    {
        percent = Mathf.Clamp(percent, 0f, 1f);
        _targetPercent = percent;
        // Slides only inside the tree, because _Process does not run outside it. Changes of 0.001
        // or less snap at once. A call made during a slide just retargets it.
        if (animate && IsInsideTree() && Mathf.Abs(_currentPercent - percent) > 0.001f)
        {
            _animating = true;
            return;
        }

        _currentPercent = percent;
        ApplyVisual();
        if (animate)
        {
            // Deferred so the signal fires after SetHp returns, as it does on the animated path.
            CallDeferred(MethodName.EmitAnimFinished);
        }
    }

    public override void _Process(double delta)
    {
        if (!_animating)
        {
            return;
        }

        float speed = 1.5f;
        // At 1.5 per second, a full bar empties in about 0.67 s, and a drop from 1 to 0.4 takes
        // 0.4 s.
        _currentPercent = Mathf.MoveToward(_currentPercent, _targetPercent, (float)delta * speed);
        ApplyVisual();
        if (Mathf.Abs(_currentPercent - _targetPercent) < 0.001f)
        {
            // Snaps exactly to the target so no tiny remainder stays in the width.
            _currentPercent = _targetPercent;
            _animating = false;
            ApplyVisual();
            EmitSignal(SignalName.AnimationFinished);
        }
    }

    private void ApplyVisual()
    {
        // Skips updates made before Initialize has created the rectangles.
        if (_fill == null)
        {
            return;
        }

        float w = _maxWidth * _currentPercent;
        _fill.Size = new Vector2(w, _barHeight);
        // The colour follows the animated value, so it changes during the slide rather than
        // jumping to the final colour.
        _fill.Color = UITheme.GetHpColor(_currentPercent);
        if (_highlight != null)
        {
            _highlight.Size = new Vector2(w, _highlight.Size.Y);
        }
    }

    private void EmitAnimFinished() => EmitSignal(SignalName.AnimationFinished);
}
