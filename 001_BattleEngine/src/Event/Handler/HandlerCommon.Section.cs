/*
 * Turns handler requests into section operations. Each Execute* wrapper builds or receives a
 * description, hands it to Section(args) and returns the single success, changed or result field
 * of the reply, so handlers never see the result objects. The later helpers combine event-variable
 * checks with a rewrite, such as failing a sickness, redirecting a target or nullifying a move.
 * Some of them keep state between events in work slot 0 of the handler: the stealing helpers and
 * the Magic Coat trio each depend on one method writing that slot before another reads it. Agility
 * sorting and sleeping or waking side factors also go through the section or the event system.
 */
using BattleEngine.Core.Types;
using BattleEngine.Daldedor.Status;
using BattleEngine.Daldedor.Unit;
using BattleEngine.Section;

namespace BattleEngine.Event.Handler
{
    /// <summary>
    /// ハンドラ共通処理：セクションへの処理依頼 (各 Execute* に渡し、成否を返す)
    /// </summary>
    public static partial class HandlerCommon
    {
        /// <summary>
        /// The methods below only forward to the section; the section decides whether the effect
        /// can happen, and the bool reports that outcome.
        /// </summary>
        public static bool AddFieldEffect(EventHandlerArgs args, FieldEffectAddDescription desc) => Section(args).ExecuteFieldEffectAdd(desc).IsSucceeded;
        public static bool AddPosEffect(EventHandlerArgs args, FromEventPosEffectAddDescription desc) => Section(args).ExecuteFromEventPosEffectAdd(desc).IsAdded;
        public static bool AddSick(EventHandlerArgs args, in AddSickDescription desc) => Section(args).ExecuteAddSick(desc).IsSucceeded;
        public static void AddViewEffect(EventHandlerArgs args, FromEventAddViewEffectDescription desc) => Section(args).ExecuteFromEventAddViewEffect(desc);
        public static void BattonTouch(EventHandlerArgs args, FromEventBattonTouchDescription desc) => Section(args).ExecuteFromEventBattonTouch(desc);
        public static bool BreakIllusion(EventHandlerArgs args, FromEventBreakIllusionDescription desc) => Section(args).ExecuteFromEventBreakIllusion(desc).IsSucceeded;
        public static bool ChangePokeType(EventHandlerArgs args, FromEventChangePokeTypeDescription desc) => Section(args).ExecuteFromEventChangePokeType(desc).IsSucceeded;
        public static bool ChangeTokusei(EventHandlerArgs args, FromEventChangeTokuseiDescription desc) => Section(args).ExecuteFromEventChangeTokusei(desc).IsChanged;
        /// <summary>
        /// Same section call and result as ChangePokeType.
        /// </summary>
        public static bool ChangeType(EventHandlerArgs args, FromEventChangePokeTypeDescription desc) => Section(args).ExecuteFromEventChangePokeType(desc).IsSucceeded;
        public static bool ChangeWeather(EventHandlerArgs args, FromEventChangeWeatherDescription desc) => Section(args).ExecuteFromEventChangeWeather(desc).IsSucceeded;
        public static void CheckItemReaction(EventHandlerArgs args, CheckItemReactionDescription desc) => Section(args).ExecuteCheckItemReaction(desc);
        public static void ConsumeItem(EventHandlerArgs args, FromEventConsumeItemDescription desc) => Section(args).ExecuteFromEventConsumeItem(desc);
        public static bool CureSick(EventHandlerArgs args, CureSickDescription desc) => Section(args).ExecuteCureSick(desc).IsCured;
        public static bool Damage(EventHandlerArgs args, FromEventDamageDescription desc) => Section(args).ExecuteFromEventDamage(desc).IsSucceeded;
        public static bool DecrementPP(EventHandlerArgs args, FromEventDecrementPPDescription desc) => Section(args).ExecuteFromEventDecrementPP(desc).IsSucceeded;
        public static bool DelayWazaDamage(EventHandlerArgs args, FromEventDelayWazaDamageDescription desc) => Section(args).ExecuteFromEventDelayWazaDamage(desc).IsSucceeded;
        public static bool DrainHP(EventHandlerArgs args, FromEventDrainHPDescription desc) => Section(args).ExecuteFromEventDrainHP(desc).IsSucceeded;
        public static bool ExtendType(EventHandlerArgs args, FromEventExtendPokeTypeDescription desc) => Section(args).ExecuteFromEventExtendPokeType(desc).IsSucceeded;
        public static bool FormChange(EventHandlerArgs args, FromEventFormChangeDescription desc) => Section(args).ExecuteFromEventFormChange(desc).IsChanged;
        public static bool Hensin(EventHandlerArgs args, FromEventHensinDescription desc) => Section(args).ExecuteFromEventHensin(desc).IsSucceeded;
        public static bool InsertWazaAction(EventHandlerArgs args, FromEventInsertWazaActionDescription desc) => Section(args).ExecuteFromEventInsertWazaAction(desc).IsAdded;
        /// <summary>
        /// IsSucceeded reports whether the section accepted the interrupt, not whether the
        /// interrupting action has already run.
        /// </summary>
        public static bool InterruptPokeAction(EventHandlerArgs args, FromEventInterruptActionDescription desc) => Section(args).ExecuteFromEventInterruptAction(desc).IsSucceeded;
        public static bool Kill(EventHandlerArgs args, FromEventKillDescription desc) => Section(args).ExecuteFromEventKill(desc).IsKilled;
        public static bool MemberChange(EventHandlerArgs args, FromEventMemberChangeDescription desc) => Section(args).ExecuteFromEventMemberChange(desc).IsSucceeded;
        /// <summary>
        /// The description is passed by readonly reference and nothing is returned, so a handler
        /// cannot tell whether the message was shown.
        /// </summary>
        public static void Message(EventHandlerArgs args, in FromEventMessageDescription desc) => Section(args).ExecuteFromEventMessage(desc);
        public static void PlayWazaEffect(EventHandlerArgs args, FromEventPlayWazaEffectDescription desc) => Section(args).ExecuteFromEventPlayWazaEffect(desc);
        public static bool PostponePokeAction(EventHandlerArgs args, FromEventPostponeActionDescription desc) => Section(args).ExecuteFromEventPostponeAction(desc).IsSucceeded;
        public static bool PushOut(EventHandlerArgs args, PushOutDescription desc) => Section(args).ExecutePushOut(desc).IsSucceeded;
        public static bool QuitBattle(EventHandlerArgs args, FromEventQuitBattleDescription desc) => Section(args).ExecuteFromEventQuitBattle(desc).IsSucceeded;
        public static bool RankEffect(EventHandlerArgs args, in FromEventRankEffectDescription desc) => Section(args).ExecuteFromEventRankEffect(desc).IsSucceeded;
        public static bool RankFlatRecover(EventHandlerArgs args, RankFlatRecoverDescription desc) => Section(args).ExecuteRankFlatRecover(desc).IsSucceeded;
        public static bool RankFlatWeaken(EventHandlerArgs args, FromEventRankFlatWeakenDescription desc) => Section(args).ExecuteFromEventRankFlatWeaken(desc).IsSucceeded;
        public static bool RankReset(EventHandlerArgs args, FromEventRankResetDescription desc) => Section(args).ExecuteFromEventRankReset(desc).IsSucceeded;
        public static bool RankSet(EventHandlerArgs args, FromEventRankSetDescription desc) => Section(args).ExecuteFromEventRankSet(desc).IsSucceeded;
        public static bool RecoverHP(EventHandlerArgs args, RecoverHPDescription desc) => Section(args).ExecuteRecoverHP(desc).IsRecovered;
        public static bool RecoverPP(EventHandlerArgs args, FromEventRecoverPPDescription desc) => Section(args).ExecuteFromEventRecoverPP(desc).IsSucceeded;
        public static bool RemoveFieldEffect(EventHandlerArgs args, FromEventFieldEffectRemoveDescription desc) => Section(args).ExecuteFromEventFieldEffectRemove(desc).IsSucceeded;
        public static void RemovePosEffect(EventHandlerArgs args, FromEventRemovePosEffectDescription desc) => Section(args).ExecuteFromEventRemovePosEffect(desc);
        public static bool RemoveSideEffect(EventHandlerArgs args, SideEffectRemoveDescription desc) => Section(args).ExecuteSideEffectRemove(desc).IsSucceeded;
        public static bool ResetContFlag(EventHandlerArgs args, FromEventResetContFlagDescription desc) => Section(args).ExecuteFromEventResetContFlag(desc).IsSucceeded;
        public static bool ResetTurnFlag(EventHandlerArgs args, FromEventResetTurnFlagDescription desc) => Section(args).ExecuteFromEventResetTurnFlag(desc).IsSucceeded;
        public static bool SetContFlag(EventHandlerArgs args, FromEventSetContFlagDescription desc) => Section(args).ExecuteFromEventSetContFlag(desc).IsSucceeded;
        public static void SetCounter(EventHandlerArgs args, FromEventSetCounterDescription desc) => Section(args).ExecuteFromEventSetCounter(desc);
        public static bool SetItem(EventHandlerArgs args, FromEventSetItemDescription desc) => Section(args).ExecuteFromEventSetItem(desc).IsSucceeded;
        public static void SetPermFlag(EventHandlerArgs args, FromEventSetPermFlagDescription desc) => Section(args).ExecuteFromEventSetPermFlag(desc);
        public static bool SetPower(EventHandlerArgs args, FromEventSetPowerDescription desc) => Section(args).ExecuteFromEventSetPower(desc).IsSucceeded;
        public static bool SetTurnFlag(EventHandlerArgs args, FromEventSetTurnFlagDescription desc) => Section(args).ExecuteFromEventSetTurnFlag(desc).IsSucceeded;
        public static void SetWazaEffectEnable(EventHandlerArgs args, FromEventSetWazaEffectEnableDescription desc) => Section(args).ExecuteFromEventSetWazaEffectEnable(desc);
        public static void SetWazaEffectIndex(EventHandlerArgs args, FromEventSetWazaEffectIndexDescription desc) => Section(args).ExecuteFromEventSetWazaEffectIndex(desc);
        public static void SetWeight(EventHandlerArgs args, FromEventSetWeightDescription desc) => Section(args).ExecuteFromEventSetWeight(desc);
        public static bool ShiftHP(EventHandlerArgs args, FromEventShiftHPDescription desc) => Section(args).ExecuteFromEventShiftHP(desc).IsSucceeded;
        public static bool Shrink(EventHandlerArgs args, FromEventShrinkDescription desc) => Section(args).ExecuteFromEventShrink(desc).IsSucceeded;
        public static bool SideEffectAdd(EventHandlerArgs args, SideEffectAddDescription desc) => Section(args).ExecuteSideEffectAdd(desc).IsSucceeded;
        /// <summary>
        /// Same section call and result as RemoveSideEffect.
        /// </summary>
        public static bool SideEffectRemove(EventHandlerArgs args, SideEffectRemoveDescription desc) => Section(args).ExecuteSideEffectRemove(desc).IsSucceeded;
        public static bool SideEffectSwap(EventHandlerArgs args, SideEffectSwapDescription desc) => Section(args).ExecuteSideEffectSwap(desc).IsChanged;
        public static void SkillSwap(EventHandlerArgs args, SkillSwapDescription desc) => Section(args).ExecuteSkillSwap(desc);
        public static bool SwapItem(EventHandlerArgs args, FromEventSwapItemDescription desc) => Section(args).ExecuteFromEventSwapItem(desc).IsSucceeded;
        public static bool SwapPoke(EventHandlerArgs args, FromEventSwapPokeDescription desc) => Section(args).ExecuteFromEventSwapPoke(desc).IsSwapped;
        public static bool TameHideCancel(EventHandlerArgs args, FromEventTameHideCancelDescription desc) => Section(args).ExecuteFromEventTameHideCancel(desc).IsSucceeded;
        public static void UpdatePosEffectParam(EventHandlerArgs args, FromEventUpdatePosEffectParamDescription desc) => Section(args).ExecuteFromEventUpdatePosEffectParam(desc);
        public static void UpdateWaza(EventHandlerArgs args, FromEventUpdateWazaDescription desc) => Section(args).ExecuteFromEventUpdateWaza(desc);
        public static bool UseItemEquip(EventHandlerArgs args, UseItemEquipDescription desc) => Section(args).ExecuteUseItemEquip(desc).IsUsed;
        public static bool UseItemForce(EventHandlerArgs args, FromEventUseItemForceDescription desc) => Section(args).ExecuteFromEventUseItemForce(desc).IsUsed;
        public static bool InterruptActionByWaza(EventHandlerArgs args, FromEventInterruptActionByWazaDescription desc) => Section(args).ExecuteFromEventInterruptActionByWaza(desc).IsSucceeded;

