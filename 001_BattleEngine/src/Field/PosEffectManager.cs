/*
 * Keeps a PosEffectStatus for every pair of position and position effect. The statuses are created
 * once in the constructor and then reset, copied and serialized in place.
 */
using System.IO;
using BattleEngine.Core.Types;
using BattleEngine.Daldedor.Unit;

namespace BattleEngine.Field
{
    /// <summary>
    /// 全位置の位置効果の状態をまとめて持つ。
    /// </summary>
    public class PosEffectManager : IBattleSerializable
    {
        /// <summary>
        /// Counts the PokePosition values that come before Null.
        /// </summary>
        private const int PosCount = (int)PokePosition.Null;
        private readonly PosEffectStatus[,] _status = new PosEffectStatus[PosCount, (int)BtlPosEffect.Max];

        public PosEffectManager()
        {
            for (int p = 0; p < PosCount; p++)
                for (int e = 0; e < (int)BtlPosEffect.Max; e++)
                    _status[p, e] = new PosEffectStatus();
        }

        /// <summary>位置と効果の状態（範囲外なら null）</summary>
        public PosEffectStatus GetPosEffectStatus(PokePosition pos, BtlPosEffect effect)
        {
            // An out-of-range position or effect returns null, so callers must check the result
            // before using it.
            if ((int)pos >= PosCount || effect >= BtlPosEffect.Max) return null;
            return _status[(int)pos, (int)effect];
        }

        public void RemoveAllPosEffect()
        {
            foreach (var st in _status) st.RemoveEffect();
        }

        public void CopyFrom(PosEffectManager src)
        {
            for (int p = 0; p < PosCount; p++)
                for (int e = 0; e < (int)BtlPosEffect.Max; e++)
                    _status[p, e].CopyFrom(src._status[p, e]);
        }

        public int Serialize(byte[] buffer)
        {
            using var ms = new MemoryStream(buffer);
            using var w = new BinaryWriter(ms);
            // foreach walks the 2D array row by row, position first and then effect, which is the
            // same order the nested loops in Deserialize read back.
            foreach (var st in _status) st.Write(w);
            return (int)ms.Position;
        }

        public int Deserialize(byte[] data)
        {
            using var ms = new MemoryStream(data);
            using var r = new BinaryReader(ms);
            for (int p = 0; p < PosCount; p++)
                for (int e = 0; e < (int)BtlPosEffect.Max; e++)
                    _status[p, e].Read(r);
            return (int)ms.Position;
        }

        /// <summary>
        /// Each status takes a fixed PosEffectStatus.SerializedSize bytes, so the total is that
        /// size times the number of cells.
        /// </summary>
        public int GetSerializedDataSize() => _status.Length * PosEffectStatus.SerializedSize;
    }
}
