/*
 * Event handlers for a set of battle abilities. Each ADD_ function builds a table that pairs
 * EventID values with static handler methods and returns it together with its length, and the
 * engine calls each handler with the event args and the owning unit's pokeID. Most handlers first
 * compare PokeId, PokeIdAtk or PokeIdDef with pokeID, so they react only to events about their
 * owner. They then rewrite or multiply event variables through HandlerCommon, or queue damage, HP
 * recovery and messages. State that must survive from one event to a later one is kept in numbered
 * work values, so one event can set a flag that another event reads and clears.
 */
using System;
using BattleEngine.Core;
using BattleEngine.Core.Math;
using BattleEngine.Core.Types;
using BattleEngine.Daldedor.Unit;
using BattleEngine.Rule;
using BattleEngine.Section;
using BattleEngine.Action;
using MsgStdStr = BattleEngine.Action.StrParam;

namespace BattleEngine.Event.Handler
{
    /// <summary>とくせいハンドラ API</summary>
    public static partial class EventHandlerTokusei
    {
        // とくせい（かんそうはだ）
        private static void Handler_Kansouhada_Weather(EventHandlerArgs args, uint pokeID)
        {
            // The weather event reaches every registered handler, so this returns unless the event
            // names this handler's owner.
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != pokeID) return;

            var bup = HandlerCommon.GetUnitParam(args, pokeID);
            var battleCalc = HandlerCommon.GetBattleCalc(args);
            // The weather is fetched for this unit through GetLocalWeather rather than as one
            // value for the whole field.
            var weather = HandlerCommon.GetLocalWeather(args, (byte)pokeID);

