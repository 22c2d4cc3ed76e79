/*
 * Move scripts that each override one or more MoveScript hooks and report results by adding events
 * to context.Events. One raises the target's Special Attack by two stages, one returns a charge
 * condition that makes the user invulnerable, and one sets a Focus Energy flag that blocks reuse.
 * Fling spreads across five hooks that all read the user's held item: OnTryMove fails without one,
 * BasePowerCallback turns it into power, OnModifyMove names it, OnAfterHit applies its side effect
 * and OnAfterMove clears it. Failures set context.Failed and send a shared failure message.
 */
using System.Collections.Generic;
using TorvaNo.Battle;
using TorvaNo.Data;
using Localization;

namespace MoveEffects2
{
    public class SpAttackRaiseScript : MoveScript
    {
        public override void OnHit(MoveContext context)
        {
            // Raises the target's Special Attack, not the user's; messages are sent only if a
            // stage actually changed.
            int changed = context.Defender.ApplyStatChange(StatType.SpAttack, 2);
            // A zero return means no stage moved, and then nothing at all is reported.
            if (changed != 0)
            {
                // Stages carries the returned count rather than the requested 2, so a raise that
                // is cut short shows its real size.
                context.Events.Add(new StatChangeEvent
                {
                    IsPlayer = context.Defender.SideIndex == 0,
                    SlotIndex = context.Defender.SlotIndex,
                    Stat = StringDecryptor.GetString358(),
                    Stages = changed,
                    DaldedorName = context.Defender.DisplayName
                });
                context.Events.Add(new MessageEvent
                {
                    IsPlayer = context.Defender.SideIndex == 0,
                    Message = BattleUtils.StatChangeMessage(
                        context.Defender.DisplayName, StringDecryptor.GetString358(), changed)
                });
            }
        }
    }
    public class FlingScript : MoveScript
    {
        public override bool OnTryMove(MoveContext context)
        {
            // Fails with no held item.
            if (string.IsNullOrEmpty(context.Attacker.HeldItemString))
            {
                context.Events.Add(new MessageEvent
                {
                    IsPlayer = context.Attacker.SideIndex == 0,
                    SlotIndex = context.Attacker.SlotIndex,
                    Message = StringDecryptor.GetString284()
                });
                // Both Failed and the false return mark the move as stopped.
                context.Failed = true;
                return false;
            }
            return true;
        }

        public override int BasePowerCallback(MoveContext context)
        {
            // HeldItem is the enum key for the power table, while HeldItemString is the key for
            // the item data lookup.
            var attackerItem = context.Attacker.HeldItem;
            // The table gives power first; an item not in it falls back to 10 for berries and 30
            // for anything else.
            if (ItemPowerValue.TryGetValue(attackerItem, out var power))
                return power;

            
            // If DataManager.Instance or the item record is null, itemData is null and power falls
            // through to 30. For example, a berry missing from the table gives 10, and Iron Ball
            // gives 130.
            var itemData = DataManager.Instance?.GetItem(context.Attacker.HeldItemString!);
            if (itemData?.Category == ItemCategory.Berries)
                return 10;

            return 30;
        }

        public override void OnModifyMove(MoveContext context)
        {
            var attacker = context.Attacker;
            // The throw is announced only when an item is held.
            if (!string.IsNullOrEmpty(attacker.HeldItemString))
            {
                // The shown name is the item data's Name, or the raw HeldItemString when no record
                // is found.
                context.Events.Add(new MessageEvent
                {
                    IsPlayer = attacker.SideIndex == 0,
                    SlotIndex = attacker.SlotIndex,
                    Message = attacker.DisplayName + StringDecryptor.GetString359()
                              + (DataManager.Instance?.GetItem(attacker.HeldItemString!)?.Name ?? attacker.HeldItemString)
                              + StringDecryptor.GetString290()
                });
            }
        }

        public override void OnAfterMove(MoveContext context)
        {
            var attacker = context.Attacker;
            if (!string.IsNullOrEmpty(attacker.HeldItemString))
            {
                // The item is cleared after the move, once OnAfterHit has already read HeldItem
                // for the side effect.
                attacker.SetBattleItem(null);
                return;
            }
        }

        public override void OnAfterHit(MoveContext context)
        {
            var defender = context.Defender;
            // Only a target that is present and not fainted receives the thrown item's effect.
            if (defender == null || defender.IsFainted)
                return;
            ApplyThrownItemEffect(context.Attacker.HeldItem, defender, context);
        }

