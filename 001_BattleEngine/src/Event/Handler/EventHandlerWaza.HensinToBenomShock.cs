/*
 * Registers per-move battle event handlers. Each ADD_ method returns a table that pairs event IDs
 * with static handlers, and each handler first checks an event variable (PokeIdAtk, PokeId or
 * PokeIdDef) against its own pokeID, so only the owning pokémon reacts. Handlers read the shared
 * event variables in args, fill a description object and pass it to HandlerCommon. They then
 * report back by rewriting or multiplying event variables such as WazaEffectEnd, WazaExecuteFail,
 * WazaEffectRatio and WazaPowerRatio. Charge moves follow one common pattern: a TameStart handler
 * sets a continuous flag and queues a message.
 */
using BattleEngine.Core;
using BattleEngine.Core.Math;
using BattleEngine.Core.Types;
using BattleEngine.Field;
using BattleEngine.Daldedor;
using BattleEngine.Daldedor.Status;
using BattleEngine.Daldedor.Unit;
using BattleEngine.Section;

namespace BattleEngine.Event.Handler
{
	public static partial class EventHandlerWaza
    {
        /// <summary>
        /// Returns a one-entry table, so Handler_Hensin runs only when the UncategorizeWaza event
        /// fires for a pokémon holding this move.
        /// </summary>
        static EventHandlerTable[] ADD_Hensin()
        {
            EventHandlerTable[] handlerTable =
            {
				new EventHandlerTable { EventId = EventID.UncategorizeWaza, Handler = Handler_Hensin }
			};
			return handlerTable;
        }
        /// <summary>
        /// Builds a description naming the user and the first target and hands it to
        /// HandlerCommon.Hensin. Only a successful call marks the move's effect as finished.
        /// </summary>
        static void Handler_Hensin(EventHandlerArgs args, uint pokeID)
        {
			// Every handler in this class receives events for any pokémon, so comparing the
			// attacker ID with the owner's ID is what keeps this logic from running for another
			// pokémon's move.
			if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID) return;

            // Only PokeIdTarget1 is read; any further targets of the event are ignored.
            uint targetPokeId = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdTarget1);

            var desc = new FromEventHensinDescription();
            // The IDs are narrowed to byte because the description fields are byte-sized.
            desc.UserPokeID = (byte)pokeID;
            desc.TargetPokeID = (byte)targetPokeId;
            // The message takes arguments in the order they are appended: user ID first, then
            // target ID.
            desc.SuccessMessage.Setup(BattleStringType.Set, 0);
            desc.SuccessMessage.AddArg((int)pokeID);
            desc.SuccessMessage.AddArg((int)targetPokeId);

