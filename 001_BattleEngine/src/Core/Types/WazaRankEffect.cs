namespace BattleEngine.Core.Types;

/// <summary>
/// Which rank a move or effect changes. Attack through Evasion have the values of the rank ids of
/// ValueID (AttackRank .. AvoidRatio), so a cast converts one to the other.
/// </summary>
public enum WazaRankEffect : byte
{
    None = 0,
    Attack = 1,
    Defense = 2,
    SpAttack = 3,
    SpDefense = 4,
    Speed = 5,
    Accuracy = 6,
    Evasion = 7,
    /// <summary>Attack, Defense, SpAttack, SpDefense and Speed together.</summary>
    AllStats = 8,
    /// <summary>The critical-hit rank (kept apart from the ValueID ranks).</summary>
    CriticalRate = 9,

    Defence = Defense,
    SpDefence = SpDefense,
}
