/*
 * Builds a trainer card once, when the screen is pushed: a centered, clipped panel holding the
 * player's name, badge total, ID, money, dex counts and play time, then one row of eight badge
 * slots per region. A running vertical offset places each row. Every value has a default when
 * there is no player, so the card still draws. Fade-in and fade-out tween the screen's alpha, and
 * either the cancel or interact action pops the screen from the UI manager.
 */
using TorvaNo.Data;
using TorvaNo.Overworld;
using Godot;

namespace TorvaNo.UI;

/// <summary>
/// Trainer Card screen — shows trainer info and badge progress by region.
/// </summary>
public partial class TrainerCardScreen : UIScreen
{
    /// <summary>
    /// Indexed in step with RegionBadgeColors and with the region numbers GetRegionBadges maps. The
    /// grid loop runs once per name here, so these four entries set how many rows appear.
    /// </summary>
    private static readonly string[] RegionNames = { "KANTO", "JOHTO", "HOENN", "SINNOH" };
    private static readonly Color[] RegionBadgeColors = {
        new(0.7f, 0.15f, 0.15f, 1f),
        new(0.85f, 0.7f, 0.15f, 1f),
        new(0.15f, 0.55f, 0.85f, 1f),
        new(0.6f, 0.3f, 0.75f, 1f),
    };

    public override void OnPushed()
    {
        BuildUI();
    }

    public override void TransitionIn()
    {
        // Alpha is zeroed first so the tween fades from fully transparent to opaque over 0.10
        // seconds.
        Modulate = new Color(1, 1, 1, 0);
        CreateTween().TweenProperty(this, "modulate:a", 1.0f, 0.10f);
    }

    public override void TransitionOut()
    {
        CreateTween().TweenProperty(this, "modulate:a", 0.0f, 0.08f);
    }

    public override void HandleInput(InputEvent @event)
    {
        if (@event.IsActionPressed("cancel") || @event.IsActionPressed("interact"))
            UIManager.Instance.PopScreen();
    }

