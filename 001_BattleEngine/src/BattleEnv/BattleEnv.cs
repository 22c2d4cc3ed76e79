/*
 * Holds the whole mutable state of one battle as a set of subsystem objects. It exposes them
 * through getters and through the explicit IBattleEnvContext, IBattleTalkEnvQuery and
 * IDaldedorContainerContext members, and several subsystems receive this object at construction.
 * The constructor builds each subsystem once, Initialize resets them in place for a new battle,
 * CopyFrom overwrites them from another instance, and Serialize/Deserialize move them to and from
 * one flat byte array. The rule and multi-mode fields are shared state that BattleEnvUtil reads
 * live through IBattleEnvContext, so changing them changes every position and client calculation.
 * Serialize, Deserialize and GetSerializedDataSize must visit the subsystems in the same order for
 * the byte layout to line up.
 */
using System;
using BattleEngine.Core.Types;
using BattleEngine.Core;
using BattleEngine.Field;
using BattleEngine.Recorder;
using BattleEngine.Daldedor.Unit;
using BattleEngine.Daldedor.Party;

namespace BattleEngine.BattleEnv
{
    /// <summary>
    /// ポケモンバトルシステムのメインクラス
    /// </summary>
    public class BattleEnv : BattleEngine.Daldedor.Unit.IBattleSerializable, IBattleEnvContext, IBattleTalkEnvQuery, IDaldedorContainerContext
    {
        // --- Fields ---
        private readonly DaldedorContainer _pokecon;
        private readonly PokeIDManager _pokeIDManager;
        private readonly FieldStatus _fieldStatus;
        private readonly SideEffectManager _sideEffectManager;
        private readonly PosEffectManager _posEffectManager;
        private readonly IEventFactorContainer _eventFactorContainer;
        private readonly PosPoke _posPoke;
        private readonly DeadRec _deadRec;
        private readonly WazaRec _wazaRec;
        private readonly AffCounter _affCounter;
        private readonly ActionRecorder _actionRecorder;
        private readonly ActionSerialNoManager _actionSerialNoManager;
        private readonly TimeLimit _timeLimit;
        private readonly BattleTalk _talk;
        private readonly BattleFlags _flags;
        private readonly BattleCounter _counter;
        private readonly EscapeInfo _escapeInfo;
        private readonly ClientPublicInformation _clientPublicInformation;
        private readonly BonusMoney _bonusMoney;
        private readonly BattleEnvUtil _battleEnvUtil;
        private readonly ItemSwapRecorder _itemSwapRecorder;
        /// <summary>
        /// Held by value as a struct and updated in place through CopyFrom and Init, so callers'
        /// WazaParam values are never kept by reference.
        /// </summary>
        private WazaParam _lastExecutedWaza;
        /// <summary>
        /// One-shot slot: SetTamaHiroiData fills it and GetTamaHiroiData hands its item id out
        /// once.
        /// </summary>
        private BallPickupData _tamaHiroiData;

        // --- Fields: external settings ---
        private BattleRule _rule;
        /// <summary>
        /// BattleEnvUtil re-reads rule and multi mode through IBattleEnvContext on every query
        /// instead of caching them, so a change here is visible at once.
        /// </summary>
        private BattleMultiMode _multiMode;
        /// <summary>
        /// Comm mode and competitor are set by the constructor and Initialize only; they are
        /// neither serialized nor taken over by CopyFrom.
        /// </summary>
        private BattleCommMode _commMode;
        private BattleCompetitor _competitor;

        // --- Constructor ---

