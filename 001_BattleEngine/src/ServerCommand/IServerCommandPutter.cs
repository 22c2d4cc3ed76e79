/*
 * Declares every command the server can put while a battle runs. They are grouped into messages,
 * display actions, unit state, members and positions, field and side effects, event handlers and
 * battle records. Many state members share their name and data with a method of
 * ServerCommandExecutor; where the putter takes a BattleUnit, the executor takes a pokeID. Apart
 * from the bool results, data comes back only from TurnCheckWeather and from the out parameters of
 * CureSick and TurnCheckWazaSick.
 */
using BattleEngine.Action;
using BattleEngine.Core.Types;
using BattleEngine.Daldedor.Status;
using BattleEngine.Daldedor.Unit;
using BattleEngine.Field;
using BattleEngine.Recorder;
using BattleEngine.Section;

namespace BattleEngine.ServerCommand;

/// <summary>
/// サーバーコマンドの生成処理. Each Op member applies its change to the server's battle state at
/// once and puts the command that lets a client replay it (ServerCommandProcessor); the Act, Msg
/// and TokWin members only put display commands. Members that return bool report whether the
/// state changed.
/// </summary>
public interface IServerCommandPutter
{
    // --- Messages ---
    void Message(uint pokeID, StrParam str);
    /// <summary>
    /// args is a params array, so a call may pass any number of values after strID, including none.
    /// </summary>
    void MessageStd(uint pokeID, ushort strID, params int[] args);
    /// <summary>
    /// Same form as MessageStd, with a sound number seNo added before args.
    /// </summary>
    void MessageStdSE(uint pokeID, ushort strID, uint seNo, params int[] args);
    void MessageSet(uint pokeID, ushort strID, params int[] args);
    void MessageSet(uint pokeID, BattleUnit target, ushort strID);
    void MessageWaza(uint pokeID, WazaNo waza, PokePosition targetPos, bool isReserved);
    void MessageWazaFailed(uint pokeID);
    /// <summary>
    /// cause selects which MoveFailCause the failure message is for.
    /// </summary>
    void MessageWazaExecuteFailed(BattleUnit attacker, WazaNo waza, MoveFailCause cause);
    void MessageWazaAvoid(uint atkPokeID, BattleUnit target, WazaNo waza);
    void MessageWazaAvoidByFriendship(uint atkPokeID, BattleUnit target, WazaNo waza);
    void MessageNoEffect(uint atkPokeID, BattleUnit target);
    void MessageDamageAffinity(uint pokeID, BattleTypeAffinity affinity);
    void MessageAffGoodFriendship(BattleUnit unit);
    void MessageMemberOut(BattleUnit outUnit);
    /// <summary>
    /// Takes the failure code together with the status that was tried and its cause, so the message
    /// can depend on both what was tried and why it failed.
    /// </summary>
    void MessageAddSickFailed(uint atkPokeID, BattleUnit target, AddStatusFailCode failCode, WazaSick sick, StatusCause cause);
    void MessageSideEffectOff(uint causePokeID, BattleSide side, BtlSideEffect sideEffect);
    /// <summary>
    /// Takes the attacker and defender IDs and the rank that hit its upper limit.
    /// RankDownLimitMessage has the same form for the lower limit.
    /// </summary>
    void RankUpLimitMessage(uint atkPokeID, uint defPokeID, WazaRankEffect effect);
    void RankDownLimitMessage(uint atkPokeID, uint defPokeID, WazaRankEffect effect);
    void InsertWazaInfo(uint pokeID, bool isTokuseiWindowDisplay, StrParam prevActionMessage);
    /// <summary>
    /// The ability window can be opened by unit, by ID, or by unit with a TokuseiNo to show.
    /// TokWinOut closes it by unit or by ID.
    /// </summary>
    void TokWinIn(BattleUnit unit);
    void TokWinIn(uint pokeID);
    void TokWinIn(BattleUnit unit, TokuseiNo tokusei);
    void TokWinOut(BattleUnit unit);
    void TokWinOut(uint pokeID);

