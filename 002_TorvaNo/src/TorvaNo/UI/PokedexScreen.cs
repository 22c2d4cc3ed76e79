/*
 * Shows every species sorted by id in a type-filterable list that scrolls through a fixed set of
 * ten reusable row widgets. On push the steps run in a set order: the player is fetched, the
 * species are loaded and filtered, the widgets are built, and the rows are filled. That order
 * matters because the header reads _player and RefreshList reads both _filteredList and the row
 * arrays. Input handlers change _cursorIndex, _scrollOffset or _filterIndex and then redraw.
 * Selecting a seen entry opens a detail screen with the whole filtered list and the cursor
 * position.
 */
using System.Collections.Generic;
using System.Linq;
using TorvaNo.Data;
using TorvaNo.Systems;
using Godot;

namespace TorvaNo.UI;

/// <summary>
/// Professional Pokédex screen with a scrollable list, filter, and status indicators.
/// </summary>
public partial class PokedexScreen : UIScreen
{
    /// <summary>
    /// Sets how many row widget sets exist and the list panel's height: 10 rows of 20 plus 8 of
    /// padding gives 208.
    /// </summary>
    private const int VisibleRows = 10;
    private const float RowHeight = 20f;

    private List<SpeciesData> _allSpecies;
    private List<SpeciesData> _filteredList;
    private PlayerData _player;

    private int _cursorIndex;
    private int _scrollOffset;
    private int _filterIndex; // 0 = ALL, 1+ = DaldedorType (0-indexed offset by 1)

    // UI nodes
    private Label _seenLabel;
    private Label _caughtLabel;
    private Label _filterLabel;
    private Panel _listPanel;
    /// <summary>
    /// These arrays run in parallel and are indexed by on-screen row, not by position in the list;
    /// RefreshList maps row i to list index _scrollOffset + i.
    /// </summary>
    private SelectionGlow[] _rowBgs;
    private TextureRect[] _rowIcons;
    private Label[] _rowStatus;
    private Label[] _rowNumbers;
    private Label[] _rowNames;
    private Label[] _rowType1;
    private Label[] _rowType2;

    /// <summary>
    /// There are 18 entries, with slot 0 meaning no filter. Left and right input cycle through them
    /// modulo the array length.
    /// </summary>
    private static readonly string[] FilterNames = {
        "ALL", "NORMAL", "FIRE", "WATER", "ELECTRIC", "GRASS",
        "ICE", "FIGHTING", "POISON", "GROUND", "FLYING",
        "PSYCHIC", "BUG", "ROCK", "GHOST", "DRAGON", "DARK", "STEEL"
    };

    // ————————————————————————
    // Lifecycle
    // ————————————————————————

    public override void OnPushed()
    {
        // This must be set before BuildUI, because BuildHeader calls UpdateHeaderLabels, which
        // reads the player's seen and caught totals.
        _player = TorvaNo.Overworld.OverworldScene.Player;
        LoadSpeciesList();
        ApplyFilter();
        BuildUI();
        RefreshList();
    }

    public override void TransitionIn()
    {
        // Alpha is forced to zero first so the tween always fades in from fully transparent over
        // 0.12 seconds.
        Modulate = new Color(1, 1, 1, 0);
        var tween = CreateTween();
        tween.TweenProperty(this, "modulate:a", 1f, 0.12f);
    }

    public override void TransitionOut()
    {
        var tween = CreateTween();
        tween.TweenProperty(this, "modulate:a", 0f, 0.08f);
    }

