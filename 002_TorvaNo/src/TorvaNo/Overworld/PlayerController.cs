/*
 * Moves the player on a 16-pixel tile grid that spans map chunks, reading directional input or
 * forced and scripted steps and animating each step with a tween. _Process either turns the player
 * or calls TryMove, which checks chunk, ledge, elevation and tile blocking before StartMove tweens
 * toward the target. The new chunk and tile are kept as pending until OnMoveFinished commits them.
 * OnMoveFinished then updates surfing and elevation, notifies the world and listeners, and chains
 * straight into the next step while the same direction is held. Initialize must run before any
 * movement, because it supplies the WorldManager the other methods query.
 */
using System;
using Godot;
using TorvaNo.Systems;
using TorvaNo.Data;

namespace TorvaNo.Overworld;

public partial class PlayerController : Node2D
{
    /// <summary>
    /// Pixel size of one tile; grid coordinates become pixel positions as tile * TileSize from the
    /// chunk origin.
    /// </summary>
    private const int TileSize = 16;
    /// <summary>
    /// Speeds are in tiles per second and become step durations as 1 / speed: walk 0.25 s, run
    /// 0.125 s, bike about 0.083 s.
    /// </summary>
    private const float WalkSpeed = 4f;
    private const float RunSpeed = 8f;
    private const float BikeSpeed = 12f;
    /// <summary>
    /// A ledge hop covers two tiles, so its duration is 2 / LedgeSpeed, about 0.333 s.
    /// </summary>
    private const float LedgeSpeed = 6f;

    public Vector2I Facing { get; private set; } = Vector2I.Down;
    public DaldedorFollower Follower { get; set; }
    private WorldManager _world;
    private Tween _moveTween;
    public bool IsMoving { get; private set; }
    public bool IsSurfing { get; private set; }
    public bool IsBiking { get; private set; }
    /// <summary>
    /// Elevation level the player stands on; UpdateElevation recomputes it after each finished step
    /// or warp and mirrors it into MapChunk.PlayerLevel.
    /// </summary>
    public int Level { get; private set; } = 0;

    // Set by the ForceMovement puzzle — drives one forced step from _Process
    // without requiring player input
    private Vector2I _puzzleForceDir = Vector2I.Zero;

    public event Action<Vector2I, Vector2I> TileArrived; // emitted after every completed step

    /// <summary>
    /// When set, the controller will consult this delegate before moving into a tile.
    /// Return true to block movement into the tile.
    /// </summary>
    public Func<Vector2I, bool> IsTileBlocked { get; set; }

    /// <summary>
    /// When set, the controller will consult this delegate before entering a neighboring chunk.
    /// Return true to block the neighbor chunk.
    /// </summary>
    public Func<Vector2I, bool> IsChunkBlocked { get; set; }

    /// <summary>
    /// When set, called with the world position of the target tile (one tile in the move
    /// direction) when that tile is not walkable.  The move is not made either way.
    /// </summary>
    public Func<Vector2, bool> TryPushObstacle { get; set; }

    public void SetSurfing(bool surfing) => IsSurfing = surfing;
    public void SetBiking(bool biking) => IsBiking = biking;

    /// <summary>
    /// Called by ScriptEngine's ForceMovement command.
    /// Sets a direction that _Process will consume next frame.
    /// </summary>
    public void ForceMoveInDirection(Vector2I dir)
    {
        // Only the most recent direction is kept, so a second call before _Process consumes the
        // first replaces it.
        _puzzleForceDir = dir;
        // Facing changes at once, but the step itself waits until _Process runs while the player
        // is not moving.
        Facing = dir;
    }

    /// <summary>
    /// Immediately teleports the player to a specific tile within their current chunk and
    /// drops any in-flight move animation.  Doesn't cross chunk boundaries — callers
    /// targeting another chunk should still use WarpTo.
    /// </summary>
    public void TeleportToTile(Vector2I localTile)
    {
        _moveTween?.Kill();
        _moveTween = null;
        IsMoving = false;
        // ChunkCoord is left unchanged, so localTile is read as a tile inside the current chunk.
        LocalTile = localTile;
        var chunk = _world.GetChunk(ChunkCoord);
        if (chunk != null)
            Position = chunk.Position
                     + new Vector2(localTile.X * TileSize, localTile.Y * TileSize);
        // The follower is put one tile behind the player's facing; facing Down (0,1) puts it 16
        // pixels above the player.
        if (Follower != null)
        {
            var trailTarget = Position
                            + new Vector2(-Facing.X * TileSize, -Facing.Y * TileSize);
            Follower.WarpTo(trailTarget, Facing);
        }
        SetStandingFrame();
    }

    public Vector2I ChunkCoord { get; private set; }
    public Vector2I LocalTile { get; private set; }

