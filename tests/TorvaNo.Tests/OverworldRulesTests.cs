using System.Collections.Generic;
using System.IO;
using System.Linq;
using Godot;
using TorvaNo.Data;
using TorvaNo.Overworld;
using TorvaNo.Systems;
using TorvaNo.UI;
using Xunit;

namespace TorvaNo.Tests;

/// <summary>The rules the overworld jobs rest on, on the shipped maps and data.</summary>
[Collection("GameData")]
public class OverworldRulesTests
{
    private static PlayerData P => OverworldScene.Player;

    [Fact]
    public void Collision_WallsWaterAndLedgesOnlyFromAbove()
    {
        var w = new World();
        var route = w.Get<WorldManager>("_worldManager");
        w.Teleport(3, 0, 22, 30, Vector2I.Up);
        var chunk = route.GetChunk(new Vector2I(3, 0));
        Assert.False(chunk.IsTileWalkable(0, 10));
        Assert.True(chunk.IsTileWalkable(22, 10));
        Assert.True(chunk.IsLedge(35, 24, Vector2I.Down));
        Assert.False(chunk.IsLedge(35, 24, Vector2I.Up));
        Assert.True(chunk.IsAnyLedge(35, 24));
        Assert.True(chunk.IsGrass(12, 16));

        w.Teleport(3, 1, 20, 20, Vector2I.Up);
        var pallet = route.GetChunk(new Vector2I(3, 1));
        Assert.False(pallet.IsTileWalkable(33, 26));
        Assert.True(pallet.IsTileWalkable(33, 26, hasSurf: true));
    }

    [Fact]
    public void WarpConditions_TheGymDoorOpensOnlyWithItsFlag()
    {
        var w = new World();
        w.Teleport(3, -1, 30, 13, Vector2I.Up);
        w.Walk(Key.Up, 1);
        w.Step(30);
        Assert.Contains("The Gym is closed until you have a Daldedor.", w.Text());
        w.Talk();
        Assert.Equal(new Vector2I(3, -1), w.Player.ChunkCoord);

        P.EventFlags.Add("story_got_starter");
        w.Walk(Key.Down, 1);
        w.Walk(Key.Up, 1);
        w.Step(60);
        Assert.Equal(new Vector2I(-52, -30), w.Player.ChunkCoord);

        Assert.True(DialogConditionEvaluator.EvaluateCondition("!flag:never_set"));
        Assert.False(DialogConditionEvaluator.EvaluateCondition("badge:1"));
        P.KantoBadges[0] = true;
        Assert.True(DialogConditionEvaluator.EvaluateCondition("kanto_badge:0") && DialogConditionEvaluator.EvaluateCondition("badge:1"));
        Assert.False(DialogConditionEvaluator.EvaluateCondition("johto_badge:0"));
        Assert.False(DialogConditionEvaluator.EvaluateCondition("unknown:1"));
    }

    [Fact]
    public void Encounters_TheTableOfTheHourItsLevelsAndRepel()
    {
        var w = new World(p => p.Party.Add(DaldedorFactory.Create(4, 30, new[] { "Scratch" })));
        w.Teleport(3, 0, 12, 16, Vector2I.Up);
        var system = w.Get<EncounterSystem>("_encounterSystem");
        var wild = new List<DaldedorInstance>();
        system.WildBattleTriggered += wild.Add;
        w.Run(() => { for (int i = 0; i < 300; i++) system.CheckWildEncounter(new Vector2I(3, 0), new Vector2I(12, 16)); });
        Assert.InRange(wild.Count, 20, 110);
        var allowed = TimeSystem.IsNight ? new[] { "Pidgey", "Magikarp" } : new[] { "Pidgey" };
        Assert.All(wild, d => Assert.Contains(d.SpeciesName, allowed));
        Assert.All(wild.Where(d => d.SpeciesName == "Pidgey"), d => Assert.InRange(d.Level, 2, 4));

        wild.Clear();
        P.RepelStepsRemaining = 100;
        w.Run(() => { for (int i = 0; i < 300; i++) system.CheckWildEncounter(new Vector2I(3, 0), new Vector2I(12, 16)); });
        Assert.Empty(wild);
        w.Run(() => { for (int i = 0; i < 100; i++) system.CheckWildEncounter(new Vector2I(3, 0), new Vector2I(22, 10)); });
        Assert.Empty(wild);
    }

