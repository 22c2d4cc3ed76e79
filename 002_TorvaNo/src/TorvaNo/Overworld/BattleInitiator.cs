/*
 * Runs the overworld side of battles: it locks player input, plays a flash-and-fade transition on
 * the shared fade rectangle, builds a battle engine, pushes a BattleScreen, then polls once per
 * frame until no UI screen is open before applying the result. Trainer fights come through
 * HandleTrainerApproach, which shows an emote, walks the trainer toward the player and plays its
 * dialog before calling StartTrainerBattle; wild fights enter through StartWildBattle. After a
 * loss HandleBlackout heals and warps the player; after any other result CheckPostBattleEvolutions
 * and FadeBackToOverworld run. Finished battles clear InBattle, unlock input and raise
 * BattleEnded, while aborted or skipped trainer battles only clear InBattle and unlock input.
 * Initialize must run first, because the instance methods use the references it stores.
 */
using Godot;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TorvaNo.Battle;
using TorvaNo.Data;
using TorvaNo.Systems;
using TorvaNo.UI;

namespace TorvaNo.Overworld;

/// <summary>
/// Handles wild encounters, battle transitions, and post-battle events.
/// </summary>
public partial class BattleInitiator : Node
{
    /// <summary>
    /// These stay null until Initialize runs; the story and HM references are used through ?. and
    /// may be left null, while the player, world and fade references are dereferenced directly.
    /// </summary>
    private PlayerController _player;
    private WorldManager _worldManager;
    private ColorRect _fadeRect;
    private NpcManager _npcManager;
    private StoryEventHandler _storyEventHandler;
    private StoryManager _storyManager;
    private HMObjectManager _hmObjectManager;

    /// <summary>
    /// Set at the start of StartTrainerBattle and StartWildBattle and cleared on every exit path;
    /// HandleTrainerApproach only locks input.
    /// </summary>
    public bool InBattle { get; private set; }

    /// <summary>
    /// Raised after blackout handling or after evolutions and the fade-back, but not when a trainer
    /// battle is abandoned or skipped.
    /// </summary>
    public event Action BattleEnded;

    public void Initialize(
        PlayerController player,
        WorldManager world,
        ColorRect fadeRect,
        NpcManager npcs,
        StoryEventHandler storyEvents,
        StoryManager storyManager,
        HMObjectManager hmObjects)
    {
        _player = player;
        _worldManager = world;
        _fadeRect = fadeRect;
        _npcManager = npcs;
        _storyEventHandler = storyEvents;
        _storyManager = storyManager;
        _hmObjectManager = hmObjects;
    }

    /// <summary>
    /// Read from OverworldScene.Player on every access; only HealParty and
    /// CheckPostBattleEvolutions check it for null.
    /// </summary>
    private static PlayerData Player => OverworldScene.Player;

    /// <summary>
    /// Trainer approach: "!" emote -> walk up to player -> dialog -> battle.
    /// </summary>
    public async void HandleTrainerApproach(NpcEntity trainer)
    {
        _player.SetInputLocked(true);

        var npc = trainer;
        var def = npc.Definition;
        // Built from the player's chunk and the trainer's definition tile, e.g. chunk (2,-1) and
        // tile (5,7) give "2,-1_5_7"; the same key goes into DefeatedTrainers and the story
        // checks.
        string trainerKey = $"{_player.ChunkCoord.X},{_player.ChunkCoord.Y}_{def.TileX}_{def.TileY}";

        // "!" emote above trainer
        var emote = new Label
        {
            Text = "!",
            HorizontalAlignment = HorizontalAlignment.Center,
            Position = new Vector2(3, -14),
            ZIndex = 20
        };
        emote.AddThemeFontSizeOverride("font_size", 14);
        emote.AddThemeColorOverride("font_color", Colors.Red);
        // Parented to the trainer, so the offset (3,-14) is relative to the trainer node.
        trainer.AddChild(emote);

        // Pause to let player see the "!" emote
        await ToSignal(GetTree().CreateTimer(0.6), SceneTreeTimer.SignalName.Timeout);
        emote.QueueFree();

        // Walk trainer toward player (stop 1 tile away)
        var chunk = _worldManager.GetChunk(_player.ChunkCoord);
        var approachDir = npc.FacingDir;
        // Compute expected position directly (avoids IsMoving timing issues)
        var targetTile = _player.LocalTile - approachDir;
        // With no loaded chunk the trainer does not walk and goes straight to facing and dialog.
        if (chunk != null)
        {
            // Caps the walk at 12 steps so the loop ends even if the stop tile is never reached.
            const int maxSteps = 12;
            for (int steps = 0; npc.TilePos != targetTile && steps < maxSteps; steps++)
            {
                var nextTile = npc.TilePos + approachDir;
                // Stop if next tile is player or not walkable
                if (nextTile == _player.LocalTile ||
                    !chunk.IsTileWalkable(nextTile.X, nextTile.Y))
                    break;

                // Tile coordinates are local to the chunk, so the world position is the chunk
                // origin plus tile times TileSize on each axis.
                var worldPos = chunk.Position + new Vector2(nextTile.X * GameConstants.TileSize, nextTile.Y * GameConstants.TileSize);
                npc.MoveToTile(worldPos, nextTile, 0.2f);
                // Wait for movement to complete
                while (npc.IsMoving)
                    await ToSignal(GetTree(), SceneTree.SignalName.ProcessFrame);
            }
        }

        // Face player and play dialog
        npc.FaceDirection(approachDir);

        var lines = npc.GetDialogLines();
        // A trainer with no dialog lines goes straight into battle.
        if (lines.Length > 0)
        {
            UIManager.Instance.PushScreen(new DialogBox(lines));
            // Waits until every screen is closed, not only this dialog.
            while (UIManager.Instance.IsAnyScreenOpen)
                await ToSignal(GetTree(), SceneTree.SignalName.ProcessFrame);
        }

        StartTrainerBattle(npc, trainerKey);
    }

