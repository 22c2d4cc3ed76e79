namespace BattleEngine.Core.Types
{
    public enum BattleStringType : int
    {
        /// <summary>
        /// Null is 0, so an unset field reads as no string.
        /// </summary>
        Null = 0,
        Std,
        Set,
        Move,
        YesNo,
        Max,
    }
}
