/*
 * Registers move scripts that borrow another move. Metronome, Mirror Move, Sleep Talk, Copycat,
 * Assist and Me First each pick a move and post a "used" style message. They then record the pick
 * on the user as a volatile carrying the MoveId, such as "metronome_called", and do not apply the
 * picked move's effects in the script. Mirror Move, Sleep Talk, Snore, Copycat and Me First use
 * OnTry gates that read battle state or the user's status before OnHit runs. Mimic and Sketch
 * overwrite the user's own Mimic or Sketch slot with data for the target's last move. Transform
 * copies the target's stages, stats, types, ability and moves onto the user. The MetronomeBanned
 * set is shared by Metronome and Assist to filter candidates.
 */
using System.Collections.Generic;
using System.Linq;
using TorvaNo.Data;

namespace TorvaNo.Battle
{
    /// <summary>
    /// Copy/mimic move scripts: Metronome, Mirror Move, Sleep Talk, Snore,
    /// Copycat, Assist, Me First, Mimic, Sketch, Transform.
    /// </summary>
    public static class MoveScripts_Copy
    {
        // Moves that Metronome cannot produce
        private static readonly HashSet<MoveId> MetronomeBanned = new()
        {
            MoveId.Metronome, MoveId.Struggle, MoveId.MirrorMove,
            MoveId.SleepTalk, MoveId.Copycat, MoveId.Assist, MoveId.MeFirst,
            MoveId.Sketch, MoveId.Counter, MoveId.MirrorCoat, MoveId.MetalBurst,
            MoveId.DestinyBond, MoveId.Protect, MoveId.Detect, MoveId.Endure,
            MoveId.FollowMe, MoveId.Feint, MoveId.HelpingHand, MoveId.Snatch,
            MoveId.Covet, MoveId.Thief, MoveId.Switcheroo, MoveId.Trick,
            MoveId.FocusPunch, MoveId.AfterYou, MoveId.Quash, MoveId.QuickGuard,
            MoveId.WideGuard,
        };

