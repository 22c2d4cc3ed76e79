namespace TorvaNo.Battle;

using System.Collections.Generic;
using TorvaNo.Data;

/// <summary>
/// One battler's choice for a turn. The caller sets Type and MoveIndex/SwitchIndex/TargetSlot;
/// the engine fills Side, SlotIndex and User, and SortActions fills Priority and Speed.
/// MoveIndex -1 means Struggle.
/// </summary>
public class BattleAction
{
    public BattleActionType Type { get; set; }
    public int MoveIndex { get; set; }
    public int SwitchIndex { get; set; }
    public int Side { get; set; }
    public int SlotIndex { get; set; }
    public int TargetSlot { get; set; }
    public BattleDaldedor User { get; set; }
    public int Priority { get; set; }
    public int Speed { get; set; }
    /// <summary>Events shown just before the action runs (Quick Claw announcement).</summary>
    public List<BattleEvent> PreActionEvents { get; set; }
}
