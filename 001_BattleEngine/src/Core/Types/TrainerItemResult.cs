/*
 * Byte-valued results of trainer item use: Normal 0, Escape 1, Captured 2.
 */
namespace BattleEngine.Core.Types;

public enum TrainerItemResult : byte
{
    Normal,
    Escape,
    Captured,
}