    // --- Display ---
    void EffectByPos(BattleUnit unit, ushort effectNo);
    void EffectByPos(PokePosition pos, ushort effectNo);
    /// <summary>
    /// Each ToReservedPos form takes reservedPos first, followed by the arguments of its plain
    /// form.
    /// </summary>
    void EffectByPosToReservedPos(uint reservedPos, PokePosition pos, ushort effectNo);
    void ActEffectSimple(ushort effectNo);
    void ActEffectSimpleToReservedPos(uint reservedPos, ushort effectNo);
    void ActEffectByVector(PokePosition posFrom, PokePosition posTo, ushort effectNo);
    void ActEffectByVectorToReservedPos(uint reservedPos, PokePosition posFrom, PokePosition posTo, ushort effectNo);
    /// <summary>
    /// Takes the values WazaEffectParams holds (attacker and target positions, effect index, hit
    /// number, G-shock flag), plus the move type, a sync flag and the target kind.
    /// </summary>
    void ActWazaEffect(PokePosition atkPos, PokePosition defPos, WazaNo waza, PokeType wazaType, ushort effectIndex, byte pluralHitIndex, bool isSyncEffect, bool isGShockOccur, WazaTarget wazaTarget);
    void HaseiWazaEffect(BattleUnit attacker, WazaNo orgWaza, PokePosition targetPos, WazaTarget wazaTarget);
    /// <summary>
    /// ActWazaDamage takes the broad BattleTypeAffinityAbout, while ActMigawariDamage takes the
    /// exact BattleTypeAffinity.
    /// </summary>
    void ActWazaDamage(uint pokeID, BattleTypeAffinityAbout affinity, WazaNo waza);
    void ActMigawariDamage(uint pokeID, BattleTypeAffinity affinity, WazaNo waza);
    void ActTameWazaHide(uint pokeID, bool hide);
    void ActDead(uint pokeID, bool showKillEffect);
    /// <summary>
    /// Takes the same client, front slot and party index as MemberIn, plus a flag for whether a
    /// message is put. ServerCommandExecutor.MemberIn stores MemberIn's turnCount as the unit's
    /// appear turn.
    /// </summary>
    void ActMemberIn(byte clientID, byte posIdx, byte memberIdx, bool isPutMessage);
    void ActMemberOut(PokePosition pos, ushort effectNo);
    /// <summary>
    /// Display form of SwapPokePos, with the same arguments.
    /// </summary>
    void ActSwapPokePos(byte clientID, PokePosition pos1, PokePosition pos2);
    void ActChangeForm(uint pokeID);
    void ActChangeTokusei(uint pokeID, TokuseiNo before, TokuseiNo after);
    void ActSkillSwap(uint pokeID1, uint pokeID2, TokuseiNo tokusei1, TokuseiNo tokusei2);
    void ActChangeGround(BattleGround ground);
    void ActEndWeather(BattleWeather weather);
    void ActCreateMigawari(PokePosition pos);
    void ActMigawariDelete(PokePosition pos);
    void ActHensin(uint pokeID, uint targetPokeID);
    void ActFakeDisable(uint pokeID);
    void ActFriendshipEffect(uint pokeID, FriendshipEffect effect);
    /// <summary>
    /// The friendship effect with a message, given by string type, string ID and two arguments.
    /// </summary>
    void ActFriendshipEffectWithMsg(uint pokeID, FriendshipEffect effect, BattleStringType strType, ushort strID, ushort arg0, ushort arg1);
    void ActHideMessageWindow();
    void ActTurnStart();
    void ActPlayWinBGM(uint bgmNo);
    void ActIntrudePokeInPrepare(uint pokeID, byte clientID);
    void ActIntrudePokeIn();
    void ActAddExpInitParam();
    /// <summary>
    /// Takes the experience amount, then six values in the order hp, atk, def, spAtk, spDef, agi,
    /// which is the order AddEffort also uses.
    /// </summary>
    void ActAddExpAddParam(uint pokeID, uint exp, byte hp, byte atk, byte def, byte spAtk, byte spDef, byte agi);
    void ActAddExp();
    void ActBallThrowAfterCaptured(PokeCapturedContext context);
    void UseItemAct(BattleUnit unit);
    void ConfusionAct(BattleUnit unit);
    void MeromeroAct(BattleUnit unit);
    void CantAction(BattleUnit unit);
    void ReserveUseItemCommands(UseItemCommandParam param);
    /// <summary>
    /// ReserveUseItemCommands and PutUseItemCommands take the same UseItemCommandParam.
    /// </summary>
    void PutUseItemCommands(UseItemCommandParam param);

