/*
 * Provides the shared base for stacked UI screens: virtual lifecycle hooks and flags for a stack
 * manager to query, slide-and-fade enter and exit animations, and helpers that build themed
 * panels, labels, header bars, footers and separators. The layout helpers use an 8-pixel margin
 * and a 464-pixel content width. CreateHeaderBar, CreateFooterHints, CreateContentPanel,
 * ApplyScreenBackground and the separator helpers add their node to this screen. CreatePanel,
 * CreateLabel and CreateMenuPanel only return theirs, so the caller must add it.
 */
using Godot;

namespace TorvaNo.UI;

/// <summary>
/// Base class for all UI screens. Screens are managed on a screen stack.
/// </summary>
public abstract partial class UIScreen : Control
{
    /// <summary>
    /// The screen root ignores the mouse, so its full-size rectangle does not swallow clicks by
    /// itself. Child controls still take mouse input unless SetChildrenMouseIgnore is called.
    /// </summary>
    protected UIScreen()
    {
        MouseFilter = MouseFilterEnum.Ignore;
    }
    /// <summary>Which layer this screen belongs to.</summary>
    public virtual UILayer Layer => UILayer.Menu;

    /// <summary>If true, pushing this screen pauses the game tree.</summary>
    public virtual bool PausesGame => true;

    /// <summary>If true, the screen blocks input to screens below it in the stack.</summary>
    public virtual bool BlocksInput => true;

    /// <summary>Whether this screen is currently visible in the stack.</summary>
    public bool IsActive { get; set; } = false;

    /// <summary>Called when the screen is pushed onto the stack.</summary>
    public virtual void OnPushed() { }

    /// <summary>Called when the screen is removed from the stack.</summary>
    public virtual void OnPopped() { }

    /// <summary>Called when a screen above this one is popped and this becomes top again.</summary>
    public virtual void OnBecameTop() { }

    /// <summary>Called when another screen is pushed on top of this one.</summary>
    public virtual void OnCoveredByAnother() { }

    /// <summary>Handle an input event routed to this screen. Override in subclasses.</summary>
    public virtual void HandleInput(InputEvent @event) { }

    /// <summary>
    /// Places the screen one viewport width to the right and fully transparent, then tweens both
    /// values back in parallel. SetParallel makes the slide and the fade start together instead of
    /// running in sequence, and the fade ends after 0.096 seconds whatever SlideInDuration is.
    /// </summary>
    public virtual void TransitionIn()
    {
        int startX = UITheme.ViewportW;
        Position = new Vector2(startX, 0);
        Modulate = new Color(1, 1, 1, 0);
        Tween tw = CreateTween().SetParallel();
        tw.TweenProperty(this, "position", Vector2.Zero, UITheme.SlideInDuration).SetTrans(Tween.TransitionType.Quad).SetEase(Tween.EaseType.Out);
        tw.TweenProperty(this, "modulate:a", 1.0f, 0.096f).SetTrans(Tween.TransitionType.Quad).SetEase(Tween.EaseType.Out);
    }

    /// <summary>
    /// Only slides the screen off to the right and fades its alpha out over 0.07 seconds. It does
    /// not hide, remove or free the node, so a caller that removes the screen at once cuts the
    /// animation short.
    /// </summary>
    public virtual void TransitionOut()
    {
        Tween tw = CreateTween().SetParallel();
        tw.TweenProperty(this, "position", new Vector2(UITheme.ViewportW, 0), UITheme.SlideOutDuration).SetTrans(Tween.TransitionType.Quad).SetEase(Tween.EaseType.In);
        tw.TweenProperty(this, "modulate:a", 0.0f, 0.07f).SetTrans(Tween.TransitionType.Quad).SetEase(Tween.EaseType.In);
    }

    protected void SetChildrenMouseIgnore()
    {
        SetMouseIgnoreRecursive(this);
    }

    /// <summary>
    /// Walks the tree depth-first. Non-Control nodes are not changed, but their descendants are
    /// still visited. Only children present at call time are affected, so controls added later keep
    /// their own filter.
    /// </summary>
    static void SetMouseIgnoreRecursive(Node node)
    {
        foreach (Node child in node.GetChildren())
        {
            if (child is Control c)
                c.MouseFilter = Control.MouseFilterEnum.Ignore;
            SetMouseIgnoreRecursive(child);
        }
    }

