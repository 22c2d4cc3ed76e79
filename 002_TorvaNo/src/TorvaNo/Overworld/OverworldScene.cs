/*
 * Runs the main overworld. At startup it checks for the launcher's command-line token, then loads
 * game data and either a save or a new game. It builds the world, player, camera and screen
 * overlays, and defers the world load and subsystem creation by one call so that every node the
 * subsystems need already exists. Tile arrivals, input events and map changes then flow through
 * this scene to the warp, puzzle, trainer, encounter, story and fly handlers. A shared
 * `_isWarping` flag and the battle state hold input and movement off while a transition runs.
 * Static members expose the live player, entity layer and follower to code that has no scene
 * reference.
 */
using TorvaNo.Data;
using TorvaNo.Systems;
using TorvaNo.UI;
using Godot;
using System;
using System.Collections.Generic;

namespace TorvaNo.Overworld
{
    /// <summary>
    /// Main overworld scene. Manages world chunks, player, camera, HUD overlay.
    /// Subsystems: EncounterSystem, FieldMoveSystem, BattleInitiator, NpcInteractionHandler.
    /// </summary>
    public partial class OverworldScene : Node2D
    {
        /// <summary>
        /// StartGame overwrites both of these in either branch, save or new game, so these initial
        /// values are replaced before DeferredWorldLoad reads them.
        /// </summary>
        [Export] public Vector2I StartChunk { get; set; } = new Vector2I(3, -1);
        [Export] public Vector2I StartTile { get; set; } = new Vector2I(24, 20);

        private WorldManager _worldManager;
        private PlayerController _player;
        private Camera2D _camera;
        private Label _locationLabel;
        private Label _debugLabel;
        private Label _repelLabel;
        private WarpManager _warpManager;
        private ColorRect _fadeRect;
        private ColorRect _glitchRect;
        /// <summary>
        /// Set for the length of a door warp or a fly sequence. While it is set, input,
        /// tile-arrival handling and NPC movement are skipped, and closing all screens does not
        /// unlock the player.
        /// </summary>
        private bool _isWarping;
        private NpcManager _npcManager;
        private Node2D _entityLayer;
        private DaldedorFollower _follower;
        private ColorRect _dayNightOverlay;
        private AudioManager _audioManager;
        private ItemBallManager _itemBallManager;
        private BoatManager _boatManager;
        private WeatherOverlay _weatherOverlay;
        private StoryManager _storyManager;
        private StoryTrigger _storyTrigger;
        private StoryEventHandler _storyEventHandler;
        private ObjectiveHud _objectiveHud;
        private GymPuzzleManager _puzzleManager;
        private HMObjectManager _hmObjectManager;
        private ScriptTriggerSystem _scriptTriggerSystem;
        private FlyAnimation _flyAnimation;
        /// <summary>
        /// Static mirrors of the instance fields, assigned in SetupPlayer. The static helpers
        /// RefreshFollower, GetPlayerPosition and CurrentChunkCoord read these because they are
        /// called without a scene reference.
        /// </summary>
        private static PlayerController _activePlayerController;
        private static Node2D _activeEntityLayer;
        private static WorldManager _activeWorldManager;
        private static DaldedorFollower _activeFollower;
        /// <summary>
        /// Counts only the steps taken while at least one party member is poisoned. It resets to 0
        /// each time poison damage is applied.
        /// </summary>
        private int _poisonStepCounter;

        // Subsystems
        private EncounterSystem _encounterSystem;
        private FieldMoveSystem _fieldMoveSystem;
        private BattleInitiator _battleInitiator;
        private NpcInteractionHandler _npcInteractionHandler;

        /// <summary>
        /// Assigned in StartGame from the save, or from a freshly created game. Most of this class
        /// assumes it is non-null after that point.
        /// </summary>
        public static PlayerData Player { get; private set; }
        /// <summary>
        /// Facing read from a save. It stays null for a new game, so the facing that
        /// PlayerController.Initialize sets is kept.
        /// </summary>
        private Vector2I? _loadedFacing;

        /// <summary>
        /// Falls back to zero chunk, zero tile and facing Down when no player controller exists
        /// yet, so callers always get a value.
        /// </summary>
        public static (Vector2I chunkCoord, Vector2I localTile, Vector2I dir) GetPlayerPosition()
        {
            if (_activePlayerController == null) return (Vector2I.Zero, Vector2I.Zero, Vector2I.Down);
            return (_activePlayerController.ChunkCoord, _activePlayerController.LocalTile, _activePlayerController.Facing);
        }

        public static Vector2I CurrentChunkCoord => _activePlayerController?.ChunkCoord ?? Vector2I.Zero;

        /// <summary>
        /// Re-syncs the DaldedorFollower to party[0]. Lazy-creates it if needed so that
        /// starters awarded mid-game get rendered.
        /// </summary>
        public static void RefreshFollower()
        {
            // With no party there is no lead member to show, so no follower is created or updated.
            if (Player?.Party == null || Player.Party.Count == 0)
                return;
            // A follower is created here only when none exists yet and both the entity layer and
            // the player exist. This covers a save that started with an empty party. Otherwise the
            // existing follower just switches species.
            if (_activeFollower == null && _activeEntityLayer != null && _activePlayerController != null)
            {
                var follower = new DaldedorFollower { Name = "DaldedorFollower" };
                _activeEntityLayer.AddChild(follower);
                _activePlayerController.Follower = follower;
                _activeFollower = follower;

                // Position behind the player based on current facing direction
                Vector2I facing = _activePlayerController.Facing;
                // The start position is one tile opposite the facing. For example, facing Down
                // (0,1) gives an offset of (0, -TileSize), which places the follower one tile
                // above the player.
                Vector2 followerStartPos = _activePlayerController.Position + new Vector2(-facing.X * GameConstants.TileSize, -facing.Y * GameConstants.TileSize);
                follower.Initialize(Player.Party[0].SpeciesDexNumber, followerStartPos, facing);
                GD.Print($"Follower lazy-created: dex #{Player.Party[0].SpeciesDexNumber}");
            }
            else if (_activeFollower != null)
            {
                // The follower already exists, so only the species shown changes to the current
                // lead's dex number.
                _activeFollower.SetDaldedor(Player.Party[0].SpeciesDexNumber);
            }
        }

        /// <summary>
        /// Applies the ShowFollower option setting to the live follower, if any.
        /// </summary>
        public static void ApplyFollowerVisibility()
        {
            if (_activeFollower == null) return;
            // Null Player or null Options defaults to visible.
            _activeFollower.Visible = Player?.Options?.ShowFollower ?? true;
        }

