/*
 * Answers an AI's queries about a battle as plain integers and booleans, drawing on units,
 * parties, side and field state, move data and a damage simulator. The constructor supplies only
 * the random source. Setup must run next to attach the judge, environment, simulator and move
 * data, because almost every query reaches one of them. Unit lookups go through the private
 * GetUnitParam. Many queries use a client ID to decide what the AI may see: a rival's ability
 * counts only once it is revealed, and in several move checks a rival's move counts only once it
 * has been used. Ability guesses and percentage checks draw from one shared random source, so each
 * draw changes later results.
 */
using BattleEngine.BattleEnv;
using BattleEngine.Core.Math;
using BattleEngine.Core.Types;
using BattleEngine.Event;
using BattleEngine.Field;
using BattleEngine.Daldedor.Party;
using BattleEngine.Daldedor.Unit;
using BattleEngine.Recorder;
using BattleEngine.Rule;
using BattleEngine.Section;
using System;

namespace BattleEngine.AI;

public class BattleAiCommand
{
    /// <summary>
    /// The judge holds the score that the score methods change, and the client ID that sets which
    /// side the AI views the battle from. This field and the next three are set only by Setup, so
    /// they stay null until it runs.
    /// </summary>
    private AiJudge _aiJudge;
    private BattleEnv.BattleEnv _battleEnv;
    private BattleSimulator _battleSimulator;
    private IWazaDataProvider _wazaData;
    /// <summary>
    /// The ability guess and CheckOccurWithPercentage both read from this source, and each draw
    /// advances it for every later caller.
    /// </summary>
    private readonly BattleRandom _random;

    /// <summary>
    /// Bundles the three engine objects that Setup copies into fields; the move data provider is
    /// passed to Setup separately.
    /// </summary>
    public struct SetupParam
    {
        public AiJudge AiJudge;
        public BattleEnv.BattleEnv BattleEnv;
        public BattleSimulator BattleSimulator;
    }

    /// <summary>
    /// Takes only the random source, so Setup must follow before any query that uses the judge,
    /// environment, simulator or move data.
    /// </summary>
    public BattleAiCommand(BattleRandom random)
    {
        _random = random;
    }

    /// <summary>
    /// Overwrites all four references, so a second call rebinds this instance to other objects.
    /// </summary>
    public void Setup(in SetupParam param, IWazaDataProvider wazaData)
    {
        _aiJudge = param.AiJudge;
        _battleEnv = param.BattleEnv;
        _battleSimulator = param.BattleSimulator;
        _wazaData = wazaData;
    }

    public int GetScore() => _aiJudge.GetScore();
    public void SetScore(int value) => _aiJudge.SetScore(value);
    /// <summary>
    /// Reads and writes back through the judge: with a score of 10, AddScore(5) reads 10 and stores
    /// 15, while SubScore(5) would store 5.
    /// </summary>
    public void AddScore(int value) => SetScore(GetScore() + value);
    public void SubScore(int value) => SetScore(GetScore() - value);

    /// <summary>
    /// Only PokeParam units give a species or form number here; any other unit type, or a null
    /// lookup, yields 0 because the pattern test fails.
    /// </summary>
    public int GetDaldedorMonsNo(byte pokeID)
    {
        BattleUnit unit = GetUnitParam(pokeID);
        if (unit is PokeParam poke)
            return (ushort)poke.GetDevNo();
        return 0;
    }

    public int GetDaldedorFormNo(byte pokeID)
    {
        BattleUnit unit = GetUnitParam(pokeID);
        if (unit is PokeParam poke)
            return (ushort)poke.GetFormNo();
        return 0;
    }

    public int GetDaldedorLevel(byte pokeID) => GetUnitParam(pokeID).GetLevel();
    public int GetDaldedorSeikaku(byte pokeID) => (byte)GetUnitParam(pokeID).GetSeikaku();
    public int GetDaldedorSex(byte pokeID) => (byte)GetUnitParam(pokeID).GetSex();

    /// <summary>
    /// Views the unit from the AI's own client. A rival's ability reads as 0 until it is revealed,
    /// while a friendly unit's ability is always returned.
    /// </summary>
    public int GetDaldedorTokusei(byte pokeID)
    {
        return GetDaldedorTokuseiInternal(pokeID, _aiJudge.GetClientID());
    }

