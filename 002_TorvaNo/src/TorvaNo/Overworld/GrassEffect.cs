/*
 * Plays a half-second grass rustle over one 16x16 tile. Each frame advances a timer and requests a
 * redraw, and the draw pass turns elapsed time into a progress value t from 0 to 1. During the
 * first fifth a faint green tint fades out; once t passes 0.1, three triangular blades rise,
 * spread apart and fade. When the timer reaches the duration, the node frees itself.
 */
using Godot;

namespace TorvaNo.Overworld;

/// <summary>
/// Grass swaying effect.
/// Draws 3 leaf blades that sway outward then fade over a 16x16 tile.
/// </summary>
public partial class GrassEffect : Node2D
{
    private const float Duration = 0.5f;
    private const int TileSize = 16;
    private double _timer;
    private bool _finished;

    public override void _Ready()
    {
        ZIndex = 4;
    }

    public override void _Process(double delta)
    {
        _timer += delta;
        if (_timer >= Duration)
        {
            if (!_finished)
            {
                // The flag stops QueueFree from being called again on frames that run before the
                // node is actually removed.
                _finished = true;
                QueueFree();
            }
            return;
        }
        QueueRedraw();
    }

    public override void _Draw()
    {
        // Elapsed time becomes progress, so at 0.25 s t is 0.5.
        float t = (float)(_timer / Duration);

        // Faint green tint on tile
        if (t < 0.2f)
        {
            // The tint alpha falls linearly from 0.15 at t = 0 to 0 at t = 0.2; at t = 0.1 it is
            // 0.075.
            float tintAlpha = (1.0f - t / 0.2f) * 0.15f;
            DrawRect(new Rect2(0, 0, TileSize, TileSize), new Color(0.2f, 0.5f, 0.15f, tintAlpha));
        }

        // 3 grass leaf blades swaying outward
        if (t > 0.1f)
        {
            float swayT = (t - 0.1f) / 0.9f; // 0→1
            // Fading is quadratic, so it is slow at first: at swayT 0.5 alpha is still 0.75.
            float alpha = 1.0f - swayT * swayT;
            float lean = swayT * 8f;
            float height = swayT * 10f;

            // Left blade — sways left
            DrawLeaf(new Vector2(3 - height, 10 - lean), 5f * (1f - swayT * 0.4f), new Color(0.25f, 0.7f, 0.2f, alpha * 0.9f), -0.4f);
            // Right blade — sways right
            DrawLeaf(new Vector2(13 + height, 10 - lean), 5f * (1f - swayT * 0.4f), new Color(0.35f, 0.8f, 0.25f, alpha * 0.85f), 0.4f);
            // Center blade — upright
            DrawLeaf(new Vector2(8, 8 - lean * 1.3f), 4f * (1f - swayT * 0.5f), new Color(0.30f, 0.75f, 0.2f, alpha * 0.7f), 0f);
        }
    }

    private void DrawLeaf(Vector2 basePos, float height, Color color, float lean)
    {
        // The tip sits height pixels above a 5-pixel-wide base and shifts sideways by lean times
        // height, so lean -0.4 with height 5 moves it 2 pixels left.
        Vector2 tip = basePos + new Vector2(lean * height, -height);
        Vector2 left = basePos + new Vector2(-2.5f, 0);
        Vector2 right = basePos + new Vector2(2.5f, 0);
        DrawPolygon([tip, left, right], [color, color, color]);
    }
}
