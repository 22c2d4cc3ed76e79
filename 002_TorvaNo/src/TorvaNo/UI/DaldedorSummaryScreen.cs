/*
 * Shows a read-only summary of one DaldedorInstance across three pages: info, stats and moves.
 * OnPushed builds every page once and then calls ShowPage, so later page changes only toggle
 * visibility and tab colours. HandleInput steps through the Page enum with left and right. On the
 * moves page it hands other input to HandleMovePageInput, which moves a cursor and refreshes a
 * description label through UpdateMoveCursor and UpdateMoveDetail. The stat values are worked out
 * locally with CalcStat from the species base stats, the instance's IVs and EVs and a nature
 * multiplier.
 */
using Godot;
using System;
using TorvaNo.Data;
using TorvaNo.Systems;

namespace TorvaNo.UI
{
    public partial class DaldedorSummaryScreen : UIScreen
    {
        /// <summary>
        /// The instance being shown. It is set once in the constructor, and every page reads its
        /// fields directly when that page is built.
        /// </summary>
        private readonly DaldedorInstance _pkmn;
        /// <summary>
        /// May be null when DataManager has no species for the dex number. Every use falls back to
        /// 0, so the stats page still builds and shows zero base stats, bars and BST.
        /// </summary>
        private readonly SpeciesData? _species;

        /// <summary>
        /// Starts on Info. HandleInput relies on the enum order Info &lt; Stats &lt; Moves to step
        /// and clamp between pages.
        /// </summary>
        private Page _currentPage = Page.Info;
        private enum Page { Info, Stats, Moves }

        private Panel? _headerPanel;
        private Control? _infoPage;
        private Control? _statsPage;
        private Control? _movesPage;
        /// <summary>
        /// Holds one label per Page value, indexed by (int)Page, so ShowPage can highlight the
        /// active tab.
        /// </summary>
        private Label[]? _pageTabLabels;

        /// <summary>
        /// Index into _pkmn.Moves, kept between 0 and 3. It is reset to 0 whenever the moves page
        /// is shown.
        /// </summary>
        private int _selectedMove;
        private MenuCursor? _moveCursor;
        private Panel? _moveDetailPanel;
        private Label? _moveDetailLabel;

        /// <summary>
        /// Layout constants in pixels. The header is forced to 48 high, the tabs sit at y 58, and
        /// every page panel starts at y 74.
        /// </summary>
        private const float HeaderH = 48f;
        private const float TabsY = 58f;
        private const float PageContentY = 74f;

        /// <summary>
        /// Only stores the instance and looks up its species. No nodes are made until OnPushed
        /// runs.
        /// </summary>
        public DaldedorSummaryScreen(DaldedorInstance pkmn)
        {
            _pkmn = pkmn;
            _species = DataManager.Instance.GetSpecies(pkmn.SpeciesDexNumber);
        }

        /// <summary>
        /// BuildUI must run before ShowPage, because ShowPage uses the page and tab fields with the
        /// null-forgiving operator.
        /// </summary>
        public override void OnPushed()
        {
            BuildUI();
            ShowPage(_currentPage);
        }

        /// <summary>
        /// Sets alpha to 0 first, so the 0.10 s tween fades the screen in from fully transparent.
        /// </summary>
        public override void TransitionIn()
        {
            Modulate = new Color(1, 1, 1, 0);
            var tween = CreateTween();
            tween.TweenProperty(this, "modulate:a", 1.0f, 0.10f);
        }

        public override void TransitionOut()
        {
            // Fades alpha to 0 over 0.08 s from whatever alpha the screen has now.
            var tween = CreateTween();
            tween.TweenProperty(this, "modulate:a", 0.0f, 0.08f);
        }

        /// <summary>
        /// Left and right are checked first, so page switching works on every page, moves page
        /// included. Any other event on the moves page goes to HandleMovePageInput, which also
        /// handles cancel there.
        /// </summary>
        public override void HandleInput(InputEvent @event)
        {
            if (@event.IsActionPressed("move_left"))
            {
                // Stops at Info. Pressing left on the first page does nothing rather than
                // wrapping.
                if (_currentPage > Page.Info)
                {
                    _currentPage--;
                    ShowPage(_currentPage);
                }
            }
            else if (@event.IsActionPressed("move_right"))
            {
                // Stops at Moves. Pressing right on the last page does nothing.
                if (_currentPage < Page.Moves)
                {
                    _currentPage++;
                    ShowPage(_currentPage);
                }
            }
            else if (_currentPage == Page.Moves)
            {
                HandleMovePageInput(@event);
            }
            else if (@event.IsActionPressed("cancel"))
            {
                UIManager.Instance.PopScreen();
            }
        }