        /// <summary>状態異常にできるか</summary>
        public static bool CanAddSick(EventHandlerArgs args, AddSickCheckFailDescription desc) => !Section(args).ExecuteAddSickCheckFail(desc).IsFail;

        public static bool CheckFloating(EventHandlerArgs args, CheckFloatingDescription desc) => Section(args).ExecuteCheckFloating(desc).IsFloating;

        /// <summary>HP を回復できるか (できなければその理由)</summary>
        public static HpRecoverFailCause CheckRecoverHP(EventHandlerArgs args, CheckRecoverHPDescription desc) => Section(args).ExecuteCheckRecoverHP(desc).Cause;

        public static uint GetWeight(EventHandlerArgs args, FromEventGetWeightDescription desc) => Section(args).ExecuteFromEventGetWeight(desc).Weight;

        public static ushort CalcAgility(EventHandlerArgs args, FromEventCalcAgilityDescription desc) => Section(args).ExecuteFromEventCalcAgility(desc).Agility;

        /// <summary>
        /// 先頭 count 個のポケモンIDを素早い順に並べ替える (同じ速さなら元の順)。
        /// isTrickRoomApply ならトリックルームを反映した素早さで比べる。
        /// </summary>
        public static void SortTargetsByAgility(EventHandlerArgs args, System.Span<byte> pokeIDs, int count, uint pokeID, bool isTrickRoomApply)
        {
            // Speeds are calculated once, before sorting, so each Pokémon's agility event runs
            // exactly once regardless of how many swaps follow.
            var agility = new ushort[count];
            for (int i = 0; i < count; i++)
            {
                agility[i] = CalcAgility(args, new FromEventCalcAgilityDescription { Unit = GetUnitParam(args, pokeIDs[i]), IsTrickRoomApply = isTrickRoomApply });
            }
            // Insertion sort over the first count entries only; count must not exceed
            // pokeIDs.Length, and a count of 0 or 1 leaves the span unchanged.
            for (int i = 1; i < count; i++)
            {
                // Swaps only on strictly greater speed, which keeps ties in their original order:
                // speeds 50, 80, 80 for IDs a, b, c end as b, c, a.
                for (int j = i; j > 0 && agility[j] > agility[j - 1]; j--)
                {
                    (agility[j], agility[j - 1]) = (agility[j - 1], agility[j]);
                    (pokeIDs[j], pokeIDs[j - 1]) = (pokeIDs[j - 1], pokeIDs[j]);
                }
            }
        }

