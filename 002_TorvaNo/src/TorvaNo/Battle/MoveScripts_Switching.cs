/*
 * Registers scripts for moves that move a battler out of play. U-Turn and Volt Switch ask for a
 * pivot switch of the user's own side after hitting. Baton Pass saves the user's stages and
 * volatile effects into State.PendingBatonPass and emits them in an event. Roar, Whirlwind, Dragon
 * Tail and Circle Throw pick a random conscious party member on the target's side and emit a
 * ForceSwitchEvent. The two force-switch factories share one flow: check the target's OnDragOut
 * ability, then Ingrain, then build the candidates. They differ in the hook they use and in how an
 * empty bench is reported.
 */
using TorvaNo.Data;

namespace TorvaNo.Battle;

public static class MoveScripts_Switching
{
    public static void Register()
    {
        // ── U-Turn ────────────────────────────────────────────────
        MoveScriptRegistry.Register(MoveId.UTurn, new MoveScript
        {
            OnAfterHit = (ctx, totalDamage) =>
            {
                var events = new List<BattleEvent>();
                // A user that fainted during the hit, or earlier, produces no pivot.
                if (ctx.User.IsFainted) return events;

                // Only pivot if user has conscious bench members
                var party = ctx.User.IsPlayer ? ctx.State.PlayerParty : ctx.State.EnemyParty;
                // The bench scan looks for any party member with HP left that is not the user's
                // own Instance, and stops at the first one found.
                bool hasBench = false;
                for (int i = 0; i < party.Count; i++)
                {
                    var p = party[i];
                    if (p.CurrentHp > 0 && p != ctx.User.Instance)
                    {
                        hasBench = true;
                        break;
                    }
                }
                if (hasBench)
                {
                    // The pivot event carries only the side, with no party index; this script does
                    // not choose who comes in.
                    events.Add(new PivotSwitchEvent
                    {
                        IsPlayer = ctx.User.IsPlayer,
                    });
                }
                return events;
            }
        });

        // ── Volt Switch ──────────────────────────────────────────
        MoveScriptRegistry.Register(MoveId.VoltSwitch, new MoveScript
        {
            OnAfterHit = (ctx, totalDamage) =>
            {
                // Same logic as U-Turn: no pivot if the user fainted or if no other party member
                // has HP left.
                var events = new List<BattleEvent>();
                if (ctx.User.IsFainted) return events;

                var party = ctx.User.IsPlayer ? ctx.State.PlayerParty : ctx.State.EnemyParty;
                bool hasBench = false;
                for (int i = 0; i < party.Count; i++)
                {
                    var p = party[i];
                    if (p.CurrentHp > 0 && p != ctx.User.Instance)
                    {
                        hasBench = true;
                        break;
                    }
                }
                if (hasBench)
                {
                    events.Add(new PivotSwitchEvent
                    {
                        IsPlayer = ctx.User.IsPlayer,
                    });
                }
                return events;
            }
        });

        // ── Baton Pass ───────────────────────────────────────────
        MoveScriptRegistry.Register(MoveId.BatonPass, new MoveScript
        {
            OnHit = ctx =>
            {
                // PendingBatonPass is overwritten with a snapshot of the user's stages, confusion,
                // seeding, substitute and other effects as they stand when the move hits.
                var events = new List<BattleEvent>();
                var user = ctx.User;

                // Save stages for baton pass
                ctx.State.PendingBatonPass = new BatonPassData
                {
                    AtkStage = user.AtkStage,
                    DefStage = user.DefStage,
                    SpAStage = user.SpAStage,
                    SpDStage = user.SpDStage,
                    SpeStage = user.SpeStage,
                    AccuracyStage = user.AccuracyStage,
                    EvasionStage = user.EvasionStage,
                    IsConfused = user.IsConfused,
                    ConfusionTurns = user.ConfusionTurns,
                    IsSeeded = user.IsSeeded,
                    HasSubstitute = user.HasSubstitute,
                    SubstituteHp = user.SubstituteHp,
                    FocusEnergyActive = user.FocusEnergyActive,
                    HasAquaRing = user.HasAquaRing,
                    HasIngrain = user.HasIngrain,
                    IsCursed = user.IsCursed,
                    EmbargoTurns = user.EmbargoTurns,
                    PerishSongTurns = user.PerishSongTurns,
                };

                // The event copies only part of the snapshot, the stages, confusion, seeding and
                // substitute fields. Focus Energy, Aqua Ring, Ingrain, Curse, Embargo and Perish
                // Song go only into PendingBatonPass.
                events.Add(new BatonPassEvent
                {
                    IsPlayer = user.IsPlayer,
                    AtkStage = user.AtkStage,
                    DefStage = user.DefStage,
                    SpAStage = user.SpAStage,
                    SpDStage = user.SpDStage,
                    SpeStage = user.SpeStage,
                    AccuracyStage = user.AccuracyStage,
                    EvasionStage = user.EvasionStage,
                    IsConfused = user.IsConfused,
                    ConfusionTurns = user.ConfusionTurns,
                    IsSeeded = user.IsSeeded,
                    HasSubstitute = user.HasSubstitute,
                    SubstituteHp = user.SubstituteHp,
                });
                return events;
            }
        });

        // ── Force Switch (Roar / Whirlwind) ───────────────────────
        MoveScriptRegistry.Register(MoveId.Roar, CreateForceSwitch());
        // Each factory call builds a separate MoveScript instance, so each move id gets its own
        // object.
        MoveScriptRegistry.Register(MoveId.Whirlwind, CreateForceSwitch());
        // The damaging variants run after the hit instead of on hit, through OnAfterHit.
        MoveScriptRegistry.Register(MoveId.DragonTail, CreateDamagingForceSwitch());
        MoveScriptRegistry.Register(MoveId.CircleThrow, CreateDamagingForceSwitch());
    }

