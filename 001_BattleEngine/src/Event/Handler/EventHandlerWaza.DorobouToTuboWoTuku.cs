/*
 * Defines move handlers as event-table factories. Each ADD_ method returns a new array that binds
 * event IDs to static handlers, and each handler receives the shared EventHandlerArgs and the ID
 * of the battler it is registered for. Handlers read and rewrite event variables through
 * HandlerCommon, and they queue effects by filling description objects (item swap, counters, HP
 * shifts, side-effect removal) and passing them back. Most handlers first compare an event
 * variable with pokeID and return early, so they ignore events raised for other battlers. The
 * Mamoru and Koraeru handlers share a chain counter and work slot 6 across several events, and the
 * Feint and IjigenHall handlers share helpers that clear protection state and remove guard side
 * effects.
 */
using BattleEngine.Core.Math;
using BattleEngine.Core.Types;
using BattleEngine.Field;
using BattleEngine.Daldedor.Status;
using BattleEngine.Daldedor.Unit;
using BattleEngine.Section;

namespace BattleEngine.Event.Handler;

/// <summary>技ハンドラ群の定義。</summary>
public static partial class EventHandlerWaza
{
    /// <summary>
    /// Two registrations that run at different points of damage processing: the start hook goes
    /// through the shared Dorobou_Start, and the steal runs only once the hit has really landed.
    /// </summary>
    private static EventHandlerTable[] ADD_Dorobou() => new EventHandlerTable[]
    {
        new() { EventId = EventID.DamageprocStart,    Handler = Handler_Dorobou_Start },
        new() { EventId = EventID.DamageprocEndHitReal, Handler = Handler_Dorobou },
    };

    /// <summary>
    /// Delegates the whole start step to HandlerCommon, so its behaviour is the same as for any
    /// other handler that calls Dorobou_Start.
    /// </summary>
    private static void Handler_Dorobou_Start(EventHandlerArgs args, uint pokeID)
    {
        HandlerCommon.Dorobou_Start(args, pokeID);
    }

    /// <summary>
    /// The steal is queued only when every guard passes: this battler is the attacker,
    /// Dorobou_CheckEnable agrees, a first target exists, that target holds an item, and
    /// CheckCantStealPoke does not block the pair.
    /// </summary>
    private static void Handler_Dorobou(EventHandlerArgs args, uint pokeID)
    {
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != (int)pokeID)
            return;
        if (!HandlerCommon.Dorobou_CheckEnable(args, pokeID))
            return;

