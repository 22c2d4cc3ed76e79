using System.Text.Json;
using System.Text.Json.Serialization;

namespace TorvaNo.Data;

/// <summary>A single warp: source map and tile, destination map and tile, kind, and optional lock condition.</summary>
public class WarpEntry
{
    /// <summary>
    /// Each array holds an x,y pair. The arrays are not initialized, so they stay null if the JSON
    /// omits them.
    /// </summary>
    [JsonPropertyName("sourceMap")]
    public int[] SourceMap { get; set; } = null!;

    [JsonPropertyName("sourceTile")]
    public int[] SourceTile { get; set; } = null!;

    [JsonPropertyName("destMap")]
    public int[] DestMap { get; set; } = null!;

    [JsonPropertyName("destTile")]
    public int[] DestTile { get; set; } = null!;

    /// <summary>
    /// Defaults to "door" when the JSON has no type.
    /// </summary>
    [JsonPropertyName("type")]
    public string Type { get; set; } = "door";

    [JsonPropertyName("condition")]
    public string? Condition { get; set; }

    [JsonPropertyName("lockedMessage")]
    public string? LockedMessage { get; set; }
}
