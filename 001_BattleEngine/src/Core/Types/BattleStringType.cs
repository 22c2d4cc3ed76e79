namespace BattleEngine.Core.Types
{
    public enum BattleStringType : int
    {
        /// <summary>
        /// Null is 0, so an unset field reads as no string.
        /// </summary>
        Null = 0,
        /// <summary>No message: the same value as Null.</summary>
        NoMsg = Null,
        Std,
        Set,
        Move,
        YesNo,
        Max,
    }
}
