/*
 * Builds and handles battle events for several tokusei. Each ADD_ method returns an
 * EventHandlerTable array that binds event IDs to static handlers, together with a count. Each
 * handler first checks that the event involves the holder, by comparing pokeID with PokeId,
 * PokeIdAtk or PokeIdDef, and otherwise returns without effect. A handler acts in one of two ways:
 * it reads and rewrites event variables through HandlerCommon (HN), such as multiplying ratios or
 * setting flags, or it fills a description object and passes it to HN to set an item, change
 * ranks, add or cure a sickness, shift HP or show a message. Handlers share no state of their own;
 * everything passes through args.
 */
using System;

namespace BattleEngine.Event.Handler;

using BattleEngine.Core.Math;
using BattleEngine.Core.Types;
using BattleEngine.Event;
using BattleEngine.Daldedor.Party;
using BattleEngine.Daldedor.Status;
using BattleEngine.Daldedor.Unit;
using BattleEngine.Rule;
using BattleEngine.Section;

using HL = EventHandlerList;
using HN = HandlerCommon;

using static ConstantValuesEvent;
using static ConstantValues;
using static BattleEngine.Core.Types.ItemNo;

public static partial class EventHandlerTokusei
{
    /// <summary>
    /// たまひろい
    /// </summary>
    private static (EventHandlerTable[], uint) ADD_TamaHiroi()
    {
        // The tuple's second element is the handler count, which here is simply the array length;
        // ADD_Dokusyu below is the only method in this file that returns a different value.
        var HandlerTable = new EventHandlerTable[] {
            new() { EventId = EventID.TurncheckEnd, Handler = Handler_TamaHiroi }
        };
        return (HandlerTable, (uint)HandlerTable.Length);
    }
    private static void Handler_TamaHiroi(EventHandlerArgs args, uint pokeID)
    {
        // TurncheckEnd fires for each battler in turn, so only the event carrying this holder's
        // own ID continues.
        if (!(HN.GetEventVar(args, EventVarLabel.PokeId) == pokeID)) { return; }

        var bup = HN.GetUnitParam(args, pokeID);
        // ITEM_DUMMY_DATA marks an empty item slot, so nothing happens when the holder already has
        // an item.
        if (bup.GetItem() != ITEM_DUMMY_DATA) { return; }

        // HN supplies the ball to pick up and returns ITEM_DUMMY_DATA when there is none.
        var pokeBall = HN.GetTamaHiroiBall(args);
        if (pokeBall == ITEM_DUMMY_DATA) { return; }

        var desc = new FromEventSetItemDescription
        {
            UserPokeID = (byte)pokeID,
            TargetPokeID = (byte)pokeID,
            ItemID = pokeBall,
            IsDisplayTokuseiWindow = true,
        };
        // The message arguments are added in order: first the holder, then the item it picked up.
        desc.SuccessMessage.Setup(BattleStringType.Set, 0);
        desc.SuccessMessage.AddArg((int)pokeID);
        desc.SuccessMessage.AddArg(pokeBall);

        HN.SetItem(args, desc);
    }

    /// <summary>
    /// わるいてぐせ
    /// </summary>
    private static (EventHandlerTable[], uint) ADD_WaruiTeguse()
    {
        var HandlerTable = new EventHandlerTable[] {
            new() { EventId = EventID.DamageprocEndHitL5, Handler = Handler_WaruiTeguse }
        };
        return (HandlerTable, (uint)HandlerTable.Length);
    }
    private static void Handler_WaruiTeguse(EventHandlerArgs args, uint pokeID)
    {
        // Only the target of the damaging move reacts.
        if (!HN.CheckTargetPokeID(args, pokeID)) { return; }

        var atkPokeID = (uint)HN.GetEventVar(args, EventVarLabel.PokeIdAtk);
        // The swap stops early when HN reports that an item cannot be taken between these two
        // battlers.
        if (HN.CheckCantStealPoke(args, (byte)pokeID, (byte)atkPokeID)) { return; }

        // Only moves that carry the touch flag lead to a swap.
        if (HN.GetEventVar(args, EventVarLabel.WazaTouchFlag) == 0) { return; }

        var defBUP = HN.GetUnitParam(args, pokeID);
        var atkBUP = HN.GetUnitParam(args, atkPokeID);

        var atkItem = atkBUP.GetItem();
        // The holder must have no item and the attacker must have one, so the swap moves the
        // attacker's item to the holder.
        if (defBUP.GetItem() != ITEM_DUMMY_DATA || atkItem == ITEM_DUMMY_DATA) { return; }

        // The holder is the user and the attacker is the target. The attacker's item is captured
        // before the swap so the message can name it.
        var desc = new FromEventSwapItemDescription
        {
            UserPokeID = (byte)pokeID,
            TargetPokeID = (byte)atkPokeID,
            IsDisplayTokuseiWindow = true,
            IsIncRecordCount_StealItemFromWildPoke = true,
        };
        desc.SuccessMessage1.Setup(BattleStringType.Set, 0);
        desc.SuccessMessage1.AddArg((int)atkPokeID);
        desc.SuccessMessage1.AddArg(atkItem);

        HN.SwapItem(args, desc);
    }

