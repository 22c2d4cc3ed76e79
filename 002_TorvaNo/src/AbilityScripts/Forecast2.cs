/*
 * Changes the holder's type to match the weather when it enters and again at each residual step.
 * Both hooks share UpdateCastformTypes, which reads the weather, counts it as None if any active
 * Daldedor has Cloud Nine or Air Lock, and maps the result to one type. It writes a single-element
 * OverrideTypes array and adds events only when the type really changes.
 */
using TorvaNo.Data;
using TorvaNo.Battle;

namespace AbilityScripts {
public class Forecast2 : AbilityScript {
    public override void OnStart(AbilityContext context) {
        UpdateCastformTypes(context);
    }
    public override void OnResidual(AbilityContext context) {
        UpdateCastformTypes(context);
    }
    private void UpdateCastformTypes(AbilityContext ctx) {
        DaldedorInstance instance = ctx.Daldedor.Instance;
        BattleDaldedor daldedor = ctx.Daldedor;
        if (daldedor.IsFainted) {
            return;
        }
        // Returns early for any species whose dex number is not 351.
        if (instance.SpeciesDexNumber != 351) {
            return;
        }
        Weather currentWeather = ctx.State.CurrentWeather;
        // Any non-fainted active holder of either suppressing ability, on either side, cancels the
        // weather. The break leaves only the inner loop, but once currentWeather is None it stays
        // None.
        foreach (BattleSide side in ctx.State.Sides) {
            foreach (BattleDaldedor slot in side.ActiveSlots) {
                if (slot != null && !slot.IsFainted) {
                    if (slot.Ability == AbilityId.CloudNine || slot.Ability == AbilityId.AirLock) {
                        currentWeather = Weather.None;
                        break;
                    }
                }
            }
        }
        DaldedorType newType;
        switch (currentWeather) {
            case Weather.Rain:
                newType = DaldedorType.Water;
                break;
            case Weather.Sun:
                newType = DaldedorType.Fire;
                break;
            case Weather.Hail:
                newType = DaldedorType.Ice;
                break;
            // None and any weather not listed above give Normal.
            default:
                newType = DaldedorType.Normal;
                break;
        }
        // Compares against the override when one exists. A holder already forced to Normal in
        // clear weather therefore adds no events.
        DaldedorType[] currentTypes = daldedor.OverrideTypes ?? instance.Types;
        if (currentTypes.Length == 1 && currentTypes[0] == newType) {
            return;
        }
        daldedor.OverrideTypes = new DaldedorType[] { newType };
        ctx.Events.Add(new AbilityActivateEvent{IsPlayer=(daldedor.SideIndex == 0),SlotIndex=daldedor.SlotIndex,DaldedorName=daldedor.DisplayName,AbilityName="Forecast"});
        ctx.Events.Add(new MessageEvent{IsPlayer=(daldedor.SideIndex == 0),SlotIndex=daldedor.SlotIndex,Message=daldedor.DisplayName + " transformed!"});
    }
}
}
