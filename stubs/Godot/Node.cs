// Stand-in for the Godot engine: Node, the node tree and its lifecycle, Viewport and Window.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Godot
{
    public class Node : GodotObject
    {
        public enum InternalMode { Disabled = 0 }
        public enum ProcessModeEnum { Inherit = 0, WhenPaused = 2, Always = 3, Disabled = 4 }

        public const long NotificationWMCloseRequest = 1006;

        private static int _autoNames;
        private readonly List<Node> _children = new();
        private StringName _name = "";
        private Node _parent;
        private SceneTree _tree;
        private bool _readied;
        internal bool QueuedForDeletion;

        public Node() { }

        public StringName Name
        {
            get => _name;
            set
            {
                _name = value ?? "";
                if (_parent != null) _parent.MakeNameUnique(this);
            }
        }

        public ProcessModeEnum ProcessMode { get; set; } = ProcessModeEnum.Inherit;

        public virtual void _EnterTree() { }
        public virtual void _Ready() { }
        public virtual void _Process(double delta) { }
        public virtual void _Input(InputEvent @event) { }
        public virtual void _UnhandledInput(InputEvent @event) { }
        public virtual void _ExitTree() { }
        public virtual void _Notification(int what) { }

        public SceneTree GetTree() => _tree;
        public bool IsInsideTree() => _tree != null;
        internal Node Parent => _parent;
        public Collections.Array<Node> GetChildren(bool includeInternal = false) => new(_children);
        internal IReadOnlyList<Node> Children => _children;
        public int GetIndex(bool includeInternal = false) => _parent?._children.IndexOf(this) ?? -1;

        public Viewport GetViewport()
        {
            for (var n = this; n != null; n = n._parent)
                if (n is Viewport v) return v;
            return null;
        }

        public double GetProcessDeltaTime() => _tree?.CurrentDelta ?? 0;

        public void AddChild(Node node, bool forceReadableName = false, InternalMode @internal = InternalMode.Disabled)
        {
            if (node == null) throw new ArgumentNullException(nameof(node));
            if (node._parent != null)
            {
                GD.PrintErr($"Can't add child '{node.Name}' to '{Name}', already has a parent '{node._parent.Name}'.");
                return;
            }
            if (node.Freed) throw new ObjectDisposedException(node.GetType().Name);
            node._parent = this;
            _children.Add(node);
            MakeNameUnique(node);
            if (_tree != null) node.PropagateEnterTree(_tree);
        }

        /// <summary>
        /// Internal here and silently ignores a node that is not its child, while Godot's
        /// RemoveChild is public and reports an error.
        /// </summary>
        internal void RemoveChild(Node node)
        {
            if (node == null || node._parent != this) return;
            if (node._tree != null) node.PropagateExitTree();
            _children.Remove(node);
            node._parent = null;
        }

        public void MoveChild(Node childNode, int toIndex)
        {
            if (childNode?._parent != this) return;
            _children.Remove(childNode);
            if (toIndex < 0) toIndex += _children.Count + 1;
            _children.Insert(Math.Clamp(toIndex, 0, _children.Count), childNode);
        }

        public void QueueFree()
        {
            if (Freed || QueuedForDeletion) return;
            QueuedForDeletion = true;
            SceneTree.EnqueueDelete(this);
        }

        internal override void Free()
        {
            if (Freed) return;
            _parent?.RemoveChild(this);
            foreach (var child in _children.ToArray()) child.Free();
            _children.Clear();
            base.Free();
        }

        /// <summary>
        /// Only ".", ".." and plain names are resolved, and absolute paths must start at "/root";
        /// unlike Godot, the stub does not resolve "%" unique names or ":property" subnames.
        /// </summary>
        public Node GetNodeOrNull(NodePath path)
        {
            string p = path;
            if (string.IsNullOrEmpty(p)) return null;
            Node current = this;
            if (p.StartsWith('/'))
            {
                if (_tree == null) return null;
                current = null;
                p = p.Substring(1);
                var parts0 = p.Split('/', StringSplitOptions.RemoveEmptyEntries);
                if (parts0.Length == 0 || parts0[0] != "root") return null;
                current = _tree.Root;
                p = string.Join('/', parts0.Skip(1));
            }
            foreach (var part in p.Split('/', StringSplitOptions.RemoveEmptyEntries))
            {
                if (part == ".") continue;
                current = part == ".." ? current._parent : current._children.FirstOrDefault(c => (string)c._name == part);
                if (current == null) return null;
            }
            return current;
        }

        public T GetNodeOrNull<T>(NodePath path) where T : class => GetNodeOrNull(path) as T;

        public T GetNode<T>(NodePath path) where T : class
        {
            var node = GetNodeOrNull(path);
            if (node == null) GD.PrintErr($"Node not found: \"{path}\" (relative to \"{Name}\").");
            return (T)(object)node;
        }

        public void PropagateNotification(int what)
        {
            _Notification(what);
            foreach (var child in _children.ToArray()) child.PropagateNotification(what);
        }

        internal void MakeNameUnique(Node node)
        {
            string name = node._name;
            // Unnamed and clashing nodes get "@Type@N" and "@Name@N", with N drawn from one
            // counter shared by all parents.
            if (string.IsNullOrEmpty(name)) name = "@" + node.GetType().Name + "@" + (++_autoNames);
            if (_children.Any(c => c != node && (string)c._name == name)) name = "@" + name + "@" + (++_autoNames);
            node._name = name;
        }

        /// <summary>Whether the node processes: its own mode, or the first set one above it (the tree is never paused here).</summary>
        internal bool CanProcess
        {
            get
            {
                for (var n = this; n != null; n = n._parent)
                    if (n.ProcessMode != ProcessModeEnum.Inherit) return n.ProcessMode is not (ProcessModeEnum.Disabled or ProcessModeEnum.WhenPaused);
                return true;
            }
        }

        private void PropagateEnterTree(SceneTree tree)
        {
            _tree = tree;
            SceneTree.Guard(_EnterTree);
            OnEnteredTree();
            foreach (var child in _children.ToArray())
                if (child._parent == this && child._tree == null) child.PropagateEnterTree(tree);
            if (_tree == null) return;
            if (!_readied)
            {
                _readied = true;
                SceneTree.Guard(_Ready);
            }
        }

        private void PropagateExitTree()
        {
            foreach (var child in Enumerable.Reverse(_children.ToArray()))
                if (child._tree != null) child.PropagateExitTree();
            SceneTree.Guard(_ExitTree);
            OnExitedTree();
            _tree = null;
        }

        internal void SetTreeRoot(SceneTree tree) => PropagateEnterTree(tree);

        /// <summary>Engine-side work when the node joins the tree (timers autostart, items redraw).</summary>
        internal virtual void OnEnteredTree() { }
        internal virtual void OnExitedTree() { }
        /// <summary>Engine-side work each frame (timers count down, players advance).</summary>
        internal virtual void InternalProcess(double delta) { }

        public Tween CreateTween() => SceneTree.CreateTweenFor(this);
    }

    public class Viewport : Node
    {
        internal bool InputHandled;
        /// <summary>The viewport's size in pixels (the host sets the project's; Godot's default otherwise).</summary>
        public Vector2 Size { get; set; } = new Vector2(1152, 648);
        public void SetInputAsHandled() { InputHandled = true; }
    }

    public class Window : Viewport { }
}
