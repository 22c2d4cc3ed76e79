/*
 * Holds battle-event handlers for held items. Each ADD_ method hands back an item's handler table
 * with its entry count. Each handler first checks that the event concerns pokeID through IsPOKEID,
 * IsPOKEID_DEF or IsPOKEID_ATK, and only then reads or rewrites event variables through
 * HandlerCommon. Most items only flip a flag or scale a ratio within one event. Bibiridama and
 * BougoPad instead carry state in work slots 0 and 1 from an earlier check handler to a later
 * failure handler, so those handler pairs must fire in that order. Type-boosting items go through
 * CommonPowerUpSpecificType and weather rocks through CommonWazaWeatherTurnUp, so a change to
 * either helper reaches every item that calls it.
 */
using BattleEngine.Core.Math;
using BattleEngine.Core.Types;
using BattleEngine.Section;
using BattleEngine.Daldedor.Unit;

namespace BattleEngine.Event.Handler
{
    public static partial class EventHandlerItem
    {
        #region Bibiridama(ビビリ玉)
        /// <summary>
        /// Arms the item. Work slot 0 moves from 0 to 1 only when the rank effect being checked has
        /// cause value 1 and the slot still reads 0. The failure handler below acts on this mark.
        /// </summary>
        private static void Handler_Bibiridama_RankEffectLastCheck(EventHandlerArgs args, uint pokeID)
        {
            if (!EventHandlerItem.IsPOKEID(args, pokeID))
                return;
            if (HandlerCommon.GetEventVar(args, EventVarLabel.RankeffectCause) != 1)
                return;
            // The == 0 test keeps a slot already at 2 from being pulled back to 1. Once the item
            // has fired, a later check does not arm it again.
            if (HandlerCommon.GetWorkValue(args, 0) == 0)
                HandlerCommon.SetWorkValue(args, 0, 1);
        }

        /// <summary>
        /// Second half of the two-step trigger: the item fires only when the slot is exactly 1.
        /// Example: the check sets the slot from 0 to 1; this handler sees 1, writes 2 and calls
        /// ItemPushRun; a second failure event then sees 2 and returns.
        /// </summary>
        private static void Handler_Bibiridama_RankEffectFailed(EventHandlerArgs args, uint pokeID)
        {
            if (!EventHandlerItem.IsPOKEID(args, pokeID) || HandlerCommon.GetWorkValue(args, 0) != 1)
                return;
            // The slot is set to 2 before ItemPushRun is called, so anything that runs during that
            // call already sees the fired state.
            HandlerCommon.SetWorkValue(args, 0, 2);
            EventHandlerItem.ItemPushRun(args, pokeID);
        }

        /// <summary>
        /// Applies the item's effect: a Speed rank change of +1 on the holder itself, tagged with
        /// the item ID taken from GetSubID.
        /// </summary>
        private static void Handler_Bibiridama_Use(EventHandlerArgs args, uint pokeID)
        {
            if (!EventHandlerItem.IsPOKEID(args, pokeID))
                return;

            var fromEvent = new FromEventRankEffectDescription()
            {
                PokeID = (byte)pokeID,
                TargetPokeCount = 1,
                RankType = WazaRankEffect.Speed,
                RankVolume = 1,
                ItemID = HandlerCommon.GetSubID(args),
            };
            // The holder is the only target, which matches TargetPokeCount = 1, so only index 0 of
            // TargetPokeID is filled.
            fromEvent.TargetPokeID[0] = (byte)pokeID;
            bool success = HandlerCommon.RankEffect(args, in fromEvent);
            // When RankEffect reports failure, neither flag below is set. The event then does not
            // record the item as used, and no consume message is requested.
            if (!success)
                return;

            // Both flags are set only after a successful rank change. The first asks for the
            // consume message and the second marks the item as used.
            HandlerCommon.RewriteEventVar(args, EventVarLabel.NeedItemConsumeMessageDisplay, true);

            HandlerCommon.RewriteEventVar(args, EventVarLabel.ItemuseFlag, true);
        }
        #endregion

        #region BougoPad(防護パッド)
        /// <summary>
        /// Like every ADD_ method here, returns the static table with its length cast to byte. The
        /// count is exact only while the table has 255 entries or fewer.
        /// </summary>
        private static (EventHandlerTable[], byte) ADD_BougoPad() => (BougoPadTable, (byte)BougoPadTable.Length);

