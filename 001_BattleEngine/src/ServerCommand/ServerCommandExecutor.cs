/*
 * Turns each server command into direct calls on the battle environment. Most methods look up a
 * unit by pokeID through the container and call one method on it. The rest go to the field status,
 * side effects, position map, counters, flags, recorders, client public information or the static
 * event handler classes. The pokeID is cut to a byte for each lookup. A few methods combine steps
 * whose order matters: MemberIn swaps party slots before it reads the slot back, StartWeather caps
 * the turn count, and AddPosHandler limits the values it reads to the array length.
 */
using BattleEngine.Core.Types;
using BattleEngine.Daldedor.Party;
using BattleEngine.Daldedor.Status;
using BattleEngine.Daldedor.Unit;
using BattleEngine.Director;
using BattleEngine.Event;
using BattleEngine.Event.Handler;
using BattleEngine.Field;
using BattleEngine.MainSystem;
using BattleEngine.Recorder;

namespace BattleEngine.ServerCommand;

/// <summary>
/// Applies the state change of one server command to a battle environment: the units, the field,
/// the records and the event handlers. The server's putter calls it as it puts each command and a
/// client's ServerCommandProcessor calls it again when it replays the queue, so every method works
/// only from its arguments and the state of its own environment.
/// </summary>
public class ServerCommandExecutor
{
    /// <summary>
    /// Used only by AddCaptured.
    /// </summary>
    private readonly MainModule _mainModule;
    private readonly BattleEnv.BattleEnv _battleEnv;
    private readonly EventSystem _eventSystem;
    /// <summary>
    /// Holds the units that AddDaldedorToPokecon adds. This class only reads it.
    /// </summary>
    private readonly IntrudePokeInRequest _intrudePokeInRequest;

    public ServerCommandExecutor(MainModule mainModule, BattleEnv.BattleEnv battleEnv,
        EventSystem eventSystem, IntrudePokeInRequest intrudePokeInRequest)
    {
        _mainModule = mainModule;
        _battleEnv = battleEnv;
        _eventSystem = eventSystem;
        _intrudePokeInRequest = intrudePokeInRequest;
    }

    private DaldedorContainer GetPokeCon() => _battleEnv.GetPokeCon();
    /// <summary>
    /// The pokeID is cut to a byte, so IDs above 255 wrap.
    /// </summary>
    private BattleUnit GetUnit(uint pokeID) => GetPokeCon().GetUnitParam((byte)pokeID);
    private FieldStatus GetFieldStatus() => _battleEnv.GetFieldStatus();
    /// <summary>
    /// Maps a unit ID to its client, for the public-information methods below.
    /// </summary>
    private byte PokeIdToClientId(uint pokeID) => _battleEnv.GetBattleEnvUtil().PokeIdToClientId((byte)pokeID);

    // --- HP ---

    /// <summary>
    /// A unit brought to 0 HP keeps the cause and the unit that caused it, for the faint check.
    /// </summary>
    public void HPMinus(uint pokeID, ushort causePokeID, DamageCause cause, uint hp)
    {
        BattleUnit unit = GetUnit(pokeID);
        unit.HpMinus(hp);
        // Checked after the subtraction, so the cause is kept when a hit reaches 0. Any later call
        // that leaves HP at 0 writes the cause again.
        if (unit.GetHP() == 0)
        {
            unit.SetDeadCause(cause, (byte)causePokeID);
        }
    }

    /// <summary>HP recovery; a fainted unit is revived by it (its dead record is the caller's).</summary>
    public void Relive(uint pokeID, ushort hp) => GetUnit(pokeID).HpPlus(hp);

    public void HpZero(uint pokeID) => GetUnit(pokeID).HpZero();

    // --- Moves ---

    public void DecrementPP(uint pokeID, byte wazaIdx, byte volume) => GetUnit(pokeID).WAZA_DecrementPP(wazaIdx, volume);
    public void SetWazaUsedFlag(uint pokeID, byte wazaIdx) => GetUnit(pokeID).WAZA_SetUsedFlag(wazaIdx);
    public void IncWazaUsedCount(uint pokeID, byte wazaIdx) => GetUnit(pokeID).WAZA_IncUsedCount(wazaIdx);
    public void IncWazaKillCount(uint pokeID, byte wazaIdx) => GetUnit(pokeID).WAZA_IncKillCount(wazaIdx);