        public static void OnEntitySteppedOnTile(Vector2 worldPixelPos)
        {
            // Forwards to the static EncounterSystem handler, so entities can report steps without
            // reaching the subsystem instance.
            EncounterSystem.OnEntitySteppedOnTile(worldPixelPos);
        }

        public static void OpenFlyMap()
        {
            // Opens the map with the player's recorded fly spots, as the fly key does.
            _instance?.OpenFlyMapInternal(false);
        }

        /// <summary>
        /// Assigned at the start of _Ready. OpenFlyMap does nothing until then.
        /// </summary>
        private static OverworldScene _instance;

        public override void _Ready()
        {
            _instance = this;

            // Searches the arguments for an exact match of the expected token. Without it, the
            // scene asks the tree to quit with exit code 1 and StartGame is never run.
            var cmdArgs = OS.GetCmdlineArgs();
            string expectedToken = "--launch-token=" + "LAUNCH_TOKEN_PLACEHOLDER";
            bool launched = false;
            foreach (var a in cmdArgs) if (a == expectedToken) { launched = true; break; }
            if (!launched)
            {
                GD.PrintErr("Please launch the game using the launcher.");
                GetTree().Quit(1);
                return;
            }

            StartGame();
        }

        /// <summary>
        /// Everything _Ready does once the launch token is accepted: data, save or new game,
        /// managers and the scene's nodes.
        /// </summary>
        private void StartGame()
        {
            DataManager.Instance.LoadAll();
            DebugSettings.Load();

            var save = SaveManager.Load();
            // A save restores the player, the position and the facing. Without one, a new game
            // starts at a fixed chunk and tile, and _loadedFacing stays null.
            if (save?.Player != null)
            {
                Player = save.Player;
                StartChunk = new Vector2I(save.MapX, save.MapY);
                StartTile = new Vector2I(save.TileX, save.TileY);
                _loadedFacing = SaveManager.StringToFacing(save.Facing);
                GD.Print($"Loaded save: {Player.PlayerName} at chunk ({save.MapX},{save.MapY}), tile ({save.TileX},{save.TileY})");
            }
            else
            {
                Player = PlayerData.CreateNewGame("GOLD");
                StartChunk = new Vector2I(3, 1);
                StartTile = new Vector2I(10, 15);
            }

            // Mark the starter and errand story flags for saves that already have Daldedor.
            if (Player.Party.Count > 0 && !Player.EventFlags.Contains("story_got_starter"))
            {
                Player.EventFlags.Add("story_got_starter");
                Player.EventFlags.Add("story_oak_errand");
            }

            // These managers are constructed before SetupPlayer, because SetupPlayer passes the
            // entity layer to the NPC, item-ball and HM-object managers.
            _warpManager = new WarpManager();
            _warpManager.Load("res://data/warps.json");

            _npcManager = new NpcManager();
            _npcManager.Load("res://data/npcs.json");

            _itemBallManager = new ItemBallManager();

            _hmObjectManager = new HMObjectManager();

            _boatManager = new BoatManager();
            _boatManager.Load("res://data/boat_routes.json");

            CharacterSpriteCache.Instance.Initialize("res://assets/sprites/characters");
            DaldedorSpriteCache.Instance.Initialize("res://assets/sprites/daldedor/overworld");
            BattleSpriteCache.Instance.Initialize(
                "res://assets/sprites/daldedor/front",
                "res://assets/sprites/daldedor/back");

            // The order of these calls matters. SetupWorld runs first so that `_worldManager`
            // exists when SetupPlayer copies it to the static field. The camera is parented to the
            // player, so SetupCamera must follow SetupPlayer. SetupUIHooks subscribes to player
            // events and comes last. The world load is deferred by SetupWorld, so it sees
            // `_fadeRect`, `_camera` and `_locationLabel` from the later calls.
            RegisterInputActions();
            SetupWorld();
            SetupPlayer();
            SetupCamera();
            SetupHud();
            SetupDayNightOverlay();
            SetupWeatherOverlay();

            SetupFadeOverlay();
            SetupAudio();
            SetupUIHooks();
        }

        public override void _Process(double delta)
        {
            UpdateDebugLabel();

            // Play time is accumulated from the frame delta. It keeps counting during menus, warps
            // and battles.
            Player.PlayTime += TimeSpan.FromSeconds(delta);

            // The day/night tint is re-read from TimeSystem every frame rather than being updated
            // on events.
            _dayNightOverlay.Color = TimeSystem.OverlayColor;
            // The null-conditional is needed because BattleInitiator only exists once the deferred
            // world load has run. NPCs stay frozen during warps and battles.
            if (!_isWarping && _battleInitiator?.InBattle != true && _player != null)
            {
                var playerChunk = _worldManager.GetChunk(_player.ChunkCoord);
                NpcMovementSystem.Update(_npcManager.ActiveNpcs, _npcManager, playerChunk, delta);
            }
        }

        public override void _UnhandledInput(InputEvent @event)
        {
            // Every overworld action is ignored while a warp or a battle is in progress.
            if (_isWarping || _battleInitiator?.InBattle == true)
                return;

            // The interact key is tried against targets in a fixed priority: an NPC in front, then
            // an item ball, then an HM obstacle, then a puzzle switch. The first that succeeds
            // consumes the event. If none succeeds, the event falls through to the checks below.
            if (@event.IsActionPressed("interact") && !UIManager.Instance.IsAnyScreenOpen && !_player.IsMoving)
            {
                var npc = _npcManager.GetNpcInFrontOf(_player.LocalTile, _player.Facing, _player.ChunkCoord, _player.Level);
                if (npc != null)
                {
                    _npcInteractionHandler.TryInteractWithNpc();
                    GetViewport().SetInputAsHandled();
                    return;
                }
                else if (_fieldMoveSystem.TryCollectItemBall())
                {
                    GetViewport().SetInputAsHandled();
                    return;
                }
                else if (_fieldMoveSystem.TryHMInteract())
                {
                    GetViewport().SetInputAsHandled();
                    return;
                }
                else if (_fieldMoveSystem.TryActivatePuzzleSwitch())
                {
                    GetViewport().SetInputAsHandled();
                    return;
                }
            }

            if (@event.IsActionPressed("fly") && !UIManager.Instance.IsAnyScreenOpen && !_player.IsMoving)
            {
                TryOpenFlyMap();
                GetViewport().SetInputAsHandled();
                return;
            }

            // Unlike the other actions, restocking is not blocked by open screens or by movement.
            if (@event.IsActionPressed("debug_restock"))
            {
                PlayerData.RestockBag(Player);
                GD.Print("Bag restocked: 50x of every item");
                GetViewport().SetInputAsHandled();
                return;
            }

            // The debug fly key skips the Fly-move check and shows every fly spot in the database.
            if (@event.IsActionPressed("debug_fly") && !UIManager.Instance.IsAnyScreenOpen && !_player.IsMoving)
            {
                OpenFlyMapInternal(true);
                GetViewport().SetInputAsHandled();
                return;
            }

            if (@event.IsActionPressed("registered_item") && !UIManager.Instance.IsAnyScreenOpen && !_player.IsMoving)
            {
                TryUseRegisteredItem();
                GetViewport().SetInputAsHandled();
                return;
            }

            // The start menu opens only when no screen is open and the player is standing still.
            if (@event.IsActionPressed("menu") && !UIManager.Instance.IsAnyScreenOpen && !_player.IsMoving)
            {
                UIManager.Instance.PushScreen(new StartMenuScreen());
                GetViewport().SetInputAsHandled();
            }
        }

