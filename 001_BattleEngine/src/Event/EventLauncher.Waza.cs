/*
 * Runs the move-related battle events. Each public method puts its label writes and reads between
 * Push and Pop. It first writes the attacker, move, targets and parameter values into event
 * labels, then calls CallHandlers for one or more EventIDs. Before Pop it reads back the labels
 * that handlers may rewrite, and returns them as a flag, Pokémon ID, volume or fail cause, or
 * writes them into a ref WazaParam. SetTargets, SetWazaParamVars and SetActionDescVars keep the
 * label layout the same across events. WazaExecuteFailLabels and WazaSuccessLabels gather answers
 * that different move handlers write under different labels.
 */
using BattleEngine.Action;
using BattleEngine.Core.Math;
using BattleEngine.Core.Types;
using WazaParam = BattleEngine.BattleEnv.WazaParam;
using BattleEngine.Daldedor.Unit;
using BattleEngine.Section;

namespace BattleEngine.Event
{
    /// <summary>
    /// 技シーケンス・技パラメータ・対象・実行チェック・溜め・技の奪取のイベント
    /// </summary>
    public partial class EventLauncher
    {
        /// <summary>対象ポケモンを TargetPokeCnt と PokeIdTarget1〜6 に積む</summary>
        private void SetTargets(PokeSet? targets)
        {
            // The count is written even when targets is null, so handlers always see
            // TargetPokeCnt, and it is 0 in that case.
            int count = 0;
            if (targets != null)
            {
                // At most six targets are stored, which matches the six slots PokeIdTarget1 to
                // PokeIdTarget6.
                for (int i = 0; i < targets.GetCount() && count < 6; i++)
                {
                    BattleUnit unit = targets.Get((byte)i);
                    // A null entry is skipped without advancing count, so the stored slots stay
                    // packed. For example, a set of three whose middle entry is null fills
                    // PokeIdTarget1 and PokeIdTarget2, and TargetPokeCnt becomes 2.
                    if (unit == null) continue;
                    // The slot is reached by adding count to PokeIdTarget1, so the six target
                    // labels must sit one after another in EventVarLabel.
                    SetConst(EventVarLabel.PokeIdTarget1 + count, unit.GetID());
                    count++;
                }
            }
            SetConst(EventVarLabel.TargetPokeCnt, count);
        }

        /// <summary>技パラメータを積む</summary>
        private void SetWazaParamVars(in WazaParam wazaParam)
        {
            // Only constant context is written here. None of these labels is read back by the
            // callers that use this helper, so handler changes to them do not flow back into
            // WazaParam.
            SetConst(EventVarLabel.WazaId, (int)wazaParam.WazaId);
            SetConst(EventVarLabel.OrgWazaId, (int)wazaParam.OrgWazaNo);
            SetConst(EventVarLabel.WazaType, (int)wazaParam.WazaType);
            SetConst(EventVarLabel.DamageType, (int)wazaParam.DamageType);
            SetConst(EventVarLabel.TargetType, (int)wazaParam.TargetType);
            SetConst(EventVarLabel.WazaPri, wazaParam.WazaPri);
            SetConst(EventVarLabel.WazaTouchFlag, wazaParam.TouchFlag);
            // UserType is written as its Raw value rather than an enum cast, so handlers see the
            // raw type value.
            SetConst(EventVarLabel.UserType, wazaParam.UserType.Raw);
        }

        /// <summary>行動の種類 (よこどり・マジックコート・おどりこ・おいうち) を積む</summary>
        private void SetActionDescVars(ActionDesc actionDesc)
        {
            // Each flag tells handlers how the current action came about. End-of-sequence,
            // execute-start and execute-end handlers can use them to tell a stolen, reflected or
            // copied move apart from a normal use.
            SetConst(EventVarLabel.ActionDescIsYokodoriRobAction, actionDesc.IsYokodoriRobAction);
            SetConst(EventVarLabel.ActionDescIsMagiccoatReaction, actionDesc.IsMagicCoatReaction);
            SetConst(EventVarLabel.ActionDescIsOdorikoReaction, actionDesc.IsOdorikoReaction);
            SetConst(EventVarLabel.ActionDescIsOiutiInterruptAction, actionDesc.IsOiutiInterruptAction);
        }

        /// <summary>攻撃側と技だけを積んで呼ぶイベント</summary>
        private void CallAtkWazaEvent(EventID eventId, BattleUnit attacker, WazaNo waza)
        {
            // A shared helper for events whose handlers only need the attacker and the move.
            // Nothing is read back, so the call has no result.
            Push();
            SetConst(EventVarLabel.PokeIdAtk, attacker.GetID());
            SetConst(EventVarLabel.WazaId, (int)waza);
            CallHandlers(eventId);
            Pop();
        }

        /// <summary>攻撃側・技を積み、GenFlag を1度だけ書き換えさせて返すイベント</summary>
        private bool CallAtkWazaFlagEvent(EventID eventId, BattleUnit attacker, BattleUnit? target, WazaNo waza, EventVarLabel flag)
        {
            Push();
            SetConst(EventVarLabel.PokeIdAtk, attacker.GetID());
            // The defender label is written only when a target is given. Event_IsWazaMeltMustFail
            // passes null, so no PokeIdDef is set for that event.
            if (target != null) SetConst(EventVarLabel.PokeIdDef, target.GetID());
            SetConst(EventVarLabel.WazaId, (int)waza);
            // The flag starts false, so the result is true only if a handler writes true into it
            // during this event.
            SetOnce(flag, false);
            CallHandlers(eventId);
            bool result = GetBool(flag);
            Pop();
            return result;
        }

        // ------------------------------------------------------------------
        // 技シーケンス
        // ------------------------------------------------------------------

        public void Event_StartWazaSeq(BattleUnit attacker, WazaNo waza) => CallAtkWazaEvent(EventID.WazaseqStart, attacker, waza);

