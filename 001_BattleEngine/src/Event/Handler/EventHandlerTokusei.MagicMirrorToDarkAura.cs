/*
 * Defines the battle event handlers for a group of Tokusei entries, from MagicMirror to DarkAura,
 * as one part of the partial EventHandlerTokusei class. Each ADD_ method builds a table that binds
 * EventID values to static handlers and returns it with its length as a uint. Most handlers first
 * compare an event variable such as PokeId, PokeIdAtk or PokeIdDef with the holder's pokeID and
 * return early on a mismatch. Past that check they read and rewrite event variables, or fill a
 * descriptor and pass it to a HandlerCommon action. Some handlers keep per-handler state in work
 * slots 0 and 1 across events.
 */
using BattleEngine.Core.Types;
using BattleEngine.Core.Math;
using BattleEngine.Daldedor.Unit;
using BattleEngine.Daldedor.Status;
using BattleEngine.Section;

namespace BattleEngine.Event.Handler
{
    public static partial class EventHandlerTokusei
    {
        /// <summary>
        /// Registers three handlers: an execute check, a no-effect wait, and the reflect step that
        /// runs when WazaseqRefrect fires.
        /// </summary>
        private static (EventHandlerTable[], uint) ADD_MagicMirror()
        {
            EventHandlerTable[] TableMagicMirror =
            {
                new EventHandlerTable { EventId = EventID.WazaExecuteCheck3rd, Handler = Handler_MagicMirror_ExeCheck },
                new EventHandlerTable { EventId = EventID.NoeffectCheckTokusei, Handler = Handler_MagicMirror_Wait },
                new EventHandlerTable { EventId = EventID.WazaseqRefrect, Handler = Handler_MagicMirror_Reflect },
            };
            // The length is returned as a uint next to the array so the caller gets both in one
            // tuple; every ADD_ method in this class follows this shape.
            return (TableMagicMirror, (uint)TableMagicMirror.Length);
        }

        /// <summary>
        /// The side-effect-move check is shared with other handlers through
        /// HandlerCommon.MagicCoat_CheckSideEffWaza; this handler only forwards the holder's ID.
        /// </summary>
        private static void Handler_MagicMirror_ExeCheck(EventHandlerArgs args, uint pokeID)
        {
            HandlerCommon.MagicCoat_CheckSideEffWaza(args, pokeID);
        }

        private static void Handler_MagicMirror_Wait(EventHandlerArgs args, uint pokeID)
        {
            HandlerCommon.MagicCoat_Wait(args, pokeID);
        }

        private static void Handler_MagicMirror_Reflect(EventHandlerArgs args, uint pokeID)
        {
            // Only the holder reflects: when another unit's reflect sequence fires, this handler
            // does nothing.
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId)
                != pokeID)
            {
                return;
            }

