/*
 * Packs one action into a single 64-bit word plus a separate PokeID byte. The low four bits always
 * hold the BattleAction kind. The remaining bits are laid out differently for each kind, so every
 * getter checks the kind first and returns zero or Null on a mismatch. Each setter clears the word
 * before writing, so fields from an earlier kind never leak into the new one. All access goes
 * through static methods that take the struct by ref or in, so callers change their own copy in
 * place.
 */
using System;
using BattleEngine.Core.Types;
using BattleEngine.Action;

namespace BattleEngine.Action;

/// <summary>Bit-packed action parameter (replaces union BTL_ACTION_PARAM).</summary>
public struct BattleActionParam
{
    /// <summary>
    /// Bits 0-3 hold the kind. Fight uses bits 4-7 for the target position, 8-23 for the waza and
    /// bit 24 for the waza-info flag. Item uses bits 4-19 for the item number, 20-27 for the param
    /// and 32-63 for the target. Change uses bits 4-7 for the position, 8-11 for the member and bit
    /// 12 for the deplete flag.
    /// </summary>
    private ulong _raw;

    /// <summary>
    /// Kept outside _raw, so the setters that assign only _raw leave it as it was.
    /// </summary>
    public byte PokeID;

    private const int CmdShift = 0;
    private const ulong CmdMask = 0x0F;
    private const int FightTargetPosShift = 4;
    private const ulong FightTargetPosMask = 0xF0;
    private const int FightWazaShift = 8;
    private const ulong FightWazaMask = 0xFFFF << 8;
    private const int FightWazaInfoShift = 24;
    private const ulong FightWazaInfoMask = 1UL << 24;
    private const int ItemNumberShift = 4;
    private const ulong ItemNumberMask = 0xFFFF << 4;
    private const int ItemParamShift = 20;
    private const ulong ItemParamMask = 0xFF << ItemParamShift;
    private const int ItemTargetIdShift = 32;
    private const ulong ItemTargetIdMask = 0xFFFFFFFFUL << ItemTargetIdShift;
    private const int ChangePosIdxShift = 4;
    private const ulong ChangePosIdxMask = 0x0F << ChangePosIdxShift;
    private const int ChangeMemberIdxShift = 8;
    private const ulong ChangeMemberIdxMask = 0x0F << ChangeMemberIdxShift;
    private const int ChangeDepleteFlagShift = 12;
    private const ulong ChangeDepleteFlagMask = 1UL << ChangeDepleteFlagShift;

    public BattleActionParam()
    {
        _raw = 0;
        PokeID = 0;
    }

    /// <summary>
    /// Reads only the low four bits, so the kind can be decoded whatever the other fields hold.
    /// </summary>
    private readonly BattleAction Cmd => (BattleAction)((byte)(_raw & CmdMask));

    /// <summary>
    /// Example: waza 0x0021 with target position 2 gives _raw = 0x1 | 0x20 | 0x2100 = 0x2121. A
    /// position above 15 loses its high bits to the mask.
    /// </summary>
    public static void SetFightParam(ref BattleActionParam p, byte pokeId, WazaNo waza, PokePosition targetPos)
    {
        p._raw = 0;
        p.PokeID = pokeId;
        p._raw |= (ulong)BattleAction.Fight;
        p._raw |= ((ulong)(byte)targetPos << 4) & FightTargetPosMask;
        p._raw |= ((ulong)(ushort)waza << 8) & FightWazaMask;
    }

    /// <summary>
    /// Nothing changes unless the action is already a Fight and the new position is not Null, so
    /// the old target stays in place otherwise.
    /// </summary>
    public static void ChangeFightTargetPos(ref BattleActionParam p, PokePosition nextTargetPos)
    {
        if (p.Cmd == BattleAction.Fight && nextTargetPos != PokePosition.Null)
        {
            p._raw &= ~FightTargetPosMask;
            p._raw |= ((ulong)(byte)nextTargetPos << 4) & FightTargetPosMask;
        }
    }

    /// <summary>
    /// Sets bit 24 while the waza and target bits stay unchanged; IsWazaInfoMode reads this bit.
    /// </summary>
    public static void FightParamToWazaInfoMode(ref BattleActionParam p)
    {
        if (p.Cmd == BattleAction.Fight)
            p._raw |= FightWazaInfoMask;
    }

    public static bool IsWazaInfoMode(in BattleActionParam p) =>
        p.Cmd == BattleAction.Fight && (p._raw & FightWazaInfoMask) != 0;

    public static bool IsFight(in BattleActionParam p) => p.Cmd == BattleAction.Fight;
    public static bool IsItem(in BattleActionParam p) => p.Cmd == BattleAction.Item;

