/*
 * Holds one registered effect for the event system: its handler table, the keys that place it in
 * call order, its owner identifiers and a small block of integer work slots that handlers keep
 * state in. Flags put it to sleep and wake it, mark it removed, tag it as a temporary item, or
 * detach it from its owner as an isolated factor. The container sorts factors by priority and
 * sub-priority, and the handler list skips sleeping factors. Cloning and SetState let a saved copy
 * be rebuilt with the same runtime state.
 */
using static BattleEngine.Event.ConstantValuesEvent;

namespace BattleEngine.Event
{
    /// <summary>
    /// イベントファクター：ハンドラテーブルを持ち、イベントシステムに登録される1つの効果
    /// (技・位置・サイド・場・特性・道具)
    /// </summary>
    public sealed class EventFactor
    {
        /// <summary>
        /// This is the current type. It starts equal to _registeredType and only ever changes to
        /// Isolate, through ConvertForIsolate or SetState.
        /// </summary>
        private EventFactorType _factorType;
        private readonly EventFactorType _registeredType;
        private readonly ushort _subId;
        private readonly EventPriority _priority;
        private readonly uint _subPriority;
        private readonly uint _dependId;
        private readonly EventHandlerTable[] _handlerTable;
        private readonly byte _numHandlers;
        /// <summary>
        /// Each factor has eight int slots (EVENT_HANDLER_WORK_ELEMS). An index outside 0..7 throws
        /// IndexOutOfRangeException in the work accessors below.
        /// </summary>
        private readonly int[] _work = new int[EVENT_HANDLER_WORK_ELEMS];
        private bool _isSleep;
        private bool _isRemoved;
        private bool _isTmpItem;
        private bool _isIsolate;
        private SkipCheckHandlerID _skipCheckHandler = SkipCheckHandlerID.Invalid;

        public EventFactor(EventFactorType factorType, ushort subId, EventPriority priority, uint subPriority,
            uint dependId, EventHandlerTable[] handlerTable, byte numHandlers)
        {
            _factorType = factorType;
            _registeredType = factorType;
            _subId = subId;
            _priority = priority;
            _subPriority = subPriority;
            _dependId = dependId;
            _handlerTable = handlerTable;
            // A count larger than the table would read past its end, so the table length bounds it.
            _numHandlers = (byte)System.Math.Min(numHandlers, handlerTable.Length);
        }

        public EventFactorType GetFactorType() => _factorType;
        /// <summary>登録時の種類 (Isolate に変わった後も残る)</summary>
        public EventFactorType GetRegisteredType() => _registeredType;
        public ushort GetSubID() => _subId;
        public EventPriority GetPriority() => _priority;
        public uint GetSubPriority() => _subPriority;
        public uint GetDependID() => _dependId;
        public EventHandlerTable[] GetHandlerTable() => _handlerTable;
        public byte GetNumHandlers() => _numHandlers;

        public int GetWorkValue(int index) => _work[index];
        public void SetWorkValue(int index, int value) => _work[index] = value;
        public void ClearWork() => System.Array.Clear(_work);

        /// <summary>ハンドラ呼び出しを止める。既に止まっていれば false</summary>
        public bool Sleep()
        {
            // Returning false on a repeated call lets the caller tell whether this call is the one
            // that actually put the factor to sleep.
            if (_isSleep) return false;
            _isSleep = true;
            return true;
        }

        /// <summary>ハンドラ呼び出しを再開する。止まっていなければ false</summary>
        public bool Wake()
        {
            if (!_isSleep) return false;
            _isSleep = false;
            return true;
        }

        public bool IsSleep() => _isSleep;

        /// <summary>削除済み (呼び出し中のイベントでも以降は呼ばれない)</summary>
        public bool IsRemoved() => _isRemoved;
        internal void MarkRemoved() => _isRemoved = true;

        /// <summary>一時的に登録された道具のファクター</summary>
        public void SetTmpItemFlag() => _isTmpItem = true;
        public bool IsTmpItem() => _isTmpItem;

        /// <summary>
        /// 持ち主から切り離す：種類を Isolate に変えるので持ち主の検索・削除では見つからなくなり、
        /// ハンドラは RemoveIsolateFactors までそのまま呼ばれ続ける
        /// </summary>
        public void ConvertForIsolate()
        {
            _factorType = EventFactorType.Isolate;
            _isIsolate = true;
        }

        public bool IsIsolateMode() => _isIsolate;

        public void AttachSkipCheckHandler(SkipCheckHandlerID id) => _skipCheckHandler = id;
        public void DetachSkipCheckHandler() => _skipCheckHandler = SkipCheckHandlerID.Invalid;
        public SkipCheckHandlerID GetSkipCheckHandler() => _skipCheckHandler;

        internal EventFactor CloneFactor()
        {
            // The copy is built from the registered type so it keeps its original identity, and
            // the current type is then overwritten so an isolated factor stays isolated.
            // _isRemoved is not carried over, so the copy starts live. The same handler table
            // array reference is passed, so the copy shares it.
            var copy = new EventFactor(_registeredType, _subId, _priority, _subPriority, _dependId, _handlerTable, _numHandlers)
            {
                _factorType = _factorType,
                _isSleep = _isSleep,
                _isTmpItem = _isTmpItem,
                _isIsolate = _isIsolate,
                _skipCheckHandler = _skipCheckHandler,
            };
            System.Array.Copy(_work, copy._work, _work.Length);
            return copy;
        }

        internal void SetState(bool isSleep, bool isTmpItem, bool isIsolate, SkipCheckHandlerID skipCheck)
        {
            // A false isIsolate leaves the type the constructor set, which is the registered type.
            // Restoring state can therefore move a factor into Isolate but never back out.
            if (isIsolate) _factorType = EventFactorType.Isolate;
            _isSleep = isSleep;
            _isTmpItem = isTmpItem;
            _isIsolate = isIsolate;
            _skipCheckHandler = skipCheck;
        }
    }
}
