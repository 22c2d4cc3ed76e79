/*
 * Shows the player's bag one pocket at a time and lets the player use items outside battle.
 * OnPushed builds every widget and then loads the first pocket, and HandleInput sends each event
 * to the handler for the current BagState. TryUseItem handles some items at once (repels, Sacred
 * Ash, flutes, the map, registered tools). For the others it stores the item id, and for TMs the
 * move name, in pending fields and opens the party panel. HandlePartyInput or HandleTmTeach then
 * applies the item to the chosen Daldedor and removes one from the bag. HidePartySelect clears the
 * pending fields and returns to Browse.
 */
using Godot;
using System;
using System.Collections.Generic;
using TorvaNo.Data;
using TorvaNo.Overworld;
using TorvaNo.Systems;

namespace TorvaNo.UI
{
    public partial class BagScreen : UIScreen
    {
        /// <summary>
        /// HandleInput switches on this value. ShowPartySelect is the only place that enters
        /// PartySelect, and HidePartySelect is the only place that returns to Browse.
        /// </summary>
        private enum BagState
        {
            Browse,       // Navigating items
            PartySelect,  // Choosing a Daldedor to target
        }

        private BagState _state = BagState.Browse;
        /// <summary>
        /// Index used for both UIConstants.PocketNames and UIConstants.PocketCategories, so those
        /// two arrays are read in the same order.
        /// </summary>
        private int _selectedPocket;
        /// <summary>
        /// Absolute index into _currentItems, not a row on screen. Subtract _scrollOffset to get
        /// the visible row.
        /// </summary>
        private int _selectedItem;
        /// <summary>
        /// Index of the item drawn in row 0. The visible window is _scrollOffset through
        /// _scrollOffset + 5.
        /// </summary>
        private int _scrollOffset;

        // Browse UI
        private Panel _mainPanel;
        private Label _pocketLabel;
        /// <summary>
        /// Each of these arrays holds six entries, one per visible row, filled by BuildUI and
        /// rewritten by RefreshItemList.
        /// </summary>
        private Label[] _itemLabels;
        private Label[] _qtyLabels;
        private TextureRect[] _itemIcons;
        private Label _descLabel;
        private Label _moneyLabel;
        private MenuCursor _cursor;

        // Party select UI
        private Panel _partyPanel;
        /// <summary>
        /// Six rows, one per party slot. Rows past the party size are hidden.
        /// </summary>
        private Label[] _partyLabels;
        private MenuCursor _partyCursor;
        /// <summary>
        /// Index into the player's party. It moves without wrapping and is reset to 0 each time the
        /// panel opens.
        /// </summary>
        private int _partyIndex;
        /// <summary>
        /// Set by TryUseItem just before ShowPartySelect and cleared by HidePartySelect, so it is
        /// only meaningful while in PartySelect.
        /// </summary>
        private string _pendingItemId;
        private string _pendingTmMove; // Non-null when teaching via TM from Bag

        // Cached item list for current pocket
        private List<(string id, int qty)> _currentItems = new();

        public override void OnPushed()
        {
            // BuildUI has to run first, because RefreshPocket writes into the labels it creates.
            BuildUI();
            RefreshPocket();
        }

        public override void TransitionIn()
        {
            // Starts fully transparent and fades alpha to 1 over 0.10 seconds.
            Modulate = new Color(1, 1, 1, 0);
            var tween = CreateTween();
            tween.TweenProperty(this, "modulate:a", 1.0f, 0.10f);
        }

        public override void TransitionOut()
        {
            // Only fades alpha to 0 over 0.08 seconds. Removing the screen is left to the UI
            // manager.
            var tween = CreateTween();
            tween.TweenProperty(this, "modulate:a", 0.0f, 0.08f);
        }

        public override void HandleInput(InputEvent @event)
        {
            switch (_state)
            {
                case BagState.Browse:
                    HandleBrowseInput(@event);
                    break;
                case BagState.PartySelect:
                    HandlePartyInput(@event);
                    break;
            }
        }

