/*
 * Packs a type and a turn range into 16 bits: bits 0–3 hold the type, 4–9 the minimum turn and
 * 10–15 the maximum turn. Create masks each field, so a turnMin of 70 is stored as 6.
 */
using BattleEngine.Daldedor.Status;

namespace BattleEngine.Event;

public readonly struct SickContParam {
    private readonly ushort _raw;

    public SickContParam(ushort raw) => _raw = raw;

    public SickContType Type => (SickContType)(_raw & 0xF);
    public byte TurnMin => (byte)((_raw >> 4) & 0x3F);
    public byte TurnMax => (byte)((_raw >> 10) & 0x3F);

    public ushort Raw => _raw;

    public static SickContParam Create(SickContType type, byte turnMin, byte turnMax) {
        ushort raw = (ushort)(((byte)type & 0xF) | ((turnMin & 0x3F) << 4) | ((turnMax & 0x3F) << 10));
        return new SickContParam(raw);
    }
}
