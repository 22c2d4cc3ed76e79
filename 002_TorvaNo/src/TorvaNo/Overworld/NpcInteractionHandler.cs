/*
 * Routes the player's "interact" action to the NPC in front of them and runs that NPC's behavior.
 * A story trigger gets the first chance. Next comes a condition-selected dialogue script, then
 * trainer, rematch and defeat dialogue. After that, one role-specific service can follow the NPC's
 * dialog: shop, PC box, healing, move deleting or relearning, a one-time item gift, or the ferry.
 * Almost every step pushes a UI screen and then polls once per frame until no screen is open, so
 * the steps run strictly in sequence. Battles and NPC refreshes are not started here: they are
 * raised as events for the owning scene to handle.
 */
using Godot;
using System.Collections.Generic;
using System.Linq;
using TorvaNo.Data;
using TorvaNo.Systems;
using TorvaNo.UI;

namespace TorvaNo.Overworld
{
    public partial class NpcInteractionHandler : Node
    {
        // Dependencies
        PlayerController _player;
        NpcManager _npcManager;
        WorldManager _worldManager;
        StoryTrigger _storyTrigger;
        StoryManager _storyManager;
        BoatManager _boatManager;
        ColorRect _fadeRect;
        HMObjectManager _hmObjectManager;
        ItemBallManager _itemBallManager;

        // Labels for location string
        Label _locationLabel;

        // Camera for ForceUpdateScroll in boat warp
        Camera2D _camera;

        /// <summary>
        /// True only while a dialogue script from the scripted branch is running; it is set just
        /// before the runner starts and cleared after it finishes.
        /// </summary>
        public bool IsRunningScript { get; private set; }

        /// <summary>
        /// Raised only after any dialog has closed. The string is the trainer key that is also
        /// looked up in the player's defeated-trainer set, and the bool is true for a rematch.
        /// </summary>
        public event System.Action<NpcEntity, string, bool> TrainerBattleRequested; // npc, key, isRematch
        /// <summary>
        /// Raised after a one-time gift has been handed out and its flag set, so the listener can
        /// rebuild NPCs that depend on that state.
        /// </summary>
        public event System.Action NpcsRefreshRequested;

        /// <summary>
        /// Must run before any interaction: TryInteractWithNpc and the helpers use the player, NPC
        /// manager, story manager, fade rect and other dependencies stored here without checking
        /// them first.
        /// </summary>
        public void Initialize(
            PlayerController player,
            NpcManager npcs,
            WorldManager world,
            StoryTrigger storyTrigger,
            StoryManager storyManager,
            BoatManager boats,
            ColorRect fadeRect,
            HMObjectManager hmObjects,
            ItemBallManager itemBalls,
            Label locationLabel,
            Camera2D camera = null)
        {
            _player = player;
            _npcManager = npcs;
            _worldManager = world;
            _storyTrigger = storyTrigger;
            _storyManager = storyManager;
            _boatManager = boats;
            _fadeRect = fadeRect;
            _hmObjectManager = hmObjects;
            _itemBallManager = itemBalls;
            _locationLabel = locationLabel;
            _camera = camera;
        }

