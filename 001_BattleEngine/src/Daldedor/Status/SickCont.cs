/*
 * Packs how long a status condition lasts into one 64-bit value, following the bit layout listed
 * inside the struct, and keeps a separate 32-bit cause poke id beside it. Factory methods build a
 * value for each duration kind, properties decode the fields with shifts and masks, and the With
 * methods return modified copies without changing the receiver. TurnCount, DependentPokeIdShort
 * and CountMax all read the same 6-bit field, so Type decides which meaning applies. Split32 and
 * FromSplit32 break the raw value into two 32-bit halves and rebuild it, carrying the cause id
 * alongside.
 */
using BattleEngine.Core.Types;

namespace BattleEngine.Daldedor.Status;

public readonly struct SickCont
{
    // u64 layout:
    // bits 0-2 (3 bits): ContType (0=None, 1=Permanent, 2=Turn, 3=Poke, 4=PokeTurn)
    // bits 3-8 (6 bits): ContTurn (0-63)
    // bits 9-24 (16 bits): param (ContParam union)
    // bit 25 (1 bit): flag
    // bits 26-57 (32 bits): ePokeID (u32)
    // bits 58-63 (6 bits): unused

    private const int TypeShift = 0;
    private const ulong TypeMask = 0x07;
    private const int SecondaryShift = 3;
    private const ulong SecondaryMask = 0x3F;
    private const int ParamShift = 9;
    private const ulong ParamMask = 0xFFFF;
    private const int FlagShift = 25;
    private const ulong FlagMask = 1u;
    private const int PokeIdShift = 26;
    private const ulong PokeIdMask = 0xFFFFFFFFu;

    /// <summary>Invalid poke id.</summary>
    public const uint PokeIdInvalid = 0u;

    /// <summary>
    /// Holds every field except the cause id; a default-constructed struct has raw 0, which decodes
    /// as Type None, the same raw value MakeNull produces.
    /// </summary>
    private readonly ulong _raw;

    /// <summary>Id of the poke that caused the condition, stored alongside the raw u64.</summary>
    public readonly uint CausePokeId;

    private SickCont(ulong raw, uint causePokeId)
    {
        _raw = raw;
        CausePokeId = causePokeId;
    }

    /// <summary>
    /// Reads only the low three bits, so it yields 0-7 and is not checked against the defined
    /// SickContType values.
    /// </summary>
    public SickContType Type =>
        (SickContType)((byte)(_raw & TypeMask));

    public bool IsNull => Type == SickContType.None;

    /// <summary>
    /// For a Turn value built with 5 turns, bits 3-8 hold 5 and this returns 5; on a Poke or
    /// Permanent value the same bits hold the short dependent id or the count maximum instead.
    /// </summary>
    public byte TurnCount =>
        (byte)((_raw >> SecondaryShift) & SecondaryMask);

    public byte DependentPokeIdShort =>
        (byte)((_raw >> SecondaryShift) & SecondaryMask);

    public byte CountMax =>
        (byte)((_raw >> SecondaryShift) & SecondaryMask);

    public ushort Param =>
        (ushort)((_raw >> ParamShift) & ParamMask);

    public bool Flag =>
        ((_raw >> FlagShift) & FlagMask) != 0;

    /// <summary>
    /// Reads bits 26-57, where only PokeTurn values store a dependent id; the other factories leave
    /// these bits zero.
    /// </summary>
    public uint PokeTurnPokeId =>
        (uint)((_raw >> PokeIdShift) & PokeIdMask);

    /// <summary>Direct access to the underlying u64 raw value.</summary>
    public ulong Raw => _raw;

    /// <summary>
    /// Takes a stored raw word as it is; the cause id must be supplied separately because it is not
    /// part of the raw bits.
    /// </summary>
    public static SickCont FromRaw(ulong raw, uint causePokeId) =>
        new(raw, causePokeId);

    public static SickCont MakeNull()
    {
        ulong raw = 0;
        return new SickCont(raw, PokeIdInvalid);
    }

    /// <summary>
    /// Turns is shifted into bits 3-8 as given, and that 6-bit field holds 0-63.
    /// </summary>
    public static SickCont MakeTurn(uint causePokeId, byte turns)
    {
        ulong raw = (ulong)SickContType.Turn;
        raw |= (ulong)turns << SecondaryShift;
        return new SickCont(raw, causePokeId);
    }

    public static SickCont MakeTurnParam(uint causePokeId, byte turns, ushort param)
    {
        ulong raw = (ulong)SickContType.Turn;
        raw |= (ulong)turns << SecondaryShift;
        raw |= (ulong)param << ParamShift;
        return new SickCont(raw, causePokeId);
    }

    /// <summary>
    /// Only the low six bits of dependentPokeId are kept, e.g. 70 is stored as 70 &amp; 0x3F = 6;
    /// MakePokeTurn keeps the full 32 bits instead.
    /// </summary>
    public static SickCont MakePoke(uint causePokeId, uint dependentPokeId)
    {
        ulong raw = (ulong)SickContType.Poke;
        raw |= ((ulong)dependentPokeId & SecondaryMask) << SecondaryShift;
        return new SickCont(raw, causePokeId);
    }

    public static SickCont MakePermanent(uint causePokeId)
    {
        ulong raw = (ulong)SickContType.Permanent;
        return new SickCont(raw, causePokeId);
    }

    public static SickCont MakePermanentInc(uint causePokeId, byte countMax)
    {
        ulong raw = (ulong)SickContType.Permanent;
        raw |= (ulong)countMax << SecondaryShift;
        return new SickCont(raw, causePokeId);
    }

    public static SickCont MakePermanentParam(uint causePokeId, ushort param)
    {
        ulong raw = (ulong)SickContType.Permanent;
        raw |= (ulong)param << ParamShift;
        return new SickCont(raw, causePokeId);
    }

    public static SickCont MakePermanentIncParam(uint causePokeId, byte countMax, ushort param)
    {
        ulong raw = (ulong)SickContType.Permanent;
        raw |= (ulong)countMax << SecondaryShift;
        raw |= (ulong)param << ParamShift;
        return new SickCont(raw, causePokeId);
    }

    public static SickCont MakePokeTurn(uint causePokeId, uint dependentPokeId, byte turns)
    {
        ulong raw = (ulong)SickContType.PokeTurn;
        raw |= (ulong)turns << SecondaryShift;
        raw |= (ulong)dependentPokeId << PokeIdShift;
        return new SickCont(raw, causePokeId);
    }

    public static SickCont MakePokeTurnParam(uint causePokeId, uint dependentPokeId, byte turns, ushort param)
    {
        ulong raw = (ulong)SickContType.PokeTurn;
        raw |= (ulong)turns << SecondaryShift;
        raw |= (ulong)param << ParamShift;
        raw |= (ulong)dependentPokeId << PokeIdShift;
        return new SickCont(raw, causePokeId);
    }

    /// <summary>
    /// Toxic is a Permanent value whose count field is 15, and IsToxic checks exactly that pair, so
    /// MakePermanentInc with countMax 15 yields the same toxic value.
    /// </summary>
    public static SickCont MakeToxic(uint causePokeId)
    {
        return MakePermanentInc(causePokeId, 0xF);
    }

    public bool IsToxic
    {
        get
        {
            if (Type != SickContType.Permanent) return false;
            return CountMax == 0xF;
        }
    }

    /// <summary>
    /// Picks the short or the full field by Type, and returns 0, equal to PokeIdInvalid, for types
    /// that carry no dependent poke.
    /// </summary>
    public uint GetDependentPokeId()
    {
        return Type switch
        {
            SickContType.Poke => DependentPokeIdShort,
            SickContType.PokeTurn => PokeTurnPokeId,
            _ => 0,
        };
    }

    /// <summary>
    /// Other types report 0 rather than the CountMax or short id that sit in the same bits.
    /// </summary>
    public byte GetTurnMax()
    {
        return Type switch
        {
            SickContType.Turn => TurnCount,
            SickContType.PokeTurn => TurnCount,
            _ => 0,
        };
    }

    /// <summary>
    /// Writes the id into whichever field the type uses, masking it to six bits for Poke, and
    /// returns the value unchanged for any other type.
    /// </summary>
    public SickCont WithDependentPokeId(uint pokeId)
    {
        return Type switch
        {
            SickContType.Poke => new SickCont(
                (_raw & ~(SecondaryMask << SecondaryShift)) | ((pokeId & SecondaryMask) << SecondaryShift),
                CausePokeId),
            SickContType.PokeTurn => new SickCont(
                (_raw & ~(PokeIdMask << PokeIdShift)) | ((ulong)pokeId << PokeIdShift),
                CausePokeId),
            _ => this,
        };
    }

    public SickCont WithParam(ushort param)
    {
        // Clears bits 9-24 before OR-ing in the new param so no old param bits remain; type,
        // turns, flag and dependent id are kept.
        ulong raw = (_raw & ~(ParamMask << ParamShift)) | ((ulong)param << ParamShift);
        return new SickCont(raw, CausePokeId);
    }

    public SickCont WithFlag(bool flag)
    {
        ulong raw = flag ? _raw | (FlagMask << FlagShift) : _raw & ~(FlagMask << FlagShift);
        return new SickCont(raw, CausePokeId);
    }

    /// <summary>
    /// Only Turn and PokeTurn change, and only while the stored count is below 8. Example: count 3
    /// with inc 2 becomes 5, while a count of 8 stays 8.
    /// </summary>
    public SickCont WithIncrementedTurn(byte inc)
    {
        if (Type != SickContType.Turn && Type != SickContType.PokeTurn) return this;
        byte current = TurnCount;
        if (current >= 8) return this;
        byte next = (byte)(current + inc);
        ulong raw = (_raw & ~(SecondaryMask << SecondaryShift)) | ((ulong)next << SecondaryShift);
        return new SickCont(raw, CausePokeId);
    }

    /// <summary>
    /// The gate tests the current count, not the new turn: a count of 7 can be set to any turn
    /// value, while a count of 8 blocks the change.
    /// </summary>
    public SickCont WithTurn(byte turn)
    {
        if (Type != SickContType.Turn && Type != SickContType.PokeTurn) return this;
        byte current = TurnCount;
        if (current >= 8) return this;
        ulong raw = (_raw & ~(SecondaryMask << SecondaryShift)) | ((ulong)turn << SecondaryShift);
        return new SickCont(raw, CausePokeId);
    }

    public SickCont WithCausePokeId(uint causePokeId)
    {
        return new SickCont(_raw, causePokeId);
    }

    /// <summary>Split into the high and low words of the raw value plus the cause poke id.</summary>
    public void Split32(out uint high, out uint low, out uint causePokeId)
    {
        high = (uint)(_raw >> 32);
        low = (uint)(_raw & 0xFFFFFFFFu);
        causePokeId = CausePokeId;
    }

    /// <summary>Rebuild from three u32 words (inverse of Split32).</summary>
    public static SickCont FromSplit32(uint high, uint low, uint causePokeId)
    {
        ulong raw = ((ulong)high << 32) | low;
        return new SickCont(raw, causePokeId);
    }
}
