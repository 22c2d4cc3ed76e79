/*
 * Turns battle happenings into event dispatches: turn boundaries, actions, escape attempts,
 * switching in and out, fainting, ability and item changes, weather, terrain and side effects.
 * Each method opens a frame with Push and stores its inputs. It seeds result labels with Set,
 * SetOnce or SetMul, runs CallHandlers for one or more event IDs, reads the results back, then
 * calls Pop. Query methods return what handlers left in the seeded labels, so the seed is the
 * answer when no handler reacts. Some item methods run a second full frame nested inside the
 * first.
 */
using BattleEngine.Action;
using BattleEngine.Core.Math;
using BattleEngine.Core.Types;
using BattleEngine.Daldedor.Status;
using BattleEngine.Daldedor.Unit;
using BattleEngine.Field;
using BattleEngine.Section;

namespace BattleEngine.Event
{
    /// <summary>
    /// ターン・行動・入退場・とくせい・どうぐ・天候・場のイベント
    /// </summary>
    public partial class EventLauncher
    {
        /// <summary>ポケモンIDだけを積んで呼ぶイベント</summary>
        private void CallPokeEvent(EventID eventId, byte pokeId)
        {
            // Throughout this class, values handlers produce are read between CallHandlers and the
            // matching Pop, while the frame opened here is still current.
            Push();
            SetConst(EventVarLabel.PokeId, pokeId);
            CallHandlers(eventId);
            Pop();
        }

        /// <summary>変数を積まずに呼ぶイベント</summary>
        private void CallSimpleEvent(EventID eventId)
        {
            Push();
            CallHandlers(eventId);
            Pop();
        }

        // ------------------------------------------------------------------
        // ターン
        // ------------------------------------------------------------------

        public void Event_TurnStart() => CallSimpleEvent(EventID.TurnStart);

        public void Event_TurnEnd() => CallSimpleEvent(EventID.TurnEnd);

        /// <summary>ターンチェック (TurncheckBegin/End/Done)。pokeID 0 は場全体</summary>
        public void Event_TurnCheck(byte pokeID, EventID eventID) => CallPokeEvent(eventID, pokeID);

        // ------------------------------------------------------------------
        // 行動
        // ------------------------------------------------------------------

        public void Event_ActProcStart(PokeAction action)
        {
            Push();
            SetConst(EventVarLabel.PokeId, action.Unit.GetID());
            SetConst(EventVarLabel.Action, (int)action.ActionCategory);
            // The move is read from FightParam whatever the action category is.
            SetConst(EventVarLabel.WazaId, (int)action.FightParam.Waza);
            CallHandlers(EventID.ActprocStart);
            Pop();
        }

        public void Event_ActProcCanceled(PokeAction action)
        {
            Push();
            SetConst(EventVarLabel.PokeId, action.Unit.GetID());
            SetConst(EventVarLabel.Action, (int)action.ActionCategory);
            SetConst(EventVarLabel.WazaId, (int)action.FightParam.Waza);
            CallHandlers(EventID.ActprocCanceled);
            Pop();
        }

        public void Event_ActProcEnd(BattleUnit unit, PokeActionCategory actionCategory)
        {
            Push();
            SetConst(EventVarLabel.PokeId, unit.GetID());
            SetConst(EventVarLabel.Action, (int)actionCategory);
            // The end of an action, like entry in Event_AfterMemberIn, is tagged with the full
            // item reaction set.
            SetConst(EventVarLabel.ItemReaction, (int)ItemReactionBit.Full);
            CallHandlers(EventID.ActprocEnd);
            Pop();
        }

        public void Event_BeforeFight(BattleUnit unit, WazaNo waza)
        {
            Push();
            SetConst(EventVarLabel.PokeId, unit.GetID());
            SetConst(EventVarLabel.WazaId, (int)waza);
            CallHandlers(EventID.BeforeFight);
            Pop();
        }

        /// <summary>特殊優先度 (先制のつめ等)。ハンドラが書いた値を返す</summary>
        public int Event_CheckSpecialActPriority(BattleUnit unit, WazaNo waza)
        {
            Push();
            SetConst(EventVarLabel.PokeId, unit.GetID());
            SetConst(EventVarLabel.WazaId, (int)waza);
            // The label is seeded with 1, so a unit that no handler touches returns 1.
            SetOnce(EventVarLabel.SpPriority, 1);
            CallHandlers(EventID.CheckSpPriority);
            int result = Get(EventVarLabel.SpPriority);
            Pop();
            return result;
        }