        /// <summary>
        /// Both PokeId and PokeIdAtk hold the attacker, so handlers keyed on either label react to
        /// the end of the attacker's move sequence.
        /// </summary>
        public void Event_EndWazaSeq(BattleUnit attacker, WazaNo waza, bool isWazaEffective, ActionDesc actionDesc)
        {
            Push();
            SetConst(EventVarLabel.PokeId, attacker.GetID());
            SetConst(EventVarLabel.PokeIdAtk, attacker.GetID());
            SetConst(EventVarLabel.WazaId, (int)waza);
            // GenFlag carries in whether the move took effect, and it is not read back.
            // End-of-sequence handlers can only use it as input.
            SetConst(EventVarLabel.GenFlag, isWazaEffective);
            SetActionDescVars(actionDesc);
            CallHandlers(EventID.WazaseqEnd);
            Pop();
        }

        /// <summary>技パラメータ。データの値を積み、ハンドラの書き換え (タイプ・対象・優先度) を返す</summary>
        public void Event_GetWazaParam(WazaNo actWaza, WazaNo orgWaza, int wazaPri, BattleUnit attacker, ref WazaParam wazaParam)
        {
            // These fields are filled straight from move data and the arguments. They are never
            // read back from event variables here, so handlers of the WazaParam events cannot
            // change power, user type or the touch flag.
            wazaParam.WazaId = actWaza;
            wazaParam.OrgWazaNo = orgWaza;
            wazaParam.WazaPower = _wazaData.GetPower(actWaza);
            wazaParam.UserType = attacker.GetPokeType();
            wazaParam.TouchFlag = _wazaData.IsTouch(actWaza);
            wazaParam.WazaPri = wazaPri;

            // The values handlers must not change are written with SetConst. The values read back
            // after the handlers (type, damage type, target type, physical/special flag, prankster
            // effect) are written with Set.
            Push();
            SetConst(EventVarLabel.PokeId, attacker.GetID());
            SetConst(EventVarLabel.PokeIdAtk, attacker.GetID());
            SetConst(EventVarLabel.WazaId, (int)actWaza);
            SetConst(EventVarLabel.OrgWazaId, (int)orgWaza);
            SetConst(EventVarLabel.WazaPri, wazaPri);
            Set(EventVarLabel.WazaType, (int)_wazaData.GetType(actWaza));
            Set(EventVarLabel.DamageType, (int)_wazaData.GetDamageType(actWaza));
            Set(EventVarLabel.TargetType, (int)_wazaData.GetWazaTarget(actWaza));
            // PhysEspFlag starts as a copy of the move's data damage type. The check below can
            // then tell whether a handler changed it.
            Set(EventVarLabel.PhysEspFlag, (int)_wazaData.GetDamageType(actWaza));
            Set(EventVarLabel.ItazuragokoroEffect, false);
            CallHandlers(EventID.WazaParam);
            // The second pass runs in the same frame, so it sees whatever the first WazaParam pass
            // wrote into the labels.
            CallHandlers(EventID.WazaParam2nd);
            wazaParam.WazaType = (PokeType)Get(EventVarLabel.WazaType);
            wazaParam.DamageType = (WazaDamageType)Get(EventVarLabel.DamageType);
            // 物理・特殊を使用者の能力で切り替える技 (フォトンゲイザー)
            if (Get(EventVarLabel.PhysEspFlag) != (int)_wazaData.GetDamageType(actWaza))
            {
                // A changed PhysEspFlag overrides even a rewrite made through DamageType. For
                // example, data gives physical, a handler writes special into PhysEspFlag and
                // leaves DamageType alone, and the result is special. If PhysEspFlag still equals
                // the data value, the DamageType label decides.
                wazaParam.DamageType = (WazaDamageType)Get(EventVarLabel.PhysEspFlag);
            }
            wazaParam.TargetType = (WazaTarget)Get(EventVarLabel.TargetType);
            wazaParam.FItazuraGokoro = GetBool(EventVarLabel.ItazuragokoroEffect);
            // This event fires after wazaParam has been filled. Any label changes its handlers
            // make are not copied back into wazaParam.
            CallHandlers(EventID.AfterWazaParamFixed);
            Pop();
        }

        /// <summary>対象が決まった後の技パラメータ (ダメージ種別・接触の書き換え)</summary>
        public void Event_GetWazaParam3rd(WazaNo actWaza, WazaNo orgWaza, int wazaPri, BattleUnit attacker, PokeSet targets, ref WazaParam wazaParam)
        {
            Push();
            SetConst(EventVarLabel.PokeId, attacker.GetID());
            SetConst(EventVarLabel.PokeIdAtk, attacker.GetID());
            SetConst(EventVarLabel.WazaId, (int)actWaza);
            SetConst(EventVarLabel.OrgWazaId, (int)orgWaza);
            SetConst(EventVarLabel.WazaPri, wazaPri);
            // Type is fixed at this stage. Only DamageType and WazaTouchFlag are seeded from the
            // current wazaParam and read back, so these handlers can switch physical/special or
            // contact once targets are known.
            SetConst(EventVarLabel.WazaType, (int)wazaParam.WazaType);
            // Target IDs are written before the handlers run, so that damage-type or contact
            // changes can depend on who is being hit.
            SetTargets(targets);
            Set(EventVarLabel.DamageType, (int)wazaParam.DamageType);
            Set(EventVarLabel.WazaTouchFlag, wazaParam.TouchFlag);
            CallHandlers(EventID.WazaParam3rd);
            wazaParam.DamageType = (WazaDamageType)Get(EventVarLabel.DamageType);
            wazaParam.TouchFlag = GetBool(EventVarLabel.WazaTouchFlag);
            Pop();
        }

        /// <summary>技の優先度 (いたずらごころ等で変わる)</summary>
        public byte Event_GetWazaPriority(WazaNo waza, BattleUnit attacker)
        {
            Push();
            SetConst(EventVarLabel.PokeIdAtk, attacker.GetID());
            SetConst(EventVarLabel.WazaId, (int)waza);
            SetConst(EventVarLabel.WazaType, (int)_wazaData.GetType(waza));
            // Priority is seeded from move data with Set, because the handlers of GetWazaPri may
            // raise or lower it.
            Set(EventVarLabel.WazaPri, _wazaData.GetPriority(waza));
            CallHandlers(EventID.GetWazaPri);
            int pri = Get(EventVarLabel.WazaPri);
            Pop();
            // The int goes through sbyte to byte, so negative priorities keep their bit pattern.
            // For example, -1 becomes 255 and +1 stays 1, so a caller must read the result back as
            // sbyte to compare priorities.
            return (byte)(sbyte)pri;
        }

