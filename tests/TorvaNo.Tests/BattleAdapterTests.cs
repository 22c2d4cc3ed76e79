/*
 * Exercises BattleAdapter, which takes the game's own party instances, runs them through the
 * battle engine and writes results back onto those same objects. Each test builds creatures from
 * loaded game data, starts a wild or trainer battle and fetches the opening events once. It then
 * feeds turns and checks both the returned events and the instances' HP, PP, status, level and
 * experience. Switches and moves learned mid-battle go through ProcessSwitch, ExecuteForceSwitch
 * and SyncLearnedMove before the next turn, so those tests can check that changes land on the
 * right party member.
 */
using System.Collections.Generic;
using System.Linq;
using TorvaNo.Battle;
using TorvaNo.Data;
using Xunit;

namespace TorvaNo.Tests;

/// <summary>The game's BattleAdapter driving the 001 engine with game parties (shipped game and engine data).</summary>
[Collection("GameData")]
public class BattleAdapterTests
{
    /// <summary>
    /// xUnit makes a new class instance for every test, so game data is loaded before each one.
    /// </summary>
    public BattleAdapterTests() => GameData.Load();

    private static DaldedorInstance Mon(int dex, int level, params string[] moves) => DaldedorFactory.Create(dex, level, moves);

    /// <summary>
    /// The first party member leads. HasError is checked with Error as the failure message, so a
    /// bad setup fails here rather than mid-turn.
    /// </summary>
    private static BattleAdapter Wild(DaldedorInstance wild, params DaldedorInstance[] party)
    {
        var adapter = new BattleAdapter(party.ToList(), new List<DaldedorInstance> { wild }, isWild: true);
        Assert.False(adapter.HasError, adapter.Error);
        return adapter;
    }

    /// <summary>
    /// The adapter takes BattleActionType.Fight, and the move index picks the slot on the active
    /// member.
    /// </summary>
    private static List<BattleEvent> Use(BattleAdapter adapter, int moveIndex) =>
        adapter.ProcessTurn(new BattleAction { Type = BattleActionType.Fight, MoveIndex = moveIndex });

    [Fact]
    public void Fight_DrivesTheEngineToVictoryAndWritesTheResultBack()
    {
        // The game's own starter, bench and wild creature, built from the game's data.
        var player = Mon(1, 30, "Vine Whip", "Tackle");
        // One experience point short of the next level, so any gain from the knockout forces the
        // level-up the test expects.
        player.CurrentExp = player.ExpToNextLevel - 1;
        int attackBefore = player.Stats.Attack, maxHpBefore = player.MaxHp;
        var wild = DaldedorFactory.CreateWild(16, 5);
        // The party is the level-30 lead plus a level-5 bench member.
        var adapter = Wild(wild, player, DaldedorFactory.CreateWild(4, 5));

        // The opening events head the list, so the lead's switch-in is among the events searched
        // below.
        var events = adapter.GetOpeningEvents();
        // Up to ten turns, stopping as soon as the result leaves Ongoing.
        for (int turn = 0; turn < 10 && adapter.Result == BattleResultType.Ongoing; turn++)
            events.AddRange(Use(adapter, 0));

        Assert.Equal(BattleResultType.Win, adapter.Result);
        Assert.Contains(events, e => e is SwitchEvent { IsPlayer: true } s && s.NewDaldedor == player);
        Assert.Contains(events, e => e is MoveUsedEvent { IsPlayer: true, MoveName: "Vine Whip" });
        Assert.Contains(events, e => e is DamageEvent { IsPlayer: false, Effectiveness: 0.5f, NewHp: 0 });
        Assert.Contains(events, e => e is MessageEvent { Message: "It's not very effective..." });
        Assert.Contains(events, e => e is MessageEvent { Message: "Pidgey fainted!" });
        Assert.Contains(events, e => e is FaintEvent { IsPlayer: false });
        Assert.Contains(events, e => e is ExpGainEvent { LevelUp: true, OldLevel: 30, NewLevel: 31 });
        Assert.IsType<BattleOverEvent>(events.Last());
        // Written back to the game's instances: HP, PP of the move used, level, experience and stats.
        Assert.Equal(0, wild.CurrentHp);
        int used = events.Count(e => e is MoveUsedEvent { IsPlayer: true });
        // Every player move used is slot 0, so the PP left is MaxPp minus the number of player
        // MoveUsedEvents.
        Assert.Equal(player.Moves[0].MaxPp - used, player.Moves[0].CurrentPp);
        Assert.Equal(31, player.Level);
        // After going from level 30 to 31, the carried-over experience must sit between 1 and the
        // new threshold.
        Assert.InRange(player.CurrentExp, 1, player.ExpToNextLevel);
        Assert.True(player.Stats.Attack > attackBefore && player.MaxHp > maxHpBefore);
    }

