/*
 * Carries out script commands for the overworld scene: setting and clearing event flags, changing
 * the bag and party, opening shop, trade and evolution screens, warping with a screen fade,
 * looking up NPCs and filling in text variables. Flag changes go through EventSystem and then ask
 * the story manager to re-check the objective. Item, party and variable commands read the player
 * from OverworldScene.Player. NPC refresh, warps and NPC lookups use the managers, camera and fade
 * rectangle passed to the constructor.
 */
using System.Threading.Tasks;
using TorvaNo.Data;
using TorvaNo.Systems;
using TorvaNo.UI;
using Godot;

namespace TorvaNo.Overworld;

/// <summary>
/// Implements IScriptActionHandler for the overworld scene.
/// Handles flag manipulation, item/Daldedor give, shop/trade opening,
/// party healing, and NPC refresh.
/// </summary>
public class OverworldScriptActionHandler : IScriptActionHandler
{
    /// <summary>
    /// Used by ScriptWarp for the scene tree, the warp itself and frame waits, and handed out by
    /// GetPlayer.
    /// </summary>
    private readonly PlayerController _player;
    private readonly NpcManager _npcManager;
    private readonly StoryManager _storyManager;
    private readonly WorldManager _worldManager;
    private readonly Camera2D _camera;
    /// <summary>
    /// Its alpha is tweened to 1 to black out the screen during a warp and back to 0 to show it
    /// again.
    /// </summary>
    private readonly ColorRect _fadeRect;

    public OverworldScriptActionHandler(
        PlayerController player, NpcManager npcManager, StoryManager storyManager,
        WorldManager worldManager, Camera2D camera, ColorRect fadeRect)
    {
        _player = player;
        _npcManager = npcManager;
        _storyManager = storyManager;
        _worldManager = worldManager;
        _camera = camera;
        _fadeRect = fadeRect;
    }

    public void SetFlag(string flag)
    {
        // Null or empty flags are ignored, and the objective is then not re-checked.
        if (string.IsNullOrEmpty(flag)) return;
        EventSystem.SetFlag(flag);

        // Re-check objective after setting flag
        _storyManager?.CheckObjectiveChanged();
    }

    public void ClearFlag(string flag)
    {
        if (string.IsNullOrEmpty(flag)) return;
        EventSystem.ClearFlag(flag);
    }

    public void GiveItem(string itemId, int quantity)
    {
        if (string.IsNullOrEmpty(itemId) || quantity <= 0) return;

        var itemData = DataManager.Instance.GetItem(itemId);
        // An id with no item data is still added, under ItemCategory.Items.
        var category = itemData?.Category ?? ItemCategory.Items;

        var player = OverworldScene.Player;
        player?.Bag?.AddItem(category, itemId, quantity);
    }

    public void RemoveItem(string itemId, int quantity)
    {
        if (string.IsNullOrEmpty(itemId) || quantity <= 0) return;

        var itemData = DataManager.Instance.GetItem(itemId);
        var category = itemData?.Category ?? ItemCategory.Items;

        var player = OverworldScene.Player;
        player?.Bag?.RemoveItem(category, itemId, quantity);
    }

    public void GiveDaldedor(string species, int level)
    {
        if (string.IsNullOrEmpty(species)) return;

        var speciesData = DataManager.Instance.GetSpecies(species);
        if (speciesData == null) return;

        // Returns without a message if the species is unknown or the factory gives no Daldedor.
        var daldedor = DaldedorFactory.CreateWild(speciesData.Id, level);
        if (daldedor == null) return;

        var player = OverworldScene.Player;
        player?.Party?.Add(daldedor);
    }

    public void OpenShop(int shopId)
    {
        string[] items = DataManager.Instance.GetShopItems(shopId);
        // A shop with a null or empty item list opens no screen.
        if (items == null || items.Length == 0) return;

        UIManager.Instance.PushScreen(new ShopScreen(items));
    }