        /// <summary>技の対象位置を自動で決める</summary>
        public static PokePosition DecideWazaTargetAutoPos(EventHandlerArgs args, uint pokeID, WazaNo waza)
            => Section(args).ExecuteFromEventDecideWazaTargetAuto(new FromEventDecideWazaTargetAutoDescription { PokeID = (byte)pokeID, Waza = waza }).TargetPos;

        public static bool TokuseiWindow_In(EventHandlerArgs args, uint pokeID)
            => TokuseiWindow_In(args, pokeID, GetUnitParam(args, pokeID).GetTokuseiNo());

        public static bool TokuseiWindow_In(EventHandlerArgs args, uint pokeID, TokuseiNo tokusei)
            => Section(args).ExecuteFromEventTokuseiWindowIn(new FromEventTokuseiWindowInDescription { PokeID = (byte)pokeID, TokuseiNo = tokusei }).IsDisplayed;

        public static bool TokuseiWindow_Out(EventHandlerArgs args, uint pokeID)
            => Section(args).ExecuteFromEventTokuseiWindowOut(new FromEventTokuseiWindowOutDescription { PokeID = (byte)pokeID }).IsVanished;

        /// <summary>賞金を加える</summary>
        public static bool AddBonusMoney(EventHandlerArgs args, int volume)
            => Section(args).ExecuteAddBonusMoney(new AddBonusMoneyDescription { AddVolume = (uint)volume, DoubleUpCause = MoneyDoubleUpCause.Max }).IsAddVolumeSucceeded;

