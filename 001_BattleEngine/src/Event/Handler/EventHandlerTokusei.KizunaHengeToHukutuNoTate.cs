/*
 * Builds the event tables and handlers for several tokusei, which the battle engine reacts to
 * through event IDs. Each ADD_ method pairs event IDs with handler delegates and returns the array
 * with its length. Most handlers first check that the event's unit-id variable matches their own
 * pokeID. They then read or rewrite event variables, or send message, form-change, damage, rank or
 * sick descriptions through HandlerCommon. Work-value slot 0 carries a pending guard from a
 * damage-stopping event to the later reaction event for Bakenokawa, IceFace and the ZettaiNemuri
 * check. IceFace also uses slot 1 to defer its entry check from MemberIn to MemberInComp.
 */
using BattleEngine.Daldedor.Unit;
using BattleEngine.Section;
using BattleEngine.Data;
using BattleEngine.Core;
using BattleEngine.Core.Types;
using BattleEngine.Core.Math;

namespace BattleEngine.Event.Handler
{
    public static partial class EventHandlerTokusei
    {
        /// <summary>
        /// Doubles the damage Ratio only when this unit attacks a defender whose
        /// AppearedByPokeChange turn flag is set. Ratio is fixed-point, so the 2.0 factor is
        /// converted with Fx32.FromDouble.
        /// </summary>
        private static void Handler_Harikomi(EventHandlerArgs args, uint pokeID)
        {
            // Handlers run for each unit that holds the tokusei, so they return early when the
            // event's unit id is not this handler's pokeID.
            if (!(HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) == (int)pokeID))
                return;

            uint targetPokeId = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef);
            BattleUnit bu = HandlerCommon.GetUnitParam(args, targetPokeId);

