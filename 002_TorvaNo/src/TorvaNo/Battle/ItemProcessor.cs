/*
 * Each public hook turns a battle event into a call on the holder's item script by the same route.
 * It first drops out early for a fainted holder, an empty item string or a suppressed item. Then
 * it maps the item name to an ItemId through DataManager, finds the script in ItemScriptRegistry,
 * builds an ItemContext, and calls the matching hook. Value hooks return their input unchanged
 * whenever any step finds nothing. The BattleState given at construction is shared with every
 * context, and the caller's event list is passed in so scripts can append to it. End-of-turn
 * effects are split into two phases that the caller must run separately.
 */
using System;
using System.Collections.Generic;
using TorvaNo.Data;

namespace TorvaNo.Battle
{
    /// <summary>
    /// Routes held-item lifecycle hooks from battle code to ItemScript handlers.
    /// Also checks Embargo, Magic Room, and Klutz suppression before dispatching.
    /// </summary>
    public class ItemProcessor
    {
        /// <summary>
        /// Field-wide state: Magic Room turns are read from it, and it is handed to every
        /// ItemContext so scripts can see the whole battle.
        /// </summary>
        private readonly BattleState _state;

        /// <summary>
        /// Only the state is set here; MoveProcessor stays null until the caller assigns it.
        /// </summary>
        public ItemProcessor(BattleState state)
        {
            _state = state;
        }

        /// <summary>
        /// Reference to move effect processor for stat change dispatch.
        /// </summary>
        public MoveEffectProcessor MoveProcessor { get; set; }

        /// <summary>Resolves the held item id from the daldedor's held item name.</summary>
        public static ItemId ResolveHeldItem(BattleDaldedor daldedor)
        {
            // The item is always worked out from HeldItemString, so a null or empty string means
            // no item and DataManager is never touched.
            string raw = daldedor.HeldItemString;
            if (string.IsNullOrEmpty(raw))
                return ItemId.None;
            // Without a DataManager instance no name can be mapped, so every hook treats the
            // holder as itemless and does nothing.
            var dm = DataManager.Instance;
            if (dm == null) return ItemId.None;
            // The number returned by ResolveItemId is cast straight to ItemId, so it must use the
            // same numbering as the enum.
            return (ItemId)dm.ResolveItemId(raw);
        }

        /// <summary>
        /// With no move, MoveType falls back to Normal and MoveCategory to Physical. For example, a
        /// residual context reports a Normal physical move, damage 0, effectiveness 1 and no crit,
        /// so scripts must not read move fields unless a move was passed.
        /// </summary>
        private ItemContext CreateContext(BattleDaldedor holder, List<BattleEvent> events, BattleDaldedor attacker = null, MoveData move = null, int damage = 0, float effectiveness = 1.0f, bool isCrit = false)
        {
            return new ItemContext
            {
                Holder = holder,
                Attacker = attacker,
                State = _state,
                Events = events,
                Move = move,
                Damage = damage,
                Effectiveness = effectiveness,
                IsCritical = isCrit,
                MoveType = move?.Type ?? DaldedorType.Normal,
                MoveCategory = move?.Category ?? MoveCategory.Physical,
            };
        }

        /// <summary>
        /// Check whether a daldedor's held item should be suppressed (Embargo, Magic Room, Klutz).
        /// </summary>
        private bool IsItemSuppressed(BattleDaldedor daldedor)
        {
            // Embargo applies to one holder, while any positive MagicRoomTurns on the state
            // silences every holder on the field at once.
            if (daldedor.EmbargoTurns > 0) return true;
            if (_state.MagicRoomTurns > 0) return true;
            // Klutz silences the item unless it is on the exempt list; this check reads HeldItem
            // rather than resolving HeldItemString.
            if (daldedor.Ability == AbilityId.Klutz && !IsKlutzExempt(daldedor.HeldItem))
                return true;
            return false;
        }

        /// <summary>
        /// Items whose effects still activate when the holder has Klutz.
        /// </summary>
        private static bool IsKlutzExempt(ItemId id)
        {
            // Listed items still work under Klutz; any other id, None included, gives false, so
            // Klutz suppresses it.
            return id switch
            {
                ItemId.MachoBrace or ItemId.IronBall or ItemId.LaggingTail
                or ItemId.StickyBarb or ItemId.PowerBracer or ItemId.PowerBelt
                or ItemId.PowerLens or ItemId.PowerBand or ItemId.PowerAnklet
                or ItemId.PowerWeight or ItemId.FullIncense
                    => true,
                _ => false,
            };
        }

