using System;
using BattleEngine.Action;
using BattleEngine.BattleEnv;
using BattleEngine.Core.Types;
using BattleEngine.Daldedor.Status;
using BattleEngine.Daldedor.Unit;
using BattleEngine.Field;
using BattleEngine.Recorder;
using BattleEngine.Section;

namespace BattleEngine.ServerCommand;

/// <summary>
/// The server side of the command queue. An Op command is applied to the server's battle state by
/// the executor and put with the argument layout that ServerCommandProcessor reads back; Act, Msg
/// and TokWin commands are put for the display only. Message arguments are ended by
/// ServerCommandQueue.MsgArgTerminator.
/// </summary>
public class ServerCommandPutter : IServerCommandPutter, IWazaCommandPutter
{
    /// <summary>Rank values are stored from 0 with 6 as the neutral rank.</summary>
    private const int RankNeutral = 6;

    /// <summary>"[a1], come back!" (the game's message table), which BattleMessageId does not name.</summary>
    private const ushort StrIdMemberOut = 509;

    /// <summary>
    /// The queue every command of this class goes into; a plain Put appends at the end, so the
    /// order of calls is the order of the commands, while a reserved slot keeps the place it had
    /// when it was reserved.
    /// </summary>
    private readonly ServerCommandQueue _queue;
    /// <summary>
    /// Changes the server's battle state for most Op commands; those methods call it before they
    /// put the matching record, so the state and the record describe the same change.
    /// </summary>
    private readonly ServerCommandExecutor _executor;
    /// <summary>
    /// Read for units, positions, the field, side and position effect statuses and the turn
    /// counter; some methods change a unit or status object taken from here directly instead of
    /// going through the executor.
    /// </summary>
    private readonly BattleEnv.BattleEnv _battleEnv;
    /// <summary>The move message whose slot ReserveMessage took last.</summary>
    private WazaMessageParam? _reservedMessage;

    /// <summary>
    /// The three references are stored as given and not checked, so a null one only fails at the
    /// first call that uses it.
    /// </summary>
    public ServerCommandPutter(ServerCommandQueue queue, ServerCommandExecutor executor, BattleEnv.BattleEnv battleEnv)
    {
        // Shared with whatever else holds this queue, so positions reserved here are positions in
        // that same queue.
        _queue = queue;
        _executor = executor;
        _battleEnv = battleEnv;
    }

    /// <summary>
    /// The ID is cast to byte before the lookup, so an ID above 255 wraps; for example 256 looks up
    /// unit 0.
    /// </summary>
    private BattleUnit GetUnit(uint pokeID) => _battleEnv.GetPokeCon().GetUnitParam((byte)pokeID);
    /// <summary>
    /// Same byte cast as GetUnit; the position comes from the environment's utility for the current
    /// battle.
    /// </summary>
    private PokePosition PokeIdToPokePos(uint pokeID) => _battleEnv.GetBattleEnvUtil().PokeIdToPokePos((byte)pokeID);
    /// <summary>
    /// The params array becomes the record's arguments in the order given; a call with no arguments
    /// puts a command with an empty argument list.
    /// </summary>
    private void Put(ServerCommandType command, params int[] args) => _queue.Put(command, args);

    /// <summary>
    /// Fills a slot taken earlier by ReservePutPos instead of appending, so the command shows up
    /// where the slot was reserved even if other commands were put after it.
    /// </summary>
    private void PutToReservedPos(uint reservedPos, ServerCommandType command, params int[] args)
        => _queue.PutToReservedPos((int)reservedPos, new ServerCommandRecord(command, args));

    /// <summary>The three 32-bit parts in the order SickCont.FromSplit32 takes them.</summary>
    private static (int, int, int) SplitCont(SickCont cont)
    {
        // Split32 hands back the three parts through out parameters; the tuple keeps the same
        // order, high, low then cause, that every caller writes into the record.
        cont.Split32(out uint high, out uint low, out uint cause);
        // The uint to int casts keep the bit pattern, so a part above int.MaxValue turns negative
        // here and comes back unchanged when cast to uint again.
        return ((int)high, (int)low, (int)cause);
    }

    /// <summary>
    /// Builds the argument array of a message: each int is copied as a uint with its bits kept (-1
    /// becomes 4294967295) and the terminator is added last; for args {3, 7} the result is {3, 7,
    /// terminator}.
    /// </summary>
    private static uint[] MakeMsgArgs(ReadOnlySpan<int> args)
    {
        // One slot more than the arguments for the terminator; an empty span still gives a
        // one-slot array holding only the terminator.
        var msgArgs = new uint[args.Length + 1];
        for (int i = 0; i < args.Length; i++)
        {
            // An unchecked cast, so negative arguments do not throw but keep their
            // two's-complement bits.
            msgArgs[i] = (uint)args[i];
        }
        // ^1 is the last slot, the extra one made above, so the terminator always follows the last
        // real argument.
        msgArgs[^1] = ServerCommandQueue.MsgArgTerminator;
        return msgArgs;
    }

    /// <summary>
    /// The shared path of the std and set messages without sound; the argument list is ended by
    /// MakeMsgArgs before it reaches the queue.
    /// </summary>
    private void PutMessage(ServerCommandType command, uint pokeID, ushort strID, ReadOnlySpan<int> args)
        => _queue.PutMessage(command, pokeID, strID, MakeMsgArgs(args));

    // ======================================================================
    // Messages
    // ======================================================================

    /// <summary>A message that is not set up puts nothing.</summary>
    public void Message(uint pokeID, StrParam str)
    {
        // A StrParam that was never set returns here, so callers can pass an empty one without
        // checking it first.
        if (!str.IsEnable()) return;

        // A move string goes out as MsgWaza with only the unit and the string ID; its arguments
        // and sound number are not carried, unlike the four-argument layout MessageWaza puts.
        if (str.GetStrType() == BattleStringType.Move)
        {
            // The return keeps the move case from falling through into the std or set branches
            // below.
            Put(ServerCommandType.MsgWaza, (int)pokeID, str.GetStrID());
            return;
        }

        // Only the Set type picks the set commands; any other type that reaches here (not Move) is
        // put as a std message.
        bool isSet = str.GetStrType() == BattleStringType.Set;
        // With a sound the SE variant of the same kind is used, which also carries the sound
        // number ahead of the ended argument list.
        if (str.IsSE())
        {
            _queue.PutMessageSE(isSet ? ServerCommandType.MsgSetSe : ServerCommandType.MsgStdSe,
                pokeID, str.GetStrID(), str.GetSENo(), MakeMsgArgs(str.GetArgs()));
        }
        else
        {
            // Without a sound the arguments go through PutMessage, so they are ended by the
            // terminator the same way.
            PutMessage(isSet ? ServerCommandType.MsgSet : ServerCommandType.MsgStd, pokeID, str.GetStrID(), str.GetArgs());
        }
    }

    /// <summary>
    /// A std message with arguments given directly; the params array becomes the message arguments
    /// plus the terminator.
    /// </summary>
    public void MessageStd(uint pokeID, ushort strID, params int[] args) => PutMessage(ServerCommandType.MsgStd, pokeID, strID, args);

    /// <summary>
    /// Like MessageStd but with a sound number; the arguments are ended the same way.
    /// </summary>
    public void MessageStdSE(uint pokeID, ushort strID, uint seNo, params int[] args)
        => _queue.PutMessageSE(ServerCommandType.MsgStdSe, pokeID, strID, seNo, MakeMsgArgs(args));

    /// <summary>
    /// A set message with arguments given directly; the record takes the set command rather than
    /// the std one.
    /// </summary>
    public void MessageSet(uint pokeID, ushort strID, params int[] args) => PutMessage(ServerCommandType.MsgSet, pokeID, strID, args);

    /// <summary>A set message about the target unit: its subject and first argument.</summary>
    public void MessageSet(uint pokeID, BattleUnit target, ushort strID) => MessageSet(target.GetID(), strID, target.GetID());

    /// <summary>The move's use message: Args {pokeID, waza, targetPos, isReserved}.</summary>
    public void MessageWaza(uint pokeID, WazaNo waza, PokePosition targetPos, bool isReserved)
        => Put(ServerCommandType.MsgWaza, (int)pokeID, (int)waza, (int)targetPos, isReserved ? 1 : 0);

    /// <summary>
    /// The generic failure is put as a std message with no arguments, only the terminator.
    /// </summary>
    public void MessageWazaFailed(uint pokeID) => MessageStd(pokeID, BattleMessageId.WazaFail);

    /// <summary>The message that tells why the unit could not use its move.</summary>
    public void MessageWazaExecuteFailed(BattleUnit attacker, WazaNo waza, MoveFailCause cause)
    {
        // The failing unit's ID is both the subject of the message and, for the specific causes,
        // its first argument.
        uint pokeID = attacker.GetID();
        // Each listed cause has its own message; HealBlock and RecoverBlock share one, and any
        // cause not listed falls to the generic failure.
        ushort strID = cause switch
        {
            MoveFailCause.Sleep => BattleMessageId.NemuriAct,
            MoveFailCause.Paralysis => BattleMessageId.MahiAct,
            MoveFailCause.Freeze => BattleMessageId.KoriAct,
            MoveFailCause.Infatuation => BattleMessageId.MeromeroAct,
            MoveFailCause.Flinch => BattleMessageId.ShrinkExe,
            MoveFailCause.FocusFlinch => BattleMessageId.KiaiShrink,
            MoveFailCause.Disable => BattleMessageId.KanasibariWarn,
            MoveFailCause.Taunt => BattleMessageId.ChouhatuWarn,
            MoveFailCause.TormentOrImprison => BattleMessageId.IchamonWarn,
            MoveFailCause.HealBlock or MoveFailCause.RecoverBlock => BattleMessageId.KaifukuFujiWarn,
            MoveFailCause.TruantSleeping => BattleMessageId.Namake,
            MoveFailCause.Gravity => BattleMessageId.JyuryokuWazaFail,
            MoveFailCause.DisobeyGoSleep => BattleMessageId.SabotageGoSleep,
            MoveFailCause.DisableySleeping => BattleMessageId.SabotageSleeping,
            MoveFailCause.PpZero => BattleMessageId.PP_Short,
            MoveFailCause.SkyBattle => BattleMessageId.SkyBattleFail,
            _ => BattleMessageId.WazaFail,
        };
        // The generic failure goes as a std message with no arguments; every specific cause goes
        // as a set message with arguments {pokeID, waza}.
        if (strID == BattleMessageId.WazaFail)
        {
            MessageWazaFailed(pokeID);
        }
        else
        {
            MessageSet(pokeID, strID, (int)pokeID, (int)waza);
        }
    }