        /// <summary>
        /// When IsPOKEID_DEF matches pokeID, clears GenFlag for a fixed set of damage causes. It
        /// records guard state that Handler_BougoPad_SimpleDamageFailed later reads.
        /// </summary>
        private static void Handler_BougoPad_SimpleDamageEnable(EventHandlerArgs args, uint pokeID)
        {
            if (!IsPOKEID_DEF(args, pokeID))
                return;

            // Each entry pairs a cause with whether the guard message should be shown later. The
            // three SOLAR causes ask for the message; the PayCrash_ByGuard and HpAbsorbBlock
            // causes are blocked silently.
            var datas = new (DamageCause, bool)[]
            {
                (DamageCause.WazaDamageSOLARBLADE,true),
                (DamageCause.WazaDamageSOLARBEAM, true),
                (DamageCause.WazaDamageSOLARBLADEGI,true),

                (DamageCause.WazaDmagePayCrash_ByGuard, false),
                (DamageCause.WazaDmageHpAbsorbBlock, false),
            };
            // The raw event value is cast to DamageCause. A value not in the list falls through
            // the loop and leaves GenFlag untouched.
            var damageCause = (DamageCause)HandlerCommon.GetEventVar(args, EventVarLabel.DamageCause);
            foreach (var (damage, guard) in datas)
            {
                if (damage == damageCause)
                {
                    // Guard state is recorded only when RewriteEventVar returns true. Example:
                    // WazaDamageSOLARBEAM leaves slots 0 and 1 at 1 and 1, while
                    // WazaDmagePayCrash_ByGuard leaves them at 1 and 0.
                    if (HandlerCommon.RewriteEventVar(args, EventVarLabel.GenFlag, false))
                        BougoPadGuard(args, guard);
                    // The loop stops at the first matching entry, whether or not the rewrite
                    // succeeded.
                    break;
                }
            }
        }
        #endregion

        #region BougoPad(防護パッド)
        /// <summary>
        /// Runs after the damage was refused and uses the same IsPOKEID_DEF gate as the enable
        /// handler. BougoPadGuardMessage shows the message only if that handler stored both slots,
        /// and clears the slots either way.
        /// </summary>
        private static void Handler_BougoPad_SimpleDamageFailed(EventHandlerArgs args, uint pokeID)
        {
            if (IsPOKEID_DEF(args, pokeID))
                BougoPadGuardMessage(args, pokeID);
        }
        #endregion

        #region BougoPad(防護パッド)
        /// <summary>
        /// Same pattern for status conditions: a condition that a contact ability would give the
        /// holder is refused.
        /// </summary>
        private static void Handler_BougoPad_AddSickCheckFail(EventHandlerArgs args, uint pokeID)
        {
            // Unlike the damage handlers, this gate uses IsPOKEID rather than IsPOKEID_DEF.
            if (!IsPOKEID(args, pokeID))
                return;

            // Both entries ask for the guard message when the condition is refused.
            var datas = new (StatusCause, bool)[]
            {
                (StatusCause.AbilityContactCounter, true),
                (StatusCause.PerishBody, true),
            };
            var sickCause = (StatusCause)HandlerCommon.GetEventVar(args, EventVarLabel.SickCause);
            foreach (var (cause, guard) in datas)
            {
                if (cause == sickCause)
                {
                    // Setting FailFlag refuses the condition. Guard state is written only if that
                    // rewrite returns true, and the first matching cause ends the loop.
                    if (HandlerCommon.RewriteEventVar(args, EventVarLabel.FailFlag, true))
                        BougoPadGuard(args, guard);
                    break;
                }
            }
        }
        #endregion

        #region BougoPad(防護パッド)
        /// <summary>
        /// Refuses rank changes from two listed causes through the same slot protocol as the damage
        /// and status handlers. RankEffectCause.Fissure is announced and RankEffectCause.AmuletCoin
        /// is refused silently.
        /// </summary>
        private static void Handler_BougoPad_RankEffectLastCheck(EventHandlerArgs args, uint pokeID)
        {
            if (!IsPOKEID(args, pokeID))
                return;

            var datas = new (RankEffectCause, bool)[]
            {
                (RankEffectCause.Fissure, true),
                (RankEffectCause.AmuletCoin, false),
            };
            // The raw int is cast to RankEffectCause. Values outside the list leave FailFlag
            // alone.
            int rankCause = HandlerCommon.GetEventVar(args, EventVarLabel.RankeffectCause);
            var rankEffectCause = (RankEffectCause)rankCause;
            foreach (var (rank, guard) in datas)
            {
                if (rank == rankEffectCause)
                {
                    if (HandlerCommon.RewriteEventVar(args, EventVarLabel.FailFlag, true))
                        BougoPadGuard(args, guard);
                    break;
                }
            }
        }
        #endregion

