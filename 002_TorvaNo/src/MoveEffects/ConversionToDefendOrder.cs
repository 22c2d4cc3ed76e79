/*
 * More MoveScript subclasses: type changes, move copying, stat-stage moves, counter and crash
 * damage, critical-hit ratio, and a move with two branches chosen by the user's type. The hooks
 * are OnTryMove and OnTryHit, which return false to stop the move, plus OnHit, OnMoveFail, and
 * value hooks such as FixedDamage and ModifyCritRatio. Failure is usually signalled by adding a
 * message event and setting ctx.Failed. Move data is looked up through DataManager.Instance by
 * casting a MoveId to int. A missing entry makes ConvertTypeResistingLastMove and
 * ReturnDoubleDamage fail, while CopyLastMove only falls back to the enum name.
 */
using System;
using System.Collections.Generic;
using TorvaNo.Battle;
using TorvaNo.Data;
using Localization;
using MoveEffects4;

namespace MoveEffects
{

    public class ConvertTypeResistingLastMove : MoveScript
    {
        public override void OnHit(MoveContext ctx)
        {
            var user = ctx.Attacker;
            // The type choice depends on the defender's most recent move. A value of 0 is treated
            // as no recorded move, and the move fails with a message.
            var lastMove = ctx.Defender.LastMoveUsed;

            if (lastMove == 0)
            {
                ctx.Events.Add(new MessageEvent
                {
                    IsPlayer = user.SideIndex == 0,
                    SlotIndex = user.SlotIndex,
                    Message = StringDecryptor.GetString284()
                });
                ctx.Failed = true;
                return;
            }

            var moveData = DataManager.Instance?.GetMove((int)lastMove);
            // If the move has no data entry, the move fails without a message.
            if (moveData == null) { ctx.Failed = true; return; }

            // Types the user doesn't have that resist the target's last move
            var candidates = new List<DaldedorType>();
            // Every DaldedorType value is a candidate unless the user already has that type.
            foreach (DaldedorType type in Enum.GetValues(typeof(DaldedorType)))
            {
                bool alreadyHas = false;
                foreach (var t in user.Types) { if (t == type) { alreadyHas = true; break; } }
                if (alreadyHas) continue;

                // Any multiplier below 1 qualifies, so both resistances (such as 0.5) and
                // immunities (0) become candidates, while a neutral 1.0 does not.
                float eff = DamageCalculator.GetSingleTypeEffectiveness(moveData.Type, type);
                if (eff < 1.0f) candidates.Add(type);
            }

            // Fails silently when every type the user lacks takes at least neutral damage from
            // that move.
            if (candidates.Count == 0)
            {
                ctx.Failed = true;
                return;
            }

            int pick = BattleUtils.RandomInt(0, candidates.Count - 1);
            var newType = candidates[pick];
            // A one-element override, so a user with two types is left with a single type.
            user.OverrideTypes = new[] { newType };

            ctx.Events.Add(new MessageEvent
            {
                IsPlayer = user.SideIndex == 0,
                SlotIndex = user.SlotIndex,
                Message = $"{user.DisplayName}{StringDecryptor.GetString317()}{newType}{StringDecryptor.GetString318()}"
            });
        }
    }

    public class ConvertTypeToOwnMove : MoveScript
    {
        public override void OnHit(MoveContext ctx)
        {
            var user = ctx.Attacker;

            // Find the first non-empty move slot
            DaldedorType newType = DaldedorType.Normal;
            // Takes the type of the first non-null slot, and newType stays Normal only if every
            // slot is null. Example: slots [null, X, Y] give X's type.
            for (int i = 0; i < user.Instance.Moves.Length; i++)
            {
                var moveSlot = user.Instance.Moves[i];
                if (moveSlot == null) continue;
                newType = moveSlot.Type;
                break;
            }

            // Fails with a message when the chosen type is already one of the user's types, so the
            // override is only written for a new type.
            if (Array.Exists(user.Types, t => t == newType))
            {
                ctx.Events.Add(new MessageEvent
                {
                    IsPlayer = user.SideIndex == 0,
                    SlotIndex = user.SlotIndex,
                    Message = StringDecryptor.GetString284()
                });
                ctx.Failed = true;
                return;
            }

            user.OverrideTypes = new[] { newType };

            ctx.Events.Add(new MessageEvent
            {
                IsPlayer = user.SideIndex == 0,
                SlotIndex = user.SlotIndex,
                Message = $"{user.DisplayName}{StringDecryptor.GetString317()}{newType}{StringDecryptor.GetString318()}"
            });
        }
    }

