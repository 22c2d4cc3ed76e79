/*
 * Drains a queue of server command records and applies each one to the battle state.
 * ProcessAllCommands reads records until the queue returns null and passes each to
 * DispatchCommand, which switches on the command type. Most OP and handler commands unpack their
 * int arguments with narrowing casts and forward them straight to the ServerCommandExecutor. A few
 * go through scProc_OP_* helpers instead. These build composite values such as SickCont,
 * PosEffectParam or a four-int parameter block, or they act directly on a battle unit, side effect
 * status or position effect status fetched from the BattleEnv. ACT, MSG, TOK and EX commands,
 * Invalid and unknown types are consumed without touching state.
 */
using BattleEngine.BattleEnv;
using BattleEngine.Core.Types;
using BattleEngine.Director;
using BattleEngine.Field;
using BattleEngine.Recorder;
using BattleEngine.Daldedor;
using BattleEngine.Daldedor.Party;
using BattleEngine.Daldedor.Status;
using BattleEngine.Daldedor.Unit;
using BattleEngine.Section;
using BattleEngine.ServerCommand;

namespace BattleEngine.MainSystem;

/// <summary>
/// The only data kept here is references to the collaborators handed to the constructor. Every
/// change a command makes lands in the executor, the environment, a unit reached through the
/// container, or the intrude-in request.
/// </summary>
public class ServerCommandProcessor
{
    private readonly BattleEngine.Section.IMainModuleQuery _mainModule;
    private readonly BattleEnv.BattleEnv _battleEnv;
    /// <summary>
    /// Receives the decoded arguments of most OP commands and of every handler-registration
    /// command, some of them by way of an scProc_OP_* helper.
    /// </summary>
    private readonly ServerCommandExecutor _executor;
    /// <summary>
    /// The only source of records; draining stops at the first null it returns.
    /// </summary>
    private readonly ServerCommandQueue _queue;
    /// <summary>
    /// Touched only by OpAddDaldedorToPokecon, which clears it after the executor has added the
    /// unit.
    /// </summary>
    private readonly IntrudePokeInRequest _intrudePokeInRequest;

    /// <summary>
    /// Fetches the container through _battleEnv on every call instead of caching it. Each helper
    /// therefore works on whatever container the environment holds at the moment it runs.
    /// </summary>
    private DaldedorContainer GetPokeCon() => _battleEnv.GetPokeCon();

    /// <summary>
    /// Stores the references exactly as given, with no null checks. A null collaborator shows up
    /// only when a command that uses it is dispatched.
    /// </summary>
    public ServerCommandProcessor(
        BattleEngine.Section.IMainModuleQuery mainModule,
        BattleEnv.BattleEnv battleEnv,
        ServerCommandExecutor executor,
        ServerCommandQueue queue,
        IntrudePokeInRequest intrudePokeInRequest)
    {
        _mainModule = mainModule;
        _battleEnv = battleEnv;
        _executor = executor;
        _queue = queue;
        _intrudePokeInRequest = intrudePokeInRequest;
    }

    // --- Main dispatch ---

    public void ProcessAllCommands()
    {
        // There is no count or time limit; dispatch continues as long as Read returns records. An
        // exception thrown by any handler propagates out of this loop, and no further records are
        // read in that call.
        for (;;)
        {
            var record = _queue.Read();
            if (record == null) break;
            DispatchCommand(record);
        }
    }

