/*
 * Shows a save prompt over the overworld: it asks YES/NO, writes the save right away on YES, and
 * then plays a timed "Saving..." animation before showing the result. BuildUI runs when the screen
 * is pushed, and it keeps the prompt, status and choice labels and the cursor that later steps
 * update. Input follows a three-state flow. Asking handles cursor toggles, confirm and cancel;
 * Saving ignores input while _Process animates the dots; Done waits for confirm or cancel to pop
 * the screen. The save result is held in _saveSucceeded and is shown only when the 1.5-second
 * timer ends.
 */
using Godot;
using TorvaNo.UI;
using TorvaNo.Data;
using TorvaNo.Systems;
using TorvaNo.Overworld;

namespace TorvaNo.UI;

/// <summary>
/// Save game screen. Shows player info, save prompt, saving animation,
/// and save confirmation.
/// </summary>
public partial class SaveScreen : UIScreen
{
    public override UILayer Layer => UILayer.Menu;

    /// <summary>
    /// Saving has no case in HandleInput, so key presses during the animation are dropped.
    /// </summary>
    private enum SaveState { Asking, Saving, Done }

    private SaveState _state = SaveState.Asking;
    private int _selectedChoice; // 0=YES, 1=NO
    private Label _promptLabel;
    private Label[] _choiceLabels;
    private MenuCursor _cursor;
    private Label _savingLabel;
    /// <summary>
    /// Seconds since StartSaving. It drives both the dot animation and the 1.5-second cutoff.
    /// </summary>
    private float _savingTimer;
    /// <summary>
    /// Number of dots currently shown. It is compared each frame so the label text is rewritten
    /// only when the count changes.
    /// </summary>
    private int _dotCount;
    /// <summary>
    /// Set in StartSaving when the save is written, and read only after the timer ends.
    /// </summary>
    private bool _saveSucceeded;

    public override void OnPushed()
    {
        BuildUI();
    }

    public override void TransitionIn()
    {
    }

    public override void TransitionOut()
    {
        var tween = CreateTween();
        // Fades alpha to zero over 0.08 seconds. TransitionIn is empty, so the screen appears at
        // full opacity.
        tween.TweenProperty(this, "modulate:a", 0f, 0.08f);
    }

    // ================================================================
    // BUILD UI
    // ================================================================

    private void BuildUI()
    {
        var playerData = OverworldScene.Player;

        // --- UPPER BOX (player info) — centered horizontally ---
        float upperWidth = 200f;
        float upperHeight = 90f;
        float upperX = (UITheme.ViewportW - upperWidth) / 2f;
        // 218 - 90 - 16 = 112, so the box's bottom edge sits at 202, 8 pixels above the lower box
        // at footerY 210.
        float upperY = 218f - upperHeight - 16f;

        var upperBox = new Panel();
        upperBox.Position = new Vector2(upperX, upperY);
        upperBox.Size = new Vector2(upperWidth, upperHeight);
        upperBox.AddThemeStyleboxOverride("panel", UITheme.CreatePanelStyle());
        upperBox.ClipContents = true;
        AddChild(upperBox);
        UITheme.AddInnerHighlight(upperBox, 4f);
        UITheme.AddGradientOverlay(upperBox, 0.03f);

        float row = 6f;
        // With no player, the rows fall back to the name "GOLD" and zero counts.
        AddInfoRow(upperBox, $"{playerData?.PlayerName ?? "GOLD"}", ref row, gold: true);
        AddInfoRow(upperBox, $"BADGES: {playerData?.TotalBadgeCount ?? 0}", ref row, gold: true);
        AddInfoRow(upperBox, $"POKéDEX: {playerData?.DaldedorCaught ?? 0}", ref row);
        // A default TimeSpan makes the time row read "TIME: 0:00".
        var pt = playerData?.PlayTime ?? default;
        // TotalHours is truncated, so hours keep growing past 24. For example, 25 hours 7 minutes
        // shows as "25:07".
        AddInfoRow(upperBox, $"TIME: {(int)pt.TotalHours}:{pt.Minutes:D2}", ref row);

        float footerY = 210f;
        // --- LOWER BOX (prompt) ---
        var lowerBox = new Panel();
        lowerBox.Position = new Vector2(8, footerY);
        lowerBox.Size = new Vector2(464, 52);
        lowerBox.AddThemeStyleboxOverride("panel", UITheme.CreateDialogStyle());
        AddChild(lowerBox);

        _promptLabel = UITheme.CreateLabel("Would you like to save?", 10);
        _promptLabel.Position = new Vector2(8, 8);
        lowerBox.AddChild(_promptLabel);

        _savingLabel = UITheme.CreateLabel("", 10);
        _savingLabel.Position = new Vector2(8, 26);
        lowerBox.AddChild(_savingLabel);

        // --- YES/NO BOX (floating above-right of lower box) ---
        var choiceBox = new Panel();
        // X = 464 - 76 = 388 keeps it at the lower box's right side. Y = -48 with height 44 puts
        // its bottom edge 4 pixels above the lower box's top.
        choiceBox.Position = new Vector2(lowerBox.Size.X - 76, -48);
        choiceBox.Size = new Vector2(68, 44);
        choiceBox.AddThemeStyleboxOverride("panel", UITheme.CreateMenuStyle());
        choiceBox.ClipContents = true;
        lowerBox.AddChild(choiceBox);
        UITheme.AddInnerHighlight(choiceBox, 3f);

        _choiceLabels = new Label[2];
        _choiceLabels[0] = UITheme.CreateLabel("YES", 10);
        _choiceLabels[0].Position = new Vector2(18, 4);
        choiceBox.AddChild(_choiceLabels[0]);

        _choiceLabels[1] = UITheme.CreateLabel("NO", 10);
        _choiceLabels[1].Position = new Vector2(18, 22);
        choiceBox.AddChild(_choiceLabels[1]);

        _cursor = new MenuCursor();
        choiceBox.AddChild(_cursor);
        UpdateChoiceCursor();

        CreateFooterHints("↑↓ Select  Z Confirm  X Cancel");
    }

