/*
 * Ability event handlers. Each ADD_ method builds a table that pairs EventID values with static
 * handlers and returns it with its length. Each handler first reads args.EventWork to check that
 * the event concerns the holder (pokeID). It then rewrites event vars such as FailFlag, Volume or
 * TypeNoEffect, or queues messages, damage and item changes through HandlerCommon. Several
 * abilities carry state between events in work slots 0 or 0x02: one event sets a flag and a later
 * event reads and clears it. Those pairs therefore depend on event order, such as TemptTargetEnd
 * before WazaExeStart or WazaExecuteCheck3rd before WazaExecuteFail.
 */
using System;
using BattleEngine.Core.Math;
using BattleEngine.Core.Types;
using BattleEngine.Daldedor.Unit;
using BattleEngine.Rule;
using BattleEngine.Section;

namespace BattleEngine.Event.Handler
{
    public static partial class EventHandlerTokusei
    {
        /// <summary>
        /// Nonzero work slot 0 is the only gate for the detach. Clearing the slot right after means
        /// a repeat of the event for the same holder returns early instead of detaching twice.
        /// </summary>
        private static void Handler_Katayaburi_End(EventHandlerArgs args, uint pokeID)
        {
            EventVar ev = args.EventWork;
            if (ev.GetVar(EventVarLabel.PokeId) != (int)pokeID) { return; }
            if (HandlerCommon.GetWorkValue(args, 0) == 0x00) { return; }
            HandlerCommon.DetachSkipCheckHandler(args);
            HandlerCommon.SetWorkValue(args, 0, 0);
        }
        /// <summary>
        /// かたやぶり
        /// </summary>
        private static void Handler_Katayaburi_Ieki(EventHandlerArgs args, uint pokeID)
        {
            // Same body as Handler_Katayaburi_End. The skip-check handler is detached once, under
            // the same holder and work-slot-0 checks, whichever of the two events arrives first.
            EventVar ev = args.EventWork;
            if (ev.GetVar(EventVarLabel.PokeId) != (int)pokeID) { return; }
            if (HandlerCommon.GetWorkValue(args, 0) == 0x00) { return; }
            HandlerCommon.DetachSkipCheckHandler(args);
            HandlerCommon.SetWorkValue(args, 0, 0);
        }
        #region てんきや
        /// <summary>
        /// ActprocEnd, TurncheckDone and WeatherChangeAfter all route to one handler, so the form
        /// is re-evaluated after actions, at turn check and whenever the weather changes. The
        /// returned count is table.Length, which is 8 here.
        /// </summary>
        private static (EventHandlerTable[], uint) ADD_Tenkiya()
        {
            var table = new EventHandlerTable[] {
                new EventHandlerTable( EventID.MemberInComp     , EventHandlerTokusei.Handler_Tenkiya_MemberInComp ),
                new EventHandlerTable( EventID.ChangeTokuseiAfter     , EventHandlerTokusei.Handler_Tenkiya_GetTok ),
                new EventHandlerTable( EventID.ChangeTokuseiBefore    , EventHandlerTokusei.Handler_Tenkiya_ChangeTok ),
                new EventHandlerTable( EventID.TokuseiDisable   , EventHandlerTokusei.Handler_Tenkiya_TokOff ),
                new EventHandlerTable( EventID.NotifyAirlock     , EventHandlerTokusei.Handler_Tenkiya_AirLock ),
                new EventHandlerTable( EventID.ActprocEnd    , EventHandlerTokusei.Handler_Tenkiya_Weather ),
                new EventHandlerTable( EventID.TurncheckDone  , EventHandlerTokusei.Handler_Tenkiya_Weather ),
                new EventHandlerTable( EventID.WeatherChangeAfter , EventHandlerTokusei.Handler_Tenkiya_Weather ),
            };

            return (table, (uint)(table.Length));
        }
        private static void Handler_Tenkiya_MemberInComp(EventHandlerArgs args, uint pokeID)
        {
            //入場
            Common_TenkiFormChange(args, pokeID);
            // The form change runs first, then work slot 0 is set to 1. The Weather and AirLock
            // handlers do nothing until this flag exists, so they cannot act before the holder's
            // entry has been processed.
            HandlerCommon.SetWorkValue(args, 0, 1);
        }
        private static void Handler_Tenkiya_GetTok(EventHandlerArgs args, uint pokeID)
        {
            EventVar ev = args.EventWork;
            // Only when the holder itself gains the ability does it reuse the entry path, which
            // updates the form and sets the work flag. Ability changes on other units are ignored.
            if (ev.GetVar(EventVarLabel.PokeId) == pokeID)
            { Handler_Tenkiya_MemberInComp(args, pokeID); }
        }
        private static void Handler_Tenkiya_Weather(EventHandlerArgs args, uint pokeID)
        {
            // Before entry, work slot 0 is 0, so weather events for a holder that has not entered
            // are skipped.
            if (HandlerCommon.GetWorkValue(args, 0) == 0x00) { return; }
            Common_TenkiFormChange(args, pokeID);
        }
        private static void Handler_Tenkiya_AirLock(EventHandlerArgs args, uint pokeID)
        {
            // Reverts the form through Common_Tenkiya_Off, but only once the entry flag is set.
            if (HandlerCommon.GetWorkValue(args, 0) == 0x00) { return; }
            Common_Tenkiya_Off(args, pokeID);
        }
        private static void Handler_Tenkiya_ChangeTok(EventHandlerArgs args, uint pokeID)
        {
            EventVar ev = args.EventWork;
            if (ev.GetVar(EventVarLabel.PokeId) != (int)pokeID) return;
            // TokuseiNext is compared with this handler's sub ID. If the incoming ability differs,
            // the form is reverted before the swap. If it is the same ability, nothing happens and
            // the form stays.
            if (ev.GetVar(EventVarLabel.TokuseiNext) != HandlerCommon.GetSubID(args))
            {
                Common_Tenkiya_Off(args, pokeID);
            }
        }
        private static void Handler_Tenkiya_TokOff(EventHandlerArgs args, uint pokeID)
        {
            EventVar ev = args.EventWork;
            // Disabling the holder's own ability reverts the form. Events naming other units are
            // ignored.
            if (ev.GetVar(EventVarLabel.PokeId) == pokeID)
            { Common_Tenkiya_Off(args, pokeID); }
        }
        #endregion
        #region よびみず
        /// <summary>
        /// WazaExeStart reuses Handler_Hiraisin_WazaExeStart. That handler depends only on work
        /// slot 0 and the target list, so it serves both abilities.
        /// </summary>
        private static (EventHandlerTable[], uint) ADD_Yobimizu()
        {
            var table = new EventHandlerTable[] {
                new EventHandlerTable( EventID.TemptTarget    , EventHandlerTokusei.Handler_Yobimizu ),
                new EventHandlerTable( EventID.TemptTargetEnd   , EventHandlerTokusei.Handler_Yobimizu_TemptTargetEnd ),
                new EventHandlerTable( EventID.WazaExeStart  , EventHandlerTokusei.Handler_Hiraisin_WazaExeStart ),
                new EventHandlerTable( EventID.NoeffectCheckTokusei       , EventHandlerTokusei.Handler_Yobimizu_CheckNoEffect ),
            };

            return (table, (uint)(table.Length));
        }
        private static void Handler_Yobimizu(EventHandlerArgs args, uint pokeID)
        {
            // Lures Water moves to the holder with Ability priority. The StormDrain cause is what
            // the TemptTargetEnd handler later matches against.
            Common_WazaTargetChangeToMe(args, pokeID, PokeType.Water, TargetLurePriority.Ability, TargetLureCause.StormDrain);
        }
        private static void Handler_Yobimizu_TemptTargetEnd(EventHandlerArgs args, uint pokeID)
        {
            EventVar ev = args.EventWork;
            int defUserPokeID = ev.GetVar(EventVarLabel.PokeIdDef);
            TargetLureCause cause = (TargetLureCause)ev.GetVar(EventVarLabel.TemptTargetCause);
            // Sets work slot 0 only when this holder ended up as the new defender and the recorded
            // cause is StormDrain. A redirect caused by something else does not arm the message.
            if (defUserPokeID == pokeID && cause == TargetLureCause.StormDrain)
            {
                HandlerCommon.SetWorkValue(args, 0, 1);
            }
        }

