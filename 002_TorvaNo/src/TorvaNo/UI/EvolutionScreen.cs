/*
 * Plays an evolution sequence for one creature, changes its species in the data model, then
 * teaches moves the new species gets at the creature's current level. OnPushed builds a sprite, a
 * full-screen white overlay and a message panel, then starts RunAnimation, an async chain of
 * tweens and timers. HandleInput only sets a cancel flag, which is read between flashes; on cancel
 * Evolve is never called and Evolved stays false. After each await the chain checks IsValid and
 * stops once the screen is freed or out of the tree.
 */
using Godot;
using TorvaNo.Data;
using TorvaNo.Systems;

namespace TorvaNo.UI;

/// <summary>
/// Full evolution animation screen. Flashes and pulses the sprite,
/// applies evolution, then shows a message.
/// </summary>
public partial class EvolutionScreen : UIScreen
{
    private readonly DaldedorInstance _daldedor;
    private readonly int _targetDex;
    private readonly string _targetName;
    private readonly string _originalName;

    private TextureRect _sprite;
    private ColorRect _flashRect;
    private Label _messageLabel;
    private bool _cancelled;

    public override UILayer Layer => UILayer.Transition;

    /// <summary>Whether the evolution completed (not cancelled).</summary>
    public bool Evolved { get; private set; }

    /// <summary>
    /// Starts true, so a cancel pressed during the opening message is kept and ends the flash loop
    /// at its first check.
    /// </summary>
    private bool _animating = true;
    private bool IsValid => GodotObject.IsInstanceValid(this) && IsInsideTree();

    public EvolutionScreen(DaldedorInstance daldedor, int targetDex)
    {
        _daldedor = daldedor;
        _targetDex = targetDex;
        // Captured before Evolve runs, so the later "evolved into" message still shows the old
        // name.
        _originalName = daldedor.DisplayName;

        var species = DataManager.Instance.GetSpecies(targetDex);
        // A missing species still lets the screen run, with "???" in the final message.
        _targetName = species?.Name ?? "???";
    }

    public override void OnPushed()
    {
        BuildUI();
        // RunAnimation is async void, so OnPushed returns at its first await while the sequence
        // goes on driven by timers and tween signals.
        RunAnimation();
    }

    public override void TransitionIn()
    {
        // Starts fully transparent, then fades in over 0.3 s.
        Modulate = new Color(1, 1, 1, 0);
        var tween = CreateTween();
        tween.TweenProperty(this, "modulate:a", 1.0f, 0.3f);
    }

    public override void TransitionOut()
    {
        var tween = CreateTween();
        tween.TweenProperty(this, "modulate:a", 0.0f, 0.2f);
    }

    public override void HandleInput(InputEvent @event)
    {
        if (_animating && @event.IsActionPressed("cancel"))
        {
            _cancelled = true;
        }
    }

