/*
 * Writes the player's data, map coordinates, local tile and facing to one JSON file, and reads
 * them back. The file sits in the project folder when running in the editor and beside the
 * executable otherwise; Save, Load and HasSave all resolve that same path. Load rebuilds PlayTime
 * from stored seconds and refreshes each move's numeric id by its name. Read and write errors are
 * logged and returned as false or null rather than thrown.
 */
using System;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;
using Godot;
using TorvaNo.Data;
using TorvaNo.Overworld;

namespace TorvaNo.Systems;

/// <summary>
/// Saves and loads game state to/from save.json in the executable directory.
/// </summary>
public static class SaveManager
{
    private const string SaveFileName = "save.json";

    /// <summary>
    /// Property names match without regard to case on load, and enums are written and read as their
    /// names rather than numbers.
    /// </summary>
    private static readonly JsonSerializerOptions JsonOpts = new()
    {
        WriteIndented = true,
        PropertyNameCaseInsensitive = true,
        Converters = { new JsonStringEnumConverter() }
    };

    /// <summary>Get the absolute path to the save file.</summary>
    private static string GetSavePath()
    {
        string dir;
        // The "editor" feature is present only when running from the editor, so play-testing saves
        // into the globalized project folder instead of beside the editor's own executable.
        if (OS.HasFeature("editor"))
            dir = ProjectSettings.GlobalizePath("res://");
        else
            dir = Path.GetDirectoryName(OS.GetExecutablePath())!;
        return Path.Combine(dir, SaveFileName);
    }

    /// <summary>Save the current game state.</summary>
    public static bool Save(PlayerData player, Vector2I chunkCoord, Vector2I localTile, Vector2I facing)
    {
        try
        {
            // Facing is stored as a word and play time as plain seconds; Load reverses both.
            var saveData = new SaveData
            {
                MapX = chunkCoord.X,
                MapY = chunkCoord.Y,
                TileX = localTile.X,
                TileY = localTile.Y,
                Facing = FacingToString(facing),
                PlayTimeSeconds = player.PlayTime.TotalSeconds,
                Player = player
            };

            string json = JsonSerializer.Serialize(saveData, JsonOpts);
            string path = GetSavePath();
            // Any existing save is overwritten. An exception here, such as an unwritable folder,
            // is caught below and reported as false.
            File.WriteAllText(path, json);
            GD.Print($"SaveManager: Saved to {path} ({json.Length} bytes)");
            return true;
        }
        catch (Exception ex)
        {
            GD.PrintErr($"SaveManager.Save failed: {ex.Message}");
            return false;
        }
    }

    /// <summary>Load game state. Returns null if no save file exists.</summary>
    public static SaveData? Load()
    {
        string path = GetSavePath();
        // A missing file is a normal case, so it is logged with Print rather than PrintErr and
        // yields null.
        if (!File.Exists(path))
        {
            GD.Print("SaveManager: No save file found");
            return null;
        }

        try
        {
            string json = File.ReadAllText(path);
            var data = JsonSerializer.Deserialize<SaveData>(json, JsonOpts);
            // Data that parses but has no Player is still returned, without PlayTime or move ids
            // being rebuilt.
            if (data?.Player != null)
            {
                // Reconstruct PlayTime from seconds
                data.Player.PlayTime = TimeSpan.FromSeconds(data.PlayTimeSeconds);
                // Re-link move IDs to current database (in case moves.json changed)
                ResolveMoveIds(data.Player);
                GD.Print($"SaveManager: Loaded save — {data.Player.PlayerName}, " +
                    $"map ({data.MapX},{data.MapY}), tile ({data.TileX},{data.TileY})");
            }
            return data;
        }
        catch (Exception ex)
        {
            GD.PrintErr($"SaveManager.Load failed: {ex.Message}");
            return null;
        }
    }

    /// <summary>Refresh numeric move IDs by move name from the current moves database.</summary>
    private static void ResolveMoveIds(PlayerData player)
    {
        // Only slots whose move name is still found in the database get a new NumericMoveId; the
        // rest keep their saved value.
        void ResolveForDaldedor(DaldedorInstance? pkmn)
        {
            if (pkmn?.Moves == null) return;
            foreach (var slot in pkmn.Moves)
            {
                if (slot == null) continue;
                var move = DataManager.Instance!.GetMove(slot.MoveName);
                if (move != null)
                    slot.NumericMoveId = move.NumericId;
            }
        }

        // Without a loaded DataManager, every saved id is left as it was.
        if (DataManager.Instance == null) return;
        foreach (var pkmn in player.Party)
            ResolveForDaldedor(pkmn);

        if (player.Box != null)
        {
            // Every box slot is visited by index, and empty slots are skipped.
            for (int b = 0; b < BoxStorage.BoxCount; b++)
            {
                for (int s = 0; s < BoxStorage.SlotsPerBox; s++)
                {
                    var pkmn = player.Box.Get(b, s);
                    if (pkmn != null)
                        ResolveForDaldedor(pkmn);
                }
            }
        }
    }

    /// <summary>Check if a save file exists.</summary>
    public static bool HasSave() => File.Exists(GetSavePath());

    /// <summary>Convert Facing vector to string.</summary>
    private static string FacingToString(Vector2I dir)
    {
        if (dir == Vector2I.Up) return "Up";
        if (dir == Vector2I.Left) return "Left";
        if (dir == Vector2I.Right) return "Right";
        // Down, and any vector that is not one of the other three directions, is stored as "Down".
        return "Down";
    }

    /// <summary>Convert string to Facing vector.</summary>
    public static Vector2I StringToFacing(string dir)
    {
        // Matching is case-sensitive, so unknown or differently cased strings fall back to Down,
        // the same default FacingToString uses.
        return dir switch
        {
            "Up" => Vector2I.Up,
            "Left" => Vector2I.Left,
            "Right" => Vector2I.Right,
            _ => Vector2I.Down,
        };
    }
}
