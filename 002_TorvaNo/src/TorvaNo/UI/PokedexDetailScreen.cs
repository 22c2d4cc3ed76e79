/*
 * Shows a detail page for one species taken from a shared list and lets the player step left or
 * right to the nearest neighbouring entry that the player data reports as seen. OnPushed calls
 * BuildUI. BuildUI adds the background and footer once, then builds the header, a middle view and
 * the evolution strip inside a fresh _content container. Rebuild frees that container and calls
 * BuildUI again, so moving between species replaces only the per-species nodes. Whether the
 * species is caught decides the middle view: full stats, info and abilities, or a tinted
 * silhouette with "???" placeholders. The same check decides whether the evolution chain is
 * revealed.
 */
using Godot;
using System.Collections.Generic;
using TorvaNo.Data;
using TorvaNo.Systems;

namespace TorvaNo.UI
{
    /// <summary>
    /// Detailed view of a single Pokémon.
    /// Shows header with name + types, stat bars, info, abilities, and evolution chain.
    /// Navigable with L/R to cycle through all seen species in the dex.
    /// </summary>
    public partial class PokedexDetailScreen : UIScreen
    {
        /// <summary>
        /// The order of this list is the navigation order. BuildUI indexes it with _currentIndex,
        /// so the starting index given to the constructor must be within its bounds.
        /// </summary>
        private readonly List<SpeciesData> _speciesList;
        private readonly PlayerData _player;
        /// <summary>
        /// After construction, only NavigatePrev and NavigateNext change this. They only move it to
        /// an index whose species passes _player.HasSeen. The starting index is used as given.
        /// </summary>
        private int _currentIndex;
        /// <summary>
        /// Holds every node built for the current species. The background and footer are added to
        /// the screen itself, not under this node, so they survive a Rebuild.
        /// </summary>
        private Control _content;
        /// <summary>
        /// Set on the first BuildUI so later rebuilds don't add a second background or a second set
        /// of footer hints.
        /// </summary>
        private bool _initialized;

        public PokedexDetailScreen(List<SpeciesData> speciesList, int index, PlayerData player)
        {
            _speciesList = speciesList;
            _currentIndex = index;
            _player = player;
        }

        /// <summary>
        /// The UI is built when the screen is pushed rather than in the constructor, so
        /// construction only stores the list, index and player.
        /// </summary>
        public override void OnPushed()
        {
            BuildUI();
        }

        public override void TransitionIn()
        {
            // Alpha is forced to 0 first so the tween always fades from fully transparent to
            // opaque over 0.1 seconds.
            Modulate = new Color(1f, 1f, 1f, 0f);
            CreateTween().TweenProperty(this, "modulate:a", 1f, 0.1f);
        }

        public override void TransitionOut()
        {
            // Only alpha is tweened, fading to 0 over 0.08 seconds. Any other action the screen
            // stack takes on removal happens outside this method.
            CreateTween().TweenProperty(this, "modulate:a", 0f, 0.08f);
        }

        public override void HandleInput(InputEvent @event)
        {
            // Left and right step to the nearest seen species and cancel pops this screen. Any
            // other input is ignored.
            if (@event.IsActionPressed("move_left"))
            {
                NavigatePrev();
            }
            else if (@event.IsActionPressed("move_right"))
            {
                NavigateNext();
            }
            else if (@event.IsActionPressed("cancel"))
            {
                UIManager.Instance.PopScreen();
            }
        }

        private void NavigatePrev()
        {
            // Scans backwards from the entry before the current one and skips unseen species. If
            // nothing earlier has been seen, the index and display stay as they are, so there is
            // no wrap-around. Example: at index 5, with 4 and 3 unseen and 2 seen, the index
            // becomes 2.
            for (int i = _currentIndex - 1; i >= 0; i--)
            {
                if (_player.HasSeen(_speciesList[i].Id))
                {
                    _currentIndex = i;
                    Rebuild();
                    break;
                }
            }
        }

        private void NavigateNext()
        {
            // Mirror of NavigatePrev, scanning forwards to the end of the list. It stops at the
            // last seen entry without wrapping to the start.
            for (int i = _currentIndex + 1; i < _speciesList.Count; i++)
            {
                if (_player.HasSeen(_speciesList[i].Id))
                {
                    _currentIndex = i;
                    Rebuild();
                    break;
                }
            }
        }

