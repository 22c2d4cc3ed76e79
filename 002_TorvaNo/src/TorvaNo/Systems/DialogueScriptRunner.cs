/*
 * Interprets a DialogueScript as a linked chain of steps. Run indexes every step by Id, starts at
 * the first listed step, and hands the current step to ExecuteStep, whose handler performs it and
 * returns the Id of the next step. Dialog, choice and movement steps pause the chain by awaiting a
 * dialog close, a tween, a timer or per-frame SceneTree signals. Game-state changes and lookups of
 * the player, camera and named NPCs go through the IScriptActionHandler given to Run. Run stores
 * that handler with the script, self NPC and tree in fields that all step methods read.
 */
using System.Collections.Generic;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Godot;
using TorvaNo.Data;
using TorvaNo.Overworld;
using TorvaNo.UI;

namespace TorvaNo.Systems;

/// <summary>
/// Executes a DialogueScript step chain.
/// Walks linear steps, branches on condition/choice, executes game actions.
/// </summary>
public class DialogueScriptRunner
{
    /// <summary>
    /// Pixel size of one map tile. Movement converts a tile direction into a pixel offset with it,
    /// so (1,0) moves 16 px right.
    /// </summary>
    private const int TileSize = 16;

    /// <summary>
    /// Per-run state, overwritten by each call to Run and read by every step method.
    /// </summary>
    private DialogueScript _script;
    private NpcEntity _selfNpc;
    private IScriptActionHandler _handler;
    private SceneTree _tree;
    private Dictionary<string, ScriptStep> _stepMap;

    /// <summary>
    /// True from the start of Run until its step loop finishes.
    /// </summary>
    public bool IsRunning { get; private set; }

    /// <summary>
    /// Run a dialogue script on the given self NPC.
    /// </summary>
    public async Task Run(DialogueScript script, NpcEntity selfNpc, IScriptActionHandler handler, SceneTree tree)
    {
        _script = script;
        _selfNpc = selfNpc;
        _handler = handler;
        _tree = tree;
        IsRunning = true;

        GD.Print($"[ScriptRunner] Starting script '{script.Id}' with {script.Steps.Count} steps");

        // Build step lookup
        _stepMap = new Dictionary<string, ScriptStep>();
        // When two steps share an Id, the later one in the list replaces the earlier one in the
        // lookup.
        foreach (var step in script.Steps)
            _stepMap[step.Id] = step;

        // Execution always begins at the first step in list order. An empty script yields null and
        // the loop below never runs.
        string? currentId = script.Steps.Count > 0 ? script.Steps[0].Id : null;

        // The chain ends when a step returns null or returns an Id missing from the map. Either
        // way the script finishes without an error.
        while (currentId != null && _stepMap.TryGetValue(currentId, out var step))
        {
            GD.Print($"[ScriptRunner] Executing step '{step.Id}' (type: {step.Type})");
            currentId = await ExecuteStep(step);
        }

        GD.Print($"[ScriptRunner] Script '{script.Id}' completed");
        IsRunning = false;
    }

    private async Task<string?> ExecuteStep(ScriptStep step)
    {
        // Each handler returns the Id of the step to run next. An unrecognised Type performs
        // nothing and just follows Next.
        return step.Type switch
        {
            "dialog" => await ExecuteDialog(step),
            "choice" => await ExecuteChoice(step),
            "condition" => ExecuteCondition(step),
            "action" => await ExecuteAction(step),
            "npc_face" => ExecuteNpcFace(step),
            "npc_walk" => await ExecuteNpcWalk(step),
            "npc_approach" => await ExecuteNpcApproach(step),
            "npc_despawn" => await ExecuteNpcDespawn(step),
            "npc_spawn" => ExecuteNpcSpawn(step),
            "emote" => await ExecuteEmote(step),
            "player_lock" => ExecutePlayerLock(step),
            "player_face" => ExecutePlayerFace(step),
            "player_walk" => await ExecutePlayerWalk(step),
            "camera_pan" => await ExecuteCameraPan(step),
            "camera_reset" => await ExecuteCameraReset(step),
            "screen_effect" => await ExecuteScreenEffect(step),
            "wait" => await ExecuteWait(step),
            "sound" => ExecuteSound(step),
            "heal_party" => ExecuteHealParty(step),
            "parallel" => await ExecuteParallel(step),
            _ => step.Next,
        };
    }

