/*
 * Decides when the player's movement or a fishing attempt starts a wild battle, and also runs the
 * repel step countdown and the grass footstep effects. Initialize must run before the instance
 * methods: it stores the world, player and entity layer, and copies the world and layer into
 * static fields so the static OnEntitySteppedOnTile can work without an instance.
 * CheckWildEncounter and TryFish each take a pool from the world's current encounter data and pick
 * an entry through SelectWeightedEncounter. They then create the wild creature and raise
 * WildBattleTriggered so a subscriber can start the battle.
 */
using Godot;
using System;
using System.Collections.Generic;
using System.Linq;
using TorvaNo.Data;
using TorvaNo.Battle;
using TorvaNo.Systems;
using TorvaNo.UI;

namespace TorvaNo.Overworld;

public partial class EncounterSystem : Node
{
    /// <summary>
    /// A single Random instance supplies every roll this instance makes: encounter chance, weighted
    /// pick, level and fishing wait.
    /// </summary>
    private readonly Random _rng = new();

    private WorldManager _world = null!;
    private PlayerController _player = null!;
    private Node2D _entityLayer = null!;

    /// <summary>
    /// These are static copies set by Initialize, so the most recently initialized instance wins.
    /// While they are null, OnEntitySteppedOnTile does nothing.
    /// </summary>
    private static WorldManager? _activeWorldManager;
    private static Node2D? _activeEntityLayer;
    /// <summary>
    /// This is read from OverworldScene on every access, not cached.
    /// </summary>
    private static PlayerData Player => OverworldScene.Player;

    public event Action<DaldedorInstance>? WildBattleTriggered;

    public void Initialize(WorldManager world, PlayerController player, Node2D entityLayer)
    {
        _world = world;
        _player = player;
        _entityLayer = entityLayer;

        _activeWorldManager = world;
        _activeEntityLayer = entityLayer;
    }

    public void TickRepel()
    {
        // Returning at zero or below keeps the counter from going negative. The expiry prompt
        // therefore fires only on the step that takes it from 1 to 0.
        if (Player.RepelStepsRemaining <= 0)
            return;

        Player.RepelStepsRemaining--;
        if (Player.RepelStepsRemaining == 0)
            ShowRepelExpiredPrompt();
    }

    public void CheckWildEncounter(Vector2I chunkCoord, Vector2I localTile)
    {
        if (DebugSettings.Instance.NoRandomEncounters)
            return;

        var chunk = _world.GetChunk(chunkCoord);
        if (chunk == null)
            return;

        // Grass counts only at ground level (Level 0), and water counts only while surfing.
        bool inGrass = _player.Level == 0 && chunk.IsGrass(localTile.X, localTile.Y);
        bool inWater = _player.IsSurfing && chunk.IsWater(localTile.X, localTile.Y);

        if (!inGrass && !inWater)
            return;

        var encounterData = _world.GetCurrentEncounterData();
        if (encounterData == null || encounterData.WildProbability <= 0)
            return;

        // Roll probability (scaled by the player's encounter rate modifier)
        float roll = encounterData.WildProbability * Player.EncounterRateModifier;
        // Next(100) yields 0–99 and the scaled chance is truncated to an int. For example,
        // probability 10 with modifier 1.5 gives 15, so rolls 0–14 trigger, a 15% chance. A value
        // of 100 or more always triggers.
        if (_rng.Next(100) >= (int)roll)
            return;

        // Select time-of-day pool
        List<EncounterEntry>? pool;
        // Water always uses the water pool whatever the time. At night on grass, a null or empty
        // night list falls back to the day list.
        if (inWater)
            pool = encounterData.WaterDaldedor;
        else
            pool = TimeSystem.IsNight
                ? (encounterData.NightDaldedor?.Count > 0 ? encounterData.NightDaldedor : encounterData.DayDaldedor)
                : encounterData.DayDaldedor;

        if (pool == null || pool.Count == 0)
            return;

        // Weighted random selection
        var encounter = SelectWeightedEncounter(pool);
        if (encounter == null)
            return;

        var species = DataManager.Instance.GetSpecies(encounter.Species);
        if (species == null)
        {
            GD.PrintErr($"Wild encounter: species '{encounter.Species}' not found in DataManager");
            return;
        }

        // Next's upper bound is exclusive, so adding 1 makes LevelMax reachable. For example, 3..5
        // can yield 3, 4 or 5.
        int level = encounter.LevelMin == encounter.LevelMax
            ? encounter.LevelMin
            : _rng.Next(encounter.LevelMin, encounter.LevelMax + 1);

        // Repel: skip encounter if the wild Daldedor is under the leading party member's level
        if (Player.RepelStepsRemaining > 0)
        {
            // With an empty or null party the leading level stays 0, so the repel never skips
            // anything.
            int leadingLevel = 0;
            if (Player.Party != null && Player.Party.Count > 0)
                leadingLevel = Player.Party[0].Level;
            // The repel compares against the level before the debug boost below is added.
            if (level < leadingLevel)
                return;
        }

        // Debug level boost (applies after encounter selection)
        level += DebugSettings.Instance.WildLevelBoost;
        // Only the upper bound is clamped.
        if (level > GameConstants.MaxLevel) level = GameConstants.MaxLevel;

        var wild = DaldedorFactory.CreateWild(species.Id, level);
        GD.Print($"Wild encounter: {wild.SpeciesName} Lv.{level}");

        WildBattleTriggered?.Invoke(wild);
    }