        private void Rebuild()
        {
            // QueueFree removes the old container at the end of the frame, so for that frame it
            // sits alongside the new one. The field is cleared so BuildUI can assign the
            // replacement.
            if (_content != null)
            {
                _content.QueueFree();
                _content = null;
            }
            BuildUI();
        }

        private void BuildUI()
        {
            // Runs on the first build only. Rebuilds skip straight to the per-species content.
            if (!_initialized)
            {
                _initialized = true;
                ApplyScreenBackground();
                CreateFooterHints("←→ Navigate  X Back");
            }

            // A new container for each build. Every panel below is parented here so one QueueFree
            // clears them all.
            _content = new Control();
            AddChild(_content);

            var species = _speciesList[_currentIndex];
            // Read once here and passed on. The header also checks it itself when drawing the
            // caught marker.
            bool isCaught = _player.HasCaught(species.Id);

            BuildHeader(species);

            if (isCaught)
            {
                BuildCaughtView(species);
            }
            else
            {
                BuildSeenView(species);
            }

            BuildEvolution(species, isCaught);
        }

        /// <summary>GameBoy panel with name, types, and index number.</summary>
        private void BuildHeader(SpeciesData species)
        {
            // The header spans x 8 to 472 at a height of 28. The middle panels start at y 40 and
            // the evolution strip starts at y 210.
            float panelX = 8f;
            float panelY = 8f;
            float panelW = 464f;

            var panel = new Panel();
            panel.Position = new Vector2(panelX, panelY);
            panel.Size = new Vector2(panelW, 28);
            panel.AddThemeStyleboxOverride("panel", UITheme.CreateHeaderStyle());
            panel.ClipContents = true;
            _content.AddChild(panel);
            UITheme.AddInnerHighlight(panel, 4f);

            // Title
            var titleLabel = UITheme.CreateLabel("POKéDEX", 12);
            titleLabel.Position = new Vector2(10, 5);
            panel.AddChild(titleLabel);

            // Nav arrows
            var leftArrow = UITheme.CreateLabel("◀", 8);
            leftArrow.Position = new Vector2(70, 8);
            leftArrow.AddThemeColorOverride("font_color", UITheme.TextSecondary);
            panel.AddChild(leftArrow);

            var rightArrow = UITheme.CreateLabel("▶", 8);
            // The right arrow sits at 464 - 18 = 446 and the caught marker at 464 - 42 = 422, both
            // measured from the panel's left edge.
            rightArrow.Position = new Vector2(panelW - 18, 8);
            rightArrow.AddThemeColorOverride("font_color", UITheme.TextSecondary);
            panel.AddChild(rightArrow);

            // Species number
            var numLabel = UITheme.CreateLabel($"#{species.Id:D3}", 10);
            numLabel.Position = new Vector2(86, 5);
            panel.AddChild(numLabel);

            // Species name
            var nameLabel = UITheme.CreateLabel(species.Name, 12);
            nameLabel.Position = new Vector2(128, 5);
            panel.AddChild(nameLabel);

            // Type tags on right side
            float typeX = 240;
            // Type tags are 48 wide and advance by 54, leaving a 6-pixel gap. The first tag starts
            // at 240 and a second at 294.
            if (species.Types != null)
            {
                foreach (var type in species.Types)
                {
                    var tag = CreateTypeTag(type);
                    tag.Position = new Vector2(typeX, 5);
                    panel.AddChild(tag);
                    typeX += 54;
                }
            }

            // Caught indicator
            if (_player.HasCaught(species.Id))
            {
                var caughtMark = UITheme.CreateLabel("●", 10);
                caughtMark.Position = new Vector2(panelW - 42, 5);
                caughtMark.AddThemeColorOverride("font_color", UITheme.CursorColor);
                panel.AddChild(caughtMark);
            }
        }

