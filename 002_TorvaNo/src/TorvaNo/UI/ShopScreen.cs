/*
 * A modal shop for buying and selling items. A five-state machine decides which handler
 * HandleInput sends each input event to. OnPushed keeps only priced stock, builds every panel once
 * and opens the BUY/SELL/EXIT menu; after that, each view only toggles panel visibility and
 * rewrites the same six list rows. Buying and selling share one quantity picker, and _isBuying and
 * _unitPrice tell it which side to complete. Both sides read and change the player's Money and Bag
 * through OverworldScene.Player, while the list and the picker share the index, scroll and sell
 * pocket fields.
 */
using Godot;
using TorvaNo.Data;
using TorvaNo.Overworld;

namespace TorvaNo.UI
{
    public partial class ShopScreen : UIScreen
    {
        /// <summary>
        /// The order here is tied to the case numbers in HandleMenuInput (0 buy, 1 sell, 2 exit),
        /// and the length sizes the menu panel and wraps the menu index.
        /// </summary>
        private static readonly string[] MenuOptions = { "BUY", "SELL", "EXIT" };
        /// <summary>
        /// Raw ids from the caller, resolved to ItemData only in OnPushed, so _shopItems stays
        /// empty until the screen is pushed.
        /// </summary>
        private readonly string[] _shopItemIds;
        /// <summary>
        /// Buyable stock in the order of the given ids; on the buy list _listIndex indexes this
        /// directly, with one extra row past the end for CANCEL.
        /// </summary>
        private readonly System.Collections.Generic.List<ItemData> _shopItems = new();

        /// <summary>
        /// BuyQuantity and SellQuantity share one input handler; they differ only so that cancel
        /// and UpdateDescription know which list lies underneath.
        /// </summary>
        private enum ShopState { MainMenu, BuyList, BuyQuantity, SellList, SellQuantity }

        // Menu
        private ShopState _state = ShopState.MainMenu;
        private Panel _menuPanel;
        private MenuCursor _menuCursor;
        /// <summary>
        /// Kept in 0..MenuOptions.Length-1 by modular wrap, and reset to 0 each time the menu is
        /// shown.
        /// </summary>
        private int _menuIndex;

        // List
        private Panel _listPanel;
        private Label _titleLabel;
        private Label _arrowHint;
        /// <summary>
        /// The label arrays hold exactly six rows each, built in BuildItemList, and every refresh
        /// loop assumes that fixed count.
        /// </summary>
        private Label[] _itemLabels;
        private Label[] _countLabels;
        private GoldLabel[] _priceLabels;
        private MenuCursor _listCursor;
        /// <summary>
        /// Absolute index into the current list including its CANCEL row, so it ranges over
        /// 0..Count.
        /// </summary>
        private int _listIndex;
        /// <summary>
        /// Index of the entry drawn in the top visible row; row i shows entry _listScroll + i.
        /// </summary>
        private int _listScroll;

        // Description
        private Panel _descPanel;
        private Label _descLabel;

        // Quantity picker
        private Panel _qtyPanel;
        private Label _qtyNameLabel;
        private Label _qtyCountLabel;
        private Label _qtyCostLabel;
        /// <summary>
        /// _quantity stays within 1.._maxQuantity; _unitPrice is the full price when buying and
        /// half price when selling, and _isBuying picks which completion runs.
        /// </summary>
        private int _quantity;
        private int _maxQuantity;
        private int _unitPrice;
        private bool _isBuying;

        // Sell
        private int _sellPocket;
        /// <summary>
        /// Sellable entries of the current pocket with their counts, rebuilt by RefreshSellItems
        /// whenever the pocket changes or a sale completes.
        /// </summary>
        private System.Collections.Generic.List<(string Id, int Count)> _sellItems = new();

        // Shared
        private Label _moneyLabel;
        private Panel _headerPanel;
        private Label _footerLabel;

        /// <summary>
        /// Only stores the ids; no nodes exist until OnPushed calls BuildUI.
        /// </summary>
        public ShopScreen(string[] shopItemIds) { _shopItemIds = shopItemIds; }

