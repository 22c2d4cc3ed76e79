using TorvaNo.Data;
using TorvaNo.Systems;

namespace TorvaNo.Battle;

/// <summary>
/// EXP and EV gain after defeating a Daldedor.
///
/// EXP formula:
///   (base_exp_yield * level) / 7
/// scaled by a trainer multiplier and the debug EXP multiplier.
/// </summary>
public static class ExperienceCalculator
{
    public static int CalculateExp(SpeciesData defeated, int defeatedLevel, bool isTrainer)
    {
        // No species gives 0 EXP.
        if (defeated == null) return 0;

        int baseExp = defeated.BaseExp;
        // A missing or non-positive base yield falls back to 50.
        if (baseExp <= 0) baseExp = 50;

        // Example: yield 64 at level 10 gives 640/7 = 91.4, then 137.1 for a trainer, truncated to
        // 137 at a multiplier of 1.
        float exp = (baseExp * defeatedLevel) / 7f;

        // Trainer fights give 50% more EXP
        if (isTrainer) exp *= 1.5f;

        exp *= DebugSettings.Instance.ExpMultiplier;

        return (int)exp;
    }

    /// <summary>
    /// EV gain from defeating a species: the species' configured EV yield.
    /// </summary>
    public static StatBlock CalculateEvGain(SpeciesData defeated)
    {
        // A null species yields an empty block, so callers always get a non-null result.
        return defeated?.EvYield ?? new StatBlock();
    }

    /// <summary>
    /// Adds EXP and levels the Daldedor up, recalculating stats on each level.
    /// Returns the number of levels gained.
    /// </summary>
    public static int ApplyExperience(DaldedorInstance pkmn, int expGain)
    {
        var species = DataManager.Instance.GetSpecies(pkmn.SpeciesDexNumber);
        if (species == null) return 0;

        int levelsGained = 0;
        pkmn.CurrentExp += expGain;

        // A zero ExpToNextLevel would loop forever, so it stops; leftover EXP rolls into the next
        // level and the loop ends at level 100.
        while (pkmn.ExpToNextLevel > 0 && pkmn.CurrentExp >= pkmn.ExpToNextLevel && pkmn.Level < GameConstants.MaxLevel)
        {
            pkmn.CurrentExp -= pkmn.ExpToNextLevel;
            pkmn.Level++;
            levelsGained++;
            // The requirement must be refreshed before the next check, or the old level's cost
            // would be reused.
            pkmn.ExpToNextLevel = DataManager.Instance.GetExpToNextLevel(species.GrowthRate, pkmn.Level);

            // Happiness
            HappinessManager.OnLevelUp(pkmn);

            // Recalculate stats (current HP rises by the max HP gained)
            int oldMaxHp = pkmn.MaxHp;
            DaldedorFactory.CalculateStats(pkmn, species);
            int hpGain = pkmn.MaxHp - oldMaxHp;
            pkmn.CurrentHp += hpGain;
        }

        return levelsGained;
    }

    /// <summary>
    /// Grants EVs to a Daldedor, capped at 252 per stat and 510 total.
    /// </summary>
    public static void ApplyEvGain(DaldedorInstance pkmn, StatBlock evGain)
    {
        if (pkmn.EVs == null) pkmn.EVs = new StatBlock();
        if (evGain == null) return;

        // The total is read once and then kept updated through the ref, so the 510 cap applies
        // across the stats in this order: HP first, Speed last.
        int currentTotal = pkmn.EVs.Hp + pkmn.EVs.Attack + pkmn.EVs.Defense
                         + pkmn.EVs.SpAttack + pkmn.EVs.SpDefense + pkmn.EVs.Speed;

        pkmn.EVs.Hp = AddEv(pkmn.EVs.Hp, evGain.Hp, 252, 510, ref currentTotal);
        pkmn.EVs.Attack = AddEv(pkmn.EVs.Attack, evGain.Attack, 252, 510, ref currentTotal);
        pkmn.EVs.Defense = AddEv(pkmn.EVs.Defense, evGain.Defense, 252, 510, ref currentTotal);
        pkmn.EVs.SpAttack = AddEv(pkmn.EVs.SpAttack, evGain.SpAttack, 252, 510, ref currentTotal);
        pkmn.EVs.SpDefense = AddEv(pkmn.EVs.SpDefense, evGain.SpDefense, 252, 510, ref currentTotal);
        pkmn.EVs.Speed = AddEv(pkmn.EVs.Speed, evGain.Speed, 252, 510, ref currentTotal);
    }

    private static int AddEv(int current, int gain, int singleCap, int totalCap, ref int total)
    {
        // Example: 250 current EVs with a gain of 4 and a total of 508 adds 2 (the 252 cap), then
        // the total reaches 510 and later stats get nothing.
        int added = System.Math.Min(gain, singleCap - current);
        added = System.Math.Min(added, totalCap - total);
        // Negative gains, or a stat already over its cap, leave the value unchanged rather than
        // lowering it.
        if (added <= 0) return current;
        total += added;
        return current + added;
    }
}
