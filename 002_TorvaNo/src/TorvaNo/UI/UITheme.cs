using Godot;
using TorvaNo.Data;

namespace TorvaNo.UI;

/// <summary>
/// Design system for TorvaNo.
/// Godot-inspired dark theme with rich multi-layer styling:
/// 3-level depth, type tints, inner highlights, bevel effects, and warm panels.
/// </summary>
public static class UITheme
{
    // === Viewport ===
    public const int ViewportW = 480;
    /// <summary>
    /// At 480×270, every pixel constant below is in this low-resolution space, not in window
    /// pixels.
    /// </summary>
    public const int ViewportH = 270;

    // === Layout Constants ===
    public const int BorderWidth = 2;
    public const int CornerRadius = 5;
    public const int MenuItemH = 18;
    public const int DialogBoxH = 52;       // Taller dialog like FR/LG
    public const int DialogPadding = 8;

    // === Font Sizes ===
    public const int FontSizeSmall = 8;
    public const int FontSizeDefault = 10;
    public const int FontSizeLarge = 12;
    public const int FontSizeTitle = 14;

    // === Screen Layout ===
    public const int ScreenPadding = 8;
    public const int HeaderHeight = 28;
    public const int FooterHeight = 16;
    /// <summary>
    /// ContentY (40) = HeaderHeight 28 + ScreenPadding 8 + SectionGap 4. ContentH (202) + ContentY
    /// = 242, which leaves a SectionGap of 4 before FooterY.
    /// </summary>
    public const int ContentY = 40;
    /// <summary>
    /// FooterY (246) = ViewportH 270 − FooterHeight 16 − ScreenPadding 8.
    /// </summary>
    public const int FooterY = 246;
    public const int ContentH = 202;
    public const int RowHeight = 20;  // Taller rows like FR/LG
    public const int SectionGap = 4;

    // === Animation Durations ===
    public const float SlideInDuration = 0.12f;
    public const float SlideOutDuration = 0.10f;
    /// <summary>
    /// These rates are most likely characters per second. TypewriterInstant is large enough that
    /// any dialog line finishes in the first frame.
    /// </summary>
    public const float TypewriterSlow = 18f;
    public const float TypewriterMedium = 35f;
    public const float TypewriterFast = 70f;
    public const float TypewriterInstant = 9999f;
    public const float CursorBlinkRate = 0.4f;

    // === Panel Styles ===
    // Colors from Mockup_Design_System.md ui_theme dict

    public static readonly Color ScreenBg = new(0.043f, 0.055f, 0.082f);       // #0B0E15
    public static readonly Color PanelBg = new(0.078f, 0.098f, 0.141f);        // #141924
    public static readonly Color PanelBgLight = new(0.106f, 0.133f, 0.196f);   // #1B2232
    public static readonly Color PanelBgLighter = new(0.133f, 0.165f, 0.243f); // #222A3E
    public static readonly Color PanelBorder = new(0.165f, 0.200f, 0.310f);    // #2A334F
    public static readonly Color PanelBorderHl = new(0.255f, 0.310f, 0.478f);  // #414F7A

    // Shadow colors
    public static readonly Color ShadowDrop = new(0f, 0f, 0f, 0.5f);
    public static readonly Color ShadowSoft = new(0f, 0f, 0f, 0.3f);

    // Inner highlight/shadow for 3D effect
    public static readonly Color InnerHighlight = new(1f, 1f, 1f, 0.05f);
    public static readonly Color InnerShadow = new(0f, 0f, 0f, 0.25f);

    public static readonly Color DialogBg = new(0.067f, 0.082f, 0.122f);       // #11151F
    public static readonly Color DialogBorder = new(0.220f, 0.259f, 0.400f);   // #384266

    public static readonly Color TextPrimary = new(0.91f, 0.925f, 0.965f);     // #E8ECF6
    public static readonly Color TextSecondary = new(0.502f, 0.553f, 0.663f);  // #808DA9
    public static readonly Color TextDisabled = new(0.278f, 0.306f, 0.400f);   // #474E66
    public static readonly Color TextShadow = new(0.031f, 0.043f, 0.071f);     // #080B12

