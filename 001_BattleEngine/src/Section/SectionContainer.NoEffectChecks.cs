/*
 * Removes targets from a move's PokeSet before the move takes effect. It checks Mamoru protection,
 * event-driven no-effect checks at several levels, type affinity, fixed type immunities,
 * SimpleSick and SimpleEffect failures, and hit or avoid checks. Each pass walks the set with
 * SeekStart/SeekNext and removes failing targets in place. Messages go through
 * _serverCommandPutter, and several passes record a fail outcome through SetActionRecord once
 * IsRemovedAll holds. Several paths set the shared IsWazaFailMessageDisplayed flag, which
 * CheckNoEffect_SimpleSick_Execute reads to avoid putting a second fail message. The file also
 * holds a static item-effect dispatch table and the result types for starting a move.
 */
using BattleEngine.Action;
using BattleEngine.BattleEnv;
using BattleEngine.Core;
using BattleEngine.Core.Types;
using BattleEngine.Event;
using BattleEngine.Daldedor.Status;
using BattleEngine.Daldedor.Unit;
using BattleEngine.Recorder;

namespace BattleEngine.Section
{
    /// <summary>
    /// セクション製作者のために、共通で使用する情報を保持するオブジェクト.
    /// SectionUtility, SectionExecutionManagerの親クラスでもある
    /// </summary>
    public partial class SectionContainer : ISectionExecutor
    {
        #region まもるによる無効チェック

