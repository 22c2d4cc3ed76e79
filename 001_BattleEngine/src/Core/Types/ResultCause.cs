/*
 * Byte-valued battle result causes, with Other at zero and TurnOver at 3.
 */
namespace BattleEngine.Core.Types;

public enum ResultCause : byte
{
    Other,
    AllFainted,
    TimeOver,
    TurnOver
}