    /// <summary>
    /// のろわれボディ
    /// </summary>
    private static (EventHandlerTable[], uint) ADD_NorowareBody()
    {
        var HandlerTable = new EventHandlerTable[] {
            new() { EventId = EventID.WazaDmgReaction, Handler = Handler_NorowareBody }
        };
        return (HandlerTable, (uint)HandlerTable.Length);
    }
    private static void Handler_NorowareBody(EventHandlerArgs args, uint pokeID)
    {
        // Stops unless the holder is the defender and no substitute took the hit. It also stops
        // when HN.CheckShowDown is true.
        if (!((HN.GetEventVar(args, EventVarLabel.PokeIdDef) == pokeID) &&
             (HN.GetEventVar(args, EventVarLabel.MigawariFlag) == 0)) ||
            HN.CheckShowDown(args))
        {
            return;
        }

        var atkPokeID = (uint)HN.GetEventVar(args, EventVarLabel.PokeIdAtk);
        var atkBUP = HN.GetUnitParam(args, atkPokeID);
        // An attacker that already has Disable is left alone.
        if (atkBUP.CheckSick(WazaSick.Disable)) { return; }

        // OrgWazaId is used rather than WazaId, so the move that gets disabled is the one the
        // attacker originally chose.
        var wazaID = (WazaNo)((ushort)HN.GetEventVar(args, EventVarLabel.OrgWazaId));
        switch (wazaID)
        {
            case WazaNo.Null:
            case WazaNo.Waruagaki:
            {
                return;
            }
            default:
            {
                // Null, Waruagaki and any move that battle calc marks as a delayed attack are
                // never disabled.
                if (HN.GetBattleCalc(args).IsDelayAttackWaza(wazaID)) { return; }
                break;
            }
        }

        // The chance roll comes after all deterministic checks, so random numbers are drawn only
        // when Disable can really be applied.
        if (!IsOccurPer(args, 30)) { return; }

        // The base length is 4 turns. It becomes 5 when the attacker has already acted this turn,
        // so that a turn already spent counts toward the total.
        byte turn = 4;
        if (atkBUP.TURNFLAG_Get(TurnFlag.ActionDone)) { ++turn; }

        // The holder is the source and the attacker is the target. SickCont packs the source ID,
        // the turn count and the disabled move ID into one parameter.
        var desc = new AddSickDescription
        {
            PokeID = (byte)pokeID,
            SickID = WazaSick.Disable,
            SickCont = SickCont.MakeTurnParam((uint)pokeID, turn, (ushort)wazaID),
            TargetPokeID = (byte)atkPokeID,
            IsDisplayTokuseiWindow = true,
        };
        HN.AddSick(args, desc);
    }

    /// <summary>
    /// くだけるよろい
    /// </summary>
    private static (EventHandlerTable[], uint) ADD_KudakeruYoroi()
    {
        var HandlerTable = new EventHandlerTable[] {
            new() { EventId = EventID.WazaDmgReaction, Handler = Handler_KudakeruYoroi }
        };
        return (HandlerTable, (uint)HandlerTable.Length);
    }
    private static void Handler_KudakeruYoroi(EventHandlerArgs args, uint pokeID)
    {
        // Only damage type 1 to the holder itself, with no substitute in the way, triggers this.
        if (!((HN.GetEventVar(args, EventVarLabel.PokeIdDef) == pokeID) &&
              ((byte)HN.GetEventVar(args, EventVarLabel.DamageType) == 1)) ||
            (HN.GetEventVar(args, EventVarLabel.MigawariFlag) != 0))
        {
            return;
        }
        var bup = HN.GetUnitParam(args, pokeID);
        // Continues if defence can still drop by 1 or speed can still rise, and the holder is
        // alive. Only one of the two changes needs to be possible.
        if (!(bup.IsRankEffectValid(ValueID.DefenceRank, -1) ||
              bup.IsRankEffectValid(ValueID.AgilityRank, 1)) ||
            bup.IsDead())
        {
            return;
        }

        // Opening the tokusei window once around both rank changes shows them under a single
        // window.
        HN.TokuseiWindow_In(args, pokeID);
        var desc1 = new FromEventRankEffectDescription
        {
            PokeID = (byte)pokeID,
            TargetPokeCount = 1,
            TargetPokeID = [(byte)pokeID],
            RankType = WazaRankEffect.Defense,
            RankVolume = -1,
            IsSpFailMessageDisplay = true
        };
        HN.RankEffect(args, desc1);
        // The second change raises speed by 2, while the first lowered defence by 1.
        var desc2 = new FromEventRankEffectDescription
        {
            PokeID = (byte)pokeID,
            TargetPokeCount = 1,
            TargetPokeID = [(byte)pokeID],
            RankType = WazaRankEffect.Speed,
            RankVolume = 2,
            IsSpFailMessageDisplay = true
        };
        HN.RankEffect(args, desc2);
        HN.TokuseiWindow_Out(args, pokeID);
    }