        public ushort Event_CalcAgility(BattleUnit unit, bool isTrickRoomApply)
        {
            Push();
            SetConst(EventVarLabel.PokeId, unit.GetID());
            SetConst(EventVarLabel.GenFlag, isTrickRoomApply);
            // The ratio starts at Fx32.One, so with no handler the speed passes through unchanged.
            SetMul(EventVarLabel.Ratio, Fx32.One, Fx32.FromDouble(0.1), Fx32.FromDouble(32));
            Set(EventVarLabel.Agility, unit.GetAgility());
            Set(EventVarLabel.IsLargeAgility, false);
            CallHandlers(EventID.CalcAgility);
            int agility = Get(EventVarLabel.Agility);
            // Speed is shifted into fixed point, multiplied by the ratio and truncated back with
            // Whole. For example, speed 100 with ratio 1.5 gives 150.
            agility = Fx32.Mul(new Fx32(agility << Fx32.Shift), GetFx(EventVarLabel.Ratio)).Whole();
            // トリックルーム: 遅いほど先に動く
            if (isTrickRoomApply && GetBool(EventVarLabel.IsLargeAgility))
                agility = BattleConstants.AgilityMax - System.Math.Min(agility, BattleConstants.AgilityMax);
            Pop();
            // The value is clamped to 0..65535 so the ushort cast cannot wrap.
            return (ushort)System.Math.Clamp(agility, 0, ushort.MaxValue);
        }

        // ------------------------------------------------------------------
        // 逃げる
        // ------------------------------------------------------------------

        public bool Event_SkipNigeruCalc(BattleUnit unit)
        {
            Push();
            SetConst(EventVarLabel.PokeId, unit.GetID());
            // GenFlag defaults to false, so the result is true only if a handler sets it.
            SetOnce(EventVarLabel.GenFlag, false);
            CallHandlers(EventID.SkipNigeruCalc);
            bool result = GetBool(EventVarLabel.GenFlag);
            Pop();
            return result;
        }

        /// <summary>逃げられないか (true = 逃げられない)</summary>
        public bool Event_CheckNigeruForbid(BattleUnit unit)
        {
            Push();
            SetConst(EventVarLabel.PokeId, unit.GetID());
            // FailFlag is seeded false, so a unit nothing blocks returns false, and true means it
            // cannot flee.
            SetOnce(EventVarLabel.FailFlag, false);
            CallHandlers(EventID.NigeruForbid);
            bool result = GetBool(EventVarLabel.FailFlag);
            Pop();
            return result;
        }

        /// <summary>逃げるときの特殊メッセージを出したか</summary>
        public bool Event_NigeruExMessage(BattleUnit unit)
        {
            Push();
            SetConst(EventVarLabel.PokeId, unit.GetID());
            // The result is false unless a handler reports that it showed its own message.
            SetOnce(EventVarLabel.MessageDisplayed, false);
            CallHandlers(EventID.NigeruExmsg);
            bool result = GetBool(EventVarLabel.MessageDisplayed);
            Pop();
            return result;
        }

        // ------------------------------------------------------------------
        // 入場・退場・移動・死亡
        // ------------------------------------------------------------------

        public void Event_AfterMemberIn(BattleUnit unit, EventID eventID)
        {
            Push();
            SetConst(EventVarLabel.PokeId, unit.GetID());
            SetConst(EventVarLabel.ItemReaction, (int)ItemReactionBit.Full);
            CallHandlers(eventID);
            Pop();
        }

        /// <summary>休止中のファクターも起こしてから呼ぶ入場イベント</summary>
        public void Event_AfterMemberInForce(BattleUnit unit, EventID eventID)
        {
            // The unit's ability and item factors are woken first because EventHandlerList skips
            // sleeping factors, and they would otherwise miss this entry event.
            Sys.WakeFactors(unit.GetID(), EventFactorType.Tokusei);
            Sys.WakeFactors(unit.GetID(), EventFactorType.Item);
            Event_AfterMemberIn(unit, eventID);
        }

        public void Event_AfterMemberInComp() => CallSimpleEvent(EventID.MemberInComp);

        public void Event_MemberOutFixed(BattleUnit unit) => CallPokeEvent(EventID.MemberOutFixed, unit.GetID());

        public void Event_ChangePokeBefore(BattleUnit unit) => CallPokeEvent(EventID.ChangePokeBefore, unit.GetID());

