/*
 * Finds the first NPC, in list order, that is an undefeated trainer in the player's current chunk
 * and can see the player along its facing direction. CheckTrainerSight filters each NPC by chunk,
 * trainer data, movement, level and defeat state, then hands the survivors to IsInLineOfSight.
 * IsGymDefeated runs once up front, and when it returns true every trainer in that chunk is
 * ignored.
 */
using System.Collections.Generic;
using Godot;
using TorvaNo.Data;
using TorvaNo.Overworld;

namespace TorvaNo.Systems;

public static class TrainerSightSystem
{
    public static NpcEntity CheckTrainerSight(
        IReadOnlyList<NpcEntity> npcs,
        Vector2I playerTile,
        HashSet<string> defeatedTrainers,
        Vector2I currentChunk,
        MapChunk chunk = null,
        int playerLevel = 0)
    {
        bool gymDefeated = IsGymDefeated(npcs, currentChunk);

        foreach (NpcEntity npc in npcs)
        {
            if (npc.ChunkCoord != currentChunk) continue;

            NpcDefinition def = npc.Definition;
            if (!def.IsTrainer || def.SightRange <= 0 || def.Team == null ||
                def.Team.Length == 0 || npc.IsMoving || npc.Level != playerLevel)
                continue;
            // NPCs with a badge index are never triggered by sight here.
            if (def.Badge >= 0 || gymDefeated)
                continue;

            // The key must match the format used when trainers are added to the set; for example,
            // chunk (3,-1) with tile (5,7) gives "3,-1_5_7".
            string key = $"{npc.ChunkCoord.X},{npc.ChunkCoord.Y}_{def.TileX}_{def.TileY}";
            if (defeatedTrainers.Contains(key)) continue;

            if (IsInLineOfSight(npc, playerTile, chunk))
                return npc;
        }

        return null;
    }

    private static bool IsGymDefeated(IReadOnlyList<NpcEntity> npcs, Vector2I chunkCoord)
    {
        foreach (NpcEntity npc in npcs)
        {
            if (npc.ChunkCoord != chunkCoord) continue;
            if (npc.Definition.Badge < 0) continue;
            // Only the first badge-holding NPC in the chunk decides the result; for example, Badge
            // 2 checks the flag "beat_gym_2".
            return EventSystem.HasFlag($"beat_gym_{npc.Definition.Badge}");
        }
        return false;
    }

    private static bool IsInLineOfSight(NpcEntity npc, Vector2I playerTile, MapChunk chunk)
    {
        Vector2I facing = npc.FacingDir;
        if (facing == Vector2I.Zero) return false;

        int sightRange = npc.Definition.SightRange;
        for (int step = 1; step <= sightRange; step++)
        {
            Vector2I ckTile = npc.TilePos + facing * step;
            // The player check comes before the walkability check, so a player on a non-walkable
            // tile is still seen. A blocking tile before the player ends the sight line, and a
            // null chunk means nothing blocks.
            if (ckTile == playerTile)
                return true;
            if (chunk != null && !chunk.IsTileWalkable(ckTile.X, ckTile.Y))
                return false;
        }

        return false;
    }
}
