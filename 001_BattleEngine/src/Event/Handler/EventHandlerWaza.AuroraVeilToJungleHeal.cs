/*
 * Supplies the event hooks for a group of moves: each ADD_ method returns a table pairing an
 * EventID with a static handler, and each handler reads event variables through HandlerCommon,
 * returns early unless the event concerns its own Pokémon, then rewrites variables or issues
 * effects such as damage, healing, status or side-effect removal. Handlers of one move share state
 * through work value slot 0, which holds a once-only marker for Hanabisenyou, the helped ally's ID
 * for Tedasuke and the next party index for FukuroDataki. Several handlers are reused across
 * tables, so a change to one also changes the behaviour of every other move that lists it.
 */
using System;
using BattleEngine.BattleEnv;
using BattleEngine.Core.Math;
using BattleEngine.Core.Types;
using BattleEngine.Field;
using BattleEngine.Daldedor.Party;
using BattleEngine.Daldedor.Status;
using BattleEngine.Daldedor.Unit;
using BattleEngine.Section;

namespace BattleEngine.Event.Handler
{
    /// <summary>
    /// Move-related event handlers (EVENT_AuroraVeil, EVENT_MeteorDrive, etc)
    /// </summary>
    public static partial class EventHandlerWaza
    {
        /// <summary>
        /// Aurora Veil.
        /// </summary>
        private static EventHandlerTable[] ADD_AuroraVeil()
        {
            // The check handler only decides whether the move fails, and the second handler
            // applies the veil once the move goes ahead.
            return new[]
            {
                new EventHandlerTable { EventId = EventID.WazaExecuteCheck3rd, Handler = Handler_AuroraVeil_CheckExe },
                new EventHandlerTable { EventId = EventID.UncategorizeWazaNoTarget, Handler = Handler_AuroraVeil }
            };
        }

        /// <summary>
        /// EVENT_AuroraVeil (CheckExe).
        /// </summary>
        private static void Handler_AuroraVeil_CheckExe(EventHandlerArgs args, uint pokeID)
        {
            // The check event fires for every registered handler, so the guard limits it to the
            // move user's own execution check.
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != pokeID)
                return;

            // Snow leaves the fail cause as it is; in any other weather the move fails.
            BattleWeather weather = HandlerCommon.GetWeather(args);
            if (weather == BattleWeather.Snow)
            {
                // Do nothing
            }
            else if ((MoveFailCause)HandlerCommon.GetEventVar(args, EventVarLabel.FailCause) == MoveFailCause.None)
            {
                // The fail cause is set only while it is still None, so a more specific cause
                // written by an earlier check is kept.
                HandlerCommon.RewriteEventVar(args, EventVarLabel.FailCause, (int)MoveFailCause.Other);
            }
        }

        /// <summary>
        /// EVENT_AuroraVeil.
        /// </summary>
        private static void Handler_AuroraVeil(EventHandlerArgs args, uint pokeID)
        {
            // The side effect lasts five turns and is owned by the user's ID.
            SickCont sickCont = SickCont.MakeTurn(pokeID, 5);
            BattleSide side = HandlerCommon.PokeIDtoSide(args, pokeID);
            // WazaFlag is raised only when the side-effect helper reports success, so a failed
            // placement does not count as the move doing something.
            bool res = Common_SideEffectStdMsg(args, pokeID, side, BtlSideEffect.AuroraVeil, sickCont, 0);
            if (res)
            {
                HandlerCommon.RewriteEventVar(args, EventVarLabel.WazaFlag, true);
            }
        }

        /// <summary>
        /// Meteor Drive.
        /// </summary>
        private static EventHandlerTable[] ADD_MeteorDrive()
        {
            // The attach and detach handlers are a pair: whatever is attached at sequence start
            // must be removed at sequence end, or it would outlive the move.
            return new[]
            {
                new EventHandlerTable { EventId = EventID.WazaseqStart, Handler = Handler_MeteorDrive_WazaSeqStart },
                new EventHandlerTable { EventId = EventID.WazaseqEnd, Handler = Handler_MeteorDrive_WazaSeqEnd }
            };
        }

