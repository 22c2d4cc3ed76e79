/*
 * Checks the battle rules behind each action, mostly by calling the engine's calculators and turn
 * processing with stats pinned to round values. Each test builds creatures with the shared Mon,
 * Wild and Use helpers, sometimes overwriting their stats with WithStats. It sets state such as
 * weather, Trick Room, status or held items, then compares damage, turn order, catch results,
 * experience and HP against worked numbers. One test writes a temporary debug settings file and
 * points the resource directory at it, so it restores game data and settings in a finally block.
 */
using System.Collections.Generic;
using System.Linq;
using TorvaNo.Battle;
using TorvaNo.Data;
using Xunit;
using static TorvaNo.Tests.BattleJobsTests;

namespace TorvaNo.Tests;

/// <summary>The battle rules the jobs rest on: damage, type effectiveness, turn order, catch rate, experience, status and end of turn.</summary>
[Collection("GameData")]
public class BattleRulesTests
{
    public BattleRulesTests() => GameData.Load();

    /// <summary>
    /// Overwrites the level-derived stats so damage and speed comparisons use known inputs. Returns
    /// the same instance for chaining.
    /// </summary>
    private static DaldedorInstance WithStats(DaldedorInstance pkmn, int atk, int spa, int def, int spd, int speed)
    {
        pkmn.Stats.Attack = atk; pkmn.Stats.SpAttack = spa;
        pkmn.Stats.Defense = def; pkmn.Stats.SpDefense = spd; pkmn.Stats.Speed = speed;
        return pkmn;
    }

    /// <summary>
    /// MoveUsedEvents in the order they were emitted, so index 0 is whoever acted first.
    /// </summary>
    private static MoveUsedEvent[] MovesInOrder(List<BattleEvent> events) => events.OfType<MoveUsedEvent>().ToArray();

    [Fact]
    public void TypeEffectiveness_MultipliesOverBothTypesAndImmunityStopsDamage()
    {
        var bulbasaur = new BattleDaldedor(Mon(1, 5), 1, 0);
        // Passes the battler as well as its types: Fire on dex 1's types doubles. The next two
        // checks pass bare type arrays.
        Assert.Equal(2f, DamageCalculator.GetTypeEffectiveness(DaldedorType.Fire, bulbasaur.Types, bulbasaur));
        // Water on Grass/Dragon: each type halves, so 0.5 * 0.5 = 0.25.
        Assert.Equal(0.25f, DamageCalculator.GetTypeEffectiveness(DaldedorType.Water, new[] { DaldedorType.Grass, DaldedorType.Dragon }));
        // Ground on Normal/Flying: the 0 from Flying zeroes the product.
        Assert.Equal(0f, DamageCalculator.GetTypeEffectiveness(DaldedorType.Ground, new[] { DaldedorType.Normal, DaldedorType.Flying }));

        var engine = Wild(Mon(1, 5, "Growl"), Mon(4, 50, "Scratch"));
        var ghost = engine.State.EnemyActive;
        // OverrideTypes makes the foe Ghost, and Scratch then deals 0.
        ghost.OverrideTypes = new[] { DaldedorType.Ghost };
        Assert.Equal(0, DamageCalculator.CalcDamage(engine.State.PlayerActive, ghost,
            DataManager.Instance.GetMove("Scratch"), engine.State, false));
    }

    [Fact]
    public void Damage_FollowsTheFormulaWithStabEffectivenessAndBurn()
    {
        // Both sides at level 50 with every stat 100 and equal speed, matching the inputs in the
        // formula below.
        var engine = Wild(WithStats(Mon(1, 50, "Growl"), 100, 100, 100, 100, 50), WithStats(Mon(4, 50, "Ember"), 100, 100, 100, 100, 50));
        var attacker = engine.State.PlayerActive;
        var defender = engine.State.EnemyActive;
        // (2*50/5+2)*40*100/100/50+2 = 19, random 85-100% -> 16..19, STAB x1.5 -> 24..28, Fire on Grass x2 -> 48..56.
        for (int i = 0; i < 20; i++)
            Assert.InRange(DamageCalculator.CalcDamage(attacker, defender, DataManager.Instance.GetMove("Ember"), engine.State, false), 48, 56);

        // Scratch: 19 -> 16..19 with no STAB or weakness; a burn halves this physical hit.
        var scratch = DataManager.Instance.GetMove("Scratch");
        Assert.InRange(DamageCalculator.CalcDamage(attacker, defender, scratch, engine.State, false), 16, 19);
        attacker.Instance.Status = StatusCondition.Burn;
        // Integer halving of 16..19 gives 8..9.
        Assert.InRange(DamageCalculator.CalcDamage(attacker, defender, scratch, engine.State, false), 8, 9);
    }

