/*
 * Four byte-valued seasons, from Spring (0) through Winter (3).
 */
namespace BattleEngine.Core.Types;

public enum Season : byte
{
    Spring,
    Summer,
    Autumn,
    Winter,
}
