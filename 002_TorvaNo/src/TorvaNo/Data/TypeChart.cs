using System.Collections.Generic;

namespace TorvaNo.Data;

/// <summary>
/// Type effectiveness chart: each cell holds the damage multiplier.
/// Defaults to 1.0x (normal damage) for all unspecified matchups.
/// </summary>
public class TypeChart
{
	// Outer key = attacking type, inner key = defending type, value = multiplier
	private readonly Dictionary<DaldedorType, Dictionary<DaldedorType, float>> _chart = new();
	/// <summary>
	/// True until any matchup is set, so an unloaded chart can be detected. Lookups still return
	/// 1.0x.
	/// </summary>
	public bool IsEmpty => _chart.Count == 0;

	public void SetEffectiveness(DaldedorType attacker, DaldedorType defender, float multiplier)
	{
		if (!_chart.TryGetValue(attacker, out var defenders))
		{
			defenders = new Dictionary<DaldedorType, float>();
			_chart[attacker] = defenders;
		}

		// Setting the same pair again overwrites the earlier multiplier.
		defenders[defender] = multiplier;
	}

	/// <summary>Get single-type effectiveness multiplier. Defaults to 1.0x if unset.</summary>
	public float GetEffectiveness(DaldedorType attacker, DaldedorType defender)
	{
		if (_chart.TryGetValue(attacker, out var defenders))
		{
			if (defenders.TryGetValue(defender, out float multiplier))
				return multiplier;
		}

		return 1.0f;
	}

	/// <summary>Get combined effectiveness for a defender with multiple types (multiply all).</summary>
	public float GetEffectiveness(DaldedorType attacker, DaldedorType[] defenderTypes)
	{
		// An empty type array gives 1.0x. Example: a 2x matchup against one type and a 0.5x
		// matchup against the other gives 1.0x.
		float total = 1.0f;
		foreach (var defType in defenderTypes)
		{
			total *= GetEffectiveness(attacker, defType);
		}
		return total;
	}
}
