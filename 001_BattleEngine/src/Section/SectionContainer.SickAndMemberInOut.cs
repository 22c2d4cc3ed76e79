/*
 * Applies status conditions ("sick") to battle units, recovers HP, swaps held items, brings party
 * members onto the field and takes them off, and processes units that have fainted, expressing
 * each result as commands queued through _serverCommandPutter and handler events fired through
 * _eventLauncher. Several flows share helpers: AddSick_Core_Execute and SimpleDamage_Execute end
 * with CheckItemReaction_Execute, and both MemberOutCore_Execute and CheckPokeDead_Execute run
 * ClearPokeDependEffect_Execute to detach handlers and dependent effects. Order matters
 * throughout: MemberIn_Execute registers the incoming unit's handlers, and AfterMemberIn_Execute
 * later sorts the new arrivals by agility and fires its event phases in a fixed sequence. Death
 * handling keeps state in the battle environment's dead record and in _sharedData, so a second
 * death check for the same unit does nothing.
 */
using BattleEngine.Action;
using BattleEngine.BattleEnv;
using BattleEngine.Core.Types;
using BattleEngine.Event;
using BattleEngine.Daldedor.Party;
using BattleEngine.Daldedor.Status;
using BattleEngine.Daldedor.Unit;
using BattleEngine.Recorder;
using BattleEngine.Rule;

namespace BattleEngine.Section
{
    // 実行部のコンテナ

    public partial class SectionContainer : ISectionExecutor
    {
        // -------------------------
        // 状態異常
        // -------------------------
        // 状態異常付加チェック失敗時処理
        private void AddSickCheckFail_PutFailMessage(uint atkPokeID, BattleUnit target, AddStatusFailCode failCode, WazaSick sick,
            StatusCause sickCause)
        {
            // An Already failure for PerishSong puts no per-target message and only sets the
            // round-up flag on the shared action data. Every other failure puts the failure
            // message and marks that a failure message was displayed.
            if (failCode == AddStatusFailCode.Already && sick == WazaSick.PerishSong)
            {
                // This branch queues no message at all, so showing any failure text for this case
                // is left to whichever code reads IsWazaFailMessageRoundUp.
                GetActionSharedData().IsWazaFailMessageRoundUp = true;
            }
            else
            {
                _serverCommandPutter.MessageAddSickFailed(atkPokeID, target, failCode, sick, sickCause);
                GetActionSharedData().IsWazaFailMessageDisplayed = true;
            }
        }

        // 状態異常付加実行
        private void AddSick_Core_Execute(BattleUnit attacker, BattleUnit target,
            WazaSick sick, SickCont sickCont,
            bool isEffectDisplay = true, bool isDefaultMessageDisplay = false,
            StrParam specialMessage = null, bool isItemReactionDisable = false)
        {
            // The AddSick command is queued first, so the effect, message, form change, fixed
            // event and item check that follow are all queued after it.
            _serverCommandPutter.AddSick(target, sick, sickCont);

            // Even with isEffectDisplay true, only the seven conditions handled in
            // AddSick_Core_PutEffect produce an effect; any other condition queues nothing here.
            if (isEffectDisplay) AddSick_Core_PutEffect(target, sick);

            // A default message takes precedence over specialMessage, and nothing is sent when
            // neither is requested.
            AddSick_Core_PutMessage(attacker, target, sick, sickCont, isDefaultMessageDisplay, specialMessage);

            // This is called for every condition, but it only acts when the condition is Freeze
            // and the target is DevNo.Sheimi in FormNo.SheimiSky.
            AddSick_Core_ChangeSheimiForm(attacker, sick, target);

            // The fixed event is fired after the message and any form change, so handlers reacting
            // to it see a target whose form has already been updated.
            AddSick_Core_SickFixedEvent(attacker, target, sick, sickCont);

            // The item check comes last and uses the Status reaction bit. It is skipped when the
            // caller disables it or, inside CheckItemReaction_Execute, when the target holds no
            // item.
            if (!isItemReactionDisable) CheckItemReaction_Execute(target.GetID(), ItemReactionBit.Status);
        }

        // 状態異常付加エフェクト表示
        private void AddSick_Core_PutEffect(BattleUnit target, WazaSick sick)
        {
            // There is no default case, so any condition other than these seven leaves the effect
            // stream untouched.
            switch (sick)
            {
                case WazaSick.Poison:
                    _serverCommandPutter.EffectByPos(target, BattleEffectNo.Doku);
                    break;

                case WazaSick.Burn:
                    _serverCommandPutter.EffectByPos(target, BattleEffectNo.Yakedo);
                    break;

                case WazaSick.Paralysis:
                    _serverCommandPutter.EffectByPos(target, BattleEffectNo.Mahi);
                    break;

                case WazaSick.Freeze:
                    _serverCommandPutter.EffectByPos(target, BattleEffectNo.Koori);
                    break;

                case WazaSick.Sleep:
                    _serverCommandPutter.EffectByPos(target, BattleEffectNo.Nemuri);
                    break;

                case WazaSick.Confusion:
                    _serverCommandPutter.EffectByPos(target, BattleEffectNo.Konran);
                    break;

                case WazaSick.Infatuation:
                    _serverCommandPutter.EffectByPos(target, BattleEffectNo.Meromero);
                    break;
            }
        }

        // 状態異常付加メッセージを送信する
        private void AddSick_Core_PutMessage(BattleUnit attacker, BattleUnit target, WazaSick sick,
            SickCont sickCont, bool isDefaultMessageDisplay, StrParam specialMessage)
        {
            // When isDefaultMessageDisplay is true, specialMessage is ignored even if it is
            // non-null.
            if (isDefaultMessageDisplay)
            {
                // A new StrParam is built for each call. If the condition has no default ID,
                // AddSick_Core_MakeDefaultMessage leaves it cleared and that cleared StrParam is
                // still passed to Message.
                var str = new StrParam();

                AddSick_Core_MakeDefaultMessage(str, target, sick, sickCont);

                // The message is queued under the attacker's ID, while the target's ID travels
                // inside the string arguments.
                _serverCommandPutter.Message(attacker.GetID(), str);
            }
            else if (specialMessage != null)
            {
                _serverCommandPutter.Message(attacker.GetID(), specialMessage);
            }
        }

