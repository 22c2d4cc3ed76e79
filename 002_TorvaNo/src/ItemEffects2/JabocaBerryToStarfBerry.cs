/*
 * Item effect scripts, each a subclass of ItemScript that overrides only the hooks it reacts to.
 * Callers pass in an ItemContext carrying the holder, the attacker, move data, battle state and an
 * Events list. Value hooks such as OnModifySpe, OnBasePower, OnModifyDamage and OnModifyCritRatio
 * take a number and return it either changed or unchanged. Void hooks change the holder or the
 * attacker directly, call the inherited helpers ConsumeItem or BoostStatAndConsume, and append
 * message, damage or heal events to ctx.Events. Several pinch and low-HP scripts route four hooks
 * (after damage, after any damage, residual and switch-in) into one private check, so the same
 * condition is tested at each of those points. The only per-battle state kept here sits in the
 * holder's volatile data; script objects hold only readonly values set by their constructors.
 */
using System;
using System.Collections.Generic;
using TorvaNo.Battle;
using TorvaNo.Data;

#nullable enable

namespace ItemEffects2
{
    /// <summary>Jaboca Berry: Attacker loses 1/8 max HP if hit by a physical move.</summary>
    public class RecoilOnPhysicalHitItem : ItemScript
    {
        /// <summary>
        /// Only a physical hit from an attacker that is present and not fainted reaches the damage
        /// step; berry blocking is checked first. Damage is one eighth of the attacker's max HP,
        /// floored by integer division and raised to at least 1. For example, 160 max HP gives 20
        /// and 7 max HP gives 1.
        /// </summary>
        public override void OnDamagingHit(ItemContext ctx)
        {
            if (IsBerryBlocked(ctx)) return;
            if (ctx.MoveCategory != MoveCategory.Physical) return;
            var attacker = ctx.Attacker;
            if (attacker == null || attacker.IsFainted) return;

            int dmg = Math.Max(1, attacker.MaxHp / 8);
            // The amount ApplyDamage returns, not dmg, goes into the DamageEvent. NewHp is read
            // afterwards, so it holds the attacker's HP after the hit.
            int applied = attacker.ApplyDamage(dmg);
            ConsumeItem(ctx, ctx.Holder.DisplayName + "'s Jaboca Berry hurt " + attacker.DisplayName + "!");
            ctx.Events.Add(new DamageEvent
            {
                IsPlayer = attacker.SideIndex == 0,
                SlotIndex = attacker.SlotIndex,
                Damage = applied,
                NewHp = attacker.CurrentHp,
                MaxHp = attacker.MaxHp
            });
        }
    }

    /// <summary>Rowap Berry: Attacker loses 1/8 max HP if hit by a special move.</summary>
    public class SpecialHitRecoilItem : ItemScript
    {
        /// <summary>
        /// Follows the same flow as the physical recoil berry above, but is gated on special moves;
        /// the two differ only in category and message text.
        /// </summary>
        public override void OnDamagingHit(ItemContext ctx)
        {
            if (IsBerryBlocked(ctx)) return;
            if (ctx.MoveCategory != MoveCategory.Special) return;
            var attacker = ctx.Attacker;
            if (attacker == null || attacker.IsFainted) return;

            int dmg = Math.Max(1, attacker.MaxHp / 8);
            int applied = attacker.ApplyDamage(dmg);
            ConsumeItem(ctx, ctx.Holder.DisplayName + "'s Rowap Berry hurt " + attacker.DisplayName + "!");
            ctx.Events.Add(new DamageEvent
            {
                IsPlayer = attacker.SideIndex == 0,
                SlotIndex = attacker.SlotIndex,
                Damage = applied,
                NewHp = attacker.CurrentHp,
                MaxHp = attacker.MaxHp
            });
        }
    }