        uint targetID = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdTarget1);
        // A target ID of 0 is treated as no target, and the handler leaves without touching any
        // unit.
        if (targetID == 0)
            return;

        BattleUnit target = HandlerCommon.GetUnitParam(args, targetID);
        // Item 0 means an empty hand, so there is nothing to take; the attacker's own item is not
        // checked here.
        if (target.GetItem() == 0)
            return;
        if (HandlerCommon.CheckCantStealPoke(args, (byte)pokeID, (byte)targetID))
            return;

        var exec = new FromEventSwapItemDescription();
        exec.UserPokeID = (byte)pokeID;
        exec.TargetPokeID = (byte)targetID;
        // Sets the record-count flag on every successful steal from this handler, not only when
        // the target is wild.
        exec.IsIncRecordCount_StealItemFromWildPoke = true;
        // The message gets three arguments in this order: thief ID, victim ID and the stolen item
        // ID. The item is read before SwapItem runs, so the message names the item that changes
        // hands.
        exec.SuccessMessage1.Setup(BattleStringType.Set, 0);
        exec.SuccessMessage1.AddArg((int)pokeID);
        exec.SuccessMessage1.AddArg((int)targetID);
        exec.SuccessMessage1.AddArg((int)target.GetItem());
        HandlerCommon.SwapItem(args, exec);

        // Chooses effect index 1 for the move animation only after the swap has been queued; an
        // early return above leaves the effect index as it was.
        var setEff = new FromEventSetWazaEffectIndexDescription();
        setEff.EffectIndex = 1;
        HandlerCommon.SetWazaEffectIndex(args, setEff);
    }

    // =============================================================
    // Item_TrickStart
    // =============================================================

    private static EventHandlerTable[] ADD_Trick() => new EventHandlerTable[]
    {
        new() { EventId = EventID.UncategorizeWaza, Handler = Handler_Trick },
    };

    /// <summary>
    /// Swaps the held items of the attacker and its first target. Either side may be empty, but not
    /// both, and the swap is refused if an unbreakable-item rule applies to either holder.
    /// </summary>
    private static void Handler_Trick(EventHandlerArgs args, uint pokeID)
    {
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != (int)pokeID)
            return;
        // Unlike Dorobou, this calls the wild-battle check with only the user's ID, before the
        // target or the items are looked at.
        if (HandlerCommon.CheckCantStealWildPoke(args, (byte)pokeID))
            return;

        uint targetID = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdTarget1);
        BattleUnit attacker = HandlerCommon.GetUnitParam(args, pokeID);
        BattleUnit defender = HandlerCommon.GetUnitParam(args, targetID);

        ushort atkItem = attacker.GetItem();
        ushort defItem = defender.GetItem();
        // If both hands are empty there is nothing to swap, so the move gets no success result;
        // Handler_Trick sets No only at the end of a queued swap.
        if (atkItem == 0 && defItem == 0)
            return;

        // Both items are checked against each holder's DevNo, because the item a unit gives away
        // and the item it receives must both be allowed for it. Units that are not PokeParam skip
        // their own check.
        if (attacker is PokeParam atkPoke)
        {
            DevNo dev = atkPoke.GetDevNo();
            if (HandlerCommon.CheckUnbreakablePokeItem(dev, atkItem) ||
                HandlerCommon.CheckUnbreakablePokeItem(dev, defItem))
                return;
        }
        if (defender is PokeParam defPoke)
        {
            DevNo dev = defPoke.GetDevNo();
            if (HandlerCommon.CheckUnbreakablePokeItem(dev, atkItem) ||
                HandlerCommon.CheckUnbreakablePokeItem(dev, defItem))
                return;
        }

        var exec = new FromEventSwapItemDescription();
        exec.UserPokeID = (byte)pokeID;
        exec.TargetPokeID = (byte)targetID;
        exec.IsIncRecordCount_StealItemFromWildPoke = true;

        // Message 1 names only the user. Message 3 is added only when the defender had an item and
        // names the user with defItem, the item it receives. Message 2 is added only when the
        // attacker had an item and names the target with atkItem.
        exec.SuccessMessage1.Setup(BattleStringType.Set, 723);
        exec.SuccessMessage1.AddArg((int)pokeID);
        if (defItem != 0)
        {
            exec.SuccessMessage3.Setup(BattleStringType.Set, 724);
            exec.SuccessMessage3.AddArg((int)pokeID);
            exec.SuccessMessage3.AddArg((int)defItem);
        }
        if (atkItem != 0)
        {
            exec.SuccessMessage2.Setup(BattleStringType.Set, 724);
            exec.SuccessMessage2.AddArg((int)targetID);
            exec.SuccessMessage2.AddArg((int)atkItem);
        }

        HandlerCommon.SwapItem(args, exec);
        // Setting No marks the move as handled, so it is not reported as failing after the swap
        // has been queued.
        HandlerCommon.RewriteEventVar(args, EventVarLabel.No, true);
    }

    // =============================================================
    // Item_NaminoriStart（なみのり）
    // =============================================================

    private static EventHandlerTable[] ADD_Naminori() => new EventHandlerTable[]
    {
        new() { EventId = EventID.CheckPokeHide, Handler = Handler_Naminori_CheckHide },
        new() { EventId = EventID.WazaDmgProc3,  Handler = Handler_Naminori },
    };

    /// <summary>
    /// On CheckPokeHide, clears Hide when this battler is the attacker and the target's hide state
    /// equals 4, so that one hidden state does not make this move miss.
    /// </summary>
    private static void Handler_Naminori_CheckHide(EventHandlerArgs args, uint pokeID)
    {
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != (int)pokeID)
            return;
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeHide) == 4)
        {
            HandlerCommon.RewriteEventVar(args, EventVarLabel.Hide, false);
        }
    }

    /// <summary>
    /// Doubles the damage ratio when the defender has ContFlag.Diving set; for example, a ratio of
    /// 1.0 becomes 2.0 through the Fx32 multiply.
    /// </summary>
    private static void Handler_Naminori(EventHandlerArgs args, uint pokeID)
    {
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != (int)pokeID)
            return;

        uint defID = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef);
        BattleUnit defender = HandlerCommon.GetUnitParam(args, defID);
        if (defender.CONTFLAG_Get(ContFlag.Diving))
        {
            HandlerCommon.MulEventVar(args, EventVarLabel.Ratio, Fx32.FromDouble(2.0));
        }
    }

    // =============================================================
    // Item_FumitukeStart（ふみつけ）
    // =============================================================

    private static EventHandlerTable[] ADD_Fumituke() => new EventHandlerTable[]
    {
        new() { EventId = EventID.CalcHitCancel,  Handler = Handler_Fumituke_HitCheckSkip },
        new() { EventId = EventID.WazaDmgProc3,   Handler = Handler_Fumituke_DamageProc },
    };

    /// <summary>
    /// Sets ContinueFlag at CalcHitCancel when the defender has ContFlag.TiisakuNaru, which lets
    /// the hit check be skipped. The damage handler below checks the same flag, so the flag gives
    /// both the skip and the doubled damage.
    /// </summary>
    private static void Handler_Fumituke_HitCheckSkip(EventHandlerArgs args, uint pokeID)
    {
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != (int)pokeID)
            return;

        uint defID = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef);
        BattleUnit defender = HandlerCommon.GetUnitParam(args, defID);
        if (defender.CONTFLAG_Get(ContFlag.TiisakuNaru))
        {
            HandlerCommon.RewriteEventVar(args, EventVarLabel.ContinueFlag, true);
        }
    }

    /// <summary>
    /// Multiplies Ratio by 2.0 under the same TiisakuNaru condition as the hit-check handler; the
    /// two handlers are independent and each reads the flag again.
    /// </summary>
    private static void Handler_Fumituke_DamageProc(EventHandlerArgs args, uint pokeID)
    {
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != (int)pokeID)
            return;

        uint defID = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef);
        BattleUnit defender = HandlerCommon.GetUnitParam(args, defID);
        if (defender.CONTFLAG_Get(ContFlag.TiisakuNaru))
        {
            HandlerCommon.MulEventVar(args, EventVarLabel.Ratio, Fx32.FromDouble(2.0));
        }
    }

    // =============================================================
    // Item_MineutiStart
    // =============================================================

    private static EventHandlerTable[] ADD_Mineuti() => new EventHandlerTable[]
    {
        new() { EventId = EventID.KoraeruCheck, Handler = Handler_Mineuti },
    };

    /// <summary>
    /// During KoraeruCheck for this attacker, a nonzero GenFlag sets the result to 2.
    /// Handler_Koraeru_Check writes 1 in the matching case, so the two handlers set different
    /// result codes.
    /// </summary>
    private static void Handler_Mineuti(EventHandlerArgs args, uint pokeID)
    {
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != (int)pokeID)
            return;
        if (HandlerCommon.GetEventVar(args, EventVarLabel.GenFlag) != 0)
        {
            HandlerCommon.RewriteEventVar(args, EventVarLabel.KoraeruCheckResult, 2);
        }
    }

    // =============================================================
    // Item_KoraeruStart（こらえる）
    // =============================================================

    private static EventHandlerTable[] ADD_Koraeru() => new EventHandlerTable[]
    {
        new() { EventId = EventID.WazaseqStart,      Handler = Handler_Mamoru_StartSeq },
        new() { EventId = EventID.WazaExecuteCheck3rd, Handler = Handler_Mamoru_ExeCheck },
        new() { EventId = EventID.WazaExecuteFail,     Handler = Handler_Mamoru_ExeFail },
        new() { EventId = EventID.UncategorizeWaza,    Handler = Handler_Koraeru },
        new() { EventId = EventID.KoraeruCheck,       Handler = Handler_Koraeru_Check },
        new() { EventId = EventID.TurncheckBegin,     Handler = Handler_Koraeru_TurnCheck },
    };

    /// <summary>
    /// Koraeru reuses the Mamoru start, execute-check and fail handlers, so it builds and resets
    /// the same chain counter and fails by the same 3^n roll as Mamoru.
    /// </summary>
    private static void Handler_Koraeru(EventHandlerArgs args, uint pokeID)
    {
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != (int)pokeID)
            return;

        // Shows the message, adds one to the chain counter, then sets work slot 6.
        // Handler_Koraeru_Check reads that slot, so without it the KoraeruCheck result is never
        // rewritten.
        var msg = new FromEventMessageDescription();
        msg.PokeID = (byte)pokeID;
        msg.Message.Setup(BattleStringType.Set, 727);
        msg.Message.AddArg((int)pokeID);
        HandlerCommon.Message(args, msg);

        IncrementMamoruCounter(args, pokeID);
        HandlerCommon.SetWorkValue(args, 6, 1);
        HandlerCommon.RewriteEventVar(args, EventVarLabel.No, true);
    }

    /// <summary>
    /// This is keyed on PokeIdDef, not PokeIdAtk, because it runs when this battler is the one
    /// being hit. It has an effect only after Handler_Koraeru has set work slot 6.
    /// </summary>
    private static void Handler_Koraeru_Check(EventHandlerArgs args, uint pokeID)
    {
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef) != (int)pokeID)
            return;
        if (HandlerCommon.GetWorkValue(args, 6) == 0)
            return;
        if (HandlerCommon.GetEventVar(args, EventVarLabel.GenFlag) != 0)
        {
            HandlerCommon.RewriteEventVar(args, EventVarLabel.KoraeruCheckResult, 1);
        }
    }

    /// <summary>
    /// At the start of the turn check this battler's factor is removed, which ends the Koraeru
    /// state; the work slot is not cleared here.
    /// </summary>
    private static void Handler_Koraeru_TurnCheck(EventHandlerArgs args, uint pokeID)
    {
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != (int)pokeID)
            return;
        HandlerCommon.RemoveFactor(args);
    }

    // =============================================================
    // Item_Mamoru（まもる系）
    // =============================================================

    private static EventHandlerTable[] ADD_Mamoru() => new EventHandlerTable[]
    {
        new() { EventId = EventID.WazaseqStart,      Handler = Handler_Mamoru_StartSeq },
        new() { EventId = EventID.WazaExecuteCheck3rd, Handler = Handler_Mamoru_ExeCheck },
        new() { EventId = EventID.WazaExecuteFail,     Handler = Handler_Mamoru_ExeFail },
        new() { EventId = EventID.UncategorizeWaza,    Handler = Handler_Mamoru },
        new() { EventId = EventID.TurncheckBegin,      Handler = Handler_Mamoru_Off },
    };

    /// <summary>
    /// Runs only for this move (WazaId must equal the factor's SubID) and only for its user. The
    /// chain counter is reset to 0 unless the previous move appears in MamoruCheckWazaTable, so a
    /// chain survives only between listed moves.
    /// </summary>
    private static void Handler_Mamoru_StartSeq(EventHandlerArgs args, uint pokeID)
    {
        if (HandlerCommon.GetEventVar(args, EventVarLabel.WazaId) != (int)HandlerCommon.GetSubID(args))
            return;
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != (int)pokeID)
            return;

        BattleUnit poke = HandlerCommon.GetUnitParam(args, pokeID);
        WazaNo prevWaza = poke.GetPrevWazaID();

        for (int i = 0; i < MamoruCheckWazaTable.Length; i++)
        {
            if (MamoruCheckWazaTable[i] == prevWaza)
                return;
        }

        // Counter ID 3 is the ID this file writes whenever it changes the value that
        // IncrementMamoruCounter reads as Counter.Mamoru.
        var exec = new FromEventSetCounterDescription();
        exec.PokeID = (byte)pokeID;
        exec.CounterID = 3;
        exec.Value = 0;
        HandlerCommon.SetCounter(args, exec);
    }

    /// <summary>
    /// Protection fails when the user is the last to move this turn, or when a chained use loses the
    /// roll: each success already in the chain (counter Mamoru) cuts the chance to a third.
    /// </summary>
    private static void Handler_Mamoru_ExeCheck(EventHandlerArgs args, uint pokeID)
    {
        if (HandlerCommon.GetEventVar(args, EventVarLabel.WazaId) != (int)HandlerCommon.GetSubID(args))
            return;
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != (int)pokeID)
            return;

        BattleUnit poke = HandlerCommon.GetUnitParam(args, pokeID);
        // Range is 3 raised to the chain count and stops growing at 729. Count 0 gives 1, count 2
        // gives 9, and any count of 6 or more gives 729. The move succeeds only if the user is not
        // last to move and GetRand returns 0.
        uint range = 1;
        for (int i = 0; i < poke.COUNTER_Get(Counter.Mamoru) && range < 729; i++)
            range *= 3;

        if (HandlerCommon.CheckPokeOrderLast(args, pokeID) || HandlerCommon.GetRand(args, range) != 0)
            HandlerCommon.RewriteEventVar(args, EventVarLabel.FailCause, (int)MoveFailCause.Other);
    }

    /// <summary>
    /// On failure the chain counter is set back to 0 and this factor is removed, so the next use
    /// starts a new chain.
    /// </summary>
    private static void Handler_Mamoru_ExeFail(EventHandlerArgs args, uint pokeID)
    {
        if (HandlerCommon.GetEventVar(args, EventVarLabel.WazaId) != (int)HandlerCommon.GetSubID(args))
            return;
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != (int)pokeID)
            return;

        var exec = new FromEventSetCounterDescription();
        exec.PokeID = (byte)pokeID;
        exec.CounterID = 3;
        exec.Value = 0;
        HandlerCommon.SetCounter(args, exec);
        HandlerCommon.RemoveFactor(args);
    }

    /// <summary>
    /// Reads the current count and writes count + 1 through counter ID 3. The byte cast wraps at
    /// 256; for example, a count of 2 is stored as 3.
    /// </summary>
    private static void IncrementMamoruCounter(EventHandlerArgs args, uint pokeID)
    {
        BattleUnit poke = HandlerCommon.GetUnitParam(args, pokeID);
        byte count = poke.COUNTER_Get(Counter.Mamoru);

        var exec = new FromEventSetCounterDescription();
        exec.PokeID = (byte)pokeID;
        exec.CounterID = 3;
        exec.Value = (byte)(count + 1);
        HandlerCommon.SetCounter(args, exec);
    }

    /// <summary>
    /// Returns false without side effects when this battler is not the attacker. Otherwise it sets
    /// TurnFlag.Mamoru, raises the chain counter and queues the message, in that order.
    /// </summary>
    private static bool Handler_Mamoru_Core(EventHandlerArgs args, uint pokeID)
    {
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != (int)pokeID)
            return false;

        var exec = new FromEventSetTurnFlagDescription();
        exec.PokeID = (byte)pokeID;
        exec.Flag = TurnFlag.Mamoru;
        HandlerCommon.SetTurnFlag(args, exec);

        IncrementMamoruCounter(args, pokeID);

        var msg = new FromEventMessageDescription();
        msg.PokeID = (byte)pokeID;
        msg.Message.Setup(BattleStringType.Set, 728);
        msg.Message.AddArg((int)pokeID);
        HandlerCommon.Message(args, msg);

        return true;
    }

    /// <summary>
    /// No is set only when the core ran, but work slot 6 is set either way.
    /// </summary>
    private static void Handler_Mamoru(EventHandlerArgs args, uint pokeID)
    {
        if (Handler_Mamoru_Core(args, pokeID))
        {
            HandlerCommon.RewriteEventVar(args, EventVarLabel.No, true);
        }
        HandlerCommon.SetWorkValue(args, 6, 1);
    }

    /// <summary>
    /// This removes the factor only when the event's PokeId is 0. It is not compared with pokeID,
    /// unlike the Koraeru turn check.
    /// </summary>
    private static void Handler_Mamoru_Off(EventHandlerArgs args, uint pokeID)
    {
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != 0)
            return;
        HandlerCommon.RemoveFactor(args);
    }

    // =============================================================
    // Item_RecycleStart（リサイクル）
    // =============================================================

    private static EventHandlerTable[] ADD_Recycle() => new EventHandlerTable[]
    {
        new() { EventId = EventID.UncategorizeWaza, Handler = Handler_Recycle },
    };

    /// <summary>
    /// Gives back the consumed item only when the user holds nothing and GetConsumedItem is
    /// nonzero. IsClearConsume asks SetItem to clear the consumed record in the same step.
    /// </summary>
    private static void Handler_Recycle(EventHandlerArgs args, uint pokeID)
    {
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != (int)pokeID)
            return;

        BattleUnit poke = HandlerCommon.GetUnitParam(args, pokeID);
        if (poke.GetItem() != 0)
            return;

        ushort consumed = poke.GetConsumedItem();
        if (consumed == 0)
            return;

        var exec = new FromEventSetItemDescription();
        exec.UserPokeID = (byte)pokeID;
        exec.TargetPokeID = (byte)pokeID;
        exec.ItemID = consumed;
        exec.IsClearConsume = true;
        exec.SuccessMessage.Setup(BattleStringType.Set, 725);
        exec.SuccessMessage.AddArg((int)pokeID);
        exec.SuccessMessage.AddArg((int)consumed);

        // No is set only when SetItem reports success, so a refused restore leaves the move's
        // result unmarked.
        if (HandlerCommon.SetItem(args, exec))
        {
            HandlerCommon.RewriteEventVar(args, EventVarLabel.No, true);
        }
    }

    // =============================================================
    // Item_PsycoShiftStart（サイコシフト）
    // =============================================================

    private static EventHandlerTable[] ADD_PsycoShift() => new EventHandlerTable[]
    {
        new() { EventId = EventID.UncategorizeWaza, Handler = Handler_PsycoShift },
    };

    /// <summary>
    /// Moves the attacker's status to its first target. It exits early if the attacker has no
    /// status or the target already has one.
    /// </summary>
    private static void Handler_PsycoShift(EventHandlerArgs args, uint pokeID)
    {
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != (int)pokeID)
            return;

        BattleUnit attacker = HandlerCommon.GetUnitParam(args, pokeID);
        var sick = (WazaSick)attacker.GetPokeSick();
        if (sick == WazaSick.None)
            return;

        uint targetID = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdTarget1);
        BattleUnit target = HandlerCommon.GetUnitParam(args, targetID);
        if ((ushort)target.GetPokeSick() != 0)
            return;

        // A toxic Poison is rebuilt with MakeToxic from the user's ID, so the target gets toxic
        // poison again. Every other status gets the default continuation from BattleCalc, not a
        // copy of the attacker's counters.
        SickCont sickCont = attacker.GetSickCont(sick);
        if (sick == WazaSick.Poison && sickCont.IsToxic)
        {
            sickCont = SickCont.MakeToxic(pokeID);
        }
        else
        {
            sickCont = HandlerCommon.GetBattleCalc(args).MakeDefaultPokeSickCont(
                (PokeSick)sick, attacker);
        }

        bool isSuccess = false;
        var sickExec = new AddSickDescription
        {
            PokeID = (byte)pokeID,
            SickID = sick,
            SickCont = sickCont,
            TargetPokeID = (byte)targetID,
            IsFailResultDisplay = true,
        };
        if (HandlerCommon.AddSick(args, sickExec))
        {
            isSuccess = true;
        }

        // The attacker is cured only after AddSick succeeds, so a failed transfer leaves the
        // user's status in place.
        if (isSuccess)
        {
            var cureExec = new CureSickDescription
            {
                PokeID = (byte)pokeID,
                Sick = (WazaSickExtended)(uint)sick,
                TargetPokeCount = 1,
            };
            cureExec.TargetPokeID[0] = (byte)pokeID;
            HandlerCommon.CureSick(args, cureExec);
        }

        // ContinueFlag is always cleared, whatever the outcome; No is set only when the status was
        // moved.
        HandlerCommon.RewriteEventVar(args, EventVarLabel.ContinueFlag, false);
        if (isSuccess)
        {
            HandlerCommon.RewriteEventVar(args, EventVarLabel.No, true);
        }
    }

    // =============================================================
    // Item_ItamiwakeStart（いたみわけ）
    // =============================================================

    private static EventHandlerTable[] ADD_Itamiwake() => new EventHandlerTable[]
    {
        new() { EventId = EventID.UncategorizeWaza, Handler = Handler_Itamiwake },
    };

    /// <summary>
    /// Each shift is the average HP (rounded down) minus the current HP. For example, with 30 and
    /// 101 HP the average is 65, so the shifts are +35 and -36. The unsigned difference is cast to
    /// int, so a decrease comes out negative when arithmetic is unchecked.
    /// </summary>
    private static void Itamiwake_CalcShiftHP(
        out int attackerHPShift, out int defenderHPShift,
        BattleUnit attacker, BattleUnit defender)
    {
        uint attackerHP = attacker.GetHP();
        uint defenderHP = defender.GetHP();

        // 小数点以下切り捨て
        uint avgHP = (attackerHP + defenderHP) / 2;

        attackerHPShift = (int)(avgHP - attackerHP);
        defenderHPShift = (int)(avgHP - defenderHP);
    }

    /// <summary>
    /// Both HP changes go into a single ShiftHP call with item reactions turned off. Item reactions
    /// for both battlers are then checked by hand, after the message.
    /// </summary>
    private static void Handler_Itamiwake(EventHandlerArgs args, uint pokeID)
    {
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != (int)pokeID)
            return;

        uint attackerID = pokeID;
        uint targetID = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdTarget1);

        BattleUnit attacker = HandlerCommon.GetUnitParam(args, attackerID);
        BattleUnit target = HandlerCommon.GetUnitParam(args, targetID);

        Itamiwake_CalcShiftHP(out int atkShift, out int defShift, attacker, target);

        var hpExec = new FromEventShiftHPDescription
        {
            PokeID = (byte)attackerID,
            TargetPokeCount = 2,
            IsItemReactionDisable = true,
            DamageCause = DamageCause.PainSplit,
        };
        hpExec.TargetPokeID[0] = (byte)attackerID;
        hpExec.Volume[0] = atkShift;
        hpExec.TargetPokeID[1] = (byte)targetID;
        hpExec.Volume[1] = defShift;
        HandlerCommon.ShiftHP(args, hpExec);

        var msg = new FromEventMessageDescription();
        msg.PokeID = (byte)attackerID;
        msg.Message.Setup(BattleStringType.Std, 726);
        HandlerCommon.Message(args, msg);

        // The reaction checks run attacker first, then target, both with ReactionType 1, so that
        // items react only to the HP values after the split.
        var itemExec1 = new CheckItemReactionDescription();
        itemExec1.PokeID = (byte)attackerID;
        itemExec1.ReactionType = 1;
        HandlerCommon.CheckItemReaction(args, itemExec1);

        var itemExec2 = new CheckItemReactionDescription();
        itemExec2.PokeID = (byte)targetID;
        itemExec2.ReactionType = 1;
        HandlerCommon.CheckItemReaction(args, itemExec2);

        HandlerCommon.RewriteEventVar(args, EventVarLabel.No, true);
    }

    // =============================================================
    // Item_HaradaikoStart（はらだいこ）
    // =============================================================

    private static bool IsGuardTypeSideEffect(BtlSideEffect eff)
    {
        // A linear search of GuardTypeSideEffects; an effect that is not listed counts as not a
        // guard type.
        foreach (BtlSideEffect e in GuardTypeSideEffects)
        {
            if (e == eff)
                return true;
        }
        return false;
    }

    private static EventHandlerTable[] ADD_Haradaiko() => new EventHandlerTable[]
    {
        new() { EventId = EventID.UncategorizeWaza, Handler = Handler_Haradaiko },
    };

    /// <summary>
    /// Fails unless current HP is strictly above half of the original max HP, and unless
    /// RankEffectUpLimit reports room above the current Attack rank. For example, 100 HP with a
    /// half of 100 fails.
    /// </summary>
    private static void Handler_Haradaiko(EventHandlerArgs args, uint pokeID)
    {
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != (int)pokeID)
            return;

        BattleUnit poke = HandlerCommon.GetUnitParam(args, pokeID);
        int halfMaxHP = (int)HandlerCommon.GetBattleCalc(args).QuotMaxHP(poke.GetOriginalMaxHP(), 2);
        int attackRank = poke.RankEffectUpLimit(ValueID.AttackRank);

        if (poke.GetHP() <= (uint)halfMaxHP || attackRank == 0)
            return;

        var shiftHp = new FromEventShiftHPDescription();
        shiftHp.PokeID = (byte)pokeID;
        shiftHp.TargetPokeCount = 1;
        shiftHp.TargetPokeID[0] = (byte)pokeID;
        // Removes exactly the computed half, with item reactions turned off. Because HP was
        // checked to be above the half, this cannot bring HP to 0.
        shiftHp.Volume[0] = -halfMaxHP;
        shiftHp.DamageCause = DamageCause.BellyDrum;
        shiftHp.IsItemReactionDisable = true;
        HandlerCommon.ShiftHP(args, shiftHp);

        var rankEffect = new FromEventRankEffectDescription();
        rankEffect.PokeID = (byte)pokeID;
        rankEffect.TargetPokeCount = 1;
        rankEffect.TargetPokeID[0] = (byte)pokeID;
        rankEffect.RankType = WazaRankEffect.Attack;
        // The rank change equals the remaining room (RankEffectUpLimit), so Attack reaches its
        // limit in one step. The standard message is turned off in favour of message 729 below.
        rankEffect.RankVolume = (sbyte)attackRank;
        rankEffect.IsStandardMessageDisable = true;
        rankEffect.IsSpFailMessageDisplay = true;
        rankEffect.ByWazaEffect = true;
        HandlerCommon.RankEffect(args, rankEffect);

        var msg = new FromEventMessageDescription();
        msg.PokeID = (byte)pokeID;
        msg.Message.Setup(BattleStringType.Set, 729);
        msg.Message.AddArg((int)pokeID);
        HandlerCommon.Message(args, msg);

        // Item reactions are checked once by hand after the HP loss, because ShiftHP was told not
        // to trigger them.
        var itemExec = new CheckItemReactionDescription();
        itemExec.PokeID = (byte)pokeID;
        itemExec.ReactionType = 1;
        HandlerCommon.CheckItemReaction(args, itemExec);

        HandlerCommon.RewriteEventVar(args, EventVarLabel.No, true);
    }

    // =============================================================
    // Common_MamoruBreak
    // =============================================================

    private static EventHandlerTable[] ADD_Feint() => new EventHandlerTable[]
    {
        new() { EventId = EventID.CheckMamoruBreak,              Handler = Handler_Feint_MamoruBreak },
        new() { EventId = EventID.NoeffectCheckSideeffGuardBegin, Handler = Handler_Feint_NoEffCheckBegin },
        new() { EventId = EventID.NoeffectCheckSideeffGuardEnd,   Handler = Handler_Feint_NoEffCheckEnd },
        new() { EventId = EventID.WazaDmgDetermine,              Handler = Handler_Feint_AfterDamage },
    };

    /// <summary>
    /// For the attacker, sets ContinueFlag during CheckMamoruBreak so that a protection on the
    /// target does not stop the move.
    /// </summary>
    private static void Handler_Feint_MamoruBreak(EventHandlerArgs args, uint pokeID)
    {
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) == (int)pokeID)
        {
            HandlerCommon.RewriteEventVar(args, EventVarLabel.ContinueFlag, true);
        }
    }

    /// <summary>
    /// The Begin and End events bracket the no-effect check: guard side effects are put to sleep at
    /// Begin and woken at End, so they do not block this move.
    /// </summary>
    private static void Handler_Feint_NoEffCheckBegin(EventHandlerArgs args, uint pokeID)
    {
        HandlerCommon.SleepGuardSideEffects(args, false);
    }

    private static void Handler_Feint_NoEffCheckEnd(EventHandlerArgs args, uint pokeID)
    {
        HandlerCommon.SleepGuardSideEffects(args, true);
    }

    private static void Handler_Feint_AfterDamage(EventHandlerArgs args, uint pokeID)
    {
        Common_Feint_Proc(args, pokeID, 730);
    }

    /// <summary>
    /// The message is queued only when the target has TurnFlag.Mamoru or has any guard side effect
    /// on its side, including CraftyShield because the flag passed is true.
    /// </summary>
    private static void Common_Feint_Proc(EventHandlerArgs args, uint pokeID, ushort strID)
    {
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != (int)pokeID)
            return;

        uint targetID = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef);
        BattleUnit target = HandlerCommon.GetUnitParam(args, targetID);

        bool hasGuardType = Common_IsExistGuardTypeSideEffect(args, targetID, true);

        if (target.TURNFLAG_Get(TurnFlag.Mamoru) || hasGuardType)
        {
            Common_MamoruBreakAfter(args, pokeID, target, strID);
        }
    }

    /// <summary>
    /// This check repeats with CraftyShield left out, so the Mamoru flag and the counter are reset
    /// only for the Mamoru flag or the other guard effects. The message and the side-effect removal
    /// run either way.
    /// </summary>
    private static void Common_MamoruBreakAfter(
        EventHandlerArgs args,
        uint attackPokeID,
        BattleUnit target,
        ushort strID)
    {
        uint targetID = target.GetID();
        bool hasGuardType = Common_IsExistGuardTypeSideEffect(args, targetID, false);

        if (target.TURNFLAG_Get(TurnFlag.Mamoru) || hasGuardType)
        {
            var resetExec = new FromEventResetTurnFlagDescription();
            resetExec.PokeID = (byte)targetID;
            resetExec.Flag = TurnFlag.Mamoru;
            HandlerCommon.ResetTurnFlag(args, resetExec);

            var counterExec = new FromEventSetCounterDescription();
            counterExec.PokeID = (byte)targetID;
            counterExec.CounterID = 3;
            counterExec.Value = 0;
            HandlerCommon.SetCounter(args, counterExec);
        }

        var msgExec = new FromEventMessageDescription();
        msgExec.PokeID = (byte)attackPokeID;
        msgExec.Message.Setup(BattleStringType.Set, strID);
        msgExec.Message.AddArg((int)targetID);
        HandlerCommon.Message(args, msgExec);

        Common_MamoruBreak_RemoveSideEff(args, attackPokeID, target);
    }

    /// <summary>
    /// Builds a bit array with one bit for each guard-type effect among IDs 0 to 18.
    /// RemoveSideEffect is then called on the side of the target battler, not on the attacker's
    /// side.
    /// </summary>
    private static void Common_MamoruBreak_RemoveSideEff(
        EventHandlerArgs args,
        uint pokeID,
        BattleUnit target)
    {
        var removeExec = new SideEffectRemoveDescription();
        removeExec.PokeID = (byte)pokeID;
        removeExec.Side = HandlerCommon.PokeIDtoSide(args, (uint)target.GetID());

        // The flag array is constructed before any bit is set.
        BitFlagArray.Construct(removeExec.Flags, (byte)removeExec.Flags.Length);

        for (int i = 0; i < 19; i++)
        {
            if (IsGuardTypeSideEffect((BtlSideEffect)i))
            {
                BitFlagArray.Set(removeExec.Flags, (uint)i);
            }
        }

        HandlerCommon.RemoveSideEffect(args, removeExec);
    }

    /// <summary>
    /// Looks at effect IDs 0 to 18 on the target's side. It returns true on the first guard-type
    /// effect present, except that CraftyShield counts only when bIncludeNotCountupType is true.
    /// </summary>
    private static bool Common_IsExistGuardTypeSideEffect(
        EventHandlerArgs args,
        uint targetPokeID,
        bool bIncludeNotCountupType)
    {
        BattleSide side = HandlerCommon.PokeIDtoSide(args, targetPokeID);

        for (int i = 0; i < 19; i++)
        {
            var eff = (BtlSideEffect)i;
            if (EventHandlerSide.IsExist(args.EventSystem, side, eff) && IsGuardTypeSideEffect(eff))
            {
                if (bIncludeNotCountupType ||
                    eff != BtlSideEffect.CraftyShield)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Same registrations as ADD_Feint except the after-damage handler, which passes message 731 to
    /// Common_Feint_Proc instead of 730.
    /// </summary>
    private static EventHandlerTable[] ADD_IjigenHall() => new EventHandlerTable[]
    {
        new() { EventId = EventID.CheckMamoruBreak,              Handler = Handler_Feint_MamoruBreak },
        new() { EventId = EventID.NoeffectCheckSideeffGuardBegin, Handler = Handler_Feint_NoEffCheckBegin },
        new() { EventId = EventID.NoeffectCheckSideeffGuardEnd,   Handler = Handler_Feint_NoEffCheckEnd },
        new() { EventId = EventID.WazaDmgDetermine,              Handler = Handler_IjigenHall_AfterDamage },
    };

    private static void Handler_IjigenHall_AfterDamage(EventHandlerArgs args, uint pokeID)
    {
        Common_Feint_Proc(args, pokeID, 731);
    }

    /// <summary>
    /// Registers a single handler, Handler_TuboWoTuku, on UncategorizeWaza.
    /// </summary>
    private static EventHandlerTable[] ADD_TuboWoTuku() => new EventHandlerTable[]
    {
        new() { EventId = EventID.UncategorizeWaza, Handler = Handler_TuboWoTuku },
    };
}
