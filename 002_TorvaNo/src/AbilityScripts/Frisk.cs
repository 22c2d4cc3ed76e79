/*
 * On entry, announces each held item found among the non-fainted opposing active Daldedor. It adds
 * a separate activation event and message for each item, so two item-holding foes produce two
 * pairs.
 */
using System.Collections.Generic;
using TorvaNo.Data;
using TorvaNo.Battle;

namespace AbilityScripts {
public class Frisk : AbilityScript {
    public override void OnStart(AbilityContext context) {
        BattleDaldedor daldedor = context.Daldedor;
        BattleSide opposingSide = context.State.GetOpposingSide(daldedor.SideIndex);
        foreach (BattleDaldedor slot in opposingSide.ActiveSlots) {
            if (slot != null && !slot.IsFainted && !string.IsNullOrEmpty(slot.HeldItemString)) {
                // Uses the item's data name when DataManager has the item, and the raw item string
                // otherwise.
                string displayName = DataManager.Instance?.GetItem(slot.HeldItemString)?.Name ?? slot.HeldItemString;
                context.Events.Add(new AbilityActivateEvent{IsPlayer=(daldedor.SideIndex == 0),SlotIndex=daldedor.SlotIndex,DaldedorName=daldedor.DisplayName,AbilityName="Frisk"});
                List<BattleEvent> events = context.Events;
                MessageEvent messageEvent = new MessageEvent();
                messageEvent.IsPlayer = (daldedor.SideIndex == 0);
                messageEvent.SlotIndex = daldedor.SlotIndex;
                messageEvent.Message = daldedor.DisplayName + " frisked " + slot.DisplayName + " and found one " + displayName + "!";
                events.Add(messageEvent);
            }
        }
    }
}
}