    /// <summary>
    /// Routes one record by its Command value. Arguments arrive as int and are narrowed per command
    /// with unchecked casts, so only the low bits survive: (byte) keeps 8 bits and (ushort) keeps
    /// 16. For example, 300 cast to byte becomes 44. Each command has a fixed argument layout,
    /// which does not always follow the parameter order of the executor method it calls.
    /// </summary>
    private void DispatchCommand(ServerCommandRecord record)
    {
        // Indexed directly with fixed offsets. A record with fewer entries than its command reads
        // throws IndexOutOfRangeException before any state is changed for that record.
        var args = record.Args;

        switch (record.Command)
        {
            // --- OP: Action-type (modify battle state) ---

            case ServerCommandType.OpHpMinus:
            // Both HP-loss variants share one handler, so the engine applies them identically; the
            // sync variant differs only in its command type.
            case ServerCommandType.OpHpMinusSyncWazaEff:
                scProc_OP_HpMinus(args);
                break;
            case ServerCommandType.OpHpPlus:
                scProc_OP_HpPlus(args);
                break;
            case ServerCommandType.OpHpZero:
                // Takes only the poke ID; no damage amount or cause is carried.
                _executor.HpZero((uint)args[0]);
                break;
            case ServerCommandType.OpPpMinus:
                // Decoded inline as poke ID, move slot and amount and routed through the executor.
                // OpPpMinusOrg, just below, instead calls the unit directly through a helper.
                _executor.DecrementPP((uint)args[0], (byte)args[1], (byte)args[2]);
                break;
            case ServerCommandType.OpPpMinusOrg:
                scProc_OP_PPMinus_Org(args);
                break;
            case ServerCommandType.OpPpPlus:
                scProc_OP_PPPlus(args);
                break;
            case ServerCommandType.OpPpPlusOrg:
                scProc_OP_PPPlus_Org(args);
                break;
            case ServerCommandType.OpWazaUsed:
                // The flag and the two counters below all take the same layout: a poke ID and a
                // byte-sized move slot.
                _executor.SetWazaUsedFlag((uint)args[0], (byte)args[1]);
                break;
            case ServerCommandType.OpWazaUsedCountInc:
                _executor.IncWazaUsedCount((uint)args[0], (byte)args[1]);
                break;
            case ServerCommandType.OpWazaKillCountInc:
                _executor.IncWazaKillCount((uint)args[0], (byte)args[1]);
                break;

            case ServerCommandType.OpRankUp:
                scProc_OP_RankUp(args);
                break;
            case ServerCommandType.OpRankDown:
                scProc_OP_RankDown(args);
                break;
            case ServerCommandType.OpRankSet8:
                // args[1] to args[8] are eight byte-sized rank values passed in order, so this
                // record needs nine arguments.
                _executor.RankSet8((uint)args[0],
                    (byte)args[1], (byte)args[2], (byte)args[3], (byte)args[4],
                    (byte)args[5], (byte)args[6], (byte)args[7], (byte)args[8]);
                break;
            case ServerCommandType.OpRankRecover:
                scProc_OP_RankRecover(args);
                break;
            case ServerCommandType.OpRankUpReset:
                // RankUpReset and RankReset take only the poke ID; which ranks they touch is
                // decided by the executor.
                _executor.RankUpReset((uint)args[0]);
                break;
            case ServerCommandType.OpRankReset:
                _executor.RankReset((uint)args[0]);
                break;
            case ServerCommandType.OpAddCritical:
                _executor.AddCriticalRank((uint)args[0], (byte)args[1]);
                break;

            case ServerCommandType.OpSickSet:
                scProc_OP_SickSet(args);
                break;
            case ServerCommandType.OpCurePokeSick:
                _executor.CurePokeSick((uint)args[0]);
                break;
            case ServerCommandType.OpCureWazaSick:
                // The WazaSick identifier travels as a 16-bit value in args[1].
                _executor.CureWazaSick((uint)args[0], (WazaSick)(ushort)args[1]);
                break;
            case ServerCommandType.OpCureSickDependPoke:
                // Both arguments are poke IDs passed as full uint values.
                _executor.CureDependPokeSick((uint)args[0], (uint)args[1]);
                break;

            case ServerCommandType.OpMemberIn:
                // The first three arguments are narrowed to bytes, and only args[3] is passed as a
                // full uint.
                _executor.MemberIn((byte)args[0], (byte)args[1], (byte)args[2],
                    (uint)args[3]);
                break;
            case ServerCommandType.OpOutClear:
                _executor.ClearForOut((uint)args[0]);
                break;
            case ServerCommandType.OpDeadClear:
                _executor.ClearForDead((uint)args[0]);
                break;

            case ServerCommandType.OpSetStatus:
                // The stat arrives as a byte-sized ValueID in args[1] and its new value as a
                // 16-bit number in args[2].
                _executor.SetBaseStatus((uint)args[0], (ValueID)(byte)args[1], (ushort)args[2]);
                break;
            case ServerCommandType.OpSetWeight:
                _executor.SetWeight((uint)args[0], (ushort)args[1]);
                break;
            case ServerCommandType.OpChangePokeType:
                // Argument order differs from the call: args[2] carries the packed type pair
                // decoded by PokeTypePair.FromRaw, and args[1] carries the cause, which is passed
                // last.
                _executor.ChangePokeType((uint)args[0],
                    BattleEngine.Core.Types.PokeTypePair.FromRaw((ushort)args[2]),
                    (ExTypeCause)(byte)args[1]);
                break;
            case ServerCommandType.OpExPokeType:
                _executor.ExPokeType((uint)args[0], (PokeType)(byte)args[1],
                    (ExTypeCause)(byte)args[2]);
                break;

            case ServerCommandType.OpSetContFlag:
                _executor.SetContFlag((uint)args[0], (ContFlag)(byte)args[1]);
                break;
            case ServerCommandType.OpResetContFlag:
                _executor.ResetContFlag((uint)args[0], (ContFlag)(byte)args[1]);
                break;
            case ServerCommandType.OpSetTurnFlag:
                _executor.SetTurnFlag((uint)args[0], (TurnFlag)(byte)args[1]);
                break;
            case ServerCommandType.OpResetTurnFlag:
                _executor.ResetTurnFlag((uint)args[0], (TurnFlag)(byte)args[1]);
                break;
            case ServerCommandType.OpSetPermFlag:
                _executor.SetPermFlag((uint)args[0], (PermFlag)(byte)args[1]);
                break;
            case ServerCommandType.OpBattleFlagSet:
                // Battle-wide flags carry no poke ID; args[0] is the flag as a 16-bit value.
                _executor.SetBattleFlag((BattleFlags.Flag)(ushort)args[0]);
                break;
            case ServerCommandType.OpBattleFlagRemove:
                _executor.RemoveBattleFlag((BattleFlags.Flag)(ushort)args[0]);
                break;

            case ServerCommandType.OpSetPokeCounter:
                // The counter value is narrowed to a byte, while the permanent-counter commands
                // below pass args[2] as a full uint.
                _executor.SetBppCounter((uint)args[0], (Counter)(byte)args[1],
                    (byte)args[2]);
                break;
            case ServerCommandType.OpPokePermCounterSet:
                _executor.SetPokePermCounter((uint)args[0],
                    (PermCounter)(byte)args[1], (uint)args[2]);
                break;
            case ServerCommandType.OpPokePermCounterAdd:
                _executor.AddPokePermCounter((uint)args[0],
                    (PermCounter)(byte)args[1], (uint)args[2]);
                break;
            case ServerCommandType.OpIncKillCount:
                _executor.IncKillCount((uint)args[0]);
                break;
            case ServerCommandType.OpIncPokeTurnCount:
                _executor.IncTotalTurnCount((uint)args[0]);
                break;

            case ServerCommandType.OpBattleCountIncUnique:
                // The overload of IncBattleCount is chosen by the enum that args[0] is cast to. A
                // unique counter needs nothing more, a client counter adds a byte from args[1],
                // and a side counter adds a BattleSide from args[1].
                _executor.IncBattleCount((BattleCounter.UniqueCounter)(byte)args[0]);
                break;
            case ServerCommandType.OpBattleCountIncClient:
                _executor.IncBattleCount((BattleCounter.ClientCounter)(byte)args[0], (byte)args[1]);
                break;
            case ServerCommandType.OpBattleCountIncSide:
                _executor.IncBattleCount((BattleCounter.SideCounter)(byte)args[0],
                    (BattleSide)(byte)args[1]);
                break;
            case ServerCommandType.OpBattleCountSetUnique:
                _executor.SetBattleCount((BattleCounter.UniqueCounter)(byte)args[0],
                    (uint)args[1]);
                break;
            case ServerCommandType.OpBattleCountDecClient:
                _executor.DecBattleCount((BattleCounter.ClientCounter)(byte)args[0],
                    (byte)args[1]);
                break;

            case ServerCommandType.OpChangeTokusei:
                _executor.ChangeTokusei((uint)args[0], (TokuseiNo)(ushort)args[1]);
                break;
            case ServerCommandType.OpOpenTokusei:
                _executor.SetDaldedorOpenTokusei((uint)args[0]);
                break;
            case ServerCommandType.OpSwapTokusei:
                _executor.SkillSwap((uint)args[0], (uint)args[1],
                    (TokuseiNo)(ushort)args[2], (TokuseiNo)(ushort)args[3]);
                break;

            case ServerCommandType.OpSetItem:
                _executor.SetItem((uint)args[0], (ushort)args[1]);
                break;
            case ServerCommandType.OpConsumeItem:
                // SetItem and ConsumeItem share a layout of poke ID plus a 16-bit item number.
                _executor.ConsumeItem((uint)args[0], (ushort)args[1]);
                break;
            case ServerCommandType.OpClearConsumedItem:
                _executor.ClearConsumedItem((uint)args[0]);
                break;

            case ServerCommandType.OpUpdateWazaNumber:
                // Argument order differs here too. The new move number sits in args[4], while
                // args[2] and args[3] are the byte and flag that precede it in the call. Any
                // nonzero args[3] counts as true.
                _executor.UpdateWazaNo((uint)args[0], (byte)args[1],
                    (WazaNo)(ushort)args[4], (byte)args[2], args[3] != 0);
                break;
            case ServerCommandType.OpUpdateUseWaza:
                // Reads args[0] to args[3] in order, then takes the two move numbers from args[5]
                // and args[6]. Any nonzero args[3] becomes true.
                _executor.UpdateWazaProcResult((uint)args[0],
                    (PokePosition)(byte)args[1], (PokeType)(byte)args[2],
                    args[3] != 0, (WazaNo)(ushort)args[5], (WazaNo)(ushort)args[6]);
                break;

            case ServerCommandType.OpWazaSickTurnCheck:
                // The three out results of the turn check are discarded with out _. Only the
                // changes the executor makes while checking take effect here.
                _executor.TurnCheckWazaSick((uint)args[0], (WazaSick)(ushort)args[1],
                    out _, out _, out _);
                break;

            case ServerCommandType.OpChangeForm:
                // args[2] becomes a bool, and any nonzero value counts as true.
                _executor.ChangeForm((uint)args[0], (FormNo)(ushort)args[1],
                    args[2] != 0);
                break;
            case ServerCommandType.OpHensin:
                _executor.Hensin((uint)args[0], (uint)args[1]);
                break;
            case ServerCommandType.OpMove:
                // The first argument is narrowed to a byte and the two positions to PokePosition.
                _executor.SwapPokePos((byte)args[0], (PokePosition)(byte)args[1],
                    (PokePosition)(byte)args[2]);
                break;

            case ServerCommandType.OpAddFldEff:
                scProc_OP_AddFldEff(args);
                break;
            case ServerCommandType.OpAddFldEffDepend:
                // FieldEffectType is cast straight from the int with no byte or ushort narrowing,
                // unlike most enum arguments in this switch.
                _executor.AddFieldEffectDependPoke((FieldEffectType)args[0],
                    (uint)args[1]);
                break;
            case ServerCommandType.OpChangeGround:
                scProc_OP_ChangeGround(args);
                break;
            case ServerCommandType.OpDelFldEffDepend:
                // The poke ID comes first and the field effect second here, the reverse of the
                // OpAddFldEffDepend layout.
                _executor.RemoveFieldEffectDependPoke((uint)args[0],
                    (FieldEffectType)args[1]);
                break;
            case ServerCommandType.OpRemoveFldEff:
                _executor.RemoveFieldEffect((FieldEffectType)args[0]);
                break;
            case ServerCommandType.OpIncFieldTurn:
                _executor.IncFieldTurnCount((FieldEffectType)args[0]);
                break;

            case ServerCommandType.OpSideEffectAdd:
                scProc_OP_SideEffect_Add(args);
                break;
            case ServerCommandType.OpSideEffectRemove:
                scProc_OP_SideEffect_Remove(args);
                break;
            case ServerCommandType.OpSideEffectIncTurnCount:
                scProc_OP_SideEffect_IncTurnCount(args);
                break;
            case ServerCommandType.OpSideEffectSwap:
                // Both sides and the effect come from args. Each side is narrowed to a byte, while
                // the effect is cast from the full int.
                _executor.SwapSideEffect((BattleSide)(byte)args[0],
                    (BattleSide)(byte)args[1], (BtlSideEffect)args[2]);
                break;

            case ServerCommandType.OpStartPosEff:
                scProc_OP_StartPosEff(args);
                break;
            case ServerCommandType.OpRemovePosEff:
                scProc_OP_RemovePosEff(args);
                break;
            case ServerCommandType.OpPosEffectUpdateParam:
                scProc_OP_UpdatePosEffectParam(args);
                break;

            case ServerCommandType.OpWeatherStart:
                // Weather type and two byte-sized values occupy args[0] to args[2], and args[3] is
                // passed as a full uint.
                _executor.StartWeather((BattleWeather)(byte)args[0],
                    (byte)args[1], (byte)args[2], (uint)args[3]);
                break;
            case ServerCommandType.OpWeatherEnd:
                _executor.EndWeather();
                break;
            case ServerCommandType.OpWeatherEnableChange:
                // Passes true for any nonzero args[0] and false for zero.
                _executor.SetWeatherEnableChange(args[0] != 0);
                break;
            case ServerCommandType.OpIncWeatherPassedTurn:
                // Reads no arguments, so any values in the record are ignored.
                _executor.TurnCheckWeather();
                break;

            case ServerCommandType.OpMigawariCreate:
                // The substitute is created from a poke ID and a 16-bit value in args[1]; deletion
                // needs only the poke ID.
                _executor.CreateMigawari((uint)args[0], (ushort)args[1]);
                break;
            case ServerCommandType.OpMigawariDelete:
                _executor.DeleteMigawari((uint)args[0]);
                break;

            case ServerCommandType.OpSetIllusion:
                // Illusion commands take a single byte argument rather than a full poke ID.
                _executor.UpdateIllusion((byte)args[0]);
                break;
            case ServerCommandType.OpResetIllusion:
                _executor.ResetIllusion((byte)args[0]);
                break;

            case ServerCommandType.OpFakeDisable:
                _executor.FakeDisable((uint)args[0]);
                break;
            case ServerCommandType.OpBatonTouch:
                _executor.CopyBatonTouchParams((uint)args[0], (uint)args[1]);
                break;
            case ServerCommandType.OpWazaDmgRec:
                // Seven arguments in order: two poke IDs as uint, then position, type and damage
                // type as bytes, then move number and amount as 16-bit values.
                _executor.AddWazaDamageRecord((uint)args[0], (uint)args[1],
                    (PokePosition)(byte)args[2], (PokeType)(byte)args[3],
                    (WazaDamageType)(byte)args[4], (WazaNo)(ushort)args[5],
                    (ushort)args[6]);
                break;

            case ServerCommandType.OpTurnCheck:
                // OpTurnCheck is applied as TurnEnd for the poke in args[0].
                _executor.TurnEnd((uint)args[0]);
                break;
            case ServerCommandType.OpSetDoryoku:
                // args[1] to args[6] are six byte values passed in order, so this record needs
                // seven arguments.
                _executor.AddEffort((uint)args[0],
                    (byte)args[1], (byte)args[2], (byte)args[3],
                    (byte)args[4], (byte)args[5], (byte)args[6]);
                break;
            case ServerCommandType.OpAddExp:
                _executor.AddExp((uint)args[0], (uint)args[1]);
                break;

            case ServerCommandType.OpSetSpActPriority:
                _executor.SetSpActPriority((uint)args[0], (byte)args[1]);
                break;
            case ServerCommandType.OpSetActionRecord:
                _executor.SetActionRecord((uint)args[0],
                    (ActionRecorder.ActionId)(byte)args[1]);
                break;
            case ServerCommandType.OpEscapeInfoAdd:
                _executor.AddEscapeInfo((byte)args[0]);
                break;
            case ServerCommandType.OpPglRecord:
                scProc_OP_PGLRecord(args);
                break;
            case ServerCommandType.OpPublishClientInfoAppearedDaldedor:
                // The publish-client-info commands update executor state here even though they are
                // named for client information. Any nonzero args[1] on the item variant counts as
                // true.
                _executor.SetDaldedorAppearedOnBattleField((uint)args[0]);
                break;
            case ServerCommandType.OpPublishClientInfoHaveDaldedorItem:
                _executor.SetDaldedorHaveItem((uint)args[0], args[1] != 0);
                break;
            case ServerCommandType.OpBallThrowCaptured:
                // The poke ID is in args[0] and the client byte in args[1], so their order is
                // swapped relative to the call.
                _executor.AddCaptured((byte)args[1], (uint)args[0], (ushort)args[2]);
                break;
            case ServerCommandType.OpBattleTalkPlayedEvent:
                _executor.PlayedTalkEvent((byte)args[0]);
                break;
            case ServerCommandType.OpChangeMultiMode:
                _executor.SetMultiMode((BattleMultiMode)(byte)args[0]);
                break;

            case ServerCommandType.OpAddDaldedorToPokecon:
                // The add reads no arguments. The intrude request is cleared only after the add
                // returns, so if AddDaldedorToPokecon throws, the request is left as it was.
                _executor.AddDaldedorToPokecon();
                _intrudePokeInRequest.Clear();
                break;
            case ServerCommandType.OpRemoveDaldedorFromPokecon:
                // Removal, unlike the add, names the unit by poke ID and a byte in args[1].
                _executor.RemoveDaldedorFromPokecon((uint)args[0], (byte)args[1]);
                break;

            case ServerCommandType.OpItemSwapRecord:
                // Two poke IDs and two 16-bit item numbers, passed in the same order they are
                // stored.
                _executor.ItemSwapRecord((uint)args[0], (uint)args[1],
                    (ushort)args[2], (ushort)args[3]);
                break;
            case ServerCommandType.OpAddDaldedorStrengthValue:
                // Add and subtract share one layout: poke ID, byte index and 16-bit amount.
                _executor.AddDaldedorStrengthValue((uint)args[0], (byte)args[1],
                    (ushort)args[2]);
                break;
            case ServerCommandType.OpSubDaldedorStrengthValue:
                _executor.SubDaldedorStrengthValue((uint)args[0], (byte)args[1],
                    (ushort)args[2]);
                break;

            case ServerCommandType.OpAddBonusMoney:
                _executor.AddBonusMoney((uint)args[0]);
                break;
            case ServerCommandType.OpSetMoneyDoubleUp:
                // The cause is a byte-sized enum; the bonus amount above is a full uint.
                _executor.SetMoneyDblUp((MoneyDoubleUpCause)(byte)args[0]);
                break;

            // --- Handler registration ---

            case ServerCommandType.OpHandlerWazaAdd:
                // The move handler takes a third uint argument from args[2]. Both remove variants
                // below take only the poke ID and move number, and RemoveForceAll takes only the
                // poke ID.
                _executor.AddWazaHandler((uint)args[0], (WazaNo)(ushort)args[1],
                    (uint)args[2]);
                break;
            case ServerCommandType.OpHandlerWazaRemove:
                _executor.RemoveWazaHandler((uint)args[0], (WazaNo)(ushort)args[1]);
                break;
            case ServerCommandType.OpHandlerWazaRemoveForce:
                _executor.RemoveForceWazaHandler((uint)args[0], (WazaNo)(ushort)args[1]);
                break;
            case ServerCommandType.OpHandlerWazaRemoveForceAll:
                _executor.RemoveForceAllWazaHandler((uint)args[0]);
                break;
            case ServerCommandType.OpHandlerTokuseiAdd:
                // Only adding an ability handler needs the ability number. Remove and swap work
                // from poke IDs alone.
                _executor.AddTokuseiHandler((uint)args[0], (TokuseiNo)(ushort)args[1]);
                break;
            case ServerCommandType.OpHandlerTokuseiRemove:
                _executor.RemoveTokuseiHandler((uint)args[0]);
                break;
            case ServerCommandType.OpHandlerTokuseiSwap:
                _executor.SwapTokuseiHandler((uint)args[0], (uint)args[1]);
                break;
            case ServerCommandType.OpHandlerItemAdd:
                // Item handlers are keyed by poke ID only; the item number is not passed.
                _executor.AddItemHandler((uint)args[0]);
                break;
            case ServerCommandType.OpHandlerItemRemove:
                _executor.RemoveItemHandler((uint)args[0]);
                break;
            case ServerCommandType.OpHandlerPosAdd:
                // Adding a position handler goes through a helper because it carries a four-int
                // parameter block. Removal needs only the effect and the position.
                scProc_OP_AddPosHandler(args);
                break;
            case ServerCommandType.OpHandlerPosRemove:
                _executor.RemovePosHandler((BtlPosEffect)args[0],
                    (PokePosition)(byte)args[1]);
                break;
            case ServerCommandType.OpHandlerSideAdd:
                // Adding a side handler goes through a helper to rebuild its SickCont. Remove,
                // sleep and wake take only the side and the effect.
                scProc_OP_AddSideHandler(args);
                break;
            case ServerCommandType.OpHandlerSideRemove:
                _executor.RemoveSideHandler((BattleSide)(byte)args[0],
                    (BtlSideEffect)args[1]);
                break;
            case ServerCommandType.OpHandlerSideSleep:
                _executor.SleepSideHandler((BattleSide)(byte)args[0],
                    (BtlSideEffect)args[1]);
                break;
            case ServerCommandType.OpHandlerSideWake:
                _executor.WakeSideHandler((BattleSide)(byte)args[0],
                    (BtlSideEffect)args[1]);
                break;
            case ServerCommandType.OpHandlerFieldAdd:
                // The field handler takes an extra byte from args[1]. Removal takes only the
                // effect type.
                _executor.AddFieldHandler((FieldEffectType)args[0], (byte)args[1]);
                break;
            case ServerCommandType.OpHandlerFieldRemove:
                _executor.RemoveFieldHandler((FieldEffectType)args[0]);
                break;
            case ServerCommandType.OpHandlerDefaultPowerUpAdd:
                // The default power-up handler is keyed by poke ID for both add and remove.
                _executor.AddDefaultPowerUpHandler((uint)args[0]);
                break;
            case ServerCommandType.OpHandlerDefaultPowerUpRemove:
                _executor.RemoveDefaultPowerUpHandler((uint)args[0]);
                break;

            // --- ACT: Client-notification messages (no-op in engine) ---

            case ServerCommandType.ActWeatherStart:
            case ServerCommandType.ActChangeTokusei:
            case ServerCommandType.ActSwapTokusei:
            case ServerCommandType.ActWazaEffect:
            case ServerCommandType.ActTameWazaHide:
            case ServerCommandType.ActWazaDmg:
            case ServerCommandType.ActWazaDmgPlural:
            case ServerCommandType.ActWazaIchigeki:
            case ServerCommandType.ActSickIcon:
            case ServerCommandType.ActConfDmg:
            case ServerCommandType.ActRankUp:
            case ServerCommandType.ActRankDown:
            case ServerCommandType.ActDead:
            case ServerCommandType.ActRelive:
            case ServerCommandType.ActMemberOutMsg:
            case ServerCommandType.ActMemberOut:
            case ServerCommandType.ActMemberIn:
            case ServerCommandType.ActWeatherEnd:
            case ServerCommandType.ActSimpleHp:
            case ServerCommandType.ActUseItem:
            case ServerCommandType.ActKinomiPreWaza:
            case ServerCommandType.ActKill:
            case ServerCommandType.ActMove:
            case ServerCommandType.ActExpParamInit:
            case ServerCommandType.ActExpParamAdd:
            case ServerCommandType.ActExp:
            case ServerCommandType.ActBallThrow:
            case ServerCommandType.ActBallThrowCaptured:
            case ServerCommandType.ActBallThrowForbidden:
            case ServerCommandType.ActFakeDisable:
            case ServerCommandType.ActEffectSimple:
            case ServerCommandType.ActEffectByPos:
            case ServerCommandType.ActEffectByVector:
            case ServerCommandType.ActEffectBySide:
            case ServerCommandType.ActChangeGround:
            case ServerCommandType.ActPluralHitEx2nd:
            case ServerCommandType.ActChangeForm:
            case ServerCommandType.ActMigawariCreate:
            case ServerCommandType.ActMigawariDelete:
            case ServerCommandType.ActHensin:
            case ServerCommandType.ActMigawariDamage:
            case ServerCommandType.ActWinBgm:
            case ServerCommandType.ActMsgWinHide:
            case ServerCommandType.ActFriendshipEffect:
            case ServerCommandType.ActFriendshipEffectMsg:
            case ServerCommandType.ActTurnStart:
            case ServerCommandType.ActBattleTalk:
            case ServerCommandType.ActIntrudePokeInPrepare:
            case ServerCommandType.ActIntrudePokeIn:
            case ServerCommandType.ActIntrudePokeOutPrepare:
            case ServerCommandType.ActIntrudePokeOut:
                // These are notification messages for the display client.
                // No-op in the standalone engine.
                break;

            // --- MSG: Message display (no-op in engine) ---

            case ServerCommandType.MsgWaza:
            // Message display commands leave the engine state unchanged and are consumed here.
            case ServerCommandType.MsgStd:
            case ServerCommandType.MsgSet:
            case ServerCommandType.MsgStdSe:
            case ServerCommandType.MsgSetSe:
                break;

            // --- TOK: Tokuseiwin display (no-op in engine) ---

            case ServerCommandType.TokWinIn:
            case ServerCommandType.TokWinOut:
                break;

            // --- EX: Internal execution commands (no-op in engine) ---

            case ServerCommandType.ExVariableArgs:
                // Each EX command is matched explicitly and consumed without reading its
                // arguments.
                break;
            case ServerCommandType.ExWazaEffSyncChapter:
                break;
            case ServerCommandType.ExSkip:
                break;
            case ServerCommandType.ExReserve:
                break;
            case ServerCommandType.ExAssignClientStart:
            case ServerCommandType.ExAssignClientEnd:
                break;

            case ServerCommandType.Invalid:
            // Because default only breaks, a command type with no case here is dropped with no
            // error or log.
            default:
                // Invalid or unknown commands are skipped.
                break;
        }
    }