        // 状態異常付加デフォルトメッセージ組み立て
        private static void AddSick_Core_MakeDefaultMessage(StrParam str, BattleUnit target, WazaSick sick,
            SickCont sickCont)
        {
            // Clearing first means a condition with no default ID leaves str empty instead of
            // keeping whatever the caller had put in it.
            str.Clear();

            var msgID = AddSick_Core_GetDefaultSickStrID(sick, sickCont);
            // A negative ID is the "no default message" result of
            // AddSick_Core_GetDefaultSickStrID, so only non-negative values reach the ushort cast
            // below.
            if (msgID < 0) return;

            str.Setup(BattleStringType.Set, (ushort)msgID);
            // The target's ID is always the first argument of every default message.
            str.AddArg(target.GetID());

            // When a default ID exists for Bind or Disable, sickCont.Param is appended as a second
            // argument after the target ID.
            if ((sick == WazaSick.Bind || sick == WazaSick.Disable))
            {
                // パラメーターを加える
                str.AddArg(sickCont.Param);
            }
        }

        // 状態異常付加デフォルトメッセージ文字列を返す
        private static int AddSick_Core_GetDefaultSickStrID(WazaSick sick,
            SickCont sickCont)
        {
            // Maps each condition to a fixed message ID. Poison is the only case that also depends
            // on sickCont, choosing between two IDs by IsToxic, and any condition not listed falls
            // through to -1.
            switch (sick)
            {
                case WazaSick.Burn:
                    return 86;
                case WazaSick.Paralysis:
                    return 92;
                case WazaSick.Freeze:
                    return 97;
                case WazaSick.Sleep:
                    return 103;
                case WazaSick.Confusion:
                    return 116;
                case WazaSick.Infatuation:
                    return 110;
                case WazaSick.Nightmare:
                    return 108;
                case WazaSick.Taunt:
                    return 189;
                case WazaSick.Torment:
                    return 192;
                case WazaSick.Yawn:
                    return 218;
                case WazaSick.LeechSeed:
                    return 202;
                case WazaSick.PierceImmunity:
                    return 124;
                case WazaSick.Ingrain:
                    return 241;
                case WazaSick.Embargo:
                    return 238;
                case WazaSick.Disable:
                    return 197;
                case WazaSick.HealBlock:
                    return 283;
                case WazaSick.Poison:
                    return sickCont.IsToxic ? 80 : 79;
            }
            // -1 signals that the condition has no default message.
            return -1;
        }

        // シェイミ_スカイ←→シェイミ専用処理
        private void AddSick_Core_ChangeSheimiForm(BattleUnit attacker, WazaSick sick, BattleUnit target)
        {
            // Only PokeParam units can change form, so any other BattleUnit passed in makes this
            // method do nothing.
            var poke = target as PokeParam;

            if (poke != null)
            {
                // When the condition matches, the unit reverts from FormNo.SheimiSky to
                // FormNo.None with the second argument false in both the local change and the
                // command.
                if (sick == WazaSick.Freeze && poke.GetDevNo() == DevNo.Sheimi &&
                    poke.GetFormNo() == FormNo.SheimiSky)
                {
                    // The sequence is: before-change event, remove the tokusei handler, change the
                    // form, queue the commands, re-register the handler, then queue the message.
                    // The handler is therefore re-registered only after the form has been changed.
                    _eventLauncher.Event_ChangePokeBefore(target);

                    _serverCommandPutter.RemoveTokuseiHandler(target.GetID());

                    // 姿を変える
                    poke.ChangeForm(FormNo.None, false);

                    // The form is changed on the local PokeParam as well as through a ChangeForm
                    // command, and ActChangeForm is queued after both.
                    _serverCommandPutter.ChangeForm(target.GetID(), FormNo.None, false);
                    _serverCommandPutter.ActChangeForm(target.GetID());

                    // ハンドラ登録
                    SectionUtil.AddTokuseiHandler(_serverCommandPutter, _eventLauncher, target);

                    // The form-change message is queued under the attacker's ID, even though it
                    // concerns the target.
                    _serverCommandPutter.MessageSet((uint)attacker.GetID(), target, BattleMessageId.ChangeForm);
                }
            }
        }

        // 状態異常付加確定時のイベント
        private void AddSick_Core_SickFixedEvent(BattleUnit attacker, BattleUnit target, WazaSick sick, SickCont sickCont)
        {
            // Conditions are dispatched three ways. Basic IDs are cast to PokeSick and fire
            // PokeSickFixed with sickCont. GastroAcid is handled locally. Every other condition
            // fires WazaSickFixed, which receives no sickCont.
            if (BattleCalcHelpers.IsBasicSickID(sick))
            {
                _eventLauncher.Event_PokeSickFixed(target, attacker, (PokeSick)sick, sickCont);
            }
            else if (sick == WazaSick.GastroAcid)
            {
                AddSick_Core_OnIekiFixed(target);
            }
            else
            {
                _eventLauncher.Event_WazaSickFixed(target, attacker, sick);
            }
        }

        // いえき確定時の処理
        private void AddSick_Core_OnIekiFixed(BattleUnit target)
        {
            // The tokusei is read here, after the AddSick command has already been queued for this
            // condition.
            var currentTokusei = target.GetTokuseiNo();

            // The tokusei is disabled unless it is already disabled by Kagakuhenkagasu. A unit
            // whose own tokusei is Kagakuhenkagasu is always disabled, whatever the other check
            // returns.
            if (currentTokusei == TokuseiNo.Kagakuhenkagasu || (!target.IsTokuseiDisabledByKagakuHenkaGas()))
            {
                TokuseiDisabled_Execute(target);
            }
        }

