/*
 * Implements the battle handlers for a group of moves. Each ADD_ method returns a table that pairs
 * EventID values with static handlers, and each handler is called with EventHandlerArgs and the id
 * of the unit that owns it. Most handlers first compare an event variable such as PokeIdAtk or
 * PokeId with pokeID and do nothing when they differ. After that, a handler reads state through
 * HandlerCommon, fills a description object and passes it to a HandlerCommon call that applies the
 * change. When that call reports success, most handlers write 1 into TurncheckFlag. Moves that
 * need more than one event, such as IronRoller, set a work value in one event and read it in a
 * later one.
 */
using System;
using System.Numerics;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text.Json;
using BattleEngine;
using BattleEngine.Core.Math;
using BattleEngine.Core.Types;
using BattleEngine.Data;
using BattleEngine.Event;
using BattleEngine.Event.Handler;
using BattleEngine.Field;
using BattleEngine.Daldedor.Status;
using BattleEngine.Daldedor.Unit;
using BattleEngine.Rule;
using BattleEngine.Section;

namespace BattleEngine.Event.Handler;

public static partial class EventHandlerWaza
{
	/// <summary>
	/// Table with one entry, so the type-change handler runs only on UncategorizeWaza.
	/// </summary>
	private static EventHandlerTable[] ADD_Texture()
	{
		return new EventHandlerTable[1]
		{
			new EventHandlerTable
			{
				EventId = EventID.UncategorizeWaza,
				Handler = Handler_Texture
			}
		};
	}