    // --- HP, PP, ranks, status ---
    void DecreaseHP(BattleUnit unit, ushort damage, bool isEffectEnable, DamageCause cause, uint causePokeID);
    /// <summary>
    /// value is a signed int, while DecreaseHP takes an unsigned ushort damage, and here
    /// isEffectEnable comes last. DecreaseHP passes cause and causePokeID, the pair that
    /// ServerCommandExecutor.HPMinus keeps on a unit brought to 0 HP.
    /// </summary>
    void SimpleHp(BattleUnit unit, int value, DamageCause cause, uint causePokeID, bool isEffectEnable);
    void ConfDamage(BattleUnit unit, ushort damage);
    /// <summary>
    /// Takes the unit, the attacker ID, the cause and an effect number for the defeat.
    /// </summary>
    void KillDaldedor(BattleUnit unit, uint attackerID, DamageCause cause, ushort effectNo);
    /// <summary>
    /// ServerCommandExecutor.Relive gives hp as HP recovery, which also brings back a unit at 0 HP.
    /// </summary>
    void Relive(uint pokeID, ushort hp);
    void DecrementPP(BattleUnit unit, byte wazaIdx, byte volume);
    void RecoverPP(BattleUnit unit, byte wazaIdx, byte volume, bool isOrg);
    void SetWazaUsedFlag(uint pokeID, byte wazaIdx);
    void IncWazaUsedCount(uint pokeID, byte wazaIdx);
    void IncWazaKillCount(uint pokeID, byte wazaIdx);
    void AddWazaDamageRecord(uint defPokeID, uint atkPokeID, PokePosition atkPos, PokeType wazaType, WazaDamageType damageType, WazaNo waza, ushort damage);
    /// <summary>
    /// isPermanent is a byte here, while ServerCommandExecutor.UpdateWazaNo takes it as a bool.
    /// </summary>
    void UpdateWazaNo(uint pokeID, byte wazaIdx, WazaNo waza, byte ppMax, byte isPermanent);
    void UpdateWazaProcResult(uint pokeID, PokePosition targetPos, PokeType wazaType, bool isEffective, WazaNo waza, WazaNo orgWaza);
    /// <summary>
    /// volume is a signed int. viewType and isStdMsg go along with it for the display.
    /// </summary>
    void RankEffect(uint atkPokeID, BattleUnit target, WazaRankEffect effect, int volume, ushort itemID, bool isStdMsg, RankEffectViewType viewType);
    /// <summary>
    /// Sets all eight ranks in one command. ServerCommandExecutor.RankSet8 reaches the critical
    /// value by adding its difference from the current rank.
    /// </summary>
    void RankSet8(uint pokeID, byte atk, byte def, byte spAtk, byte spDef, byte agi, byte hit, byte avoid, byte critical);
    bool RecoverRank(uint pokeID);
    bool RankUpReset(uint pokeID);
    bool RankReset(uint pokeID);
    void AddSick(BattleUnit unit, WazaSick sick, SickCont cont);
    void CureSick(BattleUnit unit, WazaSick sick, out SickCont oldCont);
    void CureDependPokeSick(BattleUnit unit, BattleUnit dependUnit);
    /// <summary>
    /// Has the same outputs as ServerCommandExecutor.TurnCheckWazaSick, with the unit given by ID.
    /// </summary>
    void TurnCheckWazaSick(uint pokeID, WazaSick sick, out bool hit, out SickCont oldCont, out bool cured);
    /// <summary>
    /// Continuation flags can be both set and reset here. Turn and permanent flags can only be set.
    /// </summary>
    void SetContFlag(BattleUnit unit, ContFlag flag);
    void ResetContFlag(BattleUnit unit, ContFlag flag);
    void SetTurnFlag(BattleUnit unit, TurnFlag flag);
    void SetPermFlag(BattleUnit unit, PermFlag flag);
    void SetBppCounter(BattleUnit unit, Counter counter, byte value);
    void IncPokePermCounter(uint pokeID, PermCounter counter);
    void IncKillCount(uint pokeID);
    void IncTotalTurnCount(uint pokeID);
    void TurnEnd(uint pokeID);
    void SetBaseStatus(uint pokeID, ValueID valueID, ushort value);
    void SetWeight(uint pokeID, ushort weight);
    void SetSpActPriority(BattleUnit unit, byte priority);
    void CreateMigawari(uint pokeID, ushort hp);
    void DeleteMigawari(uint pokeID);
    /// <summary>
    /// OpHensin is the state form and ActHensin the display form for the same pair of IDs.
    /// </summary>
    void OpHensin(uint pokeID, uint targetPokeID);
    void FakeDisable(uint pokeID);
    void CopyBatonTouchParams(uint userPokeID, uint targetPokeID);
    /// <summary>
    /// dontResetFormByOut reaches PokeParam.ChangeForm through ServerCommandExecutor.ChangeForm.
    /// </summary>
    void ChangeForm(uint pokeID, FormNo formNo, bool dontResetFormByOut);
    bool ChangePokeType(uint pokeID, PokeTypePair type, ExTypeCause cause);
    void ExPokeType(uint pokeID, PokeType type, ExTypeCause cause);
    void ChangeTokusei(uint pokeID, TokuseiNo tokusei);
    /// <summary>
    /// tokusei1 goes to pokeID1 and tokusei2 to pokeID2, the same pairing that
    /// ServerCommandExecutor.SkillSwap applies.
    /// </summary>
    void OpSkillSwap(uint pokeID1, uint pokeID2, TokuseiNo tokusei1, TokuseiNo tokusei2);
    void SetItem(BattleUnit unit, ushort itemID);
    void ConsumeItem(BattleUnit unit, ushort itemID);
    void ClearConsumedItem(uint pokeID);
    /// <summary>
    /// With these arguments, ServerCommandExecutor.ItemSwapRecord records userItem under the target
    /// and targetItem under the user.
    /// </summary>
    void ItemSwapRecord(uint userPokeID, uint targetPokeID, ushort userItem, ushort targetItem);
    void OpAddExp(uint pokeID, uint exp);
    void AddEffort(uint pokeID, byte hp, byte atk, byte def, byte spAtk, byte spDef, byte agi);