    /// <summary>
    /// Goes through the BattleUnit overload of MessageSet, so the record's subject and first
    /// argument are the target's ID, not the attacker's.
    /// </summary>
    public void MessageWazaAvoid(uint atkPokeID, BattleUnit target, WazaNo waza) => MessageSet(atkPokeID, target, BattleMessageId.WazaAvoid);
    /// <summary>
    /// Same layout as MessageWazaAvoid with the friendship string: the target's ID as subject and
    /// first argument.
    /// </summary>
    public void MessageWazaAvoidByFriendship(uint atkPokeID, BattleUnit target, WazaNo waza) => MessageSet(atkPokeID, target, BattleMessageId.FR_Avoid);
    /// <summary>
    /// Also named after the target; MessageAddSickFailed uses this for the NoEffect fail code.
    /// </summary>
    public void MessageNoEffect(uint atkPokeID, BattleUnit target) => MessageSet(atkPokeID, target, BattleMessageId.NoEffect);

    /// <summary>Only a multiplier above or below normal has a message.</summary>
    public void MessageDamageAffinity(uint pokeID, BattleTypeAffinity affinity)
    {
        // No-effect (Times0) and normal (Times1) put nothing, and so does any value at or past
        // Max, which is outside the enum's range.
        if (affinity == BattleTypeAffinity.Times0 || affinity == BattleTypeAffinity.Times1 || affinity >= BattleTypeAffinity.Max)
            return;
        // The choice rests on the enum's order: any value above Times1 gets the good message and
        // any value below it (other than Times0) the bad one; the only argument is the unit's ID.
        MessageStd(pokeID, affinity > BattleTypeAffinity.Times1 ? BattleMessageId.AffGood_1 : BattleMessageId.AffBad_1, (int)pokeID);
    }

    /// <summary>
    /// The unit is both the subject and the first argument of the friendship message.
    /// </summary>
    public void MessageAffGoodFriendship(BattleUnit unit) => MessageSet(unit.GetID(), unit, BattleMessageId.FR_AffGood);
    /// <summary>
    /// A std message whose subject and first argument are the leaving unit's ID.
    /// </summary>
    public void MessageMemberOut(BattleUnit outUnit) => MessageStd(outUnit.GetID(), StrIdMemberOut, outUnit.GetID());

    public void MessageAddSickFailed(uint atkPokeID, BattleUnit target, AddStatusFailCode failCode, WazaSick sick, StatusCause cause)
    {
        // NoEffect has its own message naming the target and returns before the status is looked
        // at.
        if (failCode == AddStatusFailCode.NoEffect)
        {
            MessageNoEffect(atkPokeID, target);
            return;
        }

        // The status only matters for the Already code; every other fail code, and an Already code
        // for a status not listed, ends as the generic failure.
        ushort strID = failCode != AddStatusFailCode.Already ? BattleMessageId.WazaFail : sick switch
        {
            WazaSick.Poison => BattleMessageId.DokuAlready,
            WazaSick.Burn => BattleMessageId.YakedoAlready,
            WazaSick.Paralysis => BattleMessageId.MahiAlready,
            WazaSick.Freeze => BattleMessageId.KoriAlready,
            WazaSick.Sleep => BattleMessageId.NemuriAlready,
            WazaSick.Confusion => BattleMessageId.KonranAlready,
            _ => BattleMessageId.WazaFail,
        };
        // The generic failure is named after the attacker with no arguments; an "already" message
        // goes through the target overload, so it names the target.
        if (strID == BattleMessageId.WazaFail)
            MessageWazaFailed(atkPokeID);
        else
            MessageSet(atkPokeID, target, strID);
    }

    /// <summary>Each side effect has the end message of its own.</summary>
    public void MessageSideEffectOff(uint causePokeID, BattleSide side, BtlSideEffect sideEffect)
    {
        // Side effects not listed map to 0, and 0 puts no message at all.
        ushort strID = sideEffect switch
        {
            BtlSideEffect.Reflector => BattleMessageId.ReflectorOff,
            BtlSideEffect.LightScreen => BattleMessageId.HikariNoKabeOff,
            BtlSideEffect.AuroraVeil => BattleMessageId.AuroraVeilOff,
            BtlSideEffect.Safeguard => BattleMessageId.SinpiNoMamoriOff,
            BtlSideEffect.Mist => BattleMessageId.SiroiKiriOff,
            BtlSideEffect.Tailwind => BattleMessageId.OikazeOff,
            BtlSideEffect.LuckyChant => BattleMessageId.OmajinaiOff,
            BtlSideEffect.Rainbow => BattleMessageId.RainbowOff,
            BtlSideEffect.SeaOfFire => BattleMessageId.BurningOff,
            BtlSideEffect.Swamp => BattleMessageId.MoorOff,
            BtlSideEffect.Spikes => BattleMessageId.MakibisiOff,
            BtlSideEffect.ToxicSpikes => BattleMessageId.DokubisiOff,
            BtlSideEffect.StealthRock => BattleMessageId.StealthRockOff,
            BtlSideEffect.StickyWeb => BattleMessageId.NebaNebaNetOff,
            _ => 0,
        };
        // The opposing side's line follows the player side's.
        if (strID != 0)
        {
            // The side is the only argument; for example the opposing side's Reflector message
            // uses the ID ReflectorOff + 1, and the player side's uses ReflectorOff itself.
            MessageStd(causePokeID, (ushort)(strID + (_battleEnv.GetBattleEnvUtil().IsPlayerSide(side) ? 0 : 1)), (int)side);
        }
    }

    /// <summary>"[a1]'s stat won't go any higher": one message per stat, in ValueID's rank order.</summary>
    public void RankUpLimitMessage(uint atkPokeID, uint defPokeID, WazaRankEffect effect)
        => MessageSet(defPokeID, (ushort)(BattleMessageId.RankupMaxAtk + (int)effect - 1), (int)defPokeID, (int)effect);

    /// <summary>
    /// The message ID is RankdownMinAtk plus the effect's number minus one, so the effect numbered
    /// 1 takes RankdownMinAtk itself and the one numbered 3 takes RankdownMinAtk + 2; the subject
    /// is the defender and atkPokeID is not put.
    /// </summary>
    public void RankDownLimitMessage(uint atkPokeID, uint defPokeID, WazaRankEffect effect)
        => MessageSet(defPokeID, (ushort)(BattleMessageId.RankdownMinAtk + (int)effect - 1), (int)defPokeID, (int)effect);

    /// <summary>An inserted action shows the ability window and the message of the action it follows.</summary>
    public void InsertWazaInfo(uint pokeID, bool isTokuseiWindowDisplay, StrParam prevActionMessage)
    {
        // The window is opened before the message and closed after it, so the message shows while
        // the ability window is up; with the flag off only the message is put.
        if (isTokuseiWindowDisplay) TokWinIn(pokeID);
        // Goes through Message, so a StrParam that is not set up puts nothing between the window
        // commands.
        Message(pokeID, prevActionMessage);
        // Closes the window opened at the start; both window commands depend on the same flag, so
        // they are always put as a pair or not at all.
        if (isTokuseiWindowDisplay) TokWinOut(pokeID);
    }

    /// <summary>
    /// Goes through the ID overload, so the ability shown is read from the unit at put time.
    /// </summary>
    public void TokWinIn(BattleUnit unit) => TokWinIn(unit.GetID());
    /// <summary>
    /// The ability number is read from the unit when the command is put, so a later ability change
    /// does not alter this record.
    /// </summary>
    public void TokWinIn(uint pokeID) => Put(ServerCommandType.TokWinIn, (int)pokeID, (int)GetUnit(pokeID).GetTokuseiNo());
    /// <summary>
    /// Shows the ability passed in rather than the unit's current one, for when the two differ.
    /// </summary>
    public void TokWinIn(BattleUnit unit, TokuseiNo tokusei) => Put(ServerCommandType.TokWinIn, unit.GetID(), (int)tokusei);
    /// <summary>
    /// Only the unit's ID is put; closing the window carries no ability number.
    /// </summary>
    public void TokWinOut(BattleUnit unit) => TokWinOut(unit.GetID());
    /// <summary>
    /// Closes the window of this unit.
    /// </summary>
    public void TokWinOut(uint pokeID) => Put(ServerCommandType.TokWinOut, (int)pokeID);

    // ======================================================================
    // Display
    // ======================================================================

    public void EffectByPos(BattleUnit unit, ushort effectNo) => EffectByPos(PokeIdToPokePos(unit.GetID()), effectNo);
    /// <summary>
    /// Args {pos, effectNo}; the unit overload above turns the unit's ID into its position first.
    /// </summary>
    public void EffectByPos(PokePosition pos, ushort effectNo) => Put(ServerCommandType.ActEffectByPos, (int)pos, effectNo);

    /// <summary>
    /// The same record as EffectByPos, written into a slot reserved earlier.
    /// </summary>
    public void EffectByPosToReservedPos(uint reservedPos, PokePosition pos, ushort effectNo)
        => PutToReservedPos(reservedPos, ServerCommandType.ActEffectByPos, (int)pos, effectNo);

    /// <summary>
    /// An effect with no position; the only argument is the effect number.
    /// </summary>
    public void ActEffectSimple(ushort effectNo) => Put(ServerCommandType.ActEffectSimple, effectNo);
    /// <summary>
    /// The positionless effect written into a slot reserved earlier.
    /// </summary>
    public void ActEffectSimpleToReservedPos(uint reservedPos, ushort effectNo) => PutToReservedPos(reservedPos, ServerCommandType.ActEffectSimple, effectNo);

    /// <summary>
    /// Args {posFrom, posTo, effectNo}, an effect that goes from one position to another.
    /// </summary>
    public void ActEffectByVector(PokePosition posFrom, PokePosition posTo, ushort effectNo)
        => Put(ServerCommandType.ActEffectByVector, (int)posFrom, (int)posTo, effectNo);

    /// <summary>
    /// The same vector effect written into a reserved slot instead of at the end.
    /// </summary>
    public void ActEffectByVectorToReservedPos(uint reservedPos, PokePosition posFrom, PokePosition posTo, ushort effectNo)
        => PutToReservedPos(reservedPos, ServerCommandType.ActEffectByVector, (int)posFrom, (int)posTo, effectNo);

