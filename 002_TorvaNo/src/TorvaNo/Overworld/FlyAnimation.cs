/*
 * Plays a scripted takeoff and landing for a player node, drawing its own bird, feather, dust and
 * white-flash visuals from code-built images. Initialize must run before the node processes, since
 * _Process reads the particle arrays that it creates. PlayDeparture or PlayArrival records the
 * player and a callback, sets the phase and zeroes _timer. Each frame _Process adds the elapsed
 * time and calls the matching update, which picks the time window that _timer falls in and poses
 * the bird and player; the last window returns to Idle, hides everything and invokes the callback.
 * Feathers and dust keep animating from their life arrays whatever the phase.
 */
using Godot;
using System;

namespace TorvaNo.Overworld;

public partial class FlyAnimation : Node2D
{
    /// <summary>
    /// Offset from the player's position to the point the bird centers on; subtracting it again
    /// turns a bird position back into a player position.
    /// </summary>
    private static readonly Vector2 TileCenter = new Vector2(8f, 8f);

    // --- Bird sprite components ---
    private Sprite2D _bird, _birdShadow;

    // --- Feather burst ---
    private Sprite2D[] _feathers;
    /// <summary>
    /// Parallel to _feathers by slot index: velocity in pixels per second and remaining life in
    /// seconds, where a value at or below zero marks a free slot.
    /// </summary>
    private Vector2[] _featherVel;
    private float[] _featherLife;
    /// <summary>
    /// Also sets how many columns each wing of the bird texture gets, so changing it reshapes the
    /// bird as well as the feather pool.
    /// </summary>
    private const int FeatherCount = 12;

    // --- Ground dust at takeoff/arrival ---
    private Sprite2D[] _dustClouds;
    private Vector2[] _dustVel;
    private float[] _dustLife;
    private const int DustCount = 8;

    // --- White flash ---
    private ColorRect _flashRect;

    // --- Animation state ---
    private enum Phase { Idle, Departing, Arriving }
    /// <summary>
    /// _timer counts seconds since the last Play call and keeps growing while Idle; _playerStartPos
    /// is the player's position at departure or the landing spot on arrival.
    /// </summary>
    private Phase _phase = Phase.Idle;
    private float _timer;
    private Vector2 _playerStartPos;
    private Node2D _playerNode;
    private ColorRect _fadeRect;

    // --- Callbacks ---
    private Action _onDepartureComplete;
    private Action _onArrivalComplete;

    // --- Phase timings (relative to a 1.4s total) ---
    // Departure:
    //   0.0-0.3s: Bird swoops in to the player
    //   0.3-0.6s: Player rises as bird flies up
    //   0.6-1.0s: Player takes off, feather burst, player shrinks
    //   1.0-1.4s: White flash, player gone
    private const float DepartBirdAppear = 0.0f;
    /// <summary>
    /// Each constant ends one window: a window covers times from the previous threshold up to but
    /// not including this one.
    /// </summary>
    private const float DepartPlayerRise = 0.3f;
    private const float DepartBirdFlyUp = 0.6f;
    private const float DepartWhiteFlash = 1.0f;
    private const float DepartTotal = 1.4f;

    // Arrival (reverse):
    //   0.0-0.2s: White fades down (starts fully white from dream ending)
    //   0.2-0.6s: Bird descends from sky
    //   0.6-0.9s: Player drops from sky, landing
    //   0.9-1.4s: Dust burst, player on ground
    private const float ArriveFromWhite = 0.0f;
    /// <summary>
    /// Arrival thresholds, used the same way as the departure ones.
    /// </summary>
    private const float ArriveBirdDescend = 0.2f;
    private const float ArrivePlayerDrop = 0.6f;
    private const float ArriveDust = 0.9f;
    private const float ArriveTotal = 1.4f;

    /// <summary>
    /// Builds every visual as a child of this node and leaves them hidden; fadeRect is only stored
    /// here.
    /// </summary>
    public void Initialize(ColorRect fadeRect)
    {
        _fadeRect = fadeRect;
        CreateBird();
        CreateFeathers();
        CreateDust();
        CreateFlash();
        HideAll();
    }