        public void Event_AfterMove(BattleUnit unit) => CallPokeEvent(EventID.AfterMove, unit.GetID());

        public void Event_BeforeDead(BattleUnit unit) => CallPokeEvent(EventID.NotifyDead, unit.GetID());

        public void Event_PokeDeadAfter(byte pokeID) => CallPokeEvent(EventID.DeadAfter, pokeID);

        public void Event_PokeDeadActionAfter(byte pokeID) => CallPokeEvent(EventID.DeadActionAfter, pokeID);

        public void Event_KillHandler(BattleUnit target, byte attackerID)
        {
            Push();
            // Attacker and defender go in separate labels, and no PokeId is set.
            SetConst(EventVarLabel.PokeIdAtk, attackerID);
            SetConst(EventVarLabel.PokeIdDef, target.GetID());
            CallHandlers(EventID.KillHandler);
            Pop();
        }

        public void Event_DasshutuPackLaunch() => CallSimpleEvent(EventID.DassyutupackLaunch);

        // ------------------------------------------------------------------
        // とくせい
        // ------------------------------------------------------------------

        public void Event_ChangeTokuseiBefore(byte pokeID, TokuseiNo prevTokusei, TokuseiNo nextTokusei)
        {
            Push();
            SetConst(EventVarLabel.PokeId, pokeID);
            SetConst(EventVarLabel.TokuseiPrev, (int)prevTokusei);
            SetConst(EventVarLabel.TokuseiNext, (int)nextTokusei);
            // Both events run in one frame, so handlers of either see the same previous and next
            // ability. The plain event's handlers all run before the Force ones.
            CallHandlers(EventID.ChangeTokuseiBefore);
            CallHandlers(EventID.ChangeTokuseiBeforeForce);
            Pop();
        }

        public void Event_ChangeTokuseiAfter(byte pokeID) => CallPokeEvent(EventID.ChangeTokuseiAfter, pokeID);

        /// <summary>とくせいを書き換えられるか</summary>
        public bool Event_CheckTokuseiChangeEnable(byte pokeID, TokuseiNo tokusei, AbilityChangeCause cause)
        {
            Push();
            SetConst(EventVarLabel.PokeId, pokeID);
            SetConst(EventVarLabel.TokuseiNext, (int)tokusei);
            SetConst(EventVarLabel.TokuseiChangeCause, (int)cause);
            // FailFlag is false by default, so with no handler the change is allowed. The result
            // is negated, so true means enabled, unlike the other check methods here, which return
            // true on failure.
            SetOnce(EventVarLabel.FailFlag, false);
            CallHandlers(EventID.TokuseiChangeCheckfail);
            bool fail = GetBool(EventVarLabel.FailFlag);
            Pop();
            return !fail;
        }

        public void Event_TokuseiChangeFailed(byte pokeID, TokuseiNo tokusei, AbilityChangeCause cause)
        {
            // The inputs match Event_CheckTokuseiChangeEnable, so handlers reacting to a blocked
            // change see the same ability and cause.
            Push();
            SetConst(EventVarLabel.PokeId, pokeID);
            SetConst(EventVarLabel.TokuseiNext, (int)tokusei);
            SetConst(EventVarLabel.TokuseiChangeCause, (int)cause);
            CallHandlers(EventID.TokuseiChangeFailed);
            Pop();
        }

        public void Event_TokuseiDisabled(BattleUnit unit) => CallPokeEvent(EventID.TokuseiDisable, unit.GetID());

        public void Event_NotifyAirLock() => CallSimpleEvent(EventID.NotifyAirlock);

        /// <summary>追加とくせい (きんちょうかん等) を result に詰め、その数を返す</summary>
        public byte Event_GetAdditionalTokusei(byte pokeID, ushort[] result)
        {
            Push();
            SetConst(EventVarLabel.PokeId, pokeID);
            Set(EventVarLabel.AdditionalTokuseiNum, 0);
            Set(EventVarLabel.AdditionalTokuseiNo1, 0);
            Set(EventVarLabel.AdditionalTokuseiNo2, 0);
            CallHandlers(EventID.AdditionalTokusei);
            // The count is capped at 2 and at the array's length, and slot labels are read only up
            // to it. Handlers reporting 3 with an array of 4 give 2, while a negative count writes
            // nothing and returns 0.
            int num = System.Math.Min(Get(EventVarLabel.AdditionalTokuseiNum), System.Math.Min(result.Length, 2));
            if (num > 0) result[0] = (ushort)Get(EventVarLabel.AdditionalTokuseiNo1);
            if (num > 1) result[1] = (ushort)Get(EventVarLabel.AdditionalTokuseiNo2);
            Pop();
            return (byte)System.Math.Max(num, 0);
        }

