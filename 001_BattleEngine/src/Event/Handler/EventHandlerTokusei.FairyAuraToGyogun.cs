/*
 * Registers battle-event handlers for a group of abilities. Each ADD_ method builds a table that
 * maps event IDs to static handlers and returns it with its length. Most handlers first check that
 * the event concerns their owner, as attacker, defender or subject ID, and then read or rewrite
 * event variables such as power ratios, move type, priority, hit count and flags. Per-factor work
 * slots (GetWorkValue/SetWorkValue) carry state between the events of a single ability and are
 * cleared by later events. The Fairy-aura handler reads the AuraBreakFlag that the aura-break
 * handler writes.
 */
using System;
using BattleEngine.Action;
using BattleEngine.Core.Math;
using BattleEngine.Core.Types;
using BattleEngine.Daldedor.Unit;
using BattleEngine.Section;
using static BattleEngine.Event.Handler.HandlerCommon;

namespace BattleEngine.Event.Handler
{
    /// <summary>
    /// ポケモンの特性のイベントハンドラ
    /// </summary>
    public static partial class EventHandlerTokusei
    {
        //==============================================================
        // フェアリーオーラ
        //==============================================================
        private static (EventHandlerTable[] handlers, uint count) ADD_FairyAura()
        {
            // MemberIn and ChangeTokuseiAfter share one handler, so the entry message is shown
            // both when the owner enters and after it gains the ability through an ability change.
            var handlers = new EventHandlerTable[]
            {
                new() { EventId = EventID.MemberIn, Handler = Handler_FairyAura_MemberIn },
                new() { EventId = EventID.ChangeTokuseiAfter, Handler = Handler_FairyAura_MemberIn },
                new() { EventId = EventID.WazaPower, Handler = Handler_FairyAura },
            };
            // The count is the array length cast to uint, so callers get the table and its size
            // together.
            return (handlers, (uint)handlers.Length);
        }

        private static void Handler_FairyAura_MemberIn(EventHandlerArgs args, uint pokeID)
        {
            Common_MemberInTokMessage(args, pokeID, 0);
        }

        private static void Handler_FairyAura(EventHandlerArgs args, uint pokeID)
        {
            // Moves that are not Fairy-type leave the power untouched. There is no attacker check,
            // so this applies to every Fairy-type move while the ability is registered, whoever
            // uses it.
            if (GetEventVar_WAZA_TYPE(args) != PokeType.Fairy) return;
            // The TokuseiFlag rewrite must succeed before any scaling happens. If RewriteEventVar
            // returns false, the handler exits without changing the power ratio.
            if (!RewriteEventVar(args, EventVarLabel.TokuseiFlag, true)) return;

            // When AuraBreakFlag is set the multiplier is 0.75 instead of 1.33. For example, a
            // ratio of 1.0 becomes 1.33 normally, or 0.75 with the flag set.
            Fx32 ratio = GetEventVar(args, EventVarLabel.AuraBreakFlag) != 0 ? Fx32.FromDouble(0.75) : Fx32.FromDouble(1.33);
            // MulEventVar multiplies the current ratio rather than replacing it, so this stacks
            // with other boosts. For example, an existing 1.5 becomes about 1.995.
            _ = MulEventVar(args, EventVarLabel.WazaPowerRatio, ratio);
        }

        //==============================================================
        // オーラブレイク
        //==============================================================
        private static (EventHandlerTable[] handlers, uint count) ADD_AuraBreak()
        {
            var handlers = new EventHandlerTable[]
            {
                new() { EventId = EventID.MemberIn, Handler = Handler_AuraBreak_MemberIn },
                new() { EventId = EventID.ChangeTokuseiAfter, Handler = Handler_AuraBreak_MemberIn },
                new() { EventId = EventID.WazaPowerBase, Handler = Handler_AuraBreak },
            };
            return (handlers, (uint)handlers.Length);
        }

        private static void Handler_AuraBreak_MemberIn(EventHandlerArgs args, uint pokeID)
        {
            Common_MemberInTokMessage(args, pokeID, 0);
        }

        private static void Handler_AuraBreak(EventHandlerArgs args, uint pokeID)
        {
            // Sets AuraBreakFlag on every WazaPowerBase event it receives, with no check of
            // attacker or defender. Handler_FairyAura reads this flag to pick 0.75 instead of
            // 1.33.
            _ = RewriteEventVar(args, EventVarLabel.AuraBreakFlag, true);
        }