    /// <summary>
    /// Must be called before _Process can move the player, since _Process returns early while
    /// _world is null.
    /// </summary>
    public void Initialize(WorldManager world, Vector2I chunkCoord, Vector2I localTile)
    {
        _world = world;
        ChunkCoord = chunkCoord;
        LocalTile = localTile;
        ZIndex = ZLayers.Player;

        SnapToCurrentTile();
        CreateSprite();
        SetStandingFrame();
    }

    private void SnapToCurrentTile()
    {
        var chunk = _world.GetChunk(ChunkCoord);
        // With no loaded chunk the position is left as it is.
        if (chunk == null) return;
        Position = chunk.Position + new Vector2(LocalTile.X * TileSize, LocalTile.Y * TileSize);
    }

    public void SetFacing(Vector2I dir)
    {
        Facing = dir;
        SetStandingFrame();
    }

    public void SetInputLocked(bool locked) => _inputLocked = locked;

    // =========================================================
    // Process
    // =========================================================
    public override void _Process(double delta)
    {
        // Sprite animation ticks even while ScriptedMoveToTile is driving position
        if (IsMoving && _bodySprite != null)
        {
            // The walk animation advances only during a step and switches between walking and
            // standing frames when its phase changes.
            var result = _walkAnim.Update(delta);
            if (result.Changed)
            {
                if (result.Phase == AnimPhase.Walking)
                    SetWalkFrame();
                else
                    SetStandingFrame();
            }
        }

        // Only one step runs at a time; new input or forced steps are ignored until OnMoveFinished
        // clears IsMoving.
        if (_world == null || IsMoving) return;

        // ---- ForceMovement puzzle: drive one step per frame ----
        if (_puzzleForceDir != Vector2I.Zero)
        {
            var forced = _puzzleForceDir;
            _puzzleForceDir = Vector2I.Zero;
            Facing = forced;
            TryMove(forced);
            return;
        }

        if (_inputLocked) return;

        var direction = ReadDirectionInput();
        if (direction == Vector2I.Zero) return;

        // A new direction only turns the player this frame; if the key is still held next frame,
        // it matches Facing and the step starts.
        if (direction != Facing)
        {
            Facing = direction;
            SetStandingFrame();
            return;
        }

        TryMove(direction);
    }

    private void TriggerPreload(Vector2I direction) => _world?.PreloadInDirection(direction);

    private static Vector2I ReadDirectionInput()
    {
        // When several keys are held, the first match wins in the order up, down, left, right.
        if (Input.IsActionPressed("move_up"))    return Vector2I.Up;
        if (Input.IsActionPressed("move_down"))  return Vector2I.Down;
        if (Input.IsActionPressed("move_left"))  return Vector2I.Left;
        if (Input.IsActionPressed("move_right")) return Vector2I.Right;
        return Vector2I.Zero;
    }

    private void TryMove(Vector2I direction)
    {
        // The centre of the neighbouring tile in the move direction; from Position (32,48) moving
        // right this gives (48,48)+(8,8)=(56,56).
        var currentWorldPos = Position + new Vector2(direction.X * TileSize, direction.Y * TileSize)
                            + new Vector2(8f, 8f);
        // With NoClip on, every chunk, ledge, elevation and blocker check is skipped and the step
        // is taken.
        bool noClip = OverworldScene.Player?.Options?.NoClip ?? false;

        // The world resolves the target pixel to a chunk and local tile; if it cannot, the step is
        // dropped.
        if (!_world.TryGetTileInfoDirectional(currentWorldPos, direction,
            out Vector2I targetChunk, out Vector2I targetTile, out MapChunk sourceChunk))
            return;

        if (!noClip)
        {
            if (targetChunk != ChunkCoord)
            {
                if (IsChunkBlocked?.Invoke(targetChunk) == true)
                    return;
            }

            // Ledges only count at ground level; a ledge tile that can't be jumped in this
            // direction acts as a wall.
            bool isLedge = Level == 0 && sourceChunk.IsLedge(targetTile.X, targetTile.Y, direction);
            if (Level == 0 && sourceChunk.IsAnyLedge(targetTile.X, targetTile.Y) && !isLedge)
                return;

            if (isLedge)
            {
                // A ledge hop lands two tiles away, so the landing tile is sampled at twice the
                // step offset.
                var farWorldPos = Position + new Vector2(direction.X * TileSize * 2,
                                                         direction.Y * TileSize * 2)
                                + new Vector2(8f, 8f);
                if (!_world.TryGetTileInfoDirectional(farWorldPos, direction,
                    out Vector2I farChunk, out Vector2I farTile, out MapChunk farSource))
                    return;
                // The landing tile is checked without surfing and with elevation mask 0, and it
                // must also pass IsTileBlocked.
                if (!farSource.IsTileWalkable(farTile.X, farTile.Y, false, Level, 0)) return;
                if (IsTileBlocked?.Invoke(farTile) == true) return;
                var farChunkPos = farSource.Position + new Vector2(farTile.X * TileSize, farTile.Y * TileSize);
                StartMove(farChunkPos, farChunk, farTile, 2f / LedgeSpeed, isLedgeHop: true);
                return;
            }

            // Elevation-accurate walkability check
            var currentChunk     = _world.GetChunk(ChunkCoord);
            // The elevation mask of the tile being left decides which neighbouring tiles can be
            // entered; if the chunk can't be found, it falls back to 1.
            byte currentElevMask = currentChunk?.GetElevationMask(LocalTile.X, LocalTile.Y) ?? 1;
            if (!sourceChunk.IsTileWalkable(targetTile.X, targetTile.Y, IsSurfing, Level, currentElevMask))
            {
                // A non-walkable target may be a pushable obstacle; its result is ignored and the
                // player stays put either way.
                TryPushObstacle?.Invoke(currentWorldPos);
                return;
            }

            // IsTileBlocked receives the target's local tile coordinates, not a world position.
            if (IsTileBlocked?.Invoke(targetTile) == true) return;
        }

        // ---- Execute move ----
        bool runHeld      = Input.IsActionPressed("run");
        // The bike ignores the run button; otherwise holding run doubles the walk speed.
        float speed       = IsBiking ? BikeSpeed : (runHeld ? RunSpeed : WalkSpeed);
        var stepDuration  = 1f / speed;

        var targetChunkPos = sourceChunk.Position
            + new Vector2(targetTile.X * TileSize, targetTile.Y * TileSize);
        StartMove(targetChunkPos, targetChunk, targetTile, stepDuration, isLedgeHop: false);
    }