        /// <summary>
        /// 呼び出す技 (ねごと・まねっこ等) を問い合わせる。呼び出す技が無ければ WazaNo.Null、
        /// ハンドラが呼び出しを失敗させたら false
        /// </summary>
        public bool Event_GetReqWazaParam(BattleUnit attacker, WazaNo orgWaza, PokePosition targetPos, out ReqMoveWork reqMoveWork)
        {
            Push();
            SetConst(EventVarLabel.PokeId, attacker.GetID());
            SetConst(EventVarLabel.OrgWazaId, (int)orgWaza);
            // WazaId starts as WazaNo.Null. If no handler chooses a move, reqMoveWork carries
            // Null, which callers treat as nothing to call.
            SetOnce(EventVarLabel.WazaId, (int)WazaNo.Null);
            // The target position starts as the requested one and is read back, so a handler can
            // redirect the called move to another position.
            Set(EventVarLabel.PokePos, (int)targetPos);
            SetOnce(EventVarLabel.ExecFailSet, false);
            CallHandlers(EventID.ReqwazaParam);
            var waza = (WazaNo)Get(EventVarLabel.WazaId);
            var pos = (PokePosition)Get(EventVarLabel.PokePos);
            bool fail = GetBool(EventVarLabel.ExecFailSet);
            Pop();
            // All labels are read before Pop, and the result struct is built afterwards from those
            // copies.
            reqMoveWork = new ReqMoveWork(waza, pos);
            return !fail;
        }

        /// <summary>呼び出す技のメッセージを差し替えたか</summary>
        public bool Event_CheckWazaMsgCustom(BattleUnit attacker, WazaNo orgWaza, WazaNo actWaza, StrParam strParam)
        {
            Push();
            SetConst(EventVarLabel.PokeId, attacker.GetID());
            SetConst(EventVarLabel.OrgWazaId, (int)orgWaza);
            SetConst(EventVarLabel.WazaId, (int)actWaza);
            // The StrParam object goes to handlers through WorkAdrs. The answer is taken from that
            // object after Pop, not from any label.
            Sys.SetWorkObject(EventVarLabel.WorkAdrs, strParam);
            CallHandlers(EventID.ReqwazaMsg);
            Pop();
            return strParam.IsEnable();
        }

        public void Event_WazaCallDecide(BattleUnit attacker, in WazaParam orgWazaParam, in WazaParam wazaParam)
        {
            Push();
            SetConst(EventVarLabel.PokeIdAtk, attacker.GetID());
            // Only the final wazaParam is pushed as move context for this event.
            SetWazaParamVars(wazaParam);
            CallHandlers(EventID.WazaCallDecide);
            Pop();
        }

        /// <summary>
        /// The caller chooses which decide event to fire. The same attacker and move context is
        /// pushed whichever one it is.
        /// </summary>
        public void Event_WazaExeDecide(BattleUnit attacker, in WazaParam wazaParam, EventID eventID)
        {
            Push();
            SetConst(EventVarLabel.PokeId, attacker.GetID());
            SetConst(EventVarLabel.PokeIdAtk, attacker.GetID());
            SetWazaParamVars(wazaParam);
            CallHandlers(eventID);
            Pop();
        }

        /// <summary>技を出す行動を別の技に置き換えたとき</summary>
        public void Event_ReplaceActWaza(BattleUnit attacker, WazaNo oldWaza, WazaNo newWaza)
        {
            Push();
            SetConst(EventVarLabel.PokeId, attacker.GetID());
            // OrgWazaId holds the move that was replaced and WazaId the move now used, so handlers
            // can see both sides of the swap.
            SetConst(EventVarLabel.OrgWazaId, (int)oldWaza);
            SetConst(EventVarLabel.WazaId, (int)newWaza);
            CallHandlers(EventID.ReplaceActWaza);
            Pop();
        }

        /// <summary>技の実行開始。ハンドラが効果を必ず出させるときは Normal</summary>
        public MoveForceEnableMode Event_WazaExecuteStart(ActionDesc actionDesc, BattleUnit attacker, in WazaParam wazaParam,
            PokeSet targets, WazaEffectParams wazaEffectParams)
        {
            Push();
            SetConst(EventVarLabel.PokeId, attacker.GetID());
            SetConst(EventVarLabel.PokeIdAtk, attacker.GetID());
            SetWazaParamVars(wazaParam);
            SetTargets(targets);
            SetActionDescVars(actionDesc);
            // WazaEffectParams goes to handlers by reference through WorkAdrs, so handler changes
            // land in the caller's object and are not read back from labels.
            Sys.SetWorkObject(EventVarLabel.WorkAdrs, wazaEffectParams);
            Set(EventVarLabel.GenFlag, false);
            CallHandlers(EventID.WazaExeStart);
            bool force = GetBool(EventVarLabel.GenFlag);
            Pop();
            // GenFlag starts false. Only a handler writing true turns the result into Normal.
            // Otherwise the result is None.
            return force ? MoveForceEnableMode.Normal : MoveForceEnableMode.None;
        }

        /// <summary>
        /// Takes a raw Pokémon ID instead of a unit and writes it as both PokeId and PokeIdAtk. The
        /// caller also picks which end event fires.
        /// </summary>
        public void Event_WazaExeEnd_Common(byte pokeID, WazaNo waza, ActionDesc actionDesc, EventID eventID)
        {
            Push();
            SetConst(EventVarLabel.PokeId, pokeID);
            SetConst(EventVarLabel.PokeIdAtk, pokeID);
            SetConst(EventVarLabel.WazaId, (int)waza);
            SetActionDescVars(actionDesc);
            CallHandlers(eventID);
            Pop();
        }

