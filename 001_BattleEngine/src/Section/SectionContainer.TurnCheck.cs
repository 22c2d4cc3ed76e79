/*
 * Runs the end-of-turn phase of a battle as a resumable step machine covering weather, friendship
 * cures, turn-check events, status conditions, side effects and field effects. Showdown, quit and
 * swap checks sit between these stages. The current step lives in _sharedData and is usually
 * advanced before a stage acts. Because of that, when TurnCheck_StateMachine returns LevelUp,
 * PokeChange or Quit, the next call resumes at the following step rather than repeating the stage.
 * Stages that touch battlers gather the front units in agility order into a PokeSet and walk it
 * with SeekStart/SeekNext. Damage, healing, cures and messages are handed to Execute* helpers as
 * description objects or emitted through _serverCommandPutter.
 */
using BattleEngine.Action;
using BattleEngine.Core.Types;
using BattleEngine.Daldedor.Status;
using BattleEngine.Daldedor.Unit;
using BattleEngine.Event;
using BattleEngine.Field;

namespace BattleEngine.Section;

public partial class SectionContainer : ISectionExecutor
{
    /// <summary>
    /// Starts at the stored step and falls through with goto case until a stage needs the caller.
    /// Stages that can return early increment the step first, so their work is not redone on
    /// resume. For example, if TurnCheck_Sick_Execute reports experience gained, the step already
    /// reads BattleCheck_3. The caller handles LevelUp, calls again, and continues from
    /// BattleCheck_3. FriendshipCure, Side, Field and Event_Turncheck_Done never return early, so
    /// they increment after acting. Done and any unknown step value return Done.
    /// </summary>
    private TurnCheckResult TurnCheck_StateMachine()
    {
        switch (_sharedData.GetTurnCheckStep())
        {
            case TurnCheckStep.Weather:
                // The message window is hidden only at the Weather step, so a resume from a later
                // step skips it.
                _serverCommandPutter.ActHideMessageWindow();
                _sharedData.IncTurnCheckStep();
                goto case TurnCheckStep.Weather_Fin;
            case TurnCheckStep.Weather_Fin:
                // The step moves past Weather_Fin before damage is applied, so a LevelUp return
                // and re-entry does not deal weather damage a second time.
                _sharedData.IncTurnCheckStep();
                if (TurnCheck_Weather_Execute())
                    return TurnCheckResult.LevelUp;
                goto case TurnCheckStep.BattleCheck_1;
            case TurnCheckStep.BattleCheck_1:
                _sharedData.IncTurnCheckStep();
                // 天気によってダメージを受けて決着がついたら終了する。
                if (CheckShowdown() && CheckSkipBattleAfterShowdown()) return TurnCheckResult.Done;
                // The quit interrupt is checked after the showdown test, so a battle that has just
                // been decided returns Done in preference to Quit.
                if (_sharedData.GetInterruptAccessor().GetRequest() == InterruptCode.QuitEscape) return TurnCheckResult.Quit;
                goto case TurnCheckStep.ChangeCheck_1;
            case TurnCheckStep.ChangeCheck_1:
                _sharedData.IncTurnCheckStep();
                // Pending replacement requests go back to the caller as PokeChange. Since the step
                // is already advanced, the following call continues with FriendshipCure.
                if (GetPokeChangeRequest().GetCount() > 0) return TurnCheckResult.PokeChange;
                goto case TurnCheckStep.FriendshipCure;
            case TurnCheckStep.FriendshipCure:
                TurnCheck_FriendshipCure_Execute();
                _sharedData.IncTurnCheckStep();
                goto case TurnCheckStep.Event_Turncheck_Begin;
            case TurnCheckStep.Event_Turncheck_Begin:
                _sharedData.IncTurnCheckStep();
                // The TurncheckBegin event pass runs after friendship cures and before status
                // damage; a true result means experience was gained.
                if (TurnCheck_Event_Execute(EventID.TurncheckBegin)) return TurnCheckResult.LevelUp;
                goto case TurnCheckStep.BattleCheck_2;
            case TurnCheckStep.BattleCheck_2:
                _sharedData.IncTurnCheckStep();
                if (CheckShowdown() && CheckSkipBattleAfterShowdown()) return TurnCheckResult.Done;
                if (_sharedData.GetInterruptAccessor().GetRequest() == InterruptCode.QuitEscape) return TurnCheckResult.Quit;
                goto case TurnCheckStep.ChangeCheck_2;
            case TurnCheckStep.ChangeCheck_2:
                _sharedData.IncTurnCheckStep();
                if (GetPokeChangeRequest().GetCount() > 0) return TurnCheckResult.PokeChange;
                goto case TurnCheckStep.Sick;
            case TurnCheckStep.Sick:
                _sharedData.IncTurnCheckStep();
                // Status-condition damage and effects run between the Begin event and the side and
                // field turn counts.
                if (TurnCheck_Sick_Execute()) return TurnCheckResult.LevelUp;
                goto case TurnCheckStep.BattleCheck_3;
            case TurnCheckStep.BattleCheck_3:
                _sharedData.IncTurnCheckStep();
                if (CheckShowdown() && CheckSkipBattleAfterShowdown()) return TurnCheckResult.Done;
                if (_sharedData.GetInterruptAccessor().GetRequest() == InterruptCode.QuitEscape) return TurnCheckResult.Quit;
                goto case TurnCheckStep.ChangeCheck_3;
            case TurnCheckStep.ChangeCheck_3:
                _sharedData.IncTurnCheckStep();
                if (GetPokeChangeRequest().GetCount() > 0) return TurnCheckResult.PokeChange;
                goto case TurnCheckStep.Side;
            case TurnCheckStep.Side:
                // Side and field turn counting cannot end the turn check early, so both flow
                // straight into the TurncheckEnd event.
                TurnCheck_Side_Execute();
                _sharedData.IncTurnCheckStep();
                goto case TurnCheckStep.Field;
            case TurnCheckStep.Field:
                TurnCheck_Field_Execute();
                _sharedData.IncTurnCheckStep();
                goto case TurnCheckStep.Event_Turncheck_End;
            case TurnCheckStep.Event_Turncheck_End:
                _sharedData.IncTurnCheckStep();
                if (TurnCheck_Event_Execute(EventID.TurncheckEnd)) return TurnCheckResult.LevelUp;
                goto case TurnCheckStep.BattleCheck_4;
            case TurnCheckStep.BattleCheck_4:
                _sharedData.IncTurnCheckStep();
                if (CheckShowdown() && CheckSkipBattleAfterShowdown()) return TurnCheckResult.Done;
                if (_sharedData.GetInterruptAccessor().GetRequest() == InterruptCode.QuitEscape) return TurnCheckResult.Quit;
                goto case TurnCheckStep.ChangeCheck_4;
            case TurnCheckStep.ChangeCheck_4:
                _sharedData.IncTurnCheckStep();
                if (GetPokeChangeRequest().GetCount() > 0) return TurnCheckResult.PokeChange;
                goto case TurnCheckStep.Event_Turncheck_Done;
            case TurnCheckStep.Event_Turncheck_Done:
                // The result of the final TurncheckDone event is ignored; the machine finishes
                // with Done whatever it reports.
                TurnCheck_Event_Execute(EventID.TurncheckDone);
                _sharedData.IncTurnCheckStep();
                goto case TurnCheckStep.Done;
            case TurnCheckStep.Done:
            default:
                return TurnCheckResult.Done;
        }
    }

