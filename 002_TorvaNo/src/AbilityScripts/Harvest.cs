/*
 * At each residual step, may give back a berry that the holder consumed earlier. It reads the item
 * string from the "last_consumed_item" volatile, restores it with SetBattleItem, and removes the
 * volatile.
 */
using System;
using TorvaNo.Data;
using TorvaNo.Battle;

namespace AbilityScripts {
public class Harvest : AbilityScript {
    public override void OnResidual(AbilityContext context) {
        BattleDaldedor daldedor = context.Daldedor;
        if (daldedor.IsFainted) {
            return;
        }
        if (daldedor.HeldItem != ItemId.None) {
            return;
        }
        // The volatile is set outside this file. An empty or missing value stops the hook.
        string volatileData = daldedor.GetVolatileData<string>("last_consumed_item");
        if (string.IsNullOrEmpty(volatileData)) {
            return;
        }
        // Only item strings ending in "berry" get past this check.
        if (!volatileData.EndsWith("berry") && volatileData != "leppaberry") {
            return;
        }
        // In sun the regrowth always happens. In any other weather it takes a 50 percent roll.
        if (!(context.State.CurrentWeather == Weather.Sun) && !BattleUtils.RandomChance(50)) {
            return;
        }
        daldedor.SetBattleItem(volatileData);
        // Removing the volatile stops the same consumed berry from being restored twice.
        daldedor.RemoveVolatile("last_consumed_item");
        context.Events.Add(new AbilityActivateEvent{IsPlayer=(daldedor.SideIndex == 0),SlotIndex=daldedor.SlotIndex,DaldedorName=daldedor.DisplayName,AbilityName="Harvest"});
        context.Events.Add(new MessageEvent{IsPlayer=(daldedor.SideIndex == 0),SlotIndex=daldedor.SlotIndex,Message=daldedor.DisplayName + " harvested a berry!"});
    }
}
}
