/*
 * Move effect scripts, each subclassing MoveScript and overriding only the hooks its move needs.
 * Each script reads the attacker, defender and battle state from the MoveContext it is given, and
 * reports results by appending events to context.Events. Most failure paths add a MessageEvent
 * with the text from StringDecryptor.GetString284. Some of them also set context.Failed and return
 * false so the move stops. Per-battler counters such as EmbargoTurns and EncoreTurns, and the
 * shared EchoedVoiceCounter, live on objects passed in; the scripts keep no state of their own
 * beyond EncoreScript's static list.
 */
using System;
using System.Collections.Generic;
using TorvaNo.Battle;
using TorvaNo.Data;
using Localization;

namespace MoveEffects
{
    /// <summary>
    /// Forces the defender out after a hit. If a wild opponent is hit, it flees instead. Otherwise
    /// a random member of the defender's team that has HP left and is not on the field is sent in
    /// through a ForceSwitchEvent for the defender's slot.
    /// </summary>
    public class ForceRandomSwitchScript : MoveScript
    {
        public override void OnAfterHit(MoveContext context)
        {
            var defender = context.Defender;
            if (defender == null || defender.IsFainted)
                return;

            
            // Suction Cups or the volatile named by GetString315 blocks the switch, and no message
            // is shown.
            if (defender.Ability == AbilityId.SuctionCups || defender.HasVolatile(StringDecryptor.GetString315()))
                return;

            
            // In a wild battle the opposing side 1 ends the battle by fleeing instead of
            // switching, while the player's side 0 still goes through the switch logic below.
            if (context.State.IsWild && defender.SideIndex == 1)
            {
                context.Events.Add(new FleeEvent { IsPlayer = false });
                return;
            }

            
            var side = context.State.Sides[defender.SideIndex];
            var candidates = new List<int>();
            for (int i = 0; i < side.Team.Count; i++)
            {
                // Excludes every member already on the field, the defender's own instance among
                // them, so a switch always brings in a benched member.
                if (side.Team[i].CurrentHp > 0 && !Array.Exists(side.ActiveSlots, slot => slot != null && slot.Instance == side.Team[i]))
                    candidates.Add(i);
            }

            // With no living benched member there is nothing to switch in, so the move ends
            // silently.
            if (candidates.Count == 0)
                return;

            int pick = BattleUtils.RandomInt(0, candidates.Count - 1);
            // PartyIndex is the position in side.Team, not in candidates, so the event names the
            // actual team member to bring in.
            int partyIdx = candidates[pick];

            context.Events.Add(new ForceSwitchEvent
            {
                IsPlayer = defender.SideIndex == 0,
                SlotIndex = defender.SlotIndex,
                DaldedorName = defender.DisplayName,
                PartyIndex = partyIdx
            });
        }
    }

    
    public class NoEffectScript : MoveScript
    {
    }
    
    /// <summary>
    /// Fails unless the defender's stored status is Sleep. On failure the attacker gets the shared
    /// failure message, context.Failed is set, and returning false stops the hit.
    /// </summary>
    public class DreamEaterScript : MoveScript
    {
        public override bool OnTryHit(MoveContext context)
        {
            if (context.Defender.Instance.Status != StatusCondition.Sleep)
            {
                context.Events.Add(new MessageEvent
                {
                    IsPlayer = context.Attacker.SideIndex == 0,
                    SlotIndex = context.Attacker.SlotIndex,
                    Message = StringDecryptor.GetString284()
                });
                context.Failed = true;
                return false;
            }
            return true;
        }
    }
    
    public class BasicDamageScript : MoveScript { }

    
    public class GuaranteedCritScript : MoveScript
    {
        public override int ModifyCritRatio(MoveContext context) =>
            1;
    }

    
    public class DoubleHitScript : MoveScript
    {
        public override int GetHitCount(MoveContext context) => 2;
    }

    
    public class PlainMoveScript : MoveScript { }

    
    public class SimpleMoveScript : MoveScript { }
    
    /// <summary>
    /// Lets the move reach a defender that is charging Dig, and doubles damage only when that
    /// defender is also invulnerable.
    /// </summary>
    public class DigHitScript : MoveScript
    {
        public override bool CanHitSemiInvulnerable(MoveContext context)
        {
            return context.Defender.ChargingMove == MoveId.Dig;
        }

        public override float DamageModifier(MoveContext context)
        {
            
            if (context.Defender != null && context.Defender.IsInvulnerable
                && context.Defender.ChargingMove == MoveId.Dig)
            {
                return 2f;
            }
            return 1f;
        }
        
    }
    public class EchoedVoiceScript : MoveScript
    {
        public override int BasePowerCallback(MoveContext context)
        {
            // Power grows by 40 per recorded use and caps at 200: a counter of 0 gives 40, 2 gives
            // 120, and 4 or more gives 200.
            int consecutiveUses = context.State.EchoedVoiceCounter;
            return Math.Min(200, 40 + 40 * consecutiveUses);
        }

