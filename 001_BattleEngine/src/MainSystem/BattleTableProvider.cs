/*
 * Answers battle-rule queries for event handlers by forwarding each call to one of several
 * sources. Fixed table checks go to the static BattleTables. Move flags go to WazaDataSystem and
 * item data to ItemDataSystem. Per-move numbers go to the injected move-data provider, and type
 * affinity, probability and condition-duration data go to the injected BattleCalc. Apart from
 * those two references it keeps no state. A few answers are computed locally: the item-group test,
 * the message ID chosen per condition, the mental-condition flag, and the nature-based taste
 * judgement, which splits the nature number into two base-5 digits.
 */
using BattleEngine.Core.Types;
using BattleEngine.Event;
using BattleEngine.Event.Handler;
using BattleEngine.Section;
using BattleEngine.Daldedor.Unit;
using BattleEngine.Daldedor.Status;

namespace BattleEngine.MainSystem;

/// <summary>
/// IBattleTableProvider の実装。
/// Section層のテーブルSystemをイベントハンドラに橋渡しする。
/// ハンドラシステムに BattleCalc への参照を注入可能にしている。
/// </summary>
public sealed class BattleTableProvider : IBattleTableProvider
{
    /// <summary>
    /// Used for the instance-level calculations: type affinity, the probability roll,
    /// resistant-type lists and default condition durations. The other BattleCalc queries go to
    /// static members.
    /// </summary>
    private readonly BattleCalc _calc;
    /// <summary>
    /// Source of per-move numbers such as power, type, category, rank effects and flinch chance.
    /// Boolean move flags come from the static WazaDataSystem instead.
    /// </summary>
    private readonly IWazaDataProvider _wazaData;

    /// <summary>BattleCalc と APP WazaData プロバイダを注入して初期化する</summary>
    public BattleTableProvider(BattleCalc calc, IWazaDataProvider wazaData)
    {
        // Neither argument is checked. A null one only shows up as an exception when a method that
        // uses it is called.
        _calc = calc;
        _wazaData = wazaData;
    }
    /// <summary>ぼうじんで無効になるわざかどうか</summary>
    public bool IsBoujinGuardWaza(WazaNo waza) => BattleTables.IsBoujinGuardWaza(waza);

    /// <summary>プレートアイテムに一致するか判定</summary>
    public bool IsMatchAruseusPlate(ushort itemId) => BattleTables.IsMatchAruseusPlate(itemId);

    /// <summary>メモリーアイテムに一致するか判定</summary>
    public bool IsMatchSilvallyMemory(ushort itemId) => BattleTables.IsMatchGuripusu2Chip(itemId);

    /// <summary>カセットアイテムに一致するか判定</summary>
    public bool IsMatchGenesectDrive(ushort itemId) => BattleTables.IsMatchInsectaCasette(itemId);

    /// <summary>合体わざかどうか</summary>
    public bool IsCombiWaza(WazaNo waza) => BattleTables.IsCombiWaza(waza);

    /// <summary>遅延攻撃わざかどうか</summary>
    public bool IsDelayAttackWaza(WazaNo waza) => BattleTables.IsDelayAttackWaza(waza);

    /// <summary>プレッシャー効果が有効なわざかどうか</summary>
    public bool IsPressureEffectiveWaza(WazaNo waza) => BattleTables.IsPressureEffectiveWaza(waza);

    /// <summary>ものまね失敗になるわざかどうか</summary>
    public bool IsMatchMonomaneFail(WazaNo waza) => BattleTables.IsMatchMonomaneFail(waza);

    /// <summary>ちからずくが有効なわざかどうか</summary>
    public bool IsTikarazukuEffeciveWaza(WazaNo waza) => BattleTables.IsTikarazukuEffeciveWaza(waza);

    /// <summary>あごで強化されるわざかどうか</summary>
    public bool IsAgoBoostWaza(WazaNo waza) => BattleTables.IsAgoBoostWaza(waza);

    /// <summary>ぼうだんで防げるわざかどうか</summary>
    public bool IsBoudanWaza(WazaNo waza) => BattleTables.IsBoudanWaza(waza);

    /// <summary>おやこあいがスキップされるわざかどうか</summary>
    public bool IsOyakoaiOmitWaza(WazaNo waza) => BattleTables.IsOyakoaiOmitWaza(waza);

