/*
 * Defines several MoveScript subclasses. Each overrides a few battle hooks on a shared
 * MoveContext, reads the attacker and defender from it and appends events to its event list. The
 * berry-based move looks up the attacker's held item in one static table three times: at the try
 * step to decide whether the move may go ahead, at the modify step to change the move's type, and
 * at the power step to pick the base power. It then clears the item after a move that did not
 * fail. The other classes emit messages, call another move through the processor, add a volatile,
 * or return fixed accuracy and crit values.
 */
using System;
using System.Collections.Generic;
using TorvaNo.Battle;
using TorvaNo.Data;

namespace MoveScripts2
{
    // Type and power based on the held berry
    public class BerryTypeBoost : MoveScript
    {
        /// <summary>
        /// Maps each accepted held item to the type and base power the move takes on, and any item
        /// absent from this table makes the move fail. The table is built once per type and shared
        /// by every instance. The collection initializer calls Add, so listing the same ItemId
        /// twice would throw when the class is first initialised. Several items share a type and
        /// differ only in power, for instance Fire at 60, 70 and 80.
        /// </summary>
        private static readonly Dictionary<ItemId, (DaldedorType type, int power)> FlingItems =
            new Dictionary<ItemId, (DaldedorType, int)>
            {
                {
                    ItemId.CheriBerry,
                    (DaldedorType.Fire, 60)
                },
                {
                    ItemId.ChestoBerry,
                    (DaldedorType.Water, 60)
                },
                {
                    ItemId.PechaBerry,
                    (DaldedorType.Electric, 60)
                },
                {
                    ItemId.RawstBerry,
                    (DaldedorType.Grass, 60)
                },
                {
                    ItemId.AspearBerry,
                    (DaldedorType.Ice, 60)
                },
                {
                    ItemId.LeppaBerry,
                    (DaldedorType.Fighting, 60)
                },
                {
                    ItemId.OranBerry,
                    (DaldedorType.Poison, 60)
                },
                {
                    ItemId.PersimBerry,
                    (DaldedorType.Ground, 60)
                },
                {
                    ItemId.LumBerry,
                    (DaldedorType.Flying, 60)
                },
                {
                    ItemId.SitrusBerry,
                    (DaldedorType.Psychic, 60)
                },
                {
                    ItemId.FigyBerry,
                    (DaldedorType.Bug, 60)
                },
                {
                    ItemId.WikiBerry,
                    (DaldedorType.Rock, 60)
                },
                {
                    ItemId.MagoBerry,
                    (DaldedorType.Ghost, 60)
                },
                {
                    ItemId.AguavBerry,
                    (DaldedorType.Dragon, 60)
                },
                {
                    ItemId.IapapaBerry,
                    (DaldedorType.Dark, 60)
                },
                {
                    ItemId.RazzBerry,
                    (DaldedorType.Steel, 60)
                },
                {
                    ItemId.BlukBerry,
                    (DaldedorType.Fire, 70)
                },
                {
                    ItemId.NanabBerry,
                    (DaldedorType.Water, 70)
                },
                {
                    ItemId.WepearBerry,
                    (DaldedorType.Electric, 70)
                },
                {
                    ItemId.PinapBerry,
                    (DaldedorType.Grass, 70)
                },
                {
                    ItemId.PomegBerry,
                    (DaldedorType.Ice, 70)
                },
                {
                    ItemId.KelpsyBerry,
                    (DaldedorType.Fighting, 70)
                },
                {
                    ItemId.QualotBerry,
                    (DaldedorType.Poison, 70)
                },
                {
                    ItemId.HondewBerry,
                    (DaldedorType.Ground, 70)
                },
                {
                    ItemId.GrepaBerry,
                    (DaldedorType.Flying, 70)
                },
                {
                    ItemId.TamatoBerry,
                    (DaldedorType.Psychic, 70)
                },
                {
                    ItemId.CornnBerry,
                    (DaldedorType.Bug, 70)
                },
                {
                    ItemId.MagostBerry,
                    (DaldedorType.Rock, 70)
                },
                {
                    ItemId.RabutaBerry,
                    (DaldedorType.Ghost, 70)
                },
                {
                    ItemId.NomelBerry,
                    (DaldedorType.Dragon, 70)
                },
                {
                    ItemId.SpelonBerry,
                    (DaldedorType.Dark, 70)
                },
                {
                    ItemId.PamtreBerry,
                    (DaldedorType.Steel, 70)
                },
                {
                    ItemId.WatmelBerry,
                    (DaldedorType.Fire, 80)
                },
                {
                    ItemId.DurinBerry,
                    (DaldedorType.Water, 80)
                },
                {
                    ItemId.BelueBerry,
                    (DaldedorType.Electric, 80)
                },
                {
                    // Entries from here on reuse types already listed above, so a type alone does
                    // not identify the item.
                    ItemId.OccaBerry,
                    (DaldedorType.Fire, 60)
                },
                {
                    ItemId.PasshoBerry,
                    (DaldedorType.Water, 60)
                },
                {
                    ItemId.WacanBerry,
                    (DaldedorType.Electric, 60)
                },
                {
                    ItemId.RindoBerry,
                    (DaldedorType.Grass, 60)
                },
                {
                    ItemId.YacheBerry,
                    (DaldedorType.Ice, 60)
                },
                {
                    ItemId.ChopleBerry,
                    (DaldedorType.Fighting, 60)
                },
                {
                    ItemId.KebiaBerry,
                    (DaldedorType.Poison, 60)
                },
                {
                    ItemId.ShucaBerry,
                    (DaldedorType.Ground, 60)
                },
                {
                    ItemId.CobaBerry,
                    (DaldedorType.Flying, 60)
                },
                {
                    ItemId.PayapaBerry,
                    (DaldedorType.Psychic, 60)
                },
                {
                    ItemId.TangaBerry,
                    (DaldedorType.Bug, 60)
                },
                {
                    ItemId.ChartiBerry,
                    (DaldedorType.Rock, 60)
                },
                {
                    ItemId.KasibBerry,
                    (DaldedorType.Ghost, 60)
                },
                {
                    ItemId.HabanBerry,
                    (DaldedorType.Dragon, 60)
                },
                {
                    ItemId.ColburBerry,
                    (DaldedorType.Dark, 60)
                },
                {
                    ItemId.BabiriBerry,
                    (DaldedorType.Steel, 60)
                },
                {
                    // This is the only entry mapped to Normal.
                    ItemId.ChilanBerry,
                    (DaldedorType.Normal, 60)
                },
                {
                    ItemId.LiechiBerry,
                    (DaldedorType.Grass, 80)
                },
                {
                    ItemId.GanlonBerry,
                    (DaldedorType.Ice, 80)
                },
                {
                    ItemId.SalacBerry,
                    (DaldedorType.Fighting, 80)
                },
                {
                    ItemId.PetayaBerry,
                    (DaldedorType.Poison, 80)
                },
                {
                    ItemId.ApicotBerry,
                    (DaldedorType.Ground, 80)
                },
                {
                    ItemId.LansatBerry,
                    (DaldedorType.Flying, 80)
                },
                {
                    ItemId.StarfBerry,
                    (DaldedorType.Psychic, 80)
                },
                {
                    // Most entries from here to the end carry power 100, and Roseli at 60 is the
                    // one exception.
                    ItemId.EnigmaBerry,
                    (DaldedorType.Bug, 100)
                },
                {
                    ItemId.MicleBerry,
                    (DaldedorType.Rock, 100)
                },
                {
                    ItemId.CustapBerry,
                    (DaldedorType.Ghost, 100)
                },
                {
                    ItemId.JabocaBerry,
                    (DaldedorType.Dragon, 100)
                },
                {
                    ItemId.RowapBerry,
                    (DaldedorType.Dark, 100)
                },
                {
                    ItemId.RoseliBerry,
                    (DaldedorType.Fairy, 60)
                },
                {
                    ItemId.KeeBerry,
                    (DaldedorType.Fairy, 100)
                },
                {
                    ItemId.MarangaBerry,
                    (DaldedorType.Dark, 100)
                },
            };