    private void CreateBird()
    {
        // 32×16 pixel bird silhouette with outstretched wings
        var img = Image.CreateEmpty(32, 16, false, Image.Format.Rgba8);
        Color bodyColor = new Color(0.15f, 0.2f, 0.35f, 1);  // dark navy
        Color wingColor = new Color(0.25f, 0.35f, 0.55f, 1);  // blue

        // Body (center)
        for (int y = 5; y < 11; y++)
            for (int x = 13; x < 19; x++)
                img.SetPixel(x, y, bodyColor);

        // Left wing (outstretched triangle)
        for (int i = 0; i < FeatherCount; i++)
        {
            int xStart = 13 - i;
            // Integer division steps the wing upward: with 12 columns, i = 0 gives yTop 7, i = 2
            // gives 6 and i = 11 gives 2, so the wing tip sits five rows above its root.
            int yTop = 7 - i * 6 / FeatherCount;
            for (int y = yTop - 1; y <= yTop + 1; y++)
                if (y >= 0 && y < 16 && xStart >= 0)
                    img.SetPixel(xStart, y, (y == yTop) ? bodyColor : wingColor);
        }

        // Right wing
        for (int i = 0; i < FeatherCount; i++)
        {
            int xEnd = 18 + i;
            int yTop = 7 - i * 6 / FeatherCount;
            for (int y = yTop - 1; y <= yTop + 1; y++)
                if (y >= 0 && y < 16 && xEnd < 32)
                    img.SetPixel(xEnd, y, (y == yTop) ? bodyColor : wingColor);
        }

        // Head
        img.SetPixel(15, 4, bodyColor); img.SetPixel(16, 4, bodyColor);
        img.SetPixel(15, 3, bodyColor); img.SetPixel(16, 3, bodyColor);

        // Tail feathers
        for (int y = 11; y < 14; y++)
        {
            img.SetPixel(14, y, wingColor);
            img.SetPixel(15, y, bodyColor);
            img.SetPixel(16, y, bodyColor);
            img.SetPixel(17, y, wingColor);
        }

        var tex = ImageTexture.CreateFromImage(img);
        // Z order puts the bird just above its shadow, dust and feathers above both, and the flash
        // at 110 above everything this node draws. At scale 1.5 the 32×16 bird shows as 48×24.
        _bird = new Sprite2D { Texture = tex, ZIndex = 4, Visible = false };
        _bird.Scale = new Vector2(1.5f, 1.5f);
        AddChild(_bird);

        // Bird shadow (darkened copy of the bird)
        _birdShadow = new Sprite2D { Texture = tex, ZIndex = 3, Visible = false };
        _birdShadow.Scale = new Vector2(1.5f, 1.5f);
        // Black modulate at 0.3 alpha turns the same texture into a translucent silhouette; the
        // Play methods place it 4 right and 8 down from the bird.
        _birdShadow.Modulate = new Color(0, 0, 0, 0.3f);
        AddChild(_birdShadow);
    }

    private void CreateFeathers()
    {
        _feathers = new Sprite2D[FeatherCount];
        _featherVel = new Vector2[FeatherCount];
        _featherLife = new float[FeatherCount];
        var rng = new System.Random();

        for (int i = 0; i < FeatherCount; i++)
        {
            // Next excludes its upper bound, so each feather is a 2 to 4 pixel square with a pale,
            // bluish tint that is fixed here; spawning only moves and resets it.
            int size = rng.Next(2, 5);
            var img = Image.CreateEmpty(size, size, false, Image.Format.Rgba8);
            Color c = new Color(
                0.7f + (float)rng.NextDouble() * 0.3f,
                0.75f + (float)rng.NextDouble() * 0.25f,
                0.85f + (float)rng.NextDouble() * 0.15f,
                1f);
            for (int fy = 0; fy < size; fy++)
                for (int fx = 0; fx < size; fx++)
                    img.SetPixel(fx, fy, c);
            var tex = ImageTexture.CreateFromImage(img);
            _feathers[i] = new Sprite2D { Texture = tex, ZIndex = 98, Visible = false };
            AddChild(_feathers[i]);
        }
    }

    private void CreateDust()
    {
        _dustClouds = new Sprite2D[DustCount];
        _dustVel = new Vector2[DustCount];
        _dustLife = new float[DustCount];
        var rng = new System.Random();

        for (int i = 0; i < DustCount; i++)
        {
            // Dust puffs are 3 to 6 pixels wide.
            int size = rng.Next(3, 7);
            var img = Image.CreateEmpty(size, size, false, Image.Format.Rgba8);
            Color c = new Color(0.7f, 0.65f, 0.55f, 1);
            for (int fy = 0; fy < size; fy++)
                for (int fx = 0; fx < size; fx++)
                {
                    float dx = fx - size / 2f;
                    float dy = fy - size / 2f;
                    // Keeps pixels closer to the center than size/2: for size 4 the center is
                    // (2,2), so corner (0,0) gives 8, which is not below 4, and stays unset,
                    // rounding the puff.
                    if (dx * dx + dy * dy < size * size / 4f)
                        img.SetPixel(fx, fy, c);
                }
            var tex = ImageTexture.CreateFromImage(img);
            _dustClouds[i] = new Sprite2D { Texture = tex, ZIndex = 95, Visible = false };
            AddChild(_dustClouds[i]);
        }
    }

