/*
 * Maps battle positions to the Pokémon ID standing there, and remembers per ID the last position
 * it held, which survives PokeOut. Init sets the env util and the count of valid positions that
 * the client-based lookups loop over. It can also seed the field from each client's party. PokeIn,
 * PokeOut and Swap keep both tables in step. The serialize pair stores the max position and both
 * tables, but not the util.
 */
using System.IO;
using BattleEngine.Core.Types;
using BattleEngine.Daldedor.Unit;

namespace BattleEngine.Recorder
{
    /// <summary>
    /// 立ち位置ごとに場に出ているポケモンIDを記録する。
    /// ID 0 は「いない」。退場したポケモンは最後にいた位置を覚えておく。
    /// </summary>
    public class PosPoke : IBattleSerializable
    {
        /// <summary>
        /// PokePosition.Null doubles as the table size and the "no position" value, so real
        /// positions run from 0 to Null − 1.
        /// </summary>
        private const int PosCount = (int)PokePosition.Null;
        private const int PokeIdCount = 256;

        private IBattleEnvUtil _util;
        /// <summary>
        /// Until Init sets these, the client-based methods have no util to call and loop over every
        /// position.
        /// </summary>
        private PokePosition _maxPos = PokePosition.Null;
        private readonly byte[] _existPokeId = new byte[PosCount];
        private readonly PokePosition[] _lastPos = new PokePosition[PokeIdCount];

        public PosPoke()
        {
            Clear();
        }

        /// <summary>
        /// 初期化。maxPos は有効位置数。pokeCon を渡すと各クライアントの先頭メンバーを配置する。
        /// </summary>
        public void Init(IBattleEnvUtil util, PokePosition maxPos, Daldedor.Party.DaldedorContainer pokeCon)
        {
            _util = util;
            _maxPos = maxPos;
            Clear();
            if (pokeCon == null) return;
            // Slot posIdx of each client takes party member posIdx, so a client's first members
            // fill its positions in order. Missing or fainted members leave the slot empty.
            for (byte pos = 0; pos < (byte)_maxPos; pos++)
            {
                _util.BtlPosToClientIdAndPosIdx((PokePosition)pos, out byte clientId, out byte posIdx);
                var party = pokeCon.GetPartyData(clientId);
                var unit = party?.GetMemberData(posIdx);
                if (unit != null && !unit.IsDead())
                    PokeIn((PokePosition)pos, unit.GetID());
            }
        }

        private void Clear()
        {
            System.Array.Clear(_existPokeId);
            for (int i = 0; i < _lastPos.Length; i++) _lastPos[i] = PokePosition.Null;
        }

        /// <summary>ポケモンを位置に入場させる</summary>
        public void PokeIn(PokePosition pos, byte pokeId)
        {
            // Out-of-range positions are ignored. Other positions holding the same ID are not
            // cleared, so placing an ID twice leaves it in both.
            if ((byte)pos >= PosCount) return;
            _existPokeId[(byte)pos] = pokeId;
            _lastPos[pokeId] = pos;
        }

        /// <summary>クライアントの posIdx 番目の位置にポケモンを入場させる</summary>
        public void PokeIn(byte clientId, byte posIdx, byte pokeId)
        {
            for (byte pos = 0; pos < (byte)_maxPos; pos++)
            {
                _util.BtlPosToClientIdAndPosIdx((PokePosition)pos, out byte cid, out byte idx);
                if (cid == clientId && idx == posIdx)
                {
                    PokeIn((PokePosition)pos, pokeId);
                    return;
                }
            }
        }

        /// <summary>ポケモンを退場させる（最後の位置は残る）</summary>
        public void PokeOut(byte pokeId)
        {
            for (int pos = 0; pos < PosCount; pos++)
            {
                // Clears every position holding the ID and skips ID 0, so empty slots are never
                // touched; _lastPos keeps the old position.
                if (_existPokeId[pos] == pokeId && pokeId != 0)
                    _existPokeId[pos] = 0;
            }
        }

