/*
 * Event handlers for berry items. Each ADD_ method returns the item's handler table and its
 * length. Reaction, MemberIn and damage handlers check whether the item should fire and queue it
 * through ItemPushRun or CommonDamageReact. Use handlers then apply the effect: HP recovery, a
 * stat rank change or a continuous flag. When that effect succeeds they set ConsumeFlag. Most Use
 * paths double their effect when the KinomiEffectUp event var is nonzero. The _Tmp variants run
 * the same logic only when work slot 6 is nonzero. Common_KaifukuKonran and Common_PinchRankup
 * hold the shared logic, and work slot 0 marks a KaifukuKonran berry as already used.
 */
using BattleEngine.Core.Math;
using BattleEngine.Core.Types;
using BattleEngine.Daldedor.Unit;
using BattleEngine.Section;
using System;

namespace BattleEngine.Event.Handler
{
    public static partial class EventHandlerItem
    {
        // =============== [ KinomiJuice ] ===============
        private static void Handler_KinomiJuice_Use(EventHandlerArgs args, uint pokeID)
        {
            // Acts only when the event concerns the holder; the shared OrenUse helper does the
            // actual work.
            if (!IsPOKEID(args, pokeID)) return;

            Handler_Common_OrenUse(args, pokeID, false);
        }

        // =============== [ ObonNomi ] ===============

        private static (EventHandlerTable[], byte) ADD_ObonNomi() => (ObonNomiTable, (byte)ObonNomiTable.Length);

        /// <summary>
        /// Heals a percentage of the original max HP. For example, max HP 200 with item param 25
        /// gives (200*25)/100 = 50, or 100 when boosted. Integer division truncates first, so max
        /// HP 101 with param 25 gives 2525/100 = 25.
        /// </summary>
        private static void Handler_ObonNomi_Use(EventHandlerArgs args, uint pokeID)
        {
            if (!IsPOKEID(args, pokeID)) return;

            var unit = HandlerCommon.GetUnitParam(args, pokeID);
            var maxHP = unit.GetOriginalMaxHP();
            // The multiplier is 2 when the KinomiEffectUp event var is nonzero, otherwise 1.
            var up = HandlerCommon.GetEventVar(args, EventVarLabel.KinomiEffectUp) == 0 ? (byte)1 : (byte)2;
            var itemParam = CommonGetItemParam(args, ItemParamId.Attack);
            // The product is cast to ushort when the description is built.
            var recoverHP = ((maxHP * itemParam) / 100u) * up;

            var param = new RecoverHPDescription
            {
                UserPokeID = (byte)pokeID,
                TargetPokeID = (byte)pokeID,
                ItemID = 158,
                RecoverHP = (ushort)recoverHP,
            };
            // The success message takes the holder's poke ID and the sub ID from the event args as
            // its arguments.
            param.SuccessMessage.Setup(BattleStringType.Set, 0);
            param.SuccessMessage.AddArg((int)pokeID);
            param.SuccessMessage.AddArg(HandlerCommon.GetSubID(args));
            // ConsumeFlag is raised only when the recovery reports success.
            var success = HandlerCommon.RecoverHP(args, param);
            if (success)
                HandlerCommon.RewriteEventVar(args, EventVarLabel.ConsumeFlag, true);
        }

        // =============== [ TarapuNoMi ] ===============

        private static (EventHandlerTable[], byte) ADD_TarapuNoMi() => (TarapuNoMiTable, (byte)TarapuNoMiTable.Length);

        /// <summary>
        /// Queues the item only when the holder is the target and the DamageType event var equals
        /// 2.
        /// </summary>
        private static void Handler_TarapuNoMi_Reaction(EventHandlerArgs args, uint pokeID)
        {
            if (!HandlerCommon.CheckTargetPokeID(args, pokeID)) return;
            if ((byte)HandlerCommon.GetEventVar(args, EventVarLabel.DamageType) != 2) return;

            var unit = HandlerCommon.GetUnitParam(args, pokeID);
            // Checks only that Special Defense can rise by one stage; the Use handler rechecks
            // with the real amount.
            if (unit.IsRankEffectValid(ValueID.SpDefenceRank, 1))
                ItemPushRun(args, pokeID);
        }