    // ========== Dialog ==========

    private async Task<string?> ExecuteDialog(ScriptStep step)
    {
        // A dialog step with no lines shows nothing and moves straight on.
        if (step.Lines == null || step.Lines.Length == 0)
            return step.Next;

        // Placeholders such as {category:key} are filled in before the box is built, so the page
        // shown and logged is the resolved text.
        var resolvedLines = ResolveLines(step.Lines);
        var dialog = new DialogBox(resolvedLines);
        GD.Print($"[ScriptRunner] Pushing dialog: \"{resolvedLines[0]}\" ({resolvedLines.Length} pages)");

        UIManager.Instance.PushScreen(dialog);

        // WaitForCloseAsync is only awaited once the box is confirmed to be in the scene tree.
        if (!dialog.IsInsideTree())
        {
            GD.PrintErr("[ScriptRunner] Dialog was NOT added to scene tree — PushScreen may have failed!");
            return step.Next; // Skip to avoid infinite wait
        }

        await dialog.WaitForCloseAsync();
        GD.Print($"[ScriptRunner] Dialog closed, advancing to '{step.Next}'");
        return step.Next;
    }

    // ========== Choice ==========

    private async Task<string?> ExecuteChoice(ScriptStep step)
    {
        // Without lines, the choice box is shown with a single empty page so the choices still
        // appear.
        var lines = step.Lines != null ? ResolveLines(step.Lines) : new[] { "" };
        var dialog = new DialogBox(lines, choices: step.Choices ?? System.Array.Empty<string>());

        UIManager.Instance.PushScreen(dialog);

        if (!dialog.IsInsideTree())
        {
            GD.PrintErr("[ScriptRunner] Choice dialog was NOT added to scene tree — PushScreen may have failed!");
            return step.Next; // Skip choice branching
        }

        int choiceResult = await dialog.WaitForCloseAsync();

        GD.Print($"[ScriptRunner] Choice result: {choiceResult}");

        // The selected index is turned into a string key for Outcomes. A result of 1 looks up "1",
        // and a missing key or null Outcomes falls back to Next.
        var resultKey = choiceResult.ToString();
        if (step.Outcomes != null && step.Outcomes.TryGetValue(resultKey, out var outcomeNext))
            return outcomeNext;

        return step.Next;
    }

    // ========== Condition ==========

    private string? ExecuteCondition(ScriptStep step)
    {
        bool result = DialogConditionEvaluator.EvaluateCondition(step.Condition ?? "");
        // A missing branch target falls back to Next. A null condition is evaluated as an empty
        // string.
        return result ? (step.TrueNext ?? step.Next) : (step.FalseNext ?? step.Next);
    }

    // ========== Game Action ==========