        // =====================================================
        // Browse state input
        // =====================================================
        private void HandleBrowseInput(InputEvent @event)
        {
            if (@event.IsActionPressed("move_left"))
            {
                // Adding the pocket count keeps the operand non-negative, because C# % can return
                // a negative value. With 5 pockets, moving left from 0 gives (0 - 1 + 5) % 5 = 4.
                _selectedPocket = (_selectedPocket - 1 + UIConstants.PocketNames.Length) % UIConstants.PocketNames.Length;
                // A new pocket always starts at its first item, scrolled to the top.
                _selectedItem = 0;
                _scrollOffset = 0;
                RefreshPocket();
            }
            else if (@event.IsActionPressed("move_right"))
            {
                _selectedPocket = (_selectedPocket + 1) % UIConstants.PocketNames.Length;
                _selectedItem = 0;
                _scrollOffset = 0;
                RefreshPocket();
            }
            else if (@event.IsActionPressed("move_up") && _currentItems.Count > 0)
            {
                _selectedItem--;
                // Moving up from the first item wraps to the last one.
                if (_selectedItem < 0) _selectedItem = _currentItems.Count - 1;
                if (_selectedItem < _scrollOffset) _scrollOffset = _selectedItem;
                // Keeps the selection inside the six-row window. With 10 items, moving up from 0
                // selects 9, and since 9 >= 0 + 6 the offset becomes 9 - 6 + 1 = 4, showing items
                // 4 to 9.
                if (_selectedItem >= _scrollOffset + 6)
                    _scrollOffset = _selectedItem - 6 + 1;
                RefreshItemList();
            }
            else if (@event.IsActionPressed("move_down") && _currentItems.Count > 0)
            {
                _selectedItem++;
                // Moving down past the last item wraps to 0.
                if (_selectedItem >= _currentItems.Count) _selectedItem = 0;
                if (_selectedItem >= _scrollOffset + 6)
                    _scrollOffset = _selectedItem - 6 + 1;
                // After wrapping to 0 the selection is above the window, so the view jumps back to
                // the top.
                if (_selectedItem < _scrollOffset) _scrollOffset = 0;
                RefreshItemList();
            }
            else if (@event.IsActionPressed("interact") && _currentItems.Count > 0)
            {
                TryUseItem();
            }
            else if (@event.IsActionPressed("cancel"))
            {
                // Cancel in Browse closes the whole bag screen.
                UIManager.Instance.PopScreen();
            }
        }

