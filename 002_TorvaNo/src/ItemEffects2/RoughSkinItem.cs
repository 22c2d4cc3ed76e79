/*
 * Damages an attacker that lands a contact move on the holder, and queues a message followed by a
 * damage event.
 */
using System;
using TorvaNo.Battle;
using TorvaNo.Data;

#nullable enable

namespace ItemEffects2
{
    /// <summary>Attackers making contact with the holder lose 1/6 of their max HP.</summary>
    public class RoughSkinItem : ItemScript
    {
        /// <summary>
        /// Skips a missing or fainted attacker, a null or non-contact move, and an attacker with
        /// Magic Guard. Damage is one sixth of the attacker's max HP with a floor of 1, so 100 max
        /// HP loses 16.
        /// </summary>
        public override void OnDamagingHit(ItemContext ctx)
        {
            BattleDaldedor? attacker = ctx.Attacker;
            if (attacker == null || attacker.IsFainted) return;
            if (ctx.Move == null || !ctx.Move.Contact) return;
            if (attacker.Ability == AbilityId.MagicGuard) return;
            int dmg = Math.Max(1, attacker.MaxHp / 6);
            int applied = attacker.ApplyDamage(dmg);
            ctx.Events.Add(new MessageEvent
            {
                IsPlayer = attacker.SideIndex == 0, SlotIndex = attacker.SlotIndex,
                Message = attacker.DisplayName + " was hurt by " + ctx.Holder.DisplayName + "'s Rocky Helmet!"
            });
            ctx.Events.Add(new DamageEvent
            {
                IsPlayer = attacker.SideIndex == 0, SlotIndex = attacker.SlotIndex,
                Damage = applied, NewHp = attacker.CurrentHp, MaxHp = attacker.MaxHp
            });
        }
    }
}