        public override void OnAfterMove(MoveContext context)
        {
            
            // Only sets the flag for this turn; this script never changes EchoedVoiceCounter
            // itself.
            context.State.EchoedVoiceUsedThisTurn = true;
        }
    }
    public class InertMoveScript : MoveScript { }

   
    public class SpeedRatioPowerScript : MoveScript
    {
        public override int BasePowerCallback(MoveContext context)
        {
            
            // Both speeds are clamped to at least 1 so the division below cannot divide by zero.
            int attackerSpeed = Math.Max(1, context.Attacker.GetEffectiveSpeed(context.State));
            int defenderSpeed = Math.Max(1, context.Defender.GetEffectiveSpeed(context.State));

            // Integer division truncates, so speeds of 250 against 100 give a ratio of 2 and power
            // 80. Any attacker slower than the defender gets a ratio of 0 and power 40.
            int ratio = attackerSpeed / defenderSpeed;
            if (ratio >= 4) return 150;
            if (ratio >= 3) return 120;
            if (ratio >= 2) return 80;
            if (ratio >= 1) return 60;
            return 40;
        }
    }

    
    public class NullMoveScript : MoveScript { }

    
    public class EmbargoScript : MoveScript
    {
        public override void OnHit(MoveContext context)
        {
            var target = context.Defender;

            // An embargo that is already running makes the move end with the failure message, and
            // the existing turn count is kept.
            if (target.EmbargoTurns > 0)
            {
                context.Events.Add(new MessageEvent
                {
                    IsPlayer = context.Attacker.SideIndex == 0,
                    SlotIndex = context.Attacker.SlotIndex,
                    Message = StringDecryptor.GetString284()
                });
                return;
            }

            // The embargo lasts five turns and is stored directly on the target battler.
            target.EmbargoTurns = 5;

            context.Events.Add(new MessageEvent
            {
                IsPlayer = target.SideIndex == 0,
                SlotIndex = target.SlotIndex,
                Message = target.DisplayName + StringDecryptor.GetString347()
            });
        }
    }
    
    public class UnusedMoveScript : MoveScript { }
    
    public class EncoreScript : MoveScript
    {
        /// <summary>
        /// Moves that Encore refuses to lock in, checked by a linear scan in IsUnencoreable.
        /// </summary>
        private static readonly MoveId[] UnencoreableMoves =
        {
            // Struggle
            MoveId.Struggle,
            MoveId.Encore,
            // 模拟系列
            MoveId.Mimic,
            MoveId.Sketch,
            MoveId.Transform,
            // 反制/借招/模仿
            MoveId.MirrorMove,
            MoveId.Metronome,
            MoveId.Assist,
            MoveId.Copycat,
            MoveId.MeFirst,
            MoveId.NaturePower,
            // 睡话
            MoveId.SleepTalk,
        };

        public override void OnHit(MoveContext context)
        {
            var target = context.Defender;

            // 最后使用的招式为空、处于余音状态、或不能被魅惑的招式 → 魅惑失败
            if (target.LastMoveIndex < 0 || target.EncoreTurns > 0 || IsUnencoreable(target.LastMoveUsed))
            {
                context.Events.Add(new MessageEvent
                {
                    IsPlayer = context.Attacker.SideIndex == 0,
                    Message = StringDecryptor.GetString284()
                });
                return;
            }

            // PP为0 → 魅惑失败
            var slots = target.Instance.Moves;
            // The bounds check keeps an index past the end of Moves from throwing. Such an index
            // skips the PP test and goes on to set the encore.
            if (target.LastMoveIndex >= 0 && target.LastMoveIndex < slots.Length
                && slots[target.LastMoveIndex].CurrentPp <= 0)
            {
                context.Events.Add(new MessageEvent
                {
                    IsPlayer = context.Attacker.SideIndex == 0,
                    Message = StringDecryptor.GetString284()
                });
                return;
            }

            // A target that has already moved this turn gets one extra turn, 4 instead of 3.
            int turns = target.MovedThisTurn ? 4 : 3;
            target.EncoreTurns = turns;
            // Records both the move slot and the move's name, taken as text from LastMoveUsed.
            target.EncoreMoveIndex = target.LastMoveIndex;
            target.EncoreMove = target.LastMoveUsed.ToString();

            context.Events.Add(new MessageEvent
            {
                IsPlayer = target.SideIndex == 0,
                Message = target.DisplayName + StringDecryptor.GetString348()
            });
        }

        private static bool IsUnencoreable(MoveId move)
        {
            foreach (var m in UnencoreableMoves)
                if (m == move) return true;
            return false;
        }
    }
}
