using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using Godot;

namespace TorvaNo.Data;

/// <summary>
/// The game's static data, read once from res://data by LoadAll: species and their learnsets,
/// moves, items, abilities, natures, shops, experience curves, the type chart, dialogue scripts and
/// script triggers. A file that is missing or does not parse is reported and leaves its table
/// empty; the other files still load.
/// </summary>
public class DataManager
{
    private static DataManager _instance;
    public static DataManager Instance => _instance ??= new DataManager();

    private const string DataDir = "res://data/";

    private static readonly JsonSerializerOptions JsonOpts = new()
    {
        PropertyNameCaseInsensitive = true,
        PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
        Converters = { new JsonStringEnumConverter() },
    };

    private readonly Dictionary<int, SpeciesData> _speciesByDex = new();
    private readonly Dictionary<string, SpeciesData> _speciesByName = new(StringComparer.OrdinalIgnoreCase);
    private readonly Dictionary<int, MoveData> _movesById = new();
    private readonly Dictionary<string, MoveData> _movesByName = new(StringComparer.OrdinalIgnoreCase);
    private readonly Dictionary<string, MoveEffectData> _moveEffects = new(StringComparer.OrdinalIgnoreCase);
    private readonly Dictionary<string, ItemData> _itemsById = new(StringComparer.OrdinalIgnoreCase);
    private readonly Dictionary<int, ItemData> _itemsByNumber = new();
    private readonly Dictionary<int, AbilityData> _abilitiesById = new();
    private readonly Dictionary<string, AbilityData> _abilitiesByName = new(StringComparer.OrdinalIgnoreCase);
    private readonly Dictionary<string, NatureData> _natures = new(StringComparer.OrdinalIgnoreCase);
    private readonly Dictionary<string, LearnsetData> _learnsets = new(StringComparer.OrdinalIgnoreCase);
    private Dictionary<string, string[]> _shops = new();
    private Dictionary<string, int[]> _expCurves = new(StringComparer.OrdinalIgnoreCase);
    private Dictionary<string, DialogueScript> _dialogueScripts = new();

    public TypeChart TypeChart { get; private set; } = new();
    public List<ScriptTriggerDef> ScriptTriggers { get; private set; } = new();
    public IEnumerable<SpeciesData> AllSpecies => _speciesByDex.Values;
    public IEnumerable<MoveData> AllMoves => _movesById.Values;
    public IEnumerable<ItemData> AllItems => _itemsById.Values;

    /// <summary>Level-up moves (by move number) and the TM/HM moves (by name) of one species.</summary>
    private class LearnsetData
    {
        public List<LevelUpMove> LevelUp { get; set; } = new();
        public List<string> Tm { get; set; } = new();
    }

    /// <summary>(Re)load every data file; tables are cleared first.</summary>
    public void LoadAll()
    {
        _speciesByDex.Clear(); _speciesByName.Clear();
        foreach (var s in Load<List<SpeciesData>>("species.json") ?? new())
        {
            _speciesByDex[s.Id] = s;
            _speciesByName[s.Name] = s;
            if (!string.IsNullOrEmpty(s.StringId)) _speciesByName[s.StringId] = s;
        }

        _movesById.Clear(); _movesByName.Clear();
        foreach (var m in Load<List<MoveData>>("moves/moves.json") ?? new())
        {
            _movesById[m.NumericId] = m;
            _movesByName[m.Name] = m;
            _movesByName[m.Id] = m;
        }

        _moveEffects.Clear();
        foreach (var kv in Load<Dictionary<string, MoveEffectData>>("moves/move_effects.json") ?? new())
            _moveEffects[kv.Key] = kv.Value;

        _itemsById.Clear(); _itemsByNumber.Clear();
        foreach (var item in Load<List<ItemData>>("items.json") ?? new())
        {
            _itemsById[item.Id] = item;
            _itemsByNumber[item.NumericId] = item;
        }

        _abilitiesById.Clear(); _abilitiesByName.Clear();
        foreach (var a in Load<List<AbilityData>>("abilities.json") ?? new())
        {
            _abilitiesById[a.Id] = a;
            _abilitiesByName[a.Name] = a;
            if (!string.IsNullOrEmpty(a.StringId)) _abilitiesByName[a.StringId] = a;
        }

        _natures.Clear();
        foreach (var n in Load<List<NatureData>>("natures.json") ?? new())
            _natures[n.Name] = n;

        _learnsets.Clear();
        foreach (var kv in Load<Dictionary<string, LearnsetData>>("learnsets.json") ?? new())
            _learnsets[kv.Key] = kv.Value;

        _shops = Load<Dictionary<string, string[]>>("shops.json") ?? new();
        _expCurves = new Dictionary<string, int[]>(
            Load<Dictionary<string, int[]>>("exp_curves.json") ?? new(), StringComparer.OrdinalIgnoreCase);

        TypeChart = new TypeChart();
        foreach (var atk in Load<Dictionary<DaldedorType, Dictionary<DaldedorType, float>>>("type_chart.json") ?? new())
            foreach (var def in atk.Value)
                TypeChart.SetEffectiveness(atk.Key, def.Key, def.Value);

        _dialogueScripts = Load<DialogueScriptFile>("dialogue_scripts.json")?.Scripts ?? new();
        ScriptTriggers = Load<ScriptTriggerFile>("script_triggers.json")?.Triggers ?? new();

        GD.Print($"DataManager: {_speciesByDex.Count} species, {_movesById.Count} moves, {_itemsById.Count} items, " +
                 $"{_abilitiesById.Count} abilities, {_natures.Count} natures loaded");
    }