        private void SetupUIHooks()
        {
            // Only screens that pause the game lock the player. Screens that do not pause leave
            // movement enabled.
            UIManager.Instance.ScreenPushed += screen =>
            {
                if (screen.PausesGame) _player.SetInputLocked(true);
            };

            UIManager.Instance.AllScreensClosed += () =>
            {
                // The unlock is skipped while a script, an NPC script or a warp is running,
                // because those sequences unlock the player themselves when they finish.
                if (_scriptTriggerSystem?.IsExecuting == true) return;
                if (_npcInteractionHandler?.IsRunningScript == true) return;
                if (_isWarping) return;
                _player.SetInputLocked(false);
            };

            // Every completed step enters OnPlayerTileArrived, which drives warps, encounters,
            // puzzles and poison.
            _player.TileArrived += OnPlayerTileArrived;
            // NPC draw order is re-sorted when the player changes level.
            _player.LevelChanged += level => _npcManager.UpdateNpcZForPlayerLevel(level);
        }

        /// <summary>
        /// This can only run after all four subsystems exist. DeferredWorldLoad calls it right
        /// after creating them.
        /// </summary>
        private void WireSubsystemEvents()
        {
            // EncounterSystem -> BattleInitiator
            _encounterSystem.WildBattleTriggered += wild => _battleInitiator.StartWildBattle(wild);

            // BattleInitiator -> follower refresh
            _battleInitiator.BattleEnded += () => RefreshFollower();

            // NpcInteractionHandler -> BattleInitiator (trainer battles)
            _npcInteractionHandler.TrainerBattleRequested += (npc, storyKey, rematch) =>
                _battleInitiator.StartTrainerBattle(npc, storyKey, rematch);

            // NpcInteractionHandler -> NPC refresh
            _npcInteractionHandler.NpcsRefreshRequested += () => RefreshCurrentMapNpcs();
        }

        private void SetupFadeOverlay()
        {
            // Canvas layer 10 draws the fade above the world and above the layer-1 day/night,
            // weather and HUD overlays. The glitch layer at 11 sits above the fade.
            var fadeLayer = new CanvasLayer { Name = "FadeLayer", Layer = 10 };
            AddChild(fadeLayer);

            // The fade starts as fully transparent black. Warps tween its alpha, and the same rect
            // is handed to FlyAnimation, BattleInitiator, NpcInteractionHandler and
            // ScriptTriggerSystem.
            _fadeRect = new ColorRect
            {
                Color = new Color(0f, 0f, 0f, 0f),
                Position = Vector2.Zero,
                Size = new Vector2(GameConstants.ViewportWidth, GameConstants.ViewportHeight),
                MouseFilter = Control.MouseFilterEnum.Ignore
            };
            fadeLayer.AddChild(_fadeRect);

            var glitchLayer = new CanvasLayer { Name = "GlitchLayer", Layer = 11 };
            AddChild(glitchLayer);

            // The glitch rect stays hidden until a poison flash shows it, and it is hidden again
            // when the flash tween finishes.
            _glitchRect = new ColorRect
            {
                Color = Colors.White,
                Position = Vector2.Zero,
                Size = new Vector2(GameConstants.ViewportWidth, GameConstants.ViewportHeight),
                MouseFilter = Control.MouseFilterEnum.Ignore,
                Visible = false,
            };
            var glitchShader = new Shader { Code = GlitchShaderCode };
            var glitchMat = new ShaderMaterial { Shader = glitchShader };
            // Intensity starts at 0. Every effect in the shader is scaled by it, so at 0 the
            // screen passes through unchanged.
            glitchMat.SetShaderParameter("intensity", 0.0f);
            _glitchRect.Material = glitchMat;
            glitchLayer.AddChild(_glitchRect);

            _flyAnimation = new FlyAnimation { Name = "FlyAnimation" };
            AddChild(_flyAnimation);
            // FlyAnimation receives the fade rect, and OnFlyDestinationSelected clears that rect's
            // color once the arrival ends.
            _flyAnimation.Initialize(_fadeRect);
        }

        /// <summary>
        /// Samples the screen behind the rect. Each row band is shifted sideways by a hashed amount
        /// that changes over time, and random larger bands get an extra shift. Red and blue are
        /// sampled slightly offset from green, alternate rows are darkened and green is raised a
        /// little. Every term is multiplied by intensity.
        /// </summary>
        private const string GlitchShaderCode = @"
shader_type canvas_item;

uniform float intensity : hint_range(0.0, 1.0) = 0.0;
uniform sampler2D screen_texture : hint_screen_texture, filter_nearest;

float hash(vec2 p) {
    return fract(sin(dot(p, vec2(127.1, 311.7))) * 43758.5453);
}

void fragment() {
    vec2 uv = SCREEN_UV;
    float t = TIME;

    // Horizontal scanline displacement — thin rows jitter left/right
    float row = floor(uv.y * 135.0);
    float lineShift = (hash(vec2(row, floor(t * 25.0))) - 0.5) * 0.025 * intensity;

    // Large block glitch — random horizontal bands shift heavily
    float block = floor(uv.y * 12.0);
    float blockRand = hash(vec2(block, floor(t * 10.0)));
    if (blockRand > 0.8) {
        lineShift += (hash(vec2(block + 0.5, floor(t * 8.0))) - 0.5) * 0.12 * intensity;
    }

    // RGB channel separation (chromatic aberration)
    float chromaOff = 0.006 * intensity;
    float r = texture(screen_texture, vec2(uv.x + lineShift + chromaOff, uv.y)).r;
    float g = texture(screen_texture, vec2(uv.x + lineShift, uv.y)).g;
    float b = texture(screen_texture, vec2(uv.x + lineShift - chromaOff, uv.y)).b;
    vec3 color = vec3(r, g, b);

    // Scanline darkening — alternating pixel rows dim slightly
    float scanline = mod(floor(uv.y * 270.0), 2.0);
    color *= 1.0 - scanline * 0.07 * intensity;

    // Subtle green cyber tint
    color.g += 0.025 * intensity;

    COLOR = vec4(color, 1.0);
}
";

