/*
 * Runs the PC box screen as a state machine in which _state picks which input handler runs, and
 * every handler ends by returning to Browse or entering another menu state. Box slots are read and
 * written through the player's BoxStorage for the current box, and party slots through the
 * player's Party list. Moving a creature is a two-step hold and place: pick-up removes it from its
 * slot and records where it came from, and placing it or cancelling uses that record to put any
 * displaced creature back. Each change to the data is followed by a RefreshAll that redraws the
 * header, grid, party row, cursor and info panel from storage, and changes to the party also
 * refresh the overworld follower.
 */
using System;
using System.Linq;
using Godot;
using TorvaNo.Data;
using TorvaNo.Overworld;
using TorvaNo.Systems;

namespace TorvaNo.UI;

/// <summary>
/// PC Box Manager — proper themed UIScreen with 18-box storage, party row,
/// info panel, holding mode, context menus, release, filtering, sorting.
/// </summary>
public partial class PCBoxScreen : UIScreen
{
    // Grid constants
    private const int Cols = 6;
    /// <summary>
    /// Cursor rows 0 to BoxRows-1 are box rows and row BoxRows (5) is the party row, so this
    /// constant is also the party row index.
    /// </summary>
    private const int BoxRows = 5;
    /// <summary>
    /// One cell pitch in pixels. The cursor, grid cells and party slots all compute x as GridX +
    /// col * CellW, which keeps them aligned column for column.
    /// </summary>
    private const int CellW = 36;
    private const int CellH = 28;
    private const float GridX = 8f;
    private const float GridY = 40f;
    private const float InfoX = 234f;
    private const float InfoY = 40f;
    private const float InfoW = 238f;
    /// <summary>
    /// Top edge of the party row. Box rows end at GridY + 5 * CellH = 180, which leaves a six-pixel
    /// gap.
    /// </summary>
    private const float PartyY = 186f;
    /// <summary>
    /// Number of rows the type-filter list shows at once. The list holds every DaldedorType plus
    /// CANCEL, so it scrolls when that total exceeds eight.
    /// </summary>
    private const int TypeMenuVisible = 8;

    // State
    private enum BoxState { Browse, Holding, Options, SortMenu, FilterMenu, TypeFilter, ConfirmRelease }
    /// <summary>
    /// Picks the handler in HandleInput. Browse and Holding move the grid cursor, and the other
    /// states drive the single shared popup menu.
    /// </summary>
    private BoxState _state;
    private int _cursorCol;
    private int _cursorRow; // 0-4 = box rows, 5 = party row
    /// <summary>
    /// Zero-based index of the box shown. Every grid read and write through GetGridDaldedor and
    /// SetGridDaldedor uses it.
    /// </summary>
    private int _currentBox;

    // Holding
    private DaldedorInstance _heldDaldedor;
    /// <summary>
    /// The origin box is stored separately from _currentBox so that PutBack returns a creature to
    /// the box it came from even after Q/E switched boxes while holding.
    /// </summary>
    private int _heldFromBox;
    private int _heldFromCol;
    private int _heldFromRow; // >=5 = party

    // Filter
    private string _filterMode = "all"; // all, type, perfect, zero
    /// <summary>
    /// Only read when _filterMode is "type". The other modes set it to null.
    /// </summary>
    private DaldedorType? _filterType;

    // Menu
    private int _menuIndex;
    /// <summary>
    /// First item index shown in the popup menu. It stays 0 for every menu except the scrolling
    /// type list.
    /// </summary>
    private int _menuScroll;
    private static readonly string[] SortOptions = { "Dex Number", "Name (A-Z)", "Level", "Type", "Best IVs", "Worst IVs", "CANCEL" };
    private static readonly string[] FilterOptions = { "Show All", "By Type...", "Perfect IVs", "Zero IVs", "CANCEL" };
    private static readonly string[] ContextOptions = { "MOVE", "SUMMARY", "RELEASE", "CANCEL" };
    private static readonly string[] PartyContextOptions = { "MOVE", "SUMMARY", "CANCEL" };
    private static readonly string[] ReleaseConfirmOptions = { "Yes", "No" };
    private static readonly DaldedorType[] AllTypes = (DaldedorType[])Enum.GetValues(typeof(DaldedorType));

    // UI references
    private ColorRect[,] _cellBgs;
    /// <summary>
    /// Arrays are indexed [col, row] to match the Cols x BoxRows grid built in BuildGrid.
    /// </summary>
    private TextureRect[,] _cellSprites;
    private ColorRect[] _partyBgs;
    private TextureRect[] _partySprites;
    private ColorRect _cursorRect;
    private GoldLabel _boxNameLabel;
    private Label _countLabel;
    private Label _hintsLabel;
    private Panel _infoPanel;
    private TextureRect _infoSprite;
    private Label _infoName;
    private GoldLabel _infoLevel;
    private Label _infoTypes;
    private Label _infoNature;
    private Label _infoAbility;
    private Label _infoStats;
    private Label _infoIVs;
    private Label _infoIVTotal;
    private Label _infoHeld;
    private Label _infoStatus;
    private Panel _menuPanel;
    private Label[] _menuLabels;
    private MenuCursor _menuCursor;
    private Label _filterLabel;

    // =============================================
    // LIFECYCLE
    // =============================================

    public override void OnPushed()
    {
        // The build must come first, because RefreshAll writes into the labels and rects that
        // BuildUI creates.
        BuildUI();
        RefreshAll();
    }

    /// <summary>
    /// Hides the grid cursor while another screen, such as the summary screen, sits on top.
    /// </summary>
    public override void OnCoveredByAnother()
    {
        _cursorRect.Visible = false;
    }

    /// <summary>
    /// Data may have changed while another screen was on top, so everything is redrawn from
    /// storage.
    /// </summary>
    public override void OnBecameTop()
    {
        _cursorRect.Visible = true;
        RefreshAll();
    }

    public override void TransitionIn()
    {
        // Starts fully transparent, then a tween fades alpha to 1 over 0.12 seconds.
        Modulate = new Color(1, 1, 1, 0);
        CreateTween().TweenProperty(this, "modulate:a", 1f, 0.12f);
    }

    public override void TransitionOut()
    {
        CreateTween().TweenProperty(this, "modulate:a", 0f, 0.08f);
    }

    // =============================================
    // INPUT
    // =============================================