        /// <summary>
        /// Checks run in a fixed order and the first match wins. Battle-only items are stopped
        /// first, but only when item data exists; ids with no data fall through to the party panel.
        /// </summary>
        private void TryUseItem()
        {
            var (itemId, qty) = _currentItems[_selectedItem];
            var itemData = DataManager.Instance.GetItem(itemId);

            // Block items that can only be used in battle
            if (itemData != null && !itemData.UsableOutsideBattle)
            {
                _descLabel.Text = "Can't use that here.";
                return;
            }

            // Repel: use directly, don't ask for a Daldedor
            if (ItemEffects.IsRepel(itemId))
            {
                // Repels act with no target. They overwrite RepelStepsRemaining rather than adding
                // to it, and remove one from the current pocket's category.
                var bag = OverworldScene.Player?.Bag;
                var cat = UIConstants.PocketCategories[_selectedPocket];
                int steps = ItemEffects.GetRepelSteps(itemId);
                // If the repel has no step count or there is no bag, nothing is used and no
                // message is shown.
                if (steps > 0 && bag != null)
                {
                    OverworldScene.Player.RepelStepsRemaining = steps;
                    OverworldScene.Player.LastRepelUsed = itemId;
                    bag.RemoveItem(cat, itemId, 1);
                    RefreshPocket();
                    _descLabel.Text = "Used " + (itemData?.Name ?? itemId) + "!";
                }
                return;
            }

            // Town Map: open the fullscreen map
            if (DataManager.Instance.ResolveItemId(itemId) == 419) // TownMap
            {
                TownMapScreen.Open();
                return;
            }

            // Rod or Bicycle: registered to Y, which uses it in the overworld (a rod while facing water)
            if (ItemEffects.IsRod(itemId) || DataManager.Instance.ResolveItemId(itemId) == 427) // Bicycle
            {
                OverworldScene.Player.Bag.RegisteredItem = itemId;
                _descLabel.Text = (itemData?.Name ?? itemId) + " registered to Y.";
                return;
            }

            // Sacred Ash: revive all fainted Daldedor
            if (ItemEffects.IsSacredAsh(itemId))
            {
                // The ash is removed only when ApplySacredAsh reports success, but its message is
                // shown either way.
                var saParty = OverworldScene.Player?.Party;
                if (saParty != null)
                {
                    var (saOk, saMsg) = ItemEffects.ApplySacredAsh(saParty);
                    if (saOk)
                    {
                        var bag = OverworldScene.Player?.Bag;
                        var cat = UIConstants.PocketCategories[_selectedPocket];
                        bag?.RemoveItem(cat, itemId, 1);
                        RefreshPocket();
                    }
                    _descLabel.Text = saMsg;
                }
                return;
            }

            // Escape Rope: not usable from this menu
            if (ItemEffects.IsEscapeRope(itemId))
            {
                _descLabel.Text = "Can't use that here.";
                return;
            }

            // Encounter flute: doesn't need a Daldedor, sets overworld encounter rate
            if (ItemEffects.IsEncounterFlute(itemId))
            {
                // Flutes replace any earlier modifier: 0.5 for the black flute, 1.5 for any other
                // encounter flute. No flute is removed from the bag.
                if (DataManager.Instance.ResolveItemId(itemId) == 68) // BlackFlute
                {
                    OverworldScene.Player.EncounterRateModifier = 0.5f;
                    _descLabel.Text = "Wild Daldedor will appear less often!";
                }
                else
                {
                    OverworldScene.Player.EncounterRateModifier = 1.5f;
                    _descLabel.Text = "Wild Daldedor will appear more often!";
                }
                return;
            }

            // TM items: show party select with move-learning check
            if (itemData?.TmMove != null)
            {
                _pendingItemId = itemId;
                _pendingTmMove = itemData.TmMove;
                ShowPartySelect();
                return;
            }

            // Most items need a Daldedor target
            _pendingItemId = itemId;
            _pendingTmMove = null;
            ShowPartySelect();
        }

        // =====================================================
        // Party select
        // =====================================================
        private void ShowPartySelect()
        {
            var party = OverworldScene.Player?.Party;
            // With no party the state stays Browse and nothing opens.
            if (party == null || party.Count == 0) return;

            _state = BagState.PartySelect;
            _partyPanel.Visible = true;
            _partyIndex = 0;

            bool isEvoStone = ItemEffects.IsEvolutionStone(_pendingItemId);
            bool isTm = _pendingTmMove != null;

            for (int i = 0; i < 6; i++)
            {
                if (i < party.Count)
                {
                    var pk = party[i];
                    string status = pk.IsFainted ? " [FNT]" : "";
                    _partyLabels[i].Text = $"{pk.DisplayName}{status}  Lv.{pk.Level}  {pk.CurrentHp}/{pk.MaxHp}";

                    bool canUse;
                    // Only colours the row. A greyed-out Daldedor can still be picked, and the
                    // same check runs again on interact to show the failure message.
                    if (isTm)
                        canUse = CanTeachTm(pk, _pendingTmMove);
                    else if (isEvoStone)
                        canUse = ItemEffects.CheckEvolutionStone(_pendingItemId, pk) > 0;
                    else
                        canUse = ItemEffects.CanUse(_pendingItemId, pk);

                    _partyLabels[i].AddThemeColorOverride("font_color",
                        canUse ? UITheme.TextPrimary : UITheme.TextSecondary);
                    _partyLabels[i].Visible = true;
                }
                else
                {
                    _partyLabels[i].Text = "";
                    _partyLabels[i].Visible = false;
                }
            }

            UpdatePartyCursor();
        }