    private async Task<string?> ExecuteAction(ScriptStep step)
    {
        // A step without Params uses an empty dictionary, so every parameter falls back to its
        // default or to null.
        var p = step.Params ?? new Dictionary<string, JsonElement>();

        switch (step.Action)
        {
            case "set_flag":
                _handler.SetFlag(GetParamString(p, "flag"));
                break;

            case "clear_flag":
                _handler.ClearFlag(GetParamString(p, "flag"));
                break;

            case "give_item":
            {
                var itemId = GetParamString(p, "itemId");
                // Quantity defaults to 1 when absent or not a JSON number.
                int qty = GetParamInt(p, "quantity", 1);

                _handler.GiveItem(itemId, qty);

                // Show "Received X!" message, then continue chain
                var itemDef = DataManager.Instance.GetItem(itemId);
                var displayName = itemDef?.Name ?? itemId;
                // Plural text only appends "s" to the display name: quantity 3 of X reads
                // "Received 3 Xs!". The raw item id is used when no item definition is found.
                var msg = qty > 1 ? $"Received {qty} {displayName}s!" : $"Received {displayName}!";
                var receivedDialog = new DialogBox(msg);
                UIManager.Instance.PushScreen(receivedDialog);
                // The chain waits for the player to close the message, but only when the box
                // actually entered the tree.
                if (receivedDialog.IsInsideTree())
                    await receivedDialog.WaitForCloseAsync();
                break;
            }

            case "remove_item":
                _handler.RemoveItem(GetParamString(p, "itemId"), GetParamInt(p, "quantity", 1));
                break;

            case "give_daldedor":
                _handler.GiveDaldedor(GetParamString(p, "species"), GetParamInt(p, "level", 5));
                break;

            case "open_shop":
                _handler.OpenShop(GetParamInt(p, "shopId", 0));
                break;

            case "start_quest":
                _handler.StartQuest(GetParamString(p, "questId"));
                break;

            case "advance_quest":
                _handler.AdvanceQuest(GetParamString(p, "questId"), GetParamString(p, "flag"));
                break;

            case "refresh_npcs":
                _handler.RefreshNpcs();
                break;

            case "open_trade":
            {
                var offered = GetParamString(p, "offered");
                int level = GetParamInt(p, "level", 10);
                var wanted = GetParamString(p, "wanted");
                // Unlike the other actions, the trade is awaited, so the chain does not continue
                // until the handler's task completes.
                await _handler.OpenTrade(offered, level, wanted);
                break;
            }

            case "warp":
            {
                int mapX = GetParamInt(p, "mapX", 0);
                int mapY = GetParamInt(p, "mapY", 0);
                int tileX = GetParamInt(p, "tileX", 0);
                int tileY = GetParamInt(p, "tileY", 0);
                // The NPC destination defaults to -1, -1 when absent. The self NPC is passed along
                // with it to the handler.
                int npcTileX = GetParamInt(p, "npcTileX", -1);
                int npcTileY = GetParamInt(p, "npcTileY", -1);
                await _handler.ScriptWarp(mapX, mapY, tileX, tileY, npcTileX, npcTileY, _selfNpc);
                break;
            }

            case "start_battle":
                GD.Print($"[ScriptRunner] Action '{step.Action}' not yet implemented");
                break;
        }

        return step.Next;
    }

    // ========== NPC Face Direction ==========

    private string? ExecuteNpcFace(ScriptStep step)
    {
        // A missing NpcRef means the NPC running the script. An unresolved reference or an empty
        // direction leaves the NPC as it is.
        var npc = _handler.ResolveNpcRef(step.NpcRef ?? "self", _selfNpc);
        if (npc != null && !string.IsNullOrEmpty(step.Direction))
        {
            var dir = DirectionToVector(step.Direction);
            npc.FaceDirection(dir);
        }
        return step.Next;
    }

    // ========== NPC Walk (tile-by-tile) ==========

    private async Task<string?> ExecuteNpcWalk(ScriptStep step)
    {
        var npc = _handler.ResolveNpcRef(step.NpcRef ?? "self", _selfNpc);
        if (npc == null || step.Path == null || step.Path.Length == 0)
            return step.Next;

        foreach (var tileStep in step.Path)
        {
            // Each path entry is a [dx, dy] pair. Entries shorter than two values are skipped, and
            // any extra values are ignored.
            if (tileStep.Length >= 2)
            {
                var dir = new Vector2I(tileStep[0], tileStep[1]);
                npc.FaceDirection(dir);
                // The pixel target and the tile target are both derived from the NPC's current
                // values. [0,-1] moves 16 px up and one tile up in 0.25 s.
                var targetPos = npc.Position + new Vector2(dir.X * TileSize, dir.Y * TileSize);
                var targetTile = npc.TilePos + dir;
                npc.MoveToTile(targetPos, targetTile, 0.25f);
                // Polling once per frame keeps each tile move finished before the next one starts.
                while (npc.IsMoving)
                    await _tree.ToSignal(_tree, SceneTree.SignalName.ProcessFrame);
            }
        }

        return step.Next;
    }