    private void StartMove(Vector2 targetWorldPos, Vector2I targetChunk, Vector2I targetTile,
                           float duration, bool isLedgeHop)
    {
        // The follower is queued with the pre-step position so it walks into the tile the player
        // is leaving.
        Follower?.EnqueueMove(Position, Facing, duration, Level);
        // Chunks ahead are preloaded in the facing direction before the step begins.
        TriggerPreload(Facing);
        IsMoving = true;

        _walkAnim.BeginStep(duration);
        _moveTween?.Kill();
        // Any earlier tween is killed first so two tweens never drive position at once.
        _moveTween = CreateTween();

        if (isLedgeHop)
        {
            // Vector2.Up points toward negative y, so the midpoint is raised 6 pixels on screen;
            // ease-out then ease-in halves give a hop arc.
            var midPoint = (Position + targetWorldPos) / 2f + Vector2.Up * 6f;
            _moveTween.TweenProperty(this, "position", midPoint, duration * 0.5f)
                      .SetTrans(Tween.TransitionType.Quad)
                      .SetEase(Tween.EaseType.Out);
            _moveTween.TweenProperty(this, "position", targetWorldPos, duration * 0.5f)
                      .SetTrans(Tween.TransitionType.Quad)
                      .SetEase(Tween.EaseType.In);
            SetWalkFrame();
        }
        else
        {
            _moveTween.TweenProperty(this, "position", targetWorldPos, duration)
                      .SetTrans(Tween.TransitionType.Linear);
        }

        // Target coordinates are held as pending so ChunkCoord and LocalTile keep the old tile
        // until OnMoveFinished runs.
        _pendingChunk = targetChunk;
        _pendingTile  = targetTile;
        _moveTween.Finished += OnMoveFinished;
    }

    private void OnMoveFinished()
    {
        IsMoving = false;
        _walkAnim.EndStep();
        SetStandingFrame();
        // The step is committed here, so elevation, surfing and chunk changes all use the newly
        // arrived tile.
        ChunkCoord = _pendingChunk;
        LocalTile  = _pendingTile;

        if (IsSurfing)
        {
            var chunk = _world.GetChunk(ChunkCoord);
            // Surfing ends on the first arrival on a non-water tile, before UpdateElevation runs,
            // so the level is then read from the map again.
            if (chunk != null && !chunk.IsWater(LocalTile.X, LocalTile.Y))
                IsSurfing = false;
        }

        UpdateElevation();

        // ---- Walking friendship bonus ------------------------------------
        // Every 128 steps, the lead party Daldedor gets the walking bonus.
        _stepCount++;
        // Each completed step counts, forced and scripted ones included; the bonus goes to party
        // slot 0 only when the party is non-empty.
        if (_stepCount >= 128)
        {
            _stepCount = 0;
            var party = TorvaNo.Overworld.OverworldScene.Player?.Party;
            if (party != null && party.Count > 0)
                TorvaNo.Data.HappinessManager.OnWalk(party[0]);
        }
        // ---------------------------------------------------------------

        if (_pendingChunk != _world.CurrentMapCoord)
            _world.OnPlayerChangedChunk(_pendingChunk);

        // Listeners see the committed chunk and tile after any chunk change has been reported to
        // the world.
        TileArrived?.Invoke(ChunkCoord, LocalTile);

        if (!_inputLocked)
        {
            // Re-reading input here starts the next step in the same callback, so a held key walks
            // without a one-frame pause; a different key only turns the player.
            var continued = ReadDirectionInput();
            if (continued != Vector2I.Zero)
            {
                if (continued != Facing)
                {
                    Facing = continued;
                    SetStandingFrame();
                }
                else
                {
                    TryMove(continued);
                }
            }
        }
    }

