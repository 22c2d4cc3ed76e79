/*
 * Event handlers for more held items, each registered through an ADD_ method returning its table
 * and length. Some handlers adjust event vars in place: a 1.5 ratio against special damage, a 1.3
 * move-power ratio and a turn count extended by 3. Others react to a hit, a move decision, the
 * current ground or a field effect, and either queue the item with ItemPushRun or consume it
 * directly. The jewel handlers share work slot 0 as a state across the decide, power and
 * end-of-damage events. Use handlers apply rank changes and set the consume flags only when a
 * change succeeds.
 */
using BattleEngine.Core;
using BattleEngine.Core.Math;
using BattleEngine.Core.Types;
using BattleEngine.Daldedor.Unit;
using BattleEngine.Section;

namespace BattleEngine.Event.Handler
{
    public static partial class EventHandlerItem
    {        
        // =============== [ TotugekiChokki ] ===============
        private static (EventHandlerTable[], byte) ADD_TotugekiChokki() => (TotugekiChokkiTable, (byte)TotugekiChokkiTable.Length);

        /// <summary>
        /// Applies only when the holder is the defender, multiplying the Ratio event var by 1.5 for
        /// special damage.
        /// </summary>
        private static void Handler_TotugekiChokki(EventHandlerArgs args, uint pokeID)
        {
            if (!IsPOKEID_DEF(args, pokeID)) return;

            if (HandlerCommon.GetEventVar_DAMAGE_TYPE(args) == WazaDamageType.Special)
            {
                HandlerCommon.MulEventVar(args, EventVarLabel.Ratio, Fx32.FromDouble(1.5));
            }
        }

        // =============== [ JyakutenHoken ] ===============
        private static (EventHandlerTable[], byte) ADD_JyakutenHoken() => (JyakutenHokenTable, (byte)JyakutenHokenTable.Length);

        /// <summary>
        /// Fires when the holder is hit without a substitute and the GetTYPEAFF value is above 7.
        /// It then uses the item directly, even if the holder has fainted.
        /// </summary>
        private static void Handler_JyakutenHoken_Damage(EventHandlerArgs args, uint pokeID)
        {
            if (!IsPOKEID_DEF(args, pokeID)) return;
            if (GetMIGAWARI_FLAG(args)) return;
            if ((byte)GetTYPEAFF(args) <= 7) return;

            HandlerCommon.SetRecallEnable(args);

            // The stored value is the attacker ID plus one, so it is nonzero for any attacker,
            // including ID 0.
            int atkID = (int)GetPOKEID_ATK(args) + 1;
            HandlerCommon.SetWorkValue(args, 0, atkID);

            var param = new UseItemEquipDescription
            {
                UserPokeID = (byte)pokeID,
                IsUseDead = true,
            };
            HandlerCommon.UseItemEquip(args, param);
        }

        /// <summary>
        /// Tries to raise Attack and Special Attack by two stages each. Both attempts always run,
        /// since each result is stored before the check.
        /// </summary>
        private static void Handler_JyakutenHoken_Use(EventHandlerArgs args, uint pokeID)
        {
            if (!IsPOKEID(args, pokeID)) return;
            var itemID = HandlerCommon.GetSubID(args);
            var f1 = false;
            var f2 = false;

            var p1 = new FromEventRankEffectDescription
            {
                PokeID = (byte)pokeID,
                TargetPokeCount = 1,
                RankType = WazaRankEffect.Attack,
                RankVolume = 2,
                ItemID = itemID,
            };
            p1.TargetPokeID[0] = (byte)pokeID;
            f1 = HandlerCommon.RankEffect(args, p1);

            var p2 = new FromEventRankEffectDescription
            {
                PokeID = (byte)pokeID,
                TargetPokeCount = 1,
                RankType = WazaRankEffect.SpAttack,
                RankVolume = 2,
                ItemID = itemID,
            };
            p2.TargetPokeID[0] = (byte)pokeID;
            f2 = HandlerCommon.RankEffect(args, p2);

            // The item is consumed if either rank change succeeded. For example, with Attack
            // already maxed and Special Attack raised, it is still used up.
            if (f1 | f2)
            {
                HandlerCommon.RewriteEventVar(args, EventVarLabel.ConsumeMessageFlag, true);
                HandlerCommon.RewriteEventVar(args, EventVarLabel.ConsumeFlag, true);
            }
        }

        // =============== [ NormalJuel ] ===============
        private static (EventHandlerTable[], byte) ADD_NormalJuel() => (NormalJuelTable, (byte)NormalJuelTable.Length);

        private static void Handler_NormalJuel_Decide(EventHandlerArgs args, uint pokeID) =>
            CommonJuelDecide(args, pokeID, PokeType.Normal);

        private static void Handler_NormalJuel_Pow(EventHandlerArgs args, uint pokeID) =>
            CommonJuelPower(args, pokeID, PokeType.Normal);

