using System;
using Godot;
using TorvaNo.Data;
using TorvaNo.Overworld;
using TorvaNo.UI;
using Xunit;
namespace TorvaNo.Tests;
[Collection("GameData")]
public class TryScratch
{
    static void P(string s) => Console.WriteLine("TRY " + s);
    [Fact]
    public void Try()
    {
        var w = new World();
        P($"start {w.Player.ChunkCoord} {w.Player.LocalTile} screen={w.Screen?.GetType().Name}");
        P("walk up 1 => " + w.Walk(Key.Up, 1) + $" {w.Player.LocalTile} screen={w.Screen?.GetType().Name}");
        P("TEXT:" + w.Text().Replace("\n"," | "));
        w.Talk();
        P($"after talk screen={w.Screen?.GetType().Name} flag={OverworldScene.Player.EventFlags.Contains("seen_pallet_intro")}");
        P("walk up 2 => " + w.Walk(Key.Up, 2) + $" {w.Player.ChunkCoord} {w.Player.LocalTile}");
        w.Step(90);
        P($"after warp {w.Player.ChunkCoord} {w.Player.LocalTile} screen={w.Screen?.GetType().Name}");
        w.Talk();
        // in Oak's lab (5,8). Nurse at (8,3). walk up to (5,4)? Oak at 5,3
        P("walk up => " + w.Walk(Key.Up, 4) + $" {w.Player.LocalTile}");
        w.Key(Key.Z); w.Step(5);
        P($"talk oak screen={w.Screen?.GetType().Name} TEXT:" + w.Text().Replace("\n"," | "));
        w.Talk();
        P($"after oak: party={OverworldScene.Player.Party.Count} screen={w.Screen?.GetType().Name}");
        w.Key(Key.Z); w.Step(30);
        P($"after pick: party={OverworldScene.Player.Party.Count} screen={w.Screen?.GetType().Name} TEXT:" + w.Text().Replace("\n"," | "));
        w.Talk(); w.Step(30); w.Talk();
        P($"after pick2: party={OverworldScene.Player.Party.Count} screen={w.Screen?.GetType().Name} flags={string.Join(",", OverworldScene.Player.EventFlags)}");
        P("walk down => " + w.Walk(Key.Down, 6) + $" {w.Player.ChunkCoord} {w.Player.LocalTile}");
        w.Step(90);
        P($"after warp back {w.Player.ChunkCoord} {w.Player.LocalTile} screen={w.Screen?.GetType().Name}");
        w.Talk();
        P("walk right/up => " + w.Walk(Key.Right, 11) + " " + w.Walk(Key.Up, 14) + $" {w.Player.ChunkCoord} {w.Player.LocalTile}");
        P("walk up => " + w.Walk(Key.Up, 20) + $" {w.Player.ChunkCoord} {w.Player.LocalTile} screen={w.Screen?.GetType().Name}");
        w.Talk();
        P("walk up => " + w.Walk(Key.Up, 20) + $" {w.Player.ChunkCoord} {w.Player.LocalTile} screen={w.Screen?.GetType().Name}");
        w.Talk();
        w.Key(Key.Escape); w.Step(10);
        P($"menu screen={w.Screen?.GetType().Name} TEXT:" + w.Text().Replace("\n"," | "));
    }
}
