/*
 * Runs the per-turn battle sections: root entry points for the opening send-out, for intruding
 * units and for switch interrupts, turn start and turn end bookkeeping, damage and type-affinity
 * simulation, and event-driven status and rank changes. A root that goes past its guards clears
 * the shared interrupt request, runs its steps in a fixed order, and returns whatever request is
 * pending at the end. In several places a step is skipped once an earlier step has posted a
 * request. State is shared through _sharedData (the interrupt request, the battle-in register, the
 * turn-check step), through _eventLauncher, and through the commands issued by
 * _serverCommandPutter. Turn start fills the battle-in register, and turn end reads that register
 * and then clears it.
 */
using BattleEngine.Core.Math;
using BattleEngine.Core.Types;
using BattleEngine.Action;
using BattleEngine.BattleEnv;
using BattleEngine.Director;
using BattleEngine.Event;
using BattleEngine.Daldedor.Party;
using BattleEngine.Daldedor.Unit;
using BattleEngine.Daldedor.Status;
using BattleEngine.Rule;
using BattleEngine.Recorder;

namespace BattleEngine.Section
{
    /// <summary>
    /// バトルで毎ターン行うセクション処理の集合のクラス
    /// </summary>
    public partial class SectionContainer : ISectionExecutor
    {
        /// <summary>
        /// ポケモン入れ替え配信条件発動時
        /// </summary>
        internal InterruptCode Root_InterruptPokeChange_Execute(ClientInstructions clientInstructions)
        {
            // セクションデータＰ初期化
            _sharedData.GetInterruptAccessor().Clear();
            // サーバーコマンドキュー初期化
            GetServerCommandQueue().Initialize();

            // ポケチェンリクエスト初期化
            GetPokeChangeRequest().Clear();

            // 特殊アクションで選ばれたポケモンのリストを初期化
            _eventLauncher.Sys.EventVarCheckStackCleared();

            //アクションコンテナへアクションので格納
            PokeActionContainer actionContainer = new PokeActionContainer();
            // The actions are built into a fresh local container, so nothing left over from an
            // earlier call can leak into this one. The switch step below reads only this
            // container. Unfinished actions are read later from the container returned by
            // GetDaldedorActionContainer.
            StoreActions_Execute(actionContainer, clientInstructions);

            // 特殊アクション（ポケ入れ替え）の処理
            ProcessInterruptPokeChangeAction_Execute(actionContainer);

            // The DasshutuPack event runs only if the switch step left no interrupt pending. A
            // request posted by that step is kept and returned unchanged by the check below.
            if (_sharedData.GetInterruptAccessor().GetRequest() == InterruptCode.None)
            {
                // 「だっしゅつパック」の発動させる
                _eventLauncher.Event_DasshutuPackLaunch();
            }

            // The root stops here whenever any request is pending, whether the switch step or the
            // DasshutuPack event posted it. Unfinished actions, the turn check and turn end then
            // wait for the next root call.
            if (_sharedData.GetInterruptAccessor().GetRequest() != InterruptCode.None)
            {
                // だっしゅつパック処理で配信条件成立
                return _sharedData.GetInterruptAccessor().GetRequest();
            }

            // 未完了アクション処理
            ProcessUnfinishedAction_Execute(GetDaldedorActionContainer());

            // TurnCheck_Execute can post a showdown, level-up, switch or escape request. When it
            // posts one, the cover check is skipped, and the turn-end decision below sees that
            // request.
            if (_sharedData.GetInterruptAccessor().GetRequest() == InterruptCode.None)
            {
                // ターンチェック
                TurnCheck_Execute();
            }

            // The cover check runs only while no request is pending, so it never overrides one
            // that the turn check posted.
            if (_sharedData.GetInterruptAccessor().GetRequest() == InterruptCode.None)
            {
                // カバーチェック
                CoverCheck_Execute();
            }

            // Turn end is gated by SectionUtil.CheckTurnEnd on the pending request, not by a plain
            // None check. Whether the turn closes therefore depends on what that helper accepts
            // for the current code.
            if (SectionUtil.CheckTurnEnd(_sharedData.GetInterruptAccessor().GetRequest()))
            {
                // ターンエンド
                InterruptCode turnEndCode = TurnEnd_Execute();
                // TurnEnd_Execute returns only None or QuitShowdown. QuitShowdown comes back when
                // the forced-quit turn limit is reached.
                if (turnEndCode != InterruptCode.None)
                {
                    // The force-quit code is posted through the shared accessor, so the final
                    // return reports it the same way as requests from earlier steps.
                    _sharedData.GetInterruptAccessor().Request(turnEndCode);
                }
            }

            // Returns None when the turn finished with nothing pending. Otherwise the caller gets
            // the code it must act on before the next call.
            return _sharedData.GetInterruptAccessor().GetRequest();
        }

        /// <summary>
        /// 初手ポケモン出現直後のポケモン入れ替え処理
        /// </summary>
        internal InterruptCode Root_PokeChangeAfterFirstPokeIn_Execute(ClientInstructions clientInstructions)
        {
            // セクションデータＰ初期化
            _sharedData.GetInterruptAccessor().Clear();
            // サーバーコマンドキュー初期化
            GetServerCommandQueue().Initialize();

            // ポケチェンリクエスト初期化
            GetPokeChangeRequest().Clear();

            // 特殊アクションで選ばれたポケモンのリストを初期化
            _eventLauncher.Sys.EventVarCheckStackCleared();

            //アクションコンテナへアクションので格納
            PokeActionContainer actionContainer = new PokeActionContainer();
            // Same preparation as the switch-interrupt root. After the DasshutuPack step, this
            // path only finishes the opening phase; it has no unfinished-action processing, turn
            // check or turn end.
            StoreActions_Execute(actionContainer, clientInstructions);

            // 特殊アクション（ポケ入れ替え）の処理
            ProcessInterruptPokeChangeAction_Execute(actionContainer);

            // As in the interrupt root, the DasshutuPack event runs only if the switch step left
            // nothing pending.
            if (_sharedData.GetInterruptAccessor().GetRequest() == InterruptCode.None)
            {
                // 「だっしゅつパック」の発動させる
                _eventLauncher.Event_DasshutuPackLaunch();
            }

            // The opening-phase flag is set only when nothing is pending. A request posted above
            // therefore leaves the flag unset for the caller to deal with first.
            if (_sharedData.GetInterruptAccessor().GetRequest() == InterruptCode.None)
            {
                // 初手チェック
                FirstPokeIn_End_Execute();
            }

            // Returns the request posted by the switch step or the DasshutuPack event, or None.
            return _sharedData.GetInterruptAccessor().GetRequest();
        }

        /// <summary>
        /// 初手(ポケモン出現)処理
        /// </summary>
        private void FirstPokeIn_End_Execute()
        {
            // バトルフラグに次のターンカウント判定を無効化するフラグをセット
            _serverCommandPutter.SetBattleFlag(BattleFlags.Flag.FirstPokeinDone);
        }

