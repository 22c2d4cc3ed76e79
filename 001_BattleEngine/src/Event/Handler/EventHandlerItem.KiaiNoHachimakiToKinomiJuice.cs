/*
 * Item event handlers for held items. Each ADD_ method hands back an item's handler table with its
 * length, and each Handler_ method reacts to one event by reading and rewriting the event
 * variables in EventHandlerArgs through HandlerCommon. Most handlers first return unless pokeID is
 * the event's subject, attacker or defender. Several items split their work between a check or
 * reaction handler and a later execute or use handler. The first records a flag in a work value
 * slot, and the second reads it, runs or consumes the item, and clears it. Item strength mostly
 * comes from the item's Attack parameter via CommonGetItemParam.
 */
using BattleEngine.Core.Math;
using BattleEngine.Core.Types;
using BattleEngine.Field;
using BattleEngine.Daldedor.Status;
using BattleEngine.Daldedor.Unit;
using BattleEngine.Section;

namespace BattleEngine.Event.Handler;

public static partial class EventHandlerItem
{
    // キアイノタスキ
    private static void Handler_KiaiNoTasuki_Exe(EventHandlerArgs args, uint pokeID)
    {
        // Ignores events that are not about the holder.
        if (!IsPOKEID(args, pokeID)) return;
        // Work slot 0 is the armed flag. When it is zero nothing has been queued for consumption,
        // so the item is kept.
        if (HandlerCommon.GetWorkValue(args, 0) == 0) return;
        var param = new FromEventConsumeItemDescription
        {
            UserPokeID = (byte)pokeID,
            IsConsumeMessageEnable = true
        };
        // Message arguments are the holder's ID followed by the item number from GetSubID. The
        // same order is used by every message in this file.
        param.SuccessMessage.Setup(BattleStringType.Set, 0);
        param.SuccessMessage.AddArg((int)pokeID);
        param.SuccessMessage.AddArg(HandlerCommon.GetSubID(args));
        // Consumption happens before the flag is cleared, so a failed or repeated Exe call for the
        // same state finds slot 0 at zero and does nothing.
        HandlerCommon.ConsumeItem(args, param);
        HandlerCommon.SetWorkValue(args, 0, 0);
    }
    /// <summary>
    /// The table length is narrowed to byte, so tableCount only matches the array when the table
    /// has at most 255 entries. The same holds for every ADD_ method.
    /// </summary>
    private static (EventHandlerTable[] table, byte tableCount) ADD_KiaiNoHachimaki() =>
        (KiaiNoHachimakiTable, (byte)KiaiNoHachimakiTable.Length);

    // キアイノハチマキ
    private static void Handler_KiaiNoHachimaki_Check(EventHandlerArgs args, uint pokeID)
    {
        // Only reacts when the holder is the defender of the current event.
        if (!IsPOKEID_DEF(args, pokeID)) return;

        // 代入処理
        var val = (uint)CommonGetItemParam(args, ItemParamId.Attack);
        // Starts at zero so a failed roll leaves the item unarmed.
        int heldOn = 0;
        if (IsOccurPer(args, val))
        {
            // heldOn is 1 only when the roll passes and the defender flag was actually rewritten. A
            // roll that passes but loses the rewrite leaves the item unconsumed.
            heldOn = !HandlerCommon.RewriteEventVar(args, EventVarLabel.DefFlag, 3) ? 0 : 1;
        }
        // Written on every call, so a failed roll also clears a flag left over from an earlier
        // check. Handler_KiaiNoHachimaki_Exe reads this slot.
        HandlerCommon.SetWorkValue(args, 0, heldOn);
    }

    private static void Handler_KiaiNoHachimaki_Exe(EventHandlerArgs args, uint pokeID)
    {
        // Both conditions must hold: the holder is the subject and the check handler armed slot 0.
        if (!IsPOKEID(args, pokeID) || HandlerCommon.GetWorkValue(args, 0) == 0) return;

        // Queues the item's use, which leads to Handler_KiaiNoHachimaki_UseItem. Slot 0 is then
        // reset so the push happens once per successful check.
        ItemPushRun(args, pokeID);
        HandlerCommon.SetWorkValue(args, 0, 0);
    }

    /// <summary>
    /// Use step after ItemPushRun: shows the item message, then reports success.
    /// </summary>
    private static void Handler_KiaiNoHachimaki_UseItem(EventHandlerArgs args, uint pokeID)
    {
        if (!IsPOKEID(args, pokeID)) return;

        var param = new FromEventMessageDescription { PokeID = (byte)pokeID };
        param.Message.Setup(BattleStringType.Set, 0);
        param.Message.AddArg((int)pokeID);
        param.Message.AddArg(HandlerCommon.GetSubID(args));
        HandlerCommon.Message(args, param);

        // RetFlag is set without checking the message result, so the use always counts as
        // performed once the pokeID check passes.
        HandlerCommon.RewriteEventVar(args, EventVarLabel.RetFlag, true);
    }

