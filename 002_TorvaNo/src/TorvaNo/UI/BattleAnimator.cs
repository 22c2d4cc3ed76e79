/*
 * Plays the battle screen's visual effects by tweening two sprite TextureRects and short-lived
 * child nodes added under an owning Control. Each public Animate method takes a battle event or a
 * side flag, picks the attacker's or defender's sprite and its fixed home position, and runs Godot
 * tweens and timers; it returns a Task that completes when its sequence ends, so callers can await
 * one animation after another. A move's visuals come from one of two paths. A parsed command list
 * found by move ID is replayed through PlayShowdownAnim and its sprite, effect and background
 * helpers. Otherwise a table of attack and effect kinds is dispatched through PlayFx to the Fx
 * methods. All waiting goes through AwaitTween and Delay, which return at once when the owner is
 * invalid, so methods recheck IsValid after awaits and free their temporary nodes with SafeFree.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TorvaNo.Battle;
using TorvaNo.Data;
using Godot;

namespace TorvaNo.UI;

/// <summary>
/// Most public methods write the shared sprites' Position, Scale or Modulate directly and only
/// restore them at their end. A caller that starts two of them on one sprite without awaiting the
/// first gets two sets of tweens driving the same properties at once.
/// </summary>
public class BattleAnimator
{
    /// <summary>
    /// The owner parents every temporary node and creates every tween and timer here. FxScreenShake
    /// also moves the owner itself, and all validity checks test it.
    /// </summary>
    private readonly Control _owner;
    /// <summary>
    /// These two sprites are what the animations move, tint and scale. Positions written to them
    /// are absolute top-left coordinates inside the owner, taken from PlayerHomePos and
    /// EnemyHomePos.
    /// </summary>
    private readonly TextureRect _playerSprite;
    private readonly TextureRect _enemySprite;

    /// <summary>
    /// Home positions are the sprites' top-left corners. Adding half of SpriteSize gives the
    /// centres the effects aim at, for example (48,88) + (48,48) = (96,136).
    /// </summary>
    private static readonly Vector2 PlayerHomePos = new(48, 88);
    private static readonly Vector2 EnemyHomePos = new(310, 12);
    /// <summary>
    /// Besides giving the centres, SpriteSize is the pivot for the Spin attack and sets the size of
    /// the Shield and Shadow overlays.
    /// </summary>
    private static readonly Vector2 SpriteSize = new(96, 96);

    // Multi-slot layout positions [slotCount-1][slot]
    public static readonly Vector2[][] PlayerPositions = new Vector2[][]
    {
        new[] { new Vector2(48, 88) },
        new[] { new Vector2(24, 96), new Vector2(72, 76) },
        new[] { new Vector2(8, 100), new Vector2(48, 88), new Vector2(88, 72) },
    };
    /// <summary>
    /// Enemy rows mirror the player rows, with one entry per active slot. In both tables, the
    /// single entry of the one-slot row and the middle entry of the three-slot row equal the
    /// matching home position.
    /// </summary>
    public static readonly Vector2[][] EnemyPositions = new Vector2[][]
    {
        new[] { new Vector2(310, 12) },
        new[] { new Vector2(286, 20), new Vector2(334, 4) },
        new[] { new Vector2(270, 24), new Vector2(310, 12), new Vector2(350, 0) },
    };
    /// <summary>
    /// Both properties start as one-element arrays holding the constructor's sprites and can be
    /// replaced with longer arrays. Only GetSprite reads them.
    /// </summary>
    public TextureRect[]? PlayerSprites { get; set; }
    public TextureRect[]? EnemySprites { get; set; }

    /// <summary>
    /// Looks the slot up in the side's array. It falls back to the constructor's sprite when the
    /// array is null or the index is out of range, so with the default one-element arrays both slot
    /// 0 and slot 2 return the main sprite.
    /// </summary>
    public TextureRect? GetSprite(bool isPlayer, int slotIndex = 0)
    {
        var arr = isPlayer ? PlayerSprites : EnemySprites;
        if (arr != null && slotIndex >= 0 && slotIndex < arr.Length) return arr[slotIndex];
        return isPlayer ? _playerSprite : _enemySprite;
    }

    /// <summary>
    /// The row is activePerSide minus one, clamped to 0..2, so zero or negative counts use the
    /// one-slot row and counts above three use the three-slot row. For the player, activePerSide 2
    /// and slot 1 give (72,76). Slot 1 with one active is past the single entry and falls back to
    /// PlayerHomePos (48,88).
    /// </summary>
    public Vector2 GetHomePos(bool isPlayer, int slotIndex, int activePerSide)
    {
        var row = Math.Clamp(activePerSide - 1, 0, 2);
        var positions = isPlayer ? PlayerPositions[row] : EnemyPositions[row];
        if (slotIndex >= 0 && slotIndex < positions.Length) return positions[slotIndex];
        return isPlayer ? PlayerHomePos : EnemyHomePos;
    }

    /// <summary>
    /// Adds half of SpriteSize to the slot's top-left corner. An enemy with one active slot, slot
    /// 0, gives (310,12) + (48,48) = (358,60).
    /// </summary>
    public Vector2 GetCenter(bool isPlayer, int slotIndex, int activePerSide) =>
        GetHomePos(isPlayer, slotIndex, activePerSide) + SpriteSize / 2;

    /// <summary>
    /// These are the single-slot centres used by the effect methods: PlayerCenter is (96,136) and
    /// EnemyCenter is (358,60).
    /// </summary>
    private Vector2 PlayerCenter => PlayerHomePos + SpriteSize / 2;
    private Vector2 EnemyCenter => EnemyHomePos + SpriteSize / 2;
    /// <summary>
    /// This is half of the 40-pixel effect node, (20,20). Subtracting it from a centre gives the
    /// node's top-left corner, and it also serves as the node's pivot so effects scale about their
    /// middle. It reads a const, so field declaration order does not affect its value.
    /// </summary>
    private static readonly Vector2 FxHalf = new Vector2(FxBase / 2, FxBase / 2);

    private const float K = 0.5f;

    // Speed multiplier applied to several animation durations
    private const float SpeedMul = 0.6f;
    /// <summary>
    /// Side length of textured effect nodes. It is also reused as a plain distance: claw line
    /// length, shower start height, wrap line width and wind-sweep overshoot.
    /// </summary>
    private const float FxBase = 40f;

    /// <summary>
    /// Turns false once the owner is freed or leaves the scene tree. When it is false, AwaitTween
    /// and Delay complete without waiting, so any later step that does not recheck runs
    /// immediately.
    /// </summary>
    private bool IsValid => GodotObject.IsInstanceValid(_owner) && _owner.IsInsideTree();

    /// <summary>
    /// Stores the owner and both main sprites, and wraps each sprite in a one-element slot array so
    /// GetSprite works before multi-slot arrays are assigned.
    /// </summary>
    public BattleAnimator(Control owner, TextureRect playerSprite, TextureRect enemySprite)
    {
        _owner = owner;
        _playerSprite = playerSprite;
        _enemySprite = enemySprite;
        PlayerSprites = new[] { playerSprite };
        EnemySprites = new[] { enemySprite };
    }

    // ── Move Animation ────────────────────────────────────────────────────────

    public async Task AnimateMoveUsed(MoveUsedEvent evt)
    {
        // With no valid owner the returned task is already complete and nothing is touched.
        if (!IsValid) return;
        // Source-parsed animations: use the Showdown animation by move ID
        var animData = MoveAnimDB.Get(evt.MoveId);
        // A non-null command list takes precedence, and the table-driven path below never runs.
        // PlayShowdownAnim performs its own reset of both sprites before returning.
        if (animData != null)
        {
            await PlayShowdownAnim(animData, evt.IsPlayer);
            return;
        }

        // Fallback to hardcoded table
        var anim = MoveAnimations.Get(evt.MoveId, evt.MoveCategory, evt.MoveType);
        // The type colour tints projectiles, beams and bursts; effects that pick fixed colours
        // ignore it.
        var typeColor = TypeColors.Get(evt.MoveType);

        // Attacker physical animation
        if (anim.Attack != AttackKind.None)
            await PlayAttackerForward(anim.Attack, evt.IsPlayer);

        // Projectile/FX layer — PlayFx already awaits full travel
        if (!IsValid) return;
        // A secondary effect runs at the same time as the main one with the same colour and power.
        // WhenAll finishes when the longer of the two ends.
        if (anim.Effect != EffectKind.None)
        {
            if (anim.SecondaryEffect != EffectKind.None)
                await Task.WhenAll(
                    PlayFx(anim.Effect, evt.IsPlayer, typeColor, anim.Power),
                    PlayFx(anim.SecondaryEffect, evt.IsPlayer, typeColor, anim.Power));
            else
                await PlayFx(anim.Effect, evt.IsPlayer, typeColor, anim.Power);
        }

        // Return to home after a forward strike
        if (!IsValid) return;
        // Only these three kinds leave the attacker away from home. Jump comes back inside its own
        // tween and Spin clears its rotation itself, so both skip this return.
        if (anim.Attack is AttackKind.Lunge or AttackKind.LungeHard or AttackKind.Dash)
            await PlayAttackerReturn(evt.IsPlayer);

        // Final cleanup: always return sprite to home position and reset visual state
        if (IsValid)
        {
            // This always targets the attacker's main sprite. It restores Modulate after effects
            // such as SelfDestruct, which leaves the user fully transparent, and snaps the
            // position home in case a return tween was cut short.
            var s = evt.IsPlayer ? _playerSprite : _enemySprite;
            s.Modulate = Colors.White;
            s.Position = evt.IsPlayer ? PlayerHomePos : EnemyHomePos;
        }
    }

    // ── Damage Animation ──────────────────────────────────────────────────────

    public async Task AnimateDamage(DamageEvent evt)
    {
        // Flash count, shake amplitude and shake length start at normal-hit values and are raised
        // below for critical and super-effective hits.
        if (!IsValid) return;
        var sprite = evt.IsPlayer ? _playerSprite : _enemySprite;
        var homePos = evt.IsPlayer ? PlayerHomePos : EnemyHomePos;
        var flashCount = 3;
        var shakeAmp = 3;
        var shakeDur = 0.25f;

        // A critical hit gives 5 flashes, a 5-pixel shake and 0.35 s of shaking. The flashes take
        // 5 × 0.06 s on plus 4 × 0.06 s off, which is 0.54 s, so the flashing outlasts the shake.
        if (evt.IsCritical)
        {
            flashCount = 5;
            shakeAmp = 5;
            shakeDur = 0.35f;
        }

        // Super effective: extra shake and a screen flash
        if (evt.Effectiveness > 1.5f)
        {
            // The test is strictly greater than 1.5, so multipliers of 2 or 4 qualify while 1 and
            // 0.5 do not. The bonus stacks on the critical amplitude, giving a 7-pixel shake for a
            // critical super-effective hit.
            shakeAmp += 2;
            // The screen flash is awaited before the defender reacts, so the 0.08 s flash and the
            // shake happen one after the other.
            await ScreenFlash(Colors.White, 0.08f);
            if (!IsValid) return;
        }

        // Flash the defender + shake simultaneously
        var flashTask = FlashSprite(sprite, flashCount, 0.06f, 0.06f);
        var shakeTask = ShakeSprite(sprite, homePos, shakeAmp, shakeDur);
        await Task.WhenAll(flashTask, shakeTask);

        // Reset sprite
        if (IsValid)
        {
            sprite.Modulate = Colors.White;
            // ShakeSprite normally ends at home, but either helper can stop early when the owner
            // becomes invalid, so both properties are forced back here.
            sprite.Position = homePos;
        }
    }

    // ── Heal Animation ────────────────────────────────────────────────────────

    public async Task AnimateHeal(bool isPlayer)
    {
        if (!IsValid) return;
        var center = isPlayer ? PlayerCenter : EnemyCenter;
        // Draws six green particles within 20 pixels either side of the centre, with SpeedMul (0.6
        // s) as their duration. SpawnParticles returns after 0.36 s, before the particles have
        // finished fading.
        await SpawnParticles(center, new Color(0.3f, 0.9f, 0.3f), 6, 20, SpeedMul);
    }

    // ── Status Animation ──────────────────────────────────────────────────────

    public async Task AnimateStatus(StatusEvent evt)
    {
        if (!IsValid) return;
        // Cured events show no animation here. Among the rest, only conditions that have a theme
        // colour animate.
        if (evt.Cured) return;  // Cured uses the message system

        var sprite = evt.IsPlayer ? _playerSprite : _enemySprite;
        // Poison and BadPoison share one colour, and any status not listed maps to white.
        var color = evt.Status switch
        {
            StatusCondition.Paralysis => UITheme.StatusParalysis,
            StatusCondition.Poison or StatusCondition.BadPoison => UITheme.StatusPoison,
            StatusCondition.Burn => UITheme.StatusBurn,
            StatusCondition.Sleep => UITheme.StatusSleep,
            StatusCondition.Freeze => UITheme.StatusFreeze,
            _ => Colors.White,
        };

        // A white result means there is no colour to show, so the method returns without creating
        // a tween.
        if (color == Colors.White) return;

        // Tween steps are sequential by default: the sprite tints to the status colour over 0.15
        // s, then returns to white over 0.25 s, 0.4 s in total.
        var tween = _owner.CreateTween();
        tween.TweenProperty(sprite, "modulate", color, 0.15f);
        tween.TweenProperty(sprite, "modulate", Colors.White, 0.25f);
        await AwaitTween(tween);
    }

    // ── Stat Change Animation ─────────────────────────────────────────────────

    public async Task AnimateStatChange(StatChangeEvent evt)
    {
        if (!IsValid) return;
        var center = evt.IsPlayer ? PlayerCenter : EnemyCenter;
        // Colour and arrow depend only on the sign of Stages. Zero counts as falling but draws no
        // arrows, leaving only the closing wait.
        var rising = evt.Stages > 0;
        var color = rising ? new Color(0.3f, 0.55f, 1f) : new Color(0.9f, 0.2f, 0.2f);
        var arrow = rising ? "↑" : "↓";
        // At most three arrows are drawn, so a change of -6 shows three red down arrows.
        var count = Math.Min(Math.Abs(evt.Stages), 3);

        for (var i = 0; i < count; i++)
        {
            // Arrows are centred on the sprite 12 pixels apart: count 3 gives offsets -12, 0 and
            // 12, and count 2 gives -6 and 6.
            var offsetX = (i - (count - 1) / 2f) * 12;
            var pos = center + new Vector2(offsetX, 0);
            // The floating text is not awaited. Each label rises 20 pixels over 0.6 s, fades from
            // 0.3 s to 0.9 s and frees itself, while this loop moves on after 0.1 s.
            _ = SpawnFloatingText(arrow, pos, color, SpeedMul);

            await Delay(0.1f);
            if (!IsValid) return;
        }

        // Three arrows take 0.3 s of staggering plus this 0.4 s, so the method returns before the
        // last label has fully faded.
        await Delay(0.4f);  // wait so the next text doesn't overlap
    }

    // ── Switch Animation ──────────────────────────────────────────────────────

    public async Task AnimateSwitch(SwitchEvent evt)
    {
        if (!IsValid) return;
        var sprite = evt.IsPlayer ? _playerSprite : _enemySprite;
        // Switching always uses the single-slot home position for the side.
        var homePos = evt.IsPlayer ? PlayerHomePos : EnemyHomePos;

        // Hide incoming (new) sprite at start
        sprite.Modulate = new Color(1, 1, 1, 0);

        // Ball arcs into the center of the incoming sprite
        var ballStart = evt.IsPlayer
            ? new Vector2(homePos.X + 44f, homePos.Y + 100f) // player side — ball from below
            : new Vector2(homePos.X + 44f, homePos.Y - 20f);  // enemy side — ball from above
        // The thrown ball here is a plain 8×8 red square, not the textured node that AnimateCatch
        // uses.
        var ball = CreateTempRect(ballStart, new Vector2(8, 8), new Color(0.9f, 0.2f, 0.2f));
        // Home plus (44,44) is the ball's top-left corner, which puts the middle of the 8-pixel
        // ball on the sprite centre. For the player, (92,132) + (4,4) = (96,136).
        var targetPos = homePos + new Vector2(44, 44);  // center of incoming sprite
        // The apex is midway in X and 30 pixels above the higher endpoint. Player: start (92,188)
        // and target (92,132) give (92,102). Enemy: start (354,-8) and target (354,56) give
        // (354,-38), above the top edge.
        var arc = new Vector2((ballStart.X + targetPos.X) / 2f, Mathf.Min(ballStart.Y, targetPos.Y) - 30);

        // An ease-out tween to the apex followed by an ease-in tween down makes a 0.3 s arc. Start
        // and target share X on both sides, so the ball travels straight up and then straight
        // down.
        var tween1 = _owner.CreateTween();
        tween1.TweenProperty(ball, "position", arc, 0.15f)
            .SetTrans(Tween.TransitionType.Quad).SetEase(Tween.EaseType.Out);
        await AwaitTween(tween1);

        // The ball is freed before returning early so it cannot remain on screen.
        if (!IsValid) { SafeFree(ball); return; }

        // Animate landing
        var tween2 = _owner.CreateTween();
        tween2.TweenProperty(ball, "position", targetPos, 0.15f)
            .SetTrans(Tween.TransitionType.Quad).SetEase(Tween.EaseType.In);
        await AwaitTween(tween2);

        // Free ball after landing
        SafeFree(ball);

        // The ball is already queued for freeing at this point, so an invalid owner only skips the
        // sprite's entrance.
        if (!IsValid) return;

        // Animate incoming sprite
        sprite.Position = homePos;
        // The sprite starts at 30% scale with whatever pivot it has, zero by default, so it grows
        // out from its top-left corner. The Back transition briefly overshoots full size before
        // settling.
        sprite.Scale = new Vector2(0.3f, 0.3f);
        sprite.Modulate = Colors.White;

        var tween3 = _owner.CreateTween();
        tween3.TweenProperty(sprite, "scale", Vector2.One, 0.2f)
            .SetTrans(Tween.TransitionType.Back).SetEase(Tween.EaseType.Out);
        await AwaitTween(tween3);
    }

    // ── Weather Animation ─────────────────────────────────────────────────────

    public async Task AnimateWeather(WeatherEvent evt)
    {
        if (!IsValid) return;
        // Only the start of weather animates; events that do not mark a start return at once.
        if (!evt.Started) return;

        // Rain/sun/sandstorm/hail particle tint
        var weatherTint = evt.Weather switch
        {
            Weather.Rain => new Color(0.4f, 0.6f, 1f, 0.15f),
            Weather.Sun => new Color(1f, 0.9f, 0.3f, 0.15f),
            Weather.Sandstorm => new Color(0.85f, 0.75f, 0.4f, 0.15f),
            Weather.Hail => new Color(0.8f, 0.9f, 1f, 0.15f),
            _ => Colors.White
        };

        // Spawn weather particles
        for (var i = 0; i < 12; i++)
        {
            // Twelve particles start just above the top edge at evenly spaced X values, from 0 up
            // to eleven twelfths of the viewport width. They are not awaited; the method returns
            // after 0.5 s while each particle keeps falling for 0.8 s.
            var x = i / 12f * UITheme.ViewportW;
            // The 0.15 alpha in each tint keeps the particles faint. A weather value that is not
            // listed gets opaque white particles.
            _ = SpawnWeatherParticle(new Vector2(x, -5), weatherTint, evt.Weather);
        }

        await Delay(0.5f);
    }

    // ── Ball Loading ─────────────────────────────────────────────────────────
    private static Texture2D? GetBallTexture(string? ballType)
    {
        // A null ball type uses the default key. The key is lower-cased before the path is built,
        // so an input of "Great_Ball" looks for great_ball.png.
        var key = (ballType ?? "poke_ball").ToLowerInvariant();
        var path = "res://sprites/balls/" + key + ".png";
        // A missing texture for the requested type falls back to the default ball texture, and to
        // null if that is missing too. CreateBallNode then turns null into a red square.
        if (ResourceLoader.Exists(path))
            return GD.Load<Texture2D>(path);
        // fallback to poke_ball
        return ResourceLoader.Exists("res://sprites/balls/poke_ball.png")
            ? GD.Load<Texture2D>("res://sprites/balls/poke_ball.png")
            : null;
    }

    /// <summary>
    /// Produces the node for the thrown ball at the given top-left corner and size and adds it to
    /// the owner. The caller frees it.
    /// </summary>
    private Control CreateBallNode(string? ballType, Vector2 pos, Vector2 size)
    {
        var tex = GetBallTexture(ballType);
        if (tex != null)
        {
            // IgnoreSize combined with the Scale stretch mode makes the texture fill exactly the
            // requested size whatever its pixel dimensions. Nearest filtering keeps pixel art
            // sharp when stretched.
            var tr = new TextureRect
            {
                Texture = tex,
                Position = pos,
                Size = size,
                ExpandMode = TextureRect.ExpandModeEnum.IgnoreSize,
                StretchMode = TextureRect.StretchModeEnum.Scale,
                TextureFilter = CanvasItem.TextureFilterEnum.Nearest,
            };
            _owner.AddChild(tr);
            return tr;
        }
        // The fallback is a red square of the same position and size, so the catch sequence runs
        // the same without any textures.
        return CreateTempRect(pos, size, new Color(0.9f, 0.2f, 0.2f));
    }

    // ── Catch Animation ───────────────────────────────────────────────────────

    public async Task AnimateCatch(CatchEvent evt)
    {
        if (!IsValid) return;

        // The 16×16 ball is thrown from (100,210) up to (300,-10), above the top edge, before it
        // drops onto the enemy.
        var ballSize = new Vector2(16, 16);
        var ballStart = new Vector2(100, 210);  // thrown from the player's side
        var ballEnd = new Vector2(300, -10);    // flight destination

        var ball = CreateBallNode(evt.BallType, ballStart, ballSize);

        // Phase 1: fly
        var tween1 = _owner.CreateTween();
        tween1.TweenProperty(ball, "position", ballEnd, 0.2f)
            .SetTrans(Tween.TransitionType.Quad).SetEase(Tween.EaseType.Out);
        await AwaitTween(tween1);

        if (!IsValid) { SafeFree(ball); return; }

        // EnemyHomePos plus (44,44) is (354,56), which places the ball near the enemy sprite's
        // centre.
        var landPos = EnemyHomePos + new Vector2(44, 44);
        var tween2 = _owner.CreateTween();
        tween2.TweenProperty(ball, "position", landPos, 0.2f)
            .SetTrans(Tween.TransitionType.Quad).SetEase(Tween.EaseType.In);
        await AwaitTween(tween2);

        if (!IsValid) { SafeFree(ball); return; }

        // Hide enemy sprite once the ball has landed
        _enemySprite.Visible = false;

        // Ball drops to its resting position
        var restPos = EnemyHomePos + new Vector2(44, 80);
        // The resting point (354,92) lies 36 pixels lower. The shakes and capture sparkles are all
        // placed relative to it.
        var tween3 = _owner.CreateTween();
        tween3.TweenProperty(ball, "position", restPos, 0.15f);
        await AwaitTween(tween3);

        if (!IsValid) { SafeFree(ball); return; }

        // Shakes
        for (var s = 0; s < evt.Shakes; s++)
        {
            // Each shake waits 0.4 s, then moves the ball 6 pixels left, 6 right and back at 0.08
            // s per step, 0.64 s per shake. Zero shakes skip straight to the result.
            if (!IsValid) break;
            await Delay(0.4f);  // pause between shakes
            if (!IsValid) break;

            // Shake + wobble
            var tween4 = _owner.CreateTween();
            tween4.TweenProperty(ball, "position:x", restPos.X - 6f, 0.08f);
            tween4.TweenProperty(ball, "position:x", restPos.X + 6f, 0.08f);
            tween4.TweenProperty(ball, "position:x", restPos.X, 0.08f);
            await AwaitTween(tween4);
        }

        // On a catch the enemy sprite stays hidden. On failure it is made visible again with white
        // Modulate after 0.2 s.
        if (evt.Caught)
        {
            await Delay(0.3f);  // capture sparkle pause
            if (IsValid)
            {
                for (var p = 0; p < 8; p++)
                {
                    // Eight sparkles at 45-degree steps fly 25 pixels out from restPos while
                    // fading over 0.3 s. The method waits 0.4 s for the burst.
                    var angle = p * Mathf.Pi * 2 / 8;
                    var dir = new Vector2(Mathf.Cos(angle), Mathf.Sin(angle));
                    var sparkle = CreateTempRect(restPos, new Vector2(4, 4), new Color(1f, 0.95f, 0.3f));
                    var sparkleTween = _owner.CreateTween();
                    sparkleTween.SetParallel(true);
                    sparkleTween.TweenProperty(sparkle, "position", restPos + dir * 25, 0.3f);
                    sparkleTween.TweenProperty(sparkle, "modulate:a", 0f, 0.3f);
                    _ = CleanupAfterTween(sparkle, sparkleTween); // rapid burst — fire-and-forget
                }
                await Delay(0.4f); // sparkle burst
            }
        }
        else
        {
            // Failed — ball opens, enemy breaks out after a slight delay
            await Delay(0.2f);
            if (IsValid)
            {
                _enemySprite.Visible = true;
                _enemySprite.Modulate = Colors.White;
            }
        }

        // The ball is freed on both outcomes; the sparkles free themselves once their tweens
        // finish.
        SafeFree(ball);
    }
    // Animated sparkle burst on a shiny Pokémon.
    public async Task AnimateShinySparkle(bool isPlayer)
    {
        if (!IsValid) return;
        // This is the same eight-way burst as the catch sparkle, but from the side's centre:
        // 3-pixel sparkles travel 30 pixels over 0.4 s, and the 0.5 s wait outlasts them.
        var center = isPlayer ? PlayerCenter : EnemyCenter;
        var sparkleColor = new Color(1f, 0.95f, 0.3f);
        for (var i = 0; i < 8; i++)
        {
            var angle = i * Mathf.Pi * 2 / 8;
            var dir = new Vector2(Mathf.Cos(angle), Mathf.Sin(angle));
            var sparkle = CreateTempRect(center, new Vector2(3, 3), sparkleColor);
            var tween = _owner.CreateTween();
            tween.SetParallel(true);
            tween.TweenProperty(sparkle, "position", center + dir * 30, 0.4f);
            tween.TweenProperty(sparkle, "modulate:a", 0f, 0.4f);
            _ = CleanupAfterTween(sparkle, tween); // rapid burst — fire-and-forget
        }
        await Delay(0.5f);
    }

    // Ability activation flash — gold tint pulse on the activating Pokémon.
    public async Task AnimateAbility(AbilityActivateEvent evt)
    {
        if (!IsValid) return;
        var sprite = evt.IsPlayer ? _playerSprite : _enemySprite;
        var tween = _owner.CreateTween();
        // Red and green above 1 brighten the sprite toward gold for 0.15 s, then it eases back to
        // white over 0.2 s.
        tween.TweenProperty(sprite, "modulate", new Color(1.3f, 1.3f, 1f, 1f), 0.15f);
        tween.TweenProperty(sprite, "modulate", Colors.White, 0.2f);
        await AwaitTween(tween);
    }

    // ── Miss / Dodge Animation ───────────────────────────────────────────────
    // Defender sways away

    public async Task AnimateMiss(MissEvent evt)
    {
        if (!IsValid) return;
        // evt.IsPlayer selects the opposite side's sprite as the one that sways, so a true value
        // moves the enemy.
        var target = evt.IsPlayer ? _enemySprite : _playerSprite;
        var targetHome = evt.IsPlayer ? EnemyHomePos : PlayerHomePos;

        // Target sways sideways then returns
        var tween = _owner.CreateTween();
        // Both sides sway 15 pixels toward positive X over 0.1 s and come back over 0.15 s. Only X
        // is tweened.
        tween.TweenProperty(target, "position:x", targetHome.X + 15f, 0.1f)
            .SetTrans(Tween.TransitionType.Quad).SetEase(Tween.EaseType.Out);
        tween.TweenProperty(target, "position:x", targetHome.X, 0.15f)
            .SetTrans(Tween.TransitionType.Quad).SetEase(Tween.EaseType.Out);
        await AwaitTween(tween);
    }

    // ── Recoil Animation ─────────────────────────────────────────────────────
    // Short damage flash on the user

    public async Task AnimateRecoil(bool isPlayer)
    {
        if (!IsValid) return;
        var sprite = isPlayer ? _playerSprite : _enemySprite;
        // Two flashes (0.06 s on, one 0.06 s gap) take 0.18 s. Modulate is reset afterwards in
        // case the loop stopped early.
        await FlashSprite(sprite, 2, 0.06f, 0.06f);
        if (IsValid) sprite.Modulate = Colors.White;
    }

    // ── Drain Animation ───────────────────────────────────────────────────────
    // Green tint on the drainer gaining HP

    public async Task AnimateDrain(bool drainerIsPlayer)
    {
        if (!IsValid) return;
        var drainer = drainerIsPlayer ? _playerSprite : _enemySprite;

        // Greenish tint — HP absorbed visual
        var tween = _owner.CreateTween();
        // Green above 1 with red and blue reduced gives a green cast; the two sequential steps
        // take 0.35 s.
        tween.TweenProperty(drainer, "modulate", new Color(0.6f, 1.2f, 0.6f), 0.15f);
        tween.TweenProperty(drainer, "modulate", Colors.White, 0.2f);
        await AwaitTween(tween);
    }

    // ── Charging Animation ──────────────────────────────────────────────────

    public async Task AnimateCharging(bool isPlayer, string chargeEffect)
    {
        if (!IsValid) return;
        var sprite = isPlayer ? _playerSprite : _enemySprite;
        var homePos = isPlayer ? PlayerHomePos : EnemyHomePos;

        var tween = _owner.CreateTween();
        // Parallel mode lets the movement and the fade share the same 0.3 s.
        tween.SetParallel(true);

        // "fly" and "bounce" lift the sprite 20 pixels, "dig" lowers it 15 and "dive" 10. Any
        // other string leaves a zero offset and adds no tweeners.
        var aboveOffset = chargeEffect switch
        {
            "fly" or "bounce" => new Vector2(0, -20),
            "dig" => new Vector2(0, 15),
            "dive" => new Vector2(0, 10),
            _ => Vector2.Zero,
        };

        if (aboveOffset != Vector2.Zero)
        {
            tween.TweenProperty(sprite, "position", homePos + aboveOffset, 0.3f);
            // Alpha drops to 0.25, which falls below the 0.9 threshold that RestoreFromCharging
            // checks.
            tween.TweenProperty(sprite, "modulate:a", 0.25f, 0.3f);
        }

        // With no tweeners added, the tween is killed rather than awaited, so the method returns
        // at once.
        if (aboveOffset != Vector2.Zero) await AwaitTween(tween);
        else tween.Kill();
    }

    /// <summary>
    /// Reverses AnimateCharging by bringing position and alpha back together over 0.15 s. Scale and
    /// colour channels are left unchanged.
    /// </summary>
    public async Task RestoreFromCharging(bool isPlayer)
    {
        if (!IsValid) return;
        var sprite = isPlayer ? _playerSprite : _enemySprite;
        // Returns when alpha is above 0.9, so calling it for a sprite that never faded changes
        // nothing.
        if (sprite == null || sprite.Modulate.A > 0.9f) return; // already visible

        var homePos = isPlayer ? PlayerHomePos : EnemyHomePos;
        var tween = _owner.CreateTween();
        tween.SetParallel(true);
        tween.TweenProperty(sprite, "position", homePos, 0.15f);
        tween.TweenProperty(sprite, "modulate:a", 1f, 0.15f);
        await AwaitTween(tween);
    }

    // ── Source-Parsed Showdown Animation ─────────────────────────────────────
    // Sprites are positioned by their top-left corner.
    private async Task PlayShowdownAnim(List<AnimCmd> cmds, bool isPlayerAtk)
    {
        // A null or empty list does nothing. Otherwise commands run in order: sprite moves and
        // waits are awaited inline, while fx and bg commands start in the background and overlap
        // later commands.
        if (!IsValid || cmds == null || cmds.Count == 0) return;

        var atkSprite = isPlayerAtk ? _playerSprite : _enemySprite;
        var defSprite = isPlayerAtk ? _enemySprite : _playerSprite;
        var atkHome = isPlayerAtk ? PlayerHomePos : EnemyHomePos;
        var defHome = isPlayerAtk ? EnemyHomePos : PlayerHomePos;

        // The background tasks are collected so the method finishes only after every effect and
        // flash started by the list has ended.
        var bgTasks = new List<Task>();

        foreach (var cmd in cmds)
        {
            // An invalid owner stops further commands, but the already-started background tasks
            // are still awaited; they return early on their own.
            if (!IsValid) break;

            switch (cmd.Kind)
            {
                case "fx":
                    bgTasks.Add(ShowdownFx(cmd, isPlayerAtk));
                    break;

                case "sa":
                    // Awaited, so the next command waits until the attacker's move, scale or fade
                    // has finished.
                    await ShowdownSpriteAnim(atkSprite, atkHome, isPlayerAtk ? PlayerCenter : EnemyCenter, cmd, isPlayerAtk);
                    break;

                case "da":
                    // The same for the defender's sprite. The attacker flag is passed unchanged,
                    // so "d" and "a" reference modes keep meaning defender and attacker.
                    await ShowdownSpriteAnim(defSprite, defHome, isPlayerAtk ? EnemyCenter : PlayerCenter, cmd, isPlayerAtk);
                    break;

                case "w":
                    {
                        // Milliseconds are scaled by SpeedMul: 500 ms becomes 0.3 s. Values of 16
                        // ms or less scale below 0.01 s and are skipped.
                        var wMs = cmd.Milliseconds / 1000f * SpeedMul;
                        if (wMs > 0.01f) await Delay(wMs);
                    }
                    break;

                case "bg":
                    // Each bg command's flash starts now and is awaited only at the end.
                    bgTasks.Add(ShowdownBg(cmd));
                    break;

                case "dd":
                {
                    // This case and the next only wait their scaled time, exactly like "w". A
                    // command kind not listed is ignored with no wait.
                    var al = cmd.Milliseconds / 1000f * SpeedMul;  // disappear
                    if (al > 0.01f) await Delay(al);
                    break;
                }

                case "ad":
                {
                    var aa = cmd.Milliseconds / 1000f * SpeedMul;  // appear
                    if (aa > 0.01f) await Delay(aa);
                    break;
                }
            }
        }

        // Wait for background effects (only if there are any)
        if (bgTasks.Count > 0)
        {
            // Exceptions from the background tasks are swallowed so the sprite reset below still
            // runs.
            try { await Task.WhenAll(bgTasks); }
            catch { /* ignore cancellation */ }
        }
        // Reset sprites to home positions to prevent drift from off-screen animations
        if (IsValid)
        {
            // Both sprites are snapped home with unit scale and white Modulate, undoing any
            // offset, scale or fade left by "sa" or "da" commands.
            atkSprite.Position = atkHome;
            atkSprite.Scale = Vector2.One;
            atkSprite.Modulate = Colors.White;
            defSprite.Position = defHome;
            defSprite.Scale = Vector2.One;
            defSprite.Modulate = Colors.White;
        }
    }

    /// <summary>
    /// Runs one effect command. It waits the scaled start delay, places a node at the resolved
    /// start state, tweens it toward the end state, then applies the end behaviour and frees the
    /// node.
    /// </summary>
    private async Task ShowdownFx(AnimCmd cmd, bool isPlayerAtk)
    {
        if (!IsValid) return;

        // Times are milliseconds scaled by SpeedMul, and a missing End defaults to 400 ms. Start
        // 100 ms and End 500 ms give a 0.06 s delay and a 0.3 s end, so the effect animates for
        // 0.24 s.
        var startDelay = (cmd.Start?.Milliseconds ?? 0) / 1000f * SpeedMul;
        var endTime = (cmd.End?.Milliseconds ?? 400) / 1000f * SpeedMul;
        var duration = endTime - startDelay;
        // When End is not at least 0.03 s after Start, the length becomes 0.25 s. For example,
        // Start 600 ms and End 400 ms give -0.12 s, which is replaced.
        if (duration < 0.03f) duration = 0.25f;

        if (startDelay > 0.01f)
        {
            await Delay(startDelay);
            if (!IsValid) return;
        }

        // ── Resolve start and end positions ──
        var startPos = ResolveFxPos(cmd.Start, null, null, isPlayerAtk);
        // End inherits Start's X and Y reference modes when its own are null. With no End the
        // effect stays where it started.
        var endPos = cmd.End != null ? ResolveFxPos(cmd.End, cmd.Start?.XMode, cmd.Start?.YMode, isPlayerAtk) : startPos;

        // ── Resolve scale and opacity ──
        var startSc = cmd.Start?.Scale ?? 1f;
        // The uniform Scale multiplies each axis, so Start Scale 2 with no ScaleX gives 2 on both
        // axes.
        var startXs = (cmd.Start?.ScaleX ?? 1f) * startSc;
        var startYs = (cmd.Start?.ScaleY ?? 1f) * startSc;

        // End's uniform Scale falls back to Start's, but End's ScaleX and ScaleY fall back to 1.
        // Start Scale 2 and ScaleX 3, with End giving neither, go from 6 to 2 in X.
        var endSc = cmd.End?.Scale ?? startSc;
        var endXs = (cmd.End?.ScaleX ?? 1f) * endSc;
        var endYs = (cmd.End?.ScaleY ?? 1f) * endSc;

        // Opacity defaults to 1 and End falls back to Start, so a fade happens only when the two
        // differ.
        var startOp = cmd.Start?.Opacity ?? 1f;
        var endOp = cmd.End?.Opacity ?? startOp;

        var node = CreateFxNode(cmd.Sprite, startPos, startXs, startYs, startOp);

        // CreateFxNode returns null only when the owner is no longer valid.
        if (node == null) return;

        // ── Animate position, scale, opacity ──
        var (trans, ease) = MapEasing(cmd.Easing);
        var tween = _owner.CreateTween();
        tween.SetParallel(true);

        // Each property is tweened only when it actually changes. The node's top-left corner is
        // its centre minus FxHalf, so tweening to endPos - FxHalf keeps the centre on the resolved
        // point.
        if (startPos.DistanceTo(endPos) > 0.5f)
            tween.TweenProperty(node, "position", endPos - FxHalf, duration).SetTrans(trans).SetEase(ease);

        if (Math.Abs(endXs - startXs) > 0.01f || Math.Abs(endYs - startYs) > 0.01f)
            tween.TweenProperty(node, "scale", new Vector2(endXs, endYs), duration).SetTrans(trans).SetEase(ease);

        if (Math.Abs(endOp - startOp) > 0.01f)
            tween.TweenProperty(node, "modulate:a", endOp, duration).SetTrans(trans).SetEase(ease);

        // Holds static effects on screen for the duration.
        tween.TweenInterval(duration);

        // In parallel mode the interval runs alongside the property tweens. The tween therefore
        // lasts at least the duration, and it is never empty even when nothing changes.
        await AwaitTween(tween);
        if (!IsValid) { SafeFree(node); return; }

        // ── Apply end behavior ──
        switch (cmd.EndBehavior)
        {
            // "fade" drops alpha to zero over 0.072 s, and "explode" also grows the node to 1.5
            // times its scale in that time. Any other or missing behaviour frees the node at once.
            case "fade":
                var eTween = _owner.CreateTween();
                eTween.TweenProperty(node, "modulate:a", 0f, 0.072f);
                await AwaitTween(eTween);
                SafeFree(node);
                break;
            case "explode":
                var exTween = _owner.CreateTween();
                exTween.SetParallel(true);
                exTween.TweenProperty(node, "scale", node.Scale * 1.5f, 0.072f);
                exTween.TweenProperty(node, "modulate:a", 0f, 0.072f);
                await AwaitTween(exTween);
                SafeFree(node);
                break;
            default:
                SafeFree(node);
                break;
        }
    }

    /// <summary>
    /// Moves, scales or fades one main sprite to the command's Start state. It is tweened when the
    /// scaled time allows and applied instantly otherwise.
    /// </summary>
    private async Task ShowdownSpriteAnim(TextureRect sprite, Vector2 home, Vector2 center, AnimCmd cmd, bool isPlayerAtk)
    {
        if (!IsValid || cmd.Start == null) return;
        var st = cmd.Start;

        // Milliseconds of zero or less default to 150 ms, which scales to 0.09 s.
        var time = (st.Milliseconds > 0 ? st.Milliseconds : 150) / 1000f * SpeedMul;

        // ── Resolve target position ──
        // target = reference + d * 0.5
        var targetX = home.X;
        var targetY = home.Y;

        var atkRef = isPlayerAtk ? PlayerHomePos : EnemyHomePos;
        var defRef = isPlayerAtk ? EnemyHomePos : PlayerHomePos;

        var xref = st.XMode;
        var yref = st.YMode;

        // The reference is the defender's or attacker's single-slot home for modes "d" and "a",
        // and the sprite's own home for any other mode, including null.
        var refX = xref == "d" ? defRef.X : xref == "a" ? atkRef.X : home.X;
        var refY = yref == "d" ? defRef.Y : yref == "a" ? atkRef.Y : home.Y;

        // Deltas are halved, and DeltaY is subtracted because screen Y grows downward. With the
        // player attacking, mode "d", DeltaX 40 and DeltaY 20 give (310+20, 12-10) = (330,2).
        // These are top-left positions, whereas ResolveFxPos works from centres.
        targetX = refX + st.DeltaX * 0.5f;
        targetY = refY - st.DeltaY * 0.5f;  // Godot Y is inverted

        var target = new Vector2(targetX, targetY);

        // The uniform Scale multiplies both axes. Results within 0.01 of 1 leave the sprite's
        // scale as it is.
        var sc = st.Scale;
        var sx = st.ScaleX * sc;
        var sy = st.ScaleY * sc;
        var scale = new Vector2(sx, sy);

        // Scaled times under 0.02 s, which is 33 ms or less before scaling, are applied instantly
        // instead of tweened.
        if (time < 0.02f)
        {
            sprite.Position = target;
            if (Math.Abs(sx - 1) > 0.01f || Math.Abs(sy - 1) > 0.01f)
                sprite.Scale = scale;
            // Opacity can only lower alpha here: values of 0.99 and above leave Modulate
            // untouched, and lower values replace Modulate with white at that alpha.
            if (st.Opacity < 0.99f)
                sprite.Modulate = new Color(1, 1, 1, st.Opacity);
            return;
        }

        var (trans, ease) = MapEasing(cmd.Easing);
        var tween = _owner.CreateTween();
        tween.SetParallel(true);

        tween.TweenProperty(sprite, "position", target, time)
             .SetTrans(trans).SetEase(ease);

        if (Math.Abs(sx - 1) > 0.01f || Math.Abs(sy - 1) > 0.01f)
            tween.TweenProperty(sprite, "scale", scale, time)
                 .SetTrans(trans).SetEase(ease);

        if (st.Opacity < 0.99f)
            tween.TweenProperty(sprite, "modulate:a", st.Opacity, time)
                 .SetTrans(trans).SetEase(ease);

        await AwaitTween(tween);
    }

    /// <summary>
    /// Shows one full-viewport colour flash after the command's delay, holds it, fades it and frees
    /// it.
    /// </summary>
    private async Task ShowdownBg(AnimCmd cmd)
    {
        if (!IsValid) return;

        // Delay and length are scaled by SpeedMul. A length of zero defaults to 300 ms, and an
        // opacity of zero or less becomes 0.3.
        var delay = cmd.Delay / 1000f * SpeedMul;
        var durSec = (cmd.Milliseconds > 0 ? cmd.Milliseconds : 300) / 1000f * SpeedMul;
        var opacity = cmd.Opacity > 0 ? cmd.Opacity : 0.3f;

        if (delay > 0.01f)
        {
            await Delay(delay);
            if (!IsValid) return;
        }

        var color = ParseShowdownColor(cmd.Color, opacity);

        // Simple full-screen color rect
        var flash = new ColorRect { Position = Vector2.Zero, Size = new Vector2(UITheme.ViewportW, UITheme.ViewportH), Color = color };
        _owner.AddChild(flash);

        // Hold at visible state first, then fade
        var holdTime = durSec * 0.4f;
        // The flash holds for 40% of the scaled length, then fades over the scaled length times
        // SpeedMul again. 300 ms gives 0.18 s, a 0.072 s hold and a 0.108 s fade.
        var fadeTime = durSec * SpeedMul;
        await Delay(holdTime);
        // The flash is checked on its own as well, because it may already have been freed during
        // the hold.
        if (IsValid && GodotObject.IsInstanceValid(flash))
        {
            var ft = _owner.CreateTween();
            ft.TweenProperty(flash, "modulate:a", 0f, fadeTime);
            await AwaitTween(ft);
        }

        SafeFree(flash);
    }

    /// <summary>
    /// Turns an effect state into a screen point. It starts from the attacker's centre, the
    /// defender's centre or a fixed point, then adds the state's halved deltas.
    /// </summary>
    private Vector2 ResolveFxPos(AnimState? st, string? fallbackXr, string? fallbackYr, bool isPlayerAtk)
    {
        // A null state resolves to the player's centre whichever side is attacking.
        if (st == null) return PlayerCenter;

        var atkOrigin = isPlayerAtk ? PlayerCenter : EnemyCenter;
        var defOrigin = isPlayerAtk ? EnemyCenter : PlayerCenter;

        // Each axis uses its own mode first, then the fallback taken from Start, then "a". An
        // unrecognised mode behaves like "a".
        var xr = st.XMode ?? fallbackXr ?? "a";
        var yr = st.YMode ?? fallbackYr ?? "a";

        // "r" uses the fixed point (240,135) in place of either centre.
        var originX = xr switch
        {
            "a" => atkOrigin.X,
            "d" => defOrigin.X,
            "r" => 240f,
            _ => atkOrigin.X,
        };
        var originY = yr switch
        {
            "a" => atkOrigin.Y,
            "d" => defOrigin.Y,
            "r" => 135f,  // screen center
            _ => atkOrigin.Y,
        };

        // Offsets are scaled by 0.5; FX positions refer to the effect's center.
        var ox = originX + st.DeltaX * 0.5f;
        // The deltas are halved and Y is negated, as for sprite moves but around centres. With the
        // player attacking, X mode "d" with DeltaX 20 and Y mode "a" with DeltaY 40 give (358+10,
        // 136-20) = (368,116).
        var oy = originY - st.DeltaY * 0.5f;

        return new Vector2(ox, oy);
    }


    // Easing map from Showdown to Godot Tween
    private static (Tween.TransitionType trans, Tween.EaseType ease) MapEasing(string? e) => e switch
    {
        "linear" => (Tween.TransitionType.Linear, Tween.EaseType.InOut),
        "accel" => (Tween.TransitionType.Quad, Tween.EaseType.In),
        "decel" => (Tween.TransitionType.Quad, Tween.EaseType.Out),
        "swing" => (Tween.TransitionType.Sine, Tween.EaseType.InOut),
        "ballistic" => (Tween.TransitionType.Quad, Tween.EaseType.Out),
        "ballistic2" => (Tween.TransitionType.Quad, Tween.EaseType.Out),
        "ballistic2Back" => (Tween.TransitionType.Back, Tween.EaseType.Out),
        "ballistic2Under" => (Tween.TransitionType.Quad, Tween.EaseType.Out),
        _ => (Tween.TransitionType.Quad, Tween.EaseType.InOut),
    };

    /// <summary>
    /// Builds one effect node centred on a point with the given scale and opacity and adds it to
    /// the owner. The caller frees it.
    /// </summary>
    private Control? CreateFxNode(string? spriteName, Vector2 center, float scaleX, float scaleY, float opacity)
    {
        if (!IsValid) return null;

        // The texture comes from FxSpriteCache. When none is found, a 12×12 orange square is used
        // instead.
        var tex = FxSpriteCache.Get(spriteName);

        Control node;

        if (tex != null)
        {
            // The textured node is 40×40 with its pivot in the middle, placed so its centre is the
            // given point; opacity is applied through Modulate.
            var tr = new TextureRect
            {
                Texture = tex,
                ExpandMode = TextureRect.ExpandModeEnum.IgnoreSize,
                StretchMode = TextureRect.StretchModeEnum.Scale,
                Size = new Vector2(FxBase, FxBase),
                PivotOffset = FxHalf,
                Position = center - FxHalf,
                Scale = new Vector2(scaleX, scaleY),
                Modulate = new Color(1, 1, 1, opacity),
            };
            node = tr;
        }
        else
        {
            // Fallback: colored rect
            var cr = new ColorRect
            {
                Size = new Vector2(12, 12),
                PivotOffset = new Vector2(6, 6),
                Position = center - new Vector2(6, 6),
                Color = new Color(0.9f, 0.7f, 0.3f, opacity),
                Scale = new Vector2(scaleX, scaleY),
            };
            node = cr;
        }

        // The node is added to the owner like every temporary node here, and the caller is
        // responsible for freeing it.
        _owner.AddChild(node);
        return node;
    }

    /// <summary>
    /// Reads a "#rrggbb" or "rgb(r, g, b)" string into a Color whose alpha is always the given
    /// opacity.
    /// </summary>
    private static Color ParseShowdownColor(string? c, float opacity)
    {
        // Null or empty gives black at the given opacity, as does any string that neither branch
        // can read.
        if (string.IsNullOrEmpty(c)) return new Color(0, 0, 0, opacity);

        c = c.Trim();

        // Only the first six hex digits are read: "#ff8000" gives (1, 0.502, 0), and a longer
        // form's extra digits are ignored. Short forms such as "#fff" fail the length check and
        // end up black.
        if (c.StartsWith('#') && c.Length >= 7)
        {
            try
            {
                // Convert throws on non-hex characters. The empty catch lets such strings fall
                // through to the rgb check and then to black.
                var r = Convert.ToInt32(c.Substring(1, 2), 16);
                var g = Convert.ToInt32(c.Substring(3, 2), 16);
                var b = Convert.ToInt32(c.Substring(5, 2), 16);
                return new Color(r / 255f, g / 255f, b / 255f, opacity);
            }
            catch { }
        }

        // "rgb(255, 0, 0)" gives red. An "rgba(" string does not start with "rgb(" and ends up
        // black, and components are divided by 255 as given.
        if (c.StartsWith("rgb(", StringComparison.OrdinalIgnoreCase))
        {
            var parts = c.Replace("rgb(", "").Replace(")", "").Split(',');
            if (parts.Length >= 3 &&
                int.TryParse(parts[0].Trim(), out var pr) &&
                int.TryParse(parts[1].Trim(), out var pg) &&
                int.TryParse(parts[2].Trim(), out var pb))
            {
                return new Color(pr / 255f, pg / 255f, pb / 255f, opacity);
            }
        }

        return new Color(0, 0, 0, opacity);
    }

    // ── Attacker Animations ───────────────────────────────────────────────────

    private async Task PlayAttackerForward(AttackKind action, bool isPlayer)
    {
        if (!IsValid) return;

        var sprite = isPlayer ? _playerSprite : _enemySprite;
        var home = isPlayer ? PlayerHomePos : EnemyHomePos;
        // dir mirrors the strike: Lunge moves the player from X 48 to 78 and the enemy from 310 to
        // 280.
        var dir = isPlayer ? 1f : -1f;  // player charges right, enemy charges left

        switch (action)
        {
            // Lunge moves 30 pixels in 0.08 s, LungeHard 45 in 0.1 s and Dash 55 in 0.04 s with
            // Expo easing. Each leaves the sprite forward until PlayAttackerReturn.
            case AttackKind.Lunge:
                var tween1 = _owner.CreateTween();
                tween1.TweenProperty(sprite, "position:x", home.X + 30 * dir, 0.08f)
                     .SetTrans(Tween.TransitionType.Quad).SetEase(Tween.EaseType.In);
                await AwaitTween(tween1);
                break;

            case AttackKind.LungeHard:
                var tween2 = _owner.CreateTween();
                tween2.TweenProperty(sprite, "position:x", home.X + 45 * dir, 0.1f)
                     .SetTrans(Tween.TransitionType.Quad).SetEase(Tween.EaseType.In);
                await AwaitTween(tween2);
                break;

            case AttackKind.Dash:
                var tween3 = _owner.CreateTween();
                tween3.TweenProperty(sprite, "position:x", home.X + 55 * dir, 0.04f)
                     .SetTrans(Tween.TransitionType.Expo).SetEase(Tween.EaseType.In);
                await AwaitTween(tween3);
                break;

            // Jump rises 28 pixels and lands within one sequential tween, 0.2 s in total, so it
            // needs no return step.
            case AttackKind.Jump:
                var tween4 = _owner.CreateTween();
                tween4.TweenProperty(sprite, "position:y", home.Y - 28, 0.12f)
                     .SetTrans(Tween.TransitionType.Quad).SetEase(Tween.EaseType.Out);
                tween4.TweenProperty(sprite, "position:y", home.Y, 0.08f)
                     .SetTrans(Tween.TransitionType.Quad).SetEase(Tween.EaseType.In);
                await AwaitTween(tween4);
                break;

            case AttackKind.Spin:
                // The pivot moves to the sprite's middle so it spins in place. Rotation and pivot
                // are cleared afterwards, so later scale tweens, such as the switch-in, grow from
                // the top-left corner again.
                sprite.PivotOffset = SpriteSize / 2;
                var tween5 = _owner.CreateTween();
                tween5.TweenProperty(sprite, "rotation", Mathf.Tau, 0.2f); // full rotation
                await AwaitTween(tween5);
                if (IsValid) { sprite.Rotation = 0; sprite.PivotOffset = Vector2.Zero; }
                break;
        }
    }

    /// <summary>
    /// Brings both axes back to home over 0.12 s with ease-out. It is used only after the three
    /// forward kinds.
    /// </summary>
    private async Task PlayAttackerReturn(bool isPlayer)
    {
        if (!IsValid) return;

        var sprite = isPlayer ? _playerSprite : _enemySprite;
        var home = isPlayer ? PlayerHomePos : EnemyHomePos;

        var tween = _owner.CreateTween();
        tween.TweenProperty(sprite, "position", home, 0.12f)
            .SetTrans(Tween.TransitionType.Quad).SetEase(Tween.EaseType.Out);
        await AwaitTween(tween);
    }

    // ── Defender Animations ───────────────────────────────────────────────────

    private async Task FlashSprite(TextureRect sprite, int count, float onTime, float offTime)
    {
        // Each flash sets Modulate to three times white, which overbrightens the texture, then
        // back to white. The gap is skipped after the last flash, so count 3 with 0.06 s timings
        // lasts 0.30 s and ends white.
        for (var i = 0; i < count; i++)
        {
            if (!IsValid) return;
            sprite.Modulate = new Color(3f, 3f, 3f);  // white flash
            await Delay(onTime);
            if (!IsValid) return;
            sprite.Modulate = Colors.White;
            if (offTime > 0 && i < count - 1) await Delay(offTime);
        }
    }

    /// <summary>
    /// Steps every 0.03 s, alternating +amplitude and -amplitude around home, until the summed
    /// steps reach the duration. 0.25 s gives 9 steps (0.27 s) and 0.35 s about 12.
    /// </summary>
    private async Task ShakeSprite(TextureRect sprite, Vector2 homePos, float amplitude, float duration)
    {
        if (!IsValid) return;
        var elapsed = 0f;
        var step = 0;

        while (elapsed < duration)
        {
            // An invalid owner ends the loop before the final snap home, which is why callers
            // reset the position themselves.
            if (!IsValid) return;

            // Alternating left/right shake
            var offset = (step % 2 == 0 ? 1 : -1) * amplitude;
            sprite.Position = new Vector2(homePos.X + offset, homePos.Y);
            await Delay(0.03f);
            elapsed += 0.03f;
            step++;
        }

        // Always return to home
        sprite.Position = homePos;
    }

    // ── Particle Effects ──────────────────────────────────────────────────────

    private async Task SpawnProjectile(Vector2 from, Vector2 to, Color color, float duration, float size)
    {
        // The orb is placed by its top-left corner, so half its size is subtracted at both ends to
        // keep its middle on from and to. Ease-in makes it speed up into the target.
        if (!IsValid) return;

        var halfSize = new Vector2(size / 2, size / 2);
        var orb = CreateTempRect(from - halfSize, new Vector2(size, size), color);
        var tween = _owner.CreateTween();
        tween.TweenProperty(orb, "position", to - halfSize, duration)
            .SetTrans(Tween.TransitionType.Quad).SetEase(Tween.EaseType.In);
        await AwaitTween(tween);
        SafeFree(orb);
    }

    /// <summary>
    /// Shows a 12-point label at pos in the given colour that drifts 20 pixels up and fades. It
    /// frees the label when the tween ends.
    /// </summary>
    private async Task SpawnFloatingText(string text, Vector2 pos, Color color, float duration)
    {
        if (!IsValid) return;

        var label = UITheme.CreateLabel(text, 12);
        label.Position = pos;
        label.AddThemeColorOverride("font_color", color);
        _owner.AddChild(label);

        var tween = _owner.CreateTween();
        tween.SetParallel(true);
        tween.TweenProperty(label, "position:y", pos.Y - 20, duration);
        // The fade starts halfway through, so with duration 0.6 the label is gone at 0.9 s; a
        // parallel tween finishes with its longest step.
        tween.TweenProperty(label, "modulate:a", 0f, duration).SetDelay(duration * 0.5f);
        await AwaitTween(tween);
        SafeFree(label);
    }

    /// <summary>
    /// Scatters rising, fading particles around a centre and returns before they finish. Each
    /// particle frees itself through CleanupAfterTween.
    /// </summary>
    private async Task SpawnParticles(Vector2 center, Color color, int count, float spread, float duration)
    {
        if (!IsValid) return;

        var rng = new Random();

        for (var i = 0; i < count; i++)
        {
            // Particles start on the centre's Y at a random X within ±spread, and each rises
            // between 15 and 35 pixels.
            var x = center.X + (float)(rng.NextDouble() * spread * 2 - spread);
            var y = center.Y;
            var particle = CreateTempRect(new Vector2(x, y), new Vector2(3, 3), color);

            var endY = y - 15 - (float)(rng.NextDouble() * 20); // particles rise upward
            var tween = _owner.CreateTween();
            tween.SetParallel(true);
            tween.TweenProperty(particle, "position:y", endY, duration);
            // Each particle starts fading at 40% of the duration.
            tween.TweenProperty(particle, "modulate:a", 0f, duration).SetDelay(duration * 0.4f);
            _ = CleanupAfterTween(particle, tween); // rapid burst — fire-and-forget
        }

        // The method waits only duration × SpeedMul, 0.36 s for a 0.6 s duration, so callers
        // continue while particles are still fading.
        await Delay(duration * SpeedMul);
    }

    /// <summary>
    /// Covers the viewport with the colour at 0.7 alpha for the duration, then frees it without
    /// fading.
    /// </summary>
    private async Task ScreenFlash(Color color, float duration)
    {
        if (!IsValid) return;

        var flash = new ColorRect
        {
            Position = Vector2.Zero,
            Size = new Vector2(UITheme.ViewportW, UITheme.ViewportH),
            Color = new Color(color.R, color.G, color.B, 0.7f),
        };
        _owner.AddChild(flash);

        await Delay(duration);
        SafeFree(flash);
    }

    /// <summary>
    /// An 8×8 square placed around the point scales to 6 times, 48 pixels across, while fading out
    /// over the duration. It is freed when the tween ends.
    /// </summary>
    private async Task SpawnExpandingRing(Vector2 center, Color color, float duration)
    {
        if (!IsValid) return;

        var ring = new ColorRect
        {
            Position = center - new Vector2(4, 4),
            Size = new Vector2(8, 8),
            Color = new Color(color.R, color.G, color.B, 0.7f),
        };
        _owner.AddChild(ring);

        var tween = _owner.CreateTween();
        tween.SetParallel(true);
        tween.TweenProperty(ring, "scale", new Vector2(6, 6), duration)
            .SetTrans(Tween.TransitionType.Quad).SetEase(Tween.EaseType.Out);
        tween.TweenProperty(ring, "modulate:a", 0f, duration);
        await AwaitTween(tween);
        SafeFree(ring);
    }

    private async Task SpawnWeatherParticle(Vector2 startPos, Color color, Weather weather)
    {
        if (!IsValid) return;

        // Particle size and drift vary by weather type
        var size = weather == Weather.Hail ? 4 : 2f;
        // Rain particles are 2×6 streaks, hail 4×4 and any other weather 2×2.
        var fall = weather == Weather.Rain ? 6f : size;
        var particle = CreateTempRect(startPos, new Vector2(size, fall), color);
        // Every particle falls to Y 280 over 0.8 s from wherever it starts. Sandstorm drifts 60
        // pixels to the right and other weather 10.
        var endY = 280f;  // just below the screen
        var drift = weather == Weather.Sandstorm ? 60f : 10f;

        var tween = _owner.CreateTween();
        tween.SetParallel(true);
        tween.TweenProperty(particle, "position:y", endY, 0.8f);
        tween.TweenProperty(particle, "position:x", startPos.X + drift, 0.8f);
        // The fade starts at 0.4 s, halfway through the fall.
        tween.TweenProperty(particle, "modulate:a", 0f, 0.8f).SetDelay(0.4f);
        await AwaitTween(tween);
        SafeFree(particle);
    }

    // ── Helpers ───────────────────────────────────────────────────────────────

    private ColorRect CreateTempRect(Vector2 pos, Vector2 size, Color color)
    {
        // Adds a plain rect under the owner. The caller frees it through SafeFree, FadeAndFree or
        // CleanupAfterTween.
        var rect = new ColorRect { Position = pos, Size = size, Color = color };
        _owner.AddChild(rect);
        return rect;
    }

    private async Task FadeAndFree(Node node, float duration)
    {
        // When the owner or the node is gone, the node is freed immediately. Otherwise its alpha
        // fades to zero over the duration before it is freed.
        if (!IsValid || !GodotObject.IsInstanceValid(node)) { SafeFree(node); return; }
        var tween = _owner.CreateTween();
        tween.TweenProperty(node, "modulate:a", 0f, duration);
        await AwaitTween(tween);
        SafeFree(node);
    }

    private async Task AwaitTween(Tween tween)
    {
        // Returns without waiting when the owner is invalid. Callers that go on to touch nodes
        // therefore recheck IsValid after the await.
        if (!IsValid) return;
        await _owner.ToSignal(tween, Tween.SignalName.Finished);
    }

    private async Task Delay(float seconds)
    {
        if (!IsValid) return;
        // Uses a one-shot SceneTreeTimer from the owner's tree. GetTree is reached only after
        // IsValid has confirmed the owner is inside the tree.
        await _owner.ToSignal(_owner.GetTree().CreateTimer(seconds), SceneTreeTimer.SignalName.Timeout);
    }

    private async Task CleanupAfterTween(Node node, Tween tween)
    {
        // Lets burst particles free themselves after their tween finishes, without the spawning
        // method awaiting them.
        if (!IsValid) return;
        await _owner.ToSignal(tween, Tween.SignalName.Finished);
        SafeFree(node);
    }

    private static void SafeFree(Node node)
    {
        // Frees only objects that still exist. QueueFree defers the deletion to the end of the
        // current frame.
        if (GodotObject.IsInstanceValid(node))
            node.QueueFree();
    }

    // ═════════════ FX Implementations ═════════════

    private Task PlayFx(EffectKind fx, bool isPlayerAtk, Color c, byte power)
    {
        // Returns the chosen effect's task without awaiting it, so AnimateMoveUsed can run two
        // effects together through WhenAll.
        if (!IsValid) return Task.CompletedTask;

        var atkCenter = isPlayerAtk ? PlayerCenter : EnemyCenter;
        var defCenter = isPlayerAtk ? EnemyCenter : PlayerCenter;
        var atkSprite = isPlayerAtk ? _playerSprite : _enemySprite;
        var defSprite = isPlayerAtk ? _enemySprite : _playerSprite;
        var atkHome = isPlayerAtk ? PlayerHomePos : EnemyHomePos;
        // Power is halved into p. Power 2 gives p 1, making an Orb 6 + 4 = 10 pixels and a Beam 4
        // thick; power 0 gives the smallest sizes.
        float p = power / 2f;

        // Most effects aim from the attacker's centre to the defender's. SoundRings, Shield,
        // GlowUp and Heal act on the attacker's side, DrainOrbs runs from defender to attacker,
        // and any unlisted kind completes at once.
        return fx switch
        {
            EffectKind.Orb => FxProjectile(atkCenter, defCenter, c, 0.25f, 6 + 4 * p),
            EffectKind.OrbFast => FxProjectile(atkCenter, defCenter, c, 0.12f, 5),
            EffectKind.OrbMulti => FxOrbMulti(atkCenter, defCenter, c, p),
            EffectKind.OrbArc => FxOrbArc(atkCenter, defCenter, c, p),
            EffectKind.Beam => FxBeam(atkCenter, defCenter, c, 2 + 2 * p),
            EffectKind.BeamWide => FxBeamWide(atkCenter, defCenter, c, 6 + 4 * p),
            EffectKind.Stream => FxStream(atkCenter, defCenter, c, p),
            EffectKind.BallLarge => FxProjectile(atkCenter, defCenter, c, 0.3f, 10 + 6 * p),
            EffectKind.Slam => FxSlam(defCenter, c, p),
            EffectKind.Punch => FxPunch(defCenter, c, p),
            EffectKind.Kick => FxKick(defCenter, c, p),
            EffectKind.Bite => FxBite(defCenter, c),
            EffectKind.Slash => FxSlash(defCenter, c),
            EffectKind.SlashX => FxSlashX(defCenter, c),
            EffectKind.Claw => FxClaw(defCenter, c),
            EffectKind.Whip => FxWhip(defCenter, c),
            EffectKind.Engulf => FxEngulf(defCenter, c, p),
            EffectKind.Burst => FxBurst(defCenter, c, p),
            EffectKind.Shower => FxShower(defCenter, c, p),
            EffectKind.Rising => FxRising(defCenter, c, p),
            EffectKind.Swirl => FxSwirl(defCenter, c, p),
            EffectKind.Scatter => FxScatter(defCenter, c, p),
            EffectKind.Spark => FxSpark(defCenter, p),
            EffectKind.Lightning => FxLightning(defCenter, p),
            EffectKind.LightningBig => FxLightningBig(defCenter),
            EffectKind.ScreenShake => FxScreenShake(p),
            EffectKind.ScreenFlash => ScreenFlash(Colors.White, 0.08f),
            EffectKind.ScreenDim => FxScreenDim(),
            EffectKind.SoundRings => FxSoundRings(atkCenter, c, p),
            EffectKind.WindSweep => FxWindSweep(isPlayerAtk, c, p),
            EffectKind.Powder => FxPowder(defCenter, c),
            EffectKind.Wave => FxWave(isPlayerAtk, c, p),
            EffectKind.Shield => FxShield(atkSprite, atkHome),
            EffectKind.GlowUp => FxGlowSprite(atkSprite, new Color(1.3f, 1.3f, 1f)),
            EffectKind.GlowDown => FxGlowSprite(defSprite, new Color(SpeedMul, SpeedMul, 0.7f)),
            EffectKind.Heal => FxHeal(atkCenter),
            EffectKind.DrainOrbs => FxDrainOrbs(defCenter, atkCenter),
            EffectKind.Confuse => FxConfuse(defCenter),
            EffectKind.Wrap => FxWrap(defCenter, c),
            EffectKind.StatusTint => FxStatusTint(defSprite, c),
            EffectKind.Shadow => FxShadow(defCenter, defSprite),
            EffectKind.Explosion => FxExplosion(defCenter),
            EffectKind.SelfDestruct => FxSelfDestruct(atkSprite, atkCenter, defCenter),
            _ => Task.CompletedTask,
        };
    }

    // ── Projectiles ────────────────────────────────────────────────

    private Task FxProjectile(Vector2 from, Vector2 to, Color c, float dur, float size) =>
        SpawnProjectile(from, to, c, dur, size);

    /// <summary>
    /// Launches 2 + floor(2p) small orbs 0.08 s apart without awaiting them, so p 0.5 gives 3 and p
    /// 1 gives 4. It waits 0.12 s after the last, before that orb's 0.2 s flight is over.
    /// </summary>
    private async Task FxOrbMulti(Vector2 from, Vector2 to, Color c, float p)
    {
        var n = 2 + (int)(p * 2);
        for (var i = 0; i < n; i++)
        {
            if (!IsValid) return;
            _ = SpawnProjectile(from, to, c, 0.2f, 5);
            await Delay(0.08f);  // stagger
        }
        await Delay(0.12f);
    }

    /// <summary>
    /// Lobs one orb of 6 + 3p pixels over an apex midway in X and 30p pixels above the higher
    /// endpoint. With the player attacking and p 1, (96,136) to (358,60) peaks at (227,30).
    /// </summary>
    private async Task FxOrbArc(Vector2 from, Vector2 to, Color c, float p)
    {
        if (!IsValid) return;
        var size = 6 + 3 * p;
        var halfSize = new Vector2(size / 2, size / 2);
        var orb = CreateTempRect(from - halfSize, new Vector2(size, size), c);
        var peak = new Vector2((from.X + to.X) / 2f, Mathf.Min(from.Y, to.Y) - 30 * p);
        var peakTween = _owner.CreateTween();
        peakTween.SetParallel(true);
        // X moves linearly while Y eases out to the apex and eases in on the way down, which bends
        // the path into a curve over 0.3 s.
        peakTween.TweenProperty(orb, "position:x", peak.X - halfSize.X, 0.15f);
        peakTween.TweenProperty(orb, "position:y", peak.Y - halfSize.Y, 0.15f)
            .SetTrans(Tween.TransitionType.Quad).SetEase(Tween.EaseType.Out);
        await AwaitTween(peakTween);

        if (!IsValid) { SafeFree(orb); return; }
        var descentTween = _owner.CreateTween();
        descentTween.SetParallel(true);
        descentTween.TweenProperty(orb, "position:x", to.X - halfSize.X, 0.15f);
        descentTween.TweenProperty(orb, "position:y", to.Y - halfSize.Y, 0.15f)
            .SetTrans(Tween.TransitionType.Quad).SetEase(Tween.EaseType.In);
        await AwaitTween(descentTween);
        SafeFree(orb);
    }

    /// <summary>
    /// Grows a rotated rect from the attacker's centre to full length along the line to the
    /// defender, holds it 0.06 s and fades it over 0.08 s.
    /// </summary>
    private async Task FxBeam(Vector2 from, Vector2 to, Color c, float width)
    {
        if (!IsValid) return;
        // Rotation turns about the rect's top-left corner, which sits on from, so growing size:x
        // extends the beam toward to. The single-slot centres are about 273 pixels apart.
        var dir = (to - from).Normalized();
        var len = from.DistanceTo(to);
        var beam = new ColorRect
        {
            Position = from - new Vector2(0, width / 2),
            Size = new Vector2(0, width),
            Color = c,
            Rotation = Mathf.Atan2(dir.Y, dir.X),
        };
        _owner.AddChild(beam);
        var tween = _owner.CreateTween();
        tween.TweenProperty(beam, "size:x", len, 0.18f)
            .SetTrans(Tween.TransitionType.Quad).SetEase(Tween.EaseType.In);
        await AwaitTween(tween);
        if (!IsValid) { SafeFree(beam); return; }
        await Delay(0.06f);  // hold
        await FadeAndFree(beam, 0.08f);
    }

    /// <summary>
    /// Like FxBeam, plus a translucent glow twice as thick beneath the beam. Both grow over 0.22 s,
    /// hold 0.08 s and fade together over 0.1 s.
    /// </summary>
    private async Task FxBeamWide(Vector2 from, Vector2 to, Color c, float width)
    {
        if (!IsValid) return;
        var dir = (to - from).Normalized();
        var len = from.DistanceTo(to);
        var angle = Mathf.Atan2(dir.Y, dir.X);
        var beam = new ColorRect { Position = from - new Vector2(0, width / 2), Size = new Vector2(0, width), Color = c, Rotation = angle };
        var glow = new ColorRect { Position = from - new Vector2(0, width), Size = new Vector2(0, width * 2), Color = new Color(c.R, c.G, c.B, 0.3f), Rotation = angle };
        _owner.AddChild(glow);
        _owner.AddChild(beam);
        var tween = _owner.CreateTween();
        tween.SetParallel(true);
        tween.TweenProperty(beam, "size:x", len, 0.22f)
            .SetTrans(Tween.TransitionType.Quad).SetEase(Tween.EaseType.In);
        tween.TweenProperty(glow, "size:x", len, 0.22f)
            .SetTrans(Tween.TransitionType.Quad).SetEase(Tween.EaseType.In);
        await AwaitTween(tween);
        if (!IsValid) { SafeFree(beam); SafeFree(glow); return; }
        await Delay(0.08f);  // hold
        var fade = _owner.CreateTween();
        fade.SetParallel(true);
        fade.TweenProperty(beam, "modulate:a", 0f, 0.1f);
        fade.TweenProperty(glow, "modulate:a", 0f, 0.1f);
        await AwaitTween(fade);
        SafeFree(beam);
        SafeFree(glow);
    }

    private async Task FxStream(Vector2 from, Vector2 to, Color c, float p)
    {
        if (!IsValid) return;
        // Launches 6 + floor(6p) droplets, 12 at p 1, each 0.03 s after the previous.
        var n = 6 + (int)(p * 6);
        var rng = new Random();
        for (var i = 0; i < n; i++)
        {
            if (!IsValid) return;
            // The same random offset is added to X and Y, so droplets spread along a diagonal of
            // ±4 pixels.
            var off = (float)(rng.NextDouble() * 8 - 4);
            _ = SpawnProjectile(from + new Vector2(off, off), to + new Vector2(off, off), c, 0.2f, 3);
            await Delay(0.03f);  // stagger
        }
        await Delay(0.12f);
    }

    // ── Melee / Contact ──────────────────────────────────────────────

    private async Task FxSlam(Vector2 center, Color c, float p)
    {
        if (!IsValid) return;
        // A square of 8 + 6p pixels centred on the defender scales to 1.5 times and fades within
        // 0.1 s.
        var size = 8 + 6 * p;
        var r = CreateTempRect(center - new Vector2(size / 2, size / 2), new Vector2(size, size), c);
        var tween = _owner.CreateTween();
        tween.SetParallel(true);
        tween.TweenProperty(r, "scale", new Vector2(1.5f, 1.5f), 0.1f);
        tween.TweenProperty(r, "modulate:a", 0f, 0.1f);
        await AwaitTween(tween);
        SafeFree(r);
    }

    private async Task FxPunch(Vector2 center, Color c, float p)
    {
        if (!IsValid) return;
        // Four lines at 0°, 45°, 90° and 135°, each 4 + 3p long, fly out 1.5 times their length
        // while fading over 0.12 s.
        var size = 4 + 3 * p;
        for (var k = 0; k < 4; k++)
        {
            var angle = k * Mathf.Pi / 4;
            var dir = new Vector2(Mathf.Cos(angle), Mathf.Sin(angle));
            var line = CreateTempRect(center, new Vector2(size, 2), c);
            line.Rotation = angle;
            var tween = _owner.CreateTween();
            tween.SetParallel(true);
            tween.TweenProperty(line, "position", center + dir * size * 1.5f, 0.12f);
            tween.TweenProperty(line, "modulate:a", 0f, 0.12f);
            _ = CleanupAfterTween(line, tween); // 4 parallel lines — short-lived, fire-and-forget
        }
        await Delay(0.15f);
    }

    private async Task FxKick(Vector2 center, Color c, float p)
    {
        if (!IsValid) return;
        var size = 12 + 6 * p;
        // A flat 4-pixel bar 12 + 6p wide, 25 pixels below the centre, stretches to 1.5 times its
        // width while fading.
        var r = CreateTempRect(center + new Vector2(-size / 2, 25), new Vector2(size, 4), c);
        var tween = _owner.CreateTween();
        tween.SetParallel(true);
        tween.TweenProperty(r, "scale:x", 1.5f, 0.1f);
        tween.TweenProperty(r, "modulate:a", 0f, 0.12f);
        await AwaitTween(tween);
        SafeFree(r);
    }

    private async Task FxBite(Vector2 center, Color c)
    {
        if (!IsValid) return;
        // Two 6×8 jaws above and below the centre close toward it in 0.08 s, hold 0.06 s, then
        // fade together.
        var top = CreateTempRect(center + new Vector2(-3, -14), new Vector2(6, 8), c);
        var bot = CreateTempRect(center + new Vector2(-3, 6), new Vector2(6, 8), c);
        var tween = _owner.CreateTween();
        tween.SetParallel(true);
        tween.TweenProperty(top, "position:y", center.Y - 4, 0.08f);
        tween.TweenProperty(bot, "position:y", center.Y - 2, 0.08f);
        await AwaitTween(tween);
        if (!IsValid) { SafeFree(top); SafeFree(bot); return; }
        await Delay(0.06f);
        var fade = _owner.CreateTween();
        fade.SetParallel(true);
        fade.TweenProperty(top, "modulate:a", 0f, 0.08f);
        fade.TweenProperty(bot, "modulate:a", 0f, 0.08f);
        await AwaitTween(fade);
        SafeFree(top);
        SafeFree(bot);
    }

    private async Task FxSlash(Vector2 center, Color c)
    {
        if (!IsValid) return;
        // A 3-pixel line starts 25 pixels up-left of the centre, rotated 45° about its top-left
        // corner. It grows to 50 pixels in 0.1 s and fades over 0.08 s.
        var s = new ColorRect
        {
            Position = center + new Vector2(-25, -25),
            Size = new Vector2(3, 0),
            Color = c,
            Rotation = Mathf.Pi / 4,
        };
        _owner.AddChild(s);
        var tween = _owner.CreateTween();
        tween.TweenProperty(s, "size:y", 50f, 0.1f)
            .SetTrans(Tween.TransitionType.Quad).SetEase(Tween.EaseType.In);
        await AwaitTween(tween);
        if (!IsValid) { SafeFree(s); return; }
        await FadeAndFree(s, 0.08f);
    }

    private async Task FxSlashX(Vector2 center, Color c)
    {
        if (!IsValid) return;
        // The second stroke starts only after the first has grown; it is mirrored at -45° from the
        // up-right corner, and both fade together.
        var s1 = new ColorRect { Position = center + new Vector2(-25, -25), Size = new Vector2(3, 0), Color = c, Rotation = Mathf.Pi / 4 };
        _owner.AddChild(s1);
        var tween = _owner.CreateTween();
        tween.TweenProperty(s1, "size:y", 50f, 0.08f);
        await AwaitTween(tween);
        if (!IsValid) { SafeFree(s1); return; }
        var s2 = new ColorRect { Position = center + new Vector2(25, -25), Size = new Vector2(3, 0), Color = c, Rotation = -Mathf.Pi / 4 };
        _owner.AddChild(s2);
        var tween2 = _owner.CreateTween();
        tween2.TweenProperty(s2, "size:y", 50f, 0.08f);
        await AwaitTween(tween2);
        if (!IsValid) { SafeFree(s1); SafeFree(s2); return; }
        var fade = _owner.CreateTween();
        fade.SetParallel(true);
        fade.TweenProperty(s1, "modulate:a", 0f, 0.08f);
        fade.TweenProperty(s2, "modulate:a", 0f, 0.08f);
        await AwaitTween(fade);
        SafeFree(s1); SafeFree(s2);
    }

    private async Task FxClaw(Vector2 center, Color c)
    {
        if (!IsValid) return;
        var lines = new ColorRect[3];
        for (var i = 0; i < 3; i++)
        {
            var x = (i - 1) * 8;
            lines[i] = new ColorRect { Position = center + new Vector2(x - 1, -20), Size = new Vector2(2, 0), Color = c };
            _owner.AddChild(lines[i]);
        }
        var tween = _owner.CreateTween();
        tween.SetParallel(true);
        foreach (var line in lines)
            tween.TweenProperty(line, "size:y", FxBase, 0.08f);
        await AwaitTween(tween);
        if (!IsValid) { foreach (var line in lines) SafeFree(line); return; }
        var fade = _owner.CreateTween();
        fade.SetParallel(true);
        foreach (var line in lines)
            fade.TweenProperty(line, "modulate:a", 0f, 0.08f);
        await AwaitTween(fade);
        foreach (var line in lines) SafeFree(line);
    }

    private async Task FxWhip(Vector2 center, Color c)
    {
        if (!IsValid) return;
        // A horizontal line grows from 30 pixels left of the centre to 60 pixels in 0.08 s, then
        // fades over 0.06 s.
        var w = CreateTempRect(center + new Vector2(-30, -1), new Vector2(0, 3), c);
        var tween = _owner.CreateTween();
        tween.TweenProperty(w, "size:x", 60f, 0.08f)
            .SetTrans(Tween.TransitionType.Quad).SetEase(Tween.EaseType.In);
        await AwaitTween(tween);
        if (!IsValid) { SafeFree(w); return; }
        await FadeAndFree(w, 0.06f);
    }

    // ── AoE / Bursts ──────────────────────────────────────────────

    private async Task FxEngulf(Vector2 center, Color c, float p)
    {
        if (!IsValid) return;
        // 6 + floor(6p) orbs sit evenly on a circle of radius 25 + 5p and converge on the centre
        // while dimming to 0.3 alpha. p 1 gives 12 orbs starting 30 pixels out.
        var n = 6 + (int)(p * 6);
        for (var i = 0; i < n; i++)
        {
            var angle = i * Mathf.Pi * 2 / n;
            var radius = 25f + p * 5;
            var pos = center + new Vector2(Mathf.Cos(angle), Mathf.Sin(angle)) * radius;
            var orb = CreateTempRect(pos, new Vector2(4, 4), c);
            var tween = _owner.CreateTween();
            tween.SetParallel(true);
            tween.TweenProperty(orb, "position", center, 0.25f);
            tween.TweenProperty(orb, "modulate:a", 0.3f, 0.25f);
            _ = CleanupAfterTween(orb, tween); // short orb — fire-and-forget
        }
        await Delay(0.3f);
    }

    private async Task FxBurst(Vector2 center, Color c, float p)
    {
        if (!IsValid) return;
        // 6 + floor(4p) shards fly out to radius 15 + 15p in 0.2 s, so p 1 gives 10 shards
        // reaching 30 pixels.
        var n = 6 + (int)(p * 4);
        var radius = 15f + 15 * p;
        for (var i = 0; i < n; i++)
        {
            var angle = i * Mathf.Pi * 2 / n;
            var dir = new Vector2(Mathf.Cos(angle), Mathf.Sin(angle));
            var shard = CreateTempRect(center, new Vector2(3, 3), c);
            var tween = _owner.CreateTween();
            tween.SetParallel(true);
            tween.TweenProperty(shard, "position", center + dir * radius, 0.2f);
            tween.TweenProperty(shard, "modulate:a", 0f, 0.2f);
            _ = CleanupAfterTween(shard, tween); // burst — fire-and-forget
        }
        await Delay(0.25f);
    }

    private async Task FxShower(Vector2 center, Color c, float p)
    {
        if (!IsValid) return;
        // 5 + floor(5p) drops fall from FxBase above the centre to 20 below over 0.3 s, at random
        // X within ±25, started 0.04 s apart.
        var n = 5 + (int)(p * 5);
        var rng = new Random();
        for (var i = 0; i < n; i++)
        {
            if (!IsValid) return;
            var x = center.X + (float)(rng.NextDouble() * 50 - 25);
            var startRect = new ColorRect { Position = new Vector2(x, center.Y - FxBase), Size = new Vector2(3, 5), Color = c };
            _owner.AddChild(startRect);
            var tween = _owner.CreateTween();
            tween.SetParallel(true);
            tween.TweenProperty(startRect, "position:y", center.Y + 20, 0.3f);
            tween.TweenProperty(startRect, "modulate:a", 0f, 0.3f).SetDelay(0.15f);
            _ = CleanupAfterTween(startRect, tween); // rain particle — fire-and-forget
            await Delay(0.04f);  // stagger
        }
        await Delay(0.2f);
    }

    private async Task FxRising(Vector2 center, Color c, float p)
    {
        if (!IsValid) return;
        // The mirror of the shower: 4×4 particles climb from 30 pixels below the centre to 30
        // above.
        var n = 5 + (int)(p * 5);
        var rng = new Random();
        for (var i = 0; i < n; i++)
        {
            if (!IsValid) return;
            var x = center.X + (float)(rng.NextDouble() * 50 - 25);
            var startRect = new ColorRect { Position = new Vector2(x, center.Y + 30), Size = new Vector2(4, 4), Color = c };
            _owner.AddChild(startRect);
            var tween = _owner.CreateTween();
            tween.SetParallel(true);
            tween.TweenProperty(startRect, "position:y", center.Y - 30, 0.35f);
            tween.TweenProperty(startRect, "modulate:a", 0f, 0.35f).SetDelay(0.15f);
            _ = CleanupAfterTween(startRect, tween); // rising particle — fire-and-forget
            await Delay(0.04f);  // stagger
        }
        await Delay(0.2f);
    }

    private async Task FxSwirl(Vector2 center, Color c, float p)
    {
        if (!IsValid) return;
        // Each of 4 + floor(4p) orbs starts on a circle of radius 20 + 5p and takes eight
        // sequential steps of 1/16 s around a full turn.
        var n = 4 + (int)(p * 4);
        for (var i = 0; i < n; i++)
        {
            var angle = i * Mathf.Pi * 2 / n;
            var radius = 20f + 5 * p;
            var pos = center + new Vector2(Mathf.Cos(angle), Mathf.Sin(angle)) * radius;
            var orb = CreateTempRect(pos - new Vector2(2, 2), new Vector2(4, 4), c);
            var tween = _owner.CreateTween();
            var steps = 8;
            var stepTime = 0.5f / steps;
            for (var s = 1; s <= steps; s++)
            {
                var a = angle + s * Mathf.Pi * 2 / steps;
                // The radius shrinks linearly to 30% by the last step, so at p 1 it falls from 25
                // to 7.5.
                var r = radius * (1f - (float)s / steps * 0.7f);
                var p2 = center + new Vector2(Mathf.Cos(a), Mathf.Sin(a)) * r - new Vector2(2, 2);
                tween.TweenProperty(orb, "position", p2, stepTime);
            }
            _ = CleanupAfterTween(orb, tween); // orbit loop — fire-and-forget
        }
        await Delay(0.55f);
    }

    private async Task FxScatter(Vector2 center, Color c, float p)
    {
        if (!IsValid) return;
        // 5 + floor(5p) specks at random points within ±30 by ±20 of the centre each drift 20
        // pixels down over 0.5 s, fading after 0.2 s.
        var n = 5 + (int)(p * 5);
        var rng = new Random();
        for (var i = 0; i < n; i++)
        {
            var x = center.X + (float)(rng.NextDouble() * 60 - 30);
            var y = center.Y + (float)(rng.NextDouble() * 40 - 20);
            var scatterRect = CreateTempRect(new Vector2(x, y - 10), new Vector2(3, 3), c);
            var tween = _owner.CreateTween();
            tween.SetParallel(true);
            tween.TweenProperty(scatterRect, "position:y", y + 10, 0.5f);
            tween.TweenProperty(scatterRect, "modulate:a", 0f, 0.5f).SetDelay(0.2f);
            _ = CleanupAfterTween(scatterRect, tween); // scatter particle — fire-and-forget
        }
        await Delay(0.4f);
    }

    // ── Electric ──────────────────────────────────────────────

    private async Task FxSpark(Vector2 center, float p)
    {
        if (!IsValid) return;
        // Sparks use a fixed yellow instead of the type colour. 3 + floor(3p) sparks of 2×6 pixels
        // at random angles within ±15 pixels only fade and do not move.
        var c = new Color(1f, 0.95f, 0.2f);
        var n = 3 + (int)(p * 3);
        var rng = new Random();
        for (var i = 0; i < n; i++)
        {
            var x = center.X + (float)(rng.NextDouble() * 30 - 15);
            var y = center.Y + (float)(rng.NextDouble() * 30 - 15);
            var spark = CreateTempRect(new Vector2(x, y), new Vector2(2, 6), c);
            spark.Rotation = (float)(rng.NextDouble() * Math.Tau);
            var tween = _owner.CreateTween();
            tween.TweenProperty(spark, "modulate:a", 0f, 0.15f);
            _ = CleanupAfterTween(spark, tween); // spark — fire-and-forget
        }
        await Delay(0.2f);
    }

    private async Task FxLightning(Vector2 center, float p)
    {
        if (!IsValid) return;
        var c = new Color(1f, 0.95f, 0.2f);
        // The bolt starts 60 pixels above the centre and steps down 15 pixels per segment, four
        // segments in all. Each segment ends at a random X within ±8 of the previous end.
        var startY = center.Y - 60;
        var segments = new ColorRect[4];
        var prevX = center.X;
        var prevY = startY;
        var stepY = (center.Y - startY) / 4;
        var rng = new Random();
        for (var i = 0; i < 4; i++)
        {
            var curX = prevX + (float)(rng.NextDouble() * 16 - 8);
            var curY = prevY + stepY;
            var dx = curX - prevX;
            var dy = curY - prevY;
            var len = Mathf.Sqrt(dx * dx + dy * dy);
            var angle = Mathf.Atan2(dy, dx);
            // Each rect's length and rotation come from its two endpoints, so the segments join
            // into one continuous bolt 2 + p thick.
            segments[i] = new ColorRect { Position = new Vector2(prevX, prevY), Size = new Vector2(len, 2 + p), Color = c, Rotation = angle };
            _owner.AddChild(segments[i]);
            prevX = curX;
            prevY = curY;
        }
        // The bolt is shown for 0.12 s and removed without fading.
        await Delay(0.12f);
        foreach (var seg in segments) SafeFree(seg);
    }

    private async Task FxLightningBig(Vector2 center)
    {
        if (!IsValid) return;
        // Uses p 1.5 for a 3.5-pixel bolt, then shows a pale yellow screen flash after the bolt
        // has been removed.
        await FxLightning(center, 1.5f);
        if (!IsValid) return;
        await ScreenFlash(new Color(1f, 1f, 0.8f), 0.06f);
    }

    // ── Camera ──────────────────────────────────────────────

    private async Task FxScreenShake(float p)
    {
        if (!IsValid) return;
        // Shakes the owner itself with amplitude 2 + 2p for 0.2 + 0.1p s, so p 1.5 gives 5 pixels
        // for 0.35 s. The owner's position ends at (0,0) whatever it was before.
        var amp = 2 + 2 * p;
        var dur = 0.2f + 0.1f * p;
        var elapsed = 0f;
        var step = 0;
        while (elapsed < dur)
        {
            if (!IsValid) return;
            var offset = (step % 2 == 0 ? 1 : -1) * amp;
            _owner.Position = new Vector2(offset, 0);
            await Delay(0.03f);
            elapsed += 0.03f;
            step++;
        }
        if (IsValid) _owner.Position = Vector2.Zero;
    }

    private async Task FxScreenDim()
    {
        if (!IsValid) return;
        // Half-transparent black covers the viewport for 0.3 s, then fades over 0.15 s.
        var dim = new ColorRect { Position = Vector2.Zero, Size = new Vector2(UITheme.ViewportW, UITheme.ViewportH), Color = new Color(0, 0, 0, 0.5f) };
        _owner.AddChild(dim);
        await Delay(0.3f);
        await FadeAndFree(dim, 0.15f);
    }

    // ── Miscellaneous ──────────────────────────────────────────────

    private async Task FxSoundRings(Vector2 center, Color c, float p)
    {
        if (!IsValid) return;
        // 2 + floor(p) rings, 3 at p 1, each lasting 0.4 s, launched 0.12 s apart from the
        // attacker's centre.
        var n = 2 + (int)p;
        for (var i = 0; i < n; i++)
        {
            if (!IsValid) return;
            _ = SpawnExpandingRing(center, c, 0.4f);
            await Delay(0.12f);  // stagger
        }
        await Delay(0.2f);
    }

    private async Task FxWindSweep(bool isPlayerAtk, Color c, float p)
    {
        if (!IsValid) return;
        // Lines run from the attacker's centre X to FxBase past the defender's: 96 to 398 when the
        // player attacks. They are centred on Y 98, the midpoint of the two centres, with ±30
        // random spread.
        var startX = isPlayerAtk ? PlayerCenter.X : EnemyCenter.X;
        var endX = isPlayerAtk ? EnemyCenter.X + FxBase : PlayerCenter.X - FxBase;
        var centerY = (PlayerCenter.Y + EnemyCenter.Y) / 2;
        var n = 6 + (int)(p * 4);
        var rng = new Random();
        for (var i = 0; i < n; i++)
        {
            var y = centerY + (float)(rng.NextDouble() * 60 - 30);
            var line = CreateTempRect(new Vector2(startX, y), new Vector2(6, 2), c);
            var tween = _owner.CreateTween();
            tween.SetParallel(true);
            tween.TweenProperty(line, "position:x", endX, 0.3f);
            tween.TweenProperty(line, "position:y", y + (float)(rng.NextDouble() * 15 - 7), 0.3f);
            tween.TweenProperty(line, "modulate:a", 0f, 0.3f).SetDelay(0.12f);
            _ = CleanupAfterTween(line, tween); // wind line — fire-and-forget
        }
        await Delay(0.35f);
    }

    private async Task FxPowder(Vector2 center, Color c)
    {
        if (!IsValid) return;
        // The tint's alpha is SpeedMul, 0.6, so changing that constant also changes this tint. Ten
        // particles spread ±25 pixels.
        var tint = new Color(c.R, c.G, c.B, SpeedMul);
        await SpawnParticles(center, tint, 10, 25, SpeedMul);
    }

    private async Task FxWave(bool isPlayerAtk, Color c, float p)
    {
        if (!IsValid) return;
        // The wave rect is 12 wide and 20 + 10p tall. It runs from X 126 to 408 when the player
        // attacks, fading after 0.15 s.
        var startX = isPlayerAtk ? PlayerCenter.X + 30 : EnemyCenter.X - 30;
        var endX = isPlayerAtk ? EnemyCenter.X + 50 : PlayerCenter.X - 50;
        var centerY = (PlayerCenter.Y + EnemyCenter.Y) / 2;
        var height = 20 + 10 * p;
        var wave = CreateTempRect(new Vector2(startX, centerY - height / 2), new Vector2(12, height), c);
        var tween = _owner.CreateTween();
        tween.SetParallel(true);
        tween.TweenProperty(wave, "position:x", endX, 0.35f);
        tween.TweenProperty(wave, "modulate:a", 0f, 0.35f).SetDelay(0.15f);
        await AwaitTween(tween);
        SafeFree(wave);
    }

    private async Task FxShield(TextureRect sprite, Vector2 home)
    {
        if (!IsValid) return;
        // The rect is 104×104, 4 pixels larger than the sprite on each side, with colour alpha
        // 0.3. Modulate alpha starts at 1, so the first step holds that 0.3 opacity for 0.15 s
        // before the 0.25 s fade.
        var shield = CreateTempRect(home + new Vector2(-4, -4), SpriteSize + new Vector2(8, 8), new Color(0.4f, 0.7f, 1f, 0.3f));
        var tween = _owner.CreateTween();
        tween.TweenProperty(shield, "modulate:a", 1f, 0.15f);
        tween.TweenProperty(shield, "modulate:a", 0f, 0.25f);
        await AwaitTween(tween);
        SafeFree(shield);
    }

    private async Task FxGlowSprite(TextureRect sprite, Color tint)
    {
        if (!IsValid) return;
        // Tints for 0.15 s and eases back to white over 0.25 s. GlowDown passes SpeedMul as its
        // red and green, tying that tint to the speed constant.
        var tween = _owner.CreateTween();
        tween.TweenProperty(sprite, "modulate", tint, 0.15f);
        tween.TweenProperty(sprite, "modulate", Colors.White, 0.25f);
        await AwaitTween(tween);
    }

    private async Task FxHeal(Vector2 center)
    {
        if (!IsValid) return;
        // Uses the same six-particle green rise as AnimateHeal, centred on the attacker.
        await SpawnParticles(center, new Color(0.3f, 0.9f, 0.3f), 6, 20, SpeedMul);
    }

    private async Task FxDrainOrbs(Vector2 from, Vector2 to)
    {
        if (!IsValid) return;
        // Four green orbs travel from the defender's centre to the attacker's, 0.08 s apart, then
        // the method waits 0.2 s.
        var green = new Color(0.3f, 0.9f, 0.3f);
        for (var i = 0; i < 4; i++)
        {
            if (!IsValid) return;
            _ = SpawnProjectile(from, to, green, 0.3f, 4);
            await Delay(0.08f);  // stagger
        }
        await Delay(0.2f);
    }

    private async Task FxConfuse(Vector2 center)
    {
        if (!IsValid) return;
        // Three yellow orbs orbit at a fixed 18-pixel radius, each making one full turn in eight
        // steps of 1/16 s.
        var c = new Color(1f, 0.9f, 0.2f);
        for (var i = 0; i < 3; i++)
        {
            var angle = i * Mathf.Pi * 2 / 3;
            var radius = 18f;
            var pos = center + new Vector2(Mathf.Cos(angle), Mathf.Sin(angle)) * radius;
            var orb = CreateTempRect(pos - new Vector2(2, 2), new Vector2(4, 4), c);
            var tween = _owner.CreateTween();
            int steps = 8;
            float stepTime = 0.5f / steps;
            for (int s = 1; s <= steps; s++)
            {
                float a = angle + s * Mathf.Pi * 2 / steps;
                Vector2 p = center + new Vector2(Mathf.Cos(a), Mathf.Sin(a)) * radius - new Vector2(2, 2);
                tween.TweenProperty(orb, "position", p, stepTime);
            }
            _ = CleanupAfterTween(orb, tween); // orbit confusion — fire-and-forget
        }
        await Delay(0.55f);
    }

    private async Task FxWrap(Vector2 center, Color c)
    {
        if (!IsValid) return;
        var lines = new ColorRect[3];
        for (var i = 0; i < 3; i++)
        {
            // Three lines at -15, 0 and +15 from the centre start 40 wide, spanning ±20. They
            // shrink to 20 wide, spanning ±10, still centred, hold 0.15 s, then fade.
            var y = center.Y - 15 + i * 15;
            lines[i] = CreateTempRect(new Vector2(center.X - 20, y), new Vector2(FxBase, 2), c);
        }
        var tween = _owner.CreateTween();
        tween.SetParallel(true);
        foreach (var line in lines)
        {
            tween.TweenProperty(line, "size:x", 20f, 0.15f);
            tween.TweenProperty(line, "position:x", center.X - 10, 0.15f);
        }
        await AwaitTween(tween);
        if (!IsValid) { foreach (var line in lines) SafeFree(line); return; }
        await Delay(0.15f);
        var fade = _owner.CreateTween();
        fade.SetParallel(true);
        foreach (var line in lines)
            fade.TweenProperty(line, "modulate:a", 0f, 0.1f);
        await AwaitTween(fade);
        foreach (var line in lines) SafeFree(line);
    }

    /// <summary>Tint the sprite toward a status color and fade back.</summary>
    private async Task FxStatusTint(TextureRect sprite, Color c)
    {
        if (!IsValid) return;
        // Moves the tint 40% of the way from white toward the colour, so pure red (1,0,0) gives
        // (1,0.6,0.6).
        var tint = new Color(
            Mathf.Lerp(1f, c.R, 0.4f),
            Mathf.Lerp(1f, c.G, 0.4f),
            Mathf.Lerp(1f, c.B, 0.4f),
            1f);
        var tween = _owner.CreateTween();
        tween.TweenProperty(sprite, "modulate", tint, 0.2f);
        tween.TweenProperty(sprite, "modulate", Colors.White, 0.25f);
        await AwaitTween(tween);
    }

    private async Task FxShadow(Vector2 center, TextureRect sprite)
    {
        if (!IsValid) return;
        // The overlay covers SpriteSize around the defender's centre. Its alpha, and the blue of
        // the later tint, are SpeedMul, so the speed constant also sets this darkness.
        var dark = new Color(0.2f, 0.1f, 0.3f, SpeedMul);
        var overlay = CreateTempRect(center - SpriteSize / 2, SpriteSize, dark);
        var tween = _owner.CreateTween();
        tween.TweenProperty(overlay, "modulate:a", 1f, 0.15f);
        tween.TweenProperty(overlay, "modulate:a", 0f, 0.25f);
        await AwaitTween(tween);
        SafeFree(overlay);
        if (!IsValid) return;
        var tint = new Color(0.5f, 0.4f, SpeedMul);
        var sw = _owner.CreateTween();
        sw.TweenProperty(sprite, "modulate", tint, 0.1f);
        sw.TweenProperty(sprite, "modulate", Colors.White, 0.2f);
        await AwaitTween(sw);
    }

    private async Task FxExplosion(Vector2 center)
    {
        if (!IsValid) return;
        var rng = new Random();
        for (var i = 0; i < 12; i++)
        {
            var angle = i * Mathf.Pi * 2 / 12;
            var dist = 20 + (float)(rng.NextDouble() * 15);
            var dir = new Vector2(Mathf.Cos(angle), Mathf.Sin(angle));
            // Twelve fragments at 30° steps fly 20 to 35 pixels, alternating orange (green channel
            // SpeedMul) and yellow. The flash and a 0.2 s wait are awaited, so this returns after
            // 0.26 s.
            var c = i % 2 == 0 ? new Color(1f, SpeedMul, 0.1f) : new Color(1f, 0.9f, 0.2f);
            var fragment = CreateTempRect(center, new Vector2(5, 5), c);
            var tween = _owner.CreateTween();
            tween.SetParallel(true);
            tween.TweenProperty(fragment, "position", center + dir * dist, 0.2f);
            tween.TweenProperty(fragment, "modulate:a", 0f, 0.2f);
            _ = CleanupAfterTween(fragment, tween); // explosion debris — fire-and-forget
        }
        await ScreenFlash(new Color(1f, 0.8f, 0.3f), 0.06f);
        await Delay(0.2f);
    }

    private async Task FxSelfDestruct(TextureRect userSprite, Vector2 userCenter, Vector2 targetCenter)
    {
        if (!IsValid) return;
        // The user is made fully transparent, and nothing in this method restores it;
        // AnimateMoveUsed's final cleanup sets its Modulate back to white. Explosions at both
        // centres run together, followed by a 5-pixel screen shake.
        userSprite.Modulate = new Color(1, 1, 1, 0f);
        await Task.WhenAll(
            FxExplosion(userCenter),
            FxExplosion(targetCenter));
        if (!IsValid) return;
        await FxScreenShake(1.5f);
    }
}