    public async void StartTrainerBattle(NpcEntity npc, string trainerKey, bool useRematchTeam = false)
    {
        InBattle = true;
        _player.SetInputLocked(true);

        var def = npc.Definition;
        // Rematch team if requested and defined; otherwise the scaled team once the player holds
        // at least 8 badges in total and one exists; otherwise the base team, e.g. no rematch, 8
        // badges and a ScaledTeam picks ScaledTeam.
        var team = useRematchTeam && def.RematchTeam != null ? def.RematchTeam
                 : (def.ScaledTeam != null && Player.TotalBadgeCount >= 8 ? def.ScaledTeam : def.Team);
        var trainerParty = new List<DaldedorInstance>();
        foreach (var entry in team)
        {
            var species = DataManager.Instance.GetSpecies(entry.Species);
            // Species missing from the data are dropped, so the trainer can field fewer Daldedor
            // than its definition lists.
            if (species == null) continue;
            // Trainer Daldedor are built with the wild factory from species id and level only, and
            // each fielded species is marked seen.
            var daldedor = DaldedorFactory.CreateWild(species.Id, entry.Level);
            trainerParty.Add(daldedor);
            Player.MarkSeen(species.Id);
        }

        // With nothing left the battle is abandoned: the trainer is not marked defeated and
        // BattleEnded is not raised.
        if (trainerParty.Count == 0)
        {
            InBattle = false;
            _player.SetInputLocked(false);
            GD.PrintErr($"Trainer {def.Name}: no valid Daldedor in team");
            return;
        }

        string trainerName = def.Name ?? "Trainer";
        GD.Print($"Trainer battle: {trainerName} ({trainerParty.Count} Daldedor)");

        // Gym/Elite battles can't be skipped
        bool isBossBattle = def.Badge >= 0;
        // Skipping marks the trainer defeated and runs the story checks as a win would, but gives
        // no prize money, badge or item and plays no transition.
        if (Player.Options.SkipTrainerBattles && !isBossBattle)
        {
            Player.DefeatedTrainers.Add(trainerKey);
            _storyEventHandler?.CheckTrainerDefeated(trainerKey, _player.ChunkCoord, def.StoryTag);
            _storyManager?.CheckObjectiveChanged();
            GD.Print($"[DEBUG] Skipped trainer battle: {trainerName} (key={trainerKey})");
            InBattle = false;
            _player.SetInputLocked(false);
            return;
        }

        // The transition leaves the screen opaque black, so the battle screen is pushed behind
        // black and revealed by the fade-in below.
        await PlayBattleTransition();

        // A new list holding the same Daldedor objects, so changes to the list itself stay out of
        // Player.Party.
        var playerParty = new List<DaldedorInstance>(Player.Party);
        BattleFormat trainerFormat = null;
        // A format is only built for more than one active per side; otherwise null is passed to
        // the engine.
        if (def.ActivePerSide > 1)
        {
            trainerFormat = new BattleFormat { ActivePerSide = def.ActivePerSide };
        }
        var engine = Battle.BattleEngine.StartTrainerBattle(playerParty, trainerParty, trainerName, trainerFormat);

        UIManager.Instance.PushScreen(new BattleScreen(engine));

        var fadeIn = CreateTween();
        fadeIn.TweenProperty(_fadeRect, "color:a", 0.0f, 0.3f);

        // The result is only read once the battle screen and anything pushed above it are closed.
        while (UIManager.Instance.IsAnyScreenOpen)
            await ToSignal(GetTree(), SceneTree.SignalName.ProcessFrame);

        if (engine.State.Result == BattleResultType.Win)
        {
            Player.DefeatedTrainers.Add(trainerKey);
            GD.Print($"Trainer defeated: {trainerName} (key={trainerKey})");
            _storyEventHandler?.CheckTrainerDefeated(trainerKey, _player.ChunkCoord, def.StoryTag);

            if (engine.State.PrizeMoney > 0)
            {
                Player.Money += engine.State.PrizeMoney;
                GD.Print($"Prize money: +${engine.State.PrizeMoney} (total: ${Player.Money})");
            }

            // Award badge
            if (def.Badge >= 0 && def.Badge < 8)
            {
                Player.KantoBadges[def.Badge] = true;
                EventSystem.SetFlag($"beat_gym_{def.Badge}");
                GD.Print($"Kanto badge {def.Badge} earned!");
            }
            else if (def.Badge >= 8 && def.Badge < 16)
            {
                Player.JohtoBadges[def.Badge - 8] = true;
                EventSystem.SetFlag($"beat_gym_{def.Badge}");
                GD.Print($"Johto badge {def.Badge - 8} earned!");
            }
            else if (def.Badge >= 16 && def.Badge < 24)
            {
                Player.HoennBadges[def.Badge - 16] = true;
                EventSystem.SetFlag($"beat_gym_{def.Badge}");
                GD.Print($"Hoenn badge {def.Badge - 16} earned!");
            }
            else if (def.Badge >= 24 && def.Badge < 32)
            {
                Player.SinnohBadges[def.Badge - 24] = true;
                EventSystem.SetFlag($"beat_gym_{def.Badge}");
                GD.Print($"Sinnoh badge {def.Badge - 24} earned!");
            }
            else if (def.Badge >= 32 && def.Badge < 40)
            {
                Player.OrreBadges[def.Badge - 32] = true;
                EventSystem.SetFlag($"beat_gym_{def.Badge}");
                GD.Print($"Orre badge {def.Badge - 32} earned!");
            }
            else if (def.Badge >= 40 && def.Badge < 48)
            {
                Player.SeviiBadges[def.Badge - 40] = true;
                EventSystem.SetFlag($"beat_gym_{def.Badge}");
                GD.Print($"Sevii badge {def.Badge - 40} earned!");
            }

            // Runs after the badge is set, so objective checks see it.
            _storyManager?.CheckObjectiveChanged();

            // Give item after battle (once only)
            if (!string.IsNullOrEmpty(def.GiveItemId))
            {
                // Keyed on the NPC's chunk and definition tile, so one trainer gives its item at
                // most once even across rematches.
                string giveItemFlag = $"received_{npc.ChunkCoord.X},{npc.ChunkCoord.Y}_{def.TileX}_{def.TileY}";
                if (!EventSystem.HasFlag(giveItemFlag))
                {
                    var itemData = DataManager.Instance.GetItem(def.GiveItemId);
                    string itemName = itemData?.Name ?? def.GiveItemId;
                    // If the item lookup returns null, the name falls back to the id and the
                    // category to Items.
                    Player.Bag.AddItem(itemData?.Category ?? ItemCategory.Items, def.GiveItemId, def.GiveItemQuantity);
                    EventSystem.SetFlag(giveItemFlag);
                    UIManager.Instance.PushScreen(new DialogBox(new[] { $"Received {itemName}!" }));
                    while (UIManager.Instance.IsAnyScreenOpen)
                        await ToSignal(GetTree(), SceneTree.SignalName.ProcessFrame);
                }
            }
        }

        // Only Lose leads to blackout; every other result goes through the evolution check and the
        // fade-back.
        if (engine.State.Result == BattleResultType.Lose)
        {
            await HandleBlackout();
            InBattle = false;
            _player.SetInputLocked(false);
            BattleEnded?.Invoke();
        }
        else
        {
            await CheckPostBattleEvolutions();
            await FadeBackToOverworld();
            InBattle = false;
            _player.SetInputLocked(false);
            BattleEnded?.Invoke();
        }
    }