    private static T Load<T>(string file) where T : class
    {
        string path = DataDir + file;
        using var f = FileAccess.Open(path, FileAccess.ModeFlags.Read);
        if (f == null)
        {
            GD.PrintErr($"DataManager: Failed to open {path}");
            return null;
        }
        try
        {
            return JsonSerializer.Deserialize<T>(f.GetAsText(), JsonOpts);
        }
        catch (JsonException ex)
        {
            GD.PrintErr($"DataManager: Failed to parse {path}: {ex.Message}");
            return null;
        }
    }

    // ===== SPECIES =====

    public SpeciesData GetSpecies(int dexNumber) => _speciesByDex.GetValueOrDefault(dexNumber);

    public SpeciesData GetSpecies(string name) =>
        string.IsNullOrEmpty(name) ? null : _speciesByName.GetValueOrDefault(name);

    // ===== MOVES =====

    public MoveData GetMove(int id) => _movesById.GetValueOrDefault(id);

    public MoveData GetMove(MoveId id) => GetMove((int)id);

    /// <summary>By name ("Sand Attack") or snake-case id ("sand_attack"), ignoring case.</summary>
    public MoveData GetMove(string nameOrId) =>
        string.IsNullOrEmpty(nameOrId) ? null : _movesByName.GetValueOrDefault(nameOrId);

    public MoveEffectData GetMoveEffect(string moveNameOrId)
    {
        if (string.IsNullOrEmpty(moveNameOrId)) return null;
        if (_moveEffects.TryGetValue(moveNameOrId, out var effect)) return effect;
        var move = GetMove(moveNameOrId);
        return move != null ? _moveEffects.GetValueOrDefault(move.Id) : null;
    }

    // ===== ITEMS =====

    /// <summary>By string id ("poke_ball", any case, '-' or ' ' for '_') or by number ("4").</summary>
    public ItemData GetItem(string id)
    {
        if (string.IsNullOrEmpty(id)) return null;
        if (int.TryParse(id, out int number)) return _itemsByNumber.GetValueOrDefault(number);
        return _itemsById.GetValueOrDefault(NormalizeItemId(id));
    }

    public ItemData GetItem(int number) => _itemsByNumber.GetValueOrDefault(number);

    /// <summary>The item number of a string id, lining up with ItemId; 0 when unknown or empty.</summary>
    public int ResolveItemId(string id)
    {
        if (string.IsNullOrEmpty(id)) return 0;
        if (int.TryParse(id, out int number)) return number;
        return _itemsById.TryGetValue(NormalizeItemId(id), out var item) ? item.NumericId : 0;
    }

    private static string NormalizeItemId(string id) => id.Trim().Replace('-', '_').Replace(' ', '_');

    /// <summary>Item ids a shop sells, from shops.json keyed by shop number; empty for an unknown shop.</summary>
    public string[] GetShopItems(int shopId) =>
        _shops.TryGetValue(shopId.ToString(), out var items) ? items : Array.Empty<string>();

    // ===== ABILITIES AND NATURES =====

    public AbilityData GetAbility(int id) => _abilitiesById.GetValueOrDefault(id);

    public AbilityData GetAbility(string name) =>
        string.IsNullOrEmpty(name) ? null : _abilitiesByName.GetValueOrDefault(name.Trim());

    /// <summary>The ability number of a name, lining up with AbilityId; 0 when unknown or empty.</summary>
    public int ResolveAbilityId(string name) => GetAbility(name)?.Id ?? 0;

    public NatureData GetNature(Nature nature) => _natures.GetValueOrDefault(nature.ToString());

    // ===== EXPERIENCE =====

    /// <summary>
    /// Total experience at which a creature of this growth rate reaches the level (levels 1-100).
    /// An unknown growth rate uses the "medium" curve.
    /// </summary>
    public int GetExpForLevel(string growthRate, int level)
    {
        if (!_expCurves.TryGetValue(growthRate ?? "", out var curve) && !_expCurves.TryGetValue("medium", out curve))
            return 0;
        return curve[Math.Clamp(level, 1, GameConstants.MaxLevel)];
    }

    /// <summary>Experience from the start of this level to the next; 0 at level 100.</summary>
    public int GetExpToNextLevel(string growthRate, int level)
    {
        if (level >= GameConstants.MaxLevel) return 0;
        return GetExpForLevel(growthRate, level + 1) - GetExpForLevel(growthRate, level);
    }

    // ===== LEARNSETS =====

    /// <summary>Names of the moves the species learns at exactly this level, in learnset order.</summary>
    public string[] GetMovesAtLevel(string speciesName, int level) =>
        MoveNames(speciesName, m => m.Level == level);

    public string[] GetLevelUpMoves(string speciesName, int level) => GetMovesAtLevel(speciesName, level);

    /// <summary>Names of every level-up move learned at or below this level, lowest level first.</summary>
    public string[] GetAllLearnableMoves(string speciesName, int level) =>
        MoveNames(speciesName, m => m.Level <= level);

    public bool CanLearnTm(string speciesName, string moveName) =>
        speciesName != null && _learnsets.TryGetValue(speciesName, out var set)
        && set.Tm.Any(m => string.Equals(m, moveName, StringComparison.OrdinalIgnoreCase));

    private string[] MoveNames(string speciesName, Func<LevelUpMove, bool> filter)
    {
        if (speciesName == null || !_learnsets.TryGetValue(speciesName, out var set)) return Array.Empty<string>();
        return set.LevelUp.Where(filter).OrderBy(m => m.Level)
            .Select(m => GetMove(m.MoveId)?.Name).Where(n => n != null).Distinct().ToArray();
    }

    // ===== DIALOGUE =====

    public DialogueScript GetDialogueScript(string scriptId) =>
        scriptId != null ? _dialogueScripts.GetValueOrDefault(scriptId) : null;
}
