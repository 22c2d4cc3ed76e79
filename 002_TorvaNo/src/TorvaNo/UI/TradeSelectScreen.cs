/*
 * Lists the party so a trade desk can ask the player to choose a member. The caller pushes the
 * screen, awaits WaitForCloseAsync and then reads SelectedIndex, which is -1 after a cancel. Close
 * raises Closed and pops the screen only once, and WaitForCloseAsync returns at once if the screen
 * has already closed. Right arrow opens a summary screen on top without closing this one.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Godot;
using TorvaNo.Data;

namespace TorvaNo.UI;

/// <summary>
/// Party-pick screen used at trade desks. Lists the party, lets the player
/// confirm a slot or inspect its summary, and reports the choice via SelectedIndex
/// (-1 when cancelled).
/// </summary>
public partial class TradeSelectScreen : UIScreen
{
    private readonly List<DaldedorInstance> _party;
    private readonly string _wantedSpecies;
    private int _selectedIndex;
    /// <summary>
    /// Set only by Close. It stops Close from repeating and lets a late WaitForCloseAsync call
    /// complete at once.
    /// </summary>
    private bool _closed;
    private Panel _listPanel;
    private Label[] _rowLabels;
    private MenuCursor _cursor;

    public event Action Closed;

    public Task WaitForCloseAsync()
    {
        if (_closed)
            return Task.CompletedTask;

        // The task completes the first time Closed fires; TrySetResult ignores any later calls.
        var tcs = new TaskCompletionSource<bool>();
        Closed += () => tcs.TrySetResult(true);
        return tcs.Task;
    }

    /// <summary>
    /// Stays -1 unless a confirm with a non-empty party sets it.
    /// </summary>
    public int SelectedIndex { get; private set; } = -1;

    public TradeSelectScreen(List<DaldedorInstance> party, string wantedSpecies)
    {
        _party = party;
        _wantedSpecies = wantedSpecies;
    }

    public override void OnPushed()
    {
        BuildUI();
        RefreshList();
    }

    public override void TransitionIn()
    {
        Modulate = new Color(1, 1, 1, 0);
        var tween = CreateTween();
        tween.TweenProperty(this, "modulate:a", 1.0f, 0.12);
    }

    public override void TransitionOut()
    {
        var tween = CreateTween();
        tween.TweenProperty(this, "modulate:a", 0.0f, 0.08);
    }

    public override void HandleInput(InputEvent @event)
    {
        if (@event.IsActionPressed("cancel"))
        {
            SelectedIndex = -1;
            Close();
            return;
        }
        if (@event.IsActionPressed("interact"))
        {
            // With an empty party, confirm does nothing and only cancel can close the screen.
            if (_party.Count > 0)
            {
                SelectedIndex = _selectedIndex;
                Close();
            }
            return;
        }
        if (@event.IsActionPressed("move_up"))
        {
            // Up and down stop at the first and last rows instead of wrapping.
            if (_selectedIndex > 0)
            {
                _selectedIndex--;
                RefreshList();
            }
            return;
        }
        if (@event.IsActionPressed("move_down"))
        {
            if (_selectedIndex < _party.Count - 1)
            {
                _selectedIndex++;
                RefreshList();
            }
            return;
        }
        // The bounds check also covers an empty party, where the index is 0 but Count is 0.
        if (@event.IsActionPressed("move_right") && _selectedIndex >= 0 && _selectedIndex < _party.Count)
        {
            UIManager.Instance.PushScreen(new DaldedorSummaryScreen(_party[_selectedIndex]));
        }
    }

    private void BuildUI()
    {
        ApplyScreenBackground(new Color(UITheme.ScreenBg, 0.92f));
        CreateHeaderBar("Select a Pokémon to trade", null);

        float listY = 40f;
        // 246 - 40 - 4 = 202 pixels of list height.
        float listH = 246f - listY - 4f;
        _listPanel = CreatePanel(8f, listY, 464f, listH);
        AddChild(_listPanel);
        UITheme.AddInnerHighlight(_listPanel, 4f);

        _rowLabels = new Label[_party.Count];
        for (int i = 0; i < _party.Count; i++)
        {
            _rowLabels[i] = UITheme.CreateLabel("", 10);
            _rowLabels[i].Position = new Vector2(18, 6 + i * 20);
            _rowLabels[i].Size = new Vector2(_listPanel.Size.X - 36, 20);
            _listPanel.AddChild(_rowLabels[i]);
        }

        _cursor = new MenuCursor();
        _listPanel.AddChild(_cursor);

        CreateFooterHints("↑↓ Select  Z Confirm  → Summary  X Cancel");
    }

    private void RefreshList()
    {
        for (int i = 0; i < _party.Count; i++)
        {
            var mon = _party[i];
            bool selected = i == _selectedIndex;
            string hp = $"{mon.CurrentHp}/{mon.MaxHp}";
            _rowLabels[i].Text = $"{mon.DisplayName}  Lv.{mon.Level}  HP:{hp}";
            // Every row is redrawn on each move, so the previously selected row goes back to the
            // primary text colour.
            _rowLabels[i].AddThemeColorOverride("font_color", selected ? UITheme.CursorColor : UITheme.TextPrimary);
        }
        // The cursor sits 2 pixels below its row's label, which starts at 6 + 20 * i.
        _cursor?.MoveTo(new Vector2(4, 8 + _selectedIndex * 20));
    }

    private void Close()
    {
        if (_closed) return;
        _closed = true;
        // The screen is popped before Closed fires, so awaiting callers resume after it has left
        // the stack.
        UIManager.Instance.PopScreen();
        Closed?.Invoke();
    }
}
