/*
 * Decides whether a Daldedor's species data lets it evolve now and, if so, applies the change.
 * Each of the three Check methods loads the species through DataManager, walks its Evolution
 * entries in order and returns the To number of the first matching entry. They return 0 when
 * nothing matches or the species has no entries. Level-up matching first runs the shared Condition
 * filter, then a trigger-specific test that may read level, happiness, held item, moves, gender,
 * the local clock or the static CurrentLocation. A caller passes a nonzero result to Evolve, which
 * rewrites species, types and ability, recomputes stats and carries over damage taken.
 */
using System;

namespace TorvaNo.Data;

/// <summary>
/// Checks whether a Daldedor meets evolution conditions and performs the evolution.
/// Supports level-up, item-use and trade triggers.
/// </summary>
public static class EvolutionChecker
{
    /// <summary>
    /// Minimum Happiness for the friendship trigger; a Daldedor at 219 does not match, and one at
    /// 220 does.
    /// </summary>
    private const int FriendshipThreshold = 220;

    /// <summary>
    /// Current location name, used for location-based evolutions.
    /// </summary>
    public static string CurrentLocation { get; set; }

    /// <summary>
    /// Check all level-up evolutions for a Daldedor.
    /// Returns 0 if no evolution triggers, or the DexNumber of the evolved form.
    /// </summary>
    public static int CheckLevelUp(DaldedorInstance pkmn)
    {
        var species = DataManager.Instance.GetSpecies(pkmn.SpeciesDexNumber);
        // A missing species and a species with no Evolution list both yield 0, the same value used
        // for no match.
        if (species?.Evolution == null) return 0;

        // Entries are tested in list order, so when several could match, the earliest one decides
        // the result.
        foreach (var evo in species.Evolution)
        {
            if (MatchesLevelUp(evo, pkmn))
                return evo.To;
        }
        return 0;
    }

    /// <summary>
    /// Check item-use evolutions for a Daldedor.
    /// </summary>
    public static int CheckItemUse(DaldedorInstance pkmn, string itemName)
    {
        var species = DataManager.Instance.GetSpecies(pkmn.SpeciesDexNumber);
        if (species?.Evolution == null) return 0;

        // Underscores in the caller's name become spaces before the case-insensitive compare, so
        // "some_item" matches an entry Item of "Some Item".
        string normalizedItem = itemName.Replace("_", " ");
        foreach (var evo in species.Evolution)
        {
            // Only item-trigger entries count here; apart from the Gender field, no level or
            // Condition is checked.
            if (evo.Trigger != "item") continue;
            if (evo.Item == null) continue;
            if (!string.Equals(evo.Item, normalizedItem, StringComparison.OrdinalIgnoreCase)) continue;
            if (!PassesGenderCheck(evo, pkmn)) continue;
            return evo.To;
        }
        return 0;
    }

    /// <summary>
    /// Check trade evolutions for a Daldedor.
    /// </summary>
    public static int CheckTrade(DaldedorInstance pkmn)
    {
        var species = DataManager.Instance.GetSpecies(pkmn.SpeciesDexNumber);
        if (species?.Evolution == null) return 0;

        foreach (var evo in species.Evolution)
        {
            // HeldItem is preferred over Item as the required item for both trade triggers.
            string requiredItem = evo.HeldItem ?? evo.Item;
            switch (evo.Trigger)
            {
                case "trade":
                    // A plain trade with no required item matches at once; one with an item falls
                    // through to the held-item comparison below, the same as tradeWithItem.
                    if (string.IsNullOrEmpty(requiredItem)) return evo.To;
                    break;

                case "tradeWithItem":
                    break;

                default:
                    continue;
            }

            // Both sides pass through NormalizeId, so spaces, hyphens and apostrophes do not
            // affect the match.
            if (pkmn.HeldItemId != null
                && string.Equals(NormalizeId(pkmn.HeldItemId),
                                 NormalizeId(requiredItem), StringComparison.OrdinalIgnoreCase))
            {
                return evo.To;
            }
        }
        return 0;
    }

    // ================================================================
    //  Condition Checking
    // ================================================================

