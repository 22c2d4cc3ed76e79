/*
 * Handles several battle-section steps: escaping a unit, awarding experience and effort after
 * opponents faint, and adding, removing, sleeping or swapping side effects. It also adds and ends
 * field effects, cancels hidden charge states, and ends weather through an air lock. Most methods
 * change nothing directly; they queue commands through _serverCommandPutter and fire hooks through
 * _eventLauncher. Turn flags in _sharedData and the dead record's checked flags keep work from
 * repeating. Experience runs CheckExpGet_Execute, then CalcExp filling an ExpCalcContainer, then
 * GetExp_Execute, with every experience command placed between ActAddExpInitParam and ActAddExp.
 * The public Execute methods take a description and return a result whose flag reports whether
 * anything changed.
 */
using System;
using BattleEngine.Action;
using BattleEngine.BattleEnv;
using BattleEngine.Core.Math;
using BattleEngine.Core.Types;
using BattleEngine.Event;
using BattleEngine.Field;
using BattleEngine.Daldedor.Party;
using BattleEngine.Daldedor.Status;
using BattleEngine.Daldedor.Unit;
using BattleEngine.Recorder;
using BattleEngine.Rule;

namespace BattleEngine.Section;

/// <summary>
/// Section層の制御クラスのコンテナです。<br/>
/// 関数の多くは<see cref="SectionContainer"/>のメンバ関数です。<br/>
/// <see cref="SectionContainer"/>が他の各クラスを参照していることと等価です。
/// </summary>
public partial class SectionContainer : ISectionExecutor
{
    // =====================================================================
    // ESCAPE_CORE
    // メソッド: EscapeCore
    //   private: Execute, CheckEscapeForbid, PutDefaultEscapeMessage
    // =====================================================================

    /// <summary>
    /// ユニットを逃がします。
    /// </summary>
    private bool EscapeCore_Execute(BattleUnit escapeUnit, bool isForceSuccess, bool isSpMessageCheckEnable)
    {
        // A null unit returns false before any command is put, so no escape info is recorded for
        // it.
        if (escapeUnit == null) return false;

        // Only Wild escape mode consults the forbid event and puts a message. Communication mode
        // puts a fixed message. Any other mode goes straight to recording the escape info.
        if (_mainModule.GetEscapeMode() == EscapeMode.Wild)
        {
            if (!isForceSuccess)
            {
                // A forbidden escape returns before both the message and AddEscapeInfo, so nothing
                // about the attempt reaches the client.
                if (EscapeCore_CheckEscapeForbid(escapeUnit))
                    return false;
            }

            // The turn flag lets only one escape message out per turn, even when several units
            // escape in the same turn.
            if (!_sharedData.GetTurnFlag(SectionTurnFlag.EscapeMessageDisplayed))
            {
                bool specialMessageDisplayed = false;
                if (isSpMessageCheckEnable)
                {
                    // The event may put its own message and report true; the default message is
                    // then skipped.
                    specialMessageDisplayed = _eventLauncher.Event_NigeruExMessage(escapeUnit);
                }
                if (!specialMessageDisplayed)
                {
                    EscapeCore_PutDefaultEscapeMessage(escapeUnit);
                }
                // The flag is set whichever message was used. Later escapes this turn stay silent
                // but still record their escape info.
                _sharedData.SetTurnFlag(SectionTurnFlag.EscapeMessageDisplayed);
            }
        }
        else if (CheckCommMode())
        {
            // Communication mode uses one standard message keyed to the escaping unit and shares
            // the same once-per-turn flag as Wild mode.
            if (!_sharedData.GetTurnFlag(SectionTurnFlag.EscapeMessageDisplayed))
            {
                _serverCommandPutter.MessageStd(escapeUnit.GetID(), 703);
                _sharedData.SetTurnFlag(SectionTurnFlag.EscapeMessageDisplayed);
            }
        }

        // Escape info is recorded by client, not by unit. Every mode that reaches this point
        // records it, including modes that put no message.
        byte clientID = PokeIDtoClientID(escapeUnit.GetID());
        _serverCommandPutter.AddEscapeInfo(clientID);

        return true;
    }

    private bool EscapeCore_CheckEscapeForbid(BattleUnit escapeUnit)
    {
        // A dead unit is never forbidden, so the forbid event is only asked about living units.
        if (escapeUnit.IsDead()) return false;
        return _eventLauncher.Event_CheckNigeruForbid(escapeUnit);
    }

    private void EscapeCore_PutDefaultEscapeMessage(BattleUnit escapeUnit)
    {
        byte poke_cli = PokeIDtoClientID(escapeUnit.GetID());
        byte playerCliID = _mainModule.GetPlayerClientID();

        // True when the escaping unit's client is not a friend of the player's client.
        bool opponentToPlayer = !GetBattleEnvUtil().IsFriendClientId(poke_cli, playerCliID);
        if (opponentToPlayer)
        {
            // An opposing unit gets a message only against a wild competitor. In other competitor
            // types an opposing escape is silent here.
            if (GetCompetitor() == BattleCompetitor.Wild)
            {
                int[] param = [escapeUnit.GetID()];
                // The unit's own ID is passed as the message's single parameter.
                _serverCommandPutter.MessageStdSE(escapeUnit.GetID(), 571, 0, param);
            }
        }
        else
        {
            // A unit on the player's side uses a different standard message with no parameter
            // array.
            _serverCommandPutter.MessageStdSE(escapeUnit.GetID(), 568, 0);
        }
    }
    // =====================================================================
    // CHECK_EXP_GET
    // メソッド: CheckExpGet
    //   private: Execute, CalcExp, IsExpProvidePoke, CanPlayWinWildBGM, PlayWinWildBGM, IsPlayerSideAlive, GetExp
    // メソッド: GetExp
    //   private: Execute, AddEffortPower, AddEffortPowerSingle, AddExpByFaced,
    //            AddExpByGakusyuSouti, CheckRightsOfGettingExp, PutActCommandSetParam
    // =====================================================================

