/*
 * Fixed per-species definitions: types, base stats, abilities, catch rate, size, growth, gender
 * ratio, egg groups and EV yield. Evolution lists possible evolutions, and each EvolutionEntry
 * names the target species number along with its trigger and optional conditions.
 */
using System;

namespace TorvaNo.Data;

public class SpeciesData
{
	public int Id { get; set; }
	public string StringId { get; set; } = "";
	public string Name { get; set; } = "";
	public DaldedorType[] Types { get; set; } = Array.Empty<DaldedorType>();
	public StatBlock BaseStats { get; set; } = new();
	public int BaseExp { get; set; }
	public string[] Abilities { get; set; } = Array.Empty<string>();
	public string? HiddenAbility { get; set; }
	public int CatchRate { get; set; } = 45;
	public float Height { get; set; }     // meters
	public float Weight { get; set; }     // kilograms
	public int BaseHappiness { get; set; } = 70;
	public string GrowthRate { get; set; } = "medium";
	/// <summary>
	/// Values from 0 to 100 are read as a male percentage, and any negative value, not only -1,
	/// makes IsGenderless true.
	/// </summary>
	public float GenderRatio { get; set; } = 50f; // % male (0=all female, 100=all male, -1=genderless)

	/// <summary>Whether this species is genderless (negative gender ratio).</summary>
	public bool IsGenderless => GenderRatio < 0;
	public string[] EggGroups { get; set; } = Array.Empty<string>();
	public StatBlock EvYield { get; set; } = new();
	public EvolutionEntry[] Evolution { get; set; } = Array.Empty<EvolutionEntry>();
}

/// <summary>
/// Apart from To and Trigger, every field defaults to null or zero, so an entry fills in only the
/// fields it uses.
/// </summary>
public class EvolutionEntry
{
	public int To { get; set; }
	public int Level { get; set; }
	public string? Item { get; set; }
	public string? HeldItem { get; set; }
	public string? Move { get; set; }
	public string? Location { get; set; }
	public string? TimeOfDay { get; set; }
	public string? Gender { get; set; }
	public string Trigger { get; set; } = "";
	public string? Condition { get; set; }
}
