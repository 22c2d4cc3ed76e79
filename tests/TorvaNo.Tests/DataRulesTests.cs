using System;
using System.IO;
using TorvaNo.Data;
using Xunit;

namespace TorvaNo.Tests;

/// <summary>
/// Loads the shipped data set (002_TorvaNo/data) through the Godot stand-in's res:// mapping. Tests
/// that touch DataManager or res:// share this collection, so they never run at the same time.
/// </summary>
[CollectionDefinition("GameData", DisableParallelization = true)]
public class GameDataCollection { }

public static class GameData
{
    /// <summary>
    /// Computed once, the first time GameData is touched, and reused by every test and by World.
    /// </summary>
    public static readonly string GameDir = FindGameDir();

    private static string FindGameDir()
    {
        var dir = new DirectoryInfo(AppContext.BaseDirectory);
        // Climbs from the test output directory through each parent until one holds
        // 002_TorvaNo/data. If none does, dir ends as null, the dereference below throws, and
        // GameData cannot initialize.
        while (dir != null && !Directory.Exists(Path.Combine(dir.FullName, "002_TorvaNo", "data")))
            dir = dir.Parent;
        return Path.Combine(dir!.FullName, "002_TorvaNo");
    }

    /// <summary>Point res:// at the game folder and load the shipped data.</summary>
    public static DataManager Load()
    {
        // Order matters: the resource directory is set before LoadAll so the load reads this
        // folder. Calling Load again is how the malformed-file test restores the shipped data.
        Godot.FileSystem.ResourceDir = GameDir;
        DataManager.Instance.LoadAll();
        return DataManager.Instance;
    }
}

[Collection("GameData")]
public class DataRulesTests
{
    /// <summary>
    /// xUnit creates a new class instance for each test, so this initializer reloads the shipped
    /// data before every test runs.
    /// </summary>
    private readonly DataManager _dm = GameData.Load();

    [Fact]
    public void ExpPastSeveralThresholdsLevelsUpOnceEachUpToTheCap()
    {
        // Level 100 is the cap: nothing more to gain there.
        Assert.Equal(0, _dm.GetExpToNextLevel("medium", 100));
        // An unknown growth rate follows the medium curve.
        Assert.Equal(_dm.GetExpForLevel("medium", 20), _dm.GetExpForLevel("no-such-rate", 20));

        // Experience past several thresholds levels up once per threshold; the rest carries over.
        var pkmn = DaldedorFactory.CreateWild(4, 5);
        // The gain covers the exact span from the level 5 threshold to the level 8 threshold, plus
        // 3. Traced: 5→6→7→8 is three level-ups, so 3 is returned, the level is 8 and 3 exp is
        // left over. CurrentExp counts from the start of level 8, not from zero.
        int gain = _dm.GetExpForLevel("medium-slow", 8) - _dm.GetExpForLevel("medium-slow", 5) + 3;
        Assert.Equal(3, TorvaNo.Battle.ExperienceCalculator.ApplyExperience(pkmn, gain));
        Assert.Equal(8, pkmn.Level);
        Assert.Equal(3, pkmn.CurrentExp);
        Assert.Equal(_dm.GetExpToNextLevel("medium-slow", 8), pkmn.ExpToNextLevel);
    }

    [Fact]
    public void StatsFollowBaseIvEvLevelAndNature()
    {
        // Perfect IVs, with EVs only in HP (252) and Speed (4), let each stat line be checked on
        // its own. Species 1's base stats come from the loaded data.
        var pkmn = new DaldedorInstance
        {
            SpeciesDexNumber = 1, Level = 50, Nature = Nature.Adamant,
            IVs = new StatBlock { Hp = 31, Attack = 31, Defense = 31, SpAttack = 31, SpDefense = 31, Speed = 31 },
            EVs = new StatBlock { Hp = 252, Speed = 4 },
        };
        DaldedorFactory.CalculateStats(pkmn);

        Assert.Equal(152, pkmn.MaxHp);                  // (90 + 31 + 63) * 50 / 100 + 50 + 10
        Assert.Equal(152, pkmn.Stats.Hp);
        Assert.Equal(75, pkmn.Stats.Attack);            // (64 + 5) * 1.1, Adamant raises Attack
        Assert.Equal(76, pkmn.Stats.SpAttack);          // (80 + 5) * 0.9, Adamant lowers Sp. Atk
        Assert.Equal(69, pkmn.Stats.Defense);
        Assert.Equal(66, pkmn.Stats.Speed);             // (121 + 1) * 50 / 100 + 5

        // Only the level changes, so the recomputed HP is (90 + 31 + 63) * 51 / 100 + 51 + 10 = 93
        // + 61 = 154, with integer division.
        pkmn.Level = 51;
        DaldedorFactory.CalculateStats(pkmn);
        Assert.Equal(154, pkmn.MaxHp);
    }

