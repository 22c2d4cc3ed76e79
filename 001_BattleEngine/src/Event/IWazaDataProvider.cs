using BattleEngine.Core.Types;

namespace BattleEngine.Event
{
    /// <summary>
    /// 技データ抽象化IF
    /// </summary>
    public interface IWazaDataProvider
    {
        /// <summary>
        /// 技のタイプ(WAZADATA_GetType)
        /// </summary>
        PokeType GetType(WazaNo waza);

        /// <summary>
        /// 技のターゲット(WAZADATA_GetWazaTarget)
        /// </summary>
        WazaTarget GetWazaTarget(WazaNo waza);

        /// <summary>
        /// 技のダメージタイプ(WAZADATA_GetDamageType)
        /// </summary>
        WazaDamageType GetDamageType(WazaNo waza);

        /// <summary>
        /// 技の威力(WAZADATA_GetPower)
        /// </summary>
        ushort GetPower(WazaNo waza);

        /// <summary>
        /// WAZADATA_GetHitPer
        /// </summary>
        byte GetHitPer(WazaNo waza);

        /// <summary>
        /// 急所ランク(WAZADATA_GetCriticalRank)
        /// </summary>
        ushort GetCriticalRank(WazaNo waza);

        /// <summary>
        /// 最大ヒット回数(WAZADATA_GetHitCountMax)
        /// </summary>
        byte GetHitCountMax(WazaNo waza);

        /// <summary>
        /// 技のひるみ確率を取得(getshrinkper)
        /// </summary>
        byte GetShrinkPer(WazaNo waza);

        /// <summary>
        /// WAZADATA_GetSickID
        /// </summary>
        WazaSick GetSickID(WazaNo waza);

        /// <summary>
        /// 技の状態異常付与確率を取得(getsickper)
        /// </summary>
        byte GetSickPer(WazaNo waza);

        /// <summary>
        /// 技ヒット時回復率(WAZADATA_GetRecoverRatio)
        /// </summary>
        byte GetRecoverRatio(WazaNo waza);

        /// <summary>
        /// タッチ技かどうか(PML_WazaDataIsTouch)
        /// </summary>
        bool IsTouch(WazaNo waza);

        /// <summary>
        /// みがわりすり抜けかどうか(WAZADATA_CanThroughMigawari)
        /// </summary>
        bool CanThroughMigawari(WazaNo waza);

        /// <summary>
        /// 必中技かどうか(WAZADATA_CheckAlwaysHit)
        /// </summary>
        bool IsAlwaysHit(WazaNo waza);

        /// <summary>
        /// 複数回ヒット技かどうか(wazaeff_util_IsPluralHitWaza)
        /// </summary>
        bool IsPluralHitWaza(WazaNo waza);

        /// <summary>
        /// ドレイン率を取得(getdrainratio)
        /// </summary>
        byte GetDrainRatio(WazaNo waza);

        /// <summary>
        /// 反動ダメージ率を取得(getrecoilratio)
        /// </summary>
        byte GetRecoilRatio(WazaNo waza);

        /// <summary>
        /// 技状態異常情報を取得(getsickcont)
        /// </summary>
        SickContParam GetSickCont(WazaNo waza);

        /// <summary>
        /// 技のランク効果タイプを取得
        /// </summary>
        WazaRankEffect GetRankEffType(WazaNo waza, uint idx);

        /// <summary>
        /// 技のランク効果変化量(WAZADATA_GetRankEffValue)
        /// </summary>
        int GetRankEffValue(WazaNo waza, uint idx);

        /// <summary>
        /// 技のランク効果数(WAZADATA_GetRankEffCount)
        /// </summary>
        uint GetRankEffCount(WazaNo waza);

        /// <summary>
        /// 技ダメージリアクション発動確率取得(WAZADATA_GetDamageReactionRatio)
        /// </summary>
        byte GetDamageReactionRatio(WazaNo waza);

        /// <summary>
        /// 技体力リアクション発動確率取得(WAZADATA_GetHPReactionRatio)
        /// </summary>
        byte GetHPReactionRatio(WazaNo waza);

        /// <summary>
        /// 技情報:技区分の取得(WT_WazaDataParaGet(wazano, ID_WTD_category);)
        /// </summary>
        WazaCategory GetCategory(WazaNo waza);

        /// <summary>
        /// 技のランク効果と変化量を取得(WAZADATA_GetRankEffValue / WAZADATA_GetRankEffect)
        /// </summary>
        WazaRankEffect GetRankEffect(WazaNo waza, uint idx, out int volume);

        /// <summary>
        /// 技の優先度を取得(getpriority)
        /// </summary>
        int GetPriority(WazaNo waza);

        /// <summary>
        /// 技のランク効果発動確率を返す(WAZADATA_GetRankEffPer)
        /// </summary>
        byte GetRankEffectPer(WazaNo waza, uint idx);

        /// <summary>
        /// 技HP回復率取得(WAZADATA_GetHPRecoverRatio)
        /// </summary>
        byte GetHPRecoverRatio(WazaNo waza);

        /// <summary>
        /// 技AIシーケンス番号の取得(WT_WazaDataParaGet(wazaParam.waza, ID_WTD_aiseqno)
        /// </summary>
        int GetAISeqNo(WazaNo waza);

        /// <summary>
        /// 技が規定外の技でないかどうか(wazano_check(*wazano))
        /// </summary>
        bool IsValid(WazaNo waza);

        /// <summary>
        /// 必ず急所に当たる技か(CalcWazaCriticalMust)
        /// </summary>
        bool IsMustCritical(WazaNo waza);

        /// <summary>
        /// 技の天気タイプ(BattleWeatherID)
        /// </summary>
        int GetWeather(WazaNo waza);

        /// <summary>
        /// 与えたダメージに対するHP回復比率を返す(GetDamageRecoverRatio)
        /// </summary>
        int GetDamageRecoverRatio(WazaNo waza);
    }
}