        /// <summary>
        /// 技を出せるかのチェック (1st/2nd/3rd)。ハンドラが書いた失敗原因を返す (None なら成功)
        /// </summary>
        /// <summary>技ハンドラが失敗だけを書くラベル (カウンター・いびき: TurnCheckResult、はねる: Work1、マジックコート: DmgproEffTgwazaLocal)</summary>
        private static readonly EventVarLabel[] WazaExecuteFailLabels =
            { EventVarLabel.TurnCheckResult, EventVarLabel.Work1, EventVarLabel.DmgproEffTgwazaLocal };

        /// <summary>
        /// Which check pass runs is chosen by eventID, so one method serves the 1st, 2nd and 3rd
        /// execute checks.
        /// </summary>
        public MoveFailCause Event_CheckWazaExecute(BattleUnit attacker, WazaNo waza, EventID eventID, in WazaParam wazaParam, PokeSet? targets)
        {
            Push();
            SetConst(EventVarLabel.PokeId, attacker.GetID());
            SetConst(EventVarLabel.PokeIdAtk, attacker.GetID());
            SetWazaParamVars(wazaParam);
            SetTargets(targets);
            // Both cause labels start as None, so any other value read back was written by a
            // handler of this event.
            SetOnce(EventVarLabel.FailCause, (int)MoveFailCause.None);
            SetOnce(EventVarLabel.WazaExecuteFail, (int)MoveFailCause.None);
            // The fail-only labels are cleared to 0 so that a nonzero value afterwards can only
            // come from this event's handlers.
            foreach (var label in WazaExecuteFailLabels) Set(label, 0);
            CallHandlers(eventID);
            var cause = (MoveFailCause)Get(EventVarLabel.FailCause);
            // 失敗原因を WazaExecuteFail に書く技 (ねこだまし等) と、失敗だけを別のラベルに書く技
            if (cause == MoveFailCause.None) cause = (MoveFailCause)Get(EventVarLabel.WazaExecuteFail);
            // Causes are taken in order: FailCause, then WazaExecuteFail, then any nonzero
            // fail-only label, which maps to Other. For example, FailCause None, WazaExecuteFail
            // None and Work1 = 1 gives Other.
            if (cause == MoveFailCause.None && System.Array.Exists(WazaExecuteFailLabels, label => Get(label) != 0)) cause = MoveFailCause.Other;
            Pop();
            return cause;
        }

        /// <summary>技が失敗したとき</summary>
        public void Event_CheckWazaExeFail(BattleUnit attacker, WazaNo waza, MoveFailCause failCause)
        {
            Push();
            SetConst(EventVarLabel.PokeId, attacker.GetID());
            SetConst(EventVarLabel.WazaId, (int)waza);
            // The fail cause is handed in as a constant. This event only informs handlers of the
            // failure and reads nothing back.
            SetConst(EventVarLabel.FailCause, (int)failCause);
            CallHandlers(EventID.WazaExecuteFail);
            Pop();
        }

        /// <summary>失敗原因をハンドラが打ち消したか (ねむりでも出せる技等)。true なら失敗のまま</summary>
        public bool Event_ExeFailThrew(BattleUnit attacker, WazaNo waza, MoveFailCause failCause)
        {
            Push();
            SetConst(EventVarLabel.PokeId, attacker.GetID());
            SetConst(EventVarLabel.WazaId, (int)waza);
            SetConst(EventVarLabel.FailCause, (int)failCause);
            // Both flags start false. A handler writing true to either one cancels the failure.
            SetOnce(EventVarLabel.GenFlag, false);
            Set(EventVarLabel.IgnoreImpossibleWazaFail, false);
            CallHandlers(EventID.WazaFailThrew);
            // いびき等は IgnoreImpossibleWazaFail で眠りの失敗を打ち消す
            bool threw = GetBool(EventVarLabel.GenFlag) || GetBool(EventVarLabel.IgnoreImpossibleWazaFail);
            Pop();
            // The result is inverted: true means no handler cancelled the cause and the failure
            // stands, and false means it was cancelled.
            return !threw;
        }

        /// <summary>こおりを溶かす技が必ず失敗するか</summary>
        public bool Event_IsWazaMeltMustFail(BattleUnit attacker, WazaNo waza)
            => CallAtkWazaFlagEvent(EventID.FailWazameltCheck, attacker, null, waza, EventVarLabel.FailFlag);

        /// <summary>合体技の確認 (ハンドラが技パラメータを書き換えられる)</summary>
        public void Event_CheckCombiWazaExe(BattleUnit attacker, ref WazaParam wazaParam)
        {
            Push();
            SetConst(EventVarLabel.PokeIdAtk, attacker.GetID());
            SetConst(EventVarLabel.WazaId, (int)wazaParam.WazaId);
            Set(EventVarLabel.WazaType, (int)wazaParam.WazaType);
            Set(EventVarLabel.WazaPower, wazaParam.WazaPower);
            // EnableTypeAff is seeded with the current type, so the type stays the same when no
            // combination handler writes to it. The WazaType label is written but not read back.
            Set(EventVarLabel.EnableTypeAff, (int)wazaParam.WazaType);
            CallHandlers(EventID.CombiwazaCheck);
            // 合体技のハンドラは組み合わせで決まったタイプを EnableTypeAff に書く
            wazaParam.WazaType = (PokeType)Get(EventVarLabel.EnableTypeAff);
            // Power is read back as ushort. A handler that writes 150 gives 150, so handlers must
            // keep the value inside the ushort range.
            wazaParam.WazaPower = (ushort)Get(EventVarLabel.WazaPower);
            Pop();
        }

        /// <summary>
        /// 技の効果を出したと答えるラベル。技ハンドラのファイルごとに別の名前で書かれている
        /// (SuccessFlag、SkipFlag=GenFlag、WazaEffectEnd、ChangeLaterWazaFlag、SkipRemainHandler …)
        /// </summary>
        private static readonly EventVarLabel[] WazaSuccessLabels =
        {
            EventVarLabel.SuccessFlag, EventVarLabel.GenFlag, EventVarLabel.WazaEffectEnd, EventVarLabel.ChangeLaterWazaFlag,
            EventVarLabel.SkipRemainHandler, EventVarLabel.SkipEndFlag, EventVarLabel.WazaFlag, EventVarLabel.TurncheckFlag,
            EventVarLabel.DefaultFailCheck, EventVarLabel.MagicCoatUngokuded,
        };

