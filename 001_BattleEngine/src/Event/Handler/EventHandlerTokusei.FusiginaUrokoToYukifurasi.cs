/*
 * Implements battle ability handlers that the event system calls by event ID. Each ADD_ method
 * builds a table that maps event IDs to handler methods and returns it with its entry count. Each
 * handler is called with the event arguments and the ID of the Pokémon that owns the ability. It
 * first checks that this Pokémon plays the role the effect needs, such as attacker, defender, the
 * event's subject or an ally. It then rewrites or multiplies event variables, or passes the work
 * to shared Common_ helpers. Work slots 0 and 1 inside args carry results from one handler to a
 * later step, or from one call to the next.
 */
using BattleEngine.Core.Math;
using BattleEngine.Core.Types;
using BattleEngine.Daldedor.Unit;
using BattleEngine.Section;

namespace BattleEngine.Event.Handler;

/// <summary>
/// 特性ハンドラ実装群（すてみ〜ゆきふらし）
/// </summary>
public static partial class EventHandlerTokusei
{
    // ---------------------------------------------------------
    // [TOK_ID_SUTEMI] すてみ
    // ---------------------------------------------------------
    static void Handler_Sutemi(EventHandlerArgs args, uint pokeID)
    {
        // Returns early unless IsPOKEID_ATK accepts pokeID for this event, so the power boost
        // applies only on that side of the exchange.
        if (!IsPOKEID_ATK(args, pokeID))
        {
            return;
        }

        // The move ID is stored as a generic event variable, so it is narrowed to ushort before
        // the cast to WazaNo.
        WazaNo wazaId = (WazaNo)(ushort)HandlerCommon.GetEventVar(args, EventVarLabel.WazaId);
        // The boost applies to any move whose damage reaction ratio is nonzero, plus Tobigeri and
        // Tobihizageri, which are named explicitly; a move with ratio 0 that is neither of those
        // two keeps its power.
        if ((HandlerCommon.GetBattleCalc(args).GetDamageReactionRatio(wazaId) != 0 ||
            wazaId == WazaNo.Tobigeri) ||
            wazaId == WazaNo.Tobihizageri)
        {
            // Power is multiplied into WazaPowerRatio rather than overwritten, so boosts from
            // other handlers on the same event combine with this one.
            HandlerCommon.MulEventVar(args, EventVarLabel.WazaPowerRatio, TOK_SUTEMI_POWRATIO);
        }
    }

    // ---------------------------------------------------------
    // [TOK_ID_FUSIGINAUROKO] ふしぎなうろこ
    // EventID: DefenderGuard
    // ---------------------------------------------------------
    static (EventHandlerTable[] handlers, uint priority) ADD_FusiginaUroko()
    {
        EventHandlerTable[] handlers =
        [
            new EventHandlerTable { EventId = EventID.DefenderGuard, Handler = Handler_FusiginaUroko }
        ];
        // The second tuple element, named priority, is filled with the number of table entries,
        // here 1; every ADD_ method in this file follows the same pattern.
        return (handlers, (uint)handlers.Length);
    }

    static void Handler_FusiginaUroko(EventHandlerArgs args, uint pokeID)
    {
        // Only the defender's own ability reacts; when pokeID is the attacker, the guard ratio is
        // left untouched.
        if (!IsPOKEID_DEF(args, pokeID))
        {
            return;
        }

        BattleUnit unitParam = HandlerCommon.GetUnitParam(args, pokeID);
        // The guard needs the holder to have some status condition; PokeSick.None means there is
        // nothing to trigger it.
        if (unitParam.GetPokeSick() == PokeSick.None)
        {
            return;
        }

        // The damage type is read back from the event variable and narrowed to byte before the
        // cast, matching how it is stored.
        WazaDamageType dmgType = (WazaDamageType)(byte)HandlerCommon.GetEventVar(args, EventVarLabel.DamageType);
        // Only physical damage is reduced, so special and other damage types pass through with
        // Ratio unchanged.
        if (dmgType == WazaDamageType.Physic)
        {
            HandlerCommon.MulEventVar(args, EventVarLabel.Ratio, TOK_FUSIGINAUROKO_GDRATIO);
        }
    }

    // ---------------------------------------------------------
    // [TOK_ID_SKILLLINK] スキルリンク
    // EventID: WazaHitCount
    // ---------------------------------------------------------
    static (EventHandlerTable[] handlers, uint priority) ADD_SkillLink()
    {
        EventHandlerTable[] handlers =
        [
            new EventHandlerTable { EventId = EventID.WazaHitCount, Handler = Handler_SkillLink }
        ];
        return (handlers, (uint)handlers.Length);
    }

    static void Handler_SkillLink(EventHandlerArgs args, uint pokeID)
    {
        if (IsPOKEID_ATK(args, pokeID))
        {
            // Setting WazaMultiHitMaxFixed to true for the attacker's own move lets the hit-count
            // calculation use its fixed maximum; moves by others are not affected.
            HandlerCommon.RewriteEventVar(args, (EventVarLabel)(ushort)EventVarLabel.WazaMultiHitMaxFixed, true);
        }
    }