    public override void HandleInput(InputEvent @event)
    {
        // Q/E/Tab/F shortcuts in browse and holding mode
        if (@event is InputEventKey keyEvent && keyEvent.Pressed)
        {
            // Box switching works while holding so a creature can be carried to another box. Sort
            // and filter are limited to Browse so no menu opens with a creature in hand. Each
            // shortcut returns early so the key is not also handled as an action below.
            if (_state == BoxState.Browse || _state == BoxState.Holding)
            {
                if (keyEvent.PhysicalKeycode == Key.Q) { SwitchBox(-1); return; }
                if (keyEvent.PhysicalKeycode == Key.E) { SwitchBox(1); return; }
                if (keyEvent.PhysicalKeycode == Key.Tab && _state == BoxState.Browse)
                {
                    OpenSortMenu();
                    return;
                }
                if (keyEvent.PhysicalKeycode == Key.F && _state == BoxState.Browse)
                {
                    OpenFilterMenu();
                    return;
                }
            }
        }

        // Exactly one handler runs per event, chosen by the current state. A key used as a
        // shortcut above never reaches this point.
        switch (_state)
        {
            case BoxState.Browse:    HandleBrowseInput(@event); break;
            case BoxState.Holding:   HandleHoldingInput(@event); break;
            case BoxState.Options:   HandleOptionsInput(@event); break;
            case BoxState.SortMenu:  HandleSortMenuInput(@event); break;
            case BoxState.FilterMenu: HandleFilterMenuInput(@event); break;
            case BoxState.TypeFilter: HandleTypeFilterInput(@event); break;
            case BoxState.ConfirmRelease: HandleConfirmReleaseInput(@event); break;
        }
    }

    /// <summary>
    /// Interact on an empty slot does nothing, so the options menu only ever opens over an occupied
    /// box cell or party slot.
    /// </summary>
    private void HandleBrowseInput(InputEvent @event)
    {
        if (@event.IsActionPressed("move_up"))    { MoveCursor(0, -1); return; }
        if (@event.IsActionPressed("move_down"))  { MoveCursor(0, 1); return; }
        if (@event.IsActionPressed("move_left"))  { MoveCursor(-1, 0); return; }
        if (@event.IsActionPressed("move_right")) { MoveCursor(1, 0); return; }

        if (@event.IsActionPressed("interact"))
        {
            if (GetAtCursor() != null)
            {
                ShowOptions();
            }
            return;
        }

        if (@event.IsActionPressed("cancel"))
        {
            // If holding something, cancel the hold
            if (_heldDaldedor != null) { CancelHold(); }
            // Cancel in Browse closes the whole PC screen.
            UIManager.Instance.PopScreen();
        }
    }

    /// <summary>
    /// Unlike Browse, cancel here returns the held creature and stays on the screen rather than
    /// closing it.
    /// </summary>
    private void HandleHoldingInput(InputEvent @event)
    {
        if (@event.IsActionPressed("move_up"))    { MoveCursor(0, -1); return; }
        if (@event.IsActionPressed("move_down"))  { MoveCursor(0, 1); return; }
        if (@event.IsActionPressed("move_left"))  { MoveCursor(-1, 0); return; }
        if (@event.IsActionPressed("move_right")) { MoveCursor(1, 0); return; }
        if (@event.IsActionPressed("interact"))   { PlaceDaldedor(); return; }
        if (@event.IsActionPressed("cancel"))     { CancelHold(); return; }
    }

    // =============================================
    // OPTIONS MENU
    // =============================================

    private void ShowOptions()
    {
        // Party slots get the shorter menu without RELEASE. The cursor cannot move while Options
        // is open, so HandleOptionsInput rebuilds the same list from the same row.
        bool isParty = _cursorRow >= BoxRows;
        var options = isParty ? PartyContextOptions : ContextOptions;
        _state = BoxState.Options;
        _menuIndex = 0;
        ShowMenu(options);
    }

    /// <summary>
    /// Up and down wrap around. With four box options, going up from index 0 gives (0 - 1 + 4) % 4
    /// = 3, the CANCEL row.
    /// </summary>
    private void HandleOptionsInput(InputEvent @event)
    {
        bool isParty = _cursorRow >= BoxRows;
        var options = isParty ? PartyContextOptions : ContextOptions;

        if (@event.IsActionPressed("move_up"))
        {
            _menuIndex = (_menuIndex - 1 + options.Length) % options.Length;
            UpdateMenu();
            return;
        }
        if (@event.IsActionPressed("move_down"))
        {
            _menuIndex = (_menuIndex + 1) % options.Length;
            UpdateMenu();
            return;
        }
        if (@event.IsActionPressed("interact"))
        {
            // Choices are matched by their label text, so renaming an entry in ContextOptions or
            // PartyContextOptions also requires changing the case labels below.
            string choice = options[_menuIndex];
            HideMenu();

            switch (choice)
            {
                case "MOVE":
                    PickUpDaldedor();
                    break;
                case "SUMMARY":
                    var daldedor = GetAtCursor();
                    if (daldedor != null)
                    {
                        // The summary screen is pushed on top of this one, and OnBecameTop redraws
                        // when it is popped.
                        UIManager.Instance.PushScreen(new DaldedorSummaryScreen(daldedor));
                    }
                    _state = BoxState.Browse;
                    break;
                case "RELEASE":
                    // ReleaseDaldedor either opens the Yes/No confirm menu or falls back to
                    // Browse.
                    ReleaseDaldedor();
                    break;
                case "CANCEL":
                    _state = BoxState.Browse;
                    break;
            }
            return;
        }
        if (@event.IsActionPressed("cancel"))
        {
            HideMenu();
            _state = BoxState.Browse;
        }
    }

    // =============================================
    // SORT MENU
    // =============================================

    private void OpenSortMenu()
    {
        // _menuIndex is reset before ShowMenu because UpdateMenu places the menu cursor from it.
        _state = BoxState.SortMenu;
        _menuIndex = 0;
        ShowMenu(SortOptions);
    }

    /// <summary>
    /// Menu indices map straight onto the cases in ApplySort, with index 6 being CANCEL.
    /// </summary>
    private void HandleSortMenuInput(InputEvent @event)
    {
        if (@event.IsActionPressed("move_up"))
        {
            _menuIndex = (_menuIndex - 1 + SortOptions.Length) % SortOptions.Length;
            UpdateMenu();
            return;
        }
        if (@event.IsActionPressed("move_down"))
        {
            _menuIndex = (_menuIndex + 1) % SortOptions.Length;
            UpdateMenu();
            return;
        }
        if (@event.IsActionPressed("interact"))
        {
            HideMenu();
            // SortOptions.Length - 1 is 6, the CANCEL index, so only indices 0 to 5 reach
            // ApplySort.
            if (_menuIndex < SortOptions.Length - 1) // Not CANCEL
            {
                ApplySort(_menuIndex);
            }
            _state = BoxState.Browse;
            return;
        }
        if (@event.IsActionPressed("cancel"))
        {
            HideMenu();
            _state = BoxState.Browse;
        }
    }

    // =============================================
    // FILTER MENU
    // =============================================

