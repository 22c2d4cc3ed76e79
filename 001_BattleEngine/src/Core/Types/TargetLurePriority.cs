/*
 * Byte-valued lure priorities, with None at zero and Move2 last at 3.
 */
namespace BattleEngine.Core.Types;

public enum TargetLurePriority : byte
{
    None,
    Ability,
    Move1,
    Move2
}