    // --- Members and positions ---
    void MemberIn(byte clientID, byte posIdx, byte memberIdx, uint turnCount);
    void ClearForOut(uint pokeID);
    void ClearForDead(uint pokeID);
    void SwapPokePos(byte clientID, PokePosition pos1, PokePosition pos2);
    /// <summary>
    /// The forms without clientID name no client. ServerCommandExecutor has only the per-client
    /// forms.
    /// </summary>
    void UpdateIllusion();
    void UpdateIllusion(byte clientID);
    void ResetIllusion();
    void ResetIllusion(byte clientID);
    /// <summary>
    /// Takes no arguments. ServerCommandExecutor.AddDaldedorToPokecon reads the waiting units from
    /// its own intrude request.
    /// </summary>
    void AddDaldedorToPokecon();
    void PublishClientInformationAppearedDaldedor(BattleUnit unit);
    void PublishClientInformationHaveDaldedorItem(BattleUnit unit, bool haveItem);
    void BallThrowAfterCaptured(PokeCapturedContext context);

    // --- Field, sides, positions ---
    void AddFieldEffect(FieldEffectType effect, SickCont cont);
    /// <summary>
    /// AddFieldEffect takes a continuation, while the DependPoke forms tie an effect to one unit.
    /// </summary>
    void AddFieldEffectDependPoke(FieldEffectType effect, uint pokeID);
    bool RemoveFieldEffect(FieldEffectType effect);
    bool RemoveFieldEffectDependPoke(BattleUnit dependUnit, FieldEffectType effect);
    bool IncFieldTurnCount(FieldEffectType effect);
    bool ChangeGround(BattleGround ground, SickCont cont);
    /// <summary>
    /// Takes a ChangeWeatherCause, which ServerCommandExecutor.StartWeather does not. There, turn
    /// plus turnUpCount is capped below FieldStatus.WeatherTurnPermanent unless turn already equals
    /// it.
    /// </summary>
    void StartWeather(BattleWeather weather, byte turn, byte turnUpCount, uint causePokeID, ChangeWeatherCause cause);
    void EndWeather();
    /// <summary>
    /// Besides the out parameters, this is the only member that returns something other than bool.
    /// </summary>
    BattleWeather TurnCheckWeather();
    void SetWeatherEnableChange(bool enable);
    bool SideEffectAdd(BattleSide side, BtlSideEffect effect, SickCont cont);
    bool SideEffectRemove(BattleSide side, BtlSideEffect effect);
    void SideEffectIncTurnCount(BattleSide side, BtlSideEffect effect);
    bool SideEffectSwap(BattleSide side1, BattleSide side2, BtlSideEffect effect);
    /// <summary>
    /// PosEffectAdd takes a whole PosEffectParam, while UpdatePosEffectParam updates it with a
    /// single int.
    /// </summary>
    bool PosEffectAdd(PokePosition pos, BtlPosEffect effect, PosEffectParam param);
    void RemovePosEffect(BtlPosEffect effect, PokePosition pos);
    void UpdatePosEffectParam(BtlPosEffect effect, PokePosition pos, int param);

