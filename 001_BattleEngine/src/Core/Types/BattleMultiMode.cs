namespace BattleEngine.Core.Types
{
    /// <summary>
    /// Multi-battle participant control mode.
    /// </summary>
    public enum BattleMultiMode : byte
    {
        /// <summary>
        /// Zero means this is not a multi battle.
        /// </summary>
        None = 0,
        PlayerPlayerVsPlayerPlayer,
        PlayerPlayerVsAiAi,
        PlayerAiVsAiAi,
        PlayerVsAiAi,
        PlayerAiVsAi,
        /// <summary>No multi battle: one trainer a side.</summary>
        Single = None,
    }
}