    /// <summary>
    /// Status-move force switch. Its checks run in a fixed order, and the first one that blocks the
    /// switch ends the method with its own message.
    /// </summary>
    private static MoveScript CreateForceSwitch()
    {
        return new MoveScript
        {
            OnHit = ctx =>
            {
                var events = new List<BattleEvent>();
                var target = ctx.Target;

                // Ability check
                var ability = AbilityScriptRegistry.Get(target.Ability);
                // The ability can veto the drag-out only when the ability has an OnDragOut hook
                // and is not suppressed; OnDragOut returning true blocks the switch.
                if (ability != null && ability.OnDragOut != null && !target.AbilitySuppressed)
                {
                    var abilityCtx = new AbilityContext { Daldedor = target, Opponent = ctx.User };
                    if (ability.OnDragOut(abilityCtx))
                    {
                        events.Add(new AbilityActivateEvent { IsPlayer = target.IsPlayer, DaldedorName = target.DisplayName, AbilityName = target.Instance.AbilityName });
                        events.Add(new MessageEvent($"{target.DisplayName} anchors itself with {target.Instance.AbilityName}!"));
                        return events;
                    }
                }

                // Ingrain check
                if (target.HasIngrain)
                {
                    // Ingrain blocks the switch as well, but only after the ability check has let
                    // it through.
                    events.Add(new MessageEvent($"{target.DisplayName} anchored itself with its roots!"));
                    return events;
                }

                // The target's own side is chosen, because that side is the one being forced to
                // swap.
                var party = target.IsPlayer ? ctx.State.PlayerParty : ctx.State.EnemyParty;

                var candidates = new List<int>();
                for (int i = 0; i < party.Count; i++)
                {
                    // Candidates are stored as indices into the party list, not as battlers, and
                    // exclude fainted members and the target's current Instance.
                    if (party[i].CurrentHp > 0 && party[i] != target.Instance)
                        candidates.Add(i);
                }

                if (candidates.Count == 0)
                {
                    // With no valid replacement, the status version reports failure.
                    events.Add(new MessageEvent("But it failed!"));
                    return events;
                }

                // Example: if only indices 2 and 4 qualify, candidates is [2, 4], and Rng.Next(2)
                // picks position 0 or 1, assuming an exclusive bound, so PartyIndex is 2 or 4.
                int chosen = candidates[ctx.Rng.Next(candidates.Count)];
                events.Add(new ForceSwitchEvent
                {
                    IsPlayer = target.IsPlayer,
                    PartyIndex = chosen,
                });
                return events;
            }
        };
    }

    /// <summary>
    /// Damaging version of the same flow. It adds a fainted-target check and reports an empty bench
    /// without any message.
    /// </summary>
    private static MoveScript CreateDamagingForceSwitch()
    {
        return new MoveScript
        {
            OnAfterHit = (ctx, totalDamage) =>
            {
                var events = new List<BattleEvent>();
                var target = ctx.Target;

                // A target knocked out by the hit is not dragged out.
                if (target.IsFainted) return events;

                // Ability check
                var ability = AbilityScriptRegistry.Get(target.Ability);
                if (ability != null && ability.OnDragOut != null && !target.AbilitySuppressed)
                {
                    var abilityCtx = new AbilityContext { Daldedor = target, Opponent = ctx.User };
                    if (ability.OnDragOut(abilityCtx))
                    {
                        events.Add(new AbilityActivateEvent { IsPlayer = target.IsPlayer, DaldedorName = target.DisplayName, AbilityName = target.Instance.AbilityName });
                        events.Add(new MessageEvent($"{target.DisplayName} anchors itself with {target.Instance.AbilityName}!"));
                        return events;
                    }
                }

                // Ingrain check
                if (target.HasIngrain)
                {
                    events.Add(new MessageEvent($"{target.DisplayName} anchored itself with its roots!"));
                    return events;
                }

                var party = target.IsPlayer ? ctx.State.PlayerParty : ctx.State.EnemyParty;

                var candidates = new List<int>();
                for (int i = 0; i < party.Count; i++)
                {
                    if (party[i].CurrentHp > 0 && party[i] != target.Instance)
                        candidates.Add(i);
                }

                // Unlike the status version, no "But it failed!" message is added, because the
                // damage has already happened.
                if (candidates.Count == 0) return events;

                int chosen = candidates[ctx.Rng.Next(candidates.Count)];
                events.Add(new ForceSwitchEvent
                {
                    IsPlayer = target.IsPlayer,
                    PartyIndex = chosen,
                });
                return events;
            }
        };
    }
}
