/*
 * Move behaviours as small MoveScript subclasses, each overriding only the hooks it needs: power
 * callbacks, try checks, hit and after-move effects, damage, accuracy and crit modifiers, hit
 * counts and semi-invulnerable checks. Every hook reads and changes the battle through one
 * MoveContext, which carries the attacker, defender, move, battle state and an event list. Results
 * reach the player only as events appended to ctx.Events, and a move stops either by OnTryMove
 * returning false or by setting ctx.Failed. Stat stage raises and drops all go through
 * StatStageMove.ApplyStatStageChange, and the empty subclasses keep every base hook unchanged.
 */
using System;
using TorvaNo.Battle;
using TorvaNo.Data;
using Localization;
using MoveEffects4;
using StatType = TorvaNo.Battle.StatType;

namespace MoveEffects2
{
    /// <summary>Doubles power each consecutive use, capped at 160.</summary>
    public class EscalatingPowerMove : MoveScript
    {
        /// <summary>
        /// Power doubles once per earlier consecutive use, starting from the move's Power, or 20
        /// when ctx.Move is null, and the 160 cap applies after the loop. Example: Power 40 with
        /// ConsecutiveMoveUses 2 gives 40, 80, 160, returned as 160. Power 10 with 3 uses gives 80,
        /// and Power 40 with 3 uses reaches 320 and is cut back to 160.
        /// </summary>
        public override int BasePowerCallback(MoveContext ctx)
        {
            int turnsUsed = ctx.Attacker.ConsecutiveMoveUses;
            int basePower = ctx.Move?.Power ?? 20;
            for (int i = 0; i < turnsUsed; i++) basePower *= 2;
            return Math.Min(160, basePower);
        }
    }

    /// <summary>Power 200 if another active Daldedor used Fusion Flare this turn.</summary>
    public class FusionFlareBoostMove : MoveScript
    {
        /// <summary>
        /// Every active slot on every side is scanned, empty slots are skipped, and the first
        /// qualifying partner ends the search with 200.
        /// </summary>
        public override int BasePowerCallback(MoveContext ctx)
        {
            // Check if any active Daldedor used Fusion Flare this turn
            foreach (var side in ctx.State.Sides)
            {
                foreach (var poke in side.ActiveSlots)
                {
                    // The attacker itself is skipped, so its own earlier use of the partner move
                    // never counts; a Daldedor must have moved this turn and have the partner move
                    // as its last move.
                    if (poke != null && !ReferenceEquals(poke, ctx.Attacker) && poke.MovedThisTurn && 
                        poke.LastMoveUsed == MoveId.FusionFlare)
                        return 200; // Double power
                }
            }
            // Reached when no other active Daldedor moved this turn with Fusion Flare as its last
            // move.
            return 0;
        }
    }

    /// <summary>Power 200 if another active Daldedor used Fusion Bolt this turn.</summary>
    public class FusionBoltBoostMove : MoveScript
    {
        /// <summary>
        /// Same rule as FusionFlareBoostMove, but the partner must have used Fusion Bolt as its
        /// last move this turn.
        /// </summary>
        public override int BasePowerCallback(MoveContext ctx)
        {
            // Check if any active Daldedor used Fusion Bolt this turn
            foreach (var side in ctx.State.Sides)
            {
                foreach (var poke in side.ActiveSlots)
                {
                    // The attacker itself never counts, and the partner must have both moved this
                    // turn and have Fusion Bolt as its last move.
                    if (poke != null && !ReferenceEquals(poke, ctx.Attacker) && poke.MovedThisTurn && 
                        poke.LastMoveUsed == MoveId.FusionBolt)
                        return 200; // Double power
                }
            }
            return 0;
        }
    }