    /// <summary>
    /// ちからずく
    /// </summary>
    private static (EventHandlerTable[], uint) ADD_Tikarazuku()
    {
        // Five handlers work together. The first raises power; the next two mark the added
        // sickness and the target rank change as handled; the fourth does the same for the flinch
        // check; the last rewrites the hit check after damage. IsTikarazukuEffective decides which
        // moves qualify for every step except the flinch check.
        var HandlerTable = new EventHandlerTable[] {
            new() { EventId = EventID.WazaPower, Handler = Handler_Tikarazuku_WazaPow },
            new() { EventId = EventID.AddSick, Handler = Handler_Tikarazuku_CheckFail },
            new() { EventId = EventID.AddRankTarget, Handler = Handler_Tikarazuku_CheckFail },
            new() { EventId = EventID.WazaShrinkPer, Handler = Handler_Tikarazuku_ShrinkCheck },
            new() { EventId = EventID.DamageprocEndHitPrev, Handler = Handler_Tikarazuku_HitChk }
        };
        return (HandlerTable, (uint)HandlerTable.Length);
    }
    private static void Handler_Tikarazuku_WazaPow(EventHandlerArgs args, uint pokeID)
    {
        if (!(HN.GetEventVar(args, EventVarLabel.PokeIdAtk) == pokeID)) { return; }

        var wazaID = (WazaNo)((ushort)HN.GetEventVar(args, EventVarLabel.WazaId));

        if (IsTikarazukuEffective(HN.GetBattleCalc(args), wazaID))
        {
            // For a qualifying move, the power ratio is multiplied by 1.3.
            HN.MulEventVar(args, EventVarLabel.WazaPowerRatio, Fx32.FromDouble(1.3));
        }
    }
    private static void Handler_Tikarazuku_CheckFail(EventHandlerArgs args, uint pokeID)
    {
        if (!(HN.GetEventVar(args, EventVarLabel.PokeIdAtk) == pokeID)) { return; }

        var wazaID = (WazaNo)((ushort)HN.GetEventVar(args, EventVarLabel.WazaId));

        if (IsTikarazukuEffective(HN.GetBattleCalc(args), wazaID))
        {
            // For a qualifying move, SucceedFlag is set to 1 on the add-sickness and
            // add-rank-target events.
            HN.RewriteEventVar(args, EventVarLabel.SucceedFlag, 1);
        }
    }
    private static void Handler_Tikarazuku_ShrinkCheck(EventHandlerArgs args, uint pokeID)
    {
        if (!(HN.GetEventVar(args, EventVarLabel.PokeIdAtk) == pokeID)) { return; }

        // Unlike the other handlers, this one sets SucceedFlag without checking the move, whenever
        // the holder is the attacker.
        HN.RewriteEventVar(args, EventVarLabel.SucceedFlag, 1);
    }
    private static void Handler_Tikarazuku_HitChk(EventHandlerArgs args, uint pokeID)
    {
        if (!(HN.GetEventVar(args, EventVarLabel.PokeIdAtk) == pokeID)) { return; }

        var wazaID = (WazaNo)((ushort)HN.GetEventVar(args, EventVarLabel.WazaId));
        if (IsTikarazukuEffective(HN.GetBattleCalc(args), wazaID))
        {
            // For a qualifying move, HitCheck is set to 1 before the end-of-hit processing.
            HN.RewriteEventVar(args, EventVarLabel.HitCheck, 1);
        }
    }
    /// <summary>
    /// Decides whether a move counts for this tokusei, using battle table data alone. For example,
    /// a DamageEffectUser move whose rank effects are +1 and -1 returns false, because of the -1. A
    /// DamageSick move that inflicts Bind also returns false.
    /// </summary>
    private static bool IsTikarazukuEffective(IBattleTableProvider calc, WazaNo waza)
    {
        // Any move with a nonzero flinch chance qualifies, whatever its category.
        if (calc.GetShrinkPer(waza) != 0)
        {
            return true;
        }
        var category = (WazaCategory)calc.GetWazaCategory(waza);
        switch (category)
        {
            case WazaCategory.DamageEffect:
            {
                return true;
            }
            case WazaCategory.DamageSick:
            {
                // Damaging moves that add a sickness qualify unless that sickness is Bind.
                return !(calc.GetWazaSick(waza) == WazaSick.Bind);
            }
            case WazaCategory.DamageEffectUser:
            {
                // A self-affecting damaging move qualifies only if none of its rank effects is
                // negative. A move with zero rank effects qualifies.
                uint count = calc.GetRankEffectCount(waza);
                for (uint i = 0; i < count; ++i)
                {
                    if (calc.GetRankEffect(waza, i) < 0) { return false; }
                }
                return true;
            }
            default:
            {
                // In all other categories, qualification falls back to the move's own table flag.
                if (calc.IsTikarazukuEffeciveWaza(waza))
                {
                    return true;
                }
                break;
            }
        }
        return false;
    }

