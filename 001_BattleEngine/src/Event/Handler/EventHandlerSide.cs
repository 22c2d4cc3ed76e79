/*
 * Implements side-of-field effects as event handlers that the EventSystem runs for one side of the
 * battle: walls, Safeguard, Mist, Tailwind, entry hazards, the guard moves, and the rainbow,
 * sea-of-fire and swamp effects. Add looks up an effect's handler table through
 * GetEventHandlerTable and registers it once per side as a Side factor whose sub-ID is the effect,
 * saving the effect's SickCont in two work slots. Remove, Sleep, Wake and IsExist find that same
 * factor through GetEventFactor. Most handlers receive the owning side as mySide, check that the
 * daldedor involved belongs to it, then rewrite event variables, deal damage, add a condition or
 * stat drop, or queue messages and view effects. The Safeguard and Mist pairs pass a flag in work
 * slot 0 from a check event to a later failure event, so the check must run first.
 */
using BattleEngine.Action;
using BattleEngine.Core.Math;
using BattleEngine.Core.Types;
using BattleEngine.Field;
using BattleEngine.Daldedor.Status;
using BattleEngine.Daldedor.Unit;
using BattleEngine.Section;

// EventHandlerSide - サイド効果のイベントハンドラー
// リフレクター、ひかりのかべ、しんぴのベール等の壁効果、
// まきびし・どくびし・ステルスロック・ネバネバネット 等

namespace BattleEngine.Event.Handler
{
    /// <summary>サイド効果のイベントハンドラー</summary>
    public static class EventHandlerSide
    {
        // ============================================================
        // 定数
        // ============================================================

        private const byte WorkIdxSickContHigh = 6;
        /// <summary>
        /// Work-slot indices on the side factor where Add stores the high and low 32-bit halves of
        /// the effect's SickCont and GetSickCont reads them back; they are kept apart from slots 0
        /// and 1, which the Safeguard and Mist handlers use as per-factor flags.
        /// </summary>
        private const byte WorkIdxSickContLow = 5;

        // ============================================================
        // ハンドラーテーブル
        // ============================================================

        /// <summary>リフレクター</summary>
        private static readonly EventHandlerTable[] ReflectorHandlerTable =
        {
            new EventHandlerTable
            {
                // All three wall tables hook WazaDmgProc3. When Reflector and Aurora Veil sit on
                // the same side, both handlers see the same hit, and CommonWallEffect's per-type
                // flag lets only the first of them reduce it.
                EventId = EventID.WazaDmgProc3,
                Handler = Handler_Reflector
            }
        };

        /// <summary>ひかりのかべ</summary>
        private static readonly EventHandlerTable[] LightScreenHandlerTable =
        {
            new EventHandlerTable
            {
                EventId = EventID.WazaDmgProc3,
                Handler = Handler_LightScreen
            }
        };

        /// <summary>しんぴのベール</summary>
        private static readonly EventHandlerTable[] AuroraVeilHandlerTable =
        {
            new EventHandlerTable
            {
                EventId = EventID.WazaDmgProc3,
                Handler = Handler_AuroraVeil
            }
        };

        /// <summary>しんぴのまもり</summary>
        private static readonly EventHandlerTable[] SafeguardHandlerTable =
        {
            new EventHandlerTable
            {
                // Safeguard needs both entries: the check-fail handler marks that it blocked a
                // condition, and the failed handler, which runs afterwards, prints the message
                // only when that mark is set.
                EventId = EventID.AddsickCheckfail,
                Handler = Handler_Safeguard_CheckFail
            },
            new EventHandlerTable
            {
                EventId = EventID.AddsickFailed,
                Handler = Handler_Safeguard_FixFail
            }
        };

        /// <summary>しろいきり</summary>
        private static readonly EventHandlerTable[] MistHandlerTable =
        {
            new EventHandlerTable
            {
                // Uses the same two-step pattern as Safeguard, but on the rank-effect check and
                // failure events, so Mist's message is tied to a stat drop it actually stopped.
                EventId = EventID.RankeffLastCheck,
                Handler = Handler_Mist_CheckFail
            },
            new EventHandlerTable
            {
                EventId = EventID.RankeffFailed,
                Handler = Handler_Mist_FixFail
            }
        };

        /// <summary>おいかぜ</summary>
        private static readonly EventHandlerTable[] TailwindHandlerTable =
        {
            new EventHandlerTable
            {
                // Tailwind and the swamp both scale the speed ratio on CalcAgility. Since each one
                // multiplies Ratio, a side with both ends up at 2 × 0.25 = 0.5.
                EventId = EventID.CalcAgility,
                Handler = Handler_Tailwind
            }
        };

        /// <summary>おまじない</summary>
        private static readonly EventHandlerTable[] LuckyChantHandlerTable =
        {
            new EventHandlerTable
            {
                EventId = EventID.CriticalCheck,
                Handler = Handler_LuckyChant
            }
        };

        /// <summary>ステルスロック</summary>
        private static readonly EventHandlerTable[] StealthRockHandlerTable =
        {
            new EventHandlerTable
            {
                // All four entry hazards (Stealth Rock, Spikes, Toxic Spikes and Sticky Web) run
                // on MemberIn, and each handler filters for a daldedor entering the side that
                // holds the hazard.
                EventId = EventID.MemberIn,
                Handler = Handler_StealthRock
            }
        };

        /// <summary>ワイドガード</summary>
        private static readonly EventHandlerTable[] WideGuardHandlerTable =
        {
            new EventHandlerTable
            {
                EventId = EventID.NoeffectCheckSideeffGuard,
                Handler = Handler_WideGuard
            }
        };