        // ================================================================
        // Effect end-phase items (runs before berries in end-of-turn order)
        // ================================================================
        private static readonly HashSet<ItemId> _endPhaseItems = new HashSet<ItemId>
        {
            ItemId.ToxicOrb, ItemId.FlameOrb, ItemId.StickyBarb,
        };

        // ================================================================
        // Residual — end-of-turn item effects
        // ================================================================

        public void OnResidual(BattleDaldedor daldedor, List<BattleEvent> events, bool endPhase = false)
        {
            // Three early exits before any lookup: the holder is fainted, holds nothing, or its
            // item is suppressed.
            if (daldedor.IsFainted) return;
            if (string.IsNullOrEmpty(daldedor.HeldItemString)) return;
            if (IsItemSuppressed(daldedor)) return;

            // Resolved once here because the id is needed twice: once for the registry lookup and
            // once for the phase set.
            var itemId = ResolveHeldItem(daldedor);
            var script = ItemScriptRegistry.Get(itemId);
            if (script != null)
            {
                // Check phase: effect items run on endPhase, berries on !endPhase
                bool isEndPhaseItem = _endPhaseItems.Contains(itemId);
                // Every item runs in exactly one of the two calls. With endPhase true only Toxic
                // Orb, Flame Orb and Sticky Barb run; with endPhase false every other scripted
                // item runs. So the caller must call this with both values each turn for all items
                // to act once.
                if (endPhase != isEndPhaseItem) return; // skip wrong phase
                var ctx = CreateContext(daldedor, events);
                script.OnResidual(ctx);
            }
        }

        // ================================================================
        // AfterDamage — item effects after a move's damage is dealt
        // ================================================================

        public void OnAfterDamage(BattleDaldedor daldedor, BattleDaldedor attacker,
            MoveData move, int damage, float effectiveness,
            List<BattleEvent> events)
        {
            if (daldedor.IsFainted) return;
            // With a substitute up, the holder's item is not told about the hit at all.
            if (daldedor.HasSubstitute) return; // items don't activate against substitute
            if (string.IsNullOrEmpty(daldedor.HeldItemString)) return;
            if (IsItemSuppressed(daldedor)) return;

            // An id with no registered script returns null, and the hook is then skipped without
            // error.
            var script = ItemScriptRegistry.Get(ResolveHeldItem(daldedor));
            if (script != null)
            {
                // Passes the attacker, move, damage and effectiveness along; isCrit keeps its
                // default of false.
                var ctx = CreateContext(daldedor, events, attacker, move, damage, effectiveness);
                script.OnAfterDamage(ctx);
            }
        }

        // ================================================================
        // AfterMoveHit — attacker item effects after successfully landing a move
        // ================================================================

        public void OnAfterMoveHit(BattleDaldedor attacker, BattleDaldedor target,
            MoveData move, int damage, List<BattleEvent> events)
        {
            // The attacker's own item is checked here, so these guards apply to the attacker
            // rather than the target.
            if (attacker.IsFainted) return;
            if (string.IsNullOrEmpty(attacker.HeldItemString)) return;
            if (IsItemSuppressed(attacker)) return;

            var script = ItemScriptRegistry.Get(ResolveHeldItem(attacker));
            if (script != null)
            {
                // The attacker is both Holder and Attacker, and the target is set separately so
                // attacker items can act on it.
                var ctx = CreateContext(attacker, events, attacker, move, damage);
                ctx.Target = target;
                script.OnAfterMoveHit(ctx);
            }
        }

        // ================================================================
        // DamagingHit — defender item effects when taking damage
        // ================================================================

