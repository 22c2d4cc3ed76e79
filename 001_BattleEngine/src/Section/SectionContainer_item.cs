/*
 * Handles battle effects that change a unit's type, form, ability (tokusei) or held item, plus
 * trainer item use and the handlers run when a few lingering conditions end, all as members of the
 * partial SectionContainer. Most public Execute methods take a description, check the unit through
 * GetPosPoke, GetUnitParam and IsDead, then issue commands through _serverCommandPutter and raise
 * hooks through _eventLauncher. They return a small result whose flag starts false and is set true
 * only on the success path. Order matters throughout: ability-window in/out commands bracket the
 * messages, before-events fire ahead of each operation, and item-reaction checks run after item
 * state has changed. Trainer item use runs from UseItem_Execute into UseItemCore_Execute, which
 * picks one branch by item kind and walks s_itemEffectTable to reach the ItemEff_ handlers.
 */
using BattleEngine.Core.Types;

namespace BattleEngine.Section
{
    /// <summary>
    /// ターンチェック：状態異常回復
    /// </summary>
    public partial class SectionContainer
    {
        /// <summary>
        /// 状態異常回復
        /// </summary>
        /// <param name="unit"></param>
        /// <param name="sickCont"></param>
        private void TurnCheck_Sick_Cure_Akubi(BattleEngine.Daldedor.Unit.BattleUnit unit, BattleEngine.Daldedor.Status.SickCont sickCont)
        {
            // The draw from RandRange(2, 4) becomes the sleep turn count. The guard below returns
            // before anything is added if the draw is zero or less.
            var cnt = this.RandRange(2, 4);

            if (cnt <= 0)
            {
                return;
            }

            // Sleep is added only when the unit has no primary condition at this moment; a unit
            // that already has one gets nothing here.
            if (unit.GetPokeSick() == PokeSick.None)
            {
                var cause_user_pokeID = sickCont.CausePokeId;
                var target_pokeID = unit.GetID();

                // The unit is both PokeID and TargetPokeID, and the turn continuation keeps the
                // poke ID that caused the original condition. cnt is known to be positive here and
                // is narrowed to byte; e.g. a draw of 3 gives SickCont.MakeTurn(cause, 3), a
                // three-turn sleep.
                var add_sick_desc = new BattleEngine.Section.AddSickDescription
                {
                    PokeID = (byte)target_pokeID,
                    TargetPokeID = (byte)target_pokeID,
                    IsFailResultDisplay = true,
                    SickID = WazaSick.Sleep,
                    SickCont = BattleEngine.Daldedor.Status.SickCont.MakeTurn(cause_user_pokeID, (byte)cnt),
                };
                // ExecuteAddSick does the actual add, including any failure display the
                // description asks for.
                this.ExecuteAddSick(add_sick_desc);
            }
        }

        /// <summary>
        /// ほろびのうたカウンタターンチェック
        /// </summary>
        /// <param name="unit"></param>
        /// <param name="sickCont"></param>
        private void TurnCheck_Sick_Cure_HorobiNoUta(BattleEngine.Daldedor.Unit.BattleUnit unit, BattleEngine.Daldedor.Status.SickCont sickCont)
        {
            // The counter is put to 0 for this unit before the kill, so the counter command always
            // comes ahead of the kill command.
            this.TurnCheck_Sick_PutHorobiCounter(unit, 0);

            var target_pokeID = unit.GetID();
            var cause_user_pokeID = sickCont.CausePokeId;

            // The kill is credited to the condition's recorded cause poke, with DeadCause set to
            // PerishSong rather than an ordinary damage cause.
            var from_kill_desc = new BattleEngine.Section.FromEventKillDescription
            {
                UserPokeID = (byte)cause_user_pokeID,
                TargetPokeID = (byte)target_pokeID,
                DeadCause = DamageCause.PerishSong,
            };

            this.ExecuteFromEventKill(from_kill_desc);
        }

        /// <summary>
        /// さしおさえ反転ちぇっく
        /// </summary>
        /// <param name="unit"></param>
        private void TurnCheck_Sick_Cure_Sasiosae(BattleEngine.Daldedor.Unit.BattleUnit unit)
        {
            var target_pokeID = unit.GetID();

            // When this condition ends, a General item-reaction check runs for the unit, so a held
            // item that can now react gets its chance right away.
            this.CheckItemReaction_Execute(target_pokeID, ItemReactionBit.General);
        }

        /// <summary>
        /// かいふくふうじ反転ちぇっく
        /// </summary>
        /// <param name="unit"></param>
        private void TurnCheck_Sick_Cure_KaifukuFuji(BattleEngine.Daldedor.Unit.BattleUnit unit)
        {
            var target_pokeID = unit.GetID();

            // Same idea as the Sasiosae handler, but only the Hp reaction bit is checked when this
            // condition ends.
            this.CheckItemReaction_Execute(target_pokeID, ItemReactionBit.Hp);
        }
    }

