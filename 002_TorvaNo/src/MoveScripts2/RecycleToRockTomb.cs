/*
 * More move behaviour scripts: item retrieval from a stored volatile, a Reflect barrier, type
 * copying, status cures, a sleep chance, Rest, and base-power formulas. Each overrides MoveScript
 * hooks that read a MoveContext, change battler or side state, and append events to
 * context.Events. Several failure paths add a fail message and set context.Failed. The power
 * scripts compute a value in BasePowerCallback from side state, friendship or current HP. A second
 * namespace adds a subclass of RandomHitCountMove with no changes of its own.
 */
using System;
using System.Linq;
using TorvaNo.Battle;
using TorvaNo.Data;
using Localization;

namespace MoveScripts2
{
    // ==================== ITEM RECOVERY ====================

    /// <summary>
    /// Gives the user back an item stored in a volatile. Fails if nothing is stored or the user already holds an item.
    /// </summary>
    public class ItemSwapMove : MoveScript
    {
        /// <summary>
        /// Reads an item name stored as volatile data on the user. It fails when nothing is stored
        /// or when the user already holds a non-empty item. Otherwise it sets the stored item as
        /// the battle item and reports it by name.
        /// </summary>
        public override void OnHit(MoveContext context)
        {
            var attacker = context.Attacker;
            string storedItem = attacker.GetVolatileData<string>(StringDecryptor.GetString456());

            if (string.IsNullOrEmpty(storedItem) || !string.IsNullOrEmpty(attacker.HeldItemString))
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

            attacker.SetBattleItem(storedItem);
            // The stored volatile is removed only after the item is set, so the same stored item
            // cannot be given back a second time.
            attacker.RemoveVolatile(StringDecryptor.GetString456());

            context.Events.Add(new MessageEvent
            {
                IsPlayer = attacker.SideIndex == 0,
                SlotIndex = attacker.SlotIndex,
                Message = attacker.DisplayName + StringDecryptor.GetString457() + storedItem + StringDecryptor.GetString290()
            });
        }
    }

    // ==================== REFLECT ====================

    /// <summary>
    /// Reflect - Establishes a Reflect barrier on the user's side.
    /// </summary>
    public class ReflectMove : MoveScript
    {
        /// <summary>
        /// Only sets the counter when no Reflect turns remain. The duration is 8 turns when the
        /// resolved held item is Light Clay and 5 turns otherwise.
        /// </summary>
        public override void OnHit(MoveContext context)
        {
            var side = context.State.Sides[context.Attacker.SideIndex];
            if (side.ReflectTurns > 0)
            {
                context.Events.Add(new MessageEvent
                {
                    IsPlayer = context.Attacker.SideIndex == 0,
                    Message = "But it failed!"
                });
                return;
            }

            side.ReflectTurns = ItemProcessor.ResolveHeldItem(context.Attacker) == ItemId.LightClay ? 8 : 5;
            context.Events.Add(new MessageEvent
            {
                IsPlayer = context.Attacker.SideIndex == 0,
                Message = "A protective veil of light surrounded the team!"
            });
        }
    }

    // ==================== TYPE MANIPULATIONS ====================

    /// <summary>
    /// Changes the user's types to the target's types.
    /// </summary>
    public class TypeCopyMove : MoveScript
    {
        /// <summary>
        /// ToArray gives the attacker a new array holding the defender's types, so later writes to
        /// one array do not change the other.
        /// </summary>
        public override void OnHit(MoveContext context)
        {
            var attacker = context.Attacker;
            var defender = context.Defender;

            attacker.OverrideTypes = defender.Types.ToArray();
            string typesStr = string.Join("/", defender.Types.Select(t => t.ToString()));

            context.Events.Add(new MessageEvent
            {
                IsPlayer = attacker.SideIndex == 0,
                SlotIndex = attacker.SlotIndex,
                Message = attacker.DisplayName + StringDecryptor.GetString459() + defender.DisplayName + StringDecryptor.GetString460()
            });
        }
    }

    // ==================== STATUS CURES ====================

