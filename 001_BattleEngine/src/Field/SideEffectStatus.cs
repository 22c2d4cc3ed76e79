/*
 * Tracks one side effect as a stack count, plus the continuation and elapsed turns of its first
 * layer; zero stacks means inactive.
 */
using BattleEngine.Daldedor.Status;

namespace BattleEngine.Field
{
    /// <summary>
    /// 1サイドの1効果（リフレクター・まきびし等）の状態：重ねがけ数、継続条件、経過ターン。
    /// </summary>
    public class SideEffectStatus
    {
        private readonly BtlSideEffect _effect;
        private uint _addCount;
        private SickCont _cont = SickCont.MakeNull();
        private byte _turnCount;

        public SideEffectStatus(BtlSideEffect effect)
        {
            _effect = effect;
        }

        /// <summary>効果を重ねる。上限に達していれば失敗する</summary>
        public bool AddEffect(SickCont cont)
        {
            // Stacks up to the effect's limit: with a limit of 3, the first three calls succeed
            // and the fourth fails. Only the first layer stores the continuation and resets the
            // turn count; later layers just raise the count.
            if (_addCount >= SideEffectHelper.GetMaxAddCount(_effect)) return false;
            if (_addCount == 0)
            {
                _cont = cont;
                _turnCount = 0;
            }
            _addCount++;
            return true;
        }

        public bool RemoveEffect()
        {
            if (_addCount == 0) return false;
            _addCount = 0;
            _cont = SickCont.MakeNull();
            _turnCount = 0;
            return true;
        }

        public void IncTurnCount()
        {
            // Counts only while active, and stops at 255.
            if (_addCount > 0 && _turnCount < byte.MaxValue) _turnCount++;
        }

        /// <summary>ターン制限つきの効果が継続ターンを使い切ったか</summary>
        public bool IsTurnPassed()
        {
            if (_addCount == 0) return false;
            // Only Turn and PokeTurn continuations can run out; other kinds stay until they are
            // removed.
            if (_cont.Type != SickContType.Turn && _cont.Type != SickContType.PokeTurn) return false;
            return _turnCount >= _cont.GetTurnMax();
        }

        public bool IsEffective() => _addCount > 0;
        public uint GetAddCount() => _addCount;
        public SickCont GetContParam() => _cont;
        public byte GetTurnCount() => _turnCount;

        public void CopyFrom(SideEffectStatus src)
        {
            // _effect is readonly and not copied, so the destination keeps its own effect kind.
            _addCount = src._addCount;
            _cont = src._cont;
            _turnCount = src._turnCount;
        }

        internal void Write(System.IO.BinaryWriter w)
        {
            w.Write(_addCount);
            _cont.Split32(out uint high, out uint low, out uint cause);
            w.Write(high);
            w.Write(low);
            w.Write(cause);
            w.Write(_turnCount);
        }

        internal void Read(System.IO.BinaryReader r)
        {
            _addCount = r.ReadUInt32();
            uint high = r.ReadUInt32(), low = r.ReadUInt32(), cause = r.ReadUInt32();
            _cont = SickCont.FromSplit32(high, low, cause);
            _turnCount = r.ReadByte();
        }

        /// <summary>
        /// 4 bytes for the count, 12 for the continuation and 1 for the turn count.
        /// </summary>
        internal const int SerializedSize = 17;
    }
}