    public static readonly Color AccentBlue = new(0.306f, 0.506f, 0.945f);     // #4E81F1
    public static readonly Color AccentBlueDim = new(0.184f, 0.314f, 0.624f);  // #2F509F
    public static readonly Color AccentBlueBright = new(0.42f, 0.62f, 1.00f);  // #6B9EFF - for text on dark bg
    public static readonly Color AccentGold = new(0.945f, 0.761f, 0.306f);     // #F1C24E - brighter gold for text
    public static readonly Color AccentGoldDim = new(0.596f, 0.478f, 0.192f);  // #987A31
    public static readonly Color AccentGoldLight = new(0.976f, 0.867f, 0.541f);// #F9DD8A
    public static readonly Color AccentCyan = new(0.306f, 0.820f, 0.945f);     // #4ED1F1
    public static readonly Color AccentPurple = new(0.576f, 0.341f, 0.914f);   // #9357E9
    public static readonly Color AccentRed = new(0.914f, 0.278f, 0.278f);      // #E94747

    public static readonly Color CursorColor = new(0.945f, 0.310f, 0.310f);    // #F14F4F
    public static readonly Color SelectionHl = new(0.306f, 0.506f, 0.945f, 0.15f);
    public static readonly Color SelectionBorder = new(0.306f, 0.506f, 0.945f, 0.5f);
    public static readonly Color HoverHl = new(1f, 1f, 1f, 0.04f);

    public static readonly Color Transparent = new(0, 0, 0, 0);
    public static readonly Color Overlay = new(0, 0, 0, 0.65f);

    // HP bar colors
    public static readonly Color HpGreen = new(0.180f, 0.847f, 0.337f);        // #2ED856 - Slightly more vibrant for flat look
    public static readonly Color HpYellow = new(0.941f, 0.812f, 0.118f);       // #F0CF1E
    public static readonly Color HpRed = new(0.910f, 0.200f, 0.200f);          // #E83333
    public static readonly Color HpBg = new(0.055f, 0.067f, 0.098f);           // #0E1119 - Darker to make bars pop
    public static readonly Color HpBorder = new(0.18f, 0.208f, 0.306f);        // #2E354E
    public static readonly Color HpHighlight = new(1f, 1f, 1f, 0.22f);         // Glossy top

    public static readonly Color ExpBlue = new(0.290f, 0.553f, 0.961f);        // #4A8DF5

    // Status badge colors
    public static readonly Color StatusBurn = new(0.941f, 0.412f, 0.188f);     // Orange-red
    public static readonly Color StatusFreeze = new(0.412f, 0.788f, 0.941f);   // Light blue
    public static readonly Color StatusParalysis = new(0.941f, 0.820f, 0.188f);// Yellow
    public static readonly Color StatusPoison = new(0.694f, 0.318f, 0.851f);   // Purple
    public static readonly Color StatusSleep = new(0.537f, 0.537f, 0.631f);    // Gray

    // =========================================================================
    // Style factory methods
    // =========================================================================

    /// <summary>Create a panel style - warm dark panel with rich borders and multi-layer shadow.</summary>
    public static StyleBoxFlat CreatePanelStyle() => new()
    {
        BgColor = PanelBg,
        BorderColor = PanelBorder,
        BorderWidthTop = BorderWidth,
        BorderWidthRight = BorderWidth,
        BorderWidthBottom = BorderWidth,
        BorderWidthLeft = BorderWidth,
        CornerRadiusTopLeft = CornerRadius,
        CornerRadiusTopRight = CornerRadius,
        CornerRadiusBottomLeft = CornerRadius,
        CornerRadiusBottomRight = CornerRadius,
        ContentMarginLeft = 6,
        ContentMarginRight = 6,
        ContentMarginTop = 6,
        ContentMarginBottom = 6,
        ShadowColor = ShadowDrop,
        ShadowSize = 2,
        ShadowOffset = new Vector2(1, 2),
        ExpandMarginBottom = 4,   // 3D depth
        ExpandMarginRight = 3,
    };

    /// <summary>Create a header bar style - rich panel with bottom accent and shadow.</summary>
    public static StyleBoxFlat CreateHeaderStyle() => new()
    {
        BgColor = PanelBgLight,
        BorderColor = AccentBlueDim,
        BorderWidthTop = 1,
        BorderWidthRight = 1,
        BorderWidthBottom = 2,
        BorderWidthLeft = 1,
        CornerRadiusTopLeft = CornerRadius,
        CornerRadiusTopRight = CornerRadius,
        CornerRadiusBottomLeft = CornerRadius,
        CornerRadiusBottomRight = CornerRadius,
        ContentMarginLeft = 4,
        ContentMarginRight = 4,
        ContentMarginTop = 4,
        ContentMarginBottom = 4,
        ShadowColor = ShadowSoft,
        ShadowSize = 3,
        ShadowOffset = new Vector2(0, 2),
        ExpandMarginBottom = 5,
    };