    [Fact]
    public void Shop_RefusesWhatTheMoneyCannotPay()
    {
        var w = new World(p => { p.Party.Add(DaldedorFactory.Create(4, 5, new[] { "Scratch" })); p.Money = 100; });
        w.Teleport(-50, -30, 5, 4, Vector2I.Up);
        w.Press(Key.Z);
        w.Talk();
        w.Press(Key.Z);
        w.Press(Key.Z);
        Assert.Contains("You don't have enough money.", w.Text());
        w.Press(Key.Z);
        Assert.Equal(100, P.Money);
        Assert.Equal(0, P.Bag.GetItemCount(ItemCategory.Pokeballs, "poke_ball"));
    }

    [Fact]
    public void Quests_TheFirstStepWithoutItsFlagIsTheObjective()
    {
        var w = new World();
        var story = StoryManager.Instance;
        Assert.Equal("Get a Daldedor from Prof. Oak", story.GetCurrentObjective());
        P.EventFlags.Add("story_oak_errand");
        Assert.Equal("Get a Daldedor from Prof. Oak", story.GetCurrentObjective());
        Assert.Equal((1, 4), story.GetQuestProgress("main_kanto"));
        P.EventFlags.Add("story_got_starter");
        Assert.Equal("Bring the parcel to Prof. Oak", story.GetCurrentObjective());
        P.EventFlags.Add("story_oak_parcel_delivered");
        P.EventFlags.Add("beat_gym_0");
        Assert.Null(story.GetCurrentObjective());
        Assert.Equal((0, 0), story.GetQuestProgress("no_such_quest"));
    }

    [Fact]
    public void Puzzles_IceSlidesUntilARock()
    {
        var w = new World();
        var gym = new Vector2I(-52, -30);
        var puzzles = w.Get<GymPuzzleManager>("_puzzleManager");
        Assert.Equal(PuzzleAction.IceSlide, puzzles.CheckTile(gym, 4, 5, Vector2I.Right));
        Assert.Equal(PuzzleAction.None, puzzles.CheckTile(gym, 3, 5, Vector2I.Left));
        Assert.Equal(PuzzleAction.None, puzzles.CheckTile(gym, 5, 4, Vector2I.Up));
    }

    [Fact]
    public void HmBadges_CutNeedsNoneSurfTheRegionsFirstBadgeUnknownMovesNever()
    {
        var w = new World();
        HMSystem.CurrentRegion = "kanto";
        Assert.True(HMSystem.CanUseInField("cut", P));
        Assert.False(HMSystem.CanUseInField("surf", P));
        P.JohtoBadges[0] = true;
        Assert.True(HMSystem.CanUseInField("surf", P));
        P.JohtoBadges[0] = false;
        P.KantoBadges[0] = true;
        Assert.True(HMSystem.CanUseInField("surf", P));
        Assert.False(HMSystem.CanUseInField("teleport", P));
        Assert.Null(HMSystem.CheckAvailable("surf", P));
        P.Party.Add(DaldedorFactory.Create(7, 10, new[] { "Surf" }));
        Assert.Equal(("Squirtle", "Surf"), (HMSystem.CheckAvailable("surf", P)?.daldedor.SpeciesName, HMSystem.CheckAvailable("surf", P)?.move));
        P.Party[0].CurrentHp = 0;
        Assert.Null(HMSystem.CheckAvailable("surf", P));
    }
}