        //==============================================================
        // がんじょうアゴ
        //==============================================================
        private static (EventHandlerTable[] handlers, uint count) ADD_GanjouAgo()
        {
            var handlers = new EventHandlerTable[]
            {
                new() { EventId = EventID.WazaPower, Handler = Handler_GanjouAgo },
            };
            return (handlers, (uint)handlers.Length);
        }

        private static void Handler_GanjouAgo(EventHandlerArgs args, uint pokeID)
        {
            // Acts only when the owner is the attacker.
            if ((uint)GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID) return;
            WazaNo wazaNo = (WazaNo)GetEventVar(args, EventVarLabel.WazaId);

            // The battle calc's IsAgoBoostWaza lookup decides eligibility. A qualifying move's
            // power ratio is multiplied by 1.5, for example 1.0 to 1.5.
            if (GetBattleCalc(args).IsAgoBoostWaza(wazaNo))
            {
                _ = MulEventVar(args, EventVarLabel.WazaPowerRatio, Fx32.FromDouble(1.5));
            }
        }

        //==============================================================
        // ごりむちゅう
        //==============================================================
        private static (EventHandlerTable[] handlers, uint count) ADD_Gorimuchu()
        {
            // Work slot 0 records that this ability put the owner under the Kodawari state.
            // TokuseiDisable and ChangeTokuseiBefore share the change handler, so losing the
            // ability clears both the slot and the state.
            var handlers = new EventHandlerTable[]
            {
                new() { EventId = EventID.WazaCallDecide, Handler = Handler_Gorimuchu_Waza },
                new() { EventId = EventID.AttackerPower, Handler = Handler_Gorimuchu_Power },
                new() { EventId = EventID.ChangeTokuseiBefore, Handler = Handler_Gorimuchu_Change },
                new() { EventId = EventID.CheckKodawariFactor, Handler = Handler_Gorimuchu_Check },
                new() { EventId = EventID.TokuseiDisable, Handler = Handler_Gorimuchu_Change }
            };
            return (handlers, (uint)handlers.Length);
        }

        private static void Handler_Gorimuchu_Waza(EventHandlerArgs args, uint pokeID)
        {
            // Acts only when the owner is the attacker of the chosen move.
            if ((uint)GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID) return;
            WazaNo wazaNo = (WazaNo)GetEventVar(args, EventVarLabel.WazaId);

            // Slot 0 is set only if AddSick_Kodawari reports success. Handler_Gorimuchu_Check
            // depends on that slot.
            if (AddSick_Kodawari(args, (byte)pokeID, wazaNo))
            {
                SetWorkValue(args, 0, 1);
            }
        }

        private static void Handler_Gorimuchu_Power(EventHandlerArgs args, uint pokeID)
        {
            if ((uint)GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID) return;

            // Only damage of type Physic is boosted. Ratio is multiplied by 1.5 at the
            // AttackerPower event, for example 1.0 to 1.5.
            if (GetEventVar_DAMAGE_TYPE(args) == WazaDamageType.Physic)
            {
                _ = MulEventVar(args, EventVarLabel.Ratio, Fx32.FromDouble(1.5));
            }
        }

        private static void Handler_Gorimuchu_Change(EventHandlerArgs args, uint pokeID)
        {
            // Filters on PokeId, the subject of the ability change or disable, not on the
            // attacker.
            if ((uint)GetEventVar(args, EventVarLabel.PokeId) != pokeID) return;
            // Slot 0 is cleared before curing, so the check handler stops rewriting
            // KodawariEnableFlag for the owner.
            SetWorkValue(args, 0, 0);

            // Targets only the owner, one target whose ID is the owner's. The standard cure
            // message is suppressed.
            CureSickDescription desc = new()
            {
                PokeID = (byte)pokeID,
                TargetPokeCount = 1,
                TargetPokeID = [(byte)pokeID],
                Sick = WazaSickExtended.Kodawari,
                IsStandardMessageDisable = true
            };
            CureSick(args, desc);
        }

        private static void Handler_Gorimuchu_Check(EventHandlerArgs args, uint pokeID)
        {
            if ((uint)GetEventVar(args, EventVarLabel.PokeId) != pokeID) return;
            // While slot 0 shows that this ability applied Kodawari, KodawariEnableFlag is
            // rewritten to false for the owner. When slot 0 is zero, the flag keeps its value.
            if (GetWorkValue(args, 0) != 0)
            {
                _ = RewriteEventVar(args, EventVarLabel.KodawariEnableFlag, false);
            }
        }

        //==============================================================
        // ファーコート
        //==============================================================
        private static (EventHandlerTable[] handlers, uint count) ADD_FurCoat()
        {
            var handlers = new EventHandlerTable[]
            {
                new() { EventId = EventID.DefenderGuard, Handler = Handler_FurCoat },
            };
            return (handlers, (uint)handlers.Length);
        }

