using System.Collections.Generic;

namespace BattleEngine.Data.Json;

/// <summary>
/// Container for item dictionary: name↔ID bidirectional mapping.
/// </summary>
public sealed class ItemDictionaryModel
{
    /// <summary>Map: name → ID (string form, as in JSON)</summary>
    public Dictionary<string, string> NameToId { get; set; } = new();

    /// <summary>Map: ID → name</summary>
    public Dictionary<string, string> IdToName { get; set; } = new();
}
