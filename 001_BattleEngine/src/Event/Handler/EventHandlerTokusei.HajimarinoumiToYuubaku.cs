/*
 * Defines the event-handler tables and handlers for one group of abilities in the battle engine's
 * ability dispatch. Each ADD_ method builds an array that pairs event IDs with static handlers and
 * returns it with its length. The engine then calls each handler with the event arguments and the
 * ID of the Pokémon that owns the ability. Most handlers first compare that owner ID with a
 * Pokémon ID read from the event variables, and return when the event concerns someone else. They
 * act by rewriting event variables or by filling a description object and passing it to a
 * HandlerCommon action such as Damage, RecoverHP, CureSick, RankEffect or ChangeWeather.
 */
using BattleEngine.Core.Types;
using BattleEngine.Daldedor.Unit;
using BattleEngine.Section;
using BattleEngine.Core.Math;
using BattleEngine.Daldedor.Status;

namespace BattleEngine.Event.Handler
{
    /// <summary>
    /// とくせい ハンドラテーブル全テーブル定義
    /// </summary>
    public static partial class EventHandlerTokusei
    {
        // ======================================================
        // とくせい ハンドラ定義 ここから
        // ======================================================

        /// <summary>
        /// とくせいハンドラ定義：とくせい「はじまりのうみ」
        /// </summary>
        private static (EventHandlerTable[] handlers, uint count) ADD_Hajimarinoumi()
        {
            // Two events start the rain: the owner entering the field, and the ability being
            // gained after a change. Five events can end it: leaving, losing the ability, being
            // swapped out, fainting, or having the ability disabled.
            EventHandlerTable[] TableHajimarinoumi = new[]
            {
                new EventHandlerTable
                {
                    // Entering the field and gaining the ability share one handler, so both routes
                    // set the same weather the same way.
                    EventId = EventID.MemberIn,
                    Handler = Handler_Hajimarinoumi,
                },
                new EventHandlerTable
                {
                    EventId = EventID.ChangeTokuseiAfter,
                    Handler = Handler_Hajimarinoumi,
                },
                new EventHandlerTable
                {
                    EventId = EventID.MemberOutFixed,
                    Handler = Handler_Hajimarinoumi_Stop,
                },
                new EventHandlerTable
                {
                    EventId = EventID.ChangeTokuseiBefore,
                    Handler = Handler_Hajimarinoumi_Stop,
                },
                new EventHandlerTable
                {
                    EventId = EventID.ChangePokeBefore,
                    Handler = Handler_Hajimarinoumi_Stop,
                },
                new EventHandlerTable
                {
                    EventId = EventID.NotifyDead,
                    Handler = Handler_Hajimarinoumi_Stop,
                },
                new EventHandlerTable
                {
                    EventId = EventID.TokuseiDisable,
                    Handler = Handler_Hajimarinoumi_Stop,
                },
            };

            // The count is the array length cast to uint, so it always matches the table, even if
            // entries are added or removed.
            return (TableHajimarinoumi, (uint)TableHajimarinoumi.Length);
        }

        /// <summary>
        /// Runs only for the owner's own event. Common_WeatherChange receives HeavyRain along with
        /// the 0 and true arguments, which the other two weather abilities in this file pass as
        /// well.
        /// </summary>
        private static void Handler_Hajimarinoumi(EventHandlerArgs args, uint pokeID)
        {
            // このとくせいをもつものがポケモンの場合
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != pokeID) return;

            // 天気を降らす
            Common_WeatherChange(args, pokeID, BattleWeather.HeavyRain, 0, true);
        }

        /// <summary>
        /// The rain is not ended just because this Pokémon leaves. Common_CheckTokusei is asked
        /// whether the ability is still present, and HeavyRain is stopped only when that check
        /// returns false. That way, another holder on the field keeps the weather going.
        /// </summary>
        private static void Handler_Hajimarinoumi_Stop(EventHandlerArgs args, uint pokeID)
        {
            // このとくせいをもつものがポケモンの場合
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != pokeID) return;

