/*
 * At the residual step, heals a non-fainted holder that is poisoned or badly poisoned by an eighth
 * of its maximum HP. It reports the heal with a message and a heal event.
 */
using System;
using TorvaNo.Battle;
using TorvaNo.Data;

namespace AbilityHandlers
{
    public class PoisonHeal2 : AbilityScript
    {
        public bool ResidualEnabled()
        {
            return true;
        }

        public override void OnResidual(AbilityContext ctx)
        {
            var pkmn = ctx.Daldedor;
            if (pkmn.IsFainted)
            {
                return;
            }

            var status = pkmn.Instance.Status;
            if (status != StatusCondition.Poison && status != StatusCondition.BadPoison)
            {
                return;
            }

            // Integer division floors, and Math.Max keeps the heal at 1 or more: a max of 200
            // gives 25, and a max of 7 gives 0, which is raised to 1.
            int heal = Math.Max(1, pkmn.MaxHp / 8);
            int healed = pkmn.Heal(heal);

            // Events are added only when Heal reports a positive amount, and the HealEvent carries
            // that reported amount rather than the requested one.
            if (healed > 0)
            {
                ctx.Events.Add(new MessageEvent { IsPlayer = pkmn.SideIndex == 0, SlotIndex = pkmn.SlotIndex, Message = pkmn.DisplayName + L10N.Get("acw_heal_msg") });
                ctx.Events.Add(new HealEvent { IsPlayer = pkmn.SideIndex == 0, SlotIndex = pkmn.SlotIndex, Amount = healed, NewHp = pkmn.CurrentHp, MaxHp = pkmn.MaxHp });
            }
        }
    }
}
