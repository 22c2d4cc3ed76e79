/*
 * Shows the current story objective in a small top-right panel, driven by StoryManager's
 * ObjectiveChanged event. A new objective tweens the control to full opacity for ShowDuration
 * seconds, then fades it to a dimmer idle alpha. Each frame, _Process retries the subscription
 * until StoryManager exists and applies the player's option to hide the HUD. It also hides the
 * control while any UI screen is open and counts down the bright phase. _visible, _displayTimer
 * and _hudHidden carry the phase state between the event handler, the frame loop and ForceShow.
 */
using TorvaNo.Overworld;
using TorvaNo.Systems;
using Godot;

namespace TorvaNo.UI;

/// <summary>
/// Objective HUD overlay. Shows the current story objective in the top-right corner
/// of the screen.
/// </summary>
public partial class ObjectiveHud : Control
{
    private Label _objectiveLabel;
    private Panel _background;
    /// <summary>
    /// Seconds left in the full-opacity phase; it only counts down while _visible is true.
    /// </summary>
    private float _displayTimer;
    /// <summary>
    /// Marks the full-opacity phase; this is separate from Control.Visible, which _Process sets for
    /// menus.
    /// </summary>
    private bool _visible;
    private bool _subscribed;
    /// <summary>
    /// Remembers that the options toggle forced alpha to zero, so the right alpha is restored once
    /// when the toggle comes back on.
    /// </summary>
    private bool _hudHidden;

    private const float ShowDuration = 6f;
    private const float FadeTime = 0.4f;
    private const float IdleAlpha = 0.65f;
    private const float HiddenAlpha = 0.0f;

    public override void _Ready()
    {
        MouseFilter = MouseFilterEnum.Ignore;

        // Styled panel — top-right, compact height for narrow boxes.
        _background = new Panel();
        // The panel is placed at a fixed position: its right edge sits at 316 + 156 = 472.
        _background.Position = new Vector2(316, 8);
        _background.Size = new Vector2(156, 32);
        _background.MouseFilter = MouseFilterEnum.Ignore;

        var style = new StyleBoxFlat();
        style.BgColor = new Color(UITheme.PanelBg, 0.85f);
        style.SetCornerRadiusAll(5);
        style.SetBorderWidthAll(1);
        style.BorderColor = new Color(UITheme.PanelBorder, 0.5f);
        style.BorderWidthTop = 2;
        style.ShadowColor = UITheme.ShadowSoft;
        style.ShadowSize = 2;
        style.ShadowOffset = new Vector2(1, 2);
        style.ExpandMarginBottom = 4;
        style.ExpandMarginRight = 3;
        _background.AddThemeStyleboxOverride("panel", style);
        _background.ClipContents = true;
        AddChild(_background);

        UITheme.AddInnerHighlight(_background, 3);

        // "OBJECTIVE" header — small accent label
        var header = UITheme.CreateLabel("OBJECTIVE", 6);
        header.Position = new Vector2(4, 1);
        header.Size = new Vector2(148, 10);
        header.AddThemeColorOverride("font_color", UITheme.AccentGold);
        _background.AddChild(header);

        // Objective text — single line, clipped if too long
        _objectiveLabel = UITheme.CreateLabel("", 8);
        _objectiveLabel.Position = new Vector2(4, 14);
        _objectiveLabel.Size = new Vector2(148, 16);
        _objectiveLabel.AddThemeColorOverride("font_color", UITheme.TextPrimary);
        // Clipping with no autowrap keeps a long objective on one 16-pixel line instead of
        // overflowing the panel.
        _objectiveLabel.ClipText = true;
        _objectiveLabel.AutowrapMode = TextServer.AutowrapMode.Off;
        _background.AddChild(_objectiveLabel);

        // Start hidden
        Modulate = new Color(1, 1, 1, HiddenAlpha);
        _background.Visible = false;

        TrySubscribe();
    }

