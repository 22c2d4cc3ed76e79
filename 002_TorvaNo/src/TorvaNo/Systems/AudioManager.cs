using Godot;
using System.Collections.Generic;
using System.Text.Json;
using System.Threading.Tasks;

namespace TorvaNo.Systems;

/// <summary>
/// Manages BGM playback with crossfading, SFX pool, and battle music selection.
/// Supports 4-channel SFX pool (matching GBA Direct Sound) and BGM crossfade transitions.
/// Battle music: gym leaders get unique tracks, trainers share one track, wild shares one.
/// </summary>
public partial class AudioManager : Node
{
    public static AudioManager? Instance { get; private set; }

    // BGM players — two for crossfading
    private AudioStreamPlayer _bgmPlayer = null!;
    private AudioStreamPlayer _bgmFadeOutPlayer = null!;

    // SFX pool — 4 simultaneous channels
    private const int SfxPoolSize = 4;
    private readonly AudioStreamPlayer[] _sfxPool = new AudioStreamPlayer[SfxPoolSize];
    private int _sfxPoolIndex;

    // SE cry player
    private AudioStreamPlayer _cryPlayer = null!;

    // State
    private string _currentBgm = "";
    private float _bgmVolume = 1.0f;
    private float _sfxVolume = 1.0f;

    // Crossfade
    private float _crossfadeDuration = 0.8f; // seconds
    private float _crossfadeTimer;
    private bool _isCrossfading;

    // Map BGM lookup
    private static Dictionary<string, string> _mapBgm = new();

    // Well-known track names
    public const string BattleWild = "battle_wild";
    public const string BattleTrainer = "battle_trainer";
    public const string BattleGymLeader = "battle_gym_leader";
    public const string Victory = "victory";
    public const string EvolutionTrack = "evolution";
    public const string LevelUp = "level_up";

    public override void _Ready()
    {
        // Last node to run _Ready becomes the shared instance; there is no guard against a second
        // one.
        Instance = this;

        // BGM player
        _bgmPlayer = new AudioStreamPlayer
        {
            Name = "BGM",
            Bus = "Music"
        };
        AddChild(_bgmPlayer);

        // BGM fade-out player (used during crossfade)
        _bgmFadeOutPlayer = new AudioStreamPlayer
        {
            Name = "BGMFadeOut",
            Bus = "Music"
        };
        AddChild(_bgmFadeOutPlayer);

        // SFX pool
        for (int i = 0; i < SfxPoolSize; i++)
        {
            _sfxPool[i] = new AudioStreamPlayer
            {
                Name = $"SFX{i}",
                Bus = "SFX"
            };
            AddChild(_sfxPool[i]);
        }

        // Cry player
        _cryPlayer = new AudioStreamPlayer
        {
            Name = "Cry",
            Bus = "SFX"
        };
        AddChild(_cryPlayer);

        // Ensure audio buses exist
        EnsureAudioBus("Music");
        EnsureAudioBus("SFX");

        // Load map BGM data
        LoadBgmMap();
    }

    private static void LoadBgmMap()
    {
        if (!FileAccess.FileExists("res://data/bgm_map.json"))
        {
            GD.PrintErr("AudioManager: data/bgm_map.json not found");
            return;
        }
        using var file = FileAccess.Open("res://data/bgm_map.json", FileAccess.ModeFlags.Read);
        var json = file.GetAsText();
        // Parse errors are not caught, so a malformed file throws out of _Ready; a missing
        // "mapBgm" key leaves the map empty.
        using var doc = JsonDocument.Parse(json);
        if (doc.RootElement.TryGetProperty("mapBgm", out var mb))
        {
            _mapBgm = new Dictionary<string, string>();
            foreach (var prop in mb.EnumerateObject())
                _mapBgm[prop.Name] = prop.Value.GetString()!;
            GD.Print($"AudioManager: Loaded {_mapBgm.Count} BGM map entries");
        }
    }

    public override void _Process(double delta)
    {
        if (!_isCrossfading) return;

        _crossfadeTimer += (float)delta;
        // t is the crossfade progress in 0..1; with the 0.8 s duration, 0.4 s elapsed gives t =
        // 0.5, so each player sits at half of the music volume.
        float t = Mathf.Clamp(_crossfadeTimer / _crossfadeDuration, 0f, 1f);

        // Fade out old BGM
        _bgmFadeOutPlayer.VolumeDb = Mathf.LinearToDb(Mathf.Lerp(1f, 0f, t) * _bgmVolume);
        // Fade in new BGM
        _bgmPlayer.VolumeDb = Mathf.LinearToDb(Mathf.Lerp(0f, 1f, t) * _bgmVolume);

        if (t >= 1f)
        {
            _bgmFadeOutPlayer.Stop();
            _isCrossfading = false;
        }
    }

