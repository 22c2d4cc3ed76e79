/*
 * Holds the per-unit battle record a battle unit keeps beside its source data (stats, HP, item,
 * status durations, counters and power-up settings), plus a record for one damaging hit and
 * descriptors for a poke and for a party. CoreParam allocates its fixed-size arrays once in the
 * constructor, and the copy methods write into those arrays, so each instance keeps its own
 * storage. CopyFrom gets a separate source object through Clone and then copies everything else.
 * The descriptor structs need Clear or CreateDefault before use because their all-zero default
 * differs from their cleared state.
 */
using System;
using BattleEngine.Core.Types;
using BattleEngine.Daldedor.Status;

namespace BattleEngine.Daldedor.Unit;

/// <summary>
/// Records a move that dealt damage to a target.
/// </summary>
public struct WazaDamageRecord
{
    /// <summary>The move ID used.</summary>
    public WazaNo WazaID;
    /// <summary>Damage dealt by this hit.</summary>
    public ushort Damage;
    /// <summary>Kind of damage.</summary>
    public WazaDamageType DamageType;
    /// <summary>Type of the attacking move (Fire, Water, etc.).</summary>
    public PokeType WazaType;
    /// <summary>PokeID of the attacker.</summary>
    public byte PokeID;
    /// <summary>Position of the attacker.</summary>
    public PokePosition PokePos;

    /// <summary>Set all fields on this record in one call.</summary>
    public void Setup(
        byte pokeID,
        PokePosition pokePos,
        WazaNo wazaID,
        PokeType wazaType,
        ushort damage,
        WazaDamageType damageType)
    {
        PokeID = pokeID;
        PokePos = pokePos;
        WazaID = wazaID;
        WazaType = wazaType;
        Damage = damage;
        DamageType = damageType;
    }
}

public class CoreParam
{
    public IUnitSourceParameter UnitSourceParameter;
    public byte MyID;
    public uint Exp;
    public ushort HpMax;
    public ushort Hp;
    public ushort Item;
    public ushort UsedItem;
    public TokuseiNo DefaultTokusei;
    public byte Level;
    public byte MonsPow;
    public byte MonsAgility;
    public byte Seikaku;
    public byte NativeTalentHp;
    public byte NativeTalentAtk;
    public byte NativeTalentDef;
    public byte NativeTalentSpAtk;
    public byte NativeTalentSpDef;
    public byte NativeTalentAgi;
    public bool IsHensin;
    public bool IsFakeEnable;
    public bool HasEnteredBattle;
    public bool DontResetFormByOut;
    public bool IsDiffLanguage;
    public bool IsMyPoke;
    public ushort TotalTurnCount;
    public byte FakeViewTargetPokeId;
    public byte DeadCausePokeID;
    public DamageCause DeadCause;
    public byte KillCount;
    /// <summary>
    /// The constructor gives this 45 entries, the same length as WazaSickCounter.
    /// </summary>
    public SickCont[] SickContArray;
    public byte[] WazaSickCounter;
    public byte ConfrontRecCount;
    public byte[] ConfrontRec;
    public DefaultPowerUpDesc DefaultPowerUpDesc;
    public StrengthenParam StrengthenParam;

    // ctor
    public CoreParam()
    {
        // The copy methods never reallocate these arrays and rely on these lengths.
        SickContArray = new SickCont[45];
        WazaSickCounter = new byte[45];
        ConfrontRec = new byte[30];
        // These are struct fields, so Clear acts on the stored value itself; without it every
        // strengthen value would stay 0 instead of 10.
        StrengthenParam.Clear();
        DefaultPowerUpDesc.Clear();
    }

