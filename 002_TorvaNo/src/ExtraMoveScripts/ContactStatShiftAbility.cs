using TorvaNo.Battle;
using TorvaNo.Data;

namespace ExtraMoveScripts;

/// <summary>
/// When hit by a physical move, Defense drops by 1 and Speed rises by 2.
/// </summary>
public class ContactStatShiftAbility : AbilityScript
{
    public bool IsEnabled() => true;

    /// <summary>
    /// Only physical hits on a Daldedor that has not fainted trigger this. Special and status moves
    /// are ignored.
    /// </summary>
    public override void OnDamagingHit(AbilityContext context)
    {
        if (context.Daldedor.IsFainted)
            return;
        if (context.MoveCategory != MoveCategory.Physical)
            return;

        // Weak Armor: lowers Defense and raises Speed when hit by physical move
        context.Events.Add(new AbilityActivateEvent
        {
            IsPlayer = context.Daldedor.SideIndex == 0,
            SlotIndex = context.Daldedor.SlotIndex,
            DaldedorName = context.Daldedor.DisplayName,
            AbilityName = GameText.Get("Data.Ability.WeakArmor"),
        });

        // Lower Defense by 1
        int defenseChange = context.Daldedor.ApplyStatChange(StatType.Defense, -1);
        // A change of 0 means the stage was already at its limit. The event is still added and
        // flagged as failed.
        context.Events.Add(new StatChangeEvent
        {
            IsPlayer = context.Daldedor.SideIndex == 0,
            SlotIndex = context.Daldedor.SlotIndex,
            DaldedorName = context.Daldedor.DisplayName,
            Stat = "Defense",
            Stages = defenseChange,
            Failed = defenseChange == 0,
        });

        // Raise Speed by 2
        int speedChange = context.Daldedor.ApplyStatChange(StatType.Speed, +2);
        // The Defense drop is applied first, so the event order is Defense, then Speed.
        context.Events.Add(new StatChangeEvent
        {
            IsPlayer = context.Daldedor.SideIndex == 0,
            SlotIndex = context.Daldedor.SlotIndex,
            DaldedorName = context.Daldedor.DisplayName,
            Stat = "Speed",
            Stages = speedChange,
            Failed = speedChange == 0,
        });
    }
}
