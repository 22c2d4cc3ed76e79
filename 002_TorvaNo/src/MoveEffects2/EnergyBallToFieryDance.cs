/*
 * Move effect scripts that override MoveScript hooks to change power, damage or accuracy, or to
 * apply side effects through the MoveContext. Stat changes go through
 * StatStageMove.ApplyStatStageChange. Volatiles are added and removed under names from
 * StringDecryptor. Failures report the GetString284 message.
 */
using System;
using TorvaNo.Battle;
using TorvaNo.Data;
using Localization;
using MoveEffects4;

namespace MoveEffects2
{
    public class IdleMoveScript : MoveScript
    {
    }

    public class RolePlayScript : MoveScript
    {
        public override void OnHit(MoveContext context)
        {
            var attacker = context.Attacker;
            var defender = context.Defender;

            AbilityId attackerAbility = attacker.Ability;
            // The move fails when the user's ability is one of the five listed, or when the target
            // has Truant or Multitype. Each of these failures sets context.Failed and posts the
            // shared message.
            switch (attackerAbility)
            {
                case AbilityId.Multitype:
                case AbilityId.ZenMode:
                case AbilityId.FlowerGift:
                case AbilityId.Illusion:
                case AbilityId.Imposter:
                    context.Events.Add(new MessageEvent
                    {
                        IsPlayer = attacker.SideIndex == 0,
                        SlotIndex = attacker.SlotIndex,
                        Message = StringDecryptor.GetString284()
                    });
                    context.Failed = true;
                    return;
            }

            
            if (defender.Ability == AbilityId.Truant)
            {
                context.Events.Add(new MessageEvent
                {
                    IsPlayer = attacker.SideIndex == 0,
                    SlotIndex = attacker.SlotIndex,
                    Message = StringDecryptor.GetString284()
                });
                context.Failed = true;
                return;
            }

            if (defender.Ability == AbilityId.Multitype)
            {
                context.Events.Add(new MessageEvent
                {
                    IsPlayer = attacker.SideIndex == 0,
                    SlotIndex = attacker.SlotIndex,
                    Message = StringDecryptor.GetString284()
                });
                context.Failed = true;
                return;
            }

            
            defender.OverrideAbility = attackerAbility;

            context.Events.Add(new MessageEvent
            {
                IsPlayer = defender.SideIndex == 0,
                SlotIndex = defender.SlotIndex,
                Message = $"{defender.DisplayName}{StringDecryptor.GetString351()}"
                          + $"{attackerAbility}{StringDecryptor.GetString290()}",
            });
        }
    }
    public class HpScaledPowerScript : MoveScript
    {
        public override int BasePowerCallback(MoveContext context)
        {
            var me = context.Attacker;
            // Power scales with the user's HP fraction, multiplying before dividing to keep
            // integer precision. For example, power 150 at 50/200 HP gives 37, and Math.Max keeps
            // the result at least 1.
            return Math.Max(1, context.Move.Power * me.CurrentHp / me.MaxHp);
        }
    }
    
    public class SelfDestructScript : MoveScript
    {
        /// <summary>
        /// The user takes damage equal to its current HP and a FaintEvent is queued for it; a user
        /// that has already fainted is left alone.
        /// </summary>
        public override void OnModifyMove(MoveContext context)
        {
            var daldedor = context.Attacker;
            if (daldedor.IsFainted) return;

            daldedor.ApplyDamage(daldedor.CurrentHp);
            context.Events.Add(new FaintEvent
            {
                IsPlayer = daldedor.SideIndex == 0,
                SlotIndex = daldedor.SlotIndex,
                DaldedorName = daldedor.DisplayName
            });
        }
    }
    
    public class ReservedMoveScript : MoveScript
    {
    }
    
    public class SpareMoveScript : MoveScript
    {
    }
    
    public class FacadeScript : MoveScript
    {
        public override int BasePowerCallback(MoveContext context)
        {
            var attacker = context.Attacker;
            switch (attacker.Instance.Status)
            {
                case StatusCondition.Burn:
                case StatusCondition.Paralysis:
                case StatusCondition.Poison:
                case StatusCondition.BadPoison:
                    // While a Burn, Paralysis, Poison or BadPoison status doubles the power, the
                    // volatile named by GetString352 is set on the user. OnAfterMove removes it
                    // again whatever the status.
                    attacker.AddVolatile(StringDecryptor.GetString352());
                    return context.Move.Power * 2;
            }

            return 0;
        }