    public override void HandleInput(InputEvent @event)
    {
        if (@event.IsActionPressed("move_up"))
        {
            // The cursor stops at the top instead of wrapping, and the rows are redrawn only when
            // it actually moves.
            if (_cursorIndex > 0)
            {
                _cursorIndex--;
                EnsureCursorVisible();
                RefreshList();
            }
        }
        else if (@event.IsActionPressed("move_down"))
        {
            // On an empty filtered list Count - 1 is -1, so the cursor stays at 0 and nothing is
            // redrawn.
            if (_cursorIndex < _filteredList.Count - 1)
            {
                _cursorIndex++;
                EnsureCursorVisible();
                RefreshList();
            }
        }
        else if (@event.IsActionPressed("move_left"))
        {
            // Adding the length before the modulo keeps the result non-negative: from 0 it gives
            // (0 - 1 + 18) % 18 = 17, which wraps to the last type.
            _filterIndex = (_filterIndex - 1 + FilterNames.Length) % FilterNames.Length;
            // ApplyFilter resets the cursor and scroll to the top, so changing the filter always
            // shows the first matching entry.
            ApplyFilter();
            RefreshList();
            UpdateHeaderLabels();
        }
        else if (@event.IsActionPressed("move_right"))
        {
            _filterIndex = (_filterIndex + 1) % FilterNames.Length;
            ApplyFilter();
            RefreshList();
            UpdateHeaderLabels();
        }
        else if (@event.IsActionPressed("interact"))
        {
            // Open detail screen for the selected Daldedor
            if (_filteredList.Count > 0)
            {
                var species = _filteredList[_cursorIndex];
                // Unseen species cannot be opened; the press is ignored without feedback.
                if (_player.HasSeen(species.Id))
                {
                    // The detail screen receives the filtered list and the index, so it works
                    // within the current filter rather than the full list.
                    UIManager.Instance.PushScreen(new PokedexDetailScreen(_filteredList, _cursorIndex, _player));
                }
            }
        }
        else if (@event.IsActionPressed("cancel"))
        {
            UIManager.Instance.PopScreen();
        }
    }

    public override void OnBecameTop()
    {
        // The player's seen and caught state is read again so that the rows and totals show
        // current values when this screen is back on top.
        RefreshList();
        UpdateHeaderLabels();
    }

    // ————————————————————————
    // Data
    // ————————————————————————

    private void LoadSpeciesList()
    {
        // Sorting by Id keeps list order in step with the number column shown in each row.
        _allSpecies = DataManager.Instance.AllSpecies.OrderBy(s => s.Id).ToList();
    }

    private void ApplyFilter()
    {
        if (_filterIndex == 0)
        {
            // A new list is built, so later filtering never changes _allSpecies.
            _filteredList = new List<SpeciesData>(_allSpecies);
        }
        else
        {
            // FilterNames is one longer than the type list because slot 0 is ALL, so filter index
            // 1 maps to type value 0. This holds only while the names after ALL match the
            // DaldedorType declaration order.
            var filterType = (DaldedorType)(_filterIndex - 1);
            // Species with null Types are left out of every type filter; a species matches if the
            // type is in either of its slots.
            _filteredList = _allSpecies.Where(s =>
                s.Types != null && s.Types.Contains(filterType)).ToList();
        }
        // Resetting here keeps _cursorIndex valid for the new list. For example, with the cursor
        // at 40 and a filter that leaves 5 entries, it returns to 0.
        _cursorIndex = 0;
        _scrollOffset = 0;
    }

    private void EnsureCursorVisible()
    {
        // This scrolls by the least amount needed. With the scroll at 0 and the cursor moving to
        // 10, 10 >= 0 + 10, so the scroll becomes 10 - 10 + 1 = 1 and rows 1 to 10 are shown.
        if (_cursorIndex < _scrollOffset)
            _scrollOffset = _cursorIndex;
        else if (_cursorIndex >= _scrollOffset + VisibleRows)
            _scrollOffset = _cursorIndex - VisibleRows + 1;
    }

    // ————————————————————————
    // UI Construction
    // ————————————————————————

    private void BuildUI()
    {
        // The background is added first so the header, list and footer are drawn above it.
        ApplyScreenBackground();
        BuildHeader();
        BuildListArea();
        CreateFooterHints("↑↓ Navigate  Z Info  ←→ Filter  X Close");
    }

