/*
 * Move behaviour scripts, each a MoveScript subclass that overrides hooks such as OnHit,
 * OnAfterMove, OnModifyMove, OnTryHit or BasePowerCallback. Each hook reads a MoveContext holding
 * the attacker, the defender, the battle state and the move. The scripts change battler or side
 * state and append MessageEvent, StatusEvent or HealEvent records to context.Events for display,
 * and several failure paths also set context.Failed. LockInMove keeps state on the attacker across
 * turns: IsLockedIntoMove, LockedMove, LockMoveTurns and a MultiTurn volatile counter. OnAfterMove
 * and OnMoveFail write that state and BasePowerCallback reads it. Stat changes all go through the
 * shared StatStageMove.ApplyStatStageChange helper, and the classes with empty bodies keep
 * MoveScript's behaviour unchanged.
 */
using System;
using System.Collections.Generic;
using TorvaNo.Battle;
using TorvaNo.Data;
using Localization;

namespace MoveEffects4
{
    // ==================== ABILITY MANIPULATIONS ====================

    /// <summary>
    /// Copies the target's ability onto the user. Fails against certain abilities.
    /// </summary>
    public class AbilityCopyMove : MoveScript
    {
        /// <summary>
        /// Checks the defender's ability against a fixed list of six before copying anything. A
        /// match emits the fail message, sets Failed and leaves the attacker's ability as it was.
        /// Otherwise the defender's current Ability becomes the attacker's override.
        /// </summary>
        public override void OnHit(MoveContext context)
        {
            var attacker = context.Attacker;
            var defender = context.Defender;

            if (defender.Ability == AbilityId.WonderGuard || defender.Ability == AbilityId.Multitype
                || defender.Ability == AbilityId.Illusion || defender.Ability == AbilityId.Imposter
                || defender.Ability == AbilityId.ZenMode || defender.Ability == AbilityId.FlowerGift)
            {
                context.Events.Add(new MessageEvent
                {
                    IsPlayer = attacker.SideIndex == 0,
                    SlotIndex = attacker.SlotIndex,
                    Message = "But it failed!"
                });
                context.Failed = true;
                return;
            }

            // The copy goes into OverrideAbility, so this code does not write any other ability
            // field of the attacker.
            attacker.OverrideAbility = defender.Ability;
            context.Events.Add(new MessageEvent
            {
                IsPlayer = attacker.SideIndex == 0,
                SlotIndex = attacker.SlotIndex,
                Message = attacker.DisplayName + StringDecryptor.GetString438() + defender.DisplayName + StringDecryptor.GetString464()
            });
        }
    }

    /// <summary>
    /// Overrides no hook, so every hook runs MoveScript's own implementation.
    /// </summary>
    public class InertMove : MoveScript { }

    // ==================== ROLLOUT ====================

    /// <summary>
    /// Power doubles each turn it remains in effect (5 turns max).
    /// Once it fails, the effect resets. The state is tracked via volatiles.
    /// </summary>
    public class LockInMove : MoveScript
    {
        /// <summary>
        /// Returns true on every path, so this hook never stops the move, whether or not the user
        /// is locked into a different move.
        /// </summary>
        public override bool OnTryMove(MoveContext context)
        {
            var attacker = context.Attacker;

            // Check for lock-in
            if (attacker.IsLockedIntoMove)
            {
                var lockedMove = attacker.LockedMove;
                var currentMove = context.Move.MoveEnum;

                if (lockedMove != currentMove)
                {
                    return true;
                }
            }

            return true;
        }

