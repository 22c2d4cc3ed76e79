/*
 * Move effect scripts, each a MoveScript subclass that overrides one or more hooks: OnHit,
 * OnAfterHit, OnModifyMove or OnAfterMove. Each hook gets a MoveContext and reads the attacker,
 * the defender and the battle state from it. It changes battler state directly (volatiles, stat
 * stages, confusion counters). It reports each visible outcome by adding events to ctx.Events in
 * the order they happen. Stat changes go either through ApplyStatChange followed by a hand-built
 * StatChangeEvent, or through StatStageMove.ApplyStatStageChange.
 */
using TorvaNo.Battle;
using TorvaNo.Data;
using Localization;
using MoveEffects4;

namespace MoveEffects
{

    public class BoostSpDefenseWithVolatile : MoveScript
    {
        public override void OnHit(MoveContext ctx)
        {
            var attacker = ctx.Attacker;
            // The volatile and its message are added before the boost and with no condition, so
            // they appear even when the Special Defense stage does not move.
            attacker.AddVolatile(StringDecryptor.GetString310());
            ctx.Events.Add(new MessageEvent
            {
                IsPlayer = attacker.SideIndex == 0,
                SlotIndex = attacker.SlotIndex,
                Message = attacker.DisplayName + StringDecryptor.GetString311()
            });
            int stages = attacker.ApplyStatChange(StatType.SpDefense, 1);
            // The returned count is reported as Stages; when it is zero, no StatChangeEvent is
            // added and only the volatile and its message remain.
            if (stages != 0)
            {
                ctx.Events.Add(new StatChangeEvent
                {
                    IsPlayer = attacker.SideIndex == 0,
                    SlotIndex = attacker.SlotIndex,
                    Stat = StringDecryptor.GetString283(),
                    Stages = stages,
                    DaldedorName = attacker.DisplayName
                });
            }
        }
    }

    public class LowerAttackTwoStages : MoveScript
    {
        public override void OnHit(MoveContext ctx)
        {
            // Aimed at the defender rather than the user, with a change of -2 stages.
            StatStageMove.ApplyStatStageChange(ctx, ctx.Defender, StatType.Attack, -2);
        }
    }

    public class ConfusionSecondaryEffect : MoveScript
    {
        public bool AlwaysAllowsSecondary() => true;

        public override void OnAfterHit(MoveContext ctx)
        {
            var defender = ctx.Defender;
            if (defender == null || defender.IsFainted) return;
            // The guards run in order and any one of them ends the effect silently. A target that
            // already has the volatile keeps its current ConfusionTurns instead of getting a new
            // roll.
            if (defender.HasVolatile(StringDecryptor.GetString312())) return;
            if (defender.Ability == AbilityId.ShieldDust) return;
            if (ctx.Attacker.Ability == AbilityId.SheerForce) return;
            if (defender.HasSubstitute) return;

            // The length comes from RandomInt(2, 4) and is stored before the volatile is attached.
            int turns = BattleUtils.RandomInt(2, 4);
            defender.ConfusionTurns = turns;
            defender.AddVolatile(StringDecryptor.GetString312());
            ctx.Events.Add(new MessageEvent
            {
                IsPlayer = defender.SideIndex == 0,
                Message = defender.DisplayName + StringDecryptor.GetString313()
            });
        }
    }

    public class TemporaryVolatileMove : MoveScript
    {
        /// <summary>
        /// Both hooks use the same key, so the volatile exists only from this move's OnModifyMove
        /// to its OnAfterMove.
        /// </summary>
        public override void OnModifyMove(MoveContext ctx) => ctx.Attacker.AddVolatile(StringDecryptor.GetString314());
        public override void OnAfterMove(MoveContext ctx) => ctx.Attacker.RemoveVolatile(StringDecryptor.GetString314());
    }