    /// <summary>
    /// 条件を満たしていれば経験値取得処理を実行します。
    /// </summary>
    private bool CheckExpGet_Execute()
    {
        // With the experience sequence disabled, nothing is calculated and no dead entries are
        // marked as checked.
        if (!_mainModule.IsExpSeqEnable()) return false;

        // A fresh container each call means only the dead entries that are new since the last call
        // contribute.
        var expContainer = new ExpCalcContainer();
        CheckExpGet_CalcExp(expContainer);

        // Win BGM and every experience command depend on CalcExp having produced some experience.
        if (expContainer.IsExpExist())
        {
            // The BGM command is put before any experience command.
            if (CheckExpGet_CanPlayWinWildBGM())
            {
                CheckExpGet_PlayWinWildBGM();
            }

            return CheckExpGet_GetExp(expContainer);
        }

        return false;
    }

    /// <summary>
    /// 死亡ポケモンリストから経験値を計算します。
    /// </summary>
    private void CheckExpGet_CalcExp(ExpCalcContainer expContainer)
    {
        byte playerCliID = _mainModule.GetPlayerClientID();
        BattleParty party = GetPokeParty(playerCliID);
        DeadRec deadRec = _battleEnv.GetDeadRec();

        // Index 0 of the dead record is used for the count, ID and flags alike.
        byte deadCount = deadRec.GetCount(0);
        for (byte i = 0; i < deadCount; i++)
        {
            // Entries already flagged were handled on an earlier call, so each fainted unit yields
            // experience at most once.
            if (!deadRec.GetExpCheckedFlag(0, i))
            {
                uint deadPokeID = deadRec.GetPokeId(0, i);

                // Only units on Side2nd give experience.
                if (CheckExpGet_IsExpProvidePoke(deadPokeID))
                {
                    BattleUnit deadUnit = GetUnitParam(deadPokeID);
                    // When the unit or the party cannot be found, the calculation is skipped but
                    // the entry is still flagged below.
                    if (deadUnit != null && party != null)
                    {
                        ExpCalculator.CalcExp(expContainer, _mainModule, _battleEnv, party, deadUnit);
                    }
                }

                // The flag is set even for entries that gave nothing, such as Side2nd-excluded
                // units, so each entry is examined exactly once.
                deadRec.SetExpCheckedFlag(0, i);
            }
        }
    }

    private bool CheckExpGet_IsExpProvidePoke(uint deadPokeID)
    {
        return GetPokeSide(deadPokeID) == BattleSide.Side2nd;
    }

    private bool CheckExpGet_CanPlayWinWildBGM()
    {
        // All three must hold: a wild competitor, CheckShowdown true, and at least one living unit
        // on the player's side.
        if (GetCompetitor() == BattleCompetitor.Wild && CheckShowdown() && CheckExpGet_IsPlayerSideAlive())
        {
            return true;
        }
        return false;
    }

    private void CheckExpGet_PlayWinWildBGM()
    {
        // The BGM command is always given zero as its argument.
        uint grassMan = 0;
        _serverCommandPutter.ActPlayWinBGM(grassMan);
    }

    private bool CheckExpGet_IsPlayerSideAlive()
    {
        byte playr_cliID = _mainModule.GetPlayerClientID();
        // The player's client side is narrowed to a byte and then treated as a BattleSide for the
        // all-dead check.
        byte wkIndex = (byte)GetBattleEnvUtil().GetClientSide(playr_cliID);
        return !SectionUtil.CheckAllDeadSide(_battleEnv, (BattleSide)wkIndex);
    }

    private bool CheckExpGet_GetExp(ExpCalcContainer expContainer)
    {
        byte playerCliID = _mainModule.GetPlayerClientID();
        BattleParty party = GetPokeParty(playerCliID);
        // Without a party, nothing is emitted and no experience counts as gained.
        if (party == null) return false;

        return GetExp_Execute(party, expContainer);
    }

    /// <summary>
    /// 経験値を取得させます。
    /// </summary>
    /// <param name="party">経験値を取得するポケモンのパーティ</param>
    /// <param name="expContainer">経験値計算結果</param>
    /// <returns>経験値を取得した/条件達成した場合 true</returns>
    private bool GetExp_Execute(BattleParty party, ExpCalcContainer expContainer)
    {
        bool norExpGetFlg = false;
        bool gakusyuSoutiFlg = false;
        bool isExpGakusyuSoutiEnable = false;

        // Opens the experience command group; ActAddExp at the end closes it, and every Add/Op
        // command in between belongs to it.
        _serverCommandPutter.ActAddExpInitParam();

        // Effort goes out for every eligible member before any experience command.
        GetExp_AddEffortPower(party, expContainer);
        // The first pass emits experience for units whose share is not GakusyuSouti-only. It
        // reports whether any GakusyuSouti-only share is waiting.
        GetExp_AddExpByFaced(ref norExpGetFlg, ref isExpGakusyuSoutiEnable, party, expContainer);

        if (isExpGakusyuSoutiEnable)
        {
            // The second pass runs only when such a share exists, so its commands follow all the
            // normal ones.
            GetExp_AddExpByGakusyuSouti(ref gakusyuSoutiFlg, party, expContainer);
        }

        // Parameters are put for every non-null member, whatever the rights check says.
        GetExp_PutActCommandSetParam(party, expContainer);
        _serverCommandPutter.ActAddExp();

        // True when either pass emitted at least one OpAddExp.
        return norExpGetFlg || gakusyuSoutiFlg;
    }

