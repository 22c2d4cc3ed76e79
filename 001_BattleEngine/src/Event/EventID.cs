/*
 * Lists the logical events as ushort values, which EventHandlerTable entries, SkipCheckArgs and
 * CheckHandlerSkip carry. No member is given an explicit value, so Invalid is 0 and each later
 * member is one more than the one before it. A zero-initialized EventHandlerTable therefore holds
 * Invalid as its EventId. Members are grouped by shared name prefixes around waza execution,
 * damage, rank effects, sickness, items, tame and turn checks, but their numbers follow
 * declaration order only. Adding a member anywhere except the end renumbers every member after it.
 */
namespace BattleEngine.Event
{
    /// <summary>
    /// イベント識別子
    /// </summary>
    public enum EventID : ushort
    {
        /// <summary>無効</summary>
        Invalid = 0,

        /// <summary>アクションスタート</summary>
        ActprocStart,

        /// <summary>アクション終了</summary>
        ActprocEnd,

        /// <summary>技シーケンスの開始</summary>
        WazaseqStart,

        /// <summary>技シーケンスの終了</summary>
        WazaseqEnd,

        /// <summary>みがわり被弾時</summary>
        MigawariThrew,

        /// <summary>溜めの使用チェック</summary>
        CheckDelayWaza,

        /// <summary>溜め技がビームチャージ限定か</summary>
        DecideDelayWaza,

        /// <summary>技シーケンスのハンドラが実行権限を奪ったとき</summary>
        WazaseqRob,

        /// <summary>技シーケンスのハンドラによって技が反射されたとき</summary>
        WazaseqRefrect,

        /// <summary>交換チェック</summary>
        CheckChange,

        /// <summary>逃げる計算のスキップ</summary>
        SkipNigeruCalc,

        /// <summary>逃げる禁止</summary>
        NigeruForbid,

        /// <summary>逃げる禁止時のメッセージ</summary>
        NigeruExmsg,

        /// <summary>居眠り判定</summary>
        CheckInemuri,

        /// <summary>技優先度補正</summary>
        CheckSpPriority,

        /// <summary>特殊優先度が働いたとき</summary>
        WorkedSpPriority,

        /// <summary>技優先度取得　</summary>
        GetWazaPri,

        /// <summary>飛行状態かチェック</summary>
        CheckFlying,

        /// <summary>素早さの計算</summary>
        CalcAgility,

        /// <summary>混乱チェック</summary>
        CheckConf,

        /// <summary>混乱ダメージ調整</summary>
        FixConfDamage,

        /// <summary>混乱ダメージリアクション</summary>
        ConfDamageReaction,

        /// <summary>「戦闘」開始前のチェック</summary>
        BeforeFight,

        /// <summary>技が順序決定に介入</summary>
        ReqwazaForActOrder,

        /// <summary>
        /// Value 25, counted on from Invalid at 0 through ReqwazaForActOrder at 24; the number of
        /// any ID comes from this same running count.
        /// </summary>
        ReqwazaCheckfail,

        /// <summary>技パラメータ変更</summary>
        ReqwazaParam,

        /// <summary>技発動メッセージ</summary>
        ReqwazaMsg,

        /// <summary>技を奪うかのチェック</summary>
        CheckWazaRob,

        /// <summary>空を飛ぶ状態で無効</summary>
        WazaNoeffByFlying,

        /// <summary>
        /// Value 30, and WazaFailThrew below is 31; both sit inside the waza execution run, so a
        /// member added above them shifts both.
        /// </summary>
        SkipAvoidCheck,

        WazaFailThrew,

        /// <summary>全般的なチェック</summary>
        WazaExecuteCheck1st,

        /// <summary>全般的なチェック</summary>
        WazaExecuteCheck2nd,

        /// <summary>全般的なチェック</summary>
        WazaExecuteCheck3rd,

        /// <summary>技が失敗したとき</summary>
        WazaExecuteFail,

        /// <summary>成功・失敗にかかわらず一度だけチェック</summary>
        WazaCallDecide,

        /// <summary>成功・失敗にかかわらず一度だけチェック</summary>
        WazaExeDecide,

        /// <summary>技呼び出し直前</summary>
        WazaExeStart,

        /// <summary>相手ポケモンに効果があるか</summary>
        WazaExecuteEffective,

        /// <summary>相手ポケモンに効果がない場合</summary>
        WazaExecuteNoEffect,

        /// <summary>処理の終了</summary>
        WazaExecuteDone,