    [Fact]
    public void TurnOrder_PriorityFirstThenSpeedReversedByTrickRoomAndParalysis()
    {
        // Quick Attack (+1) goes before a faster foe's Tackle.
        var engine = Wild(WithStats(Mon(16, 30, "Tackle"), 50, 50, 200, 200, 100), WithStats(Mon(1, 30, "Quick Attack"), 50, 50, 200, 200, 10));
        // The player at speed 10 uses Quick Attack against the foe's Tackle at speed 100.
        Assert.True(MovesInOrder(Use(engine, 0))[0].IsPlayer);

        // Same priority: the faster foe goes first; Trick Room turns that round.
        engine = Wild(WithStats(Mon(16, 30, "Tackle"), 50, 50, 200, 200, 100), WithStats(Mon(1, 30, "Tackle"), 50, 50, 200, 200, 10));
        Assert.False(MovesInOrder(Use(engine, 0))[0].IsPlayer);
        // With Trick Room active, the slower player at speed 10 acts first.
        engine.State.TrickRoomTurns = 5;
        Assert.True(MovesInOrder(Use(engine, 0))[0].IsPlayer);

        // Paralysis halves the faster player's speed (100 -> 50 < 60).
        var player = WithStats(Mon(1, 30, "Tackle"), 50, 50, 200, 200, 100);
        player.Status = StatusCondition.Paralysis;
        engine = Wild(WithStats(Mon(16, 30, "Tackle"), 50, 50, 200, 200, 60), player);
        Assert.False(MovesInOrder(Use(engine, 0))[0].IsPlayer);
    }

    [Fact]
    public void CatchRate_MasterBallAlwaysFullHealthFoeOftenEscapes()
    {
        var engine = Wild(Mon(1, 100, "Growl"), Mon(4, 10, "Scratch"));
        var foe = engine.State.EnemyActive;
        // The master ball succeeds even against a full-health level-100 foe.
        Assert.True(CatchCalculator.Calculate(foe, "master_ball", engine.State).success);
        // Thirty basic balls at full HP: at least one fails, and shakes stay within 0..3.
        var throws = Enumerable.Range(0, 30).Select(_ => CatchCalculator.Calculate(foe, "poke_ball", engine.State)).ToList();
        Assert.Contains(throws, t => !t.success);
        Assert.All(throws, t => Assert.InRange(t.shakes, 0, 3));
    }

    [Fact]
    public void Experience_TrainerBattleGivesOneAndAHalfTimesWildExperience()
    {
        int Gained(bool trainer)
        {
            // Fresh instances on each call, so the two battles share nothing. The foe at 1 HP
            // falls to the first Ember, giving a single ExpGainEvent.
            var player = Mon(4, 30, "Ember");
            var foe = Mon(1, 10, "Growl");
            var engine = trainer
                ? Battle.BattleEngine.StartTrainerBattle(new List<DaldedorInstance> { player }, new List<DaldedorInstance> { foe }, "Joey")
                : Wild(foe, player);
            foe.CurrentHp = 1;
            return Use(engine, 0).OfType<ExpGainEvent>().Single().Exp;
        }
        int wild = Gained(false), trainer = Gained(true);
        // Allows one point of rounding either way: wild experience 100 means the trainer value
        // must be 149..151.
        Assert.InRange(trainer, wild * 3 / 2 - 1, wild * 3 / 2 + 1);

        // Both fall to the sandstorm at the end of the turn: the fainted player levels up but stays fainted.
        var fainting = Mon(4, 30, "Splash");
        fainting.CurrentExp = fainting.ExpToNextLevel - 1;
        fainting.CurrentHp = 1;
        var foe = Mon(1, 30, "Growl");
        foe.CurrentHp = 1;
        // A second party member is on the bench, so the player's side is not out when the lead
        // faints.
        var sand = Wild(foe, fainting, Mon(7, 30, "Tackle"));
        // Five turns of sandstorm hit both 1 HP battlers at the end of the turn, while Splash and
        // Growl deal no damage.
        sand.State.CurrentWeather = Weather.Sandstorm;
        sand.State.WeatherTurns = 5;
        Assert.Contains(Use(sand, 0), e => e is ExpGainEvent { LevelUp: true });
        // The level-up does not bring the fainted member back: its HP stays 0.
        Assert.Equal(0, fainting.CurrentHp);
    }

