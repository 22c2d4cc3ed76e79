/*
 * Byte visual slots 0 to 6 with Count at 7, and Error at 255, which lies outside that range.
 */
namespace BattleEngine.Core.Types;

public enum VisualPosition : byte
{
    Near1 = 0,
    Far1 = 1,
    Near2 = 2,
    Far2 = 3,
    Near3 = 4,
    Far3 = 5,
    Near4 = 6,
    Count = 7,
    Error = 255
}
