/*
 * Move-specific battle behaviour, written as event handlers that an event system calls while a
 * move is being processed. Each ADD_ function returns a table that pairs event IDs with handler
 * methods, and a table can bind more than one event for the same move. Every handler receives the
 * shared EventHandlerArgs and the ID of the Pokémon it belongs to. Most handlers first return
 * early unless that Pokémon is the attacker, then read or rewrite event variables through
 * HandlerCommon or submit a description object for a type, rank, field, weight or kill effect.
 * Where an effect succeeds, many handlers set SkipFlag in the same shared event variables.
 */
using BattleEngine.Core;
using BattleEngine.Core.Math;
using BattleEngine.Core.Types;
using BattleEngine.Daldedor.Unit;
using BattleEngine.Daldedor.Status;
using BattleEngine.Section;
using BattleEngine.Field;
using BattleEngine.BattleEnv;

namespace BattleEngine.Event.Handler
{
    /// <summary>
    /// ワザイベントハンドラ群
    /// </summary>
    public static partial class EventHandlerWaza
    {
        // =================================================================
        // 状態異常依存ワザパワー補正
        // =================================================================

        private static void Handler_BenomShock(EventHandlerArgs args, uint pokeID)
        {
            // This attacker guard recurs in nearly every handler. The same handler can fire for
            // any Pokémon's event, so without the check the modifier would also apply when the
            // owner is the defender or a bystander.
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != (int)pokeID)
                return;

            // The defender's ID is cast to uint so it can be used for the unit lookup.
            var defendSide = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef);
            var targetUnit = HandlerCommon.GetUnitParam(args, defendSide);

