/*
 * Ability scripts for move power with secondary effects, a Slow Start countdown, hail setting,
 * sun-based special attack and self-damage, reduced super-effective damage and sound immunity,
 * plus several marker and empty scripts. SlowStart2 keeps its countdown in the holder's
 * SlowStartTurns. OnStart sets it to 5, OnResidual decrements it, and OnSourceModifyAtk halves
 * attack while it stays above zero. SnowWarning writes CurrentWeather and WeatherTurns in
 * ctx.State the same way the sandstorm setter does.
 */
using System;
using System.Collections.Generic;
using TorvaNo.Battle;
using TorvaNo.Data;

namespace AbilityHandlers
{
    public class SheerForce2 : AbilityScript
    {
        public override int OnBasePower(AbilityContext ctx, int power)
        {
            // When a secondary effect is found, each call adds a volatile keyed by a raw localized
            // string to the holder and returns 1.3 times the power: 90 becomes 117.
            if (!HasSecondaryEffect(ctx)) return power;
            ctx.Daldedor.AddVolatile(L10N.GetRaw("acx_volatile"));
            return power * 13 / 10;
        }

        /// <summary>
        /// Stat changes on these moves do not count as a secondary effect; the set is consulted
        /// only after the ailment and flinch chances are both zero.
        /// </summary>
        private static readonly HashSet<MoveId> ExcludedStatDropMoves = new HashSet<MoveId>
        {
            MoveId.Superpower, MoveId.CloseCombat, MoveId.Overheat, MoveId.LeafStorm, MoveId.DracoMeteor, MoveId.VCreate, MoveId.HammerArm, MoveId.PsychoBoost,
        };

        private static bool HasSecondaryEffect(AbilityContext ctx)
        {
            // A move with no meta, or no move at all, is treated as having no secondary effect, so
            // power is left unchanged.
            if (ctx.Move?.Meta == null)
            {
                return false;
            }

            var m = ctx.Move.Meta;
            // Any ailment chance, sleep and freeze included, counts.
            if (m.AilmentChance > 0) return true;
            if (m.FlinchChance > 0) return true;
            // An empty or null StatChanges list does not qualify, and neither does a non-empty
            // list on an excluded move id.
            if (m.StatChanges != null && m.StatChanges.Count > 0)
            {
                MoveId id = (MoveId)ctx.Move.NumericId;
                if (!ExcludedStatDropMoves.Contains(id)) return true;
            }

            return false;
        }
    }

    public class MarkerAbility2 : AbilityScript
    {
        public bool IsEnabled()
        {
            return true;
        }
    }

    public class MarkerAbility3 : AbilityScript
    {
        public bool IsEnabled()
        {
            return true;
        }
    }

    public class MarkerAbility4 : AbilityScript
    {
        public bool IsEnabled()
        {
            return false;
        }
    }

    public class SlowStart2 : AbilityScript
    {
        public override void OnStart(AbilityContext ctx)
        {
            // Set to 5 on every start, so a fresh start restarts the countdown from the beginning.
            ctx.Daldedor.SlowStartTurns = 5;
            ctx.Events.Add(new AbilityActivateEvent { IsPlayer = ctx.Daldedor.SideIndex == 0, SlotIndex = ctx.Daldedor.SlotIndex, DaldedorName = ctx.Daldedor.DisplayName, AbilityName = L10N.Get("ady_name") });
            ctx.Events.Add(new MessageEvent { IsPlayer = ctx.Daldedor.SideIndex == 0, SlotIndex = ctx.Daldedor.SlotIndex, Message = ctx.Daldedor.DisplayName + L10N.Get("ady_start_msg") });
        }

        public override int OnSourceModifyAtk(AbilityContext ctx, int atk)
        {
            if (ctx.Daldedor.SlowStartTurns > 0)
            {
                // Integer halving floors: 101 becomes 50.
                return atk / 2;
            }

            return atk;
        }

        public override void OnResidual(AbilityContext ctx)
        {
            // Starting from 5, the fifth residual call brings it to 0 and sends the end message
            // once; later calls find 0 and do nothing.
            if (ctx.Daldedor.SlowStartTurns > 0)
            {
                ctx.Daldedor.SlowStartTurns--;
                if (ctx.Daldedor.SlowStartTurns == 0)
                {
                    ctx.Events.Add(new MessageEvent { IsPlayer = ctx.Daldedor.SideIndex == 0, SlotIndex = ctx.Daldedor.SlotIndex, Message = ctx.Daldedor.DisplayName + L10N.Get("ady_end_msg") });
                }
            }
        }
    }

