using System.Collections.Generic;

namespace TorvaNo.Data;

/// <summary>
/// Tileset description: image source, tile size, per-tile properties and
/// animation data for animated tiles.
/// </summary>
public class TilesetData
{
	public string Name { get; set; } = "";

	/// <summary>
	/// Tile sizes are in pixels and default to 16x16.
	/// </summary>
	public int TileWidth { get; set; } = 16;

	public int TileHeight { get; set; } = 16;

	public string ImageSource { get; set; } = "";

	public string TransparencyColor { get; set; } = "";

	/// <summary>
	/// Per-tile property overrides keyed by tile id.
	/// Each dictionary maps a property name to a string value.
	/// </summary>
	public Dictionary<int, Dictionary<string, string>> TileProperties { get; set; } = new();

	/// <summary>
	/// Animated tile frames. Key = base tile id, value = list of frames.
	/// </summary>
	public Dictionary<int, List<TileAnimationFrame>> AnimatedTiles { get; set; } = new();
}

/// <summary>One frame in an animated tile sequence.</summary>
public struct TileAnimationFrame
{
	/// <summary>
	/// Tile shown for this frame, held for DurationMs milliseconds.
	/// </summary>
	public int TileId { get; set; }

	public int DurationMs { get; set; }
}
