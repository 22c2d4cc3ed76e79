/*
 * Presents a scrollable settings list where up and down move a wrapping selection and left and
 * right edit the selected value in place. BuildUI creates a fixed pool of VisibleRows label pairs.
 * After each move, EnsureVisible adjusts _scrollOffset, RefreshVisibleRows rewrites the pool from
 * RowNames and GetValueText, and UpdateCursor places the cursor relative to that offset.
 * ChangeValue writes rows 0–10 into the player's GameOptions and rows 11–16 into DebugSettings,
 * and pushes volume and follower changes to their systems at once. OnPushed must run before
 * HandleInput, since input handling uses the label arrays it builds.
 */
using Godot;
using TorvaNo.Data;
using TorvaNo.Overworld;

namespace TorvaNo.UI
{
    /// <summary>
    /// Options menu with 17 rows. Left/Right change values instantly.
    /// Fully wired to live game systems.
    /// </summary>
    public partial class OptionsScreen : UIScreen
    {
        /// <summary>
        /// Each name's index is the row number used by the switch statements in GetValueText and
        /// ChangeValue, so adding or reordering names needs matching cases in both.
        /// </summary>
        private static readonly string[] RowNames = {
            "TEXT SPEED", "BATTLE SCENE", "BATTLE STYLE", "SOUND",
            "MUSIC VOL", "SFX VOL", "OBJECTIVE", "FOLLOWER",
            "SCREEN SHAKE", "NO CLIP", "SKIP TRAINERS",
            "EXP MULTI", "MONEY MULTI", "CATCH MULTI", "WILD LV BOOST",
            "INSTANT EGG", "NO ENCOUNTERS"
        };
        private Panel _panel;
        private int _selectedRow;
        private Label[] _rowLabels;
        private GoldLabel[] _valueLabels;
        private MenuCursor _cursor;
        /// <summary>
        /// Index of the RowNames entry shown in the top slot; with 17 rows and 9 slots,
        /// EnsureVisible keeps it between 0 and 8.
        /// </summary>
        private int _scrollOffset;
        private const int VisibleRows = 9;

        /// <summary>
        /// Falls back to a newly created GameOptions when OverworldScene.Player is null, so each
        /// access then yields a separate instance.
        /// </summary>
        private GameOptions Options => OverworldScene.Player?.Options ?? new GameOptions();

        public override void OnPushed() { BuildUI(); }

        public override void TransitionIn()
        {
            // Starts fully transparent so the tween below fades the screen in over 0.10 seconds.
            Modulate = new Color(1, 1, 1, 0);
            var t = CreateTween();
            t.TweenProperty(this, "modulate:a", 1.0f, 0.10f);
        }

        public override void TransitionOut()
        {
            var t = CreateTween();
            t.TweenProperty(this, "modulate:a", 0.0f, 0.08f);
        }

        public override void HandleInput(InputEvent @event)
        {
            if (@event.IsActionPressed("move_up"))
            {
                // Adding Length before the modulo keeps the result non-negative: from row 0 this
                // gives (0 - 1 + 17) % 17 = 16, wrapping to the last row. EnsureVisible runs first
                // so the refresh and cursor both use the new offset.
                _selectedRow = (_selectedRow - 1 + RowNames.Length) % RowNames.Length;
                EnsureVisible(); RefreshVisibleRows(); UpdateCursor();
                return;
            }
            if (@event.IsActionPressed("move_down"))
            {
                _selectedRow = (_selectedRow + 1) % RowNames.Length;
                EnsureVisible(); RefreshVisibleRows(); UpdateCursor();
                return;
            }
            if (@event.IsActionPressed("move_left")) { ChangeValue(-1); return; }
            if (@event.IsActionPressed("move_right")) { ChangeValue(1); return; }
            // Both cancel and interact close the screen, because no row has a confirm action.
            if (@event.IsActionPressed("cancel") || @event.IsActionPressed("interact"))
            { UIManager.Instance.PopScreen(); }
        }

        // ════════════════════════════════════════════════════════
        //  BUILD
        // ════════════════════════════════════════════════════════