    /// <summary>
    /// Like GetDaldedorTokusei, but an unrevealed rival ability is replaced by a random guess
    /// instead of 0. Each guess uses up a value from the shared random source, so calling this
    /// changes later random results.
    /// </summary>
    public int GetDaldedorRandomlyTokusei(byte pokeID)
    {
        var unit = GetUnitParam(pokeID);
        if (unit == null) return 0;

        // The real ability is read first. It is returned unchanged for friends, for revealed
        // abilities and for the three abilities tested below.
        int tokuseiNo = (int)unit.GetEffectiveTokuseiNo();
        byte pokeClientID = _battleEnv.GetBattleEnvUtil().PokeIdToClientId(pokeID);

        if (_battleEnv.GetBattleEnvUtil().IsFriendClientId(_aiJudge.GetClientID(), pokeClientID))
            return tokuseiNo;

        // When no public information exists, only the friend test and the named-ability test can
        // return the real ability before the guess.
        var publicInfo = _battleEnv.GetClientPublicInformation();
        if (publicInfo != null && publicInfo.IsDaldedorOpenTokusei(pokeClientID, pokeID))
            return tokuseiNo;

        // These three abilities are returned as they are even while still hidden.
        if (tokuseiNo is (int)TokuseiNo.Kagehumi or (int)TokuseiNo.Ziryoku or (int)TokuseiNo.Arizigoku)
            return tokuseiNo;

        // Units that are not PokeParam skip the guess and return their real ability.
        if (unit is PokeParam poke)
        {
            // Candidates equal to TokuseiNo.Null are dropped, so only filled slots are drawn from.
            // If none remain, no draw happens and the real ability is returned.
            TokuseiNo[] seiCandidates = new TokuseiNo[3];
            int candidateCount = 0;
            var candidates = PersonalDataSystem.GetPossibleTokusei(poke.GetDevNo(), poke.GetFormNo());
            foreach (var candidate in candidates)
            {
                if (candidate != TokuseiNo.Null)
                    seiCandidates[candidateCount++] = candidate;
            }

            if (candidateCount > 0)
            {
                // The draw is used as an index, so it falls in 0..candidateCount-1. For example, with
                // candidateCount 2 the index is 0 or 1.
                int index = (int)_random.GetValue((ulong)candidateCount);
                tokuseiNo = (ushort)seiCandidates[index];
            }
        }

        return tokuseiNo;
    }

    public int GetDaldedorType1(byte pokeID) => (int)GetUnitParam(pokeID).GetPokeType().Type1;
    public int GetDaldedorType2(byte pokeID) => (int)GetUnitParam(pokeID).GetPokeType().Type2;
    public int GetDaldedorTypeEx(byte pokeID) => (int)GetUnitParam(pokeID).GetPokeType().TypeEx;
    public int GetDaldedorHp(byte pokeID) => GetUnitParam(pokeID).GetHP();
    public int GetDaldedorMaxHp(byte pokeID) => GetUnitParam(pokeID).GetMaxHP();
    public bool IsDaldedorHpMax(byte pokeID) => GetUnitParam(pokeID).IsHPFull();

    public int GetDaldedorHpRatio(byte pokeID)
    {
        var unit = GetUnitParam(pokeID);
        // The HP ratio is fixed point. Shifting the raw value right by Fx32.Shift keeps only the
        // integer part, so any fraction is dropped rather than rounded.
        return unit.GetHPRatio().Raw >> Fx32.Shift;
    }