    public async void StartWildBattle(DaldedorInstance wild)
    {
        InBattle = true;
        _player.SetInputLocked(true);
        // The wild species is marked seen before the transition, whatever the outcome.
        Player.MarkSeen(wild.SpeciesDexNumber);

        await PlayBattleTransition();

        var playerParty = new List<DaldedorInstance>(Player.Party);
        // A missing chunk, map data or properties means no cave flag and no map weather.
        var mapProps = _worldManager.GetChunk(_player.ChunkCoord)?.MapData?.Properties;
        bool isNight = TimeSystem.IsNight;
        bool isSurfing = _player.IsSurfing;
        bool isCave = mapProps?.IsCave ?? false;
        var engine = Battle.BattleEngine.StartWildBattle(playerParty, wild, isNight, isSurfing, isCave);

        // Apply map weather to the battle
        var weather = MapWeatherToBattleWeather(mapProps?.WeatherType);
        // Only a recognised map weather replaces what the engine set up.
        if (weather != Weather.None)
        {
            engine.State.CurrentWeather = weather;
            engine.State.WeatherTurns = 0;
        }

        UIManager.Instance.PushScreen(new BattleScreen(engine));

        var fadeIn = CreateTween();
        fadeIn.TweenProperty(_fadeRect, "color:a", 0.0f, 0.3f);

        while (UIManager.Instance.IsAnyScreenOpen)
            await ToSignal(GetTree(), SceneTree.SignalName.ProcessFrame);

        // Prize money is added for every result, Lose included, so a blackout then halves the new
        // total, e.g. 100 plus 20 becomes 120 and 60 is lost.
        if (engine.State.PrizeMoney > 0)
        {
            Player.Money += engine.State.PrizeMoney;
            GD.Print($"Wild battle money: +${engine.State.PrizeMoney} (total: ${Player.Money})");
        }

        // A caught Daldedor joins the party, or the first box with room once the party is full.
        if (engine.State.Result == BattleResultType.Caught)
        {
            Player.MarkCaught(wild.SpeciesDexNumber);
            // Below MaxPartySize the catch is appended; otherwise boxes are scanned from 0 and it
            // goes into the first empty slot found, since FirstEmptySlot returns a negative value
            // for a full box.
            if (Player.Party.Count < GameConstants.MaxPartySize)
                Player.Party.Add(wild);
            else
                for (int box = 0; box < BoxStorage.BoxCount; box++)
                {
                    int slot = Player.Box.FirstEmptySlot(box);
                    if (slot >= 0) { Player.Box.Set(box, slot, wild); break; }
                }
        }

        if (engine.State.Result == BattleResultType.Lose)
        {
            await HandleBlackout();
            InBattle = false;
            _player.SetInputLocked(false);
            BattleEnded?.Invoke();
        }
        else
        {
            await CheckPostBattleEvolutions();
            await FadeBackToOverworld();
            InBattle = false;
            _player.SetInputLocked(false);
            BattleEnded?.Invoke();
        }
    }