    // ---------------------------------------------------------
    // [TOK_ID_KAIRIKIBASAMI] かいりきバサミ
    // EventID: RankeffLastCheck, RankeffFailed
    // ---------------------------------------------------------
    static (EventHandlerTable[] handlers, uint priority) ADD_KairikiBasami()
    {
        EventHandlerTable[] handlers =
        [
            new EventHandlerTable { EventId = EventID.RankeffLastCheck, Handler = Handler_KairikiBasami_Check },
            new EventHandlerTable { EventId = EventID.RankeffFailed, Handler = Handler_KairikiBasami_Guard }
        ];
        // Two entries are registered, so the returned count is 2. The RankeffLastCheck entry
        // decides whether a stat drop is blocked, and the RankeffFailed entry follows up after the
        // drop has failed.
        return (handlers, (uint)handlers.Length);
    }

    static void Handler_KairikiBasami_Check(EventHandlerArgs args, uint pokeID)
    {
        // Passes WazaRankEffect.Attack to the shared rank-down check, so only the Attack stat is
        // covered by this ability.
        Common_RankDownGuard_Check(args, pokeID, WazaRankEffect.Attack);
        return;
    }
    static void Handler_KairikiBasami_Guard(EventHandlerArgs args, uint pokeID)
    {
        // The Pokémon's own ID is passed for both ID arguments, together with 0, to the shared
        // follow-up used when a rank effect fails.
        Common_RankDownGuard_Fixed(args, pokeID, pokeID, 0);
    }

    // ---------------------------------------------------------
    // [TOK_ID_SURUDOIME] するどいめ
    // EventID: RankeffLastCheck, RankeffFailed, WazaHitRank
    // ---------------------------------------------------------
    static (EventHandlerTable[] handlers, uint priority) ADD_Surudoime()
    {
        EventHandlerTable[] handlers =
        [
            new EventHandlerTable { EventId = EventID.RankeffLastCheck, Handler = Handler_Surudoime_Check },
            new EventHandlerTable { EventId = EventID.RankeffFailed, Handler = Handler_Surudoime_Guard },
            new EventHandlerTable { EventId = EventID.WazaHitRank, Handler = Handler_Surudoime_HitRank }
        ];
        // Three entries give a count of 3. The third, WazaHitRank, is separate from the rank-drop
        // guard pair and affects this Pokémon's own accuracy checks.
        return (handlers, (uint)handlers.Length);
    }

    static void Handler_Surudoime_Check(EventHandlerArgs args, uint pokeID)
    {
        // Same rank-down check pattern as KairikiBasami, but for the Accuracy stat.
        Common_RankDownGuard_Check(args, pokeID, WazaRankEffect.Accuracy);
    }
    static void Handler_Surudoime_Guard(EventHandlerArgs args, uint pokeID)
    {
        Common_RankDownGuard_Fixed(args, pokeID, pokeID, 0);
    }
    static void Handler_Surudoime_HitRank(EventHandlerArgs args, uint pokeID)
    {
        // Only when acting as attacker does it set WazaIgnoreAccuracyRankDown, so lowered accuracy
        // is ignored for its own moves.
        if (IsPOKEID_ATK(args, pokeID))
        {
            HandlerCommon.RewriteEventVar(args, (EventVarLabel)(ushort)EventVarLabel.WazaIgnoreAccuracyRankDown, true);
        }
    }

    // ---------------------------------------------------------
    // [TOK_ID_CLEARBODY] クリアボディ
    // EventID: RankeffLastCheck, RankeffFailed
    // ---------------------------------------------------------
    static (EventHandlerTable[] handlers, uint priority) ADD_ClearBody()
    {
        EventHandlerTable[] handlers =
        [
            new EventHandlerTable { EventId = EventID.RankeffLastCheck, Handler = Handler_ClearBody_Check },
            new EventHandlerTable { EventId = EventID.RankeffFailed, Handler = Handler_ClearBody_Guard }
        ];
        return (handlers, (uint)handlers.Length);
    }

    static void Handler_ClearBody_Check(EventHandlerArgs args, uint pokeID)
    {
        // AllStats is passed instead of a single stat, so the shared check covers drops to any
        // stat.
        Common_RankDownGuard_Check(args, pokeID, WazaRankEffect.AllStats);
    }
    static void Handler_ClearBody_Guard(EventHandlerArgs args, uint pokeID)
    {
        Common_RankDownGuard_Fixed(args, pokeID, pokeID, 0);
    }

    // ---------------------------------------------------------
    // [TOK_ID_TANJUN] たんじゅん
    // EventID: RankvalueChange
    // ---------------------------------------------------------
    static (EventHandlerTable[] handlers, uint priority) ADD_Tanjun()
    {
        EventHandlerTable[] handlers =
        [
            new EventHandlerTable { EventId = EventID.RankvalueChange, Handler = Handler_Tanjun }
        ];
        return (handlers, (uint)handlers.Length);
    }

