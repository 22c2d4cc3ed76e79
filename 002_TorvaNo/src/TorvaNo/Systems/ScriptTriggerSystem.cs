using System.Collections.Generic;
using Godot;
using TorvaNo.Data;
using TorvaNo.Overworld;

namespace TorvaNo.Systems;

/// <summary>
/// Monitors player movement and fires dialogue scripts when trigger conditions are met.
/// Supports "map_enter" triggers (fire immediately on map load) and "tile_step" triggers
/// (fire when the player's destination tile matches). Triggers can reference an existing NPC
/// or spawn a temporary NPC with a custom sprite, which is removed after the script.
/// </summary>
public class ScriptTriggerSystem
{
    /// <summary>
    /// All dependencies are fixed at construction; triggers that DataManager adds later are not
    /// seen until a new instance is made.
    /// </summary>
    private readonly PlayerController _player;
    private readonly NpcManager _npcManager;
    private readonly StoryManager _storyManager;
    private readonly WorldManager _worldManager;
    private readonly Camera2D _camera;
    private readonly ColorRect _fadeRect;
    private readonly SceneTree _tree;
    private readonly Node2D _entityLayer;

    /// <summary>
    /// Index: mapKey ("x,y") → triggers for that map.
    /// Built once from DataManager at construction.
    /// </summary>
    private readonly Dictionary<string, List<ScriptTriggerDef>> _triggersByMap = new();

    /// <summary>
    /// Guards against re-entry: while a script runs, map_enter and tile_step events are ignored,
    /// not queued.
    /// </summary>
    private bool _isExecuting;
    public bool IsExecuting => _isExecuting;

    public ScriptTriggerSystem(PlayerController player, NpcManager npcManager,
        StoryManager storyManager, WorldManager worldManager,
        Camera2D camera, ColorRect fadeRect, SceneTree tree, Node2D entityLayer)
    {
        _player = player;
        _npcManager = npcManager;
        _storyManager = storyManager;
        _worldManager = worldManager;
        _camera = camera;
        _fadeRect = fadeRect;
        _tree = tree;
        _entityLayer = entityLayer;

        IndexTriggers();
    }

    private void IndexTriggers()
    {
        _triggersByMap.Clear();
        // DataManager.Instance must already exist before this system is built.
        var triggers = DataManager.Instance!.ScriptTriggers;
        if (triggers == null) return;

        foreach (var trigger in triggers)
        {
            string key = MapKey(trigger.MapX, trigger.MapY);
            if (!_triggersByMap.TryGetValue(key, out var list))
            {
                list = new List<ScriptTriggerDef>();
                _triggersByMap[key] = list;
            }
            list.Add(trigger);
        }

        GD.Print($"[ScriptTriggerSystem] Indexed {triggers.Count} triggers across {_triggersByMap.Count} maps");
    }

    /// <summary>
    /// Called after a map loads. Fires the first matching "map_enter" trigger.
    /// </summary>
    public void OnMapEntered(Vector2I mapCoord)
    {
        if (_isExecuting) return;

        string key = MapKey(mapCoord.X, mapCoord.Y);
        if (!_triggersByMap.TryGetValue(key, out var triggers)) return;

        // Triggers are tried in file order, and the first whose condition passes wins.
        foreach (var trigger in triggers)
        {
            if (trigger.Type != "map_enter") continue;
            if (!EvaluateCondition(trigger)) continue;

            // Fire and forget
            ExecuteTriggerAsync(trigger);
            return; // only one trigger per map_enter
        }
    }

    /// <summary>
    /// Called when the player finishes a tile step and arrives at their destination.
    /// localTile is the tile in the player's current chunk (not destination relative to old tile).
    /// </summary>
    public void OnPlayerTileArrived(Vector2I mapCoord, Vector2I localTile)
    {
        if (_isExecuting) return;

        string key = MapKey(mapCoord.X, mapCoord.Y);
        if (!_triggersByMap.TryGetValue(key, out var triggers)) return;

        foreach (var trigger in triggers)
        {
            if (trigger.Type != "tile_step") continue;
            if (trigger.TileX != localTile.X || trigger.TileY != localTile.Y) continue;
            if (!EvaluateCondition(trigger)) continue;

            ExecuteTriggerAsync(trigger);
            return; // only one trigger per tile step
        }
    }

    private static bool EvaluateCondition(ScriptTriggerDef trigger)
    {
        if (string.IsNullOrEmpty(trigger.Condition)) return true;
        return DialogConditionEvaluator.EvaluateCondition(trigger.Condition);
    }

