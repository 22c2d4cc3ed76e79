/*
 * After the holder is damaged by a contact move, gives the attacker a 30% chance of plain poison.
 * The chain of early returns skips attackers that are fainted, already statused, Poison or Steel
 * typed, or rejected by CheckStatusAbility. On success it sets the status directly and appends an
 * activation event for the holder and a status event for the attacker.
 */
using TorvaNo.Battle;
using TorvaNo.Data;

namespace AbilityHandlers
{
    public class PoisonPoint : AbilityScript
    {
        public override void OnAfterDamage(AbilityContext ctx)
        {
            // A null move is treated the same as a non-contact move, and nothing happens.
            if (ctx.Move == null || !ctx.Move.Contact)
            {
                return;
            }

            if (ctx.Attacker == null || ctx.Attacker.IsFainted)
            {
                return;
            }

            // Already afflicted — no duplicate
            if (ctx.Attacker.Instance.Status != StatusCondition.None)
            {
                return;
            }

            // Poison/Steel attackers are immune
            if (ctx.Attacker.HasType(DaldedorType.Poison) || ctx.Attacker.HasType(DaldedorType.Steel))
            {
                return;
            }

            // CheckStatusAbility is passed the event list and runs before the random roll, so it
            // is consulted even on turns when the 30% roll then fails.
            if (!CheckStatusAbility(ctx.Attacker, StatusCondition.Poison, ctx.Events))
            {
                return;
            }

            if (!BattleUtils.RandomChance(30))
            {
                return;
            }

            // Always sets Poison here, never BadPoison. The activation event names the holder,
            // while the status event names the attacker.
            ctx.Attacker.Instance.Status = StatusCondition.Poison;

            ctx.Events.Add(new AbilityActivateEvent { IsPlayer = ctx.Daldedor.SideIndex == 0, SlotIndex = ctx.Daldedor.SlotIndex, DaldedorName = ctx.Daldedor.DisplayName, AbilityName = L10N.Get("acx_name") });
            ctx.Events.Add(new StatusEvent { IsPlayer = ctx.Attacker.SideIndex == 0, SlotIndex = ctx.Attacker.SlotIndex, Status = StatusCondition.Poison, DaldedorName = ctx.Attacker.DisplayName });
        }
    }
}
