/*
 * Holds battle layout settings; each static preset builds a new instance on every read and differs
 * only in ActivePerSide.
 */
namespace TorvaNo.Battle;

public class BattleFormat { public int ActivePerSide { get; set; } = 1; public int MaxTeamSize { get; set; } = 6; public bool TeamPreview { get; set; } public int Generation { get; set; } = 6; public static BattleFormat Singles => new() { ActivePerSide = 1 }; public static BattleFormat Doubles => new() { ActivePerSide = 2 }; public static BattleFormat Triples => new() { ActivePerSide = 3 }; }
