/*
 * Defines move behaviors as MoveScript subclasses, each overriding only the hooks it needs:
 * OnTryMove and OnTryHit to stop a move early, GetChargeCondition for two-turn moves,
 * BasePowerCallback, FixedDamage, DamageModifier, ModifyAccuracy and ModifyCritRatio to shape
 * damage, and OnHit, OnAfterHit and OnAfterMove to apply effects. Scripts report outcomes by
 * appending MessageEvent, StatChangeEvent, StatusEvent or NoEffectEvent objects to context.Events,
 * tagged with a slot and an IsPlayer flag that is true for side index 0. Failure paths usually set
 * context.Failed and return false or return early. StatStageMove.ApplyStatStageChange is the
 * shared helper several scripts call to change a stat stage and emit its events. Message text
 * comes from StringDecryptor getters concatenated with display names and values.
 */
using System;
using System.Collections.Generic;
using TorvaNo.Battle;
using TorvaNo.Data;
using Localization;

namespace MoveEffects4;

/// <summary>
/// Swaps the abilities of attacker and defender through OverrideAbility, refusing when either side
/// holds WonderGuard or Multitype.
/// </summary>
public class SkillSwapMove : MoveScript
{
    public override void OnHit(MoveContext context)
    {
        var attacker = context.Attacker;
        var defender = context.Defender;
        // Any one of the four checks blocks the swap, so a WonderGuard attacker fails just as a
        // Multitype defender does; the failure message is attributed to the attacker's slot.
        if (attacker.Ability == AbilityId.WonderGuard || defender.Ability == AbilityId.WonderGuard
            || attacker.Ability == AbilityId.Multitype || defender.Ability == AbilityId.Multitype)
        {
            context.Events.Add(new MessageEvent
            {
                IsPlayer = attacker.SideIndex == 0,
                SlotIndex = attacker.SlotIndex,
                Message = StringDecryptor.GetString284()
            });
            context.Failed = true;
            return;
        }

        // Both abilities are read into locals before either override is written, so the swap stays
        // correct even if Ability reports OverrideAbility once it is set.
        var attackerAbility = attacker.Ability;
        var defenderAbility = defender.Ability;
        attacker.OverrideAbility = defenderAbility;
        defender.OverrideAbility = attackerAbility;

        context.Events.Add(new MessageEvent
        {
            IsPlayer = attacker.SideIndex == 0,
            SlotIndex = attacker.SlotIndex,
            Message = attacker.DisplayName + StringDecryptor.GetString474() + defender.DisplayName + StringDecryptor.GetString290()
        });
    }
}

/// <summary>
/// Two-turn move whose charge turn raises the attacker's Defense by one stage.
/// </summary>
public class SkullBashMove : MoveScript
{
    public override MoveCondition GetChargeCondition(MoveContext context)
    {
        var condition = new MoveCondition
        {
            IsInvulnerable = false,
            ChargeMessage = context.Attacker.DisplayName + StringDecryptor.GetString475()
        };
        // The boost is attached as a callback rather than applied here, so it happens whenever the
        // caller invokes OnChargeStart, not when the condition is built.
        condition.OnChargeStart = RaiseDefenseOnChargeStart;
        return condition;
    }

    /// <summary>
    /// Unlike StatStageMove.ApplyStatStageChange, this emits only a StatChangeEvent and only when
    /// ApplyStatChange reports a nonzero change; a blocked boost produces no event and no message.
    /// </summary>
    private static void RaiseDefenseOnChargeStart(MoveContext context)
    {
        var attacker = context.Attacker;
        int applied = attacker.ApplyStatChange(StatType.Defense, 1);
        if (applied != 0)
        {
            context.Events.Add(new StatChangeEvent
            {
                IsPlayer = attacker.SideIndex == 0,
                SlotIndex = attacker.SlotIndex,
                Stat = StringDecryptor.GetString476(),
                Stages = applied,
                DaldedorName = attacker.DisplayName
            });
        }
    }
}

/// <summary>
/// Two-turn move that stays hittable while charging and returns 1 from ModifyCritRatio.
/// </summary>
public class RazorWindMove : MoveScript
{
    public override MoveCondition GetChargeCondition(MoveContext context)
    {
        return new MoveCondition
        {
            IsInvulnerable = false,
            ChargeMessage = context.Attacker.DisplayName + StringDecryptor.GetString477()
        };
    }