    /// <summary>
    /// 努力値を加算するクライアント指示を出力します。
    /// </summary>
    private void GetExp_AddEffortPower(BattleParty party, ExpCalcContainer expContainer)
    {
        // The party slot index also indexes expContainer.Work, so the work entries must line up
        // with party order.
        byte count = party.GetMemberCount();
        for (byte pokeCnt = 0; pokeCnt < count; pokeCnt++)
        {
            BattleUnit unit = party.GetMemberData(pokeCnt);
            if (unit == null) continue;

            ref ExpCalcWork expWork = ref expContainer.Work[pokeCnt];

            // Only the bool result matters here; the experience outputs are discarded.
            uint dummyExp = 0;
            bool dummyBool = false;
            // A unit at level 100 passes the check with exp left at 0, so it still receives effort
            // here. For example, Work.Exp 50 at level 100 gives effort but no OpAddExp.
            if (!GetExp_CheckRightsOfGettingExp(ref dummyExp, ref dummyBool, unit, expWork))
                continue;

            GetExp_AddEffortPowerSingle(unit, expWork);
        }
    }

    /// <summary>
    /// ポケモン一体に努力値を加算するクライアント指示を出力します。
    /// </summary>
    private void GetExp_AddEffortPowerSingle(BattleUnit unit, in ExpCalcWork expWork)
    {
        uint unitID = unit.GetID();
        bool isEffortValueFull = unit.IsEffortValueFull();

        // The six effort values go in the order Hp, Pow, Def, SpPow, SpDef, Agi, the same order
        // used by ActAddExpAddParam.
        _serverCommandPutter.AddEffort(
            unitID,
            expWork.Hp,
            expWork.Pow,
            expWork.Def,
            expWork.SpPow,
            expWork.SpDef,
            expWork.Agi
        );
    }

    /// <summary>
    /// 経験値を加算するクライアント指示を出力します。
    /// </summary>
    private void GetExp_AddExpByFaced(
        ref bool isExpGet,
        ref bool isGakusyuSoutiEnable,
        BattleParty party,
        ExpCalcContainer expContainer)
    {
        // Outputs are reset so a party with no eligible member reports false for both.
        isExpGet = false;
        isGakusyuSoutiEnable = false;

        byte count = party.GetMemberCount();
        for (byte pokeCnt = 0; pokeCnt < count; pokeCnt++)
        {
            BattleUnit unit = party.GetMemberData(pokeCnt);
            if (unit == null) continue;

            ref ExpCalcWork expWork = ref expContainer.Work[pokeCnt];

            uint exp = 0;
            bool isGakusyuSoutiOnly = false;
            if (!GetExp_CheckRightsOfGettingExp(ref exp, ref isGakusyuSoutiOnly, unit, expWork))
            {
                continue;
            }

            // A zero value here means an eligible unit at level 100 or more. Such a unit emits
            // nothing and adds nothing to the record.
            if (exp != 0)
            {
                // GakusyuSouti-only shares are only flagged here; their OpAddExp is put by the
                // second pass.
                if (isGakusyuSoutiOnly)
                {
                    isGakusyuSoutiEnable = true;
                }
                else
                {
                    _serverCommandPutter.OpAddExp(unit.GetID(), exp);
                    isExpGet = true;
                }
                // The gained-experience record is updated for both kinds in this pass, so the
                // second pass does not record again.
                _mainModule.AddRecordGainedExp(exp);
            }
        }
    }

    /// <summary>
    /// 経験値を加算するクライアント指示を出力します（学習装置専用）。
    /// </summary>
    private void GetExp_AddExpByGakusyuSouti(
        ref bool isExpGet,
        BattleParty party,
        ExpCalcContainer expContainer)
    {
        // Starts false so the caller's flag reflects only this pass.
        isExpGet = false;

        byte count = party.GetMemberCount();
        for (byte pokeCnt = 0; pokeCnt < count; pokeCnt++)
        {
            BattleUnit unit = party.GetMemberData(pokeCnt);
            if (unit == null) continue;

            ref ExpCalcWork expWork = ref expContainer.Work[pokeCnt];

            uint exp = 0;
            bool isGakusyuSoutiOnly = false;
            // The return value is ignored. Because outputs are reset first, rejected units come
            // back with exp 0 and fail the test below.
            GetExp_CheckRightsOfGettingExp(ref exp, ref isGakusyuSoutiOnly, unit, expWork);

            // Only GakusyuSouti-only shares are emitted here. Normal shares were already put in
            // the first pass and are not repeated.
            if (exp != 0 && isGakusyuSoutiOnly)
            {
                _serverCommandPutter.OpAddExp(unit.GetID(), exp);
                isExpGet = true;
            }
        }
    }

    /// <summary>
    /// 経験値を取得する権利の判定を行います。
    /// </summary>
    /// <param name="exp">取得する経験値</param>
    /// <param name="isGakusyuSoutiOnly">学習装置のみ</param>
    /// <param name="unit">モンスター</param>
    /// <param name="expWork">経験値ワーク</param>
    /// <returns>取得できる場合 true</returns>
    private static bool GetExp_CheckRightsOfGettingExp(
        ref uint exp,
        ref bool isGakusyuSoutiOnly,
        BattleUnit unit,
        in ExpCalcWork expWork)
    {
        // Every early return leaves exp at 0 and isGakusyuSoutiOnly false, which callers rely on.
        exp = 0;
        isGakusyuSoutiOnly = false;

        // Units that cannot fight get neither effort nor experience.
        if (!unit.IsFightEnable()) return false;
        // A work entry with zero experience also blocks effort, because AddEffortPower uses this
        // same check.
        if (expWork.Exp == 0) return false;

        // Level 100 or more still counts as eligible but keeps exp at 0. The unit passes for
        // effort and is filtered out of experience by the exp != 0 tests.
        if (unit.GetLevel() >= 100)
        {
            return true;
        }

        // Below level 100, the calculated share and its GakusyuSouti-only marking are handed back
        // unchanged.
        exp = expWork.Exp;
        isGakusyuSoutiOnly = expWork.IsGakusyuSoutiOnly;
        return true;
    }