        /// <summary>
        /// アクティブポケモン素早さ順取得処理
        /// </summary>
        private void GetFrontPokeSetByAgilityOrder_Execute(PokeSet pokeSet)
        {
            // The set is cleared first, so a caller can pass a reused PokeSet and get only the
            // current front units.
            pokeSet.Clear();

            // 現在出場中ポケ取得イテレータ初期化
            FrontPokeAccessor frontPokeAccessor = new FrontPokeAccessor(GetBattleEnvUtil(), GetPokeCon());

            // 出場中ポケ数分ループ
            while (frontPokeAccessor.GetNext(out BattleUnit pUnit))
            {
                // ポケがいない場合
                if (pUnit == null)
                {
                    // The accessor can hand back a null unit for an empty slot; such entries are
                    // dropped so the set holds only real units before sorting.
                    continue;
                }
                // ポケセットにポケを格納
                pokeSet.Add(pUnit);
            }

            // 素早さ順にソート
            SortByAgility_Execute(pokeSet);
        }

        /// <summary>
        /// ターン開始処理
        /// </summary>
        private void TurnStart_Execute()
        {
            // アクション記録機能のターン開始制御を行う
            _battleEnv.GetActionRecorder().StartTurn();

            // 死亡管理のターン開始処理
            _battleEnv.GetDeadRec().StartTurn();

            //全シンクロ効果を起きている状態にする
            _eventLauncher.Sys.WakeAllFactors();

            //効果発生時保存ワーク情報をクリア
            _eventLauncher.Sys.EventVarCheckStackCleared();

            // ポケチェンリクエスト初期化
            GetPokeChangeRequest().Clear();

            // アクション済みフラグ初期化
            TurnStart_ClearPokeCantActionFlag();

            // 戦う状態にある場合、特殊行動開始優先度セット
            TurnStart_ResetSpActPriority();

            // 出場戦闘員参加のための準備
            TurnStart_RegisterFrontDaldedorBattleIn();

            // クライアントにターン切替を通知
            _serverCommandPutter.ActTurnStart();

            // ターン開始イベントを発動を行う
            _eventLauncher.Event_TurnStart();

            // バトル台詞チェック
            CheckBattleTalk(TalkCheckCategory.TurnStart);
        }

        /// <summary>
        /// ポケモンごとのアクション選択済みフラグ初期化処理
        /// </summary>
        private void TurnStart_ClearPokeCantActionFlag()
        {
            // Moves the CantAction marker from the unit's cont flags to its turn flags for the new
            // turn. Units without the cont flag are left as they are.
            FrontPokeAccessor frontPokeAccessor = new FrontPokeAccessor(GetBattleEnvUtil(), GetPokeCon());
            while (frontPokeAccessor.GetNext(out BattleUnit pUnit))
            {
                // Checking for null first lets the loop pass empty slots that the accessor
                // reports.
                if (pUnit != null && (pUnit.CONTFLAG_Get(ContFlag.CantAction)))
                {
                    // The cont flag is reset before the turn flag is set, so after this step the
                    // marker lives only in the turn flags.
                    _serverCommandPutter.ResetContFlag(pUnit, ContFlag.CantAction);
                    _serverCommandPutter.SetTurnFlag(pUnit, TurnFlag.CantAction);
                }
            }
        }

        /// <summary>
        /// 戦う状態にある場合、特殊行動の開始優先度をセットする
        /// </summary>
        private void TurnStart_ResetSpActPriority()
        {
            // Every unit present at the front gets the value 2 through SetSpActPriority. Empty
            // slots are skipped.
            FrontPokeAccessor frontPokeAccessor = new FrontPokeAccessor(GetBattleEnvUtil(), GetPokeCon());
            while (frontPokeAccessor.GetNext(out BattleUnit pUnit))
            {
                if (pUnit != null)
                {
                    // The same value is set for every front unit, with no per-unit condition,
                    // regardless of the unit's state.
                    _serverCommandPutter.SetSpActPriority(pUnit, 2);
                }
            }
        }

        /// <summary>
        /// 本ターンに出場するポケモンを登録する
        /// </summary>
        private void TurnStart_RegisterFrontDaldedorBattleIn()
        {
            // The register comes from _sharedData, so units recorded here stay listed until
            // TurnEnd_IncPokeTurnCount reads and clears them.
            DaldedorBattleInRegister register = _sharedData.GetDaldedorBattleInRegister();
            // Only units at the front when the turn starts are registered here. A unit that enters
            // mid-turn is not added by this method.
            FrontPokeAccessor frontPokeAccessor = new FrontPokeAccessor(GetBattleEnvUtil(), GetPokeCon());
            // One Register call is made per front unit, keyed by the unit's ID.
            while (frontPokeAccessor.GetNext(out BattleUnit pUnit))
            {
                if (pUnit != null)
                {
                    // Only the ID is stored; TurnEnd_IncPokeTurnCount later turns each stored ID
                    // into one IncTotalTurnCount command.
                    register.Register(pUnit.GetID());
                }
            }
        }

        /// <summary>
        /// ターン終了処理
        /// </summary>
        private InterruptCode TurnEnd_Execute()
        {
            // プレイヤーのターン終了フラグセット
            TurnEnd_ClearPokeTurnFlag();

            // シンクロ効果を起こす
            _eventLauncher.Sys.RemoveIsolateFactors();

            // ターン終了イベントを発動を行う
            _eventLauncher.Event_TurnEnd();

            // 今ターン出場した各プレイヤーの戦闘ターン数をカウントアップさせる
            TurnEnd_IncPokeTurnCount();

            // バトル台詞チェック
            CheckBattleTalk(TalkCheckCategory.TurnEnd);

            // ターン数超過で強制終了の設定がされている場合、残りターン数を次ターン終了時の段階で超えてしまう場合は強制終了とする
            if (TurnEnd_CheckForceQuitByTurnOver())
            {
                // Returning here skips the turn-counter increment, the item-change-count reset,
                // the turn-check step reset and the turn-flag clear. The state stays as it was at
                // the last turn when the battle is force-quit.
                return InterruptCode.QuitShowdown;
            }

            // ターンカウントを進める
            _serverCommandPutter.IncBattleCount(BattleCounter.UniqueCounter.BattleTurnCount);

            // アイテム切替回数をクリア
            _sharedData.ClearItemChangeCount();

            // 特定のターンチェックでポケモン入れ替えが起きるか・レベルアップ処理があるかでターンチェック処理を最後の状態からやり直す必要がある。
            _sharedData.ResetTurnCheckStep();

            // ターンフラグをクリア
            _sharedData.ClearTurnFlag();

            // None tells the interrupt root that the turn closed normally, so it posts no request
            // from turn end.
            return InterruptCode.None;
        }