    private void OpenFilterMenu()
    {
        // Shares the popup panel with the other menus, so only one menu can be open at a time.
        _state = BoxState.FilterMenu;
        _menuIndex = 0;
        ShowMenu(FilterOptions);
    }

    /// <summary>
    /// The choice is decided by menu position, so the cases below must follow the order of
    /// FilterOptions.
    /// </summary>
    private void HandleFilterMenuInput(InputEvent @event)
    {
        if (@event.IsActionPressed("move_up"))
        {
            _menuIndex = (_menuIndex - 1 + FilterOptions.Length) % FilterOptions.Length;
            UpdateMenu();
            return;
        }
        if (@event.IsActionPressed("move_down"))
        {
            _menuIndex = (_menuIndex + 1) % FilterOptions.Length;
            UpdateMenu();
            return;
        }
        if (@event.IsActionPressed("interact"))
        {
            HideMenu();
            switch (_menuIndex)
            {
                case 0: // Show All
                    _filterMode = "all"; _filterType = null;
                    _state = BoxState.Browse; RefreshAll(); break;
                case 1: // By Type
                    _state = BoxState.TypeFilter; _menuIndex = 0; _menuScroll = 0;
                    ShowTypeMenu(); break;
                case 2: // Perfect IVs
                    _filterMode = "perfect"; _filterType = null;
                    _state = BoxState.Browse; RefreshAll(); break;
                case 3: // Zero IVs
                    _filterMode = "zero"; _filterType = null;
                    _state = BoxState.Browse; RefreshAll(); break;
                case 4: // CANCEL
                    _state = BoxState.Browse; break;
            }
            return;
        }
        if (@event.IsActionPressed("cancel"))
        {
            HideMenu();
            _state = BoxState.Browse;
        }
    }

    /// <summary>
    /// Builds one menu entry per enum value, in enum order, and ends with CANCEL.
    /// HandleTypeFilterInput relies on that order when it maps an index back into AllTypes.
    /// </summary>
    private void ShowTypeMenu()
    {
        var typeNames = AllTypes.Select(t => t.ToString()).Append("CANCEL").ToArray();
        ShowMenu(typeNames, visibleCount: TypeMenuVisible);
    }

    /// <summary>
    /// Changing the filter never moves or removes a creature. It only changes how grid cells are
    /// dimmed.
    /// </summary>
    private void HandleTypeFilterInput(InputEvent @event)
    {
        // The type list is every DaldedorType followed by CANCEL, so index AllTypes.Length means
        // CANCEL.
        int total = AllTypes.Length + 1; // +1 for CANCEL

        // Wraps at both ends. With ten types the total is 11, so moving up from 0 gives 10,
        // CANCEL, and moving down from 10 gives 0.
        if (@event.IsActionPressed("move_up") || @event.IsActionPressed("move_down"))
        {
            _menuIndex += @event.IsActionPressed("move_up") ? -1 : 1;
            if (_menuIndex < 0) _menuIndex = total - 1;
            if (_menuIndex >= total) _menuIndex = 0;
            // Must run before UpdateMenu so the labels are drawn from the adjusted scroll offset.
            ClampMenuScroll(total, TypeMenuVisible);
            UpdateMenu();
            return;
        }
        if (@event.IsActionPressed("interact"))
        {
            HideMenu();
            // Picking CANCEL leaves the previous filter in place, but the screen still refreshes.
            if (_menuIndex < AllTypes.Length)
            {
                _filterMode = "type";
                _filterType = AllTypes[_menuIndex];
            }
            _state = BoxState.Browse;
            RefreshAll();
            return;
        }
        if (@event.IsActionPressed("cancel"))
        {
            HideMenu();
            _state = BoxState.Browse;
        }
    }

    // =============================================
    // CURSOR & NAVIGATION
    // =============================================

    private void MoveCursor(int dc, int dr)
    {
        // The cursor may move one row past the last box row, onto the party row.
        int maxRow = BoxRows; // 0-4 box rows + 5 party row
        int newCol = _cursorCol + dc;
        int newRow = _cursorRow + dr;

        // Wrap columns
        if (newCol < 0) newCol = Cols - 1;
        // Columns wrap, so moving right from column 5 lands on column 0. Rows clamp instead of
        // wrapping.
        if (newCol >= Cols) newCol = 0;

        // Clamp rows
        if (newRow < 0) newRow = 0;
        // Row 5 is the lowest reachable position, so moving down from the party row does nothing.
        if (newRow > maxRow) newRow = maxRow;

        // Clamp column for party row
        if (newRow == BoxRows)
        {
            // A missing player or party counts as zero members.
            int partyCount = OverworldScene.Player?.Party?.Count ?? 0;
            // Keeps the cursor on an occupied party slot. With 3 members, moving down from column
            // 5 lands on column 2. With an empty party, column 0 is kept.
            int maxPartyCol = Math.Max(partyCount - 1, 0);
            // When holding and landing empty, allow one-past-end to place
            if (_state == BoxState.Holding && partyCount < GameConstants.MaxPartySize)
                maxPartyCol = partyCount;
            // While holding with 3 members and room left, the limit becomes 3, the first empty
            // slot, where PlaceDaldedor appends.
            if (newCol > maxPartyCol) newCol = maxPartyCol;
        }

        _cursorCol = newCol;
        _cursorRow = newRow;

        RefreshCursor();
        RefreshInfoPanel();
    }

    /// <summary>
    /// Wraps in both directions. With BoxCount boxes, going back from box 0 gives BoxCount - 1. The
    /// cursor position is kept.
    /// </summary>
    private void SwitchBox(int direction)
    {
        _currentBox = (_currentBox + direction + BoxStorage.BoxCount) % BoxStorage.BoxCount;
        RefreshAll();
    }

    // =============================================
    // HOLD / PLACE / RELEASE
    // =============================================

    private void PickUpDaldedor()
    {
        // Reached only through the MOVE option, after the options menu confirmed a creature at the
        // cursor.
        var party = OverworldScene.Player?.Party;
        var daldedor = GetAtCursor();
        if (daldedor == null) return;

        // Prevent removing last party member
        bool isParty = _cursorRow >= BoxRows;
        // A party of one cannot be picked from, so at least one member always stays in the party.
        if (isParty && party != null && party.Count <= 1) return;

        _heldDaldedor = daldedor;
        _heldFromBox = _currentBox;
        _heldFromCol = _cursorCol;
        _heldFromRow = _cursorRow;

        // Remove from position
        if (!isParty)
        {
            // The box slot is cleared in the current box, which is also the box stored in
            // _heldFromBox.
            SetGridDaldedor(_cursorCol, _cursorRow, null);
        }
        else
        {
            // RemoveAt shifts later members left. PutBack uses the recorded column as an insert
            // position, which restores the original order.
            if (party != null && _cursorCol < party.Count)
                party.RemoveAt(_cursorCol);
        }

        _state = BoxState.Holding;

        // Refresh party follower immediately
        OverworldScene.RefreshFollower();
        // The grid redraws without the picked-up creature, while the info panel shows the held one
        // through _heldDaldedor.
        RefreshAll();
    }

