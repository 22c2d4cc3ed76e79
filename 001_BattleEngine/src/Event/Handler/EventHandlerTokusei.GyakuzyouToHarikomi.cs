/*
 * Implements the battle event handlers for a group of abilities in the EventHandlerTokusei partial
 * class. Each ADD_ method returns an array that pairs event IDs with handler methods, plus the
 * array's length. Each handler receives the event args and the ID of the unit holding the ability.
 * It reads event variables to see whether the event concerns that unit, then asks HandlerCommon
 * for effects such as rank changes, form or type changes, switches, inserted moves or terrain.
 * State that must carry from one event to a later one, such as HP before damage, lives in numbered
 * work slots accessed with SetWorkValue and GetWorkValue. Several abilities compare HP with the
 * threshold QuotMaxHP_Zero returns for divisor 2, and two share common_CheckTarget to test whether
 * their unit is among an attack's targets.
 */
using BattleEngine.Core;
using BattleEngine.Core.Types;
using BattleEngine.Core.Math;
using BattleEngine.Event.Handler;
using BattleEngine.Daldedor.Unit;
using BattleEngine.Daldedor.Status;
using BattleEngine.Section;

namespace BattleEngine.Event.Handler;

public static partial class EventHandlerTokusei
{
    // =====================================================================
    // SwarmChange
    // Changes form once HP is at or below half
    // =====================================================================
    private static void Handler_SwarmChange(EventHandlerArgs args, uint pokeID)
    {
        BattleUnit bu = HandlerCommon.GetUnitParam(args, pokeID);
        // Only a Zigarude reacts, and a unit for which HENSIN_Check is true is skipped as well.
        if (!bu.IsDaldedor(DevNo.Zigarude)) return;
        if (bu.HENSIN_Check()) return; // HENSIN

        uint hp = bu.GetHP();
        // HP must be at or below this threshold to change. With a threshold of 50, HP 50 continues
        // and HP 51 returns at the else branch.
        uint check = HandlerCommon.GetBattleCalc(args).QuotMaxHP_Zero(bu.GetMaxHP(), 2);
        if (hp <= check)
        {
            // Once the unit is in the Zigarude100Per form, repeated calls below the threshold
            // return here, so the message and change are requested only once.
            if (bu.IsDaldedor(DevNo.Zigarude, FormNo.Zigarude100Per)) return; // already changed
        }
        else return;

        // The standard message is requested before the form change request.
        FromEventMessageDescription desc = new FromEventMessageDescription { PokeID = (byte)pokeID };
        desc.Message.Setup(BattleStringType.Std, 0);
        HandlerCommon.Message(args, desc);

        // IsDontResetFormByOut is set so the new form is not reset when the unit leaves the field.
        // The success message takes this unit's ID as its argument.
        var fe = new FromEventFormChangeDescription
        {
            PokeID = (byte)pokeID,
            FormNo = FormNo.Zigarude100Per,
            IsDisplayTokuseiWindow = true,
            IsDontResetFormByOut = true
        };
        fe.SuccessMessage.Setup(BattleStringType.Set, 0);
        fe.SuccessMessage.AddArg((int)pokeID);
        HandlerCommon.FormChange(args, fe);
    }

    // =====================================================================
    // Gyakuzyou (ぎゃくじょう)
    // =====================================================================
    private static (EventHandlerTable[], uint) ADD_Gyakuzyou()
    {
        // The two check events record in work slot 0 whether HP was above half before damage. The
        // end-of-hit event compares that record with HP afterwards.
        EventHandlerTable[] table = new EventHandlerTable[]
        {
            new EventHandlerTable { EventId = EventID.DamageprocStart, Handler = Handler_Gyakuzyou_DamageProcStart },
            new EventHandlerTable { EventId = EventID.IchigekiCheck, Handler = Handler_Gyakuzyou_IchigekiCheck },
            new EventHandlerTable { EventId = EventID.DamageprocEndHitReal, Handler = Handler_Gyakuzyou_EndHitReal },
        };
        // The count is taken from the array length, so it always matches the table. The other ADD_
        // methods follow the same pattern.
        return (table, (uint)table.Length);
    }

    private static void Handler_Gyakuzyou_DamageProcStart(EventHandlerArgs args, uint pokeID)
    {
        // Only a targeted unit writes the flag. For a unit that is not targeted, slot 0 keeps its
        // previous value.
        if (!common_CheckTarget(args, pokeID)) return;
        // Slot 0 = 1 means HP was above half as damage begins. Slot 0 = 0 means HP was already at
        // or below half, so a drop during this hit cannot trigger.
        HandlerCommon.SetWorkValue(args, 0, Gyakuzyou_IsEnoughHP(args, pokeID) ? 1 : 0);
    }