        private void HandleMovePageInput(InputEvent @event)
        {
            // Up stops at slot 0.
            if (@event.IsActionPressed("move_up") && _selectedMove > 0)
            {
                _selectedMove--;
                UpdateMoveCursor();
            }
            else if (@event.IsActionPressed("move_down"))
            {
                // Down moves only into a slot that exists (index below 4) and holds a move. The
                // cursor therefore never lands on an empty slot below the last move, but it can
                // stay on an empty slot 0.
                int next = _selectedMove + 1;
                if (next < 4 && _pkmn.Moves[next] != null)
                {
                    _selectedMove = next;
                    UpdateMoveCursor();
                }
            }
            else if (@event.IsActionPressed("cancel"))
            {
                UIManager.Instance.PopScreen();
            }
        }

        /// <summary>
        /// Order matters for drawing: the background is added first, then the header, tabs and the
        /// three page containers, and the footer last, so later children draw on top.
        /// </summary>
        private void BuildUI()
        {
            ApplyScreenBackground();
            BuildHeader();
            BuildPageTabs();
            BuildInfoPage();
            BuildStatsPage();
            BuildMovesPage();
            CreateFooterHints("←→ Page  ↑↓ Scroll  X Back");
        }

        private void BuildHeader()
        {
            // Title is the display name followed by the gender symbol. The header is then forced
            // to HeaderH tall while keeping the width it was given.
            _headerPanel = CreateHeaderBar(_pkmn.DisplayName + _pkmn.GenderSymbol, null);
            _headerPanel.Size = new Vector2(_headerPanel.Size.X, HeaderH);

            var icon = new TextureRect { Position = new Vector2(8, 18), Size = new Vector2(28, 28) };
            icon.TextureFilter = Control.TextureFilterEnum.Nearest;
            icon.ExpandMode = TextureRect.ExpandModeEnum.IgnoreSize;
            icon.StretchMode = TextureRect.StretchModeEnum.KeepAspectCentered;
            // The null-conditional leaves the icon without a texture when no sprite cache instance
            // exists.
            icon.Texture = BattleSpriteCache.Instance?.GetIcon(_pkmn.SpeciesDexNumber);
            _headerPanel.AddChild(icon);

            var levelLabel = new GoldLabel($"Lv{_pkmn.Level}", 10) { Position = new Vector2(40, 22) };
            _headerPanel.AddChild(levelLabel);

            // Right-aligned header items take their x from this width. The dex label sits 80 from
            // the right, the HP bar and EXP bar 180, their text 72 and the status badge 46.
            float screenW = _headerPanel.Size.X;
            // D3 pads the dex number to three digits, so dex 7 shows as "No.007".
            var dexLabel = UITheme.CreateLabel($"No.{_pkmn.SpeciesDexNumber:D3}", 8);
            dexLabel.Position = new Vector2(screenW - 80, 4);
            _headerPanel.AddChild(dexLabel);

            // Type tags start at x 70 and advance 56 each: the tag is 48 wide plus an 8 px gap.
            // Two types therefore sit at x 70 and 126.
            float tagX = 70;
            foreach (var type in _pkmn.Types)
            {
                var typeTag = CreateTypeTag(type);
                typeTag.Position = new Vector2(tagX, 24);
                _headerPanel.AddChild(typeTag);
                tagX += 56;
            }

            var hpBar = new HpBar();
            hpBar.Position = new Vector2(screenW - 180, 28);
            _headerPanel.AddChild(hpBar);
            // The bar is added to the header before Initialize and SetHp are called on it.
            hpBar.Initialize(100f, 6f);
            hpBar.SetHp(_pkmn.HpPercent, animate: true);

            var hpLabel = UITheme.CreateLabel($"{_pkmn.CurrentHp}/{_pkmn.MaxHp}", 8);
            hpLabel.Position = new Vector2(screenW - 72, 26);
            _headerPanel.AddChild(hpLabel);

            // EXP bar
            float expBarY = 37f;
            float expBarW = 100f;
            float expBarH = 3f;
            // Clamped to 0–1 so the fill never exceeds the 100 px track or goes negative. For
            // example, 0.456 gives a fill 45.6 wide and the text "EXP 46%".
            float expPct = Mathf.Clamp(_pkmn.ExpPercent, 0f, 1f);
            var expBg = new ColorRect { Color = UITheme.HpBg, Position = new Vector2(screenW - 180, expBarY), Size = new Vector2(expBarW, expBarH) };
            _headerPanel.AddChild(expBg);
            var expFill = new ColorRect { Color = UITheme.ExpBlue, Position = new Vector2(screenW - 180, expBarY), Size = new Vector2(expBarW * expPct, expBarH) };
            _headerPanel.AddChild(expFill);
            var expLabel = UITheme.CreateLabel($"EXP {expPct * 100f:F0}%", 8);
            expLabel.Position = new Vector2(screenW - 72, expBarY - 2);
            expLabel.AddThemeColorOverride("font_color", UITheme.TextSecondary);
            _headerPanel.AddChild(expLabel);

            // The badge is added only when there is a status. Otherwise nothing is drawn there.
            if (_pkmn.Status != StatusCondition.None)
            {
                var statusBadge = UITheme.CreateStatusBadge(_pkmn.Status, 30, 12);
                statusBadge.Position = new Vector2(screenW - 46, 6);
                _headerPanel.AddChild(statusBadge);
            }
        }

