/*
 * Data record pairing a level with a numeric move id.
 */
namespace TorvaNo.Data;

public class LevelUpMove
{
    public int Level { get; set; }
    public int MoveId { get; set; }
}