    /// <summary>Raises Defense by 1 stage when hit by a physical move. Consumed once.</summary>
    public class PhysicalHitDefenseBoostItem : ItemScript
    {
        /// <summary>
        /// Berry blocking and any non-physical category both stop the call before
        /// BoostStatAndConsume is given Defense and a one-stage amount.
        /// </summary>
        public override void OnAfterDamage(ItemContext ctx)
        {
            if (IsBerryBlocked(ctx)) return;
            if (ctx.MoveCategory != MoveCategory.Physical) return;
            BoostStatAndConsume(ctx, StatType.Defense, 1);
        }
    }

    /// <summary>King's Rock: 10% chance to make the target flinch.</summary>
    public class KingsRockItem : ItemScript
    {
        /// <summary>
        /// Rolls RandomChance(10) for a 10 percent true result, but returns false without rolling
        /// when the holder already carries the Flinch volatile.
        /// </summary>
        public override bool OnCheckFlinch(ItemContext ctx)
        {
            if (ctx.Holder.HasVolatile(VolatileId.Flinch)) return false; // skip if already flinching
            return BattleUtils.RandomChance(10);
        }
    }

    /// <summary>Leaves the holder's Speed unchanged.</summary>
    public class SpeedNeutralItem : ItemScript
    {
        /// <summary>
        /// Returns spe unchanged, so this item adds nothing to the Speed calculation.
        /// </summary>
        public override int OnModifySpe(ItemContext ctx, int spe)
        {
            return spe;
        }
    }

    /// <summary>Pinch berry: gives the holder a volatile effect once HP is low. Consumed once.</summary>
    public class PinchVolatileBerry : ItemScript
    {
        /// <summary>
        /// All four hooks call the same check, so the effect fires at whichever of these events
        /// first finds the holder in a pinch.
        /// </summary>
        public override void OnAfterDamage(ItemContext ctx)
        { DebilitateBerry(ctx); }
        public override void OnAfterAnyDamage(ItemContext ctx)
        { DebilitateBerry(ctx); }
        public override void OnResidual(ItemContext ctx)
        { DebilitateBerry(ctx); }
        public override void OnSwitchIn(ItemContext ctx)
        { DebilitateBerry(ctx); }

        /// <summary>
        /// The order of checks matters. Berry blocking and the pinch test come first. An existing
        /// GrassWeakened volatile then returns before AddVolatile, so the item is not consumed when
        /// the volatile is already present.
        /// </summary>
        private void DebilitateBerry(ItemContext ctx)
        {
            if (IsBerryBlocked(ctx)) return;
            if (!IsPinch(ctx)) return;
            if (ctx.Holder.HasVolatile(VolatileId.GrassWeakened)) return;
            ctx.Holder.AddVolatile(VolatileId.GrassWeakened);
            ConsumeItem(ctx, ctx.Holder.DisplayName + "'s Rindo Berry weakened Grass-type moves!");
        }
    }

    /// <summary>Leek: +2 crit ratio for Farfetch'd.</summary>
    public class LeekCritItem : ItemScript
    {
        /// <summary>
        /// Adds 2 to the crit ratio only when the holder's species number is 83, so a ratio of 0
        /// becomes 2. Every other holder gets the ratio back unchanged.
        /// </summary>
        public override int OnModifyCritRatio(ItemContext ctx, int critRatio)
        {
            var species = ctx.Holder.Instance.SpeciesDexNumber;
            if (species == 83) // Farfetch'd
                return critRatio + 2;
            return critRatio;
        }
    }

    /// <summary>Restores up to 10 PP to a move that has run out of PP. Consumed once.</summary>
    public class PpRestoreBerry : ItemScript
    {
        /// <summary>
        /// Each of the three hooks checks berry blocking itself and then runs the shared restore.
        /// At most one move is restored per call.
        /// </summary>
        public override void OnResidual(ItemContext ctx)
        {
            if (IsBerryBlocked(ctx)) return;
            RestoreEmptyMove(ctx);
        }
        public override void OnAfterMove(ItemContext ctx)
        {
            if (IsBerryBlocked(ctx)) return;
            RestoreEmptyMove(ctx);
        }
        public override void OnSwitchIn(ItemContext ctx)
        {
            if (IsBerryBlocked(ctx)) return;
            RestoreEmptyMove(ctx);
        }

