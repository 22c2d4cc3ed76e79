/*
 * Groups ability scripts for switch-out healing, contact recoil, sandstorm power and speed,
 * sandstorm setting, Grass absorption, trapping and status shedding, along with several scripts
 * that have no members or only an IsEnabled method. They share battle state through ctx.State:
 * SandStream writes CurrentWeather and WeatherTurns, which SandForce2 and SandRush2 then read.
 * Visible outcomes are reported by appending events to ctx.Events, and Regenerator2 is the one
 * that heals silently.
 */
using System;
using TorvaNo.Battle;
using TorvaNo.Data;

namespace AbilityHandlers
{
    public class Regenerator2 : AbilityScript
    {
        public override void OnSwitchOut(AbilityContext ctx)
        {
            var target = ctx.Daldedor;
            if (target.IsFainted)
            {
                return;
            }

            // A third of max HP, floored, with a minimum of 1: 100 gives 33. Heal's return value
            // is ignored and no event is added.
            int healAmount = Math.Max(1, target.MaxHp / 3);
            target.Heal(healAmount);
        }
    }

    public class PassiveAbility2 : AbilityScript
    {
    }

    public class PassiveAbility3 : AbilityScript
    {
    }

    public class RoughSkin : AbilityScript
    {
        public override void OnAfterDamage(AbilityContext ctx)
        {
            if (ctx.Move == null || !ctx.Move.Contact)
            {
                return;
            }

            if (ctx.Attacker == null || ctx.Attacker.IsFainted)
            {
                return;
            }

            // An attacker with MagicGuard takes no recoil, and no events are posted.
            if (ctx.Attacker.Ability == AbilityId.MagicGuard)
            {
                return;
            }

            // An eighth of the attacker's max HP, minimum 1: 80 gives 10. The attacker's remaining
            // HP comes from ApplyDamage, not from this request.
            int recoil = Math.Max(1, ctx.Attacker.MaxHp / 8);
            int dealt = ctx.Attacker.ApplyDamage(recoil);

            // All three events depend on ApplyDamage reporting positive damage. The message joins
            // the attacker's name, two localized pieces and the holder's name.
            if (dealt > 0)
            {
                ctx.Events.Add(new AbilityActivateEvent { IsPlayer = ctx.Daldedor.SideIndex == 0, SlotIndex = ctx.Daldedor.SlotIndex, DaldedorName = ctx.Daldedor.DisplayName, AbilityName = L10N.Get("adj_name") });
                ctx.Events.Add(new DamageEvent { IsPlayer = ctx.Attacker.SideIndex == 0, SlotIndex = ctx.Attacker.SlotIndex, Damage = dealt, NewHp = ctx.Attacker.CurrentHp, MaxHp = ctx.Attacker.MaxHp });
                ctx.Events.Add(new MessageEvent { IsPlayer = ctx.Attacker.SideIndex == 0, SlotIndex = ctx.Attacker.SlotIndex, Message = ctx.Attacker.DisplayName + L10N.Get("acw_weak_steal") + ctx.Daldedor.DisplayName + L10N.Get("adj_hurt_msg") });
            }
        }
    }

    public class PassiveAbility4 : AbilityScript
    {
    }

    public class SandForce2 : AbilityScript
    {
        public override int OnBasePower(AbilityContext ctx, int power)
        {
            if (ctx.State.CurrentWeather != Weather.Sandstorm)
            {
                return power;
            }

            // Only Ground, Rock and Steel move types are boosted, and only while Sandstorm is the
            // current weather.
            if (ctx.MoveType != DaldedorType.Ground &&
                ctx.MoveType != DaldedorType.Rock &&
                ctx.MoveType != DaldedorType.Steel)
            {
                return power;
            }

            // The activation event is appended on every qualifying OnBasePower call, not once per
            // battle.
            ctx.Events.Add(new AbilityActivateEvent { IsPlayer = ctx.Daldedor.SideIndex == 0, SlotIndex = ctx.Daldedor.SlotIndex, DaldedorName = ctx.Daldedor.DisplayName, AbilityName = L10N.Get("adl_name") });

            // 1.3 times, multiplied before dividing: 80 becomes 104, and 75 becomes 97.
            return power * 13 / 10;
        }
    }

