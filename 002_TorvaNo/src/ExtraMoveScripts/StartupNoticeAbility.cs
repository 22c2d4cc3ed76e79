/*
 * On entry, this adds an ability activation event and a message made of the display name plus
 * localized text, and changes no battle state.
 */
using TorvaNo.Battle;
using TorvaNo.Data;

namespace ExtraMoveScripts;

/// <summary>
/// Announces itself when the Daldedor enters battle.
/// </summary>
public class StartupNoticeAbility : AbilityScript
{
    /// <summary>
    /// Constant false. OnStart does not check it, so the announcement still runs.
    /// </summary>
    public bool IsEnabled() => false;


    public override void OnStart(AbilityContext context)
    {
        context.Events.Add(new AbilityActivateEvent
        {
            IsPlayer = context.Daldedor.SideIndex == 0,
            SlotIndex = context.Daldedor.SlotIndex,
            DaldedorName = context.Daldedor.DisplayName,
            AbilityName = GameText.Get("Data.Ability.UnburdenOrbs"),
        });
        // The localized text follows the name with no separator added.
        context.Events.Add(new MessageEvent
        {
            IsPlayer = context.Daldedor.SideIndex == 0,
            SlotIndex = context.Daldedor.SlotIndex,
            Message = $"{context.Daldedor.DisplayName}{GameText.Get("BattleEvents.AbilityUnburdenOrbs")}",
        });
    }

}
