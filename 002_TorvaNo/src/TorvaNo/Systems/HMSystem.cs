/*
 * Decides whether a named field move may be used outside battle, and which party member can use
 * it. The requirement tables are loaded once, on first use, from a JSON resource, or from a
 * built-in table when that file is absent. They hold a default move-to-badge map plus optional
 * per-region maps that are checked before the defaults. CanUseInField tries the current region and
 * then every listed region, so a qualifying badge from any region unlocks the move. CheckAvailable
 * chains that badge check with FindHMUser's party scan and GetDisplayName's label.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using TorvaNo.Data;
using Godot;

namespace TorvaNo.Systems;

public static class HMSystem
{
    /// <summary>
    /// Set before any parsing, so a second call never reloads, even after a load that threw partway
    /// through.
    /// </summary>
    private static bool _loaded = false;
    /// <summary>
    /// Keys are move names compared case-insensitively; Badge is an index into a region's badge
    /// array, and a negative value means no badge is needed.
    /// </summary>
    private static Dictionary<string, (int Badge, string Display)> _defaultRequirements = new(StringComparer.OrdinalIgnoreCase);
    /// <summary>
    /// Region name to that region's own move table; a move missing from a region's table falls back
    /// to the default entry in HasBadgeForMove.
    /// </summary>
    private static readonly Dictionary<string, Dictionary<string, (int Badge, string Display)>> _regionOverrides = new(StringComparer.OrdinalIgnoreCase);

    public static void LoadRequirements()
    {
        if (_loaded) return;
        _loaded = true;

        const string path = "res://data/hm_requirements.json";
        if (!FileAccess.FileExists(path))
        {
            GD.PrintErr("HMSystem: data/hm_requirements.json not found, using built-in defaults");
            SetBuiltInDefaults();
            return;
        }

        using var file = FileAccess.Open(path, FileAccess.ModeFlags.Read);
        var json = file.GetAsText();
        using var doc = JsonDocument.Parse(json);
        var root = doc.RootElement;

        // Load default hmMoves
        if (root.TryGetProperty("hmMoves", out var movesElement))
        {
            foreach (var prop in movesElement.EnumerateObject())
            {
                // GetProperty throws if "badge" or "display" is missing; a repeated move name
                // overwrites the earlier entry.
                var badge = prop.Value.GetProperty("badge").GetInt32();
                var display = prop.Value.GetProperty("display").GetString();
                _defaultRequirements[prop.Name] = (badge, display);
            }
        }

        // Load regionOverrides
        if (root.TryGetProperty("regionOverrides", out var overridesElement))
        {
            foreach (var regionProp in overridesElement.EnumerateObject())
            {
                var regionName = regionProp.Name;
                var regionDict = new Dictionary<string, (int Badge, string Display)>(StringComparer.OrdinalIgnoreCase);
                foreach (var moveProp in regionProp.Value.EnumerateObject())
                {
                    var badge = moveProp.Value.GetProperty("badge").GetInt32();
                    var display = moveProp.Value.GetProperty("display").GetString();
                    regionDict[moveProp.Name] = (badge, display);
                }
                _regionOverrides[regionName] = regionDict;
            }
        }

        GD.Print($"HMSystem: Loaded {_defaultRequirements.Count} HM requirements");
    }

    private static void SetBuiltInDefaults()
    {
        // Replaces the dictionary rather than adding to it. For example, "surf" at 3 requires
        // badges[3], the fourth badge of the region being checked, while "cut" at -1 always
        // passes.
        _defaultRequirements = new Dictionary<string, (int Badge, string Display)>(StringComparer.OrdinalIgnoreCase)
        {
            { "cut", (-1, "Cut") },
            { "fly", (1, "Fly") },
            { "rock smash", (2, "Rock Smash") },
            { "surf", (3, "Surf") },
            { "strength", (4, "Strength") },
            { "whirlpool", (6, "Whirlpool") },
            { "waterfall", (7, "Waterfall") }
        };
    }

    /// <summary>
    /// Tried first by CanUseInField and used by GetDisplayName to pick a region's label.
    /// </summary>
    public static string CurrentRegion { get; set; } = "johto";

    /// <summary>
    /// Tried in this order after the current region; the first region whose badge check passes ends
    /// the search.
    /// </summary>
    private static readonly string[] AllRegions = { "johto", "kanto", "hoenn", "sinnoh", "orre", "sevii" };

    public static bool CanUseInField(string moveName, PlayerData player)
    {
        if (!_loaded) LoadRequirements();

        // Check current region first
        if (HasBadgeForMove(moveName, player, CurrentRegion))
            return true;

        // Fallback: check all regions
        foreach (var region in AllRegions)
        {
            if (HasBadgeForMove(moveName, player, region))
                return true;
        }

        return false;
    }

    /// <summary>
    /// Example: region "kanto" with no override uses the defaults, so "surf" (Badge 3) reads
    /// KantoBadges[3]. An index past the array's end yields false instead of throwing.
    /// </summary>
    private static bool HasBadgeForMove(string moveName, PlayerData player, string region)
    {
        Dictionary<string, (int Badge, string Display)>? dict = null;
        if (!_regionOverrides.TryGetValue(region, out dict))
        {
            dict = _defaultRequirements;
        }

        if (!dict.TryGetValue(moveName, out var req))
        {
            if (dict != null && !_defaultRequirements.TryGetValue(moveName, out req))
                return false;
            if (dict == null)
                return false;
        }

        // Moves needing no badge return before the player's badge arrays are touched.
        if (req.Badge < 0) return true;

        var badges = GetBadgesForRegion(player, region);
        return badges != null && req.Badge < badges.Length && badges[req.Badge];
    }

    /// <summary>
    /// A null or unrecognised region name falls back to the Johto badges; names are compared
    /// ignoring case.
    /// </summary>
    private static bool[]? GetBadgesForRegion(PlayerData player, string region)
    {
        if (region == null) return player.JohtoBadges;
        if (string.Equals(region, "kanto", StringComparison.OrdinalIgnoreCase)) return player.KantoBadges;
        if (string.Equals(region, "johto", StringComparison.OrdinalIgnoreCase)) return player.JohtoBadges;
        if (string.Equals(region, "hoenn", StringComparison.OrdinalIgnoreCase)) return player.HoennBadges;
        if (string.Equals(region, "sinnoh", StringComparison.OrdinalIgnoreCase)) return player.SinnohBadges;
        if (string.Equals(region, "orre", StringComparison.OrdinalIgnoreCase)) return player.OrreBadges;
        if (string.Equals(region, "sevii", StringComparison.OrdinalIgnoreCase)) return player.SeviiBadges;
        return player.JohtoBadges;
    }

    public static string GetDisplayName(string moveName)
    {
        if (!_loaded) LoadRequirements();

        Dictionary<string, (int Badge, string Display)>? dict = null;
        // The region label wins only when the current region's table has the move. Otherwise the
        // default label is used, and an unknown move returns the input name unchanged.
        if (_regionOverrides.TryGetValue(CurrentRegion, out dict) && dict.TryGetValue(moveName, out var req))
        {
            return req.Display;
        }

        if (!_defaultRequirements.TryGetValue(moveName, out req))
            return moveName;
        return req.Display;
    }

    /// <summary>
    /// Returns the first non-fainted party member, in party order, that knows a move whose name
    /// matches case-insensitively. Null move slots are skipped.
    /// </summary>
    public static DaldedorInstance? FindHMUser(string moveName, List<DaldedorInstance> party)
    {
        foreach (var daldedor in party)
        {
            if (daldedor.IsFainted) continue;
            foreach (var move in daldedor.Moves)
            {
                if (move != null && move.MoveName.Equals(moveName, StringComparison.OrdinalIgnoreCase))
                    return daldedor;
            }
        }
        return null;
    }

    /// <summary>
    /// Returns null when either the badge check or the user search fails. Otherwise it returns the
    /// user paired with the display label, not the raw move name.
    /// </summary>
    public static (DaldedorInstance daldedor, string move)? CheckAvailable(string moveName, PlayerData player)
    {
        GD.Print($"Checking availability of HM move '{moveName}' for player in region '{CurrentRegion}'");
        var hasBadge = CanUseInField(moveName, player);
        GD.Print($"Badge check for '{moveName}': {(hasBadge ? "Passed" : "Failed")} (Region: {CurrentRegion})");
        if (!CanUseInField(moveName, player))
            return null;

        var daldedor = FindHMUser(moveName, player.Party);
        GD.Print($"Move knowledge check for '{moveName}': {(daldedor != null ? $"Found user {daldedor.DisplayName}" : "No user found")}");
        if (daldedor == null)
            return null;

        return (daldedor, GetDisplayName(moveName));
    }
}
