/*
 * Rejects moves against Grass- or Electric-type defenders in OnTryHit, checking Grass first;
 * either case emits a NoEffectEvent without a reason string and returns false, while other
 * defenders pass with true.
 */
using TorvaNo.Battle;
using TorvaNo.Data;

namespace MoveScripts3;

public class ImmunityCheckMove : MoveScript
{
    public override bool OnTryHit(MoveContext context)
    {
        if (context.Defender.HasType(DaldedorType.Grass))
        {
            context.Events.Add(new NoEffectEvent
            {
                IsPlayer = context.Defender.SideIndex == 0,
                SlotIndex = context.Defender.SlotIndex,
                DaldedorName = context.Defender.DisplayName
            });
            return false;
        }

        if (context.Defender.HasType(DaldedorType.Electric))
        {
            context.Events.Add(new NoEffectEvent
            {
                IsPlayer = context.Defender.SideIndex == 0,
                SlotIndex = context.Defender.SlotIndex,
                DaldedorName = context.Defender.DisplayName
            });
            return false;
        }

        return true;
    }
}

/// <summary>
/// Overrides no hooks, so all behavior comes from MoveScript.
/// </summary>
public class OtherMoveScript : MoveScript
{
}
