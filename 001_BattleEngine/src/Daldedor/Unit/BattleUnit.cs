using System;
using System.IO;
using BattleEngine.Core.Math;
using BattleEngine.Core.Types;
using BattleEngine.Daldedor.Status;

namespace BattleEngine.Daldedor.Unit;

/// <summary>
/// One fighter on the battle side: HP, stats and ranks, types, ability and item, the four move
/// slots with their PP, status conditions, the turn/continuous/permanent flag groups, the
/// substitute and the transformed state. The values that outlive the battle (HP, experience,
/// item, PP) are kept in CoreParam and written back through the source parameter.
/// Ranks are stored as 0..12 with 6 as neutral (BattleUnitDefConstants.RankStatus*), which is
/// the index BattleCalcHelpers.StatusRank and HitPer take.
/// </summary>
public class BattleUnit
{
    public const int WazaSlotMax = 4;
    private const int CriticalRankMax = 3;
    private const byte DeadCauseNone = 0xFF;
    private const ushort WeightMin = 1;

    protected CoreParam _coreParam;
    protected IFieldStatusQuery _fldSim;
    protected DoryokuParam _doryokuParam;
    protected WazaSet[] _waza = new WazaSet[WazaSlotMax];

    private BaseParam _baseParam;
    private VariableParam _varyParam;
    private PokeDesc _desc;
    private byte _wazaCount;
    private byte _wazaCountOrg;
    private TokuseiNo _tokusei;
    private ushort _weight;
    private byte _criticalRank;
    private byte _spActPriority;
    private ushort _turnCount;
    private ushort _appearedTurn;
    private byte _viewSrcPokeID;

    private bool[] _turnFlag = new bool[(int)TurnFlag.Max];
    private bool[] _contFlag = new bool[(int)ContFlag.Max];
    private bool[] _permFlag = new bool[(int)PermFlag.Max];
    private byte[] _counter = new byte[(int)Counter.Max];
    private uint[] _permCounter = new uint[(int)PermCounter.Count];

    private WazaNo _prevWaza;
    private WazaNo _prevOrgWaza;
    private WazaNo _prevWazaEffective;
    private PokeType _prevWazaType;
    private PokePosition _prevTargetPos;
    private ushort _wazaContCounter;
    private WazaNo _combiWaza;
    private byte _combiPokeID;

    private ushort _migawariHP;
    private ushort _consumedItem;

    private WazaDamageRecord[,] _wazaDmgRec = new WazaDamageRecord[BattleUnitDefConstants.WazaDmgRecTurnMax, BattleUnitDefConstants.WazaDmgRecMax];
    private byte[] _wazaDmgRecCount = new byte[BattleUnitDefConstants.WazaDmgRecTurnMax];

    public BattleUnit(IFieldStatusQuery fieldStatus)
    {
        _fldSim = fieldStatus;
        _coreParam = new CoreParam();
        _desc = PokeDesc.CreateDefault();
        _viewSrcPokeID = 0xFF;
        ClearAllWork();
    }

    // =========================================================================
    // Setup / clone / serialize
    // =========================================================================

    public virtual void Setup(in SetupParam setupParam)
    {
        _coreParam.UnitSourceParameter = setupParam.UnitSourceParameter;
        _coreParam.MyID = setupParam.PokeID;
        _desc.CopyFrom(setupParam.Desc);
        _coreParam.DefaultPowerUpDesc.CopyFrom(setupParam.Desc.DefaultPowerUp);
        _coreParam.IsDiffLanguage = setupParam.Desc.IsDiffLanguage;
        _coreParam.IsMyPoke = setupParam.Desc.IsMyPoke;
        _coreParam.DeadCause = DamageCause.Other;
        _coreParam.DeadCausePokeID = DeadCauseNone;
        _viewSrcPokeID = setupParam.PokeID;

        var src = setupParam.UnitSourceParameter;
        if (src != null)
        {
            _coreParam.Exp = src.GetExp();
            _coreParam.Level = (byte)src.GetLevel();
            _coreParam.HpMax = (ushort)src.GetMaxHp();
            _coreParam.Hp = (ushort)src.GetHp();
            _coreParam.Item = src.GetItem();
            _coreParam.Seikaku = (byte)src.GetSeikaku();
            _coreParam.DefaultTokusei = src.GetTokuseiNo();
            DoryokuGetFromPP(src);
            // A source without a sick keeps None; a basic sick set outside the battle persists.
            PokeSick sick = src.GetSick();
            if (sick != PokeSick.None)
            {
                SetWazaSick((WazaSick)sick, sick == PokeSick.Sleep ? SickCont.MakeTurn(0, 3) : SickCont.MakePermanent(0));
            }
            SetupWazaFromSrc(src);
        }
        SetupBySrcData(false, true, true, true);
        ApplyDefaultPowerUp();
    }

    /// <summary>Reads the four move slots (number, PP, PP max) from the source.</summary>
    private void SetupWazaFromSrc(IUnitSourceParameter src)
    {
        _wazaCount = 0;
        for (byte i = 0; i < WazaSlotMax; i++)
        {
            WazaNo no = src.GetWazaNo(i);
            ref WazaSet set = ref _waza[i];
            set = default;
            set.Truth.Number = no;
            if (no != WazaNo.NULL)
            {
                set.Truth.Pp = src.GetWazaPP(i);
                set.Truth.PpMax = src.GetWazaMaxPP(i);
                set.Truth.PpCnt = src.GetWazaPPUpCount(i);
                _wazaCount++;
            }
            set.Surface = set.Truth;
            set.IsLinked = true;
        }
        _wazaCountOrg = _wazaCount;
    }

    private void DoryokuGetFromPP(IUnitSourceParameter src)
    {
        _doryokuParam = default;
        _doryokuParam.SrcHp = (byte)src.GetEffortPower(StatId.Hp);
        _doryokuParam.SrcPow = (byte)src.GetEffortPower(StatId.Attack);
        _doryokuParam.SrcDef = (byte)src.GetEffortPower(StatId.Defense);
        _doryokuParam.SrcSpPow = (byte)src.GetEffortPower(StatId.SpAtk);
        _doryokuParam.SrcSpDef = (byte)src.GetEffortPower(StatId.SpDef);
        _doryokuParam.SrcAgi = (byte)src.GetEffortPower(StatId.Speed);
        _doryokuParam.SrcSum = (ushort)(_doryokuParam.SrcHp + _doryokuParam.SrcPow + _doryokuParam.SrcDef
            + _doryokuParam.SrcSpPow + _doryokuParam.SrcSpDef + _doryokuParam.SrcAgi);
        _doryokuParam.HasPokerus = src.HavePokerusUntilNow();
    }

    /// <summary>The ranks a power-up given before the battle starts with.</summary>
    private void ApplyDefaultPowerUp()
    {
        ref DefaultPowerUpDesc d = ref _coreParam.DefaultPowerUpDesc;
        if (d.Reason == DefaultPowerUpReason.None) return;
        RankUp(ValueID.AttackRank, d.RankUpAttack);
        RankUp(ValueID.DefenceRank, d.RankUpDefense);
        RankUp(ValueID.SpAttackRank, d.RankUpSpAttack);
        RankUp(ValueID.SpDefenceRank, d.RankUpSpDefense);
        RankUp(ValueID.AgilityRank, d.RankUpAgility);
        _coreParam.StrengthenParam.CopyFrom(d.Strengthen);
        BaseParamUpdate();
    }

    /// <summary>
    /// Re-reads the data that comes from the source (species data): types, stats, ability and
    /// weight as asked, and HP when fReflectHP.
    /// </summary>
    protected virtual void SetupBySrcData(bool fReflectHP, bool fParamUpdate, bool fTokuseiUpdate, bool fWeightUpdate)
    {
        var src = _coreParam.UnitSourceParameter;
        if (src == null) return;
        SetupBySrcDataBase(true, fParamUpdate);
        if (fReflectHP)
        {
            _coreParam.HpMax = (ushort)src.GetMaxHp();
            _coreParam.Hp = (ushort)src.GetHp();
        }
        if (fTokuseiUpdate)
        {
            _coreParam.DefaultTokusei = src.GetTokuseiNo();
            _tokusei = _coreParam.DefaultTokusei;
        }
        if (fWeightUpdate)
        {
            UpdateWeight();
        }
    }

    protected virtual void SetupBySrcDataBase(bool fTypeUpdate, bool fParamUpdate)
    {
        var src = _coreParam.UnitSourceParameter;
        if (src == null) return;
        if (fTypeUpdate)
        {
            _baseParam.Type1 = src.GetType1();
            _baseParam.Type2 = src.GetType2();
            _baseParam.TypeEx = PokeType.Null;
            _baseParam.TypeExCause = ExTypeCause.None;
        }
        _baseParam.Sex = src.GetSex();
        if (fParamUpdate)
        {
            BaseParamUpdate();
        }
    }

