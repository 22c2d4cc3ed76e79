/*
 * Shows the player's party as slot cards and runs a small state machine over them: moving a cursor
 * among the cards plus a CANCEL stop, opening a per-member action menu, swapping two members, and
 * giving or taking held items against the bag. OnPushed counts the party and builds every control
 * once. OnBecameTop recounts and rebuilds only the cards, so BuildUI must have run before any
 * rebuild or input. HandleInput routes each event to one handler chosen by the current State, and
 * each handler hides its panel and sets the next state as it finishes. Party, bag and item data
 * are read through OverworldScene.Player and DataManager on every use, while parallel slot arrays
 * hold the per-card controls that CreateSlotPanel fills.
 */
using Godot;
using TorvaNo.Overworld;

namespace TorvaNo.UI;

/// <summary>
/// Party overview screen — shows all 6 Daldedor at a glance.
/// Layout: Active Daldedor on LEFT (large card), remaining 5 stacked on RIGHT.
/// </summary>
public partial class PartyScreen : UIScreen
{
    // ═══════ STATE ═══════
    private enum State { Normal, ActionMenu, SwapSelect, ItemMenu, GiveBrowse }
    /// <summary>
    /// The current mode picks the handler HandleInput calls; every sub-menu returns to Normal when
    /// it closes.
    /// </summary>
    private State _state = State.Normal;
    /// <summary>
    /// Index into the party, or equal to _partyCount when the cursor rests on CANCEL; the action,
    /// swap, item and give modes all use it to find their target member.
    /// </summary>
    private int _selectedSlot;
    /// <summary>
    /// Party index picked as the first member of a swap, or -1 when no swap is in progress.
    /// </summary>
    private int _swapSource = -1;
    /// <summary>
    /// Captured at push and whenever the screen becomes top again; it bounds cursor wrapping and
    /// which cards are built, so a party change made while another screen is on top appears only
    /// after OnBecameTop.
    /// </summary>
    private int _partyCount;

    // ═══════ PARTY SLOT DISPLAY ═══════
    private Panel[] _slotPanels;
    /// <summary>
    /// These arrays run parallel to _slotPanels, indexed by party slot and sized six in BuildUI;
    /// CreateSlotPanel stores each card's controls here so RebuildSlots can update text without
    /// searching the node tree.
    /// </summary>
    private Label[] _nameLabels;
    private Label[] _levelLabels;
    private Label[] _hpTextLabels;
    private Label[] _itemLabels;
    private HpBar[] _hpBars;
    private TextureRect[] _iconRects;
    /// <summary>
    /// Cursor for the slot list, placed by UpdateCursor.
    /// </summary>
    private MenuCursor _cursor;

    // ═══════ CANCEL BUTTON ═══════
    private Panel _cancelPanel;

    // ═══════ ACTION MENU (SUMMARY/SWITCH/ITEM/CANCEL) ═══════
    private Panel _actionPanel;
    /// <summary>
    /// Five labels created once; ShowActionMenu fills the first _currentActions.Count of them and
    /// hides the rest.
    /// </summary>
    private Label[] _actionLabels;
    private MenuCursor _actionCursor;
    /// <summary>
    /// Indexes _currentActions, whose length changes between opens, not the fixed label array.
    /// </summary>
    private int _actionIndex;
    private const int MaxActionOptions = 5; // SUMMARY, FLY (optional), SWITCH, ITEM, CANCEL
    /// <summary>
    /// Rebuilt on each open, so its order decides what each cursor row does: a member that can fly
    /// gets five entries, any other member four.
    /// </summary>
    private System.Collections.Generic.List<string> _currentActions = new System.Collections.Generic.List<string>();

    // ═══════ ITEM MENU (GIVE/TAKE/CANCEL) ═══════
    private Panel _itemMenuPanel;
    /// <summary>
    /// Three labels whose text itself decides the chosen action, because TAKE is left out when
    /// nothing is held and CANCEL then moves up to row 1.
    /// </summary>
    private Label[] _itemMenuLabels;
    private MenuCursor _itemMenuCursor;
    private int _itemMenuIndex;

    // ═══════ GIVE ITEM BROWSE ═══════
    private Panel _givePanel;
    /// <summary>
    /// Name and quantity labels for the six visible rows of the give list.
    /// </summary>
    private Label[] _giveLabels;
    private Label[] _giveQtyLabels;
    private MenuCursor _giveCursor;
    private int _giveIndex;
    /// <summary>
    /// Index of the holdable item drawn in row 0; scrolling keeps _giveIndex between _giveScroll
    /// and _giveScroll + 5.
    /// </summary>
    private int _giveScroll;
    /// <summary>
    /// Rows the give panel shows at once, and the length of both give label arrays.
    /// </summary>
    private const int GiveVisible = 6;

    // ═══════ INFO BAR ═══════
    private Label _infoLabel;
    /// <summary>
    /// SetInfo falls back to this text whenever it gets null or an empty string.
    /// </summary>
    private const string DefaultFooterHints = "↑↓ Select  Z Confirm  X Back";

    // Raised when FLY is chosen — the overworld handles the flight
    public event System.Action FlyRequested;
    /// <summary>
    /// Snapshot of the bag's holdable entries, each with the pocket it came from, filled by
    /// ShowGiveBrowse; carrying the category lets GiveItem remove from the right pocket.
    /// </summary>
    private System.Collections.Generic.List<(string id, string name, Data.ItemCategory cat)> _holdableItems
        = new System.Collections.Generic.List<(string, string, Data.ItemCategory)>();

