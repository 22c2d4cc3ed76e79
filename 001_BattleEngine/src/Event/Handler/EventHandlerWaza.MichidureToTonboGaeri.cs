/*
 * Builds the event handler tables for a group of moves and holds the static handlers those tables
 * point to. Each ADD_ method returns an array that pairs an EventID with a handler; the handler
 * receives the event arguments and a pokeID, and first compares an event variable such as PokeId,
 * PokeIdAtk or PokeIdDef with that pokeID so it only acts for its own unit. Handlers read event
 * variables and unit state through HandlerCommon, then answer by rewriting event variables or by
 * issuing requests such as messages, flag changes, kills, cures, PP drains and member changes.
 * Michidure and Onnen share a pattern: a continuing flag set on use, read or acted on later, and
 * cleared at the start of an action that uses a different move. The called-move handlers
 * (ReqwazaParam) either write ExecWazaId and PokePos or set ExecFailSet.
 */
using System;
using BattleEngine.Core.Types;
using BattleEngine.Field;
using BattleEngine.Daldedor.Unit;
using BattleEngine.Section;

namespace BattleEngine.Event.Handler;

public static partial class EventHandlerWaza
{
    /// <summary>
    /// Ready sets the MitiDure continuing flag when the move is used, and CheckExe fails any use
    /// while that flag is still set. ActStart resets the flag and calls RemoveFactor once the
    /// unit's next action is a different move. Damage handles the case where this unit faints from
    /// a hit.
    /// </summary>
    private static EventHandlerTable[] ADD_Michidure()
    {
        return [
            new EventHandlerTable { EventId = EventID.WazaExecuteCheck3rd, Handler = Handler_Michidure_CheckExe },
            new EventHandlerTable { EventId = EventID.UncategorizeWaza, Handler = Handler_Michidure_Ready },
            new EventHandlerTable { EventId = EventID.ActprocStart, Handler = Handler_Michidure_ActStart },
            new EventHandlerTable { EventId = EventID.WazaDmgReactionL2, Handler = Handler_Michidure_Damage }
        ];
    }

    /// <summary>
    /// Acts only for its own unit. If MitiDure survives from an earlier use, it rewrites FailCause
    /// to MoveFailCause.Other, so using the move twice in a row marks the second execution as
    /// failing.
    /// </summary>
    private static void Handler_Michidure_CheckExe(EventHandlerArgs args, uint pokeID)
    {
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != pokeID)
            return;

