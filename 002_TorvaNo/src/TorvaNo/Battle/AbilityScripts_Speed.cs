/*
 * Registers weather-conditioned stat hooks. Three of them double the speed value passed in under
 * Rain, Sun or Sandstorm, and two scale the accuracy value by 0.8 under Sandstorm or Hail.
 */
using TorvaNo.Data;

namespace TorvaNo.Battle;

/// <summary>
/// Weather-dependent speed and evasion abilities: Swift Swim, Chlorophyll, Sand Rush, Sand Veil, Snow Cloak.
/// </summary>
public static class AbilityScripts_Speed
{
    public static void Register()
    {
        // Doubling is plain multiplication, so a speed of 85 becomes 170 in Rain. A null State or
        // other weather returns the value unchanged.
        AbilityScriptRegistry.Register(AbilityId.SwiftSwim, new AbilityScript
        {
            OnModifySpe = (speed, ctx) =>
                ctx.State != null && ctx.State.CurrentWeather == Weather.Rain ? speed * 2f : speed
        });

        AbilityScriptRegistry.Register(AbilityId.Chlorophyll, new AbilityScript
        {
            OnModifySpe = (speed, ctx) =>
                ctx.State != null && ctx.State.CurrentWeather == Weather.Sun ? speed * 2f : speed
        });

        AbilityScriptRegistry.Register(AbilityId.SandRush, new AbilityScript
        {
            OnModifySpe = (speed, ctx) =>
                ctx.State != null && ctx.State.CurrentWeather == Weather.Sandstorm ? speed * 2f : speed
        });

        // An accuracy of 100 becomes 80 in Sandstorm. The hook only scales the value it is given,
        // and a null State leaves it as is.
        AbilityScriptRegistry.Register(AbilityId.SandVeil, new AbilityScript
        {
            OnModifyAccuracy = (accuracy, ctx) =>
                ctx.State != null && ctx.State.CurrentWeather == Weather.Sandstorm ? accuracy * 0.8f : accuracy
        });

        AbilityScriptRegistry.Register(AbilityId.SnowCloak, new AbilityScript
        {
            OnModifyAccuracy = (accuracy, ctx) =>
                ctx.State != null && ctx.State.CurrentWeather == Weather.Hail ? accuracy * 0.8f : accuracy
        });
    }
}