    public int GetDaldedorAttack(byte pokeID) => GetUnitParam(pokeID).GetAttack();
    public int GetDaldedorDefense(byte pokeID) => GetUnitParam(pokeID).GetDeffence();
    public int GetDaldedorSpAttack(byte pokeID) => GetUnitParam(pokeID).GetSPAttack();
    public int GetDaldedorSpDefense(byte pokeID) => GetUnitParam(pokeID).GetSPDeffence();
    public int GetDaldedorAgility(byte pokeID) => GetUnitParam(pokeID).GetAgility();
    public int GetDaldedorAttackRank(byte pokeID) => GetUnitParam(pokeID).GetValue(ValueID.AttackRank);
    public int GetDaldedorDefenseRank(byte pokeID) => GetUnitParam(pokeID).GetValue(ValueID.DefenceRank);
    public int GetDaldedorSpAttackRank(byte pokeID) => GetUnitParam(pokeID).GetValue(ValueID.SpAttackRank);
    public int GetDaldedorSpDefenseRank(byte pokeID) => GetUnitParam(pokeID).GetValue(ValueID.SpDefenceRank);
    public int GetDaldedorAgilityRank(byte pokeID) => GetUnitParam(pokeID).GetValue(ValueID.AgilityRank);
    public int GetDaldedorHitRank(byte pokeID) => GetUnitParam(pokeID).GetValue(ValueID.HitRatio);
    public int GetDaldedorAvoidRank(byte pokeID) => GetUnitParam(pokeID).GetValue(ValueID.AvoidRatio);
    public int GetDaldedorWazaNum(byte pokeID) => GetUnitParam(pokeID).WAZA_GetCount();
    public int GetDaldedorWazaNo(byte pokeID, int index) => (ushort)GetUnitParam(pokeID).WAZA_GetID((byte)index);

    /// <summary>
    /// For the AI's own side this asks whether the move is usable now. For a rival it asks whether
    /// the move is in the set and has been seen used, so an unused rival move reads as absent.
    /// </summary>
    public bool HaveDaldedorWaza(byte pokeID, int wazano)
    {
        var unit = GetUnitParam(pokeID);

        var pokeClientId = _battleEnv.GetBattleEnvUtil().PokeIdToClientId(pokeID);
        bool isFriend = _battleEnv.GetBattleEnvUtil().IsFriendClientId(_aiJudge.GetClientID(), pokeClientId);

        if (isFriend)
            return unit.WAZA_IsUsable((WazaNo)wazano);

        var index = unit.WAZA_SearchIdx((WazaNo)wazano);
        // The index < WazaSlotMax test also covers a search that found nothing, before the used
        // flag is read.
        return index < BattleUnit.WazaSlotMax && unit.WAZA_CheckUsed(index);
    }

    public bool HaveDaldedorDamageWaza(byte pokeID, int wazano)
    {
        var unit = GetUnitParam(pokeID);

        uint wazaCount = unit.WAZA_GetCount();
        byte pokeClientId = _battleEnv.GetBattleEnvUtil().PokeIdToClientId(pokeID);
        bool isFriend = _battleEnv.GetBattleEnvUtil().IsFriendClientId(_aiJudge.GetClientID(), pokeClientId);

        // Scans the move slots and returns true at the first move with power above 0; for a rival,
        // slots not yet used are skipped.
        for (byte i = 0; i < wazaCount; i++)
        {
            if (!isFriend && !unit.WAZA_CheckUsed(i)) continue;
            if (_wazaData.GetPower(unit.WAZA_GetID(i)) > 0) return true;
        }

        return false;
    }

    public int GetDaldedorSick(byte pokeID) => (ushort)GetUnitParam(pokeID).GetPokeSick();
    public bool CheckDaldedorWazaSick(byte pokeID, int wazaSick) => GetUnitParam(pokeID).CheckSick((WazaSick)(ushort)wazaSick);
    public bool CheckDaldedorDokuDoku(byte pokeID) => GetUnitParam(pokeID).CheckMoudoku();

    /// <summary>
    /// Both Perish Song queries return 0 when the condition is absent, so a caller that must tell
    /// no condition apart from a count of 0 checks the condition separately.
    /// </summary>
    public int GetDaldedorHorobiNoUtaTurnMax(byte pokeID)
    {
        var unit = GetUnitParam(pokeID);
        if (!unit.CheckSick(WazaSick.PerishSong)) return 0;
        return unit.GetSickCont(WazaSick.PerishSong).GetTurnMax();
    }

    public int GetDaldedorHorobiNoUtaTurnNow(byte pokeID)
    {
        var unit = GetUnitParam(pokeID);
        if (!unit.CheckSick(WazaSick.PerishSong)) return 0;
        return unit.GetSickTurnCount(WazaSick.PerishSong);
    }