    /// <summary>
    /// The arguments come from MakeWazaEffectArgs, the same builder PutWazaEffect uses, so both
    /// ways of putting a move effect give the same nine-slot layout.
    /// </summary>
    public void ActWazaEffect(PokePosition atkPos, PokePosition defPos, WazaNo waza, PokeType wazaType, ushort effectIndex,
        byte pluralHitIndex, bool isSyncEffect, bool isGShockOccur, WazaTarget wazaTarget)
        => Put(ServerCommandType.ActWazaEffect, MakeWazaEffectArgs(atkPos, defPos, waza, wazaType, effectIndex,
            pluralHitIndex, isSyncEffect, isGShockOccur, wazaTarget));

    /// <summary>
    /// Slots in order: attacker position, defender position, move, move type, effect index, hit
    /// index, sync flag, G-shock flag, target kind; the two flags are stored as 1 or 0.
    /// </summary>
    private static int[] MakeWazaEffectArgs(PokePosition atkPos, PokePosition defPos, WazaNo waza, PokeType wazaType,
        ushort effectIndex, byte pluralHitIndex, bool isSyncEffect, bool isGShockOccur, WazaTarget wazaTarget)
        => new[] { (int)atkPos, (int)defPos, (int)waza, (int)wazaType, effectIndex, pluralHitIndex,
            isSyncEffect ? 1 : 0, isGShockOccur ? 1 : 0, (int)wazaTarget };

    /// <summary>The effect of the move that called another one (such as yubiwohuru).</summary>
    public void HaseiWazaEffect(BattleUnit attacker, WazaNo orgWaza, PokePosition targetPos, WazaTarget wazaTarget)
        => ActWazaEffect(PokeIdToPokePos(attacker.GetID()), targetPos, orgWaza, PokeType.Null, 0, 0, false, false, wazaTarget);

    /// <summary>
    /// Args {pokeID, affinity, waza}; the affinity here is the BattleTypeAffinityAbout kind.
    /// </summary>
    public void ActWazaDamage(uint pokeID, BattleTypeAffinityAbout affinity, WazaNo waza)
        => Put(ServerCommandType.ActWazaDmg, (int)pokeID, (int)affinity, (int)waza);

    /// <summary>
    /// The same layout as ActWazaDamage but for the substitute, with the finer BattleTypeAffinity.
    /// </summary>
    public void ActMigawariDamage(uint pokeID, BattleTypeAffinity affinity, WazaNo waza)
        => Put(ServerCommandType.ActMigawariDamage, (int)pokeID, (int)affinity, (int)waza);

    /// <summary>
    /// Args {pokeID, hide}, with hide as 1 or 0.
    /// </summary>
    public void ActTameWazaHide(uint pokeID, bool hide) => Put(ServerCommandType.ActTameWazaHide, (int)pokeID, hide ? 1 : 0);
    /// <summary>
    /// Display only; the HP change of the death is put by the HP methods.
    /// </summary>
    public void ActDead(uint pokeID, bool showKillEffect) => Put(ServerCommandType.ActDead, (int)pokeID, showKillEffect ? 1 : 0);

    /// <summary>
    /// Args {clientID, posIdx, memberIdx, isPutMessage}; the Op counterpart is MemberIn.
    /// </summary>
    public void ActMemberIn(byte clientID, byte posIdx, byte memberIdx, bool isPutMessage)
        => Put(ServerCommandType.ActMemberIn, clientID, posIdx, memberIdx, isPutMessage ? 1 : 0);

    /// <summary>
    /// Args {pos, effectNo}; it takes a position rather than a unit ID.
    /// </summary>
    public void ActMemberOut(PokePosition pos, ushort effectNo) => Put(ServerCommandType.ActMemberOut, (int)pos, effectNo);
    /// <summary>
    /// Put with the ActMove command; the Op counterpart is SwapPokePos, which puts OpMove.
    /// </summary>
    public void ActSwapPokePos(byte clientID, PokePosition pos1, PokePosition pos2) => Put(ServerCommandType.ActMove, clientID, (int)pos1, (int)pos2);
    /// <summary>
    /// The form number is read from the unit when the command is put, so it shows the form after
    /// any change already made.
    /// </summary>
    public void ActChangeForm(uint pokeID) => Put(ServerCommandType.ActChangeForm, (int)pokeID, (int)GetUnit(pokeID).GetFormNo());

    /// <summary>
    /// Args {pokeID, before, after}; nothing in the server state changes here, that is
    /// ChangeTokusei's job.
    /// </summary>
    public void ActChangeTokusei(uint pokeID, TokuseiNo before, TokuseiNo after)
        => Put(ServerCommandType.ActChangeTokusei, (int)pokeID, (int)before, (int)after);

    /// <summary>
    /// Args {pokeID1, pokeID2, tokusei1, tokusei2}, the display side of OpSkillSwap.
    /// </summary>
    public void ActSkillSwap(uint pokeID1, uint pokeID2, TokuseiNo tokusei1, TokuseiNo tokusei2)
        => Put(ServerCommandType.ActSwapTokusei, (int)pokeID1, (int)pokeID2, (int)tokusei1, (int)tokusei2);

    /// <summary>
    /// Display only; the server's ground is changed by ChangeGround.
    /// </summary>
    public void ActChangeGround(BattleGround ground) => Put(ServerCommandType.ActChangeGround, (int)ground);
    /// <summary>
    /// Display only; the weather state is ended by EndWeather.
    /// </summary>
    public void ActEndWeather(BattleWeather weather) => Put(ServerCommandType.ActWeatherEnd, (int)weather);
    /// <summary>
    /// Takes a position where the Op counterpart CreateMigawari takes a unit ID and HP.
    /// </summary>
    public void ActCreateMigawari(PokePosition pos) => Put(ServerCommandType.ActMigawariCreate, (int)pos);
    /// <summary>
    /// Display only; DeleteMigawari removes the substitute from the server state.
    /// </summary>
    public void ActMigawariDelete(PokePosition pos) => Put(ServerCommandType.ActMigawariDelete, (int)pos);
    /// <summary>
    /// Args {pokeID, targetPokeID}; the state change is OpHensin.
    /// </summary>
    public void ActHensin(uint pokeID, uint targetPokeID) => Put(ServerCommandType.ActHensin, (int)pokeID, (int)targetPokeID);
    /// <summary>
    /// Display only; FakeDisable makes the state change.
    /// </summary>
    public void ActFakeDisable(uint pokeID) => Put(ServerCommandType.ActFakeDisable, (int)pokeID);
    /// <summary>
    /// Args {pokeID, effect}.
    /// </summary>
    public void ActFriendshipEffect(uint pokeID, FriendshipEffect effect) => Put(ServerCommandType.ActFriendshipEffect, (int)pokeID, (int)effect);

    /// <summary>
    /// Args {pokeID, effect, strType, strID, arg0, arg1}; the string travels inside the record
    /// rather than as a separate message command.
    /// </summary>
    public void ActFriendshipEffectWithMsg(uint pokeID, FriendshipEffect effect, BattleStringType strType, ushort strID, ushort arg0, ushort arg1)
        => Put(ServerCommandType.ActFriendshipEffectMsg, (int)pokeID, (int)effect, (int)strType, strID, arg0, arg1);

    /// <summary>
    /// A command with no arguments.
    /// </summary>
    public void ActHideMessageWindow() => Put(ServerCommandType.ActMsgWinHide);
    /// <summary>
    /// The turn number is read from the battle counter at put time, so it shows whatever count has
    /// been reached when this is called.
    /// </summary>
    public void ActTurnStart() => Put(ServerCommandType.ActTurnStart, (int)_battleEnv.GetBattleCounter().Get(BattleCounter.UniqueCounter.BattleTurnCount));
    /// <summary>
    /// Args {bgmNo}.
    /// </summary>
    public void ActPlayWinBGM(uint bgmNo) => Put(ServerCommandType.ActWinBgm, (int)bgmNo);
    /// <summary>
    /// Args {pokeID, clientID}.
    /// </summary>
    public void ActIntrudePokeInPrepare(uint pokeID, byte clientID) => Put(ServerCommandType.ActIntrudePokeInPrepare, (int)pokeID, clientID);
    public void ActIntrudePokeIn() => Put(ServerCommandType.ActIntrudePokeIn);
    /// <summary>
    /// The experience commands are three separate ones (init, add per unit, run), put in whatever
    /// order the caller calls them.
    /// </summary>
    public void ActAddExpInitParam() => Put(ServerCommandType.ActExpParamInit);

    /// <summary>
    /// exp is cast to int, so a value above int.MaxValue is stored negative with its bits kept; the
    /// six byte values are widened to int.
    /// </summary>
    public void ActAddExpAddParam(uint pokeID, uint exp, byte hp, byte atk, byte def, byte spAtk, byte spDef, byte agi)
        => Put(ServerCommandType.ActExpParamAdd, (int)pokeID, (int)exp, hp, atk, def, spAtk, spDef, agi);

    /// <summary>
    /// A command with no arguments.
    /// </summary>
    public void ActAddExp() => Put(ServerCommandType.ActExp);

    /// <summary>
    /// Display only; BallThrowAfterCaptured puts the Op for the same capture with a different
    /// layout.
    /// </summary>
    public void ActBallThrowAfterCaptured(PokeCapturedContext context)
        => Put(ServerCommandType.ActBallThrowCaptured, (int)context.TargetPos, context.BallItemID, context.IsZukanRegistered ? 1 : 0);

    /// <summary>
    /// The item is read from the unit when the command is put.
    /// </summary>
    public void UseItemAct(BattleUnit unit) => Put(ServerCommandType.ActUseItem, unit.GetID(), unit.GetItem());
    public void ConfusionAct(BattleUnit unit)
    {
        // The message is put before the effect, so in queue order the text comes first.
        MessageSet(unit.GetID(), unit, BattleMessageId.KonranAct);
        // Uses the unit overload, so the unit's ID is turned into its position here.
        EffectByPos(unit, BattleEffectNo.Konran);
    }

    /// <summary>"[a1] is in love with [a2]": the second unit is the one the status depends on.</summary>
    public void MeromeroAct(BattleUnit unit)
    {
        // The second argument is the unit its infatuation depends on, read from the status's cont
        // at put time.
        MessageSet(unit.GetID(), BattleMessageId.MeromeroExe, unit.GetID(),
            (int)unit.GetSickCont(WazaSick.Infatuation).GetDependentPokeId());
        // The effect follows the message in the queue.
        EffectByPos(unit, BattleEffectNo.Meromero);
    }

    /// <summary>
    /// The unit is both the subject and the first argument.
    /// </summary>
    public void CantAction(BattleUnit unit) => MessageSet(unit.GetID(), unit, BattleMessageId.CantAction);