    /// <summary>Delayed damage after 2 turns.</summary>
    public class FutureSightMove : MoveScript
    {
        /// <summary>
        /// Damage is worked out now, at the time of use, and stored per target slot, so the later
        /// hit uses the attacker's stats as they are at this moment.
        /// </summary>
        public override void OnHit(MoveContext ctx)
        {
            // With no target there is nothing to store damage against, so the move fails without
            // adding a message.
            if (ctx.Defender == null) { ctx.Failed = true; return; }
            
            // Get the target's side and slot for the delayed attack
            var targetSide = ctx.State.Sides[ctx.Defender.SideIndex];
            // The three FutureSight arrays on the target's side are all indexed by this slot, so
            // each slot holds at most one pending delayed attack.
            int targetPos = ctx.Defender.SlotIndex;
            
            // A pending attack already waiting on this slot blocks a second one, rather than
            // overwriting it.
            if (targetSide.FutureSightTurns[targetPos] > 0)
            {
                ctx.Events.Add(new MessageEvent { IsPlayer = ctx.Attacker.SideIndex == 0, SlotIndex = ctx.Attacker.SlotIndex, Message = "But it failed!" });
                ctx.Failed = true;
                return;
            }

            // Pre-calculate damage and store it in the FutureSight arrays
            int expectedDamage = ctx.Move.Power > 0 ? ctx.Move.Power : 120;
            // The move's Power, or 120 when Power is zero or negative, is passed to the damage
            // calculation as its last argument.
            int damage = DamageCalculator.CalcDamage(ctx.Attacker, ctx.Defender, ctx.Move, ctx.State, false, expectedDamage); 
            // Floored at 1 so a stored attack never carries zero damage.
            damage = Math.Max(1, damage);
            
            // Turns, damage and name are written together so the slot describes one complete
            // pending attack.
            targetSide.FutureSightTurns[targetPos] = 2;
            targetSide.FutureSightDamage[targetPos] = damage;
            // Any move using this script other than FutureSight is labelled Doom Desire, both here
            // and in the message below.
            targetSide.FutureSightMoveName[targetPos] = ctx.Move.MoveEnum == MoveId.FutureSight ? "Future Sight" : "Doom Desire";
            
            ctx.Events.Add(new MessageEvent { IsPlayer = ctx.Attacker.SideIndex == 0, SlotIndex = ctx.Attacker.SlotIndex,
                Message = ctx.Move.MoveEnum == MoveId.FutureSight ? $"{ctx.Attacker.DisplayName} foresaw an attack!" : $"{ctx.Attacker.DisplayName} chose Doom Desire as its destiny!" });
        }
    }

    /// <summary>Suppresses target's ability.</summary>
    public class GastroAcidMove : MoveScript
    {
        /// <summary>
        /// Sets the defender's GastroAcid flag unless its ability is Multitype, in which case the
        /// move fails with a message.
        /// </summary>
        public override void OnHit(MoveContext ctx)
        {
            var defender = ctx.Defender;
            
            // A Daldedor with Multitype cannot have its ability suppressed.
            if (defender.Ability == AbilityId.Multitype)
            {
                ctx.Events.Add(new MessageEvent { IsPlayer = ctx.Attacker.SideIndex == 0, SlotIndex = ctx.Attacker.SlotIndex, Message = "But it failed!" });
                ctx.Failed = true;
                return;
            }
            
            // Once set, this flag stays on the defender until other code clears it.
            defender.GastroAcid = true;
            ctx.Events.Add(new MessageEvent { IsPlayer = defender.SideIndex == 0, SlotIndex = defender.SlotIndex,
                Message = $"{defender.DisplayName}'s ability was suppressed!" });
        }
    }

    /// <summary>Always hits twice.</summary>
    public class DoubleHitMove : MoveScript
    {
        /// <summary>
        /// Two hits every time, whatever the context holds.
        /// </summary>
        public override int GetHitCount(MoveContext ctx) => 2;
    }

    /// <summary>
    /// Adds nothing, so every hook keeps MoveScript's behaviour.
    /// </summary>
    public class PassiveMove : MoveScript
    {
    }

    public class IdleMove : MoveScript
    {
    }

    /// <summary>Target weight-based base power.</summary>
    public class WeightPowerMove : MoveScript
    {
        /// <summary>
        /// Thresholds are checked from heaviest down and the first match wins. Example: weight 150
        /// fails the 200 check and passes 100, giving 100, weight 25 gives 60, and weight 9 falls
        /// through to 20.
        /// </summary>
        public override int BasePowerCallback(MoveContext ctx)
        {
            int weight = BattleUtils.GetEffectiveWeight(ctx.Defender);
            if (weight >= 200) return 120;
            if (weight >= 100) return 100;
            if (weight >= 50) return 80;
            if (weight >= 25) return 60;
            if (weight >= 10) return 40;
            return 20;
        }
    }

    public class VacantMove : MoveScript
    {
    }

    public class BlankMove : MoveScript
    {
    }

    /// <summary>Sets Gravity for 5 turns and grounds airborne Daldedor.</summary>
    public class GravityMove : MoveScript
    {
        /// <summary>
        /// While Gravity is already counting down the move fails, so using it again never resets
        /// the 5 turns.
        /// </summary>
        public override bool OnTryMove(MoveContext ctx)
        {
            if (ctx.State.GravityTurns > 0)
            {
                ctx.Events.Add(new MessageEvent { Message = "But it failed!" });
                return false;
            }
            return true;
        }