        /// <summary>
        /// The counter is read only while the user is locked into this same move, and otherwise it
        /// stays 0 and the move keeps its base power. For example, with Power 30 and a counter of 2
        /// the result is 30 * (1 &lt;&lt; 2) = 120. A counter of 4 gives 30 * 16 = 480, and Defense
        /// Curl doubles that to 960.
        /// </summary>
        public override int BasePowerCallback(MoveContext context)
        {
            var attacker = context.Attacker;
            int basePower = context.Move.Power;
            int consecutiveHits = 0;

            if (attacker.IsLockedIntoMove && attacker.LockedMove == context.Move.MoveEnum)
            {
                // The counter is the MultiTurn volatile that OnAfterMove advances. It is 0 on the
                // first turn of a lock because OnAfterMove has not run for it yet.
                consecutiveHits = attacker.GetVolatileData<int>(nameof(VolatileId.MultiTurn));
            }

            // Power doubles each turn, capped at 5 turns = 2^4 multiplier
            int multiPower = basePower * (1 << Math.Min(consecutiveHits, 4));

            // Twice as powerful when the user has used Defense Curl
            if (attacker.DefenseCurled)
                multiPower *= 2;

            return multiPower;
        }

        /// <summary>
        /// The first call opens the lock with 5 turns and a counter of 0, and then every call adds
        /// 1 to the counter and removes 1 turn. Traced over five uses, the counter read by
        /// BasePowerCallback is 0, 1, 2, 3 and 4, giving multipliers 1, 2, 4, 8 and 16. The fifth
        /// call brings the turns to 0 and clears the lock.
        /// </summary>
        public override void OnAfterMove(MoveContext context)
        {
            var attacker = context.Attacker;

            // Handle lock-in state
            if (!attacker.IsLockedIntoMove)
            {
                attacker.IsLockedIntoMove = true;
                attacker.LockedMove = context.Move.MoveEnum;
                attacker.LockMoveTurns = 5; // Max 5 turns
                // Resets the counter when a new lock opens, so a value left from an earlier lock
                // cannot raise the first turn's power.
                attacker.SetVolatileData(nameof(VolatileId.MultiTurn), 0);
            }

            // Increment consecutive uses
            int current = attacker.GetVolatileData<int>(nameof(VolatileId.MultiTurn));
            attacker.SetVolatileData(nameof(VolatileId.MultiTurn), current + 1);

            // The turn count drops after the counter rises, so the lock ends on the same call that
            // records the fifth use.
            attacker.LockMoveTurns--;

            // After 5 consecutive turns, end lock
            if (attacker.LockMoveTurns <= 0)
            {
                attacker.IsLockedIntoMove = false;
                attacker.LockedMove = MoveId.None;
                attacker.LockMoveTurns = 0;
                attacker.RemoveVolatile(nameof(VolatileId.MultiTurn));
            }
        }

        /// <summary>
        /// Clears the same four pieces of lock state as the normal end of a lock. The next use
        /// therefore starts again at counter 0 with base power.
        /// </summary>
        public override void OnMoveFail(MoveContext context)
        {
            // If the move fails or misses, end lock-in immediately
            var attacker = context.Attacker;
            attacker.IsLockedIntoMove = false;
            attacker.LockedMove = MoveId.None;
            attacker.LockMoveTurns = 0;
            attacker.RemoveVolatile(nameof(VolatileId.MultiTurn));
        }
    }

    // ==================== ROOST ====================