        private void BuildPageTabs()
        {
            string[] tabNames = { "INFO", "STATS", "MOVES" };
            _pageTabLabels = new Label[3];
            float tabW = 60f;
            // Centres the three 60 px tabs: startX is (ScreenWidth − 180) / 2, and tab i sits at
            // startX + 60·i.
            float startX = (GameConstants.ScreenWidth - tabW * 3) / 2f;

            for (int i = 0; i < 3; i++)
            {
                _pageTabLabels[i] = UITheme.CreateLabel(tabNames[i], 8);
                _pageTabLabels[i].HorizontalAlignment = HorizontalAlignment.Center;
                _pageTabLabels[i].Position = new Vector2(startX + i * tabW, TabsY);
                _pageTabLabels[i].Size = new Vector2(tabW, 14);
                AddChild(_pageTabLabels[i]);
            }
        }

        private void BuildInfoPage()
        {
            _infoPage = new Control();
            AddChild(_infoPage);

            float panelY = PageContentY;
            // The panel runs from y 74 to 4 px above 246, giving a height of 168. The stats page
            // uses the same size.
            float panelH = 246 - panelY - 4;
            var panel = new Panel();
            panel.Position = new Vector2(8, panelY);
            panel.Size = new Vector2(GameConstants.ScreenWidth - 16, panelH);
            panel.AddThemeStyleboxOverride("panel", UITheme.CreatePanelStyle());
            // Clipping keeps rows or wrapped text that overrun the 168 px height from drawing
            // outside the panel.
            panel.ClipContents = true;
            _infoPage.AddChild(panel);
            UITheme.AddInnerHighlight(panel);
            UITheme.AddGradientOverlay(panel, 0.03f);

            float spriteSize = 80f;
            float panelW = panel.Size.X;
            // The 80 px front sprite sits in the panel's top-right corner, 8 px from the right
            // edge. The text rows on the left are limited so they do not run under it.
            var sprite = new TextureRect
            {
                Position = new Vector2(panelW - spriteSize - 8, 4),
                Size = new Vector2(spriteSize, spriteSize),
            };
            sprite.TextureFilter = Control.TextureFilterEnum.Nearest;
            sprite.ExpandMode = TextureRect.ExpandModeEnum.IgnoreSize;
            sprite.StretchMode = TextureRect.StretchModeEnum.KeepAspectCentered;
            sprite.Texture = BattleSpriteCache.Instance?.GetFrontSprite(_pkmn.SpeciesDexNumber);
            panel.AddChild(sprite);

            // y is the running row position. Each AddInfoRow call moves it down by rowH (15), and
            // the ability description moves it by 26.
            float y = 6;
            const float col1 = 10, col2 = 130;
            const float rowH = 15;

            AddInfoRow(panel, "Species", _pkmn.SpeciesName, col1, col2, ref y, rowH);
            AddInfoRow(panel, "Nature", _pkmn.Nature.ToString(), col1, col2, ref y, rowH);

            // The ability is looked up only when the instance has an ability name.
            // ShortDescription is preferred, then Description, then an empty string, and an empty
            // result draws no description row.
            string abilityDesc = "";
            if (!string.IsNullOrEmpty(_pkmn.AbilityName))
            {
                var abilityData = DataManager.Instance.GetAbility(_pkmn.AbilityName);
                abilityDesc = AbilityData.CleanDescription(abilityData?.ShortDescription ?? abilityData?.Description ?? "");
            }
            AddInfoRow(panel, "Ability", _pkmn.AbilityName, col1, col2, ref y, rowH);
            if (!string.IsNullOrEmpty(abilityDesc))
            {
                // Width is the panel width minus the sprite, the left column and 16 px of margin,
                // so wrapped text stops left of the sprite. It is clipped to two 26 px lines'
                // worth of height.
                float descWidth = panelW - spriteSize - col1 - 16;
                var descLabel = UITheme.CreateLabel(abilityDesc, 8);
                descLabel.Position = new Vector2(col1, y);
                descLabel.Size = new Vector2(descWidth, 26);
                descLabel.AutowrapMode = TextServer.AutowrapMode.WordSmart;
                descLabel.ClipText = true;
                descLabel.AddThemeColorOverride("font_color", UITheme.TextSecondary);
                panel.AddChild(descLabel);
                y += 26;
            }

            // Shows "None" when no item id is set. If the id is set but DataManager has no item
            // for it, the raw id is shown instead.
            string heldItem = "None";
            if (!string.IsNullOrEmpty(_pkmn.HeldItemId))
            {
                var itemData = DataManager.Instance.GetItem(_pkmn.HeldItemId);
                heldItem = itemData?.Name ?? _pkmn.HeldItemId;
            }
            AddInfoRow(panel, "Held Item", heldItem, col1, col2, ref y, rowH);

            string otName = string.IsNullOrEmpty(_pkmn.OriginalTrainerName) ? "---" : _pkmn.OriginalTrainerName;
            AddInfoRow(panel, "OT", otName, col1, col2, ref y, rowH);

            // D5 pads to five digits, so 42 shows as "00042". Zero or a negative id shows "---".
            string otId = _pkmn.OriginalTrainerId > 0 ? _pkmn.OriginalTrainerId.ToString("D5") : "---";
            AddInfoRow(panel, "ID No.", otId, col1, col2, ref y, rowH);

            // The met level is shown only alongside a met location. Without a location, only "---"
            // appears.
            string metAt = string.IsNullOrEmpty(_pkmn.MetLocation) ? "---" : $"{_pkmn.MetLocation} at Lv{_pkmn.MetLevel}";
            AddInfoRow(panel, "Met at", metAt, col1, col2, ref y, rowH);

            // Negative differences are clamped to 0, so the row never shows a negative number.
            int expToNext = _pkmn.ExpToNextLevel - _pkmn.CurrentExp;
            if (expToNext < 0) expToNext = 0;
            float expPct = _pkmn.ExpPercent;
            // This text is not clamped, unlike the header's, and uses one decimal place. A value
            // of 0.456 shows "45.6%".
            string expPctStr = $"{expPct * 100f:F1}%";
            AddInfoRowAccent(panel, "Exp. Points", _pkmn.CurrentExp.ToString(), col1, col2, ref y, rowH);
            AddInfoRowAccent(panel, "To Next Lv.", expToNext.ToString(), col1, col2, ref y, rowH);

            y += 2;
            float barX = col1;
            // The bar width is the panel width minus both side columns and 60 px, which leaves
            // room for the percentage label 6 px to the right of the bar.
            float barW = GameConstants.ScreenWidth - 16 - (col1 * 2) - 60;
            float barH = 6f;
            var barBg = new ColorRect { Color = UITheme.HpBg, Position = new Vector2(barX, y), Size = new Vector2(barW, barH) };
            panel.AddChild(barBg);
            var barFill = new ColorRect { Color = UITheme.ExpBlue, Position = new Vector2(barX, y), Size = new Vector2(barW * Mathf.Clamp(expPct, 0f, 1f), barH) };
            panel.AddChild(barFill);
            var pctLabel = UITheme.CreateLabel(expPctStr, 8);
            pctLabel.Position = new Vector2(barX + barW + 6, y - 3);
            panel.AddChild(pctLabel);
        }