    // --- scProc_OP_* individual handlers ---
    // These decode raw int32[] args and apply them to the battle state.

    private void scProc_OP_HpMinus(int[] args)
    {
        // The stored order is poke ID, amount, cause poke, cause, but the executor takes the cause
        // poke and cause before the amount. The cause poke ID is narrowed to 16 bits.
        uint pokeID = (uint)args[0];
        uint hp = (uint)args[1];
        ushort causePokeID = (ushort)args[2];
        var cause = (DamageCause)(byte)args[3];

        _executor.HPMinus(pokeID, causePokeID, cause, hp);
    }

    private void scProc_OP_HpPlus(int[] args)
    {
        // The amount is narrowed to ushort before the call, so, for example, 70000 becomes 4464.
        uint pokeID = (uint)args[0];
        ushort hp = (ushort)args[1];
        // OpHpPlus is applied through Relive with the poke ID and the narrowed amount.
        _executor.Relive(pokeID, hp);
    }

    private void scProc_OP_PPMinus_Org(int[] args)
    {
        uint pokeID = (uint)args[0];
        byte wazaSlot = (byte)args[1];
        byte value = (byte)args[2];

        // The container lookup takes a byte, so only the low 8 bits of the poke ID select the
        // unit. For example, an ID of 258 addresses unit 2.
        BattleUnit unit = GetPokeCon().GetUnitParam((byte)pokeID);
        // This acts on the unit directly, bypassing the executor that OpPpMinus uses.
        unit.WAZA_DecrementPP_Org(wazaSlot, value);
    }

