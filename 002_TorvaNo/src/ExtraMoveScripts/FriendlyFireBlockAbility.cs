using TorvaNo.Battle;
using TorvaNo.Data;

namespace ExtraMoveScripts;

/// <summary>
/// Blocks damaging moves used by allies on the same side.
/// </summary>
public class FriendlyFireBlockAbility : AbilityScript
{
    /// <summary>
    /// Returning false stops the move. Every early return of true lets it through unchanged.
    /// </summary>
    public override bool OnTryHit(AbilityContext context)
    {
        // Check if attacker and defender are on the same side
        if (context.Attacker == null || context.Attacker == context.Daldedor)
            return true;
        // Only attacks from the same side are blocked, so an opponent's move is never stopped
        // here.
        if (context.Attacker.SideIndex != context.Daldedor.SideIndex)
            return true;

        // Check if the move is a damaging move (not status)
        if (context.Move == null || context.Move.Category == MoveCategory.Status)
            return true;

        // Activate ability
        context.Events.Add(new AbilityActivateEvent
        {
            IsPlayer = context.Daldedor.SideIndex == 0,
            SlotIndex = context.Daldedor.SlotIndex,
            DaldedorName = context.Daldedor.DisplayName,
            AbilityName = GameText.Get("Data.Ability.AuraBreak"),
        });
        // The ability name in this message is fixed text. Only the suffix comes from the localized
        // table.
        context.Events.Add(new MessageEvent
        {
            IsPlayer = context.Daldedor.SideIndex == 0,
            SlotIndex = context.Daldedor.SlotIndex,
            Message = $"{context.Daldedor.DisplayName}'s Aura Break{GameText.Get("BattleEvents.AbilityAuraBreak")}",
        });

        // Return false to prevent the move from hitting
        return false;
    }
}