        var poke = HandlerCommon.GetUnitParam(args, pokeID);
        if (poke.CONTFLAG_Get(ContFlag.MitiDure))
            HandlerCommon.RewriteEventVar(args, EventVarLabel.FailCause, (int)MoveFailCause.Other);
    }

    /// <summary>
    /// Only the attacker's own handler acts. It queues a Set-type message with string index 0 and
    /// the user as its single argument, then sets MitiDure, the flag that CheckExe and ActStart
    /// read later.
    /// </summary>
    private static void Handler_Michidure_Ready(EventHandlerArgs args, uint pokeID)
    {
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID)
            return;

        var msg = new FromEventMessageDescription();
        msg.PokeID = (byte)pokeID;
        msg.Message.Setup(BattleStringType.Set, 0);
        msg.Message.AddArg((int)pokeID);

        HandlerCommon.Message(args, msg);

        var flag = new FromEventSetContFlagDescription
        {
            PokeID = (byte)pokeID,
            Flag = ContFlag.MitiDure
        };
        HandlerCommon.SetContFlag(args, flag);

        // Stores 1 in work slot 6. Handler_Onnen_Ready makes the same call.
        HandlerCommon.SetWorkValue(args, 6, 1);
        HandlerCommon.RewriteEventVar(args, EventVarLabel.DefaultFailCheck, true);
    }

    /// <summary>
    /// Example: if the unit uses Michidure and then Michidure again, WazaId equals Michidure and
    /// nothing is reset, so CheckExe still sees the flag. If it uses any other move, the flag is
    /// reset and RemoveFactor is called.
    /// </summary>
    private static void Handler_Michidure_ActStart(EventHandlerArgs args, uint pokeID)
    {
        if (!Common_CheckActStart_IsMyWaza(args, pokeID))
            return;

        if (HandlerCommon.GetEventVar(args, EventVarLabel.WazaId) != (ushort)WazaNo.Michidure)
        {
            var flag = new FromEventResetContFlagDescription
            {
                PokeID = (byte)pokeID,
                Flag = ContFlag.MitiDure
            };
            HandlerCommon.ResetContFlag(args, flag);
            HandlerCommon.RemoveFactor(args);
        }
    }

    /// <summary>
    /// A chain of guards must all pass before the attacker is taken down. The defender must be this
    /// unit and must now be dead; the attacker must still be alive, must not be a friend, and must
    /// not have used a delayed attack. Example: unit 3 faints to a direct hit from opposing unit 7,
    /// so Kill is issued with UserPokeID 3, TargetPokeID 7 and DamageCause.Perish.
    /// </summary>
    private static void Handler_Michidure_Damage(EventHandlerArgs args, uint pokeID)
    {
        var pokeIDDef = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef);
        if (pokeIDDef != pokeID)
            return;

        var poke = HandlerCommon.GetUnitParam(args, pokeID);
        if (!poke.IsDead())
            return;

        var pokeIDAtk = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk);
        var pokeAtk = HandlerCommon.GetUnitParam(args, pokeIDAtk);
        // There is nothing to take down if the attacker has already fainted, for example from
        // recoil.
        if (pokeAtk.IsDead())
            return;

        // A knockout from an ally's hit does not trigger the effect.
        if (HandlerCommon.IsFriendPokeID(args, pokeID, pokeIDAtk))
            return;

        var waza = (WazaNo)(ushort)HandlerCommon.GetEventVar(args, EventVarLabel.WazaId);
        // A hit that arrives from a delayed attack is excluded using the battle calc's
        // IsDelayAttackWaza.
        if (HandlerCommon.GetBattleCalc(args).IsDelayAttackWaza(waza))
            return;

        HandlerCommon.ConvertForIsolate(args);

        var kill = new FromEventKillDescription
        {
            UserPokeID = (byte)pokeID,
            TargetPokeID = (byte)pokeIDAtk,
            DeadCause = DamageCause.Perish
        };
        HandlerCommon.Kill(args, kill);
    }

    /// <summary>
    /// Walks every member slot of the party that pokeID belongs to. For each non-null member whose
    /// PokeSick is not None, it issues one CureSick request on that member alone, with pokeID as
    /// the user and AllPokeSick as the status. When excludeOutOfTarget is true, a member must also
    /// be listed among the event's targets. Returns true if at least one CureSick call reported
    /// success. Example: in a party of three where only the second member is poisoned, one request
    /// is made, and the result is that request's outcome.
    /// </summary>
    private static bool Common_CureFriendPokeSick(
        EventHandlerArgs args,
        uint pokeID,
        bool excludeOutOfTarget,
        bool canWriteGenFlag)
    {
        var party = HandlerCommon.GetPartyDataByPokeID(args, pokeID);
        var memberCount = party.GetMemberCount();
        var changed = false;

        // The target count is read even when excludeOutOfTarget is false, but in that case it is
        // never used.
        var targetCount = HandlerCommon.GetEventVar(args, EventVarLabel.TargetPokeCnt);
        // Target IDs sit in consecutive labels. The t-th target is read at label base + t, so a
        // TargetPokeCnt of 2 compares the member ID against labels base and base + 1.
        var targetBase = EventVarLabel.TargetPokeIdBasePlusOne;

        for (byte i = 0; i < memberCount; i++)
        {
            var member = party.GetMemberDataConst(i);
            // Empty party slots are skipped.
            if (member == null)
                continue;

            var memberID = member.GetID();

            if (excludeOutOfTarget)
            {
                var found = false;
                for (var t = 0; t < targetCount; t++)
                {
                    if (HandlerCommon.GetEventVar(args, (EventVarLabel)(targetBase + t)) == memberID)
                    {
                        found = true;
                        break;
                    }
                }
                if (!found) continue;
            }

            // Members with no status are skipped before any request is made, so a party with no
            // status conditions returns false and issues no requests.
            if (member.GetPokeSick() == PokeSick.None) continue;

            var desc = new CureSickDescription();
            desc.PokeID = (byte)pokeID;
            desc.TargetPokeCount = 1;
            // Each request names exactly one target at index 0, so the result reflects every
            // member cured on its own.
            desc.TargetPokeID[0] = (byte)memberID;
            desc.Sick = WazaSickExtended.AllPokeSick;

            if (HandlerCommon.CureSick(args, desc))
                changed = true;
        }

        // DefaultMessageOff is written only when something changed and the caller allows it. Both
        // callers in this file pass false for canWriteGenFlag and excludeOutOfTarget.
        if (changed && canWriteGenFlag)
            HandlerCommon.RewriteEventVar(args, EventVarLabel.DefaultMessageOff, true);

        return changed;
    }

    /// <summary>
    /// Shares Handler_IyasiNoSuzu_RemoveAll with IyasiNoSuzu and reuses Tedasuke's SkipAvoid and
    /// CheckPokeHide handlers. Its table differs from ADD_IyasiNoSuzu only in the ExeDecide and
    /// Uncategorize entries, whose bodies are identical in this file.
    /// </summary>
    private static EventHandlerTable[] ADD_Alomatherapy()
    {

        return [
            new EventHandlerTable { EventId = EventID.WazaExeDecide, Handler = Handler_Alomatherapy_ExeDecide },
            new EventHandlerTable { EventId = EventID.CheckRemoveallCancel, Handler = Handler_IyasiNoSuzu_RemoveAll },
            new EventHandlerTable { EventId = EventID.SkipAvoidCheck, Handler = Handler_Tedasuke_SkipAvoid },
            new EventHandlerTable { EventId = EventID.CheckPokeHide, Handler = Handler_Tedasuke_CheckHide },
            new EventHandlerTable { EventId = EventID.UncategorizeWaza, Handler = Handler_Alomatherapy_Uncategorize }
        ];
    }

    /// <summary>
    /// Filters on PokeId rather than PokeIdAtk. When the move is decided, it queues a Set-type
    /// message, index 0, with the user as its argument.
    /// </summary>
    private static void Handler_Alomatherapy_ExeDecide(EventHandlerArgs args, uint pokeID)
    {
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != pokeID)
            return;

        var msg = new FromEventMessageDescription();
        msg.PokeID = (byte)pokeID;
        msg.Message.Setup(BattleStringType.Set, 0);
        msg.Message.AddArg((int)pokeID);

        HandlerCommon.Message(args, msg);
    }

    /// <summary>
    /// Cures every statused member of the user's party, whether or not that member was targeted.
    /// DefaultFailCheck is rewritten only when at least one cure succeeded, so in a party with no
    /// status conditions it is left untouched.
    /// </summary>
    private static void Handler_Alomatherapy_Uncategorize(EventHandlerArgs args, uint pokeID)
    {
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID)
            return;

        bool changed = Common_CureFriendPokeSick(args, pokeID, false, false);
        if (changed)
            HandlerCommon.RewriteEventVar(args, EventVarLabel.DefaultFailCheck, true);
    }

    /// <summary>
    /// Has the same structure as ADD_Alomatherapy: the same RemoveAll, SkipAvoid and CheckPokeHide
    /// entries, plus its own ExeDecide and Uncategorize handlers.
    /// </summary>
    private static EventHandlerTable[] ADD_IyasiNoSuzu()
    {
        return
        [
            new EventHandlerTable { EventId = EventID.WazaExeDecide, Handler = Handler_IyasiNoSuzu_ExeDecide },
            new EventHandlerTable { EventId = EventID.CheckRemoveallCancel, Handler = Handler_IyasiNoSuzu_RemoveAll },
            new EventHandlerTable { EventId = EventID.SkipAvoidCheck, Handler = Handler_Tedasuke_SkipAvoid },
            new EventHandlerTable { EventId = EventID.CheckPokeHide, Handler = Handler_Tedasuke_CheckHide },
            new EventHandlerTable { EventId = EventID.UncategorizeWaza, Handler = Handler_IyasiNoSuzu_Uncategorize }
        ];
    }

    private static void Handler_IyasiNoSuzu_ExeDecide(EventHandlerArgs args, uint pokeID)
    {
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != pokeID)
            return;

        var msg = new FromEventMessageDescription();
        msg.PokeID = (byte)pokeID;
        msg.Message.Setup(BattleStringType.Set, 0);
        msg.Message.AddArg((int)pokeID);

        HandlerCommon.Message(args, msg);
    }

    /// <summary>
    /// Its only effect is turning off the default message, and only when this unit is the attacker.
    /// </summary>
    private static void Handler_IyasiNoSuzu_RemoveAll(EventHandlerArgs args, uint pokeID)
    {
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) == pokeID)
            HandlerCommon.RewriteEventVar(args, EventVarLabel.DefaultMessageOff, true);
    }

    /// <summary>
    /// Passes false for both flags, so the whole party is cured regardless of targets.
    /// DefaultFailCheck is set only if a cure took effect.
    /// </summary>
    private static void Handler_IyasiNoSuzu_Uncategorize(EventHandlerArgs args, uint pokeID)
    {
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID)
            return;

        bool changed = Common_CureFriendPokeSick(args, pokeID, false, false);
        if (changed)
            HandlerCommon.RewriteEventVar(args, EventVarLabel.DefaultFailCheck, true);
    }

    // -------------------------------------------------------
    // おんねん
    // -------------------------------------------------------

    private static EventHandlerTable[] ADD_Onnen()
    {

        // Ready sets the Onnen continuing flag, Damage drains the PP of the move that made this
        // unit faint, and ActStart clears the flag when a different move is used. Unlike
        // Michidure, no execute-check entry blocks repeated use.
        return [
            new EventHandlerTable { EventId = EventID.UncategorizeWaza, Handler = Handler_Onnen_Ready },
            new EventHandlerTable { EventId = EventID.WazaDmgReaction, Handler = Handler_Onnen_Damage },
            new EventHandlerTable { EventId = EventID.ActprocStart, Handler = Handler_Onnen_ActStart }
        ];
    }

    /// <summary>
    /// Mirrors Handler_Michidure_Ready but sets ContFlag.Onnen. It queues the message, sets the
    /// flag, stores the work value and rewrites DefaultFailCheck.
    /// </summary>
    private static void Handler_Onnen_Ready(EventHandlerArgs args, uint pokeID)
    {
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID)
            return;

        var msg = new FromEventMessageDescription();
        msg.PokeID = (byte)pokeID;
        msg.Message.Setup(BattleStringType.Set, 0);
        msg.Message.AddArg((int)pokeID);
        HandlerCommon.Message(args, msg);

        var flag = new FromEventSetContFlagDescription
        {
            PokeID = (byte)pokeID,
            Flag = ContFlag.Onnen
        };
        HandlerCommon.SetContFlag(args, flag);
        HandlerCommon.SetWorkValue(args, 6, 1);

        HandlerCommon.RewriteEventVar(args, EventVarLabel.DefaultFailCheck, true);
    }

    /// <summary>
    /// Acts only when this unit is the defender and has fainted. It finds the attacker's slot for
    /// the move used and drains that slot's entire remaining PP. Example: if the slot has 8 PP, a
    /// DecrementPP request with Volume 8 is issued, which leaves the slot at 0. Unlike Michidure's
    /// damage handler, it does not check whether the attacker is alive, whether it is a friend, or
    /// whether the move was a delayed attack.
    /// </summary>
    private static void Handler_Onnen_Damage(EventHandlerArgs args, uint pokeID)
    {
        var pokeIDDef = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef);
        if (pokeIDDef != pokeID)
            return;

        var poke = HandlerCommon.GetUnitParam(args, pokeID);
        if (!poke.IsDead())
            return;

        var pokeIDAtk = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk);
        var pokeAtk = HandlerCommon.GetUnitParam(args, pokeIDAtk);
        var waza = (WazaNo)(ushort)HandlerCommon.GetEventVar(args, EventVarLabel.WazaId);

        // WAZA_SearchIdx returns WazaSlotMax when the attacker no longer knows the move, so there is no move
        // slot whose PP could be drained.
        var wazaIdx = pokeAtk.WAZA_SearchIdx(waza);
        if (wazaIdx == BattleUnit.WazaSlotMax)
            return;

        // The current PP becomes the drain volume. A slot already at 0 returns early, so no
        // zero-volume request is sent.
        byte pp = (byte)pokeAtk.WAZA_GetPP(wazaIdx);
        if (pp == 0)
            return;

        // PokeID is the attacker whose PP drops. UserPokeID is the fainted unit. The success
        // message takes the attacker and the move number as arguments.
        var param = new FromEventDecrementPPDescription();
        param.PokeID = (byte)pokeIDAtk;
        param.UserPokeID = (byte)pokeID;
        param.WazaIdx = wazaIdx;
        param.Volume = pp;
        param.IsDeadPokeEnable = true;
        param.SuccessMessage.Setup(BattleStringType.Set, 0);
        param.SuccessMessage.AddArg((int)pokeIDAtk);
        param.SuccessMessage.AddArg((ushort)waza);

        HandlerCommon.DecrementPP(args, param);
    }

    /// <summary>
    /// Follows the same pattern as Handler_Michidure_ActStart. Any action by this unit that is not
    /// Onnen resets the Onnen flag and calls RemoveFactor.
    /// </summary>
    private static void Handler_Onnen_ActStart(EventHandlerArgs args, uint pokeID)
    {
        if (!Common_CheckActStart_IsMyWaza(args, pokeID))
            return;

        if (HandlerCommon.GetEventVar(args, EventVarLabel.WazaId) != (ushort)WazaNo.Onnen)
        {
            var flag = new FromEventResetContFlagDescription
            {
                PokeID = (byte)pokeID,
                Flag = ContFlag.Onnen
            };
            HandlerCommon.ResetContFlag(args, flag);
            HandlerCommon.RemoveFactor(args);
        }
    }

    // -------------------------------------------------------
    // ゆびをふる
    // -------------------------------------------------------

    private static EventHandlerTable[] ADD_YubiWoFuru()
    {

        return [
            new EventHandlerTable { EventId = EventID.ReqwazaParam, Handler = Handler_YubiWoFuru_Param },
            new EventHandlerTable { EventId = EventID.ReqwazaMsg, Handler = Handler_YubiWoFuru_Msg }
        ];
    }

    /// <summary>
    /// Builds a new candidate list on every call by scanning move numbers. It then draws one
    /// uniformly: the result of GetRand(count) is used as the list index, so it must lie below the
    /// count. Example: with three permitted moves, GetRand(3) returning 2 picks candidates[2]. The
    /// chosen move's automatic target position is written to PokePos together with ExecWazaId.
    /// </summary>
    private static void Handler_YubiWoFuru_Param(EventHandlerArgs args, uint pokeID)
    {
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != pokeID)
            return;

        var mainModule = (IHandlerMainModule)args.MainModule;
        // Any move number from 1 to the last one WazaNo names can be drawn, but only a move whose
        // data permits it: that leaves out this move itself, the other calling moves and the
        // restricted ones. With no such move in the data the call fails.
        var candidates = new System.Collections.Generic.List<WazaNo>();
        // The loop variable is a ushort and the bound is inclusive, so Bukiminazyumon itself is
        // checked.
        for (ushort no = 1; no <= (ushort)WazaNo.Bukiminazyumon; no++)
        {
            if (WazaDataSystem.IsYubiWoHuruPermit((WazaNo)no)) candidates.Add((WazaNo)no);
        }
        if (candidates.Count == 0)
        {
            HandlerCommon.RewriteEventVar(args, EventVarLabel.ExecFailSet, true);
            return;
        }
        var subWaza = candidates[(int)mainModule.GetRand((uint)candidates.Count)];
        var targetPos = HandlerCommon.DecideWazaTargetAutoPos(args, pokeID, subWaza);
        HandlerCommon.RewriteEventVar(args, EventVarLabel.ExecWazaId, (ushort)subWaza);
        HandlerCommon.RewriteEventVar(args, EventVarLabel.PokePos, (byte)targetPos);
    }

    /// <summary>
    /// Fires only for its own unit and only while the requested move's WazaId equals this factor's
    /// sub ID. It fills the StrParam stored under WorkAdrs with a Set-type message, index 0, naming
    /// the user, then turns off the default message. If no StrParam is stored, nothing is changed.
    /// </summary>
    private static void Handler_YubiWoFuru_Msg(EventHandlerArgs args, uint pokeID)
    {
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != pokeID)
            return;

        if (HandlerCommon.GetEventVar(args, EventVarLabel.WazaId) != args.MyFactor.GetSubID())
            return;

        var strParam = HandlerCommon.GetWorkObject<BattleEngine.Action.StrParam>(
            args, EventVarLabel.WorkAdrs);

        if (strParam == null) return;
        strParam.Setup(BattleStringType.Set, 0);
        strParam.AddArg((int)pokeID);
        HandlerCommon.RewriteEventVar(args, EventVarLabel.DefaultMessageOff, true);
    }

    // -------------------------------------------------------
    // しぜんのちから (local terrain variant)
    // -------------------------------------------------------

    private static EventHandlerTable[] ADD_SizenNoTikara()
    {

        return [
            new EventHandlerTable { EventId = EventID.ReqwazaParam, Handler = Handler_SizenNoTikara_Param },
            new EventHandlerTable { EventId = EventID.ReqwazaMsg, Handler = Handler_SizenNoTikara_Msg }
        ];
    }

    /// <summary>
    /// Picks the called move from the current ground. Example: Grassy yields Enaziibooru. Any
    /// ground not listed, including no terrain, falls to Tatumaki. The chosen move's target is then
    /// resolved automatically.
    /// </summary>
    private static void Handler_SizenNoTikara_Param(EventHandlerArgs args, uint pokeID)
    {
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != pokeID)
            return;

        var ground = HandlerCommon.GetGround(args);
        WazaNo subWaza = ground switch
        {
            BattleGround.Electric => WazaNo.Raizinguboruto,
            BattleGround.Grassy => WazaNo.Enaziibooru,
            BattleGround.Misty => WazaNo.Muunfoosu,
            BattleGround.Psychic => WazaNo.Saikosyokku,
            _ => WazaNo.Tatumaki,
        };

        var targetPos = HandlerCommon.DecideWazaTargetAutoPos(args, pokeID, subWaza);
        HandlerCommon.RewriteEventVar(args, EventVarLabel.ExecWazaId, (ushort)subWaza);
        HandlerCommon.RewriteEventVar(args, EventVarLabel.PokePos, (byte)targetPos);
    }

    /// <summary>
    /// Identical in body to Handler_YubiWoFuru_Msg: it replaces the call message for this unit's
    /// own called move.
    /// </summary>
    private static void Handler_SizenNoTikara_Msg(EventHandlerArgs args, uint pokeID)
    {
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != pokeID)
            return;

        if (HandlerCommon.GetEventVar(args, EventVarLabel.WazaId) != args.MyFactor.GetSubID())
            return;

        var strParam = HandlerCommon.GetWorkObject<BattleEngine.Action.StrParam>(
            args, EventVarLabel.WorkAdrs);

        if (strParam == null) return;
        strParam.Setup(BattleStringType.Set, 0);
        strParam.AddArg((int)pokeID);
        HandlerCommon.RewriteEventVar(args, EventVarLabel.DefaultMessageOff, true);
    }

    // -------------------------------------------------------
    // まねっこ
    // -------------------------------------------------------

    private static EventHandlerTable[] ADD_Manekko()
    {

        return [
            new EventHandlerTable { EventId = EventID.ReqwazaParam, Handler = Handler_Manekko_Param }
        ];
    }

    /// <summary>
    /// Looks up the previous effective move by turn. prevIdx is the turn count minus one, clamped
    /// at zero: on turn 5 it reads index 4, and on turn 0 it reads index 0. The move fails through
    /// ExecFailSet when there is no recorded move, when the recorded move is Manekko itself, or
    /// when it is a delayed attack.
    /// </summary>
    private static void Handler_Manekko_Param(EventHandlerArgs args, uint pokeID)
    {
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != pokeID)
            return;

        var wazaRec = HandlerCommon.GetWazaRec(args);
        var turnCount = HandlerCommon.GetTurnCount(args);
        var prevIdx = turnCount > 0 ? turnCount - 1 : 0;
        var prevWaza = wazaRec.GetPrevEffectiveWaza(prevIdx);

        bool isInvalid = prevWaza == Core.Types.WazaNo.Null ||
                         prevWaza == Core.Types.WazaNo.Manekko ||
                         HandlerCommon.GetBattleCalc(args).IsDelayAttackWaza(prevWaza);

        if (isInvalid)
        {
            HandlerCommon.RewriteEventVar(args, EventVarLabel.ExecFailSet, true);
            return;
        }

        var targetPos = HandlerCommon.DecideWazaTargetAutoPos(args, pokeID, prevWaza);
        HandlerCommon.RewriteEventVar(args, EventVarLabel.ExecWazaId, (ushort)prevWaza);
        HandlerCommon.RewriteEventVar(args, EventVarLabel.PokePos, (byte)targetPos);
    }

    // -------------------------------------------------------
    // ねごと
    // -------------------------------------------------------

    private static EventHandlerTable[] ADD_Negoto()
    {

        return [
            new EventHandlerTable { EventId = EventID.WazaFailThrew, Handler = Handler_Ibiki_CheckFail_1 },
            new EventHandlerTable { EventId = EventID.WazaExecuteCheck3rd, Handler = Handler_Ibiki_CheckFail_2 },
            new EventHandlerTable { EventId = EventID.ReqwazaParam, Handler = Handler_Negoto_Param }
        ];
    }

    /// <summary>
    /// Collects the slot indices of usable moves, skipping empty slots, Negoto itself, slots with
    /// no PP left and charge-up moves found by IsTame. It then picks one at random. The four-byte
    /// stack buffer relies on the unit having at most four move slots. Example: if only slots 0 and
    /// 2 qualify, candidates holds [0, 2], and GetRand(2) returning 1 calls the move in slot 2.
    /// </summary>
    private static void Handler_Negoto_Param(EventHandlerArgs args, uint pokeID)
    {
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != pokeID)
            return;

        var poke = HandlerCommon.GetUnitParam(args, pokeID);
        Span<byte> candidates = stackalloc byte[4];
        byte candidateCount = 0;

        byte wazaCount = poke.WAZA_GetCount();
        for (byte i = 0; i < wazaCount; i++)
        {
            var waza = poke.WAZA_GetID(i);
            if (waza == WazaNo.Null) continue;
            if (waza == WazaNo.Negoto) continue;
            if (poke.WAZA_GetPP(i) == 0) continue;
            if (HandlerCommon.GetBattleCalc(args).IsTame(waza)) continue;
            candidates[candidateCount++] = i;
        }

        // With no usable move, the call fails through ExecFailSet instead of drawing from an empty
        // set.
        if (candidateCount == 0)
        {
            HandlerCommon.RewriteEventVar(args, EventVarLabel.ExecFailSet, true);
            return;
        }

        var mainModule = (IHandlerMainModule)args.MainModule;
        var randIdx = candidates[(int)mainModule.GetRand(candidateCount)];
        var wazaNo = poke.WAZA_GetID(randIdx);
        var targetPos = HandlerCommon.DecideWazaTargetAutoPos(args, pokeID, wazaNo);
        HandlerCommon.RewriteEventVar(args, EventVarLabel.ExecWazaId, (ushort)wazaNo);
        HandlerCommon.RewriteEventVar(args, EventVarLabel.PokePos, (byte)targetPos);
    }

    // -------------------------------------------------------
    // きあいパンチ
    // -------------------------------------------------------

    private static EventHandlerTable[] ADD_KiaiPunch()
    {
        return [
            new EventHandlerTable { EventId = EventID.BeforeFight, Handler = Handler_KiaiPunch_BeforeFight }
        ];
    }

    /// <summary>
    /// Acts before the fight phase, only for this unit and only when its chosen move is Kiaipanti.
    /// It sets the KiaiReady turn flag, plays a view effect whose start and end are both the unit's
    /// front position, and queues a message naming the unit.
    /// </summary>
    private static void Handler_KiaiPunch_BeforeFight(EventHandlerArgs args, uint pokeID)
    {
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != pokeID)
            return;

        if (HandlerCommon.GetEventVar(args, EventVarLabel.WazaId) != (ushort)Core.Types.WazaNo.Kiaipanti)
            return;

        var turnFlag = new FromEventSetTurnFlagDescription
        {
            PokeID = (byte)pokeID,
            Flag = TurnFlag.KiaiReady
        };
        HandlerCommon.SetTurnFlag(args, turnFlag);

        var posFrom = HandlerCommon.GetExistFrontPokePos(args, pokeID);
        var posTo = posFrom;
        var view = new FromEventAddViewEffectDescription
        {
            Pos_From = posFrom,
            Pos_To = posTo
        };
        HandlerCommon.AddViewEffect(args, view);

        var msg = new FromEventMessageDescription();
        msg.PokeID = (byte)pokeID;
        msg.Message.Setup(BattleStringType.Set, 0);
        msg.Message.AddArg((int)pokeID);
        HandlerCommon.Message(args, msg);
    }

    // -------------------------------------------------------
    // みらいよち・はめつのねがい (delay attack setup)
    // -------------------------------------------------------

    private static bool Common_DelayAttack(EventHandlerArgs args, uint pokeID, PokePosition targetPos)
    {
        // Returns false without changing anything when the target position already holds a
        // DelayAttack effect with a nonzero raw parameter. This means two delayed attacks cannot
        // be stacked on one position.
        if (HandlerCommon.GetEffectParam(args, targetPos, BtlPosEffect.DelayAttack).RawParam != 0u)
            return false;

        // The stored move comes from the factor's sub ID rather than a fixed constant, so
        // Miraiyoti and HametuNoNegai can share this helper.
        var waza = (WazaNo)args.MyFactor.GetSubID();
        var param = new FromEventPosEffectAddDescription();
        param.UserPokeID = (byte)pokeID;
        param.Effect = BtlPosEffect.DelayAttack;
        param.Pos = targetPos;
        param.EffectParam = PosEffectParam.CreateDelayAttack(waza, 3, 0);
        // DefaultMessageOff is written before AddPosEffect, so it stays set even when adding the
        // effect fails. The method returns AddPosEffect's result.
        HandlerCommon.RewriteEventVar(args, EventVarLabel.DefaultMessageOff, true);
        return HandlerCommon.AddPosEffect(args, param);
    }

    private static EventHandlerTable[] ADD_Miraiyoti()
    {

        return [
            new EventHandlerTable { EventId = EventID.CheckDelayWaza, Handler = Handler_Miraiyoti_Check },
            new EventHandlerTable { EventId = EventID.DecideDelayWaza, Handler = Handler_Miraiyoti_Decide }
        ];
    }

    /// <summary>
    /// Reads the target position from PokePos and tries to place the delayed attack there.
    /// DefaultFailCheck is rewritten only when the effect was added.
    /// </summary>
    private static void Handler_Miraiyoti_Check(EventHandlerArgs args, uint pokeID)
    {
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID)
            return;

        var targetPos = (PokePosition)(byte)HandlerCommon.GetEventVar(args, EventVarLabel.PokePos);
        if (Common_DelayAttack(args, pokeID, targetPos))
            HandlerCommon.RewriteEventVar(args, EventVarLabel.DefaultFailCheck, true);
    }

    /// <summary>
    /// When the delayed move is decided, it queues a Set-type message, index 0, naming the
    /// attacker.
    /// </summary>
    private static void Handler_Miraiyoti_Decide(EventHandlerArgs args, uint pokeID)
    {
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID)
            return;

        var msg = new FromEventMessageDescription();
        msg.PokeID = (byte)pokeID;
        msg.Message.Setup(BattleStringType.Set, 0);
        msg.Message.AddArg((int)pokeID);
        HandlerCommon.Message(args, msg);
    }

    // -------------------------------------------------------
    // はめつのねがい (same setup, different message)
    // -------------------------------------------------------

    private static EventHandlerTable[] ADD_HametuNoNegai()
    {
        // Uses the same two events as ADD_Miraiyoti, and its handlers have the same bodies.
        return [
            new EventHandlerTable { EventId = EventID.CheckDelayWaza, Handler = Handler_HametuNoNegai_Check },
            new EventHandlerTable { EventId = EventID.DecideDelayWaza, Handler = Handler_HametuNoNegai_Decide }
        ];
    }

    private static void Handler_HametuNoNegai_Check(EventHandlerArgs args, uint pokeID)
    {
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID)
            return;

        var targetPos = (PokePosition)(byte)HandlerCommon.GetEventVar(args, EventVarLabel.PokePos);
        if (Common_DelayAttack(args, pokeID, targetPos))
            HandlerCommon.RewriteEventVar(args, EventVarLabel.DefaultFailCheck, true);
    }

    private static void Handler_HametuNoNegai_Decide(EventHandlerArgs args, uint pokeID)
    {
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID)
            return;

        var msg = new FromEventMessageDescription();
        msg.PokeID = (byte)pokeID;
        msg.Message.Setup(BattleStringType.Set, 0);
        msg.Message.AddArg((int)pokeID);
        HandlerCommon.Message(args, msg);
    }

    // -------------------------------------------------------
    // テレポート
    // -------------------------------------------------------

    private static EventHandlerTable[] ADD_Teleport()
    {
        return [
            new EventHandlerTable { EventId = EventID.UncategorizeWaza, Handler = Handler_Teleport_Uncategorize },
            new EventHandlerTable { EventId = EventID.WazaExecuteCheck3rd, Handler = Handler_Teleport_ExeCheck },
            new EventHandlerTable { EventId = EventID.NigeruExmsg, Handler = Handler_Teleport_NigeruMsg }
        ];
    }

    /// <summary>
    /// Treated as leaving the battle only when escape is enabled and the competitor is Wild. Every
    /// other battle goes through the member-change path.
    /// </summary>
    private static bool Teleport_IsQuitBattle(EventHandlerArgs args)
    {
        if (!HandlerCommon.IsEscapeEnableBattle(args)) return false;
        return HandlerCommon.GetCompetitor(args) == BattleCompetitor.Wild;
    }

    /// <summary>
    /// Returns true only when the unit's side is the player side.
    /// </summary>
    private static bool Teleport_CanQuitBattle(EventHandlerArgs args, uint pokeID)
    {
        var side = HandlerCommon.PokeIDtoSide(args, pokeID);
        return HandlerCommon.IsPlayerSide(args, side);
    }

    /// <summary>
    /// In a battle that can be left, the move fails only for a unit not on the player side.
    /// Otherwise it fails when there is no bench unit to switch to, or when a change request is
    /// already pending.
    /// </summary>
    private static void Handler_Teleport_ExeCheck(EventHandlerArgs args, uint pokeID)
    {
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID)
            return;

        if (Teleport_IsQuitBattle(args))
        {
            if (!Teleport_CanQuitBattle(args, pokeID))
                HandlerCommon.RewriteEventVar(args, EventVarLabel.FailCause, (int)MoveFailCause.Other);
        }
        else
        {
            if (!HandlerCommon.IsExistBenchPoke(args, pokeID) ||
                HandlerCommon.IsExistPokeChangeRequest(args))
                HandlerCommon.RewriteEventVar(args, EventVarLabel.FailCause, (int)MoveFailCause.Other);
        }
    }

    /// <summary>
    /// Follows the same split as the execute check. One branch issues a QuitBattle request without
    /// forced success. The other enables recall, then requests a member change that swaps this unit
    /// out, and rewrites DefaultFailCheck only when the change was accepted. The quit branch never
    /// writes DefaultFailCheck.
    /// </summary>
    private static void Handler_Teleport_Uncategorize(EventHandlerArgs args, uint pokeID)
    {
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID)
            return;

        if (Teleport_IsQuitBattle(args))
        {
            var quit = new FromEventQuitBattleDescription
            {
                UserPokeID = (byte)pokeID,
                IsForceSuccess = false
            };
            HandlerCommon.QuitBattle(args, quit);
        }
        else
        {
            HandlerCommon.SetRecallEnable(args);

            var change = new FromEventMemberChangeDescription
            {
                OutPokeID = (byte)pokeID,
                IsInterruptDisable = false,
                IsDisplayTokuseiWindow = false
            };
            if (HandlerCommon.MemberChange(args, change))
                HandlerCommon.RewriteEventVar(args, EventVarLabel.DefaultFailCheck, true);
        }
    }

    /// <summary>
    /// Runs only when CheckEscapeExMessage passes for this unit. It queues a Std-type message,
    /// index 0, with no arguments.
    /// </summary>
    private static void Handler_Teleport_NigeruMsg(EventHandlerArgs args, uint pokeID)
    {
        if (!HandlerCommon.CheckEscapeExMessage(args, pokeID))
            return;

        var msg = new FromEventMessageDescription { PokeID = (byte)pokeID };
        msg.Message.Setup(BattleStringType.Std, 0);
        HandlerCommon.Message(args, msg);
    }

    // -------------------------------------------------------
    // とんぼがえり
    // -------------------------------------------------------

    private static EventHandlerTable[] ADD_TonboGaeri()
    {

        // Registers a single entry, fired at DamageprocEndHitL4 after a hit lands.
        return [
            new EventHandlerTable { EventId = EventID.DamageprocEndHitL4, Handler = Handler_TonboGaeri_EndHit }
        ];
    }
}
