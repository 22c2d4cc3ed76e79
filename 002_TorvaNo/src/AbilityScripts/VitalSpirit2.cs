/*
 * Keeps the holder awake. Start clears sleep it already has on entry, and OnSetStatus refuses any
 * new sleep.
 */
using TorvaNo.Data;
using TorvaNo.Battle;

namespace AbilityScripts {
public class VitalSpirit2 : AbilityScript {
    public bool IsEnabled => true;
    public override void OnStart(AbilityContext context) {
        if (context.Daldedor.Instance.Status == StatusCondition.Sleep) {
            context.Daldedor.Instance.Status = StatusCondition.None;
            // The label is "Vital Spirit" only when the holder's Ability is VitalSpirit. Any other
            // ability uses "Insomnia".
            string labelnew = (context.Daldedor.Ability == AbilityId.VitalSpirit) ? "Vital Spirit" : "Insomnia";
            context.Events.Add(new AbilityActivateEvent{IsPlayer=(context.Daldedor.SideIndex == 0),SlotIndex=context.Daldedor.SlotIndex,DaldedorName=context.Daldedor.DisplayName,AbilityName=labelnew});
            // Reports Sleep with Cured set, because the status was already cleared just above.
            context.Events.Add(new StatusEvent{IsPlayer=(context.Daldedor.SideIndex == 0),SlotIndex=context.Daldedor.SlotIndex,Status=StatusCondition.Sleep,Cured=true,DaldedorName=context.Daldedor.DisplayName});
        }
    }
    public override bool OnSetStatus(AbilityContext context, StatusCondition status) {
        // Only Sleep is refused, with a false return after the events. Every other status returns
        // true.
        if (status == StatusCondition.Sleep) {
            context.Events.Add(new AbilityActivateEvent{IsPlayer=(context.Daldedor.SideIndex == 0),SlotIndex=context.Daldedor.SlotIndex,DaldedorName=context.Daldedor.DisplayName,AbilityName=((context.Daldedor.Ability == AbilityId.VitalSpirit) ? "Vital Spirit" : "Insomnia")});
            context.Events.Add(new MessageEvent{IsPlayer=(context.Daldedor.SideIndex == 0),SlotIndex=context.Daldedor.SlotIndex,Message=context.Daldedor.DisplayName + "'s Insomnia prevents it from falling asleep!"});
            return false;
        }
        return true;
    }
}
}