    /// <summary>
    /// Places the held creature at the cursor. An occupied target is swapped back to the origin,
    /// and a full party with the cursor past its end leaves the hold in place.
    /// </summary>
    private void PlaceDaldedor()
    {
        if (_heldDaldedor == null) return;

        var party = OverworldScene.Player?.Party;
        var box = OverworldScene.Player?.Box;
        var targetDaldedor = GetAtCursor(); // Might be null (empty) or occupied

        // Decided by cursor row. Box targets go to the current box, which may differ from the
        // origin box.
        bool placingInParty = _cursorRow >= BoxRows;

        if (!placingInParty)
        {
            // Placing into grid
            SetGridDaldedor(_cursorCol, _cursorRow, _heldDaldedor);
            // If target was occupied, swap it to held position
            if (targetDaldedor != null)
            {
                // A swapped-out creature goes to the held creature's origin. If that origin was a
                // party slot, it is inserted into the party at the recorded index.
                PutBack(targetDaldedor);
            }
        }
        else
        {
            // Placing into party
            if (party != null)
            {
                if (_cursorCol < party.Count)
                {
                    // Insert at position, swap if occupied
                    var replaced = party[_cursorCol];
                    // Example: pick up A from party [A,B,C], leaving [B,C]. Placing it on index 1
                    // gives [B,A], and PutBack inserts C at min(0, 2) = 0, giving [C,B,A].
                    party[_cursorCol] = _heldDaldedor;
                    PutBack(replaced);
                }
                else if (party.Count < GameConstants.MaxPartySize)
                {
                    // Append to end
                    party.Add(_heldDaldedor);
                }
                else
                {
                    // The party is full and the cursor is past its end, so nothing changes and the
                    // screen stays in Holding.
                    return; // Party full
                }
            }
        }

        // Only cleared after a successful placement, so a failed placement keeps the creature in
        // hand.
        _heldDaldedor = null;
        _state = BoxState.Browse;
        OverworldScene.RefreshFollower();
        RefreshAll();
    }

    /// <summary>
    /// Returns the held creature to where it was picked up and goes back to Browse. Does nothing
    /// when nothing is held.
    /// </summary>
    private void CancelHold()
    {
        if (_heldDaldedor == null) return;
        PutBack(_heldDaldedor);
        _heldDaldedor = null;
        _state = BoxState.Browse;
        OverworldScene.RefreshFollower();
        RefreshAll();
    }

    /// <summary>
    /// Writes to the recorded origin, using box coordinates when the origin row is a box row and a
    /// party insert otherwise.
    /// </summary>
    private void PutBack(DaldedorInstance pkmn)
    {
        // Rows below BoxRows mean the creature came from a box slot, in the box stored at pick-up
        // time.
        if (_heldFromRow < BoxRows)
        {
            var box = OverworldScene.Player?.Box;
            box?.Set(_heldFromBox, _heldFromCol, _heldFromRow, pkmn);
        }
        else
        {
            var party = OverworldScene.Player?.Party;
            if (party != null)
            {
                // The index is clamped because the party may have shrunk since pick-up. Example:
                // origin index 4 with 2 members left inserts at position 2, the end.
                int insertAt = Math.Min(_heldFromCol, party.Count);
                party.Insert(insertAt, pkmn);
            }
        }
    }

    /// <summary>
    /// Reached from the options menu. It either opens the confirm menu or returns to Browse without
    /// a change.
    /// </summary>
    private void ReleaseDaldedor()
    {
        if (GetAtCursor() == null)
        {
            _state = BoxState.Browse;
            return;
        }

        // The party context menu has no RELEASE entry, and this check also refuses the party row
        // if it is ever reached.
        if (_cursorRow >= BoxRows)
        {
            // Can't release party members directly — move to box first
            _state = BoxState.Browse;
            return;
        }

        _state = BoxState.ConfirmRelease;
        // Index 1 is "No". ShowMenu then draws the cursor on that second row, so a quick confirm
        // does not release.
        _menuIndex = 1; // Default to "No"
        ShowMenu(ReleaseConfirmOptions);
    }

    /// <summary>
    /// Up and down wrap over the two entries. Only interact on index 0 changes any data.
    /// </summary>
    private void HandleConfirmReleaseInput(InputEvent @event)
    {
        if (@event.IsActionPressed("move_up"))
        {
            _menuIndex = (_menuIndex - 1 + ReleaseConfirmOptions.Length) % ReleaseConfirmOptions.Length;
            UpdateMenu();
            return;
        }
        if (@event.IsActionPressed("move_down"))
        {
            _menuIndex = (_menuIndex + 1) % ReleaseConfirmOptions.Length;
            UpdateMenu();
            return;
        }
        if (@event.IsActionPressed("interact"))
        {
            HideMenu();
            // The slot is read again before clearing, so an empty slot releases nothing.
            if (_menuIndex == 0) // Yes
            {
                var daldedor = GetAtCursor();
                if (daldedor != null)
                {
                    // The slot in the current box is set to null and the creature is dropped from
                    // storage.
                    SetGridDaldedor(_cursorCol, _cursorRow, null);
                    // The box number is logged one-based, matching the header's fallback name "BOX
                    // n".
                    GD.Print($"Released {daldedor.DisplayName} from box {_currentBox + 1}");
                }
            }
            _state = BoxState.Browse;
            RefreshAll();
            return;
        }
        if (@event.IsActionPressed("cancel"))
        {
            HideMenu();
            _state = BoxState.Browse;
        }
    }

    // =============================================
    // SORT / FILTER
    // =============================================

    private void ApplySort(int criteria)
    {
        // Sorts only the current box. The comparison below is handed to BoxStorage.Sort, which
        // applies it to that box.
        var box = OverworldScene.Player?.Box;
        if (box == null) return;

        // criteria is the SortOptions index: 0 dex, 1 name, 2 level, 3 first type, 4 best IVs, 5
        // worst IVs.
        box.Sort(_currentBox, (a, b) =>
        {
            switch (criteria)
            {
                // Dex number and name are ascending. Names compare case-insensitively by ordinal,
                // so "abc" and "ABC" tie.
                case 0: return a.SpeciesDexNumber.CompareTo(b.SpeciesDexNumber);
                case 1: return string.Compare(a.DisplayName, b.DisplayName, StringComparison.OrdinalIgnoreCase);
                // The arguments are reversed for descending order, so a level 50 creature comes
                // before a level 5 one. Case 4 uses the same reversal for the highest IV total
                // first.
                case 2: return b.Level.CompareTo(a.Level); // Highest first
                // Only the first type is compared, in enum order. Secondary types do not affect
                // the order.
                case 3: return a.Types[0].CompareTo(b.Types[0]);
                case 4: return BoxStorage.TotalIVs(b).CompareTo(BoxStorage.TotalIVs(a));
                case 5: return BoxStorage.TotalIVs(a).CompareTo(BoxStorage.TotalIVs(b));
                default: return 0;
            }
        });

        RefreshAll();
    }

