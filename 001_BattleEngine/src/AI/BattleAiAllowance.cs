/*
 * Scores every move at SCORE_DISCOURAGE, so all candidates tie and BattleAiWaza's random tie-break
 * picks one.
 */
using BattleEngine.Core.Types;

namespace BattleEngine.AI;

public class BattleAiAllowance : BattleAiWaza
{
    public BattleAiAllowance(BattleRandom random) : base(random) { }
    protected override int CalculateScore(byte attackerID, byte targetID, WazaNo waza)
    {
        SetScore(SCORE_DISCOURAGE);
        return GetScore();
    }
}
