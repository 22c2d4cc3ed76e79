// Stand-in for the Godot engine: GodotObject with signals, ToSignal awaiters, Call/CallDeferred and metadata.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Godot
{
    public class GodotObject : IDisposable
    {
        /// <summary>Names of the signals; the generator derives each class's own list from this one.</summary>
        public class SignalName { }
        /// <summary>Names of the methods; the generator derives each class's own list from this one.</summary>
        public class MethodName { }

        private Dictionary<string, List<Action<Variant[]>>> _oneShots;
        private Dictionary<string, Variant> _meta;
        internal bool Freed;

        public static bool IsInstanceValid(GodotObject instance) => instance != null && !instance.Freed;

        /// <summary>Frees the object at once (nodes leave the tree first).</summary>
        internal virtual void Free() { Freed = true; }

        public void Dispose() { Dispose(true); GC.SuppressFinalize(this); }
        protected virtual void Dispose(bool disposing) { }

        /// <summary>Invokes the C# handlers of a signal the class declares; the generator overrides it for [Signal] delegates.</summary>
        protected virtual void RaiseGodotClassSignalCallbacks(StringName signal, Variant[] args) { }

        public Error EmitSignal(StringName signal, params Variant[] args)
        {
            if (Freed) return Error.Failed;
            RaiseGodotClassSignalCallbacks(signal, args);
            if (_oneShots != null && _oneShots.TryGetValue(signal, out var list) && list.Count > 0)
            {
                var pending = list.ToArray();
                list.Clear();
                foreach (var callback in pending) callback(args);
            }
            return Error.Ok;
        }

        internal void ConnectOneShot(StringName signal, Action<Variant[]> callback)
        {
            _oneShots ??= new Dictionary<string, List<Action<Variant[]>>>();
            if (!_oneShots.TryGetValue(signal, out var list)) _oneShots[signal] = list = new List<Action<Variant[]>>();
            list.Add(callback);
        }

        public SignalAwaiter ToSignal(GodotObject source, StringName signal) => new(source, signal);

        public Variant Call(StringName method, params Variant[] args) => Invoke(this, method, args);

        public Variant CallDeferred(StringName method, params Variant[] args)
        {
            SceneTree.EnqueueDeferred(() => { if (!Freed) Invoke(this, method, args); });
            return default;
        }

        internal static Variant Invoke(GodotObject target, string method, Variant[] args)
        {
            args ??= System.Array.Empty<Variant>();
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy;
            MethodInfo info = null;
            for (var type = target.GetType(); type != null && info == null; type = type.BaseType)
                info = type.GetMethods(flags | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == method && m.GetParameters().Length >= args.Length
                        && m.GetParameters().Skip(args.Length).All(p => p.HasDefaultValue));
            if (info == null)
            {
                GD.PrintErr($"Method '{method}' not found on {target.GetType().Name}.");
                return default;
            }
            var parameters = info.GetParameters();
            var values = new object[parameters.Length];
            for (int i = 0; i < parameters.Length; i++)
                values[i] = i < args.Length ? args[i].ConvertTo(parameters[i].ParameterType) : parameters[i].DefaultValue;
            object result = info.Invoke(target, values);
            return Variant.FromObject(result);
        }

        public Variant GetMeta(StringName name, Variant @default = default) =>
            _meta != null && _meta.TryGetValue(name, out var v) ? v : @default;
        public bool HasMeta(StringName name) => _meta != null && _meta.ContainsKey(name);
        public void SetMeta(StringName name, Variant value) { (_meta ??= new Dictionary<string, Variant>())[name] = value; }
    }

    public class RefCounted : GodotObject { }

    public interface IAwaiter<out TResult> : INotifyCompletion
    {
        bool IsCompleted { get; }
        TResult GetResult();
    }

    public interface IAwaitable<out TResult>
    {
        IAwaiter<TResult> GetAwaiter();
    }

    /// <summary>Completes when <c>source</c> emits the signal; the continuation runs right there, on the main loop.</summary>
    public sealed class SignalAwaiter : IAwaiter<Variant[]>, IAwaitable<Variant[]>
    {
        private bool _completed;
        private Variant[] _result;
        private Action _continuation;

        public SignalAwaiter(GodotObject source, StringName signal)
        {
            if (GodotObject.IsInstanceValid(source))
                source.ConnectOneShot(signal, args =>
                {
                    _completed = true;
                    _result = args;
                    var continuation = _continuation;
                    _continuation = null;
                    continuation?.Invoke();
                });
        }

        public bool IsCompleted => _completed;
        public Variant[] GetResult() => _result;
        public void OnCompleted(Action continuation) { _continuation = continuation; }
        public IAwaiter<Variant[]> GetAwaiter() => this;
    }
}

namespace Godot.Bridge
{
    /// <summary>The engine's script bridge; the game names only its namespace.</summary>
    public static class ScriptManagerBridge { }
}