    public EncounterEntry? SelectWeightedEncounter(List<EncounterEntry> pool)
    {
        // Weights are summed first. A total of zero or less returns null, and both callers then
        // abandon the encounter.
        int totalWeight = 0;
        foreach (var entry in pool)
            totalWeight += entry.Weight;

        if (totalWeight <= 0)
            return null;

        // Each entry owns a band of rolls as wide as its weight. For weights 60, 30, 10 the total
        // is 100: rolls 0–59 pick the first, 60–89 the second and 90–99 the third.
        int roll = _rng.Next(totalWeight);
        int cumulative = 0;
        foreach (var entry in pool)
        {
            cumulative += entry.Weight;
            if (roll < cumulative)
                return entry;
        }

        // With non-negative weights the roll is always below the final cumulative sum, so the loop
        // returns before reaching this line.
        return pool[^1]; // Fallback to last entry
    }

    /// <summary>
    /// This is async void, so callers do not wait for it. Each wait polls once per frame until
    /// every UI screen has closed.
    /// </summary>
    public async void ShowRepelExpiredPrompt()
    {
        UIManager.Instance.PushScreen(new DialogBox(new[] { "The repel's effect wore off!" }));
        while (UIManager.Instance.IsAnyScreenOpen)
            await ToSignal(GetTree(), SceneTree.SignalName.ProcessFrame);

        var lastRepel = Player.LastRepelUsed;
        if (!string.IsNullOrEmpty(lastRepel))
        {
            var inv = Player.Bag;
            var category = ItemCategory.Items;
            // The refill offer appears only when the bag still holds the same item that was last
            // used.
            if (inv.GetItemCount(category, lastRepel) > 0)
            {
                var itemData = DataManager.Instance.GetItem(lastRepel);
                string name = itemData?.Name ?? lastRepel;

                var dlg = new DialogBox(new[] { $"Use another {name}?" }, new[] { "Yes", "No" });
                UIManager.Instance.PushScreen(dlg);
                while (UIManager.Instance.IsAnyScreenOpen)
                    await ToSignal(GetTree(), SceneTree.SignalName.ProcessFrame);

                // Choice 0 is the first option, "Yes". Accepting removes one item and resets the
                // step counter to that repel's step count.
                if (dlg.ChoiceResult == 0)
                {
                    inv.RemoveItem(category, lastRepel);
                    Player.RepelStepsRemaining = ItemEffects.GetRepelSteps(lastRepel);
                    UIManager.Instance.PushScreen(new DialogBox(new[] { $"Used {name}!" }));
                }
            }
        }
    }

    /// <summary>Spawn grass effect at a tile of an overworld chunk, unless the player is above ground level.</summary>
    public void SpawnGrassEffect(Vector2I chunkCoord, Vector2I localTile)
    {
        // Effects appear only on grass in chunks whose entry type is "overworld", compared
        // case-insensitively.
        if (_player.Level > 0)
            return;

        var chunk = _world.GetChunk(chunkCoord);
        if (chunk == null)
            return;

        if (!string.Equals(chunk.Entry?.Type, "overworld", StringComparison.OrdinalIgnoreCase))
            return;

        if (!chunk.IsGrass(localTile.X, localTile.Y))
            return;

        // The effect is placed at the tile's corner: the chunk origin plus the tile indices times
        // TileSize.
        var worldPos = chunk.Position + new Vector2(localTile.X * GameConstants.TileSize, localTile.Y * GameConstants.TileSize);
        var fx = new GrassEffect { Position = worldPos };
        _entityLayer.AddChild(fx);
    }

    /// <summary>Called from another entity (e.g. Following Daldedor) stepping on a tile.
    /// Spawns a grass effect there if it is a grass tile of an overworld chunk.</summary>
    public static void OnEntitySteppedOnTile(Vector2 worldPixelPos)
    {
        // This static counterpart uses MapChunk.PlayerLevel instead of a player reference, and it
        // resolves the tile from a pixel position.
        if (_activeWorldManager == null || _activeEntityLayer == null)
            return;

        if (MapChunk.PlayerLevel > 0)
            return;

        if (!_activeWorldManager.TryGetTileInfo(worldPixelPos, out var chunkCoord, out var localTile, out var chunk))
            return;

        if (!string.Equals(chunk.Entry?.Type, "overworld", StringComparison.OrdinalIgnoreCase))
            return;

        if (!chunk.IsGrass(localTile.X, localTile.Y))
            return;

        var worldPos = chunk.Position + new Vector2(localTile.X * GameConstants.TileSize, localTile.Y * GameConstants.TileSize);
        var fx = new GrassEffect { Position = worldPos };
        _activeEntityLayer.AddChild(fx);
    }

