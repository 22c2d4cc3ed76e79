/*
 * Turns the damage a move dealt into drain healing or recoil damage for the move's user. Both use
 * a fraction pair from the move's effect data, with the numerator at index 0 and the denominator
 * at index 1. ProcessDrain first asks the target's ability script whether drain should be
 * reversed. A negative reply from its OnDamage hook makes the user lose the amount instead of
 * gaining it. The Process methods change HP directly and return the events to display, while
 * CalculateRecoil only computes the number.
 */
using System;
using System.Collections.Generic;
using TorvaNo.Data;

namespace TorvaNo.Battle.Effects
{
    public static class DrainRecoilHandler
    {
        public static List<BattleEvent> ProcessDrain(
            BattleDaldedor user,
            BattleDaldedor target,
            int totalDamage,
            MoveEffectData effect)
        {
            var events = new List<BattleEvent>();
            // Integer division truncates, so 75 damage with a drain pair of {1, 2} heals 37.
            int healAmount = totalDamage * effect.Drain[0] / effect.Drain[1];
            // Floors the heal at 1, so 1 damage at {1, 2}, which truncates to 0, still heals 1 HP;
            // 0 damage also yields 1.
            healAmount = Math.Max(1, healAmount);

            var targetAbilityScript = AbilityScriptRegistry.Get(target.Ability);
            if (targetAbilityScript?.OnDamage != null)
            {
                var abilityCtx = new AbilityContext
                {
                    Daldedor = target,
                    EffectType = "drain"
                };
                // Probes the hook with a nominal value of 1 and uses only the sign of the reply; a
                // negative result reverses the drain.
                int damageMod = targetAbilityScript.OnDamage(1, abilityCtx, "drain");
                if (damageMod < 0)
                {
                    user.TakeDamage(healAmount);
                    events.Add(new AbilityActivateEvent
                    {
                        IsPlayer = target.IsPlayer,
                        DaldedorName = target.DisplayName,
                        AbilityName = target.Instance.AbilityName ?? "Liquid Ooze"
                    });
                    events.Add(new DamageEvent
                    {
                        IsPlayer = user.IsPlayer,
                        NewHp = user.Instance.CurrentHp,
                        MaxHp = user.Instance.MaxHp
                    });
                    events.Add(new MessageEvent(user.DisplayName + " sucked up the liquid ooze!"));
                    // The early return skips the heal below, so a reversed drain never also heals
                    // the user.
                    return events;
                }
            }

            user.Heal(healAmount);
            events.Add(new DrainEvent
            {
                IsPlayer = user.IsPlayer,
                DaldedorName = user.DisplayName,
                NewHp = user.Instance.CurrentHp,
                MaxHp = user.Instance.MaxHp
            });
            return events;
        }

        public static int CalculateRecoil(BattleDaldedor user, int totalDamage, MoveEffectData effect)
        {
            // Uses the same truncate-then-floor rule as drain, so 100 damage at {1, 3} gives 33;
            // the result is returned without being applied.
            int dmg = totalDamage * effect.Recoil[0] / effect.Recoil[1];
            return Math.Max(1, dmg);
        }

        public static List<BattleEvent> ProcessRecoil(
            BattleDaldedor user,
            int totalDamage,
            MoveEffectData effect)
        {
            var events = new List<BattleEvent>();
            // Repeats CalculateRecoil's arithmetic, so both must be changed together to stay
            // consistent.
            int recoilDmg = totalDamage * effect.Recoil[0] / effect.Recoil[1];
            recoilDmg = Math.Max(1, recoilDmg);
            user.TakeDamage(recoilDmg);
            events.Add(new RecoilEvent
            {
                IsPlayer = user.IsPlayer,
                DaldedorName = user.DisplayName,
                NewHp = user.Instance.CurrentHp,
                MaxHp = user.Instance.MaxHp
            });
            events.Add(new MessageEvent(user.DisplayName + " is damaged by recoil!"));
            return events;
        }
    }
}