    /// <summary>
    /// Later children draw over earlier ones, so calling this before adding other content keeps the
    /// background beneath it.
    /// </summary>
    protected ColorRect ApplyScreenBackground(Color? customColor = null)
    {
        var bg = new ColorRect
        {
            Color = customColor ?? UITheme.ScreenBg,
            Position = Vector2.Zero,
            Size = new Vector2(UITheme.ViewportW, UITheme.ViewportH)
        };
        AddChild(bg);
        return bg;
    }

    protected Panel CreatePanel(float x, float y, float w, float h)
    {
        var panel = new Panel
        {
            Position = new Vector2(x, y),
            Size = new Vector2(w, h)
        };
        panel.AddThemeStyleboxOverride("panel", UITheme.CreatePanelStyle());
        panel.ClipContents = true;
        return panel;
    }

    protected Label CreateLabel(string text, float x, float y, int fontSize = 10)
    {
        var label = UITheme.CreateLabel(text, fontSize);
        label.Position = new Vector2(x, y);
        return label;
    }

    /// <summary>
    /// The bar sits at (8, 8) and is 464 by 28. The subtitle box is 200 wide and ends 10 pixels
    /// from the bar's right edge, so x = 464 − 10 − 200 = 254.
    /// </summary>
    protected Panel CreateHeaderBar(string title, string? subtitle = null)
    {
        float x = 8, y = 8, w = 464;
        var bar = new Panel
        {
            Position = new Vector2(x, y),
            Size = new Vector2(w, 28)
        };
        bar.AddThemeStyleboxOverride("panel", UITheme.CreateHeaderStyle());
        bar.ClipContents = true;
        AddChild(bar);

        UITheme.AddInnerHighlight(bar, 4);
        UITheme.AddGradientOverlay(bar, 0.02f);

        var titleLabel = new GoldLabel(title, 12);
        titleLabel.Position = new Vector2(10, 5);
        bar.AddChild(titleLabel);

        if (subtitle != null)
        {
            var sub = UITheme.CreateSecondaryLabel(subtitle, 8);
            sub.Position = new Vector2(w - 10 - 200, 8);
            sub.Size = new Vector2(200, 14);
            sub.HorizontalAlignment = HorizontalAlignment.Right;
            bar.AddChild(sub);
        }

        return bar;
    }

    /// <summary>
    /// The separator sits at y 240 and the hint label fills y 246 to 262 across the full content
    /// width.
    /// </summary>
    protected Label CreateFooterHints(string hints)
    {
        var sep = UITheme.CreatePokeballSeparator(464);
        sep.Position = new Vector2(8, 240);
        AddChild(sep);

        var label = UITheme.CreateSecondaryLabel(hints, 8);
        label.Position = new Vector2(8, 246);
        label.Size = new Vector2(464, 16);
        label.HorizontalAlignment = HorizontalAlignment.Center;
        label.VerticalAlignment = VerticalAlignment.Center;
        AddChild(label);
        return label;
    }

    /// <summary>
    /// Each null argument falls back on its own. For example, passing only h = 100 gives a 464 by
    /// 100 panel at (8, 40).
    /// </summary>
    protected Panel CreateContentPanel(float? x = null, float? y = null, float? w = null, float? h = null)
    {
        float px = x ?? 8;
        float py = y ?? 40;
        float pw = w ?? 464;
        float ph = h ?? 202;

        var panel = new Panel
        {
            Position = new Vector2(px, py),
            Size = new Vector2(pw, ph)
        };
        panel.AddThemeStyleboxOverride("panel", UITheme.CreatePanelStyle());
        panel.ClipContents = true;
        AddChild(panel);

        UITheme.AddInnerHighlight(panel, 4);
        UITheme.AddGradientOverlay(panel, 0.03f);

        return panel;
    }

    protected ColorRect CreateSeparator(float y, float? width = null)
    {
        float w = width ?? 464;
        var sep = new ColorRect
        {
            Color = UITheme.PanelBorder,
            Position = new Vector2(8, y),
            Size = new Vector2(w, 1)
        };
        AddChild(sep);
        return sep;
    }

    protected Control CreateAccentSeparator(float y, float? width = null, bool withDiamond = true)
    {
        var sep = UITheme.CreateAccentSeparator(width ?? 464, withDiamond);
        sep.Position = new Vector2(8, y);
        AddChild(sep);
        return sep;
    }

    /// <summary>
    /// Uses the menu style and, unlike CreatePanel, leaves ClipContents unset.
    /// </summary>
    protected Panel CreateMenuPanel(float x, float y, float w, float h)
    {
        var panel = new Panel
        {
            Position = new Vector2(x, y),
            Size = new Vector2(w, h)
        };
        panel.AddThemeStyleboxOverride("panel", UITheme.CreateMenuStyle());
        return panel;
    }
}