        public BattleEnv(SetupParam param)
        {
            // The mode fields are set before any subsystem is built, because BattleEnvUtil and
            // DaldedorContainer receive this object and read Rule and MultiMode through it.
            _rule = param.Rule;
            _multiMode = param.MultiMode;
            _commMode = param.CommMode;
            _competitor = param.Competitor;

            // DaldedorContainer and BattleTalk receive this object before _pokeIDManager,
            // _battleEnvUtil and _counter are assigned, so their constructors must not call
            // context members that read those fields, since those fields are still null at that
            // point.
            _fieldStatus = new FieldStatus();
            _pokecon = new DaldedorContainer(this, param.BattleUnitFactory);
            _pokeIDManager = new PokeIDManager();
            _sideEffectManager = new SideEffectManager();
            _posEffectManager = new PosEffectManager();
            // A null container from SetupParam is replaced by a no-op one, so Clear, CopyFrom and
            // the serialization calls below never need a null check.
            _eventFactorContainer = param.EventFactorContainer ?? new NullEventFactorContainer();
            _posPoke = new PosPoke();
            // BattleEnvUtil has to exist before DeadRec, which takes it as a constructor argument.
            _battleEnvUtil = new BattleEnvUtil(this);
            _deadRec = new DeadRec(_battleEnvUtil);
            _wazaRec = new WazaRec();
            _affCounter = new AffCounter();
            _actionRecorder = new ActionRecorder();
            _actionSerialNoManager = new ActionSerialNoManager();
            _timeLimit = new TimeLimit();
            _talk = new BattleTalk(this);
            _flags = new BattleFlags();
            _counter = new BattleCounter();
            _escapeInfo = new EscapeInfo();
            _clientPublicInformation = new ClientPublicInformation();
            _bonusMoney = new BonusMoney(param.MainModuleQuery);
            _itemSwapRecorder = new ItemSwapRecorder();
            _lastExecutedWaza = default(WazaParam);
            _tamaHiroiData = BallPickupData.Empty;
        }

        /// <summary>
        /// バトル環境の初期化（残留データのクリア）
        /// </summary>
        public void Initialize(SetupParam param)
        {
            // The modes are reassigned before any reset, because GetValidPosMax below and every
            // BattleEnvUtil query made during the resets read the new rule.
            _rule = param.Rule;
            _multiMode = param.MultiMode;
            _commMode = param.CommMode;
            _competitor = param.Competitor;

            // Every subsystem is reset in place rather than recreated, so references handed out
            // earlier through the getters remain the live objects.
            _eventFactorContainer.Clear();
            _pokecon.Clear();

            // IDプール初期化
            _pokeIDManager.Init();

            _fieldStatus.Init();
            _sideEffectManager.RemoveAllSideEffect();
            _posEffectManager.RemoveAllPosEffect();

            // The position table is sized for the new rule; for example, a rule with more fighters
            // per side yields a larger maximum position.
            PokePosition maxPos = DaldedorPositionHelper.GetValidPosMax(_rule);
            _posPoke.Init(_battleEnvUtil, maxPos, null);

            _deadRec.Init();
            _wazaRec.Init();
            _affCounter.Clear();
            _actionRecorder.Clear();
            _actionSerialNoManager.Clear();
            _timeLimit.Clear();
            _talk.Initialize();
            _flags.Initialize();
            _counter.Initialize();
            _escapeInfo.Clear();
            _clientPublicInformation.Initialize();
            _bonusMoney.Initialize();
            _itemSwapRecorder.Clear();
            // Init is called on the struct field itself, so the stored value is cleared, not a
            // copy.
            _lastExecutedWaza.Init();
            // Item id and valid flag both go back to the Empty value, which also reopens
            // SetTamaHiroiData's first-write slot.
            _tamaHiroiData = BallPickupData.Empty;
        }

