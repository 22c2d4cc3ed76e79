/*
 * Moves and animates a sprite that follows the player through queued world-position steps.
 * EnqueueMove adds a step and starts it if idle. Each step's tween, when finished, reports the
 * landing position to OverworldScene and starts the next queued step; once the queue is empty, the
 * standing frame is shown. While moving, _Process advances WalkAnimator and swaps walking and
 * standing frames on phase changes. Initialize must run first, because the frame setters do
 * nothing until the sprite exists.
 */
using Godot;
using TorvaNo.Systems;

namespace TorvaNo.Overworld;

/// <summary>
/// Overworld follower Pokémon that trails the player.
/// Uses the 3-phase WalkAnimator for its walk animation.
/// </summary>
public partial class DaldedorFollower : Node2D
{
	private int _dexNumber;
	private Sprite2D? _sprite;
	private Vector2I _facing = Vector2I.Down;
	private bool _isMoving;
	private int _level;

	/// <summary>
	/// Pending steps, played strictly in the order they were queued.
	/// </summary>
	private readonly System.Collections.Generic.Queue<MoveStep> _moveQueue = new();
	/// <summary>
	/// Mutable struct held in a field, so BeginStep, Update and EndStep change this stored copy in
	/// place.
	/// </summary>
	private WalkAnimator _walkAnim;
	private Tween? _moveTween;

	private const float SpriteScale = 0.55f;
	private const float BaseOffsetX = -0.8f;
	private const float BaseOffsetY = -4.82f;

	private struct MoveStep
	{
		public Vector2 WorldPos;
		public Vector2I Facing;
		public float Duration;
		public int Level;
	}

	public void Initialize(int dexNumber, Vector2 startPos, Vector2I facing)
	{
		_dexNumber = dexNumber;
		_facing = facing;
		Position = startPos;
		ZIndex = Data.ZLayers.Follower;
		CreateSprite();
		SetStandingFrame();
	}

	public void SetDaldedor(int dexNumber)
	{
		_dexNumber = dexNumber;
		SetStandingFrame();
	}

	public void EnqueueMove(Vector2 targetWorldPos, Vector2I facing, float duration, int level)
	{
		_moveQueue.Enqueue(new MoveStep
		{
			WorldPos = targetWorldPos,
			Facing = facing,
			Duration = duration,
			Level = level
		});

		if (!_isMoving)
			StartNextMove();
	}

	public void WarpTo(Vector2 worldPos, Vector2I facing)
	{
		_moveQueue.Clear();
		_moveTween?.Kill();
		_isMoving = false;
		// Level 0 turns off the raised-level ZIndex rule until the next step sets a level.
		_level = 0;

		Position = worldPos;
		_facing = facing;
		ZIndex = Data.ZLayers.Follower;
		SetStandingFrame();
	}

	public override void _Process(double delta)
	{
		UpdateZIndex();

		if (!_isMoving || _sprite == null) return;

		var result = _walkAnim.Update(delta);

		if (result.Changed)
		{
			// Phase 1 spans t from 0.25 to 0.75, so the walk frame shows only during the middle
			// half of a step.
			if (result.Phase == AnimPhase.Walking)
				SetWalkFrame();
			else
				SetStandingFrame();
		}
	}

	private void UpdateZIndex()
	{
		// On a raised level the player is below, the follower draws at 9; this is rechecked every
		// frame because PlayerLevel can change mid-step.
		if (_level > 0 && TorvaNo.Systems.MapChunk.PlayerLevel < _level)
			ZIndex = 9;
		else
			ZIndex = Data.ZLayers.Follower;
	}

	private void StartNextMove()
	{
		if (_moveQueue.Count == 0)
		{
			_isMoving = false;
			_walkAnim.EndStep();
			SetStandingFrame();
			return;
		}

		var step = _moveQueue.Dequeue();
		_level = step.Level;

		var diff = step.WorldPos - Position;
		// Ties go horizontal: diff (16, -4) gives Right, and (0, -16) gives Up.
		if (Mathf.Abs(diff.X) >= Mathf.Abs(diff.Y))
			_facing = diff.X > 0 ? Vector2I.Right : Vector2I.Left;
		else
			_facing = diff.Y > 0 ? Vector2I.Down : Vector2I.Up;

		_isMoving = true;
		_walkAnim.BeginStep(step.Duration);

		_moveTween?.Kill();
		_moveTween = CreateTween();
		_moveTween.TweenProperty(this, "position", step.WorldPos, step.Duration)
			.SetTrans(Tween.TransitionType.Linear);
		_moveTween.Finished += OnMoveFinished;
	}

	private void OnMoveFinished()
	{
		OverworldScene.OnEntitySteppedOnTile(Position);
		StartNextMove();
	}

	private void CreateSprite()
	{
		_sprite = new Sprite2D
		{
			Centered = false,
			TextureFilter = TextureFilterEnum.Nearest,
			Scale = new Vector2(SpriteScale, SpriteScale)
		};
		AddChild(_sprite);
	}

	private void ApplyTrimmedFrame(ImageTexture? tex, Rect2I contentBounds)
	{
		if (tex is null || _sprite is null) return;
		_sprite.Texture = tex;
		// Adds the trimmed content offset, scaled, so the visible pixels stay put: bounds (10, 20)
		// gives (4.7, 6.18).
		_sprite.Position = new Vector2(
			BaseOffsetX + contentBounds.Position.X * SpriteScale,
			BaseOffsetY + contentBounds.Position.Y * SpriteScale
		);
	}

	private void SetStandingFrame()
	{
		if (_sprite is null) return;
		var tex = DaldedorSpriteCache.Instance.GetTrimmedStandingFrame(_dexNumber, _facing, out var bounds);
		if (tex is not null)
			ApplyTrimmedFrame(tex, bounds);
	}

	private void SetWalkFrame()
	{
		if (_sprite is null) return;
		var tex = DaldedorSpriteCache.Instance.GetTrimmedWalkingFrame(_dexNumber, _facing, _walkAnim.IsLeftFoot, out var bounds);
		if (tex is not null)
			ApplyTrimmedFrame(tex, bounds);
	}
}
