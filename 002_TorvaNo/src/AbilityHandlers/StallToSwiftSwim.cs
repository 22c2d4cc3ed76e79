/*
 * Ability handlers hook into AbilityScript callbacks and report what they do by appending events
 * to ctx.Events. Static may paralyze a contact attacker after damage. StormDrain2 absorbs Water
 * moves and raises Special Attack. Sturdy2 caps a knockout hit taken at full HP. SwiftSwim2
 * doubles Speed in rain. The remaining classes either declare no members or only return a fixed
 * IsEnabled value.
 */
using TorvaNo.Battle;
using TorvaNo.Data;

namespace AbilityHandlers
{
    public class PassiveAbility8 : AbilityScript
    {
    }

    public class Static : AbilityScript
    {
        public override void OnAfterDamage(AbilityContext ctx)
        {
            // Only contact moves from a living attacker can trigger the effect, so non-contact
            // hits and a missing or fainted attacker exit before any check or roll.
            if (ctx.Move == null || !ctx.Move.Contact) return;
            if (ctx.Attacker == null || ctx.Attacker.IsFainted) return;

            if (ctx.Attacker.Instance.Status != StatusCondition.None)
                return; // already afflicted

            // Electric types cannot be paralyzed, so they are skipped before any roll.
            if (ctx.Attacker.HasType(DaldedorType.Electric)) return; // immune (Paralysis immune)

            // Here the ability check runs before the 30% roll, as in Poison Point.
            if (!CheckStatusAbility(ctx.Attacker, StatusCondition.Paralysis, ctx.Events))
                return;

            if (!BattleUtils.RandomChance(30))
                return;

            // The status is written directly, so the None check above is the only thing that stops
            // an existing status from being replaced.
            ctx.Attacker.Instance.Status = StatusCondition.Paralysis;

            // Both events are queued only after the roll succeeds, with the activation event first
            // and the attacker's status event second.
            ctx.Events.Add(new AbilityActivateEvent { IsPlayer = ctx.Daldedor.SideIndex == 0, SlotIndex = ctx.Daldedor.SlotIndex, DaldedorName = ctx.Daldedor.DisplayName, AbilityName = L10N.Get("aeg_name") });
            ctx.Events.Add(new StatusEvent { IsPlayer = ctx.Attacker.SideIndex == 0, SlotIndex = ctx.Attacker.SlotIndex, Status = StatusCondition.Paralysis, DaldedorName = ctx.Attacker.DisplayName });
        }
    }

    public class PassiveAbility9 : AbilityScript
    {
    }

    public class PassiveAbility10 : AbilityScript
    {
    }

    public class MarkerAbility6 : AbilityScript
    {
        public bool IsEnabled()
        {
            return true;
        }
    }

    public class StormDrain2 : AbilityScript
    {
        public bool IsEnabled()
        {
            return true;
        }

        /// <summary>
        /// Returns true only for Water, and only then are the activation and stat events queued.
        /// </summary>
        public override bool OnTypeImmunity(AbilityContext ctx, DaldedorType moveType)
        {
            // Water moves are absorbed and raise Special Attack instead.
            if (moveType != DaldedorType.Water) return false;

            ctx.Events.Add(new AbilityActivateEvent { IsPlayer = ctx.Daldedor.SideIndex == 0, SlotIndex = ctx.Daldedor.SlotIndex, DaldedorName = ctx.Daldedor.DisplayName, AbilityName = L10N.Get("ael_name") });
            // The returned value is the number of stages actually applied. When it is 0, the stat
            // change event below is still logged, but with Failed set.
            int stages = ctx.Daldedor.ApplyStatChange(StatType.SpAttack, 1);
            ctx.Events.Add(new StatChangeEvent { IsPlayer = ctx.Daldedor.SideIndex == 0, SlotIndex = ctx.Daldedor.SlotIndex, DaldedorName = ctx.Daldedor.DisplayName, Stat = L10N.Get("stat_spattack"), Stages = stages, Failed = stages == 0 });
            return true;
        }
    }

    public class Sturdy2 : AbilityScript
    {
        public bool IsEnabled()
        {
            return true;
        }

        /// <summary>
        /// At exactly full HP, damage equal to the current HP is also capped. For example, 100/100
        /// HP taking 150 damage returns 99, which leaves the holder at 1 HP.
        /// </summary>
        public override int OnModifyDamage(AbilityContext ctx, int damage)
        {
            // Only at full HP: a hit that would knock the holder out leaves it at 1 HP.
            if (ctx.Daldedor.CurrentHp >= ctx.Daldedor.MaxHp && damage >= ctx.Daldedor.CurrentHp)
            {
                ctx.Events.Add(new AbilityActivateEvent { IsPlayer = ctx.Daldedor.SideIndex == 0, SlotIndex = ctx.Daldedor.SlotIndex, DaldedorName = ctx.Daldedor.DisplayName, AbilityName = L10N.Get("afi_name") });
                ctx.Events.Add(new MessageEvent { IsPlayer = ctx.Daldedor.SideIndex == 0, SlotIndex = ctx.Daldedor.SlotIndex, Message = ctx.Daldedor.DisplayName + L10N.Get("afj_msg") });
                // With CurrentHp 1 at full health this returns 0 damage.
                return ctx.Daldedor.CurrentHp - 1;
            }

            // Below full HP, or when the hit would not knock the holder out, the damage passes
            // through unchanged.
            return damage;
        }
    }

    public class MarkerAbility7 : AbilityScript
    {
        public bool IsEnabled()
        {
            return true;
        }
    }

    public class MarkerAbility8 : AbilityScript
    {
        /// <summary>
        /// Always returns false.
        /// </summary>
        public bool IsEnabled()
        {
            return false;
        }
    }

    public class SwiftSwim2 : AbilityScript
    {
        /// <summary>
        /// For example, 80 Speed becomes 160 in rain, and any other weather returns 80.
        /// </summary>
        public int OnModifySpe(AbilityContext ctx, int spe)
        {
            if (ctx.State.CurrentWeather == Weather.Rain)
            {
                // Speed doubles only while rain is active.
                return spe * 2;
            }

            return spe;
        }
    }
}