    public async void TryFish(string rodId)
    {
        // Check if player is facing water
        var facingPos = _player.Position + new Vector2(_player.Facing.X * GameConstants.TileSize, _player.Facing.Y * GameConstants.TileSize) + new Vector2(8, 8);
        // The facing point is the player's position moved one tile in the facing direction and
        // then 8 pixels on each axis. If no tile is found there, the method returns with no
        // message.
        if (!_world.TryGetTileInfo(facingPos, out var facingChunkCoord, out var facingLocal, out var facingChunk))
            return;

        if (!facingChunk.IsWater(facingLocal.X, facingLocal.Y))
        {
            UIManager.Instance.PushScreen(new DialogBox(new[] { "Can't use that here." }));
            return;
        }

        var encounterData = _world.GetCurrentEncounterData();
        var fishPool = encounterData?.FishDaldedor;
        if (fishPool == null || fishPool.Count == 0)
        {
            UIManager.Instance.PushScreen(new DialogBox(new[] { "Not even a nibble..." }));
            return;
        }

        // Input stays locked across the waits below. Each later exit path unlocks it again.
        _player.SetInputLocked(true);

        // Rod-dependent max level cap
        int rodMaxLevel = rodId switch
        {
            var id when string.Equals(id, "old_rod", StringComparison.OrdinalIgnoreCase) => 10,
            var id when string.Equals(id, "good_rod", StringComparison.OrdinalIgnoreCase) => 25,
            _ => 100
        };

        var filtered = new List<EncounterEntry>();
        foreach (var entry in fishPool)
        {
            // Only entries whose LevelMax is at or below the rod's cap are kept. For example, with
            // old_rod (cap 10) an entry of 5–12 is dropped.
            if (entry.LevelMax <= rodMaxLevel)
                filtered.Add(entry);
        }

        // If nothing passes the filter, fall back to unfiltered pool
        if (filtered.Count == 0)
            filtered.AddRange(fishPool);

        // Cast line
        UIManager.Instance.PushScreen(new DialogBox(new[] { "Cast the line..." }));
        while (UIManager.Instance.IsAnyScreenOpen)
            await ToSignal(GetTree(), SceneTree.SignalName.ProcessFrame);

        // Wait random 1–3 seconds
        float waitTime = 1.0f + (float)(_rng.NextDouble() * 2.0);
        // The wait is uniform between 1.0 and 3.0 seconds.
        await ToSignal(GetTree().CreateTimer(waitTime), SceneTreeTimer.SignalName.Timeout);

        // Bite!
        UIManager.Instance.PushScreen(new DialogBox(new[] { "Oh! A bite!" }));
        while (UIManager.Instance.IsAnyScreenOpen)
            await ToSignal(GetTree(), SceneTree.SignalName.ProcessFrame);

        // Select encounter from filtered pool
        var encounter = SelectWeightedEncounter(filtered);
        if (encounter == null)
        {
            _player.SetInputLocked(false);
            return;
        }

        var species = DataManager.Instance.GetSpecies(encounter.Species);
        if (species == null)
        {
            _player.SetInputLocked(false);
            return;
        }

        int level = encounter.LevelMin == encounter.LevelMax
            ? encounter.LevelMin
            : _rng.Next(encounter.LevelMin, encounter.LevelMax + 1);

        // Unlike grass encounters, fishing applies no repel check and no debug level boost.
        var wild = DaldedorFactory.CreateWild(species.Id, level);
        GD.Print($"Fishing encounter: {wild.SpeciesName} Lv.{level} (rod: {rodId})");

        // Input is unlocked before the event is raised, so the battle handler starts with the
        // player unlocked.
        _player.SetInputLocked(false);
        WildBattleTriggered?.Invoke(wild);
    }

    /// <summary>
    /// The match is exact and case-sensitive, so any other string, including different casing, maps
    /// to None.
    /// </summary>
    public static Battle.Weather MapWeatherToBattleWeather(string weatherType)
    {
        return weatherType switch
        {
            "rain" => Battle.Weather.Rain,
            "sun" => Battle.Weather.Sun,
            "sandstorm" => Battle.Weather.Sandstorm,
            "hail" => Battle.Weather.Hail,
            _ => Battle.Weather.None
        };
    }
}
