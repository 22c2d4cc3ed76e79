/*
 * Byte-valued survive causes with explicit values, from None 0 through Friendship 5.
 */
namespace BattleEngine.Core.Types;

public enum SurviveCause : byte
{
    None = 0x0,
    EndureMove = 0x1,
    MaliciousMoonsault = 0x2,
    SashItem = 0x3,
    AbilityDefender = 0x4,
    Friendship = 0x5
}
