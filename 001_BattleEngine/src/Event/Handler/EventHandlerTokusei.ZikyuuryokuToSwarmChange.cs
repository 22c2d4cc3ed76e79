/*
 * Implements tokusei behaviour for the battle event system. Each ADD_ method returns an array of
 * EventHandlerTable entries, each pairing an EventID with a static handler, together with that
 * array's length. Every handler receives the event args and the pokeID it was registered for.
 * Handlers first filter on event variables such as PokeId, PokeIdAtk or PokeIdDef so they act only
 * when that unit, or a friend, is the relevant party. They then change the event through
 * HandlerCommon by multiplying Ratio or WazaPowerRatio, rewriting variables, or submitting
 * rank-effect, form-change, damage, message or tokusei-change descriptions. A few handlers keep
 * state between events in work value slot 0.
 */
using BattleEngine.Core.Math;
using BattleEngine.Core.Types;
using BattleEngine.Daldedor.Unit;
using BattleEngine.Section;

namespace BattleEngine.Event.Handler
{
    public static partial class EventHandlerTokusei
    {
        #region 魚群
        // 入場時：フォルム変更の確認
        private static void Handler_Gyogun_MemberIn(EventHandlerArgs args, uint pokeID)
        {
            // Runs the shared form check only when the unit named by the event's PokeId is this
            // holder, so entries by other units are ignored.
            if( HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) == pokeID )
            { 
                Handler_Gyogun_Common_ChangeForm(args, pokeID);
            }
        }

        /// <summary>
        /// No unit filter here: the shared form check runs on every call, and
        /// Handler_Gyogun_Common_ChangeForm itself returns early when nothing needs to change.
        /// </summary>
        private static void Handler_Gyogun_TurnCheckDone(EventHandlerArgs args, uint pokeID)
        {
            Handler_Gyogun_Common_ChangeForm(args, pokeID);
        }

        private static void Handler_Gyogun_IekiFixed(EventHandlerArgs args, uint pokeID)
        {
            // Only the holder's own event counts; any other unit's PokeId leaves the form
            // untouched.
            if( HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != pokeID ) { return; }
            BattleUnit unit = HandlerCommon.GetUnitParam(args, pokeID);
            // Units that are not Daldedor DevNo.Ouryuu are skipped, and so are units for which
            // HENSIN_Check is true.
            if( true != unit.IsDaldedor(DevNo.Ouryuu) ) { return; }
            if (unit.HENSIN_Check()) { return; }

            // Unlike the common path, this request is not compared with the current form first and
            // does not set IsDisplayTokuseiWindow. It always asks for FormNo.None, with a message
            // carrying the holder's ID.
            FromEventFormChangeDescription change = new FromEventFormChangeDescription();
            change.PokeID = (byte)pokeID;
            change.FormNo = FormNo.None;

            change.SuccessMessage.Setup(BattleStringType.Set, 0);
            change.SuccessMessage.AddArg((int)pokeID);
            HandlerCommon.FormChange(args, change);
        }

        /// <summary>
        /// 魚群（共通）：フォルム変更実行
        /// </summary>
        /// <param name="args"></param>
        /// <param name="pokeID"></param>
        private static void Handler_Gyogun_Common_ChangeForm(EventHandlerArgs args, uint pokeID)
        {
            // Same guards as the IekiFixed path: only DevNo.Ouryuu units whose HENSIN_Check is
            // false go on to the form calculation.
            BattleUnit unit = HandlerCommon.GetUnitParam(args, pokeID);
            if( false == unit.IsDaldedor(DevNo.Ouryuu) ) { return; }
            if (unit.HENSIN_Check()) { return; }

            // 今のフォルムに問題のないとき、魚群有効のフォルムか確認
            FormNo enableFormNo = Yowasi_IsGyogunFormEnable(unit) ? FormNo.SheimiSky : FormNo.None;

            // If the unit already matches DevNo.Ouryuu in the target form, nothing is submitted,
            // so repeated turn-end checks do not re-announce a change. Example: a unit at or above
            // the level minimum with HP above a quarter targets SheimiSky; if it is already in
            // that form, the method returns here.
            if( unit.IsDaldedor(DevNo.Ouryuu, enableFormNo) ) { return; }

            // 現在のフォルムが有効でないフォルムへ変更する場合のみ通す
            ushort msg = (ushort)enableFormNo == 0 ? (ushort)0 : (ushort)0;
            // The description carries the target form and the holder's ID as its message argument,
            // and sets IsDisplayTokuseiWindow so the tokusei window is shown with the change.
            FromEventFormChangeDescription desc = new FromEventFormChangeDescription();
            desc.PokeID = (byte)pokeID;
            desc.FormNo = enableFormNo;
            desc.IsDisplayTokuseiWindow = true;

            desc.SuccessMessage.Setup(BattleStringType.Set, msg);
            desc.SuccessMessage.AddArg((int)pokeID);
            HandlerCommon.FormChange(args, desc);
        }

        /// <summary>
        /// 現在のレベルとHPで、魚群が有効なフォルムかどうか
        /// </summary>
        private static bool Yowasi_IsGyogunFormEnable(BattleUnit unit)
        {
            uint level = unit.GetLevel();
            // Below YOWASI_FORMCHANGE_LEVEL_MIN the result is false whatever the HP, so low-level
            // units always target FormNo.None.
            if( level < YOWASI_FORMCHANGE_LEVEL_MIN ) { return false; }   // レベル条件未達成

            uint maxHp = unit.GetMaxHP();
            uint currentHp = unit.GetHP();

            // Integer division rounds down. With maxHp 100 the threshold is 25, so HP 26 returns
            // true and HP 25 returns false because the comparison is strict. With maxHp 3 the
            // threshold is 0, so any HP of 1 or more returns true.
            uint criticalPoint = maxHp / 4;
            bool ret = criticalPoint < currentHp;

            return ret;
        }
        #endregion

