/*
 * Runs the damage part of a move and the side effects around it: added move effects, stat rank
 * changes, status conditions, substitutes, recoil, one-hit knockouts, multi-hit sequences and
 * confusion self-damage. FightDamage_Root_Execute drives one move. It fires the start event and
 * fills the hit-check params, then either turns damage into recovery or picks the one-hit,
 * multi-hit or single-strike path. Afterwards it runs recoil, the end-of-process events and the
 * battle talk checks. The damage paths write each hit back into the shared PokeSet through
 * AddWithDamage, and later steps such as recoil and the fire-thaw check read those records, so
 * they must run after damage. Output goes to the server command queue, while _eventLauncher hooks
 * can adjust values or veto steps.
 */
using BattleEngine.Action;
using BattleEngine.BattleEnv;
using BattleEngine.Core.Math;
using BattleEngine.Core.Types;
using BattleEngine.Event;
using BattleEngine.Daldedor.Status;
using BattleEngine.Daldedor.Unit;
using BattleEngine.Recorder;

namespace BattleEngine.Section;

public partial class SectionContainer : ISectionExecutor
{
    // -------------------------------------------------------------------------
    // わざ追加エフェクト関連
    // -------------------------------------------------------------------------

    /// <summary>
    /// 技効果実行（メイン）
    /// </summary>
    private void WazaExec_Effect_Execute(
        BattleUnit attacker,
        WazaParam wazaParam,
        ActionDesc actionDesc,
        WazaEffectParams wazaEffectParams,
        WazaEffectReservedPos reservePos,
        bool isWazaValid)
    {
        // In both branches an enabled effect that is not yet done is put; only the valid branch
        // also calls SetEffectiveLast, applies the CantAction flag and fires the end event.
        if (isWazaValid)
        {
            // わざが成立している
            if (wazaEffectParams.GetIsEnable())
            {
                // 追加効果が発動する
                if (!wazaEffectParams.IsDone)
                {
                    // Skipped when the effect params are already marked done, so the same prepared
                    // effect is not put a second time.
                    _wazaCommandPutter.PutWazaEffect(wazaParam, wazaEffectParams, reservePos);
                }

                // Called only when the added effect is enabled; the not-effective branch below
                // does not call it.
                _battleEnv.GetWazaRec().SetEffectiveLast();

                // 連続技適用
                if (!attacker.IsDead() && WazaDataSystem.IsTire(wazaParam.WazaId))
                {
                    // Moves that WazaDataSystem.IsTire reports flag a surviving attacker
                    // CantAction; a fainted attacker gets no flag.
                    _serverCommandPutter.SetContFlag(attacker, ContFlag.CantAction);
                }

                _eventLauncher.Event_WazaExeEnd_Common(attacker.GetID(), wazaParam.WazaId,
                    actionDesc, EventID.WazaExecuteEffective);
            }
            else
            {
                // 追加効果が発動しない
                WazaExec_NotEffective_Execute(attacker.GetID(), wazaParam.WazaId, actionDesc);
            }
        }
        else
        {
            // わざが不成立
            if (wazaEffectParams.GetIsEnable() && !wazaEffectParams.IsDone)
            {
                // A failed move still puts an enabled, not-yet-done effect, but records nothing
                // and fires no end event.
                _wazaCommandPutter.PutWazaEffect(wazaParam, wazaEffectParams, reservePos);
            }
        }
    }

    /// <summary>
    /// わざランク補正エフェクト実行
    /// </summary>
    private bool WazaRankEffect_Execute(
        ActionDesc actionDesc,
        WazaParam wazaParam,
        BattleUnit attacker,
        BattleUnit target)
    {
        // Returns true when at least one rank entry of the move is applied; each entry is resolved
        // and applied on its own, so later entries still run after an earlier one fails.
        bool isSuccess = false;
        SimpleEffectFailManager failManager = new SimpleEffectFailManager();

        // Computed once and passed to every entry, so all entries share the same substitute
        // verdict.
        bool isMigawariThrew = _eventLauncher.Event_CheckMigawariThrew(attacker, target, wazaParam.WazaId);

        // ランク補正を行う
        uint rankEffCount = _wazaData.GetRankEffCount(wazaParam.WazaId);
        // Entries are indexed 0 to rankEffCount-1; a count of 0 skips the loop and returns false.
        for (uint i = 0; i < rankEffCount; i++)
        {
            WazaRankEffect wazaRankEffect = WazaRankEffect.None;
            int rankValue = 0;
            // The event fills both the effect kind and the amount for entry i by ref; starting
            // from None and 0 means an entry nobody fills counts as absent.
            _eventLauncher.Event_GetWazaRankEffectValue(wazaParam.WazaId, i, attacker, target,
                ref wazaRankEffect, ref rankValue);

            if (wazaRankEffect == WazaRankEffect.None)
            {
                // A None entry is logged as a Limit failure and skipped, unlike the check routine
                // below, which skips it without logging.
                failManager.AddCause(SimpleEffectFailManager.FailCause.Limit);
                continue;
            }

            // fAlmost is fixed to true here, whereas the check routine takes it from its caller.
            bool isBoostApplied = WazaRankEffect_RankEffect(
                attacker.GetID(),
                wazaRankEffect,
                rankValue,
                isMigawariThrew,
                fAlmost: true,
                actionDesc.SerialNo,
                target,
                failManager);
            if (isBoostApplied)
            {
                // Fires once per applied entry, so a move with two applied entries raises it
                // twice.
                _eventLauncher.Event_WazaRankEffectFixed(target, wazaParam.WazaId, wazaRankEffect, rankValue);
                isSuccess = true;
            }
        }

        return isSuccess;
    }

