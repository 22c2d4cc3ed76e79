// Stand-in for the Godot engine: Tween and its tweeners, advanced by the main loop frame by frame.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;

namespace Godot
{
    public class Tween : RefCounted
    {
        /// <summary>
        /// Godot's Tween also has loop_finished and step_finished signals; this stub declares
        /// neither and emits only finished.
        /// </summary>
        public new class SignalName : RefCounted.SignalName
        {
            public static readonly StringName Finished = "finished";
        }

        /// <summary>
        /// Only five of Godot's transition types are declared here (Godot also has Quint, Quart,
        /// Cubic, Circ, Elastic, Bounce and Spring), and the enum's numeric values differ from the
        /// engine's.
        /// </summary>
        public enum TransitionType { Linear, Sine, Quad, Expo, Back }
        /// <summary>
        /// Godot also has an OutIn ease type, which this stub lacks.
        /// </summary>
        public enum EaseType { In, Out, InOut }

        public event Action Finished;

        private readonly Node _bound;
        private readonly List<List<Tweener>> _steps = new();
        private bool _parallel;
        private int _loops = 1;
        private int _loopsDone;
        private int _current;
        private bool _started;
        private bool _valid = true;

        internal Tween(Node bound) { _bound = bound; }

        public PropertyTweener TweenProperty(GodotObject @object, NodePath property, Variant finalVal, double duration)
        {
            var t = new PropertyTweener(@object, property, finalVal, duration);
            Append(t);
            return t;
        }

        public IntervalTweener TweenInterval(double time)
        {
            var t = new IntervalTweener(time);
            Append(t);
            return t;
        }

        /// <summary>Tweeners added from now on run beside the previous one (true) or after it (false).</summary>
        public Tween SetParallel(bool parallel = true) { _parallel = parallel; return this; }
        /// <summary>How many times the whole sequence runs; 0 repeats it until killed.</summary>
        public Tween SetLoops(int loops = 0) { _loops = loops; return this; }
        public void Kill() { _valid = false; }

        private void Append(Tweener t)
        {
            if (_parallel && _steps.Count > 0) _steps[^1].Add(t);
            else _steps.Add(new List<Tweener> { t });
        }

        /// <summary>Advances the tween; false once it is over (finished, killed or its node freed).</summary>
        internal bool Step(double delta)
        {
            if (!_valid) return false;
            if (_bound != null && (!IsInstanceValid(_bound) || !_bound.IsInsideTree()))
            {
                if (!IsInstanceValid(_bound)) { _valid = false; return false; }
                return true;
            }
            if (_bound != null && !_bound.CanProcess) return true;
            if (_steps.Count == 0)
            {
                GD.PrintErr("Tween without commands, aborting.");
                _valid = false;
                return false;
            }
            if (!_started) { _started = true; StartStep(); }
            double remaining = delta;
            int guard = 0;
            while (_valid && guard++ < 10000)
            {
                double left = double.MaxValue;
                bool allDone = true;
                foreach (var t in _steps[_current])
                {
                    double l = t.Advance(remaining);
                    if (l < 0) allDone = false; else left = Math.Min(left, l);
                }
                if (!_valid) return false;
                if (!allDone) return true;
                _current++;
                if (_current >= _steps.Count)
                {
                    _loopsDone++;
                    if (_loops > 0 && _loopsDone >= _loops)
                    {
                        _valid = false;
                        Finished?.Invoke();
                        EmitSignal(SignalName.Finished);
                        return false;
                    }
                    _current = 0;
                    // Godot, in debug builds, prints an infinite-loop error and ends the tween
                    // when a tween that loops forever goes round twice without using any time;
                    // this stub prints nothing, keeps the tween and waits for the next frame.
                    if (left <= 0 && _loops == 0 && _steps.All(s => s.All(t => t.Duration <= 0))) return true;
                }
                StartStep();
                remaining = Math.Max(0, left);
            }
            return _valid;
        }

        private void StartStep() { foreach (var t in _steps[_current]) t.Start(); }

