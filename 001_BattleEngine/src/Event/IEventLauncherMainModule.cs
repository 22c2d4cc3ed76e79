using BattleEngine.Core.Types;
using BattleEngine.Daldedor.Status;
using BattleEngine.Daldedor.Unit;

namespace BattleEngine.Event
{
    /// <summary>
    /// イベント起動用インターフェイス
    /// </summary>
    public interface IEventLauncherMainModule
    {
        /// <summary>
        /// ランダムメソッド
        /// </summary>
        uint GetRand(uint range);

        /// <summary>
        /// クリティカル判定
        /// </summary>
        bool CheckCritical(byte rank, int ratio);

        /// <summary>
        /// 攻撃回数取得・標準
        /// </summary>
        byte HitCountStd(byte numHitMax);

        /// <summary>
        /// 技状態異常構造体からポケモン状態異常構造体に変換
        /// </summary>
        SickCont WazaSickContToBppSickCont(SickContParam wazaSickCont, BattleUnit attacker);

        /// <summary>
        /// タイプ相性の解決
        /// </summary>
        BattleTypeAffinity TypeAff(PokeType wazaType, PokeType pokeType);

        /// <summary>
        /// 相性の乗算
        /// </summary>
        BattleTypeAffinity TypeAffMul(BattleTypeAffinity aff1, BattleTypeAffinity aff2);
    }
}
