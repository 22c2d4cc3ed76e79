/*
 * Registers scripts that lay entry hazards on a team's side and scripts that clear them. Every
 * script reads and writes the shared per-side fields on the battle state. Stealth Rock, Spikes and
 * Toxic Spikes go on the target's side, with Stealth Rock as a flag and the spikes as layer counts
 * with caps. Rapid Spin clears its user's side after its damage hit and frees the user. Defog
 * lowers the target's evasion and removes hazards and screens from the target's side, plus hazards
 * only from the user's side.
 */
using System.Collections.Generic;
using TorvaNo.Data;
namespace TorvaNo.Battle
{
    public static class MoveScripts_Hazards
    {
        public static void Register()
        {
            MoveScriptRegistry.Register(MoveId.StealthRock, new MoveScript
            {
                OnHit = (ctx) =>
                {
                    var events = new List<BattleEvent>();
                    // The side comes from the target, not the user, so the hazard lands on the
                    // opposing team of whoever used the move.
                    bool targetIsPlayer = ctx.Target.IsPlayer;
                    bool hasRock = targetIsPlayer ? ctx.State.PlayerStealthRock : ctx.State.EnemyStealthRock;

                    // Stealth Rock is a single flag with no layers, so a second use while it is
                    // set fails and changes nothing.
                    if (hasRock)
                    {
                        events.Add(new MessageEvent("But it failed!"));
                        return events;
                    }

                    if (targetIsPlayer)
                        ctx.State.PlayerStealthRock = true;
                    else
                        ctx.State.EnemyStealthRock = true;

                    events.Add(new MessageEvent("Pointed stones float in the air around the opposing team!"));
                    return events;
                }
            });
            MoveScriptRegistry.Register(MoveId.Spikes, new MoveScript
            {
                OnHit = (ctx) =>
                {
                    var events = new List<BattleEvent>();
                    bool targetIsPlayer = ctx.Target.IsPlayer;
                    int currentLayers = targetIsPlayer ? ctx.State.PlayerSpikesLayers : ctx.State.EnemySpikesLayers;

                    // Spikes stack up to 3 layers, one per use. At 0, 1 or 2 layers a use adds
                    // one, and at 3 it fails, so the count can't go above 3 through this script.
                    if (currentLayers >= 3)
                    {
                        events.Add(new MessageEvent("But it failed!"));
                        return events;
                    }

                    if (targetIsPlayer)
                        ctx.State.PlayerSpikesLayers++;
                    else
                        ctx.State.EnemySpikesLayers++;

                    events.Add(new MessageEvent("Spikes were scattered on the ground around the opposing team!"));
                    return events;
                }
            });
            MoveScriptRegistry.Register(MoveId.ToxicSpikes, new MoveScript
            {
                OnHit = (ctx) =>
                {
                    var events = new List<BattleEvent>();
                    bool targetIsPlayer = ctx.Target.IsPlayer;
                    int currentLayers = targetIsPlayer ? ctx.State.PlayerToxicSpikesLayers : ctx.State.EnemyToxicSpikesLayers;

                    // Toxic Spikes work like Spikes but with a cap of 2 layers: a third use fails
                    // and the count stays at 2.
                    if (currentLayers >= 2)
                    {
                        events.Add(new MessageEvent("But it failed!"));
                        return events;
                    }

                    if (targetIsPlayer)
                        ctx.State.PlayerToxicSpikesLayers++;
                    else
                        ctx.State.EnemyToxicSpikesLayers++;

                    events.Add(new MessageEvent("Poison spikes were scattered on the ground around the opposing team!"));
                    return events;
                }
            });
            MoveScriptRegistry.Register(MoveId.RapidSpin, new MoveScript
            {
                OnAfterHit = (ctx, totalDamage) =>
                {
                    var events = new List<BattleEvent>();
                    var user = ctx.User;

                    // Clear user's side hazards
                    if (user.IsPlayer)
                    {
                        // Each hazard is checked before it is cleared, so a side with no hazards
                        // produces an empty event list.
                        if (ctx.State.PlayerSpikesLayers > 0) { ctx.State.PlayerSpikesLayers = 0; events.Add(new MessageEvent("The spikes disappeared from around your team!")); }
                        if (ctx.State.PlayerStealthRock) { ctx.State.PlayerStealthRock = false; events.Add(new MessageEvent("The pointed stones disappeared from around your team!")); }
                        if (ctx.State.PlayerToxicSpikesLayers > 0) { ctx.State.PlayerToxicSpikesLayers = 0; events.Add(new MessageEvent("The poison spikes disappeared from around your team!")); }
                    }
                    else
                    {
                        if (ctx.State.EnemySpikesLayers > 0) { ctx.State.EnemySpikesLayers = 0; events.Add(new MessageEvent("The spikes disappeared from around the opposing team!")); }
                        if (ctx.State.EnemyStealthRock) { ctx.State.EnemyStealthRock = false; events.Add(new MessageEvent("The pointed stones disappeared from around the opposing team!")); }
                        if (ctx.State.EnemyToxicSpikesLayers > 0) { ctx.State.EnemyToxicSpikesLayers = 0; events.Add(new MessageEvent("The poison spikes disappeared from around the opposing team!")); }
                    }

                    // Rapid Spin also frees the user from Leech Seed and from any binding move.
                    if (user.IsSeeded) { user.IsSeeded = false; events.Add(new MessageEvent($"{user.DisplayName} shed Leech Seed!")); }
                    // The bind move's name is read before BindMove is set to null, so the message
                    // can still name it. "Bind" is used when no name was stored.
                    if (user.BindTurns > 0) { string bindName = user.BindMove ?? "Bind"; user.BindTurns = 0; user.BindMove = null; events.Add(new MessageEvent($"{user.DisplayName} was freed from {bindName}!")); }

                    return events;
                }
            });
            MoveScriptRegistry.Register(MoveId.Defog, new MoveScript
            {
                OnHit = (ctx) =>
                {
                    var events = new List<BattleEvent>();
                    var target = ctx.Target;
                    bool targetIsPlayer = target.IsPlayer;

                    // Defog lowers the target's evasion by one stage. When ApplyStatChange returns
                    // 0, no stat event is added. The event labels the stat "evasiveness" even
                    // though the key passed in is "evasion".
                    int change = target.ApplyStatChange("evasion", -1);
                    if (change != 0) events.Add(new StatChangeEvent { IsPlayer = target.IsPlayer, Stat = "evasiveness", Stages = change, DaldedorName = target.DisplayName });

                    // Side screens & hazards on TARGET's side
                    if (targetIsPlayer)
                    {
                        // On the target's side Defog clears the three hazards and also the
                        // Reflect, Light Screen, Safeguard and Mist counters, each with its own
                        // message.
                        if (ctx.State.PlayerSpikesLayers > 0) { ctx.State.PlayerSpikesLayers = 0; events.Add(new MessageEvent("The spikes disappeared from around your team!")); }
                        if (ctx.State.PlayerStealthRock) { ctx.State.PlayerStealthRock = false; events.Add(new MessageEvent("The pointed stones disappeared from around your team!")); }
                        if (ctx.State.PlayerToxicSpikesLayers > 0) { ctx.State.PlayerToxicSpikesLayers = 0; events.Add(new MessageEvent("The poison spikes disappeared from around your team!")); }
                        if (ctx.State.PlayerReflectTurns > 0) { ctx.State.PlayerReflectTurns = 0; events.Add(new MessageEvent("Your team's Reflect wore off!")); }
                        if (ctx.State.PlayerLightScreenTurns > 0) { ctx.State.PlayerLightScreenTurns = 0; events.Add(new MessageEvent("Your team's Light Screen wore off!")); }
                        if (ctx.State.PlayerSafeguardTurns > 0) { ctx.State.PlayerSafeguardTurns = 0; events.Add(new MessageEvent("Your team is no longer protected by Safeguard!")); }
                        if (ctx.State.PlayerMistTurns > 0) { ctx.State.PlayerMistTurns = 0; events.Add(new MessageEvent("Your team's Mist wore off!")); }
                    }
                    else
                    {
                        if (ctx.State.EnemySpikesLayers > 0) { ctx.State.EnemySpikesLayers = 0; events.Add(new MessageEvent("The spikes disappeared from around the opposing team!")); }
                        if (ctx.State.EnemyStealthRock) { ctx.State.EnemyStealthRock = false; events.Add(new MessageEvent("The pointed stones disappeared from around the opposing team!")); }
                        if (ctx.State.EnemyToxicSpikesLayers > 0) { ctx.State.EnemyToxicSpikesLayers = 0; events.Add(new MessageEvent("The poison spikes disappeared from around the opposing team!")); }
                        if (ctx.State.EnemyReflectTurns > 0) { ctx.State.EnemyReflectTurns = 0; events.Add(new MessageEvent("The opposing team's Reflect wore off!")); }
                        if (ctx.State.EnemyLightScreenTurns > 0) { ctx.State.EnemyLightScreenTurns = 0; events.Add(new MessageEvent("The opposing team's Light Screen wore off!")); }
                        if (ctx.State.EnemySafeguardTurns > 0) { ctx.State.EnemySafeguardTurns = 0; events.Add(new MessageEvent("The opposing team is no longer protected by Safeguard!")); }
                        if (ctx.State.EnemyMistTurns > 0) { ctx.State.EnemyMistTurns = 0; events.Add(new MessageEvent("The opposing team's Mist wore off!")); }
                    }

                    // Also clear USER's side hazards!
                    if (ctx.User.IsPlayer)
                    {
                        // The user's side loses only hazards here; its screens, Safeguard and Mist
                        // stay up. If user and target were on the same side, the target pass would
                        // already have zeroed these, so the checks would fail and no message would
                        // be repeated.
                        if (ctx.State.PlayerSpikesLayers > 0) { ctx.State.PlayerSpikesLayers = 0; events.Add(new MessageEvent("The spikes disappeared from around your team!")); }
                        if (ctx.State.PlayerStealthRock) { ctx.State.PlayerStealthRock = false; events.Add(new MessageEvent("The pointed stones disappeared from around your team!")); }
                        if (ctx.State.PlayerToxicSpikesLayers > 0) { ctx.State.PlayerToxicSpikesLayers = 0; events.Add(new MessageEvent("The poison spikes disappeared from around your team!")); }
                    }
                    else
                    {
                        if (ctx.State.EnemySpikesLayers > 0) { ctx.State.EnemySpikesLayers = 0; events.Add(new MessageEvent("The spikes disappeared from around the opposing team!")); }
                        if (ctx.State.EnemyStealthRock) { ctx.State.EnemyStealthRock = false; events.Add(new MessageEvent("The pointed stones disappeared from around the opposing team!")); }
                        if (ctx.State.EnemyToxicSpikesLayers > 0) { ctx.State.EnemyToxicSpikesLayers = 0; events.Add(new MessageEvent("The poison spikes disappeared from around the opposing team!")); }
                    }

                    return events;
                }
            });
        }
    }
}
