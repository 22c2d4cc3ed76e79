using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using Godot;
using TorvaNo.Data;

namespace TorvaNo.Systems;

/// <summary>
/// Story event manager that runs after battles and on map entry.
/// Checks for special events (boss battles, cleared areas, map visits) that should trigger.
/// </summary>
public class StoryEventHandler
{
    // ── Loaded event definitions ──

    private List<StoryEventDef> _events = new();

    // ── Dependencies set on Load ──

    private NpcManager _npcManager;
    private StoryManager _storyManager;
    private Action<string> _showMessage;

    /// <summary>Lookup for a chunk by grid coordinate.</summary>
    public Func<Vector2I, MapChunk> GetCurrentChunk { get; set; }

    /// <summary>Returns all currently loaded chunks.</summary>
    public Func<IEnumerable<KeyValuePair<Vector2I, MapChunk>>> GetLoadedChunks { get; set; }

    /// <summary>
    /// Dependencies are stored before the file is opened, so a missing file still leaves the
    /// handler wired up with an empty event list.
    /// </summary>
    public void Load(string jsonPath, NpcManager npcManager, StoryManager storyManager, Action<string> showMessage)
    {
        _npcManager = npcManager;
        _storyManager = storyManager;
        _showMessage = showMessage;

        using var file = FileAccess.Open(jsonPath, FileAccess.ModeFlags.Read);
        if (file == null)
        {
            GD.PrintErr($"StoryEventHandler: Failed to open {jsonPath}");
            return;
        }

        var json = file.GetAsText();
        var data = JsonSerializer.Deserialize<StoryEventFile>(json);
        // A null result from deserialization, or a file with no events array, falls back to an
        // empty list so the check loops never see null.
        _events = data?.Events ?? new List<StoryEventDef>();
        GD.Print($"StoryEventHandler: Loaded {_events.Count} story events");
    }

    /// <summary>Called when the player enters a new map. Checks for enter_map story events.</summary>
    public void CheckMapEntry(Vector2I mapCoord)
    {
        foreach (var ev in _events)
        {
            if (!string.Equals(ev.Type, "enter_map", StringComparison.OrdinalIgnoreCase)) continue;
            // Each event's flag marks it done, so it fires at most once; the flag is checked
            // before the map so finished events skip the map scan.
            if (EventSystem.HasFlag(ev.Flag)) continue;
            if (!MatchesMap(ev, mapCoord)) continue;

            // An event with no required flag fires on entry alone; otherwise it waits until that
            // earlier flag is set.
            if (!string.IsNullOrEmpty(ev.RequiredFlag) && !EventSystem.HasFlag(ev.RequiredFlag))
                continue;

            // The flag is set before the message and the objective check so that the objective
            // lookup already counts this step as complete.
            EventSystem.SetFlag(ev.Flag);
            GD.Print($"StoryEvent: enter_map '{ev.Id}' completed → flag '{ev.Flag}'");

            if (!string.IsNullOrEmpty(ev.CompletionMessage))
                _showMessage?.Invoke(ev.CompletionMessage);

            _storyManager?.CheckObjectiveChanged();
        }
    }

    /// <summary>
    /// Called after a trainer battle is won. Checks if now is a good time to
    /// trigger a special story event that this trainer matches.
    /// </summary>
    public void CheckTrainerDefeated(string trainerKey, Vector2I mapCoord, string trainerTag)
    {
        foreach (var ev in _events)
        {
            // Both boss and clear-the-area events are scoped to the map the battle took place on,
            // so a defeat elsewhere never completes them.
            if (EventSystem.HasFlag(ev.Flag)) continue;
            if (!MatchesMap(ev, mapCoord)) continue;

            if (string.Equals(ev.Type, "defeat_boss", StringComparison.OrdinalIgnoreCase))
            {
                // Trigger if this specific trainer was just defeated (matches tag)
                if (!string.IsNullOrEmpty(ev.TrainerTag) &&
                    string.Equals(ev.TrainerTag, trainerTag, StringComparison.OrdinalIgnoreCase))
                {
                    CompleteEvent(ev, mapCoord);
                }
            }
            else if (string.Equals(ev.Type, "defeat_all", StringComparison.OrdinalIgnoreCase))
            {
                // Trigger if all NPCs with this tag are now defeated
                if (!string.IsNullOrEmpty(ev.TrainerTag) && AreAllTaggedTrainersDefeated(ev))
                {
                    CompleteEvent(ev, mapCoord);
                }
            }
        }
    }

    /// <summary>
    /// Every completed event goes through here, so flag, message, objective refresh and NPC respawn
    /// always happen in the same order.
    /// </summary>
    private void CompleteEvent(StoryEventDef ev, Vector2I mapCoord)
    {
        EventSystem.SetFlag(ev.Flag);
        GD.Print($"StoryEvent: '{ev.Id}' completed → flag '{ev.Flag}'");

        // Show completion message via the scene's message display
        if (!string.IsNullOrEmpty(ev.CompletionMessage))
            _showMessage?.Invoke(ev.CompletionMessage);

        // Update story objective
        _storyManager?.CheckObjectiveChanged();

        // Re-check NPC spawns in case flags changed affect them
        if (_npcManager != null && GetLoadedChunks != null)
        _npcManager.SpawnNpcsForAllChunks(GetLoadedChunks());
    }

    /// <summary>Returns true if all NPCs with the given story tag are defeated.</summary>
    private bool AreAllTaggedTrainersDefeated(StoryEventDef ev)
    {
        // With no NPC manager nothing can be counted, so the event is treated as unfinished rather
        // than finished.
        if (_npcManager == null) return false;

        // All maps listed on the event are checked, not just the current one, so clearing a
        // multi-map area needs every tagged trainer on every map.
        foreach (var coord in ev.Maps)
        {
            if (coord == null || coord.Length < 2) continue;
            var gridCoord = new Vector2I(coord[0], coord[1]);
            var mapData = _npcManager.GetMapData(gridCoord);
            if (mapData?.Npcs == null) continue;

            foreach (var npc in mapData.Npcs)
            {
                if (!string.Equals(npc.StoryTag, ev.TrainerTag, StringComparison.OrdinalIgnoreCase))
                    continue;
                if (!npc.IsTrainer) continue;

                // The key must match how defeated trainers are recorded, "mapX,mapY_tileX_tileY",
                // for example "3,-2_5_7"; any change to that format breaks this test.
                string key = $"{gridCoord.X},{gridCoord.Y}_{npc.TileX}_{npc.TileY}";
                if (!Overworld.OverworldScene.Player.DefeatedTrainers.Contains(key))
                    return false;
            }
        }

        // When no matching trainers are found, the result is also true, so an event whose tag
        // matches nobody completes on the first win on its map.
        return true;
    }

    private static bool MatchesMap(StoryEventDef ev, Vector2I coord)
    {
        // An event with no maps list never matches anything, so it can never fire.
        if (ev.Maps == null) return false;
        foreach (var mc in ev.Maps)
        {
            if (mc == null || mc.Length < 2) continue;
            if (mc[0] == coord.X && mc[1] == coord.Y) return true;
        }
        return false;
    }
}
