/*
 * Draws a small pointer triangle whose opacity pulses. Each time it is moved, it pops to a larger
 * size and shrinks back.
 */
using Godot;

namespace TorvaNo.UI;

public partial class MenuCursor : Control
{
    private float _pulseTimer;
    private const float PulseSpeed = 4.5f;
    private const float PulseMin = 0.45f;
    private const float PulseMax = 1.0f;
    private const float BounceScale = 1.4f;
    private const float BounceDuration = 0.1f;

    public override void _Ready()
    {
        CustomMinimumSize = new Vector2(10, 12);
        // The pivot sits at the centre of the 10x12 area, so the bounce grows around the middle
        // rather than the top-left corner.
        PivotOffset = new Vector2(5, 6);
        QueueRedraw();
    }

    public override void _Process(double delta)
    {
        _pulseTimer += (float)delta * PulseSpeed;
        // Alpha swings between 0.45 and 1.0. With the timer at 0 it is 0.725, halfway up the
        // pulse.
        float brightness = PulseMin + (PulseMax - PulseMin) * (0.5f + 0.5f * Mathf.Sin(_pulseTimer));
        Modulate = new Color(1f, 1f, 1f, brightness);
    }

    public override void _Draw()
    {
        // Layers are painted back to front: a faint glow, an offset drop shadow, the body, then a
        // small highlight.
        DrawPolygon(new[] { new Vector2(-1, -1), new Vector2(9, 6), new Vector2(-1, 13) }, new[] { new Color(UITheme.CursorColor.R, UITheme.CursorColor.G, UITheme.CursorColor.B, 0.15f) });
        DrawPolygon(new[] { new Vector2(1, 2), new Vector2(8, 7), new Vector2(1, 12) }, new[] { new Color(0f, 0f, 0f, 0.5f) });
        DrawPolygon(new[] { new Vector2(0, 0), new Vector2(7, 5), new Vector2(0, 10) }, new[] { UITheme.CursorColor });
        DrawPolygon(new[] { new Vector2(1, 1), new Vector2(5, 4), new Vector2(1, 5) }, new[] { new Color(1f, 1f, 1f, 0.3f) });
    }

    public void MoveTo(Vector2 pos)
    {
        Position = pos;
        // Resetting the timer restarts the pulse at its midpoint after every move.
        _pulseTimer = 0f;
        QueueRedraw();
        Scale = new Vector2(BounceScale, BounceScale);
        // Eases the scale from 1.4 back to 1 over 0.1 s.
        CreateTween().TweenProperty(this, "scale", Vector2.One, BounceDuration).SetTrans(Tween.TransitionType.Quad).SetEase(Tween.EaseType.Out);
    }
}
