/*
 * Four byte-valued message speeds, from Slow (0) to SuperFast (3).
 */
namespace BattleEngine.Core.Types;

public enum MessageSpeed : byte
{
    Slow,
    Normal,
    Fast,
    SuperFast
}
