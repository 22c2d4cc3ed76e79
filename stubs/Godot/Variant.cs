// Stand-in for the Godot engine: Variant, StringName, NodePath, Error, Godot.Collections.Array<T> and the script attributes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace Godot
{
    /// <summary>A boxed value as the engine passes it between calls and signals.</summary>
    public readonly struct Variant
    {
        private readonly object _obj;
        private Variant(object obj) { _obj = obj; }
        internal object Obj => _obj;
        internal static Variant FromObject(object value) => value is Variant v ? v : new Variant(value);

        public T As<T>() => (T)ConvertTo(typeof(T));

        internal object ConvertTo(Type type)
        {
            if (_obj == null) return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (type.IsInstanceOfType(_obj)) return _obj;
            if (type == typeof(Variant)) return this;
            if (type == typeof(string)) return _obj.ToString();
            if (type == typeof(StringName)) return new StringName(_obj.ToString());
            if (type == typeof(NodePath)) return new NodePath(_obj.ToString());
            if (type.IsEnum) return Enum.ToObject(type, Convert.ToInt64(_obj, CultureInfo.InvariantCulture));
            if (_obj is IConvertible && typeof(IConvertible).IsAssignableFrom(type))
                return Convert.ChangeType(_obj, type, CultureInfo.InvariantCulture);
            throw new InvalidCastException($"Variant of {_obj.GetType().Name} cannot become {type.Name}");
        }

        public override string ToString() => _obj?.ToString() ?? "<null>";

        /// <summary>
        /// Only these six types convert to Variant implicitly here; Godot's Variant also converts
        /// implicitly from bool, long, Vector3, GodotObject and many more.
        /// </summary>
        public static implicit operator Variant(int v) => new(v);
        public static implicit operator Variant(float v) => new(v);
        public static implicit operator Variant(double v) => new(v);
        public static implicit operator Variant(string v) => new(v);
        public static implicit operator Variant(Vector2 v) => new(v);
        public static implicit operator Variant(Color v) => new(v);

        public static explicit operator float(Variant v) => v.As<float>();
    }

    /// <summary>An interned name (methods, signals, properties, actions).</summary>
    public sealed class StringName : IEquatable<StringName>
    {
        private readonly string _name;
        public StringName(string name) { _name = name ?? ""; }
        public static implicit operator StringName(string from) => from == null ? null : new StringName(from);
        public static implicit operator string(StringName from) => from?._name;
        public static bool operator ==(StringName a, StringName b) => ReferenceEquals(a, b) || (a is not null && b is not null && a._name == b._name);
        public static bool operator !=(StringName a, StringName b) => !(a == b);
        public bool Equals(StringName other) => this == other;
        public override bool Equals(object obj) => obj is StringName s ? this == s : obj is string str && str == _name;
        public override int GetHashCode() => _name.GetHashCode();
        public override string ToString() => _name;
    }

    /// <summary>A path to a node ("Child/Grandchild", "../Sibling", "/root/Autoload") or to a property ("position:y").</summary>
    public sealed class NodePath : IEquatable<NodePath>
    {
        private readonly string _path;
        public NodePath(string path) { _path = path ?? ""; }
        public static implicit operator NodePath(string from) => new(from);
        public static implicit operator string(NodePath from) => from?._path;
        public bool Equals(NodePath other) => other is not null && other._path == _path;
        public override bool Equals(object obj) => obj is NodePath p && Equals(p);
        public override int GetHashCode() => _path.GetHashCode();
        public override string ToString() => _path;
    }

    /// <summary>
    /// Only five of Godot's error codes are declared, with the engine's numbers; the rest are
    /// absent.
    /// </summary>
    public enum Error { Ok = 0, Failed = 1, FileNotFound = 7, FileCorrupt = 16, InvalidParameter = 31 }

    public enum PropertyHint { None = 0 }

    [AttributeUsage(AttributeTargets.Delegate)]
    public sealed class SignalAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class ExportAttribute : Attribute
    {
        public PropertyHint Hint { get; }
        public string HintString { get; }
        public ExportAttribute(PropertyHint hint = PropertyHint.None, string hintString = "") { Hint = hint; HintString = hintString; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ScriptPathAttribute : Attribute
    {
        public string Path { get; }
        public ScriptPathAttribute(string path) { Path = path; }
    }
}

namespace Godot.Collections
{
    /// <summary>The engine's typed array, a plain list here.</summary>
    public sealed class Array<T> : IEnumerable<T>
    {
        private readonly List<T> _items;
        /// <summary>
        /// Only enumeration is offered, and only code in this assembly can build one; Godot's
        /// Array&lt;T&gt; also has a public constructor, an indexer, Count and Add.
        /// </summary>
        internal Array(IEnumerable<T> items) { _items = new List<T>(items); }
        public IEnumerator<T> GetEnumerator() => _items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
