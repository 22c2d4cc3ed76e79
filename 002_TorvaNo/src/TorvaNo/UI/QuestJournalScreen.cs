/*
 * Shows a journal panel that slides in from the side, listing each region's story quests as a
 * scrollable list of quest header rows and step rows. OnPushed picks the starting region and
 * builds the panel once. After that, each input only changes _selectedRegion or _scrollOffset and
 * calls RebuildContent. RebuildContent discards every content node and redraws the title, tabs,
 * steps, scroll arrows and badge footer from StoryManager and the player's data. The region index
 * is shared state: it indexes RegionNames, RegionColors and the switch in GetRegionBadges, so
 * those three must keep the same order.
 */
using System.Collections.Generic;
using TorvaNo.Data;
using TorvaNo.Overworld;
using TorvaNo.Systems;
using Godot;

namespace TorvaNo.UI
{
    /// <summary>
    /// Quest Journal — shows region completion progress via story quests.
    /// Per-region tabs, badge tracking, quest step breakdown.
    /// </summary>
    public partial class QuestJournalScreen : UIScreen
    {
        /// <summary>
        /// Region keys passed to StoryManager and also drawn as tab labels. Unselected tabs use
        /// Substring(0, 3), so every name needs at least three characters.
        /// </summary>
        private static readonly string[] RegionNames = new string[]
            { "KANTO", "JOHTO", "HOENN", "SINNOH", "ORRE", "SEVII" };
        /// <summary>
        /// One accent color per region, indexed by _selectedRegion for the active tab, its
        /// underline and the quest header rows.
        /// </summary>
        private static readonly Color[] RegionColors = new Color[]
        {
            new Color(0.70f, 0.15f, 0.15f),
            new Color(0.85f, 0.70f, 0.15f),
            new Color(0.15f, 0.55f, 0.85f),
            new Color(0.60f, 0.30f, 0.75f),
            new Color(0.20f, 0.65f, 0.35f),
            new Color(0.85f, 0.50f, 0.15f),
        };

        private int _selectedRegion = 0;
        /// <summary>
        /// A value of -1 marks a view that has not been positioned yet, and RebuildContent replaces
        /// it with an auto-scroll offset. Otherwise it is the number of flattened rows skipped from
        /// the top.
        /// </summary>
        private int _scrollOffset = -1;
        private Panel _panel;
        private Control _contentContainer;

        private const float PanelW = 190, PanelH = 240;
        private const float PanelMargin = 4;
        /// <summary>
        /// Counts header and step rows alike. At 13 px each, ten rows starting at y 41 end at y
        /// 171.
        /// </summary>
        private const int MaxVisibleSteps = 10;

        public override void OnPushed()
        {
            // Pre-select first region with an active quest
            if (StoryManager.Instance != null)
            {
                // Regions are scanned in order, stopping at the first one where any quest has a
                // step flagged as next. The found flag breaks out of all three loops, and if no
                // step is flagged the selection stays at region 0.
                bool found = false;
                for (int r = 0; r < RegionNames.Length && !found; r++)
                {
                    var quests = StoryManager.Instance.GetQuestsForRegion(RegionNames[r]);
                    foreach (var q in quests)
                    {
                        var steps = StoryManager.Instance.GetQuestStepDetails(q.Id);
                        foreach (var (_, _, _, isNext) in steps)
                        {
                            if (isNext) { _selectedRegion = r; found = true; break; }
                        }
                        if (found) break;
                    }
                }
            }
            BuildUI();
        }

        public override void TransitionIn()
        {
            // Starts one viewport width off to the right and slides to x 0 in 0.12 s.
            Position = new Vector2(UITheme.ViewportW, 0);
            var tween = CreateTween();
            tween.TweenProperty(this, "position:x", 0f, 0.12).SetTrans(Tween.TransitionType.Quad).SetEase(Tween.EaseType.Out);
        }

        public override void TransitionOut()
        {
            var tween = CreateTween();
            // Slides out to a fixed x of 480 in 0.10 s, whatever the viewport width.
            tween.TweenProperty(this, "position:x", 480f, 0.10).SetTrans(Tween.TransitionType.Quad).SetEase(Tween.EaseType.In);
        }

        public override void HandleInput(InputEvent @event)
        {
            if (@event.IsActionPressed("move_left"))
            {
                // Adding Length before the modulo keeps the index non-negative. For example, left
                // from 0 gives (0 - 1 + 6) % 6 = 5, the last region.
                _selectedRegion = (_selectedRegion - 1 + RegionNames.Length) % RegionNames.Length;
                // Resetting to -1 lets the next rebuild auto-scroll to the new region's next step.
                _scrollOffset = -1;
                RebuildContent();
                return;
            }
            if (@event.IsActionPressed("move_right"))
            {
                _selectedRegion = (_selectedRegion + 1) % RegionNames.Length;
                _scrollOffset = -1;
                RebuildContent();
                return;
            }
            if (@event.IsActionPressed("move_up"))
            {
                // Scrolling up stops at 0 and never returns to the -1 auto-scroll state.
                if (_scrollOffset > 0) _scrollOffset--;
                RebuildContent();
                return;
            }
            if (@event.IsActionPressed("move_down"))
            {
                // Has no upper bound here; RebuildContent clamps the offset to maxScroll.
                _scrollOffset++;
                RebuildContent();
                return;
            }
            if (@event.IsActionPressed("cancel") || @event.IsActionPressed("interact"))
            {
                UIManager.Instance.PopScreen();
            }
        }