        /// <summary>賞金を倍にする</summary>
        public static void SetMoneyDoubleUp(EventHandlerArgs args, uint pokeID, MoneyDoubleUpCause cause)
            => Section(args).ExecuteAddBonusMoney(new AddBonusMoneyDescription { AddVolume = 0, DoubleUpCause = cause });

        /// <summary>技の追加効果を有効にする</summary>
        public static void EnableWazaSubEffect(EventHandlerArgs args, uint pokeID)
            => Section(args).ExecuteFromEventSetWazaEffectEnable(new FromEventSetWazaEffectEnableDescription());

        /// <summary>自分の道具のハンドラがまた呼ばれるようにする (休止していれば起こす)</summary>
        public static void SetRecallEnable(EventHandlerArgs args) => args.MyFactor.Wake();

        /// <summary>こだわり系：出した技しか出せなくする</summary>
        public static bool AddSick_Kodawari(EventHandlerArgs args, byte pokeID, WazaNo waza)
        {
            // The Pokémon applies the lock to itself, and the move is stored in the permanent
            // sickness parameter so that later checks can compare it.
            var desc = new AddSickDescription
            {
                PokeID = pokeID,
                TargetPokeID = pokeID,
                SickID = WazaSick.ChoiceLock,
                SickCont = SickCont.MakePermanentParam(pokeID, (ushort)waza),
            };
            return AddSick(args, desc);
        }