    /// <summary>Recomputes the five battle stats from the source, scaled by StrengthenParam.</summary>
    protected void BaseParamUpdate()
    {
        _baseParam.Attack = GetBasePower(StatId.Attack, false);
        _baseParam.Defence = GetBasePower(StatId.Defense, false);
        _baseParam.SpAttack = GetBasePower(StatId.SpAtk, false);
        _baseParam.SpDefence = GetBasePower(StatId.SpDef, false);
        _baseParam.Agility = GetBasePower(StatId.Speed, false);
    }

    /// <summary>A stat of the source; fNoStrengthen leaves out the strengthen rate.</summary>
    protected ushort GetBasePower(StatId powerID, bool fNoStrengthen)
    {
        var src = _coreParam.UnitSourceParameter;
        if (src == null) return 0;
        ushort value = powerID == StatId.Hp ? (ushort)src.GetMaxHp() : (ushort)src.GetPower(powerID);
        if (fNoStrengthen) return value;
        return _coreParam.StrengthenParam.CalculatePower(powerID, value);
    }

    /// <summary>Keeps HP within the (possibly new) max HP.</summary>
    protected void CorrectMaxHP()
    {
        var src = _coreParam.UnitSourceParameter;
        if (src != null && !_coreParam.IsHensin)
        {
            _coreParam.HpMax = GetBasePower(StatId.Hp, false);
        }
        if (_coreParam.Hp > _coreParam.HpMax) _coreParam.Hp = _coreParam.HpMax;
    }

    protected void UpdateWeight()
    {
        var src = _coreParam.UnitSourceParameter;
        _weight = src != null ? src.GetWeight100g() : (ushort)0;
        if (_weight < WeightMin) _weight = WeightMin;
    }

    public virtual BattleUnit Clone()
    {
        var newUnit = new BattleUnit(_fldSim);
        newUnit.HenshinCopyFrom(this);
        newUnit._coreParam.CopyFrom(_coreParam);
        return newUnit;
    }

    /// <summary>Copies every battle value of src (not the core data).</summary>
    protected virtual void HenshinCopyFrom(BattleUnit src)
    {
        _baseParam = src._baseParam;
        _varyParam = src._varyParam;
        _desc.CopyFrom(src._desc);
        _doryokuParam = src._doryokuParam;
        Array.Copy(src._waza, _waza, WazaSlotMax);
        _wazaCount = src._wazaCount;
        _wazaCountOrg = src._wazaCountOrg;
        _tokusei = src._tokusei;
        _weight = src._weight;
        _criticalRank = src._criticalRank;
        _spActPriority = src._spActPriority;
        _turnCount = src._turnCount;
        _appearedTurn = src._appearedTurn;
        _viewSrcPokeID = src._viewSrcPokeID;
        Array.Copy(src._turnFlag, _turnFlag, _turnFlag.Length);
        Array.Copy(src._contFlag, _contFlag, _contFlag.Length);
        Array.Copy(src._permFlag, _permFlag, _permFlag.Length);
        Array.Copy(src._counter, _counter, _counter.Length);
        Array.Copy(src._permCounter, _permCounter, _permCounter.Length);
        _prevWaza = src._prevWaza;
        _prevOrgWaza = src._prevOrgWaza;
        _prevWazaEffective = src._prevWazaEffective;
        _prevWazaType = src._prevWazaType;
        _prevTargetPos = src._prevTargetPos;
        _wazaContCounter = src._wazaContCounter;
        _combiWaza = src._combiWaza;
        _combiPokeID = src._combiPokeID;
        _migawariHP = src._migawariHP;
        _consumedItem = src._consumedItem;
        Array.Copy(src._wazaDmgRec, _wazaDmgRec, _wazaDmgRec.Length);
        Array.Copy(src._wazaDmgRecCount, _wazaDmgRecCount, _wazaDmgRecCount.Length);
    }

    public virtual int Serialize(byte[] buffer) => SerializeBase(buffer);

    /// <summary>Writes the unit's own data (fixed size); subclasses append theirs after it.</summary>
    private int SerializeBase(byte[] buffer)
    {
        using var ms = new MemoryStream(buffer);
        using var w = new BinaryWriter(ms);
        var c = _coreParam;
        w.Write(c.MyID); w.Write(c.Exp); w.Write(c.HpMax); w.Write(c.Hp); w.Write(c.Item); w.Write(c.UsedItem);
        w.Write((ushort)c.DefaultTokusei); w.Write(c.Level); w.Write(c.IsHensin); w.Write(c.IsFakeEnable);
        w.Write(c.HasEnteredBattle); w.Write(c.DontResetFormByOut); w.Write(c.TotalTurnCount);
        w.Write(c.FakeViewTargetPokeId); w.Write(c.DeadCausePokeID); w.Write((byte)c.DeadCause); w.Write(c.KillCount);
        for (int i = 0; i < c.SickContArray.Length; i++) { w.Write(c.SickContArray[i].Raw); w.Write(c.SickContArray[i].CausePokeId); }
        w.Write(c.WazaSickCounter);
        w.Write(c.ConfrontRecCount); w.Write(c.ConfrontRec);
        w.Write(_baseParam.Attack); w.Write(_baseParam.Defence); w.Write(_baseParam.SpAttack);
        w.Write(_baseParam.SpDefence); w.Write(_baseParam.Agility);
        w.Write((byte)_baseParam.Type1); w.Write((byte)_baseParam.Type2); w.Write((byte)_baseParam.TypeEx);
        w.Write((byte)_baseParam.Sex); w.Write((byte)_baseParam.TypeExCause);
        w.Write(_varyParam.Attack); w.Write(_varyParam.Defence); w.Write(_varyParam.SpAttack);
        w.Write(_varyParam.SpDefence); w.Write(_varyParam.Agility); w.Write(_varyParam.Hit); w.Write(_varyParam.Avoid);
        for (int i = 0; i < WazaSlotMax; i++) { WriteWaza(w, _waza[i].Truth); WriteWaza(w, _waza[i].Surface); w.Write(_waza[i].IsLinked); }
        w.Write(_wazaCount); w.Write(_wazaCountOrg); w.Write((ushort)_tokusei); w.Write(_weight);
        w.Write(_criticalRank); w.Write(_spActPriority); w.Write(_turnCount); w.Write(_appearedTurn); w.Write(_viewSrcPokeID);
        foreach (var f in _turnFlag) w.Write(f);
        foreach (var f in _contFlag) w.Write(f);
        foreach (var f in _permFlag) w.Write(f);
        w.Write(_counter);
        foreach (var v in _permCounter) w.Write(v);
        w.Write((ushort)_prevWaza); w.Write((ushort)_prevOrgWaza); w.Write((ushort)_prevWazaEffective);
        w.Write((byte)_prevWazaType); w.Write((byte)_prevTargetPos); w.Write(_wazaContCounter);
        w.Write((ushort)_combiWaza); w.Write(_combiPokeID); w.Write(_migawariHP); w.Write(_consumedItem);
        return (int)ms.Position;
    }

