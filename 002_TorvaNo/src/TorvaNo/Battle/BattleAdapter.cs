/*
 * Connects the game's battle screen to the BattleEngine library. Each public Process method turns
 * a player choice into a ClientInstructions set, runs it through the engine's flow generator, and
 * returns BattleEvent objects for the presentation layer to play. The turn methods snapshot
 * _tracker first and wrap every engine call in SuppressConsole/RestoreConsole. After the engine
 * runs, SyncState copies engine unit state back into the game's DaldedorInstance lists, and
 * CheckBattleOver appends win, loss, enemy replacement or forced-switch events. Game members and
 * engine units are matched by poke ID: player IDs are assumed to run from 1 in game order, enemy
 * IDs continue after the player party count, and the engine keeps the active unit at slot 0. Most
 * entry points check HasError first and then skip the engine, returning empty or scripted events.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using BattleEngine.AI;
using TorvaNo.Data;
using BattleEngine.Action;
using BattleEngine.Core.Types;
using BattleEngine;
using BattleEngine.Data;
using BattleEngine.Director;
using static BattleEngine.MainSystem.BattleSetup;
using BattleEngine.Daldedor;
using BattleEngine.Data.Loaders;
using BattleEngine.Daldedor.Party;
using BattleEngine.Daldedor.Unit;
using BattleEngine.ServerCommand;
using BattleEngine.Section;
using Godot;

namespace TorvaNo.Battle
{
    public partial class BattleAdapter
    {
        /// <summary>
        /// Engine context. Party lookups go through _ctx.BattleEnv.GetPokeCon(), and turns run
        /// through the flow generator from _ctx.Server.
        /// </summary>
        private readonly BattleContext _ctx;
        private readonly DataRegistry _registry;
        /// <summary>
        /// Game-side records, both kept in their original game order. SyncState writes engine
        /// results back into them, and the player list's Count is the offset in every enemy poke ID
        /// calculation.
        /// </summary>
        private readonly List<DaldedorInstance> _playerParty;
        private readonly List<DaldedorInstance> _enemyParty;
        /// <summary>
        /// Records engine state before each engine call (SnapshotBefore), so that opening and turn
        /// events can be derived from what changed afterwards.
        /// </summary>
        private readonly StateTracker _tracker;
        /// <summary>
        /// Writer put back by RestoreConsole. While the engine runs, Console output goes to
        /// TextWriter.Null.
        /// </summary>
        private readonly TextWriter _originalConsole;
        /// <summary>
        /// Selects wild-only behaviour: fleeing always succeeds, balls only resolve in wild
        /// battles, and send-out messages say "A wild" instead of using the trainer name.
        /// </summary>
        private readonly bool _isWild;
        /// <summary>
        /// Drives enemy decisions in DecideEnemyAction through SetBattleAi, then ExecuteAll, then
        /// DecideAction on its director.
        /// </summary>
        private readonly BattleAiFactory _aiFactory;
        private readonly AiDataBundle _aiData;
        private readonly string _trainerName;
        private readonly int _activePerSide;

        public bool HasError { get; private set; }
        public string Error { get; private set; }
        /// <summary>
        /// Set by ProcessFlee, ProcessCatch and CheckBattleOver when a battle ends. It also has a
        /// public setter.
        /// </summary>
        public BattleResultType Result { get; set; }
        /// <summary>
        /// Incremented on every ProcessFlee call, whether the escape succeeds or fails.
        /// </summary>
        public int FleeAttempts { get; set; }
        /// <summary>
        /// Copied into the Win BattleOverEvent by CheckBattleOver, so it has to be set before the
        /// turn that ends the battle.
        /// </summary>
        public int PrizeMoney { get; set; }

        /// <summary>
        /// Advanced only by ProcessTurn and ProcessSwitch. Forced switches, item turns and catch
        /// turns leave it unchanged.
        /// </summary>
        private int _turnNumber;
        /// <summary>
        /// A game party index, not an engine slot. ProcessTurn and ProcessSwitch re-derive it from
        /// the engine's active unit ID after each turn, while ProcessForcedSwitch sets it directly.
        /// </summary>
        private int _playerActiveIndex;
        /// <summary>
        /// Game index of the enemy's active member. DoEnemySwitch is the only code that changes it.
        /// </summary>
        private int _enemyActiveIndex;

        private bool _nextDamageIsCritical;
        private bool _hasSubstitute0, _hasSubstitute1;

        private bool _forcedSwitchPending;

        public int TurnNumber => _turnNumber;
        public bool IsWild => _isWild;
        public string TrainerName => _trainerName;
        public int ActivePerSide => _activePerSide;

        public IReadOnlyList<DaldedorInstance> PlayerParty => _playerParty;
        public IReadOnlyList<DaldedorInstance> EnemyParty => _enemyParty;
        public int EnemyActiveIndex => _enemyActiveIndex;
        /// <summary>
        /// Reads the game list at the tracked index, so it matches the engine only after the last
        /// SyncState and index update.
        /// </summary>
        public DaldedorInstance PlayerActiveDaldedor => _playerParty[_playerActiveIndex];
        public DaldedorInstance EnemyActiveDaldedor => _enemyParty[_enemyActiveIndex];

        /// <summary>
        /// Both checks read the engine's party rather than the game list: a side counts as dead
        /// when no engine unit in it is alive.
        /// </summary>
        public bool PlayerHasAliveDaldedor() => !IsTeamDead(0);
        public bool EnemyHasAliveDaldedor() => !IsTeamDead(1);

        /// <summary>
        /// All three read engine slot 0 of the player's side. A missing unit counts as fainted, but
        /// as neither trapped nor charging.
        /// </summary>
        public bool IsPlayerActiveFainted => GetActiveUnit(0)?.IsDead() ?? true;
        public bool IsPlayerTrapped => GetActiveUnit(0)?.CONTFLAG_Get(ContFlag.CantChange) ?? false;
        public bool IsPlayerCharging => GetActiveUnit(0)?.IsWazaHide() ?? false;


        /// <summary>
        /// Each level keeps the flags of the level below and adds one: Normal adds Expert, Hard
        /// adds Pokechange, and Expert adds Item. Any other value gets Basic only.
        /// </summary>
        private static AiFlag MapDifficultyToFlags(AiDifficulty difficulty)
        {
            return difficulty switch
            {
                AiDifficulty.Easy => AiFlag.Basic,
                AiDifficulty.Normal => AiFlag.Basic | AiFlag.Expert,
                AiDifficulty.Hard => AiFlag.Basic | AiFlag.Expert | AiFlag.Pokechange,
                AiDifficulty.Expert => AiFlag.Basic | AiFlag.Expert | AiFlag.Pokechange | AiFlag.Item,
                _ => AiFlag.Basic,
            };
        }

        /// <summary>
        /// Runs the engine's first send-out and returns its events. A setup error or an exception
        /// during the send-out yields FallbackOpeningEvents, which is built only from the game
        /// party lists.
        /// </summary>
        public List<BattleEvent> GetOpeningEvents()
        {
            GD.Print("[Battle] GetOpeningEvents called");
            if (HasError) return FallbackOpeningEvents();

            try
            {
                SuppressConsole();

                // The snapshot has to come before the engine call, so that GenerateOpeningEvents
                // can tell what the send-out changed.
                _tracker.SnapshotBefore();
                var flowGen = _ctx.Server.GetBattleFlowGenerator();
                flowGen.GenerateOperations_FirstPokeIn();
                RestoreConsole();

                var events = _tracker.GenerateOpeningEvents(_isWild);

                // Trainer battles get a "sent out" line for enemy member 0, placed at the head of
                // the list. Wild battles rely on the tracker's own opening events.
                if (!_isWild && _enemyParty.Count > 0)
                {
                    events.Insert(0, new MessageEvent
                    {
                        IsPlayer = false,
                        Message = _trainerName + " sent out " + _enemyParty[0].DisplayName + "!",
                    });
                }

                // Whatever else the tracker produces for the send-out is appended after the
                // opening events.
                var queueEvents = _tracker.GenerateEvents(null, null);
                events.AddRange(queueEvents);

                GD.Print($"[Battle] Opening generated {events.Count} events");
                return events;
            }
            catch (Exception ex)
            {
                // Restores output here too, because an exception thrown inside the engine skips
                // the RestoreConsole on the normal path.
                RestoreConsole();
                GD.PrintErr("[Battle] FirstPokeIn error: " + ex.Message);
                return FallbackOpeningEvents();
            }
        }

        /// <summary>
        /// Runs one full turn in which the player fights or flees and the enemy acts through
        /// DecideEnemyAction. The returned events cover the turn itself, any change of player
        /// active unit the engine made, and CheckBattleOver's results.
        /// </summary>
        public List<BattleEvent> ProcessTurn(BattleAction playerAction)
        {
            GD.Print($"[Battle] ProcessTurn called — action: {playerAction.Type}, moveIndex: {playerAction.MoveIndex}");
            if (HasError) return new List<BattleEvent>();

            // Advanced before the engine runs, so a turn that throws still uses up a number, and
            // that number appears in the error message.
            _turnNumber++;

            try
            {
                SuppressConsole();

                _tracker.SnapshotBefore();

                var instructions = new ClientInstructions();

                // ── Player action ──
                var playerUnit = GetActiveUnit(0);
                // Instruction (side 0, slot 0) belongs to the player. The enemy's instruction
                // below uses side 1, slot 0.
                var playerInst = instructions.Get(0, 0);

                // Action types other than Fight and Flee leave this instruction at its defaults
                // here. Switches, items and catches have their own methods.
                switch (playerAction.Type)
                {
                    case BattleActionType.Fight:
                        playerInst.Command = global::BattleEngine.Action.BattleAction.Fight;
                        playerInst.PokeID = (uint)(playerUnit?.GetID() ?? 0);

                        // Resolve waza from player's daldedor move slot
                        int moveIdx = playerAction.MoveIndex;
                        // A slot from 0 to 3 reads the move ID from the engine unit's source data,
                        // and yields WazaNo.None if there is no unit or source data. Any other
                        // index sends Struggle.
                        if (moveIdx >= 0 && moveIdx < 4)
                        {
                            var srcData = playerUnit?.GetSrcData();
                            var wazaNo = srcData?.GetWazaNo((byte)moveIdx) ?? WazaNo.None;
                            playerInst.FightWaza = (ushort)wazaNo;
                        }
                        else
                        {
                            playerInst.FightWaza = (ushort)WazaNo.Struggle; // fallback: Struggle
                        }
                        // The target position is fixed at 1 whatever move is chosen.
                        playerInst.FightTargetPos = 1;
                        break;


                    case BattleActionType.Flee:
                        playerInst.Command = global::BattleEngine.Action.BattleAction.Escape;
                        playerInst.PokeID = (uint)(playerUnit?.GetID() ?? 0);
                        break;
                }

                // Records how many of each side's instruction slots are filled. Both sides submit
                // exactly one in this method.
                instructions.SetCount(0, 1);

                // ── Enemy AI action ──
                var enemyUnit = GetActiveUnit(1);
                var enemyInst = instructions.Get(1, 0);
                // The AI decides against the player's unit as it stands before any of this turn's
                // actions.
                DecideEnemyAction(enemyUnit, playerUnit, enemyInst);
                instructions.SetCount(1, 1);


                // ── Execute battle turn ──
                var flowGen = _ctx.Server.GetBattleFlowGenerator();
                GD.Print($"[Battle] Turn {_turnNumber}: playerPokeId={playerUnit?.GetID()}, enemyPokeId={enemyUnit?.GetID()}, enemyDead={enemyUnit?.IsDead()}");
                var result = flowGen.GenerateOperations(instructions);
                var events = GenerateEventsFromQueue();
                // Experience for a knocked-out foe pauses the turn before its end; the same
                // instructions resume it.
                while (result == InterruptCode.LevelUp)
                {
                    result = flowGen.GenerateOperations(instructions);
                    events.AddRange(GenerateEventsFromQueue());
                }
                RestoreConsole();
            GD.Print($"[Battle] Turn {_turnNumber}: GenerateOperations returned {result}");

            var records = _ctx.Driver.GetServerCommandQueue().GetRecords();

                {
                    // If the engine's active player unit changed during the turn, its ID is mapped
                    // back to a game index. Example: with an active ID of 3, the game index is 3 -
                    // 1 = 2; if that differs from _playerActiveIndex, a SwitchEvent is added and
                    // the index is updated.
                    var afterPlayer = GetActiveUnit(0);
                    if (afterPlayer != null)
                    {
                        int pid = afterPlayer.GetID();
                        int actualIdx = PokeIdToPartyIndex(pid, true);
                        if (actualIdx >= 0 && actualIdx != _playerActiveIndex)
                        {
                            var oldName = _playerParty[_playerActiveIndex].DisplayName;
                            var newMon = _playerParty[actualIdx];
                            GD.Print($"[Battle] Forced switch detected in ProcessTurn: {oldName} -> {newMon.DisplayName}");
                            events.Add(new SwitchEvent
                            {
                                IsPlayer = true,
                                SlotIndex = 0,
                                NewDaldedor = newMon,
                                OldDaldedorName = oldName,
                            });
                            _playerActiveIndex = actualIdx;
                        }
                    }
                }

                // SyncState has to run before CheckBattleOver, because CheckBattleOver's
                // forced-switch test reads CurrentHp from the game list.
                SyncState();
                CheckBattleOver(events);

                GD.Print($"[Battle] Turn {_turnNumber} generated {events.Count} events");
                foreach (var ev in events)
                {
                    GD.Print($"[Battle]   -> {ev.GetType().Name}: IsPlayer={ev.IsPlayer}");
                }

                return events;
            }
            catch (Exception ex)
            {
                RestoreConsole();
                GD.PrintErr($"[Battle] Turn {_turnNumber} error: {ex.Message}\n{ex.StackTrace}");
                // An engine failure becomes one visible message event instead of a thrown
                // exception. The turn number stays advanced.
                return new List<BattleEvent>
                {
                    new MessageEvent { Message = $"Engine error: {ex.Message}" }
                };
            }
        }

        /// <summary>
        /// Only the first action is used. An empty list runs no turn and returns no events.
        /// </summary>
        public List<BattleEvent> ProcessTurnMulti(List<BattleAction> playerActions)
        {
            if (playerActions.Count > 0)
                return ProcessTurn(playerActions[0]);
            return new List<BattleEvent>();
        }

        /// <summary>
        /// Decides the outcome without the engine: wild battles always end as Fled, trainer battles
        /// always fail, and no turn runs, so the enemy gets no action either way.
        /// </summary>
        public List<BattleEvent> ProcessFlee()
        {
            GD.Print("[Battle] ProcessFlee called");
            if (HasError) return new List<BattleEvent>();

            FleeAttempts++;

            if (_isWild)
            {
                Result = BattleResultType.Fled;
                return new List<BattleEvent>
                {
                    new FleeEvent { IsPlayer = true, Success = true },
                    new MessageEvent { IsPlayer = true, Message = "Got away safely!" },
                    new BattleOverEvent { Result = BattleResultType.Fled },
                };
            }

            return new List<BattleEvent>
            {
                new FleeEvent { IsPlayer = true, Success = false },
                new MessageEvent { IsPlayer = true, Message = "Can't escape!" },
            };
        }

        /// <summary>
        /// A voluntary switch that costs the turn. The player's Change instruction and the enemy
        /// AI's action run together, then the adapter's own recall and send-out messages stand in
        /// for the engine's first equivalents.
        /// </summary>
        public List<BattleEvent> ProcessSwitch(int partyIndex)
        {
            GD.Print($"[Battle] ProcessSwitch called — partyIndex: {partyIndex}");
            if (HasError) return new List<BattleEvent>();

            _turnNumber++;

            try
            {
                SuppressConsole();

                _tracker.SnapshotBefore();

                var oldUnit = GetActiveUnit(0);
                // The name is read before the engine runs, because afterwards slot 0 holds the
                // incoming unit.
                string oldName = GetDaldedorNameByPokeId(oldUnit?.GetID() ?? 0);

                var instructions = new ClientInstructions();

                var playerInst = instructions.Get(0, 0);
                playerInst.Command = global::BattleEngine.Action.BattleAction.Change;
                playerInst.PokeID = (uint)(oldUnit?.GetID() ?? 0);
                // ChangeMemberIdx is an engine slot, which can differ from the game index after
                // earlier switches. That is why the index is converted by poke ID.
                playerInst.ChangeMemberIdx = (byte)GamePartyIndexToLibIndex(0, partyIndex);
                playerInst.ChangePosIdx = 0;
                instructions.SetCount(0, 1);

                var enemyUnit = GetActiveUnit(1);
                var enemyInst = instructions.Get(1, 0);
                // The AI aims at the outgoing unit, since the switch has not happened yet when it
                // decides.
                DecideEnemyAction(enemyUnit, oldUnit, enemyInst);
                instructions.SetCount(1, 1);


                var flowGen = _ctx.Server.GetBattleFlowGenerator();
                flowGen.GenerateOperations(instructions);
                RestoreConsole();

                var queueEvents = GenerateEventsFromQueue();

                var events = new List<BattleEvent>();
                var newMon = _playerParty[partyIndex];
                events.Add(new MessageEvent { IsPlayer = true, Message = "Come back, " + oldName + "!" });
                events.Add(new MessageEvent { IsPlayer = true, Message = "Go! " + newMon.DisplayName + "!" });
                events.Add(new SwitchEvent
                {
                    IsPlayer = true,
                    SlotIndex = 0,
                    NewDaldedor = newMon,
                    OldDaldedorName = oldName,
                });

                // Until the first player SwitchEvent from the engine, player "Come back" and "Go!"
                // messages are dropped. That SwitchEvent is dropped too, and every event after it
                // passes through unchanged.
                bool replacedVoluntarySwitch = false;
                foreach (var ev in queueEvents)
                {
                    if (!replacedVoluntarySwitch && ev.IsPlayer)
                    {
                        if (ev is SwitchEvent)
                        {
                            replacedVoluntarySwitch = true;
                            continue;
                        }
                        if (ev is MessageEvent msgEv &&
                            (msgEv.Message.StartsWith("Come back") || msgEv.Message.StartsWith("Go!")))
                            continue;
                    }
                    events.Add(ev);
                }

                // Starts from the requested index. If the engine's active unit afterwards resolves
                // to a valid game index, that index is used instead.
                int finalActiveIdx = partyIndex;
                var afterUnit = GetActiveUnit(0);
                if (afterUnit != null)
                {
                    int libPokeId = afterUnit.GetID();
                    int resolvedIdx = PokeIdToPartyIndex(libPokeId, true);
                    if (resolvedIdx >= 0) finalActiveIdx = resolvedIdx;
                    GD.Print($"[Battle] Final active after switch: pokeId={libPokeId} resolvedIdx={resolvedIdx} voluntary={partyIndex}");
                }
                _playerActiveIndex = finalActiveIdx;
                SyncState();

                CheckBattleOver(events);

                GD.Print($"[Battle] Switch turn {_turnNumber} generated {events.Count} events");
                foreach (var ev in events)
                {
                    GD.Print($"[Battle]   -> {ev.GetType().Name}: IsPlayer={ev.IsPlayer}");
                }

                return events;
            }
            catch (Exception ex)
            {
                RestoreConsole();
                GD.PrintErr($"[Battle] Switch error: " + ex.Message + "\n" + ex.StackTrace);
                // Errors return no events at all, with _turnNumber already advanced and
                // _playerActiveIndex unchanged.
                return new List<BattleEvent>();
            }
        }

        /// <summary>
        /// Sends in a replacement after the player's active member has fainted. Only the player
        /// submits an instruction, and GenerateOperations_ForCover runs instead of a full turn, so
        /// the enemy does not act and _turnNumber does not advance.
        /// </summary>
        public List<BattleEvent> ProcessForcedSwitch(int partyIndex)
        {
            GD.Print($"[Battle] ProcessForcedSwitch called — partyIndex: {partyIndex}");
            if (HasError) return new List<BattleEvent>();

            try
            {
                SuppressConsole();

                _tracker.SnapshotBefore();

                var oldPlayerUnit = GetActiveUnit(0);

                var instructions = new ClientInstructions();

                var playerInst = instructions.Get(0, 0);
                playerInst.Command = global::BattleEngine.Action.BattleAction.Change;
                playerInst.PokeID = (uint)(oldPlayerUnit?.GetID() ?? 0);
                playerInst.ChangeMemberIdx = (byte)GamePartyIndexToLibIndex(0, partyIndex);
                playerInst.ChangePosIdx = 0;
                instructions.SetCount(0, 1);

                // With a count of zero, the enemy side submits nothing for this replacement.
                instructions.SetCount(1, 0);

                var flowGen = _ctx.Server.GetBattleFlowGenerator();
                flowGen.GenerateOperations_ForCover(instructions);
                RestoreConsole();

                var queueEvents = GenerateEventsFromQueue();

                var newMon = _playerParty[partyIndex];
                var events = new List<BattleEvent>();
                events.Add(new MessageEvent { IsPlayer = true, Message = "Go! " + newMon.DisplayName + "!" });
                // Unlike ProcessSwitch, there is no recall message and no OldDaldedorName, since
                // the outgoing member has fainted.
                events.Add(new SwitchEvent { IsPlayer = true, SlotIndex = 0, NewDaldedor = newMon });

                // Every player SwitchEvent and every player "Come back" or "Go!" message from the
                // engine is dropped, not just those up to the first switch as in ProcessSwitch.
                foreach (var ev in queueEvents)
                {
                    if (ev.IsPlayer && ev is SwitchEvent)
                        continue;
                    if (ev.IsPlayer)
                    {
                        if (ev is MessageEvent msgEv &&
                            (msgEv.Message.StartsWith("Come back") || msgEv.Message.StartsWith("Go!")))
                            continue;
                    }
                    events.Add(ev);
                }

                // Uses the requested index directly rather than reading the engine's active unit
                // back.
                _playerActiveIndex = partyIndex;
                SyncState();

                CheckBattleOver(events);

                return events;
            }
            catch (Exception ex)
            {
                RestoreConsole();
                GD.PrintErr($"[Battle] Forced switch error: " + ex.Message + "\n" + ex.StackTrace);
                return new List<BattleEvent>();
            }
        }

        /// <summary>
        /// Uses an item as the player's turn action on a game party member, and the enemy acts in
        /// the same turn. The item is resolved before the HasError check: an unknown ID yields a
        /// "Can't use" message even without the engine, while a known item under HasError yields an
        /// empty list.
        /// </summary>
        public List<BattleEvent> ProcessItem(string itemId, int partyIndex)
        {
            GD.Print($"[Battle] ProcessItem called — item: {itemId}, partyIndex: {partyIndex}");
            var result = new List<BattleEvent>();

            // ResolveItemId gives the engine item number, and 0 (including when there is no
            // DataManager) means the item is unknown. The display name falls back to the raw ID
            // string.
            int itemNo = DataManager.Instance?.ResolveItemId(itemId) ?? 0;
            string itemName = DataManager.Instance?.GetItem(itemId)?.Name ?? itemId;

            if (itemNo == 0)
            {
                GD.PrintErr($"[Battle] Unknown item ID: {itemId}");
                result.Add(new MessageEvent { IsPlayer = true, Message = $"Can't use {itemName}!" });
                return result;
            }

            GD.Print($"[Battle] Item resolved: {itemId} -> ItemNo {itemNo}");

            if (!HasError)
            {
                try
                {
                    SuppressConsole();

                    _tracker.SnapshotBefore();

                    var instructions = new ClientInstructions();

                    var playerInst = instructions.Get(0, 0);
                    playerInst.Command = global::BattleEngine.Action.BattleAction.Item;
                    var playerUnit = GetActiveUnit(0);
                    playerInst.PokeID = (uint)(playerUnit?.GetID() ?? 0);
                    playerInst.ItemNumber = (ushort)itemNo;

                    var targetParty = _ctx.BattleEnv.GetPokeCon().GetPartyData(0);
                    // The target is given as the engine ID of that game party member; an
                    // out-of-range index targets the active member.
                    if (partyIndex >= 0 && partyIndex < targetParty.GetMemberCount())
                    {
                        // The member is read at the engine slot converted from the game index. A
                        // null member makes the target the user's own ID.
                        var member = targetParty.GetMemberDataConst((byte)GamePartyIndexToLibIndex(0, partyIndex));
                        playerInst.ItemTargetID = (uint?)member?.GetID() ?? playerInst.PokeID;
                    }
                    else
                    {
                        playerInst.ItemTargetID = playerInst.PokeID;
                    }

                    instructions.SetCount(0, 1);

                    var enemyUnit = GetActiveUnit(1);
                    var enemyInst = instructions.Get(1, 0);
                    DecideEnemyAction(enemyUnit, playerUnit, enemyInst);
                    instructions.SetCount(1, 1);

                    var flowGen = _ctx.Server.GetBattleFlowGenerator();
                    flowGen.GenerateOperations(instructions);
                    RestoreConsole();

                    result.AddRange(GenerateEventsFromQueue());

                    SyncState();
                    CheckBattleOver(result);
                }
                catch (Exception ex)
                {
                    // On failure the result holds no engine events, no message is added, and
                    // CheckBattleOver does not run.
                    RestoreConsole();
                    GD.PrintErr("[Battle] Item turn error: " + ex.Message + "\n" + ex.StackTrace);
                }
            }

            return result;
        }

        /// <summary>
        /// Throw a Poké Ball at the wild enemy.
        /// </summary>
        public List<BattleEvent> ProcessCatch(string ballId)
        {
            GD.Print($"[Battle] ProcessCatch called — ball: {ballId}");
            var result = new List<BattleEvent>();

            // Without a DataManager the item number falls back to 4, and the ball name falls back
            // to the raw ID.
            int itemNo = DataManager.Instance?.ResolveItemId(ballId) ?? 4;
            string ballName = DataManager.Instance?.GetItem(ballId)?.Name ?? ballId;

            // The throw message always comes first. In a trainer battle, or with an empty enemy
            // list, it is the only event returned.
            result.Add(new MessageEvent { IsPlayer = true, Message = $"You threw a {ballName}!" });

            if (_isWild && _enemyParty.Count > 0)
            {
                bool caught = false;

                if (!HasError)
                {
                    try
                    {
                        SuppressConsole();

                        _tracker.SnapshotBefore();

                        var instructions = new ClientInstructions();

                        var playerInst = instructions.Get(0, 0);
                        playerInst.Command = global::BattleEngine.Action.BattleAction.Item;
                        var playerUnit = GetActiveUnit(0);
                        playerInst.PokeID = (uint)(playerUnit?.GetID() ?? 0);
                        playerInst.ItemNumber = (ushort)itemNo;

                        var enemyUnit = GetActiveUnit(1);
                        playerInst.ItemTargetID = (uint)(enemyUnit?.GetID() ?? 0);

                        instructions.SetCount(0, 1);
                        // Only the player acts; the enemy submits no instruction on the throw
                        // turn.
                        instructions.SetCount(1, 0);

                        var flowGen = _ctx.Server.GetBattleFlowGenerator();
                        flowGen.GenerateOperations(instructions);
                        RestoreConsole();

                        // Capture is read from the engine's active enemy unit after the turn and
                        // before events are generated.
                        caught = GetActiveUnit(1)?.IsCaptured() ?? false;

                        result.AddRange(GenerateEventsFromQueue());

                        SyncState();
                    }
                    catch (Exception ex)
                    {
                        RestoreConsole();
                        GD.PrintErr("[Battle] Catch error: " + ex.Message);
                        caught = true;
                    }
                }
                else
                {
                    caught = true;
                }

                // Shakes are fixed at 3 on success and 1 on failure rather than taken from the
                // engine, and the name always comes from enemy member 0.
                result.Add(new CatchEvent { IsPlayer = true, Shakes = caught ? 3 : 1,
                    Success = caught, BallId = ballId,
                    DaldedorName = _enemyParty[0].DisplayName });

                // A failed throw adds no BattleOverEvent, and this method never calls
                // CheckBattleOver.
                if (caught)
                {
                    Result = BattleResultType.Caught;
                    result.Add(new BattleOverEvent { Result = BattleResultType.Caught });
                }
            }

            return result;
        }

        /// <summary>
        /// Targets the active member by its game index.
        /// </summary>
        public List<BattleEvent> ProcessBattleItem(string itemId)
        {
            return ProcessItem(itemId, _playerActiveIndex);
        }

        /// <summary>
        /// Player replacements go through ProcessForcedSwitch. Enemy replacements call
        /// DoEnemySwitch directly, which neither checks HasError nor snapshots the tracker.
        /// </summary>
        public List<BattleEvent> ExecuteForceSwitch(bool isPlayer, int partyIndex)
        {
            if (isPlayer)
            {
                return ProcessForcedSwitch(partyIndex);
            }

            var result = new List<BattleEvent>();
            DoEnemySwitch(partyIndex, result);
            return result;
        }

        // ────────── Private helpers ──────────

        private void RegisterParty(byte clientId, DaldedorSource[] team)
        {
            // Builds the engine party for one side. Every source goes into the UnitParty, but
            // PartyDesc entries are filled only for the first six. IsMyPoke is true only for
            // client 0, and Friendship is taken from Level.
            var unitParty = new UnitParty();
            for (int i = 0; i < team.Length; i++)
            {
                unitParty.Add(team[i]);
            }

            var partyDesc = new PartyDesc();
            partyDesc.Clear();
            for (int i = 0; i < team.Length && i < 6; i++)
            {
                partyDesc.PokeDescs[i].IsMyPoke = (clientId == 0);
                partyDesc.PokeDescs[i].Friendship = team[i].Level;
            }

            _ctx.BattleEnv.GetPokeCon().SetParty(clientId, unitParty, ref partyDesc);
        }

        /// <summary>
        /// Engine slot 0 holds the active member. The result can be null, and callers treat null as
        /// "no active unit".
        /// </summary>
        private BattleUnit GetActiveUnit(byte clientId)
        {
            var party = _ctx.BattleEnv.GetPokeCon().GetPartyData(clientId);
            return party.GetMemberDataConst(0);
        }

        /// <summary>
        /// Pushes a move learned mid-battle into the engine. Both the live move slot and the unit's
        /// source data get the new ID and max PP. A null move, a slot outside 0 to 3, or a party
        /// index with no engine unit is ignored.
        /// </summary>
        public void SyncLearnedMove(int partyIndex, int moveSlot, MoveSlot newMove)
        {
            if (newMove == null || moveSlot < 0 || moveSlot >= 4) return;

            var battleParty = _ctx.BattleEnv.GetPokeCon().GetPartyData(0);
            var unit = battleParty.GetMemberDataConst((byte)GamePartyIndexToLibIndex(0, partyIndex));
            if (unit == null) return;

            var wazaNo = (WazaNo)newMove.NumericMoveId;
            byte pp = (byte)newMove.MaxPp;

            // Update engine's runtime WAZA
            unit.WAZA_UpdateID((byte)moveSlot, wazaNo, pp, true);

            // Also update engine source data for consistency
            var src = unit.GetSrcData();
            if (src != null)
            {
                src.SetWaza((byte)moveSlot, wazaNo);
                src.SetWazaPP((byte)moveSlot, pp);
            }
        }

        /// <summary>
        /// Fills the enemy's instruction for this turn from the AI director, and falls back to a
        /// random usable move if the AI throws.
        /// </summary>
        private void DecideEnemyAction(BattleUnit enemyUnit, BattleUnit playerUnit, ClientInstruction inst)
        {
            // A missing or fainted enemy gets a placeholder Fight with WazaNo.None, and the AI is
            // not run.
            if (enemyUnit == null || enemyUnit.IsDead())
            {
                inst.Command = global::BattleEngine.Action.BattleAction.Fight;
                inst.PokeID = (uint)(enemyUnit?.GetID() ?? 0);
                inst.FightWaza = (ushort)WazaNo.None;
                inst.FightTargetPos = 0;
                return;
            }

            try
            {
                // The AI is addressed by the enemy unit's engine slot, found by matching IDs. It
                // stays 0 if no member matches.
                byte slotIndex = 0;
                var enemyParty = _ctx.BattleEnv.GetPokeCon().GetPartyData(1);
                for (byte i = 0; i < enemyParty.GetMemberCount(); i++)
                {
                    int? id = enemyParty.GetMemberDataConst(i)?.GetID();
                    if (id == enemyUnit.GetID())
                    {
                        slotIndex = i;
                        break;
                    }
                }


                var execParam = new AiExecParam();
                execParam.Attacker = enemyUnit.GetID();

                // With no living player unit, the target list stays empty and TargetCount keeps
                // its initial value.
                if (playerUnit != null && !playerUnit.IsDead())
                {
                    execParam.Target[0] = playerUnit.GetID();
                    execParam.TargetCount = 1;
                }

                _aiFactory.SetBattleAi(1, slotIndex, execParam);
                _aiFactory.GetDirector().ExecuteAll();

                var param = new global::BattleEngine.Action.BattleActionParam();
                _aiFactory.GetDirector().DecideAction(ref param);
                // The decided action's PokeID is overwritten with the enemy's ID before it is
                // converted into the instruction.
                param.PokeID = enemyUnit.GetID();

                AiActionConverter.ApplyToInstruction(ref param, inst);

                var action = global::BattleEngine.Action.BattleActionParam.GetAction(ref param);
                string actionType = action == global::BattleEngine.Action.BattleAction.Fight
                    ? $" waza={TorvaNo.Data.DataManager.Instance?.GetMove((int)inst.FightWaza)?.Name ?? $"#{inst.FightWaza}"}"
                    : action == global::BattleEngine.Action.BattleAction.Change
                        ? $" memberIdx={inst.ChangeMemberIdx}"
                        : "";
                GD.Print($"[Battle] AI decided: {action}{actionType}");
            }
            catch (Exception ex)
            {
                // Any AI failure still yields a valid Fight instruction, so the turn can run.
                GD.PrintErr($"[Battle] AI decision failed, falling back to random: {ex.Message}");
                inst.Command = global::BattleEngine.Action.BattleAction.Fight;
                inst.PokeID = (uint)(enemyUnit?.GetID() ?? 0);
                inst.FightWaza = (ushort)GetFallbackMove(enemyUnit);
                inst.FightTargetPos = 0;
            }
        }


        /// <summary>
        /// Picks uniformly among slots that hold a move with PP left. Example: slots A (5 PP),
        /// None, B (0 PP), C (2 PP) give A or C at 1/2 each. Returns Struggle when there is no
        /// unit, no source data, or no such move.
        /// </summary>
        private WazaNo GetFallbackMove(BattleUnit enemyUnit)
        {
            if (enemyUnit == null) return WazaNo.Struggle;
            var src = enemyUnit.GetSrcData();
            if (src == null) return WazaNo.Struggle;

            var availableWazas = new List<WazaNo>();
            for (byte i = 0; i < 4; i++)
            {
                WazaNo waza = src.GetWazaNo(i);
                if (waza != WazaNo.None && enemyUnit.WAZA_GetPP(i) > 0)
                    availableWazas.Add(waza);
            }

            if (availableWazas.Count == 0) return WazaNo.Struggle;

            var random = new System.Random();
            return availableWazas[random.Next(availableWazas.Count)];
        }

        /// <summary>
        /// Returns null for actions other than Fight, and "???" when the slot is out of range or
        /// holds nothing.
        /// </summary>
        private string ResolveMoveName(BattleAction action, BattleUnit unit)
        {
            if (action.Type != BattleActionType.Fight) return null;
            int slot = action.MoveIndex;
            if (slot >= 0 && slot < 4 && slot < _playerParty[0].Moves.Length)
            {
                var m = _playerParty[0].Moves[slot];
                if (m != null) return m.MoveName;
            }
            return "???";
        }

        /// <summary>
        /// Copies each engine unit's state onto the game record with the matching poke ID, for both
        /// sides, so engine slot order does not matter. Example: with 3 player members, enemy unit
        /// ID 5 maps to enemy game index 5 - 1 - 3 = 1. IDs outside a list's range are skipped.
        /// </summary>
        private void SyncState()
        {
            for (byte side = 0; side < 2; side++)
            {
                var gameParty = side == 0 ? _playerParty : _enemyParty;
                var libParty = _ctx.BattleEnv.GetPokeCon().GetPartyData(side);
                byte members = libParty.GetMemberCount();
                for (byte i = 0; i < members; i++)
                {
                    var unit = libParty.GetMemberDataConst(i);
                    if (unit == null) continue;
                    int unitId = unit.GetID();
                    int gameIdx = side == 0 ? unitId - 1 : unitId - 1 - _playerParty.Count;
                    if (gameIdx >= 0 && gameIdx < gameParty.Count)
                    {
                        DaldedorConverter.SyncBackToInstance(unit, gameParty[gameIdx]);
                    }
                }
            }
        }

        /// <summary>
        /// Appends end-of-turn outcomes in priority order. An enemy wipe is a Win and is checked
        /// first, so a double wipe counts as a win; a player wipe is a Loss. Otherwise a fainted
        /// enemy is replaced by its next living member, and a fainted player with another member
        /// above 0 HP gets one ForceSwitchEvent; both can happen in one call.
        /// </summary>
        private void CheckBattleOver(List<BattleEvent> events)
        {
            bool playerDead = IsTeamDead(0);
            bool enemyDead = IsTeamDead(1);

            if (enemyDead)
            {
                Result = BattleResultType.Win;
                events.Add(new BattleOverEvent { IsPlayer = true, Result = BattleResultType.Win, Money = PrizeMoney });
                return;
            }

            if (playerDead)
            {
                Result = BattleResultType.Lose;
                events.Add(new BattleOverEvent { IsPlayer = false, Result = BattleResultType.Lose });
                return;
            }

            var activeEnemy = GetActiveUnit(1);
            if (activeEnemy != null && activeEnemy.IsDead())
            {
                int nextAlive = FindNextAlive(1);
                if (nextAlive >= 0)
                {
                    GD.Print($"[Battle] Enemy fainted, auto-switching to party index {nextAlive}");
                    DoEnemySwitch(nextAlive, events);
                }
            }

            // Check for forced player switch: active player is dead but others alive
            var activePlayer = GetActiveUnit(0);
            if (activePlayer != null && activePlayer.IsDead())
            {
                // This reads CurrentHp from the game list, which is only current after SyncState
                // has run.
                for (int i = 0; i < _playerParty.Count; i++)
                {
                    if (_playerParty[i].CurrentHp > 0)
                    {
                        events.Add(new ForceSwitchEvent
                        {
                            IsPlayer = true,
                            DaldedorName = activePlayer.GetSrcData()?.GetName() ?? "???",
                        });
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Returns -1 when no engine member after slot 0 is alive.
        /// </summary>
        private int FindNextAlive(byte clientId)
        {
            var party = _ctx.BattleEnv.GetPokeCon().GetPartyData(clientId);
            byte count = party.GetMemberCount();
            // Starts at 1 because slot 0 holds the active member, which this is called for after
            // it faints; the result is the game party index of that member.
            for (byte i = 1; i < count; i++)
            {
                var unit = party.GetMemberDataConst(i);
                if (unit != null && !unit.IsDead()) return PokeIdToPartyIndex(unit.GetID(), clientId == 0);
            }
            return -1;
        }

        /// <summary>
        /// Replaces the enemy's active member through GenerateOperations_ForCover, with only an
        /// enemy instruction. The messages, SwitchEvent and _enemyActiveIndex update happen even if
        /// the engine call throws. An index outside the enemy list returns without doing anything.
        /// </summary>
        private void DoEnemySwitch(int newPartyIndex, List<BattleEvent> events)
        {
            if (newPartyIndex < 0 || newPartyIndex >= _enemyParty.Count) return;

            try
            {
                SuppressConsole();

                var instructions = new ClientInstructions();

                var oldEnemyUnit = GetActiveUnit(1);
                GD.Print($"[Battle] DoEnemySwitch: oldUnit pokeId={oldEnemyUnit?.GetID()}, isDead={oldEnemyUnit?.IsDead()}, newPartyIndex={newPartyIndex}");

                var enemyInst = instructions.Get(1, 0);
                enemyInst.Command = global::BattleEngine.Action.BattleAction.Change;
                enemyInst.PokeID = (uint)(oldEnemyUnit?.GetID() ?? 0);
                // Converted to an engine slot by poke ID, just as on the player side.
                enemyInst.ChangeMemberIdx = (byte)GamePartyIndexToLibIndex(1, newPartyIndex);
                enemyInst.ChangePosIdx = 0;

                instructions.SetCount(1, 1);
                instructions.SetCount(0, 0);

                var flowGen = _ctx.Server.GetBattleFlowGenerator();
                var result = flowGen.GenerateOperations_ForCover(instructions);
                GD.Print($"[Battle] DoEnemySwitch: GenerateOperations_ForCover returned {result}");
                RestoreConsole();

                var newEnemyUnit = GetActiveUnit(1);
                GD.Print($"[Battle] DoEnemySwitch: new active pokeId={newEnemyUnit?.GetID()}, isDead={newEnemyUnit?.IsDead()}, HP={newEnemyUnit?.GetHP()}/{newEnemyUnit?.GetMaxHP()}");
            }
            catch (Exception ex)
            {
                RestoreConsole();
                GD.PrintErr("[Battle] Enemy switch error: " + ex.Message + "\n" + ex.StackTrace);
            }

            var newMon = _enemyParty[newPartyIndex];
            events.Add(new MessageEvent
            {
                IsPlayer = false,
                Message = _isWild
                    ? $"A wild {newMon.DisplayName} appeared!"
                    : _trainerName + " sent out " + newMon.DisplayName + "!",
            });
            events.Add(new SwitchEvent { IsPlayer = false, SlotIndex = 0, NewDaldedor = newMon });
            _enemyActiveIndex = newPartyIndex;

            GD.Print($"[Battle] Enemy switched to {newMon.DisplayName} (index {newPartyIndex})");
        }

        /// <summary>
        /// True when every engine member is null or dead, which includes a party with no members.
        /// </summary>
        private bool IsTeamDead(byte clientId)
        {
            var party = _ctx.BattleEnv.GetPokeCon().GetPartyData(clientId);
            byte count = party.GetMemberCount();
            for (byte i = 0; i < count; i++)
            {
                var unit = party.GetMemberDataConst(i);
                if (unit != null && !unit.IsDead()) return false;
            }
            return true;
        }

        /// <summary>
        /// Scripted send-outs for member 0 of each side, with no engine involved. In trainer
        /// battles the enemy line reads "The opposing".
        /// </summary>
        private List<BattleEvent> FallbackOpeningEvents()
        {
            var events = new List<BattleEvent>();
            if (_playerParty.Count > 0)
            {
                events.Add(new MessageEvent { IsPlayer = true, Message = "Go! " + _playerParty[0].DisplayName + "!" });
                events.Add(new SwitchEvent { IsPlayer = true, SlotIndex = 0, NewDaldedor = _playerParty[0] });
            }
            if (_enemyParty.Count > 0)
            {
                string prefix = _isWild ? "A wild" : "The opposing";
                events.Add(new MessageEvent { IsPlayer = false, Message = prefix + " " + _enemyParty[0].DisplayName + " appeared!" });
                events.Add(new SwitchEvent { IsPlayer = false, SlotIndex = 0, NewDaldedor = _enemyParty[0] });
            }
            return events;
        }

        /// <summary>
        /// Finds the engine slot that currently holds a game member, using the member's expected
        /// poke ID. Example: with 3 player members, enemy game index 0 expects ID 4, and the result
        /// is whichever enemy slot holds unit 4. An index outside the game list, or an ID that is
        /// not found, is returned unchanged.
        /// </summary>
        private int GamePartyIndexToLibIndex(byte clientId, int gamePartyIndex)
        {
            var gameParty = clientId == 0 ? _playerParty : _enemyParty;
            if (gamePartyIndex < 0 || gamePartyIndex >= gameParty.Count)
                return gamePartyIndex;

            int expectedPokeId = clientId == 0
                ? gamePartyIndex + 1
                : gamePartyIndex + 1 + _playerParty.Count;

            var party = _ctx.BattleEnv.GetPokeCon().GetPartyData(clientId);
            byte count = party.GetMemberCount();
            for (byte lib = 0; lib < count; lib++)
            {
                var u = party.GetMemberDataConst(lib);
                if (u != null && u.GetID() == expectedPokeId)
                {
                    GD.Print($"[Battle] GamePartyIndex {gamePartyIndex} → LibIndex {lib} (pokeId={expectedPokeId})");
                    return lib;
                }
            }

            GD.PrintErr($"[Battle] GamePartyIndexToLibIndex: pokeId {expectedPokeId} not found, falling back to {gamePartyIndex}");
            return gamePartyIndex;
        }

        /// <summary>
        /// Player IDs run from 1 to the player party count. Every other ID, including 0 and
        /// negatives, is treated as an enemy ID.
        /// </summary>
        private bool IsPlayerPokeId(int pokeId)
        {
            return pokeId >= 1 && pokeId <= _playerParty.Count;
        }

        /// <summary>
        /// The reverse of the ID numbering, with no range check, so results can fall outside the
        /// list. Example: ID 0 on the player side gives -1.
        /// </summary>
        private int PokeIdToPartyIndex(int pokeId, bool isPlayer)
        {
            if (isPlayer)
                return pokeId - 1;
            else
                return pokeId - 1 - _playerParty.Count;
        }

        /// <summary>
        /// Searches only the side the ID belongs to, and returns null if no engine unit there has
        /// that ID.
        /// </summary>
        private BattleUnit GetUnitByPokeId(int pokeId)
        {
            byte clientId = (byte)(IsPlayerPokeId(pokeId) ? 0 : 1);
            var party = _ctx.BattleEnv.GetPokeCon().GetPartyData(clientId);
            byte count = party.GetMemberCount();
            for (byte i = 0; i < count; i++)
            {
                var unit = party.GetMemberDataConst(i);
                if (unit != null && unit.GetID() == pokeId)
                    return unit;
            }
            return null;
        }

        /// <summary>
        /// Returns "???" for an ID outside both lists, such as 0 when there is no active unit.
        /// </summary>
        private string GetDaldedorNameByPokeId(int pokeId)
        {
            bool isPlayer = IsPlayerPokeId(pokeId);
            int gameIdx = isPlayer ? pokeId - 1 : pokeId - 1 - _playerParty.Count;
            var gameParty = isPlayer ? _playerParty : _enemyParty;
            if (gameIdx >= 0 && gameIdx < gameParty.Count)
                return gameParty[gameIdx].DisplayName;
            return "???";
        }

        /// <summary>
        /// Turns both IDs into display names and casts the uint arguments to int before calling
        /// BattleMessageTable.Format. A null result is logged with all of its inputs and returned
        /// as null.
        /// </summary>
        private string FormatBattleMessage(int strId, int subjectId, int refPokeId, uint[] msgArgs)
        {
            string subjectName = GetDaldedorNameByPokeId(subjectId);
            string refName = GetDaldedorNameByPokeId(refPokeId);
            int[] intArgs = null;
            if (msgArgs != null)
            {
                intArgs = new int[msgArgs.Length];
                for (int i = 0; i < msgArgs.Length; i++) intArgs[i] = (int)msgArgs[i];
            }

            var result = BattleMessageTable.Format(strId, subjectName, refName, intArgs);
            if (result == null)
                GD.Print($"[Battle] Unhandled MsgStd/MsgSet strId={strId} subject={subjectName} ref={refName} args=[{string.Join(",", msgArgs ?? Array.Empty<uint>())}]");
            return result;
        }
        /// <summary>
        /// Any ID outside 0 to 6 becomes "Stat" followed by the number, for example 7 gives
        /// "Stat7".
        /// </summary>
        private static string ConvertStatId(int statId)
        {
            return statId switch
            {
                0 => "Attack",
                1 => "Defense",
                2 => "Sp. Atk",
                3 => "Sp. Def",
                4 => "Speed",
                5 => "Accuracy",
                6 => "Evasion",
                _ => $"Stat{statId}",
            };
        }

        /// <summary>
        /// 0 and any unlisted ID give Weather.None. The two stronger variants share Weather values
        /// with their ordinary forms.
        /// </summary>
        private static Weather ConvertWeatherId(int weatherId)
        {
            return weatherId switch
            {
                1 => Weather.Sun,
                2 => Weather.Rain,
                3 => Weather.Hail,
                4 => Weather.Sandstorm,
                5 => Weather.Rain,  // Heavy Rain
                6 => Weather.Sun,   // Extreme Sun
                _ => Weather.None,
            };
        }

        /// <summary>
        /// Negative IDs and IDs above 17 give "Type #" followed by the number.
        /// </summary>
        private static string ConvertTypeId(int typeId)
        {
            return typeId switch
            {
                0 => "Normal",
                1 => "Fighting",
                2 => "Flying",
                3 => "Poison",
                4 => "Ground",
                5 => "Rock",
                6 => "Bug",
                7 => "Ghost",
                8 => "Steel",
                9 => "Fire",
                10 => "Water",
                11 => "Grass",
                12 => "Electric",
                13 => "Psychic",
                14 => "Ice",
                15 => "Dragon",
                16 => "Dark",
                17 => "Fairy",
                _ => $"Type #{typeId}",
            };
        }

        /// <summary>
        /// Falls back to "Item #" followed by the number when there is no DataManager or no item
        /// with that number.
        /// </summary>
        private string ResolveItemName(int itemNo)
        {
            var item = DataManager.Instance?.GetItem(itemNo);
            return item?.Name ?? $"Item #{itemNo}";
        }

        /// <summary>
        /// 0 and any unlisted ID give StatusCondition.None.
        /// </summary>
        private static StatusCondition ConvertSickId(int sickId)
        {
            return sickId switch
            {
                1 => StatusCondition.Paralysis,
                2 => StatusCondition.Sleep,
                3 => StatusCondition.Freeze,
                4 => StatusCondition.Burn,
                5 => StatusCondition.Poison,
                _ => StatusCondition.None,
            };
        }

        /// <summary>
        /// Mutes Console for the length of an engine call. Every caller in this class pairs it with
        /// RestoreConsole on both the success path and the exception path.
        /// </summary>
        private void SuppressConsole()
        {
            Console.SetOut(TextWriter.Null);
        }

        /// <summary>
        /// Puts back the writer saved in _originalConsole.
        /// </summary>
        private void RestoreConsole()
        {
            Console.SetOut(_originalConsole);
        }
    }
}