        /// <summary>
        /// EVENT_MeteorDrive_WazaSeqStart.
        /// </summary>
        private static void Handler_MeteorDrive_WazaSeqStart(EventHandlerArgs args, uint pokeID)
        {
            // Attaches the Katayaburi skip-check handler only while this Pokémon is the attacker
            // of the running move sequence.
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) == pokeID)
            {
                HandlerCommon.AttachSkipCheckHandler(args, SkipCheckHandlerID.Katayaburi);
            }
        }

        /// <summary>
        /// EVENT_MeteorDrive_WazaSeqEnd.
        /// </summary>
        private static void Handler_MeteorDrive_WazaSeqEnd(EventHandlerArgs args, uint pokeID)
        {
            // The end event is matched on PokeId rather than PokeIdAtk; the detach runs only when
            // that ID is this Pokémon.
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) == pokeID)
            {
                HandlerCommon.DetachSkipCheckHandler(args);
            }
        }

        /// <summary>
        /// Photon Geyser.
        /// </summary>
        private static EventHandlerTable[] ADD_PhotonGeyser()
        {
            // Reuses Meteor Drive's sequence start and end handlers, so Photon Geyser attaches and
            // detaches the same Katayaburi skip-check handler around its move.
            return new[]
            {
                new EventHandlerTable { EventId = EventID.WazaParam, Handler = Handler_PhotonGeyser_WazaParam },
                new EventHandlerTable { EventId = EventID.WazaseqStart, Handler = Handler_MeteorDrive_WazaSeqStart },
                new EventHandlerTable { EventId = EventID.WazaseqEnd, Handler = Handler_MeteorDrive_WazaSeqEnd }
            };
        }

        /// <summary>
        /// EVENT_PhotonGeyser_WazaParam.
        /// </summary>
        private static void Handler_PhotonGeyser_WazaParam(EventHandlerArgs args, uint pokeID)
        {
            // Only the user's own move parameter event is changed.
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != pokeID)
            {
                return;
            }

            BattleUnit unitParam = HandlerCommon.GetUnitParam(args, pokeID);
            // The comparison is strict, so when Attack equals Sp. Atk the damage type already in
            // PhysEspFlag is kept; only a higher Attack makes the move physical.
            if (unitParam.GetAttack() > unitParam.GetSPAttack())
            {
                HandlerCommon.RewriteEventVar(args, EventVarLabel.PhysEspFlag, (int)WazaDamageType.Physic);
            }
        }

        /// <summary>
        /// Hanabisenyou: the user loses half of its max HP.
        /// </summary>
        private static EventHandlerTable[] ADD_Hanabisenyou()
        {
            // Both paths end in the same self-damage, whether damage is determined or the move has
            // no effect.
            return new[]
            {
                new EventHandlerTable { EventId = EventID.WazaDmgDetermine, Handler = Handler_Hanabisenyou_DmgDetermine },
                new EventHandlerTable { EventId = EventID.WazaExecuteNoEffect, Handler = Handler_Hanabisenyou_NoEffect }
            };
        }

        /// <summary>
        /// EVENT_Hanabisenyou_DmgDetermine.
        /// </summary>
        private static void Handler_Hanabisenyou_DmgDetermine(EventHandlerArgs args, uint pokeID)
        {
            // Work value slot 0 starts at 0 and is set to 1 by the reaction, so the
            // damage-determine path inflicts the recoil at most once even if the event fires again
            // for further targets.
            if((HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) == pokeID) && (HandlerCommon.GetWorkValue(args, 0) == 0))
            {
                Common_HanabisenyouReaction(args, pokeID);
            }
        }

        /// <summary>
        /// EVENT_Hanabisenyou_NoEffect.
        /// </summary>
        private static void Handler_Hanabisenyou_NoEffect(EventHandlerArgs args, uint pokeID)
        {
            // The no-effect path checks only the Pokémon ID and not work value slot 0.
            if(HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) == pokeID)
            {
                Common_HanabisenyouReaction(args, pokeID);
            }
        }

        /// <summary>
        /// Deals self-damage derived from the user's own max HP and records in slot 0 that it has
        /// already been applied.
        /// </summary>
        private static void Common_HanabisenyouReaction(EventHandlerArgs args, uint pokeID)
        {
            // The marker is written before the damage is issued, so any later damage-determine
            // event during the same move already sees it.
            HandlerCommon.SetWorkValue(args, 0, 1);

            BattleUnit unitParam = HandlerCommon.GetUnitParam(args, pokeID);
            // The amount is based on the original max HP, not current HP, using a ratio of 50.
            uint damage = BattleMath.MulRatioInt(unitParam.GetOriginalMaxHP(), 50);

            FromEventDamageDescription desc = new FromEventDamageDescription();
            desc.PokeID = (byte)pokeID;
            desc.TargetPokeID = (byte)pokeID;
            // The damage is narrowed to ushort here, so any value above 65535 would be truncated.
            desc.Damage = (ushort)damage;
            desc.DamageCause = DamageCause.Other;
            // User, target and damage cause all name the same Pokémon, which makes this
            // self-inflicted damage.
            desc.DamageCausePokeID = (byte)pokeID;
            
            HandlerCommon.Damage(args, desc);
        }

        /// <summary>
        /// NeraiUti: the move cannot be drawn to another target.
        /// </summary>
        private static EventHandlerTable[] ADD_NeraiUti()
        {
            // One handler answers the tempt-target check and the other answers the aim-target
            // check.
            return new[]
            {
                new EventHandlerTable { EventId = EventID.CheckTemptTargetEnable, Handler = Handler_NeraiUti_Tempt },
                new EventHandlerTable { EventId = EventID.CheckAimTargetEnable, Handler = Handler_NeraiUti_Aim }
            };
        }

        /// <summary>
        /// EVENT_NeraiUti_Tempt.
        /// </summary>
        private static void Handler_NeraiUti_Tempt(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != pokeID)
                return;

            // Writing false to Outvalue reports that tempting the target is not enabled for this
            // Pokémon's move.
            HandlerCommon.RewriteEventVar(args, EventVarLabel.Outvalue, false);
        }

        /// <summary>
        /// EVENT_NeraiUti_Aim.
        /// </summary>
        private static void Handler_NeraiUti_Aim(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != pokeID)
                return;

            // Setting GenFlag to true answers the aim-target check for this Pokémon.
            HandlerCommon.RewriteEventVar(args, EventVarLabel.GenFlag, true);
        }

        /// <summary>
        /// HaisuiNoJin: the user traps itself; fails if already used.
        /// </summary>
        private static EventHandlerTable[] ADD_HaisuiNoJin()
        {
            // The execution check and the effective handler cooperate through the HaisuiNoZin
            // continuous flag; the rank-effect value handler is shared with other moves.
            return new[]
            {
                new EventHandlerTable { EventId = EventID.WazaExecuteCheck2nd, Handler = Handler_HaisuiNoJin_ExeCheck },
                new EventHandlerTable { EventId = EventID.GetRankeffValue, Handler = Handler_GensiNoTikara },
                new EventHandlerTable { EventId = EventID.WazaExecuteEffective, Handler = Handler_HaisuiNoJin }
            };
        }

        /// <summary>
        /// EVENT_HaisuiNoJin_ExeCheck.
        /// </summary>
        private static void Handler_HaisuiNoJin_ExeCheck(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != pokeID)
                return;

            BattleUnit unitParam = HandlerCommon.GetUnitParam(args, pokeID);
            // The flag set by the effective handler makes every later use fail.
            if (unitParam.CONTFLAG_Get(ContFlag.HaisuiNoZin))
            {
                HandlerCommon.RewriteEventVar(args, EventVarLabel.FailCause, (int)MoveFailCause.Other);
            }
        }

        /// <summary>
        /// EVENT_HaisuiNoJin.
        /// </summary>
        private static void Handler_HaisuiNoJin(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != pokeID)
                return;

            BattleUnit unitParam = HandlerCommon.GetUnitParam(args, pokeID);

            // If the user is already Trapped, nothing is applied and HaisuiNoZin is not set, so
            // the execution check does not block a later use.
            if (unitParam.CheckSick(WazaSick.Trapped))
            {
                // Do nothing
            }
            else
            {
                AddSickDescription sickDesc = new AddSickDescription();
                sickDesc.PokeID = (byte)pokeID;
                sickDesc.TargetPokeID = (byte)pokeID;
                sickDesc.SickID = WazaSick.Trapped;
                // The trap is permanent and owned by the user.
                sickDesc.SickCont = SickCont.MakePermanent(pokeID);
                sickDesc.SpecialMessage.Setup(BattleStringType.Set, 0);
                // The message argument is the user's own ID, because the user traps itself.
                sickDesc.SpecialMessage.AddArg(unchecked((int)pokeID));

                // The condition is added before the flag is set; the flag is what the execution
                // check reads on later uses.
                HandlerCommon.AddSick(args, sickDesc);

                FromEventSetContFlagDescription flagDesc = new FromEventSetContFlagDescription();
                flagDesc.PokeID = (byte)pokeID;
                flagDesc.Flag = ContFlag.HaisuiNoZin;
                HandlerCommon.SetContFlag(args, flagDesc);
            }
        }

        /// <summary>
        /// DengekiKutibasi: doubled power if the target has not acted yet.
        /// </summary>
        private static EventHandlerTable[] ADD_DengekiKutibasi()
        {
            // Only the base-power stage is hooked, so the doubling feeds into later power
            // modifiers.
            return new[]
            {
                new EventHandlerTable { EventId = EventID.WazaPowerBase, Handler = Handler_DengekiKutibasi }
            };
        }

        /// <summary>
        /// EVENT_DengekiKutibasi
        /// </summary>
        private static void Handler_DengekiKutibasi(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID)
                return;

            // The defender ID comes back as int and is reinterpreted unchecked as uint.
            uint targetPokeID = unchecked((uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef));
            BattleUnit unitParamTarget = HandlerCommon.GetUnitParam(args, targetPokeID);
            
            // The target's ActionDone turn flag is what counts: a target that has not acted this
            // turn doubles the base power, for example 85 becomes 170.
            if (!unitParamTarget.TURNFLAG_Get(TurnFlag.ActionDone))
            {
                HandlerCommon.MulWazaBasePower(args, 2);
            }
        }

        /// <summary>
        /// RisingVolt: doubled power if the target stands on electric ground.
        /// </summary>
        private static EventHandlerTable[] ADD_RisingVolt()
        {
            // Hooks the base-power stage only.
            return new[]
            {
                new EventHandlerTable { EventId = EventID.WazaPowerBase, Handler = Handler_RisingVolt }
            };
        }

        /// <summary>
        /// EVENT_RisingVolt
        /// </summary>
        private static void Handler_RisingVolt(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID)
                return;

            uint targetPokeID = unchecked((uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef));
            
            // The ground check is made for the target, not the attacker.
            if (Common_CheckStandingOnGround(args, BattleGround.Electric, targetPokeID))
            {
                HandlerCommon.MulWazaBasePower(args, 2);
                // Effect index 1 is selected only in the boosted case; otherwise the default index
                // is left alone.
                Common_SetWazaEffectIndex(args, 1);
            }
        }

        /// <summary>
        /// Newton: power x1.5 under gravity.
        /// </summary>
        private static EventHandlerTable[] ADD_Newton()
        {
            // Hooks the power stage, which adjusts the WazaPowerRatio multiplier rather than
            // rewriting the base power.
            return new[]
            {
                new EventHandlerTable { EventId = EventID.WazaPower, Handler = Handler_Newton }
            };
        }

        /// <summary>
        /// EVENT_Newton
        /// </summary>
        private static void Handler_Newton(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID)
                return;

            if(HandlerCommon.CheckFieldEffect(args, FieldEffectType.Gravity))
            {
                // The ratio is multiplied by 1.5 in Fx32 fixed point, so it stacks with other
                // ratio modifiers instead of replacing them.
                HandlerCommon.MulEventVar(args, EventVarLabel.WazaPowerRatio, Fx32.FromDouble((double)1.5));
            }
        }

        /// <summary>
        /// Rapid Spin (こうそくスピン)
        /// </summary>
        private static EventHandlerTable[] ADD_KousokuSpin()
        {
            // Runs after damage on the side has been applied, so the hazards are cleared only
            // after the hit.
            return new[]
            {
                new EventHandlerTable { EventId = EventID.WazadmgSideAfter, Handler = Handler_KousokuSpin }
            };
        }

        /// <summary>
        /// EVENT_KousokuSpin.
        /// </summary>
        private static void Handler_KousokuSpin(EventHandlerArgs args, uint pokeID)
        {
            // Only the attacker's own damage event counts.
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID)
                return;

            BattleUnit myUnit = HandlerCommon.GetUnitParam(args, pokeID);
            // Leech Seed and Bind are each checked before a cure is requested, so CureSick is only
            // issued for conditions the user actually has.
            if (myUnit.CheckSick(WazaSick.LeechSeed))
            {
                CureSickDescription cureSickDesc = new CureSickDescription();
                cureSickDesc.PokeID = (byte)pokeID;
                cureSickDesc.TargetPokeCount = 1;
                // A single-target cure aimed at the user itself.
                cureSickDesc.TargetPokeID[0] = (byte)pokeID;
                cureSickDesc.Sick = (WazaSickExtended)WazaSick.LeechSeed;
                HandlerCommon.CureSick(args, cureSickDesc);
            }
            if (myUnit.CheckSick(WazaSick.Bind))
            {
                CureSickDescription cureSickDesc = new CureSickDescription();
                cureSickDesc.PokeID = (byte)pokeID;
                cureSickDesc.TargetPokeCount = 1;
                cureSickDesc.TargetPokeID[0] = (byte)pokeID;
                cureSickDesc.Sick = (WazaSickExtended)WazaSick.Bind;
                HandlerCommon.CureSick(args, cureSickDesc);
            }

            // The hazard removal always targets the user's own side, whether or not either cure
            // happened.
            SideEffectRemoveDescription desc = new SideEffectRemoveDescription();
            desc.PokeID = (byte)pokeID;
            desc.Side = HandlerCommon.PokeIDtoSide(args, pokeID);
            // Construct sizes and clears the flag array before individual bits are set, so only
            // the four hazard bits below are requested for removal.
            BitFlagArray.Construct(desc.Flags, (byte)desc.Flags.Length);
            BitFlagArray.Set(desc.Flags, (uint)BtlSideEffect.Spikes);
            BitFlagArray.Set(desc.Flags, (uint)BtlSideEffect.ToxicSpikes);
            BitFlagArray.Set(desc.Flags, (uint)BtlSideEffect.StealthRock);
            BitFlagArray.Set(desc.Flags, (uint)BtlSideEffect.StickyWeb);
            HandlerCommon.RemoveSideEffect(args, desc);
        }

        /// <summary>
        /// Helping Hand (てだすけ)
        /// </summary>
        private static EventHandlerTable[] ADD_Tedasuke()
        {
            // The registered handlers cover accuracy, hidden-target checks, move readiness, power
            // and turn start; Ready stores the helped ally and WazaPow reads it.
            return new[]
            {
                new EventHandlerTable { EventId = EventID.SkipAvoidCheck, Handler = Handler_Tedasuke_SkipAvoid },
                new EventHandlerTable { EventId = EventID.CheckPokeHide, Handler = Handler_Tedasuke_CheckHide },
                new EventHandlerTable { EventId = EventID.UncategorizeWaza, Handler = Handler_Tedasuke_Ready },
                new EventHandlerTable { EventId = EventID.WazaPower, Handler = Handler_Tedasuke_WazaPow },
                new EventHandlerTable { EventId = EventID.TurncheckBegin, Handler = Handler_Tedasuke_TurnCheck }
            };
        }

        /// <summary>
        /// EVENT_Tedasuke_SkipAvoid
        /// </summary>
        private static void Handler_Tedasuke_SkipAvoid(EventHandlerArgs args, uint pokeID)
        {
            // Hitall is set only for moves where this Pokémon is the attacker.
            if(HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) == pokeID)
            {
                HandlerCommon.RewriteEventVar(args, EventVarLabel.Hitall, true);
            }
        }

        /// <summary>
        /// EVENT_Tedasuke_CheckHide
        /// </summary>
        private static void Handler_Tedasuke_CheckHide(EventHandlerArgs args, uint pokeID)
        {
            // Setting Result to false means the target is not treated as hidden for this Pokémon's
            // move.
            if(HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) == pokeID)
            {
                HandlerCommon.RewriteEventVar(args, EventVarLabel.Result, false);
            }
        }

        /// <summary>
        /// Whether Helping Hand succeeds.
        /// </summary>
        private static bool Tedasuke_IsSuccess(EventHandlerArgs args, uint pokeID)
        {
            // The move succeeds only when the user's client has more than one front position, so
            // in a single-position battle it always fails.
            BattleEnv.BattleEnv battleEnv = (BattleEnv.BattleEnv)args.BattleEnv;
            BattleEnvUtil batEnvUtil = battleEnv.GetBattleEnvUtil();
            return batEnvUtil.GetFrontPosNum(HandlerCommon.PokeIDtoClientID(args, pokeID)) > 1;
        }
        
        /// <summary>
        /// Announces the help, stores the ally's ID and marks the move as successful.
        /// </summary>
        private static void Handler_Tedasuke_Ready(EventHandlerArgs args, uint pokeID)
        {
            if(HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID)
                return;
            
            // On failure WazaFlag is never set, so the move counts as doing nothing.
            if(!Tedasuke_IsSuccess(args, pokeID))
                return;
            
            // Only the first target slot is used.
            uint targetPokeID = unchecked((uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdTarget1));
            BattleUnit unitParamTarget = HandlerCommon.GetUnitParam(args, targetPokeID);
            
            // A fainted ally, or one that has already acted this turn, gets no help, and the move
            // is not flagged as successful.
            if(unitParamTarget.IsDead() || unitParamTarget.TURNFLAG_Get(TurnFlag.ActionDone))
                return;
            
            FromEventMessageDescription msgDesc = new FromEventMessageDescription();
            msgDesc.PokeID = (byte)pokeID;
            msgDesc.Message.Setup(BattleStringType.Set, 0);
            msgDesc.Message.AddArg(unchecked((int)pokeID));
            msgDesc.Message.AddArg(unchecked((int)targetPokeID));
            HandlerCommon.Message(args, msgDesc);
            // Work value slot 0 keeps the helped ally's ID for the power handler.
            HandlerCommon.SetWorkValue(args, 0, unchecked((int)targetPokeID));
 
            HandlerCommon.ConvertForIsolate(args);
            
            HandlerCommon.RewriteEventVar(args, EventVarLabel.WazaFlag, true);
        }

        private static void Handler_Tedasuke_WazaPow(EventHandlerArgs args, uint pokeID)
        {
            // Compares the attacker of the current power event with the stored ally ID rather than
            // pokeID, so the boost applies to the ally's move and not the user's; with Fx32 1.5 a
            // ratio of 1.0 becomes 1.5.
            if(HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) == (uint)(HandlerCommon.GetWorkValue(args, 0)))
            {
                HandlerCommon.MulEventVar(args, EventVarLabel.WazaPowerRatio, Fx32.FromFloat(1.5f));
            }
        }

        private static void Handler_Tedasuke_TurnCheck(EventHandlerArgs args, uint pokeID)
        {
            if(HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) == pokeID)
            {
                // When the turn check begins for this Pokémon, the factor is removed, which ends
                // the boost along with every other handler in this table.
                HandlerCommon.RemoveFactor(args);
            }
        }

        /// <summary>
        /// Beat Up (ふくろだたき)
        /// </summary>
        private static EventHandlerTable[] ADD_FukuroDataki()
        {
            // The hit-count handler sets how many strikes occur and resets the index; the
            // base-power handler runs once per strike and walks through the eligible members.
            return new[]
            {
                new EventHandlerTable { EventId = EventID.WazaHitCount, Handler = Handler_FukuroDataki },
                new EventHandlerTable { EventId = EventID.WazaPowerBase, Handler = Handler_FukuroDataki_Pow }
            };
        }

        /// <summary>
        /// Returns the idx-th eligible party member in party order, or null when no such member
        /// exists; the user is always eligible, and other members must be able to fight and have no
        /// PokeSick. Example: party of four with the user first, member 1 fainted and members 2 and
        /// 3 healthy gives idx 0 = user, 1 = member 2, 2 = member 3, 3 = null.
        /// </summary>
        private static BattleUnit Common_FukuroDataki_GetParam(EventHandlerArgs args, uint myPokeID, int idx)
        {
            BattleParty battlePartyData = HandlerCommon.GetPartyDataByPokeID(args, myPokeID);
            
            int battlePartyMemberCount = battlePartyData.GetMemberCount();
            
            // An index at or past the member count cannot match, so the loop is skipped.
            if(idx >= battlePartyMemberCount)
                return null;
            
            for(int i = 0; i < battlePartyMemberCount; i++)
            {
                bool eligible = false;
                
                BattleUnit battleUnit = battlePartyData.GetMemberDataConst((byte)i);
                
                if(battleUnit.GetID() == myPokeID)
                {
                    eligible = true;
                }
                else
                {
                    if(battleUnit.IsFightEnable() && battleUnit.GetPokeSick() == PokeSick.None)
                    {
                        eligible = true;
                    }
                }
                
                if(eligible)
                {
                    if(idx == 0)
                        return battleUnit;
                    
                    // Only eligible members use up the index, so ineligible ones are skipped
                    // without shifting the count.
                    idx--;
                }
            }
            
            return null;
        }

        private static void Handler_FukuroDataki(EventHandlerArgs args, uint pokeID)
        {
            if(HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID)
                return;
            
            int hitCount = 0;
            
            // Six is the largest index probed, so the hit count equals the number of eligible
            // members, capped at six.
            for(int i = 0; i < 6; i++)
            {
                if(Common_FukuroDataki_GetParam(args, pokeID, i) != null)
                {
                    hitCount++;
                }
            }
            
            // Falls back to a single hit if no member qualifies.
            if(hitCount == 0)
                hitCount = 1;
            
            HandlerCommon.RewriteEventVar(args, EventVarLabel.HitCount, hitCount);
            // Resets the member index so the first strike's power comes from the first eligible
            // member.
            HandlerCommon.SetWorkValue(args, 0, 0);
        }

        private static void Handler_FukuroDataki_Pow(EventHandlerArgs args, uint pokeID)
        {
            if(HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID)
                return;
            
            // Slot 0 holds the index of the member whose stats power this strike.
            int memberIdx = HandlerCommon.GetWorkValue(args, 0);
            BattleUnit battleUnit = Common_FukuroDataki_GetParam(args, pokeID, memberIdx);
            if(battleUnit == null)
            {
                // If the index runs past the eligible members, the user's own unit is used, so
                // there is always a unit to read.
                battleUnit = HandlerCommon.GetUnitParam(args, pokeID);
            }
            
            memberIdx++;
            // The index wraps back to 0 after 5, so a strike sequence longer than six would
            // restart at the first member.
            if(memberIdx >= 6)
            {
                memberIdx = 0;
            }
            HandlerCommon.SetWorkValue(args, 0, memberIdx);
            
            uint basicAttack = battleUnit.GetBasicAttack();
            // Integer arithmetic: a base Attack of 130 gives 5 + 13 = 18, and 55 gives 5 + 5 = 10.
            basicAttack = 5U + basicAttack / 10U;
            
            // The computed value replaces the move's power outright instead of scaling it.
            HandlerCommon.RewriteEventVar(args, EventVarLabel.WazaPower, unchecked((int)basicAttack));
        }

        /// <summary>
        /// Roost (はねやすめ)
        /// </summary>
        private static EventHandlerTable[] ADD_Haneyasume()
        {
            // Applies only once the move is confirmed effective.
            return new[]
            {
                new EventHandlerTable { EventId = EventID.WazaExecuteEffective, Handler = Handler_Haneyasume }
            };
        }

        /// <summary>
        /// EVENT_Haneyasume.
        /// </summary>
        private static void Handler_Haneyasume(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != pokeID)
                return;

            AddSickDescription desc = new AddSickDescription();
            desc.PokeID = (byte)pokeID;
            desc.TargetPokeID = (byte)pokeID;
            // The standard message for adding the condition is suppressed.
            desc.IsStandardMessageDisable = true;
            desc.SickID = WazaSick.Roost;
            // The duration comes from MakeTurnParam with 1 and 2, with its flag set to true.
            desc.SickCont = SickCont.MakeTurnParam(pokeID, 1, 2).WithFlag(true);
            HandlerCommon.AddSick(args, desc);
        }

        /// <summary>
        /// Heavy Slam
        /// </summary>
        private static EventHandlerTable[] ADD_HeavyBomber()
        {
            // Shares the hit-cancel and damage-process handlers from Fumituke; Heat Crash uses the
            // same three handlers.
            return new[]
            {
                new EventHandlerTable { EventId = EventID.WazaPowerBase, Handler = Handler_HeavyBomber },
                new EventHandlerTable { EventId = EventID.CalcHitCancel, Handler = Handler_Fumituke_HitCheckSkip },
                new EventHandlerTable { EventId = EventID.WazaDmgProc3, Handler = Handler_Fumituke_DamageProc }
            };
        }

        /// <summary>
        /// EVENT_HeavyBomber.
        /// </summary>
        private static void Handler_HeavyBomber(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID)
                return;

            FromEventGetWeightDescription desc = new FromEventGetWeightDescription();
            desc.PokeID = (byte)pokeID;
            // The weight comes from GetWeight rather than a raw stat, so anything that handler
            // accounts for applies to both sides.
            int myWeight = unchecked((int)HandlerCommon.GetWeight(args, desc));

            FromEventGetWeightDescription desc2 = new FromEventGetWeightDescription();
            desc2.PokeID = unchecked((byte)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef));
            int targetWeight = unchecked((int)HandlerCommon.GetWeight(args, desc2));

            // Integer division truncates: 200 against 45 gives 4, so power 100; a user lighter
            // than the target gives 0, which falls to power 40.
            int weightRatio = myWeight / targetWeight;
            uint wazaPower;

            // Ratios of five or more are all capped at the highest power.
            if (weightRatio >= 5)
            {
                wazaPower = 120;
            }
            else if (weightRatio == 4)
            {
                wazaPower = 100;
            }
            else if (weightRatio == 3)
            {
                wazaPower = 80;
            }
            else if (weightRatio == 2)
            {
                wazaPower = 60;
            }
            else
            {
                // Covers ratios of 0 and 1, meaning the user is less than twice the target's
                // weight.
                wazaPower = 40;
            }

            HandlerCommon.RewriteEventVar(args, EventVarLabel.WazaPower, unchecked((int)wazaPower));
        }

        /// <summary>
        /// Heat Crash
        /// </summary>
        private static EventHandlerTable[] ADD_HeatStamp()
        {
            // Uses the same handlers as Heavy Slam, so both moves take their power from the same
            // weight-ratio table.
            return new[]
            {
                new EventHandlerTable { EventId = EventID.WazaPowerBase, Handler = Handler_HeavyBomber },
                new EventHandlerTable { EventId = EventID.CalcHitCancel, Handler = Handler_Fumituke_HitCheckSkip },
                new EventHandlerTable { EventId = EventID.WazaDmgProc3, Handler = Handler_Fumituke_DamageProc }
            };
        }

        /// <summary>
        /// Simple Beam
        /// </summary>
        private static EventHandlerTable[] ADD_SimpleBeem()
        {
            // Works on every target at the uncategorized move stage.
            return new[]
            {
                new EventHandlerTable { EventId = EventID.UncategorizeWaza, Handler = Handler_SimpleBeem }
            };
        }

        /// <summary>
        /// EVENT_SimpleBeem.
        /// </summary>
        private static void Handler_SimpleBeem(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID)
                return;

            // Target IDs are stored in consecutive event variable labels starting at
            // PokeIdTarget1, so label PokeIdTarget1 + i gives the i-th target.
            int targetDaldedor = HandlerCommon.GetEventVar(args, EventVarLabel.TargetPokeCnt);
            ushort targetDaldedorArgOffset = (ushort)EventVarLabel.PokeIdTarget1;

            for (int i = 0; i < targetDaldedor; i++)
            {
                uint targetPokeID = unchecked((uint)HandlerCommon.GetEventVar(args, (EventVarLabel)((ushort)(targetDaldedorArgOffset + i))));
                BattleUnit target = HandlerCommon.GetUnitParam(args, targetPokeID);
                // Targets with the Namake ability are skipped without an attempt.
                if (target.GetTokuseiNo() == TokuseiNo.Namake)
                    continue;

                FromEventChangeTokuseiDescription desc = new FromEventChangeTokuseiDescription();
                desc.UserPokeID = unchecked((byte)pokeID);
                desc.TargetPokeID = unchecked((byte)targetPokeID);
                // Every other target gets its ability changed to Tanzyun.
                desc.TokuseiID = TokuseiNo.Tanzyun;
                desc.SuccessMessage.Setup(BattleStringType.Set, 0);
                desc.SuccessMessage.AddArg(unchecked((int)targetPokeID));
                desc.SuccessMessage.AddArg(86);
                // WazaFlag is set if any single target's ability change succeeds, even when others
                // fail.
                if (HandlerCommon.ChangeTokusei(args, desc) )
                {
                    HandlerCommon.RewriteEventVar(args, EventVarLabel.WazaFlag, true);
                }
            }
        }

        /// <summary>
        /// Clangorous Soul
        /// </summary>
        private static EventHandlerTable[] ADD_SoulBeat()
        {
            // Shares the rank-effect value handler; the execution check needs HP above a third,
            // and the HP cost is paid when the rank effect is fixed.
            return new[]
            {
                new EventHandlerTable { EventId = EventID.GetRankeffValue, Handler = Handler_GensiNoTikara },
                new EventHandlerTable { EventId = EventID.WazaExecuteCheck3rd, Handler = Handler_SoulBeat_CheckExe },
                new EventHandlerTable { EventId = EventID.WazaRankeffFixed, Handler = Handler_SoulBeat_Damage }
            };
        }

        /// <summary>
        /// EVENT_SoulBeat_CheckExe.
        /// </summary>
        private static void Handler_SoulBeat_CheckExe(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != pokeID)
                return;

            BattleUnit myUnit = HandlerCommon.GetUnitParam(args, pokeID);
            uint hp = myUnit.GetHP();

            // Fails unless current HP is strictly greater than QuotMaxHP of max HP by 3: if that
            // returns 100, HP 100 fails and 101 passes.
            if (!(hp > BattleCalcHelpers.QuotMaxHP(myUnit.GetOriginalMaxHP(), 3)))
            {
                HandlerCommon.RewriteEventVar(args, EventVarLabel.FailCause, (int)MoveFailCause.Other);
            }
        }

        /// <summary>
        /// EVENT_SoulBeat_Damage.
        /// </summary>
        private static void Handler_SoulBeat_Damage(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID)
                return;

            BattleUnit myUnit = HandlerCommon.GetUnitParam(args, pokeID);

            // The value is negated because ShiftHP takes a signed volume, and a negative one
            // lowers HP.
            int damage = unchecked(-(int)BattleCalcHelpers.QuotMaxHP(myUnit.GetOriginalMaxHP(), 3));

            FromEventShiftHPDescription desc = new FromEventShiftHPDescription();
            desc.PokeID = (byte)pokeID;
            desc.TargetPokeCount = 1;
            desc.TargetPokeID[0] = (byte)pokeID;
            desc.Volume[0] = damage;
            // Only one target entry is filled, and it is the user itself.
            desc.DamageCause = DamageCause.Other;

            HandlerCommon.ShiftHP(args, desc);
        }

        /// <summary>
        /// Dragon Darts
        /// </summary>
        private static EventHandlerTable[] ADD_DragonArrow()
        {
            // These handlers change the move's parameters, let its target move to an ally of the
            // defender, and handle the hit-count message.
            return new[]
            {
                new EventHandlerTable { EventId = EventID.WazaParam, Handler = Handler_DragonArrow_Param },
                new EventHandlerTable { EventId = EventID.CheckWazaTargetIncrease, Handler = Handler_DragonArrow_Inc },
                new EventHandlerTable { EventId = EventID.CheckHitcountMessage, Handler = Handler_DragonArrow_Msg }
            };
        }

        /// <summary>
        /// EVENT_DragonArrow_Param.
        /// </summary>
        private static void Handler_DragonArrow_Param(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != pokeID)
                return;

            // Sets HitSDFlag in the move's parameters for this Pokémon's use.
            HandlerCommon.RewriteEventVar(args, EventVarLabel.HitSDFlag, true);
        }

        /// <summary>
        /// EVENT_DragonArrow_Inc.
        /// </summary>
        private static void Handler_DragonArrow_Inc(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID)
                return;

            uint myPokeID = pokeID;
            uint targetPokeID = unchecked((uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef));
            uint testPokeID = unchecked((uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeId));

            // Reports that the target may move only when the candidate is a different Pokémon from
            // the user and on the same side as the original defender.
            if (testPokeID != myPokeID && HandlerCommon.IsFriendPokeID(args, testPokeID, targetPokeID))
            {
                HandlerCommon.RewriteEventVar(args, EventVarLabel.Outvalue, true);
            }
        }

        /// <summary>
        /// EVENT_DragonArrow_Msg.
        /// </summary>
        private static void Handler_DragonArrow_Msg(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != pokeID)
                return;

            // Clears MessageFlag for this Pokémon's hit-count message check.
            HandlerCommon.RewriteEventVar(args, EventVarLabel.MessageFlag, false);
        }

        /// <summary>
        /// Jungle Healing (ジャングルヒール)
        /// </summary>
        private static EventHandlerTable[] ADD_JungleHeal()
        {
            // A single handler performs both the healing and the status cure for every target.
            return new[]
            {
                new EventHandlerTable { EventId = EventID.UncategorizeWaza, Handler = Handler_JungleHeal }
            };
        }

        /// <summary>
        /// A target qualifies if HP recovery is possible or it has any PokeSick; the status alone
        /// is enough even when HP cannot be restored.
        /// </summary>
        private static bool JungleHeal_Check(EventHandlerArgs args, BattleUnit target)
        {
            CheckRecoverHPDescription desc = new CheckRecoverHPDescription();
            desc.Unit = target;
            HpRecoverFailCause failCause = HandlerCommon.CheckRecoverHP(args, desc);
            
            if(failCause == HpRecoverFailCause.None)
                return true;
            
            // Any nonzero PokeSick value counts as a status worth curing.
            return (ushort)target.GetPokeSick() != 0;
        }

        /// <summary>
        /// Heals a quarter of the target's original max HP and then cures every PokeSick; returns
        /// false without doing anything when the check fails.
        /// </summary>
        private static bool JungleHeal_Heal(EventHandlerArgs args, uint pokeID, uint targetPokeID)
        {
            BattleUnit targetParam = HandlerCommon.GetUnitParam(args, targetPokeID);
            
            if(!JungleHeal_Check(args, targetParam))
                return false;
            
            RecoverHPDescription hpDesc = new RecoverHPDescription();
            hpDesc.UserPokeID = unchecked((byte)pokeID);
            hpDesc.TargetPokeID = unchecked((byte)targetPokeID);
            // With a max HP of 200, a quarter would be 50, depending on QuotMaxHP's rounding.
            hpDesc.RecoverHP = unchecked((ushort)BattleCalcHelpers.QuotMaxHP(targetParam.GetOriginalMaxHP(), 4));
            hpDesc.SuccessMessage.Setup(BattleStringType.Set, 0);
            hpDesc.SuccessMessage.AddArg(unchecked((int)targetPokeID));
            HandlerCommon.RecoverHP(args, hpDesc);
            
            CureSickDescription sickDesc = new CureSickDescription();
            sickDesc.PokeID = unchecked((byte)pokeID);
            sickDesc.TargetPokeCount = 1;
            sickDesc.TargetPokeID[0] = unchecked((byte)targetPokeID);
            // AllPokeSick cures any status at once, so the cure is requested even when the target
            // has none.
            sickDesc.Sick = WazaSickExtended.AllPokeSick;
            HandlerCommon.CureSick(args, sickDesc);
            
            return true;
        }

        /// <summary>
        /// Applies the heal to each target and marks the move successful if at least one target was
        /// helped.
        /// </summary>
        private static void Handler_JungleHeal(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID)
                return;

            int targetDaldedor = HandlerCommon.GetEventVar(args, EventVarLabel.TargetPokeCnt);
            bool anyHelped = false;

            for (int i = 0; i < targetDaldedor; i++)
            {
                // Uses GetEventVarTarget to read the i-th target, whereas the Simple Beam loop
                // computes the label offset by hand.
                uint targetPokeID = GetEventVarTarget(args, i);
                // |= always calls JungleHeal_Heal, so every target is processed even after one has
                // already succeeded.
                anyHelped |= JungleHeal_Heal(args, pokeID, targetPokeID);
            }
            
            if(anyHelped)
            {
                // WazaFlag stays unset when no target could be healed or cured.
                HandlerCommon.RewriteEventVar(args, EventVarLabel.WazaFlag, true);
            }
        }
    }
}
