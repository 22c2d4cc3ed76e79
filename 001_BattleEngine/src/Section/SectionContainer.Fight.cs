/*
 * Runs one fight action from start to finish. The steps are a pre-fight pass that runs once,
 * start-of-move resolution, running the move or handing it to a thief, queuing the move message,
 * end-of-move processing, and finally any reflected moves. WazaExec_Execute is the shared core.
 * The normal action reaches it, and stolen or reflected moves re-enter it with a new ActionDesc
 * that carries its own serial number. Damage flows from CalcDamage_Execute, which writes one
 * DamageCalcResult record per non-zero hit. FightDamageSide_Execute then turns those records into
 * HP commands, messages, records, reactions, additional effects and death checks. Steps share
 * state through the action shared data (message and effect params, the magic coat list) and
 * through turn flags.
 */
using BattleEngine.Action;
using BattleEngine.BattleEnv;
using BattleEngine.Core.Math;
using BattleEngine.Core.Types;
using BattleEngine.Event;
using BattleEngine.Daldedor.Unit;
using BattleEngine.Recorder;
using BattleEngine.ServerCommand;

namespace BattleEngine.Section;

public partial class SectionContainer
{
    // =========================================================================
    // ワザ → たたかう
    // =========================================================================

    /// <summary>たたかう処理</summary>
    /// <remarks>移植元: Fight_Execute</remarks>
    private void Fight_Execute(Action.PokeAction action)
    {
        // The flag is set before Fight_BeforeFirstFight runs. Only the first fight action reached
        // while the flag is clear triggers the pass, and later actions skip it until the flag is
        // cleared elsewhere.
        if (!_sharedData.GetTurnFlag(SectionTurnFlag.BeforeFirstFightProcessDone))
        {
            // 最初のたたかう直前で一度だけ通る処理
            _sharedData.SetTurnFlag(SectionTurnFlag.BeforeFirstFightProcessDone);
            Fight_BeforeFirstFight();
        }

        var attacker = action.Unit;
        // Both values are read before the move starts. WazaExecEnd_Execute therefore gets the hide
        // and move-lock state as it was at the start of this action, not as the move may have left
        // it. ContFlag.Max is the "no hide flag" result.
        bool hideReservedFlag = attacker.CONTFLAG_CheckWazaHide() != ContFlag.Max;
        bool isMoveLocked = attacker.CheckSick(WazaSick.MoveLock);

        // =======================================================================
        // ワザ実行開始・決定
        // =======================================================================

        var startResult = WazaExecStart_Execute(action);

        // =======================================================================
        // ワザ実行
        // =======================================================================

        var resultCode    = startResult.ResultCode;
        // This start-step value stands as the final result for every code except Succeeded, where
        // WazaExec_Execute replaces it.
        bool isWazaEffective = startResult.IsWazaEffective;
        bool isPPUsed        = startResult.IsPPUsed;
        var wazaParam        = startResult.WazaParam;
        var targetPos        = startResult.TargetPos;
        var targets          = startResult.Targets;
        var robParam         = startResult.RobParam;

        // Only Succeeded runs the attacker's move, and Robbed runs the thief's copy instead.
        // Failed, DelayWazaSet and CombiWazaReady do nothing here but still go on to the message,
        // end processing and magic coat steps below.
        switch (resultCode)
        {
            case WazaExecStartResultCode.Succeeded:
                isWazaEffective = WazaExec_Execute(attacker, wazaParam, action.Desc, targets);
                break;
            case WazaExecStartResultCode.Robbed:
                WazaRob_Execute(robParam, attacker, wazaParam.WazaId);
                break;
            case WazaExecStartResultCode.Failed:
            case WazaExecStartResultCode.DelayWazaSet:
            case WazaExecStartResultCode.CombiWazaReady:
                break;
        }

        // =======================================================================
        // ワザ後エフェクト
        // =======================================================================
        Fight_PutWazaMessage(attacker, wazaParam, targetPos);

        // End processing gets the move first chosen for the action (FightParam.Waza) as well as
        // the resolved wazaParam, which can differ. It also gets the PP flag from the start step
        // and the hide and lock state captured before the move.
        WazaExecEnd_Execute(attacker, wazaParam, action.FightParam.Waza,
                            targetPos, isWazaEffective, isPPUsed,
                            isMoveLocked, hideReservedFlag, action.Desc);

        // Reflections run last, after the original move has fully ended. They use the resolved
        // move ID and the targets recorded in the shared magic coat list.
        MagicCoat_Execute(wazaParam.WazaId);
    }