        /// <summary>Stats + info + sprite view for caught Pokémon.</summary>
        private void BuildCaughtView(SpeciesData species)
        {
            // === LEFT PANEL: Base Stats ===
            var statsPanel = new Panel();
            statsPanel.Position = new Vector2(8, 40);
            statsPanel.Size = new Vector2(224, 166);
            statsPanel.AddThemeStyleboxOverride("panel", UITheme.CreatePanelStyle());
            statsPanel.ClipContents = true;
            _content.AddChild(statsPanel);
            UITheme.AddInnerHighlight(statsPanel, 3);
            UITheme.AddGradientOverlay(statsPanel, 0.03f);

            var statsTitle = UITheme.CreateLabel("Base Stats", 8);
            statsTitle.Position = new Vector2(8, 4);
            statsTitle.AddThemeColorOverride("font_color", UITheme.TextSecondary);
            statsPanel.AddChild(statsTitle);

            // Each AddStatBar call advances row by rowH (20). Starting at 18, six stats leave row
            // at 138, and the extra 4 puts the BST line at 142.
            float row = 18;
            float nameCol = 8, valCol = 60, barCol = 92, barMaxW = 120, rowH = 20;

            AddStatBar(statsPanel, "HP", species.BaseStats.Hp, nameCol, valCol, barCol, barMaxW, ref row, rowH);
            AddStatBar(statsPanel, "Attack", species.BaseStats.Attack, nameCol, valCol, barCol, barMaxW, ref row, rowH);
            AddStatBar(statsPanel, "Defense", species.BaseStats.Defense, nameCol, valCol, barCol, barMaxW, ref row, rowH);
            AddStatBar(statsPanel, "Sp.Atk", species.BaseStats.SpAttack, nameCol, valCol, barCol, barMaxW, ref row, rowH);
            AddStatBar(statsPanel, "Sp.Def", species.BaseStats.SpDefense, nameCol, valCol, barCol, barMaxW, ref row, rowH);
            AddStatBar(statsPanel, "Speed", species.BaseStats.Speed, nameCol, valCol, barCol, barMaxW, ref row, rowH);

            // Total — gold for BST total
            row += 4;
            // The total is the plain sum of the six base stats, drawn in a GoldLabel beside the
            // "BST" caption.
            int bst = species.BaseStats.Hp + species.BaseStats.Attack + species.BaseStats.Defense +
                      species.BaseStats.SpAttack + species.BaseStats.SpDefense + species.BaseStats.Speed;
            var bstLabel = UITheme.CreateLabel("BST", 8);
            bstLabel.Position = new Vector2(nameCol, row);
            bstLabel.AddThemeColorOverride("font_color", UITheme.TextSecondary);
            statsPanel.AddChild(bstLabel);
            var bstValue = new GoldLabel(bst.ToString(), 10);
            bstValue.Position = new Vector2(valCol, row);
            statsPanel.AddChild(bstValue);

            // === RIGHT PANEL: Info ===
            var infoPanel = new Panel();
            infoPanel.Position = new Vector2(236, 40);
            infoPanel.Size = new Vector2(236, 166);
            infoPanel.AddThemeStyleboxOverride("panel", UITheme.CreatePanelStyle());
            infoPanel.ClipContents = true;
            _content.AddChild(infoPanel);
            UITheme.AddInnerHighlight(infoPanel, 3);
            UITheme.AddGradientOverlay(infoPanel, 0.03f);

            // Sprite top-right corner
            float spriteSize = 64;
            // The sprite is pinned to the top-right corner: x = 236 - 64 - 4 = 168. It is scaled
            // to fit 64x64 while keeping its aspect ratio.
            var spriteRect = new TextureRect
            {
                Position = new Vector2(infoPanel.Size.X - spriteSize - 4, 2),
                Size = new Vector2(spriteSize, spriteSize),
                ExpandMode = TextureRect.ExpandModeEnum.IgnoreSize,
                StretchMode = TextureRect.StretchModeEnum.KeepAspectCentered
            };
            // Nearest filtering keeps the scaled sprite from being blurred.
            spriteRect.TextureFilter = CanvasItem.TextureFilterEnum.Nearest;
            // If there is no cache instance, Texture is left null and the rect draws nothing.
            spriteRect.Texture = BattleSpriteCache.Instance?.GetFrontSprite(species.Id);
            infoPanel.AddChild(spriteRect);

            // Info rows start at 6 and advance by 16. After the six rows through Egg Groups,
            // infoRow is 102. The abilities title then lands at 108 and the first ability at 122.
            float infoRow = 6;
            float infoLabelX = 8, infoValueX = 100, infoRowH = 16;

            AddInfoRow(infoPanel, "Height", $"{species.Height:F1} m", infoLabelX, infoValueX, ref infoRow, infoRowH);
            AddInfoRow(infoPanel, "Weight", $"{species.Weight:F1} kg", infoLabelX, infoValueX, ref infoRow, infoRowH);
            AddInfoRow(infoPanel, "Catch Rate", species.CatchRate.ToString(), infoLabelX, infoValueX, ref infoRow, infoRowH);
            AddInfoRow(infoPanel, "Growth", FormatGrowthRate(species.GrowthRate), infoLabelX, infoValueX, ref infoRow, infoRowH);

            // Gender
            string genderText;
            if (species.IsGenderless) genderText = "Genderless";
            else
            {
                // GenderRatio is treated as the female percentage and the male share is its
                // complement. A ratio of 25 shows as "75% M / 25% F".
                float male = 100f - species.GenderRatio;
                genderText = $"{male:F0}% M / {species.GenderRatio:F0}% F";
            }
            AddInfoRow(infoPanel, "Gender", genderText, infoLabelX, infoValueX, ref infoRow, infoRowH);

            // A null or empty egg-group array is shown as "---" rather than as a blank value.
            string eggGroups = species.EggGroups != null && species.EggGroups.Length > 0
                ? string.Join(", ", species.EggGroups) : "---";
            AddInfoRow(infoPanel, "Egg Groups", eggGroups, infoLabelX, infoValueX, ref infoRow, infoRowH);

            // Abilities
            infoRow += 6;
            var abilTitle = UITheme.CreateLabel("Abilities", 8);
            abilTitle.Position = new Vector2(infoLabelX, infoRow);
            abilTitle.AddThemeColorOverride("font_color", UITheme.TextSecondary);
            infoPanel.AddChild(abilTitle);
            infoRow += 14;

            // Each listed ability takes a 14-pixel line, indented 6. The hidden ability, if
            // present, follows in a smaller font tinted with StatusPoison.
            if (species.Abilities != null)
            {
                foreach (var ability in species.Abilities)
                {
                    var abLabel = UITheme.CreateLabel(ability, 10);
                    abLabel.Position = new Vector2(infoLabelX + 6, infoRow);
                    infoPanel.AddChild(abLabel);
                    infoRow += 14;
                }
            }
            if (!string.IsNullOrEmpty(species.HiddenAbility))
            {
                var hiddenLabel = UITheme.CreateLabel(species.HiddenAbility + " (Hidden)", 8);
                hiddenLabel.Position = new Vector2(infoLabelX + 6, infoRow);
                hiddenLabel.AddThemeColorOverride("font_color", UITheme.StatusPoison);
                infoPanel.AddChild(hiddenLabel);
            }
        }