        public void OnDamagingHit(BattleDaldedor holder, BattleDaldedor attacker,
            MoveData move, int damage, List<BattleEvent> events)
        {
            // Same guards as OnAfterDamage, substitute included, but for the defender's item when
            // a hit lands.
            if (holder.IsFainted) return;
            if (holder.HasSubstitute) return; // items don't activate against substitute
            if (string.IsNullOrEmpty(holder.HeldItemString)) return;
            if (IsItemSuppressed(holder)) return;

            var script = ItemScriptRegistry.Get(ResolveHeldItem(holder));
            if (script != null)
            {
                // Effectiveness is not passed, so scripts here see the default of 1.0.
                var ctx = CreateContext(holder, events, attacker, move, damage);
                script.OnDamagingHit(ctx);
            }
        }

        // ================================================================
        // OnSwitchIn
        // ================================================================

        public void OnSwitchIn(BattleDaldedor daldedor, List<BattleEvent> events)
        {
            // Switch-in items are suppressed by Embargo, Magic Room and Klutz like other hooks.
            if (daldedor.IsFainted) return;
            // No substitute check here, unlike the damage hooks.
            if (string.IsNullOrEmpty(daldedor.HeldItemString)) return;
            if (IsItemSuppressed(daldedor)) return;

            var script = ItemScriptRegistry.Get(ResolveHeldItem(daldedor));
            if (script != null)
            {
                var ctx = CreateContext(daldedor, events);
                script.OnSwitchIn(ctx);
            }
        }

        // ================================================================
        // CheckSurvive — can the item prevent KO from an attack?
        // ================================================================

        public bool CheckSurvive(BattleDaldedor daldedor, BattleDaldedor attacker,
            MoveData move, int damage, List<BattleEvent> events)
        {
            // False means the item does not prevent the KO; the holder is saved only when a script
            // returns true.
            if (string.IsNullOrEmpty(daldedor.HeldItemString)) return false;
            // A suppressed item cannot save the holder, even if the holder would otherwise
            // qualify.
            if (IsItemSuppressed(daldedor)) return false;

            var script = ItemScriptRegistry.Get(ResolveHeldItem(daldedor));
            if (script != null)
            {
                // The damage about to be dealt goes into the context so the script can compare it
                // with the holder's HP.
                var ctx = CreateContext(daldedor, events, attacker, move, damage);
                return script.OnTrySurvive(ctx);
            }
            return false;
        }

        // ================================================================
        // OnBasePower — attacker item power boost before damage calc
        // ================================================================

        public int OnBasePower(BattleDaldedor attacker, BattleDaldedor target,
            MoveData move, int basePower, List<BattleEvent> events)
        {
            // Returns the unmodified base power whenever the attacker has no usable item.
            if (string.IsNullOrEmpty(attacker.HeldItemString)) return basePower;
            if (IsItemSuppressed(attacker)) return basePower;

            var script = ItemScriptRegistry.Get(ResolveHeldItem(attacker));
            if (script != null)
            {
                // Context uses the attacker as Holder; no damage is known yet, so Damage is 0.
                var ctx = CreateContext(attacker, events, attacker, move);
                ctx.Target = target;
                return script.OnBasePower(ctx, basePower);
            }
            return basePower;
        }

        // ================================================================
        // OnModifyDamage — attacker item damage boost
        // ================================================================

        public int OnModifyDamage(BattleDaldedor attacker, BattleDaldedor target,
            MoveData move, int damage, float effectiveness,
            List<BattleEvent> events)
        {
            // The attacker's item scales the damage; defender items are handled by
            // OnDefenderModifyDamage below.
            if (string.IsNullOrEmpty(attacker.HeldItemString)) return damage;
            if (IsItemSuppressed(attacker)) return damage;

            var script = ItemScriptRegistry.Get(ResolveHeldItem(attacker));
            if (script != null)
            {
                // Both roles use script.OnModifyDamage, so a script tells them apart by whether
                // ctx.Target is the holder.
                var ctx = CreateContext(attacker, events, attacker, move, damage, effectiveness);
                ctx.Target = target; // defender — needed by Metronome and similar
                return script.OnModifyDamage(ctx, damage);
            }
            return damage;
        }