    // -------------------------------------------------------------------------
    // たたかう 補助
    // -------------------------------------------------------------------------

    /// <summary>Fight_Execute直前の最初の一回だけ通る処理</summary>
    /// <remarks>移植元: Fight_BeforeFirstFight</remarks>
    private void Fight_BeforeFirstFight()
    {
        // Every action slot is visited. Null slots and actions with no move (WazaNo.Null) are
        // skipped.
        for (uint pokeIdx = 0; pokeIdx < _actionContainer.GetCount(); pokeIdx++)
        {
            var action = _actionContainer.Get((byte)pokeIdx);
            if (action == null) continue;

            WazaNo wazaID = action.GetWazaId();
            if (wazaID == WazaNo.Null) continue;

            var attacker = action.Unit;
            uint pokeID  = attacker.GetID();
            // A temporary move handler exists only while the BeforeFight event fires, and it is
            // removed right after. If AddWazaHandler returns false, neither the event nor the
            // removal happens for that unit.
            if (_serverCommandPutter.AddWazaHandler(pokeID, wazaID, attacker.GetAgility()))
            {
                _eventLauncher.Event_BeforeFight(attacker, wazaID);
                _serverCommandPutter.RemoveWazaHandler(pokeID, wazaID);
            }
        }
    }

    /// <summary>ワザメッセージをサーバーコマンドに追加</summary>
    /// <remarks>移植元: Fight_PutWazaMessage</remarks>
    private void Fight_PutWazaMessage(
        BattleUnit attacker, in WazaParam wazaParam, PokePosition targetPos)
    {
        var sharedData = GetActionSharedData();

        // A message is placed only if a reserved command position exists. The fields are filled
        // just before placing it, so the message uses this action's attacker, resolved move and
        // target position even when the move failed or was robbed.
        if (sharedData.WazaMessageParam.IsReserved)
        {
            sharedData.WazaMessageParam.AttackerPokeID = attacker.GetID();
            sharedData.WazaMessageParam.Waza           = wazaParam.WazaId;
            sharedData.WazaMessageParam.TargetPos      = targetPos;
            sharedData.WazaMessageParam.NeedMsgDisplay = Fight_NeedWazaMessageDisplay(wazaParam.WazaId);

            _wazaCommandPutter.PutMessageToReservedPos(sharedData.WazaMessageParam, sharedData.WazaEffectParams);
        }
    }

    /// <summary>ワザメッセージ表示必要性判定</summary>
    /// <remarks>移植元: Fight_NeedWazaMessageDisplay</remarks>
    private bool Fight_NeedWazaMessageDisplay(WazaNo wazaID)
    {
        // Hensin always shows its message. Any other move shows it only while the shared effect
        // params are not marked done.
        if (wazaID == WazaNo.Hensin) return true; // へんしん専用処理
        return !GetActionSharedData().WazaEffectParams.IsDone;
    }

    // -------------------------------------------------------------------------
    // ワザ実行
    // -------------------------------------------------------------------------