    public class CopyLastMove : MoveScript
    {
        /// <summary>
        /// Moves this script refuses to copy; a HashSet keeps the Contains check in OnHit
        /// constant-time.
        /// </summary>
        private static readonly HashSet<MoveId> ForbiddenMoves = new()
        {
            MoveId.Copycat, MoveId.Metronome, MoveId.Assist, MoveId.MeFirst,
            MoveId.MirrorMove, MoveId.SleepTalk, MoveId.NaturePower, MoveId.Struggle,
            MoveId.Sketch, MoveId.Transform, MoveId.Counter, MoveId.MirrorCoat,
            MoveId.MetalBurst, MoveId.Protect, MoveId.Detect, MoveId.Endure,
            MoveId.DestinyBond, MoveId.Snatch, MoveId.Feint, MoveId.WideGuard,
            MoveId.QuickGuard, MoveId.HelpingHand, MoveId.Covet, MoveId.Thief,
            MoveId.FocusPunch, MoveId.FollowMe, MoveId.Trick, MoveId.Switcheroo,
            MoveId.AfterYou, MoveId.Quash, MoveId.Bestow
        };

        public override void OnHit(MoveContext ctx)
        {
            var user = ctx.Attacker;
            // Copies the last move used by anyone on the field, read from the battle state rather
            // than from the defender.
            var lastMoveUsed = ctx.State.LastMoveUsedOnField;

            if (lastMoveUsed == 0 || ForbiddenMoves.Contains(lastMoveUsed))
            {
                ctx.Events.Add(new MessageEvent
                {
                    IsPlayer = user.SideIndex == 0,
                    SlotIndex = user.SlotIndex,
                    Message = StringDecryptor.GetString284()
                });
                ctx.Failed = true;
                return;
            }

            var moveData = DataManager.Instance?.GetMove((int)lastMoveUsed);
            // If the data lookup fails, the MoveId enum name is used so the announcement still has
            // a move name.
            string moveName = moveData?.Name ?? lastMoveUsed.ToString();
            ctx.Events.Add(new MessageEvent
            {
                IsPlayer = user.SideIndex == 0,
                SlotIndex = user.SlotIndex,
                Message = user.DisplayName + StringDecryptor.GetString319() + moveName + StringDecryptor.GetString290()
            });

            // Execute the move as if the user had chosen it
            if (ctx.Processor != null)
            {
                // The copied MoveId is run with -1 and the current targets. Its events are
                // appended after the announcement, so they display in that order. With a null
                // Processor, only the announcement is produced.
                var results = ctx.Processor.ExecuteMove(ctx.Attacker, -1, ctx.Targets, lastMoveUsed);
                ctx.Events.AddRange(results);
            }
        }
    }

    public class RaiseDefenseSpDefense : MoveScript
    {
        public override void OnHit(MoveContext ctx)
        {
            // Two separate calls on the user, Defense first, each +1.
            StatStageMove.ApplyStatStageChange(ctx, ctx.Attacker, StatType.Defense, 1);
            StatStageMove.ApplyStatStageChange(ctx, ctx.Attacker, StatType.SpDefense, 1);
        }
    }

    public class GrassImmuneSpeedDrop : MoveScript
    {
        public override bool OnTryHit(MoveContext ctx)
        {
            var defender = ctx.Defender;
            // A Grass-type target is unaffected: a NoEffectEvent is added and false is returned,
            // signalling that the hit does not go through.
            if (defender.HasType(DaldedorType.Grass))
            {
                ctx.Events.Add(new NoEffectEvent
                {
                    IsPlayer = defender.SideIndex == 0,
                    SlotIndex = defender.SlotIndex,
                    DaldedorName = defender.DisplayName,
                    Reason = StringDecryptor.GetString320()
                });
                return false;
            }
            return true;
        }

