namespace BattleEngine.Core.Types;

/// <summary>
/// A creature's types: two own types and one added type (TypeEx). A single-typed creature has the
/// same type twice; PokeType.Null means "none". Raw packs the three into a ushort, five bits each
/// (Type1 low, Type2 middle, TypeEx high), for server commands and serialization.
/// </summary>
public readonly struct PokeTypePair : System.IEquatable<PokeTypePair>
{
    private const int Bits = 5;
    private const ushort Mask = 0x1F;

    public readonly PokeType Type1;
    public readonly PokeType Type2;
    public readonly PokeType TypeEx;

    private PokeTypePair(PokeType type1, PokeType type2, PokeType typeEx)
    {
        Type1 = type1;
        Type2 = type2;
        TypeEx = typeEx;
    }

    public static PokeTypePair Make(PokeType type1, PokeType type2, PokeType typeEx = PokeType.Null)
    {
        // A missing second type repeats the first.
        if (type2 == PokeType.Null) type2 = type1;
        return new PokeTypePair(type1, type2, typeEx);
    }

    public static PokeTypePair MakePure(PokeType type) => new PokeTypePair(type, type, PokeType.Null);

    public ushort Raw => (ushort)((byte)Type1 | ((byte)Type2 << Bits) | ((byte)TypeEx << (Bits * 2)));

    public static PokeTypePair FromRaw(ushort raw) =>
        new PokeTypePair((PokeType)(raw & Mask), (PokeType)((raw >> Bits) & Mask), (PokeType)((raw >> (Bits * 2)) & Mask));

    /// <summary>The pair with every own type equal to from set to to (the added type stays).</summary>
    public PokeTypePair Replace(PokeType from, PokeType to) =>
        new PokeTypePair(Type1 == from ? to : Type1, Type2 == from ? to : Type2, TypeEx);

    /// <summary>True when the creature has the type, the added type included. Null never matches.</summary>
    public bool IsMatch(PokeType type) =>
        type != PokeType.Null && (Type1 == type || Type2 == type || TypeEx == type);

    /// <summary>One own type (and, when withExType, no added type).</summary>
    public bool IsPure(bool withExType) => Type1 == Type2 && (!withExType || TypeEx == PokeType.Null);

    /// <summary>False once every type is gone (e.g. after Burn Up on a pure Fire type).</summary>
    public bool IsAnyTypeExist() => Type1 != PokeType.Null || Type2 != PokeType.Null || TypeEx != PokeType.Null;

    public bool Equals(PokeTypePair other) => Raw == other.Raw;
    public override bool Equals(object obj) => obj is PokeTypePair other && Equals(other);
    public override int GetHashCode() => Raw;
    public static bool operator ==(PokeTypePair a, PokeTypePair b) => a.Equals(b);
    public static bool operator !=(PokeTypePair a, PokeTypePair b) => !a.Equals(b);
}