            // Only the poison condition counts here, and it raises the power-ratio multiplier
            // rather than the base power. The 2.0 is converted with Fx32.FromDouble into the
            // ratio's fixed-point form, so it combines with other ratio modifiers and does not
            // replace them.
            if (targetUnit.CheckSick(WazaSick.Poison))
            {
                HandlerCommon.MulEventVar(args, EventVarLabel.WazaPowerRatio, Fx32.FromDouble(2.0));
            }
        }

        // =================================================================
        // 眠り依存ワザパワー補正
        // =================================================================

        private static EventHandlerTable[] ADD_Tatarime()
        {
            // A single binding on WazaPowerBase, so the doubling below is applied while base power
            // is being settled.
            return new EventHandlerTable[]
            {
                new EventHandlerTable { EventId = EventID.WazaPowerBase, Handler = Handler_Tatarime },
            };
        }

        /// <summary>
        /// The target counts as afflicted when GetPokeSick returns any nonzero condition, or when
        /// CheckNemuri finds it asleep in the mode that also includes ZettaiNemuri.
        /// </summary>
        private static void Handler_Tatarime(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != (int)pokeID)
                return;

            var defendSide = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef);
            var targetUnit = HandlerCommon.GetUnitParam(args, defendSide);

            // 状態異常があれば威力2倍
            if (targetUnit.GetPokeSick() != 0 || targetUnit.CheckNemuri(NemuriCheckMode.IncludeZettaiNemuri))
            {
                // MulWazaBasePower multiplies the current base power, so any earlier base-power
                // change on the same event is doubled too.
                HandlerCommon.MulWazaBasePower(args, 2);
            }
        }

        // =================================================================
        // アイテム未所持依存ワザパワー補正
        // =================================================================

        private static EventHandlerTable[] ADD_Acrobat()
        {
            return new EventHandlerTable[]
            {
                new EventHandlerTable { EventId = EventID.WazaPowerBase, Handler = Handler_Acrobat },
            };
        }

        private static void Handler_Acrobat(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != (int)pokeID)
                return;

            var attackUnit = HandlerCommon.GetUnitParam(args, pokeID);

            // Item ID 0 is the no-item case, so the move is doubled only when the user holds
            // nothing at the moment this event fires.
            if (attackUnit.GetItem() == 0)  // アイテム未所持
            {
                HandlerCommon.MulWazaBasePower(args, 2);
            }
        }

        // =================================================================
        // 同行者依存ワザパワー補正
        // =================================================================

        private static EventHandlerTable[] ADD_AsistPower()
        {
            return new EventHandlerTable[]
            {
                new EventHandlerTable { EventId = EventID.WazaPowerBase, Handler = Handler_AsistPower },
            };
        }

        /// <summary>
        /// Power is 20 plus 20 for every rank the user has raised across its stats.
        /// </summary>
        private static void Handler_AsistPower(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != (int)pokeID)
                return;

            BattleUnit unit = HandlerCommon.GetUnitParam(args, pokeID);
            // Seven values are summed, which includes accuracy and evasion alongside the five
            // battle stats.
            ValueID[] ranks =
            {
                ValueID.AttackRank, ValueID.DefenceRank, ValueID.SpAttackRank, ValueID.SpDefenceRank,
                ValueID.AgilityRank, ValueID.HitRatio, ValueID.AvoidRatio,
            };
            int upCount = 0;
            foreach (ValueID rank in ranks)
            {
                // Each stage is measured against the default rank, and only raised stages add to
                // the count, so lowered stats never reduce the power. For example, Attack +2,
                // Speed +1 and accuracy −1 give upCount 3.
                int value = unit.GetValue(rank) - BattleUnitDefConstants.RankStatusDefault;
                if (value > 0) upCount += value;
            }
            // Continuing the example, upCount 3 gives 20 + 20 × 3 = 80. The value is written to
            // WazaPower, replacing it outright instead of multiplying it.
            HandlerCommon.RewriteEventVar(args, EventVarLabel.WazaPower, 20 + 20 * upCount);
        }

        // =================================================================
        // エレキボールのワザパワー補正
        // =================================================================

        private static EventHandlerTable[] ADD_ElectBall()
        {
            return new EventHandlerTable[]
            {
                new EventHandlerTable { EventId = EventID.WazaPowerBase, Handler = Handler_ElectBall },
            };
        }

        /// <summary>
        /// The move's power is chosen from bands of the user's speed divided by the defender's
        /// speed.
        /// </summary>
        private static void Handler_ElectBall(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != (int)pokeID)
                return;

            // 素早さ比率を計算 (素早さ比 = 自分の素早さ / 相手の素早さ)
            var selfAgility = Common_CalcAgility(args, pokeID);
            var topokeID = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef);  // 相手のpok_id
            var oppoAgility = Common_CalcAgility(args, topokeID);

            // The quotient is compared against fixed thresholds. For example, 250 against 100
            // gives a ratio of 2, or 2.5, and both land in the 80 band.
            var ratio = selfAgility / oppoAgility;
            // The bands are checked from the top down: 4 or more gives 150, 3 gives 120, 2 gives
            // 80, 1 gives 60, and anything below 1 gives 40.
            var newPower = ratio >= 4 ? 150u :
                          ratio >= 3 ? 120u :
                          ratio >= 2 ? 80u :
                          ratio >= 1 ? 60u : 40u;
            // The chosen power overwrites WazaBasePower outright.
            HandlerCommon.RewriteEventVar(args, EventVarLabel.WazaBasePower, (int)newPower);
        }

        // =================================================================
        // エコーボイスのワザパワー補正
        // =================================================================

        private static EventHandlerTable[] ADD_EchoVoice()
        {
            return new EventHandlerTable[]
            {
                new EventHandlerTable { EventId = EventID.WazaPowerBase, Handler = Handler_EchoVoice },
            };
        }

        private static void Handler_EchoVoice(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != (int)pokeID)
                return;

            // The user's move record is searched for unbroken earlier use of this same move,
            // identified by the event's sub ID.
            var selfWazaRec = HandlerCommon.GetWazaRec(args);
            var currentWaza = (WazaNo)HandlerCommon.GetSubID(args);
            // The search begins on the turn before the current one. On the first turn the value is
            // −1, the loop is skipped, and the power stays at 40.
            int turnCount = HandlerCommon.GetTurnCount(args) - 1;
            int useWazaCount = 0;

            // 記録リストを遡ってパワー補正
            while (turnCount >= 0)
            {
                // The count stops at the first earlier turn on which the move was not used. So
                // only a streak that runs back from the previous turn counts, and uses before that
                // gap are ignored.
                if (selfWazaRec.IsUsedWaza(currentWaza, (uint)turnCount))
                {
                    useWazaCount++;
                }
                else
                {
                    break;
                }
                turnCount--;
            }

            // Each turn in the streak adds 40 power, up to 200. For example, use on the last two
            // turns but not the third before them gives 2, which is 120; four or more turns give
            // 200.
            var newPower = useWazaCount switch
            {
                0 => 40U,
                1 => 80U,
                2 => 120U,
                3 => 160U,
                _ => 200U,
            };

            HandlerCommon.RewriteEventVar(args, EventVarLabel.WazaBasePower, (int)newPower);
        }

        // =================================================================
        // かたキウチのワザパワー補正
        // =================================================================

        private static EventHandlerTable[] ADD_Katakiuti()
        {
            return new EventHandlerTable[]
            {
                new EventHandlerTable { EventId = EventID.WazaPower, Handler = Handler_Katakiuti },
            };
        }

        /// <summary>
        /// Bound to WazaPower. The power ratio is doubled when an ally appears in the dead record.
        /// </summary>
        private static void Handler_Katakiuti(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != (int)pokeID)
                return;

            // args.BattleEnv is cast to the concrete environment type to reach its dead record.
            var battleEnv = (BattleEnv.BattleEnv)args.BattleEnv;
            var deadRec = battleEnv.GetDeadRec();
            // The count and each ID are read with the same first argument, 1, so the loop walks
            // exactly the entries that GetCount reports for that slot.
            byte num_max = deadRec.GetCount(1);

            for (byte idx = 0; idx < num_max; idx++)
            {
                uint dead_pokeID = deadRec.GetPokeId(1, idx);
                // IsFriendPokeID decides whether a fallen Pokémon counts as a teammate of the
                // user.
                if (HandlerCommon.IsFriendPokeID(args, pokeID, dead_pokeID))
                {
                    HandlerCommon.MulEventVar(args, EventVarLabel.WazaPowerRatio, Fx32.FromDouble(2.0));
                    // The break means the doubling happens at most once, however many allies
                    // appear in the list.
                    break;
                }
            }
        }

        // =================================================================
        // イカサマのダメージ計算処理
        // =================================================================

        private static EventHandlerTable[] ADD_Ikasama()
        {
            // Bound to AttackerPowerPrev, so the handler runs before the attacker's power is
            // finalized in the damage calculation.
            return new EventHandlerTable[]
            {
                new EventHandlerTable { EventId = EventID.AttackerPowerPrev, Handler = Handler_Ikasama },
            };
        }

        private static void Handler_Ikasama(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != (int)pokeID)
                return;

            var defendSide = HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef);
            HandlerCommon.RewriteEventVar(args, EventVarLabel.AttackPower, defendSide);
        }

        // =================================================================
        // ボディプレスのダメージ計算処理
        // =================================================================

        private static EventHandlerTable[] ADD_BodyPress()
        {
            // Bound to AttackerPowerVid. This event chooses which stat value is read as the
            // attacker's power.
            return new EventHandlerTable[]
            {
                new EventHandlerTable { EventId = EventID.AttackerPowerVid, Handler = Handler_BodyPress },
            };
        }

        private static void Handler_BodyPress(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != (int)pokeID) return;

                // Rewriting Vid to Defence makes the damage calculation read the user's Defence in
                // place of its normal attacking stat.
                HandlerCommon.RewriteEventVar(args, EventVarLabel.Vid, (int)ValueID.Defence); //9
        }

        // =================================================================
        // みずびたしのタイプ変更処理
        // =================================================================

        private static EventHandlerTable[] ADD_Mizubitasi()
        {
            return new EventHandlerTable[]
            {
                new EventHandlerTable { EventId = EventID.UncategorizeWaza, Handler = Handler_Mizubitasi },
            };
        }

        /// <summary>
        /// The move can have several targets. Each one is turned into a pure Water type, and no
        /// extended-type cause is recorded.
        /// </summary>
        private static void Handler_Mizubitasi(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != (int)pokeID) return;

            // Success is collected across all targets, so one successful change is enough to set
            // SkipFlag. If TargetPokeCnt is 0 the loop does nothing and the flag stays clear.
            bool isSuccess = false;
            uint targetNum = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.TargetPokeCnt);
            for (uint i = 0; i < targetNum; i++)
            {
                uint id = GetEventVarTarget(args, (int)i);

                FromEventChangePokeTypeDescription desc = new();
                // Target IDs are narrowed to byte to fit the description's field.
                desc.PokeID = (byte)id;
                desc.NextType = PokeTypePair.MakePure(PokeType.Water);
                desc.ExTypeCause = ExTypeCause.None;

                // ChangeType reports per target whether the change took effect.
                if (HandlerCommon.ChangeType(args, desc))
                    isSuccess = true;
            }

            if (isSuccess) HandlerCommon.RewriteEventVar(args, EventVarLabel.SkipFlag, true);
        }

        // =================================================================
        // 魔法の粉のタイプ変更処理
        // =================================================================

        private static EventHandlerTable[] ADD_MahouNoKona()
        {
            return new EventHandlerTable[]
            {
                new EventHandlerTable { EventId = EventID.UncategorizeWaza, Handler = Handler_MahouNoKona },
            };
        }

        /// <summary>
        /// Works like the Water version above, except each target becomes a pure Psychic type.
        /// </summary>
        private static void Handler_MahouNoKona(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != (int)pokeID) return;

            bool isSuccess = false;
            uint targetNum = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.TargetPokeCnt);
            for (uint i = 0; i < targetNum; i++)
            {
                uint id = GetEventVarTarget(args, (int)i);

                FromEventChangePokeTypeDescription desc = new();
                desc.PokeID = (byte)id;
                desc.NextType = PokeTypePair.MakePure(PokeType.Psychic);
                desc.ExTypeCause = ExTypeCause.None;

                // Only the result of ChangeType decides success here, the same as in the Water
                // handler.
                if (HandlerCommon.ChangeType(args, desc))
                    isSuccess = true;
            }

            if (isSuccess) HandlerCommon.RewriteEventVar(args, EventVarLabel.SkipFlag, true);
        }

        // =================================================================
        // クリアスモッグの処理
        // =================================================================

        private static EventHandlerTable[] ADD_ClearSmog()
        {
            return new EventHandlerTable[]
            {
                new EventHandlerTable { EventId = EventID.WazaDmgReaction, Handler = Handler_ClearSmog },
            };
        }

        /// <summary>
        /// Bound to WazaDmgReaction, so the reset follows a damaging hit.
        /// </summary>
        private static void Handler_ClearSmog(EventHandlerArgs args, uint pokeID)
        {
            // The handler does nothing when MigawariFlag is nonzero, which ties the reset to a hit
            // that reached the defender itself.
            if ((HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != (int)pokeID) ||
                (HandlerCommon.GetEventVar(args, EventVarLabel.MigawariFlag) != 0) ) return;

            var defendSide = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef);
            // The rank reset covers exactly one Pokémon, the defender, placed in slot 0 of the
            // description's ID array.
            FromEventRankResetDescription desc = new();
            desc.PokeCount = 1;
            desc.PokeID[0] = (byte)defendSide;
            HandlerCommon.RankReset(args, desc);

            // A message is posted after the reset, with the defender's ID as its only argument.
            // The message is attributed to the user.
            FromEventMessageDescription desc2 = new();
            desc2.PokeID = (byte)pokeID;
            desc2.Message.Setup(BattleStringType.Set, 0);
            desc2.Message.AddArg((int)defendSide);
            HandlerCommon.Message(args, desc2);
        }

        // =================================================================
        // からをやぶるの処理
        // =================================================================

        private static EventHandlerTable[] ADD_KarawoYaburu()
        {
            return new EventHandlerTable[]
            {
                new EventHandlerTable { EventId = EventID.UncategorizeWaza, Handler = Handler_KarawoYaburu },
            };
        }

        /// <summary>
        /// Five rank changes are applied to the user: Defense and Sp. Defense drop by 1, then
        /// Attack, Sp. Attack and Speed rise by 2.
        /// </summary>
        private static void Handler_KarawoYaburu(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != (int)pokeID) return;

            bool isSuccess = false;
            // The non-short-circuiting |= still calls every rank change after the first success,
            // so each of the five is attempted in turn. Any single success is enough to set
            // SkipFlag.
            isSuccess |= Common_KarawoYaburu_Rank(args, pokeID, WazaRankEffect.Defense, -1);
            isSuccess |= Common_KarawoYaburu_Rank(args, pokeID, WazaRankEffect.SpDefense, -1);
            isSuccess |= Common_KarawoYaburu_Rank(args, pokeID, WazaRankEffect.Attack, 2);
            isSuccess |= Common_KarawoYaburu_Rank(args, pokeID, WazaRankEffect.SpAttack, 2);
            isSuccess |= Common_KarawoYaburu_Rank(args, pokeID, WazaRankEffect.Speed, 2);

            if (isSuccess) HandlerCommon.RewriteEventVar(args, EventVarLabel.SkipFlag, true);
        }

        /// <summary>
        /// Builds a rank effect in which the user is both the source and the only target, then
        /// returns whether RankEffect reports success.
        /// </summary>
        private static bool Common_KarawoYaburu_Rank(EventHandlerArgs args, uint pokeID, WazaRankEffect rankType, sbyte volume)
        {
            FromEventRankEffectDescription desc = new();
            desc.PokeID = (byte)pokeID;
            desc.RankType = rankType;
            desc.RankVolume = volume;
            desc.TargetPokeCount = 1;
            desc.TargetPokeID[0] = (byte)pokeID;
            // Both flags are set on every call, so each stage change is treated as a move effect
            // and asks for the special failure message.
            desc.IsSpFailMessageDisplay = true;
            desc.ByWazaEffect = true;

            return HandlerCommon.RankEffect(args, desc);
        }

        // =================================================================
        // ミラータイプの処理
        // =================================================================

        private static EventHandlerTable[] ADD_MirrorType()
        {
            return new EventHandlerTable[]
            {
                new EventHandlerTable { EventId = EventID.UncategorizeWaza, Handler = Handler_MirrorType },
            };
        }

        /// <summary>
        /// The user copies the type of its first target, including that target's extended-type
        /// cause.
        /// </summary>
        private static void Handler_MirrorType(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != (int)pokeID) return;

            var targetPokeID = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdTarget1);
            var target = HandlerCommon.GetUnitParam(args, targetPokeID);
            // The move does nothing when the target has no type at all, so no type change or
            // message is produced.
            if (!target.GetPokeType().IsAnyTypeExist()) return;

            // 相手と同じタイプに変更させる
            FromEventChangePokeTypeDescription desc = new();
            desc.PokeID = (byte)pokeID;
            // The target's current type pair and extended-type cause are copied exactly as they
            // are.
            desc.NextType = target.GetPokeType();
            desc.ExTypeCause = target.GetExTypeCause();
            // The standard type-change message is turned off because a custom message with both
            // IDs is posted below.
            desc.IsStandardMessageDisable = true;

            // If the change fails, the handler returns before the message and before SkipFlag.
            if (!HandlerCommon.ChangeType(args, desc)) return;

            // タイプ変更メッセージ
            FromEventMessageDescription desc2 = new();
            desc2.PokeID = (byte)pokeID;
            desc2.Message.Setup(BattleStringType.Set, 0);
            // The message takes two arguments in order, the user's ID first and then the target's
            // ID.
            desc2.Message.AddArg((int)pokeID);
            desc2.Message.AddArg((int)targetPokeID);
            HandlerCommon.Message(args, desc2);

            // SkipFlag is set only after both the type change and its message have gone through.
            HandlerCommon.RewriteEventVar(args, EventVarLabel.SkipFlag, true);
        }

        // =================================================================
        // サイコショックの処理
        // =================================================================

        private static EventHandlerTable[] ADD_PsycoShock()
        {
            return new EventHandlerTable[]
            {
                new EventHandlerTable { EventId = EventID.DefenderGuardPrev, Handler = Handler_PsycoShock },
            };
        }

        /// <summary>
        /// Bound to DefenderGuardPrev, before the defender's guarding stat is finalized.
        /// </summary>
        private static void Handler_PsycoShock(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != (int)pokeID) return;

            // VidSwapCnt goes up by one only when the stat chosen for the defence is Sp. Defence.
            // Any other choice of stat is left alone.
            if (HandlerCommon.GetEventVar(args, EventVarLabel.Vid) == (int)ValueID.SpDefence)
            {
                var volume = HandlerCommon.GetEventVar(args, EventVarLabel.VidSwapCnt);
                volume++;
                // 書き換える
                HandlerCommon.RewriteEventVar(args, EventVarLabel.VidSwapCnt, volume);
            }
        }

        // =================================================================
        // なしくずしのイベントハンドラ
        // =================================================================

        private static EventHandlerTable[] ADD_NasiKuzusi()
        {
            // The two bindings work together. One changes the damage calculation and the other
            // changes the accuracy check.
            return new EventHandlerTable[]
            {
                new EventHandlerTable { EventId = EventID.DefenderGuardPrev, Handler = Handler_NasiKuzusi_CalcDmg },
                new EventHandlerTable { EventId = EventID.WazaHitRank,       Handler = Handler_NasiKuzusi_HitCheck },
            };
        }

        /// <summary>命中判定時の補正処理</summary>
        private static void Handler_NasiKuzusi_HitCheck(EventHandlerArgs args, uint pokeID)
        {
            // This handler only changes DefRank on the hit-rank event, where it writes the default
            // rank.
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != (int)pokeID)
                return;

            // The target's evasion rank is read as neutral for the accuracy check. Its defence
            // rank is ignored by the other handler, on the defender-guard event.
            HandlerCommon.RewriteEventVar(args, EventVarLabel.DefRank, BattleUnitDefConstants.RankStatusDefault);
        }

        /// <summary>ダメージ計算時の補正処理</summary>
        private static void Handler_NasiKuzusi_CalcDmg(EventHandlerArgs args, uint pokeID)
        {
            // Setting DefRankMinus is a flag on the defender-guard event. It leaves the rank value
            // itself untouched.
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != (int)pokeID)
                return;

            // The target's defence rank is ignored during damage calculation, apart from the
            // accuracy check.
            HandlerCommon.RewriteEventVar(args, EventVarLabel.DefRankMinus, true);
        }

        // =================================================================
        // ワンダールーム/マジックルーム ーフィールド変化
        // =================================================================

        private static EventHandlerTable[] ADD_WonderRoom()
        {
            return new EventHandlerTable[]
            {
                new EventHandlerTable { EventId = EventID.FieldEffectCall, Handler = Handler_WonderRoom_Waza },
            };
        }

        /// <summary>
        /// Works as a toggle: used while the room is absent it creates the room, and used while it
        /// is present it removes the room.
        /// </summary>
        private static void Handler_WonderRoom_Waza(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != (int)pokeID)
                return;

            bool isSuccess;
            if (!HandlerCommon.CheckFieldEffect(args, FieldEffectType.WonderRoom)  )
            {
                FieldEffectAddDescription desc = new();
                desc.PokeID = (byte)pokeID;
                desc.Effect = FieldEffectType.WonderRoom;
                // The room lasts 5 turns, and the user's ID is recorded in the duration.
                desc.Cont = SickCont.MakeTurn(pokeID, 5);
                desc.SuccessMessage.Setup(BattleStringType.Std, 0);
                isSuccess = HandlerCommon.AddFieldEffect(args, desc);
            }
            else
            {
                // The removal path does not set PokeID. Only the effect type is given.
                FromEventFieldEffectRemoveDescription desc = new();
                desc.Effect = FieldEffectType.WonderRoom;
                isSuccess = HandlerCommon.RemoveFieldEffect(args, desc);
            }
            // Either path marks the move handled when its add or remove call succeeds.
            if (isSuccess)
                HandlerCommon.RewriteEventVar(args, EventVarLabel.SkipFlag, true);
        }

        private static EventHandlerTable[] ADD_MagicRoom()
        {
            return new EventHandlerTable[]
            {
                new EventHandlerTable { EventId = EventID.FieldEffectCall, Handler = Handler_MagicRoom_Waza },
            };
        }

        /// <summary>
        /// Uses the same add-or-remove toggle as the other room, applied to MagicRoom.
        /// </summary>
        private static void Handler_MagicRoom_Waza(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != (int)pokeID)
                return;

            bool isSuccess;
            if (!HandlerCommon.CheckFieldEffect(args, FieldEffectType.MagicRoom))
            {
                FieldEffectAddDescription desc = new();
                desc.PokeID = (byte)pokeID;
                desc.Effect = FieldEffectType.MagicRoom;
                // The same 5-turn duration, with the user's ID recorded in it.
                desc.Cont = SickCont.MakeTurn(pokeID, 5);
                desc.SuccessMessage.Setup(BattleStringType.Std, 0);
                isSuccess = HandlerCommon.AddFieldEffect(args, desc);
            }
            else
            {
                FromEventFieldEffectRemoveDescription desc = new();
                desc.Effect = FieldEffectType.MagicRoom;
                isSuccess = HandlerCommon.RemoveFieldEffect(args, desc);
            }
            // SkipFlag follows the success of whichever branch ran.
            if (isSuccess)
                HandlerCommon.RewriteEventVar(args, EventVarLabel.SkipFlag, true);
        }

        // =================================================================
        // ボディパージのランク補正イベント
        // =================================================================

        private static EventHandlerTable[] ADD_BodyPurge()
        {
            return new EventHandlerTable[]
            {
                new EventHandlerTable { EventId = EventID.WazaRankeffFixed, Handler = Handler_BodyPurge },
            };
        }

        /// <summary>
        /// Bound to WazaRankeffFixed. Alongside the rank change, it lowers the user's weight and
        /// marks it with a ContFlag.
        /// </summary>
        private static void Handler_BodyPurge(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != (int)pokeID)
                return;

            var weight = HandlerCommon.GetUnitParam(args, pokeID).GetWeight();
            // A weight of 1 or less is already at the floor, so no weight change and no flag are
            // applied.
            if (weight <= 1)    //0.1kg以下なので何もしない
                return;

            // The weight is reduced by 1000 units but never goes below 1. For example, 1500
            // becomes 500, while 1001 and 800 both become 1.
            weight = (ushort)(weight > 1001 ? weight - 1000 : 1);

            // The new weight goes through SetWeight with a success message that takes the user's
            // ID.
            FromEventSetWeightDescription desc = new();
            desc.PokeID = (byte)pokeID;
            desc.Weight = (ushort)weight;
            desc.SuccessMessage.Setup(BattleStringType.Set, 0);
            desc.SuccessMessage.AddArg((int)pokeID);
            HandlerCommon.SetWeight(args, desc);

            // フラグ
            FromEventSetContFlagDescription desc2 = new();
            // The BodyPurge ContFlag is set after the weight request, whatever SetWeight returned.
            desc2.PokeID = (byte)pokeID;
            desc2.Flag = ContFlag.BodyPurge;
            HandlerCommon.SetContFlag(args, desc2);
        }

        // =================================================================
        // いのちがけのイベントハンドラ
        // =================================================================

        private static EventHandlerTable[] ADD_Inotigake()
        {
            // The two bindings work as a pair. The damage step records the user's HP, and the
            // attacker-dead check then makes the user faint.
            return new EventHandlerTable[]
            {
                new EventHandlerTable { EventId = EventID.WazaDmgProc1,     Handler = Handler_Inotigake_CalcDamage },
                new EventHandlerTable { EventId = EventID.CheckAttackerDead, Handler = Handler_Inotigake_CheckDead },
            };
        }

        /// <summary>ダメージ処理1で自分のHPを記憶</summary>
        private static void Handler_Inotigake_CalcDamage(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != (int)pokeID)
                return;

            // The user's HP is read before this damage step changes it.
            var unit = HandlerCommon.GetUnitParam(args, pokeID);
            var beforeHP = unit.GetHP();
            // 補正で使用するので残しておく
            HandlerCommon.RewriteEventVar(args, EventVarLabel.OriginalHp, (int)beforeHP);
            // WazaBeforeGrudge is set along with the stored HP, in the same event variables that
            // later steps read.
            HandlerCommon.RewriteEventVar(args, EventVarLabel.WazaBeforeGrudge, true);
        }

        /// <summary>攻撃ポケ死亡チェック時に自分を瀕死にする</summary>
        private static void Handler_Inotigake_CheckDead(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != (int)pokeID)
                return;

            // The return value of RewriteEventVar controls what happens next. If CutMigawari
            // cannot be rewritten, the user is not killed.
            if (!HandlerCommon.RewriteEventVar(args, EventVarLabel.CutMigawari, true))
                return;

            // The user is both the source and the target of the kill, with the cause given as
            // DamageCause.LifeOrb.
            FromEventKillDescription desc = new();
            desc.UserPokeID = (byte)pokeID;
            desc.TargetPokeID = (byte)pokeID;
            desc.DeadCause = DamageCause.LifeOrb;
            HandlerCommon.Kill(args, desc);
        }

        // =================================================================
        // おさきにどうぞのイベントハンドラ
        // =================================================================
        private static EventHandlerTable[] ADD_OsakiniDouzo()
        {
            return new EventHandlerTable[]
            {
                new EventHandlerTable { EventId = EventID.UncategorizeWaza,  Handler = Handler_OsakiniDouzo },
            };
        }
        /// <summary>
        /// The first target is given an interrupting action through InterruptPokeAction, and a
        /// message names that target.
        /// </summary>
        private static void Handler_OsakiniDouzo(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != (int)pokeID)
                return;
            // Only the first target slot is used, even for moves with more than one target.
            var targetID = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdTarget1);

            FromEventInterruptActionDescription desc = new();
            desc.PokeID = (byte)targetID;
            desc.SuccessMessage.Setup(BattleStringType.Set, 0);
            desc.SuccessMessage.AddArg((int)targetID);
            // SkipFlag is set only when the interrupt succeeds.
            var isSuccess = HandlerCommon.InterruptPokeAction(args, desc);
            if (isSuccess)
                HandlerCommon.RewriteEventVar(args, EventVarLabel.SkipFlag, true);
        }

        // =================================================================
        // さきおくりのイベントハンドラ
        // =================================================================
        private static EventHandlerTable[] ADD_Sakiokuri()
        {
            return new EventHandlerTable[]
            {
                new EventHandlerTable { EventId = EventID.UncategorizeWaza,  Handler = Handler_Sakiokuri },
            };
        }

        /// <summary>
        /// Mirrors the handler above, but postpones the target's action instead. The description
        /// also records the user as the source.
        /// </summary>
        private static void Handler_Sakiokuri(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != (int)pokeID)
                return;
            var targetID = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdTarget1);

            FromEventPostponeActionDescription desc = new();
            desc.UserPokeID = (byte)pokeID;
            desc.PokeID = (byte)targetID;
            desc.SuccessMessage.Setup(BattleStringType.Set, 0);
            desc.SuccessMessage.AddArg((int)targetID);
            // SkipFlag follows the outcome of PostponePokeAction.
            var isSuccess = HandlerCommon.PostponePokeAction(args, desc);
            if (isSuccess)
                HandlerCommon.RewriteEventVar(args, EventVarLabel.SkipFlag, true);
        }

        // =================================================================
        // せいちょうのイベントハンドラ
        // =================================================================
        private static EventHandlerTable[] ADD_Seityou()
        {
            return new EventHandlerTable[]
            {
                new EventHandlerTable { EventId = EventID.GetRankeffValue,  Handler = Handler_Seityou },
            };
        }

        /// <summary>
        /// Bound to GetRankeffValue. The rank-change amount can be raised when the weather is
        /// sunny.
        /// </summary>
        private static void Handler_Seityou(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != (int)pokeID)
                return;
            // 晴れ時は一段階アップ
            var weather = HandlerCommon.GetLocalWeather(args, (byte)pokeID);
            // Both ordinary sun and harsh sunlight count.
            if ((weather == BattleWeather.Sunny) || (weather == BattleWeather.HarshSunlight))
            {
                var volume = HandlerCommon.GetEventVar(args, EventVarLabel.Volume);
                // Only an amount of exactly 1 is raised to 2. Any other amount is written back
                // unchanged.
                if (volume == 1) volume++;
                HandlerCommon.RewriteEventVar(args, EventVarLabel.Volume, volume);
            }
        }

        // =================================================================
        // フリーズボルトのイベントハンドラ
        // =================================================================
        private static EventHandlerTable[] ADD_FreezeBolt()
        {
            // Bound only to TameStart, so this handler only announces the charge turn.
            return new EventHandlerTable[]
            {
                new EventHandlerTable { EventId = EventID.TameStart, Handler = Handler_FreezeBolt_TameStart},
            };
        }

        //メッセージ
        private static void Handler_FreezeBolt_TameStart(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != (int)pokeID)
                return;

            var dstrawaza_idx = HandlerCommon.GetSubID(args) == 553 ? (ushort)0 : (ushort)0;
            // The charge message takes the user's ID as its only argument.
            FromEventMessageDescription desc = new();
            desc.PokeID = (byte)pokeID;
            desc.Message.Setup(BattleStringType.Set, dstrawaza_idx);
            desc.Message.AddArg((int)pokeID);
            HandlerCommon.Message(args, desc);
        }

        // =================================================================
        // グラススライダーのイベントハンドラ
        // =================================================================
        private static EventHandlerTable[] ADD_GrassSlider()
        {
            return new EventHandlerTable[]
            {
                new EventHandlerTable { EventId = EventID.GetWazaPri,   Handler = Handler_GrassSlider},
            };
        }

        //先制度をイベント変数から取得して+1
        private static void Handler_GrassSlider(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != (int)pokeID)
                return;

            // The raise applies only when Common_CheckStandingOnGround reports the user on grassy
            // ground. Otherwise WazaPri is left as it was.
            if (Common_CheckStandingOnGround(args, BattleGround.Grassy, pokeID))
            {
                var grassSliderPri = HandlerCommon.GetEventVar(args, EventVarLabel.WazaPri);
                HandlerCommon.RewriteEventVar(args, EventVarLabel.WazaPri, grassSliderPri + 1);
            }
        }

        //ファーストガード
        private static EventHandlerTable[] ADD_FastGuard()
        {
            // The execution check is shared with the WideGuard handler, while the guard itself is
            // set up by the no-target handler.
            return new EventHandlerTable[]
            {
                new EventHandlerTable { EventId = EventID.WazaExecuteCheck3rd, Handler = Handler_WideGuard_ExeCheck },
                new EventHandlerTable { EventId = EventID.UncategorizeWazaNoTarget, Handler = Handler_FastGuard },
            };
        }
        /// <summary>
        /// This handler has no attacker check. It raises QuickGuard on the user's side for 1 turn.
        /// </summary>
        private static void Handler_FastGuard(EventHandlerArgs args, uint pokeID)
        {
            SickCont cont = SickCont.MakeTurn(pokeID, 1);
            BattleSide side = HandlerCommon.PokeIDtoSide(args, pokeID);

            // Common_SideEffectStdMsg adds the side effect with the standard message, passing 0 as
            // its last argument.
            bool isSuccess = Common_SideEffectStdMsg(args, pokeID, side, BtlSideEffect.QuickGuard, cont, 0);
            if (isSuccess)
            {
                // On success the protect-style counter is incremented before SkipFlag is set, so
                // it only moves when the guard was actually raised.
                IncrementMamoruCounter(args, pokeID);
                HandlerCommon.RewriteEventVar(args, EventVarLabel.SkipFlag, true);
            }
        }

        // =================================================================
        // ハロウィンのイベントハンドラ
        // =================================================================

        private static EventHandlerTable[] ADD_Halloween()
        {
            return new EventHandlerTable[]
            {
                new EventHandlerTable { EventId = EventID.UncategorizeWaza, Handler = Handler_Halloween },
            };
        }

        /// <summary>
        /// Ghost is added to the first target's types as an extra type, with Halloween recorded as
        /// the cause.
        /// </summary>
        private static void Handler_Halloween(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != (int)pokeID)
                return;

            var targetPokeID = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdTarget1);
            // A target that already has the Ghost type is left unchanged, with no type change and
            // no SkipFlag.
            var unit = HandlerCommon.GetUnitParam(args, targetPokeID);

            // ゴーストタイプの場合は処理しない
            if (unit.IsMatchType(PokeType.Ghost)) return;

            FromEventExtendPokeTypeDescription desc = new();
            desc.PokeID = (byte)targetPokeID;
            desc.ExType = PokeType.Ghost;
            desc.ExTypeCause = ExTypeCause.Halloween;

            // ExtendType decides success, and SkipFlag depends on that result.
            var isSuccess = HandlerCommon.ExtendType(args, desc);
            if (isSuccess)
                HandlerCommon.RewriteEventVar(args, EventVarLabel.SkipFlag, true);
        }

        // =================================================================
        // もりののろいのイベントハンドラ
        // =================================================================

        private static EventHandlerTable[] ADD_Morinonoroi()
        {
            return new EventHandlerTable[]
            {
                new EventHandlerTable { EventId = EventID.UncategorizeWaza, Handler = Handler_Morinonoroi },
            };
        }

        /// <summary>
        /// Same pattern as the Ghost version above, but adds Grass as the extra type with
        /// MoriNoNoroi as the cause.
        /// </summary>
        private static void Handler_Morinonoroi(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != (int)pokeID)
                return;

            var targetPokeID = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdTarget1);
            var unit = HandlerCommon.GetUnitParam(args, targetPokeID);

            // くさタイプの場合は処理しない
            if (unit.IsMatchType(PokeType.Grass)) return;

            FromEventExtendPokeTypeDescription desc = new();
            desc.PokeID = (byte)targetPokeID;
            desc.ExType = PokeType.Grass;
            desc.ExTypeCause = ExTypeCause.MoriNoNoroi;

            // A target that is already Grass returned early above, so reaching this call means an
            // extension is being attempted.
            var isSuccess = HandlerCommon.ExtendType(args, desc);
            if (isSuccess)
                HandlerCommon.RewriteEventVar(args, EventVarLabel.SkipFlag, true);
        }

        // =================================================================
        // フラワーガードのイベントハンドラ
        // =================================================================

        private static EventHandlerTable[] ADD_FlowerGuard()
        {
            // The hide-check binding makes the user's move reach targets that are hidden, while
            // the no-category binding applies the guard boost.
            return new EventHandlerTable[]
            {
                new EventHandlerTable { EventId = EventID.CheckPokeHide, Handler = Handler_Tagayasu_CheckHide },
                new EventHandlerTable { EventId = EventID.UncategorizeWaza, Handler = Handler_FlowerGuard },
            };
        }

        private static void Handler_Tagayasu_CheckHide(EventHandlerArgs args, uint pokeID)
        {
            // When the owner is the attacker, AttackerPokeAvoided is forced to false.
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) == (int)pokeID)
            {
                HandlerCommon.RewriteEventVar(args, EventVarLabel.AttackerPokeAvoided, false);
            }
        }

        private static void Handler_FlowerGuard(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != (int)pokeID)
                return;

            // Common_GuardUpByPokeType receives the Grass type, and its boolean result decides
            // success.
            var isSuccess = Common_GuardUpByPokeType(args, pokeID, PokeType.Grass);

            // SkipFlag is set only when that helper reports success.
            if (isSuccess)
                HandlerCommon.RewriteEventVar(args, EventVarLabel.SkipFlag, true);
        }
    }
}
