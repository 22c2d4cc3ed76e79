/*
 * Implements per-move battle effects as MoveScript subclasses, each overriding only the hooks its
 * move needs and reading the attacker, defender, battle State and Events list from the shared
 * MoveContext. Try hooks (OnTryMove, OnTryHit) stop a move by returning false after queuing a
 * message, and some also set ctx.Failed. Effect hooks (OnHit, OnAfterHit, OnAfterMove) change
 * battler, side or field counters and append events that describe each change. Value hooks
 * (ModifyAccuracy, DamageModifier, FixedDamage, CanHitSemiInvulnerable, OnModifyMove) only return
 * or set values that the caller applies. Several classes route stat changes through
 * StatStageMove.ApplyStatStageChange instead of changing stages directly.
 */
using System;
using TorvaNo.Battle;
using TorvaNo.Data;
using Localization;
using MoveEffects4;

namespace MoveScripts3
{
    // =========================================================================
    // SubstituteToTrickRoom.cs — Per-move battle effect system.
    //
    // Each move effect is implemented as a subclass of MoveScript.
    // Override only the hooks that apply.
    // =========================================================================

    // ---- Substitute ----
    public class SubstituteMove : MoveScript
    {
        /// <summary>
        /// Rejects the move when a substitute already exists or when current HP is at or below a
        /// quarter of max HP (integer division). With MaxHp 100 the quarter is 25, so CurrentHp 25
        /// fails and CurrentHp 26 passes and is left with 1 HP after paying the cost in OnHit.
        /// </summary>
        public override bool OnTryMove(MoveContext ctx)
        {
            if (ctx.Attacker.HasSubstitute)
            {
                ctx.Events.Add(new MessageEvent { IsPlayer = ctx.Attacker.SideIndex == 0, Message = ctx.Attacker.DisplayName + StringDecryptor.GetString501() });
                return false;
            }
            if (ctx.Attacker.CurrentHp <= ctx.Attacker.MaxHp / 4)
            {
                ctx.Events.Add(new MessageEvent { IsPlayer = ctx.Attacker.SideIndex == 0, Message = StringDecryptor.GetString502() });
                return false;
            }
            return true;
        }

        /// <summary>
        /// The same truncated quarter of max HP is both taken from the user and stored as the
        /// substitute's HP, so the cost and the substitute's durability always match.
        /// </summary>
        public override void OnHit(MoveContext ctx)
        {
            var sub_hp = ctx.Attacker.MaxHp / 4;
            ctx.Attacker.ApplyDamage(sub_hp);
            ctx.Attacker.SubstituteHp = sub_hp;
            // Queued after ApplyDamage so NewHp reports the HP left after paying the cost.
            ctx.Events.Add(new DamageEvent { IsPlayer = ctx.Attacker.SideIndex == 0, SlotIndex = ctx.Attacker.SlotIndex, Damage = sub_hp, NewHp = ctx.Attacker.CurrentHp, MaxHp = ctx.Attacker.MaxHp });
            ctx.Events.Add(new MessageEvent { IsPlayer = ctx.Attacker.SideIndex == 0, Message = ctx.Attacker.DisplayName + StringDecryptor.GetString503() });
        }
    }

    // ---- Sucker Punch ----
    public class SuckerPunchMove : MoveScript
    {
        /// <summary>
        /// With no defender the move goes ahead. Otherwise it fails when the target has already
        /// moved this turn or its chosen move is not a damaging one. Unlike Swallow, this leaves
        /// ctx.Failed unset.
        /// </summary>
        public override bool OnTryMove(MoveContext ctx)
        {
            if (ctx.Defender == null) return true;
            if (ctx.Defender.MovedThisTurn || !ctx.Defender.ChosenMoveDamaging)
            {
                ctx.Events.Add(new MessageEvent { IsPlayer = ctx.Attacker.SideIndex == 0, SlotIndex = ctx.Attacker.SlotIndex, Message = StringDecryptor.GetString284() });
                return false;
            }
            return true;
        }
    }

    // ---- Sunny Day ----
    public class SunnyDayMove : MoveScript
    {
        /// <summary>
        /// Replaces whatever weather is active, with no check for sun already being up, and
        /// restarts the counter at 8 turns with a Heat Rock or 5 otherwise.
        /// </summary>
        public override void OnHit(MoveContext ctx)
        {
            ctx.State.CurrentWeather = Weather.Sun;
            ctx.State.WeatherTurns = ctx.Attacker.HeldItem == ItemId.HeatRock ? 8 : 5;
            ctx.Events.Add(new MessageEvent { IsPlayer = ctx.Attacker.SideIndex == 0, Message = StringDecryptor.GetString504() });
        }
    }