        /// <summary>
        /// Some thrown items add a side effect; type immunities and an existing status block the
        /// status ones.
        /// </summary>
        private static void ApplyThrownItemEffect(ItemId itemId, BattleDaldedor defender,
            MoveContext context)
        {
            // Each status case checks only for an existing status and the listed types, then sets
            // the status directly on the party instance before reporting it.
            switch (itemId)
            {
                // Toxic Orb badly poisons a target that has no status and is neither Poison nor
                // Steel type.
                case ItemId.ToxicOrb:
                    if (defender.Instance.Status != StatusCondition.None || defender.HasType(DaldedorType.Poison) || defender.HasType(DaldedorType.Steel)) break;
                    defender.Instance.Status = StatusCondition.BadPoison;
                    context.Events.Add(new StatusEvent
                    {
                        IsPlayer = defender.SideIndex == 0, SlotIndex = defender.SlotIndex,
                        Status = StatusCondition.BadPoison, DaldedorName = defender.DisplayName
                    });
                    break;
                // Flame Orb burns a target with no status unless it is Fire type.
                case ItemId.FlameOrb:
                    if (defender.Instance.Status != StatusCondition.None || defender.HasType(DaldedorType.Fire)) break;
                    defender.Instance.Status = StatusCondition.Burn;
                    context.Events.Add(new StatusEvent
                    {
                        IsPlayer = defender.SideIndex == 0, SlotIndex = defender.SlotIndex,
                        Status = StatusCondition.Burn, DaldedorName = defender.DisplayName
                    });
                    break;
                // King's Rock and Razor Fang give the same volatile and message as
                // FocusPunchScript's OnHit.
                case ItemId.KingsRock:
                case ItemId.RazorFang:
                    // A target that already has that volatile is skipped, so no second message is
                    // sent.
                    if (defender.HasVolatile(StringDecryptor.GetString353())) break;
                    defender.AddVolatile(StringDecryptor.GetString353());
                    context.Events.Add(new MessageEvent
                        { IsPlayer = defender.SideIndex == 0, Message = defender.DisplayName + StringDecryptor.GetString354() });
                    break;
                // Light Ball paralyses a target with no status unless it is Electric type.
                case ItemId.LightBall:
                    if (defender.Instance.Status != StatusCondition.None || defender.HasType(DaldedorType.Electric)) break;
                    defender.Instance.Status = StatusCondition.Paralysis;
                    context.Events.Add(new StatusEvent
                    {
                        IsPlayer = defender.SideIndex == 0, SlotIndex = defender.SlotIndex,
                        Status = StatusCondition.Paralysis, DaldedorName = defender.DisplayName
                    });
                    break;
                // Poison Barb uses the same type and status checks as Toxic Orb but gives plain
                // Poison.
                case ItemId.PoisonBarb:
                    if (defender.Instance.Status != StatusCondition.None || defender.HasType(DaldedorType.Poison) || defender.HasType(DaldedorType.Steel)) break;
                    defender.Instance.Status = StatusCondition.Poison;
                    context.Events.Add(new StatusEvent
                    {
                        IsPlayer = defender.SideIndex == 0, SlotIndex = defender.SlotIndex,
                        Status = StatusCondition.Poison, DaldedorName = defender.DisplayName
                    });
                    break;
                default:
                    // 其他所有道具（规则中未特别提及的）默认为无负面效果
                    break;
            }
        }

        // Item power values
        private static readonly Dictionary<ItemId, int> ItemPowerValue = new()
        {
            { ItemId.IronBall, 130 },
            { ItemId.HardStone, 100 },
            { ItemId.RareCandy, 30 },
            { ItemId.ChoiceBand, 10 },
            { ItemId.ChoiceScarf, 10 },
            { ItemId.ChoiceSpecs, 10 },
            { ItemId.LifeOrb, 30 },
            { ItemId.ToxicOrb, 30 },
            { ItemId.FlameOrb, 30 },
            { ItemId.FocusSash, 10 },
            { ItemId.FocusBand, 10 },
            { ItemId.KingsRock, 30 },
            { ItemId.RazorFang, 30 },
            { ItemId.LightBall, 30 },
            { ItemId.BlackSludge, 30 },
            { ItemId.Leftovers, 10 },
        };
    }

    
    /// <summary>
    /// While charging, the user is marked invulnerable, and each call returns a new MoveCondition
    /// whose message is built from the user's display name.
    /// </summary>
    public class InvulnerableChargeScript : MoveScript
    {
        public override MoveCondition GetChargeCondition(MoveContext context)
        {
            return new MoveCondition
            {
                IsInvulnerable = true,
                ChargeMessage = context.Attacker.DisplayName + StringDecryptor.GetString360(),
            };
        }
    }

    
    public class BareMoveScriptG : MoveScript
    {
    }

    
    /// <summary>
    /// Focus Energy sets a flag on the user that blocks a second use for as long as it stays set.
    /// </summary>
    public class FocusEnergyScript : MoveScript
    {
        public override void OnHit(MoveContext context)
        {
            var me = context.Attacker;

            // Fails if Focus Energy is already active, so it cannot stack.
            if (me.FocusEnergyActive)
            {
                context.Events.Add(new MessageEvent
                {
                    IsPlayer = me.SideIndex == 0,
                    SlotIndex = me.SlotIndex,
                    Message = StringDecryptor.GetString284()
                });
                // Failed marks the move as unsuccessful after the failure message.
                context.Failed = true;
                return;
            }

            // This flag is what the check above reads on any later use.
            me.FocusEnergyActive = true;
            context.Events.Add(new MessageEvent
            {
                IsPlayer = me.SideIndex == 0,
                SlotIndex = me.SlotIndex,
                Message = me.DisplayName + StringDecryptor.GetString361()
            });
        }
    }
}
