using TorvaNo.Battle;
using TorvaNo.Data;

namespace ExtraMoveScripts;

/// <summary>
/// Water Absorption ability implementation.
/// Water-type immune, heals 1/4 HP when hit by Water move.
/// </summary>
public class WaterAbsorbAbility : AbilityScript
{
    public bool IsEnabled() => true;

    /// <summary>
    /// Same flow as the Electric version. Returning true marks the Daldedor immune, and other types
    /// return false.
    /// </summary>
    public override bool OnTypeImmunity(AbilityContext context, DaldedorType type)
    {
        // Water immune
        if (type == DaldedorType.Water)
        {
            context.Events.Add(new AbilityActivateEvent
            {
                IsPlayer = context.Daldedor.SideIndex == 0,
                SlotIndex = context.Daldedor.SlotIndex,
                DaldedorName = context.Daldedor.DisplayName,
                AbilityName = GameText.Get("Data.Ability.WaterAbsorption"),
            });
            // A quarter of max HP, at least 1. Max HP 160 heals 40.
            int healAmount = System.Math.Max(1, context.Daldedor.MaxHp / 4);
            int actualHeal = context.Daldedor.Heal(healAmount);
            // Skips the heal event when nothing was restored, such as at full HP. The absorb
            // message is still added.
            if (actualHeal > 0)
            {
                context.Events.Add(new HealEvent
                {
                    IsPlayer = context.Daldedor.SideIndex == 0,
                    SlotIndex = context.Daldedor.SlotIndex,
                    Amount = actualHeal,
                    NewHp = context.Daldedor.CurrentHp,
                    MaxHp = context.Daldedor.MaxHp,
                });
            }
            context.Events.Add(new MessageEvent
            {
                IsPlayer = context.Daldedor.SideIndex == 0,
                SlotIndex = context.Daldedor.SlotIndex,
                Message = $"{context.Daldedor.DisplayName} absorbed the Water-type move!",
            });
            return true;
        }
        return false;
    }
}
