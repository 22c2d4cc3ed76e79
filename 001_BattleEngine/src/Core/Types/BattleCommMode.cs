namespace BattleEngine.Core.Types
{
    /// <summary>
    /// Communication mode used during battle.
    /// </summary>
    public enum BattleCommMode : byte
    {
        /// <summary>
        /// Zero means no communication, so it is the default for an unset mode.
        /// </summary>
        None = 0,
        Wireless,
        WiFi,
        InfraRed,
        /// <summary>A link battle that allows doubles only.</summary>
        DoubleOnly,
    }
}