        /// <summary>技パラメータの設定</summary>
        WazaParam,

        /// <summary>
        /// WazaParam is 42, so this is 43 and WazaParam3rd is 44; the ordinal suffix matches
        /// numeric order only because the three are declared next to each other.
        /// </summary>
        WazaParam2nd,

        WazaParam3rd,

        /// <summary>
        /// Value 45, the last of the parameter run before DecideTarget at 46.
        /// </summary>
        AfterWazaParamFixed,

        /// <summary>技の対象となるポケモンの決定</summary>
        DecideTarget,

        /// <summary>ターゲット誘導が有効かのチェック</summary>
        CheckTemptTargetEnable,

        /// <summary>
        /// TemptTarget is 48 and TemptTargetEnd is 49, directly after CheckTemptTargetEnable at 47.
        /// </summary>
        TemptTarget,
        TemptTargetEnd,

        /// <summary>
        /// The nine Noeffect IDs take the contiguous values 50 through 58, with the SideeffGuard
        /// Begin, plain and End trio at 51, 52 and 53; keeping them adjacent keeps that range
        /// unbroken.
        /// </summary>
        NoeffectCheckField,
        NoeffectCheckSideeffGuardBegin,
        NoeffectCheckSideeffGuard,
        NoeffectCheckSideeffGuardEnd,
        NoeffectCheckL1,
        NoeffectCheckL2,
        NoeffectCheckMamoru,
        NoeffectCheckOthers,
        NoeffectCheckTokusei,

        /// <summary>守るを破るかのチェック</summary>
        CheckMamoruBreak,

        /// <summary>守るをすり抜ける</summary>
        CheckMamoruThrough,

        /// <summary>
        /// Value 61, between CheckMamoruThrough at 60 and DmgToRecoverCheck at 62.
        /// </summary>
        WazaAvoid,

        /// <summary>回復技のダメージチェック</summary>
        DmgToRecoverCheck,

        /// <summary>回復技のダメージ補正</summary>
        DmgToRecoverFix,

        /// <summary>
        /// Value 64; WazaHitRank, WazaHitRatio and WazaHitRatioIchigeki follow as 65 to 67.
        /// </summary>
        CalcHitCancel,

        /// <summary>技の命中ランク計算</summary>
        WazaHitRank,

        /// <summary>命中確率を操作</summary>
        WazaHitRatio,

        /// <summary>一撃必殺技命中率を操作</summary>
        WazaHitRatioIchigeki,

        /// <summary>
        /// WazaHitCount is 68, CriticalCheck is 69 and AfterCritical is 70, so WazaPowerBase and
        /// WazaPower land on 71 and 72.
        /// </summary>
        WazaHitCount,

        CriticalCheck,

        AfterCritical,

        /// <summary>技威力の取得　"CalcBaseDamage"で使用</summary>
        WazaPowerBase,

        /// <summary>技威力の取得　"CalcBaseDamage"で使用</summary>
        WazaPower,

        /// <summary>特定技の攻撃側の攻撃/特攻の変更前</summary>
        AttackerPowerPrev,

        /// <summary>特定技の防御側の防御/特防の変更前</summary>
        DefenderGuardPrev,

        /// <summary>攻撃側の攻撃/特攻の取得</summary>
        AttackerPowerVid,

        /// <summary>攻撃側の攻撃/特攻の変更</summary>
        AttackerPower,

        /// <summary>防御側の防御/特防の変更</summary>
        DefenderGuard,

        /// <summary>
        /// Value 78 opens the affinity run, which ends with AffineFloatingCancel at 83;
        /// CheckAffinityOnlyAttacker and RewriteAffinity are 81 and 82.
        /// </summary>
        CheckRemoveallCancel,

        CheckAffinityEnable,

        /// <summary>相性の検査</summary>
        CheckAffinity,

        CheckAffinityOnlyAttacker,

        RewriteAffinity,

        AffineFloatingCancel,

        /// <summary>変化後の技タイプ(攻撃側)</summary>
        AttackerType,

        /// <summary>タイプ一致したか</summary>
        TypematchCheck,

        /// <summary>一致率を操作</summary>
        TypematchRatio,

        WazaAtkType,

        WazaDefType,

        /// <summary>
        /// WazaDmgDetermine is 89, and WazaDmgProc1 to WazaDmgProc3 are 90 to 92, ahead of
        /// WazaDmgProcEnd at 93.
        /// </summary>
        WazaDmgDetermine,

        WazaDmgProc1,