    private void BuildHeader()
    {
        // Title header with totals + filter
        var headerPanel = CreateHeaderBar("POKéDEX");

        // Positions are relative to the header panel, with the seen and caught counts side by
        // side.
        _seenLabel = UITheme.CreateLabel("", 8);
        _seenLabel.Position = new Vector2(110f, 7f);
        _seenLabel.AddThemeColorOverride("font_color", UITheme.TextSecondary);
        headerPanel.AddChild(_seenLabel);

        _caughtLabel = UITheme.CreateLabel("", 8);
        _caughtLabel.Position = new Vector2(190f, 7f);
        _caughtLabel.AddThemeColorOverride("font_color", UITheme.TextSecondary);
        headerPanel.AddChild(_caughtLabel);

        _filterLabel = UITheme.CreateLabel("", 8);
        // The label box starts at x 364 and is 90 wide, so the right-aligned text ends at x 454.
        _filterLabel.Position = new Vector2(364f, 7f);
        _filterLabel.HorizontalAlignment = HorizontalAlignment.Right;
        _filterLabel.Size = new Vector2(90f, 16f);
        headerPanel.AddChild(_filterLabel);

        UpdateHeaderLabels();
    }

    private void UpdateHeaderLabels()
    {
        _seenLabel.Text = $"Seen: {_player.DaldedorSeen}";
        _caughtLabel.Text = $"Caught: {_player.DaldedorCaught}";
        var filterText = _filterIndex == 0 ? "Type: ALL" : "Type: " + FilterNames[_filterIndex];
        _filterLabel.Text = filterText;

        if (_filterIndex > 0)
        {
            // This uses the same off-by-one mapping from filter index to type as ApplyFilter.
            var type = (DaldedorType)(_filterIndex - 1);
            _filterLabel.AddThemeColorOverride("font_color", GetTypeColor(type));
        }
        else
        {
            _filterLabel.AddThemeColorOverride("font_color", UITheme.TextSecondary);
        }
    }

    private void BuildListArea()
    {
        // List panel body
        _listPanel = CreateContentPanel(h: RowHeight * VisibleRows + 8f);

        _rowBgs = new SelectionGlow[VisibleRows];
        _rowIcons = new TextureRect[VisibleRows];
        _rowStatus = new Label[VisibleRows];
        _rowNumbers = new Label[VisibleRows];
        _rowNames = new Label[VisibleRows];
        _rowType1 = new Label[VisibleRows];
        _rowType2 = new Label[VisibleRows];

        // The highlight strip has a fixed width of 456, starts at x 4, and covers one row's
        // height.
        var glowSize = new Vector2(456f, RowHeight);
        for (int i = 0; i < VisibleRows; i++)
        {
            // Row i starts at 4 + 20·i, so the last row (i = 9) spans y 184 to 204 inside the
            // 208-high panel.
            float y = 4f + i * RowHeight;

            // Selection background strip
            _rowBgs[i] = new SelectionGlow(glowSize);
            _rowBgs[i].Position = new Vector2(4f, y);
            _rowBgs[i].Visible = false;
            _listPanel.AddChild(_rowBgs[i]);

            // Icon
            _rowIcons[i] = new TextureRect
            {
                Position     = new Vector2(6f, y),
                Size         = new Vector2(RowHeight, RowHeight),
                StretchMode  = TextureRect.StretchModeEnum.KeepAspectCentered,
            };
            // Nearest filtering keeps small sprite icons sharp instead of blurred when they are
            // scaled into the 20 by 20 box.
            _rowIcons[i].TextureFilter = CanvasItem.TextureFilterEnum.Nearest;
            // IgnoreSize stops the texture's own size from changing the rect, so every icon fits
            // the fixed row cell.
            _rowIcons[i].ExpandMode = TextureRect.ExpandModeEnum.IgnoreSize;
            _listPanel.AddChild(_rowIcons[i]);

            // Status marker (caught / seen / unseen)
            _rowStatus[i] = UITheme.CreateLabel("", 8);
            // The status marker sits at the same x as the icon, so it is drawn over the icon's
            // corner.
            _rowStatus[i].Position = new Vector2(6f, y + 1f);
            _listPanel.AddChild(_rowStatus[i]);

            // Number
            _rowNumbers[i] = UITheme.CreateLabel("", 10);
            _rowNumbers[i].Position = new Vector2(28f, y + 1f);
            _listPanel.AddChild(_rowNumbers[i]);

            // Name
            _rowNames[i] = UITheme.CreateLabel("", 10);
            _rowNames[i].Position = new Vector2(76f, y + 1f);
            _listPanel.AddChild(_rowNames[i]);

            // Type 1
            _rowType1[i] = UITheme.CreateLabel("", 8);
            _rowType1[i].Position = new Vector2(210f, y + 3f);
            _listPanel.AddChild(_rowType1[i]);

            // Type 2
            _rowType2[i] = UITheme.CreateLabel("", 8);
            _rowType2[i].Position = new Vector2(270f, y + 3f);
            _listPanel.AddChild(_rowType2[i]);
        }
    }