        /// <summary>
        /// Restores PP; the last-used move is preferred, and the loop afterwards
        /// picks the first empty slot in move order.
        /// </summary>
        private void RestoreEmptyMove(ItemContext ctx)
        {
            var holder = ctx.Holder;
            var moves = holder.Instance.Moves;
            // A null move array ends the call with nothing restored and nothing consumed.
            if (moves == null) return;
            // Check the move that was last used
            int actingIdx = holder.LastMoveIndex;
            // LastMoveIndex is bounds-checked, so a negative index or one past the array end skips
            // straight to the scan.
            if (actingIdx >= 0 && actingIdx < moves.Length)
            {
                var m = moves[actingIdx];
                // A slot qualifies only when it is non-null, its CurrentPp is 0 and its MaxPp is
                // above 0, which excludes slots with no PP at all.
                if (m != null && m.CurrentPp == 0 && m.MaxPp > 0)
                { RestorePp(ctx, holder, m); return; }
            }
            // Fallback: any move at 0 PP
            for (int j = 0; j < moves.Length; j++)
            {
                var m = moves[j];
                // The scan returns at the first qualifying slot. For example, if slots 1 and 3 are
                // both empty and the last-used move is not, only slot 1 is restored.
                if (m != null && m.CurrentPp == 0 && m.MaxPp > 0)
                { RestorePp(ctx, holder, m); return; }
            }
        }

        private void RestorePp(ItemContext ctx, BattleDaldedor holder, MoveSlot move)
        {
            // Restores the smaller of 10 and the missing PP. Because callers pass only moves at 0
            // PP, this equals min(10, MaxPp): MaxPp 5 restores 5, and MaxPp 35 restores 10.
            int restored = Math.Min(10, move.MaxPp - move.CurrentPp);
            move.CurrentPp += restored;
            ConsumeItem(ctx, holder.DisplayName + "'s Apicot Berry restored " + move.MoveName + "'s PP!");
        }
    }

    /// <summary>Life Orb: 1.3× damage modifier. Deals 1/10 max HP recoil after hitting.</summary>
    public class LifeOrbItem : ItemScript
    {
        /// <summary>
        /// Multiplies by 1.3 in float and truncates toward zero when casting back to int, so 7
        /// becomes 9 (9.1 truncated).
        /// </summary>
        public override int OnModifyDamage(ItemContext ctx, int baseDamage)
        {
            return (int)(baseDamage * 1.3f);
        }

        /// <summary>
        /// Recoil applies only while the holder is not fainted, its ability is not Magic Guard and
        /// it lacks the Flinch volatile. The amount is one tenth of max HP with a floor of 1, so 95
        /// max HP gives 9.
        /// </summary>
        public override void OnAfterMoveHit(ItemContext ctx)
        {
            var holder = ctx.Holder;
            if (holder.IsFainted) return;
            if (holder.Ability == AbilityId.MagicGuard) return; // Magic Guard prevents item recoil
            if (holder.HasVolatile(VolatileId.Flinch)) return;

            int recoil = Math.Max(1, holder.MaxHp / 10);
            int applied = holder.ApplyDamage(recoil);
            // The MessageEvent is added before the DamageEvent, which fixes their order in
            // ctx.Events. The DamageEvent reports the amount ApplyDamage returned.
            ctx.Events.Add(new MessageEvent
            {
                IsPlayer = holder.SideIndex == 0, SlotIndex = holder.SlotIndex,
                Message = holder.DisplayName + " is hit by recoil from the Life Orb!"
            });
            ctx.Events.Add(new DamageEvent
            {
                IsPlayer = holder.SideIndex == 0, SlotIndex = holder.SlotIndex,
                Damage = applied, NewHp = holder.CurrentHp, MaxHp = holder.MaxHp
            });
        }
    }