    /// <summary>
    /// The count must be set before BuildUI, which creates a card only for each existing member.
    /// </summary>
    public override void OnPushed()
    {
        _partyCount = OverworldScene.Player?.Party?.Count ?? 0;
        BuildUI();
    }

    /// <summary>
    /// Recounts and rebuilds the cards when this screen is top again, so HP, items or order changed
    /// while another screen was shown are displayed.
    /// </summary>
    public override void OnBecameTop()
    {
        _partyCount = OverworldScene.Player?.Party?.Count ?? 0;
        RebuildSlots();
    }

    public override void TransitionIn()
    {
        // Starts fully transparent and fades in over 0.10 seconds.
        Modulate = new Color(1, 1, 1, 0);
        var tween = CreateTween();
        tween.TweenProperty(this, "modulate:a", 1f, 0.10f);
    }

    public override void TransitionOut()
    {
        // Fades alpha to zero over 0.08 seconds; the node itself is not hidden or freed here.
        var tween = CreateTween();
        tween.TweenProperty(this, "modulate:a", 0f, 0.08f);
    }

    // ═══════ INPUT ═══════

    public override void HandleInput(InputEvent @event)
    {
        // One handler per mode, so an event acts only on the menu that is currently open.
        switch (_state)
        {
            case State.Normal:
                HandleNormalInput(@event);
                break;
            case State.ActionMenu:
                HandleActionMenuInput(@event);
                break;
            case State.SwapSelect:
                HandleSwapInput(@event);
                break;
            case State.ItemMenu:
                HandleItemMenuInput(@event);
                break;
            case State.GiveBrowse:
                HandleGiveBrowseInput(@event);
                break;
        }
    }

    private void HandleNormalInput(InputEvent @event)
    {
        // Positions 0 to partyCount-1 are members and partyCount itself is CANCEL, giving
        // partyCount+1 cursor stops.
        int maxSlot = _partyCount; // 0-5 = daldedor, partyCount = CANCEL

        if (@event.IsActionPressed("move_up"))
        {
            // Adding the stop count before the modulo keeps the result non-negative: with three
            // members, up from 0 gives (0-1+4)%4 = 3, the CANCEL stop.
            _selectedSlot = (_selectedSlot - 1 + (maxSlot + 1)) % (maxSlot + 1);
            UpdateCursor();
        }
        else if (@event.IsActionPressed("move_down"))
        {
            // Wraps from CANCEL back to the first member: with three members, (3+1)%4 = 0.
            _selectedSlot = (_selectedSlot + 1) % (maxSlot + 1);
            UpdateCursor();
        }
        else if (@event.IsActionPressed("interact"))
        {
            // Confirming on the CANCEL stop closes the screen just as the cancel action does.
            if (_selectedSlot >= _partyCount)
            {
                UIManager.Instance.PopScreen();
                return;
            }
            ShowActionMenu();
        }
        else if (@event.IsActionPressed("cancel"))
        {
            UIManager.Instance.PopScreen();
        }
    }

    // ═══════ ACTION MENU (SUMMARY / SWITCH / ITEM / CANCEL) ═══════

    private void ShowActionMenu()
    {
        // Resetting the index means the menu always opens on SUMMARY.
        _state = State.ActionMenu;
        _actionIndex = 0;

        // Build action list (FLY only when the selected Daldedor can use Fly here)
        _currentActions.Clear();
        _currentActions.Add("SUMMARY");
        // _selectedSlot is below _partyCount here because HandleNormalInput handles the CANCEL
        // stop before calling this method.
        var selPkmn = OverworldScene.Player?.Party?[_selectedSlot];
        // A fainted member never gets FLY, whatever its moves.
        if (selPkmn != null && !selPkmn.IsFainted && CanUseFlyFromParty(selPkmn))
            _currentActions.Add("FLY");
        _currentActions.Add("SWITCH");
        _currentActions.Add("ITEM");
        _currentActions.Add("CANCEL");

        // Show only relevant labels
        for (int i = 0; i < MaxActionOptions; i++)
        {
            // Labels past the list are blanked and hidden so a shorter list leaves nothing from a
            // previous, longer open.
            if (i < _currentActions.Count)
            {
                _actionLabels[i].Text = _currentActions[i];
                _actionLabels[i].Visible = true;
            }
            else
            {
                _actionLabels[i].Text = "";
                _actionLabels[i].Visible = false;
            }
        }

        // Height follows the entry count at 18 pixels a row plus 12 padding: five entries give
        // 102, four give 84.
        _actionPanel.Size = new Vector2(100, _currentActions.Count * 18 + 12);
        _actionPanel.Visible = true;
        UpdateActionCursor();
        // Empty text restores the default footer hints.
        SetInfo("");
    }

    /// <summary>
    /// FLY option appears only when this Daldedor knows Fly, the field use of
    /// Fly is allowed (HMSystem.CanUseInField) and the current chunk's X
    /// coordinate is not below -30.
    /// </summary>
    private static bool CanUseFlyFromParty(Data.DaldedorInstance pkmn)
    {
        // Block in chunks with X < -30
        var cc = Overworld.OverworldScene.CurrentChunkCoord;
        // The chunk test returns before the field-use check and the move scan are reached.
        if (cc.X < -30) return false;
        // World-lock / HM gating
        if (!Systems.HMSystem.CanUseInField("fly", Overworld.OverworldScene.Player))
            return false;
        // Must know Fly on this Daldedor
        foreach (var slot in pkmn.Moves)
        {
            // Null move slots are skipped and the match ignores case, so "FLY" or "fly" also
            // count.
            if (slot != null && slot.MoveName.Equals("Fly",
                System.StringComparison.OrdinalIgnoreCase))
                return true;
        }
        return false;
    }

