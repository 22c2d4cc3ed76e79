/*
 * Holds the AI lookup tables. The item and Pokémon-change tables start null, and four move-table
 * lists (basic, double, expert, strong) start empty.
 */
using System.Collections.Generic;

namespace BattleEngine.AI;

/// <summary>
/// AI 数据包 — 包含各种 AI 相关数据的容器
/// </summary>
public class AiDataBundle
{
    public AiItemTableList? ItemTable { get; set; }
    public AiPokechangeTableList? PokechangeTable { get; set; }
    public List<AiWazaTableList> BasicTables { get; set; } = new();
    public List<AiWazaTableList> DoubleTables { get; set; } = new();
    public List<AiWazaTableList> ExpertTables { get; set; } = new();
    public List<AiWazaTableList> StrongTables { get; set; } = new();
}
