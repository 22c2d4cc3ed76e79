/*
 * Kinds of opponent numbered 0..4 explicitly, with Max (5) counting them.
 */
namespace BattleEngine.Core.Types
{
    public enum BattleCompetitor : int
    {
        Wild = 0,
        Trainer = 1,
        BattleFacility = 2,
        Communication = 3,
        CaptureDemo = 4,

        Max = 5,
    }
}
