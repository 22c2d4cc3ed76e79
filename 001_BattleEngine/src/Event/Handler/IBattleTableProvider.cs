/*
 * Gathers the table and rule lookups that event handlers call on. These cover waza classifications
 * (sound, punch, dance, blockable by mamoru or boujin and more), item classifications by item ID,
 * type affinity against a single type or a type pair, weather checks, taste preference, the
 * tokusei that trace, receiver or narikiri cannot copy, and helpers such as IsOccurPer and the
 * max-HP quotients. Members take IDs, a BattleUnit or a weather value and return a result, so
 * handlers depend on this interface rather than on the tables themselves.
 */
using BattleEngine.Core.Types;
using BattleEngine.Daldedor.Status;
using BattleEngine.Daldedor.Unit;

namespace BattleEngine.Event.Handler
{
    /// <summary>
    /// handler_battle_table.cの公開処理
    /// </summary>
    public interface IBattleTableProvider
    {
        /// <summary>ぼうじんで防げる技かどうかを取得</summary>
        bool IsBoujinGuardWaza(WazaNo waza);

        /// <summary>アルセウスのプレートかどうかを取得</summary>
        bool IsMatchAruseusPlate(ushort itemId);

        /// <summary>シルヴァディのメモリかどうかを取得</summary>
        bool IsMatchSilvallyMemory(ushort itemId);

        /// <summary>ゲノセクトのカセットかどうか</summary>
        bool IsMatchGenesectDrive(ushort itemId);

        /// <summary>かけらの道具かどうか</summary>
        bool IsItemPiece(ushort itemId);

        /// <summary>技情報:技区分の取得</summary>
        byte GetWazaCategory(WazaNo waza);

        /// <summary>マジックコートが有効な技かどうか</summary>
        bool IsMagicCoatEnable(WazaNo waza);

        /// <summary>技のランク効果の数を取得</summary>
        uint GetRankEffectCount(WazaNo waza);

        /// <summary>技のランク効果を浄化の鈴ボリューム２を考慮せず取得</summary>
        int GetRankEffect(WazaNo waza, uint index);

        /// <summary>タイプ相性の解決</summary>
        BattleTypeAffinity TypeAff(PokeType atkType, PokeType defType);

        /// <summary>タイプ相性の解決</summary>
        BattleTypeAffinity TypeAffPair(PokeType atkType, PokeTypePair defTypes);

        /// <summary>技のダメージ技・変化技の判定(PML_WazaDataIsDamage)</summary>
        bool IsDamage(WazaNo waza);

        /// <summary>まもるで防げる技かどうかを取得(IsMamoruEnable)</summary>
        bool IsMamoruEnable(WazaNo waza);

        /// <summary>道具パラメータを取得</summary>
        int GetItemParam(ushort itemId, ItemParamId paramId);

        /// <summary>　精神状態異常チェック(CheckMentalSick)</summary>
        bool CheckMentalSick(BattleUnit unit);

        /// <summary>
        /// Two builders that each return a SickCont for the given unit, one keyed by WazaSick and
        /// one, below, by PokeSick; the caller picks by the type of ID it holds, since the two
        /// enums are distinct.
        /// </summary>
        SickCont MakeDefaultWazaSickCont(WazaSick sickId, BattleUnit unit);
        SickCont MakeDefaultPokeSickCont(PokeSick sickId, BattleUnit unit);
        /// <summary>
        /// QuotMaxHP and QuotMaxHP_Zero take the same maxHP and denom arguments and both return
        /// uint. They are separate members, so moving a call from one to the other can change its
        /// result, and the implementation should be checked before doing so.
        /// </summary>
        uint QuotMaxHP(uint maxHP, uint denom);
        uint QuotMaxHP_Zero(uint maxHP, uint denom);

        /// <summary>指定したポケモンが指定した味をどれだけ好むかを取得</summary>
        TasteJudge JudgeTaste(BattleUnit unit, Taste taste);

        /// <summary>合体技かどうか</summary>
        bool IsCombiWaza(WazaNo waza);

        /// <summary>一定確率で発生するかどうか</summary>
        bool IsOccurPer(uint per);

