/*
 * Event handlers for a set of moves. Each ADD_ method returns a table that binds event IDs to
 * static handlers, and the engine calls those handlers with the event args and the owner's pokeID.
 * Most handlers first compare an event variable (PokeIdAtk or PokeId) with pokeID and return
 * early, so they act only for their own user. They read and rewrite event variables through
 * HandlerCommon and issue effects as description objects. Some moves split their work across
 * events, such as SittoNoHonoo's work slots and the Takuwaeru counters that Hakidasu reads.
 */
using BattleEngine.Action;
using BattleEngine.Core.Math;
using BattleEngine.Core.Types;
using BattleEngine.Event.Handler;
using BattleEngine.Daldedor.Status;
using BattleEngine.Daldedor.Unit;
using BattleEngine.Section;

namespace BattleEngine.Event.Handler
{
    public static partial class EventHandlerWaza
    {
        /// <summary>
        /// Has two outcomes, chosen by whether the user matches PokeType.Ghost. Ghost users put a
        /// permanent Curse on the first target and pay HP for it; other users get one Speed stage
        /// down and one stage up each in Attack and Defense.
        /// </summary>
        private static void Handler_Noroi(EventHandlerArgs args, uint pokeID)
        {
            // Acts only when this handler's owner is the attacker.
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != (int)pokeID) return;

            BattleUnit pp = HandlerCommon.GetUnitParam(args, pokeID);
            if (pp.IsMatchType(PokeType.Ghost))
            {
                // 呪い
                int hp = pp.GetHP();

                // With zero HP the curse is skipped, but the effect index is still set below.
                if (hp > 0)
                {
                    uint targetPokeID = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdTarget1);
                    // A target ID of zero means no target, so neither the curse nor the HP cost
                    // happens.
                    if (targetPokeID != 0u)
                    {
                        bool isHit = false;

                        AddSickDescription desc = new AddSickDescription() 
                        { 
                            PokeID = (byte)pokeID,
                            TargetPokeID = (byte)targetPokeID,
                            SickID = WazaSick.Curse,
                            SickCont = SickCont.MakePermanent(pokeID),
                        };

                        // The message takes two arguments, the user first and then the target.
                        desc.SpecialMessage.Setup(BattleStringType.Set, 0);
                        desc.SpecialMessage.AddArg((int)pokeID);
                        desc.SpecialMessage.AddArg((int)targetPokeID);

                        // AddSick reports whether the curse took hold. Both the HP cost and the
                        // success flag depend on it, so a failed curse costs nothing.
                        isHit = HandlerCommon.AddSick(args, desc);

                        if (isHit)
                        {
                            FromEventShiftHPDescription shiftHP_desc = new FromEventShiftHPDescription()
                            {
                                PokeID = (byte)pokeID,
                                TargetPokeCount = 1,
                                DamageCause = DamageCause.Curse
                            };

                            // The HP cost applies to the user itself, not to the cursed target.
                            shiftHP_desc.TargetPokeID[0] = (byte)pokeID;
                            // Passes the user's original max HP and 2 to QuotMaxHP and negates the
                            // result. ShiftHP therefore gets a negative volume, so the user loses
                            // HP.
                            shiftHP_desc.Volume[0] = (int)HandlerCommon.GetBattleCalc(args).QuotMaxHP(pp.GetOriginalMaxHP(), 2) * -1;

                            HandlerCommon.ShiftHP(args, shiftHP_desc);

                            // Success is reported only when the curse was added, not merely
                            // because the move was used.
                            HandlerCommon.RewriteEventVar(args, EventVarLabel.SucceededFlag, 1);
                        }
                    }
                }