        /// <summary>
        /// The scripts here set OnTry and OnHit hooks. Each OnHit builds and returns its own new
        /// event list instead of appending to a passed-in one.
        /// </summary>
        public static void Register()
        {
            // ── Metronome ───────────────────────────────────────────

            MoveScriptRegistry.Register(MoveId.Metronome, new MoveScript
            {
                OnHit = ctx =>
                {
                    var events = new List<BattleEvent>();
                    var allMoves = new List<MoveId>();
                    // The candidate list is rebuilt on every call. Each value from 1 to 559 is
                    // cast to MoveId and kept unless MetronomeBanned contains it.
                    for (int i = 1; i <= 559; i++)
                    {
                        var mid = (MoveId)i;
                        if (!MetronomeBanned.Contains(mid))
                            allMoves.Add(mid);
                    }
                    // Guards against an empty candidate list so the indexing below never runs on
                    // one.
                    if (allMoves.Count == 0)
                    {
                        events.Add(new MessageEvent("But it failed!"));
                        return events;
                    }
                    // The pick is an index into the filtered list, drawn from the battle's Rng.
                    MoveId chosen = allMoves[ctx.Rng.Next(allMoves.Count)];
                    // If GetMove finds no data, the enum name is shown, so a message is still
                    // produced for any chosen ID.
                    string name = DataManager.Instance.GetMove((int)chosen)?.Name
                        ?? chosen.ToString();
                    events.Add(new MessageEvent(
                        $"Waggling a finger let it use {name}!"));
                    // The chosen move is stored on the user under "metronome_called". This script
                    // itself only posts the message.
                    ctx.User.AddVolatile("metronome_called", chosen);
                    return events;
                }
            });

            // ── Mirror Move ─────────────────────────────────────────

            MoveScriptRegistry.Register(MoveId.MirrorMove, new MoveScript
            {
                OnTry = ctx =>
                {
                    // The target's side decides which last move is read. A player target reads
                    // PlayerLastMoveUsed, and any other target reads EnemyLastMoveUsed.
                    var lastMove = ctx.Target.IsPlayer
                        ? ctx.State.PlayerLastMoveUsed
                        : ctx.State.EnemyLastMoveUsed;
                    // With nothing recorded for that side, OnTry returns false and OnHit is gated
                    // off.
                    if (lastMove == MoveId.None) return false;
                    return true;
                },
                OnHit = ctx =>
                {
                    var events = new List<BattleEvent>();
                    // OnHit repeats the same lookup without a None check, relying on the OnTry
                    // gate above.
                    var lastMove = ctx.Target.IsPlayer
                        ? ctx.State.PlayerLastMoveUsed
                        : ctx.State.EnemyLastMoveUsed;
                    string name = DataManager.Instance.GetMove((int)lastMove)?.Name
                        ?? lastMove.ToString();
                    events.Add(new MessageEvent(
                        $"{ctx.User.DisplayName} used {name}!"));
                    // The copied move is recorded under "mirrormove_called" instead of being
                    // executed here.
                    ctx.User.AddVolatile("mirrormove_called", lastMove);
                    return events;
                }
            });

            // ── Sleep Talk ──────────────────────────────────────────

            MoveScriptRegistry.Register(MoveId.SleepTalk, new MoveScript
            {
                OnTry = ctx => ctx.User.Instance.Status == StatusCondition.Sleep,
                OnHit = ctx =>
                {
                    var events = new List<BattleEvent>();
                    // Pick a random known move (not Sleep Talk itself)
                    var knownMoves = new List<MoveSlot>();
                    // A null move array, null slots, empty (None) slots and Sleep Talk itself are
                    // all skipped. A user whose only move is Sleep Talk therefore hits the failure
                    // branch below.
                    if (ctx.User.Instance.Moves != null)
                    {
                        foreach (var mv in ctx.User.Instance.Moves)
                        {
                            if (mv != null && mv.MoveEnum != MoveId.SleepTalk
                                && mv.MoveEnum != MoveId.None)
                                knownMoves.Add(mv);
                        }
                    }
                    if (knownMoves.Count == 0)
                    {
                        events.Add(new MessageEvent("But it failed!"));
                        return events;
                    }
                    // One eligible slot is picked. Its MoveName is used for the message, and no
                    // data lookup is needed.
                    var chosen = knownMoves[ctx.Rng.Next(knownMoves.Count)];
                    events.Add(new MessageEvent(
                        $"{ctx.User.DisplayName} used {chosen.MoveName}!"));
                    // Only the MoveEnum of the picked slot is stored under "sleeptalk_called". Its
                    // PP fields are not touched by this script.
                    ctx.User.AddVolatile("sleeptalk_called", chosen.MoveEnum);
                    return events;
                }
            });

            // Snore registers only the sleep gate, so its OnTry passes only while the user's
            // Status is Sleep.
            MoveScriptRegistry.Register(MoveId.Snore, new MoveScript
            {
                OnTry = ctx => ctx.User.Instance.Status == StatusCondition.Sleep,
            });

            // ── Copycat ─────────────────────────────────────────────

            MoveScriptRegistry.Register(MoveId.Copycat, new MoveScript
            {
                OnTry = ctx => ctx.State.LastMoveUsed != MoveId.None,
                OnHit = ctx =>
                {
                    var events = new List<BattleEvent>();
                    // Copycat reads the battle-wide LastMoveUsed rather than either side's value.
                    // OnTry has already rejected None.
                    var lastMove = ctx.State.LastMoveUsed;
                    string name = DataManager.Instance.GetMove((int)lastMove)?.Name
                        ?? lastMove.ToString();
                    events.Add(new MessageEvent(
                        $"{ctx.User.DisplayName} used {name}!"));
                    // The borrowed move is recorded under "copycat_called", following the same
                    // pattern as the other calling moves.
                    ctx.User.AddVolatile("copycat_called", lastMove);
                    return events;
                }
            });

            // ── Assist ──────────────────────────────────────────────

            MoveScriptRegistry.Register(MoveId.Assist, new MoveScript
            {
                OnHit = ctx =>
                {
                    var events = new List<BattleEvent>();
                    // The pool comes from the user's own side: player users draw from PlayerParty
                    // and all others from EnemyParty. A null party leaves the pool empty and the
                    // move fails.
                    var party = ctx.User.IsPlayer ? ctx.State.PlayerParty : ctx.State.EnemyParty;
                    var availableMoves = new List<MoveId>();
                    if (party != null)
                    {
                        foreach (var mon in party)
                        {
                            // Skips the party entry equal to the user's own instance, so the
                            // user's moves are never candidates. Fainted members and members
                            // without a move array are skipped too.
                            if (mon == ctx.User.Instance) continue;
                            if (mon.IsFainted) continue;
                            if (mon.Moves == null) continue;
                            foreach (var mv in mon.Moves)
                            {
                                // Applies the same MetronomeBanned filter as Metronome. Duplicates
                                // are kept, so the pool is weighted by count: Tackle on two allies
                                // and Surf on one gives a three-entry list in which two entries
                                // are Tackle.
                                if (mv != null && mv.MoveEnum != MoveId.None
                                    && !MetronomeBanned.Contains(mv.MoveEnum))
                                    availableMoves.Add(mv.MoveEnum);
                            }
                        }
                    }
                    // Fails when no ally supplies an eligible move.
                    if (availableMoves.Count == 0)
                    {
                        events.Add(new MessageEvent("But it failed!"));
                        return events;
                    }
                    MoveId chosen = availableMoves[ctx.Rng.Next(availableMoves.Count)];
                    string name = DataManager.Instance.GetMove((int)chosen)?.Name
                        ?? chosen.ToString();
                    events.Add(new MessageEvent(
                        $"{ctx.User.DisplayName} used {name}!"));
                    ctx.User.AddVolatile("assist_called", chosen);
                    return events;
                }
            });

            // ── Me First ────────────────────────────────────────────

            MoveScriptRegistry.Register(MoveId.MeFirst, new MoveScript
            {
                OnTry = ctx =>
                {
                    // Fails if target already acted or isn't selecting an attack
                    if (ctx.Target.HasActedThisTurn) return false;
                    // Me First passes only while the target has not acted this turn and has
                    // OpponentSelectedAttack set. If either condition fails, OnTry returns false.
                    if (!ctx.Target.OpponentSelectedAttack) return false;
                    return true;
                },
                OnHit = ctx =>
                {
                    var events = new List<BattleEvent>();
                    // Steal target's selected move
                    var stolenMove = ctx.Target.IsPlayer
                        ? ctx.State.PlayerLastMoveUsed
                        : ctx.State.EnemyLastMoveUsed;
                    // The move to take is read from the target side's last-used value, the same
                    // way Mirror Move reads it. A None value fails.
                    if (stolenMove == MoveId.None)
                    {
                        events.Add(new MessageEvent("But it failed!"));
                        return events;
                    }
                    var data = DataManager.Instance.GetMove((int)stolenMove);
                    // Missing move data or a Status-category move also fails, so only non-status
                    // moves are taken.
                    if (data == null || data.Category == MoveCategory.Status)
                    {
                        events.Add(new MessageEvent("But it failed!"));
                        return events;
                    }
                    string name = data.Name;
                    events.Add(new MessageEvent($"{ctx.User.DisplayName} used {name}!"));
                    // Alongside the taken move, a separate "mefirst_boost" volatile with no value
                    // is added to the user.
                    ctx.User.AddVolatile("mefirst_called", stolenMove);
                    ctx.User.AddVolatile("mefirst_boost");
                    return events;
                }
            });

            // ── Mimic ───────────────────────────────────────────────

            MoveScriptRegistry.Register(MoveId.Mimic, new MoveScript
            {
                OnHit = ctx =>
                {
                    var events = new List<BattleEvent>();
                    // Here LastMoveUsed is a string and is passed to GetMove's string overload. A
                    // null or empty value fails before any lookup.
                    var lastMove = ctx.Target.LastMoveUsed;
                    if (string.IsNullOrEmpty(lastMove))
                    {
                        events.Add(new MessageEvent("But it failed!"));
                        return events;
                    }
                    var data = DataManager.Instance.GetMove(lastMove);
                    if (data == null)
                    {
                        events.Add(new MessageEvent("But it failed!"));
                        return events;
                    }
                    // Replace Mimic with copied move
                    bool replaced = false;
                    // Only the first slot whose MoveEnum is Mimic is rewritten, and the change is
                    // made in place. If the user has no Mimic slot, the move fails and no slot
                    // changes.
                    if (ctx.User.Instance.Moves != null)
                    {
                        for (int i = 0; i < ctx.User.Instance.Moves.Length; i++)
                        {
                            var slot = ctx.User.Instance.Moves[i];
                            if (slot != null && slot.MoveEnum == MoveId.Mimic)
                            {
                                // Every displayed and numeric field of the slot is overwritten
                                // from the looked-up data, so the slot no longer matches Mimic
                                // afterwards.
                                slot.MoveId = data.Id;
                                slot.MoveName = data.Name;
                                slot.Type = data.Type;
                                slot.Category = data.Category;
                                slot.Power = data.Power;
                                slot.Accuracy = data.Accuracy;
                                slot.NumericMoveId = data.NumericId;
                                // The copied move always gets 5 current and 5 max PP, whatever its
                                // data says. Sketch below uses data.Pp instead.
                                slot.CurrentPp = 5;
                                slot.MaxPp = 5;
                                replaced = true;
                                break;
                            }
                        }
                    }
                    // The success message is only posted when a slot was actually rewritten.
                    if (replaced)
                    {
                        events.Add(new MessageEvent(
                            $"{ctx.User.DisplayName} learned {data.Name}!"));
                    }
                    else
                    {
                        events.Add(new MessageEvent("But it failed!"));
                    }
                    return events;
                }
            });

            // ── Sketch ──────────────────────────────────────────────

            MoveScriptRegistry.Register(MoveId.Sketch, new MoveScript
            {
                OnHit = ctx =>
                {
                    var events = new List<BattleEvent>();
                    // Sketch uses the same string lookup and empty check as Mimic.
                    var lastMove = ctx.Target.LastMoveUsed;
                    if (string.IsNullOrEmpty(lastMove))
                    {
                        events.Add(new MessageEvent("But it failed!"));
                        return events;
                    }
                    // After lookup, Sketch and Struggle are rejected, so a Sketch copying a target
                    // that last used Sketch fails.
                    var data = DataManager.Instance.GetMove(lastMove);
                    if (data == null)
                    {
                        events.Add(new MessageEvent("But it failed!"));
                        return events;
                    }
                    // Cannot sketch: Sketch, Struggle
                    if (data.MoveEnum == MoveId.Sketch || data.MoveEnum == MoveId.Struggle)
                    {
                        events.Add(new MessageEvent("But it failed!"));
                        return events;
                    }
                    // As with Mimic, only the first Sketch slot is rewritten in place. Here PP
                    // comes from the move data: a move listed with 35 PP gets 35 current and 35
                    // max.
                    bool replaced = false;
                    if (ctx.User.Instance.Moves != null)
                    {
                        for (int i = 0; i < ctx.User.Instance.Moves.Length; i++)
                        {
                            var slot = ctx.User.Instance.Moves[i];
                            if (slot != null && slot.MoveEnum == MoveId.Sketch)
                            {
                                slot.MoveId = data.Id;
                                slot.MoveName = data.Name;
                                slot.Type = data.Type;
                                slot.Category = data.Category;
                                slot.Power = data.Power;
                                slot.Accuracy = data.Accuracy;
                                slot.NumericMoveId = data.NumericId;
                                slot.CurrentPp = data.Pp;
                                slot.MaxPp = data.Pp;
                                replaced = true;
                                break;
                            }
                        }
                    }
                    // Without a Sketch slot in the user's moves, nothing changes and the move
                    // fails.
                    if (replaced)
                    {
                        events.Add(new MessageEvent(
                            $"{ctx.User.DisplayName} sketched {data.Name}!"));
                    }
                    else
                    {
                        events.Add(new MessageEvent("But it failed!"));
                    }
                    return events;
                }
            });

            // ── Transform ───────────────────────────────────────────

            MoveScriptRegistry.Register(MoveId.Transform, new MoveScript
            {
                OnHit = ctx =>
                {
                    // Stages and stats are assigned from the target at the moment of use. Later
                    // changes to the target's values are not read again.
                    var events = new List<BattleEvent>();
                    // Copy target's stats, types, abilities, moves
                    ctx.User.AtkStage = ctx.Target.AtkStage;
                    ctx.User.DefStage = ctx.Target.DefStage;
                    ctx.User.SpAStage = ctx.Target.SpAStage;
                    ctx.User.SpDStage = ctx.Target.SpDStage;
                    ctx.User.SpeStage = ctx.Target.SpeStage;
                    ctx.User.StatAtk = ctx.Target.StatAtk;
                    ctx.User.StatDef = ctx.Target.StatDef;
                    ctx.User.StatSpA = ctx.Target.StatSpA;
                    ctx.User.StatSpD = ctx.Target.StatSpD;
                    ctx.User.StatSpe = ctx.Target.StatSpe;
                    // Types is copied with Clone, so the user gets its own array and later edits
                    // to the target's array don't change the user's. A null target array leaves
                    // the user's types as they were.
                    if (ctx.Target.Instance.Types != null)
                        ctx.User.Instance.Types = (DaldedorType[])ctx.Target.Instance.Types.Clone();
                    // Both the battle-side Ability and the instance's AbilityName are replaced, so
                    // the two stay consistent.
                    ctx.User.Ability = ctx.Target.Ability;
                    ctx.User.Instance.AbilityName = ctx.Target.Instance.AbilityName;
                    if (ctx.Target.Instance.Moves != null)
                    {
                        // Moves are copied slot by slot up to the shorter array's length. For
                        // example, a four-slot user copying a three-slot target keeps its fourth
                        // move. A null target slot leaves the user's slot at that index unchanged.
                        for (int i = 0; i < System.Math.Min(
                            ctx.User.Instance.Moves.Length, ctx.Target.Instance.Moves.Length); i++)
                        {
                            var src = ctx.Target.Instance.Moves[i];
                            if (src != null)
                            {
                                // Each copy is a new MoveSlot, so PP spent after transforming is
                                // tracked apart from the target's slot. Every copy starts at 5 of
                                // 5 PP.
                                ctx.User.Instance.Moves[i] = new MoveSlot
                                {
                                    MoveId = src.MoveId,
                                    MoveName = src.MoveName,
                                    Type = src.Type,
                                    Category = src.Category,
                                    Power = src.Power,
                                    Accuracy = src.Accuracy,
                                    NumericMoveId = src.NumericMoveId,
                                    CurrentPp = 5, // 5 PP per copied move
                                    MaxPp = 5,
                                };
                            }
                        }
                    }
                    // The "transformed" volatile is added only after all copying is done, and it
                    // carries no value.
                    ctx.User.AddVolatile("transformed");
                    events.Add(new MessageEvent(
                        $"{ctx.User.DisplayName} transformed into {ctx.Target.DisplayName}!"));
                    // Transform has no failure branch in this script, so it always returns the
                    // single transform message.
                    return events;
                }
            });
        }
    }
}