    public override int ModifyCritRatio(MoveContext context)
    {
        return 1;
    }
}

/// <summary>
/// The charge makes the attacker invulnerable and locks it into SkyDrop; Defender?.DisplayName
/// yields null when there is no defender, which string concatenation treats as empty, so the
/// message still builds.
/// </summary>
public class SkyDropMove : MoveScript
{
    public override MoveCondition GetChargeCondition(MoveContext context)
    {
        return new MoveCondition
        {
            IsInvulnerable = true,
            ChargeMessage = context.Attacker.DisplayName + StringDecryptor.GetString478() + context.Defender?.DisplayName + StringDecryptor.GetString479(),
            LockMove = MoveId.SkyDrop
        };
    }
}

public class SemiInvulnerableStrikeMove : MoveScript
{
    /// <summary>
    /// Returns false for a defender charging any other move, such as Dig or Dive, or not charging
    /// at all.
    /// </summary>
    public override bool CanHitSemiInvulnerable(MoveContext context)
    {
        // Check if defender is using Fly or Bounce
        return context.Defender.ChargingMove == MoveId.Fly || context.Defender.ChargingMove == MoveId.Bounce;
    }
}

/// <summary>
/// Overrides no hooks, so every behavior comes from the MoveScript defaults; BasicMove,
/// StandardMove, DefaultMove and the other empty classes below work the same way.
/// </summary>
public class PlainMove : MoveScript
{
}

public class HighCritMove : MoveScript
{
    /// <summary>
    /// Returns 1 regardless of context, the same value RazorWindMove, CritBoostMove and
    /// CritRatioMove return.
    /// </summary>
    public override int ModifyCritRatio(MoveContext context)
    {
        return 1;
    }
}

public class PowderMove : MoveScript
{
    /// <summary>
    /// A Grass-type defender is rejected with a NoEffectEvent carrying a reason string and false is
    /// returned; GrassImmunityMove repeats this check exactly.
    /// </summary>
    public override bool OnTryHit(MoveContext context)
    {
        if (context.Defender.HasType(DaldedorType.Grass))
        {
            context.Events.Add(new NoEffectEvent
            {
                IsPlayer = context.Defender.SideIndex == 0,
                SlotIndex = context.Defender.SlotIndex,
                DaldedorName = context.Defender.DisplayName,
                Reason = StringDecryptor.GetString320()
            });
            return false;
        }

        return true;
    }
}

public class SleepTalkMove : MoveScript
{
    /// <summary>
    /// Moves OnHit never selects; a slot holding any of these is skipped when building the
    /// candidate list.
    /// </summary>
    private static readonly HashSet<MoveId> ExcludedMoves = new HashSet<MoveId>
    {
        MoveId.SleepTalk,
        MoveId.Assist,
        MoveId.Metronome,
        MoveId.MirrorMove,
        MoveId.Copycat,
        MoveId.MeFirst,
        MoveId.FocusPunch,
        MoveId.Uproar,
        MoveId.Bide,
        MoveId.Sketch,
        MoveId.Fly,
        MoveId.Dig,
        MoveId.Dive,
        MoveId.Bounce,
        MoveId.ShadowForce,
        MoveId.SolarBeam,
        MoveId.RazorWind,
        MoveId.SkyAttack,
        MoveId.SkullBash,
        MoveId.FreezeShock,
        MoveId.IceBurn
    };

