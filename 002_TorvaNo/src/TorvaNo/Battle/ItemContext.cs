/*
 * Carries the battle participants, move details, damage figures and shared event list to item
 * hooks for a single trigger, so one object serves every hook signature. Consumed records that
 * ConsumeItem used up the held item.
 */
namespace TorvaNo.Battle;

using System.Collections.Generic;
using TorvaNo.Data;

/// <summary>
/// Context passed to item script hooks.
/// </summary>
public class ItemContext
{
    public BattleDaldedor Holder { get; set; }
    public BattleDaldedor Attacker { get; set; }
    public BattleDaldedor Target { get; set; }
    public BattleState State { get; set; }
    public List<BattleEvent> Events { get; set; }
    public MoveData Move { get; set; }
    public int Damage { get; set; }
    public float Effectiveness { get; set; } = 1f;
    public bool IsCritical { get; set; }
    public DaldedorType MoveType { get; set; }
    public MoveCategory MoveCategory { get; set; }
    public bool Consumed { get; set; }
}