    // ---- Super Fang ----
    public class SuperFangMove : MoveScript
    {
        /// <summary>
        /// Deals half the defender's current HP, truncated and never less than 1: 99 HP gives 49,
        /// and 1 HP gives 0, which is raised to 1. A missing defender also yields 1.
        /// </summary>
        public override int FixedDamage(MoveContext ctx)
        {
            if (ctx.Defender == null) return 1;
            return Math.Max(1, ctx.Defender.CurrentHp / 2);
        }
    }

    // ---- Plain move script ----
    public class PlainMoveScriptOne : MoveScript
    {
    }

    // ---- Surf ----
    public class SurfMove : MoveScript
    {
        /// <summary>
        /// Lets the move reach a semi-invulnerable target only when that target is charging Dive.
        /// </summary>
        public override bool CanHitSemiInvulnerable(MoveContext ctx)
        {
            return ctx.Defender.ChargingMove == MoveId.Dive;
        }

        /// <summary>
        /// Doubles damage only against a target that is invulnerable and charging Dive, so it pairs
        /// with CanHitSemiInvulnerable above. Every other case, including a null defender, uses a
        /// multiplier of 1.
        /// </summary>
        public override float DamageModifier(MoveContext ctx)
        {
            if (ctx.Defender != null && ctx.Defender.IsInvulnerable && ctx.Defender.ChargingMove == MoveId.Dive)
                return 2.0f;
            return 1.0f;
        }
    }

    // ---- Attack raise ----
    public class AttackRaiseMove : MoveScript
    {
        /// <summary>
        /// Raises the Attack of ctx.Defender, not the user, by 2 stages. Both events use the
        /// applied change returned by ApplyStatChange, so a change of 0 produces no events at all.
        /// </summary>
        public override void OnHit(MoveContext ctx)
        {
            int change = ctx.Defender.ApplyStatChange(StatType.Attack, 2);
            if (change != 0)
            {
                ctx.Events.Add(new StatChangeEvent { IsPlayer = ctx.Defender.SideIndex == 0, SlotIndex = ctx.Defender.SlotIndex, Stat = StringDecryptor.GetString298(), Stages = change, DaldedorName = ctx.Defender.DisplayName });
                ctx.Events.Add(new MessageEvent { IsPlayer = ctx.Defender.SideIndex == 0, Message = BattleUtils.StatChangeMessage(ctx.Defender.DisplayName, StringDecryptor.GetString298(), change) });
            }
        }
    }

    // ---- Swallow ----
    public class SwallowMove : MoveScript
    {
        /// <summary>
        /// With no stockpile the move is refused, and ctx.Failed is also set.
        /// </summary>
        public override bool OnTryMove(MoveContext ctx)
        {
            if (ctx.Attacker.StockpileCount == 0)
            {
                ctx.Events.Add(new MessageEvent { IsPlayer = ctx.Attacker.SideIndex == 0, SlotIndex = ctx.Attacker.SlotIndex, Message = StringDecryptor.GetString505() });
                ctx.Failed = true;
                return false;
            }
            return true;
        }

        public override void OnHit(MoveContext ctx)
        {
            var daldedor = ctx.Attacker;
            int stockpile = daldedor.StockpileCount;
            int divisor;
            // The divisor comes from the stockpile count: 1 gives MaxHp/4, 2 gives MaxHp/2, and 3
            // or more gives full MaxHp. With MaxHp 150 that is 37, 75 or 150. Math.Max keeps a
            // tiny MaxHp from rounding the heal down to 0.
            switch (stockpile)
            {
                case 1: divisor = 4; break;
                case 2: divisor = 2; break;
                default: divisor = 1; break;
            }
            int heal_amt = Math.Max(1, daldedor.MaxHp / divisor);
            int healed = daldedor.Heal(heal_amt);
            // The heal event is sent only when Heal reports a positive amount, but the message
            // after it is always added.
            if (healed > 0)
                ctx.Events.Add(new HealEvent { IsPlayer = daldedor.SideIndex == 0, SlotIndex = daldedor.SlotIndex, Amount = healed, NewHp = daldedor.CurrentHp, MaxHp = daldedor.MaxHp });
            ctx.Events.Add(new MessageEvent { IsPlayer = daldedor.SideIndex == 0, SlotIndex = daldedor.SlotIndex, Message = daldedor.DisplayName + StringDecryptor.GetString383() });
        }