        /// <summary>
        /// 別のバトル環境からの部分コピー
        /// </summary>
        public void CopyFrom(BattleEnv src)
        {
            // Copies into this instance's existing subsystem objects, so outside references to
            // them stay valid. Only multi mode and rule are taken over among the mode fields; comm
            // mode and competitor stay as they are.
            _pokecon.CopyFrom(src._pokecon);
            _pokeIDManager.CopyFrom(src._pokeIDManager);
            _fieldStatus.CopyFrom(src._fieldStatus);
            _sideEffectManager.CopyFrom(src._sideEffectManager);
            _posEffectManager.CopyFrom(src._posEffectManager);
            _eventFactorContainer.CopyFrom(src._eventFactorContainer);
            _posPoke.CopyFrom(src._posPoke);
            _deadRec.CopyFrom(src._deadRec);
            _wazaRec.CopyFrom(src._wazaRec);
            _affCounter.CopyFrom(src._affCounter);
            _actionRecorder.CopyFrom(src._actionRecorder);
            _actionSerialNoManager.CopyFrom(src._actionSerialNoManager);
            _timeLimit.CopyFrom(src._timeLimit);
            _talk.CopyFrom(src._talk);
            _flags.CopyFrom(src._flags);
            _counter.CopyFrom(src._counter);
            // Unlike the other lines, Copy is called on the source object with this instance's
            // EscapeInfo as its argument.
            src._escapeInfo.Copy(_escapeInfo);
            _clientPublicInformation.CopyFrom(src._clientPublicInformation);
            _bonusMoney.CopyFrom(src._bonusMoney);
            // The struct is passed by readonly reference and copied into this field, so later
            // changes to src do not reach it.
            _lastExecutedWaza.CopyFrom(in src._lastExecutedWaza);
            _tamaHiroiData = src._tamaHiroiData;

            _itemSwapRecorder.CopyFrom(src._itemSwapRecorder);

            _multiMode = src._multiMode;
            _rule = src._rule;
        }

        // --- Getters ---

        public DaldedorContainer GetPokeCon() => _pokecon;
        public FieldStatus GetFieldStatus() => _fieldStatus;
        public SideEffectManager GetSideEffectManager() => _sideEffectManager;

        /// <summary>
        /// Thin forwards to the managers, so callers need not fetch the manager first.
        /// </summary>
        public SideEffectStatus GetSideEffectStatus(BattleSide side, BtlSideEffect sideEffect)
        {
            return _sideEffectManager.GetSideEffectStatus(side, sideEffect);
        }

        public PosEffectStatus GetPosEffectStatus(PokePosition pos, BtlPosEffect effect)
        {
            return _posEffectManager.GetPosEffectStatus(pos, effect);
        }

        public IEventFactorContainer GetEventFactorContainer() => _eventFactorContainer;
        public PosPoke GetPosPoke() => _posPoke;
        public DeadRec GetDeadRec() => _deadRec;
        public WazaRec GetWazaRec() => _wazaRec;
        public AffCounter GetAffinityCounter() => _affCounter;
        public ActionRecorder GetActionRecorder() => _actionRecorder;
        public ActionSerialNoManager GetActionSerialNoManager() => _actionSerialNoManager;
        public TimeLimit GetTimeLimit() => _timeLimit;
        public BattleTalk GetBattleTalk() => _talk;
        public BattleFlags GetBattleFlags() => _flags;
        public BattleCounter GetBattleCounter() => _counter;
        public EscapeInfo GetEscapeInfo() => _escapeInfo;
        public ClientPublicInformation GetClientPublicInformation() => _clientPublicInformation;
        public BonusMoney GetBonusMoney() => _bonusMoney;
        public PokeIDManager GetPokeIDManager() => _pokeIDManager;
        public BattleEnvUtil GetBattleEnvUtil() => _battleEnvUtil;
        public ItemSwapRecorder GetItemSwapRecorder() => _itemSwapRecorder;

        public void SetLastExecutedWaza(in WazaParam wazaParam)
        {
            // The value is copied into the field; the caller's struct is not retained.
            _lastExecutedWaza.CopyFrom(in wazaParam);
        }

        public void SetTamaHiroiData(ushort itemNo)
        {
            // Only the first id is kept: while an id is stored, further calls are ignored. Get
            // clears only BallValid, not BallItemId, so after one hand-out later calls still
            // change nothing until _tamaHiroiData is reassigned, as Initialize and CopyFrom do.
            if (_tamaHiroiData.BallItemId == ItemNo.Null)
            {
                _tamaHiroiData.BallItemId = (ItemNo)itemNo;
                _tamaHiroiData.BallValid = true;
            }
        }

        public ushort GetTamaHiroiData()
        {
            // Reading consumes the value: after SetTamaHiroiData(5), the first call returns 5 and
            // the next returns 0.
            if (_tamaHiroiData.BallValid)
            {
                _tamaHiroiData.BallValid = false;
                return (ushort)_tamaHiroiData.BallItemId;
            }
            return 0;
        }

