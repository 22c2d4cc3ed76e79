/*
 * Signed fixed-point number held in an int with 12 fraction bits, so raw 4096 is 1.0. Conversions
 * from floating point round half away from zero, and multiplication stays in integer arithmetic.
 * Division, reciprocal square root and power convert to floating point and back.
 */
using System;
using System.Buffers;
namespace BattleEngine.Core.Math;

public readonly record struct Fx32(int Raw)
{
    public const int IntSize = 19;
    public const int DecSize = 12;
    public const int Shift = 12;
    public const int DecMask = 0x0fff;

    public static readonly Fx32 Zero = new(0);
    public static readonly Fx32 One = new(4096);

    public static Fx32 FromDouble(double x)
    {
        // Adding or subtracting a half before truncation rounds away from zero: 0.3 gives 1228.8 +
        // 0.5 = 1229.3, truncated to raw 1229, and -0.3 gives -1229.
        if (x > 0)
            return new Fx32((int)(x * 4096 + 0.5));
        else
            return new Fx32((int)(x * 4096 - 0.5));
    }

    public static Fx32 FromFloat(float x)
    {
        if (x > 0)
            return new Fx32((int)(x * 4096 + 0.5f));
        else
            return new Fx32((int)(x * 4096 - 0.5f));
    }

    public double ToDouble()
    {
        // The shift floors, so for raw -2048 whole is -1 and the masked fraction 2048 adds 0.5,
        // giving -0.5.
        int dec = Raw & DecMask;
        double whole = Raw >> Shift;
        double part = (dec != 0) ? dec / 4096.0 : 0;
        return whole + part;
    }

    public int Whole() => Raw >> Shift;

    // ----------------- Multiplication / Division -----------------
    public static Fx32 Mul(Fx32 a, Fx32 b)
    {
        long mul = (long)a.Raw * b.Raw;
        // Adding 2048, half of one unit, rounds the 64-bit product to nearest before the 12 extra
        // fraction bits are dropped.
        return new Fx32((int)((mul + 2048) >> Shift));
    }

    public static Fx32 Div(Fx32 numer, Fx32 denom)
    {
        double val1 = numer.ToDouble();
        double val2 = denom.ToDouble();
        if (val2 == 0)
            return Zero;
        double result = val1 / val2;
        return FromDouble(result);
    }

    // ----------------- Square Root / Power -----------------
    /// <summary>
    /// 逆数平方根
    /// </summary>
    public static Fx32 ReciprocalSqrt(Fx32 val)
    {
        float val1 = (float)val.ToDouble();
        val1 = MathF.Sqrt(val1);
        val1 = 1.0f / val1;
        return FromFloat(val1);
    }

    public static Fx32 Pow(Fx32 val1, Fx32 val2)
    {
        float val = (float)val1.ToDouble();
        float exp = (float)val2.ToDouble();
        float result = MathF.Pow(val, exp);
        return FromFloat(result);
    }
}