    public virtual int Deserialize(byte[] data)
    {
        using var ms = new MemoryStream(data, writable: false);
        using var r = new BinaryReader(ms);
        var c = _coreParam;
        c.MyID = r.ReadByte(); c.Exp = r.ReadUInt32(); c.HpMax = r.ReadUInt16(); c.Hp = r.ReadUInt16();
        c.Item = r.ReadUInt16(); c.UsedItem = r.ReadUInt16(); c.DefaultTokusei = (TokuseiNo)r.ReadUInt16();
        c.Level = r.ReadByte(); c.IsHensin = r.ReadBoolean(); c.IsFakeEnable = r.ReadBoolean();
        c.HasEnteredBattle = r.ReadBoolean(); c.DontResetFormByOut = r.ReadBoolean(); c.TotalTurnCount = r.ReadUInt16();
        c.FakeViewTargetPokeId = r.ReadByte(); c.DeadCausePokeID = r.ReadByte(); c.DeadCause = (DamageCause)r.ReadByte();
        c.KillCount = r.ReadByte();
        for (int i = 0; i < c.SickContArray.Length; i++) { ulong raw = r.ReadUInt64(); c.SickContArray[i] = SickCont.FromRaw(raw, r.ReadUInt32()); }
        r.Read(c.WazaSickCounter, 0, c.WazaSickCounter.Length);
        c.ConfrontRecCount = r.ReadByte(); r.Read(c.ConfrontRec, 0, c.ConfrontRec.Length);
        _baseParam.Attack = r.ReadUInt16(); _baseParam.Defence = r.ReadUInt16(); _baseParam.SpAttack = r.ReadUInt16();
        _baseParam.SpDefence = r.ReadUInt16(); _baseParam.Agility = r.ReadUInt16();
        _baseParam.Type1 = (PokeType)r.ReadByte(); _baseParam.Type2 = (PokeType)r.ReadByte(); _baseParam.TypeEx = (PokeType)r.ReadByte();
        _baseParam.Sex = (Sex)r.ReadByte(); _baseParam.TypeExCause = (ExTypeCause)r.ReadByte();
        _varyParam.Attack = r.ReadSByte(); _varyParam.Defence = r.ReadSByte(); _varyParam.SpAttack = r.ReadSByte();
        _varyParam.SpDefence = r.ReadSByte(); _varyParam.Agility = r.ReadSByte(); _varyParam.Hit = r.ReadSByte(); _varyParam.Avoid = r.ReadSByte();
        for (int i = 0; i < WazaSlotMax; i++) { _waza[i].Truth = ReadWaza(r); _waza[i].Surface = ReadWaza(r); _waza[i].IsLinked = r.ReadBoolean(); }
        _wazaCount = r.ReadByte(); _wazaCountOrg = r.ReadByte(); _tokusei = (TokuseiNo)r.ReadUInt16(); _weight = r.ReadUInt16();
        _criticalRank = r.ReadByte(); _spActPriority = r.ReadByte(); _turnCount = r.ReadUInt16(); _appearedTurn = r.ReadUInt16();
        _viewSrcPokeID = r.ReadByte();
        for (int i = 0; i < _turnFlag.Length; i++) _turnFlag[i] = r.ReadBoolean();
        for (int i = 0; i < _contFlag.Length; i++) _contFlag[i] = r.ReadBoolean();
        for (int i = 0; i < _permFlag.Length; i++) _permFlag[i] = r.ReadBoolean();
        r.Read(_counter, 0, _counter.Length);
        for (int i = 0; i < _permCounter.Length; i++) _permCounter[i] = r.ReadUInt32();
        _prevWaza = (WazaNo)r.ReadUInt16(); _prevOrgWaza = (WazaNo)r.ReadUInt16(); _prevWazaEffective = (WazaNo)r.ReadUInt16();
        _prevWazaType = (PokeType)r.ReadByte(); _prevTargetPos = (PokePosition)r.ReadByte(); _wazaContCounter = r.ReadUInt16();
        _combiWaza = (WazaNo)r.ReadUInt16(); _combiPokeID = r.ReadByte(); _migawariHP = r.ReadUInt16(); _consumedItem = r.ReadUInt16();
        return (int)ms.Position;
    }

    public virtual int GetSerializedDataSize()
    {
        // The layout has a fixed size, measured by writing it into a large enough buffer.
        return SerializeBase(new byte[4096]);
    }

    private static void WriteWaza(BinaryWriter w, in WazaCore c)
    {
        w.Write((ushort)c.Number); w.Write(c.Pp); w.Write(c.PpMax); w.Write(c.PpCnt);
        w.Write(c.UsedFlag); w.Write(c.UsedFlagFix); w.Write(c.UsedCount); w.Write(c.KillCount);
    }

    private static WazaCore ReadWaza(BinaryReader r) => new WazaCore
    {
        Number = (WazaNo)r.ReadUInt16(), Pp = r.ReadByte(), PpMax = r.ReadByte(), PpCnt = r.ReadByte(),
        UsedFlag = r.ReadByte(), UsedFlagFix = r.ReadByte(), UsedCount = r.ReadByte(), KillCount = r.ReadByte(),
    };

    // =========================================================================
    // Identity
    // =========================================================================

    public byte GetID() => _coreParam.MyID;
    public virtual bool IsDaldedor() => false;
    public virtual bool IsDaldedor(DevNo devNo) => false;
    public virtual bool IsDaldedor(DevNo devNo, FormNo formNo) => false;
    public virtual FormNo GetFormNo() => FormNo.None;
    public IUnitSourceParameter GetSrcData() => _coreParam.UnitSourceParameter;
    public byte GetLevel() => _coreParam.Level;
    public uint GetExp() => _coreParam.Exp;
    public Sex GetSex() => _baseParam.Sex;
    public Seikaku GetSeikaku() => (Seikaku)_coreParam.Seikaku;
    public byte GetFriendship() => _desc.Friendship;
    public bool IsDiffLanguage() => _coreParam.IsDiffLanguage;
    public bool IsMyPoke() => _coreParam.IsMyPoke;
    /// <summary>The power-up the unit was given before the battle (ranks and strengthen rates).</summary>
    public DefaultPowerUpDesc GetDefaultPowerUpDesc() => _coreParam.DefaultPowerUpDesc;
    public bool HavePokerus() => _doryokuParam.HasPokerus;
    public byte GetMaxControllableLevel() => _coreParam.UnitSourceParameter?.GetMaxControllableLevel() ?? 0;
    /// <summary>The level used by the capture formula.</summary>
    public byte GetCaptureLevel() => GetLevel();
    public ushort GetWeight() => _weight;
    public void SetWeight(ushort weight) => _weight = weight < WeightMin ? WeightMin : weight;

    /// <summary>The id whose look this unit shows (an illusion shows another member).</summary>
    public byte GetViewSrcPokeID() => _viewSrcPokeID;

    /// <summary>Shows the look of pokeID; another member's look is an illusion (IsFakeEnable).</summary>
    public void SetViewSrcPokeID(uint pokeID)
    {
        _viewSrcPokeID = (byte)pokeID;
        _coreParam.IsFakeEnable = _viewSrcPokeID != _coreParam.MyID;
        _coreParam.FakeViewTargetPokeId = _viewSrcPokeID;
    }

    /// <summary>Whether the unit has been sent into this battle.</summary>
    public bool GetBtlInFlag() => _coreParam.HasEnteredBattle;

    public bool IsFakeEnable() => _coreParam.IsFakeEnable;
    public void FakeDisable()
    {
        _coreParam.IsFakeEnable = false;
        _viewSrcPokeID = _coreParam.MyID;
    }

    public virtual bool AddExp(uint exp)
    {
        _coreParam.Exp += exp;
        _coreParam.UnitSourceParameter?.SetExp(_coreParam.Exp);
        return false;
    }
    public virtual uint GetGiveExp() => 0;
    public virtual byte GetGiveEffort(StatId powerID) => 0;

    // =========================================================================
    // HP
    // =========================================================================

    public ushort GetHP() => _coreParam.Hp;
    public ushort GetMaxHP() => _coreParam.HpMax;
    /// <summary>Max HP before a transformation changed it (the core value).</summary>
    public uint GetOriginalMaxHP() => _coreParam.HpMax;
    public bool IsHPFull() => _coreParam.Hp >= _coreParam.HpMax;
    public bool IsDead() => _coreParam.Hp == 0;
    /// <summary>Alive and able to take part (not an egg).</summary>
    public bool IsFightEnable() => !IsDead() && !(_coreParam.UnitSourceParameter?.IsEgg(EggCheckType.Both) ?? false);

    /// <summary>HP as a percentage, 100.0 when full, in Fx32.</summary>
    public Fx32 GetHPRatio()
    {
        if (_coreParam.HpMax == 0) return new Fx32(0);
        long raw = ((long)_coreParam.Hp * 100 << Fx32.Shift) / _coreParam.HpMax;
        return new Fx32((int)raw);
    }

    /// <summary>Lowers HP by value, never below 0. Returns the HP actually lost.</summary>
    public ushort HpMinus(uint value)
    {
        ushort lost = value > _coreParam.Hp ? _coreParam.Hp : (ushort)value;
        _coreParam.Hp -= lost;
        if (lost > 0)
        {
            uint total = _permCounter[(int)PermCounter.TotalDamageReceived] + lost;
            _permCounter[(int)PermCounter.TotalDamageReceived] = Math.Min(total, BattleUnitDefConstants.PermCounterMax);
        }
        return lost;
    }

    /// <summary>Raises HP by value, never above max HP. Returns the HP actually gained.</summary>
    public ushort HpPlus(uint value)
    {
        uint room = (uint)(_coreParam.HpMax - _coreParam.Hp);
        ushort gained = (ushort)Math.Min(room, value);
        _coreParam.Hp += gained;
        return gained;
    }

    public void HpZero() => _coreParam.Hp = 0;

    public DamageCause GetDeadCause() => _coreParam.DeadCause;
    public byte GetDeadCausePokeID() => _coreParam.DeadCausePokeID;
    public void SetDeadCause(DamageCause cause, byte causePokeID)
    {
        _coreParam.DeadCause = cause;
        _coreParam.DeadCausePokeID = causePokeID;
    }

    // =========================================================================
    // Stats and ranks
    // =========================================================================