        /// <summary>
        /// Returns false for a fainted Daldedor or one that already knows the move (names compared
        /// case-insensitively). Otherwise DataManager decides whether the species can learn it.
        /// </summary>
        private static bool CanTeachTm(DaldedorInstance p, string moveName)
        {
            if (p.IsFainted) return false;
            foreach (var slot in p.Moves)
            {
                if (slot != null && string.Equals(slot.MoveName, moveName, StringComparison.OrdinalIgnoreCase))
                    return false;
            }
            return DataManager.Instance.CanLearnTm(p.SpeciesName, moveName);
        }

        private void HandlePartyInput(InputEvent @event)
        {
            var party = OverworldScene.Player?.Party;
            // Up and down stop at the ends here, unlike the wrapping list in Browse.
            if (party == null) return;

            if (@event.IsActionPressed("move_up") && _partyIndex > 0)
            {
                _partyIndex--;
                UpdatePartyCursor();
            }
            else if (@event.IsActionPressed("move_down") && _partyIndex < party.Count - 1)
            {
                _partyIndex++;
                UpdatePartyCursor();
            }
            else if (@event.IsActionPressed("interact"))
            {
                var target = party[_partyIndex];

                // TM teach path
                if (_pendingTmMove != null)
                {
                    HandleTmTeach(target);
                    return;
                }

                bool isEvoStone = ItemEffects.IsEvolutionStone(_pendingItemId);
                bool success;
                string message;

                if (isEvoStone)
                {
                    // Special path: evolution stones
                    int targetSpecies = ItemEffects.CheckEvolutionStone(_pendingItemId, target);
                    if (targetSpecies <= 0)
                    {
                        _descLabel.Text = "It won't have any effect.";
                        return;
                    }
                    // Consume the stone and show evolution animation
                    var bag = OverworldScene.Player?.Bag;
                    var cat = UIConstants.PocketCategories[_selectedPocket];
                    // The stone is removed and the panel closed before the evolution screen is
                    // pushed.
                    bag?.RemoveItem(cat, _pendingItemId, 1);
                    HidePartySelect();
                    RefreshPocket();
                    UIManager.Instance.PushScreen(new EvolutionScreen(target, targetSpecies));
                    return;
                }

                // Normal item use
                if (!ItemEffects.CanUse(_pendingItemId, target))
                {
                    _descLabel.Text = "It won't have any effect.";
                    return;
                }

                // Copied because HidePartySelect below clears _pendingItemId, and the Rare Candy
                // check still needs the id.
                string usedItemId = _pendingItemId;
                (success, message) = ItemEffects.Apply(_pendingItemId, target);

                // The item is removed only when Apply succeeds. In both cases the panel closes and
                // the returned message is shown.
                if (success)
                {
                    // Consume the item
                    var bag = OverworldScene.Player?.Bag;
                    var cat = UIConstants.PocketCategories[_selectedPocket];
                    bag?.RemoveItem(cat, _pendingItemId, 1);
                }

                HidePartySelect();
                RefreshPocket();
                _descLabel.Text = message;

                // Rare Candy may trigger evolution
                if (success && DataManager.Instance.ResolveItemId(usedItemId) == (int)ItemId.RareCandy)
                {
                    // Checked on the target after the level gained from the candy. A positive
                    // species id pushes an evolution screen on top of the bag.
                    int evoTarget = EvolutionChecker.CheckLevelUp(target);
                    if (evoTarget > 0)
                    {
                        UIManager.Instance.PushScreen(new EvolutionScreen(target, evoTarget));
                    }
                }
            }
            else if (@event.IsActionPressed("cancel"))
            {
                _pendingItemId = null;
                HidePartySelect();
            }
        }