    /// <summary>
    /// Cures the user's burn, paralysis or poison. Fails for any other status.
    /// </summary>
    public class StatusCureMove : MoveScript
    {
        /// <summary>
        /// Accepts only Burn, Paralysis, Poison and BadPoison, and anything else, including no
        /// status, fails. The old status is captured before clearing so the StatusEvent names the
        /// cured condition.
        /// </summary>
        public override void OnHit(MoveContext context)
        {
            var attacker = context.Attacker;
            var status = attacker.Instance.Status;

            if (status != StatusCondition.Burn && status != StatusCondition.Paralysis
                && status != StatusCondition.Poison && status != StatusCondition.BadPoison)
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

            attacker.Instance.Status = StatusCondition.None;
            context.Events.Add(new StatusEvent
            {
                IsPlayer = attacker.SideIndex == 0,
                SlotIndex = attacker.SlotIndex,
                Status = status,
                Cured = true,
                DaldedorName = attacker.DisplayName
            });
        }
    }

    // ==================== SLEEP ====================

    /// <summary>
    /// Has a 10% chance to put the target to sleep, unless an uproar is active.
    /// </summary>
    public class SleepChanceEffect : MoveScript
    {
        /// <summary>
        /// Returns true whatever the state of the battle.
        /// </summary>
        public bool CanApplySleep() => true;

        /// <summary>
        /// The &amp;&amp; chain short-circuits, so the 10% roll is drawn only when the defender has
        /// no status and no uproar is active.
        /// </summary>
        public override void OnAfterHit(MoveContext context)
        {
            var defender = context.Defender;
            if (defender.IsFainted) return;

            if (defender.Instance.Status == StatusCondition.None && !BattleUtils.IsUproarActive(context.State) && BattleUtils.RandomChance(10))
            {
                defender.Instance.Status = StatusCondition.Sleep;
                context.Events.Add(new StatusEvent
                {
                    IsPlayer = defender.SideIndex == 0,
                    SlotIndex = defender.SlotIndex,
                    Status = StatusCondition.Sleep,
                    DaldedorName = defender.DisplayName
                });
                context.Events.Add(new MessageEvent
                {
                    IsPlayer = defender.SideIndex == 0,
                    Message = defender.DisplayName + StringDecryptor.GetString461()
                });
            }
        }
    }

    /// <summary>
    /// Rest - Fully heals the user, cures its status and puts it to sleep for 2 turns.
    /// </summary>
    public class RestMove : MoveScript
    {
        /// <summary>
        /// Checks run in this order: already asleep, Insomnia or Vital Spirit, Leaf Guard in sun,
        /// heal block, full HP. Each sets Failed, and heal block uses its own message. On success
        /// it clears any old status, heals to full, then applies Sleep with volatile data 2.
        /// </summary>
        public override void OnHit(MoveContext context)
        {
            var attacker = context.Attacker;

            if (attacker.Instance.Status == StatusCondition.Sleep)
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

            // Abilities that prevent sleep
            if (attacker.Ability == AbilityId.Insomnia || attacker.Ability == AbilityId.VitalSpirit)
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

            // With a null State the ?. comparison is false, so Leaf Guard does not block Rest
            // then.
            if (attacker.Ability == AbilityId.LeafGuard && context.State?.CurrentWeather == Weather.Sun)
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

            if (attacker.HealBlockTurns > 0)
            {
                context.Events.Add(new MessageEvent
                {
                    IsPlayer = attacker.SideIndex == 0,
                    SlotIndex = attacker.SlotIndex,
                    Message = attacker.DisplayName + StringDecryptor.GetString381()
                });
                context.Failed = true;
                return;
            }

            if (attacker.CurrentHp >= attacker.MaxHp)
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

            // Clearing the old status first makes a cure event, for example for Burn, come before
            // the Sleep event.
            if (attacker.Instance.Status != StatusCondition.None)
            {
                var oldStatus = attacker.Instance.Status;
                attacker.Instance.Status = StatusCondition.None;
                context.Events.Add(new StatusEvent
                {
                    IsPlayer = attacker.SideIndex == 0,
                    SlotIndex = attacker.SlotIndex,
                    Status = oldStatus,
                    Cured = true,
                    DaldedorName = attacker.DisplayName
                });
            }

            // Asks for MaxHp of healing and reports the amount Heal returns.
            int healed = attacker.Heal(attacker.MaxHp);
            context.Events.Add(new HealEvent
            {
                IsPlayer = attacker.SideIndex == 0,
                SlotIndex = attacker.SlotIndex,
                Amount = healed,
                NewHp = attacker.CurrentHp,
                MaxHp = attacker.MaxHp
            });

            attacker.Instance.Status = StatusCondition.Sleep;
            // Stores 2 in a volatile alongside the Sleep status.
            attacker.SetVolatileData(StringDecryptor.GetString462(), 2);

            context.Events.Add(new StatusEvent
            {
                IsPlayer = attacker.SideIndex == 0,
                SlotIndex = attacker.SlotIndex,
                Status = StatusCondition.Sleep,
                DaldedorName = attacker.DisplayName
            });
            context.Events.Add(new MessageEvent
            {
                IsPlayer = attacker.SideIndex == 0,
                SlotIndex = attacker.SlotIndex,
                Message = attacker.DisplayName + StringDecryptor.GetString463()
            });
        }
    }

