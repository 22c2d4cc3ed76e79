using System.Text.Json.Serialization;

namespace BattleEngine.Data.Json;

/// <summary>
/// The ha_data block of waza_XXXX.json: move properties that abilities react to.
/// </summary>
public sealed class WazaHaData
{
    /// <summary>A ball or bomb move (blocked by Bulletproof).</summary>
    [JsonPropertyName("ha_boudan")]
    public bool HaBoudan { get; set; }

    /// <summary>A powder or spore move (blocked by Overcoat).</summary>
    [JsonPropertyName("ha_boujin")]
    public bool HaBoujin { get; set; }

    /// <summary>A biting move (boosted by Strong Jaw).</summary>
    [JsonPropertyName("ha_ganjou_ago")]
    public bool HaGanjouAgo { get; set; }

    /// <summary>A move that Mimic cannot copy.</summary>
    [JsonPropertyName("ha_monomane_fail")]
    public bool HaMonomaneFail { get; set; }
}
