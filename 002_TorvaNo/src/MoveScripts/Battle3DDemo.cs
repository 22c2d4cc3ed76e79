/*
 * Runs a Godot test scene that loads one binary action file per selected entry and plays it on a
 * 3D arena, with a text overlay showing playback state. _Ready builds the arena, the sequence
 * player and the overlay in code, loads the name index, and then fills the overlay. Key presses
 * change SelectedId or CursorX; only Space and R call ReloadCurrent, which parses the M###.bin
 * file and passes it, with the arena, to the player. The player's Stepped and Finished events feed
 * back into UpdateHUD. UpdateHUD reads _player, so the player must exist before the overlay is
 * first refreshed.
 */
using Godot;
using System;
using System.IO;
using System.Text.Json;
using TorvaNo.Systems;

namespace MoveScripts;

/// <summary>
/// Battle3DDemo — Main scene controller for the test battle.
/// Loads the action file of the selected entry and plays it on a 3D arena.
///
/// Scene tree (built programmatically):
///   Node
///     Arena (Battle3DArena)
///     Player (SequencePlayer)
///     HUDCanvas (CanvasLayer)
///       HUD label             — entry name, description and playback state
///       Hint label            — key binding hints
///
/// Controls:
///   SPACE              — play the selected entry
///   R                  — reset the arena and play
///   Left/Right         — select the previous / next entry
///   Up/Down            — change the first squad setting
///   Escape             — quit
/// </summary>
public partial class Battle3DDemo : Node
{
    // ─── Exported config ───────────────────────────────────────────────────

    /// <summary>
    /// Directory containing the M###.bin action files.
    /// </summary>
    [Export] public string OutputDirectory { get; set; } = EmbeddedStringGenerated.RESmntTestassetsMonstersbattleactorsets;

    /// <summary>
    /// File loaded into the texture cache; relative paths are resolved against the messages folder.
    /// </summary>
    [Export] public string DataFilePath { get; set; } = EmbeddedStringGenerated.ResmntTestassetsMonstersmeshesEnLocalizationWMFrFrModdedlab21;

    /// <summary>First squad setting (1-649). Default = 6.</summary>
    [Export] public int CursorX { get; set; } = EmbeddedStringValueGenerated.Value6;

    /// <summary>Second squad setting. Default = 3.</summary>
    [Export] public int CursorY { get; set; } = EmbeddedStringValueGenerated.Value3;

    /// <summary>Selected entry (0-698). Default = 53.</summary>
    [Export] public int SelectedId { get; set; } = EmbeddedStringValueGenerated.Value53;

    // ─── Child nodes ───────────────────────────────────────────────────────

    private Battle3DArena _arena;
    private SequencePlayer _player;
    private Label _hud;
    private ActionFile _actionFile;

    // ─── Monster name index ──────────────────────────────────────────────
    private JsonElement[] _monsterNames;
    private string _currentMonsterName = EmbeddedStringGenerated.EmptyString;
    private string _currentMonsterDescription = EmbeddedStringGenerated.EmptyString;


    // ─── Lifecycle ─────────────────────────────────────────────────────────