            // The tokusei window and reaction run only when RewriteEventVar reports success for
            // TargetId. If the rewrite is refused, no window is shown and nothing is reflected.
            if (HandlerCommon.RewriteEventVar(args, EventVarLabel.TargetId, true))
            {
                // The window is opened before MagicCoat_Reaction and closed after it, so the
                // reaction's output appears inside the holder's tokusei window.
                HandlerCommon.TokuseiWindow_In(args, pokeID);
                HandlerCommon.MagicCoat_Reaction(args, pokeID);
                HandlerCommon.TokuseiWindow_Out(args, pokeID);
            }
        }

        private static (EventHandlerTable[], uint) ADD_Syuukaku()
        {
            EventHandlerTable[] Syuukaku =
            {
                new EventHandlerTable { EventId = EventID.TurncheckEnd, Handler = Handler_Syuukaku },
            };
            return (Syuukaku, (uint)Syuukaku.Length);
        }

        /// <summary>
        /// Runs at turn end, for the holder only. It can give back a consumed item when that item
        /// passes IsNuts and the holder is holding nothing.
        /// </summary>
        private static void Handler_Syuukaku(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != pokeID)
            {
                return;
            }

            BattleUnit pokeParam = HandlerCommon.GetUnitParam(args, pokeID);
            ushort recover_item = 0;
            // GetConsumedItem returns 0 when nothing was consumed, and the first condition below
            // rejects that case.
            recover_item = pokeParam.GetConsumedItem();
            
            // The three tests are joined with && and checked left to right, so IsNuts is not
            // called for item 0, and a unit that already holds an item (GetItem not 0) is skipped.
            if (recover_item != 0 
             && HandlerCommon.GetBattleCalc(args).IsNuts(recover_item) == true
             && pokeParam.GetItem() == 0)
            {
                // Because || short-circuits, IsOccurPer(args, 50) is only called when
                // CommonIsShineLocalWeather returns false. Under that weather the restore goes
                // ahead without a roll.
                if (CommonIsShineLocalWeather(args, pokeID) == true
                 || IsOccurPer(args, 50) == true)
                {
                    var descriptor = new FromEventSetItemDescription();

                    descriptor.UserPokeID = (byte)pokeID;
                    descriptor.TargetPokeID = (byte)pokeID;
                    descriptor.ItemID = recover_item;
                    // IsClearConsume asks SetItem to clear the consumed-item record along with
                    // setting the item.
                    descriptor.IsClearConsume = true;
                    descriptor.IsDisplayTokuseiWindow = true;

                    // The Set message takes two arguments, the holder's ID and then the restored
                    // item's ID, in that order.
                    descriptor.SuccessMessage.Setup(BattleStringType.Set);
                    descriptor.SuccessMessage.AddArg((int)pokeID);
                    descriptor.SuccessMessage.AddArg(recover_item);

                    HandlerCommon.SetItem(args, descriptor);
                }
            }
        }

        private static (EventHandlerTable[], uint) ADD_HeavyMetal()
        {
            EventHandlerTable[] HeavyMetal =
            {
                new EventHandlerTable { EventId = EventID.WeightRatio, Handler = Handler_HeavyMetal },
            };
            return (HeavyMetal, (uint)HeavyMetal.Length);
        }

        /// <summary>
        /// Multiplies the Ratio event variable by 2 during WeightRatio, and only for the holder.
        /// For example, a ratio of 1.0 becomes 2.0.
        /// </summary>
        private static void Handler_HeavyMetal(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) == pokeID)
            {
                HandlerCommon.MulEventVar(args, EventVarLabel.Ratio, Fx32.FromDouble(2.0));
            }
        }

        private static (EventHandlerTable[], uint) ADD_LightMetal()
        {
            EventHandlerTable[] LightMetal =
            {
                new EventHandlerTable { EventId = EventID.WeightRatio, Handler = Handler_LightMetal },
            };
            return (LightMetal, (uint)LightMetal.Length);
        }

        /// <summary>
        /// Halves Ratio for the holder during WeightRatio; for example, 1.0 becomes 0.5. Because
        /// both metal handlers multiply, a ratio that passes through both ends up unchanged.
        /// </summary>
        private static void Handler_LightMetal(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) == pokeID)
            {
                HandlerCommon.MulEventVar(args, EventVarLabel.Ratio, Fx32.FromDouble(0.5));
            }
        }

        private static (EventHandlerTable[], uint) ADD_Amanojaku()
        {
            EventHandlerTable[] Amanojaku =
            {
                new EventHandlerTable { EventId = EventID.RankvalueChange, Handler = Handler_Amanojaku },
            };
            return (Amanojaku, (uint)Amanojaku.Length);
        }

        /// <summary>
        /// Reverses the sign of a rank change aimed at the holder. For example, a Volume of -2
        /// becomes +2 and a Volume of +1 becomes -1.
        /// </summary>
        private static void Handler_Amanojaku(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != pokeID)
            {
                return;
            }

            // When StatusType, cast to byte, equals 8, Volume is left alone and the change goes
            // through as it was.
            if ((byte)HandlerCommon.GetEventVar(args, EventVarLabel.StatusType) != 8)
            {
                int value;

                value = HandlerCommon.GetEventVar(args, EventVarLabel.Volume);
                value *= -1;
                HandlerCommon.RewriteEventVar(args, EventVarLabel.Volume, value);
            }
        }

        private static (EventHandlerTable[], uint) ADD_Kinchoukan()
        {
            EventHandlerTable[] Kinchoukan =
            {
                new EventHandlerTable { EventId = EventID.MemberInPrev2, Handler = Handler_Kinchoukan_MemberIn },
                new EventHandlerTable { EventId = EventID.ChangeTokuseiAfter, Handler = Handler_Kinchoukan_MemberIn },
            };
            return (Kinchoukan, (uint)Kinchoukan.Length);
        }

        /// <summary>
        /// Both MemberInPrev2 and ChangeTokuseiAfter route here. Work slot 0 makes the announcement
        /// and the skip-check attachment happen once per handler instance.
        /// </summary>
        private static void Handler_Kinchoukan_MemberIn(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != pokeID)
            {
                return;
            }

            // A nonzero slot 0 means this handler has already run; the slot is set to 1 at the end
            // of this method.
            if (HandlerCommon.GetWorkValue(args, 0) != 0)
            {
                return;
            }

            // The message argument is the opponent side of the holder, cast to byte, not the
            // holder's own side.
            BattleSide side = HandlerCommon.PokeIDtoOpponentSide(args, pokeID);

            // This overload of TokuseiWindow_In also takes the number from CommonGetTokuseiNo.
            HandlerCommon.TokuseiWindow_In(args, pokeID, CommonGetTokuseiNo(args));

            var message = new FromEventMessageDescription();
            message.PokeID = (byte)pokeID;
            message.Message.Setup(BattleStringType.Std);
            message.Message.AddArg((byte)side);
            HandlerCommon.Message(args, message);

            HandlerCommon.TokuseiWindow_Out(args, pokeID);

            // Attaches the Kinchoukan skip-check handler after the window closes. Setting slot 0
            // last means the one-time guard only takes hold once every earlier step has run.
            HandlerCommon.AttachSkipCheckHandler(args, SkipCheckHandlerID.Kinchoukan);
            HandlerCommon.SetWorkValue(args, 0, 1);
        }

        private static (EventHandlerTable[], uint) ADD_KagakuHenkaGas()
        {
            EventHandlerTable[] KagakuHenkaGas =
            {
                new EventHandlerTable { EventId = EventID.MemberInPrev1, Handler = Handler_KagakuHenkaGas_Start },
                new EventHandlerTable { EventId = EventID.TokuseiDisable, Handler = Handler_KagakuHenkaGas_End },
                new EventHandlerTable { EventId = EventID.ChangeTokuseiBeforeForce, Handler = Handler_KagakuHenkaGas_End },
            };
            return (KagakuHenkaGas, (uint)KagakuHenkaGas.Length);
        }

        /// <summary>
        /// When the holder enters, adds the NeutralizingGas field effect and ties it to the holder.
        /// </summary>
        private static void Handler_KagakuHenkaGas_Start(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != pokeID)
            {
                return;
            }

            var descriptor = new FieldEffectAddDescription();

            descriptor.PokeID = (byte)pokeID;
            descriptor.Effect = FieldEffectType.NeutralizingGas;
            // SickCont.MakePoke receives the holder's ID for both arguments, and IsAddDependPoke
            // is set, so the effect is registered as depending on the holder.
            descriptor.Cont = SickCont.MakePoke((byte)pokeID,(byte)pokeID);
            descriptor.IsAddDependPoke = true;
            descriptor.IsDisplayTokuseiWindow = true;
            descriptor.SuccessMessage.Setup(BattleStringType.Std);
            descriptor.SuccessMessage.AddArg((int)pokeID);

            HandlerCommon.AddFieldEffect(args, descriptor);
        }

        /// <summary>
        /// Handles both TokuseiDisable and ChangeTokuseiBeforeForce. It removes the NeutralizingGas
        /// entry whose DependPoke is the holder's unit, which is the pairing that the start handler
        /// set up.
        /// </summary>
        private static void Handler_KagakuHenkaGas_End(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != pokeID)
            {
                return;
            }

            var descriptor = new FromEventFieldEffectRemoveDescription();

            descriptor.Effect = FieldEffectType.NeutralizingGas;
            descriptor.DependPoke = HandlerCommon.GetUnitParam(args, pokeID);

            HandlerCommon.RemoveFieldEffect(args, descriptor);
        }

        private static (EventHandlerTable[], uint) ADD_Jukusei()
        {
            EventHandlerTable[] Jukusei =
            {
                new EventHandlerTable { EventId = EventID.CheckKinomiEffectUp, Handler = Handler_Jukusei_KinomiCheck },
            };
            return (Jukusei, (uint)Jukusei.Length);
        }

        /// <summary>
        /// Sets two flags during CheckKinomiEffectUp, and only for the holder. The handler reads
        /// neither result and does not branch on them.
        /// </summary>
        private static void Handler_Jukusei_KinomiCheck(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != pokeID)
            {
                return;
            }

            HandlerCommon.RewriteEventVar(args, EventVarLabel.SpEffectKinomiDown, true);
            HandlerCommon.RewriteEventVar(args, EventVarLabel.KinomiEffectUpFlag, true);
        }

        private static (EventHandlerTable[], uint) ADD_Kawarimono()
        {
            EventHandlerTable[] Kawarimono =
            {
                new EventHandlerTable { EventId = EventID.MemberIn, Handler = Handler_Hensin },
            };
            return (Kawarimono, (uint)Kawarimono.Length);
        }

        /// <summary>
        /// Runs on MemberIn. It targets the front unit at the position facing the holder, and it
        /// stops if either the holder or that target is dead.
        /// </summary>
        private static void Handler_Hensin(EventHandlerArgs args, uint pokeID)
        {
            BattleEngine.Core.Types.PokePosition pos;
            BattleEngine.Core.Types.PokePosition pos_target;
            byte target_pokeID;
            BattleUnit targetPokeParam;
            BattleUnit pokeParam;

            {
                if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != pokeID)
                {
                    return;
                }
            }

            {
                pos = HandlerCommon.PokeIDtoPokePos(args, pokeID);
                // GetFacedPokePos maps the holder's position to its opposite. GetFrontPokeID then
                // picks the unit standing at that opposite position.
                pos_target = HandlerCommon.GetFacedPokePos(args, pos);
            }

            {
                target_pokeID = HandlerCommon.GetFrontPokeID(args, pos_target);
                targetPokeParam = HandlerCommon.GetUnitParam(args, target_pokeID);
                pokeParam = HandlerCommon.GetUnitParam(args, pokeID);
                // Both units are fetched before this check, so a dead holder and a dead target
                // cancel the transformation the same way.
                if (pokeParam.IsDead() || targetPokeParam.IsDead())
                {
                    return;
                }
            }

            var descriptor = new FromEventHensinDescription();

            descriptor.UserPokeID = (byte)pokeID ;
            descriptor.TargetPokeID = target_pokeID;
            descriptor.IsDisplayTokuseiWindow = true;
            // The Set message takes the holder's ID followed by the target's ID.
            descriptor.SuccessMessage.Setup(BattleStringType.Set);
            descriptor.SuccessMessage.AddArg((int)pokeID);
            descriptor.SuccessMessage.AddArg(target_pokeID);

            HandlerCommon.Hensin(args, descriptor);
        }

        private static (EventHandlerTable[], uint) ADD_Illusion()
        {
            EventHandlerTable[] Illusion =
            {
                new EventHandlerTable { EventId = EventID.WazaDmgReaction, Handler = Handler_Illusion_Damage },
                new EventHandlerTable { EventId = EventID.TokuseiDisable, Handler = Handler_Illusion_Ieki },
                new EventHandlerTable { EventId = EventID.ChangeTokuseiBefore, Handler = Handler_Illusion_ChangeTok },
            };
            return (Illusion, (uint)Illusion.Length);
        }

        /// <summary>
        /// Fires on damage reaction when the holder is the defender. It does not fire when
        /// MigawariFlag is above zero, so hits with that flag set leave the disguise in place.
        /// </summary>
        private static void Handler_Illusion_Damage(EventHandlerArgs args, uint pokeID)
        {
            if ((HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef) != pokeID)
             || (HandlerCommon.GetEventVar(args, EventVarLabel.MigawariFlag) > 0))
            {
                return;
            }

            Common_IllusionBreak(args, pokeID);
        }

        private static void Handler_Illusion_Ieki(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != pokeID)
            {
                return;
            }

            Common_IllusionBreak(args, pokeID);
        }

        private static void Handler_Illusion_ChangeTok(EventHandlerArgs args, uint pokeID)
        {
            // Skipped when the incoming ability, TokuseiNext, equals this handler's own SubID.
            // Changing to the same ability therefore keeps the disguise.
            if ((HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != pokeID)
             || (HandlerCommon.GetEventVar(args, EventVarLabel.TokuseiNext) == HandlerCommon.GetSubID(args)))
            {
                return;
            }

            Common_IllusionBreak(args, pokeID);
        }

        /// <summary>
        /// The common end point of all three Illusion handlers. BreakIllusion is only requested
        /// while IsFakeEnable is true, so further triggers after the illusion ends do nothing.
        /// </summary>
        private static void Common_IllusionBreak(EventHandlerArgs args, uint pokeID)
        {
            BattleUnit unit = HandlerCommon.GetUnitParam(args, pokeID);

            if (unit.IsFakeEnable() == true)
            {
                var descriptor = new FromEventBreakIllusionDescription();

                descriptor.TargetPokeID = (byte)pokeID;

                HandlerCommon.BreakIllusion(args, descriptor);
            }
        }

        private static (EventHandlerTable[], uint) ADD_GoodLuck()
        {
            EventHandlerTable[] GoodLuck =
            {
                new EventHandlerTable { EventId = EventID.WazaHitRatio, Handler = Handler_GoodLuck },
            };
            return (GoodLuck, (uint)GoodLuck.Length);
        }

        /// <summary>
        /// Has no holder check. Any attacker that IsFriendPokeID counts as a friend of the holder
        /// gets its WazaHitRatio multiplied by 1.1; for example, 1.0 becomes 1.1.
        /// </summary>
        private static void Handler_GoodLuck(EventHandlerArgs args, uint pokeID)
        {
            uint poke_id_atk = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk);

            if (HandlerCommon.IsFriendPokeID(args, pokeID, poke_id_atk) == true)
            {
                HandlerCommon.MulEventVar(args, EventVarLabel.Ratio, Fx32.FromDouble(1.1));
            }
        }

        private static (EventHandlerTable[], uint) ADD_MentalVeil()
        {
            EventHandlerTable[] MentalVeil =
            {
                new EventHandlerTable { EventId = EventID.AddsickCheckfail, Handler = Handler_MentalVeil_Check },
                new EventHandlerTable { EventId = EventID.AddsickFailed, Handler = Handler_MentalVeil_Failed },
            };
            return (MentalVeil, (uint)MentalVeil.Length);
        }

        /// <summary>
        /// Guards the holder's friends against sicknesses for which IsMentalSickID returns true.
        /// Other sickness IDs, and defenders that are not friends, pass through with no change.
        /// </summary>
        private static void Handler_MentalVeil_Check(EventHandlerArgs args, uint pokeID)
        {
            uint poke_id_def = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef);
            WazaSick sick_id = (WazaSick)(ushort)HandlerCommon.GetEventVar(args, EventVarLabel.SickId);

            if ((HandlerCommon.IsFriendPokeID(args, pokeID, poke_id_def) == false)
             || (HandlerCommon.GetBattleCalc(args).IsMentalSickID(sick_id) == false))
            {
                return;
            }

            // The outcome of the TargetFlag rewrite goes into work slot 0 as 1 or 0. TargetTokusei
            // is marked only when that rewrite succeeded.
            bool is_set = HandlerCommon.RewriteEventVar(args, EventVarLabel.TargetFlag, true);

            HandlerCommon.SetWorkValue(args, 0, (is_set ? 1 : 0));
            if (is_set == true)
            {
                HandlerCommon.RewriteEventVar(args, EventVarLabel.TargetTokusei, true);
            }
        }

        private static void Handler_MentalVeil_Failed(EventHandlerArgs args, uint pokeID)
        {
            // Hands the failure step to Common_FriendSickFailed with a final argument of 0.
            Common_FriendSickFailed(args, pokeID, 0);
        }

        private static (EventHandlerTable[], uint) ADD_FlowerVeil()
        {
            EventHandlerTable[] FlowerVeil =
            {
                new EventHandlerTable { EventId = EventID.RankeffLastCheck, Handler = Handler_FlowerVeil_Check },
                new EventHandlerTable { EventId = EventID.RankeffFailed, Handler = Handler_FlowerVeil_Guard },
                new EventHandlerTable { EventId = EventID.AddsickCheckfail, Handler = Handler_FlowerVeil_SickCheck },
                new EventHandlerTable { EventId = EventID.AddsickFailed, Handler = Handler_FlowerVeil_SickFailed },
                new EventHandlerTable { EventId = EventID.CheckInemuri, Handler = Handler_FlowerVeil_CheckInemuri },
            };
            return (FlowerVeil, (uint)FlowerVeil.Length);
        }

        /// <summary>
        /// Protects friends of the Grass type against stat drops in all stats through
        /// Common_RankDownGuard_Check. The ID passed is the affected unit's, not the holder's.
        /// </summary>
        private static void Handler_FlowerVeil_Check(EventHandlerArgs args, uint pokeID)
        {
            uint poke_id_target = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeId);

            if (Common_IsFlowerVeilTarget(args, pokeID, poke_id_target) == true)
            {
                Common_RankDownGuard_Check(args, poke_id_target, WazaRankEffect.AllStats);
            }
        }

        private static void Handler_FlowerVeil_Guard(EventHandlerArgs args, uint pokeID)
        {
            // Work slot 1 holds the serial of the last move that was guarded, so one move that
            // hits several friends produces a single guard response. A serial of 0 never counts as
            // a repeat.
            int waza_serial = HandlerCommon.GetEventVar(args, EventVarLabel.WazaSerial);
            if ((waza_serial != 0)
             && (HandlerCommon.GetWorkValue(args, 1) == waza_serial))
            {
                return;
            }

            uint poke_id_target = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeId);

            Common_RankDownGuard_Fixed(args, poke_id_target, pokeID, 0);

            // The serial is stored after the guard runs. For example, with serial 7 the first
            // failure guards and stores 7, and a second failure with serial 7 returns at the check
            // above.
            HandlerCommon.SetWorkValue(args, 1, waza_serial);
        }

        private static void Handler_FlowerVeil_SickCheck(EventHandlerArgs args, uint pokeID)
        {
            uint poke_id_def = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef);

            if (Common_IsFlowerVeilTarget(args, pokeID, poke_id_def)
             == false)
            {
                return;
            }

            uint poke_id_atk = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk);

            // A sickness that the defender inflicts on itself, where the attacker equals the
            // defender, is not blocked.
            if (poke_id_atk == poke_id_def)
            {
                return;
            }

            WazaSick sick_id = (WazaSick)(ushort)HandlerCommon.GetEventVar(args, EventVarLabel.SickId);

            // Only conditions for which BattleTypeUtility.IsPokeSick is true, plus Yawn, are
            // blocked; any other sickness ID returns here.
            if (!(BattleTypeUtility.IsPokeSick(sick_id)) && (sick_id != WazaSick.Yawn))
            {
                return;
            }

            bool is_set = HandlerCommon.RewriteEventVar(args, EventVarLabel.TargetFlag, true);

            // Slot 0 takes 1 or 0 from the TargetFlag rewrite. Slot 1 is left for the serial that
            // the failure handler uses to drop duplicates.
            HandlerCommon.SetWorkValue(args, 0, (is_set ? 1 : 0));
        }

        private static void Handler_FlowerVeil_SickFailed(EventHandlerArgs args, uint pokeID)
        {
            // Uses the same serial dedupe as Handler_FlowerVeil_Guard on work slot 1, so only one
            // failure response is given per move.
            int waza_serial = HandlerCommon.GetEventVar(args, EventVarLabel.WazaSerial);
            if ((waza_serial != 0)
             && (HandlerCommon.GetWorkValue(args, 1) == waza_serial))
            {
                return;
            }

            Common_FriendSickFailed(args, pokeID, 0);

            HandlerCommon.SetWorkValue(args, 1, waza_serial);
        }

        /// <summary>
        /// During CheckInemuri, sets TargetFlag for a Grass-type friend of the holder.
        /// </summary>
        private static void Handler_FlowerVeil_CheckInemuri(EventHandlerArgs args, uint pokeID)
        {
            uint poke_id_target = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeId);

            if (Common_IsFlowerVeilTarget(args, pokeID, poke_id_target) == true)
            {
                HandlerCommon.RewriteEventVar(args, EventVarLabel.TargetFlag, true);
            }
        }

        /// <summary>
        /// A unit qualifies only if IsFriendPokeID counts it as the holder's friend and it matches
        /// the Grass type. The friend test runs first, so non-friends are never looked up.
        /// </summary>
        private static bool Common_IsFlowerVeilTarget(EventHandlerArgs args, uint pokeID, uint targetPokeID)
        {
            if (HandlerCommon.IsFriendPokeID(args, pokeID, targetPokeID) == false)
            {
                return false;
            }

            BattleUnit unit = HandlerCommon.GetUnitParam(args, targetPokeID);

            return unit.IsMatchType(PokeType.Grass);
        }

        private static (EventHandlerTable[], uint) ADD_SweetVeil()
        {
            EventHandlerTable[] SweetVeil =
            {
                new EventHandlerTable { EventId = EventID.AddsickCheckfail, Handler = Handler_SweetVeil_PokeSick },
                new EventHandlerTable { EventId = EventID.AddsickFailed, Handler = Handler_SweetVeil_PokeSickFailed },
                new EventHandlerTable { EventId = EventID.CheckInemuri, Handler = Handler_SweetVeil_Inemuri },
            };
            return (SweetVeil, (uint)SweetVeil.Length);
        }

        /// <summary>
        /// Tries Sleep first and then Yawn on the friend defender. Each attempt writes its result
        /// to work slot 0.
        /// </summary>
        private static void Handler_SweetVeil_PokeSick(EventHandlerArgs args, uint pokeID)
        {
            uint poke_id_def = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef);

            if (HandlerCommon.IsFriendPokeID(args, pokeID, poke_id_def)
             == false)
            {
                return;
            }

            bool is_set;

            is_set = HandlerCommon.GuardWazaSick(args, poke_id_def, WazaSick.Sleep);
            HandlerCommon.SetWorkValue(args, 0, (is_set ? 1 : 0));
            // If Sleep was guarded, slot 0 stays at 1 and Yawn is not tried. Otherwise the Yawn
            // attempt overwrites slot 0, so a failed Sleep guard followed by a successful Yawn
            // guard leaves 1.
            if (is_set == true)
            {
                return;
            }

            is_set = HandlerCommon.GuardWazaSick(args, poke_id_def, WazaSick.Yawn);
            HandlerCommon.SetWorkValue(args, 0, (is_set ? 1 : 0));
        }

        private static void Handler_SweetVeil_PokeSickFailed(EventHandlerArgs args, uint pokeID)
        {
            Common_FriendSickFailed(args, pokeID, 0);
        }

        /// <summary>
        /// Unlike FlowerVeil, this sets TargetFlag for any friend, whatever its type.
        /// </summary>
        private static void Handler_SweetVeil_Inemuri(EventHandlerArgs args, uint pokeID)
        {
            uint poke_id_target = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeId);

            if (HandlerCommon.IsFriendPokeID(args, pokeID, poke_id_target) == true)
            {
                HandlerCommon.RewriteEventVar(args, EventVarLabel.TargetFlag, true);
            }
        }

        private static (EventHandlerTable[], uint) ADD_MirrorArmor()
        {
            EventHandlerTable[] MirrorArmor =
            {
                new EventHandlerTable { EventId = EventID.RankeffReflectCheck, Handler = Handler_MirrorArmor_Check },
                new EventHandlerTable { EventId = EventID.RankeffReflectFixed, Handler = Handler_MirrorArmor_Reflect },
            };
            return (MirrorArmor, (uint)MirrorArmor.Length);
        }

        /// <summary>
        /// Lists the causes that must not be reflected. Reflect sets Cause to MirrorArmor, so a
        /// change that was already reflected is not bounced again. That prevents two holders from
        /// passing a drop back and forth without end.
        /// </summary>
        private static bool CheckMirrorArmorCause(RankEffectCause cause)
        {
            return cause switch
            {
                RankEffectCause.MirrorArmor
               or RankEffectCause.Octolock
               => true,
                _ => false,
            };
        }

        /// <summary>
        /// Marks a stat drop for reflection only when the holder is the defender, the Volume is
        /// negative, the cause is not excluded, and the attacker is someone other than the holder.
        /// </summary>
        private static void Handler_MirrorArmor_Check(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef)
                != pokeID)
            {
                return;
            }

            int volume = HandlerCommon.GetEventVar(args, EventVarLabel.Volume);
            // Zero and positive volumes are rank raises or no change, and those are left as they
            // are.
            if (volume >= 0)
            {
                return;
            }

            var cause = (RankEffectCause)(byte)HandlerCommon.GetEventVar(args, EventVarLabel.RankeffectCause);
            if (CheckMirrorArmorCause(cause) == true)
            {
                return;
            }

            uint poke_id_atk = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk);

            // A drop the holder applies to itself is not reflected.
            if (poke_id_atk != pokeID)
            {
                HandlerCommon.RewriteEventVar(args, EventVarLabel.EffTargetFlag, true);
            }
        }

        private static void Handler_MirrorArmor_Reflect(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef)
                != pokeID)
            {
                return;
            }

            uint poke_id_atk = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk);
            WazaRankEffect type = (WazaRankEffect)(byte)HandlerCommon.GetEventVar(args, EventVarLabel.StatusType);
            int volume = HandlerCommon.GetEventVar(args, EventVarLabel.Volume);

            // An attacker ID of 0 returns before the descriptor is built, so no RankEffect is
            // issued.
            if (poke_id_atk == 0)
            {
                return;
            }

            var descriptor = new FromEventRankEffectDescription();
            descriptor.PokeID = (byte)pokeID;
            descriptor.RankType = type;
            // The same stat type and volume are sent back to the single attacker. For example, a
            // drop with Volume -1 on the holder becomes a drop with Volume -1 on the attacker.
            descriptor.RankVolume = (sbyte)volume;
            descriptor.Cause = RankEffectCause.MirrorArmor;
            descriptor.TargetPokeCount = 1;
            descriptor.TargetPokeID = new byte[] { (byte)poke_id_atk };
            descriptor.IsDisplayTokuseiWindow = true;
            // IsSpFailMessageDisplay is set along with the tokusei window on the reflected effect.
            descriptor.IsSpFailMessageDisplay = true;

            HandlerCommon.RankEffect(args, descriptor);
        }

        private static (EventHandlerTable[], uint) ADD_HooBukuro()
        {
            EventHandlerTable[] HooBukuro =
            {
                new EventHandlerTable { EventId = EventID.AfterItemequip, Handler = Handler_Hoobukuro },
            };
            return (HooBukuro, (uint)HooBukuro.Length);
        }

        /// <summary>
        /// After the holder equips an item, restores HP when KinomiFlag is nonzero and the item
        /// passes IsNuts.
        /// </summary>
        private static void Handler_Hoobukuro(EventHandlerArgs args, uint pokeID)
        {
            if ((HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != pokeID)
             || (HandlerCommon.GetEventVar(args, EventVarLabel.KinomiFlag) == 0))
            {
                return;
            }

            uint item = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.Item);

            if (HandlerCommon.GetBattleCalc(args).IsNuts((ushort)item) == false)
            {
                return;
            }

            var unit = HandlerCommon.GetUnitParam(args, pokeID);

            var descriptor = new RecoverHPDescription();

            descriptor.UserPokeID = (byte)pokeID;
            descriptor.TargetPokeID = (byte)pokeID;
            // The amount comes from QuotMaxHP with divisor 3, based on the unit's original max HP.
            // The ushort cast keeps the low 16 bits of the result.
            descriptor.RecoverHP = (ushort)HandlerCommon.GetBattleCalc(args).QuotMaxHP(unit.GetOriginalMaxHP(), 3);
            descriptor.IsDisplayTokuseiWindow = true;
            descriptor.SuccessMessage.Setup(BattleStringType.Set);
            descriptor.SuccessMessage.AddArg((int)pokeID);
            // The second message argument is this handler's SubID, not the item that was eaten.
            descriptor.SuccessMessage.AddArg(HandlerCommon.GetSubID(args));

            HandlerCommon.RecoverHP(args, descriptor);
        }

        private static (EventHandlerTable[], uint) ADD_HengenZizai()
        {
            EventHandlerTable[] HengenZizai =
            {
                new EventHandlerTable { EventId = EventID.WazaExeDecide, Handler = Handler_HengenZizai },
            };
            return (HengenZizai, (uint)HengenZizai.Length);
        }

        /// <summary>
        /// Just before the holder's move executes, the holder's type becomes the move's type as a
        /// single, pure type.
        /// </summary>
        private static void Handler_HengenZizai(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID)
            {
                return;
            }

            PokeType type = HandlerCommon.GetEventVar_WAZA_TYPE(args);
            // Type values of 18 or more, compared as a byte, return without any change to the
            // type.
            if ((byte)type >= 18)
            {
                return;
            }

            var descriptor = new FromEventChangePokeTypeDescription();

            descriptor.PokeID = (byte)pokeID;
            descriptor.NextType = PokeTypePair.MakePure(type);
            descriptor.ExTypeCause = ExTypeCause.None;
            descriptor.IsDisplayTokuseiWindow = true;

            HandlerCommon.ChangeType(args, descriptor);
        }

        private static (EventHandlerTable[], uint) ADD_BattleSwitch()
        {
            EventHandlerTable[] BattleSwitch =
            {
                new EventHandlerTable { EventId = EventID.WazaCallDecide, Handler = Handler_BattleSwitch },
            };
            return (BattleSwitch, (uint)BattleSwitch.Length);
        }

        /// <summary>
        /// Runs when the holder calls a move. It only acts for a unit where
        /// IsDaldedor(DevNo.Girugarudo) is true and HENSIN_Check is false.
        /// </summary>
        private static void Handler_BattleSwitch(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID)
            {
                return;
            }

            BattleUnit unit = HandlerCommon.GetUnitParam(args, pokeID);

            if (unit.IsDaldedor(DevNo.Girugarudo) == false
             || unit.HENSIN_Check() == true)
            {
                return;
            }

            WazaNo waza = (WazaNo)(ushort)HandlerCommon.GetEventVar(args, EventVarLabel.WazaId);
            FormNo current_form_no = FormNo.None;
            PokeParam p_poke = HandlerCommon.GetPokeParam(args, pokeID);

            // When GetPokeParam returns null, the current form stays FormNo.None and that value is
            // used for the comparison below.
            if (p_poke != null)
            {
                current_form_no = p_poke.GetFormNo();
            }

            FormNo next_form_no = current_form_no;

            // Kingusiirudo selects FormNo.None, and any move that IsDamage accepts selects
            // FormNo.SheimiSky. Other moves keep the current form, so no change happens. For
            // example, from FormNo.None, a damaging move leads to FormChange with SheimiSky.
            if (waza == WazaNo.Kingusiirudo)
            {
                next_form_no = FormNo.None;
            }
            else if (HandlerCommon.GetBattleCalc(args).IsDamage(waza) == true)
            {
                next_form_no = FormNo.SheimiSky;
            }

            // No form change is issued when the form would stay the same, so repeated moves of the
            // same kind do nothing.
            if (current_form_no == next_form_no)
            {
                return;
            }

            ushort tokuseiMessageResource;
            if (next_form_no == FormNo.None)
            {
                tokuseiMessageResource = 0;
            }
            else
            {
                tokuseiMessageResource = 0;
            }

            var descriptor = new FromEventFormChangeDescription();

            descriptor.PokeID = (byte)pokeID;
            descriptor.FormNo = next_form_no;
            descriptor.IsDisplayTokuseiWindow = true;
            // The success message is a Std message that uses the resource number chosen above.
            descriptor.SuccessMessage.Setup(BattleStringType.Std, tokuseiMessageResource);
            
            HandlerCommon.FormChange(args, descriptor);
        }

        private static (EventHandlerTable[], uint) ADD_DarkAura()
        {
            EventHandlerTable[] DarkAura =
            {
                new EventHandlerTable { EventId = EventID.MemberIn, Handler = Handler_DarkAura_MemberIn },
                new EventHandlerTable { EventId = EventID.ChangeTokuseiAfter, Handler = Handler_DarkAura_MemberIn },
                new EventHandlerTable { EventId = EventID.WazaPower, Handler = Handler_DarkAura },
            };
            return (DarkAura, (uint)DarkAura.Length);
        }

        /// <summary>
        /// Both MemberIn and ChangeTokuseiAfter show the entry message for the holder through
        /// Common_MemberInTokMessage with a final argument of 0.
        /// </summary>
        private static void Handler_DarkAura_MemberIn(EventHandlerArgs args, uint pokeID)
        {
            Common_MemberInTokMessage(args, pokeID, 0);
        }

        /// <summary>
        /// Has no holder check. It changes the power ratio of any Dark-type move during WazaPower
        /// while this handler is registered.
        /// </summary>
        private static void Handler_DarkAura(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar_WAZA_TYPE(args) != PokeType.Dark)
            {
                return;
            }

            // The ratio is applied only when the TokuseiFlag rewrite succeeds. A false result
            // leaves WazaPowerRatio unchanged.
            if (HandlerCommon.RewriteEventVar(args, EventVarLabel.TokuseiFlag, true) == false)
            {
                return;
            }

            // A nonzero AuraBreakFlag switches the ratio from 1.33 to 0.75. For example, a power
            // ratio of 1.0 becomes 1.33 normally and 0.75 when the flag is set.
            Fx32 ratio = (HandlerCommon.GetEventVar(args, EventVarLabel.AuraBreakFlag) != 0) ?
                Fx32.FromDouble(0.75) :
                Fx32.FromDouble(1.33);

            HandlerCommon.MulEventVar(args, EventVarLabel.WazaPowerRatio, ratio);
        }
    }
}