        private static void Handler_FurCoat(EventHandlerArgs args, uint pokeID)
        {
            // Acts only when the owner is the defender.
            if ((uint)GetEventVar(args, EventVarLabel.PokeIdDef) != pokeID) return;

            // Only when the DamageType event variable equals 1 is Ratio doubled, for example 1.0
            // to 2.0.
            if ((byte)GetEventVar(args, EventVarLabel.DamageType) == 1)
            {
                _ = MulEventVar(args, EventVarLabel.Ratio, Fx32.FromDouble(2.0));
            }
        }

        //==============================================================
        // くさのけがわ
        //==============================================================
        private static (EventHandlerTable[] handlers, uint count) ADD_KusaNoKegawa()
        {
            var handlers = new EventHandlerTable[]
            {
                new() { EventId = EventID.DefenderGuard, Handler = Handler_KusaNoKegawa },
            };
            return (handlers, (uint)handlers.Length);
        }

        private static void Handler_KusaNoKegawa(EventHandlerArgs args, uint pokeID)
        {
            // Acts only when the owner is the defender.
            if ((uint)GetEventVar(args, EventVarLabel.PokeIdDef) != pokeID) return;

            int damageType = GetEventVar(args, EventVarLabel.DamageType);
            // Uses the same DamageType value 1 gate as Handler_FurCoat. Any other value returns
            // before the ground check.
            if ((byte)damageType != 1) return;

            // The 1.5 guard multiplier applies only while the ground is Grassy. For example, a
            // Ratio of 1.0 becomes 1.5.
            if (GetGround(args) == BattleGround.Grassy)
            {
                _ = MulEventVar(args, EventVarLabel.Ratio, Fx32.FromDouble(1.5));
            }
        }

        //==============================================================
        // ぬめぬめ
        //==============================================================
        private static (EventHandlerTable[] handlers, uint count) ADD_NumeNume()
        {
            var handlers = new EventHandlerTable[]
            {
                new() { EventId = EventID.WazaDmgReaction, Handler = Handler_NumeNume },
            };
            return (handlers, (uint)handlers.Length);
        }

        private static void Handler_NumeNume(EventHandlerArgs args, uint pokeID)
        {
            // Checked before anything else. When CheckShowDown reports true, the handler does
            // nothing.
            if (CheckShowDown(args)) return;

            // All three must hold: the owner is the defender, no Migawari flag is set, and the
            // move has its touch flag.
            if ((uint)GetEventVar(args, EventVarLabel.PokeIdDef) != pokeID ||
                GetEventVar(args, EventVarLabel.MigawariFlag) != 0 ||
                GetEventVar(args, EventVarLabel.WazaTouchFlag) == 0)
            {
                return;
            }

            uint pokeIDAtk = (uint)GetEventVar(args, EventVarLabel.PokeIdAtk);
            BattleUnit pokeAtk = GetUnitParam(args, pokeIDAtk);
            // A dead attacker gets no speed drop.
            if (pokeAtk.IsDead()) return;

            // Lowers the attacker's Speed by one stage with cause Gooey. PokeID is the owner, as
            // the source, and the single target is filled in below.
            FromEventRankEffectDescription desc = new()
            {
                PokeID = (byte)pokeID,
                Cause = RankEffectCause.Gooey,
                RankType = WazaRankEffect.Speed,
                RankVolume = -1,
                TargetPokeCount = 1,
                IsDisplayTokuseiWindow = true,
                IsMigawariThrew = true,
                IsSpFailMessageDisplay = true
            };
            // TargetPokeID is set by index after construction, and TargetPokeCount 1 means only
            // entry 0 is used.
            desc.TargetPokeID[0] = (byte)pokeIDAtk;

            RankEffect(args, desc);
        }

        //==============================================================
        // かたいつめ
        //==============================================================
        private static (EventHandlerTable[] handlers, uint count) ADD_KataiTume()
        {
            var handlers = new EventHandlerTable[]
            {
                new() { EventId = EventID.WazaPower, Handler = Handler_KataiTume },
            };
            return (handlers, (uint)handlers.Length);
        }

        private static void Handler_KataiTume(EventHandlerArgs args, uint pokeID)
        {
            // Both gates are needed: the owner is the attacker and the move has the touch flag.
            // Power ratio is multiplied by 1.3, for example 1.0 to 1.3.
            if ((uint)GetEventVar(args, EventVarLabel.PokeIdAtk) == pokeID &&
                GetEventVar(args, EventVarLabel.WazaTouchFlag) != 0)
            {
                _ = MulEventVar(args, EventVarLabel.WazaPowerRatio, Fx32.FromDouble(1.3));
            }
        }