    public void UpdateWazaNo(uint pokeID, byte wazaIdx, WazaNo waza, byte ppMax, bool isPermanent)
        => GetUnit(pokeID).WAZA_UpdateID(wazaIdx, waza, ppMax, isPermanent);

    public void UpdateWazaProcResult(uint pokeID, PokePosition targetPos, PokeType wazaType,
        bool isEffective, WazaNo waza, WazaNo orgWaza)
        => GetUnit(pokeID).UpdateWazaProcResult(targetPos, wazaType, isEffective, waza, orgWaza);

    /// <summary>
    /// The record is filed on the defender and holds the attacker's ID, position, move and damage.
    /// </summary>
    public void AddWazaDamageRecord(uint defPokeID, uint atkPokeID, PokePosition atkPos, PokeType wazaType,
        WazaDamageType damageType, WazaNo waza, ushort damage)
        => GetUnit(defPokeID).WAZADMGREC_Add((byte)atkPokeID, atkPos, wazaType, damageType, waza, damage);

    // --- Ranks ---

    public void RankSet8(uint pokeID, byte atk, byte def, byte spAtk, byte spDef, byte agi,
        byte hit, byte avoid, byte critical)
    {
        BattleUnit unit = GetUnit(pokeID);
        unit.RankSet(ValueID.AttackRank, atk);
        unit.RankSet(ValueID.DefenceRank, def);
        unit.RankSet(ValueID.SpAttackRank, spAtk);
        unit.RankSet(ValueID.SpDefenceRank, spDef);
        unit.RankSet(ValueID.AgilityRank, agi);
        unit.RankSet(ValueID.HitRatio, hit);
        unit.RankSet(ValueID.AvoidRatio, avoid);
        // Critical rank can only be added to, so the difference from the pure rank is passed. With
        // a pure rank of 1 and critical 3, it adds 2.
        unit.AddCriticalRank(critical - unit.GetCriticalRankPure());
    }

    public void RankUpReset(uint pokeID) => GetUnit(pokeID).RankUpReset();
    public void RankReset(uint pokeID) => GetUnit(pokeID).RankReset();
    public void AddCriticalRank(uint pokeID, byte value) => GetUnit(pokeID).AddCriticalRank(value);

    // --- Status ---

    public void CurePokeSick(uint pokeID) => GetUnit(pokeID).CurePokeSick();
    public void CureWazaSick(uint pokeID, WazaSick sick) => GetUnit(pokeID).CureWazaSick(sick);
    /// <summary>
    /// Cures the statuses of pokeID that are tied to dependPokeID. dependPokeID is cut to a byte.
    /// </summary>
    public void CureDependPokeSick(uint pokeID, uint dependPokeID) => GetUnit(pokeID).CureWazaSickDependPoke((byte)dependPokeID);

    /// <summary>
    /// Counts one turn of the status. hit tells that the unit has it; cured that it ran out this
    /// turn and was removed, oldCont then holding its continuation.
    /// </summary>
    public void TurnCheckWazaSick(uint pokeID, WazaSick sick, out bool hit, out SickCont oldCont, out bool cured)
        => GetUnit(pokeID).WazaSick_TurnCheck(sick, out hit, out oldCont, out cured);

    // --- Flags and counters ---

    public void SetContFlag(uint pokeID, ContFlag flag) => GetUnit(pokeID).CONTFLAG_Set(flag);
    public void ResetContFlag(uint pokeID, ContFlag flag) => GetUnit(pokeID).CONTFLAG_Clear(flag);
    public void SetTurnFlag(uint pokeID, TurnFlag flag) => GetUnit(pokeID).TURNFLAG_Set(flag);
    public void ResetTurnFlag(uint pokeID, TurnFlag flag) => GetUnit(pokeID).TURNFLAG_ForceOff(flag);
    public void SetPermFlag(uint pokeID, PermFlag flag) => GetUnit(pokeID).PERMFLAG_Set(flag);
    public void SetBppCounter(uint pokeID, Counter counter, byte value) => GetUnit(pokeID).COUNTER_Set(counter, value);
    public void SetPokePermCounter(uint pokeID, PermCounter counter, uint value) => GetUnit(pokeID).PERMCOUNTER_Set(counter, value);
    public void AddPokePermCounter(uint pokeID, PermCounter counter, uint value) => GetUnit(pokeID).PERMCOUNTER_Add(counter, value);
    public void IncKillCount(uint pokeID) => GetUnit(pokeID).IncKillCount();
    public void IncTotalTurnCount(uint pokeID) => GetUnit(pokeID).IncTurnCount();
    public void TurnEnd(uint pokeID) => GetUnit(pokeID).TurnCheck();
    public void SetSpActPriority(uint pokeID, byte priority) => GetUnit(pokeID).SetSpActPriority(priority);

