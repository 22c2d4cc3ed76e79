/*
 * Three byte-valued ailment overwrite modes, with Cant as the zero default.
 */
namespace BattleEngine.Core.Types;

public enum SickOverwriteMode : byte
{
    Cant,
    PokeSick,
    Strong,
}
