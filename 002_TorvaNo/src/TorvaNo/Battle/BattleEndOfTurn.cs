/*
 * Runs the residual phase at the end of a battle turn and returns the BattleEvent list it
 * produces, in the order the effects resolve. Process is the single entry point. It ticks weather,
 * resolves the per-slot Wish and Future Sight counters on each BattleSide, then walks one
 * speed-ordered snapshot of active Daldedor through several phases: ability residuals, item
 * residuals, the chain of volatile effects in ProcessSickPhaseAll, side and field timers, and a
 * second ability and item pass. HP and all timers live on the shared BattleState and on the
 * Daldedor objects, which are changed in place, so the order of phases decides who is damaged or
 * healed first. Each step re-checks IsFainted because an earlier step in the same call can knock a
 * Daldedor out.
 */
using System;
using System.Collections.Generic;
using TorvaNo.Data;

namespace TorvaNo.Battle;

/// <summary>
/// Handles end-of-turn processing: status damage, weather, abilities, screen decrement, etc.
/// </summary>
public class BattleEndOfTurn
{
    /// <summary>
    /// Shared battle state. This class reads and decrements its weather, terrain, room and side
    /// timers directly, so the rest of the battle sees the changes at once.
    /// </summary>
    private readonly BattleState _state;
    /// <summary>
    /// Consulted for residual ability effects, for weather suppression, and for whether a
    /// Yawn-induced sleep may be applied.
    /// </summary>
    private readonly AbilityProcessor _abilityProcessor;
    /// <summary>
    /// Runs residual held-item effects in both residual passes.
    /// </summary>
    private readonly ItemProcessor _itemProcessor;

    /// <summary>
    /// Keeps references to its collaborators. Process relies on all three being set, since nothing
    /// here checks them for null.
    /// </summary>
    public BattleEndOfTurn(BattleState state, AbilityProcessor abilityProcessor, ItemProcessor itemProcessor)
    {
        _state = state;
        _abilityProcessor = abilityProcessor;
        _itemProcessor = itemProcessor;
    }

    /// <summary>
    /// Process all end-of-turn effects.
    /// </summary>
    public List<BattleEvent> Process()
    {
        // Weather runs before the speed snapshot is taken, and every later loop reuses that one
        // snapshot. A Daldedor that faints mid-phase therefore stays in the list and is skipped
        // only by the IsFainted checks.
        var events = new List<BattleEvent>();

        // ── Weather ──
        ProcessWeather(events);

        // ── Build speed order for residual checks ──
        var speedOrder = _state.GetAllActiveBySpeed(false);

        // ── Wish healing ──
        foreach (var side in _state.Sides)
        {
            // Wish and Future Sight are tracked per slot rather than per Daldedor, so every slot
            // index of every side is visited, including empty ones; the helpers handle a null
            // occupant.
            for (int i = 0; i < side.ActiveSlots.Length; i++)
                ProcessWish(side, i, events);
        }

        // ── Future Sight ──
        foreach (var side in _state.Sides)
        {
            // Future Sight resolves after Wish, so a slot whose wish lands this turn is healed
            // before the delayed hit arrives.
            for (int i = 0; i < side.ActiveSlots.Length; i++)
                ProcessFutureSight(side, i, events);
        }

        // ── Ability residuals ──
        foreach (var pkmn in speedOrder)
        {
            if (pkmn.IsFainted) continue;
            // The false argument marks the first residual pass; the second pass below passes true,
            // letting each processor tell the two points in the turn apart.
            _abilityProcessor.OnResidual(pkmn, events, false);
        }

        // ── Item residuals ──
        foreach (var pkmn in speedOrder)
        {
            // All item residuals run after all ability residuals, not interleaved per Daldedor.
            if (pkmn.IsFainted) continue;
            _itemProcessor.OnResidual(pkmn, events, false);
        }

        // ── Status damage per Daldedor ──
        ProcessSickPhaseAll(speedOrder, events);

        // ── Side conditions ──
        foreach (var side in _state.Sides)
        {
            // Each side reports its own expiring conditions as events, appended in side order.
            events.AddRange(side.TickSideConditions());
        }

        // ── Field conditions ──
        ProcessFieldConditions(events);

        // ── Ability and item residuals (second pass) ──
        foreach (var pkmn in speedOrder)
        {
            // Second pass, after side and field timers have ticked. The IsFainted checks here also
            // skip anyone knocked out since the first pass.
            if (pkmn.IsFainted) continue;
            _abilityProcessor.OnResidual(pkmn, events, true);
        }

        foreach (var pkmn in speedOrder)
        {
            if (pkmn.IsFainted) continue;
            _itemProcessor.OnResidual(pkmn, events, true);
        }

        return events;
    }