    public void SetBattleFlag(BattleFlags.Flag flag) => _battleEnv.GetBattleFlags().Set(flag);
    public void RemoveBattleFlag(BattleFlags.Flag flag) => _battleEnv.GetBattleFlags().Remove(flag);

    public void IncBattleCount(BattleCounter.UniqueCounter counter) => _battleEnv.GetBattleCounter().Inc(counter);
    public void IncBattleCount(BattleCounter.ClientCounter counter, byte clientID) => _battleEnv.GetBattleCounter().Inc(counter, clientID);
    /// <summary>
    /// Counters exist per battle, per client and per side. Only the per-client ones can be lowered,
    /// through DecBattleCount.
    /// </summary>
    public void IncBattleCount(BattleCounter.SideCounter counter, BattleSide side) => _battleEnv.GetBattleCounter().Inc(counter, side);

    /// <summary>A counter already at 0 stays at 0.</summary>
    public void DecBattleCount(BattleCounter.ClientCounter counter, byte clientID)
    {
        var battleCounter = _battleEnv.GetBattleCounter();
        ulong count = battleCounter.Get(counter, clientID);
        // Without this check, count - 1 on 0 would wrap the unsigned value to its maximum.
        if (count > 0)
        {
            battleCounter.Set(counter, clientID, count - 1);
        }
    }

    /// <summary>
    /// Only whole-battle counters can be set to a given value.
    /// </summary>
    public void SetBattleCount(BattleCounter.UniqueCounter counter, uint value) => _battleEnv.GetBattleCounter().Set(counter, value);

    // --- Parameters, type, ability, item ---

    public void SetBaseStatus(uint pokeID, ValueID valueID, ushort value) => GetUnit(pokeID).SetBaseStatus(valueID, value);
    public void SetWeight(uint pokeID, ushort weight) => GetUnit(pokeID).SetWeight(weight);
    public void ChangePokeType(uint pokeID, PokeTypePair type, ExTypeCause cause) => GetUnit(pokeID).ChangePokeType(type, cause);
    public void ExPokeType(uint pokeID, PokeType type, ExTypeCause cause) => GetUnit(pokeID).ExPokeType(type, cause);
    public void ChangeTokusei(uint pokeID, TokuseiNo tokusei) => GetUnit(pokeID).ChangeTokusei(tokusei);

    /// <summary>Each unit takes the ability given for it.</summary>
    public void SkillSwap(uint pokeID1, uint pokeID2, TokuseiNo tokusei1, TokuseiNo tokusei2)
    {
        // Each unit is given an ability; the two are not exchanged here, so the caller passes each
        // unit the other's old one. The two calls do not depend on each other's order.
        GetUnit(pokeID1).ChangeTokusei(tokusei1);
        GetUnit(pokeID2).ChangeTokusei(tokusei2);
    }

    public void SetItem(uint pokeID, ushort itemID) => GetUnit(pokeID).SetItem(itemID);
    public void ConsumeItem(uint pokeID, ushort itemID) => GetUnit(pokeID).ConsumeItem(itemID);
    public void ClearConsumedItem(uint pokeID) => GetUnit(pokeID).ClearConsumedItem();

    /// <summary>Records that the two units' items moved to the other, for returning them after battle.</summary>
    public void ItemSwapRecord(uint userPokeID, uint targetPokeID, ushort userItem, ushort targetItem)
    {
        // The target is filed with the user's item and the user's ID, and the user with the
        // target's item and the target's ID. For user 1 holding A and target 2 holding B, unit 2
        // gets A and 1, and unit 1 gets B and 2.
        var recorder = _battleEnv.GetItemSwapRecorder();
        recorder.SetSwapItem((byte)targetPokeID, userItem, (byte)userPokeID);
        recorder.SetSwapItem((byte)userPokeID, targetItem, (byte)targetPokeID);
    }

