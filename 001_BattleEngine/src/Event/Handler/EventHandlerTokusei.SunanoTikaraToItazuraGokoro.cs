/*
 * Defines the event handlers behind a group of Tokusei entries in the battle event system. Each
 * ADD_ method builds an EventHandlerTable array that pairs EventIDs with static handlers, and
 * returns it together with its length. Each handler receives the event args and the ID of the
 * Pokémon that owns the Tokusei. Most handlers first compare an event variable such as PokeIdAtk,
 * PokeIdDef or PokeId against that ID, then read event variables and trigger effects by filling a
 * description object and passing it to HandlerCommon. Bibiri and ItazuraGokoro carry a flag
 * between events in work slot 0, so they depend on their events firing in a fixed order.
 */
using System;
using BattleEngine.Core.Math;
using BattleEngine.Core.Types;
using BattleEngine.Daldedor.Unit;
using BattleEngine.Field;
using BattleEngine.Rule;
using BattleEngine.Section;

namespace BattleEngine.Event.Handler;

public static partial class EventHandlerTokusei
{
    /// <summary>
    /// Boosts move power by 1.3 when the owner is the attacker and moves last in turn order;
    /// delayed attacks are excluded.
    /// </summary>
    private static void Handler_Analyze(EventHandlerArgs args, uint pokeID)
    {
        // Only reacts to the owner's own attacks; the handler is invoked for every Pokémon's power
        // calculation.
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID)
        {
            return;
        }
        // WazaId is stored as an int event variable, so it is narrowed to ushort before becoming a
        // WazaNo.
        WazaNo wazaNo = (WazaNo)(ushort)HandlerCommon.GetEventVar(args, EventVarLabel.WazaId);
        // Delayed attacks are skipped before the turn-order check, so they never get the 1.3 boost
        // even when the owner acts last.
        if (HandlerCommon.GetBattleCalc(args).IsDelayAttackWaza(wazaNo))
        {
            return;
        }
        if (HandlerCommon.CheckPokeOrderLast(args, pokeID))
        {
            // MulEventVar multiplies the running WazaPowerRatio rather than replacing it, so this
            // boost stacks with other power modifiers; a ratio of 1.0 becomes 1.3.
            HandlerCommon.MulEventVar(args, EventVarLabel.WazaPowerRatio, Fx32.FromDouble(1.3));
        }
    }

    /// <summary>
    /// Registers a power-boost handler together with the shared Sunagakure weather handler on
    /// WeatherReaction; the table length is returned as the size.
    /// </summary>
    private static (EventHandlerTable[] table, uint size) ADD_SunanoTikara()
    {
        EventHandlerTable[] table = new EventHandlerTable[]
        {
            new EventHandlerTable { EventId = EventID.WazaPower, Handler = Handler_SunanoTikara },
            new EventHandlerTable { EventId = EventID.WeatherReaction, Handler = Handler_Sunagakure_Weather },
        };
        return (table, (uint)table.Length);
    }

    /// <summary>
    /// Applies a 1.3 power multiplier to the owner's Ground, Rock and Steel moves, but only while
    /// the weather is Sandstorm.
    /// </summary>
    private static void Handler_SunanoTikara(EventHandlerArgs args, uint pokeID)
    {
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID)
        {
            return;
        }
        if (HandlerCommon.GetWeather(args) != BattleWeather.Sandstorm)
        {
            return;
        }
        // The move type is checked only after both the attacker and weather checks pass; any other
        // type leaves the ratio untouched.
        PokeType type = HandlerCommon.GetEventVar_WAZA_TYPE(args);
        if (type is PokeType.Ground or PokeType.Rock or PokeType.Steel)
        {
            HandlerCommon.MulEventVar(args, EventVarLabel.WazaPowerRatio, Fx32.FromDouble(1.3));
        }
    }

    /// <summary>
    /// One handler covers the end-of-turn form check, and a second one is bound to both
    /// TokuseiDisable and ChangeTokuseiBefore to force the action form.
    /// </summary>
    private static (EventHandlerTable[] table, uint size) ADD_DarumaMode()
    {
        EventHandlerTable[] table = new EventHandlerTable[]
        {
            new EventHandlerTable { EventId = EventID.TurncheckDone, Handler = Handler_DarumaMode },
            new EventHandlerTable { EventId = EventID.TokuseiDisable, Handler = Handler_DarumaMode_IekiFixed },
            new EventHandlerTable { EventId = EventID.ChangeTokuseiBefore, Handler = Handler_DarumaMode_IekiFixed },
        };
        return (table, (uint)table.Length);
    }

    /// <summary>
    /// Runs at the end of each turn and picks a Hihidaruma form from current HP. No PokeId filter
    /// is applied here; the unit is fetched straight from pokeID.
    /// </summary>
    private static void Handler_DarumaMode(EventHandlerArgs args, uint pokeID)
    {
        BattleUnit pokeUnit = HandlerCommon.GetUnitParam(args, pokeID);
        // Units that are not Hihidaruma, and units for which HENSIN_Check is true, are left alone
        // so their form is never rewritten.
        if (!pokeUnit.IsDaldedor(DevNo.Hihidaruma) || pokeUnit.HENSIN_Check())
        {
            return;
        }
        uint hp = pokeUnit.GetHP();
        // The boundary is half of max HP as computed by QuotMaxHP_Zero. If it comes back as 50, HP
        // 50 selects the meditation form and HP 51 selects the action form.
        uint boundary = HandlerCommon.GetBattleCalc(args).QuotMaxHP_Zero(pokeUnit.GetMaxHP(), 2);
        bool bActionMode = hp <= boundary;
        // Despite the variable's name, a true bActionMode (HP at or below the boundary) selects
        // the meditation form, and false selects the action form.
        FormNo nextFormNo = bActionMode ? DarumaMode_GetMeditationFormNo(pokeUnit) : DarumaMode_GetActionFormNo(pokeUnit);
        // If the unit is already in the chosen form, the handler returns early, so FormChange is
        // only called when the form actually changes.
        if (pokeUnit.IsDaldedor(DevNo.Hihidaruma, nextFormNo))
        {
            return;
        }
        ushort messageId = bActionMode ? (ushort)0 : (ushort)0;
        FromEventFormChangeDescription formChangeDesc = new FromEventFormChangeDescription
        {
            PokeID = (byte)pokeID,
            FormNo = nextFormNo,
            IsDisplayTokuseiWindow = true,
        };
        formChangeDesc.SuccessMessage.Setup(BattleStringType.Std, messageId);
        HandlerCommon.FormChange(args, formChangeDesc);
    }

    /// <summary>
    /// Returns the owner to its action form when its Tokusei is disabled or about to be changed, so
    /// it is not left in the alternate form.
    /// </summary>
    private static void Handler_DarumaMode_IekiFixed(EventHandlerArgs args, uint pokeID)
    {
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != pokeID)
        {
            return;
        }
        BattleUnit pokeUnit = HandlerCommon.GetUnitParam(args, pokeID);
        if (!pokeUnit.IsDaldedor(DevNo.Hihidaruma) || pokeUnit.HENSIN_Check())
        {
            return;
        }
        // Unlike the turn-end path, this description leaves IsDisplayTokuseiWindow at its default
        // and does not check whether the form already matches.
        FromEventFormChangeDescription formChangeDesc = new FromEventFormChangeDescription
        {
            PokeID = (byte)pokeID,
            FormNo = DarumaMode_GetActionFormNo(pokeUnit),
        };
        formChangeDesc.SuccessMessage.Setup(BattleStringType.Std, 0);
        HandlerCommon.FormChange(args, formChangeDesc);
    }

    /// <summary>
    /// Looks up the unit's current form in HihidarumaFormTable, matching either column, and returns
    /// the action-mode form of that pair. With no matching entry it returns FormNo.None.
    /// </summary>
    private static FormNo DarumaMode_GetActionFormNo(BattleUnit unit)
    {
        FormNo formNo = unit.GetFormNo();
        // The first pair whose action or meditation form matches wins, so each form number should
        // appear in only one pair.
        foreach ((FormNo actionMode, FormNo meditationMode) in HihidarumaFormTable)
        {
            if (formNo == actionMode || formNo == meditationMode)
            {
                return actionMode;
            }
        }
        return FormNo.None;
    }

    /// <summary>
    /// Mirror of DarumaMode_GetActionFormNo that returns the meditation column of the matching
    /// pair, with FormNo.SheimiSky as the no-match result.
    /// </summary>
    private static FormNo DarumaMode_GetMeditationFormNo(BattleUnit unit)
    {
        FormNo formNo = unit.GetFormNo();
        foreach ((FormNo actionMode, FormNo meditationMode) in HihidarumaFormTable)
        {
            if (formNo == actionMode || formNo == meditationMode)
            {
                return meditationMode;
            }
        }
        return FormNo.SheimiSky;
    }

    private static (EventHandlerTable[] table, uint size) ADD_HaraPekoSwitch()
    {
        EventHandlerTable[] table = new EventHandlerTable[]
        {
            new EventHandlerTable { EventId = EventID.TurncheckDone, Handler = Handler_HaraPekoSwitch },
        };
        return (table, (uint)table.Length);
    }

    /// <summary>
    /// Runs at the end of each turn and toggles Morupeko between two forms.
    /// </summary>
    private static void Handler_HaraPekoSwitch(EventHandlerArgs args, uint pokeID)
    {
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != pokeID)
        {
            return;
        }
        BattleUnit pokeUnit = HandlerCommon.GetUnitParam(args, pokeID);
        // Non-Morupeko units, and units for which HENSIN_Check is true, are skipped.
        if (!pokeUnit.IsDaldedor(DevNo.Morupeko) || pokeUnit.HENSIN_Check())
        {
            return;
        }
        // The target is chosen only by whether the unit is currently FormNo.MorupekoStandard; any
        // other current form maps to FormNo.None.
        FormNo formNo = pokeUnit.IsDaldedor(DevNo.Morupeko, FormNo.MorupekoStandard)
            ? FormNo.SheimiSky
            : FormNo.None;
        // No success message and no Tokusei window are set, so this form change uses the
        // description's defaults.
        FromEventFormChangeDescription formChangeDesc = new FromEventFormChangeDescription
        {
            PokeID = (byte)pokeID,
            FormNo = formNo,
        };
        HandlerCommon.FormChange(args, formChangeDesc);
    }

    /// <summary>
    /// The three handlers bracket a move sequence: attach at start, detach at end, and mark
    /// substitute bypass in between.
    /// </summary>
    private static (EventHandlerTable[] table, uint size) ADD_Surinuke()
    {
        EventHandlerTable[] table = new EventHandlerTable[]
        {
            new EventHandlerTable { EventId = EventID.WazaseqStart, Handler = Handler_Surinuke_Start },
            new EventHandlerTable { EventId = EventID.WazaseqEnd, Handler = Handler_Surinuke_End },
            new EventHandlerTable { EventId = EventID.MigawariThrew, Handler = Handler_Surinuke_MigawariThrew },
        };
        return (table, (uint)table.Length);
    }

    /// <summary>
    /// Attaches the Surinuke skip-check handler when the owner starts a move. It stays attached
    /// until Handler_Surinuke_End detaches it.
    /// </summary>
    private static void Handler_Surinuke_Start(EventHandlerArgs args, uint pokeID)
    {
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID)
        {
            return;
        }
        HandlerCommon.AttachSkipCheckHandler(args, SkipCheckHandlerID.Surinuke);
    }

    /// <summary>
    /// Detaches the skip-check handler at the end of the move sequence. Without this, the skip
    /// logic would stay in effect past the owner's move.
    /// </summary>
    private static void Handler_Surinuke_End(EventHandlerArgs args, uint pokeID)
    {
        // The end event is filtered by PokeId while the start event uses PokeIdAtk, so both must
        // carry the owner's ID for attach and detach to pair up.
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != pokeID)
        {
            return;
        }
        HandlerCommon.DetachSkipCheckHandler(args);
    }

    /// <summary>
    /// When the owner's move meets a substitute, GenFlag is rewritten to 1 during the MigawariThrew
    /// event.
    /// </summary>
    private static void Handler_Surinuke_MigawariThrew(EventHandlerArgs args, uint pokeID)
    {
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID)
        {
            return;
        }
        HandlerCommon.RewriteEventVar(args, EventVarLabel.GenFlag, 1);
    }

    private static (EventHandlerTable[] table, uint size) ADD_BarrierFree()
    {
        EventHandlerTable[] table = new EventHandlerTable[]
        {
            new EventHandlerTable { EventId = EventID.MemberIn, Handler = Handler_BarrierFree },
            new EventHandlerTable { EventId = EventID.ChangeTokuseiAfter, Handler = Handler_BarrierFree },
        };
        return (table, (uint)table.Length);
    }

    /// <summary>
    /// Shared by MemberIn and ChangeTokuseiAfter, so the removal fires both on entry and when the
    /// Tokusei is gained mid-battle.
    /// </summary>
    private static void Handler_BarrierFree(EventHandlerArgs args, uint pokeID)
    {
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != pokeID)
        {
            return;
        }
        SideEffectRemoveDescription sideEffectRemoveDesc = new SideEffectRemoveDescription();
        sideEffectRemoveDesc.PokeID = (byte)pokeID;
        sideEffectRemoveDesc.IsTokuseiWindowDisplay = true;
        // AllSides clears the screens from the owner's side and the opposing side alike.
        sideEffectRemoveDesc.Side = BattleSide.AllSides;
        // The flag array is initialized with Construct before any bits are set; the set bits
        // choose which side effects SideEffectRemove clears.
        BitFlagArray.Construct(sideEffectRemoveDesc.Flags, (byte)sideEffectRemoveDesc.Flags.Length);
        BitFlagArray.Set(sideEffectRemoveDesc.Flags, (uint)BtlSideEffect.LightScreen);//光の壁
        BitFlagArray.Set(sideEffectRemoveDesc.Flags, (uint)BtlSideEffect.Reflector);//リフレクター
        BitFlagArray.Set(sideEffectRemoveDesc.Flags, (uint)BtlSideEffect.AuroraVeil);//オーロラベール
        HandlerCommon.SideEffectRemove(args, sideEffectRemoveDesc);
    }

    private static (EventHandlerTable[] table, uint size) ADD_JisinKajou()
    {
        EventHandlerTable[] table = new EventHandlerTable[]
        {
            new EventHandlerTable { EventId = EventID.DamageprocEndHitReal, Handler = Handler_JisinKajou },
        };
        return (table, (uint)table.Length);
    }

    /// <summary>
    /// After the owner's damaging hit, raises its Attack by one stage per Pokémon it knocked out.
    /// </summary>
    private static void Handler_JisinKajou(EventHandlerArgs args, uint pokeID)
    {
        // Does nothing once CheckShowDown reports true.
        if (HandlerCommon.CheckShowDown(args))
        {
            return;
        }
        // With zero knockouts there is nothing to apply, so the handler returns before building a
        // description.
        uint killCount = HandlerCommon.GetKillCount(args, pokeID);
        if (killCount == 0)
        {
            return;
        }
        FromEventRankEffectDescription rankEffectDesc = new FromEventRankEffectDescription();
        rankEffectDesc.PokeID = (byte)pokeID;
        rankEffectDesc.TargetPokeCount = 1;
        rankEffectDesc.TargetPokeID = new[] { (byte)pokeID };
        rankEffectDesc.RankType = WazaRankEffect.Attack;
        // The knockout count becomes the stage change directly; for example, two knockouts from
        // one hit give +2 Attack.
        rankEffectDesc.RankVolume = (sbyte)killCount;
        rankEffectDesc.IsDisplayTokuseiWindow = true;
        // TokuseiNo is filled from CommonGetTokuseiNo, so the effect is attributed to the Tokusei
        // the owner currently has.
        rankEffectDesc.TokuseiNo = CommonGetTokuseiNo(args);
        HandlerCommon.RankEffect(args, rankEffectDesc);
    }

    private static (EventHandlerTable[] table, uint size) ADD_KuronoInanaki()
    {
        EventHandlerTable[] table = new EventHandlerTable[]
        {
            new EventHandlerTable { EventId = EventID.DamageprocEndHitReal, Handler = Handler_KuronoInanaki },
        };
        return (table, (uint)table.Length);
    }

    /// <summary>
    /// Same flow as Handler_JisinKajou, but the stages go to Special Attack.
    /// </summary>
    private static void Handler_KuronoInanaki(EventHandlerArgs args, uint pokeID)
    {
        if (HandlerCommon.CheckShowDown(args))
        {
            return;
        }
        uint killCount = HandlerCommon.GetKillCount(args, pokeID);
        if (killCount == 0)
        {
            return;
        }
        FromEventRankEffectDescription rankEffectDesc = new FromEventRankEffectDescription();
        rankEffectDesc.PokeID = (byte)pokeID;
        rankEffectDesc.TargetPokeCount = 1;
        rankEffectDesc.TargetPokeID = new[] { (byte)pokeID };
        rankEffectDesc.RankType = WazaRankEffect.SpAttack;
        rankEffectDesc.RankVolume = (sbyte)killCount;
        rankEffectDesc.IsDisplayTokuseiWindow = true;
        rankEffectDesc.TokuseiNo = CommonGetTokuseiNo(args);
        HandlerCommon.RankEffect(args, rankEffectDesc);
    }

    private static (EventHandlerTable[] table, uint size) ADD_UltraForce()
    {
        EventHandlerTable[] table = new EventHandlerTable[]
        {
            new EventHandlerTable { EventId = EventID.DamageprocEndHitReal, Handler = Handler_UltraForce },
        };
        return (table, (uint)table.Length);
    }

    /// <summary>
    /// Same knockout flow as Handler_JisinKajou, but the boosted stat comes from
    /// UltraForce_GetEffectRankType.
    /// </summary>
    private static void Handler_UltraForce(EventHandlerArgs args, uint pokeID)
    {
        if (HandlerCommon.CheckShowDown(args))
        {
            return;
        }
        uint killCount = HandlerCommon.GetKillCount(args, pokeID);
        if (killCount == 0)
        {
            return;
        }
        FromEventRankEffectDescription rankEffectDesc = new FromEventRankEffectDescription();
        rankEffectDesc.PokeID = (byte)pokeID;
        rankEffectDesc.IsDisplayTokuseiWindow = true;
        rankEffectDesc.RankType = UltraForce_GetEffectRankType(args, pokeID);
        rankEffectDesc.RankVolume = (sbyte)killCount;
        rankEffectDesc.TargetPokeCount = 1;
        rankEffectDesc.TargetPokeID = new[] { (byte)pokeID };
        HandlerCommon.RankEffect(args, rankEffectDesc);
    }

    /// <summary>
    /// Returns the rank effect whose base stat is highest among Atk, Def, SpAtk, SpDef and Agi.
    /// </summary>
    private static WazaRankEffect UltraForce_GetEffectRankType(EventHandlerArgs args, uint pokeID)
    {
        // The table order also breaks ties: the comparison is strict, so an earlier entry keeps
        // the lead. For example, Atk 100 and SpAtk 100 give Attack.
        ReadOnlySpan<(WazaRankEffect rankType, ValueID valueID)> tbl = stackalloc[]
        {
            (WazaRankEffect.Attack, ValueID.Atk),
            (WazaRankEffect.Defence, ValueID.Def),
            (WazaRankEffect.SpAttack, ValueID.SpAtk),
            (WazaRankEffect.SpDefence, ValueID.SpDef),
            (WazaRankEffect.Speed, ValueID.Agi),
        };
        BattleUnit pokeUnit = HandlerCommon.GetUnitParam(args, pokeID);
        // Attack with value 0 is the starting point, so if every base value is 0 or lower the
        // result stays Attack.
        WazaRankEffect no = WazaRankEffect.Attack;
        int value = 0;
        for (int i = 0; i < tbl.Length; i++)
        {
            int valueBase = pokeUnit.GetValueBase(tbl[i].valueID);
            if (value < valueBase)
            {
                value = valueBase;
                no = tbl[i].rankType;
            }
        }
        return no;
    }

    private static (EventHandlerTable[] table, uint size) ADD_SeiginoKokoro()
    {
        EventHandlerTable[] table = new EventHandlerTable[]
        {
            new EventHandlerTable { EventId = EventID.WazaDmgReaction, Handler = Handler_SeiginoKokoro },
        };
        return (table, (uint)table.Length);
    }

    /// <summary>
    /// Raises the owner's Attack by one stage when a Dark-type move damages it directly.
    /// </summary>
    private static void Handler_SeiginoKokoro(EventHandlerArgs args, uint pokeID)
    {
        // The owner must be the defender, and hits that struck a substitute (MigawariFlag nonzero)
        // are ignored.
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef) != pokeID
            || HandlerCommon.GetEventVar(args, EventVarLabel.MigawariFlag) != 0)
        {
            return;
        }
        if (HandlerCommon.GetEventVar_WAZA_TYPE(args) != PokeType.Dark)
        {
            return;
        }
        FromEventRankEffectDescription rankEffectDesc = new FromEventRankEffectDescription();
        rankEffectDesc.PokeID = (byte)pokeID;
        rankEffectDesc.TargetPokeCount = 1;
        rankEffectDesc.TargetPokeID = new[] { (byte)pokeID };
        rankEffectDesc.RankType = WazaRankEffect.Attack;
        rankEffectDesc.RankVolume = 1;
        rankEffectDesc.IsDisplayTokuseiWindow = true;
        HandlerCommon.RankEffect(args, rankEffectDesc);
    }

    /// <summary>
    /// Besides reacting to damage, these handlers watch rank-effect events so a second, non-damage
    /// trigger can also raise Speed.
    /// </summary>
    private static (EventHandlerTable[] table, uint size) ADD_Bibiri()
    {
        EventHandlerTable[] table = new EventHandlerTable[]
        {
            new EventHandlerTable { EventId = EventID.WazaDmgReaction, Handler = Handler_Bibiri },
            new EventHandlerTable { EventId = EventID.RankeffLastCheck, Handler = Handler_Bibiri_RankEffectLastCheck },
            new EventHandlerTable { EventId = EventID.RankeffFixed, Handler = Handler_Bibiri_RankEffectFixed },
        };
        return (table, (uint)table.Length);
    }

    /// <summary>
    /// Raises Speed by one stage when a Dark, Bug or Ghost move damages the owner directly; any
    /// other type falls through the switch and does nothing.
    /// </summary>
    private static void Handler_Bibiri(EventHandlerArgs args, uint pokeID)
    {
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef) != pokeID
            || HandlerCommon.GetEventVar(args, EventVarLabel.MigawariFlag) != 0)
        {
            return;
        }
        switch (HandlerCommon.GetEventVar_WAZA_TYPE(args))
        {
            case PokeType.Dark:
            case PokeType.Bug:
            case PokeType.Ghost:
                FromEventRankEffectDescription rankEffectDesc = new FromEventRankEffectDescription();
                rankEffectDesc.PokeID = (byte)pokeID;
                rankEffectDesc.TargetPokeCount = 1;
                rankEffectDesc.TargetPokeID = new[] { (byte)pokeID };
                rankEffectDesc.RankType = WazaRankEffect.Speed;
                rankEffectDesc.RankVolume = 1;
                rankEffectDesc.IsDisplayTokuseiWindow = true;
                HandlerCommon.RankEffect(args, rankEffectDesc);
                break;
        }
    }

    /// <summary>
    /// Records in work slot 0 whether RankeffectCause equals 1, which sets up the later
    /// RankeffFixed event for this owner.
    /// </summary>
    private static void Handler_Bibiri_RankEffectLastCheck(EventHandlerArgs args, uint pokeID)
    {
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != pokeID)
        {
            return;
        }
        // Both branches write slot 0, so a stale flag from an earlier rank effect is always
        // overwritten here.
        int cause = HandlerCommon.GetEventVar(args, EventVarLabel.RankeffectCause);
        if (cause != 1)
        {
            HandlerCommon.SetWorkValue(args, 0, 0);
        }
        else
        {
            HandlerCommon.SetWorkValue(args, 0, 1);
        }
    }

    /// <summary>
    /// Consumes the flag left by the last-check handler and, if it was set, raises Speed by one
    /// stage.
    /// </summary>
    private static void Handler_Bibiri_RankEffectFixed(EventHandlerArgs args, uint pokeID)
    {
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != pokeID)
        {
            return;
        }
        if (HandlerCommon.GetWorkValue(args, 0) == 0)
        {
            return;
        }
        // The flag is cleared before RankEffect is called, so a Speed change that fires rank
        // events again cannot trigger this handler a second time.
        HandlerCommon.SetWorkValue(args, 0, 0);
        FromEventRankEffectDescription rankEffectDesc = new FromEventRankEffectDescription();
        rankEffectDesc.PokeID = (byte)pokeID;
        rankEffectDesc.TargetPokeCount = 1;
        rankEffectDesc.TargetPokeID = new[] { (byte)pokeID };
        rankEffectDesc.RankType = WazaRankEffect.Speed;
        rankEffectDesc.RankVolume = 1;
        rankEffectDesc.IsDisplayTokuseiWindow = true;
        HandlerCommon.RankEffect(args, rankEffectDesc);
    }

    private static (EventHandlerTable[] table, uint size) ADD_JyoukiKikan()
    {
        EventHandlerTable[] table = new EventHandlerTable[]
        {
            new EventHandlerTable { EventId = EventID.WazaDmgReaction, Handler = Handler_JyoukiKikan },
        };
        return (table, (uint)table.Length);
    }

    /// <summary>
    /// A direct Water or Fire hit on the owner raises its Speed by six stages.
    /// </summary>
    private static void Handler_JyoukiKikan(EventHandlerArgs args, uint pokeID)
    {
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef) != pokeID
            || HandlerCommon.GetEventVar(args, EventVarLabel.MigawariFlag) != 0)
        {
            return;
        }
        PokeType type = HandlerCommon.GetEventVar_WAZA_TYPE(args);
        if (type is not (PokeType.Water or PokeType.Fire))
        {
            return;
        }
        FromEventRankEffectDescription rankEffectDesc = new FromEventRankEffectDescription();
        rankEffectDesc.PokeID = (byte)pokeID;
        rankEffectDesc.TargetPokeCount = 1;
        rankEffectDesc.TargetPokeID = new[] { (byte)pokeID };
        rankEffectDesc.RankType = WazaRankEffect.Speed;
        rankEffectDesc.RankVolume = 6;
        rankEffectDesc.IsDisplayTokuseiWindow = true;
        HandlerCommon.RankEffect(args, rankEffectDesc);
    }

    private static (EventHandlerTable[] table, uint size) ADD_Watage()
    {
        EventHandlerTable[] table = new EventHandlerTable[]
        {
            new EventHandlerTable { EventId = EventID.WazaDmgReaction, Handler = Handler_Watage },
        };
        return (table, (uint)table.Length);
    }

    /// <summary>
    /// After a direct hit on the owner, lowers Speed by one stage for every other Pokémon in the
    /// area around the owner's front position.
    /// </summary>
    private static void Handler_Watage(EventHandlerArgs args, uint pokeID)
    {
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef) != pokeID
            || HandlerCommon.GetEventVar(args, EventVarLabel.MigawariFlag) != 0)
        {
            return;
        }
        PokePosition pos = HandlerCommon.GetExistFrontPokePos(args, pokeID);
        ExPokePos expos = new ExPokePos(ExPosType.AreaOthers, pos);
        // Both buffers hold six IDs; ExpandExistPokeID fills ids and returns how many entries are
        // valid.
        Span<byte> ids = stackalloc byte[6];
        byte candidateCount = HandlerCommon.ExpandExistPokeID(args, expos, ids);
        Span<byte> targetIds = stackalloc byte[6];
        byte targetCount = 0;
        for (byte i = 0; i < candidateCount; i++)
        {
            BattleUnit pokeUnit = HandlerCommon.GetUnitParam(args, ids[i]);
            // A candidate is skipped if CONTFLAG_CheckWazaHide reports any flag other than
            // ContFlag.Max, or if it has a substitute.
            if (pokeUnit.CONTFLAG_CheckWazaHide() != ContFlag.Max || pokeUnit.MIGAWARI_IsExist())
            {
                continue;
            }
            targetIds[targetCount++] = pokeUnit.GetID();
        }
        // With no eligible targets, no rank effect is issued at all.
        if (targetCount == 0)
        {
            return;
        }
        FromEventRankEffectDescription rankEffectDesc = new FromEventRankEffectDescription();
        rankEffectDesc.PokeID = (byte)pokeID;
        rankEffectDesc.RankType = WazaRankEffect.Speed;
        rankEffectDesc.RankVolume = -1;
        rankEffectDesc.IsDisplayTokuseiWindow = true;
        rankEffectDesc.IsSpFailMessageDisplay = true;
        rankEffectDesc.TargetPokeCount = targetCount;
        // The stack buffer is copied into a heap array of exactly targetCount entries, because the
        // description keeps an array.
        rankEffectDesc.TargetPokeID = new byte[targetCount];
        for (byte i = 0; i < targetCount; i++)
        {
            rankEffectDesc.TargetPokeID[i] = targetIds[i];
        }
        HandlerCommon.RankEffect(args, rankEffectDesc);
    }

    private static (EventHandlerTable[] table, uint size) ADD_Miira()
    {
        EventHandlerTable[] table = new EventHandlerTable[]
        {
            new EventHandlerTable { EventId = EventID.WazaDmgReaction, Handler = Handler_Miira },
        };
        return (table, (uint)table.Length);
    }

    /// <summary>
    /// When a contact move directly hits the owner, the attacker's Tokusei is replaced with Miira.
    /// </summary>
    private static void Handler_Miira(EventHandlerArgs args, uint pokeID)
    {
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef) != pokeID
            || HandlerCommon.GetEventVar(args, EventVarLabel.MigawariFlag) != 0
            || HandlerCommon.CheckShowDown(args))
        {
            return;
        }
        // A zero WazaTouchFlag means the move made no contact, so nothing happens.
        if (HandlerCommon.GetEventVar(args, EventVarLabel.WazaTouchFlag) == 0)
        {
            return;
        }
        uint atkPokeID = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk);
        BattleUnit atkUnit = HandlerCommon.GetUnitParam(args, atkPokeID);
        // An attacker that already has Miira is skipped, so the change is never applied twice.
        if (atkUnit.GetTokuseiNo() == TokuseiNo.Miira)
        {
            return;
        }
        FromEventChangeTokuseiDescription changeTokuseiDesc = new FromEventChangeTokuseiDescription();
        changeTokuseiDesc.UserPokeID = (byte)pokeID;
        changeTokuseiDesc.TokuseiID = TokuseiNo.Miira;
        changeTokuseiDesc.TargetPokeID = (byte)atkPokeID;
        changeTokuseiDesc.Cause = AbilityChangeCause.Mummy;
        changeTokuseiDesc.SuccessMessage.Setup(BattleStringType.Set, 0);
        changeTokuseiDesc.SuccessMessage.AddArg((int)atkPokeID);
        // The Tokusei window is shown only when the attacker is not on the owner's side; hits from
        // an ally change the Tokusei without it.
        if (!HandlerCommon.IsFriendPokeID(args, pokeID, atkPokeID))
        {
            changeTokuseiDesc.IsDisplayTokuseiWindow = true;
        }
        HandlerCommon.ChangeTokusei(args, changeTokuseiDesc);
    }

    private static (EventHandlerTable[] table, uint size) ADD_SamayouTamasii()
    {
        EventHandlerTable[] table = new EventHandlerTable[]
        {
            new EventHandlerTable { EventId = EventID.WazaDmgReaction, Handler = Handler_SamayouTamasii },
        };
        return (table, (uint)table.Length);
    }

    /// <summary>
    /// On contact from a direct hit, swaps the owner's Tokusei with the attacker's through
    /// SkillSwap.
    /// </summary>
    private static void Handler_SamayouTamasii(EventHandlerArgs args, uint pokeID)
    {
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef) != pokeID
            || HandlerCommon.GetEventVar(args, EventVarLabel.MigawariFlag) != 0
            || HandlerCommon.CheckShowDown(args))
        {
            return;
        }
        if (HandlerCommon.GetEventVar(args, EventVarLabel.WazaTouchFlag) == 0)
        {
            return;
        }
        uint atkPokeID = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk);
        BattleUnit atkUnit = HandlerCommon.GetUnitParam(args, atkPokeID);
        BattleUnit pokeUnit = HandlerCommon.GetUnitParam(args, pokeID);
        // The target set holds only the attacker, and its default target count is set to match
        // that single entry.
        PokeSet pokeSet = new PokeSet();
        pokeSet.Add(atkUnit);
        pokeSet.SetDefaultTargetCount(1);
        SkillSwapDescription skillSwapDesc = new SkillSwapDescription();
        skillSwapDesc.Attacker = pokeUnit;
        skillSwapDesc.Targets = pokeSet;
        // Failure messages are suppressed, so a swap that cannot happen stays silent.
        skillSwapDesc.NeedFailMessageDisplay = false;
        skillSwapDesc.Cause = AbilityChangeCause.WanderingSpirit;
        HandlerCommon.SkillSwap(args, skillSwapDesc);
    }

    private static (EventHandlerTable[] table, uint size) ADD_Sousyoku()
    {
        EventHandlerTable[] table = new EventHandlerTable[]
        {
            new EventHandlerTable { EventId = EventID.NoeffectCheckTokusei, Handler = Handler_Sousyoku_CheckNoEffect },
        };
        return (table, (uint)table.Length);
    }

    /// <summary>
    /// If Common_TypeNoEffect reports that the owner blocks a Grass move, Attack rises by one stage
    /// and NoEffectFixed is set to true.
    /// </summary>
    private static void Handler_Sousyoku_CheckNoEffect(EventHandlerArgs args, uint pokeID)
    {
        if (Common_TypeNoEffect(args, pokeID, PokeType.Grass))
        {
            Common_TypeNoEffect_Rankup(args, pokeID, WazaRankEffect.Attack, 1);
            HandlerCommon.RewriteEventVar(args, EventVarLabel.NoEffectFixed, true);
        }
    }

    /// <summary>
    /// The priority handler writes a flag that the WazaParam handler reads; TokuseiDisable clears
    /// it.
    /// </summary>
    private static (EventHandlerTable[] table, uint size) ADD_ItazuraGokoro()
    {
        EventHandlerTable[] table = new EventHandlerTable[]
        {
            new EventHandlerTable { EventId = EventID.GetWazaPri, Handler = Handler_ItazuraGokoro },
            new EventHandlerTable { EventId = EventID.WazaParam, Handler = Handler_ItazuraGokoro_WazaParam },
            new EventHandlerTable { EventId = EventID.TokuseiDisable, Handler = Handler_ItazuraGokoro_Reset },
        };
        return (table, (uint)table.Length);
    }

    /// <summary>
    /// Gives the owner's non-damaging moves one extra priority and records in work slot 0 that the
    /// boost applied.
    /// </summary>
    private static void Handler_ItazuraGokoro(EventHandlerArgs args, uint pokeID)
    {
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID)
        {
            return;
        }
        // The flag is reset first, so a damaging move chosen afterwards cannot inherit the
        // previous move's flag.
        HandlerCommon.SetWorkValue(args, 0, 0);
        WazaNo wazaNo = (WazaNo)(ushort)HandlerCommon.GetEventVar(args, EventVarLabel.WazaId);
        // Only moves whose damage type is None qualify; for example, a priority of 0 becomes 1.
        if (HandlerCommon.GetBattleCalc(args).GetWazaDamageType(wazaNo) != WazaDamageType.None)
        {
            return;
        }
        int pri = HandlerCommon.GetEventVar(args, EventVarLabel.WazaPri);
        HandlerCommon.RewriteEventVar(args, EventVarLabel.WazaPri, pri + 1);
        HandlerCommon.SetWorkValue(args, 0, 1);
    }

    /// <summary>
    /// Marks the move parameters with ItazuraGokoroFlag only when the priority handler set slot 0
    /// to 1, so it depends on GetWazaPri having run first.
    /// </summary>
    private static void Handler_ItazuraGokoro_WazaParam(EventHandlerArgs args, uint pokeID)
    {
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != pokeID)
        {
            return;
        }
        if (HandlerCommon.GetWorkValue(args, 0) != 1)
        {
            return;
        }
        HandlerCommon.RewriteEventVar(args, EventVarLabel.ItazuraGokoroFlag, true);
    }

    /// <summary>
    /// Clears the work flag when the owner's Tokusei is disabled, so a pending priority mark is not
    /// carried into later move parameters.
    /// </summary>
    private static void Handler_ItazuraGokoro_Reset(EventHandlerArgs args, uint pokeID)
    {
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != pokeID)
        {
            return;
        }
        HandlerCommon.SetWorkValue(args, 0, 0);
    }
}
