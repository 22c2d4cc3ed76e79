/*
 * Slides a centered name plate down from above the top edge of the screen, holds it there, slides
 * it back up, then removes the screen from the UI manager. It sits on the dialogue layer and
 * neither pauses the game nor takes input. OnPushed builds the panel and label and starts the
 * async animation, and the transition and input hooks do nothing.
 */
using Godot;

namespace TorvaNo.UI
{
    public partial class LocationBanner : UIScreen
    {
        private readonly string _locationName;
        private Panel _banner;

        public override UILayer Layer => UILayer.Dialogue;
        public override bool PausesGame => false;
        public override bool BlocksInput => false;

        public LocationBanner(string locationName) => _locationName = locationName;

        public override void OnPushed()
        {
            MouseFilter = MouseFilterEnum.Ignore;

            float w = 160, h = 24;
            // Centers the plate horizontally; for example, a viewport 480 wide would give (480 -
            // 160) / 2 = 160.
            float xPos = (UITheme.ViewportW - w) / 2;

            _banner = new Panel();
            // Starting at y = -h puts the plate just above the top edge, so the slide-in tween is
            // what first brings it into view.
            _banner.Position = new Vector2(xPos, -h);
            _banner.Size = new Vector2(w, h);
            _banner.MouseFilter = MouseFilterEnum.Ignore;

            var style = new StyleBoxFlat();
            style.BgColor = new Color(UITheme.PanelBg, 0.9f);
            style.SetCornerRadiusAll(5);
            style.SetBorderWidthAll(1);
            style.BorderColor = UITheme.PanelBorder;
            style.BorderWidthBottom = 2;
            style.ShadowColor = UITheme.ShadowDrop;
            style.ShadowSize = 3;
            style.ShadowOffset = new Vector2(0, 2);
            style.ExpandMarginBottom = 5;
            _banner.AddThemeStyleboxOverride("panel", style);
            // Clipping keeps the inner highlight and the label inside the panel's rounded bounds.
            _banner.ClipContents = true;
            AddChild(_banner);

            UITheme.AddInnerHighlight(_banner, 3);

            var label = UITheme.CreateLabel(_locationName, 10);
            label.AddThemeColorOverride("font_color", UITheme.AccentGold);
            label.HorizontalAlignment = HorizontalAlignment.Center;
            // A 4-pixel top offset with height h - 8 = 16 centers the text vertically within the
            // 24-pixel plate.
            label.Position = new Vector2(0, 4);
            label.Size = new Vector2(w, h - 8);
            _banner.AddChild(label);

            PlayAnimation();
        }

        public override void TransitionIn() { }
        public override void TransitionOut() { }
        public override void HandleInput(InputEvent @event) { }

        private async void PlayAnimation()
        {
            var tween = CreateTween();
            // Slides down to y = 6 over 0.2 seconds, easing out so the plate decelerates as it
            // settles.
            tween.TweenProperty(_banner, "position:y", 6f, 0.2f)
                .SetTrans(Tween.TransitionType.Quad)
                .SetEase(Tween.EaseType.Out);
            await ToSignal(tween, Tween.SignalName.Finished);

            // Holds the plate on screen for 2 seconds before it leaves.
            await ToSignal(GetTree().CreateTimer(2.0), SceneTreeTimer.SignalName.Timeout);

            var outTween = CreateTween();
            // Sliding to -30, past -h (-24), moves the plate and its shadow fully off screen.
            outTween.TweenProperty(_banner, "position:y", -30f, 0.2f)
                .SetTrans(Tween.TransitionType.Quad)
                .SetEase(Tween.EaseType.In);
            await ToSignal(outTween, Tween.SignalName.Finished);

            // The screen may already have left the tree during the awaits, so RemoveScreen is only
            // called while it is still attached.
            if (IsInsideTree()) UIManager.Instance.RemoveScreen(this);
        }
    }
}
