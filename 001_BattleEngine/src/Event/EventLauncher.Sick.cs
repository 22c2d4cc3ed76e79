/*
 * Runs the status-condition, stat-rank, flinch, extra-effect-chance and forced-switch steps of a
 * battle as handler events. Each method follows one pattern: Push a variable frame, put fixed
 * inputs in with SetConst, put values that handlers may change in with Set or SetOnce, run
 * CallHandlers for one EventID, read back what the handlers left, then Pop. Every read-back
 * happens between CallHandlers and Pop, so it comes from the frame that call pushed. A SickCont is
 * handed to handlers inside a one-element array registered with Sys.SetWorkObject, so a handler
 * can replace the element and the caller reads it back. Chance checks treat a percent of zero or
 * less as never, 100 or more as always, and anything else as a GetRand(100) roll.
 */
using BattleEngine.Action;
using BattleEngine.Core.Types;
using WazaParam = BattleEngine.BattleEnv.WazaParam;
using BattleEngine.Daldedor.Status;
using BattleEngine.Daldedor.Unit;
using BattleEngine.Section;

namespace BattleEngine.Event
{
    /// <summary>
    /// 状態異常・ランク効果・ひるみ・追加効果・ふきとばしのイベント
    /// </summary>
    public partial class EventLauncher
    {
        // ------------------------------------------------------------------
        // 状態異常
        // ------------------------------------------------------------------

        /// <summary>
        /// 追加効果を防ぐラベル: りんぷん (CONTINUE_FLAG)、ちからずく (SucceedFlag = SuccessFlag)
        /// </summary>
        private void SetAddEffectGuardLabels()
        {
            // Both guard labels start false, so only handlers of the current event can raise them.
            // Callers run this after Push and before CallHandlers, then read the labels back
            // through IsAddEffectGuarded.
            Set(EventVarLabel.CONTINUE_FLAG, false);
            Set(EventVarLabel.SuccessFlag, false);
        }

        /// <summary>
        /// True if any handler set either label. This is only meaningful after
        /// SetAddEffectGuardLabels has cleared both in the same frame.
        /// </summary>
        private bool IsAddEffectGuarded() => GetBool(EventVarLabel.CONTINUE_FLAG) || GetBool(EventVarLabel.SuccessFlag);

        /// <summary>
        /// 技の追加効果の状態異常。発生しなければ None、発生すれば継続パラメータも返す
        /// </summary>
        public WazaSick Event_CheckWazaAddSick(WazaNo waza, BattleUnit attacker, BattleUnit target, out SickCont sickCont)
        {
            // The move's stored continuation data, converted for the attacker, is wrapped in a
            // one-element array. Handlers reach it through SickContAdrs and may replace box[0],
            // and the result is read back at the end.
            var box = new SickCont[] { _mainModule.WazaSickContToBppSickCont(_wazaData.GetSickCont(waza), attacker) };
            Push();
            SetConst(EventVarLabel.PokeIdAtk, attacker.GetID());
            SetConst(EventVarLabel.PokeIdDef, target.GetID());
            SetConst(EventVarLabel.WazaId, (int)waza);
            // SickId and AddPer use Set rather than SetConst, so handlers may change which
            // condition is applied and its chance.
            Set(EventVarLabel.SickId, (int)_wazaData.GetSickID(waza));
            Set(EventVarLabel.AddPer, _wazaData.GetSickPer(waza));
            Sys.SetWorkObject(EventVarLabel.SickContAdrs, box);
            SetAddEffectGuardLabels();
            Set(EventVarLabel.FailFlag, false);
            CallHandlers(EventID.AddSick);
            var sick = (WazaSick)Get(EventVarLabel.SickId);
            int per = Get(EventVarLabel.AddPer);
            // The effect is cancelled if either add-effect guard label or FailFlag was raised. All
            // three are read before Pop.
            bool guard = IsAddEffectGuarded() || GetBool(EventVarLabel.FailFlag);
            Pop();
            // The out value is assigned on every path, even when None is returned below. It holds
            // whatever the handlers left in box[0].
            sickCont = box[0];
            if (guard || sick == WazaSick.None || per <= 0) return WazaSick.None;
            // Below 100 the percent is rolled. For example, with per = 30, a roll of 45 gives 45
            // >= 30 and returns None, while a roll of 12 returns sick. A per of 100 or more skips
            // the roll.
            if (per < 100 && _mainModule.GetRand(100) >= (uint)per) return WazaSick.None;
            return sick;
        }