        /// <summary>
        /// The warp sequence runs in order: lock input, fade to black over 0.3 s, swap the map,
        /// place the player, snap the camera, wait 0.15 s, then fade in over 0.35 s. Input is
        /// unlocked only at the very end. Being async void, it runs alongside the caller, and
        /// `_isWarping` is what blocks other handlers meanwhile.
        /// </summary>
        private async void ExecuteWarp(WarpEntry warp)
        {
            _isWarping = true;
            _player.SetInputLocked(true);
            _player.SetBiking(false);

            var destMap = new Vector2I(warp.DestMap[0], warp.DestMap[1]);
            var destTile = new Vector2I(warp.DestTile[0], warp.DestTile[1]);
            // Map X below -30 is treated as an interior. ToggleBike and OnMapChanged use the same
            // threshold.
            bool destIsInterior = destMap.X < -30;

            var tween = CreateTween();
            tween.TweenProperty(_fadeRect, "color:a", 1.0f, 0.3f);
            await ToSignal(tween, Tween.SignalName.Finished);
            // The alpha is forced to exactly 1, and one frame is waited, so the screen is fully
            // black before the map swap happens.
            _fadeRect.Color = new Color(0f, 0f, 0f, 1f);
            await ToSignal(GetTree(), SceneTree.SignalName.ProcessFrame);

            // HM obstacles that were cleared are restored on every warp.
            _hmObjectManager?.ResetRemovals();

            if (destIsInterior)
                _worldManager.WarpToInterior(destMap);
            else
                _worldManager.ReturnToOverworld(destMap);

            // Smoothing is turned off so the camera jumps straight to the new position instead of
            // gliding across the map.
            _camera.PositionSmoothingEnabled = false;
            _player.WarpTo(destMap, destTile);

            var destChunk = _worldManager.GetChunk(destMap);
            // A fallback for a blocked destination. The four neighbours are tried in the order up,
            // down, left, right, and the player is moved to the first walkable one. If none is
            // walkable, the player stays on the original tile. If the destination chunk is null,
            // no check is made.
            if (destChunk != null && !destChunk.IsTileWalkable(destTile.X, destTile.Y))
            {
                GD.PrintErr($"Warp destination {destMap}:{destTile} is not walkable! Searching for nearest valid tile.");
                var dirs = new Vector2I[] { new Vector2I(0,-1), new Vector2I(0,1), new Vector2I(-1,0), new Vector2I(1,0) };
                foreach (var dir in dirs)
                {
                    var alt = destTile + dir;
                    if (destChunk.IsTileWalkable(alt.X, alt.Y))
                    {
                        _player.WarpTo(destMap, alt);
                        break;
                    }
                }
            }

            // Forces the scroll update so the first visible frame is already centred on the
            // player.
            _camera.ForceUpdateScroll();

            // Smoothing is re-enabled only after this short wait, so the camera does not ease
            // toward the old position.
            await ToSignal(GetTree().CreateTimer(0.15), SceneTreeTimer.SignalName.Timeout);
            _camera.PositionSmoothingEnabled = true;

            var fadeIn = CreateTween();
            fadeIn.TweenProperty(_fadeRect, "color:a", 0.0f, 0.35f);
            await ToSignal(fadeIn, Tween.SignalName.Finished);

            // The flag is cleared only after the fade-in, so tile arrivals and input during the
            // fade are still ignored.
            _isWarping = false;
            _player.SetInputLocked(false);
        }

        private void SetupAudio()
        {
            _audioManager = new AudioManager { Name = "AudioManager" };
            AddChild(_audioManager);
            // Saved volume and option settings are applied once at startup.
            _audioManager.ApplySettings(Player.Options);
        }

        private void SetupDayNightOverlay()
        {
            var dayNightLayer = new CanvasLayer { Name = "DayNightLayer", Layer = 1 };
            AddChild(dayNightLayer);

            _dayNightOverlay = new ColorRect
            {
                Color = TimeSystem.OverlayColor,
                Position = Vector2.Zero,
                Size = new Vector2(GameConstants.ViewportWidth, GameConstants.ViewportHeight),
                MouseFilter = Control.MouseFilterEnum.Ignore
            };
            dayNightLayer.AddChild(_dayNightOverlay);
        }

        private void SetupWeatherOverlay()
        {
            var weatherLayer = new CanvasLayer { Name = "WeatherLayer", Layer = 1 };
            AddChild(weatherLayer);

            _weatherOverlay = new WeatherOverlay();
            weatherLayer.AddChild(_weatherOverlay);
        }

        private void TryUseRegisteredItem()
        {
            // A null bag or no registered item does nothing.
            string reg = Player.Bag?.RegisteredItem;
            if (string.IsNullOrEmpty(reg)) return;
            int itemId = DataManager.Instance.ResolveItemId(reg);
            // A resolved item id of 427 toggles the bike, and a rod starts fishing. Any other
            // registered item does nothing.
            if (itemId == 427) { ToggleBike(); return; } // Bicycle
            if (ItemEffects.IsRod(reg)) { _encounterSystem.TryFish(reg); return; }
        }

        private void ToggleBike()
        {
            // Biking cannot be toggled while surfing or inside an interior (chunk X below -30).
            if (_player.IsSurfing) return;
            if (_player.ChunkCoord.X < -30) return;
            _player.SetBiking(!_player.IsBiking);
        }

        private void TryOpenFlyMap()
        {
            // Scans every non-null party member's moves for one named exactly "Fly". Without one,
            // the fly key does nothing.
            bool hasFly = false;
            foreach (var poke in Player.Party)
            {
                if (poke == null) continue;
                foreach (var move in poke.Moves)
                {
                    if (move != null && move.MoveName == "Fly")
                    {
                        hasFly = true;
                        break;
                    }
                }
                if (hasFly) break;
            }
            if (!hasFly) return;
            OpenFlyMapInternal(false);
        }