    // ========== NPC Approach (walk until adjacent to player) ==========

    private async Task<string?> ExecuteNpcApproach(ScriptStep step)
    {
        var npc = _handler.ResolveNpcRef(step.NpcRef ?? "self", _selfNpc);
        var player = _handler.GetPlayer();
        if (npc == null || player == null) return step.Next;

        // The player's tile is read once. The NPC heads for that tile even if the player moves
        // during the approach.
        var playerTile = player.LocalTile;
        const float stepDuration = 0.20f;

        // Loop: recompute direction toward player each step until adjacent
        while (true)
        {
            int dx = playerTile.X - npc.TilePos.X;
            int dy = playerTile.Y - npc.TilePos.Y;
            int manhattan = System.Math.Abs(dx) + System.Math.Abs(dy);

            // At distance 1 the NPC turns to face the player. At distance 0 (same tile) it stops
            // without turning.
            if (manhattan <= 1)
            {
                if (manhattan == 1)
                    npc.FaceDirection(new Vector2I(System.Math.Sign(dx), System.Math.Sign(dy)));
                break;
            }

            // Step along dominant axis (favor X when tied)
            Vector2I dir;
            // dx = 3, dy = -2 steps right. dx = 2, dy = 2 also steps right, and dx = 0, dy = -4
            // steps up.
            if (System.Math.Abs(dx) >= System.Math.Abs(dy))
                dir = new Vector2I(System.Math.Sign(dx), 0);
            else
                dir = new Vector2I(0, System.Math.Sign(dy));

            npc.FaceDirection(dir);
            var targetPos = npc.Position + new Vector2(dir.X * TileSize, dir.Y * TileSize);
            var targetTile = npc.TilePos + dir;
            npc.MoveToTile(targetPos, targetTile, stepDuration);
            while (npc.IsMoving)
                await _tree.ToSignal(_tree, SceneTree.SignalName.ProcessFrame);
        }

        return step.Next;
    }

    // ========== NPC Despawn ==========

    private async Task<string?> ExecuteNpcDespawn(ScriptStep step)
    {
        var npc = _handler.ResolveNpcRef(step.NpcRef ?? "self", _selfNpc);
        if (npc == null) return step.Next;

        // Walk off if direction specified
        if (!string.IsNullOrEmpty(step.WalkOffDir))
        {
            // An unrecognised direction maps to down.
            var dir = DirectionToVector(step.WalkOffDir);
            npc.FaceDirection(dir);
            // Walk 20 tiles to be fully offscreen
            for (int i = 0; i < 20; i++)
            {
                var targetPos = npc.Position + new Vector2(dir.X * TileSize, dir.Y * TileSize);
                var targetTile = npc.TilePos + dir;
                npc.MoveToTile(targetPos, targetTile, 0.15f);
                while (npc.IsMoving)
                    await _tree.ToSignal(_tree, SceneTree.SignalName.ProcessFrame);
            }
        }

        // The NPC node is freed whether or not it walked first. Twenty steps at 0.15 s each take
        // about 3 s.
        npc.QueueFree();
        return step.Next;
    }

    // ========== NPC Spawn ==========

    private string? ExecuteNpcSpawn(ScriptStep step)
    {
        GD.Print($"[ScriptRunner] npc_spawn step '{step.Id}' — delegated to trigger system");
        return step.Next;
    }