        private void BuildUI()
        {
            ApplyScreenBackground();
            CreateHeaderBar("OPTIONS");
            _panel = CreateContentPanel();
            // Panel width, halved below to start the value column at the panel's midpoint.
            float px = _panel.Size.X;

            _rowLabels = new Label[VisibleRows];
            _valueLabels = new GoldLabel[VisibleRows];

            for (int i = 0; i < VisibleRows; i++)
            {
                _rowLabels[i] = UITheme.CreateLabel("", 10);
                // Slots are 20 px apart from y = 10; UpdateCursor uses the same spacing with a 2
                // px offset.
                _rowLabels[i].Position = new Vector2(18, 10 + i * 20);
                _panel.AddChild(_rowLabels[i]);

                _valueLabels[i] = new GoldLabel("", 10);
                _valueLabels[i].Position = new Vector2(px / 2, 10 + i * 20);
                _panel.AddChild(_valueLabels[i]);
            }

            _cursor = new MenuCursor();
            _panel.AddChild(_cursor);

            CreateFooterHints("↑↓ Select  ←→ Change  X Back");
            UpdateAllValues();
            RefreshVisibleRows();
            UpdateCursor();
        }

        private void EnsureVisible()
        {
            // Scrolls only as far as needed. Moving down from row 8 to 9 at offset 0 gives 9 >= 9,
            // so the offset becomes 9 - 9 + 1 = 1. Wrapping from 0 to 16 sets the offset to 8, and
            // wrapping back to 0 resets it to 0.
            if (_selectedRow < _scrollOffset)
                _scrollOffset = _selectedRow;
            else if (_selectedRow >= _scrollOffset + VisibleRows)
                _scrollOffset = _selectedRow - VisibleRows + 1;
        }

        private void RefreshVisibleRows()
        {
            var opt = Options;

            for (int i = 0; i < VisibleRows; i++)
            {
                int ri = _scrollOffset + i;
                // Slots past the end of RowNames are hidden rather than left showing stale text.
                if (ri >= RowNames.Length)
                {
                    _rowLabels[i].Visible = false;
                    _valueLabels[i].Visible = false;
                    continue;
                }
                _rowLabels[i].Text = RowNames[ri];
                _rowLabels[i].Visible = true;
                _valueLabels[i].Text = GetValueText(ri, opt);
                _valueLabels[i].Visible = true;
            }
        }

        private void UpdateCursor()
        {
            // The selected row's position within the visible window; EnsureVisible keeps it in
            // 0..8.
            int visRow = _selectedRow - _scrollOffset;
            _cursor?.MoveTo(new Vector2(6, 12 + visRow * 20));
        }

        /// <summary>
        /// Delegates to RefreshVisibleRows, since only the visible slots hold text.
        /// </summary>
        private void UpdateAllValues() { RefreshVisibleRows(); }

        private string GetValueText(int row, GameOptions opt)
        {
            var ds = Systems.DebugSettings.Instance;
            switch (row)
            {
                // Any TextSpeed outside the four listed values is shown as MID.
                case 0: return opt.TextSpeed switch
                {
                    TextSpeed.Slow => "< SLOW >", TextSpeed.Medium => "< MID  >",
                    TextSpeed.Fast => "< FAST >", TextSpeed.Instant => "< INST >",
                    _ => "< MID  >"
                };
                case 1: return opt.BattleAnimations ? "< ON   >" : "< OFF  >";
                case 2: return opt.BattleStyle == BattleStyle.Shift ? "< SHIFT>" : "< SET  >";
                case 3: return opt.SoundMode == SoundMode.Stereo ? "< STEREO>" : "< MONO >";
                // Volume is stored as a 0..1 fraction and shown as a truncated percent, so 0.7
                // displays as 70%.
                case 4: return $"< {(int)(opt.MusicVolume * 100)}% >";
                case 5: return $"< {(int)(opt.SfxVolume * 100)}% >";
                case 6: return opt.ShowObjectiveHud ? "< ON   >" : "< OFF  >";
                case 7: return opt.ShowFollower ? "< ON   >" : "< OFF  >";
                case 8: return opt.ScreenShake ? "< ON   >" : "< OFF  >";
                case 9: return opt.NoClip ? "< ON   >" : "< OFF  >";
                case 10: return opt.SkipTrainerBattles ? "< ON   >" : "< OFF  >";
                case 11: return $"< x{ds.ExpMultiplier} >";
                case 12: return $"< x{ds.MoneyMultiplier} >";
                case 13: return $"< x{ds.CatchRateMultiplier} >";
                case 14: return $"< +{ds.WildLevelBoost} >";
                case 15: return ds.InstantEgg ? "< ON   >" : "< OFF  >";
                case 16: return ds.NoRandomEncounters ? "< ON   >" : "< OFF  >";
                default: return "";
            }
        }