        /// <summary>Check for NPC in front of player and trigger interaction/dialogue/trainer battle.</summary>
        public async void TryInteractWithNpc()
        {
            // Looks up the NPC from the player's tile, facing and chunk; if no NPC stands there,
            // the interaction silently does nothing.
            var npc = _npcManager.GetNpcInFrontOf(_player.LocalTile, _player.Facing, _player.ChunkCoord);
            if (npc == null) return;

            // Check trigger system first
            if (_storyTrigger != null)
            {
                // A story trigger that handles this NPC takes over the whole interaction; when it
                // reports true, scripts, battles, dialog and services are all skipped.
                bool triggered = await _storyTrigger.OnNpcInteract(npc, _player.ChunkCoord);
                if (triggered)
                {
                    _storyManager?.CheckObjectiveChanged();
                    return;
                }
            }

            var def = npc.Definition;

            // Check for scripted interaction (ScriptId or ScriptConditions)
            string scriptId = ResolveScriptId(def);
            // Scripts take priority over every built-in role below; if the resolved script ID has
            // no script data, the code falls through to the ordinary behavior.
            if (scriptId != null)
            {
                var script = DataManager.Instance.GetDialogueScript(scriptId);
                if (script != null)
                {
                    // Negating the player's facing turns the NPC toward the player; the same call
                    // appears before every dialog below.
                    npc.FaceForInteraction(-_player.Facing);
                    // Player input stays locked for the whole awaited script run and is released
                    // only after the runner completes.
                    _player.SetInputLocked(true);
                    IsRunningScript = true;

                    // A new action handler and runner are built for each interaction and are not
                    // kept after the script finishes.
                    var handler = new OverworldScriptActionHandler(_player, _npcManager, _storyManager, _worldManager, _camera, _fadeRect);
                    var runner = new DialogueScriptRunner();
                    await runner.Run(script, npc, handler, GetTree());

                    IsRunningScript = false;
                    _player.SetInputLocked(false);
                    // Afterwards the NPC is left to return to its own facing through
                    // StartFacingReset, and objectives are rechecked because a script may have set
                    // flags.
                    npc.StartFacingReset(2.0);
                    _storyManager?.CheckObjectiveChanged();
                    return;
                }
            }

            // Check trainer battle
            bool isTrainer = def.IsTrainer && def.Team != null && def.Team.Length > 0;
            // The key combines the player's current chunk with the NPC's defined tile. For
            // example, chunk (3,-2) and tile (5,7) give "3,-2_5_7". The same key format is used
            // for the defeated check and the battle event.
            string trainerKey = $"{_player.ChunkCoord.X},{_player.ChunkCoord.Y}_{def.TileX}_{def.TileY}";
            bool alreadyDefeated = isTrainer && OverworldScene.Player.DefeatedTrainers.Contains(trainerKey);

            // Rematch check
            if (alreadyDefeated)
            {
                // A rematch needs a non-empty RematchTeam and a non-empty RematchCondition;
                // short-circuiting means the condition is evaluated only when both are present.
                bool wantsRematch = def.RematchTeam != null && def.RematchTeam.Length > 0
                    && !string.IsNullOrEmpty(def.RematchCondition)
                    && DialogConditionEvaluator.EvaluateCondition(def.RematchCondition);

                if (wantsRematch)
                {
                    var rematchLines = npc.GetDialogLines();
                    if (rematchLines.Length > 0)
                    {
                        npc.FaceForInteraction(-_player.Facing);
                        UIManager.Instance.PushScreen(new DialogBox(rematchLines));
                        // This frame-by-frame wait holds until every UI screen is closed; the same
                        // pattern gates each later step on the player dismissing the previous
                        // screen.
                        while (UIManager.Instance.IsAnyScreenOpen)
                            await ToSignal(GetTree(), SceneTree.SignalName.ProcessFrame);
                    }
                    // The rematch battle is requested even if the NPC has no dialog lines; in that
                    // case it starts without any speech.
                    TrainerBattleRequested?.Invoke(npc, trainerKey, true);
                    return;
                }

                // A defeated trainer with defeat speech shows it and returns at once, without
                // waiting for the dialog to close; without defeat speech, it falls through to its
                // normal lines.
                if (def.DefeatSpeechIndices != null && def.DefeatSpeechIndices.Length > 0)
                {
                    var defeatLines = npc.GetDefeatDialogLines();
                    if (defeatLines.Length > 0)
                    {
                        npc.FaceForInteraction(-_player.Facing);
                        UIManager.Instance.PushScreen(new DialogBox(defeatLines));
                        npc.StartFacingReset(2.0);
                        return;
                    }
                }
            }

            // Normal dialogue
            var lines = npc.GetDialogLines();
            // An NPC with no dialog lines does nothing further, so the role-specific services
            // below are also skipped.
            if (lines.Length == 0) return;

            npc.FaceForInteraction(-_player.Facing);
            UIManager.Instance.PushScreen(new DialogBox(lines));

            // Only the first matching branch runs, checked in this order: trainer, shop, box,
            // healer, deleter, relearner, gift, boat. For example, an NPC with both ShopId 3 and
            // IsHealer acts only as a shop.
            if (isTrainer && !alreadyDefeated)
            {
                while (UIManager.Instance.IsAnyScreenOpen)
                    await ToSignal(GetTree(), SceneTree.SignalName.ProcessFrame);
                TrainerBattleRequested?.Invoke(npc, trainerKey, false);
            }
            else if (def.ShopId > 0)
            {
                while (UIManager.Instance.IsAnyScreenOpen)
                    await ToSignal(GetTree(), SceneTree.SignalName.ProcessFrame);
                // The shop screen opens only if the shop ID yields at least one item.
                string[] shopItems = DataManager.Instance.GetShopItems(def.ShopId);
                if (shopItems != null && shopItems.Length > 0)
                    UIManager.Instance.PushScreen(new ShopScreen(shopItems));
            }
            else if (def.IsBox)
            {
                while (UIManager.Instance.IsAnyScreenOpen)
                    await ToSignal(GetTree(), SceneTree.SignalName.ProcessFrame);
                UIManager.Instance.PushScreen(new PCBoxScreen());
            }
            else if (def.IsHealer)
            {
                while (UIManager.Instance.IsAnyScreenOpen)
                    await ToSignal(GetTree(), SceneTree.SignalName.ProcessFrame);
                // HealParty runs before the respawn point is saved. That point is the player's own
                // current chunk and tile, named after the location label's text, rather than the
                // NPC's tile.
                HealParty();
                OverworldScene.Player.LastDaldedorCenter = new FlySpotData
                {
                    Name = _locationLabel.Text,
                    MapX = _player.ChunkCoord.X,
                    MapY = _player.ChunkCoord.Y,
                    TileX = _player.LocalTile.X,
                    TileY = _player.LocalTile.Y
                };
                UIManager.Instance.PushScreen(new DialogBox(new[] { "Your Daldedor are fighting fit!", "We hope to see you again!" }));
            }
            else if (def.IsMoveDeleter)
            {
                while (UIManager.Instance.IsAnyScreenOpen)
                    await ToSignal(GetTree(), SceneTree.SignalName.ProcessFrame);
                await HandleMoveDeleter();
            }
            else if (def.IsMoveRelearner)
            {
                while (UIManager.Instance.IsAnyScreenOpen)
                    await ToSignal(GetTree(), SceneTree.SignalName.ProcessFrame);
                await HandleMoveRelearner();
            }
            else if (!string.IsNullOrEmpty(def.GiveItemId))
            {
                // The gift is given once per NPC position. For chunk (3,-2) and tile (5,7) the
                // flag is "received_3,-2_5_7"; once the flag is set, later talks show only the
                // normal lines.
                string mapKey = $"{_player.ChunkCoord.X},{_player.ChunkCoord.Y}";
                string giftKey = $"received_{mapKey}_{def.TileX}_{def.TileY}";
                if (!EventSystem.HasFlag(giftKey))
                {
                    while (UIManager.Instance.IsAnyScreenOpen)
                        await ToSignal(GetTree(), SceneTree.SignalName.ProcessFrame);
                    var itemData = DataManager.Instance.GetItem(def.GiveItemId);
                    // If the item ID has no item data, the raw ID is shown as the name and the
                    // item is filed under ItemCategory.Items.
                    string itemName = itemData?.Name ?? def.GiveItemId;
                    int qty = def.GiveItemQuantity;
                    OverworldScene.Player.Bag.AddItem(itemData?.Category ?? ItemCategory.Items, def.GiveItemId, qty);
                    // The flag is set right after the item is added, so a second interaction can
                    // never give the item again.
                    EventSystem.SetFlag(giftKey);
                    UIManager.Instance.PushScreen(new DialogBox(new[] { "Received " + itemName + "!" }));
                    if (!string.IsNullOrEmpty(def.StoryFlag))
                    {
                        EventSystem.SetFlag(def.StoryFlag);
                        _storyManager?.CheckObjectiveChanged();
                    }
                    NpcsRefreshRequested?.Invoke();
                }
            }
            else if (def.IsBoatNpc)
            {
                while (UIManager.Instance.IsAnyScreenOpen)
                    await ToSignal(GetTree(), SceneTree.SignalName.ProcessFrame);
                OpenBoatScreen();
            }

            // This final wait covers whatever screen the chosen branch left open, including the
            // shop, box and result dialogs, before the NPC's facing reset starts.
            while (UIManager.Instance.IsAnyScreenOpen)
                await ToSignal(GetTree(), SceneTree.SignalName.ProcessFrame);

            npc.StartFacingReset(2.0);
        }

