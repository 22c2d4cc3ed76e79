/*
 * Move behaviors as MoveScript subclasses, each overriding only the hooks its move needs. Every
 * hook reads the attacker, defender and battle state from the MoveContext it is given, changes
 * that state, and appends events to context.Events; IsPlayer on those events is true when the
 * acting side's index is 0. Failure is signalled by setting context.Failed, by a false return from
 * OnTryMove or OnTryHit, or by both, and some paths only post a message. Turn counters live on
 * BattleSide for one side or on the battle state for the whole field. MetronomeMove re-enters
 * context.Processor to run a second move in the same context.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorvaNo.Battle;
using TorvaNo.Data;
using Localization;
using MoveEffects4;

namespace MoveEffects3
{
    /// <summary>
    /// Overrides nothing, so every hook keeps MoveScript's behavior; each other Plain* class in
    /// this file is the same.
    /// </summary>
    public class PlainMoveA : MoveScript
    {
    }

    public class PlainMoveB : MoveScript
    {
    }

    public class PlainMoveC : MoveScript
    {
    }

    public class PlainMoveD : MoveScript
    {
    }

    public class ChargeMessageMove : MoveScript
    {
        public override MoveCondition GetChargeCondition(MoveContext context)
        {
            // The attacker stays hittable during the charge turn, and the charge text is the
            // attacker's display name with a fixed string appended.
            return new MoveCondition
            {
                IsInvulnerable = false,
                ChargeMessage = context.Attacker.DisplayName + StringDecryptor.GetString388()
            };
        }
    }

    public class PlainMoveE : MoveScript
    {
    }

    public class PlainMoveF : MoveScript
    {
    }

    public class PlainMoveG : MoveScript
    {
    }

    public class PlainMoveH : MoveScript
    {
    }

    public class PlainMoveI : MoveScript
    {
    }

    public class AddVolatileOnceMove : MoveScript
    {
        public override void OnHit(MoveContext context)
        {
            BattleDaldedor user = context.Attacker;
            // Works only once while the volatile is present: a repeat use posts a fixed message
            // and marks the move failed rather than adding the volatile a second time.
            if (user.HasVolatile(StringDecryptor.GetString389()))
            {
                context.Events.Add(new MessageEvent { IsPlayer = user.SideIndex == 0, SlotIndex = user.SlotIndex, Message = StringDecryptor.GetString284() });
                context.Failed = true;
                return;
            }
            user.AddVolatile(StringDecryptor.GetString389());
            context.Events.Add(new MessageEvent { IsPlayer = user.SideIndex == 0, SlotIndex = user.SlotIndex, Message = user.DisplayName + StringDecryptor.GetString390() });
        }
    }

    public class KnockOffMove : MoveScript
    {
        /// <summary>
        /// The guards run in order: a fainted target, a target behind a substitute, an empty item
        /// key, or a key that DataManager cannot resolve each end the hit with no message. Only
        /// after all of them pass is the item checked for removability.
        /// </summary>
        public override void OnHit(MoveContext context)
        {
            BattleDaldedor target = context.Defender;
            if (target.IsFainted)
            {
                return;
            }
            if (target.HasSubstitute)
            {
                return;
            }
            string itemKey = target.HeldItemString;
            if (string.IsNullOrEmpty(itemKey))
            {
                return;
            }
            ItemData item = DataManager.Instance?.GetItem(itemKey);
            if (item == null)
            {
                return;
            }
            // A berry is removed whatever its id; any other item must pass IsRemovableItem.
            bool isBerry = item.Category == ItemCategory.Berries;
            bool isRemovable = IsRemovableItem(target.HeldItem);
            if (!isBerry && !isRemovable)
            {
                return;
            }
            // The name is read before SetBattleItem clears the item, and it falls back to the raw
            // key when the item data has no name.
            string itemName = item.Name ?? itemKey;
            target.SetBattleItem(null);
            context.Events.Add(new MessageEvent { IsPlayer = target.SideIndex == 0, SlotIndex = target.SlotIndex, Message = target.DisplayName + StringDecryptor.GetString326() + itemName + StringDecryptor.GetString391() });
        }

        private static bool IsRemovableItem(ItemId item)
        {
            int id = (int)item;
            // Ids 591 to 605 inclusive, plus 668 and 669, count as removable. For example, 600
            // passes, while 606 and 667 do not.
            return (id >= 591 && id <= 605) || id == 668 || id == 669;
        }
    }

    public class PlainMoveJ : MoveScript
    {
    }

    public class AddVolatileEffectMove : MoveScript
    {
        public override void OnHit(MoveContext context)
        {
            BattleDaldedor user = context.Attacker;
            // Uses the same volatile key that MagnetRiseMove checks, so once this volatile is
            // added MagnetRise fails. A repeat use posts the fixed message and, unlike
            // AddVolatileOnceMove, leaves context.Failed unchanged.
            if (user.HasVolatile(StringDecryptor.GetString315()))
            {
                context.Events.Add(new MessageEvent { IsPlayer = user.SideIndex == 0, SlotIndex = user.SlotIndex, Message = StringDecryptor.GetString284() });
                return;
            }
            user.AddVolatile(StringDecryptor.GetString315());
            context.Events.Add(new MessageEvent { IsPlayer = user.SideIndex == 0, SlotIndex = user.SlotIndex, Message = user.DisplayName + StringDecryptor.GetString392() });
        }
    }

    public class PlainMoveK : MoveScript
    {
    }

    public class PlainMoveL : MoveScript
    {
    }

    public class PlateTypeChangeMove : MoveScript
    {
        public override void OnModifyMove(MoveContext context)
        {
            // Maps the attacker's held item to a type and writes it into MoveTypeOverride; for
            // example, IronPlate gives Steel. Items outside the switch map to Normal, and the
            // override is written only when the mapped value differs from default(DaldedorType).
            DaldedorType type = GetPlateType(context.Attacker.HeldItem);
            if (type != default(DaldedorType))
            {
                context.MoveTypeOverride = type;
            }
        }

        private static DaldedorType GetPlateType(ItemId item)
        {
            switch (item)
            {
                case ItemId.FlamePlate:
                    return DaldedorType.Fire;
                case ItemId.SplashPlate:
                    return DaldedorType.Water;
                case ItemId.ZapPlate:
                    return DaldedorType.Electric;
                case ItemId.MeadowPlate:
                    return DaldedorType.Grass;
                case ItemId.IciclePlate:
                    return DaldedorType.Ice;
                case ItemId.FistPlate:
                    return DaldedorType.Fighting;
                case ItemId.ToxicPlate:
                    return DaldedorType.Poison;
                case ItemId.EarthPlate:
                    return DaldedorType.Ground;
                case ItemId.SkyPlate:
                    return DaldedorType.Flying;
                case ItemId.MindPlate:
                    return DaldedorType.Psychic;
                case ItemId.InsectPlate:
                    return DaldedorType.Bug;
                case ItemId.StonePlate:
                    return DaldedorType.Rock;
                case ItemId.SpookyPlate:
                    return DaldedorType.Ghost;
                case ItemId.DracoPlate:
                    return DaldedorType.Dragon;
                case ItemId.DreadPlate:
                    return DaldedorType.Dark;
                case ItemId.IronPlate:
                    return DaldedorType.Steel;
                case ItemId.PixiePlate:
                    return DaldedorType.Fairy;
                default:
                    return DaldedorType.Normal;
            }
        }
    }

    public class AlwaysCritMove : MoveScript
    {
        /// <summary>
        /// Returns 1 for every context, regardless of attacker, defender or state;
        /// CritGuaranteedMove below returns the same value.
        /// </summary>
        public override int ModifyCritRatio(MoveContext context)
        {
            return 1;
        }
    }

    public class LowerAccuracyMove : MoveScript
    {
        public override void OnHit(MoveContext context)
        {
            // Lowers the defender's Accuracy by one stage through the shared StatStageMove helper,
            // which also handles the event for the change.
            StatStageMove.ApplyStatStageChange(context, context.Defender, StatType.Accuracy, -1);
        }
    }

    public class ItemBoostKnockOffMove : MoveScript
    {
        /// <summary>
        /// Returns 1.5 when the defender holds any item that is not a signature item, and 1
        /// otherwise. This check does not look at StickyHold, so a StickyHold holder with an
        /// ordinary item still takes the 1.5x modifier but keeps its item in OnAfterHit.
        /// </summary>
        public override float DamageModifier(MoveContext context)
        {
            if (!string.IsNullOrEmpty(context.Defender.HeldItemString) && !HoldsSignatureItem(context.Defender))
            {
                return 1.5f;
            }
            return 1f;
        }

        public override void OnAfterHit(MoveContext context)
        {
            // Runs after damage, and the message is added before the item is cleared. It uses
            // HeldItemString, the raw key, rather than a looked-up display name.
            BattleDaldedor target = context.Defender;
            if (string.IsNullOrEmpty(target.HeldItemString))
            {
                return;
            }
            if (target.Ability == AbilityId.StickyHold)
            {
                return;
            }
            if (HoldsSignatureItem(target))
            {
                return;
            }
            string itemName = target.HeldItemString;
            context.Events.Add(new MessageEvent
            {
                IsPlayer = target.SideIndex == 0,
                SlotIndex = target.SlotIndex,
                Message = $"{context.Attacker.DisplayName}{StringDecryptor.GetString393()}{target.DisplayName}{StringDecryptor.GetString326()}{itemName}{StringDecryptor.GetString290()}"
            });
            target.SetBattleItem(null);
        }

        /// <summary>
        /// Returns false at once for the default item. Otherwise it matches species dex number 493
        /// with a plate, 487 with GriseousOrb, and 649 with one of the four drives; any other
        /// pairing is not a signature item.
        /// </summary>
        private static bool HoldsSignatureItem(BattleDaldedor daldedor)
        {
            ItemId item = daldedor.HeldItem;
            if (item == default(ItemId))
            {
                return false;
            }
            int dexNumber = daldedor.Instance.SpeciesDexNumber;
            if (dexNumber == 493 && IsPlate(item))
            {
                return true;
            }
            if (dexNumber == 487 && item == ItemId.GriseousOrb)
            {
                return true;
            }
            if (dexNumber == 649)
            {
                if (item == ItemId.BurnDrive || item == ItemId.ChillDrive || item == ItemId.DouseDrive || item == ItemId.ShockDrive)
                {
                    return true;
                }
            }
            return false;
        }

        private static bool IsPlate(ItemId item)
        {
            int id = (int)item;
            // Treats ids 275 through 290 inclusive as plates, and adds PixiePlate separately
            // because its id lies outside that range.
            return (id >= 275 && id <= 290) || item == ItemId.PixiePlate;
        }
    }

    public class LastResortMove : MoveScript
    {
        public override bool OnTryMove(MoveContext context)
        {
            BattleDaldedor user = context.Attacker;
            MoveSlot[] moves = user.Instance.Moves;
            int otherMoves = 0;
            int usedMoves = 0;
            // Counts the filled move slots other than LastResort, and how many of them appear in
            // MovesUsedSinceEntry. Empty slots and null entries are skipped.
            for (int i = 0; i < moves.Length; i++)
            {
                if (moves[i] != null && !string.IsNullOrEmpty(moves[i].MoveId) && moves[i].MoveEnum != MoveId.LastResort)
                {
                    otherMoves++;
                    if (user.MovesUsedSinceEntry.Contains(moves[i].MoveEnum))
                    {
                        usedMoves++;
                    }
                }
            }
            // Fails when no other moves exist or when any of them is still unused. For example,
            // with Tackle, LastResort and Growl known and only Tackle used, otherMoves is 2 and
            // usedMoves is 1, so the move fails.
            if (otherMoves == 0 || usedMoves < otherMoves)
            {
                context.Events.Add(new MessageEvent { IsPlayer = user.SideIndex == 0, SlotIndex = user.SlotIndex, Message = StringDecryptor.GetString284() });
                context.Failed = true;
                return false;
            }
            return true;
        }
    }

    public class PlainMoveM : MoveScript
    {
    }

    public class CritGuaranteedMove : MoveScript
    {
        public override int ModifyCritRatio(MoveContext context)
        {
            return 1;
        }
    }

    public class PlainMoveN : MoveScript
    {
    }

    public class PlainMoveO : MoveScript
    {
    }

    public class LeechSeedMove : MoveScript
    {
        /// <summary>
        /// Grass-type defenders block the move before OnHit runs: a NoEffectEvent with a fixed
        /// reason is posted and false is returned.
        /// </summary>
        public override bool OnTryHit(MoveContext context)
        {
            if (context.Defender.HasType(DaldedorType.Grass))
            {
                context.Events.Add(new NoEffectEvent { IsPlayer = context.Defender.SideIndex == 0, SlotIndex = context.Defender.SlotIndex, DaldedorName = context.Defender.DisplayName, Reason = StringDecryptor.GetString320() });
                return false;
            }
            return true;
        }

        public override void OnHit(MoveContext context)
        {
            // The defender's LeechSeedTarget holds the attacker that seeded it. A non-null value
            // means the defender is already seeded, so only a message is posted and the first
            // seeder is kept.
            if (context.Defender.LeechSeedTarget != null)
            {
                context.Events.Add(new MessageEvent { IsPlayer = context.Attacker.SideIndex == 0, Message = context.Defender.DisplayName + StringDecryptor.GetString394() });
                return;
            }
            context.Defender.LeechSeedTarget = context.Attacker;
            context.Events.Add(new MessageEvent { IsPlayer = context.Defender.SideIndex == 0, Message = context.Defender.DisplayName + StringDecryptor.GetString395() });
        }
    }

    public class LowerDefenseMove : MoveScript
    {
        public override void OnHit(MoveContext context)
        {
            StatStageMove.ApplyStatStageChange(context, context.Defender, StatType.Defense, -1);
        }
    }

    public class PlainMoveP : MoveScript
    {
    }

    public class LightScreenMove : MoveScript
    {
        public override void OnHit(MoveContext context)
        {
            // The screen is stored on the attacker's side. If turns remain, the move posts the
            // fixed message and changes nothing, without setting context.Failed.
            BattleSide side = context.State.Sides[context.Attacker.SideIndex];
            if (side.LightScreenTurns > 0)
            {
                context.Events.Add(new MessageEvent { IsPlayer = context.Attacker.SideIndex == 0, Message = StringDecryptor.GetString284() });
                return;
            }
            // The duration is 8 turns when ItemProcessor resolves the attacker's item to
            // LightClay, and 5 otherwise.
            side.LightScreenTurns = ItemProcessor.ResolveHeldItem(context.Attacker) == ItemId.LightClay ? 8 : 5;
            context.Events.Add(new MessageEvent { IsPlayer = context.Attacker.SideIndex == 0, Message = StringDecryptor.GetString396() });
        }
    }

    public class LinkVolatileToDefenderMove : MoveScript
    {
        public override void OnHit(MoveContext context)
        {
            // Adds the volatile, then stores the current defender as data under a second key, so
            // later code can find which battler the volatile is linked to. The volatile is not
            // checked for first, so a repeat use overwrites the stored defender.
            context.Attacker.AddVolatile(StringDecryptor.GetString397());
            context.Attacker.SetVolatileData(StringDecryptor.GetString398(), context.Defender);
            context.Events.Add(new MessageEvent { IsPlayer = context.Attacker.SideIndex == 0, SlotIndex = context.Attacker.SlotIndex, Message = context.Attacker.DisplayName + StringDecryptor.GetString399() + context.Defender.DisplayName + StringDecryptor.GetString290() });
        }
    }

    public class PlainMoveQ : MoveScript
    {
    }

    public class PlainMoveR : MoveScript
    {
    }

    public class LuckyChantMove : MoveScript
    {
        public override void OnHit(MoveContext context)
        {
            // Side-wide and lasting 5 turns. A use while turns remain fails and leaves the
            // existing count untouched, so the count is never refreshed.
            BattleSide side = context.State.Sides[context.Attacker.SideIndex];
            if (side.LuckyChantTurns > 0)
            {
                context.Events.Add(new MessageEvent { IsPlayer = context.Attacker.SideIndex == 0, SlotIndex = context.Attacker.SlotIndex, Message = StringDecryptor.GetString284() });
                context.Failed = true;
                return;
            }
            side.LuckyChantTurns = 5;
            context.Events.Add(new MessageEvent { IsPlayer = context.Attacker.SideIndex == 0, Message = StringDecryptor.GetString400() });
        }
    }

    public class LunarDanceMove : MoveScript
    {
        public override void OnHit(MoveContext context)
        {
            BattleDaldedor user = context.Attacker;
            BattleSide side = context.State.Sides[user.SideIndex];
            bool hasReplacement = false;
            // Looks for any other team member with HP above 0, comparing by reference against the
            // user's own instance so that the user never counts as its own replacement.
            for (int i = 0; i < side.Team.Count; i++)
            {
                if (side.Team[i].CurrentHp > 0 && !ReferenceEquals(side.Team[i], user.Instance))
                {
                    hasReplacement = true;
                    break;
                }
            }
            // With no replacement the move fails before any HP is lost.
            if (!hasReplacement)
            {
                context.Events.Add(new MessageEvent { IsPlayer = user.SideIndex == 0, SlotIndex = user.SlotIndex, Message = StringDecryptor.GetString284() });
                context.Failed = true;
                return;
            }
            // The pending flag is set on the side before the user faints, and the DamageEvent
            // reports a new HP of 0.
            side.LunarDancePending = true;
            user.ApplyDamage(user.CurrentHp);
            context.Events.Add(new DamageEvent { IsPlayer = user.SideIndex == 0, SlotIndex = user.SlotIndex, Damage = user.MaxHp, NewHp = 0, MaxHp = user.MaxHp });
        }
    }

    public class PlainMoveS : MoveScript
    {
    }

    public class PlainMoveT : MoveScript
    {
    }

    public class ZeroAccuracyMove : MoveScript
    {
        /// <summary>
        /// Returns 0 for every context; ZeroAccuracy2Move below does the same.
        /// </summary>
        public override int ModifyAccuracy(MoveContext context)
        {
            return 0;
        }
    }

    public class VolatileEffectMove : MoveScript
    {
        public override void OnHit(MoveContext context)
        {
            // Adds the volatile on each use, with no check for whether it is already present, so a
            // repeat use succeeds and posts its message again.
            context.Attacker.AddVolatile(StringDecryptor.GetString401());
            context.Events.Add(new MessageEvent { IsPlayer = context.Attacker.SideIndex == 0, SlotIndex = context.Attacker.SlotIndex, Message = context.Attacker.DisplayName + StringDecryptor.GetString402() });
        }
    }

    public class MagicRoomMove : MoveScript
    {
        public override void OnHit(MoveContext context)
        {
            // Works as a toggle: a use while Magic Room is active ends it by setting the count to
            // 0, and a use when it is inactive starts it for 5 turns.
            if (context.State.MagicRoomTurns > 0)
            {
                context.State.MagicRoomTurns = 0;
                context.Events.Add(new MessageEvent { IsPlayer = context.Attacker.SideIndex == 0, SlotIndex = context.Attacker.SlotIndex, Message = StringDecryptor.GetString403() });
                return;
            }
            context.State.MagicRoomTurns = 5;
            context.Events.Add(new MessageEvent { IsPlayer = context.Attacker.SideIndex == 0, SlotIndex = context.Attacker.SlotIndex, Message = StringDecryptor.GetString404() });
        }
    }

    public class ZeroAccuracy2Move : MoveScript
    {
        public override int ModifyAccuracy(MoveContext context)
        {
            return 0;
        }
    }

    public class MagnetRiseMove : MoveScript
    {
        public override void OnHit(MoveContext context)
        {
            BattleDaldedor user = context.Attacker;
            // Fails if the user already has turns left, was smacked down, carries the volatile
            // that AddVolatileEffectMove adds, or Gravity is active. Any one of these is enough.
            if (user.MagnetRiseTurns > 0 || user.SmackedDown || user.HasVolatile(StringDecryptor.GetString315()) || context.State.GravityTurns > 0)
            {
                context.Events.Add(new MessageEvent { IsPlayer = user.SideIndex == 0, SlotIndex = user.SlotIndex, Message = StringDecryptor.GetString284() });
                context.Failed = true;
                return;
            }
            user.MagnetRiseTurns = 5;
            context.Events.Add(new MessageEvent { IsPlayer = user.SideIndex == 0, SlotIndex = user.SlotIndex, Message = user.DisplayName + StringDecryptor.GetString405() });
        }
    }

    public class MagnitudeMove : MoveScript
    {
        public override bool CanHitSemiInvulnerable(MoveContext context)
        {
            // Lets the move reach a semi-invulnerable defender only when that defender is charging
            // Dig.
            return context.Defender.ChargingMove == MoveId.Dig;
        }

        public override float DamageModifier(MoveContext context)
        {
            // Doubles damage against a defender that is invulnerable while charging Dig, matching
            // the case CanHitSemiInvulnerable allows; all other cases use 1.
            if (context.Defender != null && context.Defender.IsInvulnerable && context.Defender.ChargingMove == MoveId.Dig)
            {
                return 2f;
            }
            return 1f;
        }

        public override int BasePowerCallback(MoveContext context)
        {
            // One roll picks both the magnitude and the base power in cumulative bands: up to 5,
            // 6–15, 16–35, 36–65, 66–85, 86–95, and above 95. For example, a roll of 40 falls in
            // the 36–65 band and gives magnitude 7 with power 70.
            int roll = BattleUtils.RandomInt(1, 100);
            int magnitude;
            int power;
            if (roll <= 5)
            {
                magnitude = 4;
                power = 10;
            }
            else if (roll <= 15)
            {
                magnitude = 5;
                power = 30;
            }
            else if (roll <= 35)
            {
                magnitude = 6;
                power = 50;
            }
            else if (roll <= 65)
            {
                magnitude = 7;
                power = 70;
            }
            else if (roll <= 85)
            {
                magnitude = 8;
                power = 90;
            }
            else if (roll <= 95)
            {
                magnitude = 9;
                power = 110;
            }
            else
            {
                magnitude = 10;
                power = 150;
            }
            // The chosen magnitude is announced each time base power is computed, before the power
            // is returned.
            context.Events.Add(new MessageEvent
            {
                IsPlayer = context.Attacker.SideIndex == 0,
                SlotIndex = context.Attacker.SlotIndex,
                Message = $"{StringDecryptor.GetString407()}{magnitude}{StringDecryptor.GetString290()}"
            });
            return power;
        }
    }

    public class TrapDefenderMove : MoveScript
    {
        /// <summary>
        /// Ghost-type defenders are unaffected: a NoEffectEvent with no reason text is posted and
        /// the hit is stopped.
        /// </summary>
        public override bool OnTryHit(MoveContext context)
        {
            if (context.Defender.HasType(DaldedorType.Ghost))
            {
                context.Events.Add(new NoEffectEvent { IsPlayer = context.Defender.SideIndex == 0, SlotIndex = context.Defender.SlotIndex, DaldedorName = context.Defender.DisplayName });
                return false;
            }
            return true;
        }

        public override void OnHit(MoveContext context)
        {
            // A defender that is already trapped leaves the state unchanged and only receives a
            // message; context.Failed is not set.
            if (context.Defender.IsTrapped)
            {
                context.Events.Add(new MessageEvent { IsPlayer = context.Attacker.SideIndex == 0, Message = StringDecryptor.GetString284() });
                return;
            }
            context.Defender.IsTrapped = true;
            context.Events.Add(new MessageEvent { IsPlayer = context.Defender.SideIndex == 0, Message = context.Defender.DisplayName + StringDecryptor.GetString408() });
        }
    }

    public class RaiseAttackMove : MoveScript
    {
        public override void OnHit(MoveContext context)
        {
            // Raises the attacker's own Attack by one stage through the shared helper.
            StatStageMove.ApplyStatStageChange(context, context.Attacker, StatType.Attack, 1);
        }
    }

    public class AlwaysFailMove : MoveScript
    {
        /// <summary>
        /// Fails on every use before any hit logic runs, posting the fixed message; context.Failed
        /// is not set here.
        /// </summary>
        public override bool OnTryMove(MoveContext context)
        {
            context.Events.Add(new MessageEvent { IsPlayer = context.Attacker.SideIndex == 0, SlotIndex = context.Attacker.SlotIndex, Message = StringDecryptor.GetString284() });
            return false;
        }
    }

    public class PlainMoveU : MoveScript
    {
    }

    public class PlainMoveV : MoveScript
    {
    }

    public class PlainMoveW : MoveScript
    {
    }

    public class MementoMove : MoveScript
    {
        /// <summary>
        /// A plain property that always returns true; it does not override a MoveScript member.
        /// </summary>
        public bool IsUserFaintingMove => true;

        public override void OnHit(MoveContext context)
        {
            BattleDaldedor user = context.Attacker;
            BattleDaldedor target = context.Defender;
            // Each stat drop is applied and reported on its own. A return of 0 from
            // ApplyStatChange marks that event as failed, and the user still faints afterwards.
            int attackChange = target.ApplyStatChange(StatType.Attack, -2);
            context.Events.Add(new StatChangeEvent { IsPlayer = target.SideIndex == 0, SlotIndex = target.SlotIndex, Stat = StringDecryptor.GetString409(), Stages = -2, Failed = attackChange == 0, DaldedorName = target.DisplayName });
            int spAttackChange = target.ApplyStatChange(StatType.SpAttack, -2);
            context.Events.Add(new StatChangeEvent { IsPlayer = target.SideIndex == 0, SlotIndex = target.SlotIndex, Stat = StringDecryptor.GetString410(), Stages = -2, Failed = spAttackChange == 0, DaldedorName = target.DisplayName });
            // The user faints by taking damage equal to its current HP, after both stat changes
            // and whether or not they took effect.
            user.ApplyDamage(user.CurrentHp);
            context.Events.Add(new FaintEvent { IsPlayer = user.SideIndex == 0, SlotIndex = user.SlotIndex, DaldedorName = user.DisplayName });
        }
    }

    public class MetalBurstMove : MoveScript
    {
        /// <summary>
        /// Requires that the user was hit this turn, took positive damage, and has a recorded
        /// attacker. The move that hit it must also resolve to a non-status move.
        /// </summary>
        public override bool OnTryMove(MoveContext context)
        {
            BattleDaldedor user = context.Attacker;
            if (!user.WasHitThisTurn || user.LastDamageTaken <= 0 || user.LastAttacker == null)
            {
                context.Events.Add(new MessageEvent { IsPlayer = user.SideIndex == 0, SlotIndex = user.SlotIndex, Message = StringDecryptor.GetString284() });
                context.Failed = true;
                return false;
            }
            // The move id is converted to int to look up MoveData. A missing DataManager or an
            // unknown id gives null, which fails the move in the same way as a status move.
            MoveData lastMove = DataManager.Instance?.GetMove((int)user.LastMoveHitBy);
            if (lastMove == null || lastMove.Category == MoveCategory.Status)
            {
                context.Events.Add(new MessageEvent { IsPlayer = user.SideIndex == 0, SlotIndex = user.SlotIndex, Message = StringDecryptor.GetString284() });
                context.Failed = true;
                return false;
            }
            return true;
        }

        public override int FixedDamage(MoveContext context)
        {
            // Integer arithmetic truncates the result. For example, 45 damage taken gives 45 * 3 /
            // 2 = 135 / 2 = 67.
            return context.Attacker.LastDamageTaken * 3 / 2;
        }
    }

    public class PlainMoveX : MoveScript
    {
    }

    public class LowerSpDefenseMove : MoveScript
    {
        public override void OnHit(MoveContext context)
        {
            // Applies a two-stage drop to the defender's SpDefense, unlike the one-stage drops in
            // the other Lower* moves.
            StatStageMove.ApplyStatStageChange(context, context.Defender, StatType.SpDefense, -2);
        }
    }

    public class PlainMoveY : MoveScript
    {
    }

    public class MetronomeMove : MoveScript
    {
        /// <summary>
        /// Moves that Metronome never picks; the set also includes Metronome itself.
        /// </summary>
        private static readonly HashSet<MoveId> ExcludedMoves = new HashSet<MoveId>
        {
            MoveId.Metronome,
            MoveId.Struggle,
            MoveId.Sketch,
            MoveId.Mimic,
            MoveId.Transform,
            MoveId.MeFirst,
            MoveId.Copycat,
            MoveId.MirrorMove,
            MoveId.SleepTalk,
            MoveId.Assist,
            MoveId.NaturePower,
            MoveId.Protect,
            MoveId.Detect,
            MoveId.Endure,
            MoveId.DestinyBond,
            MoveId.Snatch,
            MoveId.Feint,
            MoveId.WideGuard,
            MoveId.QuickGuard,
            MoveId.HelpingHand,
            MoveId.Counter,
            MoveId.MirrorCoat,
            MoveId.Covet,
            MoveId.Thief,
            MoveId.FocusPunch,
            MoveId.FollowMe,
            MoveId.AfterYou,
            MoveId.Quash
        };

        public override void OnHit(MoveContext context)
        {
            // Without loaded move data there is nothing to choose from, so the move fails with the
            // fixed message.
            IEnumerable<MoveData> allMoves = DataManager.Instance?.AllMoves;
            if (allMoves == null)
            {
                context.Events.Add(new MessageEvent { IsPlayer = context.Attacker.SideIndex == 0, SlotIndex = context.Attacker.SlotIndex, Message = StringDecryptor.GetString284() });
                context.Failed = true;
                return;
            }
            // Candidates are every loaded move that is not excluded and has a NumericId above 0.
            // If none are left, the move fails with no message.
            List<MoveData> candidates = allMoves.Where(move => !ExcludedMoves.Contains(move.MoveEnum) && move.NumericId > 0).ToList();
            if (candidates.Count == 0)
            {
                context.Failed = true;
                return;
            }
            // Picks a random index between 0 and Count - 1 and announces the chosen move's name
            // before running it.
            MoveData chosen = candidates[BattleUtils.RandomInt(0, candidates.Count - 1)];
            context.Events.Add(new MessageEvent { IsPlayer = context.Attacker.SideIndex == 0, SlotIndex = context.Attacker.SlotIndex, Message = StringDecryptor.GetString411() + chosen.Name + StringDecryptor.GetString290() });
            if (context.Processor != null)
            {
                // Runs the chosen move through the processor as the same attacker against the same
                // targets, and appends its events after the announcement. With no processor, only
                // the announcement is added.
                List<BattleEvent> events = context.Processor.ExecuteMove(context.Attacker, -1, context.Targets, chosen.MoveEnum);
                context.Events.AddRange(events);
            }
        }
    }
}
