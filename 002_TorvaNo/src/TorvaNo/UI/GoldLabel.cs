/*
 * A gold-coloured, left-aligned label whose tint brightens and dims over time in a sine shimmer.
 */
using Godot;

namespace TorvaNo.UI;

public partial class GoldLabel : Label
{
    public GoldLabel()
    {
        HorizontalAlignment = HorizontalAlignment.Left;
        VerticalAlignment = VerticalAlignment.Center;
        AddThemeColorOverride("font_color", UITheme.AccentGold);
        AddThemeFontSizeOverride("font_size", 10);
    }

    public GoldLabel(string text, int fontSize = 10) : this()
    {
        Text = text;
        // The parameterless constructor runs first, so this replaces its default size of 10.
        AddThemeFontSizeOverride("font_size", fontSize);
    }

    private const float ShimmerSpeed = 2.5f;
    private const float ShimmerIntensity = 0.3f;
    private float _timer;

    public override void _Process(double delta)
    {
        _timer += (float)delta * ShimmerSpeed;
        // Shimmer runs from 0 to 0.3. At the peak, Modulate is (1.3, 1.27, 1.18), which lifts red
        // most and warms the gold.
        float shimmer = ShimmerIntensity * 0.5f * (1f + Mathf.Sin(_timer));
        Modulate = new Color(1f + shimmer, 1f + shimmer * 0.9f, 1f + shimmer * 0.6f, 1f);
    }
}
