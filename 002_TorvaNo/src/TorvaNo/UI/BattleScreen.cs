/*
 * Runs a turn-based battle view in Godot, driven by a battle engine that resolves each choice into
 * a list of events. When the screen is pushed, it builds every sprite, panel and label in code,
 * then plays the intro. From then on it alternates between an animating phase, where engine events
 * play one at a time, and menu phases, where _uiState decides which handler receives input. Each
 * action, move, party or bag choice becomes an engine call, and its returned events go to
 * RunEvents, which plays them and then either stops, forces a switch, auto-submits, or reopens the
 * action menu. Slot 0 widgets live both in single fields and in per-slot arrays. After each await,
 * async steps check IsValid and stop if the node has been freed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Godot;
using Godot.Bridge;
using TorvaNo.Battle;
using TorvaNo.Data;
using TorvaNo.Systems;
using TorvaNo.Overworld;

namespace TorvaNo.UI
{
    /// <summary>
    /// Gen 1-style battle screen with async event-driven animations.
    /// Uses the pure-data BattleEngine for turn resolution, then animates results sequentially.
    /// Supports both wild battles and trainer battles.
    /// </summary>
    public partial class BattleScreen : UIScreen
    {
        /// <summary>
        /// Puts this screen on the battle UI layer of whatever manager stacks screens by UILayer.
        /// </summary>
        public override UILayer Layer => UILayer.BattleUI;

        /// <summary>
        /// HandleInput only forwards input in ActionSelect, MoveSelect, PartySelect and BagSelect.
        /// Animating and BattleOver drop every event, so any awaited sequence must keep the state
        /// at one of those two until a menu is ready.
        /// </summary>
        private enum UIState { Animating, ActionSelect, MoveSelect, PartySelect, BagSelect, BattleOver }
        /// <summary>
        /// Starting in Animating means input that arrives before StartBattle switches to
        /// ActionSelect is ignored.
        /// </summary>
        private UIState _uiState = UIState.Animating;

        private Battle.BattleEngine _engine;
        /// <summary>
        /// True while a fainted battler must be replaced. It blocks cancel in the party menu, lets
        /// the party menu highlight and pick without excluding the active member, and sends the
        /// pick to ProcessForcedSwitch instead of ProcessSwitch.
        /// </summary>
        private bool _forcedSwitch;
        /// <summary>
        /// Non-null while the party menu is choosing a target for a bag item, so HandlePartyInput
        /// applies the item instead of switching. It is cleared when the item is used or the party
        /// menu is cancelled.
        /// </summary>
        private string _pendingItemId;
        /// <summary>
        /// Pocket the pending item is removed from once a target is chosen.
        /// </summary>
        private ItemCategory _pendingItemCategory;

        // ---- Dynamic UI elements (private variable slots 0/player, 1/enemy) ----
        private TextureRect _playerSprite;
        /// <summary>
        /// The single slot-0 fields are the same node objects later stored at index 0 of the
        /// per-slot arrays, so writing through either reaches the same widget.
        /// </summary>
        private TextureRect _enemySprite;
        private Panel _enemyInfoPanel;
        private Label _enemyNameLabel;
        private GoldLabel _enemyLevelLabel;
        private Label _enemyStatusLabel;
        private HpBar _enemyHpBar;

        private Panel _playerInfoPanel;
        private Label _playerNameLabel;
        private GoldLabel _playerLevelLabel;
        private Label _playerStatusLabel;
        private HpBar _playerHpBar;
        private Label _playerHpTextLabel;

        /// <summary>
        /// The fill width is _expBarMaxWidth times a clamped 0..1 fraction, drawn over a background
        /// of the same width.
        /// </summary>
        private ColorRect _expBarBg;
        private ColorRect _expBarFill;
        private float _expBarMaxWidth;

        private Panel _dialogPanel;
        private Label _dialogLabel;

        private Panel _actionPanel;
        /// <summary>
        /// Four labels in a 2x2 grid, indexed row * 2 + col, so 0 and 1 are the top row and 2 and 3
        /// the bottom row.
        /// </summary>
        private Label[] _actionLabels;
        private MenuCursor _actionCursor;
        /// <summary>
        /// Index into _actionLabels. ShowActionMenu resets it to 0 on every call, and
        /// HandleShiftSwitchPrompt reuses it for its YES/NO choice.
        /// </summary>
        private int _actionIndex;

        private Panel _movePanel;
        private Label[] _moveNameLabels;
        private Label[] _movePpLabels;
        private Label _moveTypeLabel;
        private MenuCursor _moveCursor;
        /// <summary>
        /// Index into the battler's four move slots. It is also the MoveIndex sent to the engine
        /// and the index compared against the Torment restriction.
        /// </summary>
        private int _moveIndex;

        private Panel _partyPanel;
        /// <summary>
        /// Six rows, one per possible party member. Rows past the party size are hidden each time
        /// the menu opens.
        /// </summary>
        private Label[] _partyLabels;
        private MenuCursor _partyCursor;
        private int _partyIndex;

        // ---- Bag UI state ----
        private Panel _bagPanel;
        private Label[] _bagItemLabels;
        private Label[] _bagQtyLabels;
        private MenuCursor _bagCursor;
        /// <summary>
        /// Absolute index into _bagItems, not a row on screen. The visible row is _bagIndex -
        /// _bagScrollOffset.
        /// </summary>
        private int _bagIndex;
        /// <summary>
        /// First item shown. The navigation keeps _bagScrollOffset &lt;= _bagIndex &lt;
        /// _bagScrollOffset + BagVisibleItems.
        /// </summary>
        private int _bagScrollOffset;
        /// <summary>
        /// Rebuilt from the player's pockets each time the bag opens. The category is kept so the
        /// right pocket loses the item and so balls take the catch path.
        /// </summary>
        private readonly List<(string itemId, int qty, ItemCategory category)> _bagItems = new();
        /// <summary>
        /// Number of rows built in BuildBagPanel and the scroll window height. Changing it also
        /// changes how far the list is pushed when the cursor scrolls past the window.
        /// </summary>
        private const int BagVisibleItems = 6;

        /// <summary>
        /// Created in BuildUI right after the slot-0 sprites exist. BuildAdditionalSlots later
        /// gives it the full per-slot sprite arrays.
        /// </summary>
        private BattleAnimator _animator;

        // ---- Multi-slot display state (Doubles/Triples) ----
        // Indexed by slot: [0]=player left, [1]=player right; [0]=enemy left, [1]=enemy right
        // These mirror the private variables for backward compat when ActivePerSide == 1
        private TextureRect[] _playerSprites;
        private TextureRect[] _enemySprites;
        private Panel[] _playerInfoPanels;
        private Panel[] _enemyInfoPanels;
        private HpBar[] _playerHpBars;
        private HpBar[] _enemyHpBars;
        private Label[] _playerNameLabels;
        private Label[] _enemyNameLabels;
        private GoldLabel[] _playerLevelLabels;
        private GoldLabel[] _enemyLevelLabels;
        private Label[] _playerStatusLabels;
        private Label[] _enemyStatusLabels;
        /// <summary>
        /// HP text labels exist only for the player side. Enemy slots have no counterpart array.
        /// </summary>
        private Label[] _playerHpTextLabels;

        /// <summary>Current action slot being selected by player (for Doubles/Triples).</summary>
        private int _currentActionSlot;

        /// <summary>Pending actions collected per slot before submitting to engine.</summary>
        private List<BattleAction> _pendingActions;

        /// <summary>
        /// Captured in StartBattle before the battle theme starts, and replayed by HandleBattleOver
        /// when it is not empty.
        /// </summary>
        private string _preBattleBgm;

        /// <summary>
        /// False once the node has been freed or removed from the tree. Every await resumption
        /// checks it, because the screen can be popped while a tween, timer or frame wait is still
        /// pending.
        /// </summary>
        private bool IsValid => GodotObject.IsInstanceValid(this) && IsInsideTree();

        /// <summary>
        /// Only stores the engine. Nodes are created in OnPushed, so nothing touches the scene tree
        /// before the screen is pushed.
        /// </summary>
        public BattleScreen(Battle.BattleEngine engine)
        {
            _engine = engine;
        }

        public override void OnPushed()
        {
            // Must run before StartBattle, which writes into the labels, sprites and
            // _pendingActions that BuildUI creates.
            BuildUI();
            StartBattle();
        }

        public override void TransitionIn()
        {
            // Fades alpha from 0 to 1 over 0.2 s. The tween runs on its own and is not awaited.
            Modulate = new Color(1, 1, 1, 0);
            CreateTween().TweenProperty(this, "modulate:a", 1.0f, 0.2f);
        }

        public override void TransitionOut()
        {
            // Fades alpha to 0 over 0.15 s without waiting. Removal timing is left to the caller
            // of TransitionOut.
            CreateTween().TweenProperty(this, "modulate:a", 0f, 0.15f);
        }

        // ===========================
        //  Input Routing
        // ===========================

        public override void HandleInput(InputEvent @event)
        {
            // States without a case (Animating, BattleOver) fall through, which is how input is
            // locked during animations and after the battle ends.
            switch (_uiState)
            {
                case UIState.ActionSelect:
                    HandleActionInput(@event);
                    break;
                case UIState.MoveSelect:
                    HandleMoveInput(@event);
                    break;
                case UIState.PartySelect:
                    HandlePartyInput(@event);
                    break;
                case UIState.BagSelect:
                    HandleBagInput(@event);
                    break;
            }
        }

        // ===========================
        //  UI Construction
        // ===========================

        private void BuildUI()
        {
            // Battle background
            var bg = new ColorRect
            {
                Color = UITheme.ScreenBg,
                Position = Vector2.Zero,
                Size = new Vector2(UITheme.ViewportW, UITheme.ViewportH),
            };
            // Added first because Godot draws children in order, so everything added later appears
            // over the background.
            AddChild(bg);

            // The sprites must exist before the BattleAnimator is constructed, since the animator
            // receives the slot-0 sprite nodes directly.
            BuildSprites();
            _animator = new BattleAnimator(this, _playerSprite, _enemySprite);
            BuildEnemyInfo();
            BuildPlayerInfo();
            BuildDialogBox();
            BuildActionMenu();
            BuildMoveMenu();
            BuildPartyPanel();
            BuildBagPanel();

            // Initialize multi-slot arrays for backward compat (+ additional slots for Doubles/Triples)
            InitMultiSlotArrays();

            // Singles keeps the one-element arrays from InitMultiSlotArrays. Two or more active
            // battlers per side rebuild the arrays with extra slots.
            int activePerSide = _engine.State.Format.ActivePerSide;
            if (activePerSide > 1)
            {
                BuildAdditionalSlots(activePerSide);
            }

            // Only the dialog and action panels stay visible after construction. StartBattle then
            // hides the action panel too while the intro plays.
            _movePanel.Visible = false;
            _partyPanel.Visible = false;
            _bagPanel.Visible = false;
        }

        /// <summary>
        /// Move existing private sprites/labels into the multi-slot arrays for uniform access.
        /// Must be called after BuildSprites, BuildEnemyInfo, BuildPlayerInfo.
        /// </summary>
        private void InitMultiSlotArrays()
        {
            // Each array holds just the slot-0 node, so helpers indexing by slot work in singles
            // with slotIndex 0.
            _playerSprites = new[] { _playerSprite };
            _enemySprites = new[] { _enemySprite };
            _playerInfoPanels = new[] { _playerInfoPanel };
            _enemyInfoPanels = new[] { _enemyInfoPanel };
            _playerHpBars = new[] { _playerHpBar };
            _enemyHpBars = new[] { _enemyHpBar };
            _playerNameLabels = new[] { _playerNameLabel };
            _enemyNameLabels = new[] { _enemyNameLabel };
            _playerLevelLabels = new[] { _playerLevelLabel };
            _enemyLevelLabels = new[] { _enemyLevelLabel };
            _playerStatusLabels = new[] { _playerStatusLabel };
            _enemyStatusLabels = new[] { _enemyStatusLabel };
            _playerHpTextLabels = new[] { _playerHpTextLabel };
            // _pendingActions is created only here, so RunEvents clearing it relies on BuildUI
            // having run.
            _pendingActions = new List<BattleAction>();
        }

        /// <summary>
        /// Build additional sprite/info slots for Doubles/Triples.
        /// The existing _playerSprite/_enemySprite serve as slot 0.
        /// </summary>
        private void BuildAdditionalSlots(int activePerSide)
        {
            // Maps the number of active battlers to a layout row: 2 gives 1 and 3 gives 2. The
            // clamp keeps the row index between 0 and 2.
            int layoutIndex = Math.Clamp(activePerSide - 1, 0, 2);
            var playerPositions = BattleAnimator.PlayerPositions[layoutIndex];
            var enemyPositions = BattleAnimator.EnemyPositions[layoutIndex];

            // Reposition slot 0 sprites to layout positions
            _playerSprite.Position = playerPositions[0];
            // Slot 0 leaves its singles position and takes the first position of the chosen
            // layout.
            _enemySprite.Position = enemyPositions[0];

            // Pre-allocate per-slot arrays
            var playerSpritesArr = new TextureRect[activePerSide];
            // Each array has one entry per active slot. Index 0 is filled with the existing
            // widgets below, and indexes 1 and up are built in the loop.
            var enemySpritesArr = new TextureRect[activePerSide];
            var playerInfoPanelsArr = new Panel[activePerSide];
            var enemyInfoPanelsArr = new Panel[activePerSide];
            var playerHpBarsArr = new HpBar[activePerSide];
            var enemyHpBarsArr = new HpBar[activePerSide];
            var playerNameLabelsArr = new Label[activePerSide];
            var enemyNameLabelsArr = new Label[activePerSide];
            var playerLevelLabelsArr = new GoldLabel[activePerSide];
            var enemyLevelLabelsArr = new GoldLabel[activePerSide];
            var playerStatusLabelsArr = new Label[activePerSide];
            var enemyStatusLabelsArr = new Label[activePerSide];
            var playerHpTextLabelsArr = new Label[activePerSide];

            // Slot 0 uses existing sprites/panels
            playerSpritesArr[0] = _playerSprite;
            // Reusing the slot-0 nodes keeps UpdatePlayerInfo and UpdateEnemyInfo, which write the
            // single fields, in step with array index 0.
            enemySpritesArr[0] = _enemySprite;
            playerInfoPanelsArr[0] = _playerInfoPanel;
            enemyInfoPanelsArr[0] = _enemyInfoPanel;
            playerHpBarsArr[0] = _playerHpBar;
            enemyHpBarsArr[0] = _enemyHpBar;
            playerNameLabelsArr[0] = _playerNameLabel;
            enemyNameLabelsArr[0] = _enemyNameLabel;
            playerLevelLabelsArr[0] = _playerLevelLabel;
            enemyLevelLabelsArr[0] = _enemyLevelLabel;
            playerStatusLabelsArr[0] = _playerStatusLabel;
            enemyStatusLabelsArr[0] = _enemyStatusLabel;
            playerHpTextLabelsArr[0] = _playerHpTextLabel;

            // Build slots 1..activePerSide-1
            for (int s = 1; s < activePerSide; s++)
            {
                // Extra slots get 96x96 sprites like slot 0, and compact 140x28 info panels
                // instead of the larger slot-0 panels.
                int slot = s;

                // Player sprite
                playerSpritesArr[slot] = new TextureRect
                {
                    Position = playerPositions[slot],
                    Size = new Vector2(96, 96),
                    ExpandMode = TextureRect.ExpandModeEnum.IgnoreSize,
                    StretchMode = TextureRect.StretchModeEnum.KeepAspectCentered,
                    TextureFilter = CanvasItem.TextureFilterEnum.Linear,
                };
                // Added after the background and slot-0 widgets, so extra sprites draw on top of
                // them.
                AddChild(playerSpritesArr[slot]);

                // Enemy sprite
                enemySpritesArr[slot] = new TextureRect
                {
                    Position = enemyPositions[slot],
                    Size = new Vector2(96, 96),
                    ExpandMode = TextureRect.ExpandModeEnum.IgnoreSize,
                    StretchMode = TextureRect.StretchModeEnum.KeepAspectCentered,
                    TextureFilter = CanvasItem.TextureFilterEnum.Linear,
                };
                AddChild(enemySpritesArr[slot]);

                // Player info panel (positioned beside/behind the sprite)
                float playerPanelX = playerPositions[slot].X - 16;
                // Player panels stack upward from y 150: slot 1 at y 118 and slot 2 at y 86. Each
                // is offset 16 px left of its sprite.
                float playerPanelY = 150 - slot * 32;
                playerInfoPanelsArr[slot] = new Panel
                {
                    Position = new Vector2(playerPanelX, playerPanelY),
                    Size = new Vector2(140, 28),
                };
                // Extra panels get the panel style but not the inner highlight or gradient overlay
                // that the slot-0 panels receive.
                playerInfoPanelsArr[slot].AddThemeStyleboxOverride("panel", UITheme.CreatePanelStyle());
                AddChild(playerInfoPanelsArr[slot]);

                playerNameLabelsArr[slot] = UITheme.CreateLabel("", 8);
                playerNameLabelsArr[slot].Position = new Vector2(4, 2);
                playerInfoPanelsArr[slot].AddChild(playerNameLabelsArr[slot]);

                playerLevelLabelsArr[slot] = new GoldLabel("", 8);
                playerLevelLabelsArr[slot].Position = new Vector2(90, 2);
                playerInfoPanelsArr[slot].AddChild(playerLevelLabelsArr[slot]);

                playerStatusLabelsArr[slot] = UITheme.CreateLabel("", 8);
                playerStatusLabelsArr[slot].Position = new Vector2(4, 12);
                playerInfoPanelsArr[slot].AddChild(playerStatusLabelsArr[slot]);

                playerHpBarsArr[slot] = new HpBar();
                playerHpBarsArr[slot].Position = new Vector2(4, 18);
                playerInfoPanelsArr[slot].AddChild(playerHpBarsArr[slot]);
                // Initialize is called after the bar joins its panel, with smaller arguments (100,
                // 4) than the slot-0 bars (140 or 130, 6).
                playerHpBarsArr[slot].Initialize(100, 4);

                playerHpTextLabelsArr[slot] = UITheme.CreateLabel("", 8);
                playerHpTextLabelsArr[slot].Position = new Vector2(70, 12);
                playerInfoPanelsArr[slot].AddChild(playerHpTextLabelsArr[slot]);

                // Enemy info panel
                float enemyPanelX = enemyPositions[slot].X - 16;
                // Enemy panels stack downward from the slot-0 enemy panel at y 8: slot 1 at y 40
                // and slot 2 at y 72.
                float enemyPanelY = 8 + slot * 32;
                enemyInfoPanelsArr[slot] = new Panel
                {
                    Position = new Vector2(enemyPanelX, enemyPanelY),
                    Size = new Vector2(140, 28),
                };
                enemyInfoPanelsArr[slot].AddThemeStyleboxOverride("panel", UITheme.CreatePanelStyle());
                AddChild(enemyInfoPanelsArr[slot]);

                enemyNameLabelsArr[slot] = UITheme.CreateLabel("", 8);
                enemyNameLabelsArr[slot].Position = new Vector2(4, 2);
                enemyInfoPanelsArr[slot].AddChild(enemyNameLabelsArr[slot]);

                enemyLevelLabelsArr[slot] = new GoldLabel("", 8);
                enemyLevelLabelsArr[slot].Position = new Vector2(90, 2);
                enemyInfoPanelsArr[slot].AddChild(enemyLevelLabelsArr[slot]);

                enemyStatusLabelsArr[slot] = UITheme.CreateLabel("", 8);
                enemyStatusLabelsArr[slot].Position = new Vector2(4, 12);
                enemyInfoPanelsArr[slot].AddChild(enemyStatusLabelsArr[slot]);

                enemyHpBarsArr[slot] = new HpBar();
                enemyHpBarsArr[slot].Position = new Vector2(4, 18);
                enemyInfoPanelsArr[slot].AddChild(enemyHpBarsArr[slot]);
                // No HP text label is built for enemy slots, which matches the player-only
                // _playerHpTextLabels array.
                enemyHpBarsArr[slot].Initialize(100, 4);
            }

            // Rebind arrays to multi-slot references
            _playerSprites = playerSpritesArr;
            // The one-element arrays from InitMultiSlotArrays are replaced here, after every slot
            // has been built.
            _enemySprites = enemySpritesArr;
            _playerInfoPanels = playerInfoPanelsArr;
            _enemyInfoPanels = enemyInfoPanelsArr;
            _playerHpBars = playerHpBarsArr;
            _enemyHpBars = enemyHpBarsArr;
            _playerNameLabels = playerNameLabelsArr;
            _enemyNameLabels = enemyNameLabelsArr;
            _playerLevelLabels = playerLevelLabelsArr;
            _enemyLevelLabels = enemyLevelLabelsArr;
            _playerStatusLabels = playerStatusLabelsArr;
            _enemyStatusLabels = enemyStatusLabelsArr;
            _playerHpTextLabels = playerHpTextLabelsArr;

            // Update animator with multi-slot references
            _animator.PlayerSprites = playerSpritesArr;
            // The animator gets the same arrays, so its per-slot animations act on the nodes this
            // screen updates.
            _animator.EnemySprites = enemySpritesArr;
        }

        /// <summary>
        /// The enemy sprite is added before the player sprite, so the player's back sprite draws
        /// above the enemy where they overlap.
        /// </summary>
        private void BuildSprites()
        {
            // Enemy front sprite (top-right)
            _enemySprite = new TextureRect
            {
                Position = new Vector2(310, 12),
                Size = new Vector2(96, 96),
                ExpandMode = TextureRect.ExpandModeEnum.IgnoreSize,
                StretchMode = TextureRect.StretchModeEnum.KeepAspectCentered,
                TextureFilter = CanvasItem.TextureFilterEnum.Linear,
            };
            // Top-right at (310, 12). BuildAdditionalSlots repositions it when more than one
            // battler is active per side.
            AddChild(_enemySprite);

            // Player back sprite (bottom-left, facing away)
            _playerSprite = new TextureRect
            {
                Position = new Vector2(48, 88),
                Size = new Vector2(96, 96),
                ExpandMode = TextureRect.ExpandModeEnum.IgnoreSize,
                StretchMode = TextureRect.StretchModeEnum.KeepAspectCentered,
                TextureFilter = CanvasItem.TextureFilterEnum.Linear,
            };
            // Bottom-left at (48, 88). The faint animation moves it, and UpdateDaldedorDisplay
            // puts it back at the animator's home position.
            AddChild(_playerSprite);
        }

        private void BuildEnemyInfo()
        {
            // The enemy panel sits top-left at (8, 8) and is 180x44. It has no HP text or EXP bar,
            // unlike the player panel.
            _enemyInfoPanel = new Panel();
            _enemyInfoPanel.Position = new Vector2(8, 8);
            _enemyInfoPanel.Size = new Vector2(180, 44);
            _enemyInfoPanel.AddThemeStyleboxOverride("panel", UITheme.CreatePanelStyle());
            AddChild(_enemyInfoPanel);
            UITheme.AddInnerHighlight(_enemyInfoPanel);
            UITheme.AddGradientOverlay(_enemyInfoPanel, 0.03f);

            _enemyNameLabel = UITheme.CreateLabel("", 10);
            _enemyNameLabel.Position = new Vector2(8, 2);
            _enemyInfoPanel.AddChild(_enemyNameLabel);

            _enemyLevelLabel = new GoldLabel("", 8);
            _enemyLevelLabel.Position = new Vector2(130, 4);
            _enemyInfoPanel.AddChild(_enemyLevelLabel);

            _enemyStatusLabel = UITheme.CreateLabel("", 8);
            _enemyStatusLabel.Position = new Vector2(8, 14);
            _enemyInfoPanel.AddChild(_enemyStatusLabel);

            _enemyHpBar = new HpBar();
            _enemyHpBar.Position = new Vector2(8, 28);
            _enemyInfoPanel.AddChild(_enemyHpBar);
            // Initialize(130, 6) is called after AddChild, the same order used for every HP bar in
            // this screen.
            _enemyHpBar.Initialize(130, 6);
        }

        private void BuildPlayerInfo()
        {
            _playerInfoPanel = new Panel();
            _playerInfoPanel.Position = new Vector2(280, 150);
            _playerInfoPanel.Size = new Vector2(192, 60);
            _playerInfoPanel.AddThemeStyleboxOverride("panel", UITheme.CreatePanelStyle());
            AddChild(_playerInfoPanel);
            UITheme.AddInnerHighlight(_playerInfoPanel);
            UITheme.AddGradientOverlay(_playerInfoPanel, 0.03f);

            _playerNameLabel = UITheme.CreateLabel("", 10);
            _playerNameLabel.Position = new Vector2(8, 2);
            _playerInfoPanel.AddChild(_playerNameLabel);

            _playerLevelLabel = new GoldLabel("", 8);
            _playerLevelLabel.Position = new Vector2(140, 4);
            _playerInfoPanel.AddChild(_playerLevelLabel);

            _playerStatusLabel = UITheme.CreateLabel("", 8);
            _playerStatusLabel.Position = new Vector2(8, 14);
            _playerInfoPanel.AddChild(_playerStatusLabel);

            _playerHpBar = new HpBar();
            _playerHpBar.Position = new Vector2(8, 28);
            _playerInfoPanel.AddChild(_playerHpBar);
            // The player bar uses (140, 6), against (130, 6) for the enemy bar.
            _playerHpBar.Initialize(140, 6);

            _playerHpTextLabel = UITheme.CreateLabel("", 8);
            _playerHpTextLabel.Position = new Vector2(100, 38);
            _playerInfoPanel.AddChild(_playerHpTextLabel);

            // EXP bar below HP
            _expBarMaxWidth = 176;
            // _expBarMaxWidth is 176, the panel width 192 minus 8 px on each side. The background
            // and fill both start at x 8, so a full fill lines up exactly with the background.
            _expBarBg = new ColorRect
            {
                Color = UITheme.HpBg,
                Position = new Vector2(8, 50),
                Size = new Vector2(176, 3),
            };
            _playerInfoPanel.AddChild(_expBarBg);

            // The fill starts at width 0. UpdateExpBar or AnimateExpBar later set its real width.
            _expBarFill = new ColorRect
            {
                Color = UITheme.ExpBlue,
                Position = new Vector2(8, 50),
                Size = new Vector2(0, 3),
            };
            _playerInfoPanel.AddChild(_expBarFill);
        }

        private void BuildDialogBox()
        {
            // The dialog spans x 8 to 244 at y 210, leaving the right side free for the action
            // menu at x 244.
            float dialogY = 210;
            _dialogPanel = new Panel();
            _dialogPanel.Position = new Vector2(8, dialogY);
            _dialogPanel.Size = new Vector2(236, 52);
            _dialogPanel.AddThemeStyleboxOverride("panel", UITheme.CreateDialogStyle());
            AddChild(_dialogPanel);
            UITheme.AddGradientOverlay(_dialogPanel, 0.03f);

            _dialogLabel = UITheme.CreateLabel("", 10);
            _dialogLabel.Position = new Vector2(8, 6);
            // The label is inset 8 px horizontally and 6 px vertically inside the panel, and
            // word-wraps to that size.
            _dialogLabel.Size = new Vector2(_dialogPanel.Size.X - 16, _dialogPanel.Size.Y - 12);
            _dialogLabel.AutowrapMode = TextServer.AutowrapMode.WordSmart;
            _dialogPanel.AddChild(_dialogLabel);
        }

        private void BuildActionMenu()
        {
            // Starts where the 236-wide dialog ends (8 + 236) and runs 228 px to x 472, the same
            // right edge as the move and party panels.
            float menuX = 244;
            float menuY = 210;
            float menuW = 228;
            _actionPanel = new Panel();
            _actionPanel.Position = new Vector2(menuX, menuY);
            _actionPanel.Size = new Vector2(menuW, 52);
            _actionPanel.AddThemeStyleboxOverride("panel", UITheme.CreateMenuStyle());
            AddChild(_actionPanel);
            UITheme.AddGradientOverlay(_actionPanel, 0.03f);

            string[] labels = { "FIGHT", "BAG", "POKéMON", "RUN" };
            _actionLabels = new Label[4];
            // colW is 114, so labels land at x 16 and 130 and at y 6 and 26. UpdateActionCursor
            // uses the same grid.
            float colW = menuW / 2f;
            for (int i = 0; i < 4; i++)
            {
                // Example: i = 3 gives col 1 and row 1, the bottom-right cell (RUN).
                int col = i % 2;
                int row = i / 2;
                _actionLabels[i] = UITheme.CreateLabel(labels[i], 10);
                _actionLabels[i].Position = new Vector2(16 + col * colW, 6 + row * 20);
                _actionPanel.AddChild(_actionLabels[i]);
            }

            _actionCursor = new MenuCursor();
            _actionPanel.AddChild(_actionCursor);
        }

        private void BuildMoveMenu()
        {
            float dialogY = 210; // same Y as dialog/action panels
            _movePanel = new Panel();
            _movePanel.Position = new Vector2(8, dialogY);
            _movePanel.Size = new Vector2(464, 52);
            _movePanel.AddThemeStyleboxOverride("panel", UITheme.CreateMenuStyle());
            AddChild(_movePanel);
            UITheme.AddGradientOverlay(_movePanel, 0.03f);

            _moveNameLabels = new Label[4];
            _movePpLabels = new Label[4];
            float movePanelW = _movePanel.Size.X;
            // (464 - 140) / 2 = 162, so names sit at x 16 and 178 and PP at x 100 and 262. The
            // type label at x 336 stays to their right. UpdateMoveCursor repeats this formula, so
            // both must change together.
            float moveColW = (movePanelW - 140) / 2f;
            for (int i = 0; i < 4; i++)
            {
                int col = i % 2;
                int row = i / 2;
                _moveNameLabels[i] = UITheme.CreateLabel("-", 10);
                _moveNameLabels[i].Position = new Vector2(16 + col * moveColW, 6 + row * 20);
                _movePanel.AddChild(_moveNameLabels[i]);

                _movePpLabels[i] = UITheme.CreateLabel("", 8);
                _movePpLabels[i].Position = new Vector2(100 + col * moveColW, 8 + row * 20);
                _movePanel.AddChild(_movePpLabels[i]);
            }

            _moveTypeLabel = UITheme.CreateLabel("", 8);
            // Placed 128 px from the panel's right edge, i.e. x 336, vertically between the two
            // move rows.
            _moveTypeLabel.Position = new Vector2(_movePanel.Size.X - 128, 14);
            _movePanel.AddChild(_moveTypeLabel);

            _moveCursor = new MenuCursor();
            _movePanel.AddChild(_moveCursor);
        }

        private void BuildPartyPanel()
        {
            _partyPanel = new Panel();
            // Runs from y 130 to 262, the same bottom edge as the dialog (210 + 52). It covers the
            // player info panel while open.
            _partyPanel.Position = new Vector2(8, 130);
            _partyPanel.Size = new Vector2(464, 132);
            _partyPanel.AddThemeStyleboxOverride("panel", UITheme.CreateMenuStyle());
            AddChild(_partyPanel);

            _partyLabels = new Label[6];
            for (int i = 0; i < 6; i++)
            {
                _partyLabels[i] = UITheme.CreateLabel("", 8);
                // Rows are 20 px apart starting at y 6, so the sixth row sits at y 106.
                // UpdatePartyCursor offsets the cursor by 2 px from these rows.
                _partyLabels[i].Position = new Vector2(16, 6 + i * 20);
                _partyLabels[i].Size = new Vector2(_partyPanel.Size.X - 32, 18);
                _partyPanel.AddChild(_partyLabels[i]);
            }

            _partyCursor = new MenuCursor();
            _partyPanel.AddChild(_partyCursor);
        }

        // ===========================
        //  Input Handlers
        // ===========================

        private void HandleActionInput(InputEvent @event)
        {
            // 2x2 grid navigation: 0=FIGHT, 1=BAG, 2=DALDEDOR, 3=RUN
            if (@event.IsActionPressed("move_up") && _actionIndex >= 2)
            {
                // Up works only from the bottom row (2, 3) and down only from the top row (0, 1).
                // Left works only from the right column and right only from the left column, so
                // the cursor never leaves the 2x2 grid.
                _actionIndex -= 2; UpdateActionCursor();
            }
            else if (@event.IsActionPressed("move_down") && _actionIndex < 2)
            {
                _actionIndex += 2; UpdateActionCursor();
            }
            else if (@event.IsActionPressed("move_left") && _actionIndex % 2 == 1)
            {
                _actionIndex--; UpdateActionCursor();
            }
            else if (@event.IsActionPressed("move_right") && _actionIndex % 2 == 0 && _actionIndex < 3)
            {
                _actionIndex++; UpdateActionCursor();
            }
            else if (@event.IsActionPressed("interact"))
            {
                switch (_actionIndex)
                {
                    case 0: // FIGHT
                        // HasAnyUsableMoves looks only at PP. With every slot empty or at 0 PP,
                        // the move menu is skipped and an action with MoveIndex -1 is submitted
                        // straight away.
                        if (HasAnyUsableMoves())
                            ShowMoveMenu();
                        else // Struggle
                        {
                            var strugAction = new BattleAction { Type = BattleActionType.Move, MoveIndex = -1 };
                            SubmitAction(strugAction);
                        }
                        break;
                    case 1: // BAG
                        ShowBagMenu();
                        break;
                    case 2: // DALDEDOR
                        // A trapped or bound battler only gets a message. _uiState stays
                        // ActionSelect, so the player can pick again at once.
                        if (_engine.State.PlayerActive.IsTrapped || _engine.State.PlayerActive.BindTurns > 0)
                            SetDialogText($"{_engine.State.PlayerActive.DisplayName} can't switch out!");
                        else
                        {
                            // Clearing the flag makes the party menu cancellable and routes the
                            // pick to ProcessSwitch.
                            _forcedSwitch = false;
                            ShowPartySelect();
                        }
                        break;
                    case 3: // RUN
                        // Fleeing goes through the same RunEvents path as any turn, so a failed
                        // escape plays out and then reopens the menu.
                        RunEvents(_engine.ProcessFlee());
                        break;
                }
            }
        }

        private void HandleMoveInput(InputEvent @event)
        {
            // GetMoveCount counts non-null slots. The navigation bounds assume moves fill slots
            // from 0 upward: with 3 moves, down from 0 reaches 2, but down from 1 and right from 2
            // are blocked because index 3 is not below 3.
            int moveCount = GetMoveCount();

            if (@event.IsActionPressed("move_up") && _moveIndex >= 2)
            {
                _moveIndex -= 2; UpdateMoveCursor(); UpdateMoveTypeLabel();
            }
            else if (@event.IsActionPressed("move_down") && _moveIndex + 2 < moveCount)
            {
                _moveIndex += 2; UpdateMoveCursor(); UpdateMoveTypeLabel();
            }
            else if (@event.IsActionPressed("move_left") && _moveIndex % 2 == 1)
            {
                _moveIndex--; UpdateMoveCursor(); UpdateMoveTypeLabel();
            }
            else if (@event.IsActionPressed("move_right") && _moveIndex % 2 == 0 && _moveIndex + 1 < moveCount)
            {
                _moveIndex++; UpdateMoveCursor(); UpdateMoveTypeLabel();
            }
            else if (@event.IsActionPressed("interact"))
            {
                // Moves[_moveIndex] can be null when the cursor's slot is empty. Such slots, and
                // any with 0 PP, are ignored on confirm.
                var move = SelectingBattler.Instance.Moves[_moveIndex];
                // Every restriction below returns with no sound or message, leaving the move menu
                // open in MoveSelect for another pick.
                if (move != null && move.CurrentPp > 0)
                {
                    // Move lock enforcement
                    var pkmn = SelectingBattler;

                    // Disable: cannot use the disabled move
                    if (pkmn.DisableTurns > 0 && move.MoveId == pkmn.DisabledMove)
                        return;

                    // Taunt: cannot use status moves
                    if (pkmn.TauntTurns > 0 && move.Category == MoveCategory.Status)
                        return;

                    // Encore: must use the encored move
                    if (pkmn.EncoreTurns > 0 && !string.IsNullOrEmpty(pkmn.EncoreMove)
                        && move.MoveId != pkmn.EncoreMove)
                        return;

                    // Torment: cannot use the same move as last turn
                    if (pkmn.HasVolatile("torment") && _moveIndex == pkmn.TormentLastMoveIndex)
                        return;

                    // Choice lock
                    var chosenMove = pkmn.ChoiceLockedMove;
                    // Choice lock compares move ids, so only the locked move passes while
                    // ChoiceLockedMove is non-empty.
                    if (!string.IsNullOrEmpty(chosenMove) && move.MoveId != chosenMove)
                        return;

                    // Assault Vest: cannot use status moves
                    if (pkmn.HeldItem == ItemId.AssaultVest && move.Category == MoveCategory.Status)
                        return;

                    // MoveIndex is the slot index in the battler's Moves array, not a move id.
                    var action = new BattleAction
                    {
                        Type = BattleActionType.Move,
                        MoveIndex = _moveIndex,
                    };
                    // HideMoveMenu sets _uiState back to ActionSelect and reshows the action
                    // panel. SubmitAction is called only after that.
                    HideMoveMenu();
                    SubmitAction(action);
                }
            }
            else if (@event.IsActionPressed("cancel"))
            {
                // Cancel returns to the action menu and restores the "What will ... do?" prompt.
                HideMoveMenu();
            }
        }

        private void HandlePartyInput(InputEvent @event)
        {
            // The party index chosen here is passed unchanged to the engine's switch and item
            // calls, so the list order must match the engine's party order.
            var party = _engine.State.PlayerParty;
            int partyCount = party.Count;

            // The cursor stops at both ends instead of wrapping, keeping _partyIndex within
            // 0..Count-1.
            if (@event.IsActionPressed("move_up") && _partyIndex > 0)
            {
                _partyIndex--;
                UpdatePartyCursor();
            }
            else if (@event.IsActionPressed("move_down") && _partyIndex < partyCount - 1)
            {
                _partyIndex++;
                UpdatePartyCursor();
            }
            else if (@event.IsActionPressed("interact"))
            {
                // _partyIndex is valid here because ShowPartySelect sets it within the party and
                // navigation never leaves the list.
                var selected = party[_partyIndex];

                // If an item was selected, use it on this Pokémon
                if (_pendingItemId != null)
                {
                    // An item with no effect leaves the party menu open with a message, so another
                    // target can be chosen.
                    if (!ItemEffects.CanUse(_pendingItemId, selected))
                    {
                        SetDialogText("It won't have any effect.");
                        return;
                    }
                    // The item is removed from the bag before the engine processes it. The
                    // null-conditional calls mean that with no player or bag nothing is removed,
                    // but the item is still processed.
                    HidePartySelect();
                    // Consume the item
                    OverworldScene.Player?.Bag?.RemoveItem(_pendingItemCategory, _pendingItemId);
                    // The item is applied to the chosen party index, which need not be the active
                    // battler.
                    var events = _engine.ProcessItem(_pendingItemId, _partyIndex);
                    // Cleared before RunEvents so the next time the party menu opens it switches
                    // instead of using an item.
                    _pendingItemId = null;
                    RunEvents(events);
                    return;
                }

                // Normal switch logic
                if (selected.IsFainted) return;
                // Fainted members are always rejected. Re-picking the active battler is rejected
                // only in a voluntary switch; in a forced switch the active one is fainted and
                // already caught by the check above.
                if (!_forcedSwitch && selected == _engine.State.PlayerActive.Instance) return;

                HidePartySelect();

                // Both calls return events that RunEvents plays. RunEvents then decides whether
                // another forced switch or a new turn follows.
                if (_forcedSwitch)
                    RunEvents(_engine.ProcessForcedSwitch(_partyIndex));
                else
                    RunEvents(_engine.ProcessSwitch(_partyIndex));
            }
            else if (@event.IsActionPressed("cancel") && !_forcedSwitch)
            {
                // In non-forced switch mode, allow returning to action menu
                _pendingItemId = null;
                // Reached only when not forced, so a fainted battler's replacement cannot be
                // skipped. Clearing _pendingItemId also abandons a half-finished item use.
                HidePartySelect();
                _uiState = UIState.ActionSelect;
                ShowActionMenu();
                SetDialogText($"What will {_engine.State.PlayerActive.DisplayName} do?");
            }
        }

        // ===========================
        //  Menu Show/Hide
        // ===========================

        private void ShowActionMenu()
        {
            // Hides the move and party panels but sets no _uiState. Each caller sets the state
            // itself.
            _actionPanel.Visible = true;
            _dialogPanel.Visible = true;
            _movePanel.Visible = false;
            _partyPanel.Visible = false;
            // The cursor returns to FIGHT every time the menu reopens.
            _actionIndex = 0;
            UpdateActionCursor();
        }

        /// <summary>
        /// Leaves only the dialog visible so messages can play while every menu is closed.
        /// </summary>
        private void HideMenus()
        {
            _actionPanel.Visible = false;
            _movePanel.Visible = false;
            _partyPanel.Visible = false;
            _bagPanel.Visible = false;
            // The bag panel is hidden here but not in ShowActionMenu, so paths that leave the bag
            // go through HideBagMenu or HideMenus.
            _dialogPanel.Visible = true;
        }

        private void ShowMoveMenu()
        {
            // Resetting _moveIndex to 0 before refreshing makes UpdateMoveTypeLabel read slot 0
            // first.
            _uiState = UIState.MoveSelect;
            _moveIndex = 0;
            _movePanel.Visible = true;
            _actionPanel.Visible = false;
            _dialogPanel.Visible = false;

            // Update move labels
            RefreshMoveMenu();
            // Cursor and type label are updated after RefreshMoveMenu so all three reflect the
            // same battler and index.
            UpdateMoveCursor();
            UpdateMoveTypeLabel();
        }

        private void HideMoveMenu()
        {
            _uiState = UIState.ActionSelect;
            _movePanel.Visible = false;
            _actionPanel.Visible = true;
            _dialogPanel.Visible = true;
            // The prompt names SelectingBattler, whereas the bag and party paths name the engine's
            // PlayerActive.
            SetDialogText($"What will {SelectingBattler.DisplayName} do?");
        }

        private void ShowPartySelect()
        {
            // The move, action and dialog panels are all hidden, so the party list is the only
            // visible menu.
            _uiState = UIState.PartySelect;
            _partyPanel.Visible = true;
            _actionPanel.Visible = false;
            _dialogPanel.Visible = false;
            _movePanel.Visible = false;
            _partyIndex = 0;

            // Fill party labels
            var party = _engine.State.PlayerParty;
            // Loops over all six labels. Rows past the party size are blanked and hidden so names
            // from an earlier, larger list do not remain.
            for (int i = 0; i < 6; i++)
            {
                if (i < party.Count)
                {
                    var p = party[i];
                    string faintedStr = p.IsFainted ? " (FNT)" : "";
                    _partyLabels[i].Text = $"{p.DisplayName}{faintedStr}    Lv.{p.Level}    {p.CurrentHp}/{p.MaxHp}";

                    // Grey out fainted, highlight active
                    Color textColor = p.IsFainted ? UITheme.TextSecondary : UITheme.TextPrimary;
                    // The active battler is tinted ExpBlue only in a voluntary switch. This
                    // overrides the fainted grey, and in a forced switch the grey shows instead.
                    if (!_forcedSwitch && p == _engine.State.PlayerActive.Instance)
                        textColor = UITheme.ExpBlue; // Highlight current active
                    _partyLabels[i].AddThemeColorOverride("font_color", textColor);
                    _partyLabels[i].Visible = true;
                }
                else
                {
                    _partyLabels[i].Text = "";
                    _partyLabels[i].Visible = false;
                }
            }

            // Start cursor on first non-fainted, non-active Pokémon
            for (int i = 0; i < party.Count; i++)
            {
                // Picks the first member that is conscious and, in a voluntary switch, not the
                // active one. Example: a party of [active, fainted, healthy] starts on index 2.
                // With no match the cursor stays at 0.
                if (!party[i].IsFainted && (_forcedSwitch || party[i] != _engine.State.PlayerActive.Instance))
                {
                    _partyIndex = i;
                    break;
                }
            }
            // Called after the search so the cursor shows the chosen start row instead of row 0.
            UpdatePartyCursor();
        }

        private void HidePartySelect()
        {
            // Hides only the panel. The caller decides the next state and which panels to show.
            _partyPanel.Visible = false;
        }

        // ===========================
        //  Bag Menu
        // ===========================

        private void BuildBagPanel()
        {
            // The bag panel runs from y 24 to 172 over the sprite and info area. It is hidden at
            // the end of BuildUI.
            _bagPanel = new Panel();
            _bagPanel.Position = new Vector2(8, 24);
            _bagPanel.Size = new Vector2(464, 148);
            _bagPanel.AddThemeStyleboxOverride("panel", UITheme.CreateMenuStyle());
            AddChild(_bagPanel);

            var titleLabel = UITheme.CreateAccentLabel("BAG", 8);
            titleLabel.Position = new Vector2(8, 2);
            _bagPanel.AddChild(titleLabel);

            _bagItemLabels = new Label[BagVisibleItems];
            _bagQtyLabels = new Label[BagVisibleItems];
            // Each visible row gets a name label at x 18 and a right-aligned quantity label at x
            // 394, both on the same 20 px row spacing.
            for (int i = 0; i < BagVisibleItems; i++)
            {
                _bagItemLabels[i] = UITheme.CreateLabel("", 8);
                _bagItemLabels[i].Position = new Vector2(18, 18 + i * 20);
                _bagPanel.AddChild(_bagItemLabels[i]);

                _bagQtyLabels[i] = UITheme.CreateLabel("", 8);
                _bagQtyLabels[i].Position = new Vector2(_bagPanel.Size.X - 70, 18 + i * 20);
                _bagQtyLabels[i].HorizontalAlignment = HorizontalAlignment.Right;
                _bagPanel.AddChild(_bagQtyLabels[i]);
            }

            _bagCursor = new MenuCursor();
            _bagPanel.AddChild(_bagCursor);
        }

        private void ShowBagMenu()
        {
            // The state is set before gathering. If nothing qualifies, HideBagMenu sets it back to
            // ActionSelect before any input arrives.
            _uiState = UIState.BagSelect;
            _bagPanel.Visible = true;
            _actionPanel.Visible = false;
            _dialogPanel.Visible = false;
            _movePanel.Visible = false;

            // Gather battle-usable items from bag
            _bagItems.Clear();
            // With no player or no bag the list stays empty, which leads to the "No usable items!"
            // path.
            var player = OverworldScene.Player;
            if (player?.Bag != null)
            {
                // The list follows pocket order (Medicine, Pokeballs, Items, Berries), then each
                // dictionary's enumeration order within a pocket.
                var bag = player.Bag;
                // Check each pocket for battle-usable items
                GatherBagItems(bag, ItemCategory.Medicine, bag.Medicine);
                GatherBagItems(bag, ItemCategory.Pokeballs, bag.Pokeballs);
                GatherBagItems(bag, ItemCategory.Items, bag.Items);
                GatherBagItems(bag, ItemCategory.Berries, bag.Berries);
            }

            // The bag panel is never left open on an empty list, so the interact handler always
            // has an item at _bagIndex.
            if (_bagItems.Count == 0)
            {
                // No usable items — go back
                HideBagMenu();
                SetDialogText("No usable items!");
                return;
            }

            // Every opening starts at the top of the list and scrolled to the top.
            _bagIndex = 0;
            _bagScrollOffset = 0;
            RefreshBagList();
        }

        /// <summary>
        /// Adds one tuple per bag entry, keyed by item id, keeping the pocket's quantity.
        /// </summary>
        private void GatherBagItems(Inventory bag, ItemCategory cat, Dictionary<string, int> pocket)
        {
            // Enumerates the pocket dictionary directly, so the caller must not change the pocket
            // during the loop.
            foreach (var kvp in pocket)
            {
                var itemData = DataManager.Instance.GetItem(kvp.Key);
                // Items with data are kept only if UsableInBattle, under their own pocket. Items
                // with no data are kept only if ItemEffects.IsPokeball accepts them, and they are
                // filed as Pokeballs so the catch path handles them. Everything else is skipped.
                if (itemData != null && itemData.UsableInBattle)
                    _bagItems.Add((kvp.Key, kvp.Value, cat));
                else if (itemData == null && ItemEffects.IsPokeball(kvp.Key))
                    _bagItems.Add((kvp.Key, kvp.Value, ItemCategory.Pokeballs));
            }
        }

        private void HandleBagInput(InputEvent @event)
        {
            // Up wraps from the first item to the last, then scrolls so the cursor stays in the
            // window. Example: 10 items, at 0, up goes to 9 and the offset becomes 9 - 6 + 1 = 4,
            // showing items 4 to 9.
            if (@event.IsActionPressed("move_up") && _bagItems.Count > 0)
            {
                _bagIndex--;
                if (_bagIndex < 0) _bagIndex = _bagItems.Count - 1;
                if (_bagIndex < _bagScrollOffset) _bagScrollOffset = _bagIndex;
                if (_bagIndex >= _bagScrollOffset + BagVisibleItems) _bagScrollOffset = _bagIndex - BagVisibleItems + 1;
                RefreshBagList();
            }
            else if (@event.IsActionPressed("move_down") && _bagItems.Count > 0)
            {
                // Down wraps from the last item to 0. Example: 10 items with offset 4, down from 9
                // goes to 0, which is below the offset, so the offset resets to 0 and the top of
                // the list shows again.
                _bagIndex++;
                if (_bagIndex >= _bagItems.Count) _bagIndex = 0;
                if (_bagIndex >= _bagScrollOffset + BagVisibleItems) _bagScrollOffset = _bagIndex - BagVisibleItems + 1;
                if (_bagIndex < _bagScrollOffset) _bagScrollOffset = 0;
                RefreshBagList();
            }
            else if (@event.IsActionPressed("interact") && _bagItems.Count > 0)
            {
                // Only the id and category decide the branch. The quantity is shown in the list
                // but does not gate use.
                var (itemId, qty, itemCategory) = _bagItems[_bagIndex];

                // Pokeball: catch attempt (wild only)
                if (itemCategory == ItemCategory.Pokeballs)
                {
                    // Balls are refused in trainer battles with a message, and the bag stays open.
                    if (!_engine.State.IsWild)
                    {
                        SetDialogText("Can't use that here!");
                        return;
                    }
                    HideBagMenu();
                    // The ball is taken from the bag before ProcessCatch, so it is spent whatever
                    // the catch result.
                    OverworldScene.Player?.Bag?.RemoveItem(itemCategory, itemId);
                    RunEvents(_engine.ProcessCatch(itemId));
                    return;
                }

                // X-Stat items: apply to active Daldedor
                if (ItemEffects.IsBattleStatItem(itemId))
                {
                    // Battle stat items need no target and go straight to the engine.
                    HideBagMenu();
                    OverworldScene.Player?.Bag?.RemoveItem(itemCategory, itemId);
                    RunEvents(_engine.ProcessBattleItem(itemId));
                    return;
                }

                // Escape items
                if (ItemEffects.IsEscapeItem(itemId))
                {
                    // Escape items follow the same wild-only rule as balls.
                    if (!_engine.State.IsWild)
                    {
                        SetDialogText("Can't use that here!");
                        return;
                    }
                    HideBagMenu();
                    OverworldScene.Player?.Bag?.RemoveItem(itemCategory, itemId);
                    RunEvents(_engine.ProcessBattleItem(itemId));
                    return;
                }

                // Healing/other items: show party to select target
                _pendingItemId = itemId;
                // Any other item (for example healing) needs a target. It is remembered here, and
                // the party menu then applies it.
                _pendingItemCategory = itemCategory;
                // The bag panel is hidden directly, not through HideBagMenu, which would reopen
                // the action menu and set ActionSelect instead of PartySelect.
                _bagPanel.Visible = false;
                // Item targeting always uses the voluntary mode, so cancel works and the active
                // battler is a valid target.
                _forcedSwitch = false;
                ShowPartySelect();
            }
            else if (@event.IsActionPressed("cancel"))
            {
                // Cancel returns to the action menu with the usual prompt.
                HideBagMenu();
            }
        }

        /// <summary>
        /// Used on cancel, on an empty bag, and before an item takes effect; in the last case
        /// RunEvents hides the menus again right after.
        /// </summary>
        private void HideBagMenu()
        {
            _bagPanel.Visible = false;
            _uiState = UIState.ActionSelect;
            _actionPanel.Visible = true;
            _dialogPanel.Visible = true;
            SetDialogText($"What will {_engine.State.PlayerActive.DisplayName} do?");
        }

        /// <summary>
        /// Redraws all six rows from _bagScrollOffset, blanking rows past the end of the list.
        /// </summary>
        private void RefreshBagList()
        {
            for (int i = 0; i < BagVisibleItems; i++)
            {
                // Example: offset 4 and row 2 shows _bagItems[6].
                int idx = _bagScrollOffset + i;
                if (idx < _bagItems.Count)
                {
                    var (id, qty, _) = _bagItems[idx];
                    var data = DataManager.Instance.GetItem(id);
                    // When the item has no data entry, its id is prettified by FormatItemId
                    // instead of showing the raw id.
                    _bagItemLabels[i].Text = data?.Name ?? FormatItemId(id);
                    // A quantity of 1 shows nothing; larger stacks show as "xN".
                    _bagQtyLabels[i].Text = qty > 1 ? $"x{qty}" : "";
                }
                else
                {
                    _bagItemLabels[i].Text = "";
                    _bagQtyLabels[i].Text = "";
                }
            }

            // Position cursor
            int cursorLocalIdx = _bagIndex - _bagScrollOffset;
            // The row stays visible while navigation keeps the offset rule. The cursor y of 20 +
            // row * 20 sits 2 px below each label's 18 + row * 20.
            if (cursorLocalIdx >= 0 && cursorLocalIdx < BagVisibleItems)
                _bagCursor?.MoveTo(new Vector2(6, 20 + cursorLocalIdx * 20));
        }

        /// <summary>
        /// Splits the id on underscores, capitalises the first character of each part, and joins
        /// the parts with spaces. Empty parts from repeated underscores stay empty, so "a__b" gives
        /// "A  B".
        /// </summary>
        private static string FormatItemId(string id)
        {
            // "super_potion" → "Super Potion"
            return string.Join(" ", id.Split('_').Select(w => w.Length > 0 ? char.ToUpper(w[0]) + w[1..] : w));
        }

        // ===========================
        //  Cursor Updates
        // ===========================

        private void UpdateActionCursor()
        {
            // 2x2 grid positions within the action panel
            float colW = _actionPanel.Size.X / 2f;
            // With the 228 px panel, colW is 114, so the cursor x is 4 or 118 and y is 8 or 28,
            // beside the labels at x 16 and 130.
            int col = _actionIndex % 2;
            int row = _actionIndex / 2;
            _actionCursor?.MoveTo(new Vector2(4 + col * colW, 8 + row * 20));
        }

        private void UpdateMoveCursor()
        {
            // Move cursor in 2x2 grid relative to move panel.
            float panelW = _movePanel.Size.X;
            // Must match moveColW in BuildMoveMenu (162) or the cursor drifts from the move names.
            float colW = (panelW - 140) / 2f;
            int col = _moveIndex % 2;
            int row = _moveIndex / 2;
            _moveCursor?.MoveTo(new Vector2(4 + col * colW, 8 + row * 20));
        }

        /// <summary>
        /// Rows are 20 px apart starting at y 8, 2 px below the party labels placed at 6 + i * 20.
        /// </summary>
        private void UpdatePartyCursor()
        {
            // Move cursor relative to party panel
            _partyCursor?.MoveTo(new Vector2(4, 8 + _partyIndex * 20));
        }

        // ===========================
        //  Utility
        // ===========================

        private void SetDialogText(string text)
        {
            _dialogLabel.Text = text;
            // Setting the text outright suits menu prompts. ShowMessage instead starts at 0 and
            // tweens the count up.
            _dialogLabel.VisibleCharacters = -1; // Show instantly (menus don't need typewriter)
        }

        /// <summary>
        /// True when at least one of the four slots holds a move with PP above 0. Restrictions such
        /// as Taunt or choice lock are not considered here.
        /// </summary>
        private bool HasAnyUsableMoves()
        {
            // Reads a fixed four entries, so Moves must have at least four elements (null for
            // empty slots).
            var moves = SelectingBattler.Instance.Moves;
            for (int i = 0; i < 4; i++)
            {
                if (moves[i] != null && moves[i].CurrentPp > 0)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Counts non-null slots only. HandleMoveInput uses the count as the navigation bound.
        /// </summary>
        private int GetMoveCount()
        {
            var moves = SelectingBattler.Instance.Moves;
            int count = 0;
            for (int i = 0; i < 4; i++)
                if (moves[i] != null) count++;
            return count;
        }

        /// <summary>
        /// Poison and BadPoison share "PSN", and any other value, including None, gives an empty
        /// string.
        /// </summary>
        private static string GetStatusText(StatusCondition status) => status switch
        {
            StatusCondition.Burn => "BRN",
            StatusCondition.Freeze => "FRZ",
            StatusCondition.Paralysis => "PAR",
            StatusCondition.Poison => "PSN",
            StatusCondition.BadPoison => "PSN",
            StatusCondition.Sleep => "SLP",
            _ => "",
        };

        /// <summary>
        /// Unlisted conditions fall back to the primary text colour, so an empty status label keeps
        /// a neutral colour.
        /// </summary>
        private static Color GetStatusColor(StatusCondition status) => status switch
        {
            StatusCondition.Burn => UITheme.StatusBurn,
            StatusCondition.Freeze => UITheme.StatusFreeze,
            StatusCondition.Paralysis => UITheme.StatusParalysis,
            StatusCondition.Poison => UITheme.StatusPoison,
            StatusCondition.BadPoison => UITheme.StatusPoison,
            StatusCondition.Sleep => UITheme.StatusSleep,
            _ => UITheme.TextPrimary,
        };

        /// <summary>
        /// Unlike GetStatusText, BadPoison gets its own wording here. Any unlisted condition gets a
        /// generic message.
        /// </summary>
        private static string GetStatusMessage(string name, StatusCondition status) => status switch
        {
            StatusCondition.Burn => $"{name} was burned!",
            StatusCondition.Freeze => $"{name} was frozen solid!",
            StatusCondition.Paralysis => $"{name} is paralyzed! It may be unable to move!",
            StatusCondition.Poison => $"{name} was poisoned!",
            StatusCondition.BadPoison => $"{name} was badly poisoned!",
            StatusCondition.Sleep => $"{name} fell asleep!",
            _ => $"{name}'s status changed!",
        };

        /// <summary>
        /// Thin wrapper so move-type colouring goes through a single call in this class.
        /// </summary>
        private static Color GetTypeColor(DaldedorType type) => TypeColors.Get(type);

        // ===========================
        //  Multi-slot helpers (backward compat)
        // ===========================

        /// <summary>Get HP bar for a player/enemy slot. Falls back to private vars when arrays not initialized.</summary>
        private HpBar GetHpBar(bool isPlayer, int slotIndex = 0)
        {
            // The property pattern both null-checks and binds the array. An index outside the
            // array returns the slot-0 field instead; for example, in singles a request for slot 1
            // returns the slot-0 bar.
            var arr = isPlayer ? _playerHpBars : _enemyHpBars;
            if (arr is { } a && slotIndex >= 0 && slotIndex < a.Length)
                return a[slotIndex];
            // Fallback to private variables (before InitMultiSlotArrays or for out-of-range slots)
            return isPlayer ? _playerHpBar : _enemyHpBar;
        }

        /// <summary>Get info panel for a player/enemy slot.</summary>
        private Panel GetInfoPanel(bool isPlayer, int slotIndex = 0)
        {
            // Same fallback rule as GetHpBar, for the info panels.
            var arr = isPlayer ? _playerInfoPanels : _enemyInfoPanels;
            if (arr is { } a && slotIndex >= 0 && slotIndex < a.Length)
                return a[slotIndex];
            return isPlayer ? _playerInfoPanel : _enemyInfoPanel;
        }

        /// <summary>Get sprite for a player/enemy slot.</summary>
        private TextureRect GetSlotSprite(bool isPlayer, int slotIndex = 0)
        {
            // Same fallback rule, so a sprite is returned whenever the slot-0 field has been
            // built.
            var arr = isPlayer ? _playerSprites : _enemySprites;
            if (arr is { } a && slotIndex >= 0 && slotIndex < a.Length)
                return a[slotIndex];
            return isPlayer ? _playerSprite : _enemySprite;
        }

        /// <summary>Update all display labels for a specific slot from Daldedor data.</summary>
        private void UpdateSlotDisplay(bool isPlayer, int slotIndex, DaldedorInstance pkmn)
        {
            // Each array is checked for null and length separately, and slots past the end are
            // skipped. The index is not checked for negatives here.
            var nameLabels = isPlayer ? _playerNameLabels : _enemyNameLabels;
            var levelLabels = isPlayer ? _playerLevelLabels : _enemyLevelLabels;
            var statusLabels = isPlayer ? _playerStatusLabels : _enemyStatusLabels;
            var hpBars = isPlayer ? _playerHpBars : _enemyHpBars;

            if (nameLabels is { } n && slotIndex < n.Length)
                n[slotIndex].Text = pkmn.DisplayName;
            if (levelLabels is { } l && slotIndex < l.Length)
                l[slotIndex].Text = $"Lv{pkmn.Level}";
            if (statusLabels is { } s && slotIndex < s.Length)
            {
                s[slotIndex].Text = GetStatusText(pkmn.Status);
                s[slotIndex].AddThemeColorOverride("font_color", GetStatusColor(pkmn.Status));
            }
            if (hpBars is { } h && slotIndex < h.Length)
            {
                // A MaxHp of 0 gives 0 instead of dividing by zero. Example: 30/120 HP gives 0.25.
                float pct = pkmn.MaxHp > 0 ? (float)pkmn.CurrentHp / pkmn.MaxHp : 0f;
                // False sets the bar without the animation that AnimateHpChange requests with
                // true.
                h[slotIndex].SetHp(pct, false);
            }

            // HP text only exists for player slots
            if (isPlayer && _playerHpTextLabels is { } ht && slotIndex < ht.Length)
                ht[slotIndex].Text = $"{pkmn.CurrentHp}/{pkmn.MaxHp}";

            // Through GetSlotSprite, an out-of-range slot updates the slot-0 sprite.
            var sprite = GetSlotSprite(isPlayer, slotIndex);
            if (sprite is not null)
            {
                var tex = isPlayer
                    ? BattleSpriteCache.Instance?.GetBackSprite(pkmn.SpeciesDexNumber)
                    : BattleSpriteCache.Instance?.GetFrontSprite(pkmn.SpeciesDexNumber);
                // The old texture is kept when the cache is missing or has no sprite for the dex
                // number.
                if (tex is not null) sprite.Texture = tex;
                // Full opacity is restored to undo a faint fade. Position is not reset here;
                // UpdateDaldedorDisplay does that.
                sprite.Modulate = Godot.Colors.White;
                sprite.Visible = true;
            }
        }

        /// <summary>Initialize display for all active slots from battle state.</summary>
        private void InitAllSlotDisplays()
        {
            // Side 0 is the player and side 1 the enemy, matching the isPlayer flag used
            // everywhere else.
            for (int side = 0; side < 2; side++)
            {
                var battleSide = _engine.State.Sides[side];
                bool isPlayer = side == 0;
                // Empty active slots are skipped, so their widgets keep whatever they last showed.
                for (int pos = 0; pos < battleSide.ActiveSlots.Length; pos++)
                {
                    var slot = battleSide.ActiveSlots[pos];
                    if (slot is not null)
                        UpdateSlotDisplay(isPlayer, pos, slot.Instance);
                }
            }
        }

        // ===========================
        //  Event-to-UI (async flow)
        // ===========================

        private async void StartBattle()
        {
            // async void means no caller awaits this. Exceptions are caught and printed so they do
            // not escape from the event loop.
            try
            {
                // Locks input for the whole intro. Only the last step sets ActionSelect.
                _uiState = UIState.Animating;
                HideMenus();

                // Save pre-battle music and switch to battle theme
                _preBattleBgm = AudioManager.Instance.CurrentBgm;
                // Wild and trainer battles choose different battle themes.
                AudioManager.Instance.PlayBgm(_engine.State.IsWild ? "battle_wild" : "battle_trainer");

                // Load sprites
                LoadSprites();

                // Update info panels (every active slot, then slot 0's with its gender symbol)
                InitAllSlotDisplays();
                // Runs after InitAllSlotDisplays so the slot-0 name picks up the gender symbol and
                // the EXP bar is set.
                UpdatePlayerInfo();
                UpdateEnemyInfo();

                // Play enemy cry
                AudioManager.Instance.PlayCry(_engine.State.EnemyActive.Instance.SpeciesDexNumber);

                // Check for shiny
                if (_engine.State.EnemyActive.Instance.IsShiny)
                {
                    // The sparkle sound starts just before the sparkle animation.
                    AudioManager.Instance.PlaySfx("shiny_sparkle");
                    await _animator.AnimateShinySparkle(false);
                    // Each await is followed by a validity check, so a screen popped mid-intro
                    // returns without touching freed nodes.
                    if (!IsValid) return;
                }

                // Opening message
                string introMsg = _engine.State.IsWild
                    ? "Wild " + _engine.State.EnemyActive.DisplayName + " appeared!"
                    : _engine.State.TrainerName + " wants to battle!";
                // Trainer battles introduce the trainer's name; wild battles introduce the enemy's
                // display name.
                await ShowMessage(introMsg);
                if (!IsValid) return;

                // Process opening events (switch in, abilities, etc.)
                var openingEvents = _engine.GetOpeningEvents();
                // Opening events are played with the same per-event handling as turn events.
                await ProcessEventList(openingEvents);
                if (!IsValid) return;

                // If the opening events ended the battle, no menu is shown and the method stops.
                if (_engine.State.Result != BattleResultType.Ongoing)
                    return;

                // Begin turn 1
                _uiState = UIState.ActionSelect;
                // ShowActionMenu follows the state change and resets the cursor to FIGHT.
                ShowActionMenu();
                SetDialogText($"What will {_engine.State.PlayerActive.DisplayName} do?");
            }
            catch (Exception ex)
            {
                // Only the message is printed. The state stays Animating, so the menu does not
                // reopen after an error here.
                GD.PrintErr("BattleScreen.StartBattle error: " + ex.Message);
            }
        }

        /// <summary>
        /// Every engine call's events pass through here. As async void it returns to the caller at
        /// the first await, so callers cannot wait for the animation to finish.
        /// </summary>
        private async void RunEvents(List<BattleEvent> events)
        {
            try
            {
                // Input is locked and menus hidden before any event plays.
                _uiState = UIState.Animating;
                HideMenus();

                await ProcessEventList(events);
                if (!IsValid) return;

                // A finished battle returns without reopening menus. Leaving the screen is then up
                // to the event handling.
                if (_engine.State.Result != BattleResultType.Ongoing)
                    return;

                // Player's Daldedor fainted - need forced switch
                if (_engine.State.PlayerActive.IsFainted && HasReplacement())
                {
                    // A forced switch happens only when the active battler fainted and
                    // HasReplacement is true. The state stays Animating during the message, then
                    // becomes PartySelect.
                    _forcedSwitch = true;
                    await ShowMessage("Choose a Daldedor!");
                    if (!IsValid) return;
                    // Set before ShowPartySelect, which also sets PartySelect, so the state is
                    // correct even if the panel setup changes.
                    _uiState = UIState.PartySelect;
                    ShowPartySelect();
                    return;
                }

                // Player is charging — submit the turn automatically, player selects nothing
                if (_engine.State.PlayerActive.IsCharging)
                {
                    // MoveIndex -1 is the same index the Struggle path uses. The engine is left to
                    // resolve the charged move.
                    var action = new BattleAction { Type = BattleActionType.Move, MoveIndex = -1 };
                    // This nested call starts another run of RunEvents and returns at its first
                    // await. The return below then ends this run so only the nested one continues.
                    RunEvents(_engine.ProcessTurn(action));
                    return;
                }

                // Start next turn (in doubles, choosing starts again from the first slot)
                _currentActionSlot = 0;
                // Each new turn starts selection again at the first slot with no queued actions.
                _pendingActions.Clear();
                _uiState = UIState.ActionSelect;
                ShowActionMenu();
                // Info panels are refreshed only once all events have played, so they show the
                // final HP and status.
                UpdatePlayerInfo();
                UpdateEnemyInfo();
                SetDialogText($"What will {SelectingBattler.DisplayName} do?");
            }
            catch (Exception ex)
            {
                // Recovery path: the exception is only printed, and the menu is reopened so the
                // player can act.
                GD.PrintErr("BattleScreen.RunEvents error: " + ex.Message);
                // Recovery: restore the menu so the player isn't stuck
                _uiState = UIState.ActionSelect;
                // The prompt text is not reset here, so the dialog keeps its last message.
                ShowActionMenu();
            }
        }

        /// <summary>
        /// Plays events strictly in order, awaiting each one before the next.
        /// </summary>
        private async Task ProcessEventList(List<BattleEvent> events)
        {
            for (int i = 0; i < events.Count; i++)
            {
                if (!IsValid) return;
                // The following event, or null for the last, is passed along so one event's
                // handling can depend on what comes next.
                var nextEvt = i + 1 < events.Count ? events[i + 1] : null;
                await ProcessSingleEvent(events[i], nextEvt);
            }
        }

        /// <summary>
        /// Shows text with a typewriter effect and returns once it is fully shown plus a short
        /// pause.
        /// </summary>
        private async Task ShowMessage(string text)
        {
            if (!IsValid) return;
            _dialogPanel.Visible = true;
            _dialogLabel.Text = text;
            // Starting from 0 characters hides the text until the tween reveals it.
            _dialogLabel.VisibleCharacters = 0;

            // Typewriter effect: ~35 chars/second
            if (text.Length > 0)
            {
                // Duration grows with length: a 35-character message takes 1.0 s and a
                // 70-character one 2.0 s, followed by the 0.15 s pause.
                float duration = text.Length / 35.0f;
                var tween = CreateTween();
                tween.TweenProperty(_dialogLabel, "visible_characters", text.Length, duration);
                // Waits for the reveal to finish before returning.
                await ToSignal(tween, Tween.SignalName.Finished);
            }

            // Checked again because the screen may be freed while the tween is running.
            if (!IsValid) return;

            // Brief pause after text fully displayed
            await Delay(0.15f);
        }

        /// <summary>
        /// Animates one slot's HP bar to newHp / maxHp and waits for the bar to finish.
        /// </summary>
        private async Task AnimateHpChange(bool isPlayer, int newHp, int maxHp, int slotIndex = 0)
        {
            if (!IsValid) return;
            // maxHp of 0 gives an empty bar. Example: 45/90 gives 0.5.
            float pct = maxHp > 0 ? (float)newHp / maxHp : 0f;
            var hpBar = GetHpBar(isPlayer, slotIndex);
            // Through GetHpBar, a slot outside the arrays animates the slot-0 bar.
            hpBar.SetHp(pct, true); // Animated

            // Suspends until the bar raises its AnimationFinished signal. The HP text changes only
            // after that, so the number catches up when the bar stops.
            await ToSignal(hpBar, HpBar.SignalName.AnimationFinished);

            // Update HP text (player slots only)
            if (isPlayer && _playerHpTextLabels is { } ht && slotIndex < ht.Length)
                ht[slotIndex].Text = newHp + "/" + maxHp;
        }

        /// <summary>
        /// Fades and drops one slot's sprite, and completes when the tween finishes.
        /// </summary>
        private async Task AnimateFaint(bool isPlayer, int slotIndex = 0)
        {
            if (!IsValid) return;
            var sprite = GetSlotSprite(isPlayer, slotIndex);
            // The drop target is relative to the current y, so a sprite that already moved drops
            // another 30 px from there.
            float origY = sprite.Position.Y;

            var tween = CreateTween();
            // The fade and the 30 px drop run together over 0.5 s. The sprite is left transparent
            // and shifted down, and UpdateDaldedorDisplay resets the Modulate and the home position
            // on the next switch-in.
            tween.SetParallel(true);
            tween.TweenProperty(sprite, "modulate:a", 0f, 0.5);
            tween.TweenProperty(sprite, "position:y", origY + 30, 0.5)
                .SetTrans(Tween.TransitionType.Quad).SetEase(Tween.EaseType.In);
            await ToSignal(tween, Tween.SignalName.Finished);
        }

        /// <summary>
        /// Plays the result, restores the earlier music, and pops this screen.
        /// </summary>
        private async Task HandleBattleOver(BattleResultType result)
        {
            if (!IsValid) return;
            // BattleOver makes HandleInput ignore everything from here on.
            _uiState = UIState.BattleOver;

            // A win plays the victory theme and waits 2.0 s. Any other result waits 0.8 s.
            if (result == BattleResultType.Win)
            {
                AudioManager.Instance.PlayBgm("victory");
                await Delay(2.0f);
            }
            else
            {
                await Delay(0.8f);
            }
            if (!IsValid) return;

            // Restore pre-battle music
            if (!string.IsNullOrEmpty(_preBattleBgm))
                AudioManager.Instance.PlayBgm(_preBattleBgm);

            // Pops this screen off the UI manager's stack once the delay and music change are
            // done.
            UIManager.Instance.PopScreen();
        }

        /// <summary>
        /// Teaches moves learned at exactly the battler's current level, one at a time, waiting on
        /// each message or screen.
        /// </summary>
        private async Task CheckLevelUpMoves(TorvaNo.Data.DaldedorInstance pkmn)
        {
            if (!IsValid || pkmn == null) return;
            // The species comes from the dex number. Without species data nothing is learned.
            var species = TorvaNo.Data.DataManager.Instance.GetSpecies(pkmn.SpeciesDexNumber);
            if (species == null) return;

            // The learnset is looked up by species name and exact level, so levels skipped in a
            // multi-level gain are not revisited here.
            string[] learnable = TorvaNo.Data.DataManager.Instance.GetMovesAtLevel(species.Name, pkmn.Level);
            if (learnable == null || learnable.Length == 0) return;

            foreach (string moveName in learnable)
            {
                if (!IsValid) return;

                // Skip if already known
                bool known = false;
                // Already-known moves are matched by name, ignoring case.
                foreach (var slot in pkmn.Moves)
                    if (slot != null && slot.MoveName.Equals(moveName, StringComparison.OrdinalIgnoreCase)) { known = true; break; }
                if (known) continue;

                var moveData = TorvaNo.Data.DataManager.Instance.GetMove(moveName);
                // Learnset names with no move data are skipped silently.
                if (moveData == null) continue;

                // Find empty slot
                int emptySlot = -1;
                // Picks the first empty slot of the four.
                for (int i = 0; i < 4; i++)
                    if (pkmn.Moves[i] == null) { emptySlot = i; break; }

                if (emptySlot >= 0)
                {
                    // Writes straight into the battler's Moves array, so the new move is available
                    // from the next move menu.
                    pkmn.Moves[emptySlot] = TorvaNo.Data.DaldedorFactory.CreateMoveSlot(moveData);
                    await ShowMessage(pkmn.DisplayName + " learned " + moveData.Name + "!");
                    await Delay(1.5f);
                }
                else
                {
                    // Open move learn screen
                    await ShowMessage(pkmn.DisplayName + " wants to learn " + moveData.Name + "!");
                    await Delay(1.0f);
                    if (!IsValid) return;
                    await ShowMessage("But " + pkmn.DisplayName + " already knows 4 moves.");
                    await Delay(1.0f);
                    if (!IsValid) return;

                    // With four moves already known, a MoveLearnScreen takes over. This screen
                    // stays in the tree beneath it and waits.
                    var learnScreen = new MoveLearnScreen(pkmn, moveData);
                    // The loop below checks once per frame whether the learn screen is gone,
                    // either freed or removed from the tree.
                    UIManager.Instance.PushScreen(learnScreen);
                    // Wait for the screen to be popped
                    while (GodotObject.IsInstanceValid(learnScreen) && learnScreen.IsInsideTree())
                    {
                        if (!IsValid) return;
                        await ToSignal(GetTree(), SceneTree.SignalName.ProcessFrame);
                    }
                }
            }
        }

        /// <summary>
        /// Timer-based wait on the scene tree. It returns immediately when the screen is no longer
        /// valid.
        /// </summary>
        private async Task Delay(float seconds)
        {
            if (!IsValid) return;
            // GetTree would fail off-tree, which is why the validity check comes first.
            await ToSignal(GetTree().CreateTimer(seconds), SceneTreeTimer.SignalName.Timeout);
        }

        /// <summary>Shift Style switch cooperation prompt.</summary>
        private async Task HandleShiftSwitchPrompt(ShiftSwitchPromptEvent e)
        {
            // Runs only when player options exist and the battle style is Shift. Otherwise it
            // returns at once with no prompt.
            var prefs = OverworldScene.Player?.Options;
            if (prefs == null || prefs.BattleStyle != BattleStyle.Shift)
                return;

            // Count alive Daldedor to determine if shifting is possible
            int aliveCount = 0;
            // A member counts as alive with HP above 0 and not fainted. With one or none alive
            // there is no one to switch to, so no prompt is shown.
            foreach (var p in _engine.State.PlayerParty)
            {
                if (p.CurrentHp > 0 && !p.IsFainted) aliveCount++;
            }
            // aliveCount includes the active battler, so 1 means only the active one remains.
            if (aliveCount <= 1) return;

            // Show prompt using the action menu as a Yes/No selector
            await ShowMessage($"{_engine.State.TrainerName} is about to send out {e.NextEnemyName}.");
            if (!IsValid) return;
            // The question is set without the typewriter effect, straight after the announcement.
            SetDialogText("Will you switch your Daldedor?");

            // Show Yes/No in the action panel
            _uiState = UIState.Animating;
            // With _uiState at Animating, HandleInput ignores input while this loop polls Input
            // itself, so the two never act on the same press.
            _actionPanel.Visible = true;
            _movePanel.Visible = false;
            // Reuse action labels for YES/NO: set to YES(0) NO(1)
            for (int i = 0; i < _actionLabels.Length; i++)
            {
                // Labels 0 and 1 become YES and NO, and the other two are blanked so only two
                // choices show.
                if (i == 0) _actionLabels[i].Text = "YES";
                else if (i == 1) _actionLabels[i].Text = "NO";
                else _actionLabels[i].Text = "";
            }
            // NO is preselected, so a hasty confirm keeps the current battler.
            _actionIndex = 1; // Default to NO
            // The cursor is placed from the label's GlobalPosition, while the other action-cursor
            // updates use positions local to the panel.
            _actionCursor.MoveTo(_actionLabels[_actionIndex].GlobalPosition);

            // Wait for selection: poll input directly
            bool shift = false;
            // choosing ends the loop on confirm or cancel. shift records the answer.
            bool choosing = true;
            while (choosing)
            {
                if (!IsValid) return;
                // Waits one frame, then checks the just-pressed actions, so each press is seen
                // once.
                await ToSignal(GetTree(), SceneTree.SignalName.ProcessFrame);

                // Up or left selects YES, and down or right selects NO, with a sound each time.
                if (Input.IsActionJustPressed("move_up") || Input.IsActionJustPressed("move_left"))
                {
                    _actionIndex = 0; // YES
                    _actionCursor.MoveTo(_actionLabels[_actionIndex].GlobalPosition);
                    AudioManager.Instance.PlaySfx("menu_select");
                }
                else if (Input.IsActionJustPressed("move_down") || Input.IsActionJustPressed("move_right"))
                {
                    _actionIndex = 1; // NO
                    _actionCursor.MoveTo(_actionLabels[_actionIndex].GlobalPosition);
                    AudioManager.Instance.PlaySfx("menu_select");
                }
                else if (Input.IsActionJustPressed("interact"))
                {
                    AudioManager.Instance.PlaySfx("menu_confirm");
                    // Confirm gives YES only when index 0 is selected.
                    shift = (_actionIndex == 0);
                    choosing = false;
                }
                else if (Input.IsActionJustPressed("cancel"))
                {
                    // Cancel counts as NO.
                    AudioManager.Instance.PlaySfx("menu_cancel");
                    shift = false;
                    choosing = false;
                }
            }

            // Restore FIGHT/BAG/DaldeDor/RUN labels
            string[] restoreLabels = { "FIGHT", "BAG", "POKéMON", "RUN" };
            // Puts back the same four texts as BuildActionMenu so the normal action menu reads
            // correctly again.
            for (int i = 0; i < _actionLabels.Length && i < restoreLabels.Length; i++)
                _actionLabels[i].Text = restoreLabels[i];

            // Closes the YES/NO panel and keeps input locked.
            HideMenus();
            _uiState = UIState.Animating;

            // With YES, a voluntary party selection opens and this method waits for it.
            if (shift)
            {
                // Open party select for player to choose replacement
                _forcedSwitch = false;
                // The loop below ends when _uiState leaves PartySelect. A pick sets Animating
                // through RunEvents, and a cancel sets ActionSelect, so both end the wait; a
                // cancel means no switch.
                _uiState = UIState.PartySelect;
                ShowPartySelect();
                // Wait until the player has picked a replacement
                while (_uiState == UIState.PartySelect)
                {
                    // Exits if the screen goes away while waiting.
                    if (!IsValid) return;
                    await ToSignal(GetTree(), SceneTree.SignalName.ProcessFrame);
                }
            }
        }

        // ---- Battle Sprite Loading ----

        /// <summary>
        /// Load battle sprites for the active Daldedor from the sprite cache.
        /// Player sprite uses back sprite, enemy sprite uses front sprite.
        /// </summary>
        private void LoadSprites()
        {
            // With no cache, both slot-0 sprites keep their current textures.
            var cache = BattleSpriteCache.Instance;
            if (cache == null) return;

            // Only the two slot-0 battlers are loaded here. Other slots get theirs in
            // UpdateSlotDisplay.
            int enemySpecies = _engine.State.EnemyActive.Instance.SpeciesDexNumber;
            int playerSpecies = _engine.State.PlayerActive.Instance.SpeciesDexNumber;

            var enemyTex = cache.GetFrontSprite(enemySpecies);
            var playerTex = cache.GetBackSprite(playerSpecies);

            // A missing texture leaves the old one in place instead of clearing the sprite.
            if (enemyTex is not null) _enemySprite.Texture = enemyTex;
            if (playerTex is not null) _playerSprite.Texture = playerTex;
        }

        // ---- Info Panel Updates ----

        private void UpdatePlayerInfo()
        {
            // Writes only the slot-0 fields, appending GenderSymbol to the name, which
            // UpdateSlotDisplay does not do.
            var active = _engine.State.PlayerActive;
            _playerNameLabel.Text = active.Instance.DisplayName + active.Instance.GenderSymbol;
            _playerLevelLabel.Text = "Lv" + active.Instance.Level;
            _playerHpBar.SetHp(active.Instance.HpPercent);
            _playerHpTextLabel.Text = $"{active.Instance.CurrentHp}/{active.Instance.MaxHp}";
            UpdateStatusLabel(true);
            // Sets the EXP bar instantly. AnimateExpBar is the animated version.
            UpdateExpBar(active.Instance.ExpPercent);
        }

        private void UpdateEnemyInfo()
        {
            // Same as UpdatePlayerInfo for the enemy slot 0, without HP text or EXP.
            var active = _engine.State.EnemyActive;
            _enemyNameLabel.Text = active.Instance.DisplayName + active.Instance.GenderSymbol;
            _enemyLevelLabel.Text = "Lv" + active.Instance.Level;
            _enemyHpBar.SetHp(active.Instance.HpPercent);
            UpdateStatusLabel(false);
        }

        private void UpdateStatusLabel(bool isPlayer, int slotIndex = 0)
        {
            // Reads the battler from the side's active slots: side 0 for the player, 1 for the
            // enemy.
            var pkmn = _engine.State.Sides[isPlayer ? 0 : 1].ActiveSlots[slotIndex].Instance;

            // The label comes from the per-slot arrays, so slotIndex must be within the array
            // length.
            var label = (isPlayer ? _playerStatusLabels : _enemyStatusLabels)[slotIndex];
            // No status clears the text. The colour override from an earlier status remains but
            // has nothing to colour.
            if (pkmn.Status == StatusCondition.None)
            {
                label.Text = "";
            }
            else
            {
                label.Text = GetStatusText(pkmn.Status);
                label.AddThemeColorOverride("font_color", GetStatusColor(pkmn.Status));
            }
        }

        private void UpdateExpBar(float percent)
        {
            // Clamped to 0..1 so the fill never exceeds the background. Example: 0.5 gives 88 px
            // of the 176.
            percent = Mathf.Clamp(percent, 0f, 1f);
            if (_expBarFill != null)
                _expBarFill.Size = new Vector2(_expBarMaxWidth * percent, 3f);
        }

        private async Task AnimateExpBar(float targetPercent)
        {
            // Grows or shrinks the EXP fill toward the target, spending up to 0.6 s.
            if (!IsValid || _expBarFill == null) return;
            targetPercent = Mathf.Clamp(targetPercent, 0f, 1f);
            float targetWidth = _expBarMaxWidth * targetPercent;
            float currentWidth = _expBarFill.Size.X;
            // Differences under 1 px are set at once without a tween.
            float diff = Mathf.Abs(targetWidth - currentWidth);
            if (diff < 1f) { UpdateExpBar(targetPercent); return; }
            // Duration scales with the change: a 0 to 88 px change gives 0.3 s, and a 10 px change
            // gives about 0.03 s, raised to the 0.1 s minimum.
            float duration = Mathf.Clamp(diff / _expBarMaxWidth * 0.6f, 0.1f, 0.6f);
            var tween = CreateTween();
            // Only the width is tweened. Height and position stay as built.
            tween.TweenProperty(_expBarFill, "size:x", targetWidth, duration)
                 .SetTrans(Tween.TransitionType.Linear);
            await ToSignal(tween, Tween.SignalName.Finished);
        }

        /// <summary>Update the displayed Daldedor after a switch (also updates backward-compat private vars).</summary>
        private void UpdateDaldedorDisplay(bool isPlayer, DaldedorInstance pkmn, int slotIndex = 0)
        {
            // Refreshes the display after a switch-in: texture, opacity and home position for the
            // slot, plus the labels.
            var sprite = GetSlotSprite(isPlayer, slotIndex);

            // Calculate home position with format offset for slot 0
            int activePerSide = _engine.State.Format.ActivePerSide;

            // Both branches refresh the slot-0 labels through UpdatePlayerInfo or UpdateEnemyInfo,
            // whatever slotIndex is.
            if (isPlayer)
            {
                // Update private + info label for slot 0
                UpdatePlayerInfo();
                // A missing sprite or texture leaves the old texture. The null checks allow for
                // GetSlotSprite returning null.
                var backTex = BattleSpriteCache.Instance?.GetBackSprite(pkmn.SpeciesDexNumber);
                if (backTex is not null && sprite != null)
                    sprite.Texture = backTex;
                if (sprite != null)
                {
                    sprite.Modulate = Godot.Colors.White;
                    // Restoring full opacity and the home position undoes the fade and 30 px drop
                    // left by AnimateFaint.
                    sprite.Position = _animator.GetHomePos(true, slotIndex, activePerSide);
                }
            }
            else
            {
                UpdateEnemyInfo();
                var frontTex = BattleSpriteCache.Instance?.GetFrontSprite(pkmn.SpeciesDexNumber);
                if (frontTex is not null && sprite != null)
                    sprite.Texture = frontTex;
                if (sprite != null)
                {
                    sprite.Modulate = Godot.Colors.White;
                    sprite.Position = _animator.GetHomePos(false, slotIndex, activePerSide);
                    // Only the enemy branch forces the sprite visible. The player branch leaves
                    // visibility as it is.
                    sprite.Visible = true;
                }
            }

            // Update multi-slot arrays
            if (slotIndex > 0)
                UpdateSlotDisplay(isPlayer, slotIndex, pkmn);
        }

        /// <summary>
        /// Fills the four move rows for the selecting battler, greying moves that cannot be used.
        /// </summary>
        private void RefreshMoveMenu()
        {
            var pkmn = SelectingBattler;
            var moves = pkmn.Instance.Moves;
            // The lock and held item are read once and used for all four rows.
            string lockedMove = pkmn.ChoiceLockedMove;
            bool assaultVest = pkmn.HeldItem == ItemId.AssaultVest;

            // Empty slots show "-" with no PP text, matching the labels built in BuildMoveMenu.
            for (int i = 0; i < 4; i++)
            {
                var slot = moves[i];
                if (slot != null)
                {
                    _moveNameLabels[i].Text = slot.MoveName;
                    // PP shows as current/max, for example "PP 5/15".
                    _movePpLabels[i].Text = $"PP {slot.CurrentPp}/{slot.MaxPp}";

                    // Determine if this move is disabled Gray-out logic
                    bool greyed = slot.CurrentPp <= 0
                        || (!string.IsNullOrEmpty(lockedMove) && slot.MoveId != lockedMove)  // choice lock
                        || (assaultVest && slot.Category == MoveCategory.Status);             // assault vest

                    // Only 0 PP, a choice lock on another move, or a status move under Assault
                    // Vest turn the row red. The Disable, Taunt, Encore and Torment checks in
                    // HandleMoveInput reject a pick without changing its colour.
                    var color = greyed ? UITheme.HpRed : UITheme.TextPrimary;
                    _moveNameLabels[i].AddThemeColorOverride("font_color", color);
                    _movePpLabels[i].AddThemeColorOverride("font_color", color);
                }
                else
                {
                    _moveNameLabels[i].Text = "-";
                    _movePpLabels[i].Text = "";
                }
            }
        }

        private void UpdateMoveTypeLabel()
        {
            // Reads the slot under the cursor, so it must run after _moveIndex changes.
            var move = SelectingBattler.Instance.Moves[_moveIndex];
            if (move != null)
            {
                // Shows "TYPE/" plus the type name and colours it by type through TypeColors.
                _moveTypeLabel.Text = $"TYPE/{move.Type}";
                _moveTypeLabel.AddThemeColorOverride("font_color", GetTypeColor(move.Type));
            }
            else
            {
                _moveTypeLabel.Text = "";
            }
        }

        private static string GetStatChangeMessage(StatChangeEvent e)
        {
            // Builds a stat-change line for one StatChangeEvent, with wording chosen by the size
            // of the change.
            string statName = BattleUtils.StatDisplayName(e.Stat);
            if (e.Stages > 0)
            {
                // Positive changes: 1 gives "rose", 2 "sharply rose", 3 or more "drastically
                // rose".
                string degree = e.Stages >= 3 ? "drastically rose" :
                                e.Stages >= 2 ? "sharply rose" : "rose";
                return $"{e.DaldedorName}'s {statName} {degree}!";
            }
            else
            {
                // Negative changes: -1 gives "fell", -2 "harshly fell", -3 or less "severely
                // fell".
                string degree = e.Stages <= -3 ? "severely fell" :
                                e.Stages <= -2 ? "harshly fell" : "fell";
                return $"{e.DaldedorName}'s {statName} {degree}!";
            }
        }

        private int FindBestEnemySwitch()
        {
            // Returns the first enemy party member other than the current one that has HP above 0
            // and is not fainted.
            var party = _engine.State.EnemyParty;
            int current = _engine.State.EnemyPartyIndex;
            // The scan follows party order, so the earliest eligible member wins. Example: current
            // 0 with member 1 fainted and member 2 healthy returns 2.
            for (int i = 0; i < party.Count; i++)
            {
                if (i != current && party[i].CurrentHp > 0 && !party[i].IsFainted)
                    return i;
            }
            // With no eligible member the current index is returned unchanged.
            return current;
        }
    }
}