        public override void OnAfterMove(MoveContext context)
        {
            context.Attacker.RemoveVolatile(StringDecryptor.GetString352());
        }
    }

    public class FocusPunchScript : MoveScript
    {
        public override bool OnTryMove(MoveContext context)
        {
            if (context.Attacker.TurnCount > 0)
            {
                context.Events.Add(new MessageEvent
                {
                    IsPlayer = context.Attacker.SideIndex == 0,
                    SlotIndex = context.Attacker.SlotIndex,
                    Message = StringDecryptor.GetString284()
                });
                return false;
            }

            return true;
        }

        public override void OnHit(MoveContext context)
        {
            var defender = context.Defender;
            if (defender.IsFainted) return;

            // A defender that survives the hit gets the volatile from GetString353 and a message
            // naming it.
            defender.AddVolatile(StringDecryptor.GetString353());
            context.Events.Add(new MessageEvent
            {
                IsPlayer = defender.SideIndex == 0,
                SlotIndex = defender.SlotIndex,
                Message = defender.DisplayName + StringDecryptor.GetString354()
            });
        }
    }
    public class SpDefenseDropScript : MoveScript
    {
        public override void OnHit(MoveContext context)
        {
            // Lowers the defender's Special Defense by two stages on every hit, with no chance
            // roll.
            StatStageMove.ApplyStatStageChange(context, context.Defender, StatType.SpDefense, -2);
        }
    }
    public class FalseSwipeScript : MoveScript
    {
        public override float DamageModifier(MoveContext context)
        {
            // Only a hit that would knock the defender out is scaled, to a multiplier that leaves
            // it at 1 HP. For example, 50 damage against 30 HP gives 29/50, so 29 damage.
            if (context.Damage >= context.Defender.CurrentHp)
            {
                int recoil = Math.Max(0, context.Defender.CurrentHp - 1);
                if (recoil == 0) return 0.001f;  // force recoil=0, no damage
                return (float)recoil / context.Damage;
            }
            return 1f;
        }
    }
    public class AttackDropScript : MoveScript
    {
        public override void OnHit(MoveContext context)
        {
            StatStageMove.ApplyStatStageChange(context, context.Defender, StatType.Attack, -2);
        }
    }
    public class ZeroAccuracyScript : MoveScript
    {
        /// <summary>
        /// Always reports accuracy 0, whatever the context holds.
        /// </summary>
        public override int ModifyAccuracy(MoveContext context) =>
            0;
    }
    /// Feint — Removes protection and breaks through Protect-style moves.
    public class FeintScript : MoveScript
    {
        public override bool BypassesProtect => true;

        public override bool OnTryHit(MoveContext context)
        {
            bool wasProtected = false;
            // Clears the target's own Protect flag as well as Wide Guard and Quick Guard on its
            // side; any one of them being active counts as a break.
            if (context.Defender.IsProtected)
            {
                context.Defender.IsProtected = false;
                wasProtected = true;
            }

            var defenderSide = context.State.Sides[context.Defender.SideIndex];
            if (defenderSide.WideGuardActive)
            {
                defenderSide.WideGuardActive = false;
                wasProtected = true;
            }

            if (defenderSide.QuickGuardActive)
            {
                defenderSide.QuickGuardActive = false;
                wasProtected = true;
            }

            if (wasProtected)
            {
                // Resetting ProtectSuccessCount means the defender's next Protect skips the chance
                // roll.
                context.Defender.ProtectSuccessCount = 0;
                context.Events.Add(new MessageEvent
                {
                    IsPlayer = context.Defender.SideIndex == 0,
                    SlotIndex = context.Defender.SlotIndex,
                    Message = context.Defender.DisplayName + StringDecryptor.GetString355()
                });
            }

            // Always lets the hit go on, whether or not anything was removed.
            return true;
        }
    }
    public class SpAttackBoostChanceScript : MoveScript
    {
        public bool HasSecondaryEffect => true;

        public override void OnAfterHit(MoveContext context)
        {
            if (context.Attacker.IsFainted)
                return;

            // After each hit, RandomChance(50) decides whether the user's Special Attack rises one
            // stage; a fainted user is skipped.
            if (BattleUtils.RandomChance(50))
                StatStageMove.ApplyStatStageChange(context, context.Attacker, StatType.SpAttack, 1);
        }
    }
}