        //==============================================================
        // スカイスキン / フェアリースキン / フリーズスキン 共通ヘルパー
        //==============================================================
        private static void Common_Skin_ChangeType(EventHandlerArgs args, uint pokeID, PokeType type)
        {
            // Slot 0 is reset at the start of every WazaParam event, so an earlier move's result
            // does not carry over. It becomes 1 only when this call's type rewrite succeeds.
            SetWorkValue(args, 0, 0);
            // Filters on PokeId, not PokeIdAtk. Only moves whose current type is Normal are
            // changed.
            if ((uint)GetEventVar(args, EventVarLabel.PokeId) == pokeID &&
                GetEventVar_WAZA_TYPE(args) == PokeType.Normal)
            {
                // Writes the new type as a byte. A failed rewrite leaves slot 0 at 0.
                bool success = RewriteEventVar(args, EventVarLabel.WazaType, (byte)type);
                SetWorkValue(args, 0, success ? 1 : 0);
            }
        }

        /// <summary>
        /// Registered on DamageprocEnd by all three skin abilities, so the type-change record in
        /// slot 0 is cleared after each damage process.
        /// </summary>
        private static void Handler_SkinEndCommon(EventHandlerArgs args, uint pokeID)
        {
            SetWorkValue(args, 0, 0);
        }

        //==============================================================
        // スカイスキン
        //==============================================================
        private static (EventHandlerTable[] handlers, uint count) ADD_SkySkin()
        {
            // Each skin table has the same three events: a type change at WazaParam, a power step
            // at WazaPower and a reset at DamageprocEnd. The three skins differ only in the target
            // type: Flying, Fairy or Ice.
            var handlers = new EventHandlerTable[]
            {
                new() { EventId = EventID.WazaParam, Handler = Handler_SkySkin },
                new() { EventId = EventID.WazaPower, Handler = Handler_SkySkin_Pow },
                new() { EventId = EventID.DamageprocEnd, Handler = Handler_SkinEndCommon },
            };
            return (handlers, (uint)handlers.Length);
        }

        private static void Handler_SkySkin(EventHandlerArgs args, uint pokeID)
        {
            Common_Skin_ChangeType(args, pokeID, PokeType.Flying);
        }

        private static void Handler_SkySkin_Pow(EventHandlerArgs args, uint pokeID)
        {
            Common_Skin_WazaPow(args, pokeID, PokeType.Flying);
        }

        //==============================================================
        // フェアリースキン
        //==============================================================
        private static (EventHandlerTable[] handlers, uint count) ADD_FairySkin()
        {
            var handlers = new EventHandlerTable[]
            {
                new() { EventId = EventID.WazaParam, Handler = Handler_FairySkin },
                new() { EventId = EventID.WazaPower, Handler = Handler_FairySkin_Pow },
                new() { EventId = EventID.DamageprocEnd, Handler = Handler_SkinEndCommon },
            };
            return (handlers, (uint)handlers.Length);
        }

        private static void Handler_FairySkin(EventHandlerArgs args, uint pokeID)
        {
            Common_Skin_ChangeType(args, pokeID, PokeType.Fairy);
        }

        private static void Handler_FairySkin_Pow(EventHandlerArgs args, uint pokeID)
        {
            Common_Skin_WazaPow(args, pokeID, PokeType.Fairy);
        }

        //==============================================================
        // フリーズスキン
        //==============================================================
        private static (EventHandlerTable[] handlers, uint count) ADD_FreezSkin()
        {
            var handlers = new EventHandlerTable[]
            {
                new() { EventId = EventID.WazaParam, Handler = Handler_FreezSkin },
                new() { EventId = EventID.WazaPower, Handler = Handler_FreezSkin_Pow },
                new() { EventId = EventID.DamageprocEnd, Handler = Handler_SkinEndCommon },
            };
            return (handlers, (uint)handlers.Length);
        }

        private static void Handler_FreezSkin(EventHandlerArgs args, uint pokeID)
        {
            Common_Skin_ChangeType(args, pokeID, PokeType.Ice);
        }

        private static void Handler_FreezSkin_Pow(EventHandlerArgs args, uint pokeID)
        {
            Common_Skin_WazaPow(args, pokeID, PokeType.Ice);
        }

        //==============================================================
        // メガランチャー
        //==============================================================
        private static (EventHandlerTable[] handlers, uint count) ADD_MegaLauncher()
        {
            var handlers = new EventHandlerTable[]
            {
                new() { EventId = EventID.WazaPower, Handler = Handler_MegaLauncher_Pow },
                new() { EventId = EventID.RecoverHpRatio, Handler = Handler_MegaLauncher_Recover },
            };
            return (handlers, (uint)handlers.Length);
        }