        /// <summary>ファストガード（先制技）</summary>
        private static readonly EventHandlerTable[] QuickGuardHandlerTable =
        {
            new EventHandlerTable
            {
                // Quick Guard also answers FreefallStartGuard with the same handler, so its
                // attacker, priority and protect checks apply there as well.
                EventId = EventID.NoeffectCheckSideeffGuard,
                Handler = Handler_QuickGuard
            },
            new EventHandlerTable
            {
                EventId = EventID.FreefallStartGuard,
                Handler = Handler_QuickGuard
            }
        };

        /// <summary>たたみがえし</summary>
        private static readonly EventHandlerTable[] MatBlockHandlerTable =
        {
            new EventHandlerTable
            {
                // Mat Block hooks the protect-check event instead of the side-guard event the
                // other guards use, plus the free-fall start guard.
                EventId = EventID.NoeffectCheckMamoru,
                Handler = Handler_MatBlock
            },
            new EventHandlerTable
            {
                EventId = EventID.FreefallStartGuard,
                Handler = Handler_MatBlock
            }
        };

        /// <summary>トリックガード</summary>
        private static readonly EventHandlerTable[] CraftyShieldHandlerTable =
        {
            new EventHandlerTable
            {
                EventId = EventID.NoeffectCheckSideeffGuard,
                Handler = Handler_CraftyShield
            }
        };

        /// <summary>まきびし</summary>
        private static readonly EventHandlerTable[] SpikesHandlerTable =
        {
            new EventHandlerTable
            {
                EventId = EventID.MemberIn,
                Handler = Handler_Spikes
            }
        };

        /// <summary>どくびし</summary>
        private static readonly EventHandlerTable[] ToxicSpikesHandlerTable =
        {
            new EventHandlerTable
            {
                EventId = EventID.MemberIn,
                Handler = Handler_ToxicSpikes
            }
        };

        /// <summary>ネバネバネット</summary>
        private static readonly EventHandlerTable[] StickyWebHandlerTable =
        {
            new EventHandlerTable
            {
                EventId = EventID.MemberIn,
                Handler = Handler_StickyWeb
            }
        };

        /// <summary>スポットライト</summary>
        private static readonly EventHandlerTable[] SpotlightHandlerTable =
        {
            new EventHandlerTable
            {
                EventId = EventID.TemptTarget,
                Handler = Handler_Spotlight
            }
        };

        /// <summary>にじ</summary>
        private static readonly EventHandlerTable[] RainbowHandlerTable =
        {
            new EventHandlerTable { EventId = EventID.AddSick, Handler = Handler_Rainbow },
            new EventHandlerTable { EventId = EventID.AddRankTarget, Handler = Handler_Rainbow },
            new EventHandlerTable { EventId = EventID.WazaShrinkPer, Handler = Handler_Rainbow_Shrink }
        };

        /// <summary>海の火炎</summary>
        private static readonly EventHandlerTable[] SeaOfFireHandlerTable =
        {
            new EventHandlerTable
            {
                // The sea of fire deals its damage at the start of the turn check, not when a
                // daldedor enters.
                EventId = EventID.TurncheckBegin,
                Handler = Handler_SeaOfFire
            }
        };

        /// <summary>沼地</summary>
        private static readonly EventHandlerTable[] SwampHandlerTable =
        {
            new EventHandlerTable
            {
                EventId = EventID.CalcAgility,
                Handler = Handler_Swamp
            }
        };

        // ============================================================
        // BTL_MSG_ID
        // ============================================================

        private const ushort BTL_MSG_ID_SinpiNoMamori_Exe = 0;
        /// <summary>
        /// Message identifiers handed to Setup on a StrParam; each one is used by exactly one
        /// handler below.
        /// </summary>
        private const ushort BTL_MSG_ID_SiroiKiri_Exe = 0;
        private const ushort BTL_MSG_ID_StealthRockDamage = 0;
        private const ushort BTL_MSG_ID_WideGuard = 0;
        private const ushort BTL_MSG_ID_FastGuard = 0;
        private const ushort BTL_MSG_ID_SIMPLE_TatamiGaeshi = 0;
        private const ushort BTL_MSG_ID_TrickGuard = 0;
        private const ushort BTL_MSG_ID_MakibisiDamage = 0;
        private const ushort BTL_MSG_ID_BurningDamage = 0;
        private const ushort BTL_MSG_ID_NebaNebaNet = 0;

        /// <summary>
        /// View effect numbers: Wide Guard, Quick Guard and Mat Block show the guard effect, and
        /// the sea of fire shows the burning one.
        /// </summary>
        private const ushort BTLEFF_GUARD = 0;
        private const ushort BTLEFF_BURNING = 0;

        // ============================================================
        // ヘルパー
        // ============================================================

