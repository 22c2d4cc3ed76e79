// Stand-in for the Godot engine: the SceneTree main loop, its SynchronizationContext, Timer and SceneTreeTimer.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Godot
{
    /// <summary>
    /// The main loop. <see cref="Iteration"/> runs one frame: buffered input (_Input, then _UnhandledInput),
    /// the ProcessFrame signal, _Process of every node in tree order, timers, tweens, deferred calls,
    /// nodes queued for deletion, then the continuations posted to the main thread's SynchronizationContext.
    /// </summary>
    public class SceneTree : GodotObject
    {
        public new class SignalName : GodotObject.SignalName
        {
            public static readonly StringName ProcessFrame = "process_frame";
        }

        private static SceneTree _current;
        private static readonly List<Action> _deferred = new();
        private static readonly List<Node> _deleteQueue = new();
        private static readonly List<Tween> _pendingTweens = new();
        private readonly List<SceneTreeTimer> _timers = new();
        private readonly List<Tween> _tweens = new();
        private readonly MainLoopSynchronizationContext _context = new();

        public Window Root { get; }
        internal double CurrentDelta { get; private set; }
        public ulong FrameCount { get; private set; }
        /// <summary>Game time in seconds (frames × delta), read by Time.</summary>
        internal double ElapsedTime { get; private set; }
        public bool QuitRequested { get; private set; }
        public int ExitCode { get; private set; }

        /// <summary>The tree that runs now (the last one created).</summary>
        public static SceneTree Current => _current;

        public SceneTree()
        {
            _current = this;
            _deferred.Clear();
            _deleteQueue.Clear();
            _pendingTweens.Clear();
            // The main thread's context, as the engine installs it; a thread that has its own (a test
            // runner's) keeps it, and the tree's is installed while a frame runs.
            if (SynchronizationContext.Current == null) SynchronizationContext.SetSynchronizationContext(_context);
            Root = new Window { Name = "root" };
            Root.SetTreeRoot(this);
        }

        public void Quit(int exitCode = 0)
        {
            QuitRequested = true;
            ExitCode = exitCode;
        }

        public SceneTreeTimer CreateTimer(double timeSec, bool processAlways = true, bool processInPhysics = false, bool ignoreTimeScale = false)
        {
            var timer = new SceneTreeTimer { TimeLeft = timeSec };
            _timers.Add(timer);
            return timer;
        }

        internal static Tween CreateTweenFor(Node bound)
        {
            var tween = new Tween(bound);
            if (_current != null) _current._tweens.Add(tween); else _pendingTweens.Add(tween);
            return tween;
        }

        internal static void EnqueueDeferred(Action action) { lock (_deferred) _deferred.Add(action); }
        internal static void EnqueueDelete(Node node) { _deleteQueue.Add(node); }

        /// <summary>Runs one frame of <paramref name="delta"/> seconds of game time.</summary>
        public void Iteration(double delta)
        {
            var outer = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(_context);
            try { RunFrame(delta); }
            finally { SynchronizationContext.SetSynchronizationContext(outer); }
        }

        private void RunFrame(double delta)
        {
            CurrentDelta = delta;
            FrameCount++;
            ElapsedTime += delta;
            if (_pendingTweens.Count > 0) { _tweens.AddRange(_pendingTweens); _pendingTweens.Clear(); }

            foreach (var ev in Input.TakeBuffered()) DispatchInput(ev);

            Guard(() => EmitSignal(SignalName.ProcessFrame));
            Flush();

            foreach (var node in TreeOrder(Root))
            {
                if (node.GetTree() != this || node.Freed || !node.CanProcess) continue;
                Guard(() => node.InternalProcess(delta));
                if (node.GetTree() == this && !node.Freed) Guard(() => node._Process(delta));
            }
            Flush();

            foreach (var timer in _timers.ToArray())
            {
                timer.TimeLeft -= delta;
                if (timer.TimeLeft <= 0)
                {
                    _timers.Remove(timer);
                    Guard(timer.Fire);
                }
            }
            Flush();

            foreach (var tween in _tweens.ToArray())
            {
                bool alive = true;
                Guard(() => alive = tween.Step(delta));
                if (!alive) _tweens.Remove(tween);
            }
            Flush();

            foreach (var item in TreeOrder(Root).OfType<CanvasItem>()) Guard(item.RedrawIfQueued);
            _context.ExecutePending();
            Flush();
        }

        /// <summary>Deferred calls, then the nodes queued for deletion, until both are empty.</summary>
        private void Flush()
        {
            for (int guard = 0; guard < 1000; guard++)
            {
                Action[] calls;
                lock (_deferred) { calls = _deferred.ToArray(); _deferred.Clear(); }
                foreach (var call in calls) Guard(call);
                var doomed = _deleteQueue.ToArray();
                _deleteQueue.Clear();
                foreach (var node in doomed) node.Free();
                lock (_deferred) if (_deferred.Count == 0 && _deleteQueue.Count == 0) return;
            }
        }

        private void DispatchInput(InputEvent ev)
        {
            Input.Apply(ev);
            Root.InputHandled = false;
            var order = TreeOrder(Root).ToList();
            order.Reverse();
            foreach (var node in order)
            {
                if (Root.InputHandled) break;
                if (node.GetTree() == this && !node.Freed && node.CanProcess) Guard(() => node._Input(ev));
            }
            foreach (var node in order)
            {
                if (Root.InputHandled) break;
                if (node.GetTree() == this && !node.Freed && node.CanProcess) Guard(() => node._UnhandledInput(ev));
            }
            Flush();
        }

        /// <summary>
        /// Runs an engine-to-script call: as the engine does, an exception the script lets out is
        /// printed and the loop goes on.
        /// </summary>
        internal static void Guard(Action call)
        {
            try { call(); }
            catch (Exception e) { GD.PrintErr("ERROR: Unhandled exception: " + e); }
        }

        /// <summary>The nodes of the tree in depth-first order, taken as a snapshot.</summary>
        internal static List<Node> TreeOrder(Node root)
        {
            var list = new List<Node>();
            void Walk(Node n) { list.Add(n); foreach (var c in n.Children.ToArray()) Walk(c); }
            Walk(root);
            return list;
        }
    }

    /// <summary>Runs continuations posted to the main thread (Task awaits) once a frame, in the order they came.</summary>
    internal sealed class MainLoopSynchronizationContext : SynchronizationContext
    {
        private readonly ConcurrentQueue<(SendOrPostCallback, object)> _queue = new();
        public override void Post(SendOrPostCallback d, object state) => _queue.Enqueue((d, state));
        public override void Send(SendOrPostCallback d, object state) => d(state);
        public override SynchronizationContext CreateCopy() => this;
        public void ExecutePending()
        {
            for (int guard = 0; guard < 100000 && _queue.TryDequeue(out var item); guard++)
                SceneTree.Guard(() => item.Item1(item.Item2));
        }
    }

    public class SceneTreeTimer : RefCounted
    {
        public new class SignalName : RefCounted.SignalName
        {
            public static readonly StringName Timeout = "timeout";
        }

        public event Action Timeout;
        internal double TimeLeft;

        internal void Fire()
        {
            Timeout?.Invoke();
            EmitSignal(SignalName.Timeout);
        }
    }

    public class Timer : Node
    {
        public new class SignalName : Node.SignalName
        {
            public static readonly StringName Timeout = "timeout";
        }

        public event Action Timeout;
        public double WaitTime { get; set; } = 1.0;
        public bool OneShot { get; set; }
        public bool Autostart { get; set; }
        private double _timeLeft;
        private bool _running;

        internal override void OnEnteredTree()
        {
            if (!Autostart || _running) return;
            _timeLeft = WaitTime;
            _running = true;
        }

        internal override void InternalProcess(double delta)
        {
            if (!_running) return;
            _timeLeft -= delta;
            if (_timeLeft > 0) return;
            if (OneShot) _running = false;
            else _timeLeft += WaitTime;
            Timeout?.Invoke();
            EmitSignal(SignalName.Timeout);
        }
    }
}