        /// <summary>Large centered silhouette view for seen-only Pokémon.</summary>
        private void BuildSeenView(SpeciesData species)
        {
            // The seen-only panel has the same width as the header, 464, and fills the area the
            // two caught-view panels would occupy.
            var panel = new Panel();
            panel.Position = new Vector2(8, 40);
            panel.Size = new Vector2(464, 166);
            panel.AddThemeStyleboxOverride("panel", UITheme.CreatePanelStyle());
            panel.ClipContents = true;
            _content.AddChild(panel);
            UITheme.AddInnerHighlight(panel, 3);

            // Large sprite centered top
            var sprite = BattleSpriteCache.Instance?.GetFrontSprite(species.Id);
            // The 80x80 sprite is centred horizontally at x = (464 - 80) / 2 = 192.
            var spriteRect = new TextureRect
            {
                Position = new Vector2((panel.Size.X - 80) / 2f, 8),
                Size = new Vector2(80, 80),
                ExpandMode = TextureRect.ExpandModeEnum.IgnoreSize,
                StretchMode = TextureRect.StretchModeEnum.KeepAspectCentered,
                Texture = sprite
            };
            spriteRect.TextureFilter = CanvasItem.TextureFilterEnum.Nearest;
            // Silhouette tint
            spriteRect.Modulate = new Color(0.1f, 0.1f, 0.15f, 0.6f);
            panel.AddChild(spriteRect);

            // Name
            var nameLabel = UITheme.CreateLabel(species.Name, 12);
            // The name label spans the whole panel width, so centre alignment centres the text,
            // drawn over the silhouette.
            nameLabel.Position = new Vector2(0, 20);
            nameLabel.Size = new Vector2(464, 20);
            nameLabel.HorizontalAlignment = HorizontalAlignment.Center;
            panel.AddChild(nameLabel);

            // Type tags
            float typeY = 48;
            // Two tags start at 178 and end at 280, close to the panel centre of 232. A single tag
            // starts at 208, so its middle is exactly 232. A third tag would continue to the right
            // by 54.
            float typeX = 178;
            if (species.Types != null)
            {
                if (species.Types.Length == 1) typeX = 208;
                foreach (var type in species.Types)
                {
                    var tag = CreateTypeTag(type);
                    tag.Position = new Vector2(typeX, typeY);
                    panel.AddChild(tag);
                    typeX += 54;
                }
            }

            // Message
            var msgLabel = UITheme.CreateLabel("Catch this Pokémon to see more details!", 10);
            msgLabel.Position = new Vector2(0, 100);
            msgLabel.Size = new Vector2(464, 20);
            msgLabel.HorizontalAlignment = HorizontalAlignment.Center;
            msgLabel.AddThemeColorOverride("font_color", UITheme.TextSecondary);
            panel.AddChild(msgLabel);

            // Limited info
            float row = 130;
            // Height and weight are always hidden as "???" for seen-only species, unlike the
            // caught view, which formats the real values.
            var heightLabel = UITheme.CreateLabel("Height: ???", 8);
            heightLabel.Position = new Vector2(172, row);
            heightLabel.AddThemeColorOverride("font_color", UITheme.TextSecondary);
            panel.AddChild(heightLabel);

            var weightLabel = UITheme.CreateLabel("Weight: ???", 8);
            weightLabel.Position = new Vector2(252, row);
            weightLabel.AddThemeColorOverride("font_color", UITheme.TextSecondary);
            panel.AddChild(weightLabel);
        }

