/*
 * At each residual step in rain, clears the holder's status condition and reports the cure with
 * three events.
 */
using TorvaNo.Data;
using TorvaNo.Battle;

namespace AbilityScripts {
public class Hydration : AbilityScript {
    public bool IsActive => true;
    public override void OnResidual(AbilityContext context) {
        BattleDaldedor daldedor = context.Daldedor;
        if (daldedor.IsFainted) {
            return;
        }
        if (context.State.CurrentWeather != Weather.Rain) {
            return;
        }
        // Leaving early here means no events are added when there is nothing to cure.
        if (daldedor.Instance.Status == StatusCondition.None) {
            return;
        }
        daldedor.Instance.Status = StatusCondition.None;
        context.Events.Add(new AbilityActivateEvent{IsPlayer=(daldedor.SideIndex == 0),SlotIndex=daldedor.SlotIndex,DaldedorName=daldedor.DisplayName,AbilityName="Hydro Power"});
        // This StatusEvent carries the new status None and does not set Cured.
        context.Events.Add(new StatusEvent{IsPlayer=(daldedor.SideIndex == 0),SlotIndex=daldedor.SlotIndex,Status=StatusCondition.None,DaldedorName=daldedor.DisplayName});
        context.Events.Add(new MessageEvent{IsPlayer=(daldedor.SideIndex == 0),SlotIndex=daldedor.SlotIndex,Message=daldedor.DisplayName + "'s status condition was healed by its Hydro Power!"});
    }
}
}