    public class SandRush2 : AbilityScript
    {
        public int OnModifySpe(AbilityContext ctx, int spe)
        {
            if (ctx.State.CurrentWeather == Weather.Sandstorm)
            {
                // Doubles Speed in Sandstorm with no rounding step: 55 becomes 110.
                return spe * 2;
            }

            return spe;
        }
    }

    public class SandStream : AbilityScript
    {
        public override void OnStart(AbilityContext ctx)
        {
            // Checked before the weather is overwritten, so an ongoing sandstorm still has its
            // turns reset, but no events are sent.
            bool suppressed = ctx.State.CurrentWeather == Weather.Sandstorm;

            ctx.State.CurrentWeather = Weather.Sandstorm;
            // Lasts 8 turns with SmoothRock held and 5 otherwise, replacing any remaining count.
            ctx.State.WeatherTurns = ctx.Daldedor.HeldItem == ItemId.SmoothRock ? 8 : 5;

            if (suppressed)
            {
                return;
            }

            ctx.Events.Add(new AbilityActivateEvent { IsPlayer = ctx.Daldedor.SideIndex == 0, SlotIndex = ctx.Daldedor.SlotIndex, DaldedorName = ctx.Daldedor.DisplayName, AbilityName = L10N.Get("adn_name") });
            ctx.Events.Add(new WeatherEvent { Weather = Weather.Sandstorm, Started = true });
        }
    }

    public class MarkerAbility : AbilityScript
    {
        public bool IsEnabled()
        {
            return true;
        }
    }

    public class SapSipper : AbilityScript
    {
        public bool IsEnabled()
        {
            return true;
        }

        /// <summary>
        /// Returns true only for Grass moves. The Attack raise is reported even when it does not
        /// apply, with Failed set once ApplyStatChange returns 0.
        /// </summary>
        public override bool OnTypeImmunity(AbilityContext ctx, DaldedorType moveType)
        {
            if (moveType != DaldedorType.Grass)
            {
                return false;
            }

            ctx.Events.Add(new AbilityActivateEvent { IsPlayer = ctx.Daldedor.SideIndex == 0, SlotIndex = ctx.Daldedor.SlotIndex, DaldedorName = ctx.Daldedor.DisplayName, AbilityName = L10N.Get("ado_name") });
            int stages = ctx.Daldedor.ApplyStatChange(StatType.Attack, 1);
            ctx.Events.Add(new StatChangeEvent { IsPlayer = ctx.Daldedor.SideIndex == 0, SlotIndex = ctx.Daldedor.SlotIndex, DaldedorName = ctx.Daldedor.DisplayName, Stat = L10N.Get("stat_attack"), Stages = stages, Failed = stages == 0 });

            return true;
        }
    }

    public class PassiveAbility5 : AbilityScript
    {
    }

    public class PassiveAbility6 : AbilityScript
    {
    }

    public class ArenaTrap : AbilityScript
    {
        /// <summary>
        /// Decides from the target alone: Ghost types and ShadowTag holders get false, and every
        /// other target gets true.
        /// </summary>
        public override bool OnTrapCheck(AbilityContext ctx, BattleDaldedor target)
        {
            if (target.HasType(DaldedorType.Ghost))
            {
                return false;
            }

            if (target.Ability == AbilityId.ShadowTag)
            {
                return false;
            }

            return true;
        }
    }

    public class ShedSkin : AbilityScript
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

            // Any non-None status can be shed, including poison and sleep alike.
            if (pkmn.Instance.Status == StatusCondition.None)
            {
                return;
            }

            // A 33% roll on each residual step while a status is present.
            if (!BattleUtils.RandomChance(33))
            {
                return;
            }

            // Clears the status first, then posts activation, a StatusEvent with None, and a
            // message, in that order.
            pkmn.Instance.Status = StatusCondition.None;

            ctx.Events.Add(new AbilityActivateEvent { IsPlayer = pkmn.SideIndex == 0, SlotIndex = pkmn.SlotIndex, DaldedorName = pkmn.DisplayName, AbilityName = L10N.Get("adt_name") });
            ctx.Events.Add(new StatusEvent { IsPlayer = pkmn.SideIndex == 0, SlotIndex = pkmn.SlotIndex, Status = StatusCondition.None, DaldedorName = pkmn.DisplayName });
            ctx.Events.Add(new MessageEvent { IsPlayer = pkmn.SideIndex == 0, SlotIndex = pkmn.SlotIndex, Message = pkmn.DisplayName + L10N.Get("adt_shed_msg") });
        }
    }
}
