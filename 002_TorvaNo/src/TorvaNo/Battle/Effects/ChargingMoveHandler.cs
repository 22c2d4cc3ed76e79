using System.Collections.Generic;
using TorvaNo.Data;

namespace TorvaNo.Battle.Effects
{
    /// <summary>
    /// Two-turn (charge) move handling: Solar Beam, Fly, Dig, Dive, Bounce, Phantom Force, Shadow Force and other charge moves.
    ///
    /// First turn: Sets the charging state and returns the events for the "charging" message.
    /// </summary>
    public static class ChargingMoveHandler
    {
        /// <summary>
        /// Set up the charging state on the first turn of a two-turn move.
        /// Returns a list of events to play out. Returns null if the move should fire immediately
        /// (e.g. Solar Beam in sun skips the charge turn).
        /// </summary>
        public static List<BattleEvent> HandleChargeTurn(BattleDaldedor user, MoveSlot moveSlot, MoveEffectData effect, BattleState state)
        {
            // Solar Beam in sun / harsh sunlight: skip charge turn entirely
            if (moveSlot.MoveId == "solar_beam" && state.CurrentWeather == Weather.Sun)
                return null;

            var events = new List<BattleEvent>();
            // Charge state is set before any message is built, so the user is marked as charging
            // even if the caller only plays part of the returned events.
            user.IsCharging = true;
            user.ChargingMove = moveSlot.MoveId;
            // Stores the effect key that CanHitSemiInvulnerable later receives; a null or empty
            // key there means the user can be hit by any move.
            user.ChargeEffect = effect.ChargeEffect;

            // Phantom Force and Shadow Force share one message; any key not listed here, including
            // null, falls to the generic charging text.
            string chargeMsg = effect.ChargeEffect switch
            {
                "fly"          => $"{user.DisplayName} flew up high!",
                "dig"          => $"{user.DisplayName} burrowed underground!",
                "dive"         => $"{user.DisplayName} dove underwater!",
                "bounce"       => $"{user.DisplayName} sprang up!",
                "phantomforce" => $"{user.DisplayName} vanished instantly!",
                "shadowforce"  => $"{user.DisplayName} vanished instantly!",
                _              => $"{user.DisplayName} began charging power!"
            };

            events.Add(new MessageEvent(chargeMsg, false));

            // Carries the side and the effect key so the view can hide or animate the right
            // fighter.
            var chargingEvent = new ChargingEvent
            {
                IsPlayer = user.IsPlayer,
                ChargeEffect = effect.ChargeEffect
            };
            events.Add(chargingEvent);

            return events;
        }

        /// <summary>
        /// Check whether a move can hit a target using its semi-invulnerability effect.
        /// Returns true if the move can hit despite the semi-invulnerability.
        ///
        /// - Fly / Bounce: "Gust"-type moves (Gust, Twister, Sky Uppercut, Thunder, Hurricane,
        ///   Smack Down)
        /// - Dig: "Earthquake-type" (Earthquake, Magnitude, Fissure)
        /// - Dive: "Surf-type" (Surf, Whirlpool)
        /// - Phantom Force / Shadow Force: cannot be hit by anything
        /// </summary>
        public static bool CanHitSemiInvulnerable(string moveId, string chargeEffect)
        {
            // No charge effect means no semi-invulnerability, so every move can connect.
            if (string.IsNullOrEmpty(chargeEffect)) return true;

            switch (chargeEffect)
            {
                case "fly":
                case "bounce":
                    // Move IDs are compared exactly and case-sensitively, so a differently spelled
                    // ID is treated as unable to hit.
                    return moveId == "thunder" || moveId == "hurricane" || moveId == "gust"
                        || moveId == "twister" || moveId == "sky_uppercut" || moveId == "smack_down";

                case "dig":
                    return moveId == "earthquake" || moveId == "magnitude" || moveId == "fissure";

                case "dive":
                    return moveId == "surf" || moveId == "whirlpool";

                case "phantomforce":
                case "shadowforce":
                    // Unlike the other cases, no move ID is allowed through here.
                    return false; // Cannot be hit by anything

                // Charge effects with no hiding state, such as the generic charge, leave the user
                // open to any move.
                default:
                    return true;
            }
        }
    }
}