    [Fact]
    public void Status_GoesIntoTheEngineAndComesBackToTheRightInstance()
    {
        var player = Mon(7, 20, "Growl");
        // The burn is set on the instance before the adapter is built, so it enters the engine
        // with the creature.
        player.Status = StatusCondition.Burn;
        // Slot 1 is replaced by hand with a full-PP move slot before the battle starts.
        player.Moves[1] = new MoveSlot { MoveName = "Thunder Wave", NumericMoveId = 86, CurrentPp = 20, MaxPp = 20 };
        var bench = Mon(7, 20, "Growl");
        var wild = Mon(7, 20, "Growl");
        var adapter = Wild(wild, player, bench);
        adapter.GetOpeningEvents();

        // Thunder Wave (90% accurate) until it lands.
        var events = new List<BattleEvent>();
        int turns = 0;
        // Stops early once the foe's status changes. turns counts every turn taken, and each one
        // cost one PP and one burn tick.
        for (; turns < 5 && wild.Status == StatusCondition.None; turns++)
            events.AddRange(Use(adapter, 1));

        // The burn brought in hurts at the end of each turn and stays.
        Assert.Equal(StatusCondition.Burn, player.Status);
        Assert.Contains(events, e => e is DamageEvent { IsPlayer: true } d && d.Damage == player.MaxHp / 16);
        // Neither side has a damaging move, so HP falls only by the burn. For MaxHp 60 and two
        // turns, that is 60 - 2*3 = 54.
        Assert.Equal(player.MaxHp - turns * (player.MaxHp / 16), player.CurrentHp);
        // The engine's paralysis goes to the foe (the ID after both player members), not to the bench.
        Assert.Contains(events, e => e is StatusEvent { IsPlayer: false, Status: StatusCondition.Paralysis });
        Assert.Equal(StatusCondition.Paralysis, wild.Status);
        Assert.Equal(StatusCondition.None, bench.Status);
        Assert.Equal(20 - turns, player.Moves[1].CurrentPp);
    }

    [Fact]
    public void LearnedMove_IsUsedByTheEngineAndItsPpWrittenBack()
    {
        var player = Mon(7, 20, "Growl");
        var wild = Mon(7, 20, "Growl");
        var adapter = Wild(wild, player);
        adapter.GetOpeningEvents();
        var learned = DaldedorFactory.CreateMoveSlot(DataManager.Instance.GetMove("Water Gun"));
        player.Moves[1] = learned;
        // The arguments are party index 0 and move slot 1, matching the slot just set on the
        // instance.
        adapter.SyncLearnedMove(0, 1, learned);

        var events = Use(adapter, 1);

        Assert.Contains(events, e => e is MoveUsedEvent { IsPlayer: true, MoveName: "Water Gun" });
        Assert.True(wild.CurrentHp < wild.MaxHp);
        Assert.Equal(learned.MaxPp - 1, learned.CurrentPp);
        // Only slot 1 was used, so slot 0 keeps its full PP.
        Assert.Equal(player.Moves[0].MaxPp, player.Moves[0].CurrentPp);
    }

    [Fact]
    public void LearnedMove_AfterASwitchGoesToTheChosenMember()
    {
        var first = Mon(7, 20, "Growl");
        var second = Mon(7, 20, "Growl");
        var wild = Mon(7, 20, "Growl");
        var adapter = Wild(wild, first, second);
        adapter.GetOpeningEvents();
        // Party index 1 becomes the active member before the move is learned.
        adapter.ProcessSwitch(1);
        var learned = DaldedorFactory.CreateMoveSlot(DataManager.Instance.GetMove("Water Gun"));
        second.Moves[1] = learned;
        // Party index 1 is the member switched in above, not the one that started the battle.
        adapter.SyncLearnedMove(1, 1, learned);

        Use(adapter, 1);

        Assert.True(wild.CurrentHp < wild.MaxHp);
        Assert.Equal(learned.MaxPp - 1, learned.CurrentPp);
    }

    [Fact]
    public void TrainerKnockout_TurnEndsAfterTheExperiencePauseAndTheNextFoeComesIn()
    {
        // Level 40 against levels 3 and 4, so the test expects one Water Gun to knock out the
        // first foe.
        var player = Mon(7, 40, "Water Gun");
        player.Status = StatusCondition.Burn;
        var first = Mon(7, 3, "Growl");
        var second = Mon(7, 4, "Growl");
        var adapter = new BattleAdapter(new List<DaldedorInstance> { player }, new List<DaldedorInstance> { first, second }, isWild: false, trainerName: "Joey");
        adapter.GetOpeningEvents();

        // This one turn holds the knockout, the experience, the burn tick and the next foe's
        // entry.
        var events = Use(adapter, 0);

        Assert.Contains(events, e => e is FaintEvent { IsPlayer: false });
        Assert.Contains(events, e => e is ExpGainEvent { IsPlayer: true });
        // The rest of the turn still runs after the experience: the burn hurts at its end.
        Assert.Contains(events, e => e is DamageEvent { IsPlayer: true } d && d.Damage == player.MaxHp / 16);
        Assert.Equal(player.MaxHp - player.MaxHp / 16, player.CurrentHp);
        Assert.Contains(events, e => e is SwitchEvent { IsPlayer: false } s && s.NewDaldedor == second);
        Assert.Same(second, adapter.EnemyActiveDaldedor);
        Assert.Equal(BattleResultType.Ongoing, adapter.Result);
    }

    [Fact]
    public void TrainerKnockout_AfterAnEarlierSwitchTheLivingFoeComesIn()
    {
        var player = Mon(7, 40, "Water Gun");
        var first = Mon(7, 3, "Growl");
        var second = Mon(7, 4, "Growl");
        var adapter = new BattleAdapter(new List<DaldedorInstance> { player }, new List<DaldedorInstance> { first, second }, isWild: false, trainerName: "Joey");
        adapter.GetOpeningEvents();
        // false selects the foe's side and brings in its party index 1, so the second foe is
        // active before the hit.
        adapter.ExecuteForceSwitch(false, 1);

        var events = Use(adapter, 0);

        Assert.Equal(0, second.CurrentHp);
        // Only the first foe is still standing, so it is the one that comes back in.
        Assert.Contains(events, e => e is SwitchEvent { IsPlayer: false } s && s.NewDaldedor == first);
        Assert.Same(first, adapter.EnemyActiveDaldedor);
    }
}