    static void Handler_Tanjun(EventHandlerArgs args, uint pokeID)
    {
        // IsPOKEID, not the attacker or defender variant, is used because rank changes concern the
        // subject of the change, whoever caused it.
        if (!IsPOKEID(args, pokeID))
        {
            return;
        }

        // When StatusType reads as 8, the handler returns and the change keeps its normal size.
        if ((byte)HandlerCommon.GetEventVar(args, EventVarLabel.StatusType) == 8)
        {
            return;
        }

        // Volume is the signed number of stages being applied; doubling it turns -1 into -2 and +2
        // into +4. No clamping happens here.
        int volume = HandlerCommon.GetEventVar(args, EventVarLabel.Volume);
        volume *= 2;
        // The doubled value is written back into the event variable so that later steps of the
        // rank change use it.
        HandlerCommon.RewriteEventVar(args, (EventVarLabel)(ushort)EventVarLabel.Volume, volume);
    }

    // ---------------------------------------------------------
    // [TOK_ID_LEAFGUARD] リーフガード
    // EventID: AddsickCheckfail, AddsickFailed, CheckInemuri
    // ---------------------------------------------------------
    static (EventHandlerTable[] handlers, uint priority) ADD_LeafGuard()
    {
        EventHandlerTable[] handlers =
        [
            new EventHandlerTable { EventId = EventID.AddsickCheckfail, Handler = Handler_LeafGuard },
            new EventHandlerTable { EventId = EventID.AddsickFailed, Handler = Handler_AddSickFailCommon },
            new EventHandlerTable { EventId = EventID.CheckInemuri, Handler = Handler_LeafGuard_InemuriCheck }
        ];
        // Three entries give a count of 3: a status block, the shared failure handler, and a
        // separate sleep check.
        return (handlers, (uint)handlers.Length);
    }

    static void Handler_LeafGuard(EventHandlerArgs args, uint pokeID)
    {
        if (!IsPOKEID_DEF(args, pokeID))
        {
            return;
        }

        // The block only works while CommonIsShineLocalWeather reports sun for this Pokémon; in
        // any other weather it returns without blocking.
        if (!CommonIsShineLocalWeather(args, pokeID))
        {
            return;
        }

        WazaSick sickId = (WazaSick)(ushort)HandlerCommon.GetEventVar(args, EventVarLabel.SickId);
        // Covers basic status conditions as defined by IsBasicSickID, plus Yawn, which is not one
        // of them and so is listed separately; any other condition is let through.
        if (!BattleCalcHelpers.IsBasicSickID(sickId) &&
            sickId != WazaSick.Yawn)
        {
            return;
        }

        // RewriteEventVar reports whether the rewrite took effect, and that result is stored in
        // work slot 0 as 1 or 0 so later steps can tell whether this ability did the blocking.
        bool rewrote = HandlerCommon.RewriteEventVar(args, (EventVarLabel)(ushort)EventVarLabel.SickFailFlag, true);
        HandlerCommon.SetWorkValue(args, 0, rewrote ? 1 : 0);
    }

    static void Handler_LeafGuard_InemuriCheck(EventHandlerArgs args, uint pokeID)
    {
        // The sleep check uses the plain IsPOKEID test and does not check the sick ID, unlike the
        // status-block handler above.
        if (!IsPOKEID(args, pokeID))
        {
            return;
        }

        // In sun the sleep attempt is marked as failed; otherwise the flag is left as it is.
        if (CommonIsShineLocalWeather(args, pokeID))
        {
            HandlerCommon.RewriteEventVar(args, (EventVarLabel)(ushort)EventVarLabel.SickFailFlag, true);
        }
    }

    // ---------------------------------------------------------
    // [TOK_ID_JUUNAN] じゅうなん / [TOK_ID_FUMIN] ふみん /
    // [TOK_ID_MAGUMANOYOROI] マグマのよろい / [TOK_ID_MENEKI] めんえき /
    // [TOK_ID_MIZUNOVEIL] みずのベール / [TOK_ID_MYPACE] マイペース /
    // [TOK_ID_DONKAN] どんかん / [TOK_ID_PASTELVEIL] パステルベール
    // ---------------------------------------------------------
    static (EventHandlerTable[] handlers, uint priority) ADD_Juunan()
    {
        // Five entries give a count of 5. The same Wake handler is registered for both
        // ChangeTokuseiAfter and MemberIn, so an existing Paralysis is cured when the ability is
        // gained and when the Pokémon enters; the ActprocEnd entry uses the Core variant of the
        // cure.
        EventHandlerTable[] handlers =
        [
            new EventHandlerTable { EventId = EventID.AddsickCheckfail, Handler = Handler_Juunan_PokeSick },
            new EventHandlerTable { EventId = EventID.AddsickFailed, Handler = Handler_AddSickFailCommon },
            new EventHandlerTable { EventId = EventID.ChangeTokuseiAfter, Handler = Handler_Juunan_Wake },
            new EventHandlerTable { EventId = EventID.MemberIn, Handler = Handler_Juunan_Wake },
            new EventHandlerTable { EventId = EventID.ActprocEnd, Handler = Handler_Juunan_ActEnd }
        ];
        return (handlers, (uint)handlers.Length);
    }