    private void scProc_OP_PPPlus(int[] args)
    {
        // Same layout as the Org helper above (poke ID, slot, amount), but cast inline.
        BattleUnit unit = GetPokeCon().GetUnitParam((byte)args[0]);
        unit.WAZA_IncrementPP((byte)args[1], (byte)args[2]);
    }

    private void scProc_OP_PPPlus_Org(int[] args)
    {
        BattleUnit unit = GetPokeCon().GetUnitParam((byte)args[0]);
        unit.WAZA_IncrementPP_Org((byte)args[1], (byte)args[2]);
    }

    private void scProc_OP_RankUp(int[] args)
    {
        BattleUnit unit = GetPokeCon().GetUnitParam((byte)args[0]);
        // args[1] selects the stat as a byte-sized ValueID, and args[2] gives the stage count as a
        // byte.
        unit.RankUp((ValueID)(byte)args[1], (byte)args[2]);
    }

    private void scProc_OP_RankDown(int[] args)
    {
        BattleUnit unit = GetPokeCon().GetUnitParam((byte)args[0]);
        // Mirrors the rank-up helper with the same layout.
        unit.RankDown((ValueID)(byte)args[1], (byte)args[2]);
    }

    private void scProc_OP_RankRecover(int[] args)
    {
        BattleUnit unit = GetPokeCon().GetUnitParam((byte)args[0]);
        // Only args[0] is read; the recovery itself needs no parameters.
        unit.RankRecover();
    }