        #region BougoPad(防護パッド)
        /// <summary>
        /// Failure step for the rank check above; it reads slots 0 and 1 and then clears them
        /// through BougoPadGuardMessage.
        /// </summary>
        private static void Handler_BougoPad_RankEffectFailed(EventHandlerArgs args, uint pokeID)
        {
            if (IsPOKEID(args, pokeID))
                BougoPadGuardMessage(args, pokeID);
        }
        #endregion

        #region BougoPad(防護パッド)
        /// <summary>
        /// Blocks an ability replacement whose cause is AbilityChangeCause.Mummy or
        /// AbilityChangeCause.WanderingSpirit. Both causes always want the message, so the guard
        /// call passes true directly instead of using a table.
        /// </summary>
        private static void Handler_BougoPad_TokuseiChangeCheckFail(EventHandlerArgs args, uint pokeID)
        {
            if (!IsPOKEID(args, pokeID))
                return;

            var tokuseiChangeCause = (AbilityChangeCause)HandlerCommon.GetEventVar(args, EventVarLabel.TokuseiChangeCause);
            if (tokuseiChangeCause == AbilityChangeCause.Mummy || tokuseiChangeCause == AbilityChangeCause.WanderingSpirit)
            {
                if (HandlerCommon.RewriteEventVar(args, EventVarLabel.FailFlag, true))
                    BougoPadGuard(args, true);
            }
        }
        #endregion

        #region BougoPad(防護パッド)
        /// <summary>
        /// Paired with the ability check above: prints the guard message if that check stored it,
        /// then clears the slots.
        /// </summary>
        private static void Handler_BougoPad_TokuseiChangeFailed(EventHandlerArgs args, uint pokeID)
        {
            if (IsPOKEID(args, pokeID))
                BougoPadGuardMessage(args, pokeID);
        }
        #endregion

        #region BougoPad(防護パッド) 共通
        /// <summary>
        /// Records that a guard happened (slot 0 = 1) and whether it should be announced (slot 1 =
        /// 1 or 0). BougoPadGuardMessage reads both slots and resets them.
        /// </summary>
        private static void BougoPadGuard(EventHandlerArgs args, bool isGuardMessageEnable)
        {
            HandlerCommon.SetWorkValue(args, 0, 1);
            HandlerCommon.SetWorkValue(args, 1, (isGuardMessageEnable) ? 1 : 0);
        }

        /// <summary>
        /// Emits the message only when both slots are nonzero, then always sets both to zero. A
        /// guard noted for one event therefore cannot produce a message on a later, unrelated
        /// failure. Example: slots 1 and 0 from a silent guard give no message and end at 0 and 0.
        /// </summary>
        private static void BougoPadGuardMessage(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetWorkValue(args, 0) != 0 && HandlerCommon.GetWorkValue(args, 1) != 0)
            {
                var fromEvent = new FromEventMessageDescription()
                {
                    PokeID = (byte)pokeID,
                };
                // The message uses string type Set with ID 0 and the holder's ID as its single
                // argument. SetFailMsgFlag marks it as a failure message.
                fromEvent.Message.Setup(BattleStringType.Set, 0);
                fromEvent.Message.AddArg((int)pokeID);
                fromEvent.Message.SetFailMsgFlag();
                HandlerCommon.Message(args, in fromEvent);
            }

            // This reset runs whether or not the message was sent.
            HandlerCommon.SetWorkValue(args, 0, 0);
            HandlerCommon.SetWorkValue(args, 1, 0);
        }
        #endregion

        #region AtuzokoBoots(厚底ブーツ)
        /// <summary>
        /// AtuzokoBoots keeps no work-slot state and shows no message; each of its handlers
        /// rewrites a single event variable.
        /// </summary>
        private static (EventHandlerTable[], byte) ADD_AtuzokoBoots() => (AtuzokoBootsTable, (byte)AtuzokoBootsTable.Length);

        /// <summary>
        /// For a holder passing IsPOKEID_DEF, clears GenFlag when the damage cause is
        /// WazaDmageSpikes or WazaDmageStoneEdge. Other causes pass through unchanged, and the
        /// return value of RewriteEventVar is ignored.
        /// </summary>
        private static void Handler_AtuzokoBoots_SimpleDamageEnable(EventHandlerArgs args, uint pokeID)
        {
            if (!IsPOKEID_DEF(args, pokeID))
                return;

            var damageCause = (DamageCause)HandlerCommon.GetEventVar(args, EventVarLabel.DamageCause);
            switch (damageCause)
            {
                case DamageCause.WazaDmageSpikes:
                case DamageCause.WazaDmageStoneEdge:
                    HandlerCommon.RewriteEventVar(args, EventVarLabel.GenFlag, false);
                    break;
            }
        }

