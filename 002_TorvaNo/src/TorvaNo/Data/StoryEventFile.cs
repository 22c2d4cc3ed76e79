using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace TorvaNo.Data;

/// <summary>Root structure of the story event file: a list of story event definitions.</summary>
public class StoryEventFile
{
	/// <summary>
	/// A missing "events" key leaves the list empty rather than null.
	/// </summary>
	[JsonPropertyName("events")]
	public List<StoryEventDef> Events { get; set; } = new();
}