    /// <summary>Quick Powder: Doubles Ditto's Speed unless it is transformed.</summary>
    public class QuickPowderItem : ItemScript
    {
        /// <summary>
        /// Doubles Speed only for species 132 when IsTransformed is false. A transformed holder, or
        /// any other species, gets spe back unchanged.
        /// </summary>
        public override int OnModifySpe(ItemContext ctx, int spe)
        {
            if (ctx.Holder.Instance.SpeciesDexNumber == 132 && !ctx.Holder.IsTransformed)
                return spe * 2;
            return spe;
        }
    }

    /// <summary>Light Ball: Doubles Pikachu's Attack and Sp. Attack.</summary>
    public class LightBallItem : ItemScript
    {
        /// <summary>
        /// The Attack hook and the Sp. Attack hook below apply the same species-25 doubling
        /// independently of each other.
        /// </summary>
        public override int OnModifyAtk(ItemContext ctx, int atk)
        {
            if (ctx.Holder.Instance.SpeciesDexNumber == 25) // Pikachu
                return atk * 2;
            return atk;
        }
        public override int OnModifySpA(ItemContext ctx, int spa)
        {
            if (ctx.Holder.Instance.SpeciesDexNumber == 25) // Pikachu
                return spa * 2;
            return spa;
        }
    }

    /// <summary>1.2× power for Palkia's Dragon and Water type moves.</summary>
    public class PalkiaPowerItem : ItemScript
    {
        /// <summary>
        /// The species check comes first, so a holder other than species 484 returns power
        /// untouched whatever the move type. A matching move gets power times 1.2f truncated, so 90
        /// becomes 108.
        /// </summary>
        public override int OnBasePower(ItemContext ctx, int power)
        {
            if (ctx.Holder.Instance.SpeciesDexNumber != 484) // Palkia
                return power;
            if (ctx.MoveType == DaldedorType.Dragon || ctx.MoveType == DaldedorType.Water)
                return (int)(power * 1.2f);
            return power;
        }
    }

    /// <summary>Leftovers: Restores 1/16 max HP at end of each turn.</summary>
    public class LeftoversItem : ItemScript
    {
        /// <summary>
        /// At full HP the method returns before any event is queued. Otherwise it heals one
        /// sixteenth of max HP with a floor of 1, so 200 max HP heals 12 (12.5 floored).
        /// </summary>
        public override void OnResidual(ItemContext ctx)
        {
            var holder = ctx.Holder;
            if (holder.CurrentHp >= holder.MaxHp) return;

            int heal = Math.Max(1, holder.MaxHp / 16);
            // The amount Heal returns, not heal, is what the HealEvent reports as Amount.
            int healed = holder.Heal(heal);
            ctx.Events.Add(new MessageEvent
            {
                IsPlayer = holder.SideIndex == 0, SlotIndex = holder.SlotIndex,
                Message = holder.DisplayName + "'s Leftovers restored its HP!"
            });
            ctx.Events.Add(new HealEvent
            {
                IsPlayer = holder.SideIndex == 0, SlotIndex = holder.SlotIndex,
                Amount = healed, NewHp = holder.CurrentHp, MaxHp = holder.MaxHp
            });
        }
    }

    /// <summary>1.1× power for physical moves.</summary>
    public class PhysicalPowerItem : ItemScript
    {
        /// <summary>
        /// Applies to every physical move whatever the holder's species. Power times 1.1f is
        /// truncated, so 80 becomes 88.
        /// </summary>
        public override int OnBasePower(ItemContext ctx, int power)
        {
            if (ctx.MoveCategory == MoveCategory.Physical)
                return (int)(power * 1.1f);
            return power;
        }
    }