        public BattleRule GetRule() => _rule;
        public BattleCompetitor GetCompetitor() => _competitor;
        /// <summary>
        /// Takes effect immediately for BattleEnvUtil, which reads multi mode through
        /// IBattleEnvContext on each call.
        /// </summary>
        public void SetMultiMode(BattleMultiMode mode) => _multiMode = mode;
        public BattleMultiMode GetMultiMode() => _multiMode;

        // --- Explicit interface implementations ---

        // IBattleEnvContext
        BattleRule IBattleEnvContext.Rule => _rule;
        /// <summary>
        /// These members are reachable only through the interface types; they return the same
        /// fields as GetRule, GetMultiMode and the other getters.
        /// </summary>
        BattleMultiMode IBattleEnvContext.MultiMode => _multiMode;
        BattleCommMode IBattleEnvContext.CommMode => _commMode;
        BattleCompetitor IBattleEnvContext.Competitor => _competitor;
        PokeIDManager IBattleEnvContext.GetPokeIDManager() => _pokeIDManager;
        PosPoke IBattleEnvContext.GetPosPoke() => _posPoke;

        // IBattleTalkEnvQuery
        uint IBattleTalkEnvQuery.GetBattleTurnCount()
        {
            // The counter value is cast to uint for the talk query.
            return (uint)_counter.Get(BattleCounter.UniqueCounter.BattleTurnCount);
        }

        byte IBattleTalkEnvQuery.PokeIdToClientId(byte pokeId)
        {
            return _pokeIDManager.PokeIdToClientId(pokeId);
        }

        byte IBattleTalkEnvQuery.PokeIdToStartMemberIndex(byte pokeId)
        {
            return _pokeIDManager.PokeIdToStartMemberIndex(pokeId);
        }

        byte IBattleTalkEnvQuery.GetClientPokeId(byte clientId, uint pokeIndex)
        {
            // pokeIndex is narrowed to byte, so only its low 8 bits reach PokeIDManager; by
            // default 256 becomes 0.
            return _pokeIDManager.GetClientPokeId(clientId, (byte)pokeIndex);
        }

        int IBattleTalkEnvQuery.GetPartyAliveMemberCount(uint clientId)
        {
            var party = _pokecon.GetPartyData((byte)clientId);
            // A client with no party reports 0 living members instead of throwing.
            return party == null ? 0 : party.GetAliveMemberCount();
        }

        ushort IBattleTalkEnvQuery.GetPokeMaxHp(byte pokeId)
        {
            var unit = _pokecon.GetUnitParam(pokeId);
            // An unknown id yields 0 for both max HP and current HP, the same as a fainted unit's
            // current HP.
            return unit != null ? unit.GetMaxHP() : (ushort)0;
        }

        ushort IBattleTalkEnvQuery.GetPokeHp(byte pokeId)
        {
            var unit = _pokecon.GetUnitParam(pokeId);
            return unit != null ? unit.GetHP() : (ushort)0;
        }

        // IDaldedorContainerContext
        byte IDaldedorContainerContext.CreatePokeId(byte clientId, uint memberIndex)
        {
            // Container callbacks are forwarded to the ID manager and BattleEnvUtil, so the
            // container sees one consistent ID and position mapping.
            return _pokeIDManager.CreatePokeId(clientId, (byte)memberIndex);
        }

        IFieldStatusQuery IDaldedorContainerContext.GetFieldStatus() => _fieldStatus;

        byte IDaldedorContainerContext.GetClientPokeId(byte clientId, uint memberIndex)
        {
            return _pokeIDManager.GetClientPokeId(clientId, (byte)memberIndex);
        }

        void IDaldedorContainerContext.BtlPosToClientIdAndPosIdx(PokePosition pos, out byte clientId, out byte posIdx)
        {
            _battleEnvUtil.BtlPosToClientIdAndPosIdx(pos, out clientId, out posIdx);
        }

        // --- IBattleSerializable ---