            // とくせいを持つポケモンが1体もいない場合
            if (!Common_CheckTokusei(args, pokeID, TokuseiNo.Hazimarinoumi))
            {
                // 天気をやめる
                Common_WeatherStop(args, pokeID, BattleWeather.HeavyRain);
            }
        }

        /// <summary>
        /// とくせいハンドラ定義：とくせい「おわりのだいち」
        /// </summary>
        private static (EventHandlerTable[] handlers, uint count) ADD_Owarinodaiti()
        {
            // Same seven-entry layout as the rain table, but for HarshSunlight and its own pair of
            // handlers.
            EventHandlerTable[] TableOwarinodaiti = new[]
            {
                new EventHandlerTable
                {
                    // Entering the field and gaining the ability both start the sunlight through
                    // Handler_Owarinodaiti.
                    EventId = EventID.MemberIn,
                    Handler = Handler_Owarinodaiti,
                },
                new EventHandlerTable
                {
                    EventId = EventID.ChangeTokuseiAfter,
                    Handler = Handler_Owarinodaiti,
                },
                new EventHandlerTable
                {
                    EventId = EventID.MemberOutFixed,
                    Handler = Handler_Owarinodaiti_Stop,
                },
                new EventHandlerTable
                {
                    EventId = EventID.ChangeTokuseiBefore,
                    Handler = Handler_Owarinodaiti_Stop,
                },
                new EventHandlerTable
                {
                    EventId = EventID.ChangePokeBefore,
                    Handler = Handler_Owarinodaiti_Stop,
                },
                new EventHandlerTable
                {
                    EventId = EventID.NotifyDead,
                    Handler = Handler_Owarinodaiti_Stop,
                },
                new EventHandlerTable
                {
                    EventId = EventID.TokuseiDisable,
                    Handler = Handler_Owarinodaiti_Stop,
                },
            };

            // The returned count comes from the array itself, so it cannot drift from the number
            // of entries.
            return (TableOwarinodaiti, (uint)TableOwarinodaiti.Length);
        }

        /// <summary>
        /// Same steps as the rain starter, with HarshSunlight as the weather.
        /// </summary>
        private static void Handler_Owarinodaiti(EventHandlerArgs args, uint pokeID)
        {
            // このとくせいをもつものがポケモンの場合
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != pokeID) return;

            // 天気を降らす
            Common_WeatherChange(args, pokeID, BattleWeather.HarshSunlight, 0, true);
        }

        /// <summary>
        /// Ends HarshSunlight only when Common_CheckTokusei reports no remaining holder of
        /// Owarinodaiti. Without that check, one holder leaving would clear sunlight that another
        /// holder still keeps up.
        /// </summary>
        private static void Handler_Owarinodaiti_Stop(EventHandlerArgs args, uint pokeID)
        {
            // このとくせいをもつものがポケモンの場合
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != pokeID) return;

            // とくせいを持つポケモンが1体もいない場合
            if (!Common_CheckTokusei(args, pokeID, TokuseiNo.Owarinodaiti))
            {
                // 天気をやめる
                Common_WeatherStop(args, pokeID, BattleWeather.HarshSunlight);
            }
        }

        /// <summary>
        /// とくせいハンドラ定義：とくせい「デルタストリーム」
        /// </summary>
        private static (EventHandlerTable[] handlers, uint count) ADD_DeltaStream()
        {
            // Same start/stop layout once more, this time driving Turbulence through
            // Handler_DeltaStream and Handler_DeltaStream_Stop.
            EventHandlerTable[] TableDeltaStream = new[]
            {
                new EventHandlerTable
                {
                    // Entering and gaining the ability both raise Turbulence.
                    EventId = EventID.MemberIn,
                    Handler = Handler_DeltaStream,
                },
                new EventHandlerTable
                {
                    EventId = EventID.ChangeTokuseiAfter,
                    Handler = Handler_DeltaStream,
                },
                new EventHandlerTable
                {
                    EventId = EventID.MemberOutFixed,
                    Handler = Handler_DeltaStream_Stop,
                },
                new EventHandlerTable
                {
                    EventId = EventID.ChangeTokuseiBefore,
                    Handler = Handler_DeltaStream_Stop,
                },
                new EventHandlerTable
                {
                    EventId = EventID.ChangePokeBefore,
                    Handler = Handler_DeltaStream_Stop,
                },
                new EventHandlerTable
                {
                    EventId = EventID.NotifyDead,
                    Handler = Handler_DeltaStream_Stop,
                },
                new EventHandlerTable
                {
                    EventId = EventID.TokuseiDisable,
                    Handler = Handler_DeltaStream_Stop,
                },
            };

            // The table and its length are returned together for registration.
            return (TableDeltaStream, (uint)TableDeltaStream.Length);
        }

        /// <summary>
        /// Owner-only check, then Turbulence is started through the shared weather helper with the
        /// same extra arguments as the other two weather abilities.
        /// </summary>
        private static void Handler_DeltaStream(EventHandlerArgs args, uint pokeID)
        {
            // このとくせいをもつものがポケモンの場合
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != pokeID) return;

            // 天気を降らす
            Common_WeatherChange(args, pokeID, BattleWeather.Turbulence, 0, true);
        }

        /// <summary>
        /// The holder lookup uses TokuseiNo.Derutasutoriimu. Turbulence stops only when no holder
        /// remains.
        /// </summary>
        private static void Handler_DeltaStream_Stop(EventHandlerArgs args, uint pokeID)
        {
            // このとくせいをもつものがポケモンの場合
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != pokeID) return;

            // とくせいを持つポケモンが1体もいない場合
            if (!Common_CheckTokusei(args, pokeID, TokuseiNo.Derutasutoriimu))
            {
                // 天気をやめる
                Common_WeatherStop(args, pokeID, BattleWeather.Turbulence);
            }
        }

        /// <summary>
        /// とくせいハンドラ定義：とくせい「エアロック」 天気の影響をなくす
        /// </summary>
        private static (EventHandlerTable[] handlers, uint count) ADD_AirLock()
        {
            // Only two events are handled. Entering the field announces the effect, and every
            // WeatherCheck event is answered. No stop handlers are registered, so nothing here
            // undoes the effect when the owner leaves.
            EventHandlerTable[] TableAirLock = new[]
            {
                new EventHandlerTable
                {
                    // Runs when a Pokémon enters. The handler filters it down to the owner.
                    EventId = EventID.MemberIn,
                    Handler = Handler_AirLock_MemberIn,
                },
                new EventHandlerTable
                {
                    EventId = EventID.WeatherCheck,
                    Handler = Handler_AirLock_ChangeWeather,
                },
            };

            // The returned count is the table length, two.
            return (TableAirLock, (uint)TableAirLock.Length);
        }

        /// <summary>
        /// Other Pokémon entering are ignored. Only the owner's own entry sends the weather
        /// request.
        /// </summary>
        private static void Handler_AirLock_MemberIn(EventHandlerArgs args, uint pokeID)
        {
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != pokeID) return;

            // Asks for the weather to become None, with ByAirLock set and the ability window
            // shown. The weather actually on the field is not read here.
            FromEventChangeWeatherDescription desc = new()
            {
                UserPokeID = (byte)pokeID,
                IsDisplayTokuseiWindow = true,
                Weather = BattleWeather.None,
                ByAirLock = true,
            };

            // Prepares the success message before the request is sent. The 0 is passed to Setup
            // unexplained.
            desc.SuccessMessage.Setup(BattleStringType.Set, 0);

            // The change itself, including whether it goes through, is left to
            // HandlerCommon.ChangeWeather.
            HandlerCommon.ChangeWeather(args, desc);
        }

        /// <summary>
        /// No owner check is made, so the handler answers every WeatherCheck event it receives
        /// while it is registered.
        /// </summary>
        private static void Handler_AirLock_ChangeWeather(EventHandlerArgs args, uint pokeID)
        {
            // Writing 1 to CONTINUE_FLAG is this handler's whole reply to the weather check. The
            // caller decides what that flag means for the weather's effects.
            HandlerCommon.RewriteEventVar(args, EventVarLabel.CONTINUE_FLAG, 1);
        }

        /// <summary>
        /// とくせいハンドラ定義：とくせい「アイスボディ」 雪天時自然回復
        /// </summary>
        private static (EventHandlerTable[] handlers, uint count) ADD_IcoBody()
        {
            // A single WeatherReaction entry. That event is the only way this ability acts.
            EventHandlerTable[] TableIceBody =
            {
            new EventHandlerTable
            {
                // Any weather-reaction event reaches the handler, and Common_WeatherRecover does
                // the filtering.
                EventId = EventID.WeatherReaction,
                Handler = Handler_IceBody,
            },
            };

            // A one-entry table, so the count is 1.
            return (TableIceBody, (uint)TableIceBody.Length);
        }

        /// <summary>
        /// Passes Snow as the weather that allows recovery. The owner check and the heal amount are
        /// both left to Common_WeatherRecover.
        /// </summary>
        private static void Handler_IceBody(EventHandlerArgs args, uint pokeID)
        {
            // Changing the weather argument changes which weather triggers healing. The rain
            // version below differs only in this argument.
            Common_WeatherRecover(args, pokeID, BattleWeather.Snow);
        }

        /// <summary>
        /// とくせいハンドラ定義：とくせい「あめうけざら」 雨天時自然回復
        /// </summary>
        private static (EventHandlerTable[] handlers, uint count) ADD_AmeukeZara()
        {
            // The same one-entry WeatherReaction layout as the snow version.
            EventHandlerTable[] TableAmeukeZara =
            {
            new EventHandlerTable
            {
                // All weather-reaction events arrive here.
                EventId = EventID.WeatherReaction,
                Handler = Handler_AmeukeZara,
            },
            };

            // Returns the table with count 1.
            return (TableAmeukeZara, (uint)TableAmeukeZara.Length);
        }

        /// <summary>
        /// The same shared recovery helper as Handler_IceBody, keyed to Rain.
        /// </summary>
        private static void Handler_AmeukeZara(EventHandlerArgs args, uint pokeID)
        {
            // Rain is the only difference from the snow-healing handler.
            Common_WeatherRecover(args, pokeID, BattleWeather.Rain);
        }

        /// <summary>
        /// とくせいハンドラ定義：とくせい「サンパワー」
        /// 日本晴れ時に特攻1.5倍、天候ダメージ付き処理がある
        /// </summary>
        private static (EventHandlerTable[] handlers, uint count) ADD_SunPower()
        {
            // Two hooks: one for the per-turn weather reaction that deals self-damage, and one for
            // the attacker-power calculation that raises the attack stat.
            EventHandlerTable[] TableSunPower =
            {
            new EventHandlerTable
            {
                // The weather reaction leads to self-damage, while AttackerPower handles the stat
                // boost. Both check the same local-weather helper.
                EventId = EventID.WeatherReaction,
                Handler = Handler_SunPower_Weather,
            },
            new EventHandlerTable
            {
                EventId = EventID.AttackerPower,
                Handler = Handler_SunPower_AtkPower,
            },
            };

            // Returns the table with count 2.
            return (TableSunPower, (uint)TableSunPower.Length);
        }

        /// <summary>
        /// Exits for other Pokémon, and exits when CommonIsShineLocalWeather returns false for the
        /// owner. The sun test uses the owner's local weather rather than a global value.
        /// </summary>
        private static void Handler_SunPower_Weather(EventHandlerArgs args, uint pokeID)
        {
            // 持ち主以外は
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != pokeID) return;
            // Only when the owner's local weather counts as sun does the owner lose HP.
            if (!CommonIsShineLocalWeather(args, pokeID)) return;

            // HP8分の1減らす
            var unit = HandlerCommon.GetUnitParam(args, pokeID);
            // The battle calculator provides QuotMaxHP, which turns the original max HP into the
            // damage amount.
            var battleCalc = HandlerCommon.GetBattleCalc(args);

            // The original max HP is divided by 8 inside QuotMaxHP. The result is cast to ushort,
            // which the damage description expects.
            ushort damage = (ushort)battleCalc.QuotMaxHP(unit.GetOriginalMaxHP(), 8);

            // The ability window opens before the damage and closes after it, so the damage shows
            // inside the window.
            HandlerCommon.TokuseiWindow_In(args, pokeID);

            // The owner is both the source and the target. DamageCausePokeID is set to whoever
            // caused the weather, not to the owner.
            FromEventDamageDescription desc = new()
            {
                PokeID = (byte)pokeID,
                TargetPokeID = (byte)pokeID,
                Damage = damage,
                DamageCause = DamageCause.SunPower,
                DamageCausePokeID = HandlerCommon.GetWeatherCausePokeID(args),
            };

            // Applies the damage through the shared damage path, using SunPower as the cause.
            HandlerCommon.Damage(args, desc);

            // Closes the window that was opened above. Any early return would have to close it as
            // well.
            HandlerCommon.TokuseiWindow_Out(args, pokeID);
        }

        /// <summary>
        /// Acts only when the owner is the attacker and its local weather counts as sun. Otherwise
        /// the power ratio is left alone.
        /// </summary>
        private static void Handler_SunPower_AtkPower(EventHandlerArgs args, uint pokeID)
        {
            // このとくせいを持ったポケモンが攻撃ポケモンの場合のみ
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID) return;
            // Reuses the same local-sun test as the self-damage handler, so the boost and the HP
            // loss always need the same weather.
            if (!CommonIsShineLocalWeather(args, pokeID)) return;

            // ダメージタイプが特攻なら1.5倍
            if (HandlerCommon.GetEventVar(args, EventVarLabel.DamageType) == 2)
            {
                // The ratio is multiplied, not overwritten, so boosts written by other handlers
                // stack. For example, a ratio already at 1.0 becomes 1.5 here.
                HandlerCommon.MulEventVar(args, EventVarLabel.Ratio, Fx32.FromDouble(1.5));
            }
        }

        /// <summary>
        /// とくせいハンドラ定義：とくせい「りんぷん」 追加効果を受けない
        /// </summary>
        private static (EventHandlerTable[] handlers, uint count) ADD_Rinpun()
        {
            // Five hooks block secondary effects. Three write CONTINUE_FLAG (status, stat rank,
            // flinch) and two write CONTINUE_GUARD.
            EventHandlerTable[] TableRinpun =
            {
            new EventHandlerTable
            {
                // AddSick and AddRankTarget both require the owner to be the defender and someone
                // else to be the attacker.
                EventId = EventID.AddSick,
                Handler = Handler_Rinpun_Sick,
            },
            new EventHandlerTable
            {
                EventId = EventID.AddRankTarget,
                Handler = Handler_Rinpun_Rank,
            },
            new EventHandlerTable
            {
                EventId = EventID.ShrinkCheck,
                Handler = Handler_Rinpun_Shrink,
            },
            new EventHandlerTable
            {
                EventId = EventID.WazaDmgReactionPrev,
                Handler = Handler_Rinpun_Guard,
            },
            new EventHandlerTable
            {
                EventId = EventID.DamageprocEndHitPrev,
                Handler = Handler_Rinpun_GuardHitEnd,
            },
            };

            // Returns the table with count 5.
            return (TableRinpun, (uint)TableRinpun.Length);
        }

        /// <summary>
        /// The sick ID is read once and cast to WazaSick, so it can be compared with Bind below.
        /// </summary>
        private static void Handler_Rinpun_Sick(EventHandlerArgs args, uint pokeID)
        {
            // The raw int from the event variable is cast to the WazaSick enum on the next line.
            int dat = HandlerCommon.GetEventVar(args, EventVarLabel.SickId);
            // The cast lets the code name the single status kind that this guard lets through.
            var sick = (WazaSick)dat;

            // All three conditions must hold. The owner must be the defender, the attacker must be
            // someone else (so the owner's own moves still affect it), and the status must not be
            // Bind, which still goes through.
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef) == pokeID
                && HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID
                && sick != WazaSick.Bind)
            {
                // Setting CONTINUE_FLAG to 1 is how this handler blocks the status. No other
                // variable is changed.
                HandlerCommon.RewriteEventVar(args, EventVarLabel.CONTINUE_FLAG, 1);
            }
        }

        /// <summary>
        /// The same defender-and-not-self test as the status guard, but with no exception for any
        /// kind of rank change.
        /// </summary>
        private static void Handler_Rinpun_Rank(EventHandlerArgs args, uint pokeID)
        {
            // Rank changes from the owner's own moves are left alone. Only an opponent's rank
            // effect is answered.
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef) == pokeID
                && HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk) != pokeID)
            {
                // Marks the incoming rank change with the continue flag.
                HandlerCommon.RewriteEventVar(args, EventVarLabel.CONTINUE_FLAG, 1);
            }
        }

        /// <summary>
        /// Unlike the status and rank guards, only the defender ID is checked. The attacker is not
        /// compared.
        /// </summary>
        private static void Handler_Rinpun_Shrink(EventHandlerArgs args, uint pokeID)
        {
            // Answers the flinch check whenever the owner is the defender.
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef) == pokeID)
            {
                // Writes CONTINUE_FLAG to answer the flinch check.
                HandlerCommon.RewriteEventVar(args, EventVarLabel.CONTINUE_FLAG, 1);
            }
        }

        /// <summary>
        /// Runs before damage reactions. It sets CONTINUE_GUARD rather than CONTINUE_FLAG whenever
        /// the owner is the defender.
        /// </summary>
        private static void Handler_Rinpun_Guard(EventHandlerArgs args, uint pokeID)
        {
            // Only the defender ID is checked here.
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef) == pokeID)
            {
                // CONTINUE_GUARD is a separate variable from the flag used by the other three
                // guards.
                HandlerCommon.RewriteEventVar(args, EventVarLabel.CONTINUE_GUARD, 1);
            }
        }

        /// <summary>
        /// Sets the guard at the end of the hit only when the owner is among the targets and the
        /// move had exactly one target. Spread moves with two or more targets are left alone.
        /// </summary>
        private static void Handler_Rinpun_GuardHitEnd(EventHandlerArgs args, uint pokeID)
        {
            // CheckTargetPokeID is used instead of reading PokeIdDef, because this event is keyed
            // by the target list.
            if (HandlerCommon.CheckTargetPokeID(args, pokeID)
                && HandlerCommon.GetEventVar(args, EventVarLabel.TargetPokeCnt) == 1)
            {
                // Sets the same guard variable as Handler_Rinpun_Guard.
                HandlerCommon.RewriteEventVar(args, EventVarLabel.CONTINUE_GUARD, 1);
            }
        }

        /// <summary>
        /// とくせい「てんのめぐみ」 追加効果の発生率２倍
        /// </summary>
        private static (EventHandlerTable[] handlers, uint count) ADD_TennoMegumi()
        {
            // Three events share one doubling handler. The flinch event instead sets a flag
            // through its own handler.
            EventHandlerTable[] TableTennoMegumi =
            {
            new EventHandlerTable
            {
                // Status, rank and special additional-effect chances all go through
                // Handler_TennoMegumi.
                EventId = EventID.AddSick,
                Handler = Handler_TennoMegumi,
            },
            new EventHandlerTable
            {
                EventId = EventID.AddRankTarget,
                Handler = Handler_TennoMegumi,
            },
            new EventHandlerTable
            {
                EventId = EventID.SpAdditionalPer,
                Handler = Handler_TennoMegumi,
            },
            new EventHandlerTable
            {
                EventId = EventID.WazaShrinkPer,
                Handler = Handler_TennoMegumi_Shrink,
            },
            };

            // Returns the table with count 4.
            return (TableTennoMegumi, (uint)TableTennoMegumi.Length);
        }

        /// <summary>
        /// For any of the three chance events, doubles AddPer when the owner is the attacker.
        /// </summary>
        private static void Handler_TennoMegumi(EventHandlerArgs args, uint pokeID)
        {
            // このとくせいを持つポケモンが攻撃ポケモンのみ
            if (pokeID != HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk)) return;

            // 発生率を倍に
            int per = HandlerCommon.GetEventVar(args, EventVarLabel.AddPer) * 2;

            // No upper limit is applied in this code. For example, an AddPer of 30 is written back
            // as 60, and 60 becomes 120.
            HandlerCommon.RewriteEventVar(args, EventVarLabel.AddPer, per);
        }

        /// <summary>
        /// Flinch chance is not doubled here. Instead, a flag is raised for the caller to act on.
        /// </summary>
        private static void Handler_TennoMegumi_Shrink(EventHandlerArgs args, uint pokeID)
        {
            // このとくせいを持つポケモンが攻撃ポケモンのみ
            if (pokeID == HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk))
            {
                // SHRINK_DOUBLE_FLAG is set to 1 when the owner is the attacker.
                HandlerCommon.RewriteEventVar(args, EventVarLabel.SHRINK_DOUBLE_FLAG, 1);
            }
        }

        /// <summary>
        /// とくせい「うるおいボディ」 ターンチェック（状態異常回復）
        /// </summary>
        private static (EventHandlerTable[] handlers, uint count) ADD_UruoiBody()
        {
            // A single hook at the start of the turn check.
            EventHandlerTable[] TableUroiBody =
            {
            new EventHandlerTable
            {
                // The owner check is made inside the handler.
                EventId = EventID.TurncheckBegin,
                Handler = Handler_UruoiBody,
            },
        };

            // Returns the table with count 1.
            return (TableUroiBody, (uint)TableUroiBody.Length);
        }

        /// <summary>
        /// Three checks in order: owner, rain in the owner's local weather, and a status actually
        /// present. Only then is the status cured.
        /// </summary>
        private static void Handler_UruoiBody(EventHandlerArgs args, uint pokeID)
        {
            // The turn-check event is filtered to the owner.
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != pokeID) return;

            // 天気チェック
            var weather = HandlerCommon.GetLocalWeather(args, (byte)pokeID);

            // IsRainWeather decides which weather values count as rain, using the local weather
            // read for this Pokémon.
            if (!HandlerCommon.GetBattleCalc(args).IsRainWeather(weather)) return;

            // 状態異常チェック
            var unit = HandlerCommon.GetUnitParam(args, pokeID);

            // With no status there is nothing to cure, so the ability window is never opened.
            if (unit.GetPokeSick() == PokeSick.None) return;

            // 状態異常を治療する
            HandlerCommon.TokuseiWindow_In(args, pokeID);

            // Cures every status kind on the owner only. Because the window is bracketed by
            // TokuseiWindow_In and TokuseiWindow_Out around the call, IsDisplayTokuseiWindow is
            // not set in the description.
            CureSickDescription desc = new()
            {
                PokeID = (byte)pokeID,
                Sick = WazaSickExtended.AllPokeSick,
                TargetPokeCount = 1,
            };
            // TargetPokeID needs the owner in slot 0 to match TargetPokeCount = 1.
            desc.TargetPokeID[0] = (byte)pokeID;

            // The cure is applied inside the open window.
            HandlerCommon.CureSick(args, desc);

            // Closes the window opened before the cure.
            HandlerCommon.TokuseiWindow_Out(args, pokeID);
        }

        /// <summary>
        /// とくせい「だっぴ」 ターンチェック（状態異常回復）
        /// </summary>
        private static (EventHandlerTable[] handlers, uint count) ADD_Dappi()
        {
            // A single hook at the start of the turn check, the same as Uruoi Body, but with no
            // weather needed.
            EventHandlerTable[] TableDappi =
            {
            new EventHandlerTable
            {
                // The handler checks ownership, then whether a status exists, then rolls the
                // chance.
                EventId = EventID.TurncheckBegin,
                Handler = Handler_Dappi,
            },
        };

            // Returns the table with count 1.
            return (TableDappi, (uint)TableDappi.Length);
        }

        /// <summary>
        /// Owner check, then status check, then the chance roll. The roll happens only when a
        /// status is present.
        /// </summary>
        private static void Handler_Dappi(EventHandlerArgs args, uint pokeID)
        {
            // Other Pokémon's turn checks are skipped.
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != pokeID) return;

            // 状態異常チェック
            var unit = HandlerCommon.GetUnitParam(args, pokeID);

            // Healthy Pokémon return before any random number is drawn.
            if (unit.GetPokeSick() == PokeSick.None) return;

            // 33%の確率で状態異常を治療する
            if (!IsOccurPer(args, 100U / 3U)) return;     // 33%

            // The window is shown through IsDisplayTokuseiWindow rather than explicit In/Out
            // calls, so a cure that is not applied opens no window either.
            CureSickDescription desc = new()
            {
                PokeID = (byte)pokeID,
                IsDisplayTokuseiWindow = true,
                Sick = WazaSickExtended.AllPokeSick,
                TargetPokeCount = 1,
            };

            // Fills slot 0 to match TargetPokeCount = 1.
            desc.TargetPokeID[0] = (byte)pokeID;
            // Sends the all-status cure for the owner.
            HandlerCommon.CureSick(args, desc);
        }

        /// <summary>
        /// とくせい「ポイズンヒール」 状態異常ダメージに関わるもの
        /// </summary>
        private static (EventHandlerTable[] handlers, uint count) ADD_PoisonHeal()
        {
            // A single hook on status damage. The handler replaces the damage with healing.
            EventHandlerTable[] TablePoisonHeal =
            {
            new EventHandlerTable
            {
                // Runs when status damage is about to be applied.
                EventId = EventID.SickDamage,
                Handler = Handler_PoisonHeal,
            },
			};

            // Returns the table with count 1.
            return (TablePoisonHeal, (uint)TablePoisonHeal.Length);
        }

        /// <summary>
        /// Acts only on the owner's Poison damage. Any other status damage reaches the caller
        /// unchanged.
        /// </summary>
        private static void Handler_PoisonHeal(EventHandlerArgs args, uint pokeID)
        {
            // Ignores status-damage events for other Pokémon.
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeId) != pokeID) return;

            // The event's sick ID is cast to WazaSick so it can be compared with Poison.
            var sick = (WazaSick)HandlerCommon.GetEventVar(args, EventVarLabel.SickId);

            // 「どく」であるか？
            if (sick != WazaSick.Poison) return;

            // 回復量計算（最大HPの1/8 切捨て）
            var unit = HandlerCommon.GetUnitParam(args, pokeID);

            // The damage is zeroed first, so the poison deals nothing and the heal below replaces
            // it.
            HandlerCommon.RewriteEventVar(args, EventVarLabel.DAMAGE, 0);	// ダメージ量を0に

            // The heal amount comes from QuotMaxHP with divisor 8, the same call used for damage
            // elsewhere in this file.
            RecoverHPDescription desc = new()
            {
                UserPokeID = (byte)pokeID,
                TargetPokeID = (byte)pokeID,
                RecoverHP = (ushort)HandlerCommon.GetBattleCalc(args).QuotMaxHP(unit.GetOriginalMaxHP(), 8),
                IsDisplayTokuseiWindow = true,
            };

            // The heal runs with the ability window shown, through the description flag.
            HandlerCommon.RecoverHP(args, desc);
        }

        /// <summary>
        /// とくせい「カブトアーマー」 クリティカルチェックに関わるもの
        /// </summary>
        private static (EventHandlerTable[] handlers, uint count) ADD_KabutoArmor()
        {
            // A single hook on the critical-hit check.
            EventHandlerTable[] TableKabutoArmor =
            {
            new EventHandlerTable
            {
                // Runs during every critical check. The handler filters by the defender.
                EventId = EventID.CriticalCheck,
                Handler = Handler_KabutoArmor,
            },
			};

            // Returns the table with count 1.
            return (TableKabutoArmor, (uint)TableKabutoArmor.Length);
        }

        /// <summary>
        /// Answers the critical check only when the owner is the defender.
        /// </summary>
        private static void Handler_KabutoArmor(EventHandlerArgs args, uint pokeID)
        {
            // No attacker test is made, so the flag is set whoever is attacking.
            if (pokeID == HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef))
            {
                // Sets CONTINUE_FLAG as the response to the critical check.
                HandlerCommon.RewriteEventVar(args, EventVarLabel.CONTINUE_FLAG, 1);
            }
        }

        /// <summary>
        /// とくせい「きょううん」 クリティカルチェックに関わるもの
        /// </summary>
        private static (EventHandlerTable[] handlers, uint count) ADD_Kyouun()
        {
            // A single hook on the critical check, this time used by the attacker.
            EventHandlerTable[] TableKyouun =
            {
            new EventHandlerTable
            {
                // The handler filters by the attacker.
                EventId = EventID.CriticalCheck,
                Handler = Handler_Kyouun,
            },
			};

            // Returns the table with count 1.
            return (TableKyouun, (uint)TableKyouun.Length);
        }

        /// <summary>
        /// Raises the critical rank by one step when the owner is the attacker.
        /// </summary>
        private static void Handler_Kyouun(EventHandlerArgs args, uint pokeID)
        {
            // If the owner is not the attacker, the rank is left untouched.
            if (pokeID != HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk)) return;

            // Read-modify-write, so changes from other handlers are kept. For example, a rank of 1
            // becomes 2.
            int value = HandlerCommon.GetEventVar(args, EventVarLabel.CriticalRank) + 1;
            HandlerCommon.RewriteEventVar(args, EventVarLabel.CriticalRank, value);   // とくせいによる急所ランクアップ値を +1
        }

        /// <summary>
        /// とくせい「いかりのつぼ」 ダメージ計算後に決定する
        /// </summary>
        private static (EventHandlerTable[] handlers, uint count) ADD_IkarinoTubo()
        {
            // A single hook on the damage reaction after a move hits.
            EventHandlerTable[] TableIkarinoTubo =
            {
            new EventHandlerTable
            {
                // The handler requires the owner to be the defender, no substitute, and a critical
                // hit.
                EventId = EventID.WazaDmgReaction,
                Handler = Handler_IkarinoTubo,
            },
			};

            // Returns the table with count 1.
            return (TableIkarinoTubo, (uint)TableIkarinoTubo.Length);
        }

        /// <summary>
        /// The owner must be the defender, and no substitute flag may be set. A hit on a substitute
        /// does not trigger the ability.
        /// </summary>
        private static void Handler_IkarinoTubo(EventHandlerArgs args, uint pokeID)
        {
            // Both the defender match and a zero MigawariFlag are needed to go on.
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef) != pokeID
                || HandlerCommon.GetEventVar(args, EventVarLabel.MigawariFlag) != 0) return;

            // クリティカルに成功したかチェック
            if (HandlerCommon.GetEventVar(args, EventVarLabel.CriticalFlag) == 0) return;

            // RankEffectUpLimit is called on the owner's attack rank. It is asked twice, once for
            // the gate and once for the amount.
            var unit = HandlerCommon.GetUnitParam(args, pokeID);
            // When this value is 0 or less, the handler returns and no rank effect is sent.
            int atkRank = unit.RankEffectUpLimit(ValueID.AttackRank);

            // 攻撃ランクが最大値（+6）でなければランクを上げる
            if (atkRank <= 0) return;

            // RankVolume is the same value RankEffectUpLimit returned for the gate. The ability
            // window, the special fail message and a custom message are enabled, and the standard
            // message is turned off.
            FromEventRankEffectDescription desc = new()
            {
                PokeID = (byte)pokeID,
                RankType = WazaRankEffect.Attack,
                RankVolume = (sbyte)unit.RankEffectUpLimit(ValueID.AttackRank),
                IsSpFailMessageDisplay = true,
                TargetPokeCount = 1,
                IsStandardMessageDisable = true,
                IsDisplayTokuseiWindow = true,
            };
            // Slot 0 holds the owner, matching TargetPokeCount = 1.
            desc.TargetPokeID[0] = (byte)pokeID;
            // The custom message replaces the standard one that was turned off above. The 0 passed
            // to Setup is unexplained.
            desc.Message.Setup(BattleStringType.Set, 0);
            // The owner ID is the message's single argument.
            desc.Message.AddArg((int)pokeID);

            // Applying the change, and failing at the limit, is left to HandlerCommon.RankEffect.
            HandlerCommon.RankEffect(args, desc);
        }

        /// <summary>
        /// とくせい「どくのトゲ」
        /// </summary>
        private static (EventHandlerTable[] handlers, uint count) ADD_DokunoToge()
        {
            // A single damage-reaction hook that may poison the attacker on contact.
            EventHandlerTable[] TableDokunoToge =
            {
            new EventHandlerTable
            {
                // All checks on defender, substitute and contact are left to Common_TouchAddSick.
                EventId = EventID.WazaDmgReaction,
                Handler = Handler_DokunoToge,
            },
			};

            // Returns the table with count 1.
            return (TableDokunoToge, (uint)TableDokunoToge.Length);
        }

        /// <summary>
        /// Unlike Meromero Body and Housi, no ID or substitute check is made here before calling
        /// the shared contact helper.
        /// </summary>
        private static void Handler_DokunoToge(EventHandlerArgs args, uint pokeID)
        {
            // Held as a PokeSick so MakeDefaultPokeSickCont can use it. It is cast to WazaSick for
            // the helper call.
            var type = PokeSick.Poison;

            // どく状態異常付加
            var unit = HandlerCommon.GetUnitParam(args, pokeID);
            // The default duration data is built from the owner's unit, not the attacker's.
            var cond = HandlerCommon.GetBattleCalc(args).MakeDefaultPokeSickCont(type, unit);

            // The 30 passed here is the same value used by the other contact-status abilities in
            // this file.
            Common_TouchAddSick(args, pokeID, (WazaSick)type, cond, 30);
        }

        /// <summary>
        /// とくせい「せいでんき」
        /// </summary>
        private static (EventHandlerTable[] handlers, uint count) ADD_Seidenki()
        {
            // A single damage-reaction hook for paralysis on contact.
            EventHandlerTable[] TableSeidenki =
            {
            new EventHandlerTable
            {
                // The handler goes straight to the shared contact helper.
                EventId = EventID.WazaDmgReaction,
                Handler = Handler_Seidenki,
            },
			};

            // Returns the table with count 1.
            return (TableSeidenki, (uint)TableSeidenki.Length);
        }

        /// <summary>
        /// Same shape as Dokuno Toge. It builds the status data and hands everything to
        /// Common_TouchAddSick.
        /// </summary>
        private static void Handler_Seidenki(EventHandlerArgs args, uint pokeID)
        {
            // Held as a WazaSick for the helper. MakeDefaultPokeSickCont receives
            // PokeSick.Paralysis directly instead of a cast.
            const WazaSick type = WazaSick.Paralysis;

            // まひ状態異常付加
            var unit = HandlerCommon.GetUnitParam(args, pokeID);
            // The duration data comes from the owner's unit.
            var cond = HandlerCommon.GetBattleCalc(args)
                .MakeDefaultPokeSickCont(PokeSick.Paralysis, unit);

            // The value 30 matches the other contact abilities.
            Common_TouchAddSick(args, pokeID, type, cond, 30);
        }

        /// <summary>
        /// とくせい「ほのおのからだ」
        /// </summary>
        private static (EventHandlerTable[] handlers, uint count) ADD_HonoNoKarada()
        {
            // A single damage-reaction hook for burn on contact.
            EventHandlerTable[] TableHonoNoKarada =
            {
            new EventHandlerTable
            {
                // The handler defers every check to the contact helper.
                EventId = EventID.WazaDmgReaction,
                Handler = Handler_HonoNoKarada,
            },
			};

            // Returns the table with count 1.
            return (TableHonoNoKarada, (uint)TableHonoNoKarada.Length);
        }

        /// <summary>
        /// Same shape as Dokuno Toge, with Burn.
        /// </summary>
        private static void Handler_HonoNoKarada(EventHandlerArgs args, uint pokeID)
        {
            // Held as a PokeSick for the status data, and cast to WazaSick when passed to the
            // helper.
            const PokeSick type = PokeSick.Burn;

            // やけど状態異常付加
            var unit = HandlerCommon.GetUnitParam(args, pokeID);
            // The status data is built from the owner's unit.
            var cond = HandlerCommon.GetBattleCalc(args).MakeDefaultPokeSickCont(type, unit);

            // Passes the same 30 as the other contact abilities.
            Common_TouchAddSick(args, pokeID, (WazaSick)type, cond, 30);
        }

        /// <summary>
        /// とくせい「メロメロボディ」
        /// </summary>
        private static (EventHandlerTable[] handlers, uint count) ADD_MeromeroBody()
        {
            // A single damage-reaction hook for infatuation on contact.
            EventHandlerTable[] TableMeromeroBody =
            {
            new EventHandlerTable
            {
                // The handler makes its own checks before the contact helper.
                EventId = EventID.WazaDmgReaction,
                Handler = Handler_MeromeroBody,
            },
			};

            // Returns the table with count 1.
            return (TableMeromeroBody, (uint)TableMeromeroBody.Length);
        }

        /// <summary>
        /// The owner must be the defender with no substitute. Then the attacker's sex must differ
        /// from the owner's, with neither being Unknown.
        /// </summary>
        private static void Handler_MeromeroBody(EventHandlerArgs args, uint pokeID)
        {
            // Hits on a substitute return early.
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef) != pokeID
                || HandlerCommon.GetEventVar(args, EventVarLabel.MigawariFlag) != 0) return;

            // 戦闘不能チェック
            if (HandlerCommon.CheckShowDown(args)) return;

            // 性別から状態異常を付加できるかチェック
            var uid = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk);

            // The owner's unit is used both for the sex comparison and for building the status
            // data below.
            var unitDef = HandlerCommon.GetUnitParam(args, pokeID);
            // The attacker's unit, looked up by PokeIdAtk, is used only for its sex.
            var unitAtk = HandlerCommon.GetUnitParam(args, uid);

            var sexDef = unitDef.GetSex();
            var sexUsr = unitAtk.GetSex();

            // Pairs where either sex is Unknown, or both are the same, are skipped.
            if (sexDef == Sex.Unknown || sexUsr == Sex.Unknown || sexDef == sexUsr) return;

            // 性別が違ったら「メロメロ」付加
            var cond = HandlerCommon.GetBattleCalc(args).MakeDefaultWazaSickCont(WazaSick.Infatuation, unitDef);

            // Uses MakeDefaultWazaSickCont because Infatuation is a move-level status, unlike the
            // PokeSick kinds above.
            Common_TouchAddSick(args, pokeID, WazaSick.Infatuation, cond, 30);
        }

        /// <summary>
        /// とくせい「ほうし」
        /// </summary>
        private static (EventHandlerTable[] handlers, uint count) ADD_Housi()
        {
            // A single damage-reaction hook that picks one of three statuses at random.
            EventHandlerTable[] TableHousi =
            {
            new EventHandlerTable
            {
                // The handler makes the defender, substitute, type, ability and item checks.
                EventId = EventID.WazaDmgReaction,
                Handler = Handler_Housi,
            },
			};

            // Returns the table with count 1.
            return (TableHousi, (uint)TableHousi.Length);
        }

        /// <summary>
        /// The owner must be the defender with no substitute. A Grass-type attacker, one whose
        /// active ability is Bouzin, or one holding BOUZINGOOGURU is left alone.
        /// </summary>
        private static void Handler_Housi(EventHandlerArgs args, uint pokeID)
        {
            // Hits on a substitute return early.
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef) != pokeID
                || HandlerCommon.GetEventVar(args, EventVarLabel.MigawariFlag) != 0) return;

            // 相手が「くさタイプ」以外で、とくせいが「ぼうじん」でないことをチェック
            // 攻撃相手のポケモンユニット取得
            var uid = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk);
            // The attacker's unit is used for the type and ability checks.
            var unit = HandlerCommon.GetUnitParam(args, uid);

            // GetEffectiveTokuseiNo is used, so an ability that is currently suppressed or
            // replaced is not counted.
            if (unit.IsMatchType(PokeType.Grass) ||
                unit.GetEffectiveTokuseiNo() == TokuseiNo.Bouzin) return;

            // 攻撃相手の持ち物をチェック
            int tmpitem = HandlerCommon.GetUsableItem(args, uid);

            // Only an item that GetUsableItem reports can block the spores.
            if (tmpitem == (ushort)ItemNo.BOUZINGOOGURU) return;

            // 状態異常を付加する
            WazaSick type;
            // GetRand(args, 30) supplies the roll that picks the status kind below.
            uint rand = HandlerCommon.GetRand(args, 30);

            // The roll is compared with YOWASI_FORMCHANGE_LEVEL_MIN, then with 10. Rolls above the
            // first bound give Poison.
            if (rand > YOWASI_FORMCHANGE_LEVEL_MIN)
            {
                // The highest band of the roll.
                type = WazaSick.Poison;
            }
            else if (rand > 10)
            {
                // Rolls above 10 that did not pass the first comparison give Paralysis.
                type = WazaSick.Paralysis;
            }
            else
            {
                // Rolls of 10 or less give Sleep.
                type = WazaSick.Sleep;
            }

            // The status data is built from the owner's unit, the same as in the other contact
            // abilities.
            var unitDef = HandlerCommon.GetUnitParam(args, pokeID);
            // The chosen WazaSick is cast to PokeSick so the default status data can be built.
            var sickData = HandlerCommon.GetBattleCalc(args).MakeDefaultPokeSickCont((PokeSick)type, unitDef);

            // The 30 is passed the same way as in the other contact abilities.
            Common_TouchAddSick(args, pokeID, type, sickData, 30);
        }

        /// <summary>
        /// とくせい「さめはだ」「てつのトゲ」
        /// </summary>
        private static (EventHandlerTable[] handlers, uint count) ADD_Samehada()
        {
            // One table serves both Samehada and Tetunotoge. The handler tells them apart by sub
            // ID.
            EventHandlerTable[] TableSamehada =
            {
            new EventHandlerTable
            {
                // Both abilities react after the owner is hit.
                EventId = EventID.WazaDmgReaction,
                Handler = Handler_Samehada,
            },
			};

            // Returns the table with count 1.
            return (TableSamehada, (uint)TableSamehada.Length);
        }

        /// <summary>
        /// Needs the owner as defender, no substitute, and a contact move. The attacker must also
        /// still be alive when the damage is sent.
        /// </summary>
        private static void Handler_Samehada(EventHandlerArgs args, uint pokeID)
        {
            // The three conditions are joined with ||, so any single failure returns.
            if (HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdDef) != pokeID
                || HandlerCommon.GetEventVar(args, EventVarLabel.MigawariFlag) != 0
                || HandlerCommon.GetEventVar(args, EventVarLabel.WazaTouchFlag) == 0) return;

            // 攻撃ポケモンが戦闘不能でないかどうか
            var uid = (uint)HandlerCommon.GetEventVar(args, EventVarLabel.PokeIdAtk);
            // Used below both for the dead check and as the base of the damage, which makes the
            // damage scale with the attacker's HP, not the owner's.
            var unit = HandlerCommon.GetUnitParam(args, uid);

            // An attacker that has already fainted takes no further damage.
            if (unit.IsDead()) return;

            // 使用とくせいによってダメージ原因をかえる
            DamageCause cause;

            // The sub ID chooses the damage cause, so the same handler reports a different source
            // for each ability.
            switch ((TokuseiNo)HandlerCommon.GetSubID(args))
            {
                // The Samehada sub ID.
                case TokuseiNo.Samehada:
                    // RoughSkin is the cause reported for Samehada.
                    cause = DamageCause.RoughSkin;
                    // Leaves the switch with the cause set.
                    break; // さめはだ
                // The Tetunotoge sub ID.
                case TokuseiNo.Tetunotoge:
                    // IronBarbs is the cause reported for Tetunotoge.
                    cause = DamageCause.IronBarbs;
                    // Leaves the switch with the cause set.
                    break; // てつのトゲ
                // Any other sub ID falls through to the default cause.
                default:
                    // The damage is still dealt even when the cause is Other.
                    cause = DamageCause.Other;
                    // Leaves the switch with the fallback cause.
                    break;
            }

            // The calculator provides QuotMaxHP, which sizes the damage.
            var battleCalc = HandlerCommon.GetBattleCalc(args);

            // The owner deals the damage and the attacker receives it, sized from the attacker's
            // original max HP with divisor 8. Faint handling is turned off for this hit.
            FromEventDamageDescription desc = new()
            {
                PokeID = (byte)pokeID,
                TargetPokeID = (byte)uid,
                Damage = (ushort)battleCalc.QuotMaxHP(unit.GetOriginalMaxHP(), 8),
                DamageCause = cause,
                DamageCausePokeID = (byte)pokeID,
                DisableDeadProcess = true,
                IsDisplayTokuseiWindow = true,
            };
            // The success message names the attacker. The 0 passed to Setup is unexplained.
            desc.SuccessMessage.Setup(BattleStringType.Set, 0);
            // The attacker's ID is the message argument.
            desc.SuccessMessage.AddArg((int)uid);

            // Applies the contact damage to the attacker.
            HandlerCommon.Damage(args, desc);
        }

        /// <summary>
        /// とくせい「ゆうばく」
        /// </summary>
        private static (EventHandlerTable[] handlers, uint count) ADD_Yuubaku()
        {
            // A single damage-reaction hook that points to Handler_Yuubaku.
            EventHandlerTable[] TableYuubaku =
            {
            new EventHandlerTable
            {
                // Handler_Yuubaku runs on each damage reaction while this table is registered.
                EventId = EventID.WazaDmgReaction,
                Handler = Handler_Yuubaku,
            },
			};

            // Returns the one-entry table with count 1.
            return (TableYuubaku, (uint)TableYuubaku.Length);
        }

        // とくせいハンドラ追加定義ここまで
    }
}
