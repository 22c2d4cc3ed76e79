using System;
using System.Collections.Generic;

namespace TorvaNo.Data;

/// <summary>
/// Manages Daldedor happiness/friendship values based on game events.
///
/// Happiness events:
///   Walking     : +1
///   Level up    : +5 (low), +3 (medium), +2 (high happiness)
///   Faint       : -1
///   Healing     : +1 per healing at Daldedor Center
///   Held item 195 doubles happiness gained
/// </summary>
public static class HappinessManager
{
    /// <summary>
    /// Called each time a Daldedor walks one step (+1 happiness).
    /// </summary>
    public static void OnWalk(DaldedorInstance pkmn)
    {
        Modify(pkmn, 1);
    }

    /// <summary>
    /// Called when a Daldedor levels up (different bonus at different happiness tiers).
    /// </summary>
    public static void OnLevelUp(DaldedorInstance pkmn)
    {
        // Tiers go by happiness before the gain: below 100 gives 5, 100..199 gives 3, 200 and up
        // gives 2, before any item doubling.
        int bonus = pkmn.Happiness < 100 ? 5 : pkmn.Happiness < 200 ? 3 : 2;
        Modify(pkmn, bonus);
    }

    /// <summary>
    /// Called when a Daldedor faints (-1).
    /// </summary>
    public static void OnFaint(DaldedorInstance pkmn)
    {
        Modify(pkmn, -1);
    }

    /// <summary>
    /// Called when a Daldedor is fully healed at a Daldedor Center (+1 each).
    /// </summary>
    public static void OnHealAtCenter(List<DaldedorInstance> party)
    {
        // A null party is ignored; null entries inside it are skipped by Modify.
        if (party == null) return;
        foreach (var pkmn in party)
            Modify(pkmn, 1);
    }

    private static void Modify(DaldedorInstance pkmn, int amount)
    {
        if (pkmn == null) return;
        // Only gains are doubled; losses such as fainting are applied unchanged.
        if (amount > 0 && DataManager.Instance.ResolveItemId(pkmn.HeldItemId) == 195)
            amount *= 2; // Doubles happiness gain
        // Clamped to 0..255, so a +2 at 254 stops at 255 and a -1 at 0 stays 0.
        pkmn.Happiness = Math.Clamp(pkmn.Happiness + amount, 0, 255);
    }
}