        private static void Handler_Yobimizu_CheckNoEffect(EventHandlerArgs args, uint pokeID)
        {
            // When Common_TypeNoEffect reports the Water move as absorbed, the holder gets +1
            // SpAttack. TypeNoEffect is then rewritten to NoEffect, so the move itself does
            // nothing.
            if (Common_TypeNoEffect(args, pokeID, PokeType.Water))
            {
                Common_TypeNoEffect_Rankup(args, pokeID, WazaRankEffect.SpAttack, 1);

                HandlerCommon.RewriteEventVar(args, EventVarLabel.TypeNoEffect, (int)BtlTypeEffectiveness.NoEffect);
            }
        }
        #endregion
        #region ひらいしん
        private static (EventHandlerTable[], uint) ADD_Hiraisin()
        {
            var table = new EventHandlerTable[] {
                new EventHandlerTable( EventID.TemptTarget    , EventHandlerTokusei.Handler_Hiraisin ),
                new EventHandlerTable( EventID.TemptTargetEnd   , EventHandlerTokusei.Handler_Hiraisin_TemptTargetEnd ),
                new EventHandlerTable( EventID.WazaExeStart  , EventHandlerTokusei.Handler_Hiraisin_WazaExeStart ),
                new EventHandlerTable( EventID.NoeffectCheckTokusei       , EventHandlerTokusei.Handler_Hiraisin_CheckNoEffect ),
            };

            return (table, (uint)(table.Length));
        }
        private static void Handler_Hiraisin(EventHandlerArgs args, uint pokeID)
        {
            // Same lure as the Water variant, but for Electric moves with the LightningRod cause.
            Common_WazaTargetChangeToMe(args, pokeID, PokeType.Electric, TargetLurePriority.Ability, TargetLureCause.LightningRod);
        }
        private static void Handler_Hiraisin_TemptTargetEnd(EventHandlerArgs args, uint pokeID)
        {
            EventVar ev = args.EventWork;
            int defUserPokeID = ev.GetVar(EventVarLabel.PokeIdDef);
            TargetLureCause cause = (TargetLureCause)ev.GetVar(EventVarLabel.TemptTargetCause);
            // Arms work slot 0 only for a redirect onto this holder whose cause is LightningRod.
            if (defUserPokeID == pokeID && cause == TargetLureCause.LightningRod)
            {
                HandlerCommon.SetWorkValue(args, 0, 1);
            }
        }
        private static void Handler_Hiraisin_WazaExeStart(EventHandlerArgs args, uint pokeID)
        {
            // Without the flag from TemptTargetEnd there is nothing to announce.
            if (HandlerCommon.GetWorkValue(args, 0) == 0) { return; }
            // The message is shown only if the holder is still among the move's targets. Either
            // way the flag is cleared afterwards. For example, with slot 0 = 1 and the holder
            // missing from the targets, no message appears and slot 0 still becomes 0, so the flag
            // cannot leak into a later move.
            if( HandlerCommon.CheckTargetPokeID(args, pokeID) == true )
            {
                var desc = new FromEventMessageDescription()
                {
                    PokeID = (byte)pokeID,
                    IsDisplayTokuseiWindow = true,
                };
                desc.Message.Setup(BattleStringType.Set, 0);
                desc.Message.AddArg( (int)pokeID );
                HandlerCommon.Message(args, desc);
            }
            HandlerCommon.SetWorkValue(args,0,0);
        }