        /// <summary>サイド状態のハンドラーテーブルを取得する</summary>
        public static (EventHandlerTable[], byte) GetEventHandlerTable(BtlSideEffect sideEffect)
        {
            // Maps each supported side effect to its static table and entry count. Any other value
            // yields (null, 0), which Add treats as nothing to register. The same array instance
            // is returned on every call, so changing it would affect every registration.
            return sideEffect switch
            {
                BtlSideEffect.Reflector => (ReflectorHandlerTable, (byte)ReflectorHandlerTable.Length),
                BtlSideEffect.LightScreen => (LightScreenHandlerTable, (byte)LightScreenHandlerTable.Length),
                BtlSideEffect.Safeguard => (SafeguardHandlerTable, (byte)SafeguardHandlerTable.Length),
                BtlSideEffect.Mist => (MistHandlerTable, (byte)MistHandlerTable.Length),
                BtlSideEffect.Tailwind => (TailwindHandlerTable, (byte)TailwindHandlerTable.Length),
                BtlSideEffect.LuckyChant => (LuckyChantHandlerTable, (byte)LuckyChantHandlerTable.Length),
                BtlSideEffect.Spikes => (SpikesHandlerTable, (byte)SpikesHandlerTable.Length),
                BtlSideEffect.ToxicSpikes => (ToxicSpikesHandlerTable, (byte)ToxicSpikesHandlerTable.Length),
                BtlSideEffect.StealthRock => (StealthRockHandlerTable, (byte)StealthRockHandlerTable.Length),
                BtlSideEffect.WideGuard => (WideGuardHandlerTable, (byte)WideGuardHandlerTable.Length),
                BtlSideEffect.QuickGuard => (QuickGuardHandlerTable, (byte)QuickGuardHandlerTable.Length),
                BtlSideEffect.Rainbow => (RainbowHandlerTable, (byte)RainbowHandlerTable.Length),
                BtlSideEffect.SeaOfFire => (SeaOfFireHandlerTable, (byte)SeaOfFireHandlerTable.Length),
                BtlSideEffect.Swamp => (SwampHandlerTable, (byte)SwampHandlerTable.Length),
                BtlSideEffect.StickyWeb => (StickyWebHandlerTable, (byte)StickyWebHandlerTable.Length),
                BtlSideEffect.MatBlock => (MatBlockHandlerTable, (byte)MatBlockHandlerTable.Length),
                BtlSideEffect.CraftyShield => (CraftyShieldHandlerTable, (byte)CraftyShieldHandlerTable.Length),
                BtlSideEffect.AuroraVeil => (AuroraVeilHandlerTable, (byte)AuroraVeilHandlerTable.Length),
                BtlSideEffect.Spotlight => (SpotlightHandlerTable, (byte)SpotlightHandlerTable.Length),
                _ => (null, 0)
            };
        }

        /// <summary>サイド状態をイベントファクターとして登録する</summary>
        public static void Add(
            EventSystem eventSystem,
            BattleSide side,
            BtlSideEffect sideEffect,
            SickCont contParam)
        {
            // An effect that is already on this side is left as it is: a second Add neither
            // registers a duplicate factor nor replaces the stored SickCont.
            if (GetEventFactor(eventSystem, side, sideEffect) != null)
                return;

            // An unsupported effect has no table and is ignored without any error.
            var (handlerTable, tableNum) = GetEventHandlerTable(sideEffect);
            if (handlerTable == null)
                return;

            // The factor is keyed by type Side, with the side number as its owner and the effect
            // as sub-ID, which is exactly what GetEventFactor searches for.
            var factor = eventSystem.AddFactor(
                EventFactorType.Side,
                (ushort)sideEffect,
                EventPriority.Side,
                0,
                (byte)side,
                handlerTable, tableNum);

            // AddFactor may return null, and in that case no SickCont is stored.
            if (factor != null)
            {
                // Only the first two 32-bit parts of the SickCont are kept. The third part from
                // Split32 is discarded, and GetSickCont rebuilds it as 0.
                contParam.Split32(out uint cont_h, out uint cont_l, out _);
                factor.SetWorkValue(WorkIdxSickContHigh, (int)cont_h);
                factor.SetWorkValue(WorkIdxSickContLow, (int)cont_l);
            }
        }

        /// <summary>指定のサイド効果をイベントファクターから削除する</summary>
        public static bool Remove(
            EventSystem eventSystem,
            BattleSide side,
            BtlSideEffect sideEffect)
        {
            // Returns true only when a factor for this side and effect was found and handed to
            // RemoveFactor; an absent effect gives false.
            var factor = GetEventFactor(eventSystem, side, sideEffect);
            if (factor != null)
            {
                eventSystem.RemoveFactor(factor);
                return true;
            }

            return false;
        }

        /// <summary>指定のサイド効果を睡眠状態にする</summary>
        public static bool Sleep(
            EventSystem eventSystem,
            BattleSide side,
            BtlSideEffect sideEffect)
        {
            // Gives false when the effect is not on the side; otherwise gives whatever the
            // factor's own Sleep reports.
            var factor = GetEventFactor(eventSystem, side, sideEffect);
            return factor?.Sleep() ?? false;
        }

        /// <summary>指定のサイド効果を起床状態にする</summary>
        public static bool Wake(
            EventSystem eventSystem,
            BattleSide side,
            BtlSideEffect sideEffect)
        {
            // Gives false when the effect is not on the side; otherwise gives whatever the
            // factor's own Wake reports.
            var factor = GetEventFactor(eventSystem, side, sideEffect);
            return factor?.Wake() ?? false;
        }

        /// <summary>指定のサイド効果がイベントファクター上に存在しているかを調べる</summary>
        public static bool IsExist(
            EventSystem eventSystem,
            BattleSide side,
            BtlSideEffect sideEffect)
        {
            return GetEventFactor(eventSystem, side, sideEffect) != null;
        }

        /// <summary>
        /// SeekFactor returns the first Side factor for the side number, and the loop follows
        /// GetNextFactor until it finds a factor whose sub-ID equals the effect. It returns null
        /// when the chain ends without one.
        /// </summary>
        private static EventFactor GetEventFactor(
            EventSystem eventSystem,
            BattleSide side,
            BtlSideEffect sideEffect)
        {
            var container = eventSystem.GetFactorContainer();
            var factor = container.SeekFactor(EventFactorType.Side, (byte)side);

            while (factor != null)
            {
                if (factor.GetSubID() == (ushort)sideEffect)
                    return factor;

                factor = container.GetNextFactor(factor, false);
            }

            return null;
        }