    // =============================================
    // HELPER: Get daldedor at cursor
    // =============================================

    private DaldedorInstance GetAtCursor()
    {
        // Returns the creature under the cursor from the current box for rows 0 to 4, and from the
        // party list for row 5.
        if (_cursorRow < BoxRows)
            return GetGridDaldedor(_cursorCol, _cursorRow);
        else
        {
            var party = OverworldScene.Player?.Party;
            if (party == null || _cursorCol >= party.Count) return null;
            return party[_cursorCol];
        }
    }

    /// <summary>
    /// Reads always target the current box, so callers pass only column and row.
    /// </summary>
    private DaldedorInstance GetGridDaldedor(int col, int row)
    {
        var box = OverworldScene.Player?.Box;
        return box?.Get(_currentBox, col, row);
    }

    /// <summary>
    /// Passing null empties the slot. Pick-up and release both rely on this.
    /// </summary>
    private void SetGridDaldedor(int col, int row, DaldedorInstance pkmn)
    {
        var box = OverworldScene.Player?.Box;
        box?.Set(_currentBox, col, row, pkmn);
    }

    // =============================================
    // FILTERING
    // =============================================

    private bool PassesFilter(DaldedorInstance p)
    {
        // Empty slots count as passing, so they are never dimmed.
        if (p == null) return true;
        // Any mode other than the three named here, including "all", lets every creature pass.
        switch (_filterMode)
        {
            case "type":
                return _filterType.HasValue && p.Types.Contains(_filterType.Value);
            case "perfect":
                return BoxStorage.HasPerfectIV(p);
            case "zero":
                return BoxStorage.HasZeroIV(p);
            default:
                return true;
        }
    }

    // =============================================
    // REFRESH all display components
    // =============================================

    private void RefreshAll()
    {
        // Order does not matter for correctness. Each step reads storage and state directly, not
        // results from the previous step.
        RefreshHeader();
        RefreshGrid();
        RefreshPartyRow();
        RefreshCursor();
        RefreshInfoPanel();
    }

    /// <summary>
    /// The header is redrawn on every RefreshAll, so box name, count and filter text follow box
    /// switches and changes right away.
    /// </summary>
    private void RefreshHeader()
    {
        var box = OverworldScene.Player?.Box;
        // Falls back to a one-based "BOX n" label when no player box exists.
        _boxNameLabel.Text = box?.BoxNames[_currentBox] ?? $"BOX {_currentBox + 1}";
        // Counts creatures in the current box, shown against the fixed SlotsPerBox capacity.
        int count = box?.Count(_currentBox) ?? 0;
        _countLabel.Text = $"{count}/{BoxStorage.SlotsPerBox}";

        // The "all" mode maps to an empty string, which hides the filter text.
        _filterLabel.Text = _filterMode switch
        {
            "type" => $"Filter: {_filterType}",
            "perfect" => "Filter: Perfect IVs",
            "zero" => "Filter: Zero IVs",
            _ => ""
        };
    }

    /// <summary>
    /// Redraws all 30 cells of the current box. Filtering changes only appearance here, and
    /// navigation and placement ignore it.
    /// </summary>
    private void RefreshGrid()
    {
        var cache = BattleSpriteCache.Instance;
        for (int r = 0; r < BoxRows; r++)
        {
            for (int c = 0; c < Cols; c++)
            {
                var p = GetGridDaldedor(c, r);
                if (p != null)
                {
                    // A cell's background is the colour of the creature's first type.
                    _cellBgs[c, r].Color = GetTypeColor(p.Types[0]);
                    var tex = cache?.GetFrontSprite(p.SpeciesDexNumber);
                    _cellSprites[c, r].Texture = tex;
                    _cellSprites[c, r].Visible = true;

                    // Failing creatures stay visible at 30 percent opacity rather than being
                    // hidden, so they can still be selected and moved.
                    bool passes = PassesFilter(p);
                    // Both the background and the sprite are dimmed so the cell fades as a whole.
                    // Empty cells reset the background's modulate below.
                    _cellBgs[c, r].Modulate = passes ? Colors.White : new Color(1, 1, 1, 0.3f);
                    _cellSprites[c, r].Modulate = passes ? Colors.White : new Color(1, 1, 1, 0.3f);
                }
                else
                {
                    _cellBgs[c, r].Color = UITheme.PanelBgLight;
                    _cellSprites[c, r].Texture = null;
                    _cellSprites[c, r].Visible = false;
                    _cellBgs[c, r].Modulate = Colors.White;
                }
            }
        }
    }

    /// <summary>
    /// Party slots are never dimmed by the filter.
    /// </summary>
    private void RefreshPartyRow()
    {
        var party = OverworldScene.Player?.Party;
        var cache = BattleSpriteCache.Instance;

        // Six slots are used here, matching the fixed arrays built in BuildPartyRow.
        for (int i = 0; i < 6; i++)
        {
            if (party != null && i < party.Count)
            {
                var p = party[i];
                _partyBgs[i].Color = GetTypeColor(p.Types[0]);
                var tex = cache?.GetFrontSprite(p.SpeciesDexNumber);
                _partySprites[i].Texture = tex;
                _partySprites[i].Visible = true;
            }
            else
            {
                _partyBgs[i].Color = UITheme.PanelBg;
                _partySprites[i].Texture = null;
                _partySprites[i].Visible = false;
            }
        }
    }

    /// <summary>
    /// Moves the highlight over the cursor slot and rewrites the footer hints, which differ while a
    /// creature is held.
    /// </summary>
    private void RefreshCursor()
    {
        float cx, cy;
        // Box rows place the highlight by row. The party row uses the same column spacing at the
        // fixed PartyY.
        if (_cursorRow < BoxRows)
        {
            cx = GridX + _cursorCol * CellW;
            cy = GridY + _cursorRow * CellH;
        }
        else
        {
            cx = GridX + _cursorCol * CellW;
            cy = PartyY;
        }

        // The rect is shifted up and left by two pixels and is two pixels larger than a cell, so
        // it frames the cell.
        _cursorRect.Position = new Vector2(cx - 2, cy - 2);
        _cursorRect.Size = new Vector2(CellW + 2, CellH + 2);

        // Gold tint when holding
        if (_heldDaldedor != null)
            _cursorRect.Color = new Color(UITheme.AccentGold, 0.5f);
        else
            _cursorRect.Color = UITheme.SelectionHl;

        // Held mode names the creature in hand and lists only place and cancel, since those are
        // the only actions HandleHoldingInput takes besides movement.
        string hints = _heldDaldedor != null
            ? "Holding: " + _heldDaldedor.DisplayName + "  Z=Place  X=Cancel"
            : "Q/E:Box  Z:Select  X:Back  Tab:Sort  F:Filter";
        _hintsLabel.Text = hints;
    }