        public override void OnHit(MoveContext ctx)
        {
            // Gravity starts at 5 turns before any Daldedor is grounded below.
            ctx.State.GravityTurns = 5;
            ctx.Events.Add(new MessageEvent
            {
                IsPlayer = ctx.Attacker.SideIndex == 0,
                Message = StringDecryptor.GetString372()
            });
            // Covers every active Daldedor on both sides, the user included.
            foreach (var daldedor in ctx.State.GetAllActiveBySpeed(false))
            {
                // Magnet Rise and Telekinesis lift a Daldedor into the air, so both end at once
                // under Gravity.
                daldedor.MagnetRiseTurns = 0;
                // Magnet Rise and Telekinesis are ended outright by zeroing their turn counters,
                // with no message.
                daldedor.TelekineseTurns = 0;
                // Only Daldedor in the air partway through Fly, Bounce or Sky Drop are pulled down;
                // other charging moves are left alone.
                if (daldedor.IsCharging && daldedor.IsInvulnerable &&
                    (daldedor.ChargingMove == MoveId.Fly || daldedor.ChargingMove == MoveId.Bounce || daldedor.ChargingMove == MoveId.SkyDrop))
                {
                    // Charging, invulnerability and the charging move are cleared together, so
                    // nothing is left marking this Daldedor as mid-move in the air.
                    daldedor.IsCharging = false;
                    daldedor.IsInvulnerable = false;
                    daldedor.ChargingMove = MoveId.None;
                    ctx.Events.Add(new MessageEvent
                    {
                        IsPlayer = daldedor.SideIndex == 0,
                        SlotIndex = daldedor.SlotIndex,
                        Message = daldedor.DisplayName + StringDecryptor.GetString373()
                    });
                }
            }
        }
    }

    /// <summary>Lowers target's Atk by 1.</summary>
    public class AttackDropMove : MoveScript
    {
        public override void OnHit(MoveContext ctx)
        {
            // One stage off the defender's Attack, applied through the shared stat stage helper.
            StatStageMove.ApplyStatStageChange(ctx, ctx.Defender, StatType.Attack, -1);
        }
    }

    /// <summary>Raises user's Atk and SpA by 1, or by 2 in sun.</summary>
    public class SunBoostMove : MoveScript
    {
        public override void OnHit(MoveContext ctx)
        {
            // Example: in sun both Attack and SpAttack rise by 2, and in any other weather,
            // including none, each rises by 1.
            int stages = BattleUtils.GetEffectiveWeather(ctx.State) == Weather.Sun ? 2 : 1;
            StatStageMove.ApplyStatStageChange(ctx, ctx.Attacker, StatType.Attack, stages);
            StatStageMove.ApplyStatStageChange(ctx, ctx.Attacker, StatType.SpAttack, stages);
        }
    }

    /// <summary>Activates Grudge on the user.</summary>
    public class GrudgeMove : MoveScript
    {
        public override void OnHit(MoveContext ctx)
        {
            BattleDaldedor attacker = ctx.Attacker;
            // Only the flag is set here, so whatever Grudge does is applied by code that reads
            // GrudgeActive.
            attacker.GrudgeActive = true;
            ctx.Events.Add(new MessageEvent
            {
                IsPlayer = attacker.SideIndex == 0,
                SlotIndex = attacker.SlotIndex,
                Message = attacker.DisplayName + StringDecryptor.GetString374()
            });
        }
    }

    /// <summary>Averages Def and SpD between user and target.</summary>
    public class GuardShareMove : MoveScript
    {
        /// <summary>
        /// Both Daldedor end with the same Defense and the same SpDefense, each the average of the
        /// two current battle stats.
        /// </summary>
        public override void OnHit(MoveContext ctx)
        {
            BattleDaldedor attacker = ctx.Attacker;
            BattleDaldedor defender = ctx.Defender;
            // Integer division rounds down, so Defenses of 101 and 150 give (101 + 150) / 2 = 125
            // for both.
            int defense = (attacker.GetBattleStat(StatType.Defense) + defender.GetBattleStat(StatType.Defense)) / 2;
            int spDefense = (attacker.GetBattleStat(StatType.SpDefense) + defender.GetBattleStat(StatType.SpDefense)) / 2;
            attacker.SetBattleStat(StatType.Defense, defense);
            defender.SetBattleStat(StatType.Defense, defense);
            attacker.SetBattleStat(StatType.SpDefense, spDefense);
            defender.SetBattleStat(StatType.SpDefense, spDefense);
            ctx.Events.Add(new MessageEvent
            {
                IsPlayer = attacker.SideIndex == 0,
                SlotIndex = attacker.SlotIndex,
                Message = attacker.DisplayName + StringDecryptor.GetString375()
            });
        }
    }