        /// <summary>イベントファクター上に保存されている継続パラメータを得る</summary>
        private static SickCont GetSickCont(EventHandlerArgs args)
        {
            // Rebuilds the SickCont saved by Add from work slots 6 and 5, with 0 as the third
            // part. The hazard and burning handlers use its CausePokeId as the source they credit
            // damage or stat drops to.
            uint cont_h = (uint)HandlerCommon.GetWorkValue(args, WorkIdxSickContHigh);
            uint cont_l = (uint)HandlerCommon.GetWorkValue(args, WorkIdxSickContLow);
            return SickCont.FromSplit32(cont_h, cont_l, 0);
        }

        // ============================================================
        // リフレクター / ひかりのかべ / しんぴのベール
        // ============================================================

        private static void Handler_Reflector(EventHandlerArgs args, uint mySide)
        {
            CommonWallEffect(args, mySide, WazaDamageType.Physic);
        }

        private static void Handler_LightScreen(EventHandlerArgs args, uint mySide)
        {
            CommonWallEffect(args, mySide, WazaDamageType.Special);
        }

        private static void Handler_AuroraVeil(EventHandlerArgs args, uint mySide)
        {
            // Aurora Veil calls the shared routine once per damage type. Each call returns unless
            // DamageType matches, so at most one of the two reduces a given hit, and neither does
            // if another wall already set that type's flag.
            CommonWallEffect(args, mySide, WazaDamageType.Physic);
            CommonWallEffect(args, mySide, WazaDamageType.Special);
        }

        private static void CommonWallEffect(EventHandlerArgs args, uint mySide, WazaDamageType dmgType)
        {
            var wazaSide = HandlerCommon.PokeIDtoSide(args, EventVarLabel.PokeIdDef);
            // Only hits on a daldedor of the side that owns this wall are reduced.
            if ((byte)wazaSide != (byte)mySide)
                return;

            // Each damage type has its own flag. Physical and special walls therefore never block
            // each other, while two walls of the same type cannot both apply.
            var effFlagLabel = dmgType == WazaDamageType.Physic
                ? EventVarLabel.WallEffectFlagPhysic
                : EventVarLabel.WallEffectFlagSpecial;

            // Critical hits bypass the wall, and a flag that is already set means another wall has
            // reduced this hit.
            var dmgTypeActual = (WazaDamageType)(byte)HandlerCommon.GetEventVar(args, EventVarLabel.DamageType);
            if (dmgTypeActual != dmgType ||
                HandlerCommon.GetEventVar(args, EventVarLabel.CriticalFlag) != 0 ||
                HandlerCommon.GetEventVar(args, effFlagLabel) != 0)
            {
                return;
            }

            var rule = HandlerCommon.GetRule(args);
            // Singles halve the damage ratio and every other rule scales it by 0.667. For example,
            // a Ratio of 1.0 becomes 0.5 in singles and about 0.667 otherwise.
            var ratio = rule == BattleRule.SINGLE ? Fx32.FromFloat(0.5f) : Fx32.FromFloat(0.667f);
            HandlerCommon.MulEventVar(args, EventVarLabel.Ratio, ratio);
            // Setting the flag after multiplying marks the hit as already walled for any later
            // wall handler of the same type.
            HandlerCommon.RewriteEventVar(args, effFlagLabel, true);
        }

        // ============================================================
        // しんぴのまもり / しろいきり / おいかぜ / おまじない
        // ============================================================

        private static void Handler_Safeguard_CheckFail(EventHandlerArgs args, uint mySide)
        {
            var defPokeId = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef);
            var defSide = HandlerCommon.PokeIDtoSide(args, defPokeId);

            // Safeguard blocks only conditions inflicted by someone else; a daldedor giving itself
            // a status is not stopped.
            if ((byte)defSide == (byte)mySide && HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != defPokeId)
            {
                // Only basic conditions that IsBasicSickID accepts, plus confusion and yawn, are
                // blocked; any other condition passes even under Safeguard.
                var sick = (WazaSick)(ushort)HandlerCommon.GetEventVar(args, EventVarLabel.SickId);
                if (!BattleCalcHelpers.IsBasicSickID(sick) && sick != WazaSick.Confusion && sick != WazaSick.Yawn)
                    return;

                // Work slot 0 records whether this handler's rewrite took effect, and that is the
                // only signal Handler_Safeguard_FixFail uses to decide on its message.
                bool rewritten = HandlerCommon.RewriteEventVar(args, EventVarLabel.StatusType, true);
                HandlerCommon.SetWorkValue(args, 0, rewritten ? 1 : 0);
            }
        }

        private static void Handler_Safeguard_FixFail(EventHandlerArgs args, uint mySide)
        {
            // Runs after adding the condition has failed. Without the mark from the check handler,
            // Safeguard did not cause the failure and no Safeguard message is shown.
            if (HandlerCommon.GetWorkValue(args, 0) == 0)
                return;

            // The message names the defender whose condition was blocked.
            var pokeId = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef);
            var msgParam = new FromEventMessageDescription { PokeID = (byte)pokeId };
            msgParam.Message.Setup(BattleStringType.Set, BTL_MSG_ID_SinpiNoMamori_Exe);
            msgParam.Message.AddArg((int)pokeId);
            HandlerCommon.Message(args, msgParam);