        /// <summary>The eased progress (0..1) of elapsed/duration, as Tween.interpolate_value computes it.</summary>
        internal static double Interpolate(TransitionType trans, EaseType ease, double x)
        {
            switch (ease)
            {
                case EaseType.In: return EaseIn(trans, x);
                case EaseType.Out: return 1 - EaseIn(trans, 1 - x);
                default: return x < 0.5 ? EaseIn(trans, x * 2) / 2 : 1 - EaseIn(trans, (1 - x) * 2) / 2; // InOut
            }
        }

        private static double EaseIn(TransitionType trans, double x)
        {
            switch (trans)
            {
                case TransitionType.Sine: return 1 - Math.Cos(x * Math.PI / 2);
                case TransitionType.Quad: return x * x;
                case TransitionType.Expo: return x == 0 ? 0 : Math.Pow(2, 10 * (x - 1)) - 0.001;
                case TransitionType.Back: { const double s = 1.70158; return x * x * ((s + 1) * x - s); }
                default: return x; // Linear
            }
        }
    }

    public abstract class Tweener : RefCounted
    {
        internal double Duration;
        internal double Delay;
        protected double Elapsed;
        internal virtual void Start() { Elapsed = 0; }
        /// <summary>Advances by delta; the time left over once finished, or -1 while still running.</summary>
        internal abstract double Advance(double delta);
    }

    public class IntervalTweener : Tweener
    {
        internal IntervalTweener(double time) { Duration = time; }
        internal override double Advance(double delta)
        {
            Elapsed += delta;
            return Elapsed >= Duration ? Elapsed - Duration : -1;
        }
    }

    public class PropertyTweener : Tweener
    {
        private readonly GodotObject _target;
        private readonly PropertyPath _path;
        private readonly Variant _final;
        private Variant _initial;
        private bool _captured;
        private Tween.TransitionType _trans = Tween.TransitionType.Linear;
        private Tween.EaseType _ease = Tween.EaseType.InOut;

        internal PropertyTweener(GodotObject target, NodePath property, Variant finalVal, double duration)
        {
            _target = target;
            _path = new PropertyPath(property);
            _final = finalVal;
            Duration = duration;
        }

        public PropertyTweener SetTrans(Tween.TransitionType trans) { _trans = trans; return this; }
        public PropertyTweener SetEase(Tween.EaseType ease) { _ease = ease; return this; }
        public PropertyTweener SetDelay(double delay) { Delay = delay; return this; }

        /// <summary>The start value is read when the tweener begins (after its delay), as the engine does.</summary>
        internal override void Start()
        {
            base.Start();
            _captured = false;
        }

        internal override double Advance(double delta)
        {
            if (!GodotObject.IsInstanceValid(_target)) return 0;
            Elapsed += delta;
            if (Elapsed < Delay) return -1;
            if (!_captured) { _initial = _path.Get(_target); _captured = true; }
            object from = _initial.Obj;
            object to = _final.Obj;
            double t = Elapsed - Delay;
            if (Duration <= 0 || t >= Duration)
            {
                _path.Set(_target, Variant.FromObject(to));
                return Duration <= 0 ? t : t - Duration;
            }
            double w = Tween.Interpolate(_trans, _ease, t / Duration);
            _path.Set(_target, Variant.FromObject(Lerp(from, to, w)));
            return -1;
        }

        private static object Lerp(object from, object to, double w)
        {
            float fw = (float)w;
            // Only float, double, int, Vector2, Vector3 and Color are interpolated here; Godot
            // also interpolates types such as Vector4, Rect2 and Quaternion, whereas in this stub
            // any other type keeps its start value until the end and then jumps to the final one.
            switch (to)
            {
                case float f: return Mathf.Lerp(Convert.ToSingle(from), f, fw);
                case double d: { double f0 = Convert.ToDouble(from); return f0 + (d - f0) * w; }
                case int i: { double f0 = Convert.ToDouble(from); return (int)Math.Round(f0 + (i - f0) * w); }
                case Vector2 v: return ((Vector2)from).Lerp(v, fw);
                case Vector3 v: return ((Vector3)from).Lerp(v, fw);
                case Color c: return ((Color)from).Lerp(c, fw);
                default: return w >= 1 ? to : from;
            }
        }
    }