        /// <summary>効果を出したと答えるラベルを積んで呼び、どれかが書かれたら true</summary>
        private bool CallSuccessEvent(EventID eventId)
        {
            // All success labels are cleared to false before the call, so stale values from an
            // outer frame cannot count as success. The helper does no Push or Pop of its own, so
            // the caller must already hold a frame.
            foreach (var label in WazaSuccessLabels) Set(label, false);
            CallHandlers(eventId);
            foreach (var label in WazaSuccessLabels)
            {
                // Returns on the first label found true. The result is true if any one of the
                // labels was set, whichever handler used it.
                if (GetBool(label)) return true;
            }
            return false;
        }

        /// <summary>場に効果を出す技 (ハンドラが効果を出したら true)</summary>
        public bool Event_FieldEffectCall(BattleUnit attacker, WazaNo waza)
        {
            Push();
            SetConst(EventVarLabel.PokeIdAtk, attacker.GetID());
            SetConst(EventVarLabel.WazaId, (int)waza);
            bool result = CallSuccessEvent(EventID.FieldEffectCall);
            Pop();
            return result;
        }

        /// <summary>分類されない技の効果。ハンドラが効果を出したら true</summary>
        public bool Event_UnCategoryWaza(in WazaParam wazaParam, BattleUnit attacker, PokeSet targets, out bool isFailedEffect)
        {
            Push();
            SetConst(EventVarLabel.PokeId, attacker.GetID());
            SetConst(EventVarLabel.PokeIdAtk, attacker.GetID());
            SetWazaParamVars(wazaParam);
            SetTargets(targets);
            // Only the first target becomes PokeIdDef. The full list is still available through
            // the PokeIdTarget slots.
            if (targets.GetCount() > 0) SetConst(EventVarLabel.PokeIdDef, targets.Get(0).GetID());
            // FailFlag is separate from the success labels. A handler can report that it ran but
            // the effect failed, and the caller gets that through isFailedEffect.
            Set(EventVarLabel.FailFlag, false);
            // An empty target set fires the no-target event instead. In that case PokeIdDef is
            // never written for the handlers.
            bool result = CallSuccessEvent(targets.GetCount() > 0 ? EventID.UncategorizeWaza : EventID.UncategorizeWazaNoTarget);
            isFailedEffect = GetBool(EventVarLabel.FailFlag);
            Pop();
            return result;
        }

        public void Event_UnDamageProcEnd(in WazaParam wazaParam, BattleUnit attacker)
        {
            Push();
            SetConst(EventVarLabel.PokeIdAtk, attacker.GetID());
            // Only the attacker and move context are pushed. This event reports the end of
            // non-damage processing and returns nothing.
            SetWazaParamVars(wazaParam);
            CallHandlers(EventID.UndamageprocEnd);
            Pop();
        }

        // ------------------------------------------------------------------
        // 対象
        // ------------------------------------------------------------------

        /// <summary>狙った対象を狙えるか (ハンドラが GenFlag/CanAimTarget を書き換える)</summary>
        public bool Event_CheckAimTargetEnable(BattleUnit attacker, in WazaParam wazaParam)
        {
            Push();
            SetConst(EventVarLabel.PokeId, attacker.GetID());
            SetWazaParamVars(wazaParam);
            // Both answers start false. The target is aimable if any handler writes true under
            // either label.
            Set(EventVarLabel.CanAimTarget, false);
            Set(EventVarLabel.GenFlag, false);
            CallHandlers(EventID.CheckAimTargetEnable);
            bool result = GetBool(EventVarLabel.CanAimTarget) || GetBool(EventVarLabel.GenFlag);
            Pop();
            return result;
        }

        /// <summary>対象の誘導 (このゆびとまれ等) が有効か</summary>
        public bool Event_CheckWazaTargetTemptEnable(BattleUnit attacker, bool enable)
        {
            Push();
            SetConst(EventVarLabel.PokeId, attacker.GetID());
            // All three labels start at the caller's enable value. The result is true only if all
            // of them are still true afterwards, so any single handler writing false rejects the
            // redirection. For example, enable true and Outvalue rewritten to false gives false.
            Set(EventVarLabel.EnableFlag, enable);
            // ねらいうち (Outvalue)・スクリューおびれ (RetFlg) は false を書いて誘導を断る
            Set(EventVarLabel.Outvalue, enable);
            Set(EventVarLabel.RetFlg, enable);
            CallHandlers(EventID.CheckTemptTargetEnable);
            bool result = GetBool(EventVarLabel.EnableFlag) && GetBool(EventVarLabel.Outvalue) && GetBool(EventVarLabel.RetFlg);
            Pop();
            return result;
        }

        /// <summary>対象を割り込みで決める (ハンドラが書いたポケモンID、0 なら無し)</summary>
        public byte Event_GetWazaTargetIntr(BattleUnit attacker, in WazaParam wazaParam)
        {
            Push();
            SetConst(EventVarLabel.PokeIdAtk, attacker.GetID());
            SetWazaParamVars(wazaParam);
            // The slot starts at 0, so a return of 0 means no handler chose an interrupt target.
            SetOnce(EventVarLabel.PokeIdTarget1, 0);
            CallHandlers(EventID.DecideTarget);
            int result = Get(EventVarLabel.PokeIdTarget1);
            Pop();
            return (byte)result;
        }

        /// <summary>対象を誘導する (よびみず等)。誘導先のポケモンIDと原因を返す</summary>
        public byte Event_GetWazaTargetTempt(BattleUnit attacker, in WazaParam wazaParam, byte targetPokeID, out TargetLureCause cause)
        {
            Push();
            SetConst(EventVarLabel.PokeIdAtk, attacker.GetID());
            SetWazaParamVars(wazaParam);
            // PokeIdDef starts as the current target. If no handler redirects, the same ID comes
            // back with cause None.
            Set(EventVarLabel.PokeIdDef, targetPokeID);
            // TemptTargetPriority starts at 0 on every call. It is not read back here, so handlers
            // can only use it during this event.
            Set(EventVarLabel.TemptTargetPriority, 0);
            Set(EventVarLabel.TemptTargetCause, (int)TargetLureCause.None);
            CallHandlers(EventID.TemptTarget);
            int result = Get(EventVarLabel.PokeIdDef);
            cause = (TargetLureCause)Get(EventVarLabel.TemptTargetCause);
            Pop();
            return (byte)result;
        }