        // -------------------------
        // アイテムリアクション
        // -------------------------
        // アイテムリアクションチェック
        private void CheckItemReaction_Execute(uint pokeID, ItemReactionBit reactionType)
        {
            // GetUnitParam resolves the ID to a unit, and its result is used without a null check.
            var target = GetUnitParam(pokeID);
            // Item ID 0 means no held item, so callers can run this check freely on units that
            // hold nothing.
            if (target.GetItem() == 0) return;

            _eventLauncher.Event_CheckItemReaction(target, reactionType);
        }

        // -------------------------
        // HP回復
        // -------------------------

        // HP回復実行
        private bool RecoverHP_Execute(uint targetPokeID, ushort recoverHP,
            bool isSkipFailCheckSP = false,
            bool isDisplayFailMessage_HPFull = false,
            uint userPokeID = 0, bool isDisplayTokuseiWindow = false,
            bool isDisplayRecoverEffect = true,
            StrParam successMessage = null,
            ushort itemID = 0)
        {
            // ret becomes true only for HpRecoverFailCause.None, and that value is what the method
            // returns.
            var ret = false;

            var targetUnit = GetUnitParam(targetPokeID);

            // The outcome depends on the fail code. Full optionally shows the HP-full message and
            // returns false. Other returns false silently. HealBlock falls through with ret still
            // false, so the tokusei window can open and close but nothing is recovered. For
            // example, with HealBlock and isDisplayTokuseiWindow true, the method queues TokWinIn
            // then TokWinOut and returns false.
            var failCode = CheckRecoverHP_Execute(targetUnit, isSkipFailCheckSP);
            switch (failCode)
            {
                case HpRecoverFailCause.Full:
                    // HP満タンで回復できない
                    if (isDisplayFailMessage_HPFull)
                    {
                        // The HP-full message is the only output for Full. No tokusei window is
                        // shown because the method returns before reaching TokWinIn.
                        _serverCommandPutter.MessageSet(userPokeID, targetUnit, BattleMessageId.HPFull);
                    }
                    return false;
                case HpRecoverFailCause.Other:
                    return false;
                case HpRecoverFailCause.HealBlock:
                    break;
                case HpRecoverFailCause.None:
                    ret = true;
                    break;
            }

            // 特性ウィンドウ
            if (isDisplayTokuseiWindow) _serverCommandPutter.TokWinIn(userPokeID);

            // Recovery and its messages happen only when CheckRecoverHP_Execute reported no
            // failure.
            if (ret)
            {
                // 回復
                RecoverHP_Core(targetUnit, recoverHP, isDisplayRecoverEffect);

                // A success message is used only if it is non-null and not NoMsg. Otherwise a
                // non-zero itemID produces the generic item-recovery message with the target and
                // item IDs. If neither applies, the recovery is silent.
                if (successMessage != null && successMessage.GetStrType() != BattleStringType.NoMsg)
                {
                    // 成功メッセージを流す
                    _serverCommandPutter.Message(userPokeID, successMessage);
                }
                else if (itemID != 0)
                {
                    // アイテムによる回復のメッセージを流す
                    _serverCommandPutter.MessageSet(userPokeID, BattleMessageId.UseItem_RecoverHP, (int)targetPokeID,
                        (int)itemID);
                }
            }

            // 特性ウィンドウ
            if (isDisplayTokuseiWindow) _serverCommandPutter.TokWinOut(userPokeID);

            // The window opened by TokWinIn is closed before this return on every path that
            // reached it, including the HealBlock path.
            return ret;
        }

        // イベント経由で天候を取得
        private BattleWeather FromEvent_GetWeather_Execute(uint pokeID)
        {
            // The field-wide weather is always fetched first and serves as the default passed into
            // the local check.
            var ret = _eventLauncher.Event_GetWeather();

            // pokeID 0 means no particular unit, so the field-wide weather is returned unchanged.
            // Any other ID lets handlers replace it with a local weather for that unit.
            if (pokeID != 0)
            {
                ret = _eventLauncher.Event_CheckLocalWeather((byte)pokeID, ret);
            }

            return ret;
        }

        // 特性が無効になった場合の処理
        private void TokuseiDisabled_Execute(BattleUnit target)
        {
            // The disabled event is fired before the tokusei is read, so the Kintyoukan check
            // below sees the value as it stands after the event's handlers have run.
            _eventLauncher.Event_TokuseiDisabled(target);

            if (target.GetTokuseiNo() == TokuseiNo.Kintyoukan)
            {
                KintyoukanMoved_Execute(target);
            }
        }

        // きんちょうかんが外れた時の処理
        private void KintyoukanMoved_Execute(BattleUnit movedUnit)
        {
            // The moved unit's ID is the reference point for the friend check below; this method
            // is used both when Kintyoukan is disabled and when its holder leaves the field.
            var deadPokeID = movedUnit.GetID();

            // Every front unit on the field is visited, and null slots are skipped.
            var accessor = new FrontPokeAccessor(_battleEnv.GetBattleEnvUtil(), _battleEnv.GetPokeCon());
            while (accessor.GetNext(out var frontPoke))
            {
                if (frontPoke == null) continue;

                var targetPokeID = frontPoke.GetID();

                // 味方には発動しない
                if (CheckFriendPoke(deadPokeID, targetPokeID)) continue;

                // Each non-friend front unit gets a General item reaction check, and units with no
                // item are skipped inside CheckItemReaction_Execute.
                CheckItemReaction_Execute(targetPokeID, ItemReactionBit.General);
            }
        }

