using TorvaNo.Battle;
using TorvaNo.Data;

namespace ExtraMoveScripts;

/// <summary>
/// Zen Mode: Darmanitan in Standard mode at ≤50% HP forms Zen mode (Fire/Psychic).
/// Only works on Darmanitan (dex #555).
/// </summary>
public class LowHpTypeChangeAbility : AbilityScript
{
    /// <summary>
    /// Checked at each residual step, so the form switches at end of turn and not when the Daldedor
    /// is hit.
    /// </summary>
    public override void OnResidual(AbilityContext context)
    {
        var daldedor = context.Daldedor;
        if (daldedor.IsFainted)
            return;

        // Zen Mode only applies to Darmanitan
        if (daldedor.Instance.SpeciesDexNumber != 555)
            return;

        // Uses integer comparison to avoid a division, so exactly half counts. 50 of 100 is low,
        // but 51 of 101 is not.
        bool lowHp = daldedor.CurrentHp * 2 <= daldedor.MaxHp;
        // The ZenMode volatile tracks the current form, so repeated turns at low HP do not
        // re-trigger the switch.
        bool isZenForm = daldedor.HasVolatile("ZenMode");

        if (lowHp && !isZenForm)
        {
            // Switch to Fire/Psychic form
            daldedor.AddVolatile("ZenMode");
            // Replaces all types with Fire and Psychic while the form lasts.
            daldedor.OverrideTypes = new[] { DaldedorType.Fire, DaldedorType.Psychic };
            context.Events.Add(new AbilityActivateEvent
            {
                IsPlayer = daldedor.SideIndex == 0,
                SlotIndex = daldedor.SlotIndex,
                DaldedorName = daldedor.DisplayName,
                AbilityName = GameText.Get("Data.Ability.ZenMode"),
            });
            context.Events.Add(new MessageEvent
            {
                IsPlayer = daldedor.SideIndex == 0,
                SlotIndex = daldedor.SlotIndex,
                Message = $"{daldedor.DisplayName}{GameText.Get("BattleEvents.DarmanitanEnteredZenMode")}",
            });
        }
        else if (!lowHp && isZenForm)
        {
            // Revert to standard form
            daldedor.RemoveVolatile("ZenMode");
            // Setting the override to null goes back to the species' own types.
            daldedor.OverrideTypes = null;
            context.Events.Add(new AbilityActivateEvent
            {
                IsPlayer = daldedor.SideIndex == 0,
                SlotIndex = daldedor.SlotIndex,
                DaldedorName = daldedor.DisplayName,
                AbilityName = GameText.Get("Data.Ability.ZenMode"),
            });
            context.Events.Add(new MessageEvent
            {
                IsPlayer = daldedor.SideIndex == 0,
                SlotIndex = daldedor.SlotIndex,
                Message = $"{daldedor.DisplayName}{GameText.Get("BattleEvents.DarmanitanReturnedToStandard")}",
            });
        }
    }
}