    /// <summary>No battle effect.</summary>
    public class PassiveItem2 : ItemScript
    {
    }

    /// <summary>Power Herb: Lets a charging move skip its charge turn. Consumed once.</summary>
    public class PowerHerbItem : ItemScript
    {
        /// <summary>
        /// Consumes the item and returns true on every call, without checking the move or the
        /// holder.
        /// </summary>
        public override bool OnCheckChargeSkip(ItemContext ctx)
        {
            ConsumeItem(ctx, ctx.Holder.DisplayName + "'s Flame Orb held fire back!");
            return true;
        }
    }

    /// <summary>Halves the holder's Speed.</summary>
    public class SpeedHalvingItem : ItemScript
    {
        /// <summary>
        /// Integer division halves Speed and drops the remainder, so 101 becomes 50.
        /// </summary>
        public override int OnModifySpe(ItemContext ctx, int spe)
        {
            return spe / 2;
        }
    }

    /// <summary>Scope Lens: +1 crit ratio.</summary>
    public class ScopeLensItem : ItemScript
    {
        /// <summary>
        /// Adds 1 to the incoming crit ratio for every holder and move.
        /// </summary>
        public override int OnModifyCritRatio(ItemContext ctx, int critRatio)
        {
            return critRatio + 1;
        }
    }

    /// <summary>Razor Claw: +1 crit ratio.</summary>
    public class RazorClawItem : ItemScript
    {
        public override int OnModifyCritRatio(ItemContext ctx, int critRatio)
        {
            return critRatio + 1;
        }
    }

    /// <summary>No battle effect.</summary>
    public class SimpleHoldItem : ItemScript
    {
    }

    /// <summary>No battle effect.</summary>
    public class PlainHoldItem : ItemScript
    {
    }

    /// <summary>No battle effect.</summary>
    public class InertItem : ItemScript
    {
    }

    /// <summary>Lucky Punch: Chansey's crit ratio is +2.</summary>
    public class LuckyPunchItem : ItemScript
    {
        /// <summary>
        /// Only species 113 gets the +2; for example, a ratio of 1 becomes 3, and all other holders
        /// keep their ratio.
        /// </summary>
        public override int OnModifyCritRatio(ItemContext ctx, int critRatio)
        {
            if (ctx.Holder.Instance.SpeciesDexNumber == 113) // Chansey
                return critRatio + 2;
            return critRatio;
        }
    }

    /// <summary>Shell Bell: Restores 1/8 of the damage dealt by the holder's move.</summary>
    public class ShellBellItem : ItemScript
    {
        /// <summary>
        /// Heals from ctx.Damage, the damage the holder's move dealt. Nothing happens if the holder
        /// has fainted, is already at full HP, or dealt no damage. The heal is one eighth of the
        /// damage with a floor of 1, so 50 damage heals 6 and 5 damage heals 1.
        /// </summary>
        public override void OnAfterMoveHit(ItemContext ctx)
        {
            var holder = ctx.Holder;
            if (holder.IsFainted || holder.CurrentHp >= holder.MaxHp) return;
            if (ctx.Damage <= 0) return;
            int heal = Math.Max(1, ctx.Damage / 8);
            int healed = holder.Heal(heal);
            ctx.Events.Add(new MessageEvent
            {
                IsPlayer = holder.SideIndex == 0, SlotIndex = holder.SlotIndex,
                Message = holder.DisplayName + "'s Big Root enhanced its HP draining!"
            });
            ctx.Events.Add(new HealEvent
            {
                IsPlayer = holder.SideIndex == 0, SlotIndex = holder.SlotIndex,
                Amount = healed, NewHp = holder.CurrentHp, MaxHp = holder.MaxHp
            });
        }
    }

