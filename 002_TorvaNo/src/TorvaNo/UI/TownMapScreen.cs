using Godot;
using TorvaNo.Overworld;
using TorvaNo.Data;

namespace TorvaNo.UI;

/// <summary>
/// Town Map screen — opens the FlyMapScreen in town-map mode with all of the
/// player's fly destinations, skipping the HM check.
/// </summary>
public static class TownMapScreen
{
    /// <summary>
    /// Does nothing when there is no player, since destinations come from the player.
    /// </summary>
    public static void Open()
    {
        var player = OverworldScene.Player;
        if (player == null) return;
        
        var allDestinations = player.GetFlyDestinations();
        
        // Open town map with the same screen, using player's current position for map selection
        var currentChunkCoord = OverworldScene.CurrentChunkCoord;
        // View-only: the map opens without the fly move and flies nowhere.
        var townMap = new FlyMapScreen(allDestinations, currentChunkCoord, viewOnly: true);
        UIManager.Instance.PushScreen(townMap);
    }
}