    /// <summary>
    /// まけんき
    /// </summary>
    private static (EventHandlerTable[], uint) ADD_Makenki()
    {
        var HandlerTable = new EventHandlerTable[] {
            new() { EventId = EventID.RankeffFixed, Handler = Handler_Makenki }
        };
        return (HandlerTable, (uint)HandlerTable.Length);
    }
    private static void Handler_Makenki(EventHandlerArgs args, uint pokeID)
    {
        // Reacts after a rank change on the holder has been fixed.
        if (!(HN.GetEventVar(args, EventVarLabel.PokeId) == pokeID)) { return; }

        var atkPokeID = (uint)HN.GetEventVar(args, EventVarLabel.PokeIdAtk);
        // A drop caused by an ally, or by the holder itself, does not trigger this, because
        // IsFriendPokeID is checked against the source ID.
        if (HN.IsFriendPokeID(args, pokeID, atkPokeID)) { return; }

        var volume = HN.GetEventVar(args, EventVarLabel.Volume);
        // Only a negative volume, meaning a drop, triggers this. Zero and rises are ignored.
        if (volume >= 0) { return; }

        var desc = new FromEventRankEffectDescription
        {
            PokeID = (byte)pokeID,
            RankType = WazaRankEffect.Attack,
            RankVolume = 2,
            TargetPokeCount = 1,
            TargetPokeID = [(byte)pokeID],
            IsDisplayTokuseiWindow = true,
            IsSpFailMessageDisplay = true
        };

        HN.RankEffect(args, desc);
    }

    /// <summary>
    /// かちき
    /// </summary>
    private static (EventHandlerTable[], uint) ADD_Katiki()
    {
        var HandlerTable = new EventHandlerTable[] {
            new() { EventId = EventID.RankeffFixed, Handler = Handler_Katiki }
        };
        return (HandlerTable, (uint)HandlerTable.Length);
    }
    private static void Handler_Katiki(EventHandlerArgs args, uint pokeID)
    {
        // Same gates as Handler_Makenki, but the reward is +2 special attack instead of +2 attack.
        if (!(HN.GetEventVar(args, EventVarLabel.PokeId) == pokeID)) { return; }

        var atkPokeID = (uint)HN.GetEventVar(args, EventVarLabel.PokeIdAtk);
        if (HN.IsFriendPokeID(args, pokeID, atkPokeID)) { return; }

        var volume = HN.GetEventVar(args, EventVarLabel.Volume);
        if (volume >= 0) { return; }

        var desc = new FromEventRankEffectDescription
        {
            PokeID = (byte)pokeID,
            RankType = WazaRankEffect.SpAttack,
            RankVolume = 2,
            TargetPokeCount = 1,
            TargetPokeID = [(byte)pokeID],
            IsDisplayTokuseiWindow = true,
            IsSpFailMessageDisplay = true
        };

        HN.RankEffect(args, desc);
    }

    /// <summary>
    /// よわき
    /// </summary>
    private static (EventHandlerTable[], uint) ADD_Yowaki()
    {
        var HandlerTable = new EventHandlerTable[] {
            new() { EventId = EventID.AttackerPower, Handler = Handler_Yowaki }
        };
        return (HandlerTable, (uint)HandlerTable.Length);
    }
    private static void Handler_Yowaki(EventHandlerArgs args, uint pokeID)
    {
        if (!(HN.GetEventVar(args, EventVarLabel.PokeIdAtk) == pokeID)) { return; }

        var bup = HN.GetUnitParam(args, pokeID);
        uint hp = bup.GetHP();
        // The threshold is the max HP quotient by 2 from battle calc. At that value or below, the
        // attack ratio is halved.
        uint max = HN.GetBattleCalc(args).QuotMaxHP_Zero(bup.GetMaxHP(), 2);

        // For example, if the quotient is 50, an HP of 50 halves the ratio and an HP of 51 does
        // not.
        if (!(hp > max))
        {
            HN.MulEventVar(args, EventVarLabel.Ratio, Fx32.FromDouble(0.5));
        }
    }

    /// <summary>
    /// マルチスケイル
    /// </summary>
    private static (EventHandlerTable[], uint) ADD_MultiScale()
    {
        var HandlerTable = new EventHandlerTable[] {
            new() { EventId = EventID.WazaDmgProc3, Handler = Handler_MultiScale }
        };
        return (HandlerTable, (uint)HandlerTable.Length);
    }
    private static void Handler_MultiScale(EventHandlerArgs args, uint pokeID)
    {
        if (!(HN.GetEventVar(args, EventVarLabel.PokeIdDef) == pokeID)) { return; }

        var bup = HN.GetUnitParam(args, pokeID);
        // Damage to the holder is halved only while its HP is full.
        if (bup.IsHPFull())
        {
            HN.MulEventVar(args, EventVarLabel.Ratio, Fx32.FromDouble(0.5));
        }
    }

