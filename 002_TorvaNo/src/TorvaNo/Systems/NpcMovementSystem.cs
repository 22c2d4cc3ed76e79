/*
 * Drives idle NPC behaviour each frame. Each NPC with a movement type counts down its own
 * cooldown, and when it runs out the NPC turns at random, turns clockwise, or tries one tile step
 * near its home tile. Walkability, occupancy and world positions for steps all come from the one
 * chunk and manager passed to Update.
 */
using System;
using System.Collections.Generic;
using Godot;
using TorvaNo.Overworld;
using TorvaNo.Data;

namespace TorvaNo.Systems;

/// <summary>
/// Handles per-frame NPC movement: look, spin, wander.
/// </summary>
public static class NpcMovementSystem
{
    private static readonly Random Rng = new();
    private static readonly Vector2I[] Directions =
    {
        Vector2I.Up, Vector2I.Down, Vector2I.Left, Vector2I.Right,
    };

    /// <summary>Update all NPCs: cooldown, movement, facing.</summary>
    public static void Update(IReadOnlyList<NpcEntity> npcs, NpcManager manager, MapChunk? chunk, double delta)
    {
        if (chunk == null) return;

        foreach (var npc in npcs)
        {
            if (npc.IsMoving || npc.IsInteracting) continue;

            var moveType = npc.Definition.MovementType;
            if (string.IsNullOrEmpty(moveType) || moveType == "none") continue;

            npc.MovementCooldown -= delta;
            // The cooldown is reset before acting, so a rejected wander step still waits 1.5 to
            // 4.5 seconds (1.5 + 0..3) before the next try.
            if (npc.MovementCooldown > 0) continue;

            // Reset cooldown for next action
            npc.MovementCooldown = 1.5 + Rng.NextDouble() * 3.0;

            // Other type strings do nothing but still use up the cooldown.
            switch (moveType)
            {
                case "look":
                    // Random direction change without movement
                    npc.FaceDirection(RandomDirection());
                    break;
                case "spin":
                    // Cycle through 4 directions clockwise
                    npc.FaceDirection(NextClockwise(npc.FacingDir));
                    break;
                case "wander":
                    TryWander(npc, manager, chunk);
                    break;
            }
        }
    }

    private static void TryWander(NpcEntity npc, NpcManager mgr, MapChunk chunk)
    {
        var dir = RandomDirection();
        var target = npc.TilePos + dir;

        // Check wander radius
        int dx = Math.Abs(target.X - npc.HomeTile.X);
        int dy = Math.Abs(target.Y - npc.HomeTile.Y);
        int radius = npc.Definition.WanderRadius;
        // The radius bounds a square around HomeTile. With home (5,5) and radius 2, x and y may
        // range over 3..7, so a step to (8,5) gives dx 3 and is rejected.
        if (dx > radius || dy > radius) return;

        // Check walkability
        if (!chunk.IsTileWalkable(target.X, target.Y)) return;
        if (mgr.IsTileOccupiedByNpc(target, npc)) return;

        // Face and move
        npc.FaceDirection(dir);
        // Tile coordinates are local to the chunk, so the world target is the chunk's origin plus
        // the tile times TileSize.
        var targetWorldPos = chunk.Position + new Vector2(target.X * GameConstants.TileSize, target.Y * GameConstants.TileSize);
        npc.MoveToTile(targetWorldPos, target, 0.35f);
    }

    private static Vector2I RandomDirection()
    {
        return Directions[Rng.Next(Directions.Length)];
    }

    private static Vector2I NextClockwise(Vector2I dir)
    {
        if (dir == Vector2I.Up) return Vector2I.Right;
        if (dir == Vector2I.Right) return Vector2I.Down;
        if (dir == Vector2I.Down) return Vector2I.Left;
        return Vector2I.Up;
    }
}
