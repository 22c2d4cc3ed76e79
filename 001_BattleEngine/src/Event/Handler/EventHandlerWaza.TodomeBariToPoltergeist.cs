/*
 * Attaches battle behaviour to individual moves: each ADD_ method returns a table that binds event
 * IDs to static handlers, and each handler reads the current event's variables through
 * HandlerCommon. Most handlers return early unless the event's attacker (or defender, for
 * protection reactions) is the unit that owns the handler. They then fill a description object and
 * pass it to a HandlerCommon action such as a rank effect, rank set, status, field effect, damage
 * or message. Several handlers set ChangeLaterWazaFlag to true only when that action reports
 * success. The protection moves share the Mamoru start, execute-check, fail and turn-off handlers
 * and add only their own setup and success reaction.
 */
using System;
using BattleEngine.Core.Types;
using BattleEngine.Field;
using BattleEngine.Daldedor.Status;
using BattleEngine.Daldedor.Unit;
using BattleEngine.Section;

namespace BattleEngine.Event.Handler
{
    public static partial class EventHandlerWaza
    {
        // ========== Waza Effect to Type Guard ==========
        private static bool Common_GuardUpByPokeType(EventHandlerArgs args, uint pokeID, PokeType pokeType)
        {
            // Stays false when no target has the given type or every RankEffect call fails. A
            // single successful raise among several targets is enough to return true.
            bool success = false;
            // With a target count of zero the loop does not run and the method returns false.
            uint targetCnt = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.TargetPokeCnt);
            for (uint i = 0; i < targetCnt; i++)
            {
                uint targetPokeID = GetEventVarTarget(args, (int)i);
                BattleUnit targetUnit = HandlerCommon.GetUnitParam(args, targetPokeID);
                if (targetUnit.IsMatchType(pokeType))
                {
                    // A new description is built for each matching target, so every rank change is
                    // requested for exactly one unit, with pokeID recorded as its source.
                    FromEventRankEffectDescription desc = new();
                    desc.PokeID = (byte)pokeID;
                    desc.TargetPokeCount = 1;
                    desc.TargetPokeID[0] = (byte)targetPokeID;
                    desc.RankType = WazaRankEffect.Defense;
                    // Raises Defense by one stage. Because IsSpFailMessageDisplay is set, a raise
                    // that cannot happen still goes through RankEffect's failure-message path
                    // rather than failing silently.
                    desc.RankVolume = 1;
                    desc.IsSpFailMessageDisplay = true;
                    desc.ByWazaEffect = true;
                    if (HandlerCommon.RankEffect(args, desc))
                        success = true;
                }
            }
            return success;
        }

        // とどめばり
        private static EventHandlerTable[] ADD_TodomeBari()
        {
            // Runs on DamageprocEndHitReal, after the hit's damage has been dealt, so the kill
            // count already reflects this hit.
            return [new() { EventId = EventID.DamageprocEndHitReal, Handler = Handler_TodomeBari }];
        }

        private static void Handler_TodomeBari(EventHandlerArgs args, uint pokeID)
        {
            // There is no attacker check here; the kill count for pokeID alone decides. Zero means
            // no knockout, so nothing happens.
            if (HandlerCommon.GetKillCount(args, pokeID) == 0)
                return;

            FromEventRankEffectDescription desc = new();
            desc.PokeID = (byte)pokeID;
            desc.TargetPokeCount = 1;
            // Source and target are both the user, so the three-stage Attack raise applies to
            // itself.
            desc.TargetPokeID[0] = (byte)pokeID;
            desc.RankType = WazaRankEffect.Attack;
            desc.RankVolume = 3;
            HandlerCommon.RankEffect(args, desc);
        }

        // ひっくりかえす
        private static EventHandlerTable[] ADD_Hikkurikaesu()
        {
            return [new() { EventId = EventID.UncategorizeWaza, Handler = Handler_Hikkurikaesu }];
        }

        private static void Handler_Hikkurikaesu(EventHandlerArgs args, uint pokeID)
        {
            // Only the handler of the unit using the move acts; other units' copies return.
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID)
                return;

