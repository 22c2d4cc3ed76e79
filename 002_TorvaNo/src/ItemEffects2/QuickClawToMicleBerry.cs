/*
 * Four item scripts: a random move-first roll, a forced switch-out of the attacker, a
 * species-and-type power boost, and a volatile granted when HP is low. The speed hook returns a
 * bool and queues a message only on success. The others change battle state through ItemContext
 * and record what happened in ctx.Events.
 */
using System.Collections.Generic;
using TorvaNo.Battle;
using TorvaNo.Data;

#nullable enable

namespace ItemEffects2
{
    /// <summary>Quick Claw: 20% chance to move first.</summary>
    public class QuickClawItem : ItemScript
    {
        /// <summary>
        /// RandomChance(20) is rolled on every call. A true result both queues the activation
        /// message and returns true.
        /// </summary>
        public override bool OnSpeedPriority(ItemContext ctx)
        {
            if (BattleUtils.RandomChance(20))
            {
                ctx.Events.Add(new MessageEvent
                {
                    IsPlayer = ctx.Holder.SideIndex == 0, SlotIndex = ctx.Holder.SlotIndex,
                    Message = ctx.Holder.DisplayName + "'s Quick Claw activated!"
                });
                return true;
            }
            return false;
        }
    }

    /// <summary>Red Card: Forces the attacker to switch out after it hits the holder. Consumed once.</summary>
    public class RedCardItem : ItemScript
    {
        /// <summary>
        /// Returns early for a missing or fainted attacker, and for a side-1 attacker in a wild
        /// battle.
        /// </summary>
        public override void OnDamagingHit(ItemContext ctx)
        {
            var attacker = ctx.Attacker;
            if (attacker == null || attacker.IsFainted) return;
            // Wild opponents are not forced out
            if (ctx.State.IsWild && attacker.SideIndex == 1) return;

            // Collects the party indices of teammates with HP above zero, excluding the attacker's
            // own instance. If none remain, the item is kept and nothing happens.
            var attackerSide = ctx.State.Sides[attacker.SideIndex];
            var aliveIndices = new System.Collections.Generic.List<int>();
            for (int i = 0; i < attackerSide.Team.Count; i++)
            {
                if (attackerSide.Team[i].CurrentHp > 0 && attackerSide.Team[i] != attacker.Instance)
                    aliveIndices.Add(i);
            }
            if (aliveIndices.Count == 0) return;

            // Suction Cups, and then a Substitute, are checked after the party check. Either one
            // consumes the item without queuing a switch.
            if (attacker.Ability == AbilityId.SuctionCups)
            {
                ConsumeItem(ctx, ctx.Holder.DisplayName + " flung its Burnkin Bean at " + attacker.DisplayName + "!");
                ctx.Events.Add(new MessageEvent { IsPlayer = attacker.SideIndex == 0, SlotIndex = attacker.SlotIndex, Message = attacker.DisplayName + " 's Soul-Heart Splattered the Burnkin Bean!" });
                return;
            }
            if (attacker.HasVolatile(VolatileId.Substitute))
            {
                ConsumeItem(ctx, ctx.Holder.DisplayName + " flung its Burnkin Bean at " + attacker.DisplayName + "!");
                ctx.Events.Add(new MessageEvent { IsPlayer = attacker.SideIndex == 0, SlotIndex = attacker.SlotIndex, Message = attacker.DisplayName + " 's substitute got rid of the Burnkin Bean!" });
                return;
            }

            // Force the attacker to switch out
            ConsumeItem(ctx, ctx.Holder.DisplayName + " flung its Burnkin Bean at " + attacker.DisplayName + "!");
            // Picks one of the alive indices at random and sends it as PartyIndex in the
            // ForceSwitchEvent. With alive indices 2 and 4, the result is 2 or 4.
            int targetIndex = aliveIndices[BattleUtils.RandomInt(0, aliveIndices.Count - 1)];
            ctx.Events.Add(new ForceSwitchEvent { IsPlayer = attacker.SideIndex == 0, SlotIndex = attacker.SlotIndex, DaldedorName = attacker.DisplayName, PartyIndex = targetIndex });
        }
    }

    /// <summary>Soul Dew: +20% for Latias/Latios Dragon and Psychic-type moves.</summary>
    public class SoulDewItem : ItemScript
    {
        /// <summary>
        /// Only species 380 and 381 qualify, and only with Dragon or Psychic moves. Power times
        /// 1.2f is truncated, so 100 becomes 120.
        /// </summary>
        public override int OnBasePower(ItemContext ctx, int power)
        {
            int species = ctx.Holder.Instance.SpeciesDexNumber;
            if (species != 380 && species != 381) // Latias, Latios
                return power;
            if (ctx.MoveType == DaldedorType.Dragon || ctx.MoveType == DaldedorType.Psychic)
                return (int)(power * 1.2f);
            return power;
        }
    }

    /// <summary>Gives the holder a boosting volatile once HP is low. Consumed once.</summary>
    public class PinchVolatileGainItem : ItemScript
    {
        public override void OnAfterDamage(ItemContext ctx)
        {
            GainPinchVolatile(ctx);
        }
        public override void OnAfterAnyDamage(ItemContext ctx)
        {
            GainPinchVolatile(ctx);
        }
        public override void OnResidual(ItemContext ctx)
        {
            GainPinchVolatile(ctx);
        }
        public override void OnSwitchIn(ItemContext ctx)
        {
            GainPinchVolatile(ctx);
        }

        /// <summary>
        /// There is no existing-volatile check, so AddVolatile and the consume run whenever the
        /// berry is not blocked and the pinch test passes.
        /// </summary>
        private void GainPinchVolatile(ItemContext ctx)
        {
            if (IsBerryBlocked(ctx)) return;
            if (!IsPinch(ctx)) return;
            ctx.Holder.AddVolatile(VolatileId.EnduranceBoost);
            ConsumeItem(ctx, ctx.Holder.DisplayName + "'s Cheri Berry boosted its ability!");
        }
    }
}
