/*
 * Runs the start and end of one move's execution and the target checks that decide whom it can
 * still affect. WazaExecStart_Execute replaces the move under encore and fetches its parameters
 * through events. It then handles a derived (request) move, registers targets, takes PP and runs a
 * series of failure checks. It returns a WazaExecStartResult whose ResultCode tells the caller
 * whether the move failed, was stored as a delayed move, is waiting for a combination, was robbed
 * or succeeded. WazaExecEnd_Execute sets the turn flag, reports results, clears charge and hide
 * states, fires the end-of-sequence event and removes the move handlers for the original and final
 * move ids. CheckWazaInvalid_Execute removes targets from the shared PokeSet in stages, fills the
 * DmgAffRec with per-target affinity and clears isWazaValid at the first point where no target is
 * left.
 */
using BattleEngine.Core.Types;
using BattleEngine.Event;
using BattleEngine.Action;
using BattleEngine.BattleEnv;
using BattleEngine.Daldedor.Unit;
using BattleEngine.Recorder;

namespace BattleEngine.Section
{
    public partial class SectionContainer : ISectionExecutor
    {
        /// <summary>
        /// ワザ実行の開始
        /// </summary>
        /// <remarks>
        /// <list type="number">
        /// <item>アンコールによるワザ変更</item>
        /// <item>ワザパラメータの取得と失敗チェック</item>
        /// <item>派生ワザの取得と実行可能性チェック</item>
        /// <item>PP減少</item>
        /// <item>実行可否・溜め・合体・横取りの判定</item>
        /// </list>
        /// </remarks>
        private WazaExecStartResult WazaExecStart_Execute(PokeAction pokeAction)
        {
            // Every exit below fills WazaParam, TargetPos, IsPPUsed, IsWazaEffective and
            // ResultCode; result.Targets and result.RobParam are filled in place by later calls.
            var result = new WazaExecStartResult();

            // 初期化
            WazaParam wazaParam = new WazaParam(), wazaParam2nd = new WazaParam();
            // This set is separate from result.Targets; it is only filled on the path where the
            // request-move event returns false, so PP can be charged against targets on that path.
            PokeSet targets = new PokeSet();
            // One action priority is converted two ways: the handler priority is used when
            // registering move handlers, and the original-move priority is passed to every
            // parameter event.
            var wazaHandlerPri = ActionPriority.ToHandlerPri(pokeAction.Priority);
            var wazaOrgPri = ActionPriority.ToWazaOrgPri(pokeAction.Priority);
            ActionDesc desc = pokeAction.Desc;
            BattleUnit attacker = pokeAction.Unit;
            WazaNo rawReqWazaID = WazaNo.Null;               // 加工して反映する前のイベントで返されるワザID
            PokePosition rawReqWazaTargetPos = PokePosition.Null; // 加工して反映する前のイベントで返される対象

            // アンコールによるワザ変更の確認
            WazaNo newWazaID = SectionUtil.CheckEncoreWazaChange(pokeAction);
            // A non-null id means encore forces a different move; the target is re-decided for it,
            // and both are written back into FightParam so every later read sees the encore move.
            if (newWazaID != WazaNo.Null)
            {
                WazaNo oldWazaID = pokeAction.FightParam.Waza;
                _eventLauncher.Event_ReplaceActWaza(attacker, oldWazaID, newWazaID);
                var arg = new FromEventDecideWazaTargetAutoDescription()
                {
                    PokeID = attacker.GetID(),
                    Waza = newWazaID,
                };
                // The old target position may not suit the new move, so the automatic target
                // decision is run for the new move id.
                var r = ExecuteFromEventDecideWazaTargetAuto(arg);
                pokeAction.FightParam.TargetPos = r.TargetPos;
                pokeAction.FightParam.Waza = newWazaID;
            }

            // ワザ対象・威力の確認
            WazaNo orgWazaID = pokeAction.FightParam.Waza;
            // actWazaID is what handlers and events use from here on; it is overwritten further
            // down if a derived move is returned.
            WazaNo actWazaID = pokeAction.GetWazaId();
            PokePosition actTargetPos = pokeAction.FightParam.TargetPos;
            PokePosition defaultTargetPos = actTargetPos; //実際に使う対象位置
            byte aimTargetID = pokeAction.FightParam.AimTargetId;
            bool isPPUsed = false;
            // Either lock skips the PP decrement further down and is passed to the first failure
            // check as a single combined flag.
            bool isWazaLock = attacker.CheckSick(WazaSick.MoveLock);
            bool isWazaHide = attacker.CheckSick(WazaSick.ChargeLock);

            // ワザハンドラの追加
            _serverCommandPutter.AddWazaHandler(attacker.GetID(), actWazaID, wazaHandlerPri);

            // ワザシーケンス開始イベント、威力パラメータ取得
            _eventLauncher.Event_StartWazaSeq(attacker, actWazaID);
            // This fills wazaParam for the current actWazaID; it is fetched again below once any
            // derived move is known.
            _eventLauncher.Event_GetWazaParam(actWazaID, orgWazaID, wazaOrgPri, attacker, ref wazaParam);

            // 失敗チェック
            if (CheckFail_1st_Execute(attacker, wazaParam, (isWazaLock || isWazaHide), desc))
            {
                // This fails before any PP is taken, so IsPPUsed is still false here.
                result.WazaParam = wazaParam;
                result.TargetPos = defaultTargetPos;
                result.IsPPUsed = isPPUsed;
                result.IsWazaEffective = false;
                result.ResultCode = WazaExecStartResultCode.Failed;
                return result;
            }

            // リクエストワザの取得
            if (!_eventLauncher.Event_GetReqWazaParam(attacker, orgWazaID, actTargetPos, out ReqMoveWork reqMoveWork))
            {
                // When the request event returns false, the original move's use message is still
                // shown, its targets are registered with the original move's parameters, PP is
                // taken, and the move then fails with MoveFailCause.Other.
                _serverCommandPutter.MessageWaza(attacker.GetID(), orgWazaID, actTargetPos, false);

                // wazaParam2nd holds the original move's parameters, which are used only to
                // register targets on this path.
                _eventLauncher.Event_GetWazaParam(orgWazaID, orgWazaID, wazaOrgPri, attacker, ref wazaParam2nd);
                RegisterWazaTargets_Execute(attacker, wazaParam2nd, actTargetPos, aimTargetID, targets);

                // PP is charged to the original move's slot before the failure is reported.
                isPPUsed = WazaExecStart_DecrementPP(attacker, orgWazaID, actWazaID, targets);
                WazaExec_Failed_Execute(attacker, orgWazaID, MoveFailCause.Other);

                // The returned parameters are those of actWazaID fetched above, not wazaParam2nd.
                result.WazaParam = wazaParam;
                result.TargetPos = defaultTargetPos;
                result.IsPPUsed = isPPUsed;
                result.IsWazaEffective = false;
                result.ResultCode = WazaExecStartResultCode.Failed;

                return result;
            }

            // The event succeeded; a Null MoveId means there is no derived move and the original
            // move continues.
            rawReqWazaID = reqMoveWork.MoveId;
            rawReqWazaTargetPos = reqMoveWork.TargetPosition;

            // For example, a move that calls another move returns that move here, making this
            // true; an ordinary move returns Null, making it false.
            bool isActWazaExe = (rawReqWazaID != WazaNo.Null); //リクエストワザを実行？

            if (isActWazaExe)
            {
                // The derived move replaces actWazaID, and its target comes from the event rather
                // than from FightParam.
                actWazaID = rawReqWazaID;
                defaultTargetPos = rawReqWazaTargetPos;
                // The aimed Pokémon id is recomputed from the derived move's target position so it
                // matches the new target.
                aimTargetID = GetPokeID(defaultTargetPos);
                // 派生ワザのハンドラの追加
                _serverCommandPutter.AddWazaHandler(attacker.GetID(), actWazaID, wazaHandlerPri);
            }

            // 派生元ワザのメッセージと演出
            if (isActWazaExe)
            {
                // The original move's target is corrected only for message and effect display;
                // defaultTargetPos keeps the derived move's target.
                var aimTargetPos = WazaExecStart_CorrectReqWazaTargetPos(orgWazaID, actTargetPos);
                _serverCommandPutter.MessageWaza(attacker.GetID(), orgWazaID, actTargetPos, false);
                // At this point wazaParam still holds the parameters fetched before the derived
                // move was chosen.
                _serverCommandPutter.HaseiWazaEffect(attacker, orgWazaID, aimTargetPos, wazaParam.TargetType);
            }

            // リクエストワザの実行可能性確認
            _eventLauncher.Event_GetWazaParam(orgWazaID, orgWazaID, wazaOrgPri, attacker, ref wazaParam2nd);
            // wazaParam now holds the final move's parameters, while wazaParam2nd holds the
            // original move's, and both are later given to Event_WazaCallDecide.
            _eventLauncher.Event_GetWazaParam(actWazaID, orgWazaID, wazaOrgPri, attacker, ref wazaParam);
            if (isActWazaExe)
            {
                // Only derived moves go through these extra checks; a non-None cause fails the
                // move.
                MoveFailCause failCause = WazaExecStart_CheckReqWazaFail(attacker, wazaParam);
                if (failCause != MoveFailCause.None)
                {
                    // The failure is reported with the derived move's id, while PP is still taken
                    // from the original move's slot.
                    WazaExec_Failed_Execute(attacker, wazaParam.WazaId, failCause);
                    isPPUsed = WazaExecStart_DecrementPP(attacker, orgWazaID, actWazaID, targets);

                    result.WazaParam = wazaParam;
                    result.TargetPos = defaultTargetPos;
                    result.IsPPUsed = isPPUsed;
                    result.IsWazaEffective = false;
                    result.ResultCode = WazaExecStartResultCode.Failed;

                    return result;
                }
            }

            // 命中対象の設定
            PokeSet targets1st = result.Targets;
            // targets1st is result.Targets itself, so the registered targets are handed back to
            // the caller.
            RegisterWazaTargets_Execute(attacker, wazaParam, defaultTargetPos, aimTargetID, targets1st);

            // The third parameter event runs after targets are known, so it can adjust wazaParam
            // based on them.
            _eventLauncher.Event_GetWazaParam3rd(actWazaID, orgWazaID, wazaOrgPri, attacker, targets1st, ref wazaParam);

            // PP減少
            if (!(isWazaLock || isWazaHide) && !desc.IsOdorikoReaction)
                isPPUsed = WazaExecStart_DecrementPP(attacker, orgWazaID, actWazaID, targets1st);

            // 事前ワザ判定
            _eventLauncher.Event_WazaCallDecide(attacker, wazaParam2nd, wazaParam);
            // The combination check takes wazaParam by ref and may rewrite it before the use
            // message and the second failure check.
            _eventLauncher.Event_CheckCombiWazaExe(attacker, ref wazaParam);

            // ワザ成功前トーク表示
            CheckBattleTalk(TalkCheckCategory.WazaExe, attacker.GetID(), actWazaID);

            // ワザの使用メッセージ
            WazaExecStart_PutWazaMessage(attacker, orgWazaID, actWazaID, defaultTargetPos);

            // ワザ実行可能性判定
            if (CheckFail_2nd_Execute(attacker, wazaParam, targets1st))
            {
                // This failure comes after the use message has been queued and after PP was taken.
                result.WazaParam = wazaParam;
                result.TargetPos = defaultTargetPos;
                result.IsPPUsed = isPPUsed;
                result.IsWazaEffective = false;
                result.ResultCode = WazaExecStartResultCode.Failed;

                return result;
            }
            else if (CheckFail_Funjin_Execute(attacker, wazaParam))
            {
                // The Funjin check runs only when the second check has passed.
                result.WazaParam = wazaParam;
                result.TargetPos = defaultTargetPos;
                result.IsPPUsed = isPPUsed;
                result.IsWazaEffective = false;
                result.ResultCode = WazaExecStartResultCode.Failed;

                return result;
            }

            // 使用したワザを記録する
            _battleEnv.SetLastExecutedWaza(wazaParam);
            // The move count is recorded only for the player's Pokémon, after the last executed
            // move has been stored for everyone.
            if (CheckPlayersPoke(attacker.GetID()))
            {
                _mainModule.IncrementRecordWazaCount();
            }

            // 命中率アップ状態のチェック
            if (attacker.CheckSick(WazaSick.AccuracyBoost))
            {
                // The accuracy-boost condition is used up here: it is cured without the standard
                // message and turned into the HitRatioUp turn flag for this move.
                WazaExecStart_CureSick(attacker, WazaSick.AccuracyBoost);
                attacker.TURNFLAG_Set(TurnFlag.HitRatioUp);
            }

            // ワザ実行可能性第３判定
            if (CheckFail_3rd_Execute(attacker, wazaParam, targets1st))
            {
                // A third-stage failure happens after the move has already been recorded as
                // executed.
                result.WazaParam = wazaParam;
                result.TargetPos = defaultTargetPos;
                result.IsPPUsed = isPPUsed;
                result.IsWazaEffective = false;
                result.ResultCode = WazaExecStartResultCode.Failed;

                return result;
            }
            else
            {
                // DelayWazaReady_Execute returns two flags: whether the move was stored to run
                // later, and whether that storing counts as effective.
                bool isDelayWazaSet;
                bool isDelayWazaExecuteSucceeded;
                (isDelayWazaSet, isDelayWazaExecuteSucceeded) = DelayWazaReady_Execute(attacker, wazaParam, defaultTargetPos);
                if (isDelayWazaSet)
                {
                    // For a delayed move, IsWazaEffective comes from the second flag instead of
                    // being fixed to false.
                    result.WazaParam = wazaParam;
                    result.TargetPos = defaultTargetPos;
                    result.IsPPUsed = isPPUsed;
                    result.IsWazaEffective = isDelayWazaExecuteSucceeded;
                    result.ResultCode = WazaExecStartResultCode.DelayWazaSet;
                    return result;
                }
                else if (CombiWazaReady_Execute(attacker, actWazaID, defaultTargetPos))
                {
                    // Combination-ready means the move waits for a partner, so it is not effective
                    // yet.
                    result.WazaParam = wazaParam;
                    result.TargetPos = defaultTargetPos;
                    result.IsPPUsed = isPPUsed;
                    result.IsWazaEffective = false;
                    result.ResultCode = WazaExecStartResultCode.CombiWazaReady;
                    return result;
                }

                // 統計を取る
                _battleEnv.GetWazaRec().Add(actWazaID, (uint)GetCounter(BattleCounter.UniqueCounter.BattleTurnCount), attacker.GetID());

                // Moves reach this decide event only after passing every failure check and neither
                // being delayed nor waiting for a combination.
                _eventLauncher.Event_WazaExeDecide(attacker, wazaParam, EventID.WazaExeDecide);

                // ワザ横取りチェック
                if (WazaExecStart_CheckWazaRob(attacker, actWazaID, targets1st, result.RobParam))
                {
                    // When robbed, the robber details are already written into result.RobParam by
                    // the check.
                    result.WazaParam = wazaParam;
                    result.TargetPos = defaultTargetPos;
                    result.IsPPUsed = isPPUsed;
                    result.IsWazaEffective = false;
                    result.ResultCode = WazaExecStartResultCode.Robbed;
                }
                else
                {
                    // Only this branch sets IsWazaEffective true with ResultCode Succeeded.
                    result.WazaParam = wazaParam;
                    result.TargetPos = defaultTargetPos;
                    result.IsPPUsed = isPPUsed;
                    result.IsWazaEffective = true;
                    result.ResultCode = WazaExecStartResultCode.Succeeded;
                }

                return result;
            }
        }