    public ushort GetAttack() => BattleCalcHelpers.StatusRank(_baseParam.Attack, (byte)RankOf(ValueID.AttackRank));
    public ushort GetDeffence() => BattleCalcHelpers.StatusRank(_baseParam.Defence, (byte)RankOf(ValueID.DefenceRank));
    public ushort GetSPAttack() => BattleCalcHelpers.StatusRank(_baseParam.SpAttack, (byte)RankOf(ValueID.SpAttackRank));
    public ushort GetSPDeffence() => BattleCalcHelpers.StatusRank(_baseParam.SpDefence, (byte)RankOf(ValueID.SpDefenceRank));
    public ushort GetAgility() => BattleCalcHelpers.StatusRank(_baseParam.Agility, (byte)RankOf(ValueID.AgilityRank));
    /// <summary>The stats without rank.</summary>
    public ushort GetBaseAttack() => _baseParam.Attack;
    public ushort GetBaseDeffence() => _baseParam.Defence;
    public ushort GetBaseSPAttack() => _baseParam.SpAttack;
    public ushort GetBaseSPDeffence() => _baseParam.SpDefence;
    public ushort GetBaseAgility() => _baseParam.Agility;
    /// <summary>Attack without rank.</summary>
    public ushort GetBasicAttack() => _baseParam.Attack;

    /// <summary>A rank (0..12, 6 neutral) or a stat value (with its rank) by id.</summary>
    public int GetValue(ValueID id)
    {
        switch (id)
        {
            case ValueID.Attack: return GetAttack();
            case ValueID.Defence: return GetDeffence();
            case ValueID.SpAttack: return GetSPAttack();
            case ValueID.SpDefence: return GetSPDeffence();
            case ValueID.Agility: return GetAgility();
            case ValueID.AttackRank:
            case ValueID.DefenceRank:
            case ValueID.SpAttackRank:
            case ValueID.SpDefenceRank:
            case ValueID.AgilityRank:
            case ValueID.HitRatio:
            case ValueID.AvoidRatio:
                return RankOf(id);
            case ValueID.Hp: return _coreParam.Hp;
            case ValueID.MaxHp: return _coreParam.HpMax;
            case ValueID.Level: return _coreParam.Level;
            default: return GetValueBase(id);
        }
    }

    /// <summary>A stat value without rank; rank ids give the rank.</summary>
    public int GetValueBase(ValueID id)
    {
        switch (id)
        {
            case ValueID.Attack: return _baseParam.Attack;
            case ValueID.Defence: return _baseParam.Defence;
            case ValueID.SpAttack: return _baseParam.SpAttack;
            case ValueID.SpDefence: return _baseParam.SpDefence;
            case ValueID.Agility: return _baseParam.Agility;
            case ValueID.Hp: return _coreParam.Hp;
            case ValueID.MaxHp: return _coreParam.HpMax;
            case ValueID.Level: return _coreParam.Level;
            case ValueID.Null: return 0;
            default: return RankOf(id);
        }
    }

    /// <summary>Sets a battle stat (not a rank) directly.</summary>
    public void SetBaseStatus(ValueID id, ushort value)
    {
        switch (id)
        {
            case ValueID.Attack: _baseParam.Attack = value; break;
            case ValueID.Defence: _baseParam.Defence = value; break;
            case ValueID.SpAttack: _baseParam.SpAttack = value; break;
            case ValueID.SpDefence: _baseParam.SpDefence = value; break;
            case ValueID.Agility: _baseParam.Agility = value; break;
        }
    }

    private static bool IsRankID(ValueID id) => id >= ValueIDConstants.RankValueStart && id <= ValueIDConstants.RankValueEnd;

    private int RankOf(ValueID id) => BattleUnitDefConstants.RankStatusDefault + RankOffset(id);

    private int RankOffset(ValueID id) => id switch
    {
        ValueID.AttackRank => _varyParam.Attack,
        ValueID.DefenceRank => _varyParam.Defence,
        ValueID.SpAttackRank => _varyParam.SpAttack,
        ValueID.SpDefenceRank => _varyParam.SpDefence,
        ValueID.AgilityRank => _varyParam.Agility,
        ValueID.HitRatio => _varyParam.Hit,
        ValueID.AvoidRatio => _varyParam.Avoid,
        _ => 0,
    };

    /// <summary>Sets a rank (0..12), clamped.</summary>
    private void SetRank(ValueID id, int rank)
    {
        rank = Math.Clamp(rank, BattleUnitDefConstants.RankStatusMin, BattleUnitDefConstants.RankStatusMax);
        sbyte off = (sbyte)(rank - BattleUnitDefConstants.RankStatusDefault);
        switch (id)
        {
            case ValueID.AttackRank: _varyParam.Attack = off; break;
            case ValueID.DefenceRank: _varyParam.Defence = off; break;
            case ValueID.SpAttackRank: _varyParam.SpAttack = off; break;
            case ValueID.SpDefenceRank: _varyParam.SpDefence = off; break;
            case ValueID.AgilityRank: _varyParam.Agility = off; break;
            case ValueID.HitRatio: _varyParam.Hit = off; break;
            case ValueID.AvoidRatio: _varyParam.Avoid = off; break;
        }
    }

    /// <summary>How far the rank can still go up (0 at +6). Not a rank id: 0.</summary>
    public int RankEffectUpLimit(ValueID id) => IsRankID(id) ? BattleUnitDefConstants.RankStatusMax - RankOf(id) : 0;

    /// <summary>How far the rank can still go down (0 at -6). Not a rank id: 0.</summary>
    public int RankEffectDownLimit(ValueID id) => IsRankID(id) ? RankOf(id) - BattleUnitDefConstants.RankStatusMin : 0;

    /// <summary>True when a change by volume (negative = down) would move the rank at all.</summary>
    public bool IsRankEffectValid(ValueID id, int volume)
    {
        if (!IsRankID(id)) return false;
        if (volume > 0) return RankEffectUpLimit(id) > 0;
        if (volume < 0) return RankEffectDownLimit(id) > 0;
        return false;
    }

    /// <summary>Raises a rank by up to volume; returns how much it actually rose.</summary>
    public byte RankUp(ValueID id, byte volume)
    {
        if (!IsRankID(id)) return 0;
        int up = Math.Min(volume, RankEffectUpLimit(id));
        if (up <= 0) return 0;
        SetRank(id, RankOf(id) + up);
        return (byte)up;
    }

    /// <summary>Lowers a rank by up to volume; returns how much it actually fell.</summary>
    public byte RankDown(ValueID id, byte volume)
    {
        if (!IsRankID(id)) return 0;
        int down = Math.Min(volume, RankEffectDownLimit(id));
        if (down <= 0) return 0;
        SetRank(id, RankOf(id) - down);
        return (byte)down;
    }

    /// <summary>Sets every rank (0..12 each), as the rank-copy and rank-swap effects do.</summary>
    public void RankSet(byte attack, byte defence, byte spAttack, byte spDefence, byte agility, byte hit, byte avoid)
    {
        SetRank(ValueID.AttackRank, attack);
        SetRank(ValueID.DefenceRank, defence);
        SetRank(ValueID.SpAttackRank, spAttack);
        SetRank(ValueID.SpDefenceRank, spDefence);
        SetRank(ValueID.AgilityRank, agility);
        SetRank(ValueID.HitRatio, hit);
        SetRank(ValueID.AvoidRatio, avoid);
    }

    /// <summary>True when any rank is below neutral.</summary>
    public bool IsRankEffectDowned() =>
        _varyParam.Attack < 0 || _varyParam.Defence < 0 || _varyParam.SpAttack < 0 || _varyParam.SpDefence < 0
        || _varyParam.Agility < 0 || _varyParam.Hit < 0 || _varyParam.Avoid < 0;

    /// <summary>Sets one rank (0..12, clamped).</summary>
    public void RankSet(ValueID id, int value)
    {
        if (IsRankID(id)) SetRank(id, value);
    }

    /// <summary>Every rank back to neutral (and the critical rank to 0).</summary>
    public void RankReset()
    {
        _varyParam = default;
        _criticalRank = 0;
    }

    /// <summary>Only the raised ranks back to neutral.</summary>
    public void RankUpReset()
    {
        if (_varyParam.Attack > 0) _varyParam.Attack = 0;
        if (_varyParam.Defence > 0) _varyParam.Defence = 0;
        if (_varyParam.SpAttack > 0) _varyParam.SpAttack = 0;
        if (_varyParam.SpDefence > 0) _varyParam.SpDefence = 0;
        if (_varyParam.Agility > 0) _varyParam.Agility = 0;
        if (_varyParam.Hit > 0) _varyParam.Hit = 0;
        if (_varyParam.Avoid > 0) _varyParam.Avoid = 0;
    }

    /// <summary>Only the lowered ranks back to neutral. Returns true if any was lowered.</summary>
    public bool RankRecover()
    {
        bool any = false;
        if (_varyParam.Attack < 0) { _varyParam.Attack = 0; any = true; }
        if (_varyParam.Defence < 0) { _varyParam.Defence = 0; any = true; }
        if (_varyParam.SpAttack < 0) { _varyParam.SpAttack = 0; any = true; }
        if (_varyParam.SpDefence < 0) { _varyParam.SpDefence = 0; any = true; }
        if (_varyParam.Agility < 0) { _varyParam.Agility = 0; any = true; }
        if (_varyParam.Hit < 0) { _varyParam.Hit = 0; any = true; }
        if (_varyParam.Avoid < 0) { _varyParam.Avoid = 0; any = true; }
        return any;
    }