        /// <summary>
        /// ポケごとのターン終了フラグセット
        /// </summary>
        private void TurnEnd_ClearPokeTurnFlag()
        {
            // A fresh local set is used each time, so earlier contents cannot affect the order of
            // TurnEnd commands.
            PokeSet pokeSet = new PokeSet();
            // The TurnEnd commands below are issued in agility order, because the set is sorted by
            // SortByAgility_Execute.
            GetFrontPokeSetByAgilityOrder_Execute(pokeSet);

            // SeekStart must come before SeekNext, or the walk would not start from the first unit
            // in sorted order.
            pokeSet.SeekStart();
            // The loop runs until SeekNext returns null, which marks the end of the set here.
            while (true)
            {
                // Each non-null unit yields exactly one TurnEnd command carrying its ID.
                BattleUnit pUnit = pokeSet.SeekNext();
                if (pUnit == null)
                {
                    // A null from SeekNext ends the walk; an empty set issues no commands.
                    break;
                }
                // The unit ID is passed rather than the unit, so the command carries only the
                // identifier.
                _serverCommandPutter.TurnEnd(pUnit.GetID());
            }
        }

        /// <summary>
        /// 今ターン出場した各プレイヤーの戦闘ターン数をカウントアップさせる
        /// </summary>
        private void TurnEnd_IncPokeTurnCount()
        {
            // Reads the IDs stored by TurnStart_RegisterFrontDaldedorBattleIn during this turn.
            DaldedorBattleInRegister battleInRegister = _sharedData.GetDaldedorBattleInRegister();
            // The count is read once before the loop; with zero registered units, no count is
            // raised and the register is still cleared.
            int registerPokeCount = battleInRegister.GetRegisterCount();

            // Indexes run from 0 to the count minus 1. Example: with three registered units,
            // indexes 0, 1 and 2 each raise one total turn count.
            for (int count = 0; count < registerPokeCount; count++)
            {
                // ポケ戦闘登録ポケのポケIDを取得
                byte pokeId = battleInRegister.GetRegisterPokeID(count);
                // ポケIDから該当ポケのポケID単体戦闘回数のカウントアップ
                _serverCommandPutter.IncTotalTurnCount(pokeId);
            }

            // ポケ戦闘登録を初期化
            battleInRegister.Clear();
        }

        /// <summary>
        /// ターン数経過により、強制終了とするか判定する処理
        /// </summary>
        private bool TurnEnd_CheckForceQuitByTurnOver()
        {
            // Read before IncBattleCount runs in TurnEnd_Execute, so this is the count for the
            // turn now ending.
            ulong currentTurn = GetCounter(BattleCounter.UniqueCounter.BattleTurnCount);
            // A limit of 0 means no forced quit; any other value is the turn number at which the
            // battle stops.
            uint forceQuitTurn = _mainModule.GetForceQuitTurnCount();

            // Zero disables the check completely, so the comparison below is never reached.
            if (forceQuitTurn == 0)
            {
                // No limit configured, so turn end goes on normally.
                return false;
            }

            // 次のターンで (現在のターン数 + 1) が強制終了ターン数を超えるなら終了
            return forceQuitTurn <= (currentTurn + 1);
        }

        /// <summary>
        /// 初手ポケモン出現処理
        /// </summary>
        internal InterruptCode Root_FirstPokeIn_Execute()
        {
            // Clears any request left over from earlier, so the returned code reflects only this
            // opening phase.
            _sharedData.GetInterruptAccessor().Clear();

            // 天候設定のある場合は、天候を変更する
            Root_FirstPokeIn_ChangeWeather();

            // 地形設定のある場合は、地形を設定する
            Root_FirstPokeIn_ChangeGround();

            // ポケ登場
            Root_FirstPokeIn_MemberInAll();

            // だっしゅつパック発動
            _eventLauncher.Event_DasshutuPackLaunch();

            // 初手チェック
            FirstPokeIn_End_Execute();

            // Unlike the other roots, this one runs every step without checking for a pending
            // request. It returns whatever the steps posted, such as one from the DasshutuPack
            // event.
            return _sharedData.GetInterruptAccessor().GetRequest();
        }

        /// <summary>
        /// 初手処理：天候変更
        /// </summary>
        private void Root_FirstPokeIn_ChangeWeather()
        {
            // A default of None means no weather was configured, and the method returns without
            // any command.
            BattleWeather defaultWeather = _mainModule.GetDefaultWeather();
            // Nothing is applied, and the lock on weather changes is left untouched.
            if (defaultWeather == BattleWeather.None) return;

            // When field weather changes are disabled, only the lock command is issued, and the
            // default weather is not applied through ExecuteFromEventChangeWeather.
            if (!_mainModule.IsFieldWeatherChangeEnabled())
            {
                // Sends a command that turns weather change off.
                _serverCommandPutter.SetWeatherEnableChange(false);
            }
            else
            {
                // Builds the same request that event-driven weather changes use, with Turn and
                // TurnUpCount both set to 0.
                FromEventChangeWeatherDescription desc = new FromEventChangeWeatherDescription
                {
                    Weather = defaultWeather,
                    Turn = 0,
                    TurnUpCount = 0
                };
                // The weather is set through the shared event path.
                ExecuteFromEventChangeWeather(desc);
            }
        }

        /// <summary>
        /// 初手処理：地形変更
        /// </summary>
        private void Root_FirstPokeIn_ChangeGround()
        {
            // A default of None means no terrain setting, and nothing is issued.
            BattleGround defaultGround = _mainModule.GetDefaultGround();
            // Returns before any field effect is added.
            if (defaultGround == BattleGround.None) return;

            // The ground is added as a field effect whose duration comes from
            // SickCont.MakePermanent(0), with its success message suppressed.
            FieldEffectAddDescription desc = new FieldEffectAddDescription
            {
                Effect = FieldEffectType.Ground,
                Ground = defaultGround,
                Cont = SickCont.MakePermanent(0),
                IsSuccessMessageDisable = true
            };
            // Goes through the normal field-effect path, so the same handling as any other ground
            // effect applies.
            ExecuteFieldEffectAdd(desc);
        }

        /// <summary>
        /// 初手処理：全メンバー登場
        /// </summary>
        private void Root_FirstPokeIn_MemberInAll()
        {
            // Walks client IDs 0 through 4; IDs for which IsExistClient returns false are skipped.
            for (byte clientId = 0; clientId < 5; clientId++)
            {
                // クライアントが存在しない場合は飛ばす
                if (!GetBattleEnvUtil().IsExistClient(clientId))
                {
                    // A missing client contributes no units.
                    continue;
                }

                // クライアントごとの総カバー位置数ループ
                int coverPosNum = GetBattleEnvUtil().GetClientCoverPosNum(clientId);
                // A new register per client, so AfterMemberIn_Execute gets only the IDs sent out
                // for that client.
                PokeIDRegister ppaRegister = new PokeIDRegister();

                // Each cover position index is also used as the party member index. Example: with
                // two cover positions, party members 0 and 1 go to positions 0 and 1.
                for (byte coverPosIndex = 0; coverPosIndex < coverPosNum; coverPosIndex++)
                {
                    // The party is looked up again on every pass of the inner loop.
                    BattleParty battleParty = GetPokeParty(clientId);
                    // Reads the member whose party index matches the position index.
                    BattleUnit battleUnit = battleParty.GetMemberData(coverPosIndex);

                    // Empty or dead members are skipped, so the position stays empty.
                    if (battleUnit == null || battleUnit.IsDead())
                    {
                        // Moves on to the next cover position.
                        continue;
                    }

                    // The same index is passed as both position arguments. A non-zero return is an
                    // ID that must go through AfterMemberIn_Execute.
                    uint insteadOfPokeID = MemberInCore_Execute(clientId, coverPosIndex, coverPosIndex);
                    // A return of 0 means nothing needs the after-entry step.
                    if (insteadOfPokeID != 0)
                    {
                        // IDs are gathered so the after-entry step runs once per client rather
                        // than once per unit.
                        ppaRegister.Register(insteadOfPokeID);
                    }
                }

                // The after-entry step runs only when at least one ID was registered for this
                // client.
                if (ppaRegister.GetCount() > 0)
                {
                    // Handles all IDs from this client's send-out as one batch.
                    AfterMemberIn_Execute(ppaRegister);
                }
            }
        }

