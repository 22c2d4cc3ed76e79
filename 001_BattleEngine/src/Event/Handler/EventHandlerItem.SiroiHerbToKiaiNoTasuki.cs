/*
 * Item event handlers for a battle engine, built from small readers of event variables plus one
 * group of handlers per held item. The readers cover attacker and defender ids, move type, the
 * substitute flag, type affinity and sick data. Most trigger handlers first check that the event
 * concerns the holder. They then do one of three things: multiply a ratio variable, rewrite
 * another event variable, or call ItemPushRun when a condition is met. Use handlers apply the
 * effect and raise UseItemFlag when it lands. Several items keep state between events in handler
 * work values; for example, SenseiNoTume uses slots 0 to 2, and the UseTmp handlers read slot 6.
 */
using BattleEngine;
using BattleEngine.Core.Types;
using BattleEngine.Event;
using BattleEngine.Daldedor.Unit;
using BattleEngine.Daldedor.Status;
using BattleEngine.Core.Math;
using BattleEngine.Section;

namespace BattleEngine.Event.Handler
{
    // =========================================================================
    //  EventHandlerItem
    // =========================================================================
    public static partial class EventHandlerItem
    {
        /// <summary>
        /// Compares in int space, so pokeId is cast to int before the equality test against the
        /// attacker id stored in the event.
        /// </summary>
        private static bool IsPOKEID_ATK(EventHandlerArgs args, uint pokeId)
            => HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) == (int)pokeId;

