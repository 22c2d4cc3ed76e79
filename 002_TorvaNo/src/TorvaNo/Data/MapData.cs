/*
 * Plain data classes for a tile map, with its properties, tileset references and tile layers, plus
 * encounter lists and a registry of map entries keyed by string. Initializers keep collections and
 * strings non-null when values are absent, give 16-pixel tiles and a 768 by 608 base cell size,
 * and set Pvp to "disabled". Only the registry classes carry JsonPropertyName attributes; the
 * other classes have none.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace TorvaNo.Data;

// ==================== MAP DATA CLASSES ====================

public class MapData
{
    public string CoordKey { get; set; } = "";
    public int Width { get; set; }
    public int Height { get; set; }
    public int TileWidth { get; set; } = 16;
    public int TileHeight { get; set; } = 16;
    public MapProperties Properties { get; set; } = new();
    public List<TilesetRef> Tilesets { get; set; } = new();
    public List<TileLayerData> Layers { get; set; } = new();
}

public class MapProperties
{
    public int WildProbability { get; set; }
    public string DayDaldedorChances { get; set; } = "";
    public string DayDaldedorLevels { get; set; } = "";
    public string NightDaldedorChances { get; set; } = "";
    public string NightDaldedorLevels { get; set; } = "";
    public string FishDaldedorChances { get; set; } = "";
    public string FishDaldedorLevels { get; set; } = "";
    public string WaterDaldedorChances { get; set; } = "";
    public string WaterDaldedorLevels { get; set; } = "";
    public bool IsCave { get; set; }
    public int XOffsetModifier { get; set; }
    public int YOffsetModifier { get; set; }
    public string Pvp { get; set; } = "disabled";
    public string WeatherType { get; set; } = "";
}

public class TilesetRef
{
    public int FirstGid { get; set; }
    public string Source { get; set; } = "";
    public string ImageSource { get; set; } = "";
    public string TransparencyColor { get; set; } = "";
    /// <summary>
    /// True only when Source is empty and ImageSource is set, e.g. Source "" with ImageSource
    /// "a.png" gives true, while both set gives false.
    /// </summary>
    public bool IsEmbedded => string.IsNullOrEmpty(Source) && !string.IsNullOrEmpty(ImageSource);
    public int TileCount { get; set; }
    public int Columns { get; set; }

    // Tile animations: localId (0-based index in tileset) -> animation frames
    public Dictionary<int, List<TileAnimationFrame>> AnimatedTiles { get; set; } = new();
}

public class TileLayerData
{
    public string Name { get; set; } = "";
    public int Width { get; set; }
    public int Height { get; set; }
    /// <summary>
    /// Defaults to an empty array so a layer with no tiles reads as length 0, not null.
    /// </summary>
    public uint[] Tiles { get; set; } = System.Array.Empty<uint>();
    /// <summary>
    /// Either dimension above 128 counts, so a 129 by 10 layer is oversized and a 128 by 128 layer
    /// is not.
    /// </summary>
    public bool IsOversized => Width > 128 || Height > 128;

    public int Elevation { get; set; }
    public bool IsTransition { get; set; }
    public bool HasExplicitElevation { get; set; }
}

// ==================== MAP ENCOUNTER DATA ====================

public class EncounterEntry
{
    public string Species { get; set; } = "";
    public int Weight { get; set; }
    public int LevelMin { get; set; }
    public int LevelMax { get; set; }
}

public class MapEncounterData
{
    public int WildProbability { get; set; }
    public List<EncounterEntry> DayDaldedor { get; set; } = new();
    public List<EncounterEntry> NightDaldedor { get; set; } = new();
    public List<EncounterEntry> WaterDaldedor { get; set; } = new();
    public List<EncounterEntry> FishDaldedor { get; set; } = new();
}

// ==================== MAP REGISTRY DATA ====================

public class MapRegistryData
{
    /// <summary>
    /// If "base_cell_size" is missing, the initializer keeps a CellSize holding the 768 by 608
    /// defaults.
    /// </summary>
    [JsonPropertyName("base_cell_size")]
    public CellSize BaseCellSize { get; set; } = new();

    [JsonPropertyName("maps")]
    public Dictionary<string, MapEntry> Maps { get; set; } = new();
}

public class CellSize
{
    [JsonPropertyName("width")]
    public int Width { get; set; } = 768;

    [JsonPropertyName("height")]
    public int Height { get; set; } = 608;
}
