/*
 * Holds a header's main and sub version numbers and its maximum frame count as a value-equality
 * record.
 */
using System.Numerics;
using TorvaNo.Battle3D;

namespace TorvaNo.Battle3D;
public record BseqHeader(int MainVersion, int SubVersion, int MaxFrameCount)
{
    /// <summary>
    /// These explicit init properties replace the generated positional ones and take their values
    /// from the constructor parameters.
    /// </summary>
    public int MainVersion { get; init; } = MainVersion;
    public int SubVersion { get; init; } = SubVersion;
    public int MaxFrameCount { get; init; } = MaxFrameCount;
}