    /// <summary>Reserves the three slots of an item use (window in, use, window out) in queue order.</summary>
    public void ReserveUseItemCommands(UseItemCommandParam param)
    {
        // Three slots are taken one after another, so their queue order is window in, use, window
        // out whatever is put between now and PutUseItemCommands.
        param.CmdQueuePosTokWinIn = _queue.ReservePutPos();
        // The use slot lies between the two window slots.
        param.CmdQueuePosItemUseAction = _queue.ReservePutPos();
        // Closing slot; PutUseItemCommands fills it only when the window is shown.
        param.CmdQueuePosTokWinOut = _queue.ReservePutPos();
    }

    /// <summary>Fills the slots reserved for the item use; the window is shown only when asked.</summary>
    public void PutUseItemCommands(UseItemCommandParam param)
    {
        // Without the window the two window slots are not filled here; only the use slot is.
        if (param.NeedTokuseiWindowDisplay)
        {
            // The ability number is read from the unit when the slot is filled, not when it was
            // reserved.
            PutToReservedPos((uint)param.CmdQueuePosTokWinIn, ServerCommandType.TokWinIn,
                (int)param.PokeID, (int)GetUnit(param.PokeID).GetTokuseiNo());
            PutToReservedPos((uint)param.CmdQueuePosTokWinOut, ServerCommandType.TokWinOut, (int)param.PokeID);
        }
        // The use slot is filled whether the window is shown or not; it takes the item from the
        // param, not from the unit.
        PutToReservedPos((uint)param.CmdQueuePosItemUseAction, ServerCommandType.ActUseItem, (int)param.PokeID, param.ItemID);
    }

    // ======================================================================
    // HP, PP, ranks and status
    // ======================================================================

    /// <summary>Move damage; with the effect enabled the HP bar moves with the move's effect.</summary>
    public void DecreaseHP(BattleUnit unit, ushort damage, bool isEffectEnable, DamageCause cause, uint causePokeID)
    {
        // The unit's ID is both the executor's target and the record's first argument.
        uint pokeID = unit.GetID();
        // The state changes first; the cause ID is narrowed to ushort for the executor while the
        // record below keeps it as int.
        _executor.HPMinus(pokeID, (ushort)causePokeID, cause, damage);
        // With the effect enabled the sync variant is put; both carry {pokeID, damage,
        // causePokeID, cause}.
        Put(isEffectEnable ? ServerCommandType.OpHpMinusSyncWazaEff : ServerCommandType.OpHpMinus,
            (int)pokeID, damage, (int)causePokeID, (int)cause);
    }

    /// <summary>A negative value is damage and a positive one recovery.</summary>
    public void SimpleHp(BattleUnit unit, int value, DamageCause cause, uint causePokeID, bool isEffectEnable)
    {
        uint pokeID = unit.GetID();
        // The sign picks the path: for value -30 HPMinus takes 30 and OpHpMinus records 30; for
        // value 40 Relive adds 40 and OpHpPlus records 40; for 0 neither Op is put.
        if (value < 0)
        {
            // The damage is negated to a positive uint for the executor.
            _executor.HPMinus(pokeID, (ushort)causePokeID, cause, (uint)-value);
            Put(ServerCommandType.OpHpMinus, (int)pokeID, -value, (int)causePokeID, (int)cause);
        }
        else if (value > 0)
        {
            // Recovery goes through Relive; value is cast to ushort here, so above 65535 it wraps
            // for the executor while the record keeps the full int.
            _executor.Relive(pokeID, (ushort)value);
            Put(ServerCommandType.OpHpPlus, (int)pokeID, value);
        }
        // The display command always follows, with the signed value, even for 0 when no HP
        // changed.
        Put(ServerCommandType.ActSimpleHp, (int)pokeID, value, isEffectEnable ? 1 : 0);
    }

    public void ConfDamage(BattleUnit unit, ushort damage)
    {
        uint pokeID = unit.GetID();
        // Here the display command comes before the Op, unlike SimpleHp.
        Put(ServerCommandType.ActConfDmg, (int)pokeID, damage);
        // Confusion damage is caused by the unit itself, so its own ID is passed as the cause.
        _executor.HPMinus(pokeID, (ushort)pokeID, DamageCause.Confusion, damage);
        // The same ID is put as the cause in the record, with DamageCause.Confusion.
        Put(ServerCommandType.OpHpMinus, (int)pokeID, damage, (int)pokeID, (int)DamageCause.Confusion);
    }

    /// <summary>The unit loses all its HP at once (one-hit moves, michidure and the like).</summary>
    public void KillDaldedor(BattleUnit unit, uint attackerID, DamageCause cause, ushort effectNo)
    {
        uint pokeID = unit.GetID();
        // HP is read before the change, so all the HP the unit has at that moment is subtracted.
        uint hp = (uint)unit.GetHP();
        // The kill display comes first, then the HP Op.
        Put(ServerCommandType.ActKill, (int)pokeID, effectNo);
        // The attacker ID is narrowed to ushort for the executor.
        _executor.HPMinus(pokeID, (ushort)attackerID, cause, hp);
        // The record carries the HP read above, not a fixed amount.
        Put(ServerCommandType.OpHpMinus, (int)pokeID, (int)hp, (int)attackerID, (int)cause);
    }

    public void Relive(uint pokeID, ushort hp)
    {
        // The state changes before either record.
        _executor.Relive(pokeID, hp);
        // The Op record is put before the display one.
        Put(ServerCommandType.OpHpPlus, (int)pokeID, hp);
        // The display carries the same HP amount.
        Put(ServerCommandType.ActRelive, (int)pokeID, hp);
    }

    public void DecrementPP(BattleUnit unit, byte wazaIdx, byte volume)
    {
        // The executor lowers the PP, then the record follows.
        _executor.DecrementPP(unit.GetID(), wazaIdx, volume);
        // Args {pokeID, wazaIdx, volume}.
        Put(ServerCommandType.OpPpMinus, unit.GetID(), wazaIdx, volume);
    }

    /// <summary>isSurface picks the PP in use (after a transform) rather than the unit's own.</summary>
    public void RecoverPP(BattleUnit unit, byte wazaIdx, byte volume, bool isSurface)
    {
        // This path does not go through the executor; the unit's PP is changed directly.
        if (isSurface)
        {
            // Raises the PP the unit is using now.
            unit.WAZA_IncrementPP(wazaIdx, volume);
            // OpPpPlus records the PP in use.
            Put(ServerCommandType.OpPpPlus, unit.GetID(), wazaIdx, volume);
        }
        else
        {
            // Raises the unit's own PP instead.
            unit.WAZA_IncrementPP_Org(wazaIdx, volume);
            // The separate command tells the two kinds of PP apart in the record.
            Put(ServerCommandType.OpPpPlusOrg, unit.GetID(), wazaIdx, volume);
        }
    }

    public void SetWazaUsedFlag(uint pokeID, byte wazaIdx)
    {
        // The executor marks the move used, then the record follows.
        _executor.SetWazaUsedFlag(pokeID, wazaIdx);
        Put(ServerCommandType.OpWazaUsed, (int)pokeID, wazaIdx);
    }

    public void IncWazaUsedCount(uint pokeID, byte wazaIdx)
    {
        // One step is added per call.
        _executor.IncWazaUsedCount(pokeID, wazaIdx);
        Put(ServerCommandType.OpWazaUsedCountInc, (int)pokeID, wazaIdx);
    }

    public void IncWazaKillCount(uint pokeID, byte wazaIdx)
    {
        // One step is added per call.
        _executor.IncWazaKillCount(pokeID, wazaIdx);
        Put(ServerCommandType.OpWazaKillCountInc, (int)pokeID, wazaIdx);
    }

    /// <summary>Args {defPokeID, atkPokeID, atkPos, wazaType, damageType, waza, damage}.</summary>
    public void AddWazaDamageRecord(uint defPokeID, uint atkPokeID, PokePosition atkPos, PokeType wazaType, WazaDamageType damageType, WazaNo waza, ushort damage)
    {
        // The executor stores the damage record first.
        _executor.AddWazaDamageRecord(defPokeID, atkPokeID, atkPos, wazaType, damageType, waza, damage);
        // The order of the arguments follows the parameters as given.
        Put(ServerCommandType.OpWazaDmgRec, (int)defPokeID, (int)atkPokeID, (int)atkPos, (int)wazaType, (int)damageType, (int)waza, damage);
    }

    /// <summary>Args {pokeID, wazaIdx, ppMax, isPermanent, waza}.</summary>
    public void UpdateWazaNo(uint pokeID, byte wazaIdx, WazaNo waza, byte ppMax, byte isPermanent)
    {
        // The executor takes a bool, so any nonzero byte counts as permanent; the record below
        // keeps the raw byte, so 2 is stored as 2.
        _executor.UpdateWazaNo(pokeID, wazaIdx, waza, ppMax, isPermanent != 0);
        // The argument order differs from the parameters: the move number goes last, after
        // isPermanent.
        Put(ServerCommandType.OpUpdateWazaNumber, (int)pokeID, wazaIdx, ppMax, isPermanent, (int)waza);
    }

    /// <summary>Args {pokeID, targetPos, wazaType, isEffective, 0, waza, orgWaza}; slot 4 is unused.</summary>
    public void UpdateWazaProcResult(uint pokeID, PokePosition targetPos, PokeType wazaType, bool isEffective, WazaNo waza, WazaNo orgWaza)
    {
        // The state update comes first.
        _executor.UpdateWazaProcResult(pokeID, targetPos, wazaType, isEffective, waza, orgWaza);
        // Slot 4 is a fixed 0; the two move numbers take slots 5 and 6.
        Put(ServerCommandType.OpUpdateUseWaza, (int)pokeID, (int)targetPos, (int)wazaType, isEffective ? 1 : 0, 0,
            (int)waza, (int)orgWaza);
    }