    /// <summary>Swaps Def and SpD stages between user and target.</summary>
    public class GuardSwapMove : MoveScript
    {
        /// <summary>
        /// Only the Def and SpD stages trade places, and every other stage stays where it was.
        /// </summary>
        public override void OnHit(MoveContext ctx)
        {
            BattleDaldedor attacker = ctx.Attacker;
            BattleDaldedor defender = ctx.Defender;
            (attacker.DefStage, defender.DefStage) = (defender.DefStage, attacker.DefStage);
            (attacker.SpDStage, defender.SpDStage) = (defender.SpDStage, attacker.SpDStage);
            ctx.Events.Add(new MessageEvent
            {
                IsPlayer = attacker.SideIndex == 0,
                SlotIndex = attacker.SlotIndex,
                Message = attacker.DisplayName + StringDecryptor.GetString376()
            });
        }
    }

    public class UnusedMove : MoveScript
    {
    }

    /// <summary>Hits targets in the air and deals double damage to them.</summary>
    public class SemiInvulnerableHitMove : MoveScript
    {
        /// <summary>
        /// Only Fly and Bounce count, so a defender charging Sky Drop or any other move is not
        /// reachable through this check.
        /// </summary>
        public override bool CanHitSemiInvulnerable(MoveContext ctx)
        {
            return ctx.Defender.ChargingMove == MoveId.Fly || ctx.Defender.ChargingMove == MoveId.Bounce;
        }

        /// <summary>
        /// Doubling needs the defender to be invulnerable as well as charging Fly or Bounce, so a
        /// charging defender that is not invulnerable takes normal damage.
        /// </summary>
        public override float DamageModifier(MoveContext ctx)
        {
            if (ctx.Defender != null && ctx.Defender.IsInvulnerable &&
                (ctx.Defender.ChargingMove == MoveId.Fly || ctx.Defender.ChargingMove == MoveId.Bounce))
                return 2.0f;
            return 1.0f;
        }
    }

    /// <summary>More powerful the slower the user is than the target.</summary>
    public class GyroBallMove : MoveScript
    {
        /// <summary>
        /// Both speeds are floored at 1 so the division below never divides by zero.
        /// </summary>
        public override int BasePowerCallback(MoveContext ctx)
        {
            int userSpeed = Math.Max(1, ctx.Attacker.GetEffectiveSpeed(ctx.State));
            int targetSpeed = Math.Max(1, ctx.Defender.GetEffectiveSpeed(ctx.State));
            // Multiplication happens before division. Example: target speed 200 and user speed 50
            // give 1 + 5000 / 50 = 101; target 400 and user 50 give 201, capped at 150; target 50
            // and user 200 give 1 + 1250 / 200 = 7.
            int power = Math.Min(150, 1 + 25 * targetSpeed / userSpeed);
            return Math.Max(1, power);
        }
    }

    /// <summary>Sets hail for 5 turns (8 with Icy Rock).</summary>
    public class HailMove : MoveScript
    {
        /// <summary>
        /// Replaces whatever weather is active, with no check for an existing weather.
        /// </summary>
        public override void OnHit(MoveContext ctx)
        {
            ctx.State.CurrentWeather = Weather.Hail;
            // Example: holding Icy Rock gives 8 turns of hail, and any other held item or none
            // gives 5.
            ctx.State.WeatherTurns = ctx.Attacker.HeldItem == ItemId.IcyRock ? 8 : 5;
            ctx.Events.Add(new MessageEvent
            {
                IsPlayer = ctx.Attacker.SideIndex == 0,
                Message = StringDecryptor.GetString377()
            });
        }
    }

    /// <summary>Lowers user's Speed by 1 after the move.</summary>
    public class SpeedDropMove : MoveScript
    {
        /// <summary>
        /// Runs after the move has finished, and is skipped when the user has fainted by then.
        /// </summary>
        public override void OnAfterMove(MoveContext ctx)
        {
            if (ctx.Attacker.IsFainted) return;
            StatStageMove.ApplyStatStageChange(ctx, ctx.Attacker, StatType.Speed, -1);
        }
    }

