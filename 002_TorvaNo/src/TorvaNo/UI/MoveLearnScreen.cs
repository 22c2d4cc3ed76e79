/*
 * Lets the player overwrite one of a creature's move slots with a new move, or decline it.
 * HandleInput routes each event by a three-value state: Selecting moves a cursor over five rows
 * (four slots plus a give-up row), and the two confirm states share one YES/NO dialog whose
 * meaning depends on the state. On a YES the slot is replaced through
 * DaldedorFactory.CreateMoveSlot or left alone, the prompt shows the outcome, and CloseAfterDelay
 * raises Closed and pops the screen 1.8 seconds later. BuildUI runs in OnPushed and must come
 * before any input, because the handlers and UpdateDetailPanel use the labels it creates without
 * null checks.
 */
using Godot;
using System;
using System.Threading.Tasks;
using TorvaNo.Data;

namespace TorvaNo.UI
{
    /// <summary>
    /// Screen shown when a Pokémon levels up and wants to learn a new move,
    /// but already knows 4 moves. Player picks which move to forget, or
    /// gives up on learning the new one.
    /// </summary>
    public partial class MoveLearnScreen : UIScreen
    {
        public override UILayer Layer => UILayer.Transition;

        /// <summary>
        /// The state is the only thing that tells a YES in the shared dialog apart: the same dialog
        /// means "forget" in ConfirmForget and "give up" in ConfirmGiveUp.
        /// </summary>
        private enum LearnState { Selecting, ConfirmForget, ConfirmGiveUp }
        private LearnState _state = LearnState.Selecting;

        private readonly DaldedorInstance _daldedor;
        private readonly MoveData _newMove;
        private int _selectedSlot = 0; // 0-3 = move slots, 4 = "Don't learn"

        // Result — set when screen closes
        public bool Learned => _learned;
        /// <summary>
        /// Becomes true only when a forget is confirmed; giving up sets it back to false, so it
        /// stays false unless a slot was actually replaced.
        /// </summary>
        private bool _learned = false;
        /// <summary>
        /// CloseAfterDelay invokes this just before popping the screen; WaitForCloseAsync
        /// subscribes to it.
        /// </summary>
        public event Action Closed;

        private Panel _newMovePanel;
        private Panel _currentMovesPanel;
        private Label _promptLabel;
        private Label[] _moveLabels;
        private Label _giveUpLabel;
        private MenuCursor _cursor;
        private Label _newNameLabel, _newTypeLabel, _newCatLabel,
                      _newPowerLabel, _newAccLabel, _newPPLabel, _newDescLabel;

        private Panel _confirmPanel;
        private Label _confirmLabel;
        private Label[] _confirmOptions;
        private MenuCursor _confirmCursor;
        /// <summary>
        /// 0 means YES and 1 means NO, matching the order of _confirmOptions.
        /// </summary>
        private int _confirmIndex = 0;

        public MoveLearnScreen(DaldedorInstance daldedor, MoveData newMove)
        {
            _daldedor = daldedor;
            _newMove = newMove;
        }

        /// <summary>Awaits until the screen has closed (player finished learning/giving up).</summary>
        public Task WaitForCloseAsync()
        {
            // The handler is never unsubscribed, and a task requested after Closed has already
            // fired never completes, so this must be called before the screen closes.
            var tcs = new TaskCompletionSource();
            Closed += () => tcs.TrySetResult();
            return tcs.Task;
        }

        public override void OnPushed()
        {
            // The constructor only stores its arguments; every node, label and cursor is created
            // here when the screen is pushed.
            BuildUI();
        }

        public override void TransitionIn()
        {
            // Alpha starts at 0 so the tween fades the whole screen in over 0.15 seconds.
            Modulate = new Color(1, 1, 1, 0);
            CreateTween().TweenProperty(this, "modulate:a", 1.0f, 0.15f);
        }

        public override void TransitionOut()
        {
            // Fades alpha to 0 over 0.1 seconds; Modulate is reset again by TransitionIn.
            CreateTween().TweenProperty(this, "modulate:a", 0.0f, 0.1f);
        }

        public override void HandleInput(InputEvent @event)
        {
            switch (_state)
            {
                case LearnState.Selecting:
                    HandleSelectingInput(@event);
                    break;
                case LearnState.ConfirmForget:
                    HandleConfirmForgetInput(@event);
                    break;
                case LearnState.ConfirmGiveUp:
                    HandleConfirmGiveUpInput(@event);
                    break;
            }
        }