    /// <summary>
    /// わざランク補正演出
    /// </summary>
    private bool WazaRankEffect_RankEffect(
        uint attackerID,
        WazaRankEffect effect,
        int volume,
        bool isMigawariThrew,
        bool fAlmost,
        uint actionSerialNo,
        BattleUnit target,
        SimpleEffectFailManager failManager)
    {
        // AllStats is expanded into the enum values 1 through 5, cast one by one and each applied
        // with the same volume; the result is true if any single one changed.
        if (effect == WazaRankEffect.AllStats)
        {
            // 全ステが上がる
            bool result = false;
            for (int i = 1; i <= 5; i++)
            {
                bool subResult = WazaRankEffect_RankEffectCore(
                    attackerID, (WazaRankEffect)i, volume, isMigawariThrew,
                    fAlmost, actionSerialNo, target, failManager);
                // Result is only OR-ed, so all five calls run even after an early success.
                if (subResult) result = true;
            }
            return result;
        }
        else
        {
            return WazaRankEffect_RankEffectCore(
                attackerID, effect, volume, isMigawariThrew,
                fAlmost, actionSerialNo, target, failManager);
        }
    }

    private bool WazaRankEffect_RankEffectCore(
        uint attackerID,
        WazaRankEffect effect,
        int volume,
        bool isMigawariThrew,
        bool fAlmost,
        uint actionSerialNo,
        BattleUnit target,
        SimpleEffectFailManager failManager)
    {
        // Only the first tuple element, whether the change applied, is kept; cause is Other, view
        // type Enable, and the standard message is on.
        bool result = RankEffect_Execute(
            attackerID, target, effect, volume,
            RankEffectCause.Other, 0,
            actionSerialNo, fAlmost, isMigawariThrew,
            failManager, isStdMsg: true, null,
            RankEffectViewType.Enable).Item1;
        return result;
    }

    /// <summary>
    /// わざランク補正有効チェック
    /// </summary>
    private (bool isEffective, SimpleEffectFailManager.FailCause? failCause)
        WazaRankEffect_CheckEffective_Execute(
        WazaParam wazaParam,
        BattleUnit attacker,
        BattleUnit target,
        uint actionSerialNo,
        bool fAlmost)
    {
        // Mirrors WazaRankEffect_Execute but only checks through RankEffect_CheckEffective,
        // returning whether any entry would take effect plus the failure cause gathered in
        // failManager.
        bool isEffective = false;
        var failManager = new SimpleEffectFailManager();

        bool isMigawariThrew = _eventLauncher.Event_CheckMigawariThrew(attacker, target, wazaParam.WazaId);

        uint rankEffCount = _wazaData.GetRankEffCount(wazaParam.WazaId);
        for (uint i = 0; i < rankEffCount; i++)
        {
            WazaRankEffect wazaRankEffect = WazaRankEffect.None;
            int rankValue = 0;
            _eventLauncher.Event_GetWazaRankEffectValue(wazaParam.WazaId, i, attacker, target,
                ref wazaRankEffect, ref rankValue);

            // None entries are skipped silently here, so they add no fail cause to the result.
            if (wazaRankEffect == WazaRankEffect.None) continue;

            bool isEffectivePart = WazaRankEffect_CheckEffectiveCore(
                attacker.GetID(),
                wazaRankEffect,
                rankValue,
                isMigawariThrew,
                fAlmost,
                actionSerialNo,
                target,
                failManager);
            if (isEffectivePart)
            {
                isEffective = true;
            }
        }

        // failCause is whatever failManager.GetCause() reports, nullable per the return type.
        return (isEffective, failManager.GetCause());
    }

    private bool WazaRankEffect_CheckEffectiveCore(
        uint attackerID,
        WazaRankEffect effect,
        int volume,
        bool isMigawariThrew,
        bool fAlmost,
        uint actionSerialNo,
        BattleUnit target,
        SimpleEffectFailManager failManager)
    {
        bool result = RankEffect_CheckEffective(
            attackerID, target.GetID(), effect, volume,
            RankEffectCause.Other, 0,
            actionSerialNo, false, isMigawariThrew, failManager);
        return result;
    }

