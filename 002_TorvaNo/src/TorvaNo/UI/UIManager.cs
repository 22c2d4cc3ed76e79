/*
 * Keeps a stack of UIScreen nodes, places each on one of four canvas layers built in _Ready, and
 * sends unhandled input only to the top screen. Pushing deactivates and notifies the old top
 * before the new screen is added and activated. Popping, removing or clearing deactivates screens,
 * frees them, reactivates whatever ends up on top and raises the matching events. A _transitioning
 * flag guards push and pop against re-entry while screen callbacks run. _Ready sets Instance and
 * creates the layers, so it must run before any push.
 */
using Godot;
using System;
using System.Collections.Generic;

namespace TorvaNo.UI
{
    /// <summary>
    /// Manages UI screen stacking and input blocking.
    /// Each screen pushed blocks input below it.
    /// </summary>
    public partial class UIManager : Node
    {
        public static UIManager Instance { get; private set; }

        public event Action<UIScreen> ScreenPushed;
        public event Action<UIScreen> ScreenPopped;
        public event Action AllScreensClosed;

        private readonly Stack<UIScreen> _screenStack = new();
        private CanvasLayer _dialogueLayer;
        private CanvasLayer _menuLayer;
        private CanvasLayer _battleUiLayer;
        private CanvasLayer _transitionLayer;
        private bool _transitioning;

        /// <summary>
        /// False whenever the top screen does not block input, even though screens remain on the
        /// stack.
        /// </summary>
        public bool IsAnyScreenOpen => _screenStack.Count > 0 && _screenStack.Peek().BlocksInput;
        public UIScreen CurrentScreen => _screenStack.Count > 0 ? _screenStack.Peek() : null;

        public override void _Ready()
        {
            Instance = this;
            ProcessMode = ProcessModeEnum.Always; // Process even when game tree is paused

            // Higher layer numbers draw on top, so transitions cover battle UI, battle UI covers
            // menus, and menus cover dialogue.
            _dialogueLayer = CreateCanvasLayer("DialogueLayer", 2);
            _menuLayer = CreateCanvasLayer("MenuLayer", 3);
            _battleUiLayer = CreateCanvasLayer("BattleUILayer", 4);
            _transitionLayer = CreateCanvasLayer("TransitionLayer", 5);

            GD.Print("UIManager: Ready");
        }

        private CanvasLayer CreateCanvasLayer(string name, int layer)
        {
            var cl = new CanvasLayer { Name = name, Layer = layer };
            AddChild(cl);
            return cl;
        }

        public override void _UnhandledInput(InputEvent @event)
        {
            if (_screenStack.Count == 0) return;

            var topScreen = _screenStack.Peek();
            // An inactive top screen gets nothing, and screens below the top never see input here.
            if (topScreen.IsActive)
            {
                topScreen.HandleInput(@event);
                // Marking the event handled stops other nodes from receiving it as unhandled
                // input.
                if (topScreen.BlocksInput)
                    GetViewport().SetInputAsHandled();
            }
        }

        public void PushScreen(UIScreen screen)
        {
            // A push made from OnPushed, TransitionIn, OnCoveredByAnother or a pop callback such
            // as OnBecameTop hits this flag and is logged and dropped, not queued.
            if (_transitioning)
            {
                GD.PrintErr($"[UIManager] PushScreen DROPPED — _transitioning is true! Screen: {screen.GetType().Name}");
                return;
            }
            _transitioning = true;

            // Deactivate current top
            if (_screenStack.Count > 0)
            {
                var currentTop = _screenStack.Peek();
                currentTop.IsActive = false;
                currentTop.OnCoveredByAnother();
            }

            // Add to appropriate layer
            var layer = GetLayer(screen.Layer);
            layer.AddChild(screen);

            // Set screen to fill its layer (needed for PreLoad instantiated nodes)
            screen.SetAnchorsAndOffsetsPreset(Control.LayoutPreset.FullRect);

            _screenStack.Push(screen);
            screen.IsActive = true;
            screen.OnPushed();
            screen.TransitionIn();

            _transitioning = false;
            // Raised after the flag is cleared, so handlers may push or pop again.
            ScreenPushed?.Invoke(screen);
        }

        public void PopScreen()
        {
            if (_screenStack.Count == 0) return;
            // Unlike PushScreen, a pop during a transition is ignored without a log.
            if (_transitioning) return;

            _transitioning = true;
            var screen = _screenStack.Pop();
            screen.IsActive = false;
            screen.OnPopped();
            screen.TransitionOut();

            // The 0.15 second delay gives TransitionOut time to play before the node is freed.
            // IsInstanceValid skips the free if the node is already gone.
            GetTree().CreateTimer(0.15f).Timeout += () =>
            {
                if (GodotObject.IsInstanceValid(screen))
                    screen.QueueFree();
            };

            // Reactivate screen below
            if (_screenStack.Count > 0)
            {
                var newTop = _screenStack.Peek();
                newTop.IsActive = true;
                newTop.OnBecameTop();
            }
            else
            {
                AllScreensClosed?.Invoke();
            }

            _transitioning = false;
            ScreenPopped?.Invoke(screen);
        }

        public void RemoveScreen(UIScreen screen)
        {
            // Does not check _transitioning, and frees at once with no TransitionOut.
            if (!_screenStack.Contains(screen)) return;

            // Remove from stack (rebuild without it)
            var temp = new Stack<UIScreen>();
            // Draining into temp reverses the order and draining back restores it. For stack A, B,
            // C with C on top, removing B puts C then A into temp, then pushes A then C back, so C
            // stays on top. Duplicate entries of the screen are all removed.
            while (_screenStack.Count > 0)
            {
                var s = _screenStack.Pop();
                if (s != screen) temp.Push(s);
            }
            while (temp.Count > 0)
                _screenStack.Push(temp.Pop());

            screen.IsActive = false;
            screen.OnPopped();
            if (GodotObject.IsInstanceValid(screen))
                screen.QueueFree();

            if (_screenStack.Count > 0)
            {
                var newTop = _screenStack.Peek();
                // Removing a screen below the top leaves the already active top alone, so
                // OnBecameTop is not called again.
                if (!newTop.IsActive)
                {
                    newTop.IsActive = true;
                    newTop.OnBecameTop();
                }
            }
            else
            {
                AllScreensClosed?.Invoke();
            }

            ScreenPopped?.Invoke(screen);
        }

        public void PopAllScreens()
        {
            // Frees from the top down with no transition and no ScreenPopped events.
            // AllScreensClosed fires even when the stack was already empty.
            while (_screenStack.Count > 0)
            {
                var screen = _screenStack.Pop();
                screen.IsActive = false;
                screen.OnPopped();
                if (GodotObject.IsInstanceValid(screen))
                    screen.QueueFree();
            }
            AllScreensClosed?.Invoke();
        }

        private CanvasLayer GetLayer(UILayer layer)
        {
            // Any value not listed here falls back to the menu layer.
            return layer switch
            {
                UILayer.Dialogue => _dialogueLayer,
                UILayer.BattleUI => _battleUiLayer,
                UILayer.Transition => _transitionLayer,
                _ => _menuLayer,
            };
        }
    }
}