        // ════════════════════════════════════════
        // INPUT
        // ════════════════════════════════════════

        private void HandleSelectingInput(InputEvent @event)
        {
            if (@event.IsActionPressed("move_up"))
            {
                // Wraps around, for example up from row 0 goes to row 4 ("Don't learn") and down
                // from row 4 goes back to row 0.
                _selectedSlot--;
                if (_selectedSlot < 0) _selectedSlot = 4;
                UpdateCursor();
                // The detail panel follows the cursor: rows 0–3 show that slot's move, row 4 shows
                // the new move.
                UpdateSelectedDetail();
            }
            else if (@event.IsActionPressed("move_down"))
            {
                _selectedSlot++;
                if (_selectedSlot > 4) _selectedSlot = 0;
                UpdateCursor();
                UpdateSelectedDetail();
            }
            else if (@event.IsActionPressed("interact"))
            {
                // Rows 0–3 ask to forget that slot; row 4 asks to give up, the same as pressing
                // cancel.
                if (_selectedSlot < 4)
                    ShowConfirmForget();
                else
                    ShowConfirmGiveUp();
            }
            else if (@event.IsActionPressed("cancel"))
            {
                // Cancel = give up
                ShowConfirmGiveUp();
            }
        }

        private void ShowConfirmForget()
        {
            var forgetMove = _daldedor.Moves[_selectedSlot];
            _confirmLabel.Text = $"Forget {forgetMove.MoveName}?";
            _confirmOptions[0].Text = "YES";
            _confirmOptions[1].Text = "NO";
            _confirmIndex = 1; // Default to NO
            _confirmPanel.Visible = true;
            UpdateConfirmCursor();
            // The state switches last, so the next event goes to HandleConfirmForgetInput with the
            // dialog already showing.
            _state = LearnState.ConfirmForget;
        }

        private void HandleConfirmForgetInput(InputEvent @event)
        {
            if (@event.IsActionPressed("move_up") || @event.IsActionPressed("move_down"))
            {
                // Up and down both flip between the two options: 1 − 1 = 0 and 1 − 0 = 1, so the
                // index never leaves 0–1.
                _confirmIndex = 1 - _confirmIndex;
                UpdateConfirmCursor();
            }
            else if (@event.IsActionPressed("interact"))
            {
                _confirmPanel.Visible = false;
                if (_confirmIndex == 0) // YES — forget and learn
                {
                    // The old name is read before the slot is overwritten, so the message can
                    // still name the forgotten move.
                    string forgotName = _daldedor.Moves[_selectedSlot].MoveName;
                    // The whole slot object in the creature's move list is replaced with a new one
                    // built from the MoveData, not edited in place.
                    _daldedor.Moves[_selectedSlot] = DaldedorFactory.CreateMoveSlot(_newMove);
                    _learned = true;
                    _promptLabel.Text = $"1, 2, and... Poof!\n{_daldedor.DisplayName} forgot {forgotName}.\n" +
                                        $"And... {_daldedor.DisplayName} learned {_newMove.Name}!";
                    _state = LearnState.Selecting;
                    // CloseAfterDelay is async void, so this returns at once and the delay runs on
                    // its own.
                    CloseAfterDelay();
                }
                else // NO — go back
                {
                    // The dialog was already hidden above; the selection is kept, so the player
                    // returns to the same row.
                    _state = LearnState.Selecting;
                }
            }
            else if (@event.IsActionPressed("cancel"))
            {
                // Cancel inside the dialog behaves like NO: hide it and keep the current row.
                _confirmPanel.Visible = false;
                _state = LearnState.Selecting;
            }
        }

        private void ShowConfirmGiveUp()
        {
            _confirmLabel.Text = $"Give up learning {_newMove.Name}?";
            _confirmOptions[0].Text = "YES";
            _confirmOptions[1].Text = "NO";
            _confirmIndex = 1;
            _confirmPanel.Visible = true;
            UpdateConfirmCursor();
            _state = LearnState.ConfirmGiveUp;
        }