        /// <summary>
        /// 乱入ポケモン登場処理
        /// </summary>
        internal InterruptCode Root_IntrudePokeIn_Execute(IntrudePokeInRequest intrudeRequest)
        {
            // With no pending intrusion, the root returns None before clearing the interrupt or
            // changing any state.
            if (!intrudeRequest.IsExist())
            {
                // Nothing to place.
                return InterruptCode.None;
            }

            // The interrupt and the action shared-data stack are both reset before units are
            // added.
            _sharedData.GetInterruptAccessor().Clear();
            // Resets the stack used for action sharing before the intrusion runs.
            _sharedData.GetActionSharedDataStack().Initialize();

            // Gets the number of intruding entries in the request.
            byte intrudePokeCount = intrudeRequest.GetCount();
            // Each entry is visited by index.
            for (byte index = 0; index < intrudePokeCount; index++)
            {
                // Reads the intruding entry at this index.
                IntrudePoke intrudePoke = intrudeRequest.GetIntrudePoke(index);
                // Entries without a SourceParam add nothing to the container.
                if (intrudePoke.SourceParam != null)
                {
                    // Adds the unit to the container under its client ID, together with its
                    // descriptor.
                    GetPokeCon().AddDaldedor(intrudePoke.ClientId, intrudePoke.SourceParam, in intrudePoke.PokeDesc);
                }
            }

            // One command is issued for the whole batch, after all additions.
            _serverCommandPutter.AddDaldedorToPokecon();
            // The request is cleared before placement, so a later call with the same request
            // object finds nothing pending.
            intrudeRequest.Clear();

            // 乱入ポケモンのフロントへの登場
            Root_IntrudePokeIn_AddToEmptyPos();

            // だっしゅつパック発動
            _eventLauncher.Event_DasshutuPackLaunch();

            // Returns any request posted during placement or by the DasshutuPack event.
            return _sharedData.GetInterruptAccessor().GetRequest();
        }

        /// <summary>
        /// 乱入ポケモンのフロントへの登場処理
        /// </summary>
        private void Root_IntrudePokeIn_AddToEmptyPos()
        {
            // Gets the position table used to find empty front positions.
            PosPoke posPoke = GetPosPoke();
            // The buffer is filled by GetClientEmptyPos, which returns how many of its entries are
            // valid.
            PokePosition[] emptyPosition = new PokePosition[6];

            // Client IDs 0 through 4 are checked in turn.
            for (byte clientId = 0; clientId < 5; clientId++)
            {
                // Clients that do not exist are skipped.
                if (!GetBattleEnvUtil().IsExistClient(clientId))
                {
                    // Moves on to the next client.
                    continue;
                }
                // Fills the buffer with this client's empty front positions and returns their
                // count.
                byte emptyPosCount = posPoke.GetClientEmptyPos(clientId, emptyPosition);
                // A client with no empty positions gets no intruder.
                if (emptyPosCount == 0)
                {
                    // Moves on to the next client.
                    continue;
                }

                // A per-client register, so the after-entry step is batched per client.
                PokeIDRegister ppaRegister = new PokeIDRegister();
                // Visits each empty position found for this client.
                for (byte index = 0; index < emptyPosCount; index++)
                {
                    // Looks up the container's front unit for the empty position.
                    BattleUnit unit = GetPokeCon().GetFrontUnitData(emptyPosition[index]);
                    // An empty container slot means there is nothing to place there.
                    if (unit == null)
                    {
                        // Skips this position.
                        continue;
                    }

                    // すでにフロントに出現しているポケモンは飛ばす
                    if (posPoke.IsExistFrontPos(GetBattleEnvUtil(), unit.GetID()))
                    {
                        // A unit that already holds a front position is skipped.
                        continue;
                    }

                    // Sends the preparation command for this unit before it enters.
                    _serverCommandPutter.ActIntrudePokeInPrepare(unit.GetID(), clientId);

                    // The position value becomes the byte index that MemberInCore_Execute takes.
                    byte pos = (byte)emptyPosition[index];
                    // Sends the unit into the same position. A non-zero return is an ID for the
                    // after-entry step.
                    uint insteadOfPokeID = MemberInCore_Execute(clientId, pos, pos);
                    // A return of 0 registers nothing.
                    if (insteadOfPokeID != 0)
                    {
                        // The ID is queued for the batched after-entry step.
                        ppaRegister.Register(insteadOfPokeID);
                    }
                }
                // ActIntrudePokeIn and the after-entry step are issued only if at least one ID was
                // registered.
                if (ppaRegister.GetCount() > 0)
                {
                    // The entry command is issued once per client before the after-entry step.
                    _serverCommandPutter.ActIntrudePokeIn();
                    // Runs the after-entry handling for the whole batch.
                    AfterMemberIn_Execute(ppaRegister);
                }
            }
        }

        /// <summary>
        /// ダメージ量シミュレーションコア処理
        /// </summary>
        internal ushort SimulationDamage_Execute(uint atkPokeID, uint defPokeID, WazaNo waza, bool isAffinityEnable, bool isRandomEnable)
        {
            // Starts at 0, so every early exit reports no damage.
            ushort damage = 0;
            // A null move or a move that WazaDataSystem says does no damage returns 0 at once.
            if (waza == WazaNo.Null || !WazaDataSystem.IsDamage(waza))
            {
                // Returns 0.
                return damage;
            }

            // The attacker is read by ID, while the defender is read through GetViewSrcUnitParam.
            BattleUnit attacker = GetUnitParam(atkPokeID);
            // The defender ID is cast to byte for this lookup.
            BattleUnit defender = GetPokeCon().GetViewSrcUnitParam((byte)defPokeID);
            // If either unit cannot be found, the result is 0.
            if (attacker == null || defender == null)
            {
                // Returns 0.
                return damage;
            }

            // With affinity disabled, the calculation uses Times1.
            BattleTypeAffinity affinity = BattleTypeAffinity.Times1;
            // Affinity is computed only when the caller asks for it.
            if (isAffinityEnable)
            {
                // This path passes false for invalidIllusion, so the affinity check reads the
                // defender through the same view lookup used above.
                affinity = SimulationDamage_CheckTypeAffinity(atkPokeID, defPokeID, waza);
            }

            // わざパラメータ取得
            WazaParam wazaParam = new WazaParam();
            // The move's parameters are filled by the event system from the attacker, passing the
            // move number twice and 0.
            _eventLauncher.Event_GetWazaParam(waza, waza, 0, attacker, ref wazaParam);

            // 天候を取得する
            BattleWeather weather = SimulationDamage_GetLocalWeather(defender.GetID());

            // Random variation is disabled by passing the inverse of isRandomEnable. The weather
            // is the one reported for the defender, and the damage comes back through the out
            // parameter.
            _eventLauncher.Event_CalcDamage(attacker, defender, in wazaParam, affinity, new Fx32(4096), false, !isRandomEnable, false, weather, out damage);
            // Returns the damage written by the calculation.
            return damage;
        }

