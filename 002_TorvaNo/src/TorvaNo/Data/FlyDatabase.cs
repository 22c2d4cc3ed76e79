/*
 * Holds a fixed table of fly destinations and answers lookups by map cell. Each entry pairs a
 * world-map cell (MapX, MapY) with a tile position inside that map. GetCanonical builds a
 * string-keyed dictionary from All on its first call and reuses it afterwards, so each later
 * lookup is a single hash probe. Because the cache is filled only once, replacing an element of
 * All after the first lookup is not reflected in it.
 */
using System.Collections.Generic;

namespace TorvaNo.Data;

/// <summary>
/// Known fly destinations.
/// Maps world map coordinates to the tile position of each destination.
/// </summary>
public static class FlyDatabase
{
    /// <summary>
    /// The table has 32 entries, each with a distinct MapX and MapY pair. Name is a display label
    /// and plays no part in the lookup. MapY may be negative, and the cells are scattered rather
    /// than contiguous.
    /// </summary>
    public static readonly FlySpotData[] All = new[]
    {
        new FlySpotData { Name = "Pewter City", MapX = 3, MapY = -3, TileX = 17, TileY = 25 },
        new FlySpotData { Name = "Cerulean City", MapX = 6, MapY = -4, TileX = 22, TileY = 19 },
        new FlySpotData { Name = "Vermilion City", MapX = 6, MapY = 0, TileX = 12, TileY = 17 },
        new FlySpotData { Name = "Celadon City", MapX = 12, MapY = 15, TileX = 48, TileY = 12 },
        new FlySpotData { Name = "Fuchsia City", MapX = 12, MapY = 17, TileX = 25, TileY = 32 },
        new FlySpotData { Name = "Saffron City", MapX = 6, MapY = -2, TileX = 24, TileY = 39 },
        new FlySpotData { Name = "Cinnabar Island", MapX = 3, MapY = 3, TileX = 15, TileY = 13 },
        new FlySpotData { Name = "Viridian City", MapX = 3, MapY = -1, TileX = 26, TileY = 27 },
        new FlySpotData { Name = "Violet City", MapX = -3, MapY = -2, TileX = 32, TileY = 26 },
        new FlySpotData { Name = "Azalea Town", MapX = -4, MapY = 2, TileX = 30, TileY = 13 },
        new FlySpotData { Name = "Goldenrod City", MapX = -5, MapY = 0, TileX = 10, TileY = 23 },
        new FlySpotData { Name = "Ecruteak City", MapX = -4, MapY = -4, TileX = 21, TileY = 16 },
        new FlySpotData { Name = "Cianwood City", MapX = -8, MapY = -2, TileX = 23, TileY = 36 },
        new FlySpotData { Name = "Olivine City", MapX = -6, MapY = -3, TileX = 18, TileY = 20 },
        new FlySpotData { Name = "Mahogany Town", MapX = -2, MapY = -4, TileX = 16, TileY = 19 },
        new FlySpotData { Name = "Blackthorn City", MapX = 0, MapY = -2, TileX = 35, TileY = 33 },
        new FlySpotData { Name = "Rustboro City", MapX = 22, MapY = 21, TileX = 23, TileY = 35 },
        new FlySpotData { Name = "Dewford Town", MapX = 22, MapY = 26, TileX = 61, TileY = 13 },
        new FlySpotData { Name = "Mauville City", MapX = 27, MapY = 21, TileX = 29, TileY = 6 },
        new FlySpotData { Name = "Lavaridge Town", MapX = 25, MapY = 20, TileX = 29, TileY = 6 },
        new FlySpotData { Name = "Petalburg City", MapX = 23, MapY = 23, TileX = 11, TileY = 47 },
        new FlySpotData { Name = "Fortree City", MapX = 29, MapY = 20, TileX = 6, TileY = 9 },
        new FlySpotData { Name = "Mossdeep City", MapX = 34, MapY = 20, TileX = 37, TileY = 12 },
        new FlySpotData { Name = "Sootopolis City", MapX = 41, MapY = 15, TileX = 49, TileY = 22 },
        new FlySpotData { Name = "Oreburgh City", MapX = 38, MapY = -42, TileX = 41, TileY = 18 },
        new FlySpotData { Name = "Eterna City", MapX = 37, MapY = -45, TileX = 20, TileY = 25 },
        new FlySpotData { Name = "Veilstone City", MapX = 43, MapY = -44, TileX = 37, TileY = 26 },
        new FlySpotData { Name = "Pastoria City", MapX = 41, MapY = -40, TileX = 19, TileY = 36 },
        new FlySpotData { Name = "Hearthome City", MapX = 40, MapY = -42, TileX = 34, TileY = 79 },
        new FlySpotData { Name = "Canalave City", MapX = 33, MapY = -42, TileX = 31, TileY = 30 },
        new FlySpotData { Name = "Snowpoint City", MapX = 39, MapY = -48, TileX = 24, TileY = 38 },
        new FlySpotData { Name = "Sunnyshore City", MapX = 45, MapY = -42, TileX = 27, TileY = 37 },
    };

    // Lookup cache: fly destination by map coordinates.
    private static Dictionary<string, FlySpotData> _lookup;

    /// <summary>
    /// Get the canonical fly spot for a given map position.
    /// Returns null if no known destination exists at this location.
    /// </summary>
    public static FlySpotData GetCanonical(int mapX, int mapY)
    {
        // The cache is built lazily on the first call; a null field is the only signal that it
        // still needs filling.
        if (_lookup == null)
        {
            // Capacity is set to the table size so that filling the dictionary does not resize it.
            _lookup = new Dictionary<string, FlySpotData>(All.Length);
            // Keys join the two coordinates with a comma, as in "-4,2". If two entries shared a
            // cell, the later one would replace the earlier, since the indexer overwrites.
            foreach (var spot in All)
                _lookup[$"{spot.MapX},{spot.MapY}"] = spot;
        }
        // The query key uses the same format, so (-4, 2) finds the entry stored under "-4,2"; a
        // cell with no entry returns the default value, which is null for a reference type.
        return _lookup.GetValueOrDefault($"{mapX},{mapY}");
    }

}
