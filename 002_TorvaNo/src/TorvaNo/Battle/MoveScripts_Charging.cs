/*
 * Registers two-turn move behaviours with MoveScriptRegistry, most of them by sending OnTryMove
 * through HandleChargeTurn. On a move's first use, that helper posts the charge message and a
 * ChargingEvent. It also marks the user with the shared "twoturnmove" volatile plus a
 * move-specific one, sets IsCharging and ChargingMove, and returns null so the attack is held
 * back. On the next use it finds "twoturnmove", clears that state and returns true so the move
 * goes ahead. Fly, Dig, Dive, Bounce and Shadow Force attach a two-turn MoveCondition that says
 * which moves still reach the user and which deal doubled damage. Solar Beam checks the weather
 * before calling the helper, and Skull Bash runs its own copy of the helper's steps so it can
 * raise Defense.
 */
using System.Collections.Generic;
using TorvaNo.Data;

namespace TorvaNo.Battle
{
    /// <summary>
    /// Two-turn move scripts: Fly, Dig, Dive, Bounce, Shadow Force, Solar Beam,
    /// Sky Attack, Razor Wind, Skull Bash, Freeze Shock, Ice Burn.
    /// First-turn charge logic, semi-invulnerability, power overrides.
    /// </summary>
    public static class MoveScripts_Charging
    {
        /// <summary>
        /// Every Condition here uses Duration = 2. For Fly, the OnInvulnerability predicate returns
        /// true only for Thunder, Hurricane, Gust, Twister, Sky Uppercut and Smack Down.
        /// OnSourceModifyDamage doubles only Gust and Twister, so a 40-damage Gust becomes 80f.
        /// </summary>
        public static void Register()
        {
            // ── Fly / Dig / Dive / Bounce (same pattern: semi-invulnerable) ──

            MoveScriptRegistry.Register(MoveId.Fly, new MoveScript
            {
                OnTryMove = (ctx, events) =>
                    HandleChargeTurn(ctx, events, "fly",
                        $"{ctx.User.DisplayName} flew up high!"),
                Condition = new MoveCondition
                {
                    Duration = 2,
                    OnInvulnerability = m => m == MoveId.Thunder || m == MoveId.Hurricane
                        || m == MoveId.Gust || m == MoveId.Twister || m == MoveId.SkyUppercut
                        || m == MoveId.SmackDown,
                    OnSourceModifyDamage = (m, dmg) =>
                        m == MoveId.Gust || m == MoveId.Twister ? dmg * 2f : dmg,
                }
            });

            // Dig's predicate lets only Earthquake and Magnitude through and doubles their damage.
            // An Earthquake worth 90 becomes 180f. OnImmunity returns true for the weather strings
            // "sandstorm" and "hail".
            MoveScriptRegistry.Register(MoveId.Dig, new MoveScript
            {
                OnTryMove = (ctx, events) =>
                    HandleChargeTurn(ctx, events, "dig",
                        $"{ctx.User.DisplayName} dug a hole!"),
                Condition = new MoveCondition
                {
                    Duration = 2,
                    OnInvulnerability = m => m == MoveId.Earthquake || m == MoveId.Magnitude,
                    OnSourceModifyDamage = (m, dmg) =>
                        m == MoveId.Earthquake || m == MoveId.Magnitude ? dmg * 2f : dmg,
                    OnImmunity = type => type == "sandstorm" || type == "hail",
                }
            });

            // Dive mirrors Dig with Surf and Whirlpool as the moves that pass and deal double
            // damage. It also returns true from OnImmunity for "sandstorm" and "hail".
            MoveScriptRegistry.Register(MoveId.Dive, new MoveScript
            {
                OnTryMove = (ctx, events) =>
                    HandleChargeTurn(ctx, events, "dive",
                        $"{ctx.User.DisplayName} hid underwater!"),
                Condition = new MoveCondition
                {
                    Duration = 2,
                    OnInvulnerability = m => m == MoveId.Surf || m == MoveId.Whirlpool,
                    OnSourceModifyDamage = (m, dmg) =>
                        m == MoveId.Surf || m == MoveId.Whirlpool ? dmg * 2f : dmg,
                    OnImmunity = type => type == "sandstorm" || type == "hail",
                }
            });

            // Bounce uses the same six-move predicate as Fly and doubles only Gust and Twister.
            // The two differ only in the volatile ID "bounce" and the message.
            MoveScriptRegistry.Register(MoveId.Bounce, new MoveScript
            {
                OnTryMove = (ctx, events) =>
                    HandleChargeTurn(ctx, events, "bounce",
                        $"{ctx.User.DisplayName} sprang up!"),
                Condition = new MoveCondition
                {
                    Duration = 2,
                    OnInvulnerability = m => m == MoveId.Thunder || m == MoveId.Hurricane
                        || m == MoveId.Gust || m == MoveId.Twister || m == MoveId.SkyUppercut
                        || m == MoveId.SmackDown,
                    OnSourceModifyDamage = (m, dmg) =>
                        m == MoveId.Gust || m == MoveId.Twister ? dmg * 2f : dmg,
                }
            });

            // ── Shadow Force (no invulnerability) ───────────────────

            MoveScriptRegistry.Register(MoveId.ShadowForce, new MoveScript
            {
                BreaksProtect = true,
                OnTryMove = (ctx, events) =>
                    HandleChargeTurn(ctx, events, "shadowforce",
                        $"{ctx.User.DisplayName} vanished instantly!"),
                Condition = new MoveCondition
                {
                    Duration = 2,
                    OnInvulnerability = m => false, // No invulnerability
                }
            });

            // ── Solar Beam (weather skips charge) ───────────────────

            MoveScriptRegistry.Register(MoveId.SolarBeam, new MoveScript
            {
                OnTryMove = (ctx, events) =>
                {
                    // When not already charging, sun returns true before HandleChargeTurn runs, so
                    // no volatiles are added and the beam fires on the same turn it is chosen.
                    var weather = ctx.State.CurrentWeather;
                    // Sun / Harsh Sunlight: instant fire
                    if (weather == Weather.Sun && !ctx.User.IsCharging)
                        return true;
                    // Rain / Sandstorm / Hail: 60 BP but still charges
                    // We handle BP in BasePowerCallback, but need to charge here
                    return HandleChargeTurn(ctx, events, "solarbeam",
                        $"{ctx.User.DisplayName} absorbed light!");
                },
                BasePowerCallback = ctx =>
                {
                    // This callback is separate from the charge check above. Rain, Sandstorm or
                    // Hail give 60, while any other weather, Sun included, returns 0, which the
                    // existing comment marks as "use default". So a Solar Beam fired in Sun or
                    // clear weather keeps its listed power.
                    var weather = ctx.State.CurrentWeather;
                    if (weather == Weather.Rain || weather == Weather.Sandstorm
                        || weather == Weather.Hail)
                        return 60;
                    return 0; // Use default
                }
            });

            // ── Sky Attack (increased crit) ─────────────────────────

            MoveScriptRegistry.Register(MoveId.SkyAttack, new MoveScript
            {
                CritRatio = 2,
                OnTryMove = (ctx, events) =>
                    HandleChargeTurn(ctx, events, "skyattack",
                        $"{ctx.User.DisplayName} is glowing!"),
            });

            // ── Razor Wind (increased crit) ─────────────────────────

            MoveScriptRegistry.Register(MoveId.RazorWind, new MoveScript
            {
                CritRatio = 2,
                OnTryMove = (ctx, events) =>
                    HandleChargeTurn(ctx, events, "razorwind",
                        $"{ctx.User.DisplayName} whipped up a whirlwind!"),
            });

            // ── Skull Bash ──────────────────────────────────────────

            MoveScriptRegistry.Register(MoveId.SkullBash, new MoveScript
            {
                OnTryMove = (ctx, events) =>
                {
                    // Skull Bash repeats HandleChargeTurn's steps inline so that a Defense raise
                    // can sit in the first turn. A true result from removing "twoturnmove" means
                    // the previous call left the user charging, so this is the attack turn.
                    if (ctx.User.RemoveVolatile("twoturnmove"))
                    {
                        // The "skullbash" volatile and both charging fields are cleared before
                        // returning true, so the next use starts a fresh charge.
                        ctx.User.RemoveVolatile("skullbash");
                        ctx.User.IsCharging = false;
                        ctx.User.ChargingMove = null;
                        return true;
                    }
                    // First-turn path: the message and ChargingEvent come before the stat change,
                    // so they are posted in that order.
                    events.Add(new MessageEvent($"{ctx.User.DisplayName} lowered its head!"));
                    events.Add(new ChargingEvent
                    {
                        IsPlayer = ctx.User.IsPlayer,
                        ChargeEffect = "skullbash"
                    });
                    // ApplyStatChange returns the change it applied. When that is 0, no
                    // StatChangeEvent is posted, but charging still starts below.
                    int def = ctx.User.ApplyStatChange("defense", 1);
                    if (def != 0) events.Add(new StatChangeEvent
                    {
                        IsPlayer = ctx.User.IsPlayer,
                        DaldedorName = ctx.User.DisplayName,
                        Stat = "defense", Stages = 1
                    });
                    // The two volatiles and the two charging fields are set together. This makes
                    // the next Skull Bash call find "twoturnmove" and take the attack branch.
                    ctx.User.AddVolatile("twoturnmove");
                    ctx.User.AddVolatile("skullbash");
                    ctx.User.IsCharging = true;
                    ctx.User.ChargingMove = "skullbash";
                    // Returning null rather than true holds the attack for this turn.
                    return null; // Don't use move this turn
                }
            });

            // ── Freeze Shock / Ice Burn ─────────────────────────────

            MoveScriptRegistry.Register(MoveId.FreezeShock, new MoveScript
            {
                OnTryMove = (ctx, events) =>
                    HandleChargeTurn(ctx, events, "freezeshock",
                        $"{ctx.User.DisplayName} became cloaked in a freezing light!"),
            });

            // Freeze Shock and Ice Burn, like Sky Attack and Razor Wind, rely only on the shared
            // helper. Neither has a Condition, so the user has no invulnerability predicate while
            // charging.
            MoveScriptRegistry.Register(MoveId.IceBurn, new MoveScript
            {
                OnTryMove = (ctx, events) =>
                    HandleChargeTurn(ctx, events, "iceburn",
                        $"{ctx.User.DisplayName} is radiating a blazing aura!"),
            });
        }

