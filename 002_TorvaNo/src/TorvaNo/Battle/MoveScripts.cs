/*
 * Registers per-move battle behaviour with MoveScriptRegistry, keyed by MoveId. Each MoveScript
 * fills in only the hooks its move needs: damage-stage hooks (OnHit, OnAfterHit, OnBasePower,
 * FixedDamage), gating hooks (OnTry, OnTryImmunity, OnTryMove, BeforeMoveCallback) and accuracy or
 * turn hooks (OnModifyMove, BeforeTurnCallback, OnMoveFail). The callbacks read and change the
 * battlers reached through the context (User, Target), the shared battle State (weather, screen
 * turn counters) and context fields such as OverrideAccuracy. Most hooks return new BattleEvent
 * lists; OnTryMove and OnModifyMove append to a list they are given instead. Nothing is registered
 * until each class's Register method is called.
 */
using System;
using System.Collections.Generic;
using TorvaNo.Data;

namespace TorvaNo.Battle;

/// <summary>
/// Self-destruct recoil moves, recovery/rest, recharge moves, and simple move scripts.
/// </summary>
public static class MoveScripts_Misc
{
    /// <summary>
    /// Registers one script per MoveId listed. The jump kick pair shares a single script instance.
    /// Self-Destruct and Explosion each get their own instance from the helper, as do Stomp and
    /// Body Slam.
    /// </summary>
    public static void Register()
    {
        // === RECOIL MOVES ===

        // Struggle: 25% max HP recoil to user
        MoveScriptRegistry.Register(MoveId.Struggle, new MoveScript
        {
            OnAfterHit = (ctx, totalDamage) =>
            {
                var events = new List<BattleEvent>();
                // Recoil is a quarter of max HP, floored by integer division and kept at least 1.
                // For example, MaxHp 150 gives 37, and MaxHp 3 gives 0, which is raised to 1. The
                // damage just dealt to the target plays no part in it.
                int recoilDamage = Math.Max(1, ctx.User.Instance.MaxHp / 4);
                ctx.User.TakeDamage(recoilDamage);
                // The event is built after TakeDamage, so NewHp shows the user's HP with the
                // recoil already taken off.
                events.Add(new RecoilEvent
                {
                    IsPlayer = ctx.User.IsPlayer,
                    DaldedorName = ctx.User.DisplayName,
                    NewHp = ctx.User.Instance.CurrentHp,
                    MaxHp = ctx.User.Instance.MaxHp
                });
                events.Add(new MessageEvent($"{ctx.User.DisplayName} is damaged by recoil!"));
                return events;
            }
        });

        // Self-Destruct: user faints before the hit
        var selfDestructScript = CreateSelfDestructScript();
        MoveScriptRegistry.Register(MoveId.SelfDestruct, selfDestructScript);

        // Explosion: same as Self-Destruct
        MoveScriptRegistry.Register(MoveId.Explosion, CreateSelfDestructScript());

        // Focus Punch: loses focus if hit during the turn
        MoveScriptRegistry.Register(MoveId.FocusPunch, new MoveScript
        {
            BeforeTurnCallback = ctx =>
            {
                // The flag is set at the start of the turn, before any move runs.
                // BeforeMoveCallback later decides whether the punch still goes ahead.
                ctx.User.FocusPunchQueued = true;
            },
            BeforeMoveCallback = ctx =>
            {
                // When focus was lost, both flags are cleared so neither carries into a later
                // turn, and returning false stops the move.
                if (ctx.User.LostFocus)
                {
                    ctx.User.LostFocus = false;
                    ctx.User.FocusPunchQueued = false;
                    return false; // Prevent move
                }
                return true;
            }
        });

        // High Jump Kick / Jump Kick: on miss, user takes 50% max HP damage
        var jumpKickMissScript = new MoveScript
        {
            OnMoveFail = ctx =>
            {
                var events = new List<BattleEvent>();
                // Crash damage is half of max HP, at least 1. For example, MaxHp 101 gives 50. It
                // runs only through OnMoveFail and does not depend on the target.
                int recoil = Math.Max(1, ctx.User.Instance.MaxHp / 2);
                ctx.User.TakeDamage(recoil);
                // This is a DamageEvent rather than a RecoilEvent, so it carries no battler name,
                // only the side and the HP after the crash.
                events.Add(new DamageEvent
                {
                    IsPlayer = ctx.User.IsPlayer,
                    NewHp = ctx.User.Instance.CurrentHp,
                    MaxHp = ctx.User.Instance.MaxHp
                });
                events.Add(new MessageEvent($"{ctx.User.DisplayName} kept going and crashed!"));
                return events;
            }
        };
        // Both moves point at the same object, so any edit to jumpKickMissScript changes High Jump
        // Kick and Jump Kick together.
        MoveScriptRegistry.Register(MoveId.HighJumpKick, jumpKickMissScript);
        MoveScriptRegistry.Register(MoveId.JumpKick, jumpKickMissScript);

        // === STEAL/REFLECT MOVES ===

        // Snatch: marks the user as waiting to snatch
        MoveScriptRegistry.Register(MoveId.Snatch, new MoveScript
        {
            OnHit = ctx =>
            {
                var events = new List<BattleEvent>();
                // Only the flag and a message are produced here. Nothing in this script clears
                // SnatchActive.
                ctx.User.SnatchActive = true;
                events.Add(new MessageEvent($"{ctx.User.DisplayName} waits for a target to make a move!"));
                return events;
            }
        });

        // Magic Coat: reflect status/stat moves
        MoveScriptRegistry.Register(MoveId.MagicCoat, new MoveScript
        {
            OnHit = ctx =>
            {
                var events = new List<BattleEvent>();
                // As with Snatch, the move's effect is just this flag on the user plus a message.
                ctx.User.MagicCoatActive = true;
                events.Add(new MessageEvent($"{ctx.User.DisplayName} shrouded itself with Magic Coat!"));
                return events;
            }
        });

        // === IMPRISON ===
        MoveScriptRegistry.Register(MoveId.Imprison, new MoveScript
        {
            OnHit = ctx =>
            {
                var events = new List<BattleEvent>();
                // Mark that ctx.User has imprison
                ctx.User.HasImprison = true;
                events.Add(new MessageEvent($"{ctx.User.DisplayName} sealed the opponent's move(s)!"));
                return events;
            }
        });

        // === SPITE: Reduce PP of ctx.Target's last move ===
        MoveScriptRegistry.Register(MoveId.Spite, new MoveScript
        {
            OnHit = ctx =>
            {
                var events = new List<BattleEvent>();
                // The last move is stored as a name string, and it fails early when null or empty.
                string lastMove = ctx.Target.LastMoveUsed;
                if (string.IsNullOrEmpty(lastMove))
                {
                    events.Add(new MessageEvent("But it failed!"));
                    return events;
                }

                // Find the move slot in the ctx.Target's moveset
                MoveSlot slot = null;
                if (ctx.Target.Instance.Moves != null)
                {
                    // The match is an exact string comparison of MoveName against LastMoveUsed.
                    // Null slots are skipped, and the first matching slot wins.
                    foreach (var m in ctx.Target.Instance.Moves)
                    {
                        if (m != null && m.MoveName == lastMove)
                        {
                            slot = m;
                            break;
                        }
                    }
                }

                // The move fails if the name matches no slot, or if that slot already has no PP
                // left.
                if (slot == null || slot.CurrentPp <= 0)
                {
                    events.Add(new MessageEvent("But it failed!"));
                    return events;
                }

                // PP drops by up to 4 but never below 0. For example, CurrentPp 3 gives reduceBy 3
                // and leaves 0, and the message reports that 3 rather than 4.
                int reduceBy = Math.Min(4, slot.CurrentPp);
                slot.CurrentPp -= reduceBy;
                events.Add(new MessageEvent($"It reduced the PP of {ctx.Target.DisplayName}'s {slot.MoveName} by {reduceBy}!"));
                return events;
            }
        });

        // === MEMENTO: Lower Atk/SpAtk by 2, user faints ===
        MoveScriptRegistry.Register(MoveId.Memento, new MoveScript
        {
            OnHit = ctx =>
            {
                var events = new List<BattleEvent>();
                // User faints
                int recoilDmg = ctx.User.Instance.CurrentHp;
                ctx.User.TakeDamage(recoilDmg);
                events.Add(new DamageEvent
                {
                    IsPlayer = ctx.User.IsPlayer,
                    NewHp = 0,
                    MaxHp = ctx.User.Instance.MaxHp
                });

                // The drops still apply after the user has fainted. Each event always reports -2,
                // even if ApplyStatChange returned a smaller change; a stat is left out only when
                // its delta is 0.
                int atkDelta = ctx.Target.ApplyStatChange("attack", -2);
                if (atkDelta != 0)
                    events.Add(new StatChangeEvent { IsPlayer = ctx.Target.IsPlayer, DaldedorName = ctx.Target.DisplayName, Stat = "attack", Stages = -2 });
                int spaDelta = ctx.Target.ApplyStatChange("spAtk", -2);
                if (spaDelta != 0)
                    events.Add(new StatChangeEvent { IsPlayer = ctx.Target.IsPlayer, DaldedorName = ctx.Target.DisplayName, Stat = "spAtk", Stages = -2 });
                return events;
            }
        });

        // === SCALD: Thaw frozen ctx.Target after hit ===
        MoveScriptRegistry.Register(MoveId.Scald, new MoveScript
        {
            OnAfterHit = (ctx, dmg) =>
            {
                var events = new List<BattleEvent>();
                // Thawing happens only if the target is frozen and still standing. The StatusEvent
                // carries Cured = true and Freeze as the status that was removed.
                if (ctx.Target.Instance.Status == StatusCondition.Freeze && !ctx.Target.IsFainted)
                {
                    ctx.Target.Instance.Status = StatusCondition.None;
                    events.Add(new StatusEvent { IsPlayer = ctx.Target.IsPlayer, Status = StatusCondition.Freeze, Cured = true, DaldedorName = ctx.Target.DisplayName });
                    events.Add(new MessageEvent($"{ctx.Target.DisplayName} was thawed out!"));
                }
                return events;
            }
        });

        // === CLEAR SMOG: Reset all ctx.Target stat stages ===
        MoveScriptRegistry.Register(MoveId.ClearSmog, new MoveScript
        {
            OnHit = ctx =>
            {
                var events = new List<BattleEvent>();
                // All seven stage counters on the target are set straight to 0, and the user's
                // stages are left alone. The message is sent even when every stage was already 0.
                ctx.Target.AtkStage = 0;
                ctx.Target.DefStage = 0;
                ctx.Target.SpAStage = 0;
                ctx.Target.SpDStage = 0;
                ctx.Target.SpeStage = 0;
                ctx.Target.AccuracyStage = 0;
                ctx.Target.EvasionStage = 0;
                events.Add(new MessageEvent($"{ctx.Target.DisplayName}'s stat changes were removed!"));
                return events;
            }
        });

        // === BRICK BREAK: Shatters Reflect/Light Screen ===
        MoveScriptRegistry.Register(MoveId.BrickBreak, new MoveScript
        {
            OnHit = ctx =>
            {
                var events = new List<BattleEvent>();
                // The target's side decides which pair of State counters is checked. A screen is
                // reset and announced only if its counter is above 0, so with no screens up the
                // list comes back empty.
                if (ctx.Target.IsPlayer)
                {
                    if (ctx.State.PlayerReflectTurns > 0)
                    {
                        ctx.State.PlayerReflectTurns = 0;
                        events.Add(new MessageEvent($"{ctx.Target.DisplayName}'s Reflect wore off!"));
                    }
                    if (ctx.State.PlayerLightScreenTurns > 0)
                    {
                        ctx.State.PlayerLightScreenTurns = 0;
                        events.Add(new MessageEvent($"{ctx.Target.DisplayName}'s Light Screen wore off!"));
                    }
                }
                else
                {
                    if (ctx.State.EnemyReflectTurns > 0)
                    {
                        ctx.State.EnemyReflectTurns = 0;
                        events.Add(new MessageEvent("The opposing side's Reflect wore off!"));
                    }
                    if (ctx.State.EnemyLightScreenTurns > 0)
                    {
                        ctx.State.EnemyLightScreenTurns = 0;
                        events.Add(new MessageEvent("The opposing side's Light Screen wore off!"));
                    }
                }
                return events;
            }
        });

        // === HEAL PULSE: Heal ctx.Target 50% ===
        MoveScriptRegistry.Register(MoveId.HealPulse, new MoveScript
        {
            OnHit = ctx =>
            {
                var events = new List<BattleEvent>();
                // The heal is half of the target's max HP, at least 1. For example, MaxHp 75 gives
                // 37. The event reads CurrentHp after Heal, so it shows whatever HP Heal actually
                // left.
                int healAmt = Math.Max(1, ctx.Target.Instance.MaxHp / 2);
                ctx.Target.Heal(healAmt);
                events.Add(new HealEvent
                {
                    IsPlayer = ctx.Target.IsPlayer,
                    NewHp = ctx.Target.Instance.CurrentHp,
                    MaxHp = ctx.Target.Instance.MaxHp
                });
                events.Add(new MessageEvent($"{ctx.Target.DisplayName} restored its HP!"));
                return events;
            }
        });

        // === GROWTH: Double ctx.User's stat boost in sun ===
        MoveScriptRegistry.Register(MoveId.Growth, new MoveScript
        {
            OnHit = ctx =>
            {
                var events = new List<BattleEvent>();
                // Normal: Atk +1, SpAtk +1. In Sun: doubled (+2 each)
                int boost = (ctx.State.CurrentWeather == Weather.Sun) ? 2 : 1;
                int atkDelta = ctx.User.ApplyStatChange("atk", boost);
                if (atkDelta != 0)
                    events.Add(new StatChangeEvent { IsPlayer = ctx.User.IsPlayer, DaldedorName = ctx.User.DisplayName, Stat = "attack", Stages = atkDelta });
                int spaDelta = ctx.User.ApplyStatChange("spAtk", boost);
                if (spaDelta != 0)
                    events.Add(new StatChangeEvent { IsPlayer = ctx.User.IsPlayer, DaldedorName = ctx.User.DisplayName, Stat = "spAtk", Stages = spaDelta });
                return events;
            }
        });

        // === THUNDER: Weather accuracy ===
        MoveScriptRegistry.Register(MoveId.Thunder, new MoveScript
        {
            OnModifyMove = (ctx, events) =>
            {
                // OverrideAccuracy is written only in rain or sun. In other weather it keeps
                // whatever value it already held.
                if (ctx.State.CurrentWeather == Weather.Rain)
                    ctx.OverrideAccuracy = 100; // Never misses in rain
                else if (ctx.State.CurrentWeather == Weather.Sun)
                    ctx.OverrideAccuracy = 50; // 50% in harsh sunlight
            }
        });

        // === BLIZZARD: perfect accuracy in hail ===
        MoveScriptRegistry.Register(MoveId.Blizzard, new MoveScript
        {
            OnModifyMove = (ctx, events) =>
            {
                // Only hail changes accuracy; in every other weather the field is left untouched.
                if (ctx.State.CurrentWeather == Weather.Hail)
                    ctx.OverrideAccuracy = 100;
            }
        });

        // === HURRICANE: weather accuracy (50% in sun, 100% in rain) ===
        MoveScriptRegistry.Register(MoveId.Hurricane, new MoveScript
        {
            OnModifyMove = (ctx, events) =>
            {
                // This is the same weather rule as Thunder: 100 in rain, 50 in sun, and unchanged
                // otherwise.
                if (ctx.State.CurrentWeather == Weather.Rain)
                    ctx.OverrideAccuracy = 100;
                else if (ctx.State.CurrentWeather == Weather.Sun)
                    ctx.OverrideAccuracy = 50;
            }
        });

        // === TRI ATTACK: 20% chance to BURN/PARALYSE/FREEZE ===
        MoveScriptRegistry.Register(MoveId.TriAttack, new MoveScript
        {
            OnAfterHit = (ctx, totalDamage) =>
            {
                var events = new List<BattleEvent>();
                // There is no roll when no damage landed, the target fainted or it is behind a
                // substitute, so the RNG is not advanced in those cases.
                if (totalDamage <= 0 || ctx.Target.IsFainted) return events;
                if (ctx.Target.HasSubstitute) return events;

                // 20% chance
                if (ctx.Rng.Next(100) >= 20) return events;

                // Random status from available options
                StatusCondition[] statuses = {
                    StatusCondition.Burn,
                    StatusCondition.Paralysis,
                    StatusCondition.Freeze
                };
                // Each of the three statuses has an equal chance. The pick is made, using up an
                // RNG draw, before the existing status is checked.
                var status = statuses[ctx.Rng.Next(statuses.Length)];

                // A target that already has any status keeps it, and no event is added.
                if (ctx.Target.Instance.Status == StatusCondition.None)
                {
                    ctx.Target.Instance.Status = status;
                    // A new burn resets ToxicCounter to 0; paralysis and freeze leave it as it
                    // was.
                    if (status == StatusCondition.Burn)
                        ctx.Target.ToxicCounter = 0;
                    events.Add(new StatusEvent { IsPlayer = ctx.Target.IsPlayer, Status = status, DaldedorName = ctx.Target.DisplayName });
                }

                return events;
            }
        });

        // === SYNCHRONOISE: Only hits a ctx.Target sharing a type with ctx.User ===
        MoveScriptRegistry.Register(MoveId.Synchronoise, new MoveScript
        {
            OnTryImmunity = ctx =>
            {
                // Returning true means the target is immune and the move fails. If either battler
                // has a null type list, that also counts as immune.
                if (ctx.User.Instance.Types == null || ctx.Target.Instance.Types == null) return true;
                // Synchronoise works if ctx.User shares at least one type with ctx.Target
                foreach (var uType in ctx.User.Instance.Types)
                {
                    foreach (var tType in ctx.Target.Instance.Types)
                    {
                        if (uType == tType)
                            return false; // Shared type: not immune
                    }
                }
                return true; // No shared types = immune, move fails
            }
        });

        // === TOXIC: POISON types cannot miss ===
        MoveScriptRegistry.Register(MoveId.Toxic, new MoveScript
        {
            OnModifyMove = (ctx, events) =>
            {
                // Any one Poison type on the user is enough to set accuracy to 100. The break
                // stops the scan after the first one is found.
                if (ctx.User.Instance.Types != null)
                {
                    foreach (var type in ctx.User.Instance.Types)
                    {
                        if (type == DaldedorType.Poison)
                        {
                            ctx.OverrideAccuracy = 100;
                            break;
                        }
                    }
                }
            }
        });

        // === LAST RESORT ===
        MoveScriptRegistry.Register(MoveId.LastResort, new MoveScript
        {
            OnTry = ctx =>
            {
                // Last Resort can only be used after using all other moves
                if (ctx.User.Instance.Moves == null) return false;

                // Only real moves other than Last Resort are counted. Null slots and MoveId.None
                // are ignored.
                int nonLastResortMoves = 0;
                int usedMoves = 0;
                foreach (var m in ctx.User.Instance.Moves)
                {
                    if (m != null && m.MoveEnum != MoveId.None && m.MoveEnum != MoveId.LastResort)
                    {
                        nonLastResortMoves++;
                        if (ctx.User.UsedMoveIds.Contains(m.MoveEnum))
                            usedMoves++;
                    }
                }

                // The move passes only if at least one other move exists and every one of them is
                // in UsedMoveIds. For example, moves Tackle, Growl and Last Resort with only
                // Tackle used give 2 and 1, so it fails. A moveset holding only Last Resort gives
                // 0 and fails too.
                return (nonLastResortMoves > 0 && usedMoves == nonLastResortMoves);
            }
        });

        // === CAPTIVATE: blocked by gender difference check ===
        MoveScriptRegistry.Register(MoveId.Captivate, new MoveScript
        {
            OnTryImmunity = ctx =>
            {
                // Gender 0=Male, 1=Female, 2=Genderless
                int userGender = ctx.User.Instance.Gender;
                // Here true means immune. Only the value 2 gets special handling; any other two
                // values are simply compared for equality.
                int targetGender = ctx.Target.Instance.Gender;

                // Must have opposite genders (and both gendered)
                if (userGender == 2 || targetGender == 2)
                    return true; // Genderless can't be captivated

                // The move lands only when both genders are not 2 and they differ.
                return userGender == targetGender; // Same gender fails
            }
        });

        // === AUTOTOMIZE: Weight reduction ===
        MoveScriptRegistry.Register(MoveId.Autotomize, new MoveScript
        {
            OnHit = ctx =>
            {
                var events = new List<BattleEvent>();
                // Each use takes another 100 off WeightModifier, so the reduction stacks. No lower
                // bound is applied here.
                ctx.User.WeightModifier -= 100;
                events.Add(new MessageEvent($"{ctx.User.DisplayName} became nimble!"));
                return events;
            }
        });

        // === MINIMIZE: Track minimized state ===
        MoveScriptRegistry.Register(MoveId.Minimize, new MoveScript
        {
            OnHit = ctx =>
            {
                var events = new List<BattleEvent>();
                // The move sets the flag silently, producing no event or message. Stomp and Body
                // Slam read this flag on their target.
                ctx.User.MinimizeActive = true;
                return events;
            }
        });

        // === DOUBLE POWER AND SURE HIT AGAINST A MINIMIZED TARGET ===
        MoveScriptRegistry.Register(MoveId.Stomp, new MoveScript
        {
            OnBasePower = (power, ctx) =>
            {
                // Power doubles against a minimized target, for example 65 becomes 130.0.
                // Otherwise the power passes through unchanged.
                return ctx.Target.MinimizeActive ? power * 2.0f : power;
            },
            OnModifyMove = (ctx, events) =>
            {
                // Against a minimized target, accuracy is forced to 100; otherwise
                // OverrideAccuracy is left as it was.
                if (ctx.Target.MinimizeActive)
                    ctx.OverrideAccuracy = 100;
            }
        });

        // Body Slam has the same two hooks as Stomp, but in a separate script instance.
        MoveScriptRegistry.Register(MoveId.BodySlam, new MoveScript
        {
            OnBasePower = (power, ctx) =>
            {
                return ctx.Target.MinimizeActive ? power * 2.0f : power;
            },
            OnModifyMove = (ctx, events) =>
            {
                if (ctx.Target.MinimizeActive)
                    ctx.OverrideAccuracy = 100;
            }
        });
    }

