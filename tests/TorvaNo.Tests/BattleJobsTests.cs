using System.Collections.Generic;
using System.Linq;
using TorvaNo.Overworld;
using TorvaNo.UI;
using TorvaNo.Battle;
using TorvaNo.Data;
using Xunit;

namespace TorvaNo.Tests;

/// <summary>One battle job each (fight, bag, switch, run, catch), on BattleEngine as BattleInitiator starts it.</summary>
[Collection("GameData")]
public class BattleJobsTests
{
    public BattleJobsTests() => GameData.Load();

    internal static DaldedorInstance Mon(int dex, int level, params string[] moves) => DaldedorFactory.Create(dex, level, moves);

    internal static Battle.BattleEngine Wild(DaldedorInstance wild, params DaldedorInstance[] party) =>
        Battle.BattleEngine.StartWildBattle(new List<DaldedorInstance>(party), wild, false, false, false);

    internal static List<BattleEvent> Use(Battle.BattleEngine engine, int moveIndex) =>
        engine.ProcessTurn(new BattleAction { Type = BattleActionType.Move, MoveIndex = moveIndex });

    [Fact]
    public void Fight_ToVictoryGrantsExperienceAndLevelUp()
    {
        var player = Mon(4, 20, "Ember");
        player.CurrentExp = player.ExpToNextLevel - 1;
        int maxHpBefore = player.MaxHp, hpBefore = player.CurrentHp;
        var engine = Wild(Mon(1, 5, "Growl"), player);

        var events = new List<BattleEvent>();
        for (int turn = 0; turn < 10 && engine.State.Result == BattleResultType.Ongoing; turn++)
            events.AddRange(Use(engine, 0));

        Assert.Equal(BattleResultType.Win, engine.State.Result);
        Assert.Contains(events, e => e is DamageEvent { IsPlayer: false, Effectiveness: 2f });
        Assert.Contains(events, e => e is ExpGainEvent { LevelUp: true, NewLevel: 21 });
        Assert.Equal(21, player.Level);
        Assert.True(player.MaxHp > maxHpBefore);
        Assert.Equal(player.MaxHp - maxHpBefore, player.CurrentHp - hpBefore);
    }

    [Fact]
    public void Bag_PotionHealsThePartyMemberThenTheFoeActs()
    {
        var player = Mon(7, 10, "Tackle");
        player.CurrentHp = 1;
        var engine = Wild(Mon(16, 3, "Growl"), player);

        var events = engine.ProcessItem("potion", 0);

        Assert.Equal(21, player.CurrentHp);
        Assert.Contains(events, e => e is MoveUsedEvent { IsPlayer: false });
    }

    [Fact]
    public void Switch_BringsInThePartyMember()
    {
        var first = Mon(4, 10, "Scratch");
        var second = Mon(7, 10, "Tackle");
        var engine = Wild(Mon(16, 3, "Growl"), first, second);

        var events = engine.ProcessSwitch(1);

        Assert.Same(second, engine.State.PlayerActive.Instance);
        Assert.Contains(events, e => e is SwitchEvent { IsPlayer: true } s && s.NewDaldedor == second);
    }

    [Fact]
    public void Run_EscapesFromWildButNotFromTrainer()
    {
        var engine = Wild(Mon(16, 2, "Growl"), Mon(4, 30, "Scratch"));
        engine.ProcessFlee();
        Assert.Equal(BattleResultType.Fled, engine.State.Result);

        var trainer = Battle.BattleEngine.StartTrainerBattle(new List<DaldedorInstance> { Mon(4, 30, "Scratch") },
            new List<DaldedorInstance> { Mon(16, 2, "Growl") }, "Joey");
        var events = trainer.ProcessFlee();
        Assert.Equal(BattleResultType.Ongoing, trainer.State.Result);
        Assert.Contains(events, e => e is FleeEvent { Success: false });
    }

    [Fact]
    public void Catch_WeakenedFoeIsCaught()
    {
        var wild = Mon(129, 2, "Splash");
        wild.CurrentHp = 1;
        wild.Status = StatusCondition.Paralysis;
        var engine = Wild(wild, Mon(4, 10, "Scratch"));

        var events = engine.ProcessCatch("poke_ball");

        Assert.Equal(BattleResultType.Caught, engine.State.Result);
        Assert.Contains(events, e => e is CatchEvent { Success: true });
        Assert.Contains(events, e => e is BattleOverEvent { Result: BattleResultType.Caught });
    }

    [Fact]
    public void Fight_OnTheBattleScreenAsTheInitiatorOpensIt()
    {
        var w = new World(p => { p.Party.Clear(); p.Party.Add(Mon(4, 12, "Ember")); p.EventFlags.Add("story_got_starter"); });
        var wild = Mon(1, 3, "Growl");
        w.Run(() => w.Get<BattleInitiator>("_battleInitiator").StartWildBattle(wild));
        var seen = new System.Text.StringBuilder();
        for (int f = 0; f < 600 && !seen.ToString().Contains("What will"); f++) { w.Step(); seen.Append(w.Text()); }
        Assert.IsType<BattleScreen>(w.Screen);
        for (int i = 0; i < 30 && w.Screen is BattleScreen; i++) { w.Key(Godot.Key.Z); w.Step(40); seen.Append(w.Text()); }

        Assert.Contains("Wild Bulbasaur appeared!", seen.ToString());
        Assert.Contains("Charmander used Ember!", seen.ToString());
        Assert.True(wild.IsFainted);
        Assert.IsNotType<BattleScreen>(w.Screen);
    }
}