    /// <summary>
    /// Roost - User restores half its HP and loses the Flying type.
    /// If the user is a pure Flying type, it becomes Normal type instead.
    /// </summary>
    public class RoostMove : MoveScript
    {
        /// <summary>
        /// A full-HP user fails before any healing or type change happens.
        /// </summary>
        public override void OnHit(MoveContext context)
        {
            var attacker = context.Attacker;

            if (attacker.CurrentHp >= attacker.MaxHp)
            {
                context.Events.Add(new MessageEvent
                {
                    IsPlayer = attacker.SideIndex == 0,
                    SlotIndex = attacker.SlotIndex,
                    Message = $"{attacker.DisplayName}'s HP is already full!"
                });
                context.Failed = true;
                return;
            }

            // Restore half of max HP
            int healAmount = Math.Max(1, attacker.MaxHp / 2);
            // healAmount is at least 1, so MaxHp 155 heals 77 by integer division and MaxHp 1
            // heals 1. The HealEvent reports Heal's return value rather than healAmount.
            int healed = attacker.Heal(healAmount);

            context.Events.Add(new HealEvent
            {
                IsPlayer = attacker.SideIndex == 0,
                SlotIndex = attacker.SlotIndex,
                Amount = healed,
                NewHp = attacker.CurrentHp,
                MaxHp = attacker.MaxHp
            });
            context.Events.Add(new MessageEvent
            {
                IsPlayer = attacker.SideIndex == 0,
                SlotIndex = attacker.SlotIndex,
                Message = attacker.DisplayName + StringDecryptor.GetString383()
            });

            // Lose Flying type
            var currentTypes = attacker.Types;
            // Builds the new type list from Types with Flying removed. For example, [Normal,
            // Flying] becomes [Normal], and a pure [Flying] list, left empty, becomes [Normal].
            if (attacker.HasType(DaldedorType.Flying))
            {
                var newTypes = new List<DaldedorType>();
                foreach (var t in currentTypes)
                {
                    if (t != DaldedorType.Flying)
                        newTypes.Add(t);
                }

                // If pure Flying, become Normal instead
                if (newTypes.Count == 0)
                    newTypes.Add(DaldedorType.Normal);

                attacker.OverrideTypes = newTypes.ToArray();
                // A volatile is added to the user together with the type override.
                attacker.AddVolatile(StringDecryptor.GetString466());
            }
        }
    }

    // ==================== REVENGE ====================

    /// <summary>
    /// Has 120 power if an active ally used this move before; marks the user afterwards.
    /// </summary>
    public class RevengeMove : MoveScript
    {
        /// <summary>
        /// Scans the active slots of the attacker's own side, skipping empty slots and the attacker
        /// itself. The first ally found carrying the marker volatile makes the power 120, and
        /// otherwise the callback returns 0.
        /// </summary>
        public override int BasePowerCallback(MoveContext context)
        {
            foreach (var ally in context.State.Sides[context.Attacker.SideIndex].ActiveSlots)
            {
                if (ally != null && !ReferenceEquals(ally, context.Attacker) && ally.HasVolatile(StringDecryptor.GetString467()))
                {
                    return 120;
                }
            }

            return 0;
        }

        /// <summary>
        /// Marks the user after every use, so the next ally on the same side to use this move sees
        /// the marker in BasePowerCallback.
        /// </summary>
        public override void OnAfterMove(MoveContext context)
        {
            context.Attacker.AddVolatile(StringDecryptor.GetString467());
        }
    }

    // ==================== THAWING ====================

    /// <summary>
    /// Thaws the user out if it is frozen.
    /// </summary>
    public class ThawOnUseMove : MoveScript
    {
        /// <summary>
        /// Runs at the modify stage, so a frozen user is thawed before the move proceeds. Only
        /// Freeze is cleared, and any other status is left as it is.
        /// </summary>
        public override void OnModifyMove(MoveContext context)
        {
            var attacker = context.Attacker;
            if (attacker.Instance.Status == StatusCondition.Freeze)
            {
                attacker.Instance.Status = StatusCondition.None;
                context.Events.Add(new StatusEvent
                {
                    IsPlayer = attacker.SideIndex == 0,
                    SlotIndex = attacker.SlotIndex,
                    Status = StatusCondition.Freeze,
                    Cured = true,
                    DaldedorName = attacker.DisplayName
                });
                context.Events.Add(new MessageEvent
                {
                    IsPlayer = attacker.SideIndex == 0,
                    Message = attacker.DisplayName + StringDecryptor.GetString357()
                });
            }
        }
    }

    /// <summary>
    /// Sets a volatile on the user for the duration of the move.
    /// </summary>
    public class VolatileToggleMove : MoveScript
    {
        /// <summary>
        /// The volatile is added at the modify stage and removed after the move, so it exists only
        /// between these two hooks.
        /// </summary>
        public override void OnModifyMove(MoveContext context)
        {
            context.Attacker.AddVolatile(StringDecryptor.GetString314());
        }