        /// <summary>
        /// PP減少
        /// </summary>
        private bool WazaExecStart_DecrementPP(BattleUnit attacker, WazaNo orgWaza, WazaNo actWaza, PokeSet targets)
        {
            // Valid slot indexes are 0 to 3. On 4 nothing is changed, neither PP nor the used
            // flag.
            byte wazaIdx = attacker.WAZA_SearchIdx(orgWaza);
            if (wazaIdx == 4) //ワザを覚えていない
                return false;

            // イベントによる減少量の決定
            byte volume = (byte)_eventLauncher.Event_DecrementPPVolume(attacker, wazaIdx, orgWaza, targets);

            // The event's PP amount is narrowed to a byte before being applied to the slot that
            // was found.
            var arg = new FromEventDecrementPPDescription()
            {
                PokeID = attacker.GetID(),
                WazaIdx = wazaIdx,
                Volume = volume,
            };
            // Its IsSucceeded becomes the caller's isPPUsed; the used flag below is set whether or
            // not the decrement succeeded.
            var r = ExecuteFromEventDecrementPP(arg);

            // ワザ使用済フラグ
            _serverCommandPutter.SetWazaUsedFlag(attacker.GetID(), wazaIdx);

            return r.IsSucceeded;
        }

        /// <summary>
        /// リクエストワザによるワザ対象位置を補正する
        /// </summary>
        /// <returns>補正後のワザ対象位置</returns>
        private PokePosition WazaExecStart_CorrectReqWazaTargetPos(WazaNo orgWaza, PokePosition defaultTargetPos)
        {
            // Only a move that targets a single opponent and has no target position is corrected;
            // it gets the opponent position at index 0 taken relative to the Null position.
            if (WazaDataSystem.GetWazaTarget(orgWaza) == WazaTarget.OnlyOpponent &&
                (defaultTargetPos == PokePosition.Null))
            {
                return GetBattleEnvUtil().GetOpponentPokePos(defaultTargetPos, 0);
            }
            return defaultTargetPos;
        }

