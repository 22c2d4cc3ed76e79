/*
 * Reads boat routes from a JSON file and looks up the destination list offered by the boat NPC
 * standing at a map coordinate; until Load succeeds, every lookup returns null.
 */
using Godot;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

using TorvaNo.Data;

namespace TorvaNo.Systems;

public class BoatManager
{
    private Dictionary<string, BoatRoute> _routes = new();

    public void Load(string jsonPath)
    {
        using var file = FileAccess.Open(jsonPath, FileAccess.ModeFlags.Read);
        if (file == null)
        {
            GD.PrintErr($"BoatManager: Failed to open {jsonPath}");
            return;
        }
        var json = file.GetAsText();
        var data = JsonSerializer.Deserialize<BoatRouteFile>(json);
        // A null result or missing routes leaves an empty dictionary, replacing any routes loaded
        // earlier.
        _routes = data?.Routes ?? new();
        GD.Print($"BoatManager: Loaded {_routes.Count} boat hubs");
    }

    /// <summary>
    /// Get destinations for a boat NPC at a given map coordinate.
    /// Returns null if no boat NPC at that location.
    /// </summary>
    public List<BoatDestination>? GetDestinations(Vector2I mapCoord)
    {
        foreach (var route in _routes.Values)
        {
            // NpcMap is read as X then Y; shorter arrays never match, and the first matching route
            // in enumeration order wins.
            if (route.NpcMap != null && route.NpcMap.Length >= 2 &&
                route.NpcMap[0] == mapCoord.X && route.NpcMap[1] == mapCoord.Y)
            {
                return route.Destinations;
            }
        }
        return null;
    }
}
