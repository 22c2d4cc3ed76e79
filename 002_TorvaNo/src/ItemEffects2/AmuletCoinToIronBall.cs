/*
 * Implements held-item battle effects as ItemScript subclasses, each overriding the hooks the
 * battle engine calls on it. Stat, accuracy, damage and power hooks take a value and return it
 * scaled, usually by a float multiply that the int cast truncates. Event hooks such as
 * OnAfterDamage, OnResidual and OnSwitchIn change the holder through ctx and append MessageEvent,
 * HealEvent, DamageEvent, StatusEvent or PivotSwitchEvent entries to ctx.Events. One-shot items
 * rely on the base helpers ConsumeItem, IsBerryBlocked, IsPinch and BoostStatAndConsume, and
 * several classes override nothing.
 */
using System;
using TorvaNo.Battle;
using TorvaNo.Data;

namespace ItemEffects2
{
    // Doubles prize money when held on the player's side.
    public class AmuletCoinItem : ItemScript
    {
        public override void OnSwitchIn(ItemContext ctx)
        {
            // SideIndex 0 counts as the player's side, the same test every IsPlayer flag here
            // uses. The flag is set in shared battle state, not on the holder, and nothing in this
            // class clears it.
            if (ctx.Holder.SideIndex == 0)
                ctx.State.MoneyDoubled = true;
        }
    }

    // 1.5x Sp. Def
    public class SpecialDefenseBoostItem : ItemScript
    {
        /// <summary>
        /// The int cast truncates toward zero, so 101 gives 151 rather than 151.5.
        /// </summary>
        public override int OnModifySpD(ItemContext ctx, int value) => (int)(value * 1.5f);
    }

    // Heals 20 HP once HP drops to half or below, then consumed
    public class HalfHpHealItem : ItemScript
    {
        /// <summary>
        /// All four hooks run the same check, so the heal fires however HP fell to half, including
        /// when the holder enters already low.
        /// </summary>
        public override void OnAfterDamage(ItemContext ctx) => TryHeal(ctx);
        public override void OnAfterAnyDamage(ItemContext ctx) => TryHeal(ctx);
        public override void OnResidual(ItemContext ctx) => TryHeal(ctx);
        public override void OnSwitchIn(ItemContext ctx) => TryHeal(ctx);

        private void TryHeal(ItemContext ctx)
        {
            var holder = ctx.Holder;
            // MaxHp / 2 is integer division, so with MaxHp 75 the threshold is 37 HP. A holder at
            // 0 HP or below is skipped.
            if (holder.CurrentHp <= 0 || holder.CurrentHp > holder.MaxHp / 2) return;
            if (holder.CurrentHp >= holder.MaxHp) return;
            // The amount is a flat 20 whatever MaxHp is. The event reports the value Heal returns,
            // not 20.
            var healed = holder.Heal(20);
            // ConsumeItem runs before the HealEvent is appended.
            ConsumeItem(ctx, holder.DisplayName + "'s turn to a halt...");
            ctx.Events.Add(new HealEvent
            {
                IsPlayer = holder.SideIndex == 0, SlotIndex = holder.SlotIndex,
                Amount = healed, NewHp = holder.CurrentHp, MaxHp = holder.MaxHp
            });
        }
    }

    // No battle effect
    public class NoEffectItem : ItemScript
    {
    }

    // No battle effect
    public class UnusedItem : ItemScript
    {
    }

