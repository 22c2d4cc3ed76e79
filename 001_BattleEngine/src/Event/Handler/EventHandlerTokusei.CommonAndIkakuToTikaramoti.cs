/*
 * Ability event handlers: shared helper routines plus, for several abilities, a table of events
 * and the handlers that run on them. Each handler is called with the event's arguments and the ID
 * of the unit that owns the ability. It first checks that this unit holds the right role in the
 * current event (subject, attacker or defender) and returns early if not. It then either rewrites
 * event variables to change the result or issues commands through HandlerCommon, such as messages,
 * adding or curing status, weather change, HP recovery, rank effects and form change. Work slots 0
 * and 1 carry flags and serials from one event's handler to a later one, so those handler pairs
 * must run in that order.
 */
using System;
using BattleEngine.Daldedor.Unit;
using BattleEngine.Core.Types;
using BattleEngine.Section;
using BattleEngine.Rule;
using BattleEngine.Core;
using BattleEngine.Daldedor.Status;
using BattleEngine.Core.Math;

namespace BattleEngine.Event.Handler
{
    public static partial class EventHandlerTokusei
    {
        /// <summary>
        /// True when the event's attacker variable equals pokeId; the uint ID is cast to int to
        /// match the integer event variable.
        /// </summary>
        private static bool IsPOKEID_ATK(EventHandlerArgs args, uint pokeId)
            => HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) == (int)pokeId;

