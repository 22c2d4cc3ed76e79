/*
 * Five byte-valued tastes numbered 0 to 4, followed by Max (5) as their count.
 */
namespace BattleEngine.Core.Types;

public enum Taste : byte
{
    Karai,
    Sibui,
    Amai,
    Nigai,
    Suppai,
    Max
}
