namespace TorvaNo.Battle;

using System.Collections.Generic;
using System.Text.Json;
using Godot;

/// <summary>
/// Battle text looked up by key from res://data/text.json (a flat key → text object), read once
/// on first use. A key that is not in the file comes back as the key itself.
/// </summary>
public static class GameText
{
    private const string TextFile = "res://data/text.json";
    private static Dictionary<string, string> _texts;

    public static string Get(string key)
    {
        if (_texts == null)
        {
            using var f = FileAccess.Open(TextFile, FileAccess.ModeFlags.Read);
            _texts = f != null ? JsonSerializer.Deserialize<Dictionary<string, string>>(f.GetAsText()) : new();
            if (f == null) GD.PrintErr($"GameText: Failed to open {TextFile}");
        }
        return _texts.TryGetValue(key, out var text) ? text : key;
    }
}

/// <summary>The same text table under the short name the ability handlers use.</summary>
public static class L10N
{
    public static string Get(string key) => GameText.Get(key);

    /// <summary>Text used as an id (volatile keys), taken as it stands in the table.</summary>
    public static string GetRaw(string key) => GameText.Get(key);
}
