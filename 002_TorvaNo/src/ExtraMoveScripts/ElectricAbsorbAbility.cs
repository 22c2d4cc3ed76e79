using TorvaNo.Battle;
using TorvaNo.Data;

namespace ExtraMoveScripts;

/// <summary>
/// Electric Absorption ability implementation.
/// Electric-type moves heal 1/4 max HP instead of dealing damage.
/// </summary>
public class ElectricAbsorbAbility : AbilityScript
{
    public bool IsEnabled() => true;

    /// <summary>
    /// Returning true marks the Daldedor immune. Any type other than Electric returns false and adds
    /// no events.
    /// </summary>
    public override bool OnTypeImmunity(AbilityContext context, DaldedorType type)
    {
        // Electric immune
        if (type == DaldedorType.Electric)
        {
            // The activation event is added before the heal, so it shows even when HP is already
            // full.
            context.Events.Add(new AbilityActivateEvent
            {
                IsPlayer = context.Daldedor.SideIndex == 0,
                SlotIndex = context.Daldedor.SlotIndex,
                DaldedorName = context.Daldedor.DisplayName,
                AbilityName = GameText.Get("Data.Ability.ElectricAbsorption"),
            });
            // Heal 1/4 max HP instead of taking damage
            int healAmount = System.Math.Max(1, context.Daldedor.MaxHp / 4);
            int actualHeal = context.Daldedor.Heal(healAmount);
            // Heal returns the amount actually restored, so at full HP no heal event is added.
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
                Message = $"{context.Daldedor.DisplayName} absorbed the Electric-type move!",
            });
            return true;
        }
        return false;
    }
}
