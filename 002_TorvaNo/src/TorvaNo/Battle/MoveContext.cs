namespace TorvaNo.Battle;

using System.Collections.Generic;
using TorvaNo.Data;

/// <summary>
/// Context passed to move script hooks.
/// </summary>
public class MoveContext
{
    /// <summary>
    /// Defender is a single target while Targets holds all of them for spread moves.
    /// </summary>
    public BattleDaldedor Attacker { get; set; }
    public BattleDaldedor Defender { get; set; }
    public List<BattleDaldedor> Targets { get; set; }
    public MoveData Move { get; set; }
    public BattleState State { get; set; }
    public List<BattleEvent> Events { get; set; }
    public float Effectiveness { get; set; } = 1f;
    public bool IsCritical { get; set; }
    public int Damage { get; set; }
    public bool Failed { get; set; }
    public bool Blocked { get; set; }
    /// <summary>
    /// CurrentHit counts the hit in progress out of HitCount.
    /// </summary>
    public int CurrentHit { get; set; }
    public int HitCount { get; set; } = 1;
    /// <summary>
    /// When set, this type replaces the move's own type for the hit.
    /// </summary>
    public DaldedorType? MoveTypeOverride { get; set; }
    /// <summary>
    /// Reference to the MoveEffectProcessor, providing access to ApplySecondaryEffects and other utilities.
    /// </summary>
    public MoveEffectProcessor Processor { get; set; }
}