    public static void HealParty()
    {
        if (Player?.Party == null) return;

        // Happiness is updated before the party is restored.
        HappinessManager.OnHealAtCenter(Player.Party);

        foreach (var daldedor in Player.Party)
        {
            // Fainted members are revived too, because HP is set straight to MaxHp; null move
            // slots are skipped.
            daldedor.CurrentHp = daldedor.MaxHp;
            daldedor.Status = StatusCondition.None;
            foreach (var move in daldedor.Moves)
            {
                if (move != null)
                    move.CurrentPp = move.MaxPp;
            }
        }
        GD.Print("Party fully healed");
    }

    /// <summary>
    /// Handle blackout: lose half money, dialog, heal, warp to last PokeCenter.
    /// </summary>
    public async Task HandleBlackout()
    {
        // Lose half money (Gen 5 style)
        int lost = Player.Money / 2;
        // Integer division rounds the loss down, e.g. 301 loses 150 and keeps 151; 0 or 1 money
        // loses nothing, so the shorter message is shown.
        Player.Money -= lost;
        GD.Print($"Blackout: Lost ${lost}, remaining ${Player.Money}");

        // Show blackout dialog
        string[] msg = lost > 0
            ? new[] { $"{Player.PlayerName} is out of usable Daldedor!", $"{Player.PlayerName} panicked and lost ${lost}...", $"{Player.PlayerName} blacked out!" }
            : new[] { $"{Player.PlayerName} is out of usable Daldedor!", $"{Player.PlayerName} blacked out!" };
        UIManager.Instance.PushScreen(new DialogBox(msg));
        while (UIManager.Instance.IsAnyScreenOpen)
            await ToSignal(GetTree(), SceneTree.SignalName.ProcessFrame);

        HealParty();

        // Fade to black
        var fade = CreateTween();
        // Healing happens after the dialog closes and before this fade starts.
        fade.TweenProperty(_fadeRect, "color", new Color(0, 0, 0, 1), 0.5f);
        await ToSignal(fade, Tween.SignalName.Finished);

        _hmObjectManager?.ResetRemovals();

        // Determine last PokeCenter location
        var center = Player.LastDaldedorCenter;
        var chunkCoord = new Vector2I(center.MapX, center.MapY);
        var localTile = new Vector2I(center.TileX, center.TileY);

        // Disable camera smoothing to prevent lingering panning
        var cam = _player.GetNodeOrNull<Camera2D>("OverworldCamera");
        if (cam != null) cam.PositionSmoothingEnabled = false;

        // Warp behind the black screen
        if (chunkCoord.X < -30)
        {
            _worldManager.WarpToInterior(chunkCoord);
        }
        else
        {
            _worldManager.ReturnToOverworld(chunkCoord);
        }
        _player.SetSurfing(false);
        _player.WarpTo(chunkCoord, localTile);

        // Snap camera directly to target after chunks are loaded
        cam?.ForceUpdateScroll();

        // Wait briefly on black screen before fading in,
        // so chunk nodes have time to initialize and render
        await ToSignal(GetTree().CreateTimer(0.2f, true, false, false), SceneTreeTimer.SignalName.Timeout);

        if (cam != null) cam.PositionSmoothingEnabled = true;

        var fadeIn = CreateTween();
        fadeIn.TweenProperty(_fadeRect, "color:a", 0f, 0.4f);
        await ToSignal(fadeIn, Tween.SignalName.Finished);

        GD.Print($"Blacked out: warped to {center.Name} ({center.MapX},{center.MapY})");
    }