    // ==================== POWER FORMULAS ====================

    /// <summary>
    /// Doubles the move's power if an ally fainted last turn.
    /// </summary>
    public class RetaliateMove : MoveScript
    {
        /// <summary>
        /// Doubles the move's Power when the attacker's side recorded an ally fainting last turn,
        /// so 70 becomes 140. Otherwise it returns 0.
        /// </summary>
        public override int BasePowerCallback(MoveContext context)
        {
            if (context.State.Sides[context.Attacker.SideIndex].AllyFaintedLastTurn)
            {
                return context.Move.Power * 2;
            }

            return 0;
        }
    }

    /// <summary>
    /// Base power grows with friendship: Math.Max(1, happiness * 10 / 25).
    /// </summary>
    public class FriendshipPowerMove : MoveScript
    {
        /// <summary>
        /// Uses integer math: happiness 255 gives 2550 / 25 = 102, and 100 gives 40. Happiness 0
        /// gives 0, which Math.Max raises to 1.
        /// </summary>
        public override int BasePowerCallback(MoveContext context)
        {
            int happiness = context.Attacker.Instance.Happiness;
            return Math.Max(1, happiness * 10 / 25);
        }
    }

    /// <summary>
    /// Base power rises as the user's remaining HP falls.
    /// </summary>
    public class WringOutMove : MoveScript
    {
        /// <summary>
        /// Scales HP to a 0–48 range with integer division and requires MaxHp above 0. For example,
        /// 100/200 HP gives 24 and power 40, full HP gives 48 and power 20, and 1/200 HP gives 0
        /// and power 200.
        /// </summary>
        public override int BasePowerCallback(MoveContext context)
        {
            var attacker = context.Attacker;
            int hpRatio = attacker.CurrentHp * 48 / attacker.MaxHp;

            if (hpRatio <= 1) return 200;
            if (hpRatio <= 4) return 150;
            if (hpRatio <= 9) return 100;
            if (hpRatio <= 16) return 80;
            if (hpRatio <= 32) return 40;
            return 20;
        }
    }

    // ==================== PLAIN MOVES ====================

    public class NoEffectMove : MoveScript { }

    /// <summary>
    /// Classes with no overrides, so every hook runs MoveScript's own behaviour.
    /// </summary>
    public class ConstantMove : MoveScript { }

    public class FlatMove : MoveScript { }

    public class BareMove : MoveScript { }

    public class MinimalMove : MoveScript { }

    public class UnadornedMove : MoveScript { }
}

namespace ExtraMoveScripts
{
    /// <summary>
    /// Adds nothing to RandomHitCountMove, so its behaviour is entirely that base class's.
    /// </summary>
    public class ExtendedMoveScript2 : MoveScripts2.RandomHitCountMove { }
}
