/*
 * Packs a position effect's parameter into one 32-bit value through bit-field properties, and maps
 * each position effect kind to the kind of parameter it carries. Delayed-attack callers build the
 * value with CreateDelayAttack, while CreateRaw wraps an existing raw value unchanged.
 */
using BattleEngine.Core.Types;

namespace BattleEngine.Field;

/// <summary>
/// 位置効果のパラメータ
/// BTL_POS_EFFECT_PARAM
/// </summary>
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Explicit)]
public struct PosEffectParam
{
    /// <summary>
    /// ビットバインド型の生値
    /// </summary>
    [System.Runtime.InteropServices.FieldOffset(0)]
    public uint RawParam;

    /// <summary>
    /// 遅延攻撃のワザ番号（下位16ビット）
    /// </summary>
    public WazaNo DelayAttackWazaNo
    {
        readonly get => (WazaNo)(RawParam & 0x0000ffff);
        // The mask keeps the upper 16 bits, so the turn fields survive a change of move.
        set => RawParam = (RawParam & 0xffff0000) | ((uint)value & 0x0000ffff);
    }

    /// <summary>
    /// 遅延攻撃の実行ターン数上限（16ビット目から4ビット）
    /// </summary>
    public byte DelayAttackExecTurnMax
    {
        readonly get => (byte)((RawParam >> 16) & 0x0f);
        // Only 4 bits are kept, so values run 0 to 15; for example 17 is stored as 1.
        set => RawParam = (RawParam & 0xfff0ffff) | (uint)((value & 0x0f) << 16);
    }

    /// <summary>
    /// 遅延攻撃の経過ターン数（20ビット目から4ビット）
    /// </summary>
    public byte DelayAttackExecTurnCount
    {
        readonly get => (byte)((RawParam >> 20) & 0x0f);
        // Occupies bits 20 to 23; bits 24 to 31 are never written by these setters.
        set => RawParam = (RawParam & 0xff0fffff) | (uint)((value & 0x0f) << 20);
    }

    /// <summary>
    /// BTL_POS_EFFECT_PARAM->param
    /// </summary>
    public static PosEffectParam CreateRaw(uint param)
    {
        return new PosEffectParam { RawParam = param };
    }

    public static PosEffectParam CreateDelayAttack(WazaNo wazaNo, byte execTurnMax, byte execTurnCount)
    {
        return new PosEffectParam
        {
            DelayAttackWazaNo = wazaNo,
            DelayAttackExecTurnMax = execTurnMax,
            DelayAttackExecTurnCount = execTurnCount
        };
    }
}

public static class PosEffectHelper
{
    public const int ParamMax = 4;
    
    /// <summary>
    /// Indexed by the enum's integer value, so entries must stay in BtlPosEffect order.
    /// </summary>
    private static readonly PosEffectParamType[] ParamTypeTable =
    {
        PosEffectParamType.DelayRecover, // BTL_POSEFF_ENTRY_DELAY_RECOVER
        PosEffectParamType.None, // BTL_POSEFF_EAT_AIRPLANE_ITEM
        PosEffectParamType.None, // BTL_POSEFF_BIND_ESCAPE_PROHIBIT
        PosEffectParamType.DelayAttack, // BTL_POSEFF_DELAY_ATTACK
        PosEffectParamType.None, // BTL_POSEFF_ZENRYOKU_BLOCK
    };
    public static PosEffectParamType GetEffectParamType(BtlPosEffect posEffect)
    {
        // Values at or past Max fall back to None instead of indexing the table.
        return (int)posEffect < (int)BtlPosEffect.Max ? ParamTypeTable[(int)posEffect] : PosEffectParamType.None;
    }
}