    /// <summary>ワザ実行</summary>
    /// <remarks>移植元: WazaExec_Execute</remarks>
    private bool WazaExec_Execute(
        BattleUnit attacker, in WazaParam wazaParam, ActionDesc actionDesc, PokeSet targets)
    {
        WazaNo wazaNo   = wazaParam.WazaId;
        // The category is read up front but only used after charge handling, to pick the
        // plural-hit flag.
        WazaCategory wazaCategory = _wazaData.GetCategory(wazaNo);

        // 戦績：はねる・わるあがき使用回数カウント
        WazaExec_UpdateWazaExecRecord(attacker, wazaNo);

        // 溜めワザ処理
        if (WazaDataSystem.IsTameWaza(wazaNo))
        {
            // For a charge move, StartFail returns false. StartOK returns true, so the charging
            // turn counts as effective and stops here. ReleaseFail fires its event and returns
            // false. Any result not listed goes on to normal execution below.
            TameWazaResult tameResult = WazaExec_TameWaza_Execute(
                attacker, wazaParam, targets, GetActionSharedData().WazaEffectParams);
            switch (tameResult)
            {
                case TameWazaResult.StartFail:
                    return false;
                case TameWazaResult.StartOK:
                    return true;
                case TameWazaResult.ReleaseFail:
                    _eventLauncher.Event_TameReleaseFailed(attacker, targets, wazaParam);
                    return false;
            }
        }

        // ワザエフェクトのコマンド挿入位置を予約
        var wazaEffectReservedPos = new WazaEffectReservedPos();
        // The insert position is reserved before any events run. That way the effect commands made
        // later by WazaExec_Effect_Execute land at this point in the queue, ahead of commands
        // queued by the steps in between.
        wazaEffectReservedPos.Reserve(_serverCommandQueue);

        // ワザエフェクトパラメータのセットアップ
        GetActionSharedData().WazaEffectParams.Setup(
            attacker, targets, _battleEnv.GetPosPoke());

        // The start event can force the move on. Any mode other than None marks the effect params
        // enabled, whatever the invalidity check decides next.
        MoveForceEnableMode forceUseMode =
            _eventLauncher.Event_WazaExecuteStart(
                actionDesc, attacker, wazaParam, targets,
                GetActionSharedData().WazaEffectParams);

        if (forceUseMode != MoveForceEnableMode.None)
        {
            GetActionSharedData().WazaEffectParams.SetEnable();
        }

        // Only the damaging categories listed here pass true for plural hits; every other category
        // passes false.
        bool isUsePlural = false;
        switch (wazaCategory)
        {
            case WazaCategory.SimpleDamage:
            case WazaCategory.DamageSick:
            case WazaCategory.DamageEffect:
            case WazaCategory.DamageEffectUser:
            case WazaCategory.Drain:
            case WazaCategory.OneHitKO:
                isUsePlural = true;
                break;
        }

        // The flag starts false, and CheckWazaInvalid_Execute sets it through ref. A new DmgAffRec
        // is made for each execution, so affinity records never carry over from another move.
        bool isWazaEffective = false;
        var dmgAffRec = new DmgAffRec();
        CheckWazaInvalid_Execute(ref isWazaEffective, dmgAffRec,
                                 attacker, wazaParam, actionDesc, targets);

        // Category processing is skipped for an ineffective move. The effect, done event, use
        // count and death check below still run either way.
        if (isWazaEffective)
        {
            WazaExec_Category_Execute(attacker, wazaParam, actionDesc,
                                      dmgAffRec, targets,
                                      GetActionSharedData().WazaEffectParams,
                                      isUsePlural);
        }

        // The effective flag is passed so the effect step can tell a failed move from one that
        // landed, using the position reserved earlier.
        WazaExec_Effect_Execute(attacker, wazaParam, actionDesc,
                                GetActionSharedData().WazaEffectParams,
                                wazaEffectReservedPos, isWazaEffective);
        WazaExec_EventWazaExeDone(attacker.GetID(), wazaNo, actionDesc);
        // The use count is raised after the done event and before the death check.
        WazaExec_IncWazaUsedCount(attacker, wazaNo);
        WazaExec_CheckPokeDead(attacker);

        return isWazaEffective;
    }

    /// <summary>はねる・わるあがき使用回数を戦績に記録</summary>
    /// <remarks>移植元: WazaExec_UpdateWazaExecRecord</remarks>
    private void WazaExec_UpdateWazaExecRecord(BattleUnit attacker, WazaNo waza)
    {
        // Only units belonging to the player count toward these records; other units leave the
        // counters unchanged.
        if (!CheckPlayersPoke(attacker.GetID())) return;

        // The two checks are separate, but a move matches at most one of them.
        if (waza == WazaNo.Haneru)    _mainModule.IncrementRecordHaneruCount();
        if (waza == WazaNo.Waruagaki) _mainModule.IncrementRecordWaruagakiCount();
    }

    /// <summary>
    /// Fires the common end event with EventID.WazaExecuteDone. The unit ID is narrowed to byte for
    /// that event.
    /// </summary>
    private void WazaExec_EventWazaExeDone(uint pokeID, WazaNo waza, ActionDesc actionDesc)
    {
        _eventLauncher.Event_WazaExeEnd_Common(
            (byte)pokeID, waza, actionDesc, EventID.WazaExecuteDone);
    }

    /// <summary>ワザ使用回数カウント</summary>
    /// <remarks>移植元: WazaExec_IncWazaUsedCount</remarks>
    private void WazaExec_IncWazaUsedCount(BattleUnit attacker, WazaNo wazano)
    {
        uint pokeID  = attacker.GetID();
        byte wazaIdx = attacker.WAZA_SearchIdx(wazano);
        // An index of 4 or more is treated as not found, so a move outside the unit's four slots
        // does not raise any use count.
        if (wazaIdx < 4)
        {
            _serverCommandPutter.IncWazaUsedCount(pokeID, wazaIdx);
        }
    }

