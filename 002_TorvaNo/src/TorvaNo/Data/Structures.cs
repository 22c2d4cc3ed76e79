using System;
using System.Collections.Generic;

namespace TorvaNo.Data
{
    public class AbilityData
    {
        public int Id { get; set; }
        public string Name { get; set; } = "";
        public string StringId { get; set; } = "";
        public string Description { get; set; } = "";
        public string ShortDescription { get; set; } = "";

        /// <summary>Strip encoding tags: [Variable]{150:value} → "value"</summary>
        public static string CleanDescription(string text)
        {
            if (string.IsNullOrEmpty(text)) return text;
            // Pattern: [optional_text]{extra_data} → extra_data after colon, or inner text
            return System.Text.RegularExpressions.Regex.Replace(text, @"\[([^\]]*)\]\{([^\}]*)\}",
                m =>
                {
                    string innerText = m.Groups[1].Value;
                    // The text after the colon wins over the bracketed text. Without a colon
                    // the bracketed text is used.
                    string content = m.Groups[2].Value;
                    int colon = content.IndexOf(':');
                    if (colon >= 0)
                    {
                        // Only the first letter is upper-cased and hyphens become spaces, so
                        // "heat-power-seed" becomes "Heat power seed".
                        string afterColon = content[(colon + 1)..];
                        // Convert hyphen-separated ID to readable name
                        // "heat-power-seed" → "Heat power seed"
                        return afterColon.Length > 0
                            ? char.ToUpper(afterColon[0]) + afterColon[1..].Replace('-', ' ')
                            : "";
                    }
                    return innerText;
                });
        }
    }

    /// <summary>
    /// Ability effect data (sourced from abilities_effects.json).
    /// Defines passive ability behavior.
    /// </summary>
    public class AbilityEffectData
    {
        /// <summary>
        /// Hook types this ability responds to (e.g. "OnDamageBoost", "EndOfTurn", "OnSwitchIn").
        /// </summary>
        public string[] Hooks { get; set; } = null!;

        /// <summary>
        /// Immunity type: "Ground", "Water", "Electric", "Fire", "Grass", etc.
        /// </summary>
        public string Immunity { get; set; } = null!;

        /// <summary>
        /// Status condition this ability is immune to.
        /// </summary>
        public string StatusImmunity { get; set; } = null!;

        /// <summary>
        /// Stat multiplier for damage calculations (e.g. 1.5 for Technician, 0.5 for Thick Fat).
        /// </summary>
        public float StatMultiplier { get; set; }

        /// <summary>
        /// Condition for stat multiplier: "HP<=33%", "Move:Normal", "Move:Fire", etc.
        /// </summary>
        public string StatCondition { get; set; } = null!;

        /// <summary>
        /// Move type affected (e.g. "Fire", "Normal").
        /// </summary>
        public string AffectedMoveType { get; set; } = null!;

        /// <summary>
        /// Chance to trigger on contact (e.g. 30 for 30%, 100 for always).
        /// </summary>
        public int ContactChance { get; set; }

        /// <summary>
        /// Status applied on contact (e.g. "Poison", "Paralysis", "Burn", "Sleep", "Freeze").
        /// </summary>
        public string ContactStatus { get; set; } = null!;

        /// <summary>
        /// Weather condition created by this ability (e.g. "Rain", "Sunny").
        /// </summary>
        public string Weather { get; set; } = null!;

        /// <summary>
        /// Opponent KO stat increases (e.g. {"Attack": 1} for Beast Boost)
        /// </summary>
        public Dictionary<string, int> OpponentBoosts { get; set; } = null!;

        /// <summary>
        /// Condition for heal: "Status", "Weather:Rain", "Weather:Sunny", "AirborneTarget".
        /// </summary>
        public string HealCondition { get; set; } = null!;

        /// <summary>
        /// HP healed as fraction of max HP (e.g. 0.0625f for 1/16, 0.25f for 1/4).
        /// </summary>
        public float HealAmount { get; set; }

        /// <summary>
        /// Whether burn damage reduction is ignored.
        /// </summary>
        public bool IgnoresBurn { get; set; }

        /// <summary>
        /// Whether critical hits are prevented against this Daldedor.
        /// </summary>
        public bool BlocksCrit { get; set; }

        /// <summary>
        /// Type absorbed: "Water" for Water Absorb.
        /// </summary>
        public string AbsorbType { get; set; } = null!;

