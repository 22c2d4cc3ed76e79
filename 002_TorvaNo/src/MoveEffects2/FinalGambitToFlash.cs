/*
 * Move scripts that give individual moves their effects by overriding MoveScript hooks:
 * FixedDamage, OnHit, OnAfterHit and OnModifyMove. Several classes here override nothing, so they
 * keep the base behaviour. Every script reads the attacker, defender and battle state from the
 * MoveContext it receives. Each reports what happened by adding DamageEvent, StatusEvent or
 * MessageEvent entries to context.Events rather than returning them. Stat stage changes go through
 * StatStageMove.ApplyStatStageChange.
 */
using System;
using TorvaNo.Battle;
using TorvaNo.Data;
using Localization;
using MoveEffects4;

namespace MoveEffects2
{
    /// <summary>
    /// Damage to the target is fixed at the user's HP, and the same amount is then taken from the
    /// user itself.
    /// </summary>
    public class SelfKoDamageScript : MoveScript
    {
        public override int FixedDamage(MoveContext context)
        {
            // Damage equals the user's current HP, and OnHit then drops the user to 0.
            return context.Attacker.CurrentHp;
        }

        public override void OnHit(MoveContext context)
        {
            // HP is read again here, and a user already at 0 gets no self-damage and no event.
            int dmg = context.Attacker.CurrentHp;
            if (dmg <= 0) return;

            context.Attacker.ApplyDamage(dmg);
            // NewHp is set to 0 directly, since the user's whole current HP was just applied.
            context.Events.Add(new DamageEvent
            {
                IsPlayer = context.Attacker.SideIndex == 0,
                SlotIndex = context.Attacker.SlotIndex,
                Damage = dmg,
                NewHp = 0,
                MaxHp = context.Attacker.MaxHp
            });
        }
    }

    
    /// <summary>
    /// This class and the other bare scripts override nothing, so every hook keeps the MoveScript
    /// base behaviour.
    /// </summary>
    public class BareMoveScriptA : MoveScript
    {
    }

    
    public class BareMoveScriptB : MoveScript
    {
    }

    
    public class BareMoveScriptC : MoveScript
    {
    }

    
    public class BareMoveScriptD : MoveScript
    {
    }

    
    /// <summary>
    /// After a hit, damages the target's partners on its own side, skipping the target itself and
    /// any empty or fainted slot.
    /// </summary>
    public class SeedDamageScript : MoveScript
    {

        public override void OnAfterHit(MoveContext context)
        {
            if (context.Defender == null || context.Defender.IsFainted)
                return;

            var sideIndex = context.Defender.SideIndex;
            foreach (var ally in context.State.Sides[sideIndex].ActiveSlots)
            {
                if (ally == null || ally == context.Defender || ally.IsFainted)
                    continue;

                // Each other active ally of the target loses 1/16 of its max HP, at least 1, e.g.
                // 20 for 320 max HP.
                var recoil = Math.Max(1, ally.MaxHp / 16);
                // The event reports the amount ApplyDamage returns, and NewHp is read after the
                // damage lands.
                var dealt = ally.ApplyDamage(recoil);
                context.Events.Add(new DamageEvent
                {
                    IsPlayer = ally.SideIndex == 0,
                    SlotIndex = ally.SlotIndex,
                    Damage = dealt,
                    NewHp = ally.CurrentHp,
                    MaxHp = ally.MaxHp
                });
                context.Events.Add(new MessageEvent
                {
                    IsPlayer = ally.SideIndex == 0,
                    Message = StringDecryptor.GetString356() + ally.DisplayName
                              + StringDecryptor.GetString290()
                });
            }
        }
    }

    
    public class SpeedRaiseScript : MoveScript
    {
        public bool HasSecondaryEffect => true;

        public override void OnAfterHit(MoveContext context)
        {
            // A fainted user gets no raise; otherwise Speed goes up one stage after every hit.
            if (context.Attacker.IsFainted) return;
            StatStageMove.ApplyStatStageChange(context, context.Attacker, StatType.Speed, 1);
        }
    }

    
    public class BareMoveScriptE : MoveScript { }

    
    public class ThawSelfScript : MoveScript
    {
        /// <summary>
        /// Thaws a frozen user before the move runs.
        /// </summary>
        public override void OnModifyMove(MoveContext context)
        {
            // Only Freeze is cured; any other status is left as it is, and no event is sent.
            if (context.Attacker.Instance.Status == StatusCondition.Freeze)
            {
                context.Attacker.Instance.Status = StatusCondition.None;
                // The StatusEvent names Freeze with Cured set, so it reports the cure rather than
                // a new status.
                context.Events.Add(new StatusEvent
                {
                    IsPlayer = context.Attacker.SideIndex == 0,
                    SlotIndex = context.Attacker.SlotIndex,
                    Status = StatusCondition.Freeze,
                    Cured = true,
                    DaldedorName = context.Attacker.DisplayName
                });
                context.Events.Add(new MessageEvent()
                {
                    IsPlayer = context.Attacker.SideIndex == 0,
                    Message = context.Attacker.DisplayName + StringDecryptor.GetString357()
                });
            }
        }
    }

    
    /// <summary>
    /// Same thaw-before-move behaviour as ThawSelfScript.
    /// </summary>
    public class ThawSelfAltScript : MoveScript
    {
        public override void OnModifyMove(MoveContext context)
        {
            if (context.Attacker.Instance.Status == StatusCondition.Freeze)
            {
                context.Attacker.Instance.Status = StatusCondition.None;
                context.Events.Add(new StatusEvent
                {
                    IsPlayer = context.Attacker.SideIndex == 0,
                    SlotIndex = context.Attacker.SlotIndex,
                    Status = StatusCondition.Freeze,
                    Cured = true,
                    DaldedorName = context.Attacker.DisplayName
                });
                context.Events.Add(new MessageEvent()
                {
                    IsPlayer = context.Attacker.SideIndex == 0,
                    Message = context.Attacker.DisplayName + StringDecryptor.GetString357()
                });
            }
        }
    }

    
    public class BareMoveScriptF : MoveScript { }

    
    public class AccuracyDropScript : MoveScript
    {
        public override void OnHit(MoveContext context)
        {
            // Lowers the target's Accuracy by one stage through the shared stat-stage helper.
            StatStageMove.ApplyStatStageChange(context, context.Defender, StatType.Accuracy, -1);
        }
    }
}
