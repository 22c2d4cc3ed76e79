/*
 * Names the slots of event variables as int values. Each label before Num takes an implicit value
 * one above the previous label, starting from Invalid at 0, so Num equals the count of those
 * labels. Every member after Num is given the value of an earlier label, so it is another name for
 * the same variable and leaves Num unchanged. Handlers that use different names for one label read
 * and write the same value.
 */
namespace BattleEngine.Event
{
    /// <summary>
    /// イベント変数のラベル
    /// </summary>
    public enum EventVarLabel : int
    {
        /// <summary>無効</summary>
        Invalid,

        /// <summary>
        /// Value 1, between Invalid at 0 and PokeId at 2.
        /// </summary>
        SysSeparate,

        PokeId,

        PokeIdAtk,

        PokeIdDef,

        TargetPokeCnt,

        /// <summary>
        /// PokeIdTarget1 to PokeIdTarget6 are six consecutive values, so PokeIdTarget1 + 2 equals
        /// PokeIdTarget3. TargetPokeIdBasePlusOne and TargetPokeId_00, below, both alias
        /// PokeIdTarget1.
        /// </summary>
        PokeIdTarget1,

        PokeIdTarget2,

        PokeIdTarget3,

        PokeIdTarget4,

        PokeIdTarget5,

        PokeIdTarget6,

        Action,

        PokePos,

        PokePosOrg,

        TokuseiPrev,

        TokuseiNext,

        SpPriority,

        WazaId,

        EffectWazaId,

        OrgWazaId,

        PokeType,

        WazaType,

        WazaTypeEx,

        WazaIdx,

        WazaPri,

        WazaSerial,

        /// <summary>技のダメージ種別</summary>
        DamageType,

        /// <summary>技のターゲット種別</summary>
        TargetType,

        /// <summary>技の使用者種別</summary>
        UserType,

        SickId,

        /// <summary>
        /// SickContAdrs, SickContAdrsHigh and SickContAdrsLow are three consecutive labels, each
        /// its own variable; WorkAdrs and its High and Low labels follow the same pattern.
        /// </summary>
        SickContAdrs,

        SickContAdrsHigh,

        SickContAdrsLow,

        StatusType,

        Volume,

        PokeHide,

        FailCause,

        ConfDmg,

        TurnCount,

        AddDefaultPer,

        AddPer,

        HitRank,

        AvoidRank,

        HitcountMax,

        Hitcount,

        HitPer,

        CriticalRank,

        Item,

        ItemReaction,

        Agility,

        WazaPower,

        WazaPowerRatio,

        Damage,

        Power,

        Guard,

        Ratio,

        RatioEx,

        FixDamage,

        FixDamageFlag,

        ZeroDamageFlag,

        TypeAff,

        Weather,

        KoraeruCause,

        SwapPokeId,

        Vid,

        VidSwapCnt,

        EnableMode,

        WorkAdrs,

        WorkAdrsHigh,

        WorkAdrsLow,

        NoeffectFlag,

        FailFlag,

        AvoidFlag,

        AlmostFlag,

        TypematchFlag,

        CriticalFlag,

        MigawariFlag,

        RinpunguardFlg,

        TikarazukuFlg,

        ItemuseFlag,

        TrickFlag,

        FlatFlag,

        FlatmasterFlag,

        DelayAttackFlag,

        MagiccoatFlag,

        MsgFlag,

        FixFlag,

        KinomiFlag,

        GenFlag,

        DisableYakedoFlag,

        /// <summary>処理対象サイド</summary>
        Side,

        SideEffect,

        AuraBreakFlag,

        AuraReserveFlag,

        EffectNo,

        KinomiEffectUp,

        TemptTargetPriority,

        TemptTargetCause,

        WazaTouchFlag,

        WallEffectFlagPhysic,

        WallEffectFlagSpecial,

        Ground,

        Field,

        RankeffectCause,

        DamageCause,

        DamageCausePokeId,

        SickCause,

        TokuseiChangeCause,

        ItazuragokoroEffect,

        OiutiInterruptFlag,

        ActionDescIsYokodoriRobAction,

        ActionDescIsMagiccoatReaction,

        ActionDescIsOdorikoReaction,

        ActionDescIsOiutiInterruptAction,

        /// <summary>効果発動可否</summary>
        EnableFlag,