    /// <summary>
    /// フレンドガード
    /// </summary>
    private static (EventHandlerTable[], uint) ADD_FriendGuard()
    {
        var HandlerTable = new EventHandlerTable[] {
            new() { EventId = EventID.WazaDmgProc3, Handler = Handler_FriendGuard }
        };
        return (HandlerTable, (uint)HandlerTable.Length);
    }
    private static void Handler_FriendGuard(EventHandlerArgs args, uint pokeID)
    {
        uint defPokeID = (uint)HN.GetEventVar(args, EventVarLabel.PokeIdDef);
        // This reacts to damage aimed at others. When the holder itself is the defender, it gets
        // no reduction.
        if (defPokeID == pokeID) { return; }
        // Damage to any ally of the holder is scaled by 0.75.
        if (HN.IsFriendPokeID(args, pokeID, defPokeID))
        {
            HN.MulEventVar(args, EventVarLabel.Ratio, Fx32.FromDouble(0.75));
        }
    }

    /// <summary>
    /// いやしのこころ
    /// </summary>
    private static (EventHandlerTable[], uint) ADD_IyasiNoKokoro()
    {
        var HandlerTable = new EventHandlerTable[] {
            new() { EventId = EventID.TurncheckBegin, Handler = Handler_IyasiNoKokoro }
        };
        return (HandlerTable, (uint)HandlerTable.Length);
    }
    private static void Handler_IyasiNoKokoro(EventHandlerArgs args, uint pokeID)
    {
        if (!(HN.GetEventVar(args, EventVarLabel.PokeId) == pokeID)) { return; }

        // Collects every battler that currently exists across the whole field around the holder's
        // position. The buffer holds up to 6 IDs, and count says how many were written.
        var pos = HN.PokeIDtoPokePos(args, pokeID);
        var area = new ExPokePos(ExPosType.All, pos);
        Span<byte> buffer = stackalloc byte[6];
        byte count = HN.ExpandExistPokeID(args, area, buffer);

        for (byte i = 0; i < count; ++i)
        {
            // The holder itself is skipped, along with anyone who is not an ally.
            if (buffer[i] == (byte)pokeID) { continue; }
            if (!HN.IsFriendPokeID(args, pokeID, buffer[i])) { continue; }

            var bup = HN.GetUnitParam(args, buffer[i]);
            // A nonzero value means the ally has some sickness. Each such ally gets its own
            // independent roll.
            if ((ushort)bup.GetPokeSick() != 0)
            {
                // On success, every sickness on that one ally is cured.
                if (IsOccurPer(args, 30))
                {
                    var desc = new CureSickDescription
                    {
                        PokeID = (byte)pokeID,
                        Sick = WazaSickExtended.AllPokeSick,
                        TargetPokeCount = 1,
                        TargetPokeID = [buffer[i]],
                        IsDisplayTokuseiWindow = true,
                    };
                    HN.CureSick(args, desc);
                }
            }
        }
    }

    /// <summary>
    /// どくぼうそう
    /// </summary>
    private static (EventHandlerTable[], uint) ADD_Dokubousou()
    {
        var HandlerTable = new EventHandlerTable[] {
            new() { EventId = EventID.WazaPower, Handler = Handler_Dokubousou }
        };
        return (HandlerTable, (uint)HandlerTable.Length);
    }
    private static void Handler_Dokubousou(EventHandlerArgs args, uint pokeID)
    {
        if (!(HN.GetEventVar(args, EventVarLabel.PokeIdAtk) == pokeID)) { return; }

        // The power ratio rises by 1.5 only while the holder is poisoned and the move has damage
        // type 1.
        var bup = HN.GetUnitParam(args, pokeID);
        //どくぼうそう
        if ((bup.CheckSick(WazaSick.Poison)) &&
             ((byte)HN.GetEventVar(args, EventVarLabel.DamageType) == 1))
        {
            HN.MulEventVar(args, EventVarLabel.WazaPowerRatio, Fx32.FromDouble(1.5));
        }
    }

    /// <summary>
    /// ねつぼうそう
    /// </summary>
    private static (EventHandlerTable[], uint) ADD_Netubousou()
    {
        var HandlerTable = new EventHandlerTable[] {
            new() { EventId = EventID.WazaPower, Handler = Handler_Netubousou }
        };
        return (HandlerTable, (uint)HandlerTable.Length);
    }
    private static void Handler_Netubousou(EventHandlerArgs args, uint pokeID)
    {
        if (!(HN.GetEventVar(args, EventVarLabel.PokeIdAtk) == pokeID)) { return; }

        // The same as Handler_Dokubousou, but it needs Burn and damage type 2.
        var bup = HN.GetUnitParam(args, pokeID);
        //ねつぼうそう
        if ((bup.CheckSick(WazaSick.Burn)) &&
             ((byte)HN.GetEventVar(args, EventVarLabel.DamageType) == 2))
        {
            HN.MulEventVar(args, EventVarLabel.WazaPowerRatio, Fx32.FromDouble(1.5));
        }
    }