        /// <summary>
        /// シリアライズ
        /// </summary>
        public int Serialize(byte[] buffer)
        {
            // Writes each subsystem back to back, then the BallPickupData block, 4 bytes of rule
            // and 1 byte of multi mode. The buffer must be at least GetSerializedDataSize() bytes
            // long. The return value is the number of bytes written.
            int offset = 0;

            offset += SerializeInto(_pokeIDManager, buffer, offset);
            offset += SerializeInto(_fieldStatus, buffer, offset);
            offset += SerializeInto(_pokecon, buffer, offset);
            offset += SerializeInto(_sideEffectManager, buffer, offset);
            offset += SerializeInto(_posEffectManager, buffer, offset);
            offset += SerializeInto(_eventFactorContainer, buffer, offset);
            offset += SerializeInto(_posPoke, buffer, offset);
            offset += SerializeInto(_deadRec, buffer, offset);
            offset += SerializeInto(_wazaRec, buffer, offset);
            offset += SerializeInto(_affCounter, buffer, offset);
            offset += SerializeInto(_actionRecorder, buffer, offset);
            offset += SerializeInto(_actionSerialNoManager, buffer, offset);
            offset += SerializeInto(_timeLimit, buffer, offset);
            offset += SerializeInto(_talk, buffer, offset);
            offset += SerializeInto(_flags, buffer, offset);
            offset += SerializeInto(_counter, buffer, offset);
            offset += SerializeInto(_escapeInfo, buffer, offset);
            offset += SerializeInto(_clientPublicInformation, buffer, offset);
            offset += SerializeInto(_bonusMoney, buffer, offset);
            offset += SerializeInto(_itemSwapRecorder, buffer, offset);
            // The struct is boxed into a copy when passed as the interface, which is enough here
            // because Serialize only reads it.
            offset += SerializeInto(_lastExecutedWaza, buffer, offset);

            var span = new Span<byte>(buffer, offset, BallPickupData.GetSerializedSize());
            offset += (int)_tamaHiroiData.Serialize(span);

            // BitConverter writes the int in the machine's byte order, and Deserialize reads it
            // back the same way.
            System.BitConverter.TryWriteBytes(new Span<byte>(buffer, offset, 4), (int)_rule);
            offset += 4;

            buffer[offset] = (byte)_multiMode;
            offset += 1;

            return offset;
        }

        /// <summary>
        /// デシリアライズ
        /// </summary>
        public int Deserialize(byte[] data)
        {
            // Reads the blocks in exactly the order Serialize wrote them; each subsystem reports
            // how many bytes it consumed, which advances offset to the next block.
            int offset = 0;

            // Each subsystem gets a fresh copy of the remaining bytes starting at index 0; for
            // example, with 100 bytes and offset 30, it sees a 70-byte array.
            offset += _pokeIDManager.Deserialize(SliceBuffer(data, offset));
            offset += _fieldStatus.Deserialize(SliceBuffer(data, offset));
            offset += _pokecon.Deserialize(SliceBuffer(data, offset));
            offset += _sideEffectManager.Deserialize(SliceBuffer(data, offset));
            offset += _posEffectManager.Deserialize(SliceBuffer(data, offset));
            offset += _eventFactorContainer.Deserialize(SliceBuffer(data, offset));
            offset += _posPoke.Deserialize(SliceBuffer(data, offset));
            offset += _deadRec.Deserialize(SliceBuffer(data, offset));
            offset += _wazaRec.Deserialize(SliceBuffer(data, offset));
            offset += _affCounter.Deserialize(SliceBuffer(data, offset));
            offset += _actionRecorder.Deserialize(SliceBuffer(data, offset));
            offset += _actionSerialNoManager.Deserialize(SliceBuffer(data, offset));
            offset += _timeLimit.Deserialize(SliceBuffer(data, offset));
            offset += _talk.Deserialize(SliceBuffer(data, offset));
            offset += _flags.Deserialize(SliceBuffer(data, offset));
            offset += _counter.Deserialize(SliceBuffer(data, offset));
            offset += _escapeInfo.Deserialize(SliceBuffer(data, offset));
            offset += _clientPublicInformation.Deserialize(SliceBuffer(data, offset));
            offset += _bonusMoney.Deserialize(SliceBuffer(data, offset));
            offset += _itemSwapRecorder.Deserialize(SliceBuffer(data, offset));
            offset += _lastExecutedWaza.Deserialize(SliceBuffer(data, offset));

            var ballSpan = new ReadOnlySpan<byte>(data, offset, BallPickupData.GetSerializedSize());
            offset += (int)_tamaHiroiData.Deserialize(ballSpan);

            // The rule and multi mode are restored from the tail, so the modes match the data;
            // comm mode and competitor are not part of the stream.
            _rule = (BattleRule)System.BitConverter.ToInt32(data, offset);
            offset += 4;

            _multiMode = (BattleMultiMode)data[offset];
            offset += 1;

            return offset;
        }