        private void OpenFlyMapInternal(bool debugUnlockAll)
        {
            // The list is copied so the screen does not hold the shared database list. Only the
            // debug key shows every spot; otherwise the visited spots recorded on the player.
            var dests = debugUnlockAll ? new List<FlySpotData>(FlyDatabase.All) : Player.GetFlyDestinations();
            var curChunk = _player.ChunkCoord;
            // The screen opens with travel enabled. Picking a spot raises DestinationSelected,
            // which is handled by OnFlyDestinationSelected.
            var flyMap = new FlyMapScreen(dests, curChunk, debugUnlockAll: debugUnlockAll, viewOnly: false);
            flyMap.DestinationSelected += OnFlyDestinationSelected;
            UIManager.Instance.PushScreen(flyMap);
        }

        private async void OnFlyDestinationSelected(FlySpotData dest)
        {
            // Unlike ExecuteWarp, this sequence waits on callbacks from FlyAnimation by polling
            // once per frame. It does not use tweens here.
            _isWarping = true;
            _player.SetInputLocked(true);

            var destMap = new Vector2I(dest.MapX, dest.MapY);
            var destTile = new Vector2I(dest.TileX, dest.TileY);

            // -- Departure animation --
            bool departDone = false;
            _flyAnimation.PlayDeparture(_player, () => { departDone = true; });
            while (!departDone)
                await ToSignal(GetTree(), SceneTree.SignalName.ProcessFrame);

            // Reset to walking
            _player.SetSurfing(false);
            _player.SetBiking(false);

            // Cleared HM obstacles are restored on every fly, just as they are for door warps.
            _hmObjectManager?.ResetRemovals();

            _camera.PositionSmoothingEnabled = false;
            // Flying always returns to the overworld and never takes the interior branch.
            _worldManager.ReturnToOverworld(destMap);
            _player.WarpTo(destMap, destTile);
            _camera.ForceUpdateScroll();
            _camera.PositionSmoothingEnabled = true;

            // Hide player at the destination until the arrival animation
            _player.Modulate = new Color(1f, 1f, 1f, 0f);

            // The player stays transparent at the destination for 0.30 s before the arrival plays.
            await ToSignal(GetTree().CreateTimer(0.30), SceneTreeTimer.SignalName.Timeout);

            // -- Arrival animation onto the destination tile --
            var landY = _player.Position.Y;

            // landY is captured after WarpTo, so the arrival animation is given the tile's own Y.
            bool arriveDone = false;
            _flyAnimation.PlayArrival(_player, landY, () => { arriveDone = true; });
            while (!arriveDone)
                await ToSignal(GetTree(), SceneTree.SignalName.ProcessFrame);

            // Restore player visibility
            _player.Position = new Vector2(_player.Position.X, landY);
            // Modulate, scale and Y are set back to fixed values, so the player ends opaque,
            // unscaled and on the tile whatever the animation changed.
            _player.Modulate = Colors.White;
            _player.Scale = Vector2.One;

            // -- Restore --
            _fadeRect.Color = new Color(0f, 0f, 0f, 0f);
            // The flag is cleared and input unlocked only after everything has been restored.
            _isWarping = false;
            _player.SetInputLocked(false);
        }

        /// <summary>
        /// Each arrival is checked in a fixed priority: script triggers, trainer sight, puzzle
        /// tiles, then warps. The first that acts returns early, so encounters, repel countdown and
        /// poison apply only on a plain step.
        /// </summary>
        private void OnPlayerTileArrived(Vector2I chunkCoord, Vector2I localTile)
        {
            if (_isWarping || _battleInitiator?.InBattle == true)
                return;

            // A trigger is only tried when no script is already running. If this arrival starts
            // one, the rest of the step is skipped.
            if (_scriptTriggerSystem != null && !_scriptTriggerSystem.IsExecuting)
            {
                _scriptTriggerSystem.OnPlayerTileArrived(chunkCoord, localTile);
                if (_scriptTriggerSystem.IsExecuting)
                    return;
            }

            var playerChunk = _worldManager.GetChunk(chunkCoord);
            // Already defeated trainers are passed in, so they do not spot the player again.
            var npcAtTile = TrainerSightSystem.CheckTrainerSight(
                _npcManager.ActiveNpcs, localTile, Player.DefeatedTrainers,
                chunkCoord, playerChunk, _player.Level);
            if (npcAtTile != null)
            {
                _battleInitiator.HandleTrainerApproach(npcAtTile);
                return;
            }

            // Puzzle tile check (ice, teleport, spin)
            if (_puzzleManager != null)
            {
                var puzzleAction = _puzzleManager.CheckTile(chunkCoord, localTile.X, localTile.Y, _player.Facing);
                switch (puzzleAction)
                {
                    case PuzzleAction.IceSlide:
                        // An ice tile pushes the player one more step in the same direction. That
                        // step arrives here again, so the slide continues until a different tile
                        // result stops it.
                        _player.ForceMoveInDirection(_player.Facing);
                        return;
                    case PuzzleAction.Teleport:
                        var pad = _puzzleManager.GetTeleportPad(chunkCoord, localTile.X, localTile.Y);
                        if (pad != null)
                        {
                            // After a teleport, this method checks one more pad. For example, if
                            // pad A leads to B and B is itself a pad leading to C, the player ends
                            // at C. A pad at C is not followed from here.
                            _player.TeleportToTile(new Vector2I(pad.DestX, pad.DestY));
                            // Follow-up check: teleporting onto another pad
                            var cascade = _puzzleManager.CheckTile(chunkCoord, pad.DestX, pad.DestY, _player.Facing);
                            if (cascade == PuzzleAction.Teleport)
                            {
                                var pad2 = _puzzleManager.GetTeleportPad(chunkCoord, pad.DestX, pad.DestY);
                                if (pad2 != null)
                                    _player.TeleportToTile(new Vector2I(pad2.DestX, pad2.DestY));
                            }
                        }
                        return;
                    case PuzzleAction.SpinForce:
                        var spin = _puzzleManager.GetSpinTile(chunkCoord, localTile.X, localTile.Y);
                        if (spin != null)
                            _player.ForceMoveInDirection(GymPuzzleManager.DirFromString(spin.Dir));
                        return;
                }
            }

            var warp = _warpManager.GetWarp(chunkCoord, localTile);
            if (warp != null)
            {
                // A warp with a condition that evaluates false shows a message instead of warping.
                // The default text is used when LockedMessage is null.
                if (!string.IsNullOrEmpty(warp.Condition) && !DialogConditionEvaluator.EvaluateCondition(warp.Condition))
                {
                    // Door is locked — show themed message
                    string message = warp.LockedMessage ?? "The door is locked.";
                    UIManager.Instance.PushScreen(new DialogBox(new[] { message }));
                    return;
                }
                ExecuteWarp(warp);
                return;
            }

            // Order on a plain step: repel countdown, grass effect, wild encounter roll, then
            // poison.
            _encounterSystem.TickRepel();
            _encounterSystem.SpawnGrassEffect(chunkCoord, localTile);
            _encounterSystem.CheckWildEncounter(chunkCoord, localTile);

            // Overworld poison step damage every 4 steps
            TickOverworldPoison();
        }