        /// <summary>Heal all party Daldedor (HP, status, PP).</summary>
        static void HealParty()
        {
            // HappinessManager is told about the heal before any HP or PP is restored. An absent
            // player or party makes the call a no-op.
            if (OverworldScene.Player?.Party == null) return;
            HappinessManager.OnHealAtCenter(OverworldScene.Player.Party);
            foreach (var pkmn in OverworldScene.Player.Party)
            {
                pkmn.CurrentHp = pkmn.MaxHp;
                pkmn.Status = StatusCondition.None;
                foreach (var m in pkmn.Moves)
                {
                    // Empty move slots are skipped; every non-null slot gets its PP refilled to
                    // MaxPp.
                    if (m != null) m.CurrentPp = m.MaxPp;
                }
            }
            GD.Print("Party fully healed");
        }

        /// <summary>Open the ferry destination selection screen.</summary>
        void OpenBoatScreen()
        {
            // The available routes depend only on the player's current chunk; an empty or null
            // list shows a notice instead of the screen.
            var destinations = _boatManager.GetDestinations(_player.ChunkCoord);
            if (destinations == null || destinations.Count == 0)
            {
                UIManager.Instance.PushScreen(new DialogBox(new[] { "No ferry routes available here." }));
                return;
            }

            var boatScreen = new BoatScreen(destinations);
            // The handler is attached to each new BoatScreen, so a selection made on that screen
            // starts the sailing sequence.
            boatScreen.DestinationSelected += OnBoatDestinationSelected;
            UIManager.Instance.PushScreen(boatScreen);
        }

