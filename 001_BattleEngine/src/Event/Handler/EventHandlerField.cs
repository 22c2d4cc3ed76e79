/*
 * Maps a field effect kind, plus a sub-parameter that selects the weather or terrain variant, to a
 * static table of event-ID/handler pairs, and registers or unregisters that table as a Field
 * factor in an EventSystem. Add resolves the table through GetEventHandlerTable and hands it to
 * AddFactor with the effect as the identifying value and subParam carried along. Remove walks the
 * factor container and drops factors whose sub-ID matches the effect. The private handlers run
 * when the event system fires their EventID; they read event variables through HandlerCommon and
 * then rewrite or multiply them, post messages, recover HP or set flags. The mist and electric
 * terrain handlers share state through a per-unit cont flag: the check-fail handler sets it and
 * the failed-sick handler reads, clears and announces it.
 */
using BattleEngine.Action;
using BattleEngine.Core.Math;
using BattleEngine.Core.Types;
using BattleEngine.Daldedor.Unit;
using BattleEngine.Section;

namespace BattleEngine.Event.Handler;

/// <summary>
/// Handler function tables for field effects.
/// </summary>
public static class EventHandlerField
{
    // Message IDs for field effects
    private const ushort BTL_MSG_ID_TurbulenceFail = 0;
    private const ushort BTL_MSG_ID_HP_Recover = 0;
    private const ushort BTL_MSG_ID_MistFieldEffect = 0;
    private const ushort BTL_MSG_ID_ElecFieldEffect = 0;
    private const ushort BTL_MSG_ID_PhychoField_Protect = 0;

    /// <summary>
    /// Get handler tables for a field effect type.
    /// </summary>
    public static (EventHandlerTable[]? tables, byte count) GetEventHandlerTable(FieldEffectType effect, byte subParam)
    {
        // Weather and Ground defer to a second switch on subParam, and every other listed effect
        // maps to one fixed table whose count is its array length cast to byte. An effect not
        // listed yields (null, 0), which Add treats as failure.
        return effect switch
        {
            FieldEffectType.Weather => GetWeatherHandlerTable(subParam),
            FieldEffectType.TrickRoom => (TrickRoomHandlerTable, (byte)TrickRoomHandlerTable.Length),
            FieldEffectType.Gravity => (JuryokuHandlerTable, (byte)JuryokuHandlerTable.Length),
            FieldEffectType.Imprison => (FuinHandlerTable, (byte)FuinHandlerTable.Length),
            FieldEffectType.WonderRoom => (WonderRoomHandlerTable, (byte)WonderRoomHandlerTable.Length),
            FieldEffectType.MagicRoom => (MagicRoomHandlerTable, (byte)MagicRoomHandlerTable.Length),
            FieldEffectType.FairyLock => (FairyLockHandlerTable, (byte)FairyLockHandlerTable.Length),
            FieldEffectType.PlasmaShower => (PlasmaShowerHandlerTable, (byte)PlasmaShowerHandlerTable.Length),
            FieldEffectType.Ground => GetGroundHandlerTable(subParam),
            FieldEffectType.NeutralizingGas => (KagakuhenkaGasHandlerTable, (byte)KagakuhenkaGasHandlerTable.Length),
            _ => (null, (byte)0),
        };
    }

    private static (EventHandlerTable[]? tables, byte count) GetWeatherHandlerTable(byte subParam)
    {
        // subParam is reinterpreted as a BattleWeather; any value without its own table falls
        // through to the dummy table, so this branch never returns null and Add still registers a
        // factor.
        var weather = (BattleWeather)subParam;
        return weather switch
        {
            BattleWeather.HeavyRain => (OoameHandlerTable, (byte)OoameHandlerTable.Length),
            BattleWeather.HarshSunlight => (OohideriHandlerTable, (byte)OohideriHandlerTable.Length),
            BattleWeather.Turbulence => (RankiryuuHandlerTable, (byte)RankiryuuHandlerTable.Length),
            _ => (WeatherDummyHandlerTable, (byte)WeatherDummyHandlerTable.Length),
        };
    }