        #region 自給力
        //==============================================================
        // 自給力 : 再生力から変更
        //==============================================================
        static private (EventHandlerTable[], uint) ADD_Zikyuuryoku()
        {
            // Every ADD_ method follows this shape: build the table, then return it with its
            // length cast to uint so the caller receives both the entries and their count.
            EventHandlerTable[] handler = new EventHandlerTable[]
            {
            new EventHandlerTable { EventId = EventID.WazaDmgReaction, Handler = Handler_Zikyuuryoku },
            };
            return (handler, (uint)handler.Length);
        }
        static private void Handler_Zikyuuryoku(EventHandlerArgs args, uint pokeID)
        {
            // When CheckShowDown reports true, the handler does nothing, even if the holder was
            // the one hit.
            if (HandlerCommon.CheckShowDown(args)) { return; }

            // 身代わり状態ではだめ
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef) != pokeID ||
                 HandlerCommon.GetEventVar(args, EventVarLabel.MigawariFlag) != 0) { return; }

            // 防御を上げる処理
            FromEventRankEffectDescription rankEffectDesc = new FromEventRankEffectDescription();

            // The effect both originates from and targets the holder, raising its own Defense by
            // one stage after each qualifying hit.
            rankEffectDesc.PokeID = (byte)pokeID;
            // Only slot 0 of TargetPokeID is filled, which matches the target count of 1.
            rankEffectDesc.TargetPokeCount = 1;         // 引数
            rankEffectDesc.TargetPokeID[0] = (byte)pokeID;
            rankEffectDesc.RankType = WazaRankEffect.Defense;
            rankEffectDesc.RankVolume = 1;
            rankEffectDesc.IsDisplayTokuseiWindow = true;

            HandlerCommon.RankEffect(args, rankEffectDesc);
        }
        #endregion

        #region 水がため
        //==============================================================
        // 水がため : 貯水から変更
        //==============================================================
        static private (EventHandlerTable[], uint) ADD_Mizugatame()
        {
            EventHandlerTable[] handler = new EventHandlerTable[]
            {
            new EventHandlerTable { EventId = EventID.WazaDmgReaction, Handler = Handler_Mizugatame },
            };
            return (handler, (uint)handler.Length);
        }
        static private void Handler_Mizugatame(EventHandlerArgs args, uint pokeID)
        {
            // 身代わり状態ではだめ
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef) != pokeID ||
                 HandlerCommon.GetEventVar(args, EventVarLabel.MigawariFlag) != 0) { return; }

            // 矛になるタイプが違う
            if(HandlerCommon.GetEventVar_WAZA_TYPE(args) != PokeType.Water) { return; }

            // 防御を上げる処理
            FromEventRankEffectDescription rankEffectDesc = new FromEventRankEffectDescription();

            // Same self-targeting setup as Zikyuuryoku, but the handler has already required a
            // Water-type move, and the Defense raise is two stages instead of one.
            rankEffectDesc.PokeID = (byte)pokeID;
            rankEffectDesc.TargetPokeCount = 1;         // 引数
            rankEffectDesc.TargetPokeID[0] = (byte)pokeID;
            rankEffectDesc.RankType = WazaRankEffect.Defense;
            // A volume of 2 is requested here; Zikyuuryoku requests 1.
            rankEffectDesc.RankVolume = 2;
            rankEffectDesc.IsDisplayTokuseiWindow = true;

            HandlerCommon.RankEffect(args, rankEffectDesc);
        }
        #endregion

        #region 水練
        //==============================================================
        // 水練 : 水の贈り物から変更
        //==============================================================
        static private (EventHandlerTable[], uint) ADD_Suihou()
        {
            // Six entries are returned. Only the AttackerPower entry is specific to this tokusei;
            // the other five reuse the shared Handler_MizuNoBale_* and Handler_AddSickFailCommon
            // handlers under the same events.
            EventHandlerTable[] handler = new EventHandlerTable[]
            {
            new EventHandlerTable { EventId = EventID.AttackerPower, Handler = Handler_Suihou_AttackerPower },

            // みずのヴェールと同じ処理
            new EventHandlerTable { EventId = EventID.AddsickCheckfail, Handler = Handler_MizuNoBale_PokeSick },       // 状態異常発動失敗のハンドラ
            new EventHandlerTable { EventId = EventID.AddsickFailed, Handler = Handler_AddSickFailCommon },
            new EventHandlerTable { EventId = EventID.ChangeTokuseiAfter, Handler = Handler_MizuNoBale_Wake },                  // 特性発動後イベント：眠気を消して覚醒させる。
            new EventHandlerTable { EventId = EventID.MemberIn, Handler = Handler_MizuNoBale_Wake },                            // ポケモン入場イベント：眠気を消して覚醒させる。
            new EventHandlerTable { EventId = EventID.ActprocEnd, Handler = Handler_MizuNoBale_ActEnd },
            };
            return (handler, (uint)handler.Length);
        }
        static private void Handler_Suihou_AttackerPower(EventHandlerArgs args, uint pokeID)
        {
            // The two checks below are independent. The defender check halves Fire moves aimed at
            // the holder, and the attacker check doubles the holder's own Water moves. Example: a
            // Ratio of 1.0 becomes 0.5 against incoming Fire and 2.0 for the holder's Water move.
            PokeType waza_type = HandlerCommon.GetEventVar_WAZA_TYPE(args);

            // 防御するポケモンのみ補正
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef) == pokeID)
            {
                // ほのおのわざは半減
                if (waza_type == PokeType.Fire)
                {
                    // MulEventVar multiplies the current Ratio rather than replacing it, so other
                    // handlers' factors combine with this 0.5.
                    HandlerCommon.MulEventVar(args, EventVarLabel.Ratio, Fx32.FromDouble(0.5));
                }
            }

            // 攻撃するポケモンしか補正しない
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) == pokeID)
            {
                // みずのわざは倍加
                if (waza_type == PokeType.Water)
                {
                    HandlerCommon.MulEventVar(args, EventVarLabel.Ratio, Fx32.FromDouble(2.0));
                }
            }
        }
        #endregion

        #region 雪隠れ
        //==============================================================
        // 雪隠れ : 雪化粧から変更
        //==============================================================
        static private (EventHandlerTable[], uint) ADD_Yukikaki()
        {
            EventHandlerTable[] handler = new EventHandlerTable[]
            {
            new EventHandlerTable { EventId = EventID.CalcAgility, Handler = Handler_Yukikaki },
            };
            return (handler, (uint)handler.Length);
        }
        static private void Handler_Yukikaki(EventHandlerArgs args, uint pokeID)
        {
            // Only the holder's own speed calculation is affected; other units pass through
            // unchanged.
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != pokeID) { return; }

            // Under BattleWeather.Snow the speed Ratio is doubled; in any other weather the
            // handler leaves it as it is.
            if (HandlerCommon.GetWeather(args) == BattleWeather.Snow)
            {
                HandlerCommon.MulEventVar(args, EventVarLabel.Ratio, Fx32.FromDouble(2.0));
            }
        }
        #endregion

        #region 白煙
        //==============================================================
        // 白煙 : 謎の鋼鎧から変更
        //==============================================================
        static private (EventHandlerTable[], uint) ADD_Haganetukai()
        {
            EventHandlerTable[] handler = new EventHandlerTable[]
            {
            new EventHandlerTable { EventId = EventID.AttackerPower, Handler = Handler_Haganetukai },
            };
            return (handler, (uint)handler.Length);
        }
        static private void Handler_Haganetukai(EventHandlerArgs args, uint pokeID)
        {
            // Only applies when the holder is attacking; Steel moves from other units are
            // untouched.
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID) { return; }

            if (HandlerCommon.GetEventVar_WAZA_TYPE(args) == PokeType.Steel)
            {
                // Multiplies the attacker-power Ratio by 1.5 for the holder's Steel moves.
                // Example: 1.0 becomes 1.5.
                HandlerCommon.MulEventVar(args, EventVarLabel.Ratio, Fx32.FromDouble(1.5));
            }
        }
        #endregion

        #region 鋼の精神
        //==============================================================
        // 鋼の精神 : 鋼の精神から変更
        //==============================================================
        static private (EventHandlerTable[], uint) ADD_HaganeNoSeisin()
        {
            EventHandlerTable[] handler = new EventHandlerTable[]
            {
            new EventHandlerTable { EventId = EventID.WazaPower, Handler = Handler_HaganeNoSeisin },
            };
            return (handler, (uint)handler.Length);
        }
        static private void Handler_HaganeNoSeisin(EventHandlerArgs args, uint pokeID)
        {
            // The boost applies whenever IsFriendPokeID reports the attacker as a friend of the
            // holder. Unlike Battery and PowerSpot, there is no separate check that excludes the
            // holder itself.
            uint pokeIDAtk = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk);

            if (HandlerCommon.IsFriendPokeID(args, pokeID, pokeIDAtk) == false) { return; }

            if (HandlerCommon.GetEventVar_WAZA_TYPE(args) == PokeType.Steel)
            {
                // Scales WazaPowerRatio, the move-power factor, by 1.5 for Steel moves, rather
                // than the Ratio used by the attacker-power handlers.
                HandlerCommon.MulEventVar(args, EventVarLabel.WazaPowerRatio, Fx32.FromDouble(1.5));
            }
        }
        #endregion

        #region   うるおいボイス
        //==============================================================
        // うるおいボイス : 悪戯心から変更
        //==============================================================
        static private (EventHandlerTable[], uint) ADD_UruoiVoice()
        {
            EventHandlerTable[] handler = new EventHandlerTable[]
            {
            new EventHandlerTable { EventId = EventID.WazaParam, Handler = Handler_UruoiVoice },
            };
            return (handler, (uint)handler.Length);
        }
        static private void Handler_UruoiVoice(EventHandlerArgs args, uint pokeID)
        {
            // 音の技のタイプ変更
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != pokeID) { return; }

            // The move ID is read as an int, narrowed to ushort and cast to WazaNo before being
            // passed to the battle calc's IsSound check.
            WazaNo wazano = (WazaNo)(ushort)HandlerCommon.GetEventVar(args, EventVarLabel.WazaId);

            if (HandlerCommon.GetBattleCalc(args).IsSound(wazano))
            {
                // For sound moves, WazaType is overwritten with the fixed value 10, whatever the
                // move's original type was.
                HandlerCommon.RewriteEventVar(args, EventVarLabel.WazaType, 10);
            }
        }
        #endregion

        #region 治癒シフト
        //==============================================================
        // 治癒シフト : イエッサンジェネラルから変更
        //==============================================================
        static private (EventHandlerTable[], uint) ADD_HealingShift()
        {
            EventHandlerTable[] handler = new EventHandlerTable[]
            {
            new EventHandlerTable { EventId = EventID.GetWazaPri, Handler = Handler_HealingShift },
            };
            return (handler, (uint)handler.Length);
        }
        static private void Handler_HealingShift(EventHandlerArgs args, uint pokeID)
        {
            // 戦技の優先度変更
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID) { return; }

            // Priority changes only for the holder's own moves for which IsKaihukuHuuziEnable
            // returns true.
            WazaNo wazano = (WazaNo)(ushort)HandlerCommon.GetEventVar(args, EventVarLabel.WazaId);

            if (HandlerCommon.GetBattleCalc(args).IsKaihukuHuuziEnable(wazano))
            {
                // The current priority is increased, not replaced. Example: a move at priority 0
                // becomes 3, and one at 1 becomes 4.
                int newPriority = HandlerCommon.GetEventVar(args, EventVarLabel.WazaPri) + 3;
                HandlerCommon.RewriteEventVar(args, EventVarLabel.WazaPri, newPriority);
            }
        }
        #endregion

        #region エレキスキン
        //==============================================================
        // エレキスキン : さめはだ状態に変更
        //==============================================================
        static private (EventHandlerTable[], uint) ADD_ElecSkin()
        {
            // 特性発動時にハンドラを追加
            EventHandlerTable[] handler = new EventHandlerTable[]
            {
            // 特性内容のイベント
            new EventHandlerTable { EventId = EventID.WazaParam, Handler = Handler_ElecSkin },
            new EventHandlerTable { EventId = EventID.WazaPower, Handler = Handler_ElecSkin_Pow },
            // 持続を終わらせるイベント(偽装返しなどでないようにダメージ処理にしかつけていません)
            new EventHandlerTable { EventId = EventID.DamageprocEnd, Handler = Handler_SkinEndCommon },
            };
            // Three entries are returned. WazaParam and WazaPower route to the shared
            // Common_Skin_* helpers with PokeType.Electric, and DamageprocEnd routes to
            // Handler_SkinEndCommon.
            return (handler, (uint)handler.Length);
        }
        static private void Handler_ElecSkin(EventHandlerArgs args, uint pokeID)
        {
            // Passes the fixed type PokeType.Electric to the shared type-change helper.
            Common_Skin_ChangeType(args, pokeID, PokeType.Electric);
        }
        static private void Handler_ElecSkin_Pow(EventHandlerArgs args, uint pokeID)
        {
            // Passes the same PokeType.Electric to the shared power helper, so the type check and
            // the power change stay consistent.
            Common_Skin_WazaPow(args, pokeID, PokeType.Electric);
        }
        #endregion

        #region サーフテール
        //==============================================================
        // サーフテール : すいすいから変更
        //==============================================================
        static private (EventHandlerTable[], uint) ADD_SurfTail()
        {
            EventHandlerTable[] handler = new EventHandlerTable[]
            {
            new EventHandlerTable { EventId = EventID.CalcAgility, Handler = Handler_SurfTail },
            };
            return (handler, (uint)handler.Length);
        }
        static private void Handler_SurfTail(EventHandlerArgs args, uint pokeID)
        {
            // Only the holder's own speed calculation is affected.
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != pokeID) { return; }

            // Doubles the speed Ratio while the ground is BattleGround.Electric; any other ground
            // leaves it unchanged.
            if (HandlerCommon.GetGround(args) == BattleGround.Electric)
            {
                HandlerCommon.MulEventVar(args, EventVarLabel.Ratio, Fx32.FromDouble(2.0));
            }
        }
        #endregion

        #region ヒトデナシ
        //==============================================================
        // ヒトデナシ : ウグイのなみよけから変更
        //==============================================================
        static private (EventHandlerTable[], uint) ADD_Hitodenasi()
        {
            EventHandlerTable[] handler = new EventHandlerTable[]
            {
            new EventHandlerTable { EventId = EventID.CriticalCheck, Handler = Handler_Hitodenasi },
            };
            return (handler, (uint)handler.Length);
        }
        static private void Handler_Hitodenasi(EventHandlerArgs args, uint pokeID)
        {
            // 自分の急所ランクを上げる
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID) { return; }

            // どくのじょうたいの相手に対してのみ補正
            uint pokeIDDef = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef);
            // The defender's unit is fetched so its condition can be checked; the holder must be
            // the attacker, otherwise the handler has already returned.
            BattleUnit unitDef = HandlerCommon.GetUnitParam(args, pokeIDDef);

            if (unitDef.CheckSick(WazaSick.Poison))
            {
                // RewriteEventVar sets CriticalRank to 3 rather than adding to it, so any lower
                // rank is replaced while the defender has WazaSick.Poison.
                HandlerCommon.RewriteEventVar(args, EventVarLabel.CriticalRank, 3);
            }
        }
        #endregion

        #region 遠隔
        //==============================================================
        // 遠隔 : 技の接触判定を外す
        //==============================================================
        static private (EventHandlerTable[], uint) ADD_Enkaku()
        {
            // Registered under both WazaParam and WazaParam3rd, so the contact flag is cleared at
            // both stages of move-parameter setup.
            EventHandlerTable[] handler = new EventHandlerTable[]
            {
            new EventHandlerTable { EventId = EventID.WazaParam, Handler = Handler_Enkaku },
            new EventHandlerTable { EventId = EventID.WazaParam3rd, Handler = Handler_Enkaku },
            };
            return (handler, (uint)handler.Length);
        }
        static private void Handler_Enkaku(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) == pokeID)
            {
                // Writing false to WazaTouchFlag makes the holder's moves count as non-contact for
                // any later reader of that flag, such as the MohuMohu handler in this file.
                HandlerCommon.RewriteEventVar(args, EventVarLabel.WazaTouchFlag, false);
            }
        }
        #endregion

        #region   女王の威厳
        //==============================================================
        // 女王の威厳 : 女王のたしなみから変更
        //==============================================================
        static private (EventHandlerTable[], uint) ADD_Zyoounoigen()
        {
            EventHandlerTable[] handler = new EventHandlerTable[]
            {
            new EventHandlerTable { EventId = EventID.WazaExecuteCheck3rd, Handler = Handler_Zyoounoigen },
            };
            return (handler, (uint)handler.Length);
        }
        static private void Handler_Zyoounoigen(EventHandlerArgs args, uint pokeID)
        {
            // The acting unit is read from PokeId, not PokeIdAtk.
            uint pokeIDAtk = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeId);
            int waza_pri = HandlerCommon.GetEventVar(args, EventVarLabel.WazaPri);

            // Only moves with positive priority are checked; priority 0 or below returns at once.
            if (waza_pri <= 0) { return; }  // 先制技だけ対象
            // Moves from the holder's friends are not blocked.
            if (HandlerCommon.IsFriendPokeID(args, pokeID, pokeIDAtk) == true) { return; }  // 味方の技は対象外

            BattleSide side = HandlerCommon.PokeIDtoSide(args, pokeID);
            // Continues only if CheckTargetSide reports that the holder's side is targeted.
            if (HandlerCommon.CheckTargetSide(args, side) != true) { return; }

            // The message is queued only when rewriting SetTokuseiNo to the fixed value 19
            // succeeds. If the rewrite is refused, nothing is shown.
            if (HandlerCommon.RewriteEventVar(args, EventVarLabel.SetTokuseiNo, 19) == true)
            {
                // The message is attributed to the holder with the tokusei window shown. Its
                // arguments are the acting unit's ID, then the move ID.
                FromEventMessageDescription msgdesc = new FromEventMessageDescription();
                msgdesc.PokeID = (byte)pokeID;
                msgdesc.IsDisplayTokuseiWindow = true;

                msgdesc.Message.Setup(BattleStringType.Set, 0);
                msgdesc.Message.AddArg((int)pokeIDAtk);
                msgdesc.Message.AddArg((HandlerCommon.GetEventVar(args, EventVarLabel.WazaId)));   // 技番号取得

                HandlerCommon.Message(args, msgdesc);
            }

        }
        #endregion

        #region もふもふ
        //==============================================================
        // もふもふ : スペシャルガードから変更
        //==============================================================
        static private (EventHandlerTable[], uint) ADD_MohuMohu()
        {
            EventHandlerTable[] handler = new EventHandlerTable[]
            {
            new EventHandlerTable { EventId = EventID.WazaDmgProc3, Handler = Handler_MohuMohu },
            };
            return (handler, (uint)handler.Length);
        }
        static private void Handler_MohuMohu(EventHandlerArgs args, uint pokeID)
        {
            // Only hits on the holder are modified.
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef) != pokeID) { return; }

            // A non-zero WazaTouchFlag counts as contact, so a move whose flag was cleared, as by
            // the Enkaku handler here, avoids the halving.
            bool touchFlag = HandlerCommon.GetEventVar(args, EventVarLabel.WazaTouchFlag) != 0;

            // 接触技なら半減
            if (touchFlag)
            {
                // The two factors below multiply together. A contact Fire move gives 0.5 × 2.0 =
                // 1.0. A non-contact Fire move gives 2.0. A contact non-Fire move gives 0.5.
                HandlerCommon.MulEventVar(args, EventVarLabel.Ratio, Fx32.FromDouble(0.5));
            }

            // ほのおは特に効く
            PokeType type = (PokeType)(byte)HandlerCommon.GetEventVar(args, EventVarLabel.WazaType);

            if (type == PokeType.Fire)
            {
                // Fire moves double the damage Ratio whether or not they make contact.
                HandlerCommon.MulEventVar(args, EventVarLabel.Ratio, Fx32.FromDouble(2.00));
            }
        }
        #endregion

        #region コオリのりんぷん
        //==============================================================
        // コオリのりんぷん : フリーズスキンから変更
        //==============================================================
        static private (EventHandlerTable[], uint) ADD_KooriNoRinpun()
        {
            EventHandlerTable[] handler = new EventHandlerTable[]
            {
            new EventHandlerTable { EventId = EventID.WazaDmgProc3, Handler = Handler_KooriNoRinpun },
            };
            return (handler, (uint)handler.Length);
        }
        static private void Handler_KooriNoRinpun(EventHandlerArgs args, uint pokeID)
        {
            // Only damage aimed at the holder is modified.
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef) != pokeID) { return; }

            // 特攻技半減
            if (HandlerCommon.GetEventVar_DAMAGE_TYPE(args) == WazaDamageType.Special)
            {
                // Only WazaDamageType.Special moves are halved; other damage types keep their
                // Ratio.
                HandlerCommon.MulEventVar(args, EventVarLabel.Ratio, Fx32.FromDouble(0.5));
            }
        }
        #endregion

        #region バッテリー
        //==============================================================
        // バッテリー : バッテリーから変更
        //==============================================================
        static private (EventHandlerTable[], uint) ADD_Battery()
        {
            EventHandlerTable[] handler = new EventHandlerTable[]
            {
            new EventHandlerTable { EventId = EventID.WazaPower, Handler = Handler_Battery },
            };
            return (handler, (uint)handler.Length);
        }
        static private void Handler_Battery(EventHandlerArgs args, uint pokeID)
        {
            // The attacker's ID is compared with the holder's, so the holder's own moves are
            // excluded before the friend test.
            uint pokeIDAtk = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk);

            // 自分の場合がないように…
            if (pokeIDAtk == pokeID) { return; }

            // Non-friend attackers are skipped, so opponents never receive the boost.
            if (HandlerCommon.IsFriendPokeID(args, pokeID, pokeIDAtk) == false) { return; }

            // 自分からみた仲間のとくしゅ的な物 - 特殊攻撃のみ対象
            int damage_type = HandlerCommon.GetEventVar(args, EventVarLabel.DamageType);
            // Both sides are narrowed to byte before comparing the raw DamageType variable with
            // WazaDamageType.Special.
            if ((byte)damage_type == (byte)WazaDamageType.Special)
            {
                // A friend's special move has its power factor multiplied by 1.3. Example: 1.0
                // becomes 1.3.
                HandlerCommon.MulEventVar(args, EventVarLabel.WazaPowerRatio, Fx32.FromDouble(1.3));
            }
        }
        #endregion

        #region パワースポット
        //==============================================================
        // パワースポット : 味方の技の威力を上げる
        //==============================================================
        static private (EventHandlerTable[], uint) ADD_PowerSpot()
        {
            EventHandlerTable[] handler = new EventHandlerTable[]
            {
            new EventHandlerTable { EventId = EventID.WazaPower, Handler = Handler_PowerSpot },
            };
            return (handler, (uint)handler.Length);
        }
        static private void Handler_PowerSpot(EventHandlerArgs args, uint pokeID)
        {
            // As with Battery, the holder's own moves are excluded before the friend check.
            uint pokeIDAtk = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk);

            // 自分の場合がないように…
            if (pokeIDAtk == pokeID) { return; }

            // 自分からみた仲間のみ対象
            if (HandlerCommon.IsFriendPokeID(args, pokeID, pokeIDAtk) == false) { return; }

            // Unlike Battery, there is no damage-type filter: every move from a friend other than
            // the holder gets the 1.3 power factor.
            HandlerCommon.MulEventVar(args, EventVarLabel.WazaPowerRatio, Fx32.FromDouble(1.3));
        }
        #endregion

        #region レシーバー
        //==============================================================
        // 粋な計らい : レシーバーから変更
        //==============================================================
        static private (EventHandlerTable[], uint) ADD_Receiver()
        {
            EventHandlerTable[] handler = new EventHandlerTable[]
            {
                new EventHandlerTable { EventId = EventID.DeadActionAfter, Handler = Handler_Receiver_DeadAfter },    // かわるの特性発動をさせる
            };
            return (handler, (uint)handler.Length);
        }
        /// <summary>
        /// Fires after a unit is knocked out; the event's PokeId is the fainted unit.
        /// </summary>
        static private void Handler_Receiver_DeadAfter(EventHandlerArgs args, uint pokeID)
        {
            // ひんしのポケモン
            uint deadAllyID = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeId);
            // The holder's own fainting is ignored, as are fainted units that are not its friends.
            if (deadAllyID == pokeID) { return; }                                                        // 自分には処理を通さない
            if (HandlerCommon.IsFriendPokeID(args, pokeID, deadAllyID) != true) { return; }              // 自分の仲間しか処理を通さない

            BattleUnit deadAlly = HandlerCommon.GetUnitParam(args, deadAllyID);
            TokuseiNo tokuseino = deadAlly.GetTokuseiNo();
            // A tokusei number of 0 is treated as having no tokusei to take.
            if ((ushort)tokuseino == 0) { return; } // とくせいが未定義

            // If CheckReceiverFailTokusei returns true for the fainted friend's tokusei, nothing
            // is copied.
            if (HandlerCommon.GetBattleCalc(args).CheckReceiverFailTokusei(tokuseino)) { return; }  // 失敗とくせいかどうか確認

            // The holder is both user and target, so it takes on the fainted friend's tokusei. The
            // message arguments are the fallen friend's ID and the tokusei number.
            FromEventChangeTokuseiDescription tokuseiDesc = new FromEventChangeTokuseiDescription();
            tokuseiDesc.UserPokeID = (byte)pokeID;
            tokuseiDesc.TargetPokeID = (byte)pokeID;
            tokuseiDesc.TokuseiID = tokuseino;
            // IsSkipMemberInEvent is set, so the newly gained tokusei does not receive its
            // member-in event from this change.
            tokuseiDesc.IsSkipMemberInEvent = true;            // ここで終了させる
            tokuseiDesc.IsDisplayTokuseiWindow = true;

            tokuseiDesc.SuccessMessage.Setup(BattleStringType.Set, 0);
            tokuseiDesc.SuccessMessage.AddArg((int)deadAllyID);
            tokuseiDesc.SuccessMessage.AddArg((ushort)tokuseino);

            HandlerCommon.ChangeTokusei(args, tokuseiDesc);
        }
        #endregion

        #region とびだすなかみ
        //==============================================================
        // とびだすなかみ : とびだすなかみから変更
        //==============================================================
        static private (EventHandlerTable[], uint) ADD_TobidasuNakami()
        {
            // Four entries are returned. Two record HP before a hit, and two trigger the
            // counter-damage. WazaDmgReaction and IchigekiSucceed share one reaction handler, so
            // both paths are covered.
            EventHandlerTable[] handler = new EventHandlerTable[]
            {
            new EventHandlerTable { EventId = EventID.DamageprocStart, Handler = Handler_TobidasuNakami_DamageProcStart },
            new EventHandlerTable { EventId = EventID.IchigekiGuard, Handler = Handler_TobidasuNakami_IchigekiGuard },
            new EventHandlerTable { EventId = EventID.WazaDmgReaction, Handler = Handler_TobidasuNakami_WazaDamageReaction }, // みがわりによりダメージリアクションがくずれているため
            new EventHandlerTable { EventId = EventID.IchigekiSucceed, Handler = Handler_TobidasuNakami_WazaDamageReaction },
            };
            return (handler, (uint)handler.Length);
        }
        static private void Handler_TobidasuNakami_DamageProcStart(EventHandlerArgs args, uint pokeID)
        {
            // Records HP only when the holder is a target of the damage being processed.
            if (HandlerCommon.CheckTargetPokeID(args, pokeID) == false) { return; }

            // 特性所持者  -  攻撃を受けた
            TobidasuNakami_RegisterDamage(args, pokeID);
        }

        static private void Handler_TobidasuNakami_IchigekiGuard(EventHandlerArgs args, uint pokeID)
        {
            // A one-hit guard against the holder also records HP, so the later IchigekiSucceed
            // reaction has a value to use.
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef) != pokeID) { return; }

            TobidasuNakami_RegisterDamage(args, pokeID);
        }

        /// <summary>
        /// Saves the holder's HP before the hit into work slot 0. The reaction handler later reads
        /// it as the damage to deal back.
        /// </summary>
        static private void TobidasuNakami_RegisterDamage(EventHandlerArgs args, uint pokeID)
        {
            BattleUnit unit = HandlerCommon.GetUnitParam(args, pokeID);
            int hp = (int)unit.GetHP();

            HandlerCommon.SetWorkValue(args, 0, hp);
        }

        /// <summary>
        /// This reaction deals damage back only when slot 0 holds a positive HP recorded earlier,
        /// the holder is the defender, the holder fainted and the attacker is still standing.
        /// </summary>
        static private void Handler_TobidasuNakami_WazaDamageReaction(EventHandlerArgs args, uint pokeID)
        {
            // 数値記録先
            uint pokeIDAtk = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk);
            uint pokeIDDef = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef);

            // 防御側が自分でない
            if (pokeIDDef != pokeID) { return; }

            // ダメージを受けられていない
            if (HandlerCommon.GetWorkValue(args, 0) <= 0) { return; }

            BattleUnit unitAtk = HandlerCommon.GetUnitParam(args, pokeIDAtk);
            BattleUnit unitDef = HandlerCommon.GetUnitParam(args, pokeIDDef);

            // Requires the holder to have fainted from this hit and the attacker to still be
            // alive.
            if (unitAtk.IsDead() || !unitDef.IsDead()) { return; }      // 攻撃者がひんし or 自分が生存 はダメ

            FromEventDamageDescription desc = new FromEventDamageDescription();
            desc.PokeID = (byte)pokeID;
            desc.TargetPokeID = (byte)pokeIDAtk;
            // The damage equals the holder's HP before the hit. Example: a holder at 80 HP that is
            // knocked out deals 80 to the attacker.
            desc.Damage = (ushort)HandlerCommon.GetWorkValue(args, 0);
            desc.DamageCause = DamageCause.PopBomb;
            desc.DamageCausePokeID = (byte)pokeID;
            // DisableDeadProcess is set, so this damage does not run the fainting process itself.
            desc.DisableDeadProcess = true;        // ひんし処理を行わない
            desc.IsDisplayTokuseiWindow = true;

            // メッセージ：XXX にダメージ
            desc.SuccessMessage.Setup(BattleStringType.Set, 0);
            desc.SuccessMessage.AddArg((int)pokeIDAtk);

            HandlerCommon.Damage(args, desc);
            // Clears slot 0 after the damage so the second registered reaction cannot fire again
            // for the same hit.
            HandlerCommon.SetWorkValue(args, 0, 0);
        }
        #endregion

        #region リミットシールド
        //==============================================================
        // リミットシールド : しまいこむ
        //==============================================================
        static private (EventHandlerTable[], uint) ADD_LimitShield()
        {
            // Five entries are returned. MemberInEvo and TurncheckDone drive the form check,
            // AddsickCheckfail and AddsickFailed handle status blocking, and CheckInemuri reuses
            // Handler_Fumin_InemuriCheck.
            EventHandlerTable[] handler = new EventHandlerTable[]
            {
                new EventHandlerTable { EventId = EventID.MemberInEvo, Handler = Handler_LimitShield_MemberIn },
                new EventHandlerTable { EventId = EventID.TurncheckDone, Handler = Handler_LimitShield },

                new EventHandlerTable { EventId = EventID.AddsickCheckfail, Handler = Handler_LimitShield_SickCheck },
                new EventHandlerTable { EventId = EventID.AddsickFailed,    Handler = Handler_AddSickFailCommon },

                new EventHandlerTable { EventId = EventID.CheckInemuri,     Handler = Handler_Fumin_InemuriCheck },
            };
            return (handler, (uint)handler.Length);
        }
        static private void Handler_LimitShield_MemberIn(EventHandlerArgs args, uint pokeID)
        {            
            // Only the holder's own entry triggers the form check.
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) == pokeID)
            {
                LimitShield_ChangeForm(args, pokeID);
            }
        }

        static private void Handler_LimitShield(EventHandlerArgs args, uint pokeID)
        {
            // No unit filter at turn end; LimitShield_ChangeForm returns when no change is needed.
            LimitShield_ChangeForm(args, pokeID);
        }

        /// <summary>
        /// リミットシールド：フォルムチェンジ実行
        /// </summary>
        /// <param name="args"></param>
        /// <param name="pokeID"></param>
        private static void LimitShield_ChangeForm(EventHandlerArgs args, uint pokeID)
        {
            BattleUnit unit = HandlerCommon.GetUnitParam(args, pokeID);
            // Only Daldedor DevNo.Meteno units for which HENSIN_Check is false continue; all
            // others keep their form.
            if (false == unit.IsDaldedor(DevNo.Meteno)) { return; }
            if (unit.HENSIN_Check()) { return; }

            // HPに応じたフォルムを算出
            PokeParam param = HandlerCommon.GetPokeParam(args, pokeID);
            // Returns if no PokeParam is available for the holder, so the HP and form reads below
            // are skipped.
            if (param == null) { return; }
            FormNo currentFormNo = param.GetFormNo();
            FormNo enableFormNo = Meteno_CalcFormNo(param.GetMaxHP(), param.GetHP(), currentFormNo);

            // Nothing is submitted when the HP-based form equals the current one, so turn-end
            // checks do not repeat the change.
            if (enableFormNo == currentFormNo) { return; }

            // 現在のフォルムが有効でないフォルムへ変更する場合のみ通す
            ushort msg = Meteno_IsShellForm(enableFormNo) ? (ushort)0 : (ushort)0;
            FromEventFormChangeDescription desc = new FromEventFormChangeDescription();
            desc.PokeID = (byte)pokeID;
            desc.FormNo = enableFormNo;
            desc.IsDisplayTokuseiWindow = true;

            // Unlike the other form changes here, this one uses BattleStringType.Std and adds no
            // message arguments.
            desc.SuccessMessage.Setup(BattleStringType.Std, msg);
            HandlerCommon.FormChange(args, desc);
        }

        static private void Handler_LimitShield_SickCheck(EventHandlerArgs args, uint pokeID)
        {
            // Only attempts to inflict a condition on the holder are checked.
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef) != pokeID) { return; }

            BattleUnit unit = HandlerCommon.GetUnitParam(args, pokeID);
            if (false == unit.IsDaldedor(DevNo.Meteno)) { return; }
            if (unit.HENSIN_Check()) { return; }

            PokeParam param = HandlerCommon.GetPokeParam(args, pokeID);
            if (param == null) { return; }
            FormNo current_form_no = param.GetFormNo();
            // Status protection applies only while the holder is in a shell form, meaning form
            // number 6 or below; core forms can be afflicted.
            if (!Meteno_IsShellForm(current_form_no)) { return; }

            WazaSick sick_no = (WazaSick)(ushort)HandlerCommon.GetEventVar(args, EventVarLabel.SickId);
            // Only conditions for which IsPokeSick is true, plus Yawn, are blocked; other
            // sicknesses pass through.
            if (BattleTypeUtility.IsPokeSick(sick_no) == false && sick_no != WazaSick.Yawn) { return; }

            // チェックを失敗扱いにさせる
            bool effectflag = HandlerCommon.RewriteEventVar(args, EventVarLabel.FailFlag, true);
            // Work slot 0 stores 1 if FailFlag was rewritten and 0 if not.
            HandlerCommon.SetWorkValue(args, 0, effectflag ? 1 : 0);
        }

        static private FormNo Meteno_CalcFormNo(uint maxHp, uint currentHp, FormNo currentForm)
        {
            // At or below half of max HP the core form is chosen; above half, the shell form is
            // chosen. Example: with maxHp 100, HP 50 gives core and HP 51 gives shell; with maxHp
            // 1 the threshold is 0, so any living HP gives shell.
            uint criticalPoint = maxHp / 2;
            FormNo shellFormNo = Meteno_GetShellFormNo(currentForm);
            FormNo coreFormNo = Meteno_GetCoreFormNo(currentForm);

            // Both candidates come from the current form, so the shell/core pair is kept. Example:
            // from form 3 the result is 3 or 10, and from form 10 it is 3 or 10.
            return currentHp <= criticalPoint ? coreFormNo : shellFormNo;
        }
        static private bool Meteno_IsShellForm(FormNo formno)
        {
            // Form numbers 0 to 6 count as shell; anything higher counts as core.
            return (ushort)formno <= 6;
        }
        static private FormNo Meteno_GetShellFormNo(FormNo formno)
        {
            // A core form maps to its shell by subtracting 7, for example 10 to 3; a shell form is
            // returned unchanged.
            return Meteno_IsShellForm(formno) ? formno : (FormNo)((ushort)formno - 7);
        }
        static private FormNo Meteno_GetCoreFormNo(FormNo formno)
        {
            // A shell form maps to its core by adding 7, for example 3 to 10; a core form is
            // returned unchanged.
            return Meteno_IsShellForm(formno) ? (FormNo)((ushort)formno + 7) : formno;
        }
        #endregion

        #region スワームチェンジ
        //==============================================================
        // スワームチェンジ : ターン終了時の検知。
        //==============================================================
        static private (EventHandlerTable[], uint) ADD_SwarmChange()
        {
            // A single entry is returned, which runs Handler_SwarmChange on TurncheckDone.
            EventHandlerTable[] handler = new EventHandlerTable[]
            {
            new EventHandlerTable { EventId = EventID.TurncheckDone, Handler = Handler_SwarmChange },
            };
            return (handler, (uint)handler.Length);
        }
        #endregion

    }
}
