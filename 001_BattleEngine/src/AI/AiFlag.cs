using System;

namespace BattleEngine.AI;

/// <summary>AI flag bitmask (legacy BTL_AI_FLAG).</summary>
[Flags]
public enum AiFlag : ushort
{
    /// <summary>
    /// Each member is a single bit, so flags can be combined.
    /// </summary>
    Allowance = 0x0001,
    Basic = 0x0002,
    Double = 0x0004,
    Expert = 0x0008,
    Strong = 0x0010,
    Item = 0x0020,
    Pokechange = 0x0040,
}

/// <summary>Flag count constant.</summary>
public static class AiFlagConstants
{
    /// <summary>
    /// Equals the member count of AiFlag; keep it in step when a flag is added.
    /// </summary>
    public const int Max = 7;
}
