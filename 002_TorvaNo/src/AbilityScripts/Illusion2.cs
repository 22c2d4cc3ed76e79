/*
 * Sets a disguise on entry and drops it when the holder takes a damaging hit. Both hooks share the
 * IllusionDisguise field.
 */
using TorvaNo.Data;
using TorvaNo.Battle;

namespace AbilityScripts {
public class Illusion2 : AbilityScript {
    public bool IsEnabled => false;
    public override void OnStart(AbilityContext context) {
        BattleDaldedor daldedor = context.Daldedor;
        BattleSide side = context.State.Sides[daldedor.SideIndex];
        DaldedorInstance disguise = null;
        // Searches from the last team member backward and takes the first other team member with
        // HP above zero.
        for (int i = side.Team.Count - 1; i >= 0; i--) {
            DaldedorInstance daldedorInstance = side.Team[i];
            // Compares by reference against the holder's own instance.
            if (daldedorInstance != daldedor.Instance && daldedorInstance.CurrentHp > 0) {
                disguise = daldedorInstance;
                break;
            }
        }
        // If no team member qualifies, any earlier disguise value is left as it was.
        if (disguise == null) {
            return;
        }
        daldedor.IllusionDisguise = disguise;
    }
    public override void OnDamagingHit(AbilityContext context) {
        // Adds a message only if a disguise is active, so later hits add nothing.
        if (context.Daldedor.IllusionDisguise == null) {
            return;
        }
        context.Daldedor.IllusionDisguise = null;
        context.Events.Add(new MessageEvent{IsPlayer=(context.Daldedor.SideIndex == 0),SlotIndex=context.Daldedor.SlotIndex,Message=context.Daldedor.DisplayName + "'s illusion was broken!"});
    }
}
}
