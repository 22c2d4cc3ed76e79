/*
 * Wild-battle outcomes 0..4, including Capture, with Max (5) counting them.
 */
namespace BattleEngine.Core.Types
{
    public enum BattleResultWild : int
    {
        Lose = 0,
        Win = 1,
        Run = 2,
        RunEnemy = 3,
        Capture = 4,

        Max = 5,
    }
}
