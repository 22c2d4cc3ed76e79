using System.Globalization;
using TorvaNo.Data;

namespace TorvaNo.UI;

/// <summary>
/// Values shared by the bag and shop screens: the pocket tabs in order, each with its item category.
/// </summary>
public static class UIConstants
{
    public static readonly string[] PocketNames = { "ITEMS", "MEDICINE", "POKé BALLS", "TMs & HMs", "BERRIES", "KEY ITEMS" };

    public static readonly ItemCategory[] PocketCategories =
    {
        ItemCategory.Items, ItemCategory.Medicine, ItemCategory.Pokeballs,
        ItemCategory.TMs, ItemCategory.Berries, ItemCategory.KeyItems,
    };

    /// <summary>Name shown for an item without data: "super_potion" reads "Super Potion".</summary>
    public static string FormatItemName(string itemId)
    {
        if (string.IsNullOrEmpty(itemId)) return "";
        return CultureInfo.InvariantCulture.TextInfo.ToTitleCase(itemId.Replace('_', ' ').Replace('-', ' '));
    }
}
