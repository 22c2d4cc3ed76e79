/*
 * Event handlers for a set of moves and one ability-style effect. Each ADD_ method returns a table
 * that binds event IDs to static handlers. Every handler first compares an event's Pokémon ID with
 * its own pokeID and returns early on a mismatch, so it only reacts to its own unit's events.
 * State that must last across events lives in the factor's numbered work slots and in turn flags.
 * Slot 6 is used by two moves: set in BeforeFight, checked in WazaExecuteCheck3rd, and cleared
 * when the move sequence ends or is cancelled. The combination handlers read a combination kind
 * from slot 0 and a move type from slot 1.
 */
using BattleEngine.Action;
using BattleEngine.Core.Math;
using BattleEngine.Core.Types;
using BattleEngine.Field;
using BattleEngine.Daldedor.Status;
using BattleEngine.Daldedor.Unit;
using BattleEngine.Recorder;
using BattleEngine.Section;
using System;

namespace BattleEngine.Event.Handler
{
    public static partial class EventHandlerWaza
    {
        /// <summary>
        /// Runs on the power event. It acts only when this unit is the attacker and work slot 0
        /// holds a combination kind other than Null. In that case it replaces the base power with
        /// 150 rather than scaling it, so any earlier rewrite of the base power is overwritten.
        /// </summary>
        private static void Handler_CombiWaza_Power(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID) return;

            var combi = (CombiEffectType)HandlerCommon.GetWorkValue(args, 0);
            if (combi == CombiEffectType.Null) return;
            HandlerCommon.RewriteEventVar(args, EventVarLabel.WazaPower, 150);
        }
        /// <summary>
        /// Uses the same guard as the power handler. It then copies work slot 1 into the move's
        /// type unchanged, so slot 1 must hold a valid type value whenever slot 0 is not Null.
        /// </summary>
        private static void Handler_CombiWaza_ExeStart(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID) return;