        /// <summary>
        /// Lowers Defense and Special Defense by the stockpile count (3 stocks gives -3 each), then
        /// clears the count. Because OnHit reads the same count, clearing it before OnHit runs
        /// would drop to the default divisor and heal the full MaxHp.
        /// </summary>
        public override void OnAfterMove(MoveContext ctx)
        {
            var daldedor = ctx.Attacker;
            int stockpile = daldedor.StockpileCount;
            if (stockpile > 0)
            {
                StatStageMove.ApplyStatStageChange(ctx, daldedor, StatType.Defense, -stockpile);
                StatStageMove.ApplyStatStageChange(ctx, daldedor, StatType.SpDefense, -stockpile);
                daldedor.StockpileCount = 0;
                ctx.Events.Add(new MessageEvent { IsPlayer = daldedor.SideIndex == 0, SlotIndex = daldedor.SlotIndex, Message = daldedor.DisplayName + StringDecryptor.GetString491() });
            }
        }
    }

    // ---- Plain move script ----
    public class PlainMoveScriptTwo : MoveScript
    {
    }

    // ---- Evasion drop ----
    public class EvasionDropMove : MoveScript
    {
        /// <summary>
        /// Lowers the defender's evasion by one stage through the shared stat-stage helper.
        /// </summary>
        public override void OnHit(MoveContext ctx)
        {
            StatStageMove.ApplyStatStageChange(ctx, ctx.Defender, StatType.Evasion, -1);
        }
    }

    // ---- Always hit ----
    public class AlwaysHitMove : MoveScript
    {
        /// <summary>
        /// Returns 0, the same value ThunderMove returns in rain and ToxicMove returns for a
        /// Poison-type user. The caller decides what 0 means.
        /// </summary>
        public override int ModifyAccuracy(MoveContext ctx)
        {
            return 0;
        }
    }

    // ---- Shared type required ----
    public class TypeMatchRequiredMove : MoveScript
    {
        /// <summary>
        /// Succeeds as soon as any attacker type equals any defender type. For example, [Fire,
        /// Flying] against [Water, Flying] matches on Flying. If either type array is empty, the
        /// loops find no match and the move fails with a message built around the defender's name.
        /// </summary>
        public override bool OnTryHit(MoveContext ctx)
        {
            DaldedorType[] attackerTypes = ctx.Attacker.Types;
            DaldedorType[] defenderTypes = ctx.Defender.Types;
            foreach (var attackerType in attackerTypes)
            {
                foreach (var defenderType in defenderTypes)
                {
                    if (attackerType == defenderType) return true;
                }
            }
            ctx.Events.Add(new MessageEvent { IsPlayer = ctx.Attacker.SideIndex == 0, SlotIndex = ctx.Attacker.SlotIndex, Message = StringDecryptor.GetString308() + ctx.Defender.DisplayName + StringDecryptor.GetString309() });
            return false;
        }
    }

    // ---- Plain move script ----
    public class PlainMoveScriptThree : MoveScript
    {
    }

    // ---- Defense drop ----
    public class DefenseDropMove : MoveScript
    {
        /// <summary>
        /// Lowers the defender's Defense by one stage through the shared helper.
        /// </summary>
        public override void OnHit(MoveContext ctx)
        {
            StatStageMove.ApplyStatStageChange(ctx, ctx.Defender, StatType.Defense, -1);
        }
    }

    // ---- Tailwind ----
    public class TailwindMove : MoveScript
    {
        /// <summary>
        /// Tailwind is tracked per side. If the attacker's side already has turns left, only a
        /// message is queued, the counter is not refreshed, and ctx.Failed is left unset. Otherwise
        /// the side gets 4 turns.
        /// </summary>
        public override void OnHit(MoveContext ctx)
        {
            var side = ctx.State.Sides[ctx.Attacker.SideIndex];
            if (side.TailwindTurns > 0) { ctx.Events.Add(new MessageEvent { IsPlayer = ctx.Attacker.SideIndex == 0, Message = StringDecryptor.GetString284() }); return; }
            side.TailwindTurns = 4;
            ctx.Events.Add(new MessageEvent { IsPlayer = ctx.Attacker.SideIndex == 0, Message = StringDecryptor.GetString506() });
        }
    }

    // ---- Plain move script ----
    public class PlainMoveScriptFour : MoveScript
    {
    }