    /// <summary>
    /// Process Aqua Ring, Ingrain, Leech Seed, curse, nightmare, binding, taunt, etc.
    /// </summary>
    private void ProcessSickPhaseAll(List<BattleDaldedor> speedOrder, List<BattleEvent> events)
    {
        // ── Aqua Ring healing ──
        foreach (var pkmn in speedOrder)
        {
            // Each effect gets its own full pass over the speed order, so all Aqua Ring heals
            // happen before any Ingrain heal, and so on; reordering these blocks changes who
            // faints first. The heal is a sixteenth of max HP with a floor of 1, and Big Root
            // raises it by 30% with truncation: MaxHp 200 gives 12, then 12 * 13 / 10 = 15.
            if (pkmn.IsFainted) continue;
            if (!pkmn.HasVolatile("aquaring")) continue;

            // A Daldedor at full HP is skipped entirely, so no message or HealEvent is emitted for
            // it.
            if (pkmn.CurrentHp < pkmn.MaxHp)
            {
                int healAmount = Math.Max(1, pkmn.MaxHp / 16);
                if (pkmn.HeldItem == ItemId.BigRoot) healAmount = healAmount * 13 / 10;
                // The value returned by Heal, not the requested amount, is what the HealEvent
                // reports.
                int healed = pkmn.Heal(healAmount);
                events.Add(new MessageEvent
                {
                    IsPlayer = pkmn.SideIndex == 0,
                    SlotIndex = pkmn.SlotIndex,
                    Message = $"Aqua Ring restored {pkmn.DisplayName}'s HP!",
                });
                events.Add(new HealEvent
                {
                    IsPlayer = pkmn.SideIndex == 0,
                    SlotIndex = pkmn.SlotIndex,
                    Amount = healed,
                    NewHp = pkmn.CurrentHp,
                    MaxHp = pkmn.MaxHp,
                });
            }
        }

        // ── Ingrain healing ──
        foreach (var pkmn in speedOrder)
        {
            if (pkmn.IsFainted) continue;
            // Uses the same formula and Big Root bonus as Aqua Ring; a Daldedor holding both
            // volatiles heals twice.
            if (!pkmn.HasVolatile("ingrain")) continue;

            if (pkmn.CurrentHp < pkmn.MaxHp)
            {
                int healAmount = Math.Max(1, pkmn.MaxHp / 16);
                if (pkmn.HeldItem == ItemId.BigRoot) healAmount = healAmount * 13 / 10;
                int healed = pkmn.Heal(healAmount);
                events.Add(new MessageEvent
                {
                    IsPlayer = pkmn.SideIndex == 0,
                    SlotIndex = pkmn.SlotIndex,
                    Message = $"{pkmn.DisplayName} absorbed nutrients with its roots!",
                });
                events.Add(new HealEvent
                {
                    IsPlayer = pkmn.SideIndex == 0,
                    SlotIndex = pkmn.SlotIndex,
                    Amount = healed,
                    NewHp = pkmn.CurrentHp,
                    MaxHp = pkmn.MaxHp,
                });
            }
        }

        // ── Leech Seed ──
        foreach (var pkmn in speedOrder)
        {
            if (pkmn.IsFainted) continue;
            // The loop variable is the seeded Daldedor that loses HP, and LeechSeedTarget is the
            // one that gains it. Draining pauses while that receiver is fainted, but the seed link
            // itself is left in place.
            if (pkmn.LeechSeedTarget == null) continue;
            if (pkmn.LeechSeedTarget.IsFainted) continue;
            if (pkmn.Ability == AbilityId.MagicGuard) continue;

            // The drain is an eighth of max HP, floor 1. The receiver gains the HP actually
            // removed, not this request, so a nearly fainted Daldedor gives less.
            int drainAmount = Math.Max(1, pkmn.MaxHp / 8);
            int actualDrain = pkmn.ApplyDamage(drainAmount);
            events.Add(new MessageEvent
            {
                IsPlayer = pkmn.SideIndex == 0,
                SlotIndex = pkmn.SlotIndex,
                Message = $"{pkmn.DisplayName}'s health is sapped by Leech Seed!",
            });
            events.Add(new DamageEvent
            {
                IsPlayer = pkmn.SideIndex == 0,
                SlotIndex = pkmn.SlotIndex,
                Damage = actualDrain,
                NewHp = pkmn.CurrentHp,
                MaxHp = pkmn.MaxHp,
            });

            var seedTarget = pkmn.LeechSeedTarget;
            // Liquid Ooze on the seeded Daldedor turns the drain into equal damage dealt to the
            // receiver, with no heal.
            if (pkmn.Ability == AbilityId.LiquidOoze)
            {
                int oozeDamage = seedTarget.ApplyDamage(actualDrain);
                events.Add(new MessageEvent
                {
                    IsPlayer = seedTarget.SideIndex == 0,
                    SlotIndex = seedTarget.SlotIndex,
                    Message = $"{seedTarget.DisplayName} sucked up the liquid ooze!",
                });
                events.Add(new DamageEvent
                {
                    IsPlayer = seedTarget.SideIndex == 0,
                    SlotIndex = seedTarget.SlotIndex,
                    Damage = oozeDamage,
                    NewHp = seedTarget.CurrentHp,
                    MaxHp = seedTarget.MaxHp,
                });
            }
            else
            {
                int healAmount = actualDrain;
                // Big Root on the receiver scales the heal by 13/10, so a drain of 20 heals 26.
                if (seedTarget.HeldItem == ItemId.BigRoot) healAmount = healAmount * 13 / 10;
                int healed = seedTarget.Heal(healAmount);
                // No HealEvent is added when Heal restored nothing, such as for a receiver already
                // at full HP. This branch adds no message of its own.
                if (healed > 0)
                {
                    events.Add(new HealEvent
                    {
                        IsPlayer = seedTarget.SideIndex == 0,
                        SlotIndex = seedTarget.SlotIndex,
                        Amount = healed,
                        NewHp = seedTarget.CurrentHp,
                        MaxHp = seedTarget.MaxHp,
                    });
                }
            }
        }

        // ── Status damage ──
        foreach (var pkmn in speedOrder)
        {
            if (pkmn.IsFainted) continue;
            // Poison, toxic and burn damage are delegated so the per-status rules live in one
            // switch.
            ProcessStatusDamage(pkmn, events);
        }

        // ── Nightmare damage ──
        foreach (var pkmn in speedOrder)
        {
            if (pkmn.IsFainted) continue;
            if (!pkmn.HasVolatile("nightmare")) continue;
            // Nightmare only hurts while the Daldedor is actually asleep; having the volatile is
            // not enough, and this loop does not remove it.
            if (pkmn.Instance.Status != StatusCondition.Sleep) continue;
            if (pkmn.Ability == AbilityId.MagicGuard) continue;

            // A quarter of max HP, floor 1: MaxHp 90 takes 22.
            int nightmareDamage = Math.Max(1, pkmn.MaxHp / 4);
            int dmg = pkmn.ApplyDamage(nightmareDamage);
            events.Add(new MessageEvent
            {
                IsPlayer = pkmn.SideIndex == 0,
                SlotIndex = pkmn.SlotIndex,
                Message = $"{pkmn.DisplayName} is locked in a nightmare!",
            });
            events.Add(new DamageEvent
            {
                IsPlayer = pkmn.SideIndex == 0,
                SlotIndex = pkmn.SlotIndex,
                Damage = dmg,
                NewHp = pkmn.CurrentHp,
                MaxHp = pkmn.MaxHp,
            });
        }

        // ── Curse damage ──
        foreach (var pkmn in speedOrder)
        {
            if (pkmn.IsFainted) continue;
            if (!pkmn.HasVolatile("curse")) continue;
            if (pkmn.Ability == AbilityId.MagicGuard) continue;

            // Curse also costs a quarter of max HP each turn, floor 1, and nothing here clears it.
            int curseDamage = Math.Max(1, pkmn.MaxHp / 4);
            int dmg = pkmn.ApplyDamage(curseDamage);
            events.Add(new MessageEvent
            {
                IsPlayer = pkmn.SideIndex == 0,
                SlotIndex = pkmn.SlotIndex,
                Message = $"{pkmn.DisplayName} is afflicted by the curse!",
            });
            events.Add(new DamageEvent
            {
                IsPlayer = pkmn.SideIndex == 0,
                SlotIndex = pkmn.SlotIndex,
                Damage = dmg,
                NewHp = pkmn.CurrentHp,
                MaxHp = pkmn.MaxHp,
            });
        }

        // ── Binding ──
        foreach (var pkmn in speedOrder)
        {
            if (pkmn.IsFainted) continue;
            if (pkmn.BindTurns <= 0) continue;

            // The counter ticks even under Magic Guard, so the binding still expires on schedule;
            // only the damage is skipped.
            pkmn.BindTurns--;
            if (pkmn.Ability != AbilityId.MagicGuard)
            {
                // Binding Band raises the chip from an eighth to a sixth, so MaxHp 120 takes 20
                // instead of 15.
                int bindDamage = pkmn.BindHasBindingBand
                    ? Math.Max(1, pkmn.MaxHp / 6)
                    : Math.Max(1, pkmn.MaxHp / 8);
                int dmg = pkmn.ApplyDamage(bindDamage);
                events.Add(new MessageEvent
                {
                    IsPlayer = pkmn.SideIndex == 0,
                    SlotIndex = pkmn.SlotIndex,
                    Message = $"{pkmn.DisplayName} is hurt by {pkmn.BindMoveName ?? "the binding"}!",
                });
                events.Add(new DamageEvent
                {
                    IsPlayer = pkmn.SideIndex == 0,
                    SlotIndex = pkmn.SlotIndex,
                    Damage = dmg,
                    NewHp = pkmn.CurrentHp,
                    MaxHp = pkmn.MaxHp,
                });
            }
            // The freed message uses the stored move name and falls back to a generic phrase when
            // none was recorded.
            if (pkmn.BindTurns == 0)
            {
                events.Add(new MessageEvent
                {
                    IsPlayer = pkmn.SideIndex == 0,
                    SlotIndex = pkmn.SlotIndex,
                    Message = $"{pkmn.DisplayName} was freed from {pkmn.BindMoveName ?? "the binding"}!",
                });
            }
        }

        // ── Taunt ──
        foreach (var pkmn in speedOrder)
        {
            if (pkmn.IsFainted) continue;
            if (pkmn.TauntTurns <= 0) continue;
            // Taunt, Disable, Magnet Rise, Telekinesis, Heal Block and Embargo all follow one
            // rule: a positive counter drops by one each turn, and a message is added only on the
            // turn it reaches zero.
            pkmn.TauntTurns--;
            if (pkmn.TauntTurns == 0)
            {
                events.Add(new MessageEvent
                {
                    IsPlayer = pkmn.SideIndex == 0,
                    SlotIndex = pkmn.SlotIndex,
                    Message = $"{pkmn.DisplayName}'s taunt wore off!",
                });
            }
        }

        // ── Encore ──
        foreach (var pkmn in speedOrder)
        {
            if (pkmn.IsFainted) continue;
            if (pkmn.EncoreTurns <= 0) continue;
            // Encore ends when its counter runs out, or early when the encored move has no PP
            // left. The index is range-checked before indexing Moves, and a null move slot does
            // not end it.
            bool encoreEnded = false;
            pkmn.EncoreTurns--;
            if (pkmn.EncoreTurns == 0)
            {
                encoreEnded = true;
            }
            else if (pkmn.EncoreMoveIndex >= 0 && pkmn.EncoreMoveIndex < pkmn.Instance.Moves.Length)
            {
                var moveSlot = pkmn.Instance.Moves[pkmn.EncoreMoveIndex];
                if (moveSlot != null && moveSlot.CurrentPp <= 0)
                    encoreEnded = true;
            }
            if (encoreEnded)
            {
                // Both fields are reset together. On the early PP exit the counter was still
                // positive, so zeroing it here keeps it consistent with the cleared index.
                pkmn.EncoreTurns = 0;
                pkmn.EncoreMoveIndex = -1;
                events.Add(new MessageEvent
                {
                    IsPlayer = pkmn.SideIndex == 0,
                    SlotIndex = pkmn.SlotIndex,
                    Message = $"{pkmn.DisplayName}'s encore ended!",
                });
            }
        }

        // ── Disable ──
        foreach (var pkmn in speedOrder)
        {
            if (pkmn.IsFainted) continue;
            if (pkmn.DisableTurns <= 0) continue;
            pkmn.DisableTurns--;
            if (pkmn.DisableTurns == 0)
            {
                // The disabled move index is cleared only on expiry, so it stays valid for the
                // whole duration.
                pkmn.DisableMoveIndex = -1;
                events.Add(new MessageEvent
                {
                    IsPlayer = pkmn.SideIndex == 0,
                    SlotIndex = pkmn.SlotIndex,
                    Message = $"{pkmn.DisplayName}'s move is no longer disabled!",
                });
            }
        }

        // ── Magnet Rise ──
        foreach (var pkmn in speedOrder)
        {
            if (pkmn.IsFainted) continue;
            if (pkmn.MagnetRiseTurns <= 0) continue;
            pkmn.MagnetRiseTurns--;
            if (pkmn.MagnetRiseTurns == 0)
            {
                events.Add(new MessageEvent
                {
                    IsPlayer = pkmn.SideIndex == 0,
                    SlotIndex = pkmn.SlotIndex,
                    Message = $"{pkmn.DisplayName} is no longer levitating!",
                });
            }
        }

        // ── Telekinesis ──
        foreach (var pkmn in speedOrder)
        {
            if (pkmn.IsFainted) continue;
            if (pkmn.TelekineseTurns <= 0) continue;
            pkmn.TelekineseTurns--;
            if (pkmn.TelekineseTurns == 0)
            {
                events.Add(new MessageEvent
                {
                    IsPlayer = pkmn.SideIndex == 0,
                    SlotIndex = pkmn.SlotIndex,
                    Message = $"{pkmn.DisplayName} was freed from the telekinesis!",
                });
            }
        }

        // ── Heal Block ──
        foreach (var pkmn in speedOrder)
        {
            if (pkmn.IsFainted) continue;
            if (pkmn.HealBlockTurns <= 0) continue;
            pkmn.HealBlockTurns--;
            if (pkmn.HealBlockTurns == 0)
            {
                events.Add(new MessageEvent
                {
                    IsPlayer = pkmn.SideIndex == 0,
                    SlotIndex = pkmn.SlotIndex,
                    Message = $"{pkmn.DisplayName}'s Heal Block wore off!",
                });
            }
        }

        // ── Embargo ──
        foreach (var pkmn in speedOrder)
        {
            if (pkmn.IsFainted) continue;
            if (pkmn.EmbargoTurns <= 0) continue;
            pkmn.EmbargoTurns--;
            if (pkmn.EmbargoTurns == 0)
            {
                events.Add(new MessageEvent
                {
                    IsPlayer = pkmn.SideIndex == 0,
                    SlotIndex = pkmn.SlotIndex,
                    Message = $"{pkmn.DisplayName} can use items again!",
                });
            }
        }

        // ── Yawn ──
        foreach (var pkmn in speedOrder)
        {
            if (pkmn.IsFainted) continue;
            if (pkmn.YawnTurns <= 0) continue;
            pkmn.YawnTurns--;
            // Sleep falls only when the counter reaches zero and the Daldedor has no major status;
            // if it already has one, the yawn lapses with no message.
            if (pkmn.YawnTurns == 0 && pkmn.Instance.Status == StatusCondition.None)
            {
                // The ability check runs first and may add its own events. Only if it allows sleep
                // are Safeguard on this Daldedor's side and an active uproar checked, and any of
                // the three blocks the sleep.
                if (_abilityProcessor.OnSetStatus(pkmn, StatusCondition.Sleep, events, null) &&
                    _state.Sides[pkmn.SideIndex].SafeguardTurns <= 0 && !BattleUtils.IsUproarActive(_state))
                {
                    pkmn.Instance.Status = StatusCondition.Sleep;
                    // The sleep duration is drawn at random with bounds 2 and 4 and kept in
                    // volatile data rather than on the status itself.
                    pkmn.SetVolatileData("sleepTurns", BattleUtils.RandomInt(2, 4));
                    events.Add(new StatusEvent
                    {
                        IsPlayer = pkmn.SideIndex == 0,
                        SlotIndex = pkmn.SlotIndex,
                        Status = StatusCondition.Sleep,
                        DaldedorName = pkmn.DisplayName,
                    });
                    events.Add(new MessageEvent
                    {
                        IsPlayer = pkmn.SideIndex == 0,
                        SlotIndex = pkmn.SlotIndex,
                        Message = $"{pkmn.DisplayName} fell asleep!",
                    });
                }
            }
        }

        // ── Perish Song ──
        foreach (var pkmn in speedOrder)
        {
            if (pkmn.IsFainted) continue;
            // A negative PerishCount means no Perish Song is active on this Daldedor.
            if (pkmn.PerishCount < 0) continue;

            // The message shows the count before it is decremented. A Daldedor at 3 reads "fell to
            // 3" and is left at 2; at 0 it faints this turn and the count drops to -1, ending the
            // effect.
            events.Add(new MessageEvent
            {
                IsPlayer = pkmn.SideIndex == 0,
                SlotIndex = pkmn.SlotIndex,
                Message = $"{pkmn.DisplayName}'s perish count fell to {pkmn.PerishCount}!",
            });

            if (pkmn.PerishCount == 0)
            {
                // Damage equal to current HP knocks the Daldedor out, and this path does not check
                // Magic Guard.
                pkmn.ApplyDamage(pkmn.CurrentHp);
                events.Add(new FaintEvent
                {
                    IsPlayer = pkmn.SideIndex == 0,
                    SlotIndex = pkmn.SlotIndex,
                    DaldedorName = pkmn.DisplayName,
                });
            }

            pkmn.PerishCount--;
        }
    }