    public byte GetCriticalRank() => _criticalRank;
    /// <summary>The critical rank as stored, for copying it to another unit.</summary>
    public byte GetCriticalRankPure() => _criticalRank;
    /// <summary>Adds to the critical rank (0..3). Returns false when nothing changed.</summary>
    public bool AddCriticalRank(int value)
    {
        int next = Math.Clamp(_criticalRank + value, 0, CriticalRankMax);
        if (next == _criticalRank) return false;
        _criticalRank = (byte)next;
        return true;
    }

    /// <summary>Raises the strengthen rate (tenths) of a stat given as a ValueID.</summary>
    public void AddStrengthValue(byte valueID, ushort value)
    {
        StatId id = StatOfValueID((ValueID)valueID);
        SetStrength(id, _coreParam.StrengthenParam.GetValue(id) + value);
    }
    public void SubStrengthValue(byte valueID, ushort value)
    {
        StatId id = StatOfValueID((ValueID)valueID);
        SetStrength(id, Math.Max(0, _coreParam.StrengthenParam.GetValue(id) - value));
    }
    private static StatId StatOfValueID(ValueID id) => id switch
    {
        ValueID.Attack or ValueID.AttackRank => StatId.Attack,
        ValueID.Defence or ValueID.DefenceRank => StatId.Defense,
        ValueID.SpAttack or ValueID.SpAttackRank => StatId.SpAtk,
        ValueID.SpDefence or ValueID.SpDefenceRank => StatId.SpDef,
        ValueID.Agility or ValueID.AgilityRank => StatId.Speed,
        _ => StatId.Hp,
    };
    private void SetStrength(StatId id, int value)
    {
        _coreParam.StrengthenParam.SetValue(id, (ushort)value);
        if (id == StatId.Hp) CorrectMaxHP();
        else BaseParamUpdate();
    }

    public byte GetSpActPriority() => _spActPriority;
    public void SetSpActPriority(byte priority) => _spActPriority = priority;

    // =========================================================================
    // Effort
    // =========================================================================

    public static byte DoryokuGetValue(in DoryokuParam work, StatId powerID) => powerID switch
    {
        StatId.Hp => work.SrcHp,
        StatId.Attack => work.SrcPow,
        StatId.Defense => work.SrcDef,
        StatId.SpAtk => work.SrcSpPow,
        StatId.SpDef => work.SrcSpDef,
        StatId.Speed => work.SrcAgi,
        _ => 0,
    };

    private const int EffortMax = 252;
    private const int EffortSumMax = 510;

    public bool IsEffortValueFull() => _doryokuParam.SrcSum >= EffortSumMax;

    /// <summary>Adds effort values, each at most 252 and all together at most 510.</summary>
    public void AddEffort(byte hp, byte atk, byte def, byte spAtk, byte spDef, byte agi)
    {
        AddEffortOne(ref _doryokuParam.SrcHp, hp);
        AddEffortOne(ref _doryokuParam.SrcPow, atk);
        AddEffortOne(ref _doryokuParam.SrcDef, def);
        AddEffortOne(ref _doryokuParam.SrcSpPow, spAtk);
        AddEffortOne(ref _doryokuParam.SrcSpDef, spDef);
        AddEffortOne(ref _doryokuParam.SrcAgi, agi);
    }

    private void AddEffortOne(ref byte value, byte add)
    {
        int room = Math.Min(EffortMax - value, EffortSumMax - _doryokuParam.SrcSum);
        int v = Math.Min((int)add, room);
        if (v <= 0) return;
        value += (byte)v;
        _doryokuParam.SrcSum += (ushort)v;
        _doryokuParam.IsModified = true;
    }

    // =========================================================================
    // Types
    // =========================================================================

    public PokeTypePair GetPokeType() => PokeTypePair.Make(_baseParam.Type1, _baseParam.Type2, _baseParam.TypeEx);
    public bool IsMatchType(PokeType type) => GetPokeType().IsMatch(type);
    public PokeType GetExType() => _baseParam.TypeEx;
    public ExTypeCause GetExTypeCause() => _baseParam.TypeExCause;
    public PokeType GetOriginalPokeType1() => _coreParam.UnitSourceParameter?.GetType1() ?? _baseParam.Type1;
    public PokeType GetOriginalPokeType2() => _coreParam.UnitSourceParameter?.GetType2() ?? _baseParam.Type2;

    /// <summary>Replaces the types (an added type in the pair is kept as given).</summary>
    public void ChangePokeType(PokeTypePair type, ExTypeCause cause)
    {
        _baseParam.Type1 = type.Type1;
        _baseParam.Type2 = type.Type2;
        _baseParam.TypeEx = type.TypeEx;
        _baseParam.TypeExCause = type.TypeEx == PokeType.Null ? ExTypeCause.None : cause;
    }

    /// <summary>Adds a third type (Trick-or-Treat, Forest's Curse).</summary>
    public void ExPokeType(PokeType type, ExTypeCause cause)
    {
        _baseParam.TypeEx = type;
        _baseParam.TypeExCause = cause;
    }

    // =========================================================================
    // Ability and item
    // =========================================================================

    public TokuseiNo GetTokuseiNo() => _tokusei;

    /// <summary>The ability unless gastro acid or neutralizing gas turns it off (then Null).</summary>
    public TokuseiNo GetEffectiveTokuseiNo()
    {
        if (CheckSick(WazaSick.GastroAcid)) return TokuseiNo.Null;
        if (IsTokuseiDisabledByKagakuHenkaGas()) return TokuseiNo.Null;
        return _tokusei;
    }

    public bool IsTokuseiDisabledByKagakuHenkaGas()
    {
        if (_fldSim == null || !_fldSim.IsNeutralizingGasEffective()) return false;
        return !_fldSim.CheckAbilityEffectiveUnderNeutralizingGas(_tokusei);
    }

    public void ChangeTokusei(TokuseiNo tokusei) => _tokusei = tokusei;

    public ushort GetItem() => _coreParam.Item;
    public void SetItem(ushort itemID) => _coreParam.Item = itemID;
    /// <summary>Removes the held item and remembers it as consumed.</summary>
    public void ConsumeItem(ushort itemID)
    {
        _coreParam.Item = 0;
        _coreParam.UsedItem = itemID;
        _consumedItem = itemID;
    }
    public ushort GetConsumedItem() => _consumedItem;
    public void ClearConsumedItem() => _consumedItem = 0;

    // =========================================================================
    // Moves and PP
    // =========================================================================

    /// <summary>The slot as seen in battle (Surface: changed by Mimic/Sketch/transform).</summary>
    private ref WazaCore Slot(int idx) => ref _waza[idx].Surface;
    private ref WazaCore SlotOrg(int idx) => ref _waza[idx].Truth;

    private static bool InRange(int idx) => idx >= 0 && idx < WazaSlotMax;

    public byte WAZA_GetCount() => _wazaCount;
    public byte WAZA_GetCount_Org() => _wazaCountOrg;
    public WazaNo WAZA_GetID(int idx) => InRange(idx) ? Slot(idx).Number : WazaNo.NULL;
    public WazaNo WAZA_GetID_Org(int idx) => InRange(idx) ? SlotOrg(idx).Number : WazaNo.NULL;
    public byte WAZA_GetPP(int idx) => InRange(idx) ? Slot(idx).Pp : (byte)0;
    /// <summary>How much PP the slot is missing.</summary>
    public byte WAZA_GetPPShort(int idx) => InRange(idx) ? (byte)(Slot(idx).PpMax - Slot(idx).Pp) : (byte)0;
    public byte WAZA_GetPPShort_Org(int idx) => InRange(idx) ? (byte)(SlotOrg(idx).PpMax - SlotOrg(idx).Pp) : (byte)0;

    public bool WAZA_IsPPFull(int idx, bool isSurface)
    {
        if (!InRange(idx)) return true;
        ref WazaCore c = ref isSurface ? ref Slot(idx) : ref SlotOrg(idx);
        return c.Pp >= c.PpMax;
    }

    /// <summary>The slot of a move, or WazaSlotMax when the unit does not know it.</summary>
    public byte WAZA_SearchIdx(WazaNo waza)
    {
        if (waza == WazaNo.NULL) return WazaSlotMax;
        for (byte i = 0; i < _wazaCount; i++)
        {
            if (Slot(i).Number == waza) return i;
        }
        return WazaSlotMax;
    }

    public byte WAZA_GetPP_ByNumber(WazaNo waza)
    {
        byte idx = WAZA_SearchIdx(waza);
        return idx < WazaSlotMax ? Slot(idx).Pp : (byte)0;
    }

    public bool WAZA_IsUsable(WazaNo waza) => WAZA_SearchIdx(waza) < WazaSlotMax;