    /// <summary>Raises user's Def by 1.</summary>
    public class DefenseRaiseMove : MoveScript
    {
        public override void OnHit(MoveContext ctx)
        {
            // One stage on the user's Defense, applied through the shared stat stage helper.
            StatStageMove.ApplyStatStageChange(ctx, ctx.Attacker, StatType.Defense, 1);
        }
    }

    /// <summary>Resets all stat stages of every active Daldedor.</summary>
    public class StatResetMove : MoveScript
    {
        /// <summary>
        /// All seven stat stages of each active Daldedor on both sides are set to 0, while
        /// CritStage is left untouched.
        /// </summary>
        public override void OnHit(MoveContext ctx)
        {
            foreach (var daldedor in ctx.State.GetAllActiveBySpeed(false))
            {
                daldedor.SetStage(StatType.Attack, 0);
                daldedor.SetStage(StatType.Defense, 0);
                daldedor.SetStage(StatType.SpAttack, 0);
                daldedor.SetStage(StatType.SpDefense, 0);
                daldedor.SetStage(StatType.Speed, 0);
                daldedor.SetStage(StatType.Accuracy, 0);
                daldedor.SetStage(StatType.Evasion, 0);
            }
            ctx.Events.Add(new MessageEvent
            {
                IsPlayer = ctx.Attacker.SideIndex == 0,
                Message = StringDecryptor.GetString378()
            });
        }
    }

    public class QuietMove : MoveScript
    {
    }

    public class SilentMove : MoveScript
    {
    }

    public class DormantMove : MoveScript
    {
    }

    /// <summary>Cures the status of the user's whole team; sound version spares active Soundproof Daldedor.</summary>
    public class HealBellMove : MoveScript
    {
        /// <summary>
        /// The whole team list of the user's side is walked, benched members included, and a single
        /// opening message is chosen by whether the move counts as a sound move.
        /// </summary>
        public override void OnHit(MoveContext ctx)
        {
            BattleDaldedor attacker = ctx.Attacker;
            BattleSide side = ctx.State.Sides[attacker.SideIndex];
            bool isSound = BattleUtils.IsSoundMove(ctx.Move);
            ctx.Events.Add(new MessageEvent
            {
                IsPlayer = attacker.SideIndex == 0,
                SlotIndex = attacker.SlotIndex,
                Message = isSound ? StringDecryptor.GetString380() : StringDecryptor.GetString379()
            });

            foreach (DaldedorInstance member in side.Team)
            {
                // Members with no status produce no event.
                if (member.Status == StatusCondition.None) continue;

                bool soundproofed = false;
                if (isSound)
                {
                    // Soundproof is only checked on Daldedor in active slots, so a benched member
                    // with that ability is still cured.
                    foreach (var active in side.ActiveSlots)
                    {
                        // Active Daldedor are matched to team members by Instance reference, not
                        // by name or species.
                        if (active != null && ReferenceEquals(active.Instance, member) && active.Ability == AbilityId.Soundproof)
                        {
                            soundproofed = true;
                            break;
                        }
                    }
                }

                if (!soundproofed)
                {
                    StatusCondition oldStatus = member.Status;
                    member.Status = StatusCondition.None;
                    // Every cure event carries the attacker's side and slot, and DaldedorName
                    // tells which team member was cured, using the nickname when it is set.
                    ctx.Events.Add(new StatusEvent
                    {
                        IsPlayer = attacker.SideIndex == 0,
                        SlotIndex = attacker.SlotIndex,
                        Status = oldStatus,
                        Cured = true,
                        DaldedorName = member.Nickname ?? member.SpeciesName
                    });
                }
            }
        }
    }

    /// <summary>Prevents the target from healing for 5 turns.</summary>
    public class HealBlockMove : MoveScript
    {
        /// <summary>
        /// Sets a 5-turn block on the defender, and fails with a message while a block is already
        /// running, so the count is never refreshed early.
        /// </summary>
        public override void OnHit(MoveContext ctx)
        {
            BattleDaldedor defender = ctx.Defender;
            if (defender.HealBlockTurns > 0)
            {
                ctx.Events.Add(new MessageEvent
                {
                    IsPlayer = ctx.Attacker.SideIndex == 0,
                    SlotIndex = ctx.Attacker.SlotIndex,
                    Message = "But it failed!"
                });
                return;
            }
            defender.HealBlockTurns = 5;
            ctx.Events.Add(new MessageEvent
            {
                IsPlayer = defender.SideIndex == 0,
                SlotIndex = defender.SlotIndex,
                Message = defender.DisplayName + StringDecryptor.GetString381()
            });
        }
    }