    /// <summary>
    /// 経験値計算結果のアクションコマンドにパラメータを出力します。
    /// </summary>
    private void GetExp_PutActCommandSetParam(BattleParty party, ExpCalcContainer expContainer)
    {
        byte count = party.GetMemberCount();
        for (byte pokeCnt = 0; pokeCnt < count; pokeCnt++)
        {
            BattleUnit unit = party.GetMemberData(pokeCnt);
            if (unit == null) continue;

            ref ExpCalcWork expWork = ref expContainer.Work[pokeCnt];

            // Raw work values are emitted, including the experience of units the rights check
            // rejects or holds at 0.
            _serverCommandPutter.ActAddExpAddParam(
                unit.GetID(),
                expWork.Exp,
                expWork.Hp,
                expWork.Pow,
                expWork.Def,
                expWork.SpPow,
                expWork.SpDef,
                expWork.Agi
            );
        }
    }

    // =====================================================================
    // SIDE_EFFECT_ADD
    // メソッド: SideEffectAdd
    //   public: ExecuteSideEffectAdd
    //   private: OnSuccess
    // =====================================================================

    private const int MAX_SIDE_COUNT = 4;

    /// <summary>
    /// Effect indices 0 to 18 are tested as bits in the descriptions' Flags and cast to
    /// BtlSideEffect.
    /// </summary>
    private const int SIDE_EFFECT_COUNT = 19;

    /// <summary>
    /// A success effect number equal to this value means no effect command is put.
    /// </summary>
    private const int NULL_EFFECT_NO = 269;

    /// <summary>
    /// サイド効果の追加を実行します。
    /// </summary>
    public SideEffectAddResult ExecuteSideEffectAdd(SideEffectAddDescription desc)
    {
        // Fails unless at least one expanded side accepts the effect.
        var result = new SideEffectAddResult { IsSucceeded = false };

        // Event handlers may adjust desc.Cont by reference; the adjusted value is what gets added
        // below.
        _eventLauncher.Event_CheckSideEffectParam(desc.PokeID, desc.Effect, desc.Side, ref desc.Cont);

        var sideArray = new BattleSide[MAX_SIDE_COUNT];
        // ExpandSide fills sideArray and returns how many entries are valid; only those are
        // iterated.
        byte addSide = GetBattleEnvUtil().ExpandSide(sideArray, desc.Side);

        for (int i = 0; i < addSide; i++)
        {
            // Each side is tried on its own. A side that refuses the effect gets no handler and no
            // message, while the other sides still proceed.
            bool sideEffectAdd = _serverCommandPutter.SideEffectAdd(sideArray[i], desc.Effect, desc.Cont);
            if (sideEffectAdd)
            {
                // The handler is registered only after the add command succeeds, and the success
                // output follows for that same side.
                _serverCommandPutter.AddSideHandler(sideArray[i], desc.Effect, desc.Cont);
                SideEffect_OnSuccess(desc, sideArray[i]);
                result.IsSucceeded = true;
            }
        }

        return result;
    }

    private void SideEffect_OnSuccess(SideEffectAddDescription desc, BattleSide side)
    {
        // The effect is played at the position of desc.PokeID, not at the side the effect landed
        // on.
        if (desc.SuccessEffectNo != NULL_EFFECT_NO)
            _serverCommandPutter.EffectByPos(PokeIdToPokePos(desc.PokeID), desc.SuccessEffectNo);

        var msg = desc.SuccessMessage;
        // When set, argument 0 is replaced with the side number, so one description yields a
        // message per side.
        if (desc.IsReplaceSuccessMessageArgs0ByExpandSide)
            msg.ChangeArg(0, (byte)side);

        _serverCommandPutter.Message(desc.PokeID, msg);
    }

    // =====================================================================
    // SIDE_EFFECT_REMOVE
    // メソッド: SideEffectRemove
    //   public: ExecuteSideEffectRemove
    // =====================================================================

    /// <summary>
    /// サイド効果の除去を実行します。
    /// </summary>
    public SideEffectRemoveResult ExecuteSideEffectRemove(SideEffectRemoveDescription desc)
    {
        var result = new SideEffectRemoveResult { IsSucceeded = false };
        bool removed = false;
        // Records which effect indices were removed on at least one side; it drives the messages
        // after the window opens.
        var removeEffArray = new bool[SIDE_EFFECT_COUNT];

        var expandSides = new BattleSide[MAX_SIDE_COUNT];
        // The expanded side list bounds the outer loop.
        byte expandSideCount = GetBattleEnvUtil().ExpandSide(expandSides, desc.Side);

        // 各サイドでフラグが 1 のエフェクトを除去する
        for (int sideIdx = 0; sideIdx < expandSideCount; sideIdx++)
        {
            for (int i = 0; i < SIDE_EFFECT_COUNT; i++)
            {
                // Only effect indices whose bit is set in desc.Flags are attempted.
                if (!BitFlagArray.Check(desc.Flags, (uint)i))
                    continue;

                bool sideEffectRemove = _serverCommandPutter.SideEffectRemove(expandSides[sideIdx], (BtlSideEffect)i);
                if (sideEffectRemove)
                {
                    _serverCommandPutter.RemoveSideHandler(expandSides[sideIdx], (BtlSideEffect)i);
                    // Removal on any one side marks the index, and the handler is removed only
                    // where the remove command succeeded.
                    removeEffArray[i] = true;
                    removed = true;
                }
            }
        }

        // The window opens only when something was removed, keeping TokWinIn and TokWinOut paired.
        if (removed && desc.IsTokuseiWindowDisplay)
            _serverCommandPutter.TokWinIn(desc.PokeID);

        // Messages come after all removals, grouped by effect rather than by side.
        for (int i = 0; i < SIDE_EFFECT_COUNT; i++)
        {
            if (!removeEffArray[i]) continue;

            // The side is expanded again, and each expanded side gets an off message for every
            // effect removed on at least one side.
            var sides = new BattleSide[MAX_SIDE_COUNT];
            byte addSide = GetBattleEnvUtil().ExpandSide(sides, desc.Side);
            for (int sideCount = 0; sideCount < addSide; sideCount++)
                _serverCommandPutter.MessageSideEffectOff(desc.PokeID, sides[sideCount], (BtlSideEffect)i);
        }

        if (removed && desc.IsTokuseiWindowDisplay)
            _serverCommandPutter.TokWinOut(desc.PokeID);

        // True when any flagged effect was removed on any side.
        result.IsSucceeded = removed;
        return result;
    }

