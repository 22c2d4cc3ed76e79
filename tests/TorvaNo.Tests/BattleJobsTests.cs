/*
 * Covers each player action on the battle engine: fight, bag item, switch, run and catch, plus a
 * held-item hook. The helpers start a wild battle straight on the engine and send one move per
 * turn, and BattleRulesTests imports them through a static using. The last two tests go through
 * the full game world instead. BattleInitiator opens the battle screen and key presses choose
 * actions. Shown steps frames while reading the screen's private fields by reflection, collecting
 * the messages a player would see.
 */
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

    /// <summary>
    /// Internal so that BattleRulesTests can call Mon, Wild and Use unqualified.
    /// </summary>
    internal static DaldedorInstance Mon(int dex, int level, params string[] moves) => DaldedorFactory.Create(dex, level, moves);

    /// <summary>
    /// The wild creature is the foe, and the first party member leads.
    /// </summary>
    internal static Battle.BattleEngine Wild(DaldedorInstance wild, params DaldedorInstance[] party) =>
        Battle.BattleEngine.StartWildBattle(new List<DaldedorInstance>(party), wild, false, false, false);

    /// <summary>
    /// The engine takes BattleActionType.Move here, where the adapter takes Fight.
    /// </summary>
    internal static List<BattleEvent> Use(Battle.BattleEngine engine, int moveIndex) =>
        engine.ProcessTurn(new BattleAction { Type = BattleActionType.Move, MoveIndex = moveIndex });

    [Fact]
    public void Fight_ToVictoryGrantsExperienceAndLevelUp()
    {
        var player = Mon(4, 20, "Ember");
        // One point short of the next level, so the win's experience takes the player to level 21.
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
        // A level-up raises current HP by exactly the rise in max HP. For max HP 50 -> 53 with HP
        // 50 before, HP becomes 53.
        Assert.Equal(player.MaxHp - maxHpBefore, player.CurrentHp - hpBefore);
    }

    [Fact]
    public void Bag_PotionHealsThePartyMemberThenTheFoeActs()
    {
        var player = Mon(7, 10, "Tackle");
        // Starting from 1 HP, a 20 HP heal lands at exactly 21.
        player.CurrentHp = 1;
        var wild = Mon(16, 3, "Growl");
        wild.Status = StatusCondition.Poison;
        var engine = Wild(wild, player);

        // Party index 0 is the potion's target. The item takes the player's turn, and the foe
        // still moves after it.
        var events = engine.ProcessItem("potion", 0);

        Assert.Equal(21, player.CurrentHp);
        Assert.Contains(events, e => e is MoveUsedEvent { IsPlayer: false });
        // The turn ends as a fight turn does: the poisoned foe is hurt.
        Assert.True(wild.CurrentHp < wild.MaxHp);
    }

    [Fact]
    public void HeldItem_MentalHerbFreesTheHolderFromAttract()
    {
        var engine = Wild(Mon(16, 3, "Growl"), Mon(7, 10, "Tackle"));
        var holder = engine.State.PlayerActive;
        // The item is given as its numeric ID written out as a string.
        holder.SetBattleItem(((int)ItemId.MentalHerb).ToString());
        // Applies Attract directly through the move script's hit hook, with the foe as the move's
        // user, so no turn runs.
        new MoveScripts.AttractMove().OnHit(new MoveContext { Attacker = engine.State.EnemyActive, Defender = holder, State = engine.State, Events = new List<BattleEvent>() });
        Assert.True(holder.HasVolatile(VolatileId.Attract));

        // The item hook runs on its own here: the herb clears Attract and is used up, leaving no
        // held item.
        new ItemProcessor(engine.State).OnVolatileAdded(holder, VolatileId.Attract, new List<BattleEvent>());

        Assert.False(holder.HasVolatile(VolatileId.Attract));
        Assert.Null(holder.HeldItemString);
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
        // Level 30 against level 2, so escaping from the wild battle succeeds.
        engine.ProcessFlee();
        Assert.Equal(BattleResultType.Fled, engine.State.Result);

        var trainer = Battle.BattleEngine.StartTrainerBattle(new List<DaldedorInstance> { Mon(4, 30, "Scratch") },
            new List<DaldedorInstance> { Mon(16, 2, "Growl") }, "Joey");
        // Fleeing a trainer gives a failed FleeEvent, and the battle carries on.
        var events = trainer.ProcessFlee();
        Assert.Equal(BattleResultType.Ongoing, trainer.State.Result);
        Assert.Contains(events, e => e is FleeEvent { Success: false });
    }

    [Fact]
    public void Catch_WeakenedFoeIsCaught()
    {
        var wild = Mon(129, 2, "Splash");
        // One HP and paralysis together make the basic ball catch.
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
        // The setup callback leaves a single level-12 party member with Ember and adds the
        // story_got_starter event flag.
        var w = new World(p => { p.Party.Clear(); p.Party.Add(Mon(4, 12, "Ember")); p.EventFlags.Add("story_got_starter"); });
        var wild = Mon(1, 3, "Growl");
        w.Run(() => w.Get<BattleInitiator>("_battleInitiator").StartWildBattle(wild));
        var seen = new System.Text.StringBuilder();
        // Steps up to 600 frames, gathering every on-screen text, until the action prompt
        // beginning "What will" appears.
        for (int f = 0; f < 600 && !seen.ToString().Contains("What will"); f++) { w.Step(); seen.Append(w.Text()); }
        Assert.IsType<BattleScreen>(w.Screen);
        // Presses Z and steps 40 frames, up to 30 times, until the battle screen is gone.
        for (int i = 0; i < 30 && w.Screen is BattleScreen; i++) { w.Key(Godot.Key.Z); w.Step(40); seen.Append(w.Text()); }

        Assert.Contains("Wild Bulbasaur appeared!", seen.ToString());
        Assert.Contains("Charmander used Ember!", seen.ToString());
        Assert.True(wild.IsFainted);
        Assert.IsNotType<BattleScreen>(w.Screen);

        // Lass Ann's doubles: both slots of each side are on the panels from the start.
        var doubles = Battle.BattleEngine.StartTrainerBattle(new List<DaldedorInstance> { Mon(4, 12, "Ember"), Mon(7, 12, "Tackle") },
            new List<DaldedorInstance> { Mon(16, 4, "Tackle"), Mon(129, 5, "Splash") }, "Lass Ann", new BattleFormat { ActivePerSide = 2 });
        w.Run(() => UIManager.Instance.PushScreen(new BattleScreen(doubles)));
        Assert.Contains("Squirtle", w.Text());
        Assert.Contains("Magikarp", w.Text());
    }

    /// <summary>
    /// Steps the battle screen until it waits for the player's choice again (or closes) and
    /// returns the messages it showed, each once; flew is set when the player's sprite took its
    /// Fly pose and is back home.
    /// </summary>
    private static List<string> Shown(World w, out bool flew)
    {
        // Waits up to 600 frames for the battle screen if another screen is still up.
        for (int f = 0; f < 600 && w.Screen is not BattleScreen; f++) w.Step();
        var screen = (BattleScreen)w.Screen;
        var label = Field<Godot.Label>(screen, "_dialogLabel");
        var sprite = Field<Godot.TextureRect>(screen, "_playerSprite");
        var home = sprite.Position;
        var shown = new List<string>();
        string last = label.Text;
        // int.MaxValue stands for a fully shown label, so the first partial reveal counts as a
        // drop.
        int lastVisible = int.MaxValue;
        bool posed = false;
        // Stops after 3000 frames, when the screen changes, or when the private _uiState reads
        // ActionSelect again.
        for (int f = 0; f < 3000 && w.Screen == screen && Field<object>(screen, "_uiState").ToString() != "ActionSelect"; f++)
        {
            w.Step();
            // The Fly pose is a sprite faded below 0.3 alpha and raised above its home position.
            // Once seen, it stays recorded.
            posed |= sprite.Modulate.A < 0.3f && sprite.Position.Y < home.Y;
            int visible = label.VisibleCharacters;
            // A message counts as new when the text changes, or when the same text restarts its
            // reveal and VisibleCharacters drops. This way, identical lines shown one after
            // another are each caught.
            if (label.Text != last || (visible >= 0 && visible < lastVisible)) shown.Add(label.Text);
            (last, lastVisible) = (label.Text, visible < 0 ? int.MaxValue : visible);
        }
        // Only a pose followed by a return to full alpha at the exact home position counts.
        flew = posed && sprite.Modulate.A == 1f && sprite.Position == home;
        return shown;
    }

    /// <summary>
    /// Reads a private instance field by reflection. A wrong name makes GetField return null, and
    /// the call then throws.
    /// </summary>
    private static T Field<T>(object o, string name) =>
        (T)o.GetType().GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)!.GetValue(o);

    [Fact]
    public void Fight_FlyGrowlAndAFailedBallOnTheBattleScreen()
    {
        var w = new World(p =>
        {
            p.Party.Clear(); p.Party.Add(Mon(16, 20, "Fly", "Growl")); p.EventFlags.Add("story_got_starter");
            p.Bag.Medicine.Clear(); p.Bag.AddItem(ItemCategory.Pokeballs, "poke_ball", 5);
        });
        var wild = Mon(1, 50, "Splash");
        w.Run(() => w.Get<BattleInitiator>("_battleInitiator").StartWildBattle(wild));
        Shown(w, out _);
        // The engine is the screen's private _engine, read after the first prompt so the battle
        // has started.
        var engine = Field<Battle.BattleEngine>(w.Screen, "_engine");
        var fly = engine.State.PlayerActive.Instance.Moves[0];

        // Growl: FIGHT, the second move.
        w.Key(Godot.Key.Z); w.Key(Godot.Key.Right); w.Key(Godot.Key.Z);
        var growl = Shown(w, out _);
        // Growl lowered the foe's attack by one stage, reported in a single message.
        Assert.Equal(-1, engine.State.EnemyActive.AtkStage);
        Assert.Single(growl, m => m.EndsWith("fell!"));

        // Fly: up on this turn, down on the next without a choice and without a second PP charge.
        w.Key(Godot.Key.Z); w.Key(Godot.Key.Z);
        var flight = Shown(w, out bool flew);
        Assert.True(flew);
        Assert.Equal(2, flight.Count(m => m == "Pidgey used Fly!"));
        Assert.DoesNotContain(flight, m => m.Contains("Struggle"));
        // The strike can miss, so either a hit or the dodge message passes.
        Assert.True(wild.CurrentHp < wild.MaxHp || flight.Contains("Bulbasaur avoided the attack!"));
        Assert.Equal(fly.MaxPp - 1, fly.CurrentPp);

        // A ball it breaks out of: one message. With no catch rate left, 1 throw in 64 still
        // catches; then the next foe gets the ball.
        Systems.DebugSettings.Instance.CatchRateMultiplier = 0;
        try
        {
            string[] outcomes = { "broke free", "appeared to be caught", "Almost had it", "so close" };
            var ball = new List<string>();
            // At most three throws, stopping once any outcome message appears. A lucky catch ends
            // the battle, so the next pass starts a new one.
            for (int i = 0; i < 3 && !ball.Any(m => outcomes.Any(m.Contains)); i++)
            {
                if (w.Screen is not BattleScreen)
                {
                    w.Run(() => w.Get<BattleInitiator>("_battleInitiator").StartWildBattle(Mon(1, 50, "Splash")));
                    Shown(w, out _);
                }
                // The key sequence for throwing a ball from the bag.
                w.Key(Godot.Key.Right); w.Key(Godot.Key.Z); w.Key(Godot.Key.Z);
                ball = Shown(w, out _);
            }
            // Exactly one outcome message for the throw, whichever result it was.
            Assert.Single(ball, m => outcomes.Any(m.Contains));
        }
        finally { Systems.DebugSettings.Load(); }
    }
}
