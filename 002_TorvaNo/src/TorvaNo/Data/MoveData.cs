using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Serialization;

namespace TorvaNo.Data;

/// <summary>
/// Typed mirror of move JSON metadata.
/// </summary>
public class MoveMetaData
{
    public string Ailment { get; set; } = "none";
    public int AilmentChance { get; set; }
    public int FlinchChance { get; set; }
    public int CritRate { get; set; }
    public int Drain { get; set; }
    public int Healing { get; set; }
    /// <summary>
    /// Null means the move has no multi-hit or multi-turn range.
    /// </summary>
    public int? MinHits { get; set; }
    public int? MaxHits { get; set; }
    public int? MinTurns { get; set; }
    public int? MaxTurns { get; set; }
    public List<MoveStatChange> StatChanges { get; set; }
}

public class MoveStatChange
{
    public string Stat { get; set; } = "";
    public int Change { get; set; }
}

/// <summary>
/// Move effect data: secondary effects, boosts, status, drain, recoil, hits and flags.
/// </summary>
public class MoveEffectData
{
    public SecondaryEffectData Secondary { get; set; }
    public Dictionary<string, int> Boosts { get; set; }
    public string Status { get; set; }
    public string VolatileStatus { get; set; }
    /// <summary>
    /// Arrays hold fraction pairs such as numerator and denominator, as the JSON gives them.
    /// </summary>
    public int[] Drain { get; set; }
    public int[] Recoil { get; set; }
    public int[] Multihit { get; set; }
    public int[] Heal { get; set; }
    public bool Ohko { get; set; }
    public string Selfdestruct { get; set; }
    public string Weather { get; set; }
    public string SideCondition { get; set; }
    public bool ForceSwitch { get; set; }
    public bool SelfSwitch { get; set; }
    public SelfEffectData Self { get; set; }
    public bool StallingMove { get; set; }
    public bool WillCrit { get; set; }
    public int CritRatio { get; set; }
    public bool IsTwoTurnMove { get; set; }
    public string ChargeEffect { get; set; }
    public Dictionary<string, bool> Flags { get; set; }
    public string Target { get; set; }
    public int Priority { get; set; }
}

public class SecondaryEffectData
{
    public int Chance { get; set; }
    public string Status { get; set; }
    public Dictionary<string, int> Boosts { get; set; }
    public string VolatileStatus { get; set; }
}

public class SelfEffectData
{
    public Dictionary<string, int> Boosts { get; set; }
    public string VolatileStatus { get; set; }
}

/// <summary>A known move with its type, category, power, accuracy and power points.</summary>
public class MoveSlot
{
    /// <summary>
    /// Type, category, power, accuracy and PP are copied here so battle code does not look them up
    /// again.
    /// </summary>
    public DaldedorType Type { get; set; }
    public MoveCategory Category { get; set; }
    public int Power { get; set; }
    public int Accuracy { get; set; }
    public string MoveName { get; set; } = "";
    public string MoveId { get; set; } = "";
    public int CurrentPp { get; set; }
    public int MaxPp { get; set; }

    /// <summary>Internal-only: parallel numeric ID for fast battle lookups. Not persisted.</summary>
    [JsonIgnore]
    public int NumericMoveId { get; set; }

    /// <summary>Typed MoveId enum value derived from NumericMoveId.</summary>
    [JsonIgnore]
    public MoveId MoveEnum => (MoveId)NumericMoveId;
}

public class NatureData
{
    public string Name { get; set; } = "";
    public string Increased { get; set; }
    public string Decreased { get; set; }

    /// <summary>
    /// A nature is neutral only when neither stat is named.
    /// </summary>
    public bool IsNeutral => Increased == null && Decreased == null;

    /// <summary>
    /// Stat names match exactly. A stat that is both Increased and Decreased gives 1.1, because the
    /// Increased check runs first.
    /// </summary>
    public float GetMultiplier(string statName)
    {
        if (statName == Increased) return 1.1f;
        if (statName == Decreased) return 0.9f;
        return 1.0f;
    }
}

public enum MoveCategory { Physical, Special, Status }

/// <summary>One entry of data/moves/moves.json.</summary>
public class MoveData
{
    /// <summary>The move's number, "id" in the JSON; lines up with the MoveId enum.</summary>
    [JsonPropertyName("id")]
    public int NumericId { get; set; }
    [JsonIgnore]
    public MoveId MoveEnum => (MoveId)NumericId;
    public string Name { get; set; } = "";
    /// <summary>Snake-case key derived from the name, e.g. "Water Spout" gives "water_spout".</summary>
    [JsonIgnore]
    public string Id => Name.ToLowerInvariant().Replace(' ', '_').Replace('-', '_');
    public DaldedorType Type { get; set; }
    public MoveCategory Category { get; set; }
    public int Power { get; set; }
    public int Accuracy { get; set; }
    public int Pp { get; set; }
    public int Priority { get; set; }
    /// <summary>Target kind as the data names it, e.g. "selected-daldedor" or "all-opponents".</summary>
    public string Target { get; set; } = "";
    public List<string> Flags { get; set; } = new();
    /// <summary>A contact move carries the "contact" flag.</summary>
    [JsonIgnore]
    public bool Contact => Flags != null && Flags.Contains("contact");
    public MoveMetaData Meta { get; set; }
    public string Description { get; set; } = "";
}
