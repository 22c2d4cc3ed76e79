namespace BattleEngine.Core.Types
{
    /// <summary>
    /// Multiplicative type-matchup affinity, from 0 and 1/64 up to 64×.
    /// </summary>
    public enum BattleTypeAffinity : byte
    {
        /// <summary>Value 0</summary>
        Times0 = 0,
        /// <summary>Value 1/64</summary>
        Times1_64,
        /// <summary>Value 1/32</summary>
        Times1_32,
        /// <summary>Value 1/16</summary>
        Times1_16,
        /// <summary>Value 1/8</summary>
        Times1_8,
        /// <summary>Value 1/4</summary>
        Times1_4,
        /// <summary>Value 1/2</summary>
        Times1_2,
        /// <summary>Value 1</summary>
        Times1,
        /// <summary>Value 2</summary>
        Times2,
        /// <summary>Value 4</summary>
        Times4,
        /// <summary>Value 8</summary>
        Times8,
        /// <summary>Value 16</summary>
        Times16,
        /// <summary>Value 32</summary>
        Times32,
        /// <summary>Value 64</summary>
        Times64,
        /// <summary>Maximum value</summary>
        Max,
        /// <summary>Clear value</summary>
        Null = Max,
        // Names the handlers use.
        SAME = Times1,
        Effective2 = Times2,
        Grate = Times1,
    }

    /// <summary>
    /// Verdict the UI surfaces for a move's type matchup. Decoupled from the
    /// exact ratio — `Advantage` means "super effective" regardless of whether
    /// it landed at ×2 or ×4.
    /// </summary>
    public enum BattleTypeAffinityAbout : byte
    {
        /// <summary>
        /// Zero means no verdict was shown.
        /// </summary>
        None = 0,
        Normal,
        Advantage,
        Disadvantage,
    }
}