    /// <summary>
    /// テレパシー
    /// </summary>
    private static (EventHandlerTable[], uint) ADD_Telepassy()
    {
        var HandlerTable = new EventHandlerTable[] {
            new() { EventId = EventID.NoeffectCheckTokusei, Handler = Handler_Telepassy }
        };
        return (HandlerTable, (uint)HandlerTable.Length);
    }
    private static void Handler_Telepassy(EventHandlerArgs args, uint pokeID)
    {
        if (!(HN.GetEventVar(args, EventVarLabel.PokeIdDef) == pokeID)) { return; }

        var atkPokeID = (uint)HN.GetEventVar(args, EventVarLabel.PokeIdAtk);
        // Only an ally's move, and not the holder's own move, is blocked.
        if (!HN.IsFriendPokeID(args, pokeID, atkPokeID) || (pokeID == atkPokeID))
        {
            return;
        }

        var wazaID = (WazaNo)((ushort)HN.GetEventVar(args, EventVarLabel.WazaId));
        // Status moves from allies are not blocked; only damaging moves are.
        if (!HN.GetBattleCalc(args).IsDamage(wazaID)) { return; }

        // The message and the type-change guard follow only if NoEffectFlag was actually
        // rewritten.
        if (!HN.RewriteEventVar(args, EventVarLabel.NoEffectFlag, 1)) { return; }

        var desc = new FromEventMessageDescription
        {
            PokeID = (byte)pokeID,
            IsDisplayTokuseiWindow = true
        };
        desc.Message.Setup(BattleStringType.Set, 0);
        desc.Message.AddArg((int)pokeID);

        HN.Message(args, desc);
        // AvoidTypeChange is set so the blocked move does not go on to change types.
        HN.RewriteEventVar(args, EventVarLabel.AvoidTypeChange, 1);
    }

    /// <summary>
    /// むらっけ
    /// </summary>
    private static (EventHandlerTable[], uint) ADD_Murakke()
    {
        var HandlerTable = new EventHandlerTable[] {
            new() { EventId = EventID.TurncheckEnd, Handler = Handler_Murakke }
        };
        return (HandlerTable, (uint)HandlerTable.Length);
    }

    /// <summary>
    /// At turn end one of the five stats rises by 2 and a different one falls by 1. The
    /// MurakkePatternMax (5 x 4) up/down pairs are drawn at once; stats already at their limit are
    /// left out of the draw, and when none can rise or fall that half is skipped.
    /// </summary>
    private static void Handler_Murakke(EventHandlerArgs args, uint pokeID)
    {
        if (!(HN.GetEventVar(args, EventVarLabel.PokeId) == pokeID)) { return; }

        var bup = HN.GetUnitParam(args, pokeID);
        var stats = new (WazaRankEffect effect, ValueID vid)[MurakkeRankMax]
        {
            (WazaRankEffect.Attack, ValueID.AttackRank),
            (WazaRankEffect.Defense, ValueID.DefenceRank),
            (WazaRankEffect.SpAttack, ValueID.SpAttackRank),
            (WazaRankEffect.SpDefense, ValueID.SpDefenceRank),
            (WazaRankEffect.Speed, ValueID.AgilityRank),
        };

        // Builds every ordered (up, down) pair of different stats. A side that cannot move is
        // stored as -1, so a draw may change only one stat.
        var patterns = new System.Collections.Generic.List<(int up, int down)>(MurakkePatternMax);
        for (int up = 0; up < MurakkeRankMax; up++)
        {
            for (int down = 0; down < MurakkeRankMax; down++)
            {
                // Skipping equal indices keeps the same stat from rising and falling in the same
                // turn.
                if (up == down) { continue; }
                bool upValid = bup.IsRankEffectValid(stats[up].vid, 2);
                bool downValid = bup.IsRankEffectValid(stats[down].vid, -1);
                // A pair is kept if either side can move. When no stat can rise, each possible
                // drop appears 4 times, once per up index, so the drops still come out uniform.
                if (upValid || downValid) { patterns.Add((upValid ? up : -1, downValid ? down : -1)); }
            }
        }
        // When no stat can rise by 2 and none can fall by 1, nothing happens and no window opens.
        if (patterns.Count == 0) { return; }

        // One random draw picks the pair. Pairs in which both stats can move are never mixed with
        // -1 entries for those same stats.
        var (upIdx, downIdx) = patterns[(int)HN.GetRand(args, (uint)patterns.Count)];
        // The window wraps both changes so they appear as a single activation.
        HN.TokuseiWindow_In(args, pokeID);
        if (upIdx >= 0) { Murakke_RankEffect(args, pokeID, stats[upIdx].effect, 2); }
        if (downIdx >= 0) { Murakke_RankEffect(args, pokeID, stats[downIdx].effect, -1); }
        HN.TokuseiWindow_Out(args, pokeID);
    }
    private static void Murakke_RankEffect(EventHandlerArgs args, uint pokeID, WazaRankEffect effect, sbyte volume)
    {
        var desc = new FromEventRankEffectDescription
        {
            PokeID = (byte)pokeID,
            TargetPokeCount = 1,
            RankType = effect,
            RankVolume = volume,
        };
        // The target is written into the existing TargetPokeID array instead of being set through
        // an initializer.
        desc.TargetPokeID[0] = (byte)pokeID;
        HN.RankEffect(args, desc);
    }