    private static void Handler_Gyakuzyou_IchigekiCheck(EventHandlerArgs args, uint pokeID)
    {
        // The one-hit check names its defender directly through PokeIdDef rather than through the
        // target list.
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef) != pokeID) return;
        HandlerCommon.SetWorkValue(args, 0, Gyakuzyou_IsEnoughHP(args, pokeID) ? 1 : 0);
    }

    /// <summary>
    /// True only when HP is strictly above the threshold. With a threshold of 50, HP 51 gives true
    /// and HP 50 gives false.
    /// </summary>
    private static bool Gyakuzyou_IsEnoughHP(EventHandlerArgs args, uint pokeID)
    {
        BattleUnit bu = HandlerCommon.GetUnitParam(args, pokeID);
        uint check = HandlerCommon.GetBattleCalc(args).QuotMaxHP_Zero(bu.GetMaxHP(), 2);
        uint hp = bu.GetHP();
        return check < hp;
    }

    private static void Handler_Gyakuzyou_EndHitReal(EventHandlerArgs args, uint pokeID)
    {
        // No boost when CheckShowDown is true, when the unit was not a target, or when slot 0 did
        // not record above-half HP before the hit.
        if (HandlerCommon.CheckShowDown(args)) return;
        if (!common_CheckTarget(args, pokeID)) return;
        if (HandlerCommon.GetWorkValue(args, 0) != 1) return;

        BattleUnit bu = HandlerCommon.GetUnitParam(args, pokeID);
        // The boost needs a crossing: slot 0 recorded above half, and HP is now at or below the
        // threshold. HP still above the threshold returns here.
        uint check = HandlerCommon.GetBattleCalc(args).QuotMaxHP_Zero(bu.GetMaxHP(), 2);
        uint hp = bu.GetHP();
        if (check < hp)
        {
            return;
        }

        // Raises this unit's own special attack by one stage, with the ability window shown.
        var eff = new FromEventRankEffectDescription
        {
            PokeID = (byte)pokeID,
            TargetPokeCount = 1,
            RankType = WazaRankEffect.SpAttack,
            RankVolume = 1,
            IsDisplayTokuseiWindow = true
        };
        eff.TargetPokeID[0] = (byte)pokeID;
        HandlerCommon.RankEffect(args, eff);
        // Clearing slot 0 stops a further end-of-hit event from raising the stat again until a new
        // above-half record is written.
        HandlerCommon.SetWorkValue(args, 0, 0);
    }

    private static bool common_CheckTarget(EventHandlerArgs args, uint checkPokeID)
    {
        // Targets are read from consecutive labels starting at TargetPokeId_00, so those enum
        // entries must stay contiguous. A count of zero reads nothing and returns false.
        int cnt = HandlerCommon.GetEventVar(args, EventVarLabel.TargetPokeCnt);
        EventVarLabel baseLabel = EventVarLabel.TargetPokeId_00;
        for (int i = 0; i < cnt; ++i)
        {
            int pok = HandlerCommon.GetEventVar(args, (EventVarLabel)((ushort)baseLabel + i));
            if (pok == (int)checkPokeID)
            {
                return true;
            }
        }
        return false;
    }

    // =====================================================================
    // Nigegosi (にげごし)
    // =====================================================================
    private static (EventHandlerTable[], uint) ADD_Nigegosi()
    {
        // Slot 0 holds the above-half record, as for Gyakuzyou. Slot 1 tracks the attack state: 0
        // idle, 1 this unit is attacking, 2 a retreat waits for the hit to finish. Move damage,
        // one-hit checks and simple damage all feed the same before-damage check.
        EventHandlerTable[] table = new EventHandlerTable[]
        {
            new EventHandlerTable { EventId = EventID.DamageprocStart, Handler = Handler_Nigegosi_DamageProcStart },
            new EventHandlerTable { EventId = EventID.DamageprocEnd, Handler = Handler_Nigegosi_DamageProcEnd },
            new EventHandlerTable { EventId = EventID.DamageprocEndHitL3, Handler = Handler_Nigegosi_EndHit },
            new EventHandlerTable { EventId = EventID.IchigekiGuard, Handler = Handler_Nigegosi_BeforeIchigeki },
            new EventHandlerTable { EventId = EventID.SimpleDamageBefore, Handler = Handler_Nigegosi_SimpleDamageBefore },
            new EventHandlerTable { EventId = EventID.SimpleDamageAfter, Handler = Handler_Nigegosi_SimpleDamageAfter },
        };
        return (table, (uint)table.Length);
    }

    private static void Handler_Nigegosi_DamageProcStart(EventHandlerArgs args, uint pokeID)
    {
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) == pokeID)
        {
            // Slot 1 = 1 marks that this Daldedor is the attacker, which defers any retreat caused
            // by self-inflicted damage.
            HandlerCommon.SetWorkValue(args, 1, 1); // this Daldedor is attacking
        }

        // Apart from the attacker flag, a targeted unit records whether it starts above half HP.
        if (!common_CheckTarget(args, pokeID)) return;
        Nigegosi_CheckBeforeDamage(args, pokeID);
    }

    private static void Handler_Nigegosi_BeforeIchigeki(EventHandlerArgs args, uint pokeID)
    {
        // Mirrors the damage-start handler for the IchigekiGuard event, except that the defender
        // is taken from PokeIdDef.
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) == pokeID)
        {
            HandlerCommon.SetWorkValue(args, 1, 1);
        }
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef) != pokeID) return;
        Nigegosi_CheckBeforeDamage(args, pokeID);
    }

    private static void Handler_Nigegosi_DamageProcEnd(EventHandlerArgs args, uint pokeID)
    {
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) == pokeID)
        {
            // The attack is over, so slot 1 returns to 0 and later simple damage no longer defers
            // the retreat.
            HandlerCommon.SetWorkValue(args, 1, 0);
        }
    }

    private static void Handler_Nigegosi_EndHit(EventHandlerArgs args, uint pokeID)
    {
        // Work slot 1 reads 2 only when simple damage during this Daldedor's own attack dropped it
        // below half and the retreat was deferred; the retreat then runs here, after the attack's
        // hits finish.
        if (HandlerCommon.GetWorkValue(args, 1) == 2 && HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) == pokeID)
        {
            // The deferred path goes straight to the effect, because ShouldEffect already passed
            // when slot 1 was set to 2.
            Nigegosi_AfterDamage_Effect(args, pokeID);
        }
        else
        {
            if (!common_CheckTarget(args, pokeID)) return;
            // A targeted unit retreats after the hit unless the OiutiInterruptFlag event variable
            // is nonzero.
            if (HandlerCommon.GetEventVar(args, EventVarLabel.OiutiInterruptFlag) != 0) return;
            Nigegosi_AfterDamage_Full(args, pokeID);
        }
    }

    private static void Handler_Nigegosi_SimpleDamageBefore(EventHandlerArgs args, uint pokeID)
    {
        // Simple damage names its victim in PokeId, not in the attacker or target labels.
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != pokeID) return;
        Nigegosi_CheckBeforeDamage(args, pokeID);
    }

    private static void Handler_Nigegosi_SimpleDamageAfter(EventHandlerArgs args, uint pokeID)
    {
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != pokeID) return;
        if (!Nigegosi_AfterDamage_ShouldEffect(args, pokeID)) return;

        // Slot 0 is cleared before deciding, so a second simple damage in the same sequence cannot
        // pass ShouldEffect again without a new above-half record.
        HandlerCommon.SetWorkValue(args, 0, 0);
        // Slot 1 is 1 while this Daldedor is the attacker, so a retreat taken mid-attack is
        // deferred by marking it 2 and handled at end of hit instead of interrupting the move.
        if (HandlerCommon.GetWorkValue(args, 1) == 1)
        {
            HandlerCommon.SetWorkValue(args, 1, 2);
        }
        else
            Nigegosi_AfterDamage_Effect(args, pokeID);
    }

    /// <summary>
    /// Writes 1 to slot 0 when HP is strictly above the threshold, otherwise 0. With a threshold of
    /// 50, HP 51 writes 1 and HP 50 writes 0.
    /// </summary>
    private static void Nigegosi_CheckBeforeDamage(EventHandlerArgs args, uint pokeID)
    {
        BattleUnit bu = HandlerCommon.GetUnitParam(args, pokeID);
        uint check = HandlerCommon.GetBattleCalc(args).QuotMaxHP_Zero(bu.GetMaxHP(), 2);
        uint hp = bu.GetHP();
        HandlerCommon.SetWorkValue(args, 0, check < hp ? 1 : 0);
    }

    private static void Nigegosi_AfterDamage_Full(EventHandlerArgs args, uint pokeID)
    {
        if (!Nigegosi_AfterDamage_ShouldEffect(args, pokeID)) return;
        // Slot 0 is cleared before acting, so one above-half record leads to at most one retreat
        // request.
        HandlerCommon.SetWorkValue(args, 0, 0);
        Nigegosi_AfterDamage_Effect(args, pokeID);
    }

    /// <summary>
    /// Decides whether a retreat is due after damage, for both the move-damage path and the
    /// simple-damage path.
    /// </summary>
    private static bool Nigegosi_AfterDamage_ShouldEffect(EventHandlerArgs args, uint pokeID)
    {
        // Checked in order: no retreat when CheckShowDown is true, while a member-out interrupt is
        // in progress, or without an above-half record in slot 0.
        if (HandlerCommon.CheckShowDown(args)) return false;
        if (HandlerCommon.CheckMemberOutInterruptActionProceeding(args)) return false;
        if (HandlerCommon.GetWorkValue(args, 0) != 1) return false;

        BattleUnit bu = HandlerCommon.GetUnitParam(args, pokeID);
        uint check = HandlerCommon.GetBattleCalc(args).QuotMaxHP_Zero(bu.GetMaxHP(), 2);
        uint hp = bu.GetHP();
        if (check < hp) return false; // still above half HP
        // A fainted Daldedor is handled by the knockout flow, not by retreating.
        if (hp == 0) return false; // fainted

        return true;
    }

    private static void Nigegosi_AfterDamage_Effect(EventHandlerArgs args, uint pokeID)
    {
        // Fleeing and switching never happen together. The flee request is forced to succeed and
        // shows the ability window.
        if (Nigegosi_IsQuitBattle(args))
        {
            FromEventQuitBattleDescription desc = new FromEventQuitBattleDescription { UserPokeID = (byte)pokeID, IsForceSuccess = true, IsDisplayTokuseiWindow = true };
            HandlerCommon.QuitBattle(args, desc);
        }
        else
        {
            // With no benched member able to come in, nothing happens and the Daldedor stays in.
            if (HandlerCommon.CheckChangeEnablePokeExist(args, pokeID))
            {
                // The switch request sets IsInterruptDisable and shows the ability window while
                // this unit leaves.
                FromEventMemberChangeDescription desc = new FromEventMemberChangeDescription { OutPokeID = (byte)pokeID, IsInterruptDisable = true, IsDisplayTokuseiWindow = true };
                HandlerCommon.MemberChange(args, desc);
            }
        }
    }

    private static bool Nigegosi_IsQuitBattle(EventHandlerArgs args)
    {
        // Fleeing replaces switching only in escapable wild battles; elsewhere the Daldedor
        // switches out.
        if (!HandlerCommon.IsEscapeEnableBattle(args)) return false;
        return HandlerCommon.GetCompetitor(args) == BattleCompetitor.Wild;
    }

    // =====================================================================
    // SoulHeart
    // =====================================================================
    private static (EventHandlerTable[], uint) ADD_SoulHeart()
    {
        // A single handler, on DeadAfter, raises the holder's special attack by one stage.
        EventHandlerTable[] table = new EventHandlerTable[]
        {
            new EventHandlerTable { EventId = EventID.DeadAfter, Handler = Handler_SoulHeart_DeadAfter },
        };
        return (table, (uint)table.Length);
    }

    private static void Handler_SoulHeart_DeadAfter(EventHandlerArgs args, uint pokeID)
    {
        // The handler does not read which unit fainted. Any DeadAfter delivered to it gives the
        // boost unless CheckShowDown is true.
        if (HandlerCommon.CheckShowDown(args)) return;

        var eff = new FromEventRankEffectDescription
        {
            PokeID = (byte)pokeID,
            TargetPokeCount = 1,
            RankType = WazaRankEffect.SpAttack,
            RankVolume = 1,
            IsDisplayTokuseiWindow = true
        };
        eff.TargetPokeID[0] = (byte)pokeID;
        HandlerCommon.RankEffect(args, eff);
    }

    // =====================================================================
    // Odoriko (おどりこ)
    // =====================================================================
    private static (EventHandlerTable[], uint) ADD_Odoriko()
    {
        // Work slots: 0 is the pending-copy flag, 1 holds the move number to copy, and 2 marks
        // that another unit's move sequence is running. Sequence start arms slot 2, effective
        // execution picks the move, and sequence end inserts the copy.
        EventHandlerTable[] table = new EventHandlerTable[]
        {
            new EventHandlerTable { EventId = EventID.WazaseqStart, Handler = Handler_Odoriko_WazaSeqStart },
            new EventHandlerTable { EventId = EventID.WazaExecuteEffective, Handler = Handler_Odoriko_ExecuteEffective },
            new EventHandlerTable { EventId = EventID.WazaseqEnd, Handler = Handler_Odoriko_WazaSeqEnd },
        };
        return (table, (uint)table.Length);
    }

    private static void Handler_Odoriko_WazaSeqStart(EventHandlerArgs args, uint pokeID)
    {
        // Slot 2 is set only when another unit starts a move sequence; this unit's own moves leave
        // it at 0.
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID)
            HandlerCommon.SetWorkValue(args, 2, 1);
    }

    private static void Handler_Odoriko_ExecuteEffective(EventHandlerArgs args, uint pokeID)
    {
        // Only one copy can be pending. A second dance in the same sequence is ignored while slot
        // 0 is 1.
        if (HandlerCommon.GetWorkValue(args, 0) != 0) return;
        if (HandlerCommon.GetWorkValue(args, 2) == 0) return;
        // Moves taken by Yokodori, reflected by magic coat, or produced by this ability are not
        // copied, which keeps copies from chaining.
        if (HandlerCommon.GetEventVar(args, EventVarLabel.ActionDescIsYokodoriRobAction) != 0 ||
            HandlerCommon.GetEventVar(args, EventVarLabel.ActionDescIsMagiccoatReaction) != 0 ||
            HandlerCommon.GetEventVar(args, EventVarLabel.ActionDescIsOdorikoReaction) != 0) return;

        // The executing unit is read from PokeId here, and its own moves are never copied.
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) == pokeID) return;

        BattleUnit bu = HandlerCommon.GetUnitParam(args, pokeID);
        // No copy while this Daldedor is semi-invulnerable.
        if (bu.IsWazaHide()) return;

        WazaNo wazaID = (WazaNo)HandlerCommon.GetEventVar(args, EventVarLabel.WazaId);
        // Only moves that the battle calculator's IsDance accepts are copied.
        if (!HandlerCommon.GetBattleCalc(args).IsDance(wazaID)) return;

        HandlerCommon.SetWorkValue(args, 0, 1); // b_call = true
        // The move number is stored as an int in slot 1 and cast back to WazaNo when the action is
        // inserted.
        HandlerCommon.SetWorkValue(args, 1, (int)wazaID);
    }

    private static void Handler_Odoriko_WazaSeqEnd(EventHandlerArgs args, uint pokeID)
    {
        // Slot 2 is cleared at every sequence end, pending or not, so the next sequence has to arm
        // it again.
        HandlerCommon.SetWorkValue(args, 2, 0);

        if (HandlerCommon.GetWorkValue(args, 0) != 1) return;

        uint attackPokeID = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeId);
        PokePosition targetPos = Odoriko_GetTargetPos(args, pokeID, attackPokeID);
        // With a Null position the copy is dropped, but slot 0 is still cleared below.
        if (targetPos != PokePosition.Null)
        {
            FromEventInsertWazaActionDescription desc = new FromEventInsertWazaActionDescription
            {
                ActPokeID = (byte)pokeID,
                ActWazaNo = (WazaNo)HandlerCommon.GetWorkValue(args, 1),
                TargetPos = targetPos
            };
            // Marking the action as an Odoriko reaction lets ExecuteEffective reject it through
            // ActionDescIsOdorikoReaction, so the copy is not copied again.
            desc.ActionDesc.IsOdorikoReaction = true;
            desc.ActionDesc.InsertInfo.IsTokuseiWindowDisplay = true;
            HandlerCommon.InsertWazaAction(args, desc);
        }

        HandlerCommon.SetWorkValue(args, 0, 0);
    }

    private static PokePosition Odoriko_GetTargetPos(EventHandlerArgs args, uint odorikoPokeID, uint attackPokeID)
    {
        // An opposing dancer is answered at its last position. For a friendly dancer, the ally's
        // previous target is reused.
        if (!HandlerCommon.IsFriendPokeID(args, odorikoPokeID, attackPokeID))
            return HandlerCommon.GetPokeLastPos(args, attackPokeID);

        BattleUnit bu = HandlerCommon.GetUnitParam(args, attackPokeID);
        PokePosition targetPos = HandlerCommon.GetExistFrontPokePos(args, odorikoPokeID);
        PokePosition checkPos = bu.GetPrevTargetPos();
        // When the ally's previous target equals the position GetExistFrontPokePos gives for this
        // unit, the copy goes to the ally's last position instead.
        if (targetPos == checkPos)
            return HandlerCommon.GetPokeLastPos(args, attackPokeID);

        return checkPos;
    }

    // =====================================================================
    // Husyoku
    // Skips the standard failure message when this Daldedor inflicts poison
    // =====================================================================
    private static (EventHandlerTable[], uint) ADD_Husyoku()
    {
        EventHandlerTable[] table = new EventHandlerTable[]
        {
            new EventHandlerTable { EventId = EventID.CheckAddsickFailStdSkip, Handler = Handler_Husyoku_CheckAddSickFailStdSkip },
        };
        return (table, (uint)table.Length);
    }

    private static void Handler_Husyoku_CheckAddSickFailStdSkip(EventHandlerArgs args, uint pokeID)
    {
        uint atkID = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk);
        WazaSick sick = (WazaSick)HandlerCommon.GetEventVar(args, EventVarLabel.SickId);

        // Applies only when this Daldedor is the one inflicting the status.
        if (atkID != pokeID) return;
        if (sick != WazaSick.Poison) return; // Not inflicting poison

        // Only this flag is rewritten. Other statuses and other attackers leave the event variable
        // untouched.
        HandlerCommon.RewriteEventVar(args, EventVarLabel.IsSickFailStdMessageSkip, true);
    }

    // =====================================================================
    // FlowerGift (フラワーギフト)
    // =====================================================================
    private static (EventHandlerTable[], uint) ADD_FlowerGift()
    {
        // Slot 0 starts at 0 and is set to 1 by the entrance handler; until then the weather,
        // ability-off, airlock and ability-change handlers do nothing. The weather handler is also
        // reused at ActprocEnd and TurncheckDone to re-check the form.
        EventHandlerTable[] tbl = new EventHandlerTable[]
        {
            new EventHandlerTable { EventId = EventID.MemberInComp, Handler = Handler_FlowerGift_MemberInComp },
            new EventHandlerTable { EventId = EventID.ChangeTokuseiAfter, Handler = Handler_FlowerGift_GotTok },
            new EventHandlerTable { EventId = EventID.WeatherChangeAfter, Handler = Handler_FlowerGift_Weather },
            new EventHandlerTable { EventId = EventID.TokuseiDisable, Handler = Handler_FlowerGift_TokOff },
            new EventHandlerTable { EventId = EventID.NotifyAirlock, Handler = Handler_FlowerGift_AirLock },
            new EventHandlerTable { EventId = EventID.ActprocEnd, Handler = Handler_FlowerGift_Weather },
            new EventHandlerTable { EventId = EventID.TurncheckDone, Handler = Handler_FlowerGift_Weather },
            new EventHandlerTable { EventId = EventID.ChangeTokuseiBefore, Handler = Handler_FlowerGift_TokChange },
            new EventHandlerTable { EventId = EventID.AttackerPower, Handler = Handler_FlowerGift_Power },
            new EventHandlerTable { EventId = EventID.DefenderGuard, Handler = Handler_FlowerGift_Guard },
        };
        return (tbl, (uint)tbl.Length);
    }

    private static void Handler_FlowerGift_MemberInComp(EventHandlerArgs args, uint pokeID)
    {
        if (!FlowerGift_CheckEnableDaldedor(args, pokeID)) return;

        // The form is SheimiSky while CommonIsShineLocalWeather is true for this unit, and
        // FormNo.None otherwise.
        FormNo form = CommonIsShineLocalWeather(args, pokeID) ? FormNo.SheimiSky : FormNo.None;
        FlowerGift_FormChange(args, pokeID, form, true);
        // Set after the first form check, which enables the later handlers.
        HandlerCommon.SetWorkValue(args, 0, 1);
    }

    private static void Handler_FlowerGift_GotTok(EventHandlerArgs args, uint pokeID)
    {
        // Only the unit that gained the ability re-runs the entrance logic, which also sets slot
        // 0.
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) == pokeID)
            Handler_FlowerGift_MemberInComp(args, pokeID);
    }

    private static void Handler_FlowerGift_Weather(EventHandlerArgs args, uint pokeID)
    {
        if (HandlerCommon.GetWorkValue(args, 0) == 0) return; // WORK_0
        if (!FlowerGift_CheckEnableDaldedor(args, pokeID)) return;

        FormNo form = CommonIsShineLocalWeather(args, pokeID) ? FormNo.SheimiSky : FormNo.None;
        FlowerGift_FormChange(args, pokeID, form, true);
    }

    private static void Handler_FlowerGift_TokOff(EventHandlerArgs args, uint pokeID)
    {
        if (HandlerCommon.GetWorkValue(args, 0) == 0) return; // WORK_0
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != pokeID) return;
        // Disabling this unit's ability reverts it to FormNo.None without the ability window.
        if (FlowerGift_CheckEnableDaldedor(args, pokeID))
            FlowerGift_FormChange(args, pokeID, FormNo.None, false);
    }

    private static void Handler_FlowerGift_AirLock(EventHandlerArgs args, uint pokeID)
    {
        if (HandlerCommon.GetWorkValue(args, 0) == 0) return; // WORK_0
        // The airlock notification reverts the form without checking which unit caused it.
        if (FlowerGift_CheckEnableDaldedor(args, pokeID))
            FlowerGift_FormChange(args, pokeID, FormNo.None, false);
    }

    private static void Handler_FlowerGift_TokChange(EventHandlerArgs args, uint pokeID)
    {
        if (HandlerCommon.GetWorkValue(args, 0) == 0) return; // WORK_0
        if (!FlowerGift_CheckEnableDaldedor(args, pokeID)) return;

        // Reverts only if this Daldedor's ability is changing to a different one; re-gaining the
        // same ability keeps the form.
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) == pokeID && HandlerCommon.GetEventVar(args, EventVarLabel.TokuseiNext) != HandlerCommon.GetSubID(args))
        {
            FlowerGift_FormChange(args, pokeID, FormNo.None, false);
        }
    }

    private static void Handler_FlowerGift_Power(EventHandlerArgs args, uint pokeID)
    {
        if (!FlowerGift_CheckEnableDaldedor(args, pokeID)) return;
        if (!CommonIsShineLocalWeather(args, pokeID)) return;

        uint atkID = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk);
        // Boosts the Daldedor and its allies; only physical moves are scaled, by 1.5.
        if (!HandlerCommon.IsFriendPokeID(args, pokeID, atkID)) return;

        // Special moves from allies pass unchanged. The multiply stacks on any Ratio set before
        // it, so 1.2 would become 1.8.
        if (HandlerCommon.GetEventVar_DAMAGE_TYPE(args) == WazaDamageType.Physic)
            HandlerCommon.MulEventVar(args, EventVarLabel.Ratio, Fx32.FromDouble(1.5));
    }

    private static void Handler_FlowerGift_Guard(EventHandlerArgs args, uint pokeID)
    {
        if (!FlowerGift_CheckEnableDaldedor(args, pokeID)) return;
        if (!CommonIsShineLocalWeather(args, pokeID)) return;

        uint defID = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef);
        if (!HandlerCommon.IsFriendPokeID(args, pokeID, defID)) return;

        // Mirror of the power handler on the defending side: special damage against an ally scales
        // Ratio by 1.5, for example 1.0 to 1.5. Physical damage is left unchanged.
        if (HandlerCommon.GetEventVar_DAMAGE_TYPE(args) == WazaDamageType.Special)
            HandlerCommon.MulEventVar(args, EventVarLabel.Ratio, Fx32.FromDouble(1.5));
    }

    private static bool FlowerGift_CheckEnableDaldedor(EventHandlerArgs args, uint pokeID)
    {
        BattleUnit bu = HandlerCommon.GetUnitParam(args, pokeID);
        // Only a Cherimu with HENSIN_Check false counts. Every FlowerGift handler checks this
        // directly or through the entrance handler.
        if (!bu.IsDaldedor(DevNo.Cherimu)) return false;
        if (bu.HENSIN_Check()) return false; // HENSIN
        return true;
    }

    private static void FlowerGift_FormChange(EventHandlerArgs args, uint pokeID, FormNo nextForm, bool isDisplayTokuseiWindow)
    {
        PokeParam pp = HandlerCommon.GetPokeParam(args, pokeID);
        // Requesting the form already held does nothing, which keeps repeated weather checks
        // silent. A null PokeParam skips this test and the request is still made.
        if (pp != null && nextForm == pp.GetFormNo()) return;

        var pDesc = new FromEventFormChangeDescription();
        pDesc.PokeID = (byte)pokeID;
        pDesc.FormNo = nextForm;
        pDesc.IsDisplayTokuseiWindow = isDisplayTokuseiWindow;
        pDesc.SuccessMessage.Setup(BattleStringType.Set, 0);
        pDesc.SuccessMessage.AddArg((int)pokeID);
        HandlerCommon.FormChange(args, pDesc);
    }

    // ================================================
    // ELECTRIC_MAKER
    // Electric Surge
    // https://bulbapedia.bulbagarden.net/wiki/Electric_Surge_(Ability)
    // ================================================
    private static (EventHandlerTable[], uint) ADD_ElecMaker()
    {
        // Both entering the field and gaining the ability start the terrain through
        // CommonGroundMaker. The other three terrain abilities are registered the same way.
        EventHandlerTable[] table = new EventHandlerTable[]
        {
            new EventHandlerTable { EventId = EventID.MemberIn, Handler = Handler_ElecMaker_MemberIn },
            new EventHandlerTable { EventId = EventID.ChangeTokuseiAfter, Handler = Handler_ElecMaker_MemberIn },
        };
        return (table, (uint)table.Length);
    }

    private static void Handler_ElecMaker_MemberIn(EventHandlerArgs args, uint pokeID)
    {
        // Call common implementation without specific targets.
        CommonGroundMaker(args, pokeID, BattleGround.Electric);
    }

    // ================================================
    // PSYCHO_MAKER
    // Psychic Surge
    // https://bulbapedia.bulbagarden.net/wiki/Psychic_Surge_(Ability)
    // ================================================
    private static (EventHandlerTable[], uint) ADD_PhychoMaker()
    {
        EventHandlerTable[] table = new EventHandlerTable[]
        {
            new EventHandlerTable { EventId = EventID.MemberIn, Handler = Handler_PhychoMaker_MemberIn },
            new EventHandlerTable { EventId = EventID.ChangeTokuseiAfter, Handler = Handler_PhychoMaker_MemberIn },
        };
        return (table, (uint)table.Length);
    }

    private static void Handler_PhychoMaker_MemberIn(EventHandlerArgs args, uint pokeID)
    {
        // Call common implementation without specific targets.
        CommonGroundMaker(args, pokeID, BattleGround.Psychic);
    }

    // ================================================
    // MIST_MAKER
    // Misty Surge
    // https://bulbapedia.bulbagarden.net/wiki/Misty_Surge_(Ability)
    // ================================================
    private static (EventHandlerTable[], uint) ADD_MistMaker()
    {
        EventHandlerTable[] table = new EventHandlerTable[]
        {
            new EventHandlerTable { EventId = EventID.MemberIn, Handler = Handler_MistMaker_MemberIn },
            new EventHandlerTable { EventId = EventID.ChangeTokuseiAfter, Handler = Handler_MistMaker_MemberIn },
        };
        return (table, (uint)table.Length);
    }

    private static void Handler_MistMaker_MemberIn(EventHandlerArgs args, uint pokeID)
    {
        // Call common implementation without specific targets.
        CommonGroundMaker(args, pokeID, BattleGround.Misty);
    }

    // ================================================
    // GRASS_MAKER
    // Grassy Surge
    // https://bulbapedia.bulbagarden.net/wiki/Grassy_Surge_(Ability)
    // ================================================
    private static (EventHandlerTable[], uint) ADD_GrassMaker()
    {
        EventHandlerTable[] table = new EventHandlerTable[]
        {
            new EventHandlerTable { EventId = EventID.MemberIn, Handler = Handler_GrassMaker_MemberIn },
            new EventHandlerTable { EventId = EventID.ChangeTokuseiAfter, Handler = Handler_GrassMaker_MemberIn },
        };
        return (table, (uint)table.Length);
    }

    private static void Handler_GrassMaker_MemberIn(EventHandlerArgs args, uint pokeID)
    {
        // Call common implementation without specific targets.
        CommonGroundMaker(args, pokeID, BattleGround.Grassy);
    }

    /// <summary>
    /// Shared by the four terrain abilities, which differ only in the BattleGround passed in.
    /// </summary>
    private static void CommonGroundMaker(EventHandlerArgs args, uint pokeID, BattleGround ground)
    {
        // Check that this is the activating Daldedor
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != pokeID) return;
        // Battle Ground is already active
        if (HandlerCommon.GetGround(args) == ground) return;

        // The request goes to AddFieldEffect as a Ground effect credited to this unit, with the
        // ability window shown.
        FieldEffectAddDescription desc = new FieldEffectAddDescription();
        desc.PokeID = (byte)pokeID;
        desc.Effect = FieldEffectType.Ground;
        desc.Ground = ground;
        // The terrain lasts 5 turns, counted from this Daldedor.
        desc.Cont = SickCont.MakeTurn(pokeID, 5);
        desc.IsDisplayTokuseiWindow = true;
        HandlerCommon.AddFieldEffect(args, desc);
    }

    // ============================================================================
    // GITAI
    // Changes the typing to align with the current terrain.
    // ============================================================================
    private static (EventHandlerTable[], uint) ADD_Gitai()
    {
        // Entering and gaining the ability act only for this unit. A ground change re-types it
        // regardless of who changed the ground.
        EventHandlerTable[] table = new EventHandlerTable[]
        {
            new EventHandlerTable { EventId = EventID.MemberInEvo, Handler = Handler_Gitai_MemberIn },
            new EventHandlerTable { EventId = EventID.ChangeTokuseiAfter, Handler = Handler_Gitai_MemberIn },

            new EventHandlerTable { EventId = EventID.ChangeGroundAfter, Handler = Handler_Gitai_Change },
        };
        return (table, (uint)table.Length);
    }

    private static void Handler_Gitai_MemberIn(EventHandlerArgs args, uint pokeID)
    {
        // Reacts only when this Daldedor is the one entering or changing ability.
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != pokeID) return;

        Handler_Gitai_Change(args, pokeID);
    }

    private static void Handler_Gitai_Change(EventHandlerArgs args, uint pokeID)
    {
        BattleUnit bu = HandlerCommon.GetUnitParam(args, pokeID);
        bool isMessage = false;
        PokeType type1 = PokeType.Normal;
        PokeType type2 = PokeType.Normal;
        // The extra type and its cause are carried into the new pair, so only the two base types
        // are replaced.
        PokeType exType = bu.GetExType();

        // Each terrain gives a single type by filling both slots; for example, Grassy yields
        // Grass/Grass. With no matching ground, the original types are restored.
        switch (HandlerCommon.GetGround(args))
        {
            case BattleGround.Grassy:
                type1 = type2 = PokeType.Grass;
                break;
            case BattleGround.Misty:
                type1 = type2 = PokeType.Fairy;
                break;
            case BattleGround.Electric:
                type1 = type2 = PokeType.Electric;
                break;
            case BattleGround.Psychic:
                type1 = type2 = PokeType.Psychic;
                break;
            default:
                type1 = bu.GetOriginalPokeType1();
                type2 = bu.GetOriginalPokeType2();
                // Only the revert case swaps the standard message for a custom one that takes this
                // unit's ID.
                isMessage = true;
                break;
        }

        FromEventChangePokeTypeDescription desc = new FromEventChangePokeTypeDescription();
        desc.PokeID = (byte)pokeID;
        desc.NextType = PokeTypePair.Make(type1, type2, exType);
        desc.ExTypeCause = bu.GetExTypeCause();
        desc.IsDisplayTokuseiWindow = true;
        if (isMessage)
        {
            desc.IsStandardMessageDisable = true;
            desc.ChangedMessage.Setup(BattleStringType.Set, 0);
            desc.ChangedMessage.AddArg((int)pokeID);
        }

        HandlerCommon.ChangeType(args, desc);
    }

    // =========================================================================
    // Harikomi
    // =========================================================================
    private static (EventHandlerTable[], uint) ADD_Harikomi()
    {
        // Registers Handler_Harikomi for the AttackerPower event only.
        EventHandlerTable[] table = new EventHandlerTable[]
        {
            new EventHandlerTable { EventId = EventID.AttackerPower, Handler = Handler_Harikomi }
        };
        return (table, (uint)table.Length);
    }
    
}