        // ------------------------------------------------------------------
        // どうぐ
        // ------------------------------------------------------------------

        public void Event_CheckItemReaction(BattleUnit unit, ItemReactionBit reactionType)
        {
            Push();
            SetConst(EventVarLabel.PokeId, unit.GetID());
            SetConst(EventVarLabel.ItemReaction, (int)reactionType);
            // The reaction type comes from the caller, unlike the Full value that entry and action
            // end pass.
            CallHandlers(EventID.CheckItemReaction);
            Pop();
        }

        /// <summary>道具を使えないか (true = 使えない)</summary>
        public bool Event_CheckItemEquipFail(BattleUnit unit, ushort itemID)
        {
            Push();
            SetConst(EventVarLabel.PokeId, unit.GetID());
            SetConst(EventVarLabel.Item, itemID);
            // The method returns true when the item cannot be used, and false when no handler
            // objects.
            SetOnce(EventVarLabel.FailFlag, false);
            CallHandlers(EventID.CheckItemequipFail);
            bool fail = GetBool(EventVarLabel.FailFlag);
            Pop();
            return fail;
        }

        /// <summary>
        /// 持ち物の効果を発動させる。ハンドラが効果を使ったら true
        /// </summary>
        public bool Event_ItemEquip(BattleUnit unit, out bool needTokuseiWindowDisplay, out bool isForceTokuseiWindow)
        {
            Push();
            SetConst(EventVarLabel.PokeId, unit.GetID());
            SetConst(EventVarLabel.Item, unit.GetItem());
            // KinomiEffectUp is found by a nested call that pushes and pops its own frame before
            // this frame's constant is stored.
            SetConst(EventVarLabel.KinomiEffectUp, Event_CheckKinomiEffectUpRaw(unit) ? 1 : 0);
            Set(EventVarLabel.ItemuseFlag, false);
            Set(EventVarLabel.TokuseiWindowDisplay, false);
            // GenFlag is reused here as the output that forces the ability window.
            Set(EventVarLabel.GenFlag, false);
            SetItemUsedLabels();
            CallHandlers(EventID.UseItem);
            bool used = GetItemUsed();
            needTokuseiWindowDisplay = GetBool(EventVarLabel.TokuseiWindowDisplay);
            isForceTokuseiWindow = GetBool(EventVarLabel.GenFlag);
            Pop();
            return used;
        }

        /// <summary>
        /// 他のポケモンの道具を一時的に使う (ついばむ・なげつける)。ハンドラが効果を使ったら true
        /// </summary>
        public bool Event_ItemEquipTmp(BattleUnit unit, byte atkPokeID, out bool needTokuseiWindowDisplay)
        {
            Push();
            // Unlike Event_ItemEquip, no Item label is set and the attacker's ID is passed, and
            // UseItemTmp is dispatched instead of UseItem.
            SetConst(EventVarLabel.PokeId, unit.GetID());
            SetConst(EventVarLabel.PokeIdAtk, atkPokeID);
            SetConst(EventVarLabel.KinomiEffectUp, Event_CheckKinomiEffectUpRaw(unit) ? 1 : 0);
            Set(EventVarLabel.ItemuseFlag, false);
            Set(EventVarLabel.TokuseiWindowDisplay, false);
            SetItemUsedLabels();
            CallHandlers(EventID.UseItemTmp);
            bool used = GetItemUsed();
            needTokuseiWindowDisplay = GetBool(EventVarLabel.TokuseiWindowDisplay);
            Pop();
            return used;
        }

        /// <summary>道具を使ったと答えるラベル (ItemuseFlag のほか、道具ハンドラの RetFlag・IsContinueAction・DamageDeadEnd)</summary>
        private void SetItemUsedLabels()
        {
            // These labels are cleared before CallHandlers, so a true value can only come from
            // this dispatch's handlers.
            Set(EventVarLabel.RetFlag, false);
            Set(EventVarLabel.IsContinueAction, false);
            Set(EventVarLabel.DamageDeadEnd, false);
        }