        /// <summary>
        /// Refuses a condition whose cause is StatusCause.ToxicSpikes by setting FailFlag, gated on
        /// IsPOKEID_DEF.
        /// </summary>
        private static void Handler_AtuzokoBoots_AddSickCheckFail(EventHandlerArgs args, uint pokeID)
        {
            if (!IsPOKEID_DEF(args, pokeID))
                return;

            var sickCause = (StatusCause)HandlerCommon.GetEventVar(args, EventVarLabel.SickCause);
            if (sickCause == StatusCause.ToxicSpikes)
                HandlerCommon.RewriteEventVar(args, EventVarLabel.FailFlag, true);
        }

        /// <summary>
        /// Refuses a rank change whose cause is RankEffectCause.StickyWeb. Unlike the two handlers
        /// above, this one is gated with IsPOKEID rather than IsPOKEID_DEF.
        /// </summary>
        private static void Handler_AtuzokoBoots_RankEffectLastCheck(EventHandlerArgs args, uint pokeID)
        {
            if (!IsPOKEID(args, pokeID))
                return;

            int rankCause = HandlerCommon.GetEventVar(args, EventVarLabel.RankeffectCause);
            var rankEffectCause = (RankEffectCause)rankCause;
            if (rankEffectCause == RankEffectCause.StickyWeb)
                HandlerCommon.RewriteEventVar(args, EventVarLabel.FailFlag, true);
        }
        #endregion

        #region CommonPowerUpSpecificType
        /// <summary>
        /// Shared by the single-type boost items. It acts only when pokeID passes IsPOKEID_ATK and
        /// the move type from GetWAZA_TYPE equals type; any other type returns with the ratio
        /// unchanged. The multiplier comes from ItemAttackValueToRatio, which reads the item's
        /// data, so two items of the same type can still differ in strength.
        /// </summary>
        private static void CommonPowerUpSpecificType(EventHandlerArgs args, uint pokeID, PokeType type)
        {
            if (!IsPOKEID_ATK(args, pokeID))
                return;

            // 技のタイプを確認
            var pokeType = GetWAZA_TYPE(args);
            if (pokeType != type)
                return;

            var ratioFx = ItemAttackValueToRatio(args);
            // MulEventVar scales the current WazaPowerRatio instead of writing a fresh value.
            HandlerCommon.MulEventVar(args, EventVarLabel.WazaPowerRatio, ratioFx);
        }
        #endregion

        #region CommonWazaWeatherTurnUp
        /// <summary>
        /// Extends the weather's turn count for the attacking holder when the Weather event
        /// variable equals the byte value of weather. The new count is the item's Attack parameter.
        /// It replaces any earlier TurnCount instead of adding to it.
        /// </summary>
        private static void CommonWazaWeatherTurnUp(EventHandlerArgs args, uint pokeID, BattleWeather weather)
        {
            // 技を出した側
            if (!IsPOKEID_ATK(args, pokeID) || HandlerCommon.GetEventVar(args, EventVarLabel.Weather) != (byte)weather)
                return;

            int power = CommonGetItemParam(args, ItemParamId.Attack);
            HandlerCommon.RewriteEventVar(args, EventVarLabel.TurnCount, power);
        }
        #endregion

        #region GinNoKona
        private static (EventHandlerTable[], byte) ADD_GinNoKona() => (GinNoKonaTable, (byte)GinNoKonaTable.Length);

        /// <summary>
        /// Each of these handlers binds CommonPowerUpSpecificType to one fixed type. Some types are
        /// shared: Rock is used by KataiIsi and GansekiOkou, and Water by SinpiNoSizuku,
        /// SazanamiNoOkou and UsioNoOkou.
        /// </summary>
        private static void Handler_GinNoKona(EventHandlerArgs args, uint pokeID) => CommonPowerUpSpecificType(args, pokeID, PokeType.Bug);
        #endregion

        #region YawarakaiSuna
        private static (EventHandlerTable[], byte) ADD_YawarakaiSuna() => (YawarakaiSunaTable, (byte)YawarakaiSunaTable.Length);

        private static void Handler_YawarakaiSuna(EventHandlerArgs args, uint pokeID) => CommonPowerUpSpecificType(args, pokeID, PokeType.Ground);
        #endregion

