/*
 * Registers abilities that set, announce or read the battle weather stored on ctx.State. The four
 * weather setters share one pattern: if the weather is already theirs they return no events and
 * leave WeatherTurns untouched. Otherwise they set the weather, reset WeatherTurns to 5, and emit
 * activation, weather and message events. Forecast reads the weather on each residual pass to
 * retype its holder, and Flower Gift reads it on every Atk and SpD calculation.
 */
using System.Collections.Generic;
using TorvaNo.Data;

namespace TorvaNo.Battle;

public static class AbilityScripts_Weather
{
	public static void Register()
	{
		// ── WEATHER ABILITIES ──
		AbilityScriptRegistry.Register(AbilityId.Drizzle, new AbilityScript
		{
			OnStart = (ctx) =>
			{
				var events = new List<BattleEvent>();
				// The early return means a second Drizzle user does not renew the count, so rain
				// with 2 turns left stays at 2.
				if (ctx.State.CurrentWeather == Weather.Rain) return events;
				events.Add(new AbilityActivateEvent { IsPlayer = ctx.Daldedor.IsPlayer, DaldedorName = ctx.Daldedor.DisplayName, AbilityName = "Drizzle" });
				ctx.State.CurrentWeather = Weather.Rain;
				// Any other weather is replaced outright, and WeatherTurns restarts at 5
				// regardless of what was left.
				ctx.State.WeatherTurns = 5;
				events.Add(new WeatherEvent { Weather = Weather.Rain, Started = true });
				events.Add(new MessageEvent($"{ctx.Daldedor.DisplayName}'s Drizzle made it rain!"));
				return events;
			}
		});

		AbilityScriptRegistry.Register(AbilityId.Drought, new AbilityScript
		{
			OnStart = (ctx) =>
			{
				var events = new List<BattleEvent>();
				// Uses the same guard as Drizzle, keyed to Sun.
				if (ctx.State.CurrentWeather == Weather.Sun) return events;
				events.Add(new AbilityActivateEvent { IsPlayer = ctx.Daldedor.IsPlayer, DaldedorName = ctx.Daldedor.DisplayName, AbilityName = "Drought" });
				ctx.State.CurrentWeather = Weather.Sun;
				ctx.State.WeatherTurns = 5;
				events.Add(new WeatherEvent { Weather = Weather.Sun, Started = true });
				events.Add(new MessageEvent($"{ctx.Daldedor.DisplayName}'s Drought intensified the sun's rays!"));
				return events;
			}
		});

		AbilityScriptRegistry.Register(AbilityId.SandStream, new AbilityScript
		{
			OnStart = (ctx) =>
			{
				var events = new List<BattleEvent>();
				if (ctx.State.CurrentWeather == Weather.Sandstorm) return events;
				events.Add(new AbilityActivateEvent { IsPlayer = ctx.Daldedor.IsPlayer, DaldedorName = ctx.Daldedor.DisplayName, AbilityName = "Sand Stream" });
				ctx.State.CurrentWeather = Weather.Sandstorm;
				ctx.State.WeatherTurns = 5;
				events.Add(new WeatherEvent { Weather = Weather.Sandstorm, Started = true });
				events.Add(new MessageEvent($"{ctx.Daldedor.DisplayName}'s Sand Stream whipped up a sandstorm!"));
				return events;
			}
		});

		AbilityScriptRegistry.Register(AbilityId.SnowWarning, new AbilityScript
		{
			OnStart = (ctx) =>
			{
				var events = new List<BattleEvent>();
				if (ctx.State.CurrentWeather == Weather.Hail) return events;
				events.Add(new AbilityActivateEvent { IsPlayer = ctx.Daldedor.IsPlayer, DaldedorName = ctx.Daldedor.DisplayName, AbilityName = "Snow Warning" });
				ctx.State.CurrentWeather = Weather.Hail;
				ctx.State.WeatherTurns = 5;
				events.Add(new WeatherEvent { Weather = Weather.Hail, Started = true });
				events.Add(new MessageEvent($"{ctx.Daldedor.DisplayName}'s Snow Warning made it hail!"));
				return events;
			}
		});

		// Air Lock and Cloud Nine only emit events; neither changes CurrentWeather or
		// WeatherTurns.
		AbilityScriptRegistry.Register(AbilityId.AirLock, new AbilityScript
		{
			OnStart = (ctx) => new List<BattleEvent>
			{
				new AbilityActivateEvent { IsPlayer = ctx.Daldedor.IsPlayer, DaldedorName = ctx.Daldedor.DisplayName, AbilityName = "Air Lock" },
				new MessageEvent("The effects of weather disappeared!")
			}
		});

		AbilityScriptRegistry.Register(AbilityId.CloudNine, new AbilityScript
		{
			OnStart = (ctx) => new List<BattleEvent>
			{
				new AbilityActivateEvent { IsPlayer = ctx.Daldedor.IsPlayer, DaldedorName = ctx.Daldedor.DisplayName, AbilityName = "Cloud Nine" },
				new MessageEvent("The effects of weather disappeared!")
			}
		});

		AbilityScriptRegistry.Register(AbilityId.Forecast, new AbilityScript
		{
			OnResidual = (ctx) =>
			{
				var events = new List<BattleEvent>();
				var currentTypes = ctx.Daldedor.Instance.Types;
				DaldedorType targetType;
				string targetForm;

				// Sun, Rain and Hail map to Fire, Water and Ice, and every other weather,
				// Sandstorm included, falls to Normal.
				switch (ctx.State.CurrentWeather)
				{
					case Weather.Sun:
						targetType = DaldedorType.Fire;
						targetForm = "Sunny Form";
						break;
					case Weather.Rain:
						targetType = DaldedorType.Water;
						targetForm = "Rainy Form";
						break;
					case Weather.Hail:
						targetType = DaldedorType.Ice;
						targetForm = "Snowy Form";
						break;
					default:
						targetType = DaldedorType.Normal;
						targetForm = "Normal Form";
						break;
				}

				// Only the first type is compared, so a Normal/Flying battler under clear weather
				// is left alone, while a null or empty array is always replaced. The replacement
				// is always a single-type array.
				if (currentTypes == null || currentTypes.Length == 0 || currentTypes[0] != targetType)
				{
					ctx.Daldedor.Instance.Types = new[] { targetType };
					events.Add(new AbilityActivateEvent { IsPlayer = ctx.Daldedor.IsPlayer, DaldedorName = ctx.Daldedor.DisplayName, AbilityName = "Forecast" });
					events.Add(new MessageEvent($"{ctx.Daldedor.DisplayName} transformed into its {targetForm}!"));
				}

				// When no change is made the list is empty, so the form message appears only on
				// the residual pass where the type actually switches.
				return events;
			}
		});

		// Both boosts are 1.5x and require Sun, so Atk 100 becomes 150.
		AbilityScriptRegistry.Register(AbilityId.FlowerGift, new AbilityScript
		{
			OnModifyAtk = (value, ctx) => ctx.State.CurrentWeather == Weather.Sun ? value * 1.5f : value,
			OnModifySpD = (value, ctx) => ctx.State.CurrentWeather == Weather.Sun ? value * 1.5f : value
		});
	}
}
