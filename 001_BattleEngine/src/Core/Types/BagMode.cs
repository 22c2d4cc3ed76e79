namespace BattleEngine.Core.Types
{
    /// <summary>
    /// Bag/item usage mode.
    /// </summary>
    public enum BagMode : int
    {
        /// <summary>
        /// Normal is 0 and is the default for an unset field.
        /// </summary>
        Normal,
        CaptureDemo,
        DreamCatch,
    }
}
