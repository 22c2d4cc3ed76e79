/*
 * A single ScriptStep class carries the fields of every step kind, grouped by the kinds they
 * serve, and Type selects which group applies. Steps refer onward through string values such as
 * Next, TrueNext and FalseNext, and Outcomes maps strings to strings. Fields a step does not set
 * stay null for strings and arrays, 0 for numbers and false for Locked. ConditionalScript pairs a
 * condition string with a script id and is the element type of NpcDefinition.ScriptConditions.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace TorvaNo.Data;

/// <summary>A single step in a map's scripted cutscene.</summary>
public class ScriptStep
{
    [JsonPropertyName("id")] public string Id { get; set; }
    [JsonPropertyName("type")] public string Type { get; set; }
    [JsonPropertyName("next")] public string Next { get; set; }

    // message
    [JsonPropertyName("lines")] public string[] Lines { get; set; }
    [JsonPropertyName("speaker")] public string Speaker { get; set; }

    // choice
    [JsonPropertyName("choices")] public string[] Choices { get; set; }
    [JsonPropertyName("outcomes")] public Dictionary<string, string> Outcomes { get; set; }

    // branch
    [JsonPropertyName("condition")] public string Condition { get; set; }
    [JsonPropertyName("trueNext")] public string TrueNext { get; set; }
    [JsonPropertyName("falseNext")] public string FalseNext { get; set; }

    // executeAction: action name + params
    [JsonPropertyName("action")] public string Action { get; set; }
    /// <summary>
    /// Values stay as raw JsonElement so each action can read its own parameter types.
    /// </summary>
    [JsonPropertyName("params")] public Dictionary<string, System.Text.Json.JsonElement> Params { get; set; }

    // walk / spawnNpc
    [JsonPropertyName("npcRef")] public string NpcRef { get; set; }
    [JsonPropertyName("direction")] public string Direction { get; set; }
    /// <summary>
    /// Deserializes from a JSON array of integer arrays; inner lengths are not checked here.
    /// </summary>
    [JsonPropertyName("path")] public int[][] Path { get; set; }
    [JsonPropertyName("walkOffDir")] public string WalkOffDir { get; set; }

    // spawnNpc
    [JsonPropertyName("spriteId")] public int SpriteId { get; set; }
    [JsonPropertyName("targetTileX")] public int TargetTileX { get; set; }
    [JsonPropertyName("targetTileY")] public int TargetTileY { get; set; }

    // emote
    [JsonPropertyName("emote")] public string Emote { get; set; }

    // fadeIn / fadeOut
    [JsonPropertyName("effect")] public string Effect { get; set; }
    /// <summary>
    /// Duration and Seconds are floats and read 0 when omitted.
    /// </summary>
    [JsonPropertyName("duration")] public float Duration { get; set; }

    // delay
    [JsonPropertyName("seconds")] public float Seconds { get; set; }

    // playSFX
    [JsonPropertyName("sfxPath")] public string SfxPath { get; set; }
    // playBGM
    [JsonPropertyName("bgmPath")] public string BgmPath { get; set; }
    [JsonPropertyName("locked")] public bool Locked { get; set; }

    [JsonPropertyName("stepIds")] public string[] StepIds { get; set; }
}

/// <summary>A conditionally-selected script.</summary>
public class ConditionalScript
{
    /// <summary>
    /// No defaults, so a missing condition or script id leaves null.
    /// </summary>
    [JsonPropertyName("condition")] public string Condition { get; set; }
    [JsonPropertyName("scriptId")] public string ScriptId { get; set; }
}