    private void BuildUI()
    {
        ApplyScreenBackground();

        // Daldedor sprite, 96x96 at (192, 71)
        _sprite = new TextureRect
        {
            Position = new Vector2(192, 71),
            Size = new Vector2(96, 96),
            ExpandMode = TextureRect.ExpandModeEnum.IgnoreSize,
            StretchMode = TextureRect.StretchModeEnum.KeepAspectCentered,
        };
        _sprite.TextureFilter = CanvasItem.TextureFilterEnum.Linear;
        AddChild(_sprite);

        var cache = BattleSpriteCache.Instance;
        // With no cache or no texture the sprite stays empty, but the animation still runs.
        var tex = cache?.GetFrontSprite(_daldedor.SpeciesDexNumber);
        if (tex != null)
            _sprite.Texture = tex;

        // Flash overlay
        _flashRect = new ColorRect
        {
            Color = new Color(1, 1, 1, 0),
            Position = Vector2.Zero,
            Size = new Vector2(UITheme.ViewportW, UITheme.ViewportH),
        };
        // Added after the sprite, so it draws on top and can hide the sprite swap.
        AddChild(_flashRect);

        // Message at bottom with panel
        var msgPanel = new Panel();
        msgPanel.Position = new Vector2(110, 224);
        msgPanel.Size = new Vector2(260, 36);
        {
            var sb = new StyleBoxFlat();
            // Same colour as the theme panel, but at 0.85 alpha.
            sb.BgColor = new Color(UITheme.PanelBg.R, UITheme.PanelBg.G, UITheme.PanelBg.B, 0.85f);
            sb.SetCornerRadiusAll(5);
            sb.SetBorderWidthAll(1);
            sb.BorderColor = UITheme.PanelBorder;
            sb.ShadowColor = UITheme.ShadowSoft;
            sb.ShadowSize = 2;
            sb.ShadowOffset = new Vector2(0, 1);
            sb.ExpandMarginBottom = 3.0f;
            msgPanel.AddThemeStyleboxOverride("panel", sb);
        }
        AddChild(msgPanel);
        UITheme.AddInnerHighlight(msgPanel, 3.0f);

        _messageLabel = UITheme.CreateLabel("", 10);
        _messageLabel.Position = new Vector2(10, 6);
        _messageLabel.Size = new Vector2(240, 24);
        _messageLabel.HorizontalAlignment = HorizontalAlignment.Center;
        _messageLabel.AddThemeColorOverride("font_color", Colors.White);
        msgPanel.AddChild(_messageLabel);
    }

    private async void RunAnimation()
    {
        if (!IsValid) return;

        _messageLabel.Text = $"What? {_originalName} is evolving!";
        await Delay(1.5f);
        if (!IsValid) return;

        _animating = true;

        // Flash sequence
        for (int i = 0; i < 6; i++)
        {
            if (_cancelled) break;
            if (!IsValid) return;

            // Flash on
            float alpha = 0.3f + i * 0.12f;
            float duration = 0.4f - i * 0.04f;

            var flashIn = CreateTween();
            flashIn.TweenProperty(_flashRect, "color:a", alpha, duration * 0.5f);
            await ToSignal(flashIn, Tween.SignalName.Finished);
            if (!IsValid) return;

            // Pulse sprite scale
            var flashOut = CreateTween();
            // The two tweeners in one Tween run one after the other, so the sprite grows to 1.1
            // and then shrinks back.
            flashOut.TweenProperty(_sprite, "scale", new Vector2(1.1f, 1.1f), duration * 0.3f);
            flashOut.TweenProperty(_sprite, "scale", Vector2.One, duration * 0.3f);
            await ToSignal(flashOut, Tween.SignalName.Finished);
            if (!IsValid) return;

            var flashFade = CreateTween();
            flashFade.TweenProperty(_flashRect, "color:a", 0.0f, duration * 0.5f);
            await ToSignal(flashFade, Tween.SignalName.Finished);
            if (!IsValid) return;
        }

        // A cancel pressed during the sixth pass is still seen here, after the loop ends.
        if (_cancelled)
        {
            _animating = false;
            // Resets the overlay and scale so the stop message shows on a plain sprite.
            _flashRect.Color = new Color(1, 1, 1, 0);
            _sprite.Scale = Vector2.One;
            _messageLabel.Text = $"{_originalName} stopped evolving!";
            Evolved = false;
            await Delay(1.5f);
            if (!IsValid) return;
            UIManager.Instance.PopScreen();
            return;
        }

        // From here on cancel input is ignored, so the change can no longer be stopped.
        _animating = false;

        // Final flash — bright white then switch sprite
        var finalFlash = CreateTween();
        finalFlash.TweenProperty(_flashRect, "color:a", 1.0f, 0.3f);
        await ToSignal(finalFlash, Tween.SignalName.Finished);
        if (!IsValid) return;

        // Apply evolution on the data model
        EvolutionChecker.Evolve(_daldedor, _targetDex);
        Evolved = true;

        // Update sprite
        var cache = BattleSpriteCache.Instance;
        var tex = cache?.GetFrontSprite(_targetDex);
        if (tex != null)
            _sprite.Texture = tex;

        await Delay(0.5f);
        if (!IsValid) return;

        // Fade flash out
        var flashDone = CreateTween();
        flashDone.TweenProperty(_flashRect, "color:a", 0.0f, 0.6f);
        await ToSignal(flashDone, Tween.SignalName.Finished);
        if (!IsValid) return;

        _messageLabel.Text = $"{_originalName} evolved into {_targetName}!";
        await Delay(2.0f);
        if (!IsValid) return;

        // Runs only on the completed path, after the success message.
        await CheckNewMoves();

        if (!IsValid) return;

        UIManager.Instance.PopScreen();
    }

