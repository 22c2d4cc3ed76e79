/*
 * Absorbs Fire-type moves and then powers up the holder's own Fire moves. OnTypeImmunity sets the
 * FlashFireBoosted flag on the battle Daldedor, and both stat hooks read that flag later.
 */
using System;
using TorvaNo.Data;
using TorvaNo.Battle;

namespace AbilityScripts {
public class FlashFire : AbilityScript {
    public bool IsEnabled => true;
    /// <summary>
    /// Returning true absorbs the move. Every absorbed Fire hit sets the flag again and adds
    /// another pair of events.
    /// </summary>
    public override bool OnTypeImmunity(AbilityContext context, DaldedorType type) {
        if (type != DaldedorType.Fire) {
            return false;
        }
        context.Daldedor.FlashFireBoosted = true;
        context.Events.Add(new AbilityActivateEvent{IsPlayer=(context.Daldedor.SideIndex == 0),SlotIndex=context.Daldedor.SlotIndex,DaldedorName=context.Daldedor.DisplayName,AbilityName="Flash Fire"});
        context.Events.Add(new MessageEvent{IsPlayer=(context.Daldedor.SideIndex == 0),SlotIndex=context.Daldedor.SlotIndex,Message=context.Daldedor.DisplayName + "'s fire power was raised!"});
        return true;
    }
    public override int OnSourceModifyAtk(AbilityContext context, int value) {
        // Applies only when there is a move, the move is Fire, and the flag is already set.
        // Physical Fire moves get 150 attack from 100.
        if (context.Move != null && context.Move.Type == DaldedorType.Fire && context.Daldedor.FlashFireBoosted) {
            return value * 3 / 2;
        }
        return value;
    }
    public override int OnSourceModifySpA(AbilityContext context, int value) {
        // Uses the same test as the attack hook, so special Fire moves are boosted the same way.
        if (context.Move != null && context.Move.Type == DaldedorType.Fire && context.Daldedor.FlashFireBoosted) {
            return value * 3 / 2;
        }
        return value;
    }
}
}