        /// <summary>
        /// リクエストワザの実行可能性を判定する
        /// </summary>
        private MoveFailCause WazaExecStart_CheckReqWazaFail(BattleUnit attacker, WazaParam wazaParam)
        {
            // The checks run in order and the first match decides the cause; for example, under
            // both heal block and gravity, a move blocked by heal block reports HealBlock.
            if (WazaDataSystem.CheckInvalidWaza(wazaParam.WazaId)) //不正ワザ番号
                return MoveFailCause.Other;

            if (attacker.CheckSick(WazaSick.HealBlock) &&
                WazaDataSystem.IsKaihukuHuuziEnable(wazaParam.WazaId)) //かいふくふうじによるもの?
                return MoveFailCause.HealBlock;

            if (attacker.CheckSick(WazaSick.SoundBlock) &&
                WazaDataSystem.IsSound(wazaParam.WazaId)) //音ワザ封じによるもの?
                return MoveFailCause.ThroatChop;

            if (GetFieldStatus().CheckEffect(FieldEffectType.Gravity) &&
                WazaDataSystem.IsFailByZyuuryoku(wazaParam.WazaId)) //じゅうりょくによるもの?
                return MoveFailCause.Gravity;

            if (CheckSkyBattleFailWaza(wazaParam.WazaId)) //スカイバトルによるもの?
                return MoveFailCause.SkyBattle;

            return MoveFailCause.None; //失敗していない
        }

