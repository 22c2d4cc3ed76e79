/*
 * Blocks damaging moves whose effectiveness is 1 or lower by returning false from OnTryHit and
 * reporting no effect.
 */
using TorvaNo.Battle;
using TorvaNo.Data;

namespace ExtraMoveScripts;

/// <summary>
/// Damaging moves that are not super effective have no effect.
/// </summary>
public class ResistHitBlockAbility : AbilityScript
{
    public bool IsEnabled() => false;

    public override bool OnTryHit(AbilityContext context)
    {
        // Status moves always pass.
        if (context.MoveCategory == MoveCategory.Status)
            return true;
        // Only effectiveness above 1 lets the hit through, so a neutral 1.0 hit and a resisted 0.5
        // hit are both blocked.
        if (context.Effectiveness > 1f)
            return true;

        context.Events.Add(new AbilityActivateEvent
        {
            IsPlayer = context.Daldedor.SideIndex == 0,
            SlotIndex = context.Daldedor.SlotIndex,
            DaldedorName = context.Daldedor.DisplayName,
            AbilityName = GameText.Get("Data.Ability.WaterBubble"),
        });
        context.Events.Add(new NoEffectEvent
        {
            IsPlayer = context.Daldedor.SideIndex == 0,
            SlotIndex = context.Daldedor.SlotIndex,
            DaldedorName = context.Daldedor.DisplayName,
            Reason = "Water Veil",
        });
        // False stops the hit.
        return false;
    }
}