        /// <summary>
        /// ダメージ計算に必要な相性判定を行う
        /// </summary>
        private BattleTypeAffinity SimulationDamage_CheckTypeAffinity(uint attackerID, uint defenderID, WazaNo waza)
        {
            // Only the type affinity is checked, not the attacker alone.
            bool checkOnlyAttackerFlag = false;
            // Passing false makes SimulationTypeAffinity_Execute read the defender through the
            // view lookup.
            bool invalidIllusionFlag = false;
            // Returns the affinity computed by the core routine.
            return SimulationTypeAffinity_Execute(attackerID, defenderID, waza, checkOnlyAttackerFlag, invalidIllusionFlag);
        }

        /// <summary>
        /// ポケごとの天候情報を取得する
        /// </summary>
        private BattleWeather SimulationDamage_GetLocalWeather(uint pokeID)
        {
            // The unit ID is narrowed to byte for the request.
            FromEventGetWeatherDescription desc = new FromEventGetWeatherDescription { PokeID = (byte)pokeID };
            // Asks the event path for the weather that applies to this unit.
            FromEventGetWeatherResult result = ExecuteFromEventGetWeather(desc);
            // Returns the weather from the result.
            return result.Weather;
        }

        /// <summary>
        /// 相性判定コア処理
        /// </summary>
        internal BattleTypeAffinity SimulationTypeAffinity_Execute(uint atkPokeID, uint defPokeID, WazaNo waza, bool onlyAttacker, bool invalidIllusion)
        {
            // Times1 is returned if either unit is missing.
            BattleTypeAffinity affinity = BattleTypeAffinity.Times1;
            // Reads the attacker by ID.
            BattleUnit attacker = GetUnitParam(atkPokeID);
            // invalidIllusion chooses between the unit's own data and the data from
            // GetViewSrcUnitParam.
            BattleUnit defender = invalidIllusion ? GetUnitParam(defPokeID) : GetPokeCon().GetViewSrcUnitParam((byte)defPokeID);

            // If either unit is missing, the default affinity is returned.
            if (attacker == null || defender == null)
            {
                // Returns Times1.
                return affinity;
            }

            // 攻撃ポケモンが未出場の場合
            if (GetPokePos(atkPokeID) == PokePosition.Null)
            {
                // Reads the attacker's client ID.
                byte atkClientID = PokeIDtoClientID(atkPokeID);
                // Gets the number of front positions for that client.
                byte clientFrontCount = GetBattleEnvUtil().GetClientFrontPosCount(atkClientID);

                // プレイヤー出場ポケモン全てのトクセイ、アイテムを遅延（シンクロ効果）
                for (uint count = 0; count < clientFrontCount; count++)
                {
                    // Reads the position for each front index of the attacker's client.
                    PokePosition pos = GetBattleEnvUtil().GetClientPokePos(atkClientID, (byte)count);
                    // Reads the unit at that position, or null if the position is empty.
                    BattleUnit unit = GetUnitParam(pos);
                    // Only positions that hold a unit have their factors put to sleep.
                    if (_battleEnv.GetPosPoke().GetExistPokeId(pos) != 0 && unit != null)
                    {
                        // Gets the unit's ID.
                        uint pokeID = unit.GetID();
                        // Its ability and item factors are put to sleep.
                        _eventLauncher.Sys.SleepFactors((ushort)pokeID, EventFactorType.Tokusei);
                        // Together with the line above, only the Tokusei and Item factor types are
                        // affected.
                        _eventLauncher.Sys.SleepFactors((ushort)pokeID, EventFactorType.Item);
                    }
                }
                // Handlers for the off-field attacker's ability and item are added so they can
                // take part in the check.
                SectionUtil.AddTokuseiHandler(_serverCommandPutter, _eventLauncher, attacker);
                // Adds the attacker's item handler.
                _serverCommandPutter.AddItemHandler(attacker.GetID());
            }

            // わざハンドラを追加
            _serverCommandPutter.AddWazaHandler(attacker.GetID(), waza, attacker.GetAgility());

            // わざパラメータを取得
            WazaParam wazaParam = new WazaParam();
            // Move parameters are fetched after the handlers are in place, so they can affect the
            // result.
            _eventLauncher.Event_GetWazaParam(waza, waza, 0, attacker, ref wazaParam);

            // 相性判定
            affinity = SimulationTypeAffinity_CheckTypeAffinity(attacker, defender, wazaParam, onlyAttacker);

            // Returns the affinity from the check.
            return affinity;
        }

        /// <summary>
        /// わざのタイプと、ポケモンタイプの相性判定処理
        /// </summary>
        private BattleTypeAffinity SimulationTypeAffinity_CheckTypeAffinity(BattleUnit attacker,BattleUnit defender,in WazaParam wazaParam,bool checkOnlyAttacker)
        {
            // 無効にするタイプかどうか調査
            CheckWazaDamageAffinity_Execute(out BattleTypeAffinity affinity, out _,attacker, defender, wazaParam, checkOnlyAttacker);
            // Only the affinity out value is used; the second output is discarded.
            return affinity;
        }

        /// <summary>
        /// 対象位置のポケモンのバトルポケモンパラメータを取得する処理
        /// </summary>
        private BattleUnit GetUnitParam(PokePosition pos)
        {
            // An ID of 0 means the position is empty.
            byte pokeID = _battleEnv.GetPosPoke().GetExistPokeId(pos);
            if (pokeID != 0)
            {
                // Delegates to the ID overload.
                return GetUnitParam((uint)pokeID);
            }
            // An empty position gives null.
            return null;
        }