    private static (EventHandlerTable[]? tables, byte count) GetGroundHandlerTable(byte subParam)
    {
        // Same pattern as the weather lookup: subParam becomes a BattleGround, and unmatched
        // values get the dummy table instead of null.
        var ground = (BattleGround)subParam;
        return ground switch
        {
            BattleGround.Grassy => (GrassHandlerTable, (byte)GrassHandlerTable.Length),
            BattleGround.Misty => (MistHandlerTable, (byte)MistHandlerTable.Length),
            BattleGround.Electric => (ElecHandlerTable, (byte)ElecHandlerTable.Length),
            BattleGround.Psychic => (PhychoHandlerTable, (byte)PhychoHandlerTable.Length),
            _ => (GroundDummyHandlerTable, (byte)GroundDummyHandlerTable.Length),
        };
    }

    /// <summary>
    /// Add a field effect to the event system.
    /// </summary>
    public static bool Add(EventSystem eventSystem, FieldEffectType effect, byte subParam)
    {
        var (tables, count) = GetEventHandlerTable(effect, subParam);
        // Only an effect missing from the top-level switch is rejected here; Weather or Ground
        // with an unrecognised subParam still succeeds through a dummy table.
        if (tables == null) return false;

        // (ushort)effect is the value Remove later compares GetSubID against, subParam is passed
        // through to the factor, and every field factor uses EventPriority.Field.
        eventSystem.AddFactor(
            EventFactorType.Field,
            (ushort)effect,
            EventPriority.Field,
            0,
            subParam,
            tables,
            (byte)count);
        return true;
    }

    /// <summary>
    /// Remove a field effect from the event system.
    /// </summary>
    public static void Remove(EventSystem eventSystem, FieldEffectType effect)
    {
        var container = eventSystem.GetFactorContainer();
        var factor = container.SeekFactor(EventFactorType.Field);
        while (factor != null)
        {
            // The next factor is fetched before any removal so the walk can continue once the
            // current factor has been taken out of the container.
            var next = container.GetNextFactor(factor, forward: true);
            // Each factor reached with a matching sub-ID is removed, so repeated Adds of one
            // effect are all cleared; subParam plays no part, so removing Weather drops it
            // whatever weather variant was added.
            if (factor.GetSubID() == (ushort)effect)
            {
                eventSystem.RemoveFactor(factor);
            }
            factor = next;
        }
    }

    // --- Handler functions ---

    // === Ooame (heavy rain) ===
    private static void Handler_Ooame_CheckExe(EventHandlerArgs args, uint pokeID)
    {
        // The handler also checks the live weather, so it does nothing when HandlerCommon reports
        // a different weather even while this factor is still registered.
        if (HandlerCommon.GetWeather(args) != BattleWeather.HeavyRain) return;
        if (HandlerCommon.GetEventVar(args, EventVarLabel.WazaType) != (int)PokeType.Fire) return;

        // Only physical or special Fire moves are stopped; the handler does not fail the move
        // itself but records the cause in WazaExeFailCause.
        var damageType = (WazaDamageType)(byte)HandlerCommon.GetEventVar(args, EventVarLabel.DamageType);
        if (damageType is WazaDamageType.Physic or WazaDamageType.Special)
        {
            HandlerCommon.RewriteEventVar(args, EventVarLabel.WazaExeFailCause, (int)MoveFailCause.HeavyRainFireMove);
        }
    }

    // === Oohideri (harsh sunlight) ===
    private static void Handler_Oohideri_CheckExe(EventHandlerArgs args, uint pokeID)
    {
        if (HandlerCommon.GetWeather(args) != BattleWeather.HarshSunlight) return;
        if (HandlerCommon.GetEventVar(args, EventVarLabel.WazaType) != (int)PokeType.Water) return;

        // Mirrors the heavy rain check with Water moves: other damage types are left alone, and a
        // match only writes the fail cause.
        var damageType = (WazaDamageType)(byte)HandlerCommon.GetEventVar(args, EventVarLabel.DamageType);
        if (damageType is WazaDamageType.Physic or WazaDamageType.Special)
        {
            HandlerCommon.RewriteEventVar(args, EventVarLabel.WazaExeFailCause, (int)MoveFailCause.HarshSunlightWaterMove);
        }
    }