    /// <summary>
    /// Play a BGM track by name. Searches res://assets/audio/music/{trackName}.ogg.
    /// If a track is already playing, crossfades to the new one.
    /// </summary>
    public void PlayBgm(string trackName)
    {
        // Requesting the track already playing is a no-op, so repeated calls from the same area
        // never restart or re-fade it.
        if (string.IsNullOrEmpty(trackName) || trackName == _currentBgm)
            return;

        var stream = LoadMusic(trackName);
        if (stream == null)
        {
            GD.Print($"AudioManager: Music track '{trackName}' not found, skipping");
            return;
        }

        // If something is already playing, crossfade
        if (_bgmPlayer.Playing)
        {
            // Move current to fade-out
            _bgmFadeOutPlayer.Stream = _bgmPlayer.Stream;
            _bgmFadeOutPlayer.VolumeDb = _bgmPlayer.VolumeDb;
            // Resuming the old stream at the current playback position keeps the outgoing track
            // continuous while it fades.
            _bgmFadeOutPlayer.Play(_bgmPlayer.GetPlaybackPosition());

            _isCrossfading = true;
            _crossfadeTimer = 0f;
        }

        _bgmPlayer.Stream = stream;
        // The incoming track starts near silence (0.001 linear, about -60 dB) rather than at zero,
        // because LinearToDb(0) is negative infinity; _Process then raises it each frame.
        _bgmPlayer.VolumeDb = _isCrossfading ? Mathf.LinearToDb(0.001f) : Mathf.LinearToDb(_bgmVolume);
        _bgmPlayer.Play();
        _currentBgm = trackName;
    }

    /// <summary>Stop BGM playback immediately.</summary>
    public void StopBgm()
    {
        // Clearing _currentBgm lets the next PlayBgm call start the same track again.
        _bgmPlayer.Stop();
        _bgmFadeOutPlayer.Stop();
        _isCrossfading = false;
        _currentBgm = "";
    }

    /// <summary>
    /// Play an SFX by name. Uses round-robin from the 4-channel pool.
    /// Searches res://assets/audio/sfx/{sfxName}.wav.
    /// </summary>
    public void PlaySfx(string sfxName)
    {
        if (string.IsNullOrEmpty(sfxName))
            return;

        var stream = LoadSfx(sfxName);
        if (stream == null)
            return;

        // The index only ever increases, so the modulo picks slots 0,1,2,3,0,... and a fifth
        // overlapping sound cuts off the oldest channel.
        var player = _sfxPool[_sfxPoolIndex % SfxPoolSize];
        _sfxPoolIndex++;

        player.Stream = stream;
        player.VolumeDb = Mathf.LinearToDb(_sfxVolume);
        player.Play();
    }

    /// <summary>
    /// Play a PMD voice (SE cry) for a Daldedor by dex number.
    /// Searches res://assets/audio/cries/{dexNumber}.wav.
    /// </summary>
    public void PlayCry(int dexNumber)
    {
        string path = $"res://assets/audio/cries/{dexNumber}.wav";
        if (!ResourceLoader.Exists(path))
            return;

        var stream = ResourceLoader.Load<AudioStream>(path, null, ResourceLoader.CacheMode.Reuse);
        if (stream == null) return;

        _cryPlayer.Stream = stream;
        _cryPlayer.VolumeDb = Mathf.LinearToDb(_sfxVolume);
        _cryPlayer.Play();
    }

    /// <summary>Play map-specific BGM.</summary>
    public void PlayMapBgm(int mapX, int mapY)
    {
        // Keys take the form "x,y", for example map (3,12) looks up "3,12"; coordinates with no
        // entry leave the current music playing.
        string key = $"{mapX},{mapY}";
        if (_mapBgm.TryGetValue(key, out var track))
            PlayBgm(track);
    }

    /// <summary>
    /// Play battle music with appropriate variant based on battle type.
    /// Gym leaders get unique music, trainers share one track, wild shares one.
    /// </summary>
    public async Task PlayBattleMusic(string battleType)
    {
        // Elite four and champion share the gym leader track; any unrecognised type falls back to
        // wild music.
        string track = battleType switch
        {
            "gym_leader" or "elite_four" or "champion" => BattleGymLeader,
            "trainer" => BattleTrainer,
            _ => BattleWild, // "wild" and any unknown
        };
        
        PlayBgm(track);
        // Waits one frame so callers can await until the new track has been handed to the player.
        await ToSignal(GetTree(), SceneTree.SignalName.ProcessFrame);
    }