    private void HideActionMenu()
    {
        _actionPanel.Visible = false;
    }

    private void HandleActionMenuInput(InputEvent @event)
    {
        // Four or five, as built by ShowActionMenu, so wrapping matches the rows on screen.
        int count = _currentActions.Count;

        if (@event.IsActionPressed("move_up"))
        {
            // Same non-negative wrap as the slot list: with four entries, up from 0 gives 3.
            _actionIndex = (_actionIndex - 1 + count) % count;
            UpdateActionCursor();
        }
        else if (@event.IsActionPressed("move_down"))
        {
            _actionIndex = (_actionIndex + 1) % count;
            UpdateActionCursor();
        }
        else if (@event.IsActionPressed("interact"))
        {
            // The action is read from the list, not a fixed row, because FLY pushes SWITCH, ITEM
            // and CANCEL down one row when present.
            string action = _currentActions[_actionIndex];
            switch (action)
            {
                case "SUMMARY":
                    HideActionMenu();
                    // State goes back to Normal before the summary is pushed, so slot input works
                    // when this screen is top again.
                    _state = State.Normal;
                    var selPkmn = OverworldScene.Player?.Party?[_selectedSlot];
                    if (selPkmn != null)
                        UIManager.Instance.PushScreen(new DaldedorSummaryScreen(selPkmn));
                    break;
                case "FLY":
                    HideActionMenu();
                    _state = State.Normal;
                    // PopScreen is called before the event fires, so FlyRequested handlers run
                    // after this screen has been popped.
                    UIManager.Instance.PopScreen();
                    FlyRequested?.Invoke();
                    break;
                case "SWITCH":
                    HideActionMenu();
                    // The current slot becomes the swap source; the cursor stays there and the
                    // player moves it to the partner.
                    _swapSource = _selectedSlot;
                    _state = State.SwapSelect;
                    // Tints the source card gold at half alpha until RebuildSlots replaces the
                    // cards.
                    HighlightSwapSource();
                    SetInfo("Choose a Daldedor to switch with.");
                    break;
                case "ITEM":
                    HideActionMenu();
                    // ShowItemMenu sets the next state itself, falling back to Normal if no member
                    // is found.
                    ShowItemMenu();
                    break;
                case "CANCEL":
                    HideActionMenu();
                    _state = State.Normal;
                    break;
            }
        }
        else if (@event.IsActionPressed("cancel"))
        {
            HideActionMenu();
            _state = State.Normal;
        }
    }

    private void UpdateActionCursor()
    {
        // Rows sit 18 pixels apart from y = 6, matching the label positions set in
        // BuildActionMenuPanel.
        _actionCursor?.MoveTo(new Vector2(4, 6 + _actionIndex * 18));
    }

    // ═══════ SWAP ═══════

    private void HandleSwapInput(InputEvent @event)
    {
        // Swap mode uses the same partyCount+1 stops as normal mode, with CANCEL last.
        int maxSlot = _partyCount;

        if (@event.IsActionPressed("move_up"))
        {
            _selectedSlot = (_selectedSlot - 1 + (maxSlot + 1)) % (maxSlot + 1);
            UpdateCursor();
        }
        else if (@event.IsActionPressed("move_down"))
        {
            _selectedSlot = (_selectedSlot + 1) % (maxSlot + 1);
            UpdateCursor();
        }
        else if (@event.IsActionPressed("interact"))
        {
            // Confirming on CANCEL ends the swap without touching the party; the rebuild removes
            // the gold source tint.
            if (_selectedSlot >= _partyCount)
            {
                _swapSource = -1;
                _state = State.Normal;
                RebuildSlots();
                SetInfo("");
                return;
            }

            // Picking the source slot again leaves the party as is and skips the follower refresh.
            if (_swapSource != _selectedSlot)
            {
                // The tuple assignment exchanges the two list entries in place, so the party order
                // itself changes, not only the display.
                var party = OverworldScene.Player.Party;
                (party[_swapSource], party[_selectedSlot]) =
                    (party[_selectedSlot], party[_swapSource]);
                // Refresh the overworld follower after the swap.
                Overworld.OverworldScene.RefreshFollower();
            }
            // Every exit path clears the source, returns to Normal and rebuilds the cards from the
            // current order.
            _swapSource = -1;
            _state = State.Normal;
            RebuildSlots();
            SetInfo("");
        }
        else if (@event.IsActionPressed("cancel"))
        {
            // Backing out cancels the swap and rebuilds to drop the source highlight.
            _swapSource = -1;
            _state = State.Normal;
            RebuildSlots();
            SetInfo("");
        }
    }

    // ═══════ ITEM MENU (GIVE / TAKE / CANCEL) ═══════