        /// <summary>Handle boat destination selection: fade, warp, fade back in.</summary>
        async void OnBoatDestinationSelected(BoatDestination dest)
        {
            // Input stays locked from the sailing message until the fade-in has finished, so the
            // player cannot move during the warp.
            _player.SetInputLocked(true);
            UIManager.Instance.PushScreen(new DialogBox(new[] { $"Sailing to {dest.Name}..." }));

            // Wait for dialog
            while (UIManager.Instance.IsAnyScreenOpen)
                await ToSignal(GetTree(), SceneTree.SignalName.ProcessFrame);

            // Fade to black
            var fadeTween = CreateTween();
            // The fade rect tweens to opaque black over 0.5 seconds, and the warp only begins
            // after the tween's Finished signal.
            fadeTween.TweenProperty(_fadeRect, "color", new Color(0, 0, 0, 1), 0.5f);
            await ToSignal(fadeTween, Tween.SignalName.Finished);

            // Teleport
            var chunkCoord = new Vector2I(dest.Map[0], dest.Map[1]);
            // Map and Tile must each hold at least two entries: the first two become the chunk and
            // the local tile.
            var localTile = new Vector2I(dest.Tile[0], dest.Tile[1]);

            // Restore normal state
            _player.SetSurfing(false);
            _player.SetBiking(false);
            // Surfing and biking are switched off and removed HM obstacles are reset before the
            // map changes.
            _hmObjectManager?.ResetRemovals();

            // Disable smoothing during warp to prevent lerp artifacts
            _camera.PositionSmoothingEnabled = false;

            // The destination chunk's X value decides whether WorldManager loads it through
            // WarpToInterior or ReturnToOverworld; the player is then placed on the destination
            // tile in either case.
            if (chunkCoord.X < -30)
            {
                _worldManager.WarpToInterior(chunkCoord);
            }
            else
            {
                _worldManager.ReturnToOverworld(chunkCoord);
            }
            _player.WarpTo(chunkCoord, localTile);
            // ForceUpdateScroll is called while smoothing is off, so the camera jumps straight to
            // the warped player instead of gliding across the map.
            _camera.ForceUpdateScroll();

            // Wait for map + camera to settle before re-enabling smoothing
            await ToSignal(GetTree().CreateTimer(0.2f), SceneTreeTimer.SignalName.Timeout);
            _camera.PositionSmoothingEnabled = true;

            // Fade back in
            var fadeInTween = CreateTween();
            // Only the alpha channel is tweened back to zero over 0.4 seconds, so the rect keeps
            // its black color while it becomes transparent.
            fadeInTween.TweenProperty(_fadeRect, "color:a", 0.0f, 0.4f);
            await ToSignal(fadeInTween, Tween.SignalName.Finished);

            _player.SetInputLocked(false);
        }