        /// <summary>Evolution chain panel at the bottom.</summary>
        private void BuildEvolution(SpeciesData species, bool isCaught)
        {
            // Starts at y 210, just below the middle panels, which end at 40 + 166 = 206.
            float evoY = 210;
            float panelW = 464f;

            var evoPanel = new Panel();
            evoPanel.Position = new Vector2(8f, evoY);
            evoPanel.Size = new Vector2(panelW, 28);
            evoPanel.AddThemeStyleboxOverride("panel", UITheme.CreatePanelStyle());
            evoPanel.ClipContents = true;
            _content.AddChild(evoPanel);
            UITheme.AddInnerHighlight(evoPanel, 3);

            // Species that are not caught get a fixed "???" line and no chain lookup.
            if (!isCaught)
            {
                var questionLabel = UITheme.CreateLabel("Evolution: ???", 8);
                questionLabel.Position = new Vector2(8, 6);
                questionLabel.AddThemeColorOverride("font_color", UITheme.TextSecondary);
                evoPanel.AddChild(questionLabel);
                return;
            }

            if (species.Evolution == null || species.Evolution.Length == 0)
            {
                var noEvoLabel = UITheme.CreateLabel("Does not evolve", 8);
                noEvoLabel.Position = new Vector2(8, 6);
                noEvoLabel.AddThemeColorOverride("font_color", UITheme.TextSecondary);
                evoPanel.AddChild(noEvoLabel);
                return;
            }

            // x advances by estimated text widths: 5 pixels per name character plus 6. For
            // example, a 7-letter name moves x from 8 to 49.
            float x = 8;
            var nameLabel = UITheme.CreateLabel(species.Name, 8);
            nameLabel.Position = new Vector2(x, 6);
            evoPanel.AddChild(nameLabel);
            x += species.Name.Length * 5 + 6;

            // Both paths through the loop body end in break, so only the first entry of
            // species.Evolution is drawn. It is followed at most one step further through that
            // target's first entry, so the strip shows at most three names.
            foreach (var evo in species.Evolution)
            {
                // When GetSpecies returns null, the target is shown as "#" plus its id instead of
                // a name.
                var targetSpecies = DataManager.Instance.GetSpecies(evo.To);
                string targetName = targetSpecies?.Name ?? $"#{evo.To}";
                string trigger = FormatEvolutionTrigger(evo);

                var arrowLabel = UITheme.CreateLabel("→" + trigger + "→", 8);
                arrowLabel.Position = new Vector2(x, 6);
                arrowLabel.AddThemeColorOverride("font_color", UITheme.TextSecondary);
                evoPanel.AddChild(arrowLabel);
                // The arrow label is estimated at 4 pixels per trigger character plus 20 for the
                // two arrows and the spacing. "Lv16" advances x by 36.
                x += trigger.Length * 4 + 20;

                var targetLabel = UITheme.CreateLabel(targetName, 8);
                targetLabel.Position = new Vector2(x, 6);
                evoPanel.AddChild(targetLabel);
                x += targetName.Length * 5 + 6;

                // Stops after the first step when the target is unknown or has no evolutions of
                // its own.
                if (targetSpecies?.Evolution == null || targetSpecies.Evolution.Length == 0)
                    break;

                // Only the target's first evolution entry is followed, even when it has several.
                var nextEvo = targetSpecies.Evolution[0];
                var nextTarget = DataManager.Instance.GetSpecies(nextEvo.To);
                string nextName = nextTarget?.Name ?? $"#{nextEvo.To}";
                string nextTrigger = FormatEvolutionTrigger(nextEvo);

                var nextArrow = UITheme.CreateLabel("→" + nextTrigger + "→", 8);
                nextArrow.Position = new Vector2(x, 6);
                nextArrow.AddThemeColorOverride("font_color", UITheme.TextSecondary);
                evoPanel.AddChild(nextArrow);
                x += nextTrigger.Length * 4 + 20;

                var nextLabel = UITheme.CreateLabel(nextName, 8);
                nextLabel.Position = new Vector2(x, 6);
                evoPanel.AddChild(nextLabel);
                break;
            }
        }