    private void ShowItemMenu()
    {
        var pkmn = OverworldScene.Player?.Party?[_selectedSlot];
        // With no member found the state falls back to Normal and no panel is shown.
        if (pkmn == null) { _state = State.Normal; return; }

        _state = State.ItemMenu;
        _itemMenuIndex = 0;

        bool hasHeld = !string.IsNullOrEmpty(pkmn.HeldItemId);

        // Show/hide relevant options
        _itemMenuLabels[0].Text = "GIVE";
        // GIVE is always row 0; whether an item is held decides whether CANCEL sits on row 1 or
        // row 2.
        _itemMenuLabels[0].Visible = true;
        if (hasHeld)
        {
            _itemMenuLabels[1].Text = "TAKE";
            _itemMenuLabels[1].Visible = true;
            _itemMenuLabels[2].Text = "CANCEL";
            _itemMenuLabels[2].Visible = true;
        }
        else
        {
            _itemMenuLabels[1].Text = "CANCEL";
            _itemMenuLabels[1].Visible = true;
            _itemMenuLabels[2].Text = "";
            _itemMenuLabels[2].Visible = false;
        }

        _itemMenuPanel.Visible = true;
        UpdateItemMenuCursor();

        if (hasHeld)
        {
            var itemData = Data.DataManager.Instance.GetItem(pkmn.HeldItemId);
            // Falls back to a name built from the id when the item has no data entry.
            SetInfo("Held: " + (itemData?.Name ?? FormatItemId(pkmn.HeldItemId)));
        }
        else
            SetInfo("No held item.");
    }

    private void HideItemMenu()
    {
        _itemMenuPanel.Visible = false;
    }

    private void HandleItemMenuInput(InputEvent @event)
    {
        // Holding state is re-read on each event, so the entry count matches the rows ShowItemMenu
        // laid out: 3 with a held item, 2 without.
        var pkmn = OverworldScene.Player?.Party?[_selectedSlot];
        bool hasHeld = pkmn != null && !string.IsNullOrEmpty(pkmn.HeldItemId);
        int count = hasHeld ? 3 : 2;

        if (@event.IsActionPressed("move_up"))
        {
            _itemMenuIndex = (_itemMenuIndex - 1 + count) % count;
            UpdateItemMenuCursor();
        }
        else if (@event.IsActionPressed("move_down"))
        {
            _itemMenuIndex = (_itemMenuIndex + 1) % count;
            UpdateItemMenuCursor();
        }
        else if (@event.IsActionPressed("interact"))
        {
            // Matching on label text lets the same row index mean TAKE or CANCEL depending on the
            // layout.
            string chosen = _itemMenuLabels[_itemMenuIndex].Text;
            if (chosen == "GIVE")
            {
                HideItemMenu();
                ShowGiveBrowse();
            }
            else if (chosen == "TAKE")
            {
                // TakeItem writes its own info message and nothing here overwrites it, so that
                // message stays on screen.
                TakeItem();
                HideItemMenu();
                _state = State.Normal;
                // The rebuild clears the held item label on the card.
                RebuildSlots();
            }
            else // CANCEL
            {
                // Any other text, CANCEL or an empty label, closes the menu and restores the
                // hints.
                HideItemMenu();
                _state = State.Normal;
                SetInfo("");
            }
        }
        else if (@event.IsActionPressed("cancel"))
        {
            HideItemMenu();
            _state = State.Normal;
            SetInfo("");
        }
    }

    private void UpdateItemMenuCursor()
    {
        // Same 18-pixel row spacing as the item menu labels.
        _itemMenuCursor?.MoveTo(new Vector2(4, 6 + _itemMenuIndex * 18));
    }

    // ═══════ TAKE HELD ITEM ═══════

    private void TakeItem()
    {
        var pkmn = OverworldScene.Player?.Party?[_selectedSlot];
        // Nothing happens when the member is missing or holds nothing.
        if (pkmn == null || string.IsNullOrEmpty(pkmn.HeldItemId)) return;

        var bag = OverworldScene.Player.Bag;
        var itemData = Data.DataManager.Instance.GetItem(pkmn.HeldItemId);
        // An item with no data entry goes back into the general Items pocket; a known item goes to
        // its own category.
        var cat = itemData?.Category ?? Data.ItemCategory.Items;
        // One unit is added to the bag before the held id is cleared, so the item moves from the
        // member to the bag.
        bag.AddItem(cat, pkmn.HeldItemId, 1);

        string itemName = itemData?.Name ?? FormatItemId(pkmn.HeldItemId);
        SetInfo($"Took {itemName} from {pkmn.DisplayName}.");
        pkmn.HeldItemId = null;
    }

    // ═══════ GIVE ITEM FROM BAG ═══════

    private void ShowGiveBrowse()
    {
        // The list always opens at the top.
        _state = State.GiveBrowse;
        _giveIndex = 0;
        _giveScroll = 0;

        // Collect all holdable items from bag
        _holdableItems.Clear();
        var bag = OverworldScene.Player?.Bag;
        if (bag != null)
        {
            // Only these four pockets are searched, in this order, which is the order the list
            // shows.
            CollectHoldableFromPocket(bag.Items, Data.ItemCategory.Items);
            CollectHoldableFromPocket(bag.Medicine, Data.ItemCategory.Medicine);
            CollectHoldableFromPocket(bag.Berries, Data.ItemCategory.Berries);
            CollectHoldableFromPocket(bag.Pokeballs, Data.ItemCategory.Pokeballs);
        }

        // With nothing to give, the state drops to Normal with a message and the give panel is not
        // shown; the caller has already hidden the item menu.
        if (_holdableItems.Count == 0)
        {
            SetInfo("No holdable items in bag.");
            _state = State.Normal;
            return;
        }

        _givePanel.Visible = true;
        RefreshGiveList();
    }