    private void RefreshList()
    {
        for (int i = 0; i < VisibleRows; i++)
        {
            // Row i on screen shows list entry _scrollOffset + i. Rows past the end of the
            // filtered list go to the blanking branch below.
            int listIdx = _scrollOffset + i;
            if (listIdx < _filteredList.Count)
            {
                var species = _filteredList[listIdx];
                bool caught = _player.HasCaught(species.Id);
                bool seen = _player.HasSeen(species.Id);
                bool isSelected = listIdx == _cursorIndex;

                // Selection highlight
                _rowBgs[i].Visible = isSelected;

                // Icon
                var cache = BattleSpriteCache.Instance;
                if (seen)
                {
                    // If no sprite cache exists, the null-conditional leaves the texture null.
                    _rowIcons[i].Texture = cache?.GetIcon(species.Id);
                    _rowIcons[i].Modulate = Colors.White;
                }
                else
                {
                    // Unseen species use icon id 0, dimmed and partly transparent, so their real
                    // sprite is never shown.
                    _rowIcons[i].Texture = cache?.GetIcon(0); // placeholder
                    _rowIcons[i].Modulate = new Color(0.4f, 0.4f, 0.5f, 0.6f);
                }
                _rowIcons[i].Visible = true;

                // Status marker
                if (caught)
                {
                    // Caught is tested before seen, so a caught species always gets the filled
                    // marker.
                    _rowStatus[i].Text = "●";
                    _rowStatus[i].AddThemeColorOverride("font_color", UITheme.CursorColor);
                }
                else if (seen)
                {
                    _rowStatus[i].Text = "○";
                    _rowStatus[i].AddThemeColorOverride("font_color", UITheme.TextSecondary);
                }
                else
                {
                    _rowStatus[i].Text = "";
                }

                // Number
                _rowNumbers[i].Text = $"#{species.Id:D3}";
                _rowNumbers[i].AddThemeColorOverride("font_color", seen ? UITheme.TextPrimary : UITheme.TextDisabled);

                // Name
                if (seen)
                {
                    _rowNames[i].Text = species.Name;
                    _rowNames[i].AddThemeColorOverride("font_color", UITheme.TextPrimary);
                }
                else
                {
                    _rowNames[i].Text = "----------";
                    _rowNames[i].AddThemeColorOverride("font_color", UITheme.TextSecondary);
                }

                // Types
                if (seen && species.Types != null && species.Types.Length > 0)
                {
                    var t1 = species.Types[0];
                    _rowType1[i].Text = t1.ToString().ToUpper();
                    _rowType1[i].AddThemeColorOverride("font_color", GetTypeColor(t1));
                    _rowType1[i].Visible = true;

                    if (species.Types.Length > 1)
                    {
                        var t2 = species.Types[1];
                        _rowType2[i].Text = t2.ToString().ToUpper();
                        _rowType2[i].AddThemeColorOverride("font_color", GetTypeColor(t2));
                        _rowType2[i].Visible = true;
                    }
                    else
                    {
                        _rowType2[i].Visible = false;
                    }
                }
                else
                {
                    _rowType1[i].Visible = false;
                    _rowType2[i].Visible = false;
                }
            }
            else
            {
                // Unused rows are cleared fully so that entries from a longer list shown earlier
                // do not stay visible after filtering or scrolling.
                _rowBgs[i].Visible = false;
                _rowIcons[i].Visible = false;
                _rowStatus[i].Text = "";
                _rowNumbers[i].Text = "";
                _rowNames[i].Text = "";
                _rowType1[i].Visible = false;
                _rowType2[i].Visible = false;
            }
        }
    }

    // ————————————————————————
    // Helpers
    // ————————————————————————

    private static Color GetTypeColor(DaldedorType type) => TypeColors.Get(type);
}