    /// <summary>
    /// Fires a turn-check event once with pokeID 0, then once for each front unit in agility order,
    /// and returns CheckExpGet_Execute so the state machine can report LevelUp. If the first call
    /// already decides the battle, the per-unit pass is skipped but experience is still checked.
    /// </summary>
    private bool TurnCheck_Event_Execute(EventID eventID)
    {
        _eventLauncher.Event_TurnCheck(pokeID: 0, eventID);
        if (CheckShowdown() && CheckSkipBattleAfterShowdown())
            return CheckExpGet_Execute();
        var pokeSet = new PokeSet();
        GetFrontPokeSetByAgilityOrder_Execute(pokeSet);
        pokeSet.SeekStart();
        BattleUnit? unit;
        while ((unit = pokeSet.SeekNext()) != null)
        {
            // A dead check follows each unit's handler, so a unit that faints is resolved before
            // the next unit's event runs.
            _eventLauncher.Event_TurnCheck(unit.GetID(), eventID);
            CheckPokeDead_Execute(unit, null, true);
            // Either a quit request or a decided battle stops the remaining units from receiving
            // the event.
            if (_sharedData.GetInterruptAccessor().GetRequest() == InterruptCode.QuitEscape)
                break;
            if (CheckShowdown() && CheckSkipBattleAfterShowdown())
                break;
        }
        return CheckExpGet_Execute();
    }

    /// <summary>
    /// Advances turn counters for field-effect types cast from indices 0 through 9, skipping
    /// Weather. When IncFieldTurnCount returns true, the effect is ended through
    /// FieldEffect_End_Execute.
    /// </summary>
    private void TurnCheck_Field_Execute()
    {
        for (uint i = 0; i < 10; ++i)
        {
            var fieldType = (FieldEffectType)i;
            if (fieldType == FieldEffectType.Weather) // 天気はTurnCheck_Weather_Executeで処理
                continue;
            if (_serverCommandPutter.IncFieldTurnCount(fieldType))
                FieldEffect_End_Execute(fieldType, null);
        }
    }