        private static void Handler_Hiraisin_CheckNoEffect(EventHandlerArgs args, uint pokeID)
        {
            // Electric counterpart of the Water check: +1 SpAttack, then TypeNoEffect is set to
            // NoEffect.
            if (Common_TypeNoEffect(args, pokeID, PokeType.Electric))
            {
                Common_TypeNoEffect_Rankup(args, pokeID, WazaRankEffect.SpAttack, 1);

                HandlerCommon.RewriteEventVar(args, EventVarLabel.TypeNoEffect, (int)BtlTypeEffectiveness.NoEffect);
            }
        }
        #endregion
        #region きゅうばん
        /// <summary>
        /// A single CheckPushout entry, so the table length is 1.
        /// </summary>
        private static (EventHandlerTable[], uint) ADD_Kyuuban()
        {
            var table = new EventHandlerTable[] {
                new EventHandlerTable( EventID.CheckPushout    , EventHandlerTokusei.Handler_Kyuuban )
            };

            return (table, (uint)(table.Length));
        }
        private static void Handler_Kyuuban(EventHandlerArgs args, uint pokeID)
        {
            EventVar ev = args.EventWork;
            int defPokeID = ev.GetVar(EventVarLabel.PokeIdDef);
            // Acts only when the holder is the unit being pushed out.
            if (defPokeID != pokeID) { return; }

            // The message and the TypeNoEffect rewrite follow only if the FailFlag rewrite is
            // accepted. If RewriteEventVar returns false, nothing is shown.
            bool bRet = HandlerCommon.RewriteEventVar(args, EventVarLabel.FailFlag, 1);
            if (bRet != true) { return; }

            var desc = new FromEventMessageDescription()
            {
                PokeID = (byte)pokeID,
                IsDisplayTokuseiWindow = true,
            };
            desc.Message.Setup(BattleStringType.Set, 0);
            desc.Message.AddArg((int)pokeID);
            HandlerCommon.Message( args, desc ) ;

            HandlerCommon.RewriteEventVar(args, EventVarLabel.TypeNoEffect, (int)BtlTypeEffectiveness.NoEffect);
        }
        #endregion


        #region ヘドロえき
        /// <summary>
        /// CalcDrainEnd turns a drain heal into damage. NotifyDead handles the holder's own
        /// fainting.
        /// </summary>
        private static (EventHandlerTable[], uint) ADD_HedoroEki()
        {
            var table = new EventHandlerTable[] {
                new EventHandlerTable( EventID.CalcDrainEnd   , EventHandlerTokusei.Handler_HedoroEki ),
                new EventHandlerTable( EventID.NotifyDead     , EventHandlerTokusei.Handler_HedoroEki_Dead )
            };

            return (table, (uint)(table.Length));
        }
        private static void Handler_HedoroEki(EventHandlerArgs args, uint pokeID)
        {
            EventVar ev = args.EventWork;
            int defPokeID = ev.GetVar(EventVarLabel.PokeIdDef);
            // Reacts only when the holder is the unit being drained (PokeIdDef).
            if (defPokeID != (int)pokeID) { return; }

            //回復量を取ってしまう。
            int vol = ev.GetVar(EventVarLabel.Volume);
            // Volume is read first and then zeroed, so the drainer heals nothing whatever happens
            // next.
            HandlerCommon.RewriteEventVar(args, EventVarLabel.Volume, 0);

            // A zero heal produces no damage event. Volume has still been zeroed above.
            if (vol == 0) { return; }

            // The drained amount becomes damage to the attacker. For example, Volume 40 gives the
            // attacker 0 HP back and 40 LiquidOoze damage, attributed to the holder, with the
            // ability window shown.
            int atkPokeID = ev.GetVar(EventVarLabel.PokeIdAtk);
            //ダメージを与える
            var desc = new FromEventDamageDescription()
            {
                PokeID = (byte)pokeID,
                TargetPokeID = (byte)atkPokeID,
                Damage = (ushort)vol,
                DamageCause = DamageCause.LiquidOoze,
                DamageCausePokeID = (byte)pokeID,
                DisableDeadProcess = true,
                IsDisplayTokuseiWindow = true
            };
            desc.SuccessMessage.Setup(BattleStringType.Set, 0);
            desc.SuccessMessage.AddArg(atkPokeID);
            HandlerCommon.Damage(args, desc);
        }
        private static void Handler_HedoroEki_Dead(EventHandlerArgs args, uint pokeID)
        {
            EventVar ev = args.EventWork;
            // Only the holder's own NotifyDead calls ConvertForIsolate.
            if (ev.GetVar(EventVarLabel.PokeId) == (int)pokeID)
            {
                HandlerCommon.ConvertForIsolate(args);
            }
        }
        #endregion
        #region ぶきよう
        /// <summary>
        /// MemberInPrev2 and ChangeTokuseiAfter share one attach handler. ChangeTokuseiBefore
        /// detaches, and TokuseiDisable triggers an item reaction check.
        /// </summary>
        private static (EventHandlerTable[], uint) ADD_Bukiyou()
        {
            var table = new EventHandlerTable[] {
                new EventHandlerTable( EventID.MemberInPrev2               , EventHandlerTokusei.Handler_Bukiyou_MemberInPrev ),
                new EventHandlerTable( EventID.ChangeTokuseiAfter    , EventHandlerTokusei.Handler_Bukiyou_MemberInPrev ),
                new EventHandlerTable( EventID.ChangeTokuseiBefore         , EventHandlerTokusei.Handler_Bukiyou_PreChange ),
                new EventHandlerTable( EventID.TokuseiDisable               , EventHandlerTokusei.Handler_Bukiyou_IekiFixed ),

                new EventHandlerTable( EventID.WazaExecuteCheck3rd  , EventHandlerTokusei.Handler_Bukiyou_ExeCheck ),
                new EventHandlerTable( EventID.WazaExecuteFail       , EventHandlerTokusei.Handler_Bukiyou_ExeFail )
            };

            return (table, (uint)(table.Length));
        }

