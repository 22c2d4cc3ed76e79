/*
 * Resolves what happens when the player interacts with the tile in front of them: it collects item
 * balls, flips gym puzzle switches, and handles field moves on water, waterfalls, cut trees,
 * cracked rocks, boulders and whirlpools. Initialize stores the collaborators and must run first,
 * because most paths use _player and _worldManager without null checks. Each field-move handler
 * runs as async void. It locks input, pushes dialog boxes, polls every frame until no screen is
 * open, then updates the chunk and the HMObjectManager tracking before unlocking. Strength works
 * in two steps: TryUseStrength sets a flag, and TryPushBoulder only moves boulders after that flag
 * is set.
 */
using Godot;
using System.Collections.Generic;
using System.Threading.Tasks;
using TorvaNo.Systems;
using TorvaNo.Data;
using TorvaNo.UI;

namespace TorvaNo.Overworld;

/// <summary>
/// Handles field move usage (Surf, Cut, Rock Smash, etc.), item ball collection, and puzzle switches.
/// </summary>
public partial class FieldMoveSystem : Node
{
    private WorldManager _worldManager;
    private PlayerController _player;
    private Node2D _entityLayer;
    private HMObjectManager _hmObjectManager;
    private ItemBallManager _itemBallManager;
    private GymPuzzleManager _puzzleManager;

    /// <summary>
    /// The flag is stored in HMObjectManager, not here, so any other holder of that manager sees
    /// the same value. With no manager, reads return false and writes are dropped, so boulders can
    /// never be pushed.
    /// </summary>
    private bool StrengthActivated
    {
        // Delegates to HMObjectManager.
        get => _hmObjectManager?.StrengthActivated ?? false;
        set { if (_hmObjectManager != null) _hmObjectManager.StrengthActivated = value; }
    }

    /// <summary>
    /// Only puzzles and hmObjects are treated as optional later. The other references are used
    /// without null checks by the Try methods.
    /// </summary>
    public void Initialize(
        WorldManager world, PlayerController player, Node2D entityLayer,
        HMObjectManager hmObjects, ItemBallManager itemBalls, GymPuzzleManager puzzles)
    {
        _worldManager = world;
        _player = player;
        _entityLayer = entityLayer;
        _hmObjectManager = hmObjects;
        _itemBallManager = itemBalls;
        _puzzleManager = puzzles;
    }

    // ==================== Item Balls ====================

    public bool TryCollectItemBall()
    {
        // The tile in front of the player, in chunk-local coordinates. For example, LocalTile
        // (4,7) with Facing (0,-1) checks (4,6).
        Vector2I checkTile = _player.LocalTile + _player.Facing;
        var collected = OverworldScene.Player.CollectedItemBalls;

        // Visible balls are looked up before hidden ones, and both lookups receive the player's
        // collected set.
        var ball = _itemBallManager.TryCollect(checkTile, collected);
        if (ball == null)
            ball = _itemBallManager.TryCollectHidden(checkTile, collected);

        if (ball == null) return false;

        CollectItemBall(ball);
        return true;
    }

    /// <summary>
    /// Each item entry is added to the bag and gets its own dialog, pushed without waiting, so a
    /// multi-item ball stacks several dialogs. An id unknown to DataManager is stored under its raw
    /// id, shown by that id, and filed under ItemCategory.Items.
    /// </summary>
    public void CollectItemBall(ItemBallDef ball)
    {
        foreach (var entry in ball.Items)
        {
            var itemData = DataManager.Instance.GetItem(entry.ItemId);
            string realId = itemData?.Id ?? entry.ItemId;
            string name = itemData?.Name ?? entry.ItemId;
            var category = itemData?.Category ?? ItemCategory.Items;

            OverworldScene.Player.Bag.AddItem(category, realId, entry.Quantity);

            // The count appears only above one. Quantity 3 gives "Found 3 Potion!" and quantity 1
            // gives "Found Potion!".
            string qtyStr = entry.Quantity > 1 ? $"{entry.Quantity} " : "";
            UIManager.Instance.PushScreen(new DialogBox(new[] { $"Found {qtyStr}{name}!" }));
        }
    }

    // ==================== Puzzle Switches ====================