        private void ChangeValue(int dir)
        {
            var opt = Options;
            var ds = Systems.DebugSettings.Instance;

            switch (_selectedRow)
            {
                case 0: // Text Speed
                    // Steps through the integer values 0 to 3 with wraparound: left from 0 gives
                    // 3, and right from 3 gives 0.
                    int ts = (int)opt.TextSpeed + dir;
                    if (ts < 0) ts = 3; if (ts > 3) ts = 0;
                    opt.TextSpeed = (TextSpeed)ts;
                    break;
                // Two-state rows flip on either direction, so dir is ignored for them.
                case 1: opt.BattleAnimations = !opt.BattleAnimations; break;
                case 2: opt.BattleStyle = opt.BattleStyle == BattleStyle.Shift ? BattleStyle.Set : BattleStyle.Shift; break;
                case 3: opt.SoundMode = opt.SoundMode == SoundMode.Stereo ? SoundMode.Mono : SoundMode.Stereo; break;
                case 4: // Music Vol
                    opt.MusicVolume = CycleVolume(opt.MusicVolume, dir);
                    // Pushes the new volume to the audio system right away; the call is skipped if
                    // no AudioManager instance exists.
                    Systems.AudioManager.Instance?.ApplySettings(opt);
                    break;
                case 5: // SFX Vol
                    opt.SfxVolume = CycleVolume(opt.SfxVolume, dir);
                    Systems.AudioManager.Instance?.ApplySettings(opt);
                    break;
                case 6: opt.ShowObjectiveHud = !opt.ShowObjectiveHud; break;
                case 7:
                    opt.ShowFollower = !opt.ShowFollower;
                    // Applies the follower change to the overworld immediately rather than on the
                    // next scene load.
                    OverworldScene.ApplyFollowerVisibility();
                    break;
                case 8: opt.ScreenShake = !opt.ScreenShake; break;
                case 9: opt.NoClip = !opt.NoClip; break;
                case 10: opt.SkipTrainerBattles = !opt.SkipTrainerBattles; break;
                // Debug multipliers
                case 11: ds.ExpMultiplier = CycleMultiplier(ds.ExpMultiplier, dir); break;
                case 12: ds.MoneyMultiplier = CycleMultiplier(ds.MoneyMultiplier, dir); break;
                case 13: ds.CatchRateMultiplier = CycleMultiplier(ds.CatchRateMultiplier, dir); break;
                case 14: ds.WildLevelBoost = CycleLevelBoost(ds.WildLevelBoost, dir); break;
                case 15: ds.InstantEgg = !ds.InstantEgg; break;
                case 16: ds.NoRandomEncounters = !ds.NoRandomEncounters; break;
            }
            // Only the visible slots are redrawn; this is enough because EnsureVisible keeps the
            // selected row on screen.
            RefreshVisibleRows();
        }

        private static float CycleVolume(float current, int dir)
        {
            // Adding 0.5 before the cast rounds, so a float like 69.99 from 0.7 * 100 becomes 70
            // rather than 69.
            int v = (int)(current * 100 + 0.5f); // round, not truncate
            v += dir * 10;
            // Steps of 10 wrap past either end: 100 plus 10 becomes 0, and 0 minus 10 becomes 100.
            if (v > 100) v = 0;
            if (v < 0) v = 100;
            return v / 100f;
        }

        private static int CycleMultiplier(int current, int dir)
        {
            int[] vals = { 1, 2, 3, 4, 5, 10, 20, 50, 100 };
            // A current value not in the list is treated as index 0, so 7 stepped right becomes 2.
            int idx = System.Array.IndexOf(vals, current);
            if (idx < 0) idx = 0;
            idx += dir;
            // Wraps at both ends: left from 1 gives 100, and right from 100 gives 1.
            if (idx < 0) idx = vals.Length - 1;
            if (idx >= vals.Length) idx = 0;
            return vals[idx];
        }

        private static int CycleLevelBoost(int current, int dir)
        {
            // Steps by 5 within 0..100 and wraps at either end. A value off the 5-step grid keeps
            // its remainder, so 3 stepped right becomes 8.
            current += dir * 5;
            if (current < 0) current = 100;
            if (current > 100) current = 0;
            return current;
        }
    }
}
