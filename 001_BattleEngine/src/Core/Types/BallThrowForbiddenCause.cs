namespace BattleEngine.Core.Types
{
    /// <summary>
    /// Reason a Poke Ball throw is forbidden.
    /// </summary>
    public enum BallThrowForbiddenCause : byte
    {
        /// <summary>Battle is against a trainer.</summary>
        VsTrainer = 0,
        /// <summary>
        /// Count is the number of causes and must stay last for arrays indexed by cause.
        /// </summary>
        LevelCap,

        Count,
    }
}
