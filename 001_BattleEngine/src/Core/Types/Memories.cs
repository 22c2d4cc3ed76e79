namespace BattleEngine.Core.Types;

/// <summary>
/// Indices run from zero in declaration order, so inserting a member renumbers every later memory
/// slot.
/// </summary>
public enum Memories : byte
{
    EggTakenYear,          // Year when egg was taken
    EggTakenMonth,         // Month when egg was taken
    EggTakenDay,           // Day when egg was taken
    EggTakenPlace,         // Location where egg was taken
    FirstContactYear,
    FirstContactMonth,
    FirstContactDay,
    FirstContactPlace,
    CapturedBall,
    CapturedLevel,
    LevelWithParent,
    CodeWithParent,
    DataWithParent,
    FeelWithParent,
    LevelWithOthers,
    CodeWithOthers,
    DataWithOthers,
    FeelWithOthers
}