    // ========================================================================
    // HELPERS
    // ========================================================================

    private static MoveScript CreateSelfDestructScript()
    {
        // The script runs in OnTryMove, before the hit, so the user faints first. The damage event
        // goes into the caller's list, and returning true lets the attack go ahead anyway. The
        // event hard-codes NewHp = 0.
        return new MoveScript
        {
            OnTryMove = (ctx, events) =>
            {
                // ctx.User faints
                int recoilDmg = ctx.User.Instance.CurrentHp;
                ctx.User.TakeDamage(recoilDmg);
                events.Add(new DamageEvent
                {
                    IsPlayer = ctx.User.IsPlayer,
                    NewHp = 0,
                    MaxHp = ctx.User.Instance.MaxHp
                });

                return true; // Proceed with move
            }
        };
    }
}

/// <summary>
/// Registers the one-hit moves, giving each its own script from CreateOhkoScript.
/// </summary>
public static class MoveScripts_OHKO
{
    public static void Register()
    {
        // OHKO moves — one-hit KO if user level >= ctx.Target level
        MoveScriptRegistry.Register(MoveId.HornDrill, CreateOhkoScript());
        MoveScriptRegistry.Register(MoveId.Guillotine, CreateOhkoScript());
        MoveScriptRegistry.Register(MoveId.SheerCold, CreateOhkoScript());
        MoveScriptRegistry.Register(MoveId.Fissure, CreateOhkoScript());
    }

    /// <summary>
    /// OnTry lets the move go ahead only when the target's level is no higher than the user's. For
    /// example, user 50 against target 51 gives false. FixedDamage then returns the target's
    /// current HP, so the hit deals exactly what is left.
    /// </summary>
    private static MoveScript CreateOhkoScript()
    {
        return new MoveScript
        {
            OnTry = ctx =>
            {
                // Check if ctx.User is at least ctx.Target's level
                return ctx.Target.Instance.Level <= ctx.User.Instance.Level ? (bool?)true : (bool?)false;
            },
            FixedDamage = ctx =>
            {
                // Deal exactly ctx.Target.CurrentHp damage (OHKO)
                return ctx.Target.Instance.CurrentHp;
            }
        };
    }
}