    /// <summary>
    /// Returns the Param stored with the ChoiceLock condition, or 0 when the unit is not locked.
    /// </summary>
    public int GetDaldedorKodawariWaza(byte pokeID)
    {
        var unit = GetUnitParam(pokeID);
        if (!unit.CheckSick(WazaSick.ChoiceLock)) return 0;
        return unit.GetSickCont(WazaSick.ChoiceLock).Param;
    }

    public bool CheckDaldedorContFlag(byte pokeID, int contFlag) => GetUnitParam(pokeID).CONTFLAG_Get((ContFlag)(byte)contFlag);
    public int GetPrevWaza(byte pokeID) => (ushort)GetUnitParam(pokeID).GetPrevWazaID();

    public bool CheckDaldedorTotteoki(byte pokeID)
    {
        var unit = GetUnitParam(pokeID);
        uint wazaCount = unit.WAZA_GetCount();
        // True when at most one move is still unused: with 4 moves, a used count of 3 or 4 passes.
        // With a single move the first test always holds, since wazaCount - 1 is 0, so the second
        // test is what excludes one-move sets.
        return unit.WAZA_GetUsedCountInAlive() >= wazaCount - 1 && wazaCount > 1;
    }

    public int GetDaldedorCounter(byte pokeID, int counter) => GetUnitParam(pokeID).COUNTER_Get((Counter)(byte)counter);
    public int GetDaldedorItem(byte pokeID) => GetUnitParam(pokeID).GetItem();
    public int GetDaldedorConsumedItem(byte pokeID) => GetUnitParam(pokeID).GetConsumedItem();
    public bool CheckDaldedorPermFlag(byte pokeID, int permFlag) => GetUnitParam(pokeID).PERMFLAG_Get((PermFlag)(byte)permFlag);
    public bool CheckDaldedorMigawari(byte pokeID) => GetUnitParam(pokeID).MIGAWARI_IsExist();

    /// <summary>
    /// Both previous-turn queries fetch the same damage record with arguments 1 and 0. This one
    /// returns its move and the next returns its unit ID; both give 0 when the unit or the record
    /// is missing.
    /// </summary>
    public int GetDaldedorDamageWazaAtPrevTurn(byte pokeID)
    {
        var unit = GetUnitParam(pokeID);
        if (unit == null) return 0;

        if (unit.WAZADMGREC_Get(1, 0, out WazaDamageRecord wazaDamageRecord))
            return (int)wazaDamageRecord.WazaID;

        return 0;
    }

    public int GetDaldedorDamageDaldedorAtPrevTurn(byte pokeID)
    {
        var unit = GetUnitParam(pokeID);
        if (unit == null) return 0;

        if (unit.WAZADMGREC_Get(1, 0, out WazaDamageRecord wazaDamageRecord))
            return wazaDamageRecord.PokeID;

        return 0;
    }

    /// <summary>
    /// Uses the same visibility rule as HaveDaldedorDamageWaza: friendly units check every slot,
    /// rivals only used ones. Returns true at the first move whose AI sequence number matches.
    /// </summary>
    public bool HaveWazaAiSeqNo(byte pokeID, int aiSeqNo)
    {
        var unit = GetUnitParam(pokeID);
        uint wazaCount = unit.WAZA_GetCount();
        byte pokeClientId = _battleEnv.GetBattleEnvUtil().PokeIdToClientId(pokeID);
        bool isFriend = _battleEnv.GetBattleEnvUtil().IsFriendClientId(_aiJudge.GetClientID(), pokeClientId);

        for (byte i = 0; i < wazaCount; i++)
        {
            if (!isFriend && !unit.WAZA_CheckUsed(i)) continue;
            WazaNo wazano = unit.WAZA_GetID(i);
            if (_wazaData.GetAISeqNo(wazano) == aiSeqNo) return true;
        }

        return false;
    }

    public int GetDaldedorTurnCount(byte pokeID) => GetUnitParam(pokeID).GetTurnCount();

