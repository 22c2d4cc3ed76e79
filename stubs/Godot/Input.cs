// Stand-in for the Godot engine: Input, InputMap and input events; the host feeds events through Input.ParseInputEvent.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Godot
{
    public enum Key : long
    {
        None = 0, Space = 32, BracketLeft = 91, BracketRight = 93,
        Key0 = 48, Key1, Key2, Key3, Key4, Key5, Key6, Key7, Key8, Key9,
        A = 65, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Escape = 4194305, Tab = 4194306, Backtab = 4194307, Backspace = 4194308, Enter = 4194309, KpEnter = 4194310,
        Insert = 4194311, Delete = 4194312, Pause = 4194313, Print = 4194314, Home = 4194317, End = 4194318,
        Left = 4194319, Up = 4194320, Right = 4194321, Down = 4194322, Pageup = 4194323, Pagedown = 4194324,
        Shift = 4194325, Ctrl = 4194326, Alt = 4194328,
        F1 = 4194332, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
    }

    public enum MouseButton : long { None = 0, Left = 1, Right = 2, Middle = 3, WheelUp = 4, WheelDown = 5 }

    public class InputEvent : Resource
    {
        public virtual bool IsPressed() => false;
        public virtual bool IsEcho() => false;

        /// <summary>Whether this event presses a key of <paramref name="action"/> (echo only if allowed).</summary>
        public bool IsActionPressed(StringName action, bool allowEcho = false, bool exactMatch = false) =>
            IsPressed() && (allowEcho || !IsEcho()) && InputMap.EventMatches(action, this);

        public bool IsActionReleased(StringName action, bool exactMatch = false) => !IsPressed() && InputMap.EventMatches(action, this);
        public bool IsAction(StringName action, bool exactMatch = false) => InputMap.EventMatches(action, this);

        /// <summary>Whether this event and an action's event are the same key or button.</summary>
        internal virtual bool SameInput(InputEvent other) => false;
    }

    public class InputEventFromWindow : InputEvent { }
    public class InputEventWithModifiers : InputEventFromWindow
    {
        public bool ShiftPressed { get; set; }
        public bool CtrlPressed { get; set; }
        public bool AltPressed { get; set; }
    }

    public class InputEventKey : InputEventWithModifiers
    {
        public Key Keycode { get; set; }
        public Key PhysicalKeycode { get; set; }
        public bool Pressed { get; set; }
        public bool Echo { get; set; }
        public override bool IsPressed() => Pressed;
        public override bool IsEcho() => Echo;
        internal override bool SameInput(InputEvent other) => other is InputEventKey k &&
            ((k.Keycode != Key.None && (k.Keycode == Keycode || k.Keycode == PhysicalKeycode)) ||
             (k.PhysicalKeycode != Key.None && (k.PhysicalKeycode == PhysicalKeycode || k.PhysicalKeycode == Keycode)));
        public override string ToString() => $"InputEventKey: {(Keycode != Key.None ? Keycode : PhysicalKeycode)} {(Pressed ? "pressed" : "released")}";
    }

    public class InputEventMouse : InputEventWithModifiers
    {
        public Vector2 Position { get; set; }
        public Vector2 GlobalPosition { get; set; }
    }

    public class InputEventMouseButton : InputEventMouse
    {
        public MouseButton ButtonIndex { get; set; }
        public bool Pressed { get; set; }
        public bool DoubleClick { get; set; }
        public override bool IsPressed() => Pressed;
        internal override bool SameInput(InputEvent other) => other is InputEventMouseButton b && b.ButtonIndex == ButtonIndex;
    }

    public class InputEventMouseMotion : InputEventMouse
    {
        public Vector2 Relative { get; set; }
    }

    public static class InputMap
    {
        private static readonly Dictionary<string, List<InputEvent>> _actions = new();

        public static bool HasAction(StringName action) => _actions.ContainsKey(action);
        public static void AddAction(StringName action, float deadzone = 0.5f) { if (!_actions.ContainsKey(action)) _actions[action] = new List<InputEvent>(); }
        public static void EraseAction(StringName action) { _actions.Remove(action); }
        public static void ActionAddEvent(StringName action, InputEvent @event)
        {
            if (!_actions.TryGetValue(action, out var list)) { GD.PrintErr($"Request for nonexistent InputMap action '{action}'."); return; }
            if (!list.Any(e => e.SameInput(@event))) list.Add(@event);
        }
        public static void ActionEraseEvent(StringName action, InputEvent @event) { if (_actions.TryGetValue(action, out var list)) list.RemoveAll(e => e.SameInput(@event)); }
        public static void ActionEraseEvents(StringName action) { if (_actions.TryGetValue(action, out var list)) list.Clear(); }
        public static Collections.Array<InputEvent> ActionGetEvents(StringName action) =>
            _actions.TryGetValue(action, out var list) ? new Collections.Array<InputEvent>(list) : new Collections.Array<InputEvent>();
        public static Collections.Array<StringName> GetActions() => new(_actions.Keys.Select(k => new StringName(k)));

        internal static bool EventMatches(StringName action, InputEvent ev) =>
            action != null && _actions.TryGetValue(action, out var list) && list.Any(e => e.SameInput(ev));

        internal static IEnumerable<string> ActionsOf(InputEvent ev) => _actions.Where(kv => kv.Value.Any(e => e.SameInput(ev))).Select(kv => kv.Key);
    }

    /// <summary>Action state: which actions are held, and which were pressed or released this frame.</summary>
    public static class Input
    {
        private static readonly List<InputEvent> _buffer = new();
        private static readonly Dictionary<string, int> _held = new();
        private static readonly Dictionary<string, ulong> _pressedFrame = new();
        private static readonly Dictionary<string, ulong> _releasedFrame = new();

        /// <summary>Queues an event as if it came from a device; the main loop delivers it on its next frame.</summary>
        public static void ParseInputEvent(InputEvent @event) { lock (_buffer) _buffer.Add(@event); }

        internal static List<InputEvent> TakeBuffered()
        {
            lock (_buffer) { var list = _buffer.ToList(); _buffer.Clear(); return list; }
        }

        private static ulong Frame => SceneTree.Current?.FrameCount ?? 0;

        internal static void Apply(InputEvent ev)
        {
            if (ev.IsEcho()) return;
            foreach (var action in InputMap.ActionsOf(ev))
            {
                _held.TryGetValue(action, out int count);
                if (ev.IsPressed())
                {
                    if (count == 0) _pressedFrame[action] = Frame;
                    _held[action] = count + 1;
                }
                else if (count > 0)
                {
                    _held[action] = count - 1;
                    if (count == 1) _releasedFrame[action] = Frame;
                }
            }
        }

        public static bool IsActionPressed(StringName action, bool exactMatch = false) => _held.TryGetValue(action, out int c) && c > 0;
        public static bool IsActionJustPressed(StringName action, bool exactMatch = false) =>
            _pressedFrame.TryGetValue(action, out var f) && f == Frame && IsActionPressed(action);
        public static bool IsActionJustReleased(StringName action, bool exactMatch = false) =>
            _releasedFrame.TryGetValue(action, out var f) && f == Frame && !IsActionPressed(action);
        public static float GetActionStrength(StringName action, bool exactMatch = false) => IsActionPressed(action) ? 1f : 0f;
    }
}