    static void Handler_Juunan_PokeSick(EventHandlerArgs args, uint pokeID)
    {
        // GuardWazaSick returns whether it blocked Paralysis, and that result is stored in work
        // slot 0 as 1 or 0, following the same pattern as the other status-block handlers.
        bool rewrote = HandlerCommon.GuardWazaSick(args, pokeID, WazaSick.Paralysis);
        HandlerCommon.SetWorkValue(args, 0, rewrote ? 1 : 0);
    }
    static void Handler_Juunan_Wake(EventHandlerArgs args, uint pokeID)
    {
        Common_TokuseiWake_CureSick(args, pokeID, WazaSick.Paralysis);
    }
    static void Handler_Juunan_ActEnd(EventHandlerArgs args, uint pokeID)
    {
        Common_TokuseiWake_CureSickCore(args, pokeID, WazaSick.Paralysis);
    }

    static (EventHandlerTable[] handlers, uint priority) ADD_Fumin()
    {
        // Six entries give a count of 6. It is the only table in this group that also registers
        // CheckInemuri, so direct sleep checks fail as well as newly added sleep.
        EventHandlerTable[] handlers =
        [
            new EventHandlerTable { EventId = EventID.AddsickCheckfail, Handler = Handler_Fumin_PokeSick },
            new EventHandlerTable { EventId = EventID.CheckInemuri, Handler = Handler_Fumin_InemuriCheck },
            new EventHandlerTable { EventId = EventID.AddsickFailed, Handler = Handler_AddSickFailCommon },
            new EventHandlerTable { EventId = EventID.ChangeTokuseiAfter, Handler = Handler_Fumin_Wake },
            new EventHandlerTable { EventId = EventID.MemberIn, Handler = Handler_Fumin_Wake },
            new EventHandlerTable { EventId = EventID.ActprocEnd, Handler = Handler_Fumin_ActEnd }
        ];
        return (handlers, (uint)handlers.Length);
    }