        // 素早さ優先度で並び替え
        private void SortByAgility_Execute(PokeSet targets)
        {
            // 最新の素早さを取る
            var count = targets.GetCount();
            // An empty set returns before any agility is calculated.
            if (count == 0) return;

            // Agility is calculated once per unit before sorting, and the array is kept in step
            // with the set's indices. Null entries keep 0, so they drift toward the end.
            var agilities = new ushort[5];
            for (uint i = 0; i < count; ++i)
            {
                var target = targets.Get(i);

                if (target != null)
                {
                    agilities[i] = _eventLauncher.Event_CalcAgility(target, true);
                }
            }

            // バブルソートで並び替え（要素が少ないのでバブルソート使う）
            for (uint i = 0; i < count; ++i)
            {
                // Each slot i is compared with every later slot j and swapped whenever j is
                // faster, which orders the set from fastest to slowest. For example, [50,80,80]
                // becomes [80,50,80] at (0,1), and the tie at (0,2) is a coin flip. At (1,2),
                // 50<80 swaps, giving [80,80,50].
                for (var j = i + 1; j < count; ++j)
                {
                    var left = agilities[i];
                    var right = agilities[j];

                    var doSwap = false;

                    // 左のほうが低い
                    if (left < right)
                    {
                        doSwap = true;
                    }
                    else if (left == right) // 同じなら抽選
                    {
                        // GetRand(2) returning non-zero swaps equal agilities, so tied units end
                        // up in random order each time the sort runs.
                        if (GetRand(2) != 0U)
                        {
                            doSwap = true;
                        }
                    }

                    if (doSwap)
                    {
                        // 交換
                        targets.Swap((byte)i, (byte)j);

                        // 素早さ情報も交換
                        // ReSharper disable once SwapViaDeconstruction
                        var temp = agilities[i];
                        // The agility values are swapped together with the set entries; otherwise
                        // later comparisons would read the speed of a unit that had moved
                        // elsewhere.
                        agilities[i] = agilities[j];
                        agilities[j] = temp;
                    }
                }
            }
        }

        // 指定対象のとくせいイベントを呼び出し
        private void AfterTokuseiChanged_Event_Execute(BattleUnit unit)
        {
            // The event takes a byte ID, so the unit's ID is narrowed when passed on.
            var pokeID = unit.GetID();

            // とくせいイベントを呼ぶ
            _eventLauncher.Event_ChangeTokuseiAfter((byte)pokeID);
        }

        // とくせい変更後のアイテム反応チェック
        private void AfterTokuseiChanged_Item_Execute(BattleUnit unit,
            TokuseiNo prevTokusei, TokuseiNo nextTokusei)
        {
            // いえき状態なら何もしない
            if (unit.CheckSick(WazaSick.GastroAcid)) return;

            // ぶきようが外れた、またはくいしんぼうになった場合は、アイテム反応をチェックする
            if (prevTokusei == TokuseiNo.Bukiyou || nextTokusei == TokuseiNo.Kuisinbou)
                CheckItemReaction_Execute(unit.GetID(), ItemReactionBit.General);

            // きんちょうかん
            if (prevTokusei == TokuseiNo.Kintyoukan)
                KintyoukanMoved_Execute(unit);
        }

        // アイテム交換実行
        private void ChangeItem_Execute(BattleUnit unit, ushort nextItemID, bool isPrevItemConsumed)
        {
            // 前アイテムを保存する
            var prevItemID = unit.GetItem();

            // アイテムセットは空でも行う
            var hasItem = nextItemID != 0;

            // アイテムセット確定前イベント
            _eventLauncher.Event_ItemSetDecide(unit, nextItemID);

            // アイテムが無くなる場合はフラグを立てる
            if (!hasItem) _serverCommandPutter.SetContFlag(unit, ContFlag.ItemLose);

            // By this point the before-set event has fired, and ItemLose has been flagged if the
            // new item is 0. The new item is then set and whether the unit holds an item is
            // published.
            _serverCommandPutter.SetItem(unit, nextItemID);
            _serverCommandPutter.PublishClientInformationHaveDaldedorItem(unit, hasItem);
            // The old item handler is always removed and a new one is added only when an item is
            // held, so an empty hand leaves no item handler registered.
            _serverCommandPutter.RemoveItemHandler(unit.GetID());

            if (hasItem) _serverCommandPutter.AddItemHandler(unit.GetID());

            // アイテムセット確定イベント
            _eventLauncher.Event_ItemSetFixed(unit);

            // Consumption reports prevItemID, which was captured before SetItem overwrote the
            // unit's item.
            if (isPrevItemConsumed)
            {
                _serverCommandPutter.ConsumeItem(unit, prevItemID);

                // The ItemConsumed turn flag is set only on this path, so swapping without
                // consuming leaves it unset.
                _serverCommandPutter.SetTurnFlag(unit, TurnFlag.ItemConsumed);
            }

            // アイテム交換回数をカウント
            _sharedData.IncItemChangeCount(unit.GetID());
        }