    /// <summary>Play evolution fanfare.</summary>
    public async Task PlayEvolutionTrack()
    {
        PlayBgm(EvolutionTrack);
        await ToSignal(GetTree(), SceneTree.SignalName.ProcessFrame);
    }

    /// <summary>Play PMD voice (SE cry) and wait for it to finish.</summary>
    public async Task PlaySePmdVoice(int dexNumber, float cryLength = 0.0f)
    {
        // Dex numbers of zero or below never have a cry file, so they return without waiting.
        if (dexNumber <= 0) return;

        string path = $"res://assets/audio/cries/{dexNumber}.wav";
        if (!ResourceLoader.Exists(path))
        {
            GD.Print($"AudioManager: PMD Voice #{dexNumber} not found, skipping");
            return;
        }

        var stream = ResourceLoader.Load<AudioStream>(path, null, ResourceLoader.CacheMode.Reuse);
        if (stream == null) return;

        _cryPlayer.Stream = stream;
        _cryPlayer.VolumeDb = Mathf.LinearToDb(_sfxVolume);
        _cryPlayer.Play();
        
        // If cryLength is provided, use it; otherwise wait for playback to finish
        if (cryLength > 0)
        {
            await ToSignal(GetTree().CreateTimer(cryLength), SceneTreeTimer.SignalName.Timeout);
        }
        else
        {
            // Wait until playback finishes (or after a safety timeout)
            float safetyTimeout = 1.5f;
            float elapsed = 0.0f;
            // The safety cap stops the await from hanging if Playing never turns false.
            while (_cryPlayer.Playing && elapsed < safetyTimeout)
            {
                await ToSignal(GetTree(), SceneTree.SignalName.ProcessFrame);
                // Assumes about 60 frames per second; at lower frame rates the 1.5 s safety cap
                // lasts longer in real time.
                elapsed += 0.016f;
            }
        }
    }

    /// <summary>
    /// Play a sound effect and wait for it to finish.
    /// Used for critical hits, super effective, faint, escape, etc.
    /// </summary>
    public async Task PlaySfxAndWait(string sfxName)
    {
        if (string.IsNullOrEmpty(sfxName))
            return;

        var stream = LoadSfx(sfxName);
        if (stream == null)
            return;

        // Shares the round-robin counter with PlaySfx, so a later PlaySfx can take over this
        // channel and restart it before Finished arrives.
        var player = _sfxPool[_sfxPoolIndex % SfxPoolSize];
        _sfxPoolIndex++;

        player.Stream = stream;
        player.VolumeDb = Mathf.LinearToDb(_sfxVolume);
        player.Play();
        await ToSignal(player, AudioStreamPlayer.SignalName.Finished);
    }

    /// <summary>Apply user audio settings.</summary>
    public void ApplySettings(Data.GameOptions options)
    {
        // Volumes are clamped to 0..1 so the linear-to-dB conversion never exceeds 0 dB.
        _bgmVolume = Mathf.Clamp(options.MusicVolume, 0f, 1f);
        _sfxVolume = Mathf.Clamp(options.SfxVolume, 0f, 1f);

        // Apply to currently playing BGM
        if (_bgmPlayer.Playing && !_isCrossfading)
            _bgmPlayer.VolumeDb = Mathf.LinearToDb(_bgmVolume);
    }

    /// <summary>Get the current BGM track name.</summary>
    public string CurrentBgm => _currentBgm;

    // ============ Audio Asset Loading ============

    private static AudioStream? LoadMusic(string trackName)
    {
        string path = "res://assets/audio/music/" + trackName + ".ogg";
        if (!ResourceLoader.Exists(path))
            return null;
        return ResourceLoader.Load<AudioStream>(path, null, ResourceLoader.CacheMode.Reuse);
    }

    private static AudioStream? LoadSfx(string sfxName)
    {
        string path = "res://assets/audio/sfx/" + sfxName + ".wav";
        if (!ResourceLoader.Exists(path))
            return null;
        return ResourceLoader.Load<AudioStream>(path, null, ResourceLoader.CacheMode.Reuse);
    }

    private static void EnsureAudioBus(string busName)
    {
        // Buses are only added when missing, so buses defined in the project layout are kept as
        // they are.
        if (AudioServer.GetBusIndex(busName) >= 0) return;

        int idx = AudioServer.BusCount;
        AudioServer.AddBus(idx);
        AudioServer.SetBusName(idx, busName);
        // New buses route into Master so the master volume still applies to them.
        AudioServer.SetBusSend(idx, "Master");
    }
}
