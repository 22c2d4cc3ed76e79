/*
 * Byte constants for position counts; as const values, they are compiled into their callers.
 */
namespace BattleEngine.Core.Types;

public static class PositionConstants
{
    public const byte PositionCount = 5;
    public const byte MaxActivePositions = 6;
    public const byte DoublePositionCount = 4;
}