        ReflectFlag,

        MessageDisplayed,

        /// <summary>特性発動ウィンドウ表示フラグ</summary>
        TokuseiWindowDisplay,

        /// <summary>狙える対象のチェック</summary>
        CanAimTarget,

        SuccessFlag,

        /// <summary>変更可否の判定</summary>
        ChangeFlag,

        InvalidMessageFlag,

        NeedItemConsumeMessageDisplay,

        AdditionalTokuseiNum,

        AdditionalTokuseiNo1,

        AdditionalTokuseiNo2,

        MamoruThroughFlag,

        // Labels the handlers use for values of their own (set and read under the same name).
        AfterSickFlag,
        AvoidTypeChange,
        BadSleepNoeffFlag,
        /// <summary>
        /// CONTINUE_FLAG and ContinueFlag are two labels with different values, so a value stored
        /// under one is not read back under the other.
        /// </summary>
        CONTINUE_FLAG,
        CalcKoraeruFlg,
        ChangeLaterWazaFlag,
        CheckPokeHideValid,
        CheckPokeHide_IgnoreHide,
        CheckTameturnSkipWaza,
        ConsumeMessageFlag,
        ContinueFlag,
        CriticalRankUp,
        CriticalRatio,
        DamageDeadEnd,
        DamageGuardFlag,
        DamageStop,
        DamageprocEndFlag,
        DecrementPP,
        DefFlag,
        DefRankMinus,
        DefaultFailCheck,
        DefnejiDisableFlag,
        DmgproEffTgwazaLocal,
        EnableTypeAff,
        EndureFlag,
        ExDamageResisted,
        ExcuseHit,
        ExecFailSet,
        ExecuteCheckResult,
        FlagForceCriticalRank1,
        FusiginaMamori,
        Hide,
        HitSDFlag,
        IgnoreFlag,
        IgnoreImpossibleWazaFail,
        IsContinueAction,
        IsIncludeActionTarget,
        IsLargeAgility,
        IsMoveFlag,
        IsWazaPowerRatio,
        KodawariEnableFlag,
        MagicCoatUngokuded,
        MaxHitFlag,
        NoRankCount,
        OriginalHp,
        Outvalue,
        PhysEspFlag,
        RecoverRatioCalc,
        RecoverRatioRaw,
        Result,
        /// <summary>
        /// The same split as CONTINUE_FLAG and ContinueFlag applies here: RetFlag and RetFlg hold
        /// separate values.
        /// </summary>
        RetFlag,
        RetFlg,
        SHRINK_DOUBLE_FLAG,
        SetTokuseiNo,
        ShrinkProcFlag,
        SickFailFlag,
        SkipEndFlag,
        SkipRemainHandler,
        SpEffectKinomiDown,
        SpecialHit,
        TameSkipItem,
        TargetFlag,
        TargetId,
        TargetTokusei,
        Temp0,
        TokuseiFlag,
        TurnCheckResult,
        TurncheckFlag,
        TypeAffLarge,
        TypeAffUni,
        UsagePossible,
        VigorBerryDisplay,
        WazaBeforeGrudge,
        WazaEffectEnd,
        WazaEffectRatio,
        /// <summary>
        /// This belongs to EventVarLabel only; EventID.WazaExecuteFail is a different enum type,
        /// and neither converts to the other without a cast.
        /// </summary>
        WazaExecuteFail,
        WazaExecuteValid,
        WazaFlag,
        WazaIgnoreAccuracyRankDown,
        WazaMafuyu,
        WazaMatchFlg,
        WazaMultiHitMaxFixed,
        WazaOccurrenceForFlag,
        WazaSick_NoRoleAttack,
        WazaSyouhiFlag,
        Work1,
        eve_work0,
        /// <summary>
        /// The last label counted by Num; each label from AfterSickFlag down to here adds one to
        /// Num.
        /// </summary>
        isExe,


        /// <summary>個数</summary>
        Num,