        #region KataiIsi
        private static (EventHandlerTable[], byte) ADD_KataiIsi() => (KataiIsiTable, (byte)KataiIsiTable.Length);

        private static void Handler_KataiIsi(EventHandlerArgs args, uint pokeID) => CommonPowerUpSpecificType(args, pokeID, PokeType.Rock);
        #endregion

        #region KisekiNoTane
        private static (EventHandlerTable[], byte) ADD_KisekiNoTane() => (KisekiNoTaneTable, (byte)KisekiNoTaneTable.Length);

        private static void Handler_KisekiNoTane(EventHandlerArgs args, uint pokeID) => CommonPowerUpSpecificType(args, pokeID, PokeType.Grass);
        #endregion

        #region KuroiMegane
        private static (EventHandlerTable[], byte) ADD_KuroiMegane() => (KuroiMeganeTable, (byte)KuroiMeganeTable.Length);

        private static void Handler_KuroiMegane(EventHandlerArgs args, uint pokeID) => CommonPowerUpSpecificType(args, pokeID, PokeType.Dark);
        #endregion

        #region Kuroobi
        private static (EventHandlerTable[], byte) ADD_Kuroobi() => (KurooobiTable, (byte)KurooobiTable.Length);

        /// <summary>
        /// Fighting-type boost; it follows the same path as the other single-type items.
        /// </summary>
        private static void Handler_Kuroobi(EventHandlerArgs args, uint pokeID) => CommonPowerUpSpecificType(args, pokeID, PokeType.Fighting);
        #endregion

        #region Zisyaku
        private static (EventHandlerTable[], byte) ADD_Zisyaku() => (ZisyakuTable, (byte)ZisyakuTable.Length);

        private static void Handler_Zisyaku(EventHandlerArgs args, uint pokeID) => CommonPowerUpSpecificType(args, pokeID, PokeType.Electric);
        #endregion

        #region MetalCoat
        private static (EventHandlerTable[], byte) ADD_MetalCoat() => (MetalCoatTable, (byte)MetalCoatTable.Length);

        private static void Handler_MetalCoat(EventHandlerArgs args, uint pokeID) => CommonPowerUpSpecificType(args, pokeID, PokeType.Steel);
        #endregion

        #region SinpiNoSizuku
        private static (EventHandlerTable[], byte) ADD_SinpiNoSizuku() => (SinpiNoSizukuTable, (byte)SinpiNoSizukuTable.Length);

        private static void Handler_SinpiNoSizuku(EventHandlerArgs args, uint pokeID) => CommonPowerUpSpecificType(args, pokeID, PokeType.Water);
        #endregion

        #region SurudoiKutibasi
        private static (EventHandlerTable[], byte) ADD_SurudoiKutibasi() => (SurudoiKutibasiTable, (byte)SurudoiKutibasiTable.Length);

        private static void Handler_SurudoiKutibasi(EventHandlerArgs args, uint pokeID) => CommonPowerUpSpecificType(args, pokeID, PokeType.Flying);
        #endregion

        #region Mokutan
        private static (EventHandlerTable[], byte) ADD_Mokutan() => (MokutanTable, (byte)MokutanTable.Length);

        private static void Handler_Mokutan(EventHandlerArgs args, uint pokeID) => CommonPowerUpSpecificType(args, pokeID, PokeType.Fire);
        #endregion

        #region RyuunoKiba
        private static (EventHandlerTable[], byte) ADD_RyuunoKiba() => (RyuunoKibaTable, (byte)RyuunoKibaTable.Length);

        private static void Handler_RyuunoKiba(EventHandlerArgs args, uint pokeID) => CommonPowerUpSpecificType(args, pokeID, PokeType.Dragon);
        #endregion

        #region SirukuNoSukaafu
        private static (EventHandlerTable[], byte) ADD_SirukuNoSukaafu() => (SirukuNoSukaafuTable, (byte)SirukuNoSukaafuTable.Length);

        private static void Handler_SirukuNoSukaafu(EventHandlerArgs args, uint pokeID) => CommonPowerUpSpecificType(args, pokeID, PokeType.Normal);
        #endregion

        #region AyasiiOkou
        private static (EventHandlerTable[], byte) ADD_AyasiiOkou() => (AyasiiOkouTable, (byte)AyasiiOkouTable.Length);

        private static void Handler_AyasiiOkou(EventHandlerArgs args, uint pokeID) => CommonPowerUpSpecificType(args, pokeID, PokeType.Psychic);
        #endregion