        /// <summary>状態異常の継続パラメータの調整 (ねばりのかぎづめ等)</summary>
        public void Event_WazaSickCont(BattleUnit attacker, BattleUnit target, WazaSick sick, ref SickCont sickCont)
        {
            // The ref value is copied into a one-element array so handlers can replace it. The
            // caller's variable is overwritten from box[0] after Pop.
            var box = new SickCont[] { sickCont };
            Push();
            SetConst(EventVarLabel.PokeIdAtk, attacker.GetID());
            SetConst(EventVarLabel.PokeIdDef, target.GetID());
            SetConst(EventVarLabel.SickId, (int)sick);
            Sys.SetWorkObject(EventVarLabel.SickContAdrs, box);
            CallHandlers(EventID.WazasickParam);
            Pop();
            sickCont = box[0];
        }

        /// <summary>状態異常のメッセージを差し替える</summary>
        public void Event_GetWazaSickAddStr(WazaSick sick, BattleUnit attacker, BattleUnit target, StrParam strParam)
        {
            Push();
            SetConst(EventVarLabel.PokeIdAtk, attacker.GetID());
            SetConst(EventVarLabel.PokeIdDef, target.GetID());
            SetConst(EventVarLabel.SickId, (int)sick);
            // strParam itself is given to handlers as the work object, so any change a handler
            // makes is seen directly by the caller. Nothing is read back here.
            Sys.SetWorkObject(EventVarLabel.WorkAdrs, strParam);
            CallHandlers(EventID.WazasickStr);
            Pop();
        }

        /// <summary>
        /// 特性・道具などで状態異常にならないか (true = 失敗)。失敗メッセージをハンドラが出したら
        /// isSpecialFailed
        /// </summary>
        public bool Event_WazaSick_CheckFail(BattleUnit attacker, BattleUnit target, WazaSick sick, StatusCause sickCause, out bool isSpecialFailed)
        {
            Push();
            SetConst(EventVarLabel.PokeId, target.GetID());
            // A null attacker is passed as ID 0. The target is exposed under both PokeId and
            // PokeIdDef, so handlers keyed by either label find it.
            SetConst(EventVarLabel.PokeIdAtk, attacker?.GetID() ?? 0);
            SetConst(EventVarLabel.PokeIdDef, target.GetID());
            SetConst(EventVarLabel.SickId, (int)sick);
            SetConst(EventVarLabel.SickCause, (int)sickCause);
            SetOnce(EventVarLabel.FailFlag, false);
            // MessageDisplayed starts false. A handler sets it when it has already shown its own
            // failure text, and the result goes out through isSpecialFailed.
            Set(EventVarLabel.MessageDisplayed, false);
            SetOnce(EventVarLabel.TargetFlag, false);
            SetOnce(EventVarLabel.IsMoveFlag, false);
            SetOnce(EventVarLabel.StatusType, false);
            CallHandlers(EventID.AddsickCheckfail);
            // フラワーベール等 (TargetFlag)・さわぐ (IsMoveFlag)・しんぴのまもり (StatusType) も防ぐ
            bool fail = GetBool(EventVarLabel.FailFlag) || GetBool(EventVarLabel.TargetFlag)
                || GetBool(EventVarLabel.IsMoveFlag) || GetBool(EventVarLabel.StatusType);
            // isSpecialFailed is taken from MessageDisplayed alone and is set apart from the fail
            // result.
            isSpecialFailed = GetBool(EventVarLabel.MessageDisplayed);
            Pop();
            return fail;
        }

        /// <summary>状態異常の基本ルール (タイプ・天候) による失敗を飛ばすか</summary>
        public bool Event_CheckAddSickFailStdSkip(BattleUnit target, BattleUnit attacker, WazaSick sick, StatusCause sickCause)
        {
            Push();
            SetConst(EventVarLabel.PokeIdDef, target.GetID());
            SetConst(EventVarLabel.PokeIdAtk, attacker?.GetID() ?? 0);
            SetConst(EventVarLabel.SickId, (int)sick);
            SetConst(EventVarLabel.SickCause, (int)sickCause);
            // GenFlag starts false. A handler sets it to true to ask that the standard failure
            // rules be skipped, and that value is the return value.
            SetOnce(EventVarLabel.GenFlag, false);
            CallHandlers(EventID.CheckAddsickFailStdSkip);
            bool result = GetBool(EventVarLabel.GenFlag);
            Pop();
            return result;
        }

