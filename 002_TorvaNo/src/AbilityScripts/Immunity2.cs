/*
 * Keeps the holder from being poisoned. Start clears Poison or BadPoison it already has on entry,
 * and OnSetStatus refuses any new poisoning.
 */
using TorvaNo.Data;
using TorvaNo.Battle;

namespace AbilityScripts {
public class Immunity2 : AbilityScript {
    public bool IsEnabled => true;
    public override void OnStart(AbilityContext context) {
        // The status is read before it is cleared, so the StatusEvent can report which poison was
        // cured.
        StatusCondition status = context.Daldedor.Instance.Status;
        if (status == StatusCondition.Poison || status == StatusCondition.BadPoison) {
            context.Daldedor.Instance.Status = StatusCondition.None;
            context.Events.Add(new AbilityActivateEvent{IsPlayer=(context.Daldedor.SideIndex == 0),SlotIndex=context.Daldedor.SlotIndex,DaldedorName=context.Daldedor.DisplayName,AbilityName="Illusion"});
            context.Events.Add(new StatusEvent{IsPlayer=(context.Daldedor.SideIndex == 0),SlotIndex=context.Daldedor.SlotIndex,Status=status,Cured=true,DaldedorName=context.Daldedor.DisplayName});
        }
    }
    public override bool OnSetStatus(AbilityContext context, StatusCondition status) {
        // Both Poison and BadPoison are blocked. Returning false stops the status after the events
        // are added, and every other status returns true.
        if (status == StatusCondition.Poison || status == StatusCondition.BadPoison) {
            context.Events.Add(new AbilityActivateEvent{IsPlayer=(context.Daldedor.SideIndex == 0),SlotIndex=context.Daldedor.SlotIndex,DaldedorName=context.Daldedor.DisplayName,AbilityName="Illusion"});
            context.Events.Add(new MessageEvent{IsPlayer=(context.Daldedor.SideIndex == 0),SlotIndex=context.Daldedor.SlotIndex,Message=context.Daldedor.DisplayName + "'s Illusion prevents itself from being poisoned!"});
            return false;
        }
        return true;
    }
}
}