        #region GansekiOkou
        private static (EventHandlerTable[], byte) ADD_GansekiOkou() => (GansekiOkouTable, (byte)GansekiOkouTable.Length);

        /// <summary>
        /// Rock again, as with KataiIsi; the two differ only through the item data read by
        /// ItemAttackValueToRatio.
        /// </summary>
        private static void Handler_GansekiOkou(EventHandlerArgs args, uint pokeID) => CommonPowerUpSpecificType(args, pokeID, PokeType.Rock);
        #endregion

        #region SazanamiNoOkou
        private static (EventHandlerTable[], byte) ADD_SazanamiNoOkou() => (SazanamiNoOkouTable, (byte)SazanamiNoOkouTable.Length);

        private static void Handler_SazanamiNoOkou(EventHandlerArgs args, uint pokeID) => CommonPowerUpSpecificType(args, pokeID, PokeType.Water);
        #endregion

        #region UsioNoOkou
        private static (EventHandlerTable[], byte) ADD_UsioNoOkou() => (UsioNoOkouTable, (byte)UsioNoOkouTable.Length);

        private static void Handler_UsioNoOkou(EventHandlerArgs args, uint pokeID) => CommonPowerUpSpecificType(args, pokeID, PokeType.Water);
        #endregion

        #region OhanaNoOkou
        private static (EventHandlerTable[], byte) ADD_OhanaNoOkou() => (OhanaNoOkouTable, (byte)OhanaNoOkouTable.Length);

        /// <summary>
        /// Grass, shared with KisekiNoTane.
        /// </summary>
        private static void Handler_OhanaNoOkou(EventHandlerArgs args, uint pokeID) => CommonPowerUpSpecificType(args, pokeID, PokeType.Grass);
        #endregion

        #region Dokubari
        private static (EventHandlerTable[], byte) ADD_Dokubari() => (DokubariTable, (byte)DokubariTable.Length);

        private static void Handler_Dokubari(EventHandlerArgs args, uint pokeID) => CommonPowerUpSpecificType(args, pokeID, PokeType.Poison);

        /// <summary>
        /// Poisons through AddSick. The attacker from GetPOKEID_ATK is the source and pokeID, which
        /// passed IsPOKEID, is the target. The duration data comes from MakeDefaultPokeSickCont for
        /// PokeSick.Poison with the attacker's unit.
        /// </summary>
        private static void Handler_Dokubari_UseTmp(EventHandlerArgs args, uint pokeID)
        {
            if (!IsPOKEID(args, pokeID))
                return;

            // 攻撃POKEID
            uint pokeIDATK = GetPOKEID_ATK(args);
            BattleUnit attacker = HandlerCommon.GetUnitParam(args, pokeIDATK);

            var fromEvent = new AddSickDescription()
            {
                PokeID = (byte)pokeIDATK,
                TargetPokeID = (byte)pokeID,
                SickID = WazaSick.Poison,
                SickCont = HandlerCommon.GetBattleCalc(args).MakeDefaultPokeSickCont(PokeSick.Poison, attacker),
            };
            bool success = HandlerCommon.AddSick(args, in fromEvent);
            // ItemuseFlag is set only when AddSick reports success, so a refused poisoning leaves
            // the item unused.
            if (success)
                HandlerCommon.RewriteEventVar(args, EventVarLabel.ItemuseFlag, true);
        }
        #endregion

        #region TokenaiKoori
        private static (EventHandlerTable[], byte) ADD_TokenaiKoori() => (TokenaiKooriTable, (byte)TokenaiKooriTable.Length);

        private static void Handler_TokenaiKoori(EventHandlerArgs args, uint pokeID) => CommonPowerUpSpecificType(args, pokeID, PokeType.Ice);
        #endregion

        #region NoroiNoOfuda
        private static (EventHandlerTable[], byte) ADD_NoroiNoOfuda() => (NoroiNoOfudaTable, (byte)NoroiNoOfudaTable.Length);

        private static void Handler_NoroiNoOfuda(EventHandlerArgs args, uint pokeID) => CommonPowerUpSpecificType(args, pokeID, PokeType.Ghost);
        #endregion

        #region MagattaSupuun
        private static (EventHandlerTable[], byte) ADD_MagattaSupuun() => (MagattaSupuunTable, (byte)MagattaSupuunTable.Length);

        /// <summary>
        /// Psychic, shared with AyasiiOkou.
        /// </summary>
        private static void Handler_MagattaSupuun(EventHandlerArgs args, uint pokeID) => CommonPowerUpSpecificType(args, pokeID, PokeType.Psychic);
        #endregion

