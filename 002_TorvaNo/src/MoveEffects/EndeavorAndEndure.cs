/*
 * Two move scripts that decide their outcome in OnTryMove. EndeavorScript fails when the
 * attacker's HP is not below the defender's; otherwise it deals fixed damage equal to the gap.
 * ProtectScript rolls against the user's chain of successful uses, and on success adds a volatile
 * to the user and extends the chain.
 */
using System;
using TorvaNo.Battle;
using Localization;
using MoveScripts2;

namespace MoveEffects
{
   
    public class EndeavorScript : MoveScript
    {

        public override bool OnTryMove(MoveContext context)
        {
            var attacker = context.Attacker;
            var defender = context.Defender;

            if (defender == null)
                return true;

            
            if (attacker.CurrentHp >= defender.CurrentHp)
            {
                context.Events.Add(new MessageEvent
                {
                    IsPlayer = attacker.SideIndex == 0,
                    SlotIndex = attacker.SlotIndex,
                    Message = StringDecryptor.GetString284()
                });
                context.Failed = true;
                return false;
            }

            return true;
        }

        public override int FixedDamage(MoveContext context)
        {
            if (context.Defender == null) return 0;
            // Example: an attacker at 20 HP against a defender at 150 deals 130, leaving the
            // defender at 20. Math.Max keeps a negative gap at 0.
            return Math.Max(0, context.Defender.CurrentHp - context.Attacker.CurrentHp);
        }
    }

    
    public class ProtectScript : MoveScript
    {
        public override bool OnTryMove(MoveContext context)
        {
            var daldedor = context.Attacker;

            // The first use in a chain skips the roll. Each later use takes a value from
            // ProtectChances by chain length, clamped to the last entry, and passes only when the
            // roll is 0, so a larger entry means a rarer success.
            if (daldedor.ProtectSuccessCount > 0)
            {
                int moveIdx = Math.Min(daldedor.ProtectSuccessCount, ProtectMove.ProtectChances.Length - 1);
                int successChance = ProtectMove.ProtectChances[moveIdx];
                int roll = BattleUtils.RandomInt(0, successChance - 1);
                if (roll != 0)
                {
                    context.Events.Add(new MessageEvent
                    {
                        IsPlayer = daldedor.SideIndex == 0,
                        SlotIndex = daldedor.SlotIndex,
                        Message = StringDecryptor.GetString284()
                    });
                    // A failed roll resets the chain, so the next attempt succeeds without a roll.
                    daldedor.ProtectSuccessCount = 0;
                    return false;
                }
            }

            
            daldedor.AddVolatile(StringDecryptor.GetString349());
            daldedor.ProtectSuccessCount++;
            context.Events.Add(new MessageEvent
            {
                IsPlayer = daldedor.SideIndex == 0,
                SlotIndex = daldedor.SlotIndex,
                Message = daldedor.DisplayName + StringDecryptor.GetString350()
            });
            // Returns false after a success as well as a failure; the whole effect has already
            // been applied here.
            return false;
        }
    }
}