            // Clearing the mark keeps a later, unrelated failure on this side from reusing it.
            HandlerCommon.SetWorkValue(args, 0, 0);
        }

        private static void Handler_Mist_CheckFail(EventHandlerArgs args, uint mySide)
        {
            // Mist checks the daldedor whose rank is changing, read from PokeId, not from
            // PokeIdDef.
            var pokeId = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeId);
            var side = HandlerCommon.PokeIDtoSide(args, pokeId);

            // Mist blocks only stat drops (negative volume) on its own side that come from another
            // daldedor.
            if ((byte)side == (byte)mySide &&
                HandlerCommon.GetEventVar(args, EventVarLabel.Volume) < 0 &&
                HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeId)
            {
                // Rank drops whose cause is PassiveOther are not blocked, even when every other
                // condition holds.
                byte causeId = (byte)HandlerCommon.GetEventVar(args, EventVarLabel.StatusType);
                if (causeId == (byte)RankEffectCause.PassiveOther)
                    return;

                // As with Safeguard, slot 0 tells the fix-fail handler that Mist caused this
                // failure.
                bool rewritten = HandlerCommon.RewriteEventVar(args, EventVarLabel.StatusType, true);
                HandlerCommon.SetWorkValue(args, 0, rewritten ? 1 : 0);
            }
        }

        private static void Handler_Mist_FixFail(EventHandlerArgs args, uint mySide)
        {
            if (HandlerCommon.GetWorkValue(args, 0) == 0)
                return;

            // Slot 1 remembers the move serial of the last Mist message, so one move stopped
            // several times shows the message once, while a serial of 0 always shows it. For
            // example, a move with serial 7 failing on two stats prints on the first failure,
            // stores 7, and skips the second.
            int serial = HandlerCommon.GetEventVar(args, EventVarLabel.WazaSerial);
            if (serial == 0 || HandlerCommon.GetWorkValue(args, 1) != serial)
            {
                uint pokeId = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeId);
                var msgParam = new FromEventMessageDescription { PokeID = (byte)pokeId };
                msgParam.Message.Setup(BattleStringType.Set, BTL_MSG_ID_SiroiKiri_Exe);
                msgParam.Message.AddArg((int)pokeId);
                // The Mist message is marked as a failure message.
                msgParam.Message.SetFailMsgFlag();
                HandlerCommon.Message(args, msgParam);

                HandlerCommon.SetWorkValue(args, 1, serial);
            }

            // Slot 0 is cleared whether or not a message was shown.
            HandlerCommon.SetWorkValue(args, 0, 0);
        }

        private static void Handler_Tailwind(EventHandlerArgs args, uint mySide)
        {
            var wazaSide = HandlerCommon.PokeIDtoSide(args, EventVarLabel.PokeId);
            if ((byte)wazaSide == (byte)mySide)
            {
                // Tailwind doubles the speed ratio for daldedor on its own side.
                HandlerCommon.MulEventVar(args, EventVarLabel.Ratio, Fx32.FromFloat(2.0f));
            }
        }

        private static void Handler_LuckyChant(EventHandlerArgs args, uint mySide)
        {
        }

        // ============================================================
        // ステルスロック
        // ============================================================

        private static void Handler_StealthRock(EventHandlerArgs args, uint mySide)
        {
            var pokeId = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeId);
            var side = HandlerCommon.PokeIDtoSide(args, pokeId);

            if ((byte)side != (byte)mySide)
                return;

            // 岩ダメージ計算
            var target = HandlerCommon.GetUnitParam(args, pokeId);
            // Stealth Rock hits every daldedor that enters its own side, even floating ones, since
            // no floating check is made.
            var dmg = StealthRockCalcDamage(args, target, PokeType.Rock);

            // The stored CausePokeId becomes DamageCausePokeID, so the rock damage is credited to
            // the daldedor recorded when the effect was added.
            var sickCont = GetSickCont(args);

            var dmgParam = new FromEventDamageDescription
            {
                PokeID = 0,
                TargetPokeID = (byte)pokeId,
                Damage = (ushort)dmg,
                DamageCause = DamageCause.StealthRock,
                DamageCausePokeID = (byte)sickCont.CausePokeId
            };
            dmgParam.SuccessMessage.Setup(BattleStringType.Set, BTL_MSG_ID_StealthRockDamage);
            dmgParam.SuccessMessage.AddArg((int)pokeId);
            HandlerCommon.Damage(args, dmgParam);
        }

        /// <summary>ステルスロックによるダメージ計算</summary>
        private static ushort StealthRockCalcDamage(
            EventHandlerArgs args,
            BattleUnit target,
            PokeType damageType)
        {
            // The rock type is checked against the target's type pair, and the combined affinity
            // picks the fraction of original max HP.
            var pokeTypePair = target.GetPokeType();
            var affin = HandlerCommon.GetBattleCalc(args).TypeAffPair(damageType, pokeTypePair);

            // denoMan is the HP divisor. Neutral (the default) is 8, and each doubling halves it:
            // Times2 gives 4, Times4 gives 2, and Times8 and above give 1. Each halving doubles
            // it: Times1_2 gives 16, up to 256 for Times1_32 and Times1_64.
            uint denoMan;
            switch (affin)
            {
                case BattleTypeAffinity.Times1_2:
                    denoMan = 16u;
                    break;
                case BattleTypeAffinity.Times1_4:
                    denoMan = 32u;
                    break;
                case BattleTypeAffinity.Times1_8:
                    denoMan = 64u;
                    break;
                case BattleTypeAffinity.Times1_16:
                    denoMan = 128u;
                    break;
                case BattleTypeAffinity.Times1_32:
                case BattleTypeAffinity.Times1_64:
                    denoMan = 256u;
                    break;
                case BattleTypeAffinity.Times2:
                    denoMan = 4u;
                    break;
                case BattleTypeAffinity.Times4:
                    denoMan = 2u;
                    break;
                case BattleTypeAffinity.Times8:
                case BattleTypeAffinity.Times16:
                case BattleTypeAffinity.Times32:
                case BattleTypeAffinity.Times64:
                    denoMan = 1u;
                    break;
                default:
                    denoMan = 8u;
                    break;
            }

            // Uses original max HP, not current HP. For example, 200 max HP with Times2 affinity
            // gives QuotMaxHP(200, 4), which is 50 before any rounding QuotMaxHP applies.
            return (ushort)BattleCalcHelpers.QuotMaxHP(target.GetOriginalMaxHP(), denoMan);
        }

        // ============================================================
        // ファストガード系
        // ============================================================

        private static void Handler_WideGuard(EventHandlerArgs args, uint mySide)
        {
            var defPokeId = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef);
            var defSide = HandlerCommon.PokeIDtoSide(args, defPokeId);

            if ((byte)defSide != (byte)mySide)
                return;

            // Wide Guard acts only for a defender on its own side, and only against moves aimed at
            // all enemies or at everyone except the user; single-target moves pass.
            var targetType = (WazaTarget)(byte)HandlerCommon.GetEventVar(args, EventVarLabel.TargetType);
            if (targetType != WazaTarget.AllEnemies && targetType != WazaTarget.AllExceptSelf)
                return;

            // If the NoEffectFlag rewrite is refused, the handler returns before the view effect
            // and the message.
            bool rewritten = HandlerCommon.RewriteEventVar(args, EventVarLabel.NoEffectFlag, true);
            if (!rewritten)
                return;

            var defUnit = HandlerCommon.GetUnitParam(args, defPokeId);
            // The guard view effect is skipped while IsWazaHide reports the defender hidden; when
            // it is shown, it also clears the message window.
            if (!defUnit.IsWazaHide())
            {
                var vePram = new FromEventAddViewEffectDescription
                {
                    EffectNo = BTLEFF_GUARD,
                    Pos_From = HandlerCommon.PokeIDtoPokePos(args, defPokeId),
                    Pos_To = PokePosition.Null,
                    IsMessageWindowVanish = true
                };
                HandlerCommon.AddViewEffect(args, vePram);
            }

            // The message goes into a StrParam the caller supplies through WorkAdrs. When none is
            // supplied, the move is still blocked, just without text.
            var message = HandlerCommon.GetWorkObject<StrParam>(args, EventVarLabel.WorkAdrs);
            if (message != null)
            {
                message.Setup(BattleStringType.Set, BTL_MSG_ID_WideGuard);
                message.AddArg((int)defPokeId);
            }
        }

        private static void Handler_QuickGuard(EventHandlerArgs args, uint mySide)
        {
            var defPokeId = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef);
            var defSide = HandlerCommon.PokeIDtoSide(args, defPokeId);

            if ((byte)defSide != (byte)mySide)
                return;

            // Quick Guard does not stop a move the defender uses on itself.
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) == defPokeId)
                return;

            var wazaNo = (WazaNo)(ushort)HandlerCommon.GetEventVar(args, EventVarLabel.WazaId);
            // Only moves with priority 1 or more that IsMamoruEnable accepts are blocked. A
            // priority 0 move, or a positive-priority move that protection cannot stop, goes
            // through.
            if (HandlerCommon.GetEventVar(args, EventVarLabel.WazaPri) < 1 ||
                !HandlerCommon.GetBattleCalc(args).IsMamoruEnable(wazaNo))
            {
                return;
            }

            bool rewritten = HandlerCommon.RewriteEventVar(args, EventVarLabel.NoEffectFlag, true);
            if (!rewritten)
                return;

            var defUnit = HandlerCommon.GetUnitParam(args, defPokeId);
            if (!defUnit.IsWazaHide())
            {
                var vePram = new FromEventAddViewEffectDescription
                {
                    EffectNo = BTLEFF_GUARD,
                    Pos_From = HandlerCommon.PokeIDtoPokePos(args, defPokeId),
                    Pos_To = PokePosition.Null,
                    IsMessageWindowVanish = true
                };
                HandlerCommon.AddViewEffect(args, vePram);
            }

            var message = HandlerCommon.GetWorkObject<StrParam>(args, EventVarLabel.WorkAdrs);
            if (message != null)
            {
                message.Setup(BattleStringType.Set, BTL_MSG_ID_FastGuard);
                message.AddArg((int)defPokeId);
            }
        }

        private static void Handler_MatBlock(EventHandlerArgs args, uint mySide)
        {
            var defPokeId = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef);
            var defSide = HandlerCommon.PokeIDtoSide(args, defPokeId);

            if ((byte)defSide != (byte)mySide)
                return;

            // Mat Block stops every damaging move aimed at a defender on its side, with no check
            // on who uses it, and lets non-damaging moves through.
            var wazaNo = (WazaNo)(ushort)HandlerCommon.GetEventVar(args, EventVarLabel.WazaId);
            if (!HandlerCommon.GetBattleCalc(args).IsDamage(wazaNo))
                return;

            bool rewritten = HandlerCommon.RewriteEventVar(args, EventVarLabel.NoEffectFlag, true);
            if (!rewritten)
                return;

            var defUnit = HandlerCommon.GetUnitParam(args, defPokeId);
            if (!defUnit.IsWazaHide())
            {
                // Unlike the other two guards' view effects, this one does not set
                // IsMessageWindowVanish.
                var vePram = new FromEventAddViewEffectDescription
                {
                    EffectNo = BTLEFF_GUARD,
                    Pos_From = HandlerCommon.PokeIDtoPokePos(args, defPokeId),
                    Pos_To = PokePosition.Null
                };
                HandlerCommon.AddViewEffect(args, vePram);
            }

            var message = HandlerCommon.GetWorkObject<StrParam>(args, EventVarLabel.WorkAdrs);
            if (message != null)
            {
                // The message is a Std string whose argument is the move number, not the defender.
                message.Setup(BattleStringType.Std, BTL_MSG_ID_SIMPLE_TatamiGaeshi);
                message.AddArg((ushort)wazaNo);
            }

            // Besides NoEffectFlag, Mat Block also sets WazaFailFlag, and it does so whether or
            // not a message target was supplied.
            HandlerCommon.RewriteEventVar(args, EventVarLabel.WazaFailFlag, true);
        }

        private static void Handler_CraftyShield(EventHandlerArgs args, uint mySide)
        {
            var defPokeId = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef);
            var defSide = HandlerCommon.PokeIDtoSide(args, defPokeId);

            if ((byte)defSide != (byte)mySide)
                return;

            var wazaNo = (WazaNo)(ushort)HandlerCommon.GetEventVar(args, EventVarLabel.WazaId);
            var targetType = (WazaTarget)(byte)HandlerCommon.GetEventVar(args, EventVarLabel.TargetType);

            // Crafty Shield blocks status moves from another daldedor unless the move targets
            // everyone, and never blocks moves aimed at all allies.
            if (!(!HandlerCommon.GetBattleCalc(args).IsDamage(wazaNo) &&
                  (int)defPokeId != HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) &&
                  targetType != WazaTarget.All) ||
                targetType == WazaTarget.AllAllies)
            {
                return;
            }

            // Crafty Shield shows no guard view effect; it only sets NoEffectFlag and fills in the
            // message.
            bool rewritten = HandlerCommon.RewriteEventVar(args, EventVarLabel.NoEffectFlag, true);
            if (!rewritten)
                return;

            var message = HandlerCommon.GetWorkObject<StrParam>(args, EventVarLabel.WorkAdrs);
            if (message != null)
            {
                message.Setup(BattleStringType.Set, BTL_MSG_ID_TrickGuard);
                message.AddArg((int)defPokeId);
            }
        }

        // ============================================================
        // まきびし / どくびし / ネバネバネット
        // ============================================================

        private static void Handler_Spikes(EventHandlerArgs args, uint mySide)
        {
            var pokeId = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeId);
            var side = HandlerCommon.PokeIDtoSide(args, pokeId);

            if ((byte)side != (byte)mySide)
                return;

            var target = HandlerCommon.GetUnitParam(args, pokeId);
            var floatParam = new CheckFloatingDescription { Target = target, IsIncludeHikouType = true };
            // Floating daldedor, including flying types, are not hurt by spikes.
            if (HandlerCommon.CheckFloating(args, floatParam))
                return;

            byte denoMan;
            // The layer count comes from this side's add counter for the effect. Two layers use
            // 1/6, three use 1/4, and any other count, including 1, uses 1/8. For example, 240 max
            // HP with two layers gives QuotMaxHP(240, 6), which is 40 before rounding.
            byte spikeRank = HandlerCommon.GetMyAddCounter(args, (BattleSide)(byte)mySide);

            switch (spikeRank)
            {
                case 2:
                    denoMan = 6;
                    break;
                case 3:
                    denoMan = 4;
                    break;
                default:
                    denoMan = 8;
                    break;
            }

            var sickCont = GetSickCont(args);

            var dmgParam = new FromEventDamageDescription
            {
                PokeID = 0,
                TargetPokeID = (byte)pokeId,
                Damage = (ushort)BattleCalcHelpers.QuotMaxHP(target.GetOriginalMaxHP(), denoMan),
                DamageCause = DamageCause.Spikes,
                DamageCausePokeID = (byte)sickCont.CausePokeId
            };
            dmgParam.SuccessMessage.Setup(BattleStringType.Set, BTL_MSG_ID_MakibisiDamage);
            dmgParam.SuccessMessage.AddArg((int)pokeId);
            HandlerCommon.Damage(args, dmgParam);
        }

        private static void Handler_ToxicSpikes(EventHandlerArgs args, uint mySide)
        {
            var pokeId = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeId);
            var side = HandlerCommon.PokeIDtoSide(args, pokeId);

            if ((byte)side != (byte)mySide)
                return;

            // A floating entrant, flying types included, neither gets poisoned nor clears the
            // spikes.
            var target = HandlerCommon.GetUnitParam(args, pokeId);
            var floatParam = new CheckFloatingDescription { Target = target, IsIncludeHikouType = true };
            if (HandlerCommon.CheckFloating(args, floatParam))
                return;

            // A grounded poison-type entrant removes the toxic spikes from this side instead of
            // being poisoned, with its own ID as the removal's PokeID.
            if (target.IsMatchType(PokeType.Poison))
            {
                var removeParam = new SideEffectRemoveDescription
                {
                    PokeID = (byte)pokeId,
                    Side = (BattleSide)(byte)mySide
                };
                // The flag array is set up over its full length, and then the ToxicSpikes bit is
                // set to name this effect for SideEffectRemove.
                BitFlagArray.Construct(removeParam.Flags, (byte)removeParam.Flags.Length);
                BitFlagArray.Set(removeParam.Flags, (uint)BtlSideEffect.ToxicSpikes);
                HandlerCommon.SideEffectRemove(args, removeParam);
            }
            else
            {
                // Any other grounded entrant is given Poison with the ToxicSpikes cause; whether
                // the condition actually lands is left to AddSick.
                var sickCont = GetSickCont(args);
                var sickParam = new AddSickDescription
                {
                    PokeID = 0,
                    TargetPokeID = (byte)pokeId,
                    SickID = WazaSick.Poison,
                    SickCause = StatusCause.ToxicSpikes
                };

                // More than one layer inflicts toxic poison; exactly one (or zero) inflicts
                // ordinary permanent poison. Both carry the daldedor that laid the spikes so later
                // damage is attributed to it.
                if (HandlerCommon.GetMyAddCounter(args, (BattleSide)(byte)mySide) > 1)
                    sickParam.SickCont = SickCont.MakeToxic(sickCont.CausePokeId);
                else
                    sickParam.SickCont = SickCont.MakePermanent(sickCont.CausePokeId);

                HandlerCommon.AddSick(args, sickParam);
            }
        }

        private static void Handler_StickyWeb(EventHandlerArgs args, uint mySide)
        {
            var pokeId = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeId);
            var side = HandlerCommon.PokeIDtoSide(args, pokeId);

            if ((byte)side != (byte)mySide)
                return;

            // Floating daldedor, flying types included, are not slowed by the web.
            var target = HandlerCommon.GetUnitParam(args, pokeId);
            var floatParam = new CheckFloatingDescription { Target = target, IsIncludeHikouType = true };
            if (HandlerCommon.CheckFloating(args, floatParam))
                return;

            var sickCont = GetSickCont(args);
            // TargetPokeCount of 1 matches the single entry written into TargetPokeID below.
            var rankParam = new FromEventRankEffectDescription
            {
                PokeID = (byte)sickCont.CausePokeId,
                TargetPokeCount = 1,
                RankType = WazaRankEffect.Speed,
                RankVolume = -1,
                Cause = RankEffectCause.StickyWeb,
                IsPreEffectMessageEnable = true,
                IsMigawariThrew = true
            };
            // Sticky Web lowers speed by one stage on a grounded daldedor entering its own side and
            // attributes the drop to whoever laid the web.
            rankParam.TargetPokeID[0] = (byte)pokeId;
            rankParam.Message.Setup(BattleStringType.Set, BTL_MSG_ID_NebaNebaNet);
            rankParam.Message.AddArg((int)pokeId);
            HandlerCommon.RankEffect(args, rankParam);
        }

        private static void Handler_Spotlight(EventHandlerArgs args, uint mySide)
        {
        }

        // ============================================================
        // にじ / ひのうみ / しつげん
        // ============================================================

        private static void Handler_Rainbow(EventHandlerArgs args, uint mySide)
        {
            // Rainbow runs on AddSick and AddRankTarget for moves whose attacker is on its side
            // and doubles the added-effect chance. ProcPer is set from AddPer, not from ProcPer's
            // current value; for example, an AddPer of 30 becomes a ProcPer of 60.
            var atkPokeId = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk);
            if ((byte)HandlerCommon.PokeIDtoSide(args, atkPokeId) == (byte)mySide)
            {
                int addPer = HandlerCommon.GetEventVar(args, EventVarLabel.AddPer);
                HandlerCommon.RewriteEventVar(args, EventVarLabel.ProcPer, addPer * 2);
            }
        }

        private static void Handler_Rainbow_Shrink(EventHandlerArgs args, uint mySide)
        {
            var atkPokeId = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk);
            if ((byte)HandlerCommon.PokeIDtoSide(args, atkPokeId) == (byte)mySide)
            {
                // Moves used by the rainbow's own side get their flinch chance doubled.
                HandlerCommon.RewriteEventVar(args, EventVarLabel.SHRINK_DOUBLE_FLAG, true);
            }
        }

        private static void Handler_SeaOfFire(EventHandlerArgs args, uint mySide)
        {
            var pokeId = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeId);
            // Burning damage is skipped for an empty or absent daldedor, once the battle is
            // decided, and for the other side.
            if (pokeId == 0 || !HandlerCommon.IsExistPoke(args, pokeId) ||
                HandlerCommon.CheckShowDown(args) ||
                (byte)HandlerCommon.PokeIDtoSide(args, pokeId) != (byte)mySide)
            {
                return;
            }

            var target = HandlerCommon.GetUnitParam(args, pokeId);
            // Fire-type daldedor take no burning damage and get no view effect.
            if (!target.IsMatchType(PokeType.Fire))
            {
                var vePram = new FromEventAddViewEffectDescription
                {
                    EffectNo = BTLEFF_BURNING,
                    Pos_From = HandlerCommon.PokeIDtoPokePos(args, pokeId),
                    Pos_To = PokePosition.Null
                };
                // The burning view effect is queued before the damage.
                HandlerCommon.AddViewEffect(args, vePram);

                // Damage is 1/8 of original max HP, credited to the CausePokeId stored with the
                // effect; for example, 160 max HP gives QuotMaxHP(160, 8), which is 20 before
                // rounding.
                var sickCont = GetSickCont(args);
                var dmgParam = new FromEventDamageDescription
                {
                    PokeID = 0,
                    TargetPokeID = (byte)pokeId,
                    Damage = (ushort)BattleCalcHelpers.QuotMaxHP(target.GetOriginalMaxHP(), 8),
                    DamageCause = DamageCause.Burning,
                    DamageCausePokeID = (byte)sickCont.CausePokeId
                };
                dmgParam.SuccessMessage.Setup(BattleStringType.Set, BTL_MSG_ID_BurningDamage);
                dmgParam.SuccessMessage.AddArg((int)pokeId);
                HandlerCommon.Damage(args, dmgParam);
            }
        }

        private static void Handler_Swamp(EventHandlerArgs args, uint mySide)
        {
            var pokeId = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeId);
            if ((byte)HandlerCommon.PokeIDtoSide(args, pokeId) == (byte)mySide)
            {
                // The swamp quarters the speed ratio of daldedor on its own side.
                HandlerCommon.MulEventVar(args, EventVarLabel.Ratio, Fx32.FromFloat(0.25f));
            }
        }
    }
}