    public class PassiveAbility7 : AbilityScript
    {
    }

    public class MarkerAbility5 : AbilityScript
    {
        public bool IsEnabled()
        {
            return true;
        }
    }

    public class SnowWarning : AbilityScript
    {
        public override void OnStart(AbilityContext ctx)
        {
            // As with SandStream, an existing hail still gets its turns reset, but no events are
            // sent.
            bool suppressed = ctx.State.CurrentWeather == Weather.Hail;

            ctx.State.CurrentWeather = Weather.Hail;
            // Lasts 8 turns with IcyRock held and 5 otherwise.
            ctx.State.WeatherTurns = ctx.Daldedor.HeldItem == ItemId.IcyRock ? 8 : 5;

            if (suppressed)
            {
                return;
            }

            ctx.Events.Add(new AbilityActivateEvent { IsPlayer = ctx.Daldedor.SideIndex == 0, SlotIndex = ctx.Daldedor.SlotIndex, DaldedorName = ctx.Daldedor.DisplayName, AbilityName = L10N.Get("aeb_name") });
            ctx.Events.Add(new WeatherEvent { Weather = Weather.Hail, Started = true });
        }
    }

    public class SolarPower : AbilityScript
    {
        public bool ResidualEnabled()
        {
            return true;
        }

        public override int OnSourceModifySpA(AbilityContext ctx, int spa)
        {
            // In sun, special attack is multiplied by 1.5 before dividing: 100 becomes 150, and
            // 101 becomes 151.
            if (ctx.State.CurrentWeather == Weather.Sun)
            {
                return spa * 3 / 2;
            }

            return spa;
        }

        public override void OnResidual(AbilityContext ctx)
        {
            var pkmn = ctx.Daldedor;
            if (pkmn.IsFainted)
            {
                return;
            }

            if (ctx.State.CurrentWeather != Weather.Sun)
            {
                return;
            }

            // An eighth of max HP, minimum 1, at each residual step in sun; the events follow only
            // when ApplyDamage reports damage dealt.
            int damage = Math.Max(1, pkmn.MaxHp / 8);
            int dealt = pkmn.ApplyDamage(damage);

            if (dealt > 0)
            {
                ctx.Events.Add(new MessageEvent { IsPlayer = pkmn.SideIndex == 0, SlotIndex = pkmn.SlotIndex, Message = pkmn.DisplayName + L10N.Get("aec_hurt_msg") });
                ctx.Events.Add(new DamageEvent { IsPlayer = pkmn.SideIndex == 0, SlotIndex = pkmn.SlotIndex, Damage = dealt, NewHp = pkmn.CurrentHp, MaxHp = pkmn.MaxHp });
            }
        }
    }

    public class SolidRock : AbilityScript
    {
        public bool IsEnabled()
        {
            return true;
        }

        public override int OnModifyDamage(AbilityContext ctx, int damage)
        {
            // Only effectiveness strictly above 1 is cut, to three quarters: 100 becomes 75, and 7
            // becomes 5.
            if (ctx.Effectiveness > 1f)
            {
                return damage * 3 / 4;
            }

            return damage;
        }
    }

    public class Soundproof2 : AbilityScript
    {
        public bool IsEnabled()
        {
            return true;
        }

        public override bool OnTryHit(AbilityContext ctx)
        {
            // A null move lets the hit proceed; returning false is the only path that blocks it.
            if (ctx.Move == null)
            {
                return true;
            }

            // A sound move is blocked, and the activation and no-effect events are posted before
            // returning false.
            if (BattleUtils.IsSoundMove(ctx.Move))
            {
                ctx.Events.Add(new AbilityActivateEvent { IsPlayer = ctx.Daldedor.SideIndex == 0, SlotIndex = ctx.Daldedor.SlotIndex, DaldedorName = ctx.Daldedor.DisplayName, AbilityName = L10N.Get("aee_name") });
                ctx.Events.Add(new NoEffectEvent { IsPlayer = ctx.Daldedor.SideIndex == 0, SlotIndex = ctx.Daldedor.SlotIndex, DaldedorName = ctx.Daldedor.DisplayName, Reason = L10N.Get("aee_immune_reason") });
                return false;
            }

            return true;
        }
    }
}
