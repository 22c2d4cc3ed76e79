/*
 * Three byte-valued taste judgments, where Normal is zero and the default.
 */
namespace BattleEngine.Core.Types;

public enum TasteJudge : byte
{
    Normal,
    Like,
    Dislike
}
