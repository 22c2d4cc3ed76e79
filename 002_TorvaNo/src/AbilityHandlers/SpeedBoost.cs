/*
 * At the residual step, raises a non-fainted holder's Speed by one stage if it moved this turn.
 * Activation and the stat change are reported only when ApplyStatChange returns a nonzero stage
 * count.
 */
using TorvaNo.Battle;
using TorvaNo.Data;

namespace AbilityHandlers
{
    public class SpeedBoost : AbilityScript
    {
        public override void OnResidual(AbilityContext ctx)
        {
            var pkmn = ctx.Daldedor;
            if (pkmn.IsFainted)
            {
                return;
            }

            // A holder that did not move this turn gets no raise and no events.
            if (!pkmn.MovedThisTurn)
            {
                return;
            }

            int stages = pkmn.ApplyStatChange(StatType.Speed, 1);

            if (stages != 0)
            {
                ctx.Events.Add(new AbilityActivateEvent { IsPlayer = pkmn.SideIndex == 0, SlotIndex = pkmn.SlotIndex, DaldedorName = pkmn.DisplayName, AbilityName = L10N.Get("aef_name") });
                ctx.Events.Add(new StatChangeEvent { IsPlayer = pkmn.SideIndex == 0, SlotIndex = pkmn.SlotIndex, DaldedorName = pkmn.DisplayName, Stat = L10N.Get("stat_speed"), Stages = stages });
            }
        }
    }
}