    private static bool MatchesLevelUp(EvolutionEntry evo, DaldedorInstance pkmn)
    {
        // The Condition filter runs before every trigger, so a failing Condition blocks even an
        // entry whose level is reached.
        if (!PassesConditionCheck(evo, pkmn)) return false;

        switch (evo.Trigger)
        {
            case "level":
                // For example, an entry with Level 16 matches at level 16 and above, and any
                // Gender rule on it must still pass.
                return pkmn.Level >= evo.Level && PassesGenderCheck(evo, pkmn);

            case "levelMale":
                // Any Gender value other than 1 counts as male here, without the genderless check
                // that PassesGenderCheck makes.
                return pkmn.Level >= evo.Level && !IsGenderFemale(pkmn);

            case "levelFemale":
                return pkmn.Level >= evo.Level && IsGenderFemale(pkmn);

            case "friendship":
                if (pkmn.Happiness < FriendshipThreshold) return false;
                if (!string.IsNullOrEmpty(evo.TimeOfDay))
                {
                    // An empty TimeOfDay, or a value other than day or night, puts no time limit
                    // on the match.
                    bool isDay = IsCurrentlyDay();
                    if (evo.TimeOfDay.Equals("day", StringComparison.OrdinalIgnoreCase) && !isDay) return false;
                    if (evo.TimeOfDay.Equals("night", StringComparison.OrdinalIgnoreCase) && isDay) return false;
                }
                return true;

            case "levelWithMove":
                // Matches on the move alone; the Daldedor's level is not compared for this
                // trigger.
                return HasMove(pkmn, evo.Move);

            case "levelWithItem":
                // Requires the held item to equal HeldItem after normalizing, then applies the
                // same optional day or night rule as friendship.
                if (string.IsNullOrEmpty(pkmn.HeldItemId)) return false;
                if (!string.Equals(NormalizeId(pkmn.HeldItemId),
                                   NormalizeId(evo.HeldItem), StringComparison.OrdinalIgnoreCase)) return false;
                if (!string.IsNullOrEmpty(evo.TimeOfDay))
                {
                    bool isDay = IsCurrentlyDay();
                    if (evo.TimeOfDay.Equals("day", StringComparison.OrdinalIgnoreCase) && !isDay) return false;
                    if (evo.TimeOfDay.Equals("night", StringComparison.OrdinalIgnoreCase) && isDay) return false;
                }
                return true;

            case "levelWithBeauty":
                // This trigger tests Happiness against 170, not against FriendshipThreshold.
                return pkmn.Happiness >= 170;

            case "levelInMagneticField":
                if (string.IsNullOrEmpty(CurrentLocation)) return false;
                // Matches when the location name contains "magnetic" anywhere, in any letter case.
                return CurrentLocation.Contains("magnetic", StringComparison.OrdinalIgnoreCase);

            case "levelInLocation":
                if (string.IsNullOrEmpty(CurrentLocation) || string.IsNullOrEmpty(evo.Location)) return false;
                // This is a substring test: a Location of "Forest" matches a CurrentLocation of
                // "Deep Forest Path".
                return CurrentLocation.Contains(evo.Location, StringComparison.OrdinalIgnoreCase);

            default:
                // Triggers not listed here, including the item and trade ones, never match on
                // level-up.
                return false;
        }
    }

    private static bool PassesConditionCheck(EvolutionEntry evo, DaldedorInstance pkmn)
    {
        // With no Condition the entry passes; otherwise only the attack/defense and personality
        // strings below can return false.
        if (string.IsNullOrEmpty(evo.Condition)) return true;

        switch (evo.Condition)
        {
            case "attack > defense":
                // The null checks make this false when Stats is missing; with Attack 12 and
                // Defense 10 it is true.
                return (pkmn.Stats?.Attack > pkmn.Stats?.Defense)
                    && pkmn.Stats?.Attack != null && pkmn.Stats?.Defense != null;

            case "attack < defense":
                return (pkmn.Stats?.Attack < pkmn.Stats?.Defense)
                    && pkmn.Stats?.Attack != null && pkmn.Stats?.Defense != null;

            case "attack = defense":
                // There are no null checks here, so a missing Stats object makes both sides null
                // and this case true.
                return pkmn.Stats?.Attack == pkmn.Stats?.Defense;

            case "random_personality_high":
                // The parity of GetPersonalityHash splits Daldedor into two groups, and one keeps
                // its group while its species and IVs stay the same.
                return (GetPersonalityHash(pkmn) % 2) == 0;

            case "random_personality_low":
                return (GetPersonalityHash(pkmn) % 2) == 1;

            case "male":
            case "female":
            case "daytime":
            case "nighttime":
                // These conditions always pass at this step.
                return true;

            case "empty_party_slot_and_pokeball":
                return true;

            // Unknown condition strings pass rather than block the evolution.
            default:
                return true;
        }
    }