    private void TrySubscribe()
    {
        // Safe to call repeatedly: it does nothing once subscribed, or while StoryManager does not
        // exist yet.
        if (_subscribed || StoryManager.Instance == null) return;

        StoryManager.Instance.ObjectiveChanged += OnObjectiveChanged;
        _subscribed = true;

        string current = StoryManager.Instance.GetCurrentObjective();
        GD.Print($"ObjectiveHud: subscribed, initial='{current}'");
        // An objective that already exists is shown straight at idle alpha, with no bright phase
        // or timer.
        if (!string.IsNullOrEmpty(current))
        {
            _objectiveLabel.Text = current;
            _background.Visible = true;
            Modulate = new Color(1, 1, 1, IdleAlpha);
        }
    }

    public override void _Process(double delta)
    {
        // Catch late subscription (in case StoryManager wasn't ready at _Ready)
        if (!_subscribed)
        {
            TrySubscribe();
            // Nothing else runs until the subscription succeeds.
            if (!_subscribed) return;
        }

        // Respect the Options HUD toggle — when off, force fully transparent
        bool hudEnabled = OverworldScene.Player?.Options?.ShowObjectiveHud ?? true;
        if (!hudEnabled)
        {
            if (Modulate.A > 0f) Modulate = new Color(1, 1, 1, HiddenAlpha);
            _hudHidden = true;
            return;
        }

        // Restore the alpha for the current phase when the HUD option is turned back on.
        if (_hudHidden)
        {
            _hudHidden = false;
            // Restores alpha 1 if still in the bright phase, otherwise IdleAlpha. The timer does
            // not count down while hidden, because of the early return above.
            if (_background.Visible) Modulate = new Color(1, 1, 1, _visible ? 1f : IdleAlpha);
        }

        // Visibility check — hide when a menu/dialogue is open
        bool hasText = !string.IsNullOrEmpty(_objectiveLabel?.Text);
        bool menuOpen = UIManager.Instance?.IsAnyScreenOpen ?? false;
        // Node visibility is separate from alpha: an empty label or an open screen hides the
        // control, while the timer below keeps running.
        Visible = hasText && !menuOpen;

        if (!_visible) return;

        _displayTimer -= (float)delta;
        // For example, about 6 seconds of frames after ShowObjective, the timer reaches zero and
        // the panel dims to 0.65 alpha.
        if (_displayTimer <= 0)
        {
            _visible = false;
            FadeToIdle();
        }
    }

    private void OnObjectiveChanged(string objective)
    {
        // An empty objective clears the text, ends any bright phase and hides the panel at once.
        if (string.IsNullOrEmpty(objective))
        {
            _objectiveLabel.Text = "";
            _visible = false;
            _background.Visible = false;
            Modulate = new Color(1, 1, 1, HiddenAlpha);
            return;
        }

        _objectiveLabel.Text = objective;
        _background.Visible = true;
        ShowObjective();
    }

    private void ShowObjective()
    {
        _visible = true;
        // Resetting the timer means a second call during the bright phase extends it to a full 6
        // seconds again.
        _displayTimer = ShowDuration;

        var tween = CreateTween();
        tween.TweenProperty(this, "modulate:a", 1f, FadeTime)
            .SetTrans(Tween.TransitionType.Quad)
            .SetEase(Tween.EaseType.Out);
    }

    private void FadeToIdle()
    {
        // If the text was cleared before the fade, the panel is hidden outright instead of dimmed.
        if (string.IsNullOrEmpty(_objectiveLabel?.Text))
        {
            _background.Visible = false;
            Modulate = new Color(1, 1, 1, HiddenAlpha);
            return;
        }

        var tween = CreateTween();
        tween.TweenProperty(this, "modulate:a", IdleAlpha, FadeTime)
            .SetTrans(Tween.TransitionType.Quad)
            .SetEase(Tween.EaseType.In);
    }

    /// <summary>
    /// Force re-show the current objective.
    /// </summary>
    public void ForceShow()
    {
        string objective = StoryManager.Instance?.GetCurrentObjective();
        // Only acts when StoryManager exists and has a non-empty objective.
        if (!string.IsNullOrEmpty(objective))
        {
            _objectiveLabel.Text = objective;
            ShowObjective();
        }
    }

    public override void _ExitTree()
    {
        // Unsubscribes only if StoryManager still exists at exit.
        if (StoryManager.Instance != null) StoryManager.Instance.ObjectiveChanged -= OnObjectiveChanged;
    }
}
