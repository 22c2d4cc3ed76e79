/*
 * Keeps a fixed pool of 25 entries for Pokémon joining mid-battle; each entry holds a source
 * parameter, a client id and a PokeDesc. Request fills the next free slot and raises the count.
 * Readers use GetCount and GetIntrudePoke, or copy the filled slots out with CopyRequest and back
 * in with CopyFrom. The slot objects are created once and reused, so Clear and the copy methods
 * overwrite their fields instead of replacing them.
 */
using BattleEngine.Daldedor.Unit;
using System;

namespace BattleEngine.Director
{
    /// <summary>
    /// 途中参加ポケモン
    /// </summary>
    public class IntrudePoke
    {
        public IUnitSourceParameter SourceParam = null;
        public byte ClientId;
        public PokeDesc PokeDesc;

        public void Clear()
        {
            SourceParam = null;
            // Clearing sets ClientId to 5, not 0, and gives the entry a fresh PokeDesc.
            ClientId = 5;
            PokeDesc = new PokeDesc();
        }
    }

    /// <summary>
    /// 途中参加ポケモン群
    /// </summary>
    public class IntrudePokeInRequest
    {
        private byte _requestCount = 0;
        private readonly IntrudePoke[] _intrudePokeList = new IntrudePoke[25];

        public IntrudePokeInRequest()
        {
            for (int i = 0; i < _intrudePokeList.Length; i++)
            {
                _intrudePokeList[i] = new IntrudePoke();
            }
            Clear();
        }

        /// <summary>
        /// クリア処理。初期化
        /// </summary>
        public void Clear()
        {
            for (int i = 0; i < _intrudePokeList.Length; i++)
            {
                _intrudePokeList[i].Clear();
            }
            _requestCount = 0;
        }

        public bool Request(IUnitSourceParameter sourceParam, byte clientId, in PokeDesc pokeDesc)
        {
            // A null source is refused before any slot is touched, so the count only includes
            // entries that have a source.
            if (sourceParam == null)
            {
                return false;
            }

            // The pool is full at 25: the 26th call returns false and changes nothing.
            if (_requestCount >= 25)
            {
                return false;
            }

            IntrudePoke tgt = _intrudePokeList[_requestCount];
            tgt.SourceParam = sourceParam;
            tgt.ClientId = clientId;
            tgt.PokeDesc = pokeDesc;
            _requestCount++;
            return true;
        }

        public bool IsExist()
        {
            return _requestCount != 0;
        }

        /// <summary>
        /// 登録件数取得
        /// </summary>
        public byte GetCount() => _requestCount;

        /// <summary>
        /// Indexを指定してintrudePokeを返す
        /// </summary>
        public IntrudePoke GetIntrudePoke(byte index)
        {
            // An index at or past the count returns slot 0 instead of throwing; when nothing is
            // registered, that is a cleared entry.
            if (index >= _requestCount)
            {
                return _intrudePokeList[0];
            }

            return _intrudePokeList[index];
        }

        /// <summary>
        /// データを outList にコピー
        /// </summary>
        public void CopyRequest(IntrudePoke[] outList, out byte outCount)
        {
            // outCount reports every registered request even when outList is shorter and fewer
            // entries are copied.
            outCount = _requestCount;

            // Only fields are written, so the outList entries must already exist.
            for (byte index = 0; index < _requestCount && index < outList.Length; index++)
            {
                outList[index].SourceParam = _intrudePokeList[index].SourceParam;
                outList[index].ClientId = _intrudePokeList[index].ClientId;
                outList[index].PokeDesc = _intrudePokeList[index].PokeDesc;
            }
        }

        public void CopyFrom(IntrudePoke[] srcList, byte srcCount)
        {
            Clear();

            // The count is clamped to the pool size: a srcCount of 30 becomes 25, and srcList must
            // hold at least that many entries.
            _requestCount = Math.Min(srcCount, (byte)25);

            // 中身の各データもそのままコピー
            for (byte index = 0; index < _requestCount; index++)
            {
                _intrudePokeList[index].SourceParam = srcList[index].SourceParam;
                _intrudePokeList[index].ClientId = srcList[index].ClientId;
                _intrudePokeList[index].PokeDesc = srcList[index].PokeDesc;
            }
        }
    }
}