        private static void Handler_Bukiyou_MemberInPrev(EventHandlerArgs args, uint pokeID)
        {
            EventVar ev = args.EventWork;
            // Ignores events for other units.
            if (ev.GetVar(EventVarLabel.PokeId) != pokeID) { return; }
            // Work slot 0 prevents a second attach when both the entry event and the ability-gain
            // event reach the same holder.
            if (HandlerCommon.GetWorkValue(args, 0) != 0) { return; }
            HandlerCommon.AttachSkipCheckHandler(args, SkipCheckHandlerID.Bukiyou);
            HandlerCommon.SetWorkValue(args, 0, 1);
        }
        /// <summary>
        /// とくせいが書き換わる直前
        /// </summary>
        private static void Handler_Bukiyou_PreChange(EventHandlerArgs args, uint pokeID)
        {
            EventVar ev = args.EventWork;
            if (ev.GetVar(EventVarLabel.PokeId) == pokeID)
            {
                // Detaches the skip-check handler attached on entry, before the holder's ability
                // is rewritten.
                HandlerCommon.DetachSkipCheckHandler(args);
            }
        }

        /// <summary>
        /// とくせいが固定された時
        /// </summary>
        private static void Handler_Bukiyou_IekiFixed(EventHandlerArgs args, uint pokeID)
        {
            EventVar ev = args.EventWork;
            if (ev.GetVar(EventVarLabel.PokeId) != pokeID) { return; }

            BattleUnit param = HandlerCommon.GetUnitParam(args, pokeID);
            // An item value of 0 means no held item, so there is nothing to react to.
            if (param.GetItem() == 0) { return; }

            //アイテムを持っていたら処理
            var desc = new CheckItemReactionDescription() { PokeID = (byte)pokeID };
            // Asks the engine to re-check the held item's reaction for the holder.
            HandlerCommon.CheckItemReaction(args, desc);
        }

        /// <summary>
        /// だめだし出しの前
        /// </summary>
        private static void Handler_Bukiyou_ExeCheck(EventHandlerArgs args, uint pokeID)
        {
            EventVar ev = args.EventWork;
            if (ev.GetVar(EventVarLabel.PokeId) != pokeID) { return; }

            // The move ID is read before the flag reset so the Sizennomegumi test below can use
            // it.
            WazaNo waza = (WazaNo)ev.GetVar(EventVarLabel.WazaId);

            //ダメ出しフラグ
            HandlerCommon.SetWorkValue(args, 0x02, 0);

            // Slot 0x02 was already reset to 0 above, so any other move leaves the flag cleared.
            if (waza != WazaNo.Sizennomegumi) { return; }

            bool rewriteResult = HandlerCommon.RewriteEventVar(
                args,
                EventVarLabel.ExeStopReason,
                (int)MoveFailCause.Ability
            );
            // Slot 0x02 records whether the ExeStopReason rewrite was accepted.
            // Handler_Bukiyou_ExeFail shows its message only when this is 1.
            HandlerCommon.SetWorkValue(args, 0x02, rewriteResult ? (byte)1 : (byte)0);
        }