        /// <summary>Move Deleter: choose Daldedor, choose move, confirm, remove.</summary>
        async System.Threading.Tasks.Task HandleMoveDeleter()
        {
            var party = OverworldScene.Player.Party;
            // With no party, the deleter does nothing, not even a message.
            if (party == null || party.Count == 0) return;

            // Step 1: Choose Daldedor
            var pkmnNames = new string[party.Count + 1];
            for (int i = 0; i < party.Count; i++)
                pkmnNames[i] = $"{party[i].DisplayName} Lv.{party[i].Level}";
            pkmnNames[party.Count] = "Cancel";

            var selectDlg = new DialogBox(new[] { "Which Daldedor's move should I make it forget?" }, pkmnNames);
            UIManager.Instance.PushScreen(selectDlg);
            while (UIManager.Instance.IsAnyScreenOpen)
                await ToSignal(GetTree(), SceneTree.SignalName.ProcessFrame);

            int choice = selectDlg.ChoiceResult;
            // Any negative or out-of-range choice also cancels.
            if (choice < 0 || choice >= party.Count) return;

            var pkmn = party[choice];

            // Build list of current moves
            var currentMoveList = new List<MoveData>();
            foreach (var m in pkmn.Moves)
            {
                if (m != null)
                {
                    // Each known move is looked up by its slot's MoveName; the resulting MoveData
                    // list drives both the one-move check and the selection screen.
                    var moveData = DataManager.Instance.GetMove(m.MoveName);
                    if (moveData != null) currentMoveList.Add(moveData);
                }
            }

            // A Daldedor must keep at least one move, so deletion is refused at one known move.
            // Slots whose move data can't be found are not counted.
            if (currentMoveList.Count <= 1)
            {
                UIManager.Instance.PushScreen(new DialogBox(new[] { "That Daldedor only knows one move. I can't delete it!" }));
                return;
            }

            // Step 2: Choose move to remove
            var moveScreen = new MoveSelectScreen($"Forget which move? ({pkmn.DisplayName})", currentMoveList);
            UIManager.Instance.PushScreen(moveScreen);
            while (UIManager.Instance.IsAnyScreenOpen)
                await ToSignal(GetTree(), SceneTree.SignalName.ProcessFrame);

            // A null selection means the player backed out of the move screen.
            if (moveScreen.SelectedMove == null) return;
            var selectedMove = moveScreen.SelectedMove;

            // Step 3: Confirm
            var confirmDlg = new DialogBox(
                new[] { $"Forget {selectedMove.Name}?" },
                new[] { "Yes", "No" }
            );
            UIManager.Instance.PushScreen(confirmDlg);
            while (UIManager.Instance.IsAnyScreenOpen)
                await ToSignal(GetTree(), SceneTree.SignalName.ProcessFrame);

            // Only the first option, "Yes" at index 0, goes ahead; "No" or any other result leaves
            // the moves unchanged.
            if (confirmDlg.ChoiceResult != 0) return;

            // Remove the move
            for (int i = 0; i < 4; i++)
            {
                if (pkmn.Moves[i]?.MoveName == selectedMove.Name)
                {
                    pkmn.Moves[i] = null;
                    break;
                }
            }
            // Compacting closes the gap left by the deletion, so the remaining moves stay in order
            // from slot 0.
            CompactMoves(pkmn);

            // Show result
            UIManager.Instance.PushScreen(new DialogBox(new[]
            {
                "1, 2, and... Poof!",
                $"{pkmn.DisplayName} forgot {selectedMove.Name}!"
            }));
        }