        // ------------------
        // ポケモン交代処理
        // ------------------
        // 内部でハンドラや個体の状態を初期化する
        private uint MemberInCore_Execute(byte clientID, byte posIdx, byte nextPokeIdx)
        {
            // 入場してくるポケによってはイリュージョンを更新する
            {
                // Every member-in either updates or resets the client's illusion, depending on
                // SectionUtil.CheckIllusionChange.
                if (SectionUtil.CheckIllusionChange(_battleEnv))
                {
                    _serverCommandPutter.UpdateIllusion(clientID);
                }
                else // イリュージョン解除
                {
                    _serverCommandPutter.ResetIllusion(clientID);
                }
            }

            // 戦闘の会話チェック
            {
                // The battle-talk check reads the party member at nextPokeIdx before the MemberIn
                // command is queued.
                var party = GetPokeParty((byte)clientID);

                var nextMember = party.GetMemberData(nextPokeIdx);

                if (nextMember != null)
                {
                    CheckBattleTalk(TalkCheckCategory.MEMBER_IN_TARGET, (uint)nextMember.GetID());
                }
            }

            // The MemberIn command carries the current BattleTurnCount.
            _serverCommandPutter.MemberIn(clientID, posIdx, nextPokeIdx, (uint)GetCounter(BattleCounter.UniqueCounter.BattleTurnCount));

            // 出現位置に所属するポケモンを取得する
            var party_ = GetPokeParty(clientID);
            // After the MemberIn command, the member at posIdx in the party is treated as the
            // incoming unit.
            var inMember = party_.GetMemberData(posIdx);

            // 対応するポケモンがいなければ何もしない
            if (inMember == null)
            {
                // 0 is returned as "no unit", and none of the handler, record or publish steps
                // run.
                return 0;
            }

            // The steps below register the tokusei, item and default power-up handlers, set the
            // see flag, record the unit in the battle-in register, link opponents, then publish
            // the appearance.
            var pokeID = inMember.GetID();

            // ハンドラ登録
            SectionUtil.AddTokuseiHandler(_serverCommandPutter, _eventLauncher, inMember);
            // The item handler is added even when the unit holds no item; ChangeItem_Execute, by
            // contrast, adds one only for a non-zero item.
            _serverCommandPutter.AddItemHandler(pokeID);
            _serverCommandPutter.AddDefaultPowerUpHandler(pokeID); // デフォルトのパワーアップハンドラ

            // 図鑑フラグを立てる
            _mainModule.RegisterZukanSeeFlag(inMember);

            // 入場者を登録する
            _sharedData.GetDaldedorBattleInRegister().Register((byte)pokeID);

            // 向かい合った相手を互いに記録する（経験値は倒れた相手と向かい合ったメンバーに入る）
            var frontAccessor = new FrontPokeAccessor(GetBattleEnvUtil(), GetPokeCon());
            // Confront records are written in both directions for each opposing front unit,
            // skipping null slots, the unit itself and friendly units.
            while (frontAccessor.GetNext(out BattleUnit front))
            {
                if (front == null || front.GetID() == pokeID || CheckFriendPoke(pokeID, front.GetID())) continue;
                front.CONFRONT_REC_Set((byte)pokeID);
                inMember.CONFRONT_REC_Set(front.GetID());
            }

            // クライアント非公開情報出現ポケモンをパブリッシュ
            _serverCommandPutter.PublishClientInformationAppearedDaldedor(inMember);

            // The returned ID is the one MemberIn_Execute passes to its battle-talk check.
            return pokeID;
        }

        // ポケ入場しつつメッセージを表示する
        private uint MemberIn_Execute(byte clientID, byte posIdx, byte nextPokeIdx,
            bool isPutMessage)
        {
            // The core registers the unit before ActMemberIn is queued, so handlers already exist
            // when the entrance is acted out.
            var inPokeID = MemberInCore_Execute(clientID, posIdx, nextPokeIdx);

            _serverCommandPutter.ActMemberIn(clientID, posIdx, nextPokeIdx, isPutMessage);
            // inPokeID can be 0 when no unit was found at posIdx, and that value is still passed
            // to the talk check.
            CheckBattleTalk(TalkCheckCategory.MEMBER_IN, inPokeID);

            // 交代で登場したフラグをセットする
            // 最初の入場時はセットしない
            if (_battleEnv.GetBattleFlags().Get(BattleFlags.Flag.FirstPokeinDone))
            {
                // This runs only once the FirstPokeinDone flag is set, so units placed at the very
                // start of battle never get AppearedByPokeChange.
                var targetUnit = GetPokeCon().GetClientUnitData(clientID, posIdx);
                if (targetUnit != null)
                {
                    // The turn flag goes to whichever unit the PokeCon now holds at (clientID,
                    // posIdx), and it is skipped if that slot is empty.
                    _serverCommandPutter.SetTurnFlag(targetUnit, TurnFlag.AppearedByPokeChange);
                }
            }

            return inPokeID;
        }

        // ポケモン入場確定後の処理
        private void AfterMemberIn_Execute(PokeIDRegister targets)
        {
            // Only front units whose IDs are in targets are processed. They are sorted by agility
            // once, and then each event phase runs over every unit before the next phase begins.
            var pokeSet = new PokeSet();

            AfterMemberIn_GetTargets(pokeSet, targets);

            // 素早さ優先度でソート
            SortByAgility_Execute(pokeSet);

            // デフォルトパワーアップイベントを呼び出し
            AfterMemberIn_EventDefaultPowerUp(pokeSet);

            // バトンタッチイベントを呼び出し
            AfterMemberIn_EventBattonTouch(pokeSet);

            // 入場イベントを呼び出し
            AfterMemberIn_EventMemberIn(pokeSet);
        }

        // 対象として登録されている場のポケモンを取得する
        private void AfterMemberIn_GetTargets(PokeSet pokeSet, PokeIDRegister targetDaldedors)
        {
            // Units in targets that are not currently in a front slot are left out of the set.
            var accessor = new FrontPokeAccessor(_battleEnv.GetBattleEnvUtil(), _battleEnv.GetPokeCon());
            while (accessor.GetNext(out var frontPoke))
            {
                if (frontPoke == null) continue;

                var pokeId = frontPoke.GetID();

                if (targetDaldedors.IsRegistered(pokeId))
                {
                    pokeSet.Add(frontPoke);
                }
            }
        }

        // デフォルトのパワーアップイベント
        private void AfterMemberIn_EventDefaultPowerUp(PokeSet targets)
        {
            // SeekStart resets the set's cursor. Each phase method needs it because the same
            // PokeSet is walked several times in sequence.
            targets.SeekStart();
            while (true)
            {
                var target = targets.SeekNext();

                // SeekNext returns null at the end of the set, which ends this phase.
                if (target == null) return;
                _eventLauncher.Event_AfterMemberIn(target, EventID.MemberInDefaultPowerup);
            }
        }

        // バトンタッチイベント
        private void AfterMemberIn_EventBattonTouch(PokeSet targets)
        {
            targets.SeekStart();
            while (true)
            {
                var target = targets.SeekNext();

                if (target == null) return;
                _eventLauncher.Event_AfterMemberIn(target, EventID.MemberInBatontouch);
            }
        }

