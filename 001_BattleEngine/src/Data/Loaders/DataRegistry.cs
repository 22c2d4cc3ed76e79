/*
 * Loads waza, personal and item JSON from a base directory on demand and keeps the results for the
 * lifetime of the instance. GetWaza and GetPersonal turn numeric ids into a padded file name, read
 * and deserialize it, and store the model so later calls return the same object without I/O. The
 * Is*Cached methods report presence without loading anything. The two item dictionary files are
 * read together, once, on the first item lookup. A failed read or parse throws to the caller and
 * stores nothing, so the next call tries again.
 */
using BattleEngine.Core.Types;
using BattleEngine.Data.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace BattleEngine.Data.Loaders;

/// <summary>
/// Central loader and cache for waza, personal and item JSON data.
/// </summary>
public sealed class DataRegistry
{
    /// <summary>
    /// Cached models are handed out by reference, so a caller that mutates one affects every later
    /// caller.
    /// </summary>
    private readonly Dictionary<WazaNo, WazaJsonModel> _wazaCache = new();
    private readonly Dictionary<(DevNo, FormNo), PersonalJsonModel> _personalCache = new();

    private readonly string _resourceBasePath;
    private readonly JsonSerializerOptions _jsonOptions;
    private ItemDictionaryModel? _itemDictionary;

    public string ResourceBasePath => _resourceBasePath;

    public DataRegistry(string resourceBasePath)
    {
        _resourceBasePath = resourceBasePath;
        // Default options match property names case-sensitively and skip unknown keys, and both
        // JSON models depend on this.
        _jsonOptions = new JsonSerializerOptions();
    }

    public WazaJsonModel GetWaza(WazaNo wazaNo)
    {
        if (_wazaCache.TryGetValue(wazaNo, out var cached))
            return cached;

        var wazaId = (ushort)wazaNo;
        // D4 is a minimum width, so id 7 gives waza0007.json while id 12345 gives waza12345.json.
        var filePath = Path.Combine(_resourceBasePath, "waza", "json", $"waza{wazaId:D4}.json");
        var json = File.ReadAllText(filePath);
        // Deserialize returns null only for a literal JSON null. Malformed JSON throws
        // JsonException on its own, and a missing file throws from ReadAllText.
        var model = JsonSerializer.Deserialize<WazaJsonModel>(json, _jsonOptions)
            ?? throw new InvalidOperationException($"Failed to deserialize waza {wazaId} from {filePath}");

        // The cache is written only after a successful parse, so failures never leave an entry
        // behind.
        _wazaCache[wazaNo] = model;
        return model;
    }

    public bool IsWazaCached(WazaNo wazaNo) => _wazaCache.ContainsKey(wazaNo);

    public PersonalJsonModel GetPersonal(DevNo monsNo, FormNo formNo)
    {
        var key = (monsNo, formNo);
        if (_personalCache.TryGetValue(key, out var cached))
            return cached;

        var monsId = (ushort)monsNo;
        var formId = (ushort)formNo;
        var filePath = Path.Combine(
            _resourceBasePath, "personal", "personal", "json",
            $"personal_data_{monsId:D4}_{formId:D2}.json");
        var json = File.ReadAllText(filePath);
        var model = JsonSerializer.Deserialize<PersonalJsonModel>(json, _jsonOptions)
            ?? throw new InvalidOperationException($"Failed to deserialize personal {monsId}_{formId} from {filePath}");

        _personalCache[key] = model;
        return model;
    }

    public bool IsPersonalCached(DevNo monsNo, FormNo formNo)
        => _personalCache.ContainsKey((monsNo, formNo));

    /// <summary>Gets the item name for ID, or null if not found.</summary>
    public string? GetItemName(int itemId)
    {
        EnsureItemDictionaryLoaded();
        // The ID-to-name map is keyed by strings, so the int is turned into text first: item 5 is
        // looked up as "5".
        return _itemDictionary!.IdToName.TryGetValue(itemId.ToString(), out var name) ? name : null;
    }

    /// <summary>Gets the item ID for name, or null if not found.</summary>
    public int? GetItemId(string itemName)
    {
        EnsureItemDictionaryLoaded();
        // Returns an id only when the name exists and its value parses as an int. A stored value
        // such as "abc" yields null, the same as a missing name.
        return _itemDictionary!.NameToId.TryGetValue(itemName, out var idStr) && int.TryParse(idStr, out var id) ? id : null;
    }

    /// <summary>Gets the item dictionary model (lazy-loads on first access).</summary>
    public ItemDictionaryModel GetItemDictionary()
    {
        EnsureItemDictionaryLoaded();
        return _itemDictionary!;
    }

    private void EnsureItemDictionaryLoaded()
    {
        // _itemDictionary stays null if an earlier load threw, so each item call retries both
        // files until one load succeeds.
        if (_itemDictionary != null)
            return;

        var nameToIdPath = Path.Combine(_resourceBasePath, "item", "item_dictionary_name_value.json");
        var idToNamePath = Path.Combine(_resourceBasePath, "item", "item_dictionary_value_name.json");

        var nameToIdJson = File.ReadAllText(nameToIdPath);
        var idToNameJson = File.ReadAllText(idToNamePath);

        var nameToId = JsonSerializer.Deserialize<Dictionary<string, string>>(nameToIdJson, _jsonOptions)
            ?? throw new InvalidOperationException($"Failed to deserialize item name→ID dictionary from {nameToIdPath}");
        var idToName = JsonSerializer.Deserialize<Dictionary<string, string>>(idToNameJson, _jsonOptions)
            ?? throw new InvalidOperationException($"Failed to deserialize item ID→name dictionary from {idToNamePath}");

        // Assigned only after both files parse, so a half-loaded dictionary is never visible.
        _itemDictionary = new ItemDictionaryModel { NameToId = nameToId, IdToName = idToName };
    }
}
