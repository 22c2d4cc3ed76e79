namespace BattleEngine.Event
{
    /// <summary>
    /// イベント変数のラベル
    /// </summary>
    public enum EventVarLabel : ushort
    {
        /// <summary>無効</summary>
        Invalid,

        /// <summary>
        /// Values count up from Invalid = 0 as a ushort, and Num stays last so its value equals the
        /// number of labels before it.
        /// </summary>
        SysSeparate,

        PokeId,

        PokeIdAtk,

        PokeIdDef,

        TargetPokeCnt,

        /// <summary>
        /// PokeIdTarget1 to PokeIdTarget6 are six consecutive values, so PokeIdTarget1 + i reaches
        /// the i-th target for i from 0 to 5.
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
        /// SickContAdrs is followed directly by its High and Low labels.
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

        /// <summary>
        /// WorkAdrs is followed directly by its High and Low labels, in the same layout as
        /// SickContAdrs.
        /// </summary>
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

        /// <summary>
        /// The four ActionDescIs labels are consecutive.
        /// </summary>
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

        /// <summary>
        /// AdditionalTokuseiNo1 and AdditionalTokuseiNo2 follow AdditionalTokuseiNum, giving two
        /// slots.
        /// </summary>
        AdditionalTokuseiNo1,

        AdditionalTokuseiNo2,

        MamoruThroughFlag,

        // Labels the handlers use for values of their own (set and read under the same name).
        AffinityCheckFlag,
        AffirateEnable,
        AffirateFloating,
        AfterSickFlag,
        AimTargetEnableFlag,
        AtkRank,
        AttackerPokeAvoided,
        AvoidTypeChange,
        BadSleepNoeffFlag,
        BoudanFlag,
        CONTINUE_FLAG,
        CONTINUE_GUARD,
        CalcKoraeruFlg,
        ChangeLaterWazaFlag,
        CheckPokeHideValid,
        CheckPokeHide_IgnoreHide,
        CheckTameturnSkipWaza,
        ConsumeFlag,
        ConsumeMessageFlag,
        ContinueFlag,
        CriticalEffectId,
        CriticalRankUp,
        CutMigawari,
        DamageDeadEnd,
        DamageGuardFlag,
        DamageStop,
        DamageprocEndFlag,
        DecrementPP,
        DefFlag,
        DefRank,
        DefRankMinus,
        DefaultFailCheck,
        DefaultMessageOff,
        DefnejiDisableFlag,
        DmgproEffTgwazaLocal,
        EffTargetFlag,
        EnableTypeAff,
        EndureFlag,
        ExDamageResisted,
        ExcuseHit,
        ExeStopReason,
        ExecFailSet,
        ExecuteCheckResult,
        Flag,
        FlagForceCriticalRank1,
        Flying,
        FusiginaMamori,
        GetRankeffValue_RankHosyou,
        Hide,
        HideAvoidFlag,
        HitSDFlag,
        Hitall,
        IgnoreFlag,
        IgnoreImpossibleWazaFail,
        IsContinueAction,
        IsIncludeActionTarget,
        IsLargeAgility,
        IsMoveFlag,
        IsSickFailStdMessageSkip,
        IsWazaNoEffect,
        IsWazaPowerRatio,
        ItemEffectNo,
        KodawariEnableFlag,
        KoraeruCheckResult,
        MagicCoatUngokuded,
        MagicGuardEnable,
        MaxHitFlag,
        MoveNoEffect,
        No,
        NoEffectFixed,
        NoRankCount,
        OriginalHp,
        Outvalue,
        PhysEspFlag,
        ProcPer,
        RecoverRatioCalc,
        RecoverRatioRaw,
        Result,
        RetFlag,
        RetFlg,
        SHRINK_DOUBLE_FLAG,
        SetTokuseiNo,
        ShrinkProcFlag,
        SickDamage,
        SickFailFlag,
        SkipEndFlag,
        SkipFlag,
        SkipRemainHandler,
        SpEffectKinomiDown,
        SpecialHit,
        TameSkipItem,
        TargetFlag,
        TargetId,
        TargetPokeIdBasePlusOne,
        TargetTokusei,
        Temp0,
        TokuseiFlag,
        TokuseiRatio,
        TurnCheckResult,
        TurncheckFlag,
        TypeNoEffect,
        UsagePossible,
        VigorBerryDisplay,
        WazaBeforeGrudge,
        WazaEffectEnd,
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
        isExe,

        /// <summary>個数</summary>
        Num,

        // Names the handlers use for the labels above.
        AddSickId = SickId,
        AddSickPercent = AddPer,
        Affinity = TypeAff,
        WazaAffinity = TypeAff,
        AtkPower = Power,
        AttackPower = Power,
        Basepower = WazaPower,
        WazaBasePower = WazaPower,
        DAMAGE = Damage,
        FixedDamage = FixDamage,
        IsFixedDamage = FixDamageFlag,
        HitCount = Hitcount,
        ItemId = Item,
        WazaID = WazaId,
        WAZA_NO = WazaId,
        ExecWazaId = WazaId,
        Priority = WazaPri,
        TargetPokeId_00 = PokeIdTarget1,
        WazaDamageType = DamageType,
        WazaHitRatio = HitPer,
        NoEffectFlag = NoeffectFlag,
        WazaNoeffectFlag = NoeffectFlag,
        NoEffect = NoeffectFlag,
        SucceedFlag = SuccessFlag,
        SucceededFlag = SuccessFlag,
        IsSuccess = SuccessFlag,
        WazaFailFlag = FailFlag,
        WazaExeFailCause = FailCause,
        WazaExecuteFailCause = FailCause,
        MessageFlag = MsgFlag,
        UseItemFlag = ItemuseFlag,
        ItazuraGokoroFlag = ItazuragokoroEffect,
        WazaRankVolume = Volume,
        KinomiEffectUpFlag = KinomiEffectUp,
        WazaEffectRatio = AddPer,
        CriticalRatio = CriticalRank,
        HitCheck = HitPer,
        TypeAffLarge = TypeAff,
        TypeAffUni = TypeAff,
    }
}