        /// <summary>
        /// 状態異常付加処理を実行します。
        /// </summary>
        /// <param name="desc">状態異常付加処理の説明</param>
        /// <returns>結果</returns>
        public AddSickResult ExecuteAddSick(AddSickDescription desc)
        {
            // Returned as is on every early exit; IsSucceeded is set only at the end.
            AddSickResult result = new AddSickResult();

            // 行動主体となるポケ
            BattleUnit causeUnit = desc.PokeID != 0 ? GetUnitParam((uint)desc.PokeID) : null;

            // 対象が出場中か確認
            if (!GetPosPoke().IsExist(desc.TargetPokeID))
            {
                // A target that is not on the field gets no status.
                return result;
            }

            // The target is read after the field check.
            BattleUnit targetUnit = GetUnitParam((uint)desc.TargetPokeID);
            // A dead target is refused unless the description allows it.
            if (targetUnit.IsDead() && !desc.IsEffectiveToDeadPoke)
            {
                // Returns without adding a status.
                return result;
            }

            // まずは状態異常を付加するかどうか
            bool isFail = AddSickCheckFail_Execute(
                causeUnit, targetUnit, desc.SickID, desc.SickCont,
                desc.SickCause, desc.OverWriteMode, 0,
                desc.IsFailResultDisplay, desc.IsFailResultDisplay, false);

            // Stops if the fail check reports failure.
            if (isFail)
            {
                // Returns without a status.
                return result;
            }

            // とくせいウインドウ表示
            if (desc.IsDisplayTokuseiWindow)
            {
                // Opens the ability window around the add.
                _serverCommandPutter.TokWinIn(causeUnit);
            }
            // 状態異常を付加
            AddSick_Core_Execute(
                causeUnit, targetUnit,
                desc.SickID, desc.SickCont,
                desc.IsEffectDisplay,
                !desc.IsStandardMessageDisable && !desc.SpecialMessage.IsEnable(),
                desc.SpecialMessage,
                desc.IsItemReactionDisable);

            // The window is closed after the add, matching the open above.
            if (desc.IsDisplayTokuseiWindow)
            {
                // Closes the ability window.
                _serverCommandPutter.TokWinOut(causeUnit);
            }

            // Reached only when every check passed and the status was added.
            result.IsSucceeded = true;
            // Returns the result.
            return result;
        }

        /// <summary>
        /// 状態変化による状況失敗全般確認処理。
        /// </summary>
        /// <param name="desc">状態変化による状況失敗全般確認処理の説明</param>
        /// <returns>結果</returns>
        public AddSickCheckFailResult ExecuteAddSickCheckFail(AddSickCheckFailDescription desc)
        {
            // A thin wrapper: every check and display flag from the description is passed through
            // to AddSickCheckFail_Execute.
            AddSickCheckFailResult result = new AddSickCheckFailResult();
            result.IsFail = AddSickCheckFail_Execute(
                desc.Attacker, desc.Target, desc.Sick, desc.SickCont,
                desc.SickCause, desc.OverWriteMode, desc.WazaSerial,
                desc.IsFailResultDisplay_ByBasicRules,
                desc.IsFailResultDisplay_BySpecialFactors,
                desc.IsOtherEffectDisplayed);
            // Returns the fail flag.
            return result;
        }

        /// <summary>
        /// 状態異常回復処理
        /// </summary>
        public CureSickResult ExecuteCureSick(CureSickDescription desc)
        {
            // Creates the result object.
            CureSickResult result = new CureSickResult();

            // Both the overall flag and the per-target flags start false, so each index reflects
            // only this call.
            result.IsCured = false;
            // Every entry in the per-target array is reset.
            for (int i = 0; i < result.IsPokeCured.Length; i++)
            {
                // Clears this target's flag.
                result.IsPokeCured[i] = false;
            }

            // トクセイ発動ウインドウ表示
            if (desc.IsDisplayTokuseiWindow)
            {
                // Opens the ability window once for the whole loop.
                _serverCommandPutter.TokWinIn((uint)desc.PokeID);
            }

            // IsPokeCured is indexed by target index. Example: if only the second of two targets
            // is cured, entry 1 becomes true.
            for (int index = 0; index < desc.TargetPokeCount; index++)
            {
                // Reads the target unit.
                BattleUnit pUnit = GetUnitParam((uint)desc.TargetPokeID[index]);
                // ポケモンが戦えない場合は飛ばす
                if (!pUnit.IsFightEnable())
                {
                    // Units that cannot fight are skipped.
                    continue;
                }

                // Holds the status returned by each conversion step.
                WazaSick sick;
                // A local copy; CureSick_TransCureSick changes it to drive the loop.
                WazaSickExtended exCode = desc.Sick;

                // ポケモンの状態異常を全解除する場合、指定状態異常から解除するポケに付加されてある状態異常コードに変換する
                while ((sick = CureSick_TransCureSick(pUnit, ref exCode)) != WazaSick.None)
                {
                    // A ChoiceLock is skipped when a factor that keeps it exists.
                    if (CureSick_CheckKodawariSick(pUnit, sick))
                    {
                        // Skips to the next loop pass.
                        continue;
                    }

                    // Cures the status and returns its continuation data for the message step.
                    _serverCommandPutter.CureSick(pUnit, sick, out SickCont sickCont);

                    // 特殊メッセージが設定されていた場合はそれを出力する
                    if (desc.IsStandardMessageDisable)
                    {
                        // The special message is sent only if it is enabled.
                        CureSick_PutSpecialMessage(desc.PokeID, desc.SuccessSpMessage);
                    }
                    // それ以外は標準メッセージを出力する
                    else
                    {
                        // Sends the default message, built from the status and its continuation.
                        CureSick_PutStandardMessage(desc.PokeID, sick, sickCont, pUnit, desc.ItemID);
                    }

                    // 状態異常がかいふくされたかわりに持っている持ち物が反応するか調べる
                    if (sick == WazaSick.Embargo)
                    {
                        // Only curing Embargo triggers an item reaction check.
                        CureSick_CheckItemReaction(pUnit);
                    }

                    // Any cure sets both flags.
                    result.IsCured = true;
                    // Marks this target as cured.
                    result.IsPokeCured[index] = true;
                }
            }

            // トクセイ発動ウインドウ表示を閉じる
            if (desc.IsDisplayTokuseiWindow)
            {
                // Closes the window opened above.
                _serverCommandPutter.TokWinOut((uint)desc.PokeID);
            }

            // Returns the result.
            return result;
        }