        /// <summary>pokeID への sick の付加を失敗させる (AddsickCheckfail)。書き換えたら true</summary>
        public static bool GuardWazaSick(EventHandlerArgs args, uint pokeID, WazaSick sick)
        {
            // The check only applies when this Pokémon is the defender of the current sickness
            // event.
            if (GetEventVar(args, EventVarLabel.PokeIdDef) != pokeID) return false;
            if ((WazaSick)GetEventVar(args, EventVarLabel.SickId) != sick) return false;
            // The result is that of the rewrite, so false can also mean the fail flag could not be
            // written.
            return RewriteEventVar(args, EventVarLabel.FailFlag, true);
        }

        /// <summary>ぼうじん：粉の技を無効にする。無効にしたら true</summary>
        public static bool Boujin_WazaNoEffect(EventHandlerArgs args, uint pokeID)
        {
            if (GetEventVar(args, EventVarLabel.PokeIdDef) != pokeID) return false;
            // The move check is delegated to the battle calculator; only moves it lists are
            // nullified.
            if (!GetBattleCalc(args).IsBoujinGuardWaza((WazaNo)GetEventVar(args, EventVarLabel.WazaId))) return false;
            return RewriteEventVar(args, EventVarLabel.NoeffectFlag, true);
        }

        /// <summary>ぼうじん：すなあらし・あられのダメージを受けない</summary>
        public static void Boujin_WeatherReaction(EventHandlerArgs args, uint pokeID)
        {
            // Acts only on the weather-damage event for this Pokémon, so partners still take
            // damage.
            if (GetEventVar(args, EventVarLabel.PokeId) != pokeID) return;
            var weather = (BattleWeather)GetEventVar(args, EventVarLabel.Weather);
            // Only these two weathers are zeroed, and other weather damage passes through
            // unchanged.
            if (weather is BattleWeather.Sandstorm or BattleWeather.Snow)
            {
                // Sets the damage to 0 instead of cancelling the event.
                RewriteEventVar(args, EventVarLabel.Damage, 0);
            }
        }

        /// <summary>逃げるときの特殊メッセージを出すのは自分か (出すことを記録する)</summary>
        public static bool CheckEscapeExMessage(EventHandlerArgs args, uint pokeID)
            => GetEventVar(args, EventVarLabel.PokeId) == pokeID && RewriteEventVar(args, EventVarLabel.MessageDisplayed, true);

        /// <summary>逃げる計算をせずに逃げられる</summary>
        public static void SkipEscapeCalculation(EventHandlerArgs args, uint pokeID)
        {
            // Sets the general flag of the escape event, which the escape code reads as "escape
            // without the calculation".
            if (GetEventVar(args, EventVarLabel.PokeId) == pokeID) RewriteEventVar(args, EventVarLabel.GenFlag, true);
        }

        /// <summary>
        /// 対象を自分に引き寄せる (よびみず・このゆびとまれ)。より高い優先度の誘導が無いときだけ
        /// </summary>
        public static bool HandCommon_TemptTarget(EventHandlerArgs args, uint pokeID, TargetLurePriority priority, TargetLureCause cause)
        {
            // The current attacker is read first because redirection never applies to the attacker
            // itself or its allies.
            uint atkPokeID = (uint)GetEventVar(args, EventVarLabel.PokeIdAtk);
            if (atkPokeID == pokeID || IsFriendPokeID(args, atkPokeID, pokeID)) return false;
            // An existing lure of equal or higher priority wins: with a stored priority of 1, a
            // priority-2 lure proceeds, but a second priority-1 lure returns false.
            if (GetEventVar(args, EventVarLabel.TemptTargetPriority) >= (int)priority) return false;
            // The defender is rewritten first, and priority and cause are only recorded when that
            // succeeds, so the three variables always change together.
            if (!RewriteEventVar(args, EventVarLabel.PokeIdDef, (int)pokeID)) return false;
            RewriteEventVar(args, EventVarLabel.TemptTargetPriority, (int)priority);
            RewriteEventVar(args, EventVarLabel.TemptTargetCause, (int)cause);
            return true;
        }