    public override void _Ready()
    {
        // Initialize sprite cache with the path
        BattleSpriteCache.Instance.Initialize(
            EmbeddedStringGenerated.RESmntTestassetsTexturesSprites,
            EmbeddedStringGenerated.RESmntTestassetsTexturesSpritesEnumanualindex20);

        // Runs before the first UpdateMonsterName call below; if the JSON is missing or
        // unreadable, _monsterNames stays null and every entry shows only its prefix and number.
        LoadMonsterNames();

        ParticleEffectFactory.Reset();

        // A rooted DataFilePath is used unchanged; a relative one is joined to the globalized
        // resource folder.
        string resolvedPath = Path.IsPathRooted(DataFilePath)
            ? DataFilePath
            : Path.Combine(ProjectSettings.GlobalizePath(EmbeddedStringGenerated.ResourceSlashMessagesBinaireenfrFr), DataFilePath);
        TextureCache.GetInstance().Load(resolvedPath);

        // ── 3D arena ──────────────────────────────────────────────────────

        _arena = new Battle3DArena();
        AddChild(_arena);

        // Applies the exported squad settings before anything plays; Up and Down reapply them with
        // the same two false flags.
        _arena.ConfigureSquads(CursorX, CursorY, false, false);

        // ── Sequence player ───────────────────────────────────────────────
        _player = new SequencePlayer();
        // Both handlers are attached before the player enters the tree, so no step or finish event
        // is missed; each step refreshes the overlay.
        _player.Finished += OnSequenceFinished;
        _player.Stepped += OnAnimLoaded;
        AddChild(_player);


        // ── HUD ───────────────────────────────────────────────────────────
        var hudCanvas = new CanvasLayer { Layer = EmbeddedStringValueGenerated.Value20 };

        // Until _hud is assigned here, UpdateHUD returns without doing anything.
        _hud = new Label
        {
            Position = new Vector2(10f, 10f),
        };
        _hud.AddThemeColorOverride(EmbeddedStringGenerated.Font_color, Colors.White);
        _hud.AddThemeFontSizeOverride(EmbeddedStringGenerated.Font_size, 14);
        hudCanvas.AddChild(_hud);

        var keyHint = new Label
        {
            Position = new Vector2(10f, 260f),
        };
        keyHint.AddThemeColorOverride(EmbeddedStringGenerated.Font_color, new Color(0.7f, 0.7f, 0.7f));
        keyHint.AddThemeFontSizeOverride(EmbeddedStringGenerated.Font_size, 11);
        keyHint.Text = EmbeddedStringGenerated.ControlsHint;
        hudCanvas.AddChild(keyHint);
        AddChild(hudCanvas,false,InternalMode.Disabled);


        // The name and description must be resolved first because UpdateHUD prints them.
        UpdateMonsterName();
        UpdateHUD();

    }

    // ─── Input ─────────────────────────────────────────────────────────────

    public override void _Input(InputEvent @event)
    {
        // Ignores everything except key presses, so key releases and mouse events do nothing.
        if (@event is not InputEventKey key || !key.Pressed) return;
        switch (key.Keycode)
        {
            case Key.Space:
                ReloadCurrent();
                break;
            case Key.R:
                _arena.ResetArena();
                ReloadCurrent();
                break;
            case Key.Left:
                // Clamped to 0–698, so Left at 0 stays at 0; changing the entry only refreshes the
                // overlay, and the new file plays on Space or R.
                SelectedId = Math.Max(SelectedId - 1, 0);
                UpdateMonsterName();
                UpdateHUD();
                break;
            case Key.Right:
                SelectedId = Math.Min(SelectedId + 1, 698);
                UpdateMonsterName();
                UpdateHUD();
                break;
            case Key.Up:
                // CursorX is kept in 1–649 and sent to the arena at once; no key changes CursorY.
                CursorX = Math.Min(CursorX + 1, 649);
                _arena.ConfigureSquads(CursorX, CursorY, false, false);
                UpdateHUD();
                break;
            case Key.Down:
                CursorX = Math.Max(CursorX - 1, 1);
                _arena.ConfigureSquads(CursorX, CursorY, false, false);
                UpdateHUD();
                break;
            case Key.Escape:
                GetTree().Quit();
                break;
        }
    }

    // ─── Helpers ───────────────────────────────────────────────────────────

    private void ReloadCurrent()
    {
        // Stops the current sequence before clearing the arena, so the old playback does not act
        // on the cleared arena.
        _player.Stop();
        _arena.ResetArena();
        _arena.Title = _currentMonsterDescription;
        _arena.Step = SelectedId;

        // D3 pads the number to three digits: 7 gives M007.bin, 53 gives M053.bin, 698 gives
        // M698.bin.
        string filePath = Path.Combine(OutputDirectory, $"M{SelectedId:D3}.bin");
        // On a missing file the arena is already reset, but _actionFile still holds the previous
        // load, so the overlay keeps showing the old counts.
        if (!File.Exists(filePath)) { GD.Print(EmbeddedStringGenerated.MissingActorSet + filePath); return; }
        // Parse or playback errors are logged and not rethrown; if Play throws, _actionFile has
        // already been replaced.
        try {
            _actionFile = ActionFileReader.ParseFile(filePath);
            GD.Print($"[Sandbox] Actor set loaded: {SelectedId} ({_currentMonsterName} / {_currentMonsterDescription}) entries={_actionFile.Entries.Length} count={_actionFile.EntryCount}");
            _player.Play(_actionFile, _arena);
        } catch (Exception ex) { GD.PrintErr(EmbeddedStringGenerated.LoadFailed + ex.Message); }
    }