    /// <summary>
    /// A unit that is not a PokeParam is left unchanged.
    /// </summary>
    public void ChangeForm(uint pokeID, FormNo formNo, bool dontResetFormByOut)
        => (GetUnit(pokeID) as PokeParam)?.ChangeForm(formNo, dontResetFormByOut);

    /// <summary>
    /// Both units come from the same container. The first takes its copy from the second.
    /// </summary>
    public void Hensin(uint pokeID, uint targetPokeID) => GetUnit(pokeID).HENSIN_Set(GetUnit(targetPokeID));
    public void FakeDisable(uint pokeID) => GetUnit(pokeID).FakeDisable();
    /// <summary>
    /// Direction matters: the target takes the parameters from the user.
    /// </summary>
    public void CopyBatonTouchParams(uint userPokeID, uint targetPokeID) => GetUnit(targetPokeID).CopyBatonTouchParams(GetUnit(userPokeID));
    public void CreateMigawari(uint pokeID, ushort hp) => GetUnit(pokeID).MIGAWARI_Create(hp);
    public void DeleteMigawari(uint pokeID) => GetUnit(pokeID).MIGAWARI_Delete();

    public void AddExp(uint pokeID, uint exp) => GetUnit(pokeID).AddExp(exp);

    public void AddEffort(uint pokeID, byte hp, byte atk, byte def, byte spAtk, byte spDef, byte agi)
        => GetUnit(pokeID).AddEffort(hp, atk, def, spAtk, spDef, agi);

    // --- Members and positions ---

    /// <summary>
    /// The member at memberIdx of the client's party comes into the front slot posIdx: the two
    /// party slots are swapped and the unit takes its place on the field.
    /// </summary>
    public void MemberIn(byte clientID, byte posIdx, byte memberIdx, uint turnCount)
    {
        BattleParty party = GetPokeCon().GetPartyData(clientID);
        // When the member is already in that slot, nothing is swapped. For posIdx 0 and memberIdx
        // 3, slots 0 and 3 are swapped, so the unit that was in slot 3 is read back from slot 0.
        if (posIdx != memberIdx)
        {
            party.SwapMembers(posIdx, memberIdx);
        }
        BattleUnit unit = party.GetMemberData(posIdx);
        // The appear turn is set before the unit is placed on the field.
        unit.SetAppearTurn(turnCount);
        _battleEnv.GetPosPoke().PokeIn(clientID, posIdx, unit.GetID());
    }

    public void ClearForOut(uint pokeID)
    {
        // The unit's own state is cleared first, then it leaves its position. ClearForDead differs
        // only in which clear it calls on the unit.
        GetUnit(pokeID).Clear_ForOut();
        _battleEnv.GetPosPoke().PokeOut((byte)pokeID);
    }

    public void ClearForDead(uint pokeID)
    {
        GetUnit(pokeID).Clear_ForDead();
        _battleEnv.GetPosPoke().PokeOut((byte)pokeID);
    }

    /// <summary>The units at the two front positions of the client trade places, in the party too.</summary>
    public void SwapPokePos(byte clientID, PokePosition pos1, PokePosition pos2)
    {
        var util = _battleEnv.GetBattleEnvUtil();
        BattleParty party = GetPokeCon().GetPartyData(clientID);
        // Party slots are swapped by each position's index together with the field positions, so
        // the party order keeps matching the field.
        party.SwapMembers(util.BtlPosToPosIdx(pos1), util.BtlPosToPosIdx(pos2));
        _battleEnv.GetPosPoke().Swap(pos1, pos2);
    }

    public void UpdateIllusion(byte clientID) => GetPokeCon().UpdateIllusionTarget(clientID);

    /// <summary>Every member of the client is shown as itself again.</summary>
    public void ResetIllusion(byte clientID)
    {
        BattleParty party = GetPokeCon().GetPartyData(clientID);
        // Every member, whether on the field or not, gets its own ID back as its view source.
        for (byte i = 0; i < party.GetMemberCount(); i++)
        {
            BattleUnit unit = party.GetMemberData(i);
            unit.SetViewSrcPokeID(unit.GetID());
        }
    }