    // Heals Poison types 1/16 each turn, damages others 1/8
    public class ResidualTickItem : ItemScript
    {
        public override void OnResidual(ItemContext ctx)
        {
            var holder = ctx.Holder;
            // A holder of this type takes the heal branch and returns, so it never reaches the
            // damage path.
            if (holder.HasType(DaldedorType.Poison))
            {
                // A full-HP holder of this type leaves with no message and no damage.
                if (holder.CurrentHp >= holder.MaxHp) return;
                // Math.Max keeps the heal at least 1: MaxHp 10 gives 10 / 16 = 0, raised to 1,
                // while MaxHp 160 gives 10.
                var healAmount = Math.Max(1, holder.MaxHp / 16);
                var healed = holder.Heal(healAmount);
                ctx.Events.Add(new MessageEvent { IsPlayer = holder.SideIndex == 0, SlotIndex = holder.SlotIndex, Message = holder.DisplayName + " was cured by Black Sludge!" });
                ctx.Events.Add(new HealEvent { IsPlayer = holder.SideIndex == 0, SlotIndex = holder.SlotIndex, Amount = healed, NewHp = holder.CurrentHp, MaxHp = holder.MaxHp });
                return;
            }
            // A holder with the MagicGuard ability takes no damage and gets no message.
            if (holder.Ability == AbilityId.MagicGuard) return;
            // MaxHp 100 gives 12, since 12.5 is truncated.
            var damageAmount = Math.Max(1, holder.MaxHp / 8);
            var dealt = holder.ApplyDamage(damageAmount);
            ctx.Events.Add(new MessageEvent { IsPlayer = holder.SideIndex == 0, SlotIndex = holder.SlotIndex, Message = holder.DisplayName + " is damaged by its Black Sludge!" });
            ctx.Events.Add(new DamageEvent { IsPlayer = holder.SideIndex == 0, SlotIndex = holder.SlotIndex, Damage = dealt, NewHp = holder.CurrentHp, MaxHp = holder.MaxHp });
        }
    }

    // 0.9x accuracy of moves aimed at the holder
    public class AccuracyReduceItem : ItemScript
    {
        /// <summary>
        /// An accuracy of 100 becomes 90, and 95 becomes 85 after truncating 85.5.
        /// </summary>
        public override int OnSourceModifyAccuracy(ItemContext ctx, int value) => (int)(value * 0.9f);
    }

    // +1 Attack after an Electric move hits, then consumed
    public class ElectricAttackBoostItem : ItemScript
    {
        public override void OnAfterDamage(ItemContext ctx)
        {
            // Moves of any other type leave the item in place. BoostStatAndConsume raises Attack
            // by one and consumes the item.
            if (ctx.MoveType != DaldedorType.Electric) return;
            BoostStatAndConsume(ctx, StatType.Attack, 1);
        }
    }

    // 1.5x Attack
    public class AttackBoostItem : ItemScript
    {
        public override int OnModifyAtk(ItemContext ctx, int value) => (int)(value * 1.5f);
    }

    // 1.5x Speed
    public class SpeedBoostItem : ItemScript
    {
        public override int OnModifySpe(ItemContext ctx, int value) => (int)(value * 1.5f);
    }

    // 1.5x Sp. Atk
    public class SpecialAttackBoostItem : ItemScript
    {
        public override int OnModifySpA(ItemContext ctx, int value) => (int)(value * 1.5f);
    }

    // Heals 1/2 HP in a pinch; confuses holders whose nature lowers the given stat
    public class NatureHealBerryItem : ItemScript
    {
        /// <summary>
        /// statName is used only in the two messages.
        /// </summary>
        private readonly string statName;
        /// <summary>
        /// statIndex is compared with the stat number that LowersStat derives from the nature.
        /// </summary>
        private readonly int statIndex;
        /// <summary>
        /// A single class serves several berries, each instance bound to a stat by these arguments.
        /// </summary>
        public NatureHealBerryItem(string name, int index) { statName = name; statIndex = index; }

        public override void OnAfterDamage(ItemContext ctx) => TryEat(ctx);
        public override void OnAfterAnyDamage(ItemContext ctx) => TryEat(ctx);
        public override void OnResidual(ItemContext ctx) => TryEat(ctx);
        public override void OnSwitchIn(ItemContext ctx) => TryEat(ctx);

