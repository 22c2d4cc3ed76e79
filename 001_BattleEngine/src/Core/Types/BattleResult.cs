/*
 * Battle outcomes 0..6 with Max at 7; LoseNotGameoverForSky sits at 8, beyond Max.
 */
namespace BattleEngine.Core.Types
{
    public enum BattleResult : int
    {
        Lose = 0,
        Win = 1,
        Draw = 2,
        Run = 3,
        RunEnemy = 4,
        CommError = 5,
        ForceQuit = 6,
        Max = 7,
        LoseNotGameoverForSky = 8,
    }
}