    /// <summary>
    /// Raises (volume &gt; 0) or lowers the rank and shows it: the rank names follow ValueID's rank
    /// block, AllStats changes the five stats and CriticalRate the critical rank.
    /// </summary>
    public void RankEffect(uint atkPokeID, BattleUnit target, WazaRankEffect effect, int volume, ushort itemID,
        bool isStdMsg, RankEffectViewType viewType)
    {
        // A volume of 0 puts nothing, not even a message.
        if (volume == 0) return;
        uint pokeID = target.GetID();
        // The size of the change without its sign, narrowed to byte; for volume -2 the amount is
        // 2.
        byte amount = (byte)Math.Abs(volume);

        // The critical rank has only an Op and no Act or message; a negative volume for it puts
        // nothing.
        if (effect == WazaRankEffect.CriticalRate)
        {
            if (volume > 0)
            {
                _executor.AddCriticalRank(pokeID, amount);
                // Args {pokeID, amount}.
                Put(ServerCommandType.OpAddCritical, (int)pokeID, amount);
            }
            // Returns so the critical rank never reaches the loop below, which covers only stat
            // ranks.
            return;
        }

        // With the view disabled no Act is put, but the Ops and messages below still are.
        if (viewType != RankEffectViewType.Disable)
        {
            // One Act covers the whole change, even for AllStats, which then has one Op and one
            // message per stat.
            Put(volume > 0 ? ServerCommandType.ActRankUp : ServerCommandType.ActRankDown, (int)pokeID, (int)effect, amount);
        }

        // Each stat has its line for 1, 2 and 3 or more steps, 7 apart (rose 11.., fell 32..); an
        // item that raises a stat names itself (303..).
        int tier = Math.Min(amount, (byte)3) - 1;
        // AllStats walks every effect number from Attack to Speed in turn; any other effect walks
        // only itself. The tier above maps amount 1 to 0, 2 to 1 and any larger amount to 2.
        WazaRankEffect first = effect == WazaRankEffect.AllStats ? WazaRankEffect.Attack : effect;
        // The loop's upper end; for a single effect it equals first, so the loop runs once.
        WazaRankEffect last = effect == WazaRankEffect.AllStats ? WazaRankEffect.Speed : effect;
        for (var e = first; e <= last; e++)
        {
            // The effect's number is taken directly as the ValueID, so the two enums must share
            // numbers for the ranks.
            var valueID = (ValueID)(byte)e;
            // Zero-based stat index used as the offset of the message; the effect numbered 1 gives
            // 0.
            int stat = (int)e - 1;
            if (volume > 0)
            {
                // Changes the unit directly rather than through the executor.
                target.RankUp(valueID, amount);
                // Args {pokeID, valueID, amount}.
                Put(ServerCommandType.OpRankUp, (int)pokeID, (int)valueID, amount);
            }
            else
            {
                // The same direct change downward.
                target.RankDown(valueID, amount);
                // Args {pokeID, valueID, amount}.
                Put(ServerCommandType.OpRankDown, (int)pokeID, (int)valueID, amount);
            }

            // The item message only comes with a raise; a lowering with an item set still uses the
            // plain message below.
            if (itemID != 0 && volume > 0)
            {
                // For a raise of 2 steps on the stat with index 1 the ID is UseItemRankupAtk + 7 +
                // 1; the item is the third argument.
                MessageSet(pokeID, (ushort)(BattleMessageId.UseItemRankupAtk + 7 * tier + stat), (int)pokeID, (int)e, itemID);
                // Skips the plain message so each stat has exactly one message.
                continue;
            }
            // For volume -3 on the stat with index 1 the tier is 2, so the ID is RankdownAtk + 14
            // + 1.
            var strID = (ushort)((volume > 0 ? BattleMessageId.RankupAtk : BattleMessageId.RankdownAtk) + 7 * tier + stat);
            // isStdMsg only picks the command; the arguments {pokeID, e} are the same either way.
            if (isStdMsg)
                MessageStd(pokeID, strID, (int)pokeID, (int)e);
            else
                MessageSet(pokeID, strID, (int)pokeID, (int)e);
        }
    }

    public void RankSet8(uint pokeID, byte atk, byte def, byte spAtk, byte spDef, byte agi, byte hit, byte avoid, byte critical)
    {
        // The executor sets all eight ranks at once.
        _executor.RankSet8(pokeID, atk, def, spAtk, spDef, agi, hit, avoid, critical);
        // Args in the order given: the five stats, then hit, avoid and critical.
        Put(ServerCommandType.OpRankSet8, (int)pokeID, atk, def, spAtk, spDef, agi, hit, avoid, critical);
    }

    /// <summary>Counts the ranks below (sign -1), above (+1) or away from (0) the neutral rank.</summary>
    private static bool HasRank(BattleUnit unit, int sign)
    {
        // Both ends of the rank block are included.
        for (var id = ValueIDConstants.RankValueStart; id <= ValueIDConstants.RankValueEnd; id++)
        {
            // A rank value of 4 gives diff -2, which matches sign -1; a value of 6 gives 0 and
            // matches none of the nonzero signs.
            int diff = unit.GetValue(id) - RankNeutral;
            // Returns at the first rank that matches; with sign 0 any rank away from neutral
            // counts.
            if (sign == 0 ? diff != 0 : Math.Sign(diff) == sign) return true;
        }
        // No rank in the block matched.
        return false;
    }

    /// <summary>Lowered ranks go back to neutral. False when no rank was lowered.</summary>
    public bool RecoverRank(uint pokeID)
    {
        // Read here so the check and the recovery use the same unit.
        BattleUnit unit = GetUnit(pokeID);
        // With no lowered rank nothing is changed or put.
        if (!HasRank(unit, -1)) return false;
        // Changes the unit directly, not through the executor.
        unit.RankRecover();
        Put(ServerCommandType.OpRankRecover, (int)pokeID);
        return true;
    }

    /// <summary>Raised ranks go back to neutral. False when no rank was raised.</summary>
    public bool RankUpReset(uint pokeID)
    {
        // Only a raised rank lets the reset go ahead.
        if (!HasRank(GetUnit(pokeID), 1)) return false;
        // The executor resets the raised ranks, then the record follows.
        _executor.RankUpReset(pokeID);
        Put(ServerCommandType.OpRankUpReset, (int)pokeID);
        return true;
    }

    /// <summary>All ranks go back to neutral. False when none was changed.</summary>
    public bool RankReset(uint pokeID)
    {
        // Any rank away from neutral lets the reset go ahead.
        if (!HasRank(GetUnit(pokeID), 0)) return false;
        // The executor resets all ranks, then the record follows.
        _executor.RankReset(pokeID);
        Put(ServerCommandType.OpRankReset, (int)pokeID);
        return true;
    }

    /// <summary>Args {pokeID, sick, cont high, cont low, cont cause}; a main status also shows its icon.</summary>
    public void AddSick(BattleUnit unit, WazaSick sick, SickCont cont)
    {
        uint pokeID = unit.GetID();
        // Sets the status on the unit directly; there is no executor call.
        unit.SetWazaSick(sick, cont);
        // The cont is split into the three ints the record needs.
        var (high, low, cause) = SplitCont(cont);
        Put(ServerCommandType.OpSickSet, (int)pokeID, (int)sick, high, low, cause);
        // Status numbers up to PokeSick.Poison count as main ones; this rests on the first
        // WazaSick values sharing PokeSick's numbers.
        if ((ushort)sick <= (ushort)PokeSick.Poison)
        {
            // The icon shows the status's number.
            Put(ServerCommandType.ActSickIcon, (int)pokeID, (int)sick);
        }
    }

    /// <summary>
    /// Cures the status; oldCont gives what it was. A main status (the first six) is cured as the
    /// unit's status, any other as a move status.
    /// </summary>
    public void CureSick(BattleUnit unit, WazaSick sick, out SickCont oldCont)
    {
        uint pokeID = unit.GetID();
        // Read before the cure, so the caller gets the cont as it was.
        oldCont = unit.GetSickCont(sick);
        if ((ushort)sick <= (ushort)PokeSick.Poison)
        {
            // The main status is cured without naming it, since a unit holds one at a time.
            _executor.CurePokeSick(pokeID);
            // The Op record carries only the unit's ID.
            Put(ServerCommandType.OpCurePokeSick, (int)pokeID);
            // The icon is set to None in the same step.
            Put(ServerCommandType.ActSickIcon, (int)pokeID, (int)PokeSick.None);
        }
        else
        {
            // Any other status is cured by its number.
            _executor.CureWazaSick(pokeID, sick);
            // Args {pokeID, sick}.
            Put(ServerCommandType.OpCureWazaSick, (int)pokeID, (int)sick);
        }
    }

    /// <summary>Cures the statuses of unit that depend on dependUnit (such as bind or infatuation).</summary>
    public void CureDependPokeSick(BattleUnit unit, BattleUnit dependUnit)
    {
        // The executor acts first.
        _executor.CureDependPokeSick(unit.GetID(), dependUnit.GetID());
        // Args {pokeID, dependPokeID}.
        Put(ServerCommandType.OpCureSickDependPoke, unit.GetID(), dependUnit.GetID());
    }

    public void TurnCheckWazaSick(uint pokeID, WazaSick sick, out bool hit, out SickCont oldCont, out bool cured)
    {
        // The out values come from the executor; the record carries only the unit and the status,
        // not the results.
        _executor.TurnCheckWazaSick(pokeID, sick, out hit, out oldCont, out cured);
        Put(ServerCommandType.OpWazaSickTurnCheck, (int)pokeID, (int)sick);
    }

    public void SetContFlag(BattleUnit unit, ContFlag flag)
    {
        // The executor sets the flag first.
        _executor.SetContFlag(unit.GetID(), flag);
        Put(ServerCommandType.OpSetContFlag, unit.GetID(), (int)flag);
    }

    public void ResetContFlag(BattleUnit unit, ContFlag flag)
    {
        // The executor clears the flag first.
        _executor.ResetContFlag(unit.GetID(), flag);
        Put(ServerCommandType.OpResetContFlag, unit.GetID(), (int)flag);
    }

    public void SetTurnFlag(BattleUnit unit, TurnFlag flag)
    {
        // The executor sets the turn flag first.
        _executor.SetTurnFlag(unit.GetID(), flag);
        Put(ServerCommandType.OpSetTurnFlag, unit.GetID(), (int)flag);
    }

    public void SetPermFlag(BattleUnit unit, PermFlag flag)
    {
        // The executor sets the permanent flag first.
        _executor.SetPermFlag(unit.GetID(), flag);
        Put(ServerCommandType.OpSetPermFlag, unit.GetID(), (int)flag);
    }

    public void SetBppCounter(BattleUnit unit, Counter counter, byte value)
    {
        // The executor sets the counter first.
        _executor.SetBppCounter(unit.GetID(), counter, value);
        Put(ServerCommandType.OpSetPokeCounter, unit.GetID(), (int)counter, value);
    }

    public void IncPokePermCounter(uint pokeID, PermCounter counter)
    {
        // The step is fixed at 1 and is put in the record as well.
        _executor.AddPokePermCounter(pokeID, counter, 1);
        Put(ServerCommandType.OpPokePermCounterAdd, (int)pokeID, (int)counter, 1);
    }