        public override void OnAfterMove(MoveContext context)
        {
            context.Attacker.RemoveVolatile(StringDecryptor.GetString314());
        }
    }

    // ==================== SAFEGUARD ====================

    /// <summary>
    /// Protects the user's side with Safeguard for 5 turns.
    /// </summary>
    public class SafeguardMove : MoveScript
    {
        /// <summary>
        /// Only sets the counter when no Safeguard turns remain, so an active Safeguard keeps its
        /// remaining turns unchanged.
        /// </summary>
        public override void OnHit(MoveContext context)
        {
            var side = context.State.Sides[context.Attacker.SideIndex];
            if (side.SafeguardTurns > 0)
            {
                context.Events.Add(new MessageEvent
                {
                    IsPlayer = context.Attacker.SideIndex == 0,
                    Message = "But it failed!"
                });
                return;
            }

            side.SafeguardTurns = 5;
            context.Events.Add(new MessageEvent
            {
                IsPlayer = context.Attacker.SideIndex == 0,
                Message = StringDecryptor.GetString468()
            });
        }
    }

    // ==================== FLASH ====================

    /// <summary>
    /// Reduces target's accuracy by 1 stage.
    /// </summary>
    public class LowerAccuracyMove : MoveScript
    {
        public override void OnHit(MoveContext context)
        {
            // Accuracy stage change of -1 on the defender, applied through the shared helper.
            StatStageMove.ApplyStatStageChange(context, context.Defender, StatType.Accuracy, -1);
        }
    }

    // ==================== SANDSTORM ====================

    public class SandstormMove : MoveScript
    {
        /// <summary>
        /// Replaces any current weather. The duration is 8 turns when the user holds Smooth Rock
        /// and 5 turns otherwise.
        /// </summary>
        public override void OnHit(MoveContext context)
        {
            context.State.CurrentWeather = Weather.Sandstorm;
            context.State.WeatherTurns = context.Attacker.HeldItem == ItemId.SmoothRock ? 8 : 5;
            context.Events.Add(new MessageEvent 
            { 
                IsPlayer = context.Attacker.SideIndex == 0, 
                Message = "A sandstorm kicked up!" 
            });
        }
    }

    /// <summary>
    /// Thaws the user out if it is frozen, and thaws a frozen target on hit.
    /// </summary>
    public class ThawAndStrikeMove : MoveScript
    {
        /// <summary>
        /// Same thaw step as ThawOnUseMove: clears only Freeze on the user and emits a cure event
        /// and a message.
        /// </summary>
        public override void OnModifyMove(MoveContext context)
        {
            var attacker = context.Attacker;
            if (attacker.Instance.Status == StatusCondition.Freeze)
            {
                attacker.Instance.Status = StatusCondition.None;
                context.Events.Add(new StatusEvent
                {
                    IsPlayer = attacker.SideIndex == 0,
                    SlotIndex = attacker.SlotIndex,
                    Status = StatusCondition.Freeze,
                    Cured = true,
                    DaldedorName = attacker.DisplayName
                });
                context.Events.Add(new MessageEvent
                {
                    IsPlayer = attacker.SideIndex == 0,
                    Message = attacker.DisplayName + StringDecryptor.GetString357()
                });
            }
        }

        /// <summary>
        /// Checks the defender for null before thawing it, and a defender with any status other
        /// than Freeze is left untouched.
        /// </summary>
        public override void OnHit(MoveContext context)
        {
            var defender = context.Defender;
            if (defender != null && defender.Instance.Status == StatusCondition.Freeze)
            {
                defender.Instance.Status = StatusCondition.None;
                context.Events.Add(new StatusEvent
                {
                    IsPlayer = defender.SideIndex == 0,
                    SlotIndex = defender.SlotIndex,
                    Status = StatusCondition.Freeze,
                    Cured = true,
                    DaldedorName = defender.DisplayName
                });
                context.Events.Add(new MessageEvent
                {
                    IsPlayer = defender.SideIndex == 0,
                    SlotIndex = defender.SlotIndex,
                    Message = defender.DisplayName + StringDecryptor.GetString357()
                });
            }
        }
    }

