using System;
using TorvaNo.Battle;
using TorvaNo.Data;
using Localization;

namespace MoveEffects2
{
    /// <summary>Fails if the user was already hit this turn.</summary>
    public class HitThisTurnFailMove : MoveScript
    {
        public override bool OnTryMove(MoveContext ctx)
        {
            // Only the user's own hit flag is checked, so damage from any source earlier this turn
            // makes the move fail.
            if (ctx.Attacker.WasHitThisTurn)
            {
                ctx.Events.Add(new MessageEvent
                {
                    IsPlayer = ctx.Attacker.SideIndex == 0,
                    SlotIndex = ctx.Attacker.SlotIndex,
                    Message = ctx.Attacker.DisplayName + StringDecryptor.GetString362()
                });
                return false;
            }
            return true;
        }
    }

    /// <summary>Fails in single battles; otherwise puts a volatile on the user.</summary>
    public class SingleBattleFlagMove : MoveScript
    {
        public override bool OnTryMove(MoveContext ctx)
        {
            // One active Daldedor per side or fewer counts as a single battle; returning false
            // stops the move before OnHit.
            if (ctx.State.Format.ActivePerSide <= 1)
            {
                ctx.Events.Add(new MessageEvent
                {
                    IsPlayer = ctx.Attacker.SideIndex == 0,
                    SlotIndex = ctx.Attacker.SlotIndex,
                    Message = "But it failed!"
                });
                return false;
            }
            return true;
        }

        public override void OnHit(MoveContext ctx)
        {
            BattleDaldedor attacker = ctx.Attacker;
            attacker.AddVolatile(StringDecryptor.GetString363());
            ctx.Events.Add(new MessageEvent
            {
                IsPlayer = attacker.SideIndex == 0,
                SlotIndex = attacker.SlotIndex,
                Message = attacker.DisplayName + StringDecryptor.GetString364()
            });
        }
    }

    public class EmptyMove : MoveScript
    {
    }

    /// <summary>Identifies the target and resets its raised evasion.</summary>
    public class ForesightMove : MoveScript
    {
        public override void OnHit(MoveContext ctx)
        {
            BattleDaldedor defender = ctx.Defender;
            defender.Foresight = true;
            if (defender.EvasionStage > 0)
                defender.EvasionStage = 0;
            ctx.Events.Add(new MessageEvent
            {
                IsPlayer = ctx.Attacker.SideIndex == 0,
                SlotIndex = ctx.Attacker.SlotIndex,
                Message = ctx.Attacker.DisplayName + StringDecryptor.GetString365() + defender.DisplayName + StringDecryptor.GetString290()
            });
        }
    }

    public class InertMove : MoveScript
    {
    }

    /// <summary>Charges over two turns with a message.</summary>
    public class ChargeWithMessageMove : MoveScript
    {
        public override MoveCondition GetChargeCondition(MoveContext ctx)
        {
            return new MoveCondition
            {
                IsInvulnerable = false,
                ChargeMessage = $"{ctx.Attacker.DisplayName} absorbed cold energy!"
            };
        }
    }

    /// <summary>Always results in a critical hit.</summary>
    public class MaxCritRatioMove : MoveScript
    {
        public override int ModifyCritRatio(MoveContext ctx)
        {
            // A ratio this high is meant to reach the top crit tier whatever stage modifiers are
            // added to it.
            return 99; // Guaranteed crit
        }
    }

    /// <summary>Max power at zero happiness, min 1 power at max happiness.</summary>
    public class HappinessPowerMove : MoveScript
    {
        public override int BasePowerCallback(MoveContext ctx)
        {
            int happiness = ctx.Attacker.Instance.Happiness;
            // Integer math: happiness 0 gives 255*10/25 = 102, happiness 250 gives 5*10/25 = 2,
            // and 255 gives 0, which the floor lifts to 1.
            return Math.Max(1, (255 - happiness) * 10 / 25);
        }
    }
}

namespace ExtraMoveScripts
{
    public class ReservedMove : MoveScripts2.RandomHitCountMove
    {
    }
}
