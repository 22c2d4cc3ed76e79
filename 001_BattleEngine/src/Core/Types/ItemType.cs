/*
 * Byte-valued item categories in declared order, ending with None at 10.
 */
namespace BattleEngine.Core.Types;

public enum ItemType : byte
{
    Pocket,
    Drug,
    Equip,
    Normal,
    Battle,
    Ball,
    Mail,
    Waza,
    Nuts,
    Event,
    None
}