        /// <summary>
        /// A notification that adding the condition failed. Handlers get the move serial as an int,
        /// and nothing is read back.
        /// </summary>
        public void Event_AddSick_Failed(BattleUnit target, BattleUnit attacker, WazaSick sick, StatusCause sickCause, uint wazaSerial)
        {
            Push();
            SetConst(EventVarLabel.PokeIdDef, target.GetID());
            SetConst(EventVarLabel.PokeIdAtk, attacker?.GetID() ?? 0);
            SetConst(EventVarLabel.SickId, (int)sick);
            SetConst(EventVarLabel.SickCause, (int)sickCause);
            SetConst(EventVarLabel.WazaSerial, (int)wazaSerial);
            CallHandlers(EventID.AddsickFailed);
            Pop();
        }

        /// <summary>
        /// A notification that a Pokémon condition was applied. The continuation data is given to
        /// handlers through a one-element array under SickContAdrs.
        /// </summary>
        public void Event_PokeSickFixed(BattleUnit target, BattleUnit attacker, PokeSick sick, SickCont sickCont)
        {
            var box = new SickCont[] { sickCont };
            Push();
            SetConst(EventVarLabel.PokeIdDef, target.GetID());
            SetConst(EventVarLabel.PokeIdAtk, attacker?.GetID() ?? 0);
            SetConst(EventVarLabel.SickId, (int)sick);
            Sys.SetWorkObject(EventVarLabel.SickContAdrs, box);
            CallHandlers(EventID.PokesickFixed);
            Pop();
        }

        /// <summary>
        /// A notification that a move-caused condition was applied. No result is read back.
        /// </summary>
        public void Event_WazaSickFixed(BattleUnit target, BattleUnit attacker, WazaSick sick)
        {
            Push();
            SetConst(EventVarLabel.PokeIdDef, target.GetID());
            SetConst(EventVarLabel.PokeIdAtk, attacker?.GetID() ?? 0);
            SetConst(EventVarLabel.SickId, (int)sick);
            CallHandlers(EventID.WazasickFixed);
            Pop();
        }

        /// <summary>状態異常ダメージ (ポイズンヒール等で 0 や回復に変わる)</summary>
        public uint Event_SickDamage(BattleUnit unit, WazaSick sick, uint damage)
        {
            Push();
            SetConst(EventVarLabel.PokeId, unit.GetID());
            SetConst(EventVarLabel.SickId, (int)sick);
            // Handlers may rewrite Damage. The result is clamped at zero on return, so a handler
            // value of -5 comes back as 0.
            Set(EventVarLabel.Damage, (int)damage);
            CallHandlers(EventID.SickDamage);
            int result = Get(EventVarLabel.Damage);
            Pop();
            return (uint)System.Math.Max(0, result);
        }

        /// <summary>言うことを聞かず眠ろうとして失敗するか (true = 眠れない)</summary>
        public bool Event_CheckInemuriFail(BattleUnit unit)
        {
            Push();
            SetConst(EventVarLabel.PokeId, unit.GetID());
            // All three flags start false, and any one of them set by a handler makes the sleep
            // attempt fail.
            SetOnce(EventVarLabel.FailFlag, false);
            SetOnce(EventVarLabel.TargetFlag, false);
            SetOnce(EventVarLabel.IsMoveFlag, false);
            CallHandlers(EventID.CheckInemuri);
            // スイートベール等 (TargetFlag)・さわぐ (IsMoveFlag) も眠らせない
            bool result = GetBool(EventVarLabel.FailFlag) || GetBool(EventVarLabel.TargetFlag) || GetBool(EventVarLabel.IsMoveFlag);
            Pop();
            return result;
        }

        // ------------------------------------------------------------------
        // ランク効果
        // ------------------------------------------------------------------

