/*
 * Shows a list of moves in an eight-row scrolling window beside a detail panel for the highlighted
 * move, and the caller reads the choice after the screen pops. OnPushed builds the nodes and then
 * fills both panels. Each up or down press changes _selectedIndex, EnsureVisible adjusts
 * _scrollOffset, and RefreshList and UpdateDetail redraw from those two fields. Confirm stores the
 * index in _result and pops the screen, while cancel leaves _result at -1.
 */
using System;
using System.Collections.Generic;
using Godot;
using TorvaNo.Data;

namespace TorvaNo.UI;

public partial class MoveSelectScreen : UIScreen
{
    private readonly string _title;
    private readonly List<MoveData> _moves;
    private int _selectedIndex;
    private int _scrollOffset;
    /// <summary>
    /// Holds -1 unless the player confirms with a non-empty list, and SelectedIndex exposes this
    /// value unchanged.
    /// </summary>
    private int _result = -1;

    /// <summary>
    /// Rows are spaced 26 pixels apart, so the list labels and cursor positions all scale with this
    /// count.
    /// </summary>
    private const int VisibleRows = 8;

    private Panel _listPanel;
    private Panel _detailPanel;
    private Godot.Label[] _moveLabels;
    private MenuCursor _cursor;
    private Godot.Label _detailName;
    private Godot.Label _detailType;
    private Godot.Label _detailCat;
    private Godot.Label _detailPower;
    private Godot.Label _detailAcc;
    private Godot.Label _detailPP;
    private Godot.Label _detailDesc;

    public int SelectedIndex => _result;
    /// <summary>
    /// The range check turns the -1 from cancel into null instead of indexing the list.
    /// </summary>
    public MoveData SelectedMove => _result >= 0 && _result < _moves.Count ? _moves[_result] : null;

    public MoveSelectScreen(string title, List<MoveData> moves)
    {
        _title = title;
        _moves = moves;
    }

    public override void OnPushed()
    {
        // BuildUI must run first because RefreshList and UpdateDetail write into the labels it
        // creates.
        BuildUI();
        RefreshList();
        UpdateDetail();
    }

    public override void TransitionIn()
    {
        // Starts fully transparent and fades in over 0.12 seconds.
        Modulate = new Color(1, 1, 1, 0);
        var tween = CreateTween();
        tween.TweenProperty(this, "modulate:a", 1.0f, 0.12f);
    }

    public override void TransitionOut()
    {
        var tween = CreateTween();
        tween.TweenProperty(this, "modulate:a", 0.0f, 0.08f);
    }

    public override void HandleInput(InputEvent @event)
    {
        if (@event.IsActionPressed("cancel"))
        {
            _result = -1;
            UIManager.Instance.PopScreen();
            return;
        }

        if (@event.IsActionPressed("interact"))
        {
            // With an empty list, confirm does nothing and the screen stays open.
            if (_moves.Count > 0)
            {
                _result = _selectedIndex;
                UIManager.Instance.PopScreen();
            }
            return;
        }

        // Movement stops at both ends without wrapping, and the screen redraws only when the index
        // actually changes.
        if (@event.IsActionPressed("move_up"))
        {
            if (_selectedIndex > 0)
            {
                _selectedIndex--;
                EnsureVisible();
                RefreshList();
                UpdateDetail();
            }
        }
        else if (@event.IsActionPressed("move_down"))
        {
            if (_selectedIndex < _moves.Count - 1)
            {
                _selectedIndex++;
                EnsureVisible();
                RefreshList();
                UpdateDetail();
            }
        }
    }

    /// <summary>
    /// Moves the window only as far as needed. For example, with offset 0 and the index stepping to
    /// 8, 8 &gt;= 0 + 8 gives offset 8 - 8 + 1 = 1, so rows 1 to 8 show with the selection on the
    /// bottom row.
    /// </summary>
    private void EnsureVisible()
    {
        if (_selectedIndex < _scrollOffset)
        {
            _scrollOffset = _selectedIndex;
        }
        else if (_selectedIndex >= _scrollOffset + VisibleRows)
        {
            _scrollOffset = _selectedIndex - VisibleRows + 1;
        }
    }