    /// <summary>The units waiting in the intrude request join their clients' parties.</summary>
    public void AddDaldedorToPokecon()
    {
        // Every waiting unit is added. The request is not emptied here.
        for (byte i = 0; i < _intrudePokeInRequest.GetCount(); i++)
        {
            IntrudePoke poke = _intrudePokeInRequest.GetIntrudePoke(i);
            GetPokeCon().AddDaldedor(poke.ClientId, poke.SourceParam, poke.PokeDesc);
        }
    }

    /// <summary>
    /// The container takes the client first, then the ID cut to a byte.
    /// </summary>
    public void RemoveDaldedorFromPokecon(uint pokeID, byte clientID) => GetPokeCon().RemoveDaldedor(clientID, (byte)pokeID);

    public void SetMultiMode(BattleMultiMode mode) => _battleEnv.SetMultiMode(mode);

    /// <summary>
    /// Public information is filed per client, and the client is found from the unit's ID.
    /// </summary>
    public void SetDaldedorAppearedOnBattleField(uint pokeID)
        => _battleEnv.GetClientPublicInformation().SetDaldedorAppearedOnBattleField(PokeIdToClientId(pokeID), (byte)pokeID);

    public void SetDaldedorHaveItem(uint pokeID, bool haveItem)
        => _battleEnv.GetClientPublicInformation().SetDaldedorHaveItem(PokeIdToClientId(pokeID), (byte)pokeID, haveItem);

    public void SetDaldedorOpenTokusei(uint pokeID)
        => _battleEnv.GetClientPublicInformation().SetDaldedorOpenTokusei(PokeIdToClientId(pokeID), (byte)pokeID);

    public void AddDaldedorStrengthValue(uint pokeID, byte valueID, ushort value) => GetUnit(pokeID).AddStrengthValue(valueID, value);
    public void SubDaldedorStrengthValue(uint pokeID, byte valueID, ushort value) => GetUnit(pokeID).SubStrengthValue(valueID, value);

    // --- Field ---

    public void AddFieldEffect(FieldEffectType effect, SickCont cont) => GetFieldStatus().AddEffect(effect, cont);
    public void AddFieldEffectDependPoke(FieldEffectType effect, uint pokeID) => GetFieldStatus().AddDependPoke(effect, (byte)pokeID);
    public void RemoveFieldEffect(FieldEffectType effect) => GetFieldStatus().RemoveEffect(effect);
    public void RemoveFieldEffectDependPoke(uint pokeID, FieldEffectType effect) => GetFieldStatus().RemoveDependPoke(effect, (byte)pokeID);

    /// <summary>Counts a turn of the effect. One that ran out stays until the section removes it.</summary>
    public bool IncFieldTurnCount(FieldEffectType effect) => GetFieldStatus().IncTurnCount(effect);

    public void ChangeGround(BattleGround ground, SickCont cont) => GetFieldStatus().SetGround(ground, cont);

    /// <summary>turnUpCount is the number of turns items or abilities added to turn.</summary>
    public void StartWeather(BattleWeather weather, byte turn, byte turnUpCount, uint causePokeID)
    {
        // A permanent turn value passes through unchanged. Any other value is raised by
        // turnUpCount but capped one below the permanent value, so added turns never make weather
        // permanent. The sum is computed as an int, so turn 250 plus 10 does not wrap before the
        // cap.
        byte totalTurn = turn == FieldStatus.WeatherTurnPermanent
            ? turn
            : (byte)System.Math.Min(turn + turnUpCount, FieldStatus.WeatherTurnPermanent - 1);
        GetFieldStatus().SetWeather(weather, totalTurn, (byte)causePokeID);
    }

    public void EndWeather() => GetFieldStatus().EndWeather();
    public void SetWeatherEnableChange(bool enable) => GetFieldStatus().SetEnableChange(enable);
    public BattleWeather TurnCheckWeather() => GetFieldStatus().TurnCheckWeather();

    public void SwapSideEffect(BattleSide side1, BattleSide side2, BtlSideEffect effect)
        => _battleEnv.GetSideEffectManager().Swap(side1, side2, effect);

    // --- Event handlers ---