    private void BuildUI()
    {
        // May be null; each read below uses a null-conditional with a default, such as the name
        // "GOLD" and zero counts.
        var player = OverworldScene.Player;

        ApplyScreenBackground(UITheme.Overlay);

        float w = 310;
        float h = 250;
        float x = (UITheme.ViewportW - w) / 2f;
        float y = (UITheme.ViewportH - h) / 2f;

        var panel = new Panel();
        panel.Position = new Vector2(x, y);
        panel.Size = new Vector2(w, h);
        panel.AddThemeStyleboxOverride("panel", UITheme.CreatePanelStyle());
        panel.ClipContents = true;
        AddChild(panel);
        UITheme.AddInnerHighlight(panel);
        UITheme.AddGradientOverlay(panel, 0.03f);

        // Running y offset inside the panel: header rows sit at 8, 24 and 40, the first divider at
        // 60, region rows at 65, 85, 105 and 125, and the closing divider at 145, within the
        // 250-pixel panel.
        float py = 8;

        // Trainer name + badge count
        var nameLabel = new GoldLabel(player?.PlayerName ?? "GOLD", 12);
        nameLabel.Position = new Vector2(12, py);
        panel.AddChild(nameLabel);

        int totalBadges = player?.TotalBadgeCount ?? 0;
        // Shown over 32, which equals four regions of eight slots.
        var badgeCountLabel = new GoldLabel($"{totalBadges}/32 Badges", 8);
        badgeCountLabel.Position = new Vector2(w - 100, py + 2);
        badgeCountLabel.Size = new Vector2(68, 14);
        badgeCountLabel.HorizontalAlignment = HorizontalAlignment.Right;
        panel.AddChild(badgeCountLabel);

        py += 16;
        // Trainer ID
        var idLabel = UITheme.CreateLabel($"ID No. {player?.TrainerId ?? 0:D5}", 8);
        idLabel.Position = new Vector2(12, py);
        panel.AddChild(idLabel);

        // Money (gold accent)
        var moneyLabel = new GoldLabel($"${player?.Money ?? 0:N0}", 8);
        moneyLabel.Position = new Vector2(w - 110, py);
        moneyLabel.Size = new Vector2(98, 14);
        moneyLabel.HorizontalAlignment = HorizontalAlignment.Right;
        panel.AddChild(moneyLabel);

        py += 16;
        // Pokédex
        var dexLabel = UITheme.CreateLabel($"DEX {player?.DaldedorCaught ?? 0}/{player?.DaldedorSeen ?? 0}", 8);
        dexLabel.Position = new Vector2(12, py);
        panel.AddChild(dexLabel);

        // Play time
        var playTime = player?.PlayTime ?? System.TimeSpan.Zero;
        // Hours come from truncating TotalHours, so they keep counting past a day: 26 h 5 min
        // shows as 26:05, and 90 minutes as 1:30.
        var timeLabel = UITheme.CreateLabel($"TOTAL PLAYTIME {(int)playTime.TotalHours}:{playTime.Minutes:D2}", 8);
        timeLabel.Position = new Vector2(w - 260, py);
        timeLabel.Size = new Vector2(98, 14);
        timeLabel.HorizontalAlignment = HorizontalAlignment.Right;
        panel.AddChild(timeLabel);

        py += 20;
        // Divider
        var divider = new ColorRect
        {
            Color = UITheme.PanelBorder,
            Position = new Vector2(8, py),
            Size = new Vector2(w - 16, 1),
        };
        panel.AddChild(divider);
        py += 5;

        // Badge grid by region
        for (int r = 0; r < RegionNames.Length; r++)
        {
            var regionBadges = GetRegionBadges(player, r);
            var beColor = RegionBadgeColors[r];

            var regionLabel = UITheme.CreateLabel(RegionNames[r], 8);
            regionLabel.Position = new Vector2(12, py);
            regionLabel.AddThemeColorOverride("font_color", beColor);
            panel.AddChild(regionLabel);

            // Count
            int count = 0;
            // Counts every true entry whatever the array's length; a null array leaves the count
            // at zero.
            if (regionBadges != null)
                foreach (var b in regionBadges)
                    if (b) count++;

            var countLabel = UITheme.CreateLabel($"{count}/8", 8);
            countLabel.Position = new Vector2(50, py);
            // Green only when exactly eight are earned.
            countLabel.AddThemeColorOverride("font_color", count == 8 ? UITheme.HpGreen : UITheme.TextSecondary);
            panel.AddChild(countLabel);

            // Badge slots
            float bx = 80;
            for (int i = 0; i < 8; i++)
            {
                // A null or shorter array counts as unearned for the missing slots.
                bool earned = regionBadges != null && i < regionBadges.Length && regionBadges[i];

                // Slots are 16 pixels wide at a 20-pixel stride, so slot 0 sits at x 80 and slot 7
                // at 220. Unearned slots reuse the region color at 0.15 alpha.
                var ball = new ColorRect
                {
                    Position = new Vector2(bx + i * 20, py - 1),
                    Size = new Vector2(16, 16),
                    Color = earned ? beColor : new Color(beColor.R, beColor.G, beColor.B, 0.15f),
                };
                panel.AddChild(ball);

                // Badge number
                var badgeNum = UITheme.CreateLabel($"{i + 1}", 7);
                badgeNum.Position = new Vector2(5, 2);
                badgeNum.AddThemeColorOverride("font_color", earned ? Colors.White : new Color(UITheme.TextDisabled, 0.5f));
                ball.AddChild(badgeNum);
            }

            py += 20;
        }

        // Divider
        var divider2 = new ColorRect
        {
            Color = UITheme.PanelBorder,
            Position = new Vector2(8, py),
            Size = new Vector2(w - 16, 1),
        };
        panel.AddChild(divider2);

        CreateFooterHints("X Close");
    }

    /// <summary>
    /// Returns the badge array for a region number, or eight unearned entries when there is no
    /// player or the number is unmapped.
    /// </summary>
    private static bool[] GetRegionBadges(PlayerData? player, int region)
    {
        if (player == null) return new bool[8];
        return region switch
        {
            0 => player.KantoBadges,
            1 => player.JohtoBadges,
            2 => player.HoennBadges,
            3 => player.SinnohBadges,
            4 => player.OrreBadges,
            5 => player.SeviiBadges,
            _ => new bool[8],
        };
    }
}