    public static WazaNo GetWazaID(in BattleActionParam p)
    {
        if (p.Cmd != BattleAction.Fight) return WazaNo.Null;
        return (WazaNo)(ushort)((p._raw & FightWazaMask) >> 8);
    }

    /// <summary>
    /// Returns the same value as GetWazaID, because only one waza is stored.
    /// </summary>
    public static WazaNo GetOriginalWazaID(in BattleActionParam p) => GetWazaID(p);

    public static PokePosition GetWazaTargetPos(in BattleActionParam p)
    {
        if (p.Cmd != BattleAction.Fight) return PokePosition.Null;
        return (PokePosition)((p._raw & FightTargetPosMask) >> 4);
    }

    /// <summary>
    /// Writes without masking. itemNumber fills bits 4-19, wazaIdx bits 20-27 and targetId bits
    /// 32-39, with no overlap between them.
    /// </summary>
    public static void SetItemParam(ref BattleActionParam p, byte pokeId, ushort itemNumber, byte targetId, byte wazaIdx)
    {
        p._raw = 0;
        p.PokeID = pokeId;
        p._raw |= (ulong)BattleAction.Item;
        p._raw |= (ulong)itemNumber << 4;
        p._raw |= (ulong)wazaIdx << 20;
        p._raw |= (ulong)targetId << 32;
    }

    public static ushort GetItemNumber(in BattleActionParam p) => p.Cmd == BattleAction.Item ? (ushort)((p._raw & ItemNumberMask) >> ItemNumberShift) : (ushort)0;
    /// <summary>
    /// Reads bits 20-27, which SetItemParam fills with wazaIdx.
    /// </summary>
    public static byte GetItemParam(in BattleActionParam p) => p.Cmd == BattleAction.Item ? (byte)((p._raw & ItemParamMask) >> ItemParamShift) : (byte)0;
    public static uint GetItemTargetID(in BattleActionParam p) => p.Cmd == BattleAction.Item ? (uint)((p._raw & ItemTargetIdMask) >> ItemTargetIdShift) : 0u;

    /// <summary>
    /// posIdx and memberIdx are masked to four bits each, so 0-15 round-trips; 17 would read back
    /// as 1.
    /// </summary>
    public static void SetChangeParam(ref BattleActionParam p, byte posIdx, byte memberIdx)
    {
        p._raw = 0;
        p._raw |= (ulong)BattleAction.Change;
        p._raw |= ((ulong)posIdx << 4) & ChangePosIdxMask;
        p._raw |= ((ulong)memberIdx << 8) & ChangeMemberIdxMask;
    }

    /// <summary>
    /// Sets only the kind and bit 12. The position and member then read back as 0.
    /// </summary>
    public static void SetChangeDepleteParam(ref BattleActionParam p)
    {
        p._raw = 0;
        p.PokeID = 0;
        p._raw |= (ulong)BattleAction.Change;
        p._raw |= ChangeDepleteFlagMask;
    }

    public static bool IsDeplete(in BattleActionParam p) =>
        p.Cmd == BattleAction.Change && (p._raw & ChangeDepleteFlagMask) != 0;

    /// <summary>
    /// Assigning the kind as the whole word clears every other field in one step.
    /// </summary>
    public static void SetEscapeParam(ref BattleActionParam p, byte pokeId)
    {
        p._raw = (ulong)BattleAction.Escape;
        p.PokeID = pokeId;
    }

    public static void SetNull(ref BattleActionParam p)
    {
        p._raw = 0;
        p.PokeID = 0;
    }

    public static void SetSkip(ref BattleActionParam p, byte pokeId)
    {
        p._raw = (ulong)BattleAction.Skip;
        p.PokeID = pokeId;
    }

    public static BattleAction GetAction(in BattleActionParam p) => p.Cmd;

    public static byte GetChangePosIdx(in BattleActionParam p)
    {
        if (p.Cmd != BattleAction.Change) return 0;
        return (byte)((p._raw & ChangePosIdxMask) >> 4);
    }

    public static byte GetChangeMemberIdx(in BattleActionParam p)
    {
        if (p.Cmd != BattleAction.Change) return 0;
        return (byte)((p._raw & ChangeMemberIdxMask) >> 8);
    }

    /// <summary>
    /// Like the escape and skip setters, these overwrite the whole word with the kind alone.
    /// </summary>
    public static void SetRecPlayOver(ref BattleActionParam p) => p._raw = (ulong)BattleAction.RecPlayTimeOver;
    public static void SetRecPlayError(ref BattleActionParam p) => p._raw = (ulong)BattleAction.RecPlayError;
}
