/*
 * Holds the parameters of one move in battle: the IDs, power, user and move types, damage
 * category, targeting, contact, priority and four boolean flags packed in a bit field. Init resets
 * every field, and CopyFrom copies the whole struct by value. Serialize and Deserialize share a
 * fixed 20-byte layout in the same field order.
 */
using System.IO;
using BattleEngine.Core.Types;
using BattleEngine.Daldedor.Unit;

namespace BattleEngine.BattleEnv;

/// <summary>
/// 技参数，结构体
/// </summary>
public struct WazaParam : IBattleSerializable
{
    public WazaNo WazaId;
    public WazaNo OrgWazaNo;
    public ushort WazaPower;
    public PokeTypePair UserType;
    public PokeType WazaType;
    public WazaDamageType DamageType;
    public WazaTarget TargetType;
    public bool TouchFlag;
    public int WazaPri;

    // 位域
    private uint _flags;

    /// <summary>
    /// Bits 0 to 3 of _flags back FMagicCoat, FYokodori, FItazuraGokoro and FInvalidMessageDisable.
    /// Each setter sets or clears only its own bit and leaves the others unchanged.
    /// </summary>
    public bool FMagicCoat
    {
        get => (_flags & (1u << 0)) != 0;
        set => _flags = value ? (_flags | (1u << 0)) : (_flags & ~(1u << 0));
    }

    public bool FYokodori
    {
        get => (_flags & (1u << 1)) != 0;
        set => _flags = value ? (_flags | (1u << 1)) : (_flags & ~(1u << 1));
    }

    public bool FItazuraGokoro
    {
        get => (_flags & (1u << 2)) != 0;
        set => _flags = value ? (_flags | (1u << 2)) : (_flags & ~(1u << 2));
    }

    public bool FInvalidMessageDisable
    {
        get => (_flags & (1u << 3)) != 0;
        set => _flags = value ? (_flags | (1u << 3)) : (_flags & ~(1u << 3));
    }

    /// <summary>
    /// Returns false only when bit 3 is set and count is above 1. With the flag set, count 2 gives
    /// false and count 1 gives true; with the flag clear, any count gives true.
    /// </summary>
    public readonly bool CanInvalidMessageDisplay(uint count)
    {
        if ((_flags & (1u << 3)) != 0)
        {
            if (count > 1) return false;
        }
        return true;
    }

    public void Init()
    {
        WazaId = WazaNo.Null;
        OrgWazaNo = WazaNo.Null;
        WazaPower = 0;
        UserType = default;
        WazaType = PokeType.Null;
        DamageType = WazaDamageType.None;
        TargetType = WazaTarget.OpponentSelect;
        TouchFlag = false;
        WazaPri = 0;
        _flags = 0;
    }

    public void CopyFrom(in WazaParam src)
    {
        // Assigning the whole struct also copies the private _flags bits.
        this = src;
    }

    /// <summary>
    /// IDs, power and UserType.Raw are written as two bytes each. The three enums and TouchFlag
    /// take one byte each, and WazaPri and _flags four bytes each. The buffer needs at least 20
    /// bytes.
    /// </summary>
    public int Serialize(byte[] buffer)
    {
        using var ms = new MemoryStream(buffer);
        using var bw = new BinaryWriter(ms);
        bw.Write((ushort)WazaId);
        bw.Write((ushort)OrgWazaNo);
        bw.Write(WazaPower);
        // Deserialize reads this back with ReadUInt16 and PokeTypePair.FromRaw, so the layout
        // counts it as two bytes.
        bw.Write(UserType.Raw);
        bw.Write((byte)WazaType);
        bw.Write((byte)DamageType);
        bw.Write((byte)TargetType);
        bw.Write(TouchFlag ? (byte)1 : (byte)0);
        bw.Write(WazaPri);
        bw.Write(_flags);
        return (int)ms.Position;
    }

    public int Deserialize(byte[] data)
    {
        using var ms = new MemoryStream(data);
        using var br = new BinaryReader(ms);
        WazaId = (WazaNo)br.ReadUInt16();
        OrgWazaNo = (WazaNo)br.ReadUInt16();
        WazaPower = br.ReadUInt16();
        UserType = PokeTypePair.FromRaw(br.ReadUInt16());
        WazaType = (PokeType)br.ReadByte();
        DamageType = (WazaDamageType)br.ReadByte();
        TargetType = (WazaTarget)br.ReadByte();
        TouchFlag = br.ReadByte() != 0;
        WazaPri = br.ReadInt32();
        _flags = br.ReadUInt32();
        return (int)ms.Position;
    }

    /// <summary>
    /// The sum is 20 and must match the field order and widths used in Serialize and Deserialize.
    /// </summary>
    public readonly int GetSerializedDataSize() => 2 + 2 + 2 + 2 + 1 + 1 + 1 + 1 + 4 + 4;
}