    // ========== Emote ==========

    private async Task<string?> ExecuteEmote(ScriptStep step)
    {
        var npc = _handler.ResolveNpcRef(step.NpcRef ?? "self", _selfNpc);
        if (npc == null) return step.Next;

        // Known keywords map to a glyph. Any other value is shown as written, and a null emote
        // shows "!".
        var emoteText = step.Emote switch
        {
            "!" => "!",
            "?" => "?",
            "heart" => "♥",
            "music" => "♪",
            "angry" => "#",
            "sweat" => "~",
            _ => step.Emote ?? "!",
        };

        // Create floating emote label above NPC head
        var emoteLabel = new Label
        {
            Text = emoteText,
            Position = new Vector2(-4, -24),
            HorizontalAlignment = HorizontalAlignment.Center,
        };
        emoteLabel.AddThemeColorOverride("font_color", new Color(1, 1, 0, 1)); // yellow
        emoteLabel.AddThemeFontSizeOverride("font_size", 12);
        npc.AddChild(emoteLabel);

        // Float up, hold, then fade out
        var tween = npc.CreateTween();
        // The label rises from y = -24 to -28 in 0.15 s, holds 0.6 s, then fades over 0.2 s, about
        // 0.95 s in all. The label is freed only after the tween finishes.
        tween.TweenProperty(emoteLabel, "position:y", -28f, 0.15f)
            .SetTrans(Tween.TransitionType.Back)
            .SetEase(Tween.EaseType.Out);
        tween.TweenInterval(0.6f);
        tween.TweenProperty(emoteLabel, "modulate:a", 0f, 0.2f);
        await _tree.ToSignal(tween, Tween.SignalName.Finished);
        emoteLabel.QueueFree();

        return step.Next;
    }

    // ========== Player Lock ==========

    private string? ExecutePlayerLock(ScriptStep step)
    {
        // Passes the step's Locked value, so the same step type both locks and unlocks input.
        // Nothing happens if there is no player.
        _handler.GetPlayer()?.SetInputLocked(step.Locked);
        return step.Next;
    }

    // ========== Player Face ==========

    private string? ExecutePlayerFace(ScriptStep step)
    {
        var player = _handler.GetPlayer();
        if (player != null && !string.IsNullOrEmpty(step.Direction))
        {
            var dir = DirectionToVector(step.Direction);
            player.SetFacing(dir);
        }
        return step.Next;
    }

    // ========== Player Walk ==========

    private async Task<string?> ExecutePlayerWalk(ScriptStep step)
    {
        var player = _handler.GetPlayer();
        if (player == null || step.Path == null || step.Path.Length == 0)
            return step.Next;

        foreach (var tileStep in step.Path)
        {
            if (tileStep.Length >= 2)
            {
                var dir = new Vector2I(tileStep[0], tileStep[1]);
                player.SetFacing(dir);
                var targetPos = player.Position + new Vector2(dir.X * TileSize, dir.Y * TileSize);
                var targetTile = player.LocalTile + dir;
                // The player stays in its current chunk. Only the local tile advances by the path
                // direction.
                player.ScriptedMoveToTile(targetPos, player.ChunkCoord, targetTile, 0.25f);
                while (player.IsMoving)
                    await _tree.ToSignal(_tree, SceneTree.SignalName.ProcessFrame);
            }
        }

        return step.Next;
    }

    // ========== Camera Pan ==========

    private async Task<string?> ExecuteCameraPan(ScriptStep step)
    {
        var camera = _handler.GetCamera();
        if (camera == null) return step.Next;

        _handler.GetPlayer();

        // The target is the centre of the tile: tile (3, 2) gives (3*16+8, 2*16+8) = (56, 40).
        var targetPos = new Vector2(
            step.TargetTileX * TileSize + TileSize / 2,
            step.TargetTileY * TileSize + TileSize / 2
        );

        // A zero or negative Duration uses 0.5 s.
        float duration = step.Duration > 0 ? step.Duration : 0.5f;

        var tween = camera.CreateTween();
        tween.TweenProperty(camera, "position", targetPos, duration)
             .SetTrans(Tween.TransitionType.Quad)
             .SetEase(Tween.EaseType.InOut);
        await _tree.ToSignal(tween, Tween.SignalName.Finished);

        return step.Next;
    }