    /// <summary>Raises Sp. Defense by 1 stage when hit by a Water move. Consumed once.</summary>
    public class WaterSpDefenseBoostItem : ItemScript
    {
        /// <summary>
        /// Has no IsBerryBlocked check; the Water move type is the only gate before the Sp. Defense
        /// boost.
        /// </summary>
        public override void OnAfterDamage(ItemContext ctx)
        {
            if (ctx.MoveType != DaldedorType.Water) return;
            BoostStatAndConsume(ctx, StatType.SpDefense, 1);
        }
    }

    /// <summary>Raises Sp. Defense by 1 stage when hit by a special move. Consumed once.</summary>
    public class SpecialHitSpDefenseBerry : ItemScript
    {
        /// <summary>
        /// Berry blocking and any non-special category return early; otherwise Sp. Defense rises by
        /// one stage through BoostStatAndConsume.
        /// </summary>
        public override void OnAfterDamage(ItemContext ctx)
        {
            if (IsBerryBlocked(ctx)) return;
            if (ctx.MoveCategory != MoveCategory.Special) return;
            BoostStatAndConsume(ctx, StatType.SpDefense, 1);
        }
    }

    /// <summary>Mental Herb: Frees the holder from Taunt, Encore, Disable, Heal Block, Torment and Attract. Consumed once.</summary>
    public class MentalHerbItem : ItemScript
    {
        /// <summary>
        /// Any of the six listed volatile names triggers CureMentalEffects, which clears the whole
        /// set, not just the effect that was added.
        /// </summary>
        public override void OnVolatileAdded(ItemContext ctx, string volatileName)
        {
            if (volatileName == VolatileId.Taunt || volatileName == VolatileId.Encore ||
                volatileName == VolatileId.Disable || volatileName == VolatileId.HealBlock || volatileName == VolatileId.Torment ||
                volatileName == VolatileId.Attract)
            { CureMentalEffects(ctx); }
        }
        public override void OnSwitchIn(ItemContext ctx)
        {
            // On switch-in the holder is checked with HasMentalEffect first, so the item is
            // consumed only when that check finds an effect.
            if (HasMentalEffect(ctx.Holder)) { CureMentalEffects(ctx); }
        }
        private bool HasMentalEffect(BattleDaldedor p)
        {
            // Looks at both the Taunt volatile and the Taunt, Encore, Disable and Heal Block turn
            // counters, plus the Torment volatile.
            return p.HasVolatile(VolatileId.Taunt) ||
                   p.TauntTurns > 0 || p.EncoreTurns > 0 || p.DisableTurns > 0 || p.HasVolatile(VolatileId.Torment) || p.HealBlockTurns > 0;
        }
        private void CureMentalEffects(ItemContext ctx)
        {
            // Disable is cleared through three fields together: the move reference, the index set
            // to -1, and the turn count. Volatiles and counters are all reset before the item is
            // consumed.
            var holder = ctx.Holder;
            holder.RemoveVolatile(VolatileId.Taunt);
            holder.TauntTurns = 0;
            holder.EncoreTurns = 0;
            holder.DisabledMove = null;
            holder.DisableMoveIndex = -1;
            holder.DisableTurns = 0;
            holder.RemoveVolatile(VolatileId.Torment);
            holder.RemoveVolatile(VolatileId.Attract);
            holder.HealBlockTurns = 0;
            ConsumeItem(ctx, holder.DisplayName + "'s Choice Band broke free from the restricting effect!");
        }
    }

    /// <summary>Metal Powder: Doubles Ditto's Defense unless it is transformed.</summary>
    public class MetalPowderItem : ItemScript
    {
        /// <summary>
        /// Doubles Defense only for species 132 when it is not transformed; every other case
        /// returns def unchanged.
        /// </summary>
        public override int OnModifyDef(ItemContext ctx, int def)
        {
            var holder = ctx.Holder;
            if (holder.Instance.SpeciesDexNumber == 132 && !holder.IsTransformed) // Ditto
                return def * 2;
            return def;
        }
    }