    // タツジンノオビ
    private static (EventHandlerTable[] table, byte tableCount) ADD_TatsujinNoObi() =>
        (TatsujinNoObiTable, (byte)TatsujinNoObiTable.Length);
    /// <summary>
    /// Boosts the attacker's damage ratio only when the move's type affinity is above
    /// TypeAffNormal.
    /// </summary>
    private static void Handler_TatsujinNoObi(EventHandlerArgs args, uint pokeID)
    {
        const byte TypeAffNormal = 7;
        if (!IsPOKEID_ATK(args, pokeID)) return;

        var ans = GetTYPEAFF(args);
        // For example, an affinity of 7 returns here with no boost, while 8 goes on to multiply
        // Ratio.
        if ((byte)ans <= TypeAffNormal) return;

        // ItemAttackValueToRatio turns the item's Attack parameter into the multiplier applied to
        // Ratio.
        var ratio = ItemAttackValueToRatio(args);
        HandlerCommon.MulEventVar(args, EventVarLabel.Ratio, ratio);
    }

    // いのちのタマ
    private static (EventHandlerTable[] table, byte tableCount) ADD_InochiNoTama() =>
        (InochiNoTamaTable, (byte)InochiNoTamaTable.Length);

    /// <summary>
    /// After the holder attacks, it damages itself by QuotMaxHP of its original max HP with divisor
    /// 10. The holder is user, target and cause of the damage.
    /// </summary>
    private static void Handler_InochiNoTama_Reaction(EventHandlerArgs args, uint pokeID)
    {
        if (!IsPOKEID_ATK(args, pokeID)) return;

        // Original max HP is used, so the recoil size does not depend on the current HP.
        var pp = HandlerCommon.GetUnitParam(args, pokeID);

        var param = new FromEventDamageDescription
        {
            PokeID = (byte)pokeID,
            TargetPokeID = (byte)pokeID,
            Damage = (ushort)BattleCalcHelpers.QuotMaxHP(pp.GetOriginalMaxHP(), 10),
            DamageCause = DamageCause.LifeOrb,
            DamageCausePokeID = (byte)pokeID
        };
        // The recoil message carries only the holder's ID, with no item argument.
        param.SuccessMessage.Setup(BattleStringType.Set, 0);
        param.SuccessMessage.AddArg((int)pokeID);
        HandlerCommon.Damage(args, param);
    }

    /// <summary>
    /// Damage-side half of the same item: raises the attacker's Ratio by the item's Attack-derived
    /// multiplier.
    /// </summary>
    private static void Handler_InochiNoTama_Damage(EventHandlerArgs args, uint pokeID)
    {
        if (!IsPOKEID_ATK(args, pokeID)) return;

        var ratio = ItemAttackValueToRatio(args);
        HandlerCommon.MulEventVar(args, EventVarLabel.Ratio, ratio);
    }

    // メトロノーム
    private static (EventHandlerTable[] table, byte tableCount) ADD_MetroNome() =>
        (MetroNomeTable, (byte)MetroNomeTable.Length);

    /// <summary>
    /// Raises Ratio for consecutive uses of the same move, capped at double.
    /// </summary>
    private static void Handler_MetroNome(EventHandlerArgs args, uint pokeID)
    {
        if (!IsPOKEID_ATK(args, pokeID)) return;

        // 遅延攻撃ワザにはメトロノームを乗せない
        var wazaNo = (WazaNo)(ushort)HandlerCommon.GetEventVar(args, EventVarLabel.WazaId);
        if (HandlerCommon.GetBattleCalc(args).IsDelayAttackWaza(wazaNo)) return;

        var pp = HandlerCommon.GetUnitParam(args, pokeID);
        // GetWazaContCounter counts repeated uses. Below 1 there is no streak, so no boost.
        var count = pp.GetWazaContCounter();
        if (count < 1) return;

        // 直前のワザと比較
        if (pp.GetPrevWazaID() != wazaNo) return;

        // コンボはアイテムパラメータで変更可能
        var item = CommonGetItemParam(args, ItemParamId.Attack);

        // 上限は200%
        int ratio_10 = 100 + ((item * count));

        // With step 20 and count 6 the sum is 220, which is clamped to 200. The multiplier
        // therefore never exceeds 2.0.
        if (ratio_10 > 200)
        {
            ratio_10 = 200;
        }

        // Converts the percent into an Fx32 multiplier, for example 160 / 100 = 1.6.
        var ratio = Fx32.Div(Fx32.FromDouble(ratio_10), Fx32.FromDouble(100));

        HandlerCommon.MulEventVar(args, EventVarLabel.Ratio, ratio);
    }

    // ねばりのかぎづめ
    private static (EventHandlerTable[] table, byte tableCount) ADD_NebariNoKagidume() =>
        (NebariNoKagidmeTable, (byte)NebariNoKagidmeTable.Length);

    /// <summary>
    /// For the attacker, rewrites the turn count of the added condition when its ID equals
    /// SickBind.
    /// </summary>
    private static void Handler_NebariNoKagidume(EventHandlerArgs args, uint pokeID)
    {
        const ushort SickBind = 8;
        if (!IsPOKEID_ATK(args, pokeID)) return;

        // 対象の状態異常以外のとき処理しない
        var sickID = HandlerCommon.GetEventVar(args, EventVarLabel.SickId);
        // Any other condition ID leaves the duration untouched.
        if ((ushort)sickID != SickBind) return;

        // 継続ターンを8に書き換える
        var sickConts = HandlerCommon.GetWorkObject<SickCont[]>(args, EventVarLabel.SickContAdrs);
        // A missing or empty work array means there is nothing to rewrite.
        if (sickConts is { Length: > 0 })
        {
            // The result of WithTurn is stored back into entry 0. Only the first entry is changed.
            sickConts[0] = sickConts[0].WithTurn(8);
        }
    }