    /// <summary>
    /// Instantly teleports to chunkCoord/localTile with no animation.
    /// Use for screen-to-screen (door) warps.
    /// </summary>
    public void WarpTo(Vector2I chunkCoord, Vector2I localTile)
    {
        // Any move in progress is discarded so its pending coordinates are never committed over
        // the warp target.
        _moveTween?.Kill();
        _moveTween = null;
        IsMoving   = false;

        ChunkCoord = chunkCoord;
        LocalTile  = localTile;
        SnapToCurrentTile();
        // Elevation is recomputed for the new tile, which can fire LevelChanged.
        UpdateElevation();

        if (Follower != null)
        {
            var trailTarget = Position + new Vector2(-Facing.X * TileSize, -Facing.Y * TileSize);
            Follower.WarpTo(trailTarget, Facing);
        }
    }

    private void UpdateElevation()
    {
        int prev = Level;
        if (IsSurfing)
        {
            Level = 0; // surfing is always on the base (ground) level
        }
        else
        {
            // The chunk works out the new level from the tile and the current level; a missing
            // chunk gives level 0.
            Level = _world?.GetChunk(ChunkCoord)
                         ?.GetElevationForTransition(LocalTile.X, LocalTile.Y, Level) ?? 0;
        }
        // Stored in a static field, so every MapChunk sees the same player level.
        MapChunk.PlayerLevel = Level;
        // LevelChanged fires only when the level really changes.
        if (Level != prev) LevelChanged?.Invoke(Level);
    }

    public event Action<int> LevelChanged;

    /// <summary>
    /// Drives a single scripted step toward an explicit world-pixel target.
    /// Bypasses input polling and chunk scanning —
    /// the caller already worked out where the player should land.
    /// No-op if the player is already mid-move.
    /// </summary>
    public void ScriptedMoveToTile(Vector2 targetWorldPos, Vector2I targetChunk,
                                   Vector2I targetTile, float duration)
    {
        // No walkability, ledge or blocker checks run; the move also skips preloading and always
        // uses a linear tween.
        if (IsMoving) return;

        Follower?.EnqueueMove(Position, Facing, duration, Level);

        IsMoving = true;
        _walkAnim.BeginStep(duration);

        _moveTween?.Kill();
        _moveTween = CreateTween();
        _moveTween.TweenProperty(this, "position", targetWorldPos, duration)
                  .SetTrans(Tween.TransitionType.Linear);

        _pendingChunk = targetChunk;
        _pendingTile  = targetTile;
        // It ends through OnMoveFinished like a normal step, so held input can chain a further
        // step afterward.
        _moveTween.Finished += OnMoveFinished;
    }

    // =========================================================
    // Sprite animation
    // =========================================================

    private int _spriteId;

    private Sprite2D       _bodySprite;
    private bool           _inputLocked;
    private WalkAnimator   _walkAnim;
    private int            _stepCount;

    // Pending move target — resolved in OnMoveFinished
    private Vector2I _pendingChunk;
    private Vector2I _pendingTile;

    private void CreateSprite()
    {
        // The player always uses character sprite 1 from the cache.
        _spriteId   = 1;
        _bodySprite = new Sprite2D
        {
            Centered      = false,
            TextureFilter = CanvasItem.TextureFilterEnum.Nearest,
            Scale         = new Vector2(0.45f, 0.45f),
            Position      = new Vector2(-1.2f, -7.5f)
        };
        AddChild(_bodySprite);
        GD.Print($"Player sprite ID: {_spriteId} " +
                 $"(has walk frames: {CharacterSpriteCache.Instance.HasWalkingFrames(_spriteId)})");
    }

    private void SetStandingFrame()
    {
        if (_bodySprite == null) return;
        _bodySprite.Texture = CharacterSpriteCache.Instance
            .GetStandingFrame(_spriteId, Facing);
    }

    private void SetWalkFrame()
    {
        if (_bodySprite == null) return;
        _bodySprite.Texture = CharacterSpriteCache.Instance
            .GetWalkingFrame(_spriteId, Facing, _walkAnim.IsLeftFoot);
    }
}