    public int GetBenchCount(byte pokeID)
    {
        byte pokeClientId = _battleEnv.GetBattleEnvUtil().PokeIdToClientId(pokeID);
        BattleParty party = GetPokeCon().GetPartyData(pokeClientId);
        // The loop starts at the client's front position count, so only slots past the front ones
        // are read. For example, with 1 front position and 6 members, slots 1 to 5 are checked.
        uint startIndex = _battleEnv.GetBattleEnvUtil().GetClientFrontPosCount(pokeClientId);
        uint memberCount = party.GetMemberCount();
        int benchCount = 0;

        for (uint pos = startIndex; pos < memberCount; pos++)
        {
            var partyMem = party.GetMemberDataConst((byte)pos);
            // Only members that pass IsFightEnable are counted.
            if (partyMem != null && partyMem.IsFightEnable()) benchCount++;
        }

        return benchCount;
    }

    public bool CheckPokesickInBench(byte pokeID)
    {
        byte pokeClientId = _battleEnv.GetBattleEnvUtil().PokeIdToClientId(pokeID);
        BattleParty party = GetPokeCon().GetPartyData(pokeClientId);
        uint startIndex = _battleEnv.GetBattleEnvUtil().GetClientFrontPosCount(pokeClientId);
        uint memberCount = party.GetMemberCount();

        for (uint pos = startIndex; pos < memberCount; pos++)
        {
            var partyMem = party.GetMemberDataConst((byte)pos);
            // Covers the same slots as GetBenchCount. Any member with a nonzero status condition
            // makes this true, and fainted members are not skipped here.
            if (partyMem != null && partyMem.GetPokeSick() != 0) return true;
        }

        return false;
    }

    public bool CheckPPDecreaseInBench(byte pokeID)
    {
        byte pokeClientId = _battleEnv.GetBattleEnvUtil().PokeIdToClientId(pokeID);
        BattleParty party = GetPokeCon().GetPartyData(pokeClientId);
        uint startIndex = _battleEnv.GetBattleEnvUtil().GetClientFrontPosCount(pokeClientId);
        uint memberCount = party.GetMemberCount();

        for (uint pos = startIndex; pos < memberCount; pos++)
        {
            var partyMem = party.GetMemberDataConst((byte)pos);
            // Fainted members are skipped. A living member with any move whose PP shortfall is
            // above 0 makes this true and ends the scan.
            if (partyMem == null || partyMem.IsDead()) continue;

            byte wazaCount = partyMem.WAZA_GetCount();
            for (byte wazaIndex = 0; wazaIndex < wazaCount; wazaIndex++)
            {
                if (partyMem.WAZA_GetPPShort(wazaIndex) > 0) return true;
            }
        }

        return false;
    }

    public bool CheckHPDecreaseInBench(byte pokeID)
    {
        byte clientId = _battleEnv.GetBattleEnvUtil().PokeIdToClientId(pokeID);
        BattleParty party = GetPokeCon().GetPartyData(clientId);
        uint startIndex = _battleEnv.GetBattleEnvUtil().GetClientFrontPosCount(clientId);
        uint memberCount = party.GetMemberCount();

        for (uint pos = startIndex; pos < memberCount; pos++)
        {
            var member = party.GetMemberDataConst((byte)pos);
            if (member == null || member.IsDead()) continue;

            // Compares the raw fixed-point HP ratio against 409600 without shifting, unlike
            // GetDaldedorHpRatio, which shifts first. Fainted members are skipped.
            if (member.GetHPRatio().Raw < 409600) return true;
        }

        return false;
    }

    public int GetWeather() => (byte)_battleSimulator.GetWeather();

    public bool CheckSideEffect(byte pokeID, int sideEffect)
    {
        var side = _battleEnv.GetBattleEnvUtil().PokeIdToSide(pokeID);
        var btlSideEffect = (BtlSideEffect)sideEffect;

        // Passing BtlSideEffect.Max turns this into a test that no effect is active. Every effect
        // below Max is checked on the unit's side, and any active one gives false.
        if (btlSideEffect == BtlSideEffect.Max)
        {
            for (int i = 0; i < (int)BtlSideEffect.Max; ++i)
            {
                var status = _battleEnv.GetSideEffectStatus(side, (BtlSideEffect)i);
                if (status != null && status.IsEffective()) return false;
            }
            return true;
        }

        // Any other value tests that single effect, and a missing status counts as inactive.
        var statusEx = _battleEnv.GetSideEffectStatus(side, btlSideEffect);
        return statusEx != null && statusEx.IsEffective();
    }

