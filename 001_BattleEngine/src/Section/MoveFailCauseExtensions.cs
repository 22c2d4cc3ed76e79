/*
 * Adds a check for whether a move failure cause is set.
 */
using BattleEngine.Core.Types;

namespace BattleEngine.Section;

public static class MoveFailCauseExtensions
{
    /// <summary>失敗の理由があるか（None 以外）</summary>
    public static bool HasValue(this MoveFailCause cause) => cause != MoveFailCause.None;
}
