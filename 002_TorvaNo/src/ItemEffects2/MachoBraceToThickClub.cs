/*
 * A Speed-halving item, plus three scripts in AbilityScripts: a configurable status or confusion
 * cure, a damaging item that moves to an item-less attacker on contact, and a species-limited
 * Attack doubler. Each one overrides ItemScript hooks and acts through the ItemContext holder,
 * attacker and Events list. The status cure keeps its settings in readonly fields that the
 * constructor sets once.
 */
using System;
using TorvaNo.Battle;
using TorvaNo.Data;

#nullable enable

namespace ItemEffects2
{
    /// <summary>Iron Ball: 0.5× Speed.</summary>
    public class IronBallItem : ItemScript
    {
        /// <summary>
        /// Integer division halves Speed and drops any remainder, so 75 becomes 37.
        /// </summary>
        public override int OnModifySpe(ItemContext ctx, int spe)
        {
            return spe / 2;
        }
    }
}

namespace AbilityScripts
{
    /// <summary>Cures the holder's status condition (or confusion), then is consumed.</summary>
    public class StatusCureItem : ItemScript
    {
        private readonly StatusCondition _cures;
        private readonly bool _curesConfusion;
        private readonly string _itemName;

        /// <summary>
        /// curesConfusion defaults to false, so passing StatusCondition.None on its own selects the
        /// catch-all mode in TryCure.
        /// </summary>
        public StatusCureItem(StatusCondition cures, string itemName, bool curesConfusion = false)
        {
            _cures = cures;
            _itemName = itemName;
            _curesConfusion = curesConfusion;
        }

        /// <summary>
        /// The status argument is not used; TryCure reads the holder's current status, so all three
        /// hooks behave the same way.
        /// </summary>
        public override void OnSetStatus(ItemContext ctx, StatusCondition status)
        {
            if (IsBerryBlocked(ctx)) return;
            TryCure(ctx);
        }
        public override void OnResidual(ItemContext ctx)
        {
            if (IsBerryBlocked(ctx)) return;
            TryCure(ctx);
        }
        public override void OnSwitchIn(ItemContext ctx)
        {
            if (IsBerryBlocked(ctx)) return;
            TryCure(ctx);
        }

        /// <summary>
        /// _cures chooses the mode. None with _curesConfusion set clears only confusion. None
        /// without it clears any status and confusion. Any other value clears that status only, and
        /// Poison also clears BadPoison.
        /// </summary>
        private void TryCure(ItemContext ctx)
        {
            var holder = ctx.Holder;
            bool cured = false;
            if (_curesConfusion && _cures == StatusCondition.None)
            {
                if (holder.ConfusionTurns > 0)
                {
                    holder.ConfusionTurns = 0;
                    cured = true;
                }
            }
            else if (_cures == StatusCondition.None)
            {
                // Cures any status condition and confusion
                if (holder.Instance.Status != StatusCondition.None)
                {
                    holder.Instance.Status = StatusCondition.None;
                    cured = true;
                }
                if (holder.ConfusionTurns > 0)
                {
                    holder.ConfusionTurns = 0;
                    cured = true;
                }
            }
            else if (holder.Instance.Status == _cures
                     || (_cures == StatusCondition.Poison && holder.Instance.Status == StatusCondition.BadPoison))
            {
                holder.Instance.Status = StatusCondition.None;
                cured = true;
            }
            // The item is consumed only when something was actually cleared. For example, a Poison
            // cure on a burned holder leaves both the burn and the item in place.
            if (cured)
                ConsumeItem(ctx, holder.DisplayName + "'s " + _itemName + " cured its condition!");
        }
    }

    /// <summary>Sticky Barb: Hurts the holder by 1/8 max HP each turn. Passes to an item-less attacker on contact.</summary>
    public class StickyBarbItem : ItemScript
    {
        /// <summary>
        /// Every residual tick costs the holder one eighth of max HP with a floor of 1, so 80 max
        /// HP loses 10. A Magic Guard holder is skipped entirely.
        /// </summary>
        public override void OnResidual(ItemContext ctx)
        {
            var holder = ctx.Holder;
            if (holder.Ability == AbilityId.MagicGuard) return;
            int dmg = Math.Max(1, holder.MaxHp / 8);
            int applied = holder.ApplyDamage(dmg);
            ctx.Events.Add(new MessageEvent
            {
                IsPlayer = holder.SideIndex == 0, SlotIndex = holder.SlotIndex,
                Message = holder.DisplayName + " is hurt by the Sticky Barb!"
            });
            ctx.Events.Add(new DamageEvent
            {
                IsPlayer = holder.SideIndex == 0, SlotIndex = holder.SlotIndex,
                Damage = applied, NewHp = holder.CurrentHp, MaxHp = holder.MaxHp
            });
        }

        /// <summary>
        /// The item passes on only for a contact move from a present, non-fainted attacker whose
        /// HeldItemString is null or empty. The attacker is given the holder's item string before
        /// the holder's is cleared, so the string is read while it is still set.
        /// </summary>
        public override void OnDamagingHit(ItemContext ctx)
        {
            var holder = ctx.Holder;
            var attacker = ctx.Attacker;
            if (attacker == null || attacker.IsFainted) return;
            if (ctx.Move == null || !ctx.Move.Contact) return;
            if (!string.IsNullOrEmpty(attacker.HeldItemString)) return;
            attacker.SetBattleItem(holder.HeldItemString);
            holder.SetBattleItem(null);
            ctx.Events.Add(new MessageEvent
            {
                IsPlayer = attacker.SideIndex == 0, SlotIndex = attacker.SlotIndex,
                Message = attacker.DisplayName + " received the Sticky Barb from " + holder.DisplayName + "!"
            });
        }
    }

    /// <summary>Thick Club: Doubles Attack for Cubone and Marowak.</summary>
    public class ThickClubItem : ItemScript
    {
        public override int OnModifyAtk(ItemContext ctx, int atk)
        {
            int species = ctx.Holder.Instance.SpeciesDexNumber;
            // Species 104 and 105 get doubled Attack; any other species returns atk unchanged.
            if (species == 104 || species == 105) // Cubone, Marowak
                return atk * 2;
            return atk;
        }
    }
}