        /// <summary>
        /// Raises the holder's Special Defense by 1, or by 2 under KinomiEffectUp. It returns
        /// without consuming the item when the rank cannot move by that amount.
        /// </summary>
        private static void Handler_TarapuNoMi_Use(EventHandlerArgs args, uint pokeID)
        {
            if (!IsPOKEID(args, pokeID)) return;

            var unit = HandlerCommon.GetUnitParam(args, pokeID);
            int volume = HandlerCommon.GetEventVar(args, EventVarLabel.KinomiEffectUp) != 0 ? 2 : 1;
            if (!unit.IsRankEffectValid(ValueID.SpDefenceRank, volume)) return;

            var param = new FromEventRankEffectDescription
            {
                PokeID = (byte)pokeID,
                TargetPokeCount = 1,
                RankType = WazaRankEffect.SpDefense,
                RankVolume = (sbyte)volume,
                ItemID = HandlerCommon.GetSubID(args),
            };
            // The description holds a target array, and only its first slot is filled because
            // TargetPokeCount is 1.
            param.TargetPokeID[0] = (byte)pokeID;
            var success = HandlerCommon.RankEffect(args, param);
            if (success) HandlerCommon.RewriteEventVar(args, EventVarLabel.ConsumeFlag, true);
        }

        // =============== [ FiraNomi ] ===============
        private static (EventHandlerTable[], byte) ADD_FiraNomi() => (FiraNomiTable, (byte)FiraNomiTable.Length);

        /// <summary>
        /// The five taste berries differ only in the taste that causes confusion and the item ID
        /// passed on.
        /// </summary>
        private static void Handler_FiraNomi_Use(EventHandlerArgs args, uint pokeID) =>
            Common_KaifukuKonran(args, pokeID, Taste.Karai, 159);

        /// <summary>
        /// Runs the Use logic only when work slot 6 is nonzero.
        /// </summary>
        private static void Handler_FiraNomi_UseTmp(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetWorkValue(args, 6) != 0)
                Common_KaifukuKonran(args, pokeID, Taste.Karai, 159);
        }

        // =============== [ UiNomi ] ===============
        private static (EventHandlerTable[], byte) ADD_UiNomi() => (UiNomiTable, (byte)UiNomiTable.Length);

        private static void Handler_UiNomi_Use(EventHandlerArgs args, uint pokeID) =>
            Common_KaifukuKonran(args, pokeID, Taste.Sibui, 160);