        public override void OnPushed()
        {
            // Ids that DataManager cannot resolve, or that resolve to an item without a positive
            // price, are dropped, so every buy row has a usable price to divide by.
            foreach (var id in _shopItemIds)
            {
                var item = DataManager.Instance.GetItem(id);
                if (item != null && item.Price > 0)
                    _shopItems.Add(item);
            }
            // BuildUI must run before ShowMainMenu, because that method writes to panels and
            // labels that BuildUI creates.
            BuildUI();
            ShowMainMenu();
        }

        public override void TransitionIn() { }
        /// <summary>
        /// Fades the whole screen's alpha to zero over 0.08 seconds; TransitionIn has no matching
        /// fade, so the screen appears at once.
        /// </summary>
        public override void TransitionOut()
        {
            var tween = CreateTween();
            tween.TweenProperty(this, "modulate:a", 0f, 0.08f);
        }

        public override void HandleInput(InputEvent @event)
        {
            // Left and right are read only in the sell list and the picker; in the other states
            // those events match no branch and are ignored.
            switch (_state)
            {
                case ShopState.MainMenu: HandleMenuInput(@event); break;
                case ShopState.BuyList: HandleBuyListInput(@event); break;
                case ShopState.BuyQuantity: HandleQuantityInput(@event); break;
                case ShopState.SellList: HandleSellListInput(@event); break;
                case ShopState.SellQuantity: HandleQuantityInput(@event); break;
            }
        }

        // ── Main Menu ────────────────────────────────────────────────

        private void ShowMainMenu()
        {
            // Hides the list, description and picker panels that the buy and sell views leave
            // visible, and always restarts at the top option.
            _state = ShopState.MainMenu;
            _menuPanel.Visible = true;
            _listPanel.Visible = false;
            _descPanel.Visible = false;
            _qtyPanel.Visible = false;
            _titleLabel.Text = "SHOP";
            _arrowHint.Visible = false;
            if (_footerLabel != null)
                _footerLabel.Text = "↑↓ Select  Z Confirm  X Back";
            _menuIndex = 0;
            UpdateMenuCursor();
        }

        private void HandleMenuInput(InputEvent @event)
        {
            if (@event.IsActionPressed("move_up"))
            {
                // Adding Length before the modulo keeps the result non-negative: from 0, (0 - 1 +
                // 3) % 3 = 2 wraps to EXIT.
                _menuIndex = (_menuIndex - 1 + MenuOptions.Length) % MenuOptions.Length;
                UpdateMenuCursor();
            }
            else if (@event.IsActionPressed("move_down"))
            {
                _menuIndex = (_menuIndex + 1) % MenuOptions.Length;
                UpdateMenuCursor();
            }
            else if (@event.IsActionPressed("interact"))
            {
                switch (_menuIndex)
                {
                    case 0: ShowBuyList(); break;
                    case 1: ShowSellList(); break;
                    // EXIT and cancel both close the shop by asking UIManager to pop this screen.
                    case 2: UIManager.Instance.PopScreen(); break;
                }
            }
            else if (@event.IsActionPressed("cancel"))
                UIManager.Instance.PopScreen();
        }

        private void UpdateMenuCursor()
        {
            // Rows are 18 px apart from y = 8, two pixels below the option labels at 6 + i * 18;
            // the move is skipped while the cursor is null.
            _menuCursor?.MoveTo(new Vector2(4, 8 + _menuIndex * 18));
        }

        // ── Buy List ─────────────────────────────────────────────────

        private void ShowBuyList()
        {
            // Opening the buy list always starts at the first item with the window scrolled to the
            // top.
            _state = ShopState.BuyList;
            _menuPanel.Visible = false;
            _listPanel.Visible = true;
            _descPanel.Visible = true;
            _qtyPanel.Visible = false;
            _titleLabel.Text = "BUY";
            _arrowHint.Visible = false;
            if (_footerLabel != null)
                _footerLabel.Text = "↑↓ Select  Z Buy  X Back";
            _listIndex = 0;
            _listScroll = 0;
            // All six count labels are shown again because the sell view hides them on its CANCEL
            // and blank rows.
            for (int i = 0; i < 6; i++) _countLabels[i].Visible = true;
            RefreshBuyList();
        }