        private void BuildUI()
        {
            // ClipContents keeps rows that fall outside the 190x240 panel from being drawn beyond
            // it.
            float px = 286;
            float py = 4;

            _panel = new Panel();
            _panel.Position = new Vector2(px, py);
            _panel.Size = new Vector2(PanelW, PanelH);
            _panel.AddThemeStyleboxOverride("panel", UITheme.CreatePanelStyle());
            _panel.ClipContents = true;
            AddChild(_panel);
            UITheme.AddInnerHighlight(_panel);

            _contentContainer = new Control();
            _panel.AddChild(_contentContainer);

            CreateFooterHints("↑↓ Select  ←→ Tab  X Close");
            RebuildContent();
        }

        private void RebuildContent()
        {
            // QueueFree defers deletion until after the frame, so the old nodes disappear a frame
            // later while new ones are added now.
            foreach (var child in _contentContainer.GetChildren()) child.QueueFree();

            // Despite its name, py is used as a width here: 174 is the panel's 190 minus 16 px of
            // padding. It sets the divider and header widths and places the percentage and the
            // arrows.
            float px = 6, py = 174;
            float row = 6;

            // Falls back to 0 without a StoryManager. The F0 format rounds, so 66.6 shows as
            // "67%".
            float overallPct = StoryManager.Instance?.GetOverallCompletionPercent() ?? 0f;
            var titleLabel = UITheme.CreateLabel("JOURNAL", 10);
            titleLabel.Position = new Vector2(px + 2, row);
            _contentContainer.AddChild(titleLabel);

            var pctTitle = UITheme.CreateLabel($"{overallPct:F0}%", 8);
            // Right-aligned in a 30 px box starting at x 158, so the text ends at 188, inside the
            // 190 px panel.
            pctTitle.Position = new Vector2(py - 16, row + 2);
            pctTitle.Size = new Vector2(30, 12);
            pctTitle.HorizontalAlignment = HorizontalAlignment.Right;
            _contentContainer.AddChild(pctTitle);
            row += 16;

            DrawRegionTabs(row);
            row += 16;

            var tabDivider = new ColorRect();
            tabDivider.Color = UITheme.PanelBorder;
            tabDivider.Position = new Vector2(px, row);
            tabDivider.Size = new Vector2(py, 1);
            _contentContainer.AddChild(tabDivider);
            // Title (16 px), tabs (16 px) and divider (3 px) put the first list row at y 41.
            row += 3;

            string region = RegionNames[_selectedRegion];
            var quests = StoryManager.Instance?.GetQuestsForRegion(region) ?? new List<QuestDefinition>();

            // An empty region draws only the placeholder and footer. The auto-scroll step is
            // skipped, so _scrollOffset can stay at -1.
            if (quests.Count == 0)
            {
                var placeholder = UITheme.CreateLabel("No quests yet.", 8);
                placeholder.Position = new Vector2(px + 2, row);
                placeholder.AddThemeColorOverride("font_color", UITheme.TextSecondary);
                _contentContainer.AddChild(placeholder);
                DrawFooter();
                return;
            }

            // Build steps list
            var allSteps = new List<(string stepName, string questPrefix, bool isDone, bool isNext, bool isHeader)>();
            // Drawing reads the second tuple slot as the row's text for both kinds: the "Name
            // (done/total)" string for a header and the step name for a step. nextStepIdx is the
            // flattened index, headers included, of the region's first step flagged as next.
            int nextStepIdx = -1;

            foreach (var quest in quests)
            {
                var steps = StoryManager.Instance?.GetQuestStepDetails(quest.Id)
                    ?? new List<(string, string, bool, bool)>();

                int done = 0;
                // For example, two done steps out of five give a header of "Name (2/5)".
                foreach (var (_, _, isDone, _) in steps) if (isDone) done++;

                allSteps.Add((quest.Name, $"{quest.Name} ({done}/{steps.Count})", false, false, true));

                foreach (var (stepName, status, isDone, isNext) in steps)
                {
                    // Count is read before Add, so the index is this step's own position. For
                    // example, quest A with three steps fills 0–3, so a next step that comes first
                    // in quest B (header at 4) is at 5.
                    if (isNext && nextStepIdx < 0) nextStepIdx = allSteps.Count;
                    allSteps.Add((null, stepName, isDone, isNext, false));
                }
            }

            // Auto-scroll only on a fresh view (offset -1) so the first pending step sits two rows
            // from the top, e.g. next step at index 7 gives offset 5. Pressing up back to 0
            // keeps the view at the top.
            if (_scrollOffset < 0)
                _scrollOffset = nextStepIdx > 2 ? nextStepIdx - 2 : 0;

            // For example, 14 rows give a maxScroll of 4, and 10 or fewer give 0. The clamp bounds
            // repeated down presses.
            int maxScroll = System.Math.Max(0, allSteps.Count - MaxVisibleSteps);
            if (_scrollOffset > maxScroll) _scrollOffset = maxScroll;

            int visible = 0;
            for (int i = _scrollOffset; i < allSteps.Count && visible < MaxVisibleSteps; i++, visible++)
            {
                var (questName, stepText, isDone, isNext, isHeader) = allSteps[i];

                if (isHeader)
                {
                    var header = UITheme.CreateLabel(stepText, 8);
                    header.Position = new Vector2(px + 2, row);
                    header.Size = new Vector2(py, 12);
                    header.ClipText = true;
                    header.AddThemeColorOverride("font_color", RegionColors[_selectedRegion]);
                    _contentContainer.AddChild(header);
                    row += 13;
                }
                else
                {
                    string mark;
                    Color markColor;
                    // Done is tested before next, so a step flagged both shows as done. Done steps
                    // use alpha 0.6, pending steps alpha 0.45, and the next step uses full gold.
                    if (isDone) { mark = "*"; markColor = new Color(UITheme.TextSecondary.R, UITheme.TextSecondary.G, UITheme.TextSecondary.B, 0.6f); }
                    else if (isNext) { mark = ">"; markColor = UITheme.AccentGold; }
                    else { mark = "-"; markColor = new Color(UITheme.TextSecondary.R, UITheme.TextSecondary.G, UITheme.TextSecondary.B, 0.45f); }

                    var stepLabel = UITheme.CreateLabel($" {mark} {stepText}", 8);
                    stepLabel.Position = new Vector2(px + 4, row);
                    // Indented 2 px further than headers and 8 px narrower; ClipText cuts long
                    // names instead of wrapping them.
                    stepLabel.Size = new Vector2(py - 8, 12);
                    stepLabel.ClipText = true;
                    stepLabel.AddThemeColorOverride("font_color", markColor);
                    _contentContainer.AddChild(stepLabel);
                    row += 13;
                }
            }

            // Scroll arrows
            float arrowY = 38;
            // Both arrows sit at x 87, half of 174. The up arrow at y 38 shows only when rows are
            // hidden above; the down arrow at y 210 shows only when rows are hidden below.
            if (_scrollOffset > 0)
            {
                var upArrow = UITheme.CreateLabel("^", 8);
                upArrow.Position = new Vector2(py / 2, arrowY);
                upArrow.AddThemeColorOverride("font_color", UITheme.TextSecondary);
                _contentContainer.AddChild(upArrow);
            }
            if (_scrollOffset < maxScroll)
            {
                var downArrow = UITheme.CreateLabel("v", 8);
                downArrow.Position = new Vector2(py / 2, 210);
                downArrow.AddThemeColorOverride("font_color", UITheme.TextSecondary);
                _contentContainer.AddChild(downArrow);
            }

            DrawFooter();
        }