        /// <summary>
        /// Draws one labelled bar and advances the shared row by rowH. This makes the caller's rows
        /// stack in the order of the calls.
        /// </summary>
        private void AddStatBar(Panel panel, string statName, int value,
            float nameCol, float valCol, float barCol, float barMaxW, ref float row, float rowH)
        {
            var nameLabel = UITheme.CreateLabel(statName, 8);
            nameLabel.Position = new Vector2(nameCol, row + 2);
            panel.AddChild(nameLabel);

            var valueLabel = UITheme.CreateLabel(value.ToString(), 8);
            valueLabel.Position = new Vector2(valCol, row + 2);
            panel.AddChild(valueLabel);

            // Values are scaled against 255 and clamped, so anything above 255 fills the bar and
            // anything negative leaves it empty. A base of 100 gives 100 / 255 ≈ 0.39 of 120,
            // about 47 pixels.
            float barValue = Mathf.Clamp(value / 255f, 0f, 1f);

            // The border is 1 pixel larger on every side than the 120x7 background, giving a 122x9
            // frame behind it.
            var barBorder = new ColorRect
            {
                Color = UITheme.HpBorder,
                Position = new Vector2(barCol - 1, row + 4),
                Size = new Vector2(barMaxW + 2, 9)
            };
            panel.AddChild(barBorder);

            var barBg = new ColorRect
            {
                Color = UITheme.HpBg,
                Position = new Vector2(barCol, row + 5),
                Size = new Vector2(barMaxW, 7)
            };
            panel.AddChild(barBg);

            // The fill is drawn last so it covers the background. Its colour comes from the stat
            // value, not from the clamped fraction.
            var barFill = new ColorRect
            {
                Color = GetStatBarColor(value),
                Position = new Vector2(barCol, row + 5),
                Size = new Vector2(barMaxW * barValue, 7)
            };
            panel.AddChild(barFill);

            row += rowH;
        }

