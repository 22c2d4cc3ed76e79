/*
 * Keeps counted pockets as dictionaries from item id to count, plus a list of key items that holds
 * each id at most once. GetPocket maps a category to its dictionary. AddItem, RemoveItem and
 * GetItemCount handle KeyItems themselves before calling GetPocket, and HasItem searches every
 * pocket without needing a category.
 */
using System.Collections.Generic;

namespace TorvaNo.Data;

public class Inventory
{
    public Dictionary<string, int> Items { get; set; } = new();
    public Dictionary<string, int> Medicine { get; set; } = new();
    public Dictionary<string, int> Pokeballs { get; set; } = new();
    public Dictionary<string, int> Tms { get; set; } = new();
    public Dictionary<string, int> Berries { get; set; } = new();
    public List<string> KeyItems { get; set; } = new();
    public string RegisteredItem { get; set; }

    /// <summary>
    /// KeyItems and any unlisted category fall to the default arm and return Items, so callers must
    /// branch on KeyItems before calling this.
    /// </summary>
    public Dictionary<string, int> GetPocket(ItemCategory category)
    {
        return category switch
        {
            ItemCategory.Items => Items,
            ItemCategory.Medicine => Medicine,
            ItemCategory.Pokeballs => Pokeballs,
            ItemCategory.TMs => Tms,
            ItemCategory.Berries => Berries,
            _ => Items,
        };
    }

    public void AddItem(ItemCategory category, string itemId, int quantity = 1)
    {
        if (category == ItemCategory.KeyItems)
        {
            if (!KeyItems.Contains(itemId)) KeyItems.Add(itemId);
            return;
        }
        var pocket = GetPocket(category);
        // TryGetValue leaves current at 0 for an unseen id, so a first add of 3 stores 3 and a
        // later add of 2 gives 5.
        pocket.TryGetValue(itemId, out var current);
        pocket[itemId] = current + quantity;
    }

    public bool RemoveItem(ItemCategory category, string itemId, int quantity = 1)
    {
        if (category == ItemCategory.KeyItems)
            return KeyItems.Remove(itemId);
        var pocket = GetPocket(category);
        // Fails with no change if the id is absent or too few are held, e.g. holding 2 and
        // removing 3 returns false.
        if (!pocket.TryGetValue(itemId, out var current) || current < quantity) return false;
        current -= quantity;
        // Removing exactly the held count deletes the key rather than storing 0.
        if (current <= 0) pocket.Remove(itemId);
        else pocket[itemId] = current;
        return true;
    }

    public int GetItemCount(ItemCategory category, string itemId)
    {
        // Key items have no count, so they report 1 when held and 0 otherwise.
        if (category == ItemCategory.KeyItems) return KeyItems.Contains(itemId) ? 1 : 0;
        return GetPocket(category).GetValueOrDefault(itemId, 0);
    }

    /// <summary>
    /// Checks key items first, then each counted pocket, and returns true at the first positive
    /// count.
    /// </summary>
    public bool HasItem(string itemId)
    {
        if (KeyItems.Contains(itemId)) return true;
        if (Items.ContainsKey(itemId) && Items[itemId] > 0) return true;
        if (Medicine.ContainsKey(itemId) && Medicine[itemId] > 0) return true;
        if (Pokeballs.ContainsKey(itemId) && Pokeballs[itemId] > 0) return true;
        if (Tms.ContainsKey(itemId) && Tms[itemId] > 0) return true;
        if (Berries.ContainsKey(itemId) && Berries[itemId] > 0) return true;
        return false;
    }
}