    /// <summary>
    /// Visits side indices 0 and 1 and side-effect indices 0 through 18. Only turn-limited effects
    /// are counted: those with a status, a non-zero add count, and a Turn or PokeTurn continuation.
    /// Expired ones are removed.
    /// </summary>
    private void TurnCheck_Side_Execute()
    {
        for (uint i = 0; i < 2; ++i) // 双方のサイド効果を処理する
        {
            for (uint n = 0; n < 19; ++n)
            {
                var side = (BattleSide)(byte)i;
                var sideEffect = (BtlSideEffect)n;
                var effectStat = _battleEnv.GetSideEffectStatus(side, sideEffect);
                if (effectStat == null)
                    continue;
                // An add count of zero is skipped along with a null status, so only effects that
                // have been added are counted.
                if (effectStat.GetAddCount() == 0)
                    continue;
                var cont = effectStat.GetContParam();
                // Effects with any other continuation type do not expire by turns here.
                if (cont.Type is not (SickContType.Turn or SickContType.PokeTurn))
                    continue;
                _serverCommandPutter.SideEffectIncTurnCount(side, sideEffect);
                // The turn counter is incremented first, so IsTurnPassed sees this turn's count.
                if (effectStat.IsTurnPassed())
                {
                    // The handler is removed only when SideEffectRemove reports success, but the
                    // effect-off message is sent either way.
                    if (_serverCommandPutter.SideEffectRemove(side, sideEffect))
                        _serverCommandPutter.RemoveSideHandler(side, sideEffect);
                    _serverCommandPutter.MessageSideEffectOff(cont.CausePokeId, side, sideEffect);
                }
            }
        }
    }

    /// <summary>
    /// Gives each front unit, in agility order, a chance to lose its status condition when its
    /// friendship value is at least 220 and it has a non-None PokeSick. The 20% roll is made per
    /// qualifying unit.
    /// </summary>
    private void TurnCheck_FriendshipCure_Execute()
    {
        var pokeSet = new PokeSet();
        GetFrontPokeSetByAgilityOrder_Execute(pokeSet);
        pokeSet.SeekStart();
        BattleUnit? unit;
        while ((unit = pokeSet.SeekNext()) != null)
        {
            var frienshipFull = 220 <= GetFriendship(unit); // 仲良し度MAXか判定
            if (!frienshipFull)
                continue;
            var wazaSick = unit.GetPokeSick();
            if (wazaSick == PokeSick.None)
                continue;
            var rand = IsOccurPer(20); // 20%の確率で治る
            if (!rand)
                continue;
            // The cure runs before the heart effect, and both are skipped when the roll fails.
            TurnCheck_FriendshipCure_CureSick(unit, (WazaSick)wazaSick);
            _serverCommandPutter.ActFriendshipEffect(unit.GetID(), FriendshipEffect.Heart);
        }
    }

    /// <summary>
    /// Builds a cure request aimed only at this unit, with the standard cure message disabled. For
    /// Sleep, Poison, Burn, Paralysis and Freeze it attaches a friendship-specific success message
    /// whose arguments are the poke ID and client ID. Any other condition leaves SuccessSpMessage
    /// as constructed.
    /// </summary>
    private void TurnCheck_FriendshipCure_CureSick(BattleUnit unit, WazaSick sick)
    {
        var pokeID = unit.GetID();
        var clientID = PokeIDtoClientID(pokeID);
        var desc = new CureSickDescription
        {
            PokeID = (byte)pokeID,
            Sick = (WazaSickExtended)sick,
            TargetPokeCount = 1,
            IsStandardMessageDisable = true
        };
        // Slot 0 is filled to match TargetPokeCount = 1.
        desc.TargetPokeID[0] = (byte)pokeID;

        switch (sick)
        {
            case WazaSick.Sleep:
                desc.SuccessSpMessage.Setup(BattleStringType.Std, BattleMessageId.FR_CureNemuri);
                desc.SuccessSpMessage.AddArg((int)pokeID);
                desc.SuccessSpMessage.AddArg(clientID);
                break;
            case WazaSick.Poison:
                desc.SuccessSpMessage.Setup(BattleStringType.Std, BattleMessageId.FR_CureDoku);
                desc.SuccessSpMessage.AddArg((int)pokeID);
                desc.SuccessSpMessage.AddArg(clientID);
                break;
            case WazaSick.Burn:
                desc.SuccessSpMessage.Setup(BattleStringType.Std, BattleMessageId.FR_CureYakedo);
                desc.SuccessSpMessage.AddArg((int)pokeID);
                desc.SuccessSpMessage.AddArg(clientID);
                break;
            case WazaSick.Paralysis:
                desc.SuccessSpMessage.Setup(BattleStringType.Std, BattleMessageId.FR_CureMahi);
                desc.SuccessSpMessage.AddArg((int)pokeID);
                desc.SuccessSpMessage.AddArg(clientID);
                break;
            case WazaSick.Freeze:
                desc.SuccessSpMessage.Setup(BattleStringType.Std, BattleMessageId.FR_CureKoori);
                desc.SuccessSpMessage.AddArg((int)pokeID);
                desc.SuccessSpMessage.AddArg(clientID);
                break;
        }

        ExecuteCureSick(desc);
    }

    /// <summary>
    /// A non-None weather returned by TurnCheckWeather is treated as the weather ending this turn.
    /// It is ended, and false is returned, so no weather damage is dealt that turn. Otherwise every
    /// eligible front unit takes weather damage and the experience check decides LevelUp.
    /// </summary>
    private bool TurnCheck_Weather_Execute()
    {
        var newWeather = _serverCommandPutter.TurnCheckWeather();

        if (newWeather != BattleWeather.None)
        {
            TurnCheck_Weather_EndWeather(newWeather);
            return false;
        }
        TurnCheck_Weather_DamageAll();
        return CheckExpGet_Execute();
    }