        public override void OnHit(MoveContext ctx)
        {
            // The defender loses 2 Speed stages.
            StatStageMove.ApplyStatStageChange(ctx, ctx.Defender, StatType.Speed, -2);
        }
    }

    public class ReturnDoubleDamage : MoveScript
    {
        public override bool OnTryMove(MoveContext ctx)
        {
            var user = ctx.Attacker;
            // Runs before the move. It needs a hit on the user this turn, positive recorded damage
            // and a known attacker; otherwise the move fails with a message and false is returned.
            if (!user.WasHitThisTurn || user.LastDamageTaken <= 0 || user.LastAttacker == null)
            {
                ctx.Events.Add(new MessageEvent
                {
                    IsPlayer = user.SideIndex == 0,
                    SlotIndex = user.SlotIndex,
                    Message = StringDecryptor.GetString284()
                });
                ctx.Failed = true;
                return false;
            }

            var hitBy = DataManager.Instance?.GetMove((int)user.LastMoveHitBy);
            // Only a physical move qualifies, and a missing data entry for the move that hit
            // counts as failure too.
            if (hitBy == null || hitBy.Category != MoveCategory.Physical)
            {
                ctx.Events.Add(new MessageEvent
                {
                    IsPlayer = user.SideIndex == 0,
                    SlotIndex = user.SlotIndex,
                    Message = StringDecryptor.GetString284()
                });
                ctx.Failed = true;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Example: 37 damage taken gives 74.
        /// </summary>
        public override int FixedDamage(MoveContext ctx) => ctx.Attacker.LastDamageTaken * 2;
    }

    public class BoostCritRatio : MoveScript
    {
        /// <summary>
        /// Returns the constant 1 on every use; the caller decides how that value affects the
        /// critical-hit ratio.
        /// </summary>
        public override int ModifyCritRatio(MoveContext ctx) => 1;
    }

    public class CrashDamageOnFail : MoveScript
    {
        public override void OnMoveFail(MoveContext ctx)
        {
            var user = ctx.Attacker;
            // No crash damage for a fainted user or one with Magic Guard.
            if (user.IsFainted) return;
            if (user.Ability == AbilityId.MagicGuard) return;

            // Half of max HP, rounded down by integer division: 151 max HP gives 75. The
            // DamageEvent reports what ApplyDamage returns, which is not necessarily this amount.
            int crash = user.MaxHp / 2;
            int dealt = user.ApplyDamage(crash);
            ctx.Events.Add(new MessageEvent
            {
                IsPlayer = user.SideIndex == 0,
                SlotIndex = user.SlotIndex,
                Message = user.DisplayName + StringDecryptor.GetString321()
            });
            ctx.Events.Add(new DamageEvent
            {
                IsPlayer = user.SideIndex == 0,
                SlotIndex = user.SlotIndex,
                Damage = dealt,
                NewHp = user.CurrentHp,
                MaxHp = user.MaxHp
            });
        }
    }

    public class CritRatioBoostB : MoveScript
    {
        /// <summary>
        /// Same constant as BoostCritRatio; CritRatioBoostC is identical too.
        /// </summary>
        public override int ModifyCritRatio(MoveContext ctx) => 1;
    }

    public class CritRatioBoostC : MoveScript
    {
        public override int ModifyCritRatio(MoveContext ctx) => 1;
    }

    public class PassiveMoveScriptFour : MoveScript
    {
    }

    public class PassiveMoveScriptFive : MoveScript
    {
    }

    public class GhostCurseOrStatDrop : MoveScript
    {
        public override void OnHit(MoveContext ctx)
        {
            var user = ctx.Attacker;
            var target = ctx.Defender;

            // Ghost-type users take the first branch and return from it; all other users take the
            // stat-change branch.
            if (user.HasType(DaldedorType.Ghost))
            {
                // If the target already has this volatile, the move only shows a message and the
                // user pays no HP.
                if (target.HasVolatile(StringDecryptor.GetString322()))
                {
                    ctx.Events.Add(new MessageEvent
                    {
                        IsPlayer = user.SideIndex == 0,
                        Message = StringDecryptor.GetString284()
                    });
                    return;
                }

                target.AddVolatile(StringDecryptor.GetString322());
                // The cost is half of max HP, but at least 1: max HP 1 gives 1 / 2 = 0, which is
                // raised to 1. The volatile is added before the HP is paid, and the DamageEvent
                // reports this cost.
                int cost = Math.Max(1, user.MaxHp / 2);
                user.ApplyDamage(cost);
                ctx.Events.Add(new MessageEvent
                {
                    IsPlayer = user.SideIndex == 0,
                    Message = user.DisplayName + StringDecryptor.GetString323() + target.DisplayName + StringDecryptor.GetString290()
                });
                ctx.Events.Add(new DamageEvent
                {
                    IsPlayer = user.SideIndex == 0,
                    SlotIndex = user.SlotIndex,
                    Damage = cost,
                    NewHp = user.CurrentHp,
                    MaxHp = user.MaxHp
                });
                return;
            }

            // The user lowers its own Speed by 1, then raises Attack and Defense by 1 each; each
            // call reports its own success or failure.
            ChangeStat(ctx, user, StatType.Speed, -1, StringDecryptor.GetString324());
            ChangeStat(ctx, user, StatType.Attack, 1, StringDecryptor.GetString298());
            ChangeStat(ctx, user, StatType.Defense, 1, StringDecryptor.GetString325());
        }

        /// <summary>
        /// On a non-zero change, it adds a StatChangeEvent and a message built by BattleUtils, then
        /// returns. On zero, it adds a StatChangeEvent with Failed set and Stages 0, plus a message
        /// whose ending depends on the sign of delta.
        /// </summary>
        private static void ChangeStat(MoveContext ctx, BattleDaldedor daldedor, StatType stat, int delta, string statKey)
        {
            int stages = daldedor.ApplyStatChange(stat, delta);
            if (stages != 0)
            {
                ctx.Events.Add(new StatChangeEvent
                {
                    IsPlayer = daldedor.SideIndex == 0,
                    SlotIndex = daldedor.SlotIndex,
                    Stat = statKey,
                    Stages = stages,
                    DaldedorName = daldedor.DisplayName
                });
                ctx.Events.Add(new MessageEvent
                {
                    IsPlayer = daldedor.SideIndex == 0,
                    Message = BattleUtils.StatChangeMessage(daldedor.DisplayName, statKey, stages)
                });
                return;
            }

            // The ending is chosen by the requested direction, because the applied stage count is
            // zero at this point.
            string message = delta > 0
                ? daldedor.DisplayName + StringDecryptor.GetString326() + BattleUtils.StatDisplayName(statKey) + StringDecryptor.GetString328()
                : daldedor.DisplayName + StringDecryptor.GetString326() + BattleUtils.StatDisplayName(statKey) + StringDecryptor.GetString327();
            ctx.Events.Add(new StatChangeEvent
            {
                IsPlayer = daldedor.SideIndex == 0,
                SlotIndex = daldedor.SlotIndex,
                Stat = statKey,
                Stages = 0,
                Failed = true,
                DaldedorName = daldedor.DisplayName
            });
            ctx.Events.Add(new MessageEvent
            {
                IsPlayer = daldedor.SideIndex == 0,
                Message = message
            });
        }
    }

    public class PassiveMoveScriptSix : MoveScript
    {
    }

    public class PassiveMoveScriptSeven : MoveScript
    {
    }

    public class PassiveMoveScriptEight : MoveScript
    {
    }

    public class RaiseDefenseSpDefenseAlt : MoveScript
    {
        public override void OnHit(MoveContext ctx)
        {
            // Same as RaiseDefenseSpDefense: +1 Defense, then +1 Special Defense, on the user.
            StatStageMove.ApplyStatStageChange(ctx, ctx.Attacker, StatType.Defense, 1);
            StatStageMove.ApplyStatStageChange(ctx, ctx.Attacker, StatType.SpDefense, 1);
        }
    }
}
