using System;
using System.Collections.Generic;
using TorvaNo.Data;

namespace TorvaNo.Battle
{
    /// <summary>
    /// Shared utility methods for the battle system.
    /// </summary>
    public static class BattleUtils
    {
        /// <summary>
        /// One shared unseeded Random; System.Random is not thread-safe.
        /// </summary>
        private static readonly Random _rng = new Random();

        /// <summary>Random integer between min and max, both inclusive.</summary>
        public static int RandomInt(int min, int max)
        {
            // Random.Next excludes its upper bound, hence max + 1; RandomInt(1, 3) returns 1, 2 or
            // 3. max equal to int.MaxValue would overflow.
            return _rng.Next(min, max + 1);
        }

        /// <summary>Generate a random percentage chance. Returns true if roll succeeds.</summary>
        public static bool RandomChance(int percent)
        {
            // Rolls 0..99, so percent 0 never succeeds and 100 or more always does.
            return _rng.Next(100) < percent;
        }

        /// <summary>Map stat string to StatType. Returns null if unrecognized.</summary>
        public static StatType? ResolveStat(string stat)
        {
            if (string.IsNullOrEmpty(stat)) return null;
            // Case-insensitive; empty or unknown names give null.
            switch (stat.ToLowerInvariant())
            {
                case "atk": case "attack": return StatType.Attack;
                case "def": case "defense": return StatType.Defense;
                case "spa": case "spatk": case "spattack": case "special-attack": return StatType.SpAttack;
                case "spd": case "spdef": case "spdefense": case "special-defense": return StatType.SpDefense;
                case "spe": case "speed": return StatType.Speed;
                case "acc": case "accuracy": return StatType.Accuracy;
                case "eva": case "evasion": case "evasiveness": return StatType.Evasion;
                default: return null;
            }
        }

        /// <summary>Get a display-friendly name for a stat string.</summary>
        public static string StatDisplayName(string stat)
        {
            var statEnum = ResolveStat(stat);
            if (statEnum.HasValue)
            {
                switch (statEnum.Value)
                {
                    case StatType.Attack: return "Attack";
                    case StatType.Defense: return "Defense";
                    case StatType.SpAttack: return "Sp. Atk";
                    case StatType.SpDefense: return "Sp. Def";
                    case StatType.Speed: return "Speed";
                    // Accuracy and evasion names are lowercase, unlike the other stats.
                    case StatType.Accuracy: return "accuracy";
                    case StatType.Evasion: return "evasiveness";
                }
            }
            // Unknown stat strings are passed through unchanged for display.
            return stat;
        }

        /// <summary>Parse a status string into StatusCondition.</summary>
        public static StatusCondition ParseStatus(string status)
        {
            // Matches case-sensitively, unlike ParseWeather; unknown or null input gives None.
            switch (status)
            {
                case "brn": case "burn": return StatusCondition.Burn;
                case "par": case "paralysis": return StatusCondition.Paralysis;
                case "psn": case "poison": return StatusCondition.Poison;
                case "tox": case "badpoison": case "toxic": return StatusCondition.BadPoison;
                case "slp": case "sleep": return StatusCondition.Sleep;
                case "frz": case "freeze": return StatusCondition.Freeze;
                default: return StatusCondition.None;
            }
        }

        /// <summary>Get display name for status condition.</summary>
        public static string StatusName(StatusCondition status)
        {
            switch (status)
            {
                case StatusCondition.Burn: return "a burn";
                case StatusCondition.Paralysis: return "paralysis";
                case StatusCondition.Poison: return "poisoning";
                case StatusCondition.BadPoison: return "bad poisoning";
                case StatusCondition.Sleep: return "sleep";
                case StatusCondition.Freeze: return "freezing";
                // None and unlisted values give an empty string.
                default: return "";
            }
        }

        /// <summary>Parse a weather string into Weather enum.</summary>
        public static Weather ParseWeather(string weather)
        {
            // Null input is safe through ?. and gives None.
            switch (weather?.ToLowerInvariant())
            {
                case "raindance": case "rain": return Weather.Rain;
                case "sunnyday": case "sun": return Weather.Sun;
                case "sandstorm": return Weather.Sandstorm;
                case "hail": return Weather.Hail;
                default: return Weather.None;
            }
        }

        /// <summary>Get stat change message with intensity based on stage count.</summary>
        public static string StatChangeMessage(string daldedorName, string stat, int stages)
        {
            string statName = StatDisplayName(stat);

            // Changes of 3 or more stages share one wording, as do drops of 3 or more; 0 gives an
            // empty string.
            if (stages >= 3) return (daldedorName + "'s " + statName + " rose drastically!");
            if (stages == 2) return (daldedorName + "'s " + statName + " rose sharply!");
            if (stages == 1) return (daldedorName + "'s " + statName + " rose!");
            if (stages == -1) return (daldedorName + "'s " + statName + " fell!");
            if (stages == -2) return (daldedorName + "'s " + statName + " harshly fell!");
            if (stages <= -3) return (daldedorName + "'s " + statName + " severely fell!");
            return "";
        }