    private void scProc_OP_SickSet(int[] args)
    {
        BattleUnit unit = GetPokeCon().GetUnitParam((byte)args[0]);
        // args[2..4] hold the split SickCont value
        uint h = (uint)args[2];
        uint l = (uint)args[3];
        uint h2 = (uint)args[4];
        // FromSplit32 rebuilds the continuation from three 32-bit words taken in the order
        // args[2], args[3], args[4]. The sick type comes from args[1], narrowed to 16 bits.
        SickCont sickCont = SickCont.FromSplit32(h, l, h2);
        unit.SetWazaSick((WazaSick)(ushort)args[1], sickCont);
    }

    private void scProc_OP_AddFldEff(int[] args)
    {
        // The effect type is cast from the full int, without narrowing.
        FieldEffectType type = (FieldEffectType)args[0];
        // args[1..3] hold the split SickCont value
        SickCont sickCont = SickCont.FromSplit32(
            (uint)args[1], (uint)args[2], (uint)args[3]);

        _executor.AddFieldEffect(type, sickCont);
    }

    private void scProc_OP_ChangeGround(int[] args)
    {
        BattleGround newGround = (BattleGround)(byte)args[0];
        // Uses the same three-word SickCont layout as a field effect, at args[1] to args[3], after
        // the byte-sized ground type in args[0].
        SickCont sickCont = SickCont.FromSplit32(
            (uint)args[1], (uint)args[2], (uint)args[3]);
        _executor.ChangeGround(newGround, sickCont);
    }

