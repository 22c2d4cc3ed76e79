/*
 * Registers OnHit scripts for moves that start timed effects, either on the shared battle state or
 * on the target, and returns the events to show for each. Every handler builds its own event list
 * from the move context. Side-based moves pick the player or enemy counter from the user's
 * IsPlayer flag and fail while that counter is still running. Trick Room toggles instead. Weather,
 * Gravity, Heal Block and Embargo overwrite their counters with no check. Register has to run
 * before any of these move ids are looked up, or the moves have no script.
 */
using System.Collections.Generic;
using TorvaNo.Data;
namespace TorvaNo.Battle
{
    public static class MoveScripts_Field
    {
        public static void Register()
        {
            // Trick Room toggles rather than refreshes. Any positive count ends it at once, so a
            // second use cancels the effect. Otherwise the count is set to a fresh 5 turns.
            MoveScriptRegistry.Register(MoveId.TrickRoom, new MoveScript
            {
                OnHit = (ctx) =>
                {
                    var events = new List<BattleEvent>();
                    // Only a count above zero counts as active, so zero, or any value at or below
                    // it, starts a new Trick Room.
                    if (ctx.State.TrickRoomTurns > 0)
                    {
                        ctx.State.TrickRoomTurns = 0;
                        events.Add(new MessageEvent("The twisted dimensions returned to normal!"));
                    }
                    else
                    {
                        ctx.State.TrickRoomTurns = 5;
                        events.Add(new MessageEvent($"{ctx.User.DisplayName} twisted the dimensions!"));
                    }
                    return events;
                }
            });
            // The user's IsPlayer flag chooses which team's counter is read and written, so the
            // veil always covers the user's own side.
            MoveScriptRegistry.Register(MoveId.Safeguard, new MoveScript
            {
                OnHit = (ctx) =>
                {
                    var events = new List<BattleEvent>();
                    bool isPlayer = ctx.User.IsPlayer;
                    // While a veil is still running the move fails and the remaining turns stay as
                    // they are: with 2 turns left, the count stays at 2 rather than going back to
                    // 5.
                    if ((isPlayer ? ctx.State.PlayerSafeguardTurns : ctx.State.EnemySafeguardTurns) > 0)
                    {
                        events.Add(new MessageEvent("But it failed!"));
                        return events;
                    }
                    if (isPlayer)
                        ctx.State.PlayerSafeguardTurns = 5;
                    else
                        ctx.State.EnemySafeguardTurns = 5;
                    events.Add(new MessageEvent($"{ctx.User.DisplayName}'s team became cloaked in a mystical veil!"));
                    return events;
                }
            });
            // Uses the same fail-if-active pattern as Safeguard, but the duration is 4 turns
            // instead of 5.
            MoveScriptRegistry.Register(MoveId.Tailwind, new MoveScript
            {
                OnHit = (ctx) =>
                {
                    var events = new List<BattleEvent>();
                    bool isPlayer = ctx.User.IsPlayer;
                    if ((isPlayer ? ctx.State.PlayerTailwindTurns : ctx.State.EnemyTailwindTurns) > 0)
                    {
                        events.Add(new MessageEvent("But it failed!"));
                        return events;
                    }
                    if (isPlayer)
                        ctx.State.PlayerTailwindTurns = 4;
                    else
                        ctx.State.EnemyTailwindTurns = 4;
                    events.Add(new MessageEvent("The Tailwind blew from behind your team!"));
                    return events;
                }
            });
            // Gravity checks nothing first. A second use while it is running puts the count back
            // to 5 and shows the message again.
            MoveScriptRegistry.Register(MoveId.Gravity, new MoveScript
            {
                OnHit = (ctx) =>
                {
                    var events = new List<BattleEvent>();
                    ctx.State.GravityTurns = 5;
                    events.Add(new MessageEvent("Gravity intensified!"));
                    return events;
                }
            });
            // Lucky Chant is per side and fails while its counter is still running, like
            // Safeguard.
            MoveScriptRegistry.Register(MoveId.LuckyChant, new MoveScript
            {
                OnHit = (ctx) =>
                {
                    var events = new List<BattleEvent>();
                    bool isPlayer = ctx.User.IsPlayer;
                    if ((isPlayer ? ctx.State.PlayerLuckyChantTurns : ctx.State.EnemyLuckyChantTurns) > 0)
                    {
                        events.Add(new MessageEvent("But it failed!"));
                        return events;
                    }
                    if (isPlayer)
                        ctx.State.PlayerLuckyChantTurns = 5;
                    else
                        ctx.State.EnemyLuckyChantTurns = 5;
                    events.Add(new MessageEvent("The Lucky Chant shielded your team from critical hits!"));
                    return events;
                }
            });
            // Light Screen and Reflect keep separate counters for each side, so both can run at
            // once. Defog in the hazard scripts sets both back to zero on the target's side.
            MoveScriptRegistry.Register(MoveId.LightScreen, new MoveScript
            {
                OnHit = (ctx) =>
                {
                    var events = new List<BattleEvent>();
                    bool isPlayer = ctx.User.IsPlayer;
                    if ((isPlayer ? ctx.State.PlayerLightScreenTurns : ctx.State.EnemyLightScreenTurns) > 0)
                    {
                        events.Add(new MessageEvent("But it failed!"));
                        return events;
                    }
                    if (isPlayer)
                        ctx.State.PlayerLightScreenTurns = 5;
                    else
                        ctx.State.EnemyLightScreenTurns = 5;
                    events.Add(new MessageEvent("Light Screen made your team stronger against special moves!"));
                    return events;
                }
            });
            MoveScriptRegistry.Register(MoveId.Reflect, new MoveScript
            {
                OnHit = (ctx) =>
                {
                    var events = new List<BattleEvent>();
                    bool isPlayer = ctx.User.IsPlayer;
                    if ((isPlayer ? ctx.State.PlayerReflectTurns : ctx.State.EnemyReflectTurns) > 0)
                    {
                        events.Add(new MessageEvent("But it failed!"));
                        return events;
                    }
                    if (isPlayer)
                        ctx.State.PlayerReflectTurns = 5;
                    else
                        ctx.State.EnemyReflectTurns = 5;
                    events.Add(new MessageEvent("Reflect made your team stronger against physical moves!"));
                    return events;
                }
            });
            // Each of the four weather moves replaces whatever weather is active and resets the
            // shared WeatherTurns to 5. Rain Dance under sun, for example, ends the sun at once.
            // They report a WeatherEvent with Started set instead of a text message.
            MoveScriptRegistry.Register(MoveId.RainDance, new MoveScript
            {
                OnHit = (ctx) =>
                {
                    var events = new List<BattleEvent>();
                    ctx.State.CurrentWeather = Weather.Rain;
                    ctx.State.WeatherTurns = 5;
                    events.Add(new WeatherEvent { Weather = Weather.Rain, Started = true });
                    return events;
                }
            });
            MoveScriptRegistry.Register(MoveId.SunnyDay, new MoveScript
            {
                OnHit = (ctx) =>
                {
                    var events = new List<BattleEvent>();
                    ctx.State.CurrentWeather = Weather.Sun;
                    ctx.State.WeatherTurns = 5;
                    events.Add(new WeatherEvent { Weather = Weather.Sun, Started = true });
                    return events;
                }
            });
            MoveScriptRegistry.Register(MoveId.Sandstorm, new MoveScript
            {
                OnHit = (ctx) =>
                {
                    var events = new List<BattleEvent>();
                    ctx.State.CurrentWeather = Weather.Sandstorm;
                    ctx.State.WeatherTurns = 5;
                    events.Add(new WeatherEvent { Weather = Weather.Sandstorm, Started = true });
                    return events;
                }
            });
            MoveScriptRegistry.Register(MoveId.Hail, new MoveScript
            {
                OnHit = (ctx) =>
                {
                    var events = new List<BattleEvent>();
                    ctx.State.CurrentWeather = Weather.Hail;
                    ctx.State.WeatherTurns = 5;
                    events.Add(new WeatherEvent { Weather = Weather.Hail, Started = true });
                    return events;
                }
            });
            // Heal Block is stored on the target's own counter rather than on the battle state. It
            // has no active check, so using it again puts the count back to 5.
            MoveScriptRegistry.Register(MoveId.HealBlock, new MoveScript
            {
                OnHit = (ctx) =>
                {
                    var events = new List<BattleEvent>();
                    ctx.Target.HealBlockTurns = 5;
                    events.Add(new MessageEvent($"{ctx.Target.DisplayName} was prevented from healing!"));
                    return events;
                }
            });
            // Embargo works like Heal Block: the count is stored on the target and set to 5 each
            // time, even while it is already running.
            MoveScriptRegistry.Register(MoveId.Embargo, new MoveScript
            {
                OnHit = (ctx) =>
                {
                    var events = new List<BattleEvent>();
                    ctx.Target.EmbargoTurns = 5;
                    events.Add(new MessageEvent($"{ctx.Target.DisplayName} can't use items anymore!"));
                    return events;
                }
            });
        }
    }
}
