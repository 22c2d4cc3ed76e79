// Stand-in for the Godot engine: the math structs and Mathf, computed for real.
using System;

namespace Godot;

public static class Mathf
{
    public const float Pi = MathF.PI;
    public const float Tau = MathF.PI * 2f;
    /// <summary>
    /// Stands in for Godot's public Mathf.IsEqualApprox, which this stub declares internal; the
    /// tolerance is relative (1e-5 times |a|) but never below 1e-5, so for a = 1000 the values must
    /// differ by less than 0.01.
    /// </summary>
    public static float Clamp(float value, float min, float max) => value < min ? min : (value > max ? max : value);
    public static float Sin(float s) => MathF.Sin(s);
    public static float Cos(float s) => MathF.Cos(s);
    public static float Abs(float s) => MathF.Abs(s);
    public static float Lerp(float from, float to, float weight) => from + (to - from) * weight;
    public static float Max(float a, float b) => a > b ? a : b;
    public static int Max(int a, int b) => a > b ? a : b;
    public static float Min(float a, float b) => a < b ? a : b;
    public static int Min(int a, int b) => a < b ? a : b;
    public static float LinearToDb(float linear) => MathF.Log(linear) * 8.6858896380650365530225783783321f;
    public static float Atan2(float y, float x) => MathF.Atan2(y, x);
    public static float DegToRad(float deg) => deg * (Pi / 180f);
    public static float RadToDeg(float rad) => rad * (180f / Pi);
    public static int FloorToInt(float s) => (int)MathF.Floor(s);
    public static int RoundToInt(float s) => (int)MathF.Round(s, MidpointRounding.AwayFromZero);
    public static float Sqrt(float s) => MathF.Sqrt(s);
    public static float MoveToward(float from, float to, float delta) =>
        MathF.Abs(to - from) <= delta ? to : from + MathF.Sign(to - from) * delta;
    internal static bool IsEqualApprox(float a, float b) => a == b || MathF.Abs(a - b) < MathF.Max(1e-5f * MathF.Abs(a), 1e-5f);
}

public struct Vector2 : IEquatable<Vector2>
{
    public float X, Y;
    public Vector2(float x, float y) { X = x; Y = y; }
    public static Vector2 Zero => new(0, 0);
    public static Vector2 One => new(1, 1);
    public static Vector2 Up => new(0, -1);
    public float Length() => MathF.Sqrt(X * X + Y * Y);
    public Vector2 Normalized() { float l = Length(); return l == 0 ? Zero : new Vector2(X / l, Y / l); }
    public float DistanceTo(Vector2 to) => (to - this).Length();
    public Vector2 Lerp(Vector2 to, float weight) => new(Mathf.Lerp(X, to.X, weight), Mathf.Lerp(Y, to.Y, weight));
    public static Vector2 operator +(Vector2 a, Vector2 b) => new(a.X + b.X, a.Y + b.Y);
    public static Vector2 operator -(Vector2 a, Vector2 b) => new(a.X - b.X, a.Y - b.Y);
    public static Vector2 operator *(Vector2 a, float s) => new(a.X * s, a.Y * s);
    public static Vector2 operator /(Vector2 a, float s) => new(a.X / s, a.Y / s);
    public static bool operator ==(Vector2 a, Vector2 b) => a.X == b.X && a.Y == b.Y;
    public static bool operator !=(Vector2 a, Vector2 b) => !(a == b);
    public bool Equals(Vector2 other) => this == other;
    public override bool Equals(object obj) => obj is Vector2 v && this == v;
    public override int GetHashCode() => HashCode.Combine(X, Y);
    public override string ToString() => $"({X}, {Y})";
}

public struct Vector2I : IEquatable<Vector2I>
{
    public int X, Y;
    public Vector2I(int x, int y) { X = x; Y = y; }
    public static Vector2I Zero => new(0, 0);
    public static Vector2I Up => new(0, -1);
    public static Vector2I Down => new(0, 1);
    public static Vector2I Left => new(-1, 0);
    public static Vector2I Right => new(1, 0);
    public static Vector2I operator +(Vector2I a, Vector2I b) => new(a.X + b.X, a.Y + b.Y);
    public static Vector2I operator -(Vector2I a, Vector2I b) => new(a.X - b.X, a.Y - b.Y);
    public static Vector2I operator -(Vector2I a) => new(-a.X, -a.Y);
    public static Vector2I operator *(Vector2I a, int s) => new(a.X * s, a.Y * s);
    public static bool operator ==(Vector2I a, Vector2I b) => a.X == b.X && a.Y == b.Y;
    public static bool operator !=(Vector2I a, Vector2I b) => !(a == b);
    public bool Equals(Vector2I other) => this == other;
    public override bool Equals(object obj) => obj is Vector2I v && this == v;
    public override int GetHashCode() => HashCode.Combine(X, Y);
    public override string ToString() => $"({X}, {Y})";
}