    private void AddInfoRow(Panel panel, string text, ref float row, bool gold = false)
    {
        Label label = gold ? new GoldLabel(text, 8) : UITheme.CreateLabel(text, 8);
        label.Position = new Vector2(10, row);
        panel.AddChild(label);
        // Rows advance 18 pixels, so the four rows land at y 6, 24, 42 and 60.
        row += 18f;
    }

    private void UpdateChoiceCursor()
    {
        // Cursor y is 6 for YES and 24 for NO, 2 pixels below the labels at 4 and 22.
        _cursor?.MoveTo(new Vector2(6, 6 + _selectedChoice * 18));
    }

    // ================================================================
    // INPUT
    // ================================================================

    public override void HandleInput(InputEvent @event)
    {
        switch (_state)
        {
            case SaveState.Asking:
                if (@event.IsActionPressed("move_up") || @event.IsActionPressed("move_down"))
                {
                    // There are only two choices, so up and down both just toggle between them.
                    _selectedChoice = _selectedChoice == 0 ? 1 : 0;
                    UpdateChoiceCursor();
                }
                else if (@event.IsActionPressed("interact"))
                {
                    if (_selectedChoice == 0)
                    {
                        // YES — start saving
                        StartSaving();
                    }
                    else
                    {
                        // NO — close
                        UIManager.Instance.PopScreen();
                    }
                }
                else if (@event.IsActionPressed("cancel"))
                {
                    UIManager.Instance.PopScreen();
                }
                break;

            case SaveState.Done:
                if (@event.IsActionPressed("interact") || @event.IsActionPressed("cancel"))
                {
                    UIManager.Instance.PopScreen();
                }
                break;
        }
    }

    // ================================================================
    // SAVE LOGIC
    // ================================================================

    private void StartSaving()
    {
        // Switching state first means that later input no longer reaches the Asking branch.
        _state = SaveState.Saving;
        _savingTimer = 0f;
        _savingLabel.Text = "Saving";
        _promptLabel.Text = "";

        // Perform actual save
        var playerData = OverworldScene.Player;
        var (mapId, position, direction) = OverworldScene.GetPlayerPosition();
        // The save runs here at once, so the animation in _Process only delays showing this
        // result.
        _saveSucceeded = SaveManager.Save(playerData, mapId, position, direction);
    }

    public override void _Process(double delta)
    {
        if (_state == SaveState.Saving)
        {
            _savingTimer += (float)delta;

            // Three steps per second, cycling 0 to 3. At 0.4 s, (int)1.2 % 4 gives 1 dot; at 1.4
            // s, (int)4.2 % 4 wraps back to 0 dots.
            int newDotCount = (int)(_savingTimer * 3f) % 4;
            if (newDotCount != _dotCount)
            {
                _dotCount = newDotCount;
                _savingLabel.Text = "Saving" + new string('.', _dotCount);
            }

            // Show result after timer; actual save already happened
            if (_savingTimer >= 1.5f)
            {
                // Replaces the animated text once 1.5 seconds have passed, whatever the dot count.
                if (_saveSucceeded)
                    _savingLabel.Text = "Game saved!";
                else
                    _savingLabel.Text = "Save failed!";
                // Done stops this animation branch and turns on the dismiss path in HandleInput.
                _state = SaveState.Done;
            }
        }
    }
}