    private void BuildUI()
    {
        ApplyScreenBackground(new Color(UITheme.ScreenBg, 0.92f));
        CreateHeaderBar(_title);

        float panelTop = 40;
        // Despite its name, this is passed as the panel height: 246 - 40 - 4 = 202.
        float panelBottom = 246 - panelTop - 4;

        // List panel
        _listPanel = CreatePanel(8, panelTop, 240, panelBottom);
        AddChild(_listPanel);
        UITheme.AddInnerHighlight(_listPanel);

        _moveLabels = new Godot.Label[VisibleRows];
        for (int i = 0; i < VisibleRows; i++)
        {
            _moveLabels[i] = UITheme.CreateLabel("", 8);
            // Each label has two text lines, the name and then the type and PP, in a 26-pixel row
            // step.
            _moveLabels[i].Position = new Vector2(18, 6 + i * 26);
            _moveLabels[i].Size = new Vector2(215, 24);
            _listPanel.AddChild(_moveLabels[i]);
        }

        _cursor = new MenuCursor();
        _listPanel.AddChild(_cursor);

        // Detail panel
        float detailLeft = 8 + 240 + 4;
        // The detail panel starts at 8 + 240 + 4 = 252, just right of the list, and fills the rest
        // of the viewport except an 8-pixel margin.
        float detailWidth = UITheme.ViewportW - detailLeft - 8;

        _detailPanel = CreatePanel(detailLeft, panelTop, detailWidth, panelBottom);
        AddChild(_detailPanel);
        UITheme.AddInnerHighlight(_detailPanel);

        float dx = 8;
        float dy = 6;

        _detailName = UITheme.CreateLabel("", 12);
        _detailName.Position = new Vector2(dx, dy);
        _detailPanel.AddChild(_detailName);
        // The type and category share one line, as do accuracy and PP, so dy advances only after
        // each pair.
        dy += 18;

        _detailType = UITheme.CreateAccentLabel("", 8);
        _detailType.Position = new Vector2(dx, dy);
        _detailPanel.AddChild(_detailType);

        _detailCat = UITheme.CreateLabel("", 8);
        _detailCat.Position = new Vector2(dx + 70, dy);
        _detailCat.AddThemeColorOverride("font_color", UITheme.TextSecondary);
        _detailPanel.AddChild(_detailCat);
        dy += 16;

        _detailPower = UITheme.CreateLabel("", 8);
        _detailPower.Position = new Vector2(dx, dy);
        _detailPanel.AddChild(_detailPower);
        dy += 14;

        _detailAcc = UITheme.CreateLabel("", 8);
        _detailAcc.Position = new Vector2(dx, dy);
        _detailPanel.AddChild(_detailAcc);

        _detailPP = UITheme.CreateLabel("", 8);
        _detailPP.Position = new Vector2(dx + 80, dy);
        _detailPanel.AddChild(_detailPP);
        dy += 18;

        _detailDesc = UITheme.CreateLabel("", 8);
        _detailDesc.Position = new Vector2(dx, dy);
        _detailDesc.Size = new Vector2(_detailPanel.Size.X - 20, 80);
        _detailDesc.AutowrapMode = TextServer.AutowrapMode.WordSmart;
        _detailDesc.AddThemeColorOverride("font_color", UITheme.TextSecondary);
        _detailPanel.AddChild(_detailDesc);

        CreateFooterHints("\u2191\u2193 Select  Z Confirm  X Cancel");
    }

    private void RefreshList()
    {
        for (int i = 0; i < VisibleRows; i++)
        {
            // Maps a visible row to a list index. With offset 3, row 0 shows move 3, and rows past
            // the list's end are hidden.
            int moveIdx = _scrollOffset + i;
            if (moveIdx < _moves.Count)
            {
                var m = _moves[moveIdx];
                bool sel = moveIdx == _selectedIndex;
                _moveLabels[i].Text = $"{m.Name}\n  {m.Type}  PP:{m.Pp}";
                _moveLabels[i].AddThemeColorOverride("font_color", sel ? UITheme.CursorColor : UITheme.TextPrimary);
                _moveLabels[i].Visible = true;
            }
            else
            {
                _moveLabels[i].Text = "";
                _moveLabels[i].Visible = false;
            }
        }

        int relPos = _selectedIndex - _scrollOffset;
        // Because EnsureVisible keeps relPos within 0 to 7, the cursor lands 2 pixels below the
        // top of its row's label.
        _cursor?.MoveTo(new Vector2(4, 8 + relPos * 26));
    }

    private void UpdateDetail()
    {
        // This path is reached with an empty list, where index 0 is out of range, so every detail
        // field is blanked.
        if (_selectedIndex < 0 || _selectedIndex >= _moves.Count)
        {
            _detailName.Text = "";
            _detailType.Text = "";
            _detailCat.Text = "";
            _detailPower.Text = "";
            _detailAcc.Text = "";
            _detailPP.Text = "";
            _detailDesc.Text = "";
            return;
        }

        var m = _moves[_selectedIndex];

        _detailName.Text = m.Name;
        _detailType.Text = m.Type.ToString().ToUpper();
        _detailType.AddThemeColorOverride("font_color", TypeColors.Get(m.Type));

        _detailCat.Text = m.Category.ToString();

        // A power or accuracy of zero or less is shown as dashes.
        _detailPower.Text = m.Power > 0 ? $"Power: {m.Power}" : "Power: ---";
        _detailAcc.Text = m.Accuracy > 0 ? $"Acc: {m.Accuracy}" : "Acc: ---";
        _detailPP.Text = $"PP: {m.Pp}";
        // A null description shows as empty text.
        _detailDesc.Text = m.Description ?? "";
    }
}