    // ==================== STAT STAGE MOVES ====================

    /// <summary>
    /// Sharply lowers the target's Speed by 2 stages.
    /// </summary>
    public class LowerSpeedMove : MoveScript
    {
        public override void OnHit(MoveContext context)
        {
            // Speed stage change of -2 on the defender.
            StatStageMove.ApplyStatStageChange(context, context.Defender, StatType.Speed, -2);
        }
    }

    /// <summary>
    /// Overrides no hook, so it behaves exactly as MoveScript does.
    /// </summary>
    public class BlankMove : MoveScript { }

    /// <summary>
    /// Sharply lowers the target's Defense by 2 stages.
    /// </summary>
    public class HarshLowerDefenseMove : MoveScript
    {
        public override void OnHit(MoveContext context)
        {
            // Defense stage change of -2 on the defender.
            StatStageMove.ApplyStatStageChange(context, context.Defender, StatType.Defense, -2);
        }
    }

    public class QuietMove : MoveScript { }

    // ==================== PARALYSIS ====================

    /// <summary>
    /// Has a 30% chance to paralyze the target.
    /// Cannot paralyze Electric-type Daldedor.
    /// </summary>
    public class ParalyzeChanceEffect : MoveScript
    {
        /// <summary>
        /// Returns true whatever the state of the battle.
        /// </summary>
        public bool CanApplyParalysis() => true;

        /// <summary>
        /// Checks run in this order: fainted, then the 30% roll, then existing status, then
        /// Electric type. The random roll is made before the status and type checks, so it is drawn
        /// even when those checks would block paralysis.
        /// </summary>
        public override void OnAfterHit(MoveContext context)
        {
            var defender = context.Defender;

            if (defender.IsFainted) return;

            // 30% chance to paralyze
            if (!BattleUtils.RandomChance(30)) return;

            // Don't paralyze if already has status
            if (defender.Instance.Status != StatusCondition.None) return;

            // Cannot paralyze Electric-type Daldedor
            if (defender.HasType(DaldedorType.Electric)) return;

            // Writes Paralysis directly and emits only a StatusEvent, without a separate message.
            defender.Instance.Status = StatusCondition.Paralysis;

            context.Events.Add(new StatusEvent
            {
                IsPlayer = defender.SideIndex == 0,
                SlotIndex = defender.SlotIndex,
                Status = StatusCondition.Paralysis,
                DaldedorName = defender.DisplayName
            });
        }
    }

    public class UnlabeledMove : MoveScript { }

    public class SilentMove : MoveScript { }

    // ==================== FIXED DAMAGE ====================

    /// <summary>
    /// Deals damage equal to the user's level.
    /// </summary>
    public class LevelDamageMove : MoveScript
    {
        /// <summary>
        /// The fixed damage equals the user's level, so a level 50 user deals 50.
        /// </summary>
        public override int FixedDamage(MoveContext context)
        {
            return context.Attacker.Instance.Level;
        }
    }

    /// <summary>
    /// Applies the given stat stage changes to the user after the move, unless it fainted.
    /// </summary>
    public class StatDropsMove : MoveScript
    {
        /// <summary>
        /// Pairs of stat and stage change, applied in the order given.
        /// </summary>
        private readonly (StatType, int)[] _drops;

        /// <summary>
        /// params lets callers pass pairs inline, for example (StatType.Defense, -1),
        /// (StatType.SpDefense, -1). Passing no pairs gives an empty array, and OnAfterMove then
        /// changes nothing.
        /// </summary>
        public StatDropsMove(params (StatType, int)[] drops)
        {
            _drops = drops;
        }

        public override void OnAfterMove(MoveContext context)
        {
            var attacker = context.Attacker;
            // A fainted user gets no stat changes.
            if (attacker.IsFainted) return;

            foreach (var (stat, stages) in _drops)
            {
                StatStageMove.ApplyStatStageChange(context, attacker, stat, stages);
            }
        }
    }