        private void HandleConfirmGiveUpInput(InputEvent @event)
        {
            if (@event.IsActionPressed("move_up") || @event.IsActionPressed("move_down"))
            {
                _confirmIndex = 1 - _confirmIndex;
                UpdateConfirmCursor();
            }
            else if (@event.IsActionPressed("interact"))
            {
                _confirmPanel.Visible = false;
                if (_confirmIndex == 0) // YES — give up
                {
                    // Reset explicitly in case the flag was set before, so Learned reflects this
                    // final choice.
                    _learned = false;
                    _promptLabel.Text = $"{_daldedor.DisplayName} did not learn {_newMove.Name}.";
                    CloseAfterDelay();
                }
                else // NO — go back
                {
                    _state = LearnState.Selecting;
                }
            }
            else if (@event.IsActionPressed("cancel"))
            {
                _confirmPanel.Visible = false;
                _state = LearnState.Selecting;
            }
        }

        /// <summary>
        /// Runs for both outcomes; the result text stays visible for 1.8 seconds before the screen
        /// closes.
        /// </summary>
        private async void CloseAfterDelay()
        {
            _state = LearnState.Selecting; // Reset to selectable state
            IsActive = false; // Block input during delay
            // The timer comes from the scene tree, so a screen that is freed or outside the tree
            // never waits, never raises Closed and never pops itself.
            if (IsInstanceValid(this) && IsInsideTree())
            {
                await ToSignal(GetTree().CreateTimer(1.8f), SceneTreeTimer.SignalName.Timeout);
                // Checked again after the await because the node may have been freed during the
                // 1.8-second wait.
                if (IsInstanceValid(this))
                {
                    // Closed fires before the pop, so subscribers are notified while the screen is
                    // still on the stack.
                    Closed?.Invoke();
                    UIManager.Instance.PopScreen();
                }
            }
        }

        // ════════════════════════════════════════
        // UI
        // ════════════════════════════════════════

        private void UpdateCursor()
        {
            // The y values match the label layout in BuildUI: row 2 gives 8 + 2 × 42 = 92, and row
            // 4 jumps to 176, the y of the "Don't learn" label.
            float y = _selectedSlot < 4 ? 8 + _selectedSlot * 42 : 176;
            _cursor?.MoveTo(new Vector2(4, y));
            for (int i = 0; i < 4; i++)
            {
                // Only the selected row is drawn in CursorColor; the give-up row falls back to
                // TextSecondary rather than TextPrimary.
                var color = i == _selectedSlot ? UITheme.CursorColor : UITheme.TextPrimary;
                _moveLabels[i]?.AddThemeColorOverride("font_color", color);
            }
            _giveUpLabel?.AddThemeColorOverride("font_color",
                _selectedSlot == 4 ? UITheme.CursorColor : UITheme.TextSecondary);
        }

        private void UpdateConfirmCursor()
        {
            // YES is at 26 and NO at 26 + 18 = 44, two pixels above the option labels at 28 and
            // 46.
            float y = 26 + _confirmIndex * 18;
            _confirmCursor?.MoveTo(new Vector2(4, y));
            for (int i = 0; i < 2; i++)
                _confirmOptions[i]?.AddThemeColorOverride("font_color",
                    i == _confirmIndex ? UITheme.CursorColor : UITheme.TextPrimary);
        }

        private void UpdateSelectedDetail()
        {
            if (_selectedSlot < 4)
            {
                var slot = _daldedor.Moves[_selectedSlot];
                // An empty slot falls through and shows the new move instead.
                if (slot != null)
                {
                    // The slot supplies the stats, but the description comes from a DataManager
                    // lookup by name; a failed lookup shows an empty description.
                    var mv = DataManager.Instance.GetMove(slot.MoveName);
                    UpdateDetailPanel(slot.MoveName, slot.Type, slot.Category,
                        slot.Power, slot.Accuracy, slot.MaxPp,
                        mv?.Description ?? "");
                    return;
                }
            }
            // "Don't learn" — show new move
            UpdateDetailPanel(_newMove.Name, _newMove.Type, _newMove.Category,
                _newMove.Power, _newMove.Accuracy, _newMove.Pp,
                _newMove.Description ?? "");
        }