    private static int GetPersonalityHash(DaldedorInstance pkmn)
    {
        // Without IVs the hash is the dex number alone, so the parity depends only on species.
        if (pkmn.IVs == null) return pkmn.SpeciesDexNumber;
        // This is a weighted sum. For dex 10 with Attack 1, Defense 2, Speed 3 and SpAttack 4 IVs
        // it gives 10+7+26+51+92 = 186, which is even, so random_personality_high passes.
        return pkmn.SpeciesDexNumber
            + pkmn.IVs.Attack * 7
            + pkmn.IVs.Defense * 13
            + pkmn.IVs.Speed * 17
            + pkmn.IVs.SpAttack * 23;
    }

    private static bool PassesGenderCheck(EvolutionEntry evo, DaldedorInstance pkmn)
    {
        // An entry with no Gender has no gender restriction.
        if (string.IsNullOrEmpty(evo.Gender)) return true;
        var species = DataManager.Instance.GetSpecies(pkmn.SpeciesDexNumber);
        // A gender rule never passes for an unknown or genderless species.
        if (species == null || species.IsGenderless) return false;
        if (string.Equals(evo.Gender, "male", StringComparison.OrdinalIgnoreCase))
            return !IsGenderFemale(pkmn);
        // Gender values other than male or female impose no restriction.
        return string.Equals(evo.Gender, "female", StringComparison.OrdinalIgnoreCase)
            ? IsGenderFemale(pkmn)
            : true;
    }

    private static bool IsGenderFemale(DaldedorInstance pkmn)
    {
        // Gender is an integer code in which only 1 means female.
        return pkmn.Gender == 1;
    }

    private static bool HasMove(DaldedorInstance pkmn, string moveName)
    {
        if (string.IsNullOrEmpty(moveName)) return false;
        // Empty move slots are skipped, and the name comparison ignores case.
        foreach (var slot in pkmn.Moves)
        {
            if (slot != null && string.Equals(slot.MoveName, moveName, StringComparison.OrdinalIgnoreCase))
                return true;
        }
        return false;
    }

    private static bool IsCurrentlyDay()
    {
        int hour = DateTime.Now.Hour;
        // Local hours 4 through 19 count as day; 20:00 to 3:59 counts as night.
        return hour >= 4 && hour < 20;
    }

    private static string NormalizeId(string name)
    {
        if (name == null) return "";
        // A null name becomes an empty string. Otherwise "Some Item-X" becomes "Some_Item_X", and
        // letter case is left to the callers' OrdinalIgnoreCase comparisons.
        return name.Replace(" ", "_").Replace("-", "_").Replace("'", "");
    }

    // ================================================================
    //  Execute Evolution
    // ================================================================

    /// <summary>
    /// Evolve a Daldedor into a new species form.
    /// Updates the species, recalculates stats, preserves the HP already lost.
    /// </summary>
    public static void Evolve(DaldedorInstance pkmn, int newDexNumber)
    {
        var newSpecies = DataManager.Instance.GetSpecies(newDexNumber);
        // An unknown target number leaves the Daldedor unchanged.
        if (newSpecies == null) return;

        int oldMaxHp = pkmn.MaxHp;
        // Damage is recorded before the stats change. A max of 50 with 30 current gives 20, so a
        // new max of 70 yields 50 HP, and the result never goes below 1.
        int hpDiff = oldMaxHp - pkmn.CurrentHp;

        // Update species
        pkmn.SpeciesDexNumber = newDexNumber;
        pkmn.SpeciesName = newSpecies.Name;
        pkmn.Types = newSpecies.Types;

        // Update ability — keep same slot across evolution
        if (newSpecies.Abilities.Length > 0)
        {
            // The old slot is kept when the new species has it; otherwise the last ability is
            // used, so slot 2 against two abilities becomes slot 1.
            int slot = Math.Min(pkmn.AbilitySlot, newSpecies.Abilities.Length - 1);
            pkmn.AbilitySlot = slot;
            pkmn.AbilityName = newSpecies.Abilities[slot];
        }

        // Recalculate stats for the evolved species
        DaldedorFactory.CalculateStats(pkmn, newSpecies);

        // Keep the same amount of damage taken
        pkmn.CurrentHp = Math.Max(1, pkmn.MaxHp - hpDiff);
    }
}