public struct Vector3 : IEquatable<Vector3>
{
    public float X, Y, Z;
    public Vector3(float x, float y, float z) { X = x; Y = y; Z = z; }
    public static Vector3 Zero => new(0, 0, 0);
    public static Vector3 One => new(1, 1, 1);
    public static Vector3 Up => new(0, 1, 0);
    public static Vector3 Right => new(1, 0, 0);
    public static Vector3 Back => new(0, 0, 1);
    public float Length() => MathF.Sqrt(X * X + Y * Y + Z * Z);
    public float LengthSquared() => X * X + Y * Y + Z * Z;
    public Vector3 Normalized() { float l = Length(); return l == 0 ? Zero : new Vector3(X / l, Y / l, Z / l); }
    public Vector3 Lerp(Vector3 to, float weight) => new(Mathf.Lerp(X, to.X, weight), Mathf.Lerp(Y, to.Y, weight), Mathf.Lerp(Z, to.Z, weight));
    /// <summary>
    /// Internal here, while Godot's Vector3.Cross is public; the component order gives the
    /// right-handed cross product, so Right.Cross(Up) yields Back, (0, 0, 1).
    /// </summary>
    internal Vector3 Cross(Vector3 b) => new(Y * b.Z - Z * b.Y, Z * b.X - X * b.Z, X * b.Y - Y * b.X);
    public bool IsEqualApprox(Vector3 to) => Mathf.IsEqualApprox(X, to.X) && Mathf.IsEqualApprox(Y, to.Y) && Mathf.IsEqualApprox(Z, to.Z);
    public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
    public static Vector3 operator -(Vector3 a) => new(-a.X, -a.Y, -a.Z);
    public static Vector3 operator *(Vector3 a, float s) => new(a.X * s, a.Y * s, a.Z * s);
    public static bool operator ==(Vector3 a, Vector3 b) => a.X == b.X && a.Y == b.Y && a.Z == b.Z;
    public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
    public bool Equals(Vector3 other) => this == other;
    public override bool Equals(object obj) => obj is Vector3 v && this == v;
    public override int GetHashCode() => HashCode.Combine(X, Y, Z);
    public override string ToString() => $"({X}, {Y}, {Z})";
}

public struct Color : IEquatable<Color>
{
    public float R, G, B, A;
    public Color(float r, float g, float b, float a = 1f) { R = r; G = g; B = b; A = a; }
    public Color(Color c, float a) { R = c.R; G = c.G; B = c.B; A = a; }
    public Color Lerp(Color to, float weight) =>
        new(Mathf.Lerp(R, to.R, weight), Mathf.Lerp(G, to.G, weight), Mathf.Lerp(B, to.B, weight), Mathf.Lerp(A, to.A, weight));
    public static Color Color8(byte r8, byte g8, byte b8, byte a8 = 255) => new(r8 / 255f, g8 / 255f, b8 / 255f, a8 / 255f);
    /// <summary>
    /// Internal and read-only here, returning a byte clamped to 0–255, unlike Godot's public R8,
    /// G8, B8 and A8, which are settable ints that are not clamped; 0.5 gives round(127.5) = 128.
    /// </summary>
    internal byte R8 => ToByte(R);
    internal byte G8 => ToByte(G);
    internal byte B8 => ToByte(B);
    internal byte A8 => ToByte(A);
    private static byte ToByte(float v) => (byte)Math.Clamp((int)MathF.Round(v * 255f), 0, 255);
    public static bool operator ==(Color a, Color b) => a.R == b.R && a.G == b.G && a.B == b.B && a.A == b.A;
    public static bool operator !=(Color a, Color b) => !(a == b);
    public bool Equals(Color other) => this == other;
    public override bool Equals(object obj) => obj is Color c && this == c;
    public override int GetHashCode() => HashCode.Combine(R, G, B, A);
    public override string ToString() => $"({R}, {G}, {B}, {A})";
}