    // === Rankiryuu (turbulence) ===
    private static void Handler_Rankiryuu_CheckAff(EventHandlerArgs args, uint pokeID)
    {
        if (HandlerCommon.GetWeather(args) != BattleWeather.Turbulence) return;
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeType) != 2) return;

        var wazaType = (PokeType)(byte)HandlerCommon.GetEventVar(args, EventVarLabel.WazaType);
        // Affinity is looked up against Flying alone, so only a move type rated Times2 against
        // Flying qualifies, and only when the PokeType event variable check above also passed.
        if (HandlerCommon.GetBattleCalc(args).TypeAff(wazaType, PokeType.Flying) != BattleTypeAffinity.Times2)
            return;

        // The fixed value overwrites whatever affinity was already in TypeAffUni instead of
        // scaling it.
        HandlerCommon.RewriteEventVar(args, EventVarLabel.TypeAffUni, 7);
    }

    private static void Handler_Rankiryuu_AfterDamage(EventHandlerArgs args, uint pokeID)
    {
        if (HandlerCommon.GetWeather(args) != BattleWeather.Turbulence) return;

        // Unlike the affinity handler, which keys on the PokeType event variable, this step checks
        // the defender unit's actual types after damage is processed.
        var defPokeID = (byte)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef);
        var unitDef = HandlerCommon.GetUnitParam(args, defPokeID);
        if (!unitDef.IsMatchType(PokeType.Flying)) return;

        var wazaType = (PokeType)(byte)HandlerCommon.GetEventVar(args, EventVarLabel.WazaType);
        if (HandlerCommon.GetBattleCalc(args).TypeAff(wazaType, PokeType.Flying) != BattleTypeAffinity.Times2)
            return;

        // The message is posted only when FixDamage is zero; any nonzero fixed-damage value ends
        // the handler silently.
        if (HandlerCommon.GetEventVar(args, EventVarLabel.FixDamage) != 0) return;

        // Show "turbulence has no effect" message
        var param = new FromEventMessageDescription
        {
            PokeID = 0,
        };
        // The message is set up with no arguments and PokeID 0, so it names no unit.
        param.Message.Setup(BattleStringType.Std, BTL_MSG_ID_TurbulenceFail);
        HandlerCommon.Message(args, param);
    }

    // === Weather dummy ===
    private static void Handler_Weather_Dummy(EventHandlerArgs args, uint pokeID) { }

    // === Trick Room ===
    private static void Handler_TrickRoom(EventHandlerArgs args, uint pokeID)
    {
        // Sets IsLargeAgility on every CalcAgility event while the factor is registered, without
        // reading the current value, so repeated calls give the same result.
        HandlerCommon.RewriteEventVar(args, EventVarLabel.IsLargeAgility, true);
    }

    // === Gravity (Juryoku) ===
    private static void Handler_Juryoku_AdjustHitRatio(EventHandlerArgs args, uint pokeID)
    {
        // Scales the hit ratio by 1.67 converted through Fx32; for example, a ratio of 60 becomes
        // about 100, subject to Fx32 rounding.
        HandlerCommon.MulEventVar(args, EventVarLabel.Ratio, Fx32.FromFloat(1.67f));
    }

    private static void Handler_Juryoku_CheckAff(EventHandlerArgs args, uint pokeID)
    {
        // Only Ground moves are flagged, and the same handler runs for both affinity events listed
        // in the gravity table.
        if (HandlerCommon.GetEventVar(args, EventVarLabel.WazaType) == (int)PokeType.Ground)
        {
            HandlerCommon.RewriteEventVar(args, EventVarLabel.TypeAffLarge, true);
        }
    }

    // === Wonder Room ===
    private static void Handler_WonderRoom(EventHandlerArgs args, uint pokeID)
    {
        // Increments rather than sets, so a bump made by another handler in the same event is kept
        // instead of overwritten.
        var current = HandlerCommon.GetEventVar(args, EventVarLabel.VidSwapCnt);
        HandlerCommon.RewriteEventVar(args, EventVarLabel.VidSwapCnt, current + 1);
    }

    // === Plasma Shower ===
    private static void Handler_PlasmaShower(EventHandlerArgs args, uint pokeID)
    {
        // Normal moves become Electric at the WazaParam2nd event; every other type passes through
        // unchanged.
        if (HandlerCommon.GetEventVar(args, EventVarLabel.WazaType) == (int)PokeType.Normal)
        {
            HandlerCommon.RewriteEventVar(args, EventVarLabel.WazaType, (int)PokeType.Electric);
        }
    }

    // === Dummy handler (for Fuin, Magicroom, Fairylock, Kagakuhenka) ===
    private static void Handler_Dummy(EventHandlerArgs args, uint pokeID) { }

    // === Helper: check if ground effect applies to a daldedor ===
    private static bool IsGroundEffective(EventHandlerArgs args, uint pokeID)
    {
        // A unit counts as grounded only when CheckFloating, asked with IsIncludeHikouType set,
        // returns false and CheckTameHidePoke also returns false; either check alone is enough to
        // exempt it from terrain.
        var desc = new CheckFloatingDescription
        {
            Target = HandlerCommon.GetUnitParam(args, pokeID),
            IsIncludeHikouType = true,
        };
        if (HandlerCommon.CheckFloating(args, desc)) return false;
        if (HandlerCommon.CheckTameHidePoke(args, pokeID)) return false;
        return true;
    }

    // === Grass field: Grass type power boost ===
    private static void Handler_Grass_Power(EventHandlerArgs args, uint pokeID)
    {
        // The two adjustments are independent and both multiply WazaPowerRatio: a Grass move gains
        // ×1.3 when the attacker is grounded, and the listed move IDs are halved when the defender
        // is grounded.
        if (HandlerCommon.GetEventVar(args, EventVarLabel.WazaType) == (int)PokeType.Grass)
        {
            var pokeIdAtk = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk);
            if (IsGroundEffective(args, pokeIdAtk))
            {
                HandlerCommon.MulEventVar(args, EventVarLabel.WazaPowerRatio,
                    Fx32.FromFloat(1.3f));
            }
        }

        // This move-ID check runs whatever the first block decided; for example, a ratio of 1.0
        // becomes 0.5 for one of these moves against a grounded defender.
        var wazaId = (WazaNo)(ushort)HandlerCommon.GetEventVar(args, EventVarLabel.WazaId);
        if (wazaId is not (WazaNo.Zisin or WazaNo.Magunityuudo or WazaNo.Zinarasi))
            return;

        var pokeIdDef = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef);
        if (IsGroundEffective(args, pokeIdDef))
        {
            HandlerCommon.MulEventVar(args, EventVarLabel.WazaPowerRatio,
                Fx32.FromFloat(0.5f));
        }
    }

    private static void Handler_Grass_TurnCheck(EventHandlerArgs args, uint pokeID)
    {
        // The unit comes from the PokeId event variable, not the handler's pokeID argument, and an
        // ID of 0 is treated as no unit and skipped before any grounding check.
        var pokeId = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeId);
        if (pokeId == 0 || !IsGroundEffective(args, pokeId)) return;

        var unit = HandlerCommon.GetUnitParam(args, pokeId);
        // The amount is QuotMaxHP of the original max HP with divisor 16, cast to ushort for the
        // recover description.
        var recoveryAmount = BattleCalcHelpers.QuotMaxHP(unit.GetOriginalMaxHP(), 16u);
        var param = new RecoverHPDescription
        {
            UserPokeID = (byte)pokeId,
            TargetPokeID = (byte)pokeId,
            RecoverHP = (ushort)recoveryAmount,
        };
        // User and target are the same unit, and the success message takes that unit's ID as its
        // argument.
        param.SuccessMessage.Setup(BattleStringType.Set, BTL_MSG_ID_HP_Recover);
        param.SuccessMessage.AddArg((int)pokeId);
        HandlerCommon.RecoverHP(args, param);
    }

    // === Mist field ===
    private static void Handler_Mist_Power(EventHandlerArgs args, uint pokeID)
    {
        // Only Dragon moves are affected, and the attacker's grounding plays no part; the defender
        // must be grounded for the halving.
        if (HandlerCommon.GetEventVar(args, EventVarLabel.WazaType) != (int)PokeType.Dragon) return;

        var pokeIdDef = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef);
        if (IsGroundEffective(args, pokeIdDef))
        {
            HandlerCommon.MulEventVar(args, EventVarLabel.WazaPowerRatio,
                Fx32.FromFloat(0.5f));
        }
    }

    private static void Handler_Mist_CheckFail(EventHandlerArgs args, uint pokeID)
    {
        var pokeIdDef = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef);
        if (!IsGroundEffective(args, pokeIdDef)) return;

        var sickID = (WazaSick)(ushort)HandlerCommon.GetEventVar(args, EventVarLabel.SickId);
        // Candidates are the basic sick IDs plus Confusion; anything else returns before any guard
        // call is made.
        if (!BattleCalcHelpers.IsBasicSickID(sickID) && sickID != WazaSick.Confusion)
            return;

        // The guard flag is set only if the guard is accepted, so the later success message
        // fires only for a block this handler actually made.
        if (!HandlerCommon.GuardWazaSick(args, pokeIdDef, sickID))
            return;

        // The flag is stored on the defender so the AddsickFailed handler, which reads the
        // defender from the same event variable, can find it.
        var setFlagParam = new FromEventSetContFlagDescription
        {
            PokeID = (byte)pokeIdDef,
            Flag = ContFlag.MistFieldGuard,
        };
        HandlerCommon.SetContFlag(args, setFlagParam);
    }

    private static void Handler_Mist_SickFailed(EventHandlerArgs args, uint pokeID)
    {
        // Announces the mist guard only if this unit's MistFieldGuard flag was set by the
        // check-fail handler.
        CommonFieldSickGuardSucceed(args, ContFlag.MistFieldGuard, BTL_MSG_ID_MistFieldEffect);
    }

    // === Electric field ===
    private static void Handler_Elec_Power(EventHandlerArgs args, uint pokeID)
    {
        if (HandlerCommon.GetEventVar(args, EventVarLabel.WazaType) != (int)PokeType.Electric) return;

        var pokeIdAtk = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk);
        if (IsGroundEffective(args, pokeIdAtk))
        {
            HandlerCommon.MulEventVar(args, EventVarLabel.WazaPowerRatio,
                Fx32.FromFloat(1.3f));
        }
    }

    private static void Handler_Elec_CheckFail(EventHandlerArgs args, uint pokeID)
    {
        var pokeIdDef = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef);
        if (!IsGroundEffective(args, pokeIdDef)) return;

        // Unlike the mist handler, SickId is not read: Sleep is guarded first, and Yawn only if
        // the Sleep guard was not accepted, and either success sets the same ElecFieldGuard flag.
        var guarded = HandlerCommon.GuardWazaSick(args, pokeIdDef, WazaSick.Sleep);
        if (!guarded)
        {
            guarded = HandlerCommon.GuardWazaSick(args, pokeIdDef, WazaSick.Yawn);
        }
        if (!guarded) return;

        var setFlagParam = new FromEventSetContFlagDescription
        {
            PokeID = (byte)pokeIdDef,
            Flag = ContFlag.ElecFieldGuard,
        };
        HandlerCommon.SetContFlag(args, setFlagParam);
    }

    private static void Handler_Elec_SickFailed(EventHandlerArgs args, uint pokeID)
    {
        // Same flag-then-announce flow as the mist field, using the electric field's flag and
        // message.
        CommonFieldSickGuardSucceed(args, ContFlag.ElecFieldGuard, BTL_MSG_ID_ElecFieldEffect);
    }

    // === Psychic field ===
    private static void Handler_Phycho_Power(EventHandlerArgs args, uint pokeID)
    {
        if (HandlerCommon.GetEventVar(args, EventVarLabel.WazaType) != (int)PokeType.Psychic) return;

        var pokeIdAtk = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk);
        // Psychic moves gain ×1.3 only when the attacker is grounded; otherwise the handler
        // returns before multiplying.
        if (!IsGroundEffective(args, pokeIdAtk)) return;

        HandlerCommon.MulEventVar(args, EventVarLabel.WazaPowerRatio,
            Fx32.FromFloat(1.3f));
    }

    private static void Handler_Phycho_NoEffectCheck(EventHandlerArgs args, uint pokeID)
    {
        var wazaPri = HandlerCommon.GetEventVar(args, EventVarLabel.WazaPri);
        var pokeIdAtk = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk);
        var pokeIdDef = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef);

        // Moves of priority 0 or below pass; for example, priority 1 continues to the ally check,
        // and ally-targeted moves or airborne defenders are also let through.
        if (wazaPri <= 0) return; // not priority >= 1
        if (HandlerCommon.IsFriendPokeID(args, pokeIdAtk, pokeIdDef)) return;
        if (!IsGroundEffective(args, pokeIdDef)) return;

        // The message is prepared only when the NoEffectFlag rewrite is accepted.
        if (!HandlerCommon.RewriteEventVar(args, EventVarLabel.NoEffectFlag, true))
            return;

        // The string buffer comes from the WorkAdrs event variable; when it is absent,
        // NoEffectFlag stays set but no message text is prepared.
        var strObj = HandlerCommon.GetWorkObject<StrParam>(args, EventVarLabel.WorkAdrs);
        if (strObj != null)
        {
            strObj.Setup(BattleStringType.Set, BTL_MSG_ID_PhychoField_Protect);
            strObj.AddArg((int)pokeIdDef);
        }
    }

    // --- Common field sick guard ---
    private static void CommonFieldSickGuardSucceed(EventHandlerArgs args, ContFlag pokeContFlag, ushort strID)
    {
        // A sick failure on a unit without the given flag stays silent, because the flag check
        // below returns first.
        var pokeIdDef = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef);
        var unit = HandlerCommon.GetUnitParam(args, pokeIdDef);
        if (!unit.CONTFLAG_Get(pokeContFlag)) return;

        var resetParam = new FromEventResetContFlagDescription
        {
            PokeID = (byte)pokeIdDef,
            Flag = pokeContFlag,
        };
        // The flag is cleared before the message is posted, so each guard set by a check-fail
        // handler is announced once.
        HandlerCommon.ResetContFlag(args, resetParam);

        var msgParam = new FromEventMessageDescription();
        msgParam.Message.Setup(BattleStringType.Set, strID);
        msgParam.Message.AddArg((int)pokeIdDef);
        HandlerCommon.Message(args, msgParam);
    }

    // === Static handler tables ===

    private static readonly EventHandlerTable[] OoameHandlerTable =
    [
        new() { EventId = EventID.WazaExecuteCheck2nd, Handler = Handler_Ooame_CheckExe },
    ];

    private static readonly EventHandlerTable[] OohideriHandlerTable =
    [
        new() { EventId = EventID.WazaExecuteCheck2nd, Handler = Handler_Oohideri_CheckExe },
    ];

    /// <summary>
    /// One affinity handler serves both affinity events; the post-damage handler is keyed
    /// separately to WazaDmgProcEnd.
    /// </summary>
    private static readonly EventHandlerTable[] RankiryuuHandlerTable =
    [
        new() { EventId = EventID.CheckAffinity, Handler = Handler_Rankiryuu_CheckAff },
        new() { EventId = EventID.CheckAffinityOnlyAttacker, Handler = Handler_Rankiryuu_CheckAff },
        new() { EventId = EventID.WazaDmgProcEnd, Handler = Handler_Rankiryuu_AfterDamage },
    ];

    /// <summary>
    /// A single Invalid entry with the no-op handler gives unmatched weather a non-empty table, so
    /// Add still registers a factor.
    /// </summary>
    private static readonly EventHandlerTable[] WeatherDummyHandlerTable =
    [
        new() { EventId = EventID.Invalid, Handler = Handler_Dummy },
    ];

    private static readonly EventHandlerTable[] TrickRoomHandlerTable =
    [
        new() { EventId = EventID.CalcAgility, Handler = Handler_TrickRoom },
    ];

    /// <summary>
    /// The hit-ratio handler and the Ground affinity handler are both active while gravity is
    /// registered.
    /// </summary>
    private static readonly EventHandlerTable[] JuryokuHandlerTable =
    [
        new() { EventId = EventID.WazaHitRatio, Handler = Handler_Juryoku_AdjustHitRatio },
        new() { EventId = EventID.CheckAffinity, Handler = Handler_Juryoku_CheckAff },
        new() { EventId = EventID.CheckAffinityOnlyAttacker, Handler = Handler_Juryoku_CheckAff },
    ];

    private static readonly EventHandlerTable[] SawaguHandlerTable =
    [
        new() { EventId = EventID.WazaDmgProc3, Handler = Handler_Weather_Dummy },
    ];

    /// <summary>
    /// Wonder Room acts at DefenderGuardPrev by bumping VidSwapCnt.
    /// </summary>
    private static readonly EventHandlerTable[] WonderRoomHandlerTable =
    [
        new() { EventId = EventID.DefenderGuardPrev, Handler = Handler_WonderRoom },
    ];

    /// <summary>
    /// Fuin, MagicRoom, FairyLock and KagakuhenkaGas each hold one Invalid entry with
    /// Handler_Dummy, so Add registers a factor for them that runs no behaviour from this class.
    /// </summary>
    private static readonly EventHandlerTable[] FuinHandlerTable =
    [
        new() { EventId = EventID.Invalid, Handler = Handler_Dummy },
    ];

    private static readonly EventHandlerTable[] MagicRoomHandlerTable =
    [
        new() { EventId = EventID.Invalid, Handler = Handler_Dummy },
    ];

    private static readonly EventHandlerTable[] FairyLockHandlerTable =
    [
        new() { EventId = EventID.Invalid, Handler = Handler_Dummy },
    ];

    private static readonly EventHandlerTable[] KagakuhenkaGasHandlerTable =
    [
        new() { EventId = EventID.Invalid, Handler = Handler_Dummy },
    ];

    /// <summary>
    /// Plasma Shower hooks WazaParam2nd, where it changes the move type.
    /// </summary>
    private static readonly EventHandlerTable[] PlasmaShowerHandlerTable =
    [
        new() { EventId = EventID.WazaParam2nd, Handler = Handler_PlasmaShower },
    ];

    /// <summary>
    /// Grass terrain combines a power handler with a turn-check handler that heals grounded units.
    /// </summary>
    private static readonly EventHandlerTable[] GrassHandlerTable =
    [
        new() { EventId = EventID.WazaPower, Handler = Handler_Grass_Power },
        new() { EventId = EventID.TurncheckBegin, Handler = Handler_Grass_TurnCheck },
    ];

    /// <summary>
    /// The check-fail entry sets MistFieldGuard and the failed entry reads and clears it; the two
    /// entries must stay paired.
    /// </summary>
    private static readonly EventHandlerTable[] MistHandlerTable =
    [
        new() { EventId = EventID.WazaPower, Handler = Handler_Mist_Power },
        new() { EventId = EventID.AddsickCheckfail, Handler = Handler_Mist_CheckFail },
        new() { EventId = EventID.AddsickFailed, Handler = Handler_Mist_SickFailed },
    ];

    /// <summary>
    /// Same pairing as the mist table, with ElecFieldGuard shared between the check-fail and failed
    /// entries.
    /// </summary>
    private static readonly EventHandlerTable[] ElecHandlerTable =
    [
        new() { EventId = EventID.WazaPower, Handler = Handler_Elec_Power },
        new() { EventId = EventID.AddsickCheckfail, Handler = Handler_Elec_CheckFail },
        new() { EventId = EventID.AddsickFailed, Handler = Handler_Elec_SickFailed },
    ];

    /// <summary>
    /// Psychic terrain combines the power boost with the field no-effect check for priority moves.
    /// </summary>
    private static readonly EventHandlerTable[] PhychoHandlerTable =
    [
        new() { EventId = EventID.WazaPower, Handler = Handler_Phycho_Power },
        new() { EventId = EventID.NoeffectCheckField, Handler = Handler_Phycho_NoEffectCheck },
    ];

    /// <summary>
    /// Fallback for unmatched ground values, so a Ground add never fails on subParam alone.
    /// </summary>
    private static readonly EventHandlerTable[] GroundDummyHandlerTable =
    [
        new() { EventId = EventID.Invalid, Handler = Handler_Dummy },
    ];
}
