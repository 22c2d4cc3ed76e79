namespace TorvaNo.Battle;

/// <summary>
/// Identifies a specific battle slot in a (possibly multi) battle.
/// SideIndex: 0=player A, 1=enemy A, 2=player B, 3=enemy B.
/// SlotIndex: 0=first active, 1=second active (doubles only).
/// For current 1v1 code, SlotIndex is always 0.
/// </summary>
public readonly struct BattleSlotRef
{
    public int SideIndex { get; }
    public int SlotIndex { get; }

    /// <summary>
    /// No range check is made; the side and slot meanings follow the type summary.
    /// </summary>
    public BattleSlotRef(int sideIndex, int slotIndex)
    {
        SideIndex = sideIndex;
        SlotIndex = slotIndex;
    }

    /// <summary>
    /// Only side 0 counts as the player, so player B on side 2 reports false.
    /// </summary>
    public bool IsPlayer => SideIndex == 0;

    public static BattleSlotRef FromIsPlayer(bool isPlayer) =>
        new(isPlayer ? 0 : 1, 0);

    public static BattleSlotRef Player => new(0, 0);
    public static BattleSlotRef Enemy => new(1, 0);

    public override string ToString() => $"Side{SideIndex}:Slot{SlotIndex}";
    public override bool Equals(object? obj) => obj is BattleSlotRef r && SideIndex == r.SideIndex && SlotIndex == r.SlotIndex;
    /// <summary>
    /// Side in the high 16 bits and slot in the low bits keep hashes distinct while the slot stays
    /// below 65536.
    /// </summary>
    public override int GetHashCode() => (SideIndex << 16) | SlotIndex;
    public static bool operator ==(BattleSlotRef a, BattleSlotRef b) => a.SideIndex == b.SideIndex && a.SlotIndex == b.SlotIndex;
    public static bool operator !=(BattleSlotRef a, BattleSlotRef b) => !(a == b);
}