        private void BuildStatsPage()
        {
            _statsPage = new Control();
            AddChild(_statsPage);

            float panelY = PageContentY;
            float panelH = 246 - panelY - 4;
            var panel = new Panel();
            panel.Position = new Vector2(8, panelY);
            panel.Size = new Vector2(GameConstants.ScreenWidth - 16, panelH);
            panel.AddThemeStyleboxOverride("panel", UITheme.CreatePanelStyle());
            panel.ClipContents = true;
            _statsPage.AddChild(panel);
            UITheme.AddInnerHighlight(panel);
            UITheme.AddGradientOverlay(panel, 0.03f);

            // Nature may be null. The stat values then use a multiplier of 1.0, and the labels are
            // passed null so they stay untinted.
            var nature = DataManager.Instance.GetNature(_pkmn.Nature);
            // Column x positions for stat name, computed value, IV, EV and the base-stat bar. The
            // bar fills the width from x 196 to 20 px short of the panel edge.
            float labelCol = 10, valueCol = 72, ivCol = 112, evCol = 152, barCol = 196;
            float barMaxW = GameConstants.ScreenWidth - 16 - barCol - 20;
            float rowH = 22;
            float row = 8;

            var headerLabel = UITheme.CreateLabel("Stat", 8);
            headerLabel.Position = new Vector2(valueCol, row);
            headerLabel.AddThemeColorOverride("font_color", UITheme.TextSecondary);
            panel.AddChild(headerLabel);
            var headerIv = UITheme.CreateLabel("IV", 8);
            headerIv.Position = new Vector2(ivCol, row);
            headerIv.AddThemeColorOverride("font_color", UITheme.TextSecondary);
            panel.AddChild(headerIv);
            var headerEv = UITheme.CreateLabel("EV", 8);
            headerEv.Position = new Vector2(evCol, row);
            headerEv.AddThemeColorOverride("font_color", UITheme.TextSecondary);
            panel.AddChild(headerEv);
            row += 16;

            // HP shows the instance's own MaxHp instead of a CalcStat result. It is passed a null
            // nature modifier, so the HP label is never tinted.
            AddStatRow(panel, "HP", _pkmn.MaxHp, _pkmn.IVs.Hp, _pkmn.EVs.Hp, _species?.BaseStats.Hp ?? 0, null,
                labelCol, valueCol, ivCol, evCol, barCol, barMaxW, ref row, rowH);
            // Each remaining stat passes the CalcStat result for display. It also passes the raw
            // nullable multiplier separately, which AddStatRow uses only to choose the label tint.
            // The string keys passed to GetMultiplier must match the nature data's keys.
            AddStatRow(panel, "Attack", CalcStat(_species?.BaseStats.Attack ?? 0, _pkmn.IVs.Attack, _pkmn.EVs.Attack,
                nature?.GetMultiplier("attack") ?? 1.0f), _pkmn.IVs.Attack, _pkmn.EVs.Attack,
                _species?.BaseStats.Attack ?? 0, nature?.GetMultiplier("attack"),
                labelCol, valueCol, ivCol, evCol, barCol, barMaxW, ref row, rowH);
            AddStatRow(panel, "Defense", CalcStat(_species?.BaseStats.Defense ?? 0, _pkmn.IVs.Defense, _pkmn.EVs.Defense,
                nature?.GetMultiplier("defense") ?? 1.0f), _pkmn.IVs.Defense, _pkmn.EVs.Defense,
                _species?.BaseStats.Defense ?? 0, nature?.GetMultiplier("defense"),
                labelCol, valueCol, ivCol, evCol, barCol, barMaxW, ref row, rowH);
            AddStatRow(panel, "Sp.Atk", CalcStat(_species?.BaseStats.SpAttack ?? 0, _pkmn.IVs.SpAttack, _pkmn.EVs.SpAttack,
                nature?.GetMultiplier("spAtk") ?? 1.0f), _pkmn.IVs.SpAttack, _pkmn.EVs.SpAttack,
                _species?.BaseStats.SpAttack ?? 0, nature?.GetMultiplier("spAtk"),
                labelCol, valueCol, ivCol, evCol, barCol, barMaxW, ref row, rowH);
            AddStatRow(panel, "Sp.Def", CalcStat(_species?.BaseStats.SpDefense ?? 0, _pkmn.IVs.SpDefense, _pkmn.EVs.SpDefense,
                nature?.GetMultiplier("spDef") ?? 1.0f), _pkmn.IVs.SpDefense, _pkmn.EVs.SpDefense,
                _species?.BaseStats.SpDefense ?? 0, nature?.GetMultiplier("spDef"),
                labelCol, valueCol, ivCol, evCol, barCol, barMaxW, ref row, rowH);
            AddStatRow(panel, "Speed", CalcStat(_species?.BaseStats.Speed ?? 0, _pkmn.IVs.Speed, _pkmn.EVs.Speed,
                nature?.GetMultiplier("speed") ?? 1.0f), _pkmn.IVs.Speed, _pkmn.EVs.Speed,
                _species?.BaseStats.Speed ?? 0, nature?.GetMultiplier("speed"),
                labelCol, valueCol, ivCol, evCol, barCol, barMaxW, ref row, rowH);

            row += 6;
            // BST is the sum of the six species base stats, or 0 without species data. The IV and
            // EV totals on the same row come from the instance itself.
            int totalBst = _species != null ? _species.BaseStats.Hp + _species.BaseStats.Attack + _species.BaseStats.Defense
                + _species.BaseStats.SpAttack + _species.BaseStats.SpDefense + _species.BaseStats.Speed : 0;
            var bstLabel = UITheme.CreateLabel("BST", 8);
            bstLabel.Position = new Vector2(labelCol, row);
            bstLabel.AddThemeColorOverride("font_color", UITheme.TextSecondary);
            panel.AddChild(bstLabel);
            var bstValue = new GoldLabel(totalBst.ToString(), 8) { Position = new Vector2(valueCol, row) };
            panel.AddChild(bstValue);

            int totalIv = _pkmn.IVs.Hp + _pkmn.IVs.Attack + _pkmn.IVs.Defense + _pkmn.IVs.SpAttack + _pkmn.IVs.SpDefense + _pkmn.IVs.Speed;
            int totalEv = _pkmn.EVs.Hp + _pkmn.EVs.Attack + _pkmn.EVs.Defense + _pkmn.EVs.SpAttack + _pkmn.EVs.SpDefense + _pkmn.EVs.Speed;
            var bstIvLabel = UITheme.CreateLabel(totalIv.ToString(), 8);
            bstIvLabel.Position = new Vector2(ivCol, row);
            bstIvLabel.AddThemeColorOverride("font_color", UITheme.TextSecondary);
            panel.AddChild(bstIvLabel);
            var bstEvLabel = UITheme.CreateLabel(totalEv.ToString(), 8);
            bstEvLabel.Position = new Vector2(evCol, row);
            bstEvLabel.AddThemeColorOverride("font_color", UITheme.TextSecondary);
            panel.AddChild(bstEvLabel);
        }