    public class DormantMove : MoveScript { }

    /// <summary>
    /// Raises the critical hit ratio by 1.
    /// </summary>
    public class CriticalRatioMove : MoveScript
    {
        /// <summary>
        /// Returns 1 regardless of context.
        /// </summary>
        public override int ModifyCritRatio(MoveContext context)
        {
            return 1;
        }
    }

    // ==================== CHARGE MOVES ====================

    /// <summary>
    /// Charges while invulnerable, then strikes through the target's protection.
    /// </summary>
    public class ChargeInvulnerableMove : MoveScript
    {
        /// <summary>
        /// Returns true whatever the state of the battle.
        /// </summary>
        public bool CanChargeInvulnerable() => true;

        /// <summary>
        /// The charge turn is marked invulnerable, and its message is built from the user's display
        /// name.
        /// </summary>
        public override MoveCondition GetChargeCondition(MoveContext context)
        {
            return new MoveCondition
            {
                IsInvulnerable = true,
                ChargeMessage = context.Attacker.DisplayName + StringDecryptor.GetString470()
            };
        }

        /// <summary>
        /// Removes the defender's protection before the hit and reports it. Returns true on every
        /// path, so this hook never cancels the hit.
        /// </summary>
        public override bool OnTryHit(MoveContext context)
        {
            var defender = context.Defender;
            if (defender != null && defender.IsProtected)
            {
                defender.IsProtected = false;
                context.Events.Add(new MessageEvent
                {
                    IsPlayer = defender.SideIndex == 0,
                    SlotIndex = defender.SlotIndex,
                    Message = context.Attacker.DisplayName + StringDecryptor.GetString471()
                });
            }

            return true;
        }
    }

    // ==================== ACCURACY ====================

    public class SureHitMove : MoveScript
    {
        public override int ModifyAccuracy(MoveContext context)
        {
            return 0;
        }
    }

    public class InactiveMove : MoveScript { }

    // ==================== SELF BOOSTS ====================

    /// <summary>
    /// Raises the user's Attack by 1 stage.
    /// </summary>
    public class RaiseAttackMove : MoveScript
    {
        public override void OnHit(MoveContext context)
        {
            // Attack stage change of +1 on the user.
            StatStageMove.ApplyStatStageChange(context, context.Attacker, StatType.Attack, 1);
        }
    }

    /// <summary>
    /// Lowers the user's Defense and Sp. Def by 1, raises Attack, Sp. Atk and Speed by 2.
    /// </summary>
    public class ShellSmashMove : MoveScript
    {
        /// <summary>
        /// Five separate helper calls on the user, in this order: Defense -1, Sp. Def -1, Attack
        /// +2, Sp. Atk +2, Speed +2.
        /// </summary>
        public override void OnHit(MoveContext context)
        {
            StatStageMove.ApplyStatStageChange(context, context.Attacker, StatType.Defense, -1);
            StatStageMove.ApplyStatStageChange(context, context.Attacker, StatType.SpDefense, -1);
            StatStageMove.ApplyStatStageChange(context, context.Attacker, StatType.Attack, 2);
            StatStageMove.ApplyStatStageChange(context, context.Attacker, StatType.SpAttack, 2);
            StatStageMove.ApplyStatStageChange(context, context.Attacker, StatType.Speed, 2);
        }
    }

    /// <summary>
    /// Raises the user's Attack by 1 stage and Speed by 2 stages.
    /// </summary>
    public class DragonDanceMove : MoveScript
    {
        public override void OnHit(MoveContext context)
        {
            // Attack +1, then Speed +2, both on the user.
            StatStageMove.ApplyStatStageChange(context, context.Attacker, StatType.Attack, 1);
            StatStageMove.ApplyStatStageChange(context, context.Attacker, StatType.Speed, 2);
        }
    }

    public class AlwaysHitMove : MoveScript
    {
        public override int ModifyAccuracy(MoveContext context)
        {
            return 0;
        }
    }

    public class IdleMove : MoveScript { }

    // ==================== SIMPLE BEAM ====================