            // The shine and rain branches exclude each other, and any other weather leaves the
            // unit untouched.
            if (battleCalc.IsShineWeather(weather))
            {
                // 晴れならダメージ
                HandlerCommon.TokuseiWindow_In(args, pokeID);
                // The amount is QuotMaxHP applied to the original max HP with divisor 8, and
                // DamageCausePokeID credits the damage to whoever GetWeatherCausePokeID reports as
                // the source of the weather.
                var desc = new FromEventDamageDescription
                {
                    PokeID          = (byte)pokeID,
                    TargetPokeID    = (byte)pokeID,
                    Damage          = (ushort)battleCalc.QuotMaxHP(bup.GetOriginalMaxHP(), 8),
                    DamageCause     = DamageCause.DrySkin,
                    DamageCausePokeID = HandlerCommon.GetWeatherCausePokeID(args),
                };
                // The ability window is opened before Damage and closed after it, so the damage is
                // shown inside the window. The rain branch instead sets IsDisplayTokuseiWindow on
                // its description and leaves the window to RecoverHP.
                HandlerCommon.Damage(args, desc);
                HandlerCommon.TokuseiWindow_Out(args, pokeID);
            }
            else if (battleCalc.IsRainWeather(weather))
            {
                // 雨なら回復
                var recDesc = new RecoverHPDescription
                {
                    UserPokeID          = (byte)pokeID,
                    TargetPokeID        = (byte)pokeID,
                    RecoverHP           = (ushort)battleCalc.QuotMaxHP(bup.GetOriginalMaxHP(), 8),
                    IsDisplayTokuseiWindow = true,
                };
                HandlerCommon.RecoverHP(args, recDesc);
            }
        }
        // とくせい（かんそうはだ）
        private static void Handler_Kansouhada_WazaPow(EventHandlerArgs args, uint pokeID)
        {
            // This runs only when the owner is the defender.
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef) != pokeID) return;
            if (HandlerCommon.GetEventVar_WAZA_TYPE(args) == PokeType.Fire)
            {
                // The power ratio is multiplied, not overwritten, so a factor of 1.25 combines
                // with any other multiplier already applied to WazaPowerRatio for this attack.
                HandlerCommon.MulEventVar(args, EventVarLabel.WazaPowerRatio, Fx32.FromDouble(1.25));
            }
        }

        // とくせい（かんそうはだ）
        private static void Handler_Kansouhada_Check(EventHandlerArgs args, uint pokeID)
        {
            // Common_TypeNoEffect decides whether a Water move is nullified for the owner, and
            // only then is HP recovered with argument 4, the same pattern Handler_Tyosui_Check
            // uses.
            if (Common_TypeNoEffect(args, pokeID, PokeType.Water))
            {
                Common_TypeRecoverHP(args, pokeID, 4);
            }
        }
        // とくせい（パンクロック）
        private static (EventHandlerTable[] tbl, uint numHandlers) ADD_PunkRock()
        {
            // Each entry subscribes one handler to one event, and the length is returned with the
            // array so callers need not measure it.
            EventHandlerTable[] handlerTable = new[]{
                new EventHandlerTable{ EventId = EventID.WazaPower, Handler = Handler_PunkRock_Power },
                new EventHandlerTable{ EventId = EventID.WazaDmgProc3, Handler = Handler_PunkRock_Damage },
            };
            return (handlerTable, (uint)handlerTable.Length);
        }
        private static void Handler_PunkRock_Power(EventHandlerArgs args, uint pokeID)
        {
            // This is the attacker side: sound moves used by the owner get their power ratio
            // multiplied by 1.3.
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID) return;
            var waza = (WazaNo)(ushort)HandlerCommon.GetEventVar(args, EventVarLabel.WazaId);
            if (HandlerCommon.GetBattleCalc(args).IsSound(waza))
            {
                HandlerCommon.MulEventVar(args, EventVarLabel.WazaPowerRatio, Fx32.FromDouble(1.3));
            }
        }
        private static void Handler_PunkRock_Damage(EventHandlerArgs args, uint pokeID)
        {
            // This is the defender side, on WazaDmgProc3, where Ratio is halved for sound moves.
            // Both checks are independent, so a sound move between two units with this ability
            // gets both the 1.3 and the 0.5 factor.
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef) != pokeID) return;
            var waza = (WazaNo)(ushort)HandlerCommon.GetEventVar(args, EventVarLabel.WazaId);
            if (HandlerCommon.GetBattleCalc(args).IsSound(waza))
            {
                HandlerCommon.MulEventVar(args, EventVarLabel.Ratio, Fx32.FromDouble(0.5));
            }
        }

        // とくせい（ちょすい）
        private static (EventHandlerTable[] tbl, uint numHandlers) ADD_Tyosui()
        {
            EventHandlerTable[] handlerTable = new[]{
                new EventHandlerTable{ EventId = EventID.NoeffectCheckTokusei, Handler = Handler_Tyosui_Check },
            };
            return (handlerTable, (uint)handlerTable.Length);
        }
        private static void Handler_Tyosui_Check(EventHandlerArgs args, uint pokeID)
        {
            // Same shape as the Water check above: a nullified Water move heals with argument 4.
            if (Common_TypeNoEffect(args, pokeID, PokeType.Water))
            {
                Common_TypeRecoverHP(args, pokeID, 4);
            }
        }
        // とくせい（ちくでん）
        private static (EventHandlerTable[] tbl, uint numHandlers) ADD_Tikuden()
        {
            EventHandlerTable[] handlerTable = new[]{
                new EventHandlerTable{ EventId = EventID.NoeffectCheckTokusei, Handler = Handler_Tikuden_CheckEx },
            };
            return (handlerTable, (uint)handlerTable.Length);
        }
        private static void Handler_Tikuden_CheckEx(EventHandlerArgs args, uint pokeID)
        {
            // An Electric move that Common_TypeNoEffect nullifies heals the owner with argument 4.
            if (Common_TypeNoEffect(args, pokeID, PokeType.Electric))
            {
                Common_TypeRecoverHP(args, pokeID, 4);
            }
        }
        // とくせい（でんきエンジン）
        private static (EventHandlerTable[] tbl, uint numHandlers) ADD_DenkiEngine()
        {
            EventHandlerTable[] handlerTable = new[]{
                new EventHandlerTable{ EventId = EventID.NoeffectCheckTokusei, Handler = Handler_DenkiEngine_CheckEx },
            };
            return (handlerTable, (uint)handlerTable.Length);
        }
        private static void Handler_DenkiEngine_CheckEx(EventHandlerArgs args, uint pokeID)
        {
            // Unlike the healing variants, a nullified Electric move raises the owner's speed by 1
            // through Common_TypeNoEffect_Rankup.
            if (Common_TypeNoEffect(args, pokeID, PokeType.Electric))
            {
                Common_TypeNoEffect_Rankup(args, pokeID, WazaRankEffect.Speed, 1);
                // GenFlag is set after the rank change, the same way the other nullifying handlers
                // here set it once they have acted.
                HandlerCommon.RewriteEventVar(args, EventVarLabel.GenFlag, 1);
            }
        }
        // とくせい（きもったま）
        private static (EventHandlerTable[] tbl, uint numHandlers) ADD_Kimottama()
        {
            // Handler_Kimottama is registered for both affinity events, so the Ghost check runs
            // whichever of the two the engine raises.
            EventHandlerTable[] handlerTable = new[]{
                new EventHandlerTable{ EventId = EventID.CheckAffinity, Handler = Handler_Kimottama },
                new EventHandlerTable{ EventId = EventID.CheckAffinityOnlyAttacker, Handler = Handler_Kimottama },
                new EventHandlerTable{ EventId = EventID.KillHandler, Handler = Handler_Kimottama_Kill },
                new EventHandlerTable{ EventId = EventID.WazaseqEnd, Handler = Handler_Kimottama_Check },
                new EventHandlerTable{ EventId = EventID.RankeffLastCheck, Handler = Handler_Kimottama_RankEffectLastCheck },
                new EventHandlerTable{ EventId = EventID.RankeffFailed, Handler = Handler_Kimottama_RankEffectFailed },
            };
            return (handlerTable, (uint)handlerTable.Length);
        }
        private static void Handler_Kimottama(EventHandlerArgs args, uint pokeID)
        {
            // Only the owner as attacker matters here.
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID) return;
            if (HandlerCommon.GetEventVar_POKE_TYPE(args) == PokeType.Ghost)
            {
                // For a Ghost-type target, FlatFlag is rewritten to 1 and nothing else is changed.
                HandlerCommon.RewriteEventVar(args, EventVarLabel.FlatFlag, 1);
            }
        }
        private static void Handler_Kimottama_Kill(EventHandlerArgs args, uint pokeID)
        {
            // The kill event is recorded only when the owner is both attacker and defender, and
            // the record goes into work slot 4.
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) == pokeID &&
                HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef) == pokeID)
            {
                HandlerCommon.SetWorkValue(args, 4, 1);
            }
        }
        private static void Handler_Kimottama_Check(EventHandlerArgs args, uint pokeID)
        {
            // At the end of the move sequence, a nonzero slot 4 leads to RemoveFactor, so the
            // removal waits until the sequence is over instead of happening inside the kill event.
            if (HandlerCommon.GetWorkValue(args, 4) != 0)
            {
                HandlerCommon.RemoveFactor(args);
            }
        }
        private static void Handler_Kimottama_RankEffectLastCheck(EventHandlerArgs args, uint pokeID)
        {
            // This delegates to the shared routine with 0 as its last argument; the failed-event
            // handler below uses the same value.
            CommonIkakuNoEffect_RankEffectLastCheck(
                args, pokeID, 0);
        }
        private static void Handler_Kimottama_RankEffectFailed(EventHandlerArgs args, uint pokeID)
        {
            CommonIkakuNoEffect_RankEffectFailed(
                args, pokeID, 0);
        }
        // とくせい（ぼうおん）
        private static (EventHandlerTable[] tbl, uint numHandlers) ADD_Bouon()
        {
            EventHandlerTable[] handlerTable = new[]{
                new EventHandlerTable{ EventId = EventID.NoeffectCheckTokusei, Handler = Handler_Bouon },
            };
            return (handlerTable, (uint)handlerTable.Length);
        }
        private static void Handler_Bouon(EventHandlerArgs args, uint pokeID)
        {
            // 攻撃対象が自分で、かつ、攻撃者が自分以外のとき
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef) != pokeID) return;
            // A move the owner uses on itself is not blocked.
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) == pokeID) return;

            // 攻撃対象になっているワザが音のとき
            var waza = (WazaNo)(ushort)HandlerCommon.GetEventVar(args, EventVarLabel.WazaId);
            var battleCalc = HandlerCommon.GetBattleCalc(args);
            // Moves that BattleCalc does not classify as sound pass through untouched.
            if (!battleCalc.IsSound(waza)) return;

            // 無効フラグを立てる
            if (!HandlerCommon.RewriteEventVar(
                args, EventVarLabel.NoEffect, 1)) return;

            // 特性ウィンドウ表示
            HandlerCommon.TokuseiWindow_In(args, pokeID);

            // 一般メッセージハンドラの実行
            var desc = new FromEventMessageDescription
            {
                PokeID = (byte)pokeID,
            };
            // This is reached only if the NoEffect rewrite was accepted. A refused rewrite returns
            // before the window opens, so no window or message appears when another handler
            // already decided the outcome. The message takes the owner's id as its single
            // argument.
            desc.Message.Setup(BattleStringType.Set, (ushort)0);
            desc.Message.AddArg((int)pokeID);
            HandlerCommon.Message(args, desc);

            // 特性ウィンドウ消去
            HandlerCommon.TokuseiWindow_Out(args, pokeID);

            // GenFlag is set only after the window has been closed.
            HandlerCommon.RewriteEventVar(args, EventVarLabel.GenFlag, 1);
        }
        // とくせい（ふゆう）
        private static (EventHandlerTable[] tbl, uint numHandlers) ADD_Fuyuu()
        {
            EventHandlerTable[] handlerTable = new[]{
                new EventHandlerTable{ EventId = EventID.CheckFlying, Handler = Handler_Fuyuu },
                new EventHandlerTable{ EventId = EventID.WazaNoeffByFlying, Handler = Handler_Fuyuu_Disp },
                new EventHandlerTable{ EventId = EventID.TurncheckBegin, Handler = Handler_Fuyuu_TurnCheck },
            };
            return (handlerTable, (uint)handlerTable.Length);
        }
        private static void Handler_Fuyuu(EventHandlerArgs args, uint pokeID)
        {
            // This answers only the CheckFlying event for its owner.
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != pokeID) return;
            // If GenFlag is already nonzero, the handler neither marks Flying nor records
            // anything.
            if (HandlerCommon.GetEventVar(args, EventVarLabel.GenFlag) != 0) return;
            var r = HandlerCommon.RewriteEventVar(args, EventVarLabel.Flying, 1);
            // Work slot 0 records whether the Flying rewrite was accepted, and Handler_Fuyuu_Disp
            // reads that flag to decide whether to show its message.
            HandlerCommon.SetWorkValue(args, 0, r ? 1 : 0);
        }
        private static void Handler_Fuyuu_Disp(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != pokeID) return;
            // Without an accepted Flying rewrite from the CheckFlying event there is nothing to
            // announce.
            if (HandlerCommon.GetWorkValue(args, 0) == 0) return;
            var desc = new FromEventMessageDescription
            {
                PokeID = (byte)pokeID,
                IsDisplayTokuseiWindow = true,
            };
            desc.Message.Setup(BattleStringType.Set, (ushort)0);
            desc.Message.AddArg((int)pokeID);
            HandlerCommon.Message(args, desc);
            // After the message, GenFlag is set and slot 0 is cleared, so one accepted rewrite
            // produces at most one message.
            HandlerCommon.RewriteEventVar(args, EventVarLabel.GenFlag, 1);
            HandlerCommon.SetWorkValue(args, 0, 0);
        }
        private static void Handler_Fuyuu_TurnCheck(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) == pokeID)
            {
                // Clearing slot 0 at the start of the turn check keeps a flag left over from an
                // earlier turn from triggering the message.
                HandlerCommon.SetWorkValue(args, 0, 0);
            }
        }
        // とくせい（ふしぎなまもり）
        private static (EventHandlerTable[] tbl, uint numHandlers) ADD_FusiginaMamori()
        {
            EventHandlerTable[] handlerTable = new[]{
                new EventHandlerTable{ EventId = EventID.NoeffectCheckTokusei, Handler = Handler_FusiginaMamori },
            };
            return (handlerTable, (uint)handlerTable.Length);
        }
        private static void Handler_FusiginaMamori(EventHandlerArgs args, uint pokeID)
        {
            // 攻撃対象が自分で、かつ、攻撃者が自分以外のとき
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef) != pokeID) return;
            // Self-targeted moves are excluded, as in Handler_Bouon.
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) == pokeID) return;

            // 攻撃対象になるワザがダメージワザで、わるあがきではないとき
            var waza = (WazaNo)(ushort)HandlerCommon.GetEventVar(args, EventVarLabel.WazaId);
            var battleCalc = HandlerCommon.GetBattleCalc(args);
            // Non-damage moves are never blocked, and neither is Waruagaki.
            if (!battleCalc.IsDamage(waza) || waza == WazaNo.Waruagaki) return;

            // 相性が普通以下のとき
            var aff = (BattleTypeAffinity)(byte)HandlerCommon.GetEventVar(args, EventVarLabel.TypeAff);
            // The affinity is compared as a byte, so any value above SAME returns and only SAME or
            // lower continues to the blocking step.
            if ((byte)aff > (byte)BattleTypeAffinity.SAME) return;

            // 無効フラグを立てる
            if (!HandlerCommon.RewriteEventVar(
                args, EventVarLabel.NoEffect, 1)) return;

            // ふしぎなまもりのフラグを立てる
            HandlerCommon.RewriteEventVar(args, EventVarLabel.FusiginaMamori, 1);
            // No message is sent from here. Instead, a string parameter stored as a work object
            // under WorkAdrs is filled in place. When it is null, the NoEffect and FusiginaMamori
            // flags stay set but no text is prepared.
            var strParam = HandlerCommon.GetWorkObject<MsgStdStr>(args, EventVarLabel.WorkAdrs);
            if (strParam != null)
            {
                strParam.Setup(BattleStringType.Set, 0);
                strParam.AddArg((int)pokeID);
            }
        }
        // とくせい（なまけ）
        private static (EventHandlerTable[] tbl, uint numHandlers) ADD_Namake()
        {
            // Work slot 0 marks a pending failed turn, and slot 1 marks that this ability's
            // failure cause was accepted. The handlers below share both slots.
            EventHandlerTable[] handlerTable = new[]{
                new EventHandlerTable{ EventId = EventID.WazaExecuteCheck1st, Handler = Handler_Namake },
                new EventHandlerTable{ EventId = EventID.ChangeTokuseiAfter, Handler = Handler_Namake_Get },
                new EventHandlerTable{ EventId = EventID.WazaExecuteFail, Handler = Handler_Namake_Failed },
                new EventHandlerTable{ EventId = EventID.ActprocEnd, Handler = Handler_Namake_EndAct },
                new EventHandlerTable{ EventId = EventID.TokuseiDisable, Handler = Handler_Namake_Reset } ,
            };
            return (handlerTable, (uint)handlerTable.Length);
        }
        private static void Handler_Namake(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != pokeID) return;

            // Slot 0 alternates on each execute check. For example, turn 1 sees 0, so the move
            // runs and slot 0 becomes 1; turn 2 sees 1, so the move fails and slot 0 returns to 0;
            // turn 3 acts again.
            if (HandlerCommon.GetWorkValue(args, 0) != 0)
            {
                // なまけるターンなのでワザを失敗させる
                var causeAccepted = HandlerCommon.RewriteEventVar(args, EventVarLabel.FailCause, (int)MoveFailCause.Ability);
                // Slot 1 is set only if the failure cause was accepted. If another cause was
                // already in place, Handler_Namake_Failed shows nothing.
                HandlerCommon.SetWorkValue(args, 1, causeAccepted ? 1 : 0);
                HandlerCommon.SetWorkValue(args, 0, 0);
            }
            else
            {
                // 次のターンはなまける
                HandlerCommon.SetWorkValue(args, 0, 1);
            }
        }
        private static void Handler_Namake_Get(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != pokeID) return;
            var bup = HandlerCommon.GetUnitParam(args, pokeID);
            // If the ability is gained after the owner has already started acting this turn, slot
            // 0 is set so that the owner's next turn is the failed one.
            if (bup.TURNFLAG_Get(TurnFlag.ActionStart))
            {
                // すでに行動している場合は次のターンになまける
                HandlerCommon.SetWorkValue(args, 0, 1);
            }
        }
        private static void Handler_Namake_Failed(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != pokeID) return;
            // The message is shown only when this ability supplied the failure cause, and slot 1
            // is then cleared so the same failure is announced once.
            if (HandlerCommon.GetWorkValue(args, 1) == 0) return;
            var desc = new FromEventMessageDescription
            {
                PokeID = (byte)pokeID,
                IsDisplayTokuseiWindow = true,
            };
            desc.Message.Setup(BattleStringType.Set, 0);
            desc.Message.AddArg((int)pokeID);
            HandlerCommon.Message(args, desc);
            HandlerCommon.SetWorkValue(args, 1, 0);
        }
        private static void Handler_Namake_EndAct(EventHandlerArgs args, uint pokeID)
        {
            // 行動スキップしたら
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != pokeID) return;
            // When the owner's action category was Skip, the pending failed turn in slot 0 is
            // dropped.
            if ((PokeActionCategory)(byte)HandlerCommon.GetEventVar(args, EventVarLabel.Action) == PokeActionCategory.Skip)
            {
                HandlerCommon.SetWorkValue(args, 0, 0);
            }
        }
        private static void Handler_Namake_Reset(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != pokeID) return;
            // When the ability is disabled, both slots are cleared so that no stale state takes
            // effect if it becomes active again.
            HandlerCommon.SetWorkValue(args, 0, 0);
            HandlerCommon.SetWorkValue(args, 1, 0);
        }
        // とくせい（しめりけ）
        private static (EventHandlerTable[] tbl, uint numHandlers) ADD_Simerike()
        {
            EventHandlerTable[] handlerTable = new[]{
                new EventHandlerTable{ EventId = EventID.WazaExecuteCheck3rd,   Handler = Handler_Simerike },
                new EventHandlerTable{ EventId = EventID.WazaExecuteFail, Handler = Handler_Simerike_Effective },
                new EventHandlerTable{ EventId = EventID.WazaseqStart, Handler = Handler_Simerike_StartSeq },
                new EventHandlerTable{ EventId = EventID.WazaseqEnd, Handler = Handler_Simerike_EndSeq },
                new EventHandlerTable{ EventId = EventID.TokuseiDisable, Handler = Handler_Simerike_Ieki },
            };
            return (handlerTable, (uint)handlerTable.Length);
        }
        private static void Handler_Simerike(EventHandlerArgs args, uint pokeID)
        {
            // This handler has no pokeID filter, so it checks moves by any unit. Slot 0 is cleared
            // at the start of every check before any early return.
            HandlerCommon.SetWorkValue(args, 0, 0);

            // ワザがだいばくはつ・じばく・ビックリヘッド・ミストバースト以外ならバイバイ
            var waza = (WazaNo)(ushort)HandlerCommon.GetEventVar(args, EventVarLabel.WazaId);
            // Only the four moves listed in the comment above are affected.
            if (!(waza == WazaNo.Daibakuhatu ||
                waza == WazaNo.Zibaku ||
                waza == WazaNo.Bikkuriheddo ||
                waza == WazaNo.Misutobaasuto)) return;

            // すでに失敗原因が決まっていたらバイバイ
            var fc = (MoveFailCause)(byte)HandlerCommon.GetEventVar(args, EventVarLabel.FailCause);
            // An existing failure cause is never overwritten.
            if (fc != MoveFailCause.None) return;

            // 失敗原因を書き換える
            var r = HandlerCommon.RewriteEventVar(args, EventVarLabel.FailCause, (int)MoveFailCause.Ability);
            // Slot 0 records whether the rewrite was accepted, and slot 1 keeps the move number
            // for the message in Handler_Simerike_Effective.
            HandlerCommon.SetWorkValue(args, 0, r ? 1 : 0);
            HandlerCommon.SetWorkValue(args, 1, (ushort)waza);
        }
        private static void Handler_Simerike_Effective(EventHandlerArgs args, uint pokeID)
        {
            // Nothing is shown unless this ability made the move fail.
            if (HandlerCommon.GetWorkValue(args, 0) == 0) return;

            // p is the acting unit taken from the event, which may differ from the owner. The
            // message gets p and then the stored move number as its arguments, while PokeID names
            // the owner for the window.
            var p = HandlerCommon.GetEventVar(args, EventVarLabel.PokeId);
            var desc = new FromEventMessageDescription
            {
                PokeID = (byte)pokeID,
                IsDisplayTokuseiWindow = true,
            };
            desc.Message.Setup(BattleStringType.Set, 0);
            desc.Message.AddArg(p);
            desc.Message.AddArg(HandlerCommon.GetWorkValue(args, 1));
            HandlerCommon.Message(args, desc);
            HandlerCommon.SetWorkValue(args, 0, 0);
        }
        private static void Handler_Simerike_StartSeq(EventHandlerArgs args, uint pokeID)
        {
            // The skip-check handler is attached for the span of a move sequence and detached at
            // WazaseqEnd. Handler_Simerike_Ieki also detaches it if the owner's ability is
            // disabled.
            HandlerCommon.AttachSkipCheckHandler(
                args, SkipCheckHandlerID.Simerike);
        }
        private static void Handler_Simerike_EndSeq(EventHandlerArgs args, uint pokeID)
        {
            HandlerCommon.DetachSkipCheckHandler(args);
        }
        private static void Handler_Simerike_Ieki(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) == pokeID)
            {
                // Detaching only when the owner's ability is the one being disabled leaves other
                // units' disable events without effect.
                HandlerCommon.DetachSkipCheckHandler(args);
            }
        }
        // とくせい（もらいび）
        private static (EventHandlerTable[] tbl, uint numHandlers) ADD_Moraibi()
        {
            EventHandlerTable[] handlerTable = new[]{
                new EventHandlerTable{ EventId = EventID.NoeffectCheckTokusei, Handler = Handler_Moraibi_CheckNoEffect },
                new EventHandlerTable{ EventId = EventID.AttackerPower, Handler = Handler_Moraibi_AtkPower },
                new EventHandlerTable{ EventId = EventID.ChangeTokuseiBefore, Handler = Handler_Moraibi_Remove },
            };
            return (handlerTable, (uint)handlerTable.Length);
        }
        private static void Handler_Moraibi_CheckNoEffect(EventHandlerArgs args, uint pokeID)
        {
            // For a nullified Fire move, the window is opened once around either branch. The first
            // time, the owner gets a message and ContFlag.MoraiBi is set; when the flag is already
            // set, only a message is shown and the flag is not set again.
            if (Common_TypeNoEffect(args, pokeID, PokeType.Fire))
            {
                HandlerCommon.TokuseiWindow_In(args, pokeID);
                var bup = HandlerCommon.GetUnitParam(args, pokeID);
                if (!bup.CONTFLAG_Get(ContFlag.MoraiBi))
                {
                    var desc = new FromEventMessageDescription
                    {
                        PokeID = (byte)pokeID,
                    };
                    desc.Message.Setup(BattleStringType.Set, (ushort)0);
                    desc.Message.AddArg((int)pokeID);
                    HandlerCommon.Message(args, desc);
                    var setContFlagDesc = new FromEventSetContFlagDescription
                    {
                        PokeID = (byte)pokeID,
                        Flag = ContFlag.MoraiBi,
                    };
                    HandlerCommon.SetContFlag(args, setContFlagDesc);
                }
                else
                {
                    var userDesc = new FromEventMessageDescription
                    {
                        PokeID = (byte)pokeID,
                    };
                    userDesc.Message.Setup(BattleStringType.Set, 0);
                    userDesc.Message.AddArg((int)pokeID);
                    HandlerCommon.Message(args, userDesc);
                }
                HandlerCommon.TokuseiWindow_Out(args, pokeID);
                // GenFlag is set after the window closes in both branches.
                HandlerCommon.RewriteEventVar(args, EventVarLabel.GenFlag, 1);
            }
        }
        private static void Handler_Moraibi_AtkPower(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID) return;
            var bup = HandlerCommon.GetUnitParam(args, pokeID);
            // The boost depends on ContFlag.MoraiBi, which only Handler_Moraibi_CheckNoEffect
            // sets.
            if (!bup.CONTFLAG_Get(ContFlag.MoraiBi)) return;
            if (HandlerCommon.GetEventVar_WAZA_TYPE(args) == PokeType.Fire)
            {
                // Fire moves from an owner with the flag set get Ratio multiplied by 1.5.
                HandlerCommon.MulEventVar(args, EventVarLabel.Ratio, Fx32.FromDouble(1.5));
            }
        }
        private static void Handler_Moraibi_Remove(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != pokeID) return;
            var bup = HandlerCommon.GetUnitParam(args, pokeID);
            // Before the ability changes, a set MoraiBi flag is reset so that the boost does not
            // outlast the ability; if the flag is not set, nothing happens.
            if (!bup.CONTFLAG_Get(ContFlag.MoraiBi)) return;
            var desc = new FromEventResetContFlagDescription
            {
                PokeID = (byte)pokeID,
                Flag = ContFlag.MoraiBi,
            };
            HandlerCommon.ResetContFlag(args, desc);
        }
        // とくせい（ナイトメア）
        private static (EventHandlerTable[] tbl, uint numHandlers) ADD_Nightmare()
        {
            EventHandlerTable[] handlerTable = new[]{
                new EventHandlerTable{ EventId = EventID.TurncheckEnd, Handler = Handler_Nightmare }
            };
            return (handlerTable, (uint)handlerTable.Length);
        }
        private static void Handler_Nightmare(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != pokeID) return;

            // Targets are the existing units on the enemy side relative to the owner's front
            // position. They are expanded into a 6-byte stack buffer, and outNum tells how many
            // entries were filled.
            var pos = HandlerCommon.GetExistFrontPokePos(args, pokeID);
            var epp = new ExPokePos(ExPosType.SideEnemy, pos);
            Span<byte> outID = stackalloc byte[6];
            byte outNum = HandlerCommon.ExpandExistPokeID(args, epp, outID);

            // windowShown makes sure the window opens at most once, and only if at least one
            // target is asleep. It is then closed once after the loop.
            var windowShown = false;
            var battleCalc = HandlerCommon.GetBattleCalc(args);
            for (byte i = 0; i < outNum; ++i)
            {
                var bup = HandlerCommon.GetUnitParam(args, outID[i]);
                // IncludeZettaiNemuri mode is passed to CheckNemuri when deciding whether a target
                // counts as asleep.
                if (bup.CheckNemuri(NemuriCheckMode.IncludeZettaiNemuri))
                {
                    if (!windowShown)
                    {
                        windowShown = true;
                        HandlerCommon.TokuseiWindow_In(args, pokeID);
                    }
                    // Here bup belongs to the target, so the damage is QuotMaxHP of each target's
                    // own original max HP with divisor 8, credited to the owner. For example, two
                    // sleeping foes mean two Damage calls inside a single window.
                    var damageDesc = new FromEventDamageDescription
                    {
                        PokeID = (byte)pokeID,
                        TargetPokeID = outID[i],
                        Damage = (ushort)battleCalc.QuotMaxHP(bup.GetOriginalMaxHP(), 8),
                        DamageCause = DamageCause.Nightmare,
                        DamageCausePokeID = (byte)pokeID,
                    };
                    damageDesc.SuccessMessage.Setup(BattleStringType.Set, 0);
                    damageDesc.SuccessMessage.AddArg(outID[i]);
                    HandlerCommon.Damage(args, damageDesc);
                }
            }
            if (windowShown)
            {
                HandlerCommon.TokuseiWindow_Out(args, pokeID);
            }
        }
        // とくせい（にげあし）
        private static (EventHandlerTable[] tbl, uint numHandlers) ADD_Nigeasi()
        {
            EventHandlerTable[] handlerTable = new[]{
                new EventHandlerTable{ EventId = EventID.SkipNigeruCalc, Handler = Handler_Nigeasi },
                new EventHandlerTable{ EventId = EventID.NigeruExmsg, Handler = Handler_Nigeasi_Msg },
            };
            return (handlerTable, (uint)handlerTable.Length);
        }
        private static void Handler_Nigeasi(EventHandlerArgs args, uint pokeID)
        {
            // Whether the escape calculation is skipped is left to SkipEscapeCalculation.
            HandlerCommon.SkipEscapeCalculation(args, pokeID);
        }
        private static void Handler_Nigeasi_Msg(EventHandlerArgs args, uint pokeID)
        {
            // The message is shown only when CheckEscapeExMessage returns true for this owner.
            if (!HandlerCommon.CheckEscapeExMessage(args, pokeID)) return;
            var desc = new FromEventMessageDescription
            {
                PokeID = (byte)pokeID,
                IsDisplayTokuseiWindow = true,
            };
            // This message uses the Std string type rather than Set and attaches a sound effect
            // argument through AddSE.
            desc.Message.Setup(BattleStringType.Std, 0);
            desc.Message.AddSE(0u);
            HandlerCommon.Message(args, desc);
        }
        // とくせい（かたやぶり）
        private static (EventHandlerTable[] tbl, uint numHandlers) ADD_Katayaburi()
        {
            // MemberIn and ChangeTokuseiAfter share one handler, so the announcement appears both
            // when the owner enters and when it gains the ability.
            EventHandlerTable[] handlerTable = new[]{
                new EventHandlerTable{ EventId = EventID.MemberIn, Handler = Handler_Katayaburi_MemberIn },
                new EventHandlerTable{ EventId = EventID.ChangeTokuseiAfter, Handler = Handler_Katayaburi_MemberIn },
                new EventHandlerTable{ EventId = EventID.WazaseqStart, Handler = Handler_Katayaburi_Start },
                new EventHandlerTable{ EventId = EventID.WazaseqEnd, Handler = Handler_Katayaburi_End },
                new EventHandlerTable{ EventId = EventID.TokuseiDisable, Handler = Handler_Katayaburi_Ieki },
            };
            return (handlerTable, (uint)handlerTable.Length);
        }
        private static void Handler_Katayaburi_MemberIn(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != pokeID) return;
            // The switch maps the TokuseiNo from GetSubID to a message id. Every arm yields 0 as
            // written, so the same id is used for any ability.
            var tokTarget = (TokuseiNo)HandlerCommon.GetSubID(args);
            var msg = tokTarget switch
            {
                TokuseiNo.Taabobureizu => (ushort)0,
                TokuseiNo.Teraboruteezi => (ushort)0,
                _ => (ushort)0
            };
            HandlerCommon.TokuseiWindow_In(args, pokeID);
            var desc = new FromEventMessageDescription
            {
                PokeID = (byte)pokeID,
            };
            desc.Message.Setup(BattleStringType.Set, msg);
            desc.Message.AddArg((int)pokeID);
            HandlerCommon.Message(args, desc);

            HandlerCommon.TokuseiWindow_Out(args, pokeID);
        }
        private static void Handler_Katayaburi_Start(EventHandlerArgs args, uint pokeID)
        {
            // Only the owner as attacker attaches the skip check.
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID) return;
            // While slot 0 stays nonzero, later WazaseqStart events for the owner do not attach
            // the skip-check handler a second time.
            if (HandlerCommon.GetWorkValue(args, 0) != 0) return;
            HandlerCommon.AttachSkipCheckHandler(
                args, SkipCheckHandlerID.Katayaburi);
            // Slot 0 is set to 1 only after the skip-check handler has been attached.
            HandlerCommon.SetWorkValue(args, 0, 1);
        }
    }
}
