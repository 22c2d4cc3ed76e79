/*
 * Byte-valued damage types, with None at zero, then Physic 1 and Special 2.
 */
namespace BattleEngine.Core.Types;

public enum WazaDamageType : byte
{
    None,
    Physic,
    Special
}