        private static void Handler_MegaLauncher_Pow(EventHandlerArgs args, uint pokeID)
        {
            // Acts only when the owner is the attacker.
            if ((uint)GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID) return;
            WazaNo wazaNo = (WazaNo)GetEventVar(args, EventVarLabel.WazaId);

            // Exactly six moves get the 1.5 multiplier. Any other move falls through the switch
            // unchanged.
            switch (wazaNo)
            {
                case WazaNo.Mizunohadou:
                case WazaNo.Akunohadou:
                case WazaNo.Ryuunohadou:
                case WazaNo.Hadoudan:
                case WazaNo.Kongennohadou:
                case WazaNo.Daitinohadou:
                    _ = MulEventVar(args, EventVarLabel.WazaPowerRatio, Fx32.FromDouble(1.5));
                    break;
            }
        }

        private static void Handler_MegaLauncher_Recover(EventHandlerArgs args, uint pokeID)
        {
            // Acts only when the owner is the user of the move.
            if ((uint)GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID) return;
            WazaNo wazaNo = (WazaNo)GetEventVar(args, EventVarLabel.WazaId);

            if (wazaNo == WazaNo.Iyasinohadou)
            {
                // Overwrites the recovery ratio instead of multiplying it, and writes the raw
                // fixed-point integer of 0.75, because the RecoverRatioRaw label stores Fx32 raw
                // values.
                _ = RewriteEventVar(args, EventVarLabel.RecoverRatioRaw, Fx32.FromDouble(0.75).Raw);
            }
        }

        //==============================================================
        // はやてのつばさ
        //==============================================================
        private static (EventHandlerTable[] handlers, uint count) ADD_HayateNoTsubasa()
        {
            var handlers = new EventHandlerTable[]
            {
                new() { EventId = EventID.GetWazaPri, Handler = Handler_HayateNoTsubasa },
            };
            return (handlers, (uint)handlers.Length);
        }

        private static void Handler_HayateNoTsubasa(EventHandlerArgs args, uint pokeID)
        {
            // Three gates in order: the owner is the attacker, its HP is full, and the move's
            // current type is Flying.
            if ((uint)GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID) return;

            BattleUnit unit = GetUnitParam(args, pokeID);
            if (!unit.IsHPFull()) return;
            if (GetEventVar_WAZA_TYPE(args) != PokeType.Flying) return;

            int priority = GetEventVar(args, EventVarLabel.WazaPri);
            // Adds one to the existing priority, so a priority of 0 becomes 1 and a priority of 1
            // becomes 2.
            _ = RewriteEventVar(args, EventVarLabel.WazaPri, priority + 1);
        }

        //==============================================================
        // クイックドロウ
        //==============================================================
        private static (EventHandlerTable[] handlers, uint count) ADD_QuickDraw()
        {
            var handlers = new EventHandlerTable[]
            {
                new() { EventId = EventID.CheckSpPriority, Handler = Handler_QuickDraw_SpPriorityCheck },
                new() { EventId = EventID.TurncheckDone, Handler = Handler_QuickDraw_TurnCheckDone },
            };
            return (handlers, (uint)handlers.Length);
        }

        /// <summary>
        /// Work slots: 0 means the per-turn roll has been made, 1 holds that roll's result, and 2
        /// means the message has been shown. All three are cleared at TurncheckDone.
        /// </summary>
        private static void Handler_QuickDraw_SpPriorityCheck(EventHandlerArgs args, uint pokeID)
        {
            // Acts only when SpPriority currently equals 1, and then only for the owner.
            if (GetEventVar(args, EventVarLabel.SpPriority) != 1) return;
            if ((uint)GetEventVar(args, EventVarLabel.PokeId) != pokeID) return;

            PokeActionContainer container = (PokeActionContainer)args.PokeActionContainer!;
            // No roll once every action of the owner this turn is done.
            if (container.IsAllActDoneByPokeId((byte)pokeID)) return;

            WazaNo wazaNo = (WazaNo)GetEventVar(args, EventVarLabel.WazaId);
            // Moves whose damage type is None never trigger it.
            if (GetBattleCalc(args).GetWazaDamageType(wazaNo) == WazaDamageType.None) return;

            // The 30 roll is made only once per turn. Repeated SpPriority checks in the same turn
            // reuse the result stored in slot 1, so they agree with each other.
            if (GetWorkValue(args, 0) == 0)
            {
                bool isOccured = GetBattleCalc(args).IsOccurPer(30);
                SetWorkValue(args, 1, isOccured ? 1 : 0);
                SetWorkValue(args, 0, 1);
            }

            if (GetWorkValue(args, 1) == 0) return;
            // SpPriority is raised from 1 to 2. If the rewrite fails, no message is shown.
            if (!RewriteEventVar(args, EventVarLabel.SpPriority, 2)) return;

            // Slot 2 limits the ability message to once per turn, even when this check runs
            // several times.
            if (GetWorkValue(args, 2) == 0)
            {
                FromEventMessageDescription desc = new()
                {
                    PokeID = (byte)pokeID,
                    IsDisplayTokuseiWindow = true
                };
                desc.Message.Setup(BattleStringType.Set, 0);
                desc.Message.AddArg((int)pokeID);
                desc.Message.AddArg(GetSubID(args));
                Message(args, desc);

                SetWorkValue(args, 2, 1);
            }
        }

