/*
 * Move-specific battle event handlers: each ADD_ method returns a table that binds event IDs to
 * static handlers, and the handlers read and rewrite event variables through HandlerCommon. Most
 * handlers first compare the event's attacker or acting poke ID with their own pokeID and return
 * on a mismatch. Multi-turn moves keep their state in work values: slot 6 flags an active lock,
 * and slots 0 and 1 hold counters that power-base handlers read and damage-end handlers advance. A
 * lock is set as MoveLock plus a companion condition when the move starts or first deals damage.
 * It is cleared by curing those conditions and removing the handlers at sequence end, at turn end
 * or on failure.
 */
using System;
using BattleEngine.Core.Math;
using BattleEngine.Core.Types;
using BattleEngine.Daldedor.Status;
using BattleEngine.Daldedor.Unit;
using BattleEngine.Section;

namespace BattleEngine.Event.Handler;

public static partial class EventHandlerWaza
{
    // Abareru
    private static EventHandlerTable[] ADD_Abareru()
    {
        // Three events drive the lock: execution start sets it, sequence end may finish it with
        // confusion, and turn-end checking ends it early.
        return new[]
        {
            new EventHandlerTable { EventId = EventID.WazaExeStart, Handler = Handler_Abareru },
            new EventHandlerTable { EventId = EventID.WazaseqEnd, Handler = Handler_Abareru_SeqEnd },
            new EventHandlerTable { EventId = EventID.TurncheckEnd, Handler = Handler_Abareru_TurnCheck }
        };
    }

    /// <summary>
    /// Sets MoveLock and Rampage on the user only when neither a lock nor the slot 6 flag is
    /// present, so repeated executions during the lock do not restart the turn count.
    /// </summary>
    private static void Handler_Abareru(EventHandlerArgs args, uint pokeID)
    {
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != (int)pokeID) return;
        // Executions flagged as an Odoriko reaction are ignored, so a reactive use of the move
        // does not start a lock.
        if (HandlerCommon.GetEventVar(args, EventVarLabel.ActionDescIsOdorikoReaction) != 0) return;

        BattleUnit unit = HandlerCommon.GetUnitParam(args, pokeID);
        if (unit.CheckSick(WazaSick.MoveLock) || HandlerCommon.GetWorkValue(args, 6) != 0) return;

        // The turn count is 2 plus the random value drawn with bound 2, and both conditions below
        // get this same count and move number.
        byte turn = (byte)(2 + HandlerCommon.GetRand(args, 2));
        ushort wazaNo = HandlerCommon.GetSubID(args);

        // MoveLock continuation
        var moveLockParam = new AddSickDescription
        {
            SickID = WazaSick.MoveLock,
            SickCont = SickCont.MakeTurnParam(pokeID, turn, wazaNo),
            TargetPokeID = (byte)pokeID,
            PokeID = (byte)pokeID
        };
        HandlerCommon.AddSick(args, moveLockParam);

        // Rampage (Abareru state)
        var rampageParam = new AddSickDescription
        {
            SickID = WazaSick.Rampage,
            SickCont = SickCont.MakeTurnParam(pokeID, turn, wazaNo),
            TargetPokeID = (byte)pokeID,
            PokeID = (byte)pokeID
        };
        HandlerCommon.AddSick(args, rampageParam);