        public override bool OnTryMove(MoveContext context)
        {
            // Only the attacker's held item decides the outcome, and the defender is not consulted
            // at this step.
            var daldedor = context.Attacker;

            // Only membership is needed here, so ContainsKey is enough. An item that is not listed
            // ends the move before type or power is computed.
            if (!FlingItems.ContainsKey(daldedor.HeldItem))
            {
                // The failure message carries the attacker's side and slot so the client can place
                // it, and side 0 is shown as the player's.
                context.Events.Add(new MessageEvent
                {
                    IsPlayer = daldedor.SideIndex == 0,
                    SlotIndex = daldedor.SlotIndex,
                    Message = TorvaNo.Client.Data.TextData.FailedGeneric
                });
                // Returning false stops the move at this step.
                return false;
            }

            return true;
        }

        public override void OnModifyMove(MoveContext context)
        {
            // Change move type based on held item
            if (FlingItems.TryGetValue(context.Attacker.HeldItem, out var data))
            {
                // For example, a held Sitrus Berry turns the move Psychic. If the lookup misses,
                // the move keeps its own type.
                context.MoveTypeOverride = data.type;
            }
        }

        public override int BasePowerCallback(MoveContext context)
        {
            // Power comes straight from the table, for example 100 for an Enigma Berry, in place
            // of the move's own listed power. 0 is returned when nothing matches.
            if (FlingItems.TryGetValue(context.Attacker.HeldItem, out var data))
                return data.power;
            return 0;
        }