    /// <summary>
    /// Copy all fields except UnitSourceParameter.
    /// </summary>
    public void CopyExceptUnitSource(CoreParam src)
    {
        Exp = src.Exp;
        HpMax = src.HpMax;
        Hp = src.Hp;
        Item = src.Item;
        UsedItem = src.UsedItem;
        DefaultTokusei = src.DefaultTokusei;
        Level = src.Level;
        MyID = src.MyID;
        MonsPow = src.MonsPow;
        MonsAgility = src.MonsAgility;
        Seikaku = src.Seikaku;
        NativeTalentHp = src.NativeTalentHp;
        NativeTalentAtk = src.NativeTalentAtk;
        NativeTalentDef = src.NativeTalentDef;
        NativeTalentSpAtk = src.NativeTalentSpAtk;
        NativeTalentSpDef = src.NativeTalentSpDef;
        NativeTalentAgi = src.NativeTalentAgi;
        IsHensin = src.IsHensin;
        IsFakeEnable = src.IsFakeEnable;
        HasEnteredBattle = src.HasEnteredBattle;
        DontResetFormByOut = src.DontResetFormByOut;
        IsDiffLanguage = src.IsDiffLanguage;
        IsMyPoke = src.IsMyPoke;
        DeadCause = src.DeadCause;
        DeadCausePokeID = src.DeadCausePokeID;
        KillCount = src.KillCount;
        ConfrontRecCount = src.ConfrontRecCount;
        TotalTurnCount = src.TotalTurnCount;
        FakeViewTargetPokeId = src.FakeViewTargetPokeId;
        // Array.Copy takes this instance's array lengths, so the source arrays must be at least as
        // long (45, 45 and 30 for a CoreParam) or the call throws.
        Array.Copy(src.SickContArray, SickContArray, SickContArray.Length);
        Array.Copy(src.WazaSickCounter, WazaSickCounter, WazaSickCounter.Length);
        Array.Copy(src.ConfrontRec, ConfrontRec, ConfrontRec.Length);
        DefaultPowerUpDesc.CopyFrom(src.DefaultPowerUpDesc);
        StrengthenParam.CopyFrom(src.StrengthenParam);
    }

    public void CopyFrom(CoreParam src)
    {
        // The copy receives its own object from Clone instead of sharing the source's; a null
        // source parameter stays null.
        UnitSourceParameter = src.UnitSourceParameter?.Clone();
        CopyExceptUnitSource(src);
    }
}

public struct PokeDesc
{
    public DefaultPowerUpDesc DefaultPowerUp;
    public byte Friendship;
    public bool IsDiffLanguage;
    public bool IsMyPoke;
    public ushort BtlAiFlag;

    public void Clear()
    {
        DefaultPowerUp.Clear();
        Friendship = 0;
        IsDiffLanguage = false;
        IsMyPoke = false;
        BtlAiFlag = 0;
    }

    public void CopyFrom(in PokeDesc src)
    {
        DefaultPowerUp.CopyFrom(src.DefaultPowerUp);
        Friendship = src.Friendship;
        IsDiffLanguage = src.IsDiffLanguage;
        IsMyPoke = src.IsMyPoke;
        BtlAiFlag = src.BtlAiFlag;
    }

    public static PokeDesc CreateDefault()
    {
        var desc = new PokeDesc();
        // A default PokeDesc has a zero aura colour and zero strengthen values; Clear sets them to
        // opaque white and 10.
        desc.Clear();
        return desc;
    }
}

public struct PartyDesc
{
    public PokeDesc[] PokeDescs;

    public void Clear()
    {
        // The array is created with six entries on first use; an existing array keeps its length.
        if (PokeDescs == null)
            PokeDescs = new PokeDesc[6];
        for (int i = 0; i < PokeDescs.Length; i++)
        {
            PokeDescs[i].Clear();
        }
    }

    public void CopyFrom(in PartyDesc src)
    {
        if (PokeDescs == null)
            PokeDescs = new PokeDesc[6];
        // Copies up to the shorter of the two arrays, so entries past the source length keep their
        // old values; a null source array throws.
        for (int i = 0; i < PokeDescs.Length && i < src.PokeDescs.Length; i++)
        {
            PokeDescs[i].CopyFrom(src.PokeDescs[i]);
        }
    }

    public static PartyDesc CreateDefault()
    {
        var desc = new PartyDesc();
        desc.Clear();
        return desc;
    }
}