    /// <summary>
    /// Returns before touching the timer when there is no weather or an ability suppresses it, so
    /// suppressed weather neither counts down nor deals damage. Only a positive WeatherTurns is
    /// decremented; at zero or below the weather persists and keeps announcing itself every turn.
    /// </summary>
    private void ProcessWeather(List<BattleEvent> events)
    {
        if (_state.CurrentWeather == Weather.None) return;
        if (_abilityProcessor.IsWeatherSuppressed()) return;

        // Decrement weather timer
        if (_state.WeatherTurns > 0)
        {
            _state.WeatherTurns--;
            // On the expiry turn the weather is cleared and the method returns, so that final turn
            // deals no chip damage.
            if (_state.WeatherTurns == 0)
            {
                events.Add(new WeatherEvent { Weather = _state.CurrentWeather, Ended = true });
                string endMsg = _state.CurrentWeather switch
                {
                    Weather.Rain => "The rain stopped.",
                    Weather.Sun => "The sunlight faded.",
                    Weather.Sandstorm => "The sandstorm subsided.",
                    Weather.Hail => "The hail stopped.",
                    _ => "",
                };
                events.Add(new MessageEvent { Message = endMsg });
                _state.CurrentWeather = Weather.None;
                return;
            }
        }

        string msg = _state.CurrentWeather switch
        {
            Weather.Rain => "Rain continues to fall.",
            Weather.Sun => "The sunlight is strong.",
            Weather.Sandstorm => "The sandstorm is raging.",
            Weather.Hail => "The hail is crashing down.",
            _ => "",
        };

        // Rain and Sun still emit the continuing WeatherEvent and message, but the loop below
        // damages only under Sandstorm or Hail.
        events.Add(new WeatherEvent { Weather = _state.CurrentWeather, Damage = true });
        events.Add(new MessageEvent { Message = msg });

        // Weather damage for Sandstorm and Hail
        foreach (var pkmn in _state.GetAllActiveBySpeed(false))
        {
            // Takes its own speed order because it runs before Process builds the shared snapshot.
            if (pkmn.IsFainted) continue;
            // A Daldedor that is underground or underwater through Dig or Dive is out of the
            // weather's reach.
            if (pkmn.HasVolatile("dig")) continue;
            if (pkmn.HasVolatile("dive")) continue;

            bool takeDamage = false;
            if (_state.CurrentWeather == Weather.Sandstorm)
            {
                // Sandstorm spares Rock, Ground and Steel types. Any listed ability or Safety
                // Goggles then overrides a damaging type result.
                takeDamage = !pkmn.HasType(DaldedorType.Rock) &&
                             !pkmn.HasType(DaldedorType.Ground) &&
                             !pkmn.HasType(DaldedorType.Steel);
                if (pkmn.Ability == AbilityId.SandVeil || pkmn.Ability == AbilityId.SandRush ||
                    pkmn.Ability == AbilityId.SandForce || pkmn.Ability == AbilityId.Overcoat ||
                    pkmn.Ability == AbilityId.MagicGuard || pkmn.HeldItem == ItemId.SafetyGoggles)
                    takeDamage = false;
            }
            else if (_state.CurrentWeather == Weather.Hail)
            {
                // Hail spares Ice types, plus any listed ability or Safety Goggles.
                takeDamage = !pkmn.HasType(DaldedorType.Ice);
                if (pkmn.Ability == AbilityId.IceBody || pkmn.Ability == AbilityId.SnowCloak ||
                    pkmn.Ability == AbilityId.Overcoat || pkmn.Ability == AbilityId.MagicGuard ||
                    pkmn.HeldItem == ItemId.SafetyGoggles)
                    takeDamage = false;
            }

            if (takeDamage)
            {
                // Chip damage is a sixteenth of max HP, floor 1: MaxHp 50 takes 3, and MaxHp 10
                // still takes 1.
                int damage = Math.Max(1, pkmn.MaxHp / 16);
                int actualDamage = pkmn.ApplyDamage(damage);
                events.Add(new DamageEvent
                {
                    IsPlayer = pkmn.SideIndex == 0,
                    SlotIndex = pkmn.SlotIndex,
                    Damage = actualDamage,
                    NewHp = pkmn.CurrentHp,
                    MaxHp = pkmn.MaxHp,
                });
                // Here the DamageEvent precedes the message, the reverse of the other residual
                // effects in this class.
                events.Add(new MessageEvent
                {
                    IsPlayer = pkmn.SideIndex == 0,
                    Message = $"{pkmn.DisplayName} is buffeted by the {(_state.CurrentWeather == Weather.Sandstorm ? "sandstorm" : "hail")}!",
                });
            }
        }
    }