        /// <summary>
        /// Must equal what Serialize writes, since callers size the Serialize buffer from it. The
        /// order and the fixed 5-byte tail match Serialize.
        /// </summary>
        public int GetSerializedDataSize()
        {
            int size = 0;
            size += _pokeIDManager.GetSerializedDataSize();
            size += _fieldStatus.GetSerializedDataSize();
            size += _pokecon.GetSerializedDataSize();
            size += _sideEffectManager.GetSerializedDataSize();
            size += _posEffectManager.GetSerializedDataSize();
            size += _eventFactorContainer.GetSerializedDataSize();
            size += _posPoke.GetSerializedDataSize();
            size += _deadRec.GetSerializedDataSize();
            size += _wazaRec.GetSerializedDataSize();
            size += _affCounter.GetSerializedDataSize();
            size += _actionRecorder.GetSerializedDataSize();
            size += _actionSerialNoManager.GetSerializedDataSize();
            size += _timeLimit.GetSerializedDataSize();
            size += _talk.GetSerializedDataSize();
            size += _flags.GetSerializedDataSize();
            size += _counter.GetSerializedDataSize();
            size += _escapeInfo.GetSerializedDataSize();
            size += _clientPublicInformation.GetSerializedDataSize();
            size += _bonusMoney.GetSerializedDataSize();
            size += _itemSwapRecorder.GetSerializedDataSize();
            size += _lastExecutedWaza.GetSerializedDataSize();
            size += BallPickupData.GetSerializedSize();
            size += 4; // rule (int32)
            size += 1; // multiMode
            return size;
        }

        // --- Helpers ---

        private static int SerializeInto(BattleEngine.Daldedor.Unit.IBattleSerializable subsystem, byte[] buffer, int offset)
        {
            // A zero size writes nothing and advances nothing; the no-op event container
            // serializes this way. Otherwise the subsystem fills a temporary array, and the bytes
            // it reports as written are copied in at offset.
            int size = subsystem.GetSerializedDataSize();
            if (size == 0) return 0;

            byte[] temp = new byte[size];
            int written = subsystem.Serialize(temp);
            System.Array.Copy(temp, 0, buffer, offset, written);
            return written;
        }

        private static byte[] SliceBuffer(byte[] buffer, int offset)
        {
            // Copies from offset to the end of the buffer; an offset equal to the length gives an
            // empty array.
            byte[] result = new byte[buffer.Length - offset];
            System.Array.Copy(buffer, offset, result, 0, result.Length);
            return result;
        }

        // --- Inner types ---

        public struct SetupParam
        {
            /// <summary>
            /// Setup values read by the constructor and by Initialize; EventFactorContainer may be
            /// null.
            /// </summary>
            public BattleRule Rule;
            public BattleMultiMode MultiMode;
            public BattleCommMode CommMode;
            public BattleCompetitor Competitor;
            public IMainModuleQuery MainModuleQuery;
            public IBattleUnitFactory BattleUnitFactory;
            public IEventFactorContainer EventFactorContainer;
        }

        /// <summary>
        /// Stands in when no event container is supplied: every operation does nothing, and its
        /// zero size keeps the byte layout of the other blocks unchanged.
        /// </summary>
        private sealed class NullEventFactorContainer : IEventFactorContainer, BattleEngine.Daldedor.Unit.IBattleSerializable
        {
            public void Clear() { }

            public void CopyFrom(IEventFactorContainer src) { }

            public int Serialize(byte[] buffer) => 0;
            public int Deserialize(byte[] data) => 0;
            public int GetSerializedDataSize() => 0;
        }
    }
}