    public int GetSideEffect(byte pokeID, int sideEffect)
    {
        var side = _battleEnv.GetBattleEnvUtil().PokeIdToSide(pokeID);
        var status = _battleEnv.GetSideEffectStatus(side, (BtlSideEffect)sideEffect);
        // Returns the status's add count, or 0 when the side has no status for that effect.
        return status != null ? (int)status.GetAddCount() : 0;
    }

    public bool CheckPosEffect(byte pokeID, int posEffect)
    {
        var pos = _battleEnv.GetBattleEnvUtil().PokeIdToPokePos(pokeID);
        return _battleSimulator.IsPosEffectExist(pos, (BtlPosEffect)posEffect);
    }

    public bool CheckFieldEffect(int fieldEffect) => GetFieldStatus().CheckEffect((FieldEffectType)fieldEffect);
    public bool IsGroundActive(int ground) => (byte)GetFieldStatus().GetGround() == (byte)ground;
    public int GetWazaTarget(int wazano) => (byte)_wazaData.GetWazaTarget((WazaNo)wazano);
    public int GetWazaHpRecoverRatio(int wazano) => (int)_wazaData.GetHPRecoverRatio((WazaNo)wazano);
    public int GetWazaHpReactionRatio(int wazano) => (int)_wazaData.GetHPReactionRatio((WazaNo)wazano);
    public int GetWazaDamageReactionRatio(int wazano) => _wazaData.GetDamageReactionRatio((WazaNo)wazano);
    public int GetWazaDamageRecoverRatio(int wazano) => _wazaData.GetDamageRecoverRatio((WazaNo)wazano);
    public int GetWazaShrinkPer(int wazano) => (int)_wazaData.GetShrinkPer((WazaNo)wazano);
    public int GetWazaSick(int wazano) => (ushort)_wazaData.GetSickID((WazaNo)wazano);
    public int GetWazaSickPer(int wazano) => (int)_wazaData.GetSickPer((WazaNo)wazano);
    public int GetWazaType(int wazano) => (byte)_wazaData.GetType((WazaNo)wazano);
    public int GetWazaCategory(int wazano) => (byte)_wazaData.GetCategory((WazaNo)wazano);
    public int GetWazaDamageType(int wazano) => (byte)_wazaData.GetDamageType((WazaNo)wazano);
    public int GetWazaRankEffectCount(int wazano) => (int)_wazaData.GetRankEffCount((WazaNo)wazano);

    public int GetWazaRankEffect(int wazano, int rankIndex)
    {
        // Both rank-effect queries make the same lookup. This one keeps the returned effect ID and
        // drops the volume; the next keeps only the volume.
        return (byte)_wazaData.GetRankEffect((WazaNo)wazano, (uint)rankIndex, out int volume);
    }

    public int GetWazaRankEffectVolume(int wazano, int rankIndex)
    {
        _wazaData.GetRankEffect((WazaNo)wazano, (uint)rankIndex, out int volume);
        return volume;
    }

    public int GetWazaRankEffectPer(int wazano, int rankIndex) => _wazaData.GetRankEffectPer((WazaNo)wazano, (uint)rankIndex);
    public int GetWazaPower(int wazano) => _wazaData.GetPower((WazaNo)wazano);
    public int GetWazaHitPer(int wazano) => _wazaData.GetHitPer((WazaNo)wazano);
    public int GetWazaHitCountMax(int wazano) => _wazaData.GetHitCountMax((WazaNo)wazano);
    public int GetWazaAiSeqNo(int wazano) => _wazaData.GetAISeqNo((WazaNo)wazano);
    public bool CheckWazaValid(int wazano) => _wazaData.IsValid((WazaNo)wazano);
    public bool CheckWazaAlwaysHit(int wazano) => _wazaData.IsAlwaysHit((WazaNo)wazano);
    public bool CheckWazaMustCritical(int wazano) => _wazaData.IsMustCritical((WazaNo)wazano);
    public int GetWazaCriticalRank(int wazano) => _wazaData.GetCriticalRank((WazaNo)wazano);
    public int GetWazaWeather(int wazano) => _wazaData.GetWeather((WazaNo)wazano);
    public int GetWazaPriority(int wazano) => _wazaData.GetPriority((WazaNo)wazano);
    public bool CheckFriend(byte pokeID1, byte pokeID2) => _battleEnv.GetBattleEnvUtil().IsFriendPokeId(pokeID1, pokeID2);

