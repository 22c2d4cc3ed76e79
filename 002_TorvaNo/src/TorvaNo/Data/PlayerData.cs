using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Serialization;

namespace TorvaNo.Data;

/// <summary>
/// Root of the player's save state. Members marked JsonIgnore are derived or kept elsewhere and are
/// not written to the save.
/// </summary>
public class PlayerData
{
	public int PlayerGender { get; set; }
	public string PlayerName { get; set; } = "GOLD";
	public int Money { get; set; } = 3000;
	public int TrainerId { get; set; } = 12345;
	/// <summary>
	/// Not serialized here; the save stores play time separately as seconds.
	/// </summary>
	[System.Text.Json.Serialization.JsonIgnore]
	public TimeSpan PlayTime { get; set; }

	// Party
	public List<DaldedorInstance> Party { get; set; } = new();

	// Inventory
	public Inventory Bag { get; set; } = new();

	// Storage
	public BoxStorage Box { get; set; } = new();

	// Badges (8 per region, 48 total)
	public bool[] JohtoBadges { get; set; } = new bool[8];
	public bool[] KantoBadges { get; set; } = new bool[8];
	public bool[] HoennBadges { get; set; } = new bool[8];
	public bool[] SinnohBadges { get; set; } = new bool[8];
	public bool[] OrreBadges { get; set; } = new bool[8];
	public bool[] SeviiBadges { get; set; } = new bool[8];

	/// <summary>
	/// Recomputed on every read from the six badge arrays, so it never goes stale. With all eight
	/// Johto badges set it returns 8.
	/// </summary>
	[System.Text.Json.Serialization.JsonIgnore]
	public int TotalBadgeCount =>
		JohtoBadges.Count(b => b) +
		KantoBadges.Count(b => b) +
		HoennBadges.Count(b => b) +
		SinnohBadges.Count(b => b) +
		OrreBadges.Count(b => b) +
		SeviiBadges.Count(b => b);

	/// <summary>Trainers beaten so they can't rebattle.</summary>
	public HashSet<string> DefeatedTrainers { get; set; } = new();

	// Fly destinations
	public FlySpotData LastDaldedorCenter { get; set; } = new()
	{
		Name = "Viridian City",
		MapX = 3, MapY = -1,
		TileX = 26, TileY = 27
	};
	/// <summary>
	/// Keyed by "mapX,mapY", as built in RecordFlySpot, so each map holds at most one destination.
	/// </summary>
	public Dictionary<string, FlySpotData> FlySpots { get; set; } = new();

	/// <summary>Returns fly spots sorted alphabetically by name.</summary>
	public List<FlySpotData> GetFlyDestinations()
	{
		var list = new List<FlySpotData>(FlySpots.Values);
		// The sort ignores case, so "pallet town" and "Pallet Town" sort next to each other.
		list.Sort((a, b) => string.Compare(a.Name, b.Name, StringComparison.OrdinalIgnoreCase));
		return list;
	}

	/// <summary>Auto-record a fly destination when visiting a town/city. Uses canonical name from database.</summary>
	public void RecordFlySpot(int mapX, int mapY)
	{
		// Example: map (3,-1) gives key "3,-1". The key has to match the format used in FlySpots.
		string key = $"{mapX},{mapY}";
		// Don't overwrite if already recorded
		if (FlySpots.ContainsKey(key)) return;

		// A map with no canonical entry is skipped, so only known towns become fly destinations.
		var canonical = FlyDatabase.GetCanonical(mapX, mapY);
		if (canonical != null)
			FlySpots[key] = canonical;
	}

	// Pokedex
	public HashSet<int> PokedexSeen { get; set; } = new();
	public HashSet<int> PokedexCaught { get; set; } = new();

	[System.Text.Json.Serialization.JsonIgnore] public int DaldedorSeen => PokedexSeen.Count;
	[System.Text.Json.Serialization.JsonIgnore] public int DaldedorCaught => PokedexCaught.Count;

	public bool HasSeen(int dexNumber) => PokedexSeen.Contains(dexNumber);
	public bool HasCaught(int dexNumber) => PokedexCaught.Contains(dexNumber);
	public void MarkSeen(int dexNumber) => PokedexSeen.Add(dexNumber);
	/// <summary>
	/// A caught entry is always seen too, so the caught count can never exceed the seen count.
	/// </summary>
	public void MarkCaught(int dexNumber)
	{
		PokedexCaught.Add(dexNumber);
		PokedexSeen.Add(dexNumber);
	}

	// Game stats
	public float EncounterRateModifier { get; set; } = 1.0f;

	// Bag
	public int RepelStepsRemaining { get; set; } = 0;
	public string? LastRepelUsed { get; set; } = null;

	/// <summary>Set of collected item ball IDs (e.g. "npc:32:2:27"), so they don't respawn.</summary>
	public HashSet<string> CollectedItemBalls { get; set; } = new();

	public HashSet<string> EventFlags { get; set; } = new();

	/// <summary>Restock bag with 50 of each item and 1 of each key item.</summary>
	public static void RestockBag(PlayerData data)
	{
		// With no item database loaded, the bag is left untouched.
		if (DataManager.Instance == null) return;
		foreach (var item in DataManager.Instance.AllItems)
		{
			if (item.Category == ItemCategory.KeyItems)
			{
				// Key items are added only when missing, so repeated restocks don't stack them.
				if (!data.Bag.KeyItems.Contains(item.Id))
					data.Bag.AddItem(ItemCategory.KeyItems, item.Id, 1);
			}
			else
			{
				// Sets the count to exactly 50 rather than adding, so items above 50 are lowered
				// to 50.
				data.Bag.GetPocket(item.Category)[item.Id] = 50;
			}
		}
	}