    public bool AddWazaHandler(uint pokeID, WazaNo waza, uint subPri) => EventHandlerWaza.Add(_eventSystem, GetUnit(pokeID), waza, subPri);
    public void RemoveWazaHandler(uint pokeID, WazaNo waza) => EventHandlerWaza.Remove(_eventSystem, GetUnit(pokeID), waza);
    public void RemoveForceWazaHandler(uint pokeID, WazaNo waza) => EventHandlerWaza.RemoveForce(_eventSystem, GetUnit(pokeID), waza);
    public void RemoveForceAllWazaHandler(uint pokeID) => EventHandlerWaza.RemoveForceAll(_eventSystem, GetUnit(pokeID));
    public void AddTokuseiHandler(uint pokeID, TokuseiNo tokusei) => EventHandlerTokusei.Add(_eventSystem, GetUnit(pokeID), tokusei);
    public void RemoveTokuseiHandler(uint pokeID) => EventHandlerTokusei.Remove(_eventSystem, GetUnit(pokeID));
    public void SwapTokuseiHandler(uint pokeID1, uint pokeID2) => EventHandlerTokusei.Swap(_eventSystem, GetUnit(pokeID1), GetUnit(pokeID2));
    public void AddItemHandler(uint pokeID) => EventHandlerItem.Add(_eventSystem, GetUnit(pokeID));
    public void RemoveItemHandler(uint pokeID) => EventHandlerItem.Remove(_eventSystem, GetUnit(pokeID));
    public void AddFieldHandler(FieldEffectType effect, byte subParam) => EventHandlerField.Add(_eventSystem, effect, subParam);
    public void RemoveFieldHandler(FieldEffectType effect) => EventHandlerField.Remove(_eventSystem, effect);
    public void AddSideHandler(BattleSide side, BtlSideEffect effect, SickCont cont) => EventHandlerSide.Add(_eventSystem, side, effect, cont);
    public void RemoveSideHandler(BattleSide side, BtlSideEffect effect) => EventHandlerSide.Remove(_eventSystem, side, effect);
    /// <summary>
    /// Sleep and Wake return the handler class's result unchanged.
    /// </summary>
    public bool SleepSideHandler(BattleSide side, BtlSideEffect effect) => EventHandlerSide.Sleep(_eventSystem, side, effect);
    public bool WakeSideHandler(BattleSide side, BtlSideEffect effect) => EventHandlerSide.Wake(_eventSystem, side, effect);

    /// <summary>pokeID is the unit that set the effect; paramCount of the values in param are used.</summary>
    public void AddPosHandler(BtlPosEffect effect, PokePosition pos, uint pokeID, int[] param, byte paramCount)
        => EventHandlerPos.Add(_eventSystem, effect, pos, pokeID, new System.ReadOnlySpan<int>(param, 0, System.Math.Min((int)paramCount, param.Length)));

    public void RemovePosHandler(BtlPosEffect effect, PokePosition pos) => EventHandlerPos.Remove(_eventSystem, effect, pos);

    /// <summary>The unit's default power-up (DefaultPowerUpDesc) reacts to its coming in.</summary>
    public void AddDefaultPowerUpHandler(uint pokeID) => EventHandlerDefaultPowerUp.Add(_eventSystem, GetUnit(pokeID));
    public void RemoveDefaultPowerUpHandler(uint pokeID) => EventHandlerDefaultPowerUp.Remove(_eventSystem, GetUnit(pokeID));

    // --- Records ---

    public void SetActionRecord(uint pokeID, ActionRecorder.ActionId actionID) => _battleEnv.GetActionRecorder().SetAction((byte)pokeID, actionID);
    public void AddEscapeInfo(byte clientID) => _battleEnv.GetEscapeInfo().Add(clientID);
    /// <summary>
    /// Capture is recorded in the main module, not in the environment.
    /// </summary>
    public void AddCaptured(byte clientID, uint pokeID, ushort ballItemID) => _mainModule.AddCaptured(clientID, pokeID, ballItemID);
    /// <summary>
    /// Marks the talk at index as played in the environment's battle talk data.
    /// </summary>
    public void PlayedTalkEvent(byte index) => _battleEnv.GetBattleTalk().PlayedTalkEvent(index);
    public void AddBonusMoney(uint volume) => _battleEnv.GetBonusMoney().AddBonusMoney(volume);
    public void SetMoneyDblUp(MoneyDoubleUpCause cause) => _battleEnv.GetBonusMoney().SetMoneyDblUp(cause);
}