    private void scProc_OP_SideEffect_Add(int[] args)
    {
        BattleSide side = (BattleSide)(byte)args[0];
        BtlSideEffect effect = (BtlSideEffect)args[1];
        SickCont sickCont = SickCont.FromSplit32(
            (uint)args[2], (uint)args[3], (uint)args[4]);

        // GetSideEffectStatus can return null. The ?. call then does nothing, so a command for a
        // side and effect with no status object changes nothing and raises no error.
        SideEffectStatus? status = _battleEnv.GetSideEffectStatus(side, effect);
        status?.AddEffect(sickCont);
    }

    private void scProc_OP_SideEffect_Remove(int[] args)
    {
        BattleSide side = (BattleSide)(byte)args[0];
        BtlSideEffect effect = (BtlSideEffect)args[1];

        SideEffectStatus? status = _battleEnv.GetSideEffectStatus(side, effect);
        // Removal reads only the side and the effect; any further arguments are ignored.
        status?.RemoveEffect();
    }

    private void scProc_OP_SideEffect_IncTurnCount(int[] args)
    {
        BattleSide side = (BattleSide)(byte)args[0];
        BtlSideEffect effect = (BtlSideEffect)args[1];

        SideEffectStatus? status = _battleEnv.GetSideEffectStatus(side, effect);
        // Like the add and remove helpers, this is skipped when no status object exists for the
        // pair.
        status?.IncTurnCount();
    }

