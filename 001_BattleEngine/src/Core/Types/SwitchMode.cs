/*
 * Byte-valued switch modes, with Max (2) after Replacement and Tournament.
 */
namespace BattleEngine.Core.Types;

public enum SwitchMode : byte
{
    Replacement,
    Tournament,
    Max
}