    private void CollectHoldableFromPocket(System.Collections.Generic.Dictionary<string, int> pocket, Data.ItemCategory category)
    {
        foreach (var kvp in pocket)
        {
            // Entries with a zero or negative count are skipped.
            if (kvp.Value <= 0) continue;
            var itemData = Data.DataManager.Instance.GetItem(kvp.Key);
            // Holdable items are listed under their data name, and ids with no data entry are
            // listed under a name formatted from the id; known items not marked holdable are left
            // out.
            if (itemData?.Holdable == true)
                _holdableItems.Add((kvp.Key, itemData.Name, category));
            else if (itemData == null)
                _holdableItems.Add((kvp.Key, FormatItemId(kvp.Key), category));
        }
    }

    private void HideGiveBrowse() => _givePanel.Visible = false;

    private void HandleGiveBrowseInput(InputEvent @event)
    {
        // ShowGiveBrowse returns to Normal when no items exist, so this branch only closes the
        // panel if the state is reached with an empty list.
        if (_holdableItems.Count == 0)
        {
            if (@event.IsActionPressed("cancel") || @event.IsActionPressed("interact"))
            {
                HideGiveBrowse();
                _state = State.Normal;
                SetInfo("");
            }
            return;
        }

        if (@event.IsActionPressed("move_up"))
        {
            // Up from index 0 wraps to the last item, and the two checks then scroll to keep it
            // visible: with 10 items, wrapping to 9 sets scroll to 9-6+1 = 4, showing items 4 to
            // 9.
            _giveIndex--;
            if (_giveIndex < 0) _giveIndex = _holdableItems.Count - 1;
            if (_giveIndex < _giveScroll) _giveScroll = _giveIndex;
            if (_giveIndex >= _giveScroll + GiveVisible) _giveScroll = _giveIndex - GiveVisible + 1;
            RefreshGiveList();
        }
        else if (@event.IsActionPressed("move_down"))
        {
            // Down past the end wraps to 0 and resets scroll to 0; otherwise stepping from 5 to 6
            // with scroll 0 moves scroll to 1.
            _giveIndex++;
            if (_giveIndex >= _holdableItems.Count) _giveIndex = 0;
            if (_giveIndex >= _giveScroll + GiveVisible) _giveScroll = _giveIndex - GiveVisible + 1;
            if (_giveIndex < _giveScroll) _giveScroll = 0;
            RefreshGiveList();
        }
        else if (@event.IsActionPressed("interact"))
        {
            // The selection is given even if the bag count changed since the list was built.
            GiveItem(_holdableItems[_giveIndex]);
            HideGiveBrowse();
            _state = State.Normal;
            // GiveItem writes its own info message; the rebuild shows the new held item on the
            // card.
            RebuildSlots();
        }
        else if (@event.IsActionPressed("cancel"))
        {
            HideGiveBrowse();
            _state = State.Normal;
            SetInfo("");
        }
    }

    private void GiveItem((string id, string name, Data.ItemCategory cat) item)
    {
        // Gives nothing when the party or the member is missing.
        var pkmn = OverworldScene.Player?.Party?[_selectedSlot];
        if (pkmn == null) return;

        var bag = OverworldScene.Player.Bag;

        // If daldedor already holds something, return it first
        if (!string.IsNullOrEmpty(pkmn.HeldItemId))
        {
            // Any item already held goes back into the bag first, in its data category or Items
            // when unknown, so it is not overwritten and lost.
            var prevData = Data.DataManager.Instance.GetItem(pkmn.HeldItemId);
            var prevCat = prevData?.Category ?? Data.ItemCategory.Items;
            bag.AddItem(prevCat, pkmn.HeldItemId, 1);
        }

        // Remove from bag and give to daldedor
        bag.RemoveItem(item.cat, item.id, 1);
        // The held id is replaced after one unit has been removed from the pocket recorded when
        // the list was built.
        pkmn.HeldItemId = item.id;
        SetInfo($"Gave {item.name} to {pkmn.DisplayName}.");
    }

    private void RefreshGiveList()
    {
        // Row i shows the item at _giveScroll + i, or is blanked once past the end of the list.
        for (int i = 0; i < GiveVisible; i++)
        {
            int itemIdx = _giveScroll + i;
            if (itemIdx < _holdableItems.Count)
            {
                _giveLabels[i].Text = _holdableItems[itemIdx].name;
                // The count is read from the bag each refresh, not stored in the list.
                int count = OverworldScene.Player?.Bag?.GetItemCount(_holdableItems[itemIdx].cat, _holdableItems[itemIdx].id) ?? 0;
                // A quantity is shown only when above one, so a single item shows no number.
                _giveQtyLabels[i].Text = count > 1 ? $"x{count}" : "";
            }
            else
            {
                _giveLabels[i].Text = "";
                _giveQtyLabels[i].Text = "";
            }
        }

        if (_giveCursor != null)
        {
            // The cursor goes to the index's row within the visible window: index 7 with scroll 2
            // puts it on row 5 at y = 6 + 5*18 = 96.
            int cursorRow = _giveIndex - _giveScroll;
            if (cursorRow >= 0 && cursorRow < GiveVisible)
                _giveCursor.MoveTo(new Vector2(4, 6 + cursorRow * 18));
        }
    }

    // ═══════ SLOT MANAGEMENT ═══════