        private static void Handler_QuickDraw_TurnCheckDone(EventHandlerArgs args, uint pokeID)
        {
            if ((uint)GetEventVar(args, EventVarLabel.PokeId) != pokeID) return;
            // Clearing all three slots when the owner's turn check is done lets the next turn roll
            // again and show the message again.
            SetWorkValue(args, 0, 0);
            SetWorkValue(args, 1, 0);
            SetWorkValue(args, 2, 0);
        }

        //==============================================================
        // ぼうだん
        //==============================================================
        private static (EventHandlerTable[] handlers, uint count) ADD_Boudan()
        {
            var handlers = new EventHandlerTable[]
            {
                new() { EventId = EventID.NoeffectCheckL2, Handler = Handler_Boudan },
            };
            return (handlers, (uint)handlers.Length);
        }

        private static void Handler_Boudan(EventHandlerArgs args, uint pokeID)
        {
            // Acts only when the owner is the defender.
            if ((uint)GetEventVar(args, EventVarLabel.PokeIdDef) != pokeID) return;
            WazaNo wazaNo = (WazaNo)GetEventVar(args, EventVarLabel.WazaId);

            // Only moves in the battle calc's IsBoudanWaza set are blocked.
            if (!GetBattleCalc(args).IsBoudanWaza(wazaNo)) return;
            // If the BoudanFlag rewrite fails, the move is not blocked and no window or message
            // appears.
            if (!RewriteEventVar(args, EventVarLabel.BoudanFlag, true)) return;

            // The message is shown between the ability window opening and closing. NoeffectFlag is
            // set only after the window closes.
            TokuseiWindow_In(args, pokeID);

            FromEventMessageDescription desc = new() { PokeID = (byte)pokeID };
            desc.Message.Setup(BattleStringType.Set, 0);
            desc.Message.AddArg((int)pokeID);
            Message(args, desc);

            TokuseiWindow_Out(args, pokeID);
            _ = RewriteEventVar(args, EventVarLabel.NoeffectFlag, true);
        }

        //==============================================================
        // おやこあい
        //==============================================================
        private static (EventHandlerTable[] handlers, uint count) ADD_OyakoAi()
        {
            var handlers = new EventHandlerTable[]
            {
                new() { EventId = EventID.WazaHitCount, Handler = Handler_OyakoAi },
            };
            return (handlers, (uint)handlers.Length);
        }

        private static void Handler_OyakoAi(EventHandlerArgs args, uint pokeID)
        {
            // Acts only when the owner is the attacker.
            if ((uint)GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID) return;
            // Only moves with a maximum hit count of 1 that are not delayed attacks qualify.
            // Multi-hit and delayed moves are left alone.
            if (GetEventVar(args, EventVarLabel.HitcountMax) != 1 ||
                GetEventVar(args, EventVarLabel.DelayAttackFlag) != 0) return;

            WazaNo wazaNo = (WazaNo)GetEventVar(args, EventVarLabel.WazaId);
            IBattleTableProvider calc = GetBattleCalc(args);
            // Moves in the IsOyakoaiOmitWaza list, and those for which IsTame is true, are
            // excluded.
            if (calc.IsOyakoaiOmitWaza(wazaNo) || calc.IsTame(wazaNo)) return;

            // Raises the maximum hit count from 1 to 2.
            _ = RewriteEventVar(args, EventVarLabel.HitcountMax, 2);
        }

        //==============================================================
        // マジシャン
        //==============================================================
        private static (EventHandlerTable[] handlers, uint count) ADD_Magician()
        {
            var handlers = new EventHandlerTable[]
            {
                new() { EventId = EventID.DamageprocStart, Handler = Handler_Magician_Start },
                new() { EventId = EventID.DamageprocEndHitReal, Handler = Handler_Magician },
            };
            return (handlers, (uint)handlers.Length);
        }