        /// <summary>
        /// ポケモンの状態異常をすべて解除する場合、指定状態異常から解除する状態異常コードに変換する処理
        /// </summary>
        private WazaSick CureSick_TransCureSick(BattleUnit unit, ref WazaSickExtended exCode)
        {
            // None ends the caller's loop.
            WazaSick sick = WazaSick.None;
            // Reads the unit's current status condition.
            PokeSick pSick = unit.GetPokeSick();
            // exCode is changed on each call, so repeated calls move through a sequence.
            switch (exCode)
            {
                // Returns the unit's condition, if any, just once.
                case WazaSickExtended.AllPokeSick:
                    // Only a present condition is returned.
                    if (pSick != PokeSick.None)
                    {
                        // Converts the condition to the move status type.
                        sick = (WazaSick)pSick;
                    }
                    // After this, the next call goes to the default branch with NotUsed.
                    exCode = WazaSickExtended.NotUsed;
                    // Ends this case.
                    break;
                // With a condition present, it is returned and exCode becomes NextCure; the
                // default branch then tests that value on the next call.
                case WazaSickExtended.AllPokeSickPlus:
                    // Checks whether the unit has a condition.
                    if (pSick != PokeSick.None)
                    {
                        // Returns the unit's condition.
                        sick = (WazaSick)pSick;
                        // The default branch tests this value on the next call.
                        exCode = WazaSickExtended.NextCure;
                    }
                    else
                    {
                        // ポケモン状態異常がない場合、こんらんの解除チェックのみ行う。
                        if (unit.CheckSick(WazaSick.Confusion))
                        {
                            // Returns Confusion.
                            sick = WazaSick.Confusion;
                        }
                        // Ends the sequence on the next call.
                        exCode = WazaSickExtended.NotUsed;
                    }
                    // Ends this case.
                    break;
                // Returns mental statuses one at a time until CheckMentalSick finds none.
                case WazaSickExtended.Mental:
                    // Asks BattleSickSystem for the unit's mental status.
                    sick = BattleSickSystem.CheckMentalSick(unit);
                    // When none remains, the sequence is stopped.
                    if (sick == WazaSick.None)
                    {
                        // Marks the sequence as finished.
                        exCode = WazaSickExtended.NotUsed;
                    }
                    // Ends this case.
                    break;
                // Any other code is treated as a single status and returned once if the unit has
                // it.
                default:
                    // Checks the unit for the status that exCode names.
                    if (unit.CheckSick((WazaSick)exCode))
                    {
                        // Returns that status.
                        sick = (WazaSick)exCode;
                    }
                    // After this, the next call goes to the default branch with NotUsed.
                    exCode = WazaSickExtended.NotUsed;
                    // Ends this case.
                    break;
            }
            // Returns the status to cure, or None.
            return sick;
        }

        /// <summary>
        /// 状態異常回復の前にこだわりの解除が不可能かどうか調べる処理
        /// </summary>
        private bool CureSick_CheckKodawariSick(BattleUnit unit, WazaSick sick)
        {
            // こだわりじゃなければ不可能じゃないのでfalse
            if (sick != WazaSick.ChoiceLock)
            {
                // Any status other than ChoiceLock can be cured.
                return false;
            }
            // True means a factor holds the lock, so the caller skips this status.
            return _eventLauncher.Event_CheckKodawariFactorExist(unit);
        }

        /// <summary>
        /// 状態異常を解除する際の特殊メッセージ出力処理
        /// </summary>
        private void CureSick_PutSpecialMessage(uint pokeID, StrParam strParam)
        {
            // A disabled message sends nothing.
            if (strParam.IsEnable())
            {
                // Sends the special message.
                _serverCommandPutter.Message(pokeID, strParam);
            }
        }

        /// <summary>
        /// 状態異常ごとのデフォルトメッセージ出力処理
        /// </summary>
        private void CureSick_PutStandardMessage(uint pokeID, WazaSick sick, SickCont sickCont, BattleUnit unit, ushort itemID)
        {
            // Starts from an empty message parameter.
            StrParam strParam = new();
            // A message is sent only if MakeDefaultCureMsg reports that it built one.
            if (BattleSickSystem.MakeDefaultCureMsg(sick, sickCont, unit.GetID(), itemID, strParam))
            {
                // Sends the default cure message.
                _serverCommandPutter.Message(pokeID, strParam);
            }
        }

        /// <summary>
        /// 状態異常回復に伴って持ち物の効果が反応するか調べる処理
        /// </summary>
        private void CureSick_CheckItemReaction(BattleUnit unit)
        {
            // Checks for a General item reaction using the unit's ID.
            CheckItemReaction_Execute(unit.GetID(), ItemReactionBit.General);
        }

        /// <summary>
        /// ランク効果処理
        /// </summary>
        public FromEventRankEffectResult ExecuteFromEventRankEffect(FromEventRankEffectDescription desc)
        {
            // Creates the result object.
            FromEventRankEffectResult result = new FromEventRankEffectResult();
            // Starts false, so every skip reports failure.
            result.IsSucceeded = false;

            // 決着後のバトルをスキップする場合は何もしない
            if (CheckShowdown() && CheckSkipBattleAfterShowdown())
            {
                // Returns with failure.
                return result;
            }

            // Null when desc.PokeID is 0.
            BattleUnit unit = RankEffect_GetPoke(desc.PokeID);

            // とくせいウインドウ表示を行うか
            bool isWindowDisplay = RankEffect_CheckTokuseiWindowDisplay(desc);
            // The window opens only if the unit exists and at least one target can be affected.
            if (isWindowDisplay)
            {
                // Opens the ability window for the desc.TokuseiNo ability.
                _serverCommandPutter.TokWinIn(unit, desc.TokuseiNo);
            }

            // Succeeds if any target was changed.
            result.IsSucceeded = RankEffect_AddRankEffect(desc);
            // Closes the window only if it was opened.
            if (isWindowDisplay)
            {
                // Closes the ability window.
                _serverCommandPutter.TokWinOut(unit);
            }

            // Returns the result.
            return result;
        }

        /// <summary>
        /// ランク効果時のとくせいウィンドウを表示するか
        /// </summary>
        private bool RankEffect_CheckTokuseiWindowDisplay(FromEventRankEffectDescription desc)
        {
            // とくせいウィンドウを表示する指定でない場合は表示しない
            if (!desc.IsDisplayTokuseiWindow)
            {
                // No window is shown.
                return false;
            }
            // Reads the unit that causes the effect.
            BattleUnit unit = RankEffect_GetPoke(desc.PokeID);
            // ポケがいない場合
            if (unit == null)
            {
                // No window without a unit.
                return false;
            }
            // 有効な対象が存在しなければ表示しない
            if (!RankEffect_CheckEffectiveAny(desc.TargetPokeCount, desc.TargetPokeID, desc.RankType, desc.RankVolume))
            {
                // No window when nothing would change.
                return false;
            }
            // The window is shown.
            return true;
        }

        /// <summary>
        /// ランク効果の対象内に有効な相手が存在するか
        /// </summary>
        private bool RankEffect_CheckEffectiveAny(
            byte targetPokeCount, byte[] targetPokeID,
            WazaRankEffect rankType, sbyte rankVolume)
        {
            // Checks targets in order and stops at the first that can be changed.
            for (int index = 0; index < targetPokeCount; index++)
            {
                // Targets not on the field are skipped.
                if (!GetPosPoke().IsExist(targetPokeID[index]))
                {
                    // Moves on to the next target.
                    continue;
                }

                // Reads the target unit.
                BattleUnit pUnit = GetUnitParam((uint)targetPokeID[index]);
                // A live unit whose rank can move by this amount counts as a valid target.
                if (!pUnit.IsDead() && pUnit.IsRankEffectValid((ValueID)rankType, rankVolume))
                {
                    // 有効なポケが一体でもいたら真
                    return true;
                }
            }
            // No target qualified.
            return false;
        }

