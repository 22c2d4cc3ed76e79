/*
 * Holds one owned creature's full state as settable properties that System.Text.Json can write and
 * read back: species, level and experience, stat blocks, moves, held item and origin. The
 * JsonIgnore members are derived from these on every read. Clone builds a copy whose stat blocks,
 * type array and move slots are new objects.
 */
using System;
using System.Text.Json.Serialization;

namespace TorvaNo.Data;

public class DaldedorInstance
{
	public int SpeciesDexNumber { get; set; }
	public string SpeciesName { get; set; } = "MissingNo.";
	public string? Nickname { get; set; }
	public int Level { get; set; } = 1;
	public bool IsShiny { get; set; }
	public int CurrentExp { get; set; }
	public int ExpToNextLevel { get; set; } = 100;
	public Nature Nature { get; set; }
	public int AbilitySlot { get; set; }
	public string AbilityName { get; set; } = "";
	public StatBlock IVs { get; set; } = new();
	public StatBlock EVs { get; set; } = new();
	public int CurrentHp { get; set; }
	public int MaxHp { get; set; }
	public StatusCondition Status { get; set; }
	public StatBlock Stats { get; set; } = new(); // calculated: HP, Atk, Def, SpA, SpD, Spd
	/// <summary>
	/// Defaults to four entries, where a null entry is an empty move slot; Clone keeps the same
	/// length and the same null positions.
	/// </summary>
	public MoveSlot?[] Moves { get; set; } = new MoveSlot[4];
	public string? HeldItemId { get; set; }
	public int Happiness { get; set; } = 70;
	public int OriginalTrainerId { get; set; }
	public string OriginalTrainerName { get; set; } = "";
	public string MetLocation { get; set; } = "";
	public int MetLevel { get; set; }
	public string PokeBallType { get; set; } = "poke_ball";
	public bool IsEgg { get; set; }
	public DaldedorType[] Types { get; set; } = Array.Empty<DaldedorType>();
	public int Gender { get; set; } // 0=male, 1=female, other=genderless

	[System.Text.Json.Serialization.JsonIgnore]
	public string DisplayName => string.IsNullOrEmpty(Nickname) ? SpeciesName : Nickname;

	[System.Text.Json.Serialization.JsonIgnore]
	public string GenderSymbol => Gender switch
	{
		0 => "♂",
		1 => "♀",
		_ => ""
	};

	/// <summary>
	/// A zero MaxHp yields 0 rather than dividing by zero; otherwise 30 of 120 HP gives 0.25, with
	/// no clamp above 1.
	/// </summary>
	[System.Text.Json.Serialization.JsonIgnore]
	public float HpPercent => MaxHp > 0 ? (float)CurrentHp / MaxHp : 0f;

	[System.Text.Json.Serialization.JsonIgnore]
	public float ExpPercent => ExpToNextLevel > 0 ? (float)CurrentExp / ExpToNextLevel : 0f;

	/// <summary>
	/// A default instance has CurrentHp 0, so it counts as fainted until its HP is set.
	/// </summary>
	[System.Text.Json.Serialization.JsonIgnore]
	public bool IsFainted => CurrentHp <= 0;

	/// <summary>Deep clone for per-battle copies so source data isn't mutated.</summary>
	public DaldedorInstance Clone()
	{
		// MemberwiseClone leaves reference members shared with the source, so each mutable one is
		// replaced below; strings stay shared since they are immutable.
		var c = (DaldedorInstance)MemberwiseClone();
		c.IVs = new StatBlock { Hp = IVs.Hp, Attack = IVs.Attack, Defense = IVs.Defense, SpAttack = IVs.SpAttack, SpDefense = IVs.SpDefense, Speed = IVs.Speed };
		c.EVs = new StatBlock { Hp = EVs.Hp, Attack = EVs.Attack, Defense = EVs.Defense, SpAttack = EVs.SpAttack, SpDefense = EVs.SpDefense, Speed = EVs.Speed };
		c.Stats = new StatBlock { Hp = Stats.Hp, Attack = Stats.Attack, Defense = Stats.Defense, SpAttack = Stats.SpAttack, SpDefense = Stats.SpDefense, Speed = Stats.Speed };
		c.Types = (DaldedorType[])Types.Clone();
		c.Moves = new MoveSlot?[Moves.Length];
		for (int i = 0; i < Moves.Length; i++)
		{
			// Null slots stay null, and each filled slot gets a new MoveSlot, so PP spent on the
			// copy leaves the source's CurrentPp unchanged.
			if (Moves[i] != null)
				c.Moves[i] = new MoveSlot { MoveId = Moves[i]!.MoveId, MoveName = Moves[i]!.MoveName, Type = Moves[i]!.Type, Category = Moves[i]!.Category, Power = Moves[i]!.Power, Accuracy = Moves[i]!.Accuracy, CurrentPp = Moves[i]!.CurrentPp, MaxPp = Moves[i]!.MaxPp };
		}
		return c;
	}
}