        /// <summary>
        /// With no handler all four stay false, so the item counts as unused.
        /// </summary>
        private bool GetItemUsed() => GetBool(EventVarLabel.ItemuseFlag) || GetBool(EventVarLabel.RetFlag) || GetBool(EventVarLabel.IsContinueAction) || GetBool(EventVarLabel.DamageDeadEnd);

        /// <summary>きのみの効果が上がるか (じゅくせい)</summary>
        private bool Event_CheckKinomiEffectUpRaw(BattleUnit unit)
        {
            Push();
            SetConst(EventVarLabel.PokeId, unit.GetID());
            // The label starts false, so the berry effect is not boosted unless a handler sets it.
            Set(EventVarLabel.KinomiEffectUp, false);
            CallHandlers(EventID.CheckKinomiEffectUp);
            bool result = GetBool(EventVarLabel.KinomiEffectUp);
            Pop();
            return result;
        }

        public void Event_AfterItemEquip(BattleUnit unit, ushort itemID, bool isKinomiCheckEnable)
        {
            Push();
            SetConst(EventVarLabel.PokeId, unit.GetID());
            SetConst(EventVarLabel.Item, itemID);
            SetConst(EventVarLabel.KinomiFlag, isKinomiCheckEnable);
            CallHandlers(EventID.AfterItemequip);
            Pop();
        }

        /// <summary>道具をセットできないか (true = 失敗)</summary>
        public bool Event_CheckItemSet(BattleUnit unit, ushort itemID)
        {
            Push();
            SetConst(EventVarLabel.PokeId, unit.GetID());
            SetConst(EventVarLabel.Item, itemID);
            // The method returns true on failure, following the same FailFlag pattern as
            // Event_CheckItemEquipFail.
            SetOnce(EventVarLabel.FailFlag, false);
            CallHandlers(EventID.ItemsetCheck);
            bool fail = GetBool(EventVarLabel.FailFlag);
            Pop();
            return fail;
        }

        public void Event_ItemSetFailed(BattleUnit unit) => CallPokeEvent(EventID.ItemsetFailed, unit.GetID());

        public void Event_ItemSetDecide(BattleUnit unit, ushort nextItemID)
        {
            Push();
            SetConst(EventVarLabel.PokeId, unit.GetID());
            SetConst(EventVarLabel.Item, nextItemID);
            CallHandlers(EventID.ItemsetDecide);
            Pop();
        }

        public void Event_ItemSetFixed(BattleUnit unit) => CallPokeEvent(EventID.ItemsetFixed, unit.GetID());

        /// <summary>こだわり系のファクターがあるか</summary>
        public bool Event_CheckKodawariFactorExist(BattleUnit unit)
        {
            Push();
            SetConst(EventVarLabel.PokeId, unit.GetID());
            Set(EventVarLabel.GenFlag, false);
            CallHandlers(EventID.CheckKodawariFactor);
            bool result = GetBool(EventVarLabel.GenFlag);
            Pop();
            return result;
        }

        // ------------------------------------------------------------------
        // 天候・場
        // ------------------------------------------------------------------

        /// <summary>場の天候 (ハンドラが書き換えられる、エアロック等)</summary>
        public BattleWeather Event_GetWeather()
        {
            Push();
            // The starting weather comes from the field status. Handlers may replace the Weather
            // label as well as set CONTINUE_FLAG.
            Set(EventVarLabel.Weather, (int)_battleEnv.GetFieldStatus().GetWeather());
            Set(EventVarLabel.CONTINUE_FLAG, false);
            CallHandlers(EventID.WeatherCheck);
            // エアロック等は天候の影響を消す (CONTINUE_FLAG)
            var result = GetBool(EventVarLabel.CONTINUE_FLAG) ? BattleWeather.None : (BattleWeather)Get(EventVarLabel.Weather);
            Pop();
            return result;
        }

        /// <summary>ポケモンごとの天候 (ばんのうがさ等)</summary>
        public BattleWeather Event_CheckLocalWeather(byte pokeID, BattleWeather weather)
        {
            Push();
            SetConst(EventVarLabel.PokeId, pokeID);
            // The label starts from the caller's weather, which handlers may rewrite for this one
            // unit.
            Set(EventVarLabel.Weather, (int)weather);
            Set(EventVarLabel.FailFlag, false);
            CallHandlers(EventID.WeatherLocalCheck);
            // ばんのうがさは晴れ・雨を受けない (FailFlag)
            var result = GetBool(EventVarLabel.FailFlag) ? BattleWeather.None : (BattleWeather)Get(EventVarLabel.Weather);
            Pop();
            return result;
        }

