/*
 * Places an NPC on the overworld as a Godot node, set up either from a map definition or from a
 * walk-up trigger, and builds a sprite unless the sprite id is 0. MoveToTile tweens the node
 * toward a world position while _Process advances the walk animator and swaps walking and standing
 * frames; the new tile is recorded only when the tween finishes. FaceForInteraction turns the NPC
 * and marks it busy, and StartFacingReset starts a countdown in _Process that restores the
 * original facing. Dialog comes from indices into the map's dialog table, and conditional dialog
 * is evaluated again each time lines are requested.
 */
using Godot;
using TorvaNo.Data;
using TorvaNo.Systems;

namespace TorvaNo.Overworld;

/// <summary>
/// An NPC placed on the overworld. Stationary obstacle by default — does not move unless
/// explicitly told to via MoveToTile().
/// </summary>
public partial class NpcEntity : Node2D
{
    private Sprite2D _sprite;
    private Tween _moveTween;
    private WalkAnimator _walkAnim;
    /// <summary>
    /// A negative value means no reset is pending. _Process counts down only while it is above
    /// zero, so StartFacingReset(0) schedules nothing.
    /// </summary>
    private double _resetTimer = -1;
    private Vector2I _originalFacing;
    /// <summary>
    /// Kept so GetDialogLines can resolve condition-selected indices later. Trigger NPCs never set
    /// it, so conditional dialog is skipped for them.
    /// </summary>
    private string[] _mapDialog;

    public NpcDefinition Definition { get; private set; }
    public string[] Dialog { get; private set; }
    public string[] DefeatDialog { get; private set; }

    public Vector2I TilePos { get; set; }
    public Vector2I FacingDir { get; private set; }
    public Vector2I HomeTile { get; private set; }
    public Vector2I ChunkCoord { get; set; }
    public bool IsMoving { get; private set; }
    public bool IsInteracting { get; set; }
    public double MovementCooldown { get; set; }
    public int Level { get; set; }

    /// <summary>Initialize from a static NPC definition.</summary>
    public void Initialize(NpcDefinition def, string[] mapDialog, Vector2 worldPos)
    {
        Definition = def;
        _mapDialog = mapDialog;
        TilePos = new Vector2I(def.TileX, def.TileY);
        HomeTile = TilePos;
        FacingDir = ParseFacing(def.Facing);
        _originalFacing = FacingDir;
        Position = worldPos;
        Level = def.ElevationLevel;
        ZIndex = 5;

        // Resolved once here; indices that fall outside the map table are dropped.
        Dialog = ResolveSpeech(def.SpeechIndices, mapDialog);
        DefeatDialog = ResolveSpeech(def.DefeatSpeechIndices, mapDialog);
        // Fallback name built from the sprite id and tile, for example sprite 12 at (3,4) gives
        // NPC_12_3_4.
        Name = def.Name ?? $"NPC_{def.SpriteId}_{def.TileX}_{def.TileY}";

        CreateSprite();
    }

    /// <summary>Create a trigger NPC (for walk-up dialog events). Sprite id 0 renders no sprite.</summary>
    public void InitializeFromTrigger(int spriteId, Vector2I tilePos, Vector2I facing, string name, Vector2 worldPos)
    {
        // Builds a minimal definition so code that reads Definition, such as sprite lookups and
        // IsInvisible, also works for triggers. Dialog, DefeatDialog and Level are not set here.
        Definition = new NpcDefinition { SpriteId = spriteId, TileX = tilePos.X, TileY = tilePos.Y,
            Facing = FacingToString(facing), Name = name };
        TilePos = tilePos;
        HomeTile = tilePos;
        FacingDir = facing;
        _originalFacing = facing;
        Position = worldPos;
        ZIndex = 5;
        Name = name ?? $"TriggerNPC_{spriteId}";

        CreateSprite();
    }

    public void FaceDirection(Vector2I dir)
    {
        FacingDir = dir;
        SetStandingFrame();
    }

    /// <summary>Face toward a direction and mark this NPC as interacting.</summary>
    public void FaceForInteraction(Vector2I dir)
    {
        IsInteracting = true;
        FaceDirection(dir);
    }

    /// <summary>Start reset timer — NPC reverts to original facing after delay and stops interacting.</summary>
    public void StartFacingReset(double delay = 2.0)
    {
        _resetTimer = delay;
    }

