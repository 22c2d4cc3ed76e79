
namespace BattleEngine.AI;

/// <summary>Strong AI does not require preloaded sequence data.</summary>
public class BattleAiStrong : BattleAiWaza
{
    public BattleAiStrong(BattleRandom random) : base(random) { }
    /// <summary>
    /// Every move scores SCORE_DISCOURAGE, so all candidates tie and the pick is random.
    /// </summary>
    protected override int CalculateScore(byte attackerID, byte targetID, Core.Types.WazaNo waza)
    {
        SetScore(SCORE_DISCOURAGE);
        return GetScore();
    }
}