    // カイガラノスズ
    private static (EventHandlerTable[] table, byte tableCount) ADD_KaigaraNoSuzu() =>
        (KaigaraNoSuzuTable, (byte)KaigaraNoSuzuTable.Length);
    /// <summary>
    /// Heals the attacker by a share of the damage it just dealt.
    /// </summary>
    private static void Handler_KaigaraNoSuzu(EventHandlerArgs args, uint pokeID)
    {
        if (!IsPOKEID_ATK(args, pokeID)) return;

        // 遅延攻撃のときは処理しない
        if (HandlerCommon.GetEventVar(args, EventVarLabel.DelayAttackFlag) != 0) return;

        // Zero damage heals nothing and returns before any message is built.
        var damage = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.Damage);
        if (damage == 0) return;

        // The item's Attack parameter is the divisor. For example, 50 damage with divisor 8 heals
        // 6.
        var item = CommonGetItemParam(args, ItemParamId.Attack);
        // A divisor of zero skips the division, so the full damage would be restored.
        if (item != 0)
        {
            damage /= (uint)item;
        }
        // Rounds tiny results up: 5 damage with divisor 8 gives 0, which becomes 1, so a hit
        // always heals at least 1 HP.
        if (damage == 0) damage = 1;

        var itemNo = HandlerCommon.GetSubID(args);
        var param = new RecoverHPDescription
        {
            UserPokeID = (byte)pokeID,
            TargetPokeID = (byte)pokeID,
            RecoverHP = (ushort)damage,
            ItemID = itemNo
        };
        param.SuccessMessage.Setup(BattleStringType.Set, 0);
        param.SuccessMessage.AddArg((int)pokeID);
        param.SuccessMessage.AddArg(itemNo);