    /// <summary>
    /// After evolution, check if the evolved form learns new moves at its level.
    /// If slots are open, learn automatically. If full, prompt via MoveLearnScreen.
    /// </summary>
    private async System.Threading.Tasks.Task CheckNewMoves()
    {
        var evolvedSpecies = DataManager.Instance.GetSpecies(_targetDex);
        if (evolvedSpecies == null) return;

        // Looks up moves by the new species' name and the creature's level, which Evolve leaves
        // unchanged here. A null list skips learning.
        var newMoves = DataManager.Instance.GetLevelUpMoves(evolvedSpecies.Name, _daldedor.Level);
        if (newMoves == null) return;

        foreach (var moveName in newMoves)
        {
            if (!IsValid) return;

            bool alreadyKnows = false;
            foreach (var slot in _daldedor.Moves)
            {
                // Names are compared ignoring case, and empty (null) slots are skipped, so a known
                // move is never offered twice.
                if (slot != null && string.Equals(slot.MoveName, moveName, System.StringComparison.OrdinalIgnoreCase))
                {
                    alreadyKnows = true;
                    break;
                }
            }

            if (alreadyKnows) continue;

            var moveData = DataManager.Instance.GetMove(moveName);
            if (moveData == null) continue;

            int emptySlot = -1;
            // Takes the first null slot among indices 0–3. A value of -1 means all four are filled
            // and the player must choose.
            for (int i = 0; i < 4; i++)
            {
                if (_daldedor.Moves[i] == null) { emptySlot = i; break; }
            }

            if (emptySlot >= 0)
            {
                _daldedor.Moves[emptySlot] = DaldedorFactory.CreateMoveSlot(moveData);
                _messageLabel.Text = $"{_daldedor.DisplayName} learned {moveData.Name}!";
                // There is no validity check after this delay. The check at the top of the next
                // iteration covers it.
                await Delay(1.5f);
            }
            else
            {
                _messageLabel.Text = $"{_daldedor.DisplayName} wants to learn {moveData.Name}!";
                await Delay(1.0f);
                if (!IsValid) return;

                _messageLabel.Text = $"But {_daldedor.DisplayName} already knows 4 moves.";
                await Delay(1.0f);
                if (!IsValid) return;

                var learnScreen = new MoveLearnScreen(_daldedor, moveData);
                // MoveLearnScreen edits _daldedor itself. This screen only waits for it to close.
                UIManager.Instance.PushScreen(learnScreen);

                // Polls once per frame until the pushed screen is freed or removed from the tree,
                // so moves are learned one at a time.
                while (GodotObject.IsInstanceValid(learnScreen) && learnScreen.IsInsideTree())
                {
                    if (!IsValid) return;
                    // Waits one frame before checking again.
                    await ToSignal(GetTree(), SceneTree.SignalName.ProcessFrame);
                }
            }
        }
    }

    private async System.Threading.Tasks.Task Delay(float seconds)
    {
        // This guard keeps GetTree from being called once the screen has left the tree.
        if (!IsValid) return;
        // Uses a SceneTreeTimer instead of a Timer node, so no child node has to be added or
        // freed.
        await ToSignal(GetTree().CreateTimer(seconds), SceneTreeTimer.SignalName.Timeout);
    }
}