    [Fact]
    public void DebugSettings_TheFileMultipliesExperiencePrizeMoneyAndCatchRate()
    {
        (int exp, int money) Won()
        {
            var foe = Mon(1, 10, "Growl");
            var engine = Battle.BattleEngine.StartTrainerBattle(new List<DaldedorInstance> { Mon(4, 30, "Ember") }, new List<DaldedorInstance> { foe }, "Joey");
            foe.CurrentHp = 1;
            return (Use(engine, 0).OfType<ExpGainEvent>().Single().Exp, engine.State.PrizeMoney);
        }
        // A unique temporary directory, so runs never share the settings file.
        string dir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "torvano-debug-" + System.Guid.NewGuid().ToString("N"));
        try
        {
            // Loads settings from the current resource directory first, so the plain run uses the
            // normal multipliers.
            Systems.DebugSettings.Load();
            var plain = Won();
            System.IO.Directory.CreateDirectory(System.IO.Path.Combine(dir, "data"));
            System.IO.File.WriteAllText(System.IO.Path.Combine(dir, "data", "debug_settings.json"),
                """{ "expMultiplier": 3, "moneyMultiplier": 2, "catchRateMultiplier": 255, "wildLevelBoost": 5, "noRandomEncounters": true }""");
            // Load then reads data/debug_settings.json under this directory.
            Godot.FileSystem.ResourceDir = dir;
            Systems.DebugSettings.Load();

            var boosted = Won();
            // Three times the plain experience, with up to 2 points of rounding.
            Assert.InRange(boosted.exp, plain.exp * 3, plain.exp * 3 + 2);
            Assert.Equal(plain.money * 2, boosted.money);
            var engine = Wild(Mon(1, 50, "Growl"), Mon(4, 50, "Scratch"));
            // catchRateMultiplier 255 makes each basic ball on a full-health level-50 foe succeed,
            // three times in a row.
            Assert.All(Enumerable.Range(0, 3), _ => Assert.True(CatchCalculator.Calculate(engine.State.EnemyActive, "poke_ball", engine.State).success));
            Assert.Equal((5, true), (Systems.DebugSettings.Instance.WildLevelBoost, Systems.DebugSettings.Instance.NoRandomEncounters));
        }
        finally
        {
            // Reloads game data and settings and removes the directory, even when an assertion
            // failed.
            GameData.Load();
            Systems.DebugSettings.Load();
            if (System.IO.Directory.Exists(dir)) System.IO.Directory.Delete(dir, true);
        }
    }

    [Fact]
    public void EndOfTurn_PoisonAndBurnDamageLeftoversHeal()
    {
        var player = Mon(4, 30, "Splash");
        player.Status = StatusCondition.Poison;
        var foe = Mon(7, 30, "Splash");
        foe.HeldItemId = "leftovers";
        // Half HP leaves room for the Leftovers heal to show.
        foe.CurrentHp = foe.MaxHp / 2;
        int foeHp = foe.CurrentHp;
        var engine = Wild(foe, player);

        Use(engine, 0);
        // Poison takes an eighth of max HP: for MaxHp 80, that is 10.
        Assert.Equal(player.MaxHp - player.MaxHp / 8, player.CurrentHp);
        // Leftovers heals a sixteenth of max HP: for MaxHp 80, that is 5.
        Assert.Equal(foeHp + foe.MaxHp / 16, foe.CurrentHp);

        player.Status = StatusCondition.Burn;
        int before = player.CurrentHp;
        Use(engine, 0);
        // Burn takes a sixteenth of max HP, half of poison's eighth.
        Assert.Equal(before - player.MaxHp / 16, player.CurrentHp);
    }

    [Fact]
    public void Scripts_FlyChargesThenHitsAndBlazeActsOnlyAtLowHp()
    {
        var foe = WithStats(Mon(7, 20, "Tackle"), 50, 50, 50, 50, 10);
        // The player at speed 100 moves first, so the foe's Tackle comes while the player is in
        // the air and misses.
        var engine = Wild(foe, WithStats(Mon(16, 20, "Fly", "Growl"), 50, 50, 50, 50, 100));
        var first = Use(engine, 0);
        Assert.Contains(first, e => e is ChargingEvent { IsPlayer: true, ChargeEffect: "fly" });
        Assert.Contains(first, e => e is MissEvent { IsPlayer: false });
        Assert.Equal(foe.MaxHp, foe.CurrentHp);
        // Another slot sent on the second turn (as the foe's AI may send) still brings Fly down.
        var second = Use(engine, 1);
        Assert.Contains(second, e => e is MoveUsedEvent { IsPlayer: true, MoveEnum: MoveId.Fly });
        Assert.DoesNotContain(second, e => e is ChargingEvent);
        Assert.Contains(second, e => e is DamageEvent { IsPlayer: false } or MissEvent { IsPlayer: true });
        // The foe's Tackle now lands on the player, who is no longer in the air.
        Assert.Contains(second, e => e is DamageEvent { IsPlayer: true });

        var charmander = Mon(4, 20, "Ember");
        engine = Wild(Mon(1, 45, "Growl"), charmander);
        Assert.DoesNotContain(Use(engine, 0), e => e is AbilityActivateEvent { IsPlayer: true });
        // At a third of max HP the ability acts; at full HP it did not.
        charmander.CurrentHp = charmander.MaxHp / 3;
        Assert.Contains(Use(engine, 0), e => e is AbilityActivateEvent { IsPlayer: true });

        // A lead's switch-in item acts as the battle starts, and the opening shows it.
        var hurt = Mon(7, 20, "Tackle");
        hurt.HeldItemId = "oran_berry";
        hurt.CurrentHp = hurt.MaxHp / 2;
        // Half HP lets the berry's 10 HP heal show in the opening events, before any turn runs.
        Assert.Contains(Wild(Mon(1, 5, "Growl"), hurt).GetOpeningEvents(), e => e is HealEvent { IsPlayer: true, Amount: 10 });
    }

    [Fact]
    public void Scripts_ForceSwitchInDoublesBringsInTheBenchedMemberNotTheActivePartner()
    {
        var engine = Battle.BattleEngine.StartTrainerBattle(new List<DaldedorInstance> { Mon(4, 20, "Ember"), Mon(7, 20, "Tackle") },
            new List<DaldedorInstance> { Mon(16, 20, "Tackle"), Mon(129, 20, "Splash"), Mon(1, 20, "Growl") }, "Lass Ann", new BattleFormat { ActivePerSide = 2 });
        MoveContext Hit() => new() { Attacker = engine.State.PlayerActive, Defender = engine.State.Sides[1].ActiveSlots[0], State = engine.State, Events = new List<BattleEvent>() };
        // Repeated twenty times so that any chance in the choice gets exercised. Each pick must
        // still be index 2.
        for (int i = 0; i < 20; i++)
        {
            // Whirlwind's form, the damaging form and the plain forced switch alike: the partner in slot 1 stays, the bench member at party index 2 comes in.
            var whirlwind = Hit();
            new MoveScripts3.ForceSwitchMove().OnHit(whirlwind);
            Assert.Equal(2, whirlwind.Events.OfType<ForceSwitchEvent>().Single().PartyIndex);
            var dragonTail = Hit();
            new MoveEffects.ForceRandomSwitchScript().OnAfterHit(dragonTail);
            Assert.Equal(2, dragonTail.Events.OfType<ForceSwitchEvent>().Single().PartyIndex);
            var forced = Hit();
            new MoveEffects.ForceTargetSwitch().OnAfterHit(forced);
            Assert.Equal(2, forced.Events.OfType<ForceSwitchEvent>().Single().PartyIndex);
        }
        // Whirlwind on the foe in slot 1 replaces that foe, and the one in slot 0 stays.
        var onSlot1 = new MoveContext { Attacker = engine.State.PlayerActive, Defender = engine.State.Sides[1].ActiveSlots[1], State = engine.State, Events = new List<BattleEvent>() };
        new MoveScripts3.ForceSwitchMove().OnHit(onSlot1);
        var switchEvent = onSlot1.Events.OfType<ForceSwitchEvent>().Single();
        // Applies the event's own side, party index and slot.
        engine.ExecuteForceSwitch(switchEvent.IsPlayer, switchEvent.PartyIndex, switchEvent.SlotIndex);
        // Dex 129 in slot 1 was replaced by dex 1 from the bench, and dex 16 in slot 0 stays.
        Assert.Equal(new[] { 16, 1 }, engine.State.Sides[1].ActiveSlots.Select(s => s.Instance.SpeciesDexNumber));
    }

    [Fact]
    public void Faint_IsReportedOnceWhileTheBattlerWaitsForItsReplacement()
    {
        var weak = WithStats(Mon(4, 5, "Splash"), 10, 10, 10, 10, 10);
        weak.CurrentHp = 1;
        // The foe outspeeds and outhits the 1 HP lead, while a healthy bench member keeps the
        // result Ongoing.
        var engine = Wild(WithStats(Mon(16, 30, "Tackle"), 100, 100, 100, 100, 100), weak, Mon(7, 20, "Tackle"));

        var events = Use(engine, 0);

        // Exactly one faint event while the fainted lead waits to be replaced.
        Assert.Single(events, e => e is FaintEvent { IsPlayer: true });
        Assert.Equal(BattleResultType.Ongoing, engine.State.Result);
    }
}