public static class Colors
{
    public static Color White => new(1, 1, 1, 1);
    public static Color Black => new(0, 0, 0, 1);
    public static Color Red => new(1, 0, 0, 1);
}

public struct Rect2
{
    public Vector2 Position, Size;
    public Rect2(float x, float y, float width, float height) { Position = new Vector2(x, y); Size = new Vector2(width, height); }
    public Rect2(Vector2 position, Vector2 size) { Position = position; Size = size; }
    public override string ToString() => $"[P: {Position}, S: {Size}]";
}

public struct Rect2I
{
    public Vector2I Position, Size;
    public Rect2I(int x, int y, int width, int height) { Position = new Vector2I(x, y); Size = new Vector2I(width, height); }
    public Rect2I(Vector2I position, Vector2I size) { Position = position; Size = size; }
    public override string ToString() => $"[P: {Position}, S: {Size}]";
}

/// <summary>3x3 matrix held as its three columns (X, Y, Z), as Godot's C# Basis.</summary>
public struct Basis
{
    public Vector3 X, Y, Z;
    internal Basis(Vector3 column0, Vector3 column1, Vector3 column2) { X = column0; Y = column1; Z = column2; }
    /// <summary>Rotation of <paramref name="angle"/> radians around <paramref name="axis"/> (Rodrigues).</summary>
    public Basis(Vector3 axis, float angle)
    {
        axis = axis.Normalized();
        float c = MathF.Cos(angle), s = MathF.Sin(angle), t = 1 - c;
        float x = axis.X, y = axis.Y, z = axis.Z;
        X = new Vector3(t * x * x + c, t * x * y + s * z, t * x * z - s * y);
        Y = new Vector3(t * x * y - s * z, t * y * y + c, t * y * z + s * x);
        Z = new Vector3(t * x * z + s * y, t * y * z - s * x, t * z * z + c);
    }
    public static Basis Identity => new(new Vector3(1, 0, 0), new Vector3(0, 1, 0), new Vector3(0, 0, 1));
    /// <summary>
    /// Takes the row first and the column second, unlike Godot's public Basis indexer, which takes
    /// the column first; this[1, 2] reads the Y component of column Z.
    /// </summary>
    internal float this[int row, int col] => (col == 0 ? X : col == 1 ? Y : Z) is var v ? (row == 0 ? v.X : row == 1 ? v.Y : v.Z) : 0;
    public static Vector3 operator *(Basis b, Vector3 v) => b.X * v.X + b.Y * v.Y + b.Z * v.Z;
    public static Basis operator *(Basis a, Basis b) => new(a * b.X, a * b.Y, a * b.Z);
    /// <summary>
    /// Scales each column, which is a local scale equal to this times diag(s), unlike Godot's
    /// Basis.Scaled, which scales the rows.
    /// </summary>
    internal Basis Scaled(Vector3 s) => new(X * s.X, Y * s.Y, Z * s.Z);

    /// <summary>Rotation from Euler angles in Godot's default YXZ order.</summary>
    internal static Basis FromEuler(Vector3 e) =>
        new Basis(new Vector3(0, 1, 0), e.Y) * new Basis(new Vector3(1, 0, 0), e.X) * new Basis(new Vector3(0, 0, 1), e.Z);

    /// <summary>Euler angles (YXZ order) of an orthonormal basis.</summary>
    internal Vector3 GetEuler()
    {
        // The ±1e-6 bounds catch gimbal lock, where X is ±90° and the Z angle is folded into Y.
        float m12 = this[1, 2];
        if (m12 < 1f - 1e-6f)
        {
            if (m12 > -1f + 1e-6f)
                return new Vector3(MathF.Asin(-m12), MathF.Atan2(this[0, 2], this[2, 2]), MathF.Atan2(this[1, 0], this[1, 1]));
            return new Vector3(Mathf.Pi * 0.5f, MathF.Atan2(this[0, 1], this[0, 0]), 0);
        }
        return new Vector3(-Mathf.Pi * 0.5f, -MathF.Atan2(this[0, 1], this[0, 0]), 0);
    }
}

public struct Aabb
{
    public Vector3 Position, Size;
    public Aabb(Vector3 position, Vector3 size) { Position = position; Size = size; }
}
