/*
 * Plays a full-screen white-flash then fade-to-black sequence while the game is paused, then
 * removes itself. OnPushed builds two viewport-sized rectangles and starts the async sequence,
 * which drives them with timers and a tween and finally pops this screen through UIManager.
 */
using Godot;

namespace TorvaNo.UI
{
    public partial class BattleTransition : UIScreen
    {
        private ColorRect _flashRect;
        private ColorRect _wipeRect;
        private bool _finished;
        public override UILayer Layer => UILayer.Transition;
        public override bool PausesGame => true;

        public override void OnPushed()
        {
            // White flash rectangle
            _flashRect = new ColorRect
            {
                Color = new Color(1f, 1f, 1f, 0f),
                Position = Vector2.Zero,
                Size = new Vector2(UITheme.ViewportW, UITheme.ViewportH),
            };
            AddChild(_flashRect);

            // Black fade overlay
            _wipeRect = new ColorRect
            {
                Color = new Color(0f, 0f, 0f, 0f),
                Position = Vector2.Zero,
                Size = new Vector2(UITheme.ViewportW, UITheme.ViewportH),
            };
            // Added after the flash rect, so the black overlay draws on top of it.
            AddChild(_wipeRect);

            // Async void returns at the first await, so OnPushed finishes while the animation
            // keeps running.
            PlayTransition();
        }

        public override void TransitionIn() { }
        public override void TransitionOut() { }
        public override void HandleInput(InputEvent @event) { }

        // ── Transition Animation ──

        private async void PlayTransition()
        {
            // Phase 1: Three white flashes
            for (int i = 0; i < 3; i++)
            {
                // Each cycle is 0.08 s visible plus 0.06 s hidden, so three cycles take 0.42 s.
                _flashRect.Color = new Color(1f, 1f, 1f, 0.85f);
                // processAlways lets these timers run even though this screen pauses the game.
                await ToSignal(GetTree().CreateTimer(0.08, processAlways: true), SceneTreeTimer.SignalName.Timeout);
                _flashRect.Color = new Color(1f, 1f, 1f, 0f);
                await ToSignal(GetTree().CreateTimer(0.06, processAlways: true), SceneTreeTimer.SignalName.Timeout);
            }

            // Phase 2: Fade to black
            var t = CreateTween();
            // The color:a subpath animates only alpha, from 0 to 1 over 0.3 s.
            t.TweenProperty(_wipeRect, "color:a", 1f, 0.3f)
                .SetTrans(Tween.TransitionType.Quad);

            await ToSignal(t, Tween.SignalName.Finished);

            // Phase 3: Brief black hold, then close
            await ToSignal(GetTree().CreateTimer(0.3, processAlways: true), SceneTreeTimer.SignalName.Timeout);

            _finished = true;
            UIManager.Instance.PopScreen(); // Remove transition
        }
    }
}