    /// <summary>Create a dialog box style - prominent warm panel with colored border and deep shadow.</summary>
    public static StyleBoxFlat CreateDialogStyle() => new()
    {
        BgColor = DialogBg,
        BorderColor = DialogBorder,
        BorderWidthTop = 3,
        BorderWidthRight = 2,
        BorderWidthBottom = 2,
        BorderWidthLeft = 2,
        CornerRadiusTopLeft = 6,
        CornerRadiusTopRight = 6,
        CornerRadiusBottomLeft = 6,
        CornerRadiusBottomRight = 6,
        ContentMarginLeft = DialogPadding,
        ContentMarginRight = DialogPadding,
        ContentMarginTop = 6,
        ContentMarginBottom = 6,
        ShadowColor = ShadowDrop,
        ShadowSize = 4,
        ShadowOffset = new Vector2(0, 3),
        ExpandMarginBottom = 7,
        ExpandMarginLeft = 4,
        ExpandMarginRight = 4,
    };

    /// <summary>Create a flat fill style for inner panels like HP bar backgrounds.</summary>
    public static StyleBoxFlat CreateFlatStyle(Color bgColor) => new()
    {
        BgColor = bgColor,
        BorderWidthTop = 0,
        BorderWidthRight = 0,
        BorderWidthBottom = 0,
        BorderWidthLeft = 0,
        CornerRadiusTopLeft = 0,
        CornerRadiusTopRight = 0,
        CornerRadiusBottomLeft = 0,
        CornerRadiusBottomRight = 0,
    };

    /// <summary>Create an inset panel style - recessed area with inner shadow effect.</summary>
    public static StyleBoxFlat CreateInsetStyle() => new()
    {
        BgColor = new Color(ScreenBg.R, ScreenBg.G, ScreenBg.B, 0.6f),
        BorderColor = InnerShadow,
        BorderWidthTop = 1,
        BorderWidthRight = 1,
        BorderWidthBottom = 1,
        BorderWidthLeft = 1,
        CornerRadiusTopLeft = 4,
        CornerRadiusTopRight = 4,
        CornerRadiusBottomLeft = 4,
        CornerRadiusBottomRight = 4,
        ContentMarginLeft = 4,
        ContentMarginRight = 4,
        ContentMarginTop = 4,
        ContentMarginBottom = 4,
    };

    /// <summary>Create a selected/highlighted style for list items with glow.</summary>
    public static StyleBoxFlat CreateSelectedStyle() => new()
    {
        BgColor = new Color(AccentBlue.R, AccentBlue.G, AccentBlue.B, 0.08f),
        BorderColor = SelectionBorder,
        BorderWidthTop = 2,
        BorderWidthRight = 2,
        BorderWidthBottom = 2,
        BorderWidthLeft = 2,
        CornerRadiusTopLeft = CornerRadius,
        CornerRadiusTopRight = CornerRadius,
        CornerRadiusBottomLeft = CornerRadius,
        CornerRadiusBottomRight = CornerRadius,
        ShadowColor = new Color(AccentBlue.R, AccentBlue.G, AccentBlue.B, 0.2f),
        ShadowSize = 3,
        ShadowOffset = Vector2.Zero,
        ExpandMarginLeft = 3,
        ExpandMarginRight = 3,
        ExpandMarginTop = 3,
        ExpandMarginBottom = 3,
    };

    /// <summary>Create a context menu style - stands out as a floating element.</summary>
    public static StyleBoxFlat CreateMenuStyle() => new()
    {
        BgColor = PanelBgLight,
        BorderColor = PanelBorderHl,
        BorderWidthTop = 2,
        BorderWidthRight = 1,
        BorderWidthBottom = 1,
        BorderWidthLeft = 1,
        CornerRadiusTopLeft = CornerRadius,
        CornerRadiusTopRight = CornerRadius,
        CornerRadiusBottomLeft = CornerRadius,
        CornerRadiusBottomRight = CornerRadius,
        ContentMarginLeft = 6,
        ContentMarginRight = 6,
        ContentMarginTop = 6,
        ContentMarginBottom = 6,
        ShadowColor = ShadowDrop,
        ShadowSize = 4,
        ShadowOffset = new Vector2(2, 3),
        ExpandMarginBottom = 7,
        ExpandMarginRight = 6,
    };