        /// <summary>
        /// だめ出し
        /// </summary>
        private static void Handler_Bukiyou_ExeFail(EventHandlerArgs args, uint pokeID)
        {
            EventVar ev = args.EventWork;
            if (ev.GetVar(EventVarLabel.PokeId) != pokeID) { return; }
            // Without an accepted stop reason from ExeCheck, the failure was caused by something
            // else and no ability message is shown.
            if (HandlerCommon.GetWorkValue(args, 0x02) == 0) { return; }

            //文言出す
            var desc = new FromEventMessageDescription()
            {
                PokeID = (byte)pokeID,
                IsDisplayTokuseiWindow = true,
            };
            desc.Message.Setup(BattleStringType.Set, 0);
            desc.Message.AddArg((int)pokeID);
            // The message takes two arguments: the holder ID and the move ID from the current
            // event.
            desc.Message.AddArg(HandlerCommon.GetEventVar(args, EventVarLabel.WazaId));
            HandlerCommon.Message(args, desc);
            // Clears the flag so a later failure without a matching ExeCheck shows nothing.
            HandlerCommon.SetWorkValue(args, 0x02, 0);
        }
        #endregion
        #region ねんちゃく
        /// <summary>
        /// NoeffectCheckTokusei blocks three specific moves. ItemsetCheck and ItemsetFailed form a
        /// set-flag-then-announce pair on work slot 0.
        /// </summary>
        private static (EventHandlerTable[], uint) ADD_Nenchaku()
        {
            var table = new EventHandlerTable[] {
                new EventHandlerTable( EventID.NoeffectCheckTokusei      , EventHandlerTokusei.Handler_Nenchaku_NoEff ),
                new EventHandlerTable( EventID.ItemsetCheck        , EventHandlerTokusei.Handler_Nenchaku ),
                new EventHandlerTable( EventID.ItemsetFailed       , EventHandlerTokusei.Handler_Nenchaku_Reaction ),
            };

            return (table, (uint)(table.Length));
        }
        /// <summary>
        /// 専用のチェック
        /// </summary>
        private static void Handler_Nenchaku_NoEff(EventHandlerArgs args, uint pokeID)
        {
            EventVar ev = args.EventWork;
            // Applies only when the holder is the defender.
            if (ev.GetVar(EventVarLabel.PokeIdDef) != (int)pokeID) { return; }

            WazaNo waza = (WazaNo)ev.GetVar(EventVarLabel.WazaId);
            // Only Torikku, Surikae and Husyokugasu are blocked. Every other move returns here.
            if (!(waza == WazaNo.Torikku ||
              waza == WazaNo.Surikae ||
              waza == WazaNo.Husyokugasu))
            { return; }

            // The message and the TypeNoEffect rewrite follow only if NoEffectFlag was actually
            // rewritten.
            bool result = HandlerCommon.RewriteEventVar(args, EventVarLabel.NoEffectFlag, 1);
            if (result != true) { return; }

            //発動テキスト
            var desc = new FromEventMessageDescription()
            {
                PokeID = (byte)pokeID,
                IsDisplayTokuseiWindow = true
            };
            desc.Message.Setup(BattleStringType.Set, 0);
            desc.Message.AddArg((int)pokeID);
            HandlerCommon.Message(args, desc);

            HandlerCommon.RewriteEventVar(args, EventVarLabel.TypeNoEffect, (int)BtlTypeEffectiveness.NoEffect);
        }
        /// <summary>
        /// アイテムが持っていない時
        /// </summary>
        private static void Handler_Nenchaku(EventHandlerArgs args, uint pokeID)
        {
            // Continues only for the holder and only when the item being set is 0, meaning the set
            // would leave the holder without an item. Any set to a nonzero item passes through
            // untouched.
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != pokeID ||
              HandlerCommon.GetEventVar(args, EventVarLabel.Item) != 0)
            { return; }

            // Work slot 0 records whether FailFlag was accepted, so Handler_Nenchaku_Reaction
            // announces only failures this handler caused.
            bool result = HandlerCommon.RewriteEventVar(args, EventVarLabel.FailFlag, 1);
            HandlerCommon.SetWorkValue(args, 0, result ? (byte)1: (byte)0);
        }
        /// <summary>
        /// アイテムセットが失敗したら
        /// </summary>
        private static void Handler_Nenchaku_Reaction(EventHandlerArgs args, uint pokeID)
        {
            // Announces only when Handler_Nenchaku armed work slot 0 for this holder.
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != pokeID ||
              HandlerCommon.GetWorkValue(args, 0) == 0)
            { return; }