    /// <summary>Boosts a move used repeatedly: +20% per consecutive use, up to 2×.</summary>
    public class RepeatMoveBoostItem : ItemScript
    {
        /// <summary>
        /// Reads the last move name and the consecutive-use count that OnAfterMove stores in the
        /// holder's volatile data. Damage rises only when ctx.Move.Name matches and the count is at
        /// least 1. The percentage is 100 plus 20 per count, capped at 200, so count 1 gives 120
        /// percent and 50 damage becomes 60.
        /// </summary>
        public override int OnModifyDamage(ItemContext ctx, int baseDamage)
        {
            var holder = ctx.Holder;
            if (ctx.Move == null) return baseDamage;
            string lastMove = holder.GetVolatileData<string>(VolatileId.MetronomeMove);
            int  metronome = holder.GetVolatileData<int>(VolatileId.MetronomeCount);
            if (metronome < 1 || lastMove != ctx.Move.Name) return baseDamage;
            // Metronome-style: +20% per consecutive use, up to 200%
            int pct = Math.Min(100 + 20 * metronome, 200);
            // Multiplying before dividing keeps the integer math exact as far as possible: 7
            // damage at 140 percent gives 980 / 100 = 9.
            return baseDamage * pct / 100;
        }

        /// <summary>
        /// A matching name raises the stored count, capped at 5; a different name stores that name
        /// and resets the count to 1. If the damage hook runs before this one for the same move,
        /// the second consecutive use deals 120 percent, the third 140, and the sixth onward 200.
        /// </summary>
        public override void OnAfterMove(ItemContext ctx)
        {
            var holder = ctx.Holder;
            if (ctx.Move == null) return;

            string lastMove = holder.GetVolatileData<string>(VolatileId.MetronomeMove);
            if (lastMove == ctx.Move.Name)
            {
                // Consecutive use — increment count (cap at 5 for +100% max)
                int count = holder.GetVolatileData<int>(VolatileId.MetronomeCount);
                // Capping at 5 keeps 100 + 20 * count at the 200 limit, which OnModifyDamage also
                // enforces.
                holder.SetVolatileData(VolatileId.MetronomeCount, Math.Min(count + 1, 5));
            }
            else
            {
                // New move — reset to 1
                holder.SetVolatileData(VolatileId.MetronomeMove, ctx.Move.Name);
                holder.SetVolatileData(VolatileId.MetronomeCount, 1);
            }
        }
    }

    /// <summary>Oran Berry: Restores 10 HP when HP is at or below half.</summary>
    public class LowHpHealBerry : ItemScript
    {
        public override void OnAfterDamage(ItemContext ctx)
        { EatLowBerry(ctx); }
        public override void OnAfterAnyDamage(ItemContext ctx)
        { EatLowBerry(ctx); }
        public override void OnResidual(ItemContext ctx)
        { EatLowBerry(ctx); }
        public override void OnSwitchIn(ItemContext ctx)
        { EatLowBerry(ctx); }

        /// <summary>
        /// HP must be above zero and at most half of max HP, with the half taken by integer
        /// division. With max HP 75 the threshold is 37, so 37 HP triggers the berry and 38 does
        /// not. The heal is a flat 10 passed to Heal, and the HealEvent reports what Heal returned.
        /// </summary>
        private void EatLowBerry(ItemContext ctx)
        {
            if (IsBerryBlocked(ctx)) return;
            var holder = ctx.Holder;
            if (holder.CurrentHp <= 0 || holder.CurrentHp > holder.MaxHp / 2) return;
            if (holder.CurrentHp >= holder.MaxHp) return;
            int healed = holder.Heal(10);
            ConsumeItem(ctx, holder.DisplayName + "'s Oran Berry restored HP!");
            ctx.Events.Add(new HealEvent
            {
                IsPlayer = holder.SideIndex == 0, SlotIndex = holder.SlotIndex,
                Amount = healed, NewHp = holder.CurrentHp, MaxHp = holder.MaxHp
            });
        }
    }