        // 入場イベントを呼び出し
        private void AfterMemberIn_EventMemberIn(PokeSet targets)
        {
            {
                // MemberInPrev1 is the only phase fired through Event_AfterMemberInForce; every
                // later phase uses Event_AfterMemberIn.
                targets.SeekStart();

                BattleUnit target;
                while ((target = targets.SeekNext()) != null)
                {
                    _eventLauncher.Event_AfterMemberInForce(target, EventID.MemberInPrev1);
                }
            }

            // The cursor is reset again so that MemberInPrev2 starts from the fastest unit.
            targets.SeekStart();
            {
                BattleUnit target;
                while ((target = targets.SeekNext()) != null)
                {
                    _eventLauncher.Event_AfterMemberIn(target, EventID.MemberInPrev2);
                }
            }

            {
                targets.SeekStart();

                BattleUnit target;
                while ((target = targets.SeekNext()) != null)
                {
                    _eventLauncher.Event_AfterMemberIn(target, EventID.MemberIn);
                }
            }

            {
                targets.SeekStart();

                BattleUnit target;
                while ((target = targets.SeekNext()) != null)
                {
                    _eventLauncher.Event_AfterMemberIn(target, EventID.MemberInEvo);
                }
            }

            // The completion event fires once, after all four phases have covered every unit.
            _eventLauncher.Event_AfterMemberInComp();
        }

        // -----------------
        // メンバーアウト
        // -----------------
        // 場を離れるポケに依存する効果のクリア
        // ハンドラ、依存状態異常、依存フィールドをクリアする
        private void ClearPokeDependEffect_Execute(BattleUnit unit)
        {
            // BeforeDead fires while the unit's handlers are still registered; they are removed a
            // few steps later.
            _eventLauncher.Event_BeforeDead(unit);

            ClearPokeDependEffect_ReleaseFreeFall(unit);

            // The result is held in a local because, once the handlers are removed below,
            // Kintyoukan can no longer be detected for this unit.
            var isKintyoukan = ClearPokeDependEffect_CheckKintyoukan(unit);

            // ハンドラの消去処理
            ClearPokeDependEffect_RemoveHandlers(unit);

            // 依存状態異常を治す
            ClearPokeDependEffect_CureDependPokeSick(unit);

            // 依存するフィールドを除去する
            ClearPokeDependEffect_RemoveDependPokeField(unit);

            // The Kintyoukan follow-up runs last, after the unit's own handlers, dependent
            // conditions and fields have been cleared.
            ClearPokeDependEffect_OnKintyoukanMoved(unit, isKintyoukan);
        }

        // フリーフォール状態を解除する
        private void ClearPokeDependEffect_ReleaseFreeFall(BattleUnit unit)
        {
            // Both flags are passed as true for every unit leaving the field.
            FreeFall_Release_Execute(unit, true, true);
        }

        // ハンドラの消去処理
        private void ClearPokeDependEffect_RemoveHandlers(BattleUnit unit)
        {
            var deadPokeId = unit.GetID();

            // Four handler kinds are removed here: tokusei, item, default power-up and
            // force-all-waza.
            _serverCommandPutter.RemoveTokuseiHandler(deadPokeId);

            _serverCommandPutter.RemoveItemHandler(deadPokeId);

            _serverCommandPutter.RemoveDefaultPowerUpHandler(deadPokeId); // デフォルトのパワーアップハンドラ

            _serverCommandPutter.RemoveForceAllWazaHandler(deadPokeId);
        }

        // 依存状態異常を治す
        private void ClearPokeDependEffect_CureDependPokeSick(BattleUnit causeUnit)
        {
            var accessor = new FrontPokeAccessor(GetBattleEnvUtil(), GetPokeCon());
            while (accessor.GetNext(out var frontPoke))
            {
                // Every front unit is passed with causeUnit, so any condition on the field that
                // depends on the leaving unit can be cured.
                _serverCommandPutter.CureDependPokeSick(frontPoke, causeUnit);
            }
        }

        // 依存するフィールドを除去する
        private void ClearPokeDependEffect_RemoveDependPokeField(BattleUnit causeUnit)
        {
            // Field effect types 0 through 9 are each passed to FieldEffect_End_Execute together
            // with causeUnit.
            for (var i = 0; i < 10; ++i)
            {
                FieldEffect_End_Execute((FieldEffectType)i, causeUnit);
            }
        }

        // 終了したポケがきんちょうかんを持っていたかチェック（切り離し前に行わないと検知できない）
        private bool ClearPokeDependEffect_CheckKintyoukan(BattleUnit unit)
        {
            // とくせい欄できんちょうかん
            if (unit.GetEffectiveTokuseiNo() == TokuseiNo.Kintyoukan) return true;

            // 追加でついたきんちょうかんチェック
            const int TOKUSEI_PARAM_COUNT = 2;

            // The buffer holds up to two additional tokusei, and only the first retNum entries are
            // read.
            var result = new ushort[TOKUSEI_PARAM_COUNT];
            var retNum = _eventLauncher.Event_GetAdditionalTokusei(unit.GetID(), result);
            for (byte i = 0; i < retNum; ++i)
            {
                if (result[i] == (ushort)TokuseiNo.Kintyoukan)
                {
                    // Finding Kintyoukan among the additional tokusei counts the same as having it
                    // as the effective tokusei.
                    return true;
                }
            }

            return false;
        }

        // きんちょうかん切り離し後の処理
        private void ClearPokeDependEffect_OnKintyoukanMoved(BattleUnit unit,
            bool isKintyoukan)
        {
            // When a showdown is decided and the battle after it is skipped, the follow-up is not
            // run even for a Kintyoukan holder.
            if (CheckShowdown() && CheckSkipBattleAfterShowdown()) return;

            if (!isKintyoukan) return;

            KintyoukanMoved_Execute(unit);
        }

        // メンバーアウト処理
        private void MemberOutCore_Execute(BattleUnit outUnit, ushort effectNo)
        {
            var outPokeID = outUnit.GetID();

            // The exit animation is queued first. The action is then forced done, MemberOutFixed
            // fires, dependent effects are cleared, and ClearForOut is sent last.
            MemberOutCore_PutMemberOut(outUnit, effectNo);

            // 行動を強制終了にする
            _actionContainer.ForceDone((byte)outPokeID);

            // 退場確定イベント
            _eventLauncher.Event_MemberOutFixed(outUnit);

            // 依存エフェクトを除去する
            ClearPokeDependEffect_Execute(outUnit);

            // クライアントにポケが退場することを伝える
            _serverCommandPutter.ClearForOut(outPokeID);
        }