        private void UpdateDetailPanel(string name, DaldedorType type, MoveCategory cat, int power, int accuracy, int pp, string desc)
        {
            _newNameLabel.Text = name;
            _newTypeLabel.Text = type.ToString().ToUpper();
            _newTypeLabel.AddThemeColorOverride("font_color", TypeColors.Get(type));
            _newCatLabel.Text = cat.ToString();
            // Zero or negative power or accuracy is shown as "---" rather than a number.
            _newPowerLabel.Text = power > 0 ? $"Power: {power}" : "Power: ---";
            _newAccLabel.Text = accuracy > 0 ? $"Acc: {accuracy}" : "Acc: ---";
            _newPPLabel.Text = $"PP: {pp}";
            _newDescLabel.Text = desc;
        }

        private void BuildUI()
        {
            ApplyScreenBackground(new Color(UITheme.ScreenBg, 0.92f));
            CreateHeaderBar($"{_daldedor.DisplayName} wants to learn {_newMove.Name}!");

            float panelTop = 40;
            // 246 − 40 − 4 = 202; the left panel then takes 202 − 22 = 180, the same height
            // BuildDetailPanel computes, so both panels end at y = 220.
            float panelHeight = 246 - panelTop - 4;

            // Prompt line — sits below the panels
            _promptLabel = UITheme.CreateLabel("Choose a move to replace, or give up.", 8);
            // y = 226 puts the prompt just below the bottom edge of both panels at 220.
            _promptLabel.Position = new Vector2(8, 226);
            _promptLabel.Size = new Vector2(464, 18);
            _promptLabel.AutowrapMode = TextServer.AutowrapMode.WordSmart;
            _promptLabel.AddThemeColorOverride("font_color", UITheme.TextSecondary);
            AddChild(_promptLabel);

            // Footer hints — fixed at bottom
            CreateFooterHints("↑↓ Select  Z Confirm  X Cancel");

            // Current moves panel (left) — starts below header
            _currentMovesPanel = CreatePanel(
                8, panelTop,
                220, panelHeight - 22);
            AddChild(_currentMovesPanel);
            UITheme.AddInnerHighlight(_currentMovesPanel, 4);

            _moveLabels = new Label[4];
            for (int i = 0; i < 4; i++)
            {
                // Rows are 42 apart at 8, 50, 92 and 134; UpdateCursor relies on this spacing.
                float y = 8 + i * 42;
                var mv = _daldedor.Moves[i];
                string moveText = mv != null
                    ? $"{mv.MoveName}\n" +
                      $"  {mv.Type}  {mv.Category}  Pow:{(mv.Power > 0 ? mv.Power.ToString() : "---")}  " +
                      $"PP:{mv.CurrentPp}/{mv.MaxPp}"
                    : "---";
                _moveLabels[i] = UITheme.CreateLabel(moveText, 8);
                _moveLabels[i].Position = new Vector2(18, y);
                _moveLabels[i].Size = new Vector2(195, 38);
                _moveLabels[i].AutowrapMode = TextServer.AutowrapMode.Off;
                _currentMovesPanel.AddChild(_moveLabels[i]);
            }

            // "Don't learn" option at slot 4 (y=176)
            float yGiveUp = 176;
            _giveUpLabel = UITheme.CreateLabel("Don't learn", 10);
            _giveUpLabel.Position = new Vector2(18, yGiveUp);
            _giveUpLabel.AddThemeColorOverride("font_color", UITheme.TextSecondary);
            _currentMovesPanel.AddChild(_giveUpLabel);

            _cursor = new MenuCursor();
            _currentMovesPanel.AddChild(_cursor);
            // Called once here so row 0 is highlighted and the cursor placed before any input
            // arrives.
            UpdateCursor();

            // New move detail panel (right)
            BuildDetailPanel();

            // Confirmation dialog (hidden by default)
            BuildConfirmDialog();

            // The detail panel starts on the new move even though row 0 is selected; it switches
            // to the slot's move on the first cursor movement.
            UpdateDetailPanel(_newMove.Name, _newMove.Type, _newMove.Category,
                _newMove.Power, _newMove.Accuracy, _newMove.Pp,
                _newMove.Description ?? "");
        }