    /// <summary>
    /// Fills the right-hand panel for one creature, or clears every line when there is none.
    /// </summary>
    private void RefreshInfoPanel()
    {
        // While holding, the panel keeps showing the held creature, not whatever is under the
        // cursor.
        var daldedor = _heldDaldedor ?? GetAtCursor();
        if (daldedor == null)
        {
            _infoSprite.Texture = null;
            // The placeholder word depends on whether the empty cursor slot is a box cell or a
            // party slot.
            _infoName.Text = _cursorRow < BoxRows ? "Empty" : "Party";
            _infoLevel.Text = "";
            _infoTypes.Text = "";
            _infoNature.Text = "";
            _infoAbility.Text = "";
            _infoStats.Text = "";
            _infoIVs.Text = "";
            _infoIVTotal.Text = "";
            _infoHeld.Text = "";
            _infoStatus.Text = "";
            return;
        }

        var tex = BattleSpriteCache.Instance?.GetFrontSprite(daldedor.SpeciesDexNumber);
        _infoSprite.Texture = tex;
        _infoName.Text = daldedor.DisplayName;
        _infoLevel.Text = $"Lv. {daldedor.Level}";
        _infoTypes.Text = string.Join(" / ", daldedor.Types);

        // Nature with +/- stat labels
        string natureText = daldedor.Nature.ToString();
        // The nature suffix is added only when nature data exists and names a raised stat.
        // Example: an Increased of "attack" with a Decreased of "speed" adds " (+Atk -Spe)".
        var natureData = DataManager.Instance.GetNature(daldedor.Nature);
        if (natureData != null && !string.IsNullOrEmpty(natureData.Increased))
        {
            natureText += $" (+{ShortStat(natureData.Increased)} -{ShortStat(natureData.Decreased)})";
        }
        _infoNature.Text = natureText;

        _infoAbility.Text = !string.IsNullOrEmpty(daldedor.AbilityName) ? daldedor.AbilityName : "";

        _infoStats.Text = $"HP:{daldedor.CurrentHp}/{daldedor.MaxHp}  Atk:{daldedor.Stats.Attack}  Def:{daldedor.Stats.Defense}\n" +
                          $"SpA:{daldedor.Stats.SpAttack}  SpD:{daldedor.Stats.SpDefense}  Spe:{daldedor.Stats.Speed}";

        var ivs = daldedor.IVs;
        _infoIVs.Text = $"IVs: {ivs.Hp}/{ivs.Attack}/{ivs.Defense}/{ivs.SpAttack}/{ivs.SpDefense}/{ivs.Speed}";
        // The total comes from BoxStorage.TotalIVs, and the 186 maximum is fixed in the text.
        _infoIVTotal.Text = $"IV Total: {BoxStorage.TotalIVs(daldedor)}/186";

        // Item ids are shown through FormatName. For example, "quick_claw" appears as "Held: Quick
        // Claw".
        _infoHeld.Text = !string.IsNullOrEmpty(daldedor.HeldItemId) ? "Held: " + FormatName(daldedor.HeldItemId) : "";
        // The line stays blank for StatusCondition.None.
        _infoStatus.Text = daldedor.Status != StatusCondition.None ? $"Status: {daldedor.Status}" : "";
    }

    // =============================================
    // MENU HELPERS (using themed Labels, not PanelContainer children)
    // =============================================

    private void ShowMenu(string[] items, int visibleCount = 0)
    {
        // Stores the full list so UpdateMenu can page through it when there are more items than
        // visible rows.
        _currentMenuItems = items;
        // A visibleCount of 0 means every item is shown without scrolling.
        _currentMenuVisible = visibleCount > 0 ? visibleCount : items.Length;
        _menuScroll = 0;

        // Example: the four box options give vis = 4, so the panel is 4 * 18 + 14 = 86 pixels tall
        // and 140 wide, centred on the viewport.
        int vis = Math.Min(items.Length, _currentMenuVisible);
        float h = vis * 18 + 14;
        float w = 140;
        _menuPanel.Size = new Vector2(w, h);
        _menuPanel.Position = new Vector2((UITheme.ViewportW - w) / 2, (UITheme.ViewportH - h) / 2);

        // Remove old menu cursor and labels
        foreach (Node child in _menuPanel.GetChildren())
        {
            // Only the labels and cursor from the previous menu are freed. Other children of the
            // panel are kept. QueueFree removes them at the end of the frame, not immediately.
            if (child is Label || child is MenuCursor)
                child.QueueFree();
        }

        // Only as many labels as visible rows are created. Scrolling changes their text, not their
        // number.
        _menuLabels = new Label[vis];
        for (int i = 0; i < vis; i++)
        {
            var lbl = UITheme.CreateLabel(items[i], 10);
            lbl.Position = new Vector2(20, 6 + i * 18);
            _menuPanel.AddChild(lbl);
            _menuLabels[i] = lbl;
        }

        // A fresh MenuCursor is created per menu because the old one was queued for freeing above.
        _menuCursor = new MenuCursor();
        _menuPanel.AddChild(_menuCursor);

        _menuPanel.Visible = true;
        // Draws the text and places the cursor from _menuIndex, which the caller set before
        // calling ShowMenu.
        UpdateMenu();
    }

    /// <summary>
    /// Set by ShowMenu and read by UpdateMenu. The items are kept because the labels only hold the
    /// visible window.
    /// </summary>
    private string[] _currentMenuItems;
    private int _currentMenuVisible;

    /// <summary>
    /// Called after every change to _menuIndex or _menuScroll. It rewrites all visible label texts
    /// and moves the cursor.
    /// </summary>
    private void UpdateMenu()
    {
        // Guards the case where no menu has been shown yet.
        if (_menuLabels == null) return;
        int vis = _menuLabels.Length;
        int totalItems = _currentMenuItems.Length;

        for (int i = 0; i < vis; i++)
        {
            // Label i shows item _menuScroll + i. Rows past the end of the list are blanked.
            int idx = _menuScroll + i;
            if (idx < totalItems)
                _menuLabels[i].Text = _currentMenuItems[idx];
            else
                _menuLabels[i].Text = "";
        }

        // The cursor moves only when the selected item is inside the visible window.
        // ClampMenuScroll keeps it there for the scrolling type list.
        int visibleIdx = _menuIndex - _menuScroll;
        if (visibleIdx >= 0 && visibleIdx < vis)
            _menuCursor?.MoveTo(new Vector2(4, 8 + visibleIdx * 18));
    }

