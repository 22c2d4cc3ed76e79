using System;
using TorvaNo.Battle;
using TorvaNo.Data;

#nullable enable

namespace ItemEffects2
{
    /// <summary>Raises Attack by 1 stage when hit by an Ice move. Consumed once.</summary>
    public class IceHitAttackBerry : ItemScript
    {
        public override void OnAfterDamage(ItemContext ctx)
        {
            // No berry-block check: this script is registered for Snowball, which is not a berry.
            if (ctx.MoveType != DaldedorType.Ice) return;
            BoostStatAndConsume(ctx, StatType.Attack, 1);
        }
    }

    /// <summary>Restores 25% of max HP when HP is at or below half.</summary>
    public class LowHpQuarterHealBerry : ItemScript
    {
        public override void OnAfterDamage(ItemContext ctx)
        { EatLowBerry(ctx); }
        public override void OnAfterAnyDamage(ItemContext ctx)
        { EatLowBerry(ctx); }
        public override void OnResidual(ItemContext ctx)
        { EatLowBerry(ctx); }
        public override void OnSwitchIn(ItemContext ctx)
        { EatLowBerry(ctx); }

        private void EatLowBerry(ItemContext ctx)
        {
            if (IsBerryBlocked(ctx)) return;
            var holder = ctx.Holder;
            // HP half or below after flooring, holder not fainted. 200 max HP triggers at 100 or
            // less.
            if (holder.CurrentHp <= 0 || holder.CurrentHp > holder.MaxHp / 2) return;
            if (holder.CurrentHp >= holder.MaxHp) return;
            // Quarter of max HP floored, minimum 1: 200 max HP heals 50.
            int heal = Math.Max(1, holder.MaxHp / 4);
            int healed = holder.Heal(heal);
            ConsumeItem(ctx, holder.DisplayName + "'s Petaya Berry restored HP!");
            ctx.Events.Add(new HealEvent
            {
                IsPlayer = holder.SideIndex == 0, SlotIndex = holder.SlotIndex,
                Amount = healed, NewHp = holder.CurrentHp, MaxHp = holder.MaxHp
            });
        }
    }
}