        /// <summary>
        /// Same behaviour as HandCommon_TemptTarget under another name.
        /// </summary>
        public static bool KonoyubiTomare_TemptTarget(EventHandlerArgs args, uint pokeID, TargetLurePriority priority, TargetLureCause cause)
            => HandCommon_TemptTarget(args, pokeID, priority, cause);

        /// <summary>どろぼう：技を出し始めたとき手ぶらだったかを記録する</summary>
        public static void Dorobou_Start(EventHandlerArgs args, uint pokeID)
        {
            // Only the attacking Pokémon records the flag.
            if (GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID) return;
            // Work slot 0 stores 1 if the hand was empty when the move started;
            // Dorobou_CheckEnable reads this value, so this must run first.
            SetWorkValue(args, 0, GetUnitParam(args, pokeID).GetItem() == ConstantValues.ITEM_DUMMY_DATA ? 1 : 0);
        }

        /// <summary>どろぼう：手ぶらで技を出し、いまも手ぶらなら奪える</summary>
        public static bool Dorobou_CheckEnable(EventHandlerArgs args, uint pokeID)
            => GetWorkValue(args, 0) != 0 && GetUnitParam(args, pokeID).GetItem() == ConstantValues.ITEM_DUMMY_DATA;

        /// <summary>
        /// マジックコート：相手の技が跳ね返せる技なら、跳ね返す準備をする (ワーク0)
        /// </summary>
        public static void MagicCoat_CheckSideEffWaza(EventHandlerArgs args, uint pokeID)
        {
            var waza = (WazaNo)GetEventVar(args, EventVarLabel.WazaId);
            // The move must be one the battle calculator accepts for reflection.
            bool enable = GetBattleCalc(args).IsMagicCoatEnable(waza)
                && !IsFriendPokeID(args, (uint)GetEventVar(args, EventVarLabel.PokeId), pokeID);
            // Stores the result in work slot 0 for MagicCoat_Wait; a later move overwrites it.
            SetWorkValue(args, 0, enable ? 1 : 0);
        }

        /// <summary>
        /// マジックコート：自分に来た技を無効にし、跳ね返す行動として登録する
        /// </summary>
        public static void MagicCoat_Wait(EventHandlerArgs args, uint pokeID)
        {
            // Does nothing unless MagicCoat_CheckSideEffWaza marked the move as reflectable.
            if (GetWorkValue(args, 0) == 0) return;
            if (GetEventVar(args, EventVarLabel.PokeIdDef) != pokeID) return;
            // The move is nullified first, and the reflection is registered only if that rewrite
            // succeeded.
            if (!RewriteEventVar(args, EventVarLabel.NoeffectFlag, true)) return;
            // The attacker's current position is saved so that the reflected move can be aimed
            // back at it.
            byte atkPokeID = (byte)GetEventVar(args, EventVarLabel.PokeIdAtk);
            ((SectionSharedData)args.SectionSharedData).GetActionSharedDataStack().GetCurrent().MagicCoatParam
                .Add((byte)pokeID, atkPokeID, PokeIDtoPokePos(args, atkPokeID));
        }

        /// <summary>マジックコート：跳ね返したら準備を解く</summary>
        public static void MagicCoat_Reaction(EventHandlerArgs args, uint pokeID) => SetWorkValue(args, 0, 0);

        /// <summary>
        /// 接触技の間、相手側のサイド効果 (ワイドガード等) を休止する (wake で再開)
        /// </summary>
        public static void SleepGuardSideEffects(EventHandlerArgs args, bool wake)
        {
            // The side is taken from the attacker's opponent, which is the defending side.
            BattleSide side = PokeIDtoOpponentSide(args, (uint)GetEventVar(args, EventVarLabel.PokeIdAtk));
            // Sleeps or wakes all side-type factors of that side at once, so every side effect
            // there is affected, not only guard effects.
            if (wake) args.EventSystem.WakeFactors((uint)side, EventFactorType.Side);
            else args.EventSystem.SleepFactors((uint)side, EventFactorType.Side);
        }
    }
}