    private void scProc_OP_StartPosEff(int[] args)
    {
        BtlPosEffect posEffect = (BtlPosEffect)args[0];
        PokePosition pos = (PokePosition)(byte)args[1];
        // The whole position effect parameter is rebuilt from a single uint by CreateRaw.
        PosEffectParam param = PosEffectParam.CreateRaw((uint)args[2]);

        // The lookup takes position first and effect second, the reverse of the order in args.
        PosEffectStatus? status = _battleEnv.GetPosEffectStatus(pos, posEffect);
        // Starting calls SetEffect with the parameter, while OpPosEffectUpdateParam calls
        // SetEffectParam on the same status. A null status makes either call do nothing.
        status?.SetEffect(param);
    }

    private void scProc_OP_RemovePosEff(int[] args)
    {
        BtlPosEffect posEffect = (BtlPosEffect)args[0];
        PokePosition pos = (PokePosition)(byte)args[1];

        // Removal reads only the effect and the position.
        PosEffectStatus? status = _battleEnv.GetPosEffectStatus(pos, posEffect);
        status?.RemoveEffect();
    }

    private void scProc_OP_UpdatePosEffectParam(int[] args)
    {
        BtlPosEffect posEffect = (BtlPosEffect)args[0];
        PokePosition pos = (PokePosition)(byte)args[1];
        // Decoded exactly as in scProc_OP_StartPosEff; only the method invoked on the status
        // differs.
        PosEffectParam param = PosEffectParam.CreateRaw((uint)args[2]);

        PosEffectStatus? status = _battleEnv.GetPosEffectStatus(pos, posEffect);
        status?.SetEffectParam(param);
    }