        /// <summary>
        /// Draws one stat line and moves row down by rowH through the ref parameter, so consecutive
        /// calls stack the rows 22 px apart.
        /// </summary>
        private void AddStatRow(Panel panel, string statName, int value, int iv, int ev, int baseStat, float? natureMod,
            float labelCol, float valueCol, float ivCol, float evCol, float barCol, float barMaxW, ref float row, float rowH)
        {
            var statLabel = UITheme.CreateLabel(statName, 10);
            statLabel.Position = new Vector2(labelCol, row);
            // A multiplier above 1 tints the name reddish and one below 1 tints it bluish. Exactly
            // 1, or null, leaves the theme colour.
            if (natureMod.HasValue)
            {
                if (natureMod.Value > 1.0f) statLabel.AddThemeColorOverride("font_color", new Color(0.85f, 0.30f, 0.20f, 1f));
                else if (natureMod.Value < 1.0f) statLabel.AddThemeColorOverride("font_color", new Color(0.20f, 0.40f, 0.85f, 1f));
            }
            panel.AddChild(statLabel);

            var valLabel = new GoldLabel(value.ToString(), 10) { Position = new Vector2(valueCol, row) };
            panel.AddChild(valLabel);

            var ivLabel = UITheme.CreateLabel(iv.ToString(), 8);
            ivLabel.Position = new Vector2(ivCol, row + 2);
            // Only the extremes are highlighted: 31 is green and 0 is red. Every other IV keeps
            // the default colour.
            if (iv == 31) ivLabel.AddThemeColorOverride("font_color", new Color(0.10f, 0.70f, 0.30f, 1f));
            else if (iv == 0) ivLabel.AddThemeColorOverride("font_color", new Color(0.80f, 0.25f, 0.20f, 1f));
            panel.AddChild(ivLabel);

            var evLabel = UITheme.CreateLabel(ev.ToString(), 8);
            evLabel.Position = new Vector2(evCol, row + 2);
            if (ev > 0) evLabel.AddThemeColorOverride("font_color", new Color(0.20f, 0.50f, 0.85f, 1f));
            panel.AddChild(evLabel);

            // The bar scales base stat against 255 and is clamped. Base 100 fills 100/255 ≈ 39% of
            // barMaxW, and anything above 255 fills the whole bar.
            float barPct = Mathf.Clamp(baseStat / 255f, 0f, 1f);
            float barW = barMaxW * barPct;
            // Three stacked rects: a border 1 px larger on every side, then the 8 px track, then
            // the fill, which is coloured by base-stat band.
            var barBorder = new ColorRect { Color = UITheme.HpBorder, Position = new Vector2(barCol - 1, row + 3), Size = new Vector2(barMaxW + 2, 10) };
            panel.AddChild(barBorder);
            var barBg = new ColorRect { Color = UITheme.HpBg, Position = new Vector2(barCol, row + 4), Size = new Vector2(barMaxW, 8) };
            panel.AddChild(barBg);
            var barFill = new ColorRect { Color = GetStatBarColor(baseStat), Position = new Vector2(barCol, row + 4), Size = new Vector2(barW, 8) };
            panel.AddChild(barFill);

            row += rowH;
        }

