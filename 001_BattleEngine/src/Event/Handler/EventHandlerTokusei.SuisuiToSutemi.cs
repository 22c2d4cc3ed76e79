/*
 * Builds the handler tables for a set of abilities and supplies the callbacks they register. Each
 * ADD_ builder returns an array of EventHandlerTable entries and a count. Each entry pairs an
 * EventID with a static callback. When an event fires, the callback first checks that the event's
 * unit-id variable equals the pokeID it was registered for. That variable is the attacker,
 * defender or subject, depending on the event. The callback then reads event variables and unit
 * state through HandlerCommon and scales a ratio, overwrites a variable, or queues a message or
 * rank change; the slow-start callbacks share state across events through work-value slots 0 to 3.
 */
using System;
using BattleEngine.Core.Math;
using BattleEngine.Core.Types;
using BattleEngine.Daldedor.Unit;
using BattleEngine.Rule;
using BattleEngine.Section;

namespace BattleEngine.Event.Handler;

/// <summary>
/// 「EvHandTokuseiTable」
/// 全特性ハンドラの登録テーブルを返す関数群。
/// </summary>
public static partial class EventHandlerTokusei
{
    // =========================================================================
    // Group 1 — 素早さ / 命中修正
    // =========================================================================

    // --- すいすい (ADD_Suisui) ---

    private static (EventHandlerTable[] table, uint count) ADD_Suisui()
    {
        // Most builders in this file follow this shape: one array entry per event the ability
        // reacts to, each naming the callback that runs when that event fires.
        var table = new EventHandlerTable[]
        {
            new()
            {
                // No local context is attached and none is copied, so the callback takes all its
                // inputs from event variables and unit state at the time it runs.
                LocalContext = null,
                IsCopyLocalContext = false,
                EventId = EventID.CalcAgility,
                Handler = Handler_Suisui,
            }
        };
        // The count is the array length cast to uint, here 1; ADD_Atodasi is the one builder that
        // returns a different kind of value.
        return (table, (uint)table.Length);
    }

    /// <summary>
    /// Runs on CalcAgility: when the unit's local weather counts as rain, the Ratio event variable
    /// is multiplied by 2.0.
    /// </summary>
    private static void Handler_Suisui(EventHandlerArgs args, uint pokeID)
    {
        // Events about any other unit are ignored, so the scaling only reaches the unit this
        // callback was registered for.
        if (!IsPOKEID(args, pokeID)) return;
        // Weather is taken per unit through GetLocalWeather rather than from the field weather.
        // The rain test on the battle calc decides, not a direct enum compare.
        var weather = HandlerCommon.GetLocalWeather(args, (byte)pokeID);
        if (HandlerCommon.GetBattleCalc(args).IsRainWeather(weather))
            HandlerCommon.MulEventVar(args, EventVarLabel.Ratio, Fx32.FromDouble(2.0));
    }

    // --- ようりょくそ (ADD_Youryokuso) ---

    private static (EventHandlerTable[] table, uint count) ADD_Youryokuso()
    {
        var table = new EventHandlerTable[]
        {
            new()
            {
                LocalContext = null,
                IsCopyLocalContext = false,
                EventId = EventID.CalcAgility,
                Handler = Handler_Youryokuso,
            }
        };
        return (table, (uint)table.Length);
    }

    /// <summary>
    /// Same pattern as Handler_Suisui, but the sunny test goes through CommonIsShineLocalWeather
    /// with the pokeID.
    /// </summary>
    private static void Handler_Youryokuso(EventHandlerArgs args, uint pokeID)
    {
        if (!IsPOKEID(args, pokeID)) return;
        if (CommonIsShineLocalWeather(args, pokeID))
            HandlerCommon.MulEventVar(args, EventVarLabel.Ratio, Fx32.FromDouble(2.0));
    }

    // --- はやあし (ADD_Hayaasi) ---

    private static (EventHandlerTable[] table, uint count) ADD_Hayaasi()
    {
        var table = new EventHandlerTable[]
        {
            new()
            {
                LocalContext = null,
                IsCopyLocalContext = false,
                EventId = EventID.CalcAgility,
                Handler = Handler_Hayaasi,
            }
        };
        return (table, (uint)table.Length);
    }

    private static void Handler_Hayaasi(EventHandlerArgs args, uint pokeID)
    {
        if (!IsPOKEID(args, pokeID)) return;
        var unit = HandlerCommon.GetUnitParam(args, pokeID);
        // Any status other than PokeSick.None qualifies; with no status the handler returns before
        // touching either variable.
        if (unit.GetPokeSick() == PokeSick.None) return;
        HandlerCommon.MulEventVar(args, EventVarLabel.Ratio, TOK_HAYAASI_AGIRATIO);
        HandlerCommon.RewriteEventVar(args, EventVarLabel.ExDamageResisted, false);
    }

