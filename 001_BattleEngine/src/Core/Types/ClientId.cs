/*
 * Fixed client numbers 0..3, matching the standalone client slot constants.
 */
namespace BattleEngine.Core.Types
{
    public enum ClientId : int
    {
        Player = 0,
        Enemy1 = 1,
        Partner = 2,
        Enemy2 = 3,
    }
}