    private void RebuildSlots()
    {
        var party = OverworldScene.Player?.Party;
        // Without a party nothing is rebuilt and the old cards stay.
        if (party == null) return;

        // Only existing members are rebuilt, capped at six by the array length.
        for (int i = 0; i < _partyCount && i < 6; i++)
        {
            var pkmn = party[i];
            // The slot card is rebuilt so the stripe, type header, EXP bar and status badge
            // match the current occupant. It keeps the old card's place in the draw order.
            var oldPanel = _slotPanels[i];
            // The new card reuses the old position and size, keeping the BuildUI layout;
            // CreateSlotPanel also overwrites this slot's icon, label and bar array entries with
            // the new card's controls.
            var newPanel = CreateSlotPanel(oldPanel.Position.X, oldPanel.Position.Y,
                oldPanel.Size.X, oldPanel.Size.Y, pkmn, i);
            AddChild(newPanel);
            // Moving to the old card's index keeps the draw order, so the card stays under the
            // cursor and the menu panels that BuildUI added later.
            MoveChild(newPanel, oldPanel.GetIndex());
            // The old card and its children are freed at the end of the frame; the arrays already
            // point at the new card's controls.
            oldPanel.QueueFree();
            _slotPanels[i] = newPanel;
            // These assignments repeat values CreateSlotPanel just set on the fresh controls.
            _nameLabels[i].Text = pkmn.DisplayName + pkmn.GenderSymbol;
            _levelLabels[i].Text = $"Lv{pkmn.Level}";
            _hpTextLabels[i].Text = $"{pkmn.CurrentHp}/{pkmn.MaxHp}";
            _hpBars[i].SetHp(pkmn.HpPercent, false);

            // Species icon
            if (_iconRects[i] != null)
                _iconRects[i].Texture = Systems.BattleSpriteCache.Instance?.GetIcon(pkmn.SpeciesDexNumber);

            // Held item
            if (_itemLabels[i] != null)
            {
                if (!string.IsNullOrEmpty(pkmn.HeldItemId))
                {
                    var itemData = Data.DataManager.Instance.GetItem(pkmn.HeldItemId);
                    _itemLabels[i].Text = itemData?.Name ?? FormatItemId(pkmn.HeldItemId);
                }
                else
                    _itemLabels[i].Text = "";
            }

            // Fainted members get the darker background, live members the lighter one, which also
            // clears any gold swap tint.
            if (pkmn.IsFainted)
                ((StyleBoxFlat)_slotPanels[i].GetThemeStylebox("panel")).BgColor = UITheme.PanelBg;
            else
                ((StyleBoxFlat)_slotPanels[i].GetThemeStylebox("panel")).BgColor = UITheme.PanelBgLight;
        }
    }

    private void HighlightSwapSource()
    {
        // Only a valid source index is tinted; the tint lasts until the next RebuildSlots replaces
        // the card.
        if (_swapSource >= 0 && _swapSource < _partyCount)
            ((StyleBoxFlat)_slotPanels[_swapSource].GetThemeStylebox("panel")).BgColor = new Color(UITheme.AccentGold, 0.5f);
    }

    private void BuildUI()
    {
        ApplyScreenBackground();

        // Header
        CreateHeaderBar("PARTY");

        // Read once for the card loop; the loop indexes it only while i is below _partyCount.
        var party = OverworldScene.Player?.Party;

        // Arrays are six long whatever the party size, so entries past the last member stay null.
        _slotPanels = new Panel[6];
        _nameLabels = new Label[6];
        _levelLabels = new Label[6];
        _hpTextLabels = new Label[6];
        _itemLabels = new Label[6];
        _hpBars = new HpBar[6];
        _iconRects = new TextureRect[6];

        // Layout: slot 0 LEFT (big card), slots 1-5 RIGHT (stacked)
        for (int i = 0; i < _partyCount && i < 6; i++)
        {
            var pkmn = party[i];
            float px, py, pw, ph;
            // Slot 0 gets a 190×64 card on the left; slots 1 to 5 are 260×36 cards on the right,
            // 39 pixels apart, so slot 3 sits at y = 36 + 2*39 = 114.
            if (i == 0)
            {
                // Active Daldedor: large card on left
                px = 8; py = 40; pw = 190; ph = 64;
            }
            else
            {
                // Slots 1-5: stacked on right, 39px apart
                px = 210; py = 36 + (i - 1) * 39; pw = 260; ph = 36;
            }

            var panel = CreateSlotPanel(px, py, pw, ph, pkmn, i);
            _slotPanels[i] = panel;
            AddChild(panel);
        }

        // Cancel button — bottom right
        _cancelPanel = new Panel();
        // The cancel panel has no input of its own; it is reached only as the last cursor stop.
        _cancelPanel.Position = new Vector2(390, 222);
        _cancelPanel.Size = new Vector2(80, 22);
        _cancelPanel.AddThemeStyleboxOverride("panel", UITheme.CreatePanelStyle());
        var cancelLabel = UITheme.CreateLabel("CANCEL", 10);
        cancelLabel.Position = new Vector2(16, 3);
        _cancelPanel.AddChild(cancelLabel);
        AddChild(_cancelPanel);

        // Info bar
        _infoLabel = CreateFooterHints(DefaultFooterHints);

        // Cursor
        _cursor = new MenuCursor();
        // Added after the cards and the cancel panel so it draws above them.
        AddChild(_cursor);
        UpdateCursor();

        // Action menu panel
        BuildActionMenuPanel();

        // Item menu panel
        BuildItemMenuPanel();

        // Give browse panel
        BuildGivePanel();
    }

