/*
 * Records which Pokémon fainted in the current and previous turn, with a per-entry flag for
 * whether experience was checked. It also keeps a list of Pokémon revived during this turn. Add
 * and Relive act only on turn 0. StartTurn ages turn 0 into turn 1 and empties both turn 0 and the
 * revival list. IsRelivedPokePuttableEmptyPos combines the revival list with a caller-supplied
 * count of empty positions per client.
 */
using System;
using System.IO;
using BattleEngine.Daldedor.Unit;

namespace BattleEngine.Recorder
{
    /// <summary>
    /// DeadRec の記録ターン指定。0 が今のターン、1 が前のターン。
    /// </summary>
    public static class PlayerType
    {
        public const byte Player = 0;
    }

    /// <summary>
    /// ターンごとに倒れたポケモンを記録する。
    /// turn 0 が今のターン、turn 1 が前のターン（StartTurn で1つずつずれる）。
    /// </summary>
    public class DeadRec : IBattleSerializable
    {
        private const int TurnMax = 2;
        private const int PokeMax = 24;

        /// <summary>
        /// A struct held in an array, so code that changes Count reaches it through a ref local;
        /// working on a copy would lose the update.
        /// </summary>
        private struct TurnRecord
        {
            public byte Count;
            public byte[] PokeId;
            public bool[] ExpChecked;
        }

        private readonly IBattleEnvUtil _util;
        private readonly TurnRecord[] _record = new TurnRecord[TurnMax];
        /// <summary>このターン中に復活したポケモン（空き位置に出せる）</summary>
        private readonly byte[] _relived = new byte[PokeMax];
        private byte _relivedCount;

        public DeadRec(IBattleEnvUtil util)
        {
            _util = util;
            for (int t = 0; t < TurnMax; t++)
            {
                _record[t].PokeId = new byte[PokeMax];
                _record[t].ExpChecked = new bool[PokeMax];
            }
        }

        public void Init()
        {
            for (int t = 0; t < TurnMax; t++) ClearTurn(t);
            _relivedCount = 0;
        }

        private void ClearTurn(int t)
        {
            _record[t].Count = 0;
            Array.Clear(_record[t].PokeId);
            Array.Clear(_record[t].ExpChecked);
        }

        /// <summary>ターン開始：記録を1ターン古くする</summary>
        public void StartTurn()
        {
            // With TurnMax 2 this runs once. It copies arrays element by element, so each turn
            // keeps its own storage before turn 0 is cleared.
            for (int t = TurnMax - 1; t > 0; t--)
            {
                _record[t].Count = _record[t - 1].Count;
                Array.Copy(_record[t - 1].PokeId, _record[t].PokeId, PokeMax);
                Array.Copy(_record[t - 1].ExpChecked, _record[t].ExpChecked, PokeMax);
            }
            ClearTurn(0);
            _relivedCount = 0;
        }

        public void Add(byte pokeId)
        {
            // Entries past 24 in one turn are dropped silently. The same ID can be added twice,
            // since no duplicate check is made.
            ref TurnRecord rec = ref _record[0];
            if (rec.Count < PokeMax)
            {
                rec.PokeId[rec.Count] = pokeId;
                rec.ExpChecked[rec.Count] = false;
                rec.Count++;
            }
        }

        /// <summary>
        /// Turns beyond the two-turn window report 0 rather than throwing.
        /// </summary>
        public byte GetCount(byte turn) => turn < TurnMax ? _record[turn].Count : (byte)0;

        /// <summary>
        /// No range check here: turn must be 0 or 1 and idx below GetCount(turn). A larger idx
        /// reads leftover or zero slots.
        /// </summary>
        public byte GetPokeId(byte turn, byte idx) => _record[turn].PokeId[idx];

        public bool GetExpCheckedFlag(byte turn, byte idx) => _record[turn].ExpChecked[idx];

        public void SetExpCheckedFlag(byte turn, byte idx) => _record[turn].ExpChecked[idx] = true;

        /// <summary>今のターンに倒れたと記録済みか</summary>
        public bool IsDeadNow(byte pokeId)
        {
            ref TurnRecord rec = ref _record[0];
            for (int i = 0; i < rec.Count; i++)
            {
                if (rec.PokeId[i] == pokeId) return true;
            }
            return false;
        }

        /// <summary>復活：今のターンの記録から外し、空き位置に出せるポケモンとして覚える</summary>
        public void Relive(byte pokeId)
        {
            ref TurnRecord rec = ref _record[0];
            // Example: turn 0 holds [5, 9, 12]; Relive(9) shifts 12 left, leaving [5, 12] with
            // Count 2, and 9 joins _relived.
            for (int i = 0; i < rec.Count; i++)
            {
                if (rec.PokeId[i] != pokeId) continue;
                for (int j = i; j < rec.Count - 1; j++)
                {
                    rec.PokeId[j] = rec.PokeId[j + 1];
                    rec.ExpChecked[j] = rec.ExpChecked[j + 1];
                }
                rec.Count--;
                break;
            }
            // Added to the revival list whether or not it was found in turn 0. Only the first
            // matching entry is removed.
            if (_relivedCount < PokeMax) _relived[_relivedCount++] = pokeId;
        }

        /// <summary>復活したポケモンのクライアントに空き位置があるか</summary>
        public bool IsRelivedPokePuttableEmptyPos(Func<byte, byte> getClientEmptyPosCount)
        {
            // Returns true as soon as one revived Pokémon's client reports at least one empty
            // position. PosPoke.GetClientEmptyPosCount has the matching Func shape.
            for (int i = 0; i < _relivedCount; i++)
            {
                byte clientId = _util.PokeIdToClientId(_relived[i]);
                if (getClientEmptyPosCount(clientId) > 0) return true;
            }
            return false;
        }

        public void CopyFrom(DeadRec src)
        {
            // Copies contents into this instance's own arrays, so the two recorders never share
            // storage; _util stays as constructed.
            for (int t = 0; t < TurnMax; t++)
            {
                _record[t].Count = src._record[t].Count;
                Array.Copy(src._record[t].PokeId, _record[t].PokeId, PokeMax);
                Array.Copy(src._record[t].ExpChecked, _record[t].ExpChecked, PokeMax);
            }
            Array.Copy(src._relived, _relived, PokeMax);
            _relivedCount = src._relivedCount;
        }

        public int Serialize(byte[] buffer)
        {
            using var ms = new MemoryStream(buffer);
            using var w = new BinaryWriter(ms);
            // Each turn is 1 count byte, 24 ID bytes and 24 one-byte bools. That gives 2 × 49 + 1
            // + 24 = 123 bytes in all, matching GetSerializedDataSize.
            for (int t = 0; t < TurnMax; t++)
            {
                w.Write(_record[t].Count);
                w.Write(_record[t].PokeId);
                foreach (var f in _record[t].ExpChecked) w.Write(f);
            }
            w.Write(_relivedCount);
            w.Write(_relived);
            return (int)ms.Position;
        }

        public int Deserialize(byte[] data)
        {
            using var ms = new MemoryStream(data);
            using var r = new BinaryReader(ms);
            for (int t = 0; t < TurnMax; t++)
            {
                _record[t].Count = r.ReadByte();
                r.Read(_record[t].PokeId, 0, PokeMax);
                for (int i = 0; i < PokeMax; i++) _record[t].ExpChecked[i] = r.ReadBoolean();
            }
            _relivedCount = r.ReadByte();
            r.Read(_relived, 0, PokeMax);
            return (int)ms.Position;
        }

        public int GetSerializedDataSize() => TurnMax * (1 + PokeMax * 2) + 1 + PokeMax;
    }
}
