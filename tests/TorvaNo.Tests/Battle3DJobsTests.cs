using System.IO;
using System.Linq;
using Godot;
using TorvaNo.Battle3D;
using Xunit;

namespace TorvaNo.Tests;

[Collection("GameData")]
public class Battle3DJobsTests
{
    /// <summary>The demo scene with its sequence folder set to the shipped sample, Space plays move #53.</summary>
    [Fact]
    public void Demo_PlaysTheSampleSequenceThenResets()
    {
        var tree = new SceneTree();
        FileSystem.ResourceDir = GameData.GameDir;
        var demo = new Battle3DDemo { BseqDirectory = Path.Combine(GameData.GameDir, "data", "waza_seqfile") };
        tree.Root.AddChild(demo);
        var sequence = BseqParser.ParseFile(Path.Combine(demo.BseqDirectory, "seqfile_ew_053_BSEQ.bin"));
        Assert.Equal((30, 7), (sequence.MaxFrame, sequence.Commands.Length));
        Assert.Equal((ushort)SeqCommandId.CameraShake, sequence.Commands[4].CommandNo);

        Input.ParseInputEvent(new InputEventKey { Keycode = Key.Space, PhysicalKeycode = Key.Space, Pressed = true });
        var attacker = demo.GetChildren().OfType<Battle3DArena>().Single().Attacker;
        string Info() => demo.GetChildren().OfType<CanvasLayer>().Single().GetChildren().OfType<Label>().First().Text;
        for (int i = 0; i < 10; i++) tree.Iteration(1.0 / 60.0);
        Assert.Contains("[PLAYING]", Info());
        Assert.NotEqual(Vector3.Zero, attacker.MoveOffset);

        for (int i = 0; i < 120; i++) tree.Iteration(1.0 / 60.0);
        Assert.Contains("[STOPPED]", Info());
        Assert.Equal(Vector3.Zero, attacker.MoveOffset);
    }
}