        private void HandleBuyListInput(InputEvent @event)
        {
            int total = _shopItems.Count + 1; // items + CANCEL

            if (@event.IsActionPressed("move_up"))
            {
                // Up from the first row wraps to CANCEL and down from CANCEL wraps to the first
                // item; ClampScroll then moves the six-row window to keep the selection visible.
                _listIndex--;
                if (_listIndex < 0) _listIndex = total - 1;
                ClampScroll(total);
                RefreshBuyList();
            }
            else if (@event.IsActionPressed("move_down"))
            {
                _listIndex++;
                if (_listIndex >= total) _listIndex = 0;
                ClampScroll(total);
                RefreshBuyList();
            }

            else if (@event.IsActionPressed("interact"))
            {
                // Any index at or past the stock count can only be the CANCEL row.
                if (_listIndex >= _shopItems.Count)
                {
                    ShowMainMenu();
                    return;
                }
                var item = _shopItems[_listIndex];
                // A missing player counts as zero money, so nothing can be bought then.
                int playerMoney = OverworldScene.Player?.Money ?? 0;
                // Checking one unit's price here means ShowBuyQuantity always sees at least one
                // affordable unit; the message stays until the next refresh rewrites the
                // description.
                if (playerMoney < item.Price)
                {
                    _descLabel.Text = "You don't have enough money.";
                    return;
                }
                ShowBuyQuantity(item);
            }
            else if (@event.IsActionPressed("cancel")) ShowMainMenu();
        }

        /// <summary>
        /// Redraws the six visible rows from _listScroll: stock rows with name, price and the count
        /// already in the bag, then the CANCEL row, then blanks. It also moves the cursor and
        /// rewrites the description and money, so every move and every purchase ends here.
        /// </summary>
        private void RefreshBuyList()
        {
            int total = _shopItems.Count;
            var bag = OverworldScene.Player?.Bag;
            for (int i = 0; i < 6; i++)
            {
                int idx = _listScroll + i;
                if (idx < total)
                {
                    var item = _shopItems[idx];
                    _itemLabels[i].Text = item.Name;
                    _priceLabels[i].Text = $"${item.Price:N0}";
                    _itemLabels[i].AddThemeColorOverride("font_color", UITheme.TextPrimary);
                    // The owned count is looked up by category and id; with no player bag it reads
                    // as 0 and the label stays empty.
                    int owned = bag?.GetItemCount(item.Category, item.Id) ?? 0;
                    _countLabels[i].Text = owned > 0 ? $"In Bag: {owned}" : "";
                    _countLabels[i].Visible = true;
                }
                else if (idx == total)
                {
                    _itemLabels[i].Text = "CANCEL";
                    _priceLabels[i].Text = "";
                    _countLabels[i].Text = "";
                    _itemLabels[i].AddThemeColorOverride("font_color", UITheme.TextPrimary);
                }
                else
                {
                    _itemLabels[i].Text = "";
                    _priceLabels[i].Text = "";
                    _countLabels[i].Text = "";
                }
            }
            UpdateListCursor();
            UpdateDescription();
            RefreshMoney();
        }

        // ── Buy Quantity ─────────────────────────────────────────────

        private void ShowBuyQuantity(ItemData item)
        {
            _state = ShopState.BuyQuantity;
            _isBuying = true;
            _unitPrice = item.Price;
            _quantity = 1;
            int playerMoney = OverworldScene.Player?.Money ?? 0;
            // Caps the picker at what the player can afford and at 99: with 250 money and a price
            // of 30, 250 / 30 gives 8 units. The price is positive here because OnPushed filtered
            // the stock, and the floor of 1 keeps the picker usable.
            _maxQuantity = Mathf.Min(99, playerMoney / item.Price);
            if (_maxQuantity < 1) _maxQuantity = 1;
            // The list stays visible underneath, and the picker draws over it through the ZIndex
            // set in BuildQuantityPicker.
            _qtyPanel.Visible = true;
            _qtyNameLabel.Text = item.Name;
            UpdateQuantityDisplay();
        }

        // ── Sell List ────────────────────────────────────────────────