        #region HinotamaPlate SizukuPlate IkazutiPlate MidorinoPlate TuraranoPlate KobusinoPlate MoudokuPlate DaitinoPlate AozoraPlate HusiginoPlate TamamusiPlate GansekiPlate MononokePlate RyuunoPlate KowamotePlate KoutetsuPlate SeireiPlate
        /// <summary>
        /// Each plate ADD_ method follows the same table-and-count pattern as the other items.
        /// </summary>
        private static (EventHandlerTable[], byte) ADD_HinotamaPlate() => (HinotamaPlateTable, (byte)HinotamaPlateTable.Length);
        private static (EventHandlerTable[], byte) ADD_SizukuPlate() => (SizukuPlateTable, (byte)SizukuPlateTable.Length);
        private static (EventHandlerTable[], byte) ADD_IkazutiPlate() => (IkazutiPlateTable, (byte)IkazutiPlateTable.Length);
        private static (EventHandlerTable[], byte) ADD_MidorinoPlate() => (MidorinoPlateTable, (byte)MidorinoPlateTable.Length);
        private static (EventHandlerTable[], byte) ADD_TuraranoPlate() => (TuraranoPlateTable, (byte)TuraranoPlateTable.Length);
        private static (EventHandlerTable[], byte) ADD_KobusinoPlate() => (KobusinoPlateTable, (byte)KobusinoPlateTable.Length);
        private static (EventHandlerTable[], byte) ADD_MoudokuPlate() => (MoudokuPlateTable, (byte)MoudokuPlateTable.Length);
        private static (EventHandlerTable[], byte) ADD_DaitinoPlate() => (DaitinoPlateTable, (byte)DaitinoPlateTable.Length);
        private static (EventHandlerTable[], byte) ADD_AozoraPlate() => (AozoraPlateTable, (byte)AozoraPlateTable.Length);
        private static (EventHandlerTable[], byte) ADD_HusiginoPlate() => (HusiginoPlateTable, (byte)HusiginoPlateTable.Length);
        private static (EventHandlerTable[], byte) ADD_TamamusiPlate() => (TamamusiPlateTable, (byte)TamamusiPlateTable.Length);
        private static (EventHandlerTable[], byte) ADD_GansekiPlate() => (GansekiPlateTable, (byte)GansekiPlateTable.Length);
        private static (EventHandlerTable[], byte) ADD_MononokePlate() => (MononokePlateTable, (byte)MononokePlateTable.Length);
        private static (EventHandlerTable[], byte) ADD_RyuunoPlate() => (RyuunoPlateTable, (byte)RyuunoPlateTable.Length);
        private static (EventHandlerTable[], byte) ADD_KowamotePlate() => (KowamotePlateTable, (byte)KowamotePlateTable.Length);
        private static (EventHandlerTable[], byte) ADD_KoutetsuPlate() => (KoutetsuPlateTable, (byte)KoutetsuPlateTable.Length);
        private static (EventHandlerTable[], byte) ADD_SeireiPlate() => (SeireiPlateTable, (byte)SeireiPlateTable.Length);

        /// <summary>
        /// Fairy-type boost through the shared helper.
        /// </summary>
        private static void Handler_SeireiPlate(EventHandlerArgs args, uint pokeID) => CommonPowerUpSpecificType(args, pokeID, PokeType.Fairy);
        #endregion

        #region TumetaiIwa
        private static (EventHandlerTable[], byte) ADD_TumetaiIwa() => (TumetaiIwaTable, (byte)TumetaiIwaTable.Length);

        /// <summary>
        /// The four weather rocks each extend only their own weather, here Snow, through
        /// CommonWazaWeatherTurnUp.
        /// </summary>
        private static void Handler_TumetaiIwa(EventHandlerArgs args, uint pokeID) => CommonWazaWeatherTurnUp(args, pokeID, BattleWeather.Snow);
        #endregion

        #region SarasaraIwa
        private static (EventHandlerTable[], byte) ADD_SarasaraIwa() => (SarasaraIwaTable, (byte)SarasaraIwaTable.Length);

        private static void Handler_SarasaraIwa(EventHandlerArgs args, uint pokeID) => CommonWazaWeatherTurnUp(args, pokeID, BattleWeather.Sandstorm);
        #endregion

        #region AtuiIwa
        private static (EventHandlerTable[], byte) ADD_AtuiIwa() => (AtuiIwaTable, (byte)AtuiIwaTable.Length);

