/*
 * Blocks attack drops caused by opposing Daldedor and lets every other stat change through.
 * Returning true allows the change, and returning false stops it after the events are added.
 */
using TorvaNo.Data;
using TorvaNo.Battle;

namespace AbilityScripts {
public class HyperCutter : AbilityScript {
    public bool IsEnabled => true;
    public override bool OnTryStatChange(AbilityContext context, StatType stat, int stages, BattleDaldedor source) {
        // Rises and zero-stage changes always pass, as do changes to any other stat.
        if (stat != StatType.Attack || stages >= 0) {
            return true;
        }
        // Drops with no source, and drops from the holder or an ally on its own side, pass.
        if (source == null || source.SideIndex == context.Daldedor.SideIndex) {
            return true;
        }
        context.Events.Add(new AbilityActivateEvent{IsPlayer=(context.Daldedor.SideIndex == 0),SlotIndex=context.Daldedor.SlotIndex,DaldedorName=context.Daldedor.DisplayName,AbilityName="Illusory Power"});
        context.Events.Add(new MessageEvent{IsPlayer=(context.Daldedor.SideIndex == 0),SlotIndex=context.Daldedor.SlotIndex,Message=context.Daldedor.DisplayName + "'s Illusory Power blocks stat reduction!"});
        return false;
    }
}
}