    /// <summary>
    /// Plays the end animation, clears the weather state, removes its field handler and runs
    /// ChangeWeather_After with None, in that order. If the main module defines a default weather
    /// other than None, it is set again with Turn 255, TurnUpCount 0 and UserPokeID 0.
    /// </summary>
    private void TurnCheck_Weather_EndWeather(BattleWeather weather)
    {
        _serverCommandPutter.ActEndWeather(weather);
        _serverCommandPutter.EndWeather();
        _serverCommandPutter.RemoveFieldHandler(FieldEffectType.Weather);
        ChangeWeather_After(BattleWeather.None);

        var defaultWeather = _mainModule.GetDefaultWeather();
        if (defaultWeather != BattleWeather.None)
        {
            var desc = new FromEventChangeWeatherDescription
            {
                Weather = defaultWeather,
                Turn = 255,
                TurnUpCount = 0,
                UserPokeID = 0
            };
            ExecuteFromEventChangeWeather(desc);
        }
    }

    /// <summary>
    /// 天候ターンチェック時のダメージ判定
    /// </summary>
    private void TurnCheck_Weather_DamageAll()
    {
        var pokeSet = new PokeSet();
        GetFrontPokeSetByAgilityOrder_Execute(pokeSet);
        pokeSet.SeekStart();
        BattleUnit? unit;
        // Units are damaged one at a time in agility order, and each is dead-checked before the
        // next unit is processed.
        while ((unit = pokeSet.SeekNext()) != null)
        {
            if (TurnCheck_Weather_IsTarget(unit))
            {
                TurnCheck_Weather_ApplyDamage(unit, true);
                // 天候ターンチェックの死亡判定時はquickDead
                CheckPokeDead_Execute(unit, pglParam: null, isDeadMessageDisplay: true);
            }
            // A quit request returns at once, leaving the units later in the order undamaged.
            if (_sharedData.GetInterruptAccessor().GetRequest() == InterruptCode.QuitEscape)
                return;
        }
    }

    /// <summary>
    /// Excludes dead units and units with the AnaWoHoru or Diving continuation flag set; all others
    /// take weather damage.
    /// </summary>
    private static bool TurnCheck_Weather_IsTarget(BattleUnit unit)
    {
        if (unit.IsDead())
            return false;
        if (unit.CONTFLAG_Get(ContFlag.AnaWoHoru))
            return false;
        if (unit.CONTFLAG_Get(ContFlag.Diving))
            return false;
        return true;
    }

    /// <summary>
    /// The weather is resolved per target through ExecuteFromEventGetWeather, and base damage comes
    /// from RecvWeatherDamage. Event_CheckWeatherReaction may change or cancel it. A zero result,
    /// or a failed SimpleDamage_CheckEnable check, stops before any message or effect. Damage is
    /// credited to the weather's cause poke ID from the field status.
    /// </summary>
    private void TurnCheck_Weather_ApplyDamage(BattleUnit target, bool canPutMessage)
    {
        var weatherDesc = new FromEventGetWeatherDescription();
        weatherDesc.PokeID = target.GetID();
        var weatherResult = ExecuteFromEventGetWeather(weatherDesc);
        var weather = weatherResult.Weather;

        var damage = BattleCalcSystem.RecvWeatherDamage(target, weather);

        // Handlers can replace the damage value; zero means the unit is unaffected this turn.
        damage = (ushort)_eventLauncher.Event_CheckWeatherReaction(target, weather, damage);
        if (damage == 0)
            return;

        if (!SimpleDamage_CheckEnable(target, damage, DamageCause.Other))
            return;

        if (canPutMessage)
            TurnCheck_Weather_Message(weather, target.GetID());

        ViewEffect_Execute(BattleEffectNo.WeatherDamage, _battleEnv.GetBattleEnvUtil().PokeIdToPokePos(target.GetID()), PokePosition.Null, isQueueReserved: false, 0);

        var pokeid_cause = _battleEnv.GetFieldStatus().GetWeatherCausePokeID();
        SimpleDamage_Execute(target, damage, DamageCause.Weather, pokeid_cause, null, doDeadProcess: true);
    }

    /// <summary>
    /// Only Sandstorm sets up a message, with the poke ID as its argument; any other weather passes
    /// a cleared StrParam to Message.
    /// </summary>
    private void TurnCheck_Weather_Message(BattleWeather weather, uint pokeID)
    {
        var strParam = new StrParam();
        switch (weather)
        {
            case BattleWeather.Sandstorm:
                strParam.Setup(BattleStringType.Set, BattleMessageId.WeatherDmgSand);
                strParam.AddArg((int)pokeID);
                break;
            default:
                strParam.Clear();
                break;
        }
        _serverCommandPutter.Message(pokeID, strParam);
    }