    public async Task OpenTrade(string offeredSpecies, int offeredLevel, string wantedSpecies)
    {
        var party = OverworldScene.Player?.Party;
        // An empty or missing party can't hold the wanted species, so the player only gets the
        // refusal dialog.
        if (party == null || party.Count == 0)
        {
            await ShowDialog($"You don't have a {wantedSpecies}!");
            return;
        }

        var selectScreen = new TradeSelectScreen(party, wantedSpecies);
        UIManager.Instance.PushScreen(selectScreen);
        await selectScreen.WaitForCloseAsync();

        // A negative SelectedIndex means the selection screen closed without a choice.
        if (selectScreen.SelectedIndex < 0) return; // cancelled

        int selectedPartyIndex = selectScreen.SelectedIndex;
        var tradedAway = party[selectedPartyIndex];

        // Verify the selected Daldedor matches the wanted species
        if (!string.Equals(tradedAway.SpeciesName, wantedSpecies, System.StringComparison.OrdinalIgnoreCase))
        {
            await ShowDialog($"That's not a {wantedSpecies}!");
            return;
        }

        // Confirm trade
        var confirmDialog = new DialogBox(
            new[] { $"Trade {tradedAway.DisplayName} for {offeredSpecies}?" },
            new[] { "Yes", "No" });
        UIManager.Instance.PushScreen(confirmDialog);
        int confirm = await confirmDialog.WaitForCloseAsync();
        // Only the first choice, index 0 ("Yes"), goes on with the trade.
        if (confirm != 0) return; // said no

        // Perform the trade
        var speciesData = DataManager.Instance.GetSpecies(offeredSpecies);
        if (speciesData == null)
        {
            GD.PrintErr($"[Trade] Unknown species: {offeredSpecies}");
            return;
        }

        var newPkmn = DaldedorFactory.CreateWild(speciesData.Id, offeredLevel);
        if (newPkmn == null) return;

        // Mark it as an NPC trade
        newPkmn.OriginalTrainerName = "NPC";
        // Each traded species gets its own trainer id; species Id 25 gives 10000 + 25 = 10025.
        newPkmn.OriginalTrainerId = 10000 + speciesData.Id;

        // Replace in party
        party[selectedPartyIndex] = newPkmn;

        await ShowDialog($"{tradedAway.DisplayName} was traded for {newPkmn.DisplayName}!");

        // Check for trade evolution
        int evoSpecies = EvolutionChecker.CheckTrade(newPkmn);
        // A result of 0 or less means the new Daldedor has no trade evolution.
        if (evoSpecies > 0)
        {
            var evoScreen = new EvolutionScreen(newPkmn, evoSpecies);
            UIManager.Instance.PushScreen(evoScreen);
            while (UIManager.Instance.IsAnyScreenOpen) await WaitFrame();
        }
    }

    private async Task ShowDialog(string text)
    {
        var dialog = new DialogBox(text);
        UIManager.Instance.PushScreen(dialog);
        // Waits only if the dialog made it into the scene tree, so a dialog that was not added
        // can't leave the script waiting forever.
        if (dialog.IsInsideTree()) await dialog.WaitForCloseAsync();
    }

    private async Task WaitFrame()
    {
        // Resumes on the next ProcessFrame signal of the player's scene tree.
        await _player.GetTree().ToSignal(_player.GetTree(), SceneTree.SignalName.ProcessFrame);
    }

    public void StartQuest(string questId)
    {
        GD.Print($"[ScriptAction] Quest started: {questId}");
    }

    public void AdvanceQuest(string questId, string flag)
    {
        // The quest id is not used; advancing a quest only sets the given flag and re-checks the
        // objective.
        if (string.IsNullOrEmpty(flag)) return;
        EventSystem.SetFlag(flag);

        // Re-check objective after advancing quest
        _storyManager?.CheckObjectiveChanged();
    }

    public void RefreshNpcs()
    {
        GD.Print("[ScriptAction] NPC refresh requested");
        // Respawns NPCs for every loaded chunk, so NPCs whose flag conditions changed show up or
        // disappear.
        _npcManager.SpawnNpcsForAllChunks(_worldManager.GetLoadedChunks());
    }

    public void HealParty()
    {
        var player = OverworldScene.Player;
        if (player?.Party == null) return;

        foreach (var mon in player.Party)
        {
            mon.CurrentHp = mon.MaxHp;
            mon.Status = StatusCondition.None;
            // Empty move slots are null and are skipped.
            foreach (var slot in mon.Moves)
            {
                if (slot != null) slot.CurrentPp = slot.MaxPp;
            }
        }

        GD.Print("[ScriptAction] Party healed");
    }