    private async Task<string?> ExecuteCameraReset(ScriptStep step)
    {
        // Wait for the duration before continuing
        float duration = step.Duration > 0 ? step.Duration : 0.3f;
        // A zero or negative Duration uses 0.3 s.
        await _tree.ToSignal(_tree.CreateTimer(duration), SceneTreeTimer.SignalName.Timeout);
        return step.Next;
    }

    // ========== Screen Effect ==========

    private async Task<string?> ExecuteScreenEffect(ScriptStep step)
    {
        float dur = step.Duration > 0 ? step.Duration : 0.5f;
        var root = _tree.Root;

        // The overlay starts fully transparent black on canvas layer 100 and covers the viewport
        // size from GameConstants.
        var effectLayer = new CanvasLayer { Layer = 100 };
        var overlay = new ColorRect
        {
            Color = new Color(0, 0, 0, 0),
            Size = new Vector2(GameConstants.ViewportWidth, GameConstants.ViewportHeight),
        };
        effectLayer.AddChild(overlay);
        root.AddChild(effectLayer);

        switch (step.Effect)
        {
            case "fade_black":
            {
                var tween = overlay.CreateTween();
                // With dur = 0.5, the overlay darkens over 0.25 s, holds 0.1 s, and clears over
                // 0.25 s, so the step lasts 0.6 s.
                tween.TweenProperty(overlay, "color", new Color(0, 0, 0, 1), dur / 2);
                tween.TweenInterval(0.1f);
                tween.TweenProperty(overlay, "color", new Color(0, 0, 0, 0), dur / 2);
                await _tree.ToSignal(tween, Tween.SignalName.Finished);
                break;
            }

            case "fade_white":
            {
                overlay.Color = new Color(1, 1, 1, 0);
                var tween = overlay.CreateTween();
                tween.TweenProperty(overlay, "color", new Color(1, 1, 1, 1), dur / 2);
                tween.TweenInterval(0.1f);
                tween.TweenProperty(overlay, "color", new Color(1, 1, 1, 0), dur / 2);
                await _tree.ToSignal(tween, Tween.SignalName.Finished);
                break;
            }

            case "flash":
            {
                // Flash starts nearly opaque white and fades only its alpha to zero over the whole
                // duration.
                overlay.Color = new Color(1, 1, 1, 0.9f);
                var tween = overlay.CreateTween();
                tween.TweenProperty(overlay, "color:a", 0f, dur);
                await _tree.ToSignal(tween, Tween.SignalName.Finished);
                break;
            }

            case "shake":
            {
                var camera = _handler.GetCamera();
                if (camera != null)
                {
                    var origOffset = camera.Offset;
                    float elapsed = 0;
                    float intensity = 3f;
                    // Every frame the camera offset jumps to a random point within ±3 px of the
                    // original, until the accumulated frame delta reaches the duration.
                    while (elapsed < dur)
                    {
                        camera.Offset = origOffset + new Vector2(
                            (float)GD.RandRange(-intensity, intensity),
                            (float)GD.RandRange(-intensity, intensity));
                        await _tree.ToSignal(_tree, SceneTree.SignalName.ProcessFrame);
                        elapsed += (float)_tree.Root.GetProcessDeltaTime();
                    }
                    // Restores the offset captured before shaking, so the camera ends where it
                    // began.
                    camera.Offset = origOffset;
                }
                break;
            }
        }

        // The layer is freed for every effect, including unknown names, which add and remove the
        // transparent overlay without waiting.
        effectLayer.QueueFree();
        return step.Next;
    }