    /// <summary>
    /// Maps damaging conditions to their DamageCause; any unlisted condition maps to Other.
    /// </summary>
    private static DamageCause TurnCheck_Sick_GetDamageCause(WazaSick sick)
    {
        return sick switch
        {
            WazaSick.Poison => DamageCause.Poison,
            WazaSick.Burn => DamageCause.Burn,
            WazaSick.Curse => DamageCause.StatusCurse,
            WazaSick.Nightmare => DamageCause.BadDream,
            _ => DamageCause.Other,
        };
    }

    /// <summary>
    /// Processes conditions in the order that GetTurnCheckWazaSickByOrder yields them until it
    /// returns None. Each condition is applied to every front unit in agility order before the next
    /// condition starts. A quit request ends only the inner unit loop. A decided battle, checked
    /// after each condition, ends the outer loop. The experience check determines the LevelUp
    /// result.
    /// </summary>
    private bool TurnCheck_Sick_Execute()
    {
        var pokeSet = new PokeSet();
        GetFrontPokeSetByAgilityOrder_Execute(pokeSet);

        for (var order = 0; ; ++order) // 状態異常タイプ別に処理をまとめる
        {
            // 対象状態異常を取得（順番に取得される）
            var sick = BattleCalcSystem.GetTurnCheckWazaSickByOrder((uint)order);
            if (sick == WazaSick.None) // 終了
                break;

            // 素早さ順に反映
            pokeSet.SeekStart();
            BattleUnit? unit;
            while ((unit = pokeSet.SeekNext()) != null)
            {
                TurnCheck_Sick_ProcessOne(unit, sick);
                if (_sharedData.GetInterruptAccessor().GetRequest() == InterruptCode.QuitEscape)
                    break;
            }
            if (CheckShowdown() && CheckSkipBattleAfterShowdown())
                break;
        }
        return CheckExpGet_Execute();
    }

    /// <summary>
    /// Skips dead units and units whose ID has no current position. TurnCheckWazaSick reports
    /// whether the condition applied, its previous continuation data, and whether it recovered this
    /// turn. Recovery takes the cure path, and otherwise the condition continues.
    /// </summary>
    private void TurnCheck_Sick_ProcessOne(BattleUnit unit, WazaSick sick)
    {
        if (unit.IsDead() || !_battleEnv.GetPosPoke().IsExist(unit.GetID()))
            return;
        _serverCommandPutter.TurnCheckWazaSick(unit.GetID(), sick, out var hit_flag, out var param, out var recoverFlag);
        if (hit_flag)
        {
            if (recoverFlag)
                TurnCheck_Sick_Cure(unit, sick, param);
            else
                TurnCheck_Sick_Continue(unit, sick);
        }
    }

    /// <summary>
    /// Damage is applied first, and the condition-specific follow-up runs after it; conditions not
    /// listed get damage only.
    /// </summary>
    private void TurnCheck_Sick_Continue(BattleUnit unit, WazaSick sick)
    {
        if (unit.IsDead())
            return;

        TurnCheck_Sick_Damage(unit, sick);

        // ダメージとは関係がない処理を行う。
        switch (sick)
        {
            case WazaSick.PerishSong: // ほろびのうた。
                TurnCheck_Sick_Cont_HorobiNoUta(unit);
                break;
            case WazaSick.LeechSeed: // やどりぎのタネ。体力を奪われる処理を行う。
                TurnCheck_Sick_Cont_Yadorigi(unit);
                break;
            case WazaSick.Ingrain: // ねをはる。体力を回復する処理を行う。
                TurnCheck_Sick_Cont_NeWoHaru(unit);
                break;
            case WazaSick.Bind: // 縛り技。
                TurnCheck_Sick_Cont_Bind(unit);
                break;
            case WazaSick.AquaRing: // アクアリング。体力を回復する処理を行う。
                TurnCheck_Sick_Cont_AquaRing(unit);
                break;
            case WazaSick.Encore: // アンコール
                TurnCheck_Sick_Cont_Encore(unit);
                break;
            case WazaSick.Octolock: // タコがため
                TurnCheck_Sick_Cont_Takogatame(unit);
                break;
        }
    }

    /// <summary>
    /// Takes the base amount from CalcSickDamage and lets Event_SickDamage adjust it. Zero at
    /// either stage, or a failed SimpleDamage_CheckEnable, means no effect and no damage. Otherwise
    /// the visual effect plays before the damage is dealt.
    /// </summary>
    private void TurnCheck_Sick_Damage(BattleUnit unit, WazaSick sick)
    {
        // 状態異常ダメージ量取得
        var value = (uint)unit.CalcSickDamage(sick);
        if (value == 0)
            return;

        value = _eventLauncher.Event_SickDamage(unit, sick, value);
        if (value == 0)
            return;

        var damagecause = TurnCheck_Sick_GetDamageCause(sick);
        if (!SimpleDamage_CheckEnable(unit, value, damagecause))
            return;

        TurnCheck_Sick_PutEffect(unit, sick); // エフェクトを表示する

        TurnCheck_Sick_AddDamage(unit, value, sick); // ダメージを与える
    }