    public void IncKillCount(uint pokeID)
    {
        // The executor counts first.
        _executor.IncKillCount(pokeID);
        Put(ServerCommandType.OpIncKillCount, (int)pokeID);
    }

    public void IncTotalTurnCount(uint pokeID)
    {
        // The executor counts first.
        _executor.IncTotalTurnCount(pokeID);
        Put(ServerCommandType.OpIncPokeTurnCount, (int)pokeID);
    }

    public void TurnEnd(uint pokeID)
    {
        // The executor ends the unit's turn first.
        _executor.TurnEnd(pokeID);
        Put(ServerCommandType.OpTurnCheck, (int)pokeID);
    }

    public void SetBaseStatus(uint pokeID, ValueID valueID, ushort value)
    {
        // The executor sets the stat first.
        _executor.SetBaseStatus(pokeID, valueID, value);
        Put(ServerCommandType.OpSetStatus, (int)pokeID, (int)valueID, value);
    }

    public void SetWeight(uint pokeID, ushort weight)
    {
        // The executor sets the weight first.
        _executor.SetWeight(pokeID, weight);
        Put(ServerCommandType.OpSetWeight, (int)pokeID, weight);
    }

    public void SetSpActPriority(BattleUnit unit, byte priority)
    {
        // The executor sets the priority first.
        _executor.SetSpActPriority(unit.GetID(), priority);
        Put(ServerCommandType.OpSetSpActPriority, unit.GetID(), priority);
    }

    public void CreateMigawari(uint pokeID, ushort hp)
    {
        // The executor creates the substitute first.
        _executor.CreateMigawari(pokeID, hp);
        Put(ServerCommandType.OpMigawariCreate, (int)pokeID, hp);
    }

    public void DeleteMigawari(uint pokeID)
    {
        // The executor removes the substitute first.
        _executor.DeleteMigawari(pokeID);
        Put(ServerCommandType.OpMigawariDelete, (int)pokeID);
    }

    public void OpHensin(uint pokeID, uint targetPokeID)
    {
        // The executor applies the transform first.
        _executor.Hensin(pokeID, targetPokeID);
        Put(ServerCommandType.OpHensin, (int)pokeID, (int)targetPokeID);
    }

    public void FakeDisable(uint pokeID)
    {
        // The executor applies it first.
        _executor.FakeDisable(pokeID);
        Put(ServerCommandType.OpFakeDisable, (int)pokeID);
    }

    public void CopyBatonTouchParams(uint userPokeID, uint targetPokeID)
    {
        // The user's parameters are copied to the target first.
        _executor.CopyBatonTouchParams(userPokeID, targetPokeID);
        Put(ServerCommandType.OpBatonTouch, (int)userPokeID, (int)targetPokeID);
    }

    public void ChangeForm(uint pokeID, FormNo formNo, bool dontResetFormByOut)
    {
        // The flag goes to the record as 1 or 0.
        _executor.ChangeForm(pokeID, formNo, dontResetFormByOut);
        Put(ServerCommandType.OpChangeForm, (int)pokeID, (int)formNo, dontResetFormByOut ? 1 : 0);
    }

    /// <summary>Args {pokeID, cause, raw type pair}. False when the unit already has those types.</summary>
    public bool ChangePokeType(uint pokeID, PokeTypePair type, ExTypeCause cause)
    {
        // Equal types return false with nothing changed or put.
        if (GetUnit(pokeID).GetPokeType().Equals(type)) return false;
        _executor.ChangePokeType(pokeID, type, cause);
        // The pair goes out as its raw value rather than as two separate types.
        Put(ServerCommandType.OpChangePokeType, (int)pokeID, (int)cause, type.Raw);
        return true;
    }

    public void ExPokeType(uint pokeID, PokeType type, ExTypeCause cause)
    {
        // The executor adds the type first.
        _executor.ExPokeType(pokeID, type, cause);
        Put(ServerCommandType.OpExPokeType, (int)pokeID, (int)type, (int)cause);
    }

    public void ChangeTokusei(uint pokeID, TokuseiNo tokusei)
    {
        // The executor changes the ability first.
        _executor.ChangeTokusei(pokeID, tokusei);
        Put(ServerCommandType.OpChangeTokusei, (int)pokeID, (int)tokusei);
    }

    /// <summary>pokeID1 takes tokusei1 and pokeID2 takes tokusei2.</summary>
    public void OpSkillSwap(uint pokeID1, uint pokeID2, TokuseiNo tokusei1, TokuseiNo tokusei2)
    {
        // The executor swaps the abilities first.
        _executor.SkillSwap(pokeID1, pokeID2, tokusei1, tokusei2);
        Put(ServerCommandType.OpSwapTokusei, (int)pokeID1, (int)pokeID2, (int)tokusei1, (int)tokusei2);
    }

    public void SetItem(BattleUnit unit, ushort itemID)
    {
        // The executor sets the item first.
        _executor.SetItem(unit.GetID(), itemID);
        Put(ServerCommandType.OpSetItem, unit.GetID(), itemID);
    }

    public void ConsumeItem(BattleUnit unit, ushort itemID)
    {
        // The executor consumes the item first.
        _executor.ConsumeItem(unit.GetID(), itemID);
        Put(ServerCommandType.OpConsumeItem, unit.GetID(), itemID);
    }

    public void ClearConsumedItem(uint pokeID)
    {
        // The executor clears the consumed item first.
        _executor.ClearConsumedItem(pokeID);
        Put(ServerCommandType.OpClearConsumedItem, (int)pokeID);
    }

    public void ItemSwapRecord(uint userPokeID, uint targetPokeID, ushort userItem, ushort targetItem)
    {
        // Only the record of the swap; the items are passed as given.
        _executor.ItemSwapRecord(userPokeID, targetPokeID, userItem, targetItem);
        Put(ServerCommandType.OpItemSwapRecord, (int)userPokeID, (int)targetPokeID, userItem, targetItem);
    }

    public void OpAddExp(uint pokeID, uint exp)
    {
        // exp is cast to int for the record with its bits kept.
        _executor.AddExp(pokeID, exp);
        Put(ServerCommandType.OpAddExp, (int)pokeID, (int)exp);
    }

    public void AddEffort(uint pokeID, byte hp, byte atk, byte def, byte spAtk, byte spDef, byte agi)
    {
        // The executor adds the effort first.
        _executor.AddEffort(pokeID, hp, atk, def, spAtk, spDef, agi);
        Put(ServerCommandType.OpSetDoryoku, (int)pokeID, hp, atk, def, spAtk, spDef, agi);
    }

    // ======================================================================
    // Members and positions
    // ======================================================================

    public void MemberIn(byte clientID, byte posIdx, byte memberIdx, uint turnCount)
    {
        // The turn count is cast to int for the record.
        _executor.MemberIn(clientID, posIdx, memberIdx, turnCount);
        Put(ServerCommandType.OpMemberIn, clientID, posIdx, memberIdx, (int)turnCount);
    }

    public void ClearForOut(uint pokeID)
    {
        // The executor clears the unit first.
        _executor.ClearForOut(pokeID);
        Put(ServerCommandType.OpOutClear, (int)pokeID);
    }

    public void ClearForDead(uint pokeID)
    {
        // The executor clears the fainted unit first.
        _executor.ClearForDead(pokeID);
        Put(ServerCommandType.OpDeadClear, (int)pokeID);
    }

    public void SwapPokePos(byte clientID, PokePosition pos1, PokePosition pos2)
    {
        // Put as OpMove; the display counterpart is ActSwapPokePos.
        _executor.SwapPokePos(clientID, pos1, pos2);
        Put(ServerCommandType.OpMove, clientID, (int)pos1, (int)pos2);
    }

    /// <summary>Without a client, every client's illusion is updated.</summary>
    public void UpdateIllusion()
    {
        // Client IDs from 0 to ClientCount-1; an absent client is skipped and each present one
        // gets its own command.
        for (byte clientID = 0; clientID < BattleDefinitionConstants.ClientCount; clientID++)
        {
            if (_battleEnv.GetBattleEnvUtil().IsExistClient(clientID)) UpdateIllusion(clientID);
        }
    }

    public void UpdateIllusion(byte clientID)
    {
        // The executor updates the client's illusion first.
        _executor.UpdateIllusion(clientID);
        Put(ServerCommandType.OpSetIllusion, clientID);
    }

    /// <summary>Without a client, every client's illusion is reset.</summary>
    public void ResetIllusion()
    {
        // Same walk as UpdateIllusion, skipping absent clients.
        for (byte clientID = 0; clientID < BattleDefinitionConstants.ClientCount; clientID++)
        {
            if (_battleEnv.GetBattleEnvUtil().IsExistClient(clientID)) ResetIllusion(clientID);
        }
    }

    public void ResetIllusion(byte clientID)
    {
        // The executor resets the client's illusion first.
        _executor.ResetIllusion(clientID);
        Put(ServerCommandType.OpResetIllusion, clientID);
    }

    public void AddDaldedorToPokecon()
    {
        // A command with no arguments, put after the executor call.
        _executor.AddDaldedorToPokecon();
        Put(ServerCommandType.OpAddDaldedorToPokecon);
    }

    public void PublishClientInformationAppearedDaldedor(BattleUnit unit)
    {
        // The executor records the appearance first.
        _executor.SetDaldedorAppearedOnBattleField(unit.GetID());
        Put(ServerCommandType.OpPublishClientInfoAppearedDaldedor, unit.GetID());
    }

    public void PublishClientInformationHaveDaldedorItem(BattleUnit unit, bool haveItem)
    {
        _executor.SetDaldedorHaveItem(unit.GetID(), haveItem);
        // The flag goes as 1 or 0.
        Put(ServerCommandType.OpPublishClientInfoHaveDaldedorItem, unit.GetID(), haveItem ? 1 : 0);
    }

    /// <summary>Args {pokeID, clientID, ball}.</summary>
    public void BallThrowAfterCaptured(PokeCapturedContext context)
    {
        // The executor adds the capture first.
        _executor.AddCaptured(context.ClientID, context.CapturedPokeID, context.BallItemID);
        // The argument order differs from the executor call: the captured unit's ID comes first,
        // then the client and the ball.
        Put(ServerCommandType.OpBallThrowCaptured, (int)context.CapturedPokeID, context.ClientID, context.BallItemID);
    }

    // ======================================================================
    // Field, sides and positions
    // ======================================================================

    public void AddFieldEffect(FieldEffectType effect, SickCont cont)
    {
        // The executor adds the effect before the record.
        _executor.AddFieldEffect(effect, cont);
        // The cont is split into the three ints the record needs.
        var (high, low, cause) = SplitCont(cont);
        Put(ServerCommandType.OpAddFldEff, (int)effect, high, low, cause);
    }