        /// <summary>
        /// Defender's held item damage reduction (e.g. resistance berries).
        /// Uses defender-role context: Holder/Target = defender.
        /// </summary>
        public int OnDefenderModifyDamage(BattleDaldedor defender, BattleDaldedor attacker,
            MoveData move, int damage, float effectiveness, List<BattleEvent> events)
        {
            // Suppression is checked before the substitute test; either one returns the damage
            // unchanged.
            if (string.IsNullOrEmpty(defender.HeldItemString)) return damage;
            if (IsItemSuppressed(defender)) return damage;
            if (defender.HasSubstitute) return damage; // items don't activate against substitute

            var script = ItemScriptRegistry.Get(ResolveHeldItem(defender));
            if (script != null)
            {
                // The defender is Holder and the attacker fills Attacker, the reverse of
                // OnModifyDamage above.
                var ctx = CreateContext(defender, events, attacker, move, damage, effectiveness);
                ctx.Target = defender; // berries check ctx.Target for PendingActivation
                return script.OnModifyDamage(ctx, damage);
            }
            return damage;
        }

        // ================================================================
        // Stat modifiers (called from effective stat calculation)
        // ================================================================

        public int OnModifyAtk(BattleDaldedor daldedor, int atk, List<BattleEvent> events)
        {
            // Stat hooks test the resolved id against None instead of the string, which also
            // covers a missing DataManager. They do not check for fainting.
            var itemId = ResolveHeldItem(daldedor);
            if (itemId == ItemId.None) return atk;
            if (IsItemSuppressed(daldedor)) return atk;

            var script = ItemScriptRegistry.Get(itemId);
            if (script != null)
            {
                // No move is given, so scripts see the Normal/Physical defaults and must base stat
                // boosts on the holder alone.
                var ctx = CreateContext(daldedor, events);
                return script.OnModifyAtk(ctx, atk);
            }
            return atk;
        }

        /// <summary>
        /// Same route as OnModifyAtk, applied to Defense.
        /// </summary>
        public int OnModifyDef(BattleDaldedor daldedor, int def, List<BattleEvent> events)
        {
            var itemId = ResolveHeldItem(daldedor);
            if (itemId == ItemId.None) return def;
            if (IsItemSuppressed(daldedor)) return def;

            var script = ItemScriptRegistry.Get(itemId);
            if (script != null)
            {
                var ctx = CreateContext(daldedor, events);
                return script.OnModifyDef(ctx, def);
            }
            return def;
        }

        /// <summary>
        /// Same route as OnModifyAtk, applied to Special Attack.
        /// </summary>
        public int OnModifySpA(BattleDaldedor daldedor, int spa, List<BattleEvent> events)
        {
            var itemId = ResolveHeldItem(daldedor);
            if (itemId == ItemId.None) return spa;
            if (IsItemSuppressed(daldedor)) return spa;

            var script = ItemScriptRegistry.Get(itemId);
            if (script != null)
            {
                var ctx = CreateContext(daldedor, events);
                return script.OnModifySpA(ctx, spa);
            }
            return spa;
        }

        /// <summary>
        /// Same route as OnModifyAtk, applied to Special Defense.
        /// </summary>
        public int OnModifySpD(BattleDaldedor daldedor, int spd, List<BattleEvent> events)
        {
            var itemId = ResolveHeldItem(daldedor);
            if (itemId == ItemId.None) return spd;
            if (IsItemSuppressed(daldedor)) return spd;

            var script = ItemScriptRegistry.Get(itemId);
            if (script != null)
            {
                var ctx = CreateContext(daldedor, events);
                return script.OnModifySpD(ctx, spd);
            }
            return spd;
        }

        // ================================================================
        // Accuracy / Crit modifiers
        // ================================================================

        public int OnModifyAccuracy(BattleDaldedor attacker, MoveData move, int accuracy, List<BattleEvent> events)
        {
            // The attacker's item adjusts its own move accuracy; the defender's side goes through
            // OnSourceModifyAccuracy.
            var itemId = ResolveHeldItem(attacker);
            if (itemId == ItemId.None) return accuracy;
            if (IsItemSuppressed(attacker)) return accuracy;

            var script = ItemScriptRegistry.Get(itemId);
            if (script != null)
            {
                // The move goes into the context so scripts can tell which move is being aimed.
                var ctx = CreateContext(attacker, events, attacker, move);
                return script.OnModifyAccuracy(ctx, accuracy);
            }
            return accuracy;
        }