        /// <summary>
        /// Poison acts once every 4 steps. For example, with one poisoned member at 3 HP, steps 1
        /// to 3 only raise the counter. Step 4 resets it to 0 and lowers HP to 2. A member already
        /// at 1 HP drops to 0 and has its status cleared instead of staying poisoned. Because it is
        /// async void, dialogs and blackout run after OnPlayerTileArrived has returned.
        /// </summary>
        private async void TickOverworldPoison()
        {
            var party = Player?.Party;
            if (party == null || party.Count == 0) return;

            bool anyPoisoned = false;
            foreach (var poke in party)
            {
                if (!poke.IsFainted &&
                    (poke.Status == StatusCondition.Poison || poke.Status == StatusCondition.BadPoison))
                {
                    anyPoisoned = true;
                    break;
                }
            }

            if (!anyPoisoned) return;

            _poisonStepCounter++;
            // The counter only grows while someone is poisoned, so steps with no poisoned member
            // do not count toward the 4.
            if (_poisonStepCounter < 4) return;
            _poisonStepCounter = 0;

            // Brief damage flash
            if (_glitchRect != null)
            {
                _glitchRect.Visible = true;
                ((ShaderMaterial)_glitchRect.Material).SetShaderParameter("intensity", 0.8f);
                // The flash fades intensity from 0.8 to 0 over 0.4 s, then hides the rect.
                var flashTween = CreateTween();
                flashTween.TweenProperty(_glitchRect, "material:shader_parameter/intensity", 0.0f, 0.4f);
                flashTween.Finished += () => _glitchRect.Visible = false;
            }

            bool messageShown = false;
            foreach (var poke in party)
            {
                if (poke.IsFainted) continue;
                if (poke.Status == StatusCondition.Poison || poke.Status == StatusCondition.BadPoison)
                {
                    // Every poisoned member that has not fainted loses exactly 1 HP per trigger,
                    // regardless of their maximum HP.
                    poke.CurrentHp--;
                    if (poke.CurrentHp <= 0)
                    {
                        poke.CurrentHp = 0;
                        poke.Status = StatusCondition.None;
                        messageShown = true;
                    }
                }
            }

            // One message is shown however many members fainted. The player stays locked until
            // every screen has closed.
            if (messageShown)
            {
                _player.SetInputLocked(true);
                UIManager.Instance.PushScreen(new DialogBox(new[] { "A Daldedor fainted from poison!" }));
                while (UIManager.Instance.IsAnyScreenOpen)
                    await ToSignal(GetTree(), SceneTree.SignalName.ProcessFrame);
                _player.SetInputLocked(false);
            }

            // Check blackout
            bool allFainted = true;
            // Blackout happens only if every party member has fainted, and only once
            // BattleInitiator exists.
            foreach (var poke in party)
            {
                if (!poke.IsFainted) { allFainted = false; break; }
            }
            if (allFainted && _battleInitiator != null)
            {
                _player.SetInputLocked(true);
                await _battleInitiator.HandleBlackout();
                _player.SetInputLocked(false);
            }
        }

        /// <summary>
        /// Several actions get two keys each. Because AddInputBinding skips keys that are already
        /// bound, calling this again does not duplicate bindings.
        /// </summary>
        private static void RegisterInputActions()
        {
            AddInputBinding("move_up", Key.W);
            AddInputBinding("move_up", Key.Up);
            AddInputBinding("move_down", Key.S);
            AddInputBinding("move_down", Key.Down);
            AddInputBinding("move_left", Key.A);
            AddInputBinding("move_left", Key.Left);
            AddInputBinding("move_right", Key.D);
            AddInputBinding("move_right", Key.Right);
            AddInputBinding("run", Key.Shift);
            AddInputBinding("interact", Key.Z);
            AddInputBinding("interact", Key.Enter);
            AddInputBinding("cancel", Key.X);
            AddInputBinding("cancel", Key.Backspace);
            AddInputBinding("menu", Key.Escape);
            AddInputBinding("fly", Key.F);
            AddInputBinding("debug_restock", Key.F1);
            AddInputBinding("debug_fly", Key.F5);
            AddInputBinding("registered_item", Key.Y);
        }

        /// <summary>
        /// Creates the action if it is missing. It returns early when the action already has an
        /// event with the same physical key, so each key is bound to an action at most once.
        /// Physical keycodes follow key position rather than the keyboard layout.
        /// </summary>
        private static void AddInputBinding(string action, Key physicalKey)
        {
            if (!InputMap.HasAction(action))
                InputMap.AddAction(action);

            foreach (var existing in InputMap.ActionGetEvents(action))
            {
                if (existing is InputEventKey existingKey && existingKey.PhysicalKeycode == physicalKey)
                    return;
            }

            var key = new InputEventKey { PhysicalKeycode = physicalKey };
            InputMap.ActionAddEvent(action, key);
        }

        private void SetupWorld()
        {
            _worldManager = new WorldManager();
            AddChild(_worldManager);
            _worldManager.MapChanged += OnMapChanged;
            // Deferring the load lets StartGame finish its remaining setup calls first. The
            // subsystems need the player, camera, location label and fade rect those calls create.
            CallDeferred(nameof(DeferredWorldLoad));
        }

