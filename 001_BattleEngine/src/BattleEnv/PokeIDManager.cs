/*
 * Hands out sequential byte ids starting at 1 and maps each to the client id and party index given
 * at creation. It answers lookups in both directions. Id 0 means invalid. An unknown id maps to
 * index 6 and client 0. The counter and the map are copied and serialized together, with a 12-byte
 * header followed by 8 bytes per entry.
 */
using System.Collections.Generic;

namespace BattleEngine.BattleEnv
{
    using BattleEngine.Daldedor.Unit;

    /// <summary>
    /// 戦闘で出たポケモンごとにユニークなIDを持たせる
    /// </summary>
    public class PokeIDManager : IBattleSerializable
    {
        // ---- private ----
        private const byte PokeIdInvalid = 0;
        /// <summary>
        /// Holds the last id issued. It is 0 after Init, so the first CreatePokeId returns 1.
        /// </summary>
        private byte _pokeIdCounter;

        private struct Unit
        {
            public byte ClientId;
            public byte PokeIndex;
        }

        /// <summary>
        /// Keyed by poke id.
        /// </summary>
        private readonly Dictionary<byte, Unit> _unitTable = new();

        public PokeIDManager()
        {
            Init();
        }

        public void Init()
        {
            _pokeIdCounter = 0;
            _unitTable.Clear();
        }

        /// <summary>
        /// IDを生成する
        /// </summary>
        public byte CreatePokeId(byte clientId, byte pokeIndex)
        {
            // Incrementing first makes ids start at 1. Calling again with the same client and
            // index creates a second id rather than reusing the first.
            _pokeIdCounter++;
            byte id = _pokeIdCounter;
            _unitTable[id] = new Unit { ClientId = clientId, PokeIndex = pokeIndex };
            return id;
        }

        public byte GetClientPokeId(byte clientId, byte pokeIndex)
        {
            // The reverse lookup scans every entry and returns 0 when nothing matches.
            foreach (var kvp in _unitTable)
            {
                if (kvp.Value.ClientId == clientId && kvp.Value.PokeIndex == pokeIndex)
                    return kvp.Key;
            }
            return PokeIdInvalid;
        }

        public byte PokeIdToStartMemberIndex(byte pokeId)
        {
            if (_unitTable.TryGetValue(pokeId, out var unit)) return unit.PokeIndex;
            // An unknown id yields 6 instead of a stored index.
            return 6;
        }

        public byte PokeIdToClientId(byte pokeId)
        {
            if (_unitTable.TryGetValue(pokeId, out var unit)) return unit.ClientId;
            return 0;
        }

        public void CopyFrom(PokeIDManager src)
        {
            _pokeIdCounter = src._pokeIdCounter;
            // Clearing first means entries missing from src do not survive the copy.
            _unitTable.Clear();
            foreach (var kvp in src._unitTable)
                _unitTable[kvp.Key] = kvp.Value;
        }

        // Serialize layout:
        //   int64 _unitTableCount (unit table entry count)
        //   u32   _pokeIdCounter
        //   For each unit: u32 key(pokeId), u8 clientId, u8 pokeIndex, u16 padding
        public int Serialize(byte[] buffer)
        {
            using var ms = new System.IO.MemoryStream(buffer);
            using var w = new System.IO.BinaryWriter(ms);
            // The entry count is written as 64 bits and the counter widened to 32 bits to fit this
            // layout.
            w.Write((long)_unitTable.Count);
            w.Write((uint)_pokeIdCounter);
            foreach (var kvp in _unitTable)
            {
                w.Write((uint)kvp.Key);
                w.Write(kvp.Value.ClientId);
                w.Write(kvp.Value.PokeIndex);
                w.Write((ushort)0); // padding
            }
            return (int)ms.Position;
        }

        public int Deserialize(byte[] data)
        {
            using var ms = new System.IO.MemoryStream(data);
            using var r = new System.IO.BinaryReader(ms);
            long count = r.ReadInt64();
            // The counter is narrowed back to a byte.
            _pokeIdCounter = (byte)r.ReadUInt32();
            _unitTable.Clear();
            for (long i = 0; i < count; i++)
            {
                // Keys are written as uint but were bytes, so narrowing restores them.
                byte key = (byte)r.ReadUInt32();
                byte clientId = r.ReadByte();
                byte pokeIndex = r.ReadByte();
                r.ReadUInt16(); // padding
                // Indexer assignment means a repeated key keeps its last values.
                _unitTable[key] = new Unit { ClientId = clientId, PokeIndex = pokeIndex };
            }
            return (int)ms.Position;
        }

        /// <summary>
        /// Grows with the map: for 3 entries, 8 + 4 + 3×8 = 36 bytes.
        /// </summary>
        public int GetSerializedDataSize() => 8 + 4 + _unitTable.Count * 8;
    }
}