        /// <summary>
        /// ランク効果を適用
        /// </summary>
        private bool RankEffect_AddRankEffect(FromEventRankEffectDescription desc)
        {
            // Becomes true if any target succeeds.
            bool isSucceeded = false;
            // With the pre-effect message enabled, it goes to RankEffect_Execute. Otherwise it
            // stays null and the message is sent after each success.
            StrParam preMessage = desc.IsPreEffectMessageEnable ? desc.Message : null;

            // Visits each target in order.
            for (int index = 0; index < desc.TargetPokeCount; index++)
            {
                // Targets not on the field are skipped.
                if (!GetPosPoke().IsExist(desc.TargetPokeID[index]))
                {
                    // Moves on to the next target.
                    continue;
                }

                // Reads the target unit.
                BattleUnit pUnit = GetUnitParam((uint)desc.TargetPokeID[index]);
                // Dead targets are skipped.
                if (pUnit.IsDead())
                {
                    // Moves on to the next target.
                    continue;
                }

                // The flag from the description takes priority; the event is asked only when the
                // flag is false and a cause unit ID is given.
                bool isMigawariThrew = desc.IsMigawariThrew;
                if (!isMigawariThrew && desc.PokeID != 0)
                {
                    // Reads the unit that causes the effect.
                    BattleUnit causePoke = RankEffect_GetPoke(desc.PokeID);
                    // Asks the event system, with WazaNo.Null as the move.
                    isMigawariThrew = _eventLauncher.Event_CheckMigawariThrew(causePoke, pUnit, WazaNo.Null);
                }

                // Only the first tuple element, the success flag, is used.
                bool isSucceededEach = RankEffect_Execute(
                    desc.PokeID, pUnit, desc.RankType, desc.RankVolume,
                    desc.Cause, desc.ItemID, desc.EffectSerial,
                    desc.IsSpFailMessageDisplay,
                    isMigawariThrew, null,
                    !desc.IsStandardMessageDisable,
                    preMessage,
                    desc.EffectViewType
                ).Item1;

                // Only a successful change sends the message or counts as success.
                if (isSucceededEach)
                {
                    // A null preMessage means the message is sent here, once per successful
                    // target.
                    if (preMessage == null)
                    {
                        // Sends the description's message.
                        _serverCommandPutter.Message(desc.PokeID, desc.Message);
                    }
                    // Records that at least one target succeeded.
                    isSucceeded = true;
                }
            }
            // Returns true if any target succeeded.
            return isSucceeded;
        }

        /// <summary>
        /// ポケモンのバトルパラメータを取得
        /// </summary>
        private BattleUnit RankEffect_GetPoke(uint pokeID)
        {
            // Zero means no unit.
            if (pokeID != 0)
            {
                // Looks up the unit by ID.
                return GetUnitParam(pokeID);
            }
            // Returns null for ID 0.
            return null;
        }

        /// <summary>
        /// ランク状態を変化させる
        /// </summary>
        public FromEventRankSetResult ExecuteFromEventRankSet(FromEventRankSetDescription desc)
        {
            // Creates the result object.
            FromEventRankSetResult result = new FromEventRankSetResult();
            // Starts as failure.
            result.IsSucceeded = false;

            // A unit not on the field is not changed.
            if (!GetPosPoke().IsExist(desc.PokeID))
            {
                // Returns failure.
                return result;
            }
            // Reads the unit.
            BattleUnit pUnit = GetUnitParam((uint)desc.PokeID);
            // All eight ranks are set with one command, and only for a living unit.
            if (!pUnit.IsDead())
            {
                // Sets all eight ranks from the description.
                _serverCommandPutter.RankSet8(desc.PokeID,
                    desc.Attack, desc.Defence, desc.SpAttack, desc.SpDefence,
                    desc.Agility, desc.HitRatio, desc.AvoidRatio, desc.CriticalRank);
                // Success is reported whenever the command was issued.
                result.IsSucceeded = true;
            }
            // Returns the result.
            return result;
        }

        /// <summary>
        /// ランク変化を復帰
        /// </summary>
        public FromEventRankResetResult ExecuteFromEventRankReset(FromEventRankResetDescription desc)
        {
            // Creates the result object.
            FromEventRankResetResult result = new FromEventRankResetResult();
            // Starts as failure.
            result.IsSucceeded = false;
            // Visits each unit listed in the description.
            for (int index = 0; index < desc.PokeCount; index++)
            {
                // Reads the unit.
                BattleUnit pUnit = GetUnitParam((uint)desc.PokeID[index]);
                // Only living units are reset.
                if (!pUnit.IsDead())
                {
                    // The |= makes the result true if any reset succeeded.
                    result.IsSucceeded |= _serverCommandPutter.RankReset(desc.PokeID[index]);
                }
            }
            // Returns the result.
            return result;
        }

        /// <summary>
        /// ランク変化を回復(フラットに)
        /// </summary>
        public RankFlatRecoverResult ExecuteRankFlatRecover(RankFlatRecoverDescription desc)
        {
            // Creates the result object.
            RankFlatRecoverResult result = new RankFlatRecoverResult();
            // Starts as failure.
            result.IsSucceeded = false;
            // Reads the unit.
            BattleUnit unit = GetUnitParam((uint)desc.PokeID);
            // Only a living unit is recovered.
            if (!unit.IsDead())
            {
                // The result is taken from RecoverRank's return value.
                result.IsSucceeded = _serverCommandPutter.RecoverRank(unit.GetID());
            }
            // Returns the result.
            return result;
        }

        /// <summary>
        /// ランクアップ無効化を元に戻す(フラットに)
        /// </summary>
        public FromEventRankFlatWeakenResult ExecuteFromEventRankFlatWeaken(FromEventRankFlatWeakenDescription desc)
        {
            // Creates the result object.
            FromEventRankFlatWeakenResult result = new FromEventRankFlatWeakenResult();
            // Starts as failure.
            result.IsSucceeded = false;
            // Reads the unit.
            BattleUnit unit = GetUnitParam((uint)desc.PokeID);
            // Only a living unit is changed.
            if (!unit.IsDead())
            {
                // The result is taken from RankUpReset's return value.
                result.IsSucceeded = _serverCommandPutter.RankUpReset(desc.PokeID);
            }
            // Returns the result.
            return result;
        }

        /// <summary>
        /// Runs the turn-check state machine and maps its outcome to an interrupt request; results
        /// not matched below post nothing.
        /// </summary>
        internal void TurnCheck_Execute()
        {
            // Gets the result of the state machine.
            TurnCheckResult result = TurnCheck_StateMachine();
            // A showdown posts QuitShowdown and overrides any result from the state machine.
            if (CheckShowdown())
            {
                // Posts QuitShowdown.
                _sharedData.GetInterruptAccessor().Request(InterruptCode.QuitShowdown);
            }
            else if (result == TurnCheckResult.LevelUp)
            {
                // Posts LevelUp.
                _sharedData.GetInterruptAccessor().Request(InterruptCode.LevelUp);
            }
            else if (result == TurnCheckResult.PokeChange)
            {
                // Posts PokeChange.
                _sharedData.GetInterruptAccessor().Request(InterruptCode.PokeChange);
            }
            else if (result == TurnCheckResult.Quit)
            {
                // A Quit result becomes QuitEscape.
                _sharedData.GetInterruptAccessor().Request(InterruptCode.QuitEscape);
            }
        }
    }
}
