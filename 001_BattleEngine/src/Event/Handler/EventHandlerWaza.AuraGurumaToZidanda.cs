/*
 * Implements battle-event handlers for a group of moves in the partial EventHandlerWaza table.
 * Each ADD_ method builds an array of EventHandlerTable entries, each pairing an EventID with a
 * handler that takes the event arguments and the pokeID of the unit the handler belongs to. Every
 * handler first compares an event variable (PokeId, PokeIdAtk or PokeIdDef) with pokeID and
 * returns on a mismatch, so it reacts only to events involving its own unit. Handlers read and
 * rewrite event variables through HandlerCommon and request effects by filling description objects
 * (AddSick, RecoverHP, DrainHP, Message and others). The Kahundango handlers also pass state from
 * one event to a later one through work slot 0.
 */
using BattleEngine.Core.Types;
using BattleEngine.Event;
using BattleEngine.Daldedor.Status;
using BattleEngine.Daldedor.Unit;
using BattleEngine.Recorder;
using BattleEngine.Section;

namespace BattleEngine.Event.Handler
{
    //--------------------------------------------------------------------------------
    /// <summary>
    /// 技のハンドラテーブル
    /// </summary>
    //--------------------------------------------------------------------------------
    public static partial class EventHandlerWaza
    {

        //============================================================
        //  ポルターガイスト
        //============================================================
        private static void Handler_Poltergeist_Damage(EventHandlerArgs args, uint pokeID)
        {
            // Reacts only when this unit is the attacker; events for other units' moves pass
            // through unchanged.
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID)
            {
                return;
            }
            // With no targets there is no PokeIdTarget1 to read, so the message is skipped
            // entirely.
            if (HandlerCommon.GetEventVar(args, EventVarLabel.TargetPokeCnt) == 0)
            {
                return;
            }
            uint targetID = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdTarget1);
            // The first target's held item is read here, and the message gets the target ID first
            // and the item number second, so the argument order must match the message's
            // expectations.
            BattleUnit target = HandlerCommon.GetUnitParam(args, targetID);
            ushort item = target.GetItem();
            FromEventMessageDescription desc = new FromEventMessageDescription();
            desc.PokeID = (byte)pokeID;
            desc.Message.Setup(BattleStringType.Set, 0);
            desc.Message.AddArg((int)targetID);
            desc.Message.AddArg(item);
            HandlerCommon.Message(args, desc);
        }

        //============================================================
        //  オーラぐるま
        //============================================================
        private static EventHandlerTable[] ADD_AuraGuruma()
        {
            // Two hooks: the third-stage execute check that can fail the move, and the WazaParam
            // hook that can change its type; the array length must equal the number of filled
            // slots.
            EventHandlerTable[] result = new EventHandlerTable[2];
            result[0] = new EventHandlerTable();
            result[0].EventId = EventID.WazaExecuteCheck3rd;
            result[0].Handler = Handler_AuraGuruma;
            result[1] = new EventHandlerTable();
            result[1].EventId = EventID.WazaParam;
            result[1].Handler = Handler_AuraGuruma_Waza;
            return result;
        }

        private static void Handler_AuraGuruma(EventHandlerArgs args, uint pokeID)
        {
            // PokeId is the move user in this event, unlike the PokeIdAtk used by the damage-stage
            // handlers.
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != pokeID)
            {
                return;
            }
            PokeParam param = HandlerCommon.GetPokeParam(args, pokeID);
            // A null param ends the check without writing a fail cause, so this handler does not
            // block the move in that case.
            if (param == null)
            {
                return;
            }
            // Compares GetHenshinDevNo rather than a plain species number; any result other than
            // Morupeko rewrites FailCause to AuraGuruma.
            if (param.GetHenshinDevNo() != DevNo.Morupeko)
            {
                HandlerCommon.RewriteEventVar(args, EventVarLabel.FailCause, (int)MoveFailCause.AuraGuruma);
            }
        }

        private static void Handler_AuraGuruma_Waza(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != pokeID)
            {
                return;
            }
            PokeParam param = HandlerCommon.GetPokeParam(args, pokeID);
            if (param == null)
            {
                return;
            }
            // Only a Morupeko user can have its move type changed here; any other user keeps
            // whatever WazaType already holds.
            if (param.GetHenshinDevNo() != DevNo.Morupeko)
            {
                return;
            }
            // The type becomes Dark only when GetFormNo equals FormNo.SheimiSky; every other form
            // leaves WazaType as it was.
            if (param.GetFormNo() == FormNo.SheimiSky)
            {
                HandlerCommon.RewriteEventVar(args, EventVarLabel.WazaType, (int)PokeType.Dark);
            }
        }

        //============================================================
        //  ダークホール
        //============================================================
        private static EventHandlerTable[] ADD_DarkHole()
        {
            // A single hook, because this move only needs a user restriction and no other
            // behaviour.
            EventHandlerTable[] result = new EventHandlerTable[1];
            result[0] = new EventHandlerTable();
            result[0].EventId = EventID.WazaExecuteCheck3rd;
            result[0].Handler = Handler_DarkHole;
            return result;
        }

        private static void Handler_DarkHole(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != pokeID)
            {
                return;
            }
            PokeParam param = HandlerCommon.GetPokeParam(args, pokeID);
            if (param == null)
            {
                return;
            }
            // Same shape as the AuraGuruma check, with Daakurai as the only dev number allowed and
            // DarkVoidNonDarkrai as the fail cause written for anything else.
            if (param.GetHenshinDevNo() != DevNo.Daakurai)
            {
                HandlerCommon.RewriteEventVar(args, EventVarLabel.FailCause, (int)MoveFailCause.DarkVoidNonDarkrai);
            }
        }

        //============================================================
        //  トゥートカ
        //============================================================
        private static EventHandlerTable[] ADD_Tootika()
        {
            // Six hooks; five reuse the Handler_Mamoru_* handlers for sequence start, execute
            // check, execute failure, execution and turn-check begin, and only the MamoruSuccess
            // slot carries behaviour specific to this move.
            EventHandlerTable[] result = new EventHandlerTable[6];
            result[0] = new EventHandlerTable();
            result[0].EventId = EventID.WazaseqStart;
            result[0].Handler = Handler_Mamoru_StartSeq;
            result[1] = new EventHandlerTable();
            result[1].EventId = EventID.WazaExecuteCheck3rd;
            result[1].Handler = Handler_Mamoru_ExeCheck;
            result[2] = new EventHandlerTable();
            result[2].EventId = EventID.WazaExecuteFail;
            result[2].Handler = Handler_Mamoru_ExeFail;
            result[3] = new EventHandlerTable();
            result[3].EventId = EventID.UncategorizeWaza;
            result[3].Handler = Handler_Mamoru;
            result[4] = new EventHandlerTable();
            result[4].EventId = EventID.MamoruSuccess;
            result[4].Handler = Handler_Tootika_Success;
            result[5] = new EventHandlerTable();
            result[5].EventId = EventID.TurncheckBegin;
            result[5].Handler = Handler_Mamoru_Off;
            return result;
        }

        private static void Tootika_Success(EventHandlerArgs args, uint pokeID)
        {
            // Runs only when this unit is the defender and the incoming move's WazaTouchFlag is
            // nonzero; on MamoruSuccess against a move with a zero touch flag nothing is added.
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef) != pokeID || HandlerCommon.GetEventVar(args, EventVarLabel.WazaTouchFlag) == 0)
            {
                return;
            }
            AddSickDescription desc = new AddSickDescription();
            desc.SickID = WazaSick.Poison;
            // The continuation comes from MakeDefaultPokeSickCont for Poison, built from the
            // defender's own unit (pokeID), even though the sick lands on the attacker.
            desc.SickCont = HandlerCommon.GetBattleCalc(args).MakeDefaultPokeSickCont(PokeSick.Poison, HandlerCommon.GetUnitParam(args, pokeID));
            desc.SickCause = StatusCause.Barricade;
            desc.PokeID = (byte)pokeID;
            // TargetPokeID is the attacker read from the event, so the poison is applied to the
            // unit whose move was stopped, with the defender recorded as PokeID.
            desc.TargetPokeID = (byte)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk);
            HandlerCommon.AddSick(args, desc);
        }

        private static void Handler_Tootika_Success(EventHandlerArgs args, uint pokeID)
        {
            // Thin wrapper so the table entry has a handler while the logic stays in
            // Tootika_Success.
            Tootika_Success(args, pokeID);
        }

        //============================================================
        //  めざめるダンス
        //============================================================
        private static EventHandlerTable[] ADD_MezameruDance()
        {
            EventHandlerTable[] result = new EventHandlerTable[1];
            result[0] = new EventHandlerTable();
            result[0].EventId = EventID.WazaParam;
            result[0].Handler = Handler_MezameruDance_WazaParam;
            return result;
        }

        /// <summary>
        /// Rewrites the move type from the user's current type pair, so it follows any type change
        /// the unit has already undergone.
        /// </summary>
        private static void Handler_MezameruDance_WazaParam(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != pokeID)
            {
                return;
            }
            BattleUnit unit = HandlerCommon.GetUnitParam(args, pokeID);
            PokeTypePair type = unit.GetPokeType();
            // Type1 is preferred; only when it is Null does TypeEx take over, e.g. a pair whose
            // Type1 is Null and whose TypeEx is Grass gives a Grass move. If both are Null, Null
            // is written.
            PokeType resultType = type.Type1;
            if (resultType == PokeType.Null)
            {
                resultType = type.TypeEx;
            }
            HandlerCommon.RewriteEventVar(args, EventVarLabel.WazaType, (int)resultType);
        }

        //============================================================
        //  かふんだんご
        //============================================================
        private static EventHandlerTable[] ADD_Kahundango()
        {
            // Four hooks: a heal-block execute check, the damage-to-recovery check and fix, and an
            // affinity override for the attacker.
            EventHandlerTable[] result = new EventHandlerTable[4];
            result[0] = new EventHandlerTable();
            result[0].EventId = EventID.WazaExecuteCheck2nd;
            result[0].Handler = Handler_Kahundango_ExecuteCheck;
            result[1] = new EventHandlerTable();
            result[1].EventId = EventID.DmgToRecoverCheck;
            result[1].Handler = Handler_Kahundango_RecoverCheck;
            result[2] = new EventHandlerTable();
            result[2].EventId = EventID.DmgToRecoverFix;
            result[2].Handler = Handler_Kahundango_RecoverFix;
            result[3] = new EventHandlerTable();
            result[3].EventId = EventID.CheckAffinityOnlyAttacker;
            result[3].Handler = Handler_Kahundango_CheckAffinity;
            return result;
        }

        private static void Handler_Kahundango_ExecuteCheck(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != pokeID)
            {
                return;
            }
            // Without a target there is nothing to test against, so the check ends early.
            if (HandlerCommon.GetEventVar(args, EventVarLabel.TargetPokeCnt) == 0)
            {
                return;
            }
            uint targetID = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdTarget1);
            // Heal block only matters when the first target is a friend; against a non-friend the
            // move is not stopped here.
            if (HandlerCommon.IsFriendPokeID(args, pokeID, targetID) == false)
            {
                return;
            }
            BattleUnit unit = HandlerCommon.GetUnitParam(args, pokeID);
            // Checks HealBlock on the user (pokeID), not on the target, and writes the HealBlock
            // fail cause.
            if (unit.CheckSick(WazaSick.HealBlock))
            {
                HandlerCommon.RewriteEventVar(args, EventVarLabel.FailCause, (int)MoveFailCause.HealBlock);
            }
        }

        private static void Handler_Kahundango_RecoverCheck(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID)
            {
                return;
            }
            uint targetID = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef);
            // For a friend defender, tries to set UsagePossible to true and stores whether that
            // rewrite succeeded (1 or 0) in work slot 0, which RecoverFix reads later.
            if (HandlerCommon.IsFriendPokeID(args, pokeID, targetID))
            {
                bool result = HandlerCommon.RewriteEventVar(args, EventVarLabel.UsagePossible, true);
                HandlerCommon.SetWorkValue(args, 0, result ? 1 : 0);
            }
            // Passes 1 to Common_SetWazaEffectIndex when work slot 0 is nonzero and 0 otherwise;
            // the slot is read even when the defender is not a friend.
            byte value = (HandlerCommon.GetWorkValue(args, 0) != 0) ? (byte)1 : (byte)0;
            Common_SetWazaEffectIndex(args, value);
        }

        private static void Handler_Kahundango_RecoverFix(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID)
            {
                return;
            }
            // Work slot 0 is the hand-off from RecoverCheck; zero means no recovery was arranged,
            // so nothing is healed or said here.
            if (HandlerCommon.GetWorkValue(args, 0) == 0)
            {
                return;
            }
            uint targetID = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef);
            BattleUnit unit = HandlerCommon.GetUnitParam(args, targetID);
            // A defender already at full HP gets a message with its ID instead of a heal.
            if (!unit.IsHPFull())
            {
                const uint QUOT_KAHUNDANGO = 2;
                RecoverHPDescription desc = new RecoverHPDescription();
                desc.UserPokeID = (byte)pokeID;
                desc.TargetPokeID = (byte)targetID;
                // The heal amount is derived by QuotMaxHP from the defender's original max HP and
                // QUOT_KAHUNDANGO, then cast to ushort for the description.
                desc.RecoverHP = (ushort)BattleCalcHelpers.QuotMaxHP(unit.GetOriginalMaxHP(), QUOT_KAHUNDANGO);
                desc.SuccessMessage.Setup(BattleStringType.Set, 0);
                desc.SuccessMessage.AddArg((int)targetID);
                HandlerCommon.RecoverHP(args, desc);
            }
            else
            {
                FromEventMessageDescription desc = new FromEventMessageDescription();
                desc.PokeID = (byte)pokeID;
                desc.Message.Setup(BattleStringType.Set, 0);
                desc.Message.AddArg((int)targetID);
                HandlerCommon.Message(args, desc);
            }
        }

        private static void Handler_Kahundango_CheckAffinity(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID)
            {
                return;
            }
            uint targetID = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef);
            // Only a friend defender has its affinity replaced by the fixed value 7; against any
            // other defender the computed affinity stays.
            if (HandlerCommon.IsFriendPokeID(args, pokeID, targetID))
            {
                const int AFFINITY_KAHUNDANGO = 7;
                HandlerCommon.RewriteEventVar(args, EventVarLabel.WazaAffinity, AFFINITY_KAHUNDANGO);
            }
        }

        //============================================================
        //  コアパニッシャー
        //============================================================
        private static EventHandlerTable[] ADD_CorePunisher()
        {
            EventHandlerTable[] result = new EventHandlerTable[1];
            result[0] = new EventHandlerTable();
            // Hooked before damage reactions, so the check runs on the target after the hit lands.
            result[0].EventId = EventID.WazaDmgReactionPrev;
            result[0].Handler = Handler_CorePunisher_HitReal;
            return result;
        }

        private static void Handler_CorePunisher_HitReal(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID)
            {
                return;
            }
            uint targetID = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef);
            BattleUnit unit = HandlerCommon.GetUnitParam(args, targetID);
            // The target must have its ActionDone turn flag set and must not already have
            // GastroAcid; otherwise nothing is added.
            if (!unit.TURNFLAG_Get(TurnFlag.ActionDone) || unit.CheckSick(WazaSick.GastroAcid))
            {
                return;
            }
            AddSickDescription desc = new AddSickDescription();
            desc.PokeID = (byte)pokeID;
            desc.TargetPokeID = (byte)targetID;
            desc.SickID = WazaSick.GastroAcid;
            // MakePermanent gives a continuation with no turn count, recording pokeID as its
            // source.
            desc.SickCont = SickCont.MakePermanent(pokeID);
            // IsEffectiveToDeadPoke is raised only when the target's effective tokusei is
            // Tobidasunakami; every other target leaves the flag at its default.
            if (unit.GetEffectiveTokuseiNo() == TokuseiNo.Tobidasunakami)
            {
                desc.IsEffectiveToDeadPoke = true;
            }
            desc.SpecialMessage.Setup(BattleStringType.Set, 0);
            desc.SpecialMessage.AddArg((int)targetID);
            HandlerCommon.AddSick(args, desc);
        }

        //============================================================
        //  かげぬい
        //============================================================
        private static EventHandlerTable[] ADD_Kagenui()
        {
            EventHandlerTable[] result = new EventHandlerTable[1];
            result[0] = new EventHandlerTable();
            result[0].EventId = EventID.DamageprocEndHitReal;
            result[0].Handler = Handler_Kagenui_HitReal;
            return result;
        }

        private static void Handler_Kagenui_HitReal(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID)
            {
                return;
            }
            // Either flag being nonzero cancels the trap for all targets of this hit.
            if (HandlerCommon.GetEventVar(args, EventVarLabel.RinpunguardFlg) != 0 || HandlerCommon.GetEventVar(args, EventVarLabel.TikarazukuFlg) != 0)
            {
                return;
            }
            uint targetNum = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.TargetPokeCnt);
            // Each target is checked on its own, so one that is already Trapped or is Ghost-type
            // does not stop the others from being trapped.
            for (uint i = 0; i < targetNum; i++)
            {
                uint targetID = GetEventVarTarget(args, (int)i);
                BattleUnit unit = HandlerCommon.GetUnitParam(args, targetID);
                if (!unit.CheckSick(WazaSick.Trapped) && !unit.IsMatchType(PokeType.Ghost))
                {
                    AddSickDescription desc = new AddSickDescription();
                    desc.PokeID = (byte)pokeID;
                    desc.TargetPokeID = (byte)targetID;
                    desc.SickID = WazaSick.Trapped;
                    // MakePoke(pokeID, pokeID) ties the trap's continuation to the attacker.
                    desc.SickCont = SickCont.MakePoke(pokeID, pokeID);
                    desc.SpecialMessage.Setup(BattleStringType.Set, 0);
                    desc.SpecialMessage.AddArg((int)targetID);
                    HandlerCommon.AddSick(args, desc);
                }
            }
        }

        //============================================================
        //  くらいつく
        //============================================================
        private static EventHandlerTable[] ADD_Kuraituku()
        {
            EventHandlerTable[] result = new EventHandlerTable[1];
            result[0] = new EventHandlerTable();
            result[0].EventId = EventID.DamageprocEndHitReal;
            result[0].Handler = Handler_Kuraituku;
            return result;
        }

        /// <summary>
        /// Builds a trial Trapped sick from attack onto target and asks CanAddSick whether it may
        /// be added, without applying anything.
        /// </summary>
        private static bool KuraitukuCheck(EventHandlerArgs args, BattleUnit attack, BattleUnit target)
        {
            uint attackPokeID = attack.GetID();
            AddSickCheckFailDescription desc = new AddSickCheckFailDescription();
            desc.Attacker = attack;
            desc.Target = target;
            desc.Sick = WazaSick.Trapped;
            desc.SickCont = SickCont.MakePoke(attackPokeID, attackPokeID);
            return HandlerCommon.CanAddSick(args, desc);
        }

        private static void KuraitukuSet(EventHandlerArgs args, uint attackPokeID, uint targetPokeID)
        {
            AddSickDescription desc = new AddSickDescription();
            desc.PokeID = (byte)attackPokeID;
            desc.TargetPokeID = (byte)targetPokeID;
            desc.SickID = WazaSick.Trapped;
            desc.SickCont = SickCont.MakePoke(attackPokeID, attackPokeID);
            HandlerCommon.AddSick(args, desc);
        }

        private static void Handler_Kuraituku(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID)
            {
                return;
            }
            // Only the first target is used; this move traps a single pair of units.
            uint targetID = GetEventVarTarget(args, 0);
            BattleUnit target = HandlerCommon.GetUnitParam(args, targetID);
            BattleUnit attack = HandlerCommon.GetUnitParam(args, pokeID);
            // Ghost type on either side cancels both traps.
            if (attack.IsMatchType(PokeType.Ghost) || target.IsMatchType(PokeType.Ghost))
            {
                return;
            }
            // Both units must still exist after the damage step before any trap is attempted.
            if (HandlerCommon.IsExistPoke(args, pokeID) == false || HandlerCommon.IsExistPoke(args, targetID) == false)
            {
                return;
            }
            // Both directions are checked before either trap is set, so the traps are
            // all-or-nothing: if either side would fail, neither unit is trapped.
            if (!KuraitukuCheck(args, target, attack))
            {
                return;
            }
            if (!KuraitukuCheck(args, attack, target))
            {
                return;
            }
            // Passing targetID as the attacker traps the user with the target as source; the next
            // call traps the target with the user as source.
            KuraitukuSet(args, targetID, pokeID);
            KuraitukuSet(args, pokeID, targetID);
            FromEventMessageDescription desc = new FromEventMessageDescription();
            desc.PokeID = (byte)pokeID;
            // The closing message uses the Std string type with no arguments.
            desc.Message.Setup(BattleStringType.Std, 0);
            HandlerCommon.Message(args, desc);
        }

        //============================================================
        //  タコがため
        //============================================================
        private static EventHandlerTable[] ADD_TakoGatame()
        {
            EventHandlerTable[] result = new EventHandlerTable[2];
            result[0] = new EventHandlerTable();
            // No-effect check for Ghost targets, separate from the UncategorizeWaza handler that
            // adds the sicks.
            result[0].EventId = EventID.NoeffectCheckL2;
            result[0].Handler = Handler_TakoGatame_NoEffCheck;
            result[1] = new EventHandlerTable();
            result[1].EventId = EventID.UncategorizeWaza;
            result[1].Handler = Handler_TakoGatame;
            return result;
        }

        private static void Handler_TakoGatame_NoEffCheck(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID)
            {
                return;
            }
            uint targetID = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef);
            BattleUnit target = HandlerCommon.GetUnitParam(args, targetID);
            if (target.IsMatchType(PokeType.Ghost))
            {
                // Marks the move as having no effect on a Ghost-type defender.
                HandlerCommon.RewriteEventVar(args, EventVarLabel.WazaNoeffectFlag, true);
            }
        }

        private static void Handler_TakoGatame(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID)
            {
                return;
            }
            uint targetID = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdTarget1);
            BattleUnit target = HandlerCommon.GetUnitParam(args, targetID);
            // A target already Trapped or Octolocked, or Ghost-type, is skipped so neither sick is
            // stacked onto it again.
            if (target.CheckSick(WazaSick.Trapped) || target.CheckSick(WazaSick.Octolock) || target.IsMatchType(PokeType.Ghost))
            {
                return;
            }
            bool successLight = false;
            bool successHeavy = false;
            AddSickDescription descLight = new AddSickDescription();
            descLight.PokeID = (byte)pokeID;
            descLight.TargetPokeID = (byte)targetID;
            descLight.SickID = WazaSick.Trapped;
            descLight.SickCont = SickCont.MakePoke(pokeID, pokeID);
            // The two sicks are tried independently; Trapped failing does not prevent the Octolock
            // attempt, and only the Octolock description carries a special message.
            successLight = HandlerCommon.AddSick(args, descLight);
            AddSickDescription descHeavy = new AddSickDescription();
            descHeavy.PokeID = (byte)pokeID;
            descHeavy.TargetPokeID = (byte)targetID;
            descHeavy.SickID = WazaSick.Octolock;
            descHeavy.SickCont = SickCont.MakePoke(pokeID, pokeID);
            descHeavy.SpecialMessage.Setup(BattleStringType.Set, 0);
            descHeavy.SpecialMessage.AddArg((int)targetID);
            successHeavy = HandlerCommon.AddSick(args, descHeavy);
            // The move counts as used if at least one sick was added; if both fail, WazaSyouhiFlag
            // is left as it was.
            if (successLight || successHeavy)
            {
                HandlerCommon.RewriteEventVar(args, EventVarLabel.WazaSyouhiFlag, true);
            }
        }

        //============================================================
        //  じょうか
        //============================================================
        private static EventHandlerTable[] ADD_Zyouka()
        {
            EventHandlerTable[] result = new EventHandlerTable[1];
            result[0] = new EventHandlerTable();
            result[0].EventId = EventID.UncategorizeWaza;
            result[0].Handler = Handler_Zyouka;
            return result;
        }

        private static void Handler_Zyouka(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID)
            {
                return;
            }
            bool cure = false;
            // Each target is handled on its own, with one CureSickDescription per target and a
            // count of 1.
            uint targetNum = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.TargetPokeCnt);
            for (uint i = 0; i < targetNum; i++)
            {
                uint targetID = GetEventVarTarget(args, (int)i);
                BattleUnit unit = HandlerCommon.GetUnitParam(args, targetID);
                // GetPokeSick is cast to WazaSickExtended; a nonzero value means the target has a
                // sick to cure.
                WazaSickExtended sick = (WazaSickExtended)unit.GetPokeSick();
                if (sick != 0)
                {
                    CureSickDescription desc = new CureSickDescription();
                    desc.PokeID = (byte)pokeID;
                    desc.TargetPokeID[0] = (byte)targetID;
                    desc.TargetPokeCount = 1;
                    desc.Sick = sick;
                    HandlerCommon.CureSick(args, desc);
                    cure = true;
                }
            }
            // If no target was cured, the user is not healed and WazaSyouhiFlag stays unset.
            if (!cure)
            {
                return;
            }
            BattleUnit attack = HandlerCommon.GetUnitParam(args, pokeID);
            const uint QUOT_ZIYUWATO = 2;
            RecoverHPDescription desc2 = new RecoverHPDescription();
            desc2.UserPokeID = (byte)pokeID;
            desc2.TargetPokeID = (byte)pokeID;
            // The user's heal is derived by QuotMaxHP from its own original max HP and
            // QUOT_ZIYUWATO.
            desc2.RecoverHP = (ushort)BattleCalcHelpers.QuotMaxHP(attack.GetOriginalMaxHP(), QUOT_ZIYUWATO);
            desc2.IsSkipFailCheckSP = false;
            desc2.SuccessMessage.Setup(BattleStringType.Set, 0);
            desc2.SuccessMessage.AddArg((int)pokeID);
            HandlerCommon.RecoverHP(args, desc2);
            HandlerCommon.RewriteEventVar(args, EventVarLabel.WazaSyouhiFlag, true);
        }

        //============================================================
        //  ちからをすいとる
        //============================================================
        private static EventHandlerTable[] ADD_Tikarawosuitoru()
        {
            EventHandlerTable[] result = new EventHandlerTable[1];
            result[0] = new EventHandlerTable();
            result[0].EventId = EventID.UncategorizeWaza;
            result[0].Handler = Handler_Tikarawosuitoru;
            return result;
        }

        private static void Handler_Tikarawosuitoru(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID)
            {
                return;
            }
            uint targetID = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdTarget1);
            BattleUnit target = HandlerCommon.GetUnitParam(args, targetID);
            // If a one-stage Attack drop cannot apply to the target, the move ends without a drain
            // or a consumed flag.
            if (!target.IsRankEffectValid(ValueID.AttackRank, -1))
            {
                return;
            }
            // The Attack value is read before the rank drop is applied, so the drain uses the stat
            // as it was before the drop; e.g. a GetAttack of 150 drains 150.
            uint targetVolume = target.GetAttack();
            FromEventRankEffectDescription desc = new FromEventRankEffectDescription();
            desc.PokeID = (byte)pokeID;
            desc.TargetPokeCount = 1;
            desc.TargetPokeID[0] = (byte)targetID;
            desc.RankType = WazaRankEffect.Attack;
            desc.RankVolume = -1;
            desc.IsSpFailMessageDisplay = true;
            desc.ByWazaEffect = true;
            HandlerCommon.RankEffect(args, desc);
            uint recoverHP = targetVolume;
            // A zero Attack skips the drain, but the move is still marked as used below.
            if (0 < recoverHP)
            {
                FromEventDrainHPDescription desc2 = new FromEventDrainHPDescription();
                desc2.RecoverPokeID = (byte)pokeID;
                desc2.DamagedPokeID = (byte)targetID;
                desc2.RecoverHP = (ushort)recoverHP;
                desc2.IsSkipFailCheckSP = false;
                desc2.SuccessMessage.Setup(BattleStringType.Set, 0);
                desc2.SuccessMessage.AddArg((int)pokeID);
                HandlerCommon.DrainHP(args, desc2);
            }
            HandlerCommon.RewriteEventVar(args, EventVarLabel.WazaSyouhiFlag, true);
        }

        //============================================================
        //  とぎすます
        //============================================================
        private static EventHandlerTable[] ADD_Togisumasu()
        {
            EventHandlerTable[] result = new EventHandlerTable[1];
            result[0] = new EventHandlerTable();
            result[0].EventId = EventID.UncategorizeWaza;
            result[0].Handler = Handler_Togisumasu;
            return result;
        }

        private static void Handler_Togisumasu(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID)
            {
                return;
            }
            uint targetID = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdTarget1);
            AddSickDescription desc = new AddSickDescription();
            desc.PokeID = (byte)pokeID;
            desc.TargetPokeID = (byte)targetID;
            desc.SickID = WazaSick.FocusSharpness;
            // EFFECTIVE_COUNT_TOGISUMASU sets a two-count turn continuation, and Strong overwrite
            // mode lets a new application replace an existing one.
            const byte EFFECTIVE_COUNT_TOGISUMASU = 2;
            desc.SickCont = SickCont.MakeTurn(pokeID, EFFECTIVE_COUNT_TOGISUMASU);
            desc.OverWriteMode = SickOverwriteMode.Strong;
            desc.SpecialMessage.Setup(BattleStringType.Set, 0);
            desc.SpecialMessage.AddArg((int)targetID);
            bool success = HandlerCommon.AddSick(args, desc);
            // The move counts as used only when AddSick reports success.
            if (success)
            {
                HandlerCommon.RewriteEventVar(args, EventVarLabel.WazaSyouhiFlag, true);
            }
        }

        //============================================================
        //  スピードスワップ
        //============================================================
        private static EventHandlerTable[] ADD_SpeedSwap()
        {
            EventHandlerTable[] result = new EventHandlerTable[1];
            result[0] = new EventHandlerTable();
            result[0].EventId = EventID.UncategorizeWaza;
            result[0].Handler = Handler_SpeedSwap;
            return result;
        }

        private static void Handler_SpeedSwap(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID)
            {
                return;
            }
            uint targetID = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdTarget1);
            BattleUnit target = HandlerCommon.GetUnitParam(args, targetID);
            // Both base agilities are read before either is written, so the swap uses the original
            // values; e.g. user 80 and target 50 become user 50 and target 80.
            uint targetAgi = target.GetBaseAgility();
            BattleUnit unit = HandlerCommon.GetUnitParam(args, pokeID);
            uint unitAgi = unit.GetBaseAgility();
            {
                FromEventSetPowerDescription desc = new FromEventSetPowerDescription();
                desc.PokeID = (byte)targetID;
                desc.Agility = (ushort)unitAgi;
                desc.IsAgilityEnable = true;
                HandlerCommon.SetPower(args, desc);
            }
            {
                FromEventSetPowerDescription desc = new FromEventSetPowerDescription();
                desc.PokeID = (byte)pokeID;
                desc.Agility = (ushort)targetAgi;
                desc.IsAgilityEnable = true;
                HandlerCommon.SetPower(args, desc);
            }
            {
                FromEventMessageDescription desc = new FromEventMessageDescription();
                desc.PokeID = (byte)pokeID;
                desc.Message.Setup(BattleStringType.Set, 0);
                desc.Message.AddArg((int)pokeID);
                HandlerCommon.Message(args, desc);
            }
            // There is no failure path after the target is read, so the move is always marked as
            // used.
            HandlerCommon.RewriteEventVar(args, EventVarLabel.WazaSyouhiFlag, true);
        }

        //============================================================
        //  もえつきる
        //============================================================
        private static EventHandlerTable[] ADD_Moetukiru()
        {
            // Three hooks: a melt check and an execute check that both fail non-Fire users, and a
            // damage-end hook that removes the Fire type.
            EventHandlerTable[] result = new EventHandlerTable[3];
            result[0] = new EventHandlerTable();
            result[0].EventId = EventID.FailWazameltCheck;
            result[0].Handler = Handler_Moetukiru_WazaMeltCheck;
            result[1] = new EventHandlerTable();
            result[1].EventId = EventID.WazaExecuteCheck2nd;
            result[1].Handler = Handler_Moetukiru_ExeCheck;
            result[2] = new EventHandlerTable();
            result[2].EventId = EventID.DamageprocEnd;
            result[2].Handler = Handler_Moetukiru_DamageProcEnd;
            return result;
        }

        private static void Handler_Moetukiru_WazaMeltCheck(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID)
            {
                return;
            }
            BattleUnit unit = HandlerCommon.GetUnitParam(args, pokeID);
            if (!unit.IsMatchType(PokeType.Fire))
            {
                // The melt check fails through FailFlag, whereas the execute check below writes a
                // fail cause instead.
                HandlerCommon.RewriteEventVar(args, EventVarLabel.FailFlag, true);
            }
        }

        private static void Handler_Moetukiru_ExeCheck(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != pokeID)
            {
                return;
            }
            BattleUnit unit = HandlerCommon.GetUnitParam(args, pokeID);
            if (!unit.IsMatchType(PokeType.Fire))
            {
                // Non-Fire users get the WazaMelt fail cause at the second-stage execute check.
                HandlerCommon.RewriteEventVar(args, EventVarLabel.FailCause, (int)MoveFailCause.WazaMelt);
            }
        }

        private static void Handler_Moetukiru_DamageProcEnd(EventHandlerArgs args, uint pokeID)
        {
            uint attackPokeID = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk);
            if (attackPokeID != pokeID)
            {
                return;
            }
            BattleUnit attack = HandlerCommon.GetUnitParam(args, attackPokeID);
            PokeTypePair pokeType = attack.GetPokeType();
            // The current type pair and extra-type cause are captured before any change so the new
            // pair is derived from them.
            ExTypeCause exTypeCause = attack.GetExTypeCause();
            {
                // The MoeTsukiru continuous flag is set on the attacker before its type changes.
                FromEventSetContFlagDescription desc = new FromEventSetContFlagDescription();
                desc.PokeID = (byte)attackPokeID;
                desc.Flag = ContFlag.MoeTsukiru;
                HandlerCommon.SetContFlag(args, desc);
            }
            // Replace swaps Fire for Null in the type pair, leaving any other type in the pair as
            // it is.
            PokeTypePair nextPokeType = pokeType.Replace(PokeType.Fire, PokeType.Null);
            PokeType nextExType = nextPokeType.TypeEx;
            // The extra-type cause is kept only if an extra type remains; when TypeEx is Null the
            // cause is cleared to None.
            ExTypeCause nextExTypeCause = nextExType == PokeType.Null ? ExTypeCause.None : exTypeCause;
            {
                FromEventChangePokeTypeDescription desc = new FromEventChangePokeTypeDescription();
                desc.PokeID = (byte)attackPokeID;
                desc.NextType = nextPokeType;
                desc.ExTypeCause = nextExTypeCause;
                // The standard type-change message is turned off; the Set message below reports
                // the change instead.
                desc.IsStandardMessageDisable = true;
                HandlerCommon.ChangeType(args, desc);
            }
            {
                FromEventMessageDescription desc = new FromEventMessageDescription();
                desc.PokeID = (byte)pokeID;
                desc.Message.Setup(BattleStringType.Set, 0);
                desc.Message.AddArg((int)attackPokeID);
                HandlerCommon.Message(args, desc);
            }
        }

        //============================================================
        //  じだんだ
        //============================================================
        private static EventHandlerTable[] ADD_Zidanda()
        {
            EventHandlerTable[] result = new EventHandlerTable[1];
            result[0] = new EventHandlerTable();
            result[0].EventId = EventID.WazaPowerBase;
            result[0].Handler = Handler_Zidanda_Dmg;
            return result;
        }

        private static void Handler_Zidanda_Dmg(EventHandlerArgs args, uint pokeID)
        {
            uint unitID = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk);
            if (unitID != pokeID)
            {
                return;
            }
            // args.BattleEnv is cast to the concrete BattleEnv to reach its ActionRecorder.
            BattleEngine.BattleEnv.BattleEnv benv = (BattleEngine.BattleEnv.BattleEnv)args.BattleEnv;
            ActionRecorder rec = benv.GetActionRecorder();
            // Base power is multiplied by 2 only when the recorder has FailedMaster for this unit
            // at offset 1 and has no FailedGuardMove at the same offset; any other record leaves
            // the power unchanged.
            if (rec.CheckAction((byte)pokeID, 1, ActionRecorder.ActionId.FailedMaster) && !rec.CheckAction((byte)pokeID, 1, ActionRecorder.ActionId.FailedGuardMove))
            {
                HandlerCommon.MulWazaBasePower(args, 2);
            }
        }
    }
}
