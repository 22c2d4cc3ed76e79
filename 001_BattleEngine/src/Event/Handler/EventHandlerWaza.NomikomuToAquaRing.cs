/*
 * Attaches event handlers for a group of moves to the battle engine's event system. Each ADD_
 * method returns a table that binds event IDs to static handlers, and each handler first checks
 * that the event concerns the battler it is attached to. Handlers read event variables and unit
 * parameters through HandlerCommon, then either rewrite event variables (result codes, ratios,
 * targets, fixed damage) or issue descriptions for rank changes, counters, messages, kills and
 * status conditions. The three counter-style moves share helpers that all search through
 * Common_Counter_GetRec, so the execution check, target choice and damage work from the same
 * damage record. The charge move keeps its state in work slot 0 across several events, so its
 * handlers depend on the order those events fire.
 */
using BattleEngine.Action;
using BattleEngine.Core.Math;
using BattleEngine.Core.Types;
using BattleEngine.Event;
using BattleEngine.Daldedor.Status;
using BattleEngine.Daldedor.Unit;
using BattleEngine.Section;

namespace BattleEngine.Event.Handler
{
    /// <summary>
    /// ワザ関連ハンドラ
    /// </summary>
    public static partial class EventHandlerWaza
    {
    // [吐き出す]
    private static void Handler_Hakidasu_Done(EventHandlerArgs args, uint pokeID) {
        // Runs only when the event's battler is this handler's owner. The guards in this file
        // compare either PokeId or PokeIdAtk, and swapping the label changes which battler's
        // events a handler reacts to.
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != pokeID) { return; }

        var unit_param = HandlerCommon.GetUnitParam(args, pokeID);

        // All three stockpile counters are read before any of them is reset, so the rank changes
        // below use the values as they were when the move finished.
        var cnt_0 = unit_param.COUNTER_Get(Counter.TakuwaeruDef);
        var cnt_1 = unit_param.COUNTER_Get(Counter.TakuwaeruSpDef);
        var cnt_2 = unit_param.COUNTER_Get(Counter.Takuwaeru);

        // 防御ランク効果
        if (cnt_0 != 0) {
            // Lowers the user's own Defense by exactly the stored count; for example, a count of 2
            // gives RankVolume -2. Counter ID 1 is then set to 0.
            var rankEffectDesc = new FromEventRankEffectDescription() {
                PokeID = (byte)pokeID, TargetPokeCount = 1, RankType = WazaRankEffect.Defense,
                RankVolume = (sbyte)(-cnt_0), ByWazaEffect = true,
            };
            rankEffectDesc.TargetPokeID[0] = (byte)pokeID;
            HandlerCommon.RankEffect(args, rankEffectDesc);

            var setCounterDesc = new FromEventSetCounterDescription() { PokeID = (byte)pokeID, CounterID = 1, Value = 0 };
            HandlerCommon.SetCounter(args, setCounterDesc);
        }

        // 特防ランク効果
        if (cnt_1 != 0) {
            // Works like the Defense branch but for Special Defense, and zeroes counter ID 2. A
            // zero count skips both the rank drop and the reset.
            var rankEffectDesc = new FromEventRankEffectDescription() {
                PokeID = (byte)pokeID, TargetPokeCount = 1, RankType = WazaRankEffect.SpDefense,
                RankVolume = (sbyte)(-cnt_1), ByWazaEffect = true,
            };
            rankEffectDesc.TargetPokeID[0] = (byte)pokeID;
            HandlerCommon.RankEffect(args, rankEffectDesc);

            var setCounterDesc = new FromEventSetCounterDescription() { PokeID = (byte)pokeID, CounterID = 2, Value = 0 };
            HandlerCommon.SetCounter(args, setCounterDesc);
        }

        // たくわえカウンタ解除メッセージ
        if (cnt_2 != 0) {
            // Clears counter ID 0 and shows the set message with the user as its argument. This
            // runs only when the main stockpile count was nonzero, so a user with no stockpile
            // gets no message.
            var setCounterDesc = new FromEventSetCounterDescription() { PokeID = (byte)pokeID, CounterID = 0, Value = 0 };
            HandlerCommon.SetCounter(args, setCounterDesc);

            var messageDesc = new FromEventMessageDescription();
            messageDesc.PokeID = (byte)pokeID;
            messageDesc.Message.Setup(BattleStringType.Set, 706);
            messageDesc.Message.AddArg((int)pokeID);
             HandlerCommon.Message(args, messageDesc);
        }
    }
        /// <summary>
        /// The execution check and the finishing reset registered here are the handlers named after
        /// Hakidasu. Only the recovery-ratio handler belongs to this move alone.
        /// </summary>
        private static EventHandlerTable[] ADD_Nomikomu() {
            return new EventHandlerTable[] {
             new EventHandlerTable {
                 EventId = EventID.WazaExecuteCheck3rd,
                 Handler = Handler_Hakidasu_CheckExe,
             },
             new EventHandlerTable {
                 EventId = EventID.RecoverHpRatio,
                 Handler = Handler_Nomikomu_Ratio,
             },
             new EventHandlerTable {
                 EventId = EventID.WazaExecuteDone,
                 Handler = Handler_Hakidasu_Done,
             },
            };
        }
    /// <summary>
    /// [飲み込む]回復量処理
    /// </summary>
    private static void Handler_Nomikomu_Ratio(EventHandlerArgs args, uint pokeID)
    {
        // 自分以外反応しない
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID) { return; }