    // ---- Taunt ----
    public class TauntMove : MoveScript
    {
        /// <summary>
        /// Checks run in this order: an Oblivious defender blocks with an ability event, and an
        /// existing taunt is not refreshed. Otherwise the duration is 4 turns if the defender has
        /// already moved this turn and 3 if it has not.
        /// </summary>
        public override void OnHit(MoveContext ctx)
        {
            var defender = ctx.Defender;
            if (defender.Ability == AbilityId.Oblivious)
            {
                ctx.Events.Add(new AbilityActivateEvent { IsPlayer = defender.SideIndex == 0, SlotIndex = defender.SlotIndex, DaldedorName = defender.DisplayName, AbilityName = StringDecryptor.GetString291() });
                ctx.Events.Add(new MessageEvent { IsPlayer = defender.SideIndex == 0, Message = defender.DisplayName + StringDecryptor.GetString507() });
                return;
            }
            if (defender.TauntTurns > 0)
            {
                ctx.Events.Add(new MessageEvent { IsPlayer = defender.SideIndex == 0, Message = StringDecryptor.GetString284() });
                return;
            }
            defender.TauntTurns = defender.MovedThisTurn ? 4 : 3;
            ctx.Events.Add(new MessageEvent { IsPlayer = defender.SideIndex == 0, Message = defender.DisplayName + StringDecryptor.GetString508() });
        }
    }

    // ---- Judgment ----
    public class JudgmentMove : MoveScript
    {
        public override void OnModifyMove(MoveContext ctx)
        {
            DaldedorType type = GetDriveType(ctx.Attacker.HeldItem);
            // Without a matching drive GetDriveType returns Normal, so the type override is always
            // set.
            ctx.MoveTypeOverride = type;
        }

        /// <summary>
        /// Maps only the four drive items listed. Any other item, including none, falls through to
        /// Normal.
        /// </summary>
        private static DaldedorType GetDriveType(ItemId item)
        {
            switch (item)
            {
                case ItemId.DouseDrive: return DaldedorType.Water;
                case ItemId.ShockDrive: return DaldedorType.Electric;
                case ItemId.BurnDrive: return DaldedorType.Fire;
                case ItemId.ChillDrive: return DaldedorType.Ice;
                default: return DaldedorType.Normal;
            }
        }
    }

    // ---- Confusion ----
    public class ConfusionMove : MoveScript
    {
        /// <summary>
        /// A fainted defender is skipped with no event. An existing confusion is reported but its
        /// turn count is kept. A new confusion gets a count from BattleUtils.RandomInt with bounds
        /// 2 and 4.
        /// </summary>
        public override void OnHit(MoveContext ctx)
        {
            var defender = ctx.Defender;
            if (defender.IsFainted) return;
            if (defender.ConfusionTurns > 0)
            {
                ctx.Events.Add(new MessageEvent { IsPlayer = defender.SideIndex == 0, SlotIndex = defender.SlotIndex, Message = defender.DisplayName + StringDecryptor.GetString509() });
                return;
            }
            defender.ConfusionTurns = BattleUtils.RandomInt(2, 4);
            ctx.Events.Add(new MessageEvent { IsPlayer = defender.SideIndex == 0, SlotIndex = defender.SlotIndex, Message = defender.DisplayName + StringDecryptor.GetString313() });
        }
    }

    // ---- Telekinesis ----
    public class TelekinesisMove : MoveScript
    {
        /// <summary>
        /// Fails and sets ctx.Failed when the target has been smacked down, carries the volatile
        /// named by the decrypted key, or is already under this effect. Otherwise the effect lasts
        /// 3 turns.
        /// </summary>
        public override void OnHit(MoveContext ctx)
        {
            var defender = ctx.Defender;
            if (defender.SmackedDown || defender.HasVolatile(StringDecryptor.GetString315()) || defender.TelekineseTurns > 0)
            {
                ctx.Events.Add(new MessageEvent { IsPlayer = ctx.Attacker.SideIndex == 0, SlotIndex = ctx.Attacker.SlotIndex, Message = StringDecryptor.GetString284() });
                ctx.Failed = true;
                return;
            }
            defender.TelekineseTurns = 3;
            ctx.Events.Add(new MessageEvent { IsPlayer = defender.SideIndex == 0, SlotIndex = defender.SlotIndex, Message = defender.DisplayName + StringDecryptor.GetString510() });
        }
    }

