// Stand-in for the Godot engine binary of the exported game (stubs/GodotHost): maps res:// to the game folder,
// creates the autoloads under /root, then the main scene, and runs the main loop at 60 frames a second of game
// time until the game quits or the frame limit. Commands from standard input drive it:
//   key NAME [FRAMES]  press a key (Godot's Key names: Enter, Escape, Up, Z, ...), hold it FRAMES frames (1), release
//   wait N             run N frames
//   print              print the visible text of the tree (what a screen would show)
//   quit               stop
// When standard input ends (or is empty), the loop runs on until the game quits or --frames N frames have run.
// Arguments: [--path DIR] [--frames N] [SceneClass] [Property=Value ...: set on the scene before it enters the tree, as a
// scene file's property overrides would] [anything else, for the game: OS.GetCmdlineArgs() has them all].
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Godot;

namespace GodotHost;

public static class Program
{
    private const double FrameTime = 1.0 / 60.0;
    private static readonly string[] Autoloads = { "ContentPackLoader", "UIManager", "AudioManager" };
    private const string DefaultScene = "TorvaNo.Overworld.OverworldScene";

    public static int Main(string[] args)
    {
        string path = typeof(Program).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().FirstOrDefault(a => a.Key == "GameDir")?.Value;
        long frameLimit = -1;
        string sceneName = null;
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--path" && i + 1 < args.Length) path = args[++i];
            else if (args[i] == "--frames" && i + 1 < args.Length) frameLimit = long.Parse(args[++i]);
            else if (!args[i].StartsWith('-') && !args[i].Contains('=') && sceneName == null) sceneName = args[i];
        }
        sceneName ??= DefaultScene;
        FileSystem.ResourceDir = Path.GetFullPath(path ?? Directory.GetCurrentDirectory());
        OS.SetCmdlineArgs(args);

        Assembly game;
        try { game = Assembly.Load("TorvaNo"); }
        catch (Exception e) { Console.Error.WriteLine($"GodotHost: cannot load the game assembly TorvaNo ({e.Message})."); return 2; }

        var tree = new SceneTree();
        // The project's viewport (display/window/size), as the game's constants give it.
        var constants = game.GetType("TorvaNo.Data.GameConstants");
        if (constants?.GetField("ViewportWidth")?.GetRawConstantValue() is int w && constants.GetField("ViewportHeight")?.GetRawConstantValue() is int h)
            tree.Root.Size = new Vector2(w, h);
        foreach (var name in Autoloads)
        {
            var type = FindNodeType(game, name);
            if (type == null) { Console.Error.WriteLine($"GodotHost: autoload {name}: no such class in the TorvaNo assembly, skipped."); continue; }
            var node = (Node)Activator.CreateInstance(type);
            node.Name = name;
            tree.Root.AddChild(node);
        }

        var sceneType = FindNodeType(game, sceneName);
        if (sceneType == null)
        {
            Console.Error.WriteLine($"GodotHost: scene class {sceneName} is not in the TorvaNo assembly (a Node class is needed).");
            return 2;
        }
        var scene = (Node)Activator.CreateInstance(sceneType);
        scene.Name = sceneType.Name;
        foreach (var arg in args.Where(a => !a.StartsWith('-') && a.Contains('=')))
        {
            var property = sceneType.GetProperty(arg[..arg.IndexOf('=')]);
            string value = arg[(arg.IndexOf('=') + 1)..];
            if (property?.SetMethod is { IsPublic: true } && (property.PropertyType == typeof(string) || property.PropertyType == typeof(int) || property.PropertyType == typeof(bool)))
                property.SetValue(scene, Convert.ChangeType(value, property.PropertyType, System.Globalization.CultureInfo.InvariantCulture));
            else Console.Error.WriteLine($"GodotHost: {sceneType.Name} has no settable string, int or bool property for '{arg}'.");
        }
        tree.Root.AddChild(scene);

        // Game time advances as the commands say; once standard input ends, the loop runs free.
        var input = Console.In;
        long waitFrames = 0;
        while (!tree.QuitRequested && (frameLimit < 0 || (long)tree.FrameCount < frameLimit))
        {
            if (waitFrames == 0 && input != null)
            {
                string line = input.ReadLine();
                if (line == null) { input = null; continue; }
                var parts = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length == 0) continue;
                switch (parts[0])
                {
                    case "wait": waitFrames = parts.Length > 1 ? long.Parse(parts[1]) : 1; continue;
                    case "print": Console.WriteLine(VisibleText(tree)); continue;
                    case "quit": return tree.ExitCode;
                    case "key":
                        if (parts.Length < 2 || !Enum.TryParse<Key>(parts[1], true, out var key)) { Console.Error.WriteLine($"GodotHost: unknown key in '{line}'."); continue; }
                        int hold = parts.Length > 2 ? int.Parse(parts[2]) : 1;
                        Input.ParseInputEvent(new InputEventKey { Keycode = key, PhysicalKeycode = key, Pressed = true });
                        for (int f = 0; f < hold && !tree.QuitRequested; f++) tree.Iteration(FrameTime);
                        Input.ParseInputEvent(new InputEventKey { Keycode = key, PhysicalKeycode = key, Pressed = false });
                        waitFrames = 1;
                        continue;
                    default: Console.Error.WriteLine($"GodotHost: unknown command '{line}'."); continue;
                }
            }
            tree.Iteration(FrameTime);
            if (waitFrames > 0) waitFrames--;
        }
        return tree.QuitRequested ? tree.ExitCode : 0;
    }

    private static Type FindNodeType(Assembly game, string name)
    {
        Type[] types;
        try { types = game.GetTypes(); }
        catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
        return types.FirstOrDefault(t => (t.FullName == name || t.Name == name) && typeof(Node).IsAssignableFrom(t) && !t.IsAbstract);
    }

    /// <summary>The text of every Label that shows (visible, not faded out), in drawing order (canvas layers by layer, then tree order).</summary>
    private static string VisibleText(SceneTree tree)
    {
        var sb = new StringBuilder();
        sb.AppendLine($"--- frame {tree.FrameCount} ---");
        void Walk(Node node)
        {
            if (node is CanvasItem item && (!item.Visible || item.Modulate.A <= 0)) return;
            if (node is Label label && !string.IsNullOrWhiteSpace(label.Text))
            {
                string text = label.VisibleCharacters >= 0 && label.VisibleCharacters < label.Text.Length
                    ? label.Text.Substring(0, label.VisibleCharacters) : label.Text;
                if (text.Length > 0) sb.AppendLine(text);
            }
            var children = node.GetChildren().ToList();
            foreach (var child in children.Where(c => c is not CanvasLayer)) Walk(child);
            foreach (var child in children.OfType<CanvasLayer>().OrderBy(l => l.Layer)) Walk(child);
        }
        Walk(tree.Root);
        sb.Append("---");
        return sb.ToString();
    }
}