        /// <summary>
        /// HP healed when absorbing (fraction of max HP).
        /// </summary>
        public float AbsorbHeal { get; set; }

        /// <summary>
        /// Damage multiplier for incoming hits.
        /// </summary>
        public float DamageMultiplier { get; set; }

        /// <summary>
        /// Condition: "Fire", "Ice", "Fainted".
        /// </summary>
        public string DamageCondition { get; set; } = null!;

        /// <summary>
        /// Power multiplier (for Mega Launcher/Strong Jaw).
        /// </summary>
        public float BasePowerMultiplier { get; set; }

        /// <summary>
        /// Condition: "PulseMove", "BiteMove", "SoundBasedMove".
        /// </summary>
        public string BasePowerCondition { get; set; } = null!;

        /// <summary>
        /// Speed multiplier (Chlorophyll/Sand Rush/Swift Swim).
        /// </summary>
        public float SpeedMultiplier { get; set; }

        /// <summary>
        /// Condition: "Sunny", "Sandstorm", "Rain".
        /// </summary>
        public string SpeedCondition { get; set; } = null!;

        /// <summary>
        /// Special effect type for unique abilities.
        /// </summary>
        public string SpecialEffect { get; set; } = null!;
    }

    /// <summary>
    /// Root structure for boat_routes.json.
    /// </summary>
    public class BoatRouteFile
    {
        /// <summary>Route name → destinations</summary>
        [System.Text.Json.Serialization.JsonPropertyName("routes")]
        public Dictionary<string, BoatRoute> Routes { get; set; } = new();
    }

    /// <summary>
    /// A single boat route with its destinations.
    /// </summary>
    public class BoatRoute
    {
        /// <summary>Map ID + position for the NPC figure.</summary>
        [System.Text.Json.Serialization.JsonPropertyName("npcMap")]
        public int[]? NpcMap { get; set; }

        /// <summary>Available destinations.</summary>
        [System.Text.Json.Serialization.JsonPropertyName("destinations")]
        public List<BoatDestination> Destinations { get; set; } = new();
    }

    /// <summary>
    /// A single boat destination option.
    /// </summary>
    public class BoatDestination
    {
        /// <summary>Destination name (ex: "Goldenrod").</summary>
        [System.Text.Json.Serialization.JsonPropertyName("name")]
        public string Name { get; set; } = null!;

        /// <summary>Map ID + position to teleport to after payment.</summary>
        [System.Text.Json.Serialization.JsonPropertyName("map")]
        public int[] Map { get; set; } = null!;

        /// <summary>Tile [x, y] on target map.</summary>
        [System.Text.Json.Serialization.JsonPropertyName("tile")]
        public int[] Tile { get; set; } = null!;

        /// <summary>Fare in money.</summary>
        [System.Text.Json.Serialization.JsonPropertyName("cost")]
        public int Cost { get; set; }

        /// <summary>Minimum badge count required (0 = no restriction).</summary>
        [System.Text.Json.Serialization.JsonPropertyName("minBadges")]
        public int MinBadges { get; set; }
    }

    /// <summary>
    /// Box storage for PC Box System (18 boxes × 30 slots).
    /// </summary>
    public class BoxStorage
    {
        public const int BoxCount = 18;
        public const int SlotsPerBox = 30;
        public const int Columns = 6;
        public const int Rows = 5;

        private DaldedorInstance[][] _boxes = null!;

        /// <summary>Custom box names (length: BoxCount).</summary>
        public string[] BoxNames { get; set; } = null!;

        /// <summary>
        /// All boxes as a 2D array. Setter pads any incoming array to at least
        /// BoxCount boxes, filling missing or null boxes with empty slots.
        /// Without this, deserializing a fewer-box save leaves the missing
        /// indices null and crashes any view indexing past the loaded prefix
        /// when the active box changes to a newly added one.
        /// </summary>
        public DaldedorInstance[][] Boxes
        {
            get => _boxes;
            set
            {
                // A null value from deserialisation becomes 18 empty boxes instead of a null
                // field.
                _boxes = value ?? new DaldedorInstance[BoxCount][];
                for (int i = 0; i < BoxCount; i++)
                {
                    // The array is grown to BoxCount only when the index passes its end. A longer
                    // incoming array keeps its extra boxes.
                    if (i >= _boxes.Length || _boxes[i] == null)
                    {
                        if (i >= _boxes.Length)
                        {
                            var resized = new DaldedorInstance[BoxCount][];
                            System.Array.Copy(_boxes, resized, _boxes.Length);
                            _boxes = resized;
                        }
                        _boxes[i] = new DaldedorInstance[SlotsPerBox];
                    }
                }
            }
        }