    /// <summary>ワザ使用後のポケモン死亡チェック</summary>
    /// <remarks>移植元: WazaExec_CheckPokeDead</remarks>
    private void WazaExec_CheckPokeDead(BattleUnit unit)
    {
        // The attacker's death check runs with null and true, the same arguments as the
        // all-substitute early exit in FightDamageSide_Execute.
        CheckPokeDead_Execute(unit, null, true);
    }

    // -------------------------------------------------------------------------
    // ふんだくる
    // -------------------------------------------------------------------------

    /// <summary>ふんだくる実行</summary>
    /// <remarks>移植元: WazaRob_Execute</remarks>
    private void WazaRob_Execute(
        WazaRobParam robParam, BattleUnit attacker, WazaNo actWaza)
    {
        // With no robbers nothing happens. When there are several, only the first entry is used.
        if (robParam.RobberCount == 0) return;

        byte robberPokeID = robParam.RobberPokeID[0];
        var  robberUnit   = GetUnitParam(robberPokeID);

        _eventLauncher.Event_WazaRob(robberUnit, attacker, actWaza);

        WazaParam robWazaParam = new WazaParam();
        // The thief's parameters are rebuilt through the GetWazaParam event for the robber, so
        // modifiers apply to the thief and not to the original user.
        _eventLauncher.Event_GetWazaParam(actWaza, actWaza, 0, robberUnit, ref robWazaParam);

        var robTargets = new PokeSet();
        byte robLevel  = 0;
        // Targets are registered again from the first recorded target position, with level 0.
        RegisterWazaTargets_Execute(
            robberUnit, robWazaParam, robParam.TargetPos[0], robLevel, robTargets);

        // 回復封じ：かいふくふうじ対応ワザ使用不可チェック
        if (WazaRob_IsFailedByKaihukuHuuji(robberUnit, robWazaParam))
        {
            // Heal block is checked before sound block, so a move that is both heal-blockable and
            // sound, used by a thief under both conditions, fails with RecoverBlock.
            _serverCommandPutter.MessageWazaExecuteFailed(
                robberUnit, robWazaParam.WazaId, MoveFailCause.RecoverBlock);
            return;
        }

        // じごくづき：音技使用不可チェック
        if (WazaRob_IsFailedByZigokuDuki(robberUnit, robWazaParam))
        {
            _serverCommandPutter.MessageWazaExecuteFailed(
                robberUnit, robWazaParam.WazaId, MoveFailCause.ThroatChop);
            return;
        }

        // The thief's move runs only after both block checks pass.
        WazaRob_WazaExec(robberUnit, robWazaParam, robTargets);
    }

    /// <summary>回復封じによるふんだくる失敗チェック</summary>
    private static bool WazaRob_IsFailedByKaihukuHuuji(
        BattleUnit attacker, in WazaParam wazaParam)
    {
        // Both the heal-block condition on the unit and the move's heal-block flag must hold for
        // the move to fail.
        return attacker.CheckSick(WazaSick.HealBlock) &&
               WazaDataSystem.IsKaihukuHuuziEnable(wazaParam.WazaId);
    }

    /// <summary>音技ロックによるふんだくる失敗チェック</summary>
    private static bool WazaRob_IsFailedByZigokuDuki(
        BattleUnit attacker, in WazaParam wazaParam)
    {
        // This fails only when the unit is sound-blocked and the move is a sound move.
        return attacker.CheckSick(WazaSick.SoundBlock) &&
               WazaDataSystem.IsSound(wazaParam.WazaId);
    }

    /// <summary>ふんだくるワザ実行</summary>
    private void WazaRob_WazaExec(
        BattleUnit attacker, in WazaParam wazaParam, PokeSet targets)
    {
        // A handler for the thief's move is registered for the length of the forced run, then
        // removed with RemoveForceWazaHandler.
        _serverCommandPutter.AddWazaHandler(
            attacker.GetID(), wazaParam.WazaId, attacker.GetAgility());

        ActionDesc forceDesc = new ActionDesc();
        forceDesc.Clear();
        // The serial number is written through the callback into the cleared descriptor, so the
        // forced run has its own serial number and not the defaults left by Clear.
        _battleEnv.GetActionSerialNoManager().AssignSerialNo(s => forceDesc.SerialNo = s);
        forceDesc.IsYokodoriRobAction = true;
        // This re-enters the same execution core as a normal move. Its effective result is not
        // used here.
        WazaExec_Execute(attacker, wazaParam, forceDesc, targets);

        _serverCommandPutter.RemoveForceWazaHandler(
            attacker.GetID(), wazaParam.WazaId);
    }