    /// <summary>
    /// ポケモンアイテム
    /// </summary>
    public partial class SectionContainer
    {
#pragma warning disable CSO0001
        /// <summary>
        /// イベント由来：ポケモンのタイプを変更する
        /// </summary>
        /// <param name="desc"></param>
        /// <returns></returns>
        public FromEventChangePokeTypeResult ExecuteFromEventChangePokeType(FromEventChangePokeTypeDescription desc)
        {
            // Every early return below hands back this result with IsSucceeded still false.
            var result = new FromEventChangePokeTypeResult();

            result.IsSucceeded = false;

            // Units that aren't on the field and units that are dead are rejected before any
            // command is issued.
            if (!this.GetPosPoke().IsExist(desc.PokeID))
            {
                return result;
            }

            var unit = this.GetUnitParam(desc.PokeID);

            if (unit.IsDead())
            {
                return result;
            }

            var poke_param = this.GetPokeParam(desc.PokeID);

            // When GetPokeParam returns null the forbidden-form check is skipped and the type
            // change goes ahead.
            if (poke_param!=null)
            {
                //変更禁止フォルムチェック
                var dev_no = poke_param.GetDevNo();
                var form_no = poke_param.GetFormNo();
                // Species and form pairs that PersonalDataSystem marks as type-change-forbidden
                // fail silently, with no message at all.
                if (PersonalDataSystem.IsTypeChangeForbidPoke(dev_no, form_no))
                {
                    return result;
                }
            }

            // The old type is read before ChangePokeType so the message step can tell whether the
            // type really differs.
            var before_type = unit.GetPokeType();
            // is_changed is whatever ChangePokeType reports. It alone drives the ability window,
            // the custom message and the returned flag.
            var is_changed = _serverCommandPutter.ChangePokeType(desc.PokeID, desc.NextType, desc.ExTypeCause);

            // The window opens only when the change went through and the caller asked for it. The
            // close further down uses the same condition, so in and out stay paired.
            if (is_changed && desc.IsDisplayTokuseiWindow)
            {
                _serverCommandPutter.TokWinIn(unit);
            }

            if (!desc.IsStandardMessageDisable)
            {
                // The standard success message needs NextType.IsPure(false) to be true and a type
                // different from before. This test doesn't use is_changed; e.g. asking for the
                // type the unit already has skips the success message and, if IsFailMessageEnable
                // is set, shows WazaFail instead.
                var is_success = (desc.NextType.IsPure(false) && desc.NextType != before_type);
                if (is_success)
                {
                    // Only Type1 is passed as the message argument.
                    var type1 = desc.NextType.Type1;

                    // デフォルトの成功メッセージ
                    _serverCommandPutter.MessageSet(desc.PokeID, BattleMessageId.ChangePokeType, desc.PokeID, (byte)type1);
                }
                else if (desc.IsFailMessageEnable)
                {
                    // デフォルトの失敗メッセージ
                    _serverCommandPutter.MessageStd(desc.PokeID, BattleMessageId.WazaFail);
                }
            }

            // The caller's own ChangedMessage follows the standard message, and only when the
            // change really happened.
            if (is_changed && desc.ChangedMessage.IsEnable())
            {
                _serverCommandPutter.Message(desc.PokeID, desc.ChangedMessage);
            }

            if (is_changed && desc.IsDisplayTokuseiWindow)
            {
                _serverCommandPutter.TokWinOut(unit);
            }

            // The result mirrors is_changed, not whether a success message was shown.
            result.IsSucceeded = is_changed;

            return result;
        }
#pragma warning restore CSO0001

        /// <summary>
        /// イベント由来：ポケモンの追加タイプを変更する
        /// </summary>
        /// <param name="desc"></param>
        /// <returns></returns>
        public FromEventExtendPokeTypeResult ExecuteFromEventExtendPokeType(FromEventExtendPokeTypeDescription desc)
        {
            // The added type is applied only when the unit is on the field, alive and doesn't
            // already match ExType; in every other case the result stays false and nothing is
            // shown.
            var result = new FromEventExtendPokeTypeResult();

            result.IsSucceeded = false;

            if (!this.GetPosPoke().IsExist(desc.PokeID))
            {
                return result;
            }

            var unit = this.GetUnitParam(desc.PokeID);

            if (!unit.IsDead())
            {
                // 変更
                if (!unit.IsMatchType(desc.ExType))
                {
                    // The ExPokeType command is issued before the message that names the added
                    // type.
                    _serverCommandPutter.ExPokeType(desc.PokeID, desc.ExType, desc.ExTypeCause);
                    _serverCommandPutter.MessageSet(desc.PokeID, BattleMessageId.ExPokeType, desc.PokeID, (byte)desc.ExType);

                    // 成功
                    result.IsSucceeded = true;
                }
            }

            return result;
        }

        /// <summary>
        /// イベント由来：フォルムチェンジを行う
        /// </summary>
        /// <param name="desc"></param>
        /// <returns></returns>
        public FromEventFormChangeResult ExecuteFromEventFormChange(FromEventFormChangeDescription desc)
        {
            // Unlike the type methods, form change has no on-field check.
            var result = new FromEventFormChangeResult();

            result.IsChanged = false;

            var unit = this.GetUnitParam(desc.PokeID);

            // A dead unit is skipped unless the description sets IsEnableInCaseOfDead.
            if (!desc.IsEnableInCaseOfDead && unit.IsDead())
            {
                // 死亡しているので無視
                return result;
            }

            // Units for which HENSIN_Check is true, or that aren't IsDaldedor, are left unchanged.
            if (unit.HENSIN_Check() || !unit.IsDaldedor())
            {
                // 化けている＋一般ポケは無視
                return result;
            }

            // IsChanged is set once FormChange_Execute has been called, whatever that method then
            // decides.
            this.FormChange_Execute(desc);

            // 成功
            result.IsChanged = true;

            return result;
        }

        /// <summary>
        /// フォルムチェンジ
        /// </summary>
        /// <param name="desc"></param>
        private void FormChange_Execute(BattleEngine.Section.FromEventFormChangeDescription desc)
        {
            // Without form data for the poke there is nothing to compare, so no command is issued.
            var poke_param = this.GetPokeParam(desc.PokeID);

            if (poke_param is null)
            {
                return;
            }

            var old_form = poke_param.GetFormNo();

            // Asking for the form the unit already has returns before any window, command or dex
            // flag.
            if (old_form == desc.FormNo)
            {
                return;
            }

            if (desc.IsDisplayTokuseiWindow)
            {
                // The poke param is cast to BattleUnit for the window commands.
                _serverCommandPutter.TokWinIn((BattleEngine.Daldedor.Unit.BattleUnit)poke_param);
            }

            // The form change command is issued before any effect or message, so the effect plays
            // on the new form.
            _serverCommandPutter.ChangeForm(desc.PokeID, desc.FormNo, desc.IsDontResetFormByOut);

            // The change effect and SuccessMessage are both tied to IsDisplayChangeEffect; without
            // it the change happens with no effect and no message.
            if (desc.IsDisplayChangeEffect)
            {
                _serverCommandPutter.ActChangeForm(desc.PokeID);
                _serverCommandPutter.Message(desc.PokeID, desc.SuccessMessage);
            }

            if (desc.IsDisplayTokuseiWindow)
            {
                _serverCommandPutter.TokWinOut((BattleEngine.Daldedor.Unit.BattleUnit)poke_param);
            }

            //ズカンを「見た」状態に
            _mainModule.RegisterZukanSeeFlag(poke_param);
        }

