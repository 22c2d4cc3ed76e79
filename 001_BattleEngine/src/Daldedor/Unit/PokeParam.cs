/*
 * Extends BattleUnit with the species and form numbers of a unit whose source data implements
 * IDaldedorSourceParameter. Setup captures the core numbers once, SetupBySrcDataBase refreshes the
 * base species, and the current form changes through ChangeForm and returns to the core form when
 * the unit leaves the field. The class also writes battle state back to the source data and
 * handles level-ups from experience. Serialize appends the four numbers after the base class's
 * data. If the source data is of another type, Setup leaves the numbers at Null and None.
 */
using BattleEngine.Core.Types;
using BattleEngine.Daldedor.Unit;

namespace BattleEngine.Daldedor.Unit;

public class PokeParam : BattleUnit
{
    /// <summary>
    /// The core pair is the unit's own species and form from Setup; _baseDevNo follows base-data
    /// reloads and henshin copies, and _formNo is the form in use.
    /// </summary>
    private DevNo _coreDevNo;
    private FormNo _coreFormNo;
    private DevNo _baseDevNo;
    private FormNo _formNo;

    public PokeParam(IFieldStatusQuery fieldStatus)
        : base(fieldStatus)
    {
        _coreDevNo = DevNo.Null;
        _coreFormNo = FormNo.None;
        _baseDevNo = DevNo.Null;
        _formNo = FormNo.None;
    }

    public override void Setup(in SetupParam setupParam)
    {
        base.Setup(setupParam);
        if (_coreParam.UnitSourceParameter is IDaldedorSourceParameter pokeData)
        {
            _coreDevNo = pokeData.GetDevNo();
            _coreFormNo = pokeData.GetFormNo();
            _baseDevNo = _coreDevNo;
            _formNo = _coreFormNo;
        }
    }

    /// <summary>
    /// HenshinCopyFrom brings over _baseDevNo and _formNo, and CopyFrom then gives the new unit its
    /// own source object through Clone.
    /// </summary>
    public override BattleUnit Clone()
    {
        var newUnit = new PokeParam(_fldSim);
        newUnit.HenshinCopyFrom(this);
        newUnit._coreParam.CopyFrom(_coreParam);
        newUnit._coreDevNo = _coreDevNo;
        newUnit._coreFormNo = _coreFormNo;
        return newUnit;
    }

    // -- Identification ---
    public override bool IsDaldedor() => true;
    public override bool IsDaldedor(DevNo devNo) => _coreDevNo == devNo;
    public override bool IsDaldedor(DevNo devNo, FormNo formNo) => _coreDevNo == devNo && _formNo == formNo;
    public DevNo GetDevNo() => _coreDevNo;
    /// <summary>
    /// While HENSIN_Check is true this returns _baseDevNo; otherwise it returns the core species.
    /// </summary>
    public DevNo GetHenshinDevNo() => HENSIN_Check() ? _baseDevNo : _coreDevNo;
    public override FormNo GetFormNo() => _formNo;

    // -- Base Data ---
    protected override void SetupBySrcData(bool fReflectHP, bool fParamUpdate, bool fTokuseiUpdate, bool fWeightUpdate)
    {
        base.SetupBySrcData(fReflectHP, fParamUpdate, fTokuseiUpdate, fWeightUpdate);
        // Only the form is refreshed here; the base species is refreshed in SetupBySrcDataBase.
        if (_coreParam.UnitSourceParameter is IDaldedorSourceParameter pmData)
        {
            _formNo = pmData.GetFormNo();
        }
    }

    protected override void SetupBySrcDataBase(bool fTypeUpdate, bool fParamUpdate)
    {
        base.SetupBySrcDataBase(fTypeUpdate, fParamUpdate);
        if (_coreParam.UnitSourceParameter is IDaldedorSourceParameter pmData)
        {
            _baseDevNo = pmData.GetDevNo();
        }
    }

    protected override void HenshinCopyFrom(BattleUnit src)
    {
        base.HenshinCopyFrom(src);
        if (src is PokeParam pmSrc)
        {
            _baseDevNo = pmSrc._baseDevNo;
            _formNo = pmSrc._formNo;
        }
    }

    // -- Form Management ---
    public override void Clear_ForOut()
    {
        base.Clear_ForOut();
        // A form set with dontResetFormByOut survives leaving the field; otherwise the core form
        // is restored both here and in the source data.
        if (!_coreParam.DontResetFormByOut && _formNo != _coreFormNo)
        {
            _formNo = _coreFormNo;
            ChangeFormInternal(_coreFormNo);
        }
    }

    public override void Clear_ForDead()
    {
        base.Clear_ForDead();
        // Pushes the current form back to the source data, then recomputes max HP and weight.
        ChangeFormInternal(_formNo);
        CorrectMaxHP();
        UpdateWeight();
    }

    public void ChangeForm(FormNo formNo, bool dontResetFormByOut = false)
    {
        _formNo = formNo;
        // Each call overwrites the flag, so RevertChangeForm, which passes the default, also
        // clears it.
        _coreParam.DontResetFormByOut = dontResetFormByOut;
        ChangeFormInternal(formNo);
        // Rebuilds params, ability and weight from the changed source data without reflecting HP,
        // then calls CorrectMaxHP.
        SetupBySrcData(false, true, true, true);
        CorrectMaxHP();
    }

    public void RevertChangeForm()
    {
        if (_formNo != _coreFormNo)
        {
            ChangeForm(_coreFormNo);
        }
    }

    private void ChangeFormInternal(FormNo formNo)
    {
        if (_coreParam.UnitSourceParameter is IDaldedorSourceParameter pmData)
        {
            pmData.ChangeForm(formNo);
        }
    }