        private void TryEat(ItemContext ctx)
        {
            // The berry-block check comes first, so a blocked holder keeps the item even in a
            // pinch.
            if (IsBerryBlocked(ctx)) return;
            if (!IsPinch(ctx)) return;
            var holder = ctx.Holder;
            // A holder at full HP does not eat the berry even when IsPinch is true.
            if (holder.CurrentHp >= holder.MaxHp) return;
            // MaxHp 1 gives 0, raised to 1, and MaxHp 150 gives 75.
            var healAmount = Math.Max(1, holder.MaxHp / 2);
            var healed = holder.Heal(healAmount);
            ConsumeItem(ctx, holder.DisplayName + " ate its candy jar! It restored its " + statName + " Characteristics!");
            ctx.Events.Add(new HealEvent
            {
                IsPlayer = holder.SideIndex == 0, SlotIndex = holder.SlotIndex,
                Amount = healed, NewHp = holder.CurrentHp, MaxHp = holder.MaxHp
            });
            // Confusion is added only when the nature lowers this stat and ConfusionTurns is 0, so
            // an existing count is never overwritten.
            if (LowersStat(holder) && holder.ConfusionTurns == 0)
            {
                holder.ConfusionTurns = BattleUtils.RandomInt(2, 4);
                ctx.Events.Add(new MessageEvent { IsPlayer = holder.SideIndex == 0, SlotIndex = holder.SlotIndex, Message = holder.DisplayName + " became confused from its " + statName + " Candy!" });
            }
        }

        private bool LowersStat(BattleDaldedor daldedor)
        {
            // The nature's integer value encodes two stat numbers: the quotient by 5 and the
            // remainder by 5.
            var nature = (int)daldedor.Instance.Nature;
            int lowered = nature % 5;
            // When both numbers match, LowersStat reports false. For example, nature 6 gives 1 and
            // 1 and returns false, while nature 7 gives 1 and 2 and returns true only when
            // statIndex is 2.
            if (nature / 5 == nature % 5) return false;
            return lowered == statIndex;
        }
    }

    // Moves first once in a pinch, then consumed
    public class PinchPriorityItem : ItemScript
    {
        /// <summary>
        /// A true result lets the holder move first. The item is consumed in the same call that
        /// reports true.
        /// </summary>
        public override bool OnSpeedPriority(ItemContext ctx)
        {
            if (IsBerryBlocked(ctx)) return false;
            if (!IsPinch(ctx)) return false;
            ConsumeItem(ctx, ctx.Holder.DisplayName + " ate its Soul Dew! Its priority rose!");
            return true;
        }
    }

    // 2x Sp. Def for species #366
    public class SpeciesSpecialDefenseItem : ItemScript
    {
        public override int OnModifySpD(ItemContext ctx, int value)
        {
            // Values for any other species pass through unchanged. Doubling is integer math, so
            // nothing is truncated.
            if (ctx.Holder.Instance.SpeciesDexNumber == 366)
                return value * 2;
            return value;
        }
    }

    // 2x Sp. Atk for species #366
    public class SpeciesSpecialAttackItem : ItemScript
    {
        public override int OnModifySpA(ItemContext ctx, int value)
        {
            if (ctx.Holder.Instance.SpeciesDexNumber == 366)
                return value * 2;
            return value;
        }
    }

    // Confusion inflicted on the holder also confuses the attacker
    public class VolatileReflectItem : ItemScript
    {
        public override void OnVolatileAdded(ItemContext ctx, string volatileName)
        {
            // Only a volatile named exactly "confusion" triggers the effect, and the string
            // comparison is case-sensitive.
            if (volatileName != "confusion") return;
            var attacker = ctx.Attacker;
            // A null or fainted attacker ends the reflection.
            if (attacker == null || attacker.IsFainted) return;
            // An attacker that is already confused is left alone, so no second confusion volatile
            // is added.
            if (attacker.HasVolatile("confusion")) return;
            attacker.AddVolatile("confusion");
            ctx.Events.Add(new MessageEvent { IsPlayer = attacker.SideIndex == 0, SlotIndex = attacker.SlotIndex, Message = attacker.DisplayName + " became confused!" });
        }
    }