        /// <summary>
        /// Same test as IsPOKEID_ATK, against the defender variable.
        /// </summary>
        private static bool IsPOKEID_DEF(EventHandlerArgs args, uint pokeId)
            => HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef) == (int)pokeId;

        private static uint GetPOKEID_ATK(EventHandlerArgs args)
            => (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk);

        /// <summary>
        /// Any nonzero substitute flag counts as set.
        /// </summary>
        private static bool GetMIGAWARI_FLAG(EventHandlerArgs args)
            => HandlerCommon.GetEventVar(args, EventVarLabel.MigawariFlag) != 0;

        /// <summary>
        /// Same test against the event's main subject ID rather than attacker or defender.
        /// </summary>
        private static bool IsPOKEID(EventHandlerArgs args, uint pokeId)
            => HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) == (int)pokeId;

        /// <summary>
        /// Check phase of a stat-drop guard: sets Temp0 to block the change and records in work
        /// slot 0 whether that rewrite succeeded, so that Common_RankDownGuard_Fixed, run later,
        /// knows whether to show the message. Example: rankType Attack, another unit's effect with
        /// Volume -1 on pokeID sets the flag; Volume +1, or a drop pokeID causes to itself, leaves
        /// everything unchanged.
        /// </summary>
        private static void Common_RankDownGuard_Check(EventHandlerArgs args, uint pokeID, WazaRankEffect rankType)
        {
            // Only changes aimed at this unit are guarded.
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != (int)pokeID) return;
            // Drops the unit causes itself are let through.
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) == (int)pokeID) return;

            // A status type of 8 is never guarded, whatever rankType is.
            if ((byte)HandlerCommon.GetEventVar(args, EventVarLabel.StatusType) == 8) return;

            // AllStats matches every stat type; any other rankType must equal the event's stat
            // type exactly.
            if (rankType != WazaRankEffect.AllStats
                && HandlerCommon.GetEventVar(args, EventVarLabel.StatusType) != (byte)rankType) return;

            // Zero or positive volumes are not drops, so nothing is blocked.
            if (HandlerCommon.GetEventVar(args, EventVarLabel.Volume) >= 0) return;

            bool rewrote = HandlerCommon.RewriteEventVar(args, EventVarLabel.Temp0, true);
            // Slot 0 stores 1 only if the Temp0 rewrite took effect, so the message phase stays
            // silent when another handler already decided the result.
            HandlerCommon.SetWorkValue(args, 0, rewrote ? 1 : 0);
        }

        /// <summary>
        /// Message phase of the stat-drop guard: consumes the flag from work slot 0 and shows the
        /// failure message at most once per move. Work slot 1 holds the serial of the move that
        /// last produced the message. The window shows the ability of tokuseiWindowPokeID, which
        /// need not be pokeID, while the message argument is pokeID.
        /// </summary>
        private static void Common_RankDownGuard_Fixed(EventHandlerArgs args, uint pokeID, uint tokuseiWindowPokeID, ushort strID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != (int)pokeID) return;
            if (HandlerCommon.GetWorkValue(args, 0) == 0) return;

            // The flag is cleared before the serial test, so it does not carry over to a later
            // event even when the message is suppressed.
            HandlerCommon.SetWorkValue(args, 0, 0);

            int serial = HandlerCommon.GetEventVar(args, EventVarLabel.WazaSerial);
            // Example: a move with serial 7 drops two stats; the first pass shows the message and
            // stores 7, and the second sees 7 in slot 1 and returns. A serial of 0 never
            // suppresses.
            if (serial != 0 && HandlerCommon.GetWorkValue(args, 1) == serial) return;

            FromEventMessageDescription desc = new FromEventMessageDescription { PokeID = (byte)tokuseiWindowPokeID, IsDisplayTokuseiWindow = true };
            desc.Message.Setup(BattleStringType.Set, strID);
            desc.Message.AddArg((int)pokeID);
            desc.Message.SetFailMsgFlag();
            HandlerCommon.Message(args, desc);
            HandlerCommon.SetWorkValue(args, 1, serial);
        }

        /// <summary>
        /// Shows a status-failure message when pokeID is the defender and work slot 0 holds a
        /// nonzero flag. The message is framed by the ability window, and the flag is cleared only
        /// after the message, so an early return leaves it set.
        /// </summary>
        private static void Common_AddSickFailed(EventHandlerArgs args, uint pokeID, ushort strID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef) != (int)pokeID) return;
            if (HandlerCommon.GetWorkValue(args, 0) == 0) return;

            HandlerCommon.TokuseiWindow_In(args, pokeID);

            FromEventMessageDescription desc = new FromEventMessageDescription { PokeID = (byte)pokeID };
            desc.Message.Setup(BattleStringType.Set, strID);
            desc.Message.AddArg((int)pokeID);
            HandlerCommon.Message(args, desc);

            HandlerCommon.TokuseiWindow_Out(args, pokeID);
            HandlerCommon.SetWorkValue(args, 0, 0);
        }

        /// <summary>
        /// Picks the failure string before delegating: 0 by default, or a status-specific string
        /// from the table provider when the cause is a move's status effect. A negative result from
        /// GetSpecificSickFailStrID means there is no specific string, and 0 is kept.
        /// </summary>
        private static void Handler_AddSickFailCommon(EventHandlerArgs args, uint pokeID)
        {
            ushort strid = 0;
            StatusCause sickCause = (StatusCause)(byte)HandlerCommon.GetEventVar(args, EventVarLabel.SickCause);
            if (sickCause == StatusCause.MoveEffectStatus)
            {
                WazaSick sick = (WazaSick)(ushort)HandlerCommon.GetEventVar(args, EventVarLabel.SickId);
                IBattleTableProvider calc = HandlerCommon.GetBattleCalc(args);
                short sickFailStrid = calc.GetSpecificSickFailStrID(sick);
                if (sickFailStrid >= 0) strid = (ushort)sickFailStrid;
            }
            Common_AddSickFailed(args, pokeID, strid);
        }

        /// <summary>
        /// Subject-filtered wrapper; callers that have already matched the unit can call the Core
        /// version directly.
        /// </summary>
        private static void Common_TokuseiWake_CureSick(EventHandlerArgs args, uint pokeID, WazaSick sick)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) == (int)pokeID)
            {
                Common_TokuseiWake_CureSickCore(args, pokeID, sick);
            }
        }

        /// <summary>
        /// Cures one status from pokeID only, and does nothing, including opening the window, when
        /// the unit does not have that status.
        /// </summary>
        private static void Common_TokuseiWake_CureSickCore(EventHandlerArgs args, uint pokeID, WazaSick sick)
        {
            BattleUnit unit = HandlerCommon.GetUnitParam(args, pokeID);

            if (!unit.CheckSick(sick)) return;

            HandlerCommon.TokuseiWindow_In(args, pokeID);

            CureSickDescription desc = new CureSickDescription
            {
                PokeID = (byte)pokeID,
                Sick = (WazaSickExtended)sick,
                TargetPokeCount = 1,
            };
            // TargetPokeCount is 1, so only entry 0 of the target list is filled.
            desc.TargetPokeID[0] = (byte)pokeID;
            HandlerCommon.CureSick(args, desc);

            HandlerCommon.TokuseiWindow_Out(args, pokeID);
        }

        /// <summary>
        /// Sets weather for 5 turns by default. When boostItem is nonzero, the unit holds that item
        /// and may use items, the item's Attack parameter is added as extra turns. Example: a
        /// parameter of 3 gives Turn 8 and TurnUpCount 3. No event-role check is made here, so
        /// callers must filter first.
        /// </summary>
        private static void Common_WeatherChange(EventHandlerArgs args, uint pokeID, BattleWeather weather, ushort boostItem, bool isPermanent)
        {
            byte turn = 5;
            byte turnUpCount = 0;

            if (boostItem != 0)
            {
                BattleUnit unit = HandlerCommon.GetUnitParam(args, pokeID);
                if (unit.GetItem() == boostItem && HandlerCommon.CheckItemUsable(args, pokeID))
                {
                    IBattleTableProvider calc = HandlerCommon.GetBattleCalc(args);
                    turnUpCount = (byte)calc.GetItemParam(boostItem, ItemParamId.Attack);
                    turn += turnUpCount;
                }
            }

            // Permanent weather overrides the turn count with 0xff, but TurnUpCount still reports
            // any item bonus.
            if (isPermanent) turn = 0xff;

            FromEventChangeWeatherDescription desc = new FromEventChangeWeatherDescription
            {
                UserPokeID = (byte)pokeID,
                IsDisplayTokuseiWindow = true,
                Weather = weather,
                Turn = turn,
                TurnUpCount = turnUpCount,
            };
            HandlerCommon.ChangeWeather(args, desc);
        }

        /// <summary>
        /// Cures cureSick from each unit that ExpandExistPokeID returns for the Friend position
        /// type and that has the status, all in one CureSick command with the ability window. No
        /// command is sent when no such unit has it.
        /// </summary>
        private static void Common_FriendCureSick(EventHandlerArgs args, uint pokeID, WazaSick cureSick)
        {
            PokePosition systemFlag = HandlerCommon.GetExistFrontPokePos(args, pokeID);
            ExPokePos exPokePos = new ExPokePos(ExPosType.Friend, systemFlag);
            // Six-byte scratch buffer receives the IDs; only the first count entries are valid.
            Span<byte> posPoke = stackalloc byte[6];
            byte count = HandlerCommon.ExpandExistPokeID(args, exPokePos, posPoke);

            if (count == 0) return;

            CureSickDescription desc = new CureSickDescription
            {
                PokeID = (byte)pokeID,
                TargetPokeCount = 0,
                IsDisplayTokuseiWindow = true,
            };

            // Matching units are packed at the front of desc.TargetPokeID, with TargetPokeCount as
            // both write index and final count.
            for (byte i = 0; i < count; i++)
            {
                byte subPokeID = posPoke[i];
                BattleUnit unit = HandlerCommon.GetUnitParam(args, subPokeID);
                if (unit.CheckSick(cureSick))
                {
                    desc.TargetPokeID[desc.TargetPokeCount] = subPokeID;
                    desc.TargetPokeCount++;
                }
            }
            desc.Sick = (WazaSickExtended)cureSick;

            // Friends may exist without any of them having the status, so the count is checked
            // again before curing.
            if (desc.TargetPokeCount > 0)
            {
                HandlerCommon.CureSick(args, desc);
            }
        }

        /// <summary>
        /// Shows a failure message naming the event's defender rather than pokeID, framed by
        /// pokeID's ability window. It runs only when work slot 0 is set, clears it first, and
        /// makes no event-role check of its own.
        /// </summary>
        private static void Common_FriendSickFailed(EventHandlerArgs args, uint pokeID, ushort strID)
        {
            if (HandlerCommon.GetWorkValue(args, 0) == 0) return;
            HandlerCommon.SetWorkValue(args, 0, 0);

            byte pokeIDDef = (byte)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef);

            HandlerCommon.TokuseiWindow_In(args, pokeID);

            FromEventMessageDescription desc = new FromEventMessageDescription { PokeID = (byte)pokeID };
            desc.Message.Setup(BattleStringType.Set, strID);
            desc.Message.AddArg(pokeIDDef);
            HandlerCommon.Message(args, desc);

            HandlerCommon.TokuseiWindow_Out(args, pokeID);
        }

        /// <summary>
        /// Ends the weather when this unit is the event subject, the true current weather equals
        /// weather, and weather is not the battle's default. Default weather is left in place. The
        /// end is sent as a change to None with Turn 0.
        /// </summary>
        private static void Common_WeatherStop(EventHandlerArgs args, uint pokeID, BattleWeather weather)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != (int)pokeID) return;

            if (HandlerCommon.GetWeather_True(args) != weather) return;
            if (HandlerCommon.GetDefaultWeather(args) == weather) return;

            FromEventChangeWeatherDescription desc = new FromEventChangeWeatherDescription
            {
                UserPokeID = (byte)pokeID,
                Weather = BattleWeather.None,
                Turn = 0,
                IsDisplayTokuseiWindow = true,
            };
            HandlerCommon.ChangeWeather(args, desc);
        }

        /// <summary>
        /// Returns true when any unit other than selfPokeId at the Friend8 positions has the given
        /// effective ability. Returns false when no units are found or none match.
        /// </summary>
        private static bool Common_CheckTokusei(EventHandlerArgs args, uint selfPokeId, TokuseiNo tokusei)
        {
            PokePosition systemFlag = HandlerCommon.GetExistFrontPokePos(args, selfPokeId);
            ExPokePos exPos = new ExPokePos(ExPosType.Friend8, systemFlag);
            Span<byte> posPoke = stackalloc byte[6];
            byte count = HandlerCommon.ExpandExistPokeID(args, exPos, posPoke);

            for (int i = 0; i < count; i++)
            {
                if (posPoke[i] == selfPokeId) continue;

                BattleUnit target = HandlerCommon.GetUnitParam(args, posPoke[i]);
                TokuseiNo targetTokusei = target.GetEffectiveTokuseiNo();
                if (targetTokusei == tokusei) return true;
            }
            return false;
        }

        /// <summary>
        /// Heals pokeID by the QuotMaxHP share of original max HP with denominator 16 when the
        /// weather matches weather, then sets Temp0 to 1. The event's weather variable is replaced
        /// by Sunny or Rain when the unit's local weather counts as that class. The rain test runs
        /// second, so it wins if both match.
        /// </summary>
        private static void Common_WeatherRecover(EventHandlerArgs args, uint pokeID, BattleWeather weather)
        {
            BattleWeather local = HandlerCommon.GetLocalWeather(args, (byte)pokeID);
            BattleWeather eventWeather = (BattleWeather)(byte)HandlerCommon.GetEventVar(args, EventVarLabel.Weather);

            IBattleTableProvider calc = HandlerCommon.GetBattleCalc(args);
            if (calc.IsShineWeather(local)) eventWeather = BattleWeather.Sunny;
            if (calc.IsRainWeather(local)) eventWeather = BattleWeather.Rain;

            // The weather test comes before the subject test; both must pass before anything is
            // healed.
            if (eventWeather != weather) return;
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != (int)pokeID) return;

            BattleUnit unit = HandlerCommon.GetUnitParam(args, pokeID);

            RecoverHPDescription desc = new RecoverHPDescription
            {
                UserPokeID = (byte)pokeID,
                TargetPokeID = (byte)pokeID,
                RecoverHP = (ushort)calc.QuotMaxHP(unit.GetOriginalMaxHP(), 16),
                IsDisplayTokuseiWindow = true,
            };
            HandlerCommon.RecoverHP(args, desc);

            HandlerCommon.RewriteEventVar(args, EventVarLabel.Temp0, 1);
        }

        /// <summary>
        /// Contact counter: when pokeID is the defender, no substitute is involved, the move makes
        /// contact and the chance roll through IsOccurPer passes, the status is applied to the
        /// attacker. A failed attempt shows no result message.
        /// </summary>
        private static void Common_TouchAddSick(EventHandlerArgs args, uint pokeID, WazaSick sick, SickCont sickCont, uint per)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef) != (int)pokeID) return;
            if (HandlerCommon.GetEventVar(args, EventVarLabel.MigawariFlag) != 0) return;
            if (HandlerCommon.GetEventVar(args, EventVarLabel.WazaTouchFlag) == 0) return;

            if (!IsOccurPer(args, per)) return;

            AddSickDescription desc = new AddSickDescription
            {
                PokeID = (byte)pokeID,
                IsDisplayTokuseiWindow = true,
                SickID = sick,
                SickCont = sickCont,
                SickCause = StatusCause.AbilityContactCounter,
                IsFailResultDisplay = false,
                TargetPokeID = (byte)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk),
            };
            HandlerCommon.AddSick(args, desc);
        }

        /// <summary>
        /// Gives target the perish status for 4 turns, counted from pokeID, and returns whether
        /// AddSick succeeded. Returns false without a command when target already has it.
        /// </summary>
        private static bool Common_Horobinouta(EventHandlerArgs args, uint pokeID, BattleUnit target)
        {
            if (target.CheckSick(WazaSick.PerishSong)) return false;

            AddSickDescription desc = new AddSickDescription
            {
                PokeID = (byte)pokeID,
                TargetPokeID = target.GetID(),
                SickID = WazaSick.PerishSong,
                SickCont = SickCont.MakeTurn(pokeID, 4),
                SickCause = StatusCause.PerishBody,
            };
            return HandlerCommon.AddSick(args, desc);
        }

        /// <summary>
        /// Multiplies move power by 1.2 when pokeID is the attacker, the move's type equals type
        /// and work slot 0 is nonzero. The slot must be set by an earlier handler of the same
        /// ability, or this has no effect.
        /// </summary>
        private static void Common_Skin_WazaPow(EventHandlerArgs args, uint pokeID, PokeType type)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) == (int)pokeID
                && HandlerCommon.GetEventVar_WAZA_TYPE(args) == type)
            {
                if (HandlerCommon.GetWorkValue(args, 0) != 0)
                {
                    HandlerCommon.MulEventVar(args, EventVarLabel.WazaPowerRatio, Fx32.FromDouble(1.2));
                }
            }
        }

        /// <summary>
        /// Makes a move of wazaType have no effect on pokeID and returns whether the NoEffectFlag
        /// rewrite succeeded. Returns false when pokeID is not the defender, uses the move itself,
        /// the type differs, or CheckSimpleEffectOnlyAdvantage holds for the move.
        /// </summary>
        private static bool Common_TypeNoEffect(EventHandlerArgs args, uint pokeID, PokeType wazaType)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef) != (int)pokeID) return false;
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) == (int)pokeID) return false;
            if (HandlerCommon.GetEventVar_WAZA_TYPE(args) != wazaType) return false;

            WazaNo waza = (WazaNo)(ushort)HandlerCommon.GetEventVar(args, EventVarLabel.WazaId);
            if (HandlerCommon.CheckSimpleEffectOnlyAdvantage(waza)) return false;

            return HandlerCommon.RewriteEventVar(args, EventVarLabel.NoEffectFlag, 1);
        }

        /// <summary>
        /// Heals pokeID by the QuotMaxHP share of original max HP with denominator denomHP, or only
        /// shows a message when HP is already full. Either way NoRankCount and GenFlag are set to 1
        /// afterwards.
        /// </summary>
        private static void Common_TypeRecoverHP(EventHandlerArgs args, uint pokeID, uint denomHP)
        {
            BattleUnit unit = HandlerCommon.GetUnitParam(args, pokeID);
            IBattleTableProvider calc = HandlerCommon.GetBattleCalc(args);

            if (unit.IsHPFull() == false)
            {
                RecoverHPDescription desc = new RecoverHPDescription
                {
                    UserPokeID = (byte)pokeID,
                    TargetPokeID = (byte)pokeID,
                    RecoverHP = (ushort)calc.QuotMaxHP(unit.GetOriginalMaxHP(), denomHP),
                    IsDisplayTokuseiWindow = true,
                };
                // The success message is attached to the recovery, so it is shown together with
                // the heal.
                desc.SuccessMessage.Setup(BattleStringType.Set, 0);
                desc.SuccessMessage.AddArg((int)pokeID);
                HandlerCommon.RecoverHP(args, desc);
            }
            else
            {
                FromEventMessageDescription desc = new FromEventMessageDescription { PokeID = (byte)pokeID, IsDisplayTokuseiWindow = true };
                desc.Message.Setup(BattleStringType.Set, 0);
                desc.Message.AddArg((int)pokeID);
                HandlerCommon.Message(args, desc);
            }
            HandlerCommon.RewriteEventVar(args, EventVarLabel.NoRankCount, 1);
            HandlerCommon.RewriteEventVar(args, EventVarLabel.GenFlag, 1);
        }

        /// <summary>
        /// Applies a rank change of volume to pokeID when IsRankEffectValid allows it, or shows a
        /// message instead. GenFlag is set to 1 on both paths.
        /// </summary>
        private static void Common_TypeNoEffect_Rankup(EventHandlerArgs args, uint pokeID, WazaRankEffect rankType, int volume)
        {
            BattleUnit unit = HandlerCommon.GetUnitParam(args, pokeID);
            if (unit.IsRankEffectValid((ValueID)rankType, volume))
            {
                // TargetPokeID is allocated here with six entries before entry 0 is filled.
                FromEventRankEffectDescription desc = new FromEventRankEffectDescription
                {
                    PokeID = (byte)pokeID,
                    TargetPokeCount = 1,
                    TargetPokeID = new byte[6],
                    RankType = rankType,
                    RankVolume = (sbyte)volume,
                    IsSpFailMessageDisplay = true,
                    IsDisplayTokuseiWindow = true,
                };
                desc.TargetPokeID[0] = (byte)pokeID;
                HandlerCommon.RankEffect(args, desc);
            }
            else
            {
                FromEventMessageDescription desc = new FromEventMessageDescription { PokeID = (byte)pokeID, IsDisplayTokuseiWindow = true };
                desc.Message.Setup(BattleStringType.Set, 0);
                desc.Message.AddArg((int)pokeID);
                HandlerCommon.Message(args, desc);
            }
            HandlerCommon.RewriteEventVar(args, EventVarLabel.GenFlag, 1);
        }

        /// <summary>
        /// Draws moves of wazaType onto pokeID unless pokeID is the user. Combination moves and
        /// Huriifooru are never redirected.
        /// </summary>
        private static void Common_WazaTargetChangeToMe(EventHandlerArgs args, uint pokeID, PokeType wazaType,
            TargetLurePriority temptPriority, TargetLureCause temptCause)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) == (int)pokeID) return;
            if (HandlerCommon.GetEventVar_WAZA_TYPE(args) != wazaType) return;

            WazaNo waza = (WazaNo)(ushort)HandlerCommon.GetEventVar(args, EventVarLabel.WazaId);
            IBattleTableProvider calc = HandlerCommon.GetBattleCalc(args);
            if (calc.IsCombiWaza(waza) || waza == WazaNo.Huriifooru) return;

            HandlerCommon.HandCommon_TemptTarget(args, pokeID, temptPriority, temptCause);
        }

        /// <summary>
        /// Changes a Powarun unit's form to match its local weather; units that are not Powarun or
        /// that pass HENSIN_Check are skipped. Example: HeavyRain maps to PowarunRain, and when the
        /// unit already has that form no command is sent.
        /// </summary>
        private static void Common_TenkiFormChange(EventHandlerArgs args, uint pokeID)
        {
            PokeParam param = HandlerCommon.GetPokeParam(args, pokeID);
            // GetPokeParam may return null, and then nothing happens.
            if (param == null) return;

            if (!param.IsDaldedor(DevNo.Powarun)) return;
            if (param.HENSIN_Check()) return;

            FormNo present = param.GetFormNo();
            // This starting value is always replaced by the switch; weather types not listed map
            // to None.
            FormNo request = FormNo.None;

            BattleWeather weather = HandlerCommon.GetLocalWeather(args, (byte)pokeID);
            request = weather switch
            {
                BattleWeather.None => FormNo.None,
                BattleWeather.Sunny => FormNo.SheimiSky,
                BattleWeather.HarshSunlight => FormNo.SheimiSky,
                BattleWeather.Rain => FormNo.PowarunRain,
                BattleWeather.HeavyRain => FormNo.PowarunRain,
                BattleWeather.Snow => FormNo.PowarunSnow,
                _ => FormNo.None,
            };

            if (request == present) return;

            FromEventFormChangeDescription desc = new FromEventFormChangeDescription
            {
                PokeID = (byte)pokeID,
                FormNo = request,
                IsDisplayTokuseiWindow = true,
            };
            desc.SuccessMessage.Setup(BattleStringType.Set, 0);
            desc.SuccessMessage.AddArg((int)pokeID);
            HandlerCommon.FormChange(args, desc);
        }

        /// <summary>
        /// Returns a Powarun unit to form None unless it is already in form None or passes
        /// HENSIN_Check. Unlike Common_TenkiFormChange, no ability window is requested.
        /// </summary>
        private static void Common_Tenkiya_Off(EventHandlerArgs args, uint pokeID)
        {
            BattleUnit unit = HandlerCommon.GetUnitParam(args, pokeID);
            if (!unit.IsDaldedor(DevNo.Powarun) || unit.IsDaldedor(DevNo.Powarun, FormNo.None)) return;
            if (unit.HENSIN_Check()) return;

            FromEventFormChangeDescription desc = new FromEventFormChangeDescription
            {
                PokeID = (byte)pokeID,
                FormNo = FormNo.None,
            };
            desc.SuccessMessage.Setup(BattleStringType.Set, 0);
            desc.SuccessMessage.AddArg((int)pokeID);
            HandlerCommon.FormChange(args, desc);
        }

        /// <summary>
        /// Shows a one-argument message naming pokeID, framed by its ability window, when pokeID is
        /// the event subject.
        /// </summary>
        private static void Common_MemberInTokMessage(EventHandlerArgs args, uint pokeID, ushort strID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != (int)pokeID) return;

            HandlerCommon.TokuseiWindow_In(args, pokeID);

            FromEventMessageDescription desc = new FromEventMessageDescription();
            desc.PokeID = (byte)pokeID;
            desc.Message.Setup(BattleStringType.Set, strID);
            desc.Message.AddArg((int)pokeID);
            HandlerCommon.Message(args, desc);

            HandlerCommon.TokuseiWindow_Out(args, pokeID);
        }

        // イカク / Intimidate
        private static (EventHandlerTable[] tableEvents, uint tableItemMax) ADD_Ikaku()
        {
            // The same handler runs both on entry and after an ability change; each returned table
            // is paired with its length.
            EventHandlerTable[] tableEvents = new EventHandlerTable[]
            {
                new EventHandlerTable { EventId = EventID.MemberIn, Handler = Handler_Ikaku_MemberIn },
                new EventHandlerTable { EventId = EventID.ChangeTokuseiAfter, Handler = Handler_Ikaku_MemberIn },
            };
            return (tableEvents, (uint)tableEvents.Length);
        }

        /// <summary>
        /// Lowers Attack by 1 on every unit found at the Enemy positions in a single RankEffect
        /// command. When no such unit is found it returns before opening the window.
        /// </summary>
        private static void Handler_Ikaku_MemberIn(EventHandlerArgs args, uint pokeID)
        {
            if (!IsPOKEID(args, pokeID)) return;

            PokePosition systemFlag = HandlerCommon.GetExistFrontPokePos(args, pokeID);
            ExPokePos exPos = new ExPokePos(ExPosType.Enemy, systemFlag);
            Span<byte> posPoke = stackalloc byte[6];
            byte count = HandlerCommon.ExpandExistPokeID(args, exPos, posPoke);

            if (count == 0) return;

            HandlerCommon.TokuseiWindow_In(args, pokeID);

            FromEventRankEffectDescription desc = new FromEventRankEffectDescription
            {
                PokeID = (byte)pokeID,
                RankType = WazaRankEffect.Attack,
                RankVolume = -1,
                Cause = RankEffectCause.Intimidate,
                IsSpFailMessageDisplay = true,
                TargetPokeCount = count,
            };
            // count comes from the six-entry buffer, and each ID is copied to the same index in
            // the target list.
            for (int i = 0; i < count; i++)
            {
                desc.TargetPokeID[i] = posPoke[i];
            }
            HandlerCommon.RankEffect(args, desc);

            HandlerCommon.TokuseiWindow_Out(args, pokeID);
        }


        // きみょうなくすり / Curious Medicine
        private static (EventHandlerTable[] tableEvents, uint tableItemMax) ADD_KimyounaKusuri()
        {
            EventHandlerTable[] tableEvents = new EventHandlerTable[]
            {
                new EventHandlerTable { EventId = EventID.MemberIn, Handler = Handler_KimyounaKusuri },
                new EventHandlerTable { EventId = EventID.ChangeTokuseiAfter, Handler = Handler_KimyounaKusuri },
            };
            return (tableEvents, (uint)tableEvents.Length);
        }

        /// <summary>
        /// Resets stat ranks on each unit at the AreaMyTeam positions one at a time and writes the
        /// IDs of those whose RankReset returned true into effectedPokeID. Returns how many were
        /// written. effectedPokeID must hold as many entries as units found; the caller passes six,
        /// matching posPoke.
        /// </summary>
        private static int KimyounaKusuri_FriendRankFlat(EventHandlerArgs args, uint pokeID, Span<byte> effectedPokeID)
        {
            PokePosition systemFlag = HandlerCommon.GetExistFrontPokePos(args, pokeID);
            ExPokePos exPos = new ExPokePos(ExPosType.AreaMyTeam, systemFlag);
            Span<byte> posPoke = stackalloc byte[6];
            byte count = HandlerCommon.ExpandExistPokeID(args, exPos, posPoke);

            int result = 0;
            for (int i = 0; i < count; i++)
            {
                // A separate command per unit lets each reset's success be recorded on its own.
                FromEventRankResetDescription desc = new FromEventRankResetDescription { PokeCount = 1 };
                desc.PokeID[0] = posPoke[i];
                if (HandlerCommon.RankReset(args, desc))
                {
                    effectedPokeID[result++] = posPoke[i];
                }
            }
            return result;
        }

        /// <summary>
        /// After resetting ranks, shows one message per affected unit inside a single window
        /// bracket. Nothing is shown when no reset succeeded.
        /// </summary>
        private static void Handler_KimyounaKusuri(EventHandlerArgs args, uint pokeID)
        {
            if (!IsPOKEID(args, pokeID)) return;

            Span<byte> pokeResult = stackalloc byte[6];
            int count = KimyounaKusuri_FriendRankFlat(args, pokeID, pokeResult);

            if (count == 0) return;

            HandlerCommon.TokuseiWindow_In(args, pokeID);

            for (int i = 0; i < count; i++)
            {
                FromEventMessageDescription desc = new FromEventMessageDescription { PokeID = (byte)pokeID };
                desc.Message.Setup(BattleStringType.Set, 0);
                desc.Message.AddArg(pokeResult[i]);
                HandlerCommon.Message(args, desc);
            }

            HandlerCommon.TokuseiWindow_Out(args, pokeID);
        }


        // せいしんりょく / Inner Focus
        private static (EventHandlerTable[] tableEvents, uint tableItemMax) ADD_Seisinryoku()
        {
            EventHandlerTable[] tableEvents = new EventHandlerTable[]
            {
                new EventHandlerTable { EventId = EventID.ShrinkCheck, Handler = Handler_Seisinryoku },
                new EventHandlerTable { EventId = EventID.RankeffLastCheck, Handler = Handler_Seisinryoku_RankEffectLastCheck },
                new EventHandlerTable { EventId = EventID.RankeffFailed, Handler = Handler_Seisinryoku_RankEffectFailed },
            };
            return (tableEvents, (uint)tableEvents.Length);
        }

        /// <summary>
        /// During the flinch check, sets Temp0 when this unit is the defender.
        /// </summary>
        private static void Handler_Seisinryoku(EventHandlerArgs args, uint pokeID)
        {
            if (IsPOKEID_DEF(args, pokeID))
            {
                HandlerCommon.RewriteEventVar(args, EventVarLabel.Temp0, true);
            }
        }

        private static void Handler_Seisinryoku_RankEffectLastCheck(EventHandlerArgs args, uint pokeID)
        {
            // The rank-effect checks are delegated to CommonIkakuNoEffect_RankEffectLastCheck with
            // 0 as its third argument.
            CommonIkakuNoEffect_RankEffectLastCheck(args, pokeID, 0);
        }

        private static void Handler_Seisinryoku_RankEffectFailed(EventHandlerArgs args, uint pokeID)
        {
            CommonIkakuNoEffect_RankEffectFailed(args, pokeID, 0);
        }


        // ふくつのこころ / Steadfast
        private static (EventHandlerTable[] tableEvents, uint tableItemMax) ADD_Fukutsuno()
        {
            EventHandlerTable[] tableEvents = new EventHandlerTable[]
            {
                new EventHandlerTable { EventId = EventID.WazaExecuteFail, Handler = Handler_FukutsunoKokoro },
            };
            return (tableEvents, (uint)tableEvents.Length);
        }

        /// <summary>
        /// When this unit's move fails because it flinched, raises its own Speed by 1 with the
        /// ability window. The cause is tested before the subject ID; both must match.
        /// </summary>
        private static void Handler_FukutsunoKokoro(EventHandlerArgs args, uint pokeID)
        {
            if ((MoveFailCause)HandlerCommon.GetEventVar(args, EventVarLabel.FailCause) != MoveFailCause.Flinch) return;
            if (!IsPOKEID(args, pokeID)) return;

            FromEventRankEffectDescription desc = new FromEventRankEffectDescription
            {
                PokeID = (byte)pokeID,
                RankType = WazaRankEffect.Speed,
                RankVolume = 1,
                TargetPokeCount = 1,
            };
            desc.TargetPokeID[0] = (byte)pokeID;
            desc.IsDisplayTokuseiWindow = true;
            // A Speed rise that cannot happen shows no special failure message.
            desc.IsSpFailMessageDisplay = false;
            HandlerCommon.RankEffect(args, desc);
        }


        // あついしぼう / Thick Fat
        private static (EventHandlerTable[] tableEvents, uint tableItemMax) ADD_AtuiSibou()
        {
            EventHandlerTable[] tableEvents = new EventHandlerTable[]
            {
                new EventHandlerTable { EventId = EventID.AttackerPower, Handler = Handler_AtuiSibou },
            };
            return (tableEvents, (uint)tableEvents.Length);
        }

        /// <summary>
        /// In the attacker-power step, halves Ratio when this unit is the defender and the move
        /// type is Ice or Fire. The type is read from the raw WazaType variable.
        /// </summary>
        private static void Handler_AtuiSibou(EventHandlerArgs args, uint pokeID)
        {
            if (!IsPOKEID_DEF(args, pokeID)) return;

            PokeType pokeType = (PokeType)(byte)HandlerCommon.GetEventVar(args, EventVarLabel.WazaType);
            if (pokeType == PokeType.Ice || pokeType == PokeType.Fire)
            {
                HandlerCommon.MulEventVar(args, EventVarLabel.Ratio, Fx32.FromDouble(0.5));
            }
        }


        // ちからもち / Huge Power
        private static (EventHandlerTable[] tableEvents, uint tableItemMax) ADD_Tikaramoti()
        {
            EventHandlerTable[] tableEvents = new EventHandlerTable[]
            {
                new EventHandlerTable { EventId = EventID.AttackerPower, Handler = Handler_Tikaramoti },
            };
            return (tableEvents, (uint)tableEvents.Length);
        }

        /// <summary>
        /// In the attacker-power step, doubles Ratio when this unit is the attacker and the damage
        /// type variable equals 1; any other damage type is left unchanged.
        /// </summary>
        private static void Handler_Tikaramoti(EventHandlerArgs args, uint pokeID)
        {
            if (!IsPOKEID_ATK(args, pokeID)) return;

            if (HandlerCommon.GetEventVar(args, EventVarLabel.DamageType) == 1)
            {
                HandlerCommon.MulEventVar(args, EventVarLabel.Ratio, Fx32.FromDouble(2.0));
            }
        }
    }
}