        /// <summary>
        /// ワザの使用メッセージ
        /// </summary>
        private void WazaExecStart_PutWazaMessage(BattleUnit attacker, WazaNo orgWazaID, WazaNo actWazaID, PokePosition actTargetPos)
        {
            var strParam = new StrParam();
            // A custom message from the event is written into strParam and sent at once; otherwise
            // the default message held in the action's shared data is reserved through the move
            // command putter.
            if (WazaExecStart_CheckWazaMsgCustom(attacker, orgWazaID, actWazaID, strParam))
            {
                _serverCommandPutter.Message(attacker.GetID(), strParam);
            }
            else
            {
                WazaMessageParam messageData = GetActionSharedData().WazaMessageParam;
                _wazaCommandPutter.ReserveMessage(messageData);
            }
        }

        /// <summary>
        /// ワザ使用メッセージのカスタム判定
        /// </summary>
        private bool WazaExecStart_CheckWazaMsgCustom(BattleUnit attacker, WazaNo orgWazaID, WazaNo actWazaID, StrParam strParam)
        {
            return _eventLauncher.Event_CheckWazaMsgCustom(attacker, orgWazaID, actWazaID, strParam);
        }

        /// <summary>
        /// 状態異常終息
        /// </summary>
        private void WazaExecStart_CureSick(BattleUnit unit, WazaSick sick)
        {
            // The cure is aimed at the unit itself, as a single-target list with TargetPokeID[0]
            // set to its own id, and the standard message is suppressed.
            var arg = new CureSickDescription()
            {
                PokeID = unit.GetID(),
                Sick = (WazaSickExtended)sick,
                TargetPokeCount = 1,
                IsStandardMessageDisable = true,
            };
            arg.TargetPokeID[0] = unit.GetID();
            ExecuteCureSick(arg);
        }

        /// <summary>
        /// ワザ横取りチェック
        /// </summary>
        private bool WazaExecStart_CheckWazaRob(BattleUnit attacker, WazaNo waza, PokeSet targets, WazaRobParam robParam)
        {
            // A robber id of 0 means nobody robbed the move, so robParam is left unchanged.
            _eventLauncher.Event_CheckWazaRob(attacker, waza, targets, out byte robPokeId, out byte robTargetPokeId);
            if (robPokeId == 0)
                return false;
            else
            {
                if (robTargetPokeId != 0)
                {
                    // The robber's target id is turned into a field position; a target id of 0
                    // means no target, stored as PokePosition.Null.
                    robParam.TargetPos[0] = GetPokePos(robTargetPokeId);
                }
                else
                {
                    robParam.TargetPos[0] = PokePosition.Null;
                }

                // Exactly one robber is recorded, in slot 0.
                robParam.RobberPokeID[0] = robPokeId;
                robParam.RobberCount = 1;
                return true;
            }
        }