        private void BuildDetailPanel()
        {
            float panelTop = 40;
            float panelHeight = 246 - panelTop - 4 - 22;
            float detailX = 232;
            // The detail panel fills the width to the right of the left panel, leaving an 8-pixel
            // right margin.
            float detailW = UITheme.ViewportW - detailX - 8;

            _newMovePanel = CreatePanel(detailX, panelTop, detailW, panelHeight);
            AddChild(_newMovePanel);
            UITheme.AddInnerHighlight(_newMovePanel, 4);

            float pad = 8;
            float y = 6;

            var statsHeader = UITheme.CreateLabel("MOVE DETAILS", 8);
            statsHeader.Position = new Vector2(pad, y);
            statsHeader.AddThemeColorOverride("font_color", UITheme.TextSecondary);
            _newMovePanel.AddChild(statsHeader);
            y += 16;

            _newNameLabel = UITheme.CreateLabel("", 12);
            _newNameLabel.Position = new Vector2(pad, y);
            _newMovePanel.AddChild(_newNameLabel);
            y += 18;

            _newTypeLabel = UITheme.CreateAccentLabel("", 8);
            _newTypeLabel.Position = new Vector2(pad, y);
            _newMovePanel.AddChild(_newTypeLabel);

            _newCatLabel = UITheme.CreateLabel("", 8);
            _newCatLabel.Position = new Vector2(pad + 70, y);
            _newCatLabel.AddThemeColorOverride("font_color", UITheme.TextSecondary);
            _newMovePanel.AddChild(_newCatLabel);
            y += 16;

            _newPowerLabel = UITheme.CreateLabel("", 8);
            _newPowerLabel.Position = new Vector2(pad, y);
            _newMovePanel.AddChild(_newPowerLabel);
            y += 14;

            _newAccLabel = UITheme.CreateLabel("", 8);
            _newAccLabel.Position = new Vector2(pad, y);
            _newMovePanel.AddChild(_newAccLabel);

            _newPPLabel = UITheme.CreateLabel("", 8);
            _newPPLabel.Position = new Vector2(pad + 80, y);
            _newMovePanel.AddChild(_newPPLabel);
            y += 18;

            _newDescLabel = UITheme.CreateLabel("", 8);
            _newDescLabel.Position = new Vector2(pad, y);
            // The description gets a fixed 60-pixel box with word wrapping, 20 pixels narrower
            // than the panel.
            _newDescLabel.Size = new Vector2(_newMovePanel.Size.X - 20, 60);
            _newDescLabel.AutowrapMode = TextServer.AutowrapMode.WordSmart;
            _newDescLabel.AddThemeColorOverride("font_color", UITheme.TextSecondary);
            _newMovePanel.AddChild(_newDescLabel);

            var learnHeader = UITheme.CreateLabel("NEW: " + _newMove.Name, 8);
            // This header sits 20 pixels above the panel's bottom edge, below the description box.
            learnHeader.Position = new Vector2(pad, _newMovePanel.Size.Y - 20);
            learnHeader.AddThemeColorOverride("font_color", UITheme.HpGreen);
            _newMovePanel.AddChild(learnHeader);
        }

        private void BuildConfirmDialog()
        {
            _confirmPanel = new Panel();
            _confirmPanel.Position = new Vector2(160, 95);
            _confirmPanel.Size = new Vector2(160, 80);
            _confirmPanel.AddThemeStyleboxOverride("panel", UITheme.CreateMenuStyle());
            // ZIndex 20 draws the dialog above both panels it overlaps.
            _confirmPanel.ZIndex = 20;
            // The dialog stays hidden until ShowConfirmForget or ShowConfirmGiveUp fills in its
            // text and shows it.
            _confirmPanel.Visible = false;
            AddChild(_confirmPanel);
            UITheme.AddInnerHighlight(_confirmPanel, 3);

            _confirmLabel = UITheme.CreateLabel("", 10);
            _confirmLabel.Position = new Vector2(12, 6);
            _confirmLabel.Size = new Vector2(136, 20);
            _confirmLabel.AutowrapMode = TextServer.AutowrapMode.WordSmart;
            _confirmPanel.AddChild(_confirmLabel);

            _confirmOptions = new Label[2];
            _confirmOptions[0] = UITheme.CreateLabel("YES", 10);
            _confirmOptions[0].Position = new Vector2(24, 28);
            _confirmPanel.AddChild(_confirmOptions[0]);

            _confirmOptions[1] = UITheme.CreateLabel("NO", 10);
            _confirmOptions[1].Position = new Vector2(24, 46);
            _confirmPanel.AddChild(_confirmOptions[1]);

            _confirmCursor = new MenuCursor();
            _confirmPanel.AddChild(_confirmCursor);
        }
    }
}
