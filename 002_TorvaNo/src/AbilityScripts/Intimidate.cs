/*
 * On entry, lowers the attack of each non-fainted opposing active Daldedor by one stage through
 * the context's ApplyStatChange delegate.
 */
using TorvaNo.Data;
using TorvaNo.Battle;

namespace AbilityScripts {
public class Intimidate : AbilityScript {
    public override void OnStart(AbilityContext context) {
        BattleDaldedor daldedor = context.Daldedor;
        BattleSide opposingSide = context.State.GetOpposingSide(daldedor.SideIndex);
        // The activation event is added before any target is checked, so it appears even with no
        // valid foe.
        context.Events.Add(new AbilityActivateEvent{IsPlayer=(daldedor.SideIndex == 0),SlotIndex=daldedor.SlotIndex,DaldedorName=daldedor.DisplayName,AbilityName="Intimidate"});
        foreach (BattleDaldedor current in opposingSide.ActiveSlots) {
            if (current != null && !current.IsFainted) {
                // Passes the holder as the source. If ApplyStatChange is null, nothing changes.
                context.ApplyStatChange?.Invoke(current, StatType.Attack, -1, context.Events, daldedor);
            }
        }
    }
}
}