    private void BuildActionMenuPanel()
    {
        // Built tall enough for all five entries; ShowActionMenu resizes it to the actual count on
        // each open.
        _actionPanel = CreateMenuPanel(370, 60, 100, MaxActionOptions * 18 + 12);
        _actionPanel.Visible = false;
        AddChild(_actionPanel);

        _actionLabels = new Label[MaxActionOptions];
        for (int i = 0; i < MaxActionOptions; i++)
        {
            _actionLabels[i] = UITheme.CreateLabel("", 10);
            _actionLabels[i].Position = new Vector2(16, 6 + i * 18);
            _actionPanel.AddChild(_actionLabels[i]);
        }

        // The cursor is a child of the panel, so its MoveTo positions are relative to the panel.
        _actionCursor = new MenuCursor();
        _actionPanel.AddChild(_actionCursor);
    }

    private void BuildItemMenuPanel()
    {
        // Three rows at 18 pixels plus 12 padding gives a height of 66.
        _itemMenuPanel = CreateMenuPanel(370, 60, 100, 3 * 18 + 12);
        _itemMenuPanel.Visible = false;
        AddChild(_itemMenuPanel);

        _itemMenuLabels = new Label[3];
        for (int i = 0; i < 3; i++)
        {
            _itemMenuLabels[i] = UITheme.CreateLabel("", 10);
            _itemMenuLabels[i].Position = new Vector2(16, 6 + i * 18);
            _itemMenuPanel.AddChild(_itemMenuLabels[i]);
        }

        _itemMenuCursor = new MenuCursor();
        _itemMenuPanel.AddChild(_itemMenuCursor);
    }

    private void BuildGivePanel()
    {
        _givePanel = new Panel();
        _givePanel.Position = new Vector2(8, 40);
        // Height fits six rows: 6*18 + 12 = 120 pixels.
        _givePanel.Size = new Vector2(464, GiveVisible * 18 + 12);
        _givePanel.AddThemeStyleboxOverride("panel", UITheme.CreatePanelStyle());
        _givePanel.Visible = false;
        AddChild(_givePanel);

        _giveLabels = new Label[GiveVisible];
        _giveQtyLabels = new Label[GiveVisible];
        for (int i = 0; i < GiveVisible; i++)
        {
            _giveLabels[i] = UITheme.CreateLabel("", 10);
            _giveLabels[i].Position = new Vector2(16, 6 + i * 18);
            _givePanel.AddChild(_giveLabels[i]);

            _giveQtyLabels[i] = UITheme.CreateLabel("", 10);
            // Quantity labels start 70 pixels in from the panel's right edge, right-aligned.
            _giveQtyLabels[i].Position = new Vector2(_givePanel.Size.X - 70, 6 + i * 18);
            _giveQtyLabels[i].HorizontalAlignment = HorizontalAlignment.Right;
            _givePanel.AddChild(_giveQtyLabels[i]);
        }

        _giveCursor = new MenuCursor();
        _givePanel.AddChild(_giveCursor);
    }