    public bool TryActivatePuzzleSwitch()
    {
        if (_puzzleManager == null) return false;

        var facing = _player.Facing;
        var tile = _player.LocalTile + facing;

        // Switches are keyed by the player's chunk coordinate plus the local tile. The loaded
        // chunk is passed to ActivateSwitch along with the switch.
        var sw = _puzzleManager.GetSwitch(_player.ChunkCoord, tile.X, tile.Y);
        if (sw == null) return false;

        var chunk = _worldManager.GetChunk(_player.ChunkCoord);
        _puzzleManager.ActivateSwitch(sw, chunk);

        AudioManager.Instance?.PlaySfx("switch");

        return true;
    }

    // ==================== Field Move Interactions ====================

    public bool TryHMInteract()
    {
        // Works from the pixel position instead of LocalTile. It steps one tile along Facing and
        // adds (8,8) so the sample point lies inside the tile rather than on its corner.
        // TryGetTileInfo then returns whichever chunk holds that point, which may differ from the
        // player's own chunk.
        var facingWorldPos = _player.Position + new Vector2(_player.Facing.X * GameConstants.TileSize, _player.Facing.Y * GameConstants.TileSize) + new Vector2(8, 8);

        if (!_worldManager.TryGetTileInfo(facingWorldPos, out var chunkCoord, out var tile, out var chunk))
            return false;

        // Surf water at level 0
        if (_player.Level == 0 && chunk.IsWater(tile.X, tile.Y) && !_player.IsSurfing)
        {
            // Returns true even when no party member can use Surf, because TryUseSurf runs
            // fire-and-forget. The interaction is consumed either way.
            TryUseSurf();
            return true;
        }

        // Waterfall while surfing
        if (_player.IsSurfing && chunk.IsWaterfall(tile.X, tile.Y))
        {
            TryUseWaterfall();
            return true;
        }

        // Explicit HM objects (level 0 only)
        if (_player.Level > 0) return false;
        // If a tile matches more than one obstacle type, the order of these checks decides which
        // one applies: cut tree, then rock, then boulder, then whirlpool.
        if (chunk.IsCutTree(tile.X, tile.Y)) { TryUseCut(chunk, tile); return true; }
        if (chunk.IsSmashRock(tile.X, tile.Y)) { TryUseRockSmash(chunk, tile); return true; }
        if (chunk.IsBoulder(tile.X, tile.Y)) { TryUseStrength(chunk, tile); return true; }
        if (chunk.IsWhirlpool(tile.X, tile.Y)) { TryUseWhirlpool(chunk, tile); return true; }

        return false;
    }

    /// <summary>
    /// Unlike the obstacle moves, this one has no Yes/No prompt. Once every screen closes, the
    /// player starts surfing and biking is turned off.
    /// </summary>
    private async void TryUseSurf()
    {
        var check = HMSystem.CheckAvailable("surf", OverworldScene.Player);
        if (check == null) return;

        _player.SetInputLocked(true);
        UIManager.Instance.PushScreen(new DialogBox(new[] { $"{check.Value.daldedor.DisplayName} used {check.Value.move}!" }));

        // Waits until no screen of any kind is open, not only this dialog.
        while (UIManager.Instance.IsAnyScreenOpen)
            await ToSignal(GetTree(), SceneTree.SignalName.ProcessFrame);

        _player.SetSurfing(true);
        _player.SetBiking(false);
        _player.SetInputLocked(false);
    }

    /// <summary>
    /// Shows the usage message and unlocks input. This method does not move the player or change
    /// any tile.
    /// </summary>
    private async void TryUseWaterfall()
    {
        var check = HMSystem.CheckAvailable("waterfall", OverworldScene.Player);
        if (check == null) return;

        _player.SetInputLocked(true);
        UIManager.Instance.PushScreen(new DialogBox(new[] { $"{check.Value.daldedor.DisplayName} used {check.Value.move}!" }));
        while (UIManager.Instance.IsAnyScreenOpen)
            await ToSignal(GetTree(), SceneTree.SignalName.ProcessFrame);

        _player.SetInputLocked(false);
    }