    /// <summary>
    /// Only Poison, Burn, Curse and Nightmare have an effect animation; other conditions show none.
    /// </summary>
    private void TurnCheck_Sick_PutEffect(BattleUnit unit, WazaSick sick)
    {
        switch (sick)
        {
            case WazaSick.Poison:
                _serverCommandPutter.EffectByPos(unit, BattleEffectNo.Doku);
                break;
            case WazaSick.Burn:
                _serverCommandPutter.EffectByPos(unit, BattleEffectNo.Yakedo);
                break;
            case WazaSick.Curse:
                _serverCommandPutter.EffectByPos(unit, BattleEffectNo.Noroi);
                break;
            case WazaSick.Nightmare:
                _serverCommandPutter.EffectByPos(unit, BattleEffectNo.Akumu);
                break;
        }
    }

    /// <summary>
    /// The damage is attributed to the poke ID stored in the condition's continuation data,
    /// together with the message built for this condition.
    /// </summary>
    private void TurnCheck_Sick_AddDamage(BattleUnit unit, uint damage, WazaSick sick)
    {
        var damageCause = TurnCheck_Sick_GetDamageCause(sick);
        var causePokeID = unit.GetSickCont(sick).CausePokeId;

        var strParam = new StrParam();
        TurnCheck_Sick_GetDamageMessage(strParam, unit, sick);

        SimpleDamage_Execute(unit, damage, damageCause, causePokeID, strParam, doDeadProcess: true);
    }

    /// <summary>
    /// The StrParam is cleared first; a message is set up only when a positive string ID exists, so
    /// unmapped conditions leave it cleared.
    /// </summary>
    private static void TurnCheck_Sick_GetDamageMessage(StrParam strParam, BattleUnit unit, WazaSick sick)
    {
        strParam.Clear();
        int strID = TurnCheck_Sick_GetDamageStrID(sick);
        if (strID > 0)
        {
            strParam.Setup(BattleStringType.Set, (ushort)strID);
            strParam.AddArg(unit.GetID());
        }
    }

    /// <summary>
    /// Returns -1 for conditions without a damage message, which TurnCheck_Sick_GetDamageMessage
    /// treats as no message.
    /// </summary>
    private static int TurnCheck_Sick_GetDamageStrID(WazaSick sick)
    {
        return sick switch
        {
            WazaSick.Poison => BattleMessageId.DokuDamage,
            WazaSick.Burn => BattleMessageId.YakedoDamage,
            WazaSick.Nightmare => BattleMessageId.AkumuDamage,
            WazaSick.Curse => BattleMessageId.NoroiDamage,
            _ => -1,
        };
    }

    /// <summary>
    /// Shows the countdown as the continuation's maximum turns minus the elapsed turn count. For
    /// example, a maximum of 3 with 1 turn elapsed shows 2. A remaining count of zero shows
    /// nothing.
    /// </summary>
    private void TurnCheck_Sick_Cont_HorobiNoUta(BattleUnit unit)
    {
        if (unit.IsDead())
            return;
        var cont = unit.GetSickCont(WazaSick.PerishSong);
        var maxTurn = cont.GetTurnMax();
        var count = unit.GetSickTurnCount(WazaSick.PerishSong); // 経過ターン
        var leftTurn = maxTurn - count; // 残りターン
        if (leftTurn > 0)
        {
            TurnCheck_Sick_PutHorobiCounter(unit, (byte)leftTurn);
        }
    }

    /// <summary>
    /// Sends the countdown through ExecuteFromEventMessage with the poke ID and remaining count as
    /// message arguments.
    /// </summary>
    private void TurnCheck_Sick_PutHorobiCounter(BattleUnit unit, byte count)
    {
        var pokeID = unit.GetID();
        var desc = new FromEventMessageDescription
        {
            PokeID = (byte)pokeID,
        };
        desc.Message.Setup(BattleStringType.Set, BattleMessageId.HorobiCountDown);
        desc.Message.AddArg((int)pokeID);
        desc.Message.AddArg(count);

        ExecuteFromEventMessage(desc);
    }