        /// <summary>
        /// Runs as async void so it can wait for MoveLearnScreen without blocking input handling.
        /// </summary>
        private async void HandleTmTeach(DaldedorInstance target)
        {
            if (!CanTeachTm(target, _pendingTmMove))
            {
                // Determine why it can't be used
                foreach (var slot in target.Moves)
                {
                    if (slot != null && string.Equals(slot.MoveName, _pendingTmMove, StringComparison.OrdinalIgnoreCase))
                    {
                        _descLabel.Text = $"{target.DisplayName} already knows {_pendingTmMove}.";
                        return;
                    }
                }
                _descLabel.Text = $"{target.DisplayName} can't learn {_pendingTmMove}.";
                return;
            }

            var moveData = DataManager.Instance.GetMove(_pendingTmMove);
            if (moveData == null)
            {
                _descLabel.Text = "Move data not found.";
                return;
            }

            // Copied because HidePartySelect sets _pendingItemId to null before ConsumeTm needs
            // it.
            string tmItemId = _pendingItemId;

            // Check for empty slot
            int emptySlot = -1;
            // Picks the first empty move slot, if any.
            for (int i = 0; i < target.Moves.Length; i++)
            {
                if (target.Moves[i] == null) { emptySlot = i; break; }
            }

            if (emptySlot >= 0)
            {
                target.Moves[emptySlot] = DaldedorFactory.CreateMoveSlot(moveData);
                // Built before HidePartySelect, because that call sets _pendingTmMove to null.
                string learnedMsg = $"{target.DisplayName} learned {_pendingTmMove}!";
                HidePartySelect();
                ConsumeTm(tmItemId);
                _descLabel.Text = learnedMsg;
            }
            else
            {
                // When every slot is full, the replace screen decides what happens. The TM is
                // removed only if it reports Learned, and the pocket is refreshed either way.
                var learnScreen = new MoveLearnScreen(target, moveData);
                HidePartySelect();
                UIManager.Instance.PushScreen(learnScreen);
                await learnScreen.WaitForCloseAsync();
                if (learnScreen.Learned)
                    ConsumeTm(tmItemId);
                RefreshPocket();
            }
        }

        private void ConsumeTm(string tmItemId)
        {
            // Does nothing when there is no id. It removes from the TMs category directly rather
            // than from the selected pocket.
            if (string.IsNullOrEmpty(tmItemId)) return;
            var bag = OverworldScene.Player?.Bag;
            bag?.RemoveItem(ItemCategory.TMs, tmItemId, 1);
            RefreshPocket();
        }

        private void HidePartySelect()
        {
            // Sends input back to HandleBrowseInput and drops the pending item and move.
            _state = BagState.Browse;
            _partyPanel.Visible = false;
            _pendingItemId = null;
            _pendingTmMove = null;
        }

        private void UpdatePartyCursor()
        {
            // Rows are 20 px apart to match BuildPartyPanel's labels. Index 2 puts the cursor at y
            // = 8 + 40 = 48.
            _partyCursor?.MoveTo(new Vector2(4, 8 + _partyIndex * 20));
        }

