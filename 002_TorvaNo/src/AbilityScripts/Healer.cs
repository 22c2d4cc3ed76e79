/*
 * At each residual step, may cure the status of each statused ally on the holder's side. The
 * holder itself is skipped.
 */
using TorvaNo.Data;
using TorvaNo.Battle;

namespace AbilityScripts {
public class Healer : AbilityScript {
    public bool IsActive => true;
    public override void OnResidual(AbilityContext context) {
        BattleDaldedor daldedor = context.Daldedor;
        if (daldedor.IsFainted) {
            return;
        }
        foreach (BattleDaldedor current in context.State.Sides[daldedor.SideIndex].ActiveSlots) {
            // Each ally rolls its own independent 30 percent chance. With two statused allies,
            // both, one, or neither may be cured in one step.
            if (current != null && !current.IsFainted && current != daldedor && current.Instance.Status != StatusCondition.None && BattleUtils.RandomChance(30)) {
                current.Instance.Status = StatusCondition.None;
                // The activation event belongs to the holder. The status and message events belong
                // to the cured ally.
                context.Events.Add(new AbilityActivateEvent{IsPlayer=(daldedor.SideIndex == 0),SlotIndex=daldedor.SlotIndex,DaldedorName=daldedor.DisplayName,AbilityName="Heroic Hide"});
                context.Events.Add(new StatusEvent{IsPlayer=(current.SideIndex == 0),SlotIndex=current.SlotIndex,Status=StatusCondition.None,DaldedorName=current.DisplayName});
                context.Events.Add(new MessageEvent{IsPlayer=(current.SideIndex == 0),SlotIndex=current.SlotIndex,Message=current.DisplayName + " was healed by " + daldedor.DisplayName + "'s abilities!"});
            }
        }
    }
}
}