        /// <summary>
        /// Consumes the jewel when its holder attacks with a damaging, non-combination move of the
        /// matching type. It then marks work slot 0 so the power handler applies the boost.
        /// </summary>
        private static void CommonJuelDecide(EventHandlerArgs args, uint pokeID, PokeType type)
        {
            if (!IsPOKEID_ATK(args, pokeID) || !(GetWAZA_TYPE(args) == type)) return;

            var waza = (WazaNo)(ushort)HandlerCommon.GetEventVar(args, EventVarLabel.WazaId);
            var battleCalc = HandlerCommon.GetBattleCalc(args);
            if (!battleCalc.IsDamage(waza) || battleCalc.IsCombiWaza(waza)) return;
            // An isolated factor returns early, so the consumption happens at most once for this
            // factor.
            if (args.MyFactor.IsIsolateMode()) return;

            // The factor is converted to isolate mode before consumption, which makes the check
            // above stop any repeat.
            args.MyFactor.ConvertForIsolate();
            var param = new FromEventConsumeItemDescription
            {
                UserPokeID = (byte)pokeID,
                IsConsumeMessageEnable = true,
            };
            // The message arguments are the item sub ID, the move number and the attacker's poke
            // ID, in that order.
            param.SuccessMessage.Setup(BattleStringType.Std, 0);
            param.SuccessMessage.AddArg(HandlerCommon.GetSubID(args));
            param.SuccessMessage.AddArg((ushort)waza);
            param.SuccessMessage.AddArg((int)pokeID);
            HandlerCommon.ConsumeItem(args, param);
            HandlerCommon.SetWorkValue(args, 0, 1);
        }

        /// <summary>
        /// Multiplies move power by 1.3, but only while work slot 0 is exactly 1, meaning the jewel
        /// was consumed for the current attack.
        /// </summary>
        private static void CommonJuelPower(EventHandlerArgs args, uint pokeID, PokeType type)
        {
            if (!IsPOKEID_ATK(args, pokeID) || !(GetWAZA_TYPE(args) == type)) return;
            if (HandlerCommon.GetWorkValue(args, 0) == 1)
            {
                HandlerCommon.MulEventVar(args, EventVarLabel.WazaPowerRatio, Fx32.FromDouble(1.3));
            }
        }

        /// <summary>
        /// Advances work slot 0 from 1 to 2 at the end of the damage sequence. Later power events
        /// then no longer match 1 and get no boost.
        /// </summary>
        private static void Handler_Juel_EndDmgSeq(EventHandlerArgs args, uint pokeID)
        {
            if (IsPOKEID_ATK(args, pokeID) && HandlerCommon.GetWorkValue(args, 0) == 1)
            {
                HandlerCommon.SetWorkValue(args, 0, 2);
            }
        }

        // =============== [ ElecSeed ] ===============
        private static (EventHandlerTable[], byte) ADD_ElecSeed() => (ElecSeedTable, (byte)ElecSeedTable.Length);

        /// <summary>
        /// The four seeds share these helpers, differing only in the ground that triggers them and
        /// the rank they raise.
        /// </summary>
        private static void Handler_ElecSeed_MemberIn(EventHandlerArgs args, uint pokeID) =>
            CommonSeedMemberIn(args, pokeID, BattleGround.Electric);

        private static void Handler_ElecSeed_ChangeGroundAfter(EventHandlerArgs args, uint pokeID) =>
            CommonSeedChangeGroundAfter(args, pokeID, BattleGround.Electric);

        private static void Handler_ElecSeed_Use(EventHandlerArgs args, uint pokeID) =>
            CommonSeedUse(args, pokeID, WazaRankEffect.Defense);

        // =============== [ PsychoSeed ] ===============
        private static (EventHandlerTable[], byte) ADD_PsychoSeed() => (PsychoSeedTable, (byte)PsychoSeedTable.Length);

        private static void Handler_PsychoSeed_MemberIn(EventHandlerArgs args, uint pokeID) =>
            CommonSeedMemberIn(args, pokeID, BattleGround.Psychic);

        private static void Handler_PsychoSeed_ChangeGroundAfter(EventHandlerArgs args, uint pokeID) =>
            CommonSeedChangeGroundAfter(args, pokeID, BattleGround.Psychic);

        private static void Handler_PsychoSeed_Use(EventHandlerArgs args, uint pokeID) =>
            CommonSeedUse(args, pokeID, WazaRankEffect.SpDefense);

        // =============== [ MistSeed ] ===============
        private static (EventHandlerTable[], byte) ADD_MistSeed() => (MistSeedTable, (byte)MistSeedTable.Length);

        private static void Handler_MistSeed_MemberIn(EventHandlerArgs args, uint pokeID) =>
            CommonSeedMemberIn(args, pokeID, BattleGround.Misty);

        private static void Handler_MistSeed_ChangeGroundAfter(EventHandlerArgs args, uint pokeID) =>
            CommonSeedChangeGroundAfter(args, pokeID, BattleGround.Misty);

        private static void Handler_MistSeed_Use(EventHandlerArgs args, uint pokeID) =>
            CommonSeedUse(args, pokeID, WazaRankEffect.SpDefense);

        // =============== [ GrassSeed ] ===============
        private static (EventHandlerTable[], byte) ADD_GrassSeed() => (GrassSeedTable, (byte)GrassSeedTable.Length);