        /// <summary>
        /// イベント由来特性変更
        /// </summary>
        /// <param name="desc"></param>
        public FromEventChangeTokuseiResult ExecuteFromEventChangeTokusei(FromEventChangeTokuseiDescription desc)
        {
            // Every early return hands back IsChanged false.
            var result = new FromEventChangeTokuseiResult();

            result.IsChanged = false;

            var unit = this.GetUnitParam(desc.TargetPokeID);
            // The current ability is read first. It feeds the never-change test, the same-ability
            // test and the before and after events.
            var before_tok = unit.GetTokuseiNo();

            // Abilities flagged by IsNeverChangeTokusei can't be replaced. This is tested before
            // the death check.
            if (BattleEngine.Daldedor.Unit.BattleCalcHelpers.IsNeverChangeTokusei(before_tok))
            {
                return result;
            }

            if (unit.IsDead())
            {
                return result;
            }

            // Writing the same ability again is refused unless IsEffectiveToSameTokusei is set.
            // With that flag, a same-ability write runs the full sequence but skips
            // Event_ChangeTokuseiAfter below.
            if (!desc.IsEffectiveToSameTokusei && desc.TokuseiID == before_tok)
            {
                return result;
            }

            // The event hook can veto the change. Its verdict is kept in is_changeable and reused
            // after the user's window closes.
            var is_changeable = _eventLauncher.Event_CheckTokuseiChangeEnable(desc.TargetPokeID, desc.TokuseiID, desc.Cause);

            // This window belongs to the user. It opens whether or not the change is allowed and
            // closes after both branches.
            if (desc.IsDisplayTokuseiWindow)
            {
                _serverCommandPutter.TokWinIn(desc.UserPokeID);
            }

            if (is_changeable)
            {
                // コマンド
                _serverCommandPutter.ActChangeTokusei(desc.TargetPokeID, before_tok, desc.TokuseiID);
                // The success message is credited to the user, while the change itself targets
                // TargetPokeID.
                _serverCommandPutter.Message(desc.UserPokeID, desc.SuccessMessage);

                // The order here is: before-event while the old handler is still registered,
                // remove the old handler, change the ability, then add a handler for the same
                // unit.
                _eventLauncher.Event_ChangeTokuseiBefore(desc.TargetPokeID, before_tok, desc.TokuseiID);

                _serverCommandPutter.RemoveTokuseiHandler(unit.GetID());

                // Operation
                _serverCommandPutter.ChangeTokusei(desc.TargetPokeID, desc.TokuseiID);
                {
                    BattleEngine.Section.SectionUtil.AddTokuseiHandler(_serverCommandPutter, _eventLauncher, unit);
                }

                // The target's window is closed here, separately from the user's window handled
                // below.
                _serverCommandPutter.TokWinOut(desc.TargetPokeID);

                if (before_tok != desc.TokuseiID)
                {
                    // The after-event fires only when the ability number actually differs.
                    _eventLauncher.Event_ChangeTokuseiAfter(desc.TargetPokeID);
                }

                result.IsChanged = true;
            }
            else
            {
                // A vetoed change issues no commands for the target; only the failure hook runs.
                _eventLauncher.Event_TokuseiChangeFailed(desc.TargetPokeID, desc.TokuseiID, desc.Cause);
            }

            if (desc.IsDisplayTokuseiWindow)
            {
                _serverCommandPutter.TokWinOut(desc.UserPokeID);
            }

            if (is_changeable)
            {
                // Item reactions to the new ability run last, after every window has closed, and
                // only when the change was allowed.
                this.AfterTokuseiChanged_Item_Execute(unit, before_tok, desc.TokuseiID);
            }

            return result;
        }

        /// <summary>
        /// 特性スワップ
        /// </summary>
        /// <param name="desc"></param>
        public SkillSwapResult ExecuteSkillSwap(SkillSwapDescription desc)
        {
            // The result is returned without any field set, on both failure and success.
            var result = new SkillSwapResult();

            var user = desc.Attacker;
            // Only the first entry in Targets takes part in the swap.
            var target = desc.Targets.Get(0);
            // Both abilities are read once, before the fail check, and reused for the events and
            // the swap itself.
            var user_tok = user.GetTokuseiNo();
            var target_tok = target.GetTokuseiNo();
            // The fail message is optional; a failed swap issues no other command.
            if (this.SkillSwap_CheckFail(user, target, desc.Cause))
            {
                if (desc.NeedFailMessageDisplay)
                {
                    _serverCommandPutter.MessageWazaFailed(user.GetID());
                }

                return result;
            }

            var attacker_id = user.GetID();
            var target_id = target.GetID();

            // WazaEffectParams is enabled only after the fail check has passed.
            this.GetActionSharedData().WazaEffectParams.SetEnable();

            // The swap animation plays only when the two units aren't friends; allies still get
            // the message and the swap.
            if (!this.CheckFriendPoke(attacker_id, target_id))
            {
                _serverCommandPutter.ActSkillSwap(attacker_id, target_id, user_tok, target_tok);
            }

            _serverCommandPutter.MessageSet(user.GetID(), user, BattleMessageId.SkillSwap);

            // 特性変更直前イベント呼出し
            _eventLauncher.Event_ChangeTokuseiBefore((byte)attacker_id, user_tok, target_tok);
            // Each unit's before-event gets its own old ability and the one it is about to
            // receive, and both fire before OpSkillSwap.
            _eventLauncher.Event_ChangeTokuseiBefore((byte)target_id, target_tok, user_tok);

            // OpSkillSwap gives target_tok to the attacker and user_tok to the target. The ability
            // handlers are then swapped between the two units rather than removed and added again.
            _serverCommandPutter.OpSkillSwap(attacker_id, target_id, target_tok, user_tok);
            _serverCommandPutter.SwapTokuseiHandler(attacker_id, target_id);

            // After-events run for both units first, then the item checks for both, each with its
            // own old and new ability.
            this.AfterTokuseiChanged_Event_Execute(user);
            this.AfterTokuseiChanged_Event_Execute(target);
            this.AfterTokuseiChanged_Item_Execute(user, user_tok, target_tok);
            this.AfterTokuseiChanged_Item_Execute(target, target_tok, user_tok);

            return result;
        }