        // メンバーアウトコマンド送信部
        private void MemberOutCore_PutMemberOut(BattleUnit outUnit, ushort effectNo)
        {
            var outPokeID = outUnit.GetID();
            var outPokePos = PokeIdToPokePos(outPokeID);

            // A unit with no field position gets no ActMemberOut, but the rest of
            // MemberOutCore_Execute still runs.
            if (outPokePos != PokePosition.Null) _serverCommandPutter.ActMemberOut(outPokePos, effectNo);
        }

        // メンバーアウト実行
        private bool MemberOut_Execute(BattleUnit outUnit)
        {
            var outPokeID = outUnit.GetID();

            // 存在しなければなにもしない
            if (!_battleEnv.GetPosPoke().IsExist((byte)outPokeID)) return false;
            // Fainted units are excluded here; CheckPokeDead_Execute clears their dependent
            // effects instead.
            if (outUnit.IsDead()) return false;

            // 退場エフェクト番号
            var effectNo = 60;

            // The method returns true only after the whole member-out sequence has been queued.
            MemberOutCore_Execute(outUnit, (ushort)effectNo);

            return true;
        }

        // ------------------
        // ポケ死亡時処理
        // -------------------------------------

        // ポケ死亡をチェックする
        private bool CheckPokeDead_Execute(BattleUnit deadPoke, PglRecordParam pglParam,
            bool isDeadMessageDisplay)
        {
            // The dead record guards against repeats: once an ID has been added, later calls for
            // the same unit return false without doing anything.
            var deadRec = _battleEnv.GetDeadRec();
            var deadPokeID = deadPoke.GetID();

            // 既に死亡記録済み
            if (deadRec.IsDeadNow((byte)deadPokeID)) return false;

            // 死んでない
            if (!deadPoke.IsDead()) return false;

            // 記録送信
            if (pglParam != null) _serverCommandPutter.NotifyPGLRecord(deadPoke, pglParam);

            // The move kill count uses pglParam, so deaths from SimpleDamage_Execute, which pass
            // null, are not counted here.
            CheckPokeDead_IncWazaKillCount(pglParam);

            // The unit is recorded as dead before any animation or handler cleanup, so the guard
            // above already applies while that cleanup runs.
            CheckPokeDead_RecordPokeDead(deadRec, (byte)deadPokeID);

            // 死亡メッセージを表示
            if (isDeadMessageDisplay)
            {
                _serverCommandPutter.MessageSet(deadPokeID, BattleMessageId.Dead, (int)deadPokeID);
            }

            // The cause ID and cause are read from the unit itself rather than from pglParam.
            var causePokeID = deadPoke.GetDeadCausePokeID();

            var deadCause = deadPoke.GetDeadCause();

            // 倒した数をカウントするか判定する
            var isKillCountInc = CheckPokeDead_IsKillCountIncrementEnable(deadPokeID, causePokeID, deadCause);

            // 倒された演出を再生
            var showKillEffect = CheckPokeDead_IsKillCountEffectEnable(isKillCountInc);

            // The second argument comes from CheckPokeDead_IsKillCountEffectEnable.
            _serverCommandPutter.ActDead(deadPokeID, showKillEffect);

            // ポケ依存の効果を除去する
            ClearPokeDependEffect_Execute(deadPoke);

            // 死亡演出後イベント
            _eventLauncher.Event_PokeDeadActionAfter((byte)deadPokeID);

            // ClearForDead is queued after the dependent effects are removed and after the
            // post-action event has fired.
            _serverCommandPutter.ClearForDead(deadPokeID);

            // なつき度を更新する
            CheckPokeDead_UpdateNatsuki(deadPoke);

            // 倒したポケモンを記録
            if (isKillCountInc)
            {
                // The kill count goes to the cause unit only when
                // CheckPokeDead_IsKillCountIncrementEnable allowed it.
                _serverCommandPutter.IncKillCount(causePokeID);
            }

            CheckPokeDead_UpdateRecord((byte)deadPokeID);

            CheckPokeDead_NotifyPokeMemory((byte)deadPokeID, (byte)causePokeID);

            // 死亡後イベント
            _eventLauncher.Event_PokeDeadAfter((byte)deadPokeID);

            // true means this call performed the death processing.
            return true;
        }

        // 技で倒した回数カウントアップ
        private void CheckPokeDead_IncWazaKillCount(PglRecordParam pglParam)
        {
            // A null pglParam or a null Attacker skips the count.
            if (pglParam?.Attacker == null) return;

            var unitID = pglParam.Attacker.GetID();
            var idx = pglParam.Attacker.WAZA_SearchIdx(pglParam.WazaID);

            // Only move indices below 4 are counted.
            if (idx < 4)
            {
                _serverCommandPutter.IncWazaKillCount(unitID, idx);
            }
        }

        // poke死亡を記録する
        private void CheckPokeDead_RecordPokeDead(DeadRec deadRec, byte deadPokeID)
        {
            var deadClientID = PokeIDtoClientID(deadPokeID);

            // 死亡記録に突っ込む
            deadRec.Add(deadPokeID);

            var party = GetPokeParty(deadClientID);
            // The alive count is checked after the ID has been added to the dead record, and
            // reaching 0 records the whole party as down.
            if (party.GetAliveMemberCount() == 0)
            {
                _sharedData.GetPartyAllDeadRecorder().RecordPartyAllDead((byte)deadClientID);
            }

            // The permanent Dead counter is incremented for every recorded death, whatever its
            // cause.
            _serverCommandPutter.IncPokePermCounter(deadPokeID, PermCounter.Dead);
        }