        /// <summary>
        /// ワザ実行の終了
        /// </summary>
        /// <remarks>
        /// <list type="number">
        /// <item>フラグ解除等</item>
        /// <item>ワザシーケンス終了イベント</item>
        /// <item>ワザハンドラの削除</item>
        /// </list>
        /// </remarks>
        private void WazaExecEnd_Execute(
            BattleUnit attacker,
            WazaParam wazaParam,
            WazaNo orgWaza,
            PokePosition actTargetPos,
            bool isWazaEffective,
            bool isPPUsed,
            bool isWazaLocked,
            bool isWazaHide,
            ActionDesc actionDesc)
        {
            // 失敗時にActionIdが正しく取得できなくなるので最初に設定しておく
            if (!isWazaEffective)
            {
                _serverCommandPutter.SetActionRecord(attacker.GetID(), ActionRecorder.ActionId.FailedMaster);
            }

            // ワザ処理実行フラグ
            attacker.TURNFLAG_Set(TurnFlag.WazaProcDone);

            // ワザ効果結果通知
            if (isPPUsed || (isWazaLocked && attacker.GetWazaLockID() == wazaParam.WazaId) || wazaParam.WazaId == WazaNo.Waruagaki)
            {
                // Results are reported when PP was spent, when the locked move is the one that
                // ran, or for Waruagaki; otherwise only the Mamoru counter may be reset.
                _serverCommandPutter.UpdateWazaProcResult(attacker.GetID(), actTargetPos, wazaParam.WazaType, isWazaEffective, wazaParam.WazaId, orgWaza);
            }
            else
            {
                // まもるカウンタのリセット（おどりこ反応時は除く）
                if (attacker.COUNTER_Get(Counter.Mamoru) != 0 && !actionDesc.IsOdorikoReaction)
                {
                    // A dance reaction leaves the Mamoru counter intact, so protect chains are not
                    // broken by a reactive move.
                    _serverCommandPutter.SetBppCounter(attacker, Counter.Mamoru, 0);
                }
            }

            // 溜めロックの解除
            if (isWazaHide && attacker.CONTFLAG_CheckWazaHide() != ContFlag.Max)
            {
                // Charge lock is cleared only if the unit is still marked as hidden, which
                // CONTFLAG_CheckWazaHide reports as anything other than ContFlag.Max.
                TameLockClear_Execute(attacker);
            }

            // 溜め中の姿隠れ解除
            if (attacker.TURNFLAG_Get(TurnFlag.TameHideOff))
            {
                // When this turn ends a charge-phase hide, the unit is shown again and any
                // freefall hold is released.
                _serverCommandPutter.ActTameWazaHide(attacker.GetID(), false);
                WazaExecEnd_FreefallRelease(attacker);
            }

            // ワザシーケンス終了イベント
            _eventLauncher.Event_EndWazaSeq(attacker, wazaParam.WazaId, isWazaEffective, actionDesc);

            // ワザハンドラの削除
            _serverCommandPutter.RemoveWazaHandler(attacker.GetID(), orgWaza);
            // Handlers for both the original and final move ids are removed; when they are the
            // same id, it is removed twice.
            _serverCommandPutter.RemoveWazaHandler(attacker.GetID(), wazaParam.WazaId);
        }

        /// <summary>
        /// フリーフォールを解除する
        /// </summary>
        private void WazaExecEnd_FreefallRelease(BattleUnit unit)
        {
            FreeFall_Release_Execute(unit, true, true);
        }

        /// <summary>
        /// 対象の無効チェック
        /// </summary>
        /// <remarks>
        /// <list type="number">
        /// <item>場にいない対象・攻撃者自身の除外</item>
        /// <item>姿を隠した対象の回避チェック</item>
        /// <item>タイプ相性の算出</item>
        /// <item>各種無効チェック</item>
        /// <item>みがわりで防がれる対象の除外</item>
        /// </list>
        /// </remarks>
        private void CheckWazaInvalid_Execute(ref bool isWazaValid, DmgAffRec affinityRecorder, BattleUnit attacker, in WazaParam wazaParam, ActionDesc actionDesc, PokeSet targets)
        {
            // The flag starts true and becomes false at whichever of the three all-removed checks
            // first finds no target left.
            isWazaValid = true;

            // 場にいないポケモンを対象から除外
            targets.RemoveDisablePoke(_battleEnv.GetPosPoke());

            // 攻撃者自身が対象の場合の除外チェック
            CheckWazaInvalid_RemoveMovedSelfTarget(targets, attacker, wazaParam);

            // The first check follows only the off-field and self removals, so the generic failure
            // message is shown instead of the not-effective handling.
            if (CheckWazaInvalid_IsAllTargetRemoved(attacker, targets, wazaParam))
            {
                _serverCommandPutter.MessageWazaFailed(attacker.GetID());
                isWazaValid = false;
            }
            else
            {
                // 姿を隠した対象の回避チェック
                CheckAvoidByHide_Execute(attacker, targets, wazaParam);

                // タイプ相性の算出
                CheckTypeAffinity_Execute(affinityRecorder, attacker, targets, wazaParam);

                // The same action recorder is shared by the guard, ability, type and avoid checks
                // so they can record why a target was dropped.
                ActionRecorder actionRecorder = _battleEnv.GetActionRecorder();

                // ガードによる無効チェック
                CheckNotEffect_Guard_Execute(attacker, targets, wazaParam, affinityRecorder, actionRecorder);

                // 特性による無効チェック
                CheckNotEffect_Tokusei_Execute(attacker, targets, wazaParam, affinityRecorder, actionRecorder);

                // タイプ相性による無効チェック
                CheckNoEffect_TypeAffinity_Execute(attacker, targets, wazaParam, affinityRecorder, actionRecorder, false);

                // 相性による無効チェック
                CheckNotEffect_Affinity_Execute(attacker, targets, wazaParam, affinityRecorder);

                // 単純状態異常の無効チェック
                CheckNoEffect_SimpleSick_Execute(attacker, targets, wazaParam);

                // 単純効果の無効チェック
                CheckNoEffect_SimpleEffect_Execute(actionDesc, attacker, targets, wazaParam);

                // 回避による無効チェック
                CheckNoEffect_Avoid_Execute(attacker, targets, wazaParam, actionRecorder, false);

                // The second check covers removals by guards, abilities, affinity, conditions and
                // avoidance, and goes to the not-effective handling without the generic failure
                // message.
                if (CheckWazaInvalid_IsAllTargetRemoved(attacker, targets, wazaParam))
                {
                    CheckWazaInvalid_OnNotEffective(attacker, wazaParam, actionDesc);
                    isWazaValid = false;
                }
                else
                {
                    // みがわりで防がれる対象の除外
                    CheckWazaInvalid_RemoveMigawariTarget(attacker, wazaParam, targets);

                    // The third check happens after the substitute removal, where the failure
                    // message depends on an event before the not-effective handling.
                    if (CheckWazaInvalid_IsAllTargetRemoved(attacker, targets, wazaParam))
                    {
                        CheckWazaInvalid_PutWazaFailedAfterMigawariRemove(attacker);
                        CheckWazaInvalid_OnNotEffective(attacker, wazaParam, actionDesc);
                        isWazaValid = false;
                    }
                }
            }
        }