    /// <summary>Uses PP; never below 0. Returns the PP actually taken. A linked slot updates both copies.</summary>
    public byte WAZA_DecrementPP(int idx, byte volume) => DecrementPP(idx, volume, isSurface: true);
    public byte WAZA_DecrementPP_Org(int idx, byte volume) => DecrementPP(idx, volume, isSurface: false);

    /// <summary>Restores PP; never above the max. Returns the PP actually restored.</summary>
    public byte WAZA_IncrementPP(int idx, byte volume) => IncrementPP(idx, volume, isSurface: true);
    public byte WAZA_IncrementPP_Org(int idx, byte volume) => IncrementPP(idx, volume, isSurface: false);

    private byte DecrementPP(int idx, byte volume, bool isSurface)
    {
        if (!InRange(idx)) return 0;
        ref WazaCore c = ref isSurface ? ref Slot(idx) : ref SlotOrg(idx);
        byte dec = Math.Min(volume, c.Pp);
        c.Pp -= dec;
        if (_waza[idx].IsLinked) (isSurface ? ref SlotOrg(idx) : ref Slot(idx)).Pp = c.Pp;
        return dec;
    }

    private byte IncrementPP(int idx, byte volume, bool isSurface)
    {
        if (!InRange(idx)) return 0;
        ref WazaCore c = ref isSurface ? ref Slot(idx) : ref SlotOrg(idx);
        byte inc = (byte)Math.Min((int)volume, c.PpMax - c.Pp);
        c.Pp += inc;
        if (_waza[idx].IsLinked) (isSurface ? ref SlotOrg(idx) : ref Slot(idx)).Pp = c.Pp;
        return inc;
    }

    public void WAZA_SetUsedFlag(int idx)
    {
        if (!InRange(idx)) return;
        Slot(idx).UsedFlag = 1;
        if (_waza[idx].IsLinked) SlotOrg(idx).UsedFlag = 1;
    }

    public bool WAZA_CheckUsed(int idx) => InRange(idx) && (Slot(idx).UsedFlag | Slot(idx).UsedFlagFix) != 0;

    /// <summary>Used in this battle (not counting use outside it).</summary>
    public bool WAZA_CheckUsedInAlive(int idx) => InRange(idx) && Slot(idx).UsedFlag != 0;

    public void WAZA_IncUsedCount(int idx)
    {
        if (!InRange(idx)) return;
        if (Slot(idx).UsedCount < byte.MaxValue) Slot(idx).UsedCount++;
    }

    public void WAZA_IncKillCount(int idx)
    {
        if (!InRange(idx)) return;
        if (Slot(idx).KillCount < byte.MaxValue) Slot(idx).KillCount++;
    }

    /// <summary>How many of the known moves have been used while the unit was alive.</summary>
    public byte WAZA_GetUsedCountInAlive()
    {
        byte n = 0;
        for (int i = 0; i < _wazaCount; i++)
        {
            if (WAZA_CheckUsedInAlive(i)) n++;
        }
        return n;
    }

    /// <summary>
    /// Puts another move in a slot (Mimic, Sketch, transform). isPermanent writes the real slot
    /// (Sketch); otherwise only the battle copy changes and the slot is unlinked until out.
    /// </summary>
    public void WAZA_UpdateID(int idx, WazaNo waza, byte ppMax, bool isPermanent)
    {
        if (!InRange(idx)) return;
        var c = new WazaCore { Number = waza, Pp = ppMax, PpMax = ppMax };
        _waza[idx].Surface = c;
        if (isPermanent)
        {
            _waza[idx].Truth = c;
            _waza[idx].IsLinked = true;
            _coreParam.UnitSourceParameter?.SetWaza((byte)idx, waza);
        }
        else
        {
            _waza[idx].IsLinked = false;
        }
        if (idx >= _wazaCount && waza != WazaNo.NULL) _wazaCount = (byte)(idx + 1);
    }

    public WazaNo GetPrevWazaID() => _prevWaza;
    public WazaNo GetPrevOrgWazaID() => _prevOrgWaza;
    public PokeType GetPrevWazaType() => _prevWazaType;
    public PokePosition GetPrevTargetPos() => _prevTargetPos;
    /// <summary>How many turns in a row the same move succeeded (Fury Cutter, Metronome item).</summary>
    public ushort GetWazaContCounter() => _wazaContCounter;

    /// <summary>Records the move used this turn and counts repeated uses of the same move.</summary>
    public void UpdateWazaProcResult(PokePosition targetPos, PokeType wazaType, bool isEffective, WazaNo waza, WazaNo orgWaza)
    {
        if (isEffective && waza == _prevWazaEffective)
        {
            if (_wazaContCounter < ushort.MaxValue) _wazaContCounter++;
        }
        else
        {
            _wazaContCounter = (ushort)(isEffective ? 1 : 0);
        }
        _prevWazaEffective = isEffective ? waza : WazaNo.NULL;
        _prevWaza = waza;
        _prevOrgWaza = orgWaza;
        _prevWazaType = wazaType;
        _prevTargetPos = targetPos;
    }

    /// <summary>The move a choice item locks the unit to, or NULL.</summary>
    public WazaNo GetKodawariWazaID() =>
        CheckSick(WazaSick.ChoiceLock) ? (WazaNo)GetSickCont(WazaSick.ChoiceLock).Param : WazaNo.NULL;

    /// <summary>The move the unit is locked into (Encore, Outrage and the like), or NULL.</summary>
    public WazaNo GetWazaLockID()
    {
        if (CheckSick(WazaSick.MoveLock)) return (WazaNo)GetSickCont(WazaSick.MoveLock).Param;
        if (CheckSick(WazaSick.Rampage)) return (WazaNo)GetSickCont(WazaSick.Rampage).Param;
        if (CheckSick(WazaSick.Encore)) return (WazaNo)GetSickCont(WazaSick.Encore).Param;
        return WazaNo.NULL;
    }

    public void CombiWaza_SetParam(byte combiPokeID, WazaNo waza)
    {
        _combiPokeID = combiPokeID;
        _combiWaza = waza;
    }
    public bool CombiWaza_IsSetParam() => _combiWaza != WazaNo.NULL;
    private void CombiWaza_ClearParam()
    {
        _combiWaza = WazaNo.NULL;
        _combiPokeID = 0;
    }

    // =========================================================================
    // Damage records
    // =========================================================================

    /// <summary>Records damage taken this turn (turn 0 is the current turn).</summary>
    public void WAZADMGREC_Add(byte atkPokeID, PokePosition atkPos, PokeType wazaType, WazaDamageType damageType, WazaNo waza, ushort damage)
    {
        byte n = _wazaDmgRecCount[0];
        if (n >= BattleUnitDefConstants.WazaDmgRecMax) return;
        _wazaDmgRec[0, n].Setup(atkPokeID, atkPos, waza, wazaType, damage, damageType);
        _wazaDmgRecCount[0] = (byte)(n + 1);
    }

    /// <summary>The idx-th record of turn (0 = this turn, 1 = last turn). False when there is none.</summary>
    public bool WAZADMGREC_Get(int turn, int idx, out WazaDamageRecord rec)
    {
        if (turn >= 0 && turn < BattleUnitDefConstants.WazaDmgRecTurnMax && idx >= 0 && idx < _wazaDmgRecCount[turn])
        {
            rec = _wazaDmgRec[turn, idx];
            return true;
        }
        rec = default;
        return false;
    }

    /// <summary>Moves the records one turn back at turn start.</summary>
    private void WAZADMGREC_TurnShift()
    {
        for (int t = BattleUnitDefConstants.WazaDmgRecTurnMax - 1; t > 0; t--)
        {
            for (int i = 0; i < BattleUnitDefConstants.WazaDmgRecMax; i++) _wazaDmgRec[t, i] = _wazaDmgRec[t - 1, i];
            _wazaDmgRecCount[t] = _wazaDmgRecCount[t - 1];
        }
        _wazaDmgRecCount[0] = 0;
    }

    // =========================================================================
    // Status conditions
    // =========================================================================

    /// <summary>The basic condition (paralysis .. poison) or None.</summary>
    public PokeSick GetPokeSick()
    {
        for (int i = (int)WazaSick.Paralysis; i <= (int)WazaSick.Poison; i++)
        {
            if (!_coreParam.SickContArray[i].IsNull) return (PokeSick)i;
        }
        return PokeSick.None;
    }

    public bool CheckSick(WazaSick sick)
    {
        if (sick == WazaSick.None || sick >= WazaSick.Max) return false;
        return !_coreParam.SickContArray[(int)sick].IsNull;
    }

    public SickCont GetSickCont(WazaSick sick) =>
        sick > WazaSick.None && sick < WazaSick.Max ? _coreParam.SickContArray[(int)sick] : SickCont.MakeNull();

