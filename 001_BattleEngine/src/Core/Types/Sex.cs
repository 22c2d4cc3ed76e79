/*
 * Byte-valued sexes 0 to 2, followed by Count (3), which gives their number.
 */
namespace BattleEngine.Core.Types;

public enum Sex : byte
{
    Male = 0,
    Female = 1,
    Unknown = 2,
    Count = 3,
}
