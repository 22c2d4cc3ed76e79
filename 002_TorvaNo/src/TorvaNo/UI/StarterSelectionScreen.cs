/*
 * Builds a full-screen starter picker of three cards, each with a front sprite, name and type, and
 * lets the player move a highlight and confirm. OnPushed lays out the title, cards and footer,
 * then calls UpdateSelection so the starting card is highlighted. HandleInput wraps the selected
 * index and repaints border colors and card brightness, while interact hands off to
 * ConfirmSelection. That method hides this screen, pushes a yes/no DialogBox and waits frame by
 * frame until the dialog leaves the tree. Yes sets ChosenDex and Confirmed and pops this screen,
 * No shows it again, and ChosenDex stays -1 unless a choice is confirmed.
 */
using Godot;
using TorvaNo.Data;

namespace TorvaNo.UI;

/// <summary>
/// Starter Daldedor selection screen with sprites, type colors, and game-synced styling.
/// </summary>
[ScriptPath("res://scripts/ui/screens/StarterSelectionScreen.cs")]
public partial class StarterSelectionScreen : UIScreen
{
    /// <summary>
    /// Blocks HandleInput while the confirmation dialog is open, so further presses cannot move the
    /// hidden highlight or start a second dialog.
    /// </summary>
    private bool _awaitingConfirm;

    public int ChosenDex { get; private set; } = -1;
    /// <summary>
    /// Starts at 1, the middle entry of Starters, so the middle card is highlighted first.
    /// </summary>
    private int _selectedIndex = 1;
    public bool Confirmed { get; private set; }

    /// <summary>
    /// Entry order sets the left-to-right card order and the meaning of _selectedIndex; dex is
    /// passed to the sprite cache and becomes ChosenDex on confirmation.
    /// </summary>
    private static readonly (int dex, string name, DaldedorType type)[] Starters = {
        (1, "Bulbasaur", DaldedorType.Grass),
        (4, "Charmander", DaldedorType.Fire),
        (7, "Squirtle", DaldedorType.Water),
    };

    private Panel[] _cards;
    private TextureRect[] _sprites;
    private Label[] _nameLabels;
    private Label[] _typeLabels;
    private Panel[] _cardBorders;
    private Label _titleLabel,   _instructionLabel;

    /// <summary>
    /// Pixel sizes for each card, the gap between cards, and the square area the sprite is fitted
    /// into.
    /// </summary>
    private const float CardW = 120, CardH = 140, CardSpacing = 16, SpriteSize = 80;

    public override UILayer Layer => UILayer.Transition;
    public override bool PausesGame => true;

    public override void OnPushed()
    {
        MouseFilter = MouseFilterEnum.Ignore;
        ApplyScreenBackground(new Color(UITheme.ScreenBg, 0.95f));

        // Title
        _titleLabel = UITheme.CreateLabel("Choose your Daldedor!", 12);
        _titleLabel.HorizontalAlignment = HorizontalAlignment.Center;
        _titleLabel.Position = new Vector2(0, CardSpacing);
        _titleLabel.Size = new Vector2(UITheme.ViewportW, 24);
        _titleLabel.AddThemeColorOverride("font_color", Colors.White);
        AddChild(_titleLabel);

        // With three cards the row is 3 × 120 + 2 × 16 = 392 pixels wide, and startX splits the
        // remaining viewport width equally on both sides to center it.
        float totalW = Starters.Length * CardW + (Starters.Length - 1) * CardSpacing;
        float startX = (UITheme.ViewportW - totalW) / 2;
        float cardY = 52;

        _cards = new Panel[Starters.Length];
        _sprites = new TextureRect[Starters.Length];
        _nameLabels = new Label[Starters.Length];
        _typeLabels = new Label[Starters.Length];
        _cardBorders = new Panel[Starters.Length];

        for (int i = 0; i < Starters.Length; i++)
        {
            // Each card steps 136 pixels right, so the third card starts at startX + 272.
            float cx = startX + i * (CardW + CardSpacing);
            BuildCard(i, cx, cardY);
        }

        // Instructions
        _instructionLabel = CreateFooterHints("←→ Choose   Z Select");

        UpdateSelection();
    }

