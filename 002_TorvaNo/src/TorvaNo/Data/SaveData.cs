/*
 * Save-slot record holding player data, map and tile position, facing, and play time in seconds,
 * since PlayerData itself does not serialize PlayTime.
 */
namespace TorvaNo.Data;

public class SaveData
{
	public int Version { get; set; } = 1;
	public PlayerData Player { get; set; } = new();
	public int MapX { get; set; }
	public int MapY { get; set; }
	public int TileX { get; set; }
	public int TileY { get; set; }
	public string Facing { get; set; } = "Down";
	public double PlayTimeSeconds { get; set; }
}