    /// <summary>なりきり失敗とくせいかどうか</summary>
    public bool CheckNarikiriFailTokusei(TokuseiNo tokuseiNo) => BattleTables.CheckNarikiriFailTokusei(tokuseiNo);

    /// <summary>トレース失敗とくせいかどうか</summary>
    public bool CheckTraceFailTokusei(TokuseiNo tokuseiNo) => BattleTables.CheckTraceFailTokusei(tokuseiNo);

    /// <summary>レシーバー失敗とくせいかどうか</summary>
    public bool CheckReceiverFailTokusei(TokuseiNo tokuseiNo) => BattleTables.CheckReceiverFailTokusei(tokuseiNo);

    /// <summary>わざカテゴリを取得する</summary>
    public byte GetWazaCategory(WazaNo waza) => (byte)_wazaData.GetCategory(waza);

    /// <summary>マジックコートが有効なわざかどうか</summary>
    public bool IsMagicCoatEnable(WazaNo waza) => WazaDataSystem.IsMagicCoatEnable(waza);

    /// <summary>わざのランク効果回数</summary>
    public uint GetRankEffectCount(WazaNo waza) => _wazaData.GetRankEffCount(waza);

    /// <summary>わざのランク効果配列要素</summary>
    public int GetRankEffect(WazaNo waza, uint index)
    {
        // The provider returns the rank through an out parameter, and this unpacks it into a
        // return value. The index is passed through without any range check here.
        _wazaData.GetRankEffect(waza, index, out int rank);
        return rank;
    }

    /// <summary>ダメージを与えるわざかどうか</summary>
    public bool IsDamage(WazaNo waza) => WazaDataSystem.IsDamage(waza);

    /// <summary>まもる有効なわざかどうか</summary>
    public bool IsMamoruEnable(WazaNo waza) => WazaDataSystem.IsMamoruEnable(waza);

    /// <summary>音系わざかどうか</summary>
    public bool IsSound(WazaNo waza) => WazaDataSystem.IsSound(waza);

    /// <summary>パンチ系わざかどうか</summary>
    public bool IsPunch(WazaNo waza) => WazaDataSystem.IsPunch(waza);

    /// <summary>ダンス系わざかどうか</summary>
    public bool IsDance(WazaNo waza) => WazaDataSystem.IsDance(waza);

    /// <summary>ためわざかどうか</summary>
    public bool IsTame(WazaNo waza) => WazaDataSystem.IsTame(waza);

    /// <summary>かいふくふうじ有効わざ</summary>
    public bool IsKaihukuHuuziEnable(WazaNo waza) => WazaDataSystem.IsKaihukuHuuziEnable(waza);

    /// <summary>わざのダメージタイプ（物理/特殊/変化）</summary>
    public WazaDamageType GetWazaDamageType(WazaNo waza) => _wazaData.GetDamageType(waza);

    /// <summary>わざの威力</summary>
    public ushort GetWazaPower(WazaNo waza) => _wazaData.GetPower(waza);

    /// <summary>わざのタイプ</summary>
    public PokeType GetWazaType(WazaNo waza) => _wazaData.GetType(waza);

    /// <summary>わざのひるみ確率</summary>
    public byte GetShrinkPer(WazaNo waza) => _wazaData.GetShrinkPer(waza);

    /// <summary>わざの状態異常ID</summary>
    public WazaSick GetWazaSick(WazaNo waza) => _wazaData.GetSickID(waza);

    /// <summary>わざ反動比率</summary>
    public byte GetDamageReactionRatio(WazaNo waza) => _wazaData.GetDamageReactionRatio(waza);

    /// <summary>アイテムパラメータを取得する</summary>
    public int GetItemParam(ushort itemId, ItemParamId paramId) => ItemDataSystem.GetParam(itemId, paramId);

    /// <summary>きのみアイテム判定</summary>
    public bool IsNuts(ushort itemId) => ItemDataSystem.IsNuts(itemId);

    /// <summary>かけらアイテム判定</summary>
    public bool IsItemPiece(ushort itemId)
    {
        // An item counts as a piece only when its Group parameter equals 8 exactly. Any other
        // group value gives false.
        return ItemDataSystem.GetParam(itemId, ItemParamId.Group) == 8;
    }

    /// <summary>タイプ相性計算</summary>
    public BattleTypeAffinity TypeAff(PokeType atkType, PokeType defType) => _calc.TypeAff(atkType, defType);

