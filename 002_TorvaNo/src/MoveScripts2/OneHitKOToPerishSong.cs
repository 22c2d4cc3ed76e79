/*
 * Holds six move scripts that override MoveScript hooks on a shared MoveContext, change the
 * attacker's or defender's battle state and append client events to context.Events. The one-hit
 * knockout move checks itself at several points: a level test at the try step, an accuracy based
 * on the level gap, and an ability test at the try-hit step, with a fixed damage value. The
 * lock-in move keeps a turn counter on the attacker across uses and clears it on both normal
 * completion and failure, confusing the user when the lock runs out. Pain split averages HP,
 * revenge doubles power when the target has already moved, and perish song starts a countdown on
 * the active combatants.
 */
using TorvaNo.Battle;
using TorvaNo.Data;

namespace MoveScripts2
{
    // One-hit knockout; fails against higher-level targets and Sturdy
    public class OneHitKOMove : MoveScript
    {
        public override bool OnTryMove(MoveContext context)
        {
            // A null defender skips the level check and lets the move go ahead. Equal levels pass,
            // and only a strictly higher defender level fails.
            if (context.Defender != null && context.Defender.Instance.Level > context.Attacker.Instance.Level)
            {
                context.Events.Add(new MessageEvent
                {
                    IsPlayer = context.Attacker.SideIndex == 0, SlotIndex = context.Attacker.SlotIndex,
                    Message = TorvaNo.Client.Data.TextData.OneHitKOFailed
                });
                // Both Failed and the false return are set, so later hooks that read Failed see
                // the failure.
                context.Failed = true;
                return false;
            }
            return true;
        }

        public override int ModifyAccuracy(MoveContext context)
        {
            if (context.Defender == null) return -1;
            // Accuracy rises one point for each level the attacker has over the defender. Level 60
            // against 50 gives 40, equal levels give 30, and 40 against 50 gives 20. A null
            // defender yields -1 instead.
            return 30 + (context.Attacker.Instance.Level - context.Defender.Instance.Level);
        }

        public override int FixedDamage(MoveContext context)
        {
            // The same constant is returned for every target, whatever its HP or level.
            return 65535;
        }

        public override bool OnTryHit(MoveContext context)
        {
            var defender = context.Defender;
            if (defender == null) return true;

            // Sturdy stops the hit here. An ability event is sent first, then the endured message,
            // and false is returned.
            if (defender.Ability == AbilityId.Sturdy)
            {
                context.Events.Add(new AbilityActivateEvent
                {
                    IsPlayer = defender.SideIndex == 0, SlotIndex = defender.SlotIndex,
                    AbilityName = TorvaNo.Client.Data.TextData.SturdyAbilityName,
                    DaldedorName = defender.DisplayName
                });
                context.Events.Add(new MessageEvent
                {
                    IsPlayer = defender.SideIndex == 0, SlotIndex = defender.SlotIndex,
                    Message = defender.DisplayName + TorvaNo.Client.Data.TextData.EnduredTheHit
                });
                return false;
            }
            return true;
        }

        public override void OnHit(MoveContext context)
        {
            // Adds only a message, and no HP is changed in this method.
            context.Events.Add(new MessageEvent
            {
                IsPlayer = context.Attacker.SideIndex == 0, SlotIndex = context.Attacker.SlotIndex,
                Message = TorvaNo.Client.Data.TextData.OneHitKOMessage
            });
        }
    }

    // Lock-in move, confuses the user when it ends
    public class LockInMove : MoveScript
    {
        /// <summary>
        /// Always lets the move go ahead, because the lock-in state is handled only after the move
        /// or on failure.
        /// </summary>
        public override bool OnTryMove(MoveContext context)
        {
            return true;
        }

        public override void OnAfterMove(MoveContext context)
        {
            var daldedor = context.Attacker;
            // The first use sets the lock and rolls the turn count. Later uses while locked skip
            // this block and only count down.
            if (!daldedor.IsLockedIntoMove)
            {
                daldedor.IsLockedIntoMove = true;
                daldedor.LockedMove = context.Move.MoveEnum;
                daldedor.LockMoveTurns = BattleUtils.RandomInt(2, 3);
            }

            // The decrement also runs on the first use. For example, a roll of 2 becomes 1 after
            // the first use and 0 after the second, which ends the lock.
            daldedor.LockMoveTurns--;

            // All three lock fields are reset together, so no stale move or count is left for the
            // next lock.
            if (daldedor.LockMoveTurns <= 0)
            {
                daldedor.IsLockedIntoMove = false;
                daldedor.LockedMove = MoveId.None;
                daldedor.LockMoveTurns = 0;

                // Confusion is added only if the user has not fainted and is not already confused,
                // so an existing confusion count is never overwritten.
                if (!daldedor.IsFainted && daldedor.ConfusionTurns <= 0)
                {
                    // The confusion count and the confusion volatile are set together, and the
                    // volatile key uses the same prefix-plus-suffix pattern as the other
                    // volatiles.
                    daldedor.ConfusionTurns = BattleUtils.RandomInt(2, 4);
                    daldedor.AddVolatile("confusion" + TorvaNo.Client.Data.TextData.IdSuffix);
                    context.Events.Add(new MessageEvent
                    {
                        IsPlayer = daldedor.SideIndex == 0, SlotIndex = daldedor.SlotIndex,
                        Message = daldedor.DisplayName + TorvaNo.Client.Data.TextData.CoverInConfusion
                    });
                }
            }
        }