    /// <summary>User faints and heals the incoming replacement; fails with no healthy teammate.</summary>
    public class HealingWishMove : MoveScript
    {
        /// <summary>
        /// The user faints on purpose, so the move only goes ahead when some other team member
        /// still has HP above 0.
        /// </summary>
        public override void OnHit(MoveContext ctx)
        {
            BattleDaldedor attacker = ctx.Attacker;
            BattleSide side = ctx.State.Sides[attacker.SideIndex];
            bool hasReplacement = false;
            for (int i = 0; i < side.Team.Count; i++)
            {
                // The user's own instance is excluded by reference, so the user's own HP never
                // counts as a replacement.
                if (side.Team[i].CurrentHp > 0 && !ReferenceEquals(side.Team[i], attacker.Instance))
                {
                    hasReplacement = true;
                    break;
                }
            }

            if (!hasReplacement)
            {
                ctx.Events.Add(new MessageEvent
                {
                    IsPlayer = attacker.SideIndex == 0,
                    SlotIndex = attacker.SlotIndex,
                    Message = "But it failed!"
                });
                ctx.Failed = true;
                return;
            }

            // The pending flag is set on the side before the user faints, and is left for other
            // code to act on.
            side.HealingWishPending = true;
            // Damage equal to the current HP brings the user to 0.
            attacker.ApplyDamage(attacker.CurrentHp);
            ctx.Events.Add(new DamageEvent
            {
                IsPlayer = attacker.SideIndex == 0,
                SlotIndex = attacker.SlotIndex,
                Damage = attacker.MaxHp,
                NewHp = 0,
                MaxHp = attacker.MaxHp
            });
        }
    }

    /// <summary>Heals the user by half its max HP.</summary>
    public class HalfHealMove : MoveScript
    {
        /// <summary>
        /// A user already at or above max HP fails and gets a message, with no heal event.
        /// </summary>
        public override void OnHit(MoveContext ctx)
        {
            BattleDaldedor attacker = ctx.Attacker;
            if (attacker.CurrentHp >= attacker.MaxHp)
            {
                ctx.Events.Add(new MessageEvent
                {
                    IsPlayer = attacker.SideIndex == 0,
                    SlotIndex = attacker.SlotIndex,
                    Message = attacker.DisplayName + StringDecryptor.GetString382()
                });
                ctx.Failed = true;
                return;
            }

            // Half of max HP, rounded down and at least 1. Example: MaxHp 201 gives 100, and MaxHp
            // 1 gives 1.
            int amount = Math.Max(1, attacker.MaxHp / 2);
            // The event below reports what Heal returns, not the amount that was requested.
            int healed = attacker.Heal(amount);
            ctx.Events.Add(new HealEvent
            {
                IsPlayer = attacker.SideIndex == 0,
                SlotIndex = attacker.SlotIndex,
                Amount = healed,
                NewHp = attacker.CurrentHp,
                MaxHp = attacker.MaxHp
            });
            ctx.Events.Add(new MessageEvent
            {
                IsPlayer = attacker.SideIndex == 0,
                SlotIndex = attacker.SlotIndex,
                Message = attacker.DisplayName + StringDecryptor.GetString383()
            });
        }
    }

    /// <summary>Heals the target by half its max HP.</summary>
    public class HealTargetMove : MoveScript
    {
        /// <summary>
        /// With no target the method returns quietly, adding no event and leaving ctx.Failed unset.
        /// </summary>
        public override void OnHit(MoveContext ctx)
        {
            BattleDaldedor defender = ctx.Defender;
            if (defender == null) return;

            if (defender.CurrentHp >= defender.MaxHp)
            {
                ctx.Events.Add(new MessageEvent
                {
                    IsPlayer = defender.SideIndex == 0,
                    SlotIndex = defender.SlotIndex,
                    Message = defender.DisplayName + StringDecryptor.GetString382()
                });
                ctx.Failed = true;
                return;
            }

            int amount = Math.Max(1, defender.MaxHp / 2);
            int healed = defender.Heal(amount);
            ctx.Events.Add(new HealEvent
            {
                IsPlayer = defender.SideIndex == 0,
                SlotIndex = defender.SlotIndex,
                Amount = healed,
                NewHp = defender.CurrentHp,
                MaxHp = defender.MaxHp
            });
            // The closing message is attached to the attacker's side and slot, while the heal
            // event belongs to the defender.
            ctx.Events.Add(new MessageEvent
            {
                IsPlayer = ctx.Attacker.SideIndex == 0,
                SlotIndex = ctx.Attacker.SlotIndex,
                Message = defender.DisplayName + StringDecryptor.GetString384()
            });
        }
    }