    // Switches the holder out after a damaging hit if a teammate can come in
    public class EjectButtonItem : ItemScript
    {
        public override void OnDamagingHit(ItemContext ctx)
        {
            var holder = ctx.Holder;
            if (holder.IsFainted) return;
            var side = ctx.State.Sides[holder.SideIndex];
            bool hasReplacement = false;
            // Scans the whole team for any member with HP above 0 other than the holder.
            for (int i = 0; i < side.Team.Count; i++)
            {
                // Casting both sides to object forces a reference comparison, so only the holder's
                // own Instance is excluded, even if another member has equal data.
                if (side.Team[i].CurrentHp > 0 && (object)side.Team[i] != (object)holder.Instance) { hasReplacement = true; break; }
            }
            if (!hasReplacement) return;
            // These checks run after the replacement scan, and either one stops the switch without
            // consuming the item.
            if (holder.Ability == AbilityId.SuctionCups || holder.HasVolatile("ingrain")) return;
            ConsumeItem(ctx, holder.DisplayName + " used its Blue Flute to switch out!");
            // The switch itself is left to whatever handles PivotSwitchEvent, since this method
            // only queues it.
            ctx.Events.Add(new PivotSwitchEvent { IsPlayer = holder.SideIndex == 0, SlotIndex = holder.SlotIndex, DaldedorName = holder.DisplayName });
        }
    }

    // Heals 1/4 HP when hit super-effectively, then consumed
    public class SuperEffectiveBerryItem : ItemScript
    {
        public override void OnAfterDamage(ItemContext ctx)
        {
            if (IsBerryBlocked(ctx)) return;
            // Only effectiveness strictly above 1 counts, so a neutral hit at exactly 1.0 is
            // ignored.
            if (ctx.Effectiveness <= 1f) return;
            var holder = ctx.Holder;
            if (holder.CurrentHp >= holder.MaxHp) return;
            // Heal block is checked before any healing, so a heal-blocked holder keeps the berry.
            if (holder.HealBlockTurns > 0) return;
            // MaxHp 200 gives 50, and MaxHp 3 gives 0, raised to 1.
            int healAmount = Math.Max(1, holder.MaxHp / 4);
            int healed = holder.Heal(healAmount);
            ConsumeItem(ctx, holder.DisplayName + " ate its Yellow Flute! Its HP was restored!");
            ctx.Events.Add(new HealEvent { IsPlayer = holder.SideIndex == 0, SlotIndex = holder.SlotIndex, Amount = healed, NewHp = holder.CurrentHp, MaxHp = holder.MaxHp });
        }
    }

    // 1.5x Def and Sp. Def while the species can still evolve
    public class EvolutionDefenseItem : ItemScript
    {
        public override int OnModifyDef(ItemContext ctx, int value)
        {
            if (EvolutionDefenseItem.CanEvolve(ctx.Holder)) return (int)(value * 1.5f);
            return value;
        }
        public override int OnModifySpD(ItemContext ctx, int value)
        {
            if (EvolutionDefenseItem.CanEvolve(ctx.Holder)) return (int)(value * 1.5f);
            return value;
        }
        private static bool CanEvolve(BattleDaldedor daldedor)
        {
            // If DataManager.Instance or the species lookup yields null, the null-conditionals
            // make CanEvolve false.
            var species = TorvaNo.Data.DataManager.Instance?.GetSpecies(daldedor.Instance.SpeciesDexNumber);
            // A non-null but empty Evolution array also counts as unable to evolve.
            return species?.Evolution != null && species.Evolution.Length > 0;
        }
    }