    /// <summary>
    /// Matching is exact and case-sensitive; null and unknown strings give Weather.None.
    /// </summary>
    internal static Weather MapWeatherToBattleWeather(string weatherType) => weatherType switch
    {
        "rain" => Weather.Rain,
        "sun" => Weather.Sun,
        "sandstorm" => Weather.Sandstorm,
        "hail" => Weather.Hail,
        _ => Weather.None
    };

    public async Task CheckPostBattleEvolutions()
    {
        if (Player?.Party == null) return;
        foreach (var daldedor in Player.Party)
        {
            // Fainted Daldedor are never offered an evolution.
            if (daldedor.IsFainted) continue;
            // Party members are checked in party order, one screen at a time.
            int targetDex = EvolutionChecker.CheckLevelUp(daldedor);
            // A value of 0 or less means no evolution. Each evolution screen must close before the
            // next Daldedor is checked.
            if (targetDex > 0)
            {
                GD.Print($"Evolution triggered: {daldedor.DisplayName} -> dex #{targetDex}");
                UIManager.Instance.PushScreen(new EvolutionScreen(daldedor, targetDex));
                while (UIManager.Instance.IsAnyScreenOpen)
                    await ToSignal(GetTree(), SceneTree.SignalName.ProcessFrame);
            }
        }
    }

    private async Task PlayBattleTransition()
    {
        // Three white flashes of 0.08 s with 0.06 s gaps, a 0.3 s quad fade to black and a 0.3 s
        // hold take about 1.02 s.
        _fadeRect.Color = new Color(0, 0, 0, 0);
        for (int i = 0; i < 3; i++)
        {
            _fadeRect.Color = new Color(1, 1, 1, 0.85f);
            await ToSignal(GetTree().CreateTimer(0.08), SceneTreeTimer.SignalName.Timeout);
            _fadeRect.Color = new Color(1, 1, 1, 0);
            await ToSignal(GetTree().CreateTimer(0.06), SceneTreeTimer.SignalName.Timeout);
        }
        var tween = CreateTween();
        tween.TweenProperty(_fadeRect, "color", new Color(0, 0, 0, 1), 0.3f).SetTrans(Tween.TransitionType.Quad);
        await ToSignal(tween, Tween.SignalName.Finished);
        await ToSignal(GetTree().CreateTimer(0.3), SceneTreeTimer.SignalName.Timeout);
    }

    private async Task FadeBackToOverworld()
    {
        // Input is locked again here; callers unlock it after this returns.
        _player.SetInputLocked(true);

        var tween = CreateTween();
        tween.TweenProperty(_fadeRect, "color", new Color(0, 0, 0, 1), 0.2f);
        await ToSignal(tween, Tween.SignalName.Finished);

        var tween2 = CreateTween();
        // Only alpha is tweened, so the rect ends as transparent black, ready for the next
        // transition.
        tween2.TweenProperty(_fadeRect, "color:a", 0f, 0.25f);
        await ToSignal(tween2, Tween.SignalName.Finished);
    }
}
