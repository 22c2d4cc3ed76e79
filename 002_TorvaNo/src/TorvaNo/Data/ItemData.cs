namespace TorvaNo.Data;

/// <summary>Bag pocket an item goes into; KeyItems hold no count.</summary>
public enum ItemCategory { Items, Medicine, Pokeballs, TMs, Berries, KeyItems }

/// <summary>One entry of data/items.json.</summary>
public class ItemData
{
    /// <summary>String id the bag and the scripts use, e.g. "potion".</summary>
    public string Id { get; set; } = "";
    /// <summary>Item number that ResolveItemId returns; lines up with the ItemId enum.</summary>
    public int NumericId { get; set; }
    public string Name { get; set; } = "";
    public ItemCategory Category { get; set; }
    public int Price { get; set; }
    public string Description { get; set; } = "";
    public bool Holdable { get; set; }
    public bool UsableInBattle { get; set; }
    public bool UsableOutsideBattle { get; set; }
    /// <summary>Name of the move a TM or HM teaches; null for every other item.</summary>
    public string TmMove { get; set; }
}
