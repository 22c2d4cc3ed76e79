/*
 * Keeps the Daldedor free of burn. OnStart clears a burn it already has on entry and reports the
 * cure. OnSetStatus refuses any new burn and lets other statuses through. Both paths add an
 * ability activation event first.
 */
using TorvaNo.Battle;
using TorvaNo.Data;

namespace ExtraMoveScripts;

/// <summary>
/// The Daldedor cannot be burned; an existing burn is cured when it enters battle.
/// </summary>
public class BurnImmunityAbility : AbilityScript
{
    public bool IsEnabled() => true;

    public override void OnStart(AbilityContext context)
    {
        // Cure an existing burn on entry
        if (context.Daldedor.Instance.Status == StatusCondition.Burn)
        {
            // The status is reset before the events are built, so the Daldedor already reads as
            // None when they are added.
            context.Daldedor.Instance.Status = StatusCondition.None;
            context.Events.Add(new AbilityActivateEvent
            {
                IsPlayer = context.Daldedor.SideIndex == 0,
                SlotIndex = context.Daldedor.SlotIndex,
                DaldedorName = context.Daldedor.DisplayName,
                AbilityName = GameText.Get("Data.Ability.ThickFat"),
            });
            // Cured is set so this event reports Burn being removed, because the status field
            // itself is now None.
            context.Events.Add(new StatusEvent
            {
                IsPlayer = context.Daldedor.SideIndex == 0,
                SlotIndex = context.Daldedor.SlotIndex,
                Status = StatusCondition.Burn,
                Cured = true,
                DaldedorName = context.Daldedor.DisplayName,
            });
        }
    }

    /// <summary>
    /// Returns false only for Burn, which stops that status. Every other status returns true and
    /// adds no events.
    /// </summary>
    public override bool OnSetStatus(AbilityContext context, StatusCondition status)
    {
        if (status == StatusCondition.Burn)
        {
            context.Events.Add(new AbilityActivateEvent
            {
                IsPlayer = context.Daldedor.SideIndex == 0,
                SlotIndex = context.Daldedor.SlotIndex,
                DaldedorName = context.Daldedor.DisplayName,
                AbilityName = GameText.Get("Data.Ability.ThickFat"),
            });
            context.Events.Add(new MessageEvent
            {
                IsPlayer = context.Daldedor.SideIndex == 0,
                SlotIndex = context.Daldedor.SlotIndex,
                Message = $"{context.Daldedor.DisplayName}{GameText.Get("BattleEvents.AbilityThickFat")}",
            });
            return false; // Prevent burn
        }
        return true;
    }
}