            //発動テキスト
            var desc = new FromEventMessageDescription()
            {
                PokeID = (byte)pokeID,
                IsDisplayTokuseiWindow = true
            };
            desc.Message.Setup(BattleStringType.Set, 0);
            desc.Message.AddArg((int)pokeID);
            HandlerCommon.Message(args, desc);
            // Clears the flag so the message appears once per blocked item set.
            HandlerCommon.SetWorkValue(args, 0, 0);
        }
        #endregion
        #region プレッシャー
        /// <summary>
        /// MemberIn and ChangeTokuseiAfter both show the entry message. DecrementPp adjusts PP
        /// cost.
        /// </summary>
        private static (EventHandlerTable[], uint) ADD_Pressure()
        {
            var table = new EventHandlerTable[] {
                new EventHandlerTable( EventID.MemberIn         , EventHandlerTokusei.Handler_Pressure_MemberIn ),
                new EventHandlerTable( EventID.ChangeTokuseiAfter     , EventHandlerTokusei.Handler_Pressure_MemberIn ),
                new EventHandlerTable( EventID.DecrementPp   , EventHandlerTokusei.Handler_Pressure )
            };

            return (table, (uint)(table.Length));
        }
        private static void Handler_Pressure_MemberIn(EventHandlerArgs args, uint pokeID)
        {
            // Passes 0 as the message argument to the shared entry-message helper.
            Common_MemberInTokMessage(args, pokeID, 0);
        }

        /// <summary>
        /// 減らすPPを１増やす
        /// </summary>
        private static void Handler_Pressure(EventHandlerArgs args, uint pokeID)
        {
            EventVar ev = args.EventWork;
            //出したひとの味方なら通さない
            uint usePokeID = (uint)ev.GetVar(EventVarLabel.PokeIdAtk);
            // Moves used by a friend of the holder are not affected.
            if (HandlerCommon.IsFriendPokeID(args, usePokeID, pokeID)) { return; }

            bool result = false;

            //取られる時は即座に加算
            if (HandlerCommon.CheckTargetPokeID(args, pokeID) == true)
            {
                result = true;
            }
            else
            {
                //相手に仕掛けてくる時は特定の技タイプなら加算
                WazaNo waza = (WazaNo)ev.GetVar(EventVarLabel.WazaId);
                var calc = HandlerCommon.GetBattleCalc(args);
                // When the holder is not a target, the extra cost still applies if the move's
                // category is Shinpi or the calc marks it with IsPressureEffectiveWaza.
                if ((WazaCategory)calc.GetWazaCategory(waza) == WazaCategory.Shinpi)
                {
                    result = true;
                }
                else if (calc.IsPressureEffectiveWaza(waza))
                {
                    result = true;
                }
            }

            //加算要求
            if (result)
            {
                // Adds 1 to the pending PP decrement. For example, Volume 1 becomes 2, so the move
                // loses 2 PP.
                int ppMinus = ev.GetVar(EventVarLabel.Volume);
                ppMinus += 1;
                HandlerCommon.RewriteEventVar(args, EventVarLabel.Volume, ppMinus);
            }
        }
        #endregion
        #region マジックガード
        private static (EventHandlerTable[], uint) ADD_MagicGuard()
        {
            var table = new EventHandlerTable[] {
                new EventHandlerTable( EventID.SimpleDamageEnable  , EventHandlerTokusei.Handler_MagicGuard )
            };

            return (table, (uint)(table.Length));
        }
        private static void Handler_MagicGuard(EventHandlerArgs args, uint pokeID)
        {
            EventVar ev = args.EventWork;
            int defPokeID = ev.GetVar(EventVarLabel.PokeIdDef);
            // Sets MagicGuardEnable to 0 only for the holder as defender. Events for other units
            // are left unchanged.
            if (defPokeID == pokeID)
            {
                HandlerCommon.RewriteEventVar(args, EventVarLabel.MagicGuardEnable, 0);
            }

        }
        #endregion
        #region あくしゅう
        private static (EventHandlerTable[], uint) ADD_Akusyuu()
        {
            var table = new EventHandlerTable[] {
                new EventHandlerTable( EventID.WazaShrinkPer    , EventHandlerTokusei.Handler_Akusyuu )
            };

            return (table, (uint)(table.Length));
        }
        private static void Handler_Akusyuu(EventHandlerArgs args, uint pokeID)
        {
            EventVar ev = args.EventWork;
            int atkID = ev.GetVar(EventVarLabel.PokeIdAtk);
            // Applies only to the holder's own attacks.
            if (atkID != pokeID) { return; }

            int addParam = ev.GetVar(EventVarLabel.AddDefaultPer);
            // Only a zero base chance is rewritten, to 10. A move with its own value, such as 30,
            // keeps it.
            if (addParam == 0)
            {
                HandlerCommon.RewriteEventVar(args, EventVarLabel.AddDefaultPer, 10);
            }
        }
        #endregion
        #region かげふみ
        private static (EventHandlerTable[], uint) ADD_Kagefumi()
        {
            var table = new EventHandlerTable[] {
                new EventHandlerTable( EventID.NigeruForbid    , EventHandlerTokusei.Handler_Kagefumi )
            };

            return (table, (uint)(table.Length));
        }

        /// <summary>
        /// にげチェックイベントを起動したポケモンIDを、
        /// 自分が見て回る。
        /// 「かげふみ」をもっているポケモンがいて、
        /// 自分が「かげふみ」状態で無い場合、にげることができない。
        /// </summary>
        private static void Handler_Kagefumi(EventHandlerArgs args, uint pokeID)
        {
            //味方なら何もしない。
            EventVar ev = args.EventWork;

            // PokeId is the unit whose escape is being checked.
            uint origID = (uint)ev.GetVar(EventVarLabel.PokeId);

            // Friends of the holder are never blocked by this handler.
            if (HandlerCommon.IsFriendPokeID(args, origID, pokeID)) { return; }

            //場にいるポケモン全員参照。
            //かげふみもっているポケがいて、
            //自分がかげふみじゃ無かったらだめだす。
            Span<byte> pokeIDArr = stackalloc byte[6];
            PokePosition pos = HandlerCommon.GetExistFrontPokePos(args, pokeID);
            var ep = new ExPokePos(ExPosType.All, pos);
            byte pokeIDArrCnt = HandlerCommon.ExpandExistPokeID(args, ep, pokeIDArr);
            for (byte i = 0; i < pokeIDArrCnt; i++)
            {
                BattleUnit param = HandlerCommon.GetUnitParam(args, pokeIDArr[i]);
                // If any listed unit has Kagehumi as its effective ability, the handler returns
                // without forbidding escape.
                if (param.GetEffectiveTokuseiNo() == TokuseiNo.Kagehumi) { return; }
            }
            //退場禁止
            HandlerCommon.RewriteEventVar(args, EventVarLabel.FailFlag, 1);
        }
        #endregion
        #region ありじごく
        private static (EventHandlerTable[], uint) ADD_Arijigoku()
        {
            var table = new EventHandlerTable[] {
                new EventHandlerTable( EventID.NigeruForbid    , EventHandlerTokusei.Handler_Arijigoku )
            };

            return (table, (uint)(table.Length));
        }

        /// <summary>
        /// にげチェックイベントを起動したポケモンIDを、
        /// 自分が見て回る。
        /// 「ありじごく」をもっているポケモンがいて、
        /// 自分が「ありじごく」状態で無い場合、にげることができない。
        /// </summary>
        private static void Handler_Arijigoku(EventHandlerArgs args, uint pokeID)
        {
            //味方なら何もしない。
            EventVar ev = args.EventWork;

            uint origID = (uint)ev.GetVar(EventVarLabel.PokeId);

            // Friends of the holder are never blocked by this handler.
            if (HandlerCommon.IsFriendPokeID(args, origID, pokeID)) { return; }

            //場にいるポケモン全員参照。
            //ふゆう or そらをとぶ or とびはねる or マグネットライズ or ふうせん のどれか。
            //でないポケなら、自分も、これらのフラグが立っていなかったら。
            Span<byte> pokeIDArr = stackalloc byte[6];
            PokePosition pos = HandlerCommon.GetExistFrontPokePos(args, pokeID);
            var ep = new ExPokePos(ExPosType.All, pos);
            byte pokeIDArrCnt = HandlerCommon.ExpandExistPokeID(args, ep, pokeIDArr);

            var desc = new CheckFloatingDescription();
            // One description is reused for every unit; only Target changes per iteration.
            // IsIncludeHikouType is set so Flying type also counts as floating.
            desc.IsIncludeHikouType = true;

            for (byte i = 0; i < pokeIDArrCnt; i++)
            {
                desc.Target = HandlerCommon.GetUnitParam(args, pokeIDArr[i]);
                //浮いていないポケが居たらアリと判定する
                if (!HandlerCommon.CheckFloating(args, desc))
                {
                    // The first non-floating unit sets FailFlag and ends the loop. If every listed
                    // unit floats, escape is left allowed.
                    HandlerCommon.RewriteEventVar(args, EventVarLabel.FailFlag, 1);
                    
                    //退場禁止
                    return;
                }
            }
        }
        #endregion
        #region じりょく
        private static (EventHandlerTable[], uint) ADD_Jiryoku()
        {
            var table = new EventHandlerTable[] {
                new EventHandlerTable( EventID.NigeruForbid    , EventHandlerTokusei.Handler_Jiryoku )
            };

            return (table, (uint)(table.Length));
        }
        private static void Handler_Jiryoku(EventHandlerArgs args, uint pokeID)
        {
            //味方なら何もしない。
            EventVar ev = args.EventWork;

            uint origID = (uint)ev.GetVar(EventVarLabel.PokeId);
            // Friends of the holder are never blocked by this handler.
            if (HandlerCommon.IsFriendPokeID(args, origID, pokeID)) { return; }

            //場にいるポケモンで鋼タイプのポケに当てはまる。
            PokePosition pos = HandlerCommon.GetExistFrontPokePos(args, pokeID);
            var ep = new ExPokePos(ExPosType.All, pos);
            Span<byte> pokeIDArr = stackalloc byte[6];

            byte pokeCnt = HandlerCommon.ExpandExistPokeID(args, ep, pokeIDArr);
            for (byte i = 0; i < pokeCnt; i++)
            {
                BattleUnit param = HandlerCommon.GetUnitParam(args, pokeIDArr[i]);
                // Non-Steel units are skipped. There is no early exit, so with two Steel units
                // FailFlag is written twice, with the same value 1.
                if (!(param.IsMatchType(PokeType.Steel))) { continue; }
                //にげられない
                HandlerCommon.RewriteEventVar(args, EventVarLabel.FailFlag, 1);
            }
        }
        #endregion

        #region かるわざ
        /// <summary>
        /// ItemsetDecide arms the speed boost. CalcAgility applies it.
        /// </summary>
        private static (EventHandlerTable[], uint) ADD_Karuwaza()
        {
            var table = new EventHandlerTable[] {
                new EventHandlerTable( EventID.ItemsetDecide, EventHandlerTokusei.Handler_Karuwaza_BeforeItemSet ),
                new EventHandlerTable( EventID.CalcAgility    , EventHandlerTokusei.Handler_Karuwaza_Agility ),
            };

            return (table, (uint)(table.Length));
        }
        private static void Handler_Karuwaza_BeforeItemSet(EventHandlerArgs args, uint pokeID)
        {
            EventVar ev = args.EventWork;
            // Continues only when the holder's item is being set to 0.
            if (ev.GetVar(EventVarLabel.PokeId) != pokeID ||
              ev.GetVar(EventVarLabel.Item) != 0)
            { return; }

            //アイテムを持っている状態で失うなら発動
            BattleUnit param = HandlerCommon.GetUnitParam(args, pokeID);
            // Arms the flag only if the holder actually has an item right now, so losing an item
            // counts but a 0-to-0 set does not.
            if (param.GetItem() == 0) { return; }

            HandlerCommon.SetWorkValue(args, 0, 1);
        }

        private static void Handler_Karuwaza_Agility(EventHandlerArgs args, uint pokeID)
        {
            EventVar ev = args.EventWork;
            if (ev.GetVar(EventVarLabel.PokeId) != pokeID) { return; }
            // Requires work slot 0 to be exactly 1, as set by Handler_Karuwaza_BeforeItemSet.
            if (HandlerCommon.GetWorkValue(args, 0) != 1) { return; }

            BattleUnit param = HandlerCommon.GetUnitParam(args, pokeID);
            // Slot 0 is not cleared in this file. The doubling is suppressed whenever GetItem is
            // nonzero and applies again while the holder has no item.
            if (param.GetItem() == 0)
            {
                // Multiplies the speed ratio by Fx32 2.0. For example, a ratio of 1.0 becomes 2.0.
                HandlerCommon.MulEventVar(args, EventVarLabel.Ratio, Fx32.FromDouble(2));
            }
        }
        #endregion

        /// <summary>
        /// とくせい「ものひろい」
        /// </summary>
        private static (EventHandlerTable[], uint) ADD_Monohiroi()
        {
            // A single TurncheckEnd entry, so the table length is 1.
            var table = new EventHandlerTable[] {
                new EventHandlerTable( EventID.TurncheckEnd    , EventHandlerTokusei.Handler_Monohiroi ),
            };

            return (table, (uint)(table.Length));
        }
        /// <summary>
        /// ターンチェック終了時
        /// 
        /// アイテムを持っていない場合、このターンに消費された道具を拾って持たせる
        /// </summary>
        private static void Handler_Monohiroi(EventHandlerArgs args, uint pokeID)
        {
            EventVar ev = args.EventWork;
            // Ignores events for other units.
            if (ev.GetVar(EventVarLabel.PokeId) != pokeID) { return; }

            //アイテムを持っていない?
            BattleUnit param = HandlerCommon.GetUnitParam(args, pokeID);
            // A holder that already has an item picks nothing up.
            if (param.GetItem() != 0x00) { return; }

            //道具を消費したポケから１匹ランダムに選択
            bool searchResult = Monohiroi_Search(args, pokeID, out uint targetPokeID);
            // With no unit whose item was consumed this turn, nothing happens.
            if (searchResult == false) { return; }
            BattleUnit tgtParam = HandlerCommon.GetUnitParam(args, targetPokeID);
            ushort targetItemID = tgtParam.GetConsumedItem();
            // The chosen unit's consumed item is read again. A value of 0 means there is nothing
            // to pick up.
            if (targetItemID == 0) { return; }

            PokeParam? pp = HandlerCommon.GetPokeParam(args, pokeID);
            // When GetPokeParam returns null, the CheckUnbreakablePokeItem test is skipped and the
            // pickup proceeds.
            if (pp != null)
            {
                // Items that CheckUnbreakablePokeItem reports true for, given the holder's dev
                // number, are not picked up.
                if (HandlerCommon.CheckUnbreakablePokeItem(pp.GetDevNo(), (ushort)targetItemID)) { return; }
            }

            //あげる
            var setItemDesc = new FromEventSetItemDescription();
            setItemDesc.UserPokeID = (byte)pokeID;
            setItemDesc.TargetPokeID = (byte)pokeID;
            setItemDesc.ItemID = (ushort)targetItemID;
            // ClearConsumePokeID together with IsClearConsumeOtherPoke asks SetItem to clear the
            // consumed-item record of the unit the item came from.
            setItemDesc.ClearConsumePokeID = (byte)targetPokeID;
            setItemDesc.IsClearConsumeOtherPoke = true;
            setItemDesc.IsDisplayTokuseiWindow = true;
            setItemDesc.SuccessMessage.Setup(BattleStringType.Set, 0);
            // The success message takes two arguments: the holder ID and the item ID.
            setItemDesc.SuccessMessage.AddArg((int)pokeID);
            setItemDesc.SuccessMessage.AddArg((int)targetItemID);
            HandlerCommon.SetItem(args, setItemDesc);
        }
        private static bool Monohiroi_Search(EventHandlerArgs args, uint pokeID, out uint targetPokeID)
        {
            // targetPokeID is set to 0 first so the out parameter has a defined value on the false
            // return.
            targetPokeID = 0;
            PokePosition pos = HandlerCommon.GetExistFrontPokePos(args, pokeID);
            // ExPosType.FullAll is used here, while the escape handlers use ExPosType.All.
            var ep = new ExPokePos(ExPosType.FullAll, pos);
            Span<byte> pokeIDArr = stackalloc byte[6];
            byte exPokeCnt = HandlerCommon.ExpandExistPokeID(args, ep, pokeIDArr);

            // Candidate IDs go into a second six-byte buffer. At most one entry is added per
            // expanded ID.
            Span<byte> until = stackalloc byte[6];
            byte untilCnt = 0;

            for (byte i = 0; i < exPokeCnt; i++)
            {
                BattleUnit param = HandlerCommon.GetUnitParam(args, pokeIDArr[i]);
                // A unit qualifies only if its ItemConsumed turn flag is set and its consumed item
                // is nonzero.
                if (param.TURNFLAG_Get(TurnFlag.ItemConsumed))
                {
                    if (param.GetConsumedItem() != 0)
                    {
                        until[untilCnt++] = param.GetID();
                    }
                }

            }
            // No candidates means returning false, with targetPokeID left at 0.
            if (untilCnt == 0) { return false; }
            // GetRand is given the candidate count as its bound, and its result indexes until. For
            // example, with three candidates the call is GetRand(args, 3).
            uint selectIndex = HandlerCommon.GetRand(args, (uint)(untilCnt));
            targetPokeID = until[(int)selectIndex];
            return true;
        }
    }
}
