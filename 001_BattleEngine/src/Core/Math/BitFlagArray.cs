namespace BattleEngine.Core.Math;

/// <summary>
/// Flags kept as bits in a byte array: flag n is bit (n % 8) of byte n / 8.
/// </summary>
public static class BitFlagArray
{
    /// <summary>Clears the first size bytes (every flag off).</summary>
    public static void Construct(byte[] flags, byte size)
    {
        int n = System.Math.Min(size, flags.Length);
        System.Array.Clear(flags, 0, n);
    }

    public static void Set(byte[] flags, uint flag)
    {
        uint idx = flag / 8;
        if (idx < flags.Length) flags[idx] |= (byte)(1 << (int)(flag % 8));
    }

    /// <summary>True when the flag is on; a flag beyond the array is off.</summary>
    public static bool Check(byte[] flags, uint flag)
    {
        uint idx = flag / 8;
        return idx < flags.Length && (flags[idx] & (1 << (int)(flag % 8))) != 0;
    }
}