    /// <summary>
    /// Fails, setting Failed and returning false, unless the attacker's own status is Sleep.
    /// </summary>
    public override bool OnTryMove(MoveContext context)
    {
        if (context.Attacker.Instance.Status != StatusCondition.Sleep)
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

    /// <summary>
    /// Collects the indices of the attacker's non-null slots whose move is neither SleepTalk nor
    /// excluded, picks one at random, announces it, then runs it through the processor with the
    /// original targets. Example: slots [Tackle, SleepTalk, Fly, null] leave only index 0, so
    /// Tackle is chosen every time.
    /// </summary>
    public override void OnHit(MoveContext context)
    {
        var attacker = context.Attacker;
        var usableIndices = new List<int>();
        for (int i = 0; i < attacker.Instance.Moves.Length; i++)
        {
            var moveSlot = attacker.Instance.Moves[i];
            if (moveSlot != null && moveSlot.MoveEnum != MoveId.SleepTalk && !ExcludedMoves.Contains(moveSlot.MoveEnum))
            {
                usableIndices.Add(i);
            }
        }

        // With no eligible slot the move fails with a message instead of picking.
        if (usableIndices.Count == 0)
        {
            context.Events.Add(new MessageEvent
            {
                IsPlayer = attacker.SideIndex == 0,
                SlotIndex = attacker.SlotIndex,
                Message = StringDecryptor.GetString284()
            });
            context.Failed = true;
            return;
        }

        // Indices are stored rather than slots so ExecuteMove receives the real slot position
        // alongside the chosen MoveId.
        int chosenIndex = usableIndices[BattleUtils.RandomInt(0, usableIndices.Count - 1)];
        var chosenSlot = attacker.Instance.Moves[chosenIndex];
        context.Events.Add(new MessageEvent
        {
            IsPlayer = attacker.SideIndex == 0,
            SlotIndex = attacker.SlotIndex,
            Message = attacker.DisplayName + StringDecryptor.GetString319() + chosenSlot.MoveName + StringDecryptor.GetString290()
        });

        // Without a processor only the announcement is emitted and the chosen move is not run;
        // with one, its events are appended after the announcement so they stay in order.
        if (context.Processor != null)
        {
            var moveEvents = context.Processor.ExecuteMove(context.Attacker, chosenIndex, context.Targets, chosenSlot.MoveEnum);
            context.Events.AddRange(moveEvents);
        }
    }
}

public class BasicMove : MoveScript
{
}

public class StandardMove : MoveScript
{
}

public class DefaultMove : MoveScript
{
}

public class SmackDownMove : MoveScript
{
    public override bool CanHitSemiInvulnerable(MoveContext context)
    {
        // Check if defender is using Fly or Bounce
        return context.Defender.ChargingMove == MoveId.Fly || context.Defender.ChargingMove == MoveId.Bounce;
    }

    public override void OnHit(MoveContext context)
    {
        var target = context.Defender;
        // A fainted or already grounded target gets no effect and no message, so repeat hits are
        // silent.
        if (target.IsFainted || target.SmackedDown)
        {
            return;
        }

        // Clear all semi-invulnerable states
        if (target.IsCharging)
        {
            // Only Fly and Bounce charges are cancelled; a target charging any other move keeps
            // IsCharging and IsInvulnerable as they were.
            if (target.ChargingMove == MoveId.Fly || target.ChargingMove == MoveId.Bounce)
            {
                target.IsCharging = false;
                target.IsInvulnerable = false;
                target.ChargingMove = MoveId.None;
            }
        }

        // Grounding sets the flag, zeroes MagnetRiseTurns and removes a volatile named by a
        // looked-up string, whether or not the target was charging.
        target.SmackedDown = true;
        target.MagnetRiseTurns = 0;
        target.RemoveVolatile(StringDecryptor.GetString480());

        context.Events.Add(new MessageEvent
        {
            IsPlayer = target.SideIndex == 0,
            SlotIndex = target.SlotIndex,
            Message = target.DisplayName + StringDecryptor.GetString481()
        });
    }
}

public class FacadeMove : MoveScript
{
    /// <summary>
    /// Returns double the move's listed Power when the defender is paralyzed, e.g. 70 becomes 140,
    /// and 0 otherwise.
    /// </summary>
    public override int BasePowerCallback(MoveContext context)
    {
        if (context.Defender.Instance.Status == StatusCondition.Paralysis)
        {
            return context.Move.Power * 2;
        }

        return 0;
    }

