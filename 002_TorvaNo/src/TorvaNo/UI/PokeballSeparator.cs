/*
 * Draws a horizontal divider line with a small two-coloured circular emblem at its centre, and
 * lets mouse input pass through.
 */
using Godot;

namespace TorvaNo.UI;

public partial class PokeballSeparator : Control
{
    public PokeballSeparator()
    {
        MouseFilter = MouseFilterEnum.Ignore;
    }

    public PokeballSeparator(float width) : this()
    {
        // The height is fixed at 10, so the emblem's centre line sits at y = 5.
        Size = new Vector2(width, 10);
        CustomMinimumSize = new Vector2(width, 10);
    }

    public override void _Draw()
    {
        float w = Size.X;
        float mid = w / 2;
        float cAy = Size.Y / 2;
        float capW = 4;

        // Each side line stops 3 px beyond the emblem's radius and is skipped when the control is
        // too narrow. With a width of 100, the lines run 0–43 and 57–100.
        if (mid - capW - 3 > 0)
        {
            DrawLine(new Vector2(0, cAy), new Vector2(mid - capW - 3, cAy), UITheme.PanelBorder, 1f);
        }
        if (mid + capW + 3 < w)
        {
            DrawLine(new Vector2(mid + capW + 3, cAy), new Vector2(w, cAy), UITheme.PanelBorder, 1f);
        }

        const int seg = 16;
        // Because y points down, angles from Pi to Tau trace the upper half, which is drawn red.
        // The lower half is drawn in the primary text colour.
        DrawArc(new Vector2(mid, cAy), capW, Mathf.Pi, Mathf.Tau, seg, UITheme.AccentRed, 1.5f);
        DrawArc(new Vector2(mid, cAy), capW, 0, Mathf.Pi, seg, UITheme.TextPrimary, 1.5f);
        DrawLine(new Vector2(mid - capW, cAy), new Vector2(mid + capW, cAy), UITheme.PanelBorderHl, 1f);
        DrawCircle(new Vector2(mid, cAy), 2, UITheme.PanelBorderHl);
        DrawCircle(new Vector2(mid, cAy), 1, UITheme.TextPrimary);
    }
}