        /// <summary>技のランク効果 (idx 番目) の種類と量 (ハンドラが量を変えられる)</summary>
        public void Event_GetWazaRankEffectValue(WazaNo waza, uint idx, BattleUnit attacker, BattleUnit target, ref WazaRankEffect effect, ref int volume)
        {
            // The kind and base amount come from the move data for index idx. Only the amount is
            // writable by handlers. The kind is passed to them read-only as StatusType.
            effect = _wazaData.GetRankEffect(waza, idx, out volume);
            Push();
            SetConst(EventVarLabel.PokeIdAtk, attacker.GetID());
            SetConst(EventVarLabel.PokeIdDef, target.GetID());
            SetConst(EventVarLabel.WazaId, (int)waza);
            SetConst(EventVarLabel.StatusType, (int)effect);
            Set(EventVarLabel.Volume, volume);
            CallHandlers(EventID.GetRankeffValue);
            volume = Get(EventVarLabel.Volume);
            Pop();
        }

        /// <summary>技のランク追加効果が起きるか</summary>
        public bool Event_CheckAddRankEffectOccur(in WazaParam wazaParam, BattleUnit attacker, BattleUnit target)
        {
            // The chance is always taken from rank effect index 0 of the move.
            int per = _wazaData.GetRankEffectPer(wazaParam.WazaId, 0);
            Push();
            SetConst(EventVarLabel.PokeIdAtk, attacker.GetID());
            SetConst(EventVarLabel.PokeIdDef, target.GetID());
            SetWazaParamVars(wazaParam);
            Set(EventVarLabel.AddPer, per);
            SetAddEffectGuardLabels();
            // Targeting oneself raises AddRankUser, and hitting another Pokémon raises
            // AddRankTarget, so handlers can tell self-boosts from effects on a foe.
            CallHandlers(target == attacker ? EventID.AddRankUser : EventID.AddRankTarget);
            per = Get(EventVarLabel.AddPer);
            bool guard = IsAddEffectGuarded();
            Pop();
            if (guard || per <= 0) return false;
            // With per = 100 no roll happens and this returns true. With per = 0, or when guarded,
            // it returns false before any roll.
            return per >= 100 || _mainModule.GetRand(100) < (uint)per;
        }

        /// <summary>ランク効果の量の変化 (たんじゅん・あまのじゃく)</summary>
        public int Event_RankValueChange(BattleUnit target, WazaRankEffect effect, byte atkPokeID, ushort itemID, int volume)
        {
            Push();
            SetConst(EventVarLabel.PokeId, target.GetID());
            // The attacker arrives as a raw ID, and the item ID is passed so handlers can react to
            // item-caused changes. The returned Volume may differ in size or sign from the input.
            SetConst(EventVarLabel.PokeIdAtk, atkPokeID);
            SetConst(EventVarLabel.StatusType, (int)effect);
            SetConst(EventVarLabel.Item, itemID);
            Set(EventVarLabel.Volume, volume);
            CallHandlers(EventID.RankvalueChange);
            int result = Get(EventVarLabel.Volume);
            Pop();
            return result;
        }

        /// <summary>ランク効果が防がれないか (true = 成功)</summary>
        public bool Event_CheckRankEffectSuccess(BattleUnit target, WazaRankEffect effect, byte atkPokeID, int volume, RankEffectCause cause, uint rankEffSerial)
        {
            Push();
            SetConst(EventVarLabel.PokeId, target.GetID());
            // The target is set under both PokeId and PokeIdDef. The return value is the negation
            // of the combined failure flags, so true means the rank change goes through.
            SetConst(EventVarLabel.PokeIdDef, target.GetID());
            SetConst(EventVarLabel.PokeIdAtk, atkPokeID);
            SetConst(EventVarLabel.StatusType, (int)effect);
            SetConst(EventVarLabel.Volume, volume);
            Set(EventVarLabel.RankeffectCause, (int)cause);
            SetConst(EventVarLabel.WazaSerial, (int)rankEffSerial);
            SetOnce(EventVarLabel.FailFlag, false);
            SetOnce(EventVarLabel.Temp0, false);
            CallHandlers(EventID.RankeffLastCheck);
            // クリアボディ等のランクダウンガードは Temp0 で防ぐ
            bool fail = GetBool(EventVarLabel.FailFlag) || GetBool(EventVarLabel.Temp0);
            Pop();
            return !fail;
        }