    private void scProc_OP_PGLRecord(int[] args)
    {
    }

    private void scProc_OP_AddPosHandler(int[] args)
    {
        BtlPosEffect posEffect = (BtlPosEffect)args[0];
        PokePosition pos = (PokePosition)(byte)args[1];
        uint priority = (uint)args[2];
        byte subid = (byte)args[3];
        // The parameter block always has four ints copied from args[4] to args[7], so the record
        // needs eight arguments. A new array is built on each call, so the executor never receives
        // the record's own args array.
        int[] dummyParams = new int[4];
        dummyParams[0] = args[4];
        dummyParams[1] = args[5];
        dummyParams[2] = args[6];
        dummyParams[3] = args[7];

        // The sub id is read from args[3] but passed last, after the parameter block.
        _executor.AddPosHandler(posEffect, pos, priority, dummyParams, subid);
    }

    private void scProc_OP_AddSideHandler(int[] args)
    {
        BattleSide side = (BattleSide)(byte)args[0];
        BtlSideEffect effect = (BtlSideEffect)args[1];
        // The continuation uses the same three-word layout as OpSideEffectAdd, at args[2] to
        // args[4]. This path goes to the executor rather than to a side effect status.
        SickCont sickCont = SickCont.FromSplit32(
            (uint)args[2], (uint)args[3], (uint)args[4]);

        _executor.AddSideHandler(side, effect, sickCont);
    }
}