        /// <summary>
        /// Builds the story objects, the puzzle data and the four node subsystems. It then wires
        /// their events and only then loads the start chunk, so the MapChanged handlers can reach
        /// all of them.
        /// </summary>
        private void DeferredWorldLoad()
        {
            // Initialize story system
            _storyManager = new StoryManager();
            _storyManager.Initialize();

            _storyTrigger = new StoryTrigger();
            _storyTrigger.Initialize(this);

            _storyEventHandler = new StoryEventHandler();
            _storyEventHandler.Load("res://data/story_events.json", _npcManager, _storyManager,
                ShowStoryMessage);
            // The story handler reads chunks through these delegates, so it always sees the world
            // manager's current chunks.
            _storyEventHandler.GetCurrentChunk = coord => _worldManager.GetChunk(coord);
            _storyEventHandler.GetLoadedChunks = () => _worldManager.GetLoadedChunks();

            _puzzleManager = new GymPuzzleManager();
            _puzzleManager.Load("res://data/gym_puzzles.json");

            // Initialize subsystems
            _encounterSystem = new EncounterSystem { Name = "EncounterSystem" };
            // Each node subsystem is added as a child before Initialize is called.
            AddChild(_encounterSystem);
            _encounterSystem.Initialize(_worldManager, _player, _entityLayer);

            _fieldMoveSystem = new FieldMoveSystem { Name = "FieldMoveSystem" };
            AddChild(_fieldMoveSystem);
            _fieldMoveSystem.Initialize(_worldManager, _player, _entityLayer,
                _hmObjectManager, _itemBallManager, _puzzleManager);

            _battleInitiator = new BattleInitiator { Name = "BattleInitiator" };
            AddChild(_battleInitiator);
            _battleInitiator.Initialize(_player, _worldManager, _fadeRect, _npcManager,
                _storyEventHandler, _storyManager, _hmObjectManager);

            _npcInteractionHandler = new NpcInteractionHandler { Name = "NpcInteractionHandler" };
            AddChild(_npcInteractionHandler);
            _npcInteractionHandler.Initialize(_player, _npcManager, _worldManager,
                _storyTrigger, _storyManager, _boatManager, _fadeRect, _hmObjectManager,
                _itemBallManager, _locationLabel, _camera);

            // ScriptTriggerSystem is a plain object, not a node, so it is given the scene tree
            // directly and is never added as a child.
            _scriptTriggerSystem = new ScriptTriggerSystem(
                _player, _npcManager, _storyManager, _worldManager,
                _camera, _fadeRect, GetTree(), _entityLayer);

            // Subsystem events must be wired before LoadWorldAt, so that anything raised during
            // the first map load reaches its handler.
            WireSubsystemEvents();

            // Load initial chunk
            _worldManager.LoadWorldAt(StartChunk);

            // Place player on start tile
            _player.Initialize(_worldManager, StartChunk, StartTile);
            // A saved facing overrides the one set by Initialize. A new game keeps the default
            // facing.
            if (_loadedFacing.HasValue)
                _player.SetFacing(_loadedFacing.Value);
            // The camera snaps onto the spawn point instead of smoothing in from the origin.
            _camera.ForceUpdateScroll();
            GD.Print($"Player spawned at chunk {StartChunk}, tile {StartTile}, world pos {_player.Position}");

            // Initialize the follower after the player is positioned
            if (_follower != null && Player.Party.Count > 0)
            {
                // The follower is only given its species and position after the player has been
                // placed. It uses the same offset from the facing as RefreshFollower.
                int lead = Player.Party[0].SpeciesDexNumber;
                // Position behind the player based on current facing direction
                Vector2I facing = _player.Facing;
                Vector2 followerStartPos = _player.Position + new Vector2(-facing.X * GameConstants.TileSize, -facing.Y * GameConstants.TileSize);
                _follower.Initialize(lead, followerStartPos, facing);
                GD.Print($"Daldedor follower: dex #{lead} ({Player.Party[0].SpeciesName})");
            }
        }

        private void SetupPlayer()
        {
            // Sets up the player, the entity layer, an optional follower, and the delegates
            // PlayerController calls for collision and pushing. SetupWorld must already have run,
            // because `_worldManager` is copied into the static field here.
            _player = new PlayerController { Name = "Player" };
            _activePlayerController = _player;

            // Create entity layer
            _entityLayer = new Node2D { Name = "EntityLayer" };
            _activeEntityLayer = _entityLayer;
            _activeWorldManager = _worldManager;
            AddChild(_entityLayer);

            // Player on entity layer
            _entityLayer.AddChild(_player);

            // Add Daldedor follower if player has party
            if (Player.Party.Count > 0)
            {
                // The follower is created only with a non-empty party. Otherwise RefreshFollower
                // creates it later, when a party member appears.
                _follower = new DaldedorFollower { Name = "DaldedorFollower" };
                _entityLayer.AddChild(_follower);
                _player.Follower = _follower;
                _activeFollower = _follower;
            }

            // NPC manager uses the entity layer
            _npcManager.SetEntityLayer(_entityLayer);

            // Item balls need entity layer for rendering
            _itemBallManager.Initialize(_entityLayer);

            // HM objects (cuttable trees, pushable boulders)
            _hmObjectManager.Initialize(_entityLayer);

            // Wire HM objects into MapChunk for collision queries
            MapChunk.HMObjects = _hmObjectManager;

            // Wire up tile blocking — check per chunk
            _player.IsTileBlocked = (Vector2I tile) =>
                _npcManager.GetNpcAtTile(tile, _player.ChunkCoord, _player.Level) != null ||
                _itemBallManager.HasItemBallAtTile(tile);

            // Map-level access: blocks a chunk until an EventFlag unlocks it
            _player.IsChunkBlocked = IsMapBlocked;
            // Sokoban boulder pushing
            _player.TryPushObstacle = (Vector2 pos) =>
                _fieldMoveSystem.TryPushBoulder(pos);
        }

        /// <summary>
        /// Only this one chunk is gated, and only until the story flag is set. Every other
        /// coordinate is open.
        /// </summary>
        private static bool IsMapBlocked(Vector2I coord)
        {
            // Chunk (6,-2) is blocked until the story flag is set
            if (coord == new Vector2I(6, -2) && !EventSystem.HasFlag("story_saffron_open"))
                return true;
            return false;
        }

        private void SetupCamera()
        {
            // The camera uses a fixed offset and smoothing speed 12, with smoothing on by default.
            // The warp handlers turn it off briefly to snap the camera.
            _camera = new Camera2D
            {
                Name = "OverworldCamera",
                Zoom = new Vector2(1, 1),
                Offset = new Vector2(8, 8),
                PositionSmoothingEnabled = true,
                PositionSmoothingSpeed = 12f
            };

            // As a child of the player, the camera follows the player without per-frame code.
            _player.AddChild(_camera);

            // Make sure this camera is current
            _camera.MakeCurrent();
        }

