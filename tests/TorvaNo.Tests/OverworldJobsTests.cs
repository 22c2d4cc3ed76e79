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
    public readonly SceneTree Tree;
    public readonly OverworldScene Scene;
    /// <summary>The tree's main-loop context (its frames run the game's awaits) and the test runner's.</summary>
    private readonly System.Threading.SynchronizationContext _loop, _runner;

    public World(Action<PlayerData> newGame = null, bool keepSave = false)
    {
        _runner = System.Threading.SynchronizationContext.Current;
        Tree = new SceneTree();
        _loop = System.Threading.SynchronizationContext.Current;
        FileSystem.ResourceDir = GameData.GameDir;
        if (!keepSave) File.Delete(SavePath);
        Scene = new OverworldScene { Name = "OverworldScene" };
        Run(() =>
        {
            Tree.Root.AddChild(new UIManager { Name = "UIManager" });
            Tree.Root.AddChild(Scene);
            Assert.True(Tree.QuitRequested && Tree.ExitCode == 1);
            typeof(OverworldScene).GetMethod("StartGame", BindingFlags.NonPublic | BindingFlags.Instance)!.Invoke(Scene, null);
            newGame?.Invoke(OverworldScene.Player);
        });
        Step(2);
    }

    public static readonly string SavePath = Path.Combine(Path.GetDirectoryName(OS.GetExecutablePath())!, "save.json");

    /// <summary>Runs game code on the main loop's context, then gives the thread back to the test runner.</summary>
    public void Run(Action action)
    {
        System.Threading.SynchronizationContext.SetSynchronizationContext(_loop);
        try { action(); }
        finally { System.Threading.SynchronizationContext.SetSynchronizationContext(_runner); }
    }

    public T Get<T>(string field) => (T)typeof(OverworldScene).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(Scene);
    public PlayerController Player => Get<PlayerController>("_player");

    public void Step(int frames = 1) => Run(() => { for (int i = 0; i < frames; i++) Tree.Iteration(1.0 / 60.0); });

    public void Key(Key key, int hold = 1)
    {
        Input.ParseInputEvent(new InputEventKey { Keycode = key, PhysicalKeycode = key, Pressed = true });
        Step(hold);
        Input.ParseInputEvent(new InputEventKey { Keycode = key, PhysicalKeycode = key, Pressed = false });
        Step();
    }

    public UIScreen Screen => UIManager.Instance.CurrentScreen;

    /// <summary>Puts the player on a tile of a map the way a warp does, facing the given way.</summary>
    public void Teleport(int mapX, int mapY, int x, int y, Vector2I facing)
    {
        var map = new Vector2I(mapX, mapY);
        var world = Get<WorldManager>("_worldManager");
        Run(() =>
        {
            if (mapX < -30) world.WarpToInterior(map); else world.ReturnToOverworld(map);
            Player.WarpTo(map, new Vector2I(x, y));
            Player.SetFacing(facing);
        });
        Step(30);
        Run(UIManager.Instance.PopAllScreens);
        Step(2);
    }

    public void Press(Key key) { Key(key); Step(12); }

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
    private static PlayerData P => OverworldScene.Player;
    private static void GiveStarter(PlayerData p) { p.Party.Add(DaldedorFactory.Create(4, 12, new[] { "Scratch", "Ember", "Cut" })); p.EventFlags.Add("story_got_starter"); }

    [Fact]
    public void Walk_ScriptTriggerThenDoorIntoTheLabAndBack()
    {
        var w = new World();
        Assert.Equal((new Vector2I(3, 1), new Vector2I(10, 15)), (w.Player.ChunkCoord, w.Player.LocalTile));

        Assert.Equal(1, w.Walk(Key.Up, 1));
        Assert.Contains("Prof. Oak is waiting in his lab", w.Text());
        w.Talk();
        Assert.Contains("seen_pallet_intro", P.EventFlags);

        w.Walk(Key.Up, 2);
        w.Step(60);
        Assert.Equal((new Vector2I(-48, -14), new Vector2I(5, 8)), (w.Player.ChunkCoord, w.Player.LocalTile));
        Assert.Contains("Oak's Lab", w.Text());

        w.Talk();
        w.Walk(Key.Down, 2);
        w.Step(60);
        Assert.Equal((new Vector2I(3, 1), new Vector2I(10, 13)), (w.Player.ChunkCoord, w.Player.LocalTile));
    }

    [Fact]
    public void Starter_OakGivesOneTheFollowerAppearsAndTheObjectiveMovesOn()
    {
        var w = new World();
        w.Teleport(-48, -14, 5, 4, Vector2I.Up);
        Assert.Contains("Get a Daldedor from Prof. Oak", w.Text());

        w.Press(Key.Z);
        w.Talk();
        Assert.IsType<StarterSelectionScreen>(w.Screen);
        w.Press(Key.Z);
        w.Talk(); w.Step(30); w.Talk();

        Assert.Single(P.Party);
        Assert.Contains("story_got_starter", P.EventFlags);
        Assert.NotNull(w.Player.Follower);
        Assert.Contains("Visit the Viridian Mart", w.Text());
    }

    [Fact]
    public void Npcs_GiftItemHealerAndConditionalDialogue()
    {
        var w = new World(GiveStarter);
        w.Teleport(3, 1, 20, 21, Vector2I.Up);
        w.Press(Key.Z);
        Assert.Contains("Take these berries", w.Text());
        w.Talk();
        Assert.Equal(2, P.Bag.GetItemCount(ItemCategory.Berries, "oran_berry"));

        w.Teleport(3, 1, 30, 23, Vector2I.Up);
        w.Press(Key.Z);
        Assert.Contains("Try fishing with a rod", w.Text());
        w.Talk();

        P.Party[0].CurrentHp = 1;
        w.Teleport(-48, -14, 8, 4, Vector2I.Up);
        w.Press(Key.Z);
        w.Talk(); w.Step(60); w.Talk();
        Assert.Equal(P.Party[0].MaxHp, P.Party[0].CurrentHp);
    }

    [Fact]
    public void StartMenu_OpensEachScreen()
    {
        var w = new World(GiveStarter);
        var opened = new System.Collections.Generic.List<string>();
        for (int item = 0; item < 7; item++)
        {
            w.Press(Key.Escape);
            Assert.IsType<StartMenuScreen>(w.Screen);
            for (int i = 0; i < item; i++) w.Press(Key.Down);
            w.Press(Key.Z);
            opened.Add(w.Screen?.GetType().Name);
            w.Run(UIManager.Instance.PopAllScreens);
            w.Step(20);
        }
        Assert.Equal(new[] { "PokedexScreen", "PartyScreen", "BagScreen", "QuestJournalScreen", "TrainerCardScreen", "SaveScreen", "OptionsScreen" }, opened);
    }

    [Fact]
    public void Save_ThenAStartLoadsTheSameGame()
    {
        var w = new World(GiveStarter);
        w.Teleport(3, 0, 20, 30, Vector2I.Left);
        P.Money = 1234;
        Assert.True(SaveManager.Save(P, w.Player.ChunkCoord, w.Player.LocalTile, w.Player.Facing));

        var again = new World(keepSave: true);
        Assert.Equal((new Vector2I(3, 0), new Vector2I(20, 30), Vector2I.Left), (again.Player.ChunkCoord, again.Player.LocalTile, again.Player.Facing));
        Assert.Equal(1234, P.Money);
        Assert.Equal("Charmander", P.Party[0].SpeciesName);
        File.Delete(World.SavePath);
    }
}