        // =====================================================
        // UI construction
        // =====================================================
        private void BuildUI()
        {
            ApplyScreenBackground();

            // Pocket tab header bar
            var header = CreateHeaderBar("");

            _pocketLabel = UITheme.CreateLabel("", 12);
            _pocketLabel.Position = new Vector2(10, 5);
            header.AddChild(_pocketLabel);

            var arrows = UITheme.CreateSecondaryLabel("← →", 8);
            // Same width as the item panel, so the arrows sit 40 px from its right edge.
            float headerW = 464f;
            arrows.Position = new Vector2(headerW - 40, 8);
            header.AddChild(arrows);

            // Item list panel
            _mainPanel = new Panel();
            // The item panel starts at y 40 and is 124 px tall. Six rows 18 px apart start at y 5
            // for icons and y 6 for text.
            _mainPanel.Position = new Vector2(8, 40);
            _mainPanel.Size = new Vector2(464, 124);
            _mainPanel.AddThemeStyleboxOverride("panel", UITheme.CreatePanelStyle());
            AddChild(_mainPanel);

            UITheme.AddInnerHighlight(_mainPanel, 3);
            UITheme.AddGradientOverlay(_mainPanel, 0.03f);

            _itemLabels = new Label[6];
            _qtyLabels = new Label[6];
            _itemIcons = new TextureRect[6];

            for (int i = 0; i < 6; i++)
            {
                // Item icon (14x14)
                _itemIcons[i] = new TextureRect
                {
                    Position = new Vector2(16, 5 + i * 18),
                    Size = new Vector2(14, 14),
                    ExpandMode = TextureRect.ExpandModeEnum.IgnoreSize,
                    StretchMode = TextureRect.StretchModeEnum.KeepAspectCentered,
                };
                _itemIcons[i].TextureFilter = CanvasItem.TextureFilterEnum.Nearest;
                _mainPanel.AddChild(_itemIcons[i]);

                _itemLabels[i] = UITheme.CreateLabel("", 10);
                _itemLabels[i].Position = new Vector2(34, 6 + i * 18);
                _mainPanel.AddChild(_itemLabels[i]);

                _qtyLabels[i] = UITheme.CreateLabel("", 10);
                // Quantity labels start 70 px from the panel's right edge: 464 - 70 = 394.
                _qtyLabels[i].Position = new Vector2(_mainPanel.Size.X - 70, 6 + i * 18);
                _qtyLabels[i].HorizontalAlignment = HorizontalAlignment.Right;
                _mainPanel.AddChild(_qtyLabels[i]);
            }

            _cursor = new MenuCursor();
            _mainPanel.AddChild(_cursor);

            // Description + money panel
            var descPanel = new Panel();
            // Places the description panel 4 px below the item panel: 40 + 124 + 4 = 168.
            float descY = _mainPanel.Position.Y + _mainPanel.Size.Y + 4;
            descPanel.Position = new Vector2(8, descY);
            descPanel.Size = new Vector2(464, 36);
            descPanel.AddThemeStyleboxOverride("panel", UITheme.CreatePanelStyle());
            AddChild(descPanel);

            UITheme.AddInnerHighlight(descPanel, 3);

            _descLabel = UITheme.CreateLabel("", 10);
            _descLabel.Position = new Vector2(8, 4);
            _descLabel.Size = new Vector2(descPanel.Size.X - 16, 28);
            _descLabel.AutowrapMode = TextServer.AutowrapMode.WordSmart;
            descPanel.AddChild(_descLabel);

            // The money amount is written only once, here, with thousands separators. It shows 0
            // when there is no player.
            _moneyLabel = new GoldLabel($"${OverworldScene.Player?.Money ?? 0:N0}", 10);
            _moneyLabel.Position = new Vector2(380, 228);
            AddChild(_moneyLabel);

            // Footer
            CreateFooterHints("←→ Pocket  ↑↓ Select  Z Use  X Back");

            // The party panel is built last so it draws over the item list in the same spot. It
            // stays hidden until ShowPartySelect.
            BuildPartyPanel();
            _partyPanel.Visible = false;
        }

        private void BuildPartyPanel()
        {
            _partyPanel = new Panel();
            _partyPanel.Position = new Vector2(8, 40);
            // 136 px tall, enough for six rows 20 px apart.
            _partyPanel.Size = new Vector2(464, 136);
            _partyPanel.AddThemeStyleboxOverride("panel", UITheme.CreateMenuStyle());
            AddChild(_partyPanel);

            UITheme.AddInnerHighlight(_partyPanel, 3);

            _partyLabels = new Label[6];
            for (int i = 0; i < 6; i++)
            {
                _partyLabels[i] = UITheme.CreateLabel("", 8);
                _partyLabels[i].Position = new Vector2(16, 6 + i * 20);
                _partyLabels[i].Size = new Vector2(_partyPanel.Size.X - 32, 18);
                _partyPanel.AddChild(_partyLabels[i]);
            }

            _partyCursor = new MenuCursor();
            _partyPanel.AddChild(_partyCursor);
        }