        /// <summary>
        /// 特性スワップ失敗条件
        /// </summary>
        /// <param name="attacker"></param>
        /// <param name="target"></param>
        /// <param name="cause"></param>
        /// <returns></returns>
        private bool SkillSwap_CheckFail(BattleEngine.Daldedor.Unit.BattleUnit attacker, BattleEngine.Daldedor.Unit.BattleUnit target, BattleEngine.Core.Types.AbilityChangeCause cause)
        {
            var user_tok = attacker.GetTokuseiNo();
            var target_tok = target.GetTokuseiNo();
            // The swap fails if either ability is on the skill-swap fail list, or if either unit
            // isn't on the field.
            var is_fail_tok = (TokuseiDataSystem.CheckSkillSwapFailTokusei(user_tok)
                || TokuseiDataSystem.CheckSkillSwapFailTokusei(target_tok));
            var is_exist_attacker = this.GetPosPoke().IsExist(attacker.GetID());
            var is_exist_target = this.GetPosPoke().IsExist(target.GetID());

            if (is_fail_tok || !is_exist_attacker || !is_exist_target)
            {
                return true;
            }

            // Only the target receiving the user's ability is put to the event hook; the attacker
            // receiving the target's ability isn't checked.
            if (!_eventLauncher.Event_CheckTokuseiChangeEnable(target.GetID(), user_tok, cause))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// イベント由来アイテムセット
        /// </summary>
        /// <param name="desc"></param>
        public FromEventSetItemResult ExecuteFromEventSetItem(FromEventSetItemDescription desc)
        {
            var ret = new BattleEngine.Section.FromEventSetItemResult();
            // IsSucceeded stays false only on the set-check failure below; every other path
            // reaches success.
            ret.IsSucceeded = false;
            // ターゲット取得
            var target = this.GetUnitParam(desc.TargetPokeID);

            // 持ち主がポケモンの場合
            if(desc.UserPokeID != desc.TargetPokeID)
            {
                // 失敗チェック イベントコール
                var is_fail = _eventLauncher.Event_CheckItemSet(target, desc.ItemID);
                // The set check runs only when user and target differ, so giving an item to
                // oneself skips it. A failure fires Event_ItemSetFailed and returns before any
                // window or message.
                if(is_fail)
                {
                    // 失敗
                    _eventLauncher.Event_ItemSetFailed(target);
                    return ret;
                }

            }

            // 特性ウィンドウイン
            if (desc.IsDisplayTokuseiWindow)
            {
                _serverCommandPutter.TokWinIn(desc.UserPokeID);
            }

            // The previous item is read before ChangeItem_Execute replaces it, and is used only by
            // the after-equip event.
            var beforeItem = target.GetItem();

            // メッセージ
            _serverCommandPutter.Message(desc.UserPokeID, desc.SuccessMessage);

            // 消費アイテムクリア
            if(desc.IsClearConsume == true)
            {
                // The target's consumed-item record is cleared before the change, when asked.
                _serverCommandPutter.ClearConsumedItem(desc.TargetPokeID);
            }

            // operation
            this.ChangeItem_Execute(target, desc.ItemID, desc.IsConsumeItem);

            // other
            if (desc.ItemID == 0 && desc.IsCallConsumedEvent)
            {
                // Item ID 0 stands for no item, here and in the checks below. When the item is
                // being removed and IsCallConsumedEvent is set, the after-equip event gets the
                // previous item with the flag true.
                _eventLauncher.Event_AfterItemEquip(target, beforeItem, true);
            }

            // 特性ウィンドウアウト
            if (desc.IsDisplayTokuseiWindow)
            {
                _serverCommandPutter.TokWinOut(desc.UserPokeID);
            }

            // 消費アイテムクリア
            if (desc.IsClearConsumeOtherPoke == true)
            {
                // This clears the record of the poke named by ClearConsumePokeID, which can be a
                // different poke from the target.
                _serverCommandPutter.ClearConsumedItem(desc.ClearConsumePokeID);
            }

            // A Full reaction check runs on the target once the whole sequence is done.
            this.CheckItemReaction_Execute(target.GetID(), ItemReactionBit.Full);

            ret.IsSucceeded = true;

            return ret;

        }

        /// <summary>
        /// イベント由来アイテム入替
        /// </summary>
        /// <param name="desc"></param>
        public FromEventSwapItemResult ExecuteFromEventSwapItem(FromEventSwapItemDescription desc)
        {
            var ret = new BattleEngine.Section.FromEventSwapItemResult();
            ret.IsSucceeded = false;
            // ターゲット取得
            var TargetPoke = this.GetUnitParam(desc.TargetPokeID);
            var UserPoke = this.GetUnitParam(desc.UserPokeID);


            // Both items are read before either is changed, so the swap uses the original pair.
            var UserItem = UserPoke.GetItem();
            var TargetItem = TargetPoke.GetItem();

            // 失敗チェック イベントコール
            var is_fail = _eventLauncher.Event_CheckItemSet(TargetPoke, UserItem);
            // Only the target's acceptance of the user's item is checked; the user receiving the
            // target's item isn't.
            if (is_fail)
            {
                // 失敗
                _eventLauncher.Event_ItemSetFailed(TargetPoke);
                return ret;
            }

            // 特性ウィンドウイン
            if (desc.IsDisplayTokuseiWindow)
            {
                _serverCommandPutter.TokWinIn(UserPoke);
            }

            // メッセージ
            _serverCommandPutter.Message(desc.UserPokeID, desc.SuccessMessage1);
            // The three messages are always sent in order, each credited to the user.
            _serverCommandPutter.Message(desc.UserPokeID, desc.SuccessMessage2);
            _serverCommandPutter.Message(desc.UserPokeID, desc.SuccessMessage3);

            // 特性ウィンドウアウト
            if (desc.IsDisplayTokuseiWindow)
            {
                _serverCommandPutter.TokWinOut(UserPoke);
            }

            // The swap record is written before the operation, with the items as they were before
            // the swap.
            _serverCommandPutter.ItemSwapRecord(desc.UserPokeID, desc.TargetPokeID, UserItem, TargetItem);

            // operation
            this.ChangeItem_Execute(UserPoke, TargetItem, false);
            // Both changes pass false for consumption, so the swap isn't treated as using up
            // either item.
            this.ChangeItem_Execute(TargetPoke, UserItem, false);

            // General reaction checks run for both units only after both items have moved.
            this.CheckItemReaction_Execute(UserPoke.GetID(), ItemReactionBit.General);
            this.CheckItemReaction_Execute(TargetPoke.GetID(), ItemReactionBit.General);

            if (desc.IsIncRecordCount_StealItemFromWildPoke)
            {
                // This is passed the target's original item, the one the user just took.
                this.SwapItem_IncRecordStealItemFromWildPoke(desc.TargetPokeID, TargetItem);
            }

            ret.IsSucceeded = true;

            return ret;

        }


        /// <summary>
        /// アイテム入替：相手から奪い取ったアイテムの統計情報を記録
        /// </summary>
        /// <param name="targetPokeID"></param>
        /// <param name="targetItem"></param>
        private void SwapItem_IncRecordStealItemFromWildPoke(uint targetPokeID, ushort targetItem)
        {
            // アイテムが持っていない場合は何もしない
            if (targetItem == 0)
            {
                // Nothing was taken, so there's nothing to count.
                return;
            }

            // 野生戦以外の場合は何もせずに終わる
            if (this.GetCompetitor() != BattleCompetitor.Wild)
            {
                // The record is kept only in wild battles.
                return;
            }

            // ターゲットポケモンが含まれるプレイヤークライアントIDを求める
            var target_poke_client_id = this.PokeIDtoClientID(targetPokeID);

            // 敵対プレイヤーと目される場合、記録する
            if (target_poke_client_id == 1)
            {
                // Only a target on client 1 is counted; e.g. in a wild battle, taking an item from
                // a poke on client 1 adds one to the record, while a target on any other client
                // adds nothing.
                _mainModule.IncrementStealItemRecord();
            }
        }

        /// <summary>
        /// アイテム反応チェック
        /// </summary>
        /// <param name="desc"></param>
        /// <returns></returns>
        public CheckItemReactionResult ExecuteCheckItemReaction(CheckItemReactionDescription desc)
        {
            // The result carries no data; the work happens through the event.
            var result = new CheckItemReactionResult();

            var unit = this.GetUnitParam(desc.PokeID);

            // A unit with no item raises no reaction event.
            if (unit.GetItem() == 0)
            {
                return result;
            }

            // ReactionType is cast straight to ItemReactionBit, so the caller chooses which
            // reaction bits are checked.
            _eventLauncher.Event_CheckItemReaction(unit, (ItemReactionBit)(desc.ReactionType));

            return result;
        }

        /// <summary>
        /// 所持アイテム発動
        /// </summary>
        /// <param name="desc"></param>
        /// <returns></returns>
        public UseItemEquipResult ExecuteUseItemEquip(UseItemEquipDescription desc)
        {
            var result = new UseItemEquipResult();

            // IsUsed is whatever UseItemEquip_Execute reports for the user with the two flags
            // passed through.
            result.IsUsed = this.UseItemEquip_Execute(desc.UserPokeID, desc.IsSkipHPFull, desc.IsUseDead);

            return result;
        }

        /// <summary>
        /// イベント由来消費アイテム
        /// </summary>
        /// <param name="desc"></param>
        public FromEventConsumeItemResult ExecuteFromEventConsumeItem(FromEventConsumeItemDescription desc)
        {
            var result = new FromEventConsumeItemResult();

            var user = GetUnitParam(desc.UserPokeID);
            // The item is read before it's cleared, so the lost-item message and the after-equip
            // step still know what it was.
            var itemID = user.GetItem();

            if (!desc.IsUseActionDisable)
            {
                // The use action plays unless the description disables it.
                _serverCommandPutter.UseItemAct(user);
            }

            if (desc.SuccessMessage.IsEnable())
            {
                _serverCommandPutter.Message(desc.UserPokeID, desc.SuccessMessage);
            }

            // The item is replaced with 0 and marked as consumed.
            this.ChangeItem_Execute(user, (ushort)0, true);

            // The ItemLost message appears only in battles where IsPokeItemConsumeBattle is true,
            // and carries the old item ID.
            if (_mainModule.IsPokeItemConsumeBattle())
            {
                _serverCommandPutter.MessageStd(user.GetID(), BattleMessageId.ItemLost, (int)itemID);
            }

            // The after-equip step gets the old item; its last flag is true unless
            // IsKinomiCheckDisable is set.
            this.AfterItemEquip_Execute(user, itemID, !desc.IsKinomiCheckDisable);

            return result;
        }


        /// <summary>
        /// コマンド：アイテム使用
        /// </summary>
        /// <param name="unit"></param>
        /// <param name="itemID"></param>
        /// <param name="actParam"></param>
        /// <param name="targetPokeID"></param>
        private bool UseItem_Execute(BattleEngine.Daldedor.Unit.BattleUnit unit, ushort itemID, byte actParam, uint targetPokeID)
        {
            // The return value is true only through the capture path below, and then only if
            // experience was granted.
            var result = false;

            // UseItemCore_Execute receives this context, and the capture steps below read
            // TargetPos from it.
            var capContext = new PokeCapturedContext();

            this.UseItemCore_Execute(out TrainerItemResult useResult, out var isConsumed, out var isUsedBall, unit, itemID, actParam, targetPokeID, capContext);

            // アイテムの消去
            if (isConsumed)
            {
                var clientID = this.PokeIDtoClientID(unit.GetID());
                // A consumed item is taken from the stock of the client that owns the using unit.
                _mainModule.DecrementPlayerItem(clientID, itemID);
            }

            // ボール使用回数カウント
            if (isUsedBall)
            {
                // Every ball use is counted, whether or not it captured.
                _mainModule.IncrementRecordBallThrowCount();
            }

            // 捕獲
            switch (useResult)
            {
                // A capture grants experience first, then issues the capture commands.
                case BattleEngine.Core.Types.TrainerItemResult.Captured:
                    {
                        var clientID = this.PokeIDtoClientID(unit.GetID());
                        result = this.UseItem_ExpGetByCaptured(clientID, capContext.TargetPos);
                        this.UseItem_PutCapturedCommand(capContext);
                        break;
                    }

                case BattleEngine.Core.Types.TrainerItemResult.Escape:
                    {
                        // The escape interrupt is requested only when EscapeCore_Execute reports
                        // success.
                        var ret = this.UseItem_Escape(unit);

                        if (ret)
                        {
                            _sharedData.GetInterruptAccessor().Request(InterruptCode.QuitEscape);
                        }
                        break;
                    }

                case BattleEngine.Core.Types.TrainerItemResult.Normal:
                    {
                        // A ball that didn't capture, in a wild battle, is handed to
                        // SetTamaHiroiData with its item ID.
                        if (isUsedBall)
                        {
                            if (this.GetCompetitor() == BattleEngine.Core.Types.BattleCompetitor.Wild)
                            {
                                _battleEnv.SetTamaHiroiData(itemID);
                            }
                        }

                        break;
                    }
            }

            return result;
        }


        /// <summary>
        /// 捕獲時の経験値取得
        /// </summary>
        /// <param name="userClientID"></param>
        /// <param name="capturedPos"></param>
        /// <returns></returns>
        private bool UseItem_ExpGetByCaptured(byte userClientID, BattleEngine.Core.Types.PokePosition capturedPos)
        {
            // Experience is skipped when the experience sequence is off, when there's no capture
            // position, or when the user isn't the player's client.
            if (!_mainModule.IsExpSeqEnable()
                || capturedPos == BattleEngine.Core.Types.PokePosition.Null
                || userClientID != _mainModule.GetPlayerClientID())
            {
                return false;
            }

            var party = this.GetPokeParty(userClientID);
            // Depending on where the capture happened, the unit or the party can be null, and then
            // no experience is given.
            var target = this.GetUnitParam(capturedPos);

            // 捕獲したポケモンの場所によっては参照できない
            if (target != null && party != null)
            {
                // 捕獲した場所のポケモンをこっちに向ける
                this.UseItem_PutFurimukiCommand(userClientID);

                // CalcExp fills the container, and GetExp_Execute then applies it to the party and
                // decides the return value.
                var result = new ExpCalcContainer();
                ExpCalculator.CalcExp(result, _mainModule, _battleEnv, party, target);

                return GetExp_Execute(party, result);
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// フリムキコマンドを打っていく
        /// </summary>
        /// <param name="playerClientID"></param>
        private void UseItem_PutFurimukiCommand(byte playerClientID)
        {
            // Each front position of the player's client is checked in turn.
            var pos_count = this.GetBattleEnvUtil().GetClientFrontPosCount(playerClientID);

            for (byte pos_index = 0; pos_index < pos_count; ++pos_index)
            {
                var pos = this.GetBattleEnvUtil().GetClientPokePos(playerClientID, pos_index);
                // An empty position yields a null unit, which the lambda ignores.
                var filter = (BattleEngine.Daldedor.Unit.BattleUnit unit) =>
                {
                    if (unit == null)
                    {
                        return;
                    }

                    var clientID = this.PokeIDtoClientID(unit.GetID());

                    // The turn-around effect needs a unit of the player's client with friendship
                    // of at least 150; e.g. 149 gives no effect and 150 gives one.
                    if (clientID == playerClientID && this.GetFriendship(unit) >= 150)
                    {
                        // ふりむき
                        var pokeid = unit.GetID();

                        this._serverCommandPutter.ActFriendshipEffect(pokeid, FriendshipEffect.TurnAround);
                    }
                };

                filter(this.GetUnitParam(pos));
            }
        }

        /// <summary>
        /// 捕獲情報が入っていたらコマンド発行
        /// </summary>
        /// <param name="context"></param>
        private void UseItem_PutCapturedCommand(PokeCapturedContext context)
        {
            // Without a capture position, no capture command is issued.
            if (context.TargetPos != BattleEngine.Core.Types.PokePosition.Null)
            {
                var target = this.GetUnitParam(context.TargetPos);

                if (target != null)
                {
                    // The Captured perm flag is set before the two capture commands, which both
                    // get the same context.
                    this._serverCommandPutter.SetPermFlag(target, BattleEngine.Daldedor.Unit.PermFlag.Captured);
                    this._serverCommandPutter.BallThrowAfterCaptured(context);
                    this._serverCommandPutter.ActBallThrowAfterCaptured(context);
                }
            }
        }

        /// <summary>
        /// 逃走アイテム利用　バトル中に反映
        /// </summary>
        /// <param name="escapeUnit"></param>
        /// <returns></returns>
        private bool UseItem_Escape(BattleEngine.Daldedor.Unit.BattleUnit escapeUnit)
        {
            // Escape is handed to EscapeCore_Execute with fixed flags true and false.
            return this.EscapeCore_Execute(escapeUnit, true, false);
        }

        /// <summary>
        /// アイテム使用コア処理
        /// </summary>
        /// <param name="useResult"></param>
        /// <param name="isConsumed"></param>
        /// <param name="isUsedBall"></param>
        /// <param name="unit"></param>
        /// <param name="itemID"></param>
        /// <param name="actParam"></param>
        /// <param name="targetPokeID"></param>
        /// <param name="capContext"></param>
        private void UseItemCore_Execute(out BattleEngine.Core.Types.TrainerItemResult useResult, out bool isConsumed, out bool isUsedBall, BattleEngine.Daldedor.Unit.BattleUnit unit, ushort itemID, byte actParam, uint targetPokeID, PokeCapturedContext capContext)
        {
            // 初期化
            useResult = BattleEngine.Core.Types.TrainerItemResult.Normal;
            // These defaults hold on every path that doesn't override them, so an item that does
            // nothing is reported as Normal and not consumed.
            isConsumed = false;
            isUsedBall = false;

            var useClientID = this.PokeIDtoClientID(unit.GetID());
            // The target's area and position are worked out up front for the CanUseItem check.
            this.UseItemCore_GetTargetInfo(out var targetArea, out var targetPos, targetPokeID);

            // A target ID of 0 means no target poke, and then none of the table handlers below can
            // run.
            var targetPoke = (targetPokeID != 0) ? this.GetUnitParam(targetPokeID) : null;

            // The use message is always shown first, before the branch picks what the item does.
            this._serverCommandPutter.MessageStd(unit.GetID(), BattleMessageId.UseItemSelf, useClientID, itemID);

            // This item ID shows only the no-effect message and is neither consumed nor counted.
            if (itemID == 846)
            {
                this._serverCommandPutter.MessageStd(unit.GetID(), BattleMessageId.UseItemNoEffect);
            }
            else if (ItemDataSystem.IsBall(itemID))
            {
                // 捕獲
                this.UseItemCore_UseBall(unit, targetPoke, itemID, out var isConsumedItem, out var isCaptured, capContext);

                // Balls are checked before every other item kind, and isUsedBall is set for any
                // ball.
                useResult = isCaptured ? TrainerItemResult.Captured : TrainerItemResult.Normal;
                isConsumed = isConsumedItem;
                isUsedBall = true;
            }
            else if (ItemDataSystem.GetParam(itemID, ItemParamId.BFunc) == 3)
            {
                // 逃走
                if (UseItemCore_CanUseEscapeItem())
                {
                    // An item whose BFunc param is 3 takes the escape branch and counts as
                    // consumed.
                    useResult = TrainerItemResult.Escape;
                    isConsumed = true;
                }
                else
                {
                    this._serverCommandPutter.MessageStd(unit.GetID(), BattleMessageId.UseItemNoEffect);
                }
            }
            else if (!UseItemCore_CanUseItem(itemID, targetArea, targetPos))
            {
                // 使うことが出来ないイベント
                this._serverCommandPutter.MessageStd(unit.GetID(), BattleMessageId.ItemNoEffPos);
            }
            else
            {
                // 回復アイテム有無
                if (ItemDataSystem.GetParam(itemID, ItemParamId.BFunc) == 2)
                {
                    // Items whose BFunc param is 2 add to the recover-item record before the
                    // effects run, whether or not any effect takes hold.
                    _mainModule.IncrementRecordRecoverItemCount();
                }

                var itemUsed = false;

                // Every table entry with a non-zero param for this item runs its handler against
                // targetPoke. The item counts as used if at least one handler returns true, and
                // later entries still run after a success.
                foreach (var entry in s_itemEffectTable)
                {
                    var arg = ItemDataSystem.GetParam(itemID, entry.ParamId);

                    if (arg != 0 && targetPoke != null)
                    {
                        if (entry.Handler(this, targetPoke, itemID, arg, actParam, unit))
                        {
                            itemUsed = true;
                        }
                    }
                }

                if (itemUsed)
                {
                    // A used item is consumed and passed to CalcNatsukiItemUse along with the
                    // target.
                    isConsumed = true;

                    _mainModule.CalcNatsukiItemUse(targetPoke, itemID);
                }
                else
                {
                    this._serverCommandPutter.MessageStd(unit.GetID(), BattleMessageId.UseItemNoEffect);
                }
            }
        }

        /// <summary>
        /// ターゲット位置情報から対象を判定する
        /// </summary>
        /// <param name="targetArea"></param>
        /// <param name="targetPos"></param>
        /// <param name="targetPokeID"></param>
        private void UseItemCore_GetTargetInfo(out byte targetArea, out BattleEngine.Core.Types.PokePosition targetPos, uint targetPokeID)
        {
            // These defaults stay when there's no target ID or no party for the target's client.
            targetArea = 0;
            targetPos = BattleEngine.Core.Types.PokePosition.Null;

            if (targetPokeID != 0)
            {
                var clientID = this.PokeIDtoClientID(targetPokeID);
                var party = this.GetPokeParty(clientID);

                if (party != null)
                {
                    var memberIndex = party.GetMemberIndex((byte)targetPokeID);
                    var posCount = this.GetBattleEnvUtil().GetClientFrontPosCount(clientID);

                    targetPos = this.GetPokePos(targetPokeID);
                    // Area is 0 when the member index is below the client's front position count,
                    // and 2 otherwise; e.g. with 2 front positions, index 1 gives 0 and index 3
                    // gives 2.
                    targetArea = (memberIndex < posCount) ? (byte)0 : (byte)2;
                }
            }
        }

        /// <summary>
        /// 逃走アイテムを使用できるかどうかの判定
        /// </summary>
        /// <returns></returns>
        private static bool UseItemCore_CanUseEscapeItem()
        {
            // It returns true with no checks, so escape items always take the escape path.
            return true;
        }

        /// <summary>
        /// 使用条件判定
        /// </summary>
        /// <param name="itemID"></param>
        /// <param name="targetArea"></param>
        /// <param name="targetPos"></param>
        /// <returns></returns>
        private static bool UseItemCore_CanUseItem(ushort itemID, byte targetArea, BattleEngine.Core.Types.PokePosition targetPos)
        {
            // A target in area 0 with a real position passes at once.
            if (targetArea == 0 && targetPos != BattleEngine.Core.Types.PokePosition.Null)
            {
                return true;
            }

            // Otherwise the item passes if any effect it carries has Range 0, or has Range 1 while
            // the target is in an area below 2 with a valid position; e.g. a target in area 2
            // passes only through a Range 0 effect.
            foreach (var entry in s_itemEffectTable)
            {
                if (ItemDataSystem.GetParam(itemID, entry.ParamId) != 0)
                {
                    var r = entry.Range;

                    if (r == 0) return true;
                    if (r == 1 && targetArea < 2 && targetPos != BattleEngine.Core.Types.PokePosition.Null) return true;
                }
            }

            // With no matching effect the caller shows ItemNoEffPos.
            return false;
        }

        /// <summary>
        /// モンスターボール系利用
        /// </summary>
        /// <param name="userPoke"></param>
        /// <param name="inTargetPoke"></param>
        /// <param name="itemID"></param>
        /// <param name="isUsed"></param>
        /// <param name="isCaptured"></param>
        /// <param name="capContext"></param>
        private void UseItemCore_UseBall(BattleEngine.Daldedor.Unit.BattleUnit userPoke, BattleEngine.Daldedor.Unit.BattleUnit inTargetPoke, ushort itemID, out bool isUsed, out bool isCaptured, PokeCapturedContext capContext)
        {
            // 初期化
            isUsed = false;
            isCaptured = false;

            // ボールを使用
            isUsed = true;
        }

        /// <summary>
        /// Each status-cure wrapper passes a fixed condition to ItemEff_CommonCure.
        /// </summary>
        private bool ItemEff_SleepRcv(BattleEngine.Daldedor.Unit.BattleUnit target) => ItemEff_CommonCure(target, WazaSick.Sleep);
        private bool ItemEff_PoisonRcv(BattleEngine.Daldedor.Unit.BattleUnit target) => ItemEff_CommonCure(target, WazaSick.Poison);
        private bool ItemEff_YakedoRcv(BattleEngine.Daldedor.Unit.BattleUnit target) => ItemEff_CommonCure(target, WazaSick.Burn);
        private bool ItemEff_KooriRcv(BattleEngine.Daldedor.Unit.BattleUnit target) => ItemEff_CommonCure(target, WazaSick.Freeze);
        private bool ItemEff_MahiRcv(BattleEngine.Daldedor.Unit.BattleUnit target) => ItemEff_CommonCure(target, WazaSick.Paralysis);
        private bool ItemEff_KonranRcv(BattleEngine.Daldedor.Unit.BattleUnit target) => ItemEff_CommonCure(target, WazaSick.Confusion);
        private bool ItemEff_MeromeroRcv(BattleEngine.Daldedor.Unit.BattleUnit target) => ItemEff_CommonCure(target, WazaSick.Infatuation);
        private bool ItemEff_CommonCure(BattleEngine.Daldedor.Unit.BattleUnit target, WazaSick sickID)
        {
            // A cure counts only when the unit is alive and actually has the condition.
            if (!target.IsDead()
                && target.CheckSick(sickID))
            {
                // The cure is issued with the standard message enabled.
                ItemCmd_CureSick(target, sickID, true);
                return true;
            }
            return false;
        }

        private void ItemCmd_CureSick(BattleEngine.Daldedor.Unit.BattleUnit target, WazaSick sickID, bool stdMsg)
        {
            var id = target.GetID();
            // A one-target cure is built for this unit. The condition is cast through byte into
            // the extended enum that CureSickDescription expects.
            var desc = new BattleEngine.Section.CureSickDescription
            {
                PokeID = (byte)id,
                TargetPokeCount = 1,
                Sick = (BattleEngine.Core.Types.WazaSickExtended)(byte)sickID,
                IsStandardMessageDisable = !stdMsg
            };
            desc.TargetPokeID[0] = (byte)id;
            ExecuteCureSick(desc);
        }

        private bool ItemEff_EffectGuard(BattleEngine.Daldedor.Unit.BattleUnit target)
        {
            var side = this.GetPokeSide(target.GetID());
            // The side effect lasts five turns and records a cause ID of 0.
            var cont = BattleEngine.Daldedor.Status.SickCont.MakeTurn(0, 5);
            // The handler and the message are added only when SideEffectAdd succeeds; otherwise
            // the item has no effect here.
            if (_serverCommandPutter.SideEffectAdd(side, BattleEngine.Field.BtlSideEffect.Mist, cont))
            {
                _serverCommandPutter.AddSideHandler(side, BattleEngine.Field.BtlSideEffect.Mist, cont);

                var desc = new BattleEngine.Section.FromEventMessageDescription();
                desc.PokeID = 0;
                desc.Message.Setup(BattleStringType.Std, BattleMessageId.SiroiKiri);
                desc.Message.AddArg((byte)side);

                ExecuteFromEventMessage(desc);
                return true;
            }
            return false;
        }

        private bool ItemEff_Relive(BattleEngine.Daldedor.Unit.BattleUnit target, ushort itemID, BattleEngine.Daldedor.Unit.BattleUnit userPoke)
        {
            // Revival only applies to a dead unit; a living one makes this handler return false.
            if (!target.IsDead())
                return false;

            var targetID = target.GetID();
            var recoverParam = ItemDataSystem.GetParam(itemID, ItemParamId.HpRcv);
            // The item's HpRcv param is turned into an HP amount against this target by
            // ResolveHpRecoverAmount.
            var recoverAmount = ResolveHpRecoverAmount(target, (int)recoverParam);

            // When there's no using unit, the revived unit is also credited as the user.
            var desc = new BattleEngine.Section.ReliveDescription
            {
                UserPokeID = (byte)(userPoke?.GetID() ?? targetID),
                PokeID = (byte)targetID,
                RecoverHP = (ushort)recoverAmount
            };
            desc.ReliveMessage.Setup(BattleStringType.Set, BattleMessageId.Relive);
            desc.ReliveMessage.AddArg((int)targetID);

            ExecuteRelive(desc);
            return true;
        }

        private bool ItemEff_Rank(BattleEngine.Daldedor.Unit.BattleUnit target, ushort itemID, int itemParam, BattleEngine.Core.Types.WazaRankEffect rankType)
        {
            var targetID = target.GetID();
            // A rank change needs the unit to be on the field and alive.
            if (this.GetPokePos(targetID) != BattleEngine.Core.Types.PokePosition.Null
                && !target.IsDead())
            {
                // The change is applied only when IsRankEffectValid accepts this amount for the
                // stat.
                if (target.IsRankEffectValid((BattleEngine.Daldedor.Unit.ValueID)rankType, itemParam))
                {
                    ItemCmd_RankEffect(target, rankType, itemParam);
                    return true;
                }
            }
            return false;
        }

        private void ItemCmd_RankEffect(BattleEngine.Daldedor.Unit.BattleUnit target, WazaRankEffect rankType, int volume)
        {
            var id = target.GetID();
            // The amount is narrowed to sbyte, and special fail messages are turned on for the one
            // target.
            var desc = new FromEventRankEffectDescription
            {
                PokeID = (byte)id,
                TargetPokeCount = 1,
                RankType = rankType,
                RankVolume = (sbyte)volume,
                IsSpFailMessageDisplay = true,
            };
            desc.TargetPokeID[0] = (byte)id;
            ExecuteFromEventRankEffect(desc);
        }

        private bool ItemEff_CriticalUp(BattleEngine.Daldedor.Unit.BattleUnit target, BattleEngine.Daldedor.Unit.BattleUnit userPoke)
        {
            // The flag is set only if it isn't already set; a second use on the same unit returns
            // false.
            if (!target.CONTFLAG_Get(BattleEngine.Daldedor.Unit.ContFlag.KiaiDame))
            {
                _serverCommandPutter.SetContFlag(target, BattleEngine.Daldedor.Unit.ContFlag.KiaiDame);
                _serverCommandPutter.MessageSet(userPoke.GetID(), BattleMessageId.KiaiDame, target.GetID());
                return true;
            }
            return false;
        }

        private bool ItemEff_PpRcv(BattleEngine.Daldedor.Unit.BattleUnit target, ushort itemID, byte actParam)
        {
            // actParam is the move slot; a slot at or beyond the move count means no effect.
            if (target.WAZA_GetCount_Org() <= actParam)
                return false;

            var targetID = target.GetID();
            var recoverPP = target.WAZA_GetPPShort_Org(actParam);
            var ppRcv = ItemDataSystem.GetParam(itemID, ItemParamId.PpRcv);
            // A param of 255 leaves the amount from WAZA_GetPPShort_Org as it is; any other value
            // caps it. E.g. a shortfall of 8 with param 10 gives 8, and with param 5 gives 5.
            if (ppRcv != 255)
            {
                if (ppRcv < recoverPP)
                    recoverPP = (byte)ppRcv;
            }

            // A zero amount issues no command and leaves the item unused.
            if (recoverPP > 0)
            {
                // The recovery is allowed on a dead unit, and the message names the unit and the
                // move in that slot.
                var desc = new FromEventRecoverPPDescription
                {
                    Volume = recoverPP,
                    PokeID = (byte)targetID,
                    WazaIdx = actParam,
                    IsDeadPokeEnable = true,
                };
                desc.SuccessMessage.Setup(BattleStringType.Set, BattleMessageId.PpRecover);
                desc.SuccessMessage.AddArg((int)targetID);
                desc.SuccessMessage.AddArg((ushort)target.WAZA_GetID_Org(actParam));
                ExecuteFromEventRecoverPP(desc);
                return true;
            }
            return false;
        }

        private bool ItemEff_AllPpRcv(BattleEngine.Daldedor.Unit.BattleUnit target, ushort itemID)
        {
            // The PpRcv param is narrowed to byte and applied to every move, with the flag true.
            var recoverVolume = (byte)ItemDataSystem.GetParam(itemID, ItemParamId.PpRcv);
            return ItemCmd_RecoverAllPP(target, recoverVolume, true);
        }
    }
}