    // 1.2x damage on super-effective hits
    public class SuperEffectiveBoostItem : ItemScript
    {
        public override int OnModifyDamage(ItemContext ctx, int value)
        {
            // 50 becomes 60, and 99 becomes 118 after truncating 118.8.
            if (ctx.Effectiveness > 1f) return (int)(value * 1.2f);
            return value;
        }
    }

    // Burns the holder at end of turn unless it is statused or Fire type
    public class FlameOrbItem : ItemScript
    {
        public override void OnResidual(ItemContext ctx)
        {
            var holder = ctx.Holder;
            // Any existing status blocks the burn. The status is written directly on the instance,
            // not through a status helper.
            if (holder.Instance.Status != StatusCondition.None) return;
            if (holder.HasType(DaldedorType.Fire)) return;
            holder.Instance.Status = StatusCondition.Burn;
            ctx.Events.Add(new MessageEvent { IsPlayer = holder.SideIndex == 0, SlotIndex = holder.SlotIndex, Message = holder.DisplayName + " was burned by its Flame Orb!" });
            ctx.Events.Add(new StatusEvent { IsPlayer = holder.SideIndex == 0, SlotIndex = holder.SlotIndex, Status = StatusCondition.Burn, DaldedorName = holder.DisplayName });
        }
    }

    // No battle effect
    public class BlankItem : ItemScript
    {
    }

    // 10% chance to survive a KO
    public class RandomSurviveItem : ItemScript
    {
        public override bool OnTrySurvive(ItemContext ctx)
        {
            // Nothing is consumed, so the item can save the holder again on a later knockout
            // whenever RandomChance(10) succeeds.
            if (!BattleUtils.RandomChance(10)) return false;
            ctx.Events.Add(new MessageEvent { IsPlayer = ctx.Holder.SideIndex == 0, SlotIndex = ctx.Holder.SlotIndex, Message = ctx.Holder.DisplayName + " has survived with its Focus Sash!" });
            return true;
        }
    }

    // Survives a KO from full HP, then consumed
    public class FullHpSurviveItem : ItemScript
    {
        public override bool OnTrySurvive(ItemContext ctx)
        {
            var holder = ctx.Holder;
            // Any missing HP, even one point, means the holder does not survive.
            if (holder.CurrentHp < holder.MaxHp) return false;
            ConsumeItem(ctx, holder.DisplayName + " held on with its Focus Sash!");
            return true;
        }
    }

    // 1.3x power for one move of the given type, then consumed
    public class TypeBoostItem : ItemScript
    {
        private readonly DaldedorType boostedType;
        public TypeBoostItem(DaldedorType type) { boostedType = type; }
        public override int OnBasePower(ItemContext ctx, int power)
        {
            // Moves of other types pass through and leave the item unused.
            if (ctx.MoveType != boostedType) return power;
            ConsumeItem(ctx, "The " + boostedType + " Incense boosted " + ctx.Holder.DisplayName + "'s attack!");
            // Power 80 becomes 104, and 75 becomes 97 after truncating 97.5.
            return (int)(power * 1.3f);
        }
    }

    // No battle effect
    public class PassiveItem : ItemScript
    {
    }

    // 1.2x Dragon and Ghost moves for species #487
    public class SpeciesTypeBoostItem : ItemScript
    {
        public override int OnBasePower(ItemContext ctx, int power)
        {
            // Any other species gets the power unchanged, whatever the move type.
            if (ctx.Holder.Instance.SpeciesDexNumber != 487) return power;
            // Power 90 becomes 108 for either type.
            if (ctx.MoveType == DaldedorType.Dragon || ctx.MoveType == DaldedorType.Ghost)
                return (int)(power * 1.2f);
            return power;
        }
    }

    // Halves Speed
    public class SpeedHalveItem : ItemScript
    {
        /// <summary>
        /// Integer division rounds down, so 101 becomes 50 and 1 becomes 0.
        /// </summary>
        public override int OnModifySpe(ItemContext ctx, int value) => value / 2;
    }
}