    private void CreateFlash()
    {
        // A 3000-pixel square from (-1000,-1000) around this node's origin; the update methods
        // fade it by changing Color's alpha while it stays Visible.
        _flashRect = new ColorRect
        {
            Position = new Vector2(-1000, -1000),
            Size = new Vector2(3000, 3000),
            Color = new Color(1, 1, 1, 0),
            ZIndex = 110,
            Visible = false,
        };
        AddChild(_flashRect);
    }

    /// <summary>
    /// Only hides nodes; life values are untouched, so a hidden particle with life left is still
    /// moved by _Process but stays invisible, and its slot is not reused until that life runs out.
    /// </summary>
    private void HideAll()
    {
        _bird.Visible = false;
        _birdShadow.Visible = false;
        _flashRect.Visible = false;
        foreach (var f in _feathers) f.Visible = false;
        foreach (var d in _dustClouds) d.Visible = false;
    }

    // =====================================================================
    // PUBLIC API
    // =====================================================================

    public void PlayDeparture(Node2D playerNode, Action onComplete)
    {
        _playerNode = playerNode;
        _playerStartPos = playerNode.Position;
        _onDepartureComplete = onComplete;

        _phase = Phase.Departing;
        _timer = 0f;

        // Bird initial state (off to the side of the player)
        _bird.Position = _playerStartPos + TileCenter + new Vector2(120, -40);
        _bird.Visible = true;
        _bird.Modulate = new Color(1, 1, 1, 1);
        _bird.Scale = new Vector2(1.5f, 1.5f);

        _birdShadow.Position = _bird.Position + new Vector2(4, 8);
        _birdShadow.Visible = true;
        _birdShadow.Modulate = new Color(0, 0, 0, 0.3f);
        _birdShadow.Scale = new Vector2(1.5f, 1.5f);

        // Hide feathers
        for (int i = 0; i < FeatherCount; i++) _featherLife[i] = -1f;

        // White flash hidden
        _flashRect.Color = new Color(1, 1, 1, 0);
        // Made visible at zero alpha so the later windows only need to change its Color.
        _flashRect.Visible = true;
    }

    public void PlayArrival(Node2D playerNode, float landY, Action onComplete)
    {
        _playerNode = playerNode;
        // The landing spot keeps the player's current X but takes the given Y.
        _playerStartPos = new Vector2(playerNode.Position.X, landY);
        _onArrivalComplete = onComplete;

        _phase = Phase.Arriving;
        _timer = 0f;

        // Bird starts above (descended from sky)
        _bird.Position = new Vector2(_playerStartPos.X + TileCenter.X, _playerStartPos.Y + TileCenter.Y - 200);
        _bird.Visible = true;
        _bird.Modulate = new Color(1, 1, 1, 1);
        _bird.Scale = new Vector2(1.5f, 1.5f);

        _birdShadow.Position = _bird.Position + new Vector2(4, 8);
        _birdShadow.Visible = true;
        _birdShadow.Modulate = new Color(0, 0, 0, 0.3f);
        _birdShadow.Scale = new Vector2(1.5f, 1.5f);

        // Start with player hidden (will drop in from above)
        _playerNode.Modulate = new Color(1, 1, 1, 0);

        // White flash visible (to cover the black dream screen)
        _flashRect.Color = new Color(1, 1, 1, 1);
        _flashRect.Visible = true;

        // Dust hidden
        for (int i = 0; i < DustCount; i++) _dustLife[i] = -1f;
    }

    // =====================================================================
    // UPDATE
    // =====================================================================