    /// <summary>Move this NPC to a new tile.</summary>
    public void MoveToTile(Vector2 targetWorldPos, Vector2I newTilePos, float duration)
    {
        // A call made while a step is still running is ignored, not queued.
        if (IsMoving) return;
        IsMoving = true;

        _walkAnim.BeginStep(duration);

        // Killing the old tween keeps two tweens from writing position at the same time.
        _moveTween?.Kill();
        _moveTween = CreateTween();
        _moveTween.TweenProperty(this, "position", targetWorldPos, duration)
            .SetTrans(Tween.TransitionType.Linear);

        // These copies are captured by the Finished handler. Until it runs, TilePos still reports
        // the starting tile.
        Vector2I pendingTile = newTilePos;
        Vector2 destPos = targetWorldPos;
        _moveTween.Finished += () =>
        {
            IsMoving = false;
            TilePos = pendingTile;
            _walkAnim.EndStep();
            SetStandingFrame();
            // Trigger world events for the tile we just landed on
            OverworldScene.OnEntitySteppedOnTile(destPos);
        };
    }

    public override void _Process(double delta)
    {
        // Reset facing timer
        if (_resetTimer > 0)
        {
            // With a delay of 2.0 and a delta of about 0.0167 at 60 fps, the reset fires after
            // roughly 120 frames. Setting the timer to -1 then stops further countdowns.
            _resetTimer -= delta;
            if (_resetTimer <= 0)
            {
                FaceDirection(_originalFacing);
                IsInteracting = false;
                _resetTimer = -1;
            }
        }

        // The facing reset above still runs for NPCs without a sprite, but animation only advances
        // while moving and visible.
        if (!IsMoving || _sprite == null) return;

        var result = _walkAnim.Update(delta);
        // Textures are swapped only when the animator reports a change, not on every frame.
        if (!result.Changed) return;

        if (result.Phase == AnimPhase.Walking)
            SetWalkFrame();
        else
            SetStandingFrame();
    }

    /// <summary>Returns the dialog lines to show, evaluating conditions if present.</summary>
    public string[] GetDialogLines()
    {
        if (Definition.ConditionalDialog != null && _mapDialog != null)
        {
            int[] indices = DialogConditionEvaluator.GetSpeechIndices(Definition);
            // This is a reference comparison. If the evaluator returns the same array instance as
            // the default indices, the cached Dialog is reused; a different array is resolved
            // fresh, even if its contents match.
            if (indices != null && indices != Definition.SpeechIndices)
                return ResolveSpeech(indices, _mapDialog);
        }
        // Trigger NPCs never assign Dialog, so this fallback gives them an empty array instead of
        // null.
        return Dialog ?? System.Array.Empty<string>();
    }

    /// <summary>Returns dialog to show after this NPC is defeated in battle.</summary>
    public string[] GetDefeatDialogLines()
    {
        return DefeatDialog ?? System.Array.Empty<string>();
    }

    private static string[] ResolveSpeech(int[] indices, string[] mapDialog)
    {
        if (indices == null || indices.Length == 0 || mapDialog == null)
            return System.Array.Empty<string>();

        var lines = new System.Collections.Generic.List<string>();
        foreach (int idx in indices)
        {
            // Out-of-range indices are skipped without error. For example, indices {0,5} against a
            // three-line table yield one line.
            if (idx >= 0 && idx < mapDialog.Length)
                lines.Add(mapDialog[idx]);
        }
        return lines.ToArray();
    }

    public bool IsInvisible => Definition.SpriteId == 0;

    private void CreateSprite()
    {
        // Leaving _sprite null makes SetStandingFrame, SetWalkFrame and the animation step in
        // _Process do nothing.
        if (Definition.SpriteId == 0) return; // invisible trigger NPC

        var tex = CharacterSpriteCache.Instance.GetStandingFrame(Definition.SpriteId, FacingDir);

        // The sprite is anchored at its top-left, and nearest filtering keeps pixel edges sharp at
        // the reduced scale.
        _sprite = new Sprite2D
        {
            Texture = tex,
            Centered = false,
            TextureFilter = CanvasItem.TextureFilterEnum.Nearest,
            Scale = new Vector2(0.45f, 0.45f),
            Position = new Vector2(-1.2f, -7.5f)
        };
        AddChild(_sprite);
    }

    private void SetStandingFrame()
    {
        if (_sprite == null) return;
        _sprite.Texture = CharacterSpriteCache.Instance.GetStandingFrame(Definition.SpriteId, FacingDir);
    }

    private void SetWalkFrame()
    {
        if (_sprite == null) return;
        // IsLeftFoot chooses between the two walking frames for the current facing.
        _sprite.Texture = CharacterSpriteCache.Instance.GetWalkingFrame(
            Definition.SpriteId, FacingDir, _walkAnim.IsLeftFoot);
    }

    private static Vector2I ParseFacing(string facing)
    {
        return ScriptConstants.Direction.Parse(facing);
    }

    private static string FacingToString(Vector2I dir)
    {
        // Any other vector, including zero or diagonal ones, maps to "down".
        if (dir == Vector2I.Up) return "up";
        if (dir == Vector2I.Left) return "left";
        if (dir == Vector2I.Right) return "right";
        return "down";
    }
}