    public class StillMove : MoveScript
    {
    }

    /// <summary>Swaps all stat stages between user and target.</summary>
    public class HeartSwapMove : MoveScript
    {
        /// <summary>
        /// All eight stages trade places, including CritStage, which StatResetMove does not touch.
        /// </summary>
        public override void OnHit(MoveContext ctx)
        {
            BattleDaldedor attacker = ctx.Attacker;
            BattleDaldedor defender = ctx.Defender;
            (attacker.AtkStage, defender.AtkStage) = (defender.AtkStage, attacker.AtkStage);
            (attacker.DefStage, defender.DefStage) = (defender.DefStage, attacker.DefStage);
            (attacker.SpAStage, defender.SpAStage) = (defender.SpAStage, attacker.SpAStage);
            (attacker.SpDStage, defender.SpDStage) = (defender.SpDStage, attacker.SpDStage);
            (attacker.SpeStage, defender.SpeStage) = (defender.SpeStage, attacker.SpeStage);
            (attacker.AccuracyStage, defender.AccuracyStage) = (defender.AccuracyStage, attacker.AccuracyStage);
            (attacker.EvasionStage, defender.EvasionStage) = (defender.EvasionStage, attacker.EvasionStage);
            (attacker.CritStage, defender.CritStage) = (defender.CritStage, attacker.CritStage);
            ctx.Events.Add(new MessageEvent
            {
                IsPlayer = attacker.SideIndex == 0,
                SlotIndex = attacker.SlotIndex,
                Message = attacker.DisplayName + StringDecryptor.GetString385()
            });
        }
    }

    public class EmptyMoveTwo : MoveScript
    {
    }
}

namespace MoveEffects3
{
    /// <summary>More powerful the heavier user is than target; double damage and sure hit on minimized targets.</summary>
    public class WeightRatioMove : MoveScript
    {
        /// <summary>
        /// Integer division of user weight by target weight, with the target floored at 1. Example:
        /// 300 / 100 = 3 gives 80, 450 / 100 = 4 gives 100, and 199 / 100 = 1 falls through to 40.
        /// </summary>
        public override int BasePowerCallback(MoveContext ctx)
        {
            int userWeight = BattleUtils.GetEffectiveWeight(ctx.Attacker);
            int targetWeight = BattleUtils.GetEffectiveWeight(ctx.Defender);
            int ratio = userWeight / Math.Max(1, targetWeight);
            
            if (ratio >= 5) return 120;
            if (ratio >= 4) return 100;
            if (ratio >= 3) return 80;
            if (ratio >= 2) return 60;
            return 40;
        }

        /// <summary>
        /// Damage is doubled against a minimized target, and a null defender gives 1.0.
        /// </summary>
        public override float DamageModifier(MoveContext ctx)
        {
            if (ctx.Defender != null && ctx.Defender.Minimized)
                return 2.0f;
            return 1.0f;
        }

        /// <summary>
        /// Returns 0 for a minimized target, the same value WeatherAccuracyMove returns in rain,
        /// and -1 otherwise, as that method does outside rain and sun.
        /// </summary>
        public override int ModifyAccuracy(MoveContext ctx)
        {
            if (ctx.Defender != null && ctx.Defender.Minimized)
                return 0;
            return -1;
        }
    }

    /// <summary>Fails in single battles; otherwise puts a volatile on the target.</summary>
    public class SingleBattleVolatileMove : MoveScript
    {
        /// <summary>
        /// Uses the same format check as the user-volatile variant, so the move fails whenever each
        /// side has one active Daldedor or fewer.
        /// </summary>
        public override bool OnTryMove(MoveContext ctx)
        {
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
            BattleDaldedor defender = ctx.Defender;
            // The volatile goes on the target, and the message is attached to the target's side
            // and slot.
            defender.AddVolatile(StringDecryptor.GetString386());
            ctx.Events.Add(new MessageEvent
            {
                IsPlayer = defender.SideIndex == 0,
                SlotIndex = defender.SlotIndex,
                Message = ctx.Attacker.DisplayName + StringDecryptor.GetString387() + defender.DisplayName + StringDecryptor.GetString290()
            });
        }
    }

    /// <summary>Double power against a statused target.</summary>
    public class StatusedTargetPowerMove : MoveScript
    {
        /// <summary>
        /// Example: a Power 65 move against a poisoned or burned target returns 130, and against a
        /// target with no status it returns 0.
        /// </summary>
        public override int BasePowerCallback(MoveContext ctx)
        {
            if (ctx.Defender.Instance.Status != StatusCondition.None)
                return ctx.Move.Power * 2;
            return 0;
        }
    }