    public override void _Process(double delta)
    {
        // Every update method uses this accumulated _timer rather than dt to choose its window.
        float dt = (float)delta;
        _timer += dt;

        switch (_phase)
        {
            case Phase.Departing:
                UpdateDeparture(dt);
                break;
            case Phase.Arriving:
                UpdateArrival(dt);
                break;
        }

        // Animate feathers
        for (int i = 0; i < FeatherCount; i++)
        {
            // A negative life means the slot is inactive; a slot that just reached zero is hidden
            // once and then skipped.
            if (_featherLife[i] < 0) continue;
            _featherLife[i] -= dt;
            if (_featherLife[i] <= 0)
            {
                _feathers[i].Visible = false;
                continue;
            }
            // Godot's 2D Y axis points down, so this pulls feathers down at 30 pixels per second
            // squared after their upward launch.
            _featherVel[i] += new Vector2(0, 30 * dt); // gravity
            _feathers[i].Position += _featherVel[i] * dt;
            // Alpha stays full until life drops under 0.8s; a feather spawned with 1.0s fades only
            // during its last 0.8s.
            _feathers[i].Modulate = new Color(1, 1, 1, Mathf.Clamp(_featherLife[i] / 0.8f, 0, 1));
            _feathers[i].RotationDegrees += 180 * dt;
        }

        // Animate dust
        for (int i = 0; i < DustCount; i++)
        {
            if (_dustLife[i] < 0) continue;
            _dustLife[i] -= dt;
            if (_dustLife[i] <= 0)
            {
                _dustClouds[i].Visible = false;
                continue;
            }
            // Negative Y makes dust drift upward more and more.
            _dustVel[i] += new Vector2(0, -15 * dt);
            _dustClouds[i].Position += _dustVel[i] * dt;
            _dustClouds[i].Modulate = new Color(1, 1, 1, Mathf.Clamp(_dustLife[i] / 0.5f, 0, 1));
            // Puffs grow as life runs out: life 0.7 gives scale 0.85, life 0.1 gives 1.75.
            float s = 1f + (0.6f - _dustLife[i]) * 1.5f;
            _dustClouds[i].Scale = new Vector2(s, s);
        }
    }

    private void UpdateDeparture(float dt)
    {
        float t = _timer;
        // A new generator each frame; it is shared by that frame's feather spawns.
        var rng = new System.Random();

        // 0.0 - 0.3s: Bird swoops in to the player
        if (t < DepartPlayerRise)
        {
            // Quadratic ease-out: at t = 0.15, prog is 0.5 and ease 0.75, so the bird is at
            // (30,-10) from the tile center.
            float prog = t / DepartPlayerRise;
            // Bird swoops in (ease out)
            float ease = 1 - (1 - prog) * (1 - prog);
            _bird.Position = _playerStartPos + TileCenter + new Vector2(120, -40)
                .Lerp(Vector2.Zero, ease);
            _birdShadow.Position = _bird.Position + new Vector2(4, 8);
            float flap = 1f + Mathf.Sin(t * 20f) * 0.15f;
            _bird.Scale = new Vector2(1.5f, 1.5f * flap);
            _birdShadow.Scale = _bird.Scale;
            return;
        }

        // 0.3 - 0.6s: Player begins rising, bird flies up
        if (t < DepartBirdFlyUp)
        {
            // Divides by DepartPlayerRise, which equals this window's 0.3s span only because
            // DepartBirdFlyUp is twice DepartPlayerRise; prog runs from 0 to 1 only while that
            // holds.
            float prog = (t - DepartPlayerRise) / DepartPlayerRise;
            float ease = prog * prog;
            _bird.Position = _playerStartPos + TileCenter + new Vector2(0, -ease * 10);
            _birdShadow.Position = _bird.Position + new Vector2(4, 8);
            // Pins the player under the bird, so both rise the same 10 pixels while the player
            // shrinks to 0.7 scale by the end of the window.
            _playerNode.Position = _bird.Position - TileCenter;
            _playerNode.Scale = new Vector2(1 - ease * 0.3f, 1 - ease * 0.3f);

            // Bird wing flap
            float flap = 1f + Mathf.Sin(t * 25f) * 0.2f;
            _bird.Scale = new Vector2(1.5f, 1.5f * flap);

            // Spawn a feather
            SpawnFeather(rng, _bird.Position);
            return;
        }

        // 0.6 - 1.0s: Player launches upward with bird, feathers burst
        if (t < DepartWhiteFlash)
        {
            // The bird starts 10 pixels above the tile center, where the last window left it, and
            // a cubic ease lifts it 300 more: at prog 0.5 it has climbed 37.5 pixels.
            float prog = (t - DepartBirdFlyUp) / (DepartWhiteFlash - DepartBirdFlyUp);
            float ease = prog * prog * prog;
            float pY = _playerStartPos.Y + TileCenter.Y - 10 - ease * 300;
            _bird.Position = new Vector2(
                _playerStartPos.X + TileCenter.X + Mathf.Sin(t * 8f) * 3,
                pY);
            _birdShadow.Position = _bird.Position + new Vector2(4, 8);
            _playerNode.Position = _bird.Position - TileCenter;
            _playerNode.Scale = new Vector2(1 - prog * 0.5f, 1 - prog * 0.5f);
            _playerNode.Modulate = new Color(1, 1, 1, 1 - prog * 0.8f);

            float flap = 1f + Mathf.Sin(t * 30f) * 0.25f;
            _bird.Scale = new Vector2(1.5f - prog * 0.3f, 1.5f * flap);

            // Two spawn attempts per frame; SpawnFeather does nothing once all 12 slots are live.
            SpawnFeather(rng, _bird.Position);
            SpawnFeather(rng, _bird.Position);
            return;
        }

        // 1.0 - 1.4s: White flash, player gone
        if (t < DepartTotal)
        {
            float prog = (t - DepartWhiteFlash) / (DepartTotal - DepartWhiteFlash);
            // Reaches full white a third of the way in, about 0.13s into this window, and stays
            // there.
            _flashRect.Color = new Color(1, 1, 1, Mathf.Min(prog * 3f, 1f));
            _bird.Visible = false;
            _birdShadow.Visible = false;
            _playerNode.Modulate = new Color(1, 1, 1, 0);
            return;
        }

        // Done
        _phase = Phase.Idle;
        // Runs on the first frame at or past DepartTotal. Only Scale is restored; the player keeps
        // the raised position and zero alpha from the last window, and HideAll also hides the
        // white flash.
        HideAll();
        _playerNode.Scale = Vector2.One;
        _onDepartureComplete?.Invoke();
    }