        private void ShowSellList()
        {
            _state = ShopState.SellList;
            _menuPanel.Visible = false;
            _listPanel.Visible = true;
            _descPanel.Visible = true;
            _qtyPanel.Visible = false;
            // The arrow hint shows only in the sell view, where left and right switch pockets.
            _arrowHint.Visible = true;
            if (_footerLabel != null)
                _footerLabel.Text = "←→ Pocket  ↑↓ Select  Z Sell  X Back";
            // A saved key item pocket would list nothing sellable, so the view falls back to
            // pocket 0.
            if (UIConstants.PocketCategories[_sellPocket] == ItemCategory.KeyItems)
                _sellPocket = 0;
            _listIndex = 0;
            _listScroll = 0;
            // The snapshot must be rebuilt before drawing, since RefreshSellList reads only
            // _sellItems and never the bag.
            RefreshSellItems();
            RefreshSellList();
        }

        private void HandleSellListInput(InputEvent @event)
        {
            // Counts the CANCEL row, as the buy list does.
            int total = _sellItems.Count + 1;

            // A pocket switch returns at once, since AdvanceSellPocket has already reset the index
            // and redrawn the list.
            if (@event.IsActionPressed("move_left")) { AdvanceSellPocket(-1); return; }
            else if (@event.IsActionPressed("move_right")) { AdvanceSellPocket(1); return; }
            else if (@event.IsActionPressed("move_up"))
            {
                _listIndex--;
                if (_listIndex < 0) _listIndex = total - 1;
                ClampScroll(total);
                RefreshSellList();
            }
            else if (@event.IsActionPressed("move_down"))
            {
                _listIndex++;
                if (_listIndex >= total) _listIndex = 0;
                ClampScroll(total);
                RefreshSellList();
            }

            else if (@event.IsActionPressed("interact"))
            {
                if (_listIndex >= _sellItems.Count) { ShowMainMenu(); return; }
                // The count is what the bag held when the snapshot was taken, and it becomes the
                // upper bound of the sell picker.
                var (id, count) = _sellItems[_listIndex];
                var item = DataManager.Instance.GetItem(id);
                // The id is looked up again, and the sale is refused if the item no longer
                // resolves or has no positive price.
                if (item == null || item.Price <= 0) { _descLabel.Text = "I can't buy that from you."; return; }
                ShowSellQuantity(item, count);
            }
            else if (@event.IsActionPressed("cancel")) ShowMainMenu();
        }

        /// <summary>
        /// Steps through the pockets in the given direction, wrapping at either end and skipping
        /// key item pockets. The loop stops if it comes back to the starting pocket, so it ends
        /// even when every other pocket holds key items. With four pockets at index 0 and direction
        /// -1, (0 - 1 + 4) % 4 gives 3.
        /// </summary>
        private void AdvanceSellPocket(int direction)
        {
            int start = _sellPocket;
            do
            {
                _sellPocket = (_sellPocket + direction + UIConstants.PocketNames.Length) % UIConstants.PocketNames.Length;
            } while (UIConstants.PocketCategories[_sellPocket] == ItemCategory.KeyItems && _sellPocket != start);
            _listIndex = 0;
            _listScroll = 0;
            RefreshSellItems();
            RefreshSellList();
        }

        /// <summary>
        /// Rebuilds the snapshot from the bag's current pocket, keeping only entries that
        /// DataManager resolves to an item with a positive price; with no player bag or a key item
        /// pocket the list stays empty, leaving only CANCEL.
        /// </summary>
        private void RefreshSellItems()
        {
            _sellItems.Clear();
            var bag = OverworldScene.Player?.Bag;
            if (bag == null) return;
            var cat = UIConstants.PocketCategories[_sellPocket];
            if (cat == ItemCategory.KeyItems) return;
            foreach (var (id, count) in bag.GetPocket(cat))
            {
                var item = DataManager.Instance.GetItem(id);
                if (item != null && item.Price > 0) _sellItems.Add((id, count));
            }
        }