    // -------------------------------------------------------------------------
    // マジックコート
    // -------------------------------------------------------------------------

    /// <summary>マジックコート実行</summary>
    /// <remarks>移植元: MagicCoat_Execute</remarks>
    private void MagicCoat_Execute(WazaNo waza)
    {
        var magicCoatParam = GetActionSharedData().MagicCoatParam;
        // The magic coat data are parallel arrays indexed together. Each recorded reflection runs
        // in list order, all with the same move.
        for (int i = 0; i < magicCoatParam.RobberCount; i++)
        {
            MagicCoat_ExecuteSingle(
                magicCoatParam.RobberPokeID[i],
                magicCoatParam.TargetPokeID[i],
                magicCoatParam.TargetPos[i],
                waza);
        }
    }

    /// <summary>マジックコート：単体処理</summary>
    private void MagicCoat_ExecuteSingle(
        byte robPokeID, byte targetPokeID,
        PokePosition targetPos, WazaNo waza)
    {
        var robber    = GetUnitParam(robPokeID);
        var rebTarget = GetUnitParam(targetPokeID);
        // A reflection is skipped if either unit cannot be found or if the reflecting unit cannot
        // fight any more.
        if (robber == null || rebTarget == null) return;
        if (!robber.IsFightEnable()) return;

        _eventLauncher.Event_WazaReflect(robber, rebTarget, waza);

        WazaParam robWazaParam = new WazaParam();
        _eventLauncher.Event_GetWazaParam(waza, waza, 0, robber, ref robWazaParam);
        // The flag is set after Event_GetWazaParam fills the params, so nothing written by that
        // event can clear it.
        robWazaParam.FMagicCoat = true;

        var robTargets = new PokeSet();
        // Targets for the bounced move are registered from the recorded position with level 0.
        RegisterWazaTargets_Execute(robber, robWazaParam, targetPos, 0, robTargets);

        MagicCoat_WazaExec(robber, robWazaParam, robTargets);
    }

    /// <summary>跳ね返ったワザ実行</summary>
    private void MagicCoat_WazaExec(
        BattleUnit attacker, in WazaParam wazaParam, PokeSet targets)
    {
        // マジックコートによるワザ実行中はハンドラをスリープ
        _eventLauncher.Sys.SleepFactors(attacker.GetID(),
                                        EventFactorType.Waza);

        // The reflecting unit's move handlers sleep before the temporary handler is added. They
        // wake only after it is removed, so the sleep covers the whole reflected run.
        _serverCommandPutter.AddWazaHandler(
            attacker.GetID(), wazaParam.WazaId, attacker.GetAgility());

        {
            ActionDesc forceDesc = new ActionDesc();
            forceDesc.Clear();
            _battleEnv.GetActionSerialNoManager().AssignSerialNo(s => forceDesc.SerialNo = s);
            // This marks the forced run as a reflection, separate from the robbed-move marker that
            // WazaRob_WazaExec sets.
            forceDesc.IsMagicCoatReaction = true;
            WazaExec_Execute(attacker, wazaParam, forceDesc, targets);
        }

        _serverCommandPutter.RemoveForceWazaHandler(
            attacker.GetID(), wazaParam.WazaId);

        // ハンドラスリープ解除
        _eventLauncher.Sys.WakeFactors(attacker.GetID(),
                                       EventFactorType.Waza);
    }

    // -------------------------------------------------------------------------
    // ダメージ計算
    // -------------------------------------------------------------------------