        public void Event_WazaTargetTemptEnd(BattleUnit attacker, byte temptPokeID, in WazaParam wazaParam, TargetLureCause cause)
        {
            Push();
            SetConst(EventVarLabel.PokeIdAtk, attacker.GetID());
            // The redirected Pokémon goes in as the defender, together with the cause returned by
            // Event_GetWazaTargetTempt, so handlers can react once the redirection is final.
            SetConst(EventVarLabel.PokeIdDef, temptPokeID);
            SetWazaParamVars(wazaParam);
            SetConst(EventVarLabel.TemptTargetCause, (int)cause);
            CallHandlers(EventID.TemptTargetEnd);
            Pop();
        }

        /// <summary>対象を増やすか (next を defaultTarget に加える)</summary>
        public bool Event_CheckWazaTargetIncrease(BattleUnit attacker, BattleUnit defaultTarget, BattleUnit next)
        {
            Push();
            // PokeId here is the candidate extra target, not the attacker. Handlers compare it
            // with PokeIdDef, the default target, to decide whether to add it.
            SetConst(EventVarLabel.PokeId, next.GetID());
            SetConst(EventVarLabel.PokeIdAtk, attacker.GetID());
            SetConst(EventVarLabel.PokeIdDef, defaultTarget.GetID());
            SetOnce(EventVarLabel.GenFlag, false);
            // ドラゴンアローは Outvalue で答える
            SetOnce(EventVarLabel.Outvalue, false);
            CallHandlers(EventID.CheckWazaTargetIncrease);
            // Either label written true adds the candidate. Both start false.
            bool result = GetBool(EventVarLabel.GenFlag) || GetBool(EventVarLabel.Outvalue);
            Pop();
            return result;
        }

        /// <summary>技ヒット後の回数メッセージを出すか (ドラゴンアロー等は MessageFlag を下ろして止める)</summary>
        public bool Event_CheckHitcountMessage(BattleUnit attacker)
        {
            Push();
            SetConst(EventVarLabel.PokeId, attacker.GetID());
            // MsgFlag starts true, so the hit count message is shown unless a handler clears it.
            Set(EventVarLabel.MsgFlag, true);
            CallHandlers(EventID.CheckHitcountMessage);
            bool result = GetBool(EventVarLabel.MsgFlag);
            Pop();
            return result;
        }

        /// <summary>攻撃側が倒れていても対象へ技を出すか</summary>
        public bool Event_CheckAttackerDeadPreTarget(BattleUnit attacker, in WazaParam wazaParam)
        {
            Push();
            SetConst(EventVarLabel.PokeIdAtk, attacker.GetID());
            SetWazaParamVars(wazaParam);
            // GenFlag starts false. The move goes on against its targets after the attacker has
            // fainted only if a handler writes true.
            SetOnce(EventVarLabel.GenFlag, false);
            CallHandlers(EventID.CheckAttackerDead);
            bool result = GetBool(EventVarLabel.GenFlag);
            Pop();
            return result;
        }

        /// <summary>対象が全て消えても失敗にしないか</summary>
        public bool Event_IsRemoveAllFailCancel(BattleUnit attacker, in WazaParam wazaParam)
        {
            Push();
            SetConst(EventVarLabel.PokeIdAtk, attacker.GetID());
            SetWazaParamVars(wazaParam);
            // GenFlag starts false. A move whose targets have all gone fails unless a handler
            // writes true.
            SetOnce(EventVarLabel.GenFlag, false);
            CallHandlers(EventID.CheckRemoveallCancel);
            bool result = GetBool(EventVarLabel.GenFlag);
            Pop();
            return result;
        }

        // ------------------------------------------------------------------
        // 奪取・反射
        // ------------------------------------------------------------------

        /// <summary>技を奪うポケモン (よこどり・マジックコート) を問い合わせる</summary>
        public void Event_CheckWazaRob(BattleUnit attacker, WazaNo waza, PokeSet targets, out byte robPokeId, out byte robTargetPokeId)
        {
            Push();
            SetConst(EventVarLabel.PokeIdAtk, attacker.GetID());
            SetConst(EventVarLabel.WazaId, (int)waza);
            SetTargets(targets);
            // Both IDs start at 0, so robPokeId 0 means no Pokémon steals or reflects the move.
            // Each label is cast straight to byte.
            SetOnce(EventVarLabel.PokeId, 0);
            Set(EventVarLabel.PokeIdDef, 0);
            CallHandlers(EventID.CheckWazaRob);
            robPokeId = (byte)Get(EventVarLabel.PokeId);
            robTargetPokeId = (byte)Get(EventVarLabel.PokeIdDef);
            Pop();
        }

        public void Event_WazaRob(BattleUnit robber, BattleUnit attacker, WazaNo waza)
        {
            Push();
            // The robber goes in as PokeId and the original user as PokeIdAtk, so handlers can
            // tell the new user from the one whose move was taken.
            SetConst(EventVarLabel.PokeId, robber.GetID());
            SetConst(EventVarLabel.PokeIdAtk, attacker.GetID());
            SetConst(EventVarLabel.WazaId, (int)waza);
            CallHandlers(EventID.WazaseqRob);
            Pop();
        }

        public void Event_WazaReflect(BattleUnit robber, BattleUnit target, WazaNo waza)
        {
            Push();
            SetConst(EventVarLabel.PokeId, robber.GetID());
            SetConst(EventVarLabel.PokeIdDef, target.GetID());
            SetConst(EventVarLabel.WazaId, (int)waza);
            // マジックコート (ExcuseHit)・マジックミラー (TargetId) はこれを書き換えられたときだけ反応を出す
            Set(EventVarLabel.ExcuseHit, false);
            Set(EventVarLabel.TargetId, false);
            CallHandlers(EventID.WazaseqRefrect);
            Pop();
        }