    public int GetFriendPokeNum(byte pokeID)
    {
        var pos = _battleEnv.GetBattleEnvUtil().PokeIdToPokePos(pokeID);
        // ExpandExistPokeID fills this five-byte stack buffer with unit IDs on the side given by
        // ExPosType.FriendSide, measured from the unit's position, and returns how many it wrote.
        // Only the count is used here.
        Span<byte> pokeIDs = stackalloc byte[5];
        var exposPos = new ExPokePos(ExPosType.FriendSide, pos);

        return exposPos.ExpandExistPokeID(_battleEnv.GetRule(), _battleEnv.GetMultiMode(), GetPokeCon(), pokeIDs);
    }

    public int GetFriendPokeID(byte pokeID, int index)
    {
        // Rebuilds the same list on each call. A negative index, or one at or past the count,
        // returns 0; with 2 entries, index 2 returns 0.
        if (index < 0) return 0;

        var pos = _battleEnv.GetBattleEnvUtil().PokeIdToPokePos(pokeID);
        Span<byte> ids = stackalloc byte[5];
        var expoPos = new ExPokePos(ExPosType.FriendSide, pos);
        int expandedPokeID = expoPos.ExpandExistPokeID(_battleEnv.GetRule(), _battleEnv.GetMultiMode(), GetPokeCon(), ids);

        return index >= expandedPokeID ? 0 : ids[index];
    }

    public int GetEnemyPokeNum(byte pokeID)
    {
        var pos = _battleEnv.GetBattleEnvUtil().PokeIdToPokePos(pokeID);
        Span<byte> pokeIDs = stackalloc byte[5];
        // Same as GetFriendPokeNum, but expands ExPosType.RivalSide instead.
        var expoPos = new ExPokePos(ExPosType.RivalSide, pos);

        return expoPos.ExpandExistPokeID(_battleEnv.GetRule(), _battleEnv.GetMultiMode(), GetPokeCon(), pokeIDs);
    }

    public int GetEnemyPokeID(byte pokeID, int index)
    {
        if (index < 0) return 0;

        var pos = _battleEnv.GetBattleEnvUtil().PokeIdToPokePos(pokeID);
        Span<byte> ids = stackalloc byte[5];
        var expoPos = new ExPokePos(ExPosType.RivalSide, pos);
        int expandedPokeID = expoPos.ExpandExistPokeID(_battleEnv.GetRule(), _battleEnv.GetMultiMode(), GetPokeCon(), ids);

        return index >= expandedPokeID ? 0 : ids[index];
    }

    public bool CheckWazaUsable(int wazano, byte pokeID)
    {
        var unit = GetUnitParam(pokeID);
        // A move passes only if the unit reports it usable and its PP is above 0.
        return unit.WAZA_IsUsable((WazaNo)wazano) && unit.WAZA_GetPP_ByNumber((WazaNo)wazano) > 0;
    }

    public bool CheckOccurWithPercentage(int percentage)
    {
        // Draws a value from 0 to 99 and succeeds when it is below percentage. So 30 succeeds on
        // 30 of the 100 possible draws, 0 never succeeds, and 100 or more always does. Every call
        // uses up one draw.
        return _random.GetValue(100) < (ulong)percentage;
    }

    public bool IsHighestDamageWaza(byte attackerID, byte targetID, int wazano, bool isRandomDamage)
    {
        var attacker = GetUnitParam(attackerID);
        int wazaCount = attacker.WAZA_GetCount();
        // Computes the given move's damage once, then compares it with each of the attacker's
        // moves, which may include the move itself. Only a move dealing strictly more makes the
        // result false, so ties still count as highest. The simulator runs once, plus once per
        // move.
        int damage = CalcWazaDamage(attackerID, targetID, wazano, isRandomDamage);

        for (byte i = 0; i < wazaCount; i++)
        {
            WazaNo wazaID = attacker.WAZA_GetID(i);
            int calcDamage = CalcWazaDamage(attackerID, targetID, (int)wazaID, isRandomDamage);
            if (damage < calcDamage) return false;
        }

        return true;
    }