    private void UpdateArrival(float dt)
    {
        float t = _timer;
        var rng = new System.Random();

        // 0.0 - 0.2s: White flash fades from full → partial (dream ending)
        if (t < ArriveBirdDescend)
        {
            // Fades the white from full to 0.3 alpha, which the next window takes down to zero.
            float prog = t / ArriveBirdDescend;
            _flashRect.Color = new Color(1, 1, 1, 1 - prog * 0.7f);
            return;
        }

        // 0.2 - 0.6s: Bird descends from sky
        if (t < ArrivePlayerDrop)
        {
            // Ease-out descent of 200 pixels with a sideways sway of up to 5 pixels, ending on the
            // landing tile center at prog 1.
            float prog = (t - ArriveBirdDescend) / (ArrivePlayerDrop - ArriveBirdDescend);
            float ease = 1 - (1 - prog) * (1 - prog); // ease out
            _bird.Position = new Vector2(
                _playerStartPos.X + TileCenter.X + Mathf.Sin(t * 6f) * 5,
                _playerStartPos.Y + TileCenter.Y - 200 + ease * 200);
            _birdShadow.Position = _bird.Position + new Vector2(4, 8);
            float flap = 1f + Mathf.Sin(t * 22f) * 0.2f;
            _bird.Scale = new Vector2(1.5f, 1.5f * flap);
            _flashRect.Color = new Color(1, 1, 1, Mathf.Max(0, 0.3f - prog * 0.3f));
            SpawnFeather(rng, _bird.Position);
            return;
        }

        // 0.6 - 0.9s: Player drops in, bird flies up and fades
        if (t < ArriveDust)
        {
            // The bird leaves right and up with a quadratic ease: 200 and 100 pixels at prog 1,
            // fading out as it goes.
            float prog = (t - ArrivePlayerDrop) / (ArriveDust - ArrivePlayerDrop);
            _flashRect.Color = new Color(1, 1, 1, 0);

            // Bird flies up and fades
            float birdEase = prog * prog;
            _bird.Position = new Vector2(
                _playerStartPos.X + TileCenter.X + birdEase * 200,
                _playerStartPos.Y + TileCenter.Y - birdEase * 100);
            _birdShadow.Position = _bird.Position + new Vector2(4, 8);
            _bird.Modulate = new Color(1, 1, 1, 1 - prog);
            _birdShadow.Modulate = new Color(0, 0, 0, 0.3f * (1 - prog));

            float flap = 1f + Mathf.Sin(t * 30f) * 0.3f;
            _bird.Scale = new Vector2(1.5f, 1.5f * flap);

            // Player drops from above with bounce
            float landProg = prog;
            // Linear fall for the first 70% of the window, then a dip that is deepest at prog 0.85
            // (bounce 0.88) and returns to 1 at prog 1.
            float bounce = landProg < 0.7f ? (landProg / 0.7f) : 
                          (1f - Mathf.Abs(Mathf.Sin((landProg - 0.7f) / 0.3f * Mathf.Pi)) * 0.12f);
            // The player falls 50 pixels to the landing spot; at bounce 0.88 it is 6 pixels above
            // it. Its alpha is full after a third of the window.
            float pY = _playerStartPos.Y - 50 + bounce * 50;
            _playerNode.Position = new Vector2(_playerStartPos.X, pY);
            _playerNode.Modulate = new Color(1, 1, 1, Mathf.Min(prog * 3f, 1f));
            _playerNode.Scale = Vector2.One;
            return;
        }

        // 0.9 - 1.4s: Dust burst, fade out
        if (t < ArriveTotal)
        {
            // Pins the player on the landing spot each frame. The dust burst below fires only on
            // the first frame of this window: with t = 0.91 and dt = 0.016 the previous time 0.894
            // is under 0.9, but the next frame's is not.
            _bird.Visible = false;
            _birdShadow.Visible = false;
            _playerNode.Position = _playerStartPos;
            _playerNode.Modulate = new Color(1, 1, 1, 1);
            _playerNode.Scale = Vector2.One;

            // Spawn dust burst once
            if (t - Mathf.Min(t, dt) < ArriveDust)
                SpawnDustBurst(rng, _playerStartPos + new Vector2(0, 6));

            // Fade out white
            _flashRect.Color = new Color(1, 1, 1, 0);
            return;
        }

        // Done
        _phase = Phase.Idle;
        // Unlike departure, arrival leaves the player exactly on the landing spot, fully opaque
        // and at normal scale before the callback runs.
        HideAll();
        _playerNode.Position = _playerStartPos;
        _playerNode.Modulate = new Color(1, 1, 1, 1);
        _playerNode.Scale = Vector2.One;
        _onArrivalComplete?.Invoke();
    }