        private void SetupHud()
        {
            // Simple overlay for location name
            var overlay = new CanvasLayer { Name = "HUD", Layer = 1 };
            AddChild(overlay);

            // Anchored to the top centre, with a 200-pixel-wide box (offsets -100 to 100), 8
            // pixels below the top edge.
            _locationLabel = new Label
            {
                Name = "LocationLabel",
                Text = "",
                HorizontalAlignment = HorizontalAlignment.Center,
                AnchorLeft = 0.5f,
                AnchorRight = 0.5f,
                AnchorTop = 0.0f,
                OffsetLeft = -100.0f,
                OffsetRight = 100.0f,
                OffsetTop = 8.0f
            };
            _locationLabel.AddThemeColorOverride("font_color", Colors.White);
            _locationLabel.AddThemeColorOverride("font_shadow_color", Colors.Black);
            _locationLabel.AddThemeConstantOverride("shadow_offset_x", 1);
            _locationLabel.AddThemeConstantOverride("shadow_offset_y", 1);
            overlay.AddChild(_locationLabel);

            // Anchored to the bottom-left with a 72-pixel-tall box. UpdateDebugLabel rewrites it
            // every frame.
            _debugLabel = new Label
            {
                Name = "DebugLabel",
                Text = "",
                AnchorLeft = 0f,
                AnchorTop = 1f,
                AnchorBottom = 1f,
                OffsetLeft = 4f,
                OffsetTop = -76f,
                OffsetBottom = -4f
            };
            _debugLabel.AddThemeColorOverride("font_color", new Color(0.8f, 1f, 0.8f, 1f));
            _debugLabel.AddThemeColorOverride("font_shadow_color", Colors.Black);
            _debugLabel.AddThemeConstantOverride("shadow_offset_x", 1);
            _debugLabel.AddThemeConstantOverride("shadow_offset_y", 1);
            _debugLabel.AddThemeFontSizeOverride("font_size", 10);
            overlay.AddChild(_debugLabel);

            _objectiveHud = new ObjectiveHud();
            overlay.AddChild(_objectiveHud);

            // Hidden by default. UpdateDebugLabel shows it only while repel steps remain.
            _repelLabel = new Label
            {
                Name = "RepelLabel",
                Text = "",
                Visible = false,
                AnchorLeft = 0f,
                AnchorTop = 0f,
                OffsetLeft = 4f,
                OffsetTop = 4f
            };
            _repelLabel.AddThemeColorOverride("font_color", new Color(0.6f, 0.9f, 1.0f, 1f));
            _repelLabel.AddThemeColorOverride("font_shadow_color", Colors.Black);
            _repelLabel.AddThemeConstantOverride("shadow_offset_x", 1);
            _repelLabel.AddThemeConstantOverride("shadow_offset_y", 1);
            _repelLabel.AddThemeFontSizeOverride("font_size", 10);
            overlay.AddChild(_repelLabel);
        }

        /// <summary>
        /// Runs on every map change, in a fixed order: HUD and globals, spawning of NPCs, item
        /// balls and HM objects, audio and weather, fly spot, puzzle state, then the story hooks.
        /// Objective checks run last, so they see flags set by the hooks.
        /// </summary>
        private void OnMapChanged(int x, int y, string mapName)
        {
            _locationLabel.Text = mapName;
            GD.Print($"Entered: {mapName} ({x},{y})");

            // The banner shows only for overworld maps (X of -30 or more) that have a name, so
            // interiors enter silently.
            if (x >= -30 && !string.IsNullOrEmpty(mapName))
                UIManager.Instance.PushScreen(new LocationBanner(mapName));

            EvolutionChecker.CurrentLocation = mapName;
            var coord = new Vector2I(x, y);
            var chunk = _worldManager.GetChunk(coord);
            if (chunk?.Entry?.Region != null)
                HMSystem.CurrentRegion = chunk.Entry.Region;
            // NPCs are spawned for every loaded chunk, not only the one just entered.
            _npcManager.SpawnNpcsForAllChunks(_worldManager.GetLoadedChunks());
            _itemBallManager.OnChunkChanged(coord, chunk, Player.CollectedItemBalls);
            _hmObjectManager?.OnChunkChanged(coord, chunk);

            _audioManager?.PlayMapBgm(x, y);
            // A missing chunk, map data or properties gives an empty weather type.
            _weatherOverlay?.SetWeather(chunk?.MapData?.Properties?.WeatherType ?? "");

            // Interior maps are never recorded as fly destinations.
            if (x >= -30) Player.RecordFlySpot(x, y);

            // Sync puzzle switch state
            if (_puzzleManager != null && chunk != null)
                _puzzleManager.ApplySwitchState(coord, chunk);

            _storyTrigger?.OnMapEntered(coord, mapName);
            _storyEventHandler?.CheckMapEntry(coord);
            _scriptTriggerSystem?.OnMapEntered(coord);

            _storyManager?.CheckObjectiveChanged();
        }

        private void ShowStoryMessage(string message)
        {
            UIManager.Instance.PushScreen(new DialogBox(new[] { message }));
        }

        private void RefreshCurrentMapNpcs()
        {
            // Before SetupPlayer has run there is nothing to refresh.
            if (_player == null) return;
            _npcManager.SpawnNpcsForAllChunks(_worldManager.GetLoadedChunks());
        }

        private void UpdateDebugLabel()
        {
            if (_player == null || _debugLabel == null) return;

            var chunk = _worldManager.GetChunk(_player.ChunkCoord);
            // A "?" is shown when the current chunk is not loaded.
            string mapSize = chunk != null ? $"{chunk.MapData.Width}x{chunk.MapData.Height}" : "?";

            string dir = DirectionName(_player.Facing);

            _debugLabel.Text = $"Chunk: {_player.ChunkCoord}  Tile: {_player.LocalTile}\n" +
                              $"World: ({_player.Position.X:F0}, {_player.Position.Y:F0})\n" +
                              $"Map size: {mapSize}  Facing: {dir}\n" +
                              $"F1:Restock";

            if (_repelLabel != null)
            {
                // A null Player counts as 0 steps, which hides the label.
                int steps = Player?.RepelStepsRemaining ?? 0;
                _repelLabel.Visible = steps > 0;
                if (steps > 0)
                    _repelLabel.Text = $"Repel: {steps}";
            }
        }

        /// <summary>
        /// Only the four unit directions have names. Any other vector, including zero, gives "?".
        /// </summary>
        private static string DirectionName(Vector2I dir)
        {
            if (dir == Vector2I.Up) return "Up";
            if (dir == Vector2I.Down) return "Down";
            if (dir == Vector2I.Left) return "Left";
            if (dir == Vector2I.Right) return "Right";
            return "?";
        }
    }
}