        private static void Handler_Magician_Start(EventHandlerArgs args, uint pokeID)
        {
            // Delegates to Dorobou_Start at DamageprocStart. Handler_Magician later checks
            // Dorobou_CheckEnable at the end of a real hit.
            Dorobou_Start(args, pokeID);
        }

        private static void Handler_Magician(EventHandlerArgs args, uint pokeID)
        {
            // Acts only for the owner's own moves, and only when Dorobou_CheckEnable allows it.
            if ((uint)GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID) return;
            if (!Dorobou_CheckEnable(args, pokeID)) return;
            // Delayed attacks skip the steal, and also skip ClearWork.
            if (GetEventVar(args, EventVarLabel.DelayAttackFlag) == 0)
            {
                // The buffer holds six IDs. A TargetPokeCnt above 6 would index past the span and
                // throw.
                Span<byte> targets = stackalloc byte[6];
                int count = GetEventVar(args, EventVarLabel.TargetPokeCnt);
                // Target IDs are read from consecutive labels starting at PokeIdTarget1, so the
                // enum values must be contiguous.
                int baseLabel = (int)EventVarLabel.PokeIdTarget1;

                for (int i = 0; i < count; i++)
                {
                    targets[i] = (byte)GetEventVar(args, (EventVarLabel)(baseLabel + i));
                }

                // Targets are sorted by agility before any attempt, so the order of tries follows
                // speed.
                SortTargetsByAgility(args, targets, count, pokeID, true);

                // Stops at the first successful swap, so at most one item is taken per move.
                // Targets without an item, or that cannot be stolen from, are skipped.
                for (int i = 0; i < count; i++)
                {
                    if (Magician_SwapItem(args, pokeID, targets[i]))
                    {
                        break;
                    }
                }

                // Clears this factor's work after every non-delayed attempt, whether or not a swap
                // happened. MyFactor is assumed non-null here.
                args.MyFactor!.ClearWork();
            }
        }

        private static bool Magician_SwapItem(EventHandlerArgs args, uint pokeID, byte targetPokeID)
        {
            BattleUnit targetPoke = GetUnitParam(args, targetPokeID);
            ushort targetItem = targetPoke.GetItem();
            // An item value of 0 means no item, so this target is skipped.
            if (targetItem == 0) return false;

            // When CheckCantStealPoke reports true for this pair, this target is skipped and the
            // next one is tried.
            if (CheckCantStealPoke(args, (byte)pokeID, targetPokeID)) return false;

            // Message arguments are the user, the target and the stolen item, in that order.
            FromEventSwapItemDescription desc = new()
            {
                UserPokeID = (byte)pokeID,
                TargetPokeID = targetPokeID,
                IsDisplayTokuseiWindow = true,
                IsIncRecordCount_StealItemFromWildPoke = true
            };
            desc.SuccessMessage1.Setup(BattleStringType.Set, 0);
            desc.SuccessMessage1.AddArg((int)pokeID);
            desc.SuccessMessage1.AddArg(targetPokeID);
            desc.SuccessMessage1.AddArg(targetItem);

            SwapItem(args, desc);
            return true;
        }

        //==============================================================
        // きょうせい
        //==============================================================
        private static (EventHandlerTable[] handlers, uint count) ADD_Kyousei()
        {
            // Slot 0 is the inside-a-move-sequence flag and slot 1 is the pending partner ID. Item
            // equips during a sequence are deferred and handed off at WazaseqEnd, while equips
            // outside a sequence are handed off at once.
            var handlers = new EventHandlerTable[]
            {
                new() { EventId = EventID.WazaseqStart, Handler = Handler_Kyousei_WazaSeqStart },
                new() { EventId = EventID.WazaseqEnd, Handler = Handler_Kyousei_WazaSeqEnd },
                new() { EventId = EventID.AfterItemequip, Handler = Handler_Kyousei },
            };
            return (handlers, (uint)handlers.Length);
        }

        private static void Handler_Kyousei_WazaSeqStart(EventHandlerArgs args, uint pokeID)
        {
            // Starts a sequence and clears any pending partner left from before.
            SetWorkValue(args, 0, 1);
            SetWorkValue(args, 1, 0);
        }