        private static void Handler_UiNomi_UseTmp(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetWorkValue(args, 6) != 0)
                Common_KaifukuKonran(args, pokeID, Taste.Sibui, 160);
        }

        // =============== [ MagoNomi ] ===============
        private static (EventHandlerTable[], byte) ADD_MagoNomi() => (MagoNomiTable, (byte)MagoNomiTable.Length);

        private static void Handler_MagoNomi_Use(EventHandlerArgs args, uint pokeID) =>
            Common_KaifukuKonran(args, pokeID, Taste.Amai, 161);

        private static void Handler_MagoNomi_UseTmp(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetWorkValue(args, 6) != 0)
                Common_KaifukuKonran(args, pokeID, Taste.Amai, 161);
        }

        // =============== [ BanziNomi ] ===============
        private static (EventHandlerTable[], byte) ADD_BanziNomi() => (BanziNomiTable, (byte)BanziNomiTable.Length);

        private static void Handler_BanjiNomi_Use(EventHandlerArgs args, uint pokeID) =>
            Common_KaifukuKonran(args, pokeID, Taste.Nigai, 162);

        private static void Handler_BanjiNomi_UseTmp(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetWorkValue(args, 6) != 0)
                Common_KaifukuKonran(args, pokeID, Taste.Nigai, 162);
        }

        // =============== [ IaNomi ] ===============
        private static (EventHandlerTable[], byte) ADD_IaNomi() => (IaNomiTable, (byte)IaNomiTable.Length);

        private static void Handler_IaNomi_Use(EventHandlerArgs args, uint pokeID) =>
            Common_KaifukuKonran(args, pokeID, Taste.Suppai, 163);

        private static void Handler_IaNomi_UseTmp(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetWorkValue(args, 6) != 0)
                Common_KaifukuKonran(args, pokeID, Taste.Suppai, 163);
        }

        // =============== [ Common: KaifukuKonran ] ===============
        private static void Handler_Common_KaifukuKonran_Reaction(EventHandlerArgs args, uint pokeID)
        {
            // Work slot 0 is set to 1 once Common_KaifukuKonran finishes, so after the berry has
            // been used this reaction does nothing.
            if (HandlerCommon.GetWorkValue(args, 0) != 0) return;
            var unit = HandlerCommon.GetUnitParam(args, pokeID);
            // Nothing is queued while the holder has HealBlock. The last argument is true here,
            // whereas the MemberIn path passes false.
            if (!unit.CheckSick(WazaSick.HealBlock))
                CommonDamageReact(args, pokeID, 4u, true);
        }

        private static void Handler_Common_KaifukuKonran_MemberIn(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetWorkValue(args, 0) != 0) return;
            var unit = HandlerCommon.GetUnitParam(args, pokeID);
            if (!unit.CheckSick(WazaSick.HealBlock))
                CommonDamageReact(args, pokeID, 4u, false);
        }

        /// <summary>
        /// Shared body of the taste berries. It heals by the battle calc's QuotMaxHP of the
        /// original max HP and the item param, doubled under KinomiEffectUp. If the holder dislikes
        /// the given taste, it also inflicts confusion.
        /// </summary>
        private static void Common_KaifukuKonran(EventHandlerArgs args, uint pokeID, Taste taste, ushort itemID)
        {
            // Guards against running twice: work slot 0 is nonzero once this helper has completed.
            if (HandlerCommon.GetWorkValue(args, 0) != 0) return;
            if (!IsPOKEID(args, pokeID)) return;

            var unit = HandlerCommon.GetUnitParam(args, pokeID);
            var itemParam = CommonGetItemParam(args, ItemParamId.Attack);
            var maxHP = unit.GetOriginalMaxHP();
            var recoverHP = HandlerCommon.GetBattleCalc(args).QuotMaxHP(maxHP, (uint)itemParam);
            if (HandlerCommon.GetEventVar(args, EventVarLabel.KinomiEffectUp) != 0)
                recoverHP *= 2;

            var setting = new RecoverHPDescription
            {
                UserPokeID = (byte)pokeID,
                TargetPokeID = (byte)pokeID,
                ItemID = itemID,
                RecoverHP = (ushort)recoverHP,
            };
            setting.SuccessMessage.Setup(BattleStringType.Set, 0);
            setting.SuccessMessage.AddArg((int)pokeID);
            setting.SuccessMessage.AddArg(HandlerCommon.GetSubID(args));
            // The recovery result is ignored. The taste check, ConsumeFlag and the work slot 0
            // mark below happen even if no HP was restored.
            HandlerCommon.RecoverHP(args, setting);

            var param = HandlerCommon.GetPokeParam(args, pokeID);
            // The confusion step is skipped when no poke param is available. The item is still
            // flagged consumed.
            if (param != null)
            {
                // Confusion is added only for a Dislike judgement. Its duration comes from the
                // battle calc's default for Confusion on this unit.
                if (HandlerCommon.GetBattleCalc(args).JudgeTaste(unit, taste) == TasteJudge.Dislike)
                {
                    var v = new AddSickDescription
                    {
                        PokeID = (byte)pokeID,
                        TargetPokeID = (byte)pokeID,
                        SickID = WazaSick.Confusion,
                        SickCont = HandlerCommon.GetBattleCalc(args).MakeDefaultWazaSickCont(WazaSick.Confusion, unit),
                    };
                    HandlerCommon.AddSick(args, v);
                }
            }
            HandlerCommon.RewriteEventVar(args, EventVarLabel.ConsumeFlag, true);
            // Setting work slot 0 blocks this helper and the Reaction and MemberIn handlers from
            // firing again.
            HandlerCommon.SetWorkValue(args, 0, 1);
        }

        // =============== [ TiiraNomi ] ===============
        private static (EventHandlerTable[], byte) ADD_TiiraNomi() => (TiiraNomiTable, (byte)TiiraNomiTable.Length);

        /// <summary>
        /// Raises Attack by one stage, or two under KinomiEffectUp, through the shared pinch
        /// helper.
        /// </summary>
        private static void Handler_TiiraNomi(EventHandlerArgs args, uint pokeID) =>
            Common_PinchRankup(args, pokeID, WazaRankEffect.Attack, 1, 201);

        /// <summary>
        /// Repeats the Use logic when work slot 6 is nonzero.
        /// </summary>
        private static void Handler_TiiraNomi_Tmp(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetWorkValue(args, 6) != 0)
                Handler_TiiraNomi(args, pokeID);
        }

        // =============== [ RyugaNomi ] ===============
        private static (EventHandlerTable[], byte) ADD_RyugaNomi() => (RyugaNomiTable, (byte)RyugaNomiTable.Length);

        private static void Handler_RyugaNomi(EventHandlerArgs args, uint pokeID) =>
            Common_PinchRankup(args, pokeID, WazaRankEffect.Defense, 1, 202);

        private static void Handler_RyugaNomi_Tmp(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetWorkValue(args, 6) != 0)
                Handler_RyugaNomi(args, pokeID);
        }

        // =============== [ KamuraNomi ] ===============
        private static (EventHandlerTable[], byte) ADD_KamuraNomi() => (KamuraNomiTable, (byte)KamuraNomiTable.Length);

        private static void Handler_KamuraNomi(EventHandlerArgs args, uint pokeID) =>
            Common_PinchRankup(args, pokeID, WazaRankEffect.Speed, 1, 203);

        private static void Handler_KamuraNomi_Tmp(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetWorkValue(args, 6) != 0)
                Handler_KamuraNomi(args, pokeID);
        }

        // =============== [ YatapiNomi ] ===============
        private static (EventHandlerTable[], byte) ADD_YatapiNomi() => (YatapiNomiTable, (byte)YatapiNomiTable.Length);

        private static void Handler_YatapiNomi(EventHandlerArgs args, uint pokeID) =>
            Common_PinchRankup(args, pokeID, WazaRankEffect.SpAttack, 1, 204);

        private static void Handler_YatapiNomi_Tmp(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetWorkValue(args, 6) != 0)
                Handler_YatapiNomi(args, pokeID);
        }

        // =============== [ ZuaNomi ] ===============
        private static (EventHandlerTable[], byte) ADD_ZuaNomi() => (ZuaNomiTable, (byte)ZuaNomiTable.Length);

        private static void Handler_ZuaNomi(EventHandlerArgs args, uint pokeID) =>
            Common_PinchRankup(args, pokeID, WazaRankEffect.SpDefense, 1, 205);

        private static void Handler_ZuaNomi_Tmp(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetWorkValue(args, 6) != 0)
                Handler_ZuaNomi(args, pokeID);
        }

        // =============== [ SanNomi ] ===============
        private static (EventHandlerTable[], byte) ADD_SanNomi() => (SanNomiTable, (byte)SanNomiTable.Length);

        /// <summary>
        /// Sets the KiaiDame continuous flag on the holder and shows a message. The berry is
        /// consumed only if the flag was not already set.
        /// </summary>
        private static void Handler_SanNomi(EventHandlerArgs args, uint pokeID)
        {
            if (!IsPOKEID(args, pokeID)) return;
            var unit = HandlerCommon.GetUnitParam(args, pokeID);
            // An already-set flag returns early, so neither the message nor ConsumeFlag is
            // produced.
            if (unit.CONTFLAG_Get(ContFlag.KiaiDame)) return;

            var cparam = new FromEventSetContFlagDescription
            {
                PokeID = (byte)pokeID,
                Flag = ContFlag.KiaiDame,
            };
            HandlerCommon.SetContFlag(args, cparam);
            var mparam = new FromEventMessageDescription { PokeID = (byte)pokeID };
            mparam.Message.Setup(BattleStringType.Set, 0);
            mparam.Message.AddArg((int)pokeID);
            mparam.Message.AddArg(HandlerCommon.GetSubID(args));
            // ConsumeFlag is set unconditionally once the flag and message have been issued.
            HandlerCommon.Message(args, mparam);
            HandlerCommon.RewriteEventVar(args, EventVarLabel.ConsumeFlag, true);
        }

        private static void Handler_SanNomi_Tmp(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetWorkValue(args, 6) != 0)
                Handler_SanNomi(args, pokeID);
        }

        // =============== [ SutaaNomi ] ===============
        private static (EventHandlerTable[], byte) ADD_SutaaNomi() => (SutaaNomiTable, (byte)SutaaNomiTable.Length);

        /// <summary>
        /// Picks one stat at random among those that can still rise by one stage and raises it by
        /// 2, or 4 under KinomiEffectUp.
        /// </summary>
        private static void Handler_SutaaNomi(EventHandlerArgs args, uint pokeID)
        {
            var ranks = new[] {
                            WazaRankEffect.Attack,
                            WazaRankEffect.Defense,
                            WazaRankEffect.SpAttack,
                            WazaRankEffect.SpDefense,
                            WazaRankEffect.Speed
                        };

            var unit = HandlerCommon.GetUnitParam(args, pokeID);
            // The five-byte stack buffer is filled front to back. Only its first vcnt entries are
            // meaningful.
            Span<byte> rankType = stackalloc byte[ranks.Length];
            uint vcnt = 0;
            for (int i = 0; i < ranks.Length; i++)
            {
                // For example, if only Attack and Speed can rise, rankType becomes [Attack, Speed]
                // and vcnt is 2.
                if (unit.IsRankEffectValid((ValueID)ranks[i], 1))
                    rankType[(int)vcnt++] = (byte)ranks[i];
            }

            // When no stat can rise, nothing happens and the berry is not flagged consumed.
            if (vcnt != 0)
            {
                // The random value indexes the compacted buffer directly, so each valid stat is a
                // candidate.
                uint rnd = HandlerCommon.GetRand(args, vcnt);
                Common_PinchRankup(args, pokeID, (WazaRankEffect)rankType[(int)rnd], 2, 207);
            }
        }

        private static void Handler_SutaaNomi_Tmp(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetWorkValue(args, 6) != 0)
                Handler_SutaaNomi(args, pokeID);
        }

        /// <summary>
        /// Applies a single self-targeted rank change and flags the item consumed only if the rank
        /// change succeeds. A volume of 1 becomes 2 under KinomiEffectUp, and the SutaaNomi volume
        /// of 2 becomes 4.
        /// </summary>
        private static void Common_PinchRankup(EventHandlerArgs args, uint pokeID, WazaRankEffect rankType, uint volume, ushort itemID)
        {
            if (!IsPOKEID(args, pokeID)) return;
            if (HandlerCommon.GetEventVar(args, EventVarLabel.KinomiEffectUp) != 0)
                volume *= 2;

            var param = new FromEventRankEffectDescription
            {
                PokeID = (byte)pokeID,
                TargetPokeCount = 1,
                RankType = rankType,
                RankVolume = (sbyte)volume,
                ItemID = itemID,
            };
            param.TargetPokeID[0] = (byte)pokeID;
            if (HandlerCommon.RankEffect(args, param))
                HandlerCommon.RewriteEventVar(args, EventVarLabel.ConsumeFlag, true);
        }

        // =============== [ NazoNomi ] ===============
        private static (EventHandlerTable[], byte) ADD_NazoNomi() => (NazoNomiTable, (byte)NazoNomiTable.Length);

        /// <summary>
        /// Queues the berry when the holder is the defender, the hit did not strike a substitute,
        /// the GetTYPEAFF value is above 7 and the holder is not under HealBlock.
        /// </summary>
        private static void Handler_NazoNomi(EventHandlerArgs args, uint pokeID)
        {
            if (!IsPOKEID_DEF(args, pokeID)) return;
            if (GetMIGAWARI_FLAG(args)) return;
            if ((byte)GetTYPEAFF(args) <= 7) return;

            var unit = HandlerCommon.GetUnitParam(args, pokeID);
            if (unit.CheckSick(WazaSick.HealBlock)) return;
            ItemPushRun(args, pokeID);
        }

        /// <summary>
        /// Heals using the same QuotMaxHP calculation as the taste berries, doubled under
        /// KinomiEffectUp. Unlike those berries it sets no success message, and it takes its item
        /// ID from the sub ID.
        /// </summary>
        private static void Handler_NazoNomi_Use(EventHandlerArgs args, uint pokeID)
        {
            if (!IsPOKEID(args, pokeID)) return;
            var unit = HandlerCommon.GetUnitParam(args, pokeID);
            var itemParam = CommonGetItemParam(args, ItemParamId.Attack);
            var maxHP = unit.GetOriginalMaxHP();
            var recoverHP = HandlerCommon.GetBattleCalc(args).QuotMaxHP(maxHP, (uint)itemParam);
            if (HandlerCommon.GetEventVar(args, EventVarLabel.KinomiEffectUp) != 0)
                recoverHP *= 2;

            var param = new RecoverHPDescription
            {
                UserPokeID = (byte)pokeID,
                TargetPokeID = (byte)pokeID,
                ItemID = HandlerCommon.GetSubID(args),
                RecoverHP = (ushort)recoverHP,
            };
            var success = HandlerCommon.RecoverHP(args, param);
            // ConsumeFlag depends on the recovery succeeding, unlike Common_KaifukuKonran.
            if (success) HandlerCommon.RewriteEventVar(args, EventVarLabel.ConsumeFlag, true);
        }
    }
}