    // --- ちどりあし (ADD_Tidoriasi) ---

    private static (EventHandlerTable[] table, uint count) ADD_Tidoriasi()
    {
        var table = new EventHandlerTable[]
        {
            new()
            {
                LocalContext = null,
                IsCopyLocalContext = false,
                EventId = EventID.WazaHitRatio,
                Handler = Handler_Tidoriasi,
            }
        };
        return (table, (uint)table.Length);
    }

    /// <summary>
    /// Hooks WazaHitRatio but filters on the defender side with IsPOKEID_DEF. The hit ratio is
    /// scaled by TOK_CHIDORI_HITRATIO only when the holder is the target and has
    /// WazaSick.Confusion.
    /// </summary>
    private static void Handler_Tidoriasi(EventHandlerArgs args, uint pokeID)
    {
        if (!IsPOKEID_DEF(args, pokeID)) return;
        var unit = HandlerCommon.GetUnitParam(args, pokeID);
        if (unit.CheckSick(WazaSick.Confusion))
            HandlerCommon.MulEventVar(args, EventVarLabel.Ratio, TOK_CHIDORI_HITRATIO);
    }

    // --- 天候ダメージ無効 (すなかくれ / ゆきかくれ) ---

    private static void CommonWeatherGuard(EventHandlerArgs args, uint pokeID, BattleWeather weather)
    {
        // All three conditions must hold: the event is about this unit, the damage is positive,
        // and the weather equals the one passed in. A damage value of zero leaves Flag untouched
        // even in matching weather.
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) == (int)pokeID
            && HandlerCommon.GetEventVar(args, EventVarLabel.Damage) > 0
            && HandlerCommon.GetEventVar(args, EventVarLabel.Weather) == (int)weather)
        {
            // Only Flag is written; the Damage variable itself is not changed here.
            HandlerCommon.RewriteEventVar(args, EventVarLabel.Flag, 1);
        }
    }

    // --- はりきり (ADD_Harikiri) ---

    private static (EventHandlerTable[] table, uint count) ADD_Harikiri()
    {
        // Two entries, one for hit ratio and one for attacker power. Both callbacks filter on the
        // attacker id and on physical damage type.
        var table = new EventHandlerTable[]
        {
            new()
            {
                LocalContext = null,
                IsCopyLocalContext = false,
                EventId = EventID.WazaHitRatio,
                Handler = Handler_Harikiri_HitRatio,
            },
            new()
            {
                LocalContext = null,
                IsCopyLocalContext = false,
                EventId = EventID.AttackerPower,
                Handler = Handler_Harikiri_AtkPower,
            }
        };
        return (table, (uint)table.Length);
    }

    private static void Handler_Harikiri_HitRatio(EventHandlerArgs args, uint pokeID)
    {
        // Only this unit's own physical moves are affected; special and other damage types keep
        // their hit ratio.
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != (int)pokeID) return;
        var damageType = (WazaDamageType)HandlerCommon.GetEventVar(args, EventVarLabel.DamageType);
        if (damageType == WazaDamageType.Physic)
            HandlerCommon.MulEventVar(args, EventVarLabel.Ratio, TOK_HARIKIRI_HITRATIO);
    }

    private static void Handler_Harikiri_AtkPower(EventHandlerArgs args, uint pokeID)
    {
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != (int)pokeID) return;
        var damageType = (WazaDamageType)HandlerCommon.GetEventVar(args, EventVarLabel.DamageType);
        if (damageType != WazaDamageType.Physic) return;
        // Unlike the Ratio-scaling handlers, this reads Power and scales it with
        // BattleMath.MulRatio by TOK_HARIKIRI_POWRATIO. It then writes the result straight into
        // AtkPower, casting int to uint and back.
        var power = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.Power);
        power = BattleMath.MulRatio(power, TOK_HARIKIRI_POWRATIO);
        HandlerCommon.RewriteEventVar(args, EventVarLabel.AtkPower, (int)power);
    }

    // --- あとだし (ADD_Atodasi) ---

    private static (EventHandlerTable[] table, uint count) ADD_Atodasi()
    {
        var table = new EventHandlerTable[]
        {
            new()
            {
                LocalContext = null,
                IsCopyLocalContext = false,
                EventId = EventID.CheckSpPriority,
                Handler = Handler_Atodasi,
            }
        };
        // Unlike the other builders, the count is not the bare table length. It is the result of
        // NumHandlersWithHandlerPri given 8 and the entry count.
        return (table, NumHandlersWithHandlerPri(8, (ushort)table.Length));
    }

    /// <summary>
    /// Lowers a special priority of exactly 1 to 0 for this unit while it still has actions left to
    /// take.
    /// </summary>
    private static void Handler_Atodasi(EventHandlerArgs args, uint pokeID)
    {
        // Any special priority value other than 1 is left as it is.
        if (HandlerCommon.GetEventVar(args, EventVarLabel.SpPriority) != 1) return;
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != (int)pokeID) return;
        // If every action of this unit is already done, the priority is not changed.
        if (HandlerCommon.IsAllActDoneByPokeID(args, pokeID)) return;
        HandlerCommon.RewriteEventVar(args, EventVarLabel.SpPriority, 0);
    }

    // --- スロースタート (ADD_SlowStart) ---

    private static (EventHandlerTable[] table, uint count) ADD_SlowStart()
    {
        // Five entries. MemberIn and ChangeTokuseiAfter both run the same declare callback. The
        // speed, attack-power and end-of-turn callbacks read the work values that declare writes.
        var table = new EventHandlerTable[]
        {
            new()
            {
                LocalContext = null,
                IsCopyLocalContext = false,
                EventId = EventID.MemberIn,
                Handler = Handler_SlowStart_MemberIn,
            },
            new()
            {
                LocalContext = null,
                IsCopyLocalContext = false,
                EventId = EventID.ChangeTokuseiAfter,
                Handler = Handler_SlowStart_MemberIn,
            },
            new()
            {
                LocalContext = null,
                IsCopyLocalContext = false,
                EventId = EventID.CalcAgility,
                Handler = Handler_SlowStart_Agility,
            },
            new()
            {
                LocalContext = null,
                IsCopyLocalContext = false,
                EventId = EventID.AttackerPower,
                Handler = Handler_SlowStart_AtkPower,
            },
            new()
            {
                LocalContext = null,
                IsCopyLocalContext = false,
                EventId = EventID.TurncheckEnd,
                Handler = Handler_SlowStart_TurnCheck,
            }
        };
        return (table, (uint)table.Length);
    }

    /// <summary>
    /// Work value 3 is the active flag: it is set by CommonSlowStartDeclare and cleared by the turn
    /// check. While it is non-zero, speed Ratio is multiplied by TOK_SLOWSTART_AGIRATIO.
    /// </summary>
    private static void Handler_SlowStart_Agility(EventHandlerArgs args, uint pokeID)
    {
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != (int)pokeID) return;
        if (HandlerCommon.GetWorkValue(args, 3) != 0)
            HandlerCommon.MulEventVar(args, EventVarLabel.Ratio, TOK_SLOWSTART_AGIRATIO);
    }

    private static void Handler_SlowStart_AtkPower(EventHandlerArgs args, uint pokeID)
    {
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != (int)pokeID) return;
        // The same active-flag gate as the speed handler; after it, only physical attacks by this
        // unit get TOK_SLOWSTART_ATKRATIO.
        if (HandlerCommon.GetWorkValue(args, 3) == 0) return;
        var damageType = (WazaDamageType)HandlerCommon.GetEventVar(args, EventVarLabel.DamageType);
        if (damageType == WazaDamageType.Physic)
            HandlerCommon.MulEventVar(args, EventVarLabel.Ratio, TOK_SLOWSTART_ATKRATIO);
    }

    /// <summary>
    /// Both MemberIn and ChangeTokuseiAfter route here, so the counter and flags restart whenever
    /// either event fires for this unit.
    /// </summary>
    private static void Handler_SlowStart_MemberIn(EventHandlerArgs args, uint pokeID)
    {
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) == (int)pokeID)
            CommonSlowStartDeclare(args, pokeID);
    }

    private static void CommonSlowStartDeclare(EventHandlerArgs args, uint pokeID)
    {
        // Resets the shared work slots. Slot 0 goes to 1, slot 1 (the turn counter) to 0, slot 2
        // (the finished flag) to 0, and slot 3 (the active flag) to 1.
        HandlerCommon.SetWorkValue(args, 0, 1);
        HandlerCommon.SetWorkValue(args, 1, 0);
        HandlerCommon.SetWorkValue(args, 2, 0);
        HandlerCommon.SetWorkValue(args, 3, 1);
        // Then queues a Set-type message with string id 0 and the pokeID as its single argument,
        // shown with the ability window.
        var desc = new FromEventMessageDescription();
        desc.PokeID = (byte)pokeID;
        desc.IsDisplayTokuseiWindow = true;
        desc.Message.Setup(BattleStringType.Set, 0);
        desc.Message.AddArg((int)pokeID);
        HandlerCommon.Message(args, desc);
    }

    /// <summary>
    /// Counts this unit's turns at TurncheckEnd; once the counter in slot 1 reaches 5, it announces
    /// the end and clears the active flag.
    /// </summary>
    private static void Handler_SlowStart_TurnCheck(EventHandlerArgs args, uint pokeID)
    {
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != (int)pokeID) return;
        // A non-zero slot 2 means the effect has already ended, so every later turn check stops
        // here.
        if (HandlerCommon.GetWorkValue(args, 2) != 0) return;

        int count = HandlerCommon.GetWorkValue(args, 1);
        // Below 5, the counter advances only when an action is found for the unit and it is not a
        // PokeChange; a null result or a switch leaves the count as it was. Example: at 3, a move
        // action makes it 4 and the handler returns. At 4, it becomes 5, falls through and ends
        // the effect in the same call.
        if (count < 5)
        {
            var action = HandlerCommon.SearchByPokeID(args, pokeID, true);
            if (action is null) return;
            if (action.ActionCategory == BattleEngine.Action.PokeActionCategory.PokeChange) return;
            count++;
            HandlerCommon.SetWorkValue(args, 1, count);
            // A count already at 5 or above on entry skips the increment and goes straight to the
            // ending steps.
            if (count < 5) return;
        }

        // Revert to normal
        var desc = new FromEventMessageDescription();
        desc.Message.Setup(BattleStringType.Set, 0);
        desc.Message.AddArg((int)pokeID);
        HandlerCommon.Message(args, desc);
        // Clearing slot 3 stops the speed and attack scaling. Setting slot 2 makes later turn
        // checks return at the finished-flag test until a declare resets it.
        HandlerCommon.SetWorkValue(args, 3, 0);
        HandlerCommon.SetWorkValue(args, 2, 1);
    }

    // --- ふくがん (ADD_Fukugan) ---

    private static (EventHandlerTable[] table, uint count) ADD_Fukugan()
    {
        var table = new EventHandlerTable[]
        {
            new()
            {
                LocalContext = null,
                IsCopyLocalContext = false,
                EventId = EventID.WazaHitRatio,
                Handler = Handler_Fukugan,
            }
        };
        return (table, (uint)table.Length);
    }

    /// <summary>
    /// Applies to every move this unit uses as attacker, with no type, category or weather
    /// condition.
    /// </summary>
    private static void Handler_Fukugan(EventHandlerArgs args, uint pokeID)
    {
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != (int)pokeID) return;
        HandlerCommon.MulEventVar(args, EventVarLabel.Ratio, TOK_FUKUGAN_HITRATIO);
    }

    // --- すなかくれ (ADD_Sunagakure) ---

    private static (EventHandlerTable[] table, uint count) ADD_Sunagakure()
    {
        var table = new EventHandlerTable[]
        {
            new()
            {
                LocalContext = null,
                IsCopyLocalContext = false,
                EventId = EventID.WazaHitRatio,
                Handler = Handler_Sunagakure,
            },
            new()
            {
                LocalContext = null,
                IsCopyLocalContext = false,
                EventId = EventID.WeatherReaction,
                Handler = Handler_Sunagakure_Weather,
            }
        };
        return (table, (uint)table.Length);
    }

    /// <summary>
    /// Uses the field weather through GetWeather, not the per-unit local weather the speed handlers
    /// read, and requires the holder to be the defender.
    /// </summary>
    private static void Handler_Sunagakure(EventHandlerArgs args, uint pokeID)
    {
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef) != (int)pokeID) return;
        if (HandlerCommon.GetWeather(args) == BattleWeather.Sandstorm)
            HandlerCommon.MulEventVar(args, EventVarLabel.Ratio, TOK_SUNAGAKURE_HITRATIO);
    }

    /// <summary>
    /// Passes Sandstorm, so the shared guard only sets Flag for that weather.
    /// </summary>
    private static void Handler_Sunagakure_Weather(EventHandlerArgs args, uint pokeID)
    {
        CommonWeatherGuard(args, pokeID, BattleWeather.Sandstorm);
    }

    // --- ゆきかくれ (ADD_Yukigakure) ---

    private static (EventHandlerTable[] table, uint count) ADD_Yukigakure()
    {
        var table = new EventHandlerTable[]
        {
            new()
            {
                LocalContext = null,
                IsCopyLocalContext = false,
                EventId = EventID.WazaHitRatio,
                Handler = Handler_Yukigakure,
            },
            new()
            {
                LocalContext = null,
                IsCopyLocalContext = false,
                EventId = EventID.WeatherReaction,
                Handler = Handler_Yukigakure_Weather,
            }
        };
        return (table, (uint)table.Length);
    }

    private static void Handler_Yukigakure(EventHandlerArgs args, uint pokeID)
    {
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef) != (int)pokeID) return;
        // Same defender and weather structure as Handler_Sunagakure, with Snow as the weather
        // tested.
        if (HandlerCommon.GetWeather(args) == BattleWeather.Snow)
            HandlerCommon.MulEventVar(args, EventVarLabel.Ratio, TOK_SUNAGAKURE_HITRATIO);
    }

    private static void Handler_Yukigakure_Weather(EventHandlerArgs args, uint pokeID)
    {
        // Passes Snow to the shared guard.
        CommonWeatherGuard(args, pokeID, BattleWeather.Snow);
    }

    // =========================================================================
    // Group 2 — 相性保護 / ダメージ後処理
    // =========================================================================

    // --- いろめがね (ADD_Iromegane) ---

    private static (EventHandlerTable[] table, uint count) ADD_Iromegane()
    {
        var table = new EventHandlerTable[]
        {
            new()
            {
                LocalContext = null,
                IsCopyLocalContext = false,
                EventId = EventID.WazaDmgProc3,
                Handler = Handler_Iromegane,
            }
        };
        return (table, (uint)table.Length);
    }

    /// <summary>
    /// At WazaDmgProc3, the battle calc reduces the raw type affinity to a coarse category. Only a
    /// Disadvantage result on this unit's own attack multiplies Ratio by 2.0.
    /// </summary>
    private static void Handler_Iromegane(EventHandlerArgs args, uint pokeID)
    {
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != (int)pokeID) return;
        var affinity = (BattleTypeAffinity)HandlerCommon.GetEventVar(args, EventVarLabel.TypeAff);
        var about = HandlerCommon.GetBattleCalc(args).TypeAffAbout(affinity);
        if (about == BattleTypeAffinityAbout.Disadvantage)
            HandlerCommon.MulEventVar(args, EventVarLabel.Ratio, Fx32.FromDouble(2.0));
    }

    // --- ハードロック (ADD_HardRock) ---

    private static (EventHandlerTable[] table, uint count) ADD_HardRock()
    {
        var table = new EventHandlerTable[]
        {
            new()
            {
                LocalContext = null,
                IsCopyLocalContext = false,
                EventId = EventID.WazaDmgProc3,
                Handler = Handler_HardRock,
            }
        };
        return (table, (uint)table.Length);
    }

    /// <summary>
    /// Defender-side counterpart: an Advantage result against this unit multiplies Ratio by 0.75.
    /// </summary>
    private static void Handler_HardRock(EventHandlerArgs args, uint pokeID)
    {
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef) != (int)pokeID) return;
        var affinity = (BattleTypeAffinity)HandlerCommon.GetEventVar(args, EventVarLabel.TypeAff);
        var about = HandlerCommon.GetBattleCalc(args).TypeAffAbout(affinity);
        if (about == BattleTypeAffinityAbout.Advantage)
            HandlerCommon.MulEventVar(args, EventVarLabel.Ratio, Fx32.FromDouble(0.75));
    }

    // --- スナイパー (ADD_Sniper) ---

    private static (EventHandlerTable[] table, uint count) ADD_Sniper()
    {
        var table = new EventHandlerTable[]
        {
            new()
            {
                LocalContext = null,
                IsCopyLocalContext = false,
                EventId = EventID.WazaDmgProc3,
                Handler = Handler_Sniper,
            }
        };
        return (table, (uint)table.Length);
    }

    private static void Handler_Sniper(EventHandlerArgs args, uint pokeID)
    {
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != (int)pokeID) return;
        // Any non-zero CriticalFlag counts as a critical hit and multiplies Ratio by 1.5.
        if (HandlerCommon.GetEventVar(args, EventVarLabel.CriticalFlag) != 0)
            HandlerCommon.MulEventVar(args, EventVarLabel.Ratio, Fx32.FromDouble(1.5));
    }

    // --- かそく (ADD_Kasoku) ---

    private static (EventHandlerTable[] table, uint count) ADD_Kasoku()
    {
        var table = new EventHandlerTable[]
        {
            new()
            {
                LocalContext = null,
                IsCopyLocalContext = false,
                EventId = EventID.TurncheckEnd,
                Handler = Handler_Kasoku,
            }
        };
        return (table, (uint)table.Length);
    }

    /// <summary>
    /// Raises this unit's own speed by one rank at the end of the turn, with the ability window
    /// shown.
    /// </summary>
    private static void Handler_Kasoku(EventHandlerArgs args, uint pokeID)
    {
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != (int)pokeID) return;
        // ContFlag.ActionDone must be set on the unit, so a turn in which it did not act gives no
        // boost.
        if (!HandlerCommon.GetUnitParam(args, pokeID).CONTFLAG_Get(ContFlag.ActionDone)) return;

        var desc = new FromEventRankEffectDescription();
        desc.PokeID = (byte)pokeID;
        desc.IsDisplayTokuseiWindow = true;
        desc.RankType = WazaRankEffect.Speed;
        desc.RankVolume = 1;
        // TargetPokeCount and the first TargetPokeID slot go together: a single target, which is
        // the holder itself.
        desc.TargetPokeCount = 1;
        desc.TargetPokeID[0] = (byte)pokeID;
        HandlerCommon.RankEffect(args, desc);
    }

    // =========================================================================
    // Group 3 — 威力操作 / 補助
    // =========================================================================

    // --- もうか / げきりゅう / しんりょく / むしのしらせ (HP border types) ---

    private static void CommonHpBorderPowerup(EventHandlerArgs args, uint pokeID, PokeType wazaType)
    {
        // Shared by Mouka, Gekiryu, Sinryoku and MusinoSirase; each passes its own move type and
        // the rest of the logic is identical.
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != (int)pokeID) return;
        var unit = HandlerCommon.GetUnitParam(args, pokeID);
        // The threshold comes from QuotMaxHP_Zero with the unit's max HP and divisor 3. The test
        // is <=, so HP exactly at the threshold already qualifies.
        uint threshold = HandlerCommon.GetBattleCalc(args).QuotMaxHP_Zero(unit.GetMaxHP(), 3u);
        uint hp = unit.GetHP();
        // Low HP and a matching move type are both required; only then is Ratio multiplied by 1.5.
        if (hp <= threshold && HandlerCommon.GetEventVar(args, EventVarLabel.WazaType) == (int)wazaType)
            HandlerCommon.MulEventVar(args, EventVarLabel.Ratio, Fx32.FromDouble(1.5));
    }

    // --- こんじょう (ADD_Konjou) ---

    private static (EventHandlerTable[] table, uint count) ADD_Konjou()
    {
        var table = new EventHandlerTable[]
        {
            new()
            {
                LocalContext = null,
                IsCopyLocalContext = false,
                EventId = EventID.AttackerPower,
                Handler = Handler_Konjou,
            }
        };
        return (table, (uint)table.Length);
    }

    private static void Handler_Konjou(EventHandlerArgs args, uint pokeID)
    {
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != (int)pokeID) return;
        var unit = HandlerCommon.GetUnitParam(args, pokeID);
        // A unit with no status returns here. Any other status combined with a physical move
        // multiplies Ratio by 1.5 and writes 1 into FlagForceCriticalRank1.
        if (unit.GetPokeSick() == PokeSick.None) return;
        var damageType = (WazaDamageType)HandlerCommon.GetEventVar(args, EventVarLabel.DamageType);
        if (damageType != WazaDamageType.Physic) return;
        HandlerCommon.MulEventVar(args, EventVarLabel.Ratio, Fx32.FromDouble(1.5));
        HandlerCommon.RewriteEventVar(args, EventVarLabel.FlagForceCriticalRank1, 1);
    }

    // --- プラス/マイナス (ADD_Plus) ---

    private static (EventHandlerTable[] table, uint count) ADD_Plus()
    {
        var table = new EventHandlerTable[]
        {
            new()
            {
                LocalContext = null,
                IsCopyLocalContext = false,
                EventId = EventID.AttackerPower,
                Handler = Handler_PlusMinus,
            }
        };
        return (table, (uint)table.Length);
    }

    private static void Handler_PlusMinus(EventHandlerArgs args, uint pokeID)
    {
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != (int)pokeID) return;
        // Check if ally has プラス or マイナス
        if (!CheckExistTokuseiFriend(args, pokeID, TokuseiNo.Purasu) &&
            !CheckExistTokuseiFriend(args, pokeID, TokuseiNo.Mainasu))
            return;
        // With a qualifying ally present, only special moves are scaled, by TOK_PLUS_POWRATIO.
        var damageType = (WazaDamageType)HandlerCommon.GetEventVar(args, EventVarLabel.DamageType);
        if (damageType == WazaDamageType.Special)
            HandlerCommon.MulEventVar(args, EventVarLabel.Ratio, TOK_PLUS_POWRATIO);
    }

    /// <summary>
    /// Returns true as soon as one unit other than the holder has the given ability in effect. The
    /// units checked come from the holder's side expansion. Returns false when the holder has no
    /// field position or no such unit is found.
    /// </summary>
    private static bool CheckExistTokuseiFriend(EventHandlerArgs args, uint pokeID, TokuseiNo tokuseiID)
    {
        var pokePos = HandlerCommon.PokeIDtoPokePos(args, pokeID);
        if (pokePos == PokePosition.Null) return false;
        // The expansion type BothAllyWithoutPH, anchored at the holder's position, decides which
        // positions are turned into ids.
        var exp = new ExPokePos(ExPosType.BothAllyWithoutPH, pokePos);
        // Six bytes on the stack receive the expanded ids, and only the first count entries are
        // read.
        Span<byte> ids = stackalloc byte[6];
        byte count = HandlerCommon.ExpandExistPokeID(args, exp, ids);
        for (byte i = 0; i < count; i++)
        {
            // The holder's own id is skipped, so its own ability never counts as an ally's.
            if (ids[i] == pokeID) continue;
            var unit = HandlerCommon.GetUnitParam(args, ids[i]);
            // GetEffectiveTokuseiNo is compared, so what matters is the ability currently in
            // effect on that unit.
            if (unit.GetEffectiveTokuseiNo() == tokuseiID)
                return true;
        }
        return false;
    }

    // --- てきおうりょく (ADD_Tekiouryoku) ---

    private static (EventHandlerTable[] table, uint count) ADD_Tekiouryoku()
    {
        var table = new EventHandlerTable[]
        {
            new()
            {
                LocalContext = null,
                IsCopyLocalContext = false,
                EventId = EventID.TypematchRatio,
                Handler = Handler_Tekiouryoku,
            }
        };
        return (table, (uint)table.Length);
    }

    private static void Handler_Tekiouryoku(EventHandlerArgs args, uint pokeID)
    {
        // Filters on the subject id instead of PokeIdAtk, because TypematchRatio reports the unit
        // in the PokeId slot.
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != (int)pokeID) return;
        if (HandlerCommon.GetEventVar(args, EventVarLabel.TypematchFlag) == 0) return;
        // Overwrites TokuseiRatio with the raw fixed-point value of 2.0 instead of multiplying,
        // and only when TypematchFlag is non-zero.
        HandlerCommon.RewriteEventVar(args, EventVarLabel.TokuseiRatio, Fx32.FromDouble(2.0).Raw);
    }

    // --- トランジスタ (ADD_Transistor) ---

    private static (EventHandlerTable[] table, uint count) ADD_Transistor()
    {
        var table = new EventHandlerTable[]
        {
            new()
            {
                LocalContext = null,
                IsCopyLocalContext = false,
                EventId = EventID.AttackerPower,
                Handler = Handler_Transistor,
            }
        };
        return (table, (uint)table.Length);
    }

    private static void Handler_Transistor(EventHandlerArgs args, uint pokeID)
    {
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != (int)pokeID) return;
        // Electric-type moves by this unit multiply Ratio by 1.5; any other type is left alone.
        if (HandlerCommon.GetEventVar(args, EventVarLabel.WazaType) == (int)PokeType.Electric)
            HandlerCommon.MulEventVar(args, EventVarLabel.Ratio, Fx32.FromDouble(1.5));
    }

    // --- りゅうのあぎと (ADD_RyuunoAgito) ---

    private static (EventHandlerTable[] table, uint count) ADD_RyuunoAgito()
    {
        var table = new EventHandlerTable[]
        {
            new()
            {
                LocalContext = null,
                IsCopyLocalContext = false,
                EventId = EventID.AttackerPower,
                Handler = Handler_RyuunoAgito,
            }
        };
        return (table, (uint)table.Length);
    }

    private static void Handler_RyuunoAgito(EventHandlerArgs args, uint pokeID)
    {
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != (int)pokeID) return;
        // Dragon-type moves by this unit multiply Ratio by 1.5; any other type is left alone.
        if (HandlerCommon.GetEventVar(args, EventVarLabel.WazaType) == (int)PokeType.Dragon)
            HandlerCommon.MulEventVar(args, EventVarLabel.Ratio, Fx32.FromDouble(1.5));
    }

    // --- もうか (ADD_Mouka) ---

    private static (EventHandlerTable[] table, uint count) ADD_Mouka()
    {
        var table = new EventHandlerTable[]
        {
            new()
            {
                LocalContext = null,
                IsCopyLocalContext = false,
                EventId = EventID.AttackerPower,
                Handler = Handler_Mouka,
            }
        };
        return (table, (uint)table.Length);
    }

    private static void Handler_Mouka(EventHandlerArgs args, uint pokeID)
    {
        // Fire moves; the HP border test is done in CommonHpBorderPowerup.
        CommonHpBorderPowerup(args, pokeID, PokeType.Fire);
    }

    // --- げきりゅう (ADD_Gekiryu) ---

    private static (EventHandlerTable[] table, uint count) ADD_Gekiryu()
    {
        var table = new EventHandlerTable[]
        {
            new()
            {
                LocalContext = null,
                IsCopyLocalContext = false,
                EventId = EventID.AttackerPower,
                Handler = Handler_Gekiryu,
            }
        };
        return (table, (uint)table.Length);
    }

    private static void Handler_Gekiryu(EventHandlerArgs args, uint pokeID)
    {
        // Water moves; the HP border test is done in CommonHpBorderPowerup.
        CommonHpBorderPowerup(args, pokeID, PokeType.Water);
    }

    // --- しんりょく (ADD_Sinryoku) ---

    private static (EventHandlerTable[] table, uint count) ADD_Sinryoku()
    {
        var table = new EventHandlerTable[]
        {
            new()
            {
                LocalContext = null,
                IsCopyLocalContext = false,
                EventId = EventID.AttackerPower,
                Handler = Handler_Sinryoku,
            }
        };
        return (table, (uint)table.Length);
    }

    private static void Handler_Sinryoku(EventHandlerArgs args, uint pokeID)
    {
        // Grass moves; the HP border test is done in CommonHpBorderPowerup.
        CommonHpBorderPowerup(args, pokeID, PokeType.Grass);
    }

    // --- むしのしらせ (ADD_MusinoSirase) ---

    private static (EventHandlerTable[] table, uint count) ADD_MusinoSirase()
    {
        var table = new EventHandlerTable[]
        {
            new()
            {
                LocalContext = null,
                IsCopyLocalContext = false,
                EventId = EventID.AttackerPower,
                Handler = Handler_MusinoSirase,
            }
        };
        return (table, (uint)table.Length);
    }

    private static void Handler_MusinoSirase(EventHandlerArgs args, uint pokeID)
    {
        // Bug moves; the HP border test is done in CommonHpBorderPowerup.
        CommonHpBorderPowerup(args, pokeID, PokeType.Bug);
    }

    // --- とうそうしん (ADD_Tousousin) ---

    private static (EventHandlerTable[] table, uint count) ADD_Tousousin()
    {
        var table = new EventHandlerTable[]
        {
            new()
            {
                LocalContext = null,
                IsCopyLocalContext = false,
                EventId = EventID.WazaPower,
                Handler = Handler_Tousousin,
            }
        };
        return (table, (uint)table.Length);
    }

    /// <summary>
    /// Compares attacker and defender sex at WazaPower: the same sex multiplies WazaPowerRatio by
    /// 1.25, a different sex by 0.75. If either sex is Unknown, nothing changes. Example: a ratio
    /// applied to a power of 80 gives 100 for the same sex and 60 for the opposite.
    /// </summary>
    private static void Handler_Tousousin(EventHandlerArgs args, uint pokeID)
    {
        if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != (int)pokeID) return;
        // The defender id is read from PokeIdDef, cast to uint and looked up the same way as the
        // attacker.
        var defPokeID = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef);
        var unit = HandlerCommon.GetUnitParam(args, pokeID);
        var defUnit = HandlerCommon.GetUnitParam(args, defPokeID);
        var sex = unit.GetSex();
        var defSex = defUnit.GetSex();
        if (sex == Sex.Unknown || defSex == Sex.Unknown) return;
        if (sex == defSex)
            HandlerCommon.MulEventVar(args, EventVarLabel.WazaPowerRatio, Fx32.FromDouble(1.25));
        else
            HandlerCommon.MulEventVar(args, EventVarLabel.WazaPowerRatio, Fx32.FromDouble(0.75));
    }

    // --- テクニシャン (ADD_Technician) ---

    private static (EventHandlerTable[] table, uint count) ADD_Technician()
    {
        var table = new EventHandlerTable[]
        {
            new()
            {
                LocalContext = null,
                IsCopyLocalContext = false,
                EventId = EventID.WazaPower,
                Handler = Handler_Technician,
            }
        };
        return (table, (uint)table.Length);
    }

    private static void Handler_Technician(EventHandlerArgs args, uint pokeID)
    {
        if (!IsPOKEID_ATK(args, pokeID)) return;
        uint power = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.WazaPower);
        // The boundary is inclusive: a power of 60 qualifies for TOK_TECHNICIAN_POWRATIO, a power
        // of 61 does not.
        if (power <= 60)
            HandlerCommon.MulEventVar(args, EventVarLabel.WazaPowerRatio, TOK_TECHNICIAN_POWRATIO);
    }

    // --- てつのこぶし (ADD_TetunoKobusi) ---

    private static (EventHandlerTable[] table, uint count) ADD_TetunoKobusi()
    {
        var table = new EventHandlerTable[]
        {
            new()
            {
                LocalContext = null,
                IsCopyLocalContext = false,
                EventId = EventID.WazaPower,
                Handler = Handler_TetunoKobusi,
            }
        };
        return (table, (uint)table.Length);
    }

    private static void Handler_TetunoKobusi(EventHandlerArgs args, uint pokeID)
    {
        if (!IsPOKEID_ATK(args, pokeID)) return;
        // WazaId is narrowed through ushort before the enum cast, and IsPunch on the battle calc
        // decides whether the move qualifies.
        var wazaNo = (WazaNo)(ushort)HandlerCommon.GetEventVar(args, EventVarLabel.WazaId);
        var calc = HandlerCommon.GetBattleCalc(args);
        if (calc.IsPunch(wazaNo))
            HandlerCommon.MulEventVar(args, EventVarLabel.WazaPowerRatio, TOK_TETUNOKOBUSI_POWRATIO);
    }

    // --- すてみ (ADD_Sutemi) ---

    private static (EventHandlerTable[] table, uint count) ADD_Sutemi()
    {
        // Registers Handler_Sutemi on WazaPower, like the other power-scaling builders in this
        // group.
        var table = new EventHandlerTable[]
        {
            new()
            {
                LocalContext = null,
                IsCopyLocalContext = false,
                EventId = EventID.WazaPower,
                Handler = Handler_Sutemi,
            }
        };
        return (table, (uint)table.Length);
    }
}
