/*
 * On entry, this picks one opposing active Daldedor at random and sets this Daldedor's ability
 * override to that opponent's ability. Empty slots, fainted ones, abilities in the banned set and
 * AbilityId.None are skipped. With no candidate it marks itself Untraceable and stops. Otherwise
 * it clears that mark and reports the copy with an activation event and a message.
 */
using TorvaNo.Battle;
using TorvaNo.Data;
using System.Collections.Generic;

namespace ExtraMoveScripts;

/// <summary>
/// Trace — copies random opponent ability.
/// Bans: Trace, Forecast, Flower Gift, Multitype, Illusion, Zen Mode, Imposter.
/// </summary>
public class AbilityCopyAbility : AbilityScript
{
    /// <summary>
    /// Abilities that are never copied. The HashSet makes each lookup in the filter constant time.
    /// </summary>
    private static readonly HashSet<AbilityId> _banned = new()
    {
        AbilityId.Trace, AbilityId.Forecast, AbilityId.FlowerGift,
        AbilityId.Multitype, AbilityId.Illusion, AbilityId.ZenMode,
        AbilityId.Imposter,
    };

    public override void OnStart(AbilityContext context)
    {
        var daldedor = context.Daldedor;
        var opponentSide = context.State.GetOpposingSide(daldedor.SideIndex);

        var validTargets = new List<BattleDaldedor>();
        foreach (var opp in opponentSide.ActiveSlots)
        {
            if (opp != null && !opp.IsFainted &&
                !_banned.Contains(opp.Ability) &&
                opp.Ability != AbilityId.None)
            {
                validTargets.Add(opp);
            }
        }

        if (validTargets.Count == 0)
        {
            // When nothing can be copied, the Daldedor is marked Untraceable and keeps its own
            // ability. No events are added.
            daldedor.AddVolatile("Untraceable");
            return;
        }

        daldedor.RemoveVolatile("Untraceable");

        // The bounds passed are 0 and Count - 1. With two candidates the call gets 0 and 1.
        var target = validTargets[BattleUtils.RandomInt(0, validTargets.Count - 1)];
        daldedor.OverrideAbility = target.Ability;

        // Falls back to the enum name when the data manager or its ability entry is null.
        string abilityName = DataManager.Instance?.GetAbility((int)target.Ability)?.Name
            ?? target.Ability.ToString();

        context.Events.Add(new AbilityActivateEvent
        {
            IsPlayer = daldedor.SideIndex == 0,
            SlotIndex = daldedor.SlotIndex,
            DaldedorName = daldedor.DisplayName,
            AbilityName = GameText.Get("Data.Ability.Trace"),
        });
        context.Events.Add(new MessageEvent
        {
            IsPlayer = daldedor.SideIndex == 0,
            SlotIndex = daldedor.SlotIndex,
            Message = $"{daldedor.DisplayName} traced {target.DisplayName}'s {abilityName}!",
        });
    }
}