            bool success = HandlerCommon.Hensin(args, desc);
            // WazaEffectEnd is written only on success. On failure the variable is left as the
            // event started with it.
            if (success)
            {
                HandlerCommon.RewriteEventVar(args, EventVarLabel.WazaEffectEnd, true);
            }
		}
        /// <summary>
        /// One entry on UncategorizeWaza, handled by Handler_MikadukiNoMai.
        /// </summary>
        static EventHandlerTable[] ADD_MikadukiNoMai()
        {
			EventHandlerTable[] handlerTable =
			{
				    new EventHandlerTable { EventId = EventID.UncategorizeWaza, Handler = Handler_MikadukiNoMai }
			};
			return handlerTable;
        }
		/// <summary>
		/// Adds a LunarDance effect to the user's position, then makes the user faint, then marks
		/// the effect finished.
		/// </summary>
		static void Handler_MikadukiNoMai(EventHandlerArgs args, uint pokeID)
		{
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID) return;
            // Without a benched pokémon the handler returns before doing anything, so the user
            // neither gets the position effect nor faints, and WazaEffectEnd stays unset.
            if (HandlerCommon.IsExistBenchPoke(args, pokeID) == false) return;

            // The effect is keyed by a field position, not by a pokémon ID.
            var desc = new FromEventPosEffectAddDescription();
            desc.UserPokeID = (byte)pokeID;
            desc.Effect = BtlPosEffect.LunarDance;
            // The position is looked up before Kill runs, while the user still occupies it.
            // Calling Kill first could leave no position to look up.
            desc.Pos = HandlerCommon.PokeIDtoPokePos(args, pokeID);
            HandlerCommon.AddPosEffect(args, desc);

            // User and target are both the move's user: the handler knocks out its own owner,
            // recording LunarDance as the cause.
            var desc2 = new FromEventKillDescription();
            desc2.UserPokeID = (byte)pokeID;
            desc2.TargetPokeID = (byte)pokeID;
            desc2.DeadCause = DamageCause.LunarDance;
			HandlerCommon.Kill(args, desc2);

            // Set without checking whether AddPosEffect or Kill succeeded.
            HandlerCommon.RewriteEventVar(args, EventVarLabel.WazaEffectEnd, true);
		}

        /// <summary>
        /// One entry on UncategorizeWaza, handled by Handler_IyasiNoNegai.
        /// </summary>
        static EventHandlerTable[] ADD_IyasiNoNegai()
        {
			EventHandlerTable[] handlerTable =
			{
                new EventHandlerTable { EventId = EventID.UncategorizeWaza, Handler = Handler_IyasiNoNegai },
			};
			return handlerTable;
        }
		/// <summary>
		/// Same sequence as Handler_MikadukiNoMai (bench check, position effect, self-faint, effect
		/// end), but it uses the HealingWish effect and damage cause.
		/// </summary>
		static void Handler_IyasiNoNegai(EventHandlerArgs args, uint pokeID)
		{
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID) return;
            if (HandlerCommon.IsExistBenchPoke(args, pokeID) == false) return;

            var desc = new FromEventPosEffectAddDescription();
            desc.Effect = BtlPosEffect.HealingWish;
            desc.UserPokeID = (byte)pokeID;
            // As above, the position must be read before the Kill below removes the user.
            desc.Pos = HandlerCommon.PokeIDtoPokePos(args, pokeID);
            HandlerCommon.AddPosEffect(args, desc);

            var desc2 = new FromEventKillDescription();
            desc2.UserPokeID = (byte)pokeID;
            desc2.TargetPokeID = (byte)pokeID;
            desc2.DeadCause = DamageCause.HealingWish;
			HandlerCommon.Kill(args, desc2);

            HandlerCommon.RewriteEventVar(args, EventVarLabel.WazaEffectEnd, true);
		}
        /// <summary>
        /// One entry on UncategorizeWaza, handled by Handler_Ieki.
        /// </summary>
        static EventHandlerTable[] ADD_Ieki()
        {
			EventHandlerTable[] handlerTable =
			{
                new EventHandlerTable { EventId = EventID.UncategorizeWaza, Handler = Handler_Ieki },
			};
			return handlerTable;
        }
		/// <summary>
		/// Applies the GastroAcid condition to the first target and marks the effect finished only
		/// if AddSick reports success.
		/// </summary>
		static void Handler_Ieki(EventHandlerArgs args, uint pokeID)
		{
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID) return;

            uint targetPokeID = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdTarget1);
            var desc = new AddSickDescription();
            // PokeID is the pokémon causing the condition and TargetPokeID is the one receiving
            // it.
            desc.PokeID = (byte)pokeID;
            desc.TargetPokeID = (byte)targetPokeID;
            desc.SickID = WazaSick.GastroAcid;
            // MakePermanent records the user as the source and gives the condition no turn limit,
            // unlike the turn-counted SickCont used by Handler_DenjiFuyuu.
            desc.SickCont = SickCont.MakePermanent(pokeID);
            desc.SpecialMessage.Setup(BattleStringType.Set, 0);
            // The message takes only the target's ID.
            desc.SpecialMessage.AddArg((int)targetPokeID);
            bool success = HandlerCommon.AddSick(args, desc);
            if (success)
            {
                HandlerCommon.RewriteEventVar(args, EventVarLabel.WazaEffectEnd, true);
            }
		}
        /// <summary>
        /// One entry on UncategorizeWaza, handled by Handler_Narikiri.
        /// </summary>
        static EventHandlerTable[] ADD_Narikiri()
        {
			EventHandlerTable[] handlerTable =
			{
                new EventHandlerTable { EventId = EventID.UncategorizeWaza, Handler = Handler_Narikiri },
 			};
			return handlerTable;
        }
        /// <summary>
        /// Copies the first target's ability number onto the user through
        /// HandlerCommon.ChangeTokusei.
        /// </summary>
        static void Handler_Narikiri(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID) return;

            uint targetPokeID = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdTarget1);
			// The target's unit is read only to fetch its current ability number.
			BattleUnit unit = HandlerCommon.GetUnitParam(args, targetPokeID);
            TokuseiNo tokuseiID = unit.GetTokuseiNo();
            // If the battle calculator rejects that ability, the handler returns with nothing
            // changed and WazaEffectEnd unset.
            if (HandlerCommon.GetBattleCalc(args).CheckNarikiriFailTokusei(tokuseiID)) return;

            var desc = new FromEventChangeTokuseiDescription();
            desc.UserPokeID = (byte)pokeID;
            // TargetPokeID is the user itself because the user's ability is the one being
            // replaced; the first target only supplies the value.
            desc.TargetPokeID = (byte)pokeID;
            desc.TokuseiID = tokuseiID;
            // Message arguments are user ID, target ID, then the ability number cast to ushort.
            desc.SuccessMessage.Setup(BattleStringType.Set, 0);
            desc.SuccessMessage.AddArg((int)pokeID);
            desc.SuccessMessage.AddArg((int)targetPokeID);
            desc.SuccessMessage.AddArg((ushort)tokuseiID);

            // WazaEffectEnd is set only when the change succeeds.
            bool success = HandlerCommon.ChangeTokusei(args, desc);
            if (success)
            {
                HandlerCommon.RewriteEventVar(args, EventVarLabel.WazaEffectEnd, true);
            }
		}
        /// <summary>
        /// One entry on UncategorizeWaza, handled by Handler_Negaigoto.
        /// </summary>
        static EventHandlerTable[] ADD_Negaigoto()
        {
			EventHandlerTable[] handlerTable =
			{
                new EventHandlerTable { EventId = EventID.UncategorizeWaza, Handler = Handler_Negaigoto },
 			};
			return handlerTable;
        }
        /// <summary>
        /// Places a Wish effect on the user's position. Unlike Handler_MikadukiNoMai, it needs no
        /// bench and does not faint the user.
        /// </summary>
        static void Handler_Negaigoto(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID) return;

            var desc = new FromEventPosEffectAddDescription();
            desc.UserPokeID = (byte)pokeID;
            desc.Effect = BtlPosEffect.Wish;
            desc.Pos = HandlerCommon.PokeIDtoPokePos(args, pokeID);
            // Set to false, so AddPosEffect keeps its HP-recovery failure check and can return
            // false.
            desc.IsSkipHpRecoverSpFailCheck = false;

            // The return value decides whether WazaEffectEnd is written.
            bool success = HandlerCommon.AddPosEffect(args, desc);
            if (success)
            {
                HandlerCommon.RewriteEventVar(args, EventVarLabel.WazaEffectEnd, true);
            }
		}
        /// <summary>
        /// Two entries: the WazaExecuteCheck3rd handler can veto the move before the
        /// UncategorizeWaza handler applies the effect.
        /// </summary>
        static EventHandlerTable[] ADD_DenjiFuyuu()
        {
			EventHandlerTable[] handlerTable =
			{
                new EventHandlerTable { EventId = EventID.WazaExecuteCheck3rd, Handler = Handler_DenjiFuyuu_CheckFail },
                new EventHandlerTable { EventId = EventID.UncategorizeWaza, Handler = Handler_DenjiFuyuu },
 			};
			return handlerTable;
        }
        /// <summary>
        /// Writes a failure cause into WazaExecuteFail when the user is held by Ingrain or
        /// GroundLock, or when Gravity is active on the field.
        /// </summary>
        static void Handler_DenjiFuyuu_CheckFail(EventHandlerArgs args, uint pokeID)
        {
            // This event is filtered on PokeId rather than PokeIdAtk.
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != pokeID) return;
            
            BattleUnit unit = HandlerCommon.GetUnitParam(args, pokeID);
            // The unit checks are tested first, so when a condition and Gravity both apply, the
            // reported cause is IngrainSick.
            if (unit.CheckSick(WazaSick.Ingrain) || unit.CheckSick(WazaSick.GroundLock))
            {
                // GroundLock also reports IngrainSick; the cause value does not tell the two
                // conditions apart.
                HandlerCommon.RewriteEventVar(args, EventVarLabel.WazaExecuteFail, (int)MoveFailCause.IngrainSick);
            }
            else if (HandlerCommon.CheckFieldEffect(args, FieldEffectType.Gravity))
            {
                HandlerCommon.RewriteEventVar(args, EventVarLabel.WazaExecuteFail, (int)MoveFailCause.Gravity);
            }
		}
        /// <summary>
        /// Puts MagnetRise on the user itself and marks the effect finished only if AddSick
        /// succeeds.
        /// </summary>
        static void Handler_DenjiFuyuu(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID) return;

            var desc = new AddSickDescription();
            desc.PokeID = (byte)pokeID;
            desc.TargetPokeID = (byte)pokeID;
            desc.SickID = WazaSick.MagnetRise;
            // MakeTurn(pokeID, 5) limits the condition to five turns, with the user recorded as
            // its source.
            desc.SickCont = SickCont.MakeTurn(pokeID, 5);
            desc.SpecialMessage.Setup(BattleStringType.Set, 0);
            desc.SpecialMessage.AddArg((int)pokeID);
            bool success = HandlerCommon.AddSick(args, desc);
            if (success)
            {
                HandlerCommon.RewriteEventVar(args, EventVarLabel.WazaEffectEnd, true);
            }
		}
        /// <summary>
        /// Registered only at WazaExecuteCheck3rd, so this move has no effect-stage handler in this
        /// table.
        /// </summary>
        static EventHandlerTable[] ADD_Nekodamasi()
        {
			EventHandlerTable[] handlerTable =
			{
                new EventHandlerTable { EventId = EventID.WazaExecuteCheck3rd, Handler = Handler_Nekodamasi },
			};
			return handlerTable;
        }
		/// <summary>
		/// Fails the move with SameTurnAlreadyDone whenever CheckActionDoneOnce is true for the
		/// user. If it is false, WazaExecuteFail is left untouched.
		/// </summary>
		static void Handler_Nekodamasi(EventHandlerArgs args, uint pokeID)
		{
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != pokeID) return;

            if (HandlerCommon.CheckActionDoneOnce(args, pokeID))
            {
                HandlerCommon.RewriteEventVar(args, EventVarLabel.WazaExecuteFail, (int)MoveFailCause.SameTurnAlreadyDone);
            }
		}
        /// <summary>
        /// Same single check-stage entry as Nekodamasi.
        /// </summary>
        static EventHandlerTable[] ADD_Deaigasira()
        {
			EventHandlerTable[] handlerTable =
			{
                new EventHandlerTable { EventId = EventID.WazaExecuteCheck3rd, Handler = Handler_Deaigasira },
 			};
			return handlerTable;
        }
        /// <summary>
        /// Same logic as Handler_Nekodamasi: the same check and the same failure cause.
        /// </summary>
        static void Handler_Deaigasira(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != pokeID) return;

            if (HandlerCommon.CheckActionDoneOnce(args, pokeID))
            {
                HandlerCommon.RewriteEventVar(args, EventVarLabel.WazaExecuteFail, (int)MoveFailCause.SameTurnAlreadyDone);
            }
		}
        /// <summary>
        /// Registered on RecoverHpRatio, so the handler only sets the fraction of HP to restore;
        /// the healing itself happens wherever that event is raised.
        /// </summary>
        static EventHandlerTable[] ADD_AsaNoHizasi()
        {
			EventHandlerTable[] handlerTable =
			{
                new EventHandlerTable { EventId = EventID.RecoverHpRatio, Handler = Handler_AsaNoHizasi }
			};
			return handlerTable;
        }
		/// <summary>
		/// Picks a recovery fraction from the weather at the user's position and writes it into
		/// WazaEffectRatio.
		/// </summary>
		static void Handler_AsaNoHizasi(EventHandlerArgs args, uint pokeID)
		{
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID) return;

			// GetLocalWeather takes the user's ID, so the weather read is the one that applies to
			// this pokémon.
			BattleWeather weather = HandlerCommon.GetLocalWeather(args, (byte)pokeID);
			Fx32 ratio;
			switch (weather)
			{
				// The default label comes first but still only catches weathers without their own
				// case. For example, no weather gives 1/2.
				default:
					ratio = Fx32.FromDouble(1.0d / 2.0d);
					break;
				case BattleWeather.Sunny:
				case BattleWeather.HarshSunlight:
					// 0.667 is about two thirds in fixed point.
					ratio = Fx32.FromDouble(0.667d);
					break;
				// For example, Snow falls through to this group and yields 1/4.
				case BattleWeather.Rain:
				case BattleWeather.Snow:
				case BattleWeather.Sandstorm:
				case BattleWeather.HeavyRain:
					ratio = Fx32.FromDouble(1.0d / 4.0d);
					break;
			}
            
            // The raw fixed-point integer is stored because the event variable holds an integer.
            // The consumer must read it back as Fx32 raw.
            HandlerCommon.RewriteEventVar(args, EventVarLabel.WazaEffectRatio, ratio.Raw);
		}
        /// <summary>
        /// One RecoverHpRatio entry, handled by Handler_Sunaatume.
        /// </summary>
        static EventHandlerTable[] ADD_Sunaatume()
        {
			EventHandlerTable[] handlerTable =
			{
                new EventHandlerTable { EventId = EventID.RecoverHpRatio, Handler = Handler_Sunaatume }
			};
			return handlerTable;
        }
        /// <summary>
        /// Only Sandstorm raises the fraction to 0.667; every other weather, sun included, gives
        /// 1/2.
        /// </summary>
        static void Handler_Sunaatume(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID) return;

            BattleWeather weather = HandlerCommon.GetLocalWeather(args, (byte)pokeID);
            Fx32 ratio = (weather == BattleWeather.Sandstorm) ? Fx32.FromDouble(0.667d) : Fx32.FromDouble(1.0d / 2.0d);
            
            HandlerCommon.RewriteEventVar(args, EventVarLabel.WazaEffectRatio, ratio.Raw);
        }
        /// <summary>
        /// One RecoverHpRatio entry, handled by Handler_FlowerHeal.
        /// </summary>
        static EventHandlerTable[] ADD_FlowerHeal()
        {
			EventHandlerTable[] handlerTable =
			{
                new EventHandlerTable { EventId = EventID.RecoverHpRatio, Handler = Handler_FlowerHeal }
			};
			return handlerTable;
        }
        /// <summary>
        /// Overrides the ratio only on Grassy ground; otherwise the value already in
        /// WazaEffectRatio stays unchanged.
        /// </summary>
        static void Handler_FlowerHeal(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID) return;

            BattleGround ground = HandlerCommon.GetGround(args);
            if (ground == BattleGround.Grassy)
            {
                HandlerCommon.RewriteEventVar(args, EventVarLabel.WazaEffectRatio, Fx32.FromDouble(0.667d).Raw);
            }
        }
        /// <summary>
        /// One TameStart entry: the charge turn sets a flag and shows a message.
        /// </summary>
        static EventHandlerTable[] ADD_SoraWoTobu()
        {
			EventHandlerTable[] handlerTable =
			{
                new EventHandlerTable { EventId = EventID.TameStart, Handler = Handler_SoraWoTobu_TameStart }
            };
			return handlerTable;
        }
		/// <summary>
		/// Sets the SoraWoTobu continuous flag on the user and then queues a message naming the
		/// user.
		/// </summary>
		static void Handler_SoraWoTobu_TameStart(EventHandlerArgs args, uint pokeID)
		{
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID) return;

            var contFlagDesc = new FromEventSetContFlagDescription();
            contFlagDesc.PokeID = (byte)pokeID;
            // This flag marks the user as in the charging state for the duration the flag system
            // keeps it.
            contFlagDesc.Flag = ContFlag.SoraWoTobu;
            HandlerCommon.SetContFlag(args, contFlagDesc);

            var messageDesc = new FromEventMessageDescription();
            messageDesc.PokeID = (byte)pokeID;
            messageDesc.Message.Setup(BattleStringType.Set, 0);
            messageDesc.Message.AddArg((int)pokeID);
            HandlerCommon.Message(args, messageDesc);
		}
        /// <summary>
        /// One TameStart entry, handled by Handler_Tobihaneru_TameStart.
        /// </summary>
        static EventHandlerTable[] ADD_Tobihaneru()
        {
			EventHandlerTable[] handlerTable =
			{
                new EventHandlerTable { EventId = EventID.TameStart, Handler = Handler_Tobihaneru_TameStart }
			};
			return handlerTable;
        }
		/// <summary>
		/// Uses the same SoraWoTobu flag as Handler_SoraWoTobu_TameStart, so both moves put the
		/// user in the same flagged state.
		/// </summary>
		static void Handler_Tobihaneru_TameStart(EventHandlerArgs args, uint pokeID)
		{
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID) return;

            var contFlagDesc = new FromEventSetContFlagDescription();
            contFlagDesc.PokeID = (byte)pokeID;
            contFlagDesc.Flag = ContFlag.SoraWoTobu;
            HandlerCommon.SetContFlag(args, contFlagDesc);

            var messageDesc = new FromEventMessageDescription();
            messageDesc.Message.Setup(BattleStringType.Set, 0);
            messageDesc.Message.AddArg((int)pokeID);
            HandlerCommon.Message(args, messageDesc);
		}
        /// <summary>
        /// One TameStart entry, handled by Handler_Diving_TameStart.
        /// </summary>
        static EventHandlerTable[] ADD_Diving()
        {
			EventHandlerTable[] handlerTable =
			{
                new EventHandlerTable { EventId = EventID.TameStart, Handler = Handler_Diving_TameStart }
			};
			return handlerTable;
        }
        /// <summary>
        /// Same pattern as the other charge handlers, but with the Diving flag.
        /// </summary>
        static void Handler_Diving_TameStart(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID) return;

            var contFlagDesc = new FromEventSetContFlagDescription();
            contFlagDesc.PokeID = (byte)pokeID;
            contFlagDesc.Flag = ContFlag.Diving;
            HandlerCommon.SetContFlag(args, contFlagDesc);

            var messageDesc = new FromEventMessageDescription();
            messageDesc.PokeID = (byte)pokeID;
            messageDesc.Message.Setup(BattleStringType.Set, 0);
            messageDesc.Message.AddArg((int)pokeID);
            HandlerCommon.Message(args, messageDesc);
		}
        /// <summary>
        /// One TameStart entry, handled by Handler_AnaWoHoru_TameStart.
        /// </summary>
        static EventHandlerTable[] ADD_AnaWoHoru()
        {
			EventHandlerTable[] handlerTable =
			{
                new EventHandlerTable { EventId = EventID.TameStart, Handler = Handler_AnaWoHoru_TameStart },
 			};
			return handlerTable;
        }
		/// <summary>
		/// Same pattern with the AnaWoHoru flag.
		/// </summary>
		static void Handler_AnaWoHoru_TameStart(EventHandlerArgs args, uint pokeID)
		{
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID) return;

            var contFlagDesc = new FromEventSetContFlagDescription();
            contFlagDesc.PokeID = (byte)pokeID;
            contFlagDesc.Flag = ContFlag.AnaWoHoru;
            HandlerCommon.SetContFlag(args, contFlagDesc);

            var messageDesc = new FromEventMessageDescription();
            messageDesc.PokeID = (byte)pokeID;
            messageDesc.Message.Setup(BattleStringType.Set, 0);
            messageDesc.Message.AddArg((int)pokeID);
            HandlerCommon.Message(args, messageDesc);
		}
        /// <summary>
        /// Three entries: one can skip the charge turn, one runs when charging starts, and one
        /// adjusts power when the move hits.
        /// </summary>
        static EventHandlerTable[] ADD_SolarBeam()
        {
			EventHandlerTable[] handlerTable =
			{
                new EventHandlerTable { EventId = EventID.CheckTameturnSkip, Handler = Handler_SolarBeam_TameSkip },
                new EventHandlerTable { EventId = EventID.TameStart, Handler = Handler_SolarBeam_TameStart },
                new EventHandlerTable { EventId = EventID.WazaPower, Handler = Handler_SolarBeam_Power },
			};
			return handlerTable;
        }
		/// <summary>
		/// In Sunny or HarshSunlight weather, sets CheckTameturnSkipWaza so the charge turn is
		/// skipped. Other weathers leave the variable as it was.
		/// </summary>
		static void Handler_SolarBeam_TameSkip(EventHandlerArgs args, uint pokeID)
		{
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID) return;

            BattleWeather weather = HandlerCommon.GetLocalWeather(args, (byte)pokeID);
            if (weather == BattleWeather.Sunny || weather == BattleWeather.HarshSunlight)
            {
                HandlerCommon.RewriteEventVar(args, EventVarLabel.CheckTameturnSkipWaza, true);
            }
		}
        /// <summary>
        /// Shows the charge message only; unlike the flying and digging moves, it sets no
        /// continuous flag.
        /// </summary>
        static void Handler_SolarBeam_TameStart(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID) return;

            var messageDesc = new FromEventMessageDescription();
            messageDesc.PokeID = (byte)pokeID;
            messageDesc.Message.Setup(BattleStringType.Set, 0);
            messageDesc.Message.AddArg((int)pokeID);
            HandlerCommon.Message(args, messageDesc);
		}
        /// <summary>
        /// Multiplies the power ratio by 1/2 in Rain, HeavyRain, Snow or Sandstorm. MulEventVar
        /// scales the current value, so earlier modifiers are kept: for example, 1.5 becomes 0.75.
        /// </summary>
        static void Handler_SolarBeam_Power(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID) return;

            BattleWeather weather = HandlerCommon.GetLocalWeather(args, (byte)pokeID);
            // Both rain variants count as rain; HarshSunlight and no weather leave power
            // unchanged.
            bool isRain = (weather == BattleWeather.Rain) || (weather == BattleWeather.HeavyRain);
            if (isRain
                || (weather == BattleWeather.Snow)
                || (weather == BattleWeather.Sandstorm))
            {
                HandlerCommon.MulEventVar(args, EventVarLabel.WazaPowerRatio, Fx32.FromDouble(1.0d / 2.0d));
            }
		}
        /// <summary>
        /// One TameStart entry that only shows a message; no flag or skip handler is registered.
        /// </summary>
        static EventHandlerTable[] ADD_GodBird()
        {
			EventHandlerTable[] handlerTable =
			{
                new EventHandlerTable { EventId = EventID.TameStart, Handler = Handler_GodBird_TameStart }
			};
			return handlerTable;
        }
        static void Handler_GodBird_TameStart(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID) return;

            var desc = new FromEventMessageDescription();
            desc.Message.Setup(BattleStringType.Set, 0);
            desc.Message.AddArg((int)pokeID);
            HandlerCommon.Message(args, desc);
		}
        /// <summary>
        /// Registered on TameStartFixed instead of TameStart.
        /// </summary>
        static EventHandlerTable[] ADD_RocketZutuki()
        {
			EventHandlerTable[] handlerTable =
			{
                new EventHandlerTable { EventId = EventID.TameStartFixed, Handler = Handler_RocketZutuki_TameStart }
			};
			return handlerTable;
        }
        /// <summary>
        /// Queues the charge message first, then raises the user's Defense by one stage, so the
        /// message comes before the stat change.
        /// </summary>
        static void Handler_RocketZutuki_TameStart(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID) return;

            var messageDesc = new FromEventMessageDescription();
            messageDesc.PokeID = (byte)pokeID;
            messageDesc.Message.Setup(BattleStringType.Set, 0);
            messageDesc.Message.AddArg((int)pokeID);
            HandlerCommon.Message(args, messageDesc);

            var desc = new FromEventRankEffectDescription();
            desc.PokeID = (byte)pokeID;
            desc.RankType = WazaRankEffect.Defense;
            desc.RankVolume = 1;
            // TargetPokeCount says how many entries of TargetPokeID are used; here only index 0,
            // the user.
            desc.TargetPokeCount = 1;
            desc.TargetPokeID[0] = (byte)pokeID;
            // ByWazaEffect marks the rank change as coming from the move.
            desc.ByWazaEffect = true;
            // Asks RankEffect to show its failure message, for example when the stat cannot rise
            // further.
            desc.IsSpFailMessageDisplay = true;
            HandlerCommon.RankEffect(args, desc);
		}
        /// <summary>
        /// One TameStartFixed entry, handled by Handler_MeteorBlaster_TameStart.
        /// </summary>
        static EventHandlerTable[] ADD_MeteorBlaster()
        {
			EventHandlerTable[] handlerTable =
			{
                new EventHandlerTable { EventId = EventID.TameStartFixed, Handler = Handler_MeteorBlaster_TameStart }
			};
			return handlerTable;
        }
        /// <summary>
        /// Same sequence as Handler_RocketZutuki_TameStart but raises SpAttack by one stage.
        /// </summary>
        static void Handler_MeteorBlaster_TameStart(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID) return;

            var messageDesc = new FromEventMessageDescription();
            messageDesc.PokeID = (byte)pokeID;
            messageDesc.Message.Setup(BattleStringType.Set, 0);
            messageDesc.Message.AddArg((int)pokeID);
            HandlerCommon.Message(args, messageDesc);

            var desc = new FromEventRankEffectDescription();
            desc.PokeID = (byte)pokeID;
            desc.TargetPokeCount = 1;
            desc.TargetPokeID[0] = (byte)pokeID;
            desc.RankType = WazaRankEffect.SpAttack;
            desc.RankVolume = 1;
            desc.ByWazaEffect = true;
            desc.IsSpFailMessageDisplay = true;
            HandlerCommon.RankEffect(args, desc);
        }
        /// <summary>
        /// Combines a charge-turn flag with the Handler_Feint_ handlers for protection-breaking
        /// checks, plus a post-hit step at DamageprocEndHitL1.
        /// </summary>
        static EventHandlerTable[] ADD_ShadowDive()
        {
			EventHandlerTable[] handlerTable =
			{
                new EventHandlerTable { EventId = EventID.TameStart, Handler = Handler_ShadowDive_TameStart },
                new EventHandlerTable { EventId = EventID.CheckMamoruBreak, Handler = Handler_Feint_MamoruBreak },
                new EventHandlerTable { EventId = EventID.NoeffectCheckSideeffGuardBegin, Handler = Handler_Feint_NoEffCheckBegin },
                new EventHandlerTable { EventId = EventID.NoeffectCheckSideeffGuardEnd, Handler = Handler_Feint_NoEffCheckEnd },
                new EventHandlerTable { EventId = EventID.DamageprocEndHitL1, Handler = Handler_ShadowDive_AfterDamage }
			};
			return handlerTable;
        }
        /// <summary>
        /// Sets the ShadowDive flag on the user and queues the charge message.
        /// </summary>
        static void Handler_ShadowDive_TameStart(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID) return;

            var contFlagDesc = new FromEventSetContFlagDescription();
            contFlagDesc.PokeID = (byte)pokeID;
            contFlagDesc.Flag = ContFlag.ShadowDive;
            HandlerCommon.SetContFlag(args, contFlagDesc);

            var messageDesc = new FromEventMessageDescription();
            messageDesc.PokeID = (byte)pokeID;
            messageDesc.Message.Setup(BattleStringType.Set, 0);
            messageDesc.Message.AddArg((int)pokeID);
            HandlerCommon.Message(args, messageDesc);
		}
        /// <summary>
        /// After a hit, checks whether the first target was protected, either by a guard-type side
        /// effect or by its Mamoru turn flag, and in that case calls Common_MamoruBreakAfter.
        /// </summary>
        static void Handler_ShadowDive_AfterDamage(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID) return;

			uint targetPokeID = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdTarget1);
            // The boolean argument is passed through to Common_IsExistGuardTypeSideEffect as it
            // stands.
            bool isGuardType = Common_IsExistGuardTypeSideEffect(args, targetPokeID, true);
			BattleUnit unit = HandlerCommon.GetUnitParam(args, targetPokeID);
            bool isMamoru = unit.TURNFLAG_Get(TurnFlag.Mamoru);
            if (isMamoru || isGuardType)
            {
                // The user's ID, the target's unit and the number 731 are passed on to
                // Common_MamoruBreakAfter unchanged.
                Common_MamoruBreakAfter(args, pokeID, unit, 731);
            }
        }
        /// <summary>
        /// One WazaPower entry, handled by Handler_Uppunbarasi.
        /// </summary>
        static EventHandlerTable[] ADD_Uppunbarasi()
        {
			EventHandlerTable[] handlerTable =
			{
                new EventHandlerTable { EventId = EventID.WazaPower, Handler = Handler_Uppunbarasi }
			};
			return handlerTable;
        }
        /// <summary>
        /// Doubles the power ratio when the user's RankDown turn flag is set. For example, a ratio
        /// of 1.0 becomes 2.0.
        /// </summary>
        static void Handler_Uppunbarasi(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID) return;

            BattleUnit unit = HandlerCommon.GetUnitParam(args, pokeID);
            if (unit.TURNFLAG_Get(TurnFlag.RankDown))
            {
                HandlerCommon.MulEventVar(args, EventVarLabel.WazaPowerRatio, Fx32.FromDouble(2.0d));
            }
		}
        /// <summary>
        /// Three entries at different stages: move call decision, parameter lookup and kickback
        /// calculation.
        /// </summary>
        static EventHandlerTable[] ADD_Waruagaki()
        {
			EventHandlerTable[] handlerTable =
			{
                new EventHandlerTable { EventId = EventID.WazaCallDecide, Handler = Handler_Waruagaki_SeqStart },
                new EventHandlerTable { EventId = EventID.WazaParam, Handler = Handler_Waruagaki_WazaParam },
                new EventHandlerTable { EventId = EventID.CalcKickback, Handler = Handler_Waruagaki_KickBack }
			};
			return handlerTable;
        }
		/// <summary>
		/// Queues a message naming the user when the move is decided.
		/// </summary>
		static void Handler_Waruagaki_SeqStart(EventHandlerArgs args, uint pokeID)
		{
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID) return;

            var desc = new FromEventMessageDescription();
            desc.Message.Setup(BattleStringType.Set, 0);
            desc.Message.AddArg((int)pokeID);
            HandlerCommon.Message(args, desc);
		}
        /// <summary>
        /// Filtered on PokeId; sets WazaMafuyu to true for this move's parameters.
        /// </summary>
        static void Handler_Waruagaki_WazaParam(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != pokeID) return;

            HandlerCommon.RewriteEventVar(args, EventVarLabel.WazaMafuyu, true);
		}
        static void Handler_Waruagaki_KickBack(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID) return;

            HandlerCommon.RewriteEventVar(args, EventVarLabel.CheckTameturnSkipWaza, true);
		}
        /// <summary>
        /// One WazaExeStart entry, handled by Handler_Tiisakunaru.
        /// </summary>
        static EventHandlerTable[] ADD_Tiisakunaru()
        {
			EventHandlerTable[] handlerTable =
			{
                new EventHandlerTable { EventId = EventID.WazaExeStart, Handler = Handler_Tiisakunaru }
			};
			return handlerTable;
        }
        /// <summary>
        /// At execution start, sets the TiisakuNaru continuous flag on the user before the move's
        /// other effects run.
        /// </summary>
        static void Handler_Tiisakunaru(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != pokeID) return;

            var desc = new FromEventSetContFlagDescription();
            desc.PokeID = (byte)pokeID;
            desc.Flag = ContFlag.TiisakuNaru;
            HandlerCommon.SetContFlag(args, desc);
		}
        /// <summary>
        /// One WazaExeStart entry, handled by Handler_Marukunaru.
        /// </summary>
        static EventHandlerTable[] ADD_Marukunaru()
        {
			EventHandlerTable[] handlerTable =
			{
                new EventHandlerTable { EventId = EventID.WazaExeStart, Handler = Handler_Marukunaru }
			};
			return handlerTable;
        }
        /// <summary>
        /// Same as Handler_Tiisakunaru but sets the MaruKuNaru flag.
        /// </summary>
        static void Handler_Marukunaru(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != pokeID) return;

            var desc = new FromEventSetContFlagDescription();
            desc.PokeID = (byte)pokeID;
            desc.Flag = ContFlag.MaruKuNaru;

            HandlerCommon.SetContFlag(args, desc);
		}
        /// <summary>
        /// One GetRankeffValue entry, handled by Handler_GensiNoTikara.
        /// </summary>
        static EventHandlerTable[] ADD_GensiNoTikara()
        {
			EventHandlerTable[] handlerTable =
			{
                new EventHandlerTable { EventId = EventID.GetRankeffValue, Handler = Handler_GensiNoTikara }
			};
			return handlerTable;
        }
        /// <summary>
        /// Rewrites WazaRankVolume only when the owner is both attacker and defender, so rank
        /// effects aimed at any other pokémon keep their volume.
        /// </summary>
        static void Handler_GensiNoTikara(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef) == pokeID
                && HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) == pokeID)
            {
                HandlerCommon.RewriteEventVar(args, EventVarLabel.WazaRankVolume, 9);
            }
		}
        /// <summary>
        /// One WazaPower entry, so Handler_BenomShock adjusts power when this move is used.
        /// </summary>
        static EventHandlerTable[] ADD_BenomShock()
        {
			EventHandlerTable[] handlerTable =
			{
                new EventHandlerTable { EventId = EventID.WazaPower, Handler = Handler_BenomShock }
			};
			return handlerTable;
        }
    }
}
