using System;

namespace BattleEngine.Recorder
{
    /// <summary>
    /// 戦闘に出場したポケモンのポケモン番号を記録するクラス
    /// </summary>
    public class DaldedorBattleInRegister
    {
        private const int PokeNum = 6;
        private int _daldedorBattleInCount;
        /// <summary>
        /// Holds up to six distinct IDs in first-registration order; only the first
        /// _daldedorBattleInCount are meaningful.
        /// </summary>
        private readonly byte[] _isDaldedorBattleIn = new byte[PokeNum];

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public DaldedorBattleInRegister()
        {
            Clear();
        }

        /// <summary>
        /// 登録
        /// </summary>
        /// <param name="pokeId">ポケモン番号</param>
        public void Register(byte pokeId)
        {
            if (Check(pokeId)) return;

            // Once six are held, further new IDs are dropped without notice.
            if (_daldedorBattleInCount < PokeNum)
            {
                _isDaldedorBattleIn[_daldedorBattleInCount] = pokeId;
                _daldedorBattleInCount++;
            }
        }

        /// <summary>
        /// チェック
        /// </summary>
        /// <param name="pokeId">ポケモン番号</param>
        /// <returns>指定したポケモン番号が戦闘に出場済みかどうか（true:出場した）</returns>
        public bool Check(byte pokeId)
        {
            // Only the filled prefix is scanned, so the zeroed tail never makes ID 0 look
            // registered.
            for (int tableIdx = 0; tableIdx < _daldedorBattleInCount; tableIdx++)
            {
                if (_isDaldedorBattleIn[tableIdx] == pokeId)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// クリア
        /// </summary>
        public void Clear()
        {
            Array.Clear(_isDaldedorBattleIn, 0, PokeNum);
            _daldedorBattleInCount = 0;
        }

        /// <summary>
        /// 記録されている数を取得
        /// </summary>
        /// <returns>記録されている数</returns>
        public int GetRegisterCount()
        {
            return _daldedorBattleInCount;
        }

        /// <summary>
        /// 記録されているポケモンIDを取得
        /// </summary>
        /// <param name="index">インデックス</param>
        /// <returns>ポケモンID</returns>
        public byte GetRegisterPokeID(int index)
        {
            // The index is not checked against the count: 0 to 5 returns a stored ID or a zero
            // left by Clear, anything else throws IndexOutOfRangeException.
            return _isDaldedorBattleIn[index];
        }
    }
}