    // ---- Pivot switch ----
    public class PivotSwitchMove : MoveScript
    {
        /// <summary>
        /// A side-1 user in a wild battle flees instead of switching: a successful FleeEvent is
        /// queued and false stops the move. Otherwise the move needs at least one other team member
        /// with HP above 0. The attacker's own Instance is excluded, so a lone survivor fails.
        /// </summary>
        public override bool OnTryMove(MoveContext ctx)
        {
            if (ctx.State.IsWild && ctx.Attacker.SideIndex == 1)
            {
                ctx.Events.Add(new MessageEvent { IsPlayer = false, SlotIndex = ctx.Attacker.SlotIndex, Message = $"{ctx.Attacker.DisplayName}{StringDecryptor.GetString511()}" });
                ctx.Events.Add(new FleeEvent { IsPlayer = false, SlotIndex = ctx.Attacker.SlotIndex, Success = true });
                return false;
            }
            var sideToSwitch = ctx.State.Sides[ctx.Attacker.SideIndex];
            bool has_other_alive = false;
            for (int i = 0; i < sideToSwitch.Team.Count; i++)
            {
                if (sideToSwitch.Team[i].CurrentHp > 0 && sideToSwitch.Team[i] != ctx.Attacker.Instance)
                    { has_other_alive = true; break; }
            }
            if (!has_other_alive)
            {
                ctx.Events.Add(new MessageEvent { IsPlayer = ctx.Attacker.SideIndex == 0, SlotIndex = ctx.Attacker.SlotIndex, Message = StringDecryptor.GetString284() });
                return false;
            }
            return true;
        }

        /// <summary>
        /// Changes no state itself and only queues the PivotSwitchEvent carrying the user's side,
        /// slot and name.
        /// </summary>
        public override void OnHit(MoveContext ctx)
        {
            var daldedor = ctx.Attacker;
            ctx.Events.Add(new PivotSwitchEvent { IsPlayer = daldedor.SideIndex == 0, SlotIndex = daldedor.SlotIndex, DaldedorName = daldedor.DisplayName });
        }
    }

    // ---- Item steal ----
    public class TrickMove : MoveScript
    {
        /// <summary>
        /// Pairs three species numbers with the item kinds tied to them: plate items checked by
        /// ItemSwapMove.IsPlateItem, the Griseous Orb, and the four drives. A holder with no item
        /// never counts.
        /// </summary>
        private static bool HoldsSignatureItem(BattleDaldedor poke)
        {
            var item = poke.HeldItem;
            if (item == ItemId.None) return false;
            int dex = poke.Instance.SpeciesDexNumber;
            if (dex == 493 && ItemSwapMove.IsPlateItem(item)) return true;
            if (dex == 487 && item == ItemId.GriseousOrb) return true;
            if (dex == 649 && (item == ItemId.BurnDrive || item == ItemId.ChillDrive || item == ItemId.DouseDrive || item == ItemId.ShockDrive))
                return true;
            return false;
        }

        /// <summary>
        /// The defender's item moves only when the attacker holds nothing, the defender holds
        /// something, the defender lacks Sticky Hold, and the item is not tied to the defender's
        /// species. Any failed check returns quietly with no event. The string checks use
        /// HeldItemString, while the species check uses the HeldItem enum.
        /// </summary>
        public override void OnAfterHit(MoveContext ctx)
        {
            var attacker = ctx.Attacker;
            var defender = ctx.Defender;
            if (!string.IsNullOrEmpty(attacker.HeldItemString)) return;
            if (string.IsNullOrEmpty(defender.HeldItemString)) return;
            if (defender.Ability == AbilityId.StickyHold) return;
            if (HoldsSignatureItem(defender)) return;
            // The null-forgiving operator is backed by the IsNullOrEmpty check above. The name is
            // captured before the defender's item is cleared so the message can still show it.
            string itemRaw = defender.HeldItemString!;
            attacker.SetBattleItem(itemRaw);
            defender.SetBattleItem(null);
            ctx.Events.Add(new MessageEvent { IsPlayer = attacker.SideIndex == 0, SlotIndex = attacker.SlotIndex, Message = $"{attacker.DisplayName}{StringDecryptor.GetString512()}{defender.DisplayName}{StringDecryptor.GetString326()}{itemRaw}{StringDecryptor.GetString290()}" });
        }
    }

    // ---- Plain move scripts ----
    public class PlainMoveScriptFive : MoveScript
    {
    }

    public class PlainMoveScriptSix : MoveScript
    {
    }

    public class PlainMoveScriptSeven : MoveScript
    {
    }

    // ---- Thunder ----
    public class ThunderMove : MoveScript
    {
        /// <summary>
        /// Reads weather through BattleUtils.GetEffectiveWeather rather than State.CurrentWeather.
        /// Rain returns 0, sun returns 50, and any other weather returns -1.
        /// </summary>
        public override int ModifyAccuracy(MoveContext ctx)
        {
            Weather eff = BattleUtils.GetEffectiveWeather(ctx.State);
            if (eff == Weather.Rain) return 0;
            if (eff == Weather.Sun) return 50;
            return -1;
        }