        /// <summary>
        /// 攻撃者自身が対象の場合の除外チェック
        /// </summary>
        private void CheckWazaInvalid_RemoveMovedSelfTarget(PokeSet targets, BattleUnit attacker, in WazaParam wazaParam)
        {
            // Only sets that can hold exactly one target are examined.
            if (targets.GetCountMax() != 1) //単体対象
                return;

            BattleUnit target = targets.Get(0);
            // The check continues only when that one target is the attacker itself.
            if (target == null || !(target.GetID() == attacker.GetID()))
                return;

            if (wazaParam.TargetType == WazaTarget.Self) //自分対象ワザ
                return;

            // 行動済みの場合か、ダメージワザの場合は自身を対象から外す
            if (attacker.TURNFLAG_Get(TurnFlag.Moved) || !CheckWazaInvalid_IsValidWazaToMovedSelf(wazaParam))
            {
                // For a non-self move aimed at its own user, the user is removed if it has already
                // moved this turn or if the move's category is a damaging one.
                targets.Remove(target);
            }
        }

        /// <summary>
        /// ワザが自身を対象とした場合に有効かどうか
        /// </summary>
        private bool CheckWazaInvalid_IsValidWazaToMovedSelf(in WazaParam wazaParam)
        {
            // ダメージワザは無効
            var category = _wazaData.GetCategory(wazaParam.WazaId);
            // The five damaging categories are invalid against the user; OneHitKO is not in this
            // list, unlike CheckWazaInvalid_IsHitMigawari.
            switch (category)
            {
                case WazaCategory.SimpleDamage:
                case WazaCategory.DamageSick:
                case WazaCategory.DamageEffect:
                case WazaCategory.DamageEffectUser:
                case WazaCategory.Drain:
                    return false;
            }

            // それ以外は有効
            return true;
        }

        /// <summary>
        /// ワザの対象が全員いなくなったか
        /// </summary>
        private bool CheckWazaInvalid_IsAllTargetRemoved(BattleUnit attacker, PokeSet targets, in WazaParam wazaParam)
        {
            return CheckAllTargetRemoved_Execute(attacker, wazaParam, targets);
        }

        /// <summary>
        /// ワザの効果無し時の処理
        /// </summary>
        private void CheckWazaInvalid_OnNotEffective(BattleUnit attacker, in WazaParam wazaParam, ActionDesc actionDesc)
        {
            WazaExec_NotEffective_Execute(attacker.GetID(), wazaParam.WazaId, actionDesc);
        }

        /// <summary>
        /// みがわりで防がれる対象を外す
        /// </summary>
        /// <param name="attacker">攻撃者</param>
        /// <param name="wazaParam">ワザパラメータ</param>
        /// <param name="targets">ターゲット集合</param>
        private void CheckWazaInvalid_RemoveMigawariTarget(BattleUnit attacker, in WazaParam wazaParam, PokeSet targets)
        {
            // Moves that hit the substitute (including OneHitKO) or pass through it skip this
            // removal entirely.
            WazaNo waza = wazaParam.WazaId;

            // みがわりに当たるワザ、みがわりを貫通するワザの場合は処理しない
            if (CheckWazaInvalid_IsHitMigawari(waza) || WazaDataSystem.CanThroughMigawari(waza))
            {
            }
            // ワザの対象を走査、みがわりで防がれる対象を外す
            else
            {
                // Targets are removed from the set during the SeekStart/SeekNext pass.
                targets.SeekStart();
                BattleUnit currTarget;
                while ((currTarget = targets.SeekNext()) != null)
                {
                    // 攻撃者自身は除く
                    if (attacker == currTarget)
                    {
                        continue;
                    }

                    // みがわりが存在しているか
                    if (!currTarget.MIGAWARI_IsExist())
                    {
                        continue;
                    }

                    // みがわりを貫通するか
                    if (!_eventLauncher.Event_CheckMigawariThrew(attacker, currTarget, wazaParam.WazaId))
                    {
                        // The removal event fires before the target leaves the set, so handlers
                        // still see it as a target.
                        _eventLauncher.Event_MigawariRemoveTarget(attacker, currTarget);
                        targets.Remove(currTarget);
                    }
                }
            }
        }

