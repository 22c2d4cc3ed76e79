using System.Text.Json;
using System.Text.Json.Serialization;
using Godot;

namespace TorvaNo.Systems;

public class DebugSettings
{
    /// <summary>
    /// Starts with defaults, so reads made before Load see multipliers of 1.
    /// </summary>
    public static DebugSettings Instance { get; private set; } = new();

    // Multiplier values (1 = default)
    [JsonPropertyName("expMultiplier")]
    public int ExpMultiplier { get; set; } = 1;

    [JsonPropertyName("moneyMultiplier")]
    public int MoneyMultiplier { get; set; } = 1;

    [JsonPropertyName("catchRateMultiplier")]
    public int CatchRateMultiplier { get; set; } = 1;

    [JsonPropertyName("wildLevelBoost")]
    public int WildLevelBoost { get; set; } = 0; // extra levels added to wild Pokémon

    [JsonPropertyName("instantEgg")]
    public bool InstantEgg { get; set; } = false;

    [JsonPropertyName("noRandomEncounters")]
    public bool NoRandomEncounters { get; set; } = false;

    public static void Load()
    {
        if (!FileAccess.FileExists("res://data/debug_settings.json"))
        {
            GD.Print("DebugSettings: no debug_settings.json found, using defaults");
            Instance = new DebugSettings();
            return;
        }

        using var file = FileAccess.Open("res://data/debug_settings.json", FileAccess.ModeFlags.Read);
        var json = file.GetAsText();

        try
        {
            // Keys absent from the file keep their property defaults, and a literal null document
            // falls back to new defaults.
            Instance = JsonSerializer.Deserialize<DebugSettings>(json) ?? new DebugSettings();
        }
        catch (JsonException ex)
        {
            GD.PrintErr($"DebugSettings: parse error: {ex.Message}");
            // A parse error discards any previously loaded values rather than keeping them.
            Instance = new DebugSettings();
        }

        GD.Print($"DebugSettings loaded: EXP x{Instance.ExpMultiplier}, " +
                 $"Money x{Instance.MoneyMultiplier}, Catch x{Instance.CatchRateMultiplier}");
    }
}