    // =====================================================================
    // SIDE_EFFECT_SLEEP
    // メソッド: SideEffectSleep
    //   public: ExecuteSideEffectSleep
    // =====================================================================

    /// <summary>
    /// サイド効果の睡眠/起床を実行します。
    /// </summary>
    public SideEffectSleepResult ExecuteSideEffectSleep(SideEffectSleepDescription desc)
    {
        var result = new SideEffectSleepResult { IsSucceeded = false };

        var sideArray = new BattleSide[MAX_SIDE_COUNT];
        // Every flagged effect is tried on every side returned here.
        byte sideCount = GetBattleEnvUtil().ExpandSide(sideArray, desc.Side);

        // 各サイドでフラグが 1 のエフェクトを処理する
        for (int sideIdx = 0; sideIdx < sideCount; sideIdx++)
        {
            for (int i = 0; i < SIDE_EFFECT_COUNT; i++)
            {
                if (!BitFlagArray.Check(desc.Flags, (uint)i))
                    continue;

                bool SleepSideHandler;
                // WakeUpFlag applies to all flagged effects: all are woken or all are put to
                // sleep.
                if (desc.WakeUpFlag)
                    SleepSideHandler = _serverCommandPutter.WakeSideHandler(sideArray[sideIdx], (BtlSideEffect)i);
                else
                    SleepSideHandler = _serverCommandPutter.SleepSideHandler(sideArray[sideIdx], (BtlSideEffect)i);

                // One accepted handler on any side is enough for success.
                if (SleepSideHandler)
                    result.IsSucceeded = true;
            }
        }

        return result;
    }

    // =====================================================================
    // SIDE_EFFECT_SWAP
    // メソッド: SIDE_EFFECT_SWAP
    //   public: ExecuteSideEffectSwap
    // =====================================================================

    /// <summary>
    /// サイド効果の交換を実行します。
    /// </summary>
    public SideEffectSwapResult ExecuteSideEffectSwap(SideEffectSwapDescription desc)
    {
        var result = new SideEffectSwapResult { IsChanged = false };

        // Swapping a side with itself, or passing SideCount for either side, returns unchanged
        // without any command.
        if (desc.Side1 == desc.Side2 || desc.Side1 == BattleSide.SideCount || desc.Side2 == BattleSide.SideCount)
            return result;

        for (int i = 0; i < SIDE_EFFECT_COUNT; i++)
        {
            // All effect indices are walked; CheckFunc narrows them.
            var sideEffect = (BtlSideEffect)i;

            // チェック関数が設定されている場合は実行、NULL の場合は全てを交換
            if (desc.CheckFunc != null && !desc.CheckFunc(sideEffect))
                continue;

            // Success means at least one effect was swapped between the two sides.
            bool SideEffectSwap = _serverCommandPutter.SideEffectSwap(desc.Side1, desc.Side2, sideEffect);
            if (SideEffectSwap)
                result.IsChanged = true;
        }

        return result;
    }

    // =====================================================================
    // FIELD_EFFECT_ADD
    // メソッド: FIELD_EFFECT_ADD
    //   public: ExecuteFieldEffectAdd
    //   private: AddFieldEffect, GetDefaultSuccessMessage_Ground, AfterFieldEffectAdd,
    //            AfterKagakuhenkaGas, JuryokuCheck, JuryokuCheck_CureSick
    // =====================================================================

    /// <summary>
    /// フィールド効果の追加を実行します。
    /// </summary>
    public FieldEffectAddResult ExecuteFieldEffectAdd(FieldEffectAddDescription desc)
    {
        var result = new FieldEffectAddResult { IsSucceeded = false };

        // The ability window covers only the add step; effect and message output come after
        // TokWinOut.
        if (desc.IsDisplayTokuseiWindow)
            _serverCommandPutter.TokWinIn(desc.PokeID);

        bool success;
        // The default message stays disabled unless a ground change succeeds with a recognized
        // ground.
        var defMsg = new StrParam();

        if (desc.Effect == FieldEffectType.Ground)
        {
            // Event handlers may change desc.Cont before the ground change uses it.
            _eventLauncher.Event_ChangeGroundBefore(desc.PokeID, desc.Ground, ref desc.Cont);

            success = ChangeGround_Execute(desc.Ground, desc.Cont, desc.GroundCause);
            if (success)
                FieldEffect_GetDefaultSuccessMessage_Ground(desc.Ground, desc.GroundCause, ref defMsg);
        }
        else
        {
            // Other effects go through FieldEffect_AddFieldEffect, which refuses an effect that is
            // already active.
            success = FieldEffect_AddFieldEffect(desc.Effect, desc.Cont, desc.IsAddDependPoke, desc.PokeID);
        }

        if (desc.IsDisplayTokuseiWindow)
            _serverCommandPutter.TokWinOut(desc.PokeID);

        if (success)
        {
            result.IsSucceeded = true;

            // Suppressing the message skips both the effect and the text, but the after-events
            // below still fire.
            if (!desc.IsSuccessMessageDisable)
            {
                if (desc.SuccessEffectNo != NULL_EFFECT_NO)
                    _serverCommandPutter.EffectByPos(PokeIdToPokePos(desc.PokeID), desc.SuccessEffectNo);

                // An explicit success message wins. The default ground message is used only when
                // none was given.
                if (desc.SuccessMessage.IsEnable())
                    _serverCommandPutter.Message(desc.PokeID, desc.SuccessMessage);
                else if (defMsg.IsEnable())
                    _serverCommandPutter.Message(desc.PokeID, defMsg);
            }

            // Ground changes fire their own after-event; other effects fire the field after-event
            // and then follow-up handling.
            if (desc.Effect == FieldEffectType.Ground)
            {
                _eventLauncher.Event_ChangeGroundAfter(desc.PokeID, desc.Ground);
            }
            else
            {
                _eventLauncher.Event_ChangeFieldAfter(desc.PokeID, desc.Effect);
                FieldEffect_AfterFieldEffectAdd(desc.Effect, desc.PokeID);
            }

            // Adding Gravity also runs the per-unit checks on the front units.
            if (desc.Effect == FieldEffectType.Gravity)
                FieldEffect_JuryokuCheck(desc.PokeID);
        }

        return result;
    }