        /// <summary>溜め技かどうか</summary>
        bool IsDelayAttackWaza(WazaNo waza);

        /// <summary>音技かどうか</summary>
        bool IsSound(WazaNo waza);

        /// <summary>現在の天気が晴天かどうか</summary>
        bool IsShineWeather(BattleWeather weather);

        /// <summary>現在の天気が雨天か</summary>
        bool IsRainWeather(BattleWeather weather);

        /// <summary>詳細な場合の相性を取得</summary>
        BattleTypeAffinityAbout TypeAffAbout(BattleTypeAffinity aff);

        /// <summary>技がパンチ技か取得</summary>
        bool IsPunch(WazaNo waza);

        /// <summary>反応発動率を返します</summary>
        byte GetDamageReactionRatio(WazaNo waza);

        /// <summary>特定の状態異常を防ぐ特性で無効化した時の表示メッセージID</summary>
        short GetSpecificSickFailStrID(WazaSick sickId);

        /// <summary>トレースで真似できない特性かどうか取得</summary>
        bool CheckTraceFailTokusei(TokuseiNo tokuseiNo);

        /// <summary>レシーバーで真似できない特性かどうか取得</summary>
        bool CheckReceiverFailTokusei(TokuseiNo tokuseiNo);

        /// <summary>技が「踊り」区分にあるかを取得</summary>
        bool IsDance(WazaNo waza);

        /// <summary>
        /// Gives the damage type, power and type of a waza. IWazaDataProvider offers GetDamageType,
        /// GetPower and GetType with the same return types, so a handler holding this interface can
        /// get these values without also holding that one.
        /// </summary>
        WazaDamageType GetWazaDamageType(WazaNo waza);
        /// <summary>
        /// Returns ushort, like IWazaDataProvider.GetPower, so the value lies in 0 to 65535 and
        /// widens to uint in BaseDamageParams.WazaPower without loss.
        /// </summary>
        ushort GetWazaPower(WazaNo waza);
        /// <summary>
        /// Returns a PokeType, the same type that TypeAff accepts as its attacking type.
        /// </summary>
        PokeType GetWazaType(WazaNo waza);

        /// <summary>プレッシャーが有効な技かどうか</summary>
        bool IsPressureEffectiveWaza(WazaNo waza);

        /// <summary>ものまねが失敗する技かどうかを判定する</summary>
        bool IsMatchMonomaneFail(WazaNo waza);

        /// <summary>「のろい」の効果対象指定を返す</summary>
        WazaTarget GetNoroiTargetType(BattleUnit attacker);

        /// <summary>技の怯み確率を返す。浄化の鈴等のボリューム計算後。</summary>
        byte GetShrinkPer(WazaNo waza);

        /// <summary>技の状態異常を取得</summary>
        WazaSick GetWazaSick(WazaNo waza);

        /// <summary>ちからずくが有効な技かどうかを判定する</summary>
        bool IsTikarazukuEffeciveWaza(WazaNo waza);

        /// <summary>きのみかどうか</summary>
        bool IsNuts(ushort itemId);

        /// <summary>がんじょうあごで強化される技かどうか</summary>
        bool IsAgoBoostWaza(WazaNo waza);

        /// <summary>精神状態異常idかどうか</summary>
        bool IsMentalSickID(WazaSick sickId);

        /// <summary>ぼうだんで防げる技かどうか</summary>
        bool IsBoudanWaza(WazaNo waza);

        /// <summary>おやこあいの対象外の技かどうか</summary>
        bool IsOyakoaiOmitWaza(WazaNo waza);

        /// <summary>溜め待機技区分判定</summary>
        bool IsTame(WazaNo waza);

        /// <summary>かいふくふうじが有効な技</summary>
        bool IsKaihukuHuuziEnable(WazaNo waza);

        /// <summary>半減する抵抗タイプを返す</summary>
        uint GetResistTypes(PokeType atkType, PokeType[] outArray);

        /// <summary>なりきりが失敗する特性かどうか</summary>
        bool CheckNarikiriFailTokusei(TokuseiNo tokuseiNo);
    }
}
