/*
 * After damage, hurts an attacker that used a contact move. The attacker loses an eighth of its
 * max HP unless it is fainted, missing, or has MagicGuard.
 */
using System;
using TorvaNo.Data;
using TorvaNo.Battle;

namespace AbilityScripts {
public class RoughSkin : AbilityScript {
    public override void OnAfterDamage(AbilityContext context) {
        if (context.Move == null || !context.Move.Contact) {
            return;
        }
        // A missing or fainted attacker takes nothing.
        if (context.Attacker == null || context.Attacker.IsFainted) {
            return;
        }
        if (context.Attacker.Ability == AbilityId.MagicGuard) {
            return;
        }
        // The loss is at least 1: MaxHp 100 gives 12, and MaxHp 7 gives 1.
        int amount = Math.Max(1, context.Attacker.MaxHp / 8);
        int dealt = context.Attacker.ApplyDamage(amount);
        // ApplyDamage returns the HP actually removed. When it returns 0, no events are added.
        if (dealt > 0) {
            // The activation event belongs to the holder. The damage event and message belong to
            // the attacker.
            context.Events.Add(new AbilityActivateEvent{IsPlayer=(context.Daldedor.SideIndex == 0),SlotIndex=context.Daldedor.SlotIndex,DaldedorName=context.Daldedor.DisplayName,AbilityName="Iron Barbs"});
            context.Events.Add(new DamageEvent{IsPlayer=(context.Attacker.SideIndex == 0),SlotIndex=context.Attacker.SlotIndex,Damage=dealt,NewHp=context.Attacker.CurrentHp,MaxHp=context.Attacker.MaxHp});
            context.Events.Add(new MessageEvent{IsPlayer=(context.Attacker.SideIndex == 0),SlotIndex=context.Attacker.SlotIndex,Message=context.Attacker.DisplayName + " was hurt by " + context.Daldedor.DisplayName + "'s Iron Barbs!"});
        }
    }
}
}