    private async void TryUseCut(MapChunk chunk, Vector2I tile)
    {
        GD.Print($"Attempting to use Cut on tree at {tile} in chunk {chunk.Entry}");
        var result = HMSystem.CheckAvailable("cut", OverworldScene.Player);
        GD.Print($"Cut availability result: {(result != null ? $"{result.Value.daldedor.DisplayName} can cut with {result.Value.move}" : "Cannot use Cut")}");
        if (result == null) return;

        _player.SetInputLocked(true);

        var dlg = new DialogBox(new[] { "This tree can be cut down.", $"Use {result.Value.move}?" }, new[] { "Yes", "No" });
        UIManager.Instance.PushScreen(dlg);
        while (UIManager.Instance.IsAnyScreenOpen)
            await ToSignal(GetTree(), SceneTree.SignalName.ProcessFrame);

        // A ChoiceResult of 0 is the first option, "Yes". Any other value skips straight to
        // unlocking input.
        if (dlg.ChoiceResult == 0)
        {
            UIManager.Instance.PushScreen(new DialogBox(new[] { $"{result.Value.daldedor.DisplayName} used {result.Value.move}!" }));
            while (UIManager.Instance.IsAnyScreenOpen)
                await ToSignal(GetTree(), SceneTree.SignalName.ProcessFrame);

            // The obstacle must be removed from both the chunk tiles and the HMObjectManager
            // records so the two stay in agreement.
            SpawnHMEffect(chunk, tile, HMObstacleEffect.EffectType.CutTree);
            chunk.RemoveHMObstacle(tile.X, tile.Y);

            // Remove HM object definition and check for hidden item drops
            var chunkCoord = new Vector2I(chunk.Entry.X, chunk.Entry.Y);
            // The result is null when there is no HMObjectManager, and HandleHMDrops returns early
            // on null.
            var removeDrops = _hmObjectManager?.RemoveObject(chunkCoord, tile.X, tile.Y);
            await HandleHMDrops(removeDrops);
        }

        _player.SetInputLocked(false);
    }

    private async void TryUseRockSmash(MapChunk chunk, Vector2I tile)
    {
        var result = HMSystem.CheckAvailable("rock smash", OverworldScene.Player);
        if (result == null) return;

        _player.SetInputLocked(true);

        var dlg = new DialogBox(new[] { "A cracked rock!", $"Use {result.Value.move}?" }, new[] { "Yes", "No" });
        UIManager.Instance.PushScreen(dlg);
        while (UIManager.Instance.IsAnyScreenOpen)
            await ToSignal(GetTree(), SceneTree.SignalName.ProcessFrame);

        if (dlg.ChoiceResult == 0)
        {
            UIManager.Instance.PushScreen(new DialogBox(new[] { $"{result.Value.daldedor.DisplayName} used {result.Value.move}!" }));
            while (UIManager.Instance.IsAnyScreenOpen)
                await ToSignal(GetTree(), SceneTree.SignalName.ProcessFrame);

            SpawnHMEffect(chunk, tile, HMObstacleEffect.EffectType.SmashRock);
            chunk.RemoveHMObstacle(tile.X, tile.Y);

            // Remove HM object definition and check for hidden item drops
            var chunkCoord = new Vector2I(chunk.Entry.X, chunk.Entry.Y);
            var removeDrops = _hmObjectManager?.RemoveObject(chunkCoord, tile.X, tile.Y);
            await HandleHMDrops(removeDrops);
        }

        _player.SetInputLocked(false);
    }

    private async void TryUseStrength(MapChunk chunk, Vector2I tile)
    {
        // If Strength is already active, returns without a prompt and without locking input.
        if (StrengthActivated) return;

        var result = HMSystem.CheckAvailable("strength", OverworldScene.Player);
        if (result == null) return;

        _player.SetInputLocked(true);

        var dlg = new DialogBox(new[] { "A large boulder.", $"Use {result.Value.move}?" }, new[] { "Yes", "No" });
        UIManager.Instance.PushScreen(dlg);
        while (UIManager.Instance.IsAnyScreenOpen)
            await ToSignal(GetTree(), SceneTree.SignalName.ProcessFrame);

        if (dlg.ChoiceResult != 0)
        {
            _player.SetInputLocked(false);
            return;
        }

        UIManager.Instance.PushScreen(new DialogBox(new[] { $"{result.Value.daldedor.DisplayName} used {result.Value.move}!" }));
        while (UIManager.Instance.IsAnyScreenOpen)
            await ToSignal(GetTree(), SceneTree.SignalName.ProcessFrame);

        // No boulder moves here. The flag only makes later TryPushBoulder calls succeed.
        StrengthActivated = true;
        _player.SetInputLocked(false);
    }

    /// <summary>
    /// The caller supplies the world position of the faced tile. The boulder moves exactly one tile
    /// along Facing, so a boulder at (5,5) pushed with Facing (1,0) lands on (6,5).
    /// </summary>
    public bool TryPushBoulder(Vector2 facingWorldPos)
    {
        if (!StrengthActivated) return false;

        if (!_worldManager.TryGetTileInfo(facingWorldPos, out var chunkCoord, out var tile, out var chunk))
            return false;

        if (!chunk.IsBoulder(tile.X, tile.Y)) return false;

        // The destination uses the same chunk's local coordinates, so a push past the chunk edge
        // is judged by this chunk's own tile checks.
        var destTile = tile + _player.Facing;

        if (!CanPushTo(chunk, destTile)) return false;

        PushBoulder(chunk, tile);
        return true;
    }