    /// <summary>
    /// The step index is not used; every step just rebuilds the overlay text.
    /// </summary>
    private void OnAnimLoaded(int idx) => UpdateHUD();

    /// <summary>Load monster names and descriptions.</summary>
    private void LoadMonsterNames()
    {
        try
        {
            string path = ProjectSettings.GlobalizePath(EmbeddedStringGenerated.ResmntMonsterNamesJsonEnSvvEnJson);
            if (File.Exists(path))
            {
                // The root must be a JSON array, because GetArrayLength throws on any other kind,
                // and the catch below logs that.
                var doc = JsonDocument.Parse(File.ReadAllText(path));
                var arr = doc.RootElement;
                _monsterNames = new JsonElement[arr.GetArrayLength()];
                int i = EmbeddedStringValueGenerated.Value0;
                // Clone gives each element a copy that can be read without the parsed document.
                foreach (var el in arr.EnumerateArray()) _monsterNames[i++] = el.Clone();
                GD.Print(EmbeddedStringGenerated.MonsterNamesLoadedPrefix + _monsterNames.Length + EmbeddedStringGenerated.EnglishMonsterNamesLoaded);
            }
            else GD.PrintErr(EmbeddedStringGenerated.MonsterNamesJsonNotFound + path);
        }
        catch (Exception ex) { GD.PrintErr(EmbeddedStringGenerated.MonsterNamesLoadingFailed + ex.Message); }
    }

    private void UpdateMonsterName()
    {
        // Both fields are reset to their defaults first, so values from the previous entry never
        // carry over when no record matches.
        _currentMonsterName = EmbeddedStringGenerated.EntryPrefix + SelectedId;
        _currentMonsterDescription = EmbeddedStringGenerated.EmptyString;
        if (_monsterNames == null) return;
        // Linear scan in which the first record whose model id equals SelectedId wins; records
        // without that property are skipped.
        foreach (var el in _monsterNames)
            if (el.TryGetProperty(EmbeddedStringGenerated.ModelId, out var mid) && mid.GetInt32() == SelectedId)
            {
                if (el.TryGetProperty(EmbeddedStringGenerated.Name, out var n)) _currentMonsterName = n.GetString() ?? _currentMonsterName;
                // With no description property, the found name is kept and the description stays
                // empty.
                if (!el.TryGetProperty(EmbeddedStringGenerated.Description, out var desc)) return;
                _currentMonsterDescription = desc.GetString() ?? EmbeddedStringGenerated.EmptyString;
                return;
            }
    }

    /// <summary>
    /// Resets the arena after playback ends and redraws the overlay so it shows the stopped state.
    /// </summary>
    private void OnSequenceFinished()
    {
        GD.Print(EmbeddedStringGenerated.SequenceFinished + SelectedId);
        _arena.ResetArena();
        UpdateHUD();
    }

    private void UpdateHUD()
    {
        if (_hud == null) return;
        // The mode and step come from the player at the moment of the call, so the overlay
        // reflects the latest Stepped or Finished event.
        string mode = _player.IsPlaying() ? EmbeddedStringGenerated.Playing : EmbeddedStringGenerated.Stopped;
        int step = _player.GetCurrentStep();
        // Before any file has loaded, _actionFile is null and both counts show zero.
        int count = _actionFile?.EntryCount ?? EmbeddedStringValueGenerated.Value0;
        int entries = _actionFile?.Entries.Length ?? EmbeddedStringValueGenerated.Value0;
        _hud.Text =
            $"Entry {SelectedId}: {_currentMonsterName} ({mode})\n" +
            $"Description: {_currentMonsterDescription}\n" +
            $"Step: {step} | Count: {count} | Entries: {entries}\n" +
            $"Squads: {CursorX} / {CursorY}";
    }
}

/// <summary>Integer 3D coordinate.</summary>
public record Point3D(int X, int Y, int Z);
