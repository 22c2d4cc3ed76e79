/*
 * Fills the ability script registry with one AbilityScript per ability id, each made of optional
 * hook delegates and flags that the battle engine reads when abilities come into play. Hooks with
 * visible effects change the battler in ctx.Daldedor or ctx.Opponent in place and return a list of
 * BattleEvent. That list usually starts with an AbilityActivateEvent and is followed by stat,
 * status or message events; an empty list means nothing visible happened. Modifier hooks take a
 * number and return an adjusted one, and boolean hooks answer a yes/no test on a move, stat or
 * effect type. The method ends by marking several already registered scripts breakable, so that
 * step depends on every Register call before it.
 */
using System;
using System.Collections.Generic;
using TorvaNo.Data;

namespace TorvaNo.Battle
{
    /// <summary>
    /// Register all remaining ability scripts that did not fit into the other
    /// thematic groups.
    /// </summary>
    public static class AbilityScripts_Misc
    {
        /// <summary>
        /// Builds each script inline and hands it to AbilityScriptRegistry.Register under its id;
        /// the SetBreakable calls at the end must stay after all registrations so Get can find the
        /// scripts they patch.
        /// </summary>
        public static void Register()
        {
            // Status cure on switch‑out
            AbilityScriptRegistry.Register(AbilityId.NaturalCure, new AbilityScript
            {
                OnSwitchOut = (ctx) =>
                {
                    // Natural Cure only clears a status that is actually set, so a healthy battler
                    // switching out produces no event.
                    var result = new List<BattleEvent>();
                    if (ctx.Daldedor.Instance.Status != StatusCondition.None)
                    {
                        ctx.Daldedor.Instance.Status = StatusCondition.None;
                        // The activation event is added only inside the branch, so the display
                        // shows Natural Cure only when a status was really removed.
                        result.Add(new AbilityActivateEvent
                        {
                            IsPlayer    = ctx.Daldedor.IsPlayer,
                            DaldedorName = ctx.Daldedor.DisplayName,
                            AbilityName = "Natural Cure",
                        });
                    }
                    return result;
                },
            });

            // Heal on switch‑out
            AbilityScriptRegistry.Register(AbilityId.Regenerator, new AbilityScript
            {
                OnSwitchOut = (ctx) =>
                {
                    var result = new List<BattleEvent>();
                    // Heals a third of max HP using integer division, with a floor of 1. For
                    // example, MaxHp 301 heals 100, and MaxHp 2 gives 2 / 3 = 0, which Math.Max
                    // raises to 1.
                    int healAmt = Math.Max(1, ctx.Daldedor.Instance.MaxHp / 3);
                    // The heal amount is passed to Heal, and any capping at max HP is left to that
                    // method; no event is added, so the returned list is always empty.
                    ctx.Daldedor.Heal(healAmt);
                    return result;
                },
            });

            // Status inflicted to opponent
            AbilityScriptRegistry.Register(AbilityId.Synchronize, new AbilityScript
            {
                OnAfterSetStatus = (ctx, status) =>
                {
                    // Synchronize only copies a status onto an opponent that exists and is
                    // currently unaffected, so it never overwrites an existing status.
                    var result = new List<BattleEvent>();
                    if (ctx.Opponent == null || ctx.Opponent.Instance.Status != StatusCondition.None)
                        return result;

                    // Only the four listed statuses are passed on; any other value falls out of
                    // the switch with an empty list.
                    switch (status)
                    {
                        case StatusCondition.Burn:
                        case StatusCondition.Paralysis:
                        case StatusCondition.Poison:
                        case StatusCondition.BadPoison:
                            // Bad poison is passed on as regular poison, while burn, paralysis and
                            // poison are copied unchanged; for example, a badly poisoned holder
                            // gives the opponent Poison.
                            StatusCondition reflected = status == StatusCondition.BadPoison
                                ? StatusCondition.Poison : status;
                            ctx.Opponent.Instance.Status = reflected;
                            // The activation event names the ability holder, while the following
                            // StatusEvent names the opponent that received the reflected status.
                            result.Add(new AbilityActivateEvent
                            {
                                IsPlayer    = ctx.Daldedor.IsPlayer,
                                DaldedorName = ctx.Daldedor.DisplayName,
                                AbilityName = "Synchronize",
                            });
                            result.Add(new StatusEvent
                            {
                                IsPlayer    = ctx.Opponent.IsPlayer,
                                Status      = reflected,
                                DaldedorName = ctx.Opponent.DisplayName,
                            });
                            break;
                    }
                    return result;
                },
            });

            // Bypass ability‑based immunities
            AbilityScriptRegistry.Register(AbilityId.MoldBreaker, new AbilityScript
            {
                BreaksAbility = true,
            });

            // Stat stage changes amplified
            AbilityScriptRegistry.Register(AbilityId.Simple, new AbilityScript
            {
                StatChangeMultiplier = 2,
                OnChangeBoost = (ctx, boosts) =>
                {
                    // Works on a copy so the caller's dictionary is left as it was, and loops over
                    // a separate key list so the copy can be written during the loop. For example,
                    // {atk: 1, spe: -1} becomes {atk: 2, spe: -2}.
                    var newBoosts = new Dictionary<string, int>(boosts);
                    foreach (var key in new List<string>(newBoosts.Keys))
                        newBoosts[key] *= 2;
                    return newBoosts;
                },
                IsBreakable = true,
            });

            // Invert stat changes
            AbilityScriptRegistry.Register(AbilityId.Contrary, new AbilityScript
            {
                OnChangeBoost = (ctx, boosts) =>
                {
                    // Builds the same kind of copy as the doubling script but negates every entry.
                    // For example, {atk: 2, def: -1} becomes {atk: -2, def: 1}, and a zero entry
                    // stays zero.
                    var newBoosts = new Dictionary<string, int>(boosts);
                    foreach (var key in new List<string>(newBoosts.Keys))
                        newBoosts[key] *= -1;
                    return newBoosts;
                },
                IsBreakable = true,
            });

            // Ignore stat stages
            AbilityScriptRegistry.Register(AbilityId.Unaware, new AbilityScript
            {
                IgnoresStatChanges = true,
            });

            // Crit ratio boost
            AbilityScriptRegistry.Register(AbilityId.SuperLuck, new AbilityScript
            {
                OnModifyCritRatio = (ratio, ctx) => ratio + 1,
            });

            // Prevent critical hits
            AbilityScriptRegistry.Register(AbilityId.BattleArmor, new AbilityScript
            {
                BlocksCrit = true,
            });
            // Battle Armor and Shell Armor get identical scripts that set only BlocksCrit; both
            // are marked breakable later by SetBreakable.
            AbilityScriptRegistry.Register(AbilityId.ShellArmor, new AbilityScript
            {
                BlocksCrit = true,
            });

            // Prevent OHKO and survive a hit at full HP
            AbilityScriptRegistry.Register(AbilityId.Sturdy, new AbilityScript
            {
                OnTryHit = (ctx, move) =>
                {
                    // With no move there is nothing to check, so the hit is not flagged.
                    if (move == null) return false;
                    // Looks up the move's effect data by name and flags the hit only when that
                    // data exists and is marked as one-hit-knockout; a name with no data is not
                    // flagged.
                    var data = DataManager.Instance.GetMoveEffect(move.Name);
                    if (data != null && data.Ohko)
                        return true;
                    return false;
                },
                OnDamage = (damage, ctx, effectType) =>
                {
                    // All three conditions must hold: the damage comes from a move, the holder is
                    // at full HP, and the hit would take at least all of its current HP. Indirect
                    // damage or a hit taken below full HP passes through unchanged.
                    if (effectType == "move" &&
                        ctx.Daldedor.Instance.CurrentHp == ctx.Daldedor.Instance.MaxHp &&
                        damage >= ctx.Daldedor.Instance.CurrentHp)
                    {
                        // Caps the damage so the holder keeps exactly 1 HP. For example, with
                        // CurrentHp and MaxHp both 100 and incoming damage 150, this returns 99.
                        return ctx.Daldedor.Instance.CurrentHp - 1;
                    }
                    return damage;
                },
                IsBreakable = true,
            });

            // Skip turn every other turn (Slaking)
            AbilityScriptRegistry.Register(AbilityId.Truant, new AbilityScript
            {
                OnBeforeMove = (ctx) =>
                {
                    // Truant toggles TruantNextTurn on every call, so moves alternate: the first
                    // call lets the move through and arms the flag, and the next call cancels the
                    // move and clears it.
                    var result = new List<BattleEvent>();
                    if (ctx.Daldedor.TruantNextTurn)
                    {
                        ctx.Daldedor.TruantNextTurn = false;
                        // Setting CancelMove on the context is how this hook stops the move; the
                        // events that follow only report the cancellation.
                        ctx.CancelMove = true;
                        result.Add(new AbilityActivateEvent
                        {
                            IsPlayer    = ctx.Daldedor.IsPlayer,
                            DaldedorName = ctx.Daldedor.DisplayName,
                            AbilityName = "Truant",
                        });
                        result.Add(new MessageEvent(ctx.Daldedor.DisplayName + " is loafing around!"));
                    }
                    else
                    {
                        // A turn on which the holder acts arms the flag, so the next OnBeforeMove
                        // call cancels the move.
                        ctx.Daldedor.TruantNextTurn = true;
                    }
                    return result;
                },
            });

            // Klutz: no scripted effect
            AbilityScriptRegistry.Register(AbilityId.Klutz, new AbilityScript());

            // Prevent indirect damage
            AbilityScriptRegistry.Register(AbilityId.MagicGuard, new AbilityScript
            {
                OnDamage = (damage, ctx, effectType) =>
                {
                    // Only damage tagged "move" gets through; every other effect type, such as
                    // recoil or drain, is turned into 0.
                    return effectType == "move" ? damage : 0;
                },
            });

            // Reverse drain effects
            AbilityScriptRegistry.Register(AbilityId.LiquidOoze, new AbilityScript
            {
                OnDamage = (damage, ctx, effectType) =>
                {
                    // Drain effects return -1 in place of the amount, and every other effect type
                    // keeps its damage unchanged.
                    return effectType == "drain" ? -1 : damage;
                },
            });

            // Stall: no scripted effect
            AbilityScriptRegistry.Register(AbilityId.Stall, new AbilityScript());

            // Explosive move disabled
            AbilityScriptRegistry.Register(AbilityId.Damp, new AbilityScript
            {
                OnTryHit = (ctx, move) =>
                {
                    if (move == null) return false;
                    // The name is lower-cased with the invariant culture so that different
                    // capitalisations match; a null name stays null and matches none of the three
                    // spellings.
                    string normalized = move.Name?.ToLowerInvariant();
                    // Both hyphenated and unhyphenated spellings of the self-destructing move are
                    // checked, as well as explosion.
                    if (normalized == "explosion" || normalized == "self-destruct" || normalized == "selfdestruct")
                        return true;
                    return false;
                },
                IsBreakable = true,
            });

            // Prevent being pulled out
            AbilityScriptRegistry.Register(AbilityId.SuctionCups, new AbilityScript
            {
                OnDragOut = (ctx) => true,
                IsBreakable = true,
            });

            // Lock held item (item removal prevention)
            AbilityScriptRegistry.Register(AbilityId.StickyHold, new AbilityScript
            {
                OnTakeItem = (ctx) => true,
                IsBreakable = true,
            });

            // Secondary effect immunity
            AbilityScriptRegistry.Register(AbilityId.ShieldDust, new AbilityScript
            {
                IsBreakable = true,
            });

            // Prevent recoil
            AbilityScriptRegistry.Register(AbilityId.RockHead, new AbilityScript
            {
                OnDamage = (damage, ctx, effectType) =>
                {
                    // Only damage tagged "recoil" is removed; all other damage, including damage
                    // from moves, passes through unchanged.
                    return effectType == "recoil" ? 0 : damage;
                },
            });

            // Double secondary effect chance
            AbilityScriptRegistry.Register(AbilityId.SereneGrace, new AbilityScript
            {
                OnModifyMove = (ctx, move) => { },
            });

            // Multi‑hit maximum
            AbilityScriptRegistry.Register(AbilityId.SkillLink, new AbilityScript
            {
                OnModifyMove = (ctx, move) => { },
            });

            // Cannot flinch
            AbilityScriptRegistry.Register(AbilityId.InnerFocus, new AbilityScript
            {
                OnTryAddVolatile = (ctx, volatileId) =>
                {
                    // Returns true only for the "flinch" volatile, and the boost hook below
                    // returns false for every stat and stage count.
                    return volatileId == "flinch";
                },
                OnTryBoost = (ctx, stat, stages) => false,
                IsBreakable = true,
            });

            // Passive abilities without combat effect (for completeness)
            AbilityScriptRegistry.Register(AbilityId.RunAway, new AbilityScript());
            // Run Away and Pickup are registered with an empty script that sets no hooks or flags,
            // so these ids still have a registry entry.
            AbilityScriptRegistry.Register(AbilityId.Pickup, new AbilityScript());

            // ----------------- More complex / special handling -----------------
            // Steadfast: boost speed when flinching
            AbilityScriptRegistry.Register(AbilityId.Steadfast, new AbilityScript
            {
                OnFlinch = (ctx) =>
                {
                    var result = new List<BattleEvent>();
                    // The Speed raise counts only when ApplyStatChange returns a positive value,
                    // so a raise that has no effect produces no events.
                    if (ctx.Daldedor.ApplyStatChange("spe", +1) > 0)
                    {
                        result.Add(new AbilityActivateEvent
                        {
                            IsPlayer    = ctx.Daldedor.IsPlayer,
                            DaldedorName = ctx.Daldedor.DisplayName,
                            AbilityName = "Steadfast",
                        });
                        result.Add(new StatChangeEvent
                        {
                            IsPlayer    = ctx.Daldedor.IsPlayer,
                            Stat        = "spe",
                            Stages      = 1,
                            DaldedorName = ctx.Daldedor.DisplayName,
                        });
                    }
                    return result;
                },
            });

            // Anger Point: max attack on crit
            AbilityScriptRegistry.Register(AbilityId.AngerPoint, new AbilityScript
            {
                OnHit = (ctx) =>
                {
                    // Anger Point does nothing for a fainted holder or a hit that is not critical;
                    // both checks come before any stat is touched.
                    var result = new List<BattleEvent>();
                    if (ctx.Daldedor.IsFainted) return result;
                    if (!ctx.IsCritical) return result;
                    // Sets the Attack stage straight to 6 instead of going through
                    // ApplyStatChange, and does so only when it is below 6, so a holder already at
                    // 6 gets no events.
                    if (ctx.Daldedor.AtkStage < 6)
                    {
                        ctx.Daldedor.AtkStage = 6;
                        result.Add(new AbilityActivateEvent
                        {
                            IsPlayer    = ctx.Daldedor.IsPlayer,
                            DaldedorName = ctx.Daldedor.DisplayName,
                            AbilityName = "Anger Point",
                        });
                        // The StatChangeEvent always reports 6 stages, the value the stage was set
                        // to.
                        result.Add(new StatChangeEvent
                        {
                            IsPlayer    = ctx.Daldedor.IsPlayer,
                            Stat        = "atk",
                            Stages      = 6,
                            DaldedorName = ctx.Daldedor.DisplayName,
                        });
                        result.Add(new MessageEvent(ctx.Daldedor.DisplayName + "'s Attack was maxed out!"));
                    }
                    return result;
                },
            });

            // Weak Armor: physical hit lowers defense, raises speed
            AbilityScriptRegistry.Register(AbilityId.WeakArmor, new AbilityScript
            {
                OnDamagingHit = (ctx, damage, move) =>
                {
                    var result = new List<BattleEvent>();
                    // Only physical moves trigger Weak Armor; a missing move or a special or
                    // status move returns an empty list.
                    if (move == null) return result;
                    if (move.Category != MoveCategory.Physical) return result;
                    // Both changes are attempted independently, so Speed can still rise when
                    // Defense is already at its floor.
                    int defApplied = ctx.Daldedor.ApplyStatChange("def", -1);
                    int speApplied = ctx.Daldedor.ApplyStatChange("spe", +1);
                    // One activation event is added when at least one change took effect, followed
                    // by a StatChangeEvent for each change whose returned stage count is nonzero.
                    if (defApplied != 0 || speApplied != 0)
                    {
                        result.Add(new AbilityActivateEvent
                        {
                            IsPlayer    = ctx.Daldedor.IsPlayer,
                            DaldedorName = ctx.Daldedor.DisplayName,
                            AbilityName = "Weak Armor",
                        });
                        if (defApplied != 0)
                        {
                            // Reports the stage count ApplyStatChange returned rather than a fixed
                            // -1, so a partly applied change is shown as it happened.
                            result.Add(new StatChangeEvent
                            {
                                IsPlayer    = ctx.Daldedor.IsPlayer,
                                Stat        = "def",
                                Stages      = defApplied,
                                DaldedorName = ctx.Daldedor.DisplayName,
                            });
                        }
                        if (speApplied != 0)
                        {
                            result.Add(new StatChangeEvent
                            {
                                IsPlayer    = ctx.Daldedor.IsPlayer,
                                Stat        = "spe",
                                Stages      = speApplied,
                                DaldedorName = ctx.Daldedor.DisplayName,
                            });
                        }
                    }
                    return result;
                },
            });

            // Boost suppression on stat change
            AbilityScriptRegistry.Register(AbilityId.KeenEye, new AbilityScript
            {
                OnTryBoost = (ctx, stat, stages) =>
                {
                    // ResolveStat maps the raw stat string to a BattleUtils.Stat value, so any
                    // spelling it accepts for accuracy is covered; raises and other stats are not
                    // blocked.
                    if (BattleUtils.ResolveStat(stat) == BattleUtils.Stat.Accuracy && stages < 0)
                        return true; // block negative accuracy change
                    return false;
                },
            });
            AbilityScriptRegistry.Register(AbilityId.HyperCutter, new AbilityScript
            {
                OnTryBoost = (ctx, stat, stages) =>
                {
                    // Works the same way as the accuracy check above, but for Attack: only a
                    // negative change to Atk returns true.
                    if (BattleUtils.ResolveStat(stat) == BattleUtils.Stat.Atk && stages < 0)
                        return true;
                    return false;
                },
            });
            // Clear Body returns true for any negative stage count on any stat and false for
            // raises or zero.
            AbilityScriptRegistry.Register(AbilityId.ClearBody, new AbilityScript
            {
                OnTryBoost = (ctx, stat, stages) => stages < 0,
            });
            // White Smoke uses the same test as Clear Body; both are marked breakable later by
            // SetBreakable.
            AbilityScriptRegistry.Register(AbilityId.WhiteSmoke, new AbilityScript
            {
                OnTryBoost = (ctx, stat, stages) => stages < 0,
            });

            // Defiant raises attack when stats lowered
            AbilityScriptRegistry.Register(AbilityId.Defiant, new AbilityScript
            {
                OnAfterBoost = (ctx, stat, stages) =>
                {
                    var result = new List<BattleEvent>();
                    // Defiant reacts only to a negative change, and it answers with a +2 Attack
                    // attempt whatever stat was lowered.
                    if (stages < 0)
                    {
                        int applied = ctx.Daldedor.ApplyStatChange("atk", +2);
                        // Events are added only when the Attack raise actually applied, and the
                        // event carries the returned count. For example, a holder at +5 gains 1
                        // stage, and the event shows 1.
                        if (applied > 0)
                        {
                            result.Add(new AbilityActivateEvent
                            {
                                IsPlayer    = ctx.Daldedor.IsPlayer,
                                DaldedorName = ctx.Daldedor.DisplayName,
                                AbilityName = "Defiant",
                            });
                            result.Add(new StatChangeEvent
                            {
                                IsPlayer    = ctx.Daldedor.IsPlayer,
                                Stat        = "atk",
                                Stages      = applied,
                                DaldedorName = ctx.Daldedor.DisplayName,
                            });
                        }
                    }
                    return result;
                },
            });

            // Accuracy boosting
            AbilityScriptRegistry.Register(AbilityId.CompoundEyes, new AbilityScript
            {
                OnModifyAccuracy = (accuracy, ctx) => accuracy * 1.3f,
            });
            // Compound Eyes multiplies accuracy by 1.3, for example 70 to 91. No Guard instead
            // replaces any accuracy with float.MaxValue, whatever the input.
            AbilityScriptRegistry.Register(AbilityId.NoGuard, new AbilityScript
            {
                OnModifyAccuracy = (accuracy, ctx) => float.MaxValue,
            });

            // Moxie: stat boost on KO
            AbilityScriptRegistry.Register(AbilityId.Moxie, new AbilityScript
            {
                OnSourceAfterFaint = (ctx) =>
                {
                    var result = new List<BattleEvent>();
                    // Moxie tries +1 Attack after a knockout and reports it only when the returned
                    // count is positive; the event always shows 1 stage.
                    if (ctx.Daldedor.ApplyStatChange("atk", +1) > 0)
                    {
                        result.Add(new AbilityActivateEvent
                        {
                            IsPlayer    = ctx.Daldedor.IsPlayer,
                            DaldedorName = ctx.Daldedor.DisplayName,
                            AbilityName = "Moxie",
                        });
                        result.Add(new StatChangeEvent
                        {
                            IsPlayer    = ctx.Daldedor.IsPlayer,
                            Stat        = "atk",
                            Stages      = 1,
                            DaldedorName = ctx.Daldedor.DisplayName,
                        });
                    }
                    return result;
                },
            });

            // Prankster: status moves get priority
            AbilityScriptRegistry.Register(AbilityId.Prankster, new AbilityScript
            {
                OnModifyPriority = (priority, ctx, move) =>
                {
                    // Priority changes only for status moves; a missing move or a physical or
                    // special move keeps its priority. For example, a status move at priority 0
                    // becomes 1.
                    if (move == null || move.Category != MoveCategory.Status)
                        return priority;
                    return priority + 1;
                },
            });

            // Justified: Dark move hit boosts attack
            AbilityScriptRegistry.Register(AbilityId.Justified, new AbilityScript
            {
                OnDamagingHit = (ctx, damage, move) =>
                {
                    var result = new List<BattleEvent>();
                    // Only Dark-type moves trigger Justified, and the +1 Attack events appear only
                    // when the raise applied.
                    if (move != null && move.Type == DaldedorType.Dark)
                    {
                        if (ctx.Daldedor.ApplyStatChange("atk", +1) > 0)
                        {
                            result.Add(new AbilityActivateEvent
                            {
                                IsPlayer    = ctx.Daldedor.IsPlayer,
                                DaldedorName = ctx.Daldedor.DisplayName,
                                AbilityName = "Justified",
                            });
                            result.Add(new StatChangeEvent
                            {
                                IsPlayer    = ctx.Daldedor.IsPlayer,
                                Stat        = "atk",
                                Stages      = 1,
                                DaldedorName = ctx.Daldedor.DisplayName,
                            });
                        }
                    }
                    return result;
                },
            });

            // Rattled: Dark, Bug, Ghost hit boosts speed
            AbilityScriptRegistry.Register(AbilityId.Rattled, new AbilityScript
            {
                OnDamagingHit = (ctx, damage, move) =>
                {
                    var result = new List<BattleEvent>();
                    // Any of the three listed types triggers Rattled's +1 Speed; other types or a
                    // missing move return an empty list.
                    if (move != null &&
                        (move.Type == DaldedorType.Dark || move.Type == DaldedorType.Bug || move.Type == DaldedorType.Ghost))
                    {
                        if (ctx.Daldedor.ApplyStatChange("spe", +1) > 0)
                        {
                            result.Add(new AbilityActivateEvent
                            {
                                IsPlayer    = ctx.Daldedor.IsPlayer,
                                DaldedorName = ctx.Daldedor.DisplayName,
                                AbilityName = "Rattled",
                            });
                            result.Add(new StatChangeEvent
                            {
                                IsPlayer    = ctx.Daldedor.IsPlayer,
                                Stat        = "spe",
                                Stages      = 1,
                                DaldedorName = ctx.Daldedor.DisplayName,
                            });
                        }
                    }
                    return result;
                },
            });

            // Multiscale: damage reduction at full HP
            AbilityScriptRegistry.Register(AbilityId.Multiscale, new AbilityScript
            {
                OnModifyDamage = (damage, ctx) =>
                {
                    // Halves damage unless CurrentHp is below MaxHp, so only a holder at full HP
                    // benefits. For example, 80 damage at 100/100 HP becomes 40, and at 99/100 it
                    // stays 80.
                    return ctx.Daldedor.Instance.CurrentHp < ctx.Daldedor.Instance.MaxHp
                        ? damage
                        : damage * 0.5f;
                },
                IsBreakable = true,
            });

            // Weight modifiers
            AbilityScriptRegistry.Register(AbilityId.LightMetal, new AbilityScript
            {
                OnModifyWeight = (weight, ctx) => weight * 0.5f,
                IsBreakable = true,
            });
            // Light Metal halves the weight and Heavy Metal doubles it, for example 100 to 50 or
            // to 200; both are marked breakable.
            AbilityScriptRegistry.Register(AbilityId.HeavyMetal, new AbilityScript
            {
                OnModifyWeight = (weight, ctx) => weight * 2f,
                IsBreakable = true,
            });

            // Overcoat: immune to powder moves
            AbilityScriptRegistry.Register(AbilityId.Overcoat, new AbilityScript
            {
                OnImmunity = (ctx, effectType) =>
                {
                    // Returns false for exactly these three effect types and true for every other
                    // effect type.
                    if (effectType == "sandstorm" || effectType == "hail" || effectType == "powder")
                        return false;
                    return true;
                },
                OnTryHit = (ctx, move) =>
                {
                    if (move == null) return false;
                    // The move name is lower-cased before matching, and a null name is rejected
                    // before Contains is called on it.
                    string moveName = move.Name?.ToLowerInvariant();
                    // Any name containing "powder" matches the substring test; the spore moves
                    // have no such substring and match only through their exact names in this
                    // list.
                    if (moveName != null && (moveName.Contains("powder") || moveName == "spore" || moveName == "sleep powder" || moveName == "stun spore" || moveName == "poison powder" || moveName == "rage powder" || moveName == "cotton spore"))
                        return true;
                    return false;
                },
                IsBreakable = true,
            });

            // Sheer Force: alter moves and suppress secondary effects
            AbilityScriptRegistry.Register(AbilityId.SheerForce, new AbilityScript
            {
                OnModifyMove = (ctx, move) => { },
                OnBasePower = (power, ctx) => power,
            });

            // Magic Bounce: reflect status moves
            AbilityScriptRegistry.Register(AbilityId.MagicBounce, new AbilityScript
            {
                IsBreakable = true,
            });

            // Turboblaze/Teravolt: ignore abilities
            AbilityScriptRegistry.Register(AbilityId.Turboblaze, new AbilityScript { BreaksAbility = true });
            // Turboblaze and Teravolt share the same BreaksAbility flag as Mold Breaker and set no
            // other hooks.
            AbilityScriptRegistry.Register(AbilityId.Teravolt, new AbilityScript { BreaksAbility = true });

            // Defeatist: halves attack damage at low HP
            AbilityScriptRegistry.Register(AbilityId.Defeatist, new AbilityScript
            {
                OnModifyAtk = (value, ctx) => ctx.Daldedor.Instance.CurrentHp * 2 <= ctx.Daldedor.Instance.MaxHp ? value * 0.5f : value,
                OnModifySpA = (value, ctx) => ctx.Daldedor.Instance.CurrentHp * 2 <= ctx.Daldedor.Instance.MaxHp ? value * 0.5f : value,
            });

            // Analytic: boosts power if opponent already moved
            AbilityScriptRegistry.Register(AbilityId.Analytic, new AbilityScript
            {
                OnBasePower = (power, ctx) => ctx.Opponent != null && ctx.Opponent.HasActedThisTurn ? power * 1.3f : power,
            });

            // Flare Boost: special attack boost during burn
            AbilityScriptRegistry.Register(AbilityId.FlareBoost, new AbilityScript
            {
                OnBasePower = (power, ctx) =>
                {
                    // Boosts power 1.5 times only while the holder is burned and the move is
                    // special; a null ctx.Move makes the category test false, so power is returned
                    // unchanged.
                    if (ctx.Daldedor.Instance.Status == StatusCondition.Burn &&
                        ctx.Move?.Category == MoveCategory.Special)
                        return power * 1.5f;
                    // For example, a special move with base power 90 becomes 135 while the holder
                    // is burned, and stays 90 otherwise.
                    return power;
                },
            });

            // Toxic Boost: physical boost during poison
            AbilityScriptRegistry.Register(AbilityId.ToxicBoost, new AbilityScript
            {
                OnBasePower = (power, ctx) =>
                {
                    // Either poison status counts for the 1.5 times boost, but only for physical
                    // moves; a null move leaves power unchanged.
                    if ((ctx.Daldedor.Instance.Status == StatusCondition.Poison ||
                         ctx.Daldedor.Instance.Status == StatusCondition.BadPoison) &&
                        ctx.Move?.Category == MoveCategory.Physical)
                        return power * 1.5f;
                    return power;
                },
            });

            // Sand Force: sandstorm boost types and immunity
            AbilityScriptRegistry.Register(AbilityId.SandForce, new AbilityScript
            {
                OnBasePower = (power, ctx) =>
                {
                    // The null-conditional on ctx.State means a missing battle state counts as no
                    // sandstorm, so there is no boost.
                    if (ctx.State?.CurrentWeather == Weather.Sandstorm)
                    {
                        var type = ctx.Move?.Type;
                        // Rock, Ground and Steel moves get 1.3 times power in sandstorm, for
                        // example 100 to 130. The OnImmunity hook below returns false only for
                        // "sandstorm".
                        if (type == DaldedorType.Rock || type == DaldedorType.Ground || type == DaldedorType.Steel)
                            return power * 1.3f;
                    }
                    return power;
                },
                OnImmunity = (ctx, effect) => effect != "sandstorm",
            });

            // Wonder Skin: status moves accuracy cap
            AbilityScriptRegistry.Register(AbilityId.WonderSkin, new AbilityScript
            {
                IsBreakable = true,
                OnModifyAccuracy = (accuracy, ctx) =>
                {
                    // Only status moves are affected, and a null move fails this test, so its
                    // accuracy passes through unchanged.
                    if (ctx.Move?.Category != MoveCategory.Status)
                        return accuracy;
                    // Lowers accuracy to at most 50 and never raises it. For example, 100 becomes
                    // 50, and 30 stays 30.
                    return Math.Min(accuracy, 50f);
                },
            });

            // Victory Star: accuracy boost
            AbilityScriptRegistry.Register(AbilityId.VictoryStar, new AbilityScript
            {
                OnModifyAccuracy = (accuracy, ctx) => accuracy * 1.1f,
            });

            // Cursed Body: chance to disable attacker's last used move
            AbilityScriptRegistry.Register(AbilityId.CursedBody, new AbilityScript
            {
                OnDamagingHit = (ctx, damage, move) =>
                {
                    // Victory Star, registered above, multiplies accuracy by 1.1, for example 90
                    // to 99. Cursed Body first draws from ctx.Rng, and any draw of 30 or more ends
                    // the hook with no effect.
                    var result = new List<BattleEvent>();
                    // 30% chance
                    if (ctx.Rng.Next(100) >= 30)
                        return result;

                    // Check opponent has a last move to disable
                    if (ctx.Opponent == null || ctx.Opponent.DisableTurns > 0)
                        return result;
                    // An opponent that is missing, already has a disable running, or has no
                    // recorded last move cannot be disabled, so an active disable is never
                    // overwritten.
                    if (string.IsNullOrEmpty(ctx.Opponent.LastMoveUsed))
                        return result;

                    // Apply disable to opponent
                    ctx.Opponent.DisabledMove = ctx.Opponent.LastMoveUsed;
                    // The disable targets the opponent's last used move and lasts a fixed count of
                    // 4 turns.
                    ctx.Opponent.DisableTurns = 4;

                    result.Add(new AbilityActivateEvent
                    {
                        IsPlayer    = ctx.Daldedor.IsPlayer,
                        DaldedorName = ctx.Daldedor.DisplayName,
                        AbilityName = "Cursed Body",
                    });
                    // The message names the move from LastMoveUsed, which was copied into
                    // DisabledMove just above, so the two match.
                    result.Add(new MessageEvent($"{ctx.Opponent.DisplayName}'s {ctx.Opponent.LastMoveUsed} was disabled!"));
                    return result;
                },
            });

            // Mummy: copy ability on contact hit
            AbilityScriptRegistry.Register(AbilityId.Mummy, new AbilityScript
            {
                OnDamagingHit = (ctx, damage, move) =>
                {
                    // Mummy spreads only through moves whose Flags include "contact", and only to
                    // an opponent that exists.
                    var result = new List<BattleEvent>();
                    // Only triggers on contact moves
                    if (move == null || !move.Flags.Contains("contact"))
                        return result;

                    if (ctx.Opponent == null)
                        return result;

                    // Some abilities are immune to Mummy
                    if (ctx.Opponent.Ability == AbilityId.Multitype ||
                        ctx.Opponent.Ability == AbilityId.Mummy)
                        return result;

                    // Sets both the AbilityId and the instance's ability name string so that the
                    // two stay the same; Multitype holders and opponents that already have Mummy
                    // are skipped above.
                    ctx.Opponent.Ability = AbilityId.Mummy;
                    ctx.Opponent.Instance.AbilityName = "Mummy";
                    // The activation event is shown for the Mummy holder, while the message names
                    // the opponent whose ability changed.
                    result.Add(new AbilityActivateEvent
                    {
                        IsPlayer    = ctx.Daldedor.IsPlayer,
                        DaldedorName = ctx.Daldedor.DisplayName,
                        AbilityName = "Mummy",
                    });
                    result.Add(new MessageEvent($"{ctx.Opponent.DisplayName}'s Ability became Mummy!"));
                    return result;
                },
            });

            // Infiltrator: bypass screens and substitute
            AbilityScriptRegistry.Register(AbilityId.Infiltrator, new AbilityScript
            {
                OnModifyMove = (ctx, move) => { },
            });

            // Unnerve: prevent berry consumption
            AbilityScriptRegistry.Register(AbilityId.Unnerve, new AbilityScript
            {
                OnStart = (ctx) => new List<BattleEvent>
                {
                    new AbilityActivateEvent { IsPlayer = ctx.Daldedor.IsPlayer, DaldedorName = ctx.Daldedor.DisplayName, AbilityName = "Unnerve" },
                    new MessageEvent(ctx.Opponent?.DisplayName + " is too nervous to eat Berries!")
                },
            });

            // Moody: boost one stat +2, lower another -1
            AbilityScriptRegistry.Register(AbilityId.Moody, new AbilityScript
            {
                OnResidual = (ctx) =>
                {
                    // The same five stat strings serve as the pool for both the raise and the
                    // drop; the raise is attempted first, with +2.
                    var result = new List<BattleEvent>();
                    string[] boostStats = { "atk", "def", "spAtk", "spDef", "speed" };
                    int boostIdx = ctx.Rng.Next(boostStats.Length);
                    int boostApplied = ctx.Daldedor.ApplyStatChange(boostStats[boostIdx], 2);
                    if (boostApplied != 0)
                        result.Add(new StatChangeEvent { IsPlayer = ctx.Daldedor.IsPlayer, DaldedorName = ctx.Daldedor.DisplayName, Stat = boostStats[boostIdx], Stages = boostApplied });

                    int lowerIdx;
                    // Draws again until the index differs from the raised one, so one stat is
                    // never both raised and lowered. This loop ends only because the pool has more
                    // than one entry; with five entries, a raised index of 2 leaves four valid
                    // draws.
                    do { lowerIdx = ctx.Rng.Next(boostStats.Length); } while (lowerIdx == boostIdx);
                    int lowerApplied = ctx.Daldedor.ApplyStatChange(boostStats[lowerIdx], -1);
                    if (lowerApplied != 0)
                        result.Add(new StatChangeEvent { IsPlayer = ctx.Daldedor.IsPlayer, DaldedorName = ctx.Daldedor.DisplayName, Stat = boostStats[lowerIdx], Stages = lowerApplied });

                    // The activation event is put at the front only when at least one change
                    // applied, so a turn where both attempts fail returns an empty list.
                    if (result.Count > 0)
                        result.Insert(0, new AbilityActivateEvent { IsPlayer = ctx.Daldedor.IsPlayer, DaldedorName = ctx.Daldedor.DisplayName, AbilityName = "Moody" });
                    return result;
                },
            });

            // Big Pecks: defense cannot be lowered
            AbilityScriptRegistry.Register(AbilityId.BigPecks, new AbilityScript
            {
                IsBreakable = true,
                OnTryBoost = (ctx, stat, stages) => (stat == "def" || stat == "defense") && stages < 0,
            });

            // Pickpocket: steal item on contact
            AbilityScriptRegistry.Register(AbilityId.Pickpocket, new AbilityScript
            {
                OnDamagingHit = (ctx, damage, move) =>
                {
                    // Pickpocket needs a contact move, a holder that has not fainted, and an
                    // opponent that is present.
                    var result = new List<BattleEvent>();
                    if (move == null || !move.Flags.Contains("contact"))
                        return result;
                    // The item is taken only when the holder's hand is empty and the opponent
                    // holds something, so no item is ever overwritten.
                    if (ctx.Daldedor.IsFainted || ctx.Opponent == null)
                        return result;
                    // Only steal if we hold nothing and the attacker holds an item
                    if (ctx.Daldedor.HeldItem != ItemId.None || ctx.Opponent.HeldItem == ItemId.None)
                        return result;

                    // Grab the item
                    ctx.Daldedor.HeldItem = ctx.Opponent.HeldItem;
                    // The holder gets both the ItemId and the instance's item string so the two
                    // stay the same.
                    ctx.Daldedor.Instance.HeldItemId = ctx.Opponent.Instance.HeldItemId;
                    // The stolen item's string is read before ConsumeHeldItem is called on the
                    // opponent, so the message names the item that was held when it was taken.
                    string stolenItem = ctx.Opponent.Instance.HeldItemId;
                    ctx.Opponent.ConsumeHeldItem();

                    result.Add(new AbilityActivateEvent
                    {
                        IsPlayer = ctx.Daldedor.IsPlayer,
                        DaldedorName = ctx.Daldedor.DisplayName,
                        AbilityName = "Pickpocket",
                    });
                    result.Add(new MessageEvent($"{ctx.Daldedor.DisplayName} stole {ctx.Opponent.DisplayName}'s {stolenItem}!"));
                    return result;
                },
            });

            // Poison Touch: boost poison status chance on contact moves
            AbilityScriptRegistry.Register(AbilityId.PoisonTouch, new AbilityScript
            {
                OnModifyMove = (ctx, move) => { },
            });

            // Harvest: regrow berry (always in sunlight, otherwise 50% chance)
            AbilityScriptRegistry.Register(AbilityId.Harvest, new AbilityScript
            {
                OnResidual = (ctx) =>
                {
                    var result = new List<BattleEvent>();
                    // Harvest needs an empty hand and a recorded ConsumedItem, and that item's
                    // data must be in the Berries category; a lookup that returns null fails the
                    // category test.
                    if (ctx.Daldedor.HeldItem != ItemId.None)
                        return result;
                    if (string.IsNullOrEmpty(ctx.Daldedor.ConsumedItem))
                        return result;
                    var itemData = DataManager.Instance.GetItem(ctx.Daldedor.ConsumedItem);
                    if (itemData?.Category != ItemCategory.Berries)
                        return result;
                    // In sun the berry always comes back; otherwise a draw of 50 or more ends the
                    // hook, and the null-conditional treats a missing state as not sunny.
                    bool sunny = ctx.State?.CurrentWeather == Weather.Sun;
                    if (!sunny && ctx.Rng.Next(100) >= 50)
                        return result;

                    // Restore the berry
                    ctx.Daldedor.Instance.HeldItemId = ctx.Daldedor.ConsumedItem;
                    // Restores both the item string and its ItemId, resolved from the same string,
                    // then clears ConsumedItem so the same berry cannot be harvested twice.
                    ctx.Daldedor.HeldItem = (ItemId)DataManager.Instance.ResolveItemId(ctx.Daldedor.ConsumedItem);
                    ctx.Daldedor.ConsumedItem = null;

                    result.Add(new AbilityActivateEvent
                    {
                        IsPlayer = ctx.Daldedor.IsPlayer,
                        DaldedorName = ctx.Daldedor.DisplayName,
                        AbilityName = "Harvest",
                    });
                    // Reads the item string just restored on the instance, so the message names
                    // the regrown berry.
                    result.Add(new MessageEvent($"{ctx.Daldedor.DisplayName} harvested one {ctx.Daldedor.Instance.HeldItemId}!"));
                    return result;
                },
            });

            // Gluttony: eat berries early
            AbilityScriptRegistry.Register(AbilityId.Gluttony, new AbilityScript());

            // ---- Also register IsBreakable for stat‑preventing abilities ----
            SetBreakable(AbilityId.BattleArmor);
            // These ids were registered above without IsBreakable, and each call sets the flag on
            // the script already in the registry.
            SetBreakable(AbilityId.ShellArmor);
            SetBreakable(AbilityId.ClearBody);
            SetBreakable(AbilityId.WhiteSmoke);
            SetBreakable(AbilityId.KeenEye);
            SetBreakable(AbilityId.HyperCutter);
            SetBreakable(AbilityId.WonderSkin);
            SetBreakable(AbilityId.BigPecks);
        }

        /// <summary>
        /// Fetches the registered script for the id and sets IsBreakable on it; an id with no
        /// registered script is skipped without an error.
        /// </summary>
        private static void SetBreakable(AbilityId id)
        {
            var script = AbilityScriptRegistry.Get(id);
            if (script != null) script.IsBreakable = true;
        }
    }
}
