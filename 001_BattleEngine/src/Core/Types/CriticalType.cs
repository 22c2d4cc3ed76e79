namespace BattleEngine.Core.Types
{
    /// <summary>
    /// Critical hit level.
    /// </summary>
    public enum CriticalType : byte
    {
        /// <summary>
        /// Zero means no critical hit.
        /// </summary>
        None = 0,
        Normal,
        Friendship,
    }
}