        private static void Handler_AtuiIwa(EventHandlerArgs args, uint pokeID) => CommonWazaWeatherTurnUp(args, pokeID, BattleWeather.Sunny);
        #endregion

        #region SimettaIwa
        private static (EventHandlerTable[], byte) ADD_SimettaIwa() => (SimettaIwaTable, (byte)SimettaIwaTable.Length);

        private static void Handler_SimettaIwa(EventHandlerArgs args, uint pokeID) => CommonWazaWeatherTurnUp(args, pokeID, BattleWeather.Rain);
        #endregion

        #region Siratama
        private static (EventHandlerTable[], byte) ADD_Siratama() => (SiratamaTable, (byte)SiratamaTable.Length);

        /// <summary>
        /// The boost needs three checks to pass in turn: the attacker check, IsDevNo for
        /// DevNo.Parukia, and a move type of Dragon or Water. Only then is WazaPowerRatio
        /// multiplied by the item-derived ratio; a failed check leaves it as it was.
        /// </summary>
        private static void Handler_Siratama(EventHandlerArgs args, uint pokeID)
        {
            if (!IsPOKEID_ATK(args, pokeID))
                return;

            if (!IsDevNo(args, pokeID, DevNo.Parukia))
                return;

            var type = GetWAZA_TYPE(args);
            if (type != PokeType.Dragon && type != PokeType.Water)
                return;

            var ratioFx = ItemAttackValueToRatio(args);
            HandlerCommon.MulEventVar(args, EventVarLabel.WazaPowerRatio, ratioFx);
        }
        #endregion

        #region Kongoudama
        private static (EventHandlerTable[], byte) ADD_Kongoudama() => (KongoudamaTable, (byte)KongoudamaTable.Length);

        /// <summary>
        /// Same three checks as Siratama, here with DevNo.Dhiaruga and moves of Dragon or Steel
        /// type.
        /// </summary>
        private static void Handler_Kongoudama(EventHandlerArgs args, uint pokeID)
        {
            if (!IsPOKEID_ATK(args, pokeID))
                return;

            if (!IsDevNo(args, pokeID, DevNo.Dhiaruga))
                return;

            var type = GetWAZA_TYPE(args);
            if (type != PokeType.Dragon && type != PokeType.Steel)
                return;

            var ratioFx = ItemAttackValueToRatio(args);
            HandlerCommon.MulEventVar(args, EventVarLabel.WazaPowerRatio, ratioFx);
        }
        #endregion

        #region HakkinDama
        private static (EventHandlerTable[], byte) ADD_HakkinDama() => (HakkindamaTable, (byte)HakkindamaTable.Length);

        /// <summary>
        /// Checked like Siratama, for DevNo.Girathina and moves of Dragon or Ghost type. The
        /// multiplier is a fixed Fx32 value of 1.2 rather than one read from item data, so the
        /// item's data does not change this boost.
        /// </summary>
        private static void Handler_HakkinDama(EventHandlerArgs args, uint pokeID)
        {
            if (!IsPOKEID_ATK(args, pokeID))
                return;

            if (!IsDevNo(args, pokeID, DevNo.Girathina))
                return;

            var type = GetWAZA_TYPE(args);
            if (type == PokeType.Dragon || type == PokeType.Ghost)
                HandlerCommon.MulEventVar(args, EventVarLabel.WazaPowerRatio, Fx32.FromDouble(1.2));
        }
        #endregion

        #region OokinaNekko
        private static (EventHandlerTable[], byte) ADD_OokinaNekko() => (OokinaNekkoTable, (byte)OokinaNekkoTable.Length);

        /// <summary>
        /// Multiplies EventVarLabel.Ratio, not WazaPowerRatio, by the item-derived ratio whenever
        /// the holder passes IsPOKEID_ATK. There is no type or species check.
        /// </summary>
        private static void Handler_OokinaNekko(EventHandlerArgs args, uint pokeID)
        {
            if (!IsPOKEID_ATK(args, pokeID))
                return;
            var ratioFx = ItemAttackValueToRatio(args);
            HandlerCommon.MulEventVar(args, EventVarLabel.Ratio, ratioFx);
        }
        #endregion

        #region Kemuridama
        /// <summary>
        /// Registers Kemuridama by returning its table and entry count, as the other ADD_ methods
        /// do.
        /// </summary>
        private static (EventHandlerTable[], byte) ADD_Kemuridama() => (KemuridamaTable, (byte)KemuridamaTable.Length);
        #endregion
    }
}