    private void BuildCard(int index, float x, float y)
    {
        var (dex, name, type) = Starters[index];

        // Selection border glow
        var borderPanel = new Panel();
        // The border panel extends 3 pixels past the card on every side and is added before it, so
        // the card draws over it and only the outline rim stays visible.
        borderPanel.Position = new Vector2(x - 3, y - 3);
        borderPanel.Size = new Vector2(CardW + 6, CardH + 6);
        // Each card gets its own StyleBoxFlat because UpdateSelection fetches this box back and
        // changes its BorderColor; one shared box would recolor every border at once.
        var borderStyle = new StyleBoxFlat();
        borderStyle.BgColor = UITheme.Transparent;
        borderStyle.SetBorderWidthAll(2);
        borderStyle.BorderColor = UITheme.PanelBorder;
        borderStyle.SetCornerRadiusAll(6);
        borderPanel.AddThemeStyleboxOverride("panel", borderStyle);
        AddChild(borderPanel);
        _cardBorders[index] = borderPanel;

        // Card panel
        var card = new Panel();
        card.Position = new Vector2(x, y);
        card.Size = new Vector2(CardW, CardH);
        var cardStyle = new StyleBoxFlat();
        cardStyle.BgColor = new Color(UITheme.PanelBg, 0.9f);
        cardStyle.SetCornerRadiusAll(5);
        cardStyle.SetBorderWidthAll(1);
        cardStyle.BorderColor = UITheme.PanelBorder;
        cardStyle.ShadowColor = UITheme.ShadowDrop;
        cardStyle.ShadowSize = 3;
        cardStyle.ShadowOffset = new Vector2(1, 2);
        cardStyle.ExpandMarginBottom = 5;
        cardStyle.ExpandMarginRight = 4;
        card.AddThemeStyleboxOverride("panel", cardStyle);
        AddChild(card);
        _cards[index] = card;

        // Inner glow ring
        UITheme.AddInnerHighlight(card, 3f);

        // Type-colored gradient header
        UITheme.AddTypeGradientHeader(card, type, 6f);
        UITheme.AddGradientOverlay(card, 0.02f);

        // Type-colored top border
        UITheme.AddAccentStripe(card, TypeColors.Get(type), 3f);

        // Daldedor sprite
        var sprite = new TextureRect();
        // If the cache instance is missing or returns no texture, the TextureRect is left empty
        // and the card shows no image.
        var tex = Systems.BattleSpriteCache.Instance?.GetFrontSprite(dex);
        if (tex != null) { sprite.Texture = tex; sprite.StretchMode = TextureRect.StretchModeEnum.KeepAspectCentered; }
        sprite.Position = new Vector2(20, 8);
        sprite.Size = new Vector2(SpriteSize, SpriteSize);
        // Nearest filtering keeps the sprite's pixels sharp when it is scaled into the 80-pixel
        // box.
        sprite.TextureFilter = CanvasItem.TextureFilterEnum.Nearest;
        card.AddChild(sprite);
        _sprites[index] = sprite;

        // Name
        var nameLabel = UITheme.CreateLabel(name, 10);
        nameLabel.HorizontalAlignment = HorizontalAlignment.Center;
        nameLabel.Position = new Vector2(0, CardH - 48);
        nameLabel.Size = new Vector2(CardW, 16);
        nameLabel.AddThemeColorOverride("font_color", Colors.White);
        card.AddChild(nameLabel);
        _nameLabels[index] = nameLabel;

        // Type
        var typeLabel = UITheme.CreateLabel(type.ToString(), 8);
        typeLabel.HorizontalAlignment = HorizontalAlignment.Center;
        typeLabel.Position = new Vector2(0, CardH - 32);
        typeLabel.Size = new Vector2(CardW, 14);
        typeLabel.AddThemeColorOverride("font_color", TypeColors.Get(type));
        card.AddChild(typeLabel);
        _typeLabels[index] = typeLabel;
    }

    private void UpdateSelection()
    {
        for (int i = 0; i < Starters.Length; i++)
        {
            bool selected = i == _selectedIndex;

            // Border color
            var borderStyle = (StyleBoxFlat)_cardBorders[i].GetThemeStylebox("panel");
            borderStyle.BorderColor = selected ? UITheme.AccentGold : UITheme.PanelBorder;

            // Card brightness
            _cards[i].Modulate = selected ? Colors.White : new Color(0.6f, 0.6f, 0.6f);
        }
    }

    public override void TransitionIn() { }
    public override void TransitionOut() { Visible = false; }

    public override void HandleInput(InputEvent @event)
    {
        if (_awaitingConfirm) return;

        if (@event.IsActionPressed("move_left"))
        {
            // Adding Length before the modulo keeps the index non-negative: from 0, (0 - 1 + 3) %
            // 3 = 2, wrapping to the rightmost card.
            _selectedIndex = (_selectedIndex - 1 + Starters.Length) % Starters.Length;
            UpdateSelection();
        }
        else if (@event.IsActionPressed("move_right"))
        {
            _selectedIndex = (_selectedIndex + 1) % Starters.Length;
            UpdateSelection();
        }
        else if (@event.IsActionPressed("interact"))
        {
            ConfirmSelection();
        }
        else if (@event.IsActionPressed("cancel"))
        {
            // Cancelling leaves Confirmed false and ChosenDex at -1.
            UIManager.Instance.PopScreen();
        }
    }

    private async void ConfirmSelection()
    {
        _awaitingConfirm = true;
        var (dex, name, _) = Starters[_selectedIndex];
        // Hide the idle screen so we don't see dual menus
        Visible = false;
        var confirmDlg = new DialogBox(new[] { $"You chose {name}! Is that OK?" },
            new[] { "Yes", "No" });
        UIManager.Instance.PushScreen(confirmDlg);
        // Waits one process frame per pass until the dialog is freed or removed from the tree;
        // IsInstanceValid is tested first so IsInsideTree is not called on a freed object.
        while (GodotObject.IsInstanceValid(confirmDlg) && confirmDlg.IsInsideTree())
            await ToSignal(GetTree(), SceneTree.SignalName.ProcessFrame);
        // A choice of 0 means the first option, "Yes"; any other result is treated as a refusal.
        int choice = confirmDlg.ChoiceResult;
        if (choice == 0)
        {
            ChosenDex = dex;
            Confirmed = true;
            // Don't re-show — we're about to pop this screen
            UIManager.Instance.PopScreen();
        }
        else
        {
            // Re-show so the player can pick again
            Visible = true;
            // Clearing the flag lets HandleInput accept navigation and confirmation again.
            _awaitingConfirm = false;
        }
    }
}