    public class ForceTargetSwitch : MoveScript
    {
        public override void OnAfterHit(MoveContext ctx)
        {
            var defender = ctx.Defender;
            if (defender == null || defender.IsFainted) return;

            if (defender.Ability == AbilityId.SuctionCups || defender.HasVolatile(StringDecryptor.GetString315())) return;

            // In a wild battle, a target on side 1 is not switched out; a FleeEvent ends the
            // effect instead.
            if (ctx.State.IsWild && defender.SideIndex == 1)
            {
                ctx.Events.Add(new FleeEvent { IsPlayer = false });
                return;
            }

            var side = ctx.State.Sides[defender.SideIndex];
            var eligible = new System.Collections.Generic.List<int>();
            for (int i = 0; i < side.Team.Count; i++)
            {
                // Only living party members are eligible, and members already on the field (the
                // target among them) are skipped.
                if (side.Team[i].CurrentHp > 0 && !System.Array.Exists(side.ActiveSlots, slot => slot != null && slot.Instance == side.Team[i]))
                    eligible.Add(i);
            }
            // With no eligible party member, nothing is emitted and the target stays in.
            if (eligible.Count == 0) return;

            // Example: a team of six with members 0 and 2 on the field and member 4 at 0 HP gives
            // eligible {1, 3, 5}. RandomInt(0, 2) then picks a position in that list, and the
            // party index stored there is sent.
            int pick = BattleUtils.RandomInt(0, eligible.Count - 1);
            int targetIdx = eligible[pick];
            // Only an event carrying the chosen party index is added; no team or slot state is
            // changed here.
            ctx.Events.Add(new ForceSwitchEvent
            {
                IsPlayer = defender.SideIndex == 0,
                SlotIndex = defender.SlotIndex,
                DaldedorName = defender.DisplayName,
                PartyIndex = targetIdx
            });
        }
    }

    public class ResetAllStatStages : MoveScript
    {
        public override void OnHit(MoveContext ctx)
        {
            var defender = ctx.Defender;
            // A fainted target, or one behind a substitute, is left unchanged and gets no message.
            if (defender.IsFainted) return;
            if (defender.HasSubstitute) return;

            // Reset all stat stages, accuracy and evasion included
            defender.SetStage(StatType.Attack, 0);
            defender.SetStage(StatType.Defense, 0);
            defender.SetStage(StatType.SpAttack, 0);
            defender.SetStage(StatType.SpDefense, 0);
            defender.SetStage(StatType.Speed, 0);
            defender.SetStage(StatType.Accuracy, 0);
            defender.SetStage(StatType.Evasion, 0);

            ctx.Events.Add(new MessageEvent
            {
                IsPlayer = defender.SideIndex == 0,
                SlotIndex = defender.SlotIndex,
                Message = defender.DisplayName + StringDecryptor.GetString316()
            });
        }
    }

    public class RaiseAttackDefenseAccuracy : MoveScript
    {
        public override void OnHit(MoveContext ctx)
        {
            // Three separate calls on the user, each +1, in the order Attack, Defense, Accuracy.
            StatStageMove.ApplyStatStageChange(ctx, ctx.Attacker, StatType.Attack, 1);
            StatStageMove.ApplyStatStageChange(ctx, ctx.Attacker, StatType.Defense, 1);
            StatStageMove.ApplyStatStageChange(ctx, ctx.Attacker, StatType.Accuracy, 1);
        }
    }

    /// <summary>
    /// Adds no overrides, so every hook keeps whatever MoveScript defines; the same holds for the
    /// other empty PassiveMoveScript classes.
    /// </summary>
    public class PassiveMoveScriptOne : MoveScript
    {
    }

    public class PassiveMoveScriptTwo : MoveScript
    {
    }

    public class PassiveMoveScriptThree : MoveScript
    {
    }
}

namespace ExtraMoveScripts
{
    /// <summary>
    /// Derives from MoveScripts2.RandomHitCountMove and adds no members, so it behaves exactly like
    /// that class.
    /// </summary>
    public class LegacyScriptOne : MoveScripts2.RandomHitCountMove
    {
    }
}