    private bool FieldEffect_AddFieldEffect(FieldEffectType effect, SickCont cont, bool isAddDependPoke, byte pokeID)
    {
        // An effect that is already active fails with no command, so re-adding it does not refresh
        // its duration.
        if (GetFieldStatus().CheckEffect(effect))
            return false;

        // Only the low byte of cont.Param is passed to the handler.
        _serverCommandPutter.AddFieldHandler(effect, (byte)cont.Param);
        _serverCommandPutter.AddFieldEffect(effect, cont);

        // The depending unit is registered only when the description asks for it.
        if (isAddDependPoke)
            _serverCommandPutter.AddFieldEffectDependPoke(effect, pokeID);

        return true;
    }

    private static void FieldEffect_GetDefaultSuccessMessage_Ground(BattleGround ground, ChangeTerrainCause cause, ref StrParam msg)
    {
        ushort strId;

        // A battle-start cause uses a different message set from any other cause.
        if (cause == ChangeTerrainCause.OnBattleStart)
        {
            strId = ground switch
            {
                BattleGround.Grassy => 981,
                BattleGround.Misty => 982,
                BattleGround.Electric => 983,
                BattleGround.Psychic => 984,
                _ => 0,
            };
        }
        else
        {
            strId = ground switch
            {
                BattleGround.Grassy => 704,
                BattleGround.Misty => 706,
                BattleGround.Electric => 708,
                BattleGround.Psychic => 828,
                _ => 0,
            };
        }

        // An unlisted ground gives 0 and leaves msg untouched, so the caller's default message
        // stays disabled.
        if (strId != 0)
            msg.Setup(BattleStringType.Std, strId);
    }

    private void FieldEffect_AfterFieldEffectAdd(FieldEffectType effect, byte pokeID)
    {
        // Only NeutralizingGas has follow-up handling after being added.
        if (effect == FieldEffectType.NeutralizingGas)
            FieldEffect_AfterKagakuhenkaGas(pokeID);
    }

    private void FieldEffect_AfterKagakuhenkaGas(byte pokeID)
    {
        // With more than one depending unit registered, the disabling pass is skipped. It runs
        // only when the count is one or less.
        if (GetFieldStatus().GetDependPokeCount(FieldEffectType.NeutralizingGas) > 1)
            return;

        var frontAccessor = new FrontPokeAccessor(_battleEnv.GetBattleEnvUtil(), _battleEnv.GetPokeCon());
        var pokeSet = new PokeSet();
        BattleUnit pp;

        while (frontAccessor.GetNext(out pp))
        {
            // Units whose ability cannot change, units under GastroAcid, and units whose own
            // ability is Kagakuhenkagasu are left out.
            if (BattleCalcHelpers.IsNeverChangeTokusei(pp.GetTokuseiNo()))
                continue;

            if (pp.CheckSick(WazaSick.GastroAcid))
                continue;

            if (pp.GetTokuseiNo() == TokuseiNo.Kagakuhenkagasu)
                continue;

            pokeSet.Add(pp);
        }

        // Units are sorted by agility and the cursor is reset before iterating, so abilities are
        // disabled in that order.
        SortByAgility_Execute(pokeSet);
        pokeSet.SeekStart();

        BattleUnit p;
        while ((p = pokeSet.SeekNext()) != null)
            TokuseiDisabled_Execute(p);
    }

    private void FieldEffect_JuryokuCheck(byte userPokeID)
    {
        // At most 6 front unit IDs are collected first, so the loop below works on a fixed list.
        var idArray = new byte[6];
        var frontAccessor = new FrontPokeAccessor(_battleEnv.GetBattleEnvUtil(), _battleEnv.GetPokeCon());
        byte numCount = 0;
        BattleUnit front;
        while (numCount < idArray.Length && frontAccessor.GetNext(out front))
            idArray[numCount++] = front.GetID();

        for (int i = 0; i < numCount; i++)
        {
            byte targetId = idArray[i];
            BattleUnit p = GetUnitParam(targetId);
            bool cureSick = false;

            // The SoraWoTobu hide is cancelled. A unit also carrying FreeFall gets cureSick true,
            // which skips forcing its action to done.
            if (p.CONTFLAG_Get(ContFlag.SoraWoTobu))
            {
                if (p.CheckSick(WazaSick.FreeFall))
                    cureSick = true;

                TameHideCancel_Execute(p, ContFlag.SoraWoTobu, cureSick);
            }

            // A unit holding a FreeFall target releases it without reappearance commands for
            // either unit.
            if (p.COUNTER_Get(Counter.FreeFall) != 0)
                FreeFall_Release_Execute(p, false, false);

            // MagnetRise is cured with its standard message disabled and no extra message.
            if (p.CheckSick(WazaSick.MagnetRise))
            {
                JuryokuCheck_CureSick(p, WazaSick.MagnetRise);
            }

            // Telekinesis is cured the same way but is followed by the JyuryokuFall message for
            // that unit.
            if (p.CheckSick(WazaSick.Telekinesis))
            {
                JuryokuCheck_CureSick(p, WazaSick.Telekinesis);
                _serverCommandPutter.MessageSet(targetId, BattleMessageId.JyuryokuFall, targetId, 0);
            }
        }
    }

