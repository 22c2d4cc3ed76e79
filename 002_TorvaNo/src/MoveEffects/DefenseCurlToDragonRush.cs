/*
 * Further MoveScript subclasses: stat-stage moves, a move that clears hazards and screens, Destiny
 * Bond, two charge moves that make the user invulnerable, Disable, fixed hit counts, fixed damage,
 * and a move that punishes a minimized target. Effects read battlers and battle sides from the
 * MoveContext, change their fields directly and announce changes through ctx.Events. Value hooks
 * such as GetHitCount, FixedDamage, DamageModifier and ModifyAccuracy return constants, or numbers
 * based on the defender, for the calling engine to use.
 */
using TorvaNo.Battle;
using TorvaNo.Data;
using Localization;
using MoveEffects4;

namespace MoveEffects
{

    public class DefenseCurlRaise : MoveScript
    {
        public override void OnHit(MoveContext ctx)
        {
            StatStageMove.ApplyStatStageChange(ctx, ctx.Attacker, StatType.Defense, 1);
            // The flag is set even when the Defense stage does not change.
            ctx.Attacker.DefenseCurled = true;
        }
    }

    public class LowerEvasionClearHazards : MoveScript
    {
        public override void OnHit(MoveContext ctx)
        {
            var user = ctx.Attacker;
            var target = ctx.Defender;
            // Without a defender nothing happens, not even the clearing below.
            if (target == null) return;

            // Evasion drops by one stage. A zero result adds no event, but the hazard and screen
            // clearing still runs.
            int stages = target.ApplyStatChange(StatType.Evasion, -1);
            if (stages != 0)
            {
                ctx.Events.Add(new StatChangeEvent
                {
                    IsPlayer = target.SideIndex == 0,
                    SlotIndex = target.SlotIndex,
                    Stat = StringDecryptor.GetString329(),
                    Stages = stages,
                    DaldedorName = target.DisplayName
                });
            }

            var targetSide = ctx.State.Sides[target.SideIndex];
            var userSide = ctx.State.Sides[user.SideIndex];
            // Hazards are cleared on both sides, the target's first and then the user's, while
            // screens are cleared only on the target's side. Messages follow this call order.
            ClearHazards(targetSide, ctx);
            ClearHazards(userSide, ctx);
            ClearScreens(targetSide, ctx);
        }

        /// <summary>
        /// Each hazard that is present is reset and gets its own message naming the side's owner;
        /// absent hazards add nothing. Spikes and Toxic Spikes layers drop straight to 0.
        /// </summary>
        private void ClearHazards(BattleSide side, MoveContext ctx)
        {
            bool isPlayer = side.SideIndex == 0;
            // Side index 0 gets one owner string and any other index gets the other.
            string owner = isPlayer ? StringDecryptor.GetString331() : StringDecryptor.GetString330();

            if (side.StealthRock)
            {
                side.StealthRock = false;
                ctx.Events.Add(new MessageEvent
                {
                    IsPlayer = isPlayer,
                    Message = StringDecryptor.GetString332() + owner + StringDecryptor.GetString333()
                });
            }
            if (side.SpikesLayers > 0)
            {
                side.SpikesLayers = 0;
                ctx.Events.Add(new MessageEvent
                {
                    IsPlayer = isPlayer,
                    Message = StringDecryptor.GetString334() + owner + StringDecryptor.GetString333()
                });
            }
            if (side.ToxicSpikesLayers > 0)
            {
                side.ToxicSpikesLayers = 0;
                ctx.Events.Add(new MessageEvent
                {
                    IsPlayer = isPlayer,
                    Message = StringDecryptor.GetString335() + owner + StringDecryptor.GetString333()
                });
            }
            if (side.StickyWeb)
            {
                side.StickyWeb = false;
                ctx.Events.Add(new MessageEvent
                {
                    IsPlayer = isPlayer,
                    Message = StringDecryptor.GetString336() + owner + StringDecryptor.GetString333()
                });
            }
        }

        /// <summary>
        /// Zeroes each positive counter among Reflect, Light Screen, Safeguard and Mist, with one
        /// message each. The owner string is picked by side index, as in ClearHazards.
        /// </summary>
        private void ClearScreens(BattleSide side, MoveContext ctx)
        {
            bool isPlayer = side.SideIndex == 0;
            string owner = isPlayer ? StringDecryptor.GetString338() : StringDecryptor.GetString337();

            if (side.ReflectTurns > 0)
            {
                side.ReflectTurns = 0;
                ctx.Events.Add(new MessageEvent
                {
                    IsPlayer = isPlayer,
                    Message = owner + StringDecryptor.GetString339()
                });
            }
            if (side.LightScreenTurns > 0)
            {
                side.LightScreenTurns = 0;
                ctx.Events.Add(new MessageEvent
                {
                    IsPlayer = isPlayer,
                    Message = owner + StringDecryptor.GetString340()
                });
            }
            if (side.SafeguardTurns > 0)
            {
                side.SafeguardTurns = 0;
                ctx.Events.Add(new MessageEvent
                {
                    IsPlayer = isPlayer,
                    Message = owner + StringDecryptor.GetString341()
                });
            }
            if (side.MistTurns > 0)
            {
                side.MistTurns = 0;
                ctx.Events.Add(new MessageEvent
                {
                    IsPlayer = isPlayer,
                    Message = owner + StringDecryptor.GetString342()
                });
            }
        }
    }