        /// <summary>
        /// Draws six rows the way RefreshBuyList does, but with the owned count and the sell price,
        /// and writes the pocket name into the title.
        /// </summary>
        private void RefreshSellList()
        {
            _titleLabel.Text = "SELL — " + UIConstants.PocketNames[_sellPocket];
            int total = _sellItems.Count;

            for (int i = 0; i < 6; i++)
            {
                int idx = _listScroll + i;
                if (idx < total)
                {
                    var (id, count) = _sellItems[idx];
                    var item = DataManager.Instance.GetItem(id);
                    // The sell price is half the item price with integer division, so 75 sells for
                    // 37 and 1 for 0. ShowSellQuantity uses the same rule, so the row price
                    // matches the picker's unit price.
                    int sellPrice = (item?.Price ?? 0) / 2;
                    // Falls back to a name formatted from the id if the item lookup fails.
                    _itemLabels[i].Text = item?.Name ?? UIConstants.FormatItemName(id);
                    _countLabels[i].Text = $"x{count}";
                    _countLabels[i].Visible = true;
                    _priceLabels[i].Text = $"${sellPrice:N0}";
                    _itemLabels[i].AddThemeColorOverride("font_color", UITheme.TextPrimary);
                }
                else if (idx == total)
                {
                    _itemLabels[i].Text = "CANCEL";
                    _countLabels[i].Text = "";
                    // Count labels are hidden on CANCEL and blank rows, which is why ShowBuyList
                    // turns them all back on.
                    _countLabels[i].Visible = false;
                    _priceLabels[i].Text = "";
                    _itemLabels[i].AddThemeColorOverride("font_color", UITheme.TextPrimary);
                }
                else
                {
                    _itemLabels[i].Text = "";
                    _countLabels[i].Text = "";
                    _countLabels[i].Visible = false;
                    _priceLabels[i].Text = "";
                }
            }
            UpdateListCursor();
            UpdateDescription();
            RefreshMoney();
        }

        // ── Sell Quantity ────────────────────────────────────────────

        private void ShowSellQuantity(ItemData item, int maxOwned)
        {
            _state = ShopState.SellQuantity;
            _isBuying = false;
            // The same half-price rule as the row display; the picker is capped by the owned count
            // and by 99, and never goes below 1.
            _unitPrice = item.Price / 2;
            _quantity = 1;
            _maxQuantity = Mathf.Min(99, maxOwned);
            if (_maxQuantity < 1) _maxQuantity = 1;
            _qtyPanel.Visible = true;
            _qtyNameLabel.Text = item.Name;
            UpdateQuantityDisplay();
        }

        // ── Shared Quantity Logic ────────────────────────────────────

        private void HandleQuantityInput(InputEvent @event)
        {
            // Up and down change the amount by one, right and left by ten, each clamped to
            // 1.._maxQuantity: with a maximum of 8, right from 1 gives min(8, 11) = 8, and left
            // from 8 gives max(1, -2) = 1.
            if (@event.IsActionPressed("move_up"))
            {
                _quantity = Mathf.Min(_maxQuantity, _quantity + 1);
                UpdateQuantityDisplay();
            }
            else if (@event.IsActionPressed("move_down"))
            {
                _quantity = Mathf.Max(1, _quantity - 1);
                UpdateQuantityDisplay();
            }
            else if (@event.IsActionPressed("move_right"))
            {
                _quantity = Mathf.Min(_maxQuantity, _quantity + 10);
                UpdateQuantityDisplay();
            }
            else if (@event.IsActionPressed("move_left"))
            {
                _quantity = Mathf.Max(1, _quantity - 10);
                UpdateQuantityDisplay();
            }
            else if (@event.IsActionPressed("interact"))
            {
                if (_isBuying) CompletePurchase();
                else CompleteSale();
            }
            else if (@event.IsActionPressed("cancel"))
            {
                // Cancel only hides the picker and restores the list state; the index and scroll
                // are untouched, so the same row stays selected without a redraw.
                _qtyPanel.Visible = false;
                _state = _isBuying ? ShopState.BuyList : ShopState.SellList;
            }
        }

        private void UpdateQuantityDisplay()
        {
            _qtyCountLabel.Text = $"x{_quantity}";
            // The total is recomputed from quantity and unit price on every change: 3 units at 37
            // shows $111.
            int total = _quantity * _unitPrice;
            _qtyCostLabel.Text = $"${total:N0}";
        }