        // Slot 6 = 1 lets the sequence-end and turn-check handlers act, because both return while
        // it is 0.
        HandlerCommon.SetWorkValue(args, 6, 1);
    }

    /// <summary>
    /// Cures MoveLock and then Rampage on the user, then calls RemoveForce for this unit with the
    /// move number from the sub ID. Slot 6 is not reset here.
    /// </summary>
    private static void Abareru_Unlock(EventHandlerArgs args, uint pokeID)
    {
        var cureLock = new CureSickDescription { Sick = WazaSickExtended.MoveLock, TargetPokeCount = 1, PokeID = (byte)pokeID };
        cureLock.TargetPokeID[0] = (byte)pokeID;
        HandlerCommon.CureSick(args, cureLock);

        var cureRampage = new CureSickDescription { Sick = WazaSickExtended.Rampage, TargetPokeCount = 1, PokeID = (byte)pokeID };
        cureRampage.TargetPokeID[0] = (byte)pokeID;
        HandlerCommon.CureSick(args, cureRampage);

        RemoveForce(args.EventSystem, HandlerCommon.GetUnitParam(args, pokeID), (WazaNo)HandlerCommon.GetSubID(args));
    }

    private static void Handler_Abareru_SeqEnd(EventHandlerArgs args, uint pokeID)
    {
        if (!Common_IsMyEvent(args, EventVarLabel.PokeId, pokeID)) return;
        if (HandlerCommon.GetEventVar(args, EventVarLabel.ActionDescIsOdorikoReaction) != 0) return;
        // Nothing to end unless execution start actually set the lock.
        if (HandlerCommon.GetWorkValue(args, 6) == 0) return;

        BattleUnit unit = HandlerCommon.GetUnitParam(args, pokeID);
        ushort wazaNo = HandlerCommon.GetSubID(args);
        uint evWazaNo = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.WazaId);

        // Only the move that owns this handler may end its own lock; a sequence end for any other
        // move number is ignored.
        if (evWazaNo != wazaNo) return;

        bool isEnd = false;

        // GenFlag 0 at sequence end ends the lock immediately, without confusion.
        if (HandlerCommon.GetEventVar(args, EventVarLabel.GenFlag) == 0)
        {
            isEnd = true;
        }

        // On Rampage's last turn the user becomes confused. The standard message is suppressed and
        // message 712, with the user's ID as argument, is shown instead. The duration comes from
        // the battle calc default for Confusion.
        bool lastRampage = unit.IsSickLastTurn(WazaSick.Rampage);
        if (lastRampage)
        {
            var addSickParam = new AddSickDescription
            {
                SickID = WazaSick.Confusion,
                TargetPokeID = (byte)pokeID,
                PokeID = (byte)pokeID,
                IsStandardMessageDisable = true
            };
            addSickParam.SickCont = HandlerCommon.GetBattleCalc(args).MakeDefaultWazaSickCont(WazaSick.Confusion, unit);
            addSickParam.SpecialMessage.Setup(BattleStringType.Set, 712);
            addSickParam.SpecialMessage.AddArg((int)pokeID);
            HandlerCommon.AddSick(args, addSickParam);
            isEnd = true;
        }

        if (isEnd)
        {
            Abareru_Unlock(args, pokeID);
        }
    }

    /// <summary>
    /// Runs at turn-end checking and ends the lock when the user is asleep (sick-based check only)
    /// or when Rampage has already worn off.
    /// </summary>
    private static void Handler_Abareru_TurnCheck(EventHandlerArgs args, uint pokeID)
    {
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != (int)pokeID) return;
        if (HandlerCommon.GetWorkValue(args, 6) == 0) return;

        BattleUnit unit = HandlerCommon.GetUnitParam(args, pokeID);

        bool isEnd = false;
        if (unit.CheckNemuri(NemuriCheckMode.OnlySick))
        {
            isEnd = true;
        }
        else if (!unit.CheckSick(WazaSick.Rampage))
        {
            isEnd = true;
        }

        if (isEnd)
        {
            Abareru_Unlock(args, pokeID);
        }
    }

    // Sawagu
    private static EventHandlerTable[] ADD_Sawagu()
    {
        // Damage determination starts the lock, sequence end and turn-end checking end it, and the
        // two remaining events change other checks while slot 6 is set.
        return new[]
        {
            new EventHandlerTable { EventId = EventID.WazaDmgDetermine, Handler = Handler_Sawagu },
            new EventHandlerTable { EventId = EventID.WazaseqEnd, Handler = Handler_Sawagu_SeqEnd },
            new EventHandlerTable { EventId = EventID.TurncheckEnd, Handler = Handler_Sawagu_TurnCheck },
            new EventHandlerTable { EventId = EventID.AddsickCheckfail, Handler = Handler_Sawagu_CheckSickFail },
            new EventHandlerTable { EventId = EventID.CheckInemuri, Handler = Handler_Sawagu_CheckInemuri }
        };
    }

    /// <summary>
    /// On the first hit the user is locked into the uproar for 3 turns and work slot 6 marks it
    /// active, which the turn-end, sleep and sick checks below read.
    /// </summary>
    private static void Handler_Sawagu(EventHandlerArgs args, uint pokeID)
    {
        // The attacker ID is checked here because this runs at damage determination, not at
        // execution start.
        if (!Common_IsMyEvent(args, EventVarLabel.PokeIdAtk, pokeID)) return;
        if (HandlerCommon.GetWorkValue(args, 6) != 0) return;

        BattleUnit unit = HandlerCommon.GetUnitParam(args, pokeID);
        // An existing MoveLock blocks a second setup even if slot 6 is still 0.
        if (unit.CheckSick(WazaSick.MoveLock)) return;

        ushort wazaNo = HandlerCommon.GetSubID(args);
        // MoveLock carries the move number through MakeTurnParam, while the Uproar condition below
        // uses MakeTurn with only the user and the count of 3. IsFailResultDisplay is false on
        // both.
        var moveLockParam = new AddSickDescription
        {
            PokeID = (byte)pokeID,
            TargetPokeID = (byte)pokeID,
            SickID = WazaSick.MoveLock,
            SickCont = SickCont.MakeTurnParam(pokeID, 3, wazaNo),
            IsFailResultDisplay = false
        };
        HandlerCommon.AddSick(args, moveLockParam);

        var uproarParam = new AddSickDescription
        {
            PokeID = (byte)pokeID,
            TargetPokeID = (byte)pokeID,
            SickID = WazaSick.Uproar,
            SickCont = SickCont.MakeTurn(pokeID, 3),
            IsFailResultDisplay = false
        };
        HandlerCommon.AddSick(args, uproarParam);

        var msg = new FromEventMessageDescription { PokeID = (byte)pokeID };
        msg.Message.Setup(BattleStringType.Set, 713);
        msg.Message.AddArg((int)pokeID);
        HandlerCommon.Message(args, msg);

        HandlerCommon.SetWorkValue(args, 6, 1);
    }

    /// <summary>
    /// Cures MoveLock and Uproar on the user. Unlike the other unlock helpers it removes no handler
    /// and leaves slot 6 alone, so turn-end checking still runs afterwards.
    /// </summary>
    private static void Sawagu_CureLock(EventHandlerArgs args, uint pokeID)
    {
        var cureLock = new CureSickDescription { PokeID = (byte)pokeID, Sick = WazaSickExtended.MoveLock, TargetPokeCount = 1 };
        cureLock.TargetPokeID[0] = (byte)pokeID;
        HandlerCommon.CureSick(args, cureLock);

        var cureUproar = new CureSickDescription { PokeID = (byte)pokeID, Sick = WazaSickExtended.Uproar, TargetPokeCount = 1 };
        cureUproar.TargetPokeID[0] = (byte)pokeID;
        HandlerCommon.CureSick(args, cureUproar);
    }

    private static void Handler_Sawagu_SeqEnd(EventHandlerArgs args, uint pokeID)
    {
        if (!Common_IsMyEvent(args, EventVarLabel.PokeId, pokeID)) return;

        // GenFlag 0 at sequence end cures the lock conditions. Slot 6 stays set, so the turn check
        // later sees no MoveLock and removes the handler.
        if (HandlerCommon.GetEventVar(args, EventVarLabel.GenFlag) == 0)
        {
            Sawagu_CureLock(args, pokeID);
        }
    }

    private static void Handler_Sawagu_TurnCheck(EventHandlerArgs args, uint pokeID)
    {
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != (int)pokeID) return;
        if (HandlerCommon.GetWorkValue(args, 6) == 0) return;

        BattleUnit unit = HandlerCommon.GetUnitParam(args, pokeID);
        // A fainted user gets neither message nor handler removal.
        if (unit.IsDead()) return;

        // When SoundBlock is present the conditions are cured first, so the MoveLock check that
        // follows falls into the ending branch in the same turn.
        if (unit.CheckSick(WazaSick.SoundBlock))
        {
            Sawagu_CureLock(args, pokeID);
        }

        // Without MoveLock, message 714 is shown and RemoveForce is called for this move. With
        // MoveLock, message 715 is shown and the lock continues.
        if (!unit.CheckSick(WazaSick.MoveLock))
        {
            var msg = new FromEventMessageDescription { PokeID = (byte)pokeID };
            msg.Message.Setup(BattleStringType.Set, 714);
            msg.Message.AddArg((int)pokeID);
            HandlerCommon.Message(args, msg);

            RemoveForce(args.EventSystem, unit, (WazaNo)HandlerCommon.GetSubID(args));
        }
        else
        {
            var msg = new FromEventMessageDescription { PokeID = (byte)pokeID };
            msg.Message.Setup(BattleStringType.Set, 715);
            msg.Message.AddArg((int)pokeID);
            HandlerCommon.Message(args, msg);
        }
    }

    /// <summary>
    /// No poke ID filter: whenever slot 6 is set, every add-sick-check-fail event that reaches this
    /// handler with sick ID 2 is affected, whoever is the target.
    /// </summary>
    private static void Handler_Sawagu_CheckSickFail(EventHandlerArgs args, uint pokeID)
    {
        if (HandlerCommon.GetWorkValue(args, 6) == 0) return;
        if (HandlerCommon.GetEventVar(args, EventVarLabel.SickId) != 2) return;

        // The message is only shown when the rewrite of IsMoveFlag succeeds. It is 718 when the
        // target is the user and 717 otherwise, with the target's ID as argument.
        if (HandlerCommon.RewriteEventVar(args, EventVarLabel.IsMoveFlag, true))
        {
            var msg = new FromEventMessageDescription { PokeID = (byte)pokeID };
            uint defPokeID = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef);
            ushort msgId = (defPokeID == pokeID) ? (ushort)718 : (ushort)717;
            msg.Message.Setup(BattleStringType.Set, msgId);
            msg.Message.AddArg((int)defPokeID);
            HandlerCommon.Message(args, msg);
        }
    }

    /// <summary>
    /// Also unfiltered by poke ID: every sleep check reaching this handler while slot 6 is set gets
    /// IsMoveFlag rewritten to true.
    /// </summary>
    private static void Handler_Sawagu_CheckInemuri(EventHandlerArgs args, uint pokeID)
    {
        if (HandlerCommon.GetWorkValue(args, 6) != 0)
        {
            HandlerCommon.RewriteEventVar(args, EventVarLabel.IsMoveFlag, true);
        }
    }

    // Korogaru
    private static EventHandlerTable[] ADD_Korogaru()
    {
        // Execution start sets the lock and counters, failure, no-effect and sequence end (GenFlag
        // 0) end it, and the power-base and damage-end pair double the power on each use.
        return new[]
        {
            new EventHandlerTable { EventId = EventID.WazaExeStart, Handler = Handler_Korogaru_ExeFix },
            new EventHandlerTable { EventId = EventID.WazaExecuteFail, Handler = Handler_Korogaru_NoEffect },
            new EventHandlerTable { EventId = EventID.WazaExecuteNoEffect, Handler = Handler_Korogaru_NoEffect },
            new EventHandlerTable { EventId = EventID.WazaseqEnd, Handler = Handler_Korogaru_SeqEnd },
            new EventHandlerTable { EventId = EventID.WazaPowerBase, Handler = Handler_Korogaru_Pow },
            new EventHandlerTable { EventId = EventID.WazaDmgProcEnd, Handler = Handler_Korogaru_PowerUp }
        };
    }

    private static void Handler_Korogaru_ExeFix(EventHandlerArgs args, uint pokeID)
    {
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != (int)pokeID) return;

        BattleUnit unit = HandlerCommon.GetUnitParam(args, pokeID);
        // No setup when already locked or asleep (sick-based check), or when slot 6 already marks
        // an active run.
        if (unit.CheckSick(WazaSick.MoveLock) || unit.CheckNemuri(NemuriCheckMode.OnlySick)) return;
        if (HandlerCommon.GetWorkValue(args, 6) != 0) return;

        ushort wazaNo = HandlerCommon.GetSubID(args);

        // MoveLock for 5 turns
        var moveLockParam = new AddSickDescription
        {
            PokeID = (byte)pokeID,
            TargetPokeID = (byte)pokeID,
            SickID = WazaSick.MoveLock,
            SickCont = SickCont.MakeTurnParam(pokeID, 5, wazaNo),
            IsFailResultDisplay = false
        };
        HandlerCommon.AddSick(args, moveLockParam);

        // Set work params
        HandlerCommon.SetWorkValue(args, 0, 0); // Power multiplier counter
        // PowerUp removes the handler once the counter in slot 0 reaches this limit.
        HandlerCommon.SetWorkValue(args, 1, 5); // Counter limit (5 iterations)
        HandlerCommon.SetWorkValue(args, 6, 1); // Active flag
    }

    private static void Handler_Korogaru_NoEffect(EventHandlerArgs args, uint pokeID)
    {
        if (Common_IsMyEvent(args, EventVarLabel.PokeId, pokeID))
        {
            Common_Korogaru_Unlock(args, pokeID);
        }
    }

    private static void Handler_Korogaru_SeqEnd(EventHandlerArgs args, uint pokeID)
    {
        if (Common_IsMyEvent(args, EventVarLabel.PokeId, pokeID) &&
            HandlerCommon.GetEventVar(args, EventVarLabel.GenFlag) == 0)
        {
            Common_Korogaru_Unlock(args, pokeID);
        }
    }

    /// <summary>
    /// Cures MoveLock, clears slot 6 and removes the handler entry. The next use therefore starts
    /// fresh with counter 0, because ExeFix sets it again.
    /// </summary>
    private static void Common_Korogaru_Unlock(EventHandlerArgs args, uint pokeID)
    {
        var cureLock = new CureSickDescription { PokeID = (byte)pokeID, TargetPokeCount = 1, Sick = WazaSickExtended.MoveLock };
        cureLock.TargetPokeID[0] = (byte)pokeID;
        HandlerCommon.CureSick(args, cureLock);

        HandlerCommon.SetWorkValue(args, 6, 0);
        RemoveHandlerForce(args.EventSystem, pokeID, (WazaNo)HandlerCommon.GetSubID(args));
    }

    /// <summary>
    /// The multiplier is 2 raised to the counter in slot 0, doubled again when the MaruKuNaru
    /// contflag is set. Counter 0 gives 1, counter 2 gives 4, or 8 with the flag.
    /// </summary>
    private static void Handler_Korogaru_Pow(EventHandlerArgs args, uint pokeID)
    {
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != (int)pokeID) return;

        BattleUnit unit = HandlerCommon.GetUnitParam(args, pokeID);
        int multiplier = HandlerCommon.GetWorkValue(args, 0);

        uint basePow = 1;
        for (int i = 0; i < multiplier; i++)
        {
            basePow *= 2;
        }

        // MaruKuNaru doubles the power
        if (unit.CONTFLAG_Get(ContFlag.MaruKuNaru))
        {
            basePow *= 2;
        }

        HandlerCommon.MulWazaBasePower(args, (int)basePow);
    }

    /// <summary>
    /// Runs after each damage pass. With limit 5, counters 1 to 4 return early; at counter 5 the
    /// handler is removed, which also drops the stored counters.
    /// </summary>
    private static void Handler_Korogaru_PowerUp(EventHandlerArgs args, uint pokeID)
    {
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != (int)pokeID) return;

        int counter = HandlerCommon.GetWorkValue(args, 0);
        counter++;
        HandlerCommon.SetWorkValue(args, 0, counter);

        int limit = HandlerCommon.GetWorkValue(args, 1);
        if (limit > counter) return;

        RemoveHandlerForce(args.EventSystem, pokeID, (WazaNo)HandlerCommon.GetSubID(args));
    }

    // TripleKick
    private static EventHandlerTable[] ADD_TripleKick()
    {
        // Slot 0 counts hits: the power-base handler reads it and the damage-end handler
        // increments it after each hit.
        return new[]
        {
            new EventHandlerTable { EventId = EventID.WazaPowerBase, Handler = Handler_TripleKick },
            new EventHandlerTable { EventId = EventID.WazaHitCount, Handler = Handler_TripleKick_HitCount },
            new EventHandlerTable { EventId = EventID.WazaDmgProcEnd, Handler = Handler_TripleKick_PowerUp }
        };
    }

    /// <summary>
    /// Power is (count + 1) * 10, so hits with counts 0, 1 and 2 get 10, 20 and 30. It overwrites
    /// the base power rather than multiplying it.
    /// </summary>
    private static void Handler_TripleKick(EventHandlerArgs args, uint pokeID)
    {
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != (int)pokeID) return;

        int count = HandlerCommon.GetWorkValue(args, 0);
        HandlerCommon.RewriteEventVar(args, EventVarLabel.WazaPower, (count + 1) * 10);
    }

    private static void Handler_TripleKick_HitCount(EventHandlerArgs args, uint pokeID)
    {
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != (int)pokeID) return;

        // Rewrites the HitCount event variable with true for this attacker only.
        HandlerCommon.RewriteEventVar(args, EventVarLabel.HitCount, true);
    }

    private static void Handler_TripleKick_PowerUp(EventHandlerArgs args, uint pokeID)
    {
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != (int)pokeID) return;

        int count = HandlerCommon.GetWorkValue(args, 0);
        count++;
        HandlerCommon.SetWorkValue(args, 0, count);
    }

    // TripleAccele
    private static EventHandlerTable[] ADD_TripleAccele()
    {
        return new[]
        {
            new EventHandlerTable { EventId = EventID.WazaPowerBase, Handler = Handler_TripleAccele },
            new EventHandlerTable { EventId = EventID.WazaHitCount, Handler = Handler_TripleAccele_HitCount },
            new EventHandlerTable { EventId = EventID.WazaDmgProcEnd, Handler = Handler_TripleAccele_PowerUp }
        };
    }

    /// <summary>
    /// Like TripleKick, except the step is the move's own table power from the battle calc. With a
    /// table power of 20, hits get 20, 40 and 60.
    /// </summary>
    private static void Handler_TripleAccele(EventHandlerArgs args, uint pokeID)
    {
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != (int)pokeID) return;

        var wazaNo = (WazaNo)HandlerCommon.GetSubID(args);
        ushort damageBase = HandlerCommon.GetBattleCalc(args).GetWazaPower(wazaNo);

        int count = HandlerCommon.GetWorkValue(args, 0);
        HandlerCommon.RewriteEventVar(args, EventVarLabel.WazaPower, (count + 1) * damageBase);
    }

    private static void Handler_TripleAccele_HitCount(EventHandlerArgs args, uint pokeID)
    {
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != (int)pokeID) return;
        HandlerCommon.RewriteEventVar(args, EventVarLabel.HitCount, true);
    }

    /// <summary>
    /// Advances slot 0 after each hit so the next power-base event uses the next multiple.
    /// </summary>
    private static void Handler_TripleAccele_PowerUp(EventHandlerArgs args, uint pokeID)
    {
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != (int)pokeID) return;

        int count = HandlerCommon.GetWorkValue(args, 0);
        count++;
        HandlerCommon.SetWorkValue(args, 0, count);
    }

    // RengekiNoKata
    private static EventHandlerTable[] ADD_RengekiNoKata()
    {
        return new[]
        {
            new EventHandlerTable { EventId = EventID.WazaHitCount, Handler = Handler_RengekiNoKata },
            new EventHandlerTable { EventId = EventID.CriticalEffectNo, Handler = Handler_RengekiNoKata_Effect }
        };
    }

    /// <summary>
    /// Sets MaxHitFlag for this attacker's hit-count event.
    /// </summary>
    private static void Handler_RengekiNoKata(EventHandlerArgs args, uint pokeID)
    {
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != (int)pokeID) return;
        HandlerCommon.RewriteEventVar(args, EventVarLabel.MaxHitFlag, true);
    }

    private static void Handler_RengekiNoKata_Effect(EventHandlerArgs args, uint pokeID)
    {
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != (int)pokeID) return;
        // Replaces the critical effect ID with 268 when this unit attacks.
        HandlerCommon.RewriteEventVar(args, EventVarLabel.CriticalEffectId, 268);
    }

    // GyroBall
    private static EventHandlerTable[] ADD_GyroBall()
    {
        return new[]
        {
            new EventHandlerTable { EventId = EventID.WazaPowerBase, Handler = Handler_GyroBall }
        };
    }

    /// <summary>
    /// Power grows with the target's agility relative to the user's, in integer math, capped at
    /// 150. For example, target 100 and user 50 give 1 + 2500 / 50 = 51, while target 300 and user
    /// 40 give 1 + 187 = 188, capped to 150.
    /// </summary>
    private static void Handler_GyroBall(EventHandlerArgs args, uint pokeID)
    {
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != (int)pokeID) return;

        uint defPokeID = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef);

        ushort agilAtk = Common_CalcAgility(args, pokeID);
        ushort agilDef = Common_CalcAgility(args, defPokeID);

        uint power = (uint)(1 + (25 * agilDef) / agilAtk);
        const uint MAX_GYRO = 150;
        if (power > MAX_GYRO) power = MAX_GYRO;

        HandlerCommon.RewriteEventVar(args, EventVarLabel.WazaPower, (int)power);
    }

    /// <summary>
    /// Agility is computed with IsTrickRoomApply false, so GyroBall compares the raw calculated
    /// values for both sides.
    /// </summary>
    private static ushort Common_CalcAgility(EventHandlerArgs args, uint pokeID)
    {
        var calcParam = new FromEventCalcAgilityDescription
        {
            Unit = HandlerCommon.GetUnitParam(args, pokeID),
            IsTrickRoomApply = false
        };
        return HandlerCommon.CalcAgility(args, calcParam);
    }

    // Revenge
    private static EventHandlerTable[] ADD_Revenge()
    {
        return new[]
        {
            new EventHandlerTable { EventId = EventID.WazaPowerBase, Handler = Handler_Revenge }
        };
    }

    /// <summary>
    /// Scans the user's damage records at index 0, entry by entry, until WAZADMGREC_Get returns
    /// false. The first record from the current target with non-zero damage doubles the base power
    /// once, and break prevents a second doubling.
    /// </summary>
    private static void Handler_Revenge(EventHandlerArgs args, uint pokeID)
    {
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != (int)pokeID) return;

        BattleUnit unit = HandlerCommon.GetUnitParam(args, pokeID);
        uint defPokeID = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef);

        for (byte i = 0; unit.WAZADMGREC_Get(0, i, out WazaDamageRecord rec); i++)
        {
            if (rec.PokeID == defPokeID && rec.Damage != 0)
            {
                HandlerCommon.MulWazaBasePower(args, 2);
                break;
            }
        }
    }

    // Jitabata
    private static EventHandlerTable[] ADD_Jitabata()
    {
        return new[]
        {
            new EventHandlerTable { EventId = EventID.WazaPowerBase, Handler = Handler_Jitabata }
        };
    }

    /// <summary>
    /// Power comes from HP scaled to 48ths: the first threshold that the ratio does not exceed
    /// picks the power, and the last row is the fallback. For example, 10 of 100 HP gives 480 / 100
    /// = 4, which matches (4, 150).
    /// </summary>
    private static void Handler_Jitabata(EventHandlerArgs args, uint pokeID)
    {
        ReadOnlySpan<(ushort HpVolume, ushort WazaPower)> table = stackalloc (ushort, ushort)[]
        {
            (1, 200),
            (4, 150),
            (9, 100),
            (16, 80),
            (32, 40),
            (48, 20)
        };

        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != (int)pokeID) return;

        BattleUnit unit = HandlerCommon.GetUnitParam(args, pokeID);
        uint hpRatio = (uint)((unit.GetHP() * 48) / unit.GetMaxHP());
        // A ratio of 0 (HP below 1/48 of max) is raised to 1, so it maps to the top power of 200.
        if (hpRatio == 0) hpRatio = 1;

        int idx = table.Length - 1;
        // The loop stops before the last row, so a ratio above 32, up to 48 at full HP, falls back
        // to the default index and power 20.
        for (int i = 0; i < table.Length - 1; i++)
        {
            if (hpRatio <= table[i].HpVolume)
            {
                idx = i;
                break;
            }
        }

        HandlerCommon.RewriteEventVar(args, EventVarLabel.WazaPower, table[idx].WazaPower);
    }

    // Karagenki
    private static EventHandlerTable[] ADD_Karagenki()
    {
        return new[]
        {
            new EventHandlerTable { EventId = EventID.AttackerPower, Handler = Handler_Karagenki_AtkPow },
            new EventHandlerTable { EventId = EventID.WazaPower, Handler = Handler_Karagenki_WazaPow }
        };
    }

    /// <summary>
    /// Enables the power-ratio path when this unit attacks; the WazaPower handler below then
    /// multiplies that ratio.
    /// </summary>
    private static void Handler_Karagenki_AtkPow(EventHandlerArgs args, uint pokeID)
    {
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) == (int)pokeID)
        {
            HandlerCommon.RewriteEventVar(args, EventVarLabel.IsWazaPowerRatio, true);
        }
    }

    private static void Handler_Karagenki_WazaPow(EventHandlerArgs args, uint pokeID)
    {
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != (int)pokeID) return;

        BattleUnit attacker = HandlerCommon.GetUnitParam(args, pokeID);
        PokeSick sick = attacker.GetPokeSick();
        // Only Poison, Paralysis and Burn double the ratio; any other status leaves it unchanged.
        if (sick == PokeSick.Poison || sick == PokeSick.Paralysis || sick == PokeSick.Burn)
        {
            HandlerCommon.MulEventVar(args, EventVarLabel.WazaPowerRatio, Fx32.FromFloat(2.0f));
        }
    }

    // Sippegaesi
    private static EventHandlerTable[] ADD_Sippegaesi()
    {
        return new[]
        {
            new EventHandlerTable { EventId = EventID.WazaPowerBase, Handler = Handler_Sippegaesi }
        };
    }

    /// <summary>
    /// Doubles the base power when the target's ActionDone turn flag is already set.
    /// </summary>
    private static void Handler_Sippegaesi(EventHandlerArgs args, uint pokeID)
    {
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != (int)pokeID) return;

        uint defPokeID = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef);
        BattleUnit defender = HandlerCommon.GetUnitParam(args, defPokeID);

        if (defender.TURNFLAG_Get(TurnFlag.ActionDone))
        {
            HandlerCommon.MulWazaBasePower(args, 2);
        }
    }

    // Funka
    private static EventHandlerTable[] ADD_Funka()
    {
        return new[]
        {
            new EventHandlerTable { EventId = EventID.WazaPowerBase, Handler = Handler_Funka }
        };
    }

    /// <summary>
    /// Scales the table power by current HP over max HP, in integer math with a floor of 1. A table
    /// power of 150 at 50 of 200 HP gives 7500 / 200 = 37.
    /// </summary>
    private static void Handler_Funka(EventHandlerArgs args, uint pokeID)
    {
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != (int)pokeID) return;

        BattleUnit unit = HandlerCommon.GetUnitParam(args, pokeID);

        uint hp = unit.GetHP();
        uint maxHp = unit.GetMaxHP();
        uint basePow = HandlerCommon.GetBattleCalc(args).GetWazaPower((WazaNo)HandlerCommon.GetSubID(args));

        uint newPow = (basePow * hp) / maxHp;
        if (newPow == 0) newPow = 1;

        HandlerCommon.RewriteEventVar(args, EventVarLabel.WazaPower, (int)newPow);
    }

    // Siboritoru
    private static EventHandlerTable[] ADD_Siboritoru()
    {
        return new[]
        {
            new EventHandlerTable { EventId = EventID.WazaPowerBase, Handler = Handler_Siboritoru }
        };
    }

    /// <summary>
    /// The target's HP ratio is scaled against 120 through MulRatioOverZero, divided by 100 and
    /// floored at 1, so the move never ends up with power 0.
    /// </summary>
    private static void Handler_Siboritoru(EventHandlerArgs args, uint pokeID)
    {
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != (int)pokeID) return;

        uint defPokeID = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef);
        BattleUnit defender = HandlerCommon.GetUnitParam(args, defPokeID);

        Fx32 hpRatio = defender.GetHPRatio();
        uint calcPow = BattleMath.MulRatioOverZero(120, hpRatio) / 100;
        if (calcPow == 0) calcPow = 1;

        HandlerCommon.RewriteEventVar(args, EventVarLabel.WazaPower, (int)calcPow);
    }

    // Siomizu
    private static EventHandlerTable[] ADD_Siomizu()
    {
        return new[]
        {
            new EventHandlerTable { EventId = EventID.WazaPower, Handler = Handler_Siomizu }
        };
    }

    private static void Handler_Siomizu(EventHandlerArgs args, uint pokeID)
    {
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != (int)pokeID) return;

        uint defPokeID = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef);
        BattleUnit defender = HandlerCommon.GetUnitParam(args, defPokeID);

        // Compares raw fixed-point values. A ratio of exactly 50.0 is not greater, so it also
        // doubles the power ratio.
        if (!(defender.GetHPRatio().Raw > Fx32.FromDouble(50.0).Raw)) // <= 50%
        {
            HandlerCommon.MulEventVar(args, EventVarLabel.WazaPowerRatio, Fx32.FromDouble(2.0));
        }
    }

    // RenzokuGiri
    private static EventHandlerTable[] ADD_RenzokuGiri()
    {
        return new[]
        {
            new EventHandlerTable { EventId = EventID.WazaPowerBase, Handler = Handler_RenzokuGiri }
        };
    }

    /// <summary>
    /// Only a repeat of the same move raises power. Otherwise WazaPower keeps its incoming value.
    /// </summary>
    private static void Handler_RenzokuGiri(EventHandlerArgs args, uint pokeID)
    {
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != (int)pokeID) return;

        BattleUnit unit = HandlerCommon.GetUnitParam(args, pokeID);
        if ((ushort)unit.GetPrevWazaID() != HandlerCommon.GetSubID(args)) return;

        uint basePow = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.WazaPower);
        uint counter = unit.GetWazaContCounter();

        // Doubles once per continuation count and stops at 160. For example, base 40 gives 80
        // after one repeat, 160 after two and stays 160 after three, because 320 is capped.
        for (uint i = 0; i < counter; i++)
        {
            basePow *= 2;
            if (basePow > 160)
            {
                basePow = 160;
                break;
            }
        }

        HandlerCommon.RewriteEventVar(args, EventVarLabel.WazaPower, (int)basePow);
    }

    // ScaleShot
    private static EventHandlerTable[] ADD_ScaleShot()
    {
        return new[]
        {
            new EventHandlerTable { EventId = EventID.DamageprocEndHitL1, Handler = Handler_ScaleShot }
        };
    }

    /// <summary>
    /// After the hit, lowers the user's own Defense by 1 and then raises its Speed by 1, both as
    /// effects of the move with special fail messages enabled.
    /// </summary>
    private static void Handler_ScaleShot(EventHandlerArgs args, uint pokeID)
    {
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != (int)pokeID) return;

        var rankParam = new FromEventRankEffectDescription
        {
            PokeID = (byte)pokeID,
            TargetPokeCount = 1,
            RankType = WazaRankEffect.Defense,
            RankVolume = -1,
            IsSpFailMessageDisplay = true,
            ByWazaEffect = true
        };
        rankParam.TargetPokeID[0] = (byte)pokeID;
        HandlerCommon.RankEffect(args, rankParam);

        var speedParam = new FromEventRankEffectDescription
        {
            PokeID = (byte)pokeID,
            TargetPokeCount = 1,
            RankType = WazaRankEffect.Speed,
            RankVolume = 1,
            IsSpFailMessageDisplay = true,
            ByWazaEffect = true
        };
        speedParam.TargetPokeID[0] = (byte)pokeID;
        HandlerCommon.RankEffect(args, speedParam);
    }

    // Dameosi
    private static EventHandlerTable[] ADD_Dameosi()
    {
        // Registers Handler_Dameosi for the base power event.
        return new[]
        {
            new EventHandlerTable { EventId = EventID.WazaPowerBase, Handler = Handler_Dameosi }
        };
    }
}