    /// <summary>Turns the condition has lasted.</summary>
    public byte GetSickTurnCount(WazaSick sick) =>
        sick > WazaSick.None && sick < WazaSick.Max ? _coreParam.WazaSickCounter[(int)sick] : (byte)0;

    /// <summary>True during the last turn of a turn-limited condition (it ends at this turn's end).</summary>
    public bool IsSickLastTurn(WazaSick sick)
    {
        if (!CheckSick(sick)) return false;
        var cont = GetSickCont(sick);
        if (cont.Type != SickContType.Turn && cont.Type != SickContType.PokeTurn) return false;
        return GetSickTurnCount(sick) + 1 >= cont.GetTurnMax();
    }

    /// <summary>
    /// Gives a condition. A basic condition replaces the other basic one (a unit has at most one).
    /// </summary>
    public void SetWazaSick(WazaSick sick, SickCont cont)
    {
        if (sick == WazaSick.None || sick >= WazaSick.Max) return;
        if (BattleCalcHelpers.IsBasicSickID(sick))
        {
            CurePokeSick();
        }
        _coreParam.SickContArray[(int)sick] = cont;
        _coreParam.WazaSickCounter[(int)sick] = 0;
    }

    public void CureWazaSick(WazaSick sick)
    {
        if (sick == WazaSick.None || sick >= WazaSick.Max) return;
        _coreParam.SickContArray[(int)sick] = SickCont.MakeNull();
        _coreParam.WazaSickCounter[(int)sick] = 0;
    }

    /// <summary>Cures the basic condition.</summary>
    public void CurePokeSick()
    {
        for (int i = (int)WazaSick.Paralysis; i <= (int)WazaSick.Poison; i++)
        {
            CureWazaSick((WazaSick)i);
        }
    }

    /// <summary>Cures the conditions that depend on pokeID (bind, leech seed, infatuation, ...).</summary>
    public void CureWazaSickDependPoke(byte pokeID)
    {
        for (int i = (int)WazaSick.Confusion; i < (int)WazaSick.Max; i++)
        {
            var cont = _coreParam.SickContArray[i];
            if (cont.IsNull) continue;
            if ((cont.Type == SickContType.Poke || cont.Type == SickContType.PokeTurn) && cont.GetDependentPokeId() == pokeID)
            {
                CureWazaSick((WazaSick)i);
            }
        }
    }

    /// <summary>
    /// One end-of-turn step of a condition: counts the turn, and cures a turn-limited condition
    /// whose turns are over. hit tells whether the unit has the condition, oldCont is the state
    /// before the step, cured whether it ended now.
    /// </summary>
    public void WazaSick_TurnCheck(WazaSick sick, out bool hit, out SickCont oldCont, out bool cured)
    {
        oldCont = GetSickCont(sick);
        hit = CheckSick(sick);
        cured = false;
        if (!hit) return;
        // Sleep and confusion count down on the unit's own action (CheckNemuriWakeUp,
        // CheckKonranWakeUp), not at the turn's end.
        if (sick == WazaSick.Sleep || sick == WazaSick.Confusion) return;
        int i = (int)sick;
        if (_coreParam.WazaSickCounter[i] < byte.MaxValue) _coreParam.WazaSickCounter[i]++;
        byte max = oldCont.GetTurnMax();
        if ((oldCont.Type == SickContType.Turn || oldCont.Type == SickContType.PokeTurn) && _coreParam.WazaSickCounter[i] >= max)
        {
            CureWazaSick(sick);
            cured = true;
        }
    }

    /// <summary>Sleep or, with IncludeZettaiNemuri, the always-asleep ability.</summary>
    public bool CheckNemuri(NemuriCheckMode mode)
    {
        if (CheckSick(WazaSick.Sleep)) return true;
        return mode == NemuriCheckMode.IncludeZettaiNemuri && GetEffectiveTokuseiNo() == TokuseiNo.Zettainemuri;
    }

    /// <summary>Counts a turn of sleep on the unit's action; true when it wakes up (the caller cures it).</summary>
    public bool CheckNemuriWakeUp() => CountActionTurn(WazaSick.Sleep);

    /// <summary>Counts a turn of confusion on the unit's action; true when it ends (the caller cures it).</summary>
    public bool CheckKonranWakeUp() => CountActionTurn(WazaSick.Confusion);

    private bool CountActionTurn(WazaSick sick)
    {
        if (!CheckSick(sick)) return false;
        int i = (int)sick;
        var cont = _coreParam.SickContArray[i];
        if (cont.Type != SickContType.Turn && cont.Type != SickContType.PokeTurn) return false;
        if (_coreParam.WazaSickCounter[i] < byte.MaxValue) _coreParam.WazaSickCounter[i]++;
        return _coreParam.WazaSickCounter[i] >= cont.GetTurnMax();
    }

    /// <summary>Badly poisoned (toxic).</summary>
    public bool CheckMoudoku() => CheckSick(WazaSick.Poison) && GetSickCont(WazaSick.Poison).IsToxic;

    /// <summary>
    /// End-of-turn damage of a condition: burn 1/16, poison 1/8, toxic n/16 growing each turn,
    /// bind 1/8, leech seed 1/8, curse 1/4, nightmare 1/4 of max HP (at least 1). Others 0.
    /// </summary>
    public uint CalcSickDamage(WazaSick sick)
    {
        uint maxHP = GetOriginalMaxHP();
        switch (sick)
        {
            case WazaSick.Burn:
                return BattleCalcHelpers.QuotMaxHP(maxHP, 16);
            case WazaSick.Poison:
                if (CheckMoudoku())
                {
                    // The turn end counts the turn before the damage, so the first turn deals 1/16.
                    uint n = (uint)Math.Max(1, (int)GetSickTurnCount(WazaSick.Poison));
                    if (n > 15) n = 15;
                    return Math.Max(1u, maxHP * n / 16);
                }
                return BattleCalcHelpers.QuotMaxHP(maxHP, 8);
            case WazaSick.Bind:
            case WazaSick.LeechSeed:
                return BattleCalcHelpers.QuotMaxHP(maxHP, 8);
            case WazaSick.Curse:
            case WazaSick.Nightmare:
                return BattleCalcHelpers.QuotMaxHP(maxHP, 4);
            default:
                return 0;
        }
    }

    // =========================================================================
    // Flags and counters
    // =========================================================================

    public bool TURNFLAG_Get(TurnFlag flag) => flag < TurnFlag.Max && _turnFlag[(int)flag];
    public void TURNFLAG_Set(TurnFlag flag) { if (flag < TurnFlag.Max) _turnFlag[(int)flag] = true; }
    public void TURNFLAG_ForceOff(TurnFlag flag) { if (flag < TurnFlag.Max) _turnFlag[(int)flag] = false; }

    public bool CONTFLAG_Get(ContFlag flag) => flag < ContFlag.Max && _contFlag[(int)flag];
    public void CONTFLAG_Set(ContFlag flag) { if (flag < ContFlag.Max) _contFlag[(int)flag] = true; }
    public void CONTFLAG_Clear(ContFlag flag) { if (flag < ContFlag.Max) _contFlag[(int)flag] = false; }

    /// <summary>The flag of the hidden state (fly, dig, dive, shadow force), or ContFlag.Max.</summary>
    public ContFlag CONTFLAG_CheckWazaHide()
    {
        if (CONTFLAG_Get(ContFlag.SoraWoTobu)) return ContFlag.SoraWoTobu;
        if (CONTFLAG_Get(ContFlag.AnaWoHoru)) return ContFlag.AnaWoHoru;
        if (CONTFLAG_Get(ContFlag.Diving)) return ContFlag.Diving;
        if (CONTFLAG_Get(ContFlag.ShadowDive)) return ContFlag.ShadowDive;
        return ContFlag.Max;
    }
    public bool IsWazaHide() => CONTFLAG_CheckWazaHide() != ContFlag.Max;

    /// <summary>Lifting a target in Sky Drop (the target has WazaSick.FreeFall).</summary>
    public bool IsUsingFreeFall() => COUNTER_Get(Counter.FreeFall) != 0;

    public bool PERMFLAG_Get(PermFlag flag) => flag < PermFlag.Max && _permFlag[(int)flag];
    public void PERMFLAG_Set(PermFlag flag) { if (flag < PermFlag.Max) _permFlag[(int)flag] = true; }
    /// <summary>Caught by a ball in this battle.</summary>
    public bool IsCaptured() => PERMFLAG_Get(PermFlag.Captured);

    public byte COUNTER_Get(Counter counter) => counter < Counter.Max ? _counter[(int)counter] : (byte)0;
    public void COUNTER_Set(Counter counter, byte value) { if (counter < Counter.Max) _counter[(int)counter] = value; }