    /// <summary>
    /// Applies at most one major-status effect, chosen by Instance.Status. Poison Heal and Magic
    /// Guard skip both kinds of poison, and any status without a case does nothing.
    /// </summary>
    private void ProcessStatusDamage(BattleDaldedor pkmn, List<BattleEvent> events)
    {
        bool isPlayer = pkmn.SideIndex == 0;

        switch (pkmn.Instance.Status)
        {
            case StatusCondition.Poison:
                // Poison Heal: no poison damage
                if (pkmn.Ability == AbilityId.PoisonHeal) return;
                if (pkmn.Ability == AbilityId.MagicGuard) return;

                // Regular poison is a flat eighth of max HP, floor 1.
                int poisonDamage = Math.Max(1, pkmn.MaxHp / 8);
                int actualPoison = pkmn.ApplyDamage(poisonDamage);
                events.Add(new MessageEvent
                {
                    IsPlayer = isPlayer,
                    SlotIndex = pkmn.SlotIndex,
                    Message = $"{pkmn.DisplayName} is hurt by poison!",
                });
                events.Add(new DamageEvent
                {
                    IsPlayer = isPlayer,
                    SlotIndex = pkmn.SlotIndex,
                    Damage = actualPoison,
                    NewHp = pkmn.CurrentHp,
                    MaxHp = pkmn.MaxHp,
                });
                break;

            case StatusCondition.BadPoison:
                if (pkmn.Ability == AbilityId.PoisonHeal) return;
                if (pkmn.Ability == AbilityId.MagicGuard) return;

                // Toxic: increasing damage
                int toxicCounter = pkmn.GetVolatileData<int>("toxicCounter");
                // Toxic damage grows each turn: the stored counter is raised by one, capped at 15,
                // and saved back before the damage. With MaxHp 160 the hits go 10, 20, 30, and
                // stay at 150 once the cap is reached.
                toxicCounter = Math.Min(toxicCounter + 1, 15);
                pkmn.SetVolatileData("toxicCounter", toxicCounter);

                // Multiplying before dividing keeps precision: MaxHp 50 on counter 3 gives 150 /
                // 16 = 9, not 3 * 3 = 9 by luck only.
                int toxicDamage = Math.Max(1, pkmn.MaxHp * toxicCounter / 16);
                int actualToxic = pkmn.ApplyDamage(toxicDamage);
                events.Add(new MessageEvent
                {
                    IsPlayer = isPlayer,
                    SlotIndex = pkmn.SlotIndex,
                    Message = $"{pkmn.DisplayName} is hurt by poison!",
                });
                events.Add(new DamageEvent
                {
                    IsPlayer = isPlayer,
                    SlotIndex = pkmn.SlotIndex,
                    Damage = actualToxic,
                    NewHp = pkmn.CurrentHp,
                    MaxHp = pkmn.MaxHp,
                });
                break;

            case StatusCondition.Burn:
                if (pkmn.Ability == AbilityId.MagicGuard) return;
                int burnDamage = Math.Max(1, pkmn.MaxHp / 16);
                // Heatproof halves the burn damage after the floor and keeps at least 1, so MaxHp
                // 100 goes from 6 to 3.
                if (pkmn.Ability == AbilityId.Heatproof) burnDamage = Math.Max(1, burnDamage / 2);
                int actualBurn = pkmn.ApplyDamage(burnDamage);
                events.Add(new MessageEvent
                {
                    IsPlayer = isPlayer,
                    SlotIndex = pkmn.SlotIndex,
                    Message = $"{pkmn.DisplayName} is hurt by its burn!",
                });
                events.Add(new DamageEvent
                {
                    IsPlayer = isPlayer,
                    SlotIndex = pkmn.SlotIndex,
                    Damage = actualBurn,
                    NewHp = pkmn.CurrentHp,
                    MaxHp = pkmn.MaxHp,
                });
                break;

            // Sleep and Paralysis have no damage component here
            case StatusCondition.Freeze:
                break;
        }
    }