    // -- PP Reflection ---
    public void ReflectToPP(bool fDefaultForm)
    {
        var ppData = _coreParam.UnitSourceParameter;
        if (ppData == null) return;
        // Effort values are written only when modified, while experience, HP, status, PP and item
        // are written every time; the core form is set only on request.
        if (_doryokuParam.IsModified)
        {
            DoryokuPutToPP(ref _doryokuParam, ppData);
        }
        ppData.SetExp(_coreParam.Exp);
        ppData.SetHp(GetHP());
        var sick = GetPokeSick();
        ppData.SetSick(sick);
        WazaWorkReflectToPP();
        if (fDefaultForm && _coreParam.UnitSourceParameter is IDaldedorSourceParameter pmData)
        {
            pmData.ChangeForm(_coreFormNo);
        }
        ppData.SetItem(_coreParam.Item);
    }

    private void WazaWorkReflectToPP()
    {
        var ppData = _coreParam.UnitSourceParameter;
        if (ppData == null) return;
        for (int i = 0; i < 4; i++)
        {
            // Writes the Truth PP of each of the four move slots.
            ppData.SetWazaPP((byte)i, _waza[i].Truth.Pp);
        }
    }

    private void DoryokuPutToPP(ref DoryokuParam work, IUnitSourceParameter src)
    {
        // Pushes one effort value per stat in PokePowerIdTable.
        foreach (var powerId in BattleCalcHelpers.PokePowerIdTable)
        {
            byte value = BattleUnit.DoryokuGetValue(work, powerId);
            src.ChangeEffortPower(powerId, value);
        }
    }

    // -- Daldedor Source Param access ---
    public IDaldedorSourceParameter GetDaldedorSourceParam() =>
        _coreParam.UnitSourceParameter as IDaldedorSourceParameter;

    // -- Experience ---
    public override bool AddExp(uint exp)
    {
        uint curLevel = GetLevel();
        // At the maximum level nothing changes and false is returned, so the experience is not
        // stored at all.
        if (curLevel >= BattleConstants.MaxPokeLevel) return false;
        uint curExp = GetExp();
        uint newExp = curExp + exp;
        var src = _coreParam.UnitSourceParameter;
        // Without Daldedor data there is no level table, so experience accumulates but can never
        // cause a level-up.
        if (!(src is IDaldedorSourceParameter pmSrc))
        {
            _coreParam.Exp = newExp;
            return false;
        }
        // Compares only against the next level's threshold; below it, the experience is stored and
        // mirrored to the source without a level change.
        uint nextLevelNeeds = pmSrc.GetMinExp((byte)(curLevel + 1));
        if (newExp < nextLevelNeeds)
        {
            _coreParam.Exp = newExp;
            src.SetExp(GetExp());
            return false;
        }
        // The old max HP is kept so that HP rises by the same gain: max 100 becoming 108 with HP
        // 60 gives HP 68.
        ushort oldMaxHp = GetMaxHP();
        // The source writes that follow are wrapped in StartFastMode and EndFastMode, which
        // receives the earlier mode state back.
        bool fOldFast = src.StartFastMode();
        DoryokuPutToPP(ref _doryokuParam, src);
        _coreParam.Exp = newExp;
        src.SetExp(GetExp());
        ushort newHpMax = GetBasePower(StatId.Hp, true);
        _coreParam.HpMax = newHpMax;
        // The new level is read from the source after the experience has been written, not
        // computed here.
        _coreParam.Level = (byte)src.GetLevel();
        ushort addHp = (ushort)(GetMaxHP() - oldMaxHp);
        _coreParam.Hp = (ushort)(GetHP() + addHp);
        src.SetHp(GetHP());
        // Base params are recalculated only when HENSIN_Check is false.
        if (!HENSIN_Check())
        {
            BaseParamUpdate();
        }
        WazaWorkReflectToPP();
        src.EndFastMode(fOldFast);
        PERMFLAG_Set(PermFlag.LevelUp);
        return true;
    }

    public override uint GetGiveExp()
    {
        var src = _coreParam.UnitSourceParameter;
        return src == null ? 0 : src.GetGiveExp();
    }

    public override byte GetGiveEffort(StatId powerID)
    {
        if (_coreParam.UnitSourceParameter is IDaldedorSourceParameter pmData)
        {
            return pmData.GetGiveEffortPower(powerID);
        }
        return 0;
    }

    // -- Serialization ---
    public override int Serialize(byte[] buffer)
    {
        // Base data comes first; the four numbers follow as 16-bit values (8 bytes, matching
        // GetSerializedDataSize), and Deserialize must read them in the same order.
        int offset = base.Serialize(buffer);
        using var ms = new System.IO.MemoryStream(buffer, offset, buffer.Length - offset);
        using var bw = new System.IO.BinaryWriter(ms);
        bw.Write((ushort)_coreDevNo);
        bw.Write((ushort)_coreFormNo);
        bw.Write((ushort)_baseDevNo);
        bw.Write((ushort)_formNo);
        return offset + (int)ms.Position;
    }

    public override int Deserialize(byte[] data)
    {
        int offset = base.Deserialize(data);
        // Reading starts where the base class stopped, and the returned offset points just past
        // these 8 bytes.
        using var ms = new System.IO.MemoryStream(data, offset, data.Length - offset);
        using var br = new System.IO.BinaryReader(ms);
        _coreDevNo = (DevNo)br.ReadUInt16();
        _coreFormNo = (FormNo)br.ReadUInt16();
        _baseDevNo = (DevNo)br.ReadUInt16();
        _formNo = (FormNo)br.ReadUInt16();
        return offset + (int)ms.Position;
    }

    public override int GetSerializedDataSize()
    {
        return base.GetSerializedDataSize() + 8;
    }
}
