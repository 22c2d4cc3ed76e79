/*
 * Reads and edits event flags and badge arrays on the current overworld player. Every query
 * returns false or 0, and every change does nothing, when no player exists.
 */
using Godot;
using TorvaNo.Overworld;

namespace TorvaNo.Systems;

/// <summary>
/// Tracks event flags and badges.
/// </summary>
public static class EventSystem
{
    public static bool HasFlag(string flag)
    {
        return OverworldScene.Player?.EventFlags.Contains(flag) ?? false;
    }

    public static void SetFlag(string flag)
    {
        OverworldScene.Player?.EventFlags.Add(flag);
    }

    public static void ClearFlag(string flag)
    {
        OverworldScene.Player?.EventFlags.Remove(flag);
    }

    /// <summary>
    /// An index beyond the array length returns false. Passing johto as false checks the Kanto
    /// array instead.
    /// </summary>
    public static bool HasBadge(int index, bool johto = true)
    {
        if (!johto)
            return OverworldScene.Player?.KantoBadges.Length > index && OverworldScene.Player.KantoBadges[index];
        return OverworldScene.Player?.JohtoBadges.Length > index && OverworldScene.Player.JohtoBadges[index];
    }

    public static int TotalBadges => OverworldScene.Player?.TotalBadgeCount ?? 0;
}