        private void CompletePurchase()
        {
            // Checks the total against current money again before charging, then adds the units to
            // the bag under the item's category. _listIndex still points at the chosen stock row
            // because the picker never moves it.
            int total = _quantity * _unitPrice;
            var player = OverworldScene.Player;
            if (player == null || player.Money < total) return;
            var item = _shopItems[_listIndex];
            player.Money -= total;
            player.Bag.AddItem(item.Category, item.Id, _quantity);
            _qtyPanel.Visible = false;
            _state = ShopState.BuyList;
            // The redraw comes before the thank-you text, since its description update would
            // otherwise overwrite the message.
            RefreshBuyList();
            _descLabel.Text = "Here you are! Thank you!";
        }

        private void CompleteSale()
        {
            // Pays the total and removes the units from the bag in the current pocket's category,
            // then rebuilds the snapshot because a sold-out entry disappears.
            int total = _quantity * _unitPrice;
            var player = OverworldScene.Player;
            if (player == null) return;
            var (id, _) = _sellItems[_listIndex];
            var item = DataManager.Instance.GetItem(id);
            if (item == null) return;
            player.Money += total;
            player.Bag.RemoveItem(UIConstants.PocketCategories[_sellPocket], id, _quantity);
            _qtyPanel.Visible = false;
            _state = ShopState.SellList;
            RefreshSellItems();
            // Pulls the index back to at most the new count, which is the CANCEL row: selling all
            // of entry 2 out of three entries leaves two, so index 2 becomes CANCEL.
            if (_listIndex > _sellItems.Count) _listIndex = _sellItems.Count;
            // Scrolls the window again for the possibly shorter list, counting CANCEL.
            ClampScroll(_sellItems.Count + 1);
            RefreshSellList();
            // Set after RefreshSellList so its description update does not overwrite this message.
            _descLabel.Text = $"Turned over the {item.Name} for ${total:N0}.";
        }

        // ── Helpers ──────────────────────────────────────────────────

        private void UpdateListCursor()
        {
            // The cursor row is the selection's offset inside the six-row window, and the cursor
            // is left in place if that offset falls outside it. An x of 6 and a y of 8 + row * 18
            // line it up beside the list labels at 18 and 6 + i * 18.
            int row = _listIndex - _listScroll;
            if (row >= 0 && row < 6)
                _listCursor?.MoveTo(new Vector2(6, 8 + row * 18));
        }

        /// <summary>
        /// The list that the index refers to is chosen from _state, so this must run after the
        /// state is set; any index past the list, such as CANCEL, clears the text.
        /// </summary>
        private void UpdateDescription()
        {
            // For buy states the list contains CANCEL at the end
            if (_state == ShopState.BuyList || _state == ShopState.BuyQuantity)
            {
                if (_listIndex >= 0 && _listIndex < _shopItems.Count)
                    _descLabel.Text = _shopItems[_listIndex].Description;
                else
                    _descLabel.Text = "";
            }
            else
            {
                // Sell states
                if (_listIndex >= 0 && _listIndex < _sellItems.Count)
                {
                    var item = DataManager.Instance.GetItem(_sellItems[_listIndex].Id);
                    _descLabel.Text = item?.Description ?? "";
                }
                else
                    _descLabel.Text = "";
            }
        }

        private void ClampScroll(int totalItems)
        {
            // Moves the six-row window only as far as needed to contain _listIndex. Selecting
            // index 7 with scroll 0 gives 7 - 6 + 1 = 2, showing entries 2 to 7, and moving up to
            // index 1 with scroll 2 sets scroll to 1. Wrapping to CANCEL or to the top follows the
            // same rule.
            if (_listIndex < _listScroll) _listScroll = _listIndex;
            if (_listIndex >= _listScroll + 6)
                _listScroll = _listIndex - 6 + 1;
            if (_listScroll < 0) _listScroll = 0;
        }

        /// <summary>
        /// Reads the player's money fresh on every call, shows 0 when there is no player, and
        /// groups digits with the N0 format.
        /// </summary>
        private void RefreshMoney() { _moneyLabel.Text = $"${(OverworldScene.Player?.Money ?? 0):N0}"; }

        // ── UI Construction ──────────────────────────────────────────

