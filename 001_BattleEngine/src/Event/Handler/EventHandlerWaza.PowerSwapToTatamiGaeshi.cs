/*
 * Move-effect handlers for the battle event system. They cover stat-rank swaps between the user
 * and its first target, base-stat swaps and averages, a must-hit lock, a self must-hit tied to the
 * poison check, side-wide screens and entry hazards, and two guard moves that depend on turn
 * order. Each ADD_ method returns a table pairing an EventID with a handler; each handler receives
 * the event args and its owner's ID, and most first check, directly or through
 * Common_SideEffectCore, that the event's attacker or current battler is that owner. Handlers read
 * event variables and unit parameters through HandlerCommon, build a description object, pass it
 * to a HandlerCommon command, and usually set SkipRemainHandler afterwards. The Dokudoku pair
 * shares state between two events through work slot 0.
 */
using BattleEngine.Core.Types;
using BattleEngine.Field;
using BattleEngine.Daldedor.Status;
using BattleEngine.Daldedor.Unit;
using BattleEngine.Section;

namespace BattleEngine.Event.Handler
{
    public static partial class EventHandlerWaza
    {
        #region Heart Swap

        /// <summary>
        /// Swaps every stat rank, plus hit and avoid ratios, between the user and the event's first
        /// target, and returns at once unless the owner is the attacker. Both rank-set descriptions
        /// are built before either RankSet runs, so every value they carry is read from the state
        /// before the swap. Critical rank is not exchanged: each description takes its own unit's
        /// pure critical rank. Example: user Attack rank 2 and target 1 give the user 1 through
        /// setRank1 and the target 2 through setRank2.
        /// </summary>
        private static void Handler_HeartSwap(EventHandlerArgs args, uint pokeID)
        {
            // 技使用ポケモンか判定
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID)
                return;

            //相手のポケモンIDを取得
            var targetPokeID = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdTarget1);


            // Only PokeIdTarget1 is read, so the swap involves exactly one target unit.
            var targetUnit = HandlerCommon.GetUnitParam(args, targetPokeID);
            // The user's values are kept in locals because setRank1 is filled from the target and
            // setRank2 needs the user's pre-swap values.
            var selfUnit = HandlerCommon.GetUnitParam(args, pokeID);

            //ランク補正値保持
            var atkRank = selfUnit.GetValue(ValueID.AttackRank);
            var defRank = selfUnit.GetValue(ValueID.DefenceRank);
            var spaRank = selfUnit.GetValue(ValueID.SpAttackRank);
            var spdRank = selfUnit.GetValue(ValueID.SpDefenceRank);
            var aglRank = selfUnit.GetValue(ValueID.AgilityRank);
            var hitRank = selfUnit.GetValue(ValueID.HitRatio);
            var avoidRank = selfUnit.GetValue(ValueID.AvoidRatio);
            // Read with GetCriticalRankPure rather than GetValue; this value goes back to the user
            // in setRank1, so the user's critical rank is rewritten with what it already holds.
            var criRank = selfUnit.GetCriticalRankPure();

            // ↓補正値適用
            var setRank1 = new FromEventRankSetDescription
            {
                PokeID = (byte)pokeID,
                Attack = (byte)targetUnit.GetValue(ValueID.AttackRank),
                Defence = (byte)targetUnit.GetValue(ValueID.DefenceRank),
                SpAttack = (byte)targetUnit.GetValue(ValueID.SpAttackRank),
                SpDefence = (byte)targetUnit.GetValue(ValueID.SpDefenceRank),
                Agility = (byte)targetUnit.GetValue(ValueID.AgilityRank),
                HitRatio = (byte)targetUnit.GetValue(ValueID.HitRatio),
                AvoidRatio = (byte)targetUnit.GetValue(ValueID.AvoidRatio),
                CriticalRank = (byte)criRank
            };

            // ↑補正値適用
            var setRank2 = new FromEventRankSetDescription
            {
                PokeID = (byte)targetPokeID,
                Attack = (byte)atkRank,
                Defence = (byte)defRank,
                SpAttack = (byte)spaRank,
                SpDefence = (byte)spdRank,
                Agility = (byte)aglRank,
                HitRatio = (byte)hitRank,
                AvoidRatio = (byte)avoidRank,
                CriticalRank = targetUnit.GetCriticalRankPure()
            };

            // The user is written first, then the target; both descriptions set all eight fields,
            // and their values were fixed when they were built, so this order does not change the
            // results.
            HandlerCommon.RankSet(args, setRank1);
            HandlerCommon.RankSet(args, setRank2);

            // The message is queued only after both RankSet calls.
            var parameter = new FromEventMessageDescription
            {
                PokeID = (byte)pokeID
            };
            // Set-type string 739 with the user's ID as its only argument.
            parameter.Message.Setup(BattleStringType.Set, 739);
            parameter.Message.AddArg((int)pokeID);

            HandlerCommon.Message(args, parameter);