    private void JuryokuCheck_CureSick(BattleUnit unit, WazaSick sick)
    {
        // The unit is both the causing ID and the single target, and the standard cure message is
        // suppressed.
        var desc = new CureSickDescription
        {
            PokeID = unit.GetID(),
            Sick = (WazaSickExtended)sick,
            TargetPokeID = [unit.GetID()],
            TargetPokeCount = 1,
            IsStandardMessageDisable = true,
        };
        ExecuteCureSick(desc);
    }

    // =====================================================================
    // FROM_EVENT_FIELD_EFFECT_REMOVE
    // メソッド: FromEvent_FieldEffect_Remove
    //   public: ExecuteFromEventFieldEffectRemove
    //   private: FieldEffect_End, FieldEffect_End_Remove, FieldEffect_End_PutRemovedMessage,
    //            FieldEffect_End_CheckItemReactionAll, FieldEffect_End_ResetGround,
    //            FieldEffect_End_ResetKagakuhenkaGas
    // =====================================================================

    /// <summary>
    /// イベント由来のフィールド効果除去を実行します。
    /// </summary>
    public FromEventFieldEffectRemoveResult ExecuteFromEventFieldEffectRemove(FromEventFieldEffectRemoveDescription desc)
    {
        var result = new FromEventFieldEffectRemoveResult();
        // The result simply mirrors whether the end step removed something.
        result.IsSucceeded = FieldEffect_End_Execute(desc.Effect, desc.DependPoke);
        return result;
    }

    private bool FieldEffect_End_Execute(FieldEffectType effect, BattleUnit dependPoke)
    {
        // A failed removal stops here: no handler removal, message or follow-up.
        bool success = FieldEffect_End_Remove(effect, dependPoke);
        if (!success) return false;

        // The handler is removed before the message and the per-effect follow-ups.
        _serverCommandPutter.RemoveFieldHandler(effect);
        FieldEffect_End_PutRemovedMessage(effect);

        // Only MagicRoom, Ground and NeutralizingGas have follow-ups after ending.
        if (effect == FieldEffectType.MagicRoom)
            FieldEffect_End_CheckItemReactionAll();

        if (effect == FieldEffectType.Ground)
            FieldEffect_End_ResetGround();

        if (effect == FieldEffectType.NeutralizingGas)
            FieldEffect_End_ResetKagakuhenkaGas();

        return true;
    }

    private bool FieldEffect_End_Remove(FieldEffectType effect, BattleUnit dependPoke)
    {
        // Ending a ground effect when the ground is already None fails at once.
        if (effect == FieldEffectType.Ground)
        {
            if (_battleEnv.GetFieldStatus().GetGround() == BattleGround.None)
                return false;
        }

        // With a depending unit, only that unit's dependency is removed; otherwise the whole
        // effect is removed.
        if (dependPoke != null)
            return _serverCommandPutter.RemoveFieldEffectDependPoke(dependPoke, effect);
        else
            return _serverCommandPutter.RemoveFieldEffect(effect);
    }

    private void FieldEffect_End_PutRemovedMessage(FieldEffectType effect)
    {
        ushort strId = 0;

        switch (effect)
        {
            case FieldEffectType.Ground:
            {
                // The ground read here is the value at the moment this runs, after the removal
                // command was put; it selects the message.
                BattleGround ground = _battleEnv.GetFieldStatus().GetGround();
                strId = ground switch
                {
                    BattleGround.Grassy => 705,
                    BattleGround.Misty => 707,
                    BattleGround.Electric => 709,
                    BattleGround.Psychic => 829,
                    _ => 0,
                };
            }
            break;

            // Each of these effects maps to one fixed standard message.
            case FieldEffectType.TrickRoom: strId = 615; break;
            case FieldEffectType.Gravity: strId = 617; break;
            case FieldEffectType.WonderRoom: strId = 682; break;
            case FieldEffectType.MagicRoom: strId = 684; break;
            case FieldEffectType.NeutralizingGas: strId = 890; break;
        }

        // Effects without a mapped message, and unlisted grounds, produce no message.
        if (strId != 0)
        {
            var msg = new StrParam();
            msg.Setup(BattleStringType.Std, strId);
            // The message is put with 0 as the unit ID.
            _serverCommandPutter.Message(0, msg);
        }
    }

    private void FieldEffect_End_CheckItemReactionAll()
    {
        // After MagicRoom ends, every front unit re-checks its item reaction in agility order with
        // the General bit.
        var frontAccessor = new FrontPokeAccessor(_battleEnv.GetBattleEnvUtil(), _battleEnv.GetPokeCon());
        var pokeSet = new PokeSet();
        BattleUnit pp;

        while (frontAccessor.GetNext(out pp))
            pokeSet.Add(pp);

        SortByAgility_Execute(pokeSet);

        pokeSet.SeekStart();
        BattleUnit p;
        while ((p = pokeSet.SeekNext()) != null)
            CheckItemReaction_Execute(p.GetID(), ItemReactionBit.General);
    }

    private void FieldEffect_End_ResetGround()
    {
        // 何もしない
    }