	/// <summary>Create a fresh new game: empty party, no badges, a single Potion,
	/// and Pallet Town as the last Daldedor Center.</summary>
	public static PlayerData CreateNewGame(string playerName = "GOLD")
	{
		var data = new PlayerData
		{
			PlayerName = playerName,
			Money = 3000,
		};

		// Replaces the Viridian City default from the property initializer.
		data.LastDaldedorCenter = new FlySpotData { Name = "Pallet Town", MapX = 3, MapY = 1, TileX = 15, TileY = 15 };

		// Start with 1 Potion
		data.Bag.AddItem(ItemCategory.Medicine, "potion", 1);

		return data;
	}

	/// <summary>Move all party Daldedor to box storage; any that don't fit stay in the party.</summary>
	public void MovePartyToBox()
	{
		// Declared outside the loop so each creature resumes at the box where the last one went,
		// not at box 0.
		int boxIndex = 0;
		int placedCount = 0;
		foreach (var mon in Party)
		{
			bool placed = false;
			// Searches boxes 0 to 17. Each inner scan starts from the current box, not from the
			// last slot used.
			for (; boxIndex < BoxStorage.BoxCount; boxIndex++)
			{
				int slot = Box.FirstEmptySlot(boxIndex);
				if (slot >= 0)
				{
					Box.Set(boxIndex, slot, mon);
					placed = true;
					placedCount++;
					break;
				}
			}
			// Once all boxes are full, the remaining creatures are not placed anywhere and stay
			// in the party.
			if (!placed) break;
		}
		Party.RemoveRange(0, placedCount);
	}

	/// <summary>Create a test game with a full party, a stocked bag, and 15 Daldedor in box 1.</summary>
	public static PlayerData CreateTestData()
	{
		var data = new PlayerData();

		// Party
		var starter1 = DaldedorFactory.Create(155, 13, new[] { "Ember", "Smokescreen", "Cut", "Strength" });
		data.Party.Add(starter1);

		var starter2 = DaldedorFactory.Create(16, 17, new[] { "Gust", "Sand Attack", "Fly", "Tackle" });
		data.Party.Add(starter2);

		var starter3 = DaldedorFactory.Create(131, 30, new[] { "Surf", "Waterfall", "Ice Beam", "Body Slam" });
		data.Party.Add(starter3);

		var starter4 = DaldedorFactory.Create(25, 25, new[] { "Thunderbolt", "Quick Attack", "Double Team", "Thunder" });
		data.Party.Add(starter4);

		var starter5 = DaldedorFactory.Create(74, 20, new[] { "Rock Smash", "Rock Throw", "Defense Curl", "Magnitude" });
		data.Party.Add(starter5);

		var starter6 = DaldedorFactory.Create(73, 30, new[] { "Whirlpool", "Surf", "Poison Jab", "Constrict" });
		data.Party.Add(starter6);

		// Fill bag with 50 of each item and 1 of each key item
		if (DataManager.Instance != null)
		{
			foreach (var item in DataManager.Instance.AllItems)
			{
				if (item.Category == ItemCategory.KeyItems)
				{
					// Unlike RestockBag, this uses AddItem for both cases, so the counts are added
					// rather than set.
					data.Bag.AddItem(ItemCategory.KeyItems, item.Id, 1);
				}
				else
				{
					data.Bag.AddItem(item.Category, item.Id, 50);
				}
			}
		}

		// Fill Box 1 with 15 Daldedor
		int[] boxDexNumbers = { 1, 4, 7, 10, 13, 43, 60, 63, 66, 74, 92, 129, 147, 152, 158 };
		for (int i = 0; i < boxDexNumbers.Length; i++)
		{
			// Levels rise by 3 per slot: the first is 10 and the 15th is 10 + 14*3 = 52.
			int level = 10 + i * 3;
			var mon = DaldedorFactory.CreateWild(boxDexNumbers[i], level);
			// A null result leaves that box slot empty, and the later creatures keep their own
			// slot index.
			if (mon != null)
				data.Box.Set(0, i, mon);
		}

		// Johto badges
		for (int i = 0; i < 8; i++)
			data.JohtoBadges[i] = true;

		// Seed Pokedex: caught entries (also marked seen)
		data.MarkCaught(155);
		data.MarkCaught(16);
		data.MarkCaught(131);
		data.MarkCaught(25);
		data.MarkCaught(74);
		data.MarkCaught(73);
		data.MarkCaught(41);

		// Seen-only entries
		data.MarkSeen(152);
		data.MarkSeen(158);
		data.MarkSeen(161);
		data.MarkSeen(163);
		data.MarkSeen(165);

		data.MarkSeen(10);
		data.MarkSeen(13);

		return data;
	}

	// Options
	public GameOptions Options { get; set; } = new();
}

/// <summary>
/// Player-adjustable settings, saved with the player data.
/// </summary>
public class GameOptions
{
	public TextSpeed TextSpeed { get; set; } = TextSpeed.Medium;
	public BattleStyle BattleStyle { get; set; }
	public SoundMode SoundMode { get; set; }
	public bool BattleAnimations { get; set; } = true;
	public bool SkipTrainerBattles { get; set; }
	public float MusicVolume { get; set; } = 1.0f;
	public float SfxVolume { get; set; } = 1.0f;
	public bool ShowObjectiveHud { get; set; } = true;
	public bool ShowFollower { get; set; } = true;
	public bool NoClip { get; set; } = false;
	public bool ScreenShake { get; set; } = true;
}