    public async Task ScriptWarp(int mapX, int mapY, int tileX, int tileY,
                                  int npcTileX, int npcTileY, NpcEntity selfNpc)
    {
        // Without a world manager or fade rectangle the warp is skipped entirely, with no fade.
        if (_worldManager == null || _fadeRect == null) return;

        var tree = _player.GetTree();
        var destMap = new Vector2I(mapX, mapY);
        var destTile = new Vector2I(tileX, tileY);

        // === Fade out ===
        var fadeOut = _fadeRect.CreateTween();
        fadeOut.TweenProperty(_fadeRect, "color:a", 1.0, 0.25);
        await tree.ToSignal(fadeOut, Tween.SignalName.Finished);

        // Smoothing is turned off so the camera jumps to the new spot while the screen is black
        // instead of panning across the map.
        _camera.PositionSmoothingEnabled = false;

        // === Perform the warp ===
        if (destMap.X < -30)
        {
            _worldManager.WarpToInterior(destMap);
        }
        else
        {
            _worldManager.ReturnToOverworld(destMap);
        }

        _player.WarpTo(destMap, destTile);
        // Forces the camera to move to the player's new position right away, before the fade-in.
        _camera.ForceUpdateScroll();

        // Reposition self-NPC if coords provided
        if (selfNpc != null && npcTileX >= 0 && npcTileY >= 0)
        {
            var destChunk = _worldManager.GetChunk(destMap);
            var entry = destChunk?.Entry;
            if (entry != null)
            {
                // The tile is converted to pixels relative to the chunk's entry point; with
                // entry.Px 320 and a TileSize of 16, tile X 5 gives 320 + 80 = 400.
                float npcX = entry.Px + npcTileX * GameConstants.TileSize;
                float npcY = entry.Py + npcTileY * GameConstants.TileSize;
                selfNpc.Position = new Vector2(npcX, npcY);
                selfNpc.TilePos = new Vector2I(npcTileX, npcTileY);
            }
        }

        // Wait briefly for scroll + NPC sync
        await tree.ToSignal(tree.CreateTimer(0.15), SceneTreeTimer.SignalName.Timeout);

        _camera.PositionSmoothingEnabled = true;

        // === Fade in ===
        var fadeIn = _fadeRect.CreateTween();
        fadeIn.TweenProperty(_fadeRect, "color:a", 0.0, 0.35);
        await tree.ToSignal(fadeIn, Tween.SignalName.Finished);
    }

    public NpcEntity ResolveNpcRef(string npcRef, NpcEntity selfNpc)
    {
        // A null, empty or "self" reference means the NPC running the script.
        if (string.IsNullOrEmpty(npcRef) || npcRef == "self")
            return selfNpc;

        if (npcRef == "player")
            return null; // Player is not an NpcEntity

        // The "npc:tile:" prefix must be tested before "npc:", which it would also match.
        if (npcRef.StartsWith("npc:tile:"))
        {
            // Format: npc:tile:5,3 — match by TileX,TileY
            var parts = npcRef.Substring("npc:tile:".Length).Split(',');
            // A tile reference without exactly two integers, such as "npc:tile:5", matches nothing
            // and returns null instead of being tried as a name.
            if (parts.Length == 2 &&
                int.TryParse(parts[0], out int tx) &&
                int.TryParse(parts[1], out int ty))
            {
                foreach (var npc in _npcManager.ActiveNpcs)
                {
                    // The first active NPC whose definition sits on that tile is returned.
                    if (npc.Definition?.TileX == tx && npc.Definition?.TileY == ty)
                        return npc;
                }
            }
        }
        else if (npcRef.StartsWith("npc:"))
        {
            // Format: npc:Professor Oak — match by Definition.Name
            string npcName = npcRef.Substring("npc:".Length);
            foreach (var npc in _npcManager.ActiveNpcs)
            {
                if (npc.Definition?.Name == npcName)
                    return npc;
            }
        }

        return null; // No match
    }

    public PlayerController GetPlayer() => _player;

    public Camera2D GetCamera() => _camera;

    /// <summary>
    /// Returns null when there is no player, the variable is unknown, or a party slot is out of
    /// range.
    /// </summary>
    public string ResolveVariable(string variable)
    {
        var player = OverworldScene.Player;
        if (player == null) return null;

        if (variable.Contains(':'))
        {
            // Splitting into at most two parts keeps any later colons in the argument, so "a:b:c"
            // gives category "a" and argument "b:c".
            var parts = variable.Split(':', 2);
            var category = parts[0];
            var arg = parts[1];

            switch (category)
            {
                // Slots are 1-based, e.g. "daldedor:1" reads Party[0], and a slot above the party
                // size gives null.
                case "daldedor" when int.TryParse(arg, out int partySlot) && partySlot >= 1:
                    if (player.Party != null && partySlot <= player.Party.Count)
                        return player.Party[partySlot - 1].DisplayName;
                    break;

                case "daldedor_species" when int.TryParse(arg, out int partySlot) && partySlot >= 1:
                    if (player.Party != null && partySlot <= player.Party.Count)
                        return player.Party[partySlot - 1].SpeciesName;
                    break;
            }

            return null;
        }

        switch (variable)
        {
            case "player_name":
                return player.PlayerName ?? "Player";

            case "rival_name":
                return "Silver";

            case "money":
                // "N0" uses group separators and no decimals, so 12345 gives "12,345" under an
                // English culture.
                return player.Money.ToString("N0");

            case "badge_count":
                return EventSystem.TotalBadges.ToString();

            default:
                return null;
        }
    }
}