        /// <summary>
        /// critStage is a stage count, not a percentage; the script returns the new stage, e.g. 0
        /// raised to 1.
        /// </summary>
        public int OnModifyCritRatio(BattleDaldedor attacker, MoveData move, int critStage, List<BattleEvent> events)
        {
            var itemId = ResolveHeldItem(attacker);
            if (itemId == ItemId.None) return critStage;
            if (IsItemSuppressed(attacker)) return critStage;

            var script = ItemScriptRegistry.Get(itemId);
            if (script != null)
            {
                // The holder is passed as Attacker too, matching the other attacker-side hooks.
                var ctx = CreateContext(attacker, events, attacker, move);
                return script.OnModifyCritRatio(ctx, critStage);
            }
            return critStage;
        }

        // ================================================================
        // Charge skip (e.g. Power Herb)
        // ================================================================

        /// <summary>
        /// Check if the daldedor's held item allows skipping a charge turn.
        /// If true, the move should fire immediately as a normal attack.
        /// </summary>
        public bool OnCheckChargeSkip(BattleDaldedor daldedor, MoveData move, List<BattleEvent> events)
        {
            // False means the charge turn happens as usual; only a script returning true lets the
            // move skip it.
            var itemId = ResolveHeldItem(daldedor);
            if (itemId == ItemId.None) return false;
            if (IsItemSuppressed(daldedor)) return false;

            var script = ItemScriptRegistry.Get(itemId);
            if (script != null)
            {
                // The move is included so the script can tell whether it is a charging move.
                var ctx = CreateContext(daldedor, events, daldedor, move);
                return script.OnCheckChargeSkip(ctx);
            }
            return false;
        }

        // ================================================================
        // OnSetStatus — item reaction when a status condition is applied
        // ================================================================

        /// <summary>
        /// Dispatch OnSetStatus event to the daldedor's held item script.
        /// </summary>
        public void OnSetStatus(BattleDaldedor daldedor, StatusCondition status, List<BattleEvent> events)
        {
            // This hook returns nothing, so the item can react to a status that was set but cannot
            // block it.
            var itemId = ResolveHeldItem(daldedor);
            if (itemId == ItemId.None) return;
            if (IsItemSuppressed(daldedor)) return;

            var script = ItemScriptRegistry.Get(itemId);
            if (script != null)
            {
                // The status is passed as its own argument; the context carries no move or
                // attacker.
                var ctx = CreateContext(daldedor, events);
                script.OnSetStatus(ctx, status);
            }
        }

        // ================================================================
        // OnCheckFlinch — item flinch after move execution
        // ================================================================

        public bool CheckItemFlinch(BattleDaldedor attacker, BattleDaldedor target,
            MoveData move, List<BattleEvent> events)
        {
            // Flinch from an item needs the attacker still standing; false means no flinch.
            if (attacker.IsFainted) return false;
            if (string.IsNullOrEmpty(attacker.HeldItemString)) return false;
            if (IsItemSuppressed(attacker)) return false;

            var script = ItemScriptRegistry.Get(ResolveHeldItem(attacker));
            if (script != null)
            {
                // Target is set so the script can check or mark the daldedor that would flinch.
                var ctx = CreateContext(attacker, events, attacker, move);
                ctx.Target = target;
                return script.OnCheckFlinch(ctx);
            }
            return false;
        }

        // ================================================================
        // CheckSpeedPriority — item speed priority boost (Quick Claw)
        // ================================================================

        /// <summary>
        /// Returns true if the held item grants a speed priority boost this turn
        /// (e.g. Quick Claw).
        /// </summary>
        public bool CheckSpeedPriority(BattleDaldedor daldedor, List<BattleEvent> events)
        {
            // Asked once per turn during ordering; false gives normal speed order.
            if (daldedor.IsFainted) return false;
            if (string.IsNullOrEmpty(daldedor.HeldItemString)) return false;
            if (IsItemSuppressed(daldedor)) return false;

            var script = ItemScriptRegistry.Get(ResolveHeldItem(daldedor));
            if (script != null)
            {
                // The script decides whether to trigger, and may add a message to events when it
                // does.
                var ctx = CreateContext(daldedor, events);
                return script.OnSpeedPriority(ctx);
            }
            return false;
        }

        // ================================================================
        // OnAfterStatChange — item reaction after stat changes (White Herb)
        // ================================================================