    private static bool CanPushTo(MapChunk chunk, Vector2I destTile)
    {
        // A valid destination must be walkable and must not hold another boulder, a ledge or
        // water.
        if (!chunk.IsTileWalkable(destTile.X, destTile.Y, false, 0, 0)) return false;
        if (chunk.IsBoulder(destTile.X, destTile.Y)) return false;
        if (chunk.IsAnyLedge(destTile.X, destTile.Y)) return false;
        if (chunk.IsWater(destTile.X, destTile.Y)) return false;
        return true;
    }

    private void PushBoulder(MapChunk chunk, Vector2I tile)
    {
        var destTile = tile + _player.Facing;
        // Repeats the destination check, so this method refuses invalid moves even when called
        // without TryPushBoulder.
        if (!CanPushTo(chunk, destTile)) return;

        chunk.MoveBoulder(tile.X, tile.Y, destTile.X, destTile.Y);

        // Update HM object tracking
        var chunkCoord = new Vector2I(chunk.Entry.X, chunk.Entry.Y);
        // Keeps HM object tracking in step with the tile move, passing the chunk and its position
        // along with the old and new tiles.
        _hmObjectManager?.MoveObject(chunkCoord, tile.X, tile.Y, destTile.X, destTile.Y, chunk.Position, chunk);
    }
    private async void TryUseWhirlpool(MapChunk chunk, Vector2I tile)
    {
        var result = HMSystem.CheckAvailable("whirlpool", OverworldScene.Player);
        if (result == null) return;

        _player.SetInputLocked(true);

        var dlg = new DialogBox(new[] { "A raging whirlpool!", $"Use {result.Value.move}?" }, new[] { "Yes", "No" });
        UIManager.Instance.PushScreen(dlg);
        while (UIManager.Instance.IsAnyScreenOpen)
            await ToSignal(GetTree(), SceneTree.SignalName.ProcessFrame);

        if (dlg.ChoiceResult == 0)
        {
            UIManager.Instance.PushScreen(new DialogBox(new[] { $"{result.Value.daldedor.DisplayName} used {result.Value.move}!" }));
            while (UIManager.Instance.IsAnyScreenOpen)
                await ToSignal(GetTree(), SceneTree.SignalName.ProcessFrame);

            SpawnHMEffect(chunk, tile, HMObstacleEffect.EffectType.Whirlpool);
            chunk.RemoveHMObstacle(tile.X, tile.Y);

            var chunkCoord = new Vector2I(chunk.Entry.X, chunk.Entry.Y);
            // The drop list from RemoveObject is discarded here, so whirlpools never award items.
            _hmObjectManager?.RemoveObject(chunkCoord, tile.X, tile.Y);
        }

        _player.SetInputLocked(false);
    }

    private void SpawnHMEffect(MapChunk chunk, Vector2I tile, HMObstacleEffect.EffectType type)
    {
        var effect = new HMObstacleEffect();
        effect.Setup(type);
        // Placed in the entity layer at the chunk origin plus the tile's pixel offset, shifted by
        // 8 in each axis like the sample point in TryHMInteract.
        effect.Position = chunk.Position + new Vector2(tile.X * GameConstants.TileSize + 8, tile.Y * GameConstants.TileSize + 8);
        _entityLayer.AddChild(effect);
    }

    /// <summary>
    /// Unlike CollectItemBall, this waits for each dialog to close before adding the next drop. It
    /// adds the raw drop id to the bag rather than a resolved item Id.
    /// </summary>
    private async Task HandleHMDrops(List<(string itemId, int quantity)> drops)
    {
        if (drops == null || drops.Count == 0) return;
        foreach (var (id, qty) in drops)
        {
            var item = DataManager.Instance.GetItem(id);
            string name = item?.Name ?? id;
            var cat = item?.Category ?? ItemCategory.Items;
            OverworldScene.Player.Bag.AddItem(cat, id, qty);

            string qStr = qty > 1 ? $"{qty} " : "";
            UIManager.Instance.PushScreen(new DialogBox(new[] { $"Found {qStr}{name}!" }));
            while (UIManager.Instance.IsAnyScreenOpen)
                await ToSignal(GetTree(), SceneTree.SignalName.ProcessFrame);
        }
    }
}