        private static bool IsPOKEID_DEF(EventHandlerArgs args, uint pokeId)
            => HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef) == (int)pokeId;

        private static uint GetPOKEID_ATK(EventHandlerArgs args)
            => (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk);

        /// <summary>
        /// The event value is cut to its low byte before the enum cast, so only the lowest eight
        /// bits decide the move type.
        /// </summary>
        private static BattleEngine.Core.Types.PokeType GetWAZA_TYPE(EventHandlerArgs args)
            => (BattleEngine.Core.Types.PokeType)(byte)HandlerCommon.GetEventVar(args, EventVarLabel.WazaType);

        /// <summary>
        /// Any nonzero stored value counts as true, not just 1.
        /// </summary>
        private static bool GetMIGAWARI_FLAG(EventHandlerArgs args)
            => HandlerCommon.GetEventVar(args, EventVarLabel.MigawariFlag) != 0;

        /// <summary>
        /// As with the move type, only the low byte of the stored value reaches the affinity enum.
        /// </summary>
        private static BattleEngine.Core.Types.BattleTypeAffinity GetTYPEAFF(EventHandlerArgs args)
            => (BattleEngine.Core.Types.BattleTypeAffinity)(byte)HandlerCommon.GetEventVar(args, EventVarLabel.TypeAff);

        private static BattleEngine.Daldedor.Status.SickCont GetSickContFromVar(EventHandlerArgs args)
        {
            // The sick data comes packed in one event variable; FromRaw unpacks it, with 0 passed
            // as its second argument.
            int raw = HandlerCommon.GetEventVar(args, EventVarLabel.SickContAdrs);
            return BattleEngine.Daldedor.Status.SickCont.FromRaw((uint)raw, 0u);
        }

        private static bool IsDevNo(EventHandlerArgs args, uint pokeId, BattleEngine.Core.Types.DevNo devNo)
        {
            // Looks up the unit by id each time and delegates the species test to IsDaldedor.
            var unit = HandlerCommon.GetUnitParam(args, pokeId);
            return unit.IsDaldedor(devNo);
        }

        private static void CommonSickReaction(EventHandlerArgs args, uint pokeId, int sickCode)
        {
            // Only reacts when the event concerns the holder; other units' events fall through
            // without effect.
            if (!IsPOKEID(args, pokeId)) return;
            int itemChk;
            // The ItemReaction bit test only applies when that variable exists in the event. If it
            // is absent, the code goes straight to the sick match. For example, itemChk 5 has bit
            // 4 set and continues, while itemChk 3 returns early.
            if (HandlerCommon.GetEventVarIfExist(args, EventVarLabel.ItemReaction, out itemChk))
            {
                if ((itemChk & 4) == 0) return;
            }
            if (CommonSickcodeMatch(args, pokeId, sickCode)) ItemPushRun(args, pokeId);
        }

        private static bool CommonUseForSick(EventHandlerArgs args, uint pokeId, int sickCode, ushort itemId)
        {
            // Both gates must pass before a cure is attempted, so a holder without the matching
            // condition never spends the item here.
            if (!IsPOKEID(args, pokeId)) return false;
            if (!CommonSickcodeMatch(args, pokeId, sickCode)) return false;

            var desc = new CureSickDescription
            {
                PokeID = (byte)pokeId,
                ItemID = itemId,
                Sick = (WazaSickExtended)sickCode,
                TargetPokeCount = 1
            };
            // TargetPokeCount is 1, so only slot 0 of the target array is filled, and it is filled
            // with the holder itself.
            desc.TargetPokeID[0] = (byte)pokeId;

            bool result = HandlerCommon.CureSick(args, desc);
            // UseItemFlag is set only when CureSick reports success; the return value lets callers
            // add further flags on the same condition.
            if (result) HandlerCommon.RewriteEventVar(args, EventVarLabel.UseItemFlag, true);
            return result;
        }

        private static bool CommonSickcodeMatch(EventHandlerArgs args, uint pokeId, int sickCode)
        {
            var unit = HandlerCommon.GetUnitParam(args, pokeId);
            var battleCalc = HandlerCommon.GetBattleCalc(args);

            // Codes 45 to 47 are grouped cases handled here; every other code is cast directly to
            // WazaSick and checked as a single condition.
            switch (sickCode)
            {
                case 46: // any status condition or confusion
                    // Code 46 matches when GetPokeSick is nonzero or the unit is confused, so
                    // either one alone is enough.
                    return (ushort)unit.GetPokeSick() != 0
                        || unit.CheckSick(WazaSick.Confusion);

                case 45: // any status condition
                    return (ushort)unit.GetPokeSick() != 0;

                case 47: // mental sick
                    // Code 47 defers entirely to the battle calculator's mental-sick test, so
                    // whatever counts as one there counts here.
                    return battleCalc.CheckMentalSick(unit);

                default:
                    return unit.CheckSick((WazaSick)sickCode);
            }
        }

        private static void CommonDamageReact(EventHandlerArgs args, uint pokeId, uint n, bool checkReactionType)
        {
            // Gated on the PokeId event variable, not the attacker or defender id, because this
            // reaction is about the unit the event names.
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != (int)pokeId) return;

            // checkReactionType chooses whether ItemReaction bit 1 must also be set.
            // Handler_PinchReactCommon passes true and Handler_PinchReactMemberIn passes false, so
            // on member-in only the HP test decides.
            bool triggered = checkReactionType
                ? CommonDamageReactCheck(args, pokeId, n)
                : CommonDamageReactCheckCore(args, pokeId, n);

            if (triggered) ItemPushRun(args, pokeId);
        }

        private static bool CommonDamageReactCheck(EventHandlerArgs args, uint pokeId, uint n)
        {
            // Repeats the PokeId test so this check is correct when called on its own, not only
            // through CommonDamageReact.
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != (int)pokeId) return false;

            // Unlike CommonSickReaction, this reads ItemReaction without an existence check, so
            // the variable is expected to be present in these events.
            int itemChk = HandlerCommon.GetEventVar(args, EventVarLabel.ItemReaction);
            if ((itemChk & 1) != 0)
                return CommonDamageReactCheckCore(args, pokeId, n);

            return false;
        }

        private static bool CommonDamageReactCheckCore(EventHandlerArgs args, uint pokeId, uint n)
        {
            var unit = HandlerCommon.GetUnitParam(args, pokeId);
            var battleCalc = HandlerCommon.GetBattleCalc(args);

            // With the Kuisinbou ability, divisors above 2 are halved by integer division. For
            // example, n 4 becomes 2, n 3 becomes 1, and n 2 stays 2.
            if (unit.GetEffectiveTokuseiNo() == TokuseiNo.Kuisinbou)
                if (n > 2) n /= 2;
            // A zero item parameter is forced to 1 so the quotient below is never asked to divide
            // by zero.
            if (n == 0) n = 1;

            uint maxHp = unit.GetMaxHP();
            // Units with a max HP of 1 or less never trigger a pinch reaction.
            if (maxHp <= 1) return false;

            uint hp = unit.GetHP();
            // Triggers only when current HP is at or below the quotient of max HP and n as
            // computed by QuotMaxHP_Zero.
            if (hp > battleCalc.QuotMaxHP_Zero(maxHp, n)) return false;
            return true;
        }

        private static void Handler_PinchReactCommon(EventHandlerArgs args, uint pokeId)
        {
            if (!IsPOKEID(args, pokeId)) return;
            // The item's Attack parameter serves as the HP divisor n passed down to
            // CommonDamageReactCheckCore.
            int attack = CommonGetItemParam(args, ItemParamId.Attack);
            CommonDamageReact(args, pokeId, (uint)attack, true);
        }

        private static void Handler_PinchReactMemberIn(EventHandlerArgs args, uint pokeId)
        {
            if (!IsPOKEID(args, pokeId)) return;
            int attack = CommonGetItemParam(args, ItemParamId.Attack);
            CommonDamageReact(args, pokeId, (uint)attack, false);
        }

        // =========================================================================
        //  ADD_SiroiHerb / Handler_SiroiHerb_*
        // =========================================================================
        private static (EventHandlerTable[], byte) ADD_SiroiHerb() => (SiroiHerbTable, (byte)SiroiHerbTable.Length);

        /// <summary>
        /// Has no holder-id check, unlike Handler_SiroiHerb_TurnCheck, so it runs ItemPushRun for
        /// pokeID whenever IsRankEffectDowned reports true.
        /// </summary>
        private static void Handler_SiroiHerb_MemberInComp(EventHandlerArgs args, uint pokeID)
        {
            var attacker = HandlerCommon.GetUnitParam(args, pokeID);

            if (attacker.IsRankEffectDowned()) ItemPushRun(args, pokeID);
        }

        /// <summary>
        /// Action end reuses the member-in logic unchanged.
        /// </summary>
        private static void Handler_SiroiHerb_ActEnd(EventHandlerArgs args, uint pokeID)
            => Handler_SiroiHerb_MemberInComp(args, pokeID);

        private static void Handler_SiroiHerb_TurnCheck(EventHandlerArgs args, uint pokeID)
        {
            if (!IsPOKEID(args, pokeID)) return;
            var targetUnit = HandlerCommon.GetUnitParam(args, pokeID);

            // Pushes the item run only for the holder and only while IsRankEffectDowned is true
            // for it.
            if (targetUnit.IsRankEffectDowned()) ItemPushRun(args, pokeID);
        }

        private static void Handler_SiroiHerb_Reaction(EventHandlerArgs args, uint pokeID)
        {
            // Bit 8 of ItemReaction gates the turn-check path, the same pattern other items use
            // with bits 1 and 4.
            int item_chk = HandlerCommon.GetEventVar(args, EventVarLabel.ItemReaction);
            if ((item_chk & 8) != 0)
                Handler_SiroiHerb_TurnCheck(args, pokeID);
        }

        private static void Handler_SiroiHerb_Use(EventHandlerArgs args, uint pokeID)
        {
            if (!IsPOKEID(args, pokeID)) return;

            var desc = new RankFlatRecoverDescription { PokeID = (byte)pokeID };
            // RankFlatRecover is called without checking a result; the message and both flags
            // below follow regardless.
            HandlerCommon.RankFlatRecover(args, desc);

            var msg = new FromEventMessageDescription { PokeID = (byte)pokeID };
            // The message takes two arguments in order: the holder id, then the item's sub id.
            msg.Message.Setup(BattleStringType.Set, 0);
            msg.Message.AddArg((int)pokeID);
            msg.Message.AddArg(HandlerCommon.GetSubID(args));
            HandlerCommon.Message(args, msg);

            // AfterSickFlag and UseItemFlag are both raised unconditionally here, unlike
            // Handler_MentalHerb_Use, which raises AfterSickFlag only after a successful cure.
            HandlerCommon.RewriteEventVar(args, EventVarLabel.AfterSickFlag, true);
            HandlerCommon.RewriteEventVar(args, EventVarLabel.UseItemFlag, true);
        }

        private static void Handler_SiroiHerb_UseTmp(EventHandlerArgs args, uint pokeID)
        {
            // Work slot 6 gates the temporary-use path; a zero there makes the call a no-op.
            if (HandlerCommon.GetWorkValue(args, 6) != 0)
                Handler_SiroiHerb_Use(args, pokeID);
        }

        // =========================================================================
        //  ADD_MentalHerb / Handler_MentalHerb_*
        // =========================================================================
        private static (EventHandlerTable[], byte) ADD_MentalHerb() => (MentalHerbTable, (byte)MentalHerbTable.Length);

        private static void Handler_MentalHerb_React(EventHandlerArgs args, uint pokeID)
        {
            if (!IsPOKEID(args, pokeID)) return;
            var unit = HandlerCommon.GetUnitParam(args, pokeID);
            var battleCalc = HandlerCommon.GetBattleCalc(args);
            // Same mental-sick test as sick code 47, so the react handler and CommonUseForSick
            // agree on when the herb applies.
            if (battleCalc.CheckMentalSick(unit)) ItemPushRun(args, pokeID);
        }

        private static void Handler_MentalHerb_Use(EventHandlerArgs args, uint pokeID)
        {
            bool ret = CommonUseForSick(args, pokeID, 47, 219); // mental sick code = 47, itemID = 219
            // AfterSickFlag follows only a successful cure; UseItemFlag was already raised inside
            // CommonUseForSick on that same success.
            if (ret) HandlerCommon.RewriteEventVar(args, EventVarLabel.AfterSickFlag, true);
        }

        private static void Handler_MentalHerb_UseTmp(EventHandlerArgs args, uint pokeID)
        {
            // Same slot-6 gate as the SiroiHerb temporary use.
            if (HandlerCommon.GetWorkValue(args, 6) != 0)
                Handler_MentalHerb_Use(args, pokeID);
        }

        // =========================================================================
        //  ADD_KaraburiHoken / Handler_KaraburiHoken_*
        // =========================================================================
        private static (EventHandlerTable[], byte) ADD_KaraburiHoken() => (KaraburiHokenTable, (byte)KaraburiHokenTable.Length);

        private static void Handler_KaraburiHoken_Avoid(EventHandlerArgs args, uint pokeID)
        {
            if (!IsPOKEID(args, pokeID)) return;
            // Work slot 0 records a miss, but only when DelayAttackFlag is zero; delayed attacks
            // leave the slot untouched.
            if (HandlerCommon.GetEventVar(args, EventVarLabel.DelayAttackFlag) == 0)
                HandlerCommon.SetWorkValue(args, 0, 1);
        }

        private static void Handler_KaraburiHoken_Done(EventHandlerArgs args, uint pokeID)
        {
            if (!IsPOKEID(args, pokeID)) return;
            // Does nothing unless Handler_KaraburiHoken_Avoid has set slot 0 earlier.
            if (HandlerCommon.GetWorkValue(args, 0) == 0) return;
            // The slot is cleared before ItemPushRun, so one recorded miss leads to at most one
            // push from this handler.
            HandlerCommon.SetWorkValue(args, 0, 0);
            ItemPushRun(args, pokeID);
        }

        private static void Handler_KaraburiHoken_Use(EventHandlerArgs args, uint pokeID)
        {
            if (!IsPOKEID(args, pokeID)) return;

            // Targets the holder alone and raises its Speed rank by 2, naming the item via the sub
            // id.
            var desc = new FromEventRankEffectDescription
            {
                PokeID = (byte)pokeID,
                TargetPokeCount = 1,
                RankType = BattleEngine.Core.Types.WazaRankEffect.Speed,
                RankVolume = 2,
                ItemID = HandlerCommon.GetSubID(args)
            };
            desc.TargetPokeID[0] = (byte)pokeID;

            bool use_chk = HandlerCommon.RankEffect(args, desc);
            // Both flags are set only when RankEffect reports that the change was applied.
            if (!use_chk) return;
            HandlerCommon.RewriteEventVar(args, EventVarLabel.AfterSickFlag, true);
            HandlerCommon.RewriteEventVar(args, EventVarLabel.UseItemFlag, true);
        }

        // =========================================================================
        //  ADD_HikarinoKona / Handler_HikarinoKona
        // =========================================================================
        private static (EventHandlerTable[], byte) ADD_HikarinoKona() => (HikarinoKonaTable, (byte)HikarinoKonaTable.Length);

        private static void Handler_HikarinoKona(EventHandlerArgs args, uint pokeID)
        {
            // Applies when the holder is the defender of the event.
            if (!IsPOKEID_DEF(args, pokeID)) return;
            // The item's Attack parameter is a percentage removed from the ratio. For example,
            // parameter 10 gives Ratio 90 and a multiplier of 90/100 = 0.9.
            int Ratio = 100 - CommonGetItemParam(args, ItemParamId.Attack);
            // Done in Fx32 fixed point so the multiplier merges with the existing Ratio by
            // MulEventVar.
            Fx32 Mul = Fx32.Div(Fx32.FromDouble(Ratio), Fx32.FromDouble(100.0));
            HandlerCommon.MulEventVar(args, EventVarLabel.Ratio, Mul);
        }

        // =========================================================================
        //  ADD_KyouseiGipusu / Handler_KyouseiGipusu
        // =========================================================================
        private static (EventHandlerTable[], byte) ADD_KyouseiGipusu() => (KyouseiGipusuTable, (byte)KyouseiGipusuTable.Length);

        private static void Handler_KyouseiGipusu(EventHandlerArgs args, uint pokeID)
        {
            // Halves the Ratio variable whenever the event concerns the holder, with no further
            // conditions.
            if (IsPOKEID(args, pokeID))
                HandlerCommon.MulEventVar(args, EventVarLabel.Ratio, Fx32.FromDouble(0.5));
        }

        // =========================================================================
        //  ADD_SenseiNoTume / Handler_SenseiNoTume_*
        // =========================================================================
        private static (EventHandlerTable[], byte) ADD_SenseiNoTume() => (SenseiNoTumeTable, (byte)SenseiNoTumeTable.Length);

        private static void Handler_SenseiNoTume_SpPriorityCheck(EventHandlerArgs args, uint pokeID)
        {
            // The order of the gates matters: only SpPriority 1 is handled, only for the holder,
            // and only before the holder has finished all its actions.
            if (HandlerCommon.GetEventVar(args, EventVarLabel.SpPriority) != 1) return;
            if (!IsPOKEID(args, pokeID)) return;
            if (HandlerCommon.IsAllActDoneByPokeID(args, pokeID)) return;

            // Work slot 0 marks that the chance roll has been made, so the roll happens once until
            // Handler_SenseiNoTume_TurnCheckDone clears the slots.
            if (HandlerCommon.GetWorkValue(args, 0) == 0)
            {
                uint attack = (uint)CommonGetItemParam(args, ItemParamId.Attack);
                // The roll outcome, from IsOccurPer with the item's Attack parameter, is cached in
                // slot 1 as 1 or 0 so repeated checks stay consistent.
                HandlerCommon.SetWorkValue(args, (byte)1, IsOccurPer(args, attack) ? 1 : 0);
                HandlerCommon.SetWorkValue(args, 0, 1);
            }

            if (HandlerCommon.GetWorkValue(args, 1) == 0) return;
            // Priority is rewritten to 2 only on a successful roll. If the rewrite is rejected, no
            // item run is pushed.
            if (!HandlerCommon.RewriteEventVar(args, EventVarLabel.Priority, 2)) return;
            // Slot 2 is set by Handler_SenseiNoTume_Use, so the run is pushed only while the use
            // has not yet happened in this cycle.
            if (HandlerCommon.GetWorkValue(args, 2) == 0) ItemPushRun(args, pokeID);
        }

        private static void Handler_SenseiNoTume_Use(EventHandlerArgs args, uint pokeID)
        {
            if (!IsPOKEID(args, pokeID)) return;

            var msg = new FromEventMessageDescription { PokeID = (byte)pokeID };
            msg.Message.Setup(BattleStringType.Set, 0);
            msg.Message.AddArg((int)pokeID);
            msg.Message.AddArg(HandlerCommon.GetSubID(args));
            HandlerCommon.Message(args, msg);

            // Marks the use as done so Handler_SenseiNoTume_SpPriorityCheck stops pushing further
            // runs.
            HandlerCommon.SetWorkValue(args, 2, 1);
            HandlerCommon.RewriteEventVar(args, EventVarLabel.UseItemFlag, true);
        }

        private static void Handler_SenseiNoTume_TurnCheckDone(EventHandlerArgs args, uint pokeID)
        {
            if (!IsPOKEID(args, pokeID)) return;

            // All three slots are reset together: the roll-done marker, the roll result and the
            // use-done marker.
            HandlerCommon.SetWorkValue(args, 0, 0);
            HandlerCommon.SetWorkValue(args, 1, 0);
            HandlerCommon.SetWorkValue(args, 2, 0);
        }

        // =========================================================================
        //  ADD_KoukouNoSippo / Handler_KoukouNoSippo
        // =========================================================================
        private static (EventHandlerTable[], byte) ADD_KoukouNoSippo() => (KoukouNoSippoTable, (byte)KoukouNoSippoTable.Length);

        private static void Handler_KoukouNoSippo(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.SpPriority) != 1) return;
            if (!IsPOKEID(args, pokeID)) return;
            if (HandlerCommon.IsAllActDoneByPokeID(args, pokeID)) return;

            // Uses the same three gates as SenseiNoTume, but with no roll: it always rewrites
            // Priority to 0.
            HandlerCommon.RewriteEventVar(args, EventVarLabel.Priority, 0);
        }

        // =========================================================================
        //  ADD_OujaNoSirusi / Handler_OujaNoSirusi
        // =========================================================================
        private static (EventHandlerTable[], byte) ADD_OujaNoSirusi() => (OujaNoSirusiTable, (byte)OujaNoSirusiTable.Length);

        private static void Handler_OujaNoSirusi(EventHandlerArgs args, uint pokeID)
        {
            if (!IsPOKEID_ATK(args, pokeID)) return;
            // Acts only when AddDefaultPer is still zero, so an existing nonzero chance is never
            // overwritten.
            if (HandlerCommon.GetEventVar(args, EventVarLabel.AddDefaultPer) != 0) return;

            int attack = CommonGetItemParam(args, ItemParamId.Attack);
            // The item's Attack parameter becomes the added chance value.
            HandlerCommon.RewriteEventVar(args, EventVarLabel.AddDefaultPer, attack);
        }

        private static void Handler_OujaNoSirusi_UseTmp(EventHandlerArgs args, uint pokeID)
        {
            if (!IsPOKEID(args, pokeID)) return;

            // Shrink is requested with Percentage 100 for the holder, and UseItemFlag follows
            // without checking a result.
            var desc = new FromEventShrinkDescription
            {
                PokeID = (byte)pokeID,
                Percentage = 100
            };
            HandlerCommon.Shrink(args, desc);
            HandlerCommon.RewriteEventVar(args, EventVarLabel.UseItemFlag, true);
        }

        // =========================================================================
        //  ADD_KoukakuLens / Handler_KoukakuLens
        // =========================================================================
        private static (EventHandlerTable[], byte) ADD_KoukakuLens() => (KoukakuLensTable, (byte)KoukakuLensTable.Length);

        private static void Handler_KoukakuLens(EventHandlerArgs args, uint pokeID)
        {
            if (!IsPOKEID_ATK(args, pokeID)) return;
            // The multiplier comes from ItemAttackValueToRatio, so its size depends on the item's
            // Attack parameter.
            Fx32 ratio = ItemAttackValueToRatio(args);
            HandlerCommon.MulEventVar(args, EventVarLabel.Ratio, ratio);
        }

        // =========================================================================
        //  ADD_PintLens / Handler_PintLens
        // =========================================================================
        private static (EventHandlerTable[], byte) ADD_PintLens() => (PintLensTable, (byte)PintLensTable.Length);

        private static void Handler_PintLens(EventHandlerArgs args, uint pokeID)
        {
            if (!IsPOKEID_ATK(args, pokeID)) return;
            // Adds one critical rank on top of whatever earlier handlers have already written.
            int cr = HandlerCommon.GetEventVar(args, EventVarLabel.CriticalRank);
            cr++;
            HandlerCommon.RewriteEventVar(args, EventVarLabel.CriticalRank, cr);
        }

        // =========================================================================
        //  ADD_Naganegi / Handler_Naganegi
        // =========================================================================
        private static (EventHandlerTable[], byte) ADD_Naganegi() => (NaganegiTable, (byte)NaganegiTable.Length);

        private static void Handler_Naganegi(EventHandlerArgs args, uint pokeID)
        {
            if (!IsPOKEID_ATK(args, pokeID)) return;
            var unit = HandlerCommon.GetUnitParam(args, pokeID);
            // Applies only when the attacker is one of the two listed species; any other species
            // returns with no change.
            if (!unit.IsDaldedor(DevNo.Kamonegi) && !unit.IsDaldedor(DevNo.Negiganto)) return;

            int cr = HandlerCommon.GetEventVar(args, EventVarLabel.CriticalRank);
            // Adds two critical ranks, twice the step of Handler_PintLens.
            cr += 2;
            HandlerCommon.RewriteEventVar(args, EventVarLabel.CriticalRank, cr);
        }

        // =========================================================================
        //  ADD_FocusLens / Handler_FocusLens
        // =========================================================================
        private static (EventHandlerTable[], byte) ADD_FocusLens() => (FocusLensTable, (byte)FocusLensTable.Length);

        private static void Handler_FocusLens(EventHandlerArgs args, uint pokeID)
        {
            if (!IsPOKEID_ATK(args, pokeID)) return;
            // Reads the defender from the event to inspect its turn flags, not the holder's.
            uint def_id = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef);
            var defender = HandlerCommon.GetUnitParam(args, def_id);

            // The multiplier applies only when the defender already has the ActionDone turn flag
            // set this turn.
            if (!defender.TURNFLAG_Get(TurnFlag.ActionDone)) return;

            Fx32 ratio = ItemAttackValueToRatio(args);
            HandlerCommon.MulEventVar(args, EventVarLabel.Ratio, ratio);
        }

        // =========================================================================
        //  ADD_NonkiNoOkou / Handler_NonkiNoOkou
        // =========================================================================
        private static (EventHandlerTable[], byte) ADD_NonkiNoOkou() => (NonkiNoOkouTable, (byte)NonkiNoOkouTable.Length);

        private static void Handler_NonkiNoOkou(EventHandlerArgs args, uint pokeID)
        {
            // Same percentage-reduction formula as Handler_HikarinoKona. For example, parameter 20
            // gives a multiplier of 0.8.
            if (!IsPOKEID_DEF(args, pokeID)) return;
            int attack = CommonGetItemParam(args, ItemParamId.Attack);
            int Ratio = 100 - attack;
            Fx32 Mul = Fx32.Div(Fx32.FromDouble(Ratio), Fx32.FromDouble(100.0));
            HandlerCommon.MulEventVar(args, EventVarLabel.Ratio, Mul);
        }

        // =========================================================================
        //  ADD_ChikaraNoHachimaki / Handler_ChikaraNoHachimaki
        // =========================================================================
        private static (EventHandlerTable[], byte) ADD_ChikaraNoHachimaki() => (ChikaraNoHachimakiTable, (byte)ChikaraNoHachimakiTable.Length);

        private static void Handler_ChikaraNoHachimaki(EventHandlerArgs args, uint pokeID)
        {
            if (!IsPOKEID_ATK(args, pokeID)) return;
            // Physical moves only; the special-move counterpart is Handler_MonosiriMegane.
            if (HandlerCommon.GetEventVar_DAMAGE_TYPE(args) != WazaDamageType.Physic) return;
            var Mul = ItemAttackValueToRatio(args);
            // Scales WazaPowerRatio rather than Ratio, so it affects a different event variable
            // than the Kodawari items.
            HandlerCommon.MulEventVar(args, EventVarLabel.WazaPowerRatio, Mul);
        }

        // =========================================================================
        //  ADD_MonosiriMegane / Handler_MonosiriMegane
        // =========================================================================
        private static (EventHandlerTable[], byte) ADD_MonosiriMegane() => (MonosiriMeganeTable, (byte)MonosiriMeganeTable.Length);

        private static void Handler_MonosiriMegane(EventHandlerArgs args, uint pokeID)
        {
            if (!IsPOKEID_ATK(args, pokeID)) return;
            if (HandlerCommon.GetEventVar_DAMAGE_TYPE(args) != WazaDamageType.Special) return;
            var Mul = ItemAttackValueToRatio(args);
            HandlerCommon.MulEventVar(args, EventVarLabel.WazaPowerRatio, Mul);
        }

        // =========================================================================
        //  ADD_MetalPowder / Handler_MetalPowder
        // =========================================================================
        private static (EventHandlerTable[], byte) ADD_MetalPowder() => (MetalPowderTable, (byte)MetalPowderTable.Length);

        private static void Handler_MetalPowder(EventHandlerArgs args, uint pokeID)
        {
            if (!IsPOKEID_DEF(args, pokeID)) return;
            var unit = HandlerCommon.GetUnitParam(args, pokeID);
            // Requires the Metamon species without HENSIN_Check reporting true; if either part
            // fails, nothing changes.
            if (!unit.IsDaldedor(DevNo.Metamon) || unit.HENSIN_Check()) return;

            // Doubles Ratio when the holder is the defender and the incoming move is physical.
            if (HandlerCommon.GetEventVar_DAMAGE_TYPE(args) == WazaDamageType.Physic)
                HandlerCommon.MulEventVar(args, EventVarLabel.Ratio, Fx32.FromDouble(2));
        }

        // =========================================================================
        //  ADD_SpeedPowder / Handler_SpeedPowder
        // =========================================================================
        private static (EventHandlerTable[], byte) ADD_SpeedPowder() => (SpeedPowderTable, (byte)SpeedPowderTable.Length);

        private static void Handler_SpeedPowder(EventHandlerArgs args, uint pokeID)
        {
            if (!IsPOKEID(args, pokeID)) return;
            var unit = HandlerCommon.GetUnitParam(args, pokeID);
            // Same species and HENSIN_Check gate as Handler_MetalPowder, but with no damage-type
            // test; Ratio is simply doubled.
            if (!unit.IsDaldedor(DevNo.Metamon) || unit.HENSIN_Check()) return;
            HandlerCommon.MulEventVar(args, EventVarLabel.Ratio, Fx32.FromDouble(2));
        }

        // =========================================================================
        //  ADD_DenkiDama / Handler_DenkiDama_*
        // =========================================================================
        private static (EventHandlerTable[], byte) ADD_DenkiDama() => (DenkiDamaTable, (byte)DenkiDamaTable.Length);

        private static void Handler_DenkiDama(EventHandlerArgs args, uint pokeID)
        {
            if (!IsPOKEID_ATK(args, pokeID)) return;
            var unit = HandlerCommon.GetUnitParam(args, pokeID);
            // Doubles Ratio only for the Pikachu species when the holder is the attacker.
            if (!unit.IsDaldedor(DevNo.Pikachu)) return;
            HandlerCommon.MulEventVar(args, EventVarLabel.Ratio, Fx32.FromDouble(2));
        }

        private static void Handler_DenkiDama_UseTmp(EventHandlerArgs args, uint pokeID)
        {
            if (!IsPOKEID(args, pokeID)) return;

            // The attacker becomes the source of the condition and the holder becomes its target.
            uint attacker_id = GetPOKEID_ATK(args);
            var attacker_unit = HandlerCommon.GetUnitParam(args, attacker_id);
            var battleCalc = HandlerCommon.GetBattleCalc(args);

            // The paralysis duration data is built by the battle calculator from the attacker
            // unit.
            var sick_cont = battleCalc.MakeDefaultPokeSickCont(PokeSick.Paralysis, attacker_unit);
            var add_desc = new AddSickDescription
            {
                PokeID = (byte)attacker_id,
                TargetPokeID = (byte)pokeID,
                SickID = WazaSick.Paralysis,
                SickCont = sick_cont
            };
            
            bool result = HandlerCommon.AddSick(args, add_desc);
            // UseItemFlag is set only when AddSick reports that the paralysis was applied.
            if (result) HandlerCommon.RewriteEventVar(args, EventVarLabel.UseItemFlag, true);
        }

        // =========================================================================
        //  ADD_KokoroNoSizuku / Handler_KokoroNoSizuku
        // =========================================================================
        private static (EventHandlerTable[], byte) ADD_KokoroNoSizuku() => (KokoroNoSizukuTable, (byte)KokoroNoSizukuTable.Length);

        private static void Handler_KokoroNoSizuku(EventHandlerArgs args, uint pokeID)
        {
            if (!IsPOKEID_ATK(args, pokeID)) return;
            var unit = HandlerCommon.GetUnitParam(args, pokeID);
            // The species gate passes for either of the two listed species.
            if (!unit.IsDaldedor(DevNo.Ratiasu) && !unit.IsDaldedor(DevNo.Ratiosu)) return;
            var wazaType = GetWAZA_TYPE(args);
            // Scales WazaPowerRatio by 1.2 only for Dragon or Psychic moves.
            if (wazaType == PokeType.Dragon || wazaType == PokeType.Psychic)
                HandlerCommon.MulEventVar(args, EventVarLabel.WazaPowerRatio, Fx32.FromDouble(1.2));
        }

        // =========================================================================
        //  ADD_FutoiHone / Handler_FutoiHone
        // =========================================================================
        private static (EventHandlerTable[], byte) ADD_FutoiHone() => (FutoiHoneTable, (byte)FutoiHoneTable.Length);

        private static void Handler_FutoiHone(EventHandlerArgs args, uint pokeID)
        {
            if (!IsPOKEID_ATK(args, pokeID)) return;
            var unit = HandlerCommon.GetUnitParam(args, pokeID);
            // Doubles Ratio only for physical moves by the two listed species.
            if (!unit.IsDaldedor(DevNo.Karakara) && !unit.IsDaldedor(DevNo.Garagara)) return;
            if (HandlerCommon.GetEventVar_DAMAGE_TYPE(args) == WazaDamageType.Physic)
                HandlerCommon.MulEventVar(args, EventVarLabel.Ratio, Fx32.FromDouble(2));
        }

        // =========================================================================
        //  ADD_KodawariHachimaki / Handler_KodawariHachimaki_Pow
        // =========================================================================
        private static (EventHandlerTable[], byte) ADD_KodawariHachimaki() => (KodawariHachimakiTable, (byte)KodawariHachimakiTable.Length);

        private static void Handler_KodawariHachimaki_Pow(EventHandlerArgs args, uint pokeID)
        {
            if (!IsPOKEID_ATK(args, pokeID)) return;
            // Scales Ratio by 1.5 for physical moves only; Handler_KodawariMegane_Pow is the
            // special-move twin.
            if (HandlerCommon.GetEventVar_DAMAGE_TYPE(args) != WazaDamageType.Physic) return;
            HandlerCommon.MulEventVar(args, EventVarLabel.Ratio, Fx32.FromDouble(1.5));
        }

        // =========================================================================
        //  ADD_KodawariMegane / Handler_KodawariMegane_Pow
        // =========================================================================
        private static (EventHandlerTable[], byte) ADD_KodawariMegane() => (KodawariMeganeTable, (byte)KodawariMeganeTable.Length);

        private static void Handler_KodawariMegane_Pow(EventHandlerArgs args, uint pokeID)
        {
            if (!IsPOKEID_ATK(args, pokeID)) return;
            if (HandlerCommon.GetEventVar_DAMAGE_TYPE(args) != WazaDamageType.Special) return;
            HandlerCommon.MulEventVar(args, EventVarLabel.Ratio, Fx32.FromDouble(1.5));
        }

        // =========================================================================
        //  ADD_KodawariScarf / Handler_KodawariScarf
        // =========================================================================
        private static (EventHandlerTable[], byte) ADD_KodawariScarf() => (KodawariScarfTable, (byte)KodawariScarfTable.Length);

        private static void Handler_KodawariScarf(EventHandlerArgs args, uint pokeID)
        {
            // Scales Ratio by 1.5 whenever the event concerns the holder, with no damage-type
            // test.
            if (IsPOKEID(args, pokeID))
                HandlerCommon.MulEventVar(args, EventVarLabel.Ratio, Fx32.FromDouble(1.5));
        }

        // --- Kodawari common handlers ---
        private static void Handler_Kodawari_Common_WazaExe(EventHandlerArgs args, uint pokeID)
        {
            if (!IsPOKEID_ATK(args, pokeID)) return;
            // The move id is cut to 16 bits before the WazaNo cast.
            var waza_no = (WazaNo)(ushort)HandlerCommon.GetEventVar(args, EventVarLabel.WazaId);
            // Work slot 0 is set only when AddSick_Kodawari succeeds.
            // Handler_Kodawari_Common_Check reads that slot later.
            if (HandlerCommon.AddSick_Kodawari(args, (byte)pokeID, waza_no))
                HandlerCommon.SetWorkValue(args, 0, 1);
        }

        private static void Handler_Kodawari_Common_ItemChange(EventHandlerArgs args, uint pokeID)
        {
            if (!IsPOKEID(args, pokeID)) return;
            // Clears slot 0 first, so the lock check stops applying even if the cure below does
            // nothing.
            HandlerCommon.SetWorkValue(args, 0, 0);
            // Targets only the holder, and IsStandardMessageDisable suppresses the default cure
            // message.
            var desc = new CureSickDescription
            {
                PokeID = (byte)pokeID,
                TargetPokeCount = 1,
                Sick = (WazaSickExtended)28,
                ItemID = HandlerCommon.GetSubID(args),
                IsStandardMessageDisable = true
            };
            desc.TargetPokeID[0] = (byte)pokeID;
            HandlerCommon.CureSick(args, desc);
        }

        private static void Handler_Kodawari_Common_Check(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != (int)pokeID) return;
            var unit = HandlerCommon.GetUnitParam(args, pokeID);
            // While the holder has Embargo, the flag is left alone.
            if (unit.CheckSick(WazaSick.Embargo)) return;
            // Rewrites WazaOccurrenceForFlag to false only while slot 0 shows that
            // AddSick_Kodawari succeeded.
            if (HandlerCommon.GetWorkValue(args, 0) != 0)
                HandlerCommon.RewriteEventVar(args, EventVarLabel.WazaOccurrenceForFlag, false);
        }

        // =========================================================================
        //  ADD_KiaiNoTasuki / Handler_KiaiNoTasuki_Check
        // =========================================================================
        private static (EventHandlerTable[], byte) ADD_KiaiNoTasuki() => (KiaiNoTasukiTable, (byte)KiaiNoTasukiTable.Length);

        private static void Handler_KiaiNoTasuki_Check(EventHandlerArgs args, uint pokeID)
        {
            if (!IsPOKEID_DEF(args, pokeID)) return;
            var unit = HandlerCommon.GetUnitParam(args, pokeID);
            int heldOn = 0;
            // The EndureFlag rewrite to 3 is attempted only at full HP.
            if (unit.IsHPFull())
                heldOn = HandlerCommon.RewriteEventVar(args, EventVarLabel.EndureFlag, 3) ? 1 : 0;
            // Slot 0 records whether the rewrite was accepted. It is written on every check, so a
            // value left from an earlier event is overwritten with 0 when HP is not full.
            HandlerCommon.SetWorkValue(args, 0, heldOn);
        }
    }
}
