/*
 * Keeps, for each Pokémon ID, a bit set of move-failure reasons over a two-turn window. SetAction
 * writes into turn 0 and StartTurn ages turn 0 into turn 1. CheckAction reads either turn, and the
 * serialize pair stores the whole table as raw uints.
 */
using System.IO;
using BattleEngine.Daldedor.Unit;

namespace BattleEngine.Recorder
{
    /// <summary>
    /// ポケモンごとの行動結果（ワザ失敗の理由など）をターン単位で記録する。
    /// turn 0 が今のターン、turn 1 が前のターン。
    /// </summary>
    public class ActionRecorder : IBattleSerializable
    {
        public enum ActionId
        {
            /// ワザが失敗した（理由を問わない）
            FailedMaster,
            /// 命中判定で外れた
            FailedHitPercentage,
            /// まもる系のワザが失敗した
            FailedGuardMove,
            /// 特性で無効化された
            FailedAbility,
            /// タイプ相性で無効だった
            FailedType,
            Max,
        }

        private const int TurnMax = 2;
        private const int PokeIdMax = 256;

        private readonly uint[,] _flags = new uint[TurnMax, PokeIdMax];

        public void Clear()
        {
            System.Array.Clear(_flags);
        }

        /// <summary>ターン開始：記録を1ターン古くする</summary>
        public void StartTurn()
        {
            // Copies from the newest row downward so each row is read before it is overwritten,
            // then zeroes turn 0 for fresh flags.
            for (int t = TurnMax - 1; t > 0; t--)
                for (int p = 0; p < PokeIdMax; p++)
                    _flags[t, p] = _flags[t - 1, p];
            for (int p = 0; p < PokeIdMax; p++) _flags[0, p] = 0;
        }

        public void SetAction(byte pokeId, ActionId actionId)
        {
            // Example: FailedType is 4, so pokeId 7 gets bit 0x10 OR-ed into _flags[0, 7]; bits
            // already set stay.
            _flags[0, pokeId] |= 1u << (int)actionId;
        }

        public bool CheckAction(byte pokeId, byte turn, ActionId actionId)
        {
            if (turn >= TurnMax) return false;
            return (_flags[turn, pokeId] & (1u << (int)actionId)) != 0;
        }

        public void CopyFrom(ActionRecorder src)
        {
            System.Array.Copy(src._flags, _flags, _flags.Length);
        }

        public int Serialize(byte[] buffer)
        {
            using var ms = new MemoryStream(buffer);
            using var w = new BinaryWriter(ms);
            // foreach walks the 2D array row by row, the same order Deserialize reads, giving 2 ×
            // 256 × 4 = 2048 bytes. A fixed MemoryStream throws if the buffer is smaller.
            foreach (var v in _flags) w.Write(v);
            return (int)ms.Position;
        }

        public int Deserialize(byte[] data)
        {
            using var ms = new MemoryStream(data);
            using var r = new BinaryReader(ms);
            for (int t = 0; t < TurnMax; t++)
                for (int p = 0; p < PokeIdMax; p++)
                    _flags[t, p] = r.ReadUInt32();
            return (int)ms.Position;
        }

        public int GetSerializedDataSize() => _flags.Length * 4;
    }
}