        private void DrawRegionTabs(float row)
        {
            float cx = 8;
            for (int i = 0; i < RegionNames.Length; i++)
            {
                string tabName = i == _selectedRegion
                    ? RegionNames[i]
                    : RegionNames[i].Substring(0, 3);

                var tabLabel = UITheme.CreateLabel(tabName, 7);
                tabLabel.Position = new Vector2(cx, row);

                if (i == _selectedRegion)
                {
                    tabLabel.AddThemeColorOverride("font_color", RegionColors[i]);
                    var underline = new ColorRect();
                    underline.Color = RegionColors[i];
                    underline.Position = new Vector2(cx, row + 10);
                    // The underline sits 10 px below the label and uses the same estimated width
                    // as the tab.
                    underline.Size = new Vector2(tabName.Length * 5, 1);
                    _contentContainer.AddChild(underline);
                }
                else
                {
                    tabLabel.AddThemeColorOverride("font_color", UITheme.TextSecondary);
                }

                _contentContainer.AddChild(tabLabel);
                // Tab width is estimated at 5 px per character plus a 6 px gap. For example, an
                // unselected "KAN" at x 8 takes 15 px, so the next tab starts at 29.
                cx += tabName.Length * 5 + 6;
            }
        }

        private void DrawFooter()
        {
            float py = 222;
            float contentW = PanelW - 16; // panel width minus padding

            bool[] badges = GetRegionBadges(OverworldScene.Player, _selectedRegion);
            int count = 0;
            // Counts true entries, giving 0 for a null array. The "/8" denominator is fixed
            // whatever the array length.
            if (badges != null) foreach (var b in badges) if (b) count++;

            var label = UITheme.CreateLabel($"Badges: {count}/8  X Close", 7);
            label.Position = new Vector2(8, py);
            label.Size = new Vector2(contentW, 12);
            label.AddThemeColorOverride("font_color", UITheme.TextSecondary);
            _contentContainer.AddChild(label);
        }

        private static bool[] GetRegionBadges(PlayerData player, int region)
        {
            // A missing player or unknown index returns a new all-false array of eight, so the
            // footer shows 0. The cases follow RegionNames order.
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
}