        WazaDmgProc2,

        WazaDmgProc3,

        /// <summary>HPを減らすダメージ処理部の終了</summary>
        WazaDmgProcEnd,

        /// <summary>取れる最終ダメージ</summary>
        WazaDmgLast,

        WazaDmgReactionPrev,

        /// <summary>ダメージに反応して発動する特定技用のハンドラ</summary>
        WazaDmgReaction,

        /// <summary>技ダメージの特定技反応レベル２</summary>
        WazaDmgReactionL2,

        /// <summary>技ダメージの特定技反応レベル３</summary>
        WazaDmgReactionL3,

        WazadmgSideAfter,

        DecrementPp,

        DecrementPpDone,

        /// <summary>反動ダメージ計算</summary>
        CalcKickback,

        /// <summary>特定技用のランク補正処理の個別対応</summary>
        AddRankTarget,

        /// <summary>特定技用のランク補正処理の個別対応</summary>
        AddRankUser,

        /// <summary>交代処理が入る場合の退出前処理</summary>
        MemberOutFixed,

        /// <summary>交代処理で交代が発生する場合の退出後処理</summary>
        MemberOutAfter,

        /// <summary>威力デフォルトアップ効果</summary>
        MemberInDefaultPowerup,

        /// <summary>
        /// The MemberIn IDs from MemberInBatontouch to MemberInComp are declared in one block, so
        /// their values rise by one each in declaration order, with MemberInBatontouch lowest.
        /// </summary>
        MemberInBatontouch,

        MemberIn,

        MemberInPrev1,

        MemberInPrev2,

        MemberInComp,

        DassyutupackLaunch,

        GetRankeffValue,

        RankvalueChange,

        RankeffLastCheck,

        RankeffFailed,

        RankeffFixed,

        RankeffReflectCheck,

        RankeffReflectFixed,

        /// <summary>通常技のランク効果のボリューム調整処理</summary>
        WazaRankeffFixed,

        /// <summary>状態異常オープニング用ターン数取得</summary>
        WazasickTurnCount,

        /// <summary>状態異常オープニング用ステータスメッセージ</summary>
        WazasickStr,

        /// <summary>状態異常オープニング用成功演出切り替え</summary>
        WazasickParam,

        /// <summary>付加する状態異常の種類</summary>
        AddSickType,

        /// <summary>状態異常付加イベントハンドラ</summary>
        AddSick,

        /// <summary>
        /// AddsickCheckfail, AddsickFix and AddsickFailed are three distinct values, one apart,
        /// even though Fix and Failed differ by only a few letters.
        /// </summary>
        AddsickCheckfail,

        AddsickFix,

        AddsickFailed,

        PokesickFixed,

        WazasickFixed,

        /// <summary>状態異常付与の失敗が確定した後、その失敗原因が特性によるものだった場合に</summary>
        TokuseiDisable,

        /// <summary>状態異常ダメージ処理</summary>
        SickDamage,

        /// <summary>技の怯み値が決定するタイミング</summary>
        WazaShrinkPer,

        /// <summary>怯み発生チェック</summary>
        ShrinkCheck,

        /// <summary>怯み判定失敗時</summary>
        ShrinkFail,

        /// <summary>怯み値に補正をかける</summary>
        ShrinkFix,

        IchigekiCheck,

        IchigekiGuard,

        NotWazaDamage,

        /// <summary>きのみの効果アップをチェック</summary>
        CheckKinomiEffectUp,

        UseItem,

        UseItemTmp,

        /// <summary>こらえるチェック</summary>
        KoraeruCheck,

        /// <summary>こらえる実行直前</summary>
        KoraeruExe,

        /// <summary>
        /// TurncheckBegin, TurncheckEnd and TurncheckDone are three consecutive values.
        /// </summary>
        TurncheckBegin,

        TurncheckEnd,

        TurncheckDone,

        NotifyAirlock,

        WeatherCheck,

        WeatherLocalCheck,

        WeightRatio,

        WazaWeatherTurncnt,

        /// <summary>天気処理の切り替わり</summary>
        WeatherChange,

        WeatherChangeAfter,

        /// <summary>天気の反応処理</summary>
        WeatherReaction,

        /// <summary>簡易ダメージを与えるかどうか</summary>
        SimpleDamageEnable,

        /// <summary>簡易ダメージ直前</summary>
        SimpleDamageBefore,

        /// <summary>簡易ダメージ直後</summary>
        SimpleDamageAfter,