                Common_SetWazaEffectIndex(args, 0);
            }
            else
            {
                // 呪い（ゴーストタイプ以外）
                bool isSucceeded = false;

                // Each of the three rank changes is tried whatever the others returned. The move
                // counts as succeeded if at least one of them applied, for example when Attack
                // rises but Speed is already at its floor.
                FromEventRankEffectDescription rank_desc_1_1 = new FromEventRankEffectDescription()
                {
                    PokeID = (byte)pokeID,
                    RankType = WazaRankEffect.Speed,
                    RankVolume = -1,
                    TargetPokeCount = 1,
                    ByWazaEffect = true,
                };
                rank_desc_1_1.TargetPokeID[0] = (byte)pokeID;
                if (HandlerCommon.RankEffect(args, rank_desc_1_1)) isSucceeded = true;

                FromEventRankEffectDescription rank_desc_1_2 = new FromEventRankEffectDescription()
                {
                    PokeID = (byte)pokeID,
                    RankType = WazaRankEffect.Attack,
                    RankVolume = 1,
                    TargetPokeCount = 1,
                    ByWazaEffect = true,
                };
                rank_desc_1_2.TargetPokeID[0] = (byte)pokeID;
                if (HandlerCommon.RankEffect(args, rank_desc_1_2)) isSucceeded = true;

                FromEventRankEffectDescription rank_desc_1_3 = new FromEventRankEffectDescription()
                {
                    PokeID = (byte)pokeID,
                    RankType = WazaRankEffect.Defense,
                    RankVolume = 1,
                    TargetPokeCount = 1,
                    ByWazaEffect = true,
                };
                rank_desc_1_3.TargetPokeID[0] = (byte)pokeID;
                if (HandlerCommon.RankEffect(args, rank_desc_1_3)) isSucceeded = true;

                Common_SetWazaEffectIndex(args, 0);

                if (isSucceeded)
                {
                    HandlerCommon.RewriteEventVar(args, EventVarLabel.SucceededFlag, 1);
                }
            }
        }

        /// <summary>
        /// Registers both a target-type rewrite and a power multiplier; the two handlers apply only
        /// on Psychic ground.
        /// </summary>
        private static EventHandlerTable[] ADD_WideForce()
        {
            EventHandlerTable[] array = new[]{
				new EventHandlerTable{ EventId = EventID.WazaParam, Handler = Handler_WideForce_WazaParam },
				new EventHandlerTable{ EventId = EventID.WazaPower, Handler = Handler_WideForce_Power },
			};
            return array;
        }

        private static void Handler_WideForce_WazaParam(EventHandlerArgs args, uint pokeID)
        {
            // This event names its Pokémon through PokeId rather than PokeIdAtk.
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != (int)pokeID) return;

            if (!Common_CheckStandingOnGround(args, BattleGround.Psychic, pokeID)) return;

            // Off Psychic ground this returns before this point, leaving the move's target type as
            // it was.
            HandlerCommon.RewriteEventVar(args, EventVarLabel.TargetType, 5);

            Common_SetWazaEffectIndex(args, 0);
        }
        private static void Handler_WideForce_Power(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != (int)pokeID) return;

            if (Common_CheckStandingOnGround(args, BattleGround.Psychic, pokeID))
            {
                // Multiplies the move's power ratio by 1.5 in fixed point, so a base ratio of 1.0
                // becomes 1.5. Off Psychic ground the ratio is left unchanged.
                HandlerCommon.MulEventVar(args, EventVarLabel.WazaPowerRatio, Fx32.FromFloat(1.5f));
            }
        }
        private static EventHandlerTable[] ADD_Denjiha()
        {
            EventHandlerTable[] array = new[]{
				new EventHandlerTable{ EventId = EventID.CheckAffinityEnable, Handler = Handler_Denjiha },
			};
            return array;
        }
        /// <summary>
        /// Sets AffinityCheckFlag to true when the owner is the attacker, so the type-affinity
        /// check is enabled for this move.
        /// </summary>
        private static void Handler_Denjiha(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) == (int)pokeID)
            {
                HandlerCommon.RewriteEventVar(args, EventVarLabel.AffinityCheckFlag, true);
            }
        }
        private static EventHandlerTable[] ADD_NayamiNoTane()
        {
            EventHandlerTable[] array = new[]{
				new EventHandlerTable{ EventId = EventID.NoeffectCheckL2, Handler = Handler_NayamiNoTane_NoEff },
				new EventHandlerTable{ EventId = EventID.UncategorizeWaza, Handler = Handler_NayamiNoTane },
			};
            return array;
        }

        /// <summary>
        /// Marks the move as having no effect when the defender's effective ability is Namake or
        /// Humin.
        /// </summary>
        private static void Handler_NayamiNoTane_NoEff(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != (int)pokeID) return;

            uint targetPokeID = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef);
            BattleUnit defUnit = HandlerCommon.GetUnitParam(args, targetPokeID);

            // Uses the effective ability number, so the current ability counts rather than the
            // base one.
            if (defUnit.GetEffectiveTokuseiNo() == TokuseiNo.Namake || defUnit.GetEffectiveTokuseiNo() == TokuseiNo.Humin)
            {
                HandlerCommon.RewriteEventVar(args, EventVarLabel.NoEffectFlag, true);
            }
        }

        /// <summary>
        /// Tries to change the first target's ability to Humin and reports success only if
        /// ChangeTokusei succeeds.
        /// </summary>
        private static void Handler_NayamiNoTane(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != (int)pokeID) return;

            uint targetPokeID = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdTarget1);

            FromEventChangeTokuseiDescription desc = new FromEventChangeTokuseiDescription()
            {
                UserPokeID = (byte)pokeID,
                TargetPokeID = (byte)targetPokeID,
                TokuseiID = TokuseiNo.Humin,
            };

            // The success message gets the target ID and then a constant argument.
            desc.SuccessMessage.Setup(BattleStringType.Set, 0);
            desc.SuccessMessage.AddArg((int)targetPokeID);
            desc.SuccessMessage.AddArg(15);

            if (HandlerCommon.ChangeTokusei(args, desc))
            {
                HandlerCommon.RewriteEventVar(args, EventVarLabel.SucceededFlag, 1);
            }
        }

        private static EventHandlerTable[] ADD_Yumekui()
        {
            EventHandlerTable[] array = new[]{
				new EventHandlerTable{ EventId = EventID.NoeffectCheckL2, Handler = Handler_Yumekui },
			};
            return array;
        }
        /// <summary>
        /// Marks the move as having no effect unless the defender is asleep.
        /// </summary>
        private static void Handler_Yumekui(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != (int)pokeID) return;

            uint targetPokeID = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef);
            BattleUnit defUnit = HandlerCommon.GetUnitParam(args, targetPokeID);

            // The IncludeZettaiNemuri mode makes that state count as asleep for this check.
            if (!defUnit.CheckNemuri(NemuriCheckMode.IncludeZettaiNemuri))
            {
                HandlerCommon.RewriteEventVar(args, EventVarLabel.NoEffectFlag, true);
            }
        }
        private static EventHandlerTable[] ADD_TriAttack()
        {
            EventHandlerTable[] array = new[]{
				new EventHandlerTable{ EventId = EventID.AddSick, Handler = Handler_TriAttack },
			};
            return array;
        }

        /// <summary>
        /// Picks one sickness at random from TriAttackSickTable, then sets a 20 percent chance to
        /// add it.
        /// </summary>
        private static void Handler_TriAttack(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != (int)pokeID) return;

            // GetRand gets the table length as its bound, and its result is used as an index into
            // that table.
            byte rnd = (byte)HandlerCommon.GetRand(args, (uint)TriAttackSickTable.Length);
            PokeSick sick = TriAttackSickTable[rnd];

            HandlerCommon.RewriteEventVar(args, EventVarLabel.AddSickId, (int)sick);
            HandlerCommon.RewriteEventVar(args, EventVarLabel.AddSickPercent, 20);

            BattleUnit poke = HandlerCommon.GetUnitParam(args, pokeID);
            // Builds a default duration for the chosen sickness for this user. It is written into
            // the first slot of the shared SickContAdrs work array, but only when that array
            // exists and is not empty.
            SickCont cont = HandlerCommon.GetBattleCalc(args).MakeDefaultPokeSickCont(sick, poke);
            SickCont[] contadrsWork = HandlerCommon.GetWorkObject<SickCont[]>(args, EventVarLabel.SickContAdrs);
            if (contadrsWork != null && contadrsWork.Length > 0) contadrsWork[0] = cont;
        }
        private static EventHandlerTable[] ADD_Nettou()
        {
            EventHandlerTable[] array = new[]{
				new EventHandlerTable{ EventId = EventID.DamageprocEndHitReal, Handler = Handler_Nettou },
			};
            return array;
        }
        /// <summary>
        /// After a real hit, thaws every target that is still alive and frozen.
        /// </summary>
        private static void Handler_Nettou(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != (int)pokeID) return;

            uint targetCnt = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.TargetPokeCnt);

            for (uint i = 0; i < targetCnt; i++)
            {
                // Reads target i by adding i to the PokeIdTarget1 label, so the target labels must
                // follow PokeIdTarget1 in order.
                uint targetPokeID = (uint)HandlerCommon.GetEventVar(args, (EventVarLabel)((uint)EventVarLabel.PokeIdTarget1 + i));
                BattleUnit targetPoke = HandlerCommon.GetUnitParam(args, targetPokeID);

                // Dead or unfrozen targets are skipped, so no cure is issued for them.
                if (!targetPoke.IsDead() && targetPoke.CheckSick(WazaSick.Freeze))
                {
                    CureSickDescription desc = new CureSickDescription()
                    {
                        Sick = WazaSickExtended.Freeze,
                        TargetPokeCount = 1,
                        PokeID = (byte)pokeID,
                    };
                    desc.TargetPokeID[0] = (byte)targetPokeID;
                    HandlerCommon.CureSick(args, desc);
                }
            }
        }
        private static EventHandlerTable[] ADD_UtakatanoAria()
        {
            EventHandlerTable[] array = new[]{
				new EventHandlerTable{ EventId = EventID.DamageprocEndHitReal, Handler = Handler_UtakatanoAria },
			};
            return array;
        }
        /// <summary>
        /// After a real hit, issues a burn cure on each target.
        /// </summary>
        private static void Handler_UtakatanoAria(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != (int)pokeID) return;
            // If either RinpunguardFlg or TikarazukuFlg is nonzero, the whole handler is skipped,
            // so no cure is issued for any target.
            if (HandlerCommon.GetEventVar(args, EventVarLabel.RinpunguardFlg) != 0 || HandlerCommon.GetEventVar(args, EventVarLabel.TikarazukuFlg) != 0) return;

            uint targetCnt = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.TargetPokeCnt);

            for (uint i = 0; i < targetCnt; i++)
            {
                uint targetPokeID = GetEventVarTarget(args, (int)i);

                // Unlike the freeze cure above, the target's state is not checked before the cure
                // is requested.
                CureSickDescription desc = new CureSickDescription()
                {
                    PokeID = (byte)pokeID,
                    Sick = WazaSickExtended.Burn,
                    TargetPokeCount = 1,
                };
                desc.TargetPokeID[0] = (byte)targetPokeID;

                HandlerCommon.CureSick(args, desc);
            }
        }
        private static EventHandlerTable[] ADD_Osyaberi()
        {
            EventHandlerTable[] array = new[]{
				new EventHandlerTable{ EventId = EventID.AddSick, Handler = Handler_Osyaberi },
			};
            return array;
        }
        private static void Handler_Osyaberi(EventHandlerArgs args, uint pokeID)
        {
        }
        private static EventHandlerTable[] ADD_Makituku()
        {
            EventHandlerTable[] array = new[]{
				new EventHandlerTable{ EventId = EventID.AddSick, Handler = Handler_Makituku },
				new EventHandlerTable{ EventId = EventID.WazasickStr, Handler = Handler_Makituku_Str },
			};
            return array;
        }
        /// <summary>
        /// Stores the move's sub ID as the parameter of the sickness duration held in the first
        /// work slot.
        /// </summary>
        private static void Handler_Makituku(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != (int)pokeID) return;

            SickCont[] workPtr = HandlerCommon.GetWorkObject<SickCont[]>(args, EventVarLabel.SickContAdrs);
            ushort subID = HandlerCommon.GetSubID(args);

            if (workPtr != null && workPtr.Length > 0)
            {
                // WithParam returns a value, and that value replaces slot 0. Without the
                // assignment back, the parameter would not reach the caller's array.
                workPtr[0] = workPtr[0].WithParam(subID);
            }
        }
        /// <summary>
        /// Fills in the message for a Bind sickness caused by one of the listed moves. The message
        /// takes the target ID and then the user ID.
        /// </summary>
        private static void Handler_Makituku_Str(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != (int)pokeID) return;
            // Other sicknesses reported through WazasickStr are ignored here.
            if (HandlerCommon.GetEventVar(args, EventVarLabel.SickId) != (int)WazaSick.Bind) return;

            // The sub ID is read as the move number, the same value that Handler_Makituku stores
            // into the duration.
            WazaNo wazano = (WazaNo)HandlerCommon.GetSubID(args);
            uint targetPokeID = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef);

            // Moves that Makituku_GetStr does not list return here, so they get no message.
            if (!Makituku_GetStr(out ushort strID, wazano)) return;

            StrParam str = HandlerCommon.GetWorkObject<StrParam>(args, EventVarLabel.WorkAdrs);
            // With no StrParam in the work slot, the message is left unset.
            if (str == null) return;

            str.Setup(BattleStringType.Set, strID);
            str.AddArg((int)targetPokeID);
            str.AddArg((int)pokeID);
        }
        /// <summary>
        /// Gives the string ID for a move through the out parameter. Returns true only for the ten
        /// moves in the second switch; any other move returns false.
        /// </summary>
        private static bool Makituku_GetStr(out ushort strID, WazaNo wazano)
        {
            strID = wazano switch
            {
                WazaNo.Makituku => 0,
                WazaNo.Simetukeru => 0,
                WazaNo.Honoonouzu => 0,
                WazaNo.Karadehasamu => 0,
                WazaNo.Sunazigoku => 0,
                WazaNo.Magumasutoomu => 0,
                WazaNo.Uzusio => 0,
                WazaNo.Matowarituku => 0,
                WazaNo.Torabasami => 0,
                WazaNo.Sandaapurizun => 0,
                _ => 0
            };

            return wazano switch
            {
                WazaNo.Simetukeru or WazaNo.Makituku or WazaNo.Honoonouzu or WazaNo.Karadehasamu
                 or WazaNo.Uzusio or WazaNo.Sunazigoku or WazaNo.Magumasutoomu or WazaNo.Matowarituku
                 or WazaNo.Torabasami or WazaNo.Sandaapurizun => true,
                _ => false
            };
        }
        /// <summary>
        /// Reuses the Makituku handlers for adding the sickness and its message. Adds two handlers
        /// of its own for targets that are Diving.
        /// </summary>
        private static EventHandlerTable[] ADD_Uzusio()
        {
            EventHandlerTable[] array = new[]{
				new EventHandlerTable{ EventId = EventID.AddSick, Handler = Handler_Makituku },
				new EventHandlerTable{ EventId = EventID.WazasickStr, Handler = Handler_Makituku_Str },
				new EventHandlerTable{ EventId = EventID.CheckPokeHide, Handler = Handler_Uzusio_CheckHide },
				new EventHandlerTable{ EventId = EventID.WazaDmgProc3, Handler = Handler_Uzusio_Dmg },
			};
            return array;
        }
        private static void Handler_Uzusio_CheckHide(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != (int)pokeID) return;

            // When the target is hidden by Diving, HideAvoidFlag is cleared so the hide does not
            // make this move miss. Other hide states are left alone.
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeHide) == (int)ContFlag.Diving)
            {
                HandlerCommon.RewriteEventVar(args, EventVarLabel.HideAvoidFlag, false);
            }
        }
        private static void Handler_Uzusio_Dmg(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != (int)pokeID) return;

            uint targetPokeID = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef);
            BattleUnit targetPoke = HandlerCommon.GetUnitParam(args, targetPokeID);

            // Checks the defender's Diving flag directly and doubles the damage ratio if it is
            // set. For example, a ratio of 1.0 becomes 2.0.
            if (targetPoke.CONTFLAG_Get(ContFlag.Diving))
            {
                HandlerCommon.MulEventVar(args, EventVarLabel.Ratio, Fx32.FromFloat(2f));
            }
        }
        private static EventHandlerTable[] ADD_IkariNoMaeba()
        {
            EventHandlerTable[] array = new[]{
				new EventHandlerTable{ EventId = EventID.WazaDmgProc1, Handler = Handler_IkariNoMaeba },
			};
            return array;
        }
        /// <summary>
        /// Sets fixed damage from the defender's HP, passing 1 and 2 to
        /// Common_CalcFixDamageByDefenderHp. FixDamageFlag must be set too, so the engine uses
        /// FixDamage.
        /// </summary>
        private static void Handler_IkariNoMaeba(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != (int)pokeID) return;

            uint targetPokeID = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef);
            BattleUnit targetPoke = HandlerCommon.GetUnitParam(args, targetPokeID);

            ushort damage = Common_CalcFixDamageByDefenderHp(targetPoke, 1, 2);

            HandlerCommon.RewriteEventVar(args, EventVarLabel.FixDamage, (int)damage);
            HandlerCommon.RewriteEventVar(args, EventVarLabel.FixDamageFlag, true);
        }
        private static EventHandlerTable[] ADD_Gamusyara()
        {
            EventHandlerTable[] array = new[]{
				new EventHandlerTable{ EventId = EventID.NoeffectCheckL2, Handler = Handler_Gamusyara_CheckNoEffect },
				new EventHandlerTable{ EventId = EventID.WazaDmgProc1, Handler = Handler_Gamusyara },
			};
            return array;
        }
        /// <summary>
        /// The move has no effect unless the target has more HP than the attacker. For example,
        /// with equal HP the difference is zero, and the no-effect flag is set.
        /// </summary>
        private static void Handler_Gamusyara_CheckNoEffect(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != (int)pokeID) return;

            uint targetPokeID = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef);
            BattleUnit targetPoke = HandlerCommon.GetUnitParam(args, targetPokeID);
            BattleUnit attackerPoke = HandlerCommon.GetUnitParam(args, pokeID);

            int diff = targetPoke.GetHP() - attackerPoke.GetHP();

            if (!(diff > 0))
            {
                HandlerCommon.RewriteEventVar(args, EventVarLabel.NoEffectFlag, true);
            }
        }
        /// <summary>
        /// Fixed damage equals the target's HP minus the attacker's HP. For example, 150 minus 40
        /// gives 110, which brings the target down to the attacker's 40 HP.
        /// </summary>
        private static void Handler_Gamusyara(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != (int)pokeID) return;

            BattleUnit attackerPoke = HandlerCommon.GetUnitParam(args, pokeID);
            uint targetPokeID = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef);
            BattleUnit targetPoke = HandlerCommon.GetUnitParam(args, targetPokeID);

            int targetHp = targetPoke.GetHP();
            int attackerHp = attackerPoke.GetHP();

            int damage = targetHp - attackerHp;
            // A negative difference is raised to 1.
            if (damage < 0)
                damage = 1;

            HandlerCommon.RewriteEventVar(args, EventVarLabel.FixDamage, damage);
            HandlerCommon.RewriteEventVar(args, EventVarLabel.FixDamageFlag, true);
        }
        private static EventHandlerTable[] ADD_TikyuuNage()
        {
            EventHandlerTable[] array = new[]{
				new EventHandlerTable{ EventId = EventID.WazaDmgProc1, Handler = Handler_TikyuuNage },
			};
            return array;
        }
        /// <summary>
        /// Fixed damage equals the user's level, so a level 50 user deals 50 whatever the
        /// defender's stats.
        /// </summary>
        private static void Handler_TikyuuNage(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != (int)pokeID) return;

            BattleUnit poke = HandlerCommon.GetUnitParam(args, pokeID);
            byte level = poke.GetLevel();

            HandlerCommon.RewriteEventVar(args, EventVarLabel.FixDamage, (int)level);
            HandlerCommon.RewriteEventVar(args, EventVarLabel.FixDamageFlag, true);
        }
        /// <summary>
        /// Two handlers share state through work values. The DamageprocStart handler records the
        /// targets, and the AddSick handler reads that record, so the start event has to run first
        /// for each use.
        /// </summary>
        private static EventHandlerTable[] ADD_SittoNoHonoo()
        {
            EventHandlerTable[] array = new[]{
				new EventHandlerTable{ EventId = EventID.DamageprocStart, Handler = Handler_SittoNoHonoo_Start },
				new EventHandlerTable{ EventId = EventID.AddSick, Handler = Handler_SittoNoHonoo_AddSick },
			};
            return array;
        }

        /// <summary>
        /// Resets the count and all five ID slots, so targets from an earlier use of the move are
        /// not carried over.
        /// </summary>
        private static void SittoNoHonooWork_Clear(EventHandlerArgs args)
        {
            // work slot 0 holds the count, slots 1..5 the registered pokeIDs
            HandlerCommon.SetWorkValue(args, 0, 0); 
            for (int i = 1; i <= 5; i++)
            {
                HandlerCommon.SetWorkValue(args, (byte)i, 0);
            }
        }

        /// <summary>
        /// Increments the count, then stores the ID at the slot with the new count. For example,
        /// from empty, registering ID 12 sets slot 0 to 1 and slot 1 to 12. This method does not
        /// check the count against the five slots.
        /// </summary>
        private static void SittoNoHonooWork_Register(EventHandlerArgs args, uint pokeID)
        {
            byte count = (byte)HandlerCommon.GetWorkValue(args, 0);
            count++;
            HandlerCommon.SetWorkValue(args, 0, count);
            HandlerCommon.SetWorkValue(args, count, (int)pokeID);
        }

        /// <summary>
        /// Scans only slots 1 through the stored count, so IDs left past the count are not found.
        /// </summary>
        private static bool SittoNoHonooWork_IsRegistered(EventHandlerArgs args, uint pokeID)
        {
            int work0 = HandlerCommon.GetWorkValue(args, 0);
            for (int i = 1; i <= work0; i++)
            {
                if ((int)pokeID == HandlerCommon.GetWorkValue(args, (byte)i))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Clears the record, then registers each target whose RankUp turn flag is set.
        /// </summary>
        private static void Handler_SittoNoHonoo_Start(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != (int)pokeID) return;
            
            SittoNoHonooWork_Clear(args);

            uint targetCnt = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.TargetPokeCnt);
            for (byte i = 0; i < targetCnt; i++)
            {
                uint targetPokeID = GetEventVarTarget(args, i);
                BattleUnit targetPoke = HandlerCommon.GetUnitParam(args, targetPokeID);

                if (targetPoke.TURNFLAG_Get(TurnFlag.RankUp))
                {
                    SittoNoHonooWork_Register(args, targetPokeID);
                }
            }
        }

        /// <summary>
        /// The sickness fails for any defender that was not registered at damage start.
        /// </summary>
        private static void Handler_SittoNoHonoo_AddSick(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != (int)pokeID) return;

            uint defID = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef);

            if (SittoNoHonooWork_IsRegistered(args, defID)) return;

            HandlerCommon.RewriteEventVar(args, EventVarLabel.FailFlag, true);
        }
        /// <summary>
        /// Stockpiling is capped at 3: the execute check blocks a fourth use, and Handler_Takuwaeru
        /// checks the count again before raising it.
        /// </summary>
        private static EventHandlerTable[] ADD_Takuwaeru()
        {
            return new[]{
				new EventHandlerTable{ EventId = EventID.WazaExecuteCheck3rd, Handler = Handler_Takuwaeru_CheckExe },
				new EventHandlerTable{ EventId = EventID.UncategorizeWaza, Handler = Handler_Takuwaeru },
			};
        }
        private static void Handler_Takuwaeru_CheckExe(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != (int)pokeID) return;

            BattleUnit poke = HandlerCommon.GetUnitParam(args, pokeID);
            // At 3 or more stockpiles, the execute check fails with cause Other.
            if (poke.COUNTER_Get(Counter.Takuwaeru) >= 3)
            {
                HandlerCommon.RewriteEventVar(args, EventVarLabel.FailCause, (int)MoveFailCause.Other);
            }
        }
        /// <summary>
        /// Raises the stockpile count, shows a message with the new count, and then raises Defense
        /// and SpDefense by one stage each.
        /// </summary>
        private static void Handler_Takuwaeru(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != (int)pokeID) return;

            BattleUnit poke = HandlerCommon.GetUnitParam(args, pokeID);
            byte takuwaeruCnt = poke.COUNTER_Get(Counter.Takuwaeru);

            if (takuwaeruCnt >= 3) return;

            bool def = false;
            bool spdef = false;

            FromEventSetCounterDescription set_desc = new FromEventSetCounterDescription()
            {
                PokeID = (byte)pokeID,
                CounterID = (byte)Counter.Takuwaeru,
                Value = (byte)(takuwaeruCnt + 1)
            };

            // The stockpile count goes up before the rank effects run, so it rises even when both
            // stat raises fail.
            HandlerCommon.SetCounter(args, set_desc);

            FromEventMessageDescription msg = new FromEventMessageDescription();
            msg.Message.Setup(BattleStringType.Set, 705);
            msg.Message.AddArg((int)pokeID);
            // The message shows the count after this use, such as 2 on the second use.
            msg.Message.AddArg(takuwaeruCnt + 1);

            HandlerCommon.Message(args, msg);

            FromEventRankEffectDescription rank_desc_1 = new FromEventRankEffectDescription()
            {
                PokeID = (byte)pokeID,
                TargetPokeCount = 1,
                RankType = WazaRankEffect.Defense,
                RankVolume = 1,
                ByWazaEffect = true
            };
            rank_desc_1.TargetPokeID[0] = (byte)pokeID;

            def = HandlerCommon.RankEffect(args, rank_desc_1);

            // TakuwaeruDef counts only the Defense stages that were actually gained, so a failed
            // raise is not counted.
            if (def)
            {
                FromEventSetCounterDescription c2 = new FromEventSetCounterDescription()
                {
                    PokeID = (byte)pokeID,
                    CounterID = (byte)Counter.TakuwaeruDef,
                    Value = (byte)(poke.COUNTER_Get(Counter.TakuwaeruDef) + 1)
                };
                HandlerCommon.SetCounter(args, c2);
            }

            FromEventRankEffectDescription rank_desc_2 = new FromEventRankEffectDescription()
            {
                PokeID = (byte)pokeID,
                TargetPokeCount = 1,
                RankType = WazaRankEffect.SpDefense,
                RankVolume = 1,
                ByWazaEffect = true
            };
            rank_desc_2.TargetPokeID[0] = (byte)pokeID;

            spdef = HandlerCommon.RankEffect(args, rank_desc_2);

            // TakuwaeruSpDef counts successful SpDefense raises in the same way.
            if (spdef)
            {
                FromEventSetCounterDescription c3 = new FromEventSetCounterDescription()
                {
                    PokeID = (byte)pokeID,
                    CounterID = (byte)Counter.TakuwaeruSpDef,
                    Value = (byte)(poke.COUNTER_Get(Counter.TakuwaeruSpDef) + 1)
                };
                HandlerCommon.SetCounter(args, c3);
            }

            // Success is set once the stockpile count has risen, whether or not either stat raise
            // applied.
            HandlerCommon.RewriteEventVar(args, EventVarLabel.SucceededFlag, true);
        }
        /// <summary>
        /// Its execute check and power both depend on the Takuwaeru counter that Handler_Takuwaeru
        /// raises.
        /// </summary>
        private static EventHandlerTable[] ADD_Hakidasu()
        {
            return new[]{
				new EventHandlerTable{ EventId = EventID.WazaExecuteCheck3rd, Handler = Handler_Hakidasu_CheckExe },
				new EventHandlerTable{ EventId = EventID.WazaPowerBase, Handler = Handler_Hakidasu_Pow },
				new EventHandlerTable{ EventId = EventID.WazaExecuteDone, Handler = Handler_Hakidasu_Done },
			};
        }
        private static void Handler_Hakidasu_CheckExe(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != (int)pokeID) return;

            BattleUnit poke = HandlerCommon.GetUnitParam(args, pokeID);
            // With no stockpiles the move fails with the same cause, Other, used for the cap.
            if (poke.COUNTER_Get(Counter.Takuwaeru) == 0)
            {
                HandlerCommon.RewriteEventVar(args, EventVarLabel.FailCause, (int)MoveFailCause.Other);
            }
        }
        /// <summary>
        /// Base power is 100 for each stockpile, so a count of 3 gives 300. The execute check stops
        /// the move at a count of 0 before power is needed.
        /// </summary>
        private static void Handler_Hakidasu_Pow(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != (int)pokeID) return;

            BattleUnit poke = HandlerCommon.GetUnitParam(args, pokeID);
            uint takuwaeruCnt = poke.COUNTER_Get(Counter.Takuwaeru);
            uint power = takuwaeruCnt * 100;

            HandlerCommon.RewriteEventVar(args, EventVarLabel.WazaBasePower, (int)power);
        }

    }
}