    /// <summary>
    /// A property path as the engine writes it ("position:y", "modulate:a", "visible_characters",
    /// "material:shader_parameter/intensity") read and written through the C# properties (snake_case → PascalCase).
    /// </summary>
    internal sealed class PropertyPath
    {
        private readonly string _property;
        private readonly string[] _subnames;

        public PropertyPath(string path)
        {
            var parts = (path ?? "").Split(':');
            _property = parts[0];
            _subnames = parts.Skip(1).ToArray();
        }

        public Variant Get(GodotObject target)
        {
            object value = GetMember(target, _property);
            foreach (var sub in _subnames) value = GetMember(value, sub);
            return Variant.FromObject(value);
        }

        public void Set(GodotObject target, Variant value) => SetChain(target, _property, 0, value.Obj);

        private void SetChain(object owner, string name, int subIndex, object value)
        {
            if (subIndex == _subnames.Length) { SetMember(owner, name, value); return; }
            object inner = GetMember(owner, name);
            if (inner is GodotObject) { SetChain(inner, _subnames[subIndex], subIndex + 1, value); return; }
            object boxed = inner;
            SetChainBoxed(ref boxed, subIndex, value);
            SetMember(owner, name, boxed);
        }

        private void SetChainBoxed(ref object boxed, int subIndex, object value)
        {
            string sub = _subnames[subIndex];
            if (subIndex == _subnames.Length - 1) { boxed = SetComponent(boxed, sub, value); return; }
            object inner = GetMember(boxed, sub);
            SetChainBoxed(ref inner, subIndex + 1, value);
            boxed = SetComponent(boxed, sub, inner);
        }

        private static object SetComponent(object boxed, string sub, object value)
        {
            if (boxed is ShaderMaterial sm && sub.StartsWith("shader_parameter/"))
            {
                sm.SetShaderParameter(sub.Substring("shader_parameter/".Length), Variant.FromObject(value));
                return sm;
            }
            SetMember(boxed, sub, value);
            return boxed;
        }

        internal static string Pascal(string snake)
        {
            var sb = new StringBuilder();
            foreach (var part in snake.Split('_', StringSplitOptions.RemoveEmptyEntries))
                sb.Append(char.ToUpperInvariant(part[0])).Append(part.Substring(1));
            return sb.ToString();
        }

        /// <summary>The most derived public instance property of that name (one hidden with 'new' included).</summary>
        private static PropertyInfo FindProperty(Type type, string name)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                var p = t.GetProperty(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly);
                if (p != null) return p;
            }
            return null;
        }

        private static object GetMember(object owner, string name)
        {
            if (owner == null) return null;
            if (owner is ShaderMaterial sm && name.StartsWith("shader_parameter/"))
                return sm.GetShaderParameter(name.Substring("shader_parameter/".Length)).Obj;
            var type = owner.GetType();
            string pascal = Pascal(name);
            var prop = FindProperty(type, pascal);
            if (prop != null) return prop.GetValue(owner);
            var field = type.GetField(pascal, BindingFlags.Instance | BindingFlags.Public);
            if (field != null) return field.GetValue(owner);
            GD.PrintErr($"Property '{name}' not found on {type.Name}.");
            return null;
        }

        private static void SetMember(object owner, string name, object value)
        {
            if (owner == null) return;
            if (owner is ShaderMaterial sm && name.StartsWith("shader_parameter/"))
            {
                sm.SetShaderParameter(name.Substring("shader_parameter/".Length), Variant.FromObject(value));
                return;
            }
            var type = owner.GetType();
            string pascal = Pascal(name);
            var prop = FindProperty(type, pascal);
            if (prop != null && prop.CanWrite) { prop.SetValue(owner, Variant.FromObject(value).ConvertTo(prop.PropertyType)); return; }
            var field = type.GetField(pascal, BindingFlags.Instance | BindingFlags.Public);
            if (field != null) { field.SetValue(owner, Variant.FromObject(value).ConvertTo(field.FieldType)); return; }
            GD.PrintErr($"Property '{name}' not found on {type.Name}.");
        }
    }
}
