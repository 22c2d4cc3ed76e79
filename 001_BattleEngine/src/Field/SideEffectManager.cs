/*
 * Keeps a SideEffectStatus for every pair of side and side effect. Each status is built knowing
 * its effect kind, so it can apply that effect's stacking limit. The grid is created once and then
 * reset, copied, swapped or serialized in place. Serialization writes side by side and effect by
 * effect, the same order Deserialize reads.
 */
using System.IO;
using BattleEngine.Core.Types;
using BattleEngine.Daldedor.Unit;

namespace BattleEngine.Field
{
    /// <summary>
    /// 両サイドのサイド効果の状態をまとめて持つ。
    /// </summary>
    public class SideEffectManager : IBattleSerializable
    {
        private const int SideCount = (int)BattleSide.SideCount;
        private readonly SideEffectStatus[,] _status = new SideEffectStatus[SideCount, (int)BtlSideEffect.Max];

        public SideEffectManager()
        {
            for (int s = 0; s < SideCount; s++)
                for (int e = 0; e < (int)BtlSideEffect.Max; e++)
                    _status[s, e] = new SideEffectStatus((BtlSideEffect)e);
        }

        /// <summary>サイドと効果の状態（範囲外なら null）</summary>
        public SideEffectStatus GetSideEffectStatus(BattleSide side, BtlSideEffect sideEffect)
        {
            // An out-of-range side or effect returns null.
            if ((int)side >= SideCount || sideEffect >= BtlSideEffect.Max) return null;
            return _status[(int)side, (int)sideEffect];
        }

        public void RemoveAllSideEffect()
        {
            // Every cell is reset whether active or not; RemoveEffect just returns false for the
            // empty ones.
            foreach (var st in _status) st.RemoveEffect();
        }

        /// <summary>2つのサイドの効果を入れ替える（コートチェンジ）</summary>
        public void Swap(BattleSide side1, BattleSide side2, BtlSideEffect sideEffect)
        {
            // The temporary status uses the same effect kind; if either side is out of range,
            // nothing is swapped. CopyFrom moves the count, the continuation and the turn count,
            // so stacks and elapsed turns change sides together with the effect.
            var tmp = new SideEffectStatus(sideEffect);
            var st1 = GetSideEffectStatus(side1, sideEffect);
            var st2 = GetSideEffectStatus(side2, sideEffect);
            if (st1 == null || st2 == null) return;
            tmp.CopyFrom(st1);
            st1.CopyFrom(st2);
            st2.CopyFrom(tmp);
        }

        public void CopyFrom(SideEffectManager src)
        {
            for (int s = 0; s < SideCount; s++)
                for (int e = 0; e < (int)BtlSideEffect.Max; e++)
                    _status[s, e].CopyFrom(src._status[s, e]);
        }

        public int Serialize(byte[] buffer)
        {
            using var ms = new MemoryStream(buffer);
            using var w = new BinaryWriter(ms);
            foreach (var st in _status) st.Write(w);
            return (int)ms.Position;
        }

        public int Deserialize(byte[] data)
        {
            using var ms = new MemoryStream(data);
            using var r = new BinaryReader(ms);
            for (int s = 0; s < SideCount; s++)
                for (int e = 0; e < (int)BtlSideEffect.Max; e++)
                    _status[s, e].Read(r);
            return (int)ms.Position;
        }

        /// <summary>
        /// 17 bytes per cell times the number of cells.
        /// </summary>
        public int GetSerializedDataSize() => _status.Length * SideEffectStatus.SerializedSize;
    }
}