    /// <summary>タイプ相性計算（防御側2重タイプ）</summary>
    public BattleTypeAffinity TypeAffPair(PokeType atkType, PokeTypePair defTypes) => _calc.TypeAffPair(atkType, defTypes);

    /// <summary>タイプ相性情報の補正を取得する</summary>
    public BattleTypeAffinityAbout TypeAffAbout(BattleTypeAffinity aff) => BattleCalc.TypeAffAbout(aff);

    /// <summary>バトル天候判定：晴天下</summary>
    public bool IsShineWeather(BattleWeather weather) => BattleCalc.IsShineWeather(weather);

    /// <summary>バトル天候判定：雨天下</summary>
    public bool IsRainWeather(BattleWeather weather) => BattleCalc.IsRainWeather(weather);

    /// <summary>確率判定発動</summary>
    public bool IsOccurPer(uint per) => _calc.IsOccurPer(per);
    /// <summary>のろいでダメージを与える対象</summary>
    public WazaTarget GetNoroiTargetType(BattleUnit attacker) => BattleCalc.GetNoroiTargetType(attacker);

    /// <summary>効果がいまひとつになるタイプ一覧を取得する</summary>
    public uint GetResistTypes(PokeType atkType, PokeType[] outArray) => _calc.GetResistTypes(atkType, outArray);

    /// <summary>MaxHP除算</summary>
    public uint QuotMaxHP(uint maxHP, uint denom) => BattleCalcHelpers.QuotMaxHP(maxHP, denom);

    /// <summary>MaxHP除算（ゼロ版）</summary>
    public uint QuotMaxHP_Zero(uint maxHP, uint denom) => BattleCalcHelpers.QuotMaxHP_Zero(maxHP, denom);

    /// <summary>精神的状態異常チェック</summary>
    public bool CheckMentalSick(BattleUnit unit) => BattleSickSystem.CheckMentalSick(unit) != WazaSick.None;

    /// <summary>指定した状態異常が精神的状態異常テーブルに含まれるか判定する</summary>
    public bool IsMentalSickID(WazaSick sickId) => BattleTables.IsMentalSickID(sickId);

    /// <summary>デフォルトわざ状態異常継続データ作成</summary>
    public SickCont MakeDefaultWazaSickCont(WazaSick sickId, BattleUnit unit) => _calc.MakeDefaultWazaSickCont(sickId, unit);

    /// <summary>デフォルトポケモン状態異常継続データ作成</summary>
    public SickCont MakeDefaultPokeSickCont(PokeSick sickId, BattleUnit unit) => _calc.MakeDefaultPokeSickCont(sickId, unit);

    /// <summary>指定状態異常の失敗時に表示する特定メッセージIDを取得する</summary>
    public short GetSpecificSickFailStrID(WazaSick sickId) => sickId switch
    {
        WazaSick.Paralysis => 96,
        WazaSick.Sleep => 107,
        WazaSick.Freeze => 101,
        WazaSick.Burn => 91,
        WazaSick.Poison => 85,
        WazaSick.Confusion => 120,
        _ => -1
    };

    /// <summary>味傾向判定</summary>
    public TasteJudge JudgeTaste(BattleUnit unit, Taste taste)
    {
        // The nature is read as a byte so it can be split into two base-5 digits.
        byte seikaku = (byte)unit.GetSeikaku();
        // Values at or past Seikaku.Count fall outside the digit scheme and are treated as Normal.
        if (seikaku >= (byte)Seikaku.Count) return TasteJudge.Normal;

        // The quotient gives the liked taste and the remainder the disliked one. For example,
        // nature 7 gives liked 1 and disliked 2, while nature 6 gives 1 and 1.
        int seikakuTaste = seikaku / 5;
        int seikakuTypeRaw = seikaku % 5;

        // When both digits match, as with nature 6, the nature favours no taste, so every taste is
        // Normal.
        if (seikakuTaste == seikakuTypeRaw) return TasteJudge.Normal;
        // The liked digit is checked first. With nature 7, taste 1 returns Like, taste 2 returns
        // Dislike, and any other taste reaches Normal.
        if ((byte)taste == seikakuTaste) return TasteJudge.Like;
        if ((byte)taste == seikakuTypeRaw) return TasteJudge.Dislike;
        return TasteJudge.Normal;
    }
}