    /// <summary>
    /// ぼうじん
    /// </summary>
    private static (EventHandlerTable[], uint) ADD_Boujin()
    {
        var HandlerTable = new EventHandlerTable[] {
            new() { EventId = EventID.WeatherReaction, Handler = Handler_Boujin_CalcDamage },
            new() { EventId = EventID.NoeffectCheckTokusei, Handler = Handler_Boujin_WazaNoEffect }
        };
        return (HandlerTable, (uint)HandlerTable.Length);
    }
    private static void Handler_Boujin_CalcDamage(EventHandlerArgs args, uint pokeID)
    {
        // The weather reaction is delegated entirely to HN.Boujin_WeatherReaction.
        HN.Boujin_WeatherReaction(args, pokeID);
    }
    private static void Handler_Boujin_WazaNoEffect(EventHandlerArgs args, uint pokeID)
    {
        if (!(HN.GetEventVar(args, EventVarLabel.PokeIdDef) == pokeID)) { return; }

        // HN decides whether the move is blocked. The message and flag follow only when it is.
        if (!HN.Boujin_WazaNoEffect(args, pokeID)) { return; }

        HN.TokuseiWindow_In(args, pokeID);

        var desc = new FromEventMessageDescription
        {
            PokeID = (byte)pokeID,
        };
        desc.Message.Setup(BattleStringType.Set, 0);
        desc.Message.AddArg((int)pokeID);

        HN.Message(args, desc);
        HN.TokuseiWindow_Out(args, pokeID);

        // As in Handler_Telepassy, the flag is raised after the message so the blocked move does
        // not change types.
        HN.RewriteEventVar(args, EventVarLabel.AvoidTypeChange, 1);
    }

    /// <summary>
    /// どくしゅ
    /// </summary>
    private static (EventHandlerTable[], uint) ADD_Dokusyu()
    {
        // This priority is combined with the handler count by NumHandlersWithHandlerPri instead of
        // returning the plain array length.
        const ushort PRI_SICKMSG = 5;

        var HandlerTable = new EventHandlerTable[] {
            new() { EventId = EventID.WazaDmgReaction, Handler = Handler_Dokusyu }
        };
        return (HandlerTable, NumHandlersWithHandlerPri(PRI_SICKMSG, (ushort)HandlerTable.Length));
    }
    private static void Handler_Dokusyu(EventHandlerArgs args, uint pokeID)
    {
        // Only the attacker reacts, and only when no substitute took the hit and RinpunguardFlg is
        // clear.
        if (!((HN.GetEventVar(args, EventVarLabel.PokeIdAtk) == pokeID) &&
             (HN.GetEventVar(args, EventVarLabel.MigawariFlag) == 0)) ||
            (HN.GetEventVar(args, EventVarLabel.RinpunguardFlg) != 0))
        {
            return;
        }

        // The touch flag is checked before the roll, so moves without contact never consume a
        // random number.
        if (HN.GetEventVar(args, EventVarLabel.WazaTouchFlag) == 0) { return; }
        if (!IsOccurPer(args, 30)) { return; }

        var defPokeID = (uint)HN.GetEventVar(args, EventVarLabel.PokeIdDef);
        var bup = HN.GetUnitParam(args, defPokeID);
        // The holder poisons the defender, using the default poison duration that battle calc
        // derives from the defender's parameters.
        var desc = new AddSickDescription
        {
            PokeID = (byte)pokeID,
            TargetPokeID = (byte)defPokeID,
            SickID = WazaSick.Poison,
            SickCont = HN.GetBattleCalc(args).MakeDefaultPokeSickCont(PokeSick.Poison, bup),
            IsDisplayTokuseiWindow = true,
        };
        // The special message names the defender, the battler that gets poisoned.
        desc.SpecialMessage.Setup(BattleStringType.Set, 0);
        desc.SpecialMessage.AddArg((int)defPokeID);
        HN.AddSick(args, desc);
    }

