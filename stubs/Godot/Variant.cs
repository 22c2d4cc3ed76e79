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
        public object Obj => _obj;
        public static Variant From<T>(T value) => new(value);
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
            if (_obj is Vector2I vi && type == typeof(Vector2)) return (Vector2)vi;
            throw new InvalidCastException($"Variant of {_obj.GetType().Name} cannot become {type.Name}");
        }

        public override string ToString() => _obj?.ToString() ?? "<null>";

        public static implicit operator Variant(bool v) => new(v);
        public static implicit operator Variant(int v) => new(v);
        public static implicit operator Variant(long v) => new(v);
        public static implicit operator Variant(float v) => new(v);
        public static implicit operator Variant(double v) => new(v);
        public static implicit operator Variant(string v) => new(v);
        public static implicit operator Variant(Vector2 v) => new(v);
        public static implicit operator Variant(Vector2I v) => new(v);
        public static implicit operator Variant(Vector3 v) => new(v);
        public static implicit operator Variant(Color v) => new(v);
        public static implicit operator Variant(StringName v) => new(v);
        public static implicit operator Variant(NodePath v) => new(v);
        public static implicit operator Variant(GodotObject v) => new(v);

        public static explicit operator bool(Variant v) => v.As<bool>();
        public static explicit operator int(Variant v) => v.As<int>();
        public static explicit operator long(Variant v) => v.As<long>();
        public static explicit operator float(Variant v) => v.As<float>();
        public static explicit operator double(Variant v) => v.As<double>();
        public static explicit operator string(Variant v) => v.As<string>();
        public static explicit operator Vector2(Variant v) => v.As<Vector2>();
        public static explicit operator Vector3(Variant v) => v.As<Vector3>();
        public static explicit operator Color(Variant v) => v.As<Color>();
        public static explicit operator GodotObject(Variant v) => v.As<GodotObject>();
    }

    /// <summary>An interned name (methods, signals, properties, actions).</summary>
    public sealed class StringName : IEquatable<StringName>
    {
        private readonly string _name;
        public StringName() { _name = ""; }
        public StringName(string name) { _name = name ?? ""; }
        public bool IsEmpty => _name.Length == 0;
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
        public NodePath() { _path = ""; }
        public NodePath(string path) { _path = path ?? ""; }
        public bool IsEmpty => _path.Length == 0;
        public bool IsAbsolute() => _path.StartsWith('/');
        public static implicit operator NodePath(string from) => new(from);
        public static implicit operator string(NodePath from) => from?._path;
        public bool Equals(NodePath other) => other is not null && other._path == _path;
        public override bool Equals(object obj) => obj is NodePath p && Equals(p);
        public override int GetHashCode() => _path.GetHashCode();
        public override string ToString() => _path;
    }

    public enum Error
    {
        Ok = 0, Failed = 1, Unavailable = 2, Unconfigured = 3, Unauthorized = 4, ParameterRangeError = 5, OutOfMemory = 6,
        FileNotFound = 7, FileBadDrive = 8, FileBadPath = 9, FileNoPermission = 10, FileAlreadyInUse = 11, FileCantOpen = 12,
        FileCantWrite = 13, FileCantRead = 14, FileUnrecognized = 15, FileCorrupt = 16, FileMissingDependencies = 17, FileEof = 18,
        CantOpen = 19, CantCreate = 20, InvalidData = 30, InvalidParameter = 31, AlreadyExists = 32, DoesNotExist = 33,
    }

    public enum PropertyHint { None = 0, Range = 1, Enum = 2, File = 13, Dir = 14, MultilineText = 18 }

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
    public sealed class Array<T> : IList<T>, IReadOnlyList<T>
    {
        private readonly List<T> _items;
        public Array() { _items = new List<T>(); }
        public Array(IEnumerable<T> items) { _items = new List<T>(items); }
        public T this[int index] { get => _items[index]; set => _items[index] = value; }
        public int Count => _items.Count;
        public bool IsReadOnly => false;
        public void Add(T item) => _items.Add(item);
        public void Clear() => _items.Clear();
        public bool Contains(T item) => _items.Contains(item);
        public void CopyTo(T[] array, int arrayIndex) => _items.CopyTo(array, arrayIndex);
        public IEnumerator<T> GetEnumerator() => _items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        public int IndexOf(T item) => _items.IndexOf(item);
        public void Insert(int index, T item) => _items.Insert(index, item);
        public bool Remove(T item) => _items.Remove(item);
        public void RemoveAt(int index) => _items.RemoveAt(index);
    }
}