    /// <summary>ダメージ計算</summary>
    /// <remarks>移植元: CalcDamage_Execute</remarks>
    private void CalcDamage_Execute(
        BattleUnit attacker, WazaParam wazaParam, PokeSet targets,
        Fx32 targetDmgRatio, ref DamageCalcResult dmgResult)
    {
        // The result passed in by ref is always replaced, so nothing from an earlier calculation
        // survives.
        dmgResult = DamageCalcResult.Create();

        // Null or dead targets produce no record, and neither does zero damage. Record positions
        // therefore need not match target positions.
        for (uint i = 0; i < targets.GetCount(); i++)
        {
            var defender = targets.Get(i);
            if (defender == null) continue;
            if (defender.IsDead()) continue;

            // The critical-hit event is asked only when the pre-check allows a critical hit.
            bool isCritical = CalcDamage_CheckCritical(attacker, defender, wazaParam);
            bool isCriticalByFriendship = false;
            if (isCritical)
            {
                // The event is asked only after the pre-check passes, and it can still turn the
                // hit non-critical. The friendship flag can only become true on this path.
                isCritical = _eventLauncher.Event_CheckCritical(
                    attacker, defender, wazaParam.WazaId, out isCriticalByFriendship);
            }
            BattleTypeAffinity affinity =
                _eventLauncher.Event_CheckDamageAffinity(
                    attacker, defender, wazaParam.WazaType, false);

            // Weather is looked up per defender from its own ID, so targets in one hit can take
            // damage under different weather.
            BattleWeather localWeather = CalcDamage_GetLocalWeather(defender);

            bool isMigawariExist = defender.MIGAWARI_IsExist();
            // The event gives the raw damage and reports whether it is fixed damage. A result of
            // zero skips the target entirely, including the affinity count.
            bool isFixDamage = _eventLauncher.Event_CalcDamage(
                attacker, defender, wazaParam, affinity,
                targetDmgRatio, isCritical, false, isMigawariExist,
                localWeather, out ushort damage);

            if (damage == 0) continue;

            bool isMigawari;
            // Damage is capped by whatever takes the hit. For example, 120 damage against a
            // substitute with 30 HP becomes 30. Against a unit with no substitute and 45 HP, it
            // becomes 45.
            if (isMigawariExist)
            {
                isMigawari = true;
                CalcDamage_RoundDamage_ByMigawari(defender, ref damage);
            }
            else
            {
                isMigawari = false;
                CalcDamage_RoundDamage(defender, ref damage);
            }

            SurviveCause surviveCause = SurviveCause.None;
            // The endure check applies only to real hits. It sees the already-capped damage, can
            // change it through ref, and returns the cause recorded for Event_KoraeruExe later.
            if (!isMigawari)
            {
                surviveCause = _eventLauncher.Event_CheckKoraeru(
                    attacker, defender, true, ref damage);
            }

            // Affinity is counted for every non-zero hit, substitute hits included.
            _battleEnv.GetAffinityCounter().CountUp(
                GetBattleEnvUtil(), attacker.GetID(), defender.GetID(), affinity);

            // Each hit is written to the next free slot, using the current target count as its
            // index. Once the record array is full, further hits are neither stored nor counted.
            byte dmgIdx = (byte)dmgResult.GetTargetCount();
            if (dmgIdx < dmgResult.Record.Length)
            {
                dmgResult.Record[dmgIdx] = new DamageCalcResult.HitRecord
                {
                    Damage        = damage,
                    PokeId        = defender.GetID(),
                    Affinity      = affinity,
                    SurviveCause  = surviveCause,
                    IsCritical    = isCritical,
                    IsCriticalByFriendship = isCriticalByFriendship,
                    IsFixDamage   = isFixDamage,
                    IsMigawari    = isMigawari
                };

                if (isMigawari) dmgResult.MigawariHitCount++;
                else            dmgResult.RealHitCount++;
            }
        }
    }

    /// <summary>クリティカル判定</summary>
    private bool CalcDamage_CheckCritical(
        BattleUnit attacker, BattleUnit defender, WazaParam wazaParam)
    {
        // Critical hits are ruled out only when the status flag is set and the defender is on the
        // player's side; otherwise the pre-check always passes.
        if (CheckStatusFlag(StatusFlag.IsCritDisable))
        {
            BattleSide defSide = GetPokeSide(defender.GetID());
            if (IsPlayerSide(defSide)) return false;
        }
        return true;
    }

    /// <summary>ダメージをHP以下に抑える</summary>
    private static void CalcDamage_RoundDamage(BattleUnit target, ref ushort damage)
    {
        ushort hp = target.GetHP();
        // For example, 80 damage against 50 HP becomes 50. Damage at or below the HP is left
        // alone.
        if (damage > hp) damage = hp;
    }

    /// <summary>ダメージを身代わりのHP以下に抑える</summary>
    private static void CalcDamage_RoundDamage_ByMigawari(
        BattleUnit target, ref ushort damage)
    {
        ushort migawariHp = target.MIGAWARI_GetHP();
        // This caps damage at the substitute's HP, for example 80 against a 25 HP substitute
        // becomes 25.
        if (damage > migawariHp) damage = migawariHp;
    }

    /// <summary>防御側の場所に応じた天候</summary>
    private BattleWeather CalcDamage_GetLocalWeather(BattleUnit defender)
    {
        // The weather returned is the one that applies to the defender's ID.
        return FromEvent_GetWeather_Execute(defender.GetID());
    }