    /// <summary>
    /// The drain target is whoever stands at the position stored in the continuation's Param, while
    /// damage is credited to the continuation's cause poke ID.
    /// </summary>
    private void TurnCheck_Sick_Cont_Yadorigi(BattleUnit unit) // やどりぎのタネ。体力を奪われる処理を行う。
    {
        var cont = unit.GetSickCont(WazaSick.LeechSeed);

        // 宿主のいる場所を取得
        var pos = (PokePosition)(byte)cont.Param;

        // 宿主を取得する
        var poke_id = _battleEnv.GetPosPoke().GetExistPokeId(pos);
        // An ID of 0 means no unit is at that position, so nothing is drained.
        if (poke_id == 0)
            return;

        // ダメージ（奪う量）を計算
        ushort damage = (ushort)unit.GetOriginalMaxHP().QuotMaxHP(8);
        var rest_hp = unit.GetHP();
        if (rest_hp < damage)
            damage = rest_hp;

        var unitID = (byte)unit.GetID();
        var pokeID = (byte)cont.CausePokeId;
        var desc = new FromEventDamageDescription
        {
            PokeID = pokeID,
            TargetPokeID = unitID,
            Damage = damage,
            DamageCause = DamageCause.LeechSeed,
            DamageCausePokeID = pokeID,
            ExEffectPlayMode = EffectPlayMode.Enable,
            ExEffectNo = BattleEffectNo.Yadorigi,
            ExEffectPos_From = pos,
            ExEffectPos_To = _battleEnv.GetBattleEnvUtil().PokeIdToPokePos(unitID),
        };

        desc.SuccessMessage.Setup(BattleStringType.Set, BattleMessageId.YadorigiTurn);
        desc.SuccessMessage.AddArg((int)unitID);
        var result = ExecuteFromEventDamage(desc);

        var succeeded = result.IsSucceeded;
        // Healing and the dead check on the receiving unit happen only when the damage itself
        // succeeded.
        if (succeeded) // ダメージ成功したら
        {
            var drainDesc = new FromEventDrainHPDescription
            {
                RecoverPokeID = poke_id,
                DamagedPokeID = unitID,
                RecoverHP = damage
            };
            ExecuteFromEventDrainHP(drainDesc);
            var deadCheckDesc = new FromEventDeadCheckDescription
            {
                PokeID = poke_id
            };
            ExecuteFromEventDeadCheck(deadCheckDesc);
        }
    }

    /// <summary>
    /// Heals an amount of QuotMaxHP(16) on the original max HP through the drain path, with
    /// DamagedPokeID 0 and a success message. It is skipped at full HP.
    /// </summary>
    private void TurnCheck_Sick_Cont_NeWoHaru(BattleUnit unit) // ねをはる。体力を回復する処理を行う。
    {
        if (unit.IsHPFull())
            return;

        var pokeID = unit.GetID();
        var desc = new FromEventDrainHPDescription
        {
            RecoverPokeID = (byte)pokeID,
            DamagedPokeID = 0,
            RecoverHP = (ushort)unit.GetOriginalMaxHP().QuotMaxHP(16)
        };
        desc.SuccessMessage.Setup(BattleStringType.Set, BattleMessageId.NeWoHaruRecover);
        desc.SuccessMessage.AddArg((int)pokeID);

        ExecuteFromEventDrainHP(desc);
    }

    /// <summary>
    /// The continuation's Param holds the binding move number, which selects the value for the
    /// extra effect. Moves not listed leave it at -1, and no extra effect is attached. Damage uses
    /// QuotMaxHP(6) when the continuation Flag is set and QuotMaxHP(8) otherwise, both on the
    /// original max HP.
    /// </summary>
    private void TurnCheck_Sick_Cont_Bind(BattleUnit unit) // しばる系技で行動制限されているポケモンに対して、ダメージを与える処理
    {
        if (unit.IsDead())
            return;

        var unitID = unit.GetID();
        var cont = unit.GetSickCont(WazaSick.Bind);

        var wazaNo = (WazaNo)cont.Param;
        int msgStrID = -1;
        switch (wazaNo)
        {
            case WazaNo.Makituku:
                msgStrID = 183;
                break;
            case WazaNo.Simetukeru:
                msgStrID = 182;
                break;
            case WazaNo.Honoonouzu:
                msgStrID = 184;
                break;
            case WazaNo.Magumasutoomu:
                msgStrID = 185;
                break;
            case WazaNo.Karadehasamu:
                msgStrID = 186;
                break;
            case WazaNo.Uzusio:
                msgStrID = 187;
                break;
            case WazaNo.Sunazigoku:
                msgStrID = 188;
                break;
            case WazaNo.Matowarituku:
                msgStrID = 190;
                break;
            case WazaNo.Torabasami:
                msgStrID = 248;
                break;
            case WazaNo.Sandaapurizun:
                msgStrID = 265;
                break;
        }

        var causePokeID = cont.CausePokeId;
        var desc = new FromEventDamageDescription
        {
            PokeID = (byte)causePokeID,
            TargetPokeID = (byte)unitID,
            DamageCause = DamageCause.Bind,
            DamageCausePokeID = (byte)causePokeID,
        };
        desc.Damage = cont.Flag ? (ushort)unit.GetOriginalMaxHP().QuotMaxHP(6) : (ushort)unit.GetOriginalMaxHP().QuotMaxHP(8);
        if (msgStrID != -1)
        {
            desc.ExEffectPlayMode = EffectPlayMode.Enable;
            desc.ExEffectNo = (ushort)msgStrID;
            desc.ExEffectPos_From = _battleEnv.GetBattleEnvUtil().PokeIdToPokePos((byte)unitID);
            desc.ExEffectPos_To = PokePosition.Null;
        }
        // The message takes the bound unit's ID and the move number as its two arguments.
        desc.SuccessMessage.Setup(BattleStringType.Set, BattleMessageId.BindDamage);
        desc.SuccessMessage.AddArg((int)unitID);
        desc.SuccessMessage.AddArg((ushort)wazaNo);

        ExecuteFromEventDamage(desc);
    }

