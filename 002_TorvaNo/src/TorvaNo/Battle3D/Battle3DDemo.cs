/*
 * A Godot node that builds a demo for playing BSEQ battle sequences on a 3D arena. On ready it
 * loads move metadata from a JSON array, sets up the sprite and effect resources, and creates the
 * arena, a sequence player and an overlay of labels. Keyboard input changes the move index or
 * attacker and replays the chosen move. The move's BSEQ file is found by index, parsed, and handed
 * to the player along with the arena. The player's frame and finish events refresh the info label.
 */
using TorvaNo.Battle3D.Garc;
using TorvaNo.Systems;
using System;
using System.Text.Json;
using Godot;

namespace TorvaNo.Battle3D;

public partial class Battle3DDemo : Node
{
    /// <summary>
    /// Joined with a file name built from the move index in PlayCurrentMove. Unlike
    /// EffectsDirectory, it is used as given and not resolved against the project root.
    /// </summary>
    [Export] public string BseqDirectory { get; set; } = "D:/nintendoleaks/sango/part4/battle_move_animations/waza_seqfile";
    [Export] public string EffectsDirectory { get; set; } = "assets/effects";
    [Export] public int AttackerDexNo { get; set; } = 6;
    [Export] public int DefenderDexNo { get; set; } = 3;
    /// <summary>
    /// Used both in the BSEQ file name and to match the "id" field in moves.json. The arrow keys
    /// keep it within 0 to 698.
    /// </summary>
    [Export] public int CurrentMoveIndex { get; set; } = 53;

    private Battle3DArena _arena = null!;
    private SequencePlayer _player = null!;
    private string _currentMoveName = "";
    private string _currentMoveType = "Normal";
    private Label _infoLabel = null!;
    private BseqSequence? _currentSequence;
    /// <summary>
    /// Null when moves.json is missing or fails to load, and LookupMoveInfo then falls back to
    /// default names.
    /// </summary>
    private JsonElement[]? _moveData;

    public override void _Ready()
    {
        BattleSpriteCache.Instance.Initialize("res://assets/sprites/daldedor/front", "res://assets/sprites/daldedor/back");

        LoadMoveData();
        EffectFactory.ClearCaches();

        string effectsPath = System.IO.Path.IsPathRooted(EffectsDirectory) ? EffectsDirectory
            : System.IO.Path.Combine(ProjectSettings.GlobalizePath("res://"), EffectsDirectory);
        EffectResourceManager.Instance.Initialize(effectsPath);

        _arena = new Battle3DArena();
        AddChild(_arena);
        _arena.SetupDaldedor(AttackerDexNo, DefenderDexNo);

        _player = new SequencePlayer();
        _player.SequenceFinished += OnSequenceFinished;
        _player.FrameAdvanced += OnFrameAdvanced;
        AddChild(_player);

        var canvas = new CanvasLayer();
        // Higher canvas layers draw over lower ones, so the labels sit above the 3D view.
        canvas.Layer = 20;

        _infoLabel = new Label();
        _infoLabel.Position = new Vector2(10, 10);
        _infoLabel.AddThemeColorOverride("font_color", new Color(1, 1, 1));
        _infoLabel.AddThemeFontSizeOverride("font_size", 14);
        canvas.AddChild(_infoLabel);

        var helpLabel = new Label();
        helpLabel.Position = new Vector2(10, 260);
        helpLabel.AddThemeColorOverride("font_color", new Color(0.7f, 0.7f, 0.7f));
        helpLabel.AddThemeFontSizeOverride("font_size", 11);
        helpLabel.Text = "[Space] Play  [R] Replay  [Left/Right] Prev/Next Move\n[Up/Down] Change Daldedor  [Esc] Exit";
        canvas.AddChild(helpLabel);

        AddChild(canvas);

        // This runs after LoadMoveData so the first label can show the JSON name and type.
        LookupMoveInfo();
        UpdateInfoLabel();
    }

    public override void _Input(InputEvent @event)
    {
        if (@event is InputEventKey keyEvent && keyEvent.Pressed)
        {
            switch (keyEvent.Keycode)
            {
                case Key.Space:
                    PlayCurrentMove();
                    break;
                case Key.R:
                    _arena.ResetAll();
                    PlayCurrentMove();
                    break;
                case Key.Right:
                    // Stepping right from 698 stays at 698.
                    CurrentMoveIndex = Math.Min(CurrentMoveIndex + 1, 698);
                    LookupMoveInfo();
                    UpdateInfoLabel();
                    break;
                case Key.Left:
                    CurrentMoveIndex = Math.Max(CurrentMoveIndex - 1, 0);
                    LookupMoveInfo();
                    UpdateInfoLabel();
                    break;
                case Key.Up:
                    // Only the attacker changes here. The defender stays at its exported value.
                    AttackerDexNo = Math.Min(AttackerDexNo + 1, 649);
                    _arena.SetupDaldedor(AttackerDexNo, DefenderDexNo);
                    UpdateInfoLabel();
                    break;
                case Key.Down:
                    AttackerDexNo = Math.Max(AttackerDexNo - 1, 1);
                    _arena.SetupDaldedor(AttackerDexNo, DefenderDexNo);
                    UpdateInfoLabel();
                    break;
                case Key.Escape:
                    GetTree().Quit();
                    break;
            }
        }
    }