    public void PERMCOUNTER_Set(PermCounter counter, uint value)
    {
        if (counter < PermCounter.Count) _permCounter[(int)counter] = Math.Min(value, BattleUnitDefConstants.PermCounterMax);
    }
    public void PERMCOUNTER_Add(PermCounter counter, uint value)
    {
        if (counter < PermCounter.Count) PERMCOUNTER_Set(counter, _permCounter[(int)counter] + value);
    }

    public byte GetKillCount() => _coreParam.KillCount;
    public void IncKillCount() { if (_coreParam.KillCount < byte.MaxValue) _coreParam.KillCount++; }

    /// <summary>Turns on the field since it came in.</summary>
    public ushort GetTurnCount() => _turnCount;
    public void IncTurnCount()
    {
        if (_turnCount < ushort.MaxValue) _turnCount++;
        if (_coreParam.TotalTurnCount < ushort.MaxValue) _coreParam.TotalTurnCount++;
    }
    /// <summary>Called when the unit comes onto the field: notes the turn and that it entered the battle.</summary>
    public void SetAppearTurn(uint turn)
    {
        _appearedTurn = (ushort)Math.Min(turn, ushort.MaxValue);
        _coreParam.HasEnteredBattle = true;
    }

    /// <summary>Turn start: clears the turn flags and moves the damage records back a turn.</summary>
    public void TurnCheck()
    {
        Array.Clear(_turnFlag);
        WAZADMGREC_TurnShift();
    }

    // Who the unit has faced (for experience sharing).
    public void CONFRONT_REC_Set(byte pokeID)
    {
        for (int i = 0; i < _coreParam.ConfrontRecCount; i++)
        {
            if (_coreParam.ConfrontRec[i] == pokeID) return;
        }
        if (_coreParam.ConfrontRecCount < _coreParam.ConfrontRec.Length)
        {
            _coreParam.ConfrontRec[_coreParam.ConfrontRecCount++] = pokeID;
        }
    }
    public bool CONFRONT_REC_IsMatch(byte pokeID)
    {
        for (int i = 0; i < _coreParam.ConfrontRecCount; i++)
        {
            if (_coreParam.ConfrontRec[i] == pokeID) return true;
        }
        return false;
    }

    // =========================================================================
    // Substitute
    // =========================================================================

    public bool MIGAWARI_IsExist() => _migawariHP > 0;
    public ushort MIGAWARI_GetHP() => _migawariHP;
    public void MIGAWARI_Create(ushort hp) => _migawariHP = hp;
    public void MIGAWARI_Delete() => _migawariHP = 0;

    /// <summary>
    /// The substitute takes the damage. damage becomes what it actually took (at most its HP).
    /// Returns true when the substitute broke.
    /// </summary>
    public bool MIGAWARI_AddDamage(ref ushort damage)
    {
        if (_migawariHP == 0) { damage = 0; return false; }
        if (damage >= _migawariHP)
        {
            damage = _migawariHP;
            _migawariHP = 0;
            return true;
        }
        _migawariHP -= damage;
        return false;
    }

    // =========================================================================
    // Transform
    // =========================================================================

    public bool HENSIN_Check() => _coreParam.IsHensin;

    /// <summary>Whether this unit can transform into target.</summary>
    public bool HENSIN_CheckEnable(BattleUnit target)
    {
        if (target == null || target == this) return false;
        if (HENSIN_Check() || target.HENSIN_Check()) return false;
        if (target.MIGAWARI_IsExist() || target.IsFakeEnable() || IsFakeEnable()) return false;
        if (target.IsWazaHide()) return false;
        return true;
    }

    /// <summary>
    /// Transforms into target: copies types, stats (not HP), ranks, ability, weight and moves
    /// (each with 5 PP, or its max when lower). HP, level, item and conditions stay.
    /// </summary>
    public bool HENSIN_Set(BattleUnit target)
    {
        if (!HENSIN_CheckEnable(target)) return false;
        _baseParam.Attack = target._baseParam.Attack;
        _baseParam.Defence = target._baseParam.Defence;
        _baseParam.SpAttack = target._baseParam.SpAttack;
        _baseParam.SpDefence = target._baseParam.SpDefence;
        _baseParam.Agility = target._baseParam.Agility;
        _baseParam.Type1 = target._baseParam.Type1;
        _baseParam.Type2 = target._baseParam.Type2;
        _baseParam.TypeEx = target._baseParam.TypeEx;
        _baseParam.TypeExCause = target._baseParam.TypeExCause;
        _varyParam = target._varyParam;
        _criticalRank = target._criticalRank;
        _tokusei = target._tokusei;
        _weight = target._weight;
        _wazaCount = target._wazaCount;
        for (int i = 0; i < WazaSlotMax; i++)
        {
            var src = target._waza[i].Surface;
            byte pp = (byte)Math.Min(5, (int)src.PpMax);
            _waza[i].Surface = new WazaCore { Number = src.Number, Pp = pp, PpMax = pp };
            _waza[i].IsLinked = false;
        }
        _coreParam.IsHensin = true;
        return true;
    }

    // =========================================================================
    // Switching out / fainting
    // =========================================================================

    /// <summary>
    /// What a switch-out clears: ranks, the conditions that end on leaving (all but the basic
    /// one), substitute, transform, turn and continuous flags, counters, the move history and the
    /// battle copies of the move slots. The basic condition and HP stay.
    /// </summary>
    public virtual void Clear_ForOut()
    {
        RankReset();
        for (int i = (int)WazaSick.Confusion; i < (int)WazaSick.Max; i++)
        {
            CureWazaSick((WazaSick)i);
        }
        // Toxic counts from the start again after a switch.
        _coreParam.WazaSickCounter[(int)WazaSick.Poison] = 0;
        ClearBattleWork();
        RestoreFromHensin();
    }

    /// <summary>
    /// What fainting clears: every condition (the basic one too), and everything a switch-out
    /// clears. HP stays 0.
    /// </summary>
    public virtual void Clear_ForDead()
    {
        RankReset();
        for (int i = (int)WazaSick.Paralysis; i < (int)WazaSick.Max; i++)
        {
            CureWazaSick((WazaSick)i);
        }
        ClearBattleWork();
        RestoreFromHensin();
        _coreParam.Hp = 0;
    }

    private void ClearBattleWork()
    {
        _migawariHP = 0;
        Array.Clear(_turnFlag);
        Array.Clear(_contFlag);
        Array.Clear(_counter);
        _prevWaza = WazaNo.NULL;
        _prevOrgWaza = WazaNo.NULL;
        _prevWazaEffective = WazaNo.NULL;
        _prevWazaType = PokeType.Null;
        _prevTargetPos = PokePosition.Null;
        _wazaContCounter = 0;
        _spActPriority = 0;
        _turnCount = 0;
        CombiWaza_ClearParam();
        Array.Clear(_wazaDmgRecCount);
        _coreParam.IsFakeEnable = false;
        _viewSrcPokeID = _coreParam.MyID;
        _consumedItem = 0;
    }

    /// <summary>Drops the transformed state and the borrowed move slots; types and stats are re-read.</summary>
    private void RestoreFromHensin()
    {
        _coreParam.IsHensin = false;
        for (int i = 0; i < WazaSlotMax; i++)
        {
            _waza[i].Surface = _waza[i].Truth;
            _waza[i].IsLinked = true;
        }
        _wazaCount = _wazaCountOrg;
        if (_coreParam.UnitSourceParameter != null)
        {
            SetupBySrcDataBase(true, true);
            _tokusei = _coreParam.DefaultTokusei;
            UpdateWeight();
        }
    }

    private void ClearAllWork()
    {
        _baseParam = default;
        _baseParam.Type1 = PokeType.Null;
        _baseParam.Type2 = PokeType.Null;
        _baseParam.TypeEx = PokeType.Null;
        _varyParam = default;
        for (int i = 0; i < WazaSlotMax; i++) _waza[i] = default;
        _wazaCount = 0;
        _wazaCountOrg = 0;
        _tokusei = TokuseiNo.Null;
        _weight = WeightMin;
        _criticalRank = 0;
        Array.Clear(_permFlag);
        Array.Clear(_permCounter);
        ClearBattleWork();
    }

    /// <summary>What Baton Pass hands on: ranks, critical rank, substitute and the passable conditions.</summary>
    public void CopyBatonTouchParams(BattleUnit user)
    {
        _varyParam = user._varyParam;
        _criticalRank = user._criticalRank;
        _migawariHP = user._migawariHP;
        for (int i = (int)WazaSick.Confusion; i < (int)WazaSick.Max; i++)
        {
            var sick = (WazaSick)i;
            if (user.CheckSick(sick) && BattleSickHelper.CheckBatonTouchInherit(sick, user.GetTokuseiNo()))
            {
                _coreParam.SickContArray[i] = user._coreParam.SickContArray[i];
                _coreParam.WazaSickCounter[i] = user._coreParam.WazaSickCounter[i];
            }
        }
        if (user.CONTFLAG_Get(ContFlag.KiaiDame)) CONTFLAG_Set(ContFlag.KiaiDame);
    }
}