    // =====================================================================
    // PARTICLE SPAWNS
    // =====================================================================

    private void SpawnFeather(System.Random rng, Vector2 origin)
    {
        // Takes the first free slot and fills one feather per call.
        for (int i = 0; i < FeatherCount; i++)
        {
            if (_featherLife[i] > 0) continue;
            _feathers[i].Position = origin + new Vector2(
                (float)(rng.NextDouble() * 20 - 10),
                (float)(rng.NextDouble() * 10 - 5));
            // Random sideways drift of up to 30 in either direction and an upward launch of 20 to
            // 60, which gravity in _Process slows.
            _featherVel[i] = new Vector2(
                (float)(rng.NextDouble() * 60 - 30),
                (float)(rng.NextDouble() * 40 - 60));
            // Lives last 0.6 to 1.1 seconds.
            _featherLife[i] = 0.6f + (float)rng.NextDouble() * 0.5f;
            _feathers[i].Visible = true;
            _feathers[i].Modulate = Colors.White;
            _feathers[i].RotationDegrees = (float)rng.NextDouble() * 360;
            return;
        }
    }

    /// <summary>
    /// Restarts all dust slots at once, including ones still live, spread up to 8 pixels either
    /// side of the origin.
    /// </summary>
    private void SpawnDustBurst(System.Random rng, Vector2 origin)
    {
        for (int i = 0; i < DustCount; i++)
        {
            _dustClouds[i].Position = origin + new Vector2(
                (float)(rng.NextDouble() * 16 - 8), 0);
            // An angle from 0 to π always points up or sideways. X speed is doubled, so puffs
            // spread wide and flat: at angle 0 with speed 20 a puff moves 40 right and does not
            // rise.
            float angle = (float)(rng.NextDouble() * Mathf.Pi);
            float speed = 20 + (float)rng.NextDouble() * 30;
            _dustVel[i] = new Vector2(
                Mathf.Cos(angle) * speed * 2,
                -Mathf.Sin(angle) * speed);
            // Lives of 0.4 to 0.7 seconds; since alpha uses life/0.5, puffs spawned above 0.5
            // start fully opaque.
            _dustLife[i] = 0.4f + (float)rng.NextDouble() * 0.3f;
            _dustClouds[i].Visible = true;
            _dustClouds[i].Modulate = Colors.White;
            _dustClouds[i].Scale = Vector2.One;
        }
    }
}