    private void PlayCurrentMove()
    {
        // Stopping and resetting first keeps the previous move's state out of the new run. The
        // arena is then given the move type and index before Play.
        _player.Stop();
        _arena.ResetAll();

        _arena.CurrentMoveType = _currentMoveType;
        _arena.CurrentMoveIndex = CurrentMoveIndex;

        // The D3 format pads to three digits, so index 53 gives seqfile_ew_053_BSEQ.bin.
        string bseqPath = System.IO.Path.Combine(BseqDirectory, $"seqfile_ew_{CurrentMoveIndex:D3}_BSEQ.bin");

        // When the file is missing, _currentSequence keeps its old value. The label then still
        // shows the previous sequence's frame and command counts.
        if (!System.IO.File.Exists(bseqPath))
        {
            GD.Print("[Battle3D] BSEQ file not found: " + bseqPath);
            return;
        }

        try
        {
            _currentSequence = BseqParser.ParseFile(bseqPath);
            GD.Print($"[Battle3D] Playing move #{CurrentMoveIndex} ({_currentMoveName}, {_currentMoveType}): {_currentSequence.Commands.Length} commands, {_currentSequence.MaxFrame} frames");
            _player.Play(_currentSequence, _arena);
        }
        catch (Exception ex)
        {
            GD.PrintErr("[Battle3D] Failed to parse BSEQ: " + ex.Message);
        }
    }

    private void LoadMoveData()
    {
        // Any exception, including a root that is not an array, is caught and leaves _moveData
        // null.
        try
        {
            string movesPath = ProjectSettings.GlobalizePath("res://data/moves/moves.json");
            if (System.IO.File.Exists(movesPath))
            {
                string jsonText = System.IO.File.ReadAllText(movesPath);
                JsonElement root = JsonDocument.Parse(jsonText).RootElement;
                _moveData = new JsonElement[root.GetArrayLength()];
                int idx = 0;
                foreach (var mv in root.EnumerateArray())
                    _moveData[idx++] = mv.Clone();
                GD.Print($"[Battle3D] Loaded {_moveData.Length} moves from moves.json");
            }
            else
            {
                GD.PrintErr("[Battle3D] moves.json not found at " + movesPath);
            }
        }
        catch (Exception ex)
        {
            GD.PrintErr("[Battle3D] Failed to load move data: " + ex.Message);
        }
    }

    private void LookupMoveInfo()
    {
        // The defaults are reset first, so a move with no JSON entry does not keep the previous
        // move's name or type.
        _currentMoveName = $"Move #{CurrentMoveIndex}";
        _currentMoveType = "Normal";

        if (_moveData == null) return;

        foreach (var mv in _moveData)
        {
            // This is a linear scan, and the first entry whose "id" equals the index wins.
            if (mv.TryGetProperty("id", out var idVal) && idVal.GetInt32() == CurrentMoveIndex)
            {
                if (mv.TryGetProperty("name", out var nameVal))
                    _currentMoveName = nameVal.GetString() ?? _currentMoveName;
                if (mv.TryGetProperty("type", out var typeVal))
                    _currentMoveType = typeVal.GetString() ?? "Normal";
                break;
            }
        }
    }

    private void OnSequenceFinished()
    {
        GD.Print($"[Battle3D] Sequence finished for move #{CurrentMoveIndex}");
        // The arena is reset once the sequence ends, and the label then shows the STOPPED state.
        _arena.ResetAll();
        UpdateInfoLabel();
    }

    private void OnFrameAdvanced(int frame)
    {
        // The label is rebuilt on every frame the player advances.
        UpdateInfoLabel();
    }

    private void UpdateInfoLabel()
    {
        if (_infoLabel == null) return;
        string state = _player.IsPlaying ? "PLAYING" : "STOPPED";
        int curFrame = _player.CurrentFrame;
        // With no sequence parsed yet, the label shows a frame count of 0 and a command count of
        // 0.
        int maxFrame = _currentSequence?.MaxFrame ?? 0;
        int cmdCount = _currentSequence?.Commands.Length ?? 0;
        _infoLabel.Text = $"3D Battle Demo\n" +
            $"Move: #{CurrentMoveIndex} {_currentMoveName}  [{state}]\n" +
            $"Type: {_currentMoveType}\n" +
            $"Frame: {curFrame}/{maxFrame}  Commands: {cmdCount}\n" +
            $"Attacker: Dex #{AttackerDexNo}  Defender: Dex #{DefenderDexNo}";
    }
}