        /// <summary>2つの位置のポケモンを入れ替える</summary>
        public void Swap(PokePosition pos1, PokePosition pos2)
        {
            byte id1 = _existPokeId[(byte)pos1];
            byte id2 = _existPokeId[(byte)pos2];
            _existPokeId[(byte)pos1] = id2;
            _existPokeId[(byte)pos2] = id1;
            // Empty positions swap too, but only real IDs get their last position updated.
            if (id1 != 0) _lastPos[id1] = pos2;
            if (id2 != 0) _lastPos[id2] = pos1;
        }

        public void CopyFrom(PosPoke src)
        {
            _util = src._util;
            _maxPos = src._maxPos;
            System.Array.Copy(src._existPokeId, _existPokeId, PosCount);
            System.Array.Copy(src._lastPos, _lastPos, PokeIdCount);
        }

        /// <summary>位置にいるポケモンID（いなければ 0）</summary>
        public byte GetExistPokeId(PokePosition pos)
        {
            return (byte)pos < PosCount ? _existPokeId[(byte)pos] : (byte)0;
        }

        /// <summary>ポケモンが場にいる位置（いなければ Null）</summary>
        public PokePosition GetPokeExistPos(uint pokeId)
        {
            if (pokeId == 0) return PokePosition.Null;
            // Scans the whole table, not just up to _maxPos, and returns the lowest position
            // holding the ID; ID 0 is rejected first because it marks empty slots.
            for (int pos = 0; pos < PosCount; pos++)
            {
                if (_existPokeId[pos] == pokeId) return (PokePosition)pos;
            }
            return PokePosition.Null;
        }

        /// <summary>ポケモンが最後にいた位置（退場後も返す）</summary>
        public PokePosition GetPokeLastPos(uint pokeId) => pokeId < PokeIdCount ? _lastPos[pokeId] : PokePosition.Null;

        public bool IsExist(uint pokeId) => GetPokeExistPos(pokeId) != PokePosition.Null;

        /// <summary>ポケモンが前衛の位置にいるか</summary>
        public bool IsExistFrontPos(IBattleEnvUtil util, uint pokeId)
        {
            PokePosition pos = GetPokeExistPos(pokeId);
            return pos != PokePosition.Null && util.IsFrontPos(pos);
        }

        /// <summary>クライアントが受け持つ空き位置を buf に書き、その数を返す</summary>
        public byte GetClientEmptyPos(byte clientId, PokePosition[] buf)
        {
            byte count = 0;
            for (byte pos = 0; pos < (byte)_maxPos; pos++)
            {
                if (_existPokeId[pos] != 0) continue;
                if (_util.BtlPosToClientId((PokePosition)pos) != clientId) continue;
                // Counts every empty position of the client but writes only as many as buf holds.
                // Example: two empty slots with a one-element buf write buf[0] and return 2. A
                // null buf just counts.
                if (buf != null && count < buf.Length) buf[count] = (PokePosition)pos;
                count++;
            }
            return count;
        }

        public byte GetClientEmptyPosCount(byte clientId) => GetClientEmptyPos(clientId, null);

        public int Serialize(byte[] buffer)
        {
            using var ms = new MemoryStream(buffer);
            using var w = new BinaryWriter(ms);
            w.Write((byte)_maxPos);
            w.Write(_existPokeId);
            // The layout is 1 byte for _maxPos, one byte per position, then 256 last-position
            // bytes, as GetSerializedDataSize states.
            foreach (var pos in _lastPos) w.Write((byte)pos);
            return (int)ms.Position;
        }

        public int Deserialize(byte[] data)
        {
            using var ms = new MemoryStream(data);
            using var r = new BinaryReader(ms);
            _maxPos = (PokePosition)r.ReadByte();
            r.Read(_existPokeId, 0, PosCount);
            for (int i = 0; i < PokeIdCount; i++) _lastPos[i] = (PokePosition)r.ReadByte();
            return (int)ms.Position;
        }

        public int GetSerializedDataSize() => 1 + PosCount + PokeIdCount;
    }
}