    /// <summary>
    /// Only hides the panel. Its labels stay until the next ShowMenu frees them.
    /// </summary>
    private void HideMenu()
    {
        _menuPanel.Visible = false;
    }

    /// <summary>
    /// Moves the window by the least amount that keeps _menuIndex visible. Example: with 8 rows and
    /// scroll 0, index 8 sets scroll to 1. Wrapping from 0 up to the last of 11 items sets scroll
    /// to 10 - 8 + 1 = 3.
    /// </summary>
    private void ClampMenuScroll(int total, int visible)
    {
        if (_menuIndex < _menuScroll) _menuScroll = _menuIndex;
        if (_menuIndex >= _menuScroll + visible) _menuScroll = _menuIndex - visible + 1;
    }

    // =============================================
    // BUILD UI (native C#)
    // =============================================

    private void BuildUI()
    {
        // Children are added in this order. The cursor and menu panel also set ZIndex values that
        // keep them above the grid.
        ApplyScreenBackground();
        BuildHeader();
        BuildGrid();
        BuildPartyRow();
        BuildInfoPanel();
        BuildCursor();
        BuildMenuPanel();
        BuildHints();
    }

    /// <summary>
    /// Everything is attached to the header bar, so positions here are relative to that bar.
    /// </summary>
    private void BuildHeader()
    {
        var bar = CreateHeaderBar("PC BOX");

        var leftArrow = UITheme.CreateLabel("◄", 10);
        leftArrow.Position = new Vector2(90, 7);
        leftArrow.AddThemeColorOverride("font_color", UITheme.TextSecondary);
        bar.AddChild(leftArrow);

        // The initial texts are placeholders. RefreshHeader overwrites the name, count and filter
        // text on the first RefreshAll.
        _boxNameLabel = new GoldLabel("BOX 1", 12);
        _boxNameLabel.Position = new Vector2(106, 5);
        bar.AddChild(_boxNameLabel);

        var rightArrow = UITheme.CreateLabel("►", 10);
        rightArrow.Position = new Vector2(190, 7);
        rightArrow.AddThemeColorOverride("font_color", UITheme.TextSecondary);
        bar.AddChild(rightArrow);

        // Initial text only. RefreshHeader replaces it with the real count against SlotsPerBox.
        _countLabel = UITheme.CreateLabel("0/30", 8);
        _countLabel.Position = new Vector2(220, 8);
        _countLabel.AddThemeColorOverride("font_color", UITheme.TextSecondary);
        bar.AddChild(_countLabel);

        // Starts empty, which matches the "all" filter mode.
        _filterLabel = UITheme.CreateLabel("", 8);
        _filterLabel.Position = new Vector2(344, 8);
        _filterLabel.AddThemeColorOverride("font_color", UITheme.AccentGold);
        bar.AddChild(_filterLabel);
    }

    /// <summary>
    /// Creates one background and one sprite per box cell. These are reused for every box, and
    /// RefreshGrid only changes their content.
    /// </summary>
    private void BuildGrid()
    {
        // Indexed [col, row], the same order RefreshGrid uses.
        _cellBgs = new ColorRect[Cols, BoxRows];
        _cellSprites = new TextureRect[Cols, BoxRows];

        for (int r = 0; r < BoxRows; r++)
        {
            for (int c = 0; c < Cols; c++)
            {
                float x = GridX + c * CellW;
                float y = GridY + r * CellH;

                // Cells are drawn two pixels smaller than the pitch, leaving a two-pixel gap
                // between neighbours.
                _cellBgs[c, r] = new ColorRect
                {
                    Position = new Vector2(x, y),
                    Size = new Vector2(CellW - 2, CellH - 2),
                    Color = UITheme.PanelBgLight,
                };
                AddChild(_cellBgs[c, r]);

                // Sprites start hidden. RefreshGrid shows them only when the slot holds a
                // creature.
                _cellSprites[c, r] = new TextureRect
                {
                    Position = new Vector2(x + 4, y + 1),
                    Size = new Vector2(26, 24),
                    ExpandMode = TextureRect.ExpandModeEnum.IgnoreSize,
                    StretchMode = TextureRect.StretchModeEnum.KeepAspectCentered,
                    TextureFilter = CanvasItem.TextureFilterEnum.Nearest,
                    Visible = false,
                };
                AddChild(_cellSprites[c, r]);
            }
        }
    }

    /// <summary>
    /// Builds the fixed "PARTY" caption and six party slots laid out on the grid's column spacing.
    /// </summary>
    private void BuildPartyRow()
    {
        var partyLabel = UITheme.CreateLabel("PARTY", 8);
        partyLabel.Position = new Vector2(GridX, PartyY - 12);
        partyLabel.AddThemeColorOverride("font_color", UITheme.TextSecondary);
        AddChild(partyLabel);

        // Six slots are fixed here, independent of GameConstants.MaxPartySize.
        _partyBgs = new ColorRect[6];
        _partySprites = new TextureRect[6];

        // Uses the same x formula as the grid, so RefreshCursor can place the highlight with one
        // column calculation for both.
        for (int c = 0; c < 6; c++)
        {
            float x = GridX + c * CellW;

            _partyBgs[c] = new ColorRect
            {
                Position = new Vector2(x, PartyY),
                Size = new Vector2(CellW - 2, CellH - 2),
                Color = UITheme.PanelBg,
            };
            AddChild(_partyBgs[c]);

            _partySprites[c] = new TextureRect
            {
                Position = new Vector2(x + 4, PartyY + 1),
                Size = new Vector2(26, 24),
                ExpandMode = TextureRect.ExpandModeEnum.IgnoreSize,
                StretchMode = TextureRect.StretchModeEnum.KeepAspectCentered,
                TextureFilter = CanvasItem.TextureFilterEnum.Nearest,
                Visible = false,
            };
            AddChild(_partySprites[c]);
        }
    }

