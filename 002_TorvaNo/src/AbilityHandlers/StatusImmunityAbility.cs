using TorvaNo.Battle;
using TorvaNo.Data;
using Localization;

namespace AbilityHandlers;

/// <summary>
/// When this Daldedor is burned, poisoned or paralyzed, the attacker receives the same status.
/// </summary>
public class StatusImmunityAbility : AbilityScript
{
    /// <summary>
    /// Returning true on every path means this handler never stops the status from landing on this
    /// Daldedor. It only decides whether the attacker gets the same status.
    /// </summary>
    public override bool OnSetStatus(AbilityContext context, StatusCondition status)
    {
        var attacker = context.Attacker;
        if (attacker == null || attacker.IsFainted)
            return true;
        // An attacker that already has any status is left as it is, so an existing condition is
        // never replaced.
        if (attacker.Instance.Status != StatusCondition.None)
            return true;

        // Only burn, both kinds of poison and paralysis are passed back. Sleep, freeze and the
        // rest stop here.
        if (status != StatusCondition.Burn && status != StatusCondition.Poison &&
            status != StatusCondition.BadPoison && status != StatusCondition.Paralysis)
            return true;

        // The attacker's own types can make it immune to the passed status
        if (status == StatusCondition.Burn && attacker.HasType(DaldedorType.Fire))
            return true;
        if (status == StatusCondition.Paralysis && attacker.HasType(DaldedorType.Electric))
            return true;
        if (status == StatusCondition.Poison || status == StatusCondition.BadPoison)
        {
            if (attacker.HasType(DaldedorType.Poison) || attacker.HasType(DaldedorType.Steel))
                return true;
        }

        // The attacker's own ability gets a chance to refuse the status before it is set, and it
        // may add its own events.
        if (!AbilityScript.CheckStatusAbility(attacker, status, context.Events))
            return true;
        // Safeguard on the attacker's side blocks the passed status while its turn count is above
        // zero.
        if (context.State.Sides[attacker.SideIndex].SafeguardTurns > 0)
            return true;

        // The status is set directly on the attacker's instance, so no other set-status hooks run
        // for it.
        attacker.Instance.Status = status;
        context.Events.Add(new AbilityActivateEvent
        {
            IsPlayer = context.Daldedor.SideIndex == 0,
            SlotIndex = context.Daldedor.SlotIndex,
            DaldedorName = context.Daldedor.DisplayName,
            AbilityName = StringDecryptor.GetString753(),
        });
        context.Events.Add(new StatusEvent
        {
            IsPlayer = attacker.SideIndex == 0,
            SlotIndex = attacker.SlotIndex,
            Status = status,
            DaldedorName = attacker.DisplayName,
        });
        return true;
    }
}