        /// <summary>
        /// Gets the effective weight of a Daldedor in kg, accounting for attached volatiles.
        /// </summary>
        public static int GetEffectiveWeight(BattleDaldedor daldedor)
        {
            // Missing data manager or species falls back to 50 kg.
            var data = DataManager.Instance?.GetSpecies(daldedor.Instance.SpeciesDexNumber);
            int baseWeight = (int)(data?.Weight ?? 50f); // weight in kg

            // Autotomize: reduces weight by 100kg per stack
            if (daldedor.HasVolatile("autotomize"))
            {
                // Without a stored count one stack is assumed; e.g. 150 kg with 2 stacks becomes
                // max(1, 150 - 200) = 1.
                int stacks = daldedor.GetVolatileData("autotomize_count") is int s ? s : 1;
                baseWeight = Math.Max(1, baseWeight - (100 * stacks));
            }

            // Heavy Metal (double weight) / Light Metal (halve weight)
            if (daldedor.Ability == AbilityId.HeavyMetal) baseWeight *= 2;
            else if (daldedor.Ability == AbilityId.LightMetal) baseWeight = Math.Max(1, baseWeight / 2);

            // Float Stone halves weight
            if (daldedor.HeldItem == ItemId.FloatStone) baseWeight = Math.Max(1, baseWeight / 2);

            // Weight is never below 1 kg, and fractional species weights are truncated.
            return Math.Max(1, baseWeight);
        }

        /// <summary>
        /// Sound-based moves (for Soundproof, Uproar, etc.)
        /// </summary>
        private static readonly HashSet<MoveId> _soundMoves = new HashSet<MoveId>
        {
            MoveId.Growl, MoveId.Roar, MoveId.Sing, MoveId.Supersonic,
            MoveId.Screech, MoveId.Snore, MoveId.Uproar, MoveId.MetalSound,
            MoveId.GrassWhistle, MoveId.HyperVoice, MoveId.BugBuzz,
            MoveId.Chatter, MoveId.Round, MoveId.EchoedVoice, MoveId.RelicSong,
            MoveId.Snarl, MoveId.PerishSong, MoveId.HealBell
        };

        public static bool IsSoundMove(MoveId id)
        {
            return _soundMoves.Contains(id);
        }

        /// <summary>Check if a move is a sound-based move by MoveData.</summary>
        public static bool IsSoundMove(MoveData move)
        {
            // move must not be null.
            return _soundMoves.Contains(move.MoveEnum);
        }

        /// <summary>
        /// Effective weather: returns Weather.None if Cloud Nine/Air Lock is active.
        /// </summary>
        public static Weather GetEffectiveWeather(BattleState state)
        {
            // Suppression only masks the weather; CurrentWeather and WeatherTurns are left as they
            // are.
            if (state.CurrentWeather == Weather.None) return Weather.None;

            foreach (var side in state.Sides)
            {
                foreach (var pkmn in side.ActiveSlots)
                {
                    // Fainted Daldedor no longer suppress weather.
                    if (pkmn == null || pkmn.IsFainted) continue;
                    if (pkmn.Ability == AbilityId.CloudNine || pkmn.Ability == AbilityId.AirLock)
                        return Weather.None;
                }
            }

            return state.CurrentWeather;
        }

        /// <summary>
        /// Checks if any active (not fainted) Daldedor has the uproar volatile.
        /// </summary>
        public static bool IsUproarActive(BattleState state)
        {
            foreach (var side in state.Sides)
            {
                foreach (var pkmn in side.ActiveSlots)
                {
                    if (pkmn != null && !pkmn.IsFainted && pkmn.HasVolatile("uproar"))
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns true if the attacking type is in the fixed list of immune type pairs.
        /// </summary>
        public static bool IsTypeImmune(DaldedorType attackType, DaldedorType defenseType)
        {
            // Ground type is immune to Electric
            if (attackType == DaldedorType.Electric && defenseType == DaldedorType.Ground) return true;
            // Flying is immune to Ground
            if (attackType == DaldedorType.Ground && defenseType == DaldedorType.Flying) return true;
            // Dark is immune to Psychic
            if (attackType == DaldedorType.Psychic && defenseType == DaldedorType.Dark) return true;
            // Ghost is immune to Normal and Fighting
            if (attackType == DaldedorType.Normal && defenseType == DaldedorType.Ghost) return true;
            if (attackType == DaldedorType.Fighting && defenseType == DaldedorType.Ghost) return true;
            // Normal is immune to Ghost
            if (attackType == DaldedorType.Ghost && defenseType == DaldedorType.Normal) return true;
            // Steel is immune to Poison
            if (attackType == DaldedorType.Poison && defenseType == DaldedorType.Steel) return true;
            // Fairy is immune to Dragon
            if (attackType == DaldedorType.Dragon && defenseType == DaldedorType.Fairy) return true;
            return false;
        }
    }
}
