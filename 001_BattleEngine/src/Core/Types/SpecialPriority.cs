/*
 * Three byte-valued levels in ascending order: Low 0, Default 1, High 2.
 */
namespace BattleEngine.Core.Types;

public enum SpecialPriority : byte
{
    Low,
    Default,
    High,
}
