// Stand-in for the Godot engine: Input, InputMap and input events; the host feeds events through Input.ParseInputEvent.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Godot
{
    /// <summary>The engine's key codes (its values) for the keys the game names.</summary>
    public enum Key : long
    {
        None = 0, Space = 32, Bracketleft = 91, Bracketright = 93,
        A = 65, D = 68, E = 69, F = 70, Q = 81, R = 82, S = 83, W = 87, X = 88, Y = 89, Z = 90,
        Escape = 4194305, Tab = 4194306, Backspace = 4194308, Enter = 4194309,
        Left = 4194319, Up = 4194320, Right = 4194321, Down = 4194322, Shift = 4194325,
        F1 = 4194332, F5 = 4194336,
    }

    public enum MouseButton : long { Left = 1 }

    public class InputEvent : Resource
    {
        internal virtual bool IsPressed() => false;
        internal virtual bool IsEcho() => false;

        /// <summary>Whether this event presses a key of <paramref name="action"/> (echo only if allowed).</summary>
        public bool IsActionPressed(StringName action, bool allowEcho = false, bool exactMatch = false) =>
            IsPressed() && (allowEcho || !IsEcho()) && InputMap.EventMatches(action, this);

        /// <summary>Whether this event and an action's event are the same key or button.</summary>
        internal virtual bool SameInput(InputEvent other) => false;
    }

    public class InputEventKey : InputEvent
    {
        public Key Keycode { get; set; }
        public Key PhysicalKeycode { get; set; }
        public bool Pressed { get; set; }
        public bool Echo { get; set; }
        internal override bool IsPressed() => Pressed;
        internal override bool IsEcho() => Echo;
        internal override bool SameInput(InputEvent other) => other is InputEventKey k &&
            ((k.Keycode != Key.None && (k.Keycode == Keycode || k.Keycode == PhysicalKeycode)) ||
             (k.PhysicalKeycode != Key.None && (k.PhysicalKeycode == PhysicalKeycode || k.PhysicalKeycode == Keycode)));
        public override string ToString() => $"InputEventKey: {(Keycode != Key.None ? Keycode : PhysicalKeycode)} {(Pressed ? "pressed" : "released")}";
    }

    public class InputEventMouseButton : InputEvent
    {
        public MouseButton ButtonIndex { get; set; }
        public bool Pressed { get; set; }
        internal override bool IsPressed() => Pressed;
        internal override bool SameInput(InputEvent other) => other is InputEventMouseButton b && b.ButtonIndex == ButtonIndex;
    }

    public class InputEventMouseMotion : InputEvent { }

    public static class InputMap
    {
        private static readonly Dictionary<string, List<InputEvent>> _actions = new();

        public static bool HasAction(StringName action) => _actions.ContainsKey(action);
        public static void AddAction(StringName action, float deadzone = 0.5f) { if (!_actions.ContainsKey(action)) _actions[action] = new List<InputEvent>(); }
        public static void ActionAddEvent(StringName action, InputEvent @event)
        {
            if (!_actions.TryGetValue(action, out var list)) { GD.PrintErr($"Request for nonexistent InputMap action '{action}'."); return; }
            if (!list.Any(e => e.SameInput(@event))) list.Add(@event);
        }
        public static Collections.Array<InputEvent> ActionGetEvents(StringName action) =>
            new(_actions.TryGetValue(action, out var list) ? list : new List<InputEvent>());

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
                else if (count > 0) _held[action] = count - 1;
            }
        }

        public static bool IsActionPressed(StringName action, bool exactMatch = false) => _held.TryGetValue(action, out int c) && c > 0;
        public static bool IsActionJustPressed(StringName action, bool exactMatch = false) =>
            _pressedFrame.TryGetValue(action, out var f) && f == Frame && IsActionPressed(action);
    }
}