        public BoxStorage()
        {
            _boxes = new DaldedorInstance[BoxCount][];
            BoxNames = new string[BoxCount];
            for (int i = 0; i < BoxCount; i++)
            {
                _boxes[i] = new DaldedorInstance[SlotsPerBox];
                BoxNames[i] = $"BOX {i + 1}";
            }
        }

        /// <summary>Get daldedor at box/slot (null if empty).</summary>
        public DaldedorInstance? Get(int box, int slot)
        {
            // An out-of-range box or slot returns null, the same as an empty slot, so callers
            // cannot tell the two apart.
            if (box < 0 || box >= BoxCount || slot < 0 || slot >= SlotsPerBox) return null;
            return _boxes[box][slot];
        }

        /// <summary>Get daldedor at box/col/row.</summary>
        public DaldedorInstance? Get(int box, int col, int row)
        {
            // The grid is row-major, with slot = row × 6 + col. For example, col 2 and row 3 give
            // slot 20. Columns are not range-checked, so col 6 in row 0 lands on slot 6, which is
            // row 1, col 0.
            return Get(box, row * Columns + col);
        }

        /// <summary>Set daldedor at box/slot (null to clear).</summary>
        public void Set(int box, int slot, DaldedorInstance? pkmn)
        {
            // Writes out of range are silently dropped.
            if (box < 0 || box >= BoxCount || slot < 0 || slot >= SlotsPerBox) return;
            _boxes[box][slot] = pkmn!;
        }

        /// <summary>Set daldedor at box/col/row.</summary>
        public void Set(int box, int col, int row, DaldedorInstance? pkmn)
        {
            Set(box, row * Columns + col, pkmn);
        }

        /// <summary>Count occupied slots in a box.</summary>
        public int Count(int box)
        {
            if (box < 0 || box >= BoxCount) return 0;
            int count = 0;
            for (int i = 0; i < SlotsPerBox; i++)
                if (_boxes[box][i] != null) count++;
            return count;
        }

        /// <summary>Find first empty slot in a box. Returns -1 if full.</summary>
        public int FirstEmptySlot(int box)
        {
            if (box < 0 || box >= BoxCount) return -1;
            for (int i = 0; i < SlotsPerBox; i++)
                if (_boxes[box][i] == null) return i;
            return -1;
        }

        /// <summary>
        /// Sort a box by a comparer. Compacts non-null entries to the front so any
        /// pre-existing empty slots end up at the tail rather than scattered.
        /// </summary>
        public void Sort(int box, Comparison<DaldedorInstance> comparison)
        {
            if (box < 0 || box >= BoxCount) return;
            // Gathering the non-null entries first keeps the comparer from ever receiving null.
            var list = new List<DaldedorInstance>();
            for (int i = 0; i < SlotsPerBox; i++)
                if (_boxes[box][i] != null) list.Add(_boxes[box][i]);
            list.Sort(comparison);
            for (int i = 0; i < SlotsPerBox; i++)
                _boxes[box][i] = i < list.Count ? list[i] : null!;
        }

        /// <summary>Total IVs of a daldedor.</summary>
        public static int TotalIVs(DaldedorInstance p)
        {
            return p.IVs.Hp + p.IVs.Attack + p.IVs.Defense
                 + p.IVs.SpAttack + p.IVs.SpDefense + p.IVs.Speed;
        }

        /// <summary>Check if any IV is 31 (perfect).</summary>
        public static bool HasPerfectIV(DaldedorInstance p)
        {
            // 31 is treated as the maximum IV value.
            return p.IVs.Hp == 31 || p.IVs.Attack == 31 || p.IVs.Defense == 31
                || p.IVs.SpAttack == 31 || p.IVs.SpDefense == 31 || p.IVs.Speed == 31;
        }

        /// <summary>Check if any IV is 0.</summary>
        public static bool HasZeroIV(DaldedorInstance p)
        {
            return p.IVs.Hp == 0 || p.IVs.Attack == 0 || p.IVs.Defense == 0
                || p.IVs.SpAttack == 0 || p.IVs.SpDefense == 0 || p.IVs.Speed == 0;
        }
    }
}