    // --- Event handlers ---
    bool AddWazaHandler(uint pokeID, WazaNo waza, uint subPri);
    void RemoveWazaHandler(uint pokeID, WazaNo waza);
    /// <summary>
    /// Besides normal removal, move handlers have forced forms, one for a single move and one for
    /// all of a unit's moves.
    /// </summary>
    void RemoveForceWazaHandler(uint pokeID, WazaNo waza);
    void RemoveForceAllWazaHandler(uint pokeID);
    /// <summary>
    /// Ability handlers are removed per unit with no TokuseiNo, and can be swapped between two
    /// units.
    /// </summary>
    void AddTokuseiHandler(uint pokeID, TokuseiNo tokusei);
    void RemoveTokuseiHandler(uint pokeID);
    void SwapTokuseiHandler(uint pokeID1, uint pokeID2);
    void AddItemHandler(uint pokeID);
    void RemoveItemHandler(uint pokeID);
    void AddDefaultPowerUpHandler(uint pokeID);
    void RemoveDefaultPowerUpHandler(uint pokeID);
    void AddFieldHandler(FieldEffectType effect, byte subParam);
    void RemoveFieldHandler(FieldEffectType effect);
    /// <summary>
    /// Side handlers can also be put to sleep and woken, each reporting its result as a bool.
    /// </summary>
    void AddSideHandler(BattleSide side, BtlSideEffect effect, SickCont cont);
    void RemoveSideHandler(BattleSide side, BtlSideEffect effect);
    bool SleepSideHandler(BattleSide side, BtlSideEffect effect);
    bool WakeSideHandler(BattleSide side, BtlSideEffect effect);
    /// <summary>
    /// Only the first paramCount values of param are used. ServerCommandExecutor caps that count at
    /// the array length, so paramCount 3 with a 2-element array uses 2 values.
    /// </summary>
    void AddPosHandler(BtlPosEffect effect, PokePosition pos, uint pokeID, int[] param, byte paramCount);
    void RemovePosHandler(BtlPosEffect effect, PokePosition pos);

    // --- Battle records ---
    void SetBattleFlag(BattleFlags.Flag flag);
    /// <summary>
    /// Battle counts have a whole-battle form and a per-client form here.
    /// </summary>
    void IncBattleCount(BattleCounter.UniqueCounter counter);
    void IncBattleCount(BattleCounter.ClientCounter counter, byte clientID);
    void SetActionRecord(uint pokeID, ActionRecorder.ActionId actionID);
    void AddEscapeInfo(byte clientID);
    void AddBonusMoney(uint volume);
    void SetMoneyDblUp(MoneyDoubleUpCause cause);
    void NotifyPGLRecord(BattleUnit deadUnit, PglRecordParam param);
    /// <summary>
    /// talkIndex is the non-negative index that SectionUtil.PutBattleTalk gets back from
    /// CheckTalkEvent.
    /// </summary>
    void BattleTalk(byte talkIndex);
}