        /// <summary>
        /// A notification that a rank change was blocked. rankEffSerial tells handlers which
        /// attempt failed.
        /// </summary>
        public void Event_RankEffect_Failed(BattleUnit target, uint rankEffSerial)
        {
            Push();
            SetConst(EventVarLabel.PokeId, target.GetID());
            SetConst(EventVarLabel.WazaSerial, (int)rankEffSerial);
            CallHandlers(EventID.RankeffFailed);
            Pop();
        }

        /// <summary>
        /// A notification sent after a rank change is applied, with the final effect and amount.
        /// </summary>
        public void Event_RankEffect_Fix(byte atkPokeID, BattleUnit target, WazaRankEffect effect, int volume)
        {
            Push();
            SetConst(EventVarLabel.PokeId, target.GetID());
            SetConst(EventVarLabel.PokeIdAtk, atkPokeID);
            SetConst(EventVarLabel.StatusType, (int)effect);
            SetConst(EventVarLabel.Volume, volume);
            CallHandlers(EventID.RankeffFixed);
            Pop();
        }

        /// <summary>ランク効果を跳ね返すか (ミラーアーマー)</summary>
        public bool Event_CheckRankEffectReflect(BattleUnit target, byte atkPokeID, WazaRankEffect effect, int volume, RankEffectCause cause)
        {
            Push();
            SetConst(EventVarLabel.PokeIdDef, target.GetID());
            SetConst(EventVarLabel.PokeIdAtk, atkPokeID);
            SetConst(EventVarLabel.StatusType, (int)effect);
            SetConst(EventVarLabel.Volume, volume);
            SetConst(EventVarLabel.RankeffectCause, (int)cause);
            // ReflectFlag starts false. True means a handler has chosen to send the change back
            // toward the attacker.
            SetOnce(EventVarLabel.ReflectFlag, false);
            CallHandlers(EventID.RankeffReflectCheck);
            bool result = GetBool(EventVarLabel.ReflectFlag);
            Pop();
            return result;
        }

        /// <summary>
        /// A notification that a rank change was reflected. No result is read back.
        /// </summary>
        public void Event_RankEffectReflect(BattleUnit target, byte atkPokeID, WazaRankEffect effect, int volume)
        {
            Push();
            SetConst(EventVarLabel.PokeIdDef, target.GetID());
            SetConst(EventVarLabel.PokeIdAtk, atkPokeID);
            SetConst(EventVarLabel.StatusType, (int)effect);
            SetConst(EventVarLabel.Volume, volume);
            CallHandlers(EventID.RankeffReflectFixed);
            Pop();
        }

        /// <summary>
        /// A notification that a move's rank effect was applied to the target.
        /// </summary>
        public void Event_WazaRankEffectFixed(BattleUnit target, WazaNo waza, WazaRankEffect effect, int volume)
        {
            Push();
            SetConst(EventVarLabel.PokeIdDef, target.GetID());
            SetConst(EventVarLabel.WazaId, (int)waza);
            SetConst(EventVarLabel.StatusType, (int)effect);
            SetConst(EventVarLabel.Volume, volume);
            CallHandlers(EventID.WazaRankeffFixed);
            Pop();
        }

        // ------------------------------------------------------------------
        // ひるみ・追加効果
        // ------------------------------------------------------------------

        /// <summary>技のひるみ確率 (おうじゃのしるし等で上がる)</summary>
        public uint Event_GetWazaShrinkPer(WazaNo waza, BattleUnit attacker)
        {
            Push();
            SetConst(EventVarLabel.PokeIdAtk, attacker.GetID());
            SetConst(EventVarLabel.WazaId, (int)waza);
            // The move's base flinch percent is seeded as AddDefaultPer, and handlers may adjust
            // it before the flags below are applied.
            Set(EventVarLabel.AddDefaultPer, _wazaData.GetShrinkPer(waza));
            Set(EventVarLabel.SuccessFlag, false);
            Set(EventVarLabel.SHRINK_DOUBLE_FLAG, false);
            CallHandlers(EventID.WazaShrinkPer);
            int result = Get(EventVarLabel.AddDefaultPer);
            // てんのめぐみは確率を倍に (SHRINK_DOUBLE_FLAG)、ちからずくはひるませない (SucceedFlag)
            if (GetBool(EventVarLabel.SHRINK_DOUBLE_FLAG)) result *= 2;
            if (GetBool(EventVarLabel.SuccessFlag)) result = 0;
            Pop();
            // Negative values are clamped to 0 before the cast to uint.
            return (uint)System.Math.Max(0, result);
        }

