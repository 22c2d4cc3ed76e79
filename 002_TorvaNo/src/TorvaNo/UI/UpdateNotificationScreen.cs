/*
 * Shows a dimmed panel that compares the build number passed to the constructor with the running
 * build, then waits for input. Interact quits the game, and cancel pops the screen so play
 * continues.
 */
using Godot;

namespace TorvaNo.UI;

/// <summary>
/// Overlay notification screen shown when a new build is available.
/// Z = close game to update. X = play anyway.
/// </summary>
public partial class UpdateNotificationScreen : UIScreen
{
    private readonly int _latestBuild;

    public UpdateNotificationScreen(int latestBuild) => _latestBuild = latestBuild;

    public override void OnPushed()
    {
        // The name lets the lookup at the end of OnPushed find this background and darken it to
        // 70% black.
        ApplyScreenBackground().Name = "ScreenBg";

        var panel = new Panel();
        var style = UITheme.CreateDialogStyle();
        panel.AddThemeStyleboxOverride("panel", style);
        panel.Size = new Vector2(300, 120);
        panel.Position = new Vector2(90, 75);
        AddChild(panel);

        var title = UITheme.CreateLabel("UPDATE AVAILABLE", 10);
        title.Position = new Vector2(16, 12);
        title.AddThemeColorOverride("font_color", UITheme.AccentGold);
        panel.AddChild(title);

        var msg = UITheme.CreateLabel($"Build #{_latestBuild} is available.\n" +
                                      $"Current: Build #{Data.GameConstants.AppVersion.BuildNumber}", 10);
        msg.Position = new Vector2(16, 36);
        msg.AutowrapMode = TextServer.AutowrapMode.Word;
        msg.Size = new Vector2(268, 40);
        panel.AddChild(msg);

        var hint = UITheme.CreateSecondaryLabel("Z: Close game & update   X: Play anyway", 8);
        hint.Position = new Vector2(16, 90);
        panel.AddChild(hint);

        // Full dim overlay
        var overlay = GetNode<ColorRect>("ScreenBg");
        if (overlay != null) overlay.Color = new Color(0, 0, 0, 0.7f);
    }

    public override void HandleInput(InputEvent @event)
    {
        if (@event.IsActionPressed("interact"))
        {
            GD.Print("UpdateNotification: User chose to update — quitting");
            // Sends the close-request notification through the tree before quitting, so nodes that
            // react to a window close get to run that handling.
            GetTree().Root.PropagateNotification((int)NotificationWMCloseRequest);
            GetTree().Quit();
        }
        else if (@event.IsActionPressed("cancel"))
        {
            GD.Print("UpdateNotification: User chose to play anyway");
            UIManager.Instance.PopScreen();
        }
    }
}