        private static void Handler_Kyousei_WazaSeqEnd(EventHandlerArgs args, uint pokeID)
        {
            // Outside a sequence there is nothing to flush.
            if (GetWorkValue(args, 0) == 0) return;

            byte pokeIDPartner = (byte)GetWorkValue(args, 1);
            // A partner ID of 0 means nothing is pending.
            if (pokeIDPartner != 0)
            {
                Kyousei_CommonProc(args, pokeID, pokeIDPartner);
                SetWorkValue(args, 1, 0);
            }
            SetWorkValue(args, 0, 0);
        }

        private static void Handler_Kyousei(EventHandlerArgs args, uint pokeID)
        {
            // PokeId is the Pokémon whose item slot just changed. Only friends of the owner are
            // considered.
            uint pokeIDSwapped = (uint)GetEventVar(args, EventVarLabel.PokeId);
            if (!IsFriendPokeID(args, pokeID, pokeIDSwapped)) return;

            BattleUnit pokeMaster = GetUnitParam(args, pokeID);
            BattleUnit pokeSwapped = GetUnitParam(args, pokeIDSwapped);

            // Hands off only when the owner holds an item, the friend holds none, and the owner is
            // not in the middle of Nagetsukeru. Any other combination returns.
            if (pokeMaster.GetItem() != 0 && pokeSwapped.GetItem() == 0 &&
                !pokeMaster.TURNFLAG_Get(TurnFlag.NagetsukeruUsing))
            {
                // If the owner has ReserveItemSpend set for this turn, its item is kept.
                if (pokeMaster.TURNFLAG_Get(TurnFlag.ReserveItemSpend))
                {
                    return;
                }
            }
            else return;

            // During a move sequence only the partner is recorded, and the swap runs at
            // WazaseqEnd. Otherwise it runs immediately.
            if (GetWorkValue(args, 0) != 0)
            {
                SetWorkValue(args, 1, (int)pokeIDSwapped);
            }
            else
            {
                Kyousei_CommonProc(args, pokeID, pokeIDSwapped);
            }
        }

        private static void Kyousei_CommonProc(EventHandlerArgs args, uint pokeID, uint targetPokeID)
        {
            BattleUnit pokeMaster = GetUnitParam(args, pokeID);
            BattleUnit pokeSwapped = GetUnitParam(args, targetPokeID);

            // Every condition is checked again because a deferred call can run later, after the
            // field or the items have changed. The partner must be a friend standing at a front
            // position.
            if (!IsFriendPokeID(args, pokeID, targetPokeID)) return;
            if (GetExistFrontPokePos(args, targetPokeID) == PokePosition.Null) return;

            ushort itemMaster = pokeMaster.GetItem();
            // Requires the owner to hold an item and the partner to hold none.
            if (itemMaster == 0 || pokeSwapped.GetItem() != 0) return;

            PokeParam? paramA = GetPokeParam(args, pokeID);
            // The swap is cancelled if the item cannot be separated from either Pokémon's dev
            // number. A null PokeParam skips that side's check.
            if (paramA is not null && CheckUnbreakablePokeItem(paramA.GetDevNo(), itemMaster)) return;

            PokeParam? paramB = GetPokeParam(args, targetPokeID);
            if (paramB is not null && CheckUnbreakablePokeItem(paramB.GetDevNo(), itemMaster)) return;

            FromEventSwapItemDescription swapDesc = new()
            {
                IsDisplayTokuseiWindow = true,
                UserPokeID = (byte)pokeID,
                TargetPokeID = (byte)targetPokeID
            };
            // Message arguments are the user, the item and the target, an order different from the
            // Magician message.
            swapDesc.SuccessMessage1.Setup(BattleStringType.Set, 0);
            swapDesc.SuccessMessage1.AddArg((int)pokeID);
            swapDesc.SuccessMessage1.AddArg(itemMaster);
            swapDesc.SuccessMessage1.AddArg((int)targetPokeID);

            SwapItem(args, swapDesc);
        }

        //==============================================================
        // ぎょぐん
        //==============================================================
        private static (EventHandlerTable[] handlers, uint count) ADD_Gyogun()
        {
            // MemberInEvo and TurncheckDone have their own handlers. TokuseiDisable and
            // ChangeTokuseiBefore share Handler_Gyogun_IekiFixed.
            var handlers = new EventHandlerTable[]
            {
                new() { EventId = EventID.MemberInEvo, Handler = Handler_Gyogun_MemberIn },
                new() { EventId = EventID.TurncheckDone, Handler = Handler_Gyogun_TurnCheckDone },
                new() { EventId = EventID.TokuseiDisable, Handler = Handler_Gyogun_IekiFixed },
                new() { EventId = EventID.ChangeTokuseiBefore, Handler = Handler_Gyogun_IekiFixed },
            };
            return (handlers, (uint)handlers.Length);
        }
    }
}
