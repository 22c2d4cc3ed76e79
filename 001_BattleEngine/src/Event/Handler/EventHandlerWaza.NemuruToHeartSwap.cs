/*
 * Event handlers for a group of move effects, part of the partial static class EventHandlerWaza.
 * Each ADD_ method returns a table that binds EventIDs to handler methods. Each handler first
 * checks that the event's attacker (or, for the execute check, the acting Pokémon) is the Pokémon
 * it was registered for, and returns at once otherwise. It then reads event variables, fills a
 * description struct and passes it to a HandlerCommon action. Most handlers rewrite WazaEffectEnd
 * to true once the effect has taken hold. The three Present handlers share one decision through
 * work slot 0, which the check handler writes and the fix handler reads.
 */
using System;
using BattleEngine.Event;
using BattleEngine.Core.Types;
using BattleEngine.Daldedor.Unit;
using BattleEngine.Section;
using BattleEngine.Daldedor.Status;

namespace BattleEngine.Event.Handler
{
    public static partial class EventHandlerWaza
    {
        // --- Move: Tuboutsuku (つぼをつく) ---
        private static void Handler_TuboWoTuku(EventHandlerArgs args, uint pokeID) {
            // The handler acts only when its own Pokémon is the attacker of the current event, so
            // events raised for other battlers pass through untouched.
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID) {
                return;
            }

            uint defender = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdTarget1);
            BattleUnit targetUnit = HandlerCommon.GetUnitParam(args, defender);
            // Counts the entries of TuboWoTuku_RankTypes that the target can still take a +2
            // change on; this count is the range for the random draw below.
            byte validRankCount = 0;

            // The first pass only counts, so that the draw covers valid rank types alone and never
            // lands on one that is already capped.
            for (int i = 0; i < TuboWoTuku_RankTypes.Length; i++) {
                if (targetUnit.IsRankEffectValid(TuboWoTuku_RankTypes[i], 2)) {
                    validRankCount++;
                }
            }

            // With no rank that can rise, the handler returns without applying anything and
            // without setting WazaEffectEnd.
            if (validRankCount == 0) {
                return;
            }

            bool succeeded = false;
            uint randomTarget = HandlerCommon.GetRand(args, validRankCount);

            // The second pass walks the same list in the same order and decrements randomTarget at
            // each valid entry, so a draw of k picks the k-th valid entry counting from zero. For
            // example, with valid entries at positions 1, 4 and 6 and a draw of 2, position 6 is
            // raised.
            for (int i = 0; i < TuboWoTuku_RankTypes.Length; i++) {
                if (targetUnit.IsRankEffectValid(TuboWoTuku_RankTypes[i], 2)) {
                    if (randomTarget == 0) {
                        // A +2 change on the single target; the special fail message is suppressed
                        // and IsMigawariThrew is set.
                        var desc = new FromEventRankEffectDescription {
                            PokeID = (byte)pokeID,
                            TargetPokeID = { [0] = (byte)defender },
                            TargetPokeCount = 1,
                            RankType = (WazaRankEffect)TuboWoTuku_RankTypes[i],
                            RankVolume = 2,
                            IsSpFailMessageDisplay = false,
                            ByWazaEffect = true,
                            IsMigawariThrew = true
                        };
                        succeeded = HandlerCommon.RankEffect(args, desc);
                        break;
                    }
                    randomTarget--;
                }
            }