            // No success value is checked here, so the flag is set whenever the handler gets past
            // the attacker test.
            HandlerCommon.RewriteEventVar(args, EventVarLabel.SkipRemainHandler, true);
        }
        #endregion


        #region Power Swap

        /// <summary>
        /// Registers Handler_PowerSwap for the UncategorizeWaza event only.
        /// </summary>
        private static EventHandlerTable[] ADD_PowerSwap()
        {
            return new EventHandlerTable[]
            {
                new EventHandlerTable
                {
                    EventId = EventID.UncategorizeWaza,
                    Handler = Handler_PowerSwap,
                }
            };
        }

        /// <summary>
        /// Exchanges only the Attack and SpAttack ranks between user and target. Every other field
        /// of each description is copied from that unit's own current value, so those fields are
        /// rewritten with what they already hold. Example: user Attack 3 and SpAttack 0, target
        /// Attack 1 and SpAttack 2, leave the user with 1 and 2 and the target with 3 and 0.
        /// </summary>
        private static void Handler_PowerSwap(EventHandlerArgs args, uint pokeID)
        {
            // 技使用ポケモンか判定
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID)
                return;

            //相手のポケモンIDを取得
            var targetPokeID = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdTarget1);



            // The target comes from PokeIdTarget1, the user from the handler's owner ID.
            var targetUnit = HandlerCommon.GetUnitParam(args, targetPokeID);
            var selfUnit = HandlerCommon.GetUnitParam(args, pokeID);

            //攻撃補正値保持
            var atk = selfUnit.GetValue(ValueID.AttackRank);
            // atk and spa hold the user's values for setRank2; the target's values are read inline
            // in setRank1, and both descriptions are complete before RankSet is first called.
            var spa = selfUnit.GetValue(ValueID.SpAttackRank);

            // ↓補正値適用
            var setRank1 = new FromEventRankSetDescription
            {
                PokeID = (byte)pokeID,
                Attack = (byte)targetUnit.GetValue(ValueID.AttackRank),
                SpAttack = (byte)targetUnit.GetValue(ValueID.SpAttackRank),
                Defence = (byte)selfUnit.GetValue(ValueID.DefenceRank),
                SpDefence = (byte)selfUnit.GetValue(ValueID.SpDefenceRank),
                Agility = (byte)selfUnit.GetValue(ValueID.AgilityRank),
                HitRatio = (byte)selfUnit.GetValue(ValueID.HitRatio),
                AvoidRatio = (byte)selfUnit.GetValue(ValueID.AvoidRatio),
                CriticalRank = selfUnit.GetCriticalRankPure()
            };

            // ↑補正値適用
            var setRank2 = new FromEventRankSetDescription
            {
                PokeID = (byte)targetPokeID,
                Attack = (byte)atk,
                SpAttack = (byte)spa,
                Defence = (byte)targetUnit.GetValue(ValueID.DefenceRank),
                SpDefence = (byte)targetUnit.GetValue(ValueID.SpDefenceRank),
                Agility = (byte)targetUnit.GetValue(ValueID.AgilityRank),
                HitRatio = (byte)targetUnit.GetValue(ValueID.HitRatio),
                AvoidRatio = (byte)targetUnit.GetValue(ValueID.AvoidRatio),
                CriticalRank = targetUnit.GetCriticalRankPure()
            };

            // User first, then target; the rank values were already captured in the two
            // descriptions.
            HandlerCommon.RankSet(args, setRank1);
            HandlerCommon.RankSet(args, setRank2);

            var parameter = new FromEventMessageDescription
            {
                PokeID = (byte)pokeID
            };
            // Set-type string 740 with the user's ID, sent after both rank sets.
            parameter.Message.Setup(BattleStringType.Set, 740);
            parameter.Message.AddArg((int)pokeID);

            HandlerCommon.Message(args, parameter);

            // Set whenever the attacker test passes, because neither RankSet result is checked.
            HandlerCommon.RewriteEventVar(args, EventVarLabel.SkipRemainHandler, true);
        }

        #endregion

        #region Guard Swap

        /// <summary>
        /// Registers Handler_GuardSwap for the UncategorizeWaza event only.
        /// </summary>
        private static EventHandlerTable[] ADD_GuardSwap()
        {
            return new EventHandlerTable[]
            {
                new EventHandlerTable
                {
                    EventId = EventID.UncategorizeWaza,
                    Handler = Handler_GuardSwap,
                }
            };
        }

        /// <summary>
        /// Exchanges only the Defence and SpDefence ranks between user and target, using the same
        /// pattern as Power Swap. Example: user Defence 2 and SpDefence 1, target 0 and 3, leave
        /// the user with 0 and 3 and the target with 2 and 1. Attack, SpAttack, Agility, hit, avoid
        /// and critical values are copied from each unit onto itself.
        /// </summary>
        private static void Handler_GuardSwap(EventHandlerArgs args, uint pokeID)
        {
            // 技使用ポケモンか判定
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID)
                return;

            //相手のポケモンIDを取得
            var targetPokeID = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdTarget1);



            var targetUnit = HandlerCommon.GetUnitParam(args, targetPokeID);
            var selfUnit = HandlerCommon.GetUnitParam(args, pokeID);

            //防御補正値保持
            var def = selfUnit.GetValue(ValueID.DefenceRank);
            // def and spd carry the user's values into setRank2; the target's values go into
            // setRank1 directly.
            var spd = selfUnit.GetValue(ValueID.SpDefenceRank);

            // ↓補正値適用
            var setRank1 = new FromEventRankSetDescription
            {
                PokeID = (byte)pokeID,
                Attack = (byte)selfUnit.GetValue(ValueID.AttackRank),
                SpAttack = (byte)selfUnit.GetValue(ValueID.SpAttackRank),
                Defence = (byte)targetUnit.GetValue(ValueID.DefenceRank),
                SpDefence = (byte)targetUnit.GetValue(ValueID.SpDefenceRank),
                Agility = (byte)selfUnit.GetValue(ValueID.AgilityRank),
                HitRatio = (byte)selfUnit.GetValue(ValueID.HitRatio),
                AvoidRatio = (byte)selfUnit.GetValue(ValueID.AvoidRatio),
                CriticalRank = selfUnit.GetCriticalRankPure()
            };

            // ↑補正値適用
            var setRank2 = new FromEventRankSetDescription
            {
                PokeID = (byte)targetPokeID,
                Attack = (byte)targetUnit.GetValue(ValueID.AttackRank),
                SpAttack = (byte)targetUnit.GetValue(ValueID.SpAttackRank),
                Defence = (byte)def,
                SpDefence = (byte)spd,
                Agility = (byte)targetUnit.GetValue(ValueID.AgilityRank),
                HitRatio = (byte)targetUnit.GetValue(ValueID.HitRatio),
                AvoidRatio = (byte)targetUnit.GetValue(ValueID.AvoidRatio),
                CriticalRank = targetUnit.GetCriticalRankPure()
            };

            // Both descriptions were fully built from pre-swap values before this first write.
            HandlerCommon.RankSet(args, setRank1);
            HandlerCommon.RankSet(args, setRank2);

            var parameter = new FromEventMessageDescription
            {
                PokeID = (byte)pokeID
            };
            // Set-type string 741 with the user's ID.
            parameter.Message.Setup(BattleStringType.Set, 741);
            parameter.Message.AddArg((int)pokeID);

            HandlerCommon.Message(args, parameter);

            HandlerCommon.RewriteEventVar(args, EventVarLabel.SkipRemainHandler, true);
        }

        #endregion

        #region Power Trick

        /// <summary>
        /// Registers Handler_PowerTrick for the UncategorizeWaza event only.
        /// </summary>
        private static EventHandlerTable[] ADD_PowerTrick()
        {
            return new EventHandlerTable[]
            {
                new EventHandlerTable
                {
                    EventId = EventID.UncategorizeWaza,
                    Handler = Handler_PowerTrick,
                }
            };
        }

        /// <summary>
        /// Swaps the user's own base Attack and base Defence and involves no target. Both getters
        /// run while the command is being built, before SetPower, so each reads the pre-swap value.
        /// Example: base Attack 100 and base Defence 80 become Attack 80 and Defence 100.
        /// </summary>
        private static void Handler_PowerTrick(EventHandlerArgs args, uint pokeID)
        {
            // 技使用ポケモンか判定
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID)
                return;

            var param = HandlerCommon.GetUnitParam(args, pokeID);

            // Only Attack and Defence are flagged as enabled, so these are the only two fields the
            // command marks for writing.
            var command = new FromEventSetPowerDescription
            {
                PokeID = (byte)pokeID,
                Attack = param.GetBaseDeffence(),
                Defence = param.GetBaseAttack(),
                IsAttackEnable = true,
                IsDefenceEnable = true
            };
            // The success message, Set-type string 742 with the user's ID, travels inside the
            // command rather than through a separate Message call.
            command.SuccessMessage.Setup(BattleStringType.Set, 742);
            command.SuccessMessage.AddArg((int)pokeID);

            // The return value of SetPower is not used.
            HandlerCommon.SetPower(args, command);


            // The PowerTrick continuous flag is set after SetPower and does not depend on its
            // outcome, so it is set whenever the attacker test passes.
            var flagSetParam = new FromEventSetContFlagDescription
            {
                PokeID = (byte)pokeID,
                Flag = ContFlag.PowerTrick
            };
            HandlerCommon.SetContFlag(args, flagSetParam);


            // Set unconditionally once the attacker test has passed.
            HandlerCommon.RewriteEventVar(args, EventVarLabel.SkipRemainHandler, true);
        }

        #endregion

        #region Power Share

        /// <summary>
        /// Registers Handler_PowerShare for the UncategorizeWaza event only.
        /// </summary>
        private static EventHandlerTable[] ADD_PowerShare()
        {
            return new EventHandlerTable[]
            {
                new EventHandlerTable
                {
                    EventId = EventID.UncategorizeWaza,
                    Handler = Handler_PowerShare,
                }
            };
        }

        /// <summary>
        /// Averages the base Attack and base SpAttack of the user and its first target, then writes
        /// the same pair to both. Only the Attack and SpAttack enable flags are set on each
        /// description.
        /// </summary>
        private static void Handler_PowerShare(EventHandlerArgs args, uint pokeID)
        {
            // 技使用ポケモンか判定
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID)
                return;

            //相手のポケモンIDを取得
            var targetPokeID = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdTarget1);



            var targetUnit = HandlerCommon.GetUnitParam(args, targetPokeID);
            var selfUnit = HandlerCommon.GetUnitParam(args, pokeID);

            // Integer division truncates before the ushort cast. Example: 101 and 120 give 221 / 2
            // = 110, and both units get 110.
            var atk = (ushort)((selfUnit.GetBaseAttack() + targetUnit.GetBaseAttack()) / 2);
            // Same averaging for SpAttack. Example: 90 and 95 give 185 / 2 = 92.
            var spa = (ushort)((selfUnit.GetBaseSPAttack() + targetUnit.GetBaseSPAttack()) / 2);

            // ↓補正値適用
            var setRank1 = new FromEventSetPowerDescription
            {
                PokeID = (byte)targetPokeID,
                Attack = atk,
                SpAttack = spa,
                IsAttackEnable = true,
                IsSpAttackEnable = true,
            };

            // ↑補正値適用
            var setRank2 = new FromEventSetPowerDescription
            {
                PokeID = (byte)pokeID,
                Attack = atk,
                SpAttack = spa,
                IsAttackEnable = true,
                IsSpAttackEnable = true
            };
            // Only the user's description carries a success message, Set-type string 0 with the
            // user's ID; the target's write has none.
            setRank2.SuccessMessage.Setup(BattleStringType.Set, 0);
            setRank2.SuccessMessage.AddArg((int)pokeID);

            // The target is written before the user. Both averages were computed beforehand, so
            // this order does not change the values.
            HandlerCommon.SetPower(args, setRank1);
            HandlerCommon.SetPower(args, setRank2);

            // Set without checking either SetPower result.
            HandlerCommon.RewriteEventVar(args, EventVarLabel.SkipRemainHandler, true);
        }

        #endregion

        #region Guard Share

        /// <summary>
        /// Registers Handler_GuardShare for the UncategorizeWaza event only.
        /// </summary>
        private static EventHandlerTable[] ADD_GuardShare()
        {
            return new EventHandlerTable[]
            {
                new EventHandlerTable
                {
                    EventId = EventID.UncategorizeWaza,
                    Handler = Handler_GuardShare,
                }
            };
        }

        /// <summary>
        /// Averages the base Defence and base SpDefence of the user and its first target, then
        /// writes the same pair to both with only the Defence and SpDefence enable flags set.
        /// </summary>
        private static void Handler_GuardShare(EventHandlerArgs args, uint pokeID)
        {
            // 技使用ポケモンか判定
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID)
                return;

            //相手のポケモンIDを取得
            var targetPokeID = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdTarget1);



            var targetUnit = HandlerCommon.GetUnitParam(args, targetPokeID);
            var selfUnit = HandlerCommon.GetUnitParam(args, pokeID);

            // Truncating average. Example: 80 and 95 give 175 / 2 = 87.
            var def = (ushort)((selfUnit.GetBaseDeffence() + targetUnit.GetBaseDeffence()) / 2);
            var spd = (ushort)((selfUnit.GetBaseSPDeffence() + targetUnit.GetBaseSPDeffence()) / 2);

            // ↓補正値適用
            var setRank1 = new FromEventSetPowerDescription
            {
                PokeID = (byte)targetPokeID,
                Defence = def,
                SpDefence = spd,
                IsDefenceEnable = true,
                IsSpDefenceEnable = true,
            };

            // ↑補正値適用
            var setRank2 = new FromEventSetPowerDescription
            {
                PokeID = (byte)pokeID,
                Defence = def,
                SpDefence = spd,
                IsDefenceEnable = true,
                IsSpDefenceEnable = true
            };
            // As in Power Share, only the user's write carries the success message.
            setRank2.SuccessMessage.Setup(BattleStringType.Set, 0);
            setRank2.SuccessMessage.AddArg((int)pokeID);

            // Target first, then user; the averages are fixed before either call.
            HandlerCommon.SetPower(args, setRank1);
            HandlerCommon.SetPower(args, setRank2);

            HandlerCommon.RewriteEventVar(args, EventVarLabel.SkipRemainHandler, true);
        }

        #endregion


        #region わざ：ロックオン
        /// <summary>
        /// Registers Handler_LockON for the UncategorizeWaza event only.
        /// </summary>
        private static EventHandlerTable[] ADD_LockON()
        {
            return new EventHandlerTable[]
            {
                new EventHandlerTable
                {
                    EventId = EventID.UncategorizeWaza,
                    Handler = Handler_LockON,
                }
            };
        }

        /// <summary>
        /// Adds the MustHitTarget condition to the user itself, not to the target.
        /// SickCont.MakePokeTurn links it to targetPokeID with a count of 2.
        /// </summary>
        private static void Handler_LockON(EventHandlerArgs args, uint pokeID)
        {
            // 技使用ポケモンか判定
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID)
                return;

            //相手のポケモンIDを取得
            var targetPokeID = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdTarget1);


            var parameter = new AddSickDescription
            {
                PokeID = (byte)pokeID,
                TargetPokeID = (byte)pokeID,
                SickID = WazaSick.MustHitTarget,
                SickCont = SickCont.MakePokeTurn(pokeID, targetPokeID, 2)
            };
            // Set-type string 0 with two arguments: the user's ID first, then the target's ID.
            parameter.SpecialMessage.Setup(BattleStringType.Set, 0);
            parameter.SpecialMessage.AddArg((int)pokeID);
            parameter.SpecialMessage.AddArg((int)targetPokeID);

            // AddSick reports whether the condition was added.
            var isSuccess = HandlerCommon.AddSick(args, parameter);

            // The skip flag is set only when AddSick succeeds, so a failed add leaves
            // SkipRemainHandler unchanged.
            if (isSuccess)
            {
                HandlerCommon.RewriteEventVar(args, EventVarLabel.SkipRemainHandler, true);
            }
        }
        #endregion

        #region どくどく
        /// <summary>
        /// Two entries share work slot 0. WazaExeStart may add a condition, and WazaExecuteDone
        /// cures DokuGKind only if that add succeeded.
        /// </summary>
        private static EventHandlerTable[] ADD_Dokudoku()
        {
            return new EventHandlerTable[]
            {
                new EventHandlerTable
                {
                    // The start handler is registered for WazaExeStart.
                    EventId = EventID.WazaExeStart,
                    Handler = Handler_Dokudoku
                },
                new EventHandlerTable
                {
                    EventId =EventID.WazaExecuteDone,
                    Handler = Handler_Dokudoku_Done
                }
            };
        }


        /// <summary>
        /// Compares the owner against PokeId, not PokeIdAtk. Only a user that matches the Poison
        /// type gets a one-turn MustHit condition on itself; any other user passes through without
        /// changes.
        /// </summary>
        private static void Handler_Dokudoku(EventHandlerArgs args, uint pokeID)
        {
            // 技使用ポケモンか判定
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != pokeID)
                return;

            var unit = HandlerCommon.GetUnitParam(args, pokeID);

            if (unit.IsMatchType(PokeType.Poison))
            {
                // The user is both the source and the target, and MakeTurn gives the condition a
                // count of 1.
                var wazaParam = new AddSickDescription
                {
                    PokeID = (byte)pokeID,
                    TargetPokeID = (byte)pokeID,
                    SickID = WazaSick.MustHit,
                    SickCont = SickCont.MakeTurn(pokeID, 1),
                };

                if (HandlerCommon.AddSick(args, wazaParam))
                {
                    // Work slot 0 is set to 1 only when AddSick reports success, so the done
                    // handler performs its cure only after a successful add.
                    HandlerCommon.SetWorkValue(args, 0, (uint)1);
                }
            }
        }

        /// <summary>
        /// HandlerFuncDokudokuDone
        /// </summary>
        private static void Handler_Dokudoku_Done(EventHandlerArgs args, uint pokeID)
        {
            // 技使用ポケモンか判定
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != pokeID)
                return;

            // A zero work value, whether the user is not Poison-type or the add failed, skips the
            // cure.
            if (HandlerCommon.GetWorkValue(args, 0) != 0)
            {
                // Cures the DokuGKind kind from the user alone, since the count is 1 and entry 0
                // is the user, with the standard cure message turned off.
                var wazaParam = new CureSickDescription
                {
                    PokeID = (byte)pokeID,
                    TargetPokeCount = 1,
                    TargetPokeID = { [0] = (byte)pokeID },
                    Sick = WazaSickExtended.DokuGKind,
                    IsStandardMessageDisable = true,
                };
                HandlerCommon.CureSick(args, wazaParam);
            }
        }

        #endregion

        #region 共通：場の状況を変更

        /// <summary>
        /// Wrapper for side effects that use the Std string table. It passes the side, cast to
        /// byte, as the message's single argument and asks for argument 0 to be replaced by the
        /// expanded side.
        /// </summary>
        private static bool Common_SideEffectStdMsg(EventHandlerArgs args, uint pokeID, BattleSide side, BtlSideEffect effect, SickCont cont, ushort strID)
        {
            return Common_SideEffectCore(args, pokeID, side, effect, cont, BattleStringType.Std, strID, (byte)side, true);
        }

        /// <summary>
        /// Returns false without building anything when the owner is not the attacker; otherwise
        /// returns the result of SideEffectAdd. strID is narrowed to ushort when passed to Setup.
        /// </summary>
        private static bool Common_SideEffectCore(EventHandlerArgs args, uint pokeID, BattleSide side, BtlSideEffect effect, SickCont cont, BattleStringType strType, uint strID, int strArg, bool replaceStrArg0ByExpandSide)
        {
            // 技使用ポケモンか判定
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID)
                return false;

            // The success message is attached to the description, so it depends on SideEffectAdd
            // succeeding rather than being sent separately.
            var wazaParam = new SideEffectAddDescription
            {
                PokeID = (byte)pokeID,
                Effect = effect,
                Side = side,
                Cont = cont,
                IsReplaceSuccessMessageArgs0ByExpandSide = replaceStrArg0ByExpandSide
            };
            wazaParam.SuccessMessage.Setup(strType, (ushort)strID);
            // strArg is the only argument; with replaceStrArg0ByExpandSide set, argument 0 is
            // marked for replacement by the expanded side.
            wazaParam.SuccessMessage.AddArg(strArg);

            return HandlerCommon.SideEffectAdd(args, wazaParam);
        }
        #endregion

        #region リフレクター
        /// <summary>
        /// Registers Handler_Reflector for UncategorizeWazaNoTarget.
        /// </summary>
        private static EventHandlerTable[] ADD_Reflector()
        {
            return new EventHandlerTable[]
            {
                new EventHandlerTable
                {
                    EventId = EventID.UncategorizeWazaNoTarget,
                    Handler = Handler_Reflector
                }
            };
        }


        /// <summary>
        /// わざパラ「リフレクター」
        /// </summary>
        private static void Handler_Reflector(EventHandlerArgs args, uint pokeID)
        {
            // A five-turn effect on the user's own side. The attacker check happens inside
            // Common_SideEffectCore, so this handler does no check of its own.
            var cont = SickCont.MakeTurn(pokeID, 5);
            var side = HandlerCommon.PokeIDtoSide(args, pokeID);
            // Std string 0; the side itself becomes the message argument.
            bool success = Common_SideEffectStdMsg(args, pokeID, side, BtlSideEffect.Reflector, cont, 0);

            // Only a successful add sets the flag. Because Common_SideEffectCore returns false for
            // a non-attacker, such calls leave SkipRemainHandler unchanged.
            if (success)
            {
                HandlerCommon.RewriteEventVar(args, EventVarLabel.SkipRemainHandler, true);
            }
        }

        #endregion

        #region ひかりのかべ

        /// <summary>
        /// Registers Handler_HikariNoKabe for UncategorizeWazaNoTarget.
        /// </summary>
        private static EventHandlerTable[] ADD_HikariNoKabe()
        {
            return new EventHandlerTable[]
            {
                new EventHandlerTable
                {
                    EventId = EventID.UncategorizeWazaNoTarget,
                    Handler = Handler_HikariNoKabe
                }
            };
        }


        /// <summary>
        /// わざパラ「ひかりのかべ」
        /// </summary>
        private static void Handler_HikariNoKabe(EventHandlerArgs args, uint pokeID)
        {
            // Same shape as Reflector: LightScreen on the user's own side for five turns. The
            // attacker check is left to Common_SideEffectCore.
            var side = HandlerCommon.PokeIDtoSide(args, pokeID);
            var cont = SickCont.MakeTurn(pokeID, 5);

            // Std string 0 through the shared wrapper.
            bool success = Common_SideEffectStdMsg(args, pokeID, side, BtlSideEffect.LightScreen, cont, 0);

            if (success)
            {
                HandlerCommon.RewriteEventVar(args, EventVarLabel.SkipRemainHandler, true);
            }
        }
        #endregion

        #region しんぴのまもり
        /// <summary>
        /// Registers Handler_SinpiNoMamori for UncategorizeWazaNoTarget.
        /// </summary>
        private static EventHandlerTable[] ADD_SinpiNoMamori()
        {
            return new EventHandlerTable[]
            {
                new EventHandlerTable
                {
                    EventId = EventID.UncategorizeWazaNoTarget,
                    Handler = Handler_SinpiNoMamori
                }
            };
        }


        /// <summary>
        /// わざパラ「しんぴのまもり」
        /// </summary>
        private static void Handler_SinpiNoMamori(EventHandlerArgs args, uint pokeID)
        {
            // Safeguard on the user's own side for five turns, with the flag set only on success.
            var side = HandlerCommon.PokeIDtoSide(args, pokeID);
            var cont = SickCont.MakeTurn(pokeID, 5);

            bool success = Common_SideEffectStdMsg(args, pokeID, side, BtlSideEffect.Safeguard, cont, 0);

            if (success)
            {
                HandlerCommon.RewriteEventVar(args, EventVarLabel.SkipRemainHandler, true);
            }
        }
        #endregion

        #region しろいきり

        /// <summary>
        /// Registers Handler_SiroiKiri for UncategorizeWazaNoTarget.
        /// </summary>
        private static EventHandlerTable[] ADD_SiroiKiri()
        {
            return new EventHandlerTable[]
            {
                new EventHandlerTable
                {
                    EventId = EventID.UncategorizeWazaNoTarget,
                    Handler = Handler_SiroiKiri
                }
            };
        }


        /// <summary>
        /// わざパラ「しろいきり」
        /// </summary>
        private static void Handler_SiroiKiri(EventHandlerArgs args, uint pokeID)
        {
            // Mist on the user's own side for five turns.
            var cont = SickCont.MakeTurn(pokeID, 5);
            var side = HandlerCommon.PokeIDtoSide(args, pokeID);

            bool success = Common_SideEffectStdMsg(args, pokeID, side, BtlSideEffect.Mist, cont, 0);

            if (success)
            {
                HandlerCommon.RewriteEventVar(args, EventVarLabel.SkipRemainHandler, true);
            }
        }
        #endregion

        #region おいかぜ
        /// <summary>
        /// Registers Handler_Oikaze for UncategorizeWazaNoTarget.
        /// </summary>
        private static EventHandlerTable[] ADD_Oikaze()
        {
            return new EventHandlerTable[]
            {
                new EventHandlerTable
                {
                    EventId = EventID.UncategorizeWazaNoTarget,
                    Handler = Handler_Oikaze
                }
            };
        }


        /// <summary>
        /// わざパラ「おいかぜ」
        /// </summary>
        private static void Handler_Oikaze(EventHandlerArgs args, uint pokeID)
        {
            var side = HandlerCommon.PokeIDtoSide(args, pokeID);
            // Tailwind uses a count of 4, one fewer than the five-turn screens above.
            var cont = SickCont.MakeTurn(pokeID, 4);

            bool success = Common_SideEffectStdMsg(args, pokeID, side, BtlSideEffect.Tailwind, cont, 0);

            if (success)
            {
                HandlerCommon.RewriteEventVar(args, EventVarLabel.SkipRemainHandler, true);
            }
        }
        #endregion

        #region まきびし
        /// <summary>
        /// Registers Handler_Makibisi for UncategorizeWazaNoTarget.
        /// </summary>
        private static EventHandlerTable[] ADD_Makibisi()
        {
            return new EventHandlerTable[]
            {
                new EventHandlerTable
                {
                    EventId = EventID.UncategorizeWazaNoTarget,
                    Handler = Handler_Makibisi
                }
            };
        }


        /// <summary>
        /// わざパラ「まきびし」
        /// </summary>
        private static void Handler_Makibisi(EventHandlerArgs args, uint pokeID)
        {
            // Entry hazard: the side is the opponent's, taken from PokeIDtoOpponentSide, not the
            // user's own.
            var side = HandlerCommon.PokeIDtoOpponentSide(args, pokeID);
            // MakePermanent gives the hazard no turn count.
            var cont = SickCont.MakePermanent(pokeID);

            bool success = Common_SideEffectStdMsg(args, pokeID, side, BtlSideEffect.Spikes, cont, 0);

            if (success)
            {
                HandlerCommon.RewriteEventVar(args, EventVarLabel.SkipRemainHandler, true);
            }
        }
        #endregion

        #region どくびし
        /// <summary>
        /// Registers Handler_Dokubisi for UncategorizeWazaNoTarget.
        /// </summary>
        private static EventHandlerTable[] ADD_Dokubisi()
        {
            return new EventHandlerTable[]
            {
                new EventHandlerTable
                {
                    EventId = EventID.UncategorizeWazaNoTarget,
                    Handler = Handler_Dokubisi
                }
            };
        }


        /// <summary>
        /// わざパラ「どくびし」
        /// </summary>
        private static void Handler_Dokubisi(EventHandlerArgs args, uint pokeID)
        {
            // ToxicSpikes follows the Spikes pattern: permanent and placed on the opponent's side.
            var cont = SickCont.MakePermanent(pokeID);
            var side = HandlerCommon.PokeIDtoOpponentSide(args, pokeID);

            bool success = Common_SideEffectStdMsg(args, pokeID, side, BtlSideEffect.ToxicSpikes, cont, 0);

            if (success)
            {
                HandlerCommon.RewriteEventVar(args, EventVarLabel.SkipRemainHandler, true);
            }
        }
        #endregion

        #region ステルスロック
        /// <summary>
        /// Registers Handler_StealthRock for UncategorizeWazaNoTarget.
        /// </summary>
        private static EventHandlerTable[] ADD_StealthRock()
        {
            return new EventHandlerTable[]
            {
                new EventHandlerTable
                {
                    EventId = EventID.UncategorizeWazaNoTarget,
                    Handler = Handler_StealthRock
                }
            };
        }


        /// <summary>
        /// わざパラ「ステルスロック」
        /// </summary>
        private static void Handler_StealthRock(EventHandlerArgs args, uint pokeID)
        {
            // StealthRock is permanent and placed on the opponent's side.
            var cont = SickCont.MakePermanent(pokeID);
            var side = HandlerCommon.PokeIDtoOpponentSide(args, pokeID);

            bool success = Common_SideEffectStdMsg(args, pokeID, side, BtlSideEffect.StealthRock, cont, 0);

            if (success)
            {
                HandlerCommon.RewriteEventVar(args, EventVarLabel.SkipRemainHandler, true);
            }
        }
        #endregion

        #region ねばねばネット
        /// <summary>
        /// Registers Handler_NebaNebaNet for UncategorizeWazaNoTarget.
        /// </summary>
        private static EventHandlerTable[] ADD_NebaNebaNet()
        {
            return new EventHandlerTable[]
            {
                new EventHandlerTable
                {
                    EventId = EventID.UncategorizeWazaNoTarget,
                    Handler = Handler_NebaNebaNet
                }
            };
        }


        /// <summary>
        /// わざパラ「ねばねばネット」
        /// </summary>
        private static void Handler_NebaNebaNet(EventHandlerArgs args, uint pokeID)
        {
            // StickyWeb is permanent and placed on the opponent's side.
            var cont = SickCont.MakePermanent(pokeID);
            var side = HandlerCommon.PokeIDtoOpponentSide(args, pokeID);

            bool success = Common_SideEffectStdMsg(args, pokeID, side, BtlSideEffect.StickyWeb, cont, 0);

            if (success)
            {
                HandlerCommon.RewriteEventVar(args, EventVarLabel.SkipRemainHandler, true);
            }
        }
        #endregion

        #region ワイドガード

        /// <summary>
        /// Two entries: an execute check at WazaExecuteCheck3rd and the side effect at
        /// UncategorizeWazaNoTarget.
        /// </summary>
        private static EventHandlerTable[] ADD_WideGuard()
        {
            return new EventHandlerTable[]
            {
                new EventHandlerTable
                {
                    // The check entry uses the third execute-check event.
                    EventId = EventID.WazaExecuteCheck3rd,
                    Handler = Handler_WideGuard_ExeCheck
                },
                new EventHandlerTable
                {
                    EventId = EventID.UncategorizeWazaNoTarget,
                    Handler = Handler_WideGuard
                }
            };
        }

        /// <summary>
        /// HandlerFuncWidegardExeCheck
        /// </summary>
        private static void Handler_WideGuard_ExeCheck(EventHandlerArgs args, uint pokeID)
        {
            // Makes no attacker check; it acts only when CheckPokeOrderLast is true for the owner.
            if (!HandlerCommon.CheckPokeOrderLast(args, pokeID))
                return;

            // If the rewrite of ExecuteCheckResult to POKE_ORDER_LAST returns false, the counter
            // reset below is skipped.
            if (!HandlerCommon.RewriteEventVar(args, EventVarLabel.ExecuteCheckResult, (int)ExecuteStatus.POKE_ORDER_LAST))
                return;

            // Counter 3 of the owner is set to 0, only after the result rewrite has succeeded.
            var setCounter = new FromEventSetCounterDescription
            {
                PokeID = (byte)pokeID,
                CounterID = 3,
                Value = 0,
            };
            HandlerCommon.SetCounter(args, setCounter);
        }


        /// <summary>
        /// わざパラ「ワイドガード」
        /// </summary>
        private static void Handler_WideGuard(EventHandlerArgs args, uint pokeID)
        {
            // A one-turn WideGuard on the user's own side.
            var cont = SickCont.MakeTurn(pokeID, 1);
            var side = HandlerCommon.PokeIDtoSide(args, pokeID);

            bool success = Common_SideEffectStdMsg(args, pokeID, side, BtlSideEffect.WideGuard, cont, 0);

            // IncrementMamoruCounter runs whether or not the side effect was added, and before the
            // skip flag is considered.
            IncrementMamoruCounter(args, pokeID);

            // The skip flag still depends on the add having succeeded.
            if (success)
            {
                HandlerCommon.RewriteEventVar(args, EventVarLabel.SkipRemainHandler, true);
            }
        }

        #endregion

        #region たたみがえし
        /// <summary>
        /// Four entries: this move's own execute check and effect, plus Handler_Mamoru_StartSeq and
        /// Handler_Mamoru_ExeFail registered for the sequence-start and execute-fail events.
        /// </summary>
        private static EventHandlerTable[] ADD_TatamiGaeshi()
        {
            return new EventHandlerTable[]
            {
                new EventHandlerTable
                {
                    EventId = EventID.WazaExecuteCheck3rd,
                    Handler = Handler_TatamiGaeshi_ExeCheck
                },
                new EventHandlerTable
                {
                    EventId = EventID.WazaseqStart,
                    Handler = Handler_Mamoru_StartSeq
                },
                new EventHandlerTable
                {
                    EventId = EventID.WazaExecuteFail,
                    Handler = Handler_Mamoru_ExeFail
                },
                new EventHandlerTable
                {
                    EventId = EventID.UncategorizeWazaNoTarget,
                    Handler = Handler_TatamiGaeshi
                }
            };
        }

        /// <summary>
        /// Acts only when the owner is PokeId. ExecuteCheckResult becomes POKE_ORDER_LAST when
        /// CheckActionDoneOnce is true or when CheckPokeOrderLast is true. Both tests write the
        /// same value, so either one is enough, and when both hold the second rewrite repeats the
        /// first.
        /// </summary>
        private static void Handler_TatamiGaeshi_ExeCheck(EventHandlerArgs args, uint pokeID)
        {
            // 技使用ポケモンか判定
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != pokeID)
                return;

            // The rewrite result is not checked here, unlike in the WideGuard check.
            if (HandlerCommon.CheckActionDoneOnce(args, pokeID))
            {
                HandlerCommon.RewriteEventVar(args, EventVarLabel.ExecuteCheckResult, (int)ExecuteStatus.POKE_ORDER_LAST);
            }

            if (HandlerCommon.CheckPokeOrderLast(args, pokeID))
            {
                HandlerCommon.RewriteEventVar(args, EventVarLabel.ExecuteCheckResult, (int)ExecuteStatus.POKE_ORDER_LAST);
            }
        }


        /// <summary>
        /// わざパラ「たたみがえし」
        /// </summary>
        private static void Handler_TatamiGaeshi(EventHandlerArgs args, uint pokeID)
        {
            // 技使用ポケモンか判定
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID)
                return;

            // MatBlock lasts one turn on the user's own side.
            var cont = SickCont.MakeTurn(pokeID, 1);
            var side = HandlerCommon.PokeIDtoSide(args, pokeID);

            // Unlike Common_SideEffectCore, this description carries no success message.
            var wazaParam = new SideEffectAddDescription
            {
                PokeID = (byte)pokeID,
                Effect = BtlSideEffect.MatBlock,
                Side = side,
                Cont = cont,
            };

            // Nothing after this step runs unless SideEffectAdd reports the effect was added.
            var added = HandlerCommon.SideEffectAdd(args, wazaParam);

            if (!added)
                return;


            // The message is sent as its own step, only after a successful add.
            var param = new FromEventMessageDescription
            {
                PokeID = (byte)pokeID
            };
            // Set-type string 0 with the user's ID.
            param.Message.Setup(BattleStringType.Set, 0);
            param.Message.AddArg((int)pokeID);

            HandlerCommon.Message(args, param);

            // Reached only on success, so a failed add leaves SkipRemainHandler unchanged.
            HandlerCommon.RewriteEventVar(args, EventVarLabel.SkipRemainHandler, true);
        }
        #endregion

    }
}