        private void BuildMovesPage()
        {
            _movesPage = new Control();
            AddChild(_movesPage);

            float panelY = PageContentY;
            float moveH = 28;
            // Four 28 px move rows plus 12 px of padding make the panel 124 high. Unlike the other
            // pages, it does not stretch to the bottom.
            float panelH = moveH * 4 + 12;
            var panel = new Panel();
            panel.Position = new Vector2(8, panelY);
            panel.Size = new Vector2(GameConstants.ScreenWidth - 16, panelH);
            panel.AddThemeStyleboxOverride("panel", UITheme.CreatePanelStyle());
            panel.ClipContents = true;
            _movesPage.AddChild(panel);
            UITheme.AddInnerHighlight(panel);
            UITheme.AddGradientOverlay(panel, 0.03f);

            for (int i = 0; i < 4; i++)
            {
                // Reads fixed slots 0–3. A null slot draws a grey "-" in place of the move
                // details.
                var move = _pkmn.Moves[i];
                float moveY = 6 + i * moveH;

                if (move != null)
                {
                    var typeTag = CreateTypeTag(move.Type);
                    typeTag.Position = new Vector2(10, moveY + 2);
                    panel.AddChild(typeTag);

                    var nameLabel = UITheme.CreateLabel(move.MoveName, 10);
                    nameLabel.Position = new Vector2(64, moveY);
                    panel.AddChild(nameLabel);

                    var catLabel = UITheme.CreateLabel(move.Category.ToString(), 8);
                    catLabel.Position = new Vector2(200, moveY + 2);
                    catLabel.AddThemeColorOverride("font_color", UITheme.TextSecondary);
                    panel.AddChild(catLabel);

                    var ppLabel = UITheme.CreateLabel($"PP {move.CurrentPp}/{move.MaxPp}", 8);
                    ppLabel.Position = new Vector2(370, moveY + 2);
                    panel.AddChild(ppLabel);

                    // Zero or negative power or accuracy is shown as "---".
                    string power = move.Power > 0 ? move.Power.ToString() : "---";
                    string acc = move.Accuracy > 0 ? move.Accuracy.ToString() : "---";
                    var statLabel = UITheme.CreateLabel("Pow:" + power + " Acc:" + acc, 8);
                    statLabel.Position = new Vector2(260, moveY + 2);
                    statLabel.AddThemeColorOverride("font_color", UITheme.TextSecondary);
                    panel.AddChild(statLabel);
                }
                else
                {
                    var emptyLabel = UITheme.CreateLabel("-", 10);
                    emptyLabel.Position = new Vector2(64, moveY);
                    emptyLabel.AddThemeColorOverride("font_color", UITheme.TextSecondary);
                    panel.AddChild(emptyLabel);
                }
            }

            // The cursor is a child of the move panel, so the coordinates given in
            // UpdateMoveCursor are relative to that panel.
            _moveCursor = new MenuCursor();
            panel.AddChild(_moveCursor);

            // The detail panel starts 8 px below the 124 px move panel: 74 + 112 + 20 = 206. Its
            // height is 246 − 206 − 4 = 36.
            float detailY = panelY + moveH * 4 + 20;
            _moveDetailPanel = new Panel();
            _moveDetailPanel.Position = new Vector2(8, detailY);
            _moveDetailPanel.Size = new Vector2(GameConstants.ScreenWidth - 16, 246 - detailY - 4);
            _moveDetailPanel.AddThemeStyleboxOverride("panel", UITheme.CreateDialogStyle());
            _movesPage.AddChild(_moveDetailPanel);

            _moveDetailLabel = UITheme.CreateLabel("", 8);
            _moveDetailLabel.Position = new Vector2(8, 6);
            // The label is 12 px shorter than the panel and wraps by word within that width.
            _moveDetailLabel.Size = new Vector2(GameConstants.ScreenWidth - 48, _moveDetailPanel.Size.Y - 12);
            _moveDetailLabel.AutowrapMode = TextServer.AutowrapMode.WordSmart;
            _moveDetailPanel.AddChild(_moveDetailLabel);
        }

