/*
 * Sets field weather and per-side conditions on the shared BattleState from move effect strings,
 * and removes entry hazards from one side. Strings match case-insensitively. An unknown string
 * leaves the state untouched and returns an empty event list. Matching held items stretch weather
 * and screen durations from 5 to 8 turns. Screens go on the user's own side, while stealth rock,
 * spikes and toxic spikes go on the opposing side, and ClearHazards wipes those three hazards from
 * one side only.
 */
using System;
using System.Collections.Generic;
using TorvaNo.Data;

namespace TorvaNo.Battle.Effects
{
    public static class HazardWeatherHandler
    {
        public static List<BattleEvent> ApplyWeather(BattleDaldedor user, string weatherStr, BattleState state)
        {
            var events = new List<BattleEvent>();
            var cmp = StringComparison.OrdinalIgnoreCase;
            Weather weather;
            // Accepts both the move-style and the short weather names.
            if (string.Equals(weatherStr, "raindance", cmp) || string.Equals(weatherStr, "rain", cmp))
                weather = Weather.Rain;
            else if (string.Equals(weatherStr, "sunnyday", cmp) || string.Equals(weatherStr, "sun", cmp))
                weather = Weather.Sun;
            else if (string.Equals(weatherStr, "sandstorm", cmp))
                weather = Weather.Sandstorm;
            else if (string.Equals(weatherStr, "hail", cmp))
                weather = Weather.Hail;
            else
                weather = Weather.None;
            // An unrecognized name returns before any state change, so existing weather keeps its
            // remaining turns.
            if (weather == Weather.None) return events;

            // Overwrites any current weather without a check; using the same weather again just
            // resets its turn count.
            state.CurrentWeather = weather;
            var item = user.HeldItem;
            // Only the rock that matches the new weather extends it, so a HeatRock holder starting
            // rain still gets 5 turns.
            bool hasExtended = weather switch
            {
                Weather.Rain => item == ItemId.DampRock,
                Weather.Sun => item == ItemId.HeatRock,
                Weather.Sandstorm => item == ItemId.SmoothRock,
                Weather.Hail => item == ItemId.IcyRock,
                _ => false
            };
            state.WeatherTurns = hasExtended ? 8 : 5;

            string msg = weather switch
            {
                Weather.Rain => "It started to rain!",
                Weather.Sun => "The sunlight turned harsh!",
                Weather.Sandstorm => "A sandstorm brewed!",
                Weather.Hail => "It started to hail!",
                _ => ""
            };
            // The weather event is queued before its text message; the message is always non-empty
            // here, because None returned earlier.
            events.Add(new WeatherEvent { Weather = weather, Started = true });
            if (!string.IsNullOrEmpty(msg))
                events.Add(new MessageEvent(msg));
            return events;
        }

