namespace TorvaNo.Battle3D;

/// <summary>
/// Interpolation modes for animated values.
/// </summary>
public enum InterpMode
{
    /// <summary>
    /// Values follow declaration order with Linear as 0, so reordering remaps them.
    /// </summary>
    Linear,
    Fast,
    Slow,
    Sine
}