    /// <summary>
    /// A pending wish counts down per slot and resolves on the turn its counter reaches zero. The
    /// stored heal amount is cleared then even if the slot is empty or its occupant fainted, so the
    /// wish is used up either way. Whoever occupies the slot at that moment is the one healed.
    /// </summary>
    private void ProcessWish(BattleSide side, int slotIndex, List<BattleEvent> events)
    {
        if (side.WishTurns[slotIndex] <= 0) return;
        side.WishTurns[slotIndex]--;
        if (side.WishTurns[slotIndex] > 0) return;

        int healAmount = side.WishHealAmount[slotIndex];
        side.WishHealAmount[slotIndex] = 0;
        var pkmn = side.GetSlot(slotIndex);
        if (pkmn == null || pkmn.IsFainted) return;

        // No event is emitted if the occupant is at full HP or the stored amount is not positive.
        if (pkmn.CurrentHp < pkmn.MaxHp && healAmount > 0)
        {
            int healed = pkmn.Heal(healAmount);
            events.Add(new MessageEvent
            {
                IsPlayer = side.SideIndex == 0,
                SlotIndex = slotIndex,
                Message = $"The wish came true for {pkmn.DisplayName}!",
            });
            events.Add(new HealEvent
            {
                IsPlayer = side.SideIndex == 0,
                SlotIndex = slotIndex,
                Amount = healed,
                NewHp = pkmn.CurrentHp,
                MaxHp = pkmn.MaxHp,
            });
        }
    }