    // =========================================================================
    // Label creation helpers
    // =========================================================================

    /// <summary>Create a styled label with the default text color.</summary>
    public static Label CreateLabel(string text = "", int fontSize = FontSizeDefault)
    {
        var label = new Label
        {
            Text = text,
            HorizontalAlignment = HorizontalAlignment.Left,
            VerticalAlignment = VerticalAlignment.Center,
        };
        // The color and size are theme overrides on this one node, so they win over any Theme
        // resource assigned to its parents.
        label.AddThemeColorOverride("font_color", TextPrimary);
        label.AddThemeFontSizeOverride("font_size", fontSize);
        return label;
    }

    /// <summary>Create a styled secondary label (dimmer text).</summary>
    public static Label CreateSecondaryLabel(string text = "", int fontSize = FontSizeSmall)
    {
        var label = new Label
        {
            Text = text,
            HorizontalAlignment = HorizontalAlignment.Left,
            VerticalAlignment = VerticalAlignment.Center,
        };
        label.AddThemeColorOverride("font_color", TextSecondary);
        label.AddThemeFontSizeOverride("font_size", fontSize);
        return label;
    }

    /// <summary>Create a styled accent label (gold text).</summary>
    public static Label CreateAccentLabel(string text = "", int fontSize = FontSizeDefault)
    {
        var label = CreateLabel(text, fontSize);
        // This replaces the primary-text override that CreateLabel already set on the same node.
        label.AddThemeColorOverride("font_color", AccentGold);
        return label;
    }

    // =========================================================================
    // HP bar color helper
    // =========================================================================

    /// <summary>Get the appropriate HP bar color based on HP percentage.</summary>
    public static Color GetHpColor(float percent)
    {
        // The thresholds are exclusive: exactly 0.5 is yellow and exactly 0.2 is red. The input is
        // a 0–1 fraction, not 0–100; a value like 75 would always come back green.
        if (percent > 0.5f) return HpGreen;
        if (percent > 0.2f) return HpYellow;
        return HpRed;
    }

    /// <summary>
    /// Create a visual type tag — a small colored rectangle with white text.
    /// Pure visual only (no interaction). Matches makeTypeTag from Mockup_Design_System.md.
    /// </summary>
    public static Panel CreateTypeTag(DaldedorType type, float width = 50f, float height = 14f)
    {
        var tagColor = TypeColors.Get(type);
        var tagDarkColor = TypeColors.GetDark(type);
        var tagLightColor = TypeColors.GetLight(type);

        var panel = new Panel();
        panel.Size = new Vector2(width, height);
        var style = new StyleBoxFlat();
        style.BgColor = tagDarkColor;
        style.BorderColor = tagColor;
        style.SetBorderWidthAll(1);
        style.SetCornerRadiusAll(3);
        // Drop shadow for 3D depth
        style.SetContentMarginAll(0);
        style.ShadowColor = new Color(0f, 0f, 0f, 0.35f);
        style.ShadowSize = 1;
        style.ShadowOffset = new Vector2(0, 1);
        style.ExpandMarginBottom = 2f;
        panel.AddThemeStyleboxOverride("panel", style);

        // Lighter top-half inner highlight (like a shining tag)
        var innerHL = new ColorRect();
        // The highlight alpha reuses SlideOutDuration (0.10), so changing that animation timing
        // also changes how bright every type tag's highlight is.
        innerHL.Color = new Color(1f, 1f, 1f, UITheme.SlideOutDuration);
        innerHL.Position = new Vector2(2, 1);
        // The highlight covers the top half, minus 1px, and is inset 2px on each side so it stays
        // inside the 1px border. With the defaults, it is 46×6 at (2,1).
        innerHL.Size = new Vector2(width - 4, height / 2f - 1);
        panel.AddChild(innerHL);

        // Type name text
        var label = new Label();
        // The label shows the enum member's name upper-cased with invariant culture, so renaming a
        // DaldedorType member changes the text on screen.
        label.Text = type.ToString().ToUpperInvariant();
        label.HorizontalAlignment = HorizontalAlignment.Center;
        label.VerticalAlignment = VerticalAlignment.Center;
        label.Position = Vector2.Zero;
        label.Size = new Vector2(width, height);
        label.AddThemeColorOverride("font_color", tagLightColor);
        // The type tag text is one point under the small size (7); the status badge below uses two
        // under (6), to fit a 12px-tall badge.
        label.AddThemeFontSizeOverride("font_size", UITheme.FontSizeSmall - 1);
        panel.AddChild(label);

        return panel;
    }