        private void UpdateMoveCursor()
        {
            float moveH = 28;
            // Rows are 28 apart from y 6, so the cursor sits 2 px lower than each row at 8 +
            // 28·index. Index 2 gives y 64.
            _moveCursor?.MoveTo(new Vector2(-2, 8 + _selectedMove * moveH));
            UpdateMoveDetail();
        }

        private void UpdateMoveDetail()
        {
            // This can run before the detail label exists only if called before BuildMovesPage, in
            // which case it does nothing.
            if (_moveDetailLabel == null) return;
            var move = _pkmn.Moves[_selectedMove];
            if (move == null) { _moveDetailLabel.Text = ""; return; }
            // The description is looked up by move name. An empty slot or a failed lookup leaves
            // the label blank.
            var data = DataManager.Instance.GetMove(move.MoveName);
            _moveDetailLabel.Text = data?.Description ?? "";
        }

        private void ShowPage(Page page)
        {
            // Exactly one page container is visible at a time. The non-visible pages keep their
            // nodes.
            _infoPage!.Visible = page == Page.Info;
            _statsPage!.Visible = page == Page.Stats;
            _movesPage!.Visible = page == Page.Moves;

            for (int i = 0; i < 3; i++)
            {
                // The active tab is coloured with the cursor colour, and the other two use the
                // secondary text colour.
                _pageTabLabels![i].AddThemeColorOverride("font_color",
                    i == (int)page ? UITheme.CursorColor : UITheme.TextSecondary);
            }

            if (page == Page.Moves)
            {
                // Each time the moves page is entered, the cursor goes back to the first slot and
                // the description is refreshed for that slot.
                _selectedMove = 0;
                UpdateMoveCursor();
            }
        }