        /// <summary>
        /// Called after a stat change is applied. Item scripts can react
        /// (e.g. White Herb restores negative stat drops).
        /// </summary>
        public void OnAfterStatChange(BattleDaldedor daldedor, StatType stat, int stages, List<BattleEvent> events)
        {
            // Runs after the change is applied, so the script sees the holder's updated stages.
            if (daldedor.IsFainted) return;
            if (string.IsNullOrEmpty(daldedor.HeldItemString)) return;
            if (IsItemSuppressed(daldedor)) return;

            var script = ItemScriptRegistry.Get(ResolveHeldItem(daldedor));
            if (script != null)
            {
                var ctx = CreateContext(daldedor, events);
                // stat and stages describe the change just made.
                script.OnAfterStatChange(ctx, stat, stages);
            }
        }

        // ================================================================
        // OnVolatileAdded — item reaction to a new volatile
        // ================================================================

        public void OnVolatileAdded(BattleDaldedor daldedor, string volatileId, List<BattleEvent> events, BattleDaldedor source = null)
        {
            // Lets an item respond to a new volatile condition on the holder.
            if (daldedor.IsFainted) return;
            if (string.IsNullOrEmpty(daldedor.HeldItemString)) return;
            if (IsItemSuppressed(daldedor)) return;

            var script = ItemScriptRegistry.Get(ResolveHeldItem(daldedor));
            if (script != null)
            {
                // The source of the volatile fills the Attacker slot and may be null.
                var ctx = CreateContext(daldedor, events, source);
                script.OnVolatileAdded(ctx, volatileId);
            }
        }

        // ================================================================
        // OnSourceModifyAccuracy — defender's item modifies incoming move accuracy
        // ================================================================

        /// <summary>
        /// Called in accuracy check. Dispatches to the defender's held item script.
        /// </summary>
        public int OnSourceModifyAccuracy(BattleDaldedor target, MoveData move, int accuracy, List<BattleEvent> events)
        {
            // Here target is the holder: its item changes the accuracy of a move aimed at it.
            var itemId = ResolveHeldItem(target);
            if (itemId == ItemId.None) return accuracy;
            if (IsItemSuppressed(target)) return accuracy;

            var script = ItemScriptRegistry.Get(itemId);
            if (script != null)
            {
                // Attacker is null on purpose; only the move is known to the script.
                var ctx = CreateContext(target, events, null, move);
                return script.OnSourceModifyAccuracy(ctx, accuracy);
            }
            return accuracy;
        }

        // ================================================================
        // OnAfterMove — holder item effects after its move completes
        // ================================================================

        public void OnAfterMove(BattleDaldedor daldedor, MoveData move,
            List<BattleEvent> events)
        {
            // Fires once the holder's own move finishes, whether or not it hit.
            if (daldedor.IsFainted) return;
            if (string.IsNullOrEmpty(daldedor.HeldItemString)) return;
            if (IsItemSuppressed(daldedor)) return;
            var script = ItemScriptRegistry.Get(ResolveHeldItem(daldedor));
            if (script != null)
            {
                // The holder is passed as both Holder and Attacker, with the move it just used.
                var ctx = CreateContext(daldedor, events, daldedor, move);
                script.OnAfterMove(ctx);
            }
        }

        // ================================================================
        // Choice lock check (queried by move locking logic)
        // ================================================================

        public bool IsChoiceLocked(BattleDaldedor daldedor, out MoveId lockedMove)
        {
            // Set before any return, so every false result leaves lockedMove as None.
            lockedMove = MoveId.None;
            if (string.IsNullOrEmpty(daldedor.HeldItemString)) return false;

            var itemId = ResolveHeldItem(daldedor);
            // Only the three Choice items can lock a move; any other id falls through to false.
            switch (itemId)
            {
                case ItemId.ChoiceBand:
                case ItemId.ChoiceSpecs:
                case ItemId.ChoiceScarf:
                    // A Choice holder that has not used a move yet, such as right after switching
                    // in with LastMoveUsed None, is not locked.
                    if (daldedor.LastMoveUsed != MoveId.None)
                    {
                        lockedMove = daldedor.LastMoveUsed;
                        return true;
                    }
                    break;
            }
            return false;
        }
    }
}
