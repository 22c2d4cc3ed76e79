using System;
using System.Collections.Generic;
using Godot;

namespace TorvaNo.Systems;

/// <summary>
/// BFS-based tile pathfinding for enemy movement.
/// Finds shortest path from source to destination respecting walkability and blocked tiles.
/// </summary>
public static class TilePathfinder
{
    private static readonly Vector2I[] Dirs = { Vector2I.Up, Vector2I.Down, Vector2I.Left, Vector2I.Right };

    /// <summary>
    /// BFS shortest path from start to goal.
    /// isWalkable: (x, z) → true if tile is walkable
    /// blockedTiles: set of tiles occupied by other entities (can be null)
    /// Returns list of tiles excluding start. First tile reached first.
    /// </summary>
    public static List<Vector2I>? FindPath(
        Vector2I start, Vector2I goal,
        Func<int, int, bool> isWalkable,
        HashSet<Vector2I>? blockedTiles = null)
    {
        // An empty list means already there, while null below means unreachable.
        if (start == goal) return new List<Vector2I>();

        var queue = new Queue<Vector2I>();
        var cameFrom = new Dictionary<Vector2I, Vector2I>();
        queue.Enqueue(start);
        // Start maps to itself. cameFrom doubles as the visited set, and the reconstruction loop
        // stops at this entry.
        cameFrom[start] = start;

        while (queue.Count > 0)
        {
            var current = queue.Dequeue();
            if (current == goal)
            {
                // Reconstruct path
                var path = new List<Vector2I>();
                var node = goal;
                while (node != start)
                {
                    path.Add(node);
                    node = cameFrom[node];
                }
                path.Reverse();
                return path;
            }

            // The fixed direction order decides which of several equally short paths is returned.
            foreach (var d in Dirs)
            {
                var next = current + d;
                if (cameFrom.ContainsKey(next)) continue;
                // The goal skips the walkable and blocked checks, so a path may end on an occupied
                // tile such as the target's own.
                if (next != goal && (!isWalkable(next.X, next.Y) ||
                    (blockedTiles != null && blockedTiles.Contains(next))))
                    continue;

                cameFrom[next] = current;
                queue.Enqueue(next);
            }
        }

        return null; // No path found
    }

    /// <summary>
    /// Find adjacent tile to target that is closest to start, respecting walkability.
    /// </summary>
    public static Vector2I? FindBestAdjacentTile(
        Vector2I target, Vector2I from,
        Func<int, int, bool> isWalkable)
    {
        Vector2I? best = null;
        int bestDist = int.MaxValue;

        foreach (var d in Dirs)
        {
            var adj = target + d;
            if (!isWalkable(adj.X, adj.Y)) continue;

            // Manhattan distance from the from tile, not path length, and blocked tiles are not
            // checked. Ties keep the first in Dirs order; null if no neighbour is walkable.
            int dist = Math.Abs(adj.X - from.X) + Math.Abs(adj.Y - from.Y);
            if (dist < bestDist)
            {
                bestDist = dist;
                best = adj;
            }
        }

        return best;
    }
}
