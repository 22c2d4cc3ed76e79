/*
 * Answers species questions from a registry passed once to Initialize. Ability lists come from
 * registry records, while the evolution check reads a per-species JSON file under the registry's
 * resource path on every call. Without a registry, or when any exception is thrown, each query
 * falls back to an empty or false result.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using BattleEngine.Core.Types;
using BattleEngine.Data.Json;
using BattleEngine.Data.Loaders;
using System.Runtime.InteropServices;

namespace BattleEngine.Section;

/// <summary>
/// Personal (daldedor species) data system.
/// Reads species data from the data registry
/// and evolution data from personal/evolution/json/evolution_data_XXXX_YY.json
/// </summary>
public static class PersonalDataSystem
{
    // Evolution condition value for item evolution
    private const int ConditionItemEvo = 4;

    private static DataRegistry? _registry;

    public static void Initialize(DataRegistry registry)
    {
        _registry = registry;
    }

    /// <summary>
    /// The answer depends on devNo alone; the two listed species return true for every form.
    /// </summary>
    public static bool IsTypeChangeForbidPoke(DevNo devNo, FormNo formNo)
    {
        return devNo == DevNo.Aruseusu || devNo == DevNo.Siruvhadhi;
    }

    /// <summary>
    /// Keeps slot order, drops zeros and repeats; for example, abilities 65, 65, 0 yield just [65].
    /// </summary>
    public static TokuseiNo[] GetPossibleTokusei(DevNo devNo, FormNo formNo)
    {
        if (_registry == null) return Array.Empty<TokuseiNo>();

        try
        {
            var personal = _registry.GetPersonal(devNo, formNo);
            var list = new List<TokuseiNo>(3);
            if (personal.Tokusei1 != 0) list.Add((TokuseiNo)personal.Tokusei1);
            if (personal.Tokusei2 != 0 && personal.Tokusei2 != personal.Tokusei1) list.Add((TokuseiNo)personal.Tokusei2);
            if (personal.Tokusei3 != 0 && personal.Tokusei3 != personal.Tokusei1 && personal.Tokusei3 != personal.Tokusei2)
                list.Add((TokuseiNo)personal.Tokusei3);
            return list.ToArray();
        }
        catch
        {
            return Array.Empty<TokuseiNo>();
        }
    }

    /// <summary>
    /// True when any route entry has a condition equal to ConditionItemEvo and an enable_level at
    /// or below the given level. A missing file, a missing key or malformed JSON all give false.
    /// </summary>
    public static bool IsEvoCancelDaldedor(ushort devNo, ushort formNo, byte level)
    {
        // Reads evolution JSON route_data_list, checks for the item evolution condition
        if (_registry == null) return false;

        try
        {
            string? evoBasePath = GetEvolutionBasePath();
            if (evoBasePath == null) return false;

            // Zero-padded names: for example, devNo 25 and formNo 0 read
            // evolution_data_0025_00.json.
            string filePath = Path.Combine(evoBasePath, $"evolution_data_{devNo:D4}_{formNo:D2}.json");
            if (!File.Exists(filePath)) return false;

            string json = File.ReadAllText(filePath);
            using var doc = JsonDocument.Parse(json);
            if (!doc.RootElement.TryGetProperty("route_data_list", out var routeList)) return false;

            foreach (var route in routeList.EnumerateArray())
            {
                if (route.TryGetProperty("condition", out var condProp))
                {
                    if (condProp.GetInt32() == ConditionItemEvo)
                    {
                        // A route with the matching condition but no enable_level never counts.
                        if (route.TryGetProperty("enable_level", out var enableLevel))
                        {
                            if (enableLevel.GetInt32() <= level) return true;
                        }
                    }
                }
            }

            return false;
        }
        catch
        {
            return false;
        }
    }

    private static string? GetEvolutionBasePath()
    {
        if (_registry == null) return null;
        return Path.Combine(_registry.ResourceBasePath, "personal", "evolution", "json");
    }
}