        /// <summary>
        /// 引数で指定されるワザがダメージを与えるワザかどうか
        /// </summary>
        private bool CheckWazaInvalid_IsHitMigawari(WazaNo waza)
        {
            var category = _wazaData.GetCategory(waza);

            switch (category)
            {
                case WazaCategory.SimpleDamage:
                case WazaCategory.DamageSick:
                case WazaCategory.DamageEffect:
                case WazaCategory.DamageEffectUser:
                case WazaCategory.Drain:
                case WazaCategory.OneHitKO:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// みがわりにより対象がいなくなった場合、失敗メッセージ表示の可否を判定し、表示する
        /// </summary>
        private void CheckWazaInvalid_PutWazaFailedAfterMigawariRemove(BattleUnit attacker)
        {
            // Whether the failure message appears after the substitute removal is decided by an
            // event, so some moves end silently.
            if (_eventLauncher.Event_CheckMigawariWazaFailedDisplay(attacker))
            {
                _serverCommandPutter.MessageWazaFailed(attacker.GetID());
            }
        }

        /// <summary>
        /// 姿を隠した対象に対するワザの回避チェック
        /// </summary>
        private void CheckAvoidByHide_Execute(BattleUnit attacker, PokeSet targets, in WazaParam wazaParam)
        {
            // Targets that the attacker must hit are never removed here.
            targets.SeekStart();
            BattleUnit target;
            while ((target = targets.SeekNext()) != null)
            {
                if (SectionUtil.CheckMustHit(_battleEnv, attacker, target)) continue;

                bool isMessageDisplayRequired = true;
                bool isHideAvoided = _eventLauncher.Event_CheckPokeHideAvoid(attacker, target, wazaParam.WazaId, out isMessageDisplayRequired);

                if (isHideAvoided)
                {
                    // The message rule is checked using the target count before removal, so the
                    // count includes the target being removed.
                    bool isInvalidMessageDisplay = wazaParam.CanInvalidMessageDisplay(targets.GetCount());
                    targets.Remove(target);

                    if (isMessageDisplayRequired && isInvalidMessageDisplay)
                    {
                        _serverCommandPutter.MessageWazaAvoid(attacker.GetID(), target, wazaParam.WazaId);
                    }
                }
            }
        }

        /// <summary>
        /// ダメージに影響する相性を求める (最終的な相性値)
        /// </summary>
        /// <remarks>
        /// 対象の数だけ実行し、相性を記録する
        /// </remarks>
        private void CheckTypeAffinity_Execute(DmgAffRec affinityRecorder, BattleUnit attacker, PokeSet targets, in WazaParam wazaParam)
        {
            // The recorder is reset on every call, so it only holds entries for the targets still
            // in the set at this stage.
            affinityRecorder.Init();
            targets.SeekStart();
            BattleUnit currTarget;
            while ((currTarget = targets.SeekNext()) != null)
            {
                CheckWazaDamageAffinity_Execute(
                    out BattleTypeAffinity typeAffinity,
                    out bool isNoEffectByFloating,
                    attacker,
                    currTarget,
                    wazaParam,
                    false
                );

                // One entry per remaining target stores the affinity and whether floating caused
                // immunity.
                affinityRecorder.Add(currTarget.GetID(), typeAffinity, isNoEffectByFloating);
            }
        }

        /// <summary>
        /// 通常のダメージ計算に用いられるタイプ相性を算出する
        /// </summary>
        /// <param name="typeAffinity">タイプ相性</param>
        /// <param name="isNoEffectByFloating">浮いていることによる無効状態だったか</param>
        /// <param name="attacker">攻撃者</param>
        /// <param name="defender">防御者</param>
        /// <param name="wazaParam">ワザパラメータ</param>
        /// <param name="checkOnlyAttacker">攻撃者側のチェックのみを行うか</param>
        private void CheckWazaDamageAffinity_Execute(
            out BattleTypeAffinity typeAffinity,
            out bool isNoEffectByFloating,
            BattleUnit attacker,
            BattleUnit defender,
            in WazaParam wazaParam,
            bool checkOnlyAttacker)
        {
            // 初期化
            typeAffinity = BattleTypeAffinity.Times1;
            // Defaults mean normal effectiveness and no floating immunity; a typeless move returns
            // with these values.
            isNoEffectByFloating = false;

            // タイプなしは等倍
            if (wazaParam.WazaType == PokeType.Null)
                return;

            // 相性の取得
            BattleTypeAffinity affinity = _eventLauncher.Event_CheckDamageAffinity(attacker, defender, wazaParam.WazaType, checkOnlyAttacker);
            // The floating rewrite is skipped when only the attacker side is checked; the tar
            // rewrite and the event rewrite always apply.
            if (!checkOnlyAttacker)
            {
                affinity = CheckWazaDamageAffinity_RewriteByFloating(out isNoEffectByFloating, attacker, defender, wazaParam.WazaType, affinity);
            }
            affinity = CheckWazaDamageAffinity_RewriteByTar(defender, wazaParam.WazaType, affinity);

            // イベントによる相性の書き換え
            affinity = _eventLauncher.Event_RewriteWazaAffinity(attacker, defender, wazaParam.WazaType, affinity);

            typeAffinity = affinity;
        }

        /// <summary>
        /// ダメージに影響する相性を求める (最終的な相性値) : 浮遊チェック
        /// </summary>
        /// <param name="isNoEffectByFloating">浮いていることによる無効状態だったか</param>
        private BattleTypeAffinity CheckWazaDamageAffinity_RewriteByFloating(
            out bool isNoEffectByFloating,
            BattleUnit attacker,
            BattleUnit defender,
            PokeType wazaType,
            BattleTypeAffinity affinity)
        {
            // 初期化
            isNoEffectByFloating = false;

            // A Ground move at Times0 becomes Times1 if the defender is not floating, with the
            // flying type counted; for example a grounded Flying type takes normal effect.
            if (affinity == BattleTypeAffinity.Times0)
            {
                // じめんワザの場合
                if (wazaType == PokeType.Ground)
                {
                    // 浮いていなければ等倍
                    if (!CheckFloating_Execute(defender, true))
                        affinity = BattleTypeAffinity.Times1;
                }
            }
            // じめんワザの場合
            else if (wazaType == PokeType.Ground)
            {
                // 浮いていない場合
                if (!CheckFloating_Execute(defender, false))
                {
                    // A non-zero Ground affinity keeps its value against a defender that is not
                    // floating, this time not counting the flying type.
                    return affinity;
                }

                // 浮遊による無効が打ち消される場合
                if (_eventLauncher.Event_AffineFloatingCancel(attacker, defender))
                {
                    return affinity;
                }

                // A floating defender with no cancelling event becomes Times0 and is flagged as
                // immune through floating.
                isNoEffectByFloating = true;
                return BattleTypeAffinity.Times0;
            }

            return affinity;
        }

        /// <summary>
        /// ダメージに影響する相性を求める (最終的な相性値) : タールチェック
        /// </summary>
        private static BattleTypeAffinity CheckWazaDamageAffinity_RewriteByTar(
            BattleUnit defender,
            PokeType wazaType,
            BattleTypeAffinity affinity)
        {
            // タールショット考慮
            if (wazaType == PokeType.Fire && defender.CheckSick(WazaSick.TarShot))
            {
                // Tar shot combines a Fire move's affinity with Times2 through MulAffinity.
                affinity = WazaDataSystem.MulAffinity(affinity, BattleTypeAffinity.Times2);
            }

            return affinity;
        }

        /// <summary>
        /// 浮いている状態かどうか判定する
        /// </summary>
        /// <param name="isIncludeHikouType">飛行タイプを含めるか</param>
        private bool CheckFloating_Execute(BattleUnit poke, bool isIncludeHikouType)
        {
            // IsIncludeHikouType decides whether the flying type alone counts as floating, which
            // is why the rewrite above passes true and false in its two cases.
            var r = ExecuteCheckFloating(new CheckFloatingDescription()
            {
                Target = poke,
                IsIncludeHikouType = isIncludeHikouType,
            });
            return r.IsFloating;
        }

        /// <summary>
        /// ガードによる無効チェック
        /// </summary>
        /// <remarks>
        /// <list type="bullet">
        /// <item>フィールドによる無効</item>
        /// <item>サイド効果による無効</item>
        /// <item>まもる系による無効</item>
        /// <item>その他の無効</item>
        /// </list>
        /// </remarks>
        private void CheckNotEffect_Guard_Execute(
            BattleUnit attacker,
            PokeSet targets,
            in WazaParam wazaParam,
            DmgAffRec affinityRecorder,
            ActionRecorder actionRecorder)
        {
            // The field check runs before the snapshot, so targets removed by the field alone do
            // not set the guard-failure record.
            CheckNotEffect_Guard_Field(attacker, wazaParam, affinityRecorder, targets);

            // ガードで全対象が外れたかを判定するため、この時点で対象が残っているかを覚えておく
            bool isTargetRemaining = !targets.IsRemovedAll();

            CheckNotEffect_Guard_Side(attacker, wazaParam, affinityRecorder, targets);
            CheckNotEffect_Guard_Mamoru(attacker, wazaParam, affinityRecorder, targets);
            CheckNotEffect_Guard_Others(attacker, wazaParam, affinityRecorder, targets);

            // The record is set only when targets were present after the field check and the side,
            // protect and other guards removed all of them.
            if (isTargetRemaining && targets.IsRemovedAll())
            {
                _serverCommandPutter.SetActionRecord(attacker.GetID(), ActionRecorder.ActionId.FailedGuardMove);
            }
        }

        /// <summary>
        /// 現在のフィールドによる無効化のチェック
        /// </summary>
        private void CheckNotEffect_Guard_Field(BattleUnit attacker, in WazaParam wazaParam, DmgAffRec affinityRecorder, PokeSet targets)
        {
            CheckNoEffect_Sub_Execute(attacker, wazaParam, affinityRecorder, targets, EventID.NoeffectCheckField, false);
        }

        /// <summary>
        /// サイドガードの対応
        /// </summary>
        private void CheckNotEffect_Guard_Side(BattleUnit attacker, in WazaParam wazaParam, DmgAffRec affinityRecorder, PokeSet targets)
        {
            // The Begin and End events bracket the side-effect guard check so handlers can prepare
            // and clean up around it.
            _eventLauncher.Event_CheckNoEffectBySideEffectGuard_Begin(wazaParam, attacker, targets);

            CheckNoEffect_Sub_Execute(attacker, wazaParam, affinityRecorder, targets, EventID.NoeffectCheckSideeffGuard, false);

            _eventLauncher.Event_CheckNoEffectBySideEffectGuard_End(wazaParam, attacker, targets);
        }

        /// <summary>
        /// まもる系による無効化のチェック
        /// </summary>
        private void CheckNotEffect_Guard_Mamoru(BattleUnit attacker, in WazaParam wazaParam, DmgAffRec affinityRecorder, PokeSet targets)
        {
            // Only moves marked as blockable by protect reach this loop; others skip it.
            if (WazaDataSystem.IsMamoruEnable(wazaParam.WazaId))
            {
                targets.SeekStart();
                BattleUnit currTarget;
                while ((currTarget = targets.SeekNext()) != null)
                {
                    if (CheckNotEffect_Guard_IsNoEffectByMamoru(attacker, currTarget, wazaParam, affinityRecorder))
                    {
                        // The message rule uses the target count before the blocked target is
                        // removed.
                        bool isInvalidMessageDisplay = wazaParam.CanInvalidMessageDisplay(targets.GetCount());

                        targets.Remove(currTarget);
                        // The protect-success message is skipped if a failure message was already
                        // shown for this action.
                        if (!GetActionSharedData().IsWazaFailMessageDisplayed)
                        {
                            if (isInvalidMessageDisplay)
                            {
                                CheckNotEffect_Guard_OnMamoruSuccess(attacker, currTarget, wazaParam);
                            }
                        }

                        // The shared flag is cleared after each blocked target so that it affects
                        // at most that one target's message.
                        GetActionSharedData().IsWazaFailMessageDisplayed = false;
                    }
                }
            }
        }
    }
}