    /// <summary>
    /// Builds one card for a member and writes its icon, name, level, HP bar, HP text and item
    /// label into the slot arrays at index, replacing whatever those entries held; index 0 gets the
    /// larger layout.
    /// </summary>
    private Panel CreateSlotPanel(float x, float y, float w, float h,
        Data.DaldedorInstance pkmn, int index)
    {
        var panel = new Panel();
        panel.Position = new Vector2(x, y);
        panel.Size = new Vector2(w, h);

        var style = new StyleBoxFlat();
        // Fainted members get the darker background, as in RebuildSlots.
        style.BgColor = pkmn.IsFainted ? UITheme.PanelBg : UITheme.PanelBgLight;
        style.BorderColor = UITheme.PanelBorder;
        style.SetBorderWidthAll(2);
        style.SetCornerRadiusAll(5);
        style.SetContentMarginAll(4);
        style.ShadowColor = UITheme.ShadowDrop;
        style.ShadowSize = 2;
        style.ShadowOffset = new Vector2(1, 2);
        style.ExpandMarginBottom = 4;
        style.ExpandMarginRight = 3;
        panel.AddThemeStyleboxOverride("panel", style);

        // Left accent stripe (type color)
        var accentColor = pkmn.IsFainted ? UITheme.AccentRed
            : (pkmn.Types?.Length > 0 ? TypeColors.Get(pkmn.Types[0]) : UITheme.AccentBlue);
        // The stripe is red for a fainted member, the first type's colour otherwise, and blue when
        // the member has no types.
        UITheme.AddAccentStripe(panel, accentColor, 3f);

        // Inner highlight (top glow)
        UITheme.AddInnerHighlight(panel, 4);

        // Type gradient header bar
        if (pkmn.Types?.Length > 0)
            UITheme.AddTypeGradientHeader(panel, pkmn.Types[0], 6f);

        // Subtle gradient overlay for depth
        UITheme.AddGradientOverlay(panel, 0.03f);

        // Layout — scale sprite slightly with slot size
        int iconSize = index == 0 ? 36 : 28;

        // Species icon
        _iconRects[index] = new TextureRect
        {
            Position = new Vector2(index == 0 ? 6 : 4, index == 0 ? 12 : 4),
            Size = new Vector2(iconSize, iconSize),
            ExpandMode = TextureRect.ExpandModeEnum.IgnoreSize,
            StretchMode = TextureRect.StretchModeEnum.KeepAspectCentered,
            TextureFilter = CanvasItem.TextureFilterEnum.Nearest,
            Texture = Systems.BattleSpriteCache.Instance?.GetIcon(pkmn.SpeciesDexNumber)
        };
        // The icon is 36 pixels on the large card and 28 on the small ones, drawn with nearest
        // filtering.
        panel.AddChild(_iconRects[index]);

        // Name label
        float textX = index == 0 ? 46 : 36;
        _nameLabels[index] = UITheme.CreateLabel(pkmn.DisplayName + pkmn.GenderSymbol, 10);
        _nameLabels[index].Position = new Vector2(textX, index == 0 ? 4 : 4);
        panel.AddChild(_nameLabels[index]);

        // Level label
        _levelLabels[index] = new GoldLabel($"Lv{pkmn.Level}", 8);
        // On the large card the level sits under the name; on small cards it sits on the name's
        // row at w - 50, near the right edge.
        _levelLabels[index].Position = new Vector2(index == 0 ? textX : w - 50, index == 0 ? 20 : 4);
        panel.AddChild(_levelLabels[index]);

        // HP bar + text
        float hpBarW = index == 0 ? 68 : 70;
        float hpBarH = 6;
        // HP and EXP bars are placed from the card's bottom, 20 and 10 pixels up: y = 44 and 54 on
        // the 64-pixel card, 16 and 26 on the 36-pixel ones.
        float hpBarY = h - 20;

        _hpBars[index] = new HpBar();
        _hpBars[index].Position = new Vector2(textX, hpBarY);
        panel.AddChild(_hpBars[index]);
        _hpBars[index].Initialize(hpBarW, hpBarH);
        // Initialize runs after the bar is added to the panel and before the first SetHp.
        _hpBars[index].SetHp(pkmn.HpPercent, false);

        _hpTextLabels[index] = UITheme.CreateLabel($"{pkmn.CurrentHp}/{pkmn.MaxHp}", 8);
        // HP text starts 8 pixels right of the bar's end.
        _hpTextLabels[index].Position = new Vector2(textX + hpBarW + 8, hpBarY);
        panel.AddChild(_hpTextLabels[index]);

        // EXP bar (thin bar below HP)
        {
            float expBarW = hpBarW;
            float expBarH = 3;
            float expY = h - 10;

            // EXP bar border
            var expBg = new ColorRect
            {
                Color = UITheme.HpBorder,
                Position = new Vector2(textX, expY - 1),
                Size = new Vector2(expBarW + 2, expBarH + 2)
            };
            // The border rect is 2 pixels wider and taller than the bar and offset up-left by one,
            // framing the dark background and fill.
            panel.AddChild(expBg);

            var expBarDark = new ColorRect
            {
                Color = UITheme.HpBg,
                Position = new Vector2(textX + 1, expY),
                Size = new Vector2(expBarW, expBarH)
            };
            panel.AddChild(expBarDark);

            // EXP fill
            float expFill = Mathf.Clamp(pkmn.ExpPercent, 0f, 1f);
            // Fill width scales with clamped EXP progress: a 70-pixel bar at 0.5 fills 35 pixels,
            // and values outside 0 to 1 are clamped.
            var expBarFill = new ColorRect
            {
                Color = UITheme.ExpBlue,
                Position = new Vector2(textX + 1, expY),
                Size = new Vector2(expBarW * expFill, expBarH)
            };
            panel.AddChild(expBarFill);
        }

        // Status badge
        if (pkmn.Status != Data.PersistentStatus.None)
        {
            // The 30×12 badge sits 38 pixels in from the right and 18 up from the bottom.
            var badge = UITheme.CreateStatusBadge(pkmn.Status, 30, 12);
            badge.Position = new Vector2(w - 38, h - 18);
            panel.AddChild(badge);
        }

        // Held item label
        _itemLabels[index] = UITheme.CreateLabel("", 8);
        // On the large card the item line sits below the level; on small cards it sits below the
        // name.
        _itemLabels[index].Position = new Vector2(textX, index == 0 ? 36 : 18);
        _itemLabels[index].AddThemeColorOverride("font_color", UITheme.AccentGoldDim);
        panel.AddChild(_itemLabels[index]);

        // Show held item for this daldedor
        if (!string.IsNullOrEmpty(pkmn.HeldItemId))
        {
            var itemData = Data.DataManager.Instance.GetItem(pkmn.HeldItemId);
            _itemLabels[index].Text = itemData?.Name ?? FormatItemId(pkmn.HeldItemId);
        }

        return panel;
    }

    private void UpdateCursor()
    {
        // Returns quietly if BuildUI has not created the cursor yet.
        if (_cursor == null) return;
        // Positions are fixed to the BuildUI layout: slot 0 at the large card's middle, slot 3 at
        // y = 36 + 6 + 2*39 = 120.
        if (_selectedSlot >= _partyCount)
            // CANCEL selected
            _cursor.MoveTo(new Vector2(_cancelPanel.Position.X - 10, _cancelPanel.Position.Y + 4));
        else if (_selectedSlot == 0)
            _cursor.MoveTo(new Vector2(-2, 40 + 24)); // Left: center of 64px card
        else
            _cursor.MoveTo(new Vector2(200, 36 + 6 + (_selectedSlot - 1) * 39)); // Right: center of 36px stacked card
    }

    private void SetInfo(string text)
    {
        // Does nothing until BuildUI has created the footer label.
        if (_infoLabel != null)
            _infoLabel.Text = string.IsNullOrEmpty(text) ? DefaultFooterHints : text;
    }

    private static string FormatItemId(string id)
    {
        // Splits on underscores and capitalises each word's first letter, so "big_red_stone"
        // becomes "Big Red Stone"; empty segments from doubled underscores stay empty.
        var words = id.Split('_');
        return string.Join(" ", System.Linq.Enumerable.Select(words, w =>
            w.Length > 0 ? char.ToUpper(w[0]) + w.Substring(1) : w));
    }
}