    public class DestinyBondMove : MoveScript
    {
        public override bool OnTryMove(MoveContext ctx)
        {
            // Refused when the user's last move was this same move: a message is added and false
            // is returned.
            if (ctx.Attacker.LastMoveUsed == MoveId.DestinyBond)
            {
                ctx.Events.Add(new MessageEvent
                {
                    IsPlayer = ctx.Attacker.SideIndex == 0,
                    SlotIndex = ctx.Attacker.SlotIndex,
                    Message = StringDecryptor.GetString284()
                });
                return false;
            }
            return true;
        }

        public override void OnHit(MoveContext ctx)
        {
            var user = ctx.Attacker;
            // Only sets the flag; nothing in this class clears it.
            user.DestinyBondActive = true;
            ctx.Events.Add(new MessageEvent
            {
                IsPlayer = user.SideIndex == 0,
                SlotIndex = user.SlotIndex,
                Message = user.DisplayName + StringDecryptor.GetString343()
            });
        }
    }

    public class ChargeInvulnerable : MoveScript
    {
        public override MoveCondition GetChargeCondition(MoveContext ctx)
        {
            // A new MoveCondition is built on every call, marking the user invulnerable and
            // carrying the charge message.
            return new MoveCondition
            {
                IsInvulnerable = true,
                ChargeMessage = ctx.Attacker.DisplayName + StringDecryptor.GetString344()
            };
        }
    }

    public class DisableLastMove : MoveScript
    {
        private static readonly MoveId[] UndisableableMoves = { MoveId.Struggle, MoveId.Disable };

        public override void OnHit(MoveContext ctx)
        {
            var target = ctx.Defender;
            // Fails with a message in three cases: the target has no recorded move (index below
            // 0), it is already disabled, or it last used Struggle or Disable. An existing disable
            // is never extended or replaced.
            if (target.LastMoveIndex < 0 || target.DisableTurns > 0 || IsUndisableable(target.LastMoveUsed))
            {
                ctx.Events.Add(new MessageEvent
                {
                    IsPlayer = ctx.Attacker.SideIndex == 0,
                    Message = StringDecryptor.GetString284()
                });
                return;
            }

            // Five turns if the target has already moved this turn, four otherwise.
            int turns = target.MovedThisTurn ? 5 : 4;
            target.DisableTurns = turns;
            target.DisableMoveIndex = target.LastMoveIndex;
            // Both the slot index and the move's enum name are stored.
            target.DisabledMove = target.LastMoveUsed.ToString();
            ctx.Events.Add(new MessageEvent
            {
                IsPlayer = target.SideIndex == 0,
                Message = $"{target.DisplayName}{StringDecryptor.GetString326()}{target.LastMoveUsed}{StringDecryptor.GetString345()}"
            });
        }

        private static bool IsUndisableable(MoveId move)
        {
            // A linear scan of the two-entry array.
            foreach (var blocked in UndisableableMoves)
            {
                if (blocked == move) return true;
            }
            return false;
        }
    }

    public class PassiveMoveScriptNine : MoveScript
    {
    }

    public class ChargeInvulnerableAlt : MoveScript
    {
        public override MoveCondition GetChargeCondition(MoveContext ctx)
        {
            // Same as ChargeInvulnerable except for the charge message.
            return new MoveCondition
            {
                IsInvulnerable = true,
                ChargeMessage = ctx.Attacker.DisplayName + StringDecryptor.GetString346()
            };
        }
    }

    public class PassiveMoveScriptTen : MoveScript
    {
    }

    public class PassiveMoveScriptEleven : MoveScript
    {
    }

    public class TwoHitMoveOne : MoveScript
    {
        /// <summary>
        /// Always two hits; TwoHitMoveTwo is identical.
        /// </summary>
        public override int GetHitCount(MoveContext ctx) => 2;
    }

    public class TwoHitMoveTwo : MoveScript
    {
        public override int GetHitCount(MoveContext ctx) => 2;
    }

    public class RaiseEvasion : MoveScript
    {
        public override void OnHit(MoveContext ctx)
        {
            StatStageMove.ApplyStatStageChange(ctx, ctx.Attacker, StatType.Evasion, 1);
        }
    }

    public class PassiveMoveScriptTwelve : MoveScript
    {
    }

    public class PassiveMoveScriptThirteen : MoveScript
    {
    }

    public class RaiseAttackSpeed : MoveScript
    {
        public override void OnHit(MoveContext ctx)
        {
            StatStageMove.ApplyStatStageChange(ctx, ctx.Attacker, StatType.Attack, 1);
            StatStageMove.ApplyStatStageChange(ctx, ctx.Attacker, StatType.Speed, 1);
        }
    }

    public class PassiveMoveScriptFourteen : MoveScript
    {
    }

    public class FixedFortyDamage : MoveScript
    {
        /// <summary>
        /// Always 40, no matter the levels or stats.
        /// </summary>
        public override int FixedDamage(MoveContext ctx) => 40;
    }

    public class MinimizeDoubleDamage : MoveScript
    {
        public override float DamageModifier(MoveContext ctx)
        {
            // Doubles damage against a minimized target and uses a factor of 1 otherwise; a null
            // defender also gives 1.
            if (ctx.Defender != null && ctx.Defender.Minimized) return 2f;
            return 1f;
        }

        public override int ModifyAccuracy(MoveContext ctx)
        {
            // Returns 0 for a minimized target and -1 otherwise; the caller decides what each
            // value means for the accuracy check.
            if (ctx.Defender != null && ctx.Defender.Minimized) return 0;
            return -1;
        }
    }
}

namespace ExtraMoveScripts
{
    /// <summary>
    /// Adds nothing to MoveScripts2.RandomHitCountMove, like LegacyScriptOne.
    /// </summary>
    public class LegacyScriptTwo : MoveScripts2.RandomHitCountMove
    {
    }
}
