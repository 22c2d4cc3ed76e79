/*
 * Reads a tileset XML file into a TilesetData: its name, tile size, image source and transparency
 * colour, per-tile custom properties, and per-tile animation frame lists. Parse walks each tile
 * element, collects its properties, then hands the same element to ParseTileAnimation, which
 * writes frames into the tileset's AnimatedTiles dictionary. A file that cannot be opened, or one
 * with no root tileset element, yields an empty TilesetData instead of an error.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Godot;
using TorvaNo.Data;

namespace TorvaNo.Systems;

public static class TsxParser
{
    public static TilesetData Parse(string filePath)
    {
        TilesetData tileset = new TilesetData();

        XmlDocument doc = new XmlDocument();
        using (FileAccess file = FileAccess.Open(filePath, FileAccess.ModeFlags.Read))
        {
            // FileAccess.Open returns null on failure, so the caller gets the default tileset. The
            // XML is already loaded into memory when the using block closes the file.
            if (file == null) return tileset;
            doc.LoadXml(file.GetAsText());
        }

        XmlNode tilesetNode = doc.SelectSingleNode("tileset");
        if (tilesetNode?.Attributes == null) return tileset;

        tileset.Name = tilesetNode.Attributes["name"]?.Value ?? "";
        // A missing size attribute defaults to 16, but a present non-numeric value makes int.Parse
        // throw.
        tileset.TileWidth = int.Parse(tilesetNode.Attributes["tilewidth"]?.Value ?? "16");
        tileset.TileHeight = int.Parse(tilesetNode.Attributes["tileheight"]?.Value ?? "16");

        XmlNode imageNode = tilesetNode.SelectSingleNode("image");
        if (imageNode?.Attributes != null)
        {
            tileset.ImageSource = imageNode.Attributes["source"]?.Value ?? "";
            tileset.TransparencyColor = imageNode.Attributes["trans"]?.Value ?? "";
        }

        XmlNodeList tileNodes = tilesetNode.SelectNodes("tile");
        if (tileNodes != null)
        {
            foreach (XmlNode tileNode in tileNodes)
            {
                if (tileNode.Attributes == null) continue;

                // Every tile element is expected to carry a numeric id attribute.
                int tileId = int.Parse(tileNode.Attributes["id"].Value);

                XmlNode propertiesNode = tileNode.SelectSingleNode("properties");
                if (propertiesNode != null)
                {
                    Dictionary<string, string> properties = new Dictionary<string, string>();
                    XmlNodeList propertyNodes = propertiesNode.SelectNodes("property");
                    if (propertyNodes != null)
                    {
                        foreach (XmlNode propNode in propertyNodes)
                        {
                            string propName = propNode.Attributes?["name"]?.Value ?? "";
                            string propValue = propNode.Attributes?["value"]?.Value ?? "";
                            // Properties without a name are dropped, a missing value becomes an
                            // empty string, and a repeated name keeps the last value.
                            if (!string.IsNullOrEmpty(propName))
                                properties[propName] = propValue;
                        }
                    }
                    // Tiles with no named properties get no entry, so lookups must expect absent
                    // ids.
                    if (properties.Count > 0)
                        tileset.TileProperties[tileId] = properties;
                }

                // Animation is parsed whether or not the tile had properties.
                ParseTileAnimation(tileNode, tileId, tileset.AnimatedTiles);
            }
        }

        return tileset;
    }

    /// <summary>
    /// Public so other callers can fill their own dictionary. An existing frame list for tileId is
    /// replaced, and tiles without frames leave the dictionary untouched.
    /// </summary>
    public static void ParseTileAnimation(XmlNode tileNode, int tileId, Dictionary<int, List<TileAnimationFrame>> animDict)
    {
        XmlNode animNode = tileNode.SelectSingleNode("animation");
        if (animNode == null) return;

        XmlNodeList frameNodes = animNode.SelectNodes("frame");
        if (frameNodes == null || frameNodes.Count == 0) return;

        List<TileAnimationFrame> frames = new List<TileAnimationFrame>(frameNodes.Count);
        foreach (XmlNode frameNode in frameNodes)
        {
            if (frameNode.Attributes == null) continue;
            // Both tileid and duration are required here. Frames keep document order.
            frames.Add(new TileAnimationFrame
            {
                TileId = int.Parse(frameNode.Attributes["tileid"].Value),
                DurationMs = int.Parse(frameNode.Attributes["duration"].Value)
            });
        }

        if (frames.Count > 0)
            animDict[tileId] = frames;
    }
}
