/*
 * Keeps a rolling log of up to 256 move uses in the order they happened, each with its turn
 * number, user ID and an effective flag. Add appends and drops the oldest entry when full.
 * SetEffectiveLast marks only the newest entry, so it has to follow the Add it belongs to. The
 * queries filter by turn and move.
 */
using System.Collections.Generic;
using System.IO;
using BattleEngine.Core.Types;
using BattleEngine.Daldedor.Unit;

namespace BattleEngine.Recorder
{
    /// <summary>
    /// 使われたワザをターン番号とともに順に記録する。
    /// SetEffectiveLast で直前の記録を「効果があった」とする。
    /// </summary>
    public class WazaRec : IBattleSerializable
    {
        private const int RecordMax = 256;

        private struct Record
        {
            public WazaNo Waza;
            public uint Turn;
            public byte PokeId;
            public bool Effective;
        }

        private readonly List<Record> _records = new();

        public void Init()
        {
            _records.Clear();
        }

        /// <summary>ワザ使用を記録する（上限を超えたら古いものから捨てる）</summary>
        public void Add(WazaNo waza, uint turn, byte pokeId)
        {
            // Removing index 0 shifts the whole list. This keeps oldest-first order, so
            // SetEffectiveLast and the backward search still find the newest entry at the end.
            if (_records.Count >= RecordMax) _records.RemoveAt(0);
            _records.Add(new Record { Waza = waza, Turn = turn, PokeId = pokeId, Effective = false });
        }

        /// <summary>最後に記録したワザを「効果があった」とする</summary>
        public void SetEffectiveLast()
        {
            if (_records.Count == 0) return;
            // Record is a struct, so the indexer returns a copy. The modified copy has to be
            // written back or the flag is lost.
            var rec = _records[_records.Count - 1];
            rec.Effective = true;
            _records[_records.Count - 1] = rec;
        }

        /// <summary>指定ターンにそのワザが使われた回数</summary>
        public int GetUsedWazaCount(WazaNo waza, long turn)
        {
            int count = 0;
            foreach (var rec in _records)
            {
                // turn is a long compared with the uint Turn, so a negative turn matches nothing.
                if (rec.Turn == turn && rec.Waza == waza) count++;
            }
            return count;
        }

        public bool IsUsedWaza(WazaNo waza, long turn) => GetUsedWazaCount(waza, turn) > 0;

        /// <summary>指定ターンに最後に効果のあったワザ（なければ Null）</summary>
        public WazaNo GetPrevEffectiveWaza(long turn)
        {
            // Walks from the end, so the latest effective use in that turn wins.
            for (int i = _records.Count - 1; i >= 0; i--)
            {
                if (_records[i].Turn == turn && _records[i].Effective) return _records[i].Waza;
            }
            return WazaNo.Null;
        }

        public void CopyFrom(WazaRec src)
        {
            _records.Clear();
            _records.AddRange(src._records);
        }

        public int Serialize(byte[] buffer)
        {
            using var ms = new MemoryStream(buffer);
            using var w = new BinaryWriter(ms);
            // Each record is 2 + 4 + 1 + 1 = 8 bytes after a 4-byte count. Three records take 28
            // bytes, as GetSerializedDataSize gives.
            w.Write(_records.Count);
            foreach (var rec in _records)
            {
                w.Write((ushort)rec.Waza);
                w.Write(rec.Turn);
                w.Write(rec.PokeId);
                w.Write(rec.Effective);
            }
            return (int)ms.Position;
        }

        public int Deserialize(byte[] data)
        {
            using var ms = new MemoryStream(data);
            using var r = new BinaryReader(ms);
            int count = r.ReadInt32();
            _records.Clear();
            for (int i = 0; i < count; i++)
            {
                _records.Add(new Record
                {
                    Waza = (WazaNo)r.ReadUInt16(),
                    Turn = r.ReadUInt32(),
                    PokeId = r.ReadByte(),
                    Effective = r.ReadBoolean(),
                });
            }
            return (int)ms.Position;
        }

        public int GetSerializedDataSize() => 4 + _records.Count * 8;
    }
}