            // WazaEffectEnd is set only when RankEffect reports success.
            if (succeeded) {
                HandlerCommon.RewriteEventVar(args, EventVarLabel.WazaEffectEnd, true);
            }
        }

        // --- Move: Nemuru (ねむる) ---
        private static EventHandlerTable[] ADD_Nemuru() {
            // The execute check runs at WazaExecuteCheck3rd, before the effect handler at
            // UncategorizeWaza, so a fail cause set there can stop the move before Handler_Nemuru
            // runs.
            return new EventHandlerTable[] {
                new() { 
                    EventId = EventID.WazaExecuteCheck3rd, 
                    Handler = Handler_Nemuru_ExeCheck 
                },
                new() { 
                    EventId = EventID.UncategorizeWaza, 
                    Handler = Handler_Nemuru 
                }
            };
        }

        private static void Handler_Nemuru_ExeCheck(EventHandlerArgs args, uint pokeID) {
            // This check filters on PokeId rather than PokeIdAtk, because that is the label this
            // event carries for the acting Pokémon.
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != pokeID) {
                return;
            }

            MoveFailCause failCause = (MoveFailCause)(byte)HandlerCommon.GetEventVar(args, EventVarLabel.FailCause);
            // An earlier check has already recorded a cause; it is left in place rather than
            // overwritten.
            if (failCause != MoveFailCause.Null) {
                return;
            }

            BattleUnit unit = HandlerCommon.GetUnitParam(args, pokeID);

            // The order of these tests decides which cause is reported when several hold. A
            // sleeping Pokémon at full HP reports AlreadyAsleep, not FullHP. The sleep test
            // includes the ZettaiNemuri mode.
            if (unit.CheckNemuri(NemuriCheckMode.IncludeZettaiNemuri)) {
                HandlerCommon.RewriteEventVar(args, EventVarLabel.FailCause, (int)MoveFailCause.AlreadyAsleep);
            } else if (unit.CheckSick(WazaSick.HealBlock)) {
                HandlerCommon.RewriteEventVar(args, EventVarLabel.FailCause, (int)MoveFailCause.HealBlock);
            } else if (unit.IsHPFull()) {
                HandlerCommon.RewriteEventVar(args, EventVarLabel.FailCause, (int)MoveFailCause.FullHP);
            } else {
                TokuseiNo tokusei = unit.GetEffectiveTokuseiNo();
                // The two abilities Humin and Yaruki make the move fail with CantSleep, but only
                // after the sleep, heal-block and full-HP tests have all passed.
                if (tokusei == TokuseiNo.Humin || tokusei == TokuseiNo.Yaruki) {
                    HandlerCommon.RewriteEventVar(args, EventVarLabel.FailCause, (int)MoveFailCause.CantSleep);
                }
            }
        }

        private static void Handler_Nemuru(EventHandlerArgs args, uint pokeID) {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID) {
                return;
            }

            BattleUnit unit = HandlerCommon.GetUnitParam(args, pokeID);
            // Full HP is tested again at effect time; the handler returns with no sleep and no
            // heal.
            if (unit.IsHPFull()) {
                return;
            }

            // The user puts itself to sleep for 3 turns. Overwrite mode PokeSick is used, and item
            // reactions are disabled during the add; the item check is instead run explicitly
            // after the heal below.
            var sickDesc = new AddSickDescription {
                PokeID = (byte)pokeID,
                TargetPokeID = (byte)pokeID,
                SickID = WazaSick.Sleep,
                SickCont = SickCont.MakeTurn(pokeID, 3),
                IsFailResultDisplay = true,
                OverWriteMode = SickOverwriteMode.PokeSick,
                IsItemReactionDisable = true
            };
            // Message 732 takes the user's ID as its only argument.
            sickDesc.SpecialMessage.Setup(BattleStringType.Set, 732);
            sickDesc.SpecialMessage.AddArg((int)pokeID);

            bool added = HandlerCommon.AddSick(args, sickDesc);
            // VigorBerryDisplay is cleared whether or not the sleep was added.
            HandlerCommon.RewriteEventVar(args, EventVarLabel.VigorBerryDisplay, false);

            if (added) {
                // The heal amount is the missing HP, so the user is restored to full. For example,
                // max 200 and current 50 gives 150.
                var recoverDesc = new RecoverHPDescription {
                    UserPokeID = (byte)pokeID,
                    TargetPokeID = (byte)pokeID,
                    RecoverHP = (ushort)(unit.GetMaxHP() - unit.GetHP()),
                    IsSkipFailCheckSP = false
                };
                HandlerCommon.RecoverHP(args, recoverDesc);

                // The item reaction check for status runs only after both the sleep and the heal
                // have been applied.
                var reactionDesc = new CheckItemReactionDescription {
                    PokeID = (byte)pokeID,
                    ReactionType = (byte)ItemReactionBit.Status
                };
                HandlerCommon.CheckItemReaction(args, reactionDesc);
                HandlerCommon.RewriteEventVar(args, EventVarLabel.WazaEffectEnd, true);
            }
        }

        // --- Move: Meromero (メロメロ) ---
        private static EventHandlerTable[] ADD_Meromero() {
            return new EventHandlerTable[] {
                new() { 
                    // Registered at NoeffectCheckL2; its only job is to mark the move as having no
                    // effect on the defender.
                    EventId = EventID.NoeffectCheckL2, 
                    Handler = Handler_Meromero_CheckNoEffect 
                }
            };
        }

        private static void Handler_Meromero_CheckNoEffect(EventHandlerArgs args, uint pokeID) {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID) {
                return;
            }

            BattleUnit attacker = HandlerCommon.GetUnitParam(args, pokeID);
            BattleUnit defender = HandlerCommon.GetUnitParam(args, (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef));
            
            Sex attackerSex = attacker.GetSex();
            Sex defenderSex = defender.GetSex();

            // The move affects only a target of the opposite, known sex. Two males, two females,
            // or any unknown sex set MoveNoEffect.
            if (attackerSex == Sex.Unknown || defenderSex == Sex.Unknown || attackerSex == defenderSex) {
                HandlerCommon.RewriteEventVar(args, EventVarLabel.MoveNoEffect, true);
            }
        }

        // --- Move: Texture2 ---
        private static EventHandlerTable[] ADD_Texture2() {
            return new EventHandlerTable[] {
                new() { 
                    EventId = EventID.UncategorizeWaza, 
                    Handler = Handler_Texture2 
                }
            };
        }

        private static void Handler_Texture2(EventHandlerArgs args, uint pokeID) {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID) {
                return;
            }

            bool changed = false;
            uint defender = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdTarget1);
            BattleUnit targetUnit = HandlerCommon.GetUnitParam(args, defender);
            // The type of the target's previous move drives the choice. PokeType.Null means there
            // is nothing to base it on, and the handler returns without any change.
            PokeType targetPrevType = targetUnit.GetPrevWazaType();

            if (targetPrevType == PokeType.Null) {
                return;
            }

            IBattleTableProvider calc = HandlerCommon.GetBattleCalc(args);
            // The buffer is sized 19 entries; GetResistTypes fills it and returns how many entries
            // are valid.
            const int MaxTypes = 18 + 1; // PokeType array size
            PokeType[] resistTypes = new PokeType[MaxTypes];
            uint resistCount = calc.GetResistTypes(targetPrevType, resistTypes);

            // Even when resistCount stays 0, execution still reaches the changed check, which then
            // leaves WazaEffectEnd unset.
            if (resistCount != 0) {
                BattleUnit user = HandlerCommon.GetUnitParam(args, pokeID);

                // Remove types the user already has
                for (uint i = 0; i < resistCount;) {
                    if (user.IsMatchType(resistTypes[i])) {
                        int remaining = (int)resistCount - 1 - (int)i;
                        if (remaining > 0) {
                            Array.Copy(resistTypes, (int)i + 1, resistTypes, (int)i, remaining);
                        }
                        resistCount--;
                        continue;
                    }
                    i++;
                }

                if (resistCount != 0) {
                    // Picks one of the remaining types at random. The count is cast to byte for
                    // GetRand.
                    uint randIndex = HandlerCommon.GetRand(args, (byte)resistCount);
                    PokeType newType = resistTypes[randIndex];

                    var desc = new FromEventChangePokeTypeDescription {
                        PokeID = (byte)pokeID,
                        NextType = PokeTypePair.MakePure(newType),
                        ExTypeCause = ExTypeCause.None
                    };
                    changed = HandlerCommon.ChangeType(args, desc);
                }
            }

            if (changed) {
                HandlerCommon.RewriteEventVar(args, EventVarLabel.WazaEffectEnd, true);
            }
        }

        // --- Move: Encore (アンコール) ---
        private static EventHandlerTable[] ADD_Encore() {
            return new EventHandlerTable[] {
                new() { 
                    EventId = EventID.UncategorizeWaza, 
                    Handler = Handler_Encore 
                }
            };
        }

        private static void Handler_Encore(EventHandlerArgs args, uint pokeID) {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID) {
                return;
            }

            uint target = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdTarget1);
            BattleUnit targetUnit = HandlerCommon.GetUnitParam(args, target);
            // The target's original previous move; the Encore condition locks the target onto this
            // move.
            WazaNo prevOrgWaza = targetUnit.GetPrevOrgWazaID();

            // The move fails if the target is already under Encore, its previous move is 0 or
            // Waruagaki, or that move has no PP left.
            if (targetUnit.CheckSick(WazaSick.Encore) || 
                IsMatchEncoreFail(prevOrgWaza) || 
                targetUnit.WAZA_GetPP_ByNumber(prevOrgWaza) == 0) {
                return;
            }

            // The base length is 3 turns, with one more when the target has already acted this
            // turn; for example, 3 becomes 4.
            byte turnCount = 3;
            if (targetUnit.TURNFLAG_Get(TurnFlag.ActionDone)) {
                turnCount++;
            }

            var sickDesc = new AddSickDescription {
                PokeID = (byte)pokeID,
                SickID = WazaSick.Encore,
                SickCont = SickCont.MakeTurnParam(pokeID, turnCount, (ushort)prevOrgWaza),
                TargetPokeID = (byte)target,
                IsFailResultDisplay = false
            };
            sickDesc.SpecialMessage.Setup(BattleStringType.Set, 733);
            sickDesc.SpecialMessage.AddArg((int)target);

            bool added = HandlerCommon.AddSick(args, sickDesc);
            if (added) {
                HandlerCommon.RewriteEventVar(args, EventVarLabel.WazaEffectEnd, true);
            }
        }

        /// <summary>
        /// A move number of 0 means the target has no previous move; Waruagaki is excluded as well.
        /// </summary>
        private static bool IsMatchEncoreFail(WazaNo waza) {
            return (ushort)waza == 0 || waza == WazaNo.Waruagaki;
        }

        // --- Move: Chouhatu (ちょうはつ) ---
        private static EventHandlerTable[] ADD_Chouhatu() {
            return new EventHandlerTable[] {
                new() { 
                    EventId = EventID.UncategorizeWaza, 
                    Handler = Handler_Chouhatu 
                }
            };
        }

        private static void Handler_Chouhatu(EventHandlerArgs args, uint pokeID) {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID) {
                return;
            }

            uint target = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdTarget1);
            BattleUnit targetUnit = HandlerCommon.GetUnitParam(args, target);

            // Only an existing Taunt blocks it; unlike Encore, no previous move is required.
            if (targetUnit.CheckSick(WazaSick.Taunt)) {
                return;
            }

            // Same turn rule as Encore: 3 turns, or 4 when the target already acted this turn. No
            // special message is set.
            byte turnCount = 3;
            if (targetUnit.TURNFLAG_Get(TurnFlag.ActionDone)) {
                turnCount++;
            }

            var sickDesc = new AddSickDescription {
                PokeID = (byte)pokeID,
                TargetPokeID = (byte)target,
                SickID = WazaSick.Taunt,
                SickCont = SickCont.MakeTurn(pokeID, turnCount)
            };

            bool added = HandlerCommon.AddSick(args, sickDesc);
            if (added) {
                HandlerCommon.RewriteEventVar(args, EventVarLabel.WazaEffectEnd, true);
            }
        }

        // --- Move: Kanasibari (かなしばり) ---
        private static EventHandlerTable[] ADD_Kanasibari() {
            return new EventHandlerTable[] {
                new() { 
                    EventId = EventID.UncategorizeWaza, 
                    Handler = Handler_Kanasibari 
                }
            };
        }

        private static void Handler_Kanasibari(EventHandlerArgs args, uint pokeID) {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID) {
                return;
            }

            uint target = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdTarget1);
            BattleUnit targetUnit = HandlerCommon.GetUnitParam(args, target);

            // A target already under Disable is left as is.
            if (targetUnit.CheckSick(WazaSick.Disable)) {
                return;
            }

            // The disabled move is the target's original previous move, taken through
            // Kanashibari_GetTargetWaza.
            WazaNo targetedWaza = Kanashibari_GetTargetWaza(targetUnit);

            // Fails on no previous move, on Waruagaki, or when WAZA_IsUsable rejects the move.
            if (targetedWaza == WazaNo.Null || targetedWaza == WazaNo.Waruagaki || 
                !targetUnit.WAZA_IsUsable(targetedWaza)) {
                return;
            }

            // Disable lasts 4 turns, or 5 when the target has already acted this turn.
            byte turnCount = 4;
            if (targetUnit.TURNFLAG_Get(TurnFlag.ActionDone)) {
                turnCount++;
            }

            var sickDesc = new AddSickDescription {
                SickID = WazaSick.Disable,
                SickCont = SickCont.MakeTurnParam(pokeID, turnCount, (ushort)targetedWaza),
                TargetPokeID = (byte)target,
                PokeID = (byte)pokeID
            };

            bool added = HandlerCommon.AddSick(args, sickDesc);
            if (added) {
                HandlerCommon.RewriteEventVar(args, EventVarLabel.WazaEffectEnd, true);
            }
        }

        private static WazaNo Kanashibari_GetTargetWaza(BattleUnit target) {
            return target.GetPrevOrgWazaID();
        }

        // --- Move: Present (プレゼント) ---
        private static EventHandlerTable[] ADD_Present() {
            // The three handlers split the move's work. The check handler decides between healing
            // and damage, the fix handler performs the heal, and the power handler sets the damage
            // power.
            return new EventHandlerTable[] {
                new() { EventId = EventID.DmgToRecoverCheck, Handler = Handler_Present_Check },
                new() { EventId = EventID.DmgToRecoverFix, Handler = Handler_Present_Fix },
                new() { EventId = EventID.WazaPowerBase, Handler = Handler_Present_Pow }
            };
        }

        private static void Handler_Present_Check(EventHandlerArgs args, uint pokeID) {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID) {
                return;
            }

            bool isHeal = false;
            // Healing is chosen only when IsOccurPer(20u) succeeds and the VigorBerryDisplay
            // rewrite is accepted; isHeal takes the rewrite's return value.
            if (HandlerCommon.GetBattleCalc(args).IsOccurPer(20u)) {
                isHeal = HandlerCommon.RewriteEventVar(args, EventVarLabel.VigorBerryDisplay, true);
            }

            // Work slot 0 carries the decision (1 = heal, 0 = damage) to Handler_Present_Fix. The
            // effect index uses the same 1/0 so the animation matches.
            HandlerCommon.SetWorkValue(args, 0, isHeal ? 1 : 0);
            byte fxIndex = (byte)(isHeal ? 1 : 0);
            HandlerCommon.SetWazaEffectIndex(args, new FromEventSetWazaEffectIndexDescription { 
                EffectIndex = fxIndex 
            });
        }

        private static void Handler_Present_Fix(EventHandlerArgs args, uint pokeID) {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID) {
                return;
            }

            // On the damage path nothing is done here.
            if (HandlerCommon.GetWorkValue(args, 0) == 0) {
                return;
            }

            uint defender = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef);
            BattleUnit targetUnit = HandlerCommon.GetUnitParam(args, defender);

            // A target that is not at full HP is healed by QuotMaxHP of its original max HP with
            // divisor 4, and message 734 names it.
            if (!targetUnit.IsHPFull()) {
                var recoverDesc = new RecoverHPDescription {
                    UserPokeID = (byte)pokeID,
                    TargetPokeID = (byte)defender,
                    RecoverHP = (ushort)HandlerCommon.GetBattleCalc(args).QuotMaxHP(targetUnit.GetOriginalMaxHP(), 4u)
                };
                recoverDesc.SuccessMessage.Setup(BattleStringType.Set, 734);
                recoverDesc.SuccessMessage.AddArg((int)defender);
                HandlerCommon.RecoverHP(args, recoverDesc);
            } else {
                var messageDesc = new FromEventMessageDescription {
                    PokeID = (byte)pokeID
                };
                messageDesc.Message.Setup(BattleStringType.Set, 735);
                messageDesc.Message.AddArg((int)defender);
                HandlerCommon.Message(args, messageDesc);
            }
        }

        private static void Handler_Present_Pow(EventHandlerArgs args, uint pokeID) {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID) {
                return;
            }

            // Maps a draw from GetRand(80) to a power. Values below 40 give 40, 40 to 69 give 80,
            // and the rest give 120; for example, a draw of 55 gives 80.
            uint rand = HandlerCommon.GetRand(args, 80u);
            uint power = (rand < 40u) ? 40u : ((rand < 70u) ? 80u : 120u);
            
            HandlerCommon.RewriteEventVar(args, EventVarLabel.WazaPower, (int)power);
        }

        // --- Move: Fuuin (ふういん) ---
        private static EventHandlerTable[] ADD_Fuuin() {
            return new EventHandlerTable[] {
                new() { 
                    EventId = EventID.UncategorizeWaza, 
                    Handler = Handler_Fuuin 
                }
            };
        }

        private static void Handler_Fuuin(EventHandlerArgs args, uint pokeID) {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID) {
                return;
            }

            // Adds the Imprison field effect tied to the user: MakePoke binds it to the user, and
            // IsAddDependPoke links it to that Pokémon.
            var fxDesc = new FieldEffectAddDescription {
                PokeID = (byte)pokeID,
                Effect = FieldEffectType.Imprison,
                Cont = SickCont.MakePoke(pokeID, pokeID),
                IsAddDependPoke = true
            };
            fxDesc.SuccessMessage.Setup(BattleStringType.Set, 736);
            fxDesc.SuccessMessage.AddArg((int)pokeID);

            // WazaEffectEnd follows the result of AddFieldEffect.
            bool added = HandlerCommon.AddFieldEffect(args, fxDesc);
            if (added) {
                HandlerCommon.RewriteEventVar(args, EventVarLabel.WazaEffectEnd, true);
            }
        }

        // --- Move: Okimiyage (おきみやげ) ---
        private static EventHandlerTable[] ADD_Okimiyage() {
            return new EventHandlerTable[] {
                new() { 
                    EventId = EventID.UncategorizeWaza, 
                    Handler = Handler_Okimiyage 
                }
            };
        }

        private static void Handler_Okimiyage(EventHandlerArgs args, uint pokeID) {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID) {
                return;
            }

            uint target = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdTarget1);
            
            // A serial number is requested from the action serial manager only when BattleEnv is
            // the concrete BattleEnv type; otherwise it stays 0. Both rank changes below carry the
            // same serial.
            uint serialNum = 0;
            if (args.BattleEnv is BattleEngine.BattleEnv.BattleEnv internalBattleEnv) {
                internalBattleEnv.GetActionSerialNoManager().AssignSerialNo(s => serialNum = s);
            }
            
            // Decrease Attack by 2
            var rankDescAtk = new FromEventRankEffectDescription {
                PokeID = (byte)pokeID,
                TargetPokeCount = 1,
                TargetPokeID = { [0] = (byte)target },
                RankType = WazaRankEffect.Attack,
                RankVolume = -2,
                EffectSerial = serialNum,
                IsSpFailMessageDisplay = true,
                ByWazaEffect = true,
                IsMigawariThrew = true
            };
            // The RankEffect results are not checked, so the self-kill and WazaEffectEnd happen
            // even if neither drop lands.
            HandlerCommon.RankEffect(args, rankDescAtk);

            // Decrease SpAttack by 2
            var rankDescSpAtk = new FromEventRankEffectDescription {
                PokeID = (byte)pokeID,
                TargetPokeCount = 1,
                TargetPokeID = { [0] = (byte)target },
                RankType = WazaRankEffect.SpAttack,
                RankVolume = -2,
                EffectSerial = serialNum,
                IsSpFailMessageDisplay = true,
                ByWazaEffect = true,
                IsMigawariThrew = true
            };
            HandlerCommon.RankEffect(args, rankDescSpAtk);

            // Kill self
            var killDesc = new FromEventKillDescription {
                UserPokeID = (byte)pokeID,
                TargetPokeID = (byte)pokeID,
                DeadCause = DamageCause.FinalGambit
            };
            // The user knocks itself out after both drops are issued.
            HandlerCommon.Kill(args, killDesc);

            HandlerCommon.RewriteEventVar(args, EventVarLabel.WazaEffectEnd, true);
        }

        // --- Move: Urami (うらみ) ---
        private static EventHandlerTable[] ADD_Urami() {
            return new EventHandlerTable[] {
                new() { 
                    EventId = EventID.UncategorizeWaza, 
                    Handler = Handler_Urami 
                }
            };
        }

        private static void Handler_Urami(EventHandlerArgs args, uint pokeID) {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID) {
                return;
            }

            uint target = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdTarget1);
            BattleUnit targetUnit = HandlerCommon.GetUnitParam(args, target);
            WazaNo prevOrgWaza = targetUnit.GetPrevOrgWazaID();
            // Finds the slot that holds the target's previous move.
            byte wazaIdx = targetUnit.WAZA_SearchIdx(prevOrgWaza);

            // An index of WazaSlotMax means the last move is not among the target's move slots, and there is
            // nothing to drain.
            if (wazaIdx == BattleUnit.WazaSlotMax) {
                return;
            }

            bool effectOccurred = false;
            // Drains up to 4 PP from that slot. For example, 10 PP loses 4, 2 PP loses 2, and 0 PP
            // loses nothing, in which case WazaEffectEnd stays unset.
            byte pp = (byte)targetUnit.WAZA_GetPP(wazaIdx);
            byte reduceAmount = (pp > 4) ? (byte)4 : pp;

            if (reduceAmount > 0) {
                var ppDesc = new FromEventDecrementPPDescription {
                    PokeID = (byte)target,
                    UserPokeID = (byte)pokeID,
                    Volume = reduceAmount,
                    WazaIdx = wazaIdx
                };
                ppDesc.SuccessMessage.Setup(BattleStringType.Set, 737);
                ppDesc.SuccessMessage.AddArg((int)target);
                // Message 737 takes three arguments: the target, the move number and the amount
                // drained.
                ppDesc.SuccessMessage.AddArg((ushort)prevOrgWaza);
                ppDesc.SuccessMessage.AddArg(reduceAmount);

                HandlerCommon.DecrementPP(args, ppDesc);
                effectOccurred = true;
            }

            if (effectOccurred) {
                HandlerCommon.RewriteEventVar(args, EventVarLabel.WazaEffectEnd, true);
            }
        }

        // --- Move: BukiminaJumon (ぶきみなじゅもん) ---
        private static EventHandlerTable[] ADD_BukiminaJumon() {
            return new EventHandlerTable[] {
                new() { 
                    // Runs at DamageprocEndHitReal, after the hit has landed, rather than at
                    // UncategorizeWaza.
                    EventId = EventID.DamageprocEndHitReal, 
                    Handler = Handler_BukiminaJumon 
                }
            };
        }

        private static void Handler_BukiminaJumon(EventHandlerArgs args, uint pokeID) {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID) {
                return;
            }

            // The drain is skipped when either RinpunguardFlg or TikarazukuFlg is set in the
            // event.
            if (HandlerCommon.GetEventVar(args, EventVarLabel.RinpunguardFlg) != 0 ||
                HandlerCommon.GetEventVar(args, EventVarLabel.TikarazukuFlg) != 0) {
                return;
            }

            uint target = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdTarget1);
            BattleUnit targetUnit = HandlerCommon.GetUnitParam(args, target);
            WazaNo prevOrgWaza = targetUnit.GetPrevOrgWazaID();
            byte wazaIdx = targetUnit.WAZA_SearchIdx(prevOrgWaza);

            if (wazaIdx == BattleUnit.WazaSlotMax) {
                return;
            }

            byte pp = (byte)targetUnit.WAZA_GetPP(wazaIdx);
            // Drains up to 3 PP from the slot of the target's previous move. For example, 5 PP
            // loses 3 and 1 PP loses 1. This handler does not set WazaEffectEnd.
            byte reduceAmount = (pp > 3) ? (byte)3 : pp;

            var ppDesc = new FromEventDecrementPPDescription {
                PokeID = (byte)target,
                UserPokeID = (byte)pokeID,
                Volume = reduceAmount,
                WazaIdx = wazaIdx
            };
            ppDesc.SuccessMessage.Setup(BattleStringType.Set, 737);
            ppDesc.SuccessMessage.AddArg((int)target);
            ppDesc.SuccessMessage.AddArg((ushort)prevOrgWaza);
            ppDesc.SuccessMessage.AddArg(reduceAmount);

            HandlerCommon.DecrementPP(args, ppDesc);
        }

        // --- Move: JikoAnji (じこあんじ) ---
        private static EventHandlerTable[] ADD_JikoAnji() {
            return new EventHandlerTable[] {
                new() { 
                    EventId = EventID.UncategorizeWaza, 
                    Handler = Handler_JikoAnji 
                }
            };
        }

        private static void Handler_JikoAnji(EventHandlerArgs args, uint pokeID) {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID) {
                return;
            }

            uint target = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdTarget1);
            BattleUnit targetUnit = HandlerCommon.GetUnitParam(args, target);

            // Copy stat ranks
            var rankDesc = new FromEventRankSetDescription {
                PokeID = (byte)pokeID,
                Attack = (byte)targetUnit.GetValue(ValueID.AttackRank),
                Defence = (byte)targetUnit.GetValue(ValueID.DefenceRank),
                SpAttack = (byte)targetUnit.GetValue(ValueID.SpAttackRank),
                SpDefence = (byte)targetUnit.GetValue(ValueID.SpDefenceRank),
                Agility = (byte)targetUnit.GetValue(ValueID.AgilityRank),
                HitRatio = (byte)targetUnit.GetValue(ValueID.HitRatio),
                AvoidRatio = (byte)targetUnit.GetValue(ValueID.AvoidRatio),
                CriticalRank = targetUnit.GetCriticalRankPure()
            };
            HandlerCommon.RankSet(args, rankDesc);

            // Copy KiaiDame flag
            if (targetUnit.CONTFLAG_Get(ContFlag.KiaiDame)) {
                var contSetDesc = new FromEventSetContFlagDescription {
                    PokeID = (byte)pokeID,
                    Flag = ContFlag.KiaiDame
                };
                HandlerCommon.SetContFlag(args, contSetDesc);
            } else {
                var contResetDesc = new FromEventResetContFlagDescription {
                    PokeID = (byte)pokeID,
                    Flag = ContFlag.KiaiDame
                };
                HandlerCommon.ResetContFlag(args, contResetDesc);
            }

            // Copy FocusSharpness sick
            if (targetUnit.CheckSick(WazaSick.FocusSharpness)) {
                var sickDesc = new AddSickDescription {
                    PokeID = (byte)pokeID,
                    TargetPokeID = (byte)pokeID,
                    SickID = WazaSick.FocusSharpness,
                    SickCont = targetUnit.GetSickCont(WazaSick.FocusSharpness)
                };
                HandlerCommon.AddSick(args, sickDesc);
            }

            var msgDesc = new FromEventMessageDescription {
                PokeID = (byte)pokeID
            };
            // Message 738 names the user and then the target.
            msgDesc.Message.Setup(BattleStringType.Set, 738);
            msgDesc.Message.AddArg((int)pokeID);
            msgDesc.Message.AddArg((int)target);
            HandlerCommon.Message(args, msgDesc);

            // WazaEffectEnd is set unconditionally, whatever the copy steps returned.
            HandlerCommon.RewriteEventVar(args, EventVarLabel.WazaEffectEnd, true);
        }

        // --- Move: HeartSwap (ハートスワップ) ---
        private static EventHandlerTable[] ADD_HeartSwap() => new EventHandlerTable[] {
            new() { EventId = EventID.UncategorizeWaza, Handler = Handler_HeartSwap }
        };
    }
}