    /// <summary>
    /// わざ状態異常実行
    /// </summary>
    private bool WazaSick_Execute(
        BattleUnit attacker,
        BattleUnit target,
        WazaSick sick,
        SickCont sickCont,
        bool isFailResultDisplay_ByBasicRules = true,
        bool isFailResultDisplay_BySpecialFactors = true,
        bool isOtherEffectDisplayed = false)
    {
        // The optional custom text is fetched before the failure check and is used only if the
        // condition is actually added.
        StrParam strParam = new StrParam();
        _eventLauncher.Event_GetWazaSickAddStr(sick, attacker, target, strParam);

        // Handlers may rewrite sickCont by ref, so the adjusted value is what both the check and
        // the add see.
        _eventLauncher.Event_WazaSickCont(attacker, target, sick, ref sickCont);

        // A true return means the condition cannot be added; overwrite mode Cant is passed, and
        // the three display flags decide which failure messages appear.
        bool isFailByCondition = AddSickCheckFail_Execute(attacker, target, sick, sickCont,
            StatusCause.Other, SickOverwriteMode.Cant, 0,
            isFailResultDisplay_ByBasicRules, isFailResultDisplay_BySpecialFactors,
            isOtherEffectDisplayed);

        if (!isFailByCondition)
        {
            // 状態異常加算！
            WazaSick_AddSick(attacker, target, sick, sickCont,
                strParam.IsEnable() ? strParam : null);
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// 状態異常処理
    /// </summary>
    private void WazaSick_AddSick(
        BattleUnit attacker,
        BattleUnit target,
        WazaSick sick,
        SickCont sickCont,
        StrParam specialMessage)
    {
        // The default message is shown only when no special message was supplied, so one or the
        // other is used; the effect display is always on.
        AddSick_Core_Execute(attacker, target, sick, sickCont,
            isEffectDisplay: true,
            isDefaultMessageDisplay: specialMessage == null,
            specialMessage, false);
    }

    /// <summary>
    /// 状態異常有効チェック
    /// </summary>
    private bool WazaSick_Core(BattleUnit attacker, BattleUnit target,
        WazaSick sick, SickCont sickCont)
    {
        // 状態異常実行
        bool isEffective = WazaSick_Execute(attacker, target, sick, sickCont);

        // Thin wrapper that applies the condition with every display flag at its default: both
        // failure displays on, other-effect flag off.
        return isEffective;
    }

    // -------------------------------------------------------------------------
    // みがわり処理
    // -------------------------------------------------------------------------

    /// <summary>
    /// みがわり作成
    /// </summary>
    private bool Migawari_Create_Execute(BattleUnit unit)
    {
        // A unit that already has a substitute gets the "already" message and nothing else
        // changes.
        if (unit.MIGAWARI_IsExist())
        {
            // そのポケは既にみがわりを作っている
            _serverCommandPutter.MessageSet((uint)unit.GetID(), BattleMessageId.MigawariAlready,
                (int)unit.GetID()); // MSG_WAZA_MIGAWARI_ALREADY
            return false;
        }

        uint maxHP = unit.GetMaxHP();
        // The cost is a quarter of max HP, rounded down: max HP 100 gives 25, and max HP 7 gives
        // 1.
        uint migawariHP = maxHP / 4;

        // HP must be strictly above the cost, so the user keeps at least 1 HP: with max 100, HP 25
        // fails while HP 26 succeeds and leaves 1.
        if (unit.GetHP() <= migawariHP)
        {
            // HPが足りない
            _serverCommandPutter.MessageSet((uint)unit.GetID(), BattleMessageId.MigawariFailed,
                (int)unit.GetID()); // MSG_WAZA_MIGAWARI_HP
            return false;
        }

        // Order after this: pay the HP, let HP-triggered items react, record the substitute with
        // the paid amount as its HP, play the creation animation at this position, then show the
        // message.
        PokePosition pokePos = GetPokePos(unit.GetID());

        // HPを減らす
        _serverCommandPutter.SimpleHp(unit, -(int)migawariHP, DamageCause.Substitute,
            unit.GetID(), true);

        // アイテムチェック
        CheckItemReaction_Execute(unit.GetID(), ItemReactionBit.Hp);

        // みがわりHPセット
        _serverCommandPutter.CreateMigawari(unit.GetID(), (ushort)migawariHP);

        // エフェクト
        _serverCommandPutter.ActCreateMigawari(pokePos);

        _serverCommandPutter.MessageSet((uint)unit.GetID(), BattleMessageId.MigawariCreate,
            (int)unit.GetID()); // MSG_WAZA_MIGAWARI_CREATE

        return true;
    }

    /// <summary>
    /// みがわり削除
    /// </summary>
    private void Migawari_Delete_Execute(BattleUnit unit, bool canPutDefaultMessage = true)
    {
        // Position is taken before the substitute is removed so the removal animation plays there;
        // callers that show their own text pass canPutDefaultMessage false.
        PokePosition pokePos = GetPokePos(unit.GetID());

        if (canPutDefaultMessage)
        {
            _serverCommandPutter.MessageSet((uint)unit.GetID(), BattleMessageId.MigawariDelete,
                (int)unit.GetID()); // MSG_WAZA_MIGAWARI_DOWN
        }

        _serverCommandPutter.DeleteMigawari(unit.GetID());

        _serverCommandPutter.ActMigawariDelete(pokePos);
    }

    // -------------------------------------------------------------------------
    // ダメージ関数（技使用系）
    // -------------------------------------------------------------------------

    /// <summary>
    /// 技ダメージ関数群（メイン）
    /// </summary>
    private void FightDamage_Root_Execute(
        BattleUnit attacker,
        WazaParam wazaParam,
        ActionDesc actionDesc,
        DmgAffRec dmgAffRec,
        PokeSet targets,
        bool isDelayAttack)
    {
        // ダメージプロセス開始
        _eventLauncher.Event_DamageProcStart(attacker, wazaParam, targets);

        // HIT回数決定
        HitCheckParam hitCheckParam = default;
        // Filled by the event and passed to the damage paths; the multi-hit path takes its hit
        // count from CountMax.
        _eventLauncher.Event_HitCheckParam(attacker, wazaParam.WazaId, ref hitCheckParam, isDelayAttack);

        // 特殊処理：回復ダメージ
        bool isDamageToRecover = WazaDataSystem.IsDamageToRecover(wazaParam.WazaId);
        // Damage-to-recover moves heal instead and remove the targets they handle from the set, so
        // the normal damage step is skipped for them.
        if (isDamageToRecover)
        {
            FightDamage_ToRecover_Execute(attacker, wazaParam, actionDesc, targets);
        }

        if (!isDamageToRecover)
        {
            // ダメージ処理
            FightDamage_Root_Damage(attacker, wazaParam, actionDesc, dmgAffRec, targets, hitCheckParam);
        }

        // Recoil runs after damage because it sums the damage already recorded in targets; the
        // process-end, effect and talk steps below run for every move, recovery moves included.
        bool isKickBack = WazaDataSystem.IsKickBack(wazaParam.WazaId);
        if (isKickBack)
        {
            // 反動処理
            FightDamage_Kickback_Execute(attacker, wazaParam, targets);
        }

        // 与ダメージプロセス終了
        FightDamage_ProcEnd_Execute(attacker, wazaParam, actionDesc, targets, isDelayAttack);

        // 技エフェクト演出
        FightDamage_Root_PutWazaEffect(attacker, wazaParam, targets);

        // バトルトークチェック
        FightDamage_Root_CheckBattleTalk(attacker, targets);
    }

    /// <summary>
    /// ダメージ総合関数群
    /// </summary>
    private void FightDamage_Root_Damage(
        BattleUnit attacker,
        WazaParam wazaParam,
        ActionDesc actionDesc,
        DmgAffRec dmgAffRec,
        PokeSet targets,
        HitCheckParam hitCheckParam)
    {
        // One-hit moves are tested before multi-hit ones; everything else takes the single-strike
        // path.
        if (WazaDataSystem.IsIchigeki(wazaParam.WazaId))
        {
            FightDamage_Ichigeki_Execute(attacker, wazaParam, actionDesc, targets);
        }
        else if (WazaDataSystem.IsPluralHit(wazaParam.WazaId))
        {
            FightDamage_PluralCount_Execute(attacker, wazaParam, actionDesc, dmgAffRec, targets, hitCheckParam);
        }
        else
        {
            FightDamage_SingleCount_Execute(attacker, wazaParam, actionDesc, dmgAffRec, targets, hitCheckParam);
        }
    }

    /// <summary>
    /// 技エフェクト演出
    /// </summary>
    private void FightDamage_Root_PutWazaEffect(BattleUnit attacker, WazaParam wazaParam, PokeSet targets)
    {
    }

    /// <summary>
    /// バトルトークチェック
    /// </summary>
    private void FightDamage_Root_CheckBattleTalk(BattleUnit attacker, PokeSet targets)
    {
        // Each non-null target is checked for damage-triggered talk and then change-triggered
        // talk.
        uint count = targets.GetCount();
        for (uint i = 0; i < count; i++)
        {
            BattleUnit targetUnit = targets.Get(i);
            if (targetUnit == null) continue;

            CheckBattleTalk(TalkCheckCategory.ByDamage,
                (uint)targetUnit.GetID());
            CheckBattleTalk(TalkCheckCategory.ByChange,
                (uint)targetUnit.GetID());
        }
    }

    /// <summary>
    /// 回復技ダメージ処理
    /// </summary>
    private void FightDamage_ToRecover_Execute(
        BattleUnit attacker,
        WazaParam wazaParam,
        ActionDesc actionDesc,
        PokeSet targets)
    {
        // The count is re-read each pass because matching targets are removed during the loop.
        for (uint i = 0; i < targets.GetCount(); i++)
        {
            BattleUnit targetUnit = targets.Get(i);
            if (targetUnit == null) continue;
            if (targetUnit.IsDead()) continue;

            bool isEffective = _eventLauncher.Event_CheckDmgToRecover(attacker, targetUnit, wazaParam);
            if (!isEffective) continue;

            // Marks the action's shared effect params enabled whenever any target is recovered.
            WazaEffectParams wazaEffectParams = GetActionSharedData().WazaEffectParams;
            wazaEffectParams.SetEnable();

            _eventLauncher.Event_DmgToRecover(attacker, targetUnit);

            targets.Remove(targetUnit);
            // After Remove the next unit shifts into slot i, so i steps back; at 0 it wraps to
            // uint.MaxValue in the default unchecked context and the loop's i++ returns it to 0.
            i--;
        }
    }

    /// <summary>
    /// 単体/複数許可技ダメージ処理
    /// </summary>
    private void FightDamage_SingleCount_Execute(
        BattleUnit attacker,
        WazaParam wazaParam,
        ActionDesc actionDesc,
        DmgAffRec dmgAffRec,
        PokeSet targets,
        HitCheckParam hitCheckParam)
    {
        // 戦闘終了チェック
        if (CheckShowdown()) return;

        // The ratio uses the count before the split into sides: two or more targets cut each hit
        // to 0.75.
        byte targetCount = (byte)targets.GetCount();
        Fx32 damageRatio = FightDamage_SingleCount_GetDamageRatioByTargetCount(targetCount);

        PokeSet friendTargets = new PokeSet();
        PokeSet enemyTargets = new PokeSet();
        // Targets are split into the attacker's friends and enemies, and each side gets its own
        // calculation with the same ratio.
        targets.CopyFriends(GetBattleEnvUtil(), attacker, friendTargets);
        targets.CopyEnemys(GetBattleEnvUtil(), attacker, enemyTargets);

        DamageCalcResult enemyResult = DamageCalcResult.Create();
        DamageCalcResult friendResult = DamageCalcResult.Create();

        // ダメージ計算
        if (enemyTargets.GetCount() != 0) CalcDamage_Execute(attacker, wazaParam, enemyTargets, damageRatio, ref enemyResult);
        if (friendTargets.GetCount() != 0) CalcDamage_Execute(attacker, wazaParam, friendTargets, damageRatio, ref friendResult);

        // エフェクト予約
        WazaEffectReservedPos reservedPos = default;
        // Reserved at this point in the queue, before either side's damage commands are put.
        reservedPos.Reserve(GetServerCommandQueue());

        // ダメージ適用
        if (enemyResult.GetTargetCount() != 0)
        {
            // Enemies are applied before friends, and a side whose calculation produced no records
            // is skipped; hit index 0 is passed for this one strike.
            FightDamageSide_Execute(attacker, wazaParam, actionDesc, dmgAffRec, enemyTargets, in enemyResult, 0, hitCheckParam);
        }

        if (friendResult.GetTargetCount() != 0)
        {
            FightDamageSide_Execute(attacker, wazaParam, actionDesc, dmgAffRec, friendTargets, in friendResult, 0, hitCheckParam);
        }

        // ダメージ結果を PokeSet に反映
        for (uint i = 0; i < enemyResult.GetTargetCount(); i++)
        {
            // Records are written back into the original targets, so recoil and the fire-thaw step
            // can read the damage and whether a substitute took it.
            ref var rec = ref enemyResult.Record[i];
            BattleUnit unit = GetUnitParam((uint)rec.PokeId);
            if (unit != null) targets.AddWithDamage(unit, rec.Damage, rec.IsMigawari);
        }
        for (uint i = 0; i < friendResult.GetTargetCount(); i++)
        {
            ref var rec = ref friendResult.Record[i];
            BattleUnit unit = GetUnitParam((uint)rec.PokeId);
            if (unit != null) targets.AddWithDamage(unit, rec.Damage, rec.IsMigawari);
        }

        // わざ同期チャプター終了
        GetServerCommandQueue().PutWazaSyncChapter();
    }

    private static Fx32 FightDamage_SingleCount_GetDamageRatioByTargetCount(byte targetCount)
    {
        // Per the existing comments, 4096 stands for 1.0 and 3072 for 0.75, so zero or one target
        // keeps full damage.
        if (targetCount <= 1) return new Fx32(4096); // 1.0
        return new Fx32(3072); // 0.75
    }

    /// <summary>
    /// 複数回ヒット技ダメージ処理
    /// </summary>
    private void FightDamage_PluralCount_Execute(
        BattleUnit attacker,
        WazaParam wazaParam,
        ActionDesc actionDesc,
        DmgAffRec dmgAffRec,
        PokeSet targets,
        HitCheckParam hitCheckParam)
    {
        if (CheckShowdown()) return;

        // The maximum comes from the hit-check event, while actuallyHitCount counts only strikes
        // that landed.
        byte hittingCount = hitCheckParam.CountMax;
        byte actuallyHitCount = 0;

        for (byte hit = 0; hit < hittingCount; hit++)
        {
            // 戦闘終了チェック
            if (CheckShowdown())
            {
                break;
            }

            // ターゲット選択
            uint targetIndex = (uint)(hit % targets.GetCount());
            BattleUnit one = targets.Get(targetIndex);
            // A null or fainted target ends the whole sequence rather than moving to the next
            // target.
            if (one == null || one.IsDead())
            {
                break;
            }

            // Per the comment, 1024 stands for 0.25, used when the hit-check params report the
            // plural-hit exception; otherwise each strike is full strength.
            Fx32 damageRatio = hitCheckParam.IsPluralHitException()
                ? new Fx32(1024) // 0.25
                : new Fx32(4096);

            // Each strike is calculated against a fresh one-unit set, so its result holds only
            // this hit.
            PokeSet one_targets = new PokeSet();
            one_targets.Add(one);

            DamageCalcResult calcResult = DamageCalcResult.Create();
            CalcDamage_Execute(attacker, wazaParam, one_targets, damageRatio, ref calcResult);

            if (calcResult.GetTargetCount() == 0)
            {
                break; // 対象なし
            }

            // The hit index is passed through, with default hit-check params for each strike.
            FightDamageSide_Execute(attacker, wazaParam, actionDesc, dmgAffRec,
                one_targets, in calcResult, hit, default);
            actuallyHitCount++;

            // ダメージ結果反映
            for (uint i = 0; i < calcResult.GetTargetCount(); i++)
            {
                ref var rec = ref calcResult.Record[i];
                BattleUnit unit = GetUnitParam((uint)rec.PokeId);
                // Each landed strike's damage is written into the original targets set for the
                // steps that run after damage.
                if (unit != null) targets.AddWithDamage(unit, rec.Damage, rec.IsMigawari);
            }

            // アイテムチェック
            for (uint i = 0; i < one_targets.GetCount(); i++)
            {
                BattleUnit unit = one_targets.Get(i);
                if (unit != null && !unit.IsDead())
                {
                    // HP-triggered items react after every strike, not only the last, for targets
                    // still alive.
                    CheckItemReaction_Execute(unit.GetID(), ItemReactionBit.Hp);
                }
            }

            // 連続攻撃継続チェック
            if (!FightDamage_PluralCount_CanContinueNextHit(attacker, one, wazaParam))
            {
                // Ends the sequence when the battle is over, either side fainted, the target is
                // asleep or frozen, or the attacker has no position.
                break;
            }
        }

        // ヒット数メッセージ
        if (actuallyHitCount >= 2 && _eventLauncher.Event_CheckHitcountMessage(attacker))
        {
            // Needs at least two landed strikes and the event's approval; it reports the landed
            // count, so a five-hit move stopped after three shows 3.
            _serverCommandPutter.MessageStd((uint)attacker.GetID(),
                BattleMessageId.HitPluralTimes, (int)actuallyHitCount); // STRID_STD_PLURALCOUNT
        }

        if (actuallyHitCount > 0)
        {
            // The closing effect at the attacker's position plays only if at least one strike
            // landed.
            PokePosition atk = GetPokePos(attacker.GetID());
            _serverCommandPutter.EffectByPos(atk, (ushort)269);
        }

        // わざ同期チャプター終了
        GetServerCommandQueue().PutWazaSyncChapter();
    }

    /// <summary>
    /// 連続技が次ヒットを行えるかチェック
    /// </summary>
    private bool FightDamage_PluralCount_CanContinueNextHit(BattleUnit attacker, BattleUnit target, WazaParam wazaParam)
    {
        // Checks run in order and the first failure ends the sequence; an ended battle is tested
        // first.
        if (CheckShowdown()) return false;
        if (attacker.IsDead()) return false;
        if (target.IsDead()) return false;

        // 眠り状態だと中断
        if (target.GetPokeSick() == PokeSick.Sleep) return false;
        // 氷状態だと中断
        if (target.GetPokeSick() == PokeSick.Freeze) return false;

        PokePosition attackerPos = GetPokePos(attacker.GetID());
        if (attackerPos == PokePosition.Null) return false;

        return true;
    }

    /// <summary>
    /// 一撃技ダメージ処理
    /// </summary>
    private void FightDamage_Ichigeki_Execute(
        BattleUnit attacker,
        WazaParam wazaParam,
        ActionDesc actionDesc,
        PokeSet targets)
    {
        // Each living target is handled on its own; when a substitute exists it absorbs the whole
        // hit and the unit keeps its HP.
        for (uint i = 0; i < targets.GetCount(); i++)
        {
            BattleUnit target = targets.Get(i);
            if (target == null || target.IsDead()) continue;

            ushort damage;
            SurviveCause koraeCause;

            if (target.MIGAWARI_IsExist())
            {
                // みがわりが食らう
                ushort migawariHp = target.MIGAWARI_GetHP();
                // The substitute takes exactly its remaining HP at neutral affinity, and that
                // amount is recorded with the substitute flag.
                FightDamageSide_AddDamageToMigawari(target, wazaParam, migawariHp, BattleTypeAffinity.Times1);
                targets.AddWithDamage(target, migawariHp, isMigawari: true);
            }
            else
            {
                // Damage starts as the target's current HP; Event_CheckKoraeru may lower it by ref
                // and returns which survival cause applied, if any.
                damage = target.GetHP();
                koraeCause = _eventLauncher.Event_CheckKoraeru(attacker, target, isOnlyKoraeru: true,
                    ref damage);

                _serverCommandPutter.DecreaseHP(target, damage, true,
                    DamageCause.OneHitKnockout, attacker.GetID());
                targets.AddWithDamage(target, damage, isMigawari: false);

                _serverCommandPutter.MessageStd((uint)target.GetID(),
                    (ushort)593); // STRID_STD_ONEHITKO

                // The survival event fires after the HP drop and the message, only when some cause
                // kept the target alive.
                if (koraeCause != SurviveCause.None)
                {
                    _eventLauncher.Event_KoraeruExe(target, koraeCause);
                }

                _eventLauncher.Event_WazaDamageReaction(attacker, target, wazaParam,
                    BattleTypeAffinity.Times1, damage, false, false);

                CheckPokeDead_Execute(target, null, isDeadMessageDisplay: true);
            }
        }

        // 戦闘終了チェック
        CheckPokeDead_Execute(attacker, null, isDeadMessageDisplay: true);
    }

    /// <summary>
    /// 反動技ダメージ処理
    /// </summary>
    private void FightDamage_Kickback_Execute(
        BattleUnit attacker,
        WazaParam wazaParam,
        PokeSet targets)
    {
        // A fainted attacker takes no recoil.
        if (attacker.IsDead()) return;

        // ダメージ合計を計算
        uint totalDamage = 0;
        // Sums the damage the damage step recorded in targets; targets without a record add
        // nothing, so hits of 40 and 25 give 65.
        for (uint i = 0; i < targets.GetCount(); i++)
        {
            BattleUnit target = targets.Get(i);
            if (target != null && targets.GetDamage(target, out uint dmg))
            {
                totalDamage += dmg;
            }
        }

        if (totalDamage == 0) return;

        // The event turns the total into recoil and reports through isValModify whether a handler
        // changed it; a result of 0 ends here.
        uint kickbackDamage = _eventLauncher.Event_CalcKickBack(attacker, wazaParam.WazaId,
            totalDamage, out bool isValModify);

        if (kickbackDamage == 0) return;

        // 有効チェック
        if (!isValModify)
        {
            // Only an unmodified value must pass the recoil enable check; a handler-modified value
            // skips it.
            bool isEnable = SimpleDamage_CheckEnable(attacker, kickbackDamage, DamageCause.MoveRecoil);
            if (!isEnable) return;
        }

        StrParam strParam = new StrParam();
        strParam.Setup(BattleStringType.Std, BattleMessageId.ReactionDmg); // STRID_STD_KICKBACK
        strParam.AddArg(attacker.GetID());

        // The recoil message naming the attacker goes with the HP loss, and fainting is processed.
        SimpleDamage_Execute(attacker, kickbackDamage, DamageCause.MoveRecoil, attacker.GetID(),
            strParam, doDeadProcess: true);
    }

    /// <summary>
    /// 与ダメージプロセス終了
    /// </summary>
    private void FightDamage_ProcEnd_Execute(
        BattleUnit attacker,
        WazaParam wazaParam,
        ActionDesc actionDesc,
        PokeSet targets,
        bool isDelayAttack)
    {
        // 火技凍結解除
        FightDamage_ProcEnd_CureKori(wazaParam, attacker, targets);

        // 味方ピンチ時行動チェック
        FightDamage_ProcEnd_FriendPinchAction(targets);

        // ダメージプロセス終了プロセス
        _eventLauncher.Event_DamageProcEndSub(attacker, targets,
            actionDesc, wazaParam, isDelayAttack, false,
            EventID.DamageprocEndHitL1);
        // Sub-events fire in the fixed order L1, Real, L2, L3, L4, L5, with the Real and L5 calls
        // passing true for the boolean argument and the rest false.
        _eventLauncher.Event_DamageProcEndSub(attacker, targets,
            actionDesc, wazaParam, isDelayAttack, true,
            EventID.DamageprocEndHitReal);
        _eventLauncher.Event_DamageProcEndSub(attacker, targets,
            actionDesc, wazaParam, isDelayAttack, false,
            EventID.DamageprocEndHitL2);

        // Between L2 and L3 every unit in the set gets an HP item check; SeekStart rewinds the
        // set's cursor first.
        targets.SeekStart();
        BattleUnit tgt;
        while ((tgt = targets.SeekNext()) != null)
        {
            CheckItemReaction_Execute(tgt.GetID(), ItemReactionBit.Hp);
        }

        _eventLauncher.Event_DamageProcEndSub(attacker, targets,
            actionDesc, wazaParam, isDelayAttack, false,
            EventID.DamageprocEndHitL3);
        _eventLauncher.Event_DamageProcEndSub(attacker, targets,
            actionDesc, wazaParam, isDelayAttack, false,
            EventID.DamageprocEndHitL4);
        _eventLauncher.Event_DamageProcEndSub(attacker, targets,
            actionDesc, wazaParam, isDelayAttack, true,
            EventID.DamageprocEndHitL5);

        _eventLauncher.Event_DamageProcEnd(attacker, targets, wazaParam, isDelayAttack);
    }

    /// <summary>
    /// 火技で凍状態を解除
    /// </summary>
    private void FightDamage_ProcEnd_CureKori(
        WazaParam wazaParam,
        BattleUnit attacker,
        PokeSet targets)
    {
        // Only fire-type moves thaw; other types return at once.
        if (wazaParam.WazaType != PokeType.Fire) return;

        targets.SeekStart();
        BattleUnit unit;
        while ((unit = targets.SeekNext()) != null)
        {
            // A frozen unit thaws only when its recorded damage type is Real.
            if (unit.GetPokeSick() == PokeSick.Freeze
                && targets.GetDamageType(unit) == PokeSet.DamageType.Real)
            {
                FightDamage_ProcEnd_CureSick_KOORI(unit);
            }
        }
    }

    private void FightDamage_ProcEnd_CureSick_KOORI(BattleUnit unit)
    {
        var cureSickDesc = new CureSickDescription
        {
            PokeID = unit.GetID(),
            Sick = WazaSickExtended.WazaSickExtended_Koori,
            TargetPokeCount = 1,
            IsStandardMessageDisable = false
        };
        // The same unit is named both as the source and as the single target, with the standard
        // message left on.
        cureSickDesc.TargetPokeID[0] = unit.GetID();
        ExecuteCureSick(cureSickDesc);
    }

    /// <summary>
    /// 味方ピンチ時アクション
    /// </summary>
    private void FightDamage_ProcEnd_FriendPinchAction(PokeSet targets)
    {
        uint totalCount = targets.GetCount();
        for (uint i = 0; i < totalCount; i++)
        {
            BattleUnit unit = targets.Get(i);
            if (unit == null) continue;
            // Only living units with friendship of 200 or more qualify.
            if (GetFriendship(unit) < 200 || unit.IsDead()) continue;

            uint hp = unit.GetHP();
            uint maxHp = unit.GetMaxHP();
            GaugeColor dottoColor = FightDamage_ProcEnd_GetDottoColor(hp, maxHp);

            // The pinch action plays only when the gauge color is Red.
            if (dottoColor == GaugeColor.Red)
            {
                uint targetId = unit.GetID();
                _serverCommandPutter.ActFriendshipEffectWithMsg(
                    targetId, FriendshipEffect.TurnAround,
                    BattleStringType.Std,
                    (ushort)726, // STRID_STD_FDS_PINCH_ACTION
                    (ushort)targetId, 0);
            }
        }
    }

    private static GaugeColor FightDamage_ProcEnd_GetDottoColor(uint nowValue, uint maxValue)
    {
        // Both values are scaled by 256 before the half and fifth comparisons: hp 30 of 100 gives
        // 7680, not above 12800 but above 5120, so Yellow; hp 15 gives 3840, so Red; hp 0 gives
        // None.
        nowValue <<= 8;
        maxValue <<= 8;

        if (nowValue > maxValue / 2) return GaugeColor.Green;
        if (nowValue > maxValue / 5) return GaugeColor.Yellow;
        if (nowValue != 0) return GaugeColor.Red;
        return GaugeColor.None;
    }

    /// <summary>
    /// こらえる処理
    /// </summary>
    private void Koraeru_Execute(BattleUnit unit, SurviveCause cause)
    {
        // None returns before the switch; the endure move, friendship and every other cause each
        // take a separate path.
        if (cause == SurviveCause.None) return;

        switch (cause)
        {
            case SurviveCause.EndureMove:
                Koraeru_OnByDefender(unit);
                break;
            case SurviveCause.Friendship:
                Koraeru_OnByFriendship(unit);
                break;
            default:
                Koraeru_OnByOthers(unit, cause);
                break;
        }
    }

    private void Koraeru_OnByDefender(BattleUnit unit)
    {
        uint id = unit.GetID();
        _serverCommandPutter.MessageSet(id, BattleMessageId.Koraeru_Exe, (int)id);
    }

    private void Koraeru_OnByFriendship(BattleUnit unit)
    {
        uint id = unit.GetID();
        // The message also takes the unit's client ID as an argument, then a heart friendship
        // effect plays.
        var clientId = PokeIDtoClientID(id);

        _serverCommandPutter.MessageStd(
            id,
            (ushort)726, // STRID_STD_FDS_PINCH_ACTION
            (int)id,
            (int)clientId);

        _serverCommandPutter.ActFriendshipEffect(id, FriendshipEffect.Heart);
    }

    private void Koraeru_OnByOthers(BattleUnit unit, SurviveCause cause)
    {
        // Causes other than the endure move and friendship are handed to the event launcher.
        _eventLauncher.Event_KoraeruExe(unit, cause);
    }

    /// <summary>
    /// 混乱ダメージ処理
    /// </summary>
    private ushort ConfDamage_Execute(BattleUnit attacker)
    {
        // Damage is calculated, adjusted by handlers, checked for survival, then applied; the
        // return value is the final amount applied.
        ushort damage = ConfDamage_CalcDamage(attacker);

        damage = ConfDamage_FixDamage(attacker, damage);

        // damage is passed both by ref and by value; the by-value copy seeds the ref before the
        // survival check may lower it.
        ConfDamage_CheckKoraeru(out SurviveCause koraeCause, ref damage, attacker, damage);

        _serverCommandPutter.ConfDamage(attacker, damage);

        if (koraeCause != SurviveCause.None)
        {
            // The survival display runs after the damage command, only when a cause applied.
            Koraeru_Execute(attacker, koraeCause);
        }

        // The unit is passed as both attacker and target, since confusion hits the user itself.
        _eventLauncher.Event_ConfDamageReaction(attacker, attacker);

        return damage;
    }

    private ushort ConfDamage_CalcDamage(BattleUnit unit)
    {
        // Uses a fixed power of 40 with the unit's own attack, level and defense.
        BaseDamageParams param = new BaseDamageParams
        {
            WazaPower = 40,
            AttackPower = unit.GetAttack(),
            AttackerLevel = unit.GetLevel(),
            DefensePower = unit.GetDeffence(),
        };
        ushort baseDamage = (ushort)SectionUtil.CalcBaseDamage(_mainModule, param);

        // 0.85〜1.00の乱数
        uint randVal = 100 - GetRand(16);
        // randVal is uint, so the product is computed in uint without ushort overflow; base 50 at
        // 85 gives 50*85/100 = 42 after integer division.
        baseDamage = (ushort)(baseDamage * randVal / 100);
        // A result of 0 is raised to 1, so the value handed to the handlers is at least 1.
        if (baseDamage == 0) baseDamage = 1;

        return baseDamage;
    }

    private ushort ConfDamage_FixDamage(BattleUnit unit, ushort damage)
    {
        ushort fixedDamage = damage;
        // Handlers may overwrite the value by ref; the input is returned unchanged if none do.
        _eventLauncher.Event_FixConfDamage(unit, ref fixedDamage);
        return fixedDamage;
    }

    private void ConfDamage_CheckKoraeru(
        out SurviveCause koraeCause,
        ref ushort fixedDamage,
        BattleUnit unit,
        ushort damage)
    {
        // The ref output starts from the passed damage before the survival check may lower it;
        // isOnlyKoraeru is false here, unlike the one-hit path, which passes true.
        fixedDamage = damage;
        koraeCause = _eventLauncher.Event_CheckKoraeru(unit, unit, isOnlyKoraeru: false,
            ref fixedDamage);
    }
}