    // -------------------------------------------------------------------------
    // ダメージ処理
    // -------------------------------------------------------------------------

    /// <summary>ワザダメージ処理（サイドごと）</summary>
    /// <remarks>移植元: FightDamageSide_Execute</remarks>
    private void FightDamageSide_Execute(
        BattleUnit attacker, WazaParam wazaParam,
        ActionDesc actionDesc, DmgAffRec dmgAffRec,
        PokeSet targets, in DamageCalcResult dmgResult,
        byte pluralHitIndex,
        HitCheckParam hitCheckParam = default)
    {
        // If the calculation stored no hits, nothing is done and no death check runs.
        if (dmgResult.GetTargetCount() == 0) return;

        PokePosition pokePos = GetPokePos(attacker.GetID());

        // Substitute hits are handled together before any real-hit processing.
        if (dmgResult.MigawariHitCount > 0)
        {
            FightDamageSide_MigawariDamage_Execute(
                attacker, wazaParam, targets, dmgResult);
        }

        // The damage-determine event fires for each real hit before any HP decrease command is
        // queued.
        for (byte i = 0; i < dmgResult.GetTargetCount(); i++)
        {
            ref var rec = ref dmgResult.Record[i];
            if (!rec.IsMigawari)
            {
                var defUnit = GetUnitParam(rec.PokeId);
                _eventLauncher.Event_WazaDamageDetermine(
                    attacker, defUnit, wazaParam);
            }
        }

        byte realHit = dmgResult.RealHitCount;
        // If every hit landed on a substitute, the attacker's death check runs and processing
        // stops. No HP commands, messages, endure effects, reactions or additional effects follow.
        if (realHit == 0)
        {
            CheckPokeDead_Execute(attacker, null, true);
            return;
        }

        // Order after this point: HP commands, then messages, then damage records, then endure
        // effects, then reactions, then additional effects, then death checks, and finally the
        // side-after event.
        FightDamageSide_PutWazaDamageCommand(
            attacker, wazaParam, dmgResult, pluralHitIndex);

        FightDamageSide_MsgAfterWazaDamage(
            attacker, wazaParam, dmgAffRec, dmgResult, hitCheckParam);

        FightDamageSide_RecordWazaDamage(
            attacker, wazaParam, targets, dmgResult);

        // Endure effects run only for real hits that recorded a cause.
        for (byte i = 0; i < dmgResult.GetTargetCount(); i++)
        {
            ref var rec = ref dmgResult.Record[i];
            if (rec.IsMigawari) continue;
            if (rec.SurviveCause == SurviveCause.None) continue;

            var defUnit = GetUnitParam(rec.PokeId);
            _eventLauncher.Event_KoraeruExe(defUnit, rec.SurviveCause);
        }

        // Reactions fire for every real hit. They use the affinity, damage and critical flag
        // stored in its record.
        for (byte i = 0; i < dmgResult.GetTargetCount(); i++)
        {
            ref var rec2 = ref dmgResult.Record[i];
            if (rec2.IsMigawari) continue;

            var defVal2 = GetUnitParam(rec2.PokeId);
            _eventLauncher.Event_WazaDamageReaction(
                attacker, defVal2, wazaParam,
                rec2.Affinity, rec2.Damage,
                rec2.IsCritical, false);
        }

        // 追加効果 (ひるみ・吸収・状態異常・ランク効果)
        var procParams = new DamageProcParams();
        // CheckRealHitPoke_Execute runs while the arguments are evaluated, before the
        // additional-effect step starts, and it fills procParams.
        WazaAdditionalEffect_Execute(actionDesc, wazaParam, attacker, procParams, CheckRealHitPoke_Execute(in dmgResult, procParams));

        CheckDeadAfterWazaDamage_Execute(
            attacker, wazaParam, hitCheckParam, dmgResult);

        // The side-after event gets a single damage total across the stored records.
        uint dmgSum = dmgResult.GetDamageSum();
        _eventLauncher.Event_WazaDamageSideAfter(attacker, wazaParam, dmgSum);
    }