        /// <summary>ひるむか (せいしんりょく等で防ぐ)</summary>
        public bool Event_CheckShrink(BattleUnit target, uint percentage)
        {
            Push();
            SetConst(EventVarLabel.PokeIdDef, target.GetID());
            // The incoming percent is writable, so handlers may change it. FailFlag, Temp0 and
            // CONTINUE_FLAG each block the flinch.
            Set(EventVarLabel.AddPer, (int)percentage);
            SetOnce(EventVarLabel.FailFlag, false);
            Set(EventVarLabel.Temp0, false);
            Set(EventVarLabel.CONTINUE_FLAG, false);
            CallHandlers(EventID.ShrinkCheck);
            // せいしんりょく (Temp0)・りんぷん (CONTINUE_FLAG) もひるみを防ぐ
            bool fail = GetBool(EventVarLabel.FailFlag) || GetBool(EventVarLabel.Temp0) || GetBool(EventVarLabel.CONTINUE_FLAG);
            int per = Get(EventVarLabel.AddPer);
            Pop();
            if (fail || per <= 0) return false;
            // For example, per = 25 flinches only when the roll is below 25, and per >= 100 always
            // flinches without rolling.
            return per >= 100 || _mainModule.GetRand(100) < (uint)per;
        }

        /// <summary>
        /// A notification that a flinch was prevented. No result is read back.
        /// </summary>
        public void Event_FailShrink(BattleUnit target)
        {
            Push();
            SetConst(EventVarLabel.PokeIdDef, target.GetID());
            CallHandlers(EventID.ShrinkFail);
            Pop();
        }

        /// <summary>特殊な追加効果の確率 (てんのめぐみ等)</summary>
        public uint Event_CheckSpecialWazaAdditionalPer(byte atkPokeID, byte defPokeID, uint defaultPer)
        {
            Push();
            SetConst(EventVarLabel.PokeIdAtk, atkPokeID);
            SetConst(EventVarLabel.PokeIdDef, defPokeID);
            // The default percent is writable by handlers. A negative result is returned as 0.
            Set(EventVarLabel.AddPer, (int)defaultPer);
            CallHandlers(EventID.SpAdditionalPer);
            int result = Get(EventVarLabel.AddPer);
            Pop();
            return (uint)System.Math.Max(0, result);
        }

        // ------------------------------------------------------------------
        // ふきとばし
        // ------------------------------------------------------------------

        /// <summary>ふきとばしが防がれるか (きゅうばん・ねをはる)</summary>
        public void Event_CheckPushOutFail(out bool isFail, out bool isDisplayedMessage, BattleUnit attacker, BattleUnit target)
        {
            Push();
            SetConst(EventVarLabel.PokeIdAtk, attacker.GetID());
            SetConst(EventVarLabel.PokeIdDef, target.GetID());
            SetOnce(EventVarLabel.FailFlag, false);
            // FailFlag and MessageDisplayed are reported separately, so a caller can know a
            // handler already explained the failure.
            Set(EventVarLabel.MessageDisplayed, false);
            CallHandlers(EventID.CheckPushout);
            isFail = GetBool(EventVarLabel.FailFlag);
            isDisplayedMessage = GetBool(EventVarLabel.MessageDisplayed);
            Pop();
        }

        /// <summary>退場させる技の演出番号</summary>
        public ushort Event_CheckPushOutEffectNo(BattleUnit attacker, WazaNo waza)
        {
            Push();
            SetConst(EventVarLabel.PokeIdAtk, attacker.GetID());
            SetConst(EventVarLabel.WazaId, (int)waza);
            // EffectNo starts at 0, which is returned if no handler sets it. The int result is
            // cast to ushort on return.
            Set(EventVarLabel.EffectNo, 0);
            CallHandlers(EventID.PushoutEffectNo);
            int result = Get(EventVarLabel.EffectNo);
            Pop();
            return (ushort)result;
        }
    }
}