    /// <summary>
    /// Future Sight counts down per slot like Wish. On reaching zero, the stored damage and move
    /// name are cleared before the target is checked, so a hit on an empty or fainted slot is lost.
    /// The stored damage is applied unchanged to whatever Daldedor is in the slot now.
    /// </summary>
    private void ProcessFutureSight(BattleSide side, int slotIndex, List<BattleEvent> events)
    {
        if (side.FutureSightTurns[slotIndex] <= 0) return;
        side.FutureSightTurns[slotIndex]--;
        if (side.FutureSightTurns[slotIndex] > 0) return;

        var target = side.GetSlot(slotIndex);
        int damage = side.FutureSightDamage[slotIndex];
        // A null stored name falls back to "Future Sight" for the message.
        string moveName = side.FutureSightMoveName[slotIndex] ?? "Future Sight";
        side.FutureSightDamage[slotIndex] = 0;
        side.FutureSightMoveName[slotIndex] = null;

        if (target == null || target.IsFainted || damage <= 0) return;

        int actualDamage = target.ApplyDamage(damage);
        events.Add(new MessageEvent
        {
            IsPlayer = target.SideIndex == 0,
            SlotIndex = target.SlotIndex,
            Message = $"{target.DisplayName} took the {moveName} attack!",
        });
        events.Add(new DamageEvent
        {
            IsPlayer = target.SideIndex == 0,
            SlotIndex = target.SlotIndex,
            Damage = actualDamage,
            NewHp = target.CurrentHp,
            MaxHp = target.MaxHp,
        });
    }