    /// <summary>ワザダメージのサーバーコマンドを追加する</summary>
    private void FightDamageSide_PutWazaDamageCommand(
        BattleUnit attacker, WazaParam wazaParam,
        in DamageCalcResult dmgResult, byte pluralHitIndex)
    {
        for (byte i = 0; i < dmgResult.GetTargetCount(); i++)
        {
            ref var rec = ref dmgResult.Record[i];
            if (rec.IsMigawari) continue;

            var defUnit = GetUnitParam(rec.PokeId);
            // HP is decreased with cause Move, and the attacker's ID is attached.
            _serverCommandPutter.DecreaseHP(
                defUnit, rec.Damage, true,
                DamageCause.Move, attacker.GetID());

            BattleTypeAffinityAbout affAbout;
            // Times0 is tested first, so it maps to None instead of being classified by the
            // ordinal comparisons. Values above Times1 count as Advantage, values below as
            // Disadvantage, and Times1 itself as Normal.
            if (rec.Affinity == BattleTypeAffinity.Times0)
                affAbout = BattleTypeAffinityAbout.None;
            else if ((byte)rec.Affinity > (byte)BattleTypeAffinity.Times1)
                affAbout = BattleTypeAffinityAbout.Advantage;
            else if ((byte)rec.Affinity < (byte)BattleTypeAffinity.Times1)
                affAbout = BattleTypeAffinityAbout.Disadvantage;
            else
                affAbout = BattleTypeAffinityAbout.Normal;

            _serverCommandPutter.ActWazaDamage(rec.PokeId, affAbout, wazaParam.WazaId);
        }
    }

    /// <summary>ワザダメージ後メッセージ表示</summary>
    /// <remarks>移植元: FightDamageSide_MsgAfterWazaDamage</remarks>
    private void FightDamageSide_MsgAfterWazaDamage(
        BattleUnit attacker, WazaParam wazaParam,
        DmgAffRec dmgAffRec, in DamageCalcResult dmgResult,
        HitCheckParam hitCheckParam)
    {
        // With affinity messages off, only the first real hit's affinity is handed to
        // hitCheckParam, and the loop stops. With them on, every real hit gets its own messages.
        if (!hitCheckParam.IsAffinityMessageDisplay)
        {
            for (byte i = 0; i < dmgResult.GetTargetCount(); i++)
            {
                ref var rec = ref dmgResult.Record[i];
                if (rec.IsMigawari) continue;
                hitCheckParam.SetPluralHitAffinity(rec.Affinity);
                break;
            }
        }
        else
        {
            for (byte i = 0; i < dmgResult.GetTargetCount(); i++)
            {
                ref var rec = ref dmgResult.Record[i];
                if (rec.IsMigawari) continue;

                // Neutral (Times1) and Max affinities get no affinity message.
                if (rec.Affinity != BattleTypeAffinity.Times1 &&
                    rec.Affinity != BattleTypeAffinity.Max)
                {
                    _serverCommandPutter.MessageDamageAffinity(rec.PokeId, rec.Affinity);
                }

                if (rec.IsCriticalByFriendship)
                {
                    var defUnit = GetUnitParam(rec.PokeId);
                    _serverCommandPutter.MessageAffGoodFriendship(defUnit);
                }

                // The battle-talk check fires only for hits whose affinity ranks above Times1.
                if ((byte)rec.Affinity > (byte)BattleTypeAffinity.Times1)
                {
                    CheckBattleTalk(
                        (BattleEnv.TalkCheckCategory)6,
                        rec.PokeId);
                }

                // Affinity is recorded only when the caller supplied a DmgAffRec, and only in the
                // per-hit branch.
                if (dmgAffRec != null)
                {
                    dmgAffRec.Add(rec.PokeId, rec.Affinity, false);
                }
            }
        }

        // Critical messages are put in both branches, after any affinity messages.
        CriticalMsg_Execute(attacker, wazaParam, dmgResult);
    }

    /// <summary>ダメージを戦績に記録する</summary>
    private void FightDamageSide_RecordWazaDamage(
        BattleUnit attacker, WazaParam wazaParam,
        PokeSet targets, in DamageCalcResult dmgResult)
    {
        for (byte i = 0; i < dmgResult.GetTargetCount(); i++)
        {
            ref var rec = ref dmgResult.Record[i];
            var defUnit = GetUnitParam(rec.PokeId);
            // Every record, substitute hits included, is added back into the target set with its
            // damage and substitute flag. Only real hits also get a damage record command.
            targets.AddWithDamage(defUnit, rec.Damage, rec.IsMigawari);
            if (!rec.IsMigawari)
            {
                _serverCommandPutter.AddWazaDamageRecord(rec.PokeId, attacker.GetID(), GetPokePos(attacker.GetID()),
                    wazaParam.WazaType, wazaParam.DamageType, wazaParam.WazaId, rec.Damage);
            }
        }
    }
}
