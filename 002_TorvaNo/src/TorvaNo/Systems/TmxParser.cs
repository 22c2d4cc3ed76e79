/*
 * Reads TMX tile-map XML through Godot's FileAccess into a MapData holding map size and tile size,
 * map properties, tileset references, and tile layers with decoded GID arrays. Parse drives
 * everything: it hands the properties block to ParseMapProperties and each layer's data to one of
 * two base64 decoders. Encounter tables stay as raw strings in MapProperties until
 * BuildEncounterData turns each chance/level pair into EncounterEntry lists through
 * ParseEncounters. An unopenable file or a missing required attribute throws. Unknown properties
 * are skipped, and unsupported encodings are zero-filled.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Xml;
using Godot;
using FileAccess = Godot.FileAccess;
using TorvaNo.Data;

namespace TorvaNo.Systems;

/// <summary>
/// Parses Tiled .tmx files (XML tile maps).
/// </summary>
public static class TmxParser
{
    /// <summary>Parse a single .tmx file.</summary>
    public static MapData Parse(string filePath)
    {
        var map = new MapData();
        var doc = new XmlDocument();

        using (var file = FileAccess.Open(filePath, FileAccess.ModeFlags.Read))
        {
            // A null handle throws with Godot's last open error, so callers get an exception
            // rather than an empty map.
            if (file == null)
                throw new InvalidOperationException($"Cannot open TMX file: {filePath} (error: {FileAccess.GetOpenError()})");
            // The whole file is read as text and parsed in memory before the handle is closed.
            doc.LoadXml(file.GetAsText());
        }

        // Only a root element named map is accepted; SelectSingleNode returns null otherwise.
        var mapNode = doc.SelectSingleNode("map");
        if (mapNode?.Attributes == null)
            throw new InvalidOperationException($"Invalid TMX file: {filePath}");

        // width, height, tilewidth and tileheight are required: a missing attribute or a
        // non-integer value throws.
        map.Width = int.Parse(mapNode.Attributes["width"].Value);
        map.Height = int.Parse(mapNode.Attributes["height"].Value);
        map.TileWidth = int.Parse(mapNode.Attributes["tilewidth"].Value);
        map.TileHeight = int.Parse(mapNode.Attributes["tileheight"].Value);

        // Parse map properties
        var propsNode = mapNode.SelectSingleNode("properties");
        // Without a properties block, map.Properties keeps whatever MapData initialises it to.
        if (propsNode != null)
            map.Properties = ParseMapProperties(propsNode);

        // Parse tileset references
        var tilesetNodes = mapNode.SelectNodes("tileset");
        if (tilesetNodes != null)
        {
            foreach (XmlNode tsNode in tilesetNodes)
            {
                if (tsNode.Attributes == null) continue;
                // Tilesets with a source attribute are external; only their firstgid and source
                // path are kept here.
                var tsRef = new TilesetRef
                {
                    FirstGid = int.Parse(tsNode.Attributes["firstgid"].Value),
                    Source = tsNode.Attributes["source"]?.Value ?? "",
                };

                    // Only extract metadata for embedded tilesets
                    if (string.IsNullOrEmpty(tsRef.Source))
                    {
                        // Embedded tileset — extract tile count, columns, image source
                        var imgNode = tsNode.SelectSingleNode("image");
                        if (imgNode?.Attributes != null)
                        {
                            // A missing source or trans attribute becomes an empty string.
                            tsRef.ImageSource = imgNode.Attributes["source"]?.Value ?? "";
                            tsRef.TransparencyColor = imgNode.Attributes["trans"]?.Value ?? "";
                        }
                        // TryParse leaves TileCount and Columns untouched when the attribute is
                        // missing or not a number.
                        if (int.TryParse(tsNode.Attributes["tilecount"]?.Value, out var tc)) tsRef.TileCount = tc;
                        if (int.TryParse(tsNode.Attributes["columns"]?.Value, out var cols)) tsRef.Columns = cols;

                        // Extract embedded tile animation data
                        var animTileNodes = tsNode.SelectNodes("tile");
                        if (animTileNodes != null)
                        {
                            foreach (XmlNode tileDef in animTileNodes)
                            {
                                if (tileDef.Attributes == null) continue;
                                // Tile ids here are local to the tileset, not global ids; each
                                // tile element is handed to TsxParser together with this tileset's
                                // AnimatedTiles collection.
                                int tileId = int.Parse(tileDef.Attributes["id"].Value);
                                TsxParser.ParseTileAnimation(tileDef, tileId, tsRef.AnimatedTiles);
                            }
                        }
                    }
                    // Every tileset element that has attributes is added, whether embedded or
                    // external.
                    map.Tilesets.Add(tsRef);
            }
        }

        // Sort tilesets by firstgid ascending for correct GID resolution
        map.Tilesets.Sort(static (a, b) => a.FirstGid.CompareTo(b.FirstGid));

        // Parse tile layers
        var layerNodes = mapNode.SelectNodes("layer");
        if (layerNodes != null)
        {
            foreach (XmlNode layerNode in layerNodes)
            {
                if (layerNode.Attributes == null) continue;
                // Layer width and height are required like the map's; a missing name becomes
                // empty.
                var layer = new TileLayerData
                {
                    Name = layerNode.Attributes["name"]?.Value ?? "",
                    Width = int.Parse(layerNode.Attributes["width"].Value),
                    Height = int.Parse(layerNode.Attributes["height"].Value),
                };

                // Parse layer properties (elevation, transition)
                var layerProps = layerNode.SelectSingleNode("properties");
                if (layerProps != null)
                {
                    foreach (XmlNode propNode in layerProps.SelectNodes("property")!)
                    {
                        string pname = propNode.Attributes?["name"]?.Value ?? "";
                        string pval = propNode.Attributes?["value"]?.Value ?? "";
                        // Elevation counts as explicit only when the value parses, so a
                        // non-numeric elevation leaves the layer as if it had none.
                        if (pname.Equals("elevation", StringComparison.OrdinalIgnoreCase)
                            && int.TryParse(pval, out int elev))
                        {
                            layer.Elevation = elev;
                            layer.HasExplicitElevation = true;
                        }
                        // Only a value that parses to true sets IsTransition; false or unparseable
                        // values leave it unchanged.
                        if (pname.Equals("transition", StringComparison.OrdinalIgnoreCase)
                            && bool.TryParse(pval, out bool trans) && trans)
                            layer.IsTransition = true;
                    }
                }

                // Parse tile data
                var dataNode = layerNode.SelectSingleNode("data");
                if (dataNode != null)
                {
                    string encoding = dataNode.Attributes?["encoding"]?.Value ?? "";
                    string compression = dataNode.Attributes?["compression"]?.Value ?? "";
                    // InnerText holds the base64 text together with the whitespace around it,
                    // which the decoders trim.
                    string rawData = dataNode.InnerText;

                    // Gzip is tested first, because the plain base64 test alone would also match
                    // compressed data.
                    if (string.Equals(encoding, "base64", StringComparison.OrdinalIgnoreCase)
                        && string.Equals(compression, "gzip", StringComparison.OrdinalIgnoreCase))
                    {
                        layer.Tiles = DecodeBase64Gzip(rawData, layer.Width, layer.Height);
                    }
                    else if (string.Equals(encoding, "base64", StringComparison.OrdinalIgnoreCase))
                    {
                        layer.Tiles = DecodeBase64(rawData, layer.Width, layer.Height);
                    }
                    else
                    {
                        // CSV, XML or any other encoding logs an error and gets an all-zero array
                        // of width × height, GID 0 being the empty tile in TMX.
                        GD.PrintErr($"Unsupported tile encoding: {encoding}/{compression} in {filePath}");
                        layer.Tiles = new uint[layer.Width * layer.Height];
                    }
                }

                // Layers are added in document order.
                map.Layers.Add(layer);
            }
        }

        return map;
    }

    /// <summary>Parse map-level properties (encounters, offsets, etc.).</summary>
    private static MapProperties ParseMapProperties(XmlNode propsNode)
    {
        var props = new MapProperties();
        var propNodes = propsNode.SelectNodes("property");
        // Returns default properties when the block has no property elements.
        if (propNodes == null) return props;

        foreach (XmlNode propNode in propNodes)
        {
            string name = propNode.Attributes?["name"]?.Value ?? "";
            string val = propNode.Attributes?["value"]?.Value ?? "";

            // Names are lowercased before the switch, so matching ignores case. Unknown names are
            // ignored, and a repeated name overwrites the earlier value.
            switch (name.ToLowerInvariant())
            {
                case "daydaldedorchances":   props.DayDaldedorChances = val; break;
                case "daydaldedorlevels":    props.DayDaldedorLevels = val; break;
                case "nightdaldedorchances": props.NightDaldedorChances = val; break;
                case "nightdaldedorlevels":  props.NightDaldedorLevels = val; break;
                case "fishdaldedorchances":  props.FishDaldedorChances = val; break;
                case "fishdaldedorlevels":   props.FishDaldedorLevels = val; break;
                case "waterdaldedorchances": props.WaterDaldedorChances = val; break;
                case "waterdaldedorlevels":  props.WaterDaldedorLevels = val; break;
                // A failed int.TryParse sets its out variable to 0, so an unparseable number
                // stores 0 rather than keeping the previous value.
                case "wildprobability":     int.TryParse(val, out int wp); props.WildProbability = wp; break;
                // IsCave is true only for a value that parses to true.
                case "iscave":              props.IsCave = bool.TryParse(val, out bool ic) && ic; break;
                case "pvp":                 props.Pvp = val; break;
                case "xoffsetmodifier":     int.TryParse(val, out int xo); props.XOffsetModifier = xo; break;
                case "yoffsetmodifier":     int.TryParse(val, out int yo); props.YOffsetModifier = yo; break;
                case "weathertype":         props.WeatherType = val; break;
            }
        }

        return props;
    }

    /// <summary>Decode base64 + gzip tile data into GID array.</summary>
    private static uint[] DecodeBase64Gzip(string base64Data, int width, int height)
    {
        // Whitespace around the base64 text from the XML is trimmed before decoding.
        byte[] compressed = Convert.FromBase64String(base64Data.Trim());
        byte[] decompressed;
        using (var ms = new MemoryStream(compressed))
        using (var gzip = new GZipStream(ms, CompressionMode.Decompress))
        using (var outMs = new MemoryStream())
        {
            // The whole gzip stream is inflated into memory before any tile is read.
            gzip.CopyTo(outMs);
            decompressed = outMs.ToArray();
        }

        int count = width * height;
        var tiles = new uint[count];
        // Each tile is four bytes read in the host's byte order. The loop stops after width ×
        // height tiles or at the last full four-byte group, so a 3×2 layer (6 tiles, 24 bytes)
        // that receives only 20 bytes leaves the sixth tile at 0.
        for (int i = 0; i < count && i * 4 + 3 < decompressed.Length; i++)
            tiles[i] = BitConverter.ToUInt32(decompressed, i * 4);

        // Raw 32-bit values are kept, so any flip flags that TMX packs into the top bits remain
        // part of each GID.
        return tiles;
    }

    /// <summary>Decode base64 (uncompressed) tile data into GID array.</summary>
    private static uint[] DecodeBase64(string base64Data, int width, int height)
    {
        byte[] bytes = Convert.FromBase64String(base64Data.Trim());
        int count = width * height;
        var tiles = new uint[count];
        // Same bounds rule as the gzip path: missing trailing bytes leave zeros, and extra bytes
        // are ignored.
        for (int i = 0; i < count && i * 4 + 3 < bytes.Length; i++)
            tiles[i] = BitConverter.ToUInt32(bytes, i * 4);
        return tiles;
    }

    /// <summary>
    /// Parse encounter strings into EncounterEntry lists.
    /// Format: "species,weight;species,weight" with level: "min-max;min-max"
    /// </summary>
    public static List<EncounterEntry> ParseEncounters(string chancesStr, string levelsStr)
    {
        var result = new List<EncounterEntry>();
        // Null, empty or whitespace chances give an empty list without reading levelsStr.
        if (string.IsNullOrWhiteSpace(chancesStr)) return result;

        // Dropping a trailing semicolon avoids an empty last entry, so A,60;B,40; splits into two
        // entries. levelsStr is split without a null check, so it must be non-null whenever
        // chancesStr has content.
        var entries = chancesStr.TrimEnd(';').Split(';');
        var levels = levelsStr.TrimEnd(';').Split(';');

        for (int i = 0; i < entries.Length; i++)
        {
            var parts = entries[i].Split(',');
            // Entries without a comma are skipped but i still advances, so levels stay paired by
            // position: chances A;B,40 with levels 2-4;3-5 give one entry, B at levels 3 to 5.
            if (parts.Length < 2) continue;

            // An unparseable weight becomes 0, and the entry is still added.
            var enc = new EncounterEntry
            {
                Species = parts[0].Trim(),
                Weight = int.TryParse(parts[1].Trim(), out int w) ? w : 0,
            };

            // Parse corresponding level range
            if (i < levels.Length)
            {
                // A level entry without a dash, or no level entry at this index, leaves LevelMin
                // and LevelMax at the EncounterEntry defaults.
                var lvlParts = levels[i].Split('-');
                if (lvlParts.Length >= 2)
                {
                    // Each unparseable bound falls back to 1. For 2-4 the result is LevelMin 2 and
                    // LevelMax 4, and for 2-4-6 only the first two parts are used.
                    enc.LevelMin = int.TryParse(lvlParts[0].Trim(), out int lmin) ? lmin : 1;
                    enc.LevelMax = int.TryParse(lvlParts[1].Trim(), out int lmax) ? lmax : 1;
                }
            }

            result.Add(enc);
        }

        return result;
    }

    /// <summary>Build encounter data from map properties.</summary>
    public static MapEncounterData BuildEncounterData(MapProperties props)
    {
        // Each encounter kind pairs its chances string with the matching levels string, and props
        // must be non-null. WildProbability is copied unchanged, while cave, weather and offset
        // properties are not carried over.
        return new MapEncounterData
        {
            DayDaldedor = ParseEncounters(props.DayDaldedorChances, props.DayDaldedorLevels),
            NightDaldedor = ParseEncounters(props.NightDaldedorChances, props.NightDaldedorLevels),
            WaterDaldedor = ParseEncounters(props.WaterDaldedorChances, props.WaterDaldedorLevels),
            FishDaldedor = ParseEncounters(props.FishDaldedorChances, props.FishDaldedorLevels),
            WildProbability = props.WildProbability,
        };
    }
}
