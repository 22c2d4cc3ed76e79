using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace TorvaNo.Data;

/// <summary>Root structure of the quest file: a list of quest definitions.</summary>
public class StoryQuestFile
{
	/// <summary>
	/// A missing "quests" key leaves the list empty rather than null.
	/// </summary>
	[JsonPropertyName("quests")]
	public List<QuestDefinition> Quests { get; set; } = new();
}