        /// <summary>
        /// Lets the move reach a target that is charging Fly or Bounce.
        /// </summary>
        public override bool CanHitSemiInvulnerable(MoveContext ctx)
        {
            return ctx.Defender.ChargingMove == MoveId.Fly || ctx.Defender.ChargingMove == MoveId.Bounce;
        }
    }

    // ---- Plain move script ----
    public class PlainMoveScriptEight : MoveScript
    {
    }

    // ---- Ground immune ----
    public class GroundImmuneMove : MoveScript
    {
        /// <summary>
        /// Any Ground-type defender blocks the move with a NoEffectEvent carrying a reason string,
        /// and returns false.
        /// </summary>
        public override bool OnTryHit(MoveContext ctx)
        {
            if (ctx.Defender.HasType(DaldedorType.Ground))
            {
                ctx.Events.Add(new NoEffectEvent { IsPlayer = ctx.Defender.SideIndex == 0, SlotIndex = ctx.Defender.SlotIndex, DaldedorName = ctx.Defender.DisplayName, Reason = StringDecryptor.GetString320() });
                return false;
            }
            return true;
        }
    }

    // ---- Attack and defense drop ----
    public class AttackDefenseDropMove : MoveScript
    {
        /// <summary>
        /// Makes two separate helper calls, one stage each, so Attack and Defense are applied and
        /// capped independently.
        /// </summary>
        public override void OnHit(MoveContext ctx)
        {
            StatStageMove.ApplyStatStageChange(ctx, ctx.Defender, StatType.Attack, -1);
            StatStageMove.ApplyStatStageChange(ctx, ctx.Defender, StatType.Defense, -1);
        }
    }

    // ---- Volatile status ----
    public class VolatileStatusMove : MoveScript
    {
        /// <summary>
        /// The same decrypted key is used to test for and add the volatile. A defender that already
        /// has it gets only a message, and nothing is added twice.
        /// </summary>
        public override void OnHit(MoveContext ctx)
        {
            if (ctx.Defender.HasVolatile(StringDecryptor.GetString513()))
            {
                ctx.Events.Add(new MessageEvent { IsPlayer = ctx.Attacker.SideIndex == 0, Message = StringDecryptor.GetString284() });
                return;
            }
            ctx.Defender.AddVolatile(StringDecryptor.GetString513());
            ctx.Events.Add(new MessageEvent { IsPlayer = ctx.Defender.SideIndex == 0, Message = ctx.Defender.DisplayName + StringDecryptor.GetString514() });
        }
    }

    // ---- Toxic ----
    public class ToxicMove : MoveScript
    {
        public bool ReturnsTrue()
        {
            return true;
        }

        /// <summary>
        /// A Poison-type user gets 0, the value AlwaysHitMove also returns. Everyone else gets -1.
        /// </summary>
        public override int ModifyAccuracy(MoveContext ctx)
        {
            if (ctx.Attacker.HasType(DaldedorType.Poison)) return 0;
            return -1;
        }

        /// <summary>
        /// Checks run in this order: any existing status ends the hook silently, then Poison or
        /// Steel types report no effect, then Safeguard on the target's side blocks unless the user
        /// has Infiltrator, then the Immunity ability blocks. Because of this order, a Steel target
        /// under Safeguard gets the no-effect event rather than the Safeguard message.
        /// </summary>
        public override void OnHit(MoveContext ctx)
        {
            var daldedor = ctx.Defender;
            if (daldedor.Instance.Status != StatusCondition.None) return;
            if (daldedor.HasType(DaldedorType.Poison) || daldedor.HasType(DaldedorType.Steel))
            {
                ctx.Events.Add(new NoEffectEvent { IsPlayer = daldedor.SideIndex == 0, SlotIndex = daldedor.SlotIndex, DaldedorName = daldedor.DisplayName });
                return;
            }
            var side = ctx.State.Sides[daldedor.SideIndex];
            if (side.SafeguardTurns > 0 && ctx.Attacker.Ability != AbilityId.Infiltrator)
            {
                ctx.Events.Add(new MessageEvent { IsPlayer = daldedor.SideIndex == 0, SlotIndex = daldedor.SlotIndex, Message = daldedor.DisplayName + StringDecryptor.GetString515() });
                return;
            }
            if (daldedor.Ability == AbilityId.Immunity)
            {
                ctx.Events.Add(new AbilityActivateEvent { IsPlayer = daldedor.SideIndex == 0, SlotIndex = daldedor.SlotIndex, DaldedorName = daldedor.DisplayName, AbilityName = StringDecryptor.GetString516() });
                return;
            }
            daldedor.Instance.Status = StatusCondition.BadPoison;
            ctx.Events.Add(new StatusEvent { IsPlayer = daldedor.SideIndex == 0, SlotIndex = daldedor.SlotIndex, Status = StatusCondition.BadPoison, DaldedorName = daldedor.DisplayName });
            ctx.Events.Add(new MessageEvent { IsPlayer = daldedor.SideIndex == 0, Message = daldedor.DisplayName + StringDecryptor.GetString517() });
        }
    }

