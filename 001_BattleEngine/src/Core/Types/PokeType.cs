/*
 * Byte type codes 0x0 to 0x11 in a fixed order; Null at 0x12 equals the count of members before it
 * (18).
 */
namespace BattleEngine.Core.Types;

public enum PokeType : byte
{
    Normal = 0x0,
    Fighting = 0x1,
    Flying = 0x2,
    Poison = 0x3,
    Ground = 0x4,
    Rock = 0x5,
    Bug = 0x6,
    Ghost = 0x7,
    Steel = 0x8,
    Fire = 0x9,
    Water = 0xA,
    Grass = 0xB,
    Electric = 0xC,
    Psychic = 0xD,
    Ice = 0xE,
    Dragon = 0xF,
    Dark = 0x10,
    Fairy = 0x11,
    Null = 0x12,
}