        private void AddInfoRow(Panel panel, string label, string value,
            float labelX, float valueX, ref float row, float rowH)
        {
            // The label uses the secondary colour and the value keeps the default colour. Both
            // share the same row before it advances.
            var labelNode = UITheme.CreateLabel(label, 8);
            labelNode.Position = new Vector2(labelX, row);
            labelNode.AddThemeColorOverride("font_color", UITheme.TextSecondary);
            panel.AddChild(labelNode);

            var valueNode = UITheme.CreateLabel(value, 8);
            valueNode.Position = new Vector2(valueX, row);
            panel.AddChild(valueNode);

            row += rowH;
        }

        /// <summary>
        /// Each tag is a 48x16 rounded panel filled with the type's colour. It carries a white,
        /// 7-point, uppercase copy of the enum name.
        /// </summary>
        private static Panel CreateTypeTag(DaldedorType type)
        {
            var tag = new Panel();
            tag.Size = new Vector2(48, 16);
            var style = new StyleBoxFlat();
            style.BgColor = GetTypeColor(type);
            style.SetCornerRadiusAll(3);
            style.SetBorderWidthAll(0);
            tag.AddThemeStyleboxOverride("panel", style);

            var typeLabel = new Label();
            typeLabel.Text = type.ToString().ToUpper();
            // The label is inset 2 pixels and raised 1 pixel to sit centred inside the 16-pixel
            // tag.
            typeLabel.Position = new Vector2(2, -1);
            typeLabel.Size = new Vector2(44, 16);
            typeLabel.HorizontalAlignment = HorizontalAlignment.Center;
            typeLabel.AddThemeColorOverride("font_color", Colors.White);
            typeLabel.AddThemeFontSizeOverride("font_size", 7);
            tag.AddChild(typeLabel);

            return tag;
        }

        private static string FormatEvolutionTrigger(EvolutionEntry evo)
        {
            // Checks run in order and the first match wins. A "level" trigger with Level 0 falls
            // through to the last line and shows as "level". Level 16 shows "Lv16". An item
            // trigger shows the item string as stored, and a null trigger shows "???".
            if (evo.Trigger == "level" && evo.Level > 0) return $"Lv{evo.Level}";
            if (evo.Trigger == "item" && !string.IsNullOrEmpty(evo.Item)) return evo.Item;
            if (evo.Trigger == "trade") return string.IsNullOrEmpty(evo.HeldItem) ? "Trade" : "Trade(" + evo.HeldItem + ")";
            if (evo.Trigger == "friendship") return string.IsNullOrEmpty(evo.TimeOfDay) ? "Friendship" : "Friend(" + evo.TimeOfDay + ")";
            return evo.Trigger ?? "???";
        }

        private static string FormatGrowthRate(string rate)
        {
            // Only the two multi-word rate names get a space inserted. Any other string passes
            // through unchanged, and null becomes "---".
            switch (rate)
            {
                case "MediumFast": return "Medium Fast";
                case "MediumSlow": return "Medium Slow";
                default: return rate ?? "---";
            }
        }

        private static Color GetStatBarColor(int baseStat)
        {
            // Thresholds are checked from high to low, so each value gets the colour of the
            // highest band it reaches: 150+, 100–149, 70–99, 40–69, then below 40. A base of 85
            // falls in the 70 band and gets the yellow shade.
            if (baseStat >= 150) return new Color(0.0f, 0.75f, 0.55f);
            if (baseStat >= 100) return new Color(0.3f, 0.8f, 0.3f);
            if (baseStat >= 70) return new Color(0.95f, 0.82f, 0.15f);
            if (baseStat >= 40) return new Color(0.93f, 0.55f, 0.15f);
            return new Color(0.9f, 0.25f, 0.2f);
        }

        /// <summary>
        /// Kept as a separate helper so CreateTypeTag doesn't depend directly on where type colours
        /// are stored.
        /// </summary>
        private static Color GetTypeColor(DaldedorType type) => TypeColors.Get(type);
    }
}