	private static void Handler_Texture(EventHandlerArgs args, uint pokeID)
	{
		// Only the attacking unit goes on; for any other pokeID the handler returns without
		// touching state.
		if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != (int)pokeID)
		{
			return;
		}
		bool typeChanged = false;
		BattleUnit unitParam = HandlerCommon.GetUnitParam(args, pokeID);
		// The new type comes from the move in slot 0, whichever move is being used. For example,
		// if slot 0 holds a Grass move, the type to apply is Grass.
		WazaNo wazaID = unitParam.WAZA_GetID(0);
		PokeType wazaType = HandlerCommon.GetBattleCalc(args).GetWazaType(wazaID);
		// If the unit already matches that type, no change is attempted, typeChanged stays false
		// and TurncheckFlag is not written.
		if (!unitParam.IsMatchType(wazaType))
		{
			// The next type is built by MakePure from the move type alone, with no extra-type
			// cause.
			FromEventChangePokeTypeDescription fromEventChangePokeTypeDescription = new FromEventChangePokeTypeDescription
			{
				PokeID = (byte)pokeID,
				NextType = PokeTypePair.MakePure(wazaType),
				ExTypeCause = ExTypeCause.None
			};
			typeChanged = HandlerCommon.ChangeType(args, fromEventChangePokeTypeDescription);
		}
		// TurncheckFlag is raised only when ChangeType reported success.
		if (typeChanged)
		{
			HandlerCommon.RewriteEventVar(args, EventVarLabel.TurncheckFlag, 1);
		}
	}

	/// <summary>
	/// Table with one entry: the handler runs on FieldEffectCall.
	/// </summary>
	private static EventHandlerTable[] ADD_TrickRoom()
	{
		return new EventHandlerTable[1]
		{
			new EventHandlerTable
			{
				EventId = EventID.FieldEffectCall,
				Handler = Handler_TrickRoom
			}
		};
	}

	private static void Handler_TrickRoom(EventHandlerArgs args, uint pokeID)
	{
		if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != (int)pokeID)
		{
			return;
		}
		// The move toggles TrickRoom. If it is absent, it is added; if it is present, it is
		// removed.
		bool effectChanged = false;
		if (!HandlerCommon.CheckFieldEffect(args, FieldEffectType.TrickRoom))
		{
			// The continuation is built by MakeTurn with the user as owner and a count of 5.
			FieldEffectAddDescription fieldEffectAddDescription = new FieldEffectAddDescription
			{
				PokeID = (byte)pokeID,
				Effect = FieldEffectType.TrickRoom,
				Cont = SickCont.MakeTurn(pokeID, 5)
			};
			// Set-type string at index 0, whose only argument is the user's id.
			fieldEffectAddDescription.SuccessMessage.Setup(BattleStringType.Set, 0);
			fieldEffectAddDescription.SuccessMessage.AddArg((int)pokeID);
			effectChanged = HandlerCommon.AddFieldEffect(args, fieldEffectAddDescription);
		}
		else
		{
			// Using the move while TrickRoom is active removes it instead. No message is set up on
			// this path.
			FromEventFieldEffectRemoveDescription fromEventFieldEffectRemoveDescription = new FromEventFieldEffectRemoveDescription
			{
				Effect = FieldEffectType.TrickRoom
			};
			effectChanged = HandlerCommon.RemoveFieldEffect(args, fromEventFieldEffectRemoveDescription);
		}
		// Success in either branch raises TurncheckFlag; a failed add or remove leaves it
		// unchanged.
		if (effectChanged)
		{
			HandlerCommon.RewriteEventVar(args, EventVarLabel.TurncheckFlag, 1);
		}
	}

	private static EventHandlerTable[] ADD_Juryoku()
	{
		return new EventHandlerTable[1]
		{
			new EventHandlerTable
			{
				EventId = EventID.FieldEffectCall,
				Handler = Handler_Juryoku
			}
		};
	}

	private static void Handler_Juryoku(EventHandlerArgs args, uint pokeID)
	{
		// Unlike the TrickRoom handler, this does nothing when Gravity already exists: no removal
		// and no flag.
		if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) == (int)pokeID && !HandlerCommon.CheckFieldEffect(args, FieldEffectType.Gravity))
		{
			bool gravityAdded = false;
			FieldEffectAddDescription fieldEffectAddDescription = new FieldEffectAddDescription
			{
				PokeID = (byte)pokeID,
				Effect = FieldEffectType.Gravity,
				Cont = SickCont.MakeTurn(pokeID, 5)
			};
			// Std string with no arguments, unlike the Set messages here that name the user.
			fieldEffectAddDescription.SuccessMessage.Setup(BattleStringType.Std, 0);
			gravityAdded = HandlerCommon.AddFieldEffect(args, fieldEffectAddDescription);
			// The flag is tied to the result of AddFieldEffect, so a rejected add leaves
			// TurncheckFlag untouched.
			if (gravityAdded)
			{
				HandlerCommon.RewriteEventVar(args, EventVarLabel.TurncheckFlag, 1);
			}
		}
	}

	private static EventHandlerTable[] ADD_Kiribarai()
	{
		return new EventHandlerTable[1]
		{
			new EventHandlerTable
			{
				EventId = EventID.UncategorizeWaza,
				Handler = Handler_Kiribarai
			}
		};
	}

	/// <summary>
	/// Lowers the target's evasion, clears listed side effects on both sides and removes the Ground
	/// field effect. Each step runs whatever the earlier ones returned.
	/// </summary>
	private static void Handler_Kiribarai(EventHandlerArgs args, uint pokeID)
	{
		if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != (int)pokeID)
		{
			return;
		}
		// Four separate outcomes are tracked; the move counts as having done something if any one
		// of them succeeded.
		bool evasionLowered = false;
		bool targetSideCleared = false;
		bool userSideCleared = false;
		bool terrainRemoved = false;
		// The target is read from PokeIdTarget1; it is the unit whose side
		// KiribaraiDefenderSideEffects is cleared from.
		uint targetPokeID = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdTarget1);
		// PokeID is the user, while TargetPokeID[0] below holds the target. TargetPokeCount 1
		// matches that single filled entry, and the change is a drop of one Evasion stage.
		FromEventRankEffectDescription fromEventRankEffectDescription = new FromEventRankEffectDescription
		{
			PokeID = (byte)pokeID,
			RankType = WazaRankEffect.Evasion,
			RankVolume = -1,
			TargetPokeCount = 1,
			IsSpFailMessageDisplay = true,
			ByWazaEffect = true
		};
		fromEventRankEffectDescription.TargetPokeID[0] = (byte)targetPokeID;
		// A failed rank change does not stop the steps below; side and terrain removal still run.
		evasionLowered = HandlerCommon.RankEffect(args, fromEventRankEffectDescription);
		// The first removal works on the target's side, using the ids in
		// KiribaraiDefenderSideEffects.
		SideEffectRemoveDescription sideEffectRemoveDescription = new SideEffectRemoveDescription
		{
			PokeID = (byte)pokeID,
			Side = HandlerCommon.PokeIDtoSide(args, targetPokeID)
		};
		// The Flags array is prepared with its own length before any bit is set.
		BitFlagArray.Construct(sideEffectRemoveDescription.Flags, (byte)sideEffectRemoveDescription.Flags.Length);
		foreach (BtlSideEffect effect in KiribaraiDefenderSideEffects)
		{
			BitFlagArray.Set(sideEffectRemoveDescription.Flags, (uint)effect);
		}
		targetSideCleared = HandlerCommon.RemoveSideEffect(args, sideEffectRemoveDescription);
		// The second removal works on the user's own side, using a separate list,
		// KiribaraiAttackerSideEffects.
		SideEffectRemoveDescription sideEffectRemoveDescription2 = new SideEffectRemoveDescription
		{
			PokeID = (byte)pokeID,
			Side = HandlerCommon.PokeIDtoSide(args, pokeID)
		};
		BitFlagArray.Construct(sideEffectRemoveDescription2.Flags, (byte)sideEffectRemoveDescription2.Flags.Length);
		foreach (BtlSideEffect effect2 in KiribaraiAttackerSideEffects)
		{
			BitFlagArray.Set(sideEffectRemoveDescription2.Flags, (uint)effect2);
		}
		userSideCleared = HandlerCommon.RemoveSideEffect(args, sideEffectRemoveDescription2);
		// Ground is removed only if present, so terrainRemoved stays false when there was none.
		if (HandlerCommon.CheckFieldEffect(args, FieldEffectType.Ground))
		{
			FromEventFieldEffectRemoveDescription fromEventFieldEffectRemoveDescription = new FromEventFieldEffectRemoveDescription
			{
				Effect = FieldEffectType.Ground
			};
			terrainRemoved = HandlerCommon.RemoveFieldEffect(args, fromEventFieldEffectRemoveDescription);
		}
		// If all four calls report failure, for example no evasion change, nothing on either side
		// and no Ground, then TurncheckFlag is not written.
		if (evasionLowered || userSideCleared || targetSideCleared || terrainRemoved)
		{
			HandlerCommon.RewriteEventVar(args, EventVarLabel.TurncheckFlag, 1);
		}
	}

	/// <summary>
	/// Four handlers work together. Check can rewrite Work1, Start marks work value 0, and End or
	/// Dead clear the mark and remove Ground.
	/// </summary>
	private static EventHandlerTable[] ADD_IronRoller()
	{
		return new EventHandlerTable[4]
		{
			new EventHandlerTable
			{
				EventId = EventID.WazaExecuteCheck3rd,
				Handler = Handler_IronRoller_Check
			},
			new EventHandlerTable
			{
				EventId = EventID.DamageprocStart,
				Handler = Handler_IronRoller_Start
			},
			new EventHandlerTable
			{
				EventId = EventID.DamageprocEnd,
				Handler = Handler_IronRoller_End
			},
			new EventHandlerTable
			{
				EventId = EventID.NotifyDead,
				Handler = Handler_IronRoller_Dead
			}
		};
	}

	private static void Handler_IronRoller_Check(EventHandlerArgs args, uint pokeID)
	{
		// Matches on PokeId rather than PokeIdAtk. With no Ground field effect, Work1 is rewritten
		// to 36; when Ground exists, Work1 is left as it was.
		if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) == (int)pokeID && !HandlerCommon.CheckFieldEffect(args, FieldEffectType.Ground))
		{
			HandlerCommon.RewriteEventVar(args, EventVarLabel.Work1, 36);
		}
	}

	private static void Handler_IronRoller_Start(EventHandlerArgs args, uint pokeID)
	{
		if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) == (int)pokeID)
		{
			// Work value 0 set to 1 records that damage processing started for this user.
			// IronRoller_RemoveEffect acts only when it finds this value.
			HandlerCommon.SetWorkValue(args, 0, 1);
		}
	}

	/// <summary>
	/// Shared by the End and Dead handlers. Because the work value is reset to 0 before the
	/// removal, a second call, for example End after Dead, sees 0 and does nothing.
	/// </summary>
	private static void IronRoller_RemoveEffect(EventHandlerArgs args)
	{
		if (HandlerCommon.GetWorkValue(args, 0) == 1)
		{
			HandlerCommon.SetWorkValue(args, 0, 0);
			// Ground is checked again here because it may have gone between Start and this call;
			// the removal runs only while it still exists.
			if (HandlerCommon.CheckFieldEffect(args, FieldEffectType.Ground))
			{
				FromEventFieldEffectRemoveDescription fromEventFieldEffectRemoveDescription = new FromEventFieldEffectRemoveDescription
				{
					Effect = FieldEffectType.Ground
				};
				// The result of the removal is ignored, and no TurncheckFlag is written on this
				// path.
				HandlerCommon.RemoveFieldEffect(args, fromEventFieldEffectRemoveDescription);
			}
		}
	}

	private static void Handler_IronRoller_End(EventHandlerArgs args, uint pokeID)
	{
		if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) == (int)pokeID)
		{
			IronRoller_RemoveEffect(args);
		}
	}

	private static void Handler_IronRoller_Dead(EventHandlerArgs args, uint pokeID)
	{
		// Dead matches PokeId, so it acts when the unit named in the death notice is this
		// handler's owner. It then removes Ground only if Start had set the work value.
		if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) == (int)pokeID)
		{
			IronRoller_RemoveEffect(args);
		}
	}

	/// <summary>
	/// The skip-check handler is attached at WazaDmgProc1 and detached at WazaDmgProcEnd.
	/// DmgDetermine removes screens on the defender's side.
	/// </summary>
	private static EventHandlerTable[] ADD_Kawarawari()
	{
		return new EventHandlerTable[3]
		{
			new EventHandlerTable
			{
				EventId = EventID.WazaDmgProc1,
				Handler = Handler_Kawarawari_DmgProc1
			},
			new EventHandlerTable
			{
				EventId = EventID.WazaDmgProcEnd,
				Handler = Handler_Kawarawari_DmgProcEnd
			},
			new EventHandlerTable
			{
				EventId = EventID.WazaDmgDetermine,
				Handler = Handler_Kawarawari_DmgDetermine
			}
		};
	}

	private static void Handler_Kawarawari_DmgProc1(EventHandlerArgs args, uint pokeID)
	{
		if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) == (int)pokeID)
		{
			// This attach is paired with the detach in Handler_Kawarawari_DmgProcEnd; both use the
			// same attacker check, so they run for the same unit.
			HandlerCommon.AttachSkipCheckHandler(args, SkipCheckHandlerID.Kawarawari);
		}
	}

	private static void Handler_Kawarawari_DmgProcEnd(EventHandlerArgs args, uint pokeID)
	{
		if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) == (int)pokeID)
		{
			HandlerCommon.DetachSkipCheckHandler(args);
		}
	}

	private static void Handler_Kawarawari_DmgDetermine(EventHandlerArgs args, uint pokeID)
	{
		if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != (int)pokeID)
		{
			return;
		}
		// The screens to break sit on the defender's side, found from PokeIdDef, not on the user's
		// side.
		uint defPokeID = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef);
		BattleSide battleSide = HandlerCommon.PokeIDtoSide(args, defPokeID);
		// Screens are removed only if at least one of Reflector, LightScreen or AuroraVeil exists
		// on that side.
		if (EventHandlerSide.IsExist(args.EventSystem, battleSide, BtlSideEffect.Reflector) || EventHandlerSide.IsExist(args.EventSystem, battleSide, BtlSideEffect.LightScreen) || EventHandlerSide.IsExist(args.EventSystem, battleSide, BtlSideEffect.AuroraVeil))
		{
			SideEffectRemoveDescription sideEffectRemoveDescription = new SideEffectRemoveDescription
			{
				PokeID = (byte)pokeID,
				Side = battleSide
			};
			// All three flags are set in one description, so whichever of them exist are removed
			// in a single call.
			BitFlagArray.Construct(sideEffectRemoveDescription.Flags, (byte)sideEffectRemoveDescription.Flags.Length);
			BitFlagArray.Set(sideEffectRemoveDescription.Flags, (uint)BtlSideEffect.Reflector);
			BitFlagArray.Set(sideEffectRemoveDescription.Flags, (uint)BtlSideEffect.LightScreen);
			BitFlagArray.Set(sideEffectRemoveDescription.Flags, (uint)BtlSideEffect.AuroraVeil);
			HandlerCommon.RemoveSideEffect(args, sideEffectRemoveDescription);
			// Effect index 0 is set only in this branch, after the removal, so the index changes
			// only when a screen was present.
			FromEventSetWazaEffectIndexDescription fromEventSetWazaEffectIndexDescription = new FromEventSetWazaEffectIndexDescription
			{
				EffectIndex = 0
			};
			HandlerCommon.SetWazaEffectIndex(args, fromEventSetWazaEffectIndexDescription);
		}
	}

	private static EventHandlerTable[] ADD_Tobigeri()
	{
		return new EventHandlerTable[1]
		{
			new EventHandlerTable
			{
				EventId = EventID.WazaExecuteNoEffect,
				Handler = Handler_Tobigeri_NoEffect
			}
		};
	}

	/// <summary>
	/// Runs on WazaExecuteNoEffect for the user and damages the user by half its original max HP.
	/// </summary>
	private static void Handler_Tobigeri_NoEffect(EventHandlerArgs args, uint pokeID)
	{
		if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) == (int)pokeID)
		{
			BattleUnit unitParam = HandlerCommon.GetUnitParam(args, pokeID);
			// The quotient of the original max HP by 2, narrowed to ushort. For example, a max HP
			// of 200 gives 100 damage.
			uint value = HandlerCommon.GetBattleCalc(args).QuotMaxHP(unitParam.GetOriginalMaxHP(), 2u);
			// The user is the source, the target and the cause of the damage, with cause
			// HighJumpKickFail; the Set message names the user.
			FromEventDamageDescription fromEventDamageDescription = new FromEventDamageDescription
			{
				PokeID = (byte)pokeID,
				TargetPokeID = (byte)pokeID,
				Damage = (ushort)value,
				DamageCause = DamageCause.HighJumpKickFail,
				DamageCausePokeID = (byte)pokeID
			};
			fromEventDamageDescription.SuccessMessage.Setup(BattleStringType.Set, 0);
			fromEventDamageDescription.SuccessMessage.AddArg((int)pokeID);
			HandlerCommon.Damage(args, fromEventDamageDescription);
		}
	}

	private static EventHandlerTable[] ADD_Monomane()
	{
		return new EventHandlerTable[1]
		{
			new EventHandlerTable
			{
				EventId = EventID.UncategorizeWaza,
				Handler = Handler_Monomane
			}
		};
	}

	private static void Handler_Monomane(EventHandlerArgs args, uint pokeID)
	{
		if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != (int)pokeID)
		{
			return;
		}
		BattleUnit unitParam = HandlerCommon.GetUnitParam(args, pokeID);
		// A unit for which HENSIN_Check is true cannot copy, and the handler then does nothing.
		if (!unitParam.HENSIN_Check())
		{
			// The move to copy comes from the target's previous-move records, not from the user.
			uint targetPokeID = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdTarget1);
			BattleUnit targetParam = HandlerCommon.GetUnitParam(args, targetPokeID);
			WazaNo prevWazaID = targetParam.GetPrevWazaID();
			WazaNo prevOrgWazaID = targetParam.GetPrevOrgWazaID();
			// When the original previous move differs from the recorded one, the original is used.
			// For example, recorded A and original B gives B; if both are A, A stays.
			if (prevOrgWazaID != prevWazaID)
			{
				prevWazaID = prevOrgWazaID;
			}
			// Index WazaSlotMax from WAZA_SearchIdx means "not found". So the copied move must not
			// already be known, and the move being used must still sit in a slot.
			if ((ushort)prevWazaID != 0 && !HandlerCommon.GetBattleCalc(args).IsMatchMonomaneFail(prevWazaID) && unitParam.WAZA_SearchIdx(prevWazaID) == BattleUnit.WazaSlotMax)
			{
				// GetSubID is cast to WazaNo and searched in the user's slots to find the slot to
				// overwrite.
				byte monomaneIdx = unitParam.WAZA_SearchIdx((WazaNo)HandlerCommon.GetSubID(args));
				if (monomaneIdx != BattleUnit.WazaSlotMax)
				{
					// IsPermanent false and PpMax 0 make this a non-permanent replacement, unlike
					// the Sketch update, which passes IsPermanent true.
					FromEventUpdateWazaDescription fromEventUpdateWazaDescription = new FromEventUpdateWazaDescription
					{
						PokeID = (byte)pokeID,
						WazaIdx = monomaneIdx,
						Waza = prevWazaID,
						PpMax = 0,
						IsPermanent = false
					};
					HandlerCommon.UpdateWaza(args, fromEventUpdateWazaDescription);
					FromEventMessageDescription fromEventMessageDescription = new FromEventMessageDescription
					{
						PokeID = (byte)pokeID
					};
					// Message arguments in order: the user id, then the copied move id.
					fromEventMessageDescription.Message.Setup(BattleStringType.Set, 0);
					fromEventMessageDescription.Message.AddArg((int)pokeID);
					fromEventMessageDescription.Message.AddArg((ushort)prevWazaID);
					HandlerCommon.Message(args, fromEventMessageDescription);
					HandlerCommon.RewriteEventVar(args, EventVarLabel.TurncheckFlag, 1);
				}
			}
		}
	}

	private static EventHandlerTable[] ADD_Sketch()
	{
		return new EventHandlerTable[1]
		{
			new EventHandlerTable
			{
				EventId = EventID.UncategorizeWaza,
				Handler = Handler_Sketch
			}
		};
	}

	/// <summary>
	/// Replaces the slot holding the executing move with the target's last move, permanently, when
	/// every condition below holds.
	/// </summary>
	private static void Handler_Sketch(EventHandlerArgs args, uint pokeID)
	{
		if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != (int)pokeID)
		{
			return;
		}
		BattleUnit unitParam = HandlerCommon.GetUnitParam(args, pokeID);
		WazaNo wazaNo = (WazaNo)HandlerCommon.GetSubID(args);
		// delID is the slot of the executing move. If it equals WazaSlotMax, the move was not
		// found and the condition below blocks the update.
		byte delID = unitParam.WAZA_SearchIdx(wazaNo);
		uint targetPokeID = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdTarget1);
		BattleUnit targetParam = HandlerCommon.GetUnitParam(args, targetPokeID);
		// Picks the target's move by the same original-versus-recorded rule that Monomane uses.
		WazaNo wazaNo2 = Sketch_GetTargetWaza(targetParam);
		// Every condition must hold: a real move, not Suketti, Waruagaki or Osyaberi, not already
		// usable by the user, the user not passing HENSIN_Check, and a slot found.
		if (wazaNo2 != WazaNo.Null && wazaNo2 != WazaNo.Suketti && wazaNo2 != WazaNo.Waruagaki && wazaNo2 != WazaNo.Osyaberi && !unitParam.WAZA_IsUsable(wazaNo2) && !unitParam.HENSIN_Check() && delID != BattleUnit.WazaSlotMax)
		{
			FromEventUpdateWazaDescription fromEventUpdateWazaDescription = new FromEventUpdateWazaDescription
			{
				PokeID = (byte)pokeID,
				WazaIdx = delID,
				Waza = wazaNo2,
				PpMax = 0,
				IsPermanent = true
			};
			HandlerCommon.UpdateWaza(args, fromEventUpdateWazaDescription);
			// Unlike the Monomane message, this description sets no PokeID; its arguments are the
			// user id and the new move id.
			FromEventMessageDescription fromEventMessageDescription = new FromEventMessageDescription();
			fromEventMessageDescription.Message.Setup(BattleStringType.Set, 0);
			fromEventMessageDescription.Message.AddArg((int)pokeID);
			fromEventMessageDescription.Message.AddArg((ushort)wazaNo2);
			HandlerCommon.Message(args, fromEventMessageDescription);
			HandlerCommon.RewriteEventVar(args, EventVarLabel.TurncheckFlag, 1);
		}
	}

	/// <summary>
	/// Returns GetPrevOrgWazaID when it differs from GetPrevWazaID, otherwise the shared value.
	/// WazaNo.Null is returned as is, and the caller rejects it.
	/// </summary>
	private static WazaNo Sketch_GetTargetWaza(BattleUnit target)
	{
		WazaNo wazaNo = target.GetPrevWazaID();
		WazaNo prevOrgWazaID = target.GetPrevOrgWazaID();
		if (prevOrgWazaID != wazaNo)
		{
			wazaNo = prevOrgWazaID;
		}
		return wazaNo;
	}

	/// <summary>
	/// Four handlers for one move. ADD_Ikarinokona reuses ExeCheck, Exe and TurnCheck and swaps
	/// only the TemptTarget handler.
	/// </summary>
	private static EventHandlerTable[] ADD_KonoyubiTomare()
	{
		return new EventHandlerTable[4]
		{
			new EventHandlerTable
			{
				EventId = EventID.WazaExecuteCheck3rd,
				Handler = Handler_KonoyubiTomare_ExeCheck
			},
			new EventHandlerTable
			{
				EventId = EventID.UncategorizeWaza,
				Handler = Handler_KonoyubiTomare_Exe
			},
			new EventHandlerTable
			{
				EventId = EventID.TemptTarget,
				Handler = Handler_KonoyubiTomare_TemptTarget
			},
			new EventHandlerTable
			{
				EventId = EventID.TurncheckBegin,
				Handler = Handler_KonoyubiTomare_TurnCheck
			}
		};
	}

	private static void Handler_KonoyubiTomare_ExeCheck(EventHandlerArgs args, uint pokeID)
	{
		// Work1 is rewritten to 36 only under the Single rule, for this unit, and when FailCause
		// is still 0. Otherwise it keeps any value already written.
		if (HandlerCommon.GetRule(args) == BattleRule.Single && HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) == (int)pokeID && (byte)HandlerCommon.GetEventVar(args, EventVarLabel.FailCause) == 0)
		{
			HandlerCommon.RewriteEventVar(args, EventVarLabel.Work1, 36);
		}
	}

	private static void Handler_KonoyubiTomare_Exe(EventHandlerArgs args, uint pokeID)
	{
		if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) == (int)pokeID)
		{
			FromEventMessageDescription fromEventMessageDescription = new FromEventMessageDescription
			{
				PokeID = (byte)pokeID
			};
			fromEventMessageDescription.Message.Setup(BattleStringType.Set, 0);
			fromEventMessageDescription.Message.AddArg((int)pokeID);
			HandlerCommon.Message(args, fromEventMessageDescription);
			// Work value 6 is set to 1 after the message; no handler in this file reads it back.
			HandlerCommon.SetWorkValue(args, 6, 1);
			HandlerCommon.RewriteEventVar(args, EventVarLabel.TurncheckFlag, 1);
		}
	}

	private static void Handler_KonoyubiTomare_TemptTarget(EventHandlerArgs args, uint pokeID)
	{
		// No attacker check here. Every TemptTarget event is passed on to HandlerCommon with this
		// unit's id, priority Move1 and cause Other.
		HandlerCommon.KonoyubiTomare_TemptTarget(args, pokeID, TargetLurePriority.Move1, TargetLureCause.Other);
	}

	private static void Handler_KonoyubiTomare_TurnCheck(EventHandlerArgs args, uint pokeID)
	{
		// At TurncheckBegin the handlers registered for this unit and the move from GetSubID are
		// removed by force, which ends the effect at the next turn check.
		RemoveHandlerForce(args.EventSystem, pokeID, (WazaNo)HandlerCommon.GetSubID(args));
	}

	/// <summary>
	/// Same as KonoyubiTomare except the TemptTarget entry, which filters the attacker before
	/// redirecting.
	/// </summary>
	private static EventHandlerTable[] ADD_Ikarinokona()
	{
		return new EventHandlerTable[4]
		{
			new EventHandlerTable
			{
				EventId = EventID.WazaExecuteCheck3rd,
				Handler = Handler_KonoyubiTomare_ExeCheck
			},
			new EventHandlerTable
			{
				EventId = EventID.UncategorizeWaza,
				Handler = Handler_KonoyubiTomare_Exe
			},
			new EventHandlerTable
			{
				EventId = EventID.TemptTarget,
				Handler = Handler_Ikarinokona_TemptTarget
			},
			new EventHandlerTable
			{
				EventId = EventID.TurncheckBegin,
				Handler = Handler_KonoyubiTomare_TurnCheck
			}
		};
	}

	/// <summary>
	/// Redirection is skipped for attackers that are Grass type, that have the Bouzin ability, or
	/// whose usable item is BOUZINGOOGURU.
	/// </summary>
	private static void Handler_Ikarinokona_TemptTarget(EventHandlerArgs args, uint pokeID)
	{
		// The checks apply to the attacker read from PokeIdAtk, not to pokeID; pokeID is still the
		// unit passed on as the redirect owner.
		uint atkPokeID = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk);
		BattleUnit unitParam = HandlerCommon.GetUnitParam(args, atkPokeID);
		if (!unitParam.IsMatchType(PokeType.Grass) && unitParam.GetEffectiveTokuseiNo() != TokuseiNo.Bouzin && HandlerCommon.GetUsableItem(args, atkPokeID) != (ushort)ItemNo.BOUZINGOOGURU)
		{
			Handler_KonoyubiTomare_TemptTarget(args, pokeID);
		}
	}

	private static EventHandlerTable[] ADD_KumoNoSu()
	{
		return new EventHandlerTable[2]
		{
			new EventHandlerTable
			{
				EventId = EventID.NoeffectCheckL2,
				Handler = Handler_KumoNoSu_NoEffCheck
			},
			new EventHandlerTable
			{
				EventId = EventID.UncategorizeWaza,
				Handler = Handler_KumoNoSu
			}
		};
	}

	/// <summary>
	/// In the no-effect check, a Ghost-type defender makes eve_work0 true. Non-Ghost defenders
	/// leave it unchanged.
	/// </summary>
	private static void Handler_KumoNoSu_NoEffCheck(EventHandlerArgs args, uint pokeID)
	{
		if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != (int)pokeID)
		{
			return;
		}
		uint defPokeID = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef);
		BattleUnit unitParam = HandlerCommon.GetUnitParam(args, defPokeID);
		if (unitParam.IsMatchType(PokeType.Ghost))
		{
			HandlerCommon.RewriteEventVar(args, EventVarLabel.eve_work0, true);
		}
	}

	private static void Handler_KumoNoSu(EventHandlerArgs args, uint pokeID)
	{
		if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != (int)pokeID)
		{
			return;
		}
		// The trap is applied to PokeIdTarget1, while the sickness owner and continuation both use
		// the user's id.
		uint targetPokeID = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdTarget1);
		BattleUnit unitParam = HandlerCommon.GetUnitParam(args, targetPokeID);
		// Already-trapped targets and Ghost types are skipped. The trap lasts as long as the user
		// stays in, using a daldedor-bound continuation on the user.
		if (!unitParam.CheckSick(WazaSick.Trapped) && !unitParam.IsMatchType(PokeType.Ghost))
		{
			AddSickDescription addSickDescription = new AddSickDescription
			{
				PokeID = (byte)pokeID,
				TargetPokeID = (byte)targetPokeID,
				SickID = WazaSick.Trapped,
				SickCont = SickCont.MakePoke(pokeID, pokeID)
			};
			addSickDescription.SpecialMessage.Setup(BattleStringType.Set, 0);
			addSickDescription.SpecialMessage.AddArg((int)targetPokeID);
			// TurncheckFlag is raised only when AddSick reports success, so a failed add gives no
			// flag.
			if (HandlerCommon.AddSick(args, addSickDescription))
			{
				HandlerCommon.RewriteEventVar(args, EventVarLabel.TurncheckFlag, 1);
			}
		}
	}

	private static EventHandlerTable[] ADD_KuroiKiri()
	{
		return new EventHandlerTable[1]
		{
			new EventHandlerTable
			{
				EventId = EventID.FieldEffectCall,
				Handler = Handler_KuroiKiri
			}
		};
	}

	/// <summary>
	/// Resets stat stages of every daldedor in play, using the Total position expansion around the
	/// user's front position.
	/// </summary>
	private static void Handler_KuroiKiri(EventHandlerArgs args, uint pokeID)
	{
		if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) == (int)pokeID)
		{
			PokePosition existFrontPokePos = HandlerCommon.GetExistFrontPokePos(args, pokeID);
			ExPokePos exPokePos = new ExPokePos(ExPosType.Total, existFrontPokePos);
			FromEventRankResetDescription fromEventRankResetDescription = new FromEventRankResetDescription();
			// ExpandExistPokeID fills the PokeID array of the reset description, and its return
			// value becomes PokeCount.
			fromEventRankResetDescription.PokeCount = HandlerCommon.ExpandExistPokeID(args, exPokePos, fromEventRankResetDescription.PokeID);
			HandlerCommon.RankReset(args, fromEventRankResetDescription);
			FromEventMessageDescription fromEventMessageDescription = new FromEventMessageDescription();
			fromEventMessageDescription.Message.Setup(BattleStringType.Std, 0);
			HandlerCommon.Message(args, fromEventMessageDescription);
			// Once the user matches, the message and the flag are always issued, whether or not
			// any stage actually changed.
			HandlerCommon.RewriteEventVar(args, EventVarLabel.TurncheckFlag, 1);
		}
	}

	private static EventHandlerTable[] ADD_Haneru()
	{
		return new EventHandlerTable[2]
		{
			new EventHandlerTable
			{
				EventId = EventID.WazaExecuteCheck3rd,
				Handler = Handler_Haneru_CheckFail
			},
			new EventHandlerTable
			{
				EventId = EventID.UncategorizeWaza,
				Handler = Handler_Haneru
			}
		};
	}

	/// <summary>
	/// Under Gravity, Work1 is rewritten to 20 for this unit; without Gravity, Work1 is not
	/// touched.
	/// </summary>
	private static void Handler_Haneru_CheckFail(EventHandlerArgs args, uint pokeID)
	{
		if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != (int)pokeID)
		{
			return;
		}
		if (HandlerCommon.CheckFieldEffect(args, FieldEffectType.Gravity))
		{
			HandlerCommon.RewriteEventVar(args, EventVarLabel.Work1, 20);
		}
	}

	private static void Handler_Haneru(EventHandlerArgs args, uint pokeID)
	{
		// For the user, only a Std message is shown and TurncheckFlag is set; no state changes.
		if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) == (int)pokeID)
		{
			FromEventMessageDescription fromEventMessageDescription = new FromEventMessageDescription
			{
				PokeID = (byte)pokeID
			};
			fromEventMessageDescription.Message.Setup(BattleStringType.Std, 0);
			HandlerCommon.Message(args, fromEventMessageDescription);
			HandlerCommon.RewriteEventVar(args, EventVarLabel.TurncheckFlag, 1);
		}
	}

	private static EventHandlerTable[] ADD_Oiwai()
	{
		return new EventHandlerTable[1]
		{
			new EventHandlerTable
			{
				EventId = EventID.UncategorizeWaza,
				Handler = Handler_Oiwai
			}
		};
	}

	private static void Handler_Oiwai(EventHandlerArgs args, uint pokeID)
	{
		if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != (int)pokeID)
		{
			return;
		}
		// isExe is set to false and SetWazaEffectEnable is called with a default description
		// before the message.
		HandlerCommon.RewriteEventVar(args, EventVarLabel.isExe, false);
		FromEventSetWazaEffectEnableDescription fromEventSetWazaEffectEnableDescription = new FromEventSetWazaEffectEnableDescription();
		HandlerCommon.SetWazaEffectEnable(args, fromEventSetWazaEffectEnableDescription);
		// The message argument is the user's client id. If no trainer exists for that client, 0 is
		// used instead; for example, client 1 without a trainer gives argument 0.
		byte value = HandlerCommon.PokeIDtoClientID(args, pokeID);
		if (!HandlerCommon.IsClientTrainerExist(args, value))
		{
			value = 0;
		}
		FromEventMessageDescription fromEventMessageDescription = new FromEventMessageDescription
		{
			PokeID = (byte)pokeID
		};
		fromEventMessageDescription.Message.Setup(BattleStringType.Std, 0);
		fromEventMessageDescription.Message.AddArg(value);
		HandlerCommon.Message(args, fromEventMessageDescription);
		HandlerCommon.RewriteEventVar(args, EventVarLabel.TurncheckFlag, 1);
	}

	private static EventHandlerTable[] ADD_TeWoTunagu()
	{
		return new EventHandlerTable[1]
		{
			new EventHandlerTable
			{
				EventId = EventID.UncategorizeWaza,
				Handler = Handler_TeWoTunagu
			}
		};
	}

	private static void Handler_TeWoTunagu(EventHandlerArgs args, uint pokeID)
	{
		if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != (int)pokeID)
		{
			return;
		}
		BattleRule rule = HandlerCommon.GetRule(args);
		// Only under the Double rule. In any other rule nothing is written and TurncheckFlag stays
		// unset.
		if (rule == BattleRule.Double)
		{
			HandlerCommon.RewriteEventVar(args, EventVarLabel.isExe, false);
			FromEventSetWazaEffectEnableDescription fromEventSetWazaEffectEnableDescription = new FromEventSetWazaEffectEnableDescription();
			HandlerCommon.SetWazaEffectEnable(args, fromEventSetWazaEffectEnableDescription);
			HandlerCommon.RewriteEventVar(args, EventVarLabel.TurncheckFlag, 1);
		}
	}

	/// <summary>
	/// Two entries, one on WazaParam and one on UncategorizeWaza; only the WazaParam handler is
	/// defined here.
	/// </summary>
	private static EventHandlerTable[] ADD_Noroi()
	{
		return new EventHandlerTable[2]
		{
			new EventHandlerTable
			{
				EventId = EventID.WazaParam,
				Handler = Handler_Noroi_WazaParam
			},
			new EventHandlerTable
			{
				EventId = EventID.UncategorizeWaza,
				Handler = Handler_Noroi
			}
		};
	}

	/// <summary>
	/// Rewrites the move's target type depending on the user, using GetNoroiTargetType. The value
	/// is written through the TargetType label as a byte.
	/// </summary>
	private static void Handler_Noroi_WazaParam(EventHandlerArgs args, uint pokeID)
	{
		// Matches on PokeId, like the other check and parameter handlers here, rather than
		// PokeIdAtk.
		if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) == (int)pokeID)
		{
			BattleUnit unitParam = HandlerCommon.GetUnitParam(args, pokeID);
			WazaTarget noroiTargetType = HandlerCommon.GetBattleCalc(args).GetNoroiTargetType(unitParam);
			HandlerCommon.RewriteEventVar(args, EventVarLabel.TargetType, (int)(byte)noroiTargetType);
		}
	}
}