        // A count of 2 gives 0.5 and a count of 3 gives 1.0. Any other value, including 0 or 1,
        // falls through to 0.25, so a count of 1 recovers a quarter. The event variable receives
        // the raw fixed-point value, not a float.
        var param  = HandlerCommon.GetUnitParam(args, pokeID);

        // たくわえた回数
        var lv = param.COUNTER_Get(Counter.Takuwaeru);

        // 回復割合設定
        Fx32 per = lv switch
        {
            2 => Fx32.FromFloat( 0.5f),
            3 => Fx32.FromFloat( 1.0f),
            _ => Fx32.FromFloat(0.25f),
        };

        // 効果変更
        HandlerCommon.RewriteEventVar(args, EventVarLabel.RecoverRatioCalc, per.Raw);

    }

        /// <summary>
        /// Counter, Mirror Coat and Metal Burst register the same three events. They differ only in
        /// the damage type passed to the shared helpers and in the damage multiplier.
        /// </summary>
        private static EventHandlerTable[] ADD_Counter() {
            return new EventHandlerTable[] {
            new EventHandlerTable
            {
                EventId = EventID.WazaExecuteCheck3rd,   Handler = Handler_Counter_CheckExe,
            },
            new EventHandlerTable
            {
                EventId = EventID.DecideTarget,   Handler = Handler_Counter_Target,
            },
            new EventHandlerTable
            {
                EventId = EventID.WazaDmgProc1,   Handler = Handler_Counter_CalcDamage,
            },
            };
        }
        // [カウンター]
        private static void Handler_Counter_CheckExe(EventHandlerArgs args, uint pokeID) => Common_Counter_ExeCheck(args, WazaDamageType.Physic, pokeID);

        private static void Handler_Counter_Target(EventHandlerArgs args, uint pokeID) => Common_Counter_SetTarget(args, WazaDamageType.Physic, pokeID);

        /// <summary>
        /// Physical damage records only. The recorded damage is doubled; for example, 40 becomes
        /// 80.
        /// </summary>
        private static void Handler_Counter_CalcDamage(EventHandlerArgs args, uint pokeID) => Common_Counter_CalcDamage(args, WazaDamageType.Physic, Fx32.FromFloat(2.0f), pokeID);

        private static EventHandlerTable[] ADD_MilerCoat() {
            return new EventHandlerTable[] {
            new EventHandlerTable
            {
                EventId = EventID.WazaExecuteCheck3rd,   Handler = Handler_MilerCoat_CheckExe,
            },
            new EventHandlerTable
            {
                EventId = EventID.DecideTarget,   Handler = Handler_MilerCoat_Target,
            },
            new EventHandlerTable
            {
                EventId = EventID.WazaDmgProc1,   Handler = Handler_MilerCoat_CalcDamage,
            },
            };
        }
        // [ミラーコート]
        private static void Handler_MilerCoat_CheckExe(EventHandlerArgs args, uint pokeID) => Common_Counter_ExeCheck(args, WazaDamageType.Special, pokeID);

        private static void Handler_MilerCoat_Target(EventHandlerArgs args, uint pokeID) => Common_Counter_SetTarget(args, WazaDamageType.Special, pokeID);

        /// <summary>
        /// Special damage records only. The recorded damage is doubled in the same way as for
        /// Counter.
        /// </summary>
        private static void Handler_MilerCoat_CalcDamage(EventHandlerArgs args, uint pokeID) => Common_Counter_CalcDamage(args, WazaDamageType.Special, Fx32.FromFloat(2.0f), pokeID);

        private static EventHandlerTable[] ADD_MetalBurst() {
            return new EventHandlerTable[] {
            new EventHandlerTable
            {
                EventId = EventID.WazaExecuteCheck3rd,   Handler = Handler_MetalBurst_CheckExe,
            },
            new EventHandlerTable
            {
                EventId = EventID.DecideTarget,   Handler = Handler_MetalBurst_Target,
            },
            new EventHandlerTable
            {
                EventId = EventID.WazaDmgProc1,   Handler = Handler_MetalBurst_CalcDamage,
            },
            };
        }
        // [メタルバースト]
        private static void Handler_MetalBurst_CheckExe(EventHandlerArgs args, uint pokeID) => Common_Counter_ExeCheck(args, WazaDamageType.None, pokeID);

        /// <summary>
        /// WazaDamageType.None makes Common_Counter_GetRec accept a record of any damage type.
        /// </summary>
        private static void Handler_MetalBurst_Target(EventHandlerArgs args, uint pokeID) => Common_Counter_SetTarget(args, WazaDamageType.None, pokeID);

        /// <summary>
        /// Uses a 1.5 multiplier, so a recorded 60 damage returns 90.
        /// </summary>
        private static void Handler_MetalBurst_CalcDamage(EventHandlerArgs args, uint pokeID) => Common_Counter_CalcDamage(args, WazaDamageType.None, Fx32.FromFloat(1.5f), pokeID);

        /// <summary>
        /// カウンター系共通処理 キャンセルチェック
        /// </summary>
        private static void Common_Counter_ExeCheck(EventHandlerArgs args, WazaDamageType dmgType, uint pokeID)
        {
            // 自分以外反応しない
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != pokeID) { return; }

            // The record itself is not used here; only whether one exists matters.
            WazaDamageRecord rec;
            if (!Common_Counter_GetRec(args, dmgType, out rec, pokeID))
            {
                // Fails the move when no qualifying damage record exists. When a record exists,
                // the result is left untouched.
                HandlerCommon.RewriteEventVar(args, EventVarLabel.TurnCheckResult, 36); // 失敗
            }
        }

        /// <summary>
        /// カウンター系共通処理:ターゲット
        /// </summary>
        private static void Common_Counter_SetTarget(EventHandlerArgs args, WazaDamageType dmgType, uint pokeID)
        {
            // 自分以外反応しない
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID) { return; }

            // Gives up without changing the target when no qualifying record exists.
            WazaDamageRecord rec;
            if (!Common_Counter_GetRec(args, dmgType, out rec, pokeID)) return;


            // The first choice is the battler that dealt the recorded damage, kept only while it
            // still has a front position.
            uint target = rec.PokeID;
            // Fallback order: first whoever now stands at the position stored with the damage
            // record, then the automatic target position computed as for WazaNo.Hataku. If both
            // yield 0, the original attacker's ID is written anyway.
            if (HandlerCommon.GetExistFrontPokePos(args, target) == PokePosition.Null)
            {
                target = 0;
                if ( rec.PokePos != PokePosition.Null) { target = HandlerCommon.GetExistPokeID(args, rec.PokePos); }
                // A target of 0 means no battler has been found yet.
                if ( target == 0 )
                {
                    var pokePos = HandlerCommon.DecideWazaTargetAutoPos(args, pokeID, WazaNo.Hataku);
                    if (pokePos != PokePosition.Null) { target = HandlerCommon.GetExistPokeID(args, pokePos); }
                    if (target == 0) target = rec.PokeID;
                }
            }

            // Only the first target slot is overwritten.
            HandlerCommon.RewriteEventVar(args, EventVarLabel.PokeIdTarget1, (int)target);
        }

        /// <summary>
        /// カウンター系共通処理:ダメージ計算
        /// </summary>
        private static void Common_Counter_CalcDamage(EventHandlerArgs args, WazaDamageType dmgType, Fx32 ratio, uint pokeID)
        {
            // 自分以外反応しない
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID) { return; }

            // Repeats the record search, so the damage is taken from the same first matching
            // record the target handler used.
            WazaDamageRecord rec;
            if (!Common_Counter_GetRec(args, dmgType, out rec, pokeID)) return;

            // Scales the recorded damage by the ratio. A result of 0, for example from a recorded
            // damage of 0, is raised to 1, so the fixed damage written is at least 1.
            var dmg = BattleMath.MulRatio(rec.Damage, ratio);
            if (dmg == 0) dmg = 1;

            // Both the fixed amount and the IsFixedDamage flag are written for this calculation.
            HandlerCommon.RewriteEventVar(args, EventVarLabel.FixedDamage, (int)dmg);
            HandlerCommon.RewriteEventVar(args, EventVarLabel.IsFixedDamage, true);
        }

        /// <summary>
        /// 共通処理:対象となるダメージ記録の取得
        /// </summary>
        private static bool Common_Counter_GetRec( EventHandlerArgs args
            , WazaDamageType dmgType
            , out WazaDamageRecord rec
            , uint pokeID
            )
        {
            // Scans the records in group 0 by index j from 0 until WAZADMGREC_Get returns false.
            // The first record that came from a non-friend and whose type matches (or any type
            // when dmgType is None) is returned.
            var param = HandlerCommon.GetUnitParam(args, pokeID);

            // 全てのダメージ記録をチェック
            for (byte j = 0 ; param.WAZADMGREC_Get(0, j, out rec); j++)
            {
                // 敵から受けていて、ダメージタイプが一致するかをチェック
                if (!HandlerCommon.IsFriendPokeID(args, pokeID, rec.PokeID)
                    && (dmgType == WazaDamageType.None
                        || rec.DamageType == dmgType
                        )
                    )
                {
                    // rec already holds the matching record through the out parameter.
                    return true;
                }
            }

            // When nothing matches, rec is reset to default so a caller never sees the last record
            // scanned.
            rec = default;
            return false;
        }

        /// <summary>
        /// Registers one execution check that can only fail the move, never force success.
        /// </summary>
        private static EventHandlerTable[] ADD_Totteoki() {
            return new EventHandlerTable[] {
            new EventHandlerTable
            {
                EventId = EventID.WazaExecuteCheck3rd,    Handler = Handler_Totteoki,
            },
            };
        }
        // [とっておき]
        private static void Handler_Totteoki(EventHandlerArgs args, uint pokeID)
        {
            // 自分以外反応しない
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != pokeID) { return; }

            var   myparam = HandlerCommon.GetUnitParam(args, pokeID);
            // Only the moves the user currently holds are counted.
            uint cnt      = myparam.WAZA_GetCount(); // 所持ワザ数
            uint usedCount = 0;                      // 使用済みワザ数
            var knowsTotteoki = false;
            // The Totteoki slot only sets knowsTotteoki and is never counted as used. Every other
            // slot counts if it was used while alive.
            for (byte i = 0 ; i < cnt ; i++)
            {
                // [とっておき]チェック
                if (myparam.WAZA_GetID(i) == WazaNo.Totteoki)
                {
                    // Last Resort itself is never counted as used, so the check needs
                    // usedCount == cnt - 1. For example, with 4 moves, the other 3 must all be used.
                    knowsTotteoki = true;
                }
                else if (myparam.WAZA_CheckUsedInAlive(i))
                {
                    usedCount++;
                }
            }

            // Succeeds only when the user holds Totteoki, has at least two moves, and has used all
            // the others. For example, 4 moves with 2 others used fails, and a single-move user
            // always fails.
            if (knowsTotteoki && cnt >= 2 && usedCount >= (cnt - 1))
            {
                // 失敗回避
            }
            else
            {
                // 失敗
                HandlerCommon.RewriteEventVar(args, EventVarLabel.TurnCheckResult, 36);
            }
        }

        /// <summary>
        /// Two stages: first the sleep-caused failure is passed through, then the later check turns
        /// that sleep case into success and fails every other case unless the user is asleep.
        /// </summary>
        private static EventHandlerTable[] ADD_Ibiki() {
            return new EventHandlerTable[] {
             new EventHandlerTable
             {
                 EventId = EventID.WazaFailThrew,       Handler = Handler_Ibiki_CheckFail_1,
             },
             new EventHandlerTable
            {
                EventId = EventID.WazaExecuteCheck3rd,    Handler = Handler_Ibiki_CheckFail_2,
            },
            };
        }
        // ワザ失敗のスルー
        private static void Handler_Ibiki_CheckFail_1(EventHandlerArgs args, uint pokeID)
        {
            // 自分以外反応しない
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != pokeID) { return; }

            var failCause = (MoveFailCause)HandlerCommon.GetEventVar(args, EventVarLabel.FailCause);
            switch ( failCause )
            {
            // 眠りによる失敗の場合スルー
            case MoveFailCause.Sleep:
                // Only a sleep cause sets the ignore flag; any other failure cause leaves the
                // event unchanged.
                HandlerCommon.RewriteEventVar(args, EventVarLabel.IgnoreImpossibleWazaFail, true);
                break;
            }
        }

        // 失敗チェック 後
        private static void Handler_Ibiki_CheckFail_2(EventHandlerArgs args, uint pokeID)
        {
            // 自分以外反応しない
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != pokeID) { return; }

            var up = HandlerCommon.GetUnitParam(args, pokeID);

            var failCause = (MoveFailCause)HandlerCommon.GetEventVar(args, EventVarLabel.FailCause);
            switch ( failCause )
            {
            // 眠りによる失敗の場合成功にする
            case MoveFailCause.Sleep:
                // A failure caused by sleep is overwritten with result 0, which makes the move
                // succeed.
                HandlerCommon.RewriteEventVar(args, EventVarLabel.TurnCheckResult, 0); // 成功にする
                break;

            // 眠ってないとき、失敗
            default:
                // For any other cause, the move fails unless the user counts as asleep.
                // IncludeZettaiNemuri makes that mode count as asleep too. When asleep, the
                // existing result is kept.
                if (!up.CheckNemuri(NemuriCheckMode.IncludeZettaiNemuri))
                {
                    HandlerCommon.RewriteEventVar(args, EventVarLabel.TurnCheckResult, 36);
                }
                break;
            }
        }

        /// <summary>
        /// Registers one execution check that decides success or failure from the first target's
        /// pending action.
        /// </summary>
        private static EventHandlerTable[] ADD_Fuiuti() {
            return new EventHandlerTable[] {
            new EventHandlerTable
            {
                EventId=  EventID.WazaExecuteCheck3rd,  Handler = Handler_Fuiuti_NoEff,
            },
            };
        }
        // [不意打ち]
        private static void Handler_Fuiuti_NoEff(EventHandlerArgs args, uint pokeID)
        {
            // 自分以外反応しない
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != pokeID) { return; }


            // flg starts false, so a move with zero targets always fails.
            var flg   = false;
            var tgcnt = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.TargetPokeCnt);
            if (tgcnt != 0)
            {
                // Only the first target is examined, even when the count is larger.
                var targetPokeID = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdTarget1);
                flg = Handler_Fuiuti_CheckSuccess(args, targetPokeID);
            }

            if (!flg)
            {
                // 失敗
                HandlerCommon.RewriteEventVar(args, EventVarLabel.TurnCheckResult, 36);
            }
        }

        /// <summary>
        /// [ふいうち]成功判定
        /// </summary>
        private static bool Handler_Fuiuti_CheckSuccess(EventHandlerArgs args, uint targetPokeID)
        {
            // Returns true only when the target has not finished a move this turn, still has an
            // action queued, and that action is a damaging move.
            var up = HandlerCommon.GetUnitParam(args, targetPokeID);

            // すでにワザを出している場合、失敗
            if (up.TURNFLAG_Get(TurnFlag.WazaProcDone))
            {
                // 出した
                return false;
            }
            else
            {
                // 行動未実行
                var action = HandlerCommon.SearchByPokeID(args, targetPokeID, true);

                // No queued action for the target means the move fails.
                if (action == null)
                {
                    // 行動が見つからなかった
                    return false;
                }

                // WazaNo.NULL marks an action that is not a move, such as a non-move command, and
                // makes the check fail.
                var wazaNo = action.GetWazaId();

                // ワザではない場合
                if (wazaNo == WazaNo.NULL) { return false; }

                // ダメージワザではない場合
                var battleCalc = HandlerCommon.GetBattleCalc(args);
                // Status moves fail the check as well; only damaging moves let it succeed.
                if (!battleCalc.IsDamage(wazaNo)) { return false; }
            }

            return true;
        }

        /// <summary>
        /// Replaces the move's effect, kills the user while damage is determined, and kills the
        /// user again when execution is done.
        /// </summary>
        private static EventHandlerTable[] ADD_Daibakuhatsu() {
            return new EventHandlerTable[] {
            new EventHandlerTable
            {
                EventId = EventID.WazaExeStart,           Handler = Handler_Daibakuhatsu_ExeStart,
            },
            new EventHandlerTable
            {
                EventId = EventID.WazaDmgDetermine,       Handler = Handler_Daibakuhatsu_DmgDetermine,
            },
            new EventHandlerTable
            {
                EventId = EventID.WazaExecuteDone,        Handler = Handler_Daibakuhatsu_ExeFix,
            },
            };
        }
        // ワザ効果演出差し替え
        private static void Handler_Daibakuhatsu_ExeStart(EventHandlerArgs args, uint pokeID)
        {
            // 自分以外反応しない
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID) { return; }

            // ワザエフェクトを差し替える
            var section        = new FromEventSetWazaEffectIndexDescription() { EffectIndex = 1 };
            // Selects effect index 1 before playing it. The effect is centred on the user, whose
            // position is used as both attacker and defender.
            HandlerCommon.SetWazaEffectIndex(args, section);

            var playDesc       = new FromEventPlayWazaEffectDescription();
            var pokePos        = HandlerCommon.GetExistFrontPokePos(args, pokeID);
            playDesc.AtkPos    = pokePos;
            playDesc.DefPos    = pokePos;
            playDesc.Waza      = (WazaNo)HandlerCommon.GetSubID(args);
            playDesc.WazaType  = (PokeType)HandlerCommon.GetEventVar(args, EventVarLabel.WazaType);
            playDesc.TurnType  = 2;
            playDesc.IsSyncEffect = false;
            HandlerCommon.PlayWazaEffect(args, playDesc);
        }

        // 確定
        private static void Handler_Daibakuhatsu_DmgDetermine(EventHandlerArgs args, uint pokeID)
        {
            // 自分以外反応しない
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID) { return; }

            // Kills the user with the SelfDestruct cause during the damage-determination event, in
            // the same pass that settles damage to the targets.
            var section = new FromEventKillDescription()
            {
                UserPokeID = (byte)pokeID, TargetPokeID = (byte)pokeID,
                DeadCause = DamageCause.SelfDestruct,
            };
            HandlerCommon.Kill(args, section);
        }

        // ワザ実行終了時
        private static void Handler_Daibakuhatsu_ExeFix(EventHandlerArgs args, uint pokeID)
        {
            // 自分以外反応しない
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != pokeID) { return; }

            // The same self-kill is issued when execution ends. This guard checks PokeId, while
            // the earlier two check PokeIdAtk.
            var section = new FromEventKillDescription()
            {
                UserPokeID = (byte)pokeID, TargetPokeID = (byte)pokeID,
                DeadCause  = DamageCause.SelfDestruct,
            };
            HandlerCommon.Kill(args, section);
        }

        /// <summary>
        /// Identical to the Daibakuhatsu set, plus a power handler that depends on the field.
        /// </summary>
        private static EventHandlerTable[] ADD_MistBurst() {
            return new EventHandlerTable[] {
             new EventHandlerTable
             {
                 EventId = EventID.WazaExeStart,           Handler = Handler_MistBurst_ExeStart,
             },
             new EventHandlerTable
             {
                 EventId = EventID.WazaDmgDetermine,       Handler = Handler_MistBurst_DmgDetermine,
             },
             new EventHandlerTable
             {
                 EventId = EventID.WazaExecuteDone,        Handler = Handler_MistBurst_ExeFix,
             },
             new EventHandlerTable
             {
                 EventId = EventID.WazaPower,              Handler = Handler_MistBurst_Power,
             },
            };
        }
        // ワザ効果演出差し替え
        private static void Handler_MistBurst_ExeStart(EventHandlerArgs args, uint pokeID)
        {
            // 自分以外反応しない
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID) { return; }

            // Effect replacement matches Handler_Daibakuhatsu_ExeStart, using index 1 and the
            // user's position on both sides.
            var Section = new FromEventSetWazaEffectIndexDescription() { EffectIndex = 1 };
            HandlerCommon.SetWazaEffectIndex(args, Section);

            var playDesc       = new FromEventPlayWazaEffectDescription();
            var pokePos        = HandlerCommon.GetExistFrontPokePos(args, pokeID);
            playDesc.AtkPos    = pokePos;
            playDesc.DefPos    = pokePos;
            playDesc.Waza      = (WazaNo)HandlerCommon.GetSubID(args);
            playDesc.WazaType  = (PokeType)HandlerCommon.GetEventVar(args, EventVarLabel.WazaType);
            playDesc.TurnType  = 2;
            playDesc.IsSyncEffect = false;
            HandlerCommon.PlayWazaEffect(args, playDesc);
        }

        // 確定
        private static void Handler_MistBurst_DmgDetermine(EventHandlerArgs args, uint pokeID)
        {
            // 自分以外反応しない
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID) { return; }

            // Self-kill during damage determination, as for Daibakuhatsu.
            var section = new FromEventKillDescription()
            {
                UserPokeID = (byte)pokeID, TargetPokeID = (byte)pokeID,
                DeadCause = DamageCause.SelfDestruct,
            };
            HandlerCommon.Kill(args, section);
        }

        // ワザ実行終了時
        private static void Handler_MistBurst_ExeFix(EventHandlerArgs args, uint pokeID)
        {
            // 自分以外反応しない
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != pokeID) { return; }

            // Second self-kill when execution ends, guarded by PokeId.
            var Section = new FromEventKillDescription()
            {
                UserPokeID = (byte)pokeID, TargetPokeID = (byte)pokeID,
                DeadCause  = DamageCause.SelfDestruct,
            };
            HandlerCommon.Kill(args, Section);
        }

        // 威力変更
        private static void Handler_MistBurst_Power(EventHandlerArgs args, uint pokeID)
        {
            // 自分以外反応しない
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID) { return; }

            // 威力変更
            if (Common_CheckStandingOnGround(args, BattleGround.Misty, pokeID))
            {
                // Multiplies the power ratio by 1.5 only when the user is standing on Misty
                // ground; otherwise the power is left as is.
                HandlerCommon.MulEventVar(args, EventVarLabel.WazaPowerRatio, Fx32.FromFloat(1.5f));
            }
        }

        private static EventHandlerTable[] ADD_Kiaidame() {
            return new EventHandlerTable[] {
             new EventHandlerTable
             {
                 EventId = EventID.UncategorizeWaza,       Handler = Handler_Kiaidame,
             },
            };
        }
        // 気合ダメ状態化
        private static void Handler_Kiaidame(EventHandlerArgs args, uint pokeID)
        {
            // 自分以外反応しない
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID) { return; }

            // If the flag is already set, the handler returns without setting IsSuccess.
            var param = HandlerCommon.GetUnitParam(args, pokeID);

            // 気合ダメ状態は失敗
            if (param.CONTFLAG_Get(ContFlag.KiaiDame)) { return; }

            // 気合ダメ状態にする
            var setContFlagSection = new FromEventSetContFlagDescription() {PokeID = (byte)pokeID, Flag = ContFlag.KiaiDame};
            // The flag is set first, then the message is shown, and only then is success reported.
            HandlerCommon.SetContFlag(args, setContFlagSection);


            var section = new FromEventMessageDescription();
            section.Message.Setup(BattleStringType.Set, 707);
            section.Message.AddArg((int)pokeID);
            HandlerCommon.Message(args, section);

            // IsSuccess is written only on this path, after the flag has been newly set.
            HandlerCommon.RewriteEventVar(args, EventVarLabel.IsSuccess, true);
        }

        /// <summary>
        /// The charge state moves through work slot 0: 1 once charging starts, 2 once a different
        /// move starts. The power and end handlers act only at 2.
        /// </summary>
        private static EventHandlerTable[] ADD_Juden() {
            return new EventHandlerTable[] {
             new EventHandlerTable
             {
                 EventId = EventID.WazaExeStart,           Handler = Handler_Juden_Exe,
             },
             new EventHandlerTable
             {
                 EventId = EventID.WazaseqStart,           Handler = Handler_Juden_WazaStart,
             },
             new EventHandlerTable
             {
                 EventId = EventID.CheckRemoveallCancel,   Handler = Handler_Juden_RemoveAllTarget,
             },
             new EventHandlerTable
             {
                 EventId = EventID.WazaPower,              Handler = Handler_Juden_Pow,
             },
             new EventHandlerTable
             {
                 EventId = EventID.WazaseqEnd,             Handler = Handler_Juden_WazaEnd,
             },
            };
        }
        // [充電]
        private static void Handler_Juden_Exe(EventHandlerArgs args, uint pokeID)
        {
            // 自分以外反応しない
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != pokeID) { return; }
            // Reacts only to the move this factor is attached to, identified by the sub ID.
            if (HandlerCommon.GetEventVar(args, EventVarLabel.WazaId) != HandlerCommon.GetSubID(args)) { return; }


            var section = new FromEventMessageDescription() { PokeID = (byte)pokeID };
            section.Message.Setup(BattleStringType.Set, 708);
            section.Message.AddArg((int)pokeID);
            // The message and GenFlag are produced even for a snatched action. Only the steps
            // after the snatch check are skipped.
            HandlerCommon.Message(args, section);

            // 効果を発動する
            HandlerCommon.RewriteEventVar(args, EventVarLabel.GenFlag, 1);

            // 横取りされた行動の場合は終了
            if (HandlerCommon.GetEventVar(args, EventVarLabel.ActionDescIsYokodoriRobAction) != 0) { return; }


            // 充電開始
            var setContFlagSection = new FromEventSetContFlagDescription() { PokeID = (byte)pokeID, Flag  = ContFlag.Juden };
            // Reached only when the action was not snatched, so a snatched charge sets neither the
            // flag nor the work slots.
            HandlerCommon.SetContFlag(args, setContFlagSection);

            // Slot 0 = 1 marks that charging has started. Handler_Juden_WazaStart later moves it
            // to 2. Slot 6 is set to 1 alongside it.
            HandlerCommon.SetWorkValue(args, 0, 1); // 充電を開始した
            HandlerCommon.SetWorkValue(args, 6, 1);
        }

        // 全体除去キャンセルチェック
        private static void Handler_Juden_RemoveAllTarget(EventHandlerArgs args, uint pokeID)
        {
            // 自分以外反応しない
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID) { return; }

            // 充電ワザ以外は対象外
            if (HandlerCommon.GetEventVar(args, EventVarLabel.WazaId) != HandlerCommon.GetSubID(args)) { return; }


            // Applies only to the charge move itself, not to later moves.
            HandlerCommon.RewriteEventVar(args, EventVarLabel.IsIncludeActionTarget, true);
        }

        // 電気攻撃威力増強
        private static void Handler_Juden_Pow(EventHandlerArgs args, uint pokeID)
        {
            // 自分以外反応しない
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID) { return; }

            // 電気ワザ以外は効果なし
            if (HandlerCommon.GetEventVar_WAZA_TYPE(args) != PokeType.Electric) { return; }


            // 充電後のワザかどうか
            if (HandlerCommon.GetWorkValue(args, 0) == 2)
            {
                // Doubles the power only once slot 0 is 2, that is, on an Electric move after a
                // different move has started. A non-Electric follow-up gets no boost.
                HandlerCommon.MulEventVar(args, EventVarLabel.WazaPowerRatio, Fx32.FromFloat(2.0f));
            }
        }

        // ワザ開始検出
        private static void Handler_Juden_WazaStart(EventHandlerArgs args, uint pokeID)
        {
            // 自分以外反応しない
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID) { return; }


            // 充電ワザ自身は無視する
            if (HandlerCommon.GetEventVar(args, EventVarLabel.WazaId) == HandlerCommon.GetSubID(args)) { return; }


            // 何かワザを使った
            HandlerCommon.SetWorkValue(args, 0, 2);
        }

        // ワザ終了
        private static void Handler_Juden_WazaEnd(EventHandlerArgs args, uint pokeID)
        {
            // 自分以外反応しない
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != pokeID) { return; }

            // ワザ使用していない
            if (HandlerCommon.GetWorkValue(args, 0) != 2) { return; }

            // Runs at the end of the first move after the charge, whatever its type. Clearing the
            // flag and removing this factor limits the boost to that one move. At the charge
            // move's own end, slot 0 is still 1, so this handler is skipped.
            var section = new FromEventResetContFlagDescription() { PokeID = (byte)pokeID, Flag  = ContFlag.Juden };
            HandlerCommon.ResetContFlag(args, section);
            HandlerCommon.RemoveFactor(args);
        }

        private static EventHandlerTable[] ADD_HorobiNoUta() {
            return new EventHandlerTable[] {
             new EventHandlerTable
             {
                 EventId = EventID.WazaExecuteEffective,     Handler = Handler_HorobiNoUta_Exe,
             },
            };
        }
        // ほろびのうた
        private static void Handler_HorobiNoUta_Exe(EventHandlerArgs args, uint pokeID)
        {
            // 自分以外反応しない
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != pokeID) { return; }


            // Only a standard message is shown here; no other effect is applied in this handler.
            var section = new FromEventMessageDescription();
            section.Message.Setup(BattleStringType.Std, 709);
            HandlerCommon.Message(args, section);
        }

        private static EventHandlerTable[] ADD_YadorigiNoTane() {
            return new EventHandlerTable[] {
             new EventHandlerTable
             {
                 EventId = EventID.WazasickParam,            Handler = Handler_YadorigiNoTane_Param,
             },
            };
        }
        // やどりぎのたね
        private static void Handler_YadorigiNoTane_Param(EventHandlerArgs args, uint pokeID)
        {
            // 自分以外反応しない
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID) { return; }

            // The user's current front position is stored with the condition.
            var pos = HandlerCommon.GetExistFrontPokePos(args, pokeID);


            // 状態異常の継続パラメータに使用者の位置を設定
            var SickContAdrs = HandlerCommon.GetWorkObject <SickCont[]>(args, EventVarLabel.SickContAdrs);
            // A null or empty array leaves the condition parameters unchanged.
            if (SickContAdrs != null && SickContAdrs.Length > 0)
            {
                // Only element 0 is written, using the user's ID and position.
                SickContAdrs[0] = SickCont.MakePermanentParam(pokeID, (byte)pos);
            }
        }

        private static EventHandlerTable[] ADD_NekoNiKoban() {
            return new EventHandlerTable[] {
             new EventHandlerTable
             {
                 EventId = EventID.WazaDmgDetermine,        Handler = Handler_NekoNiKoban,
             },
            };
        }
        // ねこにこばん
        private static void Handler_NekoNiKoban(EventHandlerArgs args, uint pokeID)
        {
            // 自分以外反応しない
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID) { return; }

            var param = HandlerCommon.GetUnitParam(args, pokeID);

            var level = param.GetLevel();
            // Money equals the user's level times 5; for example, level 50 gives 250.
            var money = level * 5;

            // The message is shown only when AddBonusMoney returns true.
            if (HandlerCommon.AddBonusMoney(args, money))
            {
                var section = new FromEventMessageDescription();
                section.Message.Setup(BattleStringType.Std, 710);
                HandlerCommon.Message(args, section);
            }
        }

        private static EventHandlerTable[] ADD_AquaRing() {
            return new EventHandlerTable[] {
            new EventHandlerTable
            {
                EventId    = EventID.UncategorizeWaza,  Handler = Handler_AquaRing,
            },
            };
        }
        // アクアリング
        private static void Handler_AquaRing(EventHandlerArgs args, uint pokeID)
        {
            // 自分以外反応しない
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID) { return; }

            var up = HandlerCommon.GetUnitParam(args, pokeID);

            // If the condition is already present, nothing is done and IsSuccess stays unset.
            if (up.CheckSick(WazaSick.AquaRing))
            {
                // すでに状態異常にかかっている
            }
            else
            {
                // 状態異常にかかる
                var addSickSection = new AddSickDescription() { SickID        = WazaSick.AquaRing
                                                               , SickCont = SickCont.MakePermanent(pokeID)
                                                               , PokeID       = (byte)pokeID
                                                               , TargetPokeID = (byte)pokeID
                                                               };

                // The special message, with the user as its argument, is attached to the status
                // request.
                addSickSection.SpecialMessage.Setup(BattleStringType.Set, 711);
                addSickSection.SpecialMessage.AddArg((int)pokeID);
                var result = HandlerCommon.AddSick(args, addSickSection);
                // Success is reported only when AddSick returns true.
                if (result == true) { HandlerCommon.RewriteEventVar(args, EventVarLabel.IsSuccess, true); }
            }
        }
    }
}
