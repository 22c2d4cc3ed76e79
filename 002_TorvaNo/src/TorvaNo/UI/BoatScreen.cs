/*
 * Shows a scrollable list of ferry destinations, marks which ones the player can use by money and
 * badge count, and on confirm charges the fare, closes the screen and raises DestinationSelected.
 * OnPushed builds a fixed pool of row controls once, and RefreshList rebinds them to the window of
 * destinations starting at _scroll. HandleInput moves _cursor, drags _scroll so the cursor stays
 * visible, then redraws. A missing OverworldScene.Player counts as zero money and zero badges
 * throughout.
 */
using System.Collections.Generic;
using Godot;
using TorvaNo.Data;
using TorvaNo.Overworld;

namespace TorvaNo.UI;

/// <summary>
/// Boat travel destination picker screen.
/// </summary>
public partial class BoatScreen : UIScreen
{
    /// <summary>
    /// A null list passed in becomes an empty one. _cursor indexes this list and _scroll is the
    /// first visible index; input handling keeps _scroll &lt;= _cursor &lt; _scroll + VisibleRows.
    /// </summary>
    private readonly List<BoatDestination> _destinations;
    private int _cursor;
    private int _scroll;
    private const int VisibleRows = 7;
    /// <summary>
    /// Rows are 20 px tall on a 22 px pitch, leaving a 2 px gap; the panel is 7 × 22 = 154 px high.
    /// </summary>
    private const int RowH = 22;

    public event System.Action<BoatDestination> DestinationSelected;

    public BoatScreen(List<BoatDestination> destinations)
    {
        _destinations = destinations ?? new List<BoatDestination>();
    }

    private readonly List<ColorRect> _rows = new();
    private readonly List<GoldLabel> _nameLabels = new();
    private readonly List<Label> _infoLabels = new();

    public override void OnPushed()
    {
        ApplyScreenBackground();
        int playerMoney = OverworldScene.Player?.Money ?? 0;
        CreateHeaderBar("BOAT ROUTES", $"${playerMoney:N0}");

        // List panel
        var listPanel = new Panel { Position = new Vector2(8, 40), Size = new Vector2(464, RowH * VisibleRows) };
        listPanel.AddThemeStyleboxOverride("panel", UITheme.CreatePanelStyle());
        listPanel.ClipContents = true;
        AddChild(listPanel);
        UITheme.AddGradientOverlay(listPanel, 0.03f);

        for (int i = 0; i < VisibleRows; i++)
        {
            // Rows are children of the screen, not the panel, so the panel's clipping does not
            // apply to them; they are only positioned over it.
            var row = new ColorRect { Position = new Vector2(8, 40 + i * RowH), Size = new Vector2(464, 20) };
            AddChild(row);
            _rows.Add(row);

            var nameLbl = new GoldLabel("", 11) { Position = new Vector2(6, 2) };
            row.AddChild(nameLbl);
            _nameLabels.Add(nameLbl);

            // The label is right-aligned in the row's last 180 px: x = 464 − 180 = 284, 174 px
            // wide.
            var infoLbl = new Label { Position = new Vector2(row.Size.X - 180, 2), Size = new Vector2(174, 18), HorizontalAlignment = HorizontalAlignment.Right };
            infoLbl.AddThemeFontSizeOverride("font_size", 9);
            row.AddChild(infoLbl);
            _infoLabels.Add(infoLbl);
        }

        CreateFooterHints("↑↓ Select   Z Board   X Cancel");

        // The message overlaps the first row slot, which RefreshList hides because there is no
        // data for it.
        if (_destinations.Count == 0)
        {
            var empty = UITheme.CreateLabel("No ferry routes available from here.", 10);
            empty.Position = new Vector2(12, 44);
            empty.AddThemeColorOverride("font_color", UITheme.TextDisabled);
            AddChild(empty);
        }

        RefreshList();
    }

    private void RefreshList()
    {
        int playerBadges = OverworldScene.Player?.TotalBadgeCount ?? 0;
        int playerMoney = OverworldScene.Player?.Money ?? 0;

        for (int i = 0; i < VisibleRows; i++)
        {
            // With _scroll = 3, the seven slots show items 3 to 9; slots past the end of the list
            // are hidden.
            int dataIdx = _scroll + i;
            if (dataIdx >= _destinations.Count)
            {
                _rows[i].Visible = false;
                continue;
            }
            _rows[i].Visible = true;

            var dest = _destinations[dataIdx];
            bool isCursor = dataIdx == _cursor;
            bool canAfford = playerMoney >= dest.Cost;
            bool hasBadges = playerBadges >= dest.MinBadges;
            bool available = canAfford && hasBadges;

            // The cursor row is blue when the route is usable and dull red when it is not, so the
            // selection stays visible either way.
            if (isCursor)
                _rows[i].Color = available ? UITheme.AccentBlue : new Color(0.35f, 0.25f, 0.25f);
            else
                _rows[i].Color = UITheme.PanelBgLight;

            _nameLabels[i].Text = dest.Name;
            _nameLabels[i].ProcessMode = available ? ProcessModeEnum.Inherit : ProcessModeEnum.Disabled;
            _nameLabels[i].AddThemeColorOverride("font_color", available ? UITheme.AccentGold : UITheme.TextDisabled);

            string costStr = $"${dest.Cost:N0}";
            string badgesStr = dest.MinBadges > 0 ? $"  [{dest.MinBadges} badges]" : "";
            string reason = "";
            // A missing badge requirement is reported ahead of a lack of funds.
            if (!hasBadges) reason = $"  (Need badges)";
            else if (!canAfford) reason = "  (No funds)";

            _infoLabels[i].Text = costStr + badgesStr + reason;
            _infoLabels[i].AddThemeColorOverride("font_color", available ? UITheme.TextPrimary : UITheme.TextDisabled);
        }
    }

    public override void HandleInput(InputEvent @event)
    {
        if (_destinations.Count == 0)
        {
            if (@event.IsActionPressed("cancel"))
                UIManager.Instance.PopScreen();
            return;
        }

        if (@event.IsActionPressed("move_up") && _cursor > 0)
        {
            _cursor--;
            if (_cursor < _scroll) _scroll = _cursor;
            RefreshList();
        }
        else if (@event.IsActionPressed("move_down") && _cursor < _destinations.Count - 1)
        {
            _cursor++;
            // With _scroll = 0, moving the cursor to 7 gives 7 >= 0 + 7, so _scroll becomes 7 − 7
            // + 1 = 1 and the rows show items 1 to 7.
            if (_cursor >= _scroll + VisibleRows) _scroll = _cursor - VisibleRows + 1;
            RefreshList();
        }
        else if (@event.IsActionPressed("interact"))
        {
            var dest = _destinations[_cursor];
            int playerBadges = OverworldScene.Player?.TotalBadgeCount ?? 0;
            int playerMoney = OverworldScene.Player?.Money ?? 0;

            // Boarding an unavailable route does nothing; the screen stays open.
            if (playerBadges < dest.MinBadges) return;
            if (playerMoney < dest.Cost) return;

            // With no player, money counts as 0, so only a route costing 0 or less gets this far
            // and nothing is charged.
            if (OverworldScene.Player != null)
                OverworldScene.Player.Money -= dest.Cost;

            // The fare is taken before listeners run, so a listener reading Money sees the balance
            // after payment. The screen closes first, so the sailing message a listener shows is
            // not the one popped.
            UIManager.Instance.PopScreen();
            DestinationSelected?.Invoke(dest);
        }
        else if (@event.IsActionPressed("cancel"))
        {
            UIManager.Instance.PopScreen();
        }
    }
}