        private void BuildUI()
        {
            // Creates every node once, in an order that matters: header labels first, then the
            // menu, list and picker, and the description panel last, because its position is
            // computed from the list panel's.
            ApplyScreenBackground();

            _headerPanel = CreateHeaderBar("");
            // The money widgets are placed relative to the header's right edge, so they follow its
            // width.
            float headerW = _headerPanel.Size.X;

            // "$" icon on right side
            var dollarIcon = UITheme.CreateLabel("$", 10);
            dollarIcon.Position = new Vector2(headerW - 120, 6);
            _headerPanel.AddChild(dollarIcon);

            // Money amount
            _moneyLabel = new GoldLabel($"{(OverworldScene.Player?.Money ?? 0):N0}", 10);
            _moneyLabel.Position = new Vector2(headerW - 108, 6);
            _moneyLabel.Size = new Vector2(96, 18);
            _moneyLabel.HorizontalAlignment = HorizontalAlignment.Right;
            _headerPanel.AddChild(_moneyLabel);

            // Title label (used by all states: SHOP, BUY, SELL)
            _titleLabel = UITheme.CreateLabel("", 12);
            _titleLabel.Position = new Vector2(10, 5);
            _headerPanel.AddChild(_titleLabel);

            // Arrow hint for sell pockets
            _arrowHint = UITheme.CreateLabel("< >", 8);
            _arrowHint.Position = new Vector2(180, 8);
            _arrowHint.AddThemeColorOverride("font_color", UITheme.TextSecondary);
            _arrowHint.Visible = false;
            // Hidden until ShowSellList turns it on; every other view hides it again.
            _headerPanel.AddChild(_arrowHint);

            BuildMainMenu();
            BuildItemList();
            BuildQuantityPicker();
            BuildDescPanel();

            // Footer hints
            _footerLabel = CreateFooterHints("↑↓ Select  Z Buy  X Back");
        }

        private void BuildMainMenu()
        {
            float menuW = 100;
            // Panel height grows with the option count: three options at 18 px plus 14 px of
            // padding gives 68, and the panel is centered and then lifted 20 px above the middle.
            float menuH = MenuOptions.Length * 18 + 14;
            _menuPanel = new Panel();
            _menuPanel.Position = new Vector2((UITheme.ViewportW - menuW) / 2, (UITheme.ViewportH - menuH) / 2 - 20);
            _menuPanel.Size = new Vector2(menuW, menuH);
            _menuPanel.AddThemeStyleboxOverride("panel", UITheme.CreateMenuStyle());
            AddChild(_menuPanel);
            UITheme.AddInnerHighlight(_menuPanel);

            for (int i = 0; i < MenuOptions.Length; i++)
            {
                var lbl = UITheme.CreateLabel(MenuOptions[i], 10);
                lbl.Position = new Vector2(20, 6 + i * 18);
                _menuPanel.AddChild(lbl);
            }
            // Added after the option labels, so it draws above them as the panel's last child.
            _menuCursor = new MenuCursor();
            _menuPanel.AddChild(_menuCursor);
        }

        private void BuildItemList()
        {
            // A fixed 464 by 124 leaves room for six 18 px rows starting at y = 6, ending at 114;
            // ClipContents hides anything that spills out.
            float listW = 464;
            float listH = 124;
            _listPanel = new Panel();
            _listPanel.Position = new Vector2((UITheme.ViewportW - listW) / 2, 40);
            _listPanel.Size = new Vector2(listW, listH);
            _listPanel.AddThemeStyleboxOverride("panel", UITheme.CreatePanelStyle());
            _listPanel.ClipContents = true;
            _listPanel.Visible = false;
            AddChild(_listPanel);
            UITheme.AddInnerHighlight(_listPanel);
            UITheme.AddGradientOverlay(_listPanel);

            _itemLabels = new Label[6];
            _countLabels = new Label[6];
            _priceLabels = new GoldLabel[6];

            // Each row has the name at the left, then a right-aligned count column and a
            // right-aligned price column near the right edge, all sharing the 18 px row pitch.
            for (int i = 0; i < 6; i++)
            {
                _itemLabels[i] = UITheme.CreateLabel("", 10);
                _itemLabels[i].Position = new Vector2(18, 6 + i * 18);
                _listPanel.AddChild(_itemLabels[i]);

                _countLabels[i] = UITheme.CreateLabel("", 8);
                _countLabels[i].Position = new Vector2(listW - 170, 8 + i * 18);
                _countLabels[i].Size = new Vector2(70, 18);
                _countLabels[i].HorizontalAlignment = HorizontalAlignment.Right;
                _countLabels[i].AddThemeColorOverride("font_color", UITheme.TextSecondary);
                _listPanel.AddChild(_countLabels[i]);

                _priceLabels[i] = new GoldLabel("", 10);
                _priceLabels[i].Position = new Vector2(listW - 90, 6 + i * 18);
                _priceLabels[i].Size = new Vector2(74, 18);
                _priceLabels[i].HorizontalAlignment = HorizontalAlignment.Right;
                _listPanel.AddChild(_priceLabels[i]);
            }
            _listCursor = new MenuCursor();
            _listPanel.AddChild(_listCursor);
        }