            if (bu.TURNFLAG_Get(TurnFlag.AppearedByPokeChange))
            {
                HandlerCommon.MulEventVar(args, EventVarLabel.Ratio, Fx32.FromDouble(2.0));
            }
        }

        private static (EventHandlerTable[], uint) ADD_KizunaHenge()
        {
            EventHandlerTable[] base_table =
            {
                new EventHandlerTable { EventId = EventID.DamageprocEndHitL2, Handler = Handler_KizunaHenge_DamageProcEndHitL2 },
                new EventHandlerTable { EventId = EventID.WazaHitCount, Handler = Handler_KizunaHenge_HitCount },
                new EventHandlerTable { EventId = EventID.WazaPowerBase, Handler = Handler_KizunaHenge_WazaPowerBase },
            };
            return (base_table, (uint)base_table.Length);
        }

        /// <summary>
        /// Fires at the end of a damaging hit and changes the unit's form once, after it has a
        /// kill. The message, the form change and the permanent flag are issued in that order, so
        /// the message comes before the change.
        /// </summary>
        private static void Handler_KizunaHenge_DamageProcEndHitL2(EventHandlerArgs args, uint pokeID)
        {
            if (!(HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) == (int)pokeID))
                return;
            if (HandlerCommon.CheckShowDown(args))
                return;

            var unit = HandlerCommon.GetUnitParam(args, pokeID);
            // The unit must be DevNo 658 in FormNo 1, and HENSIN_Check must be false. Any other
            // form, including the changed one, stops the handler here.
            if (!(unit.IsDaldedor((DevNo)658) && unit.IsDaldedor((DevNo)658, (FormNo)1) && !unit.HENSIN_Check()))
                return;
            // KizunaHengeDone is set at the end of this handler, so later kills in the same battle
            // do not trigger the change again.
            if (unit.PERMFLAG_Get(PermFlag.KizunaHengeDone))
                return;
            // GetKillCount must be nonzero; a hit that knocked nothing out leaves the unit
            // unchanged.
            var killCount = HandlerCommon.GetKillCount(args, pokeID);
            if (killCount == 0)
                return;

            var msg_desc = new FromEventMessageDescription();
            msg_desc.PokeID = (byte)pokeID;
            msg_desc.Message.Setup(BattleStringType.Set, 0);
            msg_desc.Message.AddArg((int)pokeID);
            HandlerCommon.Message(args, msg_desc);

            var fromEventFormChangeDescription = new FromEventFormChangeDescription();
            fromEventFormChangeDescription.PokeID = (byte)pokeID;
            fromEventFormChangeDescription.FormNo = FormNo.PowarunRain;
            // The form is kept when the unit leaves the field, and the tokusei window is shown
            // with the change.
            fromEventFormChangeDescription.IsDontResetFormByOut = true;
            fromEventFormChangeDescription.IsDisplayTokuseiWindow = true;
            fromEventFormChangeDescription.SuccessMessage.Setup(BattleStringType.Set, 0);
            fromEventFormChangeDescription.SuccessMessage.AddArg((int)pokeID);
            HandlerCommon.FormChange(args, fromEventFormChangeDescription);

            var fromEventSetPermFlagDescription = new FromEventSetPermFlagDescription();
            fromEventSetPermFlagDescription.PokeID = (byte)pokeID;
            fromEventSetPermFlagDescription.Flag = PermFlag.KizunaHengeDone;
            HandlerCommon.SetPermFlag(args, fromEventSetPermFlagDescription);
        }

        /// <summary>
        /// Makes the attack with WazaId 594 hit 3 times, but only when this unit is the attacker
        /// and is DevNo 658 in FormNo 2. The form check runs before the attacker check; the result
        /// is the same either way.
        /// </summary>
        private static void Handler_KizunaHenge_HitCount(EventHandlerArgs args, uint pokeID)
        {
            var unit = HandlerCommon.GetUnitParam(args, pokeID);
            if (!(unit.IsDaldedor((DevNo)658) && unit.IsDaldedor((DevNo)658, (FormNo)2) && !unit.HENSIN_Check()))
                return;

            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) == (int)pokeID
                && (ushort)HandlerCommon.GetEventVar(args, EventVarLabel.WazaId) == 594)
            {
                HandlerCommon.RewriteEventVar(args, EventVarLabel.HitCount, 3);
            }
        }

        /// <summary>
        /// For WazaId 594, replaces the base power with the constant MurakkePatternMax, under the
        /// same attacker, DevNo 658 and FormNo 2 conditions as the hit-count handler.
        /// </summary>
        private static void Handler_KizunaHenge_WazaPowerBase(EventHandlerArgs args, uint pokeID)
        {
            if (!(HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) == (int)pokeID))
                return;

            var unit = HandlerCommon.GetUnitParam(args, pokeID);
            if (!(unit.IsDaldedor((DevNo)658) && unit.IsDaldedor((DevNo)658, (FormNo)2) && !unit.HENSIN_Check()))
                return;

            if ((ushort)HandlerCommon.GetEventVar(args, EventVarLabel.WazaId) != 594)
                return;

            HandlerCommon.RewriteEventVar(args, EventVarLabel.Basepower, MurakkePatternMax);
        }

        /// <summary>
        /// Works in two phases per hit. IchigekiGuard, WazaDmgProc2 and FixConfDamage block the
        /// damage and set work slot 0. The two reaction events then read slot 0, change the form
        /// and charge the self-damage.
        /// </summary>
        private static (EventHandlerTable[], uint) ADD_Bakenokawa()
        {
            EventHandlerTable[] base_table =
            {
                new EventHandlerTable { EventId = EventID.IchigekiGuard, Handler = Handler_Bakenokawa_IchigekiGuard },
                new EventHandlerTable { EventId = EventID.WazaDmgProc2, Handler = Handler_Bakenokawa_WazaDamageProc },
                new EventHandlerTable { EventId = EventID.WazaDmgReactionL3, Handler = Handler_Bakenokawa_WazaDamageReaction },
                new EventHandlerTable { EventId = EventID.FixConfDamage, Handler = Handler_Bakenokawa_FixConfDamage },
                new EventHandlerTable { EventId = EventID.ConfDamageReaction, Handler = Handler_Bakenokawa_ConfDamageReaction },
            };
            return (base_table, (uint)base_table.Length);
        }

        /// <summary>
        /// On a one-hit KO check, sets DamageGuardFlag instead of DamageStop, and marks slot 0 so
        /// the following reaction still changes the form.
        /// </summary>
        private static void Handler_Bakenokawa_IchigekiGuard(EventHandlerArgs args, uint pokeID)
        {
            if (!(HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef) == (int)pokeID))
                return;
            if (!Bakenokawa_CheckDamageGuard(args, pokeID))
                return;

            HandlerCommon.RewriteEventVar(args, EventVarLabel.DamageGuardFlag, true);
            // While slot 0 is 1, Bakenokawa_CheckDamageGuard returns false, so no second block
            // happens before the reaction consumes the flag.
            HandlerCommon.SetWorkValue(args, 0, 1);
        }

        /// <summary>
        /// Returns when this unit is not the defender or when the MigawariFlag event variable is
        /// positive. Otherwise it stops the move damage and records the pending guard.
        /// </summary>
        private static void Handler_Bakenokawa_WazaDamageProc(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef) != (int)pokeID
                || HandlerCommon.GetEventVar(args, EventVarLabel.MigawariFlag) > 0)
                return;
            if (!Bakenokawa_CheckDamageGuard(args, pokeID))
                return;

            HandlerCommon.RewriteEventVar(args, EventVarLabel.DamageStop, true);
            HandlerCommon.SetWorkValue(args, 0, 1);
        }

        /// <summary>
        /// Passes the attacker's id so the self-damage is charged to the attacker with
        /// DamageCause.Move.
        /// </summary>
        private static void Handler_Bakenokawa_WazaDamageReaction(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef) != (int)pokeID
                || HandlerCommon.GetEventVar(args, EventVarLabel.MigawariFlag) > 0)
                return;

            uint atkPokeId = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk);
            Bakenokawa_ChangeForm(args, pokeID, atkPokeId, DamageCause.Move);
        }

        /// <summary>
        /// Confusion damage identifies the hurt unit with PokeId rather than PokeIdDef, so this
        /// handler compares that variable.
        /// </summary>
        private static void Handler_Bakenokawa_FixConfDamage(EventHandlerArgs args, uint pokeID)
        {
            if (!(HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) == (int)pokeID))
                return;
            if (!Bakenokawa_CheckDamageGuard(args, pokeID))
                return;

            HandlerCommon.RewriteEventVar(args, EventVarLabel.DamageStop, true);
            HandlerCommon.SetWorkValue(args, 0, 1);
        }

        /// <summary>
        /// The unit is both target and cause here, so pokeID is passed twice with
        /// DamageCause.Confusion.
        /// </summary>
        private static void Handler_Bakenokawa_ConfDamageReaction(EventHandlerArgs args, uint pokeID)
        {
            if (!(HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef) == (int)pokeID))
                return;

            Bakenokawa_ChangeForm(args, pokeID, pokeID, DamageCause.Confusion);
        }

        /// <summary>
        /// Returns true only when the unit qualifies and no guard is already pending in slot 0.
        /// </summary>
        private static bool Bakenokawa_CheckDamageGuard(EventHandlerArgs args, uint pokeID)
        {
            var unit = HandlerCommon.GetUnitParam(args, pokeID);
            if (!Bakenokawa_CheckEnable(unit))
                return false;
            if (HandlerCommon.GetWorkValue(args, 0) != 0)
                return false;
            return true;
        }

        /// <summary>
        /// Runs only when a guard is pending. It shows the tokusei window, a message, the form
        /// change to FormNo.SheimiSky and a self-damage, in that order, and then closes the window.
        /// </summary>
        private static void Bakenokawa_ChangeForm(EventHandlerArgs args, uint pokeID, uint damageCausePokeID, DamageCause damageCause)
        {
            var unit = HandlerCommon.GetUnitParam(args, pokeID);
            if (!Bakenokawa_CheckEnable(unit))
                return;
            // A reaction with no earlier guard, such as a hit on a qualifying unit that was not
            // blocked, leaves slot 0 at 0 and does nothing here.
            if (HandlerCommon.GetWorkValue(args, 0) == 0)
                return;
            // Clearing slot 0 before the work consumes the guard. A second reaction event for the
            // same hit then finds 0 and stops at the check above.
            HandlerCommon.SetWorkValue(args, 0, 0);

            HandlerCommon.TokuseiWindow_In(args, pokeID);

            var messageDesc = new FromEventMessageDescription();
            messageDesc.PokeID = (byte)pokeID;
            messageDesc.Message.Setup(BattleStringType.Std, 0);
            HandlerCommon.Message(args, messageDesc);

            var formDesc = new FromEventFormChangeDescription();
            formDesc.PokeID = (byte)pokeID;
            formDesc.FormNo = FormNo.SheimiSky;
            formDesc.IsDontResetFormByOut = true;
            formDesc.SuccessMessage.Setup(BattleStringType.Set, 0);
            formDesc.SuccessMessage.AddArg((int)pokeID);
            HandlerCommon.FormChange(args, formDesc);

            var battleCalc = HandlerCommon.GetBattleCalc(args);
            var dmgDesc = new FromEventDamageDescription();
            dmgDesc.PokeID = (byte)pokeID;
            dmgDesc.TargetPokeID = (byte)pokeID;
            // The damage is QuotMaxHP of the original max HP with divisor 8, narrowed to ushort.
            dmgDesc.Damage = (ushort)battleCalc.QuotMaxHP(unit.GetOriginalMaxHP(), 8);
            dmgDesc.DamageCause = damageCause;
            dmgDesc.DamageCausePokeID = (byte)damageCausePokeID;
            // DisableDeadProcess is set on this self-damage, as it is on the UnoMissile
            // retaliation.
            dmgDesc.DisableDeadProcess = true;
            HandlerCommon.Damage(args, dmgDesc);

            // The window closes only after both the form change and the damage, so both happen
            // while it is shown.
            HandlerCommon.TokuseiWindow_Out(args, pokeID);
        }

        /// <summary>
        /// Requires DevNo 778 in FormNo 0 with HENSIN_Check false. After Bakenokawa_ChangeForm
        /// switches the form, this returns false, so the guard works once per form.
        /// </summary>
        private static bool Bakenokawa_CheckEnable(BattleUnit unit)
        {
            if (!unit.IsDaldedor((DevNo)778))
                return false;
            if (!unit.IsDaldedor((DevNo)778, (FormNo)0))
                return false;
            if (unit.HENSIN_Check())
                return false;
            return true;
        }

        /// <summary>
        /// Eight handlers: three restore the unit's form when Snow is active on entry or after a
        /// weather change. The other five mirror Bakenokawa's guard-then-react pair on work slot 0,
        /// but the move paths block only physical damage.
        /// </summary>
        private static (EventHandlerTable[], uint) ADD_IceFace()
        {
            EventHandlerTable[] base_table =
            {
                new EventHandlerTable { EventId = EventID.MemberIn, Handler = Handler_IceFace_MemberIn },
                new EventHandlerTable { EventId = EventID.MemberInComp, Handler = Handler_IceFace_MemberComp },
                new EventHandlerTable { EventId = EventID.WeatherChangeAfter, Handler = Handler_IceFace_WeatherChangeAfter },
                new EventHandlerTable { EventId = EventID.IchigekiGuard, Handler = Handler_IceFace_IchigekiGuard },
                new EventHandlerTable { EventId = EventID.WazaDmgProc2, Handler = Handler_IceFace_WazaDamageProc },
                new EventHandlerTable { EventId = EventID.WazaDmgReactionL3, Handler = Handler_IceFace_WazaDamageReaction },
                new EventHandlerTable { EventId = EventID.FixConfDamage, Handler = Handler_IceFace_FixConfDamage },
                new EventHandlerTable { EventId = EventID.ConfDamageReaction, Handler = Handler_IceFace_ConfDamageReaction },
            };
            return (base_table, (uint)base_table.Length);
        }

        /// <summary>
        /// Only records entry in slot 1. The weather check waits for MemberInComp.
        /// </summary>
        private static void Handler_IceFace_MemberIn(EventHandlerArgs args, uint pokeID)
        {
            if (!(HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) == (int)pokeID))
                return;
            HandlerCommon.SetWorkValue(args, 1, 1);
        }

        /// <summary>
        /// Does not compare the event's pokeID. It acts only when slot 1 was set by MemberIn, and
        /// clears it so one entry leads to one check.
        /// </summary>
        private static void Handler_IceFace_MemberComp(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetWorkValue(args, 1) == 0)
                return;
            HandlerCommon.SetWorkValue(args, 1, 0);
            IceFace_ChangeForm(args, pokeID);
        }

        /// <summary>
        /// Runs on every weather change. IceFace_ChangeForm acts only in Snow, and IceFace_SetForm
        /// returns when the unit is already in the target form.
        /// </summary>
        private static void Handler_IceFace_WeatherChangeAfter(EventHandlerArgs args, uint pokeID)
        {
            IceFace_ChangeForm(args, pokeID);
        }

        private static void Handler_IceFace_IchigekiGuard(EventHandlerArgs args, uint pokeID)
        {
            if (!(HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef) == (int)pokeID))
                return;

            // Only physical damage is guarded. Other damage types leave slot 0 untouched, so the
            // reaction handler also does nothing.
            var damageType = HandlerCommon.GetEventVar_DAMAGE_TYPE(args);
            if (damageType != WazaDamageType.Physic)
                return;

            if (IceFace_CheckDamageGuardEnable(args, pokeID))
            {
                HandlerCommon.SetWorkValue(args, 0, 1);
                HandlerCommon.RewriteEventVar(args, EventVarLabel.DamageGuardFlag, true);
            }
        }

        private static void Handler_IceFace_WazaDamageProc(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef) != (int)pokeID
                || HandlerCommon.GetEventVar(args, EventVarLabel.MigawariFlag) > 0)
                return;

            var damageType = HandlerCommon.GetEventVar_DAMAGE_TYPE(args);
            if (damageType != WazaDamageType.Physic)
                return;

            if (IceFace_CheckDamageGuardEnable(args, pokeID))
            {
                HandlerCommon.SetWorkValue(args, 0, 1);
                HandlerCommon.RewriteEventVar(args, EventVarLabel.DamageStop, true);
            }
        }

        private static void Handler_IceFace_WazaDamageReaction(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef) != (int)pokeID
                || HandlerCommon.GetEventVar(args, EventVarLabel.MigawariFlag) > 0)
                return;

            IceFace_DamageGuard(args, pokeID);
        }

        /// <summary>
        /// The confusion path has no damage-type test, so any confusion self-hit on a qualifying
        /// unit is stopped.
        /// </summary>
        private static void Handler_IceFace_FixConfDamage(EventHandlerArgs args, uint pokeID)
        {
            if (!(HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) == (int)pokeID))
                return;

            if (IceFace_CheckDamageGuardEnable(args, pokeID))
            {
                HandlerCommon.SetWorkValue(args, 0, 1);
                HandlerCommon.RewriteEventVar(args, EventVarLabel.DamageStop, true);
            }
        }

        private static void Handler_IceFace_ConfDamageReaction(EventHandlerArgs args, uint pokeID)
        {
            if (!(HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef) == (int)pokeID))
                return;
            IceFace_DamageGuard(args, pokeID);
        }

        /// <summary>
        /// Only Snow switches the unit to FormNo.None. In any other weather this method does
        /// nothing.
        /// </summary>
        private static void IceFace_ChangeForm(EventHandlerArgs args, uint pokeID)
        {
            BattleWeather weather = HandlerCommon.GetWeather(args);
            if (weather == BattleWeather.Snow)
                IceFace_SetForm(args, pokeID, FormNo.None);
        }

        /// <summary>
        /// True only for DevNo 875 in FormNo 0 with HENSIN_Check false and no pending guard in slot
        /// 0. After the switch to another form, guards stop until Snow restores FormNo 0.
        /// </summary>
        private static bool IceFace_CheckDamageGuardEnable(EventHandlerArgs args, uint pokeID)
        {
            var unit = HandlerCommon.GetUnitParam(args, pokeID);
            if (!(unit.IsDaldedor((DevNo)875) && unit.IsDaldedor((DevNo)875, (FormNo)0) && !unit.HENSIN_Check()))
                return false;
            if (HandlerCommon.GetWorkValue(args, 0) != 0)
                return false;
            return true;
        }

        /// <summary>
        /// Consumes the pending guard and switches to FormNo.SheimiSky. The species and
        /// current-form checks are left to IceFace_SetForm.
        /// </summary>
        private static void IceFace_DamageGuard(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetWorkValue(args, 0) == 0)
                return;
            HandlerCommon.SetWorkValue(args, 0, 0);
            IceFace_SetForm(args, pokeID, FormNo.SheimiSky);
        }

        private static void IceFace_SetForm(EventHandlerArgs args, uint pokeID, FormNo formNo)
        {
            var unit = HandlerCommon.GetUnitParam(args, pokeID);
            // Returns when the unit is not DevNo 875, is already in formNo, or HENSIN_Check is
            // true. For example, an entry in Snow while already in FormNo.None shows no window or
            // message.
            if (!(unit.IsDaldedor((DevNo)875) && !unit.IsDaldedor((DevNo)875, formNo) && !unit.HENSIN_Check()))
                return;

            var fromEventFormChangeDescription = new FromEventFormChangeDescription();
            fromEventFormChangeDescription.PokeID = (byte)pokeID;
            fromEventFormChangeDescription.FormNo = formNo;
            fromEventFormChangeDescription.IsDontResetFormByOut = true;
            fromEventFormChangeDescription.IsDisplayTokuseiWindow = true;
            fromEventFormChangeDescription.SuccessMessage.Setup(BattleStringType.Set, 0);
            fromEventFormChangeDescription.SuccessMessage.AddArg((int)pokeID);
            HandlerCommon.FormChange(args, fromEventFormChangeDescription);
        }

        /// <summary>
        /// Daibingu at WazaExeDecide and Naminori at DamageprocStart switch the unit from form 0 to
        /// a hold form chosen by HP. A later move hit while in a hold form reverts it and strikes
        /// the attacker.
        /// </summary>
        private static (EventHandlerTable[], uint) ADD_UnoMissile()
        {
            EventHandlerTable[] base_table =
            {
                new EventHandlerTable { EventId = EventID.WazaExeDecide, Handler = Handler_UnoMissile_Diving },
                new EventHandlerTable { EventId = EventID.DamageprocStart, Handler = Handler_UnoMissile_Naminori },
                new EventHandlerTable { EventId = EventID.WazaDmgReaction, Handler = Handler_UnoMissile_Damage },
            };
            return (base_table, (uint)base_table.Length);
        }

        private static void Handler_UnoMissile_Diving(EventHandlerArgs args, uint pokeID)
        {
            if (!(HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) == (int)pokeID))
                return;
            var wazaNo = (WazaNo)HandlerCommon.GetEventVar(args, EventVarLabel.WazaId);
            // Daibingu is caught at WazaExeDecide and Naminori at DamageprocStart. Each event
            // checks only its own waza.
            if (wazaNo == WazaNo.Daibingu)
                UnoMissile_ChangeFormToHoldForm(args, pokeID);
        }

        private static void Handler_UnoMissile_Naminori(EventHandlerArgs args, uint pokeID)
        {
            if (!(HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) == (int)pokeID))
                return;
            var wazaNo = (WazaNo)HandlerCommon.GetEventVar(args, EventVarLabel.WazaId);
            if (wazaNo == WazaNo.Naminori)
                UnoMissile_ChangeFormToHoldForm(args, pokeID);
        }

        private static void UnoMissile_ChangeFormToHoldForm(EventHandlerArgs args, uint pokeID)
        {
            var unit = HandlerCommon.GetUnitParam(args, pokeID);
            // Only FormNo 0 changes, so a unit already in a hold form keeps it when it uses either
            // waza again.
            if (!(unit.IsDaldedor((DevNo)845) && unit.IsDaldedor((DevNo)845, (FormNo)0) && !unit.HENSIN_Check()))
                return;

            var fromEventFormChangeDescription = new FromEventFormChangeDescription();
            fromEventFormChangeDescription.PokeID = unit.GetID();
            fromEventFormChangeDescription.FormNo = UnoMissile_GetHoldFormNo(args, unit);
            // The change effect is displayed only when HandlerCommon.CheckWazaEffectEnable returns
            // false.
            fromEventFormChangeDescription.IsDisplayChangeEffect = UnoMissile_NeedFormChangeEffect(args);
            HandlerCommon.FormChange(args, fromEventFormChangeDescription);
        }

        private static void Handler_UnoMissile_Damage(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef) != (int)pokeID
                || HandlerCommon.GetEventVar(args, EventVarLabel.MigawariFlag) != 0)
                return;

            var unit = HandlerCommon.GetUnitParam(args, pokeID);
            // Requires a hold form (any form other than 0), IsWazaHide false and HENSIN_Check
            // false.
            if (!(unit.IsDaldedor((DevNo)845) && !unit.IsDaldedor((DevNo)845, (FormNo)0) && !unit.IsWazaHide()
                && !unit.HENSIN_Check()))
                return;

            uint atkPokeId = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk);
            var atkUnit = HandlerCommon.GetUnitParam(args, atkPokeId);
            // A dead attacker, or one for which IsExistPoke returns false, takes no retaliation,
            // and the unit keeps its hold form.
            if (atkUnit.IsDead())
                return;
            if (!HandlerCommon.IsExistPoke(args, atkPokeId))
                return;

            ushort effectNo = unit.IsDaldedor((DevNo)845, (FormNo)2) ? (ushort)0 : (ushort)0;
            // Both values are read before the revert below. After the revert the unit's form no
            // longer shows which hold form was active.
            FormNo formNo = unit.IsDaldedor((DevNo)845, (FormNo)2) ? FormNo.PowarunRain : FormNo.SheimiSky;

            var fromEventFormChangeDescription = new FromEventFormChangeDescription();
            fromEventFormChangeDescription.PokeID = (byte)pokeID;
            fromEventFormChangeDescription.FormNo = FormNo.None;
            // IsEnableInCaseOfDead lets the revert go through even if the hit that triggered this
            // handler knocked the unit out.
            fromEventFormChangeDescription.IsEnableInCaseOfDead = true;
            fromEventFormChangeDescription.IsDisplayTokuseiWindow = false;
            fromEventFormChangeDescription.IsDisplayChangeEffect = false;
            HandlerCommon.FormChange(args, fromEventFormChangeDescription);

            var battleCalc = HandlerCommon.GetBattleCalc(args);
            var fromEventDamageDescription = new FromEventDamageDescription();
            fromEventDamageDescription.PokeID = (byte)pokeID;
            fromEventDamageDescription.TargetPokeID = (byte)atkPokeId;
            // The retaliation is QuotMaxHP of the attacker's original max HP with divisor 4, and
            // this unit is recorded as the cause.
            fromEventDamageDescription.Damage = (ushort)battleCalc.QuotMaxHP(atkUnit.GetOriginalMaxHP(), 4);
            fromEventDamageDescription.DamageCause = DamageCause.Other;
            fromEventDamageDescription.DamageCausePokeID = (byte)pokeID;
            fromEventDamageDescription.DisableDeadProcess = true;
            // The effect is forced to play from this unit's front position to the attacker's.
            fromEventDamageDescription.ExEffectPlayMode = EffectPlayMode.Force;
            fromEventDamageDescription.ExEffectNo = effectNo;
            fromEventDamageDescription.ExEffectPos_From = HandlerCommon.GetExistFrontPokePos(args, pokeID);
            fromEventDamageDescription.ExEffectPos_To = HandlerCommon.GetExistFrontPokePos(args, atkPokeId);
            HandlerCommon.Damage(args, fromEventDamageDescription);

            // The SheimiSky hold form also lowers the attacker's Defense by one rank, with
            // IsMigawariThrew set.
            if (formNo == FormNo.SheimiSky)
            {
                var fromEventRankEffectDescription = new FromEventRankEffectDescription();
                fromEventRankEffectDescription.PokeID = (byte)pokeID;
                fromEventRankEffectDescription.RankType = WazaRankEffect.Defense;
                fromEventRankEffectDescription.RankVolume = -1;
                fromEventRankEffectDescription.TargetPokeCount = 1;
                fromEventRankEffectDescription.TargetPokeID[0] = (byte)atkPokeId;
                fromEventRankEffectDescription.IsMigawariThrew = true;
                HandlerCommon.RankEffect(args, fromEventRankEffectDescription);
            }

            // The PowarunRain hold form instead paralyzes the attacker, using the default duration
            // from MakeDefaultPokeSickCont.
            if (formNo == FormNo.PowarunRain)
            {
                var battleTableProvider = HandlerCommon.GetBattleCalc(args);
                var addSickDesc = new AddSickDescription();
                addSickDesc.PokeID = (byte)pokeID;
                addSickDesc.TargetPokeID = (byte)atkPokeId;
                addSickDesc.SickID = WazaSick.Paralysis;
                addSickDesc.SickCont = battleTableProvider.MakeDefaultPokeSickCont(PokeSick.Paralysis, atkUnit);
                addSickDesc.SickCause = StatusCause.Other;
                HandlerCommon.AddSick(args, addSickDesc);
            }
        }

        /// <summary>
        /// Compares current HP with QuotMaxHP_Zero of the current max HP with divisor 2. Because
        /// the test is &lt;=, HP exactly equal to that threshold selects FormNo.PowarunRain;
        /// anything above selects FormNo.SheimiSky.
        /// </summary>
        private static FormNo UnoMissile_GetHoldFormNo(EventHandlerArgs args, BattleUnit unit)
        {
            var battleCalc = HandlerCommon.GetBattleCalc(args);
            uint hp = unit.GetHP();
            return hp <= battleCalc.QuotMaxHP_Zero(unit.GetMaxHP(), 2)
                ? FormNo.PowarunRain
                : FormNo.SheimiSky;
        }

        private static bool UnoMissile_NeedFormChangeEffect(EventHandlerArgs args)
        {
            return !HandlerCommon.CheckWazaEffectEnable(args);
        }

        /// <summary>
        /// Entry and tokusei change share one announcing handler. The CheckInemuri and
        /// AddsickFailed events reuse Handler_Fumin_InemuriCheck and Handler_AddSickFailCommon.
        /// </summary>
        private static (EventHandlerTable[], uint) ADD_ZettaiNemuri()
        {
            EventHandlerTable[] base_table =
            {
                new EventHandlerTable { EventId = EventID.MemberIn, Handler = Handler_ZettaiNemuri_MemberIn },
                new EventHandlerTable { EventId = EventID.ChangeTokuseiAfter, Handler = Handler_ZettaiNemuri_MemberIn },
                new EventHandlerTable { EventId = EventID.AddsickCheckfail, Handler = Handler_ZettaiNemuri_AddSickCheckFail },
                new EventHandlerTable { EventId = EventID.CheckInemuri, Handler = Handler_Fumin_InemuriCheck },
                new EventHandlerTable { EventId = EventID.AddsickFailed, Handler = Handler_AddSickFailCommon },
            };
            return (base_table, (uint)base_table.Length);
        }

        /// <summary>
        /// Shows the tokusei window, posts a message with this unit's id as the argument, and
        /// closes the window.
        /// </summary>
        private static void Handler_ZettaiNemuri_MemberIn(EventHandlerArgs args, uint pokeID)
        {
            if (!(HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) == (int)pokeID))
                return;

            HandlerCommon.TokuseiWindow_In(args, pokeID);

            var messageDesc = new FromEventMessageDescription();
            messageDesc.PokeID = (byte)pokeID;
            messageDesc.Message.Setup(BattleStringType.Set, 0);
            messageDesc.Message.AddArg((int)pokeID);
            HandlerCommon.Message(args, messageDesc);

            HandlerCommon.TokuseiWindow_Out(args, pokeID);
        }

        /// <summary>
        /// Tests the six sicks in order and writes each result to slot 0, stopping at the first
        /// that GuardWazaSick reports as guarded. If Paralysis is not guarded but Sleep is, slot 0
        /// is set to 0 and then to 1, and the loop ends. If none are guarded, slot 0 ends at 0.
        /// </summary>
        private static void Handler_ZettaiNemuri_AddSickCheckFail(EventHandlerArgs args, uint pokeID)
        {
            WazaSick[] guardSicks =
            {
                WazaSick.Paralysis,
                WazaSick.Sleep,
                WazaSick.Freeze,
                WazaSick.Burn,
                WazaSick.Poison,
                WazaSick.Yawn,
            };

            for (int i = 0; i < guardSicks.Length; i++)
            {
                bool guard = HandlerCommon.GuardWazaSick(args, pokeID, guardSicks[i]);
                HandlerCommon.SetWorkValue(args, 0, guard ? 1 : 0);
                if (guard)
                    break;
            }
        }

        private static (EventHandlerTable[], uint) ADD_BrainPrism()
        {
            EventHandlerTable[] base_table =
            {
                new EventHandlerTable { EventId = EventID.WazaDmgProc3, Handler = Handler_BrainPrism },
            };
            return (base_table, (uint)base_table.Length);
        }

        /// <summary>
        /// For the attacker only, multiplies the damage Ratio by 1.25 when the TypeAff event
        /// variable, truncated to a byte, is greater than 7.
        /// </summary>
        private static void Handler_BrainPrism(EventHandlerArgs args, uint pokeID)
        {
            if (!(HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) == (int)pokeID))
                return;

            int typeAff = HandlerCommon.GetEventVar(args, EventVarLabel.TypeAff);
            if (((byte)typeAff > 7))
                HandlerCommon.MulEventVar(args, EventVarLabel.Ratio, Fx32.FromDouble(1.25));
        }

        /// <summary>
        /// Both entry and tokusei change run the same handler, so the boost is applied again on
        /// each of those events.
        /// </summary>
        private static (EventHandlerTable[], uint) ADD_HutouNoTurugi()
        {
            EventHandlerTable[] base_table =
            {
                new EventHandlerTable { EventId = EventID.MemberIn, Handler = Handler_HutouNoTurugi },
                new EventHandlerTable { EventId = EventID.ChangeTokuseiAfter, Handler = Handler_HutouNoTurugi },
            };
            return (base_table, (uint)base_table.Length);
        }

        /// <summary>
        /// Raises this unit's own Attack by one rank, with the unit as the single target and the
        /// tokusei window shown.
        /// </summary>
        private static void Handler_HutouNoTurugi(EventHandlerArgs args, uint pokeID)
        {
            if (!(HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) == (int)pokeID))
                return;
            var fromEventRankEffectDescription = new FromEventRankEffectDescription();
            fromEventRankEffectDescription.PokeID = (byte)pokeID;
            fromEventRankEffectDescription.RankType = WazaRankEffect.Attack;
            fromEventRankEffectDescription.RankVolume = 1;
            fromEventRankEffectDescription.TargetPokeCount = 1;
            fromEventRankEffectDescription.TargetPokeID[0] = (byte)pokeID;
            fromEventRankEffectDescription.IsDisplayTokuseiWindow = true;
            HandlerCommon.RankEffect(args, fromEventRankEffectDescription);
        }

        /// <summary>
        /// Same pattern as HutouNoTurugi: entry and tokusei change both trigger the boost.
        /// </summary>
        private static (EventHandlerTable[], uint) ADD_HukutuNoTate()
        {
            EventHandlerTable[] base_table =
            {
                new EventHandlerTable { EventId = EventID.MemberIn, Handler = Handler_HukutuNoTate },
                new EventHandlerTable { EventId = EventID.ChangeTokuseiAfter, Handler = Handler_HukutuNoTate },
            };
            return (base_table, (uint)base_table.Length);
        }

        /// <summary>
        /// Raises this unit's own Defense by one rank, with the unit as the single target and the
        /// tokusei window shown.
        /// </summary>
        private static void Handler_HukutuNoTate(EventHandlerArgs args, uint pokeID)
        {
            if (!(HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) == (int)pokeID))
                return;
            var fromEventRankEffectDescription = new FromEventRankEffectDescription();
            fromEventRankEffectDescription.PokeID = (byte)pokeID;
            fromEventRankEffectDescription.RankType = WazaRankEffect.Defense;
            fromEventRankEffectDescription.RankVolume = 1;
            fromEventRankEffectDescription.TargetPokeCount = 1;
            fromEventRankEffectDescription.TargetPokeID[0] = (byte)pokeID;
            fromEventRankEffectDescription.IsDisplayTokuseiWindow = true;
            HandlerCommon.RankEffect(args, fromEventRankEffectDescription);
        }
    }
}