        // =====================================================
        // Item list refresh
        // =====================================================
        private void RefreshPocket()
        {
            // Reads the bag again so that uses and removals show up. It runs after every change to
            // the bag.
            _pocketLabel.Text = UIConstants.PocketNames[_selectedPocket];

            var bag = OverworldScene.Player?.Bag;
            _currentItems.Clear();

            if (bag != null)
            {
                var cat = UIConstants.PocketCategories[_selectedPocket];

                // The key items pocket is read from bag.KeyItems, which holds ids only, so each
                // entry shows quantity 1.
                if (cat == ItemCategory.KeyItems)
                {
                    foreach (var item in bag.KeyItems)
                        _currentItems.Add((item, 1));
                }
                else
                {
                    foreach (var (itemId, quantity) in bag.GetPocket(cat))
                        _currentItems.Add((itemId, quantity));
                }
                // Sort A→Z by resolved item name so display order is stable
                // regardless of how items were stored or removed.
                _currentItems.Sort((a, b) =>
                    string.Compare(
                        DataManager.Instance.GetItem(a.id)?.Name ?? a.id,
                        DataManager.Instance.GetItem(b.id)?.Name ?? b.id,
                        StringComparison.OrdinalIgnoreCase));
            }

            // Clamp selection
            if (_selectedItem >= _currentItems.Count)
                _selectedItem = _currentItems.Count > 0 ? _currentItems.Count - 1 : 0;
            // Keeps the selected row from landing above the window after the clamp.
            if (_scrollOffset > _selectedItem)
                _scrollOffset = _selectedItem;

            RefreshItemList();
        }

        /// <summary>
        /// Fills the six rows starting at _scrollOffset and clears rows past the end of the list.
        /// It does not re-read the bag.
        /// </summary>
        private void RefreshItemList()
        {
            for (int i = 0; i < 6; i++)
            {
                int idx = _scrollOffset + i;
                if (idx < _currentItems.Count)
                {
                    var (itemId, qty) = _currentItems[idx];
                    var itemData = DataManager.Instance.GetItem(itemId);
                    // Falls back to a formatted id when the item has no data. TMs get their move
                    // name added, so every TM row shows what it teaches.
                    string baseName = itemData?.Name ?? UIConstants.FormatItemName(itemId);
                    if (itemData?.TmMove != null)
                        baseName += " " + itemData.TmMove;
                    _itemLabels[i].Text = baseName;
                    // A single item shows no count.
                    _qtyLabels[i].Text = qty > 1 ? $"x{qty}" : "";
                    _itemIcons[i].Texture = BattleSpriteCache.Instance?.GetItemIcon(itemId);
                    _itemIcons[i].Visible = true;
                }
                else
                {
                    _itemLabels[i].Text = "";
                    _qtyLabels[i].Text = "";
                    _itemIcons[i].Texture = null;
                    _itemIcons[i].Visible = false;
                }
            }

            // Converts the absolute selection into a screen row. With offset 4 and selection 9 the
            // cursor sits in row 5, at y = 8 + 90 = 98.
            int cursorRow = _selectedItem - _scrollOffset;
            if (cursorRow >= 0 && cursorRow < 6)
                _cursor?.MoveTo(new Vector2(6, 8 + cursorRow * 18));

            // Shows the selected item's description. It replaces any message from a previous use
            // until the next refresh.
            if (_selectedItem >= 0 && _selectedItem < _currentItems.Count)
            {
                var item = DataManager.Instance.GetItem(_currentItems[_selectedItem].id);
                _descLabel.Text = item?.Description ?? "";
            }
            else
            {
                _descLabel.Text = "";
            }
        }
    }
}