    /// <summary>
    /// Same recovery as TurnCheck_Sick_Cont_NeWoHaru, using QuotMaxHP(16), but it is also skipped
    /// for dead units.
    /// </summary>
    private void TurnCheck_Sick_Cont_AquaRing(BattleUnit unit) // アクアリング。体力を回復する処理を行う。
    {
        if (unit.IsHPFull() || unit.IsDead())
            return;

        var unitID = unit.GetID();

        // ターンチェック勝手に回復
        var desc = new FromEventDrainHPDescription
        {
            RecoverPokeID = (byte)unitID,
            DamagedPokeID = 0,
            RecoverHP = (ushort)unit.GetOriginalMaxHP().QuotMaxHP(16)
        };
        desc.SuccessMessage.Setup(BattleStringType.Set, BattleMessageId.AquaRingRecover);
        desc.SuccessMessage.AddArg((int)unitID);
        ExecuteFromEventDrainHP(desc);
    }

    private void TurnCheck_Sick_Cont_Encore(BattleUnit unit) // アンコール。全部のｐｐが消費されたらアンコール終了。
    {
        // The continuation's Param is read as the encored move; its PP is looked up by move
        // number.
        var cont = unit.GetSickCont(WazaSick.Encore);
        var wazaNo = (WazaNo)cont.Param;
        if (unit.WAZA_GetPP_ByNumber(wazaNo) == 0) // 消費しきった
        {
            var unitID = unit.GetID();

            // ターンチェック勝手に回復
            var desc = new CureSickDescription
            {
                PokeID = (byte)unitID,
                Sick = WazaSickExtended.Encore,
                TargetPokeCount = 1
            };
            desc.TargetPokeID[0] = (byte)unitID;

            ExecuteCureSick(desc);
        }
    }

    /// <summary>
    /// Lowers Defense and then Special Defense by one rank each, only where RankEffectDownLimit
    /// shows room to drop, credited to the continuation's cause poke ID.
    /// </summary>
    private void TurnCheck_Sick_Cont_Takogatame(BattleUnit unit) // タコがためのカウンター処理
    {
        if (unit.IsDead())
            return;

        var unitID = unit.GetID();
        var cont = unit.GetSickCont(WazaSick.Octolock);

        // 防御が下がる余地があったら下げる。
        FromEventRankEffectResult rankResult;
        if (unit.RankEffectDownLimit(ValueID.DefenceRank) > 0)
        {
            var descRank = new FromEventRankEffectDescription
            {
                PokeID = (byte)cont.CausePokeId,
                TargetPokeCount = 1,
                RankType = WazaRankEffect.Defense,
                RankVolume = -1,
                Cause = RankEffectCause.Octolock,
                EffectViewType = RankEffectViewType.EnableForce
            };
            descRank.TargetPokeID[0] = (byte)unitID;
            rankResult = ExecuteFromEventRankEffect(descRank);
        }
        else
        {
            // When Defense cannot drop, a newly constructed result is used so the Special Defense
            // step can read IsSucceeded.
            rankResult = new FromEventRankEffectResult();
        }

        // 特防が下がる余地があったら下げる。
        if (unit.RankEffectDownLimit(ValueID.SpDefenceRank) > 0)
        {
            var descRank = new FromEventRankEffectDescription
            {
                PokeID = (byte)cont.CausePokeId,
                TargetPokeCount = 1,
                RankType = WazaRankEffect.SpDefense,
                RankVolume = -1,
                Cause = RankEffectCause.Octolock,
                EffectViewType = (rankResult.IsSucceeded) ? RankEffectViewType.Enable : RankEffectViewType.EnableForce,
            };
            descRank.TargetPokeID[0] = (byte)unitID;
            ExecuteFromEventRankEffect(descRank);
        }
    }

    /// <summary>
    /// When MakeDefaultCureMsg produces a message, it is copied into a message description and
    /// sent. The condition-specific cure handler then runs, and Yawn and PerishSong also receive
    /// the previous continuation data.
    /// </summary>
    private void TurnCheck_Sick_Cure(BattleUnit unit, WazaSick sick, SickCont oldCont)
    {
        var strParam = new StrParam();
        if (BattleSickSystem.MakeDefaultCureMsg(sick, oldCont, unit.GetID(), 0, strParam))
        {
            var desc = new FromEventMessageDescription { PokeID = unit.GetID() };
            desc.Message.CopyFrom(strParam);
            ExecuteFromEventMessage(desc);
        }

        // 治った時の特殊処理
        switch (sick)
        {
            case WazaSick.Yawn:
                TurnCheck_Sick_Cure_Akubi(unit, oldCont);
                break;
            case WazaSick.PerishSong:
                TurnCheck_Sick_Cure_HorobiNoUta(unit, oldCont);
                break;
            case WazaSick.Embargo:
                TurnCheck_Sick_Cure_Sasiosae(unit);
                break;
            case WazaSick.HealBlock:
                TurnCheck_Sick_Cure_KaifukuFuji(unit);
                break;
        }
    }
}