        HandlerCommon.RecoverHP(args, param);
    }

    // ひかりのねんど
    private static (EventHandlerTable[] table, byte tableCount) ADD_HikariNoNendo() =>
        (HikariNoNendoTable, (byte)HikariNoNendoTable.Length);

    /// <summary>
    /// Extends the duration of three side effects set up by the holder.
    /// </summary>
    private static void Handler_HikariNoNendo(EventHandlerArgs args, uint pokeID)
    {
        if (!IsPOKEID(args, pokeID)) return;

        // ひかりのかべ・リフレクター・オーロラベール以外のときは処理しない
        switch ((BtlSideEffect)HandlerCommon.GetEventVar(args, EventVarLabel.SideEffect))
        {
            // Only these three side effects fall through to the extension below.
            case BtlSideEffect.LightScreen:
            case BtlSideEffect.Reflector:
            case BtlSideEffect.AuroraVeil:
                break;
            default:
                return;
        }

        // The item's Attack parameter, narrowed to byte, is the extra turn count.
        var itemInitVal = (byte)CommonGetItemParam(args, ItemParamId.Attack);
        var sickConts = HandlerCommon.GetWorkObject<SickCont[]>(args, EventVarLabel.SickContAdrs);
        if (sickConts is { Length: > 0 })
        {
            // WithIncrementedTurn is applied before WithParam, and each result is stored back into
            // entry 0, so both changes land on the same entry.
            sickConts[0] = sickConts[0].WithIncrementedTurn(itemInitVal);
            sickConts[0] = sickConts[0].WithParam(itemInitVal);
        }
    }

    // ぱわふるはーぶ
    private static (EventHandlerTable[] table, byte tableCount) ADD_PowefulHarb() =>
        (PowefulHarbTable, (byte)PowefulHarbTable.Length);

    /// <summary>
    /// Check step: lets the attacker skip a move's charge phase and arms consumption only when that
    /// change took hold.
    /// </summary>
    private static void Handler_PowefulHarb_CheckTameSkip(EventHandlerArgs args, uint pokeID)
    {
        // A move with this ID never gets the skip.
        const int ExcludedWazaNo = 507;
        if (!IsPOKEID_ATK(args, pokeID)) return;

        // 対象外のワザは処理しない
        if (HandlerCommon.GetEventVar(args, EventVarLabel.WazaId) == ExcludedWazaNo) return;

        // ため無視フラグ書き換え
        if (HandlerCommon.RewriteEventVar(args, EventVarLabel.SkipFlag, true))
        {
            // 書き換え成功していたら、消費処理を行う
            HandlerCommon.SetWorkValue(args, 0, 1);
        }
    }

    /// <summary>
    /// Later step: uses the item only if the check step armed work slot 0. Slot 0 is not cleared
    /// here.
    /// </summary>
    private static void Handler_PowefulHarb_FixTameSkip(EventHandlerArgs args, uint pokeID)
    {
        if (!IsPOKEID_ATK(args, pokeID)) return;

        // 消費
        if (HandlerCommon.GetWorkValue(args, 0) != 0)
        {
            ItemPushRun(args, pokeID);
        }
    }

    /// <summary>
    /// Use step: shows the message, records that an item caused the skip through TameSkipItem, and
    /// reports success through RetFlag.
    /// </summary>
    private static void Handler_PowefulHarb_Use(EventHandlerArgs args, uint pokeID)
    {
        if (!IsPOKEID(args, pokeID)) return;

        var param = new FromEventMessageDescription { PokeID = (byte)pokeID };
        param.Message.Setup(BattleStringType.Set, 0);
        param.Message.AddArg((int)pokeID);
        param.Message.AddArg(HandlerCommon.GetSubID(args));
        HandlerCommon.Message(args, param);

        // TameSkipItem is written before RetFlag. Both are set unconditionally once the pokeID
        // check passes.
        HandlerCommon.RewriteEventVar(args, EventVarLabel.TameSkipItem, true);
        HandlerCommon.RewriteEventVar(args, EventVarLabel.RetFlag, true);
    }

    // たべのこし
    private static (EventHandlerTable[] table, byte tableCount) ADD_Tabenokosi() =>
        (TabenokosiTable, (byte)TabenokosiTable.Length);

    /// <summary>
    /// Requests use of the item when the holder is below full HP.
    /// </summary>
    private static void Handler_Tabenokosi_Reaction(EventHandlerArgs args, uint pokeID)
    {
        if (!IsPOKEID(args, pokeID)) return;

        var holder = HandlerCommon.GetUnitParam(args, pokeID);
        // HP満タンなら処理しない
        if (holder.IsHPFull()) return;

        // Called before the equip request is issued.
        HandlerCommon.SetRecallEnable(args);

        // IsSkipHPFull is set on the request along with the holder's ID.
        var equipParam = new UseItemEquipDescription
        {
            UserPokeID = (byte)pokeID,
            IsSkipHPFull = true
        };

        HandlerCommon.UseItemEquip(args, equipParam);
    }

    /// <summary>
    /// Use step: repeats the full-HP check instead of relying on the reaction, then heals by
    /// QuotMaxHP of the original max HP with divisor 16.
    /// </summary>
    private static void Handler_Tabenokosi_Use(EventHandlerArgs args, uint pokeID)
    {
        if (!IsPOKEID(args, pokeID)) return;

        var holder = HandlerCommon.GetUnitParam(args, pokeID);
        // HP満タンなら処理しない
        if (holder.IsHPFull()) return;

        var itemNo = HandlerCommon.GetSubID(args);
        var param = new RecoverHPDescription
        {
            UserPokeID = (byte)pokeID,
            TargetPokeID = (byte)pokeID,
            RecoverHP = (ushort)BattleCalcHelpers.QuotMaxHP(holder.GetOriginalMaxHP(), 16),
            ItemID = itemNo
        };
        param.SuccessMessage.Setup(BattleStringType.Set, 0);
        param.SuccessMessage.AddArg((int)pokeID);
        param.SuccessMessage.AddArg(itemNo);

        // RetFlag is only set when RecoverHP reports that it healed, so a blocked heal does not
        // count as a use.
        var ret = HandlerCommon.RecoverHP(args, param);
        if (ret)
        {
            HandlerCommon.RewriteEventVar(args, EventVarLabel.RetFlag, true);
        }
    }

    // くろいヘドロ
    private static (EventHandlerTable[] table, byte tableCount) ADD_KuroiHedoro() =>
        (KuroiHedoroTable, (byte)KuroiHedoroTable.Length);

    /// <summary>
    /// Heals a holder whose type matches Poison and damages any other holder.
    /// </summary>
    private static void Handler_KuroiHedoro(EventHandlerArgs args, uint pokeID)
    {
        if (!IsPOKEID(args, pokeID)) return;
        // No effect while CheckShowDown is true.
        if (HandlerCommon.CheckShowDown(args)) return;

        var holder = HandlerCommon.GetUnitParam(args, pokeID);

        var itemNo = HandlerCommon.GetSubID(args);
        if (holder.GetPokeType().IsMatch(PokeType.Poison))
        {
            // For the heal the divisor comes from the item's Attack parameter. The damage branch
            // uses a fixed divisor of 8.
            var item = (uint)CommonGetItemParam(args, ItemParamId.Attack);
            var param = new RecoverHPDescription
            {
                UserPokeID = (byte)pokeID,
                TargetPokeID = (byte)pokeID,
                RecoverHP = (ushort)BattleCalcHelpers.QuotMaxHP(holder.GetOriginalMaxHP(), item),
                ItemID = itemNo
            };
            param.SuccessMessage.Setup(BattleStringType.Set, 0);
            param.SuccessMessage.AddArg((int)pokeID);
            param.SuccessMessage.AddArg(itemNo);
            HandlerCommon.RecoverHP(args, param);
        }
        else
        {
            // Damage also plays extra effect 4 from the holder's position with no destination
            // position.
            var dmgParam = new FromEventDamageDescription
            {
                PokeID = (byte)pokeID,
                TargetPokeID = (byte)pokeID,
                Damage = (ushort)BattleCalcHelpers.QuotMaxHP(holder.GetOriginalMaxHP(), 8),
                DamageCause = DamageCause.BlackSludge,
                DamageCausePokeID = (byte)pokeID,
                ExEffectPlayMode = EffectPlayMode.Enable,
                ExEffectNo = 4,
                ExEffectPos_From = HandlerCommon.PokeIDtoPokePos(args, pokeID),
                ExEffectPos_To = PokePosition.Null
            };
            dmgParam.SuccessMessage.Setup(BattleStringType.Set, 0);
            dmgParam.SuccessMessage.AddArg((int)pokeID);
            dmgParam.SuccessMessage.AddArg(itemNo);
            HandlerCommon.Damage(args, dmgParam);
        }
    }

    // あかいいと
    private static (EventHandlerTable[] table, byte tableCount) ADD_AkaiIto() =>
        (AkaiItoTable, (byte)AkaiItoTable.Length);

    /// <summary>
    /// When the holder is made to take the Infatuation condition, it passes Infatuation back to the
    /// attacker.
    /// </summary>
    private static void Handler_AkaiIto(EventHandlerArgs args, uint pokeID)
    {
        const int SickInfatuation = 7;
        if (!IsPOKEID_DEF(args, pokeID)) return;

        var sickID = HandlerCommon.GetEventVar(args, EventVarLabel.SickId);
        // Only the condition ID SickInfatuation triggers the reflection.
        if (sickID != SickInfatuation) return;

        var srcPokeID = GetPOKEID_ATK(args);
        // Attacker ID 0 stops the handler, so a condition with no attacker is never reflected.
        if (srcPokeID == 0) return;

        // The holder is the source, and its ID fills both slots of SickCont.MakePoke. The standard
        // message is suppressed in favour of the special one, and failure is shown.
        var param = new AddSickDescription
        {
            PokeID = (byte)pokeID,
            TargetPokeID = (byte)srcPokeID,
            SickID = WazaSick.Infatuation,
            SickCont = SickCont.MakePoke(pokeID, pokeID),
            IsFailResultDisplay = true,
            IsStandardMessageDisable = true
        };
        // The special message names the attacker first, then the item.
        param.SpecialMessage.Setup(BattleStringType.Set, 0);
        param.SpecialMessage.AddArg((int)srcPokeID);
        param.SpecialMessage.AddArg(HandlerCommon.GetSubID(args));
        HandlerCommon.AddSick(args, param);
    }

    // くっつきバリ
    private static (EventHandlerTable[] table, byte tableCount) ADD_KuttukiBari() =>
        (KuttukiBariTable, (byte)KuttukiBariTable.Length);

    /// <summary>
    /// Returns when GetMIGAWARI_FLAG is set or the holder is not the defender.
    /// </summary>
    private static void Handler_KuttukiBari_DamageReaction(EventHandlerArgs args, uint pokeID)
    {
        // 接触ワザでダメージを負った時、相手と自分のもちものを交換する
        if (!IsPOKEID_DEF(args, pokeID) || GetMIGAWARI_FLAG(args)) return;
        // A zero touch flag means the move made no contact, so nothing is swapped.
        if (HandlerCommon.GetEventVar(args, EventVarLabel.WazaTouchFlag) == 0) return;

        // The attacker's ID is read once and used for both the item check and the swap target.
        var atkPokeID = GetPOKEID_ATK(args);

        // 相手がもちものを持っていたらどうしようもないので調べておく
        var attacker = HandlerCommon.GetUnitParam(args, atkPokeID);
        // Any nonzero item on the attacker cancels the swap, so the holder keeps the item.
        if (attacker.GetItem() != 0) return;

        var param = new FromEventSwapItemDescription
        {
            UserPokeID = (byte)pokeID,
            TargetPokeID = (byte)atkPokeID
        };

        HandlerCommon.SwapItem(args, param);
    }

    /// <summary>
    /// Damages the holder by QuotMaxHP of its original max HP, with the item's Attack parameter as
    /// the divisor. It plays effect 4 from the holder's position.
    /// </summary>
    private static void Handler_KuttukiBari_TurnCheck(EventHandlerArgs args, uint pokeID)
    {
        if (!IsPOKEID(args, pokeID)) return;

        var holder = HandlerCommon.GetUnitParam(args, pokeID);

        var item = (uint)CommonGetItemParam(args, ItemParamId.Attack);
        var dmgParam = new FromEventDamageDescription
        {
            PokeID = (byte)pokeID,
            TargetPokeID = (byte)pokeID,
            Damage = (ushort)BattleCalcHelpers.QuotMaxHP(holder.GetOriginalMaxHP(), item),
            DamageCause = DamageCause.StickyBarb,
            DamageCausePokeID = (byte)pokeID,
            ExEffectPlayMode = EffectPlayMode.Enable,
            ExEffectNo = 4,
            ExEffectPos_From = HandlerCommon.PokeIDtoPokePos(args, pokeID),
            ExEffectPos_To = PokePosition.Null
        };
        dmgParam.SuccessMessage.Setup(BattleStringType.Set, 0);
        dmgParam.SuccessMessage.AddArg((int)pokeID);
        dmgParam.SuccessMessage.AddArg(HandlerCommon.GetSubID(args));
        HandlerCommon.Damage(args, dmgParam);
    }

    // パワーウエイト
    private static (EventHandlerTable[] table, byte tableCount) ADD_PowerWrist() =>
        (PowerWristTable, (byte)PowerWristTable.Length);
    /// <summary>
    /// Like the other ADD_ methods, returns this item's own table and its length as byte.
    /// </summary>
    private static (EventHandlerTable[] table, byte tableCount) ADD_PowerBelt() =>
        (PowerBeltTable, (byte)PowerBeltTable.Length);
    private static (EventHandlerTable[] table, byte tableCount) ADD_PowerLens() =>
        (PowerLensTable, (byte)PowerLensTable.Length);
    private static (EventHandlerTable[] table, byte tableCount) ADD_PowerBand() =>
        (PowerBandTable, (byte)PowerBandTable.Length);
    private static (EventHandlerTable[] table, byte tableCount) ADD_PowerAnkle() =>
        (PowerAnkleTable, (byte)PowerAnkleTable.Length);
    private static (EventHandlerTable[] table, byte tableCount) ADD_PowerWeight() =>
        (PowerWeightTable, (byte)PowerWeightTable.Length);

    /// <summary>
    /// Halves the holder's computed Ratio, for example 1.0 becomes 0.5. Ratios for other units are
    /// left unchanged.
    /// </summary>
    private static void Handler_PowerXXX_CalcAgility(EventHandlerArgs args, uint pokeID)
    {
        // 計算結果0.5倍オーバーライド
        if (IsPOKEID(args, pokeID))
        {
            HandlerCommon.MulEventVar(args, EventVarLabel.Ratio, Fx32.FromDouble(0.5));
        }
    }

    // クラボの実
    private static (EventHandlerTable[] table, byte tableCount) ADD_KuraboNomi() =>
        (KuraboNomiTable, (byte)KuraboNomiTable.Length);

    /// <summary>
    /// Every berry in this run passes the same first number to CommonSickReaction and
    /// CommonUseForSick, so its reaction and its use work on the same value.
    /// </summary>
    private static void Handler_KuraboNomi(EventHandlerArgs args, uint pokeID) =>
        CommonSickReaction(args, pokeID, 1);
    /// <summary>
    /// The second number to CommonUseForSick differs for each berry and is passed unchanged.
    /// </summary>
    private static void Handler_KuraboNomi_Use(EventHandlerArgs args, uint pokeID) =>
        CommonUseForSick(args, pokeID, 1, 149);


    // カゴのみ
    private static (EventHandlerTable[] table, byte tableCount) ADD_KagoNomi() =>
        (KagoNomiTable, (byte)KagoNomiTable.Length);
    private static void Handler_KagoNomi(EventHandlerArgs args, uint pokeID) =>
        CommonSickReaction(args, pokeID, 2);
    private static void Handler_KagoNomi_Use(EventHandlerArgs args, uint pokeID) =>
        CommonUseForSick(args, pokeID, 2, 150);

    // チーゴの実
    private static (EventHandlerTable[] table, byte tableCount) ADD_ChigoNomi() =>
        (ChigoNomiTable, (byte)ChigoNomiTable.Length);
    private static void Handler_ChigoNomi(EventHandlerArgs args, uint pokeID) =>
        CommonSickReaction(args, pokeID, 4);
    private static void Handler_ChigoNomi_Use(EventHandlerArgs args, uint pokeID) =>
        CommonUseForSick(args, pokeID, 4, 152);

    // ナナシの実
    private static (EventHandlerTable[] table, byte tableCount) ADD_NanasiNomi() =>
        (NanasiNomiTable, (byte)NanasiNomiTable.Length);
    private static void Handler_NanasiNomi(EventHandlerArgs args, uint pokeID) =>
        CommonSickReaction(args, pokeID, 3);
    private static void Handler_NanasiNomi_Use(EventHandlerArgs args, uint pokeID) =>
        CommonUseForSick(args, pokeID, 3, 153);

    // モモンの実
    private static (EventHandlerTable[] table, byte tableCount) ADD_MomonNomi() =>
        (MomonNomiTable, (byte)MomonNomiTable.Length);
    private static void Handler_MomonNomi(EventHandlerArgs args, uint pokeID) =>
        CommonSickReaction(args, pokeID, 5);
    private static void Handler_MomonNomi_Use(EventHandlerArgs args, uint pokeID) =>
        CommonUseForSick(args, pokeID, 5, 151);

    // キーの実
    private static (EventHandlerTable[] table, byte tableCount) ADD_KiiNomi() =>
        (KiiNomiTable, (byte)KiiNomiTable.Length);
    private static void Handler_KiiNomi(EventHandlerArgs args, uint pokeID) =>
        CommonSickReaction(args, pokeID, 6);
    private static void Handler_KiiNomi_Use(EventHandlerArgs args, uint pokeID) =>
        CommonUseForSick(args, pokeID, 6, 156);

    // ラムの実
    private static (EventHandlerTable[] table, byte tableCount) ADD_RamNomi() =>
        (RamNomiTable, (byte)RamNomiTable.Length);
    /// <summary>
    /// This berry uses 46 as its first number for both the reaction and the use, the same pairing
    /// as the berries above.
    /// </summary>
    private static void Handler_RamNomi(EventHandlerArgs args, uint pokeID) =>
        CommonSickReaction(args, pokeID, 46);
    private static void Handler_RamNomi_Use(EventHandlerArgs args, uint pokeID) =>
        CommonUseForSick(args, pokeID, 46, 157);

    // ヒメリの実
    private static (EventHandlerTable[] table, byte tableCount) ADD_HimeriNomi() =>
        (HimeriNomiTable, (byte)HimeriNomiTable.Length);
    /// <summary>
    /// After a move ends, uses the item only if the move just used has run out of PP.
    /// </summary>
    private static void Handler_HimeriNomi_WazaEnd(EventHandlerArgs args, uint pokeID)
    {
        if (!IsPOKEID(args, pokeID)) return;

        // PPがなくなるワザがない時は処理しない
        if (Common_Himeri_LastWazaIdx(args, pokeID) != BattleUnit.WazaSlotMax)
        {
            ItemPushRun(args, pokeID);
        }
    }

    private static void Handler_HimeriNomi_Reaction(EventHandlerArgs args, uint pokeID)
    {
        // ItemReaction is a bit set. Only the bit with value 2 enables this reaction.
        const int ItemReactionWaza = 2;
        if (!IsPOKEID(args, pokeID)) return;

        var val = HandlerCommon.GetEventVar(args, EventVarLabel.ItemReaction);
        // For example, a value of 3 includes bit 2 and proceeds, while 1 does not.
        if ((val & ItemReactionWaza) != 0)
        {
            // PPが回復できるワザがない時は処理しない
            if (Common_Himeri_EnableWazaIdx(args, pokeID) != BattleUnit.WazaSlotMax)
            {
                ItemPushRun(args, pokeID);
            }
        }
    }

    /// <summary>
    /// When the item is obtained, it runs at once if some slot is already at zero PP.
    /// </summary>
    private static void Handler_HimeriNomi_Get(EventHandlerArgs args, uint pokeID)
    {
        if (!IsPOKEID(args, pokeID)) return;

        // 持ち物が反応するとき、回復できるワザがない時は処理しない
        if (Common_Himeri_EnableWazaIdx(args, pokeID) != BattleUnit.WazaSlotMax)
        {
            ItemPushRun(args, pokeID);
        }
    }

    /// <summary>
    /// When the last move's PP has just reached zero, sets SkipFlag on the PP decrease event.
    /// </summary>
    private static void Handler_HimeriNomi_PpDec(EventHandlerArgs args, uint pokeID)
    {
        if (!IsPOKEID(args, pokeID)) return;

        // PPが減るワザが残っていないか調べて、なければ処理しない
        if (Common_Himeri_LastWazaIdx(args, pokeID) != BattleUnit.WazaSlotMax)
        {
            HandlerCommon.RewriteEventVar(args, EventVarLabel.SkipFlag, true);
        }
    }

    /// <summary>
    /// Restores 10 PP, or 20 when KinomiEffectUp is nonzero. It does not allow a slot that is only
    /// partly drained, and sets RetFlag even if no slot was found.
    /// </summary>
    private static void Handler_HimeriNomi_Use(EventHandlerArgs args, uint pokeID)
    {
        if (!IsPOKEID(args, pokeID)) return;

        var fDouble = HandlerCommon.GetEventVar(args, EventVarLabel.KinomiEffectUp) != 0;
        Handler_HimeriNomi_Common(args, pokeID, fDouble, false);
        HandlerCommon.RewriteEventVar(args, EventVarLabel.RetFlag, true);
    }

    /// <summary>
    /// Runs only when work slot 6 is nonzero, and has no pokeID check. It passes fUseTmp as true,
    /// so a slot that is only partly drained can also be restored.
    /// </summary>
    private static void Handler_HimeriNomi_UseTmp(EventHandlerArgs args, uint pokeID)
    {
        if (HandlerCommon.GetWorkValue(args, 6) == 0) return;

        var fDouble = HandlerCommon.GetEventVar(args, EventVarLabel.KinomiEffectUp) != 0;
        Handler_HimeriNomi_Common(args, pokeID, fDouble, true);
        HandlerCommon.RewriteEventVar(args, EventVarLabel.RetFlag, true);
    }

    /// <summary>
    /// Returns the slot of the move used last only when that move is still in the move set and its
    /// PP is zero. WazaSlotMax means no such slot, and every caller checks for it.
    /// </summary>
    private static uint Common_Himeri_LastWazaIdx(EventHandlerArgs args, uint pokeID)
    {
        var pp = HandlerCommon.GetUnitParam(args, pokeID);
        // The ID comes from GetPrevOrgWazaID and is looked up in the current move set. A move no
        // longer known gives WazaSlotMax.
        var waza = pp.GetPrevOrgWazaID();
        var idx = pp.WAZA_SearchIdx(waza);
        if (idx != BattleUnit.WazaSlotMax && pp.WAZA_GetPP(idx) == 0)
        {
            return idx;
        }

        return BattleUnit.WazaSlotMax;
    }

    /// <summary>
    /// Returns the first slot whose PP is zero, scanning only the slots the unit actually has.
    /// WazaSlotMax means every slot still has PP.
    /// </summary>
    private static uint Common_Himeri_EnableWazaIdx(EventHandlerArgs args, uint pokeID)
    {
        var pp = HandlerCommon.GetUnitParam(args, pokeID);
        // Scans up to WAZA_GetCount, so empty trailing slots are never examined.
        var max = pp.WAZA_GetCount();

        for (uint i = 0; i < max; i++)
        {
            var val = pp.WAZA_GetPP((byte)i);
            if (val == 0)
            {
                return i;
            }
        }

        return BattleUnit.WazaSlotMax;
    }

    /// <summary>
    /// Returns false without any message when no slot qualifies. Otherwise it restores the chosen
    /// slot and returns true.
    /// </summary>
    private static bool Handler_HimeriNomi_Common(EventHandlerArgs args, uint pokeID, bool fDouble, bool fUseTmp)
    {
        var idx = Handler_HimeriNomi_GetTargetWazaIndex(args, pokeID, fUseTmp);
        if (idx == BattleUnit.WazaSlotMax) return false;

        // The restore amount doubles from 10 to 20 when fDouble is set.
        var val = fDouble ? (byte)20 : (byte)10;
        var pp = HandlerCommon.GetUnitParam(args, pokeID);
        var itemNo = HandlerCommon.GetSubID(args);

        // IsSurfacePP is set on the request for the chosen slot.
        var param = new FromEventRecoverPPDescription
        {
            PokeID = (byte)pokeID,
            Volume = val,
            WazaIdx = idx,
            IsSurfacePP = true
        };
        param.SuccessMessage.Setup(BattleStringType.Set, 0);
        param.SuccessMessage.AddArg((int)pokeID);
        param.SuccessMessage.AddArg(itemNo);
        // The third message argument is the ID of the restored move, read from the chosen slot.
        param.SuccessMessage.AddArg((ushort)pp.WAZA_GetID(idx));

        HandlerCommon.RecoverPP(args, param);
        return true;
    }

    /// <summary>
    /// Picks the slot to restore in this order: the last move if it ran dry, then any slot at zero
    /// PP, then (only when fUseTmp is set) the first slot whose PP is below its maximum. Returns
    /// WazaSlotMax when nothing qualifies.
    /// </summary>
    private static byte Handler_HimeriNomi_GetTargetWazaIndex(EventHandlerArgs args, uint pokeID, bool fUseTmp)
    {
        // ラストワザ優先
        var idx = (byte)Common_Himeri_LastWazaIdx(args, pokeID);
        if (idx != BattleUnit.WazaSlotMax) return idx;

        // PPが0のワザ
        idx = (byte)Common_Himeri_EnableWazaIdx(args, pokeID);
        if (idx != BattleUnit.WazaSlotMax) return idx;

        // Without fUseTmp, a move that is only partly drained is never chosen.
        if (!fUseTmp) return BattleUnit.WazaSlotMax;

        // PPが減っているワザ
        var pp = HandlerCommon.GetUnitParam(args, pokeID);
        var max = pp.WAZA_GetCount();
        for (uint i = 0; i < max; i++)
        {
            // A nonzero WAZA_GetPPShort marks missing PP. For example, a move at 30 of 35 PP, with
            // no slot at zero, is picked here.
            if (pp.WAZA_GetPPShort((byte)i) != 0)
            {
                return (byte)i;
            }
        }

        return BattleUnit.WazaSlotMax;
    }

    // オレンのみ
    private static (EventHandlerTable[] table, byte tableCount) ADD_OrenNomi() =>
        (OrenNomiTable, (byte)OrenNomiTable.Length);

    /// <summary>
    /// Does nothing while the holder has HealBlock. Otherwise it passes reaction type 2 to
    /// CommonDamageReact.
    /// </summary>
    private static void Handler_OrenNomi_Reaction(EventHandlerArgs args, uint pokeID)
    {
        const byte ReactionType_OrenNomi = 2;
        var pp = HandlerCommon.GetUnitParam(args, pokeID);
        if (!pp.CheckSick(WazaSick.HealBlock))
        {
            // This damage-reaction path passes true, while Handler_OrenNomi_MemberIn passes false
            // for the same reaction type.
            CommonDamageReact(args, pokeID, ReactionType_OrenNomi, true);
        }
    }

    /// <summary>
    /// Same check as the damage reaction, run when the holder enters the field.
    /// </summary>
    private static void Handler_OrenNomi_MemberIn(EventHandlerArgs args, uint pokeID)
    {
        const byte ReactionType_OrenNomi = 2;
        var pp = HandlerCommon.GetUnitParam(args, pokeID);
        if (!pp.CheckSick(WazaSick.HealBlock))
        {
            CommonDamageReact(args, pokeID, ReactionType_OrenNomi, false);
        }
    }

    private static void Handler_OrenNomi_Use(EventHandlerArgs args, uint pokeID)
    {
        if (!IsPOKEID(args, pokeID)) return;

        var fDouble = HandlerCommon.GetEventVar(args, EventVarLabel.KinomiEffectUp) != 0;
        Handler_Common_OrenUse(args, pokeID, fDouble);
    }

    /// <summary>
    /// Heals a fixed amount from the item's Attack parameter instead of a share of max HP.
    /// </summary>
    private static void Handler_Common_OrenUse(EventHandlerArgs args, uint pokeID, bool fDouble)
    {
        var val = (ushort)CommonGetItemParam(args, ItemParamId.Attack);

        // For example, a parameter of 10 becomes 20 when fDouble is set.
        if (fDouble) val *= 2;

        var itemNo = HandlerCommon.GetSubID(args);
        var param = new RecoverHPDescription
        {
            UserPokeID = (byte)pokeID,
            TargetPokeID = (byte)pokeID,
            RecoverHP = val,
            ItemID = itemNo
        };
        param.SuccessMessage.Setup(BattleStringType.Set, 0);
        param.SuccessMessage.AddArg((int)pokeID);
        param.SuccessMessage.AddArg(itemNo);

        // RetFlag is only set when RecoverHP reports success, so a failed heal does not count as a
        // use.
        var ret = HandlerCommon.RecoverHP(args, param);
        if (ret)
        {
            HandlerCommon.RewriteEventVar(args, EventVarLabel.RetFlag, true);
        }
    }

    // きのみジュース
    private static (EventHandlerTable[] table, byte tableCount) ADD_KinomiJuice() =>
        (KinomiJuiceTable, (byte)KinomiJuiceTable.Length);
}