        // ------------------------------------------------------------------
        // 溜め技・遅延技
        // ------------------------------------------------------------------

        /// <summary>溜めターンを飛ばすか (パワフルハーブ・ソーラービーム)</summary>
        public bool Event_CheckTameTurnSkip(BattleUnit attacker, WazaNo waza)
        {
            Push();
            SetConst(EventVarLabel.PokeIdAtk, attacker.GetID());
            SetConst(EventVarLabel.WazaId, (int)waza);
            // Both labels start false. Either one written true skips the charge turn.
            SetOnce(EventVarLabel.GenFlag, false);
            Set(EventVarLabel.CheckTameturnSkipWaza, false);
            CallHandlers(EventID.CheckTameturnSkip);
            // ソーラービームは晴れのとき CheckTameturnSkipWaza で溜めを飛ばす
            bool result = GetBool(EventVarLabel.GenFlag) || GetBool(EventVarLabel.CheckTameturnSkipWaza);
            Pop();
            return result;
        }

        /// <summary>溜め開始。ハンドラが失敗させたら false。隠れる技なら隠れる対象と可否を返す</summary>
        public bool Event_TameStart(BattleUnit attacker, PokeSet targets, in WazaParam wazaParam, out byte hideTargetPokeID, out bool isHidable)
        {
            Push();
            SetConst(EventVarLabel.PokeIdAtk, attacker.GetID());
            SetWazaParamVars(wazaParam);
            SetTargets(targets);
            SetOnce(EventVarLabel.FailFlag, false);
            // PokeIdDef starts at 0 and GenFlag starts true. With no handler input, the move has
            // no hide target and isHidable is true.
            Set(EventVarLabel.PokeIdDef, 0);
            Set(EventVarLabel.GenFlag, true);
            CallHandlers(EventID.TameStart);
            // Every output is read before Pop. The return value is true unless a handler set
            // FailFlag.
            bool fail = GetBool(EventVarLabel.FailFlag);
            hideTargetPokeID = (byte)Get(EventVarLabel.PokeIdDef);
            isHidable = GetBool(EventVarLabel.GenFlag);
            Pop();
            return !fail;
        }

        /// <summary>
        /// No move is known at this point, so WazaNo.Null is pushed as the move ID.
        /// </summary>
        public void Event_TameStartFixed(BattleUnit attacker) => CallAtkWazaEvent(EventID.TameStartFixed, attacker, WazaNo.Null);

        /// <summary>
        /// Handlers are told that the charge turn was skipped for this move.
        /// </summary>
        public void Event_TameSkip(BattleUnit attacker, WazaNo waza) => CallAtkWazaEvent(EventID.TameSkip, attacker, waza);

        /// <summary>溜め解放。ハンドラが失敗させたら false</summary>
        public bool Event_TameRelease(BattleUnit attacker, PokeSet targets, WazaNo waza)
        {
            Push();
            SetConst(EventVarLabel.PokeIdAtk, attacker.GetID());
            SetConst(EventVarLabel.WazaId, (int)waza);
            SetTargets(targets);
            SetOnce(EventVarLabel.FailFlag, false);
            CallHandlers(EventID.TameRelease);
            bool fail = GetBool(EventVarLabel.FailFlag);
            // TameReleaseFixed fires only when no TameRelease handler set FailFlag. It runs in the
            // same frame, so it sees the same target and move labels.
            if (!fail) CallHandlers(EventID.TameReleaseFixed);
            Pop();
            return !fail;
        }

        public void Event_TameReleaseFailed(BattleUnit attacker, PokeSet targets, in WazaParam wazaParam)
        {
            // Fired after a charge release fails, with the full move parameters and targets, so
            // handlers can react to the failure.
            Push();
            SetConst(EventVarLabel.PokeIdAtk, attacker.GetID());
            SetWazaParamVars(wazaParam);
            SetTargets(targets);
            CallHandlers(EventID.TamereleaseFailed);
            Pop();
        }

        /// <summary>
        /// 遅延技 (みらいよち等) の予約。ハンドラが予約を引き受けたら isExecute、その成否を result
        /// </summary>
        public void Event_CheckDelayWazaSet(BattleUnit attacker, ref PokePosition targetPos, out bool isExecute, out bool result)
        {
            Push();
            SetConst(EventVarLabel.PokeIdAtk, attacker.GetID());
            // The target position goes in through Set and is copied back into the ref argument, so
            // a handler can move the delayed attack to another position.
            Set(EventVarLabel.PokePos, (int)targetPos);
            // All four answer labels start false. isExecute is true when GenFlag or MsgFlag ends
            // true, and result is true when SuccessFlag or DefaultFailCheck ends true.
            Set(EventVarLabel.GenFlag, false);
            Set(EventVarLabel.SuccessFlag, false);
            Set(EventVarLabel.MsgFlag, false);
            Set(EventVarLabel.DefaultFailCheck, false);
            CallHandlers(EventID.CheckDelayWaza);
            targetPos = (PokePosition)Get(EventVarLabel.PokePos);
            // 遅延技のハンドラは予約を引き受けると既定メッセージを止め (DefaultMessageOff)、
            // 予約できたら DefaultFailCheck を立てる
            isExecute = GetBool(EventVarLabel.GenFlag) || GetBool(EventVarLabel.MsgFlag);
            result = GetBool(EventVarLabel.SuccessFlag) || GetBool(EventVarLabel.DefaultFailCheck);
            Pop();
        }

        /// <summary>
        /// Announces that the delayed move is decided. No move is passed, so WazaNo.Null is pushed
        /// as the move ID.
        /// </summary>
        public void Event_DecideDelayWaza(BattleUnit attacker) => CallAtkWazaEvent(EventID.DecideDelayWaza, attacker, WazaNo.Null);

        // ------------------------------------------------------------------
        // PP
        // ------------------------------------------------------------------

