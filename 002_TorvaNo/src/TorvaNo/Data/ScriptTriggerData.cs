using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace TorvaNo.Data;

/// <summary>Root structure of the script trigger file: a list of trigger definitions.</summary>
public class ScriptTriggerFile
{
	/// <summary>
	/// The JSON property names are fixed lowercase, so the data file's keys have to match exactly.
	/// </summary>
	[JsonPropertyName("triggers")]
	public List<ScriptTriggerDef> Triggers { get; set; } = new();
}

/// <summary>
/// A trigger placed on a map tile that runs the associated script,
/// optionally spawning an NPC for it.
/// </summary>
public class ScriptTriggerDef
{
	[JsonPropertyName("id")]
	public string? Id { get; set; }

	/// <summary>Trigger kind</summary>
	[JsonPropertyName("type")]
	public string? Type { get; set; }

	/// <summary>Map coordinates where trigger is active</summary>
	[JsonPropertyName("mapX")]
	public int MapX { get; set; }
	[JsonPropertyName("mapY")]
	public int MapY { get; set; }

	/// <summary>Tile coordinates that trigger the script</summary>
	[JsonPropertyName("tileX")]
	public int TileX { get; set; }
	[JsonPropertyName("tileY")]
	public int TileY { get; set; }

	/// <summary>Optional condition for the trigger</summary>
	[JsonPropertyName("condition")]
	public string? Condition { get; set; }

	/// <summary>Which script to run</summary>
	[JsonPropertyName("scriptId")]
	public string? ScriptId { get; set; }

	/// <summary>Optional NPC reference for cutscenes that need a specific NPC</summary>
	[JsonPropertyName("npcRef")]
	public string? NpcRef { get; set; }

	/// <summary>Optional: NPC sprite ID to spawn</summary>
	[JsonPropertyName("npcSpriteId")]
	public int NpcSpriteId { get; set; }

	/// <summary>Tile position where the spawned NPC is placed</summary>
	[JsonPropertyName("npcSpawnTileX")]
	public int NpcSpawnTileX { get; set; }
	/// <summary>
	/// Used only when a sprite is set. A missing value defaults to 0.
	/// </summary>
	[JsonPropertyName("npcSpawnTileY")]
	public int NpcSpawnTileY { get; set; }

	/// <summary>Name for the spawned NPC</summary>
	[JsonPropertyName("npcName")]
	public string? NpcName { get; set; }

	/// <summary>Facing direction for spawned NPC: "up", "down", "left", "right"</summary>
	[JsonPropertyName("npcFacing")]
	public string NpcFacing { get; set; } = "down";
}