        # region 前文
        /// <summary>
        /// まもるでガードする前の、タイプ相性以外で無効なワザのチェック. falseで無効ではない
        /// </summary>
        /// <param name="attacker"></param>
        /// <param name="target"></param>
        /// <param name="wazaParam"></param>
        /// <param name="affinityRecorder"></param>
        /// <returns></returns>
        private bool CheckNotEffect_Guard_IsNoEffectByMamoru(BattleUnit attacker, BattleUnit target, in WazaParam wazaParam, DmgAffRec affinityRecorder)
        {
            // A return of true means the move is blocked. The Mamoru turn flag picks which branch
            // runs.
            bool fSetMamoru = target.TURNFLAG_Get(TurnFlag.Mamoru);

            if (!fSetMamoru) // 対象がまもるしていない場合
            {
                // Without Mamoru, a through event returning true skips the NoeffectCheckMamoru
                // event checks entirely and leaves the target in play.
                if (_eventLauncher.Event_CheckMamoruThrough(attacker, target, wazaParam))
                {
                    return false;
                }
                // Otherwise the event-level check decides, with the message always enabled.
                return CheckNotEffect_Guard_IsNoEffectByMamoru_Others(attacker, target, in wazaParam, affinityRecorder);
            }
            else // 対象がまもるしている場合
            {
                // Under the damage-only variant, a non-damage move returns false before any event
                // runs, so it is never blocked here.
                if (target.TURNFLAG_Get(TurnFlag.MamoruOnlyDamageWaza))
                {
                    if (!WazaDataSystem.IsDamage(wazaParam.WazaId)) return false;
                }

                // A move still subject to Mamoru is blocked unless the through event lets it pass.
                if (_eventLauncher.Event_CheckMamoruThrough(attacker, target, wazaParam))
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Runs the core check under NoeffectCheckMamoru with fEnableMessage forced to true. It
        /// therefore ignores CanInvalidMessageDisplay, unlike CheckNoEffect_Sub_Execute.
        /// </summary>
        private bool CheckNotEffect_Guard_IsNoEffectByMamoru_Others(BattleUnit attacker, BattleUnit target, in WazaParam wazaParam, DmgAffRec affinityRecorder)
        {
            return CheckNoEffect_Core_Execute(in wazaParam, attacker, target, affinityRecorder, EventID.NoeffectCheckMamoru, true);
        }
        #endregion

        #region 後文
        /// <summary>
        /// まもるによるガード成功後の処理
        /// </summary>
        /// <param name="attacker"></param>
        /// <param name="target"></param>
        /// <param name="wazaParam"></param>
        private void CheckNotEffect_Guard_OnMamoruSuccess(BattleUnit attacker, BattleUnit target, in WazaParam wazaParam)
        {
            MamoruSuccess_Execute(attacker, target, wazaParam);
        }
        #endregion
        #endregion

        #region その他の処理
        /// <summary>
        /// その他の要因によるワザの残り対象を決める
        /// </summary>
        /// <param name="attacker"></param>
        /// <param name="wazaParam"></param>
        /// <param name="targets"></param>
        private void CheckNotEffect_Guard_Others(BattleUnit attacker, in WazaParam wazaParam, DmgAffRec affinityRecorder, PokeSet targets)
        {
            // Must-hit bypass is off here, so every remaining target is examined under
            // NoeffectCheckOthers.
            CheckNoEffect_Sub_Execute(attacker, in wazaParam, affinityRecorder, targets, EventID.NoeffectCheckOthers, false);
        }
        #endregion

        #region 特性による場合の処理
        /// <summary>
        /// 特性による無効チェック
        /// </summary>
        /// <param name="attacker"></param>
        /// <param name="targets"></param>
        /// <param name="wazaParam"></param>
        /// <param name="affinityRecorder"></param>
        /// <param name="actionRecorder"></param>
        private void CheckNotEffect_Tokusei_Execute(BattleUnit attacker, PokeSet targets, in WazaParam wazaParam, DmgAffRec affinityRecorder, ActionRecorder actionRecorder)
        {
            // An already empty set returns before the record step, so FailedAbility is not written
            // for a set this pass did not examine.
            if (targets.GetCount() == 0) return;

            CheckNoEffect_Sub_Execute(attacker, in wazaParam, affinityRecorder, targets, EventID.NoeffectCheckTokusei, false);

            // FailedAbility is recorded only when IsRemovedAll holds after this pass.
            if (targets.IsRemovedAll())
            {
                _serverCommandPutter.SetActionRecord(attacker.GetID(), ActionRecorder.ActionId.FailedAbility);
            }
        }
        #endregion
        #region タイプ相性による無効チェック
        /// <summary>
        /// タイプ相性による無効チェック
        /// </summary>
        /// <param name="attacker"></param>
        /// <param name="targets"></param>
        /// <param name="wazaParam"></param>
        /// <param name="affinityRecorder"></param>
        /// <param name="actionRecorder"></param>
        private void CheckNoEffect_TypeAffinity_Execute(BattleUnit attacker, PokeSet targets, in WazaParam wazaParam, DmgAffRec affinityRecorder, ActionRecorder actionRecorder, bool isTypeAffCheckForce)
        {
            // The type check runs if any one of three conditions holds: the move passes
            // CheckWazaInvalid_IsHitMigawari, the affine-check event enables it, or the caller
            // forces it. Otherwise targets are left untouched.
            if (CheckWazaInvalid_IsHitMigawari(wazaParam.WazaId) == false &&
                _eventLauncher.Event_WazaAffineCheckEnable(in wazaParam, attacker) == false &&
                isTypeAffCheckForce == false)
            {
                return;
            }

            if (targets.GetCount() == 0) return;

            targets.SeekStart();
            BattleUnit target;
            while ((target = targets.SeekNext())!=null)
            {
                byte pokeId = target.GetID();

                // The affinity is read from the recorder by target id. Only Times0 removes a
                // target; other multipliers keep it.
                BattleTypeAffinity aff = affinityRecorder.GetIfEnable(pokeId);

                if (aff == BattleTypeAffinity.Times0)    // 効果なし?
                {
                    // Read before Remove because CanInvalidMessageDisplay takes the current target
                    // count, and removing first would change the decision.
                    bool displayInvalidMessage = wazaParam.CanInvalidMessageDisplay(targets.GetCount());

                    targets.Remove(target);

                    if (displayInvalidMessage)
                    {
                        CheckNoEffect_TypeAffinity_PutNoEffectMessage(attacker, target, affinityRecorder);
                    }

                    // The counter is bumped for every removed target, even when the message was
                    // suppressed.
                    CheckNoEffect_TypeAffinity_IncNoEffectCount(attacker, target);
                }
            }
            // FailedType is recorded only when this pass leaves IsRemovedAll true.
            if (targets.IsRemovedAll())
            {
                _serverCommandPutter.SetActionRecord(attacker.GetID(), ActionRecorder.ActionId.FailedType);
            }
        }

        /// <summary>
        /// タイプ相性無効チェック後の処理  効果ナシのメッセージを表示する
        /// </summary>
        /// <param name="attacker"></param>
        /// <param name="target"></param>
        /// <param name="affinityRecorder"></param>
        private void CheckNoEffect_TypeAffinity_PutNoEffectMessage(BattleUnit attacker, BattleUnit target, DmgAffRec affinityRecorder)
        {
            byte target_pokeID = target.GetID();

            // For a floating-caused no-effect, the standard message is put only when
            // Event_WazaNoEffectByFlying returns false. Other causes always get it.
            if (affinityRecorder.IsNoEffectByFloatingStatus(target_pokeID))
            {
                // 浮遊状態による無効の場合
                if (_eventLauncher.Event_WazaNoEffectByFlying(target) == false)
                {
                    _serverCommandPutter.MessageNoEffect(attacker.GetID(), target);   // 「効果ナシ.」
                }
            }
            else
            {
                _serverCommandPutter.MessageNoEffect(attacker.GetID(), target);       // 「効果ナシ.」
            }

            // The battle talk check runs for every target that reaches this method, whether or not
            // a message was put.
            CheckBattleTalk(TalkCheckCategory.OnAffinity0, target.GetID());

        }

        /// <summary>
        /// タイプ相性無効チェック後の処理　カウンタをインクリメントする
        /// </summary>
        /// <param name="attacker"></param>
        /// <param name="target"></param>
        private void CheckNoEffect_TypeAffinity_IncNoEffectCount(BattleUnit attacker, BattleUnit target)
        {
            // Counts a Times0 result for this attacker/target pair. The record counter below moves
            // only when the attacker's client is the player's client.
            _battleEnv.GetAffinityCounter().CountUp(_battleEnv.GetBattleEnvUtil(), attacker.GetID(), target.GetID(), BattleTypeAffinity.Times0);

            if (PokeIDtoClientID(attacker.GetID()) == _mainModule.GetPlayerClientID())
            {
                _mainModule.IncrementRecordWazaNoEffectCount();
            }
        }
        #endregion
        #region 相性による場合の処理
        /// <summary>
        /// 相性による無効チェック
        /// </summary>
        /// <param name="attacker"></param>
        /// <param name="targets"></param>
        /// <param name="wazaParam"></param>
        /// <param name="affinityRecorder"></param>
        private void CheckNotEffect_Affinity_Execute(BattleUnit attacker, PokeSet targets, in WazaParam wazaParam, DmgAffRec affinityRecorder)
        {
            // The steps run in order. L1 lets pairs that pass CheckMustHit skip the check, L2
            // examines every remaining target, and the fixed type immunities then apply to
            // whatever is left.
            CheckNoEffect_Sub_Execute(attacker, in wazaParam, affinityRecorder, targets, EventID.NoeffectCheckL1, true);
            CheckNoEffect_Sub_Execute(attacker, in wazaParam, affinityRecorder, targets, EventID.NoeffectCheckL2, false);
            CheckNotEffect_Affinity_Type(attacker, in wazaParam, targets);
        }

        private void CheckNotEffect_Affinity_Type(BattleUnit attacker, in WazaParam wazaParam, PokeSet targets)
        {
            targets.SeekStart();
            BattleUnit target;
            while ((target = targets.SeekNext())!=null)
            {
                // Each immune target gets the NoEffect message regardless of target count, unlike
                // the event paths that consult CanInvalidMessageDisplay.
                if (CheckNotEffect_Affinity_IsNoEffectByType(attacker, target, in wazaParam))
                {
                    _serverCommandPutter.MessageSet(attacker.GetID(), BattleMessageId.NoEffect, target.GetID());     // 72 はワザにはこうかがない
                    targets.Remove(target);
                }
            }
        }
        private bool CheckNotEffect_Affinity_IsNoEffectByType(BattleUnit attacker, BattleUnit target, in WazaParam wazaParam)
        {
            // Fixed immunities by target type: Grass against moves that IsBoujinGuardWaza accepts,
            // Ghost against Toosenbou and Kuroimanazasi, and Ice against Zettaireido.
            if (target.IsMatchType(PokeType.Grass))
            {
                if (WazaDataSystem.IsBoujinGuardWaza(wazaParam.WazaId)) return true;
            }

            if (target.IsMatchType(PokeType.Ghost))
            {
                if (wazaParam.WazaId == WazaNo.Toosenbou || wazaParam.WazaId == WazaNo.Kuroimanazasi)
                {
                    return true;
                }
            }

            if (target.IsMatchType(PokeType.Ice))
            {
                if (wazaParam.WazaId == WazaNo.Zettaireido) return true;
            }

            uint atkID = attacker.GetID();
            uint defID = target.GetID();

            // A Dark target blocks moves with FItazuraGokoro set only when CheckFriendPoke returns
            // false for the pair. If it returns true, the move passes this check.
            if (target.IsMatchType(PokeType.Dark) && wazaParam.FItazuraGokoro && CheckFriendPoke(atkID, defID) == false)
            {
                return true;
            }

            return false;

        }
        #endregion
        #region 状態異常ワザによる場合の処理
        private void CheckNoEffect_SimpleSick_Execute(BattleUnit attacker, PokeSet targets, in WazaParam wazaParam)
        {
            WazaCategory category = _wazaData.GetCategory(wazaParam.WazaId);

            // Only SimpleSick-category moves are filtered. Any other category leaves targets
            // unchanged and puts no message.
            if (category != WazaCategory.SimpleSick) return;    // ワザ効果が状態異常ではない

            bool seted = CheckNoEffect_SimpleSick_Check(in wazaParam, attacker, targets);

            // The fail message is put only when no target survived, no earlier path marked a fail
            // message as shown, and IsWazaFailMessageRoundUp is set. This prevents a second fail
            // message after, for example, a core-check NoEffect message.
            if (!seted && GetActionSharedData().IsWazaFailMessageDisplayed == false && GetActionSharedData().IsWazaFailMessageRoundUp)
            {
                _serverCommandPutter.MessageStd(attacker.GetID(), BattleMessageId.WazaFail);      // 成功しなかったメッセージ
            }
        }

        /// <summary>
        /// 状態異常ワザのチェック(有効な対象が残れば true)
        /// </summary>
        /// <param name="wazaParam"></param>
        /// <param name="attacker"></param>
        /// <param name="targets"></param>
        /// <returns></returns>
        private bool CheckNoEffect_SimpleSick_Check(in WazaParam wazaParam, BattleUnit attacker, PokeSet targets)
        {
            // Becomes true once any target survives. An empty set returns false, so the caller may
            // still put the fail message.
            bool fEnable = false;

            targets.SeekStart();
            BattleUnit target;
            while ((target = targets.SeekNext())!=null)
            {
                if (CheckNoEffect_SimpleSick_IsNoEffect(attacker, target, wazaParam.WazaId))
                {
                    targets.Remove(target);
                }
                else
                {
                    fEnable = true;
                }
            }

            return fEnable;
        }

        /// <summary>
        /// 指定対象に状態異常が効かないかチェックする(効かない場合 true)
        /// </summary>
        /// <param name="attacker"></param>
        /// <param name="target"></param>
        /// <param name="waza"></param>
        private bool CheckNoEffect_SimpleSick_IsNoEffect(BattleUnit attacker, BattleUnit target, WazaNo waza)
        {
            // The sick id and the continuation are converted through the main module for this
            // attacker. AddSickCheckFail_Execute then judges the target with cause Other and
            // overwrite mode Cant, and a result of true means the target is removed.
            WazaSick sickID = _wazaData.GetSickID(waza);
            SickContParam sickCont = _wazaData.GetSickCont(waza);
            SickCont pSickCont = ((IEventLauncherMainModule)_mainModule).WazaSickContToBppSickCont(sickCont, attacker);

            return AddSickCheckFail_Execute(
                attacker, target,
                sickID, pSickCont, StatusCause.Other, SickOverwriteMode.Cant,
                0, true, true, false
            );
        }
        #endregion
        #region 簡易技　攻撃能力/防御能力/すばやさ/命中精度/会心/で無効になった場合の処理
        /// <summary>
        /// 簡易技　攻撃能力/防御能力/すばやさ/命中精度/会心で無効になった場合の処理
        /// </summary>
        /// <param name="actionDesc"></param>
        /// <param name="attacker"></param>
        /// <param name="targets"></param>
        /// <param name="wazaParam"></param>
        private void CheckNoEffect_SimpleEffect_Execute(ActionDesc actionDesc, BattleUnit attacker, PokeSet targets, in WazaParam wazaParam)
        {
            WazaCategory wazaCategory = _wazaData.GetCategory(wazaParam.WazaId);
            if (wazaCategory != WazaCategory.SimpleEffect) return;  // ワザ効果が簡易技ではない

            // The count before filtering picks the message path. With one target, the per-cause
            // message is put inside RemoveNoEffectTarget. With more targets, only one WazaFailed
            // message is put here, and only if all of them were removed. For example, 3 targets
            // all failing gives one message, while 3 targets with 2 failing gives none.
            uint startTarget = targets.GetCount();
            CheckNoEffect_SimpleEffect_RemoveNoEffectTarget(actionDesc, in wazaParam, attacker, targets);
            if (startTarget > 1 && targets.IsRemovedAll())
            {
                _serverCommandPutter.MessageWazaFailed(attacker.GetID());
                GetActionSharedData().IsWazaFailMessageDisplayed = true;
            }
        }

        private void CheckNoEffect_SimpleEffect_RemoveNoEffectTarget(ActionDesc actionDesc, in WazaParam wazaParam, BattleUnit attacker, PokeSet targets)
        {
            // Captured before the loop so that removals during the loop cannot switch which
            // message path applies.
            uint start_target = targets.GetCount();

            targets.SeekStart();
            BattleUnit target;
            while ((target = targets.SeekNext())!=null)
            {
                (bool success, SimpleEffectFailManager.FailCause? failCause) =
                    WazaRankEffect_CheckEffective_Execute(wazaParam, attacker, target, actionDesc.SerialNo, true);

                if (success == false)
                {
                    // Per-cause messages are put only for a single-target move. Multi-target
                    // failures are reported by the caller.
                    if (start_target == 1)
                    {
                        CheckNoEffect_SimpleEffect_PutFailMessage(attacker, target, in wazaParam, actionDesc.SerialNo, failCause);
                    }
                    targets.Remove(target);
                }
            }
        }

        private void CheckNoEffect_SimpleEffect_PutFailMessage(
            BattleUnit attacker, BattleUnit target, in WazaParam wazaParam, uint actionSerialNo,
            SimpleEffectFailManager.FailCause? failCause)
        {
            // A null cause falls back to the generic WazaFailed message and marks the fail message
            // as shown.
            if (failCause == null)
            {
                _serverCommandPutter.MessageWazaFailed(attacker.GetID());
                GetActionSharedData().IsWazaFailMessageDisplayed = true;
            }
            else
            {
                switch (failCause)
                {
                    case SimpleEffectFailManager.FailCause.Limit:
                        {
                            _serverCommandPutter.MessageWazaFailed(attacker.GetID());
                            GetActionSharedData().IsWazaFailMessageDisplayed = true;
                            break;
                        }
                    // The Migawari cause puts NoEffect naming the target instead of the generic
                    // fail message.
                    case SimpleEffectFailManager.FailCause.Migawari:
                        {
                            _serverCommandPutter.MessageSet(attacker.GetID(), BattleMessageId.NoEffect, target.GetID());     // 72 はワザにはこうかがない
                            GetActionSharedData().IsWazaFailMessageDisplayed = true;
                            break;
                        }
                    case SimpleEffectFailManager.FailCause.OtherEffects:
                        {
                            // A fresh ActionDesc carrying only the serial number is built.
                            // WazaRankEffect_Execute then produces the outcome, and this branch
                            // does not set IsWazaFailMessageDisplayed.
                            ActionDesc actionDesc = new ActionDesc
                            {
                                SerialNo = actionSerialNo
                            };

                            WazaRankEffect_Execute(actionDesc, wazaParam, attacker, target);
                            break;
                        }
                }
            }
        }

        #endregion

        #region 回け避で無効になった場合の処理
        /// <summary>
        /// 回避によるワザの無効
        /// </summary>
        /// <param name="attacker"></param>
        /// <param name="targets"></param>
        /// <param name="wazaParam"></param>
        /// <param name="actionRecorder"></param>
        /// <param name="isDelayAttack"></param>
        private void CheckNoEffect_Avoid_Execute(BattleUnit attacker, PokeSet targets, in WazaParam wazaParam, ActionRecorder actionRecorder, bool isDelayAttack)
        {
            WazaCategory category = _wazaData.GetCategory(wazaParam.WazaId);
            // OneHitKO moves take the level-based path. Every other category uses the hit-check
            // path.
            if (category == WazaCategory.OneHitKO)
            {
                CheckWazaAvoid_Ichigeki_Execute(in wazaParam, attacker, targets);
            }
            else
            {
                CheckWazaAvoid_Execute(attacker, targets, in wazaParam, actionRecorder, isDelayAttack);
            }
        }

        private void CheckWazaAvoid_Execute(BattleUnit attacker, PokeSet targets, in WazaParam wazaParam, ActionRecorder actionRecorder, bool isDelayAttack)
        {
            if (targets.GetCount() == 0) return;

            // When GetCountMax is 1 and the single entry is the attacker itself by reference, the
            // hit check is skipped, so a self-only move never misses here.
            if (targets.GetCountMax() == 1 && ReferenceEquals(targets.Get(0), attacker)) return;     // 対象が自分のみの場合はスルー

            targets.SeekStart();
            BattleUnit target;
            while ((target = targets.SeekNext())!=null)
            {
                // Each target is checked independently. isFriendshipActive only chooses which
                // avoid message is shown.
                CheckWazaAvoid_CheckHit(out bool isHit, out bool isFriendshipActive, attacker, target, in wazaParam);

                if (!isHit)
                {
                    // Read before Remove because CanInvalidMessageDisplay takes the current target
                    // count.
                    bool displayInvalidMessage = wazaParam.CanInvalidMessageDisplay(targets.GetCount());

                    targets.Remove(target);

                    if (displayInvalidMessage)
                    {
                        if (isFriendshipActive) _serverCommandPutter.MessageWazaAvoidByFriendship(attacker.GetID(), target, wazaParam.WazaId);
                        else _serverCommandPutter.MessageWazaAvoid(attacker.GetID(), target, wazaParam.WazaId);
                    }

                    // The avoid event fires for every missed target, even when the message was
                    // suppressed.
                    _eventLauncher.Event_WazaAvoid(attacker, isDelayAttack);
                }
            }
            // A null actionRecorder suppresses the FailedHitPercentage record even if every target
            // missed. The record itself is written through _serverCommandPutter.
            if (actionRecorder != null && targets.IsRemovedAll())
            {
                _serverCommandPutter.SetActionRecord(attacker.GetID(), ActionRecorder.ActionId.FailedHitPercentage);
            }
        }

        private void CheckWazaAvoid_CheckHit(out bool isHit, out bool isFriendshipActive, BattleUnit attacker, BattleUnit target, in WazaParam wazaParam)
        {
            // Both outputs start false. A true skip-avoid event counts as a hit without calling
            // Event_CheckHit, so isFriendshipActive stays false on that path.
            isHit = false;
            isFriendshipActive = false;

            if (_eventLauncher.Event_SkipAvoidCheck(attacker, target, in wazaParam))
            {
                isHit = true;
            }
            else if (_eventLauncher.Event_CheckHit(attacker, target, in wazaParam, out isFriendshipActive))
            {
                isHit = true;
            }
        }

        private void CheckWazaAvoid_Ichigeki_Execute(in WazaParam wazaParam, BattleUnit attacker, PokeSet targets)
        {
            if (targets.GetCount() == 0) return;

            if (targets.GetCountMax() == 1 && ReferenceEquals(targets.Get(0), attacker)) return;     // 対象が自分のみの場合はスルー

            byte attackerLevel = attacker.GetLevel();

            targets.SeekStart();
            BattleUnit target;
            while ((target = targets.SeekNext())!=null)
            {
                byte targetLevel = target.GetLevel();
                // The level check runs first. A higher-level target is removed with
                // NotEffectIchigeki and never reaches the event. For example, attacker 50 against
                // target 51 is removed, while 50 against 50 goes on to Event_CheckIchigeki.
                if (attackerLevel < targetLevel)
                {
                    _serverCommandPutter.MessageSet(attacker.GetID(), target, BattleMessageId.NotEffectIchigeki);          // 74 は相手のほうがレベルが高くためにきかなかった
                    targets.Remove(target);
                    continue;
                }

                if (!_eventLauncher.Event_CheckIchigeki(out bool message_set, attacker, target, in wazaParam))
                {
                    // A true message_set means the event already put a message, so the standard
                    // avoid message is skipped and the target is still removed.
                    if (!message_set)     // メッセージがすでにセットされていたら表示しない
                    {
                        _serverCommandPutter.MessageWazaAvoid(attacker.GetID(), target, wazaParam.WazaId);
                    }
                    targets.Remove(target);
                }
            }
            // Unlike CheckWazaAvoid_Execute, FailedHitPercentage is recorded here without an
            // actionRecorder null check.
            if (targets.IsRemovedAll())
            {
                _serverCommandPutter.SetActionRecord(attacker.GetID(), ActionRecorder.ActionId.FailedHitPercentage);
            }
        }
        #endregion


        #region "サブチェック"
        private void CheckNoEffect_Sub_Execute(
            BattleUnit attacker, in WazaParam wazaParam, DmgAffRec affinityRecorder, PokeSet targets,
            EventID eventID, bool isMustHitEnable
        )
        {
            targets.SeekStart();
            BattleUnit target;
            while ((target = targets.SeekNext())!=null)
            {
                // With isMustHitEnable, a pair that passes SectionUtil.CheckMustHit is skipped and
                // stays in the set.
                if (isMustHitEnable && SectionUtil.CheckMustHit(_battleEnv, attacker, target)) continue;

                // The message decision uses the count before this target's removal, because later
                // targets see a smaller set.
                bool displayMessageEnable = wazaParam.CanInvalidMessageDisplay(targets.GetCount());
                bool isNoEffect = CheckNoEffect_Core_Execute(in wazaParam, attacker, target, affinityRecorder, eventID, displayMessageEnable);
                if (isNoEffect)  targets.Remove(target);
            }
        }

        /// <summary>
        /// ワザの無効チェック本体 (無効なら true)
        /// </summary>
        /// <param name="wazaParam"></param>
        /// <param name="attacker"></param>
        /// <param name="target"></param>
        /// <returns></returns>
        private bool CheckNoEffect_Core_Execute(
            in WazaParam wazaParam, BattleUnit attacker, BattleUnit target, DmgAffRec affinityRecorder, EventID eventID,
            bool fEnableMessage)
        {
            // 領域準備
            StrParam strParam = new StrParam();

            // こうかないチェック
            _eventLauncher.Event_CheckNotEffect(in wazaParam, attacker, target, affinityRecorder, eventID, out bool bEventCalled, out bool pSetMessageFlag, out bool pSetTokuseiFlag, out bool pSetTokuseiWindow, strParam);

            // If no event handler ran, the move is not blocked, and strParam is ignored.
            if (!bEventCalled) return false;

            // A message filled in by a handler is shown along with the tokusei-window flag.
            // IsWazaFailMessageDisplayed then copies pSetMessageFlag instead of being forced true.
            if (strParam.IsEnable())    // メッセージがセットされていた場合
            {
                if (fEnableMessage)
                {
                    CheckNoEffect_Core_DisplayMessage(target.GetID(), pSetTokuseiWindow, strParam);
                    GetActionSharedData().IsWazaFailMessageDisplayed = pSetMessageFlag;
                }
            }
            else
            {
                // With no handler text, the default NoEffect message is put only when neither
                // prohibition flag is set and messages are enabled.
                if (!pSetMessageFlag) // メッセージセットが禁止されていない場合
                {
                    if (!pSetTokuseiFlag) // 特性ウィンドウ表示が禁止されていない場合
                    {
                        if (fEnableMessage)
                        {
                            _serverCommandPutter.MessageSet(attacker.GetID(), BattleMessageId.NoEffect, target.GetID());   // 72 はワザにはこうかがない
                            GetActionSharedData().IsWazaFailMessageDisplayed = true;
                        }
                    }
                }
            }

            // Any handler call makes the move count as having no effect, even when no message was
            // shown.
            return true;
        }

        private void CheckNoEffect_Core_DisplayMessage(byte pokeID, bool isTokuseiWindowDisplay, StrParam strParam)
        {
            FromEventMessageDescription desc =
                new FromEventMessageDescription
                {
                    PokeID = pokeID,
                    IsDisplayTokuseiWindow = isTokuseiWindowDisplay,
                    Message = strParam
                };

            ExecuteFromEventMessage(desc);
        }

        #endregion

        /// <summary>
        /// Shared signature for the table handlers. Each lambda ignores the arguments its ItemEff_
        /// method does not take.
        /// </summary>
        private delegate bool ItemEffectHandler(
            SectionContainer self,
            BattleUnit       target,
            ushort           itemID,
            int              itemParam,
            byte             actParam,
            BattleUnit       userPoke);

        /// <summary>
        /// Binds an ItemParamId to a Range byte and a handler. Across the table, Range is 0 or 1.
        /// </summary>
        private readonly struct ItemEffectEntry
        {
            public readonly ItemParamId        ParamId;
            public readonly byte               Range;
            public readonly ItemEffectHandler  Handler;

            public ItemEffectEntry(ItemParamId paramId, byte range, ItemEffectHandler handler)
            {
                ParamId = paramId;
                Range   = range;
                Handler = handler;
            }
        }

        /// <summary>
        /// The table is static, so each lambda receives the container as s instead of capturing
        /// this. The six stat entries share ItemEff_Rank and differ only by WazaRankEffect, with p
        /// passed through.
        /// </summary>
        private static readonly ItemEffectEntry[] s_itemEffectTable = new[]
        {
            new ItemEffectEntry(ItemParamId.SleepRcv,     0, (SectionContainer s, BattleUnit t, ushort id, int p, byte a, BattleUnit u) => s.ItemEff_SleepRcv(t)),
            new ItemEffectEntry(ItemParamId.PoisonRcv,    0, (SectionContainer s, BattleUnit t, ushort id, int p, byte a, BattleUnit u) => s.ItemEff_PoisonRcv(t)),
            new ItemEffectEntry(ItemParamId.BurnRcv,      0, (SectionContainer s, BattleUnit t, ushort id, int p, byte a, BattleUnit u) => s.ItemEff_YakedoRcv(t)),
            new ItemEffectEntry(ItemParamId.IceRcv,       0, (SectionContainer s, BattleUnit t, ushort id, int p, byte a, BattleUnit u) => s.ItemEff_KooriRcv(t)),
            new ItemEffectEntry(ItemParamId.ParalyzeRcv,  0, (SectionContainer s, BattleUnit t, ushort id, int p, byte a, BattleUnit u) => s.ItemEff_MahiRcv(t)),
            new ItemEffectEntry(ItemParamId.PanicRcv,     0, (SectionContainer s, BattleUnit t, ushort id, int p, byte a, BattleUnit u) => s.ItemEff_KonranRcv(t)),
            new ItemEffectEntry(ItemParamId.MeromeroRcv,  0, (SectionContainer s, BattleUnit t, ushort id, int p, byte a, BattleUnit u) => s.ItemEff_MeromeroRcv(t)),
            new ItemEffectEntry(ItemParamId.AbilityGuard, 1, (SectionContainer s, BattleUnit t, ushort id, int p, byte a, BattleUnit u) => s.ItemEff_EffectGuard(t)),
            new ItemEffectEntry(ItemParamId.DeathRcv,      0, (SectionContainer s, BattleUnit t, ushort id, int p, byte a, BattleUnit u) => s.ItemEff_Relive(t, id, u)),
            new ItemEffectEntry(ItemParamId.AttackUp,      1, (SectionContainer s, BattleUnit t, ushort id, int p, byte a, BattleUnit u) => s.ItemEff_Rank(t, id, p, WazaRankEffect.Attack)),
            new ItemEffectEntry(ItemParamId.DefenceUp,     1, (SectionContainer s, BattleUnit t, ushort id, int p, byte a, BattleUnit u) => s.ItemEff_Rank(t, id, p, WazaRankEffect.Defense)),
            new ItemEffectEntry(ItemParamId.SpAttackUp,    1, (SectionContainer s, BattleUnit t, ushort id, int p, byte a, BattleUnit u) => s.ItemEff_Rank(t, id, p, WazaRankEffect.SpAttack)),
            new ItemEffectEntry(ItemParamId.SpDefenceUp,   1, (SectionContainer s, BattleUnit t, ushort id, int p, byte a, BattleUnit u) => s.ItemEff_Rank(t, id, p, WazaRankEffect.SpDefense)),
            new ItemEffectEntry(ItemParamId.AgilityUp,     1, (SectionContainer s, BattleUnit t, ushort id, int p, byte a, BattleUnit u) => s.ItemEff_Rank(t, id, p, WazaRankEffect.Speed)),
            new ItemEffectEntry(ItemParamId.HitUp,         1, (SectionContainer s, BattleUnit t, ushort id, int p, byte a, BattleUnit u) => s.ItemEff_Rank(t, id, p, WazaRankEffect.Accuracy)),
            new ItemEffectEntry(ItemParamId.CriticalUp,    1, (SectionContainer s, BattleUnit t, ushort id, int p, byte a, BattleUnit u) => s.ItemEff_CriticalUp(t, u)),
            new ItemEffectEntry(ItemParamId.PpRcv,        0, (SectionContainer s, BattleUnit t, ushort id, int p, byte a, BattleUnit u) => s.ItemEff_PpRcv(t, id, a)),
            new ItemEffectEntry(ItemParamId.AllPpRcv,     0, (SectionContainer s, BattleUnit t, ushort id, int p, byte a, BattleUnit u) => s.ItemEff_AllPpRcv(t, id)),
            new ItemEffectEntry(ItemParamId.HpRcv,         0, (SectionContainer s, BattleUnit t, ushort id, int p, byte a, BattleUnit u) => s.ItemEff_HpRcv(t, id)),
        };

        /// <summary>
        /// A static list of three WazaNo values, shared by all instances.
        /// </summary>
        private static readonly WazaNo[] CombiWazaTable =
        [
            WazaNo.Honoonotikai, WazaNo.Mizunotikai, WazaNo.Kusanotikai,
        ];

        /// <summary>ワザ実行開始処理の結果</summary>
        public class WazaExecStartResult
        {
            public WazaParam               WazaParam;
            public PokePosition            TargetPos;
            public bool                    IsPPUsed;
            public bool                    IsWazaEffective;
            /// <summary>
            /// Holds Failed (0) until it is set, since Failed is the enum's zero value.
            /// </summary>
            public WazaExecStartResultCode ResultCode;
            /// <summary>
            /// Created per instance, so each result owns its own target set and rob parameters.
            /// </summary>
            public PokeSet                 Targets  = new PokeSet();
            public WazaRobParam            RobParam = new WazaRobParam();
        }

        private enum TameWazaResult
        {
            None        = 0,
            StartFail   = 1,
            StartOK     = 2,
            ReleaseOK   = 3,
            ReleaseFail = 4,
        }

        private enum TurnCheckResult
        {
            Done       = 0,
            LevelUp    = 1,
            PokeChange = 2,
            Quit       = 3,
        }

        public enum WazaExecStartResultCode
        {
            Failed         = 0,
            DelayWazaSet   = 1,
            CombiWazaReady = 2,
            Robbed         = 3,
            Succeeded      = 4,
        }
    }
}