    static void Handler_Fumin_PokeSick(EventHandlerArgs args, uint pokeID)
    {
        // Sleep is tried first; if it is blocked, the result stored in slot 0 is read back and
        // Yawn is not tried.
        bool rewrote = HandlerCommon.GuardWazaSick(args, pokeID, WazaSick.Sleep);
        HandlerCommon.SetWorkValue(args, 0, rewrote ? 1 : 0);
        if (HandlerCommon.GetWorkValue(args, 0) != 0)
        {
            return;
        }
        // Reached only when Sleep was not blocked. The Yawn attempt then overwrites slot 0 with
        // its own result, so slot 0 ends as 1 if either condition was blocked.
        rewrote = HandlerCommon.GuardWazaSick(args, pokeID, WazaSick.Yawn);
        HandlerCommon.SetWorkValue(args, 0, rewrote ? 1 : 0);
    }
    static void Handler_Fumin_Wake(EventHandlerArgs args, uint pokeID)
    {
        Common_TokuseiWake_CureSick(args, pokeID, WazaSick.Sleep);
    }
    static void Handler_Fumin_ActEnd(EventHandlerArgs args, uint pokeID)
    {
        Common_TokuseiWake_CureSickCore(args, pokeID, WazaSick.Sleep);
    }
    static void Handler_Fumin_InemuriCheck(EventHandlerArgs args, uint pokeID)
    {
        // The event's PokeId is compared with pokeID directly. There is no weather test here,
        // unlike LeafGuard, so the sleep check always fails for the holder.
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) == (int)pokeID)
        {
            HandlerCommon.RewriteEventVar(args, (EventVarLabel)(ushort)EventVarLabel.SickFailFlag, true);
        }
    }

    static (EventHandlerTable[] handlers, uint priority) ADD_MagumaNoYoroi()
    {
        EventHandlerTable[] handlers =
        [
            new EventHandlerTable { EventId = EventID.AddsickCheckfail, Handler = Handler_MagumaNoYoroi_PokeSick },
            new EventHandlerTable { EventId = EventID.AddsickFailed, Handler = Handler_AddSickFailCommon },
            new EventHandlerTable { EventId = EventID.ChangeTokuseiAfter, Handler = Handler_MagumaNoYoroi_Wake },
            new EventHandlerTable { EventId = EventID.MemberIn, Handler = Handler_MagumaNoYoroi_Wake },
            new EventHandlerTable { EventId = EventID.ActprocEnd, Handler = Handler_MagumaNoYoroi_ActEnd }
        ];
        return (handlers, (uint)handlers.Length);
    }

    static void Handler_MagumaNoYoroi_PokeSick(EventHandlerArgs args, uint pokeID)
    {
        bool rewrote = HandlerCommon.GuardWazaSick(args, pokeID, WazaSick.Freeze);
        HandlerCommon.SetWorkValue(args, 0, rewrote ? 1 : 0);
    }
    static void Handler_MagumaNoYoroi_Wake(EventHandlerArgs args, uint pokeID)
    {
        Common_TokuseiWake_CureSick(args, pokeID, WazaSick.Freeze);
    }
    static void Handler_MagumaNoYoroi_ActEnd(EventHandlerArgs args, uint pokeID)
    {
        Common_TokuseiWake_CureSickCore(args, pokeID, WazaSick.Freeze);
    }

    static (EventHandlerTable[] handlers, uint priority) ADD_Meneki()
    {
        EventHandlerTable[] handlers =
        [
            new EventHandlerTable { EventId = EventID.AddsickCheckfail, Handler = Handler_Meneki_PokeSick },
            new EventHandlerTable { EventId = EventID.AddsickFailed, Handler = Handler_AddSickFailCommon },
            new EventHandlerTable { EventId = EventID.ChangeTokuseiAfter, Handler = Handler_Meneki_Wake },
            new EventHandlerTable { EventId = EventID.MemberIn, Handler = Handler_Meneki_Wake },
            new EventHandlerTable { EventId = EventID.ActprocEnd, Handler = Handler_Meneki_ActEnd }
        ];
        return (handlers, (uint)handlers.Length);
    }

    static void Handler_Meneki_PokeSick(EventHandlerArgs args, uint pokeID)
    {
        // Poison is the guarded condition. The Wake handler below builds its cure request directly
        // instead of calling Common_TokuseiWake_CureSick.
        bool rewrote = HandlerCommon.GuardWazaSick(args, pokeID, WazaSick.Poison);
        HandlerCommon.SetWorkValue(args, 0, rewrote ? 1 : 0);
    }
    static void Handler_Meneki_Wake(EventHandlerArgs args, uint pokeID)
    {
        // The cure request names the holder both as the source and as its only target:
        // TargetPokeCount is 1 and slot 0 holds its ID. The WazaSick value is narrowed to byte
        // before the cast to WazaSickExtended.
        CureSickDescription desc = new CureSickDescription();
        desc.PokeID = (byte)pokeID;
        desc.Sick = (WazaSickExtended)(byte)WazaSick.Poison;
        desc.TargetPokeCount = 1;
        desc.TargetPokeID[0] = (byte)pokeID;
        HandlerCommon.CureSick(args, desc);
    }
    static void Handler_Meneki_ActEnd(EventHandlerArgs args, uint pokeID)
    {
        Common_TokuseiWake_CureSickCore(args, pokeID, WazaSick.Poison);
    }

    static (EventHandlerTable[] handlers, uint priority) ADD_MizuNoBale()
    {
        EventHandlerTable[] handlers =
        [
            new EventHandlerTable { EventId = EventID.AddsickCheckfail, Handler = Handler_MizuNoBale_PokeSick },
            new EventHandlerTable { EventId = EventID.AddsickFailed, Handler = Handler_AddSickFailCommon },
            new EventHandlerTable { EventId = EventID.ChangeTokuseiAfter, Handler = Handler_MizuNoBale_Wake },
            new EventHandlerTable { EventId = EventID.MemberIn, Handler = Handler_MizuNoBale_Wake },
            new EventHandlerTable { EventId = EventID.ActprocEnd, Handler = Handler_MizuNoBale_ActEnd }
        ];
        return (handlers, (uint)handlers.Length);
    }

    static void Handler_MizuNoBale_PokeSick(EventHandlerArgs args, uint pokeID)
    {
        bool rewrote = HandlerCommon.GuardWazaSick(args, pokeID, WazaSick.Burn);
        HandlerCommon.SetWorkValue(args, 0, rewrote ? 1 : 0);
    }
    static void Handler_MizuNoBale_Wake(EventHandlerArgs args, uint pokeID)
    {
        Common_TokuseiWake_CureSick(args, pokeID, WazaSick.Burn);
    }
    static void Handler_MizuNoBale_ActEnd(EventHandlerArgs args, uint pokeID)
    {
        Common_TokuseiWake_CureSickCore(args, pokeID, WazaSick.Burn);
    }

    static (EventHandlerTable[] handlers, uint priority) ADD_MyPace()
    {
        // Six entries give a count of 6. This table has no MemberIn entry, so its wake cure runs
        // on ChangeTokuseiAfter only. It also adds a pair of rank-effect handlers through the
        // CommonIkakuNoEffect helpers.
        EventHandlerTable[] handlers =
        [
            new EventHandlerTable { EventId = EventID.AddsickCheckfail, Handler = Handler_MyPace_PokeSick },
            new EventHandlerTable { EventId = EventID.AddsickFailed, Handler = Handler_MyPace_AddSickFailed },
            new EventHandlerTable { EventId = EventID.ChangeTokuseiAfter, Handler = Handler_MyPace_Wake },
            new EventHandlerTable { EventId = EventID.ActprocEnd, Handler = Handler_MyPace_ActEnd },
            new EventHandlerTable { EventId = EventID.RankeffLastCheck, Handler = Handler_MyPace_RankEffectLastCheck },
            new EventHandlerTable { EventId = EventID.RankeffFailed, Handler = Handler_MyPace_RankEffectFailed }
        ];
        return (handlers, (uint)handlers.Length);
    }

    static void Handler_MyPace_PokeSick(EventHandlerArgs args, uint pokeID)
    {
        bool rewrote = HandlerCommon.GuardWazaSick(args, pokeID, WazaSick.Confusion);
        HandlerCommon.SetWorkValue(args, 0, rewrote ? 1 : 0);
    }
    static void Handler_MyPace_AddSickFailed(EventHandlerArgs args, uint pokeID)
    {
        // Unlike most tables in this file, AddsickFailed here goes to Common_AddSickFailed with 0
        // rather than to Handler_AddSickFailCommon.
        Common_AddSickFailed(args, pokeID, 0);
    }
    static void Handler_MyPace_Wake(EventHandlerArgs args, uint pokeID)
    {
        // Builds a single-target Confusion cure for the holder itself, laid out the same way as
        // the Meneki wake request.
        CureSickDescription desc = new CureSickDescription();
        desc.PokeID = (byte)pokeID;
        desc.Sick = (WazaSickExtended)(byte)WazaSick.Confusion;
        desc.TargetPokeCount = 1;
        desc.TargetPokeID[0] = (byte)pokeID;
        HandlerCommon.CureSick(args, desc);
    }
    static void Handler_MyPace_ActEnd(EventHandlerArgs args, uint pokeID)
    {
        Common_TokuseiWake_CureSickCore(args, pokeID, WazaSick.Confusion);
    }
    static void Handler_MyPace_RankEffectLastCheck(EventHandlerArgs args, uint pokeID)
    {
        // Passes 1 to the shared CommonIkakuNoEffect check; the Failed handler below passes the
        // same value.
        CommonIkakuNoEffect_RankEffectLastCheck(args, pokeID, 1);
    }
    static void Handler_MyPace_RankEffectFailed(EventHandlerArgs args, uint pokeID)
    {
        CommonIkakuNoEffect_RankEffectFailed(args, pokeID, 1);
    }

    static (EventHandlerTable[] handlers, uint priority) ADD_Donkan()
    {
        // Seven entries give a count of 7. It guards against two conditions, adds a
        // NoeffectCheckTokusei handler for specific moves, and, like MyPace, registers no MemberIn
        // entry.
        EventHandlerTable[] handlers =
        [
            new EventHandlerTable { EventId = EventID.AddsickCheckfail, Handler = Handler_Donkan },
            new EventHandlerTable { EventId = EventID.AddsickFailed, Handler = Handler_AddSickFailCommon },
            new EventHandlerTable { EventId = EventID.ChangeTokuseiAfter, Handler = Handler_Donkan_Wake },
            new EventHandlerTable { EventId = EventID.NoeffectCheckTokusei, Handler = Handler_Donkan_NoEffCheck },
            new EventHandlerTable { EventId = EventID.ActprocEnd, Handler = Handler_Donkan_ActEnd },
            new EventHandlerTable { EventId = EventID.RankeffLastCheck, Handler = Handler_Donkan_RankEffectLastCheck },
            new EventHandlerTable { EventId = EventID.RankeffFailed, Handler = Handler_Donkan_RankEffectFailed }
        ];
        return (handlers, (uint)handlers.Length);
    }

    static void Handler_Donkan(EventHandlerArgs args, uint pokeID)
    {
        // Infatuation is tried first; if it is blocked the handler returns, so the Taunt check
        // runs only when Infatuation was not blocked, and slot 0 ends with the result of the last
        // attempt.
        bool rewrote = HandlerCommon.GuardWazaSick(args, pokeID, WazaSick.Infatuation);
        HandlerCommon.SetWorkValue(args, 0, rewrote ? 1 : 0);
        if (rewrote)
        {
            return;
        }

        rewrote = HandlerCommon.GuardWazaSick(args, pokeID, WazaSick.Taunt);
        HandlerCommon.SetWorkValue(args, 0, rewrote ? 1 : 0);
    }
    static void Handler_Donkan_Wake(EventHandlerArgs args, uint pokeID)
    {
        // Both conditions are cured one after the other, so a holder that has both loses both on a
        // single event.
        Common_TokuseiWake_CureSick(args, pokeID, WazaSick.Infatuation);
        Common_TokuseiWake_CureSick(args, pokeID, WazaSick.Taunt);
    }
    static void Handler_Donkan_ActEnd(EventHandlerArgs args, uint pokeID)
    {
        Common_TokuseiWake_CureSickCore(args, pokeID, WazaSick.Infatuation);
        Common_TokuseiWake_CureSickCore(args, pokeID, WazaSick.Taunt);
    }
    static void Handler_Donkan_NoEffCheck(EventHandlerArgs args, uint pokeID)
    {
        // Responds only when the holder is the defender of the move being checked.
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef) != (int)pokeID)
        {
            return;
        }

        WazaNo wazaId = (WazaNo)(ushort)HandlerCommon.GetEventVar(args, EventVarLabel.WazaId);
        // Only Yuuwaku and Tyouhatu are handled here; all other moves fall through to the normal
        // effect checks.
        if (wazaId != WazaNo.Yuuwaku &&
            wazaId != WazaNo.Tyouhatu)
        {
            return;
        }

        // If the rewrite of DefnejiDisableFlag does not take effect, the handler stops before any
        // window or message is shown.
        if (!HandlerCommon.RewriteEventVar(args, (EventVarLabel)(ushort)EventVarLabel.DefnejiDisableFlag,
            true))
        {
            return;
        }

        // The ability window is opened before the message and closed after it, so the message
        // appears while the ability is announced.
        HandlerCommon.TokuseiWindow_In(args, pokeID);

        FromEventMessageDescription desc = new FromEventMessageDescription();
        desc.PokeID = (byte)pokeID;
        // The message is set up with type Set and ID 0, with the holder's ID as its only argument.
        desc.Message.Setup(BattleStringType.Set, 0);
        desc.Message.AddArg((int)pokeID);
        HandlerCommon.Message(args, desc);

        HandlerCommon.TokuseiWindow_Out(args, pokeID);
        // WazaSick_NoRoleAttack is set only after the message has been shown, and only on the path
        // where the disable flag was rewritten.
        HandlerCommon.RewriteEventVar(args, (EventVarLabel)(ushort)EventVarLabel.WazaSick_NoRoleAttack, true);
    }
    static void Handler_Donkan_RankEffectLastCheck(EventHandlerArgs args, uint pokeID)
    {
        CommonIkakuNoEffect_RankEffectLastCheck(args, pokeID, 1);
    }
    static void Handler_Donkan_RankEffectFailed(EventHandlerArgs args, uint pokeID)
    {
        CommonIkakuNoEffect_RankEffectFailed(args, pokeID, 1);
    }

    static (EventHandlerTable[] handlers, uint priority) ADD_PastelVeil()
    {
        // Five entries give a count of 5. Unlike the single-holder abilities above, its handlers
        // work on allies through IsFriendPokeID and the Common_Friend helpers.
        EventHandlerTable[] handlers =
        [
            new EventHandlerTable { EventId = EventID.AddsickCheckfail, Handler = Handler_PastelVeil_SickFail },
            new EventHandlerTable { EventId = EventID.AddsickFailed, Handler = Handler_PastelVeil_SickFailed },
            new EventHandlerTable { EventId = EventID.ChangeTokuseiAfter, Handler = Handler_PastelVeil_Wake },
            new EventHandlerTable { EventId = EventID.MemberIn, Handler = Handler_PastelVeil_Wake },
            new EventHandlerTable { EventId = EventID.ActprocEnd, Handler = Handler_PastelVeil_ActEnd }
        ];
        return (handlers, (uint)handlers.Length);
    }

    static void Handler_PastelVeil_SickFail(EventHandlerArgs args, uint pokeID)
    {
        // The defender's ID is read from the event, and the block applies only if IsFriendPokeID
        // accepts it as a friend of the holder.
        uint defPokeId = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef);
        if (!HandlerCommon.IsFriendPokeID(args, pokeID, defPokeId))
        {
            return;
        }

        WazaSick sickId = (WazaSick)(ushort)HandlerCommon.GetEventVar(args, EventVarLabel.SickId);
        // Only Poison is blocked; any other condition for an ally is left alone.
        if (sickId != WazaSick.Poison)
        {
            return;
        }

        // Slot 0 is written only when the rewrite succeeds; if the rewrite fails, slot 0 keeps
        // whatever value it already had.
        if (HandlerCommon.RewriteEventVar(args, (EventVarLabel)(ushort)EventVarLabel.SickFailFlag, true))
        {
            HandlerCommon.SetWorkValue(args, 0, 1);
        }
    }

    static void Handler_PastelVeil_SickFailed(EventHandlerArgs args, uint pokeID)
    {
        // Work slot 1 keeps the serial of the last move this handler reacted to, so a single move
        // that fails on several allies triggers the follow-up only once.
        int wazaSerial = HandlerCommon.GetEventVar(args, EventVarLabel.WazaSerial);
        // Example: move serial 7 fails on two allies. The first call runs Common_FriendSickFailed
        // and stores 7; the second call finds 7 in slot 1 and returns. A serial of 0 never
        // suppresses the follow-up.
        if (wazaSerial != 0 &&
            HandlerCommon.GetWorkValue(args, 1) == wazaSerial)
        {
            return;
        }
        Common_FriendSickFailed(args, pokeID, 0);
        // The serial is stored after the follow-up has run, so the next call with the same nonzero
        // serial returns early.
        HandlerCommon.SetWorkValue(args, 1, wazaSerial);
    }
    static void Handler_PastelVeil_Wake(EventHandlerArgs args, uint pokeID)
    {
        // The wake cure goes through the friend variant, while the ActprocEnd cure below uses the
        // single-Pokémon Core helper.
        Common_FriendCureSick(args, pokeID, WazaSick.Poison);
    }
    static void Handler_PastelVeil_ActEnd(EventHandlerArgs args, uint pokeID)
    {
        Common_TokuseiWake_CureSickCore(args, pokeID, WazaSick.Poison);
    }

    static (EventHandlerTable[] handlers, uint priority) ADD_Amefurasi()
    {
        EventHandlerTable[] handlers =
        [
            new EventHandlerTable { EventId = EventID.MemberIn, Handler = Handler_Amefurasi },
            new EventHandlerTable { EventId = EventID.ChangeTokuseiAfter, Handler = Handler_Amefurasi }
        ];
        return (handlers, (uint)handlers.Length);
    }

    static void Handler_Amefurasi(EventHandlerArgs args, uint pokeID)
    {
        // MemberIn and ChangeTokuseiAfter both reach this handler, so the PokeId comparison makes
        // sure that only the Pokémon that entered or gained the ability sets the weather.
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != (int)pokeID)
        {
            return;
        }
        // Passes Rain together with the number 285 and false to the shared weather-change helper;
        // the other weather abilities below differ only in the weather and the number they pass.
        Common_WeatherChange(args, pokeID, BattleWeather.Rain, 285, false);
    }

    static (EventHandlerTable[] handlers, uint priority) ADD_Hideri()
    {
        EventHandlerTable[] handlers =
        [
            new EventHandlerTable { EventId = EventID.MemberIn, Handler = Handler_Hideri },
            new EventHandlerTable { EventId = EventID.ChangeTokuseiAfter, Handler = Handler_Hideri }
        ];
        return (handlers, (uint)handlers.Length);
    }

    static void Handler_Hideri(EventHandlerArgs args, uint pokeID)
    {
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != (int)pokeID)
        {
            return;
        }
        // Same as Amefurasi, but with Sunny and 284.
        Common_WeatherChange(args, pokeID, BattleWeather.Sunny, 284, false);
    }

    static (EventHandlerTable[] handlers, uint priority) ADD_Sunaokosi()
    {
        EventHandlerTable[] handlers =
        [
            new EventHandlerTable { EventId = EventID.MemberIn, Handler = Handler_Sunaokosi },
            new EventHandlerTable { EventId = EventID.ChangeTokuseiAfter, Handler = Handler_Sunaokosi }
        ];
        return (handlers, (uint)handlers.Length);
    }

    static void Handler_Sunaokosi(EventHandlerArgs args, uint pokeID)
    {
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != (int)pokeID)
        {
            return;
        }
        // Sandstorm with 283. Sunahaki below passes the same arguments but is triggered
        // differently.
        Common_WeatherChange(args, pokeID, BattleWeather.Sandstorm, 283, false);
    }

    static (EventHandlerTable[] handlers, uint priority) ADD_Sunahaki()
    {
        EventHandlerTable[] handlers =
        [
            new EventHandlerTable { EventId = EventID.WazaDmgReaction, Handler = Handler_Sunahaki }
        ];
        // Registers only WazaDmgReaction, so the sandstorm starts in reaction to damage rather
        // than when the Pokémon enters or gains the ability.
        return (handlers, (uint)handlers.Length);
    }

    static void Handler_Sunahaki(EventHandlerArgs args, uint pokeID)
    {
        // The weather changes only when the holder is the defender and MigawariFlag is 0; if
        // either test fails, nothing happens.
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef) != (int)pokeID ||
            HandlerCommon.GetEventVar(args, EventVarLabel.MigawariFlag) != 0)
        {
            return;
        }
        Common_WeatherChange(args, pokeID, BattleWeather.Sandstorm, 283, false);
    }

    static (EventHandlerTable[] handlers, uint priority) ADD_Yukifurasi()
    {
        EventHandlerTable[] handlers =
        [
            new EventHandlerTable { EventId = EventID.MemberIn, Handler = Handler_Yukifurasi },
            new EventHandlerTable { EventId = EventID.ChangeTokuseiAfter, Handler = Handler_Yukifurasi }
        ];
        return (handlers, (uint)handlers.Length);
    }

    static void Handler_Yukifurasi(EventHandlerArgs args, uint pokeID)
    {
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != (int)pokeID)
        {
            return;
        }
        // Snow with 282, gated by the same PokeId check as the other entry-triggered weather
        // abilities.
        Common_WeatherChange(args, pokeID, BattleWeather.Snow, 282, false);
    }
}
