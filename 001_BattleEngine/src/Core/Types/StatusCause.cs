/*
 * Byte-valued status causes, from Other (0) through MoveEffectStatus (5).
 */
namespace BattleEngine.Core.Types;

public enum StatusCause : byte
{
    Other,
    AbilityContactCounter,
    Barricade,
    PerishBody,
    ToxicSpikes,
    MoveEffectStatus,
}
