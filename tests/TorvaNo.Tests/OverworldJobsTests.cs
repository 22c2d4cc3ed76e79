using System;
using System.IO;
using System.Reflection;
using Godot;
using TorvaNo.Data;
using TorvaNo.Overworld;
using TorvaNo.Systems;
using TorvaNo.UI;
using Xunit;

namespace TorvaNo.Tests;

/// <summary>
/// The game as the host starts it: autoloads and OverworldScene on a fresh scene tree. Without the
/// launcher's token the scene's _Ready refuses; the game then starts behind the check, through what
/// _Ready calls once the token passes. Keys go in as input events, frames step the loop.
/// </summary>
public sealed class World
{
    public readonly SceneTree Tree = new();
    public readonly OverworldScene Scene;

    public World(Action<PlayerData> newGame = null)
    {
        FileSystem.ResourceDir = GameData.GameDir;
        File.Delete(Path.Combine(Path.GetDirectoryName(OS.GetExecutablePath())!, "save.json"));
        Tree.Root.AddChild(new UIManager { Name = "UIManager" });
        Scene = new OverworldScene { Name = "OverworldScene" };
        Tree.Root.AddChild(Scene);
        Assert.True(Tree.QuitRequested && Tree.ExitCode == 1);
        typeof(OverworldScene).GetMethod("StartGame", BindingFlags.NonPublic | BindingFlags.Instance)!.Invoke(Scene, null);
        newGame?.Invoke(OverworldScene.Player);
        Step(2);
    }

    public T Get<T>(string field) => (T)typeof(OverworldScene).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(Scene);
    public PlayerController Player => Get<PlayerController>("_player");

    public void Step(int frames = 1) { for (int i = 0; i < frames; i++) Tree.Iteration(1.0 / 60.0); }

    public void Key(Key key, int hold = 1)
    {
        Input.ParseInputEvent(new InputEventKey { Keycode = key, PhysicalKeycode = key, Pressed = true });
        Step(hold);
        Input.ParseInputEvent(new InputEventKey { Keycode = key, PhysicalKeycode = key, Pressed = false });
        Step();
    }

    public UIScreen Screen => UIManager.Instance.CurrentScreen;

    /// <summary>Holds a direction key until the player has arrived on that many tiles (or gave up).</summary>
    public int Walk(Key key, int tiles, bool run = false)
    {
        int arrived = 0;
        Action<Vector2I, Vector2I> count = (_, _) => arrived++;
        Player.TileArrived += count;
        if (run) Input.ParseInputEvent(new InputEventKey { Keycode = Godot.Key.Shift, PhysicalKeycode = Godot.Key.Shift, Pressed = true });
        Input.ParseInputEvent(new InputEventKey { Keycode = key, PhysicalKeycode = key, Pressed = true });
        for (int f = 0; f < 40 * tiles + 20 && arrived < tiles; f++) Step();
        Input.ParseInputEvent(new InputEventKey { Keycode = key, PhysicalKeycode = key, Pressed = false });
        if (run) Input.ParseInputEvent(new InputEventKey { Keycode = Godot.Key.Shift, PhysicalKeycode = Godot.Key.Shift, Pressed = false });
        for (int f = 0; f < 40 && Player.IsMoving; f++) Step();
        Player.TileArrived -= count;
        Step(2);
        return arrived;
    }

    /// <summary>Presses interact until no dialog box is on top (at most n presses).</summary>
    public void Talk(int n = 12) { for (int i = 0; i < n && Screen is DialogBox; i++) Key(Godot.Key.Z, 1); Step(12); }

    /// <summary>The visible text of the tree, as the host prints it.</summary>
    public string Text()
    {
        var sb = new System.Text.StringBuilder();
        void Walk(Node node)
        {
            if (node is CanvasItem item && !item.Visible) return;
            if (node is Label label && !string.IsNullOrWhiteSpace(label.Text)) sb.AppendLine(label.Text);
            foreach (var child in node.GetChildren()) Walk(child);
        }
        Walk(Tree.Root);
        return sb.ToString();
    }
}

[Collection("GameData")]
public class OverworldJobsTests
{
    [Fact]
    public void Start_NewGameLoadsTheWorldAndWalks()
    {
        var w = new World();
        Assert.NotNull(OverworldScene.Player);
        Assert.Equal(new Vector2I(3, 1), w.Player.ChunkCoord);
        Assert.Equal(new Vector2I(10, 15), w.Player.LocalTile);
        var start = w.Player.LocalTile;
        w.Key(Key.Down, 40);
        Console.WriteLine($"after walk: {w.Player.ChunkCoord} {w.Player.LocalTile}");
        Assert.NotEqual(start, w.Player.LocalTile);
    }
}
