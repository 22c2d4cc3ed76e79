/*
 * When the holder lands a contact hit, gives the target a 30% chance of plain poison. It skips
 * targets that are fainted, already statused, holding ShieldDust, Poison or Steel typed, or
 * rejected by CheckStatusAbility. On success it sets the status directly and reports activation
 * for the holder and the status change for the target.
 */
using TorvaNo.Battle;
using TorvaNo.Data;

namespace AbilityHandlers
{
    public class PoisonTouch : AbilityScript
    {
        public override void OnDealingHit(AbilityContext ctx)
        {
            if (ctx.Move == null || !ctx.Move.Contact)
            {
                return;
            }

            if (ctx.Target == null || ctx.Target.IsFainted)
            {
                return;
            }

            if (ctx.Target.Instance.Status != StatusCondition.None)
            {
                return;
            }

            // ShieldDust is tested by comparing the target's ability id directly, before the type
            // and chance checks.
            if (ctx.Target.Ability == AbilityId.ShieldDust)
            {
                return;
            }

            // Poison/Steel immunity
            if (ctx.Target.HasType(DaldedorType.Poison) || ctx.Target.HasType(DaldedorType.Steel))
            {
                return;
            }

            // The roll comes before CheckStatusAbility, which is the reverse of PoisonPoint, so
            // that check and anything it writes to the event list are reached only on a successful
            // roll.
            if (!BattleUtils.RandomChance(30))
            {
                return;
            }

            if (!CheckStatusAbility(ctx.Target, StatusCondition.Poison, ctx.Events))
            {
                return;
            }

            // The target receives Poison, not BadPoison, and the activation event belongs to the
            // attacking holder.
            ctx.Target.Instance.Status = StatusCondition.Poison;

            ctx.Events.Add(new AbilityActivateEvent { IsPlayer = ctx.Daldedor.SideIndex == 0, SlotIndex = ctx.Daldedor.SlotIndex, DaldedorName = ctx.Daldedor.DisplayName, AbilityName = L10N.Get("acy_name") });
            ctx.Events.Add(new StatusEvent { IsPlayer = ctx.Target.SideIndex == 0, SlotIndex = ctx.Target.SlotIndex, Status = StatusCondition.Poison, DaldedorName = ctx.Target.DisplayName });
        }
    }
}