    /// <summary>
    /// さいせいりょく
    /// </summary>
    private static (EventHandlerTable[], uint) ADD_SaiseiRyoku()
    {
        var HandlerTable = new EventHandlerTable[] {
            new() { EventId = EventID.MemberOutFixed, Handler = Handler_SaiseiRyoku },
        };
        return (HandlerTable, (uint)HandlerTable.Length);
    }
    private static void Handler_SaiseiRyoku(EventHandlerArgs args, uint pokeID)
    {
        if (!(HN.GetEventVar(args, EventVarLabel.PokeId) == pokeID)) { return; }

        var bup = HN.GetUnitParam(args, pokeID);
        // Fainted battlers and those already at full HP get no healing on the way out.
        if (bup.IsDead() || bup.IsHPFull()) { return; }

        // The heal is the battle calc quotient of the original max HP by 3.
        uint value = HN.GetBattleCalc(args).QuotMaxHP(bup.GetOriginalMaxHP(), 3);
        uint diff = (uint)(bup.GetMaxHP() - bup.GetHP());

        // The heal is capped at the HP missing. For example, a quotient of 40 with 25 HP missing
        // heals 25.
        if (value > diff) { value = diff; }

        // The heal goes to the holder with IsEffectDisable set, so the shift is applied without
        // its effect.
        var desc = new FromEventShiftHPDescription
        {
            PokeID = (byte)pokeID,
            TargetPokeID = { [0] = (byte)pokeID },
            Volume = { [0] = (int)value },
            TargetPokeCount = 1,
            IsEffectDisable = true,
        };
        HN.ShiftHP(args, desc);
    }

    /// <summary>
    /// はとむね
    /// </summary>
    private static (EventHandlerTable[], uint) ADD_Hatomune()
    {
        var HandlerTable = new EventHandlerTable[] {
            new() { EventId = EventID.RankeffLastCheck, Handler = Handler_Hatomune_Check },
            new() { EventId = EventID.RankeffFailed, Handler = Handler_Hatomune_Guard },
        };
        return (HandlerTable, (uint)HandlerTable.Length);
    }
    private static void Handler_Hatomune_Check(EventHandlerArgs args, uint pokeID)
    {
        // Defence is the stat passed to the shared check, which runs on RankeffLastCheck.
        Common_RankDownGuard_Check(args, pokeID, WazaRankEffect.Defense);
    }
    private static void Handler_Hatomune_Guard(EventHandlerArgs args, uint pokeID)
    {
        // The holder is passed as both the source and the target of the shared fixed-guard step
        // when a rank change fails.
        Common_RankDownGuard_Fixed(args, pokeID, pokeID, 0);
    }

    /// <summary>
    /// すなかき
    /// </summary>
    private static (EventHandlerTable[], uint) ADD_Sunakaki()
    {
        var HandlerTable = new EventHandlerTable[] {
            new() { EventId = EventID.CalcAgility, Handler = Handler_Sunakaki },
            new() { EventId = EventID.WeatherReaction, Handler = Handler_Sunagakure_Weather },
        };
        return (HandlerTable, (uint)HandlerTable.Length);
    }
    private static void Handler_Sunakaki(EventHandlerArgs args, uint pokeID)
    {
        if (!(HN.GetEventVar(args, EventVarLabel.PokeId) == pokeID)) { return; }

        // Speed is doubled only under a sandstorm. Any other weather leaves the ratio as it is.
        if (HN.GetWeather(args) == BattleWeather.Sandstorm)
        {
            HN.MulEventVar(args, EventVarLabel.Ratio, Fx32.FromDouble(2.0));
        }
    }

    /// <summary>
    /// ミラクルスキン
    /// </summary>
    private static (EventHandlerTable[], uint) ADD_MilacreSkin()
    {
        var HandlerTable = new EventHandlerTable[] {
            new() { EventId = EventID.WazaHitRatio, Handler = Handler_MilacreSkin }
        };
        return (HandlerTable, (uint)HandlerTable.Length);
    }
    private static void Handler_MilacreSkin(EventHandlerArgs args, uint pokeID)
    {
        if (!(HN.GetEventVar(args, EventVarLabel.PokeIdDef) == pokeID)) { return; }

        byte damageType = (byte)HN.GetEventVar(args, EventVarLabel.DamageType);
        // Only moves of damage type 0 are affected.
        if (damageType != 0) { return; }

        int hitPer = HN.GetEventVar(args, EventVarLabel.HitPer);
        // The hit chance is clamped to at most 50; lower values stay as they are.
        if (hitPer > 50) { HN.RewriteEventVar(args, EventVarLabel.HitPer, 50); }
    }

    /// <summary>
    /// アナライズ
    /// </summary>
    private static (EventHandlerTable[], uint) ADD_Analyze()
    {
        // Registers one handler on WazaPower, the same event used by the power-boosting tokusei
        // above.
        var HandlerTable = new EventHandlerTable[] {
            new() { EventId = EventID.WazaPower, Handler = Handler_Analyze }
        };
        return (HandlerTable, (uint)HandlerTable.Length);
    }
}