    public int CalcWazaDamage(byte attackerID, byte targetID, int wazano, bool isRandomDamage)
    {
        WazaNo wazaNo = (WazaNo)wazano;
        return _battleSimulator.CalcDamage(attackerID, targetID, wazaNo);
    }

    public int CalcWazaAffinity(byte attackerID, byte targetID, int wazano)
    {
        // Non-damage moves return the fixed value 14 without calling the simulator; damage moves
        // return the simulator's type affinity narrowed to a byte.
        if (!WazaDataSystem.IsDamage((WazaNo)wazano)) return 14;
        return (byte)_battleSimulator.CalcTypeAffinity(attackerID, targetID, (WazaNo)wazano);
    }

    public int CalcAgility(byte pokeID) => (int)_battleSimulator.CalcAgility(pokeID);
    public int GetTurn() => (int)_battleEnv.GetBattleCounter().Get(BattleCounter.UniqueCounter.BattleTurnCount);
    public bool CheckItemKinomi(int itemNo) => ItemDataSystem.IsNuts((ushort)itemNo);

    public bool CheckWazaNoEffectByTokusei(byte attackerID, byte targetID, int wazaNo)
    {
        var pokeType = _wazaData.GetType((WazaNo)wazaNo);
        byte myClientID = _battleEnv.GetBattleEnvUtil().PokeIdToClientId(attackerID);
        // The target's ability is viewed from the attacker's client. A hidden rival ability
        // therefore reads as 0, matches none of the cases below and gives false.
        var tokuseiNo = (TokuseiNo)GetDaldedorTokuseiInternal(targetID, myClientID);

        if (pokeType == PokeType.Water && (tokuseiNo == TokuseiNo.Tyosui || tokuseiNo == TokuseiNo.Yobimizu || tokuseiNo == TokuseiNo.Kansouhada))
            return true;

        if (pokeType == PokeType.Electric && (tokuseiNo == TokuseiNo.Tikuden || tokuseiNo == TokuseiNo.Denkienzin || tokuseiNo == TokuseiNo.Hiraisin))
            return true;

        if (pokeType == PokeType.Grass && tokuseiNo == TokuseiNo.Sousyoku) return true;
        if (pokeType == PokeType.Fire && tokuseiNo == TokuseiNo.Moraibi) return true;
        if (pokeType == PokeType.Ground && tokuseiNo == TokuseiNo.Huyuu) return true;

        return false;
    }

    public int GetRule() => (int)_battleEnv.GetRule();
    public bool IsMultiMode() => _battleEnv.GetBattleEnvUtil().IsMultiMode();

    private DaldedorContainer GetPokeCon() => _battleEnv.GetPokeCon();
    private BattleUnit GetUnitParam(byte pokeID) => GetPokeCon().GetUnitParam(pokeID);
    private FieldStatus GetFieldStatus() => _battleEnv.GetFieldStatus();

    /// <summary>
    /// Shared by GetDaldedorTokusei, which views from the AI's client, and
    /// CheckWazaNoEffectByTokusei, which views from the attacker's client. A missing unit gives 0.
    /// A unit on a friendly client, or one whose ability is revealed, gives its real ability; any
    /// other unit gives 0.
    /// </summary>
    private int GetDaldedorTokuseiInternal(byte pokeID, byte myClientID)
    {
        var unitParam = GetUnitParam(pokeID);
        if (unitParam == null) return 0;

        int tokuseiNo = (int)unitParam.GetEffectiveTokuseiNo();
        byte clientId = _battleEnv.GetBattleEnvUtil().PokeIdToClientId(pokeID);

        if (_battleEnv.GetBattleEnvUtil().IsFriendClientId(myClientID, clientId))
            return tokuseiNo;

        var publicInfo = _battleEnv.GetClientPublicInformation();
        if (publicInfo != null && publicInfo.IsDaldedorOpenTokusei(clientId, pokeID))
            return tokuseiNo;

        return 0;
    }
}
