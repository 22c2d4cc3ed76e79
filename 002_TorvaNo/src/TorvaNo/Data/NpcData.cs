/*
 * NPC definitions bound from JSON through explicit property names, with initializers supplying
 * defaults for missing keys, such as facing "down", movement "none", wander radius 2, badge -1, a
 * give quantity of 1 and one active per side. MapNpcData groups a map's NPC array with a dialog
 * string array, and both default to empty. TrainerDaldedorEntry stores a variable-length move
 * array that GetMove reads defensively and SetMove grows and trims, so the last slot always holds
 * a move or the array is null.
 */
using System;
using System.Text.Json.Serialization;

namespace TorvaNo.Data;

/// <summary>
/// Full NPC definition parsed from npc_data.json.
/// </summary>
public class NpcDefinition
{
    [JsonPropertyName("name")]
    public string Name { get; set; }

    [JsonPropertyName("spriteId")]
    public int SpriteId { get; set; }

    [JsonPropertyName("tileX")]
    public int TileX { get; set; }

    [JsonPropertyName("tileY")]
    public int TileY { get; set; }

    [JsonPropertyName("facing")]
    public string Facing { get; set; } = "down";

    [JsonPropertyName("isHealer")]
    public bool IsHealer { get; set; }

    [JsonPropertyName("isBox")]
    public bool IsBox { get; set; }

    [JsonPropertyName("isTrainer")]
    public bool IsTrainer { get; set; }

    /// <summary>
    /// Team, RematchTeam and ScaledTeam have no initializer, so they stay null when omitted, unlike
    /// SpeechIndices, which defaults to empty.
    /// </summary>
    [JsonPropertyName("team")]
    public TrainerDaldedorEntry[] Team { get; set; }

    [JsonPropertyName("defeatSpeechIndices")]
    public int[] DefeatSpeechIndices { get; set; }

    [JsonPropertyName("movementType")]
    public string MovementType { get; set; } = "none";

    [JsonPropertyName("wanderRadius")]
    public int WanderRadius { get; set; } = 2;

    [JsonPropertyName("sightRange")]
    public int SightRange { get; set; }

    [JsonPropertyName("speechIndices")]
    public int[] SpeechIndices { get; set; } = Array.Empty<int>();

    /// <summary>
    /// Stays -1 when the key is absent.
    /// </summary>
    [JsonPropertyName("badge")]
    public int Badge { get; set; } = -1;

    [JsonPropertyName("giveItemId")]
    public string GiveItemId { get; set; }

    [JsonPropertyName("giveItemQuantity")]
    public int GiveItemQuantity { get; set; } = 1;

    [JsonPropertyName("storyFlag")]
    public string StoryFlag { get; set; }

    [JsonPropertyName("shopId")]
    public int ShopId { get; set; }

    [JsonPropertyName("activePerSide")]
    public int ActivePerSide { get; set; } = 1;

    [JsonPropertyName("isMoveDeleter")]
    public bool IsMoveDeleter { get; set; }

    [JsonPropertyName("isMoveRelearner")]
    public bool IsMoveRelearner { get; set; }

    [JsonPropertyName("conditionalDialog")]
    public ConditionalDialog[] ConditionalDialog { get; set; }

    [JsonPropertyName("isStoryNpc")]
    public bool IsStoryNpc { get; set; }

    [JsonPropertyName("rematchTeam")]
    public TrainerDaldedorEntry[] RematchTeam { get; set; }

    [JsonPropertyName("rematchCondition")]
    public string RematchCondition { get; set; }

    [JsonPropertyName("spawnCondition")]
    public string SpawnCondition { get; set; }

    [JsonPropertyName("storyTag")]
    public string StoryTag { get; set; }

    [JsonPropertyName("isBoatNpc")]
    public bool IsBoatNpc { get; set; }

    [JsonPropertyName("scaledTeam")]
    public TrainerDaldedorEntry[] ScaledTeam { get; set; }

    /// <summary>NPC script ID for cutscene-driven NPCs.</summary>
    [JsonPropertyName("scriptId")]
    public string ScriptId { get; set; }

    /// <summary>Conditional scripts for this NPC.</summary>
    [JsonPropertyName("scriptConditions")]
    public ConditionalScript[] ScriptConditions { get; set; }

    /// <summary>Elevation layer this NPC belongs to. Parsed from "level"
    /// in npc_data.json.</summary>
    [JsonPropertyName("level")]
    public int ElevationLevel { get; set; }
}

public class TrainerDaldedorEntry
{
    [JsonPropertyName("species")]
    public string Species { get; set; }

    [JsonPropertyName("level")]
    public int Level { get; set; }

    [JsonPropertyName("moves")]
    public string[] Moves { get; set; }

    /// <summary>
    /// Returns null instead of throwing for a null array or an out-of-range index, so an entry with
    /// two moves gives null for index 3.
    /// </summary>
    public string GetMove(int index)
    {
        if (Moves == null || index < 0 || index >= Moves.Length)
            return null;
        return Moves[index];
    }

    public void SetMove(int index, string moveName)
    {
        // A null array starts with four slots before the index is checked.
        if (Moves == null)
            Moves = new string[4];
        // Grows to exactly index + 1 and copies the old entries, e.g. length 4 with index 5
        // becomes length 6.
        if (Moves.Length <= index)
        {
            var expanded = new string[index + 1];
            Array.Copy(Moves, expanded, Moves.Length);
            Moves = expanded;
        }
        Moves[index] = moveName;
        // Trim to last non-null element
        int lastIdx = -1;
        // Scans from the end for the last non-null move; null slots before it are kept.
        for (int i = Moves.Length - 1; i >= 0; i--)
        {
            if (Moves[i] != null) { lastIdx = i; break; }
        }
        // Worked example: null Moves with SetMove(1, "x") makes four slots, fills slot 1, finds
        // lastIdx 1 and trims to length 2 as [null, "x"]. If every slot is null, the array becomes
        // null.
        if (lastIdx < 0)
            Moves = null;
        else if (lastIdx < Moves.Length - 1)
        {
            var trimmed = new string[lastIdx + 1];
            Array.Copy(Moves, trimmed, trimmed.Length);
            Moves = trimmed;
        }
    }
}

/// <summary>
/// Condition defaults to "" and SpeechIndices to an empty array when omitted.
/// </summary>
public class ConditionalDialog
{
    [JsonPropertyName("condition")]
    public string Condition { get; set; } = "";

    [JsonPropertyName("speechIndices")]
    public int[] SpeechIndices { get; set; } = Array.Empty<int>();
}

public class MapNpcData
{
    [JsonPropertyName("npcs")]
    public NpcDefinition[] Npcs { get; set; } = Array.Empty<NpcDefinition>();

    [JsonPropertyName("dialog")]
    public string[] Dialog { get; set; } = Array.Empty<string>();
}