        SimpleDamageFailed,

        /// <summary>
        /// DamageprocStart, then DamageprocEndHitPrev, DamageprocEndHitReal and the L1 to L5 hits,
        /// then DamageprocEnd, make nine consecutive values in that order; UndamageprocEnd follows
        /// them.
        /// </summary>
        DamageprocStart,

        DamageprocEndHitPrev,

        DamageprocEndHitReal,

        DamageprocEndHitL1,

        DamageprocEndHitL2,

        DamageprocEndHitL3,

        DamageprocEndHitL4,

        DamageprocEndHitL5,

        DamageprocEnd,

        UndamageprocEnd,

        ChangeTokuseiBefore,

        ChangeTokuseiBeforeForce,

        /// <summary>特性変化終了時</summary>
        ChangeTokuseiAfter,

        /// <summary>強制交代系特性の条件チェック</summary>
        CheckPushout,

        CalcDrain,

        CalcDrainEnd,

        /// <summary>特殊な吸収効果の処理</summary>
        CalcSpecialDrain,

        /// <summary>HP回復技専用</summary>
        RecoverHpRatio,

        CheckItemequipFail,

        AfterItemequip,

        CheckItemReaction,

        /// <summary>ポケモンの持っている道具が消費されたとき</summary>
        ItemConsumed,

        /// <summary>
        /// CheckTameturnFail and CheckTameturnSkip come just before the Tame run: TameStart,
        /// TameStartFixed, TameSkip, TameRelease and TameReleaseFixed. TamereleaseFailed, further
        /// down, is a separate value outside this run.
        /// </summary>
        CheckTameturnFail,

        CheckTameturnSkip,

        /// <summary>溜めが開始するとき</summary>
        TameStart,

        TameStartFixed,

        /// <summary>溜めをスキップするとき</summary>
        TameSkip,

        /// <summary>溜めが解放されるとき</summary>
        TameRelease,

        TameReleaseFixed,

        CheckPokeHide,

        ItemsetCheck,

        ItemsetFailed,

        ItemsetDecide,

        ItemsetFixed,

        FieldEffectCall,

        CheckSideeffParam,

        UncategorizeWaza,

        UncategorizeWazaNoTarget,

        CombiwazaCheck,

        NotifyDead,

        AfterMove,

        MamoruSuccess,

        /// <summary>フリーフォール中の守る成功時の切替</summary>
        FreefallStartGuard,

        /// <summary>退出効果を持つ技で使用しなかった場合の対応</summary>
        PushoutEffectNo,

        CheckAttackerDead,

        /// <summary>追加効果確率の特殊処理</summary>
        SpAdditionalPer,

        TamereleaseFailed,

        KillHandler,

        /// <summary>
        /// MemberInEvo sits well away from the MemberIn block above, so its value is not adjacent
        /// to theirs, and a range check over that block would not include it.
        /// </summary>
        MemberInEvo,

        ChangePokeBefore,

        /// <summary>地面状態が変わる前</summary>
        ChangeGroundBefore,

        ChangeGroundAfter,

        ChangeFieldAfter,

        DeadActionAfter,

        DeadAfter,

        TokuseiChangeCheckfail,

        TokuseiChangeFailed,

        CheckAddsickFailStdSkip,

        FailWazameltCheck,

        IchigekiSucceed,

        ReplaceActWaza,

        /// <summary>アクション処理がキャンセルされた場合</summary>
        ActprocCanceled,

        CheckKodawariFactor,

        /// <summary>
        /// TurnStart and TurnEnd are separate from the Turncheck IDs above, and each has its own
        /// value.
        /// </summary>
        TurnStart,

        TurnEnd,

        CheckAimTargetEnable,

        CheckWazaTargetIncrease,

        /// <summary>技ヒット後の回数メッセージデフォルトを代用</summary>
        CheckHitcountMessage,

        CheckRecoverMsgCustom,

        AdditionalTokusei,

        /// <summary>
        /// The members up to here, and the two after this one, keep their values only while new IDs
        /// are appended after the last member; that member is a real event, not a count.
        /// </summary>
        CriticalEffectNo,

        /// <summary>みがわり被弾ハンドラの中でみがわりダメージを受けた対象ポケモンを除外した場合に呼ばれるイベント</summary>
        MigawariTargetRemoved,

        /// <summary>BI32_CheckHitStopWazaFailedMsg専用</summary>
        CheckWazaFailedMsgEnableAfterMigawariTargetRemoved,
    }
}