    // ---- Toxic Spikes ----
    public class ToxicSpikesMove : MoveScript
    {
        /// <summary>
        /// Caps the opposing side at 2 layers. OnHit increments without checking, so the cap
        /// depends on this check rejecting the move first.
        /// </summary>
        public override bool OnTryMove(MoveContext ctx)
        {
            var opponentSide = ctx.State.GetOpposingSide(ctx.Attacker.SideIndex);
            if (opponentSide.ToxicSpikesLayers >= 2)
            {
                ctx.Events.Add(new MessageEvent { IsPlayer = ctx.Attacker.SideIndex == 0, SlotIndex = ctx.Attacker.SlotIndex, Message = StringDecryptor.GetString284() });
                return false;
            }
            return true;
        }

        public override void OnHit(MoveContext ctx)
        {
            var opponentSide = ctx.State.GetOpposingSide(ctx.Attacker.SideIndex);
            opponentSide.ToxicSpikesLayers++;
            // The message wording depends on which side received the layer, not on who used the
            // move.
            bool is_player = opponentSide.SideIndex == 0;
            ctx.Events.Add(new MessageEvent { IsPlayer = is_player, Message = StringDecryptor.GetString518() + (is_player ? StringDecryptor.GetString331() : StringDecryptor.GetString330()) + StringDecryptor.GetString333() });
        }
    }

    // ---- Transform ----
    public class TransformMove : MoveScript
    {
        /// <summary>
        /// Fails and sets ctx.Failed if either battler is already transformed or the target is
        /// behind a substitute. SavePreTransformData must run before any field is overwritten so
        /// the user's own data is still there to save.
        /// </summary>
        public override void OnHit(MoveContext ctx)
        {
            var attacker = ctx.Attacker;
            var defender = ctx.Defender;
            if (attacker.IsTransformed || defender.IsTransformed || defender.HasSubstitute)
            {
                ctx.Events.Add(new MessageEvent { IsPlayer = attacker.SideIndex == 0, SlotIndex = attacker.SlotIndex, Message = StringDecryptor.GetString284() });
                ctx.Failed = true;
                return;
            }
            attacker.SavePreTransformData();
            // The type array is cloned so later changes to the defender's array do not alter the
            // attacker. The ability, all seven stat stages and five battle stats are copied, but
            // HP is not.
            attacker.OverrideTypes = (DaldedorType[])defender.Types.Clone();
            attacker.OverrideAbility = defender.Ability;
            attacker.AtkStage = defender.AtkStage;
            attacker.DefStage = defender.DefStage;
            attacker.SpAStage = defender.SpAStage;
            attacker.SpDStage = defender.SpDStage;
            attacker.SpeStage = defender.SpeStage;
            attacker.AccuracyStage = defender.AccuracyStage;
            attacker.EvasionStage = defender.EvasionStage;
            attacker.SetBattleStat(StatType.Attack, defender.GetBattleStat(StatType.Attack));
            attacker.SetBattleStat(StatType.Defense, defender.GetBattleStat(StatType.Defense));
            attacker.SetBattleStat(StatType.SpAttack, defender.GetBattleStat(StatType.SpAttack));
            attacker.SetBattleStat(StatType.SpDefense, defender.GetBattleStat(StatType.SpDefense));
            attacker.SetBattleStat(StatType.Speed, defender.GetBattleStat(StatType.Speed));
            // Copies move data slot by slot up to the shorter move list. A null slot on either
            // side is skipped, so the attacker keeps its own move there. Each copied move gets 5
            // of 5 PP.
            for (int i = 0; i < Math.Min(attacker.Instance.Moves.Length, defender.Instance.Moves.Length); i++)
            {
                var srcSlot = defender.Instance.Moves[i];
                if (srcSlot == null) continue;
                var dstSlot = attacker.Instance.Moves[i];
                if (dstSlot == null) continue;
                dstSlot.MoveName = srcSlot.MoveName;
                dstSlot.MoveId = srcSlot.MoveId;
                dstSlot.NumericMoveId = srcSlot.NumericMoveId;
                dstSlot.Power = srcSlot.Power;
                dstSlot.Type = srcSlot.Type;
                dstSlot.Category = srcSlot.Category;
                dstSlot.Accuracy = srcSlot.Accuracy;
                dstSlot.CurrentPp = 5;
                dstSlot.MaxPp = 5;
            }
            // Resets last-move tracking so move-repeat logic does not carry over from the user's
            // pre-transform moves.
            attacker.LastMoveUsed = MoveId.None;
            attacker.LastMoveIndex = -1;
            attacker.ConsecutiveMoveUses = 0;
            attacker.IsTransformed = true;
            ctx.Events.Add(new MessageEvent { IsPlayer = attacker.SideIndex == 0, SlotIndex = attacker.SlotIndex, Message = attacker.DisplayName + StringDecryptor.GetString519() + defender.DisplayName + StringDecryptor.GetString290() });
        }
    }