        /// <summary>
        /// Writes a grey 8 px label at col1 and a 10 px value at col2 on the same row, then
        /// advances the row by rowH through ref.
        /// </summary>
        private void AddInfoRow(Panel panel, string label, string value, float col1, float col2, ref float row, float rowH)
        {
            var labelNode = UITheme.CreateLabel(label, 8);
            labelNode.Position = new Vector2(col1, row);
            labelNode.AddThemeColorOverride("font_color", UITheme.TextSecondary);
            panel.AddChild(labelNode);
            var valueNode = UITheme.CreateLabel(value, 10);
            valueNode.Position = new Vector2(col2, row);
            panel.AddChild(valueNode);
            row += rowH;
        }

        /// <summary>
        /// Same as AddInfoRow, except the value is drawn with a GoldLabel.
        /// </summary>
        private void AddInfoRowAccent(Panel panel, string label, string value, float col1, float col2, ref float row, float rowH)
        {
            var labelNode = UITheme.CreateLabel(label, 8);
            labelNode.Position = new Vector2(col1, row);
            labelNode.AddThemeColorOverride("font_color", UITheme.TextSecondary);
            panel.AddChild(labelNode);
            var valueNode = new GoldLabel(value, 10) { Position = new Vector2(col2, row) };
            panel.AddChild(valueNode);
            row += rowH;
        }

        /// <summary>
        /// Integer arithmetic truncates at each step before the nature multiplier, and the final
        /// cast truncates again. For example, base 100, IV 31, EV 252, level 50 and multiplier 1.1
        /// give (200+31+63)·50/100 = 147, then +5 = 152, then ·1.1 = 167.2, shown as 167.
        /// </summary>
        private int CalcStat(int baseStat, int iv, int ev, float natureMod)
        {
            return (int)(((2 * baseStat + iv + (ev / 4)) * _pkmn.Level / 100 + 5) * natureMod);
        }

        /// <summary>
        /// Builds a 48×16 rounded tag filled with the type colour, with the type name in upper case
        /// as white 7 px text centred in a 44 px label.
        /// </summary>
        private static Panel CreateTypeTag(DaldedorType type)
        {
            var panel = new Panel { Size = new Vector2(48, 16) };
            var style = new StyleBoxFlat();
            style.BgColor = GetTypeColor(type);
            style.SetCornerRadiusAll(3);
            style.SetBorderWidthAll(0);
            panel.AddThemeStyleboxOverride("panel", style);
            var label = new Label();
            label.Text = type.ToString().ToUpper();
            label.Position = new Vector2(2, -1);
            label.Size = new Vector2(44, 16);
            label.HorizontalAlignment = HorizontalAlignment.Center;
            label.AddThemeColorOverride("font_color", Colors.White);
            label.AddThemeFontSizeOverride("font_size", 7);
            panel.AddChild(label);
            return panel;
        }

        private static Color GetTypeColor(DaldedorType type) => TypeColors.Get(type);

        /// <summary>
        /// Bands are checked from the highest down, so the first match wins: 150+, 100–149, 70–99,
        /// 40–69, and below 40. Base 85 falls in the 70 band and gets its yellow colour.
        /// </summary>
        private static Color GetStatBarColor(int baseStat)
        {
            if (baseStat >= 150) return new Color(0.00f, 0.75f, 0.55f, 1f);
            if (baseStat >= 100) return new Color(0.30f, 0.80f, 0.30f, 1f);
            if (baseStat >= 70) return new Color(0.95f, 0.82f, 0.15f, 1f);
            if (baseStat >= 40) return new Color(0.93f, 0.55f, 0.15f, 1f);
            return new Color(0.90f, 0.25f, 0.20f, 1f);
        }
    }
}
