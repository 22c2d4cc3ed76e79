using System;

namespace BattleEngine.Core.Types
{
    /// <summary>
    /// Battle rule format.
    /// </summary>
    public enum BattleRule : int
    {
        /// <summary>
        /// Single is 0, the default rule.
        /// </summary>
        Single = 0,
        Double,
        SINGLE = Single,
    }
}