    /// <summary>
    /// Changes the target's ability to Simple. Fails against Truant and Multitype.
    /// </summary>
    public class SimpleBeamMove : MoveScript
    {
        /// <summary>
        /// Fails against Truant or Multitype, setting Failed with the message attached to the
        /// attacker. Otherwise it sets the defender's OverrideAbility to Simple and reports the
        /// change on the defender's side.
        /// </summary>
        public override void OnHit(MoveContext context)
        {
            var defender = context.Defender;

            if (defender.Ability == AbilityId.Truant || defender.Ability == AbilityId.Multitype)
            {
                context.Events.Add(new MessageEvent
                {
                    IsPlayer = context.Attacker.SideIndex == 0,
                    SlotIndex = context.Attacker.SlotIndex,
                    Message = "But it failed!"
                });
                context.Failed = true;
                return;
            }

            defender.OverrideAbility = AbilityId.Simple;
            context.Events.Add(new MessageEvent
            {
                IsPlayer = defender.SideIndex == 0,
                SlotIndex = defender.SlotIndex,
                Message = defender.DisplayName + StringDecryptor.GetString472()
            });
        }
    }

    public class SpareMove : MoveScript { }

    // ==================== SKETCH ====================

    /// <summary>
    /// Sketch - Permanently replaces the Sketch slot with the target's last used move.
    /// </summary>
    public class SketchMove : MoveScript
    {
        /// <summary>
        /// Checks run in this order. An excluded or empty last move fails with a message. A
        /// transformed user, a move it already knows, or a missing data entry each fail silently
        /// with only Failed set. Only after all of these does it overwrite a Sketch slot.
        /// </summary>
        public override void OnHit(MoveContext context)
        {
            var attacker = context.Attacker;
            MoveId lastMove = context.Defender.LastMoveUsed;

            if (lastMove == MoveId.None || lastMove == MoveId.Sketch
                || lastMove == MoveId.Struggle || lastMove == MoveId.Chatter)
            {
                context.Events.Add(new MessageEvent
                {
                    IsPlayer = attacker.SideIndex == 0,
                    SlotIndex = attacker.SlotIndex,
                    Message = "But it failed!"
                });
                context.Failed = true;
                return;
            }

            if (attacker.IsTransformed)
            {
                context.Failed = true;
                return;
            }

            // Fails if the user already knows the move
            foreach (var knownSlot in attacker.Instance.Moves)
            {
                if (knownSlot != null && knownSlot.MoveEnum == lastMove)
                {
                    context.Failed = true;
                    return;
                }
            }

            // A null DataManager.Instance makes moveData null through ?., which takes the silent
            // failure path.
            var moveData = DataManager.Instance?.GetMove((int)lastMove);
            if (moveData == null)
            {
                context.Failed = true;
                return;
            }

            // The loop stops at the first slot holding Sketch, so only that slot is overwritten.
            // If no slot holds Sketch, the moves stay the same but the success message is still
            // emitted.
            for (int i = 0; i < attacker.Instance.Moves.Length; i++)
            {
                var slot = attacker.Instance.Moves[i];
                if (slot != null && slot.MoveEnum == MoveId.Sketch)
                {
                    // Copies name, id, power, type, category and accuracy from the move data, and
                    // sets both current and maximum PP to the data's full Pp.
                    slot.MoveName = moveData.Name;
                    slot.MoveId = moveData.Id;
                    slot.Power = moveData.Power;
                    slot.Type = moveData.Type;
                    slot.Category = moveData.Category;
                    slot.Accuracy = moveData.Accuracy;
                    slot.CurrentPp = moveData.Pp;
                    slot.MaxPp = moveData.Pp;
                    break;
                }
            }

            context.Events.Add(new MessageEvent
            {
                IsPlayer = attacker.SideIndex == 0,
                SlotIndex = attacker.SlotIndex,
                Message = attacker.DisplayName + StringDecryptor.GetString473() + moveData.Name + StringDecryptor.GetString290()
            });
        }
    }
}