        // 相手のポケモンを倒したのか
        private bool CheckPokeDead_IsKillCountIncrementEnable(uint deadPokeID, uint deadCausePokeID,
            DamageCause deadCause)
        {
            // 味方による事故は加点しない
            if (CheckFriendPoke(deadPokeID, deadCausePokeID)) return false;

            // 倒した犯人ポケが存在するならカウントアップ
            if (deadCausePokeID != 0 && deadCausePokeID != deadPokeID) return true;

            // No kill is credited when a friend caused the death, when the cause ID is 0, or when
            // the unit caused its own death; for example, unit 5 fainting with cause 5 gets no
            // credit.
            return false;
        }

        // 相手のポケモンを倒した演出フラグを返す
        private bool CheckPokeDead_IsKillCountEffectEnable(bool isKillCountInc)
        {
            if (!isKillCountInc) return false;

            return false;
        }

        // なつき度を更新する
        private void CheckPokeDead_UpdateNatsuki(BattleUnit deadPoke)
        {
            // 操作側のポケでなければ何もしない
            if (PokeIDtoClientID(deadPoke.GetID()) != _mainModule.GetPlayerClientID()) return;

            // Only the player's own units reach this point, because the guard above returns for
            // any other client.
            var deadPokeLevel = deadPoke.GetLevel();
            var maxLevel = CheckPokeDead_CheckExistEnemyMaxLevel();

            // careful is true when some opposing front unit is at least 30 levels above the
            // fainted one. For example, level 20 against a level 50 opponent gives 50 <= 50, so it
            // is true.
            var careful = (deadPokeLevel + 30 <= maxLevel);

            _mainModule.ReflectNatsukiDead(deadPoke, careful);
        }

        // 場にいる相手ポケモンの最大レベルを返す
        private uint CheckPokeDead_CheckExistEnemyMaxLevel()
        {
            // Starting at 1 means an empty opposing side yields 1, not 0.
            uint maxLevel = 1;

            {
                var accessor = new FrontPokeAccessor(GetBattleEnvUtil(), GetPokeCon());
                while (accessor.GetNext(out var frontPoke))
                {
                    // 自軍以外なら対象
                    if (!GetBattleEnvUtil().IsFriendClientId(_mainModule.GetPlayerClientID(), PokeIDtoClientID(frontPoke.GetID())))
                    {
                        var frontPokeLevel = frontPoke.GetLevel();
                        if (maxLevel < frontPokeLevel) maxLevel = frontPokeLevel;
                    }
                }
            }
            return maxLevel;
        }

        // 倒された数を更新する
        private void CheckPokeDead_UpdateRecord(byte deadPokeID)
        {
            // 倒された数を更新する
            {
                var playerClientID = _mainModule.GetPlayerClientID();
                var deadPokeClientID = PokeIDtoClientID(deadPokeID);

                // The player's own deaths raise the dead count and opposing deaths raise the kill
                // count. Deaths on a friendly client that is not the player change neither.
                if (deadPokeClientID == playerClientID)
                {
                    _mainModule.IncrementRecordDeadCount();
                }
                else if (!GetBattleEnvUtil().IsFriendClientId(deadPokeClientID, playerClientID))
                {
                    _mainModule.IncrementRecordKillCount();
                }
            }
        }

        // 倒したポケモンの記憶を通知する
        private void CheckPokeDead_NotifyPokeMemory(byte deadPokeID, byte deadCausePokeID)
        {
            // 倒したポケがいなければ何もしない
            if (deadCausePokeID == 0) return;

            // やられたポケが操作側のポケ
            if (CheckPlayersPoke(deadPokeID))
            {
                // Memory is notified only when a cause unit exists and the fainted unit belongs to
                // the player.
                _mainModule.NotifyPokeMemory_AllDead(_battleEnv, deadCausePokeID);
            }
        }

        // 単純ダメージ実行
        private bool SimpleDamage_Execute(BattleUnit unit,
            uint damage,
            DamageCause damageCause, uint damageCausePokeID,
            StrParam message,
            bool doDeadProcess)
        {
            // ダメージ0なら何もしない
            if (damage == 0) return false;

            // ダメージ直前イベントを呼び出す
            _eventLauncher.Event_SimpleDamage_Before(unit, damage);

            // ダメージを与える
            var damageParam = (int)-damage;

            // The damage is negated into a negative HP change and queued as a SimpleHp command
            // with the cause and cause ID.
            _serverCommandPutter.SimpleHp(unit, damageParam, damageCause, damageCausePokeID, true);
            // The Damaged turn flag is set directly on the unit here, not through a server
            // command.
            unit.TURNFLAG_Set(TurnFlag.Damaged);

            // メッセージがあれば表示する
            if (message != null && message.IsEnable())
            {
                _serverCommandPutter.Message(unit.GetID(), message);
            }

            // The HP reaction check runs after the damage and message but before the after-damage
            // event.
            CheckItemReaction_Execute(unit.GetID(), ItemReactionBit.Hp);

            // ダメージ直後イベント呼び出し
            _eventLauncher.Event_SimpleDamage_After(unit, damage);

            // ポケ死亡チェック
            if (doDeadProcess)
            {
                // Death processing here passes no record parameter and always shows the death
                // message.
                CheckPokeDead_Execute(unit, null, true);
            }
            return true;
        }

        // 「ぜったいたおす」処理
        private void Kill_Execute(BattleUnit target, uint attackerID,
            DamageCause deadCause, PglRecordParam pglParam,
            bool doDeadProcess)
        {
            // The kill handler event fires before the KillDaldedor command is queued.
            _eventLauncher.Event_KillHandler(target, (byte)attackerID);

            _serverCommandPutter.KillDaldedor(target, attackerID, deadCause, 0);

            // ポケ死亡チェック
            if (doDeadProcess)
            {
                // Unlike SimpleDamage_Execute, this passes the caller's pglParam, so a kill here
                // can count toward the move's kill count.
                CheckPokeDead_Execute(target, pglParam, true);
            }
        }
    }
}