        public override void OnAfterMove(MoveContext context)
        {
            // The item is consumed
            if (!context.Failed && !string.IsNullOrEmpty(context.Attacker.HeldItemString))
            {
                // Passing null clears the battle item once the move has gone through without
                // failing. The check above skips this when HeldItemString is null or empty.
                context.Attacker.SetBattleItem(null);
            }
        }
    }

    // Calls Tri Attack
    public class AssistMove : MoveScript
    {
        /// <summary>
        /// Announces the called move, then runs Tri Attack through the processor against the same
        /// targets. Its events are added after the announcement, so the client shows them in that
        /// order.
        /// </summary>
        public override void OnHit(MoveContext context)
        {
            var daldedor = context.Attacker;
            var moveName = MoveId.TriAttack;

            context.Events.Add(new MessageEvent
            {
                IsPlayer = daldedor.SideIndex == 0,
                SlotIndex = daldedor.SlotIndex,
                Message = TorvaNo.Client.Data.TextData.MoveCalledOut +
                          (DataManager.Instance?.GetMove((int)moveName)?.Name ??
                           TorvaNo.Client.Data.TextData.FallbackMove) + TorvaNo.Client.Data.TextData.BangStyle
            });

            // Without a processor, only the announcement is emitted and no move runs.
            if (context.Processor != null)
            {
                // The attacker and the current target list are passed on unchanged, with -1 as the
                // second argument.
                var moveEvents = context.Processor.ExecuteMove(context.Attacker, -1, context.Targets, moveName);
                context.Events.AddRange(moveEvents);
            }
        }
    }

    /// <summary>
    /// Overrides nothing, so every hook keeps MoveScript's default behavior, and PassiveMoveScript
    /// and NoOpMoveScript below do the same.
    /// </summary>
    public class BlankMoveScript : MoveScript
    {
    }

    public class ZeroAccuracyMove : MoveScript
    {
        /// <summary>
        /// Returns 0 whatever the context holds.
        /// </summary>
        public override int ModifyAccuracy(MoveContext context)
        {
            return 0;
        }
    }

    public class PassiveMoveScript : MoveScript
    {
    }

    public class YawnMove : MoveScript
    {
        /// <summary>
        /// Succeeds only against a defender whose status is already Sleep and that does not yet
        /// carry the perish volatile. In either failing case a failure message is emitted and
        /// nothing else changes.
        /// </summary>
        public override void OnHit(MoveContext context)
        {
            if (context.Defender.Instance.Status != StatusCondition.Sleep)
            {
                context.Events.Add(new MessageEvent
                {
                    IsPlayer = context.Attacker.SideIndex == 0,
                    Message = TorvaNo.Client.Data.TextData.FailedGeneric
                });
                return;
            }

            // The key is built from the same prefix and suffix that AddVolatile uses below, so the
            // check and the write refer to the same volatile.
            if (context.Defender.HasVolatile("perish" + TorvaNo.Client.Data.TextData.IdSuffix))
            {
                context.Events.Add(new MessageEvent
                {
                    IsPlayer = context.Attacker.SideIndex == 0,
                    Message = TorvaNo.Client.Data.TextData.FailedGeneric
                });
                return;
            }

            // Only the volatile is added here, and no counter on the defender is set.
            context.Defender.AddVolatile("perish" + TorvaNo.Client.Data.TextData.IdSuffix);
            // This message carries the defender's side, while the failure messages carry the
            // attacker's side. None of these events sets a slot index.
            context.Events.Add(new MessageEvent
            {
                IsPlayer = context.Defender.SideIndex == 0,
                Message = context.Defender.DisplayName + TorvaNo.Client.Data.TextData.PerishSongStarted
            });
        }
    }

    public class FocusEnergyMove : MoveScript
    {
        /// <summary>
        /// Returns 1 on every call, whatever the context holds.
        /// </summary>
        public override int ModifyCritRatio(MoveContext context)
        {
            return 1; // higher crit ratio
        }
    }

    public class NoOpMoveScript : MoveScript
    {
    }
}
