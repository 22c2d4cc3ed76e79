/*
 * Plays the game headlessly from the overworld. World builds a scene tree holding a frame-driving
 * node, the UI manager and an overworld scene whose _Ready skips the launch-token check. It then
 * sends key events and steps frames. Each test starts a World, which can first write a prepared
 * save so the scene loads from save.json, then teleports the player, presses keys and checks
 * player data, the current screen or the visible label text. The constructor clears static
 * leftovers from the previous game through reflection. The shared collection keeps these tests
 * apart from the data tests.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Godot;
using TorvaNo.Data;
using TorvaNo.Overworld;
using TorvaNo.Systems;
using TorvaNo.UI;
using Xunit;

namespace TorvaNo.Tests;

/// <summary>
/// The game as the host starts it (autoloads, then the overworld scene on a fresh scene tree), behind the
/// launch-token check: the scene runs what _Ready runs once the token has passed. Keys go in as input
/// events, frames step the loop.
/// </summary>
public sealed class World
{
    public readonly SceneTree Tree = new();
    public readonly OverworldScene Scene = new StartedScene { Name = "OverworldScene" };
    private readonly Driver _driver = new();

    /// <summary>
    /// newGame edits a fresh PlayerData before it is saved. keepSave lets a second World load what
    /// an earlier one saved.
    /// </summary>
    public World(Action<PlayerData> newGame = null, bool keepSave = false)
    {
        FileSystem.ResourceDir = GameData.GameDir;
        // File.Delete does nothing when the file is absent. Without a save the scene starts a
        // plain new game, and the walk test expects it at chunk (3,1), tile (10,15), the same spot
        // the prepared save uses below.
        if (!keepSave) File.Delete(SavePath);
        // One game a process: the last test's story manager and follower must not be the ones found.
        typeof(StoryManager).GetProperty(nameof(StoryManager.Instance))!.SetValue(null, null);
        typeof(OverworldScene).GetField("_activeFollower", BindingFlags.NonPublic | BindingFlags.Static)!.SetValue(null, null);
        if (newGame != null)
        {
            // A prepared game starts the way a saved one does: from save.json at the new-game spot.
            GameData.Load();
            var player = PlayerData.CreateNewGame("GOLD");
            newGame(player);
            // Arguments are chunk, local tile, then facing.
            SaveManager.Save(player, new Vector2I(3, 1), new Vector2I(10, 15), Vector2I.Down);
        }
        Tree.Root.AddChild(_driver);
        Tree.Root.AddChild(new UIManager { Name = "UIManager" });
        // Adding the scene inside Run makes its _Ready, and so StartGame, run during a frame's
        // _Process. Any exception is rethrown to the test.
        Run(() => Tree.Root.AddChild(Scene));
        Step(2);
    }

    /// <summary>_Ready past the launch-token check: it sets the scene instance and runs StartGame.</summary>
    private sealed partial class StartedScene : OverworldScene
    {
        /// <summary>
        /// base._Ready is not called, so these two reflective steps are all that runs.
        /// </summary>
        public override void _Ready()
        {
            typeof(OverworldScene).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static)!.SetValue(null, this);
            typeof(OverworldScene).GetMethod("StartGame", BindingFlags.NonPublic | BindingFlags.Instance)!.Invoke(this, null);
        }
    }

    /// <summary>
    /// The tests check and delete this file to control whether a World starts from a save.
    /// </summary>
    public static readonly string SavePath = Path.Combine(Path.GetDirectoryName(OS.GetExecutablePath())!, "save.json");

    /// <summary>Runs game code inside a frame, where the main loop's context takes the game's awaits.</summary>
    public void Run(Action action)
    {
        Exception failure = null;
        // The action waits in Pending until the driver's next _Process. An exception is caught
        // there and rethrown by Run after the frame, wrapped in TargetInvocationException.
        _driver.Pending = () => { try { action(); } catch (Exception e) { failure = e; } };
        Step();
        if (failure != null) throw new TargetInvocationException(failure);
    }

    private sealed partial class Driver : Node
    {
        public Action Pending;
        /// <summary>
        /// Pending is taken and cleared before invoking, so each queued action runs exactly once.
        /// </summary>
        public override void _Process(double delta) { var action = Pending; Pending = null; action?.Invoke(); }
    }

    /// <summary>
    /// Reads a private OverworldScene instance field by name. A misspelled name makes GetField
    /// return null, and the dereference throws.
    /// </summary>
    public T Get<T>(string field) => (T)typeof(OverworldScene).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(Scene);
    public PlayerController Player => Get<PlayerController>("_player");

    /// <summary>
    /// One iteration is one 60 Hz frame.
    /// </summary>
    public void Step(int frames = 1) { for (int i = 0; i < frames; i++) Tree.Iteration(1.0 / 60.0); }

    /// <summary>
    /// Press, hold for the given number of frames, release, then one more frame so the release is
    /// processed.
    /// </summary>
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
            // Map x below -30 means an interior here: the tests use -48, -50 and -52 for buildings
            // and 3 for outdoor chunks.
            if (mapX < -30) world.WarpToInterior(map); else world.ReturnToOverworld(map);
            Player.WarpTo(map, new Vector2I(x, y));
            Player.SetFacing(facing);
        });
        // 30 frames let the warp settle, then any screens it opened are popped so the test starts
        // with none.
        Step(30);
        Run(UIManager.Instance.PopAllScreens);
        Step(2);
    }

    public void Press(Key key) { Key(key); Step(12); }

    /// <summary>Opens the bag from the start menu on the named pocket.</summary>
    public void OpenBag(string pocket)
    {
        Run(UIManager.Instance.PopAllScreens);
        Step(20);
        // Escape opens the start menu, and two Downs reach its third entry, which the start-menu
        // test shows is the bag. Right then cycles pockets, at most six times, until the pocket
        // name is visible.
        Press(Godot.Key.Escape); Press(Godot.Key.Down); Press(Godot.Key.Down); Press(Godot.Key.Z);
        for (int i = 0; i < 6 && !Text().Contains(pocket); i++) Press(Godot.Key.Right);
    }

    /// <summary>Holds a direction key until the player has arrived on that many tiles (or gave up).</summary>
    public int Walk(Key key, int tiles, bool run = false)
    {
        int arrived = 0;
        Action<Vector2I, Vector2I> count = (_, _) => arrived++;
        Player.TileArrived += count;
        if (run) Input.ParseInputEvent(new InputEventKey { Keycode = Godot.Key.Shift, PhysicalKeycode = Godot.Key.Shift, Pressed = true });
        Input.ParseInputEvent(new InputEventKey { Keycode = key, PhysicalKeycode = key, Pressed = true });
        // A step still in progress counts as arrived, so the key is released once the last step
        // has begun. The cap is 40 frames per tile plus 20, so 60 frames for one tile. A blocked
        // walk returns 0, which the wall tests assert.
        for (int f = 0; f < 40 * tiles + 20 && arrived + (Player.IsMoving ? 1 : 0) < tiles; f++) Step();
        Input.ParseInputEvent(new InputEventKey { Keycode = key, PhysicalKeycode = key, Pressed = false });
        if (run) Input.ParseInputEvent(new InputEventKey { Keycode = Godot.Key.Shift, PhysicalKeycode = Godot.Key.Shift, Pressed = false });
        // Waits up to 40 frames for the last step to finish before the handler is detached.
        for (int f = 0; f < 40 && Player.IsMoving; f++) Step();
        Player.TileArrived -= count;
        Step(2);
        return arrived;
    }

    /// <summary>Presses interact on each dialog box that comes up, until none has for a while.</summary>
    public void Talk(int n = 30)
    {
        // Presses Z on each dialog box. Three checks in a row with no dialog, 10 frames apart, end
        // the loop, and n caps the total checks.
        for (int i = 0, idle = 0; i < n && idle < 3; i++)
            if (Screen is DialogBox) { idle = 0; Key(Godot.Key.Z); } else { idle++; Step(10); }
    }

    /// <summary>The visible text of the tree, as the host prints it.</summary>
    public string Text()
    {
        var sb = new System.Text.StringBuilder();
        void Walk(Node node)
        {
            // A hidden CanvasItem prunes its whole subtree, so text in closed panels is not
            // reported.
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
    /// <summary>
    /// Static player data of the running scene, which is whichever World started last.
    /// </summary>
    private static PlayerData P => OverworldScene.Player;
    /// <summary>
    /// A level 12 species 4 that knows Cut, with the starter flag set so Oak's intro counts as
    /// done.
    /// </summary>
    private static void GiveStarter(PlayerData p) { p.Party.Add(DaldedorFactory.Create(4, 12, new[] { "Scratch", "Ember", "Cut" })); p.EventFlags.Add("story_got_starter"); }

    [Fact]
    public void Walk_ScriptTriggerThenDoorIntoTheLabAndBack()
    {
        var w = new World();
        Assert.Equal((new Vector2I(3, 1), new Vector2I(10, 15)), (w.Player.ChunkCoord, w.Player.LocalTile));

        // The first step north fires the town's script trigger before the player goes any further.
        Assert.Equal(1, w.Walk(Key.Up, 1));
        Assert.Contains("Prof. Oak is waiting in his lab", w.Text());
        w.Talk();
        Assert.Contains("seen_pallet_intro", P.EventFlags);

        w.Walk(Key.Up, 2);
        w.Step(60);
        // The lab door warps into interior chunk (-48,-14) at tile (5,8). Walking out returns to
        // (10,13) on the town chunk.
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
        w.Talk();

        Assert.Single(P.Party);
        Assert.Contains("story_got_starter", P.EventFlags);
        Assert.NotNull(w.Player.Follower);
        Assert.Contains("Visit the Viridian Mart", w.Text());

        // After 420 frames the objective HUD option is switched off and on. The HUD must be
        // visible again, with its alpha above 0.
        w.Step(420);
        P.Options.ShowObjectiveHud = false;
        w.Step(2);
        P.Options.ShowObjectiveHud = true;
        w.Step(2);
        Assert.True(w.Get<ObjectiveHud>("_objectiveHud").Modulate.A > 0);
    }

    [Fact]
    public void Npcs_GiftItemHealerAndConditionalDialogue()
    {
        var w = new World(GiveStarter);
        w.Teleport(3, 1, 20, 21, Vector2I.Up);
        w.Press(Key.Z);
        Assert.Contains("Take these berries", w.Text());
        w.Talk();
        // The gift NPC gives two Oran Berries.
        Assert.Equal(2, P.Bag.GetItemCount(ItemCategory.Berries, "oran_berry"));

        w.Teleport(3, 1, 30, 23, Vector2I.Up);
        w.Press(Key.Z);
        Assert.Contains("Try fishing with a rod", w.Text());
        w.Talk();

        P.Party[0].CurrentHp = 1;
        w.Teleport(-48, -14, 8, 4, Vector2I.Up);
        w.Press(Key.Z);
        w.Talk();
        // Talking to the lab healer at (8,4) restores full HP from 1.
        Assert.Equal(P.Party[0].MaxHp, P.Party[0].CurrentHp);

        // A script's refresh_npcs brings in an NPC whose spawn condition has come true.
        var npcs = w.Get<NpcManager>("_npcManager");
        var lab = npcs.GetMapData(new Vector2I(-48, -14));
        // Replaces the lab's NPC list with a copy that adds Visitor, gated on flag visitor_came.
        // The flag is set next, so the refresh should spawn it.
        npcs.SetMapData(new Vector2I(-48, -14), new MapNpcData { Dialog = lab.Dialog,
            Npcs = lab.Npcs.Append(new NpcDefinition { Name = "Visitor", TileX = 3, TileY = 6, SpawnCondition = "flag:visitor_came" }).ToArray() });
        P.EventFlags.Add("visitor_came");
        var handler = new OverworldScriptActionHandler(w.Player, npcs, w.Get<StoryManager>("_storyManager"),
            w.Get<WorldManager>("_worldManager"), w.Get<Camera2D>("_camera"), w.Get<ColorRect>("_fadeRect"));
        var refresh = new DialogueScript { Id = "refresh", Steps = { new ScriptStep { Id = "s1", Type = "action", Action = "refresh_npcs" } } };
        // The runner's result is discarded. Two frames are stepped so the refresh takes effect
        // before the check.
        w.Run(() => _ = new DialogueScriptRunner().Run(refresh, null, handler, w.Tree));
        w.Step(2);
        Assert.Contains(npcs.ActiveNpcs, n => n.Definition.Name == "Visitor");
    }

    [Fact]
    public void StartMenu_OpensEachScreen()
    {
        var w = new World(GiveStarter);
        var opened = new System.Collections.Generic.List<string>();
        // Menu index i is reached with i Downs. After each screen is opened, everything is popped
        // and 20 frames pass so the next Escape opens a fresh start menu.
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

        P.MarkCaught(4);
        // Escape, Z opens the Pokédex. Two Downs and Z open the entry marked caught just above,
        // dex 4.
        w.Press(Key.Escape); w.Press(Key.Z); w.Press(Key.Down); w.Press(Key.Down); w.Press(Key.Z);
        Assert.IsType<PokedexDetailScreen>(w.Screen);
        Assert.Contains("Charmander", w.Text());
    }

    [Fact]
    public void Start_TheContentPackBesideTheExecutableIsMountedAndWithoutItTheGameQuits()
    {
        string pack = Path.Combine(Path.GetDirectoryName(OS.GetExecutablePath())!, "content.pck");
        // With no content.pck beside the executable, adding the loader must request quit with exit
        // code 1.
        File.Delete(pack);
        var tree = new SceneTree();
        tree.Root.AddChild(new ContentPackLoader());
        Assert.Equal((true, 1), (tree.QuitRequested, tree.ExitCode));

        using (var zip = System.IO.Compression.ZipFile.Open(pack, System.IO.Compression.ZipArchiveMode.Create))
        using (var entry = new StreamWriter(zip.CreateEntry("data/pack_probe.txt").Open())) entry.Write("packed");
        tree = new SceneTree();
        tree.Root.AddChild(new ContentPackLoader());
        Assert.False(tree.QuitRequested);
        using (var file = Godot.FileAccess.Open("res://data/pack_probe.txt", Godot.FileAccess.ModeFlags.Read))
            Assert.Equal("packed", file.GetAsText());
        // Deleted so later starts in this process do not mount it.
        File.Delete(pack);
    }

    [Fact]
    public void Save_ThenAStartLoadsTheSameGame()
    {
        var w = new World(GiveStarter);
        w.Teleport(3, 0, 20, 30, Vector2I.Left);
        P.Money = 1234;
        Assert.True(SaveManager.Save(P, w.Player.ChunkCoord, w.Player.LocalTile, w.Player.Facing));

        // Without newGame and with keepSave, this World loads save.json from disk. P now refers to
        // the loaded game.
        var again = new World(keepSave: true);
        Assert.Equal((new Vector2I(3, 0), new Vector2I(20, 30), Vector2I.Left), (again.Player.ChunkCoord, again.Player.LocalTile, again.Player.Facing));
        Assert.Equal(1234, P.Money);
        Assert.Equal("Charmander", P.Party[0].SpeciesName);
        File.Delete(World.SavePath);
    }

    [Fact]
    public void TrainerSight_BattleWonThenLevelUpEvolutionAndMoveLearning()
    {
        var w = new World(p =>
        {
            var mon = DaldedorFactory.Create(4, 15, new[] { "Scratch", "Ember", "Cut", "Growl" });
            // One exp short of level 16, so any win levels it up and triggers evolution. All four
            // move slots are filled, and the test expects the move-learn screen after the
            // level-up.
            mon.CurrentExp = mon.ExpToNextLevel - 1;
            p.Party.Add(mon);
        });
        w.Teleport(3, 0, 21, 11, Vector2I.Right);
        // From (21,11) one step right puts the player at (22,11), in sight of the trainer at
        // (22,8), whose defeat key is "3,0_22_8" in the form chunk x,chunk y_tile x_tile y.
        w.Walk(Key.Right, 1);
        w.Step(120);
        Assert.Contains("My Pidgey is the best!", w.Text());
        w.Talk();
        w.Step(120);
        Assert.IsType<BattleScreen>(w.Screen);

        for (int i = 0; i < 80 && w.Screen is not MoveLearnScreen; i++) { w.Press(Key.Z); w.Step(20); }
        Assert.IsType<MoveLearnScreen>(w.Screen);
        Assert.Equal(("Charmeleon", 16), (P.Party[0].SpeciesName, P.Party[0].Level));
        Assert.Contains("3,0_22_8", P.DefeatedTrainers);
    }

    [Fact]
    public void WildEncounters_GrassBattleEndsInACatch()
    {
        var w = new World(p =>
        {
            GiveStarter(p);
            p.Bag.AddItem(ItemCategory.Pokeballs, "poke_ball", 5);
        });
        w.Teleport(3, 0, 12, 16, Vector2I.Up);
        // Paces up and down one tile at a time, up to 60 times, until the grass starts a wild
        // battle.
        for (int i = 0; i < 60 && w.Screen is not BattleScreen; i++) { w.Walk(i % 2 == 0 ? Key.Up : Key.Down, 1); w.Step(60); }
        Assert.IsType<BattleScreen>(w.Screen);
        Assert.Contains("Pidgey", w.Text());
        // Set after the battle has started, so the ball thrown below catches. Dex 16 is the
        // species checked afterwards.
        DebugSettings.Instance.CatchRateMultiplier = 255;
        w.Step(120);
        w.Press(Key.Right); w.Press(Key.Z); w.Press(Key.Down); w.Press(Key.Z);
        for (int i = 0; i < 20 && w.Screen != null; i++) { w.Press(Key.Z); w.Step(20); }
        Assert.Equal("Pidgey", P.Party.Last().SpeciesName);
        Assert.True(P.HasCaught(16));
    }

    [Fact]
    public void RegisteredItem_BicycleAndOldRodUsedFromTheBagGoOnY()
    {
        var w = new World(GiveStarter);
        // F1 is the debug restock key, which the overlays test checks for its 50 Potions.
        w.Press(Key.F1);
        w.OpenBag("KEY ITEMS");
        w.Press(Key.Z);
        Assert.Contains("Bicycle registered to Y.", w.Text());
        w.Teleport(3, -1, 31, 26, Vector2I.Left);
        w.Press(Key.Y);
        Assert.True(w.Player.IsBiking);
        w.Press(Key.Y);
        Assert.False(w.Player.IsBiking);
        // Interior (-50,-30): Y must not mount the bicycle.
        w.Teleport(-50, -30, 5, 6, Vector2I.Up);
        w.Press(Key.Y);
        Assert.False(w.Player.IsBiking);

        // The second key item is now registered. Facing west at (31,26) is refused, while facing
        // east, the water the Surf test crosses, starts a fishing encounter.
        w.OpenBag("KEY ITEMS");
        w.Press(Key.Down);
        w.Press(Key.Z);
        w.Teleport(3, -1, 31, 26, Vector2I.Left);
        w.Press(Key.Y);
        Assert.Contains("Can't use that here.", w.Text());
        w.Talk();
        w.Run(() => w.Player.SetFacing(Vector2I.Right));
        w.Press(Key.Y);
        w.Talk();
        w.Step(200);
        w.Talk();
        w.Step(120);
        Assert.IsType<BattleScreen>(w.Screen);
        Assert.Contains("Magikarp", w.Text());
    }

    [Fact]
    public void Poison_FaintsThePartyThenBlackoutWarpsToTheCenterForHalfTheMoney()
    {
        // One HP and poison: walking four tiles faints the only party member. The blackout then
        // halves 1000 to 500, heals the party and warps to the last recorded center.
        var w = new World(p => { GiveStarter(p); p.Party[0].CurrentHp = 1; p.Party[0].Status = StatusCondition.Poison; p.Money = 1000; });
        w.Teleport(3, 1, 20, 25, Vector2I.Down);
        w.Walk(Key.Down, 4);
        w.Talk();
        w.Step(120);
        w.Talk();
        w.Step(120);
        Assert.Equal(500, P.Money);
        Assert.Equal(P.Party[0].MaxHp, P.Party[0].CurrentHp);
        Assert.Equal(new Vector2I(P.LastDaldedorCenter.MapX, P.LastDaldedorCenter.MapY), w.Player.ChunkCoord);
    }

    [Fact]
    public void Shop_BuysAPokeBallAndSellsIt()
    {
        var w = new World(p => { GiveStarter(p); p.Money = 3000; });
        w.Teleport(-50, -30, 5, 4, Vector2I.Up);
        w.Press(Key.Z);
        w.Talk();
        Assert.IsType<ShopScreen>(w.Screen);
        w.Press(Key.Z);
        w.Press(Key.Z);
        w.Press(Key.Z);
        // Buying one ball takes 3000 to 2800, so it costs 200.
        Assert.Equal(2800, P.Money);
        Assert.Equal(1, P.Bag.GetItemCount(ItemCategory.Pokeballs, "poke_ball"));
        Assert.Contains("Here you are! Thank you!", w.Text());

        // X leaves the buy list and Down selects selling. The pocket is then found by its label,
        // as in OpenBag.
        w.Press(Key.X);
        w.Press(Key.Down);
        w.Press(Key.Z);
        for (int i = 0; i < 6 && !w.Text().Contains("POKé BALLS"); i++) w.Press(Key.Right);
        w.Press(Key.Z);
        w.Press(Key.Z);
        Assert.Contains("Turned over the", w.Text());
        w.Press(Key.Z);
        // Selling returns 100, half the price paid.
        Assert.Equal(2900, P.Money);
        Assert.Equal(0, P.Bag.GetItemCount(ItemCategory.Pokeballs, "poke_ball"));
    }

    [Fact]
    public void Boat_SailsToViridianForTheFare()
    {
        var w = new World(p => { GiveStarter(p); p.Money = 500; });
        w.Teleport(3, 1, 24, 31, Vector2I.Up);
        w.Press(Key.Z);
        w.Talk();
        Assert.IsType<BoatScreen>(w.Screen);
        w.Press(Key.Z);
        w.Talk();
        w.Step(120);
        Assert.Equal((new Vector2I(3, -1), new Vector2I(26, 27)), (w.Player.ChunkCoord, w.Player.LocalTile));
        // The fare is 100, 500 to 400, and the boat lands at Viridian (3,-1), tile (26,27).
        Assert.Equal(400, P.Money);
    }

    [Fact]
    public void Fly_DebugKeyOpensTheMapAndFliesToAnotherTown()
    {
        var w = new World(GiveStarter);
        w.Teleport(3, -1, 20, 20, Vector2I.Down);
        // F5 opens the fly map on debug terms. The Down presses stop once "Pallet Town" is
        // visible, and Pallet's landing spot is (15,15).
        w.Press(Key.F5);
        Assert.IsType<FlyMapScreen>(w.Screen);
        for (int i = 0; i < 20 && !w.Text().Contains("Pallet Town"); i++) w.Press(Key.Down);
        w.Press(Key.Z);
        w.Step(400);
        Assert.Equal((new Vector2I(3, 1), new Vector2I(15, 15)), (w.Player.ChunkCoord, w.Player.LocalTile));
        Assert.Null(w.Screen);

        // The fly key with a Fly-knowing member offers the recorded spots only: Viridian (visited) flies,
        // Pallet Town (never recorded) stays locked.
        P.Party.Add(DaldedorFactory.Create(16, 20, new[] { "Fly" }));
        w.Press(Key.F);
        Assert.IsType<FlyMapScreen>(w.Screen);
        for (int i = 0; i < 20 && !w.Text().Contains("Viridian City"); i++) w.Press(Key.Up);
        w.Press(Key.Z);
        w.Step(400);
        Assert.Equal(new Vector2I(3, -1), w.Player.ChunkCoord);
        w.Press(Key.F);
        for (int i = 0; i < 20 && !w.Text().Contains("Pallet Town"); i++) w.Press(Key.Down);
        w.Press(Key.Z);
        w.Step(400);
        // Picking an unrecorded town neither flies nor closes the map.
        Assert.Equal(new Vector2I(3, -1), w.Player.ChunkCoord);
        Assert.IsType<FlyMapScreen>(w.Screen);
    }

    [Fact]
    public void NpcServices_GuideScriptMoveDeleterRelearnerTradeAndPc()
    {
        var w = new World(p =>
        {
            GiveStarter(p);
            p.Party.Add(DaldedorFactory.Create(16, 12, new[] { "Tackle" }));
            p.Bag.AddItem(ItemCategory.Items, "heart_scale");
        });
        int potions = P.Bag.GetItemCount(ItemCategory.Medicine, "potion");
        w.Teleport(3, 1, 13, 15, Vector2I.Right);
        w.Press(Key.Z);
        w.Talk();
        // The guide NPC at (13,15) gives one Potion.
        Assert.Equal(potions + 1, P.Bag.GetItemCount(ItemCategory.Medicine, "potion"));

        w.Teleport(-50, -30, 2, 4, Vector2I.Up);
        w.Press(Key.Z);
        w.Talk();
        Assert.IsType<MoveSelectScreen>(w.Screen);
        w.Press(Key.Z);
        w.Talk();
        // The deleter removes the first move chosen, Scratch, and keeps the order of the rest.
        Assert.Equal(new[] { "Ember", "Cut" }, P.Party[0].Moves.Where(m => m != null).Select(m => m.MoveName));

        w.Teleport(-50, -30, 8, 4, Vector2I.Up);
        w.Press(Key.Z);
        w.Talk();
        w.Press(Key.Z);
        w.Talk();
        Assert.Contains("Scratch", P.Party[0].Moves.Where(m => m != null).Select(m => m.MoveName));
        // The relearner restores Scratch and consumes the single Heart Scale.
        Assert.Equal(0, P.Bag.GetItemCount(ItemCategory.Items, "heart_scale"));

        w.Teleport(-50, -30, 2, 7, Vector2I.Up);
        w.Press(Key.Z);
        w.Talk();
        Assert.IsType<TradeSelectScreen>(w.Screen);
        // Down selects the second party member, the species 16, for the trade, which returns a
        // Magikarp.
        w.Press(Key.Down);
        w.Press(Key.Z);
        w.Talk();
        w.Step(200);
        Assert.Equal(new[] { "Charmander", "Magikarp" }, P.Party.Select(d => d.SpeciesName));

        w.Teleport(-48, -14, 2, 4, Vector2I.Up);
        w.Press(Key.Z);
        w.Talk();
        Assert.IsType<PCBoxScreen>(w.Screen);
        // Five Downs then Right reach the party member to deposit. The presses after that move it
        // into box 0, leaving only Charmander in the party.
        for (int i = 0; i < 5; i++) w.Press(Key.Down);
        w.Press(Key.Right);
        w.Press(Key.Z);
        w.Press(Key.Z);
        w.Press(Key.Up);
        w.Press(Key.Z);
        Assert.Equal(new[] { "Charmander" }, P.Party.Select(d => d.SpeciesName));
        Assert.Contains(Enumerable.Range(0, BoxStorage.SlotsPerBox), slot => P.Box.Get(0, slot)?.SpeciesName == "Magikarp");
    }

    [Fact]
    public void FieldMoves_CutItemBallsAndTheHiddenOne()
    {
        var w = new World(GiveStarter);
        w.Teleport(3, 0, 33, 30, Vector2I.Right);
        // A Cut tree blocks the tile to the east, so the first walk gets nowhere until Cut clears
        // it.
        Assert.Equal(0, w.Walk(Key.Right, 1));
        w.Press(Key.Z);
        w.Talk();
        Assert.True(w.Walk(Key.Right, 1) > 0);

        int potions = P.Bag.GetItemCount(ItemCategory.Medicine, "potion");
        w.Teleport(3, 0, 30, 9, Vector2I.Up);
        w.Press(Key.Z);
        Assert.Contains("Found Potion!", w.Text());
        w.Talk();
        Assert.Equal(potions + 1, P.Bag.GetItemCount(ItemCategory.Medicine, "potion"));

        w.Teleport(3, 0, 12, 29, Vector2I.Down);
        w.Press(Key.Z);
        w.Talk();
        // The hidden item, found facing south from (12,29), is a Rare Candy.
        Assert.Equal(1, P.Bag.GetItemCount(ItemCategory.Medicine, "rare_candy"));
    }

    [Fact]
    public void MenuScreens_BagPotionTmAndTownMapPartySummaryAndSave()
    {
        var w = new World(p =>
        {
            p.Party.Add(DaldedorFactory.Create(4, 12, new[] { "Scratch", "Ember" }));
            p.Party[0].CurrentHp = 5;
            p.Bag.AddItem(ItemCategory.TMs, "tm01");
            p.Bag.AddItem(ItemCategory.KeyItems, "town_map");
        });
        w.OpenBag("MEDICINE");
        w.Press(Key.Z); w.Press(Key.Z); w.Talk();
        // The Potion restores 20 HP, 5 to 25.
        Assert.Equal(25, P.Party[0].CurrentHp);
        Assert.Contains("Charmander had its HP restored by 20 points!", w.Text());

        w.OpenBag("TMs & HMs");
        w.Press(Key.Z); w.Press(Key.Z); w.Talk();
        Assert.Contains("Headbutt", P.Party[0].Moves.Where(m => m != null).Select(m => m.MoveName));
        Assert.Contains("Charmander learned Headbutt!", w.Text());

        w.OpenBag("KEY ITEMS");
        w.Press(Key.Z);
        Assert.Contains("TOWN MAP", w.Text());

        w.Run(UIManager.Instance.PopAllScreens);
        w.Step(20);
        // Escape, Down, Z opens the party, and two more Zs open the first member's summary.
        w.Press(Key.Escape); w.Press(Key.Down); w.Press(Key.Z); w.Press(Key.Z); w.Press(Key.Z);
        Assert.IsType<DaldedorSummaryScreen>(w.Screen);

        w.Run(UIManager.Instance.PopAllScreens);
        w.Step(20);
        w.Press(Key.Escape);
        // Five Downs reach the sixth entry, saving, as the start-menu test's order shows.
        for (int i = 0; i < 5; i++) w.Press(Key.Down);
        w.Press(Key.Z); w.Press(Key.Z); w.Talk();
        Assert.True(File.Exists(World.SavePath));
        File.Delete(World.SavePath);
    }

    [Fact]
    public void Walk_WallsRunningAcrossTheChunkBorderWithFollowerStoryEventAndLedges()
    {
        var w = new World(GiveStarter);
        w.Teleport(3, 1, 9, 12, Vector2I.Up);
        // A wall stands north of (9,12).
        Assert.Equal(0, w.Walk(Key.Up, 1));

        w.Teleport(3, 1, 22, 2, Vector2I.Up);
        // Running north four tiles from (22,2) crosses from chunk (3,1) into (3,0).
        w.Walk(Key.Up, 4, run: true);
        Assert.Equal(new Vector2I(3, 0), w.Player.ChunkCoord);
        // The follower trails 16 pixels behind, compared to one decimal place.
        Assert.Equal(16f, w.Player.Position.DistanceTo(w.Player.Follower.Position), 1);
        w.Step(60);
        Assert.Contains("Route 1 lies ahead.", w.Text());
        w.Talk();
        Assert.Contains("story_entered_route_1", P.EventFlags);

        w.Teleport(3, 0, 35, 23, Vector2I.Down);
        w.Walk(Key.Down, 1);
        // The ledge south of (35,23) hops the player to (35,25), and it cannot be climbed back up.
        Assert.Equal(new Vector2I(35, 25), w.Player.LocalTile);
        Assert.Equal(0, w.Walk(Key.Up, 1));
    }

    [Fact]
    public void GymPuzzle_IceSlidesThePlayerAcross()
    {
        var w = new World(GiveStarter);
        w.Teleport(-52, -30, 5, 8, Vector2I.Up);
        w.Walk(Key.Up, 2);
        w.Step(60);
        // Two requested steps north on ice end at (5,4), four tiles from the start.
        Assert.Equal(new Vector2I(5, 4), w.Player.LocalTile);
    }

    [Fact]
    public void Surf_NeedsTheBadgeThenCrossesWater()
    {
        var w = new World(p => { p.Party.Add(DaldedorFactory.Create(7, 20, new[] { "Surf" })); });
        w.Teleport(3, 1, 31, 26, Vector2I.Right);
        w.Press(Key.Z);
        w.Talk();
        // Surf is refused until the first Kanto badge is set.
        Assert.False(w.Player.IsSurfing);

        P.KantoBadges[0] = true;
        w.Press(Key.Z);
        w.Talk();
        Assert.True(w.Player.IsSurfing);
        Assert.True(w.Walk(Key.Right, 1) > 0);
        // The new tile is water in the current chunk.
        Assert.True(w.Get<WorldManager>("_worldManager").GetChunk(w.Player.ChunkCoord).IsWater(w.Player.LocalTile.X, w.Player.LocalTile.Y));
    }

    [Fact]
    public void Overlays_DayNightRouteRainAndMusicCriesThenDebugRestockKey()
    {
        var w = new World(GiveStarter);
        Assert.Equal(TimeSystem.OverlayColor, w.Get<ColorRect>("_dayNightOverlay").Color);
        var rain = w.Get<WeatherOverlay>("_weatherOverlay").GetChildren().OfType<ColorRect>().First();
        Assert.Equal(0f, rain.Color.A);
        w.Teleport(3, 0, 22, 30, Vector2I.Up);
        // Rain exists only as a zero-alpha rect until Route 1 turns it on.
        Assert.Equal(new Color(0.1f, 0.1f, 0.2f, 0.15f), rain.Color);

        var audio = w.Get<AudioManager>("_audioManager");
        // Reads AudioManager's private fields by name to check which music and cry streams are
        // loaded.
        object Field(string name) => typeof(AudioManager).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(audio);
        Assert.Equal("route_1", Field("_currentBgm"));
        Assert.NotNull(((AudioStreamPlayer)Field("_bgmPlayer")).Stream);
        w.Run(() => audio.PlayCry(4));
        Assert.NotNull(((AudioStreamPlayer)Field("_cryPlayer")).Stream);

        w.Press(Key.F1);
        Assert.Equal(50, P.Bag.GetItemCount(ItemCategory.Medicine, "potion"));
    }

    [Fact]
    public void TrainerTalk_StartsTheDoublesBattleWhereBothSlotsFight()
    {
        var w = new World(p => { GiveStarter(p); p.Party.Add(DaldedorFactory.Create(7, 12, new[] { "Tackle" })); });
        w.Teleport(3, 0, 26, 9, Vector2I.Up);
        w.Press(Key.Z);
        Assert.Contains("Two on two!", w.Text());
        w.Talk();
        w.Step(120);
        Assert.IsType<BattleScreen>(w.Screen);
        Assert.Contains("Pidgey", w.Text());

        var seen = new System.Text.StringBuilder();
        // Battle messages come and go, so the visible text is collected after every press and
        // searched once the battle ends.
        for (int i = 0; i < 60 && w.Screen is BattleScreen; i++) { w.Key(Key.Z); w.Step(40); seen.Append(w.Text()); }
        Assert.Contains("Squirtle used Tackle!", seen.ToString());
        // The trainer behind the double battle has defeat key "3,0_26_8", from chunk (3,0), tile
        // (26,8).
        Assert.Contains("3,0_26_8", P.DefeatedTrainers);
    }

    [Fact]
    public void TrainerRematch_AfterTheBadgeTheBeatenTrainerFightsWithHisRematchTeam()
    {
        var w = new World(p => { GiveStarter(p); p.DefeatedTrainers.Add("3,0_22_8"); });
        w.Teleport(3, 0, 22, 9, Vector2I.Up);
        w.Press(Key.Z);
        Assert.Contains("I lost...", w.Text());
        w.Talk();
        // A beaten trainer only talks until beat_gym_0 is set. After that he fights his rematch
        // team, shown by "Lv6".
        Assert.Null(w.Screen);

        P.EventFlags.Add("beat_gym_0");
        w.Press(Key.Z);
        w.Talk();
        w.Step(120);
        Assert.IsType<BattleScreen>(w.Screen);
        Assert.Contains("Lv6", w.Text());
    }

    [Fact]
    public void Strength_PushesTheBoulderAlong()
    {
        var w = new World(p => { p.Party.Add(DaldedorFactory.Create(4, 20, new[] { "Strength" })); p.KantoBadges[0] = true; });
        w.Teleport(3, 0, 37, 30, Vector2I.Right);
        var route = w.Get<WorldManager>("_worldManager").GetChunk(new Vector2I(3, 0));
        Assert.True(route.IsBoulder(38, 30));
        w.Press(Key.Z);
        w.Talk();
        w.Walk(Key.Right, 1);
        w.Step(30);
        Assert.False(route.IsBoulder(38, 30));
        // One push moves the boulder from (38,30) to (39,30).
        Assert.True(route.IsBoulder(39, 30));
    }

    [Fact]
    public void GymPuzzles_TeleportPadSpinTileAndSwitchAsWalked()
    {
        var w = new World(GiveStarter);
        w.Teleport(-48, -14, 2, 9, Vector2I.Left);
        w.Walk(Key.Left, 1);
        // The lab pad west of (2,9) sends the player to (9,8).
        Assert.Equal(new Vector2I(9, 8), w.Player.LocalTile);

        w.Teleport(-50, -30, 9, 8, Vector2I.Down);
        w.Walk(Key.Down, 1);
        w.Step(40);
        // The spin tile below (9,8) in the mart ends the player at (8,9).
        Assert.Equal(new Vector2I(8, 9), w.Player.LocalTile);

        w.Teleport(-52, -30, 8, 8, Vector2I.Right);
        w.Press(Key.Z);
        Assert.True(EventSystem.HasFlag("viridian_gym_switch"));
        var sfx = (AudioStreamPlayer[])typeof(AudioManager).GetField("_sfxPool", BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(AudioManager.Instance);
        Assert.Contains(sfx, player => player.Stream != null);
        // The gym switch sets its flag, plays a sound from the effects pool and opens tile (4,10).
        Assert.True(w.Get<WorldManager>("_worldManager").GetChunk(new Vector2I(-52, -30)).IsTileWalkable(4, 10));
    }
}