    public void AddFieldEffectDependPoke(FieldEffectType effect, uint pokeID)
    {
        // The executor registers the dependency first.
        _executor.AddFieldEffectDependPoke(effect, pokeID);
        Put(ServerCommandType.OpAddFldEffDepend, (int)effect, (int)pokeID);
    }

    public bool RemoveFieldEffect(FieldEffectType effect)
    {
        // An effect that is not on the field returns false and puts nothing.
        if (!_battleEnv.GetFieldStatus().CheckEffect(effect)) return false;
        _executor.RemoveFieldEffect(effect);
        Put(ServerCommandType.OpRemoveFldEff, (int)effect);
        return true;
    }

    /// <summary>True when the effect ended because no unit it depended on was left.</summary>
    public bool RemoveFieldEffectDependPoke(BattleUnit dependUnit, FieldEffectType effect)
    {
        var fieldStatus = _battleEnv.GetFieldStatus();
        // Both the effect and this unit's dependency on it must be present, or nothing is changed.
        if (!fieldStatus.CheckEffect(effect) || !fieldStatus.CheckDependPoke(effect, dependUnit.GetID())) return false;
        _executor.RemoveFieldEffectDependPoke(dependUnit.GetID(), effect);
        Put(ServerCommandType.OpDelFldEffDepend, dependUnit.GetID(), (int)effect);
        // Read after the removal: true when the effect left with this unit, false when it remains
        // because other units still hold it.
        return !fieldStatus.CheckEffect(effect);
    }

    /// <summary>True when the effect has run its turns; the caller then removes it.</summary>
    public bool IncFieldTurnCount(FieldEffectType effect)
    {
        // An absent effect puts nothing and returns false.
        if (!_battleEnv.GetFieldStatus().CheckEffect(effect)) return false;
        // The executor says whether the effect has ended.
        bool isEnded = _executor.IncFieldTurnCount(effect);
        // The record is put whether the effect ended or not.
        Put(ServerCommandType.OpIncFieldTurn, (int)effect);
        return isEnded;
    }

    /// <summary>False when the field has that ground already.</summary>
    public bool ChangeGround(BattleGround ground, SickCont cont)
    {
        // The same ground returns false with nothing changed.
        if (_battleEnv.GetFieldStatus().GetGround() == ground) return false;
        _executor.ChangeGround(ground, cont);
        // The cont is split into the three ints the record needs.
        var (high, low, cause) = SplitCont(cont);
        Put(ServerCommandType.OpChangeGround, (int)ground, high, low, cause);
        return true;
    }

    public void StartWeather(BattleWeather weather, byte turn, byte turnUpCount, uint causePokeID, ChangeWeatherCause cause)
    {
        // The cause is not passed to the executor; it goes only to the Act record.
        _executor.StartWeather(weather, turn, turnUpCount, causePokeID);
        // The Op carries the turns, the turn-up count and the unit that caused it.
        Put(ServerCommandType.OpWeatherStart, (int)weather, turn, turnUpCount, (int)causePokeID);
        // The Act follows the Op and carries the cause.
        Put(ServerCommandType.ActWeatherStart, (int)weather, (int)cause);
    }

    public void EndWeather()
    {
        // The executor ends the weather first.
        _executor.EndWeather();
        Put(ServerCommandType.OpWeatherEnd);
    }

    /// <summary>Counts a weather turn; returns the weather that ran out, None otherwise.</summary>
    public BattleWeather TurnCheckWeather()
    {
        // The executor reports which weather ran out, if any.
        BattleWeather ended = _executor.TurnCheckWeather();
        // The record is put on every call, whether a weather ended or not.
        Put(ServerCommandType.OpIncWeatherPassedTurn);
        return ended;
    }

    public void SetWeatherEnableChange(bool enable)
    {
        // The flag goes as 1 or 0.
        _executor.SetWeatherEnableChange(enable);
        Put(ServerCommandType.OpWeatherEnableChange, enable ? 1 : 0);
    }

    public bool SideEffectAdd(BattleSide side, BtlSideEffect effect, SickCont cont)
    {
        // There may be no status for this side and effect, in which case it is null.
        SideEffectStatus status = _battleEnv.GetSideEffectStatus(side, effect);
        // A null status or a failed add returns false and puts nothing; the add is made on the
        // status object directly.
        if (status == null || !status.AddEffect(cont)) return false;
        // The cont is split into the three ints the record needs.
        var (high, low, cause) = SplitCont(cont);
        Put(ServerCommandType.OpSideEffectAdd, (int)side, (int)effect, high, low, cause);
        return true;
    }

    public bool SideEffectRemove(BattleSide side, BtlSideEffect effect)
    {
        SideEffectStatus status = _battleEnv.GetSideEffectStatus(side, effect);
        // A null status or a failed removal returns false with nothing put.
        if (status == null || !status.RemoveEffect()) return false;
        Put(ServerCommandType.OpSideEffectRemove, (int)side, (int)effect);
        return true;
    }

    public void SideEffectIncTurnCount(BattleSide side, BtlSideEffect effect)
    {
        // With no status nothing is counted, but the record is still put.
        _battleEnv.GetSideEffectStatus(side, effect)?.IncTurnCount();
        Put(ServerCommandType.OpSideEffectIncTurnCount, (int)side, (int)effect);
    }

    /// <summary>False when neither side has the effect.</summary>
    public bool SideEffectSwap(BattleSide side1, BattleSide side2, BtlSideEffect effect)
    {
        SideEffectStatus status1 = _battleEnv.GetSideEffectStatus(side1, effect);
        SideEffectStatus status2 = _battleEnv.GetSideEffectStatus(side2, effect);
        // False only when neither side has the effect in force; one side having it is enough to
        // swap.
        if ((status1 == null || !status1.IsEffective()) && (status2 == null || !status2.IsEffective())) return false;
        // The executor swaps the effect between the two sides first.
        _executor.SwapSideEffect(side1, side2, effect);
        Put(ServerCommandType.OpSideEffectSwap, (int)side1, (int)side2, (int)effect);
        return true;
    }

    /// <summary>False when the position already has the effect.</summary>
    public bool PosEffectAdd(PokePosition pos, BtlPosEffect effect, PosEffectParam param)
    {
        // A null status or an effect already in force returns false.
        PosEffectStatus status = _battleEnv.GetPosEffectStatus(pos, effect);
        if (status == null || status.IsEffective()) return false;
        // Sets the effect on the status directly, without the executor.
        status.SetEffect(param);
        // The order is effect then position, then the raw parameter.
        Put(ServerCommandType.OpStartPosEff, (int)effect, (int)pos, (int)param.RawParam);
        return true;
    }

    public void RemovePosEffect(BtlPosEffect effect, PokePosition pos)
    {
        // With no status nothing is removed, but the record is still put.
        _battleEnv.GetPosEffectStatus(pos, effect)?.RemoveEffect();
        Put(ServerCommandType.OpRemovePosEff, (int)effect, (int)pos);
    }

    public void UpdatePosEffectParam(BtlPosEffect effect, PokePosition pos, int param)
    {
        // The int is cast to uint for the raw parameter, keeping its bits.
        _battleEnv.GetPosEffectStatus(pos, effect)?.SetEffectParam(PosEffectParam.CreateRaw((uint)param));
        Put(ServerCommandType.OpPosEffectUpdateParam, (int)effect, (int)pos, param);
    }

    // ======================================================================
    // Event handlers
    // ======================================================================

    /// <summary>False when the move has no handler or it is registered already.</summary>
    public bool AddWazaHandler(uint pokeID, WazaNo waza, uint subPri)
    {
        // The executor's result decides; on false nothing is put.
        if (!_executor.AddWazaHandler(pokeID, waza, subPri)) return false;
        Put(ServerCommandType.OpHandlerWazaAdd, (int)pokeID, (int)waza, (int)subPri);
        return true;
    }

    public void RemoveWazaHandler(uint pokeID, WazaNo waza)
    {
        // The executor removes the handler first.
        _executor.RemoveWazaHandler(pokeID, waza);
        Put(ServerCommandType.OpHandlerWazaRemove, (int)pokeID, (int)waza);
    }

    public void RemoveForceWazaHandler(uint pokeID, WazaNo waza)
    {
        // The executor removes the handler first.
        _executor.RemoveForceWazaHandler(pokeID, waza);
        Put(ServerCommandType.OpHandlerWazaRemoveForce, (int)pokeID, (int)waza);
    }

    public void RemoveForceAllWazaHandler(uint pokeID)
    {
        // Removes every move handler of the unit through the executor.
        _executor.RemoveForceAllWazaHandler(pokeID);
        Put(ServerCommandType.OpHandlerWazaRemoveForceAll, (int)pokeID);
    }

    public void AddTokuseiHandler(uint pokeID, TokuseiNo tokusei)
    {
        // The executor adds the handler first.
        _executor.AddTokuseiHandler(pokeID, tokusei);
        Put(ServerCommandType.OpHandlerTokuseiAdd, (int)pokeID, (int)tokusei);
    }

    public void RemoveTokuseiHandler(uint pokeID)
    {
        // The executor removes the handler first.
        _executor.RemoveTokuseiHandler(pokeID);
        Put(ServerCommandType.OpHandlerTokuseiRemove, (int)pokeID);
    }

    public void SwapTokuseiHandler(uint pokeID1, uint pokeID2)
    {
        // The executor swaps the two units' handlers first.
        _executor.SwapTokuseiHandler(pokeID1, pokeID2);
        Put(ServerCommandType.OpHandlerTokuseiSwap, (int)pokeID1, (int)pokeID2);
    }

    public void AddItemHandler(uint pokeID)
    {
        // The executor adds the handler first.
        _executor.AddItemHandler(pokeID);
        Put(ServerCommandType.OpHandlerItemAdd, (int)pokeID);
    }

    public void RemoveItemHandler(uint pokeID)
    {
        // The executor removes the handler first.
        _executor.RemoveItemHandler(pokeID);
        Put(ServerCommandType.OpHandlerItemRemove, (int)pokeID);
    }

    public void AddDefaultPowerUpHandler(uint pokeID)
    {
        // The executor adds the handler first.
        _executor.AddDefaultPowerUpHandler(pokeID);
        Put(ServerCommandType.OpHandlerDefaultPowerUpAdd, (int)pokeID);
    }