        /// <summary>
        /// Standard two-turn charge logic. If not charging, start charging.
        /// If already charging, proceed with attack.
        /// </summary>
        private static bool? HandleChargeTurn(MoveContext ctx,
            List<BattleEvent> events, string volatileId, string chargeMessage)
        {
            // If we're already charging, this is the attack turn
            if (ctx.User.RemoveVolatile("twoturnmove"))
            {
                // RemoveVolatile works as the check here. A true result means "twoturnmove" was
                // present from the charge turn, so the move-specific volatile named by volatileId
                // is dropped as well.
                ctx.User.RemoveVolatile(volatileId);
                // IsCharging and ChargingMove are reset together so neither one is left stale
                // after the attack.
                ctx.User.IsCharging = false;
                ctx.User.ChargingMove = null;
                // For Solar Beam in Sun, this branch still finishes a charge begun earlier,
                // because its sun shortcut applies only when IsCharging is false.
                return true; // Proceed to damage phase
            }

            // First turn: start charging
            events.Add(new MessageEvent(chargeMessage));
            // The event is tagged with the same volatileId string, for example "fly", as the
            // volatile added below.
            events.Add(new ChargingEvent
            {
                IsPlayer = ctx.User.IsPlayer,
                ChargeEffect = volatileId
            });
            // Traced for Fly: "twoturnmove" and "fly" are added, IsCharging becomes true and
            // ChargingMove becomes "fly". The next Fly call then removes "twoturnmove" above and
            // returns true.
            ctx.User.AddVolatile("twoturnmove");
            ctx.User.AddVolatile(volatileId);
            ctx.User.IsCharging = true;
            ctx.User.ChargingMove = volatileId;
            // A null result skips the move this turn instead of using it. Only the second call
            // returns true.
            return null; // Don't use move this turn
        }
    }
}