    [Fact]
    public void ARareCandyLevelUpRecomputesStatsAndExpAndReachesEvolution()
    {
        // At level 15 the species is one level short of its evolution: CheckLevelUp gives 0 here
        // and 5 at level 16. HP 10 below max and 30 exp show what the candy keeps and what it
        // resets.
        var pkmn = DaldedorFactory.CreateWild(4, 15);
        pkmn.CurrentHp = pkmn.MaxHp - 10;
        pkmn.CurrentExp = 30;
        int oldAttack = pkmn.Stats.Attack;
        Assert.Equal(0, EvolutionChecker.CheckLevelUp(pkmn));

        Assert.True(ItemEffects.Apply("rare_candy", pkmn).success);

        Assert.Equal(16, pkmn.Level);
        // The candy clears the progress exp and takes the requirement for level 16. HP keeps the
        // same 10-point gap below the new maximum, so damage carries over.
        Assert.Equal(0, pkmn.CurrentExp);
        Assert.Equal(_dm.GetExpToNextLevel("medium-slow", 16), pkmn.ExpToNextLevel);
        Assert.Equal(pkmn.MaxHp - 10, pkmn.CurrentHp);
        Assert.True(pkmn.Stats.Attack >= oldAttack);
        // CheckLevelUp returns the dex number to evolve into, or 0 for none, and Evolve takes that
        // number. Evolving also keeps the 10 points of damage.
        Assert.Equal(5, EvolutionChecker.CheckLevelUp(pkmn));

        EvolutionChecker.Evolve(pkmn, 5);
        Assert.Equal("Charmeleon", pkmn.SpeciesName);
        Assert.Equal(pkmn.MaxHp - 10, pkmn.CurrentHp);
    }

    [Fact]
    public void LevelUpAndTmLearnsetsAreReadBySpecies()
    {
        // GetMovesAtLevel matches the exact level only, so level 6 yields nothing.
        // GetAllLearnableMoves gathers every move up to the level in list order, and an unknown
        // species gives an empty list rather than an error.
        Assert.Equal(new[] { "Quick Attack" }, _dm.GetMovesAtLevel("Charmander", 7));
        Assert.Empty(_dm.GetMovesAtLevel("Charmander", 6));
        Assert.Equal(new[] { "Headbutt" }, _dm.GetLevelUpMoves("Ivysaur", 16));
        Assert.Equal(new[] { "Tackle", "Sand Attack", "Gust" }, _dm.GetAllLearnableMoves("Pidgey", 8));
        Assert.Empty(_dm.GetAllLearnableMoves("Nobody", 50));

        Assert.True(_dm.CanLearnTm("Squirtle", "Surf"));
        // TM compatibility ignores case in both the species and the move name.
        Assert.True(_dm.CanLearnTm("squirtle", "surf"));
        Assert.False(_dm.CanLearnTm("Charmander", "Surf"));
        Assert.False(_dm.CanLearnTm("Nobody", "Cut"));
        Assert.Equal("Headbutt", _dm.GetItem("tm01").TmMove);
    }

    [Fact]
    public void TheRockSmashRockOnRoute1CanDropItsOranBerry()
    {
        // The rock's one drop comes at 50 %: over 40 smashes it drops at least once.
        var hm = new TorvaNo.Systems.HMObjectManager();
        // The manager gets a fresh Node2D as its host node, with no overworld scene.
        hm.Initialize(new Godot.Node2D());
        bool dropped = false;
        for (int i = 0; i < 40 && !dropped; i++)
        {
            // Chunk (3,0), tile (36,30). ResetRemovals puts the rock back after each smash. At 50
            // % per smash, 40 misses in a row has odds of 0.5^40, about 1 in 10^12, and the loop
            // stops at the first drop.
            dropped = hm.RemoveObject(new Godot.Vector2I(3, 0), 36, 30).Contains(("oran_berry", 1));
            hm.ResetRemovals();
        }
        Assert.True(dropped);
    }

    [Fact]
    public void AMissingOrMalformedFileEmptiesOnlyItsOwnTable()
    {
        // A unique temp folder holds a damaged copy, so the shipped files are never changed.
        string dir = Path.Combine(Path.GetTempPath(), "torvano-data-" + Guid.NewGuid().ToString("N"));
        try
        {
            CopyDir(Path.Combine(GameData.GameDir, "data"), Path.Combine(dir, "data"));
            File.Delete(Path.Combine(dir, "data", "species.json"));
            // Truncated JSON makes the items table fail to parse, while species.json is missing
            // entirely.
            File.WriteAllText(Path.Combine(dir, "data", "items.json"), "[ { \"id\": ");
            Godot.FileSystem.ResourceDir = dir;

            _dm.LoadAll();

            // Each broken file empties only its own table. Species lookups give null and
            // CreateWild returns null. Items are empty and ResolveItemId gives 0. Moves still
            // load.
            Assert.Null(_dm.GetSpecies(1));
            Assert.Empty(_dm.AllItems);
            Assert.Equal(0, _dm.ResolveItemId("potion"));
            Assert.Null(DaldedorFactory.CreateWild(1, 5));
            Assert.Equal("Tackle", _dm.GetMove(33).Name);
        }
        finally
        {
            GameData.Load();
            Directory.Delete(dir, true);
        }
    }

    private static void CopyDir(string from, string to)
    {
        // Each path is mapped by swapping the source root for the target root. Directories are
        // made before the files are copied, and the root itself is created in case it has no
        // subdirectories.
        foreach (var d in Directory.GetDirectories(from, "*", SearchOption.AllDirectories))
            Directory.CreateDirectory(d.Replace(from, to));
        Directory.CreateDirectory(to);
        foreach (var f in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
            File.Copy(f, f.Replace(from, to));
    }
}