    /// <summary>
    /// Each room and gravity counter ticks only while positive and announces its end on the turn it
    /// reaches zero; the counters themselves are left at zero. Terrain additionally needs a terrain
    /// set and is reset to None on expiry, so a terrain whose counter is not positive never ends
    /// here.
    /// </summary>
    private void ProcessFieldConditions(List<BattleEvent> events)
    {
        if (_state.TrickRoomTurns > 0)
        {
            _state.TrickRoomTurns--;
            if (_state.TrickRoomTurns == 0)
            {
                events.Add(new MessageEvent { Message = "The twisted dimensions returned to normal!" });
            }
        }

        if (_state.GravityTurns > 0)
        {
            _state.GravityTurns--;
            if (_state.GravityTurns == 0)
            {
                events.Add(new MessageEvent { Message = "Gravity returned to normal!" });
            }
        }

        if (_state.MagicRoomTurns > 0)
        {
            _state.MagicRoomTurns--;
            if (_state.MagicRoomTurns == 0)
                events.Add(new MessageEvent { Message = "Magic Room wore off!" });
        }

        if (_state.WonderRoomTurns > 0)
        {
            _state.WonderRoomTurns--;
            if (_state.WonderRoomTurns == 0)
                events.Add(new MessageEvent { Message = "Wonder Room wore off!" });
        }

        if (_state.CurrentTerrain != Terrain.None && _state.TerrainTurns > 0)
        {
            _state.TerrainTurns--;
            if (_state.TerrainTurns == 0)
            {
                events.Add(new MessageEvent { Message = "The terrain returned to normal!" });
                _state.CurrentTerrain = Terrain.None;
            }
        }
    }
}
