/*
 * Runs one move and returns, in order, the battle events it produced. The three-argument
 * ExecuteMove settles the slot through Encore, choice lock and charging, falls back to Struggle,
 * adds the use event and pays PP; the overload taking a MoveId, used here for bounced moves, skips
 * all of that. Both continue in ExecuteFromStage3, which runs the blocking checks, the can-act
 * roll, charging, hit count and redirection. It then checks bounce, protection, accuracy and
 * immunity per target and loops over hits via CalculateHitDamage, script hooks and secondary
 * effects. Battle state and both processors are shared and changed throughout; MoveContext carries
 * values between script hooks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorvaNo.Data;

namespace TorvaNo.Battle
{
    /// <summary>
    /// Executes move effects during battle. Data-driven.
    /// </summary>
    public class MoveEffectProcessor
    {
        /// <summary>
        /// Shared battle state: read for sides, active slots, weather, Gravity and side conditions,
        /// and written for the field's last-used move.
        /// </summary>
        private readonly BattleState _state;
        /// <summary>
        /// Ability hooks consulted for base power, stats, damage, immunity, status and stat-change
        /// rules; each hook receives the events list so it can append its own messages.
        /// </summary>
        private readonly AbilityProcessor _abilityProcessor;
        /// <summary>
        /// Item hooks for choice lock, charge skipping, survival, accuracy, flinch and after-hit
        /// reactions; like the ability processor, it appends to the shared events list.
        /// </summary>
        private readonly ItemProcessor _itemProcessor;

        /// <summary>
        /// The three dependencies are stored as given and the class keeps no other fields, so
        /// everything specific to one execution lives in locals and the MoveContext.
        /// </summary>
        public MoveEffectProcessor(BattleState state, AbilityProcessor abilityProcessor, ItemProcessor itemProcessor)
        {
            _state = state;
            _abilityProcessor = abilityProcessor;
            _itemProcessor = itemProcessor;
        }

        /// <summary>Execute with an override move ID (e.g. a bounced move).</summary>
        public List<BattleEvent> ExecuteMove(BattleDaldedor attacker, int moveIndex, List<BattleDaldedor> targets, MoveId overrideMoveId)
        {
            // Looks the move up by the override ID rather than by any slot, so the user need not
            // know the move. With no DataManager or no matching data, nothing runs and an empty
            // list comes back.
            var moveData = DataManager.Instance?.GetMove((int)overrideMoveId);
            if (moveData == null) return new List<BattleEvent>();

            var events = new List<BattleEvent>();
            // May be null when the move has no script; later stages then rely on the move data
            // alone.
            var scriptOverride = MoveScriptRegistry.Get(overrideMoveId);
            var ctxOverride = new MoveContext { Attacker = attacker, Targets = targets, Move = moveData, State = _state, Events = events, Processor = this };
            // Enters the shared stage directly: no Encore, choice lock or charge redirect, no
            // MoveUsedEvent and no PP payment. The bounce calls in this class pass moveIndex -1,
            // so Disable, Torment and Grudge, which test the slot index, do not apply, and
            // isStruggle is false.
            return ExecuteFromStage3(attacker, moveIndex, targets, moveData, overrideMoveId, scriptOverride, ctxOverride, events, false);
        }

        /// <summary>
        /// Execute the move in the attacker's given move slot.
        /// Returns list of events generated.
        /// </summary>
        public List<BattleEvent> ExecuteMove(BattleDaldedor attacker, int moveIndex, List<BattleDaldedor> targets)
        {
            // This one list is shared with the context and every helper; the order in which things
            // are appended is the order of the returned list.
            var events = new List<BattleEvent>();

            // ============= Pre-Move Restrictions =============
            
            // Encore: force the move only if Encore is active AND the selected move is the encored move
            if (attacker.EncoreTurns > 0 && attacker.EncoreMoveIndex >= 0 && moveIndex >= 0)
            {
                // The stored Encore index is bounds-checked first; an index past the move array
                // reads as no slot and ends Encore.
                var encoreSlot = attacker.EncoreMoveIndex < attacker.Instance.Moves.Length ? attacker.Instance.Moves[attacker.EncoreMoveIndex] : null;
                if (encoreSlot != null && encoreSlot.CurrentPp > 0)
                {
                    // Replaces whatever slot was requested. Encore only applies when a real slot
                    // was sent (moveIndex >= 0); a request of -1 is left alone.
                    moveIndex = attacker.EncoreMoveIndex;
                }
                else 
                {
                    // The encored slot is empty or out of PP, so Encore ends here and the
                    // requested slot is used as sent.
                    attacker.EncoreTurns = 0; // Encore release
                }
            }

            // Runs after Encore, so a choice lock overrides an Encore redirect. Only real slot
            // requests are affected.
            if (_itemProcessor.IsChoiceLocked(attacker, out var choiceLockedMove) && moveIndex >= 0)
            {
                int lockedIdx = -1;
                // Takes the first slot holding the locked move; an empty slot never matches
                // because the null-conditional yields null.
                for (int i = 0; i < attacker.Instance.Moves.Length; i++)
                {
                    if (attacker.Instance.Moves[i]?.MoveEnum == choiceLockedMove)
                    {
                        lockedIdx = i;
                        break;
                    }
                }
                // Example: locked into the move in slot 2 with 3 PP → moveIndex becomes 2; with 0
                // PP, or the move in no slot, moveIndex becomes -1, which the code below turns
                // into Struggle.
                if (lockedIdx >= 0 && attacker.Instance.Moves[lockedIdx].CurrentPp > 0)
                    moveIndex = lockedIdx;
                else
                    moveIndex = -1; // Trapped (no PP left)
            }
            
            // A charging battler's second turn runs the move it charged, whatever slot was sent.
            if (attacker.IsCharging)
                moveIndex = Array.FindIndex(attacker.Instance.Moves, m => m != null && m.MoveEnum == attacker.ChargingMove);
            // The charging redirect above runs after Encore and choice lock, so it has the last
            // word; its FindIndex gives -1 when the charged move is in no slot. Any index outside
            // the array, or an empty slot, gives null here and leads to Struggle.
            var slot = moveIndex >= 0 && moveIndex < attacker.Instance.Moves.Length ? attacker.Instance.Moves[moveIndex] : null;
            bool isStruggle = false;
            MoveData moveData;
            MoveId moveId;

            // Struggle path: the data entry named struggle is preferred; without it a fallback
            // with power 50, Normal type, Physical and accuracy 0 is built, and CheckAccuracy lets
            // accuracy 0 always hit.
            if (slot == null || moveIndex < 0)
            {
                // Struggle
                moveData = DataManager.Instance?.GetMove("struggle") ?? new MoveData
                {
                    Name = "Struggle", Power = 50, Type = DaldedorType.Normal,
                    Category = MoveCategory.Physical, Accuracy = 0
                };
                moveId = MoveId.Struggle;
                // The flag skips PP payment and redirection and adds recoil at the end of the
                // move.
                isStruggle = true;
            }
            else
            {
                // When the data lookup fails, a minimal MoveData is built from the slot's fields.
                // It has no Meta, so hit count defaults to one and drain, recoil and secondary
                // effects are off.
                moveData = DataManager.Instance?.GetMove(slot.MoveName) ?? new MoveData
                {
                    Name = slot.MoveName, Power = slot.Power, Type = slot.Type,
                    Category = slot.Category, Accuracy = slot.Accuracy
                };
                moveId = slot.MoveEnum;
            }

            // A null script means the move runs purely from its data.
            var script = MoveScriptRegistry.Get(moveId);
            // Passed to every script hook; Defender, CurrentHit, Damage, IsCritical, Effectiveness
            // and the type override are filled in or read as the move proceeds.
            var ctx = new MoveContext
            {
                Attacker = attacker,
                Targets = targets,
                Move = moveData,
                State = _state,
                Events = events,
                Processor = this,
            };

            // ============= Stage 3: Move Used =============
            events.Add(new MoveUsedEvent
            {
                IsPlayer = attacker.SideIndex == 0,
                SlotIndex = attacker.SlotIndex,
                MoveName = moveData.Name,
                MoveEnum = moveId,
                MoveCategory = moveData.Category,
                MoveType = moveData.Type,
                UserName = attacker.DisplayName
            });

            // Pressure: check if any opposing active target has Pressure (costs double PP). The
            // PP of a charged move was paid on its first turn.
            if (!isStruggle && slot != null && !attacker.IsCharging)
            {
                // The cost is 1 PP, raised to 2 as soon as one listed target is an unfainted
                // opponent with Pressure; an ally with Pressure doesn't count.
                int ppMultiplier = 1;
                foreach (var t in targets)
                {
                    if (t != null && !t.IsFainted && t.SideIndex != attacker.SideIndex &&
                        t.Ability == AbilityId.Pressure)
                    {
                        ppMultiplier = 2;
                        break;
                    }
                }
                // Example: 10 PP → 8 against Pressure, 9 otherwise; at 1 PP against Pressure,
                // Math.Max stops at 0.
                slot.CurrentPp = Math.Max(0, slot.CurrentPp - ppMultiplier);
                // Reports the new PP for the slot that actually paid, after all the redirects
                // above.
                events.Add(new PPDeductEvent
                {
                    IsPlayer = attacker.SideIndex == 0, SlotIndex = attacker.SlotIndex,
                    MoveIndex = moveIndex, NewPP = slot.CurrentPp
                });
            }

            // Everything after this point is shared with the override overload. PP is already
            // spent, so a move that fails any later check still costs it.
            return ExecuteFromStage3(attacker, moveIndex, targets, moveData, moveId, script, ctx, events, isStruggle);
        }

        /// <summary>Shared move execution from Stage 3 onward (after move determination).</summary>
        private List<BattleEvent> ExecuteFromStage3(BattleDaldedor attacker, int moveIndex, List<BattleDaldedor> targets,
            MoveData moveData, MoveId moveId, MoveScript? script, MoveContext ctx, List<BattleEvent> events, bool isStruggle)
        {

            // ============= Stage 3.8: OnTryMove =============
            if (script != null && !script.OnTryMove(ctx))
            {
                // A false OnTryMove aborts before the blocking checks; the script gets OnMoveFail
                // and none of the end-of-move bookkeeping (last move, MovedThisTurn, TurnCount)
                // happens.
                script.OnMoveFail(ctx);
                return events;
            }

            // ============= Sub-Move Checks =============
            // Explosion / Self-Destruct: Check Damp for all active Daldedor
            if (moveId == MoveId.Explosion || moveId == MoveId.SelfDestruct)
            {
                // Damp on any active, unfainted battler on either side stops the move; the user
                // itself is not excluded, so its own Damp counts too.
                BattleDaldedor? dampUser = null;
                foreach (var side in _state.Sides)
                {
                    foreach (var a in side.ActiveSlots)
                    {
                        if (a != null && !a.IsFainted && a.Ability == AbilityId.Damp)
                        {
                            dampUser = a;
                            break;
                        }
                    }
                }
                
                if (dampUser != null)
                {
                    events.Add(new AbilityActivateEvent
                    {
                        IsPlayer = dampUser.SideIndex == 0, SlotIndex = dampUser.SlotIndex,
                        DaldedorName = dampUser.DisplayName, AbilityName = "Damp"
                    });
                    events.Add(new MessageEvent
                    {
                        IsPlayer = attacker.SideIndex == 0, SlotIndex = attacker.SlotIndex,
                        Message = $"{attacker.DisplayName} cannot use {moveData.Name}!"
                    });
                    // Each blocking check from here to Imprison ends the move the same way: one
                    // message, an early return, and no end-of-move bookkeeping, so the battler
                    // isn't marked as having moved.
                    return events;
                }
            }

            // Assault Vest: can't use status moves
            if (moveData.Category == MoveCategory.Status && ItemProcessor.ResolveHeldItem(attacker) == ItemId.AssaultVest)
            {
                events.Add(new MessageEvent
                {
                    IsPlayer = attacker.SideIndex == 0, SlotIndex = attacker.SlotIndex,
                    Message = $"{attacker.DisplayName} can't use status moves because of its Assault Vest!"
                });
                return events;
            }

            // Taunt: can't use status moves
            if (attacker.TauntTurns > 0 && moveData.Category == MoveCategory.Status)
            {
                events.Add(new MessageEvent
                {
                    IsPlayer = attacker.SideIndex == 0, SlotIndex = attacker.SlotIndex,
                    Message = $"{attacker.DisplayName} can't use {moveData.Name} after the taunt!"
                });
                return events;
            }

            // Gravity: can't use certain moves
            if (_state.GravityTurns > 0 && IsGravityBlocked(moveId))
            {
                events.Add(new MessageEvent
                {
                    IsPlayer = attacker.SideIndex == 0, SlotIndex = attacker.SlotIndex,
                    Message = $"{attacker.DisplayName} can't use {moveData.Name} because of gravity!"
                });
                return events;
            }

            // Heal Block: can't use healing moves
            if (attacker.HealBlockTurns > 0 && IsHealingMove(moveId))
            {
                events.Add(new MessageEvent
                {
                    IsPlayer = attacker.SideIndex == 0, SlotIndex = attacker.SlotIndex,
                    Message = $"{attacker.DisplayName} can't use {moveData.Name} because of Heal Block!"
                });
                return events;
            }

            // Disable: can't use the disabled move
            if (attacker.DisableTurns > 0 && moveIndex >= 0 && moveIndex == attacker.DisableMoveIndex)
            {
                // Compared by slot index, so calls made with index -1 never match.
                events.Add(new MessageEvent
                {
                    IsPlayer = attacker.SideIndex == 0, SlotIndex = attacker.SlotIndex,
                    Message = $"{attacker.DisplayName}'s {moveData.Name} is disabled!"
                });
                return events;
            }

            // Torment: can't use the same move twice in a row
            if (attacker.HasVolatile("torment") && moveIndex >= 0 && moveIndex == attacker.TormentLastMoveIndex)
            {
                // TormentLastMoveIndex is written only when a move gets to the end of
                // ExecuteFromStage3, so this blocks reusing the slot of the last move that got
                // that far.
                events.Add(new MessageEvent
                {
                    IsPlayer = attacker.SideIndex == 0, SlotIndex = attacker.SlotIndex,
                    Message = $"{attacker.DisplayName} can't use the same move in a row due to the torment!"
                });
                return events;
            }

            // Imprison: can't use the same move as opponent
            if (IsImprisoned(attacker, moveId))
            {
                // IsImprisoned only looks at the opposing side; an ally with Imprison does not
                // block.
                events.Add(new MessageEvent
                {
                    IsPlayer = attacker.SideIndex == 0, SlotIndex = attacker.SlotIndex,
                    Message = $"{attacker.DisplayName} can't use {moveData.Name}!"
                });
                return events;
            }

            // ============= Stage 3.7: CanAct Check =============
            // CanAct check — pass moveId for sleep-usable moves
            if (!CanActCheck(attacker, events, moveId))
            {
                // A failed can-act check also ends a locked-in multi-turn move. The flag, the move
                // and the remaining turns are cleared together so no partial lock is left.
                if (attacker.IsLockedIntoMove)
                {
                    attacker.IsLockedIntoMove = false;
                    attacker.LockedMove = MoveId.None;
                    attacker.LockMoveTurns = 0;
                }
                return events;
            }

            // ============= Stage 3.5: Modify Move =============
            if (script != null) script.OnModifyMove(ctx);

            // ============= Stage 4: Charge Check =============
            var chargeCondition = script?.GetChargeCondition(ctx);
            // Charging starts only when the script reports a charge condition, the user isn't
            // already charging, and no item lets it skip the charge. On the second turn IsCharging
            // is true, so control reaches the else branch, which clears the charge and lets the
            // move hit.
            if (chargeCondition != null && !attacker.IsCharging && !_itemProcessor.OnCheckChargeSkip(attacker, moveData, events))
            {
                // Start charging
                attacker.IsCharging = true;
                attacker.ChargingMove = moveId;
                // When the condition says so, the user becomes semi-invulnerable; the per-target
                // check below then makes moves miss it unless their script allows the hit.
                attacker.IsInvulnerable = chargeCondition.IsInvulnerable;

                // ChargeEffect falls back to an empty string, and the message to a generic line,
                // when the data or condition gives none.
                events.Add(new ChargingEvent
                {
                    IsPlayer = attacker.SideIndex == 0, SlotIndex = attacker.SlotIndex,
                    MoveName = moveData.Name,
                    ChargeEffect = DataManager.Instance?.GetMoveEffect(moveData.Id)?.ChargeEffect ?? "",
                    Message = chargeCondition.ChargeMessage ?? $"{attacker.DisplayName} is charging up!"
                });
                // Optional first-turn hook; it runs after the charging event, so its own events
                // follow that event.
                chargeCondition.OnChargeStart?.Invoke(ctx);
                return events; // Don't deal damage this turn
            }
            else
            {
                // Clear charging state
                attacker.IsCharging = false;
                // This branch runs for every move that isn't starting a charge, so invulnerability
                // from a charge ends when the user next gets here.
                attacker.IsInvulnerable = false;
            }

            // ============= Stage 5: Multi-Hit Detection =============
            int hitCount = 0;
            if (script != null)
            {
                // A positive script count wins; zero or less defers to the data below.
                int scriptHits = script.GetHitCount(ctx);
                if (scriptHits > 0) hitCount = scriptHits;
            }
            // When no script supplies a hit count, the data-driven MinHits/MaxHits values decide
            // it. Anything still unset falls back to a single hit.
            if (hitCount <= 0 && moveData.Meta?.MinHits != null)
            {
                // Example: MinHits 2 and MaxHits 2 → exactly 2 hits; MinHits 2 and MaxHits 5 →
                // DamageCalculator.RollMultiHitCount decides; MinHits 1 leaves 0, which becomes
                // one hit below.
                if (moveData.Meta.MinHits > 1)
                {
                    if (moveData.Meta.MinHits == moveData.Meta.MaxHits)
                        hitCount = (int)moveData.Meta.MinHits;
                    else
                        hitCount = DamageCalculator.RollMultiHitCount();
                }
            }
            // Floor of one hit. Skill Link then applies only to counts above one and uses MaxHits
            // when present, e.g. a rolled 2 becomes 5 for MaxHits 5.
            if (hitCount <= 0) hitCount = 1;
            // Skill Link: always hits max times
            if (hitCount > 1 && attacker.Ability == AbilityId.SkillLink)
                hitCount = moveData.Meta?.MaxHits ?? hitCount;

            // ============= Stage 6-10: Hit Resolution =============
            // Multi-battle redirection: Lightning Rod (Electric) / Storm Drain (Water)
            if (_state.Format.ActivePerSide > 1 && targets.Count == 1 && !isStruggle)
            {
                // Redirection happens only in formats with more than one active battler per side,
                // for single-target moves that aren't Struggle. Only Electric and Water moves have
                // a redirecting ability to look for.
                var mType = moveData.Type;
                AbilityId redirectType = AbilityId.None;
                if (mType == DaldedorType.Electric) redirectType = AbilityId.LightningRod;
                else if (mType == DaldedorType.Water) redirectType = AbilityId.StormDrain;
                
                if (redirectType != AbilityId.None)
                {
                    BattleDaldedor? redirected = null;
                    foreach (var side in _state.Sides)
                    {
                        foreach (var a in side.ActiveSlots)
                        {
                            // Candidates exclude the user and the chosen target and may be on
                            // either side, so an ally's Lightning Rod or Storm Drain can draw the
                            // move too. The break exits only the side being scanned, and a match
                            // on a later side replaces an earlier one.
                            if (a != null && !a.IsFainted && a != attacker && a != targets[0] && a.Ability == redirectType)
                            {
                                redirected = a;
                                break;
                            }
                        }
                    }
                    if (redirected != null)
                    {
                        // The context gets the same new list, so later hooks see the redirected
                        // target.
                        targets = new List<BattleDaldedor> { redirected };
                        ctx.Targets = targets;
                    }
                }
            }
            
            foreach (var target in targets)
            {
                // A target that is already fainted when the loop reaches it, including one downed
                // by effects on an earlier target, is skipped without an event.
                if (target.IsFainted) continue;
                // Set per target; the script hooks below read it to know who is being hit.
                ctx.Defender = target;

                // ============= Stage 8: Magic Bounce / Magic Coat =============
                if (moveData.Category == MoveCategory.Status && target.HasVolatile("magic_coat") && attacker.SideIndex != target.SideIndex && !attacker.HasVolatile("magicbounce_active"))
                {
                    // Magic Coat is a one-use volatile, consumed by the bounce; unlike Magic
                    // Bounce below, it ignores the user's ability.
                    target.RemoveVolatile("magic_coat");
                    events.Add(new MessageEvent { IsPlayer = target.SideIndex == 0, SlotIndex = target.SlotIndex, Message = $"{target.DisplayName} bounced the move back with Magic Coat!" });
                    // The flag sits on the bouncer, which becomes the user of the recursive call.
                    // That call's bounce checks test its user's flag, so the reflected move can't
                    // be reflected again. The flag is removed right after the recursion returns.
                    target.AddVolatile("magicbounce_active");
                    var coatTargets = new List<BattleDaldedor> { attacker };
                    // Recursive run through the override overload, with slot -1 and the original
                    // user as the only target; its events are spliced in at this point.
                    var coatEvents = this.ExecuteMove(target, -1, coatTargets, (MoveId)moveData.NumericId);
                    events.AddRange(coatEvents);
                    target.RemoveVolatile("magicbounce_active");
                    continue; // Bounced, attacker's move fails against this target
                }
                else if (moveData.Category == MoveCategory.Status && target.Ability == AbilityId.MagicBounce && attacker.SideIndex != target.SideIndex && !attacker.HasVolatile("magicbounce_active") && attacker.Ability != AbilityId.MoldBreaker && attacker.Ability != AbilityId.Teravolt && attacker.Ability != AbilityId.Turboblaze)
                {
                    // The same reflection as Magic Coat, but from the ability: nothing is
                    // consumed, and users with Mold Breaker, Teravolt or Turboblaze get past it.
                    events.Add(new AbilityActivateEvent { IsPlayer = target.SideIndex == 0, SlotIndex = target.SlotIndex, DaldedorName = target.DisplayName, AbilityName = "Magic Bounce" });
                    events.Add(new MessageEvent { IsPlayer = target.SideIndex == 0, SlotIndex = target.SlotIndex, Message = $"{target.DisplayName} bounced the move back!" });
                    target.AddVolatile("magicbounce_active");
                    var bounceTargets = new List<BattleDaldedor> { attacker };
                    var bounceEvents = this.ExecuteMove(target, -1, bounceTargets, (MoveId)moveData.NumericId);
                    events.AddRange(bounceEvents);
                    target.RemoveVolatile("magicbounce_active");
                    continue; // Bounced, attacker's move fails against this target
                }

                // Semi-Invulnerable Check (Dig, Fly, Dive, etc.)
                if (target.IsInvulnerable)
                {
                    // Without a script, or when the script doesn't allow it, a semi-invulnerable
                    // target is missed, and the script's OnMoveFail runs as well.
                    bool canHit = script?.CanHitSemiInvulnerable(ctx) ?? false;
                    if (!canHit)
                    {
                        events.Add(new MissEvent
                        {
                            IsPlayer = attacker.SideIndex == 0, SlotIndex = attacker.SlotIndex,
                            DaldedorName = target.DisplayName
                        });
                        script?.OnMoveFail(ctx);
                        continue;
                    }
                }

                // Protect Check: blocks direct attacks, prevents debuff moves
                if (target.IsProtected && (script == null || !script.BypassesProtect))
                {
                    // Protect blocks BOTH damaging and status (debuff) moves
                    events.Add(new MessageEvent
                    {
                        IsPlayer = target.SideIndex == 0, SlotIndex = target.SlotIndex,
                        Message = $"{target.DisplayName} protected itself!"
                    });
                    // Protect is checked after semi-invulnerability and before accuracy, so a
                    // protected target never yields a miss event; scripts with BypassesProtect
                    // skip this.
                    continue;
                }

                // Wide Guard / Quick Guard
                var targetSide = _state.Sides[target.SideIndex];
                // Guards belong to the target's side and only stop opposing users. Wide Guard
                // stops moves whose Target string IsSpreadMove accepts.
                if (targetSide.WideGuardActive && attacker.SideIndex != target.SideIndex && IsSpreadMove(moveData))
                {
                    events.Add(new MessageEvent { IsPlayer = target.SideIndex == 0, SlotIndex = target.SlotIndex,
                        Message = $"{target.DisplayName} is protected by Wide Guard!" });
                    continue;
                }
                // Quick Guard tests only the move data's Priority field, stopping values above 0.
                if (targetSide.QuickGuardActive && attacker.SideIndex != target.SideIndex && moveData.Priority > 0)
                {
                    events.Add(new MessageEvent { IsPlayer = target.SideIndex == 0, SlotIndex = target.SlotIndex,
                        Message = $"{target.DisplayName} is protected by Quick Guard!" });
                    continue;
                }

                // Accuracy Check
                if (!CheckAccuracy(attacker, target, moveData, script, ctx, events)) continue;

                // Type Immunity Check
                if (!CheckImmunity(attacker, target, moveData, script, ctx, events)) continue;

                // ============= Damage Loop (multi-hit) =============
                int totalDamage = 0;
                // totalDamage and hitsConnected count only hits that returned damage above 0. The
                // TimesHit snapshot separates hits that reached HP from substitute hits and fixed
                // damage, neither of which raises TimesHit.
                int hitsConnected = 0;
                int targetTimesHitStart = target.TimesHit;
                
                for (int hit = 0; hit < hitCount; hit++)
                {
                    // A target that faints partway through stops the remaining hits.
                    if (target.IsFainted) break;
                    ctx.CurrentHit = hit;

                    // Each hit rolls its own crit and damage; status moves yield 0 here.
                    int damage = CalculateHitDamage(attacker, target, moveData, script, ctx, events);
                    if (damage > 0) { totalDamage += damage; hitsConnected++; }

                    // Track if this hit goes to substitute (skip secondary effects if so)
                    bool hitSubstitute = false;
                    // Only status moves are marked as hitting the substitute. Damaging moves are
                    // absorbed inside CalculateHitDamage, and their OnHit and secondary effects
                    // still run. Infiltrator, a script bypass, or a sound move lets a status move
                    // through.
                    if (target.HasSubstitute && moveData.Category == MoveCategory.Status &&
                        attacker.Ability != AbilityId.Infiltrator)
                    {
                        if (script == null || !script.BypassesSubstitute)
                        {
                            if (!BattleUtils.IsSoundMove(moveData))
                                hitSubstitute = true;
                        }
                    }

                    // This hit's damage, read by OnHit, OnAfterHit and other script hooks.
                    ctx.Damage = damage;

                    // Track volatiles before OnHit so we can eagerly notify items if the script adds one
                    bool tauntBefore = target.TauntTurns > 0;
                    // Snapshots taken before the hit, so the code can tell a volatile added by
                    // this hit's OnHit or secondary effects from one that was already there.
                    bool encoreBefore = target.EncoreTurns > 0;
                    bool disableBefore = target.DisableTurns > 0;
                    bool tormentBefore = target.HasVolatile("torment");
                    bool attractBefore = target.HasVolatile("attract");

                    // ============= Stage 10: OnHit =============
                    if (!hitSubstitute && script != null) script.OnHit(ctx);

                    // ============= Stage 8+9: Secondary Effects & Self-Effects =============
                    if (script == null || !script.HandlesSecondaryEffects)
                    {
                        // Scripts that set HandlesSecondaryEffects replace the data-driven chances
                        // entirely.
                        if (!hitSubstitute)
                            ApplyDataDrivenSecondaryEffects(attacker, target, moveData, events);
                    }

                    // Persistent volatile effect items: eagerly notify if a volatile was just added by a script
                    if (!hitSubstitute && !target.IsFainted)
                    {
                        // Example: Taunt at 0 turns before the hit and 3 after → the item
                        // processor hears taunt once. Skipped if the target fainted during the
                        // hit.
                        if (!tauntBefore     && target.TauntTurns > 0)          _itemProcessor.OnVolatileAdded(target, "taunt", events);
                        if (!encoreBefore    && target.EncoreTurns > 0)         _itemProcessor.OnVolatileAdded(target, "encore", events);
                        if (!disableBefore   && target.DisableTurns > 0)        _itemProcessor.OnVolatileAdded(target, "disable", events);
                        if (!tormentBefore   && target.HasVolatile("torment"))  _itemProcessor.OnVolatileAdded(target, "torment", events);
                        if (!attractBefore   && target.HasVolatile("attract"))  _itemProcessor.OnVolatileAdded(target, "attract", events);
                    }

                    // ============= Stage 10.5: OnAfterHit =============
                    if (!hitSubstitute && script != null) script.OnAfterHit(ctx);
                }

                // Multi-hit message
                if (hitsConnected > 1)
                {
                    // Counts hits that dealt damage, not hitCount; no side or slot is set on this
                    // message. A single connected hit gets no message.
                    events.Add(new MessageEvent { Message = $"Hit {hitsConnected} time(s)!" });
                }

                // Destiny Bond: if target fainted, attacker also faints
                if (target.IsFainted && target.DestinyBondActive && !attacker.IsFainted)
                {
                    // Destiny Bond needs the target to be fainted after all its hits; the user
                    // then loses all of its current HP through ApplyDamage, and its faint events
                    // are added here.
                    events.Add(new MessageEvent
                    {
                        IsPlayer = target.SideIndex == 0, SlotIndex = target.SlotIndex,
                        Message = $"{target.DisplayName} took its attacker down with it!"
                    });
                    attacker.ApplyDamage(attacker.CurrentHp); // Instant KO
                    events.Add(new FaintEvent
                    {
                        IsPlayer = attacker.SideIndex == 0, SlotIndex = attacker.SlotIndex,
                        DaldedorName = attacker.DisplayName
                    });
                    events.Add(new MessageEvent
                    {
                        IsPlayer = attacker.SideIndex == 0, SlotIndex = attacker.SlotIndex,
                        Message = $"{attacker.DisplayName} fainted!"
                    });
                }

                // Grudge: if target fainted, drain attacker's moveslot PP to 0
                if (target.IsFainted && target.GrudgeActive && !attacker.IsFainted)
                {
                    // Find the move used — use the attacker's last used move slot
                    if (moveIndex >= 0 && moveIndex < attacker.Instance.Moves.Length)
                    {
                        // Zeroes the PP of the slot that was used; calls with moveIndex -1, or an
                        // index past the array, skip Grudge.
                        var atkSlots = attacker.Instance.Moves;
                        if (moveIndex < atkSlots.Length && atkSlots[moveIndex] != null)
                        {
                            atkSlots[moveIndex].CurrentPp = 0;
                            events.Add(new MessageEvent
                            {
                                IsPlayer = attacker.SideIndex == 0, SlotIndex = attacker.SlotIndex,
                                Message = $"{attacker.DisplayName}'s {atkSlots[moveIndex].MoveName} lost all its PP due to the grudge!"
                            });
                        }
                    }
                }

                // Contact ability triggers
                if (moveData.Contact && !target.IsFainted && !target.HasSubstitute)
                {
                    // Contact reactions run for a contact move that reached this point even when
                    // it dealt 0 damage, as long as the target is standing and has no substitute.
                    _abilityProcessor.OnAfterDamage(target, attacker, moveData, totalDamage, events);
                }

                // OnDamagingHit / OnAttackerDealingHit trigger on ANY successful physical OR special move hit
                bool isDamagingHit = totalDamage > 0 && target.TimesHit > targetTimesHitStart;
                // These ability hooks fire only when HP was actually lowered by a hit, so
                // substitute hits and fixed damage skip them. OnAttackerDealingHit also needs the
                // user still standing, e.g. not taken down by Destiny Bond above.
                if (isDamagingHit)
                {
                    _abilityProcessor.OnDamagingHit(target, attacker, moveData, totalDamage, ctx.IsCritical, events);
                }
                if (isDamagingHit && !attacker.IsFainted)
                {
                    _abilityProcessor.OnAttackerDealingHit(attacker, target, moveData, totalDamage, events);
                }

                // Item after-damage hooks
                if (totalDamage > 0)
                {
                    if (isDamagingHit && !target.IsFainted)
                    {
                        _itemProcessor.OnAfterDamage(target, attacker, moveData, totalDamage, ctx.Effectiveness, events);
                    }
                    
                    if (isDamagingHit)
                    {
                        _itemProcessor.OnDamagingHit(target, attacker, moveData, totalDamage, events);
                    }
                    
                    // Runs for any positive total, including damage taken by a substitute, since
                    // it isn't gated on isDamagingHit.
                    _itemProcessor.OnAfterMoveHit(attacker, target, moveData, totalDamage, events);
                }
            }

            // Post-Move Script hook
            if (script != null) script.OnAfterMove(ctx);

            // Item post-move hooks
            _itemProcessor.OnAfterMove(attacker, moveData, events);

            // Sheer Force: consume the flag
            attacker.RemoveVolatile("sheerforce");

            // Struggle self-damage
            if (isStruggle)
            {
                // Struggle recoil is a quarter of max HP, at least 1, whatever damage was dealt.
                // Example: MaxHp 201 → 50; MaxHp 3 → 0, raised to 1. It comes after all targets
                // and hooks.
                int recoilDamage = Math.Max(1, attacker.MaxHp / 4);
                int actual = attacker.ApplyDamage(recoilDamage);
                events.Add(new RecoilEvent { IsPlayer = attacker.SideIndex == 0, SlotIndex = attacker.SlotIndex, Damage = actual, NewHp = attacker.CurrentHp, MaxHp = attacker.MaxHp });
            }

            // Track consecutive moves (for Protect stacking)
            if (attacker.LastMoveUsed == moveId) attacker.ConsecutiveMoveUses++;
            else attacker.ConsecutiveMoveUses = 1;
            // ConsecutiveMoveUses counts repeats of the same move ID, and a different move resets
            // it to 1. These updates run only when the move gets this far, so each early return
            // above leaves the history untouched.
            attacker.LastMoveUsed = moveId;
            // Stored as given; a bounced move records -1.
            attacker.LastMoveIndex = moveIndex;
            // The move ID is added on each use that gets this far, repeats included.
            attacker.MovesUsedSinceEntry.Add(moveId);
            
            // Field-wide record of the last move to reach this point.
            _state.LastMoveUsedOnField = moveId;

            // Torment: track last move for repeat-move prevention
            attacker.TormentLastMoveIndex = moveIndex;

            // Mark moved
            attacker.MovedThisTurn = true;
            // Rises once per call that gets here, so a bounced move also counts for the battler
            // that reflected it.
            attacker.TurnCount++;

            return events;
        }

        // ===== Internal processing methods =====

        private int CalculateHitDamage(BattleDaldedor attacker, BattleDaldedor target, MoveData moveData,
            MoveScript? script, MoveContext ctx, List<BattleEvent> events)
        {
            // Computes one hit and applies it: base power, power hooks, crit, stat hooks, core
            // formula, damage hooks, screens, substitute, then HP loss with drain or recoil.
            // Status moves return 0 before any of it.
            if (moveData.Category == MoveCategory.Status) return 0;

            // Check for fixed damage (Seismic Toss, etc.)
            int fixedDmg = script?.FixedDamage(ctx) ?? 0;
            // Fixed damage skips power, crit, screens and the substitute and goes straight to HP,
            // without updating LastDamageTaken, LastAttacker or TimesHit.
            if (fixedDmg > 0)
            {
                return ApplyDamageToTarget(target, fixedDmg, events, attacker);
            }

            // Get base power (script override or data)
            int basePower = script?.BasePowerCallback(ctx) ?? 0;
            // A script value above 0 wins, otherwise the data power is used; a move with no power
            // at all deals 0.
            if (basePower <= 0) basePower = moveData.Power;
            if (basePower <= 0) return 0;

            // Move type
            var moveType = ctx.MoveTypeOverride ?? moveData.Type;

            // Charge boost
            if (attacker.HasVolatile("charge") && moveType == DaldedorType.Electric)
            {
                // Charge doubles only Electric moves, judged on the type after any override, and
                // is consumed by the first hit that uses it, so later hits of a multi-hit move
                // don't get it.
                basePower *= 2;
                attacker.RemoveVolatile("charge");
            }

            // Helping Hand
            if (attacker.HasVolatile("helpinghand")) basePower = (basePower * 3) / 2;

            // Ability base power modifiers
            basePower = _abilityProcessor.OnBasePower(attacker, moveData, target, basePower, events);
            // Helping Hand above works in integers, e.g. 75 → 112. Power then passes through the
            // user's ability, this target's ability and the user's item, each receiving the
            // previous result.
            basePower = _abilityProcessor.OnDefenderBasePower(target, attacker, moveData, basePower, events);
            basePower = _itemProcessor.OnBasePower(attacker, target, moveData, basePower, events);

            // Crit roll
            int critBoost = script?.ModifyCritRatio(ctx) ?? 0;
            // The crit stage is the data CritRate plus script and item boosts; the result is
            // stored on the context for OnDamagingHit and the damage event.
            critBoost = _itemProcessor.OnModifyCritRatio(attacker, moveData, critBoost, events);
            bool isCrit = DamageCalculator.RollCritical(attacker, (moveData.Meta?.CritRate ?? 0) + critBoost, target);
            ctx.IsCritical = isCrit;

            // Custom damage modifier from script
            float scriptMod = script?.DamageModifier(ctx) ?? 1f;

            // Attacker stat override
            int atk, def;
            // Attack and defence are passed as modifiers starting from 100 and handed to
            // CalcDamage. Physical: the user's ability and item adjust attack, then Flower Gift,
            // then the target's ability; defence goes through the target's item, then its ability.
            if (moveData.Category == MoveCategory.Physical)
            {
                atk = _abilityProcessor.OnSourceModifyAtk(attacker, moveData, 100, events);
                atk = _itemProcessor.OnModifyAtk(attacker, atk, events);
                atk = ApplyFlowerGiftAtk(attacker, atk);
                atk = _abilityProcessor.OnModifyAtk(target, moveData, atk, events, attacker);

                def = _itemProcessor.OnModifyDef(target, 100, events);
                def = _abilityProcessor.OnModifyDef(target, moveData, def, events, attacker);
            }
            else // Special
            {
                // Special follows the same order, except that Flower Gift applies last, to the
                // defender's special defence, instead of to the attack.
                atk = _abilityProcessor.OnSourceModifySpA(attacker, moveData, 100, events);
                atk = _itemProcessor.OnModifySpA(attacker, atk, events);
                atk = _abilityProcessor.OnModifySpA(target, moveData, atk, events, attacker);

                def = _itemProcessor.OnModifySpD(target, 100, events);
                def = _abilityProcessor.OnModifySpD(target, moveData, def, events, attacker);
                def = ApplyFlowerGiftSpD(target, def);
            }

            // Calculate core damage
            int damage = DamageCalculator.CalcDamage(attacker, target, moveData, _state, isCrit, basePower, scriptMod, atk, def, ctx.MoveTypeOverride);

            // Ability damage modifiers
            damage = _abilityProcessor.OnModifyDamage(target, attacker, moveData, damage, events, DamageCalculator.GetTypeEffectiveness(ctx.MoveTypeOverride ?? moveData.Type, target.Types, target, attacker, false));
            // After the target's ability hook above, the user's item and then the target's item
            // scale damage; each call recomputes effectiveness with the attacker known and Gravity
            // off.
            damage = _itemProcessor.OnModifyDamage(attacker, target, moveData, damage, DamageCalculator.GetTypeEffectiveness(ctx.MoveTypeOverride ?? moveData.Type, target.Types, target, attacker, false), events);
            damage = _itemProcessor.OnDefenderModifyDamage(target, attacker, moveData, damage, DamageCalculator.GetTypeEffectiveness(ctx.MoveTypeOverride ?? moveData.Type, target.Types, target, attacker, false), events);

            // Side condition damage modifiers (Reflect/Light Screen)
            if (!isCrit && attacker.Ability != AbilityId.Infiltrator)
            {
                // Reflect or Light Screen on the target's side halves damage with integer division
                // (75 → 37); crits and Infiltrator users skip this.
                var targetSide = _state.Sides[target.SideIndex];
                if (moveData.Category == MoveCategory.Physical && targetSide.ReflectTurns > 0) damage /= 2;
                else if (moveData.Category == MoveCategory.Special && targetSide.LightScreenTurns > 0) damage /= 2;
            }

            // Substitute blocks damage
            if (target.HasSubstitute && attacker.Ability != AbilityId.Infiltrator)
            {
                if (script == null || !script.BypassesSubstitute)
                {
                    if (!BattleUtils.IsSoundMove(moveData))
                    {
                        // The substitute absorbs at most its remaining HP, and the excess doesn't
                        // reach the target. Example: substitute 50, damage 80 → 50 absorbed, the
                        // substitute fades, 50 returned. The early return skips drain, recoil and
                        // the hit tracking below.
                        int subDmg = Math.Min(damage, target.SubstituteHp);
                        target.SubstituteHp -= subDmg;
                        if (target.SubstituteHp <= 0)
                        {
                            target.SubstituteHp = 0;
                            events.Add(new MessageEvent
                            {
                                IsPlayer = target.SideIndex == 0, SlotIndex = target.SlotIndex,
                                Message = $"{target.DisplayName}'s substitute faded!"
                            });
                        }
                        return subDmg;
                    }
                }
            }

            // Apply to target
            float eff = DamageCalculator.GetTypeEffectiveness(moveType, target.Types, target, null, false);
            // Computed without the attacker and with Gravity off; stored on the context for the
            // item after-damage hook and sent with the damage event.
            ctx.Effectiveness = eff;

            int actualDmg = ApplyDamageToTarget(target, damage, events, attacker, eff, isCrit);
            // Only a hit that reaches HP updates these fields and TimesHit, which the caller uses
            // to spot damaging hits.
            target.LastDamageTaken = actualDmg;
            target.LastAttacker = attacker;
            target.LastMoveHitBy = (MoveId)moveData.NumericId;
            target.WasHitThisTurn = true;
            target.TimesHit++;

            // Drain (heal attacker)
            if (moveData.Meta?.Drain > 0)
            {
                // Drain is a percentage of the damage actually dealt, at least 1. Example: 80
                // dealt, Drain 50 → 40 healed; Big Root makes it 40 * 130 / 100 = 52.
                int drainAmt = Math.Max(1, actualDmg * moveData.Meta.Drain / 100);
                if (ItemProcessor.ResolveHeldItem(attacker) == ItemId.BigRoot) drainAmt = drainAmt * 130 / 100;
                // Liquid Ooze: drain damages the attacker instead of healing
                if (target.Ability == AbilityId.LiquidOoze)
                {
                    // Liquid Ooze turns the drained amount into damage to the user; with Magic
                    // Guard only the message appears.
                    events.Add(new MessageEvent { IsPlayer = attacker.SideIndex == 0,
                        Message = $"{attacker.DisplayName} sucked up the liquid ooze!" });
                    if (attacker.Ability != AbilityId.MagicGuard)
                    {
                        int oozeDmg = attacker.ApplyDamage(drainAmt);
                        events.Add(new DamageEvent { IsPlayer = attacker.SideIndex == 0, SlotIndex = attacker.SlotIndex,
                            Damage = oozeDmg, NewHp = attacker.CurrentHp, MaxHp = attacker.MaxHp });
                    }
                }
                else
                {
                    // Heal returns the amount actually restored, which the event reports.
                    int healed = attacker.Heal(drainAmt);
                    events.Add(new DrainEvent { IsPlayer = attacker.SideIndex == 0, SlotIndex = attacker.SlotIndex,
                        Amount = healed, NewHp = attacker.CurrentHp, MaxHp = attacker.MaxHp });
                }
            }

            // Recoil (damage attacker)
            if (moveData.Meta?.Drain < 0 && attacker.Ability != AbilityId.RockHead && attacker.Ability != AbilityId.MagicGuard)
            {
                // A negative Drain means recoil: that percentage of the damage dealt, at least 1,
                // skipped for Rock Head and Magic Guard. Example: 90 dealt, Drain -33 → 90 * 33 /
                // 100 = 29.
                int recoilAmt = Math.Max(1, actualDmg * Math.Abs(moveData.Meta.Drain) / 100);
                int recoilActual = attacker.ApplyDamage(recoilAmt);
                events.Add(new RecoilEvent { IsPlayer = attacker.SideIndex == 0, SlotIndex = attacker.SlotIndex,
                    Damage = recoilActual, NewHp = attacker.CurrentHp, MaxHp = attacker.MaxHp });
            }

            return actualDmg;
        }

        /// <summary>Apply damage to target, handle endure/focus sash, return actual damage dealt.</summary>
        private int ApplyDamageToTarget(BattleDaldedor target, int damage, List<BattleEvent> events,
            BattleDaldedor? attacker = null, float effectiveness = 1f, bool isCrit = false)
        {
            // Endure check
            if (damage >= target.CurrentHp && target.CurrentHp > 0 && target.HasVolatile("endure"))
            {
                // Endure cuts lethal damage to leave 1 HP. Example: 30 HP, 50 damage → 29. A
                // target already at 0 HP isn't covered.
                damage = target.CurrentHp - 1;
                events.Add(new MessageEvent
                {
                    IsPlayer = target.SideIndex == 0, SlotIndex = target.SlotIndex,
                    Message = $"{target.DisplayName} endured the hit!"
                });
            }

            // Item survival (Focus Sash / Focus Band)
            if (damage >= target.CurrentHp && target.CurrentHp > 0 &&
                _itemProcessor.CheckSurvive(target, attacker, null, damage, events))
            {
                // CheckSurvive is asked only while the damage is still lethal, so after Endure has
                // lowered it no survival item is consulted; a true answer likewise leaves 1 HP.
                damage = target.CurrentHp - 1;
            }

            // The amount ApplyDamage returns is what the event and the caller report.
            int actual = target.ApplyDamage(damage);
            events.Add(new DamageEvent
            {
                IsPlayer = target.SideIndex == 0,
                SlotIndex = target.SlotIndex,
                Damage = actual,
                NewHp = target.CurrentHp,
                MaxHp = target.MaxHp,
                Effectiveness = effectiveness,
                IsCritical = isCrit
            });

            // Effectiveness messages
            if (isCrit)
                events.Add(new MessageEvent { Message = "A critical hit!" });
            // Fixed damage passes the default effectiveness of 1, so it gets no effectiveness
            // message; exactly 1 and 0 produce none.
            if (effectiveness > 1f)
                events.Add(new MessageEvent { Message = "It's super effective!" });
            else if (effectiveness < 1f && effectiveness > 0f)
                events.Add(new MessageEvent { Message = "It's not very effective..." });

            return actual;
        }

        /// <summary>
        /// Decides hit or miss for one target. Order matters: a script result of 0 beats
        /// everything, Lock-On is used up next even if aimed elsewhere, accuracy 0 or less always
        /// hits, and only then are item modifiers and Micle Berry applied before the roll.
        /// </summary>
        private bool CheckAccuracy(BattleDaldedor attacker, BattleDaldedor target, MoveData moveData,
            MoveScript? script, MoveContext ctx, List<BattleEvent> events)
        {
            // Script may override accuracy (e.g. Blizzard in hail)
            int scriptAcc = script?.ModifyAccuracy(ctx) ?? -1;
            // Script results: 0 means the move can't miss, a positive value is used as the
            // accuracy for the roll, and the default -1 means the move's own accuracy.
            if (scriptAcc == 0) return true; // Script says always hits

            // Lock-On / Mind Reader: bypass accuracy against target
            if (attacker.HasVolatile("lock_on"))
            {
                var lockTarget = attacker.GetVolatileData<BattleDaldedor>("lock_on_target");
                // Both volatiles go as soon as the user makes an accuracy check, so a Lock-On
                // aimed at a different target is wasted.
                attacker.RemoveVolatile("lock_on");
                attacker.RemoveVolatile("lock_on_target");
                if (lockTarget == target) return true; // Guaranteed hit
            }

            // Always-hit moves (accuracy 0)
            if (moveData.Accuracy <= 0) return true;

            // Item accuracy modifiers
            int accMod = _itemProcessor.OnModifyAccuracy(attacker, moveData, 100, events);
            // The modifier starts at 100 and passes through the user's item and then the target's
            // item.
            accMod = _itemProcessor.OnSourceModifyAccuracy(target, moveData, accMod, events);

            // Micle Berry: +20% accuracy on next move (consumed here)
            if (attacker.HasVolatile("micle_berry"))
            {
                // Multiplies the modifier by 1.2 with truncation (100 → 120) and is consumed only
                // when a roll actually happens.
                accMod = (int)(accMod * 1.2f);
                attacker.RemoveVolatile("micle_berry");
            }

            // Accuracy check, with script accuracy if given
            if (scriptAcc > 0)
            {
                // Both branches add the same miss event and OnMoveFail call and differ only in the
                // accuracy passed; any negative script value goes in as -1.
                if (!DamageCalculator.AccuracyCheck(attacker, target, moveData, _state, accMod, scriptAcc))
                {
                    events.Add(new MissEvent
                    {
                        IsPlayer = attacker.SideIndex == 0,
                        SlotIndex = attacker.SlotIndex,
                        DaldedorName = target.DisplayName
                    });
                    script?.OnMoveFail(ctx);
                    return false;
                }
            }
            else
            {
                if (!DamageCalculator.AccuracyCheck(attacker, target, moveData, _state, accMod, -1))
                {
                    events.Add(new MissEvent
                    {
                        IsPlayer = attacker.SideIndex == 0,
                        SlotIndex = attacker.SlotIndex,
                        DaldedorName = target.DisplayName
                    });
                    script?.OnMoveFail(ctx);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Returns false when the target is unaffected, after emitting the matching event; the
        /// checks run in order and the first reason wins. A script veto sets ctx.Failed and adds no
        /// event here.
        /// </summary>
        private bool CheckImmunity(BattleDaldedor attacker, BattleDaldedor target, MoveData moveData,
            MoveScript? script, MoveContext ctx, List<BattleEvent> events)
        {
            // Prankster: immune if target is Dark type
            if (attacker.Ability == AbilityId.Prankster && moveData.Category == MoveCategory.Status &&
                attacker.SideIndex != target.SideIndex && target.HasType(DaldedorType.Dark))
            {
                // Prankster status moves fail only against opposing Dark-type targets; allies are
                // unaffected.
                events.Add(new NoEffectEvent { IsPlayer = target.SideIndex == 0, SlotIndex = target.SlotIndex, DaldedorName = target.DisplayName });
                return false;
            }

            // Script type immunity
            if (script != null && !script.OnTryHit(ctx))
            {
                // The script handles its own messaging; Failed lets later hooks see the veto.
                ctx.Failed = true;
                return false;
            }

            // Struggle hits everything
            if (ctx.Move.MoveEnum == MoveId.Struggle) return true;

            var moveType = ctx.MoveTypeOverride ?? moveData.Type;

            // Ability immunities (Levitate, Flash Fire, Water Absorb, etc.)
            if (_abilityProcessor.CheckTypeImmunity(target, moveType, attacker, events))
                return false;

            // Normal type effectiveness check
            bool gravity = _state.GravityTurns > 0;
            // Struggle has already returned above without any type check. Unlike the other
            // effectiveness calls in this class, this one passes the Gravity state.
            float eff = DamageCalculator.GetTypeEffectiveness(moveType, target.Types, target, attacker, gravity);

            // Ability pre-hit checks
            if (!_abilityProcessor.CheckOnTryHit(target, attacker, moveData, 0, eff, events))
                return false;

            // Safety Goggles: immune to powder moves
            if (target.HeldItem == ItemId.SafetyGoggles &&
                moveData.Flags != null && moveData.Flags.Contains("powder"))
            {
                // Reads the held item directly; powder moves are recognised by a powder entry in
                // the move's Flags.
                events.Add(new MessageEvent { IsPlayer = target.SideIndex == 0, SlotIndex = target.SlotIndex,
                    Message = target.DisplayName + " is not affected thanks to its Safety Goggles!" });
                return false;
            }

            // Type immunity
            if (eff == 0f)
            {
                // Zero effectiveness gives a no-effect event; fractional values still hit.
                events.Add(new NoEffectEvent
                {
                    IsPlayer = target.SideIndex == 0,
                    SlotIndex = target.SlotIndex,
                    DaldedorName = target.DisplayName
                });
                return false;
            }

            return true;
        }

        /// <summary>
        /// Decides whether the user can act this turn: freeze, sleep, full paralysis, confusion,
        /// flinch, infatuation. The first blocking condition adds its messages and returns false. A
        /// cure (thawing, waking, snapping out) lets the later checks still run that same turn.
        /// </summary>
        private bool CanActCheck(BattleDaldedor attacker, List<BattleEvent> events, MoveId moveId = MoveId.None)
        {
            bool isPlayer = attacker.SideIndex == 0;

            // ===== MAJOR STATUS =====
            
            // Freeze check
            if (attacker.Instance.Status == StatusCondition.Freeze)
            {
                // A 20% thaw; a thawed battler acts this very turn.
                if (BattleUtils.RandomChance(20)) // 20% thaw
                {
                    attacker.Instance.Status = StatusCondition.None;
                    events.Add(new StatusEvent
                    {
                        IsPlayer = isPlayer, SlotIndex = attacker.SlotIndex,
                        Status = StatusCondition.Freeze, Cured = true, DaldedorName = attacker.DisplayName
                    });
                }
                else
                {
                    events.Add(new MessageEvent
                    {
                        IsPlayer = isPlayer, SlotIndex = attacker.SlotIndex,
                        Message = $"{attacker.DisplayName} is frozen solid!"
                    });
                    return false;
                }
            }

            // Sleep check
            if (attacker.Instance.Status == StatusCondition.Sleep)
            {
                // Remaining sleep turns live in volatile data, and Early Bird takes off one extra
                // before the test. Example: stored 2 → sleeps and stores 1, then sleeps and stores
                // 0, then wakes and acts. With Early Bird, 2 → 1, so it sleeps and stores 0, then
                // wakes next turn.
                int sleepTurns = attacker.GetVolatileData<int>("sleepTurns");
                if (attacker.Ability == AbilityId.EarlyBird)
                    sleepTurns = Math.Max(0, sleepTurns - 1);
                if (sleepTurns <= 0)
                {
                    attacker.Instance.Status = StatusCondition.None;
                    events.Add(new StatusEvent
                    {
                        IsPlayer = isPlayer, SlotIndex = attacker.SlotIndex,
                        Status = StatusCondition.Sleep, Cured = true, DaldedorName = attacker.DisplayName
                    });
                    events.Add(new MessageEvent
                    {
                        IsPlayer = isPlayer,
                        Message = $"{attacker.DisplayName} woke up!"
                    });
                }
                else
                {
                    attacker.SetVolatileData("sleepTurns", sleepTurns - 1);
                    // Snore and Sleep Talk still use up a sleep turn and show the asleep message,
                    // but carry on to the remaining checks instead of returning.
                    if (moveId == MoveId.Snore || moveId == MoveId.SleepTalk)
                    {
                        // Snore/Sleep Talk: allowed to act while asleep
                        events.Add(new MessageEvent
                        {
                            IsPlayer = isPlayer, SlotIndex = attacker.SlotIndex,
                            Message = $"{attacker.DisplayName} is fast asleep."
                        });
                    }
                    else
                    {
                        events.Add(new MessageEvent
                        {
                            IsPlayer = isPlayer, SlotIndex = attacker.SlotIndex,
                            Message = $"{attacker.DisplayName} is fast asleep."
                        });
                        return false;
                    }
                }
            }

            // Paralysis check (25% full paralysis)
            if (attacker.Instance.Status == StatusCondition.Paralysis && BattleUtils.RandomChance(25))
            {
                // A 25% full paralysis, rolled each turn; otherwise paralysis doesn't stop the
                // move here.
                events.Add(new MessageEvent
                {
                    IsPlayer = isPlayer, SlotIndex = attacker.SlotIndex,
                    Message = $"{attacker.DisplayName} is paralyzed! It can't move!"
                });
                return false;
            }

            // ===== VOLATILE STATUS =====

            // Confusion (1/3 self-hit)
            if (attacker.ConfusionTurns > 0)
            {
                // The counter drops before the roll, so a battler with 1 turn left snaps out and
                // acts. Example: 3 → 2, confused, with a 33% self-hit chance.
                attacker.ConfusionTurns--;
                if (attacker.ConfusionTurns <= 0)
                {
                    events.Add(new MessageEvent
                    {
                        IsPlayer = isPlayer, SlotIndex = attacker.SlotIndex,
                        Message = $"{attacker.DisplayName} snapped out of its confusion!"
                    });
                }
                else
                {
                    events.Add(new MessageEvent
                    {
                        IsPlayer = isPlayer, SlotIndex = attacker.SlotIndex,
                        Message = $"{attacker.DisplayName} is confused!"
                    });
                    if (BattleUtils.RandomChance(33))
                    {
                        // Self-hit damage goes straight to HP, outside ApplyDamageToTarget's
                        // Endure and item checks, and ends the turn.
                        int selfDmg = ConfusionSelfDamage(attacker);
                        int actual = attacker.ApplyDamage(selfDmg);
                        events.Add(new DamageEvent { IsPlayer = isPlayer, SlotIndex = attacker.SlotIndex,
                            Damage = actual, NewHp = attacker.CurrentHp, MaxHp = attacker.MaxHp });
                        events.Add(new MessageEvent { IsPlayer = isPlayer,
                            Message = "It hurt itself in its confusion!" });
                        return false;
                    }
                }
            }
            
            // Flinch
            if (attacker.HasVolatile("flinch"))
            {
                // Consumed on the first can-act check that reaches it, so a flinch blocks at most
                // one action.
                attacker.RemoveVolatile("flinch");
                events.Add(new MessageEvent
                {
                    IsPlayer = isPlayer, SlotIndex = attacker.SlotIndex,
                    Message = $"{attacker.DisplayName} flinched and couldn't move!"
                });

                // Ability: Steadfast — boost Speed after flinch
                if (attacker.Ability == AbilityId.Steadfast && !attacker.IsFainted)
                {
                    // Calls the battler's own ApplyStatChange, so Contrary, Simple and this
                    // class's stat-change hooks don't apply; a result of 0 shows nothing.
                    int steadResult = attacker.ApplyStatChange(StatType.Speed, 1);
                    if (steadResult != 0)
                    {
                        events.Add(new AbilityActivateEvent { IsPlayer = isPlayer, SlotIndex = attacker.SlotIndex,
                            DaldedorName = attacker.DisplayName, AbilityName = "Steadfast" });
                        events.Add(new StatChangeEvent { IsPlayer = isPlayer, SlotIndex = attacker.SlotIndex,
                            DaldedorName = attacker.DisplayName, Stat = "Speed", Stages = steadResult });
                    }
                }

                return false;
            }

            // Infatuation
            if (attacker.HasVolatile("attract") && BattleUtils.RandomChance(50))
            {
                // A 50% chance each turn while the attract volatile is present.
                events.Add(new MessageEvent
                {
                    IsPlayer = isPlayer, SlotIndex = attacker.SlotIndex,
                    Message = $"{attacker.DisplayName} is immobilized by love!"
                });
                return false;
            }

            return true;
        }

        /// <summary>
        /// A 40-power self-hit using the battler's effective Attack and Defense. Example: level 50,
        /// Attack 100, Defense 100 → 22 * 40 * 100 / 100 / 50 + 2 = 19; a roll of 85 from
        /// RandomInt(85, 100) gives 16. Never below 1.
        /// </summary>
        private int ConfusionSelfDamage(BattleDaldedor attacker)
        {
            int level = attacker.Instance.Level;
            int atk = attacker.GetEffectiveStat(StatType.Attack);
            int def = attacker.GetEffectiveStat(StatType.Defense);
            int dmg = ((2 * level / 5 + 2) * 40 * atk / def / 50) + 2;
            int roll = BattleUtils.RandomInt(85, 100);
            dmg = dmg * roll / 100;
            return Math.Max(1, dmg);
        }

        /// <summary>
        /// Applies the ailment, flinch and stat changes from Meta after a hit. It exits at once for
        /// a fainted target, missing Meta, an active Sheer Force flag, or Shield Dust against a
        /// damaging move.
        /// </summary>
        private void ApplyDataDrivenSecondaryEffects(BattleDaldedor attacker, BattleDaldedor target,
            MoveData moveData, List<BattleEvent> events)
        {
            if (target.IsFainted) return;
            var meta = moveData.Meta;
            if (meta == null) return;
            if (attacker.HasVolatile("sheerforce")) return; // Sheer Force blocks secondary effects

            // Shield Dust: blocks secondary effects of damaging moves
            if (target.Ability == AbilityId.ShieldDust && moveData.Category != MoveCategory.Status) return;

            // Serene Grace: double secondary effect chances
            bool sereneGrace = attacker.Ability == AbilityId.SereneGrace;

            // Status ailment
            int ailmentChance = meta.AilmentChance;
            // Serene Grace doubles positive chances, capped at 100: 30 → 60, 60 → 100.
            if (sereneGrace && ailmentChance > 0) ailmentChance = Math.Min(100, ailmentChance * 2);

            // A positive chance is rolled; a status move with chance 0 applies its ailment
            // outright, while a damaging move with chance 0 applies none. An ailment of none means
            // there is nothing to apply.
            if (ailmentChance > 0 && meta.Ailment != "none")
            {
                if (BattleUtils.RandomChance(ailmentChance))
                    TryApplyAilment(target, meta.Ailment, attacker, events);
            }
            else if (meta.AilmentChance == 0 && meta.Ailment != "none" && moveData.Category == MoveCategory.Status)
            {
                // Status moves with guaranteed ailment
                TryApplyAilment(target, meta.Ailment, attacker, events);
            }

            // Flinch
            int flinchChance = meta.FlinchChance;
            if (sereneGrace && flinchChance > 0) flinchChance = Math.Min(100, flinchChance * 2);

            // A positive chance must succeed to flinch, and a failed roll skips Stench and items
            // entirely. A flinch only lands on a target that hasn't moved yet this turn.
            if (flinchChance > 0 && BattleUtils.RandomChance(flinchChance))
            {
                if (!target.MovedThisTurn) TryApplyFlinch(target, events);
            }
            else if (flinchChance == 0 && !target.HasVolatile("flinch") && !target.MovedThisTurn)
            {
                // Stench (10%) or item flinch if target hasn't moved
                if (attacker.Ability == AbilityId.Stench && BattleUtils.RandomChance(10))
                    TryApplyFlinch(target, events);
                else if (_itemProcessor.CheckItemFlinch(attacker, target, moveData, events))
                    TryApplyFlinch(target, events);
            }

            // Stat changes — sign handling:
            //   Damaging moves: positive Change → attacker, negative Change → target.
            //   Status moves: all changes apply to the target.
            if (meta.StatChanges != null)
            {
                // Example: for a damaging move, +1 Attack goes to the user and -1 Defense to the
                // target; for a status move both go to the target. Stat names ResolveStat can't
                // map are skipped.
                foreach (var sc in meta.StatChanges)
                {
                    var stat = BattleUtils.ResolveStat(sc.Stat);
                    if (stat == null) continue;
                    // Status moves apply everything to target; damage moves follow the sign convention
                    var statTarget = sc.Change > 0 ? attacker : target;
                    if (moveData.Category == MoveCategory.Status) statTarget = target;
                    // The user is passed as the source so that Mist and the drop hook know who
                    // caused the change.
                    ApplyStatChange(statTarget, stat.Value, sc.Change, events, attacker);
                }
            }
        }

        /// <summary>
        /// Tries a primary status first, then confusion; any other ailment that ParseStatus maps to
        /// None and that isn't confusion does nothing.
        /// </summary>
        private void TryApplyAilment(BattleDaldedor target, string ailment, BattleDaldedor source, List<BattleEvent> events)
        {
            if (target.IsFainted) return;

            // Primary status conditions
            var status = BattleUtils.ParseStatus(ailment);
            if (status != StatusCondition.None)
            {
                // A battler holds one primary status at a time; an existing status blocks a new
                // one without any event.
                if (target.Instance.Status != StatusCondition.None) return;
                
                // Ability status prevention
                if (!_abilityProcessor.OnSetStatus(target, status, events, source)) return;

                // Type immunities for primary statuses
                if (status == StatusCondition.Poison || status == StatusCondition.BadPoison)
                {
                    // Type immunities: Poison and Steel block both poisons, Fire blocks burn,
                    // Electric blocks paralysis, Ice blocks freeze, all without an event.
                    if (target.HasType(DaldedorType.Poison) || target.HasType(DaldedorType.Steel)) return;
                }
                if (status == StatusCondition.Burn && target.HasType(DaldedorType.Fire)) return;
                if (status == StatusCondition.Paralysis && target.HasType(DaldedorType.Electric)) return;
                if (status == StatusCondition.Freeze && target.HasType(DaldedorType.Ice)) return;
                if (status == StatusCondition.Sleep && BattleUtils.IsUproarActive(_state)) return; // Can't sleep during uproar

                // Safeguard protects from non-volatile status
                var targetSide = _state.Sides[target.SideIndex];
                // Safeguard on the target's side blocks unless the source has Infiltrator; with a
                // null source it blocks as well.
                if (targetSide.SafeguardTurns > 0 && source?.Ability != AbilityId.Infiltrator) return;

                target.Instance.Status = status;

                // The sleep length comes from RandomInt(2, 4) and is counted down in CanActCheck.
                if (status == StatusCondition.Sleep)
                    target.SetVolatileData("sleepTurns", BattleUtils.RandomInt(2, 4));

                events.Add(new StatusEvent
                {
                    IsPlayer = target.SideIndex == 0, SlotIndex = target.SlotIndex,
                    Status = status, DaldedorName = target.DisplayName
                });
                // Items react only after the status has been set and announced.
                _itemProcessor.OnSetStatus(target, status, events);
            }
            else if (ailment == "confusion")
            {
                // Volatile confusion — can coexist with primary
                if (target.ConfusionTurns > 0) return;
                // Confusion is refused if either the turn counter or the volatile shows it, which
                // is why both are set together below.
                if (target.HasVolatile("confusion")) return;

                var targetSide = _state.Sides[target.SideIndex];
                if (targetSide.SafeguardTurns > 0 && source?.Ability != AbilityId.Infiltrator) return;

                if (target.Ability == AbilityId.OwnTempo)
                {
                    events.Add(new AbilityActivateEvent { IsPlayer = target.SideIndex == 0, SlotIndex = target.SlotIndex,
                        DaldedorName = target.DisplayName, AbilityName = "Own Tempo" });
                    events.Add(new MessageEvent { IsPlayer = target.SideIndex == 0, SlotIndex = target.SlotIndex,
                        Message = target.DisplayName + " won't become confused!" });
                    return;
                }

                // The turn count comes from RandomInt(2, 4); CanActCheck decrements before
                // rolling, so the last turn snaps out without a self-hit roll.
                target.ConfusionTurns = BattleUtils.RandomInt(2, 4);
                target.AddVolatile("confusion");

                events.Add(new MessageEvent
                {
                    IsPlayer = target.SideIndex == 0, SlotIndex = target.SlotIndex,
                    Message = $"{target.DisplayName} became confused!"
                });
            }
        }

        /// <summary>
        /// Adds the flinch volatile that CanActCheck uses up on the target's next action check,
        /// unless Inner Focus stops it with an ability event.
        /// </summary>
        private void TryApplyFlinch(BattleDaldedor target, List<BattleEvent> events)
        {
            // Inner Focus prevents flinch
            if (target.Ability == AbilityId.InnerFocus)
            {
                events.Add(new AbilityActivateEvent { IsPlayer = target.SideIndex == 0, SlotIndex = target.SlotIndex,
                    DaldedorName = target.DisplayName, AbilityName = "Inner Focus" });
                return;
            }
            target.AddVolatile("flinch");
        }

        /// <summary>
        /// Public, unlike the other helpers. Contrary and Simple turn the requested stages into
        /// effectiveStages, which drives Mist, the drop hook and the choice of limit message. The
        /// battler's ApplyStatChange receives the caller's stages, and its return value drives the
        /// events and after-change hooks.
        /// </summary>
        public void ApplyStatChange(BattleDaldedor target, StatType stat, int stages, List<BattleEvent> events, BattleDaldedor? source = null)
        {
            if (target.IsFainted) return;

            // Contrary ability inversion
            int effectiveStages = stages;
            // Example: -1 with Contrary gives +1; with Simple, -1 gives -2; with both, +1 gives
            // -2.
            if (target.Ability == AbilityId.Contrary) effectiveStages = -effectiveStages;
            // Simple ability doubles stat change
            if (target.Ability == AbilityId.Simple) effectiveStages *= 2;

            // Mist: blocks stat drops (prevention only) from opponent moves
            var targetSide = _state.Sides[target.SideIndex];
            // Mist only blocks drops caused by a source on the other side without Infiltrator;
            // self-inflicted drops and changes with no source get through.
            if (effectiveStages < 0 && targetSide.MistTurns > 0 &&
                source != null && source.SideIndex != target.SideIndex &&
                source.Ability != AbilityId.Infiltrator)
            {
                events.Add(new MessageEvent { IsPlayer = target.SideIndex == 0, SlotIndex = target.SlotIndex,
                    Message = $"{target.DisplayName} is protected by Mist!" });
                return;
            }

            // Ability stat change hook for stat drops
            if (effectiveStages < 0 && !_abilityProcessor.OnTryStatChange(target, stat, effectiveStages, source, events))
                return;

            int result = target.ApplyStatChange(stat, stages); // Original sign for internal stage tracking

            // Short keys used by the events and display helpers; an unlisted stat maps to an empty
            // string.
            string statName = stat switch
            {
                StatType.Attack => "atk", StatType.Defense => "def",
                StatType.SpAttack => "spa", StatType.SpDefense => "spd",
                StatType.Speed => "spe", StatType.Accuracy => "accuracy",
                StatType.Evasion => "evasion", _ => ""
            };

            // Handle "at minimum/maximum" messages
            if (result == 0)
            {
                // A result of 0 is treated as hitting a limit: the message direction follows
                // effectiveStages, a Failed event is added, and no hooks run.
                string msg = effectiveStages > 0
                    ? $"{target.DisplayName}'s {BattleUtils.StatDisplayName(statName)} won't go any higher!"
                    : $"{target.DisplayName}'s {BattleUtils.StatDisplayName(statName)} won't go any lower!";
                events.Add(new StatChangeEvent
                {
                    IsPlayer = target.SideIndex == 0, SlotIndex = target.SlotIndex,
                    Stat = statName, Stages = 0, Failed = true, DaldedorName = target.DisplayName
                });
                events.Add(new MessageEvent { IsPlayer = target.SideIndex == 0, Message = msg });
                return;
            }

            events.Add(new StatChangeEvent
            {
                IsPlayer = target.SideIndex == 0, SlotIndex = target.SlotIndex,
                Stat = statName, Stages = result, DaldedorName = target.DisplayName
            });

            var msgText = BattleUtils.StatChangeMessage(target.DisplayName, statName, result);
            events.Add(new MessageEvent
            {
                IsPlayer = target.SideIndex == 0,
                Message = msgText
            });

            // Ability hook
            if (result != 0)
                _abilityProcessor.OnAfterStatChange(target, stat, result, source, events);

            // Item hook on stat drops
            if (result < 0)
                _itemProcessor.OnAfterStatChange(target, stat, result, events);
        }

        /// <summary>
        /// In Sun, any unfainted Flower Gift battler on the attacker's side, itself included,
        /// raises the attack modifier by half in integers: 100 → 150, 101 → 151. Several such
        /// battlers still apply it only once.
        /// </summary>
        private int ApplyFlowerGiftAtk(BattleDaldedor attacker, int atk)
        {
            if (_state.CurrentWeather != Weather.Sun) return atk;
            var side = _state.Sides[attacker.SideIndex];
            foreach (var ally in side.ActiveSlots)
                if (ally != null && !ally.IsFainted && ally.Ability == AbilityId.FlowerGift)
                    return atk * 3 / 2;
            return atk;
        }

        /// <summary>
        /// The same rule for the defender's special defence modifier, checked on the defender's
        /// side.
        /// </summary>
        private int ApplyFlowerGiftSpD(BattleDaldedor defender, int spd)
        {
            if (_state.CurrentWeather != Weather.Sun) return spd;
            var side = _state.Sides[defender.SideIndex];
            foreach (var ally in side.ActiveSlots)
                if (ally != null && !ally.IsFainted && ally.Ability == AbilityId.FlowerGift)
                    return spd * 3 / 2;
            return spd;
        }

        /// <summary>
        /// A spread move has one of three Target strings; any other value isn't stopped by Wide
        /// Guard.
        /// </summary>
        private static bool IsSpreadMove(MoveData move) =>
            move.Target is "all-opponents" or "all-other-daldedor" or "all-daldedor";

        /// <summary>
        /// Moves that fail while Gravity has turns left.
        /// </summary>
        private static bool IsGravityBlocked(MoveId id) => id switch
        {
            MoveId.Fly or MoveId.JumpKick or MoveId.HighJumpKick or MoveId.Bounce
            or MoveId.MagnetRise or MoveId.Telekinesis or MoveId.SkyDrop => true,
            _ => false
        };

        /// <summary>
        /// Moves refused under Heal Block, including draining attacks, so they can't be used even
        /// for their damage.
        /// </summary>
        private static bool IsHealingMove(MoveId id) => id switch
        {
            MoveId.Absorb or MoveId.MegaDrain or MoveId.LeechSeed or MoveId.Recover or MoveId.SoftBoiled
            or MoveId.DreamEater or MoveId.LeechLife or MoveId.Rest or MoveId.GigaDrain or MoveId.MilkDrink
            or MoveId.MorningSun or MoveId.Synthesis or MoveId.Moonlight or MoveId.Wish or MoveId.Ingrain
            or MoveId.SlackOff or MoveId.Roost or MoveId.AquaRing or MoveId.DrainPunch or MoveId.HealOrder
            or MoveId.HealPulse or MoveId.HornLeech => true,
            _ => false
        };

        /// <summary>
        /// True when an unfainted opposing battler with the imprison volatile knows the same move.
        /// The opposing side is taken as 1 - SideIndex, which relies on exactly two sides, indexed
        /// 0 and 1.
        /// </summary>
        private bool IsImprisoned(BattleDaldedor attacker, MoveId moveId)
        {
            var opponentSide = _state.Sides[1 - attacker.SideIndex];
            for (int i = 0; i < opponentSide.ActiveSlots.Length; i++)
            {
                var p = opponentSide.ActiveSlots[i];
                if (p != null && !p.IsFainted && p.HasVolatile("imprison"))
                {
                    foreach (var move in p.Instance.Moves)
                        if (move != null && move.MoveEnum == moveId)
                            return true;
                }
            }
            return false;
        }
    }
}