    // ========== Wait ==========

    private async Task<string?> ExecuteWait(ScriptStep step)
    {
        // A zero or negative Seconds value waits 0.5 s.
        float secs = step.Seconds > 0 ? step.Seconds : 0.5f;
        await _tree.ToSignal(_tree.CreateTimer(secs), SceneTreeTimer.SignalName.Timeout);
        return step.Next;
    }

    // ========== Sound ==========

    private string? ExecuteSound(ScriptStep step)
    {
        // A step may play a sound effect, music, both, or neither. Nothing plays when AudioManager
        // has no instance.
        if (!string.IsNullOrEmpty(step.SfxPath))
            AudioManager.Instance?.PlaySfx(step.SfxPath);
        if (!string.IsNullOrEmpty(step.BgmPath))
            AudioManager.Instance?.PlayBgm(step.BgmPath);
        return step.Next;
    }

    // ========== Heal Party ==========

    private string? ExecuteHealParty(ScriptStep step)
    {
        _handler.HealParty();
        return step.Next;
    }

    // ========== Parallel ==========

    private async Task<string?> ExecuteParallel(ScriptStep step)
    {
        if (step.StepIds == null || step.StepIds.Length == 0)
            return step.Next;

        var tasks = new List<Task>();
        // Listed Ids not in the step map are skipped silently. The found steps all start before
        // any of them is awaited.
        foreach (var id in step.StepIds)
        {
            if (_stepMap.TryGetValue(id, out var parallelStep))
                tasks.Add(ExecuteStep(parallelStep));
        }
        // Next Ids returned by the parallel steps are discarded. Only this step's Next continues
        // the chain.
        await Task.WhenAll(tasks);

        return step.Next;
    }

    // ========== Helpers ==========

    private string[] ResolveLines(string[] lines)
    {
        var resolved = new string[lines.Length];
        for (int i = 0; i < lines.Length; i++)
        {
            resolved[i] = ResolveVariables(lines[i]);
        }
        return resolved;
    }

    private string ResolveVariables(string text)
    {
        // Text without '{' is returned unchanged, which skips the regex.
        if (string.IsNullOrEmpty(text) || !text.Contains('{')) return text;

        // Replace {category} and {category:key} with resolved values
        return Regex.Replace(text, @"\{(\w+(?::\w+)?)\}", match =>
        {
            string refStr = match.Groups[1].Value;
            // The handler gets the inside of the braces, such as "category:key". A null result
            // leaves the whole match, braces included, in the text.
            return _handler.ResolveVariable(refStr) ?? match.Value; // Keep original if unresolved
        });
    }

    /// <summary>
    /// Up is (0,-1), as in Godot's screen coordinates. Any other or misspelled name falls back to
    /// down.
    /// </summary>
    private static Vector2I DirectionToVector(string dir) => dir switch
    {
        "up" => Vector2I.Up,
        "down" => Vector2I.Down,
        "left" => Vector2I.Left,
        "right" => Vector2I.Right,
        _ => Vector2I.Down,
    };

    /// <summary>
    /// Returns null when the key is missing or the value is not a JSON string, for example a
    /// number.
    /// </summary>
    private static string? GetParamString(Dictionary<string, JsonElement> p, string key)
    {
        if (p.TryGetValue(key, out var el) && el.ValueKind == JsonValueKind.String)
            return el.GetString();
        return null;
    }

    /// <summary>
    /// Returns def when the key is missing or the value is not a JSON number. GetInt32 throws for
    /// numbers that are fractional or outside the Int32 range.
    /// </summary>
    private static int GetParamInt(Dictionary<string, JsonElement> p, string key, int def)
    {
        if (p.TryGetValue(key, out var el) && el.ValueKind == JsonValueKind.Number)
            return el.GetInt32();
        return def;
    }
}