        public static List<BattleEvent> ApplySideCondition(
            BattleDaldedor user,
            string condition,
            BattleState state)
        {
            var events = new List<BattleEvent>();
            var cmp = StringComparison.OrdinalIgnoreCase;

            if (string.Equals(condition, "reflect", cmp))
            {
                // LightClay extends both Reflect and Light Screen to 8 turns.
                int turns = user.HeldItem == ItemId.LightClay ? 8 : 5;
                if (user.IsPlayer)
                {
                    // An active screen is neither refreshed nor stacked; its remaining turns are
                    // kept and only a notice is returned.
                    if (state.PlayerReflectTurns > 0)
                    {
                        events.Add(new MessageEvent("Reflect is already active!"));
                        return events;
                    }
                    state.PlayerReflectTurns = turns;
                }
                else
                {
                    if (state.EnemyReflectTurns > 0)
                    {
                        events.Add(new MessageEvent("Reflect is already active!"));
                        return events;
                    }
                    state.EnemyReflectTurns = turns;
                }
                events.Add(new MessageEvent("Reflect raised the team's Defense!"));
                return events;
            }

            if (string.Equals(condition, "lightscreen", cmp))
            {
                int turns = user.HeldItem == ItemId.LightClay ? 8 : 5;
                if (user.IsPlayer)
                {
                    if (state.PlayerLightScreenTurns > 0)
                    {
                        events.Add(new MessageEvent("Light Screen is already active!"));
                        return events;
                    }
                    state.PlayerLightScreenTurns = turns;
                }
                else
                {
                    if (state.EnemyLightScreenTurns > 0)
                    {
                        events.Add(new MessageEvent("Light Screen is already active!"));
                        return events;
                    }
                    state.EnemyLightScreenTurns = turns;
                }
                events.Add(new MessageEvent("Light Screen raised the team's Sp. Def!"));
                return events;
            }

            if (string.Equals(condition, "stealthrock", cmp))
            {
                // Stealth rock lands on the opposing side: a player user sets the enemy flag.
                if (user.IsPlayer)
                    state.EnemyStealthRock = true;
                else
                    state.PlayerStealthRock = true;
                events.Add(new MessageEvent("Pointed stones float in the air!"));
                return events;
            }

            if (string.Equals(condition, "spikes", cmp))
            {
                if (user.IsPlayer)
                {
                    // Spikes are capped at 3 layers; a fourth use still shows the scatter message
                    // but changes nothing.
                    if (state.EnemySpikesLayers < 3) state.EnemySpikesLayers++;
                }
                else
                {
                    if (state.PlayerSpikesLayers < 3) state.PlayerSpikesLayers++;
                }
                events.Add(new MessageEvent("Spikes were scattered on the ground!"));
                return events;
            }

            if (string.Equals(condition, "toxicspikes", cmp))
            {
                if (user.IsPlayer)
                {
                    // Toxic spikes are capped at 2 layers, with the same message-even-when-capped
                    // behaviour as spikes.
                    if (state.EnemyToxicSpikesLayers < 2) state.EnemyToxicSpikesLayers++;
                }
                else
                {
                    if (state.PlayerToxicSpikesLayers < 2) state.PlayerToxicSpikesLayers++;
                }
                events.Add(new MessageEvent("Poison spikes were scattered on the ground!"));
                return events;
            }

            // Any other condition string falls through with an empty list and no state change.
            return events;
        }

        /// <summary>
        /// With playerSide true, clears the player's side; otherwise it clears the enemy's side. A
        /// message is added only for each hazard that was present, so a clear side yields an empty
        /// list. Screens and weather are never touched.
        /// </summary>
        public static List<BattleEvent> ClearHazards(bool playerSide, BattleState state)
        {
            var events = new List<BattleEvent>();
            if (playerSide)
            {
                if (state.PlayerStealthRock)
                {
                    state.PlayerStealthRock = false;
                    events.Add(new MessageEvent("The pointed stones disappeared from around your team!"));
                }
                if (state.PlayerSpikesLayers > 0)
                {
                    state.PlayerSpikesLayers = 0;
                    events.Add(new MessageEvent("The spikes disappeared from around your team!"));
                }
                if (state.PlayerToxicSpikesLayers > 0)
                {
                    state.PlayerToxicSpikesLayers = 0;
                    events.Add(new MessageEvent("The poison spikes disappeared from around your team!"));
                }
                return events;
            }

            if (state.EnemyStealthRock)
            {
                state.EnemyStealthRock = false;
                events.Add(new MessageEvent("The pointed stones disappeared from around the opposing team!"));
            }
            if (state.EnemySpikesLayers > 0)
            {
                state.EnemySpikesLayers = 0;
                events.Add(new MessageEvent("The spikes disappeared from around the opposing team!"));
            }
            if (state.EnemyToxicSpikesLayers > 0)
            {
                state.EnemyToxicSpikesLayers = 0;
                events.Add(new MessageEvent("The poison spikes disappeared from around the opposing team!"));
            }
            return events;
        }
    }
}