    /// <summary>
    /// Lays out the info panel as a sprite at top left, name, level and types beside it, then
    /// detail lines stacked below at fixed offsets.
    /// </summary>
    private void BuildInfoPanel()
    {
        _infoPanel = new Panel();
        _infoPanel.Position = new Vector2(InfoX, InfoY);
        _infoPanel.Size = new Vector2(InfoW, 174);
        _infoPanel.AddThemeStyleboxOverride("panel", UITheme.CreatePanelStyle());
        // Clipping keeps long stat or name text from drawing outside the panel's 174-pixel height.
        _infoPanel.ClipContents = true;
        AddChild(_infoPanel);
        UITheme.AddInnerHighlight(_infoPanel);
        UITheme.AddGradientOverlay(_infoPanel);

        float px = 8;
        float py = 6;

        // The 56 x 56 sprite scales with nearest filtering, the same as the grid and party
        // sprites.
        _infoSprite = new TextureRect
        {
            Position = new Vector2(px, py),
            Size = new Vector2(56, 56),
            ExpandMode = TextureRect.ExpandModeEnum.IgnoreSize,
            StretchMode = TextureRect.StretchModeEnum.KeepAspectCentered,
            TextureFilter = CanvasItem.TextureFilterEnum.Nearest,
        };
        _infoPanel.AddChild(_infoSprite);

        // Name, level and types start 60 pixels in, just right of the 56-pixel sprite.
        float lx = px + 60;
        _infoName = UITheme.CreateLabel("", 12);
        _infoName.Position = new Vector2(lx, py);
        _infoPanel.AddChild(_infoName);

        _infoLevel = new GoldLabel("", 10);
        _infoLevel.Position = new Vector2(lx, py + 16);
        _infoPanel.AddChild(_infoLevel);

        _infoTypes = UITheme.CreateLabel("", 8);
        _infoTypes.Position = new Vector2(lx, py + 30);
        _infoTypes.AddThemeColorOverride("font_color", UITheme.TextSecondary);
        _infoPanel.AddChild(_infoTypes);

        // The lower lines start below the sprite at a shared x offset. The stats line takes about
        // two lines, so the IV line sits 26 pixels below it.
        float ry = py + 46;
        _infoNature = UITheme.CreateLabel("", 8);
        _infoNature.Position = new Vector2(px, ry);
        _infoPanel.AddChild(_infoNature);

        _infoAbility = UITheme.CreateLabel("", 8);
        _infoAbility.Position = new Vector2(px, ry + 14);
        _infoAbility.AddThemeColorOverride("font_color", UITheme.TextSecondary);
        _infoPanel.AddChild(_infoAbility);

        _infoStats = UITheme.CreateLabel("", 8);
        _infoStats.Position = new Vector2(px, ry + 30);
        _infoStats.Size = new Vector2(218, 30);
        _infoPanel.AddChild(_infoStats);

        _infoIVs = UITheme.CreateLabel("", 8);
        _infoIVs.Position = new Vector2(px, ry + 56);
        _infoIVs.AddThemeColorOverride("font_color", UITheme.AccentBlue);
        _infoPanel.AddChild(_infoIVs);

        _infoIVTotal = UITheme.CreateLabel("", 8);
        _infoIVTotal.Position = new Vector2(px, ry + 70);
        _infoIVTotal.AddThemeColorOverride("font_color", UITheme.AccentBlue);
        _infoPanel.AddChild(_infoIVTotal);

        _infoHeld = UITheme.CreateLabel("", 8);
        _infoHeld.Position = new Vector2(px, ry + 86);
        _infoHeld.AddThemeColorOverride("font_color", UITheme.TextSecondary);
        _infoPanel.AddChild(_infoHeld);

        _infoStatus = UITheme.CreateLabel("", 8);
        _infoStatus.Position = new Vector2(px, ry + 100);
        _infoPanel.AddChild(_infoStatus);
    }

    /// <summary>
    /// Creates the single highlight rect shared by grid and party row. RefreshCursor sets its real
    /// position and size.
    /// </summary>
    private void BuildCursor()
    {
        // ZIndex 5 draws the highlight above cell backgrounds and sprites added earlier.
        _cursorRect = new ColorRect
        {
            Position = new Vector2(GridX - 1, GridY - 1),
            Size = new Vector2(CellW + 2, CellH + 2),
            Color = UITheme.SelectionHl,
            ZIndex = 5,
        };
        AddChild(_cursorRect);
    }

    /// <summary>
    /// Creates the one popup panel reused by every menu state. It starts hidden.
    /// </summary>
    private void BuildMenuPanel()
    {
        _menuPanel = new Panel();
        // Size and position here are only initial values. ShowMenu recomputes both for each list.
        _menuPanel.Size = new Vector2(140, 100);
        _menuPanel.Position = new Vector2(170, 85);
        _menuPanel.AddThemeStyleboxOverride("panel", UITheme.CreateMenuStyle());
        _menuPanel.ZIndex = 20;
        _menuPanel.Visible = false;
        AddChild(_menuPanel);
        UITheme.AddInnerHighlight(_menuPanel);
    }

    private void BuildHints()
    {
        // The initial hint text is replaced by RefreshCursor during the first RefreshAll.
        _hintsLabel = CreateFooterHints("Q/E Box  Z Select  X Back  Tab Sort  F Filter");
    }

    // =============================================
    // UTILITIES
    // =============================================

    private static Color GetTypeColor(DaldedorType type) => TypeColors.Get(type);

    /// <summary>
    /// Maps several spellings of a stat name to a short label, ignoring case.
    /// </summary>
    private static string ShortStat(string stat)
    {
        // A null stat gives an empty label, which still leaves the sign in the nature suffix, for
        // example "-".
        if (stat == null) return "";
        if (string.Equals(stat, "attack", StringComparison.OrdinalIgnoreCase)) return "Atk";
        if (string.Equals(stat, "defense", StringComparison.OrdinalIgnoreCase)) return "Def";
        if (string.Equals(stat, "specialattack", StringComparison.OrdinalIgnoreCase) ||
            string.Equals(stat, "spatk", StringComparison.OrdinalIgnoreCase) ||
            string.Equals(stat, "special-attack", StringComparison.OrdinalIgnoreCase)) return "SpA";
        if (string.Equals(stat, "specialdefense", StringComparison.OrdinalIgnoreCase) ||
            string.Equals(stat, "spdef", StringComparison.OrdinalIgnoreCase) ||
            string.Equals(stat, "special-defense", StringComparison.OrdinalIgnoreCase)) return "SpD";
        if (string.Equals(stat, "speed", StringComparison.OrdinalIgnoreCase)) return "Spe";
        if (string.Equals(stat, "hp", StringComparison.OrdinalIgnoreCase)) return "HP";
        // Any unrecognised spelling is shown unchanged.
        return stat;
    }

    /// <summary>
    /// Turns an underscore id into spaced, capitalised words.
    /// </summary>
    private static string FormatName(string id)
    {
        // Consecutive underscores produce empty parts. These are kept and show up as extra spaces
        // in the result.
        var parts = id.Split('_');
        // Only the first letter of each part is upper-cased, and the rest keeps its case. For
        // example, "rare_CANDY" becomes "Rare CANDY".
        return string.Join(" ", parts.Select(w => w.Length > 0 ? char.ToUpper(w[0]) + w.Substring(1) : w));
    }
}
