/*
 * A two-way answer where Yes is 0 and No is 1.
 */
namespace BattleEngine.Core.Types
{
    public enum BattleYesNo : int
    {
        Yes = 0,
        No,
    }
}
