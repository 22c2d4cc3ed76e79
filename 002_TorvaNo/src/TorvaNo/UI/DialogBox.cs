/*
 * Shows text pages on a dialogue-layer screen, with optional choices. OnPushed builds the panel,
 * reads the reveal rate from the player's text speed option and starts the first page. _Process
 * then reveals that page character by character. Interact or cancel reveals the rest of the page
 * at once. After a page is fully shown, interact moves to the next page, then to the choice panel
 * if choices were given, and otherwise closes. Close pops the screen once and raises Closed with
 * the result, and WaitForCloseAsync turns that event into an awaitable task.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TorvaNo.Data;
using TorvaNo.Overworld;
using Godot;

namespace TorvaNo.UI;

/// <summary>
/// Text display with typewriter effect. Like Daldedor Colosseum's dialog box.
/// Supports pages, choices, and auto-advance.
/// </summary>
public partial class DialogBox : UIScreen
{
    public override UILayer Layer => UILayer.Dialogue;

    private Panel _panel;
    private Label _textLabel;
    private Label _continueIndicator;
    /// <summary>
    /// Kept so every bounce restart snaps the indicator back to the same Y and repeated restarts
    /// cannot drift it.
    /// </summary>
    private float _continueIndicatorBaseY;
    private Tween _bounceTween;
    private Panel _choicePanel;
    private Label[] _choiceLabels;
    private MenuCursor _choiceCursor;

    // Typewriter state
    private readonly Queue<string> _pages = new();
    private string _currentText = "";
    /// <summary>
    /// Number of characters currently revealed; _Process and the skip paths copy it into
    /// _textLabel.VisibleCharacters.
    /// </summary>
    private int _visibleChars;
    /// <summary>
    /// Time left over from earlier frames that has not yet paid for a whole character, so the
    /// reveal rate stays steady across uneven frame times.
    /// </summary>
    private float _charTimer;
    private float _charsPerSec;
    private bool _isTyping;
    /// <summary>
    /// Set once the page is fully shown; only then does interact advance, open the choices or
    /// close.
    /// </summary>
    private bool _waitingForInput;

    // Choice state
    private string[] _choices;
    private int _selectedChoice;
    private bool _waitingForChoice;
    /// <summary>
    /// Stays -1 unless a choice is confirmed or cancelled in HandleChoiceInput.
    /// </summary>
    private int _choiceResult = -1;

    // Completion
    private bool _finished;
    public bool IsFinished => _finished;
    public int ChoiceResult => _choiceResult;

    public event System.Action<int> Closed; // Choice result (-1 if no choice)

    /// <summary>Wait for the dialog box to close. Returns choice index (-1 if no choice).</summary>
    public Task<int> WaitForCloseAsync()
    {
        // Close runs only once, so Closed will not fire again; an already closed box must return a
        // completed task instead of waiting forever.
        if (_finished) return Task.FromResult(_choiceResult);
        var tcs = new TaskCompletionSource<int>();
        // TrySetResult ignores any later completion attempt on the same source.
        Closed += result => tcs.TrySetResult(result);
        return tcs.Task;
    }

    /// <summary>Create a dialog box with a single text.</summary>
    public DialogBox(string text) : this(new[] { text }) { }

    /// <summary>Create a dialog box with multiple pages and optional choices.</summary>
    public DialogBox(string[] pages, string[] choices = null)
    {
        foreach (var p in pages) _pages.Enqueue(p);
        _choices = choices;
    }

    /// <summary>
    /// BuildUI must come first because ShowNextPage writes to _textLabel and _continueIndicator,
    /// which it creates.
    /// </summary>
    public override void OnPushed()
    {
        BuildUI();
        SetTypewriterSpeed();
        ShowNextPage();
    }

    public override void TransitionIn()
    {
        // Slide up over 6 frames at 60fps = 0.1s
        const float targetY = UITheme.ViewportH - UITheme.DialogBoxH - UITheme.DialogPadding; // 270 - 52 - 8 = 210
        const float startY = UITheme.ViewportH; // Off screen below

        // BuildUI has already placed the panel at its resting Y; this moves it off screen so the
        // tween can slide it back up to the same Y.
        _panel.Position = new Vector2(_panel.Position.X, startY);
        var tween = CreateTween();
        tween.TweenProperty(_panel, "position:y", targetY, 0.1)
            .SetTrans(Tween.TransitionType.Quad).SetEase(Tween.EaseType.Out);
    }

    public override void TransitionOut()
    {
        // Slide down over 5 frames at 60fps = ~0.08s
        const float endY = UITheme.ViewportH; // Off screen below
        var tween = CreateTween();
        tween.TweenProperty(_panel, "position:y", endY, 0.08)
            .SetTrans(Tween.TransitionType.Quad).SetEase(Tween.EaseType.In);
    }

    public override void HandleInput(InputEvent @event)
    {
        // While the choice panel is open, every input goes to the choice handler and the page
        // logic below is bypassed.
        if (_waitingForChoice)
        {
            HandleChoiceInput(@event);
            return;
        }

        if (@event.IsActionPressed("interact"))
        {
            // A press during the reveal only completes the page; a second press is needed to
            // advance, so one press cannot skip a whole page.
            if (_isTyping)
            {
                // Skip to end of text
                _visibleChars = _currentText.Length;
                _textLabel.VisibleCharacters = _visibleChars;
                _isTyping = false;
                OnPageComplete();
            }
            else if (_waitingForInput)
            {
                _waitingForInput = false;
                _continueIndicator.Visible = false;
                StopBounceAnimation();

                // The order is: remaining pages first, then the choice panel, then closing when
                // nothing is left.
                if (_pages.Count > 0)
                    ShowNextPage();
                else if (_choices != null && !_waitingForChoice)
                    ShowChoices();
                else
                    Close();
            }
        }
        else if (@event.IsActionPressed("cancel"))
        {
            // B button skips to end of current text
            if (_isTyping)
            {
                // Same skip as interact, but cancel does nothing once the page is complete, so it
                // cannot advance or close the box.
                _visibleChars = _currentText.Length;
                _textLabel.VisibleCharacters = _visibleChars;
                _isTyping = false;
                OnPageComplete();
            }
        }
    }

    public override void _Process(double delta)
    {
        if (!_isTyping) return;

        // Example at Medium (35 per second, an interval of about 0.0286s) with 60fps frames of
        // 0.0167s: the first frame reveals nothing, and the second reaches 0.0333s, reveals one
        // character and carries 0.0048s forward. At Instant the interval is 0.0001s, so one frame
        // reveals about 166 characters.
        _charTimer += (float)delta;
        float charInterval = 1.0f / _charsPerSec;

        while (_charTimer >= charInterval && _visibleChars < _currentText.Length)
        {
            _visibleChars++;
            _charTimer -= charInterval;
        }

        _textLabel.VisibleCharacters = _visibleChars;

        // An empty page also finishes here, on its first frame.
        if (_visibleChars >= _currentText.Length)
        {
            _isTyping = false;
            OnPageComplete();
        }
    }

    // ------------------------------------------------------------------------
    //  UI Construction
    // ------------------------------------------------------------------------

    private void BuildUI()
    {
        float panelX = UITheme.DialogPadding;
        float panelY = UITheme.ViewportH - UITheme.DialogBoxH - UITheme.DialogPadding;
        // The panel spans the viewport width minus DialogPadding on each side.
        float panelW = UITheme.ViewportW - UITheme.DialogPadding * 2;
        float panelH = UITheme.DialogBoxH;

        // Main panel
        _panel = new Panel();
        _panel.Position = new Vector2(panelX, panelY);
        _panel.Size = new Vector2(panelW, panelH);
        _panel.AddThemeStyleboxOverride("panel", UITheme.CreateDialogStyle());
        _panel.ClipContents = true; // Prevent text overflow
        AddChild(_panel);

        // Gradient overlay: 2% top to bottom
        UITheme.AddGradientOverlay(_panel, 0.02f);

        // Text label
        _textLabel = new Label
        {
            Position = new Vector2(UITheme.DialogPadding, 6),
            Size = new Vector2(panelW - 32, panelH - 12),
            AutowrapMode = TextServer.AutowrapMode.WordSmart,
            VerticalAlignment = VerticalAlignment.Top,
        };
        _textLabel.AddThemeColorOverride("font_color", UITheme.TextPrimary);
        _textLabel.AddThemeFontSizeOverride("font_size", 10);
        _panel.AddChild(_textLabel);

        // Continue indicator "▼"
        _continueIndicatorBaseY = panelH - 18;
        _continueIndicator = new Label
        {
            Text = "▼",
            Position = new Vector2(panelW - 20, _continueIndicatorBaseY),
            Visible = false,
        };
        _continueIndicator.AddThemeColorOverride("font_color", UITheme.TextPrimary);
        _continueIndicator.AddThemeFontSizeOverride("font_size", 8);
        _panel.AddChild(_continueIndicator);
    }

    private void SetTypewriterSpeed()
    {
        // Falls back to Medium when there is no player or no options object.
        var speedSetting = OverworldScene.Player?.Options?.TextSpeed ?? TextSpeed.Medium;
        _charsPerSec = speedSetting switch
        {
            TextSpeed.Slow => 18f,
            TextSpeed.Medium => 35f,
            TextSpeed.Fast => 70f,
            TextSpeed.Instant => 9999f,
            _ => 35f,
        };
    }

    private void ShowNextPage()
    {
        // The text, counters and flags are all reset so each page starts typing from zero.
        if (_pages.Count == 0) return;

        _currentText = _pages.Dequeue();
        _textLabel.Text = _currentText;
        _textLabel.VisibleCharacters = 0;
        _visibleChars = 0;
        _charTimer = 0;
        _isTyping = true;
        _waitingForInput = false;
        _continueIndicator.Visible = false;
        StopBounceAnimation();
    }

    private void OnPageComplete()
    {
        _waitingForInput = true;
        // The arrow appears only when more follows. On the last page without choices the box still
        // waits for interact, but shows no arrow.
        if (_pages.Count > 0 || _choices != null)
        {
            _continueIndicator.Visible = true;
            StartBounceAnimation();
        }
    }

    private void StartBounceAnimation()
    {
        // Kills any running loop first, so two infinite tweens never fight over the indicator's Y.
        _bounceTween?.Kill();

        // Reset to base position
        _continueIndicator.Position = new Vector2(
            _continueIndicator.Position.X,
            _continueIndicatorBaseY);

        // Create looping bounce: up 2px, down 2px, repeat
        _bounceTween = CreateTween();
        // Calling SetLoops with no count makes the tween repeat until StopBounceAnimation kills
        // it.
        _bounceTween.SetLoops();
        _bounceTween.TweenProperty(_continueIndicator, "position:y",
            _continueIndicatorBaseY - 2, 0.35)
            .SetTrans(Tween.TransitionType.Sine).SetEase(Tween.EaseType.InOut);
        _bounceTween.TweenProperty(_continueIndicator, "position:y",
            _continueIndicatorBaseY, 0.35)
            .SetTrans(Tween.TransitionType.Sine).SetEase(Tween.EaseType.InOut);
    }

    private void StopBounceAnimation()
    {
        _bounceTween?.Kill();
        _bounceTween = null;
    }

    private void ShowChoices()
    {
        _waitingForChoice = true;
        _selectedChoice = 0;

        float choiceW = 80;
        // Each row is 18px high with 6px padding above and below; two choices give 2*18+12 = 48px.
        // The panel is right-aligned inside the dialog padding and sits 4px above the dialog
        // panel.
        float choiceH = _choices.Length * 18 + 12;
        float choiceX = _panel.Position.X + _panel.Size.X - choiceW - UITheme.DialogPadding;
        float choiceY = _panel.Position.Y - choiceH - 4;

        _choicePanel = new Panel();
        _choicePanel.Position = new Vector2(choiceX, choiceY);
        _choicePanel.Size = new Vector2(choiceW, choiceH);
        _choicePanel.AddThemeStyleboxOverride("panel", UITheme.CreateMenuStyle());
        _choicePanel.ClipContents = true; // Prevent text overflow
        AddChild(_choicePanel);

        _choiceLabels = new Label[_choices.Length];
        for (int i = 0; i < _choices.Length; i++)
        {
            _choiceLabels[i] = UITheme.CreateLabel(_choices[i], 10);
            _choiceLabels[i].Position = new Vector2(
                16, // 16px inset
                6 + i * 18);
            _choicePanel.AddChild(_choiceLabels[i]);
        }

        _choiceCursor = new MenuCursor();
        _choicePanel.AddChild(_choiceCursor);
        UpdateChoiceCursor();
    }

    private void HandleChoiceInput(InputEvent @event)
    {
        if (@event.IsActionPressed("move_up"))
        {
            // Adding Length keeps the value non-negative before the modulo; with 3 choices, moving
            // up from 0 gives (0-1+3)%3 = 2, wrapping to the bottom.
            _selectedChoice = (_selectedChoice - 1 + _choices.Length) % _choices.Length;
            UpdateChoiceCursor();
        }
        else if (@event.IsActionPressed("move_down"))
        {
            // Moving down from the last index wraps to 0.
            _selectedChoice = (_selectedChoice + 1) % _choices.Length;
            UpdateChoiceCursor();
        }
        else if (@event.IsActionPressed("interact"))
        {
            _choiceResult = _selectedChoice;
            Close();
        }
        else if (@event.IsActionPressed("cancel"))
        {
            _choiceResult = _choices.Length - 1; // Last option is typically "Cancel"
            Close();
        }
    }

    private void UpdateChoiceCursor()
    {
        // The cursor sits 2px below the top of the label at row i, whose top is at 6 + i*18.
        _choiceCursor?.MoveTo(new Vector2(
            4,
            8 + _selectedChoice * 18));
    }

    private void Close()
    {
        // The guard makes the pop and the Closed event happen at most once, even if more input
        // arrives before the screen is removed.
        if (_finished) return;
        _finished = true;
        // The screen is popped before Closed is raised, so Closed handlers, including the task
        // from WaitForCloseAsync, run after the pop.
        UIManager.Instance.PopScreen();
        Closed?.Invoke(_choiceResult);
    }
}