    /// <summary>
    /// Execute a trigger: optionally spawn an NPC, run the dialogue script, clean up.
    /// </summary>
    private async void ExecuteTriggerAsync(ScriptTriggerDef trigger)
    {
        // Both the busy flag and the input lock are set only once the script is found, so a
        // missing script leaves the player free.
        var script = DataManager.Instance!.GetDialogueScript(trigger.ScriptId);
        if (script == null)
        {
            GD.PrintErr($"[ScriptTriggerSystem] Script not found: {trigger.ScriptId}");
            return;
        }

        // Set before the first await, so events that arrive while this one runs are turned away.
        _isExecuting = true;
        _player.SetInputLocked(true);

        NpcEntity? tempNpc = null;
        NpcEntity? scriptNpc = null;

        try
        {
            // NPC reference — three paths:
            // 1. NpcRef set → find existing NPC on map by {"npc:name"} or {"npc:tile:x,y"}
            // 2. NpcSpriteId > 0 → spawn temp NPC from shared spritesheet
            // 3. Neither → no NPC (text-only dialogue)
            if (!string.IsNullOrEmpty(trigger.NpcRef))
            {
                scriptNpc = ResolveExistingNpc(trigger.NpcRef);
                if (scriptNpc == null)
                    GD.PrintErr($"[ScriptTriggerSystem] NpcRef not found: {trigger.NpcRef}");
            }
            else if (trigger.NpcSpriteId > 0)
            {
                tempNpc = SpawnTriggerNpc(trigger);
                scriptNpc = tempNpc;

                // Give the spawned NPC a short moment in the scene tree
                await _tree.ToSignal(_tree.CreateTimer(0.15), SceneTreeTimer.SignalName.Timeout);
            }

            // Run the script
            var handler = new Overworld.OverworldScriptActionHandler(
                _player, _npcManager, _storyManager, _worldManager, _camera, _fadeRect);
            var runner = new DialogueScriptRunner();
            await runner.Run(script, scriptNpc, handler, _tree);
        }
        finally
        {
            // Cleanup temp NPC
            if (tempNpc != null && GodotObject.IsInstanceValid(tempNpc))
                tempNpc.QueueFree();

            // Unlock player and check story objective
            _player.SetInputLocked(false);
            // Runs even if the script throws, so input and the busy flag are always restored.
            _storyManager?.CheckObjectiveChanged();
            _isExecuting = false;
        }
    }

    private NpcEntity SpawnTriggerNpc(ScriptTriggerDef trigger)
    {
        var facingDir = DirectionFromString(trigger.NpcFacing);
        var spawnTile = new Vector2I(trigger.NpcSpawnTileX, trigger.NpcSpawnTileY);

        // Use the trigger chunk's map entry for world coordinates when it is loaded.
        var triggerChunkCoord = new Vector2I(trigger.MapX, trigger.MapY);
        var triggerEntry = _worldManager.GetChunk(triggerChunkCoord)?.Entry;

        float worldPosX, worldPosY;
        if (triggerEntry != null)
        {
            // Px and Py are the chunk's world origin, so tile (2,3) over an origin of (240,0)
            // gives (272,48).
            worldPosX = triggerEntry.Px + spawnTile.X * GameConstants.TileSize;
            worldPosY = triggerEntry.Py + spawnTile.Y * GameConstants.TileSize;
        }
        else
        {
            // Fallback — use player's local coords.
            worldPosX = _player.Position.X + (spawnTile.X - _player.LocalTile.X) * GameConstants.TileSize;
            worldPosY = _player.Position.Y + (spawnTile.Y - _player.LocalTile.Y) * GameConstants.TileSize;
        }

        GD.Print($"[ScriptTriggerSystem] Spawning NPC '{trigger.NpcName}' " +
            $"triggerMap=({trigger.MapX},{trigger.MapY}) tile=({spawnTile.X},{spawnTile.Y}) " +
            $"world=({worldPosX},{worldPosY}) entry=({triggerEntry?.Px},{triggerEntry?.Py}) " +
            $"player.Pos={_player.Position} player.Tile={_player.LocalTile} " +
            $"player.Chunk={_player.ChunkCoord}");

        var npc = new NpcEntity();
        npc.InitializeFromTrigger(
            trigger.NpcSpriteId,
            spawnTile,           // local tile coordinate within the chunk
            facingDir,
            trigger.NpcName ?? "Trigger NPC",
            new Vector2(worldPosX, worldPosY)
        );
        _entityLayer.AddChild(npc);
        return npc;
    }

    /// <summary>
    /// Find an existing NPC on the current map by unique identifier.
    /// Supports {"npc:name"} for named NPCs and {"npc:tile:x,y"} for tile-based lookup.
    /// </summary>
    private NpcEntity? ResolveExistingNpc(string npcRef)
    {
        // The tile form must be checked first, since "npc:tile:..." also starts with "npc:".
        if (npcRef.StartsWith("npc:tile:"))
        {
            string coords = npcRef.Substring("npc:tile:".Length);
            var parts = coords.Split(',');
            if (parts.Length == 2 && int.TryParse(parts[0], out int tx) && int.TryParse(parts[1], out int ty))
            {
                foreach (var npc in _npcManager.ActiveNpcs)
                {
                    // Matches the NPC's defined spawn tile, not where it is now, so an NPC that
                    // has wandered is still found.
                    if (npc.Definition?.TileX == tx && npc.Definition?.TileY == ty)
                        return npc;
                }
            }
        }
        else if (npcRef.StartsWith("npc:"))
        {
            string name = npcRef.Substring("npc:".Length);
            foreach (var npc in _npcManager.ActiveNpcs)
            {
                if (npc.Definition?.Name == name)
                    return npc;
            }
        }

        return null;
    }

    /// <summary>
    /// Parse a direction string to a direction vector.
    /// </summary>
    private static Vector2I DirectionFromString(string dir)
    {
        // Lowercase only, unlike SaveManager's "Up"; any other value, null included, gives Down.
        return dir switch
        {
            "up"    => Vector2I.Up,
            "down"  => Vector2I.Down,
            "left"  => Vector2I.Left,
            "right" => Vector2I.Right,
            _       => Vector2I.Down,
        };
    }

    private static string MapKey(int x, int y) => $"{x},{y}";
}
