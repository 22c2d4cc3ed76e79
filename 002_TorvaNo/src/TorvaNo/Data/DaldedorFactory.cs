using System;
using System.Linq;

namespace TorvaNo.Data;

/// <summary>
/// Builds creature instances from species data: rolled IVs, nature, ability and gender, stats for
/// the level and a starting move set.
/// </summary>
public static class DaldedorFactory
{
    private static readonly Random Rng = new();

    /// <summary>Create a creature with the given moves (by name); null for an unknown species.</summary>
    public static DaldedorInstance Create(int dexNumber, int level, string[] moveNames)
    {
        var pkmn = Build(dexNumber, level);
        if (pkmn == null) return null;
        int slot = 0;
        foreach (var name in moveNames ?? Array.Empty<string>())
        {
            var move = DataManager.Instance.GetMove(name);
            if (move != null && slot < pkmn.Moves.Length)
                pkmn.Moves[slot++] = CreateMoveSlot(move);
        }
        return pkmn;
    }

    /// <summary>
    /// Create a wild creature knowing the last four moves its species learns by this level; null
    /// for an unknown species.
    /// </summary>
    public static DaldedorInstance CreateWild(int dexNumber, int level)
    {
        var pkmn = Build(dexNumber, level);
        if (pkmn == null) return null;
        var moves = DataManager.Instance.GetAllLearnableMoves(pkmn.SpeciesName, level).TakeLast(4).ToArray();
        for (int i = 0; i < moves.Length; i++)
        {
            var move = DataManager.Instance.GetMove(moves[i]);
            if (move != null) pkmn.Moves[i] = CreateMoveSlot(move);
        }
        return pkmn;
    }

    /// <summary>A full-PP move slot carrying the move's type, category, power and accuracy.</summary>
    public static MoveSlot CreateMoveSlot(MoveData move)
    {
        return new MoveSlot
        {
            MoveName = move.Name,
            MoveId = move.Id,
            NumericMoveId = move.NumericId,
            Type = move.Type,
            Category = move.Category,
            Power = move.Power,
            Accuracy = move.Accuracy,
            CurrentPp = move.Pp,
            MaxPp = move.Pp,
        };
    }

    /// <summary>
    /// Recompute Stats and MaxHp from base stats, IVs, EVs, level and nature. CurrentHp is left to
    /// the caller. Without species data (given or found by dex number) nothing changes.
    /// </summary>
    public static void CalculateStats(DaldedorInstance pkmn, SpeciesData species = null)
    {
        species ??= DataManager.Instance.GetSpecies(pkmn.SpeciesDexNumber);
        if (species == null) return;
        var nature = DataManager.Instance.GetNature(pkmn.Nature);
        var b = species.BaseStats;
        int level = pkmn.Level;

        int hp = species.Id == GameConstants.ShedinjaDexNumber
            ? 1
            : (2 * b.Hp + pkmn.IVs.Hp + pkmn.EVs.Hp / 4) * level / 100 + level + 10;
        pkmn.Stats = new StatBlock
        {
            Hp = hp,
            Attack = Stat(b.Attack, pkmn.IVs.Attack, pkmn.EVs.Attack, level, nature, "attack"),
            Defense = Stat(b.Defense, pkmn.IVs.Defense, pkmn.EVs.Defense, level, nature, "defense"),
            SpAttack = Stat(b.SpAttack, pkmn.IVs.SpAttack, pkmn.EVs.SpAttack, level, nature, "spAtk"),
            SpDefense = Stat(b.SpDefense, pkmn.IVs.SpDefense, pkmn.EVs.SpDefense, level, nature, "spDef"),
            Speed = Stat(b.Speed, pkmn.IVs.Speed, pkmn.EVs.Speed, level, nature, "speed"),
        };
        pkmn.MaxHp = hp;
    }

    private static int Stat(int baseStat, int iv, int ev, int level, NatureData nature, string statName)
    {
        return (int)(((2 * baseStat + iv + ev / 4) * level / 100 + 5) * (nature?.GetMultiplier(statName) ?? 1.0f));
    }

    private static DaldedorInstance Build(int dexNumber, int level)
    {
        var species = DataManager.Instance.GetSpecies(dexNumber);
        if (species == null) return null;
        int abilitySlot = species.Abilities.Length > 0 ? Rng.Next(species.Abilities.Length) : 0;
        var pkmn = new DaldedorInstance
        {
            SpeciesDexNumber = species.Id,
            SpeciesName = species.Name,
            Level = level,
            MetLevel = level,
            Nature = (Nature)Rng.Next(25),
            AbilitySlot = abilitySlot,
            AbilityName = species.Abilities.Length > 0 ? species.Abilities[abilitySlot] : "",
            IVs = new StatBlock
            {
                Hp = Rng.Next(32), Attack = Rng.Next(32), Defense = Rng.Next(32),
                SpAttack = Rng.Next(32), SpDefense = Rng.Next(32), Speed = Rng.Next(32),
            },
            Types = (DaldedorType[])species.Types.Clone(),
            Happiness = species.BaseHappiness,
            // 0 = male, 1 = female, 2 = genderless; GenderRatio is the percentage of males.
            Gender = species.IsGenderless ? 2 : Rng.NextDouble() * 100 < species.GenderRatio ? 0 : 1,
            ExpToNextLevel = DataManager.Instance.GetExpToNextLevel(species.GrowthRate, level),
        };
        CalculateStats(pkmn, species);
        pkmn.CurrentHp = pkmn.MaxHp;
        return pkmn;
    }
}