        /// <summary>PP の減る量 (プレッシャーで増える)</summary>
        public int Event_DecrementPPVolume(BattleUnit attacker, byte wazaIdx, WazaNo waza, PokeSet targets)
        {
            Push();
            SetConst(EventVarLabel.PokeIdAtk, attacker.GetID());
            SetConst(EventVarLabel.WazaIdx, wazaIdx);
            SetConst(EventVarLabel.WazaId, (int)waza);
            SetTargets(targets);
            // Volume starts at 1 and is returned as written, with no clamping. For example, one
            // handler raising it to 2 makes the move cost two PP.
            Set(EventVarLabel.Volume, 1);
            CallHandlers(EventID.DecrementPp);
            int result = Get(EventVarLabel.Volume);
            Pop();
            return result;
        }

        /// <summary>PP が減った後の反応 (ヒメリのみ等)。ハンドラが反応したら true</summary>
        public bool Event_DecrementPP_Reaction(BattleUnit unit, byte wazaIdx)
        {
            Push();
            SetConst(EventVarLabel.PokeId, unit.GetID());
            SetConst(EventVarLabel.WazaIdx, wazaIdx);
            // GenFlag starts false. The result is true only if a handler writes true after PP was
            // used.
            SetOnce(EventVarLabel.GenFlag, false);
            CallHandlers(EventID.DecrementPpDone);
            bool result = GetBool(EventVarLabel.GenFlag);
            Pop();
            return result;
        }

        // ------------------------------------------------------------------
        // 守る・フリーフォール
        // ------------------------------------------------------------------

        /// <summary>
        /// 守るをすり抜けるか (true = すり抜ける)。すり抜け (ふかしのこぶし: BadSleepNoeffFlag) と
        /// 守りを破る技 (フェイント: CheckMamoruBreak の ContinueFlag) を聞く
        /// </summary>
        public bool Event_CheckMamoruThrough(BattleUnit attacker, BattleUnit target, in WazaParam wazaParam)
        {
            Push();
            SetConst(EventVarLabel.PokeIdAtk, attacker.GetID());
            SetConst(EventVarLabel.PokeIdDef, target.GetID());
            SetWazaParamVars(wazaParam);
            // All three flags start false. A true in any of them lets the move pass the
            // protection.
            SetOnce(EventVarLabel.GenFlag, false);
            Set(EventVarLabel.BadSleepNoeffFlag, false);
            Set(EventVarLabel.ContinueFlag, false);
            CallHandlers(EventID.CheckMamoruThrough);
            // The break check runs in the same frame after the through check, so its handlers see
            // labels already set by the first pass.
            CallHandlers(EventID.CheckMamoruBreak);
            bool through = GetBool(EventVarLabel.GenFlag) || GetBool(EventVarLabel.BadSleepNoeffFlag) || GetBool(EventVarLabel.ContinueFlag);
            Pop();
            return through;
        }

        public void Event_MamoruSuccess(BattleUnit attacker, BattleUnit target, in WazaParam wazaParam)
        {
            Push();
            SetConst(EventVarLabel.PokeIdAtk, attacker.GetID());
            SetConst(EventVarLabel.PokeIdDef, target.GetID());
            SetWazaParamVars(wazaParam);
            // Fired once a protecting effect has blocked the move, with attacker, defender and
            // move context for follow-up handlers.
            CallHandlers(EventID.MamoruSuccess);
            Pop();
        }

        /// <summary>フリーフォール開始を防いだか</summary>
        public bool Event_Check_FreeFallStart_Guard(BattleUnit attacker, BattleUnit target, in WazaParam wazaParam, StrParam message)
        {
            Push();
            SetConst(EventVarLabel.PokeIdAtk, attacker.GetID());
            SetConst(EventVarLabel.PokeIdDef, target.GetID());
            SetWazaParamVars(wazaParam);
            // The message object goes in through WorkAdrs, so a handler can fill it in directly.
            // The return value comes only from NoeffectFlag, which starts false.
            Sys.SetWorkObject(EventVarLabel.WorkAdrs, message);
            SetOnce(EventVarLabel.NoeffectFlag, false);
            CallHandlers(EventID.FreefallStartGuard);
            bool result = GetBool(EventVarLabel.NoeffectFlag);
            Pop();
            return result;
        }

        // ------------------------------------------------------------------
        // みがわり
        // ------------------------------------------------------------------

        /// <summary>みがわりを貫通するか</summary>
        public bool Event_CheckMigawariThrew(BattleUnit attacker, BattleUnit target, WazaNo waza)
        {
            Push();
            SetConst(EventVarLabel.PokeIdAtk, attacker.GetID());
            SetConst(EventVarLabel.PokeIdDef, target.GetID());
            SetConst(EventVarLabel.WazaId, (int)waza);
            // GenFlag is seeded from move data, so moves listed as passing substitutes do so
            // unless a handler writes false. WazaNo.Null skips the data lookup and starts false.
            SetOnce(EventVarLabel.GenFlag, waza != WazaNo.Null && _wazaData.CanThroughMigawari(waza));
            CallHandlers(EventID.MigawariThrew);
            bool result = GetBool(EventVarLabel.GenFlag);
            Pop();
            return result;
        }

        public void Event_MigawariRemoveTarget(BattleUnit attacker, BattleUnit target)
        {
            Push();
            SetConst(EventVarLabel.PokeIdAtk, attacker.GetID());
            SetConst(EventVarLabel.PokeIdDef, target.GetID());
            // Tells handlers that the defender was taken off the target list because of a
            // substitute.
            CallHandlers(EventID.MigawariTargetRemoved);
            Pop();
        }

        /// <summary>みがわりで対象が全て消えたとき失敗メッセージを出すか</summary>
        public bool Event_CheckMigawariWazaFailedDisplay(BattleUnit attacker)
        {
            Push();
            SetConst(EventVarLabel.PokeIdAtk, attacker.GetID());
            // Both flags start true. The failure message is shown only if neither one is cleared,
            // so any handler writing false to either label suppresses it.
            Set(EventVarLabel.MsgFlag, true);
            Set(EventVarLabel.WazaExecuteValid, true);
            CallHandlers(EventID.CheckWazaFailedMsgEnableAfterMigawariTargetRemoved);
            bool result = GetBool(EventVarLabel.MsgFlag) && GetBool(EventVarLabel.WazaExecuteValid);
            Pop();
            return result;
        }
    }
}