    // ---- Tri Attack ----
    public class TriAttackMove : MoveScript
    {
        public bool ReturnsTrue()
        {
            return true;
        }

        /// <summary>
        /// Nothing happens against a missing, fainted, already-statused or substitute-protected
        /// target, a Shield Dust target, or a Sheer Force user. Past those checks,
        /// BattleUtils.RandomChance(20) gates the effect.
        /// </summary>
        public override void OnAfterHit(MoveContext ctx)
        {
            if (ctx.Defender == null || ctx.Defender.IsFainted) return;
            if (ctx.Defender.Instance.Status != StatusCondition.None) return;
            if (ctx.Defender.Ability == AbilityId.ShieldDust) return;
            if (ctx.Attacker.Ability == AbilityId.SheerForce) return;
            if (ctx.Defender.HasSubstitute) return;
            if (!BattleUtils.RandomChance(20)) return;
            int pick = BattleUtils.RandomInt(1, 3);
            // 1 gives Burn, 2 gives Freeze, and any other value the roll yields gives Paralysis.
            StatusCondition status_type = pick switch
            {
                1 => StatusCondition.Burn,
                2 => StatusCondition.Freeze,
                _ => StatusCondition.Paralysis
            };
            // A type-immune target (Fire against burn, Ice against freeze, Electric against
            // paralysis) ends the effect without a re-roll, so those targets see a lower overall
            // chance.
            if (status_type == StatusCondition.Burn && ctx.Defender.HasType(DaldedorType.Fire)) return;
            if (status_type == StatusCondition.Freeze && ctx.Defender.HasType(DaldedorType.Ice)) return;
            if (status_type == StatusCondition.Paralysis && ctx.Defender.HasType(DaldedorType.Electric)) return;
            ctx.Defender.Instance.Status = status_type;
            string status_name = status_type switch
            {
                StatusCondition.Burn => ctx.Defender.DisplayName + StringDecryptor.GetString520(),
                StatusCondition.Freeze => ctx.Defender.DisplayName + StringDecryptor.GetString521(),
                _ => ctx.Defender.DisplayName + StringDecryptor.GetString522()
            };
            ctx.Events.Add(new StatusEvent { IsPlayer = ctx.Defender.SideIndex == 0, SlotIndex = ctx.Defender.SlotIndex, Status = status_type, DaldedorName = ctx.Defender.DisplayName });
            ctx.Events.Add(new MessageEvent { IsPlayer = ctx.Defender.SideIndex == 0, Message = status_name });
        }
    }

    // ---- Trick Room ----
    public class TrickRoomMove : MoveScript
    {
        /// <summary>
        /// Works as a toggle: using it while active clears the counter to 0, and otherwise it
        /// starts a 5-turn count.
        /// </summary>
        public override void OnHit(MoveContext ctx)
        {
            if (ctx.State.TrickRoomTurns > 0)
            {
                ctx.State.TrickRoomTurns = 0;
                ctx.Events.Add(new MessageEvent { IsPlayer = ctx.Attacker.SideIndex == 0, Message = StringDecryptor.GetString523() });
            }
            else
            {
                ctx.State.TrickRoomTurns = 5;
                ctx.Events.Add(new MessageEvent { IsPlayer = ctx.Attacker.SideIndex == 0, Message = ctx.Attacker.DisplayName + StringDecryptor.GetString524() });
            }
        }
    }
}