        public void Event_AfterChangeWeather(BattleWeather weather)
        {
            Push();
            SetConst(EventVarLabel.Weather, (int)weather);
            CallHandlers(EventID.WeatherChangeAfter);
            Pop();
        }

        /// <summary>天候ダメージ量 (0 なら反応しない)</summary>
        public int Event_CheckWeatherReaction(BattleUnit unit, BattleWeather weather, uint damage)
        {
            Push();
            SetConst(EventVarLabel.PokeId, unit.GetID());
            SetConst(EventVarLabel.Weather, (int)weather);
            // The uint damage is stored as int. Handlers may change the amount as well as cancel
            // it.
            Set(EventVarLabel.Damage, (int)damage);
            Set(EventVarLabel.Temp0, false);
            CallHandlers(EventID.WeatherReaction);
            // アイスボディ等が天候に反応した (Temp0) ならダメージは受けない
            int result = GetBool(EventVarLabel.Temp0) ? 0 : Get(EventVarLabel.Damage);
            Pop();
            return result;
        }

        /// <summary>天候技の継続ターン数 (しめったいわ等で延びる)</summary>
        public byte Event_WazaWeatherTurnUp(BattleWeather weather, BattleUnit attacker)
        {
            Push();
            SetConst(EventVarLabel.PokeIdAtk, attacker.GetID());
            SetConst(EventVarLabel.Weather, (int)weather);
            // The count starts at 0, so the result is 0 unless a handler writes a turn count. The
            // value is then cast to byte.
            Set(EventVarLabel.TurnCount, 0);
            CallHandlers(EventID.WazaWeatherTurncnt);
            int result = Get(EventVarLabel.TurnCount);
            Pop();
            return (byte)result;
        }

        /// <summary>重さの倍率 (ライトメタル・ヘビーメタル・かるいし)</summary>
        public Fx32 Event_GetWeightRatio(BattleUnit unit)
        {
            Push();
            SetConst(EventVarLabel.PokeId, unit.GetID());
            // The ratio starts at Fx32.One, so a unit with no weight-changing handler keeps ratio
            // 1.0.
            SetMul(EventVarLabel.Ratio, Fx32.One, Fx32.Zero, Fx32.Zero);
            CallHandlers(EventID.WeightRatio);
            Fx32 result = GetFx(EventVarLabel.Ratio);
            Pop();
            return result;
        }

        public void Event_ChangeGroundBefore(byte pokeID, BattleGround ground, ref SickCont cont)
        {
            Push();
            SetConst(EventVarLabel.PokeId, pokeID);
            SetConst(EventVarLabel.Ground, (int)ground);
            // The turn count is seeded from cont's maximum and written back through WithTurn, so a
            // handler changing it changes the caller's SickCont. For example, a handler raising 5
            // to 8 hands back cont.WithTurn(8).
            Set(EventVarLabel.TurnCount, cont.GetTurnMax());
            CallHandlers(EventID.ChangeGroundBefore);
            cont = cont.WithTurn((byte)Get(EventVarLabel.TurnCount));
            Pop();
        }

        public void Event_ChangeGroundAfter(byte pokeID, BattleGround ground)
        {
            Push();
            SetConst(EventVarLabel.PokeId, pokeID);
            SetConst(EventVarLabel.Ground, (int)ground);
            CallHandlers(EventID.ChangeGroundAfter);
            Pop();
        }

        public void Event_ChangeFieldAfter(byte pokeID, FieldEffectType effect)
        {
            Push();
            SetConst(EventVarLabel.PokeId, pokeID);
            SetConst(EventVarLabel.Field, (int)effect);
            CallHandlers(EventID.ChangeFieldAfter);
            Pop();
        }

        public void Event_CheckSideEffectParam(byte pokeID, BtlSideEffect effect, BattleSide side, ref SickCont cont)
        {
            // A ref parameter cannot be stored in an object, so the value travels in a one-element
            // array that handlers reach through the SickContAdrs work object. box[0] is copied
            // back to cont after Pop.
            var box = new SickCont[] { cont };
            Push();
            SetConst(EventVarLabel.PokeId, pokeID);
            SetConst(EventVarLabel.SideEffect, (int)effect);
            SetConst(EventVarLabel.Side, (int)side);
            Sys.SetWorkObject(EventVarLabel.SickContAdrs, box);
            CallHandlers(EventID.CheckSideeffParam);
            Pop();
            cont = box[0];
        }
    }
}