        /// <summary>Move Relearner: requires Heart Scale, lets player relearn forgotten moves.</summary>
        async System.Threading.Tasks.Task HandleMoveRelearner()
        {
            var party = OverworldScene.Player.Party;
            // As with the deleter, an empty party ends the flow with no message.
            if (party == null || party.Count == 0) return;

            // Check if player has a Heart Scale
            if (OverworldScene.Player.Bag.GetItemCount(ItemCategory.Items, "heart_scale") <= 0)
            {
                UIManager.Instance.PushScreen(new DialogBox(new[]
                {
                    "I can teach your Daldedor a forgotten move...",
                    "But I'll need a Heart Scale in return.",
                    "Come back when you have one!"
                }));
                return;
            }

            // Step 1: Choose Daldedor
            var pkmnNames = new string[party.Count + 1];
            for (int i = 0; i < party.Count; i++)
                pkmnNames[i] = $"{party[i].DisplayName} Lv.{party[i].Level}";
            pkmnNames[party.Count] = "Cancel";

            var selectDlg = new DialogBox(new[] { "Which Daldedor should remember a move?" }, pkmnNames);
            UIManager.Instance.PushScreen(selectDlg);
            while (UIManager.Instance.IsAnyScreenOpen)
                await ToSignal(GetTree(), SceneTree.SignalName.ProcessFrame);

            int choice = selectDlg.ChoiceResult;
            if (choice < 0 || choice >= party.Count) return;

            var pkmn = party[choice];

            // Get all moves this Daldedor could have learned
            var allLearnable = DataManager.Instance.GetAllLearnableMoves(pkmn.SpeciesName, pkmn.Level);
            var currentMoveNames = new HashSet<string>();
            foreach (var m in pkmn.Moves)
            {
                if (m != null) currentMoveNames.Add(m.MoveName);
            }

            // Filter to moves NOT currently known
            var relearnable = new List<MoveData>();
            foreach (string moveName in allLearnable)
            {
                if (!currentMoveNames.Contains(moveName))
                {
                    var moveData = DataManager.Instance.GetMove(moveName);
                    // Names with no move data are dropped, so they never appear on the selection
                    // screen.
                    if (moveData != null) relearnable.Add(moveData);
                }
            }

            if (relearnable.Count == 0)
            {
                UIManager.Instance.PushScreen(new DialogBox(new[]
                {
                    $"Hmm... {pkmn.DisplayName} doesn't have any forgotten moves to relearn."
                }));
                return;
            }

            // Step 2: Choose move to relearn
            var moveScreen = new MoveSelectScreen($"Teach which move? ({pkmn.DisplayName})", relearnable);
            UIManager.Instance.PushScreen(moveScreen);
            while (UIManager.Instance.IsAnyScreenOpen)
                await ToSignal(GetTree(), SceneTree.SignalName.ProcessFrame);

            if (moveScreen.SelectedMove == null) return;
            var selectedMove = moveScreen.SelectedMove;

            // Step 3: Find an empty move slot or show MoveLearnScreen
            int emptySlot = -1;
            // The first null slot among the four is used; if none is null, the player must choose
            // a move to replace.
            for (int i = 0; i < 4; i++)
            {
                if (pkmn.Moves[i] == null) { emptySlot = i; break; }
            }

            if (emptySlot >= 0)
            {
                // Open slot: teach directly, consume Heart Scale
                pkmn.Moves[emptySlot] = DaldedorFactory.CreateMoveSlot(selectedMove);
                OverworldScene.Player.Bag.RemoveItem(ItemCategory.Items, "heart_scale", 1);
                UIManager.Instance.PushScreen(new DialogBox(new[]
                {
                    $"{pkmn.DisplayName} remembered {selectedMove.Name}!"
                }));
            }
            else
            {
                // All slots full: show MoveLearnScreen to pick which to replace
                var learnScreen = new MoveLearnScreen(pkmn, selectedMove);
                UIManager.Instance.PushScreen(learnScreen);
                while (UIManager.Instance.IsAnyScreenOpen)
                    await ToSignal(GetTree(), SceneTree.SignalName.ProcessFrame);

                // MoveLearnScreen performs any replacement itself; this code only reads Learned to
                // decide whether the Heart Scale is paid.
                if (learnScreen.Learned)
                {
                    OverworldScene.Player.Bag.RemoveItem(ItemCategory.Items, "heart_scale", 1);
                }
                else
                {
                    // Player declined: no Heart Scale consumed
                    UIManager.Instance.PushScreen(new DialogBox(new[]
                    {
                        "Come back if you change your mind!"
                    }));
                }
            }
        }

        /// <summary>Resolve which script ID to use, evaluating ScriptConditions if present.</summary>
        static string ResolveScriptId(NpcDefinition def)
        {
            // The first entry whose condition is non-empty and evaluates true wins, and entries
            // with empty conditions are skipped. If none match, the plain ScriptId is returned,
            // which may be null.
            if (def.ScriptConditions != null)
            {
                foreach (var cond in def.ScriptConditions)
                {
                    if (!string.IsNullOrEmpty(cond.Condition) && DialogConditionEvaluator.EvaluateCondition(cond.Condition))
                        return cond.ScriptId;
                }
            }
            return def.ScriptId;
        }

        // === Move management helpers ===

        /// <summary>Compact moves array: remove nulls, shift left.</summary>
        public static void CompactMoves(DaldedorInstance pkmn)
        {
            // A new four-slot array receives the non-null moves in their original order. For
            // example, [A, null, C, D] becomes [A, C, D, null].
            var newMoves = new MoveSlot[4];
            int count = 0;
            for (int i = 0; i < 4; i++)
            {
                if (pkmn.Moves[i] != null)
                    newMoves[count++] = pkmn.Moves[i];
            }
            // The Daldedor's move array is replaced with the new one rather than edited in place,
            // so the result always holds exactly four slots.
            pkmn.Moves = newMoves;
        }
    }
}
