/*
 * Byte-sized cause of a terrain change: Other (0) or OnBattleStart (1).
 */
namespace BattleEngine.Core.Types
{
    public enum ChangeTerrainCause : byte
    {
        Other = 0,
        OnBattleStart,
    }
}
