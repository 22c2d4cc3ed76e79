using BattleEngine.Core.Types;
using BattleEngine.Daldedor.Unit;

namespace BattleEngine.Daldedor.Party
{
    /// <summary>
    /// ポケモンコンテナが持つバトルコンテキストのインターフェース
    /// </summary>
    public interface IDaldedorContainerContext
    {
        /// <summary>
        /// 登録時のポケモンIDを生成
        /// </summary>
        byte CreatePokeId(byte clientId, uint memberIndex);

        /// <summary>
        /// 場の状態を取得
        /// </summary>
        IFieldStatusQuery GetFieldStatus();

        /// <summary>
        /// クライアントIDとメンバーインデックスからポケモンIDを取得
        /// </summary>
        byte GetClientPokeId(byte clientId, uint memberIndex);

        /// <summary>
        /// BTL_POKEPOS から C_ID と ポジションIndex に変換
        /// </summary>
        void BtlPosToClientIdAndPosIdx(PokePosition pos, out byte clientId, out byte posIdx);
    }
}
