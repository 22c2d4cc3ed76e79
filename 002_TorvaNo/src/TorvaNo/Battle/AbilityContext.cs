namespace TorvaNo.Battle;

using System;
using System.Collections.Generic;
using TorvaNo.Data;

/// <summary>
/// Context passed to ability script hooks. Daldedor is the ability's owner; Attacker and Target
/// describe the hit and are set by the AbilityProcessor hook that builds the context.
/// </summary>
public class AbilityContext
{
    public BattleDaldedor Daldedor { get; set; }
    public BattleDaldedor Attacker { get; set; }
    public BattleDaldedor Target { get; set; }
    public BattleState State { get; set; }
    public List<BattleEvent> Events { get; set; }
    public MoveData Move { get; set; }
    public DaldedorType MoveType { get; set; }
    public MoveCategory MoveCategory { get; set; }
    public int Damage { get; set; }
    public float Effectiveness { get; set; } = 1f;
    public bool IsCritical { get; set; }
    /// <summary>
    /// Routes stat changes through the move processor (target, stat, stages, events, source);
    /// null while the processor's MoveProcessor is unset.
    /// </summary>
    public Action<BattleDaldedor, StatType, int, List<BattleEvent>, BattleDaldedor> ApplyStatChange { get; set; }
}