    /// <summary>
    /// Create a status condition badge - small colored tag with first 3 letters.
    /// Returns a Panel with the badge styled according to status type.
    /// </summary>
    public static Panel CreateStatusBadge(StatusCondition status, float width = 30f, float height = 12f)
    {
        var statusColor = GetStatusColor(status);
        // The dark fill is 60% of the way from the status color to black, which keeps the tag
        // readable against the brighter border and text in the same hue.
        var statusDarkColor = statusColor.Lerp(Colors.Black, 0.6f);

        var panel = new Panel();
        panel.Size = new Vector2(width, height);
        var style = new StyleBoxFlat();
        style.BgColor = statusDarkColor;
        style.BorderColor = statusColor;
        style.SetBorderWidthAll(1);
        style.SetCornerRadiusAll(2);
        panel.AddThemeStyleboxOverride("panel", style);

        var label = new Label();
        // Substring(0, 3) throws ArgumentOutOfRangeException for any StatusCondition whose name is
        // shorter than three characters; a name like "Burn" shows as "BUR".
        label.Text = status.ToString().ToUpper().Substring(0, 3);
        label.HorizontalAlignment = HorizontalAlignment.Center;
        label.VerticalAlignment = VerticalAlignment.Center;
        label.Position = Vector2.Zero;
        label.Size = new Vector2(width, height);
        label.AddThemeColorOverride("font_color", statusColor);
        label.AddThemeFontSizeOverride("font_size", FontSizeSmall - 2);
        panel.AddChild(label);

        return panel;
    }

    /// <summary>Get color for a status condition.</summary>
    public static Color GetStatusColor(StatusCondition status)
    {
        // BadPoison shares the Poison color, so only the three-letter label tells them apart. Any
        // condition not listed, including a "none" value, falls back to the primary text color.
        return status switch
        {
            StatusCondition.Burn => StatusBurn,
            StatusCondition.Freeze => StatusFreeze,
            StatusCondition.Paralysis => StatusParalysis,
            StatusCondition.Poison => StatusPoison,
            StatusCondition.BadPoison => StatusPoison,
            StatusCondition.Sleep => StatusSleep,
            _ => TextPrimary,
        };
    }

    /// <summary>Create an accent separator line: left line - diamond - right line</summary>
    public static Control CreateAccentSeparator(float width, bool withDiamond = true)
    {
        var container = new Control();
        // The container is 7px tall with the line at y = 3, placing the line on the middle row.
        container.Size = new Vector2(width, 7);
        float midY = 3f;

        if (withDiamond)
        {
            // Each line stops 5px short of the center, leaving a 10px gap. With width 100, each
            // line is 45px wide, the left one spans 0–45 and the right one spans 55–100.
            float lineW = width / 2f - 5;
            var left = new ColorRect { Color = PanelBorder, Position = new Vector2(0, midY), Size = new Vector2(lineW, 1) };
            container.AddChild(left);
            // The diamond glyph starts 1px left of the left line's end and is 12px wide, so it
            // sits roughly over the 10px gap. Its vertical offset of -5 centers the small glyph on
            // the 1px line at midY.
            var diamond = new Label { Text = "\u25C6", HorizontalAlignment = HorizontalAlignment.Center, Position = new Vector2(lineW - 1, midY - 5), Size = new Vector2(12, 12) };
            diamond.AddThemeColorOverride("font_color", AccentBlueDim);
            diamond.AddThemeFontSizeOverride("font_size", FontSizeSmall - 2);
            container.AddChild(diamond);
            // The right line starts at the mirror point of the left line's end and uses the same
            // width, so both halves end exactly at the container edges.
            var right = new ColorRect { Color = PanelBorder, Position = new Vector2(width / 2f + 5, midY), Size = new Vector2(lineW, 1) };
            container.AddChild(right);
        }
        else
        {
            var line = new ColorRect { Color = PanelBorder, Position = new Vector2(0, midY), Size = new Vector2(width, 1) };
            container.AddChild(line);
        }
        return container;
    }