    /// <summary>Power 60; type derived from the user's IVs.</summary>
    public class HiddenPowerMove : MoveScript
    {
        /// <summary>
        /// Sixteen types in a fixed order, read by the index computed in OnModifyMove, so
        /// reordering them changes which type each IV spread gives.
        /// </summary>
        private static readonly DaldedorType[] HiddenPowerTypes =
        {
            DaldedorType.Fighting, DaldedorType.Flying, DaldedorType.Poison, DaldedorType.Ground,
            DaldedorType.Rock, DaldedorType.Bug, DaldedorType.Ghost, DaldedorType.Steel,
            DaldedorType.Fire, DaldedorType.Water, DaldedorType.Grass, DaldedorType.Electric,
            DaldedorType.Psychic, DaldedorType.Ice, DaldedorType.Dragon, DaldedorType.Dark
        };

        /// <summary>
        /// The power stays at 60 whatever the IVs are, and only the type varies.
        /// </summary>
        public override int BasePowerCallback(MoveContext ctx)
        {
            return 60;
        }

        public override void OnModifyMove(MoveContext ctx)
        {
            // A missing instance or IV block falls back to Dark.
            StatBlock ivs = ctx.Attacker.Instance?.IVs;
            if (ivs == null)
            {
                ctx.MoveTypeOverride = DaldedorType.Dark;
                return;
            }

            // Only the lowest bit of each IV is used, so 31 and 1 count the same, as do 30 and 0.
            int hp = ivs.Hp & 1;
            int attack = ivs.Attack & 1;
            int defense = ivs.Defense & 1;
            int speed = ivs.Speed & 1;
            int spAttack = ivs.SpAttack & 1;
            int spDefense = ivs.SpDefense & 1;
            // The bits make a number from 0 to 63, with Speed weighted before SpAttack, which is
            // scaled to 0–15. Example: all even gives 0, Fighting; all odd gives 63 * 15 / 63 =
            // 15, Dark; HP, Attack and Defense odd give 7 * 15 / 63 = 1, Flying.
            int typeIndex = (hp + 2 * attack + 4 * defense + 8 * speed + 16 * spAttack + 32 * spDefense) * 15 / 63;
            ctx.MoveTypeOverride = HiddenPowerTypes[typeIndex];
        }
    }

    /// <summary>High critical hit ratio.</summary>
    public class HighCritRatioMove : MoveScript
    {
        public override int ModifyCritRatio(MoveContext ctx)
        {
            return 1;
        }
    }

    /// <summary>Raises user's Atk and accuracy by 1.</summary>
    public class AttackAccuracyRaiseMove : MoveScript
    {
        public override void OnHit(MoveContext ctx)
        {
            // Two separate calls, Attack first and then Accuracy, each going through the shared
            // helper.
            StatStageMove.ApplyStatStageChange(ctx, ctx.Attacker, StatType.Attack, 1);
            StatStageMove.ApplyStatStageChange(ctx, ctx.Attacker, StatType.Accuracy, 1);
        }
    }

    public class NullMove : MoveScript
    {
    }

    /// <summary>Raises user's Atk by 1.</summary>
    public class AttackRaiseMove : MoveScript
    {
        public override void OnHit(MoveContext ctx)
        {
            // One stage on the user's Attack, applied through the shared stat stage helper.
            StatStageMove.ApplyStatStageChange(ctx, ctx.Attacker, StatType.Attack, 1);
        }
    }

    /// <summary>Never misses in rain, 50 accuracy in sun; hits targets in the air.</summary>
    public class WeatherAccuracyMove : MoveScript
    {
        /// <summary>
        /// Rain gives 0 and sun gives 50 from the effective weather, and any other weather gives
        /// -1.
        /// </summary>
        public override int ModifyAccuracy(MoveContext ctx)
        {
            Weather weather = BattleUtils.GetEffectiveWeather(ctx.State);
            if (weather == Weather.Rain) return 0;
            if (weather == Weather.Sun) return 50;
            return -1;
        }

        /// <summary>
        /// Same Fly or Bounce rule as SemiInvulnerableHitMove, but with no damage modifier, so a
        /// target hit this way takes normal damage.
        /// </summary>
        public override bool CanHitSemiInvulnerable(MoveContext ctx)
        {
            return ctx.Defender.ChargingMove == MoveId.Fly || ctx.Defender.ChargingMove == MoveId.Bounce;
        }
    }

    public class BareMove : MoveScript
    {
    }
}
