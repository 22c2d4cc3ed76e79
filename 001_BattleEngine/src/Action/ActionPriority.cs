/*
 * Packs every part of an action's order into one uint, so one unsigned comparison orders actions,
 * larger first. Dominant priority takes bits 27–28, operation 24–26, move priority 19–23, special
 * 16–18, and agility the low 16. Because dominant priority is on top, ChangeDominantPri can move
 * an action ahead of or behind all others, whatever its move priority or speed.
 */
namespace BattleEngine.Action;

/// <summary>
/// 行動順の値を1つの uint にまとめる。値が大きいほど先に動く。
/// 上位から 支配優先度(2bit) / 操作優先度(3bit) / ワザ優先度(5bit) / 特殊優先度(3bit) / すばやさ(16bit)。
/// ワザ優先度は符号つき（-7 の技は (byte)(sbyte)-7 で渡る）ので、-16～15 を 0～31 にずらして詰める。
/// </summary>
public static class ActionPriority
{
    private const int AgilityBits = 16;
    private const int SpecialShift = 16;
    private const int WazaShift = 19;
    private const int OperationShift = 24;
    private const int DominantShift = 27;
    private const int WazaPriOffset = 16;

    public static uint Make(DominantPriority dominant, OperationPriority operation, byte wazaPri, byte specialPri, ushort agility)
    {
        // Move priority -7 arrives as byte 249, is read back as sbyte -7, and is stored as 9 after
        // the +16 offset. Agility needs no mask because a ushort fills exactly the low 16 bits.
        return ((uint)((byte)dominant & 0x03) << DominantShift)
             | ((uint)((byte)operation & 0x07) << OperationShift)
             | ((uint)(((sbyte)wazaPri + WazaPriOffset) & 0x1f) << WazaShift)
             | ((uint)(specialPri & 0x07) << SpecialShift)
             | agility;
    }

    public static DominantPriority GetDominantPri(uint priority) => (DominantPriority)((priority >> DominantShift) & 0x03);

    /// <summary>支配優先度だけを差し替える（割り込み・後回し）</summary>
    internal static uint ChangeDominantPri(uint priority, DominantPriority dominant)
    {
        // Only bits 27–28 are cleared and rewritten, so move priority and speed are kept.
        return (priority & ~(0x03u << DominantShift)) | ((uint)((byte)dominant & 0x03) << DominantShift);
    }

    /// <summary>ワザ優先度の部分</summary>
    public static byte ToWazaOrgPri(uint priority) => (byte)(sbyte)((int)((priority >> WazaShift) & 0x1f) - WazaPriOffset);

    /// <summary>ワザハンドラの登録優先度（同じ優先度内のすばやさ部分）</summary>
    public static uint ToHandlerPri(uint priority) => priority & ((1u << AgilityBits) - 1);
}