    /// <summary>Raises the given stat by 1 stage when HP is low. Consumed once.</summary>
    public class PinchStatBoostItem : ItemScript
    {
        private readonly StatType _stat;
        private readonly string _itemName;

        /// <summary>
        /// The stat and the name are fixed at construction, so one class can serve several pinch
        /// items with different stats.
        /// </summary>
        public PinchStatBoostItem(StatType stat, string itemName)
        {
            _stat = stat;
            _itemName = itemName;
        }

        public override void OnAfterDamage(ItemContext ctx)
        { BoostOnPinch(ctx); }
        public override void OnAfterAnyDamage(ItemContext ctx)
        { BoostOnPinch(ctx); }
        public override void OnResidual(ItemContext ctx)
        { BoostOnPinch(ctx); }
        public override void OnSwitchIn(ItemContext ctx)
        { BoostOnPinch(ctx); }

        /// <summary>
        /// After the berry and pinch checks, passes the configured stat and a one-stage amount to
        /// BoostStatAndConsume.
        /// </summary>
        private void BoostOnPinch(ItemContext ctx)
        {
            if (IsBerryBlocked(ctx)) return;
            if (!IsPinch(ctx)) return;
            BoostStatAndConsume(ctx, _stat, 1);
        }
    }

    /// <summary>1.2× power for moves of the given type.</summary>
    public class TypeBoostItem2 : ItemScript
    {
        private readonly DaldedorType _boostedType;

        public TypeBoostItem2(DaldedorType boostedType)
        {
            _boostedType = boostedType;
        }

        /// <summary>
        /// Compares the move type to the type given to the constructor. A match gives power times
        /// 1.2f truncated, so 60 becomes 72.
        /// </summary>
        public override int OnBasePower(ItemContext ctx, int power)
        {
            if (ctx.MoveType == _boostedType)
                return (int)(power * 1.2f);
            return power;
        }
    }

    /// <summary>Sharply raises (+2) a random stat that is not yet at +6 when HP is low. Consumed once.</summary>
    public class PinchRandomStatBoostItem : ItemScript
    {
        /// <summary>
        /// The five stats the random boost can choose from; no other stat can be picked.
        /// </summary>
        private static readonly StatType[] BoostableStats =
        {
            StatType.Attack, StatType.Defense, StatType.SpAttack, StatType.SpDefense, StatType.Speed
        };

        public override void OnAfterDamage(ItemContext ctx)
        { BoostRandomStat(ctx); }
        public override void OnAfterAnyDamage(ItemContext ctx)
        { BoostRandomStat(ctx); }
        public override void OnResidual(ItemContext ctx)
        { BoostRandomStat(ctx); }
        public override void OnSwitchIn(ItemContext ctx)
        { BoostRandomStat(ctx); }

        /// <summary>
        /// Candidates are the stats whose current stage is below GameConstants.MaxStatStage, so a
        /// stat already at the cap is never chosen. With all five capped, the method returns
        /// without consuming the item. The index comes from RandomInt(0, Count - 1), for example
        /// (0, 2) when three stats remain.
        /// </summary>
        private void BoostRandomStat(ItemContext ctx)
        {
            if (IsBerryBlocked(ctx)) return;
            if (!IsPinch(ctx)) return;
            var candidates = new List<StatType>();
            foreach (var stat in BoostableStats)
            {
                if (ctx.Holder.GetStage(stat) < GameConstants.MaxStatStage)
                    candidates.Add(stat);
            }
            if (candidates.Count == 0) return;
            var chosen = candidates[BattleUtils.RandomInt(0, candidates.Count - 1)];
            // The chosen stat gets a two-stage boost, and the item is consumed through the same
            // helper.
            BoostStatAndConsume(ctx, chosen, 2);
        }
    }
}