    /// <summary>
    /// Add an inner highlight to a panel - subtle light line at the top inside the panel.
    /// Creates the illusion of a light source from above.
    /// </summary>
    public static ColorRect AddInnerHighlight(Panel panel, float inset = 3f)
    {
        var highlight = new ColorRect
        {
            Color = InnerHighlight,
            Position = new Vector2(inset, inset),
            Size = new Vector2(panel.Size.X - inset * 2, 1f),
        };
        panel.AddChild(highlight);
        return highlight;
    }

    /// <summary>
    /// Add an accent stripe on the left edge of a panel.
    /// Used for category headers, section indicators, etc.
    /// </summary>
    public static ColorRect AddAccentStripe(Panel panel, Color color, float width = 3f)
    {
        var stripe = new ColorRect
        {
            Color = color,
            Position = new Vector2(0, 2),
            Size = new Vector2(width, panel.Size.Y - 4),
        };
        panel.AddChild(stripe);
        return stripe;
    }

    /// <summary>
    /// Add a subtle top-down gradient overlay to a panel (simulated with layered rects).
    /// Creates a sense of depth and light from above.
    /// </summary>
    public static void AddGradientOverlay(Panel panel, float intensity = 0.03f)
    {
        // The panel's size is read once here. If the panel is resized later, these overlay rects
        // keep their old size, so the panel should be laid out before this is called.
        float h = panel.Size.Y;
        float w = panel.Size.X;
        // 4 layers from lighter at top to normal at bottom
        float layerH = h / 4f;
        for (int i = 0; i < 4; i++)
        {
            // Alpha drops linearly to a quarter of the intensity: with the default 0.03, the
            // layers get 0.03, 0.0225, 0.015 and 0.0075. There is no layer at zero alpha, so the
            // bottom band is still faintly tinted.
            float alpha = intensity * (1f - i / 4f);
            var rect = new ColorRect
            {
                Color = new Color(1f, 1f, 1f, alpha),
                Position = new Vector2(0, i * layerH),
                Size = new Vector2(w, layerH),
                MouseFilter = Control.MouseFilterEnum.Ignore,
            };
            panel.AddChild(rect);
        }
    }

    /// <summary>
    /// Create a panel with a colored gradient top border based on Daldedor type.
    /// Adds a thin colored stripe at the top of the panel.
    /// </summary>
    public static void AddTypeGradientHeader(Panel panel, DaldedorType type, float height = 6f)
    {
        var primary = TypeColors.Get(type);
        // Create gradient from type color (strong) to transparent
        float layerH = height / 3f;
        for (int i = 0; i < 3; i++)
        {
            // The alpha steps are 0.25, about 0.167 and about 0.083 from top to bottom. With the
            // default height of 6, each band is 2px tall.
            float alpha = 0.25f * (1f - i / 3f);
            var rect = new ColorRect
            {
                Color = new Color(primary.R, primary.G, primary.B, alpha),
                Position = new Vector2(0, i * layerH),
                Size = new Vector2(panel.Size.X, layerH),
                MouseFilter = Control.MouseFilterEnum.Ignore,
            };
            panel.AddChild(rect);
        }
    }

    /// <summary>
    /// Create a glow border effect around a panel - expand margins with a bright border.
    /// Used for selected/active items.
    /// </summary>
    public static ColorRect CreateOuterGlow(float x, float y, float w, float h, Color? color = null, float expand = 3f)
    {
        // The glow is a flat rectangle added to neither panel nor parent. The caller must add it
        // and place it behind the target, because it covers `expand` pixels on every side.
        var glowColor = color ?? new Color(AccentBlue.R, AccentBlue.G, AccentBlue.B, 0.12f);
        return new ColorRect
        {
            Color = glowColor,
            Position = new Vector2(x - expand, y - expand),
            Size = new Vector2(w + expand * 2, h + expand * 2),
            MouseFilter = Control.MouseFilterEnum.Ignore,
        };
    }

    /// <summary>Create a gold text label with glow effect (warm shadow behind text).</summary>
    public static GoldLabel CreateGoldLabel(string text = "", int fontSize = FontSizeDefault)
    {
        return new GoldLabel(text, fontSize);
    }

    /// <summary>Create an animated pokeball separator: line + pulsing dot + line.</summary>
    public static PokeballSeparator CreatePokeballSeparator(float width)
    {
        return new PokeballSeparator(width);
    }
}