            var combi = (CombiEffectType)HandlerCommon.GetWorkValue(args, 0);
            if (combi == CombiEffectType.Null) return;
            var type = HandlerCommon.GetWorkValue(args, 1);
            HandlerCommon.RewriteEventVar(args, EventVarLabel.WazaType, type);

        }
        /// <summary>
        /// After damage, turns the combination kind into a side effect on the opponent's side. The
        /// kinds map as follows: Rainbow to Rainbow, Burning to SeaOfFire, and Moor to Swamp.
        /// </summary>
        private static void Handler_CombiWaza_DmgAfter(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID) return;

            var combi = (CombiEffectType)HandlerCommon.GetWorkValue(args, 0);
            if (combi == CombiEffectType.Null) return;

            //サイドエフェクト取得
            var effect = combi switch
            {
                CombiEffectType.Rainbow => BtlSideEffect.Rainbow,
                CombiEffectType.Burning => BtlSideEffect.SeaOfFire,
                CombiEffectType.Moor => BtlSideEffect.Swamp,
                _ => BtlSideEffect.Max,
            };
            // Max acts as a "no effect" marker for any kind outside the three mapped ones, and the
            // handler stops there without adding a field or playing an animation.
            if (effect == BtlSideEffect.Max) return;

            var side = HandlerCommon.PokeIDtoOpponentSide(args, pokeID);     //相手側に発生

            //フィールドエフェクト追加
            var addDesc = new SideEffectAddDescription();
            addDesc.PokeID = (byte)pokeID;
            addDesc.Effect = effect;
            addDesc.Side = side;
            // The field lasts four turns, built through SickCont.MakeTurn with this unit as its
            // source.
            addDesc.Cont = SickCont.MakeTurn(pokeID, 4);
            HandlerCommon.SideEffectAdd(args, addDesc);

            //ビューエフェクト
            var pos = HandlerCommon.GetPokeLastPos(args, pokeID);
            // The start and end positions are the same, so the animation plays in place at the
            // user's last known position.
            var effDesc = new FromEventAddViewEffectDescription { Pos_From = pos, Pos_To = pos };
            HandlerCommon.AddViewEffect(args, effDesc);

        }

        // コンボ技タイプ判定
        private static CombiEffectType GetCombiWazaType(
            EventHandlerArgs args, uint pokeID, WazaNo myWaza, out PokeType newWazaType)
        {
            // Set first because an out parameter must be assigned on every return path. Callers
            // get Null whenever no partner move is found in this turn's move record.
            newWazaType = PokeType.Null;

            //今ターンで発動したコンボ技を判定する
            var currentTurn = HandlerCommon.GetTurnCount(args);
            var wazaRec = HandlerCommon.GetWazaRec(args);
            var combiWaza = WazaNo.Null;

            // Each of the three moves checks the other two in a fixed order, and the first match
            // wins. For example, if Honoonotikai runs after both Mizunotikai and Kusanotikai were
            // used this turn, Mizunotikai is chosen.
            if (myWaza == WazaNo.Mizunotikai)
            {
                if (wazaRec.IsUsedWaza(WazaNo.Honoonotikai, currentTurn))
                    combiWaza = WazaNo.Honoonotikai;
                else if (wazaRec.IsUsedWaza(WazaNo.Kusanotikai, currentTurn))
                    combiWaza = WazaNo.Kusanotikai;
            }
            else if (myWaza == WazaNo.Honoonotikai)
            {
                if (wazaRec.IsUsedWaza(WazaNo.Mizunotikai, currentTurn))
                    combiWaza = WazaNo.Mizunotikai;
                else if (wazaRec.IsUsedWaza(WazaNo.Kusanotikai, currentTurn))
                    combiWaza = WazaNo.Kusanotikai;
            }
            else if (myWaza == WazaNo.Kusanotikai)
            {
                if (wazaRec.IsUsedWaza(WazaNo.Mizunotikai, currentTurn))
                    combiWaza = WazaNo.Mizunotikai;
                else if (wazaRec.IsUsedWaza(WazaNo.Honoonotikai, currentTurn))
                    combiWaza = WazaNo.Honoonotikai;
            }

            // If none of the partner moves were used this turn, or myWaza is not one of the three
            // moves, combiWaza stays Null and the method stops here.
            if (combiWaza == WazaNo.Null) return CombiEffectType.Null;

            // The pairing is order-independent. Water plus fire gives Rainbow and a Water type.
            // Continuing the example above, Honoonotikai with partner Mizunotikai returns Rainbow,
            // and newWazaType is Water.
            if ((myWaza == WazaNo.Mizunotikai && combiWaza == WazaNo.Honoonotikai) ||
                (myWaza == WazaNo.Honoonotikai && combiWaza == WazaNo.Mizunotikai))
            {
                //にじ
                newWazaType = PokeType.Water;
                return CombiEffectType.Rainbow;
            }
            else if ((myWaza == WazaNo.Kusanotikai && combiWaza == WazaNo.Honoonotikai) ||
                     (myWaza == WazaNo.Honoonotikai && combiWaza == WazaNo.Kusanotikai))
            {
                //ひのうみ
                newWazaType = PokeType.Fire;
                return CombiEffectType.Burning;
            }
            else if ((myWaza == WazaNo.Mizunotikai && combiWaza == WazaNo.Kusanotikai) ||
                     (myWaza == WazaNo.Kusanotikai && combiWaza == WazaNo.Mizunotikai))
            {
                //くさしょうぶ
                newWazaType = PokeType.Grass;
                return CombiEffectType.Moor;
            }
            return CombiEffectType.Null;
        }
        #region フレイムソウル
        //EFFECT_RISE_POW_WITH_BREAK_KOORI 特性：フレイムソウル
        private static EventHandlerTable[] ADD_FlameSoul()
        {
            EventHandlerTable[] handler =
            {
                new EventHandlerTable { EventId = EventID.WazaPower, Handler = Handler_FlameSoul },
            };
            return handler;
        }
        /// <summary>
        /// The partner move depends on this factor's sub ID. Kurosuhureimu looks for Kurosusandaa,
        /// and any other sub ID looks for Kurosuhureimu. If the partner was used earlier in the
        /// current turn, the power ratio is multiplied by 2.0 as a fixed-point value. Because it
        /// multiplies rather than replaces, this doubling stacks with other ratio modifiers.
        /// </summary>
        private static void Handler_FlameSoul(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID) return;
            var subId = (WazaNo)args.MyFactor.GetSubID();
            var partner = subId == WazaNo.Kurosuhureimu ? WazaNo.Kurosusandaa : WazaNo.Kurosuhureimu;
            var wazaRec = HandlerCommon.GetWazaRec(args);
            var turnCount = HandlerCommon.GetTurnCount(args);
            if (wazaRec.IsUsedWaza(partner, turnCount))
            {
                //両わざ使用済み
                HandlerCommon.MulEventVar(
                    args, EventVarLabel.WazaPowerRatio, Fx32.FromFloat(2.0f));
            }
        }
        #endregion
        #region すてゼリフ
        //WAZAEFF_SUTEZERIHU すてゼリフ
        private static EventHandlerTable[] ADD_SuteZerifu()
        {
            EventHandlerTable[] handler =
            {
                new EventHandlerTable { EventId = EventID.UndamageprocEnd, Handler = Handler_SuteZerifu_End },   //最終ダメージ処理後イベント
            };
            return handler;
        }
        /// <summary>
        /// Runs at the end of the damage step for moves that deal no damage. If the user is still
        /// alive, it queues an interrupting action of the move Sutezerihu, using the engine's
        /// interrupt mechanism.
        /// </summary>
        private static void Handler_SuteZerifu_End(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID) return;
            //倒れてたらキャンセル（相打ち対策）
            BattleUnit unit = HandlerCommon.GetUnitParam(args, pokeID);
            if (unit.IsDead()) return;

            //割り込み技予約
            var desc = new FromEventInterruptActionByWazaDescription();
            desc.Waza = WazaNo.Sutezerihu;
            HandlerCommon.InterruptActionByWaza(args, desc);
        }
        #endregion
        #region せんねんアロー
        //WAZAEFF_THOUSAND_ARROW 技：せんねんアロー
        private static EventHandlerTable[] ADD_ThousanArrow()
        {
            // Five hooks work together here. Two cancel the floating correction, two make an
            // immune type matchup hit, the hide check reuses the Kaminari handler, and a fifth
            // applies the Utiotosu after-effect once damage lands.
            EventHandlerTable[] handler =
            {
                new EventHandlerTable { EventId = EventID.AffineFloatingCancel, Handler = Handler_ThousanArrow_FloatCancel },   //浮遊補正無効イベント
                new EventHandlerTable { EventId = EventID.CheckAffinityEnable, Handler = Handler_ThousanArrow_AffEnable },  // 技の相性に補正の可否決定
                new EventHandlerTable { EventId = EventID.RewriteAffinity, Handler = Handler_ThousanArrow_Affinity },   // 技タイプ相性補正
                new EventHandlerTable { EventId = EventID.CheckPokeHide, Handler = Handler_Kaminari_CheckHide },          //かげぶんしんで回避出来るか
                new EventHandlerTable { EventId = EventID.DamageprocEndHitReal, Handler = Handler_ThousanArrow_DmgAfter },   //ダメージ処理終了
            };
            return handler;
        }
        /// <summary>
        /// Setting this flag to true makes the affinity calculation skip the floating correction
        /// for this attack.
        /// </summary>
        private static void Handler_ThousanArrow_FloatCancel(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID) return;

            HandlerCommon.RewriteEventVar(args, EventVarLabel.AffirateFloating, true);
        }
        /// <summary>
        /// Forces affinity correction on, so the rewrite handler below gets a chance to run.
        /// </summary>
        private static void Handler_ThousanArrow_AffEnable(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID) return;

            HandlerCommon.RewriteEventVar(args, EventVarLabel.AffirateEnable, true);
        }
        /// <summary>
        /// Only an immunity is changed. Times0 becomes Effective2, and every other affinity is left
        /// as computed. For example, an immune target takes the Effective2 multiplier, while a
        /// normal hit is unchanged.
        /// </summary>
        private static void Handler_ThousanArrow_Affinity(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID) return;

            var aff = (BattleTypeAffinity)((byte)HandlerCommon.GetEventVar(args, EventVarLabel.TypeAff));
            if (aff == BattleTypeAffinity.Times0)
            {
                HandlerCommon.RewriteEventVar(
                    args, EventVarLabel.TypeAff, (int)BattleTypeAffinity.Effective2);
            }
        }

        /// <summary>
        /// Hands the defender's ID to the shared Utiotosu routine, so this move's after-hit effect
        /// uses the same code path as that move.
        /// </summary>
        private static void Handler_ThousanArrow_DmgAfter(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID)    //技を仕掛けたポケが自分か
                return;

            //UTIOTOS EFFECT_HAND_PIERCING	Run_WAZAEFF_DAMAGE_AFTER_UTIOTOS 技：打ち落とす　追加効果
            uint defensePokeID = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef);
            Common_UtiotosuEffect(args, pokeID, defensePokeID);
        }

        private static EventHandlerTable[] ADD_Hoeru()
        {
            EventHandlerTable[] handler =
            {
                new EventHandlerTable { EventId = EventID.PushoutEffectNo, Handler = Handler_Hoeru_EffectNo },        // 追い出し効果　効果番号取得
            };
            return handler;
        }
        /// <summary>
        /// Writes the push-out effect number: 1 when the sub ID is Hoeru, and 2 for any other sub
        /// ID. The value goes into the ItemEffectNo variable, which the push-out event reads back.
        /// </summary>
        private static void Handler_Hoeru_EffectNo(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID) return;
            var subId = (WazaNo)args.MyFactor.GetSubID();
            ushort pushoutEffectNo = subId == WazaNo.Hoeru ? (ushort)1 : (ushort)2;
            HandlerCommon.RewriteEventVar(args, EventVarLabel.ItemEffectNo, (int)pushoutEffectNo);
        }
        #endregion
        #region くちばしキャノン
        // EFFECT_KUTIBASIKYANON くちばしキャノン
        private static EventHandlerTable[] ADD_KutibasiCanon()
        {
            EventHandlerTable[] handler =
            {
                new EventHandlerTable { EventId = EventID.BeforeFight, Handler = Handler_KutibasiCanon_BeforeFight },        //戦闘実行前
                new EventHandlerTable { EventId = EventID.WazaDmgReaction, Handler = Handler_KutibasiCanon_DmgReaction },    //ダメージ反応追加効果
                new EventHandlerTable { EventId = EventID.WazaseqEnd, Handler = Handler_KutibasiCanon_WazaSeqEnd },           //技シーケンス終了
                new EventHandlerTable { EventId = EventID.ReplaceActWaza, Handler = Handler_KutibasiCanon_ReplaceWaza },     //行動技書き換え
                new EventHandlerTable { EventId = EventID.ActprocCanceled, Handler = Handler_KutibasiCanon_Canceled },        //行動処理キャンセルイベント
                new EventHandlerTable { EventId = EventID.WazaExecuteCheck3rd, Handler = Handler_KutibasiCanon_ExeCheck },    //技出し失敗チェック
            };
            return handler;
        }
        /// <summary>
        /// Arms the move at the start of the turn. It only acts when the move about to run matches
        /// this factor's sub ID and the user is not in free fall or hidden by a charge move. It
        /// plays the charging animation and message, then sets work slot 6 to 1. The execute check
        /// needs that value later in the same turn.
        /// </summary>
        private static void Handler_KutibasiCanon_BeforeFight(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != pokeID) return;    //技を仕掛けたポケが自分か
            if (HandlerCommon.GetEventVar(args, EventVarLabel.WazaId) != args.MyFactor.GetSubID()) return;  //技№チェック
            if (HandlerCommon.CheckFreeFallPoke(args, pokeID)) return;      //ひこうフラフラ中は無効
            if (HandlerCommon.CheckTameHidePoke(args, pokeID)) return;      //ためわざによる姿消し中は無効

            //ビューエフェクト
            var pos = HandlerCommon.GetExistFrontPokePos(args, pokeID);
            var effDesc = new FromEventAddViewEffectDescription { Pos_From = pos, Pos_To = pos };
            HandlerCommon.AddViewEffect(args, effDesc);

            //メッセージ
            var msgDesc = new FromEventMessageDescription();
            msgDesc.PokeID = (byte)pokeID;
            msgDesc.Message.Setup(BattleStringType.Set, (int)BattleStringTag.WAZA_MSG_KUTIBASISANON1);
            msgDesc.Message.AddArg((int)pokeID);
            HandlerCommon.Message(args, msgDesc);

            //ダメージ反応追加効果用のターンチェック数値receiveに使用
            HandlerCommon.SetWorkValue(args, 6, 1);
        }

        /// <summary>
        /// Reacts when this unit is the defender. The hit must be a contact move that was not
        /// absorbed by a substitute. The burn is placed on the attacker, with this unit recorded as
        /// its source. Work slot 6 is not checked here, so the reaction depends only on these event
        /// variables while the factor stays registered.
        /// </summary>
        private static void Handler_KutibasiCanon_DmgReaction(EventHandlerArgs args, uint pokeID)
        {
            uint defensePokeID = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef);
            if (defensePokeID != pokeID)      //ダメージを受けるポケが自分か
                return;
            if (HandlerCommon.GetEventVar(args, EventVarLabel.MigawariFlag) != 0)  // みがわりで防御成功しているか
                return;
            if (HandlerCommon.GetEventVar(args, EventVarLabel.WazaTouchFlag) == 0)   //接触技？
                return;

            uint atkPokeID = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk);   //攻撃ポケ
            var atkParam = HandlerCommon.GetUnitParam(args, atkPokeID);

            //やけど付加
            var addSickDesc = new AddSickDescription();
            addSickDesc.PokeID = (byte)pokeID;
            addSickDesc.TargetPokeID = (byte)atkPokeID;
            addSickDesc.SickID = WazaSick.Burn;
            // The burn's duration comes from the default burn continuation worked out for the
            // attacker's own parameters.
            addSickDesc.SickCont = HandlerCommon.GetBattleCalc(args).MakeDefaultPokeSickCont(PokeSick.Burn, atkParam);
            HandlerCommon.AddSick(args, addSickDesc);
        }
        /// <summary>
        /// Disarms the move once its sequence finishes, so a later turn's execute check fails
        /// unless BeforeFight arms it again.
        /// </summary>
        private static void Handler_KutibasiCanon_WazaSeqEnd(EventHandlerArgs args, uint pokeID)
        {
            if (!Common_IsMyEvent(args, EventVarLabel.PokeId, pokeID)) return;

            //くちばしカノンの技出し失敗を強制的に無効化する処理用チェック数値
            HandlerCommon.SetWorkValue(args, 6, 0);
        }
        /// <summary>
        /// Runs when the action's original move is this one but it is being replaced. It disarms
        /// the move and removes this factor, so none of these handlers, including the burn
        /// reaction, fire again.
        /// </summary>
        private static void Handler_KutibasiCanon_ReplaceWaza(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != pokeID) return;    //技を仕掛けたポケが自分か
            if (HandlerCommon.GetEventVar(args, EventVarLabel.OrgWazaId) != args.MyFactor.GetSubID()) return;   //技№チェック

            //くちばしカノンの技出し失敗を強制的に無効化する処理用チェック数値
            HandlerCommon.SetWorkValue(args, 6, 0);

            //この特性を無効化
            HandlerCommon.RemoveFactor(args);
        }
        /// <summary>
        /// Shared with the other shell move's table. A cancelled action disarms slot 6 and
        /// unregisters the factor, in the same way as a replacement.
        /// </summary>
        private static void Handler_KutibasiCanon_Canceled(EventHandlerArgs args, uint pokeID)
        {
            if (!Common_IsMyEvent(args, EventVarLabel.PokeId, pokeID)) return;    //技を仕掛けたポケが自分か

            //くちばしカノンの技出し失敗を強制的に無効化する処理用チェック数値
            HandlerCommon.SetWorkValue(args, 6, 0);
            //特性を無効化
            HandlerCommon.RemoveFactor(args);
        }
        /// <summary>
        /// Only judges when no earlier handler has already set a fail cause, so other causes take
        /// priority. If slot 6 is 0, meaning the move was not armed this turn, it writes the
        /// Kutibasi fail cause.
        /// </summary>
        private static void Handler_KutibasiCanon_ExeCheck(EventHandlerArgs args, uint pokeID)
        {
            if (!Common_IsMyEvent(args, EventVarLabel.PokeId, pokeID)) return;    //技を仕掛けたポケが自分か
            //ワザ失敗原因が無いときのみ判定
            if ((byte)HandlerCommon.GetEventVar(args, EventVarLabel.FailCause) != 0) return;

            //ダメージ反応追加効果用のターンチェック数値receiveが無効なら失敗とする
            if (HandlerCommon.GetWorkValue(args, 6) == 0)
            {
                HandlerCommon.RewriteEventVar(args, EventVarLabel.WazaExecuteFailCause, (int)MoveFailCause.Kutibasi);
            }
        }
        #endregion
        #region トラップシェル
        // きのみトラップ
        private static EventHandlerTable[] ADD_TrapShell()
        {
            // The cancel hook reuses the other move's handler. Both moves use slot 6 as the
            // "armed" marker, so clearing it and removing the factor works the same way for each.
            EventHandlerTable[] handler =
            {
                new EventHandlerTable { EventId = EventID.BeforeFight, Handler = Handler_TrapShell_BeforeFight },
                new EventHandlerTable { EventId = EventID.DamageprocEndHitL5, Handler = Handler_TrapShell_DamageEndHit },
                new EventHandlerTable { EventId = EventID.WazaExecuteCheck3rd, Handler = Handler_TrapShell_ExeCheck },
                new EventHandlerTable { EventId = EventID.WazaseqEnd, Handler = Handler_TrapShell_WazaSeqEnd },    // 技シーケンス終了
                new EventHandlerTable { EventId = EventID.ActprocCanceled, Handler = Handler_KutibasiCanon_Canceled },    //行動処理キャンセルイベント
            };
            return handler;
        }
        /// <summary>
        /// Same arming pattern as the other move: a sub ID check, an animation, and a message. It
        /// also sets the TrappShellReady turn flag and puts 1 in slot 6. The flag lives on the unit
        /// for the turn, while slot 6 belongs to this factor.
        /// </summary>
        private static void Handler_TrapShell_BeforeFight(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != pokeID) return;    //技を仕掛けたポケが自分か
            if (HandlerCommon.GetEventVar(args, EventVarLabel.WazaId) != args.MyFactor.GetSubID()) return;  //技№チェック

            //ビューエフェクト
            var pos = HandlerCommon.GetExistFrontPokePos(args, pokeID);
            var effDesc = new FromEventAddViewEffectDescription { Pos_From = pos, Pos_To = pos };
            HandlerCommon.AddViewEffect(args, effDesc);

            //メッセージ
            var msgDesc = new FromEventMessageDescription();
            msgDesc.PokeID = (byte)pokeID;
            msgDesc.Message.Setup(BattleStringType.Set, (int)BattleStringTag.WAZA_MSG_KINOMITRAP1);
            msgDesc.Message.AddArg((int)pokeID);
            HandlerCommon.Message(args, msgDesc);

            //フラグ指定（トラップシェルの発動が成功した場合、ダメージ終了時に反撃を行う。）
            var tDesc = new FromEventSetTurnFlagDescription { PokeID = (byte)pokeID, Flag = TurnFlag.TrappShellReady };
            HandlerCommon.SetTurnFlag(args, tDesc);

            //技出し失敗を強制的に無効化するためのフラグ
            HandlerCommon.SetWorkValue(args, 6, 1);
        }
        /// <summary>
        /// Counter trigger. It needs all three conditions: this unit was hit, the damage type is
        /// physical, and the attacker is not an ally. Special hits and friendly fire leave the move
        /// unarmed.
        /// </summary>
        private static void Handler_TrapShell_DamageEndHit(EventHandlerArgs args, uint pokeID)
        {
            //ダメージを受けるポケが自分か
            if (!HandlerCommon.CheckTargetPokeID(args, pokeID))
                return;
            //技ダメージタイプが物理か
            if (HandlerCommon.GetEventVar_DAMAGE_TYPE(args) != WazaDamageType.Physic)
                return;
            //仕掛けたのは敵か
            uint atkPokeID = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk);      // 攻撃ポケ
            if (HandlerCommon.IsFriendPokeID(args, pokeID, atkPokeID))
                return;

            //割り込み処理
            var iDesc = new FromEventInterruptActionDescription();
            iDesc.PokeID = (byte)pokeID;
            // Asks the engine to let this unit act at once. Slot 0 is set only if the interrupt
            // was accepted, so a rejected request still leaves the move to fail.
            bool ret = HandlerCommon.InterruptPokeAction(args, iDesc);
            if (ret)
            {
                HandlerCommon.SetWorkValue(args, 0, 1);
            }
        }
        /// <summary>
        /// Both markers must be nonzero for the move to execute. The move fails with the TrapShell
        /// cause if it was never armed this turn, or if no qualifying physical hit triggered it.
        /// </summary>
        private static void Handler_TrapShell_ExeCheck(EventHandlerArgs args, uint pokeID)
        {
            //技を仕掛けたポケが自分か？
            if (!Common_IsMyEvent(args, EventVarLabel.PokeId, pokeID))
                return;
            //ワザ失敗原因が無いときのみ判定を行う(相手の特性などは優先)
            if ((byte)HandlerCommon.GetEventVar(args, EventVarLabel.FailCause) != 0)
                return;
            // Worked case: armed but never hit gives execute false and setting true, so the move
            // fails. Armed and hit by an enemy's physical move gives true and true, so the move
            // runs.
            bool execute = HandlerCommon.GetWorkValue(args, 0) != 0;
            bool setting = HandlerCommon.GetWorkValue(args, 6) != 0;

            //使用できない条件が揃ったら失敗とする（ダメージを受けていない or ターンに発動していない）
            if (!execute || !setting)
            {
                HandlerCommon.RewriteEventVar(args, EventVarLabel.WazaExecuteFailCause, (int)MoveFailCause.TrapShell);
            }
        }
        /// <summary>
        /// Clears the turn flag and slot 6 after every sequence, so the readiness state never
        /// carries into the next turn. Slot 0 is not touched here.
        /// </summary>
        private static void Handler_TrapShell_WazaSeqEnd(EventHandlerArgs args, uint pokeID)
        {
            if (!Common_IsMyEvent(args, EventVarLabel.PokeId, pokeID)) return;
            //毎ターン終了する、トラップシェルの技出し失敗を強制的に無効化する処理用ターンチェック数値
            var desc = new FromEventResetTurnFlagDescription { PokeID = (byte)pokeID, Flag = TurnFlag.TrappShellReady };
            HandlerCommon.ResetTurnFlag(args, desc);
            HandlerCommon.SetWorkValue(args, 6, 0);
        }
        #endregion
        #region さいはい
        //WAZAEFF_SAIHAI さいはい
        private static EventHandlerTable[] ADD_Saihai()
        {
            EventHandlerTable[] handler =
            {
                new EventHandlerTable { EventId = EventID.UncategorizeWaza, Handler = Handler_Saihai },
            };
            return handler;
        }
        /// <summary>
        /// Makes the target repeat its previous move as an inserted action. Any failed check below
        /// returns quietly, without writing GenFlag and without a message.
        /// </summary>
        private static void Handler_Saihai(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID) return;

            uint targetPokeID = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdTarget1);
            var targetParam = HandlerCommon.GetUnitParam(args, targetPokeID);
            // A Null previous move means the target has not used a move yet.
            var wazaNo = targetParam.GetPrevWazaID();
            if (wazaNo == WazaNo.Null) return;          // 前に出したわざがない
            //チャージ技はNG
            if (HandlerCommon.GetBattleCalc(args).IsTame(wazaNo)) return;
            //攻撃遅延技はNG
            if (HandlerCommon.GetBattleCalc(args).IsDelayAttackWaza(wazaNo)) return;

            //wazaIdxをもとめる
            byte wazaIdx = targetParam.WAZA_SearchIdx(wazaNo);
            // Index WazaSlotMax means the move was not found among the target's four move slots, for example
            // a move it called through another effect.
            if (wazaIdx == BattleUnit.WazaSlotMax) return;

            // The target must still have PP in the slot that holds that move. A move reached
            // through another effect has no slot and was already filtered out above.
            if (targetParam.WAZA_GetPP(wazaIdx) == 0) return;          // ppが足りない
            // Repeating Saihai itself is refused, which stops it from chaining.
            if (wazaNo == WazaNo.Saihai) return; //special　さいはいはNG
            // The target position is picked automatically for the target's move, not taken from
            // this move's target.
            PokePosition targetPos = HandlerCommon.DecideWazaTargetAutoPos(args, targetPokeID, wazaNo);
            var desc = new FromEventInsertWazaActionDescription { ActPokeID = (byte)targetPokeID, ActWazaNo = wazaNo, TargetPos = targetPos };
            // Marks the inserted action as a reaction to this move, so later processing can treat
            // it differently from a normal action.
            desc.ActionDesc.IsSaihaiReaction = true;
            HandlerCommon.InsertWazaAction(args, desc);

            //メッセージ
            var msgDesc = new FromEventMessageDescription();
            msgDesc.PokeID = (byte)pokeID;
            msgDesc.Message.Setup(BattleStringType.Set, (int)BattleStringTag.WAZA_MSG_SAIHAI1);
            msgDesc.Message.AddArg((int)pokeID);
            HandlerCommon.Message(args, msgDesc);

            HandlerCommon.RewriteEventVar(args, EventVarLabel.GenFlag, true);  // 割り込み処理した（メッセージ変えるため）
        }
        #endregion
        #region シャドーステイ
        //EFFECT_RANK1UP_TO_ATTACKER シャドーステイ
        private static EventHandlerTable[] ADD_ShadowSteal()
        {
            EventHandlerTable[] handler =
            {
                new EventHandlerTable { EventId = EventID.DamageprocStart, Handler = Handler_ShadowSteal_DamageStart },	// ダメージ　開始
            };
            return handler;
        }
        /// <summary>
        /// Moves every positive stat rank from the defender to the attacker before damage is
        /// applied. Ranks at or below neutral are ignored.
        /// </summary>
        private static void Handler_ShadowSteal_DamageStart(EventHandlerArgs args, uint pokeID)
        {
            if ((uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID)   //技を仕掛けたポケが自分か
                return;
            uint targetPokeID = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef);      //ダメージを受けるポケ
            // Daldedor ID 0 means there is no defender, so nothing can be stolen.
            if (targetPokeID == 0) return;

            //ランク変動
            var target = HandlerCommon.GetUnitParam(args, targetPokeID);
            // Seven entries, one for each rank, counted in ValueID order starting at RankAtk. The
            // gains are recorded before the target is weakened, so they reflect the ranks as they
            // stood before this move.
            Span<sbyte> plusVolumes = stackalloc sbyte[7];
            bool rankChange = false;
            for (int i = 0; i < 7; i++)
            {
                const int RANK_BASE = 6;
                var targetID = (ValueID)((byte)ValueID.RankAtk + i);
                var rankValue = target.GetValue(targetID);
                // Ranks are stored with 6 as neutral. For example, a stored value of 8 gives a
                // boost of 2, which is recorded. A stored value of 4 gives -2, which is recorded
                // as 0.
                sbyte subVolume = (sbyte)(rankValue - RANK_BASE);
                plusVolumes[i] = (sbyte)(subVolume > 0 ? subVolume : 0);
                if (subVolume > 0) rankChange = true;
            }

            // If the target has no boosted rank, the move has no effect and no animation or
            // message is produced.
            if (!rankChange) return;

            //まずランク下降（フラットなランク下降）
            var rankDown = new FromEventRankFlatWeakenDescription { PokeID = (byte)targetPokeID };
            // The target is lowered first, and only then does the user gain, so the message order
            // matches the order of state changes.
            HandlerCommon.RankFlatWeaken(args, rankDown);

            //ポジ情報
            var plus = HandlerCommon.GetExistFrontPokePos(args, pokeID);
            var minus = HandlerCommon.GetExistFrontPokePos(args, targetPokeID);

            //ビューエフェクト
            var effDesc = new FromEventAddViewEffectDescription { Pos_From = minus, Pos_To = plus };
            // The animation runs from the target's position to the user's, showing the boosts
            // moving across.
            HandlerCommon.AddViewEffect(args, effDesc);

            //メッセージ
            var msgDesc = new FromEventMessageDescription();
            msgDesc.PokeID = (byte)pokeID;
            msgDesc.Message.Setup(BattleStringType.Set, (int)BattleStringTag.WAZA_MSG_SHADOWSTEAL1);
            msgDesc.Message.AddArg((int)pokeID);
            msgDesc.Message.AddArg((int)targetPokeID);
            HandlerCommon.Message(args, msgDesc);

            //ランク上昇
            for (int i = 0; i < 7; i++)
            {
                sbyte plusVolume = plusVolumes[i];
                if (plusVolume <= 0) continue;

                // WazaRankEffect values from Attack onward are assumed to follow the same order as
                // the ValueID ranks. Each index i then raises the same stat that was read in the
                // first loop.
                var rank = (WazaRankEffect)((byte)WazaRankEffect.Attack + i);
                var rankEff = new FromEventRankEffectDescription
                {
                    PokeID = (byte)pokeID,
                    TargetPokeCount = 1,
                    RankType = rank,
                    RankVolume = plusVolume,
                    Cause = RankEffectCause.Other,
                    ByWazaEffect = true,
                };
                // Each rank change targets only the user, with a count of 1, and is issued as a
                // separate event per boosted stat.
                rankEff.TargetPokeID[0] = (byte)pokeID;
                HandlerCommon.RankEffect(args, rankEff);
            }
        }
        #endregion
        #region シェルアームズ
        private static EventHandlerTable[] ADD_ShellArms()
        {
            EventHandlerTable[] handler =
            {
                new EventHandlerTable { EventId = EventID.WazaParam3rd, Handler = Handler_ShellArms_Param3rd },
            };
            return handler;
        }
        /// <summary>
        /// Before damage, picks whichever category would deal more to the first target. Physical
        /// wins only when its estimate is strictly higher. On a tie or a lower value, the move's
        /// existing damage type is kept, and the contact flag is left unchanged.
        /// </summary>
        private static void Handler_ShellArms_Param3rd(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != pokeID) return;

            var targetCount = HandlerCommon.GetEventVar(args, EventVarLabel.TargetPokeCnt);
            // With no targets there is nothing to compare, so the move keeps its default category.
            if (targetCount == 0) return;
            var targetPokeID = GetEventVarTarget(args, 0);

            var shellArms = HandlerCommon.GetUnitParam(args, pokeID);
            var target = HandlerCommon.GetUnitParam(args, targetPokeID);
            var atk = ShellArms_CalcDamage(
                shellArms, target, (uint)shellArms.GetValue(ValueID.Attack), (uint)target.GetValue(ValueID.Defence));
            var spAtk = ShellArms_CalcDamage(
                shellArms, target, (uint)shellArms.GetValue(ValueID.SpAttack), (uint)target.GetValue(ValueID.SpDefence));

            if (atk > spAtk)
            {
                HandlerCommon.RewriteEventVar(args, EventVarLabel.WazaDamageType, (int)WazaDamageType.Physic);
                HandlerCommon.RewriteEventVar(args, EventVarLabel.WazaTouchFlag, true);
            }
        }
        /// <summary>
        /// A simplified damage estimate: level term times attack, divided by defense. Only the
        /// level and the two stats are used.
        /// </summary>
        private static uint ShellArms_CalcDamage(
            BattleUnit attacker, BattleUnit defender, uint atkStat, uint defStat)
        {
            // A defense of 0 would cause a division by zero, so it is raised to 1 first.
            if (defStat == 0) defStat = 1;

            uint lv = (uint)attacker.GetValue(ValueID.Level);
            // Integer arithmetic throughout. For example, level 50 gives 2*50/5+2 = 22; attack 100
            // against defense 50 gives 22*100/50 = 44. A result of 0 is raised to 1.
            uint damage = ((2 * lv / 5 + 2) * atkStat / defStat);
            if (damage == 0) damage = 1;
            return damage;
        }
        #endregion
        #region おちゃかい
        //WAZAEFF_OCHAKAI おちゃかい
        private static EventHandlerTable[] ADD_Ochakai()
        {
            EventHandlerTable[] handler =
            {
                new EventHandlerTable { EventId = EventID.UncategorizeWaza, Handler = Handler_Ochakai },
            };
            return handler;
        }

        /// <summary>
        /// Shows the opening message, then makes every target holding a berry eat it at once. If no
        /// target ate anything, a failure message follows.
        /// </summary>
        private static void Handler_Ochakai(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID) return;

            //メッセージ
            var msgDesc = new FromEventMessageDescription();
            msgDesc.PokeID = (byte)pokeID;
            msgDesc.Message.Setup(BattleStringType.Set, (int)BattleStringTag.WAZA_MSG_OTYAKAI1);
            msgDesc.Message.AddArg((int)pokeID);
            HandlerCommon.Message(args, msgDesc);

            bool anyAteBerry = false;
            // Targets are read one by one from the event's target list, using indexes 0 to
            // count-1.
            int targetCount = HandlerCommon.GetEventVar(args, EventVarLabel.TargetPokeCnt);
            for (int i = 0; i < targetCount; i++)
            {
                uint targetPokeID = GetEventVarTarget(args, i);
                var targetParam = HandlerCommon.GetUnitParam(args, targetPokeID);
                var itemNo = targetParam.GetItem();
                // Item number 0 means the target holds nothing.
                if (itemNo == 0) continue;
                // きのみを食べさせる
                if (HandlerCommon.GetBattleCalc(args).IsNuts(itemNo))
                {
                    // The holder both uses the item and is its target, and it is flagged as eaten
                    // so berry-eating logic applies. Items that are not berries are left alone.
                    var desc = new FromEventUseItemForceDescription
                    {
                        UserPokeID = (byte)targetPokeID,
                        TargetPokeID = (byte)targetPokeID,
                        ItemID = itemNo,
                        IsAteKinomi = true,
                        UseEffectType = UseEffectType.Normal
                    };
                    HandlerCommon.UseItemForce(args, desc);
                    anyAteBerry = true;
                    continue;
                }
            }

            // GenFlag is set only when at least one berry was eaten. When none were, the failure
            // message with no argument is shown instead.
            if (anyAteBerry)
            {
                HandlerCommon.RewriteEventVar(args, EventVarLabel.GenFlag, true);
            }
            else
            {
                //失敗メッセージ
                var msgFailDesc = new FromEventMessageDescription();
                msgFailDesc.PokeID = (byte)pokeID;
                msgFailDesc.Message.Setup(BattleStringType.Set, (int)BattleStringTag.WAZA_MSG_OTYAKAI2);
                HandlerCommon.Message(args, msgFailDesc);
            }
        }
        #endregion
        #region ネバネバネット
        // EFFECT_RANK_DOWN_SINGLE ネバネバネット
        private static EventHandlerTable[] ADD_TarShot()
        {
            EventHandlerTable[] handler =
            {
                new EventHandlerTable { EventId = EventID.WazasickStr, Handler = Handler_TarShot_SickStr },
            };
            return handler;
        }
        /// <summary>
        /// Fills in the status text for this move's effect. The text is written into the shared
        /// string object passed through WorkAdrs, using the speed-down message with the defender as
        /// its argument.
        /// </summary>
        private static void Handler_TarShot_SickStr(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID) return;

            // If no string object is attached to the event, the handler stops without writing
            // anything.
            var workObj = HandlerCommon.GetWorkObject<StrParam>(args, EventVarLabel.WorkAdrs);
            if (workObj == null) return;

            uint defensePokeID = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef);

            workObj.Setup(BattleStringType.Set, (int)BattleStringTag.WAZA_SICK_SPEEDDOWN1);
            workObj.AddArg((int)defensePokeID);
            HandlerCommon.RewriteEventVar(args, EventVarLabel.AffirateEnable, true);      //入力されているかチェック用
        }
        #endregion
    }
}
