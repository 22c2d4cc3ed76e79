/*
 * Draws screen-space weather as a full-view tint rectangle plus up to 30 small ColorRect particles
 * that are added as child nodes. SetWeather picks the tint and discards old particles. _Process
 * then spawns particles on a fixed interval through SpawnParticle, moves them, fades them near the
 * end of life and frees them once they expire or leave the view. Clear resets everything to no
 * weather. _Ready must run before SetWeather, because SetWeather uses the tint rectangle without a
 * null check.
 */
using System;
using System.Collections.Generic;
using Godot;

namespace TorvaNo.Systems;

public partial class WeatherOverlay : Node2D
{
    /// <summary>
    /// An empty string means no weather, and _Process then does nothing.
    /// </summary>
    private string _currentWeather = "";
    private readonly List<WeatherParticle> _particles = new();
    /// <summary>
    /// With a 0.05 s interval, about 20 particles spawn per second until 30 are alive.
    /// </summary>
    private const int MaxParticles = 30;
    private const float SpawnInterval = 0.05f;
    private double _spawnTimer;
    private readonly Random _rng = new();

    /// <summary>
    /// Pixel size of the view, used for the tint size and for spawn and cull bounds.
    /// </summary>
    private const int ViewW = 480;
    private const int ViewH = 270;

    private ColorRect _tintOverlay;

    private class WeatherParticle
    {
        public float X, Y;
        public float Vx, Vy;
        public float Life;
        public ColorRect Rect;
    }

    public override void _Ready()
    {

        _tintOverlay = new ColorRect
        {
            Position = Vector2.Zero,
            Size = new Vector2(ViewW, ViewH),
            Color = new Color(0, 0, 0, 0),
            MouseFilter = Control.MouseFilterEnum.Ignore
        };
        AddChild(_tintOverlay);
    }

    public void SetWeather(string weather)
    {
        weather ??= "";
        // Repeating the current weather returns early, so existing particles keep running.
        if (_currentWeather == weather) return;
        _currentWeather = weather;

        foreach (WeatherParticle p in _particles)
            p.Rect?.QueueFree();
        _particles.Clear();

        _tintOverlay.Color = weather switch
        {
            "rain" => new Color(0.1f, 0.1f, 0.2f, 0.15f),
            "fog" => new Color(0.5f, 0.5f, 0.5f, 0.25f),
            "sandstorm" => new Color(0.4f, 0.3f, 0.15f, 0.1f),
            "hail" => new Color(0.2f, 0.25f, 0.3f, 0.1f),
            "sun" => new Color(0.3f, 0.25f, 0.1f, 0.05f),
            _ => new Color(0, 0, 0, 0)
        };
    }

    public override void _Process(double delta)
    {
        if (string.IsNullOrEmpty(_currentWeather)) return;

        _spawnTimer += delta;
        // While the cap is reached the timer keeps growing, so once particles die the backlog can
        // spawn several in one frame, up to the cap. For example, a delta of 0.12 spawns two and
        // leaves 0.02.
        while (_spawnTimer >= SpawnInterval && _particles.Count < MaxParticles)
        {
            _spawnTimer -= SpawnInterval;
            SpawnParticle();
        }

        // The loop runs backwards so RemoveAt does not skip the next particle.
        for (int i = _particles.Count - 1; i >= 0; i--)
        {
            WeatherParticle p = _particles[i];
            p.X += p.Vx * (float)delta;
            p.Y += p.Vy * (float)delta;
            p.Life -= (float)delta;

            if (p.Rect != null && GodotObject.IsInstanceValid(p.Rect))
            {
                p.Rect.Position = new Vector2(p.X, p.Y);
                // Fades out over the last 0.3 s of life; for example, Life 0.15 gives alpha 0.5.
                if (p.Life < 0.3f)
                    p.Rect.Modulate = new Color(1, 1, 1, p.Life / 0.3f);
            }

            // There is no top-edge bound, since particles start at or below -5.
            if (p.Life <= 0 || p.Y > ViewH + 10 || p.X > ViewW + 10 || p.X < -10)
            {
                p.Rect?.QueueFree();
                _particles.RemoveAt(i);
            }
        }

    }

    private void SpawnParticle()
    {
        WeatherParticle p = new WeatherParticle();
        switch (_currentWeather)
        {
            case "rain":
                // The spawn range is -20 to 499. Drops drift left at 30 px/s, so drops starting
                // past the right edge keep it covered.
                p.X = _rng.Next(0, ViewW + 40) - 20;
                p.Y = -5;
                p.Vx = -30f;
                p.Vy = 280f + (float)_rng.NextDouble() * 60f;
                p.Life = 1.2f;
                p.Rect = CreateRect(new Vector2(1, 8), new Color(0.5f, 0.6f, 0.9f, 0.6f));
                break;
            case "sandstorm":
                p.X = -5;
                p.Y = _rng.Next(0, ViewH);
                p.Vx = 200f + (float)_rng.NextDouble() * 80f;
                p.Vy = 20 + (float)_rng.NextDouble() * 30f;
                p.Life = 2.5f;
                float sandAlpha = 0.3f + (float)_rng.NextDouble() * 0.3f;
                p.Rect = CreateRect(new Vector2(3, 2), new Color(0.7f, 0.6f, 0.35f, sandAlpha));
                break;
            case "hail":
                p.X = _rng.Next(0, ViewW);
                p.Y = -5;
                p.Vx = -10f + (float)_rng.NextDouble() * 20f;
                p.Vy = 120f + (float)_rng.NextDouble() * 40f;
                p.Life = 2.5f;
                int hailSize = _rng.Next(2, 5);
                p.Rect = CreateRect(new Vector2(hailSize, hailSize), new Color(0.85f, 0.9f, 0.95f, 0.7f));
                break;
            case "fog":
                p.X = _rng.Next(ViewW);
                p.Y = _rng.Next(ViewH);
                p.Vx = 8f + (float)_rng.NextDouble() * 10f;
                p.Vy = 0;
                p.Life = 4f;
                int fogSize = 15 + _rng.Next(20);
                // Integer division halves the height; for example, a size of 25 gives a height of
                // 12.
                p.Rect = CreateRect(new Vector2(fogSize, fogSize / 2), new Color(0.7f, 0.7f, 0.7f, 0.08f));
                break;
            case "sun":
                p.X = _rng.Next(ViewW);
                p.Y = _rng.Next(ViewH / 2);
                p.Vx = 0;
                p.Vy = 5f;
                p.Life = 1.5f;
                p.Rect = CreateRect(new Vector2(2, 2), new Color(1f, 0.95f, 0.6f, 0.4f));
                break;
            // Unknown weather adds no particle, even though _Process has already used up the
            // interval.
            default: return;
        }
        // The position is set before AddChild, so the first drawn frame shows the particle at its
        // spawn point.
        p.Rect.Position = new Vector2(p.X, p.Y);
        AddChild(p.Rect);
        _particles.Add(p);
    }

    private static ColorRect CreateRect(Vector2 size, Color color)
    {
        return new ColorRect { Size = size, Color = color, MouseFilter = Control.MouseFilterEnum.Ignore };
    }

    /// <summary>
    /// Resetting _currentWeather lets a later SetWeather with the previous name apply again. The
    /// null check lets Clear run before _Ready.
    /// </summary>
    public void Clear()
    {
        foreach (WeatherParticle p in _particles)
            p.Rect?.QueueFree();
        _particles.Clear();
        _currentWeather = "";
        if (_tintOverlay != null)
            _tintOverlay.Color = new Color(0, 0, 0, 0);
    }
}