    private void FieldEffect_End_ResetKagakuhenkaGas()
    {
        // After the gas ends, every front unit gets the ability-changed after-event in agility
        // order, with no exclusions.
        var frontAccessor = new FrontPokeAccessor(_battleEnv.GetBattleEnvUtil(), _battleEnv.GetPokeCon());
        var pokeSet = new PokeSet();
        BattleUnit pp;

        while (frontAccessor.GetNext(out pp))
            pokeSet.Add(pp);

        SortByAgility_Execute(pokeSet);

        pokeSet.SeekStart();
        BattleUnit p;
        while ((p = pokeSet.SeekNext()) != null)
            _eventLauncher.Event_ChangeTokuseiAfter(p.GetID());
    }

    // =====================================================================
    // TAME_HIDE_CANCEL
    // メソッド: TameHideCancel
    //   private: TameHideCancel_Execute, FreeFall_Release_Execute
    // =====================================================================

    /// <summary>
    /// ため隠れのキャンセルを実行します。
    /// </summary>
    private bool TameHideCancel_Execute(BattleUnit unit, ContFlag hideContFlag, bool isOmitCancelAction)
    {
        // Returns false with no command when the unit lacks the given hide flag.
        if (!unit.CONTFLAG_Get(hideContFlag))
            return false;

        _serverCommandPutter.ResetContFlag(unit, hideContFlag);

        // A ChargeLock on the unit is cured silently along with the hide.
        if (unit.CheckSick(WazaSick.ChargeLock))
        {
            var cureSickDesc = new CureSickDescription
            {
                PokeID = unit.GetID(),
                Sick = (WazaSickExtended)WazaSick.ChargeLock,
                TargetPokeID = [unit.GetID()],
                TargetPokeCount = 1,
                IsStandardMessageDisable = true,
            };
            ExecuteCureSick(cureSickDesc);
        }

        // The unit is shown again before its action may be forced to done.
        _serverCommandPutter.ActTameWazaHide(unit.GetID(), false);

        // Unless told to omit it, the unit's pending action is forced to done, so it will not act
        // later.
        if (!isOmitCancelAction)
            _actionContainer.ForceDone(unit.GetID());

        return true;
    }

    /// <summary>
    /// フリーフォールの解除を実行します。
    /// </summary>
    private void FreeFall_Release_Execute(BattleUnit attacker, bool canAppearSelf, bool canAppearTarget)
    {
        // The counter holds the held target's ID, and 0 means no target.
        uint targetID = attacker.COUNTER_Get(Counter.FreeFall);
        if (targetID == 0) return;

        BattleUnit targetPoke = GetUnitParam(targetID);

        // The target is cured and unhidden only while it still carries FreeFall; otherwise only
        // the attacker side is reset.
        if (targetPoke.CheckSick(WazaSick.FreeFall))
        {
            var cureSickDesc = new CureSickDescription
            {
                PokeID = targetPoke.GetID(),
                Sick = (WazaSickExtended)WazaSick.FreeFall,
                TargetPokeID = [targetPoke.GetID()],
                TargetPokeCount = 1,
                IsStandardMessageDisable = true,
            };
            ExecuteCureSick(cureSickDesc);

            _serverCommandPutter.ResetContFlag(targetPoke, ContFlag.SoraWoTobu);

            // Reappearance and the end message for the target are put only when requested.
            if (canAppearTarget)
            {
                _serverCommandPutter.ActTameWazaHide(targetPoke.GetID(), false);
                _serverCommandPutter.MessageSet(targetPoke.GetID(), targetPoke, BattleMessageId.FreeFallEnd);
            }
        }

        // The attacker's counter is cleared whenever it held a target, whether or not the target
        // still had FreeFall.
        _serverCommandPutter.SetBppCounter(attacker, Counter.FreeFall, 0);

        // The attacker reappears only when requested and still alive.
        if (canAppearSelf && !attacker.IsDead())
            _serverCommandPutter.ActTameWazaHide(attacker.GetID(), false);
    }

    // =====================================================================
    // FROM_EVENT_CHANGE_WEATHER
    // メソッド: FromEvent_ChangeWeather
    //   public: ExecuteFromEventChangeWeather
    //   private: EndByAirLock, EndWeather, Change
    // =====================================================================

    /// <summary>
    /// イベント由来の天候変更を実行します。
    /// </summary>
    public FromEventChangeWeatherResult ExecuteFromEventChangeWeather(FromEventChangeWeatherDescription desc)
    {
        var result = new FromEventChangeWeatherResult { IsSucceeded = false };

        // None means ending the weather, and ByAirLock chooses between the two ways of ending it.
        if (desc.Weather == BattleWeather.None)
        {
            if (desc.ByAirLock)
            {
                // The air-lock path always reports success. The plain ending path leaves
                // IsSucceeded false.
                ChangeWeather_EndByAirLock(desc.UserPokeID, desc.IsDisplayTokuseiWindow, desc.SuccessMessage);
                result.IsSucceeded = true;
            }
            else
            {
                ChangeWeather_EndWeather();
            }
        }
        else
        {
            // Any other weather goes through ChangeWeather_Change, which decides success.
            result.IsSucceeded = ChangeWeather_Change(desc);
        }

        return result;
    }

    private void ChangeWeather_EndByAirLock(byte userPokeID, bool isTokuseiWindowDisplay, StrParam successMessage)
    {
        BattleUnit p = GetUnitParam(userPokeID);

        if (isTokuseiWindowDisplay)
            _serverCommandPutter.TokWinIn(p);

        // The success message is put unconditionally, inside the ability window when one is shown.
        _serverCommandPutter.Message(userPokeID, successMessage);

        // The air-lock event fires before the window closes, so its output appears inside the
        // window.
        _eventLauncher.Event_NotifyAirLock();

        if (isTokuseiWindowDisplay)
            _serverCommandPutter.TokWinOut(p);
    }

}
