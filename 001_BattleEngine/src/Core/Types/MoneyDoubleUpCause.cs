/*
 * Byte-valued money doubling causes, with Max (2) after Standard and Extra.
 */
namespace BattleEngine.Core.Types;

public enum MoneyDoubleUpCause : byte
{
    Standard,
    Extra,
    Max
}
