/*
 * Drives the 3D battle demo through a real scene tree and checks two decoders. The first test
 * plays a shipped move sequence on a key press and steps frames until playback stops. It then
 * calls the camera and reset command handlers directly on the demo's arena. The second test
 * decodes a single hand-built ETC1A4 block and checks two of its pixels.
 */
using System;
using System.IO;
using System.Linq;
using Godot;
using TorvaNo.Battle3D;
using Xunit;

namespace TorvaNo.Tests;

/// <summary>
/// Tests in the same xUnit collection never run in parallel, which matters here because the
/// resource directory is a shared static.
/// </summary>
[Collection("GameData")]
public class Battle3DJobsTests
{
    /// <summary>The demo scene with its sequence folder set to the shipped sample, Space plays move #53.</summary>
    [Fact]
    public void Demo_PlaysTheSampleSequenceThenResets()
    {
        var tree = new SceneTree();
        FileSystem.ResourceDir = GameData.GameDir;
        // The sequence folder is set in the initializer, so it is already in place when the node
        // is added to the tree.
        var demo = new Battle3DDemo { BseqDirectory = Path.Combine(GameData.GameDir, "data", "waza_seqfile") };
        tree.Root.AddChild(demo);
        // The same file is parsed separately to fix its shape: 30 frames and 7 commands, the fifth
        // being a camera shake.
        var sequence = BseqParser.ParseFile(Path.Combine(demo.BseqDirectory, "seqfile_ew_053_BSEQ.bin"));
        Assert.Equal((30, 7), (sequence.MaxFrame, sequence.Commands.Length));
        Assert.Equal((ushort)SeqCommandId.CameraShake, sequence.Commands[4].CommandNo);

        Input.ParseInputEvent(new InputEventKey { Keycode = Key.Space, PhysicalKeycode = Key.Space, Pressed = true });
        var attacker = demo.GetChildren().OfType<Battle3DArena>().Single().Attacker;
        string Info() => demo.GetChildren().OfType<CanvasLayer>().Single().GetChildren().OfType<Label>().First().Text;
        // Ten frames at 1/60 s put playback partway into the 30-frame sequence, so the label and a
        // nonzero move offset are checked mid-play.
        for (int i = 0; i < 10; i++) tree.Iteration(1.0 / 60.0);
        Assert.Contains("[PLAYING]", Info());
        Assert.NotEqual(Vector3.Zero, attacker.MoveOffset);

        // 130 frames in all run well past MaxFrame 30, so playback has ended and the offset is
        // back at zero.
        for (int i = 0; i < 120; i++) tree.Iteration(1.0 / 60.0);
        Assert.Contains("[STOPPED]", Info());
        Assert.Equal(Vector3.Zero, attacker.MoveOffset);

        // A 90° camera rotate step run over its frames turns the camera once, on its level radius.
        var arena = demo.GetChildren().OfType<Battle3DArena>().Single();
        var rotate = new BseqCommand(40, 40, 50, 0, 0, (ushort)SeqCommandId.CameraRotate,
            new float[] { 0, 90, 0, 0 }.SelectMany(BitConverter.GetBytes).ToArray());
        var before = arena.CameraBasePosition - arena.CameraBaseTarget;
        // Eleven calls with progress 0, 0.1 … 1.0 must still add up to a single 90° turn.
        for (int f = 0; f <= 10; f++) CameraCommands.Rotate(rotate, arena, f / 10f);
        var after = arena.CameraBasePosition - arena.CameraBaseTarget;
        // A 90° turn about the vertical axis maps (x, y, z) to (z, y, -x). For example, (0, 2, 5)
        // becomes (5, 2, 0), so height and radius are unchanged.
        Assert.True(after.IsEqualApprox(new Vector3(before.Z, before.Y, -before.X)), $"{before} -> {after}");

        // A reset step naming the defender (target 1) puts the defender back home.
        arena.Defender.MoveOffset = new Vector3(0, 0, 5);
        DaldedorCommands.MoveReset(new BseqCommand(60, 60, 60, 0, 0, (ushort)SeqCommandId.DaldedorMoveReset,
            BitConverter.GetBytes(1)), arena);
        Assert.Equal(Vector3.Zero, arena.Defender.MoveOffset);
    }

    /// <summary>One ETC1A4 block, grey 136 with table 1: only pixel (1,0) has selector 1 (+17) and alpha 0.</summary>
    [Fact]
    public void Etc1a4Texture_DecodesColumnMajorSelectorsAndModifiers()
    {
        var block = BitConverter.GetBytes(0xFFFFFFFFFFF0FFFFUL).Concat(BitConverter.GetBytes(0x8888882400000010UL)).ToArray();
        // The result has 4 bytes per pixel, row after row, so pixel (x, y) starts at (y*4 + x)*4.
        // Pixel (1,0) is at 4 with its alpha at 7, and (0,1) is at 16 with its alpha at 19.
        var rgba = TorvaNo.Battle3D.Garc.Tex3dsDecoder.Decode(block, 4, 4, TorvaNo.Battle3D.Garc.Tex3dsDecoder.TexFormat.ETC1A4)!.GetData();
        Assert.Equal(((byte)153, (byte)0), (rgba[4], rgba[7]));      // (1,0)
        Assert.Equal(((byte)141, (byte)255), (rgba[16], rgba[19])); // (0,1): selector 0, +5
    }
}
