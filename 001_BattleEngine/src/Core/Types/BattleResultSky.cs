/*
 * Three outcomes numbered 0..2, with Max (3) counting them.
 */
namespace BattleEngine.Core.Types
{
    public enum BattleResultSky : int
    {
        Lose = 0,
        LoseNotGameover = 1,
        Win = 2,
        Max = 3,
    }
}
