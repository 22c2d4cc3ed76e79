/*
 * Five ability scripts: an entry announcement, a speed multiplier while statused, rain healing at
 * the residual step, a Speed raise when hit by Bug, Dark or Ghost moves, and a power boost for
 * recoil moves. Each one reads the holder and battle state from the AbilityContext and reports
 * visible effects by appending events to ctx.Events. The speed hooks return a modified value
 * instead of writing state.
 */
using System;
using TorvaNo.Battle;
using TorvaNo.Data;

namespace AbilityHandlers
{
    public class AnnounceOnEntry : AbilityScript
    {
        /// <summary>
        /// Changes no state; on every start it only posts an activation event and an immunity
        /// message for the holder.
        /// </summary>
        public override void OnStart(AbilityContext ctx)
        {
            ctx.Events.Add(new AbilityActivateEvent { IsPlayer = ctx.Daldedor.SideIndex == 0, SlotIndex = ctx.Daldedor.SlotIndex, DaldedorName = ctx.Daldedor.DisplayName, AbilityName = L10N.Get("ada_name") });
            ctx.Events.Add(new MessageEvent { IsPlayer = ctx.Daldedor.SideIndex == 0, SlotIndex = ctx.Daldedor.SlotIndex, Message = ctx.Daldedor.DisplayName + L10N.Get("ada_immune_msg") });
        }
    }

    public class QuickFeet2 : AbilityScript
    {
        public int OnModifySpe(AbilityContext ctx, int spe)
        {
            // Any status other than None qualifies, and multiplying before dividing keeps
            // precision: 101 becomes 151.
            if (ctx.Daldedor.Instance.Status != StatusCondition.None)
            {
                return spe * 3 / 2;
            }
            return spe;
        }
    }

    public class RainDish : AbilityScript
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

            // Only Rain heals; other weather or none returns at once.
            if (ctx.State.CurrentWeather != Weather.Rain)
            {
                return;
            }

            // A sixteenth of max HP, floored, with a minimum of 1: 100 gives 6, and 15 gives 0,
            // which is raised to 1.
            int heal = Math.Max(1, pkmn.MaxHp / 16);
            int healed = pkmn.Heal(heal);

            if (healed > 0)
            {
                ctx.Events.Add(new MessageEvent { IsPlayer = pkmn.SideIndex == 0, SlotIndex = pkmn.SlotIndex, Message = pkmn.DisplayName + L10N.Get("adc_heal_msg") });
                ctx.Events.Add(new HealEvent { IsPlayer = pkmn.SideIndex == 0, SlotIndex = pkmn.SlotIndex, Amount = healed, NewHp = pkmn.CurrentHp, MaxHp = pkmn.MaxHp });
            }
        }
    }

    public class SpeedOnDamageHit : AbilityScript
    {
        public override void OnDamagingHit(AbilityContext ctx)
        {
            if (ctx.Daldedor.IsFainted)
            {
                return;
            }

            // Tests the context's MoveType rather than the move record, so it does not depend on
            // ctx.Move being set.
            if (ctx.MoveType != DaldedorType.Bug &&
                ctx.MoveType != DaldedorType.Dark &&
                ctx.MoveType != DaldedorType.Ghost)
            {
                return;
            }

            int stages = ctx.Daldedor.ApplyStatChange(StatType.Speed, 1);

            // A return of 0 from ApplyStatChange produces no events at all.
            if (stages != 0)
            {
                ctx.Events.Add(new AbilityActivateEvent { IsPlayer = ctx.Daldedor.SideIndex == 0, SlotIndex = ctx.Daldedor.SlotIndex, DaldedorName = ctx.Daldedor.DisplayName, AbilityName = L10N.Get("ade_name") });
                ctx.Events.Add(new StatChangeEvent { IsPlayer = ctx.Daldedor.SideIndex == 0, SlotIndex = ctx.Daldedor.SlotIndex, DaldedorName = ctx.Daldedor.DisplayName, Stat = L10N.Get("stat_speed"), Stages = stages });
            }
        }
    }

    public class Reckless : AbilityScript
    {
        public override int OnBasePower(AbilityContext ctx, int power)
        {
            if (ctx.Move == null)
            {
                return power;
            }

            // Meta-driven drain sign: drain > 0 heals attacker, drain < 0 recoils attacker.
            if (ctx.Move.Meta != null && ctx.Move.Meta.Drain < 0)
            {
                // Recoil moves get a 1.2 multiplier, multiplied before dividing: 120 becomes 144,
                // and 85 becomes 102.
                return power * 6 / 5;
            }

            // Fallback for recoil moves missing from the trimmed meta_moves (e.g. HJK).
            MoveId id = (MoveId)ctx.Move.NumericId;
            // Reached when meta is missing or its drain is not negative, so these two ids get the
            // same 1.2 boost either way.
            if (id == MoveId.JumpKick || id == MoveId.HighJumpKick)
            {
                return power * 6 / 5;
            }

            return power;
        }
    }
}