        private void BuildQuantityPicker()
        {
            float pickerW = 150;
            float pickerH = 66;
            _qtyPanel = new Panel();
            // Centered on the viewport, so it overlaps the list and description panels below it.
            _qtyPanel.Position = new Vector2((UITheme.ViewportW - pickerW) / 2, (UITheme.ViewportH - pickerH) / 2);
            _qtyPanel.Size = new Vector2(pickerW, pickerH);
            _qtyPanel.AddThemeStyleboxOverride("panel", UITheme.CreateMenuStyle());
            // ZIndex 10 draws the picker above the panels it overlaps.
            _qtyPanel.ZIndex = 10;
            _qtyPanel.Visible = false;
            AddChild(_qtyPanel);
            UITheme.AddInnerHighlight(_qtyPanel);

            _qtyNameLabel = UITheme.CreateLabel("", 10);
            _qtyNameLabel.Position = new Vector2(10, 6);
            _qtyNameLabel.Size = new Vector2(pickerW - 20, 18);
            _qtyPanel.AddChild(_qtyNameLabel);

            _qtyCountLabel = UITheme.CreateLabel("x1", 12);
            _qtyCountLabel.Position = new Vector2(10, 26);
            _qtyPanel.AddChild(_qtyCountLabel);

            var hint = UITheme.CreateLabel("▲▼", 8);
            hint.Position = new Vector2(pickerW - 30, 28);
            hint.AddThemeColorOverride("font_color", UITheme.TextSecondary);
            _qtyPanel.AddChild(hint);

            _qtyCostLabel = new GoldLabel("$0", 10);
            _qtyCostLabel.Position = new Vector2(10, 46);
            _qtyCostLabel.Size = new Vector2(pickerW - 20, 18);
            _qtyCostLabel.HorizontalAlignment = HorizontalAlignment.Right;
            _qtyPanel.AddChild(_qtyCostLabel);
        }

        private void BuildDescPanel()
        {
            // 4px gap between list panel bottom and desc panel top
            float descY = _listPanel.Position.Y + _listPanel.Size.Y + 4;
            // Fill all available space between desc panel and footer
            float available = 246 - descY - 4;
            // The list ends at 40 + 124 = 164, so descY is 168 and the height is 246 - 168 - 4 =
            // 74; the floor of 28 applies only when less space than that is left.
            float descH = available < 28 ? 28 : available;
            _descPanel = new Panel();
            _descPanel.Position = new Vector2(8, descY);
            _descPanel.Size = new Vector2(464, descH);
            _descPanel.AddThemeStyleboxOverride("panel", UITheme.CreatePanelStyle());
            _descPanel.ClipContents = true;
            _descPanel.Visible = false;
            AddChild(_descPanel);
            UITheme.AddInnerHighlight(_descPanel);
            UITheme.AddGradientOverlay(_descPanel);
            _descLabel = UITheme.CreateLabel("", 10);
            _descLabel.Position = new Vector2(8, 4);
            // Inset 8 px on each side and 4 px top and bottom, with word wrapping so long
            // descriptions stay inside the clipped panel.
            _descLabel.Size = new Vector2(_descPanel.Size.X - 16, descH - 8);
            _descLabel.AutowrapMode = TextServer.AutowrapMode.WordSmart;
            _descPanel.AddChild(_descLabel);
        }
    }
}