            // Only the first target is read, so just that one unit has its stages inverted.
            uint targetPokeID = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdTarget1);
            BattleUnit targetUnit = HandlerCommon.GetUnitParam(args, targetPokeID);
            bool anyStageChanged = false;

            // Holds seven stage values. Index i reads ValueID 1+i, and indices 0 to 6 are later
            // written to Attack, Defence, SpAttack, SpDefence, Agility, HitRatio and AvoidRatio in
            // that order, so the two orderings must stay aligned.
            Span<int> rankVal = stackalloc int[7];
            for (int i = 0; i < 7; i++)
            {
                ValueID id = (ValueID)(1 + i);
                rankVal[i] = targetUnit.GetValue(id);
                // A stage already at neutral is left unchanged. anyStageChanged only becomes true when at
                // least one stage differs from 6, so a target with all stages neutral gets no rank
                // set, no message and no flag.
                if (rankVal[i] != 6)
                {
                    // Mirrors the stage around 6, which works out to 12 minus the value. Example:
                    // 8 gives 8-6=2, then -2, then 4; 3 gives -3, then 3, then 9.
                    rankVal[i] -= 6;
                    rankVal[i] *= -1;
                    rankVal[i] += 6;
                    anyStageChanged = true;
                }
            }
            if (anyStageChanged)
            {
                FromEventRankSetDescription desc = new();
                desc.PokeID = (byte)targetPokeID;
                // Each stored value is 12 minus a stage that was read, so for stages from 0 to 12
                // the byte casts stay within 0 to 12.
                desc.Attack = (byte)rankVal[0];
                desc.Defence = (byte)rankVal[1];
                desc.SpAttack = (byte)rankVal[2];
                desc.SpDefence = (byte)rankVal[3];
                desc.Agility = (byte)rankVal[4];
                desc.HitRatio = (byte)rankVal[5];
                desc.AvoidRatio = (byte)rankVal[6];
                // The critical rank is not part of the inversion. The target's current value is
                // copied into the description unchanged.
                desc.CriticalRank = targetUnit.GetCriticalRankPure();
                HandlerCommon.RankSet(args, desc);

                FromEventMessageDescription msg = new();
                msg.PokeID = (byte)pokeID;
                // The message speaker is the user, but its single argument is the target's ID.
                msg.Message.Setup(BattleStringType.Set, 0);
                msg.Message.AddArg((int)targetPokeID);
                HandlerCommon.Message(args, msg);

                // Reached only inside the anyStageChanged branch, so a target with all stages
                // neutral leaves the flag unset.
                HandlerCommon.RewriteEventVar(args, EventVarLabel.ChangeLaterWazaFlag, true);
            }
        }

        // ========== フライングプレス ==========
        // フライングプレス
        private static EventHandlerTable[] ADD_FlyingPress()
        {
            // Both affinity events use the same handler, so the type override applies to full
            // matchups and to attacker-only checks. The hit-check and damage-proc steps reuse the
            // Fumituke handlers.
            return
            [
                new() { EventId = EventID.CheckAffinity, Handler = Handler_FlyingPress },
                new() { EventId = EventID.CheckAffinityOnlyAttacker, Handler = Handler_FlyingPress },
                new() { EventId = EventID.CalcHitCancel, Handler = Handler_Fumituke_HitCheckSkip },
                new() { EventId = EventID.WazaDmgProc3, Handler = Handler_Fumituke_DamageProc },
            ];
        }

        private static void Handler_FlyingPress(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) == pokeID)
            {
                // While the user is the attacker, the type used for the affinity check is replaced
                // with Flying, so effectiveness is computed as if the move were that type.
                HandlerCommon.RewriteEventVar(args, EventVarLabel.PokeType, (int)PokeType.Flying);
            }
        }

        // ========== ふりーずドライ ==========
        // ふりーずドライ
        private static EventHandlerTable[] ADD_FreezDry()
        {
            return
            [
                new() { EventId = EventID.CheckAffinity, Handler = Handler_FreezDry },
                new() { EventId = EventID.CheckAffinityOnlyAttacker, Handler = Handler_FreezDry },
            ];
        }

        private static void Handler_FreezDry(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID)
                return;

            // The rewrite happens only when the type being checked is Water, and only for the
            // user's own attack.
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeType) != (int)PokeType.Water)
                return;

            // The computed affinity is overwritten with the fixed value 8, replacing whatever the
            // matchup produced.
            HandlerCommon.RewriteEventVar(args, EventVarLabel.Affinity, 8);
        }

        // ========== そうでん ==========
        // そうでん
        private static EventHandlerTable[] ADD_Souden()
        {
            return [new() { EventId = EventID.UncategorizeWaza, Handler = Handler_Souden }];
        }

        private static void Handler_Souden(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID)
                return;

            uint targetPokeID = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdTarget1);

            BattleUnit targetUnit = HandlerCommon.GetUnitParam(args, targetPokeID);
            // If the target has already acted this turn, the handler returns without adding the
            // status and without setting ChangeLaterWazaFlag.
            if (targetUnit.TURNFLAG_Get(TurnFlag.ActionDone))
                return;

            AddSickDescription desc = new();
            desc.PokeID = (byte)pokeID;
            desc.TargetPokeID = (byte)targetPokeID;
            desc.SickID = WazaSick.ForceType;
            // Adds a ForceType status that lasts one turn and carries Electric as its parameter,
            // with the user recorded as its source.
            desc.SickCont = SickCont.MakeTurnParam(pokeID, 1, (byte)PokeType.Electric);
            desc.SpecialMessage.Setup(BattleStringType.Set, 0);
            desc.SpecialMessage.AddArg((int)targetPokeID);

            bool success = HandlerCommon.AddSick(args, desc);
            // The flag depends on AddSick's result, so a rejected status leaves the move counted
            // as having no effect.
            if (success)
                HandlerCommon.RewriteEventVar(args, EventVarLabel.ChangeLaterWazaFlag, true);
        }

        // ========== フィールド効果系 ==========
        // 共通
        private static void Handler_Common_GroundSet(EventHandlerArgs args, uint pokeID, BattleGround ground)
        {
            // Shared by the four field handlers below; only the user's own event proceeds.
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID)
                return;

            // If the requested ground is already active, the method returns before AddFieldEffect
            // is called, so the flag stays unset.
            if (HandlerCommon.GetGround(args) == ground)
                return;

            FieldEffectAddDescription desc = new();
            desc.PokeID = (byte)pokeID;
            desc.Effect = FieldEffectType.Ground;
            desc.Ground = ground;
            // The new ground lasts five turns, with the user recorded as its source.
            desc.Cont = SickCont.MakeTurn(pokeID, 5);

            bool success = HandlerCommon.AddFieldEffect(args, desc);
            if (success)
                HandlerCommon.RewriteEventVar(args, EventVarLabel.ChangeLaterWazaFlag, true);
        }

        // グラスフィールド
        private static EventHandlerTable[] ADD_GrassField()
        {
            return [new() { EventId = EventID.FieldEffectCall, Handler = Handler_GrassField }];
        }

        private static void Handler_GrassField(EventHandlerArgs args, uint pokeID)
        {
            // The four field handlers differ only in the BattleGround value passed to the shared
            // method.
            Handler_Common_GroundSet(args, pokeID, BattleGround.Grassy);
        }

        // ミストフィールド
        private static EventHandlerTable[] ADD_MistField()
        {
            return [new() { EventId = EventID.FieldEffectCall, Handler = Handler_MistField }];
        }

        private static void Handler_MistField(EventHandlerArgs args, uint pokeID)
        {
            Handler_Common_GroundSet(args, pokeID, BattleGround.Misty);
        }

        // エレキフィールド
        private static EventHandlerTable[] ADD_ElecField()
        {
            return [new() { EventId = EventID.FieldEffectCall, Handler = Handler_ElecField }];
        }

        private static void Handler_ElecField(EventHandlerArgs args, uint pokeID)
        {
            Handler_Common_GroundSet(args, pokeID, BattleGround.Electric);
        }

        // サイコフィールド
        private static EventHandlerTable[] ADD_PhychoField()
        {
            return [new() { EventId = EventID.FieldEffectCall, Handler = Handler_PhychoField }];
        }

        private static void Handler_PhychoField(EventHandlerArgs args, uint pokeID)
        {
            Handler_Common_GroundSet(args, pokeID, BattleGround.Psychic);
        }

        // ジオコントロール
        private static EventHandlerTable[] ADD_GeoControl()
        {
            // This move's only registration is TameStart, so its only effect here is a message
            // when the charge begins.
            return [new() { EventId = EventID.TameStart, Handler = Handler_GeoControl_TameStart }];
        }

        private static void Handler_GeoControl_TameStart(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID)
                return;

            FromEventMessageDescription desc = new();
            desc.PokeID = (byte)pokeID;
            desc.Message.Setup(BattleStringType.Set, 0);
            // The user's ID is both the message speaker and its only argument.
            desc.Message.AddArg((int)pokeID);
            HandlerCommon.Message(args, desc);
        }

        // こごえるはどう
        private static EventHandlerTable[] ADD_KogoeruHadou()
        {
            return [new() { EventId = EventID.DamageprocEndHitReal, Handler = Handler_KogoeruHadou }];
        }

        private static void Handler_KogoeruHadou(EventHandlerArgs args, uint pokeID)
        {
        }

        // ねらいパンチ
        private static EventHandlerTable[] ADD_NeraiPunch()
        {
            return [new() { EventId = EventID.TemptTarget, Handler = Handler_NeraiPunch }];
        }

        private static void Handler_NeraiPunch(EventHandlerArgs args, uint pokeID)
        {
        }

        // キングシールド
        private static EventHandlerTable[] ADD_KingShield()
        {
            // Reuses the shared Mamoru start, execute-check, fail and turn-off handlers. It adds
            // its own UncategorizeWaza setup and a MamoruSuccess reaction.
            return
            [
                new() { EventId = EventID.WazaseqStart, Handler = Handler_Mamoru_StartSeq },
                new() { EventId = EventID.WazaExecuteCheck3rd, Handler = Handler_Mamoru_ExeCheck },
                new() { EventId = EventID.WazaExecuteFail, Handler = Handler_Mamoru_ExeFail },
                new() { EventId = EventID.UncategorizeWaza, Handler = Handler_KingShield },
                new() { EventId = EventID.MamoruSuccess, Handler = Handler_KingShield_Success },
                new() { EventId = EventID.TurncheckBegin, Handler = Handler_Mamoru_Off },
            ];
        }

        private static void Handler_KingShield(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID)
                return;

            // Applies the common protection first and then sets MamoruOnlyDamageWaza as a turn
            // flag. This pairs the shared protect state with the flag that distinguishes this
            // variant.
            Handler_Mamoru_Core(args, pokeID);

            FromEventSetTurnFlagDescription desc = new();
            desc.PokeID = (byte)pokeID;
            desc.Flag = TurnFlag.MamoruOnlyDamageWaza;
            HandlerCommon.SetTurnFlag(args, desc);

            // After the turn flag is set, work value 6 is set to 1, and then ChangeLaterWazaFlag
            // is set to true unconditionally.
            HandlerCommon.SetWorkValue(args, 6, 1);
            HandlerCommon.RewriteEventVar(args, EventVarLabel.ChangeLaterWazaFlag, true);
        }

        private static void KingShield_Success(EventHandlerArgs args, uint pokeID)
        {
            // Reacts only when this unit is the defender and the blocked move has its touch flag
            // set. A non-contact move, or any other defender, leaves the attacker untouched.
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef) != pokeID
                || HandlerCommon.GetEventVar(args, EventVarLabel.WazaTouchFlag) == 0)
                return;

            FromEventRankEffectDescription desc = new();
            desc.PokeID = (byte)pokeID;
            desc.TargetPokeCount = 1;
            // The drop targets the attacker, read from PokeIdAtk, rather than the protecting unit.
            desc.TargetPokeID[0] = (byte)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk);
            desc.RankType = WazaRankEffect.Attack;
            desc.RankVolume = -1;
            desc.Cause = RankEffectCause.KingsShield;
            // IsMigawariThrew is set to true, and with IsSpFailMessageDisplay a drop that cannot
            // happen takes RankEffect's failure-message path.
            desc.IsMigawariThrew = true;
            desc.IsSpFailMessageDisplay = true;
            desc.ByWazaEffect = true;
            HandlerCommon.RankEffect(args, desc);
        }

        private static void Handler_KingShield_Success(EventHandlerArgs args, uint pokeID)
        {
            KingShield_Success(args, pokeID);
        }

        // ブロッキング
        private static EventHandlerTable[] ADD_Blocking()
        {
            // Identical to KingShield's table except for the success reaction. It also reuses
            // Handler_KingShield for setup, so it sets the same MamoruOnlyDamageWaza flag and work
            // value.
            return
            [
                new() { EventId = EventID.WazaseqStart, Handler = Handler_Mamoru_StartSeq },
                new() { EventId = EventID.WazaExecuteCheck3rd, Handler = Handler_Mamoru_ExeCheck },
                new() { EventId = EventID.WazaExecuteFail, Handler = Handler_Mamoru_ExeFail },
                new() { EventId = EventID.UncategorizeWaza, Handler = Handler_KingShield },
                new() { EventId = EventID.MamoruSuccess, Handler = Handler_Blocking_Success },
                new() { EventId = EventID.TurncheckBegin, Handler = Handler_Mamoru_Off },
            ];
        }

        private static void Blocking_Success(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef) != pokeID
                || HandlerCommon.GetEventVar(args, EventVarLabel.WazaTouchFlag) == 0)
                return;

            FromEventRankEffectDescription desc = new();
            desc.PokeID = (byte)pokeID;
            desc.TargetPokeCount = 1;
            desc.TargetPokeID[0] = (byte)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk);
            desc.RankType = WazaRankEffect.Defense;
            // Lowers the attacker's Defense by two stages. The Cause value is the same one
            // KingShield uses.
            desc.RankVolume = -2;
            desc.Cause = RankEffectCause.KingsShield;
            desc.IsMigawariThrew = true;
            desc.IsSpFailMessageDisplay = true;
            desc.ByWazaEffect = true;
            HandlerCommon.RankEffect(args, desc);
        }

        private static void Handler_Blocking_Success(EventHandlerArgs args, uint pokeID)
        {
            Blocking_Success(args, pokeID);
        }

        // HappyTime
        // ハッピータイム
        private static EventHandlerTable[] ADD_HappyTime()
        {
            // Registered on the no-target variant of the uncategorized-move event.
            return [new() { EventId = EventID.UncategorizeWazaNoTarget, Handler = Handler_HappyTime }];
        }

        private static void Handler_HappyTime(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID)
                return;

            // Requests the money double-up with cause Extra and then shows a standard message with
            // no arguments. The flag is set without checking either call.
            HandlerCommon.SetMoneyDoubleUp(args, pokeID, MoneyDoubleUpCause.Extra);
            FromEventMessageDescription desc = new();
            desc.PokeID = (byte)pokeID;
            desc.Message.Setup(BattleStringType.Std, 0);
            HandlerCommon.Message(args, desc);

            HandlerCommon.RewriteEventVar(args, EventVarLabel.ChangeLaterWazaFlag, true);
        }

        // ZibaSousa
        // じばそうさ
        private static EventHandlerTable[] ADD_ZibaSousa()
        {
            // Runs while the rank-effect value is computed and can zero it before it is applied.
            return [new() { EventId = EventID.GetRankeffValue, Handler = Handler_ZibaSousa }];
        }

        private static void Handler_ZibaSousa(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID)
                return;

            uint targetPokeID = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef);
            BattleUnit targetUnit = HandlerCommon.GetUnitParam(args, targetPokeID);
            TokuseiNo targetTokusei = targetUnit.GetEffectiveTokuseiNo();
            // When the target's effective ability is neither Purasu nor Mainasu, RankHosyou is
            // rewritten to 0. For those two abilities the value is left as computed.
            if (targetTokusei != TokuseiNo.Purasu && targetTokusei != TokuseiNo.Mainasu)
            {
                HandlerCommon.RewriteEventVar(args, EventVarLabel.GetRankeffValue_RankHosyou, 0);
            }
        }

        // Coaching
        // コーチング
        private static EventHandlerTable[] ADD_Coaching()
        {
            return
            [
                new() { EventId = EventID.GetRankeffValue, Handler = Handler_Coaching },
                new() { EventId = EventID.CheckPokeHide, Handler = Handler_Coaching_CheckHide },
            ];
        }

        private static void Handler_Coaching(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID)
                return;

            uint targetPokeID = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef);
            // Zeroes RankHosyou only when the unit being evaluated is the user itself, so every
            // other target keeps its computed value.
            if (pokeID == targetPokeID)
                HandlerCommon.RewriteEventVar(args, EventVarLabel.GetRankeffValue_RankHosyou, 0);
        }

        private static void Handler_Coaching_CheckHide(EventHandlerArgs args, uint pokeID)
        {
            // For the user's own events, CheckPokeHide_IgnoreHide is forced to false.
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) == pokeID)
                HandlerCommon.RewriteEventVar(args, EventVarLabel.CheckPokeHide_IgnoreHide, false);
        }

        // BenomTrap
        // ベノムトラップ
        private static EventHandlerTable[] ADD_BenomTrap()
        {
            return [new() { EventId = EventID.GetRankeffValue, Handler = Handler_BenomTrap }];
        }

        private static void Handler_BenomTrap(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID)
                return;

            uint targetPokeID = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef);
            BattleUnit targetUnit = HandlerCommon.GetUnitParam(args, targetPokeID);
            // Targets that do not have Poison get RankHosyou rewritten to 0. Poisoned targets keep
            // the computed value.
            if (!targetUnit.CheckSick(WazaSick.Poison))
                HandlerCommon.RewriteEventVar(args, EventVarLabel.GetRankeffValue_RankHosyou, 0);
        }

        // PlasmaFist
        // プラズマフィスト
        private static EventHandlerTable[] ADD_PlasmaFist()
        {
            // Uses the DamageprocEndHitL1 stage, not the DamageprocEndHitReal stage used by the
            // other after-hit handlers here.
            return [new() { EventId = EventID.DamageprocEndHitL1, Handler = Handler_PlasmaFist }];
        }

        private static void Handler_PlasmaFist(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID)
                return;

            FieldEffectAddDescription desc = new();
            desc.PokeID = (byte)pokeID;
            desc.Effect = FieldEffectType.PlasmaShower;
            // A one-turn PlasmaShower effect. The result of AddFieldEffect is not checked, and
            // ChangeLaterWazaFlag is never touched.
            desc.Cont = SickCont.MakeTurn(pokeID, 1);
            desc.SuccessMessage.Setup(BattleStringType.Std, 0);
            HandlerCommon.AddFieldEffect(args, desc);
        }

        // FairyLock
        // フェアリーロック
        private static EventHandlerTable[] ADD_FairyLock()
        {
            return [new() { EventId = EventID.FieldEffectCall, Handler = Handler_FairyLock }];
        }

        private static void Handler_FairyLock(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID)
                return;

            FieldEffectAddDescription desc = new();
            desc.PokeID = (byte)pokeID;
            desc.Effect = FieldEffectType.FairyLock;
            // The effect lasts two turns with the user as its source. The flag is set only if
            // adding the effect succeeds.
            desc.Cont = SickCont.MakeTurn(pokeID, 2);
            desc.SuccessMessage.Setup(BattleStringType.Std, 0);

            bool success = HandlerCommon.AddFieldEffect(args, desc);
            if (success)
                HandlerCommon.RewriteEventVar(args, EventVarLabel.ChangeLaterWazaFlag, true);
        }

        // Funjin
        // ふんじん
        private static EventHandlerTable[] ADD_Funjin()
        {
            return [new() { EventId = EventID.UncategorizeWaza, Handler = Handler_Funjin }];
        }

        private static void Handler_Funjin(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID)
                return;

            bool success = false;
            // Each target gets its own one-turn PowderEffect status. The flag is set if at least
            // one of them succeeds, so a mix of failures and successes still counts as success.
            uint targetCnt = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.TargetPokeCnt);
            for (uint i = 0; i < targetCnt; i++)
            {
                uint targetPokeID = GetEventVarTarget(args, (int)i);
                AddSickDescription desc = new();
                desc.PokeID = (byte)pokeID;
                desc.TargetPokeID = (byte)targetPokeID;
                desc.SickID = WazaSick.PowderEffect;
                desc.SickCont = SickCont.MakeTurn(pokeID, 1);
                desc.SpecialMessage.Setup(BattleStringType.Set, 0);
                desc.SpecialMessage.AddArg((int)targetPokeID);

                if (HandlerCommon.AddSick(args, desc))
                    success = true;
            }
            if (success)
                HandlerCommon.RewriteEventVar(args, EventVarLabel.ChangeLaterWazaFlag, true);
        }

        // TrickGuard
        // トリックガード
        private static EventHandlerTable[] ADD_TrickGuard()
        {
            return
            [
                new() { EventId = EventID.WazaExecuteCheck3rd, Handler = Handler_WideGuard_ExeCheck },
                new() { EventId = EventID.UncategorizeWazaNoTarget, Handler = Handler_TrickGuard },
            ];
        }

        private static void Handler_TrickGuard(EventHandlerArgs args, uint pokeID)
        {
            // There is no attacker check before this. The effect goes on the user's side as
            // CraftyShield for one turn, through Common_SideEffectStdMsg with 0 as its last
            // argument.
            SickCont cont = SickCont.MakeTurn(pokeID, 1);
            BattleSide side = HandlerCommon.PokeIDtoSide(args, pokeID);
            bool success = Common_SideEffectStdMsg(
                args, pokeID, side,
                BtlSideEffect.CraftyShield, cont, 0);

            if (success)
                HandlerCommon.RewriteEventVar(args, EventVarLabel.ChangeLaterWazaFlag, true);
        }

        // Needle Guard
        // ニードルガード
        private static EventHandlerTable[] ADD_NeedleGuard()
        {
            return
            [
                new() { EventId = EventID.WazaseqStart, Handler = Handler_Mamoru_StartSeq },
                new() { EventId = EventID.WazaExecuteCheck3rd, Handler = Handler_Mamoru_ExeCheck },
                new() { EventId = EventID.WazaExecuteFail, Handler = Handler_Mamoru_ExeFail },
                new() { EventId = EventID.UncategorizeWaza, Handler = Handler_Mamoru },
                new() { EventId = EventID.MamoruSuccess, Handler = Handler_NeedleGuard_Success },
                new() { EventId = EventID.TurncheckBegin, Handler = Handler_Mamoru_Off },
            ];
        }

        private static void NeedleGuard_Success(EventHandlerArgs args, uint pokeID)
        {
            // The same defender-and-contact gate as the other protection reactions.
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef) != pokeID
                || HandlerCommon.GetEventVar(args, EventVarLabel.WazaTouchFlag) == 0)
                return;

            uint targetPokeID = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk);
            BattleUnit targetUnit = HandlerCommon.GetUnitParam(args, targetPokeID);

            FromEventDamageDescription desc = new();
            desc.PokeID = (byte)pokeID;
            desc.TargetPokeID = (byte)targetPokeID;
            // Damage is computed by QuotMaxHP from the attacker's original max HP with divisor 8
            // and then cast to ushort.
            desc.Damage = (ushort)BattleCalcHelpers.QuotMaxHP(targetUnit.GetOriginalMaxHP(), 8);
            desc.DamageCause = DamageCause.NeedleGuard;
            desc.DamageCausePokeID = (byte)pokeID;
            // DisableDeadProcess is set to true and CanHidePokeAvoid to false, so a hidden
            // attacker cannot avoid the damage through that flag.
            desc.DisableDeadProcess = true;
            desc.CanHidePokeAvoid = false;
            desc.SuccessMessage.Setup(BattleStringType.Set, 0);
            desc.SuccessMessage.AddArg((int)targetPokeID);
            HandlerCommon.Damage(args, desc);
        }

        private static void Handler_NeedleGuard_Success(EventHandlerArgs args, uint pokeID)
        {
            NeedleGuard_Success(args, pokeID);
        }

        // SouthernWave
        private static EventHandlerTable[] ADD_SouthernWave()
        {
            return [new() { EventId = EventID.DamageprocEndHitReal, Handler = Handler_SouthernWave }];
        }

        private static void Handler_SouthernWave(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID)
                return;

            // Every target that is not already Trapped is given a new Trapped status. Targets that
            // already have it are skipped, so an existing trap is not overwritten.
            uint targetCnt = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.TargetPokeCnt);
            for (uint i = 0; i < targetCnt; i++)
            {
                uint targetPokeID = GetEventVarTarget(args, (int)i);
                BattleUnit targetUnit = HandlerCommon.GetUnitParam(args, targetPokeID);
                if (!targetUnit.CheckSick(WazaSick.Trapped))
                {
                    AddSickDescription desc = new();
                    desc.PokeID = (byte)pokeID;
                    desc.TargetPokeID = (byte)targetPokeID;
                    desc.SickID = WazaSick.Trapped;
                    // MakePoke(pokeID, pokeID) ties the trap's duration to the user.
                    desc.SickCont = SickCont.MakePoke(pokeID, pokeID);
                    desc.SpecialMessage.Setup(BattleStringType.Set, 0);
                    desc.SpecialMessage.AddArg((int)targetPokeID);
                    // AddSick's result is ignored, and this move never sets ChangeLaterWazaFlag.
                    HandlerCommon.AddSick(args, desc);
                }
            }
        }

        // いじげんラッシュ
        private static EventHandlerTable[] ADD_IjigenRush()
        {
            // Reuses the Feint handlers for breaking protection and for the side-guard no-effect
            // bracket. After damage is determined it calls Common_FeintProc with its own value.
            return
            [
                new() { EventId = EventID.WazaExecuteCheck3rd, Handler = Handler_IjigenRush },
                new() { EventId = EventID.CheckMamoruBreak, Handler = Handler_Feint_MamoruBreak },
                new() { EventId = EventID.NoeffectCheckSideeffGuardBegin, Handler = Handler_Feint_NoEffCheckBegin },
                new() { EventId = EventID.NoeffectCheckSideeffGuardEnd, Handler = Handler_Feint_NoEffCheckEnd },
                new() { EventId = EventID.WazaDmgDetermine, Handler = Handler_IjigenRush_AfterDamage },
            ];
        }

        private static void Handler_IjigenRush(EventHandlerArgs args, uint pokeID)
        {
            // Compares PokeId, not PokeIdAtk, with the owning unit.
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != pokeID)
                return;

            PokeParam? pp = HandlerCommon.GetPokeParam(args, pokeID);
            // If no PokeParam is returned, WAZA_NO is left as it is.
            if (pp is null)
                return;

            // WAZA_NO is rewritten to 30 when the transformed species number is not Huupa. When it
            // is Huupa, it is rewritten to 29 unless the form is SheimiSky, which is the only case
            // left unchanged.
            if (pp.GetHenshinDevNo() != DevNo.Huupa)
                HandlerCommon.RewriteEventVar(args, EventVarLabel.WAZA_NO, 30);
            else
            {
                if (pp.GetFormNo() != FormNo.SheimiSky)
                    HandlerCommon.RewriteEventVar(args, EventVarLabel.WAZA_NO, 29);
            }
        }

        private static void Handler_IjigenRush_AfterDamage(EventHandlerArgs args, uint pokeID)
        {
            // The only difference from the shared Feint processing is the value 731 passed in.
            Common_Feint_Proc(args, pokeID, 731);
        }

        // ========== Poltergeist ==========
        // ポルターガイスト
        private static EventHandlerTable[] ADD_Poltergeist()
        {
            return
            [
                new() { EventId = EventID.WazaExecuteCheck3rd, Handler = Handler_Poltergeist_Check },
                new() { EventId = EventID.DamageprocStart, Handler = Handler_Poltergeist_Damage },
            ];
        }

        private static void Handler_Poltergeist_Check(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != pokeID)
                return;

            // With no targets the check returns early, so WAZA_NO is not rewritten.
            if (HandlerCommon.GetEventVar(args, EventVarLabel.TargetPokeCnt) == 0)
                return;

            uint targetPokeID = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdTarget1);
            BattleUnit targetUnit = HandlerCommon.GetUnitParam(args, targetPokeID);
            // Only the first target is checked. If its item is 0, WAZA_NO is rewritten to 36; any
            // other item leaves the move unchanged.
            if (targetUnit.GetItem() == 0)
                HandlerCommon.RewriteEventVar(args, EventVarLabel.WAZA_NO, 36);
        }
    }
}