        // Names the handlers use for the labels above.
        AddSickId = SickId,
        /// <summary>
        /// AddSickPercent and ProcPer both equal AddPer, so setting either one changes what the
        /// other and AddPer read.
        /// </summary>
        AddSickPercent = AddPer,
        ProcPer = AddPer,
        Affinity = TypeAff,
        AffinityCheckFlag = EnableFlag,
        AffirateEnable = EnableFlag,
        AffirateFloating = GenFlag,
        AimTargetEnableFlag = CanAimTarget,
        /// <summary>
        /// AtkPower and AttackPower both equal Power; AtkRank and DefRank, below, map to HitRank
        /// and AvoidRank.
        /// </summary>
        AtkPower = Power,
        AttackPower = Power,
        AtkRank = HitRank,
        DefRank = AvoidRank,
        Basepower = WazaPower,
        WazaBasePower = WazaPower,
        AttackerPokeAvoided = AvoidFlag,
        HideAvoidFlag = AvoidFlag,
        CriticalEffectId = EffectNo,
        ItemEffectNo = EffectNo,
        /// <summary>
        /// DAMAGE and SickDamage both equal Damage; FixedDamage and IsFixedDamage map to FixDamage
        /// and FixDamageFlag, which are two separate labels.
        /// </summary>
        DAMAGE = Damage,
        SickDamage = Damage,
        FixedDamage = FixDamage,
        IsFixedDamage = FixDamageFlag,
        HitCount = Hitcount,
        TargetPokeIdBasePlusOne = PokeIdTarget1,
        TargetPokeId_00 = PokeIdTarget1,
        MessageFlag = MsgFlag,
        DefaultMessageOff = MsgFlag,
        /// <summary>
        /// These seven names, BoudanFlag among them, plus WazaNoeffectFlag below, all equal
        /// NoeffectFlag, so eight aliases share one variable.
        /// </summary>
        NoEffect = NoeffectFlag,
        NoEffectFlag = NoeffectFlag,
        IsWazaNoEffect = NoeffectFlag,
        MoveNoEffect = NoeffectFlag,
        TypeNoEffect = NoeffectFlag,
        NoEffectFixed = NoeffectFlag,
        BoudanFlag = NoeffectFlag,
        Priority = SpPriority,
        SucceedFlag = SuccessFlag,
        SucceededFlag = SuccessFlag,
        IsSuccess = SuccessFlag,
        WAZA_NO = WazaId,
        WazaID = WazaId,
        ExecWazaId = WazaId,
        WazaDamageType = DamageType,
        WazaExeFailCause = FailCause,
        WazaExecuteFailCause = FailCause,
        ExeStopReason = FailCause,
        WazaHitRatio = HitPer,
        /// <summary>
        /// ItemId, ConsumeFlag and UseItemFlag all equal ItemuseFlag and share its variable.
        /// </summary>
        ItemId = ItemuseFlag,
        KinomiEffectUpFlag = KinomiEffectUp,
        /// <summary>
        /// MagicGuardEnable, Flying, Hitall and SkipFlag equal GenFlag, as do AffirateFloating
        /// above and IsSickFailStdMessageSkip below, which puts six names on one variable.
        /// </summary>
        MagicGuardEnable = GenFlag,
        Flying = GenFlag,
        Hitall = GenFlag,
        SkipFlag = GenFlag,
        CutMigawari = MigawariFlag,
        CONTINUE_GUARD = RinpunguardFlg,
        TokuseiRatio = Ratio,
        ConsumeFlag = ItemuseFlag,
        UseItemFlag = ItemuseFlag,
        EffTargetFlag = ReflectFlag,
        WazaAffinity = TypeAff,
        WazaNoeffectFlag = NoeffectFlag,
        WazaFailFlag = FailFlag,
        ItazuraGokoroFlag = ItazuragokoroEffect,
        WazaRankVolume = Volume,
        KoraeruCheckResult = KoraeruCause,
        /// <summary>
        /// No joins SucceedFlag, SucceededFlag and IsSuccess as a name for SuccessFlag.
        /// </summary>
        No = SuccessFlag,
        /// <summary>
        /// Flag equals Temp0, one of the handler labels counted by Num.
        /// </summary>
        Flag = Temp0,
        /// <summary>
        /// GetRankeffValue_RankHosyou and WazaRankVolume both equal Volume.
        /// </summary>
        GetRankeffValue_RankHosyou = Volume,
        IsSickFailStdMessageSkip = GenFlag,
        /// <summary>
        /// HitCheck equals TikarazukuFlg, just as CONTINUE_GUARD above equals RinpunguardFlg.
        /// </summary>
        HitCheck = TikarazukuFlg,
    }
}
