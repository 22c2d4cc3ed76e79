/*
 * Shows the pause menu as a panel on the right side of the screen, rebuilt each time the screen is
 * pushed. OnPushed copies the item template, writes the player's name into the fifth slot and then
 * creates one label per item plus a cursor. Up and down move a wrapping selection index that
 * positions the cursor. Confirm passes that index to SelectItem, which pushes the matching
 * sub-screen; cancel, menu or the EXIT entry pop this screen.
 */
using System.Linq;
using Godot;
using TorvaNo.Data;
using TorvaNo.Overworld;

namespace TorvaNo.UI;

/// <summary>
/// Start menu screen. Slides in from the right.
/// </summary>
public partial class StartMenuScreen : UIScreen
{
    private string[] _menuItems;

    /// <summary>
    /// SelectItem dispatches on position alone, so the order here must match its case numbers; slot
    /// 4 stays blank until OnPushed fills it.
    /// </summary>
    private static readonly string[] MenuTemplate = new[]
    {
        "POKéDEX", "POKéMON", "BAG", "JOURNAL",
        "", // Player Name filled at runtime
        "SAVE", "OPTION", "EXIT"
    };
    private Panel _panel;
    private Label[] _labels;
    private MenuCursor _cursor;
    private int _selectedIndex;
    private const float PanelW = 100f;
    private const float ItemStartY = 8f;

    public override void OnPushed()
    {
        // The copy keeps the player name out of the shared static template, so each push starts
        // from the blank slot.
        _menuItems = (string[])MenuTemplate.Clone();
        // Falls back to "GOLD" when there is no player or the player has no name.
        _menuItems[4] = OverworldScene.Player?.PlayerName ?? "GOLD";
        BuildUI();
    }

    public override void TransitionIn()
    {
        // Slide in from the right
        Position = new Vector2(UITheme.ViewportW, 0);
        var tween = CreateTween();
        // Slides x from the viewport width back to 0 over 0.12 seconds.
        tween.TweenProperty(this, "position:x", 0.0f, 0.12)
             .SetTrans(Tween.TransitionType.Quad)
             .SetEase(Tween.EaseType.Out);
    }

    public override void TransitionOut()
    {
        var tween = CreateTween();
        // Slides the menu out to x = 480 over 0.1 seconds.
        tween.TweenProperty(this, "position:x", 480.0f, 0.1)
             .SetTrans(Tween.TransitionType.Quad)
             .SetEase(Tween.EaseType.In);
    }

    public override void HandleInput(InputEvent @event)
    {
        if (@event.IsActionPressed("move_up"))
        {
            // Adding Length before the modulo keeps the index non-negative: with 8 items, moving
            // up from 0 gives (0 - 1 + 8) % 8 = 7, which wraps to EXIT.
            _selectedIndex = (_selectedIndex - 1 + _menuItems.Length) % _menuItems.Length;
            UpdateCursor();
            return;
        }
        if (@event.IsActionPressed("move_down"))
        {
            // Moving down from the last item wraps to the top: (7 + 1) % 8 = 0.
            _selectedIndex = (_selectedIndex + 1) % _menuItems.Length;
            UpdateCursor();
            return;
        }
        if (@event.IsActionPressed("interact"))
        {
            SelectItem(_selectedIndex);
            return;
        }
        if (@event.IsActionPressed("cancel") || @event.IsActionPressed("menu"))
        {
            UIManager.Instance.PopScreen();
        }
    }

    private void BuildUI()
    {
        // Height is 18 pixels per row plus 16 pixels of padding; 8 items give 8 * 18 + 16 = 160.
        float panelH = _menuItems.Length * 18 + 16;
        float panelX = 376f; // Right side of screen
        float panelY = 4f;

        _panel = new Panel();
        _panel.Position = new Vector2(panelX, panelY);
        _panel.Size = new Vector2(PanelW, panelH);
        _panel.AddThemeStyleboxOverride("panel", UITheme.CreateMenuStyle());
        _panel.ClipContents = true;
        AddChild(_panel);

        // Premium: inner highlight strip along top of menu box
        UITheme.AddInnerHighlight(_panel, 4f);

        // Premium: subtle gradient overlay for depth
        UITheme.AddGradientOverlay(_panel, 0.02f);

        _labels = new Label[_menuItems.Length];
        for (int i = 0; i < _menuItems.Length; i++)
        {
            _labels[i] = UITheme.CreateLabel(_menuItems[i], 10);
            // Rows are spaced 18 pixels apart from y = 8, matching the height formula; row 7 sits
            // at 8 + 126 = 134.
            _labels[i].Position = new Vector2(18, ItemStartY + i * 18);
            _panel.AddChild(_labels[i]);
        }

        _cursor = new MenuCursor();
        _panel.AddChild(_cursor);
        UpdateCursor();
    }

    private void UpdateCursor()
    {
        // The cursor sits at x 6, left of the labels at x 18, and 2 pixels below its row's top.
        // The null check makes this a no-op before BuildUI has created the cursor.
        _cursor?.MoveTo(new Vector2(6, ItemStartY + _selectedIndex * 18 + 2));
    }

    private void SelectItem(int index)
    {
        switch (index)
        {
            case 0: // POKéDEX
                UIManager.Instance.PushScreen(new PokedexScreen());
                break;
            case 1: // POKéMON
                var party = new PartyScreen();
                // The handler is attached before the party screen is pushed, so it is in place
                // whenever that screen raises the event.
                party.FlyRequested += () =>
                {
                    // Close start menu, then open fly map
                    UIManager.Instance.PopScreen();
                    OverworldScene.OpenFlyMap();
                };
                UIManager.Instance.PushScreen(party);
                break;
            case 2: // BAG
                UIManager.Instance.PushScreen(new BagScreen());
                break;
            case 3: // JOURNAL
                UIManager.Instance.PushScreen(new QuestJournalScreen());
                break;
            case 4: // PLAYER (Trainer Card)
                UIManager.Instance.PushScreen(new TrainerCardScreen());
                break;
            case 5: // SAVE
                UIManager.Instance.PushScreen(new SaveScreen());
                break;
            case 6: // OPTION
                UIManager.Instance.PushScreen(new OptionsScreen());
                break;
            case 7: // EXIT
                // EXIT closes the menu the same way cancel does.
                UIManager.Instance.PopScreen();
                break;
        }
    }
}
