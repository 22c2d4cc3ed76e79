/*
 * During hail at each residual step, heals the holder by a sixteenth of its max HP.
 */
using System;
using TorvaNo.Data;
using TorvaNo.Battle;

namespace AbilityScripts {
public class IceBody2 : AbilityScript {
    public bool IsActive => true;
    public override void OnResidual(AbilityContext context) {
        BattleDaldedor daldedor = context.Daldedor;
        if (daldedor.IsFainted) {
            return;
        }
        if (context.State.CurrentWeather != Weather.Hail) {
            return;
        }
        // Always heals at least 1: MaxHp 15 gives 0, which becomes 1, and MaxHp 160 gives 10.
        int amount = Math.Max(1, daldedor.MaxHp / 16);
        int healed = daldedor.Heal(amount);
        // Heal returns the HP actually restored, so a holder at full HP adds no events.
        if (healed > 0) {
            context.Events.Add(new MessageEvent{IsPlayer=(daldedor.SideIndex == 0),SlotIndex=daldedor.SlotIndex,Message=daldedor.DisplayName + "'s Hygiene Hail is absorbing the ice!"});
            context.Events.Add(new HealEvent{IsPlayer=(daldedor.SideIndex == 0),SlotIndex=daldedor.SlotIndex,Amount=healed,NewHp=daldedor.CurrentHp,MaxHp=daldedor.MaxHp});
        }
    }
}
}