    /// <summary>
    /// A paralyzed defender has its status reset to None before the cure StatusEvent, which still
    /// names Paralysis, and the follow-up message are queued.
    /// </summary>
    public override void OnAfterHit(MoveContext context)
    {
        var defender = context.Defender;
        if (defender.Instance.Status == StatusCondition.Paralysis)
        {
            defender.Instance.Status = StatusCondition.None;
            context.Events.Add(new StatusEvent
            {
                IsPlayer = defender.SideIndex == 0,
                SlotIndex = defender.SlotIndex,
                Status = StatusCondition.Paralysis,
                Cured = true,
                DaldedorName = defender.DisplayName
            });
            context.Events.Add(new MessageEvent
            {
                IsPlayer = defender.SideIndex == 0,
                SlotIndex = defender.SlotIndex,
                Message = defender.DisplayName + StringDecryptor.GetString482()
            });
        }
    }
}

public class WaitMove : MoveScript
{
}

public class AccuracyDropMove : MoveScript
{
    /// <summary>
    /// Lowers the defender's Accuracy by one stage through the shared helper, which also emits the
    /// success or failure events.
    /// </summary>
    public override void OnHit(MoveContext context)
    {
        StatStageMove.ApplyStatStageChange(context, context.Defender, StatType.Accuracy, -1);
    }
}

public class ShellMove : MoveScript
{
}

public class VolatileBuffMove : MoveScript
{
    /// <summary>
    /// Adds a volatile keyed by a looked-up string to the attacker, and the message is emitted on
    /// every hit.
    /// </summary>
    public override void OnHit(MoveContext context)
    {
        var attacker = context.Attacker;
        attacker.AddVolatile(StringDecryptor.GetString483());
        context.Events.Add(new MessageEvent
        {
            IsPlayer = attacker.SideIndex == 0,
            SlotIndex = attacker.SlotIndex,
            Message = attacker.DisplayName + StringDecryptor.GetString484()
        });
    }
}

public class DreamEaterMove : MoveScript
{
    /// <summary>
    /// Fails with Failed set unless the attacker's status is Sleep, the same check
    /// SleepTalkMove.OnTryMove makes.
    /// </summary>
    public override bool OnTryMove(MoveContext context)
    {
        if (context.Attacker.Instance.Status != StatusCondition.Sleep)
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

public class SoakMove : MoveScript
{
    public override void OnHit(MoveContext context)
    {
        var defender = context.Defender;
        // Assigns a new single-element array, replacing any earlier OverrideTypes value with Water
        // alone.
        defender.OverrideTypes = new[] { DaldedorType.Water };
        context.Events.Add(new MessageEvent
        {
            IsPlayer = defender.SideIndex == 0,
            SlotIndex = defender.SlotIndex,
            Message = defender.DisplayName + StringDecryptor.GetString485()
        });
    }
}

public class SolarBeamMove : MoveScript
{
    /// <summary>
    /// In effective Sun this returns null instead of a charge condition; any other weather,
    /// including none, yields a non-invulnerable charge.
    /// </summary>
    public override MoveCondition GetChargeCondition(MoveContext context)
    {
        if (BattleUtils.GetEffectiveWeather(context.State) == Weather.Sun)
        {
            return null;
        }

        return new MoveCondition
        {
            IsInvulnerable = false,
            ChargeMessage = context.Attacker.DisplayName + StringDecryptor.GetString486()
        };
    }

    /// <summary>
    /// Halves listed Power in Rain, Sandstorm or Hail using integer division, e.g. 120 becomes 60
    /// and 75 becomes 37; any other weather returns 0.
    /// </summary>
    public override int BasePowerCallback(MoveContext context)
    {
        var weather = BattleUtils.GetEffectiveWeather(context.State);
        if (weather == Weather.Rain || weather == Weather.Sandstorm || weather == Weather.Hail)
        {
            return context.Move.Power / 2;
        }

        return 0;
    }
}

public class SonicBoomMove : MoveScript
{
    /// <summary>
    /// Returns 20 regardless of attacker, defender or stat stages.
    /// </summary>
    public override int FixedDamage(MoveContext context)
    {
        return 20;
    }
}

public class CritBoostMove : MoveScript
{
    public override int ModifyCritRatio(MoveContext context)
    {
        return 1;
    }
}

public class BareMove : MoveScript
{
}

public class SpikesMove : MoveScript
{
    public override bool OnTryMove(MoveContext context)
    {
        // With 3 or more layers already on the opposing side the move is refused with a message;
        // below that, OnHit adds one layer.
        if (context.State.GetOpposingSide(context.Attacker.SideIndex).SpikesLayers >= 3)
        {
            context.Events.Add(new MessageEvent
            {
                IsPlayer = context.Attacker.SideIndex == 0,
                SlotIndex = context.Attacker.SlotIndex,
                Message = StringDecryptor.GetString284()
            });
            return false;
        }

        return true;
    }

    public override void OnHit(MoveContext context)
    {
        var side = context.State.GetOpposingSide(context.Attacker.SideIndex);
        side.SpikesLayers++;
        // The side flag picks between two string pieces naming whose side got the hazard; the
        // message sets no SlotIndex, as it concerns a whole side.
        bool isPlayer = side.SideIndex == 0;
        context.Events.Add(new MessageEvent
        {
            IsPlayer = isPlayer,
            Message = StringDecryptor.GetString487() + (isPlayer ? StringDecryptor.GetString331() : StringDecryptor.GetString330()) + StringDecryptor.GetString333()
        });
    }
}

public class SpiteMove : MoveScript
{
    public override void OnHit(MoveContext context)
    {
        var defender = context.Defender;
        // Fails if the defender has no valid last-move index, negative such as -1 or past the end
        // of its move array, and next if that slot is empty or already at 0 PP.
        if (defender.LastMoveIndex < 0 || defender.LastMoveIndex >= defender.Instance.Moves.Length)
        {
            context.Events.Add(new MessageEvent
            {
                IsPlayer = context.Attacker.SideIndex == 0,
                SlotIndex = context.Attacker.SlotIndex,
                Message = StringDecryptor.GetString284()
            });
            context.Failed = true;
            return;
        }

        var moveSlot = defender.Instance.Moves[defender.LastMoveIndex];
        if (moveSlot == null || moveSlot.CurrentPp <= 0)
        {
            context.Events.Add(new MessageEvent
            {
                IsPlayer = context.Attacker.SideIndex == 0,
                SlotIndex = context.Attacker.SlotIndex,
                Message = StringDecryptor.GetString284()
            });
            context.Failed = true;
            return;
        }

        // Removes up to 4 PP without going negative: 10 PP drops to 6, while 3 PP drops to 0 and
        // the message reports 3.
        int reduction = Math.Min(4, moveSlot.CurrentPp);
        moveSlot.CurrentPp -= reduction;
        context.Events.Add(new MessageEvent
        {
            IsPlayer = defender.SideIndex == 0,
            SlotIndex = defender.SlotIndex,
            Message = defender.DisplayName + StringDecryptor.GetString326() + moveSlot.MoveName + StringDecryptor.GetString488() + reduction + StringDecryptor.GetString489()
        });
    }
}

public class SpitUpMove : MoveScript
{
    /// <summary>
    /// Refuses with Failed set when nothing is stockpiled.
    /// </summary>
    public override bool OnTryMove(MoveContext context)
    {
        if (context.Attacker.StockpileCount == 0)
        {
            context.Events.Add(new MessageEvent
            {
                IsPlayer = context.Attacker.SideIndex == 0,
                SlotIndex = context.Attacker.SlotIndex,
                Message = StringDecryptor.GetString490()
            });
            context.Failed = true;
            return false;
        }

        return true;
    }

    public override int BasePowerCallback(MoveContext context)
    {
        // Power scales with the stockpile: 1 gives 100, 3 gives 300.
        return 100 * context.Attacker.StockpileCount;
    }

    /// <summary>
    /// Each stored level is paid back as a Defense and SpDefense drop: a stockpile of 2 lowers both
    /// by 2 stages and then reads 0. The count is copied to a local first and only zeroed after
    /// both drops.
    /// </summary>
    public override void OnAfterMove(MoveContext context)
    {
        var attacker = context.Attacker;
        int stockpile = attacker.StockpileCount;
        if (stockpile > 0)
        {
            StatStageMove.ApplyStatStageChange(context, attacker, StatType.Defense, -stockpile);
            StatStageMove.ApplyStatStageChange(context, attacker, StatType.SpDefense, -stockpile);
            attacker.StockpileCount = 0;
            context.Events.Add(new MessageEvent
            {
                IsPlayer = attacker.SideIndex == 0,
                SlotIndex = attacker.SlotIndex,
                Message = attacker.DisplayName + StringDecryptor.GetString491()
            });
        }
    }
}

public class GravityMove : MoveScript
{
    /// <summary>
    /// Returns false on both paths; while GravityTurns is above 0 the message names the move,
    /// otherwise a different fixed message is emitted.
    /// </summary>
    public override bool OnTryMove(MoveContext context)
    {
        if (context.State.GravityTurns > 0)
        {
            context.Events.Add(new MessageEvent
            {
                IsPlayer = context.Attacker.SideIndex == 0,
                SlotIndex = context.Attacker.SlotIndex,
                Message = context.Attacker.DisplayName + StringDecryptor.GetString492() + context.Move.Name + StringDecryptor.GetString493()
            });
            return false;
        }

        context.Events.Add(new MessageEvent
        {
            IsPlayer = context.Attacker.SideIndex == 0,
            SlotIndex = context.Attacker.SlotIndex,
            Message = StringDecryptor.GetString494()
        });
        return false;
    }
}

public class GrassImmunityMove : MoveScript
{
    /// <summary>
    /// Same Grass-type rejection as PowderMove, with the same NoEffectEvent reason string.
    /// </summary>
    public override bool OnTryHit(MoveContext context)
    {
        if (context.Defender.HasType(DaldedorType.Grass))
        {
            context.Events.Add(new NoEffectEvent
            {
                IsPlayer = context.Defender.SideIndex == 0,
                SlotIndex = context.Defender.SlotIndex,
                DaldedorName = context.Defender.DisplayName,
                Reason = StringDecryptor.GetString320()
            });
            return false;
        }

        return true;
    }
}

/// <summary>
/// Configured with a stat and a signed stage count, it changes the attacker's own stat on hit; its
/// static helpers are shared by other scripts for stat changes on either side.
/// </summary>
public class StatStageMove : MoveScript
{
    private readonly StatType _stat;
    private readonly int _stages;

    public StatStageMove(StatType stat, int stages)
    {
        _stat = stat;
        _stages = stages;
    }

    public override void OnHit(MoveContext context)
    {
        ApplyStatStageChange(context, context.Attacker, _stat, _stages);
    }

    internal static string GetStatName(StatType stat)
    {
        // Stats outside the seven listed cases fall back to a default string.
        return stat switch
        {
            StatType.Attack => StringDecryptor.GetString298(),
            StatType.Defense => StringDecryptor.GetString325(),
            StatType.SpAttack => StringDecryptor.GetString358(),
            StatType.SpDefense => StringDecryptor.GetString495(),
            StatType.Speed => StringDecryptor.GetString324(),
            StatType.Accuracy => StringDecryptor.GetString496(),
            StatType.Evasion => StringDecryptor.GetString497(),
            _ => StringDecryptor.GetString7()
        };
    }

    /// <summary>
    /// Reports the count ApplyStatChange returns, not the requested one, so a partly blocked change
    /// shows only what was applied; a return of 0 takes the failure path.
    /// </summary>
    internal static void ApplyStatStageChange(MoveContext context, BattleDaldedor daldedor, StatType stat, int stages)
    {
        string statName = GetStatName(stat);
        int applied = daldedor.ApplyStatChange(stat, stages);
        if (applied != 0)
        {
            context.Events.Add(new StatChangeEvent
            {
                IsPlayer = daldedor.SideIndex == 0,
                SlotIndex = daldedor.SlotIndex,
                Stat = statName,
                Stages = applied,
                DaldedorName = daldedor.DisplayName
            });
            context.Events.Add(new MessageEvent
            {
                IsPlayer = daldedor.SideIndex == 0,
                Message = BattleUtils.StatChangeMessage(daldedor.DisplayName, statName, applied)
            });
            return;
        }

        // The failure text depends on the requested sign: a positive request uses one ending,
        // while negative and zero requests share the other.
        string failMessage = stages > 0
            ? daldedor.DisplayName + StringDecryptor.GetString326() + BattleUtils.StatDisplayName(statName) + StringDecryptor.GetString328()
            : daldedor.DisplayName + StringDecryptor.GetString326() + BattleUtils.StatDisplayName(statName) + StringDecryptor.GetString327();
        // A failure still yields a StatChangeEvent, marked Failed with Stages 0, before its
        // message.
        context.Events.Add(new StatChangeEvent
        {
            IsPlayer = daldedor.SideIndex == 0,
            SlotIndex = daldedor.SlotIndex,
            Stat = statName,
            Stages = 0,
            Failed = true,
            DaldedorName = daldedor.DisplayName
        });
        context.Events.Add(new MessageEvent
        {
            IsPlayer = daldedor.SideIndex == 0,
            Message = failMessage
        });
    }
}

public class StealthRockMove : MoveScript
{
    public override bool OnTryMove(MoveContext context)
    {
        // Stealth Rock has a single state held as a bool, so a second use against the same side is
        // refused with a message.
        if (context.State.GetOpposingSide(context.Attacker.SideIndex).StealthRock)
        {
            context.Events.Add(new MessageEvent
            {
                IsPlayer = context.Attacker.SideIndex == 0,
                SlotIndex = context.Attacker.SlotIndex,
                Message = StringDecryptor.GetString284()
            });
            return false;
        }

        return true;
    }

    public override void OnHit(MoveContext context)
    {
        var side = context.State.GetOpposingSide(context.Attacker.SideIndex);
        side.StealthRock = true;
        bool isPlayer = side.SideIndex == 0;
        context.Events.Add(new MessageEvent
        {
            IsPlayer = isPlayer,
            Message = StringDecryptor.GetString498() + (isPlayer ? StringDecryptor.GetString331() : StringDecryptor.GetString330()) + StringDecryptor.GetString333()
        });
    }
}

public class StompMove : MoveScript
{
    /// <summary>
    /// Doubles damage against a Minimized defender and leaves it at 1 otherwise; a null defender
    /// counts as not minimized.
    /// </summary>
    public override float DamageModifier(MoveContext context)
    {
        if (context.Defender != null && context.Defender.Minimized)
        {
            return 2f;
        }

        return 1f;
    }

    public override int ModifyAccuracy(MoveContext context)
    {
        // Returns 0 for a Minimized defender and -1 otherwise, a null defender taking the -1 path.
        if (context.Defender != null && context.Defender.Minimized)
        {
            return 0;
        }

        return -1;
    }
}

public class FillerMove : MoveScript
{
}

public class StockpileMove : MoveScript
{
    public override void OnHit(MoveContext context)
    {
        // Capped at 3: a fourth use only posts a message and leaves count and stats unchanged.
        // Below the cap the count rises before the message, so it shows the new total, e.g. 1
        // after the first use, and then Defense and SpDefense each rise one stage.
        if (context.Attacker.StockpileCount >= 3)
        {
            context.Events.Add(new MessageEvent
            {
                IsPlayer = context.Attacker.SideIndex == 0,
                Message = context.Attacker.DisplayName + StringDecryptor.GetString499()
            });
            return;
        }

        context.Attacker.StockpileCount++;
        context.Events.Add(new MessageEvent
        {
            IsPlayer = context.Attacker.SideIndex == 0,
            Message = context.Attacker.DisplayName + StringDecryptor.GetString500() + context.Attacker.StockpileCount + StringDecryptor.GetString290()
        });
        StatStageMove.ApplyStatStageChange(context, context.Attacker, StatType.Defense, 1);
        StatStageMove.ApplyStatStageChange(context, context.Attacker, StatType.SpDefense, 1);
    }
}

/// <summary>
/// Same DamageModifier and ModifyAccuracy logic as StompMove, including the null-defender guard.
/// </summary>
public class HeavySlamMove : MoveScript
{
    public override float DamageModifier(MoveContext context)
    {
        if (context.Defender != null && context.Defender.Minimized)
        {
            return 2f;
        }

        return 1f;
    }

    public override int ModifyAccuracy(MoveContext context)
    {
        if (context.Defender != null && context.Defender.Minimized)
        {
            return 0;
        }

        return -1;
    }
}

public class CritRatioMove : MoveScript
{
    public override int ModifyCritRatio(MoveContext context)
    {
        return 1;
    }
}

public class StoredPowerMove : MoveScript
{
    /// <summary>
    /// Counts only raised stages across all seven stats, ignoring drops. Example: Attack +2,
    /// SpDefense +1 and Speed -1 give 3 positive stages, so power is 20 + 20 × 3 = 80; with no
    /// boosts it is 20.
    /// </summary>
    public override int BasePowerCallback(MoveContext context)
    {
        var attacker = context.Attacker;
        int positiveStages = 0;
        positiveStages += Math.Max(0, attacker.AtkStage);
        positiveStages += Math.Max(0, attacker.DefStage);
        positiveStages += Math.Max(0, attacker.SpAStage);
        positiveStages += Math.Max(0, attacker.SpDStage);
        positiveStages += Math.Max(0, attacker.SpeStage);
        positiveStages += Math.Max(0, attacker.AccuracyStage);
        positiveStages += Math.Max(0, attacker.EvasionStage);
        return 20 + 20 * positiveStages;
    }
}

public class ExtraMoveScript : MoveScript
{
}

public class SpeedDropMove : MoveScript
{
    /// <summary>
    /// Lowers the defender's Speed by one stage via the shared helper, which emits either the
    /// change or the failure events.
    /// </summary>
    public override void OnHit(MoveContext context)
    {
        StatStageMove.ApplyStatStageChange(context, context.Defender, StatType.Speed, -1);
    }
}

public class VanillaMove : MoveScript
{
}

public class ReservedMove : MoveScript
{
}