        private static void Handler_GrassSeed_MemberIn(EventHandlerArgs args, uint pokeID) =>
            CommonSeedMemberIn(args, pokeID, BattleGround.Grassy);

        private static void Handler_GrassSeed_ChangeGroundAfter(EventHandlerArgs args, uint pokeID) =>
            CommonSeedChangeGroundAfter(args, pokeID, BattleGround.Grassy);

        private static void Handler_GrassSeed_Use(EventHandlerArgs args, uint pokeID) =>
            CommonSeedUse(args, pokeID, WazaRankEffect.Defense);

        /// <summary>
        /// On switch-in, queues the item when the holder is the Pokémon entering and the current
        /// ground matches.
        /// </summary>
        private static void CommonSeedMemberIn(EventHandlerArgs args, uint pokeID, BattleGround ground)
        {
            if (IsPOKEID(args, pokeID) && HandlerCommon.GetGround(args) == ground)
            {
                ItemPushRun(args, pokeID);
            }
        }

        /// <summary>
        /// After a ground change, compares the new ground from the Ground event var with the seed's
        /// ground. No poke ID check is made here.
        /// </summary>
        private static void CommonSeedChangeGroundAfter(EventHandlerArgs args, uint pokeID, BattleGround ground)
        {
            if ((byte)HandlerCommon.GetEventVar(args, EventVarLabel.Ground) == (byte)ground)
            {
                ItemPushRun(args, pokeID);
            }
        }

        /// <summary>
        /// Raises one rank by a single stage with no KinomiEffectUp doubling. Both the
        /// consume-message and consume flags are set only if the change succeeds.
        /// </summary>
        private static void CommonSeedUse(EventHandlerArgs args, uint pokeID, WazaRankEffect rankType)
        {
            if (!IsPOKEID(args, pokeID)) return;
            var param = new FromEventRankEffectDescription
            {
                PokeID = (byte)pokeID,
                TargetPokeCount = 1,
                RankType = rankType,
                RankVolume = 1,
                ItemID = HandlerCommon.GetSubID(args),
            };
            param.TargetPokeID[0] = (byte)pokeID;
            bool success = HandlerCommon.RankEffect(args, param);

            if (!success) return;
            HandlerCommon.RewriteEventVar(args, EventVarLabel.ConsumeMessageFlag, true);
            HandlerCommon.RewriteEventVar(args, EventVarLabel.ConsumeFlag, true);
        }

        // =============== [ RoomService ] ===============
        private static (EventHandlerTable[], byte) ADD_RoomService() => (RoomServiceTable, (byte)RoomServiceTable.Length);

        /// <summary>
        /// Queues the item on the holder's switch-in while Trick Room is active.
        /// </summary>
        private static void Handler_RoomService_MemberIn(EventHandlerArgs args, uint pokeID)
        {
            if (IsPOKEID(args, pokeID) && HandlerCommon.CheckFieldEffect(args, FieldEffectType.TrickRoom))
            {
                ItemPushRun(args, pokeID);
            }
        }

        /// <summary>
        /// Queues the item whenever a field change leaves Trick Room active.
        /// </summary>
        private static void Handler_RoomService_ChangeFieldAfter(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.CheckFieldEffect(args, FieldEffectType.TrickRoom))
            {
                ItemPushRun(args, pokeID);
            }
        }

        /// <summary>
        /// Lowers the holder's Speed by one stage and marks the item consumed only if the drop
        /// succeeds.
        /// </summary>
        private static void Handler_RoomService_Use(EventHandlerArgs args, uint pokeID)
        {
            if (!IsPOKEID(args, pokeID)) return;
            var param = new FromEventRankEffectDescription
            {
                PokeID = (byte)pokeID,
                TargetPokeCount = 1,
                RankType = WazaRankEffect.Speed,
                RankVolume = -1,
                ItemID = HandlerCommon.GetSubID(args),
            };
            param.TargetPokeID[0] = (byte)pokeID;
            bool success = HandlerCommon.RankEffect(args, param);

            if (!success) return;
            HandlerCommon.RewriteEventVar(args, EventVarLabel.ConsumeMessageFlag, true);
            HandlerCommon.RewriteEventVar(args, EventVarLabel.ConsumeFlag, true);
        }

        // =============== [ GroundCoat ] ===============

        private static (EventHandlerTable[], byte) ADD_GroundCoat() => (GroundCoatTable, (byte)GroundCoatTable.Length);

        /// <summary>
        /// Extends the TurnCount event var by 3 for the holder. For example, a count of 5 becomes
        /// 8.
        /// </summary>
        private static void Handler_GroundCoat(EventHandlerArgs args, uint pokeID)
        {
            if (!IsPOKEID(args, pokeID)) return;
            int turnCount = HandlerCommon.GetEventVar(args, EventVarLabel.TurnCount);
            turnCount += 3;
            HandlerCommon.RewriteEventVar(args, EventVarLabel.TurnCount, turnCount);
        }

        // =============== [ Bibiridama ] ===============
        private static (EventHandlerTable[], byte) ADD_Bibiridama() => (BibiridamaTable, (byte)BibiridamaTable.Length);
    }
}