        /// <summary>
        /// On failure the lock is dropped at once, whatever turns remain. Confusion follows only if
        /// the failed use was the last planned one: with 1 turn left the user becomes confused, and
        /// with 2 left the lock simply ends.
        /// </summary>
        public override void OnMoveFail(MoveContext context)
        {
            var daldedor = context.Attacker;
            if (daldedor.IsLockedIntoMove)
            {
                // This must be read before the count is reset below, because the reset would hide
                // the remaining turns.
                bool wasLastTurn = daldedor.LockMoveTurns <= 1;
                daldedor.IsLockedIntoMove = false;
                daldedor.LockedMove = MoveId.None;
                daldedor.LockMoveTurns = 0;

                if (wasLastTurn && !daldedor.IsFainted && daldedor.ConfusionTurns <= 0)
                {
                    daldedor.ConfusionTurns = BattleUtils.RandomInt(2, 4);
                    daldedor.AddVolatile("confusion" + TorvaNo.Client.Data.TextData.IdSuffix);
                    context.Events.Add(new MessageEvent
                    {
                        IsPlayer = daldedor.SideIndex == 0, SlotIndex = daldedor.SlotIndex,
                        Message = daldedor.DisplayName + TorvaNo.Client.Data.TextData.CoverInConfusion
                    });
                }
            }
        }
    }

    // Splits health
    public class PainSplitMove : MoveScript
    {
        /// <summary>
        /// Sets both sides to half their combined HP, rounded down by integer division. For
        /// example, attacker 100 and defender 51 give a total of 151 and a half of 75, so the
        /// attacker takes 25 damage and the defender heals 24. A side already at the half value
        /// falls through both branches unchanged.
        /// </summary>
        public override void OnHit(MoveContext context)
        {
            var attacker = context.Attacker;
            var defender = context.Defender;
            if (defender == null) return;

            // Both HP values are read before either changes, so each side is adjusted toward the
            // same half.
            int total = attacker.CurrentHp + defender.CurrentHp;
            int half = total / 2;

            if (attacker.CurrentHp > half)
            {
                int dmg = attacker.CurrentHp - half;
                attacker.ApplyDamage(dmg);
            }
            else if (attacker.CurrentHp < half)
            {
                int heal = half - attacker.CurrentHp;
                attacker.Heal(heal);
            }

            if (defender.CurrentHp > half)
            {
                int dmg = defender.CurrentHp - half;
                defender.ApplyDamage(dmg);
            }
            else if (defender.CurrentHp < half)
            {
                int heal = half - defender.CurrentHp;
                defender.Heal(heal);
            }

            context.Events.Add(new MessageEvent
            {
                IsPlayer = attacker.SideIndex == 0, SlotIndex = attacker.SlotIndex,
                Message = TorvaNo.Client.Data.TextData.ShroomSynthesisShared
            });
            
            // The two HealEvents carry Amount 0 and report each side's HP after both adjustments.
            context.Events.Add(new HealEvent
            {
                IsPlayer = attacker.SideIndex == 0, SlotIndex = attacker.SlotIndex,
                Amount = 0, NewHp = attacker.CurrentHp, MaxHp = attacker.MaxHp
            });
            
            context.Events.Add(new HealEvent
            {
                IsPlayer = defender.SideIndex == 0, SlotIndex = defender.SlotIndex,
                Amount = 0, NewHp = defender.CurrentHp, MaxHp = defender.MaxHp
            });
        }
    }

    // Doubles power if the target already moved this turn
    public class RevengeMove : MoveScript
    {
        /// <summary>
        /// The doubled power is used only when the target has already moved this turn. Otherwise 0
        /// is returned, which the move processor reads as the move's own power.
        /// </summary>
        public override int BasePowerCallback(MoveContext context)
        {
            if (context.Defender.MovedThisTurn)
            {
                // For example, a move with Power 60 returns 120.
                return context.Move.Power * 2;
            }
            return 0;
        }
    }

    public class AfterHitMessageMove : MoveScript
    {
        /// <summary>
        /// Only a message is added, and this class changes no stat itself.
        /// </summary>
        public override void OnAfterHit(MoveContext context)
        {
            context.Events.Add(new MessageEvent
            {
                IsPlayer = context.Attacker.SideIndex == 0, SlotIndex = context.Attacker.SlotIndex,
                Message = TorvaNo.Client.Data.TextData.AttackersStatRose
            });
        }
    }

    /// <summary>
    /// Overrides nothing, so every hook keeps MoveScript's default behavior.
    /// </summary>
    public class InertMoveScript : MoveScript
    {
    }

    // Perish Song
    public class PerishSongMove : MoveScript
    {
        public override void OnHit(MoveContext context)
        {
            context.Events.Add(new MessageEvent
            {
                IsPlayer = context.Attacker.SideIndex == 0, Message = TorvaNo.Client.Data.TextData.PerishSongTakesEffect
            });

            // Apply perish song volatile to all daldedor on the field
            foreach (var p in context.State.GetAllActiveBySpeed(false))
            {
                // A negative PerishCount marks a combatant without a countdown. A combatant
                // already counting keeps its count, so a second use does not reset it. Soundproof
                // holders are skipped, and the attacker is included if it appears in the list.
                if (p.PerishCount < 0 && p.Ability != AbilityId.Soundproof)
                {
                    // Starts the countdown at 3 and adds the matching volatile in the same step.
                    p.PerishCount = 3;
                    p.AddVolatile("perish" + TorvaNo.Client.Data.TextData.IdSuffix);
                }
            }
        }
    }
}
