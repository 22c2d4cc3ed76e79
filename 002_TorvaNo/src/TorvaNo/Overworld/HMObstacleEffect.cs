/*
 * Shows a short burst of small square sprites when an obstacle is cleared, tinted by effect type.
 * Setup must run before the first frame is processed, because it creates the sprites and random
 * outward velocities that _Process reads. Each frame then adds downward gravity to every velocity,
 * moves each sprite and fades all of them together. The node frees itself once 0.5 seconds have
 * passed.
 */
using Godot;

namespace TorvaNo.Overworld;

/// <summary>
/// Shatter particle effect for HM obstacle destruction/relocation.
/// Spawns 8 colored squares flying outward with gravity and fade-out.
/// </summary>
public partial class HMObstacleEffect : Node2D
{
    const int ParticleCount = 8;
    const float Duration = 0.5f;

    Sprite2D[] _particles;
    Vector2[] _velocities;
    float _timer;

    public enum EffectType { CutTree, SmashRock, Boulder, Whirlpool }

    /// <summary>Configura las partículas según el tipo de efecto.</summary>
    public void Setup(EffectType type)
    {
        _particles = new Sprite2D[ParticleCount];
        _velocities = new Vector2[ParticleCount];
        var rng = new System.Random();

        Color baseColor = type switch
        {
            EffectType.CutTree => new Color(0.2f, 0.7f, 0.2f),     // green
            EffectType.SmashRock => new Color(0.55f, 0.40f, 0.25f), // brown
            EffectType.Boulder => new Color(0.50f, 0.50f, 0.50f),   // gray
            EffectType.Whirlpool => new Color(0.30f, 0.50f, 0.90f), // blue
            _ => Colors.White,
        };

        // CutTree particles are 4x4 pixels, and every other type uses 3x3.
        int size = type == EffectType.CutTree ? 4 : 3;

        for (int i = 0; i < ParticleCount; i++)
        {
            var img = Image.CreateEmpty(size, size, false, Image.Format.Rgba8);
            // The same offset, between -0.075 and 0.075, is added to R, G and B, so each particle
            // is slightly lighter or darker than the base color. Clamping keeps each channel
            // within 0 to 1.
            float shade = (float)(rng.NextDouble() * 0.15 - 0.075);
            var c = new Color(
                Mathf.Clamp(baseColor.R + shade, 0, 1),
                Mathf.Clamp(baseColor.G + shade, 0, 1),
                Mathf.Clamp(baseColor.B + shade, 0, 1),
                1f);
            for (int y = 0; y < size; y++)
                for (int x = 0; x < size; x++)
                    img.SetPixel(x, y, c);

            var sprite = new Sprite2D();
            sprite.Texture = ImageTexture.CreateFromImage(img);
            sprite.ZIndex = 15;
            AddChild(sprite);
            _particles[i] = sprite;

            // The direction is uniform over the full circle and the speed runs from 30 to 70 px/s,
            // so angle 0 with speed 50 gives a velocity of (50, 0).
            float angle = (float)(rng.NextDouble() * Mathf.Tau);
            float speed = 30 + (float)(rng.NextDouble() * 40);
            _velocities[i] = new Vector2(Mathf.Cos(angle), Mathf.Sin(angle)) * speed;
        }
    }

    public override void _Process(double delta)
    {
        _timer += (float)delta;
        // At 0.25 s progress is 0.5, so every particle is drawn at half opacity.
        float progress = _timer / Duration;
        if (progress >= 1f)
        {
            QueueFree();
            return;
        }

        float fade = 1f - progress;
        // This is a 60 px/s² downward acceleration spread over the frame's delta. It is added to
        // the velocity before the move, so the arc bends down more each frame.
        float gravity = 60f * (float)delta;

        for (int i = 0; i < ParticleCount; i++)
        {
            _velocities[i] += new Vector2(0, gravity);
            _particles[i].Position += _velocities[i] * (float)delta;
            // Only alpha changes. The white RGB leaves each texture's own color untouched.
            _particles[i].Modulate = new Color(1, 1, 1, fade);
        }
    }
}
