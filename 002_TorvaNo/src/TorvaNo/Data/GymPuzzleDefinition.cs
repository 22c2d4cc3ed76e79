using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace TorvaNo.Data;

/// <summary>
/// Puzzle layout a gym can define: ice tiles, boulders, teleport pads,
/// spin tiles and floor switches.
/// </summary>
public class GymPuzzleDefinition
{
    /// <summary>"ice", "teleport" or "spin" (the kind CheckTile reads); switches work on any type.</summary>
    [JsonPropertyName("type")] public string Type { get; set; }
    /// <summary>Sliding cells: [tileX, tileY].</summary>
    [JsonPropertyName("iceTiles")] public List<int[]> IceTiles { get; set; }
    /// <summary>Boulder start cells: [tileX, tileY].</summary>
    [JsonPropertyName("rocks")] public List<int[]> Rocks { get; set; }
    /// <summary>Teleport pads.</summary>
    [JsonPropertyName("pads")] public List<TeleportPadData> Pads { get; set; }
    /// <summary>Spin tiles.</summary>
    [JsonPropertyName("tiles")] public List<SpinTileData> Tiles { get; set; }
    /// <summary>Floor switches.</summary>
    [JsonPropertyName("switches")] public List<SwitchData> Switches { get; set; }
}
