/*
 * Easing curves that reshape progress t before it is used in float or vector lerps, plus a helper
 * that halves how far a scale strays from 1.
 */
using Godot;

namespace TorvaNo.Battle3D;

public enum InterpMode { Linear, Fast, Slow, Sine }

public static class Interpolation
{
    /// <summary>
    /// At t = 0.5, Fast gives 0.75, Slow gives 0.25 and Sine gives 0.5; t is not clamped, and
    /// unknown modes fall back to linear.
    /// </summary>
    public static float Evaluate(float t, InterpMode mode) => mode switch
    {
        InterpMode.Linear => t,
        InterpMode.Fast => 1f - (1f - t) * (1f - t),
        InterpMode.Slow => t * t,
        InterpMode.Sine => (1f - Mathf.Cos(t * Mathf.Pi)) * 0.5f,
        _ => t
    };

    public static float Lerp(float from, float to, float t, InterpMode mode) =>
        Mathf.Lerp(from, to, Evaluate(t, mode));

    public static Vector3 Lerp(Vector3 from, Vector3 to, float t, InterpMode mode) =>
        from.Lerp(to, Evaluate(t, mode));

    /// <summary>Dampened scale: (scale-1)*0.5+1 — halves deviation from 1.0.</summary>
    public static float DampenScale(float scale) => (scale - 1f) * 0.5f + 1f;

    /// <summary>
    /// Works per component; for example, (2,1,0) becomes (1.5,1,0.5).
    /// </summary>
    public static Vector3 DampenScale(Vector3 scale) =>
        new(DampenScale(scale.X), DampenScale(scale.Y), DampenScale(scale.Z));
}