    public void RemoveDefaultPowerUpHandler(uint pokeID)
    {
        // The executor removes the handler first.
        _executor.RemoveDefaultPowerUpHandler(pokeID);
        Put(ServerCommandType.OpHandlerDefaultPowerUpRemove, (int)pokeID);
    }

    public void AddFieldHandler(FieldEffectType effect, byte subParam)
    {
        // The executor adds the handler first.
        _executor.AddFieldHandler(effect, subParam);
        Put(ServerCommandType.OpHandlerFieldAdd, (int)effect, subParam);
    }

    public void RemoveFieldHandler(FieldEffectType effect)
    {
        // The executor removes the handler first.
        _executor.RemoveFieldHandler(effect);
        Put(ServerCommandType.OpHandlerFieldRemove, (int)effect);
    }

    public void AddSideHandler(BattleSide side, BtlSideEffect effect, SickCont cont)
    {
        // The executor adds the handler first.
        _executor.AddSideHandler(side, effect, cont);
        // The cont is split into the three ints the record needs.
        var (high, low, cause) = SplitCont(cont);
        Put(ServerCommandType.OpHandlerSideAdd, (int)side, (int)effect, high, low, cause);
    }

    public void RemoveSideHandler(BattleSide side, BtlSideEffect effect)
    {
        // The executor removes the handler first.
        _executor.RemoveSideHandler(side, effect);
        Put(ServerCommandType.OpHandlerSideRemove, (int)side, (int)effect);
    }

    public bool SleepSideHandler(BattleSide side, BtlSideEffect effect)
    {
        // The executor's result decides; on false nothing is put.
        if (!_executor.SleepSideHandler(side, effect)) return false;
        Put(ServerCommandType.OpHandlerSideSleep, (int)side, (int)effect);
        return true;
    }

    public bool WakeSideHandler(BattleSide side, BtlSideEffect effect)
    {
        // Same rule as SleepSideHandler for waking.
        if (!_executor.WakeSideHandler(side, effect)) return false;
        Put(ServerCommandType.OpHandlerSideWake, (int)side, (int)effect);
        return true;
    }

    /// <summary>Args {effect, pos, pokeID, paramCount, param0..param3}.</summary>
    public void AddPosHandler(BtlPosEffect effect, PokePosition pos, uint pokeID, int[] param, byte paramCount)
    {
        // Four header slots and four parameter slots; parameter slots not filled stay 0.
        var args = new int[8];
        args[0] = (int)effect;
        args[1] = (int)pos;
        args[2] = (int)pokeID;
        // The count is stored as given, even when fewer values are copied below.
        args[3] = paramCount;
        // Copies the smallest of paramCount, the array's length and 4; for paramCount 6 with a
        // three-value array, three values are copied and slot 7 stays 0.
        Array.Copy(param, 0, args, 4, Math.Min(Math.Min((int)paramCount, param.Length), 4));
        // args[4..] makes a new four-slot array, so the executor gets the parameters with the same
        // padding as the record.
        _executor.AddPosHandler(effect, pos, pokeID, args[4..], paramCount);
        // The whole eight-slot array becomes the record's arguments.
        Put(ServerCommandType.OpHandlerPosAdd, args);
    }

    public void RemovePosHandler(BtlPosEffect effect, PokePosition pos)
    {
        _executor.RemovePosHandler(effect, pos);
        Put(ServerCommandType.OpHandlerPosRemove, (int)effect, (int)pos);
    }

    // ======================================================================
    // Battle records
    // ======================================================================

    public void SetBattleFlag(BattleFlags.Flag flag)
    {
        // The executor sets the flag first.
        _executor.SetBattleFlag(flag);
        Put(ServerCommandType.OpBattleFlagSet, (int)flag);
    }

    public void IncBattleCount(BattleCounter.UniqueCounter counter)
    {
        // The executor counts first.
        _executor.IncBattleCount(counter);
        Put(ServerCommandType.OpBattleCountIncUnique, (int)counter);
    }

    public void IncBattleCount(BattleCounter.ClientCounter counter, byte clientID)
    {
        // The executor counts for the client first.
        _executor.IncBattleCount(counter, clientID);
        Put(ServerCommandType.OpBattleCountIncClient, (int)counter, clientID);
    }

    public void SetActionRecord(uint pokeID, ActionRecorder.ActionId actionID)
    {
        // The executor records the action first.
        _executor.SetActionRecord(pokeID, actionID);
        Put(ServerCommandType.OpSetActionRecord, (int)pokeID, (int)actionID);
    }

    public void AddEscapeInfo(byte clientID)
    {
        // The executor records the escape first.
        _executor.AddEscapeInfo(clientID);
        Put(ServerCommandType.OpEscapeInfoAdd, clientID);
    }

    public void AddBonusMoney(uint volume)
    {
        // volume is cast to int for the record with its bits kept.
        _executor.AddBonusMoney(volume);
        Put(ServerCommandType.OpAddBonusMoney, (int)volume);
    }

    public void SetMoneyDblUp(MoneyDoubleUpCause cause)
    {
        // The executor sets the doubling first.
        _executor.SetMoneyDblUp(cause);
        Put(ServerCommandType.OpSetMoneyDoubleUp, (int)cause);
    }

    /// <summary>The record of a unit fainting for the play log; the processor takes nothing from it.</summary>
    public void NotifyPGLRecord(BattleUnit deadUnit, PglRecordParam param)
        => Put(ServerCommandType.OpPglRecord, deadUnit.GetID(), param.Attacker?.GetID() ?? 0, (int)param.WazaID);

    /// <summary>Plays the battle talk event and marks it played, so it is not shown again.</summary>
    public void BattleTalk(byte talkIndex)
    {
        // The talk display is put first, then it is marked played and the Op follows.
        Put(ServerCommandType.ActBattleTalk, talkIndex);
        // Marks the talk as played on the server.
        _executor.PlayedTalkEvent(talkIndex);
        // Args {talkIndex}.
        Put(ServerCommandType.OpBattleTalkPlayedEvent, talkIndex);
    }

    // ======================================================================
    // IWazaCommandPutter
    // ======================================================================

    public void ReserveMessage(WazaMessageParam messageParam)
    {
        // Remembered so that PutWazaEffect can fill this slot if the message is still pending when
        // the effect is put.
        _reservedMessage = messageParam;
        // Takes the next slot in the queue, so the message keeps its place ahead of anything put
        // later.
        messageParam.CommandQueuePos = _queue.ReservePutPos();
        // The same position narrowed to ushort.
        messageParam.ReservedPos = (ushort)messageParam.CommandQueuePos;
        // These two flags mark the slot as taken and not filled; the methods below check them
        // before filling it.
        messageParam.IsReserved = true;
        messageParam.IsDone = false;
    }

    /// <summary>
    /// Four slots {attacker, move, target position, 0}, the same layout MessageWaza uses with its
    /// last slot fixed at 0.
    /// </summary>
    private int[] MakeWazaMessageArgs(WazaMessageParam messageParam)
        => new[] { (int)messageParam.AttackerPokeID, (int)messageParam.Waza, (int)messageParam.TargetPos, 0 };

    /// <summary>A message that is not to be shown puts nothing, but counts as done.</summary>
    public void PutMessage(WazaMessageParam messageParam, WazaEffectParams effectParams)
    {
        // With the display not needed nothing is put, but the message still counts as done.
        if (messageParam.NeedMsgDisplay)
        {
            Put(ServerCommandType.MsgWaza, MakeWazaMessageArgs(messageParam));
        }
        // Marking done lets PutWazaEffect leave this message alone.
        messageParam.IsDone = true;
    }

    /// <summary>
    /// The reserved slot is filled; it is left as a skip when the message is not shown. Without a
    /// reserved slot (the message went out with the move's effect) it is put as PutMessage does.
    /// </summary>
    public void PutMessageToReservedPos(WazaMessageParam messageParam, WazaEffectParams effectParams)
    {
        // With no reserved slot the message is appended like PutMessage.
        if (!messageParam.IsReserved)
        {
            PutMessage(messageParam, effectParams);
            return;
        }
        // The display flag picks between filling the slot and turning it into a skip.
        if (messageParam.NeedMsgDisplay)
        {
            PutToReservedPos((uint)messageParam.CommandQueuePos, ServerCommandType.MsgWaza, MakeWazaMessageArgs(messageParam));
        }
        else
        {
            // The reserved slot is turned into a skip rather than left empty.
            _queue.ReplaceWithSkipCmd(messageParam.CommandQueuePos);
        }
        // Clearing the flag stops PutWazaEffect from filling the same slot again.
        messageParam.IsReserved = false;
        messageParam.IsDone = true;
    }

    /// <summary>
    /// The effect goes into the main slot reserved before the damage, or at the end. The move's
    /// message, when its slot is reserved and not yet filled, is put with it, so it shows first.
    /// </summary>
    public void PutWazaEffect(WazaParam wazaParam, WazaEffectParams effectParams, WazaEffectReservedPos reservedPos)
    {
        // Matches only the last reserved message while it is still reserved and not done; one
        // already filled or put is left as it is.
        if (_reservedMessage is { IsReserved: true, IsDone: false } message)
        {
            // The attacker is whoever stands at the effect's attacker position now; the move and
            // target are also taken from this effect.
            message.AttackerPokeID = _battleEnv.GetPosPoke().GetExistPokeId(effectParams.AttackerPos);
            message.Waza = wazaParam.WazaId;
            message.TargetPos = effectParams.TargetPos;
            // The slot is filled here without checking NeedMsgDisplay.
            PutToReservedPos((uint)message.CommandQueuePos, ServerCommandType.MsgWaza, MakeWazaMessageArgs(message));
            // Marked filled so neither this method nor PutMessageToReservedPos fills it again.
            message.IsReserved = false;
            message.IsDone = true;
        }

        // The sync flag is fixed at false, and the move shown is the effect's EffectWazaNo rather
        // than the one used.
        int[] args = MakeWazaEffectArgs(effectParams.AttackerPos, effectParams.TargetPos, effectParams.EffectWazaNo,
            wazaParam.WazaType, effectParams.EffectIndex, effectParams.PluralHitIndex, false,
            effectParams.IsGShockOccur, wazaParam.TargetType);
        // A valid reservation fills the main effect slot reserved before the damage; otherwise the
        // effect is appended.
        if (reservedPos.IsValid())
        {
            PutToReservedPos((uint)reservedPos.MainEffectCmd, ServerCommandType.ActWazaEffect, args);
        }
        else
        {
            // Appended at the end of the queue.
            Put(ServerCommandType.ActWazaEffect, args);
        }
        // Marks the effect as put in both cases.
        effectParams.IsDone = true;
    }
}
